/*
 * Runs up to three independent drag-scrolled button lists, each selected by a drag_id slot, with
 * flick inertia that slows down and a correction offset that snaps the list onto whole entries.
 * dram_roll_init fills a slot's geometry and resets its motion state, and dram_area_set then
 * passes the touch area, built from those stored sizes, to drag_area_set_sub, so it must run after
 * the init. Each frame drag_button_ctrl reads input through drag_ctrl and updates the slot's first
 * index, whole-entry shift and pixel offset. drag_button_draw_ctrl then applies those values to a
 * draw position, and drag_button_stat_chk reports whether the slot is still moving. A slot whose
 * drag_set_flg is 0 is ignored by the three per-frame functions.
 */
using System.Xml.Serialization;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.UI;

public partial class gameSystem {

    /// <summary>
    /// Every array here is indexed by drag_id, so only ids 0 to 2 are valid; drag_start_x/y equal
    /// to -1 in both is read by drag_button_ctrl as "no drag in progress".
    /// </summary>
    private int[]		drag_set_flg = new int[3];
    private int[]		drag_start_x = new int[3];
    private int[]		drag_start_y = new int[3];
    private int[]		drag_mode = new int[3];

    /// <summary>
    /// drag_btn_mode 0 scrolls horizontally one entry per pw pixels; any other value scrolls
    /// vertically one row of drag_btn_retu entries per ph pixels.
    /// </summary>
    private int[]		drag_btn_mode = new int[3];
    private int[]		drag_btn_stat = new int[3];
    private int[]		drag_btn_width = new int[3];
    private int[]		drag_btn_retu = new int[3];
    private int[]		drag_btn_gyo = new int[3];
    private int[]		drag_btn_add_idx = new int[3];
    /// <summary>
    /// Flick speeds are stored multiplied by 65535, and drag_button_ctrl divides by 65535 to get
    /// pixels per frame; drag_btn_addx/addy hold the pixels travelled so far.
    /// </summary>
    private int[]		drag_btn_spdy = new int[3];
    private int[]		drag_btn_addx = new int[3];
    private int[]		drag_btn_addy = new int[3];
    /// <summary>
    /// Residual pixel offsets left after snapping onto an entry; each frame they move by
    /// drag_btn_hosei_addx/addy until they are cleared.
    /// </summary>
    private int[]		drag_btn_hoseix = new int[3];
    private int[]		drag_btn_hoseiy = new int[3];
    /// <summary>
    /// Results of drag_button_ctrl kept for drag_button_draw_ctrl: whole-entry shift in
    /// drag_btn_add_idx and leftover pixel offset in these two.
    /// </summary>
    private int[]		drag_btn_add_posx = new int[3];
    private int[]		drag_btn_add_posy = new int[3];

	/* =============================================
	/	ドラック スクロールボタン
	/	戻り値：	
	/			0	::ドラック中ではない
	/			1	::ドラック中
	/	（Unity対応）2014.5.16
	/	=============================================*/
	private int drag_button_stat_chk( int drag_id ) {
		int	ret = 0;

		/* セットしないと有効にしない */
		if( drag_set_flg[drag_id] == 0 ) return 0;

		/* スピードによる、スクロール中とドラック中は、有効 */
		if( ( drag_btn_stat[drag_id] != 0 && drag_btn_stat[drag_id] != KEY_DIR_4 ) ||
			( drag_btn_spdx[drag_id] != 0 || drag_btn_spdy[drag_id] != 0 || drag_btn_hoseix[drag_id] != 0 || drag_btn_hoseiy[drag_id] != 0 ) ) {
			// A stat of KEY_DIR_4 alone does not count as busy, but any pending speed or
			// correction offset does, even when stat is 0.
			ret = 1;
		}
		return ret;
	}

