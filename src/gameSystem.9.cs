/*
 * Moves characters on a grid in steps. It also looks up map and character collisions, detects and
 * sets up warps, finds talk targets, runs the per-frame script and character update, queues story
 * notifications and draws characters in depth order. Each character is an index into parallel
 * gchr_* arrays on app. gchr_x/gchr_y hold the current pixel position and
 * gchr_object_x/gchr_object_y hold the target. run_scr drives each frame: thinking or script
 * commands call gchr_move, which checks the target cell through hit_chk, hit_chk2 and
 * chr_idx_search and then sets the target. gchr_move_add then steps the position toward that
 * target by at most gchr_spd per call. char_disp records gchr_rinsetu_idx while it sorts and draws
 * characters by y.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using System;
using System.Xml.Serialization;
using UnityEngine.Advertisements;

public partial class gameSystem
{
	/// <summary>
	/// Set to -1 at the start of char_disp, then to the lowest-index visible character of special
	/// type 1 or 2 within 64 px of the player on both axes. Index 0 is never recorded, because
	/// rinsetu_chk returns 0 for it.
	/// </summary>
	private int gchr_rinsetu_idx;

	// 移動（決まった数値だけを移動する）
	void gchr_move(GameLib app, int num, SByte code, short movesize, int flg, int speed, int chrSiz)
	{
		// Computes a target from the direction code and movesize, updates facing, and tests the
		// target for walls, warps and characters. It commits the target only when nothing blocks.
		// A blocked player may push a type-4 character one 64 px cell instead.
		int hit = 0, back_hit = 0;
		int hit_check;
		short objx, objy;
		short x, y;

		// -2 keeps the current facing with zero distance and speed. Any other negative code
		// repeats the last committed direction in gchr_old_move at the given movesize.
		if (code < 0)
		{
			if (code == -2)
			{		// -2の場合は移動量０
				movesize = 0;
				speed = 0;
			}
			code = app.gchr_old_move[num];				// 今の向いてる方向に進む
		}

		app.gchr_spd[num] = (short)speed;

		objx = app.gchr_x[num];
		objy = app.gchr_y[num];

		// Directions 0 to 3 map to +x, -y, -x, +y. For example, code 2 with movesize 64 takes objx
		// from 128 to 64.
		if ((code & KEY_DIR_2) == 0)
		{
			switch (code & KEY_DIR_1)
			{			// 基本方向
				case 0:
					{
						objx = (short)(objx + movesize);
					}
					break;
				case 1:
					{
						objy = (short)(objy - movesize);
					}
					break;
				case 2:
					{
						objx = (short)(objx - movesize);
					}
					break;
				case 3:
					{
						objy = (short)(objy + movesize);
					}
					break;

				// Diagonals move on both axes but collapse code to 0 or 2, so the stored move
				// direction and facing stay horizontal.
				case 4:
					{
						objx = (short)(objx + movesize);
						objy = (short)(objy - movesize);
						code = 0;			// 向きを変更
					}
					break;
				case 5:
					{
						objx = (short)(objx - movesize);
						objy = (short)(objy - movesize);
						code = 2;			// 向きを変更
					}
					break;
				case 6:
					{
						objx = (short)(objx - movesize);
						objy = (short)(objy + movesize);
						code = 2;			// 向きを変更
					}
					break;
				case 7:
					{
						objx = (short)(objx + movesize);
						objy = (short)(objy + movesize);
						code = 0;			// 向きを変更
					}
					break;
			}
		}

		// The move direction is always stored, but the facing changes only while flag bit 0x80 is
		// clear.
		app.gchr_move_muki[num] = (SByte)(code & KEY_DIR_1);
		if ((app.gchr_flg[num] & 0x80) == 0)
			app.gchr_muki[num] = (SByte)(code & KEY_DIR_1);

		// Zero speed, as from code -2, changes facing without any collision test or move.
		if ((code & KEY_DIR_2) == 0 && speed != 0)
		{	// 移動する時は当たり判定をチェックする
			code &= KEY_DIR_1;
			if (chrSiz <= 1)
			{	// x,y共に２ブロック以上のキャラは判定しない
				hit = hit_chk(app, objx, objy, 0, 0);

				// back_hit keeps only the wall bits that hit holds for the direction being
				// travelled, as sliced by get_muki_atr.
				back_hit = get_muki_atr(app, hit, app.gchr_move_muki[num]);

				// For the player under scr_flg[37] mode 1, map cells 47 to 50 clear both results
				// when no ordinary character stands there, and anything else blocks with 0x55.
				// Other nonzero modes block only on cell 60.
				if (num == app.plyIdx && app.scr_flg[37] != 0)
				{
					if (app.scr_flg[37] == 1)
					{		// すり抜け
						int idx2 = chr_idx_search(app, app.plyIdx, objx, objy, 0);
						if (idx2 == -1 ||
							app.gchr_char_type[idx2] == 2 ||
							app.gchr_char_type[idx2] == 11 ||
							app.gchr_char_type[idx2] == 12)
						{
							hit_check = hit_chk2(app, objx, objy, 0, 0);
							if (hit_check >= 47 && hit_check <= 50)
							{
								hit = back_hit = 0;
							}
							else
								hit = 0x55;
						}
						else
							hit = 0x55;
					}
					else
					{
						hit = hit_chk2(app, objx, objy, 0, 0);
						if (hit >= 60 && hit <= 60)
						{
							hit = 0x55;
						}
						else
							hit = back_hit = 0;
					}
				}

				// A type-1 mover whose target holds a warp, reported by chr_idx_search as
				// SYS_KEY_BUTTON_ON, or a type 2 or 12 character, gets the 0xaa bits added. These
				// do not trip the 0x55 block test.
				if (app.gchr_char_type[num] == 1 && (hit & 0xaa) == 0)
				{
					int kidNum = chr_idx_search(app, num, objx, objy, 0);
					if (kidNum == SYS_KEY_BUTTON_ON || kidNum != -1 &&
						(app.gchr_char_type[kidNum] == 2 || app.gchr_char_type[kidNum] == 12))
						hit |= 0xaa;
				}
			}

			// The move is considered unless directional wall bits are set. Script moves (flg 2)
			// and types 2, 9, 11 and 12 ignore those wall bits.
			if ((back_hit & 0x0a) == 0 || flg == 2
				|| app.gchr_char_type[num] == 2
				|| app.gchr_char_type[num] == 9
				|| app.gchr_char_type[num] == 11
				|| app.gchr_char_type[num] == 12)
			{		// 当たっていない
				// Flag bit 0x40000 lets the character move even when the 0x55 bits are set.
				if ((hit & 0x55) == 0 || (app.gchr_flg[num] & 0x40000) != 0)
				{
					// hit_chk returns SYS_KEY_BUTTON_ON for a cell outside the map, so such a
					// target is dropped here.
					if (hit == SYS_KEY_BUTTON_ON)
						return;

					if (num == app.plyIdx)
						app.player_walk_end_flg |= 2;

					app.gchr_old_move[num] = code;				// 向きをきめる

					app.gchr_object_x[num] = objx;
					app.gchr_object_y[num] = objy;

					if (app.gchr_char_type[num] != 2 && app.gchr_char_type[num] != 11 &&
						app.gchr_char_type[num] != 12)
						set_hit_atr(app, app.gchr_object_x[num], app.gchr_object_y[num],
							app.gchr_atr_size_x[num], app.gchr_atr_size_y[num], true);

					// The first step is taken at once. If that single step reaches the target, the
					// player is checked for an encounter, unless standing on a moving floor.
					gchr_move_add(app, num);

					if (num == app.plyIdx && app.gchr_x[num] == app.gchr_object_x[num] &&
						app.gchr_y[num] == app.gchr_object_y[num] && mov_yuka_chk(app, app.plyIdx) == 0)
					{
						encounter_chk(app);
					}
				}
				else
				{
					// gchr_stp_cnt counts blocked attempts and saturates at 80. A blocked player's
					// key input is cleared, and during a warp walk the walk is marked ended.
					if (app.gchr_stp_cnt[num] < 80)
						app.gchr_stp_cnt[num]++;

					if (num == app.plyIdx)
					{
						app.movKey = 0;

						if (app.worpWalk != 0)
						{
							app.worpWalk = 1;
							app.player_walk_end_flg |= 4;
						}
					}
				}
			}
			else if (app.gchr_hp[num] > 0)
			{		// 当たっている
				int kidNum;

				if (app.gchr_stp_cnt[num] < 80)
					app.gchr_stp_cnt[num]++;

				if (num == app.plyIdx)
				{
					app.movKey = 0;	//input key reset

					// Looks one cell ahead of the player for a character to interact with. Pushing
					// is possible only while player flag bits 0xc0 are clear.
					kidNum = talk_chk(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx],
						app.gchr_muki[app.plyIdx], 1);
					if (kidNum != -1 &&
						(app.gchr_flg[app.plyIdx] & 0xc0) == 0)
					{
						if (app.gchr_char_type[kidNum] == 1 && app.gchr_hp[kidNum] > 0)
						{
							//動かない
						}
						else if (app.gchr_char_type[kidNum] == 4 && app.gchr_muki[kidNum] != 0)
						{
							short setpuku;
							short setpuku2;

							short tempX = (short)(app.gchr_x[kidNum] - app.gchr_x[app.plyIdx]);
							if (tempX < 0) tempX = (short)(tempX * -1);

							short workY = (short)(app.gchr_y[kidNum] - app.gchr_y[app.plyIdx]);
							if (workY < 0) workY = (short)(workY * -1);
							tempX += workY;

							// Manhattan distance between player and block. For example, dx 64 and
							// dy 0 gives 64, so a block on an adjacent cell qualifies.
							if (tempX <= 64)
							{
								setpuku = muki_pos_get(app, 0, app.gchr_x[app.plyIdx], code, 64);
								setpuku2 = muki_pos_get(app, 1, app.gchr_y[app.plyIdx], code, 64);

								x = muki_pos_get(app, 0, app.gchr_x[kidNum], code, 64);
								y = muki_pos_get(app, 1, app.gchr_y[kidNum], code, 64);

								// Both move only if the cell beyond the pushed character reports
								// no attribute bits at all.
								hit = hit_chk(app, x, y, 0, 0);

								if (hit == 0)
								{				// 当たってないなら
									app.player_walk_end_flg |= 2;
									app.gchr_old_move[num] = code;				// 向きをきめる
									app.gchr_object_x[num] = setpuku;
									app.gchr_object_y[num] = setpuku2;
									set_hit_atr(app, app.gchr_object_x[num], app.gchr_object_y[num],
										app.gchr_atr_size_x[num], app.gchr_atr_size_y[num], true);

									app.gchr_think_cnt[num] = 1;
									app.pshChr = kidNum;
									app.gchr_think_cnt[app.pshChr] = 1;
									// The pushed character covers 64 px in cel_move_cnt steps; a
									// cel_move_cnt of 8 gives a speed of 8. Its think count of 1
									// makes gchr_move_add skip it for one call.
									app.gchr_spd[app.pshChr] = (short)(64 / cel_move_cnt);
									app.gchr_ang[app.pshChr] = 0;
									app.gchr_old_move[app.pshChr] = code;				// 向きをきめる
									app.gchr_object_x[app.pshChr] = x;
									app.gchr_object_y[app.pshChr] = y;
									set_hit_atr(app, app.gchr_object_x[app.pshChr], app.gchr_object_y[app.pshChr],
										app.gchr_atr_size_x[num], app.gchr_atr_size_y[num], true);
								}
							}
						}
					}
				}
			}
		}
	}

	// 移動する数値になったか調べる
	int gchr_move_add(GameLib app, int num)
	{
		// Returns 2 once the position equals the target and 255 while still moving. At speed 0 it
		// returns 2 only if the character is already at the target.
		int chkFlg = 2;

		// 思考コントロール中なら移動しない
		if (app.pshChr == num && app.gchr_think_cnt[num] != 0)
		{
			// The pushed character holds still for as many calls as its think count, and
			// gchr_move_add reports it as still moving.
			app.gchr_think_cnt[num]--;
			return 255;
		}

		short suuryou1, suuryou2, suuryou3, suuryou4;

		// Each axis moves by the distance clamped to gchr_spd, keeping the sign. For example, x
		// 100, target 64, speed 8 gives a distance of -36, clamped to -8, so x becomes 92.
		suuryou1 = suuryou3 = (short)(app.gchr_object_x[num] - app.gchr_x[num]);
		suuryou2 = suuryou4 = (short)(app.gchr_object_y[num] - app.gchr_y[num]);

		if (suuryou1 < 0) suuryou1 = (short)(suuryou1 * -1);
		if (suuryou2 < 0) suuryou2 = (short)(suuryou2 * -1);

		if (suuryou1 > app.gchr_spd[num])
			suuryou1 = app.gchr_spd[num];

		if (suuryou2 > app.gchr_spd[num])
			suuryou2 = app.gchr_spd[num];

		if (suuryou3 < 0)
		{
			suuryou1 = (short)(suuryou1 * -1);
		}

		if (suuryou4 < 0)
		{
			suuryou2 = (short)(suuryou2 * -1);
		}

		app.gchr_x[num] += suuryou1;
		app.gchr_y[num] += suuryou2;

		if (CanFootPrint(app, num))
			FootPrint._list.Add(new FootPrint(GetFootPrintImage(app, num), app.gchr_x[num], app.gchr_y[num]));

		gctrl_play_pos_set(app, num);
		// Arrival sets player walk-end bit 4, which gchr_move also sets when a player move is
		// blocked.
		if (app.gchr_x[num] != app.gchr_object_x[num] || app.gchr_y[num] != app.gchr_object_y[num])
			chkFlg = 255;

		if (chkFlg == 2)
		{				// 移動が終了した
			if (num == app.plyIdx)
			{
				app.player_walk_end_flg |= 4;
			}
		}
		return chkFlg;
	}

	// 当たっている壁の向きを取得する
	/// <param name="hit">当たり判定の属性</param>
	/// <param name="muki">向いてる方角</param>
	int get_muki_atr(GameLib app, int hit, int muki)
	{
		// Each facing 0 to 3 takes a different shifted slice of hit. Any other facing returns 0,
		// so it reports no wall.
		int ret = 0;
		switch (muki)
		{
			case 0:
				ret = (hit >> 2) & (KEY_DIR_SC_UP) | hit & (0x3);
				break;
			case 1:
				ret = ((hit >> 4) & KEY_DIR_1);
				break;
			case 2:
				ret = ((hit >> 4) & KEY_DIR_SC_UP) | ((hit >> 2) & 3);
				break;
			case 3:
				ret = hit & KEY_DIR_1;
				break;
		}

		return ret;
	}

	void set_hit_atr(GameLib app, short x, short y, int sizX, int sizY, bool flg)
	{
	}

	int hit_chk2(GameLib app, short x, short y, SByte muki, short chrDis)
	{
		// Converts pixels to map cells by map_cel_size, then offsets chrDis/map_cel_size cells
		// along muki. Division truncates toward zero, so -10 px maps to cell 0.
		x = muki_pos_get(app, 0, (short)(x / app.map_cel_size), muki, chrDis / app.map_cel_size);
		y = muki_pos_get(app, 1, (short)(y / app.map_cel_size), muki, chrDis / app.map_cel_size);

		app.hitX = (short)(x * app.map_cel_size);
		app.hitY = (short)(y * app.map_cel_size);

		// hitX/hitY are stored before the bounds test, so they hold the cell corner even for an
		// off-map result of 255.
		if (x < 0 || x >= app.map_size_x || y < 0 || y >= app.map_size_y)
			return 255;

		return app.map_data[x][y] & 0xff;
	}


	// 当たり判定を見る
	/// <param name="x">今の場所</param>
	/// <param name="muki">向き</param>
	/// <param name="chrDis">そこから何ピクセル移動してるか</param>
	int hit_chk(GameLib app, short x, short y, SByte muki, short chrDis)
	{
		// Works on a fixed 64 px grid, with bounds of twice map_size_x and map_size_y.
		x = muki_pos_get(app, 0, (short)(x / 64), muki, chrDis / 64);
		y = muki_pos_get(app, 1, (short)(y / 64), muki, chrDis / 64);

		app.hitX = (short)(x * 64);  //壁の場所を登録
		app.hitY = (short)(y * 64);  //壁の場所を登録

		//マップの外に出ないための数値チェック
		if (x < 0 || x >= app.map_size_x * 2 || y < 0 || y >= app.map_size_y * 2)
			return SYS_KEY_BUTTON_ON;

		int ret = get_atr_data(app, x * 64, y * 64);

		return ret;
	}

	short get_atr_data(GameLib app, int x, int y)
	{
		return 0;
	}

	// map_atr_ptn_chk
	/// <param name="size_x">大きさ</param>
	/// <param name="size_y">大きさ</param>
	/// <param name="ptn">探すパターン</param>
	int map_ptn_chk(GameLib app, int x, int y, int size_x, int size_y, int ptn, int mode)
	{
		// There is no bounds test, so the scanned rectangle must lie inside map_data. Returns 1 at
		// the first cell whose low byte equals ptn.
		x = (x / app.map_cel_size);	//画面の座標--->マップのブロック数に変身
		y = (y / app.map_cel_size);

		int ix, iy;

		// Mode 0 scans every row of every second column. Other modes scan every second row and
		// column.
		if (mode == 0)
		{
			for (ix = 0; ix < (size_x * 2); ix += 2)
			{
				for (iy = 0; iy < (size_y * 2); iy++)
				{
					if ((app.map_data[x + ix][y + iy] & 0xff) == ptn)
					{
						return 1;
					}
				}
			}
		}
		else
		{
			for (ix = 0; ix < (size_x * 2); ix += 2)
			{
				for (iy = 0; iy < (size_y * 2); iy += 2)
				{
					if ((app.map_data[x + ix][y + iy] & 0xff) == ptn)
					{
						return 1;
					}
				}
			}
		}
		return 0;
	}

	// 会話できるか調べる
	int talk_chk(GameLib app, short x, short y, SByte muki, int mode)
	{
		// Modes 0 and 3 test the given position; other modes test the cell 64 px ahead in muki.
		switch (mode)
		{
			case 0:
			case 3:
				//何もしない
				break;
			default:
				x = muki_pos_get(app, 0, x, muki, 64);  //向いている方向に１ブロック分動かす
				y = muki_pos_get(app, 1, y, muki, 64);
				break;
		}
		int ret = hit_chk(app, x, y, 0, 0);

		// Modes other than 0, 3 and 5 need an 0xaa attribute bit on the tested cell, or return -1
		// without searching characters.
		if (mode != 0 && mode != 3 && mode != 5)
		{
			if ((ret & 0xaa) == 0)
				return -1;
		}

		int retch = chr_idx_search(app, app.plyIdx, x, y, mode);
		if (retch != -1)
		{
			bool specialType = app.gchr_char_type[retch] == 2 ||
								app.gchr_char_type[retch] == 11 ||
								app.gchr_char_type[retch] == 9 ||
								app.gchr_char_type[retch] == 12;

			// Modes 0 and 3 return only type 2, 9, 11 or 12 characters. Other modes return only
			// characters of other types.
			if ((mode == 0 || mode == 3) == specialType)
			{
				return retch;
			}
		}

		return -1;
	}

	// ワープ位置の近くか調べる
	bool worp_hani_chk(GameLib app, int x, int y, int i)
	{
		// True when both offsets lie strictly within 24 px. An offset of 23 passes and 24 fails.
		int dx = app.worp_x[i] - x;
		int dy = app.worp_y[i] - y;

		if (dx > -24 && dx < 24 && dy > -24 && dy < 24)
		{
			return true;
		}
		return false;
	}

	// ワープの当たり判定
	int worp_hit_chk(GameLib app, int num, short x, short y, int mode)
	{
		// Movers other than the player and type 1, and the player under scr_flg[37], never hit
		// warps. They also set the warp character's flags to 17.
		if (num != app.plyIdx && app.gchr_char_type[num] != 1 || num == app.plyIdx && app.scr_flg[37] != 0)
		{
			app.gchr_flg[app.worp_chr_idx] = 17;
			return -1;
		}

		for (int i = 0; i < app.worp_chr_cnt; i++)
		{
			// A hit needs the mover's box entirely inside an active warp's box. In mode 1, being
			// within 24 px also counts.
			if (app.worp_flg[i] != 0)
			{
				//当たり判定
				if (x >= app.worp_x[i] && (x + app.gchr_atr_size_x[num]) <= (app.worp_x[i] + app.worp_atr_size_x[i]) &&
					y >= app.worp_y[i] && (y + app.gchr_atr_size_y[num]) <= (app.worp_y[i] + app.worp_atr_size_y[i]) || mode == 1
					&& worp_hani_chk(app, x, y, i))
				{
					// Type-1 movers get the warp slot index. Others get the warp character's
					// index, with the slot kept in worp_hit_idx for worp_hit_para_set.
					if (app.gchr_char_type[num] == 1)
						return i;

					app.worp_hit_idx = i;
					return app.worp_chr_idx;
				}
			}
		}
		return -1;
	}

	// ワープの当たり判定のパラメータ設定
	void worp_hit_para_set(GameLib app)
	{
		// Moves the warp character onto slot worp_hit_idx, setting all four position pairs so it
		// does not walk from an old spot. It also copies the slot's facing, size, parameters, map
		// and bit settings.
		int worpidx = app.worp_hit_idx;
		app.gchr_flg[app.worp_chr_idx] = 1;

		app.gchr_make_x[app.worp_chr_idx] = app.gchr_old_x[app.worp_chr_idx] =
			app.gchr_object_x[app.worp_chr_idx] = app.gchr_x[app.worp_chr_idx] = (short)app.worp_x[worpidx];
		app.gchr_make_y[app.worp_chr_idx] = app.gchr_old_y[app.worp_chr_idx] =
			app.gchr_object_y[app.worp_chr_idx] = app.gchr_y[app.worp_chr_idx] = (short)app.worp_y[worpidx];

		app.gchr_muki[app.worp_chr_idx] = app.worp_muki[worpidx];
		app.gchr_atr_size_x[app.worp_chr_idx] = app.worp_atr_size_x[worpidx];
		app.gchr_atr_size_y[app.worp_chr_idx] = app.worp_atr_size_y[worpidx];

		app.worp_snd_flg = 1;

		app.makParCnt = app.worp_para_cnt[worpidx];

		int i;
		// makParCnt comes from the slot, so makParDat must have room for that many entries.
		for (i = 0; i < app.makParCnt; i++)
		{
			app.makParDat[i] = app.worp_para[worpidx][i];
		}

		//マップの設定の定義
		if (app.worp_map_name[worpidx] > 0)
		{
			// worp_map_name is stored one higher than the map number; 0 means no map change.
			app.scr_hensu[260] = (short)(app.worp_map_name[worpidx] - 1);

			// The two bounds together accept only the value 1.
			if (1 >= app.scr_hensu[260] && 0 < app.scr_hensu[260])
				app.scr_hensu[1114] = app.scr_hensu[260];
		}

		// Sets the slot's bit once in the field passed to sint_bit_get and sint_bit_set, leaving
		// it untouched if already set.
		if (app.worp_bit_num[worpidx] > 0)
		{
			app.scr_hensu[268] = (Int16)app.worp_bit_num[worpidx];

			if (sint_bit_get(app, app.scr_hensu, 312, 3, app.worp_bit_num[worpidx]) == 0)
				sint_bit_set(app, app.scr_hensu, 312, 3, app.worp_bit_num[worpidx], 1);
		}
	}

	// ワープ用キャラ
	void worp_chr_clr(GameLib app)
	{
		//ワープ用キャラ
		if (app.worp_chr_idx > 0 && app.worp_chr_idx < 0xc8)
		{
			// Bit 0x10 falls in the 0x30 mask that run_scr tests before gchr_cnt_ctrl and
			// set_hit_atr, for indices 1 to 199.
			app.gchr_flg[app.worp_chr_idx] |= 0x10;
		}
	}

	// 接触キャラの検索
	int chr_idx_search(GameLib app, int my, short x, short y, int mode)
	{
		// Returns a character index, a warp result, SYS_KEY_BUTTON_ON for a type-1 mover touching
		// a warp, or -1. With an eveChrCnt of 0 the do-while still reads one index, so at least
		// one character is required.
		int idx, step, end, dis;
		int worpCheck = -1;

		// Only modes 0 and 4 consult warps, and they do so before any character test.
		if (mode == 0 || mode == 4)
		{	//キャラチェックの前にワープチェック
			worpCheck = worp_hit_chk(app, my, x, y, 0);

			if (worpCheck >= 0 && app.gchr_char_type[my] == 1)
			{
				return SYS_KEY_BUTTON_ON;
			}
		}

		// Modes 0, 3 and 4 scan from the highest index down; other modes scan from index 0 up.
		switch (mode)
		{
			case 0:
			case 3:
			case 4:
				idx = app.eveChrCnt - 1;
				step = -1;
				end = -1;
				break;
			default:
				idx = 0;
				step = 1;
				end = app.eveChrCnt;
				break;
		}

		do
		{
			bool hitSrc = false;

			// These modes need the mover's box entirely inside the other character's target box.
			if (mode <= 1 || mode == 3 || mode == 4)
			{
				if (worpCheck >= 0 && idx == worpCheck)
				{
					// Mode 4 and the warp already stood on (ply_atr_now_eve) return the warp
					// without reapplying its settings.
					if (mode != 4 && worpCheck != app.ply_atr_now_eve)
					{
						worp_hit_para_set(app);
					}

					return worpCheck;
				}

				if (x >= app.gchr_object_x[idx] && (x + app.gchr_atr_size_x[my]) <= (app.gchr_object_x[idx] + app.gchr_atr_size_x[idx]) &&
					y >= app.gchr_object_y[idx] && (y + app.gchr_atr_size_y[my]) <= (app.gchr_object_y[idx] + app.gchr_atr_size_y[idx]))
				{
					hitSrc = true;
				}
			}
			else
			{
				// Other modes compare 64 px cell centres. A distance under 64 counts as touching.
				dis = sub_dis_get(app, x + 32, y + 32, app.gchr_x[idx] + 32, app.gchr_y[idx] + 32);
				if (dis < 64)
				{
					hitSrc = true;
				}
			}

			// The mover itself, dead characters and characters with any KEY_DIR_18 flag bit are
			// never returned.
			if (idx != my && gchr_chk_life(app, idx) && (app.gchr_flg[idx] & KEY_DIR_18) == 0 && hitSrc)
			{
				return idx;
			}
			idx += step;

		} while (idx != end);

		return -1;
	}

	// 歩いていく場所を変更する
	/// <param name="cod">軸（0:X 1:Y）</param>
	/// <param name="size">移動量</param>
	/// <param name="pos">座標</param>
	short muki_pos_get(GameLib app, int cod, short pos, SByte muki, int size)
	{
		// Even muki moves x and odd muki moves y. Facings 0 and 3 add and 1 and 2 subtract, so
		// muki 2 with size 64 takes pos 128 to 64.
		if ((muki & 1) == cod)
		{
			if (((muki + 1) & 2) == 0)
			{
				pos += (short)size;
			}
			else
			{
				pos -= (short)size;
			}
		}

		return pos;
	}

	/// <summary>
	/// A queue of at most five story notifications, filled by story_notify_req and flushed by
	/// story_notify_ctrl. The arrays need at least five slots.
	/// </summary>
	public static string[] story_notify_titile;
	public static string[] story_notify_msg;
	public static int story_notify_cnt;
	// PC用ストーリー用notify　初期化
	void story_notify_init(GameLib app)
	{
		// Resets only the count; old strings stay until overwritten.
		story_notify_cnt = 0;
	}

	// ストーリー用notify発行
	void story_notify_ctrl(GameLib app)
	{
		// Sends every queued entry, then empties the queue.
		for (int i = 0; i < story_notify_cnt; i++)
		{
			notify_req(story_notify_titile[i], story_notify_msg[i]);
		}

		story_notify_cnt = 0;
	}

	// ストーリー通知リクエスト
	void story_notify_req(GameLib app, string title, string msg)
	{
		// Requests beyond the fifth are dropped until the next flush.
		if (story_notify_cnt < 5)
		{
			story_notify_titile[story_notify_cnt] = title;
			story_notify_msg[story_notify_cnt] = msg;
			story_notify_cnt++;
		}
	}

	// スクリプト
	void run_scr(GameLib app)
	{
		// Runs one frame of script and character logic. It returns early while an effect wait
		// runs, while a menu is open, during effect drawing and during shop selection.
		run_scr_work_clr(app);

		scr_go(app, 0);

		if (app.eveChrCnt == 0) return;

		// Phase 2 moves the wait to phase 3 before effects run. The character update is skipped
		// for the frame.
		if (app.efe_wait_pha != 0)
		{
			if (app.efe_wait_pha == 2)
				efe_wait_set(app, 3);

			disp_efe_ctrl(app);
			app.map_rewrite_flg = 1;
			return;
		}

		// Conveyor and ice floors are checked only when no message or menu is showing and the
		// player sits exactly on a 64 px cell.
		if (app.scr_msg_idx == -1 && app.scr_msg_wait == 0 && app.mnuFlg == 0 && app.gchr_x[app.plyIdx] % 64 == 0 && app.gchr_y[app.plyIdx] % 64 == 0)
		{
			jidou_yuka_mov_chk(app);
			ice_yuka_mov_chk(app);
		}

		// An NPC-requested event starts only when no script is running and the player has reached
		// its target. The request is cleared so it fires once.
		if (app.npc_eve_req != -1 && app.scr_hensu[0] == 0 && app.player_walk_end_flg != 7 &&
			app.gchr_x[app.plyIdx] == app.gchr_object_x[app.plyIdx] && app.gchr_y[app.plyIdx] == app.gchr_object_y[app.plyIdx])
		{		//キャラから呼ばれてのイベントがあれば start
			app.scr_hensu[0x03] = 0;
			app.scr_hensu[0x0a] = 200;
			app.scr_hensu[0x0b] = (Int16)app.npc_eve_req;
			app.scr_hensu[0] = 4;
			app.scr_flg[36] = 1;
			app.npc_eve_req = -1;
		}

		if (app.scr_flg[66] == 1)
		{
			app.scr_hensu[0] = 3;
			app.scr_flg[66] = 0;
			app.auto_eve_chk_set_flg = 1;
		}

		fukidasi_ctrl(app, 100);

		// While locked or in a menu, the route search, zoom target and player step count are
		// reset.
		if (Scr_lock_chk(app) || app.mnuFlg != 0)
		{
			GSYS.route_ctrl_init(1); // ルート探索のための初期化

			zoom_tx = zoom_ty = -1;

			ply_next_pos_init(app);	//主人公の歩数初期化
		}

		if (!Scr_lock_chk(app))
		{
			if (app.encounter_init_flg != 0)
			{
				if (app.map_emy_flg != 0)
				{
					encounter_init(app);
				}
				app.encounter_init_flg = 0;
			}

			// With a menu open, only characters whose flags are set and have no 0x30 bits get
			// count updates, then the menu runs and the frame ends.
			if (app.mnuFlg != 0)
			{
				int k;

				for (k = 0; k < app.eveChrCnt; k++)
				{
					if (app.gchr_flg[k] != 0 && (app.gchr_flg[k] & 0x30) == 0)
					{
						gchr_cnt_ctrl(app, k);
					}
				}

				if (app.mnuFlg == KEY_DIR_18)
					app.map_rewrite_flg = 1;

				menu_ctrl(app);
				return;
			}

			// Effect drawing takes over until disp_efe_ctrl sets bit 0x80, and only then is
			// map_effect_mode acted on.
			if (app.scr_msg_wait == 0 && app.efe_draw_flg != 0 && (app.efe_draw_flg & 0x80) == 0)
			{
				disp_efe_ctrl(app);
				app.map_rewrite_flg = 1;
				app.cptDrw &= ~8;

				if ((app.efe_draw_flg & 0x80) != 0)
				{
					app.efe_draw_flg = 0;

					// Mode 4 with world_map_ret_flg 2 warps back to the current world at the
					// player's position. Otherwise a new effect starts.
					switch (app.map_effect_mode)
					{
						case 1: app.gamPha = 32; break;
						case 2: break;
						case 3:
							{
								app.home_flg = 1;
								efe_set(app, 11, 4, 9999, 9999, 0);
							}
							break;

						case 4:
							{
								app.home_flg = 0;

								if (app.world_map_ret_flg == 2)
								{
									//2 もと世界に戻る
									app.gamPha = 11;
									app.worpMuki = 3;

									//現在いるのがどの世界かを調べる
									app.scr_hensu[260] = (Int16)get_now_world(app);
									app.worpMap = get_now_world(app) << 2;
									app.worpFlg = 2;

									app.worpPosX = app.gchr_x[app.plyIdx];
									app.worpPosY = app.gchr_y[app.plyIdx];

									app.scr_hensu[6] = 6;
									app.efe_draw_flg = 0;
									app.map_warp_fade_in_req = 2;
									app.scr_flg[37] = 0;
									app.scr_flg[65] = 0;
									app.world_map_ret_flg = 0;
								}
								else
								{
									efe_set(app, 11, 4, 9999, 9999, 0);
								}
							}
							break;
					}
					app.map_effect_mode = 0;
				}
				return;
			}

			// A nonzero shop value hands the frame to shop selection.
			if (app.scr_hensu[301] != 0)
			{
				if (app.shop_sel_flg < KEY_DIR_7)
					app.sftKeyChg = 3;
				select_shop_item(app, app.scr_hensu[301]);
				return;
			}

			gctrl_player_main(app);

			if (app.scr_msg_wait != 0)
			{
				ply_next_pos_init(app);
			}
		}
		else
		{	//ロック
		 // ロックかかっていると主人公データを使わない。
			ply_next_pos_init(app);
		}

		if (app.mnuFlg != 0)
			return;


		int i;
		int stop;

		app.map_rewrite_flg = 1;
		stop = 0;

		Boolean scrlock = Scr_lock_chk(app);
		view_scrl_ctrl(app);

		// Characters with no flags are skipped entirely, including the old-position update.
		for (i = 0; i < app.eveChrCnt; i++)
		{		// キャラを移動させる
			if (app.gchr_flg[i] != 0)
			{
				// ret stays 0 for a player who is neither locked nor cleared by move_play_chk, so
				// that player takes script movement directly. Others take it only when gchr_think
				// returns 0.
				int ret = 0;
				// think

				if (i != app.plyIdx || scrlock || move_play_chk(app, i))
				{
					ret = 1;

					if (move_char_chk(app, i) || app.scr_msg_idx == -1 && app.scr_msg_wait == 0)
					{
						ret = gchr_think(app, i, 0);
						if (i == app.plyIdx)
						{
							app.map_rewrite_flg = 1;
						}
					}
					else
					{
						chr_pyon_exec(app, i);
					}
				}

				// scr_com
				if (ret == 0 && chr_mov_code_get(app, i))
				{
					// A script move with absolute coordinates sets the target and speed with no
					// collision test. A relative move goes through gchr_move with flg 2.
					if (app.chr_mov_x != -1 && app.chr_mov_y != -1)
					{
						app.gchr_object_x[i] = (short)app.chr_mov_x;
						app.gchr_object_y[i] = (short)app.chr_mov_y;
						app.gchr_spd[i] = (short)app.chr_mov_spd;
					}
					else
					{
						gchr_move(app, i, app.chr_mov_cod, (short)app.chr_mov_dis, 2, app.chr_mov_spd, 1);
					}

					if (i == app.plyIdx && app.scr_hensu[3] == KEY_DIR_27)
					{
						fairy_move_chk(app, app.chr_mov_spd, app.chr_mov_dis);
					}
				}

				// set_hit_atr is called with false at the old position before gchr_cnt_ctrl and
				// with true at the target after it, in that order.
				if ((app.gchr_flg[i] & 0x30) == 0)
				{
					if (app.gchr_char_type[i] != 2 && app.gchr_char_type[i] != 11 &&
						app.gchr_char_type[i] != 12)
					{
						set_hit_atr(app, app.gchr_old_x[i], app.gchr_old_y[i], app.gchr_atr_size_x[i], app.gchr_atr_size_y[i], false);
					}

					if (stop == 0)
					{		// 移動中でなければ
						gchr_cnt_ctrl(app, i);	//NPCを動かしたり
					}

					if (app.gchr_char_type[i] != 2 && app.gchr_char_type[i] != 11 &&
						app.gchr_char_type[i] != 12 && (app.gchr_flg[i] & 0x30) == 0)
					{
						if (app.scr_flg[15] != 0 || (app.gchr_flg[i] & 8) == 0 || app.gchr_hp[i] > 0)
							set_hit_atr(app, app.gchr_object_x[i], app.gchr_object_y[i], app.gchr_atr_size_x[i], app.gchr_atr_size_y[i], true);
					}
				}

				// Records this frame's target, which the set_hit_atr call with false uses on the
				// next frame.
				app.gchr_old_x[i] = app.gchr_object_x[i];
				app.gchr_old_y[i] = app.gchr_object_y[i];
			}

		}
		RunFootPrint();
		fairy_ctrl(app);
	}

	// 行動できるかどうか
	bool tnk_act_chk(GameLib app, int num)
	{
		// Returns whether a character may act this call. It decrements gchr_act_cnt first, so a
		// count of 1 reaches 0 and allows action in the same call.
		Boolean flg = false;

		// A dead character with flag 0x4000 never acts. Flag 0x2000 lets a character act
		// regardless of the count or the script lock.
		if (app.gchr_act_cnt[num] != 0) app.gchr_act_cnt[num]--;

		if ((app.gchr_flg[num] & 0x4000) != 0 && app.gchr_hp[num] == 0)
		{
			return flg;
		}

		//行動出来る条件
		if ((app.gchr_flg[num] & 0x2000) != 0 || app.gchr_act_cnt[num] == 0 && !Scr_lock_chk(app)
			)
		{
			flg = true;
		}

		return flg;
	}

	// 画面描画
	void paint_scr(GameLib app)
	{
		int i;

		// Both passes draw normally with effects first and cock_disp second; an open menu swaps
		// the order.
		int[] drawFlg = new int[] { 1, 0 };

		// With no characters, the 640x960 area is filled white when scr_flg[101] is 2 and black
		// otherwise.
		if (app.eveChrCnt == 0)
		{
			if (app.scr_flg[101] == 2)
			{
				__setColor(app, 0x00ffffff);
			}
			else this.__setColor(app, 0);
			this._fillRect(0, 0, 640, 960);
			return;
		}

		gctrl_v2_ctrl_draw(app);

		if (msg_game_ctrl(app) != 0)
		{
			if (app.mnuFlg != 0)
			{		//メニュー描画中
				drawFlg[0] = 0;
				drawFlg[1] = 1;
			}

			for (i = 0; i < drawFlg.Length; i++)
			{
				if (drawFlg[i] == 0)
				{
					cock_disp(app);
				}
				else
				{
					efe_control();
					shared_data.draw_3d_flg = 0;
					draw_req_effect(0, 500);
					draw_req_effect(3, 500);
					i3d_flush(app);				//3D
					shared_data.draw_counter = 0;
				}
			}
		}
		else
		{
			cock_disp(app);
		}
	}

	// 会話中キャラをよける仕組み
	int rinsetu_chk(GameLib app, int gchridx, int size)
	{
		// Returns gchridx when within size px on both axes and 0 otherwise, so index 0 cannot be
		// told apart from "not near".
		int dis1 = app.gchr_x[app.plyIdx] - app.gchr_x[gchridx];
		if (dis1 < 0)
			dis1 *= -1;
		if (dis1 > size)
			return 0;

		int dis2 = app.gchr_y[app.plyIdx] - app.gchr_y[gchridx];
		if (dis2 < 0)
			dis2 *= -1;
		if (dis2 > size)
			return 0;

		return gchridx;
	}

	// 描画
	void char_disp(GameLib app)
	{
		int i, cnt, j, k;
		int wClrCase;
		int velY;
		// Holds character indices plus follower entries encoded as 9999 + slot, up to 203 in all.
		short[] order = new short[203];

		cnt = 0;
		gchr_rinsetu_idx = -1;

		// Dead, off-screen, imageless, type 15 and hidden-player characters are skipped.
		for (i = app.eveChrCnt - 1; i >= 0; i--)
		{
			if (gchr_chk_life(app, i) == false)
				continue;

			if (chk_scr_area(app, i, app.gchr_x[i], app.gchr_y[i], 0) == false)
				continue;

			if (app.gchr_image_num[i] == 0)
				continue;

			if (app.gchr_char_type[i] == 15)
				continue;

			if (i == app.plyIdx && app.scr_flg[37] == 2)
				continue;

			//そこにいる人と調べている人を軸にちかいかどうか
			switch (app.gchr_spc_type[i])
			{
				case 1:
				case 2:
					if (rinsetu_chk(app, i, 64) != 0) gchr_rinsetu_idx = i;
					break;
			}

			// Only one-cell-wide characters of non-special types are depth-sorted. The rest are
			// drawn at once, beneath the sorted ones.
			if (app.gchr_atr_size_x[i] / 64 == 1 &&
				app.gchr_char_type[i] != 2 && app.gchr_char_type[i] != 12
				&& app.gchr_char_type[i] != 11 && app.gchr_char_type[i] != 14)
			{
				if (i == app.plyIdx && app.scr_flg[74] != 0)
				{	// 主人公についてくるキャラ
					// Followers in slots 2, 1 and 0 with a nonnegative scr_hensu entry go in just
					// before the player.
					for (j = 2; j >= 0; j--)
					{
						if (app.scr_hensu[270 + j] >= 0)
						{
							order[cnt++] = (short)(9999 + j);
						}
					}
				}
				order[cnt++] = (short)i;
				continue;
			}

			gchr_disp(app, i);
		}

		// A bubble sort puts smaller y first, so characters further up the screen are drawn
		// behind. Equal y keeps the collection order.
		for (j = 0; j < cnt - 1; j++)
		{
			for (i = cnt - 1; i > j; i--)
			{
				if (order[i] >= 9999)
					velY = app.fairy_y[order[i] - 9999];
				else
					velY = app.gchr_y[(int)order[i]];

				if (order[i - 1] >= 9999)
					wClrCase = app.fairy_y[order[i - 1] - 9999];
				else
					wClrCase = app.gchr_y[(int)order[i - 1]];

				if (velY < wClrCase || ((order[i - 1] < 9999)
						&& app.gchr_image_num[(int)order[i - 1]] == 0))
				{
					k = order[i];
					order[i] = order[i - 1];
					order[i - 1] = (short)k;
				}
			}
		}
		// Follower entries go to fairy_draw with their slot number, and all other entries go to
		// gchr_disp.
		for (j = 0; j < cnt; j++)
		{
			if (order[j] >= 9999)
			{
				fairy_draw(app, order[j] - 9999);
			}
			else
			{
				gchr_disp(app, order[j]);
			}
		}
	}


	//足跡描画用
	void char_disp_sub(GameLib app)
	{
		// Draws only characters with no image, or the player hidden by scr_flg[37] 2, when alive
		// and on screen. These are the ones char_disp skips.
		int i;
		//上から見ていく
		for (i = (app.eveChrCnt - 1); i >= 0; i--)
		{
			if (app.gchr_image_num[i] == 0 || (i == app.plyIdx && app.scr_flg[37] == 2))
			{
				//生存中
				if (gchr_chk_life(app, i) == false)
					continue;
				//場所
				if (chk_scr_area(app, i, app.gchr_x[i], app.gchr_y[i], 0) == false)
					continue;

				gchr_disp(app, i);
			}
		}
	}
}
