/*
 * Draws the scenario message window each frame: the speaker name plate, choice boxes, shop and inn
 * money panels, and the progressively revealed message lines. It also applies script writes to
 * flags and numeric variables. scr_window_chk decides whether the window appears, and
 * scr_name_draw renders the speaker. scr_msg_draw lays out up to three scr_msg lines by the reveal
 * count scr_msg_put_cnt, then counts scr_msg_draw_chk down to hand the shown text to
 * msg_rireki_set. scr_flg_set and scr_hensu_set store values only for guarded index ranges or
 * while scr_unprotect_flg is 1, which index 9999 of scr_hensu_set sets, and they trigger map,
 * trophy, analytics and notification side effects through the shared GameLib instance.
 */
using System;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Advertisements;
using UnityEngine.SocialPlatforms;
using System.Xml.Serialization;

public partial class gameSystem {

	/// <summary>
	/// Name plate text colours, indexed by app.name_win_idx in scr_name_draw. Indices 0 to 9 pick
	/// their own entry and any index of 10 or more uses the last one, so the table must keep eleven
	/// entries.
	/// </summary>
	int[] chr_name_col = {
		0xc00000, //カフェデュール
		0xd90000, //カーリッツ
		0x6cde2b, //ボドボド
		0x002a7f, //ターニャ
		0xd8d800, //メイオール
		0x000033, //ローレライ
		0xcc0000, //シェーラ
		0x007f00, //セドリック
		0xff7d7d, //フォリィ
		0x007000, //オーパ・デ
		0    //恋人未設定・無名のカップル
	};

	/// <summary>
	/// Shop selection lines: the row comes from scr_hensu[299] and the entry from shop_c in
	/// scr_msg_draw, while japan chooses this table or e_shop_sel_msg_tbl. Each lookup is checked
	/// against the length of its own row, so an out-of-range shop_c draws nothing.
	/// </summary>
	string[][] shop_sel_msg_tbl = {
		new string[] {
			"　1: 回復魔法の効果を２倍にする",
			"　2: 全員が回復小魔法を習得",
			"　3: 全員がスタンリーフを装備",
			"　4: 全員が旅人の服を装備",
			"　5: 全員が総合ポーションを２個づつ所持",
			"　6: 全員が不災の羽民の証を装備"
		},
		new string[] {
			"　1: ランチｾｯﾄ (50コイン)　ＨＰ＋15",
			"　2: ディナーｾｯﾄ(300コイン)　ＭＰ＋15",
			"　3: 宿屋ご飯(売却禁止)　ＨＰとＭＰ＋30",
			"　4: うたげの肉　ＨＰ+339"
		}
	},
	e_shop_sel_msg_tbl = {
		new string[] {
			"　1: Double the recovery effect of herbs, Yggdrasil-leaves, and elixirs",
			"　2: Everyone can use minor healing",
			"　3: Everyone has a Sinri-leaf",
			"　4: Everyone has a traveler's outfit",
			"　5: Everyone has 2 of each healing aid",
			"　6: Everyone has a pin of omen of calamity"
		},
		new string[] {
			"　1: Lunch set (50 Coins)　HP +10",
			"　2: Dinner set (300 Coins)　MP+15",
			"　3: Hotel meal (unsellable)　HP and MP +30",
			"　4: Viand with meat　HP +339"
		}
	};

	/* シナリオ擬似変数の値チェック用 */
	short[] hensu_min_max_chk_tbl = {
		-255,999,9999,
		-6,0,9999,
		-26,0,9999
	};

	/// <summary>
	/// Value staged by scr_hensu_set index 3998 until index 3999 sends it through
	/// analytics_send_idx and resets it to 0; a 0 still held at send time is sent as 1.
	/// </summary>
	static int code_analytics_value;

	/// <summary>
	/// Draws the name plate unless name_win_cod is 999. It is skipped while an effect whose low
	/// seven bits of efe_draw_flg are 1, 2 or 3 runs, unless mov_next_flg is set. It also waits
	/// while effect_req_cnt exceeds tefe_lock_cnt, unless gamPha equals KEY_DIR_MAX.
	/// </summary>
	void scr_name_draw(GameLib app){
		int x,y;

		int base_x = KEY_DIR_SC_UP - screen_ofx;
		int base_y = KEY_DIR_10 - screen_ofy - KEY_DIR_10;

		if(app.name_win_cod != 999){
			if(app.efe_draw_flg == 0 || app.mov_next_flg ||
				((app.efe_draw_flg&127) != 2 &&
				 (app.efe_draw_flg&127) != 3 &&
				 (app.efe_draw_flg&127) != 1)){
				if( shared_data.effect_req_cnt <= app.tefe_lock_cnt ||
					 app.gamPha == KEY_DIR_MAX )
				{
					name_window_draw(app,base_x,base_y,0,0);
					setFont(0,KEY_DIR_18);
					x = base_x + KEY_DIR_6+4;
					y = base_y + 4;
					if(app.name_win_idx<10){
						__setColor(app,chr_name_col[app.name_win_idx]);
					}else{
						__setColor(app,chr_name_col[10]);
					}
					setShadowColor(app,0);
					drawString_sub(app,get_chr_name(app,app.name_win_idx), x, y+2, 8);

					// The name is also kept as now_scr_msg[0] for the log, but blanked when it
					// equals keep_scr_name, so an unchanged speaker name is not recorded again.
					app.now_scr_msg[0] = get_chr_name(app,app.name_win_idx);
					if(app.now_scr_msg[0]==app.keep_scr_name){
						app.now_scr_msg[0] = string.Empty;
					}
					setFont(0,KEY_DIR_10);
				}
			}
		}
	}

