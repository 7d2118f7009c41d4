public partial class gameSystem {
	/// <summary>
	/// A back press in the help screen runs in two stages. Phase 0 rebuilds the top-menu selector
	/// on selMnu, restores the menu title and pops this menu with kill_menu. Any other phase only
	/// deletes the help image and resets the phase to 0, so a second back press is needed to leave.
	/// </summary>
	void menu_help_ret(GameLib app) {
		if(app.sys_menu_pha == 0) {
			sel_ctrl_sub_init(app, 2, app.selMnu, KEY_DIR_SC_UP, 3, 1);
			app.sub_cock_draw_cancel_flg = 0;
			app.genCnt = 0;
			if (japan) {
				app.menu_title = "MENU";
			} else {
				app.menu_title = "Menu";
			}
			kill_menu();
			return;
		}
		else {
			image_delete(app, KEY_DIR_26);
			if (japan) {
				app.menu_title = "ヘルプ";
			} else {
				app.menu_title = "Help";
			}
			app.sys_menu_pha = 0;
			return;
		}
	}

	/// <summary>
	/// Resets every cursor and list field before add_menu registers the control, draw and back
	/// handlers, because those handlers read these fields. The item list starts built for group 0,
	/// and selSys 0 starts on tab selection.
	/// </summary>
	void menu_item_init(GameLib app) {
		app.sftKeyChg = 3;
		app.sftKeyChg2 = 0;
		app.have_item_list_max = 0;
		app.show_item_sel = 0;
		app.selGrp = 0;
		app.selSys = 0;
		app.itemIdx = 0;
		app.itemIdxSta = 0;
		// The party size is stored once here and later sets how many entries the per-character
		// target selector gets.
		app.player_max = (sbyte)player_num_get(app);
		item_list_make(app, 0);
		sel_ctrl_sub_init(app, 2, app.selGrp, 5, 3, 1);

		GSYS.res_unload_req_flg = 1;
		app.genCnt = 0;
		if (japan) {
			app.menu_title = "アイテム";
		} else {
			app.menu_title = "Item";
		}
		menu_flick_init(app);
		page_window_touch_init(app);
		app.item_dust_flg = 0;
		app.genFlg = 0;

		// The control, draw and back delegates registered together here drive the rest of this
		// screen until kill_menu pops it.
		add_menu(new Delegate(menu_item_ctrl), new Delegate(menu_item_draw), new Delegate(menu_item_ret));
	}

	/// <summary>
	/// Each call handles one input step for the item screen. The sale-confirmation state comes
	/// first. Normal list and tab handling runs only when flags 0x10000080 are clear and
	/// item_chg_flg is 0. Otherwise the call does nothing. mnuMoveOk records a touch on an option
	/// or row that was already selected and treats it like a select press.
	/// </summary>
	void menu_item_ctrl(GameLib app) {
		// csrPageNum 6 is the number of rows on one page. The list is laid out as 2 columns of 3,
		// which is why item_csr_ctrl3 gets csrPageNum / 2.
		int i, j, k, w, max, mnuMoveOk = 0, mnuMoveNo = 0, mnuLineChg = 0, csrPageNum = 6;
		if((app.mnuFlg & 0x08000000) != 0) {//アイテム売却確認中
			// genCnt 0 means the yes/no question is still open. A nonzero genCnt means the answer
			// was given and the screen waits for a dismiss input.
			if(app.genCnt == 0) {
				if((app.joyCnt & 0x04C9) == 0 && (app.joyTrg & 0xC000) != 0) {
					// The two touch keys in 0xC000 map to option indices 0 and 1. A first tap only
					// moves selAsk, except in touch mode where it confirms at once. A tap on the
					// option already chosen always confirms.
					i = get_sc_key_idx(app.joyTrg & 0xC000);
					if(app.selAsk != i) {
						app.selAsk = (short)i;
						if(touch_mode == 0) {
							snd_req_sub(app, KEY_DIR_8, 1);
						} else {
							mnuMoveOk = 1;
						}
					} else {
						mnuMoveOk = 1;
					}
				}
				if((app.joyTrg & _KEY_DIR_SELECT) != 0 || mnuMoveOk != 0) {
					snd_req_sub(app, KEY_DIR_9, 1);
					// Only option 1 moves on to the next stage. Option 0 leaves the confirmation
					// and clears the pending item.
					if(app.selAsk == 1) {
						app.genCnt++;
					} else {
						app.mnuFlg &= ~0x08000000;
						app.use_item_num = -1;
					}
				} else if((app.joyTrg & 0xC0) != 0) {
					snd_req_sub(app, KEY_DIR_8, 1);
					// Adding 1 and masking with 1 toggles selAsk between 0 and 1.
					app.selAsk = (short)((app.selAsk + 1) & 1);
				}
			} else if((app.joyTrg & 0x4400) != 0) {
				snd_req_sub(app, KEY_DIR_9, 1);
				app.mnuFlg &= ~0x08000000;
				app.use_item_num = -1;
				app.genCnt = 0;
				// When the list has become empty, the cursor cannot stay in it, so control goes
				// back to tab selection.
				if(app.have_item_list_max <= 0) {
					app.selSys = 0;
					sel_ctrl_init(app, 1, app.selGrp, 6);
				}
			}
		} else if((app.mnuFlg & 0x10000080) == 0 && app.item_chg_flg == 0) {
			if((app.joyCnt & 0x04C9) == 0 && app.menu_pos_add_x == 0) {
				if((app.joyTrg & 0x0007C000) != 0) {
					// The tab touch keys occupy the five bits of 0x0007C000, and the returned
					// index is used directly as the group number 0 to 4. mnuLineChg stops the
					// tab/list logic below from also running this call.
					i = get_sc_key_idx(app.joyTrg & 0x0007C000);
					snd_req_sub(app, KEY_DIR_9, 1);
					app.selGrp = (short)i;
					app.itemIdx = 0;
					app.itemIdxSta = 0;
					item_list_make(app, item_grp_tbl[app.selGrp]);
					sel_ctrl_sub_init(app, 2, app.selGrp, 5, 3, 1);
					app.selSys = 1;
					app.item_dust_flg = 0;
					mnuLineChg = 1;
				} else if((app.joyTrg & 0x7FF80000) != 0) {
					i = get_sc_key_idx(app.joyTrg & 0x7FF80000);
					// The row touch keys come right after the five tab keys in index order.
					// Subtracting 5 gives the row on the visible page, and adding itemIdxSta gives
					// the absolute list index. For example, key index 7 with itemIdxSta 6 gives
					// item 8.
					i -= 5;
					i += app.itemIdxSta;
					if(app.itemIdx != i) {
						snd_req_sub(app, KEY_DIR_8, 1);
						app.itemIdx = (short)i;
					} else {
						mnuMoveOk = 1;
					}
					app.selSys = 1;
				}
			}
			if(mnuLineChg == 0) {
				if(app.selSys == 0 && app.menu_pos_add_x == 0) {//TAB選択
					// sel_ctrl moves the tab highlight. A change only moves the highlight, and the
					// list is rebuilt for the new group only when the same tab is confirmed.
					i = sel_ctrl(app);
					if(i != app.selGrp) {
						app.selGrp = (short)i;
						app.itemIdx = 0;
						app.itemIdxSta = 0;
						app.item_dust_flg = 0;
					} else if((app.joyTrg & _KEY_DIR_SELECT) != 0) {
						snd_req_sub(app, KEY_DIR_9, 1);
						app.selSys = 1;
						app.selGrp = (short)i;
						app.itemIdx = 0;
						app.itemIdxSta = 0;
						item_list_make(app, item_grp_tbl[app.selGrp]);
						app.item_dust_flg = 0;
					} else if((app.joyCnt & (8|1)) != 0) {
						snd_req_sub(app, KEY_DIR_8, 1);
						// This input sends the tab cursor to group 4 and reinitialises the
						// selector on it.
						app.selGrp = 4;
						sel_ctrl_sub_init(app, 2, app.selGrp, 5, 3, 1);
					}
				} else {//個別処理
					// max is the start index of the last page. For 13 items it is 13/6*6 = 12. For
					// 12 items it would also be 12, but that page would be empty, so 6 is used
					// instead.
					max = app.have_item_list_max / csrPageNum;
					max *= csrPageNum;
					if(max == app.have_item_list_max) {
						max -= csrPageNum;
					}
					// A nonzero k means a flick is in progress or an edge was reached, and row
					// selection and cursor movement are skipped this call.
					k = menu_flick_chk(app, app.itemIdxSta, max);
					if(k == 0) {
						// This is the page count rounded up. For 13 items, (13+5)/6 = 3 pages. The
						// touch control returns a page number plus 1, or 0 when nothing was hit.
						w = app.have_item_list_max + csrPageNum - 1;
						k = page_window_touch_ctrl(app, 320, 432, KEY_DIR_10, KEY_DIR_26, w / csrPageNum, app.itemIdxSta / csrPageNum);
						if(k > 0) {
							// Touching a different page flicks to it. Touching the current page
							// only resets the touch state.
							if(k - 1 != app.itemIdxSta / csrPageNum) {
								snd_req_sub(app, KEY_DIR_9, 1);
								menu_flick_set(app, k - 1, app.itemIdxSta, csrPageNum, 0);
							} else {
								page_window_touch_init(app);
							}
						}
					} else if(k == 2) {//左端
						menu_flick_set(app, 0, app.itemIdxSta, csrPageNum, 1);
					} else if(k == 3) {//右端
						menu_flick_set(app, max / csrPageNum, app.itemIdxSta, csrPageNum, 1);
					}
					if(k == 0) {
						// Select works on a row unless the list is in state 2, and a repeated tap
						// on the same row counts as select. A list state of 2 or more is dropped
						// back to 1 first.
						if((app.item_dust_flg != 2 && (app.joyTrg & _KEY_DIR_SELECT) != 0) || mnuMoveOk == 1) {
							if(app.item_dust_flg >= 2) {//選択解除
								app.item_dust_flg = 1;
							}
							if(app.have_item_list_max > 0) {
								if(app.selGrp == 0) {//アイテム一覧
									app.joy_wait = 3;
									if(app.battle_flg) {//戦闘中
										// In battle the item's type column, together with the
										// living plus excluded member count compared with
										// btl_ply_max, decides whether the item may be used.
										// exp_up_item_use_chk can still refuse it.
										if(item_dat_tbl[app.have_item_list[app.itemIdx]][2] != KEY_DIR_19 || item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_31 || item_dat_tbl[app.have_item_list[app.itemIdx]][2] == 79 || living_chr_get(app, 0) + jyogai_chk(app, 0) != app.btl_ply_max) {
											if(exp_up_item_use_chk(app, app.have_item_list[app.itemIdx]) != 0) {
												// The current battle phase is kept in j and pushed
												// onto ret_btl_pha after the switch to phase 6, so
												// the battle can return to it. The cursor and page
												// are saved in the Keep fields for when the list is
												// shown again.
												j = app.btl_pha;
												app.btl_pha = 6;
												app.btl_com_dat = (short)3;
												app.tag_set_flg = false;
												app.not_flip_cnt = 1;
												app.itemIdxKeep = (short)app.itemIdx;
												app.itemIdxStaKeep = (short)app.itemIdxSta;
												// Items of type KEY_DIR_21 go to phase 7 with an
												// area target, using column 4 of item_effect_no_tbl
												// as the start index. All other items take the
												// single-target path and reset the battle alpha
												// positions.
												if(item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_21) {
													app.area_check = 0;
													app.btl_pha = 7;
													app.skillIdxSta = (short)item_effect_no_tbl[app.have_item_list[app.itemIdx]][4];
													fast_tag_set_sub(app, 1, 0, item_effect_no_tbl[app.have_item_list[app.itemIdx]][1]);
												} else {
													fast_tag_set_sub(app, 0, 0, item_effect_no_tbl[app.have_item_list[app.itemIdx]][1]);
													btl_alpha_pos_reset(app);
												}
												if((app.joyTrg & _KEY_DIR_SELECT) != 0) {
													app.tap_key_select = true;
												}
												snd_req_sub(app, KEY_DIR_9, 1);
												app.ret_btl_pha[app.ret_btl_pha_idx++] = (int)j;
											}
										}
									} else {//戦闘中以外
										// Outside battle the item must be held, as checked by
										// item_get, and must have the KEY_DIR_2 bit in column 0 of
										// its data.
										if(item_get(app, app.have_item_list[app.itemIdx]) != 0 && (item_dat_tbl[app.have_item_list[app.itemIdx]][0] & KEY_DIR_2) != 0) {
											snd_req_sub(app, KEY_DIR_9, 1);
											app.sftKeyChg2 = 0;
											app.max_use_flg = 0;
											// The listed types use item_use_mode 2 with a
											// two-choice selector, unless one of the blocking
											// conditions checked next applies.
											if(item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_30 || item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_MENU || item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_ASTER || (item_dat_tbl[app.have_item_list[app.itemIdx]][2] >= 7 && item_dat_tbl[app.have_item_list[app.itemIdx]][2] <= 11) || (item_dat_tbl[app.have_item_list[app.itemIdx]][2] >= KEY_DIR_10 && item_dat_tbl[app.have_item_list[app.itemIdx]][2] <= KEY_DIR_11) || item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_31 || item_dat_tbl[app.have_item_list[app.itemIdx]][2] == 79 || item_dat_tbl[app.have_item_list[app.itemIdx]][2] == 68 || item_dat_tbl[app.have_item_list[app.itemIdx]][2] == 73 || item_dat_tbl[app.have_item_list[app.itemIdx]][2] == 85) {
												// Each blocked case shows a dialog, and sftKeyChg 0
												// switches the soft keys while that dialog is up.
												// The menu-type item is blocked when the current
												// map's map_escape_tbl entry is negative or
												// scr_hensu[264] is set. The other two types are
												// blocked by their own script variable or flag.
												if(item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_MENU && (map_escape_tbl[app.scr_hensu[260]][0] < 0 || app.scr_hensu[264] != 0) || (item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_ASTER && app.scr_hensu[1089] != 0) || (item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_30 && app.scr_flg[183] != 0)) {
													app.sftKeyChg = 0;
													app.dialogFlg = 2;
													if (japan) {
														dialog(app, "使用できませんでした｡");
													} else {
														dialog(app, "Cannot use!");
													}
												} else if(item_dat_tbl[app.have_item_list[app.itemIdx]][2] == 85 && GetBoardNum(app) >= 100) {	// 成長盤が持ちきれないので使用できません！
													app.sftKeyChg = 0;
													app.dialogFlg = 2;
													if (japan) {
														app.diaSubStr = "使用できません！";
														dialog(app, "成長盤が持ちきれないので");
													} else {
														app.diaSubStr = "Cannot use!";
														dialog(app, "Carrying too many growth plates");
													}
												} else {
													app.item_use_mode = 2;
													app.selUse = 0;
													sel_ctrl_init(app, 0, app.selUse, 2);
													app.mnuFlg |= 128;
												}
											} else if(item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_MOVE) {
												// The warp type opens the destination menu only when
												// both script variables allow it. Otherwise the same
												// failure dialog is shown.
												if(app.scr_hensu[SYS_KEY_BUTTON_ON] == 0 && app.scr_hensu[299] <= 0) {
													app.mnuFlg |= 0x00100000;
													menu_item_warp_init(app, new Delegate(menu_item_draw));
													app.item_use_mode = 1;
												} else {
													app.sftKeyChg = 0;
													app.dialogFlg = 2;
													if (japan) {
														dialog(app, "使用できませんでした｡");
													} else {
														dialog(app, "to use!");
													}
												}
											} else {
												app.item_use_mode = 1;
												app.selUse = 0;
												// Every other type opens a per-character selector
												// with one entry per party member. Type 76 sets a
												// different flag from the rest, so the target list
												// behaves differently for it.
												sel_ctrl_sub_init(app, 2, app.selUse, app.player_max, 2, 1);
												if(item_dat_tbl[app.have_item_list[app.itemIdx]][2] == 76) {
													app.mnuFlg |= 0x10000000;//蘇生対象選択中
												} else {
													app.mnuFlg |= 128;//個人指定でキャラまたは戦闘参加全キャラ
												}
											}
											// These fields are written on every path through this
											// block, including the ones that only showed a failure
											// dialog.
											app.use_item_num = app.have_item_list[app.itemIdx];
											app.use_item_wait_cnt = 0;
											app.last_cur_col = app.cur_col;
											app.max_use_mode = 0;
										}
									}
								} else if(app.selGrp == 1) {//売却
									snd_req_sub(app, KEY_DIR_9, 1);
									// Items with the USER_KEY_BUTTON_MAX bit in column 0 cannot be
									// marked. Other items toggle a 0/1 mark stored in
									// shop_price_list at the same index as the list entry.
									if((item_dat_tbl[app.have_item_list[app.itemIdx]][0] & USER_KEY_BUTTON_MAX) != 0) {
										app.sftKeyChg = 0;
										app.dialogFlg = 2;
										if (japan) {
											dialog(app, "このアイテムは捨てられません｡");
										} else {
											dialog(app, "Cannot discard.");
										}

									} else {
										app.shop_price_list[app.itemIdx] = (byte)((app.shop_price_list[app.itemIdx] + 1) & 1);
									}
								}
							}
						} else {
							if(app.selGrp == 1 && app.selSys == 1 && app.have_item_list_max > 0) {
								if((app.item_dust_flg == 2 && (app.joyTrg & _KEY_DIR_SELECT) != 0) || mnuMoveOk == 2) {//クイック売却
									// The loop looks for any marked entry. Confirmation is opened
									// only if at least one entry is marked. The goto skips cursor
									// movement for this call either way.
									for(i = 0;i < app.have_item_list_max;i++) {
										if(app.shop_price_list[i] != 0) {
											break;
										}
									}
									if(i < app.have_item_list_max) {
										snd_req_sub(app, KEY_DIR_9, 1);
										app.mnuFlg |= 0x08000000;
										app.use_item_num = app.have_item_list[app.itemIdx];
										app.selAsk = 0;
									}
									goto Lb_menu_item_ctrl1;
								}
							}
							i = app.itemIdx;
							if(app.item_dust_flg != 2) {
								// Cursor keys are ignored while the list is in state 2, so the
								// position only changes through the special moves below.
								item_csr_ctrl3(app, csrPageNum / 2, app.have_item_list_max, 2, ref app.itemIdx, ref app.itemIdxSta);
							}
							if(i == app.itemIdx) {//カーソル移動なし
								if((app.joyCnt & 1) != 0) {
									snd_req_sub(app, KEY_DIR_8, 1);
									// When the cursor did not move, this input jumps 4 slots ahead
									// and then steps back by 2 until the slot is inside the list,
									// which keeps the same column. For example, index 1 with 4
									// items goes to 5 and then back to 3.
									app.itemIdx += csrPageNum - 2;
									for(;app.itemIdx >= app.have_item_list_max;app.itemIdx -= 2);
								} else if((app.joyCnt & 8) != 0) {
									snd_req_sub(app, KEY_DIR_8, 1);
									// This input returns to the first row of the current page in
									// the same column, because itemIdx % 2 keeps the column.
									app.itemIdx = (short)(app.itemIdxSta + app.itemIdx % 2);
								}
							}
						}
					}
					Lb_menu_item_ctrl1:
					i = app.itemIdxSta;
					// menu_flick_ctrl may change the page start. A pending jump places both the
					// page and the cursor at once. Otherwise the cursor moves by the same amount
					// as the page start, and it is then clamped to the last item.
					k = menu_flick_ctrl(app, ref app.itemIdxSta, csrPageNum);
					if(k != 0) {
						if(app.menu_flick_jump_idx >= 0) {
							app.itemIdx = app.itemIdxSta = app.menu_flick_jump_idx;
							if(app.menu_flick_jump_csr >= 0) {
								app.itemIdx = app.menu_flick_jump_csr;
							}
							app.menu_flick_jump_idx = -1;
							app.menu_flick_jump_csr = -1;
						} else {
							app.itemIdx += (short)(app.itemIdxSta - i);
						}
						if(app.itemIdx >= app.have_item_list_max) {
							app.itemIdx = (short)(app.have_item_list_max - 1);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Draws the item screen each call: the title, the tab grid while selSys is 0, and then the
	/// page indicator, the description of the highlighted item, the list and the scroll arrows.
	/// </summary>
	void menu_item_draw(GameLib app) {
		int i, j, stt_win_x, stt_win_y, sel_win_x, sel_win_y, sel_win_wd, sel_win_wd2, sel_win_ht, lineMax = 6;
		int curPage = 0, endOffset = 0, stt_base = 288;
		int[] item_menu_message = {447, 448, 449, 450, 451};
		string[] itemTab_nam_tbl = { "アイテム", "武器", "防具", "アクセサリ", "宝物" };
		string[] itemTab_nam_tbl_E = { "Item", "Weapon", "Armor", "Accessory", "Treasure" };

		// This drawer skips everything while a mode-1 target selection is open and
		// use_item_wait_cnt and dialogFlg are both 0.
		if((app.mnuFlg & 0x0080) != 0 && app.use_item_wait_cnt == 0 && app.item_use_mode == 1 && app.dialogFlg == 0) {
			return;
		}
		sel_win_x = 110;
		stt_win_x = stt_base + 190;
		sel_win_y = 202;
		sel_win_ht = 88;
		sel_win_wd = 220;
		sel_win_wd2 = 100;
		menu_title_draw(app, 88, 238);

		window_draw(app, KEY_DIR_SC_UP, stt_base, 616, 518, 1);
		draw_ptn_sub2f(app, 310, KEY_DIR_2, stt_base + 122, 606f / get_ptn_width(app, 310));

		if(app.battle_flg) {

		} else if(app.selSys == 0) {//タブ選択
			__setColor(app, 0xFFFFFF);
			setFont(0, KEY_DIR_18);
			if (japan) {
				drawString_sub(app, "確認したい項目を選択してください", 320, stt_base + KEY_DIR_ANA_ALL3, 9);
			} else {
				drawString_sub(app, "Select an item to view.", 320, stt_base + KEY_DIR_ANA_ALL3, 9);
			}
			setFont(0, KEY_DIR_10);
			for(i = 0;i < item_menu_message.Length;i++) {
				// Tabs are laid out 3 to a row, 160 apart. Row two is 126 lower and shifted 80
				// right so its two tabs sit centred. That gives x values of 89, 249 and 409, then
				// 169 and 329.
				sel_win_x = 89 + (i % 3) * 160;
				sel_win_y = stt_base + 164 + (i / 3) * 126;
				if(i >= 3) {//2段目
					sel_win_x += 80;
				}
				j = 2;
				endOffset = KEY_DIR_2;
				__setColor(app, 0xFFFFFF);
				if(i == app.selGrp) {
					// The selected tab is highlighted only when sys_save[KEY_DIR_17] is nonzero.
					// It then gets yellow text, an extra frame bit and frame style 3 in place of
					// 2.
					if(app.sys_save[KEY_DIR_17] != 0) {
						__setColor(app, 0xFFF100);
						endOffset |= 0x4000;
						j = 3;
					}
				}
				window_draw(app, sel_win_x, sel_win_y, 136, 98, endOffset, j, 100);
				draw_menu_icon_button(app, item_menu_message[i], sel_win_x + KEY_DIR_30, sel_win_y + 4, 100, 0);
				// Registers tab i as touch key 14+i. These are the keys that the control method
				// reads through 0x0007C000.
				sys_key_req(14 + i, sel_win_x, sel_win_y, 136, 98, 1, 2);
				if (japan) {
					drawString_sub(app, itemTab_nam_tbl[i], sel_win_x + 66, sel_win_y + KEY_DIR_MAX, 9);
				} else {
					drawString_sub(app, itemTab_nam_tbl_E[i], sel_win_x + 66, sel_win_y + KEY_DIR_MAX, 9);
				}
			}
		}
		if(app.selSys == 0) {
			return;
		}
		if(app.menu_flick_jump_idx >= 0) {
			// While a flick jump is pending, the page indicator shows the target page and no
			// scroll offset. Otherwise it shows the current page with the live offset.
			page_window_draw(app, 320, stt_base + 144, KEY_DIR_10, KEY_DIR_26, (app.have_item_list_max + lineMax - 1) / lineMax, app.menu_flick_jump_idx / lineMax, 0, 640);
		} else {
			page_window_draw(app, 320, stt_base + 144, KEY_DIR_10, KEY_DIR_26, (app.have_item_list_max + lineMax - 1) / lineMax, app.itemIdxSta / lineMax, app.menu_pos_add_x, 640);
		}
		drag_area_set(0, -screen_ofx, -screen_ofy, screen_width, screen_height, 0, 0, 0, 0, 0, 0, 0, 0);
		i = -1;
		if((app.mnuFlg & 0x08000000) == 0) {//売却確認中じゃない
			if(app.have_item_list_max > 0) {
				// Outside the sell group any held item is described. Inside the sell group only
				// ids from 100 to 199 are described.
				if((app.selGrp != 1 && ((item_get(app, app.have_item_list[app.itemIdx]) != 0 && app.have_item_list[app.itemIdx] < 400) || (app.have_item_list[app.itemIdx] >= 400 && item_get(app, app.have_item_list[app.itemIdx]) != 0))) || (app.selGrp == 1 && app.have_item_list[app.itemIdx] >= 100 && app.have_item_list[app.itemIdx] < 200)) {
					if((app.mnuFlg & 0x80) == 0) {
						i = app.have_item_list[app.itemIdx];
					} else {
						// While flag 0x80 is set the pending item is described instead of the row
						// under the cursor, so the text stays the same during scrolling.
						i = app.use_item_num;//スクロール中対策
					}
				}
			} else if(app.use_item_num > 0) {//spドリンク等アイテムを全て使用し切ったとき移動できなくなってしまうので
				i = app.use_item_num;//スクロール中対策
			}
		} else if(app.have_item_list_max > 0) {
			i = app.have_item_list[app.itemIdx];
		}
		// The id must be below 481, and the text is hidden while the page is moving.
		if(i >= 0 && i < 481 && app.selSys != 0 && app.menu_pos_spd_x == 0) {//選択項目の説明
			__setColor(app, 0xFFFFFF);
			setShadowColor(app, 0x000000);
			setFont(0, KEY_DIR_18);
			if(app.item_dust_flg == 2) {//売却状態
				if (japan) {
					drawString_sub(app, "選択した武器を捨てます。", 320, 121 + 0, 9);
				} else {
					drawString_sub(app, "Discards selected weapons.", 320, 121 + 0, 9);
				}
			} else if (japan) {
				drawString_sub(app, item_nam_tbl[i], KEY_DIR_16, stt_base + KEY_DIR_2, 8);
				for(j = 0;j < 2;j++) {
					// Each item has two description lines stored next to each other, so item 10
					// uses entries 20 and 21.
					drawString_sub(app, get_quest_setumei_chg(app, item_setumei_tbl[(i << 1) + j]), KEY_DIR_16, stt_base + KEY_DIR_2 + KEY_DIR_22 + (j * KEY_DIR_22), 8);
				}
			} else {
				drawString_sub(app, e_item_nam_tbl[i], KEY_DIR_16, stt_base + KEY_DIR_2, 8);
				for(j = 0;j < 2;j++) {
					drawString_sub(app, get_quest_setumei_chg(app, e_item_setumei_tbl[(i << 1) + j]), KEY_DIR_16, stt_base + KEY_DIR_2 + KEY_DIR_22 + (j * KEY_DIR_22), 8);
				}
			}
			setFont(0, KEY_DIR_10);
		}
		i = 0;
		// The list draw mode is 2 during use, warp or sale confirmation, the last only while
		// sys_save[KEY_DIR_17] is 0. It is 1 during tab selection or list state 2, and 0
		// otherwise.
		if((app.mnuFlg & 0x0080) != 0 || (app.mnuFlg & 0x00100000) != 0 || ((app.mnuFlg & 0x08000000) != 0 && app.sys_save[KEY_DIR_17] == 0)) {//アイテム使用中
			i = 2;
		} else if(app.selSys == 0 || app.item_dust_flg == 2) {//リスト選択中
			i = 1;
		}
		if (japan) {
			item_list_draw2(app, sel_win_x, stt_win_x, sel_win_y, sel_win_ht, sel_win_wd, sel_win_wd2, app.have_item_list, item_nam_tbl, app.itemIdxSta, lineMax, app.have_item_list_max, 2, app.itemIdx, i, curPage, 0, KEY_DIR_5, 0);
        } else {
			item_list_draw2(app, sel_win_x, stt_win_x, sel_win_y, sel_win_ht, sel_win_wd, sel_win_wd2, app.have_item_list, e_item_nam_tbl, app.itemIdxSta, lineMax, app.have_item_list_max, 2, app.itemIdx, i, curPage, 0, KEY_DIR_5, 0);
        }
		// Scroll arrows appear only when there is more than one page and no use, confirmation or
		// change state is active. (sysTim/4)%4 moves them through a 4-step offset, one step every
		// 4 ticks, and each arrow is also registered as a touch key.
		if(app.have_item_list_max > lineMax && (app.mnuFlg & 0x18000080) == 0 && app.item_chg_flg == 0 && app.selSys != 0 && app.item_dust_flg != 2) {
			draw_ptn_sub2(app, 244, KEY_DIR_20 - ((app.sysTim / 4) % 4), stt_base + 292, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
			sys_key_req(KEY_DIR_SC_UP, 0, stt_base + 292 + 2, 84, 60, 1, 2);
			draw_ptn_sub2(app, 245, 564 + ((app.sysTim / 4) % 4), stt_base + 292, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
			sys_key_req(KEY_DIR_SC_DN, 559, stt_base + 292 + 2, 82, 60, 1, 2);
		}
	}

	/// <summary>
	/// A back press closes the sale confirmation first. Outside it, a back press from the list
	/// returns to the tabs, and a back press from the tabs restores the main-menu selector,
	/// requests a resource unload and pops this menu.
	/// </summary>
	void menu_item_ret(GameLib app) {
		if((app.mnuFlg & 0x08000000) == 0) {//アイテム売却確認中じゃない
			if(app.selSys == 0) {//タブ選択中
				sel_ctrl_sub_init(app, 2, app.selMnu, KEY_DIR_SC_UP, 3, 1);
				app.sftKeyChg2 = 0;
				app.item_dust_flg = 0;
				if (japan) {
					app.menu_title = "MENU";
				} else {
					app.menu_title = "Menu";
				}
				GSYS.res_unload_req_flg = 1;
				kill_menu();
			} else {
				app.selSys = 0;
			}
		} else {
			app.mnuFlg &= ~0x08000000;
			app.use_item_num = -1;
		}
	}

	/// <summary>
	/// Builds the warp destination menu for the current world, using a countdown of 3 to delay
	/// input, and pushes it with the caller's draw delegate. The item name becomes the title.
	/// </summary>
	void menu_item_warp_init(GameLib app, Delegate func_draw) {
		int town, j, i;
		world_map_show_init(app);
		app.genCnt = 3;
		app.genFlg = 0;
		app.selOpt = 0;
		app.not_flip_cnt = 1;
		if (japan) {
			app.menu_title = item_nam_tbl[app.have_item_list[app.itemIdx]];
		} else {
			app.menu_title = e_item_nam_tbl[app.have_item_list[app.itemIdx]];
		}
		app.mnuMax = 0;
		town = get_now_world(app);
		// Each town point of the world offers up to two map candidates. Negative candidates are
		// skipped. The first candidate whose bit (its index plus 1) is set in the bitfield
		// starting at scr_hensu[312] is added, and the break keeps it to at most one entry per
		// town point.
		for(i = 0;i < mini_map_town_point[town].Length;i++) {
			for(j = 0;j < 2;j++) {
				if(map_bit_tbl[mini_map_town_point[town][i]][j] < 0) {
					continue;
				}
				if(sint_bit_get(app, app.scr_hensu, 312, 3, map_bit_tbl[mini_map_town_point[town][i]][j] + 1) != 0) {
					app.shop_item_list[app.mnuMax] = map_bit_tbl[mini_map_town_point[town][i]][j];
					if (japan) {
						app.menu_one_page_data[app.mnuMax++] = mini_map_str[map_bit_tbl[mini_map_town_point[town][i]][j]];
					} else {
						app.menu_one_page_data[app.mnuMax++] = e_mini_map_str[map_bit_tbl[mini_map_town_point[town][i]][j]];
					}
					break;
				}
			}
		}
		// mnuMax is passed by ref, so the roll list may adjust the count it was given.
		dram_roll_init(0, 1, 300, 262, app.shop_item_list, app.menu_one_page_data, null, 300, 60, ref app.mnuMax, 5, -2, 2);
		add_menu(new Delegate(menu_item_warp_ctrl), func_draw, new Delegate(menu_item_warp_ret));
	}

	/// <summary>
	/// genCnt counts down one step per call before input is read. genFlg 0 picks the destination,
	/// and genFlg 1 asks for confirmation. Confirming starts effect 14, and the warp happens once
	/// that effect sets bit 0x80 of efe_draw_flg.
	/// </summary>
	void menu_item_warp_ctrl(GameLib app) {
		int t, mnuMoveOk = 0;
		if(app.genCnt == 0) {
			if(app.efe_draw_flg == 0) {
				if(app.genFlg == 0) {
					app.selOpt = dram_item_list_ctrl(app, 0, app.joyCnt);
					if((app.joyTrg & _KEY_DIR_SELECT) != 0) {
						snd_req_sub(app, KEY_DIR_9, 1);
						app.genFlg++;
						app.selAsk = 0;
					}
				} else {
					if((app.joyCnt & 0x04C9) == 0 && (app.joyTrg & 0xC000) != 0) {
						app.selAsk = (short)get_sc_key_idx(app.joyTrg & 0xC000);
						mnuMoveOk = 1;
					}
					if((app.joyTrg & _KEY_DIR_SELECT) != 0 || mnuMoveOk != 0) {
						snd_req_sub(app, KEY_DIR_9, 1);
						if(app.selAsk == 0) {
							// Answering 0 calls the back handler. With genFlg at 1 this only
							// returns to destination choice.
							menu_item_warp_ret(app);
						} else {
							efe_set(app, 14, 10, 0, 0, 0);
							app.sftKeyChg = 0;
						}
					} else if((app.joyCnt & 0xc0) != 0) {
						app.selAsk = (short)((app.selAsk + 1) & 1);
						snd_req_sub(app, KEY_DIR_8, 1);
					}
				}
			} else {
				disp_efe_ctrl(app);
				if((app.efe_draw_flg & 0x0080) != 0) {
					app.efe_draw_flg = 0;
					// Mode 1 consumes the item. Any other mode spends the skill's SP from the
					// using character, adds 1 to counter 1101 and gives the skill experience.
					if(app.item_use_mode == 1) {
						item_chk(app, app.use_item_num, 0);
					} else {
						t = ace_shouhi_sp_get(app, btl_narabi_idx_get(app, app.use_item_chr), skill_data_tbl[app.use_item_num][0], app.use_item_num);
						Update_Counter(app, 1101, 1);
						add_chr_sp(app, app.use_item_chr, -t);
						bskill_exp_add(app, btl_narabi_idx_get(app, app.use_item_chr), app.use_item_num);
					}
					// t is reused here. It held the SP cost and now holds the destination index
					// into the jump position tables.
					t = app.shop_item_list[app.selOpt];
					kill_menu_ret_all(app);
					app.gamPha = 11;
					// Table positions are multiplied by USER_KEY_BUTTON_MAX to get the warp
					// coordinates. worpMap is the world number shifted left by 2.
					app.worpPosX = (short)(map_jump_pos_tbl[t][0] * USER_KEY_BUTTON_MAX);
					app.worpPosY = (short)(map_jump_pos_tbl[t][1] * USER_KEY_BUTTON_MAX);
					app.worpMuki = 3;
					app.scr_hensu[260] = (short)get_now_world(app);
					app.worpMap = (short)(get_now_world(app) << 2);
					app.worpFlg = 2;
					app.scr_hensu[6] = 6;
					efe_set(app, KEY_DIR_SC_DN, 10, 0, 0, 0);
					app.map_effect_mode = 2;
					// Each ridden vehicle is moved with the party. Its position is written to the
					// script variables, the vehicle slot and the player slot, and then stored
					// through world_ride_pos_set.
					if(world_flg_ride_map_get(app, 1) != 0 || app.scr_flg[KEY_DIR_23] == 1) {
						app.scr_flg[KEY_DIR_25] = 3;
						app.scr_flg[KEY_SENSOR_INIT] = 1;
						app.scr_hensu[253] = app.gchr_x[1] = app.gchr_x[app.plyIdx] = (short)(ship_jump_pos_tbl[t][0] * USER_KEY_BUTTON_MAX);
						app.scr_hensu[254] = app.gchr_y[1] = app.gchr_y[app.plyIdx] = (short)(ship_jump_pos_tbl[t][1] * USER_KEY_BUTTON_MAX);
						world_flg_ride_map_set(app, 1, 1);
						world_ride_pos_set(app, 0, 0, app.scr_hensu[253]);
						world_ride_pos_set(app, 0, 1, app.scr_hensu[254]);
						world_ride_pos_set(app, 0, 2, app.scr_flg[KEY_DIR_25]);
					}
					if(world_flg_ride_map_get(app, 2) != 0 || app.scr_flg[KEY_DIR_23] == 2 || app.scr_flg[KEY_DIR_23] == 3 || app.scr_flg[KEY_DIR_23] == 4) {
						app.air_ship_addy = app.air_ship_ofy = 0;
						app.scr_flg[KEY_DIR_26] = 3;
						app.scr_flg[58] = 1;
						app.scr_hensu[93] = app.gchr_x[2] = app.gchr_x[app.plyIdx] = (short)(air_ship_jump_pos_tbl[t][0] * USER_KEY_BUTTON_MAX);
						app.scr_hensu[94] = app.gchr_y[2] = app.gchr_y[app.plyIdx] = (short)(air_ship_jump_pos_tbl[t][1] * USER_KEY_BUTTON_MAX);
						world_flg_ride_map_set(app, 2, 1);
						world_ride_pos_set(app, 1, 0, app.scr_hensu[93]);
						world_ride_pos_set(app, 1, 1, app.scr_hensu[94]);
						world_ride_pos_set(app, 1, 2, app.scr_flg[KEY_DIR_26]);
					}
					if(world_flg_ride_map_get(app, 3) != 0 || app.scr_flg[KEY_DIR_23] == 5) {
						app.air_ship_addy = app.air_ship_ofy = 0;
						app.scr_flg[KEY_DIR_17] = 3;
						app.scr_flg[65] = 1;
						app.scr_hensu[95] = app.gchr_x[999] = app.gchr_x[app.plyIdx] = (short)(rikka_jump_pos_tbl[t][0] * USER_KEY_BUTTON_MAX);
						app.scr_hensu[96] = app.gchr_y[999] = app.gchr_y[app.plyIdx] = (short)(rikka_jump_pos_tbl[t][1] * USER_KEY_BUTTON_MAX);
						world_flg_ride_map_set(app, 3, 1);
						world_ride_pos_set(app, 2, 0, app.scr_hensu[95]);
						world_ride_pos_set(app, 2, 1, app.scr_hensu[96]);
						world_ride_pos_set(app, 2, 2, app.scr_flg[KEY_DIR_17]);
					}
					// The riding marker is cleared only after all three vehicle checks have read
					// it.
					app.scr_flg[KEY_DIR_23] = 0;
					shared_data.key_spr_not_draw = 0;
				}
			}
		} else {
			app.genCnt--;
		}
	}

	/// <summary>
	/// While effect drawing is active a back press does not close anything, and only
	/// menu_ret_snd_cancel_flg is set. Otherwise the confirmation step returns to destination
	/// choice, or the menu is closed with the warp flag, pending item, use mode and character
	/// cleared and the Item title restored.
	/// </summary>
	void menu_item_warp_ret(GameLib app) {
		if(app.efe_draw_flg == 0) {
			if(app.genFlg == 0) {
				image_delete(app, 1);
				app.mnuFlg &= ~0x00100000;
				app.use_item_num = -1;
				app.item_use_mode = -1;
				app.use_item_chr = -1;
				if (japan) {
					app.menu_title = "アイテム";
				} else {
					app.menu_title = "Item";
				}
				kill_menu();
			} else {
				app.genFlg = 0;
			}
		} else {
			menu_ret_snd_cancel_flg = 1;
		}
	}
}
