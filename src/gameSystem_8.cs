public partial class gameSystem
{
	/// <summary>
	/// Draws one save slot page centred on x. idx is the slot whose data is shown. The header with
	/// the slot action is drawn only when the page is not scrolling (menu_pos_add_x and
	/// menu_pos_spd_x both zero); the party boxes also need idx to equal sel. Slot fields read
	/// here: [0] nonzero marks a used slot, [1] map name, [2] and [3] time, [4] quest, [6] and [7]
	/// gold, [8] to [11] party, [USER_KEY_BUTTON_MAX] difficulty.
	/// </summary>
	private void save_item_draw(GameLib app, int idx, int x, int y, int sel) {
		int edge_rgb;
		int[] cursor_x = new int[5];
		if (app.menu_pos_add_x == 0 && app.menu_pos_spd_x == 0) {
			int font_rgb = KEY_DIR_ANA_ALL;
			__setColor(app, 9737364);
			setShadowColor(app, 0);
			edge_rgb = 8;
			// The action window gets the brighter edge when saving (selSys 0) or when the chosen
			// slot holds data; loading an empty slot keeps edge 8 and font value KEY_DIR_ANA_ALL.
			if ((app.selSys == 0 || app.sav_tmp_dat[sel][0] != 0)) {
				edge_rgb = KEY_DIR_2;
				__setColor(app, 16777215);
				font_rgb = 100;
				// When sys_save[KEY_DIR_17] is set the text colour changes, and bit 16384 is added
				// to the edge only in the two menu phases tested.
				if ((app.sys_save[KEY_DIR_17] != 0)) {
					if (((app.sys_menu_pha == KEY_DIR_11) || (app.sys_menu_pha == KEY_DIR_7))) {
						edge_rgb |= 16384;
					}
					__setColor(app, 16776960);
				}
			}
			// Only in these phase combinations, with genCnt at zero, is the window drawn in mode 3
			// and given a key area through sys_key_req; otherwise it is drawn in mode 2 with no
			// key area.
			if (((((((app.gamPha == KEY_DIR_7) || (app.gamPha == KEY_DIR_SC_DN)) || (app.gamPha == KEY_DIR_20)) && (app.sys_menu_pha == KEY_DIR_7)) || ((((app.gamPha == KEY_DIR_11) || (app.gamPha == KEY_DIR_SC_DN)) && (app.sys_menu_pha == KEY_DIR_11)) || (app.gamPha == KEY_DIR_2))) && (app.genCnt == 0))) {
				window_draw(app, (((x - 320) + KEY_DIR_SC_UP) + 122), (y + 382), 370, KEY_DIR_ANA_ALL3, edge_rgb, 3, font_rgb);
				sys_key_req(KEY_DIR_4, (((x - 320) + KEY_DIR_SC_UP) + 122), (y + 382), 370, KEY_DIR_ANA_ALL3, 1, 2);
			} else {
				window_draw(app, (((x - 320) + KEY_DIR_SC_UP) + 122), (y + 382), 370, KEY_DIR_ANA_ALL3, edge_rgb, 2, font_rgb);
			}
			// Label choice: selSys 1 shows the load caption, the shop case shows the auto-save
			// prompt, and every other case shows the save caption.
			if ((app.selSys == 1)) {
				if (japan) {
					drawString_sub(app, "ロードをする", x, ((y + 382) + KEY_DIR_SC_UP), 9);
				} else {
					drawString_sub(app, "Load", x, ((y + 382) + KEY_DIR_SC_DN), 9);
				}
			} else if (isKakinShop(app)) {
				if (japan) {
					drawString_sub(app, menu_sel_ans_str_tbl[72][0], x, ((y + 382) + KEY_DIR_SC_UP), 9);
				} else {
					drawString_sub(app, e_menu_sel_ans_str_tbl[72][0], x, ((y + 382) + KEY_DIR_SC_UP), 9);
				}
				if (japan) {
					drawString_sub(app, menu_sel_ans_str_tbl[72][0], x, ((y + 382) + KEY_DIR_SC_UP), 9);
				} else {
					drawString_sub(app, e_menu_sel_ans_str_tbl[72][0], x, ((y + 382) + KEY_DIR_SC_UP), 9);
				}
				// The size returned by this first setFont call is kept so the two-line note can be
				// drawn two steps smaller and the font put back afterwards.
				int beforesize = setFont(0, 999);
				setFont(0, (beforesize - 2));
				if (japan) {
					drawString_sub(app, "アイテムとの交換やふくびき実行時、    ", x, (((y + 382) + KEY_DIR_ANA_ALL) + 2), 9);
					drawString_sub(app, "自動セーブするデータを選んでください。", x, (((y + 382) + KEY_DIR_ANA_ALL) + KEY_DIR_9), 9);
				} else {
					drawString_sub(app, "When making a purchase or playing the lottery,    ", x, (((y + 382) + KEY_DIR_ANA_ALL) + 2), 9);
					drawString_sub(app, "please select the data to be automatically saved. ", x, (((y + 382) + KEY_DIR_ANA_ALL) + KEY_DIR_9), 9);
				}
				setFont(0, beforesize);
			} else {
				if (japan) {
					drawString_sub(app, "セーブをする", x, ((y + 382) + KEY_DIR_SC_UP), 9);
				} else {
					drawString_sub(app, "Save", x, ((y + 382) + KEY_DIR_SC_DN), 9);
				}
			}
		}
		__setColor(app, 16777215);
		setShadowColor(app, 0);
		int dx = 8;
		// The four party boxes are 160 wide; with cursor_x left at zero, box j starts at j * 160,
		// so the row covers x 0 to 640.
		if ((((app.menu_pos_add_x == 0) && (app.menu_pos_spd_x == 0)) && (idx == sel))) {
			if ((app.sav_tmp_dat[sel][0] != 0)) {
				// num counts the filled party entries in [8] to [11]; an entry below zero is an
				// empty place and gets an empty box.
				int num = 0;
				for (int j = 0; j < 4; j++) {
					if ((app.sav_tmp_dat[idx][8 + j] >= 0)) {
						num++;
					}
				}
				for (int j = 0; j < 4; j++) {
					int cur_x = (cursor_x[num - 1] + (j * 160));
					int cur_y = KEY_DIR_26;
					int igu_pnt = app.sav_tmp_dat[idx][8 + j];
					if (igu_pnt >= 0) {
						window_draw(app, cur_x, cur_y, 160, 174, KEY_DIR_2, 0, 100);
						// save_item_chr_idx is set to the box index right before each
						// ply_stat_one_draw call.
						app.save_item_chr_idx = (short) j;
						ply_stat_one_draw(app, cur_x, cur_y, igu_pnt, 10, 0);
					} else {
						window_draw(app, cur_x, cur_y, 160, 174, KEY_DIR_2, 0, 100);
					}
				}
			} else {
				// A slot with no data still gets four empty boxes.
				for (int j = 0; j < 4; j++) {
					int cur_x = (cursor_x[0] + (j * 160));
					int cur_y = KEY_DIR_26;
					window_draw(app, cur_x, cur_y, 160, 174, KEY_DIR_2, 0, 100);
				}
			}
		}
		__setColor(app, 16756736);
		setShadowColor(app, 0);
		if (japan) {
			drawString_sub(app, app.menu_one_page_data[idx], x, (y + 72), 9);
			drawString_sub(app, "進行ストーリー", x, (y + 172), 9);
			drawString_sub(app, "プレイ時間", (((x - 320) + KEY_DIR_SC_UP) + 176), (y + 262), 8);
		} else {
			drawString_sub(app, app.menu_one_page_data[idx], x, (y + 72), 9);
			drawString_sub(app, "Current:", x, (y + 172), 9);
			drawString_sub(app, "Playtime:", (((x - 320) + KEY_DIR_SC_UP) + 176), (y + 262), 8);
		}
		setShadowColor(app, 0);
		// A used slot shows gold, map, quest, time, mark and difficulty; an empty slot gets a
		// dashed line and time_draw with -1 in all three values.
		if ((app.sav_tmp_dat[idx][0] != 0)) {
			if (japan) {
				drawString_sub(app, "所持金：", (((x - 320) + KEY_DIR_SC_UP) + 176), (y + 322), dx);
			} else {
				drawString_sub(app, "Gold:", (((x - 320) + KEY_DIR_SC_UP) + 176), (y + 322), dx);
			}
			__setColor(app, 16777215);
			if (japan) {
				drawString_sub(app, quest_map_str[app.sav_tmp_dat[idx][1]], x, (y + 112), dx | 1);
			} else {
				drawString_sub(app, e_quest_map_str[app.sav_tmp_dat[idx][1]], x, (y + 112), dx | 1);
			}
			if (japan) {
				// Gold is split over two entries: [7] is masked to 16 bits and shifted left by
				// KEY_DIR_2 above the 16 bits of [6]. The English branch only moves the number
				// right by KEY_DIR_2 pixels.
				draw_kazu_ptn(app, (((app.sav_tmp_dat[idx][7] & 65535) << KEY_DIR_2) | (app.sav_tmp_dat[idx][6] & 65535)), 1, (((x - 320) + KEY_DIR_SC_UP) + 412), (y + 324), 0, KEY_DIR_SC_UP, 0, 16777215);
			} else {
				draw_kazu_ptn(app, (((app.sav_tmp_dat[idx][7] & 65535) << KEY_DIR_2) | (app.sav_tmp_dat[idx][6] & 65535)), 1, ((((x + KEY_DIR_2) - 320) + KEY_DIR_SC_UP) + 412), (y + 324), 0, KEY_DIR_SC_UP, 0, 16777215);
			}
			__setColor(app, 16777215);
			// A negative quest index in [4] means no quest name is drawn.
			if ((app.sav_tmp_dat[idx][4] >= 0)) {
				if (japan) {
					drawString_sub(app, get_pname_chg(app, quest_name_tbl[app.sav_tmp_dat[idx][4]]), x, (y + 202), 9);
				} else {
					drawString_sub(app, get_pname_chg(app, e_quest_name_tbl[app.sav_tmp_dat[idx][4]]), x, (y + 202), 9);
				}
			}
			if (japan) {
				// [3] packs two 8-bit values passed after [2]: e.g. 0x0A1E passes 10 from the high
				// byte and 30 from the low byte.
				time_draw(app, (((x - 320) + KEY_DIR_SC_UP) + 428), (y + 264), 1, app.sav_tmp_dat[idx][2], ((app.sav_tmp_dat[idx][3] & 65280) >> 8), (app.sav_tmp_dat[idx][3] & 255));
			} else {
				time_draw(app, (((x - 320) + KEY_DIR_SC_UP) + 428), (y + 264), 1, app.sav_tmp_dat[idx][2], ((app.sav_tmp_dat[idx][3] & 65280) >> 8), (app.sav_tmp_dat[idx][3] & 255));
			}
			__setColor(app, 16756736);
			// Bits 1 and 2 of [0] pick the mark: (value & 6) >> 1 of 1 or 3 gives ◆, 2 gives ■, 0
			// gives none. E.g. [0] = 5 gives 2, so ■.
			if ((((app.sav_tmp_dat[idx][0] & 6) >> 1) == 1 || ((app.sav_tmp_dat[idx][0] & 6) >> 1) == 3)) {
				if ((idx < 3)) {
					drawString_sub(app, "◆", x - 100, y + USER_KEY_BUTTON_MAX, dx);
				} else {
					drawString_sub(app, "◆", x - 100, y + USER_KEY_BUTTON_MAX, dx);
				}
			} else if ((((app.sav_tmp_dat[idx][0] & 6) >> 1) == 2)) {
				if ((idx < 3)) {
					drawString_sub(app, "■", x - 100, y + USER_KEY_BUTTON_MAX, dx);
				} else {
					drawString_sub(app, "■", x - 100, y + USER_KEY_BUTTON_MAX, dx);
				}
			}
			// The difficulty text comes from row opt_dat_idx_nor[6] of the option string table,
			// indexed by the slot's stored difficulty.
			int opt_idx = opt_dat_idx_nor[6];
			setFont(0, KEY_DIR_10);
			if (japan) {
				drawString_sub(app, "難易度：", (((x - 320) + KEY_DIR_SC_UP) + 176), (y + 292), dx);
			} else {
				drawString_sub(app, "Difficulty:", (((x - 320) + KEY_DIR_SC_UP) + 176), (y + 292), dx);
			}
			__setColor(app, 16777215);
			if (japan) {
				drawString_sub(app, opt_dat_str[opt_idx][app.sav_tmp_dat[idx][USER_KEY_BUTTON_MAX]], ((x - 320) + 320), (y + 292), dx);
			} else {
				// The English text is drawn one font step smaller between dashes, then the font is
				// set back.
				setFont(0, KEY_DIR_8);
				drawString_sub(app, (("- " + e_opt_dat_str[opt_idx][app.sav_tmp_dat[idx][USER_KEY_BUTTON_MAX]]) + " -"), ((x - 320) + 380), (y + 292), dx);
				setFont(0, KEY_DIR_10);
			}
		} else {
			__setColor(app, 16777215);
			drawString_sub(app, "－－－－－－－－－－", x, y + 112, 9);
			time_draw(app, (((x - 320) + KEY_DIR_SC_UP) + 428), (y + 264), 1, -1, -1, -1);
		}
	}
	/// <summary>
	/// Draws the save/load list screen: frames, page indicator, title, the current/total counter,
	/// one or two slot pages and the two arrow buttons. While the page is dragged (menu_pos_add_x
	/// nonzero) the current slot and a neighbour are both drawn, offset by the drag distance.
	/// </summary>
	private void save_all_item_draw(GameLib app) {
		int font_size;
		int scr1_x;
		int i1 = 1;
		int scr2_x = 0;
		int dialog_y = 0;
		int pages = 1;
		int bk_csr = app.menu_csr;
		window_draw(app, 88, 238, 464, 58, 1, 0, 100);
		window_draw(app, KEY_DIR_SC_UP, 288, 616, 518, 1, 0, 100);
		int tmp_s1 = app.selEqu;
		// The page indicator shows at most ONE_PAGE_SAVE marks even if selEqu holds more slots.
		if (tmp_s1 >= ONE_PAGE_SAVE) {
			tmp_s1 = ONE_PAGE_SAVE;
		}
		// During a flick jump the indicator marks the target slot with no drag offset; otherwise
		// it follows menu_csr and the current drag offset.
		if (app.menu_flick_jump_idx >= 0) {
			page_window_draw(app, 320, (288 + 14), KEY_DIR_10, KEY_DIR_26, tmp_s1, app.menu_flick_jump_idx, 0, 640);
		} else {
			page_window_draw(app, 320, (288 + 14), KEY_DIR_10, KEY_DIR_26, tmp_s1, app.menu_csr, app.menu_pos_add_x, 640);
		}
		setFont(0, KEY_DIR_18);
		__setColor(app, 16777215);
		drawString_sub(app, app.menu_title, 320, 250, 9);
		setFont(0, KEY_DIR_10);
		font_size = 0;
		// The counter shows menu_csr + 1 over selEqu; when the first number has three digits (100
		// or more) the total is shifted right by KEY_DIR_SC_UP to make room.
		int i3 = bk_csr + 1;
		if (i3 >= 100) {
			font_size = KEY_DIR_SC_UP;
		}
		draw_kazu_ptn(app, i3, 1, 310, (288 + 486), 0, KEY_DIR_SC_UP, 0, 16777215);
		draw_ptn(app, 352, 322, (288 + 486));
		draw_kazu_ptn(app, app.selEqu, 1, (346 + font_size), (288 + 486), 0, KEY_DIR_SC_UP, 0, 16777215);
		drag_area_set(0, -screen_ofx, -screen_ofy, screen_width, screen_height, 0, 0, 0, 0, 0, 0, 0, 0);
		// For a drag the draw setup is switched and clipping turned off so the neighbour page can
		// be drawn partly off screen; pending requests are flushed before this switch and again
		// before it is put back below, and the screen offsets are taken out of the start
		// positions.
		if (app.menu_pos_add_x != 0) {
			req_flush(1);
			g2d_req_init(layer_zoom[cam_layer], scr2_x + screen_ofx, dialog_y - screen_ofy, 640, 960, 320, 480);
			clip_enable_flg = false;
			scr2_x -= screen_ofx;
			dialog_y -= screen_ofy;
			pages = 2;
		}
		// Pass 0 draws menu_csr at the drag offset. Pass 1 draws the neighbour: the previous slot
		// 640 to the left when the offset is above zero, else the next slot 640 to the right, or
		// the flick target when there is one. E.g. menu_csr 4, offset 100, zero screen offsets:
		// slot 4 at x 420, slot 3 at x -220.
		for (int i = 0; i < pages; i++) {
			int scr1_dx = ((scr2_x + 320) + app.menu_pos_add_x);
			if ((i != 0 && app.menu_pos_add_x > 0)) {
				i1 = -1;
			}
			if ((app.menu_flick_jump_idx >= 0 && i > 0)) {
				bk_csr = app.menu_flick_jump_idx;
			} else {
				bk_csr += (i * i1);
			}
			scr1_x = (scr1_dx + (640 * (i * i1)));
			scr1_dx = scr1_x;
			int dialog_y_1 = (dialog_y + 288);
			// bk_csr is passed as both idx and sel, so every page drawn here counts as selected
			// for the party boxes.
			save_item_draw(app, bk_csr, scr1_dx, dialog_y_1, bk_csr);
		}
		if (app.menu_pos_add_x != 0) {
			req_flush(1);
			g2d_req_init(layer_zoom[cam_layer]);
			clip_enable_flg = true;
		}
		// The arrows bob by (sysTim / 4) % 4, 0 to 3 pixels, changing every four ticks; the left
		// one moves left while the right one moves right. Each gets its own key area.
		draw_ptn_sub2(app, 244, KEY_DIR_20 - ((app.sysTim / 4) % 4), (288 + 230), 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
		sys_key_req(KEY_DIR_SC_UP, 0, (288 + 230) + 2, 84, 60, 1, 2);
		draw_ptn_sub2(app, 245, 564 + ((app.sysTim / 4) % 4), (288 + 230), 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
		sys_key_req(KEY_DIR_SC_DN, 559, (288 + 230) + 2, 82, 60, 1, 2);
	}
	/// <summary>
	/// Builds the post-clear state: the stored flags and variables are copied over the working
	/// arrays first, so every write after the copies overrides the stored value.
	/// </summary>
	private void clear_save_make(GameLib app) {
		for (int i = 0; i < 7000; i++) {
			app.scr_flg[i] = app.mem_flg[i];
		}
		for (int i = 0; i < 16500; i++) {
			app.scr_hensu[i] = app.mem_hensu[i];
		}
		app.scr_flg[KEY_DIR_MAX] = 0;
		mon_zukan_set(app, 226, 1);
		mon_zukan_set(app, 228, 1);
		monster_zukan_info_set(app, 226, 2);
		monster_zukan_info_set(app, 228, 2);
		// Party places are scr_hensu[269] to [274]; a negative entry is an empty place and is
		// skipped. For a filled one, several per-character values are rebuilt from their source
		// entries, each offset by the character index.
		for (int i = 0; i < 6; i++) {
			int chr_idx = app.scr_hensu[269 + i];
			if ((0 <= chr_idx)) {
				sint_set2(app, app.scr_hensu, (394 + chr_idx), (1115 + chr_idx), chr_para_get(app, chr_idx, 8));
				// The value at 410 + index is the sum of the entries at 418, 554 and 730 plus the
				// same index, truncated to short.
				app.scr_hensu[410 + chr_idx] = (short) (app.scr_hensu[418 + chr_idx] + app.scr_hensu[554 + chr_idx] + app.scr_hensu[730 + chr_idx]);
				int flg = 16384;
				app.scr_hensu[1040 + chr_idx] &= (sbyte) flg;
				app.scr_hensu[800 + chr_idx] = app.scr_hensu[792 + chr_idx];
			}
		}
		app.scr_flg[60] = 1;
		app.scr_hensu[89] = 4;
		app.scr_hensu[294] = 960;
		app.scr_hensu[295] = SYS_KEY_BUTTON_MOVE;
		app.scr_hensu[1110] = 3;
		app.scr_hensu[299] = 1;
		app.scr_hensu[260] = 1;
		app.scr_hensu[300] = 0;
		app.scr_flg[178] = 0;
		app.scr_hensu[KEY_DIR_MAX] = 1;
		app.scr_hensu[90] = 1;
	}
	/// <summary>
	/// Acts on the end request in scr_hensu[6], where 0 means none, and does nothing while an
	/// effect wait is running. A value of 8 only turns into 3 here, so it is handled at the next
	/// call.
	/// </summary>
	private void game_end_chk(GameLib app) {
		if ((app.efe_wait_pha == 1)) {
			return;
		}
		if ((app.scr_hensu[6] == 8)) {
			app.scr_hensu[6] = 3;
		} else if ((app.scr_hensu[6] != 0)) {
			_setSoftLabel(app, 1, "");
			app.sftKeyChg2 = -1;
			app.sftKeyNum2 = 0;
			_setSoftLabel(app, 0, "");
			app.sftKeyChg = -1;
			app.sftKeyNum = 0;
			// Sound stops for every request except 6, and except 10 while gamPha is KEY_DIR_SC_DN.
			if (!(((app.gamPha == KEY_DIR_SC_DN) && ((app.scr_hensu[6] == 10) || (app.scr_hensu[6] == 6))))) {
				if ((app.scr_hensu[6] != 6)) {
					snd_stop(app, 0);
				}
			}
			if ((app.scr_flg[101] == 2)) {
				__setColor(app, 16777215);
			} else {
				__setColor(app, 0);
			}
			_fillRect(0, 0, 640, 960);
			ctl_img_free(app);
			// In phase KEY_DIR_SC_DN every request but 6 resets the current field and place to -1.
			if ((((app.gamPha == KEY_DIR_SC_DN) && ((app.scr_hensu[6] != 6))))) {
				app.fldNum = -1;
				app.plaNum = -1;
				app.scr_flg[KEY_DIR_1] = 0;
			}
			if ((app.scr_hensu[6] == 7)) {
				app.gamPha = KEY_DIR_30;
				app.sftKeyChg = KEY_DIR_4;
				app.sftKeyChg2 = 0;
				app.credit_idx = 0;
				shared_data.sys_window_flg |= KEY_DIR_18;
				app.genCnt = KEY_DIR_16;
			} else if ((app.scr_hensu[6] == 10)) {
				app.gamPha = KEY_DIR_29;
				app.proPha = 0;
				shared_data.key_spr_not_draw = 1;
				image_ptn_set_name_png(app, "set1", 1, null, -1, KEY_DIR_13, KEY_ALL_WORK_IDX);
			} else if ((app.scr_hensu[6] == 1)) {
				app.gamPha = 5;
			} else if ((app.scr_hensu[6] == 2)) {
				GSYS.route_ctrl_init(1);
				zoom_tx = zoom_ty = -1;
				app.worpWalk = 4;
				app.gamPha = 11;
			} else if ((app.scr_hensu[6] == 6)) {
				// worpMap packs the target: the low 2 bits go to map1 and the next 6 bits to map2.
				// E.g. worpMap 45 gives map1 1 and map2 11.
				short map1 = (short) (app.worpMap & 3);
				short map2 = (short) ((app.worpMap >> 2) & 63);
				worp_char_make_set(app);
				GSYS.route_ctrl_init(1);
				zoom_tx = zoom_ty = -1;
				// If the target is the current map (scr_hensu[299] and [300]) and no reload was
				// asked, the map is kept and play resumes; otherwise the new map numbers are
				// stored and gamPha 11 loads it, clearing the reload flag.
				if (((app.scr_hensu[299] == map2) && (app.scr_hensu[300] == map1) && (app.map_reload_flg == 0))) {
					app.gamPha = KEY_DIR_SC_UP;
					app.niku_reset_cancel_flg = 1;
					coroutine_make_flg = 2;
					if (((app.scr_flg[178] == 0) && (app.scr_flg[78] == 0) && (ad_banner_request(app, 1, 1, 1) != 0))) {
						map_ad_banner_show_flg = 1;
					}
				} else {
					app.scr_flg[KEY_DIR_1] = 0;
					app.scr_hensu[299] = map2;
					app.scr_hensu[300] = map1;
					app.scr_hensu[5802] = map2;
					app.gamPha = 11;
					app.map_reload_flg = 0;
					if ((app.worp_name_bk != -1)) {
						app.scr_hensu[260] = (short) app.worp_name_bk;
						// This test passes only for 1, so scr_hensu[1114] is copied only then.
						if ((app.scr_hensu[260] <= 1 && app.scr_hensu[260] > 0)) {
							app.scr_hensu[1114] = app.scr_hensu[260];
						}
					}
					if ((app.worp_bit_bk > 0)) {
						app.scr_hensu[268] = app.worp_bit_bk;
						// worp_bit_bk is stored in scr_hensu[268] and its bit is set only if still
						// clear.
						if ((sint_bit_get(app, app.scr_hensu, 312, 3, app.worp_bit_bk) == 0)) {
							sint_bit_set(app, app.scr_hensu, 312, 3, app.worp_bit_bk, 1);
						}
					}
				}
				// The warp backups go back to -1 so each is applied only once.
				app.worp_name_bk = -1;
				app.worp_bit_bk = -1;
				app.scr_flg[59] = 0;
				app.scr_flg[KEY_DIR_MAX] = 0;
				app.worpWalk = 4;
			} else {
				// Request values with no branch above, 3 included, only reset not_flip_cnt.
				app.not_flip_cnt = 0;
			}
		}
	}
	/// <summary>
	/// Runs the message-driven mini game whose type is scr_hensu[277], in steps kept in
	/// scr_hensu[276]: step 2 does one-time setup, sets the step to 3 and falls into step 3 in the
	/// same call, so the first frame of control runs at once. Returns 0 only for type 7, else 1.
	/// </summary>
	private int msg_game_ctrl(GameLib app) {
		int err = 1;
		int step = app.scr_hensu[276];
		if (step == 2) {
			int s0 = app.scr_hensu[277];
			switch (s0) {
				case 0:
				case 2:
				case 11:
					app.map_rewrite_flg = 1;
					efe_set(app, KEY_DIR_8, KEY_DIR_SC_UP, 0, 0, 0);
					app.cptDrw &= ~(8);
					snd_req_sub(app, KEY_DIR_15, 1);
					// The type is kept in bk_HenMsgGamNum so a later type 7 request can restore
					// it.
					app.bk_HenMsgGamNum = app.scr_hensu[277];
					if ((app.scr_hensu[277] == 11)) {
						tougijyou_group_init(app, app.scr_hensu[KEY_DIR_14]);
						app.scr_hensu[317] = (short) (get_toubijyou_group(app, app.scr_hensu[KEY_DIR_14]));
					}
					// 9999 in scr_hensu[317] means the value is read from the table at 3538
					// indexed by scr_hensu[3536], keeping the low 15 bits, and trap_btl_set_flg is
					// set. For type 11 the group is computed first, so this check sees that
					// result.
					if ((app.scr_hensu[317] == 9999)) {
						app.scr_hensu[317] = (short) (app.scr_hensu[3538 + app.scr_hensu[3536]] & 32767);
						app.trap_btl_set_flg = true;
					}
					break;
				case 7:
					app.map_rewrite_flg = 1;
					app.cptDrw &= ~(8);
					app.scr_hensu[277] = app.bk_HenMsgGamNum;
					err = 0;
					break;
				case 1:
					shop_menu_make(app, app.scr_hensu[317], 0);
					break;
				case 5:
					app.selGrp = 0;
					app.selMnu = 0;
					app.selEqu = 0;
					int max = 4;
					// The arena menu offers 4 choices when scr_flg[128] is set, else 3.
					if ((app.scr_flg[128] == 0)) {
						max = 3;
					}
					sel_ctrl_init(app, 0, app.selEqu, max);
					if (japan) {
						app.menu_title = "闘技場";
					} else {
						app.menu_title = "Battle Arena";
					}
					app.sftKeyChg = 3;
					break;
				case 8:
					app.selGrp = 0;
					app.selSys = 0;
					app.itemIdx = 0;
					app.itemIdxSta = 0;
					app.sftKeyChg = 4;
					app.sftKeyChg2 = 0;
					app.player_max = (sbyte) player_num_get(app);
					kakin_sel_ctrl_init(app, 0);
					break;
				case 9:
					break;
				case 4:
					// Types 4 and 10 consume scr_hensu[317] and set it to -1.
					name_input_init(app, app.scr_hensu[317]);
					app.scr_hensu[317] = -1;
					break;
				case 10:
					app.selSys = 1;
					app.selGrp = 1;
					app.selItm = 0;
					app.selOpt = 0;
					app.selOdr = 0;
					app.genFlg = 0;
					app.selCurSubPos = 0;
					app.selBtl = 0;
					app.itemIdxSta = app.scr_hensu[317];
					app.kakin_gatya_flg = 1;
					app.scr_hensu[317] = -1;
					app.kakin_gatya_level = 0;
					app.sftKeyChg = 0;
					app.sftKeyChg2 = 0;
					app.kakin_shop_flg = 1;
					app.gatya_event_flg = 1;
					app.cptDrw |= 67108864;
					if (japan) {
						app.menu_title = "ショップ";
					} else {
						app.menu_title = "Shop";
					}
					app.sub_cock_draw_cancel_flg = (sbyte) 1;
					break;
				case 13:
					break;
			}
			// Types with no case here still move to step 3.
			app.scr_hensu[276] = 3;
			step = 3;
		}
		if (step == 3) {
			int s1 = app.scr_hensu[277];
			switch (s1) {
				case 0:
				case 2:
				case 11:
					disp_efe_ctrl(app);
					// The effect runs each call until bit 128 of efe_draw_flg is set; then the
					// game phase changes and the soft keys are cleared.
					if ((app.efe_draw_flg & 128) != 0) {
						app.gamPha = KEY_DIR_18;
						app.sftKeyChg = 0;
						app.sftKeyChg2 = 0;
					}
					app.cptDrw &= ~(8);
					break;
				case 1:
					app.sftKeyChg = 3;
					select_shop_item(app, app.scr_hensu[301]);
					break;
				case 8:
					kakin_chk_ctrl(app);
					break;
				case 9:
					review_jump_set(app);
					break;
				case 4:
					name_input_ctrl(app, 0);
					break;
				case 10:
					app.sftKeyChg = 0;
					if ((app.selSys == 1)) {
						// && binds before ||: in load mode (selSys 1) the key becomes 3 when
						// selItm is none of 0, 1 and 7, or whenever genFlg is set.
						if (((app.selItm != 1) && (app.selItm != 7) && (app.selItm != 0) || (app.genFlg != 0))) {
							app.sftKeyChg = 3;
						}
					}
					kakin_chk_ctrl(app);
					break;
				case 12:
					procMessageGameWait(app);
					break;
				case 13:
					break;
			}
		}
		return err;
	}
	private void key_proc(GameLib app) {
		// key_stat is 1 only while key_make runs.
		app.key_stat = 1;
		key_make(app);
		app.key_stat = 0;
		app.joyCnt = app.joyNowTrg;
		// Auto-repeat into joyCnt: a change of held keys resets the counter unless not_flip_cnt or
		// joy_wait is nonzero. The counter is raised before the test, so an ordinary key repeats
		// on the eighth call after the reset and then every fourth call, since it restarts at 4.
		// Keys in _KEY_DIR_SELECT use KEY_DIR_19 and KEY_DIR_16 instead.
		if ((app.joy != 0 && app.joy == app.joy_mem)) {
			app.joyCnt_cnt++;
			if ((app.joy & _KEY_DIR_SELECT) != 0) {
				if ((app.joyCnt_cnt >= KEY_DIR_19)) {
					app.joyCnt_cnt = KEY_DIR_16;
					app.joyCnt = app.joy;
				}
			} else if ((app.joyCnt_cnt >= 8)) {
				app.joyCnt_cnt = 4;
				app.joyCnt = app.joy;
			}
		} else if ((app.not_flip_cnt == 0 && app.joy_wait == (long) 0)) {
			app.joy_mem = app.joy;
			app.joyCnt_cnt = 0;
		}
		// While a _KEY_DIR_SELECT key is held and any of drag buttons 0 to 2 is active, bit 1024
		// is cleared from all four masks so the press does not also count as that key.
		if ((app.joy & _KEY_DIR_SELECT) != 0) {
			for (int i = 0; i < 3; i++) {
				if ((drag_button_stat_chk(i) != 0))
				{
					app.joy &= ~(1024);
					app.joyCnt &= ~(1024);
					app.joyTrg &= ~(1024);
					app.joyNowTrg &= ~(1024);
					break;
				}
			}
		}
		// 9999 in an ad flag marks the ad as shown; then any trigger without a DEF_KEY_MOVE bit
		// sets the end flag. This must be read before joyTrg is zeroed below; while any ad flag is
		// nonzero, all input state and touch positions are cleared each call.
		if ((admob_show_interstitial_flg != 0 || cb_show_interstitial_flg != 0 || map_ad_banner_show_flg != 0)) {
			if ((admob_show_interstitial_flg == 9999 || cb_show_interstitial_flg == 9999)) {
				if ((app.joyTrg & DEF_KEY_MOVE) == 0 && app.joyTrg != 0) {
					show_interstitial_end_flg = 1;
				}
			} else if ((map_ad_banner_show_flg == 9999)) {
				if ((app.joyTrg & DEF_KEY_MOVE) == 0 && app.joyTrg != 0) {
					map_ad_banner_show_end_flg = 1;
				}
			}
			app.joy = (long) 0;
			app.joyTrg = (long) 0;
			app.joyOld = (long) 0;
			app.joyCnt = (long) 0;
			app.joyCntPad = (long) 0;
			app.joyCntPadCnt = (long) 0;
			app.joy_wait = (long) 0;
			app.joy_mem = (long) 0;
			app.joyNowTrg = (long) 0;
			app.joyPad = (long) 0;
			touch_pos_clr();
		}
	}
	/// <summary>
	/// Draws a progress bar: a 366 x 14 frame, a 362 x 10 inner area inset by 2, and the bar inset
	/// by 4. len is in pixels and clamped to 360 so the bar stays inside.
	/// </summary>
	private void draw_gage(GameLib app, int len) {
		int gage_y = 280;
		// With no dialog open the whole screen is blanked first and the wait text is centred on
		// it.
		if ((app.dialogFlg == 0)) {
			__setColor(app, 0);
			_fillRect(0, 0, 640, 960);
			__setColor(app, 16777215);
			drawStringCenter("Wait a minute.", 320, 480);
		}
		__setColor(app, 16777215);
		_fillRect(136, gage_y, 366, 14);
		__setColor(app, 0);
		_fillRect(138, (gage_y + 2), 362, 10);
		__setColor(app, 255);
		if ((len > 360)) {
			len = 360;
		}
		_fillRect(140, (gage_y + 4), len, 8);
	}
	private int mulFX(GameLib app, int a1w, int a2w) {
		int add;
		int w1 = (a1w * 8);
		int w2 = (a2w * 8);
		add = (w1 * (w2 / SYS_KEY_BUTTON_ON));
		if ((add == 0 && w2 < 0)) {
			add = w1 * -1;
		}
		add += ((w1 / KEY_DIR_2) * (w2 & 255)) / KEY_DIR_2;
		// Both operands are scaled by 8, so add is a1w * a2w / 4. The sines are 16.16 (65536 = 1.0),
		// so dividing by 16384 gives a1w * a2w / 65536: mulFX(320, cos_get(0)) is 320. The result is
		// truncated to short, so values outside the short range wrap.
		return (short) ((add / 16384));
	}
	/// <summary>
	/// Returns the direction from the first point to the second in whole degrees 0 to 359; equal
	/// points give 0. The squares use long so large coordinates do not overflow int.
	/// </summary>
	private short sub_deg_get(GameLib app, int x1, int y1, int x2, int y2) {
		int deg;
		long i2 = ((long) x1 - (long) x2) * ((long) x1 - (long) x2);
		i2 += ((long) y1 - (long) y2) * ((long) y1 - (long) y2);
		if ((i2 == 0)) {
			return 0;
		}
		i2 = get_sqrt(app, i2);
		// This is the sine of the angle to the horizontal scaled by 65535 (|dy|: the quadrant is
		// chosen below). The loop picks the nearer of the two sin90_tbl entries around it, reading
		// up to index 90.
		int i3 = (int) (System.Math.Abs((long) y2 - (long) y1) * 65535 / i2);
		int add = i3;
		int i = 0;
		for (; i < 90; i++) {
			if ((add >= sin90_tbl[i] && add <= sin90_tbl[i + 1])) {
				if ((add - sin90_tbl[i] > sin90_tbl[i] - add)) {
					i++;
				}
				break;
			}
		}
		// Quadrant: y1 > y2 with x1 < x2 gives i; y1 > y2 otherwise gives 180 - i; y1 <= y2 with
		// x1 > x2 gives 180 + i; the rest give 360 - i. Only that last case with i 0 reaches 360,
		// which wraps to 0.
		if ((y1 > y2)) {
			if ((x1 < x2)) {
				deg = i;
			} else {
				deg = 90 - i + 90;
			}
		} else if ((x1 > x2)) {
			deg = i + 180;
		} else {
			deg = 90 - i + 270;
		}
		if ((deg >= 360)) {
			deg -= 360;
		}
		return ((short) deg);
	}
	/// <summary>
	/// Cheap distance: the mean of |dx| and |dy|, rounded down. E.g. (0,0) to (3,4) gives 3, where
	/// the straight-line distance is 5.
	/// </summary>
	private int sub_dis_get(GameLib app, int x1, int y1, int x2, int y2) {
		int width = x2 - x1;
		if ((width < 0)) {
			width *= -1;
		}
		int height = y2 - y1;
		if ((height < 0)) {
			height *= -1;
		}
		return ((width + height) / 2);
	}
	/// <summary>
	/// Same result as sub_dis_get: the mean of |dx| and |dy|, rounded down.
	/// </summary>
	private int sub_dis_get_light(GameLib app, int x1, int y1, int x2, int y2) {
		int width = x2 - x1;
		if ((width < 0)) {
			width *= -1;
		}
		int height = y2 - y1;
		if ((height < 0)) {
			height *= -1;
		}
		return ((width + height) / 2);
	}
	/// <summary>
	/// Starts a selection with one column and no row wrap.
	/// </summary>
	private void sel_ctrl_init(GameLib app, int vec, int sel, int max) {
		sel_ctrl_sub_init(app, vec, sel, max, 1, 0);
	}
	private void sel_ctrl_sub_init(GameLib app, int vec, int sel, int max, int x_len, int loop_mode) {
		// Only an upper overrun is checked: sel at or above max restarts at 0.
		if ((sel >= max)) {
			sel = 0;
		}
		app.selVec = vec;
		app.selNum = sel;
		app.selMax = max;
		app.selXlen = x_len;
		app.selLoopMode = loop_mode;
	}
	/// <summary>
	/// Moves selNum by the repeat mask joyCnt and returns it; with selMax 0 nothing moves. selVec 2
	/// is a grid of selXlen columns: bits 128 and 64 step by one, bits 8 and 1 by a row. selVec 3
	/// moves back on 1 or 64 and forward on 8 or 128. Other values use 1 and 8 when zero, else 128
	/// and 64. A sound plays only when the value changed.
	/// </summary>
	private int sel_ctrl(GameLib app) {
		int row;
		int old_sel = app.selNum;
		if (app.selMax != 0) {
			if (app.selVec == 2) {
				// Loop mode 0 wraps the whole list: past the end goes to 0, before 0 goes to the
				// last item.
				if (app.selLoopMode == 0) {
					if ((app.joyCnt & 128) != 0) {
						if ((--app.selNum < 0))
						{
							app.selNum = app.selMax - 1;
						}
					} else if ((app.joyCnt & 64) != 0) {
						if ((++app.selNum >= app.selMax))
						{
							app.selNum = 0;
						}
					} else if ((app.joyCnt & 8) != 0) {
						app.selNum += app.selXlen;
						if ((app.selNum >= app.selMax))
						{
							app.selNum = 0;
						}
					} else if ((app.joyCnt & 1) != 0) {
						app.selNum -= app.selXlen;
						if ((app.selNum < 0))
						{
							app.selNum = app.selMax - 1;
						}
					}
				} else {
					// The other loop mode keeps row steps inside the row and column steps inside
					// the column. tmp_y is selMax rounded up to a full row; e.g. selMax 7, selXlen
					// 3 gives 9.
					int tmp_y = ((app.selMax + (app.selXlen - 1)) / app.selXlen) * app.selXlen;
					if ((app.joyCnt & 128) != 0) {
						row = app.selNum / app.selXlen;
						// Stepping back from a row start goes to that row's end, shortened on a
						// partial last row: with selMax 7 and selXlen 3, 3 goes to 5.
						if (((--app.selNum < 0) || ((app.selNum / app.selXlen) != row))) {
							app.selNum += app.selXlen;
							while ((app.selNum >= app.selMax)) {
								app.selNum--;
							}
						}
					} else if ((app.joyCnt & 64) != 0) {
						row = app.selNum / app.selXlen;
						// Stepping forward off a row end goes to its start: 2 goes to 0; on the
						// partial last row, 6 steps to 7, which is past selMax, so it returns to
						// 6.
						if (((++app.selNum / app.selXlen) != row))
						{
							app.selNum -= app.selXlen;
						} else if ((app.selNum >= app.selMax))
						{
							app.selNum = row * app.selXlen;
						}
					} else if ((app.joyCnt & 8) != 0) {
						app.selNum += app.selXlen;
						if ((app.selNum >= app.selMax))
						{
							// Past the bottom the column's top is taken: 5 goes to 8, then 8 % 3
							// gives 2.
							app.selNum %= app.selXlen;
						}
					} else if ((app.joyCnt & 1) != 0) {
						if (((app.selNum -= app.selXlen) < 0)) {
							// Past the top the column's lowest existing item is taken: 1 goes to
							// -2, adding 9 gives 7, which is not below 7, so the result is 4.
							app.selNum += tmp_y;
							if ((app.selNum >= app.selMax))
							{
								app.selNum -= app.selXlen;
							}
						}
					}
				}
			} else if ((app.selVec == 3)) {
				if ((app.joyCnt & (1 | 64)) != 0) {
					if ((--app.selNum < 0))
					{
						app.selNum = app.selMax - 1;
					}
				} else if ((app.joyCnt & (8 | 128)) != 0) {
					if ((++app.selNum >= app.selMax))
					{
						app.selNum = 0;
					}
				}
			} else if ((app.selVec != 0 ? (app.joyCnt & 128) != 0 : (app.joyCnt & 1) != 0)) {
				if ((--app.selNum < 0))
				{
					app.selNum = app.selMax - 1;
				}
			} else if ((app.selVec != 0 ? (app.joyCnt & 64) != 0 : (app.joyCnt & 8) != 0)) {
				if ((++app.selNum >= app.selMax))
				{
					app.selNum = 0;
				}
			}
			if ((old_sel != app.selNum))
			{
				snd_req_sub(app, KEY_DIR_8, 1);
			}
		}
		return app.selNum;
	}
	private void snd_on_off_chk(GameLib app) {
	}
	/// <summary>
	/// Returns 1 when data_idx_load returns above zero for the sys_save length, else 0.
	/// </summary>
	private int initRecordStore(GameLib app) {
		int app_readStatus = 0;
		if ((data_idx_load(app, app.any_buff, 0, app.sys_save.Length) > 0)) {
			app_readStatus = 1;
		}
		return app_readStatus;
	}
}