	/* メッセージ窓が出るか判定 YES = 1 NO = 0 */
	int scr_window_chk(GameLib app){
		// Returns 1 at once while shopping, with the inn plate at 1, or with scr_hensu[277] at 5.
		// Otherwise it returns 0 only when a choice count exists (uin_cnt or uin_cnt_copy nonzero)
		// and all three bk_scr_msg slots equal string.Empty.
		int i;
		int top_msg = 0;

		if( app.scr_msg_shop_msg_flg != 0 ||	/* 買い物中 */
			app.yad_plate_flg == 1 ||			/* 宿屋メール */
			app.scr_hensu[277]==5)				/* 会話中 */
		{
			return 1;
		}

		if((app.uin_cnt_copy != 0 || app.uin_cnt != 0)){
			int sel_set_cnt = 0;
			for (i = 0; i < 3; i++) {
				if (app.bk_scr_msg[i] != string.Empty) {
					sel_set_cnt++;
				}
			}
			if (sel_set_cnt == 0){
				top_msg = 1;
			}
		}

		if (top_msg == 0) {
			return 1;
		}

		return 0;
	}


	/// <summary>
	/// scr_msg_draw raises this by one per call and holds it at 2 once reached.
	/// </summary>
	static int rireki_enable_flg; //For the disabling of reproduction of the voice in the log mode when details are pushed and it becomes

