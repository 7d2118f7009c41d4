public partial class gameSystem
{

	/// <summary>
	/// Resets the per-map character and control state: it clears counters, flags and selections,
	/// sets index ranges to empty and calls ply_efe_draw_clr, move_chr_init, ply_npc_init and
	/// ply_next_pos_init in that order. A few values are kept or consumed instead of cleared: the
	/// walk-end backup, effect 5, a pending floor-damage pattern and the talk slot.
	/// </summary>
	private void gctrl_gchr_init(gameSystem.GameLib app)
	{
		this.gchr_rinsetu_idx = -1;
		app.move_masu_flg = 0;
		app.chr_disp_off_x = (app.chr_disp_off_y = 0);
		app.omori_wit_old = (app.omori_wit = -1);
		for (int i = 0; i < 8; i++)
		{
			app.itemDspCnt[i] = 0;
		}
		// The shot pool has a single slot, the same bound tama_make searches.
		for (int j = 0; j < 1; j++)
		{
			app.tama_flg[j] = 0;
		}
		this.ply_efe_draw_clr(app);
		sbyte zero;
		// zero is assigned 0 and then reused to fill the sbyte fields that follow.
		app.movKey = (app.magTrg = (app.play_lock_cnt = (sbyte)(zero = 0)));
		app.sikake_idx_max = zero;
		app.lif_idx_max = zero;
		app.mst_idx_sta = 0;
		// A start of 0 with a max of -1 leaves an inclusive start..max range empty.
		app.mst_idx_max = -1;
		app.brk_idx_sta = 0;
		app.brk_idx_max = -1;
		app.flo_idx_max = 0;
		app.flo_ply_sub_flg = 0;
		app.scr_flg[15] = 0;
		app.iniMesFlg = 0;
		app.selSys = (app.selMnu = (app.selItm = (app.selEqu = 0)));
		app.mnuFlg = 0;
		app.plyDth = 0;
		app.magSelFlg = 0;
		app.squ_hit_cnt = 0;
		app.brkChrIdx = -1;
		app.item_chk_cnt = 1;
		for (int k = 0; k < 2; k++)
		{
			app.ply_rep_pos_flg[k] = 0;
		}
		for (int l = 0; l < 200; l++)
		{
			app.gchr_flg[l] = 0;
			app.gchr_flg2[l] = 0;
		}
		app.draw_chr_zoom = 100;
		// Rounds the screen height up to a multiple of 64, e.g. 600 gives 663 / 64 = 10, times 64
		// = 640; draw_chr_sub_sub and draw_chr_cut use this as the bottom clip line.
		app.draw_chr_line = (short)((this.screen_height + 63) / 64 * 64);
		app.draw_fall_line = 0;
		app.draw_chr_line_fall[0] = (app.draw_chr_line_fall[1] = (short)((this.screen_height + 63) / 64 * 64));
		app.draw_chr_zoom_fall[0] = (app.draw_chr_zoom_fall[1] = 100);
		app.draw_chr_zoom_idx = (app.draw_chr_zoom_idx_sub = -1);
		app.draw_fall_line_fall[0] = (app.draw_fall_line_fall[1] = 0);
		app.pshChr = (app.pshCnt = -1);
		app.eveChrCnt = 0;
		app.tboxIdx = -1;
		app.mov_vec = (app.mov_joy_old = 0);
		this.move_chr_init(app);
		// The backed-up walk-end flag is restored before the backup is zeroed, so a saved value
		// carries through exactly one init.
		app.player_walk_end_flg = app.player_walk_end_flg_bk;
		app.player_walk_end_flg_bk = 0;
		for (int x = 0; x < app.map_size_x; x++)
		{
			for (int y = 0; y < app.map_size_y; y++)
			{
				// -8193 is every bit except 8192, so only that bit is cleared in every map cell
				// and the other attribute bits are kept.
				app.map_data[x][y] &= -8193;
			}
		}
		app.next_sroll_init = 2;
		app.scr_x = (app.scr_y = -9999);
		app.map_jamp_flg = true;
		app.add_scr_x = (app.add_scr_y = 0);
		app.ply_sub_jmp_flg_wait = 0;
		app.ply_sub_num = (app.ply_sub_jmp_flg = (app.ply_sub_mov_flg = (app.ply_sub_jmp_vec = (app.ply_chg_flg = (app.ply_ent_flg = (app.ply_srp_flg = (app.ply_sub_srp_flg = (sbyte)(zero = 0))))))));
		app.ply_buf_chk = zero;
		app.ply_act_flg = (app.ply_act_num = -1);
		app.old_ply_act_num = -1;
		app.ply_efe_dis = 0;
		app.chr_eve_num = (app.chr_eve_num_sub = -1);
		app.ply_jmp_cnt = 0;
		app.ply_hit_mst = 0;
		app.ply_srp_cnt = (app.ply_sub_srp_cnt = (app.ply_wit_cnt = 0));
		app.chr_eve_fal_siz = 0;
		// A running effect number 5 keeps its counter, vector and level through init; any other
		// effect is cleared.
		if (app.ply_efe_num != 5)
		{
			app.ply_efe_num = (app.ply_efe_cnt = -1);
			app.ply_efe_vec = (app.ply_efe_level = zero);
		}
		app.mag_atk_cnt = 0;
		app.not_mag_cnt = 0;
		app.worp_chr_idx = (app.ship_chr_idx = (app.ship_ori_idx = (app.bomb_chr_idx = -1)));
		app.bom_act_pha = 0;
		// Uses the same two scr_hensu entries (299 and 300) that gctrl_play_make packs into a map
		// code.
		app.flo_start_idx = this.get_map_item_num2(app, (int)app.scr_hensu[299], (int)app.scr_hensu[300], 0);
		app.lif_thw_flg = 0;
		app.mst_eve_cnt = (app.mst_eve_suc = (sbyte)(zero = 0));
		for (int m = 0; m < 20; m++)
		{
			app.mst_eve_pat[m] = 0;
		}
		for (int n = 0; n < 10; n++)
		{
			app.brk_hit_atr[n] = (app.brk_hit_cnt[n] = (sbyte)(zero = 0));
		}
		for (int w = 0; w < 120; w++)
		{
			app.worp_flg[w] = 0;
		}
		app.bk_talk_id = -1;
		app.now_hit_worp_idx = (app.now_hit_chr_num = -1);
		app.worpMukiSub = -1;
		app.worpPosXSub = (app.worpPosYSub = -1);
		app.worpPosAddX = (app.worpPosAddY = 0);
		this.ply_npc_init(app);
		app.worp_name_bk = (app.worp_bit_bk = -1);
		this.ply_next_pos_init(app);
		app.top_chg_flg = 0;
		app.top_chg_x = (app.top_chg_y = -1);
		app.yuka_dam_posx = (app.yuka_dam_posy = (app.yuka_dam_ptn = -1));
		// A pending floor-damage pattern is copied with its position from entries 1083 and 1084,
		// then zeroed, so it is applied only once.
		if (app.scr_hensu[1082] > 0)
		{
			app.yuka_dam_posx = (int)app.scr_hensu[1083];
			app.yuka_dam_posy = (int)app.scr_hensu[1084];
			app.yuka_dam_ptn = (int)app.scr_hensu[1082];
			app.scr_hensu[1082] = 0;
		}
		app.mov_yuka_wait = 0;
		app.airship_chg_wait = 0;
		// Marks the active talk partner's flag -1 before releasing the id, so no conversation
		// stays bound across the reset.
		if (app.gchr_talk_id != -1)
		{
			app.gchr_talk_flg[app.gchr_talk_id] = -1;
			app.gchr_talk_id = -1;
		}
		// Entry 3536 keeps its value only when continuing; otherwise it is reset to -1.
		if (app.continue_flg == 0)
		{
			app.scr_hensu[3536] = -1;
		}
		this.cntPlayMoveStop = 0;
	}

	private void gctrl_game_init(gameSystem.GameLib app)
	{
		this.sys_dialog_ctrl_init(app);
		app.mst_lok_fall = 0;
		app.map_png_num = -1;
		app.worpMuki2 = 3;
		app.local_map_jmp = 0;
		app.chr_make_pos_typ = 0;
	}

	/// <summary>
	/// Places character num at its own position, or at the warp position when worp_char_make_set
	/// has set chr_make_pos_typ to 1. The flag is consumed here. The position is snapped to the
	/// movement grid and copied to the old, object and make coordinates and to the 16.16
	/// fixed-point movement fields. The map code and position are also saved into scr_hensu blocks
	/// that are two entries wide, one entry per num of 0 or 1.
	/// </summary>
	private void gctrl_play_make(gameSystem.GameLib app, int num)
	{
		int posX = (int)app.gchr_x[num];
		int posY = (int)app.gchr_y[num];
		if (app.chr_make_pos_typ == 1)
		{
			posX = app.worpPosX;
			posY = app.worpPosY;
		}
		app.chr_make_pos_typ = 0;
		// Truncates to a multiple of 64 / cel_move_cnt, e.g. with cel_move_cnt 4 the step is 16
		// and x 70 becomes 64.
		posX = posX / (64 / (int)gameSystem.cel_move_cnt) * (64 / (int)gameSystem.cel_move_cnt);
		posY = posY / (64 / (int)gameSystem.cel_move_cnt) * (64 / (int)gameSystem.cel_move_cnt);
		app.gchr_old_x[num] = (app.gchr_object_x[num] = (app.gchr_x[num] = (app.gchr_make_x[num] = (short)posX)));
		app.gchr_old_y[num] = (app.gchr_object_y[num] = (app.gchr_y[num] = (app.gchr_make_y[num] = (short)posY)));
		if (num == app.plyIdx)
		{
			app.ply_sub_num = 199;
		}
		// Multiplying by 65536 stores pixels as 16.16 fixed point.
		app.ply_fmov_x[num] = (int)app.gchr_x[num] * 65536;
		app.ply_fmov_y[num] = (int)app.gchr_y[num] * 65536;
		app.ply_fmov_muki[num] = (sbyte)app.gchr_muki[num];
		// Packs the low 6 bits of entry 299 shifted left by 2 with entry 300, e.g. 5 and 2 give 20
		// | 2 = 22.
		int mapCode = ((int)app.scr_hensu[299] & 63) << 2 | (int)app.scr_hensu[300];
		app.scr_hensu[3730 + num] = (short)mapCode;
		app.scr_hensu[3732 + num] = app.gchr_x[num];
		app.scr_hensu[3734 + num] = app.gchr_y[num];
	}

	/// <summary>
	/// Only indices 0 and 1 own fixed-point movement slots; for them this resyncs the fixed-point
	/// position and re-reads the ground height at the pixel position.
	/// </summary>
	private void gctrl_play_pos_set(gameSystem.GameLib app, int num)
	{
		if (num < 2)
		{
			app.ply_fmov_x[num] = (int)app.gchr_x[num] * 65536;
			app.ply_fmov_y[num] = (int)app.gchr_y[num] * 65536;
			this.gchr_hig_get(app, num, (short)app.gchr_x[num], (short)app.gchr_y[num]);
		}
	}

	private void gctrl_play_muki_set(gameSystem.GameLib app, int num)
	{
		if (num < 2)
		{
			app.ply_fmov_muki[num] = (sbyte)app.gchr_muki[num];
		}
	}

	/// <summary>
	/// Must run before gctrl_play_make so that the next character placement uses worpPosX and
	/// worpPosY.
	/// </summary>
	private void worp_char_make_set(gameSystem.GameLib app)
	{
		app.chr_make_pos_typ = 1;
		this.GSYS.route_ctrl_init(1);
		this.ply_next_pos_init(app);
	}

	/// <summary>
	/// Offsets pos by size along direction muki on the axis selected by cod. When the low bit of
	/// muki equals cod, directions 0 and 3 add and 1 and 2 subtract, e.g. cod 0, muki 2, pos 100,
	/// size 64 gives 36. Otherwise only values with bit 4 set move: they subtract when bit 2 is
	/// clear and add when it is set.
	/// </summary>
	private short muki_pos_get2(gameSystem.GameLib app, int cod, short pos, sbyte muki, int size)
	{
		if ((int)(muki & 1) == cod)
		{
			if ((int)(muki + 1 & 2) == 0)
			{
				pos += (short)size;
			}
			else
			{
				pos -= (short)size;
			}
		}
		else if ((muki & 4) != 0)
		{
			if ((int)(muki & 2) == 0)
			{
				pos -= (short)size;
			}
			else
			{
				pos += (short)size;
			}
		}
		return pos;
	}

	/// <summary>
	/// Manhattan distance, e.g. (3,5) and (7,1) give 4 + 4 = 8.
	/// </summary>
	private int sub_dis_get2(gameSystem.GameLib app, int x1, int y1, int x2, int y2)
	{
		int dx = x1 - x2;
		if (dx < 0)
		{
			dx *= -1;
		}
		int dy = y2 - y1;
		if (dy < 0)
		{
			dy *= -1;
		}
		return dx + dy;
	}

	/// <summary>
	/// Splits spd into x and y components with mulFX on the cosine and sine of deg; the y component
	/// is negated, so a positive sine gives a negative y speed.
	/// </summary>
	private void chr_spd_set(gameSystem.GameLib app, int num, short deg, int spd)
	{
		app.gchr_spd_x[num] = this.mulFX(app, spd, this.cos_get(deg));
		app.gchr_spd_y[num] = (short)(this.mulFX(app, spd, this.sin_get(deg)) * -1);
	}

	private void tama_spd_set(gameSystem.GameLib app, int num, short deg, int sped)
	{
		app.tama_spd_x[num] = this.mulFX(app, sped, this.cos_get(deg));
		app.tama_spd_y[num] = (short)(this.mulFX(app, sped, this.sin_get(deg)) * -1);
	}

	/// <summary>
	/// Claims the first free slot (flag 0) and resets all of its fields to defaults; returns -1
	/// without changing anything when the slot is busy.
	/// </summary>
	private int tama_make(gameSystem.GameLib app)
	{
		int result = -1;
		for (int i = 0; i < 1; i++)
		{
			if (app.tama_flg[i] == 0)
			{
				result = i;
				break;
			}
		}
		if (result != -1)
		{
			app.tama_near_search_cnt[result] = 0;
			app.tama_near_search_deg[result] = -1;
			app.tama_lv[result] = 0;
			app.tama_flg[result] = 1;
			app.tama_next[result] = 0;
			app.tama_tim[result] = 0;
			app.tama_sch[result] = -1;
			app.tama_ofs_chr[result] = -1;
			app.tama_img[result] = 78;
			app.tama_zan_pat[result] = -1;
			app.tama_zan_pat2[result] = -1;
			app.tama_zof_x[result] = 0;
			app.tama_zof_y[result] = 0;
			app.tama_deg_add[result] = 0;
			app.tama_blink[result] = 0;
			app.tama_height[result] = 0;
			app.tama_map_not_hit_cnt[result] = 1;
			app.tama_efe[result] = 99;
			app.tama_img_pat_base[result] = 0;
			app.tama_wait[result] = 0;
			app.tama_life_cnt[result] = 0;
			app.tama_make_chr[result] = 0;
			app.tama_alpha[result] = 100;
			app.tama_zoom[result] = 100;
			app.tama_search_wait[result] = 0;
			app.tama_search_dis[result] = 0;
			app.tama_data[result] = 0;
		}
		return result;
	}

	/// <summary>
	/// Creates a stationary timed shot whose life is tim. Its height is the low 4 bits of the map
	/// height in the 64-pixel cell under posX and posY, and bits 2, 16 and 32 are added to the
	/// caller's flg. Returns -1 when no slot is free.
	/// </summary>
	private int time_tama_make(gameSystem.GameLib app, short posX, short posY, short sizX, short sizY, short str, short tim, int flg)
	{
		int idx = this.tama_make(app);
		if (idx != -1)
		{
			// Positions are stored times 32, e.g. posX 100 becomes 3200.
			app.tama_x[idx] = (int)posX * 32;
			app.tama_y[idx] = (int)posY * 32;
			app.tama_size_x[idx] = sizX;
			app.tama_size_y[idx] = sizY;
			app.tama_str[idx] = str;
			app.tama_height[idx] = (sbyte)((int)app.map_dat_height[(int)posX / 64][(int)posY / 64] & 15);
			app.tama_spd[idx] = (app.tama_spd_x[idx] = (app.tama_spd_y[idx] = 0));
			app.tama_tim[idx] = tim;
			app.tama_flg[idx] |= flg | 16 | 2 | 32;
			app.tama_near_search_cnt[idx] = 1;
			app.tama_near_search_deg[idx] = -1;
		}
		return idx;
	}

	private void draw_chr(gameSystem.GameLib app, int idx, int x, int y, int pat, int pri)
	{
		this.draw_chr_sub(app, idx, x, y, pat, pri, 100, 100);
	}

	/// <summary>
	/// chr_ptn holds four bytes per pattern (source x, source y, width, height) at half scale. The
	/// size is doubled and the point moved left and up by half of it, e.g. a width byte of 16 gives
	/// 32 pixels and shifts x by 16.
	/// </summary>
	private void draw_chr_center(gameSystem.GameLib app, int idx, int x, int y, int pat, int pri, int alpha, int zoom)
	{
		int ptnIdx = pat * 4;
		int width = ((int)this.chr_ptn[ptnIdx + 2] & 255) * 2;
		int height = ((int)this.chr_ptn[ptnIdx + 3] & 255) * 2;
		x -= width / 2;
		y -= height / 2;
		this.draw_chr_sub_sub(app, idx, x, y, pat, pri, alpha, zoom, zoom, 0);
	}

	private void draw_chr_sub(gameSystem.GameLib app, int idx, int x, int y, int pat, int pri, int alpha, int zoom)
	{
		this.draw_chr_sub_sub(app, idx, x, y, pat, pri, alpha, zoom, zoom, 0);
	}

	/// <summary>
	/// Priority below -10000 becomes -1, 0 becomes the y coordinate for depth sorting, positive
	/// values are raised by 9216, and other negatives pass unchanged. With zoomFlg 0 the sprite is
	/// clipped to the screen width and to draw_chr_line, and the clipped amounts cutX and cutY move
	/// the source rectangle. A sprite fully outside either edge returns early.
	/// </summary>
	private void draw_chr_sub_sub(gameSystem.GameLib app, int idx, int x, int y, int pat, int pri, int alpha, int zoomX, int zoomY, int zoomFlg)
	{
		int chrDispOffX = app.chr_disp_off_x;
		int chrDispOffY = app.chr_disp_off_y;
		int lineY = app.draw_chr_line;
		if (pri < -10000)
		{
			pri = -1;
		}
		else if (pri >= 0)
		{
			if (pri == 0)
			{
				pri = y;
			}
			else
			{
				pri += 9216;
			}
		}
		pat *= 4;
		int width = (int)(this.chr_ptn[pat + 2] * 2);
		int cutX = 0;
		if (zoomFlg == 0)
		{
			if (x + width > app.scr_put_dot_size_x)
			{
				width = app.scr_put_dot_size_x - x;
				if (width <= 0)
				{
					return;
				}
			}
			else if (x + width <= 0)
			{
				return;
			}
			cutX = 0;
			// E.g. x -10 with width 32: cutX becomes 10 and drawing starts at x 0 with 22 pixels.
			if (x < 0)
			{
				cutX = -x;
				x = 0;
			}
		}
		int height = (int)(this.chr_ptn[pat + 3] * 2);
		int cutY = 0;
		if (zoomFlg == 0)
		{
			if (y + height > lineY)
			{
				height = lineY - y;
				if (height <= 0)
				{
					return;
				}
			}
			else if (y + height <= 0)
			{
				return;
			}
			cutY = 0;
			if (y < 0)
			{
				cutY = -y;
				y = 0;
			}
		}
		x += app.scr_ofs_x;
		y += app.scr_ofs_y;
		if (zoomX < 100 || zoomY < 100)
		{
			if (zoomX < 1 || zoomY < 1)
			{
				return;
			}
			if (zoomFlg == 0)
			{
				// Shrinks toward the bottom centre, e.g. width 32, height 64, zoom 50 moves x by
				// 16 - 8 = 8 and y by 64 - 32 = 32.
				x += width / 2 - (width / 2 - cutX) * zoomX / 100;
				y += height - (height - cutY) * zoomY / 100;
			}
		}
		// Draws only when more than 1 pixel remains in each direction and the image slot holds an
		// entry other than -1.
		if (cutX >= 0 && cutY >= 0 && height - cutY > 1 && width - cutX > 1 && idx >= 0 && (int)this.shared_data.all_img[idx] != -1)
		{
			int all_img = (int)this.shared_data.all_img[idx];
			// Source offsets and sizes are halved into the half-scale units of chr_ptn, and zoom
			// is passed doubled.
			this.SprReqSub(all_img, x, y, ((int)this.chr_ptn[pat] * 2 + cutX + chrDispOffX) / 2, ((int)this.chr_ptn[pat + 1] * 2 + cutY + chrDispOffY) / 2, (width - cutX) / 2, (height - cutY) / 2, 0, 0, zoomX * 2, zoomY * 2, 0, pri, 0, alpha, 100);
		}
	}

	/// <summary>
	/// Draws an arbitrary full-pixel source rectangle with the same clipping and zoom anchoring as
	/// draw_chr_sub_sub, after shifting by ofsx and ofsy. Priority differs: -1 stays -1, but other
	/// negatives from -10000 up are raised, e.g. -5 becomes 9211.
	/// </summary>
	private void draw_chr_cut(gameSystem.GameLib app, int idx, int x, int y, int sx, int sy, int sizX, int sizY, int ofsx, int ofsy, int pri, int alpha, int zoom)
	{
		x -= ofsx;
		y -= ofsy;
		int lineY = app.draw_chr_line;
		if (pri < -10000)
		{
			pri = -1;
		}
		else if (pri != -1)
		{
			if (pri == 0)
			{
				pri = y;
			}
			else
			{
				pri += 9216;
			}
		}
		if (x + sizX > app.scr_put_dot_size_x)
		{
			sizX = app.scr_put_dot_size_x - x;
			if (sizX <= 0)
			{
				return;
			}
		}
		else if (x + sizX <= 0)
		{
			return;
		}
		int cutX = 0;
		if (x < 0)
		{
			cutX = -x;
			x = 0;
		}
		if (y + sizY > lineY)
		{
			sizY = lineY - y;
			if (sizY <= 0)
			{
				return;
			}
		}
		else if (y + sizY <= 0)
		{
			return;
		}
		int cutY = 0;
		if (y < 0)
		{
			cutY = -y;
			y = 0;
		}
		x += app.scr_ofs_x;
		y += app.scr_ofs_y;
		if (zoom < 100)
		{
			if (zoom < 1)
			{
				return;
			}
			x += sizX / 2 - (sizX / 2 - cutX) * zoom / 100;
			y += sizY - (sizY - cutY) * zoom / 100;
		}
		if (cutX >= 0 && cutY >= 0 && sizY - cutY > 1 && sizX - cutX > 1 && idx >= 0 && (int)this.shared_data.all_img[idx] != -1)
		{
			int all_img = (int)this.shared_data.all_img[idx];
			this.SprReq(all_img, x, y, (sx + cutX) / 2, (sy + cutY) / 2, (sizX - cutX) / 2, (sizY - cutY) / 2, 0, 0, zoom * 2, zoom * 2, 0, pri, 0);
		}
	}

	/// <summary>
	/// True unless num is the acted-on character without act flag 4 or 11, or player effect 3 or 4
	/// is running (counter 0 or more) and num is not 1.
	/// </summary>
	private bool obj_draw_chk(gameSystem.GameLib app, int num)
	{
		return (num != app.ply_act_num || (app.ply_act_flg == 4 || app.ply_act_flg == 11)) && (app.ply_efe_cnt < 0 || num == 1 || (app.ply_efe_num != 3 && app.ply_efe_num != 4));
	}

	/// <summary>
	/// Returns 1 only for characters with bit 1 set and char type 1, otherwise -1.
	/// </summary>
	private int ply_disp_chk(gameSystem.GameLib app, int num)
	{
		if ((app.gchr_flg[num] & 1) == 0 || app.gchr_char_type[num] != 1)
		{
			return -1;
		}
		return 1;
	}

	/// <summary>
	/// Hides the shadow (returns 0) when monster status field 13 of the low 16 bits of the status
	/// index has bit 2 set.
	/// </summary>
	private int monster_shadow_disp_chk(gameSystem.GameLib app, int num)
	{
		int result = 1;
		int statIdx = app.gchr_stat_idx[num] & 65535;
		if ((this.monster_status_get(app, statIdx, 13) & 2) != 0)
		{
			result = 0;
		}
		return result;
	}

	/// <summary>
	/// mod 0 tests character num, any other mod tests shot num. The character is forced visible in
	/// three cases: it is one of the first two while scr_flg[15] is set, it is the acted-on
	/// character, or it has flag bit 8192. A character size of 0 or less is treated as 64 square.
	/// Viewports 0 through scr_hensu[290] inclusive are checked for box overlap widened by ofs,
	/// plus 64 more on the left and top.
	/// </summary>
	private bool chk_scr_area(gameSystem.GameLib app, int num, int x, int y, int ofs, int mod)
	{
		int sizeX;
		int sizeY;
		if (mod == 0)
		{
			if (num < 2 && app.scr_flg[15] != 0 || app.ply_act_num == num || (app.gchr_flg[num] & 8192) != 0)
			{
				return true;
			}
			sizeX = (int)app.gchr_atr_size_x[num];
			sizeY = (int)app.gchr_atr_size_y[num];
			if (sizeX <= 0)
			{
				sizeY = (sizeX = 64);
			}
		}
		else
		{
			sizeX = (int)app.tama_size_x[num];
			sizeY = (int)app.tama_size_y[num];
		}
		for (int i = 0; i <= (int)app.scr_hensu[290]; i++)
		{
			if (x + sizeX > (int)app.v2_scr_x[i] - ofs - 64 && x < (int)app.v2_scr_x[i] + ofs + (int)app.v2_scr_put_dot_size_x[i] && y + sizeY > (int)app.v2_scr_y[i] - ofs - 64 && y < (int)app.v2_scr_y[i] + ofs + (int)app.v2_scr_put_dot_size_y[i])
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Only the palette counter is reset.
	/// </summary>
	private void ply_efe_draw_clr(gameSystem.GameLib app)
	{
		app.ply_plt_cnt = 0;
	}
}
