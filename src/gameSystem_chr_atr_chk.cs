public partial class gameSystem
{
	/// <summary>
	/// Rows are picked by a direction code 0 to 7 and each entry names a corner of a character's
	/// collision box to probe: 0 is the top-left (x, y), 1 adds width minus one to x, 2 adds height
	/// minus one to y, and 3 adds both. mov_hit_chk and talk_chk_sub read only the first two
	/// entries for codes below 4 and the first three for codes 4 and above.
	/// </summary>
	private sbyte[][] move_point_tbl = new sbyte[][]
	{
		new sbyte[]
		{
			0,
			1,
			3,
			1,
			1
		},

		new sbyte[]
		{
			0,
			1,
			3,
			1,
			1
		},

		new sbyte[]
		{
			0,
			2,
			3,
			2,
			2
		},

		new sbyte[]
		{
			0,
			2,
			3,
			2,
			2
		},

		new sbyte[]
		{
			2,
			0,
			3,
			0,
			0
		},

		new sbyte[]
		{
			3,
			0,
			2,
			0,
			0
		},

		new sbyte[]
		{
			2,
			3,
			0,
			0,
			0
		},

		new sbyte[]
		{
			0,
			3,
			2,
			0,
			0
		}
	};

	/// <summary>
	/// Same corner codes as move_point_tbl, but read four entries at a time, and only rows 0 to 3
	/// are reached because callers index it with vec &amp; 3. talk_chk_sub switches to this table
	/// when it needs every corner of the box, and map_floor_chk always uses it.
	/// </summary>
	private sbyte[][] move_point_tbl3 = new sbyte[][]
	{
		new sbyte[]
		{
			1,
			0,
			3,
			0,
			0
		},

		new sbyte[]
		{
			1,
			0,
			3,
			0,
			0
		},

		new sbyte[]
		{
			2,
			0,
			3,
			0,
			0
		},

		new sbyte[]
		{
			2,
			0,
			3,
			0,
			0
		},

		new sbyte[]
		{
			2,
			0,
			3,
			1,
			0
		},

		new sbyte[]
		{
			3,
			1,
			0,
			2,
			0
		},

		new sbyte[]
		{
			2,
			3,
			1,
			0,
			0
		},

		new sbyte[]
		{
			0,
			3,
			2,
			1,
			0
		}
	};

	/// <summary>
	/// Indexed by the corner codes of the first two corners that matched in talk_chk_sub's mode 3.
	/// The value picks which coordinate of chr_eve_pos is snapped to the 64-pixel grid: 0 snaps x
	/// using the right edge, 1 snaps y using the top, 2 snaps x using the left, and 3 snaps y using
	/// the bottom.
	/// </summary>
	private short[][] chr_ver_chk_tbl = new short[][]
	{
		new short[]
		{
			0,
			0,
			0,
			0
		},

		new short[]
		{
			0,
			0,
			0,
			3
		},

		new short[]
		{
			0,
			0,
			0,
			1
		},

		new short[]
		{
			0,
			3,
			1,
			0
		}
	};

	private void ply_main_chg(gameSystem.GameLib app)
	{
		// Read before plyIdx changes, so the HP save below is keyed by the slot value of the
		// character being swapped out.
		int num = (int)app.scr_hensu[269 + (int)app.plyIdx];
		if (app.scr_hensu[305] == 0)
		{
			// While continue_flg is 0 and the two saved map values differ, the method only sets
			// the phase and flag and returns. The actual swap runs on a later call, once
			// continue_flg is nonzero.
			if (app.continue_flg == 0 && app.scr_hensu[3730] != app.scr_hensu[3731])
			{
				app.gamPha = 12;
				app.continue_flg = 2;
				return;
			}
			// Packs the current map values as (scr_hensu[299] & 63) << 2 | scr_hensu[300]. For
			// example, 5 and 2 give 22. Stores the result in this character's slot, 3730 or 3731.
			app.scr_hensu[3730 + (int)app.plyIdx] = (short)((int)(app.scr_hensu[299] & 63) << 2 | (int)app.scr_hensu[300]);
			if (num >= 0 && num < 2)
			{
				app.scr_hensu[3718 + num] = app.gchr_hp[(int)app.plyIdx];
			}
			app.scr_hensu[3714 + (int)app.plyIdx] = app.gchr_object_x[(int)app.plyIdx];
			app.scr_hensu[3716 + (int)app.plyIdx] = app.gchr_object_y[(int)app.plyIdx];
			// When the two characters' packed values differ, the incoming character's stored value
			// becomes the warp target.
			if (app.scr_hensu[3730] != app.scr_hensu[3731])
			{
				app.scr_hensu[6] = 6;
				app.worpMap = app.scr_hensu[3730 + (int)app.ply_sub_num];
				app.continue_flg = 2;
				app.ply_chg_flg = 1;
				app.ply_sub_mov_flg = 0;
			}
			// When bit 2 of scr_hensu[3700] is clear, characters 0 and 1 trade their current,
			// object and old positions. The two active indices also trade facings, so the visible
			// body stays in place while control moves to the other character.
			if ((app.scr_hensu[3700] & 2) == 0)
			{
				int num2 = (int)app.gchr_object_x[0];
				int num3 = (int)app.gchr_object_y[0];
				app.gchr_x[0] = (app.gchr_object_x[0] = (app.gchr_old_x[0] = app.gchr_object_x[1]));
				app.gchr_y[0] = (app.gchr_object_y[0] = (app.gchr_old_y[0] = app.gchr_object_y[1]));
				app.gchr_x[1] = (app.gchr_object_x[1] = (app.gchr_old_x[1] = (short)num2));
				app.gchr_y[1] = (app.gchr_object_y[1] = (app.gchr_old_y[1] = (short)num3));
				int num4 = (int)app.gchr_muki[(int)app.plyIdx];
				app.gchr_muki[(int)app.plyIdx] = (app.gchr_move_muki[(int)app.plyIdx] = app.gchr_muki[(int)app.ply_sub_num]);
				app.gchr_muki[(int)app.ply_sub_num] = (app.gchr_move_muki[(int)app.ply_sub_num] = (sbyte)num4);
				this.chr_height_set(app, (int)app.ply_sub_num);
				// Slot 0's movement accumulators are kept in 16.16 fixed point, so pixel positions
				// are multiplied by 65536.
				app.ply_fmov_x[0] = (int)app.gchr_x[0] * 65536;
				app.ply_fmov_y[0] = (int)app.gchr_y[0] * 65536;
				app.ply_fmov_muki[0] = (sbyte)app.gchr_muki[0];
			}
			else
			{
				app.gchr_muki[(int)app.plyIdx] = 3;
			}
			// Sets the outgoing character's speed to one cell step, 64 / cel_move_cnt pixels. It
			// is assigned before ply_sub_num is overwritten on the next line.
			app.gchr_spd[(int)app.ply_sub_num] = (short)(64 / (int)gameSystem.cel_move_cnt);
			app.ply_sub_num = (sbyte)app.scr_hensu[3701];
			// scr_hensu[3701] toggles between 0 and 1. Its old value becomes ply_sub_num, and the
			// new value is the character that takes control.
			app.scr_hensu[3701] = (short)(app.scr_hensu[3701] + 1 & 1);
			if (app.scr_hensu[290] == 0)
			{
				app.scr_hensu[291] = app.scr_hensu[3701];
			}
			else
			{
				// Finds the slot in scr_hensu[291..292] that holds the outgoing index, and stops
				// early if either slot already holds the incoming one. For example, with slots {0,
				// 5}, outgoing 0 and incoming 1, the scan ends at i == 2 and slot 0 becomes 1. If
				// neither slot matches, slot 0 is overwritten.
				int num5 = -1;
				int i;
				for (i = 0; i < 2; i++)
				{
					if ((int)app.scr_hensu[291 + i] == (int)app.ply_sub_num)
					{
						num5 = i;
					}
					else if (app.scr_hensu[291 + i] == app.scr_hensu[3701])
					{
						break;
					}
				}
				if (i == 2)
				{
					if (num5 == -1)
					{
						num5 = 0;
					}
					app.scr_hensu[291 + num5] = app.scr_hensu[3701];
				}
			}
			this.gctrl_char_view_change(app, (int)app.scr_hensu[3701]);
			app.cptDrw |= 2;
			// plyIdx is switched only after the view change and the slot bookkeeping above, which
			// still use the old index through ply_sub_num.
			app.plyIdx = (sbyte)app.scr_hensu[3701];
			app.mag_atk_cnt = 0;
			app.not_mag_cnt = 0;
			app.ply_hit_mst = 0;
			app.ply_jmp_cnt = 0;
			// If either character's saved position lies outside the current scroll bounds, a
			// scroll re-initialisation is requested.
			if (this.scroll_area_chk(app, (int)app.scr_hensu[3714], (int)app.scr_hensu[3716]) == 0 || this.scroll_area_chk(app, (int)app.scr_hensu[3715], (int)app.scr_hensu[3717]) == 0)
			{
				app.next_sroll_init = 3;
			}
		}
	}

	/// <summary>
	/// Tests against a half-open rectangle, so a point exactly on scr_max_x or scr_max_y counts as
	/// outside. Returns 1 when inside and 0 otherwise.
	/// </summary>
	private int scroll_area_chk(gameSystem.GameLib app, int x, int y)
	{
		if (x >= app.scr_min_x && x < app.scr_max_x && y >= app.scr_min_y && y < app.scr_max_y)
		{
			return 1;
		}
		return 0;
	}

	private void ply_npc_init(gameSystem.GameLib app)
	{
		app.ply_npc_num = 0;
		app.ply_npc_img = 0;
		app.ply_npc_muki = 3;
	}

	/// <summary>
	/// Returns ply_npc_num only when scr_hensu[3705] is positive, ply_npc_num is positive, and
	/// scr_hensu[3705] equals ply_npc_img. In every other case it returns 0. ply_npc_chk checks the
	/// same condition but returns a 0 or 1 flag.
	/// </summary>
	private int ply_npc_get(gameSystem.GameLib app)
	{
		int result = 0;
		if ((int)app.scr_hensu[3705] > 0 && app.ply_npc_num > 0 && (int)app.scr_hensu[3705] == (int)app.ply_npc_img)
		{
			result = (int)app.ply_npc_num;
		}
		return result;
	}

	private int ply_npc_chk(gameSystem.GameLib app)
	{
		int result = 0;
		if ((int)app.scr_hensu[3705] > 0 && app.ply_npc_num > 0 && (int)app.scr_hensu[3705] == (int)app.ply_npc_img)
		{
			result = 1;
		}
		return result;
	}

	private int ply_npc_act_chk(gameSystem.GameLib app)
	{
		int result = 0;
		int num = this.ply_npc_get(app);
		// Also requires bit 2 of scr_hensu[3700] to be clear, or the active index to be 0.
		if (num > 0 && ((int)(app.scr_hensu[3700] & 2) == 0 || (int)app.plyIdx == 0))
		{
			result = 1;
		}
		return result;
	}

	/// <summary>
	/// Measures between the centres of the two characters' object boxes, halving sizes with integer
	/// division, so a width of 33 adds 16. mod 0 uses sub_dis_get, and any other value uses
	/// sub_dis_get_light.
	/// </summary>
	private int chr_dis_get(gameSystem.GameLib app, int num1, int num2, int mod)
	{
		int num3 = (int)app.gchr_object_x[num1] + (int)app.gchr_atr_size_x[num1] / 2;
		int num4 = (int)app.gchr_object_y[num1] + (int)app.gchr_atr_size_y[num1] / 2;
		int result;
		if (mod == 0)
		{
			result = this.sub_dis_get(app, num3, num4, (int)app.gchr_object_x[num2] + (int)app.gchr_atr_size_x[num2] / 2, (int)app.gchr_object_y[num2] + (int)app.gchr_atr_size_y[num2] / 2);
		}
		else
		{
			result = this.sub_dis_get_light(app, num3, num4, (int)app.gchr_object_x[num2] + (int)app.gchr_atr_size_x[num2] / 2, (int)app.gchr_object_y[num2] + (int)app.gchr_atr_size_y[num2] / 2);
		}
		return result;
	}

	/// <summary>
	/// Builds num's inclusive box from gchr_x/gchr_y and stretches it by siz toward vec. Codes 0 to
	/// 3 move the right, top, left or bottom edge. Codes 4 to 7 move two edges, and any other code
	/// grows all four sides. The result is 1 if this box overlaps trg's box.
	/// </summary>
	private int chr_wid_range_chk(gameSystem.GameLib app, int num, int trg, int vec, int siz)
	{
		int num2 = (int)app.gchr_x[num];
		int num3 = (int)app.gchr_y[num];
		int num4 = (int)app.gchr_x[num] + ((int)app.gchr_atr_size_x[num] - 1);
		int num5 = (int)app.gchr_y[num] + ((int)app.gchr_atr_size_y[num] - 1);
		if (vec == 0)
		{
			num4 += siz;
		}
		else if (vec == 1)
		{
			num3 -= siz;
		}
		else if (vec == 2)
		{
			num2 -= siz;
		}
		else if (vec == 3)
		{
			num5 += siz;
		}
		else if (vec == 4)
		{
			num4 += siz;
			num3 -= siz;
		}
		else if (vec == 5)
		{
			num2 -= siz;
			num3 -= siz;
		}
		else if (vec == 6)
		{
			num2 -= siz;
			num5 += siz;
		}
		else if (vec == 7)
		{
			num4 += siz;
			num5 += siz;
		}
		else
		{
			num2 -= siz;
			num3 -= siz;
			num4 += siz;
			num5 += siz;
		}
		int num6 = (int)app.gchr_x[trg];
		int num7 = (int)app.gchr_y[trg];
		int num8 = (int)app.gchr_x[trg] + ((int)app.gchr_atr_size_x[trg] - 1);
		int num9 = (int)app.gchr_y[trg] + ((int)app.gchr_atr_size_y[trg] - 1);
		// The comparisons are strict, so boxes that share only one edge column or row do not
		// count. For example, an extended right edge at 39 does not hit a target whose left edge
		// is 39.
		if (num2 < num8 && num4 > num6 && num3 < num9 && num5 > num7)
		{
			return 1;
		}
		return 0;
	}

	/// <summary>
	/// Returns the map attribute found at the probed corners. Bit 8192 marks movement blocked by
	/// something other than the attribute's value. Returns 63 when corners land on different
	/// heights, and 0 immediately for move type 5. When mod is 0 and the move is allowed, the new
	/// corner heights are committed to gchr_height.
	/// </summary>
	private int mov_hit_chk(gameSystem.GameLib app, int num, short x, short y, sbyte vec, int mod)
	{
		int[] array = new int[3];
		int[] array2 = new int[3];
		if (app.gchr_move_type[num] == 5)
		{
			return 0;
		}
		// Straight moves probe two leading corners and diagonal moves probe three, matching the
		// entries each direction row of move_point_tbl defines.
		int num2 = 2;
		if (vec >= 4)
		{
			num2 = 3;
		}
		int num3 = (int)app.gchr_atr_size_x[num] - 1;
		int num4 = (int)app.gchr_atr_size_y[num] - 1;
		int num9 = 0;
		int num10 = 0;
		if (app.gchr_move_type[num] == 11)
		{
			num10 = 1;
		}
		for (int i = 0; i < num2; i++)
		{
			// num11/num12 are the corner at the proposed position (x, y), and num13/num14 are the
			// same corner at the character's current object position. The current-position corner
			// is used when a step down has to be judged from the tile the character is leaving.
			int num11 = (int)x;
			int num12 = (int)y;
			int num13 = (int)app.gchr_object_x[num];
			int num14 = (int)app.gchr_object_y[num];
			sbyte b = this.move_point_tbl[(int)vec][i];
			switch (b)
			{
			case 1:
				num11 += num3;
				num13 += num3;
				break;
			case 2:
				num12 += num4;
				num14 += num4;
				break;
			case 3:
				num11 += num3;
				num12 += num4;
				num13 += num3;
				num14 += num4;
				break;
			}
			int num15 = num11 / 64;
			int num16 = num12 / 64;
			// A corner that is negative or fails map_over_chk is treated as a wall, using
			// atrWlk[1], and probing stops.
			if (num11 < 0 || num12 < 0 || this.map_over_chk(app, num, num15, num16))
			{
				num9 = (int)app.atrWlk[1];
				break;
			}
			array[i] = (num9 = this.map_hit_get(app, num, num15, num16, 0));
			int num17 = (int)app.map_hit_base;
			int num8 = ((int)app.map_dat_height[num15][num16] & 15);
			array2[i] = (int)app.gchr_height[num][(int)this.move_point_tbl[(int)vec][i]];
			// A height change is allowed only by one level, and only onto a tile that
			// toti_kaidan_chk accepts. When going up (stored height below tile height), the
			// accepted attribute is read from the current tile instead. Move type 11 skips this
			// rule entirely.
			if (array2[i] != num8 && num10 == 0)
			{
				num8 = array2[i] - num8;
				if (num8 < 0)
				{
					array[i] = this.map_hit_get(app, num, num13 / 64, num14 / 64, 0);
					num17 = (int)app.map_hit_base;
					num8 *= -1;
				}
				if (num8 != 1 || !this.toti_kaidan_chk(app, array[i]))
				{
					num9 = (int)app.atrWlk[1];
					num17 = num9;
				}
				else
				{
					array2[i] = (int)((sbyte)((int)app.map_dat_height[num15][num16] & 15));
				}
			}
			// Character type 4 is blocked as soon as either attribute read falls below atrWlk[23].
			if ((int)app.gchr_char_type[num] == 4 && (num9 < (int)app.atrWlk[23] || num17 < (int)app.atrWlk[23]))
			{
				num9 |= 8192;
				break;
			}
			if (num9 > (int)app.atrWlk[22])
			{
				// The upper limit for hedge checks is atrWlk[11], falling back to the first
				// nonzero of atrWlk[10] and then atrWlk[9].
				int num18 = (int)app.atrWlk[11];
				if (num18 == 0)
				{
					for (int j = 10; j > 8; j--)
					{
						if ((int)app.atrWlk[j] != 0)
						{
							num18 = (int)app.atrWlk[j];
							break;
						}
					}
				}
				if (num9 <= num18 && app.atrCnt_hedge_hit > 0)
				{
					int num19 = this.hedge_hit_chk(app, num9, (int)this.move_point_tbl[(int)vec][i], num13, num14, num11, num12, num15, num16);
					if (num19 < 0)
					{
						// A negative result from the finer edge check means the corner misses the
						// solid strip. Masking with 8192 drops the attribute value and keeps only
						// the blocked bit, so the corner is passable unless that bit was already
						// set.
						num9 &= 8192;
					}
				}
				else if (num9 <= (int)app.atrWlk[15] && app.atrCnt_L_hit > 0)
				{
					int num20 = this.L_hit_chk(app, num9, (int)this.move_point_tbl[(int)vec][i], num13, num14, num11, num12, num15, num16);
					if (num20 < 0)
					{
						num9 &= 8192;
					}
				}
				else if (num9 <= (int)app.atrWlk[19] && app.atrCnt_blk_hit > 0)
				{
					int num21 = this.blk_hit_chk(app, num9, (int)this.move_point_tbl[(int)vec][i], (int)x, (int)y, num3, num4, num15, num16);
					if (num21 < 0)
					{
						num9 &= 8192;
					}
				}
			}
			if (num9 >= (int)app.atrWlk[1] || (num9 & 8192) != 0)
			{
				// For character type 0 on a straight move blocked at the first corner, the second
				// corner is tested against characters. A hit sets ply_hit_mst and makes the result
				// exactly 8192. Otherwise a failed gctrl_ex_worp_hit_chk sets the blocked bit.
				if ((int)app.gchr_char_type[num] == 0 && (num9 & 8192) == 0 && i == 0 && (int)vec <= 3)
				{
					num11 = (int)x;
					num12 = (int)y;
					switch (this.move_point_tbl[(int)vec][1])
					{
					case 1:
						num11 += num3;
						break;
					case 2:
						num12 += num4;
						break;
					case 3:
						num11 += num3;
						num12 += num4;
						break;
					}
					if (this.chr_hit_chk(app, num, (short)num11, (short)num12, 0) > 0)
					{
						app.ply_hit_mst = 1;
						num9 = 8192;
					}
					else if (this.gctrl_ex_worp_hit_chk(app, num, (short)num11, (short)num12) == 0)
					{
						num9 |= 8192;
					}
				}
				break;
			}
			// For character type 1 (except move type 9), attributes from atrWlk[21] up to
			// atrWlk[3] block the move. A cobweb on the tile whose ptn is already set returns
			// atrWlk[23] at once. One with ptn still -1 copies ptn_mem into ptn when gchr_spc is
			// 0.
			if ((int)app.gchr_char_type[num] == 1 && (int)app.gchr_move_type[num] != 9 && (int)app.atrWlk[21] <= num9 && (int)app.atrWlk[3] > 0 && num9 <= (int)app.atrWlk[3])
			{
				num9 = (int)app.atrWlk[1];
				gameSystem.COBWEB_TCB cobweb = this.pos_cobweb_tcb_get(app, num15 * 64, num16 * 64);
				if (cobweb != null && cobweb.ptn_mem != -1)
				{
					if (cobweb.ptn != -1)
					{
						num9 = (int)app.atrWlk[23];
						return num9;
					}
					if (app.gchr_spc[num] == 0)
					{
						cobweb.ptn = cobweb.ptn_mem;
					}
				}
				break;
			}
			// Passable terrain can still be blocked by a character at the corner (chr_hit_chk mode
			// 2) or by gctrl_ex_worp_hit_chk returning 0.
			int num22 = this.chr_hit_chk(app, num, (short)num11, (short)num12, 2);
			if (num22 >= 0)
			{
				if (num == (int)app.plyIdx && (int)app.gchr_char_type[num22] == 1)
				{
					app.ply_hit_mst = 1;
				}
				num9 |= 8192;
				break;
			}
			if (this.gctrl_ex_worp_hit_chk(app, num, (short)num11, (short)num12) == 0)
			{
				num9 |= 8192;
				break;
			}
		}
		if (num9 < (int)app.atrWlk[1] && (num9 & 8192) == 0)
		{
			for (int j = 1; j < num2; j++)
			{
				// When the first corner and another corner are both at or above atrWlk[23] but
				// would end on different heights, the move returns 63 and no heights are stored.
				if (array[0] >= (int)app.atrWlk[23] && array[j] >= (int)app.atrWlk[23] && array2[0] != array2[j])
				{
					return 63;
				}
			}
			if (mod == 0)
			{
				for (int j = 0; j < num2; j++)
				{
					app.gchr_height[num][(int)this.move_point_tbl[(int)vec][j]] = (sbyte)array2[j];
				}
			}
		}
		// Bit 16384 is always cleared from the value returned.
		return num9 & -16385;
	}

	/// <summary>
	/// Sets all four corner heights from the low 4 bits of the tile height under (x, y).
	/// </summary>
	private void gchr_hig_get(gameSystem.GameLib app, int num, short x, short y)
	{
		sbyte b = (sbyte)((int)app.map_dat_height[(int)x / 64][(int)y / 64] & 15);
		for (int i = 0; i < 4; i++)
		{
			app.gchr_height[num][i] = b;
		}
	}

	private int talk_chk(gameSystem.GameLib app, int num, short x, short y, sbyte vec, int mode)
	{
		// Calls talk_chk_sub with no excluded index (not_chk -1) and the default distance. Outside
		// mode 99, a positive hit by character 0 or 1 copies chr_eve_pos into that character's
		// fall position.
		int num2 = this.talk_chk_sub(app, num, x, y, vec, mode, -1, -1);
		if (mode != 99 && num2 > 0 && num < 2)
		{
			app.chr_eve_pos_fall_x[num] = app.chr_eve_pos_x;
			app.chr_eve_pos_fall_y[num] = app.chr_eve_pos_y;
		}
		return num2;
	}

	/// <summary>
	/// Probes the mover's corners for a map tile or a character. It returns the attribute or
	/// character index of the nearest candidate, or -1. Mode 3 and 99 look at map attributes in
	/// three bands: atrWlk[21] to atrWlk[3], up to atrWlk[5], and up to atrWlk[7]. Other modes look
	/// for characters.
	/// </summary>
	private int talk_chk_sub(gameSystem.GameLib app, int num, short x, short y, sbyte vec, int mode, int not_chk, int dist)
	{
		int[][] array = new int[4][];
		for (int i = 0; i < 4; i++)
		{
			array[i] = new int[4];
		}
		sbyte[] array2 = new sbyte[4];
		int num2 = 0;
		int num3 = 0;
		int num4 = (int)app.gchr_atr_size_x[num] - 1;
		int num5 = 0;
		int num6 = 0;
		int num7 = (int)app.gchr_atr_size_y[num] - 1;
		int num8 = 0;
		int num9 = 0;
		int num10;
		int num11;
		int num13 = 0;
		int num14 = 2;
		int num15 = 0;
		int num16 = -1;
		// Bit 256 is removed from mode and passed on to gctrl_chr_idx_search as a separate flag.
		if ((mode & 256) != 0)
		{
			mode &= -257;
			num2 = 256;
		}
		if (mode == 1)
		{
			x = this.muki_pos_get2(app, 0, (short)x, (sbyte)vec, (int)app.gchr_spd[num]);
			y = this.muki_pos_get2(app, 1, (short)y, (sbyte)vec, (int)app.gchr_spd[num]);
		}
		if (num == 0 && app.ply_efe_num == 1 && app.ply_efe_cnt > 0)
		{
			num5 = 1;
		}
		// Mode 3 and above, gchr_flg bit 32768, or the player effect counter all switch to a
		// four-corner probe. This probe uses the facing direction, with diagonal bits removed, and
		// move_point_tbl3.
		if (mode >= 3 || (app.gchr_flg[num] & 32768) != 0 || num5 != 0)
		{
			num14 = 4;
			vec = (sbyte)(app.gchr_muki[num] & 3);
			num16 = this.mov_flo_dis_chk(app, num, 0, 0);
		}
		else if (vec >= 4 && mode != 0)
		{
			num14 = 3;
		}
		for (int i = 0; i < num14; i++)
		{
			int num17 = (int)x;
			int num18 = (int)y;
			array[i][0] = -1;
			array2[i] = 4;
			sbyte b = (num14 != 4) ? this.move_point_tbl[(int)vec][i] : this.move_point_tbl3[(int)vec & 3][i];
			switch (b)
			{
			case 1:
				num17 += num4;
				break;
			case 2:
				num18 += num7;
				break;
			case 3:
				num17 += num4;
				num18 += num7;
				break;
			}
			int num19 = num17 / 64;
			int num20 = num18 / 64;
			if (num19 < 0 || num19 >= (int)app.map_size_x || num20 < 0 || num20 >= (int)app.map_size_y)
			{
				continue;
			}
			if (mode == 3 || mode == 99)
			{
				int num12 = this.map_hit_get(app, num, num19, num20, 0);
				if (num12 > 0)
				{
					// An attribute counts if it lies in atrWlk[21]..atrWlk[7]. When atrWlk[7] is
					// 0, it also counts if it lies between atrWlk[21] and atrWlk[3] or atrWlk[5].
					if ((num12 >= (int)app.atrWlk[21] && num12 <= (int)app.atrWlk[7]) || ((int)app.atrWlk[7] == 0 && num12 >= (int)app.atrWlk[21] && (num12 <= (int)app.atrWlk[3] || num12 <= (int)app.atrWlk[5])))
					{
						if (mode != 99)
						{
							num10 = (int)app.gchr_x[num] + (num4 + 1) / 2;
							num11 = (int)app.gchr_y[num] + (num7 + 1) / 2;
						}
						else
						{
							num10 = (int)x + (num4 + 1) / 2;
							num11 = (int)y + (num7 + 1) / 2;
						}
						// The reference point is the box centre pushed down by a quarter of its
						// height. Separate x and y distances to the tile centre are then measured.
						num11 += (num7 + 1) / 4;
						int num21 = num20 * 64 + 32;
						int num22 = this.sub_dis_get2(app, num10, 0, num19 * 64 + 32, 0);
						int num23 = this.sub_dis_get2(app, 0, num11, 0, num21);
						if (num12 <= (int)app.atrWlk[3])
						{
							app.worp_on_flg = 1;
							if (i == 1 && num8 > 0)
							{
								array[0][0] = -1;
							}
							if (num16 > 0)
							{
								break;
							}
							int num24;
							int num25;
							// The allowed offset is 32 pixels. For characters 0 and 1 it shrinks
							// by one step while now_mov_flg is set. For example, with cel_move_cnt
							// 4 the offset is 32 - 16 = 16.
							if (num < 2)
							{
								if (app.now_mov_flg > 0)
								{
									num24 = 32 - 64 / (int)gameSystem.cel_move_cnt;
									num25 = 32 - 64 / (int)gameSystem.cel_move_cnt;
								}
								else
								{
									num24 = 32;
									num25 = 32;
								}
							}
							else
							{
								num24 = (num25 = 32);
							}
							// After one first-band hit (num9 > 0), later corners are accepted
							// without the distance test. A player whose first hit is on a later
							// corner counts twice, so num9 reaches 2 at once.
							if ((num != (int)app.plyIdx || (int)app.scr_flg[37] == 0) && ((num22 <= num24 && num23 <= num25) || num9 > 0))
							{
								array2[num13] = b;
								num13++;
								array[i][0] = num12;
								array[i][1] = num19;
								array[i][2] = num20;
								array[i][3] = 0;
								num3 = 1;
								num9++;
								if (num == (int)app.plyIdx && i > 0 && num9 < 2)
								{
									num9++;
								}
							}
						}
						else if (num12 <= (int)app.atrWlk[5])
						{
							// A second-band tile at the first corner of a two- or three-corner
							// probe restarts the loop with four corners. Setting i to -1 makes the
							// loop begin again at 0.
							if (i == 0 && num14 != 4)
							{
								if ((int)vec >= 4)
								{
									vec = (sbyte)(app.gchr_muki[num] & 3);
								}
								num14 = 4;
								i = -1;
							}
							else if (i == 0 || num8 > 0)
							{
								array[i][0] = num12;
								array[i][1] = num19;
								array[i][2] = num20;
								array[i][3] = 0;
								num3 = 1;
								num8++;
							}
							else
							{
								if (num9 == 0)
								{
									num3 = 0;
								}
								num8 = 0;
							}
						}
						else if (num12 <= (int)app.atrWlk[7])
						{
							// Third-band tiles stop the probe at the first close corner: within 16
							// by 16, or 24 by 40 in mode 3 when warp_chk_flg is set.
							if (mode == 3 && this.warp_chk_flg != 0)
							{
								if (num22 <= 24 && num23 <= 40)
								{
									array[i][0] = num12;
									array[i][1] = num19;
									array[i][2] = num20;
									array[i][3] = 0;
									num3 = 1;
									break;
								}
							}
							else if (num22 <= 16 && num23 <= 16)
							{
								array[i][0] = num12;
								array[i][1] = num19;
								array[i][2] = num20;
								array[i][3] = 0;
								num3 = 1;
								break;
							}
						}
					}
				}
			}
			else if (mode != 99)
			{
				app.worp_ret = -1;
				// Mode 0, or a tile with map bit 8192, searches by index. Mode 0 accepts only
				// character types 2, 9, 11 and 12, and other modes accept every other type. The
				// target must also pass chk_scr_area.
				if (mode == 0 || (((int)app.map_data[num19][num20] & 8192) != 0))
				{
					int num26 = this.gctrl_chr_idx_search(app, num, (short)num17, (short)num18, 128 | num2 | mode);
					if (num26 != -1)
					{
						if ((mode != 0 && (int)app.gchr_char_type[num26] != 2 && (int)app.gchr_char_type[num26] != 9 && (int)app.gchr_char_type[num26] != 11 && (int)app.gchr_char_type[num26] != 12) || (mode == 0 && ((int)app.gchr_char_type[num26] == 2 || (int)app.gchr_char_type[num26] == 9 || (int)app.gchr_char_type[num26] == 11 || (int)app.gchr_char_type[num26] == 12)))
						{
							if (this.chk_scr_area(app, num26, (int)app.gchr_x[num26], (int)app.gchr_y[num26], 0, 0))
							{
								num3 = 1;
								array[i][3] = 1;
								// Column 3 records the kind of hit: 0 for a tile, 1 for a
								// character, 2 for the character matched by worp_ret.
								if (app.worp_ret != -1 && (int)app.worp_chr_idx == num26)
								{
									array[i][3] = 2;
								}
								array[i][0] = num26;
								array[i][1] = num17;
								array[i][2] = num18;
							}
						}
					}
				}
				else
				{
					int num27 = this.chr_hit_chk_sub(app, num, (short)num17, (short)num18, 0, 0, not_chk);
					if (num27 > 0)
					{
						num3 = 1;
						array[i][3] = 1;
						if (app.worp_ret != -1 && (int)app.worp_chr_idx == num27)
						{
							array[i][3] = 2;
						}
						array[i][0] = num27;
						array[i][1] = num17;
						array[i][2] = num18;
					}
				}
			}
		}
		if (num3 <= 0)
		{
			return -1;
		}
		int num28 = dist;
		int num29 = -1;
		num16 = -1;
		num10 = (int)app.gchr_x[num] + (int)app.gchr_atr_size_x[num] / 2;
		num11 = (int)app.gchr_y[num] + (int)app.gchr_atr_size_y[num] / 2;
		for (int i = 0; i < num14; i++)
		{
			int num30 = array[i][0];
			if (num30 != -1)
			{
				int num31;
				int num32;
				int num33;
				int num34;
				if (mode == 99 || mode == 3 || array[i][3] == 0)
				{
					num31 = array[i][1] * 64;
					num32 = array[i][2] * 64;
					num33 = 64;
					num34 = 64;
				}
				else
				{
					num31 = (int)app.gchr_object_x[num30];
					num32 = (int)app.gchr_object_y[num30];
					num33 = (int)app.gchr_atr_size_x[num30];
					num34 = (int)app.gchr_atr_size_y[num30];
				}
				// With dist -1, the first candidate's limit is the distance at which the two
				// boxes' half sizes touch. Only strictly nearer candidates win after that.
				if (num28 == -1)
				{
					int num35 = (int)(app.gchr_atr_size_x[num] / 2) + num33 / 2;
					int num36 = (int)(app.gchr_atr_size_y[num] / 2) + num34 / 2;
					num28 = this.sub_dis_get(app, 0, 0, num35, num36);
				}
				int num37 = this.sub_dis_get(app, num10, num11, num31 + num33 / 2, num32 + num34 / 2);
				if (num37 >= 0 && num37 < num28)
				{
					num28 = num37;
					num29 = num30;
					num16 = array[i][3];
					if (mode == 3)
					{
						app.chr_eve_pos_x = (short)num31;
						app.chr_eve_pos_y = (short)num32;
					}
					num6 = num31;
					num15 = num32;
				}
			}
		}
		if (mode == 3 || mode == 99)
		{
			if (num29 <= (int)app.atrWlk[3])
			{
				// A tile winner with a cobweb on it cancels the whole result.
				if (this.cobweb_pos_chk(app, num6, num15) != -1)
				{
					return -1;
				}
				if (mode == 3)
				{
					// With four or more first-band hits, the event position is the character's own
					// position. With two hits whose first two corner codes are known,
					// chr_ver_chk_tbl picks one coordinate to snap down to a multiple of 64.
					if (num9 >= 4)
					{
						app.chr_eve_pos_x = app.gchr_x[num];
						app.chr_eve_pos_y = app.gchr_y[num];
					}
					else if (num9 > 1 && (int)array2[0] < 4 && (int)array2[1] < 4)
					{
						app.chr_eve_pos_x = app.gchr_x[num];
						app.chr_eve_pos_y = app.gchr_y[num];
						int num38 = (int)this.chr_ver_chk_tbl[(int)array2[0]][(int)array2[1]];
						switch (num38)
						{
						case 0:
							app.chr_eve_pos_x = (short)(((int)app.gchr_x[num] + num4) / 64 * 64);
							break;
						case 1:
							app.chr_eve_pos_y = (short)((int)app.gchr_y[num] / 64 * 64);
							break;
						case 2:
							app.chr_eve_pos_x = (short)((int)app.gchr_x[num] / 64 * 64);
							break;
						case 3:
							app.chr_eve_pos_y = (short)(((int)app.gchr_y[num] + num7) / 64 * 64);
							break;
						}
					}
				}
			}
			else if (num29 <= (int)app.atrWlk[5])
			{
				// A second-band winner needs a run of at least four corners for directions 0 and
				// 2, and at least two for the others.
				if (vec == 2 || vec == 0)
				{
					if (num8 < 4)
					{
						num29 = -1;
					}
				}
				else if (num8 < 2)
				{
					num29 = -1;
				}
			}
		}
		else if (num29 != -1 && num16 > 0)
		{
			if ((int)app.gchr_char_type[num29] == 2 || (int)app.gchr_char_type[num29] == 9 || (int)app.gchr_char_type[num29] == 11 || (int)app.gchr_char_type[num29] == 12)
			{
				// Move type 5 targets are kept, and they mark the player with flag 32768. This
				// flag makes the next call use the four-corner probe.
				if ((int)app.gchr_move_type[num29] == 5)
				{
					if (num == (int)app.plyIdx)
					{
						app.gchr_flg[num] |= 32768;
					}
				}
				else if (num16 == 2)
				{
					// A kind-2 match also requires the mover's centre to lie within half the
					// target's width and half its height of the target's centre.
					int num39 = (int)(app.gchr_atr_size_x[num29] / 2);
					int num40 = (int)(app.gchr_atr_size_y[num29] / 2);
					int num41 = (int)app.gchr_x[num29] + num39;
					int num42 = (int)app.gchr_y[num29] + num40;
					int num43 = num10 - num41;
					if (num43 < 0)
					{
						num43 *= -1;
					}
					int num44 = num11 - num42;
					if (num44 < 0)
					{
						num44 *= -1;
					}
					if (num43 > num39 || num44 > num40)
					{
						num29 = -1;
					}
				}
			}
			else if ((int)app.gchr_char_type[num29] != 1 && num28 > (int)app.gchr_atr_size_x[num29] + 64 / (int)gameSystem.cel_move_cnt / 2 && num28 > (int)app.gchr_atr_size_y[num29] + 64 / (int)gameSystem.cel_move_cnt / 2 && (int)app.gchr_weight[num29] % 10 == 0)
			{
				num29 = -1;
			}
		}
		return num29;
	}

	/// <summary>
	/// Probes all four corners from move_point_tbl3 using the low 12 bits of map_data. Tiles up to
	/// atrWlk[3] are skipped. With flg 1, the result is 1 only when all four corners are in the
	/// atrWlk[5] band. With flg 2, it is 1 at the first corner in the atrWlk[7] band, provided
	/// atrWlk[7]'s low byte is not -1.
	/// </summary>
	private int map_floor_chk(gameSystem.GameLib app, int num, int x, int y, int vec, int flg)
	{
		int num2 = 0;
		int num3 = (int)app.gchr_atr_size_x[num] - 1;
		int num4 = (int)app.gchr_atr_size_y[num] - 1;
		for (int i = 0; i < 4; i++)
		{
			int i2 = x;
			int i3 = y;
			switch (this.move_point_tbl3[vec & 3][i])
			{
			case 1:
				i2 += num3;
				break;
			case 2:
				i3 += num4;
				break;
			case 3:
				i2 += num3;
				i3 += num4;
				break;
			}
			int num5 = (int)app.map_data[i2 / 64][i3 / 64] & 4095;
			if ((num5 >= (int)app.atrWlk[21] && num5 <= (int)app.atrWlk[7]) || ((int)app.atrWlk[7] == 0 && num5 >= (int)app.atrWlk[21] && num5 <= (int)app.atrWlk[5]))
			{
				if (num5 <= (int)app.atrWlk[3])
				{
					continue;
				}
				if (num5 <= (int)app.atrWlk[5])
				{
					num2++;
					if (flg == 1 && num2 >= 4)
					{
						return 1;
					}
				}
				else
				{
					if ((sbyte)app.atrWlk[7] != -1 && num5 <= (int)app.atrWlk[7] && flg == 2)
					{
						return 1;
					}
				}
			}
		}
		return 0;
	}

	/// <summary>
	/// Orders the start and end coordinates so that sou is at most dis, and converts the tile index
	/// to pixels. It then checks whether the swept span reaches a strip one step (64 /
	/// cel_move_cnt) thick at the tile's top or left edge, or two steps thick at the bottom or
	/// right. Returns -1 to pass, or toti to block.
	/// </summary>
	private int hedge_hit_chk(gameSystem.GameLib app, int toti, int point, int souX, int souY, int disX, int disY, int mapX, int mapY)
	{
		if (souX > disX)
		{
			int num = disX;
			disX = souX;
			souX = num;
		}
		if (souY > disY)
		{
			int num = disY;
			disY = souY;
			souY = num;
		}
		mapX *= 64;
		mapY *= 64;
		if (toti <= (int)app.atrWlk[8] && (int)app.atrWlkCnt[8] > 0)
		{
			// For example, with cel_move_cnt 4 the top strip is mapY to mapY + 16. A span outside
			// it passes for top-row corners, or when the span starts more than 64 pixels past the
			// strip.
			if (souY > mapY + 64 / (int)gameSystem.cel_move_cnt || disY < mapY)
			{
				if ((point & 2) == 0 || souY - (mapY + 64 / (int)gameSystem.cel_move_cnt) > 64)
				{
					return -1;
				}
			}
		}
		else if (toti <= (int)app.atrWlk[9] && (int)app.atrWlkCnt[9] > 0)
		{
			if (souY > mapY + 64 || disY < mapY + (64 - 64 / (int)gameSystem.cel_move_cnt * 2))
			{
				// For the bottom strip the test is reversed: bottom-row corners (point bit 2 set)
				// pass, as do spans starting more than 64 pixels above it.
				if ((point & 2) == 2 || mapY + (64 - 64 / (int)gameSystem.cel_move_cnt * 2) - souY > 64)
				{
					return -1;
				}
			}
		}
		else if (toti <= (int)app.atrWlk[10] && (int)app.atrWlkCnt[10] > 0)
		{
			if (souX > mapX + 64 / (int)gameSystem.cel_move_cnt || disX < mapX)
			{
				if ((point & 1) == 0 || souX - (mapX + 64 / (int)gameSystem.cel_move_cnt) > 64)
				{
					return -1;
				}
			}
		}
		else if (toti <= (int)app.atrWlk[11] && (int)app.atrWlkCnt[11] > 0)
		{
			// This mirrors the bottom strip on the x axis, using corner bit 1 and a strip of two
			// steps at the tile's right side.
			if (souX > mapX + 64 || disX < mapX + (64 - 64 / (int)gameSystem.cel_move_cnt * 2))
			{
				if ((point & 1) == 1 || mapX + (64 - 64 / (int)gameSystem.cel_move_cnt * 2) - souX > 64)
				{
					return -1;
				}
			}
		}
		return toti;
	}
}