	/// <summary>
	/// Returns -1 except when drag_ctrl reports KEY_DIR_4, where it returns the spd value from
	/// drag_ctrl. It writes list_start and may pull list_idx back into the visible window. Order
	/// per frame: input, then one of inertia decay, correction stepping or drag-offset snapping,
	/// then folding of the pixel offset into whole entries and clamping at both list ends.
	/// </summary>
	private int drag_button_ctrl( int drag_id, ref int list_start, ref int list_idx, bool flick_on, int dist ) {
		int	type;
		int	top, left;
		int	tmpx, tmpy, tmpx2, tmpy2;
		int	spd, pw, ph, all_num, retu, gyo;
		int	kazu;
		int	ret = -1;
		int	move, move_x, move_y;
		int	add_flg = 0;
		int	spd_move_flg = 0;
		int	spd_add_dist_x = 0;
		int	spd_add_dist_y = 0;

		if( drag_set_flg[drag_id] == 0 ) return -1;

		pw       = drag_btn_width[drag_id];
		ph       = drag_btn_height[drag_id];
		all_num  = drag_btn_list_all_num[drag_id];
		retu     = drag_btn_retu[drag_id];
		gyo      = drag_btn_gyo[drag_id];

		// Cleared first so that an early return leaves the slot not busy as far as stat is
		// concerned.
		drag_btn_stat[drag_id] = 0;

		// tmpx/tmpy are the drag's pixel offsets and type is the gesture code; each branch below
		// may overwrite tmpx/tmpy with the offset to draw.
		type = drag_ctrl( drag_id, out tmpx, out tmpy, out spd, out top, out left, flick_on, 7, dist );
        // && binds tighter than ||, so the first test is KEY_DIR_5 with no correction pending. A
        // list of at most gyo*retu entries never scrolls, and KEY_DIR_4 is dropped when idx plus
        // spd would reach or pass all_num.
        if( type == KEY_DIR_5 && drag_btn_hoseix[drag_id] == 0 && drag_btn_hoseiy[drag_id] == 0 ||
			(all_num <= gyo*retu && type != KEY_DIR_4)				||	/* リストの表示数に収まっていたら、スクロールはできない */
			(type == KEY_DIR_4 && drag_btn_idx[drag_id] + spd >= all_num) ) {		/* タップした時に、最後まで表示されていたら、処理をしない */
			return -1;
		}
		// From here KEY_DIR_5 takes the type 0 path, so a pending correction keeps animating.
		if( type == KEY_DIR_5 ) type = 0;
		drag_btn_stat[drag_id] = type;

		move   =
		move_x = move_y = 0;
		if( drag_btn_spdx[drag_id] != 0 || drag_btn_spdy[drag_id] != 0 ) {
			/* ドラック中にスピードは発生しない */
			if( drag_start_x[drag_id] != -1 || drag_start_y[drag_id] != -1 ) {
				// A new touch during inertia takes the distance flown so far into spd_add_dist and
				// stops the speed; the block after the branches folds it into the index so the
				// list does not jump.
				add_flg     = 1;
				spd_move_flg = 1;
				spd_add_dist_x = drag_btn_addx[drag_id];
				spd_add_dist_y = drag_btn_addy[drag_id];
				drag_btn_spdx[drag_id] = 0;
				drag_btn_spdy[drag_id] = 0;
				drag_btn_addx[drag_id] = 0;
				drag_btn_addy[drag_id] = 0;
			} else if( drag_btn_spdx[drag_id] != 0 ) {
				// Each frame adds the current speed in pixels and keeps 85% of it, e.g. 20*65535
				// becomes 17*65535.
				drag_btn_addx[drag_id] += drag_btn_spdx[drag_id] / 65535;
				drag_btn_spdx[drag_id]  = drag_btn_spdx[drag_id] * 85 / 100;
				 tmpx                   = drag_btn_addx[drag_id];

				// Once under 5 pixels per frame the flick ends and the travelled pixels are split
				// into whole entries plus a correction offset.
				if( drag_btn_spdx[drag_id] / 65535 < 5 && drag_btn_spdx[drag_id] / 65535 > -5 ) {
					drag_btn_addx[drag_id] = 0;
					drag_btn_spdx[drag_id] = 0;

					/* 最後の微妙に動いている数値を確実にリストの表示領域に移動する */
					tmpx2 = tmpx;
					tmpx = 0;
					// Example, pw 100 and tmpx2 -230: idx grows by 2, the remainder 30 is not over
					// 50, so hoseix is -230%100 = -30 stepping by +10. With -270 idx grows by 3
					// and hoseix is 30 stepping by -10, so the nearest entry wins.
					if( tmpx2 < 0 && drag_btn_idx[drag_id] < all_num - gyo ) {
						drag_btn_idx[drag_id] += tmpx2 * -1 / pw;
						if( drag_btn_idx[drag_id] > all_num - gyo ) drag_btn_idx[drag_id] = all_num - gyo;
						else {
							if( tmpx2 * -1 % pw > pw / 2 ) {
								drag_btn_idx[drag_id] ++;
								tmpx2 = pw + tmpx2 % pw;
								drag_btn_hosei_addx[drag_id] = -10;
							} else {
								drag_btn_hosei_addx[drag_id] = 10;
							}
							drag_btn_hoseix[drag_id] = tmpx2 % pw;
							tmpx = drag_btn_hoseix[drag_id];
							add_flg = 1;
						}
					}
					else if( tmpx2 > 0 && drag_btn_idx[drag_id] > 0 ) {
						// Positive drift is expressed from the previous entry, e.g. tmpx2 30 with
						// pw 100 gives idx-1 and -70; the test below then adds the entry back and
						// leaves hoseix 30 stepping by -10.
						drag_btn_idx[drag_id] += tmpx2 * -1 / pw - 1;
						tmpx2 = tmpx2 % pw - pw;
						if( drag_btn_idx[drag_id] < 0 ) drag_btn_idx[drag_id] = 0;
						else {
							if( tmpx2 * -1 % pw > pw / 2 ) {
								drag_btn_idx[drag_id] ++;
								tmpx2 = pw + tmpx2 % pw;
								drag_btn_hosei_addx[drag_id] = -10;
							} else {
								drag_btn_hosei_addx[drag_id] = 10;
							}
							drag_btn_hoseix[drag_id] = tmpx2 % pw;
							tmpx = drag_btn_hoseix[drag_id];
							add_flg = 1;
						}
					}
				}
				else {
					add_flg = 1;
				}
			} else {
				drag_btn_addy[drag_id] += drag_btn_spdy[drag_id] / 65535;
				drag_btn_spdy[drag_id]  = drag_btn_spdy[drag_id] * 85 / 100;
				tmpy                    = drag_btn_addy[drag_id];

				if( drag_btn_spdy[drag_id] / 65535 < 5 && drag_btn_spdy[drag_id] / 65535 > -5 ) {
					int x;

					// The vertical correction steps by the last speed's pixel count, at least 1,
					// instead of the fixed 10 used horizontally.
					x = drag_btn_spdy[drag_id] / 65535;
					if( x < 0 ) x *= -1;
					else if( x == 0 ) x = 1;

					drag_btn_addy[drag_id] = 0;
					drag_btn_spdy[drag_id] = 0;

					tmpy2 = tmpy;
					tmpy = 0;
					// Vertical snapping always moves one row forward and lets the offset shrink to
					// 0, e.g. ph 50, retu 2, tmpy2 -120: idx +4, then +2, and hoseiy 30.
					if( tmpy2 < 0 && drag_btn_idx[drag_id] < all_num - gyo * retu ) {
						drag_btn_idx[drag_id] += tmpy2 * -1 / ph * retu;
						if( drag_btn_idx[drag_id] > all_num - gyo * retu ) drag_btn_idx[drag_id] = all_num - gyo * retu;
						else {
							drag_btn_idx[drag_id] += retu;
							tmpy2 = ph + tmpy2 % ph;
							drag_btn_hosei_addy[drag_id] = -x;
							drag_btn_hoseiy[drag_id] = tmpy2 % ph;
							tmpy = drag_btn_hoseiy[drag_id];
						}
						add_flg = 1;
					}
					else if( tmpy2 > 0 && drag_btn_idx[drag_id] > 0 ) {
						drag_btn_idx[drag_id] += tmpy2 * -1 / ph * retu - retu;
						tmpy2 = tmpy2 % ph - ph;
						if( drag_btn_idx[drag_id] < 0 ) drag_btn_idx[drag_id] = 0;
						else {
							drag_btn_hosei_addy[drag_id] = x;
							drag_btn_hoseiy[drag_id] = tmpy2 % ph;
							tmpy = drag_btn_hoseiy[drag_id];
						}
						add_flg = 1;
					}
				}
				else {
					add_flg = 1;
				}
			}
		}
		else if( drag_btn_hoseix[drag_id] != 0 || drag_btn_hoseiy[drag_id] != 0 ) {
			/* ドラック中にスピードは発生しない */
			if( drag_start_x[drag_id] != -1 || drag_start_y[drag_id] != -1 ) {
				// Same hand-off as for inertia: a new touch takes over the remaining correction
				// offset as spd_add_dist and clears it.
				add_flg     = 1;
				spd_move_flg = 2;
				spd_add_dist_x = drag_btn_hoseix[drag_id];
				spd_add_dist_y = drag_btn_hoseiy[drag_id];
				drag_btn_hoseix[drag_id] = 0;
				drag_btn_hoseiy[drag_id] = 0;
				drag_btn_hosei_addx[drag_id] = 0;
				drag_btn_hosei_addy[drag_id] = 0;
			} else {
				if( drag_btn_hoseix[drag_id] != 0 ) {
	      	        // The horizontal correction ends when its size drops below 10 or reaches pw.
	      	        drag_btn_hoseix[drag_id] += drag_btn_hosei_addx[drag_id];
				    kazu = drag_btn_hoseix[drag_id];
					if( kazu < 0 ) kazu *= -1;
                	if( kazu < 10 || kazu >= pw ) {
                    	drag_btn_hoseix[drag_id] = 0;
                    	drag_btn_hosei_addx[drag_id] = 0;
                	}
					tmpx = drag_btn_hoseix[drag_id];
					add_flg = 1;
				}
				if( drag_btn_hoseiy[drag_id] != 0 ) {
	      	        drag_btn_hoseiy[drag_id] += drag_btn_hosei_addy[drag_id];
				    kazu = drag_btn_hoseiy[drag_id];
					if( kazu < 0 ) kazu *= -1;
					spd = drag_btn_hosei_addy[drag_id];
					if( spd < 0 ) spd *= -1;
                	// Vertically the end test uses the step size, so an offset smaller than one
                	// step is dropped rather than overshooting.
                	if( kazu < spd || kazu >= ph ) {
                    	drag_btn_hoseiy[drag_id] = 0;
                    	drag_btn_hosei_addy[drag_id] = 0;
                	}
					tmpy = drag_btn_hoseiy[drag_id];
					add_flg = 1;
				}
			}
		}
		else if( type == 0 ) {
 			// With type 0 a non-zero drag offset is turned into an index change plus a correction
 			// that animates at a fixed 10 pixels per frame.
 			if( tmpx != 0 || tmpy != 0 ) {
				move_x = tmpx;
				move_y = tmpy;
				tmpx = 0;
				tmpy = 0;
				if( drag_btn_mode[drag_id] == 0 ) {
					if( move_x < 0 && drag_btn_idx[drag_id] < all_num - gyo  ) {
						drag_btn_idx[drag_id] += move_x * -1 / pw;
						if( drag_btn_idx[drag_id] > all_num - gyo ) drag_btn_idx[drag_id] = all_num - gyo;
						else {
							drag_btn_idx[drag_id] ++;
							move_x = pw + move_x % pw;
							drag_btn_hosei_addx[drag_id] = -10;
							drag_btn_hoseix[drag_id] = move_x % pw;
							tmpx = drag_btn_hoseix[drag_id];
							add_flg = 1;
						}
					}
					else if( move_x > 0 && drag_btn_idx[drag_id] > 0 ) {
						// As for inertia, a positive offset is counted from the previous entry:
						// move_x 30 with pw 100 gives idx-1 and hoseix -70 stepping by +10.
						drag_btn_idx[drag_id] += move_x * -1 / pw - 1;
						move_x = move_x % pw - pw;
						if( drag_btn_idx[drag_id] < 0 ) drag_btn_idx[drag_id] = 0;
						else {
							drag_btn_hosei_addx[drag_id] = 10;
							drag_btn_hoseix[drag_id] = move_x % pw;
							tmpx = drag_btn_hoseix[drag_id];
							add_flg = 1;
						}
					}
				}
				else {
					if( move_y < 0 && drag_btn_idx[drag_id] < all_num - gyo * retu ) {
						drag_btn_idx[drag_id] += move_y * -1 / ph * retu;
						if( drag_btn_idx[drag_id] > all_num - gyo * retu ) drag_btn_idx[drag_id] = all_num - gyo * retu;
						else {
							drag_btn_idx[drag_id] += retu;
							move_y = ph + move_y % ph;
							drag_btn_hosei_addy[drag_id] = -10;
							drag_btn_hoseiy[drag_id] = move_y % ph;
							tmpy = drag_btn_hoseiy[drag_id];
							add_flg = 1;
						}
					}
					else if( move_y > 0 && drag_btn_idx[drag_id] > 0 ) {
						drag_btn_idx[drag_id] += move_y * -1 / ph * retu - retu;
						move_y = move_y % ph - ph;
						if( drag_btn_idx[drag_id] < 0 ) drag_btn_idx[drag_id] = 0;
						else {
							drag_btn_hosei_addy[drag_id] = 10;
							drag_btn_hoseiy[drag_id] = move_y % ph;
							tmpy = drag_btn_hoseiy[drag_id];
							add_flg = 1;
						}
					}
				}
			}
		}
		else if( type >= 2 && type <= KEY_DIR_3 ) {
			// add_flg 3 only lets the offset block run; the flick speed is set there from the
			// type.
			add_flg = 3;
		}
		else if( type == 1 ) {
			// add_flg 2 also lets the offset block move the drag start point when an end of the
			// list is hit.
			add_flg = 2;
		}
		else if( type == KEY_DIR_4 ) {
			ret = spd;
		}

		// Folds the carried distance into whole entries and passes the negated remainder to
		// drag_ctrl_start_pos_set, so the new drag continues from the list's current visual
		// position.
		if( spd_move_flg != 0 ) {
			move_x = spd_add_dist_x;
			move_y = spd_add_dist_y;

			add_flg = 1;
			if( drag_btn_mode[drag_id] == 0 ) {
				drag_btn_idx[drag_id] += move_x * -1 / pw;
				tmpx = move_x % pw;
				drag_ctrl_start_pos_set( drag_id, -tmpx, 0 );
			}
			else {
				drag_btn_idx[drag_id] += move_y * -1 / ph * retu;
				tmpy = move_y % ph;
				drag_ctrl_start_pos_set( drag_id, 0, -tmpy );
			}
			drag_btn_stat[drag_id] = drag_mode[drag_id];
		}
		if( add_flg != 0 ) {
			move_x = tmpx;
			move_y = tmpy;
			if( drag_btn_mode[drag_id] == 0 ) {
				// A negative offset becomes whole entries in move and a remainder in tmpx;
				// reaching all_num-gyo pins the list to its end and stops all motion.
				if( tmpx < 0 ) {
					move = tmpx * -1 / pw;
					tmpx %= pw;
					if( drag_btn_idx[drag_id] + move >= all_num - gyo ) {
						tmpx = 0;
						drag_btn_idx[drag_id] = all_num - gyo;
						move = 0;
						drag_btn_addx[drag_id] = 0;
						drag_btn_spdx[drag_id] = 0;
						// For type 1 the drag start is shifted by the offset at the end, so
						// dragging further past it does not build up hidden distance.
						if( add_flg == 2 ) {
							drag_start_x[drag_id] = move_x + drag_start_x[drag_id];
							drag_start_y[drag_id] = move_y + drag_start_y[drag_id];
						}
					}						
				}
				else if( tmpx > 0 ) {
					// A positive offset is kept in (-pw, 0]; e.g. tmpx 30 with pw 100 gives move
					// -1 and tmpx -70, so drawing starts one entry earlier.
					move = tmpx * -1 / pw - 1;
					tmpx = tmpx % pw - pw;
					if( drag_btn_idx[drag_id] + move < 0 ) {
						tmpx = 0;
						drag_btn_idx[drag_id] = 0;
						move = 0;
						drag_btn_addx[drag_id] = 0;
						drag_btn_spdx[drag_id] = 0;
						if( add_flg == 2 ) {
							drag_start_x[drag_id] = move_x + drag_start_x[drag_id];
							drag_start_y[drag_id] = move_y + drag_start_y[drag_id];
						}
					}
				}
				// A flick type sets the new speed from KEY_DIR_6 plus 10 per type step, scaled by
				// 65535; addx starts from the current drag offset.
				if( type >= 10 && type <= KEY_DIR_SC_DN ) {
					drag_btn_spdx[drag_id] = -( KEY_DIR_6 + ( ( type-10 ) * 10 ) ) * 65535;
					drag_btn_addx[drag_id] = move_x;
				}
				else if( type >= 2 && type <= 5 ) {
					drag_btn_spdx[drag_id] = ( KEY_DIR_6 + ( ( type-2 ) * 10 ) ) * 65535;
					drag_btn_addx[drag_id] = move_x;
				}
			}
			else {
				if( tmpy < 0 ) {
					move = tmpy * -1 / ph * retu;
					tmpy %= ph;
					// spd is reused as all_num rounded up to whole rows, e.g. all_num 7 and retu 3
					// give 9, so the last row can be shown even if it is partly empty.
					spd = (all_num + ( retu - 1 )) / retu * retu;
					if( drag_btn_idx[drag_id] + move >= spd - gyo * retu ) {
						tmpy = 0;
						drag_btn_idx[drag_id] = spd - gyo * retu;
						move = 0;
						drag_btn_addy[drag_id] = 0;
						drag_btn_spdy[drag_id] = 0;
						if( add_flg == 2 ) {
							drag_start_x[drag_id] = move_x + drag_start_x[drag_id];
							drag_start_y[drag_id] = move_y + drag_start_y[drag_id];
						}
					}						
				}
				else if( tmpy > 0 ) {
					move = tmpy * -1 / ph * retu - retu;
					tmpy = tmpy % ph - ph;
					if( drag_btn_idx[drag_id] + move < 0 ) {
						tmpy = 0;
						drag_btn_idx[drag_id] = 0;
						move = 0;
						drag_btn_addy[drag_id] = 0;
						drag_btn_spdy[drag_id] = 0;
						if( add_flg == 2 ) {
							drag_start_x[drag_id] = move_x + drag_start_x[drag_id];
							drag_start_y[drag_id] = move_y + drag_start_y[drag_id];
						}
					}
				}
				if( type >= 6 && type <= 9 ) {
					drag_btn_spdy[drag_id] = -( KEY_DIR_6 + ( ( type-6 ) * 10 ) ) * 65535;
					drag_btn_addy[drag_id] = move_y;
				}
				else if( type >= 14 && type <= KEY_DIR_3 ) {
					drag_btn_spdy[drag_id] = ( KEY_DIR_6 + ( ( type-14 ) * 10 ) ) * 65535;
					drag_btn_addy[drag_id] = move_y;
				}

			}
		}
		// list_idx is only moved when no pixel offset is left.
		list_start = drag_btn_idx[drag_id];
		if( tmpx == 0 && tmpy == 0 ) {
			// Above the window, list_idx moves to the first visible row and keeps its column,
			// list_idx%retu.
			if( list_idx < list_start + move ) {
				list_idx = list_start + move + list_idx % retu;
			}
			else if( list_idx >= list_start + move + gyo*retu ) {
		    	// Below the window, list_idx moves back by whole rows: start 4, gyo 3, retu 2,
		    	// list_idx 11 gives (11-10)/2+1 = 1 row, so 9.
		    	list_idx = list_idx - ( ( list_idx - ( list_start + move + gyo*retu ) ) / retu + 1 ) * retu;
			}
		}

		// Read by drag_button_draw_ctrl on the same frame.
		drag_btn_add_idx[drag_id]  = move;
		drag_btn_add_posx[drag_id] = tmpx;
		drag_btn_add_posy[drag_id] = tmpy;
		return ret;
	}


