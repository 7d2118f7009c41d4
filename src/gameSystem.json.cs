/*
 * Runs one step of the field menu from the current key state, with most of the state held in
 * `GameLib` fields between calls. After two setup steps, `menu_ctrl` checks its states in a fixed
 * order and handles only the first that applies. That order is: an effect started from the battle
 * prompt, which ends in a warp; the `menu_act_time` countdown that closes the menu; item use
 * (`mnuFlg` bits 128 or 268435456); skill use (8192); an open submenu driven through `menu_exec`;
 * and finally the top menu grid. Item and skill use read rows of `item_dat_tbl` and
 * `skill_data_tbl`, write party data in `app.scr_hensu`, then consume items and open a dialog.
 * Fields such as `selUse`, `item_use_mode`, `use_item_wait_cnt` and `max_use_flg` carry the mode
 * from one call to the next, and most calls end by ORing `mnuFlg` into `cptDrw`.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


public partial class gameSystem
{
	/// <summary>
	/// Each call advances every counter by one step, so waits and animations here are counted in
	/// calls. Key presses are read from the bit fields `joyTrg` and `joyCnt` and tested against
	/// fixed masks.
	/// </summary>
	void menu_ctrl(GameLib app)
	{
		// `slot` is reused for unrelated values in turn: the packed countdown, a shortcut index, a
		// party character id and the previous cursor position.
		int num, slot, pno, t_chr, n, chr, map_item_max;
		// `use_flg` is 0 for no action and 1 when a shortcut or touch press should act now; 2
		// comes from the `_KEY_DIR_20` key on the top menu.
		int use_flg = 0;

		// Unless `mnuFlg` has the 1048576 bit and while `kakin_shop_flg` is 0 or 2, `sftKeyChg`
		// defaults to 3 on every call.
		if ((app.mnuFlg & 1048576) == 0)
		{
			if (app.kakin_shop_flg == 0 ||
				app.kakin_shop_flg == 2)
			{
				app.sftKeyChg = 3;

				// It drops to 0 while `selMnu` 10 has an effect drawing or the menu is still
				// sliding (`menu_pos_spd_x` nonzero).
				if (app.selMnu == 10 && app.efe_draw_flg != 0 ||
					app.menu_pos_spd_x != 0)
				{
					app.sftKeyChg = 0;
				}
			}
		}

		// `menu_stat_img_set_flg` packs a countdown in the bits above bit 4 and an image number
		// `pno` in the low bits, both masked with `KEY_DIR_1`. Each call decrements the countdown,
		// and the image set is loaded only when it reaches zero.
		if (menu_stat_img_set_flg != 0)
		{
			slot = (menu_stat_img_set_flg >> 4) & KEY_DIR_1;
			pno = menu_stat_img_set_flg & KEY_DIR_1;

			// With a packed count of 2, the first call leaves 1 and repacks it. The second call
			// reaches 0, loads the `bup` pattern set chosen by `pno` and clears the field. A `pno`
			// outside 0–4 loads nothing but still clears it.
			if (--slot == 0)
			{
				switch (pno)
				{
					case 0: image_ptn_set_name_png(app, "set1", 4, bup00_ptn, 966, 0, KEY_ALL_WORK_IDX); break;
					case 1: image_ptn_set_name_png(app, "set1", 4, bup01_ptn, 1020, 1, KEY_ALL_WORK_IDX); break;
					case 2: image_ptn_set_name_png(app, "set1", 4, bup02_ptn, 1074, 2, KEY_ALL_WORK_IDX); break;
					case 3: image_ptn_set_name_png(app, "set1", 4, bup03_ptn, 1128, 3, KEY_ALL_WORK_IDX); break;
					case 4: image_ptn_set_name_png(app, "set1", 4, bup04_ptn, 1182, 4, KEY_ALL_WORK_IDX); break;
					default: break;
				}

				menu_stat_img_set_flg = 0;
			}
			else
			{
				// Repacks the decremented count with the unchanged `pno`, so the countdown resumes
				// on the next call. The `sbyte` cast keeps the packed value to one byte.
				menu_stat_img_set_flg = (sbyte)(((slot & KEY_DIR_1) << 4) | (pno & KEY_DIR_1));
			}
		}

		// Battle entry from the menu prompt: while an effect is drawing and `menu_btl_flg` is set,
		// each call advances the effect. Bit 128 of `efe_draw_flg` ends the effect and starts the
		// jump.
		if (app.efe_draw_flg != 0 && app.menu_btl_flg != 0)
		{
			disp_efe_ctrl(app);

			if ((app.efe_draw_flg & 128) != 0)
			{
				app.efe_draw_flg = 0;

				kill_menu_ret_all(app);

				// Saves the player's `gchr_x`/`gchr_y`, `scr_hensu` 299, 1114 and 260, and the
				// `KEY_DIR_23` flag into `scr_hensu` 1243–1248. The steps below overwrite 299, 260
				// and that flag.
				app.scr_hensu[1243] = app.gchr_x[app.plyIdx];
				app.scr_hensu[1244] = app.gchr_y[app.plyIdx];
				app.scr_hensu[1245] = app.scr_hensu[299];
				app.scr_hensu[1246] = app.scr_hensu[1114];
				app.scr_hensu[1247] = app.scr_hensu[260];
				app.scr_hensu[1248] = app.scr_flg[KEY_DIR_23];

				// Requests a warp: `gamPha` 11 and `fldNum` -1 with a fixed position and facing,
				// into map `KEY_DIR_2` with `worpFlg` 2.
				app.gamPha = 11;
				app.fldNum = -1;
				app.worpPosX = 576;
				app.worpPosY = SYS_KEY_BUTTON_MOVE_END;
				app.worpMuki = 1;

				// 299 and 260 are both set to 999 for the warp; their earlier values remain in
				// 1245 and 1247.
				app.scr_hensu[299] = 999;
				app.scr_hensu[260] = 999;

				if (app.scr_hensu[260] <= 1 && app.scr_hensu[260] > 0)
				{
					app.scr_hensu[1114] = app.scr_hensu[260];
				}

				app.worpMap = KEY_DIR_2;
				app.worpFlg = 2;

				// Starts the `KEY_DIR_SC_DN` effect and map effect mode 2, clears the saved flag,
				// turns key sprite drawing back on and ends the prompt. Only then is the use
				// counted with `countupDokodemoBtlMap`.
				efe_set(app, KEY_DIR_SC_DN, 10, 0, 0, 0);

				app.map_effect_mode = 2;
				app.scr_flg[KEY_DIR_23] = 0;

				shared_data.key_spr_not_draw = 0;
				app.menu_btl_flg = 0;

				countupDokodemoBtlMap();
			}
		}
		else if (app.menu_act_time != 0)
		{
			// While `menu_act_time` is nonzero, the soft keys stay at 0 on every call.
			app.sftKeyChg = 0;

			// A negative time only counts up to zero and takes no close action, so it works as a
			// plain wait.
			if (app.menu_act_time < 0)
			{
				app.menu_act_time++;
			}
			else
			{
				// A positive time counts down and closes the menu on the call that reaches zero.
				// The value 1, set by the top-menu cancel key, closes it on the very next call.
				app.menu_act_time--;

				if (app.menu_act_time == 0)
				{
					// Closing sets `mnuFlg` to 0 and requests a map redraw. It also clears bit 32
					// of `cptDrw`, `scr_hensu` 7 and the 256 bit of `joyTrg`, and sets soft key
					// value 2 unless a case below overrides it.
					app.map_rewrite_flg = 1;
					app.mnuFlg = 0;
					shared_data.key_spr_not_draw = 0;

					app.cptDrw &= ~32;
					app.scr_hensu[7] = 0;
					app.joyTrg &= ~256L;

					app.sftKeyChg = 2;

					// Returning to the `KEY_DIR_SC_DN` phase clears the menu objects and unloads
					// the uGUI menu resources.
					if (app.gamPha == KEY_DIR_SC_DN)
					{
						kill_menu_ret_all(app);
						app.sftKeyChg2 = 0;
						uGUIMenu.UnloadResources();

						// Soft key value 5 is chosen when `scr_hensu` 299 is positive and
						// `world_flg_ride_map_get` returns nonzero; otherwise it stays 0.
						if (app.scr_hensu[299] > 0 && world_flg_ride_map_get(app, 0) != 0)
						{
							app.sftKeyChg2 = 5;
						}

						app.ply_next_pos_wait = 5;

						// `cel_move_cnt` follows equipment effect 166 as checked by
						// `soubi_kouka_chk`. It is 2 while the effect is present; without it, a
						// value of 2 is reset to 4 and `nuru_chk_tbl` is restored from
						// `nuru_chk_tbl_base`.
						if (cel_move_cnt == 2 && soubi_kouka_chk(app, -1, 166) == 0)
						{
							cel_move_cnt = 4;
							nuru_chk_tbl = nuru_chk_tbl_base;
						}

						if (soubi_kouka_chk(app, -1, 166) != 0)
						{
							cel_move_cnt = 2;
						}
					}
					else if (app.btl_jump != 0)
					{
						// When `btl_jump` is set, closing goes back to battle: the battle command
						// cursor is restored from `selBtlBk` and the player status is redrawn.
						// This matches the return a cancelled submenu does in `gamPha`
						// `KEY_DIR_20`.
						kill_menu_ret_all(app);

						app.btl_jump = 0;
						app.sftKeyChg = 0;
						app.sftKeyChg2 = 0;

						sel_ctrl_sub_init(app, 0, app.selBtlBk, 3, 1, 1);

						app.ply_stat_draw_flg = 1;
						app.sync_time = 80;
						app.ply_stat_draw_flg = 2;

						shared_data.key_spr_not_draw = 1;
						shared_data.sys_window_flg |= KEY_DIR_18;

						menu_bup_sub_img_del(app);
					}
				}
			}
		}
		else if ((app.mnuFlg & 268435584) != 0)
		{
			// Item use mode covers `mnuFlg` bits 128 and 268435456, whose sum is the mask tested
			// above. A nonzero `use_item_wait_cnt` means the used item has run out and the mode is
			// waiting for a key to exit.
			if (app.use_item_wait_cnt != 0)
			{
				// Counts down to `KEY_DIR_1` and stops there; keys are ignored until it does.
				if (app.use_item_wait_cnt > KEY_DIR_1)
				{
					app.use_item_wait_cnt--;
				}

				// After the wait, any key in mask 34048 leaves item use: the use fields are
				// cleared, effects reset, and the cursor is returned to the item list by
				// `sel_ctrl_init`.
				if (app.use_item_wait_cnt <= KEY_DIR_1 && (app.joyTrg & 34048L) != 0L)
				{
					if ((app.joyTrg & _KEY_DIR_SOFT1) != 0L)
					{
						snd_req_sub(app, KEY_DIR_9, 1);
					}
					else
					{
						snd_req_sub(app, KEY_DIR_9, 1);
					}

					app.use_item_wait_cnt = 0;
					app.use_item_num = -1;
					app.use_item_chr = -1;
					app.item_use_mode = 0;
					app.mnuFlg &= ~128;

					efe_all_reset(0, 0);

					// With no items left in the list, `selSys` goes back to 0.
					if (app.have_item_list_max <= 0)
					{
						app.selSys = 0;
					}

					sel_ctrl_init(app, 1, app.selGrp, 5);

					app.sub_cock_draw_cancel_flg = 0;
					app.sftKeyChg2 = 0;
				}
			}
			else if ((app.mnuFlg & 268435456) != 0 && app.genFlg != 0)
			{
				// Gauge adjustment runs when bit 268435456 and `genFlg` are set. `selEqu` is a
				// delay counting down to 0; after that, `genCnt` steps by one per call toward
				// `selOpt`. The value 9999 marks the animation as finished.
				if (app.selEqu != 9999 && app.selEqu > 0)
				{
					app.selEqu--;
				}

				// `genCnt` moves one step per call in the direction of `selOpt`'s sign until it
				// equals `selOpt`.
				if (app.selEqu == 0)
				{
					if (app.genCnt != app.selOpt)
					{
						if (app.selOpt < 0)
						{
							app.genCnt--;
						}
						else if (app.selOpt > 0)
						{
							app.genCnt++;
						}
					}
					else
					{
						app.selEqu = 9999;
					}
				}
				else if (app.selEqu == 9999 && app.genCnt == app.selOpt && (app.joyTrg & 34048L) != 0L)
				{
					// On a key in 34048 after the animation ends, `genCnt` is added to the
					// `scr_hensu` entry at `KEY_DIR_25 + genFlg - 1`.
					snd_req_sub(app, KEY_DIR_9, 1);

					// The sum is clamped to 0–100. For example, 95 plus a `genCnt` of 10 gives 105
					// and is stored as 100; 3 plus -5 gives -2 and is stored as 0.
					app.scr_hensu[KEY_DIR_25 + app.genFlg - 1] += (short)app.genCnt;

					if (app.scr_hensu[KEY_DIR_25 + app.genFlg - 1] < 0)
					{
						app.scr_hensu[KEY_DIR_25 + app.genFlg - 1] = 0;
					}
					else if (app.scr_hensu[KEY_DIR_25 + app.genFlg - 1] > 100)
					{
						app.scr_hensu[KEY_DIR_25 + app.genFlg - 1] = 100;
					}

					app.genFlg = 0;

					// If the item behind the gauge is now gone, item use ends and bit 268435456 is
					// cleared. Otherwise the mode stays open for another use.
					if (get_have_item_num(app, app.use_item_num, 0, 0) == 0)
					{
						app.use_item_num = -1;
						app.use_item_chr = -1;
						app.item_use_mode = 0;
						app.mnuFlg &= ~268435456;

						efe_all_reset(0, 0);

						app.sub_cock_draw_cancel_flg = 0;

						if (app.have_item_list_max <= 0)
						{
							app.selSys = 0;
						}
					}
				}
			}
			else
			{
				// Normal item use. `use_flg` becomes 1 when a shortcut key picks the target that
				// is already selected, or any new target in `item_use_mode` 2.
				use_flg = 0;

				// Shortcut keys count only when no bit of 1280 is set, some bit of 4177920 is set
				// and none of 3145728. `get_sc_key_idx` turns the 1032192 bits into a target
				// index.
				if ((app.joyTrg & 1280L) == 0L && (app.joyTrg & 4177920L) != 0L && (app.joyTrg & 3145728L) == 0L)
				{
					slot = get_sc_key_idx(app.joyTrg & 1032192L);

					// A first press on a new target only moves the cursor and plays a sound;
					// pressing the same target again uses the item.
					if (app.selUse != slot)
					{
						app.selUse = slot;

						if (app.item_use_mode == 2)
						{
							use_flg = 1;
						}
						else
						{
							sel_ctrl_sub_init(app, 2, app.selUse, app.player_max, 2, 1);

							snd_req_sub(app, KEY_DIR_8, 1);
						}
					}
					else
					{
						use_flg = 1;
					}
				}

				// A 1280-mask key or a shortcut use reaches here. `item_used` records whether the
				// use path ran, so the cancel path below is skipped when it did.
				if ((app.joyTrg & 1280L) != 0L || use_flg != 0)
				{
					bool item_used = false;

					// The select key uses the item unless `max_use_flg` is 2, the state in which
					// 192-mask keys toggle `max_use_mode`. A `use_flg` of 1 always uses it.
					if ((app.joyTrg & _KEY_DIR_SELECT) != 0L && app.max_use_flg != 2 || use_flg == 1)
					{
						// Mode 1 acts on the cursor target. Mode 2 needs a nonzero `selUse` and
						// then works on position 0.
						if (app.item_use_mode == 1 || app.selUse != 0 && app.item_use_mode == 2)
						{
							// `not_use` starts at 1, meaning the item is consumed unless a branch
							// refuses it by setting 0. `use_cnt` counts units applied in bulk use.
							// `done_flg` marks success; without it, a failure sound plays at the
							// end.
							int item_cnt = 1;
							int item_set_flg = 0;
							int not_use = 1;
							int skip = 0;
							int done_flg = 0;
							int use_cnt = 0;
							string add_get_str;

							item_used = true;

							if (app.item_use_mode == 2)
							{
								app.selUse = 0;
							}

							// Any nonzero `max_use_flg` is reset to 1 after a use, leaving the
							// state where the quantity keys act.
							if (app.max_use_flg != 0)
							{
								app.max_use_flg = 1;
							}

							if (app.max_use_mode != 0)
							{
								// In max-use mode, `item_cnt` becomes the owned count from
								// `item_get`, so each effect loop below may apply up to that many
								// units.
								item_cnt = item_get(app, app.have_item_list[app.itemIdx]);
							}

							app.joy_wait = 3L;

							// In an `item_dat_tbl` row, column 0 holds the type bits, column 2 the
							// effect number and column 1 a per-item parameter (amount, percent,
							// tier or board type).
							sbyte item_type = (sbyte)item_dat_tbl[app.have_item_list[app.itemIdx]][0];

							if (app.item_use_mode != 4)
							{
								// Only items with the `KEY_DIR_2` type bit have a use effect; any
								// other item shows "Cannot use" and is kept.
								if ((item_type & KEY_DIR_2) != 0)
								{
									int effect_no = item_dat_tbl[app.have_item_list[app.itemIdx]][2];
									int stat_max, heal_val;
									short add_val = 0;
									int target_max = 1;

									// From `scr_hensu` 269 onward, each party position holds a
									// character id. A negative id marks an empty position, which
									// the party loops skip.
									slot = app.scr_hensu[269 + app.selUse];

									// Effects up to 11 restore HP: 7 and above heal every party
									// position, lower numbers only the chosen one.
									if (effect_no <= 11)
									{
										// HPを回復
										if (effect_no >= 7)
										{
											target_max = app.player_max;
										}

										// The outer loop runs once per unit (`item_cnt`) and the
										// inner loop over targets. A unit that heals no one stops
										// bulk use, so `use_cnt` equals the units that had an
										// effect.
										for (n = 0; n < item_cnt; n++)
										{
											skip = 0;

											for (num = 0; num < target_max; num++)
											{
												// With one target, `t_chr` is `selUse`; with
												// several, it is the loop index.
												if (target_max > 1)
												{
													t_chr = num;
												}
												else
												{
													t_chr = app.selUse;
												}

												slot = app.scr_hensu[269 + t_chr];

												if (slot < 0)
												{
													continue;
												}

												// The cap is `chr_para_get` parameter 8. HP is kept
												// as the pair of `scr_hensu` entries 394+slot and
												// 1115+slot, read and written only through
												// `sint_get2`, `sint_add2` and `sint_set2`.
												stat_max = chr_para_get(app, slot, 8);

												if (sint_get2(app, app.scr_hensu, 394 + slot, 1115 + slot) < stat_max)
												{
													// Only a target with HP above zero is healed. A
													// fallen or full target sets `not_use` to 0 and the
													// loop moves on to the next target.
													if (sint_get2(app, app.scr_hensu, 394 + slot, 1115 + slot) > 0)
													{
														// The amount is `item_heal_hp_add_tbl` at `effect_no
														// - 1`, and the result is clipped to the cap: 950 of
														// 1000 plus 100 gives 1050, which is set back to
														// 1000.
														heal_val = item_heal_hp_add_tbl[effect_no - 1];
														sint_add2(app, app.scr_hensu, 394 + slot, 1115 + slot, heal_val);

														if (sint_get2(app, app.scr_hensu, 394 + slot, 1115 + slot) > stat_max)
														{
															sint_set2(app, app.scr_hensu, 394 + slot, 1115 + slot, stat_max);
														}

														app.cptDrw |= 2;

														// `item_set_flg` limits the heal sound to one play
														// per use, across all targets and units.
														if (item_set_flg == 0)
														{
															snd_req_sub(app, KEY_DIR_3, 1);
															item_set_flg = 1;
														}

														done_flg = 1;
														skip++;
													}
													else
													{
														not_use = 0;
													}
												}
												else
												{
													not_use = 0;
												}
											}

											// Example: five units on one target missing 300 HP, at
											// 100 per unit. Units one to three heal, the fourth
											// finds HP full and breaks, so `use_cnt` is 3.
											if (skip != 0)
											{
												use_cnt++;
											}
											else if (item_cnt > 1)
											{
												break;
											}
										}

										// If no unit had any effect, the "already at max" dialog
										// is shown.
										if (use_cnt == 0)
										{
											app.dialogFlg = 2;

											if (japan)
											{
												dialog(app, "すでに最大値なので使用できません！");
											}
											else
											{
												dialog(app, "Already at max!");
											}
										}
									}
									else if (effect_no <= KEY_DIR_5)
									{
										// MPを回復
										if (sint_get2(app, app.scr_hensu, 394 + slot, 1115 + slot) > 0)
										{
											// MP restore needs the target alive. The MP cap is the
											// sum of `scr_hensu` 418, 554 and 730 for that
											// character, and the amount is `item_heal_mp_add_tbl`
											// at `effect_no - KEY_DIR_SC_UP`.
											for (n = 0; n < item_cnt; n++)
											{
												skip = 0;
												stat_max = (short)(app.scr_hensu[418 + slot] + app.scr_hensu[554 + slot] + app.scr_hensu[730 + slot]);

												if (get_chr_sp(app, slot) < stat_max)
												{
													heal_val = item_heal_mp_add_tbl[effect_no - KEY_DIR_SC_UP];

													add_chr_sp(app, slot, heal_val);

													app.cptDrw |= 2;

													if (item_set_flg == 0)
													{
														snd_req_sub(app, KEY_DIR_3, 1);
														item_set_flg = 1;
													}

													done_flg = 1;
													skip++;
												}
												else
												{
													not_use = 0;
												}

												if (skip != 0)
												{
													use_cnt++;
												}
												else if (item_cnt > 1)
												{
													break;
												}
											}

											if (use_cnt == 0)
											{
												app.dialogFlg = 2;

												if (japan)
												{
													dialog(app, "すでに最大値なので使用できません！");
												}
												else
												{
													dialog(app, "Already at max!");
												}
											}
										}
										else
										{
											// A fallen target refuses the item, which is kept.
											not_use = 0;
											app.dialogFlg = 2;

											if (japan)
											{
												dialog(app, "使用できません！");
											}
											else
											{
												dialog(app, "Cannot use!");
											}
										}
									}
									else if (effect_no <= KEY_DIR_11)
									{
										// HPMPを回復
										if (effect_no >= KEY_DIR_10)
										{
											// Combined HP and MP restore; from `KEY_DIR_10` up it
											// covers the whole party. Row 0 of
											// `item_heal_hmp_add_tbl` gives the HP amount and row
											// 1 the MP amount, both at `effect_no - KEY_DIR_6`.
											target_max = app.player_max;
										}

										for (n = 0; n < item_cnt; n++)
										{
											skip = 0;

											for (num = 0; num < target_max; num++)
											{
												if (target_max > 1)
												{
													t_chr = num;
												}
												else
												{
													t_chr = app.selUse;
												}

												slot = app.scr_hensu[269 + t_chr];

												if (slot < 0)
												{
													continue;
												}

												if (sint_get2(app, app.scr_hensu, 394 + slot, 1115 + slot) > 0)
												{
													// Here `not_use` serves as a counter. It starts at 2
													// and loses one for each of HP and MP already full,
													// so 0 means the target needed nothing. For example,
													// full HP with low MP leaves 1, which counts as a
													// use.
													not_use = 2;
													stat_max = chr_para_get(app, slot, 8);

													if (sint_get2(app, app.scr_hensu, 394 + slot, 1115 + slot) < stat_max)
													{
														heal_val = item_heal_hmp_add_tbl[0][effect_no - KEY_DIR_6];
														sint_add2(app, app.scr_hensu, 394 + slot, 1115 + slot, heal_val);

														if (sint_get2(app, app.scr_hensu, 394 + slot, 1115 + slot) > stat_max)
														{
															sint_set2(app, app.scr_hensu, 394 + slot, 1115 + slot, stat_max);
														}
													}
													else
													{
														not_use--;
													}

													// MP is kept directly in `scr_hensu` 410+slot and
													// clamped to the sum of entries 418, 554 and 730.
													stat_max = (short)(app.scr_hensu[418 + slot] + app.scr_hensu[554 + slot] + app.scr_hensu[730 + slot]);

													if (app.scr_hensu[410 + slot] < stat_max)
													{
														add_val = (short)item_heal_hmp_add_tbl[1][effect_no - KEY_DIR_6];

														app.scr_hensu[410 + slot] += add_val;

														if (app.scr_hensu[410 + slot] > stat_max)
														{
															app.scr_hensu[410 + slot] = (short)stat_max;
														}
													}
													else
													{
														not_use--;
													}

													if (not_use != 0)
													{
														not_use = 1;
														app.cptDrw |= 2;

														if (item_set_flg == 0)
														{
															snd_req_sub(app, KEY_DIR_3, 1);
															item_set_flg = 1;
														}

														done_flg = 1;
														skip++;
													}
												}
											}

											if (skip != 0)
											{
												use_cnt++;
											}
											else if (item_cnt > 1)
											{
												break;
											}
										}

										if (use_cnt == 0)
										{
											app.dialogFlg = 2;

											if (japan)
											{
												dialog(app, "すでに最大値なので使用できません！");
											}
											else
											{
												dialog(app, "Already at max!");
											}
										}
									}
									else if (effect_no == KEY_DIR_13)
									{
										// Effect `KEY_DIR_13` clears the `SYS_KEY_BUTTON_OFF`
										// status bit with `-513`, which is `~512`. If the bit is
										// not set, the item is refused and kept.
										if ((app.scr_hensu[1040 + slot] & SYS_KEY_BUTTON_OFF) != 0)
										{
											app.scr_hensu[1040 + slot] &= -513;
											app.cptDrw |= 2;
											snd_req_sub(app, KEY_DIR_17, 1);
											done_flg = 1;
										}
										else
										{
											not_use = 0;
											app.dialogFlg = 2;

											if (japan)
											{
												dialog(app, "使用できません！");
											}
											else
											{
												dialog(app, "Cannot use!");
											}
										}
									}
									else if (effect_no == KEY_DIR_14)
									{
										// Effect `KEY_DIR_14` works the same way for the
										// `SYS_KEY_BUTTON_MOVE_END` bit, cleared with `-1025`
										// (`~1024`).
										if ((app.scr_hensu[1040 + slot] & SYS_KEY_BUTTON_MOVE_END) != 0)
										{
											app.scr_hensu[1040 + slot] &= -1025;
											app.cptDrw |= 2;
											snd_req_sub(app, KEY_DIR_17, 1);
											done_flg = 1;
										}
										else
										{
											not_use = 0;
											app.dialogFlg = 2;

											if (japan)
											{
												dialog(app, "使用できません！");
											}
											else
											{
												dialog(app, "Cannot use!");
											}
										}
									}
									else if (effect_no == 83)
									{
										// Effect 83 tests bit 32768 and clears it with `&= 32767`,
										// which keeps only the low 15 bits.
										if ((app.scr_hensu[1040 + slot] & 32768) != 0)
										{
											app.scr_hensu[1040 + slot] &= 32767;
											app.cptDrw |= 2;
											snd_req_sub(app, KEY_DIR_17, 1);
											done_flg = 1;
										}
										else
										{
											not_use = 0;
											app.dialogFlg = 2;

											if (japan)
											{
												dialog(app, "使用できません！");
											}
											else
											{
												dialog(app, "Cannot use!");
											}
										}
									}
									else if (effect_no == KEY_DIR_12 || effect_no == 62)
									{
										// 状態異常回復
										if ((app.scr_hensu[1040 + slot] & 48640) != 0)
										{
											// Full cure: if any bit in 48640 is set, the status
											// word is reduced to its 16384 bit alone. The float
											// state toggled by effect 67 survives and every other
											// bit is cleared.
											app.scr_hensu[1040 + slot] &= 16384;

											app.cptDrw |= 2;
											snd_req_sub(app, KEY_DIR_17, 1);

											done_flg = 1;

											app.dialogFlg = 2;

											if (japan)
											{
												// When this is the last unit (owned count at most
												// 1), the used-up line is placed in `diaSubStr`
												// before the dialog opens.
												if (get_have_item_num(app, app.use_item_num, 0, 0) <= 1)
												{
													app.diaSubStr = string.Format("{0}を使い切りました｡", item_nam_tbl[app.use_item_num]);
												}

												dialog(app, "状態異常が回復しました。");
											}
											else
											{
												if (get_have_item_num(app, app.use_item_num, 0, 0) <= 1)
												{
													app.diaSubStr = string.Format("{0} used up.", e_item_nam_tbl[app.use_item_num]);
												}

												dialog(app, "Abnormal status cured!");
											}
										}
										else
										{
											not_use = 0;
											app.dialogFlg = 2;

											if (japan)
											{
												dialog(app, "使用できません！");
											}
											else
											{
												dialog(app, "Cannot use!");
											}
										}
									}
									else if (effect_no == 67)
									{
										// Effect 67 toggles float on a living target. A target
										// without bit 16384 gains it; one with it loses it only
										// when `fly_down_chk` allows. Either change resets
										// `scr_hensu` 1029+slot.
										if (sint_get2(app, app.scr_hensu, 394 + slot, 1115 + slot) > 0)
										{
											if ((app.scr_hensu[1040 + slot] & 16384) == 0)
											{
												app.scr_hensu[1040 + slot] |= 16384;
												app.scr_hensu[1029 + slot] = 0;

												app.cptDrw |= 2;

												snd_req_sub(app, KEY_DIR_17, 1);
											}
											else if (fly_down_chk(app, btl_narabi_idx_get(app, slot)) != 0)
											{
												app.scr_hensu[1040 + slot] &= -16385;
												app.scr_hensu[1029 + slot] = 0;

												app.cptDrw |= 2;

												snd_req_sub(app, KEY_DIR_17, 1);
											}
											else
											{
												not_use = 0;
												app.dialogFlg = 2;

												if (japan)
												{
													dialog(app, "効果がありませんでした!");
												}
												else
												{
													dialog(app, "No effect!");
												}
											}
										}
										else
										{
											not_use = 0;
											app.dialogFlg = 2;

											if (japan)
											{
												dialog(app, "使用できません!");
											}
											else
											{
												dialog(app, "Cannot use!");
											}
										}
									}
									else if (effect_no == KEY_DIR_30)
									{
										// Effect `KEY_DIR_30` sets 1095 to 0 and 1094 to 200,
										// writes `KEY_DIR_23` to `scr_hensu` 3 and 1 to
										// `scr_hensu` 0, then closes the menu at once with
										// `encount_off_mode` 0.
										app.scr_hensu[1095] = 0;

										app.scr_hensu[1094] = 200;
										app.scr_hensu[1094] *= cel_move_cnt;
										app.scr_hensu[1094] /= cel_move_cnt;

										snd_req_sub(app, KEY_DIR_17, 1);
										done_flg = 1;

										app.scr_hensu[3] = KEY_DIR_23;
										app.scr_hensu[0] = 1;

										app.map_rewrite_flg = 1;
										app.mnuFlg = 0;
										app.scr_hensu[7] = 0;
										app.sftKeyChg = 0;
										app.sftKeyChg2 = 0;
										app.not_flip_cnt = 2;
										app.encount_off_mode = 0;

										kill_menu_ret_all(app);
										menu_bup_img_delete(app);
										shared_data.key_spr_not_draw = 0;
									}
									else if ((effect_no >= KEY_DIR_23 && effect_no < KEY_DIR_30) || effect_no == 77 || effect_no == 80 || effect_no == 81)
									{
										// Stat-raising items (`KEY_DIR_23` up to but not including
										// `KEY_DIR_30`, plus 77, 80 and 81) need the target alive.
										// `stat_max` is 99999 for `KEY_DIR_23` and 9999 otherwise.
										// The name tables below use `get_stat` index 0 for max HP,
										// 1 for max EN, and 2–5 for the four stats.
										if (sint_get2(app, app.scr_hensu, 394 + slot, 1115 + slot) > 0)
										{
											int max_cnt;

											stat_max = 9999;

											if (effect_no == KEY_DIR_23)
											{
												stat_max = 99999;
											}
											else if (effect_no == KEY_DIR_24)
											{
												stat_max = 9999;
											}

											max_cnt = 0;

											// Effects 80 and 81 raise randomly chosen stats.
											// `add_val_tbl` totals the gain per stat index for the
											// message, and `stat_num_flg` marks the stats chosen
											// in the current unit.
											if (effect_no == 80 || effect_no == 81)
											{
												int[] add_val_tbl = new int[6];
												bool[] stat_num_flg = new bool[4];
												int stat_add_no = 0;

												// Tier from column 1: 0 gives `KEY_DIR_ANA_ALL` per
												// stat and any other value gives 100. Effect 81
												// replaces this amount below.
												if (item_dat_tbl[app.have_item_list[app.itemIdx]][1] == 0)
												{
													add_val = (short)KEY_DIR_ANA_ALL;
												}
												else
												{
													add_val = 100;
												}

												for (n = 0; n < item_cnt; n++)
												{
													skip = 0;

													if (effect_no == 80)
													{
														int tmp;

														stat_add_no = 0;
														tmp = 0;

														// A stat qualifies while both its mode 0 and mode 2
														// values are under the cap. A stat whose mode 2
														// value is at the cap adds to `max_cnt`, which later
														// chooses the message.
														for (num = 0; num < 4; num++)
														{
															if (get_stat(app, slot, 2 + num, 0) < stat_max &&
																get_stat(app, slot, 2 + num, 2) < stat_max)
															{
																stat_add_no = 1;
																tmp++;
															}
															else if (get_stat(app, slot, 2 + num, 2) >= stat_max)
															{
																max_cnt++;
															}
															stat_num_flg[num] = false;
														}

														if (stat_add_no != 0)
														{
															// At most two stats rise per unit. Because `tmp`
															// never exceeds the number of qualifying stats, the
															// random draw below always finds enough and ends.
															if (tmp > 2)
															{
																tmp = 2;
															}

															// Draws indices 0–3 with `srnd % 4`, retrying
															// through `num--` whenever a stat does not qualify
															// or was already drawn, until `tmp` distinct stats
															// are marked.
															for (num = 0; num < tmp; num++)
															{
																int p4 = srnd(app) % 4;

																if (get_stat(app, slot, 2 + p4, 0) < stat_max && get_stat(app, slot, 2 + p4, 2) < stat_max && !stat_num_flg[p4])
																{
																	stat_num_flg[p4] = true;
																}
																else
																{
																	num--;
																}
															}

															// Example with `add_val` 100 where stats 2 and 5 are
															// drawn: both rise by 100, `skip` becomes 2, and
															// `add_val_tbl[2]` and `add_val_tbl[5]` each gain
															// 100.
															for (num = 0; num < 4; num++)
															{
																if (!stat_num_flg[num])
																{
																	continue;
																}

																if (get_stat(app, slot, 2 + num, 2) < stat_max)
																{
																	stat_add_set(app, slot, 2 + num, add_val, 1);
																	skip++;
																	add_val_tbl[2 + num] += add_val;
																}
															}
														}
													}
													else
													{
														// Effect 81 adds 1000 or 2000 by tier. With a chance
														// of `KEY_DIR_ANA_ALL` in 100 (`srnd % 100`) max HP
														// is picked. Otherwise max EN is picked, falling
														// back to max HP when EN's mode 2 value is capped.
														if (item_dat_tbl[app.have_item_list[app.itemIdx]][1] == 0)
														{
															add_val = 1000;
														}
														else
														{
															add_val = 2000;
														}

														stat_add_no = 0;
														stat_num_flg[0] = stat_num_flg[1] = false;

														if (srnd(app) % 100 < KEY_DIR_ANA_ALL)
														{
															if (get_stat(app, slot, 0, 0) < 99999 && get_stat(app, slot, 0, 2) < 99999)
															{
																stat_add_no = 1;
																stat_num_flg[0] = true;
															}
															else if (get_stat(app, slot, 0, 2) >= 99999)
															{
																max_cnt++;
															}
														}

														if (!stat_num_flg[0])
														{
															if (get_stat(app, slot, 1, 0) < 9999 && get_stat(app, slot, 1, 2) < 9999)
															{
																stat_add_no = 1;
																stat_num_flg[1] = true;
															}
															else if (get_stat(app, slot, 1, 2) >= 9999)
															{
																if (get_stat(app, slot, 0, 0) < 99999 && get_stat(app, slot, 0, 2) < 99999)
																{
																	stat_add_no = 1;
																	stat_num_flg[0] = true;
																}
																else if (get_stat(app, slot, 0, 2) >= 99999)
																{
																	max_cnt++;
																}
															}
														}

														if (stat_add_no != 0)
														{
															if (get_stat(app, slot, 0, 2) < 99999 && stat_num_flg[0])
															{
																stat_add_set(app, slot, 0, add_val, 1);
																skip++;
																add_val_tbl[0] += add_val;
															}

															if (get_stat(app, slot, 1, 2) < 9999 && stat_num_flg[1])
															{
																// EN gains one fifth of the amount: 2000 adds 400
																// and 1000 adds 200.
																stat_add_set(app, slot, 1, add_val / 5, 1);
																skip++;
																add_val_tbl[1] += add_val / 5;
															}
														}
													}

													if (skip != 0)
													{
														use_cnt++;
													}
													else if (item_cnt > 1)
													{
														break;
													}
												}

												// Both effects always end with a dialog.
												app.dialogFlg = 2;

												if (use_cnt == 0)
												{
													not_use = 0;

													if (japan)
													{
														// A `max_cnt` below the stat count (4 for 80, 2 for
														// 81) shows the plain "already at max" text.
														// Otherwise the two-line "base values at max" text
														// is shown, with `diaSubStr` as its second line.
														if (effect_no == 80 && max_cnt < 4 ||
															effect_no == 81 && max_cnt < 2)
														{
															dialog(app, "すでに最大値なので使用できません！");
														}
														else
														{
															app.diaSubStr = "使用できません！";

															if (effect_no == 80)
															{
																dialog(app, "全パラメータの基本値が最大値なので");
															}
															else
															{
																dialog(app, "ＨＰ、ＥＮの基本値が最大値なので");
															}
														}
													}
													else if (effect_no == 80 && max_cnt < 4 ||
															 effect_no == 81 && max_cnt < 2)
													{
														dialog(app, "Already at max!");
													}
													else
													{
														app.diaSubStr = "Cannot use!";

														if (effect_no == 80)
														{
															dialog(app, "All base parameters are at max.");
														}
														else
														{
															dialog(app, "HP & EN parameters are at max.");
														}
													}
												}
												else
												{
													// Builds the gain text. The first two stats named go
													// into `add_get_str`, the main line; any further
													// ones go into `add_get_str2`, which becomes
													// `diaSubStr`.
													string add_get_str2 = string.Empty;
													snd_req_sub(app, KEY_DIR_17, 1);

													done_flg = 1;

													app.cptDrw |= 2;

													add_get_str = string.Empty;

													if (effect_no == 80)
													{
														string[] paraName = { "ＳＴＲ", "ＶＩＴ", "ＩＮＴ", "ＳＰＤ" };
														string[] paraName_e = { "STR", "VIT", "SPD", "INT" };
														int cnt = 0;

														for (num = 0; num < 4; num++)
														{
															if (add_val_tbl[2 + num] != 0)
															{
																if (japan)
																{
																	if (cnt < 2)
																	{
																		if (add_get_str != string.Empty)
																		{
																			add_get_str += "、";
																		}

																		add_get_str += paraName[num] + "が" + add_val_tbl[2 + num];
																	}
																	else
																	{
																		if (add_get_str2 != string.Empty)
																		{
																			add_get_str2 += "、";
																		}

																		add_get_str2 += paraName[num] + "が" + add_val_tbl[2 + num];
																	}
																}
																else
																{
																	if (cnt < 2)
																	{
																		if (add_get_str != string.Empty)
																		{
																			add_get_str += ", ";
																		}

																		add_get_str += paraName_e[num] + " " + add_val_tbl[2 + num];
																	}
																	else
																	{
																		if (add_get_str2 != string.Empty)
																		{
																			add_get_str2 += ", ";
																		}

																		add_get_str2 += paraName_e[num] + " " + add_val_tbl[2 + num];
																	}
																}

																cnt++;
															}
														}

														// The "increased" suffix goes on the line that ends
														// the message: the main line when up to two stats
														// are named, the second line when three or four are.
														if (japan)
														{
															if (cnt < 3)
															{
																add_get_str += "増加しました。";
															}
															else
															{
																add_get_str2 += "増加しました。";
															}
														}
														else
														{
															if (cnt < 3)
															{
																add_get_str += " increased!";
															}
															else
															{
																add_get_str2 += " increased!";
															}
														}
													}
													else
													{
														string[] paraName = { "最大ＨＰ", "最大ＥＮ" };
														string[] paraName_e = { "Max HP", "Max EN" };

														for (num = 0; num < 2; num++)
														{
															if (add_val_tbl[num] != 0)
															{
																if (japan)
																{
																	if (add_get_str != string.Empty)
																	{
																		add_get_str += "、";
																	}

																	add_get_str += paraName[num] + "が" + add_val_tbl[num];
																}
																else
																{
																	if (add_get_str != string.Empty)
																	{
																		add_get_str += ", ";
																	}

																	add_get_str += paraName_e[num] + " " + add_val_tbl[num];
																}
															}
														}

														if (japan)
														{
															add_get_str += "増加しました。";
														}
														else
														{
															add_get_str += " increased!";
														}
													}

													// `diaSubStr` is set even when `add_get_str2` is
													// empty, which clears any earlier sub line.
													app.diaSubStr = add_get_str2;

													// When the owned count minus `use_cnt` reaches zero,
													// the used-up notice goes to `dia_sub_str[0]` if the
													// second line is taken, otherwise into `diaSubStr`.
													if (get_have_item_num(app, app.use_item_num, 0, 0) - use_cnt <= 0)
													{
														if (japan)
														{
															if (add_get_str2 != string.Empty)
															{
																app.dia_sub_str[0] = string.Format("{0}を使い切りました｡", item_nam_tbl[app.use_item_num]);
															}
															else
															{
																app.diaSubStr = string.Format("{0}を使い切りました｡", item_nam_tbl[app.use_item_num]);
															}
														}
														else
														{
															if (add_get_str2 != string.Empty)
															{
																app.dia_sub_str[0] = string.Format("{0} used up.", e_item_nam_tbl[app.use_item_num]);
															}
															else
															{
																app.diaSubStr = string.Format("{0} used up.", e_item_nam_tbl[app.use_item_num]);
															}
														}
													}

													dialog(app, add_get_str);
												}
											}
											else if (effect_no == KEY_DIR_29 || effect_no == 77)
											{
												// Effects `KEY_DIR_29` and 77 give fixed raises per
												// unit. `inc_hp`, `inc_en` and `inc_stat` total them
												// for the message.
												int inc_hp = 0;
												int can_add = 0;
												int inc_en = 0;
												int inc_stat = 0;
												int en_add = 0;
												int stat_add;

												// `stat_add` is 3 for tier 0 and 5 otherwise;
												// `KEY_DIR_29` applies it to each of the four stats
												// under the cap.
												if (item_dat_tbl[app.have_item_list[app.itemIdx]][1] == 0)
												{
													stat_add = 3;
												}
												else
												{
													stat_add = 5;
												}

												for (n = 0; n < item_cnt; n++)
												{
													skip = 0;

													if (effect_no == KEY_DIR_29)
													{
														can_add = 0;

														for (num = 0; num < 4; num++)
														{
															if (get_stat(app, slot, 2 + num, 0) < stat_max &&
																get_stat(app, slot, 2 + num, 2) < stat_max)
															{
																can_add = 1;
															}
															else if (get_stat(app, slot, 2 + num, 2) >= stat_max)
															{
																max_cnt++;
															}
														}

														if (can_add != 0)
														{
															for (num = 0; num < 4; num++)
															{
																if (get_stat(app, slot, 2 + num, 2) < stat_max)
																{
																	stat_add_set(app, slot, 2 + num, stat_add, 1);
																	skip += 100;
																}
															}
														}
													}

													if (effect_no == 77 || effect_no == KEY_DIR_29)
													{
														// The HP gain `add_val` is 10 or `KEY_DIR_6`, and
														// the EN gain `en_add` is 5 or 10, by tier.
														if (item_dat_tbl[app.have_item_list[app.itemIdx]][1] == 0)
														{
															add_val = 10;
															en_add = 5;
														}
														else
														{
															add_val = (short)KEY_DIR_6;
															en_add = 10;
														}

														can_add = 0;

														// Max HP rises only while both of its values are
														// under 99999, whatever `stat_max` is for this
														// effect.
														if (get_stat(app, slot, 0, 0) < 99999 &&
															get_stat(app, slot, 0, 2) < 99999)
														{
															can_add = 1;
														}
														else if (get_stat(app, slot, 0, 2) >= 99999)
														{
															max_cnt++;
														}

														if (can_add != 0 && get_stat(app, slot, 0, 2) < 99999)
														{
															stat_add_set(app, slot, 0, add_val, 1);
															skip++;
														}

														// Effect 77 also raises EN.
														if (effect_no == 77)
														{
															if (get_stat(app, slot, 1, 0) < stat_max &&
																get_stat(app, slot, 1, 2) < stat_max)
															{
																stat_add_set(app, slot, 1, en_add, 1);
																skip += 10;
															}
															else if (get_stat(app, slot, 1, 2) >= stat_max)
															{
																max_cnt++;
															}
														}
													}

													if (skip != 0)
													{
														use_cnt++;

														// The three totals are decoded from skip, which adds
														// 1 for the HP raise, 10 for the EN raise and 100 for
														// each stat raise.
														// For example, one HP raise plus four stat raises
														// gives 401: 401 % 10 = 1 adds to inc_hp, 401 / 10 =
														// 40 adds to inc_en, and 401 / 100 = 4 adds to
														// inc_stat.
														if (skip % 10 != 0)
														{
															inc_hp += add_val;
														}

														if (skip / 10 != 0)
														{
															inc_en += en_add;
														}

														if (skip / 100 != 0)
														{
															inc_stat += stat_add;
														}
													}
													else if (item_cnt > 1)
													{
														break;
													}
												}

												app.dialogFlg = 2;

												if (use_cnt == 0)
												{
													not_use = 0;

													if (japan)
													{
														// Chooses the message the same way as effects 80 and
														// 81, with 4 as the count for `KEY_DIR_29` and 2 for
														// effect 77.
														if (effect_no == KEY_DIR_29 && max_cnt < 4 ||
															effect_no == 77 && max_cnt < 2)
														{
															dialog(app, "すでに最大値なので使用できません！");
														}
														else
														{
															app.diaSubStr = "使用できません！";

															if (effect_no == KEY_DIR_29)
															{
																dialog(app, "全ステータスの基本値が最大値なので");
															}
															else
															{
																dialog(app, "ＨＰ、ＥＮの基本値が最大値なので");
															}
														}
													}
													else if (effect_no == KEY_DIR_29 && max_cnt < 4 ||
															 effect_no == 77 && max_cnt < 2)
													{
														dialog(app, "Already at max!");
													}
													else
													{
														app.diaSubStr = "Cannot use!";

														if (effect_no == KEY_DIR_29)
														{
															dialog(app, "All base parameters are at max.");
														}
														else
														{
															dialog(app, "HP & EN parameters are at max.");
														}
													}
												}
												else
												{
													snd_req_sub(app, KEY_DIR_17, 1);
													done_flg = 1;
													app.cptDrw |= 2;

													if (japan)
													{
														if (effect_no == KEY_DIR_29)
														{
															// For `KEY_DIR_29`, the stat gain fills the main
															// line and the HP gain the second line; effect 77
															// fits both gains on the main line.
															add_get_str = string.Format("ＳＴＲ、ＶＩＴ、ＩＮＴ、ＳＰＤが{0}増加しました。", get_str_large_num(app, inc_stat, 1));
															app.diaSubStr = string.Format("最大ＨＰが{0}増加しました。", get_str_large_num(app, inc_hp, 1));
														}
														else
														{
															add_get_str = string.Format("最大ＨＰが{0}、ＥＮが{1}増加しました。", get_str_large_num(app, inc_hp, 1), get_str_large_num(app, inc_en, 1));
														}
													}
													else
													{
														if (effect_no == KEY_DIR_29)
														{
															add_get_str = string.Format("STR , VIT, INT & SPD increased by {0}!", get_str_large_num(app, inc_stat, 1));
															app.diaSubStr = string.Format("Max HP increased by {0}!", get_str_large_num(app, inc_hp, 1));
														}
														else
														{
															add_get_str = string.Format("Max HP & EN increased by {0} & {1}!", get_str_large_num(app, inc_hp, 1), get_str_large_num(app, inc_en, 1));
														}
													}

													// Because `KEY_DIR_29` already uses `diaSubStr`, its
													// used-up notice goes to `dia_sub_str[0]`.
													if (get_have_item_num(app, app.use_item_num, 0, 0) - use_cnt <= 0)
													{
														if (japan)
														{
															if (effect_no == KEY_DIR_29)
															{
																app.dia_sub_str[0] = string.Format("{0}を使い切りました｡", item_nam_tbl[app.use_item_num]);
															}
															else
															{
																app.diaSubStr = string.Format("{0}を使い切りました｡", item_nam_tbl[app.use_item_num]);
															}
														}
														else
														{
															if (effect_no == KEY_DIR_29)
															{
																app.dia_sub_str[0] = string.Format("{0} used up.", e_item_nam_tbl[app.use_item_num]);
															}
															else
															{
																app.diaSubStr = string.Format("{0} used up.", e_item_nam_tbl[app.use_item_num]);
															}
														}
													}

													dialog(app, add_get_str);
												}
											}
											else
											{
												// Single-stat items: `effect_no - KEY_DIR_23` is
												// both the `get_stat` index and the name index, from
												// 0 to 5.
												string[] paraName = { "最大ＨＰ", "最大ＥＮ", "ＳＴＲ", "ＶＩＴ", "ＩＮＴ", "ＳＰＤ" };
												string[] paraName_e = { "Max HP", "Max EN", "STR", "VIT", "SPD", "INT" };
												int add_get_val_sum = 0;
												int base_val, get_val;

												for (n = 0; n < item_cnt; n++)
												{
													skip = 0;
													base_val = get_stat(app, slot, effect_no - KEY_DIR_23, 0);
													get_val = get_stat(app, slot, effect_no - KEY_DIR_23, 2);

													if (base_val < stat_max && get_val < stat_max)
													{
														// Tier 0 adds 10 to max HP, 5 to max EN and 3 to
														// other stats; any other tier adds `KEY_DIR_6`, 7
														// and 10.
														if (item_dat_tbl[app.have_item_list[app.itemIdx]][1] == 0)
														{
															add_val = 3;

															if (effect_no == KEY_DIR_23)
															{
																add_val = 10;
															}
															else if (effect_no == KEY_DIR_24)
															{
																add_val = 5;
															}
														}
														else
														{
															add_val = 10;

															if (effect_no == KEY_DIR_23)
															{
																add_val = (short)KEY_DIR_6;
															}
															else if (effect_no == KEY_DIR_24)
															{
																add_val = 7;
															}
														}

														stat_add_set(app, slot, effect_no - KEY_DIR_23, add_val, 1);
														app.cptDrw |= 2;

														if (item_set_flg == 0)
														{
															snd_req_sub(app, KEY_DIR_17, 1);
															item_set_flg = 1;
														}

														done_flg = 1;
														skip++;
														add_get_val_sum += add_val;
													}
													else
													{
														// `max_cnt` 1 records that the mode 0 value is under
														// the cap but the mode 2 value is not. This selects
														// the named "base value at max" message instead of
														// the plain one.
														not_use = 0;

														if (base_val < stat_max && get_val >= stat_max)
														{
															max_cnt = 1;
														}
													}

													if (skip != 0)
													{
														use_cnt++;
													}
													else if (item_cnt > 1)
													{
														break;
													}
												}

												app.dialogFlg = 2;

												if (use_cnt == 0)
												{
													if (japan)
													{
														if (max_cnt == 0)
														{
															dialog(app, "すでに最大値なので使用できません！");
														}
														else
														{
															app.diaSubStr = "使用できません！";
															dialog(app, string.Format("{0}の基本値が最大値なので", paraName[effect_no - KEY_DIR_23]));
														}
													}
													else if (max_cnt == 0)
													{
														dialog(app, "Already at max!");
													}
													else
													{
														app.diaSubStr = "Cannot use!";
														dialog(app, string.Format("{0} base parameter is at max.", paraName_e[effect_no - KEY_DIR_23]));
													}
												}
												else
												{
													if (japan)
													{
														add_get_str = string.Format("{0}が{1}増加しました。", paraName[effect_no - KEY_DIR_23], get_str_large_num(app, add_get_val_sum, 1));

														if (get_have_item_num(app, app.use_item_num, 0, 0) - use_cnt <= 0)
														{
															app.diaSubStr = string.Format("{0}を使い切りました｡", item_nam_tbl[app.use_item_num]);
														}
													}
													else
													{
														add_get_str = string.Format("{0} increased by {1}!", paraName_e[effect_no - KEY_DIR_23], get_str_large_num(app, add_get_val_sum, 1));

														if (get_have_item_num(app, app.use_item_num, 0, 0) - use_cnt <= 0)
														{
															app.diaSubStr = string.Format("{0} used up.", e_item_nam_tbl[app.use_item_num]);
														}
													}

													dialog(app, add_get_str);
												}
											}
										}
										else
										{
											not_use = 0;
											app.dialogFlg = 2;

											if (japan)
											{
												dialog(app, "使用できません！");
											}
											else
											{
												dialog(app, "Cannot use!");
											}
										}
									}
									else if (effect_no == KEY_DIR_MENU)
									{
										// Effect `KEY_DIR_MENU` writes `KEY_DIR_19` to `scr_hensu`
										// 3 and closes the menu. The item is kept when
										// `map_escape_tbl` has a negative entry for map
										// `scr_hensu` 260, or when `scr_hensu` 264 is nonzero.
										app.scr_hensu[3] = KEY_DIR_19;
										app.scr_hensu[0] = 1;

										app.map_rewrite_flg = 1;
										app.mnuFlg = 0;
										app.scr_hensu[7] = 0;
										app.sftKeyChg = 0;
										app.sftKeyChg2 = 0;
										app.not_flip_cnt = 2;

										// A negative escape entry sets 264 to 2 if it was 0, which
										// also leads to the keep path below.
										if (map_escape_tbl[app.scr_hensu[260]][0] < 0)
										{
											if (app.scr_hensu[264] == 0)
											{
												app.scr_hensu[264] = 2;
											}

											not_use = 0;
										}

										app.item_use_mode = 0;

										// `ply_atr_now_eve` and `bk_talk_id` are reset to -1 only
										// when 264 is still 0.
										if (app.scr_hensu[264] == 0)
										{
											app.ply_atr_now_eve = -1;
											app.bk_talk_id = -1;
										}
										else
										{
											not_use = 0;
										}

										kill_menu_ret_all(app);
										menu_bup_img_delete(app);
										shared_data.key_spr_not_draw = 0;
									}
									else if (effect_no == 71)
									{
										// Effect 71 lowers `scr_hensu` 800+slot by one and refuses
										// at zero, so this item never takes the value below 0.
										if (app.scr_hensu[800 + slot] > 0)
										{
											app.scr_hensu[800 + slot]--;
											app.cptDrw |= 2;
											snd_req_sub(app, KEY_DIR_17, 1);

											done_flg = 1;
										}
										else
										{
											not_use = 0;
											app.dialogFlg = 2;

											if (japan)
											{
												dialog(app, "これ以上下げられません！");
											}
											else
											{
												dialog(app, "Cannot be lowered any further!");
											}
										}
									}
									else if (effect_no == KEY_DIR_31 || effect_no == 79)
									{
										// Effects `KEY_DIR_31` and 79 treat the whole party at
										// once, covering HP, MP and status for every living
										// member, and count as a single use.
										skip = 0;

										for (num = 0; num < app.player_max; num++)
										{
											slot = app.scr_hensu[269 + num];

											if (slot < 0)
											{
												continue;
											}

											if (sint_get2(app, app.scr_hensu, 394 + slot, 1115 + slot) > 0)
											{
												// `not_use` starts at 3 and loses one each for full
												// HP, full MP and no status bit in 48640, so 0 means
												// the member needed nothing.
												not_use = 3;

												stat_max = chr_para_get(app, slot, 8);

												if (sint_get2(app, app.scr_hensu, 394 + slot, 1115 + slot) < stat_max)
												{
													if (effect_no == KEY_DIR_31)
													{
														// The heal is column 1 percent of the cap, rounded
														// up. A cap of 333 at 30 gives 9990 / 100 = 99 with
														// remainder 90, so 100; a cap of 250 gives exactly
														// 75. Effect 79 heals the full cap.
														heal_val = (stat_max * item_dat_tbl[app.have_item_list[app.itemIdx]][1]) / 100;

														if ((stat_max * item_dat_tbl[app.have_item_list[app.itemIdx]][1]) % 100 != 0)
														{
															heal_val++;
														}
													}
													else
													{
														heal_val = stat_max;
													}

													sint_add2(app, app.scr_hensu, 394 + slot, 1115 + slot, heal_val);

													if (sint_get2(app, app.scr_hensu, 394 + slot, 1115 + slot) > stat_max)
													{
														sint_set2(app, app.scr_hensu, 394 + slot, 1115 + slot, stat_max);
													}
												}
												else
												{
													not_use--;
												}

												stat_max = (short)(app.scr_hensu[418 + slot] + app.scr_hensu[554 + slot] + app.scr_hensu[730 + slot]);

												if (app.scr_hensu[410 + slot] < stat_max)
												{
													if (effect_no == KEY_DIR_31)
													{
														// MP uses the same rounded-up percentage, cast to
														// `short`.
														add_val = (short)((stat_max * item_dat_tbl[app.have_item_list[app.itemIdx]][1]) / 100);

														if ((stat_max * item_dat_tbl[app.have_item_list[app.itemIdx]][1]) % 100 != 0)
														{
															add_val++;
														}
													}
													else
													{
														add_val = (short)stat_max;
													}

													app.scr_hensu[410 + slot] += add_val;

													if (app.scr_hensu[410 + slot] > stat_max)
													{
														app.scr_hensu[410 + slot] = (short)stat_max;
													}
												}
												else
												{
													not_use--;
												}

												if ((app.scr_hensu[1040 + slot] & 48640) != 0)
												{
													app.scr_hensu[1040 + slot] &= 16384;
												}
												else
												{
													not_use--;
												}

												if (not_use != 0)
												{
													not_use = 1;
													app.cptDrw |= 2;

													if (item_set_flg == 0)
													{
														snd_req_sub(app, KEY_DIR_3, 1);
														item_set_flg = 1;
													}

													done_flg = 1;
													skip++;
												}
											}
										}

										// The party use counts once however many members
										// benefited; if none did, "Unnecessary to use" is shown.
										if (skip != 0)
										{
											use_cnt++;
										}

										if (use_cnt == 0)
										{
											app.dialogFlg = 2;

											if (japan)
											{
												dialog(app, "使用する必要がありません！");
											}
											else
											{
												dialog(app, "Unnecessary to use!");
											}
										}
									}
									else if (effect_no >= 72 && effect_no <= 75)
									{
										if (sint_get2(app, app.scr_hensu, 394 + slot, 1115 + slot) > 0)
										{
											// Effects 72–75 add column 1 to `GetEnergy`, capped at
											// 9999, and effect 73 covers the whole party. The
											// first alive check reads the `selUse` target's slot.
											if (effect_no == 73)
											{
												target_max = app.player_max;
											}

											for (n = 0; n < item_cnt; n++)
											{
												skip = 0;

												for (num = 0; num < target_max; num++)
												{
													if (target_max > 1)
													{
														t_chr = num;
													}
													else
													{
														t_chr = app.selUse;
													}

													slot = app.scr_hensu[269 + t_chr];

													if (slot < 0)
													{
														continue;
													}

													if (sint_get2(app, app.scr_hensu, 394 + slot, 1115 + slot) > 0)
													{
														not_use = 1;

														stat_max = 9999;

														if (GetEnergy(app, slot) < stat_max)
														{
															heal_val = item_dat_tbl[app.have_item_list[app.itemIdx]][1];
															SetEnergy(app, slot, GetEnergy(app, slot) + heal_val);

															if (GetEnergy(app, slot) > stat_max)
															{
																SetEnergy(app, slot, stat_max);
															}
														}
														else
														{
															not_use = 0;
														}

														if (not_use != 0)
														{
															not_use = 1;
															app.cptDrw |= 2;

															if (item_set_flg == 0)
															{
																snd_req_sub(app, KEY_DIR_3, 1);
																item_set_flg = 1;
															}

															done_flg = 1;
															skip++;
														}
													}
												}

												if (skip != 0)
												{
													use_cnt++;
												}
												else if (item_cnt > 1)
												{
													break;
												}
											}

											if (use_cnt == 0)
											{
												app.dialogFlg = 2;

												if (japan)
												{
													dialog(app, "すでに最大値なので使用できません！");
												}
												else
												{
													dialog(app, "Already at max!");
												}
											}
										}
										else
										{
											not_use = 0;
											app.dialogFlg = 2;

											if (japan)
											{
												dialog(app, "使用できません！");
											}
											else
											{
												dialog(app, "Cannot use!");
											}
										}
									}
									else if (effect_no == KEY_DIR_ASTER)
									{
										// Chest count: `map_item_max_get` for map `scr_hensu` 260
										// gives the total and `tbx_open_num_get` for `scr_hensu`
										// 299 gives the opened count. A result code is stored in
										// `scr_hensu` 1093.
										num = 0;
										map_item_max = map_item_max_get(app, app.scr_hensu[260]);

										if (map_item_max == 0)
										{
											app.scr_hensu[1093] = 10;
										}
										else
										{
											num = tbx_open_num_get(app, app.scr_hensu[299]);

											// Example: 5 chests with 3 opened puts 2 in
											// `code_put_work[0]` and sets code `KEY_DIR_16`; 5 of
											// 5 opened sets `KEY_DIR_6`.
											if (map_item_max - num > 0)
											{
												app.code_put_work[0] = map_item_max - num;
												app.scr_hensu[1093] = KEY_DIR_16;
											}
											else
											{
												app.scr_hensu[1093] = KEY_DIR_6;
											}
										}

										app.dialogFlg = 2;

										int tbox_print_no = 0;

										// Code `KEY_DIR_26` refuses and keeps the item. Otherwise
										// `KEY_DIR_6` selects the all-opened text, `KEY_DIR_16`
										// the count text, and any other code the no-chests text.
										if (app.scr_hensu[1093] == KEY_DIR_26)
										{
											not_use = 0;

											if (japan)
											{
												dialog(app, "ここでは使用できません！");
											}
											else
											{
												dialog(app, "Cannot use here!");
											}
										}
										else
										{
											if (app.scr_hensu[1093] == KEY_DIR_6)
											{
												tbox_print_no = 3;
											}
											else if (app.scr_hensu[1093] == KEY_DIR_16)
											{
												tbox_print_no = 4;
											}

											if (japan)
											{
												if (tbox_print_no == 0)
												{
													dialog(app, "ここには､宝箱はありません･･");
												}
												else if (tbox_print_no == 3)
												{
													dialog(app, "ここの宝箱は全て収集済みです！");
												}
												else if (tbox_print_no == 4)
												{
													dialog(app, string.Format("ここには､開けていない宝箱が{0}個あります！", app.code_put_work[0]));
												}
											}
											else
											{
												if (tbox_print_no == 0)
												{
													dialog(app, "There are no treasure chests in the area...");
												}
												else if (tbox_print_no == 3)
												{
													dialog(app, "All treasure chests in the area have been opened!");
												}
												else if (tbox_print_no == 4)
												{
													dialog(app, string.Format("There are {0} unopened treasure chests in the area!", app.code_put_work[0]));
												}
											}
										}
									}
									else if (effect_no == 68)
									{
										// Effect 68 is set up like `KEY_DIR_30`, but writes 1096
										// as 200 × `cel_move_cnt` (400 when it is 2) and
										// `KEY_DIR_28` to `scr_hensu` 3.
										app.scr_hensu[1095] = 0;
										app.scr_hensu[1096] = 200;
										app.scr_hensu[1096] *= cel_move_cnt;
										snd_req_sub(app, KEY_DIR_17, 1);
										done_flg = 1;

										app.scr_hensu[3] = KEY_DIR_28;
										app.scr_hensu[0] = 1;

										app.map_rewrite_flg = 1;
										app.mnuFlg = 0;
										app.scr_hensu[7] = 0;
										app.sftKeyChg = 0;
										app.sftKeyChg2 = 0;
										app.not_flip_cnt = 2;

										kill_menu_ret_all(app);
										menu_bup_img_delete(app);
										shared_data.key_spr_not_draw = 0;
									}
									else if (effect_no == 85)
									{
										// Effect 85 needs fewer than 100 growth boards. It creates
										// one of type column 1, passes that type to `spe_job_get`,
										// and names the board from the number `CreateGrowthBoard`
										// returns.
										if (GetBoardNum(app) < 100)
										{
											int board_type = item_dat_tbl[app.have_item_list[app.itemIdx]][1];
											num = CreateGrowthBoard(app, board_type, false);

											spe_job_get(app, board_type);

											app.dialogFlg = 2;

											if (japan)
											{
												app.diaSubStr = "手に入れました！";
												dialog(app, GetBoardName(num) + "の成長盤を");
											}
											else
											{
												app.diaSubStr = " found!";
												dialog(app, GetBoardName(num) + " growth plate ");
											}
										}
										else
										{
											not_use = 0;
											app.dialogFlg = 2;

											if (japan)
											{
												app.diaSubStr = "使用できません！";
												dialog(app, "成長盤が持ちきれないので");
											}
											else
											{
												app.diaSubStr = "Cannot use!";
												dialog(app, "Cannot carry growth plate!");
											}
										}
									}
								}
								else
								{
									// Items without the `KEY_DIR_2` type bit are refused and kept.
									not_use = 0;

									app.dialogFlg = 2;

									if (japan)
									{
										dialog(app, "使用できません！");
									}
									else
									{
										dialog(app, "Cannot use!");
									}
								}
							}
							else if (app.selUse != 0)
							{
								not_use = 0;
							}

							// Any path that did not set `done_flg` plays the `KEY_DIR_9` sound.
							if (done_flg == 0)
							{
								snd_req_sub(app, KEY_DIR_9, 1);
							}

							// The item is consumed when `not_use` is still nonzero or some unit
							// was applied.
							if (not_use != 0 || skip > 0 || use_cnt > 0)
							{
								// Consuming needs the `KEY_DIR_18` type bit clear or the
								// `USER_KEY_BUTTON_MAX` bit set; otherwise only the "Cannot
								// discard" dialog appears.
								if ((item_type & KEY_DIR_18) == 0 || (item_type & USER_KEY_BUTTON_MAX) != 0)
								{
									// `item_chk_cnt` passes the bulk unit count before `item_chk`
									// and `item_reset` update the list.
									if (use_cnt > 0)
									{
										app.item_chk_cnt = use_cnt;
									}

									item_chk(app, app.have_item_list[app.itemIdx], 0);
									item_reset(app, 3, 2, 1);

									// When the last unit is gone and no dialog is open,
									// `use_item_wait_cnt` starts the countdown that the wait
									// branch above uses to leave item use.
									if (get_have_item_num(app, app.use_item_num, 0, 0) == 0)
									{
										if (app.mnuFlg != 0 && app.dialogFlg == 0)
										{
											app.use_item_wait_cnt = KEY_DIR_6;
										}

										app.sftKeyChg2 = 0;
									}
								}
								else
								{
									app.dialogFlg = 2;

									if (japan)
									{
										dialog(app, "捨てられません！");
									}
									else
									{
										dialog(app, "Cannot discard!");
									}
								}
							}

							if (app.dialogFlg != 0)
							{
								app.not_flip_cnt = 1;
							}
						}
					}

					if (!item_used)
					{
						if (use_flg >= 2 || (app.max_use_flg == 2 && (app.joyTrg & _KEY_DIR_SOFT1) == 0L))
						{
							if (use_flg == 2)
							{
								snd_req_sub(app, KEY_DIR_9, 1);
								app.max_use_mode = 0;
							}
							else if (use_flg == 3)
							{
								snd_req_sub(app, KEY_DIR_9, 1);
								app.max_use_mode = 1;
							}
						}
						else
						{
							// Cancel path: clears the item number, character and mode, resets
							// effects and returns the cursor to the item list.
							snd_req_sub(app, KEY_DIR_9, 1);
							app.use_item_num = -1;
							app.use_item_chr = -1;
							app.item_use_mode = 0;

							// If bit 268435456 is set, only that bit is cleared; otherwise bit 128
							// is cleared and the soft key value reset.
							if ((app.mnuFlg & 268435456) == 0)
							{
								app.mnuFlg &= ~128;
								app.sftKeyChg2 = 0;
							}
							else
							{
								app.mnuFlg &= ~268435456;
							}

							efe_all_reset(0, 0);

							sel_ctrl_init(app, 1, app.selGrp, 5);
							app.sub_cock_draw_cancel_flg = 0;
						}
					}

					app.cptDrw |= 2;
				}
				else if (app.max_use_flg == 2 && (app.joyTrg & 192L) != 0L)
				{
					// When `max_use_flg` is 2, keys in 192 flip `max_use_mode` between 0 and 1.
					// Mode 1 makes the next use apply all owned units.
					snd_req_sub(app, KEY_DIR_8, 1);
					app.max_use_mode = (sbyte)((app.max_use_mode + 1) & 1);
				}
				else
				{
					// The target cursor moves through `sel_ctrl` except while `max_use_flg` is 2.
					// A 9-mask key that leaves the cursor unchanged toggles `max_use_flg`.
					slot = app.selUse;

					if (app.max_use_flg != 2)
					{
						app.selUse = sel_ctrl(app);
					}

					if (slot == app.selUse && app.max_use_flg >= 1 && (app.joyTrg & 9L) != 0L)
					{
						snd_req_sub(app, KEY_DIR_8, 1);
						// `(~flg) & 3` swaps 1 and 2: `~1 & 3` is 2 and `~2 & 3` is 1, so this
						// toggle never returns the flag to 0.
						app.max_use_flg = (sbyte)((~app.max_use_flg) & 3);
					}
				}
			}
		}
		else if ((app.mnuFlg & 8192) != 0)
		{
			// Skill use (`mnuFlg` 8192) mirrors item use: a nonzero `use_item_wait_cnt` waits for
			// a key and then leaves the mode.
			if (app.use_item_wait_cnt != 0)
			{
				if (app.use_item_wait_cnt > KEY_DIR_1)
				{
					app.use_item_wait_cnt--;
				}

				if (app.use_item_wait_cnt <= KEY_DIR_1 && (app.joyTrg & 34048L) != 0L)
				{
					if ((app.joyTrg & _KEY_DIR_SOFT1) != 0L)
					{
						snd_req_sub(app, KEY_DIR_9, 1);
					}
					else
					{
						snd_req_sub(app, KEY_DIR_9, 1);
					}

					app.use_item_wait_cnt = 0;
					app.use_item_chr = -1;
					app.use_item_num = -1;
					app.item_use_mode = 0;
					app.mnuFlg &= ~8192;

					efe_all_reset(0, 0);

					// The list cursor is reset over `use_zoku_max` entries; outside `selMnu` 4,
					// character selection is switched back on.
					sel_ctrl_init(app, 1, app.selGrp, app.use_zoku_max);

					if (app.selMnu != 4)
					{
						app.show_chr_sel = 1;
						app.sub_cock_draw_cancel_flg = 0;
					}
				}
			}
			else
			{
				use_flg = 0;

				// Shortcut keys in 1032192: in `item_use_mode` 5 a new target only moves the
				// cursor. In other modes, or on the same target again, the skill is used.
				if ((app.joyTrg & 1280L) == 0L && (app.joyTrg & 1032192L) != 0L)
				{
					slot = get_sc_key_idx(app.joyTrg & 1032192L);

					if (app.selUse != slot)
					{
						app.selUse = slot;

						if (app.item_use_mode == 5)
						{
							sel_ctrl_sub_init(app, 2, app.selUse, app.player_max, 2, 1);

							snd_req_sub(app, KEY_DIR_8, 1);
						}
						else
						{
							use_flg = 1;
						}
					}
					else
					{
						use_flg = 1;
					}
				}

				if ((app.joyTrg & 1280L) != 0L || use_flg != 0)
				{
					if ((app.joyTrg & _KEY_DIR_SELECT) != 0L || use_flg != 0)
					{
						// Mode 5 acts on the cursor target; mode 6 needs a nonzero `selUse`.
						if (app.item_use_mode == 5 || app.selUse != 0 && app.item_use_mode == 6)
						{
							int now_sp, skill_type, skill_mbu, skill_hbu, heal_val, stat_max;
							int p_chr, p_chr_max, stat_fix_cnt;
							int use_skill_no;

							app.joy_wait = 3L;

							// In this mode `have_item_list` holds skill numbers. In
							// `skill_data_tbl`, column 2 is the type, 8 and 9 the two effect
							// codes, and 3 whether the whole party is targeted.
							use_skill_no = app.have_item_list[app.itemIdx];

							skill_type = skill_data_tbl[use_skill_no][2];
							skill_mbu = skill_data_tbl[use_skill_no][8];
							skill_hbu = skill_data_tbl[use_skill_no][9];

							// `now_sp` is the cost for caster `use_item_chr`. `heal_val` is
							// computed from the sum of that caster's `scr_hensu` 498, 586 and 960.
							now_sp = ace_shouhi_sp_get(app, btl_narabi_idx_get(app, app.use_item_chr), skill_data_tbl[use_skill_no][0], use_skill_no);
							heal_val = heel_hp_damage_get(app, app.scr_hensu[498 + app.use_item_chr] + app.scr_hensu[586 + app.use_item_chr] + app.scr_hensu[960 + app.use_item_chr], use_skill_no, btl_narabi_idx_get(app, app.use_item_chr));

							// Type 10 and codes `KEY_DIR_6` and 133 act on position `selUse`, or
							// on every party position when column 3 is nonzero. Other skills run
							// the loop once, for position 0.
							if (skill_type == 10 || skill_mbu == KEY_DIR_6 || skill_hbu == KEY_DIR_6 || skill_mbu == 133 || skill_hbu == 133)
							{
								if (skill_data_tbl[use_skill_no][3] == 0)
								{
									p_chr = app.selUse;
									p_chr_max = p_chr + 1;
								}
								else
								{
									p_chr = 0;
									p_chr_max = app.player_max;
								}
							}
							else
							{
								p_chr = 0;
								p_chr_max = 1;
							}

							// `stat_fix_cnt` counts changes made. Zero means the skill did
							// nothing, and no SP is spent.
							stat_fix_cnt = 0;

							for (num = p_chr; num < p_chr_max; num++)
							{
								chr = app.scr_hensu[269 + num];

								// Code `KEY_DIR_6` clears the `SYS_KEY_BUTTON_MOVE_END` bit with
								// `-1025` if it is set, otherwise the `SYS_KEY_BUTTON_OFF` bit
								// with `-513`: one bit per member per use.
								if (skill_mbu == KEY_DIR_6 || skill_hbu == KEY_DIR_6)
								{
									if ((app.scr_hensu[1040 + chr] & SYS_KEY_BUTTON_MOVE_END) != 0)
									{
										app.scr_hensu[1040 + chr] &= -1025;
										stat_fix_cnt++;
									}
									else if ((app.scr_hensu[1040 + chr] & SYS_KEY_BUTTON_OFF) != 0)
									{
										app.scr_hensu[1040 + chr] &= -513;
										stat_fix_cnt++;
									}
								}
								else if (skill_mbu == KEY_DIR_5 || skill_hbu == KEY_DIR_5)
								{
									// `KEY_DIR_5` keeps only bit 16384 when any bit in 48640 is
									// set, the same full cure the item uses.
									if ((app.scr_hensu[1040 + chr] & 48640) != 0)
									{
										app.scr_hensu[1040 + chr] &= 16384;
										stat_fix_cnt++;
									}
								}
								else if (skill_mbu == KEY_DIR_3 || skill_hbu == KEY_DIR_3)
								{
									if ((app.scr_hensu[1040 + chr] & SYS_KEY_BUTTON_OFF) != 0)
									{
										app.scr_hensu[1040 + chr] &= -513;
										stat_fix_cnt++;
									}
								}
								else if (skill_mbu == KEY_DIR_4 || skill_hbu == KEY_DIR_4)
								{
									if ((app.scr_hensu[1040 + chr] & SYS_KEY_BUTTON_MOVE_END) != 0)
									{
										app.scr_hensu[1040 + chr] &= -1025;
										stat_fix_cnt++;
									}
								}
								else if (skill_mbu == 259 || skill_hbu == 259)
								{
									if ((app.scr_hensu[1040 + chr] & 32768) != 0)
									{
										app.scr_hensu[1040 + chr] &= 32767;
										stat_fix_cnt++;
									}
								}
								else if (skill_mbu == 133)
								{
									// Code 133 toggles float like item effect 67 and opens its
									// dialog on each change.
									if ((app.scr_hensu[1040 + chr] & 16384) == 0)
									{
										app.scr_hensu[1040 + chr] |= 16384;
										app.scr_hensu[1029 + chr] = 0;
										stat_fix_cnt++;

										app.dialogFlg = 2;

										if (japan)
										{
											dialog(app, "浮遊状態が切り替わりました！");
										}
										else
										{
											dialog(app, "Changed float status!");
										}
									}
									else if (fly_down_chk(app, btl_narabi_idx_get(app, chr)) != 0)
									{
										app.scr_hensu[1040 + chr] &= -16385;
										app.scr_hensu[1029 + chr] = 0;
										stat_fix_cnt++;

										app.dialogFlg = 2;

										if (japan)
										{
											dialog(app, "浮遊状態が切り替わりました！");
										}
										else
										{
											dialog(app, "Changed float status!");
										}
									}
								}
								else if (skill_mbu == 250 || skill_hbu == 250)
								{
									// Code 250 repeats item effect `KEY_DIR_30`'s setup with
									// `encount_off_mode` 1. It then spends SP from `show_chr`'s
									// member, adds skill experience and counter 1101, closes the
									// menu and returns, skipping the rest of this call, including
									// the final `cptDrw` update.
									app.scr_hensu[1095] = 0;

									app.scr_hensu[1094] = 200;
									app.scr_hensu[1094] *= cel_move_cnt;
									app.scr_hensu[1094] /= cel_move_cnt;

									snd_req_sub(app, KEY_DIR_17, 1);

									app.scr_hensu[3] = KEY_DIR_23;
									app.scr_hensu[0] = 1;

									app.map_rewrite_flg = 1;
									app.mnuFlg = 0;
									app.scr_hensu[7] = 0;
									app.sftKeyChg = 0;
									app.sftKeyChg2 = 0;
									app.not_flip_cnt = 2;
									app.encount_off_mode = 1;
									add_chr_sp(app, app.scr_hensu[269 + app.show_chr], -now_sp);

									bskill_exp_add(app, btl_narabi_idx_get(app, app.use_item_chr), use_skill_no);

									Update_Counter(app, 1101, 1);

									kill_menu_ret_all(app);
									menu_bup_img_delete(app);
									shared_data.key_spr_not_draw = 0;

									return;
								}

								// HP heal runs only for type 10 with a positive `heal_val`, never
								// for the cure codes, and only on living members. The cap is
								// clipped to 99999.
								if (skill_type == 10 && heal_val > 0 && skill_mbu != KEY_DIR_5 && skill_hbu != KEY_DIR_5 && skill_mbu != KEY_DIR_3 && skill_hbu != KEY_DIR_3 && skill_mbu != KEY_DIR_4 && skill_hbu != KEY_DIR_4 && skill_mbu != 259 && skill_hbu != 259 && sint_get2(app, app.scr_hensu, 394 + chr, 1115 + chr) > 0)
								{
									stat_max = chr_para_get(app, chr, 8);

									if (stat_max > 99999)
									{
										stat_max = 99999;
									}

									// A column 8 code of 59 heals column 7 percent of the cap,
									// rounded down: a cap of 5000 at 30 heals 1500.
									if (skill_data_tbl[use_skill_no][8] == 59)
									{
										heal_val = (stat_max * skill_data_tbl[use_skill_no][7]) / 100;
									}

									if (sint_get2(app, app.scr_hensu, 394 + chr, 1115 + chr) < stat_max)
									{
										sint_add2(app, app.scr_hensu, 394 + chr, 1115 + chr, heal_val);

										if (sint_get2(app, app.scr_hensu, 394 + chr, 1115 + chr) > stat_max)
										{
											sint_set2(app, app.scr_hensu, 394 + chr, 1115 + chr, stat_max);
										}

										stat_fix_cnt++;
									}
								}
							}

							app.cptDrw |= 2;

							// On failure, cure and float codes with a `heal_val` of 0 show "Cannot
							// use"; everything else shows "Already at max".
							if (stat_fix_cnt == 0)
							{
								app.dialogFlg = 2;

								if ((skill_mbu == 133 || skill_mbu == KEY_DIR_5 || skill_mbu == KEY_DIR_6 || skill_mbu == KEY_DIR_3 || skill_mbu == KEY_DIR_4 || skill_mbu == 259) && heal_val == 0)
								{
									if (japan)
									{
										dialog(app, "使用できません！");
									}
									else
									{
										dialog(app, "Cannot use!");
									}
								}
								else
								{
									if (japan)
									{
										dialog(app, "すでに最大値なので使用できません！");
									}
									else
									{
										dialog(app, "Already at max!");
									}
								}

								snd_req_sub(app, KEY_DIR_9, 1);
							}
							else
							{
								// On success: a sound, counter 1101, SP deducted from `show_chr`'s
								// member, and skill experience for the caster.
								snd_req_sub(app, KEY_DIR_3, 1);
								Update_Counter(app, 1101, 1);
								app.use_item_wait_cnt = 0;

								// ＳＰを引く
								add_chr_sp(app, app.scr_hensu[269 + app.show_chr], -now_sp);

								// スキル経験値
								bskill_exp_add(app, btl_narabi_idx_get(app, app.use_item_chr), use_skill_no);

								// Column 9 code 383 also consumes one of the item in column
								// `KEY_DIR_SC_UP`, unless it is -1, and one of the item in column
								// `KEY_DIR_SC_DN`.
								if (skill_data_tbl[use_skill_no][9] == 383)
								{
									if (skill_data_tbl[use_skill_no][KEY_DIR_SC_UP] != -1)
									{
										item_add(app, skill_data_tbl[use_skill_no][KEY_DIR_SC_UP], -1);
									}

									item_add(app, skill_data_tbl[use_skill_no][KEY_DIR_SC_DN], -1);
								}

								// If a consumed item ran out, or SP is now below the cost, and no
								// dialog is open, the wait countdown starts so the mode exits on
								// the next key.
								if (skill_data_tbl[use_skill_no][9] == 383 &&
									(skill_data_tbl[use_skill_no][KEY_DIR_SC_UP] != -1 && item_get(app, skill_data_tbl[use_skill_no][KEY_DIR_SC_UP]) == 0 ||
									 item_get(app, skill_data_tbl[use_skill_no][KEY_DIR_SC_DN]) == 0))
								{
									if (app.mnuFlg != 0 && app.dialogFlg == 0)
									{
										app.use_item_wait_cnt = KEY_DIR_6;
									}
								}
								else if (get_chr_sp(app, app.scr_hensu[269 + app.show_chr]) < now_sp && app.mnuFlg != 0 && app.dialogFlg == 0)
								{
									app.use_item_wait_cnt = KEY_DIR_6;
								}
							}

							if (app.dialogFlg != 0)
							{
								app.not_flip_cnt = 1;
							}
						}
					}

					// The cancel key, or mode 6 with `selUse` 0, leaves skill use and restores the
					// list cursor.
					if ((app.joyTrg & _KEY_DIR_SOFT1) != 0L || (app.selUse == 0 && app.item_use_mode == 6))
					{
						snd_req_sub(app, KEY_DIR_9, 1);

						app.mnuFlg &= ~8192;

						app.item_use_mode = 0;

						efe_all_reset(0, 0);

						sel_ctrl_init(app, 1, app.selGrp, app.use_zoku_max);

						if (app.selMnu != 4)
						{
							app.show_chr_sel = 1;
							app.sub_cock_draw_cancel_flg = 0;
						}
					}

					app.cptDrw |= 2;
				}
				else
				{
					app.selUse = sel_ctrl(app);
				}
			}
		}
		else if ((app.mnuFlg & KEY_DIR_2) != 0)
		{
			// An open submenu (`mnuFlg` `KEY_DIR_2`) is redrawn on every call, and `menu_exec(app,
			// 0)` runs it unless a return is requested.
			app.cptDrw |= 2;

			// A return comes from the soft1 key or `menu_ret_req_flg`. It is held while
			// `menu_ret_cancel_flg` is set or the menu is still sliding; the request flag is
			// cleared once the return is acted on.
			if (((app.joyTrg & _KEY_DIR_SOFT1) != 0L || menu_ret_req_flg != 0) &&
				menu_ret_cancel_flg == 0 && app.menu_pos_spd_x == 0)
			{
				menu_ret_req_flg = 0;

				// With `USER_KEY_BUTTON_MAX` set in `mnuFlg`, only bit 64 is cleared, and
				// `battle_flg` is set in `gamPha` `KEY_DIR_20`.
				if ((app.mnuFlg & USER_KEY_BUTTON_MAX) != 0)
				{
					snd_req_sub(app, KEY_DIR_9, 1);
					app.mnuFlg &= ~64;

					if (app.gamPha == KEY_DIR_20)
					{
						app.battle_flg = true;
					}
				}
				else
				{
					if (app.gamPha == 10)
					{
						app.cptDrw |= 8;
					}

					// `menu_exec(app, 2)` handles the return inside the submenu.
					// `menu_ret_snd_cancel_flg` suppresses the return sound once and is then
					// cleared.
					menu_exec(app, 2);

					if (menu_ret_snd_cancel_flg == 0)
					{
						snd_req_sub(app, KEY_DIR_9, 1);
					}
					else
					{
						menu_ret_snd_cancel_flg = 0;
					}

					// When `delegate_idx` is 0 after the return, the next step depends on how the
					// menu was entered.
					if (delegate_idx == 0)
					{
						// In `gamPha` `KEY_DIR_20`, the whole menu closes straight back to the
						// battle command cursor.
						if (app.gamPha == KEY_DIR_20)
						{
							app.mnuFlg = 0;
							app.map_rewrite_flg = 1;
							app.scr_hensu[7] = 0;

							app.joyTrg &= ~256L;

							app.not_flip_cnt = 2;
							app.btl_jump = 0;

							app.sftKeyChg = 0;
							app.sftKeyChg2 = 0;

							sel_ctrl_sub_init(app, 0, app.selBtlBk, 3, 1, 1);

							app.ply_stat_draw_flg = 1;
							app.sync_time = 80;
							app.ply_stat_draw_flg = 2;

							menu_bup_sub_img_del(app);
						}
						else if (app.kakin_jump_flg != 0 || app.review_flg != 0)
						{
							// With `kakin_jump_flg` or `review_flg`, the menu closes. `selSys`,
							// `selGrp` and `selAsk` are restored from `selEqu`, `selUse` and
							// `selSubMnu`, and `kakin_sel_ctrl_init` takes over.
							app.sftKeyChg = 3;
							app.sftKeyChg2 = 0;

							app.review_flg = 0;
							app.kakin_jump_flg = 0;

							app.map_rewrite_flg = 1;

							app.mnuFlg = 0;

							app.cptDrw &= ~32;
							app.scr_hensu[7] = 0;
							app.joyTrg &= ~256L;

							app.selSys = app.selEqu;
							app.selGrp = app.selUse;
							app.selAsk = app.selSubMnu;

							kakin_sel_ctrl_init(app, app.selGrp);
						}
						else if (app.scut_save_flg != 0)
						{
							// Menus opened from the save or kakin shortcut close fully:
							// `menu_act_time` 1 makes the countdown branch close them on the next
							// call.
							app.scut_save_flg = 0;
							app.menu_act_time = 1;
							app.not_flip_cnt = 1;
						}
						else if (app.scut_kakin_flg != 0)
						{
							app.scut_kakin_flg = 0;
							app.menu_act_time = 1;
							app.not_flip_cnt = 1;
						}
						else
						{
							// Otherwise bit 16 is cleared and the top menu is redrawn.
							app.mnuFlg &= ~16;
							app.map_rewrite_flg = 1;
							app.sftKeyChg2 = 0;
						}
					}
				}
			}
			else
			{
				menu_exec(app, 0);
			}
		}
		else
		{
			// A nonzero `chk_spe_job_get_disp` result takes priority over input. It is stored in
			// `menu_spe_job_flg` and its display counter restarts.
			if (app.menu_spe_job_flg == 0 && (num = chk_spe_job_get_disp(app)) != 0)
			{
				app.menu_spe_job_flg = num;
				app.menu_spe_job_cnt = 0;
			}
			else if ((app.joyTrg & _KEY_DIR_24) != 0L)
			{
				// Key `_KEY_DIR_24` requests a reward ad when `GSYS.ad_check` returns nonzero.
				if (GSYS.ad_check() != 0)
				{
					GSYS.ad_req_reward();
				}
			}
			else if ((app.joyTrg & _KEY_DIR_SOFT1) != 0L)
			{
				// Cancel unwinds one layer per press: character selection, then the battle prompt,
				// then the `menu_spe_job_flg` notice, and finally closing through `menu_act_time`
				// 1.
				snd_req_sub(app, KEY_DIR_9, 1);

				if (app.show_chr_sel != 0)
				{
					app.show_chr_sel = 0;
					sel_ctrl_sub_init(app, 2, app.selMnu, KEY_DIR_SC_UP, 3, 1);
					app.sftKeyChg2 = 0;
				}
				else if (app.menu_btl_flg != 0)
				{
					app.menu_btl_flg = 0;
				}
				else if (app.menu_spe_job_flg != 0)
				{
					app.menu_spe_job_flg = 0;
				}
				else
				{
					app.menu_act_time = 1;
				}
			}
			else if ((app.joyTrg & _KEY_DIR_SELECT) != 0L || (app.joyTrg & 52613332992L) != 0L && app.menu_act_time == 0)
			{
				// `noselMnu` blocks opening a locked entry.
				int noselMnu = 0;

				// On the plain top menu, `_KEY_DIR_20` sets `use_flg` 2 for `twitter_req`. Other
				// keys pick an entry from the `_KEY_DIR_NUM` bits, and with `use_flg` still 0 that
				// entry opens in the same call.
				if (app.show_chr_sel == 0 && app.menu_btl_flg == 0 && app.menu_spe_job_flg == 0 && (app.joyTrg & _KEY_DIR_SELECT) == 0L)
				{
					if ((app.joyTrg & _KEY_DIR_20) != 0L)
					{
						use_flg = 2;
					}
					else
					{
						slot = get_sc_key_idx(app.joyTrg & _KEY_DIR_NUM);
						twitter_button_flg = 0;
						app.top_change_menu_flg = 0;

						if (app.selMnu != slot)
						{
							app.selMnu = slot;

							sel_ctrl_sub_init(app, 2, app.selMnu, KEY_DIR_SC_UP, 3, 1);
						}
					}
				}
				else if (app.show_chr_sel != 0 && (app.joyTrg & _KEY_DIR_SELECT) == 0L)
				{
					// During character selection, 1032192 keys choose `show_chr` and 1072693248
					// keys choose a top entry (key index minus 6). A `use_flg` of 1 set here means
					// nothing opens this call.
					if ((app.joyTrg & 1032192L) != 0L)
					{
						slot = get_sc_key_idx(app.joyTrg & 1032192L);

						if (app.show_chr != slot)
						{
							app.show_chr = (sbyte)slot;

							if (touch_mode == 0)
							{
								snd_req_sub(app, KEY_DIR_8, 1);
								use_flg = 1;
							}
						}
					}
					else if ((app.joyTrg & 1072693248L) != 0L)
					{
						slot = get_sc_key_idx(app.joyTrg & 1072693248L) - 6;

						if (app.selMnu != slot)
						{
							app.selMnu = slot;

							sel_ctrl_sub_init(app, 2, app.selMnu, KEY_DIR_SC_UP, 5, 1);

							app.show_chr_sel = 0;

							if (touch_mode == 0)
							{
								use_flg = 1;
								snd_req_sub(app, KEY_DIR_8, 1);
							}
						}
						else
						{
							use_flg = 1;
						}
					}
				}
				else if (app.menu_btl_flg != 0 && (app.joyTrg & 49152L) != 0L)
				{
					// In the battle prompt, keys in 49152 choose `selAsk` the same way.
					slot = get_sc_key_idx(app.joyTrg & 49152L);

					if (app.selAsk != slot)
					{
						app.selAsk = slot;

						if (touch_mode == 0)
						{
							snd_req_sub(app, KEY_DIR_8, 1);
							use_flg = 1;
						}
					}
				}

				if (use_flg == 0 || use_flg == 2 || use_flg == 3)
				{
					// `selMnu` indexes this table from 0 to 11.
					gameSystem.Delegate[] tbl_menu_setup =
					{
						menu_item_init,
						menu_skill_init,
						menu_soubi_init,
						menu_growthBoard_init,
						menu_stat_init,
						menu_senryaku_init,
						menu_memo_init,
						menu_help_init,
						menu_zukan_init,
						menu_job_init,
						menu_sys_init,
						menu_kakin_save_init
					};

					if (app.show_chr_sel == 0 && app.menu_act_time == 0)
					{
						// A confirm while `twitter_button_flg` is set, or `use_flg` 2, calls
						// `twitter_req` instead of opening an entry.
						if ((twitter_button_flg != 0 && use_flg == 0) || use_flg == 2)
						{
							snd_req_sub(app, KEY_DIR_9, 1);

							twitter_req(app, 0);
						}
						else if (app.menu_btl_flg != 0)
						{
							snd_req_sub(app, KEY_DIR_9, 1);

							// `selAsk` 0 dismisses the prompt. Any other choice starts effect 14
							// and keeps `menu_btl_flg` set, so once `efe_draw_flg` is nonzero the
							// first branch of this method runs on each call.
							if (app.selAsk == 0)
							{
								app.menu_btl_flg = 0;
							}
							else
							{
								efe_set(app, 14, 10, 0, 0, 0);
								app.sftKeyChg = 0;
							}
						}
						else if (app.menu_spe_job_flg != 0 && app.menu_spe_job_cnt >= 10)
						{
							// The `menu_spe_job_flg` notice can be dismissed only after
							// `menu_spe_job_cnt` has counted to 10 in the idle branch below.
							snd_req_sub(app, KEY_DIR_9, 1);
							app.menu_spe_job_flg = 0;
						}
						else
						{
							// Entry 11 is blocked while `shared_data.crack_flg` is set, and so is
							// any entry for which `main_menu_lock_chk` returns 0.
							if ((app.selMnu == 11 && shared_data.crack_flg != 0) ||
								main_menu_lock_chk(app, app.selMnu) == 0)
							{
								noselMnu = 1;
							}

							if (noselMnu == 0)
							{
								snd_req_sub(app, KEY_DIR_9, 1);
								app.cptDrw &= ~8;
								app.mnuFlg |= KEY_DIR_2;

								// Opening resets every list cursor and item-use field, then runs
								// the init for `selMnu`. A null table entry clears bit 16 instead.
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
								app.sftKeyChg2 = 0;

								if (app.gamPha == 10)
								{
									app.cptDrw |= 2;
								}

								if (tbl_menu_setup[app.selMnu] != null)
								{
									tbl_menu_setup[app.selMnu](app);
								}
								else
								{
									app.mnuFlg &= ~16;
								}
							}
						}
					}
					else if (app.show_chr_sel != 0)
					{
						// From character selection, the chosen entry's init runs directly.
						snd_req_sub(app, KEY_DIR_9, 1);
						app.mnuFlg |= KEY_DIR_2;
						tbl_menu_setup[app.selMnu](app);
					}
				}
			}
			else if (app.show_chr_sel == 0 && app.menu_act_time == 0)
			{
				// While the twitter button is highlighted, `joyCnt` bit 1 moves to entry 10 and
				// bit 8 to entry 1, and either move drops the highlight.
				if (twitter_button_flg != 0)
				{
					if ((app.joyCnt & 1L) != 0L)
					{
						snd_req_sub(app, KEY_DIR_8, 1);
						app.selMnu = 10;
						sel_ctrl_sub_init(app, 2, app.selMnu, KEY_DIR_SC_UP, 3, 1);
						twitter_button_flg = 0;
					}
					else if ((app.joyCnt & 8L) != 0L)
					{
						snd_req_sub(app, KEY_DIR_8, 1);
						app.selMnu = 1;
						sel_ctrl_sub_init(app, 2, app.selMnu, KEY_DIR_SC_UP, 3, 1);
						twitter_button_flg = 0;
					}
				}
				else if (app.menu_btl_flg != 0)
				{
					// In the battle prompt, keys in 192 flip `selAsk` between 0 and 1.
					if ((app.joyCnt & 192L) != 0L)
					{
						snd_req_sub(app, KEY_DIR_8, 1);
						app.selAsk = (app.selAsk + 1) & 1;
					}
				}
				else if (app.menu_spe_job_flg != 0)
				{
					// Counts the notice display up to 10, after which a confirm may dismiss it.
					if (app.menu_spe_job_cnt < 10)
					{
						app.menu_spe_job_cnt++;
					}
				}
				else
				{
					// Moves the grid cursor. When `sys_save[72]` is nonzero, bit 1 from entries
					// 0–2 (`slot / 3 == 0`) or bit 8 from entries 9–11 (`slot / 3 == 3`)
					// highlights the twitter button.
					slot = app.selMnu;
					app.selMnu = sel_ctrl(app);

					if (app.sys_save[72] != 0)
					{
						if ((slot / 3 == 0 && (app.joyCnt & 1L) != 0L) ||
							(slot / 3 == 3 && (app.joyCnt & 8L) != 0L))
						{
							twitter_button_flg = 1;
						}
					}
				}
			}
			else if (app.show_chr_sel != 0 && (app.joyCnt & 192L) != 0L)
			{
				// In character selection, keys in 192 move `show_chr`.
				app.show_chr = (sbyte)sel_ctrl(app);
			}
		}

		// In `gamPha` 10 with `mnuFlg` exactly `KEY_DIR_18`, draw bit 1 is also requested.
		if (app.gamPha == 10 && app.mnuFlg == KEY_DIR_18)
		{
			app.cptDrw |= 1;
		}

		// The menu flags are ORed into `cptDrw`, so every active menu bit also becomes a draw
		// request bit.
		app.cptDrw |= (int)app.mnuFlg;
	}
}