	/// <summary>
	/// Renders one frame of the window in this order: the money panel, the choice boxes with their
	/// touch regions, the saved question lines from bk_scr_msg, and then the live lines. It then
	/// draws the page cursor and, when scr_msg_draw_chk reaches 0, moves the shown text into the
	/// log.
	/// </summary>
	void scr_msg_draw(GameLib app){
		int i;
		int y,y3,x,len,bold_num;
		int add_x = 0;
		int add_y = 0;
		int cur_y_num = 0;
		int win_y = KEY_DIR_2;
		int msg_y = KEY_DIR_22;
		int all_len,cur_len;
		int index_y;

		mini_map_write_flg_cnt = 0;
		if(rireki_enable_flg<2){
			rireki_enable_flg++;
		}
		msg_show_flg = 4;
		app.scr_msg_draw_cnt++;

		// The per-line keep markers reset every call. Text held for the log is cleared only when
		// scr_msg_draw_chk is 100 or more, so it survives while the message is still counting
		// down.
		for(i=0;i<4;i++){
			app.scr_keep_msg_line[i] = 0;
			if(app.scr_msg_draw_chk>=100){//表示中は初期化しない
				app.now_scr_msg[i]=string.Empty;
				app.save_now_scr_msg[i]=string.Empty;
			}
		}
		setFont(0,KEY_DIR_18);//メッセージ用のフォントサイズに変更

		// Saved because the block below may swap in the bk_ position values for this frame's
		// layout; they are restored once y and x are settled.
		var sbak = app.scr_msg_up_flg;
		var ubak = app.scr_msg_user_x;
		// 「買う」メッセージ
		if (app.scr_msg_shop_msg_flg == 0) {
			// 宿屋のプレートを出しているか？
			if ((app.yad_plate_flg == 0) || (app.yad_plate_flg == 2)) {

				// ウェイト終了時に前のメッセージをオリジナルへ戻す
				if ((app.scr_msg_wait == 0) && (app.old_scr_msg_wait == 1) && (app.scr_msg_idx != -1)) {
					// On the frame a wait ends (old_scr_msg_wait 1, scr_msg_wait 0) with a message
					// index set, the earlier message's placement is used, matching the bk_scr_msg
					// redraw further down.
					app.scr_msg_up_flg = app.bk_scr_msg_up_flg;
					app.scr_msg_user_x = app.bk_scr_msg_user_x;
					app.scr_msg_user_y = app.bk_scr_msg_user_y;
				}
			}
		}
		// A raised window moves the text up by 10 when uin_cnt_max is 2, otherwise by KEY_DIR_6.
		if (app.scr_msg_up_flg != 0) {
			if (app.uin_cnt_max == 2) {
				msg_y -= 10;
			} else {
				msg_y -= KEY_DIR_6;
			}
		}

		x = x = win_y;
		// index_y keeps the default first-line position. The saved question lines and shop lines
		// are drawn there, even when y is moved for choices, user positions or text-box messages.
		index_y = y = KEY_DIR_10 - screen_ofy + msg_y + add_y;
		cur_len = all_len = KEY_DIR_26;
		bold_num = 0;
		cur_y_num = 0;

		// uin_cnt_copy/2 is the number of choice boxes drawn below. With uin_cnt_copy 4 there are
		// two boxes, starting at 430 with a pitch of 100; any other count starts at 384 with a
		// pitch of 70.
		if(app.scr_msg_wait==2){//選択肢
			if (app.uin_cnt_copy/2 == 2) {
				y = 430;
				all_len = 100;
				add_y = 2;
			} else  {
				y = 384;
				all_len = 70;
				add_y = 2;
			}
		}else{
			if(app.scr_msg_user_x>=0){
				x = app.scr_msg_user_x;
				y = KEY_DIR_10 - screen_ofy + app.scr_msg_user_y;
			} else if (app.scr_tbox_msg_flg != 0) {
				// Text-box messages place a single line at 448 and longer ones at 426, in the
				// smaller font.
				if (app.scr_msg_line == 1) {
					y = 448;
				} else {
					y = 426;
				}
				setFont(0,KEY_DIR_10);
			}
		}
		app.scr_msg_up_flg = (sbyte)sbak;
		app.scr_msg_user_x = ubak;
		app.scr_keep_msg_idx2 = 9999;

		// Choice drawing runs only when the selected entry's third uin_posi value is nonzero.
		if(app.scr_msg_wait==2 && app.uin_posi[app.sel_idx][2] != 0){
				if (app.scr_msg_shop_msg_flg != 0) {
					setFont(0,KEY_DIR_10);
					// scr_hensu[303] chooses the panel: 2 draws none, 3 shows the coin total read
					// by sint_get2, and any other value shows gold from scr_hensu 308 with its
					// pattern.
					if(app.scr_hensu[303]!=2)
					{
						__setColor(app,0xffba00);
						setShadowColor(app,0);
						setShadowColor(app,0);//画面枠の影がかさならないように
						window_draw(app,375, 4 - screen_ofy, 263, KEY_DIR_24, 8, 0, 100);
						if(app.scr_hensu[303] == 3){
							if (japan) {
								drawString_sub(app,"所持コイン", 389, 9 - screen_ofy, 8);
							} else {
								drawString_sub(app,"Coins: ", 389, 9 - screen_ofy, 8);
							}
							__setColor(app,0xffffff);
							draw_kazu_ptn(app,sint_get2(app, app.scr_hensu, 255, 1249), 1, 582, KEY_DIR_SC_DN - screen_ofy, 0, 0, 0, 0xffffff);
							__setColor(app,0xffba00);
							if (japan) {
								drawString_sub(app,"枚", 603, 11 - screen_ofy, 8);
							} else {
								drawString_sub(app," ", 603, 11 - screen_ofy, 8);
							}
						}else{
							__setColor(app,0xffffff);
							if (japan) {
								drawString_sub(app,"所持金", 389, 9 - screen_ofy, 8);
							} else {
								drawString_sub(app,"Gold: ", 389, 9 - screen_ofy, 8);
							}
							__setColor(app,0xffffff);
							draw_kazu_ptn(app,sint_get(app, app.scr_hensu, 308), 1, 582, KEY_DIR_SC_UP - screen_ofy, 0, 0, 0, 0xffffff);
							draw_ptn(app,348, 603, KEY_DIR_SC_UP - screen_ofy);
						}
					}
					setFont(0,KEY_DIR_18);
				}else if(app.yad_plate_flg == 0){
					if(app.scr_tbox_msg_flg != 0){
						// Outside shop and inn, a text-box choice dims the whole screen behind the
						// boxes.
						fillRectGradationRGB(-screen_ofx, -screen_ofy, screen_width, screen_height, 127, 0, KEY_DIR_16, KEY_DIR_16, 0x0);//暗色
					}
				}

				// The inn plate shows the same gold panel as the shop, with a different pattern
				// beside the number.
				if (app.yad_plate_flg != 0) {
					__setColor(app,0xffffff);
					setShadowColor(app,0);
					setFont(0,KEY_DIR_10);
					setShadowColor(app,0);//画面枠の影がかさならないように
					window_draw(app,375, 4 - screen_ofy, 263, KEY_DIR_24, 8, 0, 100);
					setFont(0,KEY_DIR_10);
					__setColor(app,0xffffff);
					if (japan) {
						drawString_sub(app,"所持金", 389, 9 - screen_ofy, 8);
					} else {
						drawString_sub(app,"Gold: ", 389, 9 - screen_ofy, 8);
					}
					__setColor(app,0xffffff);
					draw_kazu_ptn(app,sint_get(app, app.scr_hensu, 308), 1, 582, KEY_DIR_SC_UP - screen_ofy, 0, 0, 0, 0xffffff);
					draw_ptn(app,263, 603, KEY_DIR_SC_UP - screen_ofy);
					setFont(0,KEY_DIR_18);
				}

			bold_num = 0;
			// In non-Japanese mode the box pitch follows the font: with font_size two above
			// KEY_DIR_18, each row moves down 2 more pixels.
			if (!japan) {
				if (font_size != KEY_DIR_18) {
					bold_num = font_size - KEY_DIR_18;
				}
			}
				// One window per choice. The selected one uses page 3 and bit 0x100000 while
				// scr_msg_sel_wait is positive, otherwise 0x4000. Touch regions with ids from 14
				// up are registered only while rireki_disp_flg is 0.
				for(i=0;i<(app.uin_cnt_copy / 2);i++){
					int put_flg = KEY_DIR_2;
					int page = 2;
					if(i == app.sel_idx){
						page = 3;
						if(app.scr_msg_sel_wait > 0){
							put_flg |= 0x100000;
						}else{
							put_flg |= 0x4000;
						}
					}
					window_draw(app,KEY_DIR_24,y - 8 + i * (all_len + bold_num),562,KEY_DIR_ANA_ALL3,put_flg,page,100);
					if(app.rireki_disp_flg == 0){
						sys_key_req((14+i),KEY_DIR_24,y - 8 + i * (all_len + bold_num) - 4, 562, 60, 1, 2);
					}
				}

				bold_num = 0;
				var scr_win_last_idx = 0;
				// Outside shop, inn and text-box modes, the saved question lines are redrawn above
				// the choices. Once a line contains "MSG_UP" while the window is not raised, that
				// line and every later one are moved up by 20.
				if (app.scr_msg_shop_msg_flg == 0) {
					if ((app.yad_plate_flg == 0) || (app.yad_plate_flg == 2)) {
						if (app.scr_tbox_msg_flg == 0) {
							// それ以外のメッセージ
							for(i=0;i<3;i++){
								if(app.bk_scr_msg[i] != null && app.bk_scr_msg[i].Length > 0){
									if((app.scr_msg_up_flg == 0)&&(app.bk_scr_msg[i].IndexOf("MSG_UP")>=0)){
										scr_win_last_idx=-20;
									}
									// Width comes from the plain text in bk_a_msg, with KEY_DIR_31
									// added when the line carries %C7, set before each draw as the
									// live lines do.
									app.cur_msg_len = (short)get_str_width(app.bk_a_msg[i]);
									if (app.bk_scr_msg[i].IndexOf("%C7")>=0) {
										app.cur_msg_len += KEY_DIR_31;
									}
									if (font_size != KEY_DIR_18) {
										bold_num = font_size - KEY_DIR_18;
									}
									_code_drawString(app,app.bk_scr_msg[i],0,0xffff,x,scr_win_last_idx + (index_y + i * (cur_len + bold_num)),0,0xfffd,0,0,1);
								}
							}
						}
					}
				}

			shared_data.sys_window_flg |= KEY_DIR_18;
		}else if( app.scr_msg_wait != 5 ){
			shared_data.sys_window_flg |= 1;
			if (app.scr_msg_shop_msg_flg == 0) {
				if ((app.yad_plate_flg == 0) || (app.yad_plate_flg == 2)) {
					if ((app.scr_msg_wait == 0) && (app.old_scr_msg_wait == 1)
							 && (app.scr_msg_idx != -1)) {
						// For this one redraw of the saved lines the backed-up voice request is
						// swapped in. Afterwards the live flag is restored and the backup cleared,
						// so the request is used once.
						int voice_bak = app.scr_voice_req_flg;
						app.scr_voice_req_flg = app.scr_voice_req_flg_bk;
						for (i = 0; i < 3; i++) {
							if ((app.bk_scr_msg[i] != null)
									 && (app.bk_scr_msg[i].Length > 0)) {
								app.cur_msg_len = (short)get_str_width(app.bk_a_msg[i]);
								if (app.bk_scr_msg[i].IndexOf("%C7")
										 >= 0) {
									app.cur_msg_len +=
										KEY_DIR_31;
								}
								if (font_size != KEY_DIR_18) {
									bold_num = font_size - KEY_DIR_18;
								}
								_code_drawString(app,
										 app.bk_scr_msg[i],
										 0,
										 0xffff,
										 x,
										 y + i
										 * (all_len + bold_num),
										 0,
										 0xfffd,
										 0,
										 0, 0);
							}
						}
						app.scr_voice_req_flg = (short) voice_bak;
						app.scr_voice_req_flg_bk = 0;
					}
				}
			}
		}
		// y3 is scr_msg_put_cnt divided by KEY_DIR_6, compared with the per-line counts in
		// scr_msg_cnt; len totals the counts of lines already passed.
		y3 = app.scr_msg_put_cnt / KEY_DIR_6;
		len=0;
		app.scr_keep_msg_idx2 = 1;

		int count_flg = 0;
		int moji_cnt = 0;
		int prev_moji_cnt = 0;
		app.uin_cnt = 0;
		for(i=0;i<3&&i<=app.scr_msg_line;i++){
			if (i == 0 || y3 > len) {
				++prev_moji_cnt;
				cur_y_num = y3 - len;
				if (cur_y_num >= app.scr_msg_cnt[i]) {
					cur_y_num = app.scr_msg_cnt[i];
					++moji_cnt;
				}
				if (i == 0) {
					if ((app.scr_msg_shop_msg_flg != 0) ||
							 (app.yad_plate_flg == 1) ||
							 (app.scr_hensu[277] == 5)) {
						int shop_c;
						// shop_c is 0 at the inn, otherwise 1, 2 or 3 for scr_hensu[303] values 0,
						// 1 or any other, plus 4 per scr_hensu[250]. For example, 250 at 1 and 303
						// at 0 give 5, which exists only in the six-entry first row.
						if (app.yad_plate_flg != 0) {
							shop_c = 0;
						} else if (app.scr_hensu[303] == 0) {
							shop_c = 1;
						} else if (app.scr_hensu[303] == 1) {
							shop_c = 2;
						} else {
							shop_c = 3;
						}
						shop_c = app.scr_hensu[250] * 4 + shop_c;
						if (japan) {
							if (shop_c<shop_sel_msg_tbl[app.scr_hensu[299]].Length) {
								_code_drawString(app,shop_sel_msg_tbl[app.scr_hensu[299]][shop_c], 0, 0xffff,
									x, index_y, 0, 0xffff, 0, 0, 0);
							}
						} else {
							if (shop_c<e_shop_sel_msg_tbl[app.scr_hensu[299]].Length) {
								_code_drawString(app,e_shop_sel_msg_tbl[app.scr_hensu[299]][shop_c], 0, 0xffff,
									x, index_y, 0, 0xffff, 0, 0, 0);
							}
						}
					}
				}
				// Appending "" turns a null a_msg entry into an empty string before its width is
				// measured.
				app.cur_msg_len = (short)get_str_width(app.a_msg[i] + ""); //%C7の対応用
					if (app.scr_msg[i].IndexOf("%C7") >= 0) {
						app.cur_msg_len += KEY_DIR_31;
					}
				if (font_size != KEY_DIR_18) {
					// In this loop the font pitch adjustment applies in shop mode or outside
					// choice waits.
					if (app.scr_msg_shop_msg_flg != 0 || app.scr_msg_wait != 2) {
						bold_num = font_size - KEY_DIR_18;
					}
				}

				//メッセージ表示
				_code_drawString(app,app.scr_msg[i], 0, 0xffff,
					x + add_x, add_y + (y + i * (all_len + bold_num)),
					0, cur_y_num,0,0,0);

				len += app.scr_msg_cnt[i];
				y3 = app.scr_msg_put_cnt / KEY_DIR_6;

				if (app.scr_msg[i] != string.Empty) {
					count_flg = 1;
				}

				app.scr_keep_msg_idx2++;
			}

			//文字が出るごとに音を慣らす
			if (app.not_flip_cnt ==0 && app.msg_se_flg != 0 && count_flg != 0 && app.msg_se_flg > 0) {
				app.msg_se_flg--;
				if (app.msg_se_flg == 0) {
					snd_req_sub(app,KEY_DIR_28,1);
				}
			}


			// With all text out, a scr_msg_draw_chk above 4 is cut to 4 when it lies in 0 to 899
			// or all drawn lines are complete, so the log handoff follows within four calls.
			if (app.scr_msg_put_cnt >= app.scr_msg_cnt_max) {
				if ((app.scr_msg_draw_chk >= 0
					&& app.scr_msg_draw_chk < 900) || moji_cnt == prev_moji_cnt) {
					if (app.scr_msg_draw_chk != 0 && app.scr_msg_draw_chk > 4) {
						app.scr_msg_draw_chk = 4;
					}
				}
			}
		}
		// Whatever uin_cnt holds after this frame's drawing calls becomes uin_cnt_copy, which the
		// next frame's choice layout and scr_window_chk read.
		app.uin_cnt_copy = app.uin_cnt;

		// The page cursor appears while waiting for a key with scr_hensu[7] at 0, all text
		// revealed, and no blocking effect. Its y moves through five steps via sysTim/4%5, so
		// sysTim 4 to 7 gives an offset of 1.
		if(app.scr_msg_wait==1 && app.scr_hensu[7]==0){
			if(app.efe_draw_flg == 0 ||
				(app.msg_null_flg==0 && (app.efe_draw_flg & 128)!=0) ||
				((app.efe_draw_flg & 128)!=0 && app.efe_draw_key_wait == 2))
			{
				if(!app.mov_next_flg && app.scr_msg_put_cnt == app.scr_msg_cnt_max){
					if (app.scr_tbox_msg_flg == 0) {
						draw_ptn(app,204,596 + screen_ofx,KEY_DIR_10 - screen_ofy+146 - KEY_DIR_SC_UP+app.sysTim/4%5);
					} else {
						draw_ptn(app,204,600, 572+app.sysTim/4%5);
					}
				}
			}
		}

		mes_chr_make_chk(app);

		// On reaching 0, the current text is copied to save_now_scr_msg for msg_rireki_set, after
		// which both arrays and the draw counters are reset.
		if(app.scr_msg_draw_chk != 0 && app.scr_msg_draw_chk > 0){
			--app.scr_msg_draw_chk;
			if(app.scr_msg_draw_chk == 0){
				for(i=0;i<4;i++){
					app.save_now_scr_msg[i] = app.now_scr_msg[i];
				}
				msg_rireki_set(app);
				for(i=0;i<4;i++){
					app.save_now_scr_msg[i] = app.now_scr_msg[i] = string.Empty;//とりあえずダブり防止用
				}
				app.scr_msg_draw_flg_cnt = 0;
				app.scr_msg_draw_flg_cnt_max = 0;
			}
		}

		setFont(0,KEY_DIR_10);//メッセージ用のフォントサイズを戻す
	} // scr_msg_draw