	/// <summary>
	/// Returns 1 and applies the current pixel offset to x (horizontal mode) or y (vertical mode),
	/// setting list_start to idx plus the entry shift, while the slot has stat 1, speed or a
	/// correction pending; otherwise returns 0 and leaves the ref values unchanged.
	/// </summary>
	private int drag_button_draw_ctrl( int drag_id, ref int x, ref int y, ref int list_start ) {
		int	all_num, retu, gyo;
		int	start;
		int	dsp_num, add_x, add_y;
		int	get_ctrl_flg = 0;

        GameLib	gameLibWork = this.gameLibWork;

		if( drag_set_flg[drag_id] == 0 ) return 0;

		all_num  = drag_btn_list_all_num[drag_id];
		retu     = drag_btn_retu[drag_id];
		gyo      = drag_btn_gyo[drag_id];

		/* 実際の表示ポイントを参照し、表示ポイントにずれがおきているか調べる */
		start = drag_btn_idx[drag_id];
		start += drag_btn_add_idx[drag_id];

		if( drag_btn_mode[drag_id] == 0 ) {       /* 横並びのリスト */
			dsp_num = gyo;
			if( drag_btn_add_posx[drag_id] !=0 ||
				drag_btn_add_posy[drag_id] !=0 || 
				drag_btn_hoseix[drag_id] != 0 || 
				drag_btn_hoseiy[drag_id] != 0 || 
				drag_btn_spdx[drag_id] != 0 || 
				drag_btn_spdy[drag_id] != 0
			) {
				dsp_num ++;
			}
		}
		else {
			dsp_num = gyo * retu;		/* 縦並びのリスト */
			if( drag_btn_add_posx[drag_id] !=0 ||
				drag_btn_add_posy[drag_id] !=0 || 
				drag_btn_hoseix[drag_id] != 0 || 
				drag_btn_hoseiy[drag_id] != 0 || 
				drag_btn_spdx[drag_id] != 0 || 
				drag_btn_spdy[drag_id] != 0
			) {
				dsp_num += retu;
			}
		}

		add_x = add_y = 0;
		if( drag_btn_stat[drag_id] == 1 || 			/* ドラッグをなげてからはなした時に、スクロールする */
			drag_btn_spdx[drag_id] != 0 ||
			drag_btn_spdy[drag_id] != 0 ||
			drag_btn_hoseix[drag_id] != 0 || 
			drag_btn_hoseiy[drag_id] != 0
		) {
			if( drag_btn_mode[drag_id] == 0 ) {
				add_x = drag_btn_add_posx[drag_id];
			}
			else {
				add_y = drag_btn_add_posy[drag_id];
			}
			get_ctrl_flg = 1;
		}

		// Only one axis gets the offset, chosen by drag_btn_mode, so the other coordinate stays
		// where the caller set it.
		if( get_ctrl_flg != 0 || drag_btn_stat[drag_id] == 1 ) {
			x = x + add_x;
			y = y + add_y;

			list_start = drag_btn_idx[drag_id] + drag_btn_add_idx[drag_id];
			return 1;
		}
		return 0;
	}

