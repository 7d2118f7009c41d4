/*
 * Runs the options screen as a pair: menu_option_ctrl reads touch and key input once per frame,
 * and menu_option_draw renders the same state and registers the touch areas that ctrl reads back
 * on the next frame. The two share app.selOpt (the cursor row), app.selOptSta (the first row of
 * the visible page), app.selSubMnu (confirm dialog), app.selItm (sound-test list overlay), the
 * page-slide fields menu_pos_add_x and menu_flick_jump_idx, and app.sys_save, which holds every
 * setting through sys_sav_tbl. Rows 0 and 1 are 0–100 gauges passed to snd_vol_chg_idx. Other rows
 * cycle through values, open the sound-test list, or open a dialog. When the screen was opened
 * from the title, a soft key first sets title_menu_end_flg, and a later frame restores the
 * previous phase and saves.
 */
using UnityEngine;
using UnityEngine.Advertisements;

/**  （管理） オプション系 関数群  */
public partial class gameSystem
{
/**  オプションメニュー 操作  */
	private void menu_option_ctrl(GameLib app)
	{
		// Handles one frame of options input. Touch results are checked first; any nonzero flick
		// or page-tap result skips the button handling for that frame, and the page slide is
		// advanced at the end.
		int 	i, j;
		int		evtFlg = 0;
		
		int		itm, idx, maxCnt, cnt, dat, wrk;
		int		endFlg;
		int		ofsY = 0;
		int		ofsH = 0;
		int		barFlg = 0;
		// One held-bit mask per gauge row, indexed by row number; the loops below read only
		// positions 0 and 1.
		long [] 	pad_type_ver1 = { 
        	_KEY_DIR_ANA_ALL2, 
        	_KEY_DIR_ANA_ALL3, 
        	_KEY_DIR_ANA_ALL4 
        };
		int		appChkFlg = 0;
		sbyte	[] opt_dat_idx;
		
		// menu_option_draw selects its table with the same sys_save test, so row i means the same
		// option in both methods.
		opt_dat_idx = opt_dat_idx_nor;
		if (app.sys_save[KEY_DIR_5] != 0) {
			opt_dat_idx = opt_dat_idx_clr;
		}
		
//	ボタン押下
		if (app.selItm == 0) {
			ctrlButtonEula(app);
		}
		
		// Pages hold four rows. For 10 options, endFlg = 8, the start of the last page, and on
		// that page maxCnt becomes 10 % 4 = 2. For 8 options, 8 == 8, so endFlg drops to 4 and the
		// last page keeps all four rows.
		maxCnt = 4;
		cnt = opt_dat_idx.Length;
		wrk = opt_dat_idx.Length;
		endFlg = wrk / maxCnt * maxCnt;
		if (endFlg == wrk)
		{
			endFlg -= maxCnt;
		}
		else if (app.selOptSta >= endFlg) {
			maxCnt = wrk % maxCnt;
		}

		// The first page holds three rows, matching pl = 3 for sta == 0 in menu_option_draw.
		if (app.selOptSta == 0) {
			maxCnt = 3;
		}
		if(ad_disable_chk()){
			appChkFlg = 1;
		}
		
		// These offsets reproduce the draw layout. Opened from the title, the page tap area sits
		// at y = 178 + 114 = 292. Otherwise it sits at 178 + 180 + 114 − 70 = 402, the same y that
		// menu_option_draw passes to page_window_draw.
		if (app.title_jump == 0) {
			ofsY = 70;		// menu_ret_posy_ofs 相当
			ofsH = 180;
		}
		
		// Input is read only while no menu transition is running and no exit is pending.
		if ((app.menu_act_time == 0) && (app.title_menu_end_flg == 0)) {
			if ((app.selGrp != 0) || (app.title_jump != 0)) {
				// While a vibration timer runs, input is ignored and the else branch only counts
				// sysTim down.
				if(app.vib_time_cnt == 0){
					// i stays below 2 only when the selected gauge row is being held. That case
					// blocks page swiping so a drag on the bar is not read as a flick.
					for (i = 0; i < 2; i ++)
					{
						if ((app.selOpt == i) && ((app.joy & pad_type_ver1[i]) != 0)) {
							break;
						}
					}
					int	ret = 0;
					
					if ((i >= 2) && (app.selSubMnu == 0) && (app.selItm == 0)) {
						// If there is no flick, a tap on the page indicator is tested. Its result
						// is a 1-based page number out of (cnt + 3) / 4 pages; for example, 10
						// options give 3 pages. Tapping the current page only resets the tap
						// state.
						ret = menu_flick_chk(app, app.selOptSta, endFlg);
						if (ret == 0)
						{
							ret = page_window_touch_ctrl(app, 320, 178 + ofsH + 114 - ofsY, KEY_DIR_10, KEY_DIR_26, (cnt	+4-1)/4, app.selOptSta / 4);
							if(ret > 0){
								if (ret - 1 != app.selOptSta / 4) {
									snd_req_sub(app, KEY_DIR_9, 1);
									menu_flick_set(app, ret - 1, app.selOptSta, 4, 0);
								}
								else {
									page_window_touch_init(app);
								}
							}
						}
						else if(ret == 2){
								menu_flick_set(app, 0, app.selOptSta, 4, 1);
						}
						else if(ret == 3){
								menu_flick_set(app, endFlg / 4, app.selOptSta, 4, 1);
						}
					}

					if (ret == 0) {
						// Touch key triggers are read only while none of the 0x4C9 held bits are
						// set. A touch only sets evtFlg, which the select handling below treats
						// like a button press.
						if ((app.joyCnt & 0x4C9) ==0) {
							if (app.selItm != 0) {
								//一覧選択
								if ((app.joyTrg & 0xFFC000) != 0) {
									// Converts the triggered bit into a list position. These bits
									// belong to the touch rows registered as 14 + i in the list
									// overlay of menu_option_draw.
									app.itemIdx = (short)get_sc_key_idx(app.joyTrg & 0xFFC000);
									evtFlg = 1;
								}
							}
							else if (app.selSubMnu == 0) {
								// Tapping a gauge row selects it. barFlg keeps the drag code below
								// from also moving that gauge on the same frame.
								j = app.selOpt;
								for (i = 0; i < 2; i++) {
									if ((app.joyTrg & pad_type_ver1[i]) != 0) {
										if (app.selOpt != i)
										{
											barFlg = 1;
											app.selOpt = i;
											snd_req_sub(app, KEY_DIR_8, 1);
										}
										break;
									}
								}
								if ((i >= 2) && ((app.joyTrg & 0x7F0000) != 0)) {
									// Turns the tapped row key into an option index on the current
									// page. A tap on the row that is already selected acts as
									// select, and a tap on any other row only moves the cursor.
									j = app.selOptSta + get_sc_key_idx(app.joyTrg & 0x7F0000) - 2;
									if (app.selOpt == j) {
											evtFlg = 1;
									} else {
										app.selOpt = j;
										snd_req_sub(app, KEY_DIR_8, 1);
									}
								}
							}
							else if (app.selSubMnu == 1) {
								//確認の選択
								if ((app.joyTrg & 0xC000) != 0) {
									app.selAsk = get_sc_key_idx(app.joyTrg & 0xC000);
									evtFlg = 1;
								}
							}
							else
							{
								if ((app.joyTrg & _KEY_DIR_6) != 0) {
									evtFlg = 1;
								}
							}
						}


						// In the sound-test list, select toggles the highlighted entry. Starting
						// an entry clears every other flag first, so at most one entry is marked
						// as playing, and bk_bgm records the track that menu_option_draw keeps
						// requesting.
						if (app.selItm != 0) {
							if (((app.joyTrg & _KEY_DIR_SELECT) != 0) || (evtFlg != 0)) {
								//値変更
								if (app.shop_buy_num_list[app.itemIdx] == 0) {
									snd_req_sub(app, KEY_DIR_9, 1);
									for (i = 0; i < app.have_item_list_max; i++) {
										app.shop_buy_num_list[i] = 0;
									}
									app.shop_buy_num_list[app.itemIdx] = 1;
									app.bk_bgm = app.have_item_list[app.itemIdx];
									bgm_req(app, app.bk_bgm, 0, 0);
								}
								else if (app.shop_buy_num_list[app.itemIdx] != 0) {
									snd_req_sub(app, KEY_DIR_9, 1);
									app.shop_buy_num_list[app.itemIdx] = 0;
									app.bk_bgm = -1;
									bgm_stop(app);
								}
							}
							else {
								//項目選択
								wrk = app.itemIdx;
								// The cursor wraps at both ends. With 10 entries, moving up from 0
								// gives 9, and moving down from 9 gives 0.
								if ((app.joyCnt & 0x0001) != 0) {
									app.itemIdx --;
									if (app.itemIdx < 0) {
										app.itemIdx = (short)(app.have_item_list_max - 1);
									}
								}
								else if ((app.joyCnt & 0x0008) != 0) {
									app.itemIdx ++;
									if (app.itemIdx >= app.have_item_list_max) {
										app.itemIdx = 0;
									}
								}
								if (wrk != app.itemIdx) {
									snd_req_sub(app, KEY_DIR_8, 1);
								}
							}
						}
						else if (app.selSubMnu == 0) {
							// Toggles selEqu between 0 and 1. This switches the footer text and
							// its touch width in menu_option_draw.
							if ((app.joyTrg & 0x2000000) != 0) {
								snd_req_sub(app, KEY_DIR_9, 1);
								app.selEqu ++;
								app.selEqu &= 1;
							}
							else if ((app.joyCnt & (0x0001|0x0008)) != 0) {
								//項目移動
								opt_csr_ctrl(app, 4, maxCnt);
								
								// issues_2474
								app.genCnt = 0;
							}
							else if ((app.selOpt >= 0) && (app.selOpt <= 1) && ((app.joyCnt & 0xC0) != 0)) {
								// While a direction is held, the step grows by 1 each frame up to
								// KEY_DIR_6. Values clamp to 0..100, and a press at either end
								// wraps. Example: 98 with a step of 3 going up gives 101, clamped
								// to 100; the next frame at 100 wraps to 0.
								dat = opt_dat_idx[app.selOpt];
								app.genCnt ++;
								if (app.genCnt >= KEY_DIR_6) {
									app.genCnt = KEY_DIR_6;
								}
								
								if ((app.joyCnt & 0x80) != 0) {
									if (app.sys_save[sys_sav_tbl[dat]] == 0) {
										app.sys_save[sys_sav_tbl[dat]] = 100;
									} else {
										app.sys_save[sys_sav_tbl[dat]] -= (sbyte) app.genCnt;
										if (app.sys_save[sys_sav_tbl[dat]] < 0) {
											app.sys_save[sys_sav_tbl[dat]] = 0;
										}
									}
								}
								else {
									if (app.sys_save[sys_sav_tbl[dat]] == 100) {
										app.sys_save[sys_sav_tbl[dat]] = 0;
									} else {
										app.sys_save[sys_sav_tbl[dat]] += (sbyte) app.genCnt;
										if (app.sys_save[sys_sav_tbl[dat]] > 100) {
											app.sys_save[sys_sav_tbl[dat]] = 100;
										}
									}
								}
								snd_vol_chg_idx(dat, app.sys_save[sys_sav_tbl[dat]]);
							}
							else if (((app.joyCnt & 0x80) != 0) || (evtFlg == 2) || ((app.joyTrg & _KEY_DIR_SC_UP) != 0)) {
								//項目移動
								if (app.selOptSta > 0) {
									// Not on the first page, so a slide starts from offset 0
									// toward the previous page. On the first page, the code
									// instead jumps to the last page.
									snd_req_sub(app, KEY_DIR_8, 1);
									app.menu_pos_add_x = 0;
									app.menu_pos_spd_x = 1;
								}
								else {
									snd_req_sub(app, KEY_DIR_8, 1);
									menu_flick_set(app, endFlg / 4, app.selOptSta, 4, 1);
								}
							}
							else if (((app.joyCnt & 0x40) != 0) || (evtFlg == 3) || ((app.joyTrg & _KEY_DIR_SC_DN) != 0)) {
								//項目移動
								if (app.selOptSta < endFlg) {
									// The same as above in the other direction: it slides forward
									// until endFlg, then wraps to page 0.
									snd_req_sub(app, KEY_DIR_8, 1);
									app.menu_pos_add_x = 0;
									app.menu_pos_spd_x = -1;
								}
								else {
									snd_req_sub(app, KEY_DIR_8, 1);
									menu_flick_set(app, 0, app.selOptSta, 4, 1);
								}
							}
							else {
							//	ゲージ
								if ((app.selOpt >= 0) && (app.selOpt <= 1)) {
									// Releasing both directions resets the acceleration, so the
									// next press starts again at step 1.
									if ((app.joy & 0xC0) == 0) {
										// issues_2474
										app.genCnt = 0;
									}
								}
								for (i = 0; i < 2; i ++)
								{
									if ((barFlg == 0) && (app.selOpt == i)) {
										if ((app.joy & pad_type_ver1[i]) != 0) {
											// The bar is 200 px wide, and idx scales that position
											// to 0..100 with truncation. j = 100 gives 6553500 /
											// 200 = 32767, then 3276700 / 65535 = 49. j = 200
											// gives exactly 100.
											j = get_analog_item_bar_cur_pos(app, 311, 200, 1, i + 1);
											idx = j * 65535 / 200 * 100 / 65535;
											j = app.sys_save[sys_sav_tbl[opt_dat_idx[i]]];
											app.sys_save[sys_sav_tbl[opt_dat_idx[i]]] = (sbyte) idx;
											// The level is applied only when the stored value
											// changed. opt_sound_chg_flg marks a change, so that
											// after release row 1 plays one preview sound and the
											// flag is cleared.
											if (j != app.sys_save[sys_sav_tbl[opt_dat_idx[i]]]) {
												snd_vol_chg_idx(i, idx);
												app.opt_sound_chg_flg[i] = 1;
											}
											barFlg = 1;
										}
										else if (app.opt_sound_chg_flg[i] != 0){
											if (i == 1) {
												snd_req_sub(app, KEY_DIR_8, 1);
											} else if (i == 2) {
												voice_req_trans("voi",  1);
											}
											app.opt_sound_chg_flg[i] = 0;
										}
									}
								}
								
								// The confirm sound is not played for row 6 while the screen was
								// opened from battle or from the title. That same condition keeps
								// the row's value from changing below.
								if ((app.selOpt < 0) || (app.selOpt > 1)) {
									if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || (evtFlg != 0)) {
										if (app.selOpt != 6 || (app.btl_jump == 0 && app.title_jump == 0)) {
											snd_req_sub(app, KEY_DIR_9, 1);
										}
										if (app.selOpt == 99) {
											menu_setting_init(app);
										}
										else if (app.selOpt == 99) {
											app.selSubMnu = 1;
											app.selAsk = 0;
										}
										else if (app.selOpt == KEY_DIR_5) {
											app.selItm = 1;
											// Fills the list from sound_test_num_tbl and marks the
											// entry that matches bk_bgm2 as already playing.
											app.have_item_list_max = (short)sound_test_num_tbl.Length;
											for (i = 0; i < app.have_item_list_max; i++) {
												app.have_item_list[i] = (short)sound_test_num_tbl[i];
												app.shop_buy_num_list[i] = 0;
												if (app.bk_bgm2 == sound_test_num_tbl[i]) {
													app.shop_buy_num_list[i] = 1;
												}
											}
											app.itemIdxSta = 0;
											app.itemIdx = 0;
										}
										else if (app.selOpt != 6 || (app.btl_jump == 0 && app.title_jump == 0)) {
											//値変更
											itm = opt_dat_idx[app.selOpt];
											if (app.selOpt == 99 && app.sys_save[KEY_DIR_6] != 0) {
												app.sys_save[KEY_DIR_6] = 0;
												app.sys_save[sys_sav_tbl[itm]] = 0;
												app.sys_save[1] = 1;
												shared_data._soundFlg = 1;
											}
											// Advances the value, wrapping at opt_idx_cnt. With a
											// count of 3, the value goes 0→1, 1→2, 2→0. Row 10
											// writes its value at once and calls vib_time_set,
											// with 3 on a step and 99 on a wrap. Row 6 jumps to 2
											// whenever it is not at its last value.
											idx = app.sys_save[sys_sav_tbl[itm]];
											if (idx < opt_idx_cnt[itm] - 1) {
												idx ++;
												if (app.selOpt == 10) {
													app.sys_save[sys_sav_tbl[itm]] = (sbyte) idx;
													vib_time_set(app, 3);
												} else if (app.selOpt == 6) {
													idx = 2;
												}
											} else {
												idx = 0;
												if (app.selOpt == 10) {
													app.sys_save[sys_sav_tbl[itm]] = (sbyte) idx;
													vib_time_set(app, 99);
												}
											}
											if (app.selOpt == 7) {
												ply_next_pos_init(app);
												if (idx == 3) {
													// For value 3, the scaled image size is added to the
													// stored key offset. If the right edge would pass
													// 640 or the bottom would pass 750, the position is
													// moved back inside before it is saved.
													i = get_sys_image_size(2, 0) * KEY_ALL_WORK_IDX / 100;
													j = get_sys_image_size(2, 1) * KEY_ALL_WORK_IDX / 100;
													if (236 + shared_data.key_disp_ofs[0].ofsX + i > 640) {
														key_pos_chg(404 - i, 9999);
													}
													if (650 + shared_data.key_disp_ofs[0].ofsY + j > 750) {
														key_pos_chg(9999, 100 - j);
													}
													key_pos_save(app, shared_data.key_disp_ofs[0].ofsX, shared_data.key_disp_ofs[0].ofsY);
												}
												// Row 7 also mirrors its value into a second slot.
												// Values above 1 are stored minus 2 in KEY_DIR_28,
												// and 0 or 1 goes into sys_save[62].
												if (idx > 1) {
													app.sys_save[KEY_DIR_28] = (sbyte) (idx - 2);
												} else {
													app.sys_save[62] = (sbyte) idx;
												}
											} else if (app.selOpt == 99) {
												//データクリア選択
												app.selSubMnu = 2;
											}
											else if (app.selOpt == 99 && idx >= opt_idx_cnt[itm] - 1) {
												idx = 1;
											}
											// The new value is always written and saved
											// immediately, so each change is saved on the frame it
											// is made.
											app.sys_save[sys_sav_tbl[itm]] = (sbyte) idx;
											//セーブ要求
											data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
										}
									}
								}
							}
						}
						else if (app.selSubMnu == 1) {
							// Any answer closes the dialog. Only answer 0 restores the default
							// values, reapplies both gauge levels through snd_vol_chg_idx and
							// saves.
							if (((app.joyTrg & _KEY_DIR_SELECT) != 0) || (evtFlg != 0)) {
								//初期化
								snd_req_sub(app, KEY_DIR_9, 1);
								app.selSubMnu = 0;
								if (app.selAsk == 0) {
									app.sys_save[2] = KEY_DIR_26;
									app.sys_save[KEY_DIR_12] = 60;
									app.sys_save[KEY_DIR_13] = 0;
									for (i = 0; i < 2; i++) {
										snd_vol_chg_idx(i, app.sys_save[sys_sav_tbl[opt_dat_idx[i]]]);
									}

									if (app.selOpt == 99) {
										app.sys_save[3] = 1;
										app.sys_save[KEY_DIR_4] = 0;
										app.sys_save[KEY_DIR_14] = 0;
										app.sys_save[KEY_DIR_16] = 0;
										app.sys_save[KEY_DIR_31] = 0;
										app.sys_save[KEY_DIR_8] = 1;
										app.sys_save[KEY_DIR_30] = 100;
										app.sys_save[KEY_DIR_MENU] = 1;
										app.sys_save[KEY_DIR_28] = 0;
										app.sys_save[KEY_DIR_15] = 1;
										app.sys_save[KEY_DIR_ANA_ALL2] = 0;
										app.sys_save[KEY_DIR_ANA_ALL4] = 0;
										app.sys_save[KEY_SENSOR_INIT] = 2;
										app.sys_save[KEY_DIR_ALL] = 1;
										app.sys_save[KEY_DIR_MAX] = 1;
										app.sys_save[61] = 1;
										app.sys_save[62] = 0;
										app.sys_save[63] = 0;
										app.sys_save[USER_KEY_BUTTON_MAX] = 1;
										app.sys_save[65] = 1;
										app.sys_save[67] = 0;
										app.sys_save[6] = 1;
										for (i = 0; i < 44; i++) {
											app.sys_save[200 + i] = 0;
										}
										key_pos_chg(0, 0);
									}
									data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
								}
							}
							else if ((app.joyCnt & (0x0001 | 0x0008)) != 0) {
								// Any cursor direction flips selAsk between the two answers.
								snd_req_sub(app, KEY_DIR_8, 1);
								app.selAsk ++;
								app.selAsk &= 1;
							}
						}
						else {
							// Any other dialog state closes on select without changing data.
							if (((app.joyTrg & _KEY_DIR_SELECT) != 0) || (evtFlg != 0)) {
								snd_req_sub(app, KEY_DIR_9, 1);
								app.selSubMnu = 0;
							}
						}
					}
					
					// Advances the page slide and updates selOptSta by reference. A nonzero result
					// means a page change finished: a pending jump target is used and cleared to
					// −1, and the cursor moves to the first row of the new page.
					idx = menu_flick_ctrl(app, ref app.selOptSta, 4);
					if (idx != 0) {
						if (app.menu_flick_jump_idx >= 0) {
							app.selOpt = app.selOptSta = app.menu_flick_jump_idx;
							app.menu_flick_jump_idx = -1;
						}
						else {
							app.selOpt = app.selOptSta;
						}
						
						// issues_2474
						app.genCnt = 0;
					}
				}
				else {
					// curTim cycles through 0..2 while sysTim counts down.
					app.sysTim --;
					app.curTim = app.sysTim % 3;
				}
			}
		}
		