	void scr_msg_code_set(GameLib app){
		// Zeroes the per-message counters before passing each line to _code_drawString at
		// scr_msg_x/scr_msg_y, one fontHeight apart. While scr_msg_wait_time is positive, setting
		// i to 3 ends the loop and no line is sent. A slot's first nonempty pass uses 0xfffff and
		// marks scr_keep_msg_code_flg; later passes use 0xfffe.
		int i,len = 0;
		app.mes_fuki_cnt = 0;
		app.mes_flg_cnt = app.mes_hen_cnt = app.mes_befe_cnt = app.item_set_cnt = app.item_clr_cnt = app.top_msg_set_cnt = app.tefe_set_cnt = 0;

		for(i=0;i<3&&i<=app.scr_msg_line;i++){
			if( app.scr_msg_wait_time > 0 ){
				i=3;
			}else{
				app.cur_msg_len = (short)get_str_width(app.a_msg[i] + ""); //%C7の対応用
				if (app.scr_msg[i].IndexOf("%C7") >= 0) {
					app.cur_msg_len += KEY_DIR_31;
				}
				if (len == 0 && app.scr_keep_msg_code_flg[i] == 0 && app.scr_msg[i].Length > 0) {
					app.scr_keep_msg_code_flg[i] =1;
					_code_drawString(app, app.scr_msg[i], 0, 0xffff, app.scr_msg_x, app.scr_msg_y + i * app.fontHeight, 0, 0xfffff, 0, 0, 0);
				} else {
					_code_drawString(app, app.scr_msg[i], 0, 0xffff, app.scr_msg_x, app.scr_msg_y + i * app.fontHeight, 0, 0xfffe, 0, 0, 0);
				}
			}
		}
	} // scr_msg_code_set


