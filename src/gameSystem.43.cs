/*
 * Moves a character along a scripted path, one call at a time. ply_act_init picks the motion kind
 * from `act`, stores it in app.ply_act_flg, and writes targets into ply_act_mov_pos and
 * ply_act_mov_sub. ply_act_go is then called repeatedly to advance that kind; on arrival it runs
 * landing, event and talk checks. ply_act_end clears speeds, the kind and the bits of
 * app.scr_hensu[3700] that coordinate both methods. ply_act_time_out is reset by init and counted
 * by go, so every moving kind is forced to finish after 41 calls.
 */
using UnityEngine;

public partial class gameSystem
{
	/// <summary>
	/// Rows are chosen by tblIdx (0 to 3, from ply_act_ach_max 4 to 7) and columns by
	/// ply_act_ach_cnt; each entry is the y step for one call of kind 7. Because the count is used
	/// before it is incremented and the arc stops only when it exceeds the max, a row needs at
	/// least ply_act_ach_max + 1 entries.
	/// </summary>
	private int[][] ply_act_ach_tbl;
	/// <summary>
	/// Prepares kind `act` for character `num`; several paths return early, and act 8 writes saved
	/// state without changing ply_act_flg.
	/// </summary>
	private void ply_act_init(gameSystem.GameLib app, int num, int act)
	{
		if (act == 11)
		{
			return;
		}
		// The wait grows by 4 for every act except 11, even when a guard below then returns.
		this.shared_data.syswindow_key_on_wait += 4;
		int srcX;
		int srcY;
		int dist;
		int muki;
		int speed;
		short deg;
		int pos;
		// Characters 0 and 1 each own a pair of slots (pos 2 or 4) in the position arrays; every
		// other index shares slots 0 and 1.
		if (num < 2)
		{
			if (act == 10 && num == app.ply_sub_num && (app.scr_hensu[3700] & 4) != 0)
			{
				return;
			}
			pos = (num + 1) * 2;
			// The controlled character cannot start an action with zero hp.
			if (num == app.plyIdx && app.gchr_hp[num] == 0)
			{
				return;
			}
		}
		else
		{
			pos = 0;
		}
		// ply_act_go compares this counter against 40 to force completion.
		app.ply_act_time_out = 0;
		// Act 4 only sets a target y (the player's object y minus a quarter of num's height);
		// ply_act_go drops num 10 per call until it is reached, then re-enters here as act 2 or 3.
		// Bit 64 set here is cleared by ply_act_end.
		if (act == 4)
		{
			app.ply_act_flg = act;
			app.ply_act_num = num;
			app.gchr_flg[num] |= 64;
			app.ply_act_mov_pos[pos + 1] = (short)((int)app.gchr_object_y[app.plyIdx] - app.gchr_atr_size_y[num] / 4);
		}
		else
		{
			if (act == 2 || act == 3)
			{
				// Bits 4 and 8 (mask 12) are set by acts 2 and 3; a second one is refused while
				// either is active.
				if ((app.scr_hensu[3700] & 12) != 0)
				{
					return;
				}
				app.ply_act_flg = act;
				app.ply_act_num = num;
				if (act == 2)
				{
					app.scr_hensu[3700] |= 4;
				}
				else
				{
					app.scr_hensu[3700] |= 8;
				}
				// The path runs from num's bottom-centre to the player's centre x and object y +
				// 8; e.g. size 16x32 at (100,50) gives the source (108,81).
				srcX = (int)app.gchr_object_x[num] + app.gchr_atr_size_x[num] / 2;
				srcY = (int)app.gchr_object_y[num] + (app.gchr_atr_size_y[num] - 1);
				app.ply_act_mov_pos[pos] = (short)((int)app.gchr_object_x[app.plyIdx] + app.gchr_atr_size_x[app.plyIdx] / 2);
				app.ply_act_mov_pos[pos + 1] = (short)((int)app.gchr_object_y[app.plyIdx] + 8);
				deg = this.sub_deg_get(app, srcX, srcY, (int)app.ply_act_mov_pos[pos], (int)app.ply_act_mov_pos[pos + 1]);
				speed = 10;
				// Speed is stored ×32 here; ply_act_go divides gchr_spd by 32 when it moves.
				this.chr_spd_set(app, num, (short)deg, speed * 32);
				app.ply_fmov_muki[app.plyIdx] = app.gchr_muki[app.plyIdx];
				app.ply_fmov_muki[app.ply_sub_num] = app.gchr_muki[app.ply_sub_num];
			}
			else
			{
				// The wait is raised to at least 22. An odd facing of the player selects vertical
				// kind 6; an even facing selects arc kind 7.
				if (act == 5 || act == 10)
				{
					if ((int)this.shared_data.syswindow_key_on_wait < 22)
					{
						this.shared_data.syswindow_key_on_wait = 22;
					}
					this.snd_req_sub(app, 27, 1);
					muki = (int)app.gchr_muki[app.plyIdx];
					app.throw_ofs = 0;
					if ((muki & 1) == 1)
					{
						app.ply_act_flg = 6;
						if (muki == 1)
						{
							if (act == 10)
							{
								// Here 64 / cel_move_cnt is evaluated before the ×2. With
								// cel_move_cnt 4 that is 16 × 2 = 32, so the apex is 96 above the
								// player's y.
								app.ply_act_mov_sub[pos + 1] = (short)((int)app.gchr_y[app.plyIdx] - 64 - 64 / (int)gameSystem.cel_move_cnt * 2);
								app.ply_act_mov_sub[pos] = app.gchr_x[app.plyIdx];
								app.gchr_spd_y[num] = -10;
							}
							else
							{
								if (num == app.ply_sub_num)
								{
									// For the sub character, the apex is high only if its stored
									// target is more than 8 away from the player on either axis;
									// otherwise it makes a short hop at half the speed.
									int dx = (int)app.ply_act_mov_pos[(num + 1) * 2] - (int)app.gchr_x[app.plyIdx];
									int dy = (int)app.ply_act_mov_pos[(num + 1) * 2 + 1] - (int)app.gchr_y[app.plyIdx];
									if (dx < 0)
									{
										dx *= -1;
									}
									if (dy < 0)
									{
										dy *= -1;
									}
									if (dx > 8 || dy > 8)
									{
										app.ply_act_mov_sub[pos + 1] = (short)((int)app.gchr_y[app.plyIdx] - 128 - 64 / (int)gameSystem.cel_move_cnt);
										app.ply_act_mov_sub[pos] = app.gchr_x[app.plyIdx];
										app.gchr_spd_y[num] = -10;
									}
									else
									{
										app.ply_act_mov_sub[pos] = app.gchr_x[app.plyIdx];
										app.ply_act_mov_sub[pos + 1] = (short)((int)app.gchr_y[app.plyIdx] - 64 / (int)gameSystem.cel_move_cnt);
										app.gchr_spd_y[num] = -5;
									}
								}
								else
								{
									app.ply_act_mov_sub[pos + 1] = (short)((int)app.gchr_y[app.plyIdx] - 128 - 64 / (int)gameSystem.cel_move_cnt);
									app.ply_act_mov_sub[pos] = app.gchr_x[app.plyIdx];
									app.gchr_spd_y[num] = -10;
								}
							}
						}
						else
						{
							// Facing 3 always gives the short hop, 64 / cel_move_cnt above the
							// player.
							if (muki == 3)
							{
								app.ply_act_mov_sub[pos] = app.gchr_x[app.plyIdx];
								app.ply_act_mov_sub[pos + 1] = (short)((int)app.gchr_y[app.plyIdx] - 64 / (int)gameSystem.cel_move_cnt);
								app.gchr_spd_y[num] = -5;
							}
						}
					}
					else
					{
						// throw_ofs starts as the vertical gap between the player and num, and
						// shrinks in ply_act_go.
						app.throw_ofs = (int)(app.gchr_y[app.plyIdx] - app.gchr_y[num]);
						app.ply_act_flg = 7;
						app.ply_act_ach_cnt = 0;
						// The step count grows with horizontal distance in 64-unit cells: e.g.
						// dist 200 → 200 / 64 = 3 → 6 steps; fewer than 3 cells → 5; 4 or more →
						// 7; the player itself always uses 4.
						if (num == app.plyIdx)
						{
							app.ply_act_ach_max = 4;
						}
						else
						{
							dist = (int)(app.gchr_x[num] - app.ply_act_mov_pos[pos]);
							if (dist < 0)
							{
								dist *= -1;
							}
							dist /= 64;
							app.ply_act_ach_max = 5;
							if (dist >= 4)
							{
								app.ply_act_ach_max = 7;
							}
							else
							{
								if (dist >= 3)
								{
									app.ply_act_ach_max = 6;
								}
							}
						}
						// The x speed is an integer share of the gap: target x 300, player object
						// x 100 and 5 steps give 40 per call. The arc's end snaps to the exact
						// target, so the remainder is never lost.
						app.gchr_spd_x[num] = (short)((int)(app.ply_act_mov_pos[pos] - app.gchr_object_x[app.plyIdx]) / app.ply_act_ach_max);
					}
				}
				else
				{
					if (act == 9)
					{
						app.ply_act_flg = act;
					}
					else
					{
						// Records map and position state instead of starting a motion. The map
						// value is ((scr_hensu[299] & 63) << 2) | scr_hensu[300]; e.g. 5 and 1
						// give 21. HP is stored only when k is 0 or 1.
						if (act == 8)
						{
							int k = (int)app.scr_hensu[269 + app.ply_sub_num];
							app.scr_hensu[3700] |= 2;
							app.scr_hensu[3730 + app.plyIdx] = (short)(((int)(app.scr_hensu[299] & 63) << 2) | (int)app.scr_hensu[300]);
							app.scr_hensu[3730 + app.ply_sub_num] = app.scr_hensu[3730 + app.plyIdx];
							if (k >= 0 && k < 2)
							{
								app.scr_hensu[3718 + k] = app.gchr_hp[app.ply_sub_num];
							}
							app.scr_hensu[3714 + app.ply_sub_num] = app.gchr_object_x[app.ply_sub_num];
							app.scr_hensu[3716 + app.ply_sub_num] = app.gchr_object_y[app.ply_sub_num];
						}
						else
						{
							if (act >= 11 && act <= 13)
							{
								// Repeating the same kind for the same character does nothing, so
								// the target and speed are not reset mid-motion.
								if (num != app.ply_act_num || app.ply_act_flg != act)
								{
									this.shared_data.sys_key_req_wait = 15;
									// A second character joining an active kind 11 sets bit 4096
									// instead of playing sound 23.
									if (num < 2 && app.ply_act_flg == 11)
									{
										if (num != app.ply_act_num)
										{
											app.scr_hensu[3700] |= 4096;
										}
									}
									else
									{
										this.snd_req_sub(app, 23, 1);
									}
									app.ply_act_mov_pos[pos] = app.chr_eve_pos_x;
									app.ply_act_mov_pos[pos + 1] = app.chr_eve_pos_y;
									// That joining character takes its own fall position, which
									// also replaces chr_eve_pos.
									if (num < 2 && app.ply_act_flg == 11 && num != app.ply_act_num)
									{
										app.chr_eve_pos_x = (app.ply_act_mov_pos[pos] = app.chr_eve_pos_fall_x[num]);
										app.chr_eve_pos_y = (app.ply_act_mov_pos[pos + 1] = app.chr_eve_pos_fall_y[num]);
									}
									app.ply_act_flg = act;
									deg = this.sub_deg_get(app, (int)app.gchr_x[num], (int)app.gchr_y[num], (int)app.chr_eve_pos_x, (int)app.chr_eve_pos_y);
									this.chr_spd_set(app, num, (short)deg, 64 / (int)gameSystem.cel_move_cnt * 32);
									// inhala_dis starts at 100 and then tracks the last distance.
									// A first distance of 100 or more therefore ends the approach
									// on the first call, and afterwards it ends as soon as the
									// distance stops shrinking.
									app.draw_chr_zoom = 100;
									app.draw_chr_zoom_fall[0] = (app.draw_chr_zoom_fall[1] = 100);
									app.draw_fall_line = 0;
									app.draw_fall_line_fall[0] = (app.draw_fall_line_fall[1] = 0);
									app.chr_eve_fal_siz = -1;
									app.inhala_dis = 100;
									// With bit 4096, only a non-player character takes over
									// ply_act_num. Otherwise the previous ply_act_num is kept in
									// old_ply_act_num while bit 8 is set, so kind 11–13 can move
									// it along at the end.
									if ((app.scr_hensu[3700] & 4096) != 0)
									{
										if (num != app.plyIdx)
										{
											app.ply_act_num = num;
										}
										else
										{
											app.scr_hensu[3700] |= 32;
										}
									}
									else
									{
										if ((app.scr_hensu[3700] & 8) != 0)
										{
											app.old_ply_act_num = (int)app.ply_act_num;
										}
										else
										{
											app.old_ply_act_num = -1;
										}
										app.ply_act_num = num;
										app.scr_hensu[3700] |= 32;
									}
								}
							}
						}
					}
				}
			}
		}
	}
	/// <summary>
	/// Advances the current kind by one step. It returns 1 when refused (zero hp, bit 16 for num
	/// &gt; 2, bit 4096 for a non-player, or the sub while bit 4 is set) and 0 while moving. After
	/// a landing it returns 0, 1 or 2, where 2 means an event script started.
	/// </summary>
	private int ply_act_go(gameSystem.GameLib app, int num)
	{
		int chrIdx;
		int cx;
		int cy;
		int step;
		int dis;
		int tblIdx;
		int hitIdx;
		int talkHit;
		int flags;
		int actKind;
		int result = 0;
		int pos;
		if (num < 2)
		{
			pos = (num + 1) * 2;
			if (num == app.plyIdx && app.gchr_hp[num] == 0)
			{
				return 1;
			}
		}
		else
		{
			pos = 0;
		}
		actKind = 0;
		app.ply_act_time_out++;
		if (num > 2 && (app.scr_hensu[3700] & 16) != 0)
		{
			return 1;
		}
		if ((app.scr_hensu[3700] & 4096) != 0 && num != app.plyIdx)
		{
			return 1;
		}
		// Kind 4 falls until the target y, then switches to 2 (num 1) or 3 and runs ply_act_init
		// again to aim at the player.
		if (app.ply_act_flg == 4)
		{
			if ((int)app.gchr_y[num] >= (int)app.ply_act_mov_pos[pos + 1])
			{
				if (num == 1)
				{
					app.ply_act_flg = 2;
				}
				else
				{
					app.ply_act_flg = 3;
				}
				this.ply_act_init(app, num, (int)app.ply_act_flg);
			}
			else
			{
				step = 10;
				app.gchr_y[num] = (app.gchr_object_y[num] += (short)step);
			}
		}
		else
		{
			// Arrival means num's bottom-centre is within ±8 of the target on both axes. Each axis
			// moves only while it is outside that band.
			if (app.ply_act_flg == 2 || app.ply_act_flg == 3)
			{
				cx = (int)app.gchr_x[num] + app.gchr_atr_size_x[num] / 2;
				cy = (int)app.gchr_y[num] + (app.gchr_atr_size_y[num] - 1);
				if (cx >= (int)app.ply_act_mov_pos[pos] - 8 && cx <= (int)app.ply_act_mov_pos[pos] + 8 && cy >= (int)app.ply_act_mov_pos[pos + 1] - 8 && cy <= (int)app.ply_act_mov_pos[pos + 1] + 8)
				{
					app.gchr_x[num] = (app.gchr_object_x[num] = (short)((int)app.ply_act_mov_pos[pos] - app.gchr_atr_size_x[num] / 2));
					app.gchr_y[num] = (app.gchr_object_y[num] = (short)((int)app.ply_act_mov_pos[pos + 1] - (app.gchr_atr_size_y[num] - 1)));
					if (num < 2)
					{
						// ply_fmov_x/y hold positions ×65536; they are rewritten after every
						// direct position change so that they stay in step.
						app.ply_fmov_x[num] = (int)app.gchr_x[num] * 65536;
						app.ply_fmov_y[num] = (int)app.gchr_y[num] * 65536;
					}
					app.gchr_spd_x[num] = (app.gchr_spd_y[num] = 0);
					app.ply_act_flg = -1;
				}
				else
				{
					if (cx < (int)app.ply_act_mov_pos[pos] - 8 || cx > (int)app.ply_act_mov_pos[pos] + 8)
					{
						app.gchr_x[num] = (app.gchr_object_x[num] += (short)((int)app.gchr_spd_x[num] / 32));
						// When speed / 32 rounds to 0 the axis would never close, so gchr_x is set
						// to the target instead.
						if ((int)app.gchr_spd_x[num] / 32 == 0)
						{
							app.gchr_x[num] = (short)((int)app.ply_act_mov_pos[pos] - app.gchr_atr_size_x[num] / 2);
						}
						if (num < 2)
						{
							app.ply_fmov_x[num] = (int)app.gchr_x[num] * 65536;
						}
					}
					if (cy < (int)app.ply_act_mov_pos[pos + 1] - 8 || cy > (int)app.ply_act_mov_pos[pos + 1] + 8)
					{
						app.gchr_y[num] = (app.gchr_object_y[num] += (short)((int)app.gchr_spd_y[num] / 32));
						if ((int)app.gchr_spd_y[num] / 32 == 0)
						{
							app.gchr_y[num] = (short)((int)app.ply_act_mov_pos[pos + 1] - (app.gchr_atr_size_y[num] - 1));
						}
						if (num < 2)
						{
							app.ply_fmov_y[num] = (int)app.gchr_y[num] * 65536;
						}
					}
				}
			}
			else
			{
				if (app.ply_act_flg == 6)
				{
					if (num == app.ply_sub_num && (app.scr_hensu[3700] & 4) != 0)
					{
						return 1;
					}
					// throw_ofs loses |speed| per call and floors at 0; e.g. 20 with speed -10
					// gives 10, then 0.
					if (app.throw_ofs > 0)
					{
						if ((int)app.gchr_spd_y[num] > 0)
						{
							app.throw_ofs -= (int)app.gchr_spd_y[num];
						}
						else
						{
							app.throw_ofs += (int)app.gchr_spd_y[num];
						}
					}
					if (app.throw_ofs < 0)
					{
						app.throw_ofs = 0;
					}
					app.gchr_y[num] = (app.gchr_object_y[num] += (short)app.gchr_spd_y[num]);
					// A nonzero ply_act_mov_sub[pos + 1] marks the rising phase; x closes on the
					// target by at most 16 per call.
					if (app.ply_act_mov_sub[pos + 1] != 0)
					{
						int p = (int)app.ply_act_mov_pos[pos] - (int)app.gchr_x[num];
						if (p < 0)
						{
							p *= -1;
							if (p > 16)
							{
								p = 16;
							}
							app.gchr_x[num] -= (short)p;
							app.gchr_object_x[num] = app.gchr_x[num];
							if (num < 2)
							{
								app.ply_fmov_x[num] = (int)app.gchr_x[num] * 65536;
							}
						}
						else
						{
							if (p > 0)
							{
								if (p > 16)
								{
									p = 16;
								}
								app.gchr_x[num] += (short)p;
								app.gchr_object_x[num] = app.gchr_x[num];
								if (num < 2)
								{
									app.ply_fmov_x[num] = (int)app.gchr_x[num] * 65536;
								}
							}
						}
						// At the apex the value is cleared, which switches to the falling phase,
						// and speed reverses. Facing 1 halves it (-10 → 5); other odd facings
						// double it (-5 → 10).
						if (app.ply_act_time_out > 40 || (int)app.gchr_y[num] <= (int)app.ply_act_mov_sub[pos + 1])
						{
							app.ply_act_time_out = 0;
							app.gchr_y[num] = (app.gchr_object_y[num] = app.ply_act_mov_sub[pos + 1]);
							app.ply_act_mov_sub[pos + 1] = 0;
							if (app.gchr_muki[app.plyIdx] == 1)
							{
								app.gchr_spd_y[num] = (short)((int)app.gchr_spd_y[num] * -1 / 2);
							}
							else
							{
								app.gchr_spd_y[num] = (short)((int)app.gchr_spd_y[num] * -1 * 2);
							}
						}
					}
					else
					{
						int q = (int)app.ply_act_mov_pos[pos] - (int)app.gchr_x[num];
						if (q < 0)
						{
							q *= -1;
							if (q > 16)
							{
								q = 16;
							}
							app.gchr_x[num] -= (short)q;
							app.gchr_object_x[num] = app.gchr_x[num];
							if (num < 2)
							{
								app.ply_fmov_x[num] = (int)app.gchr_x[num] * 65536;
							}
						}
						else
						{
							if (q > 0)
							{
								if (q > 16)
								{
									q = 16;
								}
								app.gchr_x[num] += (short)q;
								app.gchr_object_x[num] = app.gchr_x[num];
								if (num < 2)
								{
									app.ply_fmov_x[num] = (int)app.gchr_x[num] * 65536;
								}
							}
						}
						// The falling phase ends on reaching the target y.
						if (app.ply_act_time_out > 40 || (int)app.gchr_y[num] >= (int)app.ply_act_mov_pos[pos + 1])
						{
							app.ply_act_time_out = 0;
							// The flags are copied before ply_act_end, because that call clears
							// bits 16 and 32 (or 4, 8 and 1024) that are tested below.
							flags = (int)app.scr_hensu[3700];
							app.gchr_x[num] = (app.gchr_object_x[num] = app.ply_act_mov_pos[pos]);
							app.gchr_y[num] = (app.gchr_object_y[num] = app.ply_act_mov_pos[pos + 1]);
							if (num < 2)
							{
								app.ply_fmov_x[num] = (int)app.gchr_x[num] * 65536;
								app.ply_fmov_y[num] = (int)app.gchr_y[num] * 65536;
							}
							result = 99;
							this.ply_act_end(app, num);
							// Type 0 without bit 16 sets bit 2, calls ply_main_chg and keeps 99
							// for the landing checks. With bit 16 it skips those checks and
							// reports bit 2 as 1 or 0.
							if (app.gchr_char_type[num] == 0)
							{
								if ((flags & 16) == 0)
								{
									app.scr_hensu[3700] |= 2;
									this.ply_main_chg(app);
								}
								else
								{
									result = 0;
									if ((flags & 2) != 0)
									{
										result = 1;
									}
								}
							}
							else
							{
								if (app.gchr_char_type[num] == 1 && (int)app.gchr_dmg[num] == -1)
								{
									app.gchr_dmg[num] = 0;
								}
							}
						}
					}
				}
				else
				{
					if (app.ply_act_flg == 7)
					{
						if (num == app.ply_sub_num && (app.scr_hensu[3700] & 4) != 0)
						{
							return 1;
						}
						if (app.throw_ofs > 0)
						{
							if ((int)app.gchr_spd_y[num] > 0)
							{
								app.throw_ofs -= (int)app.gchr_spd_y[num];
							}
							else
							{
								app.throw_ofs += (int)app.gchr_spd_y[num];
							}
						}
						if (app.throw_ofs < 0)
						{
							app.throw_ofs = 0;
						}
						tblIdx = 0;
						// ach_max 4, or any value not listed, uses row 0.
						switch (app.ply_act_ach_max)
						{
						case 5:
							tblIdx = 1;
							break;
						case 6:
							tblIdx = 2;
							break;
						case 7:
							tblIdx = 3;
							break;
						}
						app.gchr_x[num] = (app.gchr_object_x[num] += (short)app.gchr_spd_x[num]);
						app.gchr_y[num] = (app.gchr_object_y[num] += (short)this.ply_act_ach_tbl[tblIdx][(int)app.ply_act_ach_cnt]);
						if (num < 2)
						{
							app.ply_fmov_x[num] = (int)app.gchr_x[num] * 65536;
							app.ply_fmov_y[num] = (int)app.gchr_y[num] * 65536;
						}
						app.ply_act_ach_cnt += 1;
						// The arc runs ach_max + 1 steps and then snaps to the target, so table
						// and speed rounding cannot leave num off target.
						if (app.ply_act_time_out > 40 || (int)app.ply_act_ach_cnt > (int)app.ply_act_ach_max)
						{
							app.ply_act_time_out = 0;
							flags = (int)app.scr_hensu[3700];
							app.gchr_x[num] = (app.gchr_object_x[num] = app.ply_act_mov_pos[pos]);
							app.gchr_y[num] = (app.gchr_object_y[num] = app.ply_act_mov_pos[pos + 1]);
							if (num < 2)
							{
								app.ply_fmov_x[num] = (int)app.gchr_x[num] * 65536;
								app.ply_fmov_y[num] = (int)app.gchr_y[num] * 65536;
							}
							result = 99;
							this.ply_act_end(app, num);
							if (app.gchr_char_type[num] == 0)
							{
								if ((flags & 16) == 0)
								{
									app.scr_hensu[3700] |= 2;
									this.ply_main_chg(app);
								}
								else
								{
									result = 0;
									if ((flags & 2) != 0)
									{
										result = 1;
									}
								}
							}
							else
							{
								if (app.gchr_char_type[num] == 1 && (int)app.gchr_dmg[num] == -1)
								{
									app.gchr_dmg[num] = 0;
								}
							}
						}
					}
					else
					{
						if (app.ply_act_flg == 9)
						{
							// Kind 9 drops num by its own speed, or 5 when that is 0, to the
							// player's object y.
							step = (int)app.gchr_spd[num];
							if (step == 0)
							{
								step = 5;
							}
							app.gchr_y[num] = (app.gchr_object_y[num] += (short)step);
							if (app.ply_act_time_out > 40 || (int)app.gchr_y[num] >= (int)app.gchr_object_y[app.plyIdx])
							{
								app.ply_act_time_out = 0;
								app.gchr_y[num] = (app.gchr_object_y[num] = app.gchr_object_y[app.plyIdx]);
								result = 99;
								actKind = 9;
								// Types 0 and 1 finish with 0, so only other types reach the
								// landing checks. actKind 9 blocks the second chr_lift_save call
								// below.
								if (app.gchr_char_type[num] == 0)
								{
									result = 0;
								}
								else
								{
									if (app.gchr_char_type[num] == 1)
									{
										if ((int)app.gchr_dmg[num] == -1)
										{
											app.gchr_dmg[num] = 0;
										}
										result = 0;
									}
								}
								if (result != 0 && (app.scr_hensu[3700] & 8) != 0)
								{
									this.chr_lift_save(app, (int)app.scr_hensu[299], (int)app.scr_hensu[300], num, 0);
								}
								this.ply_act_end(app, num);
							}
						}
						else
						{
							if (app.ply_act_flg >= 11 && app.ply_act_flg <= 13)
							{
								// Only characters 0 and 1 reload the fall line from their own
								// slot; others keep the shared draw_fall_line.
								dis = this.sub_dis_get(app, (int)app.gchr_x[num], (int)app.gchr_y[num], (int)app.ply_act_mov_pos[pos], (int)app.ply_act_mov_pos[pos + 1]);
								if (num < 2)
								{
									app.draw_fall_line = app.draw_fall_line_fall[num];
								}
								// The step ends on timeout, within 16 units, when the distance
								// stops shrinking, or once a fall has begun.
								if (app.ply_act_time_out > 40 || dis <= 16 || dis >= app.inhala_dis || app.draw_fall_line != 0)
								{
									if (app.ply_act_num == num || (num < 2 && (app.scr_hensu[3700] & 4096) != 0))
									{
										int t = -1;
										// For character 0 with bit 4, or bit 8 plus a recorded
										// old_ply_act_num, partner t moves too. A type-1 partner
										// is dropped instead, and bit 4 alone uses index 1.
										if (num == 0 && ((app.scr_hensu[3700] & 4) != 0 || ((app.scr_hensu[3700] & 8) != 0 && app.old_ply_act_num != -1)))
										{
											if (app.old_ply_act_num != -1)
											{
												t = app.old_ply_act_num;
												if (app.gchr_char_type[t] == 1)
												{
													if ((int)app.gchr_dmg[t] == -1)
													{
														app.gchr_dmg[t] = 0;
													}
													t = (app.old_ply_act_num = -1);
												}
											}
											else
											{
												t = 1;
											}
											if (t != -1)
											{
												// The partner keeps its vertical offset: partner y
												// 40, num y 60 and target y 200 give 180.
												int u = (int)app.ply_act_mov_pos[pos];
												int v = (int)(app.gchr_y[t] - app.gchr_y[num]);
												v += (int)app.ply_act_mov_pos[pos + 1];
												app.gchr_x[t] = (app.gchr_object_x[t] = (short)u);
												app.gchr_y[t] = (app.gchr_object_y[t] = (short)v);
											}
										}
										app.ply_act_time_out = 0;
										app.gchr_x[num] = (app.gchr_object_x[num] = app.ply_act_mov_pos[pos]);
										app.gchr_y[num] = (app.gchr_object_y[num] = app.ply_act_mov_pos[pos + 1]);
										if (num < 2)
										{
											app.ply_fmov_x[num] = (int)app.gchr_x[num] * 65536;
											app.ply_fmov_y[num] = (int)app.gchr_y[num] * 65536;
										}
										// Each call snaps num back to the target and then lowers
										// it by chr_eve_fal_siz. Starting from -1, the offset goes
										// 0, 1, 2…; kind 13 skips this, leaving draw_fall_line as
										// loaded.
										if (app.ply_act_flg != 13)
										{
											app.chr_eve_num = num;
											app.draw_fall_line = (int)(app.gchr_y[num] + app.gchr_atr_size_y[num] + 2);
											app.chr_eve_fal_siz += 1;
											app.gchr_y[num] = (app.gchr_object_y[num] += (short)app.chr_eve_fal_siz);
											if (t != -1)
											{
												app.chr_eve_num_sub = t;
												app.gchr_y[t] = (app.gchr_object_y[t] += (short)app.chr_eve_fal_siz);
											}
											if (num < 2)
											{
												app.draw_fall_line_fall[num] = app.draw_fall_line;
											}
										}
										// The fall finishes when no fall line is set or when the
										// offset reaches 10, which is the 11th sinking call.
										if (app.draw_fall_line == 0 || app.chr_eve_fal_siz >= 10)
										{
											this.ply_act_end(app, num);
											if (num == app.plyIdx)
											{
												app.separate_flg = 1;
											}
											// With bits 2 and 128, both characters are sent to the
											// positions saved in slots 3732/3734, and scr_hensu[6]
											// is set to 6.
											if (num < 2 && (app.scr_hensu[3700] & 2) != 0 && (app.scr_hensu[3700] & 128) != 0)
											{
												app.worpPosX = (int)app.scr_hensu[3732 + app.plyIdx];
												app.worpPosY = (int)app.scr_hensu[3734 + app.plyIdx];
												app.scr_hensu[3714 + app.plyIdx] = (app.gchr_make_x[app.plyIdx] = (short)app.worpPosX);
												app.scr_hensu[3716 + app.plyIdx] = (app.gchr_make_y[app.plyIdx] = (short)app.worpPosY);
												app.scr_hensu[3714 + app.ply_sub_num] = (app.gchr_make_x[app.ply_sub_num] = app.scr_hensu[3732 + app.ply_sub_num]);
												app.scr_hensu[3716 + app.ply_sub_num] = (app.gchr_make_y[app.ply_sub_num] = app.scr_hensu[3734 + app.ply_sub_num]);
												this.worp_pos_para_set(app, app.plyIdx);
												app.worpPosX = (int)app.scr_hensu[3732 + app.plyIdx];
												app.worpPosY = (int)app.scr_hensu[3734 + app.plyIdx];
												app.worpMuki = app.gchr_muki[app.plyIdx];
												app.worpMap = app.scr_hensu[3730 + app.plyIdx];
												app.scr_hensu[6] = 6;
												app.local_map_jmp = -1;
											}
											else
											{
												if (num == app.plyIdx)
												{
													app.mapEV_clr_cansel = 2;
												}
												this.worp_pos_para_set(app, num);
											}
										}
									}
								}
								else
								{
									app.gchr_x[num] = (app.gchr_object_x[num] += (short)((int)app.gchr_spd_x[num] / 32));
									app.gchr_y[num] = (app.gchr_object_y[num] += (short)((int)app.gchr_spd_y[num] / 32));
									if (num < 2)
									{
										app.ply_fmov_x[num] = (int)app.gchr_x[num] * 65536;
										app.ply_fmov_y[num] = (int)app.gchr_y[num] * 65536;
									}
								}
								app.inhala_dis = dis;
							}
						}
					}
				}
			}
		}
		// While bit 4 or 8 is set, ply_act_num's character is kept at num's x, num's height minus
		// 8 above num, on every call.
		if (num != (int)app.ply_act_num && (app.scr_hensu[3700] & 12) != 0)
		{
			int carried = (int)app.ply_act_num;
			app.gchr_x[carried] = (app.gchr_object_x[carried] = app.gchr_x[num]);
			app.gchr_y[carried] = (app.gchr_object_y[carried] = (short)((int)app.gchr_y[num] - (int)app.gchr_atr_size_y[num] + 8));
			if (carried < 2)
			{
				app.ply_fmov_x[carried] = (int)app.gchr_x[carried] * 65536;
				app.ply_fmov_y[carried] = (int)app.gchr_y[carried] * 65536;
			}
		}
		if (result == 99)
		{
			result = (talkHit = 0);
			// Hits on characters 0/1, on worp_chr_idx or on move type 5 are ignored.
			hitIdx = this.squ_hit_chk(app, num, (int)app.gchr_object_x[num], (int)app.gchr_object_y[num], 2);
			if (hitIdx == app.worp_chr_idx)
			{
				hitIdx = -1;
			}
			if (hitIdx < 2 || (hitIdx != -1 && app.gchr_move_type[hitIdx] == 5))
			{
				hitIdx = -1;
			}
			// An event is tried when several hits overlap, the hit's facing is not 127, or
			// chr_succes_chk passes. A floor-check result cancels it, and scr_hensu[11] is cleared
			// if Scr_event_go_chk declines.
			if (hitIdx != -1 && (app.squ_hit_cnt > 1 || (int)app.gchr_muki[hitIdx] != 127 || this.chr_succes_chk(app, num, hitIdx, 0) != 0))
			{
				if (this.map_floor_chk(app, num, (int)app.gchr_object_x[num], (int)app.gchr_object_y[num], (int)app.gchr_muki[num], 2) != 0)
				{
					hitIdx = -1;
				}
				else
				{
					if (app.gchr_char_type[num] == 1)
					{
						app.scr_hensu[13] = 4;
					}
					app.scr_hensu[11] = (short)num;
					if (Scr_event_go_chk(app, (short)hitIdx))
					{
						result = 2;
					}
					else
					{
						app.scr_hensu[11] = 0;
					}
				}
			}
			else
			{
				// Reached with hitIdx > 1 only when the condition above failed. lif_thw_flg is 1
				// only for the duration of talk_chk.
				chrIdx = ((hitIdx > 1) ? app.plyIdx : app.ply_sub_num);
				app.gchr_move_muki[num] = app.gchr_muki[chrIdx];
				app.lif_thw_flg = 1;
				hitIdx = this.talk_chk(app, num, (short)app.gchr_x[num], (short)app.gchr_y[num], (sbyte)app.gchr_muki[chrIdx], 3);
				app.lif_thw_flg = 0;
				if (hitIdx >= 0 && hitIdx <= (int)app.atrWlk[3] && app.gchr_char_type[num] != 1)
				{
					if (num == 1)
					{
						this.ply_efe_draw_clr(app);
						app.map_name_pha = 0;
					}
					talkHit = 1;
				}
			}
			// Lift state is saved unless num is type 0, came from kind 9, or hit a talk target.
			if (actKind != 9 && app.gchr_char_type[num] != 0 && talkHit == 0)
			{
				this.chr_lift_save(app, (int)app.scr_hensu[299], (int)app.scr_hensu[300], num, 1);
			}
		}
		return result;
	}
	/// <summary>
	/// Ends the current kind for num and clears its motion state.
	/// </summary>
	private void ply_act_end(gameSystem.GameLib app, int num)
	{
		this.shared_data.syswindow_key_on_wait += 2;
		if (num == app.plyIdx)
		{
			// For the player, bits 16 and 32 are cleared (-49), with joy_wait set if 16 was on.
			// Other characters clear bits 4, 8 and 1024 (-1037), and num > 2 also clears 32.
			if ((app.scr_hensu[3700] & 16) != 0)
			{
				app.joy_wait = 3L;
			}
			app.scr_hensu[3700] &= -49;
		}
		else
		{
			app.scr_hensu[3700] &= -1037;
			if (num > 2)
			{
				app.scr_hensu[3700] &= -33;
			}
			app.ply_act_num = -1;
		}
		app.gchr_spd_x[num] = (app.gchr_spd_y[num] = 0);
		this.chr_height_set(app, num);
		// Clears bit 64, which act 4 sets.
		app.gchr_flg[num] &= -65;
		app.ply_act_flg = -1;
		app.worpWalkOld = (app.worpWalk = 0);
	}
}
