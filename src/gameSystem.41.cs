/*
 * Implements character movement for a tile map, plus several small checks used around it.
 * rikka_oriru_chk decides whether the player may get off at a tile. The kakoi helpers keep a list
 * of character indices and test points against those characters' boxes; kakoi_init must run before
 * kakoi_req fills the list, and the two scans read only the first kakoi_cnt entries.
 * gctrl_gchr_move is the main routine. It builds a target from a direction code, snaps it to the
 * cell grid and tests it with mov_hit_chk, possibly swapping in a slide target. It then either
 * commits the step through gctrl_gchr_move_add or runs the blocked handling, which covers
 * per-move-type reactions, a player jump, pushing and event triggering.
 */
using UnityEngine;

public partial class gameSystem
{
	/// <summary>
	/// Jagged table read by sai_change_set. The row is gchr_spc minus 5, the column is the current
	/// image number minus 1, and the value is the new image number.
	/// </summary>
	private sbyte[][] saikoro_ptn_chg_tbl;

	//通れるかのチェック
	private int rikka_oriru_chk(GameLib app, int mode)
	{
		// Returns 1 only if land_hit_chk gives a nonzero result, chr_hit_chk2 and talk_chk both
		// return -1, and the tile value falls in no rejecting mapchk row; otherwise it returns 0.
		int ret = 0;
		int work, i;
		short x, y;
		// Each row is {kind, low, high} with an inclusive range, and only rows of kind 0 reject.
		// For example, tile value 9 matches {0,8,9}, so the result is 0. Rows of kind 1 never
		// match in this loop.
		int[,] mapchk = new int[,]{
		{ 0,4,5 },
		{ 0,10,10 },
		{ 0,31,31 },
		{ 0,47,47 },
		{ 0,63,63 },
		{ 0,79,79 },
		{ 0,95,95 },
		{ 0,111,111 },
		{ 0,115,115 },
		{ 0,131,131 },
		{ 0,147,147 },
		{ 0,8,9 },
		{ 0,12,13 },
		{ 1,136,138 },
		{ 1,139,141 },
	};
		sbyte bk23_f;

		// The KEY_DIR_23 entry of scr_flg is saved and cleared so land_hit_chk runs with it at 0;
		// it is restored before the other checks, so the caller's value survives.
		bk23_f = app.scr_flg[KEY_DIR_23];
		app.scr_flg[KEY_DIR_23] = 0;
		x = app.gchr_x[app.plyIdx];
		y = app.gchr_y[app.plyIdx];
		// Mode 2 snaps the centre of the player's box down to the 64-pixel grid. For example,
		// x=100 with width 64 gives (100+32)/64 = 2, so x becomes 128.
		if(mode == 2)
		{
			x = (short)(((app.gchr_x[app.plyIdx] + app.gchr_atr_size_x[app.plyIdx] / 2) / 64) * 64);
			y = (short)(((app.gchr_y[app.plyIdx] + app.gchr_atr_size_y[app.plyIdx] / 2) / 64) * 64);
		}
		work = land_hit_chk(app, app.plyIdx, x, y);

		app.scr_flg[KEY_DIR_23] = bk23_f;
		if (work != 0 && chr_hit_chk2(app, app.plyIdx, x, y) == -1 && talk_chk(app, app.plyIdx, x, y, app.gchr_move_muki[app.plyIdx], 0) == -1)
		{
			// The pixel coordinates are turned into tile indices, and map_data_put is indexed
			// [column][row]; only the low 16 bits of the entry are compared.
			work = x / 64;
			y = (short)(y / 64);
			ret = 1;
			work = app.map_data_put[work][y] & 0xffff;
			for (i = 0; i < mapchk.GetLength(0); i++)
			{
				if (mapchk[i, 0] == 0 && work >= mapchk[i, 1] && work <= mapchk[i, 2])
				{
					ret = 0;
					break;
				}
			}
		}
		return ret;
	}
	private int airship_typ_get(GameLib app)
	{
		// Returns 2 for any app.
		int m = 2;
		return m;
	}
	private void kakoi_init(GameLib app)
	{
		// Only the count is reset; stale kakoi_num entries stay but are ignored because both scans
		// stop at kakoi_cnt.
		app.kakoi_cnt = 0;
	}
	private void kakoi_req(GameLib app, int num)
	{
		// Appends at index kakoi_cnt. The caller must keep the count within the length of
		// kakoi_num.
		int n = app.kakoi_cnt;
		app.kakoi_num[n] = num;
		app.kakoi_cnt++;
	}
	private int kakoi_hit_chk(GameLib app, int num)
	{
		// Returns the first registered index whose half-open pixel box contains the top-left point
		// of character num, or -1. When boxes overlap, registration order decides which one wins.
		int re = -1;
		int i;
		int x = app.gchr_x[num];
		int y = app.gchr_y[num];

		for (i = 0; i < app.kakoi_cnt; i++)
		{
			int l = app.kakoi_num[i];
			if (x >= app.gchr_x[l] && x < app.gchr_x[l] + app.gchr_atr_size_x[l] && y >= app.gchr_y[l] && y < app.gchr_y[l] + app.gchr_atr_size_y[l])
			{
				re = l;
				break;
			}
		}
		return re;
	}
	private int kakoi_wlk_chk(GameLib app, int mx, int my)
	{
		// Works in tile units: each box is divided by 64. Returns -1 if the tile is outside every
		// box, 0 if inside, and 1 for the tile one column right and two rows down from the box
		// corner. For example, a box at (128,64) sized 192x192 gives x=2, y=1; tile (3,3) returns
		// 1 and tile (2,1) returns 0.
		int re = -1;
		int i;
		for (i = 0; i < app.kakoi_cnt; i++)
		{
			int l = app.kakoi_num[i];
			int x = app.gchr_x[l] / 64;
			int y = app.gchr_y[l] / 64;
			int w = app.gchr_atr_size_x[l] / 64;
			int h = app.gchr_atr_size_y[l] / 64;

			if (mx >= x && mx < x + w && my >= y && my < y + h)
			{
				re = 0;
				if (mx == x + 1 && my == y + 2)
				{
					re = 1;
				}
				break;
			}
		}
		return re;
	}
	private void airship_ori_pos_hosei(GameLib app)
	{
		// Uses the same centre-to-64-grid snap as mode 2 of rikka_oriru_chk, but stores the result
		// in air_ship_obj_x/y.
		app.air_ship_obj_x = (short)(((app.gchr_x[app.plyIdx] + app.gchr_atr_size_x[app.plyIdx] / 2) / 64) * 64);
		app.air_ship_obj_y = (short)(((app.gchr_y[app.plyIdx] + app.gchr_atr_size_y[app.plyIdx] / 2) / 64) * 64);
	}
	private bool airship_top_chk(GameLib app, int num)
	{
		// The player is tested through scr_flg and air_ship_ofy. Any other character qualifies
		// only with image 94 and z divided by 4096 at least 48.
		bool v;
		v=false;
		if (num == app.plyIdx)
		{
			if (app.scr_flg[KEY_DIR_23] == 2 && app.air_ship_ofy >= KEY_DIR_SHARP)
			{
				v = true;
			}
		}
		else
		{
			if (app.gchr_image_num[num] == 94 && app.gchr_z[num] / 4096f >= 48f)
			{
				v = true;
			}
		}
		return v;
	}
	//--------------------------------------------
	private void sai_change_set(GameLib app, int num)
	{
		// Only the column falls back to 0 when out of range. The row is unchecked, so gchr_spc
		// must be at least 5 and within the table. For example, image 3 reads column 2.
		int w = app.gchr_spc[num] - 5;
		int i = app.gchr_image_num[num] - 1;
		if(i<0 || i>= saikoro_ptn_chg_tbl[w].Length)
		{
			i = 0;
		}
		app.gchr_image_num[num] = saikoro_ptn_chg_tbl[w][i];
	}
	private int touch_mov_cel_chk(GameLib app,int num,int movflg)
	{
		// Returns 0 whenever sys_save[28] is nonzero. Otherwise it returns 1 only for characters 0
		// or 1, with movflg not 4, no message wait, and both next-position values not -1.
		int re = 0;
		if(app.sys_save[28]!=0)
		{
			return 0;
		}
		if(num<2 && movflg!=4 && app.scr_msg_wait==0 && app.ply_next_pos_x!=-1 && app.ply_next_pos_y!=-1)
		{
			re = 1;
		}
		return re;
	}
	//--------------------------------------------
	private int gctrl_gchr_move(GameLib app, int num, sbyte code, short movesize, int flg, int speed, int chrSiz)
	{
		// A negative code repeats gchr_old_move, and -2 also zeroes speed and movesize. The return
		// value ox stays 0 on every path.
		int work, dir_kyk, bk_worp,isHitPlayer;
		int nuruF;
		sbyte newHitOk;
		short xw, yw, nxw, nyw;
		sbyte dir_fly, ox;
		// code_org keeps the original code for mov_hit_chk, nuru_chk_tbl and chr_nuru_move_chk,
		// because the diagonal cases rewrite code to 0 or 2.
		sbyte code_org = code;

		if (num == 0)
		{
			move_time_cnter_w = move_time_cnter;
		}
		dir_fly = 0;
		// Flag bits 8 or 1024 set dir_fly, which forces the grid snap in every direction case
		// below.
		if ((app.gchr_flg[num] & (8 + 1024)) != 0)
		{
			dir_fly = 1;
		}
		if (num < 2)
		{
			player_move_flg = 1;
		}
		bk_worp = 0;
		// For characters 0 and 1, a lock wait of -1 is replaced by 6.
		if (num < 2 && app.chr_ptn_lock_wait[num] == -1)
		{
			app.chr_ptn_lock_wait[num] = 6;
		}
		ox = 0;
		if (code < 0)
		{
			if (code == -2)
				movesize = (short)(speed = 0);

			code = app.gchr_old_move[num];
			code_org = code;
		}
		app.gchr_spd[num] = (short)speed;
		app.gchr_move_muki[num] = (sbyte)(code & KEY_DIR_1);
		xw = app.gchr_x[num];
		yw = app.gchr_y[num];

		// In touch-cell mode the step becomes KEY_DIR_18 and the start point is snapped down to
		// that size.
		if (touch_mov_cel_chk(app,num,0) != 0)
		{
			movesize = KEY_DIR_18;
			xw = (short)((xw / KEY_DIR_18) * KEY_DIR_18);
			yw = (short)((yw / KEY_DIR_18) * KEY_DIR_18);
		}
		// work is the map attribute under the start point offset by KEY_DIR_18, sampled before any
		// move. It is later compared with the atrWlk thresholds.
		work = map_hit_get(app, num, (xw + KEY_DIR_18) / 64, (yw + KEY_DIR_18) / 64, 0);
		app.now_worp_hit = 0;
		if(num==app.plyIdx && gctrl_ex_worp_hit_chk(app,num,xw,yw)==0)
		{
			app.now_worp_hit = 1;
		}

		dir_kyk = 0;
		nxw = nyw = 0;
		// The slide outputs are reset to -1 so stale values from an earlier call are not reused.
		app.nuru_yw = (app.nuru_xw = -1);
		nuruF = 0;
		if (speed == 0 || movesize == 0)
		{
			movesize = (short)(speed = 0);
		}
		else if (dir_kyk == 0 && flg != 4 && movesize == speed)
		{
			// Rounds movesize up to a multiple of the cell step c = USER_KEY_BUTTON_MAX /
			// cel_move_cnt. For example, with c=16 and movesize 10: (10+15)/16*16 = 16.
			speed = movesize = (short)(((movesize + USER_KEY_BUTTON_MAX / cel_move_cnt - 1) / (USER_KEY_BUTTON_MAX / cel_move_cnt)) * (USER_KEY_BUTTON_MAX / cel_move_cnt));
		}
		if (app.move_masu_flg == 0 && flg != 4 && touch_mov_cel_chk(app,num, 0) == 0)
		{
			// movesize becomes speed rounded up to a step, and speed becomes movesize divided by
			// the frame count. For example, with c=16 and speed 6: movesize 16, frames (16+5)/6 =
			// 3, speed 16/3 = 5.
			if (speed % (USER_KEY_BUTTON_MAX / cel_move_cnt) != 0)
			{
				movesize = (short)(((speed + USER_KEY_BUTTON_MAX / cel_move_cnt - 1) / (USER_KEY_BUTTON_MAX / cel_move_cnt)) * (USER_KEY_BUTTON_MAX / cel_move_cnt));
				speed = (movesize + speed - 1) / speed;
				speed = (short)(movesize / speed);
			}
			else
			{
				movesize = (short)speed;
			}
		}
		// If the KEY_DIR_2 bit is set, no position change is computed.
		if ((code & KEY_DIR_2) == 0)
		{
			if (num < 2)
			{
				app.ply_fmov_muki[num] = code;
				// The sub player's speed override applies only when scr_hensu[3700] has both bits
				// 2 and 128.
				if (num == app.ply_sub_num && app.ply_spd_chg[num] != 0 && (app.scr_hensu[3700] & 2) != 0 && (app.scr_hensu[3700] & 128) != 0)
				{
					speed = movesize = app.ply_spd_chg[num];
				}
			}
			switch (code)
			{
				case 0:
					{
						// With route_move the step is movesize; otherwise it is a whole
						// USER_KEY_BUTTON_MAX. nxw/nyw record only the delta.
						if (route_move != 0)
						{
							xw = (short)(xw + movesize);
							nxw = (short)(nxw+movesize);
						}
						else
						{
							xw += USER_KEY_BUTTON_MAX;
							nxw += USER_KEY_BUTTON_MAX;
						}
						// Under the snap conditions, the axis being moved in the positive
						// direction rounds up to a step and every other axis rounds down; the
						// other direction cases follow the same rule.
						if (dir_fly != 0 || (app.move_masu_flg == 2 && num < 2 || dir_kyk != 0 && num == app.plyIdx))
						{
							xw = (short)(((xw + USER_KEY_BUTTON_MAX / cel_move_cnt - 1) / (USER_KEY_BUTTON_MAX / cel_move_cnt)) * (USER_KEY_BUTTON_MAX / cel_move_cnt));
							yw = (short)((yw / (USER_KEY_BUTTON_MAX / cel_move_cnt)) * (USER_KEY_BUTTON_MAX / cel_move_cnt));
						}
						break;
					}
				case 1:
					{
						if (route_move != 0)
						{
							yw = (short)(yw - movesize);
							nyw = (short)(nyw - movesize);
						}
						else
						{
							yw -= USER_KEY_BUTTON_MAX;
							nyw -= USER_KEY_BUTTON_MAX;
						}
						if (dir_fly != 0 || (app.move_masu_flg == 2 && num < 2 || dir_kyk != 0 && num == app.plyIdx))
						{
							xw = (short)(((xw / (USER_KEY_BUTTON_MAX / cel_move_cnt)) * (USER_KEY_BUTTON_MAX / cel_move_cnt)));
							yw = (short)(((yw / (USER_KEY_BUTTON_MAX / cel_move_cnt)) * (USER_KEY_BUTTON_MAX / cel_move_cnt)));
						}
						break;
					}
				case 2:
					{
						if (route_move != 0)
						{
							xw = (short)((xw - movesize));
							nxw = (short)((nxw - movesize));
						}
						else
						{
							xw -= USER_KEY_BUTTON_MAX;
							nxw -= USER_KEY_BUTTON_MAX;
						}
						if (dir_fly != 0 || (app.move_masu_flg == 2 && num < 2 || dir_kyk != 0 && num == app.plyIdx))
						{
							xw = (short)(((xw / (USER_KEY_BUTTON_MAX / cel_move_cnt)) * (USER_KEY_BUTTON_MAX / cel_move_cnt)));
							yw = (short)(((yw / (USER_KEY_BUTTON_MAX / cel_move_cnt)) * (USER_KEY_BUTTON_MAX / cel_move_cnt)));
						}
						break;
					}
				case 3:
					{
						if (route_move != 0)
						{
							yw = (short)(yw + movesize);
							nyw = (short)(nyw + movesize);
						}
						else
						{
							yw += USER_KEY_BUTTON_MAX;
							nyw += USER_KEY_BUTTON_MAX;
						}
						if (dir_fly != 0 || (app.move_masu_flg == 2 && num < 2 || dir_kyk != 0 && num == app.plyIdx))
						{
							xw = (short)(((xw / (USER_KEY_BUTTON_MAX / cel_move_cnt)) * (USER_KEY_BUTTON_MAX / cel_move_cnt)));
							yw = (short)(((yw + USER_KEY_BUTTON_MAX / cel_move_cnt - 1) / (USER_KEY_BUTTON_MAX / cel_move_cnt)) * (USER_KEY_BUTTON_MAX / cel_move_cnt));
						}
						break;
					}
				case 4:
					{
						// Diagonals always move movesize on both axes, ignoring route_move. Code
						// is then rewritten so facing uses a horizontal direction: 4 and 7 become
						// 0, and 5 and 6 become 2.
						xw = (short)(xw + movesize);
						yw = (short)(yw - movesize);
						nxw = (short)(nxw + movesize);
						nyw = (short)(nyw - movesize);
						code = 0;
						if (dir_fly != 0 || (app.move_masu_flg == 2 && num < 2 || dir_kyk != 0 && num == app.plyIdx))
						{
							xw = (short)(((xw + USER_KEY_BUTTON_MAX / cel_move_cnt - 1) / (USER_KEY_BUTTON_MAX / cel_move_cnt)) * (USER_KEY_BUTTON_MAX / cel_move_cnt));
							yw = (short)(((yw / (USER_KEY_BUTTON_MAX / cel_move_cnt)) * (USER_KEY_BUTTON_MAX / cel_move_cnt)));
						}
						break;
					}
				case 5:
					{
						xw = (short)(xw - movesize);
						yw = (short)(yw - movesize);
						nxw = (short)(nxw - movesize);
						nyw = (short)(nyw - movesize);
						code = 2;
						if (dir_fly != 0 || (app.move_masu_flg == 2 && num < 2 || dir_kyk != 0 && num == app.plyIdx))
						{
							xw = (short)(((xw / (USER_KEY_BUTTON_MAX / cel_move_cnt)) * (USER_KEY_BUTTON_MAX / cel_move_cnt)));
							yw = (short)(((yw / (USER_KEY_BUTTON_MAX / cel_move_cnt)) * (USER_KEY_BUTTON_MAX / cel_move_cnt)));
						}
						break;
					}
				case 6:
					{
						xw = (short)(xw - movesize);
						yw = (short)(yw + movesize);
						nxw = (short)(nxw - movesize);
						nyw = (short)(nyw + movesize);
						code = 2;
						if (dir_fly != 0 || (app.move_masu_flg == 2 && num < 2 || dir_kyk != 0 && num == app.plyIdx))
						{
							xw = (short)(((xw / (USER_KEY_BUTTON_MAX / cel_move_cnt)) * (USER_KEY_BUTTON_MAX / cel_move_cnt)));
							yw = (short)(((yw + USER_KEY_BUTTON_MAX / cel_move_cnt - 1) / (USER_KEY_BUTTON_MAX / cel_move_cnt)) * (USER_KEY_BUTTON_MAX / cel_move_cnt));
						}
						break;
					}
				case 7:
					{
						xw = (short)(xw + movesize);
						yw = (short)(yw + movesize);
						nxw = (short)(nxw + movesize);
						nyw = (short)(nyw + movesize);
						if (dir_fly != 0 || (app.move_masu_flg == 2 && num < 2 || dir_kyk != 0 && num == app.plyIdx))
						{
							xw = (short)(((xw + USER_KEY_BUTTON_MAX / cel_move_cnt - 1) / (USER_KEY_BUTTON_MAX / cel_move_cnt)) * (USER_KEY_BUTTON_MAX / cel_move_cnt));
							yw = (short)(((yw + USER_KEY_BUTTON_MAX / cel_move_cnt - 1) / (USER_KEY_BUTTON_MAX / cel_move_cnt)) * (USER_KEY_BUTTON_MAX / cel_move_cnt));
						}
						code = 0;
						break;
					}
			}
		}
		// A speed override that is not a whole step rounds both target coordinates up to the grid.
		if (num < 2 && app.ply_spd_chg[num] != 0 && speed % (USER_KEY_BUTTON_MAX / cel_move_cnt) != 0)
		{
			xw = (short)(((xw + USER_KEY_BUTTON_MAX / cel_move_cnt - 1) / (USER_KEY_BUTTON_MAX / cel_move_cnt)) * (USER_KEY_BUTTON_MAX / cel_move_cnt));
			yw = (short)(((yw + USER_KEY_BUTTON_MAX / cel_move_cnt - 1) / (USER_KEY_BUTTON_MAX / cel_move_cnt)) * (USER_KEY_BUTTON_MAX / cel_move_cnt));
		}
		if (movesize != speed && movesize % (USER_KEY_BUTTON_MAX / cel_move_cnt) != 0)
		{
			// When movesize differs from speed, it is truncated down to a whole step.
			movesize = (short)(movesize / (USER_KEY_BUTTON_MAX / cel_move_cnt) * (USER_KEY_BUTTON_MAX / cel_move_cnt));
		}
		newHitOk = 1;
		// An off-grid target skips mov_hit_chk; dir stays 0 and the step counts as passable.
		if (xw % (USER_KEY_BUTTON_MAX / cel_move_cnt) != 0 || yw % (USER_KEY_BUTTON_MAX / cel_move_cnt) != 0)
		{
			newHitOk = 0;
		}
		// Flag bit 128 keeps the current facing.
		if ((app.gchr_flg[num] & 128) == 0)
		{
			app.gchr_muki[num] = (sbyte)(code & KEY_DIR_1);
		}
		if ((code & KEY_DIR_2) == 0 && speed != 0)
		{
			int dir;
			if (newHitOk == 0)
			{
				dir = 0;
			}
			else
			{
				dir = mov_hit_chk(app, num, xw, yw, code_org, 0);
				// For moves faster than one step out of a tile whose work exceeds
				// atrWlk[KEY_DIR_8], a second point is checked, offset by
				// nuru_chk_tbl[code_org][0] and snapped down. If that point is blocked, dir gets
				// the 8192 marker.
				if (speed > USER_KEY_BUTTON_MAX / cel_move_cnt && work > app.atrWlk[KEY_DIR_8] && dir < app.atrWlk[1])
				{
					int bx = (app.gchr_x[num] + nuru_chk_tbl[(int)code_org][0][0]) / (USER_KEY_BUTTON_MAX / cel_move_cnt) * (USER_KEY_BUTTON_MAX / cel_move_cnt);
					int by = (app.gchr_y[num] + nuru_chk_tbl[(int)code_org][0][1]) / (USER_KEY_BUTTON_MAX / cel_move_cnt) * (USER_KEY_BUTTON_MAX / cel_move_cnt);
					dir = mov_hit_chk(app, num, (short)bx, (short)by, code_org, 0);
					if (dir >= app.atrWlk[1])
					{
						dir = 8192;
					}
				}
			}
			// A blocked move ends in one of two ways: a player with ply_hit_mst set only has it
			// cleared; any other case tries a slide.
			if (dir >= app.atrWlk[1] || (dir & 8192) != 0)
			{
				if (num == app.plyIdx && app.ply_hit_mst != 0)
				{
					app.ply_hit_mst = 0;
				}
				else if ((dir_kyk != 2 || num >= 2) && (dir_kyk == 0 || num != app.plyIdx))
				{
					// A nonzero nuruF means a slide exists, and its target and vector are read
					// from nuru_xw, nuru_yw and nuru_vec.
					nuruF = chr_nuru_move_chk(app,num, code_org, speed);
					if (nuruF != 0)
					{
						// The slide is taken only when work is at most atrWlk[3] or above
						// atrWlk[5]; otherwise dir gets the 8192 marker.
						if (work <= app.atrWlk[3] || work > app.atrWlk[5])
						{
							// With the KEY_DIR_SC_UP bit of scr_hensu[3700] set, nxw/nyw are
							// recomputed from the slide distance through ply_mov_add_get.
							if((app.scr_hensu[3700] & KEY_DIR_SC_UP) != 0)
							{
								nxw = (short)ply_mov_add_get(app, (app.nuru_xw - app.gchr_x[num]), speed);
								nyw = (short)ply_mov_add_get(app,(app.nuru_yw - app.gchr_y[num]), speed);
							}
							xw = app.nuru_xw;
							yw = app.nuru_yw;
							if (speed > USER_KEY_BUTTON_MAX / cel_move_cnt && num < 2 && dir >= app.atrWlk[1])
							{
								// bk_worp 2 is passed to gctrl_gchr_move_add when a fast player
								// step slides.
								bk_worp = 2;
							}
							app.move_add_muki = (sbyte)(app.nuru_vec);
							if ((app.gchr_flg[num] & (8 + 128 + 1024)) == 0)
							{
								app.gchr_muki[num] = (sbyte)(app.nuru_vec & 3);
							}
							// dir becomes 3, except when nuruF is 2, where the 8192 marker sends
							// the move down the blocked branch.
							dir = 3;
							if (nuruF == 2)
							{
								dir = 8192;
							}
						}
						else
						{
							dir = 8192;
						}
					}
				}
			}
			if (app.gchr_char_type[num] == 1 && app.gchr_move_type[num] != 14 && (dir & 8192) == 0)
			{
				// A search result of 256, or a character of type 2, 9, 11 or 12 at the target,
				// blocks a type-1 mover by raising dir to atrWlk[1].
				int cidx = gctrl_chr_idx_search(app,num, xw, yw, 0);
				if (cidx == 256 || (cidx != -1
					&& (app.gchr_char_type[cidx] == 2 || app.gchr_char_type[cidx] == 9 || app.gchr_char_type[cidx] == 11 || app.gchr_char_type[cidx] == 12)))
				{
					dir = app.atrWlk[1];
				}
			}
			// Movers of types 2, 9, 11 and 12, and flg 2, take this branch even when the 8192
			// marker is set.
			if ((dir & 8192) == 0 || flg == 2 || app.gchr_char_type[num] == 2 || app.gchr_char_type[num] == 9 || app.gchr_char_type[num] == 11 || app.gchr_char_type[num] == 12)
			{
				// The move is committed when dir is passable, when flag bit 262144 is set, or when
				// flg is 3.
				if (dir < app.atrWlk[1] || (app.gchr_flg[num] & 262144) != 0 || flg == 3)
				{
					if (app.gchr_move_type[num] == 0 && (app.plyIdx == num))
					{
						app.ply_old_x = app.gchr_x[num];
						app.ply_old_y = app.gchr_y[num];
						app.ply_now_x = xw;
						app.ply_now_y = yw;
					}
					if(app.gchr_move_type[num]==5)
					{
						mov_flor_hit_chk(app, num, (int)app.gchr_x[num],(int)app.gchr_y[num],0);
					}
					// Commit order: the target goes into gchr_object_x/y, the height is set, and
					// then gctrl_gchr_move_add runs. Move type 5 calls mov_flor_hit_chk at the old
					// point before and mov_flor_think at the new target after.
					app.gchr_old_move[num] = code;
					app.gchr_object_x[num] = xw;
					app.gchr_object_y[num] = yw;
					chr_height_set(app, num);
					gctrl_gchr_move_add(app, num, bk_worp, -1);
					if(app.gchr_move_type[num]==5)
					{
						mov_flor_think(app, num, xw, yw);
					}
				}
				else if (app.gchr_move_type[num] == 10)
				{
					sbyte back_vec;
					short hx, hy;
					// Walks backward from the object position in USER_KEY_BUTTON_MAX steps until
					// hit_chk reaches atrWlk[2], then places the character there. The loop ends
					// only when that threshold is met.
					back_vec = (sbyte)((app.gchr_move_muki[num] + 2) & 3);
					hx = app.gchr_object_x[num];
					hy = app.gchr_object_y[num];
					while (true)
					{
						if (hit_chk(app, hx, hy, back_vec, USER_KEY_BUTTON_MAX) >= app.atrWlk[2])
						{
							break;
						}
						hx = (short)app.hitX;
						hy = (short)app.hitY;
					}
					app.gchr_x[num] = app.gchr_object_x[num] = hx;
					app.gchr_y[num] = app.gchr_object_y[num] = hy;
					app.genCnt = gctrl_chr_idx_search(app,num, (short)hx, (short)hy, 1);
				}
				else if (app.gchr_move_type[num] == 11)
				{
					// Reverses direction: (muki+2)&3, so 1 becomes 3 and 3 becomes 1.
					app.gchr_move_muki[num] = (sbyte)((app.gchr_move_muki[num] + 2) & 3);
				}
				else if (app.gchr_move_type[num] == 12)
				{
					app.gchr_flg[num] |= 16;
					app.map_rewrite_flg = 1;
				}
				else if (app.gchr_move_type[num] == 13)
				{
					// Type 13 becomes type 1 with hp 0 and flag bits 0x2000000 and 128 cleared.
					app.gchr_atr_type[num] = 2;
					app.gchr_move_type[num] = 1;
					app.gchr_hp[num] = 0;
					app.gchr_flg[num] &= ~(0x2000000 | 128);
				}
				else
				{
					// The blocked-step counter stops at 80.
					if (app.gchr_stp_cnt[num] < 80)
						app.gchr_stp_cnt[num]++;

					if (num == app.plyIdx)
					{
						app.movKey = 0;
						if (app.worpWalk != 0)
						{
							app.worpWalk = app.worpWalkOld = 1;
							app.player_walk_end_flg |= 4;
						}
						else if ((app.scr_hensu[3700] & 16) == 0)
						{
							// Starting from 0, the jump is tried on the third blocked call that
							// reaches here, and the counter resets whether or not ply_jump_chk
							// succeeds.
							if (app.ply_jmp_cnt > 1)
							{
								int jmp_w = app.gchr_muki[num] & 3;
								app.ply_jmp_cnt = 0;
								if (ply_jump_chk(app, xw, yw, (sbyte)jmp_w) > 0)
								{
									app.gchr_muki[num] = (sbyte)jmp_w;
									app.scr_hensu[3700] |= 16;
									app.gchr_flg[num] |= 64;
									// With bit 4 of scr_hensu[3700] set, ply_act_num's facing is
									// copied from the player.
									if ((app.scr_hensu[3700] & 4) != 0)
									{
										app.gchr_muki[app.ply_act_num] = app.gchr_move_muki[app.ply_act_num] = app.gchr_muki[num];
									}
									app.ply_sub_jmp_vec = app.gchr_muki[num];
									ply_status_init(app);
									ply_act_init(app,app.plyIdx, 10);
								}
							}
							else
							{
								app.ply_jmp_cnt++;
							}
						}
					}
					else if ((app.gchr_flg[num] & 0x1000000) != 0)
					{
						// Sets out_cnt to 16 unless the move type is 9 or flag bit 67108864 is
						// set, then clears the listed flag bits, the damage total and mst_mov_typ.
						if (app.gchr_move_type[num] != 9 && (app.gchr_flg[num] & 67108864) == 0)
						{
							app.gchr_out_cnt[num] = 16;
						}
						app.gchr_flg[num] &= ~(0x1000000 | 0x4000000 | 0x80000 | 64);
						app.gchr_dam_acm[num] = 0;
						app.mst_mov_typ[num] = 0;
					}
				}
			}
			else
			{
				// Blocked-branch handling runs only for characters with hp above 0.
				if (app.gchr_hp[num] > 0)
				{
					if (app.gchr_stp_cnt[num] < 80)
						app.gchr_stp_cnt[num]++;

					if (num == app.plyIdx)
					{
						int talk_vec;
						app.movKey = 0;
						if ((dir & 8192) != 0 && app.worpWalk > 0)
						{
							app.worpWalk = app.worpWalkOld = 0;
						}
						// When the slide returned 2, the talk check faces along the slide vector
						// instead of the move direction.
						if(nuruF==2)
						{
							talk_vec = app.nuru_vec;
						}
						else
						{
							talk_vec = app.gchr_move_muki[num];
						}
						isHitPlayer = talk_chk(app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], (sbyte)talk_vec, 1);
						if (isHitPlayer != -1 && (app.gchr_flg[app.plyIdx] & 192) == 0)
						{
							if (app.gchr_char_type[isHitPlayer] == 1 && app.gchr_hp[isHitPlayer] > 0)
							{
								// If char_atr_chk passes, nothing is done. Otherwise a stopped
								// type-1 character turns one step from the player's facing at
								// random; for example, facing 0 with -1 gives 3.
								if (num == 0 && (app.scr_hensu[3700] & 12) == 0 && char_atr_chk(app,num, talk_vec, isHitPlayer))
								{

								}
								else if (num == 0 && app.gchr_stp_cnt[isHitPlayer] != 0 && app.gchr_out_cnt[isHitPlayer] == 0 && app.gchr_move_type[isHitPlayer] != 9)
								{
									app.gchr_muki[isHitPlayer] = (sbyte)((app.gchr_muki[app.plyIdx] + ((srnd(app) & 1) == 0 ? -1 : 1)) & 3);
									app.gchr_flg[isHitPlayer] |= SYS_KEY_BUTTON_MOVE_END;
									app.gchr_stp_cnt[isHitPlayer] = 0;
								}
							}
							else if (num == 0 && app.ply_efe_num < 0 && (app.scr_hensu[3700] & 12) == 0 && app.gchr_move_muki[num] < 4 && app.gchr_char_type[isHitPlayer] == 4 && app.gchr_muki[isHitPlayer] != 0)
							{
								// Only one pushed character is tracked at a time; pshChr -1 means
								// none.
								if (app.pshChr == -1 || app.pshChr == isHitPlayer)
								{
									
									if(speed > USER_KEY_BUTTON_MAX/ cel_move_cnt)
									{
										speed = USER_KEY_BUTTON_MAX / cel_move_cnt;
									}
									
									// xw and yw are reused here as the pushed character's next
									// point, at one step at most.
									xw = (short)muki_pos_get(app, 0, app.gchr_x[isHitPlayer], code, speed);
									yw = (short)muki_pos_get(app, 1, app.gchr_y[isHitPlayer], code, speed);
									dir = mov_hit_chk(app, isHitPlayer, xw, yw, code, 0);
									// If the object's next point is blocked or psh_chk fails, any
									// push in progress is released.
									if (dir >= app.atrWlk[1] || (dir & 8192) != 0 || !psh_chk(app, isHitPlayer))
									{
										if (app.pshChr >= 0)
											app.pshChr = app.pshCnt = -1;
									}
									else
									{
										short x, y;
										short w1, w2,w3,w4;
										w1 = (short)muki_pos_get(app, 0, app.gchr_x[isHitPlayer], code, USER_KEY_BUTTON_MAX);
										w2 = (short)muki_pos_get(app, 1, app.gchr_y[isHitPlayer], code, USER_KEY_BUTTON_MAX);
										w3 = (short)muki_pos_get(app, 0, app.gchr_x[num], code, USER_KEY_BUTTON_MAX);
										w4 = (short)muki_pos_get(app, 1, app.gchr_y[num], code, USER_KEY_BUTTON_MAX);
										x = (short)muki_pos_get(app, 0, app.gchr_x[num], code, speed);
										y = (short)muki_pos_get(app, 1, app.gchr_y[num], code, speed);

										// On the axis the push does not move along, every target
										// takes the object's computed coordinate, so the player
										// and the object stay aligned.
										if ((code & 1) == 0)
										{
											y = w4 = w2 = (short)yw;
										}
										else
										{
											x = w3 = w1 = (short)xw;
										}
										if (app.pshChr == -1)
										{
											// The sound plays only when a push starts.
											snd_req_sub(app,KEY_DIR_6, 1);
										}
										app.player_walk_end_flg |= 2;
										app.gchr_old_move[num] = code;
										app.gchr_object_x[num] = w3;
										app.gchr_object_y[num] = w4;
										// Positions change at once only when sys_save[28] is at
										// least 1 or sys_save[31] is nonzero. Otherwise only the
										// object targets are set, with think_cnt 1.
										if (app.sys_save[28] >= 1 || app.sys_save[31]!=0)
										{
											app.gchr_x[num] = x;
											app.gchr_y[num] = y;
											// ply_fmov stores the pixel position shifted left 16
											// bits.
											app.ply_fmov_x[num] = (x << 16);
											app.ply_fmov_y[num] = (y << 16);
										}
										app.gchr_think_cnt[num] = 1;
										app.gchr_spd[num] =(short) speed;

										app.pshChr = isHitPlayer;
										app.gchr_old_move[app.pshChr] = code;
										if (app.sys_save[28] >= 1 || app.sys_save[31] != 0)
										{
											app.gchr_x[app.pshChr] = xw;
											app.gchr_y[app.pshChr] = yw;
										}
										app.gchr_object_x[app.pshChr] = w1;
										app.gchr_object_y[app.pshChr] = w2;
										app.gchr_think_cnt[app.pshChr] = 1;
										app.gchr_spd[app.pshChr] = (short)speed;
										chr_height_set(app,num);
										chr_height_set(app,app.pshChr);

										// pshCnt is set only at push start, to USER_KEY_BUTTON_MAX
										// / speed with a minimum of 1. For example, 64/16 gives 4.
										if (app.pshCnt < 0)
										{
											if (speed > 0)
												app.pshCnt = USER_KEY_BUTTON_MAX / speed;
											if (app.pshCnt < 1)
												app.pshCnt = 1;
										}
										if(app.sys_save[28]>=1 || app.sys_save[31] != 0)
										{
											// Because num is plyIdx here and its gchr_spd was just
											// set, both arguments carry the push speed.
											fairy_move_chk(app,app.gchr_spd[app.plyIdx],speed);
										}
									}
								}
								else if (app.pshChr >= 0)
									app.pshChr = app.pshCnt = -1;
							}
						}
					}
					else if ((app.gchr_flg[num] & 16777216) != 0)
					{
						if (app.gchr_move_type[num] != 9 && (app.gchr_flg[num] & 67108864) == 0)
						{
							app.gchr_out_cnt[num] = 16;
						}
						// Same release as the committed path above, except the damage total is
						// kept.
						app.gchr_flg[num] &= ~(0x1000000 | 0x4000000 | 0x80000 | 64);
						app.mst_mov_typ[num] = 0;
					}
					else if (app.gchr_move_type[num] >= 10 && app.gchr_move_type[num] <= 13)
					{
						// A blocked mover of type 10 to 13 checks the character at its target. A
						// type-4 target kills the mover, and a live target is stored in
						// scr_hensu[11] before Scr_event_go_chk runs.
						app.worp_on_flg = 1;
						app.genCnt = gctrl_chr_idx_search(app, num, (short)xw, (short)yw, 1);
						if (app.genCnt != -1)
						{
							if (app.gchr_char_type[app.genCnt] == 4)
							{
								app.gchr_move_type[num] = 1;
								app.gchr_hp[num] = 0;
								app.gchr_flg[num] &= ~(0x2000000 | 128);
							}
							if (app.gchr_hp[app.genCnt] > 0)
							{
								app.scr_hensu[11] = (short)app.genCnt;
								Scr_event_go_chk(app, (short)(num));
							}
						}
						// Type 13 always ends here as type 1 with hp 0.
						if (app.gchr_move_type[num] == 13)
						{
							app.gchr_move_type[num] = 1;
							app.gchr_hp[num] = 0;
							app.gchr_flg[num] &= ~(0x2000000 | 128);
						}
					}
				}
			}
		}
		return ox;
	}
}