	/* フラグ設定後の処理 */
	void scr_flg_set_analytics_achivement_chk(GameLib app,int idx,int fmem){
		int i;
		// Only the low byte is compared with fmem, the value before the write. The trophy is set
		// when a flag in 480 to 494 becomes 2 or 3 and all fifteen flags in that range are 2 or 3.
		int f = app.scr_flg[idx] & 255;
		if(f != fmem){
			if ((idx>=480)&&(idx<=494)) {
				if ((f == 2)||(f == 3)) {
					bool un_all_achivement = true;
					//このレンジでまだ達成条件が満たされていないものがあったら抜ける
					for (i = 480; i <=494; i++) {
						if ((app.scr_flg[i] != 2)&&(app.scr_flg[i] != 3)) {
							un_all_achivement = false;
							break;
						}
					}
					if (un_all_achivement) {
						scr_trophy_set(app,0,KEY_DIR_24);
					}
				}
			}
		}
	}


	void scr_flg_set(GameLib app,int idx,int data){
		// Flag 139 and the 400-and-up notification act before the write guard, so they run even
		// when the value is not stored. The notification fires whenever the stored flag is still
		// 0, including writes of 0.
		if(idx == 139){
			if (data != 0) {
				all_chr_ptn_set(app,USER_KEY_BUTTON_MAX);
			} else {
				all_chr_ptn_reset(app,USER_KEY_BUTTON_MAX);
			}
		}
		/* ストーリー進める度に通知 */
		if(idx >= 400){
			if(app.scr_flg[idx]==0){
				if (japan) {
					story_notify_req(app,"シナリオ進行","クエスト情報が更新されました。");
				} else {
					story_notify_req(app,"Main Scenario Progress","Quest information updated!");
				}
			}
		}
		// Values are stored only for KEY_DIR_23, KEY_DIR_13, the range from KEY_DIR_ANA_ALL4 to
		// 599, or any index while scr_unprotect_flg is 1.
		if(idx==KEY_DIR_23 || (idx >= KEY_DIR_ANA_ALL4 && idx <= 599) || idx == KEY_DIR_13 || app.scr_unprotect_flg ==1 ) {
			int fmem = (app.scr_flg[idx]&255);
			app.scr_flg[idx]=(sbyte)data;

			switch(idx){
			case 54:
				world_flg_ride_map_set(app,1,data);
				break;
			case 58:
				world_flg_ride_map_set(app,2,data);
				break;
			case 74:
				if(data != 0){
					fairy_init(app);
				}
				break;
			}

			// Writing 1 to flag 65 also sets KEY_DIR_17 to 2. Flag 62 at 2 with scr_hensu[299] at
			// or below 0 sets the airship offset to 96, clears flags 62 and 58, sets KEY_DIR_23 to
			// 2 and clears ride map 2 directly.
			switch(idx){
			case 65:
				world_flg_ride_map_set(app,3,data);
				if(data == 1){
					app.scr_flg[KEY_DIR_17] = 2;
				}
				break;
			case 62:	// イベント飛行船
				if(app.scr_flg[62]==2 && app.scr_hensu[299]<=0){
					app.air_ship_ofy = 96;
					app.scr_flg[62]=0;
					app.scr_flg[KEY_DIR_23] = 2;
					app.scr_flg[58] = 0;
					world_flg_ride_map_set(app,2,0);
				}
				break;
			}

			/* 条件判定 */
			scr_flg_set_analytics_achivement_chk(app,idx,fmem);
		} // if
		// sys_save[70] is set and saved once, the first time flag 435 is at least 1.
		if(app.scr_flg[435] >= 1 && app.sys_save[70] == 0){
			app.sys_save[70] = 1;
			data_idx_save(app,app.sys_save,0,0,SYS_KEY_BUTTON_ON);
		}
	} // scr_flg_set

