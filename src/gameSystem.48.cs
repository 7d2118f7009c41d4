/*
 * Runs per-frame rules for the character at app.plyIdx and its partner: timers that spend a
 * counter in scr_hensu, synthetic move keys, grid snapping, direction from two points, relocation
 * after a fall, and a timed pickup effect. State is kept in GameLib arrays indexed by character
 * number, and scr_hensu[269 + num] gives a second index into the 3718–3735 range of scr_hensu.
 * worp_pos_para_set matches the character's cell against fall_area_tbl, then either queues a table
 * warp through makParDat or places the character through gctrl_chara_worp. Items flagged 0x4000 go
 * to bos_war_item_get, which starts a countdown that bos_war_item_ctrl decrements and
 * bos_war_item_ckpt_draw shows as a bar.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public partial class gameSystem
{

	/// <summary>
	/// Rows are indexed by item number; columns read here are 2 (via bos_war_item_spc_chk), 7, 8, 9
	/// (duration), 10 (icon cell) and 12 (name index, negative for none).
	/// </summary>
	private short[][] bos_war_item_stat_tbl;
	private string[] bos_war_item_name_tbl;
	/// <summary>
	/// Each row holds min cell x, min cell y, max cell x, max cell y, an area key and a column 5
	/// that must be 0 to match; a row whose first value is -1 ends the table.
	/// </summary>
	private int[][] fall_area_tbl;
	/// <summary>
	/// Read by the same row index as fall_area_tbl: column 0 becomes makParCnt, columns 1–3 are
	/// copied to makParDat, and column 4 is unpacked when the count exceeds 3.
	/// </summary>
	private int[][] fall_worp_tbl;

	/// <summary>
	/// Returns 1 when sys_save[9] is nonzero, boots_chk is true or the active item's column 2 is
	/// positive. Because || short-circuits, boots_chk, which writes boots_time, runs only when
	/// sys_save[9] is zero.
	/// </summary>
	private int speed_max_chk(GameLib app)
	{
		var ret = 0;
		if (app.sys_save[9] != 0 || boots_chk(app) || bos_war_item_spc_chk(app, 2) > 0)
		{
			ret = 1;
		}
		return ret;
	}

	/// <summary>
	/// Nothing happens while scr_hensu[3722 + index] is zero. When boots_time is 0 it is reloaded
	/// as six times the equipment status, so status 2 gives 12 calls before one unit of the counter
	/// is spent; the reload call itself spends nothing.
	/// </summary>
	private void boots_ctrl(GameLib app)
	{
		int work0, work1;
		work1 = app.scr_hensu[269 + app.plyIdx];
		if (app.scr_hensu[3722 + work1] > 0)
		{
			work0 = app.boots_time;
			if (work0 > 0)
			{
				// A status of zero clears the timer without spending a unit.
				if (soubi_status_chk(app, app.plyIdx, 61440) == 0)
				{
					work0 = 0;
				}
				else
				{
					work0--;
					if (work0 <= 0)
					{
						// While the active item's column 2 is nonzero, the expiring timer spends
						// nothing.
						if (bos_war_item_spc_chk(app, 2) == 0)
						{
							app.scr_hensu[3722 + work1]--;
							if (app.scr_hensu[3722 + work1] < 0)
							{
								app.scr_hensu[3722 + work1] = 0;
							}
						}
					}
				}
			}
			else
			{
				work0 = soubi_status_chk(app, app.plyIdx, 61440);
				work0 *= 6;
			}
			app.boots_time = work0;
		}
	}

	/// <summary>
	/// Repeats boots_ctrl's reload and clear of boots_time without counting down, then reports true
	/// when time remains or chk_ply_spc flag 8 is set, but only while the counter is positive. It
	/// returns false during scr_msg_wait 3 or 9 or while Scr_lock_chk holds, even though boots_time
	/// was already written.
	/// </summary>
	private bool boots_chk(GameLib app)
	{
		bool ret = false;
		int work0, work1;
		work1 = app.scr_hensu[269 + app.plyIdx];
		if (app.scr_hensu[3722 + work1] > 0)
		{
			work0 = app.boots_time;
			if (work0 > 0)
			{
				if (soubi_status_chk(app, app.plyIdx, 61440) == 0)
				{
					work0 = 0;
				}
			}
			else
			{
				work0 = soubi_status_chk(app, app.plyIdx, 61440);
				work0 *= 6;
			}
			app.boots_time = work0;
			if (work0 > 0 || chk_ply_spc(app, app.plyIdx, 8) != 0)
			{
				ret = true;
			}
		}
		if (ret)
		{
			if (app.scr_msg_wait == 3 || app.scr_msg_wait == 9 || Scr_lock_chk(app))
			{
				ret = false;
			}
		}
		return ret;
	}

	/// <summary>
	/// When spike_time is 0 it reloads as five times the equipment status and charges that cost
	/// from scr_hensu[3722 + index] at once; if the counter is below the cost, nothing is charged
	/// and the timer stays 0. Example: status 2 and counter 12 leaves 2 and spike_time 10, then
	/// decremented to 9 in the same call; counter 7 charges nothing.
	/// </summary>
	private bool spike_chk(GameLib app)
	{
		bool ret = false;
		int work0, work1;
		work1 = app.scr_hensu[269 + app.plyIdx];
		if (app.spike_time == 0)
		{
			work0 = soubi_status_chk(app, app.plyIdx, 53248);
			if (work0 > 0)
			{
				work0 *= 5;
				if (app.scr_hensu[3722 + work1] < work0)
				{
					work0 = 0;
				}
				app.scr_hensu[3722 + work1] -= (short) work0;
				if (app.scr_hensu[3722 + work1] < 0)
				{
					app.scr_hensu[3722 + work1] = 0;
				}
			}
			app.spike_time = work0;
		}
		else
		{
			// A timer already running counts as active this call.
			ret = true;
		}

		work0 = app.spike_time;
		if (work0 > 0)
		{
			if (soubi_status_chk(app, app.plyIdx, 53248) == 0)
			{
				work0 = 0;
				app.spike_time = work0;
			}
			else
			{
				work0--;
				app.spike_time = work0;
			}
		}
		// chk_ply_spc flag 6 makes the result true even with no time left.
		if (work0 > 0 || chk_ply_spc(app, app.plyIdx, 6) != 0)
		{
			ret = true;
		}
		return ret;
	}

	/// <summary>
	/// Feeds a move key to spc_key_set only while worpWalkOld is not positive and joy_memo is not
	/// -1. Priority: move bits of joy_memo, then move bits of joy_chk, then the key from
	/// gchr_move_muki; the last two need joy_chk or joySripKey to carry a move bit.
	/// </summary>
	private void srip_spc_key_set(GameLib app)
	{
		app.not_srip_cnt = 0;
		if (app.worpWalkOld <= 0)
		{
			long key = 0;
			// Directions 4–7 combine single masks: 65 = 64|1, 129 = 128|1, 136 = 128|8, 72 = 64|8.
			// 127 and unlisted values leave key at 0.
			switch (app.gchr_move_muki[app.plyIdx])
			{
			case 127:
				break;
			case 0:
				key = 64;
				break;
			case 1:
				key = 1;
				break;
			case 2:
				key = 128;
				break;
			case 3:
				key = 8;
				break;
			case 4:
				key = 65;
				break;
			case 5:
				key = 129;
				break;
			case 6:
				key = 136;
				break;
			case 7:
				key = 72;
				break;
			}
			if (app.joy_memo != -1)
			{
				if ((app.joy_memo & DEF_KEY_MOVE) != 0)
				{
					spc_key_set(app,
						app.joy_memo & (long) DEF_KEY_MOVE,
						128 / (USER_KEY_BUTTON_MAX / (int) cel_move_cnt),
						1);
					app.joySripKey = 0;
				}
				else if (key != 0)
				{
					if ((app.joy_chk & DEF_KEY_MOVE) != 0 || (app.joySripKey & DEF_KEY_MOVE) != 0)
					{
						if ((app.joy_chk & DEF_KEY_MOVE) != 0)
						{
							spc_key_set(app,
								app.joy_chk & (long) DEF_KEY_MOVE,
								128 / (USER_KEY_BUTTON_MAX / (int) cel_move_cnt),
								1);
							app.joy = app.joy_chk;
							app.joySripKey = 0;
						}
						else
						{
							spc_key_set(app,
								key & (long) DEF_KEY_MOVE,
								128 / (USER_KEY_BUTTON_MAX / (int) cel_move_cnt),
								1);
							app.joy = key;
							app.joySripKey = 0;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Rounds each axis of character num toward zero to a multiple of spd, with spd capped at
	/// USER_KEY_BUTTON_MAX / cel_move_cnt; spd must be nonzero for the modulo. Example: x 37, spd 8
	/// gives remainder 5 and x 32; x -3 gives remainder -3 and x 0 because C# % keeps the sign.
	/// </summary>
	private void ply_pos_correct(GameLib app, int num, int spd)
	{
		if (spd > USER_KEY_BUTTON_MAX / (int) cel_move_cnt)
		{
			spd = USER_KEY_BUTTON_MAX / (int) cel_move_cnt;
		}
		int wk0 = app.gchr_x[num] % spd;
		int wk1 = app.gchr_y[num] % spd;
		if (wk0 != 0)
		{
			// gchr_object_x is corrected first and gchr_x copies it; ply_fmov_x keeps the 16.16
			// fixed-point copy in step.
			app.gchr_x[num] = app.gchr_object_x[num] -= (short) wk0;
			app.ply_fmov_x[num] = app.gchr_x[num] * 65536;
		}
		if (wk1 != 0)
		{
			app.gchr_y[num] = app.gchr_object_y[num] -= (short) wk1;
			app.ply_fmov_y[num] = app.gchr_y[num] * 65536;
		}
	}

	/// <summary>
	/// Returns which side of chkNum character num lies on, judged against chkNum's center lines: 1
	/// at or below its bottom, 3 above its top, 2 to its right, 0 to its left, else -1. num uses
	/// gchr_x/gchr_y, chkNum uses gchr_object_*.
	/// </summary>
	private sbyte line_hit_chk(GameLib app, int num, int chkNum)
	{
		int cx = app.gchr_atr_size_x[num] - 1;
		int cy = app.gchr_atr_size_y[num] - 1;
		int hcx = app.gchr_object_x[chkNum] + app.gchr_atr_size_x[chkNum] / 2;
		int hcy = app.gchr_object_y[chkNum] + app.gchr_atr_size_y[chkNum] / 2;
		// The column test wins: if num straddles the center column but overlaps vertically, -1
		// comes back without trying the row test.
		if (app.gchr_x[num] <= hcx && app.gchr_x[num] + cx >= hcx)
		{
			if (app.gchr_y[num] >= app.gchr_object_y[chkNum] + app.gchr_atr_size_y[chkNum] - 1)
			{
				return 1;
			}
			else if (app.gchr_y[num] + cy <= app.gchr_object_y[chkNum])
			{
				return 3;
			}
		}
		else if (app.gchr_y[num] <= hcy && app.gchr_y[num] + cy >= hcy)
		{
			if (app.gchr_x[num] >= app.gchr_object_x[chkNum] + app.gchr_atr_size_x[chkNum] - 1)
			{
				return 2;
			}
			else if (app.gchr_x[num] + cx <= app.gchr_object_x[chkNum])
			{
				return 0;
			}
		}
		return -1;
	}

	/// <summary>
	/// Picks the dominant axis: 0 for +x, 2 for -x, 3 for +y, 1 for -y. Equal deltas go to the x
	/// axis, so identical points give 0. Example: dx 5, dy -9 gives 1.
	/// </summary>
	private sbyte move_muki_get(GameLib app, short srcX, short srcY, short dstX, short dstY)
	{
		short dx = (short) (dstX - srcX);
		short dy = (short) (dstY - srcY);
		if (dx < 0)
		{
			dx *= -1;
		}
		if (dy < 0)
		{
			dy *= -1;
		}
		sbyte ret;
		if (dx < dy)
		{
			if (dstY > srcY)
			{
				ret = 3;
			}
			else
			{
				ret = 1;
			}
		}
		else
		{
			if (dstX < srcX)
			{
				ret = 2;
			}
			else
			{
				ret = 0;
			}
		}
		return ret;
	}

	/// <summary>
	/// Any move with both deltas nonzero gives a diagonal: 4 for +x -y, 5 for -x -y, 6 for -x +y, 7
	/// for +x +y; only exactly axis-aligned moves reach the 0–3 codes. Example: dx 1, dy 20 gives
	/// 7.
	/// </summary>
	private sbyte move_muki_get2(GameLib app, short srcX, short srcY, short dstX, short dstY)
	{
		short dx = (short) (dstX - srcX);
		short dy = (short) (dstY - srcY);
		if (dx < 0)
		{
			dx *= -1;
		}
		if (dy < 0)
		{
			dy *= -1;
		}
		sbyte ret;
		if (dx != 0 && dy != 0)
		{
			if (dstY > srcY)
			{
				if (dstX < srcX)
				{
					ret = 6;
				}
				else
				{
					ret = 7;
				}
			}
			else
			{
				if (dstX < srcX)
				{
					ret = 5;
				}
				else
				{
					ret = 4;
				}
			}
		}
		else
		{
			if (dx < dy)
			{
				if (dstY > srcY)
				{
					ret = 3;
				}
				else
				{
					ret = 1;
				}
			}
			else
			{
				if (dstX < srcX)
				{
					ret = 2;
				}
				else
				{
					ret = 0;
				}
			}
		}
		return ret;
	}

	/// <summary>
	/// Returns at once for num 0 or 1 when scr_hensu[269 + num] is negative. Otherwise a positive
	/// makParCnt from the matching table row queues a warp, while zero or less places num back at a
	/// stored or spawn position.
	/// </summary>
	private void worp_pos_para_set(GameLib app, int num)
	{
		int wk0, wk1, wk2, wk3, wk4;
		int big = 0;
		int wk10;
		int counter = 0;
		if (num < 2 && app.scr_hensu[269 + num] < 0)
		{
			return;
		}
		if (num == app.old_ply_act_num)
		{
			app.old_ply_act_num = -1;
		}

		// プレイキャラクターの座標切り替え
		wk0 = app.gchr_x[num] / USER_KEY_BUTTON_MAX;
		wk1 = app.gchr_y[num] / USER_KEY_BUTTON_MAX;

		// Area key: low six bits of scr_hensu[299] shifted up two, OR scr_hensu[300]; 5 and 2 give
		// 22. The fields stay apart only while scr_hensu[300] is below 4.
		wk2 = (((app.scr_hensu[299] & 63) << 2) | app.scr_hensu[300]);
		// 配列の中身を調べる

		for (; fall_area_tbl[counter][0] != -1; counter++)
		{
		}
		// counter is the row count before the -1 terminator. If no row matches, wk10 ends equal to
		// counter and that index is read from fall_worp_tbl.
		wk10 = 0;
		for (; wk10 < counter; wk10++)
		{
			if (wk2 == fall_area_tbl[wk10][4] &&
			    wk0 >= fall_area_tbl[wk10][0] &&
			    wk1 >= fall_area_tbl[wk10][1] &&
			    wk0 <= fall_area_tbl[wk10][2] &&
			    wk1 <= fall_area_tbl[wk10][3] &&
			    fall_area_tbl[wk10][5] == 0)
			{
				break;
			}
		}

		app.makParCnt = fall_worp_tbl[wk10][0];
		// A pending scr_hensu[3703] is consumed here; big carries it to mst_lok_fall, and the
		// value-2 bit of scr_hensu[3700] is cleared unless the value-64 bit is set.
		if (app.scr_hensu[3703] != 0)
		{
			app.scr_hensu[3703] = 0;
			if ((app.scr_hensu[3700] & 64) == 0)
			{
				app.scr_hensu[3700] &= ~2;
			}
			big = 1;
		}
		if (app.makParCnt > 0)
		{
			for (wk0 = 0; wk0 < 3; wk0++)	// ワープ配列の同期
			{
				app.makParDat[wk0] = fall_worp_tbl[wk10][wk0 + 1];
			}
			if (app.makParCnt > 3)
			{
				// After the loop wk0 is 3, so column 4 is split into bits 2–7 for makParDat[3] and
				// bits 0–1 for makParDat[4]; 45 gives 11 and 1.
				wk1 = fall_worp_tbl[wk10][wk0 + 1];
				wk3 = wk1 & 0x3;
				wk2 = ((wk1 >> 2) & 0x3f);
				app.makParDat[wk0] = wk2;
				app.makParDat[wk0 + 1] = wk3;
				app.makParCnt = 5;
			}
			// Type 0 passes the warp to the script through scr_hensu[11], [3] and [0]; other types
			// only gain KEY_DIR_2.
			if (app.gchr_char_type[num] == 0)
			{
				// パートナーキャラクターの位置方向修正
				if ((app.scr_hensu[3700] & 8) != 0)
				{
					app.gchr_flg[app.ply_act_num] |= KEY_DIR_2;
					app.old_ply_act_num = -1;
				}
				app.scr_hensu[11] = (short) num;
				app.scr_hensu[3] = KEY_DIR_MENU;
				app.scr_hensu[0] = 1;
				if (big != 0)
				{
					app.mst_lok_fall = 1;
				}
			}
			else
			{
				app.gchr_flg[num] |= KEY_DIR_2;
			}
		}
		else
		{
			// Type 0 uses its saved slot in scr_hensu[3732 + num]/[3734 + num] and loses 5% of
			// scr_hensu[3720 + index], never dropping below 1. Example: 250 gives 12 by integer
			// division, and hp 10 becomes 1. Other types return to gchr_make_x/y.
			app.ply_ent_flg = 0;
			wk0 = app.gchr_make_x[num];
			wk1 = app.gchr_make_y[num];

			if (app.gchr_char_type[num] == 0)
			{
				app.ply_ent_flg = 3;
				wk0 = app.scr_hensu[3732 + num];
				wk1 = app.scr_hensu[3734 + num];
				wk2 = 0;
				wk3 = app.scr_hensu[269 + num];
				if (wk3 >= 0 && wk3 < 2)
				{
					wk2 = app.scr_hensu[3720 + wk3] * 5 / 100;
				}
				app.gchr_hp[num] -= (short) wk2;
				if (app.gchr_hp[num] <= 0)
				{
					app.gchr_hp[num] = 1;
				}
				if ((app.scr_hensu[3700] & 128) != 0)
				{
					// num + 1 & 1 parses as (num + 1) & 1, the other of characters 0 and 1; it
					// pays the same 5% from its own index.
					wk4 = num + 1 & 1;
					wk3 = app.scr_hensu[269 + wk4];
					if (wk3 >= 0 && wk3 < 2)
					{
						wk2 = app.scr_hensu[3720 + wk3] * 5 / 100;
						app.gchr_hp[wk4] -= (short) wk2;
						if (app.gchr_hp[wk4] <= 0)
						{
							app.gchr_hp[wk4] = 1;
						}
					}
				}
				app.cptDrw |= 2;
				// The controlled character is not placed here: worpPos*, worpMuki and worpMap are
				// stored and scr_hensu[6] is set to 6, while any other character is placed at
				// once.
				if (num == app.plyIdx)
				{
					app.worpPosX = wk0;
					app.worpPosY = wk1;
					app.worpMuki = app.gchr_muki[num];
					app.worpMap = app.scr_hensu[3730 + app.plyIdx];
					app.scr_hensu[6] = 6;
					app.local_map_jmp = -1;
				}
				else
				{
					gctrl_chara_worp(app, num, (short) wk0, (short) wk1, app.gchr_muki[num]);
				}
			}
			else
			{
				gctrl_chara_worp(app, num, (short) wk0, (short) wk1, app.gchr_muki[num]);
			}
			sp_chr_hensu_set(app, num);
		}
	}

	/// <summary>
	/// Places num at (chipx, chipy) facing muki's low byte, resets scroll and movement state, and
	/// keeps both characters' saved slots and the two facing bytes of scr_hensu[3873] in step.
	/// While the value-2048 bit of scr_hensu[3700] is set, the saved slots are read back and
	/// override the given position.
	/// </summary>
	private void gctrl_chara_worp(GameLib app, int num, short chipx, short chipy, short muki)
	{
		short wkposx, wkposy, wkmuki;
		if (num == app.plyIdx)
		{
			app.ms_lock_cnt = 0;
			fukidasi_ctrl(app, -1);
		}
		if (num < 2)
		{
			app.ply_dam[num] = 0;
			app.old_speed = -1;
			if (num == app.plyIdx)
			{
				app.first_suberi_flg = 0;
			}
			app.chr_ptn_lock_wait[num] = 0;
		}
		app.scr_hensu[3700] &= ~32;
		app.next_sroll_init = 2;
		app.scr_x = app.scr_y = -9999;
		if (!app.map_loop_worp_flg)
		{
			app.map_jamp_flg = true;
		}
		app.add_scr_x = app.add_scr_y = 0;
		muki = (short) (muki & 255);
		if (num == app.plyIdx)
		{
			spc_key_init(app);
		}
		app.gchr_x[num] = app.gchr_object_x[num] = chipx;
		app.gchr_y[num] = app.gchr_object_y[num] = chipy;
		if (num < 2)
		{
			app.ply_fmov_x[num] = app.gchr_x[num] * 65536;
			app.ply_fmov_y[num] = app.gchr_y[num] * 65536;
			if ((app.scr_hensu[3700] & 2048) == 0)
			{
				// ply_entFlg 2 or more records num's slot; facing goes in the low byte of 3873 for
				// character 0, the high byte for 1. Example: 0x0302 with num 1 and muki 5 becomes
				// 0x0502.
				if (app.ply_ent_flg >= 2)
				{
					app.scr_hensu[3732 + num] = chipx;
					app.scr_hensu[3734 + num] = chipy;
					if (num == 0)
					{
						app.scr_hensu[3873] = (short) ((app.scr_hensu[3873] & 0xff00) | (muki & 0x00ff));
					}
					else
					{
						app.scr_hensu[3873] = (short) ((app.scr_hensu[3873] & 0x00ff) | ((muki & 0x00ff) << 8));
					}
					// The partner's slot is written too, taking worpMukiSub and worpPosXSub/YSub
					// once and resetting them to -1. num is flipped to the partner and back, so
					// code after this block still addresses the original character.
					if (app.plyIdx == num && (app.scr_hensu[3700] & 2) == 0)
					{
						wkmuki = muki;
						wkposx = chipx;
						wkposy = chipy;
						if (app.worpMukiSub != -1)
						{
							wkmuki = app.worpMukiSub;
							app.worpMukiSub = -1;
						}
						if (app.worpPosXSub != -1)
						{
							wkposx = (short) app.worpPosXSub;
							wkposy = (short) app.worpPosYSub;
							app.worpPosXSub = app.worpPosYSub = -1;
						}
						num = num + 1 & 1;
						app.scr_hensu[3732 + num] = wkposx;
						app.scr_hensu[3734 + num] = wkposy;
						if (num == 0)
						{
							app.scr_hensu[3873] = (short) ((app.scr_hensu[3873] & 0xff00) | (wkmuki & 0x00ff));
						}
						else
						{
							app.scr_hensu[3873] = (short) ((app.scr_hensu[3873] & 0x00ff) | ((wkmuki & 0x00ff) << 8));
						}
						app.gchr_muki[num] = app.gchr_move_muki[num] = (sbyte) wkmuki;
						num = num + 1 & 1;
					}
				}
			}
			else
			{
				// The saved slot wins, except for ply_sub_num while the value-2 bit is set; chipx,
				// chipy and muki take the saved values for the code below.
				if (num != app.ply_sub_num || (app.scr_hensu[3700] & 2) == 0)
				{
					chipx = app.gchr_x[num] = app.gchr_object_x[num] = app.scr_hensu[3732 + num];
					chipy = app.gchr_y[num] = app.gchr_object_y[num] = app.scr_hensu[3734 + num];
					if (num == 0)
					{
						muki = (short) (app.scr_hensu[3873] & 0x00ff);
					}
					else
					{
						muki = (short) ((app.scr_hensu[3873] >> 8) & 0x00ff);
					}
				}
			}
		}
		if (app.ply_ent_flg > 0)
		{
			// ply_ent_flg 1 or 2 starts a worpWalk of 4 for the controlled character unless bit
			// 0x80 or 0x800 is set.
			if (num == app.plyIdx && app.ply_ent_flg <= 2 && (app.scr_hensu[3700] & 0x0880) == 0) // 2176
			{
				app.worpWalk = app.worpWalkOld = 4;
			}
			// ply_ent_flg 1 was not saved by the earlier block, so the same save of num and
			// partner runs here; clearing ply_ent_flg afterwards limits it to one call.
			if (app.ply_ent_flg < 2 && num == app.plyIdx && (app.scr_hensu[3700] & 2048) == 0)
			{
				app.scr_hensu[3732 + num] = chipx;
				app.scr_hensu[3734 + num] = chipy;
				if (num == 0)
				{
					app.scr_hensu[3873] = (short) ((app.scr_hensu[3873] & 0xff00) | (muki & 0x00ff));
				}
				else
				{
					app.scr_hensu[3873] = (short) ((app.scr_hensu[3873] & 0x00ff) | ((muki & 0x00ff) << 8));
				}
				if ((app.scr_hensu[3700] & 2) == 0) // $0002
				{
					wkmuki = muki;
					wkposx = chipx;
					wkposy = chipy;
					if (app.worpMukiSub != -1)
					{
						wkmuki = app.worpMukiSub;
						app.worpMukiSub = -1;
					}
					if (app.worpPosXSub != -1)
					{
						wkposx = (short) app.worpPosXSub;
						wkposy = (short) app.worpPosYSub;
						app.worpPosXSub = app.worpPosYSub = -1;
					}
					num = num + 1 & 1;
					app.scr_hensu[3732 + num] = wkposx;
					app.scr_hensu[3734 + num] = wkposy;
					if (num == 0)
					{
						app.scr_hensu[3873] = (short) ((app.scr_hensu[3873] & 0xff00) | (wkmuki & 0x00ff));
					}
					else
					{
						app.scr_hensu[3873] = (short) ((app.scr_hensu[3873] & 0x00ff) | ((wkmuki & 0x00ff) << 8));
					}
					app.gchr_muki[num] = app.gchr_move_muki[num] = (sbyte) wkmuki;
					num = num + 1 & 1;
				}
			}
			app.ply_ent_flg = 0;
		}
		app.gchr_muki[num] = app.gchr_move_muki[num] = (sbyte) muki;
		chr_height_set(app, num);
		// The view goes to the partner first when scr_hensu[290] is nonzero and then to num, so
		// num's view is applied last.
		if (num == app.scr_hensu[3701])
		{
			if (app.scr_hensu[290] != 0)
			{
				app.scr_now_x = app.gchr_x[num + 1 & 1];
				app.scr_now_y = app.gchr_y[num + 1 & 1];
				gctrl_char_view_change(app, num + 1 & 1);
			}
			app.scr_now_x = app.gchr_x[num];
			app.scr_now_y = app.gchr_y[num];
			gctrl_char_view_change(app, num);

			app.player_walk_end_flg = app.player_walk_end_flg_bk;
			app.player_walk_end_flg_bk = 0;
			app.map_rewrite_flg = 1;
			app.view_char = -1;
			app.scr_flg[13] = 0;
			app.flo_ply_sub_flg = 0;
			app.ply_slw_cnt[0] = app.ply_slw_cnt[1] = 0;
			if (app.mag_atk_cnt > 0)
			{
				app.mag_atk_cnt = 0;
			}
			app.cptDrw |= 2;
			if (app.ply_efe_num == 5)
			{
				app.worpWalk = app.worpWalkOld = 0;
			}
			if (app.scr_flg[17] != 0)
			{
				app.scr_flg[17] = 0;
			}
			// Type 1 event characters with flag bit 1 return to their spawn points unless
			// scr_flg[15] is set.
			for (wkposx = (short)(app.eveChrCnt - 1); wkposx >= 0; wkposx--)
			{
				if (app.gchr_char_type[(int) wkposx] == 1 && app.scr_flg[15] == 0 && (app.gchr_flg[wkposx] & 1) != 0)
				{
					app.gchr_x[wkposx] = app.gchr_object_x[wkposx] = app.gchr_make_x[wkposx];
					app.gchr_y[wkposx] = app.gchr_object_y[wkposx] = app.gchr_make_y[wkposx];
					chr_height_set(app, ((int) wkposx));
				}
			}
			// The loop runs once and clears only tama_flg[0].
			for (wkposx = 0; wkposx < 1; wkposx++)
			{
				app.tama_flg[wkposx] = 0;
			}
		}
		if (num == 0)
		{
			if (app.scr_hensu[3701] == 0)
			{
				app.ply_efe_num = app.ply_efe_cnt = -1;
				app.gchr_flg[num] &= ~0x80000;
			}
			if (app.old_ply_act_num != -1)
			{
				app.scr_hensu[3700] |= 8;
				app.ply_act_num = app.old_ply_act_num;
				app.old_ply_act_num = -1;
			}
			// With bit 4 or 8 set, ply_act_num is placed at chipx with its last row 8 below num's
			// y (y + 8 - (size_y - 1)), facing 3 unless it is character 1; otherwise bits 0x400, 8
			// and 4 are cleared.
			if ((app.scr_hensu[3700] & 12) != 0)
			{
				if (app.ply_act_num > 0)
				{
					chipy = (short) (app.gchr_y[num] + 8 - (app.gchr_atr_size_y[app.ply_act_num] - 1));
					app.gchr_x[app.ply_act_num] = app.gchr_object_x[app.ply_act_num] = chipx;
					app.gchr_y[app.ply_act_num] = app.gchr_object_y[app.ply_act_num] = chipy;
					if (app.ply_act_num != 1)
					{
						muki = 3;
					}
					app.gchr_muki[app.ply_act_num] = app.gchr_move_muki[app.ply_act_num] = (sbyte) muki;
					if (app.ply_act_num < 2)
					{
						app.ply_fmov_x[app.ply_act_num] = app.gchr_x[app.ply_act_num] * 65536;
						app.ply_fmov_y[app.ply_act_num] = app.gchr_y[app.ply_act_num] * 65536;
						app.ply_fmov_muki[app.ply_act_num] = app.gchr_muki[app.ply_act_num];
					}
				}
				else
				{
					if (app.old_ply_act_num == -1)
					{
						app.scr_hensu[3700] &= ~0x040c;
					}
					else
					{
						app.scr_hensu[3700] |= 8;
						app.ply_act_num = app.old_ply_act_num;
						app.old_ply_act_num = -1;
					}
				}
			}
		}
		if (app.draw_fall_line != 0)
		{
			app.draw_fall_line = 0;
			app.draw_chr_zoom = 100;
			app.chr_eve_num = app.chr_eve_num_sub = app.chr_eve_fal_siz = -1;
			if (num < 2)
			{
				app.draw_fall_line_fall[num] = 0;
				app.draw_chr_zoom_fall[num] = 100;
			}
		}
		app.now_chr_worp_flg = 1;
		if (num == app.plyIdx)
		{
			map_top_obj_chk(app);
		}
	}

	/// <summary>
	/// Scans from eveChrCnt - 1 down, skipping num and type 14, for a live, in-view character
	/// without KEY_DIR_18 whose sub_dis_get_light distance is under num's width minus 16. For the
	/// controlled character, gchr_rinsetu_idx is returned as soon as the scan reaches it; with no
	/// hit the loop ends at -1.
	/// </summary>
	private int chr_touch_chk(GameLib app, int num, short x, short y)
	{
		int ret;
		int dis;

		for (ret = app.eveChrCnt - 1; ret >= 0; ret--)
		{
			if (num == app.plyIdx && gchr_rinsetu_idx == ret)
			{
				return ret;
			}
			if (ret == num || app.gchr_char_type[ret] == 14)
			{
				continue;
			}
			if (chk_scr_area(app, ret, app.gchr_x[ret], app.gchr_y[ret], 0, 0) &&
			    gchr_chk_life(app, ret) &&
			    (app.gchr_flg[ret] & KEY_DIR_18) == 0)
			{
				dis = sub_dis_get_light(app, x, y, app.gchr_x[ret], app.gchr_y[ret]);
				if (dis < app.gchr_atr_size_x[num] - 16)
				{
					break;
				}
			}
		}
		return ret;
	}

	/// <summary>
	/// If move_chr_chk finds an entry, its index jumps to the end, the loop flag and move_lop_chr
	/// clear, and object and fixed-point positions are synced to gchr_x/y.
	/// </summary>
	private void move_lop_end_set(GameLib app, int num)
	{
		int work0;
		work0 = move_chr_chk(app, num);
		if (work0 >= 0)
		{
			app.move_pos_idx[work0] = app.move_pos_cnt[work0];
			app.gchr_object_x[num] = app.gchr_x[num];
			app.gchr_object_y[num] = app.gchr_y[num];
			app.move_lop_flg[work0] = 0;
			app.move_lop_chr = -1;
			if (num < 2)
			{
				app.ply_fmov_x[num] = app.gchr_x[num] * 65536;
				app.ply_fmov_y[num] = app.gchr_y[num] * 65536;
			}
		}
		return;
	}

	private bool gctrl_Scr_event_go_chk(GameLib app, short ev_num)
	{
		return gctrl_Scr_event_go_chk_sub(app, ev_num, 0);
	}

	/// <summary>
	/// scr_move_flg becomes 4 on every call. An event starts only with no 0x20000000 flag,
	/// scr_flg[36] clear, scr_hensu[3] zero and type other than 1. Code 22 also needs
	/// eve_msg_go_chk, and code 4 clears makParCnt unless set_par_flg is set. mode 0 commits the
	/// script state; other modes only report.
	/// </summary>
	private bool gctrl_Scr_event_go_chk_sub(GameLib app, short ev_num, sbyte mode)
	{
		bool ret = false;
		app.scr_move_flg = 4;
		if ((app.gchr_flg[ev_num] & 0x20000000) == 0 &&
		    app.scr_flg[36] == 0 &&
		    app.scr_hensu[3] == 0 &&
		    app.gchr_char_type[ev_num] != 1)
		{
			app.scr_hensu[2] = app.scr_hensu[15];
			app.scr_hensu[10] = ev_num;
			app.scr_hensu[3714 + app.plyIdx] = app.gchr_object_x[app.plyIdx];
			app.scr_hensu[3716 + app.plyIdx] = app.gchr_object_y[app.plyIdx];
			int wk0 = scr_action_chk_sub(
				app,
				app.scr_label[(int) app.scr_hensu[15]],
				tbl_make_base[1],
				tbl_make_makFlg[1],
				mode);
			if (wk0 >= 0)
			{
				// The byte after the offset from scr_action_chk_sub is the action code; 0 means no
				// event.
				int wk1 = get_byte_code(app, wk0 + 1);
				if (wk1 != 0)
				{
					int wk02 = 1;
					if (wk1 == 22 && !eve_msg_go_chk(app))
					{
						wk02 = 0;
					}
					if (wk02 == 1)
					{
						if (wk1 == 4 && app.set_par_flg == 0)
						{
							app.makParCnt = 0;
						}
						if (mode == 0)
						{
							app.movKey = 0;
							app.eve_chr_num = ev_num;
							app.scr_hensu[3] = (short)wk1;
							app.scr_hensu[0] = 2;
							app.scr_flg[36] = 1;
							app.scr_hensu[3704] = ((short) app.plyIdx);
							scr_eve_move_suikomi_init(app);
							app.scr_msg_next_cnt = 0;
						}
						ret = true;
					}
				}
			}
		}
		return ret;
	}

	private void ply_getItem_chk(GameLib app, int num, int x, int y, int item)
	{
		// The item point is offset by 12 on each axis before an inclusive box test; an item at 100
		// tests 112, inside a player at x 100 with width 16.
		x += 12;
		y += 12;
		if (x >= app.gchr_x[app.plyIdx] &&
		    x <= app.gchr_x[app.plyIdx] + app.gchr_atr_size_x[app.plyIdx] &&
		    y >= app.gchr_y[app.plyIdx] &&
		    y <= app.gchr_y[app.plyIdx] + app.gchr_atr_size_y[app.plyIdx])
		{
			if ((item & 0x4000) != 0)	// $4000 / 16384
			{
				// The low 12 bits index bos_war_item_stat_tbl; other items look up item_dat_tbl,
				// where KEY_DIR_2 only clears selUse.
				item &= 0xfff;
				bos_war_item_get(app, item);
				snd_req_sub(app, 12, 1);
			}
			else
			{
				int work0 = item_dat_tbl[item][0];
				if ((work0 & KEY_DIR_2) != 0)
				{
					app.selUse = 0;
				}
				else
				{
					item_chk(app, item, 1);
					app.scr_hensu[3] = 59;
					app.scr_hensu[0] = 1;
				}
				snd_req_sub(app, 12, 1);
			}
			app.itemDspCnt[num] = 0;
		}
		return;
	}

	private void bos_war_item_init(GameLib app)
	{
		app.bosWarItemGetNum = -1;
		app.bosWarItemGetTim = 0;
		app.bosWarItemGetTimMax = 0;
		return;
	}

	private void bos_war_item_get(GameLib app, int item)
	{
		// Column 9 above zero starts a new countdown, replacing any running item; otherwise the
		// active item is cleared.
		int work0 = bos_war_item_stat_tbl[item][9];
		if (work0 > 0)
		{
			app.bosWarItemGetNum = (short) item;
			app.bosWarItemGetTim = app.bosWarItemGetTimMax = (short) work0;
		}
		else
		{
			bos_war_item_init(app);
		}
		// A positive column 7 raises gchr_hp by that percent of the maximum in scr_hensu[3720 +
		// index], capped there, and copies it to 3718 + index. Example: max 200, column 25, hp 180
		// gives 50, capped to 20.
		work0 = bos_war_item_stat_tbl[item][7];
		if (work0 != 0)
		{
			if (work0 > 0)
			{
				int wk2, wk3, wk4, wk5;
				int abc = 0;
				int def = work0;
				wk3 = app.plyIdx;
				wk4 = app.scr_hensu[269 + wk3];
				if (wk4 >= 0 && wk4 < 2)
				{
					wk2 = work0 = app.scr_hensu[3720 + wk4];
					if (app.gchr_hp[wk3] < wk2)
					{
						work0 = (work0 * def / 100);
						wk5 = app.gchr_hp[wk3];
						if (wk5 + work0 > wk2)
						{
							work0 = wk2 - wk5;
						}
						wk5 += work0;
						app.gchr_hp[wk3] = (short) wk5;
						app.scr_hensu[3718 + wk4] = app.gchr_hp[wk3];
						abc = 1;
					}
				}
				if (abc != 0)
				{
					snd_req_sub(app, 23, 1);
				}
			}
		}
		// Column 8 does the same for scr_hensu[3722 + index] against 3724 + index; a negative
		// value drains that percent, floored at 0. Example: max 40, column -50, counter 15 ends at
		// 0.
		work0 = bos_war_item_stat_tbl[item][8];
		if (work0 != 0)
		{
			if (work0 > 0)
			{
				int wk0, wk1, wk2, wk3;
				int cba = 0;
				int fed = work0;
				wk1 = app.plyIdx;
				wk2 = app.scr_hensu[269 + wk1];
				if (wk2 >= 0 && wk2 < 2)
				{
					wk0 = work0 = app.scr_hensu[3724 + wk2];
					if (app.scr_hensu[3722 + wk2] < wk0)
					{
						work0 = (work0 * fed / 100);
						wk3 = app.scr_hensu[3722 + wk2];
						if (wk3 + work0 > wk0)
						{
							work0 = wk0 - wk3;
						}
						wk3 += work0;
						app.scr_hensu[3722 + wk2] = (short) wk3;
						cba = 1;
					}
				}
				if (cba != 0)
				{
					snd_req_sub(app, 23, 1);
				}
			}
			else
			{
				int wk1, wk2, wk3;
				int cba = 0;
				int fed = work0 * -1;
				wk1 = app.plyIdx;
				wk2 = app.scr_hensu[269 + wk1];
				if (wk2 >= 0 && wk2 < 2 && app.scr_hensu[3722 + wk2] > 0)
				{
					work0 = app.scr_hensu[3724 + wk2];
					work0 = (work0 * fed / 100);
					wk3 = app.scr_hensu[3722 + wk2];
					wk3 -= work0;
					if (wk3 < 0)
					{
						wk3 = 0;
					}
					app.scr_hensu[3722 + wk2] = (short) wk3;
					cba = 1;
				}
				if (cba != 0)
				{
					snd_req_sub(app, 23, 1);
				}
			}
		}
		return;
	}

	/// <summary>
	/// Shared gate for countdown and drawing, paused under the same message and lock conditions as
	/// boots_chk.
	/// </summary>
	private int bos_war_item_ctrl_now(GameLib app)
	{
		int ret = 0;
		if (app.bosWarItemGetTim > 0 && app.scr_msg_wait != 3 && app.scr_msg_wait != 9 && !Scr_lock_chk(app))
		{
			ret = 1;
		}
		return ret;
	}

	private void bos_war_item_ctrl(GameLib app)
	{
		if (bos_war_item_ctrl_now(app) != 0)
		{
			app.bosWarItemGetTim--;
			if (app.bosWarItemGetTim <= 0)
			{
				bos_war_item_init(app);
			}
		}
		return;
	}

	private void bos_war_item_ckpt_draw(GameLib app)
	{
		if (bos_war_item_ctrl_now(app) != 0)
		{
			int wk0, wk1, wk2, wk3, wk4, wk5, wk6, wk7, wk8, wk9, wk10, wk11, wk12, wk13, wk14;
			int size = 75;
			// size 75 gives an icon drawn 150 square, offset 31 left and 19 up.
			wk13 = (72 * size / 36);
			wk14 = (72 * size / 36);
			int iconX = (36 * size / 100) + 4;
			int iconY = (36 * size / 100) - 8;
			wk5 = USER_KEY_BUTTON_MAX;
			wk6 = 4;
			wk0 = (screen_width - wk5 + iconX) / 2;
			wk1 = screen_height - 24;
			// Roughly tim * wk5 / max, forced to 1 while time remains; 150 of 300 frames on a 120
			// bar fills 60.
			wk7 = app.bosWarItemGetTim * SYS_KEY_BUTTON_ON / (app.bosWarItemGetTimMax * SYS_KEY_BUTTON_ON / wk5);
			if (app.bosWarItemGetTim > 0 && wk7 == 0)
			{
				wk7 = 1;
			}
			__setColor(app, 0xffffff);
			// White frame 2 around the bar, cyan for the filled part, black for the rest.
			_fillRect(wk0 - 2, wk1 - 2, wk5 + 4, wk6 + 4);
			__setColor(app, 0x00ffff);
			_fillRect(wk0, wk1, wk7, wk6);
			__setColor(app, 0x000000);
			_fillRect(wk0 + wk7, wk1, wk5 - wk7, wk6);

			wk8 = app.bosWarItemGetNum;
			wk9 = 2;
			wk10 = 7;
			wk11 = bos_war_item_stat_tbl[wk8][10];
			// Icons sit in a grid 7 cells wide of 36 by 36; index 10 reads cell (108, 36).
			wk3 = wk11 % wk10 * 36;
			wk4 = wk11 / wk10 * 36;
			wk2 = wk0 - iconX;
			wk12 = wk1 - iconY + wk6;
			SprReq(
				shared_data.sys_tex_font[wk9],
				wk2,
				wk12,
				wk3,
				wk4,
				36,
				36,
				0,
				0,
				wk13,
				wk14,
				0,
				-1,
				0);

			__setColor(app, 0xffffff);
			wk11 = bos_war_item_stat_tbl[wk8][12];
			if (wk11 >= 0)
			{
				wk2 = wk0;
				wk12 = wk1 - 32;
				_drawString(bos_war_item_name_tbl[wk11], wk2, wk12);
			}
		}
		return;
	}

	/// <summary>
	/// Returns the chk_item_work column for the active item, or 0 when none is active (-1) or its
	/// index is 5 or more.
	/// </summary>
	private int bos_war_item_spc_chk(GameLib app, int chk_item_work)
	{
		int ret;
		int item_num = 0;

		ret = app.bosWarItemGetNum;
		if (ret >= 0 && ret < 5)
		{
			item_num = bos_war_item_stat_tbl[ret][chk_item_work];
		}
		return item_num;
	}
}