	/* =============================================
	/	ドラック 横スクロールボタン
	/
	/	（Unity対応）2014.5.16
	/	=============================================*/
	private void dram_roll_init( int drag_id, int mode, int dram_width, int dram_height, short[] dram_list, string[] dram_str_list, short[] dram_icon_list, int width, int height, ref short list_all_num, int dsp_max, int idx, int select_idx ) {
		int	i, org;

		// A non-empty list of at most dsp_max entries is repeated from its start until it holds
		// more than dsp_max, e.g. 2 entries with dsp_max 3 become 4; the arrays passed in must
		// have room for the copies.
		org = list_all_num;
		if( list_all_num > 0 && list_all_num <= dsp_max ) {
			org = list_all_num;
			while( list_all_num <= dsp_max ) {
				for( i = 0; i < org; i ++ ) {
					dram_list[i+list_all_num] = dram_list[i];

					if( dram_str_list != null )
						dram_str_list[i+list_all_num] = dram_str_list[i];
					if( dram_icon_list != null )
						dram_icon_list[i+list_all_num] = dram_icon_list[i];
				}
				// org stays the original count, so each pass appends one more full copy of the
				// first org entries.
				list_all_num = (short)((short)list_all_num + (short)org);
			}
		}

		drag_btn_mode[drag_id]         = mode;
		drag_btn_width[drag_id]        = width;
		drag_btn_height[drag_id]       = height;
		drag_btn_list_all_num[drag_id] = list_all_num;
		drag_btn_retu[drag_id]         = 1;		/* 横なので、１固定 */
		// gyo is set to dsp_max, so the scroll code treats the whole visible width as one column
		// of dsp_max entries.
		drag_btn_gyo[drag_id]          = dsp_max;

		// A negative idx is counted from the end once, using the count after repetition.
		if( idx < 0 ) idx += list_all_num;
		drag_btn_stat[drag_id]         = 0;
		drag_btn_idx[drag_id]          = idx;
		drag_btn_add_idx[drag_id]      = 0;
		drag_btn_spdx[drag_id]         = 0;
		drag_btn_spdy[drag_id]         = 0;
		drag_btn_addx[drag_id]         = 0;
		drag_btn_addy[drag_id]         = 0;
		drag_btn_hoseix[drag_id]       = 0;
		drag_btn_hoseiy[drag_id]       = 0;
		drag_btn_hosei_addx[drag_id]   = 0;
		drag_btn_hosei_addy[drag_id]   = 0;
		drag_btn_add_posx[drag_id]     = 0;
		drag_btn_add_posy[drag_id]     = 0;
		drag_btn_select_idx[drag_id]   = select_idx;
		drag_btn_select_roll_cnt[drag_id] = 0;

		dram_roll_list[drag_id]        = dram_list;
		dram_roll_str_list[drag_id]    = dram_str_list;
		dram_roll_icon_list[drag_id]   = dram_icon_list;
		dram_roll_width[drag_id]       = dram_width;
		dram_roll_height[drag_id]      = dram_height;

		dram_roll_move_flg[drag_id]    = 0;
		// The flag is set only when the list given had exactly one entry before repetition.
		if( org == 1 ) dram_roll_move_flg[drag_id]    = 1;
	}