	/* 数値変数設定後の処理 */
	void scr_hensu_set_analytics_achivement_chk(GameLib app,int idx,int hmem){
		// Analyticsで取れるProperty数が足りないので利用しない
	}

	void scr_hensu_set(GameLib app,int idx,int data){
		// Index 216 adds data to slots 10013 and 10014 and returns, with each capped at 9999; 9990
		// plus 20 stores 9999.
		if(idx == 216){
			app.scr_hensu[10013] = (short) (app.scr_hensu[10013] + (short)data);
			if( app.scr_hensu[10013]>=9999 ){
				app.scr_hensu[10013] = 9999;
			}
			app.scr_hensu[10014] = (short) (app.scr_hensu[10014] + (short)data);
			if( app.scr_hensu[10014]>=9999 ){
				app.scr_hensu[10014] = 9999;
			}
			return;
		}else if(idx == 5999){
			// Index 5999 only ever raises not_flip_cnt, keeping the larger of the two values.
			if(app.not_flip_cnt < data){//大きな値を優先.
				app.not_flip_cnt = (short)data;
			}
			return;
		}else if(idx == 5817){
			app.scr_hensu[idx] = (short)data;
		}
		// Indices 3996 to 3999 drive analytics and trophies. 3999 sends the staged value under
		// event data and records the check point even when data is 0. 3996 stores a trophy number
		// that 3997 then issues.
		if (idx == 3998) {
			code_analytics_value = data;
		} else if (idx == 3999) {
			if (data != 0) {
				if (code_analytics_value == 0) {
					code_analytics_value = 1;
				}
				analytics_send_idx(app, data, (long)code_analytics_value);
				code_analytics_value = 0;
			}
			// 到達地点登録
			analytics_check_point(app, data);
		} else if (idx == 3996) {
			// トロフィー番号保存
			code_trophy_num = data;
		} else if (idx == 3997) {
			// トロフィ発行
			scr_trophy_set(app, code_trophy_num, data);
		} else if (isRequestRewardBasedVideo(idx, data)) {
			// リワード広告表示リクエスト
			if (ChartboostMain.GetInstance () != null) {
				// The video is requested only when the instance exists, and data is stored either
				// way.
				ChartboostMain.GetInstance().RequestRewardBasedVideoDraw();
			}
			app.scr_hensu[idx] = (short)data;		// 別で情報格納用の疑似変数に入力しているので、その分
		} else if(idx == 9999){//特殊チェック用
			app.scr_unprotect_flg = (sbyte)data;
		} else if((idx>=KEY_DIR_4 && idx<=268)|| app.scr_unprotect_flg==1){
			//保護しているもの
			if((idx == 251 && data==0) || (idx==252 && data==0)){
				// Writing 0 to 251 or 252 moves the map to scr_hensu[299] and does not store the
				// 0.
				set_map_pos(app,app.scr_hensu[299]);//マップ移動
			}else if (idx == KEY_DIR_ANA_ALL && data == 9999) {
				// 隊員値計算
				int calc = 0;
				// Sums get_stat(app,1,i,2) over slots 0 to 5, dividing slot 0 by 10, and caps the
				// total at 30000 to fit a short. Slot 0 at 5000 plus five slots at 2000 gives
				// 10500.
				for(int i=0;i<6;i++){
					if(i==0){
						calc += get_stat(app,1,i,2)/10;
					}else{
						calc += get_stat(app,1,i,2);
					}
				}
				if(calc>30000){
					calc=30000;
				}
				app.scr_hensu[idx]=(short)calc;
			}else{
				// The old value goes to the hook, whose body is empty.
				var temp_val = app.scr_hensu[idx];
				app.scr_hensu[idx] = (short) data;
				scr_hensu_set_analytics_achivement_chk(app,idx,temp_val);
			}
		}
	} // scr_hensu_set