		// Exit handling runs only for a screen opened from the title. The soft key sets
		// title_menu_end_flg, and a later frame with menu_act_time at 0 restores gamPha, music and
		// soft-key state, reapplies settings, saves and runs analytics.
		if ((app.title_jump != 0) && (app.menu_act_time == 0)) {
			if (app.title_menu_end_flg != 0) {
				app.gamPha = app.bk_gamPha;
				bgm_req(app, app.bk_bgm,  0,  0);
				app.sftKeyChg = 3;
				app.sftKeyChg2 = 0;
				if (app.title_jump != 0) {
					app.sftKeyChg2 = 0;
					app.sftKeyChg2 = 7;
				}
				sel_ctrl_sub_init(app, 1, app.selSys, 5, 1, 1);
				vib_time_set(app, 99);
				txt_spd_chg(app);
				// Copies this setting into scr_flg[140] before title_jump is cleared.
				app.scr_flg[140] = app.sys_save[KEY_DIR_11];
				app.title_jump = 0;
				data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
				analytics_setting(app);
				analytics_option_change_chk_exec(app);
				
				// issues_2474
				app.title_menu_end_flg = 0;
				
			} else if ((app.selItm != 0) && ((app.joyTrg & _KEY_DIR_SOFT1) != 0)) {
				// Closing the sound-test list restores bk_bgm from bk_bgm2, and menu_option_draw
				// requests that track again on every frame.
				snd_req_sub(app, KEY_DIR_9, 1);
				app.selItm = 0;
				app.bk_bgm = app.bk_bgm2;
			} else if ((app.selSubMnu == 0) && ((app.joyTrg & _KEY_DIR_SOFT1) != 0)) {
				snd_req_sub(app, KEY_DIR_9, 1);
				app.title_menu_end_flg = 1;
				app.sftKeyChg = 0;
				app.menu_ret_posy_ofs = 70;
			} else if ((app.selSubMnu != 0) && ((app.joyTrg & _KEY_DIR_SOFT1) != 0)) {
				snd_req_sub(app, KEY_DIR_9, 1);
				app.selSubMnu = 0;
			}
		}
	}

