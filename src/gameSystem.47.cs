public partial class gameSystem {
	/// <summary>
	/// Runs one frame of player control on the field and returns ret. ret stays 0 on every early
	/// exit and is set to 10 only when the controlled character is switched. The frame runs through
	/// these stages in order: input filtering, queued messages, airship travel, fairy return, menu
	/// and shortcut buttons, contact and talk checks, the step itself with wall handling, and
	/// damage floors.
	/// </summary>
	private int gctrl_player_main(GameLib app) {
		// While no script lock or message wait is active, scr_flg[KEY_DIR_11] is cleared again
		// every frame.
		if ((!Scr_lock_chk(app)) && (app.scr_msg_wait == 0)) {
			app.scr_flg[KEY_DIR_11] = 0;
		}
		if ((!Scr_lock_chk(app)) && (app.scr_msg_wait == 0) &&
		    (app.map_trap_menu_flg == 0)) {
			// The countdowns below are decremented only inside this gate. They pause while a
			// script lock, a message wait or the trap menu is active.
			monster_zukan_info_set_ctrl(app);
			sys_dialog_ctrl(app);
			// While btl_end_key_wait is positive, every joypad word is zeroed and the key state is
			// reinitialised each frame. For example, a value of 3 swallows input for three frames.
			if (btl_end_key_wait > 0) {
				btl_end_key_wait--;
				app.joy = app.joyTrg = app.joyOld = app.joyCnt = app.joyCntPad = app.joyCntPadCnt = app.joy_wait = app.joy_mem = app.joyPad = 0;
				sys_key_init(-1, -1);
			}
			// Like the battle wait, this swallows all input while exp_event_req_flg counts down.
			// When the count reaches zero it sets scr_hensu[KEY_DIR_13] to 1, on the same frame as
			// the last swallowed input.
			if (exp_event_req_flg > 0) {
				app.joy = app.joyTrg = app.joyOld = app.joyCnt = app.joyCntPad = app.joyCntPadCnt = app.joy_wait = app.joy_mem = app.joyPad = 0;
				sys_key_init(-1, -1);
				exp_event_req_flg--;
				if (exp_event_req_flg == 0) {
					app.scr_hensu[KEY_DIR_13] = 1;
				}
			}
		}
		// 小メッセージ中はセレクトボタンでメッセージを読み進める
		if (sys_move_key_to_select_flg != 0) {
			// The select press is injected only when sys_msg_key_wait is zero and
			// sys_save[KEY_DIR_14] is at most 2. The request flag is cleared either way, so each
			// request converts at most once.
			if ((sys_msg_key_wait == 0) && (gameLibWork.sys_save[KEY_DIR_14] <= 2)) {
				app.joyNowTrg = app.joy = app.joyOld = app.joyTrg = _KEY_DIR_SELECT;
			}
			sys_move_key_to_select_flg = 0;
		}
		// While sys_msg_key_wait is positive, bit 1024 is stripped from all four key words, so it
		// cannot register on this frame.
		if (sys_msg_key_wait > 0) {
			app.joyNowTrg &= ~1024L;
			app.joy &= ~1024L;
			app.joyOld &= ~1024L;
			app.joyTrg &= ~1024L;
		}
		int ret;
		int ans;
		int act_target;
		int srp_flg;
		sbyte htflg;
		int mod_x;
		int mod_y;
		int reg_x;
		int reg_y;
		int next_muki;
		int play_spd;
		int mov_len;
		int mDat;
		int tileNo;
		int pos;
		int mhlave;
		int to_512_x;
		int to_512_y;
		// Queued entries are consumed one per frame, starting from the last slot, eat_keep_max-1.
		// Column 0 picks the item table when it is 0 and the skill table otherwise. Column 1 is
		// the index into that table; the Japanese or English table is chosen by japan. A negative
		// index clears both strings and sets scr_hensu[1095]. With eat_keep_max at 2, slot 1 runs
		// this frame and slot 0 the next.
		if (app.eat_keep_max != 0) {
			app.scr_hensu[1095] = 0;
			if (app.eat_keep_data[app.eat_keep_max - 1, 1] >= 0) {
				if (japan) {
					if (app.eat_keep_data[app.eat_keep_max - 1, 0] == 0) {
						app.code_put_work_str[0] = item_nam_tbl[app.eat_keep_data[app.eat_keep_max - 1, 1]];
					} else {
						app.code_put_work_str[0] = skill_name_tbl[app.eat_keep_data[app.eat_keep_max - 1, 1]];
					}
				} else {
					if (app.eat_keep_data[app.eat_keep_max - 1, 0] == 0) {
						app.code_put_work_str[0] = e_item_nam_tbl[app.eat_keep_data[app.eat_keep_max - 1, 1]];
					} else {
						app.code_put_work_str[0] = e_skill_name_tbl[app.eat_keep_data[app.eat_keep_max - 1, 1]];
					}
				}
			} else {
				app.code_put_work_str[0] = string.Empty;
				app.code_put_work_str[1] = string.Empty;
				app.scr_hensu[1095] = 1;
			}
			// Starts script event KEY_DIR_24 through scr_hensu[3] and scr_hensu[0]. It then
			// returns immediately, so no movement or input handling runs while entries remain
			// queued.
			app.eve_chr_num = 0;
			app.scr_hensu[3] = KEY_DIR_24;
			app.scr_hensu[0] = 1;
			app.eat_keep_max--;
			return 0;
		}
		// While this counter is nonzero, the whole frame is spent here. genCnt is counted down
		// first, so input is ignored until it reaches zero. After that, any bit of mask 17664 in
		// joyTrg plays a sound and clears the counter.
		if (app.zenmetu_bonus_item_cnt != 0) {
			if (app.genCnt > 0) {
				app.genCnt--;
			} else if ((app.joyTrg & 17664L) != 0) {
				snd_req_sub(app, KEY_DIR_9, 1);
				app.zenmetu_bonus_item_cnt = 0;
			}
			return 0;
		}
		// Clamps ply_next_pos_set_wait to the range 0..8 and then counts it down. For example, 12
		// becomes 8 and then 7 on this frame; a negative value ends at 0.
		if (app.ply_next_pos_set_wait > 8) {
			app.ply_next_pos_set_wait = 8;
		}
		if (app.ply_next_pos_set_wait > 0) {
			app.ply_next_pos_set_wait--;
		}
		if (app.ply_next_pos_set_wait < 0) {
			app.ply_next_pos_set_wait = 0;
		}
		htflg = 0;
		// ans and act_target use -1 for "no character". ans is later also set to -2, which skips
		// the talk search because that search tests for exactly -1.
		ans = act_target = -1;
		ret = 0;
		srp_flg = 0;
		// Incremented on every frame that reaches this point. The input section below compares it
		// with game_synch_timer_old.
		game_synch_timer++;
		app.map_top_obj_wind = 0;
		app.dmg_yuka_chk = 0;
		if (old_select_out_flg > 0) {
			old_select_out_flg = 0;
		}
		// mag_trg_flg is set on a select trigger. On the first later frame with select absent from
		// both joyTrg and joy, the flag is cleared and mag_trg_cnt is increased, capped at 2. In
		// effect it counts completed select presses.
		if (((app.joyTrg | app.joy) & _KEY_DIR_SELECT) == 0) {
			if (mag_trg_flg != 0) {
				mag_trg_flg = 0;
				mag_trg_cnt++;
				if (mag_trg_cnt > 1) {
					mag_trg_cnt = 2;
				}
			}
		} else if ((app.joyTrg & _KEY_DIR_SELECT) != 0) {
			mag_trg_flg = 1;
		}
		// chg_key_flgw is a countdown that the jump and character-switch branches set to 5 or 7.
		// While it is positive it only decrements. At zero, chg_key_flg is cleared once
		// chg_not_cnt and last_sepa_cnt are also zero. A negative value clears both at once.
		if (app.chg_key_flgw == 0) {
			if (app.chg_not_cnt == 0 && app.last_sepa_cnt == 0) {
				app.chg_key_flg = 0;
			}
		} else if (app.chg_key_flgw > 0) {
			app.chg_key_flgw--;
		} else {
			app.chg_key_flgw = 0;
			app.chg_key_flg = 0;
		}
		// now_mov_flg counts down and never goes below zero. A positive value shortens the
		// wall-bump tolerance used further down.
		if (app.now_mov_flg > 0) {
			app.now_mov_flg--;
		} else {
			app.now_mov_flg = 0;
		}
		if (app.first_suberi_flg > 0) {
			app.first_suberi_flg--;
		}
		// chr_ind_spd and move_masu_flg are reset every frame. move_masu_flg becomes 2 only when
		// scr_hensu[3700] has both 0x2 and 0x80, which is the same condition that later moves the
		// sub character along with the player.
		app.chr_ind_spd = 0;
		app.move_masu_flg = 0;
		if (((app.scr_hensu[3700] & 0x2) != 0) &&
		    ((app.scr_hensu[3700] & 0x80) != 0)) {
			app.move_masu_flg = 2;
		}
		if ((app.joy & _KEY_DIR_SELECT) == 0) {
			app.select_cnt = 0;
		}
		app.map_rewrite_flg = 1;
		if (app.last_sepa_cnt > 0) {
			app.last_sepa_cnt--;
		}
		if (app.ply_next_pos_wait > 0) {
			app.ply_next_pos_wait--;
		}
		// plyIdx is reloaded from scr_hensu[3701] each frame. Cell boundaries are tested as
		// positions divisible by USER_KEY_BUTTON_MAX, so with cel_move_cnt at 2, mov_len is half a
		// cell.
		app.plyIdx = (sbyte)app.scr_hensu[3701];
		mov_len = USER_KEY_BUTTON_MAX / cel_move_cnt;
		// mDat is forced to 1 when chk_ply_spc reports mode 0 or mode 4. It is read only in the
		// busy branch at the bottom, where it must be 0 for a select trigger to set magTrg.
		mDat = app.town_in_flg;
		if ((chk_ply_spc(app, app.plyIdx, 0) != 0) ||
		    (chk_ply_spc(app, app.plyIdx, 4) != 0)) {
			mDat = 1;
		}
		if (move_play_chk(app, app.plyIdx)) {
			return ret;
		}
		// After a movement event with one moving character, message wait states 3 and 9 end the
		// frame here.
		if ((app.move_aft_eve != -1) && (app.move_chr_cnt == 1)) {
			if ((app.scr_msg_wait == 3) || (app.scr_msg_wait == 9)) {
				return ret;
			}
		}
		if (app.scr_flg[59] != 0) {
			app.scr_flg[59] = 0;
		}
		// This is a one-shot lookup of the character under the player. If the hit is the warp
		// character, the warp hit index is stored and the search is repeated with the extra
		// argument 1. The result goes into now_hit_chr_num, which the step-end check uses to
		// suppress a second contact with the same character.
		if (app.ply_atr_now_eve_set_flg) {
			int chrRet = gctrl_chr_idx_search(app, app.plyIdx,
				app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], 4);
			if (chrRet == app.worp_chr_idx) {
				app.now_hit_worp_idx = (short)app.worp_hit_idx;
				chrRet = gctrl_chr_idx_search_sub(app, app.plyIdx,
					app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], 4, 1);
			}
			if (chrRet >= 0) {
				app.now_hit_chr_num = (short)chrRet;
				app.makParCnt = 0;
			}
			app.ply_atr_now_eve_set_flg = false;
		}
		// 飛行船の移動量
		if ((app.air_ship_addy != 0) || (app.air_ship_obj_x != 0) || (app.air_ship_obj_y != 0)) {
			app.sftKeyChg = 0;
			app.sftKeyChg2 = 0;
			if (app.air_ship_obj_x != 0) {
				int xwk = app.air_ship_obj_x - app.gchr_x[app.plyIdx];
				int xwk2 = xwk;
				int sintyoku = USER_KEY_BUTTON_MAX / cel_move_cnt;
				if (xwk2 < 0) {
					xwk2 *= -1; sintyoku *= -1;
					app.gchr_muki[app.plyIdx] = 2;
				} else if (xwk2 > 0) {
					app.gchr_muki[app.plyIdx] = 0;
				}
				int pos_x;
				if (xwk2 <= (USER_KEY_BUTTON_MAX / cel_move_cnt)) {
					pos_x = app.air_ship_obj_x;
					app.air_ship_obj_x = 0;
				} else {
					pos_x = app.gchr_x[app.plyIdx] + sintyoku;
				}
				app.gchr_x[app.plyIdx] = app.gchr_object_x[app.plyIdx] = (short)pos_x;
				app.ply_fmov_x[app.plyIdx] = pos_x * (32768 * 2);
			}
			if (app.air_ship_obj_y != 0) {
				int ywk = app.air_ship_obj_y - app.gchr_y[app.plyIdx];
				int ywk2 = ywk;
				int sintyoku = USER_KEY_BUTTON_MAX / cel_move_cnt;
				if (ywk2 < 0) {
					ywk2 *= -1; sintyoku *= -1;
					app.gchr_muki[app.plyIdx] = 1;
				} else if (ywk2 > 0) {
					app.gchr_muki[app.plyIdx] = 3;
				}
				int pos_y;
				if (ywk2 <= (USER_KEY_BUTTON_MAX / cel_move_cnt)) {
					pos_y = app.air_ship_obj_y;
					app.air_ship_obj_y = 0;
				} else {
					pos_y = app.gchr_y[app.plyIdx] + sintyoku;
				}
				app.gchr_y[app.plyIdx] = app.gchr_object_y[app.plyIdx] = (short)pos_y;
				app.ply_fmov_y[app.plyIdx] = pos_y * (32768 * 2);
			}
			// Once both targets are reached and airship_chg_wait has run out, air_ship_ofy moves
			// by air_ship_addy and is clamped to 0..96. At 96 the motion simply stops. At 0,
			// airship_oriru_chk decides the outcome: a result of 0 sends the airship back up, and
			// any other result lands it.
			if ((app.air_ship_obj_x == 0) && (app.air_ship_obj_y == 0)) {
				if (app.airship_chg_wait > 0) {
					app.airship_chg_wait--;
				} else {
					app.air_ship_ofy += app.air_ship_addy;
					if (app.air_ship_ofy <= 0) {
						app.air_ship_ofy = 0;
						int _air_ship_oriru_ret = airship_oriru_chk(app, 0);
						if (_air_ship_oriru_ret == 0) {
							app.air_ship_addy = KEY_DIR_SC_UP;
						} else {
							app.air_ship_addy = 0;
							// Landing when scr_flg[KEY_DIR_23] is 5 stores the player position in
							// character slot 999, scr_hensu[95] and [96], and ride slot 2. Any
							// other landing uses slot 2, scr_hensu[93] and [94], ride slot 1, and
							// also requests map music. These are the same slots, 2 and 999, that
							// the boarding code below tests.
							if (app.scr_flg[KEY_DIR_23] == 5) {
								app.scr_hensu[3] = KEY_DIR_26; /* 船から陸 */
								app.scr_hensu[0] = 1;
								app.scr_hensu[95] = app.gchr_x[999] = app.gchr_x[app.plyIdx];
								app.scr_hensu[96] = app.gchr_y[999] = app.gchr_y[app.plyIdx];
								/* 位置を適切に変更 */
								world_ride_pos_set(app, 2, 0, app.scr_hensu[95]);
								world_ride_pos_set(app, 2, 1, app.scr_hensu[96]);
							} else {
								app.scr_hensu[3] = KEY_DIR_15;	/* 空から陸 */
								app.scr_hensu[0] = 1;
								app.scr_hensu[93] = app.gchr_x[2] = app.gchr_x[app.plyIdx];
								app.scr_hensu[94] = app.gchr_y[2] = app.gchr_y[app.plyIdx];
								/* 位置を適切に変更 */
								world_ride_pos_set(app, 1, 0, app.scr_hensu[93]);
								world_ride_pos_set(app, 1, 1, app.scr_hensu[94]);
								map_bgm_req_set(app);
							}
							// After landing, encounters are reset. If equipment effect 166 is
							// active, cel_move_cnt is set to 2, which halves the per-step distance
							// from this point on.
							encounter_init(app);
							if (soubi_kouka_chk(app, -1, 166) != 0) {
								cel_move_cnt = 2;
							}
						}
					} else if (app.air_ship_ofy >= 96) {
						app.air_ship_ofy = 96;
						app.air_ship_addy = 0;
					}
				}
			}
			return ret;
		}
		// fairy_end_flg set to 2 freezes player control entirely.
		if (app.fairy_end_flg == 2) {
			return ret;
		}
		// While mov_yuka_wait is nonzero, only the fairy return runs. State 1 moves the fairies
		// three times, sets all three targets to the player's position, and advances to state 3.
		// In later states the fairies resting on their targets are counted; a negative
		// scr_hensu[270] counts as all three. When all three have arrived, scr_flg[74], the state
		// and mov_yuka_wait are cleared, and normal control resumes on the next frame.
		if (app.mov_yuka_wait != 0) {
			if (app.fairy_end_flg != 0) {
				// If scr_flg[74] has already been cleared, only the fairy state is reset.
				// mov_yuka_wait stays set, so the frame still returns.
				if (app.scr_flg[74] == 0) {
					app.fairy_end_flg = 0;
				} else if (app.fairy_end_flg == 1) {
					fairy_move_chk(app, app.gchr_spd[app.plyIdx], 0);
					fairy_move_chk(app, app.gchr_spd[app.plyIdx], 0);
					fairy_move_chk(app, app.gchr_spd[app.plyIdx], 0);
					app.fairy_obj_x[0] = app.gchr_x[app.plyIdx];app.fairy_obj_y[0] = app.gchr_y[app.plyIdx];
					app.fairy_obj_x[1] = app.gchr_x[app.plyIdx];app.fairy_obj_y[1] = app.gchr_y[app.plyIdx];
					app.fairy_obj_x[2] = app.gchr_x[app.plyIdx];app.fairy_obj_y[2] = app.gchr_y[app.plyIdx];
					app.fairy_end_flg = 3;
				} else {
					int c = 0;
					if (app.scr_hensu[270] >= 0) {
						for (int i = 0; i < 3; i++) {
							if ((app.fairy_x[i] == app.fairy_obj_x[i]) &&
							    (app.fairy_y[i] == app.fairy_obj_y[i])) {
								c++;
							}
						}
					} else {
						c = 3;
					}
					if (c >= 3) {
						app.scr_flg[74] = 0;
						app.fairy_end_flg = 0;
						app.mov_yuka_wait = 0;
					}
				}
			}
			return ret;
		}
		// The default soft-key layout is restored only when no blocking mode is active. That means
		// no heal prompt, inspection mode, bonus screen, world-map return prompt or trap menu, and
		// the player flags in mask 3072 are clear. A ride map sets sftKeyChg2 to 5, and
		// scr_flg[219] hides the soft keys.
		if (
		  ((app.gchr_flg[app.plyIdx] & 3072) == 0) &&
		  (app.heal_auto_pha == 0) &&
		  (app.libra_mode_flg == 0) &&
		  (app.zenmetu_bonus_item_cnt == 0) &&
		  (app.world_map_ret_flg == 0) &&
		  (app.map_trap_menu_flg == 0)) {
			app.sftKeyChg = 2;
			app.sftKeyChg2 = 0;
			if (world_flg_ride_map_get(app, 0) != 0) {
				app.sftKeyChg2 = 5;
			}
			if (app.scr_flg[219] != 0) {
				app.sftKeyChg = 0;
			}
		}
		// Holding select while the auto-direction option is on cancels jidou_muki, which is the
		// direction the walker falls back on when no key gives one.
		if ((!Scr_lock_chk(app)) && (app.scr_msg_wait == 0) &&
		  (app.sys_save[KEY_DIR_ANA_ALL2] != 0) &&
		  (app.sys_save[KEY_DIR_14] > 1) &&
		  ((app.joy & _KEY_DIR_SELECT) != 0)) {
			app.jidou_muki = -1;
		}
		/* 主人公の移動制御 */
		if (app.menu_open_flg == 1) {
			app.menu_open_cnt++;
			app.menu_open_flg = 2;
		}
		// Full control runs only when gctrl_gchr_think returns 0 and the player has HP left.
		// Otherwise the short else branch at the bottom handles vehicles and the sub character.
		if ((gctrl_gchr_think(app, app.plyIdx, 1) == 0) && (app.gchr_hp[app.plyIdx] > 0)) {
			// next_key_trg injects a key value for exactly one frame. It overwrites joy and joyTrg
			// and is then reset to -1.
			if (app.next_key_trg != -1) {
				app.joy = app.joyTrg = app.next_key_trg;
			}
			app.next_key_trg = -1;
			// The two tests exclude each other. With scr_hensu[299] at zero or below, the position
			// is saved into scr_hensu[251] and [252]; with one or above, the mini map is updated
			// instead.
			if (app.scr_hensu[299] <= 0) {
				app.scr_hensu[251] = app.gchr_x[app.plyIdx];
				app.scr_hensu[252] = app.gchr_y[app.plyIdx];
			}
			if (app.scr_hensu[299] >= 1) {
				mini_map_open_data_set(app, app.plyIdx);
			}
			// The 0x40 and 0x80 bits are the same pair that sliding sets on the player and that
			// the follower logic below copies to the sub character.
			if (app.ply_efe_cnt < 0) {
				app.gchr_flg[app.plyIdx] &= ~(0x40 | 0x80);
			}
			// Holds plyIdx plus one, so a value of 0 never names a character.
			app.scr_flg[10] = (sbyte)(1 + app.plyIdx);
			app.ply_fal_flg = 0;
			// This is a one-shot message: 1 starts event 4, and any other nonzero value starts
			// event KEY_DIR_8 and calls eve_msg_go_chk. Control ends for this frame.
			if (app.iniMesFlg != 0) {
				if (app.iniMesFlg == 1) {
					app.scr_hensu[3] = 4;
				} else {
					app.scr_hensu[3] = KEY_DIR_8;
					eve_msg_go_chk(app);
				}
				app.scr_hensu[0] = 1;
				app.iniMesFlg = 0;
				return ret;
			}
			// 床が破壊された
			if ((app.flo_idx_max > 0) && ply_status_chk(app, 2)) {
				int flo_dis = mov_flo_dis_chk(app, app.plyIdx, 0, 0);
				if (flo_dis > 0) {
					htflg = 1;
					app.sftKeyChg2 = 0;
				}
			}
			// 落とし穴
			if (map_fal_chk(app, app.plyIdx) != 0) {
				if (app.ply_fal_flg != 0) {
					app.ply_fal_flg = 2;
					if ((app.scr_hensu[3700] & 0x2) == 0) {
						app.scr_hensu[3700] |= SYS_KEY_BUTTON_ON;
					}
				} else {
					mov_flo_dis_chk(app, app.plyIdx, 0, 0);
				}
			} else if (app.ply_fal_flg != 0 ||
			          ((app.ply_slw_cnt[app.plyIdx] <= 0) && (app.scr_flg[KEY_DIR_3] != 0))) {
				mod_x = app.gchr_x[app.plyIdx] % (USER_KEY_BUTTON_MAX / cel_move_cnt);
				mod_y = app.gchr_y[app.plyIdx] % (USER_KEY_BUTTON_MAX / cel_move_cnt);
				if (mod_x != 0) {
					app.gchr_x[app.plyIdx] = app.gchr_object_x[app.plyIdx] = (short)(app.gchr_object_x[app.plyIdx] - mod_x);
				}
				if (mod_y != 0) {
					app.gchr_y[app.plyIdx] = app.gchr_object_y[app.plyIdx] = (short)(app.gchr_object_y[app.plyIdx] - mod_y);
				}
			}
			if ((app.ply_slw_cnt[app.plyIdx] <= 0) && (app.scr_flg[KEY_DIR_3] != 0)) {
				app.scr_flg[2] = 0;
			}
			app.worpWalkOld = app.worpWalk;
			// Step-end processing waits for bit 4 of player_walk_end_flg and no pushed character.
			// The walker itself sets this flag only to 1, so bit 4 comes from code outside this
			// method.
			if ((app.pshChr == -1) && ((app.player_walk_end_flg & 4) != 0)) {
				// 歩き終わった
				if (app.worpWalk != 0) {
					if (touch_mov_cel_chk(app, app.plyIdx, 0) != 0) {
						if (app.worpWalk > 2) {
							app.worpWalk = 2;
						}
					}
					app.worpWalk--;
				}
				app.player_walk_end_flg = 0;
				// A dead player ends the frame after the walk flag is cleared, so no contact or
				// encounter is checked.
				if (app.gchr_hp[app.plyIdx] <= 0) {
					return ret;
				}
				app.worp_on_flg = 0;
				if (app.ms_lock_cnt > 0) {
					ans = -1;
				} else {
					// 主人公が足を止めた
					ans = talk_chk(app, app.plyIdx, app.gchr_x[app.plyIdx],
						           app.gchr_y[app.plyIdx], app.gchr_move_muki[app.plyIdx], 0);
					if (ans > 0) {
						if ((app.scr_flg[KEY_DIR_23] != 2)
						    && (app.scr_flg[KEY_DIR_23] != 5)
						    && (app.gchr_char_type[ans] == 11)) {
							ans = -1;
						} else if (((app.scr_flg[KEY_DIR_23] == 2)
						            || (app.scr_flg[KEY_DIR_23] == 5))
						           && (app.gchr_char_type[ans] != 11)) {
							ans = -1;
						} else if (app.gchr_move_type[ans] == KEY_DIR_3) {
							ans = -1;
						}
					}
				}
				// q_ans keeps the raw hit so both tests below can use it. Staying on the character
				// or warp stored in now_hit_chr_num or now_hit_worp_idx cancels the contact.
				// Reaching any other hit clears those records. For example, after an event with
				// character 12, every step on it yields -1 until talk_chk returns something else.
				int q_ans = ans;
				if (ans == app.worp_chr_idx) {
					if (app.now_hit_worp_idx == app.worp_hit_idx) {
						ans = -1;
					}
				} else if ((q_ans < 0) || (q_ans != app.now_hit_chr_num)) {
					app.now_hit_worp_idx = -1;
				}
				if (ans == app.now_hit_chr_num) {
					ans = -1;
				} else if ((q_ans < 0) || (q_ans != app.worp_chr_idx) ||
				           (app.now_hit_worp_idx != app.worp_hit_idx)) {
					app.now_hit_chr_num = -1;
				}
				// bk_talk_id remembers the last character contacted. Losing contact resets it. A
				// contact with the same character, or one tied to it by swt_on_off_chr_chk, is
				// cancelled.
				if (ans < 0) {
					app.bk_talk_id = ans;
					app.makParCnt = 0;
				} else {
					app.scr_move_flg = 4;
					if ((ans == app.bk_talk_id) || (swt_on_off_chr_chk(app, ans, app.bk_talk_id) != 0)) {
						ans = -1;
					}
				}
				if ((ans != -1) && (ans != app.bk_talk_id)) {
					app.bk_talk_id = ans;
					// A character with move type 5 and an image other than 8 does not start an
					// event. If that character is moving, flo_ply_sub_flg is set to 2 instead.
					if ((app.gchr_move_type[ans] == 5) && (app.gchr_image_num[ans] != 8)) {
						if (app.gchr_spd[ans] > 0) {
							app.flo_ply_sub_flg = 2;
						}
						ans = app.bk_talk_id = -1;
					} else {
						if (map_floor_chk(app, app.plyIdx, app.gchr_x[app.plyIdx],
							              app.gchr_y[app.plyIdx], app.gchr_muki[app.plyIdx], 2) != 0) {
							ans = app.bk_talk_id = -1;
						} else {
							app.scr_hensu[11] = (short)app.plyIdx;
							// Move type KEY_DIR_2 starts event 58 with the character in
							// scr_hensu[10]. For other characters, Scr_event_go_chk decides. On
							// success, the next message is locked, auto direction is cleared, and
							// every character except the warp one pulls the player in. The warp
							// character resets bk_talk_id, so the repeat check above cannot cancel
							// it next time.
							if (app.gchr_move_type[ans] == KEY_DIR_2) {
								app.scr_hensu[10] = (short)ans;
								app.scr_hensu[3] = 58; // 誰かに接触
								app.scr_hensu[0] = 1;
							} else if (Scr_event_go_chk(app, (short)ans)) {
								app.msg_next_lock = 1;
								app.ply_plt_cnt = 0;
								app.map_name_pha = 0;
								app.jidou_muki = -1;
								if (ans != app.worp_chr_idx) {
									scr_eve_move_suikomi_req(app, ans, app.plyIdx);
								}
								if (ans == app.worp_chr_idx) {
									app.bk_talk_id = -1;
								}
							} else {
								ans = app.bk_talk_id = -1;
							}
						}
					}
				} else if (app.ply_fal_flg == 2) {
					if (((app.scr_hensu[3700] & 0x5) == 4) ||
					    ((app.scr_hensu[3700] & 0x8) != 0)) {
						// 落し穴から落ちた場合
						ply_act_init(app, app.plyIdx, 9);
						ans = -2;
					}
				} else {
					// あたり判定
					talk_chk(app, app.plyIdx, app.gchr_x[app.plyIdx],
						     app.gchr_y[app.plyIdx], app.gchr_muki[app.plyIdx], 3);
					app.gchr_flg[app.plyIdx] &= ~0x8000;
					if (app.ply_act_flg == -1) {
						encounter_chk(app);
						if ((app.gchr_x[app.plyIdx] % USER_KEY_BUTTON_MAX == 0) &&
						    (app.gchr_y[app.plyIdx] % USER_KEY_BUTTON_MAX == 0)) {
							app.dmg_yuka_chk = 1;
						}
					}
				}
				// The counter runs 1 to 5. On the fifth step end it resets and calls spc_key_set
				// in mode 2.
				app.not_srip_cnt++;
				if (app.not_srip_cnt > 4) {
					app.not_srip_cnt = 0;
					spc_key_set(app, 0, 0, 2);
				}
				// The cobweb timer is checked at the centre of the player's attribute box, not at
				// its corner.
				reg_x = (app.gchr_x[app.plyIdx]) + (app.gchr_atr_size_x[app.plyIdx] / 2);
				reg_y = (app.gchr_y[app.plyIdx]) + (app.gchr_atr_size_y[app.plyIdx] / 2);
				// クモの巣
				cobweb_timer_chk(app, reg_x, reg_y);
				boots_ctrl(app);
			}
			// During a jump, only the buffer flag is handled. Otherwise the talk search runs only
			// when ans is exactly -1 and no map effect is running. Both -2 and world-map effect
			// mode 4 skip it.
			if (((app.scr_hensu[3700] & KEY_DIR_SHARP) != 0) || (app.ply_sub_jmp_flg != 0)) {
				if ((app.scr_hensu[3700] & KEY_DIR_18) == 0) {
					app.ply_buf_chk = 0;
				}
			} else if (ans == -1 && app.map_effect_mode == 0) {
				// Frees the character left over from the last conversation so it stops facing the
				// player.
				if (app.gchr_talk_id != -1) {
					app.gchr_talk_flg[app.gchr_talk_id] = -1;
					app.gchr_talk_id = -1;
				}
				// A preset adjacent character takes priority. Otherwise the search uses the
				// movement direction, then the facing direction if there is no slide. The two can
				// differ because a diagonal move keeps 4..7 as its movement direction but faces 0
				// or 2.
				if (gchr_rinsetu_idx == -1) {
					ans = talk_chk(app, app.plyIdx, app.gchr_x[app.plyIdx],
						           app.gchr_y[app.plyIdx], app.gchr_move_muki[app.plyIdx], 1);
				} else {
					ans = gchr_rinsetu_idx;
				}
				if ((app.ply_srp_cnt == 0) && (ans == -1)) {
					ans = talk_chk(app, app.plyIdx, app.gchr_x[app.plyIdx],
						           app.gchr_y[app.plyIdx], app.gchr_muki[app.plyIdx], 1);
				}
				// ship_btn_ctrl receives the found character or, failing that, a lookup in
				// SYS_KEY_BUTTON_ON mode.
				if (ans == -1) {
					ship_btn_ctrl(app, talk_chk(app, app.plyIdx, app.gchr_x[app.plyIdx],
						                           app.gchr_y[app.plyIdx], app.gchr_move_muki[app.plyIdx], SYS_KEY_BUTTON_ON));
				} else {
					ship_btn_ctrl(app, ans);
				}
				// Because && binds tighter than ||, this reads as: think count is zero, or
				// tnk_act_chk holds and no character is being pushed.
				if ((app.gchr_think_cnt[app.plyIdx] == 0) || (tnk_act_chk(app, app.plyIdx)) && (app.pshChr == -1)) {
					// During message waits 3 and 9, a select press on the looping character ends
					// its loop. genFlg is cleared, so the player does not walk this frame.
					if ((app.move_lop_chr >= 0) &&
					    ((app.scr_msg_wait == 3) || (app.scr_msg_wait == 9)) &&
					    ((app.joyTrg & _KEY_DIR_SELECT) != 0)) {
						ans = chr_touch_chk(app, app.plyIdx, app.gchr_x[app.plyIdx],
							                   app.gchr_y[app.plyIdx]);
						if (ans == app.move_lop_chr) {
							move_lop_end_set(app, app.move_lop_chr);
						}
						app.genFlg = 0;
					} else if ((app.scr_msg_wait == 0) && (app.play_lock_cnt == 0) &&
					           (app.ply_efe_cnt < 0)) {
						shared_data.sys_window_flg |= KEY_DIR_2;
						// If more than one timer tick passed since the last time through here, one
						// more is added. For example, old 100 and now 103 gives 104, which then
						// becomes the new old value.
						int diff = (int)(game_synch_timer - game_synch_timer_old);
						if (diff > 1) {
							game_synch_timer++;
						}
						game_synch_timer_old = game_synch_timer;
						app.genFlg = 0;
						// For character 1, a trigger in mask 201326592 with no move lock is turned
						// into _KEY_DIR_17 and clears ply_nor_skill_button.
						if ((app.plyIdx == 1) && ((app.joyTrg & 201326592L) != 0) &&
						    (app.move_add_lock == 0)) {
							app.ply_nor_skill_button = 0;
							app.joyTrg |= _KEY_DIR_17;
						}
						// With sys_save[KEY_DIR_SC_DN] at 0, holding any 67108864 bit hides mask
						// 201326592 from all four words. This mask includes the 67108864 bit.
						// While held, ply_up_cnt counts up to KEY_DIR_6; on the frame it reaches
						// that value with no vehicle, 16777216 is injected once. After release, a
						// nonzero count is cleared and, for character 0, 67108864 is injected into
						// joyTrg and joy.
						if (app.sys_save[KEY_DIR_SC_DN] == 0) {
							if (((app.joy | app.joyTrg | app.joyAddTrg | app.joyAdd) & 67108864L) != 0) {
								app.joy &= ~201326592L;
								app.joyTrg &= ~201326592L;
								app.joyAddTrg &= ~201326592L;
								app.joyAdd &= ~201326592L;
								if (app.ply_up_cnt < KEY_DIR_6) {
									app.ply_up_cnt++;
									if ((app.ply_up_cnt == KEY_DIR_6) && (app.scr_flg[KEY_DIR_23] == 0)) {
										app.joy |= 16777216L;
										app.joyTrg |= 16777216L;
										app.joyAddTrg |= 16777216L;
										app.joyAdd |= 16777216L;
									}
								}
							} else if (app.ply_up_cnt > 0) {
								app.ply_up_cnt = 0;
								if (app.plyIdx == 0) {
									app.joyTrg |= 67108864L;
									app.joy |= 67108864L;
								}
							}
						} else {
							app.joy &= ~67108864L;
							app.joyTrg &= ~67108864L;
							app.joyAddTrg &= ~67108864L;
							app.joyAdd &= ~67108864L;
							if ((app.joyTrg & 134217728L) != 0) {
								app.joy |= 67108864L;
								app.joyTrg |= 67108864L;
								app.joyAddTrg |= 67108864L;
								app.joyAdd |= 67108864L;
							} else if ((app.joyTrg & _KEY_DIR_14) != 0) {
								app.joy |= 16777216L;
								app.joyTrg |= 16777216L;
								app.joyAddTrg |= 16777216L;
								app.joyAdd |= 16777216L;
							}
						}
						// For character 0, a select trigger while scr_hensu[3700] has
						// KEY_DIR_SC_UP is turned into a 67108864 trigger. Bit 1024 is removed
						// from joyTrg.
						if ((app.plyIdx == 0) && ((app.joyTrg & _KEY_DIR_SELECT) != 0) &&
						    ((app.scr_hensu[3700] & KEY_DIR_SC_UP) != 0)) {
							app.joyTrg &= ~1024L;
							app.joyTrg |= 67108864L;
						}
						// During these states the switch mask 566231040 is stripped, and
						// chg_not_cnt is set to 5. Since the decrement below runs on the same
						// frame, switching stays blocked this frame and for four more frames
						// (counts 4, 3, 2, 1).
						if (((app.scr_hensu[3700] & 76) != 0) || (app.ply_act_flg == 3) ||
						    (app.ply_act_flg == 2) || (app.scr_flg[1702] != 0)) {
							app.joyTrg &= ~566231040L;
							app.joyAddTrg &= ~566231040L;
							app.joyAdd &= ~566231040L;
							app.chg_not_cnt = 5;
						}
						if (app.chg_not_cnt > 0) {
							app.joyTrg &= ~566231040L;
							app.joyAddTrg &= ~566231040L;
							app.joyAdd &= ~566231040L;
						}
						// カウントを減らしていく
						if (app.chg_not_cnt > 0) {
							app.chg_not_cnt--;
						}
						if ((app.movKey == 0) && (app.worpWalk == 0) &&
						  ((app.joy & DEF_KEY_MOVE) == 0)) {
							shared_data.menuKeyChk = _KEY_DIR_SOFT1;
						}
						// While zoomed, any trigger in mask 230144 only resets the zoom and is
						// consumed.
						if ((layer_zoom[1] != 1.0f) && ((app.joyTrg & 230144L) != 0)) {
							efe_set(app, KEY_DIR_7, 3, 100, 0, 0);
							pinch_flg = 0;
							app.joyTrg &= ~230144L;
						}
						// Heal prompt: phase 1 is the question, and joyCnt bits 9 flip selAsk
						// between 0 and 1. A confirm trigger in phase 1 without _KEY_DIR_SOFT1
						// runs hp_auto_heal when _KEY_DIR_4 is pressed or selAsk is 0. The result
						// picks phase 3 for 1, phase 4 for 2, and phase 2 otherwise. Any other
						// confirm, including in phases 2 to 4, returns to phase 0.
						if (app.heal_auto_pha != 0) {
							if ((app.joyCnt & 9L) != 0) {
								snd_req_sub(app, KEY_DIR_8, 1);
								app.selAsk = (app.selAsk + 1) & 1;
							} else if ((app.joyTrg & 263424L) != 0) {
								if (((app.joyTrg & _KEY_DIR_SOFT1) == 0) && (app.heal_auto_pha == 1)) {
									snd_req_sub(app, KEY_DIR_9, 1);
									if (((app.joyTrg & (_KEY_DIR_4)) != 0) || (app.selAsk == 0)) {
										int result = hp_auto_heal(app);
										app.heal_auto_pha = 2;
										if (result == 1) {
											app.heal_auto_pha = 3;
										} else if (result == 2) {
											app.heal_auto_pha = 4;
										}
									} else {
										app.heal_auto_pha = 0; //全回復やめる
									}
								} else {
									snd_req_sub(app, KEY_DIR_9, 1);
									app.heal_auto_pha = 0; //全回復やめる
								}
							} else if ((app.heal_auto_pha == 1) && ((app.joyTrg & _KEY_DIR_5) != 0)) {
								snd_req_sub(app, KEY_DIR_9, 1);
								app.heal_auto_pha = 0; //全回復やめる
							}
							// Back in phase 0, the soft keys are restored and ply_next_pos_wait is
							// set to 5.
							if (app.heal_auto_pha == 0) { //全回復終了
								app.sftKeyChg = 2;
								if (world_flg_ride_map_get(app, 0) != 0) {
									app.sftKeyChg2 = 5;
								}
								app.ply_next_pos_wait = 5;
							}
						} else if (app.libra_mode_flg != 0) {
							// この間はキー操作を受け付けない
						} else if ((app.movKey == 0) && (app.ply_next_pos_x == -1) && (app.ply_next_pos_y == -1) && ((app.joy & _KEY_DIR_22) != 0)) {
							if ((app.joyTrg & _KEY_DIR_22) != 0) {
								snd_req_sub(app, KEY_DIR_9, 1);
								app.menu_open_flg = 0;
								sys_key_req_init();
							}
						} else if (app.world_map_ret_flg != 0) {
							if (app.world_map_ret_flg == 1) {
								if ((app.joyCnt & 192L) != 0) {
									snd_req_sub(app, KEY_DIR_8, 1);
									app.selAsk = (app.selAsk + 1) & 1;
								} else if ((app.joyTrg & 263424L) != 0) {
									if ((app.joyTrg & _KEY_DIR_SOFT1) == 0) {
										snd_req_sub(app, KEY_DIR_9, 1);
										if (((app.joyTrg & (_KEY_DIR_4)) != 0) || (app.selAsk == 0)) {
											app.world_map_ret_flg = 2;
											efe_set(app, KEY_DIR_SC_UP, 4, 9999, 9999, 0);
											app.map_effect_mode = 4;
										} else {
											app.world_map_ret_flg = 0; //クエストやめる
										}
									} else {
										snd_req_sub(app, KEY_DIR_9, 1);
										app.world_map_ret_flg = 0; //クエストやめる
									}
								} else if ((app.joyTrg & _KEY_DIR_5) != 0) {
									snd_req_sub(app, KEY_DIR_9, 1);
									app.world_map_ret_flg = 0; //クエストやめる
								}
								if (app.world_map_ret_flg == 0) { //クエストやめる終了
									app.sftKeyChg = 2;
									if (world_flg_ride_map_get(app, 0) != 0) {
										app.sftKeyChg2 = 5;
									}
									app.ply_next_pos_wait = 5;
								}
							}
						} else if ((app.movKey == 0) && (app.ply_next_pos_x == -1) && (app.ply_next_pos_y == -1) &&
						           (((app.joy & _KEY_DIR_SOFT1) != 0) || ((app.joyTrg & _KEY_DIR_SOFT1) != 0)) &&
						           (app.scr_flg[219] == 0)) {
							if ((app.joyTrg & _KEY_DIR_SOFT1) != 0) {
								snd_req_sub(app, KEY_DIR_9, 1);
								app.mnuFlg = KEY_DIR_18;
								app.sftKeyChg2 = 0;
								app.sftKeyChg = 0;
								app.scr_hensu[7] = 1;
								app.selMnu = 0;
								draw_2d_req_init(app);
								syuukaku_time_err_chk(app);
								sel_ctrl_sub_init(app, 2, app.selMnu, KEY_DIR_SC_UP, 3, 1);
								app.scr_hensu[294] = app.gchr_object_x[app.plyIdx];
								app.scr_hensu[295] = app.gchr_object_y[app.plyIdx];
								app.scr_hensu[1110] = app.gchr_muki[app.plyIdx];
								app.cur_col = 0;
								app.show_stat_sel = 0;
								app.show_chr = 0;
								app.show_skill_flg = 0;
								app.show_chr_sel = 0;
								app.sub_menu_flg = 0;
								app.item_chg_flg = 0;
								app.player_max = (sbyte)player_num_get(app);
								app.map_name_pha = 0;
								app.show_item_sel = 0;
								app.show_quest_sel = 0;
								app.jidou_muki = -1;
								app.genCnt = 0;
								app.menu_btl_flg = 0;
								app.menu_open_flg = 0;
								app.menu_spe_job_flg = 0;
								app.menu_act_time = -1;
								app.sub_cock_draw_cancel_flg = 0;
								app.menu_title = "MENU";
								shared_data.key_spr_not_draw = 1;
								cock_half_wait_init(app);
								ply_next_pos_init(app);
								sp_chr_save(app, app.scr_hensu[299], app.scr_hensu[300]);
								app.top_change_menu_flg = 0;
							}
						} else if ((app.movKey == 0) && (app.ply_next_pos_x == -1) && (app.ply_next_pos_y == -1) && (app.sys_save[KEY_DIR_ALL] != 0) && (app.menu_open_flg == 2) && ((app.joy & _KEY_DIR_2) != 0)) {
							if (((app.joyTrg & _KEY_DIR_2) != 0) && (app.scr_flg[KEY_DIR_1] == 0) && (app.scr_hensu[261] == 0) && (app.btl_jump == 0)) {
								snd_req_sub(app, KEY_DIR_9, 1);
								app.mnuFlg = KEY_DIR_SHARP;
								app.sftKeyChg2 = 0;
								app.scr_hensu[7] = 1;
								app.scr_hensu[294] = app.gchr_object_x[app.plyIdx];
								app.scr_hensu[295] = app.gchr_object_y[app.plyIdx];
								app.scr_hensu[1110] = app.gchr_muki[app.plyIdx];
								app.selMnu = KEY_DIR_SC_UP;
								app.selSys = 0;
								app.player_max = (sbyte)player_num_get(app);
								app.map_name_pha = 0;
								app.itemIdxSta = 0;
								app.itemIdx = 0;
								app.show_stat_sel = 0;
								app.show_chr = 0;
								app.selGrp = 0;
								app.selCurPos = -1;
								app.selCurSubPos = -1;
								app.item_use_mode = 0;
								app.use_item_num = -1;
								app.use_item_chr = -1;
								app.selEqu = 0;
								app.selUse = 0;
								app.selSubMnu = 0;
								app.jidou_muki = -1;
								app.menu_act_time = -1;
								app.sub_cock_draw_cancel_flg = 0;
								app.scut_save_flg = 1;
								shared_data.key_spr_not_draw = 1;
								cock_half_wait_init(app);
								draw_2d_req_init(app);
								ply_next_pos_init(app);
								menu_save_init(app);
								app.sftKeyChg = 0;
								app.menu_open_flg = 0;
								sys_key_req_init();
							}
						} else if ((app.movKey == 0) && (app.ply_next_pos_x == -1) && (app.ply_next_pos_y == -1) && (app.menu_open_flg == 2) && (((app.joy & _KEY_DIR_3) != 0) || hp_history_btn_chk(1))) {
							if (app.sys_save[KEY_DIR_15] != 0) {
								if (((app.joyTrg & _KEY_DIR_3) != 0) || hp_history_btn_chk(1)) {
									if (app.heal_auto_pha == 0) {
										snd_req_sub(app, KEY_DIR_9, 1);
										app.heal_auto_pha = 1;
										app.selAsk = 0;
										ply_next_pos_init(app);
										app.sftKeyChg = 3;
										app.sftKeyChg2 = 0;
										app.map_name_pha = 0;
										app.menu_open_flg = 0;
									}
								}
							}
						} else if ((app.movKey == 0) && (app.ply_next_pos_x == -1) && (app.ply_next_pos_y == -1) && (app.menu_open_flg == 2) && ((app.joy & _KEY_DIR_21) != 0)) {
							if ((app.joyTrg & _KEY_DIR_21) != 0) {
								ply_next_pos_init(app);
							}
						} else if ((app.movKey == 0) && (app.ply_next_pos_x == -1) && (app.ply_next_pos_y == -1) && (((app.joy & _KEY_DIR_1) != 0) || (hp_history_btn_chk(2)))) {
							if (app.sys_save[70] != 0 && ad_disable_chk() == false) {
								if (((app.joyTrg & _KEY_DIR_1) != 0) || (hp_history_btn_chk(2))) {
									snd_req_sub(app, KEY_DIR_9, 1);
									app.mnuFlg = KEY_DIR_SHARP;
									app.sftKeyChg2 = 0;
									app.scr_hensu[7] = 1;
									app.scr_hensu[294] = app.gchr_object_x[app.plyIdx];
									app.scr_hensu[295] = app.gchr_object_y[app.plyIdx];
									app.scr_hensu[1110] = app.gchr_muki[app.plyIdx];
									app.selMnu = 11;
									app.player_max = (sbyte)player_num_get(app);
									app.map_name_pha = 0;
									app.itemIdxSta = 0;
									app.itemIdx = 0;
									app.show_stat_sel = 0;
									app.show_chr = 0;
									app.selGrp = 0;
									app.selSys = 0;
									app.selCurPos = -1;
									app.selCurSubPos = -1;
									app.item_use_mode = 0;
									app.use_item_num = -1;
									app.use_item_chr = -1;
									app.selEqu = 0;
									app.selUse = 0;
									app.selSubMnu = 0;
									app.jidou_muki = -1;
									app.menu_act_time = -1;
									app.sub_cock_draw_cancel_flg = 0;
									app.scut_kakin_flg = 1;
									shared_data.key_spr_not_draw = 1;
									cock_half_wait_init(app);
									ply_next_pos_init(app);
									menu_koukoku_clear_init(app);
									app.cptDrw &= ~67108864;
									app.sftKeyChg = 0;
								}
							}
						} else if ((app.movKey == 0) && (app.ply_next_pos_x == -1) && (app.ply_next_pos_y == -1) && ((app.joy & 154618822656L) != 0)) {
							// Toggles sys_save[65] and writes sys_save through data_idx_save. 1
							// becomes 2, and any other value, including 0, becomes 1. A map must
							// be loaded and all_img[57] must be set.
							if ((app.map_size_x != 0) && (shared_data.all_img[57] != -1) &&
							    ((app.joyTrg & 154618822656L) != 0)) {
								snd_req_sub(app, KEY_DIR_9, 1);
								if (app.sys_save[65] == 1) {
									app.sys_save[65] = 2;
								} else {
									app.sys_save[65] = 1;
								}
								data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
							}
						} else if ((app.movKey == 0) && ((app.scr_hensu[3700] & 0x1) == 0) &&
						           (app.scr_hensu[269] >= 0) && (app.scr_hensu[269] < 2) &&
						           (app.scr_hensu[270] >= 0) && (app.scr_hensu[270] < 2) &&
						           (app.ply_fal_flg != 2) && (app.last_sepa_cnt == 0) &&
						           ((app.joyAddTrg | app.joyAdd) & 16777216L) == 16777216L) {
							if (((app.scr_hensu[3700] & 0x2) != 0) &&
							    (chr_dis_get(app, app.plyIdx, app.ply_sub_num, 0) < USER_KEY_BUTTON_MAX)) {
								app.scr_hensu[3700] &= ~0x2; /* 浮いてなくする */
								app.ply_sub_mov_flg = 0;
								app.last_sepa_cnt = 7;
								snd_req_sub(app, KEY_DIR_9, 1);
							} else if ((app.scr_hensu[3700] & 0x2) == 0) {
								/* ジャンプ */
								ply_act_init(app, app.plyIdx, 8);
								app.gchr_muki[app.ply_sub_num] = 3;
								app.last_sepa_cnt = 7;
								snd_req_sub(app, KEY_DIR_9, 1);
							}
							app.chg_key_flg = 0;
							app.chg_key_flgw = 7;
						}
						// システムメニュー
						else if ((app.movKey == 0) && ((app.joyTrg & _KEY_DIR_MENU) != 0)) {
							snd_req_sub(app, KEY_DIR_8, 1);
							app.magSelFlg = 1;
							ply_efe_draw_clr(app);
							app.map_name_pha = 0;
							app.sftKeyChg = 3; app.sftKeyChg2 = 0;
							shared_data._selNum = -1;
							shared_data.syswindow_key_on_wait = 1;
							shared_data.sys_window_flg &= ~0x10;
						} else if ((app.movKey == 0) && (app.ply_next_pos_x == -1) && (app.ply_next_pos_y == -1) &&
						           ((app.menu_open_flg == 0) || ((app.menu_open_flg == 2) && (app.sys_save[KEY_DIR_MAX] != 0))) &&
						           ((app.joy & 512L) != 0)) {
							if (((app.joyTrg & 512L) != 0) || ((app.joyTrg & _KEY_DIR_SELECT) != 0)) {
								if (app.menu_open_flg == 0) {
									app.selMnu = 4;
									app.menu_open_flg = 1;
									app.menu_open_cnt = 0;
								} else {
									snd_req_sub(app, KEY_DIR_9, 1);
									efe_set(app, 14, 5, 0, 0, 0);
									app.efe_end_next_pha = KEY_DIR_26;
									app.bk_gamPha = app.gamPha;
									app.jidou_muki = -1;
									ply_next_pos_init(app);
									app.sftKeyChg = 3; app.sftKeyChg2 = 0;
									app.map_name_pha = 0;
									app.menu_open_flg = 0;
								}
							}
						} else if ((app.movKey == 0) && (app.worpWalk == 0) && (app.last_sepa_cnt == 0) &&
						           (((app.joyAddTrg & 566231040L) == _KEY_DIR_8) ||
						            ((app.joyAddTrg & 566231040L) == _KEY_DIR_9) ||
						            ((app.joyAddTrg & 566231040L) == _KEY_DIR_15))) {
							// 操作キャラ切り替え系
							app.chg_key_flg = 0;
							app.chg_key_flgw = 5;
							if (((app.scr_hensu[3700] & USER_KEY_BUTTON_MAX) == 0) &&
							    (app.scr_hensu[269] >= 0) && (app.scr_hensu[269] < 2) &&
							    (app.scr_hensu[270] >= 0) && (app.scr_hensu[270] < 2) &&
							    (app.scr_flg[1702] == 0)) {
								if (((app.joyTrg & 16777216L) != 0) &&
								    (((app.scr_hensu[3700] & 0x5) == 4) ||
								     ((app.scr_hensu[3700] & 0x8) != 0))) {
									if (htflg == 0) {
										app.last_sepa_cnt = 6;
										ply_act_init(app, app.plyIdx, 9);
										snd_req_sub(app, KEY_DIR_9, 1);
										app.joyTrg = app.joy = app.joyAdd = app.joyAddTrg = 0;
									}
								} else if ((app.scr_hensu[3700] & 0x1) == 0) {
									if ((app.plyIdx == 0 && ((app.joyAddTrg & _KEY_DIR_9) != 0)) ||
									    (app.plyIdx == 1 && ((app.joyAddTrg & _KEY_DIR_8) != 0)) ||
									    ((app.joyAddTrg & _KEY_DIR_15) != 0)) {
										app.last_sepa_cnt = 6;
										ply_main_chg(app);
										if (app.continue_flg != 2) {
											sp_chr_save(app, app.scr_hensu[299], app.scr_hensu[300]);
										} else {
											app.last_sepa_cnt = KEY_DIR_6;
										}
										app.joyTrg = app.joy = app.joyAdd = app.joyAddTrg = 0;
										snd_req_sub(app, KEY_DIR_9, 1);
										ret = 10;
									}
								}
							}
						// 普通の操作系
						} else if ((app.movKey == 0) &&
						           (((app.joyTrg & 2348810240L) != 0) ||
						            ((app.joy & _KEY_DIR_SELECT) != 0) ||
						            ((app.ply_next_talk_id != -1) &&
						             (app.ply_next_talk_id == ans) &&
						             ((app.gchr_x[app.plyIdx] % USER_KEY_BUTTON_MAX) == 0) &&
						             ((app.gchr_y[app.plyIdx] % USER_KEY_BUTTON_MAX) == 0)) ||
						            (app.magTrg != 0) || (app.mag_atk_cnt != 0))) {
							if (layer_zoom[1] != 1.0f) {
								efe_set(app, KEY_DIR_7, 3, 100, 0, 0);
								pinch_flg = 0;
								if ((app.ply_next_pos_x != -1) ||
								    (app.ply_next_pos_y != -1)) {
									ply_next_pos_init(app);
								}
							} else {
								bool aux = false;
								app.genFlg = 1;
								app.chg_key_flg = 0;
								app.chg_key_flgw = 5;
								// An action trigger by character 0 targets the contacted character
								// only for types 3, 8 and 10, or type 1 with flag 0x8 clear and
								// gchr_dmg at -1. The weight's last digit must also be nonzero:
								// weight 23 qualifies and weight 20 does not.
								if ((app.joyTrg & 67108864L) != 0) {
									if ((ans != -1) && (app.plyIdx == 0)) {
										if ((app.gchr_char_type[ans] == 3) ||
										    (app.gchr_char_type[ans] == 8) ||
										    (app.gchr_char_type[ans] == 10) ||
										    ((app.gchr_char_type[ans] == 1) && ((app.gchr_flg[ans] & 0x8) == 0)
										        && (app.gchr_dmg[ans] == -1))) {
											if (((app.gchr_weight[ans] % 10)) > 0) {
												act_target = ans;
											}
										}
									}
								}
								/* カーソルまたはAボタン(E)で会話 */
								else if (((app.joyNowTrg & _KEY_DIR_SELECT) != 0) ||
								         ((app.ply_next_talk_id != -1) && (app.ply_next_talk_id == ans))) {
									app.jidou_muki = -1;
									if ((ans != -1) && (app.scr_flg[KEY_DIR_23] == 0)) {
										/* 会話対象が決まっているので */
										if ((ans != -1) && (gchr_rinsetu_idx != -1)) {
											// Only adjacency type 2 turns the player toward the
											// partner. The adjacency is then consumed.
											switch (app.gchr_spc_type[gchr_rinsetu_idx]) {
											case 1: /* 常に話しかける方向を変えない */
											default:
												break;
											case 2: /* 常に話しかける方向に自分の向きを変える */
												app.gchr_muki[app.plyIdx] =
												  (sbyte)talk_dir_chk(app, app.plyIdx, ans);
												break;
											}
											gchr_rinsetu_idx = -1;
										}
										app.scr_hensu[11] = (short)app.plyIdx;
										// When the event starts, walking stops for this frame and
										// the partner records talk_dir_chk in gchr_talk_flg. The
										// player faces that value plus 2 wrapped to 0..3: 1 gives
										// 3 and 2 gives 0. If the partner has no direction (-1),
										// the player turns toward it with move_muki_get, but only
										// when the movement and facing directions differ.
										aux = Scr_event_go_chk(app, (short)ans);
										if (aux) {
											app.genFlg = 0;
											app.gchr_talk_id = ans;
											app.gchr_talk_flg[ans] = (sbyte)talk_dir_chk(app, ans, app.plyIdx);
											if (app.gchr_talk_flg[ans] != -1) {
												app.gchr_muki[app.plyIdx] =
												  (sbyte)(((app.gchr_talk_flg[ans] + 2) & 3));
											} else {
												if (app.gchr_move_muki[app.plyIdx] !=
												    app.gchr_muki[app.plyIdx]) {
													sbyte muki = move_muki_get(app,
														              app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_x[ans],
														              app.gchr_y[ans]);
													app.gchr_move_muki[app.plyIdx] = muki;
													app.gchr_muki[app.plyIdx] = muki;
												}
											}
											app.map_name_pha = 0;
										}
									}
									/* 立ってる位置（乗ってるもの）で会話イベント起動 */
									else if (app.scr_flg[KEY_DIR_23] == 0) {
										// Without a talk partner and with no vehicle, the cell
										// under the player is checked. An empty cell next to an
										// airship spot, or character 2 on ride map 2, boards the
										// airship. Character 999 on ride map 3 boards the other
										// craft. Boarding sets the upward speed, and the airship
										// block above then runs every frame.
										ans = talk_chk(app, app.plyIdx, app.gchr_x[app.plyIdx],
											           app.gchr_y[app.plyIdx],
											           app.gchr_move_muki[app.plyIdx], SYS_KEY_BUTTON_ON);
										if (ans == -1) {
											if (chk_air_ship_chg(app)) {
												app.scr_hensu[3] = KEY_DIR_14; /* 船に乗る */
												app.scr_hensu[0] = 1;
												app.air_ship_ofy = 0;
												app.air_ship_addy = KEY_DIR_SC_UP;
											}
										}
										/* 飛行船 */
										if ((ans == 2) && (world_flg_ride_map_get(app, 2) != 0)) {
											app.scr_hensu[3] = KEY_DIR_14; /* 船に乗る */
											app.scr_hensu[0] = 1;
											app.air_ship_ofy = 0;
											app.air_ship_addy = KEY_DIR_SC_UP;
											app.jidou_muki = -1;
										}
										/* 空中城 */
										else if ((ans == 999) && (world_flg_ride_map_get(app, 3) != 0)) {
											app.scr_hensu[3] = KEY_DIR_25; /* 空中城に乗る */
											app.scr_hensu[0] = 1;
											app.air_ship_ofy = 0;
											app.air_ship_addy = KEY_DIR_SC_UP;
											app.jidou_muki = -1;
										}
									} else if (app.scr_flg[KEY_DIR_23] == 1) {
										// Leaving ship mode 1 starts event KEY_DIR_13 and stores
										// the position in character slot 1, scr_hensu[253] and
										// [254], and ride slot 0.
										if (ship_oriru_chk(app) != 0) {
											app.scr_hensu[3] = KEY_DIR_13;
											app.scr_hensu[0] = 1;
											app.scr_hensu[253] = app.gchr_x[1] = app.gchr_x[app.plyIdx];
											app.scr_hensu[254] = app.gchr_y[1] = app.gchr_y[app.plyIdx];
											world_ride_pos_set(app, 0, 0, app.scr_hensu[253]);
											world_ride_pos_set(app, 0, 1, app.scr_hensu[254]);
											app.jidou_muki = -1;
										}
									} else if (app.scr_flg[KEY_DIR_23] == 2) {
										if (airship_oriru_chk(app, 2) != 0) {
											airship_ori_pos_hosei(app);
											// A descent speed of -12 makes the airship block lower
											// the offset each frame. From 96 it takes 8 frames to
											// reach 0, and then airship_oriru_chk decides whether
											// to land.
											app.air_ship_addy = -12;
											app.jidou_muki = -1;
										}
									} else if (app.scr_flg[KEY_DIR_23] == 5) {
										if (rikka_oriru_chk(app, 2) != 0) {
											airship_ori_pos_hosei(app);
											app.air_ship_addy = -12;
											app.jidou_muki = -1;
										}
									}
								}
								/* あたりチェック（会話イベントが起動したかどうか） */
								if (!aux && app.ply_fal_flg != 2) {
									int i;
									if (app.ply_act_num > 0) {
										act_target = app.ply_act_num;
									} else if (act_target < 0) {
										act_target = app.ply_sub_num;
									}
									if ((app.joyTrg & 67108864L) != 0) /* Aボタン */
									{
										if ((app.plyIdx != 1) && (app.mag_atk_cnt == 0) && (i = ply_act_chk(app, act_target)) > 0) {
											ply_act_init(app, act_target, i);
										}
									}
									app.spCnt = 0;
								}
							}
						} else if ((app.gchr_flg[app.plyIdx] & SYS_KEY_BUTTON_MOVE_END) == 0) {
							app.genFlg = 1;
							if (app.q_save_flg) {
								q_save(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_muki[app.plyIdx]);
								app.q_save_flg = false;
							}
						}
					} else {
						app.genFlg = 1;
						if (((app.gchr_flg[app.plyIdx] & 3072) == 0) && (app.play_lock_cnt == 0)) {
							if ((app.movKey == 0) && (app.q_save_flg)) {
								q_save(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_muki[app.plyIdx]);
								app.q_save_flg = false;
							}
						}
					} //移動制御ここまで
					if (app.genFlg == 1) {
						// 通常の移動処理
						app.gchr_think_cnt[app.plyIdx] = 0;
						next_muki = -1;
						// The base speed is one step. It is doubled by speed_max_chk unless the
						// player is floating with the follower, warp-walking, script-locked or
						// pushing. Ship mode 1 always keeps one step.
						play_spd = USER_KEY_BUTTON_MAX / cel_move_cnt;
						if (((app.scr_hensu[3700] & 0x2) == 0) ||
						    ((app.scr_hensu[3700] & 0x80) == 0)) {
							if ((app.worpWalk == 0) && (!Scr_lock_chk(app)) && (app.pshChr == -1)) {
								if (speed_max_chk(app) != 0) {
									play_spd *= 2;
								}
							}
						}
						if (app.scr_flg[KEY_DIR_23] != 0) {
							play_spd = USER_KEY_BUTTON_MAX / cel_move_cnt * 2;
							if ((app.sys_save[KEY_DIR_10] & KEY_DIR_1) != 0) {
								play_spd = USER_KEY_BUTTON_MAX / cel_move_cnt * 2;
							}
							if ((app.scr_flg[KEY_DIR_23] & 0xff) == 1) {    // 船移動中は歩行速度変更不可
								play_spd = USER_KEY_BUTTON_MAX / cel_move_cnt;
							}
						}
						// Analog direction bits are used only when no digital direction is held.
						if (((app.joy & DEF_KEY_MOVE) == 0) && (chk_real_ana_key & DEF_KEY_MOVE) != 0) {
							app.joy |= chk_real_ana_key & DEF_KEY_MOVE;
						}
						app.ply_srp_cnt = 0;
						// A forced warp walk keeps the current facing and holds joy_wait at 3 or
						// more.
						if (app.worpWalk != 0) {
							next_muki = app.gchr_muki[app.plyIdx];
							if (app.joy_wait < 3) {
								app.joy_wait = 3;
							}
						} else {
							if (app.play_lock_cnt == 0) {
								if ((app.movKey == 0) && (pinch_flg == 0) &&
								    ((app.joy & 50176L) == 0)) {
									app.itemIdx = app.itemIdxSta = 0;
									app.player_walk_end_flg_bk = 0;
									chk_ply_spc_ctrl(app);
									shared_data.sys_window_flg |= KEY_DIR_2;
									int k;
									// k keeps only the direction bits that are newly pressed this
									// frame. For example, old 0x40 and now 0x41 gives k 0x01. In
									// touch modes (option 1 or less), a new key press cancels a
									// pending destination and zeroes the input, and
									// touch_pos_chg_key may turn the destination into k.
									if (app.sys_save[KEY_DIR_14] > 1) {
										k = (int)((app.joy ^ app.mov_joy_old) & app.joy & DEF_KEY_MOVE);
									} else {
										k = (int)((app.joy ^ app.mov_joy_old) & app.joy & DEF_KEY_MOVE);
										if (k != 0) {
											if ((app.ply_next_pos_x != -1) || (app.ply_next_pos_y != -1)) {
												k = 0;
												app.joy = 0;
												app.mov_joy_old = 0;
											} else {
												route_move = 0;
											}
										}
										touch_pos_chg_key(app, ref k, play_spd);
										if ((app.ply_next_pos_x != -1) || (app.ply_next_pos_y != -1)) {
											app.jidou_muki = -1;
										}
									}
									// While zoomed, movement input only resets the zoom. If a menu
									// request is pending, movement cancels the request instead of
									// moving.
									if (((k != 0) || ((app.sys_save[KEY_DIR_14] <= 1) && (touch_pos_x[0] != -1))) &&
									    (layer_zoom[1] != 1.0f)) {
										k = 0;
										app.joy = 0;
										efe_set(app, KEY_DIR_7, 3, 100, 0, 0);
										pinch_flg = 0;
										if ((app.ply_next_pos_x != -1) || (app.ply_next_pos_y != -1)) {
											ply_next_pos_init(app);
										}
									} else if (((k != 0) || ((app.sys_save[KEY_DIR_14] <= 1) && (touch_pos_x[0] != -1))) &&
									           (app.menu_open_flg > 0)) {
										app.menu_open_flg = 0;
									} else if (((k & (DEF_KEY_MOVE)) == 0) &&
									    ((app.joy & DEF_KEY_MOVE) != 0) &&
									    ((app.mov_joy_old & (DEF_KEY_MOVE)) == (app.joy & DEF_KEY_MOVE))) {
										next_muki = app.mov_vec;
									} else {
										// Diagonal pairs come from held and new bits together,
										// while single directions need a new press. 0x80 with 0x01
										// gives 5, with 0x08 gives 6. 0x40 with 0x01 gives 4, with
										// 0x08 gives 7. Singles give 2, 0, 1 and 3 for 0x80, 0x40,
										// 0x01 and 0x08.
										int usr = (int)(((app.mov_joy_old & app.joy) | k) & (DEF_KEY_MOVE));
										if (
										  ((usr & 0x80) != 0) &&
										  ((usr & 0x01) != 0)) {
											next_muki = 5;
										} else if (
										  ((usr & 0x80) != 0) &&
										  ((usr & 0x08) != 0)) {
											next_muki = 6;
										} else if (
										  ((usr & 0x40) != 0) &&
										  ((usr & 0x01) != 0)) {
											next_muki = 4;
										} else if (
										  ((usr & 0x40) != 0) &&
										  ((usr & 0x08) != 0)) {
											next_muki = 7;
										} else if ((k & 0x80) != 0) {
											next_muki = 2;
										} else if ((k & 0x40) != 0) {
											next_muki = 0;
										} else if ((k & 0x01) != 0) {
											next_muki = 1;
										} else if ((k & 0x08) != 0) {
											next_muki = 3;
										}
										// Diagonals are collapsed to one axis. In touch mode 1
										// with enablePriorityVector, 4 and 5 become 1 and 6 and 7
										// become 3. Otherwise 5 and 6 become 2 and 4 and 7 become
										// 0. The stuck check further down flips
										// enablePriorityVector so the other axis gets tried.
										switch (next_muki) {
										case 5:
										case 6:
											if ((app.sys_save[KEY_DIR_14] == 1) && (enablePriorityVector == true)) {
												next_muki = ((next_muki) == 5 ? 1 : 3);
											} else {
												next_muki = 2;
											}
											break;
										case 4:
										case 7:
											if ((app.sys_save[KEY_DIR_14] == 1) && (enablePriorityVector == true)) {
												next_muki = ((next_muki) == 4 ? 1 : 3);
											} else {
												next_muki = 0;
											}
											break;
										}
										// Moving frames count game_q_save_flg and set the wait to
										// 1. The first idle frame clears the wait, and the second
										// saves with game_save mode 3 if scr_hensu[261] is 0.
										if (next_muki == -1) {
											if (game_q_save_wait > 0) {
												game_q_save_wait--;
											} else {
												if ((game_q_save_flg > 0) && (app.scr_hensu[261] == 0)) {
													game_q_save_flg = 0;
													game_save(app, now_get_game_time(app), 3);
												}
											}
										} else {
											game_q_save_flg++;
											game_q_save_wait = 1;
										}
									}
									// Storing joy and the vector here is what makes the new-press
									// detection above work on the next frame.
									if (next_muki == -1) {
										next_muki = key_vect_get(app.joy);
									}
									app.mov_joy_old = (int)app.joy;
									app.mov_vec = next_muki;
								}
							}
						}
						if (next_muki == -1 && app.sys_save[KEY_DIR_ANA_ALL2] != 0) {
							next_muki = app.jidou_muki;
						}
						// scr_flg[KEY_DIR_2] sets movKey, which disables the button shortcuts and
						// keeps the player sliding once keys are released.
						if (next_muki >= 0) {
							if (app.scr_flg[KEY_DIR_2] != 0) {
								app.movKey = 1;
							}
							app.ply_srp_flg = 0;
							// While falling, diagonals lose 4 and no turning logic runs. A pending
							// KEY_DIR_MENU event or an entry in progress cancels the move.
							if (app.ply_fal_flg == 2) {
								if (next_muki > 3) {
									next_muki -= 4;
								}
								if ((app.scr_hensu[3] == KEY_DIR_MENU) ||
								    app.ply_ent_flg != 0) {
									next_muki = -1;
								}
							} else {
								if ((app.scr_hensu[3] == KEY_DIR_MENU) ||
								    (app.ply_ent_flg != 0)) {
									next_muki = -1;
								} else {
									// A direction change keeps the full 0..7 value as the movement
									// direction, but facing uses 0 for 4 and 7 and 2 for 5 and 6.
									// With player_old_mov at 0, the turning frame only turns, and
									// movKey is cleared.
									if (app.gchr_move_muki[app.plyIdx] != next_muki) {
										int kakikae_muki = next_muki;
										if (next_muki > 3) {
											switch (next_muki) {
											case 4: kakikae_muki = 0; break;
											case 5: kakikae_muki = 2; break;
											case 6: kakikae_muki = 2; break;
											case 7: kakikae_muki = 0; break;
											}
										}
										app.ply_fmov_muki[app.plyIdx] = (sbyte)next_muki;
										app.gchr_move_muki[app.plyIdx] = (sbyte)next_muki;
										app.gchr_muki[app.plyIdx] = (sbyte)kakikae_muki;
										if ((player_old_mov == 0)) {
											next_muki = -1;
											app.movKey = 0;
										}
									}
								}
							}
							if ((app.sys_save[KEY_DIR_ANA_ALL2] != 0) && (app.ply_next_pos_x == -1) && (app.ply_next_pos_y == -1)) {
								app.jidou_muki = (sbyte)next_muki;
							}
						} else {
							// While movKey is still set, the player slides on in its facing
							// direction. mov_srp_chk supplies a distance that is used as both
							// length and speed.
							if (app.movKey == 1) {
								app.gchr_flg[app.plyIdx] |= (0x40 | 0x80);
								srp_flg = 1;
								next_muki = app.gchr_muki[app.plyIdx];
								play_spd = USER_KEY_BUTTON_MAX / cel_move_cnt;
								mov_len = mov_srp_chk(app, app.plyIdx, play_spd, 1);
								play_spd = mov_len;
							}
							app.gchr_stp_cnt[app.plyIdx] = 0;
							app.ply_jmp_cnt = 0;
						}
						app.scr_hensu[92] = app.gchr_muki[app.plyIdx];
						if (next_muki >= 0) {
							// くもの巣
							if ((cobweb_ctrl_cnt > 0) && (cobweb_speed_down_chk(app,
								                             app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx]) != -1)) {
								if (((play_spd / 2) * 2) == (play_spd)) {
									play_spd = play_spd / 2;
								} else {
									play_spd = play_spd / 3;
								}
							}

							app.player_walk_end_flg = 1;
							if (app.ply_fal_flg == 0) {
								ply_pos_correct(app, app.plyIdx, play_spd);
							}
							int ret_posx;
							int old_posx = app.gchr_x[app.plyIdx];
							int old_posy = app.gchr_y[app.plyIdx];
							app.move_add_muki = (sbyte)next_muki;
							// The walk saves the start position first. An unchanged position then
							// counts as blocked: spc_key_set is called in mode 4, and
							// chr_height_set runs once, after four blocked frames in a row.
							ret_posx = gctrl_gchr_move(app, app.plyIdx, (sbyte)next_muki, (short)mov_len, 0, play_spd, 1);
							if (ret_posx == 0) {
								if ((app.gchr_x[app.plyIdx] == old_posx) && (app.gchr_y[app.plyIdx] == old_posy)) {
									spc_key_set(app, 0, 0, 4);
									if (cntPlayMoveStop < 4) {
										cntPlayMoveStop++;
										if (cntPlayMoveStop == 4) {
											chr_height_set(app, app.plyIdx);
										}
									}

								} else {
									cntPlayMoveStop = 0;
								}

								if ((app.gchr_x[app.plyIdx] != old_posx)) {
									// The wind flag stores the direction plus one, so 0 keeps
									// meaning no horizontal move.
									app.map_top_obj_wind_flg = (sbyte)(next_muki + 1);
								}

								// In touch mode 1, the first blocked frame flips the diagonal
								// priority. The sixth cancels the destination and resets the
								// count.
								if (((app.sys_save[KEY_DIR_14] == 1) && (app.gchr_x[app.plyIdx] == old_posx) && (app.gchr_y[app.plyIdx] == old_posy))) {
									app.ply_next_move_not_cnt++;
									if ((app.ply_next_move_not_cnt == 1)) {
										enablePriorityVector = (enablePriorityVector != true) ? true : false;
									} else if ((app.ply_next_move_not_cnt > 5)) {	// 進める位置がない時
										ply_next_pos_init(app);
										app.ply_next_move_not_cnt = 0;
									}
								} else {
									app.ply_next_move_not_cnt = 0;
								}

								// The wall probe runs only when no contact set scr_move_flg. The
								// player is moved to its target position, and the speed is set to
								// two steps (three for directions 6 and 7). talk_chk mode 99 looks
								// ahead from there, and the real speed is restored afterward.
								if (app.scr_move_flg == 0) {
									if ((app.ply_fal_flg != 2) || (app.ply_act_flg == 11)) {
										int hitCnt;
										int hitx;
										int hity;
										int addS = app.gchr_spd[app.plyIdx];
										hitx = app.gchr_x[app.plyIdx];
										app.gchr_x[app.plyIdx] = app.gchr_object_x[app.plyIdx];
										hity = app.gchr_y[app.plyIdx];
										app.gchr_y[app.plyIdx] = app.gchr_object_y[app.plyIdx];
										int xmuk;
										int hitmuki = next_muki;
										switch (app.move_add_muki) {
										case 3:
											xmuk = app.gchr_spd[app.plyIdx] = (short)(USER_KEY_BUTTON_MAX / cel_move_cnt * 2);
											break;
										case 6:
										case 7:
											xmuk = app.gchr_spd[app.plyIdx] = (short)(USER_KEY_BUTTON_MAX / cel_move_cnt * 3);
											break;
										case 4:
										case 5:
										default:
											xmuk = app.gchr_spd[app.plyIdx] = (short)(USER_KEY_BUTTON_MAX / cel_move_cnt * 2);
											break;
										}
										hitCnt = talk_chk(app, app.plyIdx, app.gchr_object_x[app.plyIdx], app.gchr_object_y[app.plyIdx],
											(sbyte)hitmuki, 99);
										app.gchr_spd[app.plyIdx] = (short)addS;
										// The hit is compared with the wall limit atrWlk[3] before
										// the special-floor limit atrWlk[5]. A hit within both
										// counts as wall.
										if (hitCnt >= 0) {
											if ((app.atrWlk[3] > 0) &&
											    (hitCnt <= app.atrWlk[3])) { // 壁
												// ok is the number of blocked frames allowed before
												// a forced move. It is 1 after recent movement,
												// otherwise 6 or 7 depending on japan; a special
												// floor adds 10, and the sum is doubled. For
												// example, 6 gives 12, so the forced move happens on
												// the 13th blocked frame.
												int ok;
												if (app.now_mov_flg > 0) {
													if (japan) {
														ok = 1;
													} else {
														ok = 1;
													}
												} else {
													if (japan) {
														ok = 6;
													} else {
														ok = 7;
													}
												}
												if (spc_key_info(app) != 0) { //特殊床
													ok += 10;
												}
												// The player is rewound to where it stood before
												// this walk, including the fixed-point copies.
												app.gchr_x[app.plyIdx] = (short)old_posx;
												app.gchr_y[app.plyIdx] = (short)old_posy;
												app.ply_fmov_x[app.plyIdx] = old_posx * (32768 * 2);
												app.ply_fmov_y[app.plyIdx] = old_posy * (32768 * 2);
												ok = ok * 2;
												if (app.ply_hit_mv_cnt < ok) {
													app.ply_hit_mv_cnt++;
													// While the count grows, some frames try spc_key_set
													// or spc_key_chk. If that clears the special floor,
													// the count drops by 10, but not below 0.
													if (app.ply_hit_mv_cnt > KEY_DIR_SC_UP && ((srnd(app) & KEY_DIR_1) == 0)) {
														if (spc_key_info(app) != 0) {
															spc_key_set(app, 0, 0, 4);
															if (spc_key_info(app) == 0) {
																app.ply_hit_mv_cnt -= 10;
															}
															if (app.ply_hit_mv_cnt < 0) {
																app.ply_hit_mv_cnt = 0;
															}
														}
													} else if (app.ply_hit_mv_cnt > 6) {
														if (spc_key_info(app) != 0) {
															spc_key_chk(app);
															if (spc_key_info(app) == 0) {
																app.ply_hit_mv_cnt -= 10;
															}
															if (app.ply_hit_mv_cnt < 0) {
																app.ply_hit_mv_cnt = 0;
															}
														}
													}
													app.gchr_object_x[app.plyIdx] = (short)old_posx;
													app.gchr_object_y[app.plyIdx] = (short)old_posy;
												} else { //連続で壁ににつっこもうとしたら移動止める
													app.gchr_object_x[app.plyIdx] = (short)old_posx;
													app.gchr_object_y[app.plyIdx] = (short)old_posy;
													// The forced move walks twice the probe distance at
													// one-step speed in the probed direction, with
													// move_masu_flg temporarily set to 1.
													int old = app.move_masu_flg;
													app.move_masu_flg = 1; //指定位置まで歩く
													gctrl_gchr_move(app, app.plyIdx, (sbyte)hitmuki, (short)(xmuk * 2),
														0, USER_KEY_BUTTON_MAX / cel_move_cnt, 1);
													app.move_masu_flg = old;
													app.ply_hit_mv_cnt = 0;
												}
											} else if ((app.atrWlk[5] > 0) &&
											           (hitCnt <= app.atrWlk[5])) {
												// The special floor starts spc_key_set with the held
												// keys and a count of 128 divided by the step, for
												// example 8 for a step of 16. This does not happen
												// when it is already active or spikes apply.
												if ((app.spc_key_on == 0 && !spike_chk(app))) {
													spc_key_set(app, (app.joy & DEF_KEY_MOVE), (128 / (USER_KEY_BUTTON_MAX / cel_move_cnt)), 1);
												}
												app.ply_hit_mv_cnt = 0;
												app.gchr_x[app.plyIdx] = (short)hitx;
												app.gchr_y[app.plyIdx]= (short)hity;
											} else {
												app.ply_hit_mv_cnt = 0;
												app.gchr_x[app.plyIdx] = (short)hitx;
												app.gchr_y[app.plyIdx] = (short)hity;
											}
										} else { // 障害物なし
											// On a clear step the position is restored, the mini
											// map is refreshed, and a footprint is added if
											// CanFootPrint allows it.
											app.ply_hit_mv_cnt = 0;
											app.gchr_x[app.plyIdx] = (short)hitx;
											app.gchr_y[app.plyIdx] = (short)hity;
											app.mini_map_wait = KEY_DIR_2;
											if (CanFootPrint(app, app.plyIdx))
											{
												FootPrint._list.Add(new FootPrint(GetFootPrintImage(app, app.plyIdx), app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx]));
											}
										}
									} else {
										app.ply_hit_mv_cnt = 0;
									}
								} else {
									app.ply_hit_mv_cnt = 0;
									if ((app.gchr_x[app.plyIdx] != old_posx) || (app.gchr_y[app.plyIdx] != old_posy)) {
										app.mini_map_wait = KEY_DIR_2;
									}
								}
							} else {
								app.ply_hit_mv_cnt = 0;
							}
							// When floating with the follower bits set, the sub character repeats
							// the same move.
							if (
							  ((app.scr_hensu[3700] & 0x2) != 0) &&
							  ((app.scr_hensu[3700] & 0x80) != 0)) {
								gctrl_gchr_move(app, app.ply_sub_num, (sbyte)next_muki, (short)mov_len, 0, play_spd, 1);
							}
						} else {
							cntPlayMoveStop = 0;
						}
						// For character 0 the skill button count drops only while ply_nor_skill is
						// 0. For other characters it always drops.
						if (
						      ((app.ply_nor_skill == 0) && (app.ply_nor_skill_button != 0) && (app.plyIdx == 0)) ||
						      ((app.ply_nor_skill_button != 0) && (app.plyIdx != 0))) {
							if (app.ply_nor_skill_button > 0) {
								app.ply_nor_skill_button--;
							}
						}
					}
				}
			}
			app.magTrg = 0;
			// マス目に立っているかチェック
			if (( app.scr_hensu[304] == 0) &&
			    (!Scr_lock_chk(app)) && (app.scr_msg_wait == 0) &&
			    (app.gchr_x[app.plyIdx] == app.gchr_object_x[app.plyIdx]) &&
			    (app.gchr_y[app.plyIdx] == app.gchr_object_y[app.plyIdx]) &&
			    ((app.gchr_x[app.plyIdx] % USER_KEY_BUTTON_MAX) == 0) &&
			    ((app.gchr_y[app.plyIdx] % USER_KEY_BUTTON_MAX) == 0)) {
				app.dmg_yuka_chk = 2;
			}

			// With neither 0x2 nor 0x4 set, the follower's bits are cleared. Slot toId is
			// ply_sub_num & 1 and fromId is the other of 0 and 1; for example, sub 1 copies from
			// 0. A set 0x8 flag on fromId, or a running slide, sets the bits again.
			if ((app.scr_hensu[3700] & 0x6) == 0) {
				app.gchr_flg[app.ply_sub_num] &= ~(0x40 | 0x80);
				int toId = (app.ply_sub_num & 1);
				int fromId = ((toId + 1) & 1);
				if ((app.gchr_flg[fromId] & 0x8) != 0) {
					app.gchr_flg[toId] |= 0x80 | 0x40;
					app.gchr_muki[toId] = app.gchr_muki[fromId];
				}
				if (app.ply_srp_cnt > 0) {
					app.gchr_flg[app.ply_sub_num] |= 0x40 | 0x80;
				}
			}
		} else {
			// magTrg set here is read on the next frame as a normal-operation trigger.
			if ((mDat == 0) && (app.player_walk_end_flg != 0) &&
			    (app.joyTrg & _KEY_DIR_SELECT) != 0) {
				app.magTrg = 1;
			}
			// chr_ind_spd was cleared near the top, so this move runs only if a call since then
			// set it.
			if (app.chr_ind_spd != 0) {
				gctrl_gchr_move(app, app.ply_sub_num, app.chr_ind_muki, (short)app.chr_ind_spd, 0, app.chr_ind_spd,
					1);
			}
			// 乗り物操作
			if ((app.scr_flg[KEY_DIR_23] != 0) || (chk_air_ship_chg(app))) {
				ship_btn_ctrl(app, talk_chk(app, app.plyIdx, app.gchr_x[app.plyIdx],
					                        app.gchr_y[app.plyIdx], app.gchr_move_muki[app.plyIdx], SYS_KEY_BUTTON_ON));
			}
		}
		// ply_srp_cnt is decremented only on frames that slid.
		if (srp_flg != 0) {
			if (app.ply_srp_cnt > 0) {
				app.ply_srp_cnt--;
			}
		}
		// ダメージ床の処理
		if (app.dmg_yuka_chk != 0 && app.map_trap_menu_flg == 0 && app.heal_auto_pha == 0) {
			if (app.world_map_ret_flg == 0) {
				mhlave = 0;
				to_512_x = 0;
				to_512_y = 0;
				tileNo = gctrl_map_png_idx_get(app);
				pos = -1;
				if (tileNo != -1) {
					if (map_dmg_ptn_tbl[tileNo, 0] != -1) {
						pos = map_ptn_no_get(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx],
							map_dmg_ptn_tbl[tileNo, 2]);
						if (pos >= map_dmg_ptn_tbl[tileNo, 0] && pos <= map_dmg_ptn_tbl[tileNo, 1]) {
							if (app.scr_flg[KEY_DIR_23] != 2) {
								mhlave = 1;
								to_512_x = app.gchr_x[app.plyIdx] / USER_KEY_BUTTON_MAX;
								to_512_y = app.gchr_y[app.plyIdx] / USER_KEY_BUTTON_MAX;
							}
						}
					}
				}
				// The first damaging cell calls party_dmg with KEY_DIR_1. If it returns nonzero, a
				// sound and effect play and the pattern and cell are remembered. Standing on the
				// remembered cell does no further damage. A different damaging cell clears the
				// memory and calls party_dmg with 0x05. Any other floor clears the memory.
				if (mhlave != 0) {
					if (app.yuka_dam_ptn == -1) {
						if (party_dmg(app, -1, KEY_DIR_1) != 0) {
							snd_req_sub(app, KEY_DIR_1, 1);
							efe_set(app, 1, 1, 1, 2, 0);
							app.yuka_dam_ptn = (short)pos;
							app.yuka_dam_posx = (short)to_512_x;
							app.yuka_dam_posy = (short)to_512_y;
						}
					} else {
						mhlave = 0;
						if (((app.yuka_dam_posx == (app.gchr_x[app.plyIdx] / USER_KEY_BUTTON_MAX)) && (app.yuka_dam_posy == (app.gchr_y[app.plyIdx] / USER_KEY_BUTTON_MAX))) && (app.scr_flg[KEY_DIR_23] != 2)) {
							mhlave = 1;
						}
						if (mhlave == 0) {
							app.yuka_dam_posx = app.yuka_dam_posy = app.yuka_dam_ptn = -1;
						}
						if (mhlave == 0 && (party_dmg(app, -1, 0x05) != 0)) {
							snd_req_sub(app, KEY_DIR_1, 1);
							efe_set(app, 1, 1, 1, 2, 0);
							app.yuka_dam_ptn = (short)pos;
							app.yuka_dam_posx = (short)to_512_x;
							app.yuka_dam_posy = (short)to_512_y;
						}
					}
				} else {
					app.yuka_dam_ptn = -1;
					app.yuka_dam_posx = -1;
					app.yuka_dam_posy = -1;
				}
				// dmg_yuka_chk is cleared only when the world-map return prompt is inactive.
				// Otherwise the request waits for a later frame.
				app.dmg_yuka_chk = 0;
			}
		}
		return ret;
	}
}