	void scr_eve_move_para_set(GameLib app,string menustr,string cp_str,char cod,int pcnt,int idxcnt,int pmax){
		// Reads numbers from menustr after str_num_idx until str_num_get leaves ')' in
		// str_end_cod. The first pmax values go into the table picked by cod and extra values are
		// read and dropped. 'V' puts the code itself in slot 0 and raises pmax by one. Afterwards
		// 'D' and 'U' write 0 or 1 into the slot after the last value read.
		int i=0;

		//4点先迄の移動に必要
		if(cod=='V'){
			//アドレス格納用
			app.wk_move_cmd_para[pcnt][idxcnt][i] = (short)cod;
			i++;
			pmax++;//アドレス分ふやす
		}

		app.str_num_idx++;
		app.str_end_cod = '\0';
		while(app.str_end_cod!=')'){
			int tp = str_num_get(app,menustr, app.str_num_idx,",)",0);
			if(i < pmax){
				switch(cod){
				case 'E':
					// The kind test reads slot 0, which is filled by the first value. For kind
					// KEY_DIR_3, the fourth value's shifted bytes fill slots 5 and 6; for kinds
					// KEY_DIR_SC_UP or 11, the third and fourth values' second bytes do. Every
					// value's low byte still lands in slot i.
					if (i == 3 && app.wk_move_efe_para[pcnt][0] == KEY_DIR_3) {//warp
						app.wk_move_efe_para[pcnt][5] = (sbyte)((tp>>8)&255);
						app.wk_move_efe_para[pcnt][6] = (sbyte)((tp>>KEY_DIR_2)&255);
					} else if (app.wk_move_efe_para[pcnt][0] == KEY_DIR_SC_UP || app.wk_move_efe_para[pcnt][0] == 11 ) {//set

						if (i == 2) {
							app.wk_move_efe_para[pcnt][5] = (sbyte)((tp>>8)&255);
						} else if (i == 3) {
							app.wk_move_efe_para[pcnt][6] = (sbyte)((tp>>8)&255);
						}
					}
					app.wk_move_efe_para[pcnt][i] = (sbyte)tp;
					break;
				case 'D':
				case 'F':
				case 'U':
					app.wk_move_fset_para[pcnt][idxcnt][i] = (short) tp;
					break;
				case 'H':
					app.wk_move_hset_para[pcnt][idxcnt][i] = (short) tp;
					break;
				case 'V':
					// Because i is already 1 here, only slot 1 receives a parsed value.
					if(i<2){
						app.wk_move_cmd_para[pcnt][idxcnt][i] = (short) tp;
					}
					break;
				}
			}
			i++;
		}

		//カンマ終わりかとじかっこで終わりかとる文字の保底用
		app.str_end_cod = cp_str[app.str_num_idx];
		app.str_num_idx++;

		switch(cod){
		case 'D':
			app.wk_move_fset_para[pcnt][idxcnt][i] = 0;
			break;
		case 'U':
			app.wk_move_fset_para[pcnt][idxcnt][i] = 1;
			break;
		}
	}