	/* ドラッグのエリア区分設定 */
	public void dram_area_set( int drag_id, int x, int y, int x2, int y2, int wh2, int ht2 ) {

		// The horizontal offset centres one button in the dram width; the vertical one puts the
		// middle button at the centre, e.g. height 300, button 60, gyo 5 gives 150-30-120 = 0.
		drag_area_set_sub( drag_id,
			x,
			y,
			dram_roll_width[drag_id],
			dram_roll_height[drag_id],
			x2,
			y2,
			wh2,
			ht2,
			( dram_roll_width[drag_id] - drag_btn_width[drag_id] ) / 2,				/* 基準画面からの表示ユーザー位置 */
			dram_roll_height[drag_id] / 2 - drag_btn_height[drag_id] / 2 - drag_btn_height[drag_id] * ( drag_btn_gyo[drag_id] / 2 ),
			drag_btn_gyo[drag_id],						/* Y軸　ボタン表示数 */
			1,						/* X軸　ボタン表示数 */
			drag_btn_width[drag_id],						/* Y軸　ボタン余白 */
			drag_btn_height[drag_id],						/* Y軸　ボタン高さ（リストの左上から表示する座標に調整するため） */
			0,						/* X軸　ボタン余白 */
			drag_btn_height[drag_id]						/* Y軸　ボタン余白 */
		);
	}
}
