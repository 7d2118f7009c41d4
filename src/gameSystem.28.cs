/*
 * Runs one frame of shop input. select_shop_item reads this frame's key trigger and hold bits from
 * app and steps a state machine kept in app.shop_sel_flg. In that state, 0 is the item list and
 * 1–10 is a quantity roll. Adding 10 moves to a yes/no confirmation (11–20), and 21 and above are
 * post-purchase states that any of the 17408 keys clears. The cursor, page start, pending counts
 * in shop_buy_num_list and the running total in shop_all_price are shared on app across frames.
 * menu_page_up and menu_page_down wrap by whole pages, and menu_proc handles a small list,
 * returning the chosen index or -1.
 */
using System.Security.Cryptography;
using UnityEngine;

public partial class gameSystem {


    // ショップアイテム
    private void select_shop_item(gameSystem.GameLib app, int mode)
	{
		int i, j, j_work, get_cnt, chk_type, itemSt, oldcsr, c_page, right_max, t, item_no;
		int menu_ylen = 6;
		int x1 = 320;
		int x2 = 432;
		int add_item_id;
		int add_item_num;
		int dir6 = KEY_DIR_10;
		int dir4 = KEY_DIR_26;
		int dir8 = KEY_DIR_8;
		int dir9 = KEY_DIR_9;
		int csr_check = 0;
		
		// Shop mode 10 returns at once, before cptDrw or any input is touched.
		if (app.shop_mode == 10) {//拡張
			return;
		}
		
		// Only dir6 and dir4 vary by mode; they go to page_window_touch_ctrl, while dir8 and dir9
		// are only used as snd_req_sub requests.
		if (app.shop_mode == 1 || app.shop_mode == 7) {
			dir6 = KEY_DIR_4;
			dir4 = KEY_DIR_14;
		}

		// Bit 4096 of cptDrw is set on every frame the shop runs; only backing out of the list
		// state clears it.
		app.cptDrw |= 4096;
		// All input is ignored while a dialog is open, such as the refusal dialogs below, which
		// set dialogFlg to 2.
		if (app.dialogFlg == 0) {
			// Early pass for the 49152 trigger keys: in the quantity state they pick selMnu, and
			// in the confirm state they pick selAsk; setting csr_check lets the later code in this
			// frame act as if select were pressed.
			if ((app.joyCnt & 1225L) == 0L) {
				if (app.shop_sel_flg != 0 || app.menu_pos_spd_x != 0) {
					if (app.shop_sel_flg < 11) {
						if ((app.joyTrg & 49152L) != 0L) {
							i = get_sc_key_idx(app.joyTrg & 49152L);
							if (app.selMnu != i) {
								app.selMnu = i;
								sel_ctrl_init(app, 0, app.selMnu, 2);
								// Outside touch_mode 0, changing the choice also confirms it in
								// the same frame instead of only playing a sound.
								if (touch_mode == 0) {
									snd_req_sub(app, dir8, 1);
								} else {
									csr_check = 1;
								}
							} else {
								csr_check = 1;
							}
						}
					} else {
						if (app.shop_sel_flg < 21 && (app.joyTrg & 49152L) != 0L) {
							app.selAsk = get_sc_key_idx(app.joyTrg & 49152L);
							csr_check = 1;
						}
					}
				}
			}

			// Back is honoured only while the list is not scrolling (menu_pos_spd_x is 0).
			if ((app.joyTrg & _KEY_DIR_SOFT1) != 0L && app.menu_pos_spd_x == 0) { //back
				snd_req_sub(app, dir9, 1);
				if (app.shop_sel_flg < 21) {
					// Backing out of the list leaves the shop: mode 8 returns to the kakin top
					// menu and resets the title, and other modes write scr_hensu values and a
					// not_flip_cnt delay.
					if (app.shop_sel_flg == 0) {
						if (app.shop_mode == 8) {
							returnKakinTopMenu(app);
							app.sftKeyChg = 3;

							if (app.kakin_shop_flg != 0) {
								app.selMnu = 11;
							}

							if (japan) {
								app.menu_title = "ショップ";
							} else {
								app.menu_title = "Shop";
							}
						} else if (app.scr_hensu[276] == 3) {
							app.scr_hensu[301] = 0;
							app.scr_hensu[276] = 1;
							app.not_flip_cnt = 1;
						} else if (app.shop_mode == 4 || app.shop_mode == 5 || app.shop_mode == 6 || app.shop_mode == 7 || app.shop_mode == 3 || app.shop_mode == 2) {
							app.scr_hensu[3] = 32;
							app.scr_hensu[0] = 1;
							app.not_flip_cnt = 3;
						} else {
							app.scr_hensu[3] = 25;
							app.scr_hensu[0] = 1;
							app.not_flip_cnt = 3;
							app.shop_sel_wait = 3;
						}
						app.map_rewrite_flg = 1;
						app.cptDrw &= ~4096;
					} else if (app.shop_sel_flg >= 11 && app.shop_sel_flg < 21) {
						app.shop_sel_flg -= 10;
					} else {
						// From a quantity state, back drops the pending count for the cursor item
						// and the total.
						app.shop_sel_flg = 0;
						app.shop_buy_num_list[app.menu_csr] = 0;
						app.shop_all_price = 0;
					}
				} else {
					app.shop_sel_flg = 0;
				}
			} else {
				// c_page is the quantity step; it is 1 except in mode 8 when not scrolling, where
				// kakin_item_para[menu_csr, 3] gives it, so a step of 5 offers 5, 10, 15 and so
				// on.
				c_page = 1;
				if (app.shop_mode == 8 && app.menu_pos_spd_x == 0) {
					c_page = kakin_item_para[app.menu_csr, 3];
				}

				if (app.shop_sel_flg != 0) {
					if (app.shop_sel_flg < 21) {
						if (app.shop_sel_flg < 11) {
							// itemSt keeps the old roll index so a sound plays only when the index
							// really moved.
							itemSt = app.itemIdx;
							if ((app.joyCnt & 1225L) == 0L) {
								if ((app.joyTrg & 49152L) != 0L) {
									app.selMnu = get_sc_key_idx(app.joyTrg & 49152L);
									csr_check = 1;
								} else if ((app.joyCnt & 983040L) != 0L) {
									// The index from the 983040 hold mask is reused as csr_check:
									// 1 confirms, 2 and 3 step back or forward by one, and 4 and 5
									// step by ten.
									csr_check = get_sc_key_idx(app.joyCnt & 983040L);
								}
							}

							if ((app.joyTrg & _KEY_DIR_SELECT) != 0L || csr_check == 1) {
								snd_req_sub(app, dir9, 1);
								// selMnu 0 cancels back to the list; any other choice moves to the
								// confirmation with selAsk starting at 0.
								if (app.selMnu == 0) {
									app.shop_buy_num_list[app.menu_csr] = 0;
									app.shop_all_price = 0;
									app.shop_sel_flg = 0;
								} else {
									app.shop_sel_flg += 10;
									app.selAsk = 0;
								}
							} else {
								if ((app.joyCnt & 128L) != 0L || csr_check == 2 || csr_check == 4) {
									if (csr_check == 4) {
										// Steps of ten clamp at the ends, but single steps wrap:
										// with have_item_list_max 7, index 0 minus one becomes 6.
										app.itemIdx -= 10;
										if (app.itemIdx < 0) {
											app.itemIdx = 0;
										}
									} else {
										app.itemIdx--;
										if (app.itemIdx < 0) {
											app.itemIdx += app.have_item_list_max;
										}
									}

									if (itemSt != app.itemIdx) {
										snd_req_sub(app, dir8, 1);
									}
								}
								else if ((app.joyCnt & 64L) != 0L || csr_check == 3 || csr_check == 5) {
									if (csr_check == 5) {
										app.itemIdx += 10;
										if (app.itemIdx >= app.have_item_list_max) {
											app.itemIdx = app.have_item_list_max - 1;
										}
									} else {
										app.itemIdx++;
										if (app.itemIdx >= app.have_item_list_max) {
											app.itemIdx = 0;
										}
									}

									if (itemSt != app.itemIdx) {
										snd_req_sub(app, dir8, 1);
									}
								} else {
									app.selMnu = sel_ctrl(app);
								}

								// The total is recomputed every frame from the rolled entry. In
								// mode 8, entries are multiples of c_page, so dividing gives the
								// step count: step 5, entry 15 and price 100 give 100 * 3 = 300.
								if (app.shop_mode == 8) {
									app.shop_buy_num_list[app.menu_csr] = app.have_item_list[app.itemIdx];
									app.shop_all_price = app.shop_price_list[app.menu_csr] * (app.have_item_list[app.itemIdx] / c_page);
								} else {
									app.shop_buy_num_list[app.menu_csr] = app.have_item_list[app.itemIdx];
									app.shop_all_price = app.shop_price_list[app.menu_csr] * app.have_item_list[app.itemIdx];
								}
							}
						} else if ((app.joyTrg & _KEY_DIR_SELECT) != 0L || csr_check != 0) {
							if (app.selAsk >= 0) {
								snd_req_sub(app, dir9, 1);
								// selAsk 1 is the yes answer and commits the purchase; any other
								// non-negative value returns to the quantity state.
								if (app.selAsk == 1) { //お買い物確定処理
									add_item_id = 0;
									add_item_num = 0;
									if (app.shop_mode == 0 || app.shop_mode == 4 || app.shop_mode == 8) {
										// Modes 0, 4 and 8 negate the total so the later add
										// deducts it; in other modes it is added as it stands.
										app.shop_all_price *= -1;
									}

									// Every entry with a positive pending count is granted through
									// item_chk with a type chosen by mode, then zeroed.
									// add_item_id and add_item_num keep the last such entry for
									// the mode 8 analytics call.
									for (i = 0; i < app.mnuMax; ++i) {
										if (app.shop_buy_num_list[i] > 0) {
											if (app.shop_mode == 0 || app.shop_mode == 4 || app.shop_mode == 6 || app.shop_mode == 8) {
												add_item_id = app.shop_item_list[i];
												app.item_chk_cnt = app.shop_buy_num_list[i];
												add_item_num = app.shop_buy_num_list[i];
												chk_type = 1;
												if (app.shop_mode == 0) {
													chk_type = 4;
												} else if (app.shop_mode == 8 && app.shop_item_list[i] == 400) {
													// In mode 8, item 400 also adds its count to
													// scr_flg[1711], truncated to sbyte.
													app.scr_flg[1711] += (sbyte)app.item_chk_cnt;
												}
												item_chk(app, app.shop_item_list[i], chk_type);
											} else if (app.shop_mode == 1 || app.shop_mode == 5 || app.shop_mode == 7) {
												app.item_chk_cnt = app.shop_buy_num_list[i];
												item_chk(app, app.shop_item_list[i], 0);
											}
											app.shop_buy_num_list[i] = 0;
										}
									}

									// The total is settled on a mode-specific counter. Modes 4 and
									// 6 use the scr_hensu 255/1249 pair, and on a spend they also
									// add the spent amount to scr_hensu 1007, capped at 99999999.
									// Mode 8 uses kakin_hensu 0, and mode 7 caps its pair at
									// 99999999.
									if (app.shop_mode != 4 && app.shop_mode != 5 && app.shop_mode != 6 && app.shop_mode != 7 && app.shop_mode != 8) {
										hen_gold_add(app, app.shop_all_price);
									} else if (app.shop_mode == 4 || app.shop_mode == 6) {
										sint_add2(app, app.scr_hensu, 255, 1249, app.shop_all_price);
										if (app.shop_all_price < 0) {
											sint_add(app, app.scr_hensu, 1007, app.shop_all_price * -1);
											if (sint_get(app, app.scr_hensu, 1007) > 99999999) {
												sint_set(app, app.scr_hensu, 1007, 99999999);
											}
										}
									} else if (app.shop_mode == 8) {
										sint_add(app, app.kakin_hensu, 0, app.shop_all_price);
										analytics_item_req(add_item_id, add_item_num, c_page);
									} else if (app.shop_mode == 7) {
										sint_add2(app, app.scr_hensu, 255, 1249, app.shop_all_price);
										if (sint_cmp2(app, app.scr_hensu, 255, 1249, 99999999) >= 0) {
											sint_set2(app, app.scr_hensu, 255, 1249, 99999999);
										}
									}
									if (app.shop_mode == 8) {
										requestSaveKakinShop(app, false);
									}
									app.shop_all_price = 0;

									// Each mode moves to its own post-purchase state. Selling (1)
									// and exchanging (7) rebuild the list first, since held counts
									// have changed.
									if (app.shop_mode == 0) {
										app.shop_sel_flg = 21;
									} else if (app.shop_mode == 1) {
										// 売却リストを作り直す
										have_item_list_reset(app);
										app.mnuMax = 0;
										// Scans item ids 0–480. Ids 200–299 are read through
										// entries 100–199 of soubi_item_narabi_chg_tbl, so that
										// block is listed in that table's order.
										for (i = 0; i < 481; ++i) {
											item_no = i;
											if (i >= 200 && i < 300) {
												item_no = soubi_item_narabi_chg_tbl[i - 100];
											}
											if (item_get(app, item_no) != 0) {
												if (japan) {
													app.menu_one_page_data[app.mnuMax] = item_nam_tbl[item_no];
												} else {
													app.menu_one_page_data[app.mnuMax] = e_item_nam_tbl[item_no];
												}
												app.shop_item_list[app.mnuMax] = (short)item_no;
												if (item_price_tbl[item_no] >= 0) {
													// Sell price is half the table price by integer
													// division, so 75 sells for 37; a negative table
													// price stores -1, which later blocks the sale.
													app.shop_price_list[app.mnuMax] = item_price_tbl[item_no] / 2;
												} else {
													app.shop_price_list[app.mnuMax] = -1;
												}
												app.shop_buy_num_list[app.mnuMax] = 0;
												app.mnuMax++;
											}
										}
										// Keeps the page start valid after items vanish: with 12
										// items and start 12, start becomes 12 / 6 * 6 = 12,
										// equals mnuMax, and drops to 6, with the cursor pulled
										// back one.
										if (app.mnuMax <= 6) {
											app.menu_idx_start = 0;
										} else if (app.menu_idx_start + 6 > app.mnuMax) {
											app.menu_idx_start = app.mnuMax / 6 * 6;
											if (app.menu_idx_start == app.mnuMax) {
												app.menu_idx_start -= 6;
												app.menu_csr--;
											}
										}
										// Then the cursor steps back until it is inside the
										// shorter list.
										while (app.mnuMax > 0 && app.menu_csr >= app.mnuMax) {
											app.menu_csr--;
										}
										app.shop_sel_flg = 22;
									} else if (app.shop_mode == 4) {
										app.shop_sel_flg = 24;
									} else if (app.shop_mode == 8) {
										app.shop_sel_flg = 28;
									} else if (app.shop_mode == 7) {
										// 交換リストを作り直す
										have_item_list_reset(app);
										app.mnuMax = 0;
										// The exchange list only considers items 35–37. Their coin
										// price is multiplied by the held count of item 472 when
										// that count is positive.
										for (i = 35; i <= 37; ++i) {
											if (item_get(app, i) != 0) {
												if (japan) {
													app.menu_one_page_data[app.mnuMax] = item_nam_tbl[i];
												} else {
													app.menu_one_page_data[app.mnuMax] = e_item_nam_tbl[i];
												}
												app.shop_item_list[app.mnuMax] = (short)i;
												if (item_coin_price_tbl[i] >= 0) {
													app.shop_price_list[app.mnuMax] = item_coin_price_tbl[i];
													if (get_have_item_num(app, 472, 1, 0) > 0) {
														app.shop_price_list[app.mnuMax] *= get_have_item_num(app, 472, 1, 0);
													}
												} else {
													app.shop_price_list[app.mnuMax] = -1;
												}
												app.shop_buy_num_list[app.mnuMax] = 0;
												app.mnuMax++;
											}
										}
										if (app.mnuMax <= 6) {
											app.menu_idx_start = 0;
										} else if (app.menu_idx_start + 6 > app.mnuMax) {
											app.menu_idx_start = app.mnuMax / 6 * 6;
											if (app.menu_idx_start == app.mnuMax) {
												app.menu_idx_start -= 6;
												app.menu_csr--;
											}
										}
										while (app.mnuMax > 0 && app.menu_csr >= app.mnuMax) {
											app.menu_csr--;
										}
										app.shop_sel_flg = 27;
									}
								} else {
									app.shop_sel_flg -= 10;
								}
							}
						} else if ((app.joyTrg & 9L) != 0L) {
							// The 9 trigger keys toggle selAsk between 0 and 1.
							app.selAsk = (app.selAsk + 1) & 1;
							snd_req_sub(app, dir8, 1);
						}
					}
					else if ((app.joyTrg & 17408L) != 0L) {
						app.sftKeyChg = 3;
						snd_req_sub(app, dir9, 1);
						app.shop_sel_flg = 0;
					}
				}
				else {
					// List state. sftKeyChg is 0 while the list scrolls and 3 otherwise.
					if (app.menu_pos_spd_x != 0) {
						app.sftKeyChg = 0;
					} else {
						app.sftKeyChg = 3;
					}
					// right_max is the start index of the last page: 13 items give 12, but 12
					// items give 12, which equals mnuMax and so becomes 6.
					right_max = app.mnuMax / menu_ylen * menu_ylen;
					if (right_max == app.mnuMax) {
						right_max -= menu_ylen;
					}
					
					// A result of 2 or 3 from menu_flick_chk jumps to the first or last page; only
					// 0 lets touch paging and the key handling below run.
					t = menu_flick_chk(app, app.menu_idx_start, right_max);
					if (t == 0) {
						// The page count rounds up, so 13 items make 3 pages. A positive result is
						// a 1-based page; tapping the current page only resets the touch state.
						t = page_window_touch_ctrl(app, x1, x2, dir6, dir4, (app.mnuMax + menu_ylen - 1) / menu_ylen, app.menu_idx_start / menu_ylen);
						if (t > 0) {
							if ((t - 1) != (app.menu_idx_start / menu_ylen)) {
								snd_req_sub(app, dir9, 1);
								menu_flick_set(app, t - 1, app.menu_idx_start, menu_ylen, 0);
							} else {
								page_window_touch_init(app);
							}
						}
					} else if (t == 2) {
						menu_flick_set(app, 0, app.menu_idx_start, menu_ylen, 1);
					} else if (t == 3) {
						menu_flick_set(app, right_max / menu_ylen, app.menu_idx_start, menu_ylen, 1);
					}
					if (t == 0) {
						if ((app.joyCnt & 1225L) == 0L && (app.joyTrg & _KEY_DIR_NUM) != 0L) {
							// Number keys choose a slot on the current page; pressing the slot
							// already under the cursor confirms it.
							j = get_sc_key_idx(app.joyTrg & _KEY_DIR_NUM) + app.menu_idx_start;
							if (app.menu_csr != j) {
								snd_req_sub(app, dir8, 1);
								app.menu_csr = j;
							} else {
								csr_check = 1;
							}
							// In mode 8, a key press while selOdr is set only clears selOdr and
							// cancels that confirm.
							if (app.shop_mode == 8 && app.selOdr != 0) {
								app.selOdr = 0;
								if (csr_check != 0) {
									csr_check = 0;
									snd_req_sub(app, dir8, 1);
								}
							}
						}

						if ((app.joyTrg & _KEY_DIR_SELECT) != 0L || csr_check != 0) {
							if (app.mnuMax > 0) {
								if (app.shop_mode == 8 && app.selOdr != 0) {
									// With selOdr set in mode 8, select sets a bit in joyTrg
									// instead of starting a purchase.
									app.joyTrg |= 17592186044416L;
								}
								else if (app.shop_mode == 0
									&& sint_cmp(app, app.scr_hensu, 308, app.shop_price_list[app.menu_csr]) >= 0
									&& get_have_item_num(app, app.shop_item_list[app.menu_csr], 0, 0) < 99
									|| (app.shop_mode == 1 || app.shop_mode == 7)
									&& app.shop_price_list[app.menu_csr] >= 0) {
									snd_req_sub(app, dir9, 1);
									app.shop_buy_num_list[app.menu_csr] = 1;
									app.shop_all_price = app.shop_price_list[app.menu_csr];

									app.selMnu = 1;
									sel_ctrl_init(app, 0, app.selMnu, 2);

									if (app.shop_mode == 0) {
										app.shop_sel_flg = 1;
										get_cnt = app.shop_all_price;
										j_work = app.shop_buy_num_list[app.menu_csr];
										// Counts how many units fit. With balance 350, price 100
										// and none held, the totals 200 and 300 pass and 400
										// fails, so j_work is 3 and the roll offers 1–3.
										while (true) {
											if (sint_cmp(app, app.scr_hensu, 308, get_cnt + app.shop_price_list[app.menu_csr]) >= 0
												&& get_have_item_num(app, app.shop_item_list[app.menu_csr], 0, 0) + j_work < 99) {
												j_work++;
												get_cnt += app.shop_price_list[app.menu_csr];
											} else {
												break;
											}
										}
										app.have_item_list_max = (short)j_work;
									} else if (app.shop_mode == 1) {
										app.shop_sel_flg = 2;
										// Selling or exchanging offers up to the held count.
										app.have_item_list_max = (short)get_have_item_num(app, app.shop_item_list[app.menu_csr], 1, 0);
									} else if (app.shop_mode == 7) {
										app.shop_sel_flg = 7;
										app.have_item_list_max = (short)get_have_item_num(app, app.shop_item_list[app.menu_csr], 1, 0);
									}
									// Roll entries are 1..max, so itemIdx + 1 is the quantity.
									for (j = 0; j < app.have_item_list_max; ++j) {
										app.have_item_list[j] = (short)(j + 1);
									}
									app.itemIdxSta = 0;
									app.itemIdx = 0;
									// dram_roll_init receives the roll list and the max by
									// reference; the mode 4 and mode 8 paths below do not call it.
									dram_roll_init(2, 1, 300, 262, app.have_item_list, null, null, 300, 60,
										ref app.have_item_list_max, 5, -2, 2);
								}
								else if (app.shop_mode == 1 && app.shop_price_list[app.menu_csr] < 0) {
									snd_req_sub(app, dir9, 1);
									app.dialogFlg = 2;
									if (japan) {
										dialog(app, "このアイテムは売却できません！");
									} else {
										dialog(app, "Cannot sell!");
									}
								}
								else if (app.shop_mode == 7 && app.shop_price_list[app.menu_csr] < 0) {
									snd_req_sub(app, dir9, 1);
									app.dialogFlg = 2;
									if (japan) {
										dialog(app, "このアイテムは交換できません！");
									} else {
										dialog(app, "Cannot exchange!");
									}
								}
								else if (app.shop_mode == 4 && sint_cmp2(app, app.scr_hensu, 255, 1249, app.shop_price_list[app.menu_csr]) >= 0
									&& get_have_item_num(app, app.shop_item_list[app.menu_csr], 0, 0) < 99) {
									app.shop_sel_flg = 4;
									snd_req_sub(app, dir9, 1);
									app.selMnu = 1;
									sel_ctrl_init(app, 0, app.selMnu, 2);
									app.shop_buy_num_list[app.menu_csr] = 1;
									app.shop_all_price = app.shop_price_list[app.menu_csr];
									get_cnt = app.shop_all_price;
									j_work = app.shop_buy_num_list[app.menu_csr];
									while (true) {
										if (sint_cmp2(app, app.scr_hensu, 255, 1249, get_cnt + app.shop_price_list[app.menu_csr]) >= 0
											&& get_have_item_num(app, app.shop_item_list[app.menu_csr], 0, 0) + j_work < 99) {
											j_work++;
											get_cnt += app.shop_price_list[app.menu_csr];
										} else {
											break;
										}
									}
									app.have_item_list_max = (short)j_work;
									for (j = 0; j < app.have_item_list_max; ++j) {
										app.have_item_list[j] = (short)(j + 1);
									}
									app.itemIdxSta = 0;
									app.itemIdx = 0;
								}
								else if (app.shop_mode == 8
												&& sint_get(app, app.kakin_hensu, 0) >= app.shop_price_list[app.menu_csr]
												&& get_have_item_num(app, app.shop_item_list[app.menu_csr], 0, 1) < kakin_item_para[app.menu_csr, 4]) {
									if (app.scr_hensu[90] != 0 || app.menu_csr < kakin_item_para.GetLength(0)) {
										app.shop_sel_flg = 8;
										snd_req_sub(app, dir9, 1);
										app.selMnu = 1;
										sel_ctrl_init(app, 0, app.selMnu, 2);
										app.shop_buy_num_list[app.menu_csr] = (short)c_page;
										app.shop_all_price = app.shop_price_list[app.menu_csr];
										get_cnt = app.shop_all_price;
										// Each loop adds one step of c_page units for one more
										// price. With step 10, cap 50, 20 held and enough balance,
										// 20+10 and 20+20 pass but 20+30 fails, so the roll offers
										// 10, 20 and 30.
										j_work = app.shop_buy_num_list[app.menu_csr];
										while (true) {
											if (sint_cmp(app, app.kakin_hensu, 0, get_cnt + app.shop_price_list[app.menu_csr]) >= 0
												&& get_have_item_num(app, app.shop_item_list[app.menu_csr], 0, 1) + j_work < kakin_item_para[app.menu_csr, 4]) {
												j_work += c_page;
												get_cnt += app.shop_price_list[app.menu_csr];
											} else {
												break;
											}
										}
										app.have_item_list_max = (short)(j_work / c_page);
										for (j = 0; j < app.have_item_list_max; ++j) {
											app.have_item_list[j] = (short)((j + 1) * c_page);
										}
										app.itemIdxSta = 0;
										app.itemIdx = 0;
									}
								}
							}
						}
						else if (app.shop_mode == 8 && app.selOdr != 0) {
							// With selOdr set in mode 8, hold key 1 goes to the second-to-last row
							// of the page, stepping back by 2 past the list end, and hold key 8
							// goes to the page start.
							if ((app.joyCnt & 1L) != 0L) {
								app.selOdr = 0;
								snd_req_sub(app, dir8, 1);
								app.menu_csr = app.menu_idx_start + menu_ylen - 2;
								while (app.menu_csr >= app.mnuMax) {
									app.menu_csr -= 2;
								}
							} else if ((app.joyCnt & 8L) != 0L) {
								app.selOdr = 0;
								snd_req_sub(app, dir8, 1);
								app.menu_csr = app.menu_idx_start;
							}
						} else {
							oldcsr = app.menu_csr;
							// item_csr_ctrl3 moves the cursor. If it stayed put, mode 8 sets
							// selOdr on the 9 hold keys; other modes jump within the two-column
							// page.
							item_csr_ctrl3(app, 3, app.mnuMax, 2, ref app.menu_csr, ref app.menu_idx_start);
							if (app.shop_mode == 8) {
								if (app.mnuMax > 0 && (app.joyCnt & 9L) != 0L && oldcsr == app.menu_csr) {
									if (oldcsr == app.menu_csr) {
										snd_req_sub(app, dir8, 1);
									}
									app.selOdr = 1;
									app.selGrp = 0;
									app.menu_csr = oldcsr;
								}
							} else if (oldcsr == app.menu_csr && app.mnuMax > 0) {
								if ((app.joyCnt & 1L) != 0L) {
									snd_req_sub(app, dir8, 1);
									// Jumps down two rows and steps back by 2 until inside the
									// list: cursor 1 with 4 items gives 5, then 3.
									app.menu_csr = app.menu_csr + menu_ylen - 2;
									while (app.menu_csr >= app.mnuMax) {
										app.menu_csr -= 2;
									}
								} else if ((app.joyCnt & 8L) != 0L) {
									snd_req_sub(app, dir8, 1);
									// Jumps to the page's first row, keeping the column from
									// menu_csr % 2.
									app.menu_csr = app.menu_idx_start + app.menu_csr % 2;
								}
							}
						}
					} //if (t == 0) ここまで
					j = app.menu_idx_start;
					// menu_flick_ctrl may move menu_idx_start. A pending jump target moves the
					// cursor there and is then cleared to -1; otherwise the cursor shifts by the
					// same amount, so start 0 to 6 moves cursor 2 to 8.
					t = menu_flick_ctrl(app, ref app.menu_idx_start, menu_ylen);
					if (t != 0) {
						if (app.menu_flick_jump_idx >= 0) {
							app.menu_csr = app.menu_idx_start = app.menu_flick_jump_idx;
							if (app.menu_flick_jump_csr >= 0) {
								app.menu_csr = app.menu_flick_jump_csr;
							}
							app.menu_flick_jump_idx = -1;
							app.menu_flick_jump_csr = -1;
						} else {
							app.menu_csr += app.menu_idx_start - j;
						}
						if (app.menu_csr >= app.mnuMax) {
							app.menu_csr = app.mnuMax - 1;
						}
					}
				}
			}
		}
	}
	
	
	/// <summary>
	/// Paging up from the first page wraps to the last. With 14 items and 6 per page, start 0
	/// becomes 12 and cursor 3 becomes 15, clamped to 13; with 12 items start becomes 6 and the
	/// cursor moves by 6.
	/// </summary>
	private void menu_page_up(ref int menu_start, ref int menu_csr, int menu_max, int menu_show_max)
	{
		if((menu_start - menu_show_max) < 0) {
			menu_start = menu_max / menu_show_max * menu_show_max;
			if(menu_start == menu_max) {
				menu_start = menu_max - menu_show_max;
				menu_csr += (menu_max - menu_show_max) / menu_show_max * menu_show_max;
			} else { 
				menu_csr += menu_max / menu_show_max * menu_show_max;
			}
			if(menu_csr >= menu_max) {
				menu_csr = menu_max -1;
			}
		} else {
			menu_start -= menu_show_max;
			menu_csr -= menu_show_max;
		}
	}
	