	int hensu_min_max_chk(int hikisu,int hiki){
		// The table holds rows of key, minimum and maximum. hiki is clamped by the row whose key
		// equals hikisu, and unmatched keys return it unchanged. Key -6 with 12000 gives 9999; key
		// -255 with 500 gives 999.
		int i,max = hensu_min_max_chk_tbl.Length / 3;

		for(i=0;i<max;i++){
			if(hensu_min_max_chk_tbl[(i*3)] == hikisu){
				if(hensu_min_max_chk_tbl[(i*3)+1]>hiki){
					hiki = hensu_min_max_chk_tbl[(i*3)+1];
				}else if(hensu_min_max_chk_tbl[(i*3)+2]<hiki){
					hiki = hensu_min_max_chk_tbl[(i*3)+2];
				}
				break;
			}
		}

		return hiki;
	}

	int _code_drawString2(GameLib app,string base_str, int x, int y, int col_num, int cen_flg, int bold_num) {
		//置き換え用　返り値はx座標(for swf)
		StringBuilder com_str = new StringBuilder(), draw_str = new StringBuilder();
		int ret;

		// Colour and outline colour are saved and restored around the draw, so the caller's state
		// is unchanged.
		int bk_col = shared_data.now_col;
		var huti_bak = app.huti_col;

		if (col_num > 9) {
			col_num = 9;
		}

		// com_str is what gets measured for width and draw_str is what gets drawn.
		del_com_str(app,com_str, draw_str, base_str);

		app.cur_msg_len = (short)get_str_width(com_str + ""); //%C7の対応用
		if (base_str.IndexOf("%C7")>=0) {
			app.cur_msg_len += KEY_DIR_31;
		}
		// Mode 2 centres by moving x left half the measured width and then draws as uncentred; a
		// 120-pixel string at x 300 starts at 240.
		if(cen_flg==2){
			x -= app.cur_msg_len / 2;
			cen_flg=0;
		}
		ret = _code_drawString(app,(draw_str + ""), 0, 0xffff, x, y,
			bold_num << KEY_DIR_SC_UP | col_num << 8 | (cen_flg & 1), 0xffff, 0,0,0);


		__setColor(app,bk_col);
		setHutiColor(app,huti_bak);

		return ret;
	}

	int get_put_flg(int cen_flg, int col_num=0, int bold_num=0, int put_flg=0) {
		// Packs the flags as _code_drawString2 does and adds bit 0 of put_flg at bit KEY_DIR_1.
		// Centre 1 with colour 3 gives (3<<8)|1 = 769.
		return (((put_flg & 1) << KEY_DIR_1) | (bold_num << KEY_DIR_SC_UP) | (col_num << 8) | (cen_flg & 1));
	}


}