/**  オプションの描画  */
	private void menu_option_draw(GameLib app)
	{
		// Draws the options screen from the state menu_option_ctrl leaves. Every touch area it
		// registers with sys_key_req is read by ctrl on the next frame.
		int i, j=0, k, l, m, ax, ay, o, pp, q, px = 0, py = 0, pl, pam, pax, pay, tx, ty;
		int g = 0, h = 178, ofsY = 0;
		string	v;
		int		ppCnt = 1;
		int		sta;
		int		asx = 0, asy = 0;
		int		appChkFlg = 0;
		int	cn  =0;
		sbyte	[] opt_dat_idx;
		opt_dat_idx = opt_dat_idx_nor;
		if (app.sys_save[KEY_DIR_5] != 0) {
			opt_dat_idx = opt_dat_idx_clr;
		}
		
		if(ad_disable_chk()){
			appChkFlg = 1;
		}

		snd_on_off_chk(app);
		
		cn = opt_dat_idx.Length;
		
		sta = app.selOptSta;
		// The return offset is 70 by default, 0 when the screen was not opened from the title, and
		// 200 while the list is open from the title.
		app.menu_ret_posy_ofs = 70;		// 初期オフセット値
		
		if (app.title_jump == 0) {
			app.menu_ret_posy_ofs = 0;
			g = 70;		// menu_ret_posy_ofs 相当
			ofsY = 180;
			// When not opened from the title, h = 358 and g = 70. Each y below uses h − g = 288
			// instead of 178, so the content moves down by 110.
			h += ofsY;
		} else if (app.selItm != 0) {
			app.menu_ret_posy_ofs = 200;
		}
		
		menu_title_draw(app, 88, 128 + ofsY - g);
		window_draw(app, KEY_DIR_SC_UP, h - g, 616, 518, 1, 0, 100);

		draw_ptn_sub2f(app, 310, KEY_DIR_2				, h - g + 92			, 606.0f / (float)get_ptn_width(app, 310), 1.0f, 0, 100, 100, 0, 0, 0, 0, 0, 0);

		// During a direct jump, the page indicator already shows the target page. Otherwise it
		// shows the current page moved by the slide offset.
		if(app.menu_flick_jump_idx >= 0){
			page_window_draw(app, 320, h + 114 - g, KEY_DIR_10, KEY_DIR_26, (cn	+4-1)/4, app.menu_flick_jump_idx / 4, 0, 640);
		}
		else {
			page_window_draw(app, 320, h + 114 - g, KEY_DIR_10, KEY_DIR_26, (cn	+4-1)/4, app.selOptSta / 4, app.menu_pos_add_x, 640);
		}
		
		setFont(0, KEY_DIR_6);
		__setColor(app, 0xffffff);
		setShadowColor(app, 0x000000);
		// The three description lines are drawn only while no page is sliding. They come from
		// entries opt_dat_idx[selOpt] * 3 + 0..2.
		if(app.menu_pos_add_x == 0){
			if (app.selOpt == 6 && app.title_jump != 0) {
				if (japan) {
					drawString_sub(app, "タイトルでは変更できません。", 320, h + KEY_DIR_4 - g, 9);
				} else {
					drawString_sub(app, "Cannot change from title screen.", 320, h + KEY_DIR_4 - g, 9);
				}
			} else {
				for (i = 0; i < 3; i++) {
					if (japan) {
						drawString_sub(app, opt_setumei_tbl[opt_dat_idx[app.selOpt] * 3 + i], 320, h + KEY_DIR_4 + i * KEY_DIR_12 - g, 9);
					} else {
						drawString_sub(app, e_opt_setumei_tbl[opt_dat_idx[app.selOpt] * 3 + i], 320, h + KEY_DIR_4 + i * KEY_DIR_12 - g, 9);
					}
				}
			}
		}
		// Requests bk_bgm on every frame while it is 0 or more. menu_option_ctrl stops the music
		// by setting it to −1.
		if (app.bk_bgm >= 0) {
			bgm_req(app, app.bk_bgm, 0, 0);
		}
		drag_area_set(0, -screen_ofx, -screen_ofy, screen_width, screen_height, 0, 0, 0, 0, 0, 0, 0, 0);

		// During a slide, drawing is flushed, the 2D request is shifted and clipping is turned
		// off, so two pages can be drawn side by side.
		if(app.menu_pos_add_x != 0){
			req_flush(1);
			g2d_req_init(layer_zoom[cam_layer], px + screen_ofx, py - screen_ofy, 640, 960, 320, 480);
			clip_enable_flg = false;
			px -= screen_ofx;
			py -= screen_ofy;
			ppCnt = 2;
		}
		
		// Pass 0 draws the current page at the slide offset. Pass 1 draws the neighbouring page
		// 640 px away, to the left when the offset is positive. Example: selOptSta 4 and offset
		// 120 draw page 0 at x = 120 − 640 = −520. During a direct jump, pass 1 draws the jump
		// target instead.
		for(pp = 0; pp < ppCnt; pp ++){
			pax = px + app.menu_pos_add_x;
			if(pp != 0 && app.menu_pos_add_x > 0){
				pam = -1;
			}
			else {
				pam = 1;
			}
			if(app.menu_flick_jump_idx >= 0 && pp > 0){
				sta = app.menu_flick_jump_idx;
			}
			else {
				sta += 4 * pp * pam;
			}
			pax += 640 * (pp * pam);
			pay = py + ofsY;
		
			// Uses the same row count as ctrl: three rows on the first page and the remainder on a
			// short last page. For 10 options, sta = 8 gives pl = 2.
			pl = 4;
			
			if(sta == 0){
				pl = 3;
			}
			q = opt_dat_idx.Length;
			m = q / 4 * 4;
			if (m == q) {
				m -= 4;
			}
			else if(sta >= m){
				pl = q % 4;
			}
			
			for (k = 0; k < pl; k ++)
			{
				i = k + sta;
				o = opt_dat_idx[i];
				cn = 3;
				if(app.selOpt == i){
					if ((app.selGrp != 0) || (app.title_jump != 0)) {
						cn = 0;
					}
				}
				j = 0;
				
				// The rows of the first page are moved down by KEY_DIR_31.
				if (i <= 2) {
					j = KEY_DIR_31;
				}
				ax = 2;
				ay = KEY_DIR_2;
				// Touch rows are registered only while no page slides and no dialog or list is
				// open. A selected gauge row registers just the 240 px bar area, so a tap
				// elsewhere on it does not count as a row tap.
				if (app.menu_pos_add_x == 0) {
					if ((app.selSubMnu == 0) && (app.selItm == 0)) {
						if (i == 0) {
							if (app.selOpt == i) {
								sys_key_req(KEY_DIR_ANA_ALL2, pax + 86 + 225 - KEY_DIR_6, pay + 324 + j - g,  240, 72, 1, 2);
							} else {
								sys_key_req(KEY_DIR_ANA_ALL2, pax + 0,			  pay + 324 + j - g,  640, 72, 1, 2);
							}
						} else if (i == 1) {
							if (app.selOpt == i) {
								sys_key_req(KEY_DIR_ANA_ALL3, pax + 86 + 225 - KEY_DIR_6, pay + 324 + 90 + j - g,  240, 72, 1, 2);
							} else {
								sys_key_req(KEY_DIR_ANA_ALL3, pax + 0,			  pay + 324 + 90 + j - g,  640, 72, 1, 2);
							}
						} else {
							asx = 0;
							asy = 640;
							if (app.selOpt == i) {
								asx = 328;
								asy = 200;
								sys_key_req(KEY_DIR_2 + k, pax + asx, pay + 334 + k * 90 + j - g,  asy, KEY_DIR_ANA_ALL3, 1, 2);
							} else {
								sys_key_req(KEY_DIR_2 + k, pax + asx, pay + 324 + k * 90 + j - g,  asy, 72, 1, 2);
							}
						}
					}
					
					// The selected row gets the 0x4000 frame flag and a color from
					// icade_col_par_get on the main list. Under an open dialog or list, it uses
					// frame style 0 instead.
					if (app.selOpt == i) {
						ay |= 0x4000;
						ax = 3;
						cn = 100;
						if((app.selSubMnu == 0) && (app.selItm == 0)){
							cn = icade_col_par_get();
						}
						else {
							ax = 0;
						}
						if(i >= 0 && i <= 1){
							window_draw(app, pax + 86, pay + 324 + k * 90 + j - g, 460, 72, 1, 2, 100);
						}
						else {
							window_draw(app, pax + 86, pay + 324 + k * 90 + j - g, 460, 72, 1, 2, 100);
						}
					}
				}
				__setColor(app, 0xffffff);
				setShadowColor(app, 0x000000);
				cn = 100;
				
				
				// Row 6 is greyed out under the same battle-or-title condition that makes ctrl
				// ignore it.
				if(i == 6 && (app.btl_jump != 0 || app.title_jump != 0)){
					__setColor(app, 0x949494);
					cn = KEY_DIR_ANA_ALL;
				}
				if(i >= 0 && i <= 1){
					
					if (japan) {
						drawString_sub(app, opt_idx_str[o], pax + 105					, pay + (350 + 90 * k) + j - g,				8);
					} else {
						drawString_sub(app, e_opt_idx_str[o], pax + 105					, pay + (350 + 90 * k) + j - g,				8);
					}
				}
				else {
					window_draw(app, pax + 328, pay + 334 + k * 90 + j - g, 200, KEY_DIR_ANA_ALL3, ay, ax, cn);
					if (japan) {
						drawString_sub(app, opt_idx_str[o], pax + 105					, pay + (350 + 90 * k) + j - g,				8);
					} else {
						drawString_sub(app, e_opt_idx_str[o], pax + 105					, pay + (350 + 90 * k) + j - g,				8);
					}
				}
				cn = 9;
				setShadowColor(app, 0x000000);
			
				if (app.selOpt == i) {
					if ((app.selGrp != 0) || (app.title_jump != 0)) {
						__setColor(app, 0xffff00);
					}
				} else {
					__setColor(app, 0xffffff);
				}
				if(i == 6 && (app.btl_jump != 0 || app.title_jump != 0)){
					__setColor(app, 0x949494);
				}
				if(i < 0 || i > 1){
					tx = 428;
					ty = 350 + 90*k + j - g;
					l = 0;
					// sys_sav_tbl entries below 0 have no stored value, so the text for value 0 is
					// shown.
					if (sys_sav_tbl[o] >= 0) {
						l = app.sys_save[sys_sav_tbl[o]];
					}
					
				 	if(i == 6 && (app.btl_jump != 0 || app.title_jump != 0)){
						drawString_sub(app, "－－－", pax + tx, pay + ty,		cn );
						continue;
					}
					
					if (japan) {
						drawString_sub(app, opt_dat_str[o][l], pax + tx, pay + ty,		cn );
					} else {
				 		// Uses the value that setFont returns to draw the English value text two
				 		// sizes smaller, then restores that size.
				 		int bfnt = setFont(0, 999);
				 		setFont(0, bfnt - 2);
						drawString_sub(app, e_opt_dat_str[o][l], pax + tx, pay + ty,		cn );
				 		setFont(0, bfnt);
					}
				}
				
				// The gauges show the stored 0..100 values at the same 200 px width that ctrl's
				// drag code reads.
				if (i == 0) {
					vol_gage_draw(app, app.sys_save[2],  100,  pax + 86+225, pay + 354+j - g,  200);
				}
				if (i == 1) {
					vol_gage_draw(app, app.sys_save[KEY_DIR_12],  100,  pax + 86 + 225, pay + 354 + 90 + j - g,  200);
				}
			}
		}
		
		// Ends the slide pass and restores the normal 2D request and clipping.
		if(app.menu_pos_add_x != 0){
			req_flush(1);
			g2d_req_init(layer_zoom[cam_layer]);
			clip_enable_flg = true;
		}
		// The page arrows move by sysTim / 4 % 4, which is 0..3 px. Their touch areas,
		// KEY_DIR_SC_UP and KEY_DIR_SC_DN, drive ctrl's page movement.
		draw_ptn_sub2(app, 244, KEY_DIR_20 - app.sysTim / 4 % 4,	h + 272 - g,	100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
		sys_key_req(KEY_DIR_SC_UP, 0, h + 272 + 2 - g,  84, 60, 1, 2);
		draw_ptn_sub2(app, 245, 620-56 + app.sysTim / 4 % 4,h + 272 - g,	100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
		sys_key_req(KEY_DIR_SC_DN, 620-61, h + 272 + 2 - g,  82, 60, 1, 2);
		
		__setColor(app, 0xffffff);
		setShadowColor(app, 0x000000);
		v = "";
		// When shared_data.crack_flg is nonzero, the version text gets a one-letter suffix.
		if (shared_data.crack_flg != 0) {
			v += "a";
		}
		// selEqu selects the footer text. The KEY_DIR_11 touch area is 150 px wide for the version
		// text and 306 px wide for the other text.
		if (app.selEqu == 0) {
			drawString_sub(app, ver_str + v, 320, h + 490 - g, 9);
			sys_key_req(KEY_DIR_11, 320-75, h + 490 + 5-10-6 - g,  150, KEY_DIR_8, 1, 2);
		}
		else {
			drawString_sub(app, "2017/11/21 21:40", 320, h + 490 - g, 9);
			sys_key_req(KEY_DIR_11, 320-153, h + 490 + 5-10-6 - g,  306, KEY_DIR_8, 1, 2);
		}
		setFont(0, KEY_DIR_10);
		
		// Dims the screen and shows the confirm dialog only when selSubMnu is 1. Row 2 uses
		// question 8, and every other row uses question 9.
		if ((app.selSubMnu != 0) && (app.selSubMnu == 1)) {
			//確認ダイアグラム
			fillRectRGB(0, 0, 640, 960, 0x7f000000, 0, 1);
			if (app.selOpt == 2) {
				if (japan) {
					sel_window_draw(app, 0, SYS_KEY_BUTTON_ON,	menu_sel_str_tbl[8], menu_sel_ans_str_tbl[8],		2, app.selAsk, 14, 0, 0);
				} else {
					sel_window_draw(app, 0, SYS_KEY_BUTTON_ON,	e_menu_sel_str_tbl[8], e_menu_sel_ans_str_tbl[8],		2, app.selAsk, 14, 0, 0);
				}
			} else {
				if (japan) {
					sel_window_draw(app, 0, SYS_KEY_BUTTON_ON,	menu_sel_str_tbl[9], menu_sel_ans_str_tbl[9],		2, app.selAsk, 14, 0, 0);
				} else {
					sel_window_draw(app, 0, SYS_KEY_BUTTON_ON,	e_menu_sel_str_tbl[9], e_menu_sel_ans_str_tbl[9],		2, app.selAsk, 14, 0, 0);
				}
			}
		}
		drawButtonEula(app);
		// The list overlay is drawn last, after the EULA button, so it covers everything else.
		// Rows are 72 px apart from y = 70, and each row registers touch key 14 + i. The highlight
		// appears only when sys_save[KEY_DIR_17] is nonzero.
		if (app.selItm != 0) {
			//アイテム選択
			fillRectRGB(0, 0, 640, 960, 0x7f000000, 0, 1);
			window_draw(app, 0, KEY_DIR_6, 640, 800, 1, 0, 100);
			__setColor(app, 0xffffff);
			setShadowColor(app, 0x000000);
			__setColor(app, 0xffffff);
			for (i = 0; i < app.have_item_list_max; i++) {
				ay = KEY_DIR_2;
				cn = 2;
				__setColor(app, 0xffffff);
				if (i == app.itemIdx && app.sys_save[KEY_DIR_17] != 0) {
					ay = ay | 0x4000;
					__setColor(app, 0xffff00);
					cn = 3;
				}
				window_draw(app, 80, 70 + i * 72, 480, KEY_DIR_ANA_ALL3, ay, cn, 100);
				if (japan) {
					if (app.shop_buy_num_list[i] == 0) {
						drawString_sub(app, "再生", KEY_ALL_WORK_IDX, 70 + 14 + i * 72, 8);
					} else {
						__setColor(app, 0xffff00);
						drawString_sub(app, "停止", KEY_ALL_WORK_IDX, 70 + 14 + i * 72, 8);
					}
				} else {
					if (app.shop_buy_num_list[i] == 0) {
						drawString_sub(app, "Play", KEY_ALL_WORK_IDX, 70 + 14 + i * 72, 8);
					} else {
						__setColor(app, 0xffff00);
						drawString_sub(app, "Stop", KEY_ALL_WORK_IDX, 70 + 14 + i * 72, 8);
					}
				}
				if (japan) {
					drawString_sub(app, sound_test_str_tbl[i],  360, 70 + 14 + i * 72, 9);
				} else {
					drawString_sub(app, e_sound_test_str_tbl[i],  360, 70 + 14 + i * 72, 9);
				}
				sys_key_req(14 + i  , 80, 70 + i * 72, 480, KEY_DIR_ANA_ALL3, 1, 2);
			}
		}
	}
}