	/// <summary>
	/// Paging down from the last page wraps to start 0 and keeps the cursor's offset within the
	/// page. If the new cursor passes the end, it goes to the first column of the last row, so 14
	/// items with 2 columns give 12.
	/// </summary>
	private void menu_page_down(ref int menu_start, ref int menu_csr, int menu_max, int menu_show_max, int menu_xlen)
	{
		if((menu_start + menu_show_max) >= menu_max) {
			menu_start = 0;
			menu_csr %= menu_show_max;
		} else {
			menu_start += menu_show_max;
			menu_csr += menu_show_max;
			if(menu_csr >= menu_max) {
				menu_csr = (menu_max - 1) / menu_xlen * menu_xlen;
			}
		}
	}
	
	// 選択中の１行を管理〜描画中
	private int menu_proc(gameSystem.GameLib app, string[] tbl, int dsp_max, int max, int x, int y, int sizex, int sizey, int bcol, int scol, int ncol, int height, int flg)
	{
		int j;
		int csr_check = 0;
		int ret = -1;
		// A bcol of -1 skips the background fill.
		if (bcol != -1) {
			__setColor(app, bcol);
			_fillRect(x, y, sizex, sizey);
		}
		// Input is read only with no dialog, a non-empty list and no scroll in progress.
		if(app.dialogFlg == 0 && (max > 0) && (app.menu_pos_spd_x == 0)) {
			if(((app.joyCnt & 1225L) == 0L) && ((app.joyTrg & 3932160L) != 0L)) {
				// Keys in the 3932160 mask map to slots by subtracting 4 from their index;
				// choosing the current slot confirms it.
				j = app.menu_idx_start + (get_sc_key_idx(app.joyTrg & 3932160L) - 4);
				if (app.menu_csr != j) {
					app.menu_csr = j;
					snd_req_sub(app, KEY_DIR_8, 1);
				} else {
					csr_check++;
				}
			}
			if (((app.joyTrg & _KEY_DIR_SELECT) != 0L) || csr_check != 0) {
				snd_req_sub(app, KEY_DIR_9, 1);
				// Returns the cursor on select; every other path ends at -1.
				return app.menu_csr;
			} else if (((app.joyCnt & 128L) != 0L) || (app.joyTrg & _KEY_DIR_SC_UP) != 0L) {
				snd_req_sub(app, KEY_DIR_8, 1);
				// Up at slot 0 wraps by flicking to 4, and down at slot 4 wraps to 0; other moves
				// start a one-step scroll by setting menu_pos_spd_x to 1 or -1.
				if (app.menu_csr == 0) {
					menu_flick_set(app, 4, app.menu_csr, 1, 1);
				} else {
					app.menu_pos_add_x = 0;
					app.menu_pos_spd_x = 1;
				}
			} else if (((app.joyCnt & 64L) != 0L) || (app.joyTrg & _KEY_DIR_SC_DN) != 0L) {
				snd_req_sub(app, KEY_DIR_8, 1);
				if (app.menu_csr == 4) {
					menu_flick_set(app, 0, app.menu_csr, 1, 1);
				} else {
					app.menu_pos_add_x = 0;
					app.menu_pos_spd_x = -1;
				}
			}
		}
    return ret;
 }}
