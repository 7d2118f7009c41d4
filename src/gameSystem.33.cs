public partial class gameSystem
{
	/// <summary>
	/// Draws one frame of the paid-shop menu: the top list of shop options, the item-shop steps,
	/// the lottery screens, the point purchase and refresh prompts, and the review prompt. It
	/// changes no game data, apart from two fields of app. It picks what to show from the selection
	/// state in app: selSys picks the top list or a sub-screen, and then selGrp and selItm pick the
	/// page and its step. Besides drawing, it registers touch areas with sys_key_req and
	/// draw_win_cur_area, so input handling elsewhere depends on the key codes and rectangles it
	/// sets each frame. When title_jump is set, the layout moves up and the status panels are
	/// skipped. The two fields it writes are app.menu_ret_posy_ofs, set to 70 in that title layout,
	/// and app.not_flip_cnt, set to 1 when a lottery result is being skipped.
	/// </summary>
	private void kakin_menu_draw(gameSystem.GameLib app, int flg)
	{
		// Extra vertical shift, added to most y positions, when the menu is opened from the title
		// screen; it stays 0 otherwise.
		int jump_ofs = 0;
		// Icon pattern pairs for the top rows: row r reads entries r*2 and r*2+1, and -1 means no
		// icon. As the table stands, only row 4 (entries 8 and 9) has icons, so the review row is
		// the only one that gets one on each side of its text.
		int[] menu_icon_tbl = new int[10]
		{
			-1,
			-1,
			-1,
			-1,
			-1,
			-1,
			-1,
			-1,
			481,
			481
		};
		// Paging state shared by both swipe renderers below: page_dir becomes -1 for the neighbour
		// page when the drag offset is positive, and page_cnt becomes 2 while a drag is in
		// progress so that the neighbour page is drawn too.
		int page_dir = 1;
		int page_cnt = 1;
		string[] menu_str = new string[5]
		{
			"アイテムを購入する",
			"ふくびき生成に挑戦！！",
			"広告の消去、LPPを購入する",
			"「広告消去」購入の復元/LPP情報の更新",
			"レビューを投稿する"
		};
		string[] e_menu_str = new string[5]
		{
			"Buy item",
			"Play the Lottery!",
			"Buy Ad Eliminator/Buy points",
			"Restore Ad Eliminator purchase/Update LPP information",
			"Submit review"
		};
		// Help text for the top list, three lines per row: row g uses entries g*3, g*3+1 and
		// g*3+2, so row 2 (LPP purchase) shows entries 6, 7 and 8. Empty entries keep every row at
		// exactly three lines.
		string[] menu_help_str = new string[15]
		{
			"LPPを使用してアイテムを購入します。",
			string.Empty,
			string.Empty,
			"LPPやふくびきチケットを使用して",
			"強力な武器や防具を自動で手に入れることができます。",
			string.Empty,
			"LPPの購入はこちらから行えます。",
			"LPPの購入は有料コンテンツです。",
			string.Empty,
			"LPP購入後に、反映されていない場合は",
			"こちらから情報取得のため通信を行ってください。",
			"未反映のLPPがあればアプリへ反映させます。",
			"Google Playにアクセスします。",
			string.Empty,
			string.Empty
		};
		// English counterpart of menu_help_str with the same three-lines-per-row layout, so both
		// tables must keep the same length and order.
		string[] e_menu_help_str = new string[15]
		{
			"Use LPP (Lapis Points) to purchase an item.",
			string.Empty,
			string.Empty,
			"Various equipment can be won playing Lottery",
			"through the use of Tickets or LPP.",
			string.Empty,
			"LPP purchases can be made here.",
			"LPP purchases are paid download content.",
			string.Empty,
			"If a purchase is not reflected, tapping this",
			"will transmit the relevant information in",
			"order for it to be listed in the application.",
			"Accesses Google Play.",
			string.Empty,
			string.Empty
		};
		string[] review_str = new string[2]
		{
			"レビューを書く",
			"戻る"
		};
		string[] e_review_str = new string[2]
		{
			"Write a review",
			"Return"
		};
		// Labels for the lottery page buttons: entries 0 and 1 are the two buttons along the
		// bottom of the main lottery page, and entries 2 and 3 are the single and multi play
		// buttons used by the text-button category.
		string[] gatya_btn_str = new string[4]
		{
			"説明",
			"リスト",
			"ふくびきチケット1枚で1回挑戦！",
			"ふくびきチケット10枚で11回挑戦！"
		};
		string[] e_gatya_btn_str = new string[4]
		{
			"Rules",
			"List: ",
			"Use 1 Ticket to play once!",
			"Use 10 Tickets to play 11 times!"
		};
		// Top of the content window. The title-screen layout below moves it up by 180, which gives
		// 108.
		int base_y = 288;
		int title_ofs = 180;
		// Bit 4096 of flg suppresses the whole menu for this call, before any drawing or touch
		// registration happens.
		if ((flg & 4096) != 0)
			return;
		// Title-screen layout: the title drops from y 58+180+0=238 to 58+0+70=128, and base_y
		// drops from 288 to 108. menu_ret_posy_ofs is stored on app for code outside this method.
		if (app.title_jump != 0)
		{
			jump_ofs = 70;
			app.menu_ret_posy_ofs = 70;
			title_ofs = 0;
			base_y -= 180;
		}
		// Background, title and main window are drawn first, so every later panel and text lands
		// on top of them.
		this.draw_menu_back(app);
		this.menu_title_draw(app, 88, 58 + title_ofs + jump_ofs);
		this.window_draw(app, KEY_DIR_SC_UP, base_y + jump_ofs, 616, 518, 1, 0, 100);
		// The status panels, the ticket counter and the early exits below apply only outside the
		// title-screen layout.
		if (app.title_jump == 0)
		{
			// The time, gold and party panels are hidden on shop type 2 and in system phase
			// KEY_DIR_13.
			if (app.kakin_shop_flg != 2 && app.sys_menu_pha != KEY_DIR_13)
			{
				this.time_gold_draw(app, 0, 0);
				this.party_stat_draw(app, -1, -1, 0, 0, 0, 1);
			}
			if (app.scr_hensu[277] != 9)
			{
				// Decides whether the ticket counter may appear. In shop type 1 this needs either
				// no lottery mode, or the lottery group in a sub-screen other than the rules
				// (selItm 3) and the list (selItm 4). In shop type 0 it needs mnuFlg to be clear.
				// The counter is also skipped while a swipe is under way (menu_pos_add_x nonzero).
				if (app.kakin_shop_flg == 1 && (app.kakin_gatya_flg == 0 || app.selGrp == 1 && app.selItm != 4 && app.selItm != 3 && app.selSys != 0) || app.kakin_shop_flg == 0 && app.mnuFlg == 0)
				{
					if (app.selGrp == 1 && app.kakin_gatya_flg != 0 && app.menu_pos_add_x == 0)
					{
						int gatya_type = 1;
						// The category of the current lottery page picks the counter. Category 2
						// shows the count of item 479 in inventory, and otherwise the premium
						// ticket count is shown, but only when there is at least one ticket and no
						// first-play event.
						if (this.gatya_category_tbl[gatya_type, app.itemIdxSta] == 2)
						{
							this.window_draw(app, 460, base_y + 6, 162, KEY_DIR_31, 8, 0, 100);
							this.draw_ptn(app, 11, 516, base_y + 6 + 6);
							this.__setColor(app, 16777215);
							if (japan)
							{
								this.setFont(0, 14);
								this.drawString_sub(app, "ふくびき", 465, base_y + 6 + 6, 8);
								this.setFont(0, KEY_DIR_10);
								// The ticket count is drawn as a number pattern right-aligned near
								// x 568, and the unit suffix follows at x 586.
								this.draw_kazu_ptn(app, this.get_have_item_num(app, 479, 0, 0), 1, 568, base_y + 6 + 14, 0, 0, 0, 16777215);
								this.drawString_sub(app, "枚", 586, base_y + 6 + 10, 8);
							}
							else
							{
								this.setFont(0, 14);
								this.drawString_sub(app, "Tickets: ", 465, base_y + 6 + 6, 8);
								this.setFont(0, KEY_DIR_10);
								this.draw_kazu_ptn(app, this.get_have_item_num(app, 479, 0, 0), 1, 568, base_y + 6 + 14, 0, 0, 0, 16777215);
								this.drawString_sub(app, " ", 586, base_y + 6 + 10, 8);
							}
						}
						else if (this.GetTicket(app) > 0 && app.gatya_event_flg == 0)
						{
							this.window_draw(app, 460, base_y + 6, 162, KEY_DIR_31, 8, 0, 100);
							this.draw_ptn(app, 10, 516, base_y + 6 + 6);
							this.__setColor(app, 16777215);
							this.setFont(0, 14);
							if (japan)
								this.drawString_sub(app, "プレミアム", 465, base_y + 6 + 6, 8);
							else
								this.drawString_sub(app, "Premium Tickets: ", 465, base_y + 6 + 6, 8);
							this.setFont(0, KEY_DIR_10);
							// Negative ticket counts are clamped to 0 before drawing; the branch
							// condition has already required a positive count, so this only guards
							// the draw call.
							int ticket_num = this.GetTicket(app);
							if (ticket_num < 0)
								ticket_num = 0;
							this.draw_kazu_ptn(app, ticket_num, 1, 568, base_y + 6 + 14, 0, 0, 0, 16777215);
							if (japan)
								this.drawString_sub(app, "枚", 586, base_y + 6 + 10, 8);
							else
								this.drawString_sub(app, " ", 586, base_y + 6 + 10, 8);
						}
					}
				}
			}
			// Cases where the header and panels are all this frame needs: shop type 0 with a menu
			// open, shop types 2 and 3, or the first step of the lottery page opened directly from
			// the top list.
			if (app.kakin_shop_flg == 0 && app.mnuFlg != 0 || app.kakin_shop_flg == 2 || app.kakin_shop_flg == 3 || app.selGrp == 1 && app.selItm == 0 && app.selSys == 0 && app.kakin_gatya_flg > 0)
				return;
		}
		// selSys 0 is the top-level shop list; selSys 1 is the sub-screen for the row chosen
		// there.
		if (app.selSys == 0)
		{
			// Until sys_save[KEY_DIR_ASTER] is set, a three-paragraph notice with an OK button is
			// shown instead of the list.
			if (app.sys_save[KEY_DIR_ASTER] == 0)
			{
				this.__setColor(app, 16777215);
				this.setShadowColor(app, 0);
				// A width of ushort.MaxValue is passed so the message is not wrapped by the width
				// limit.
				int msg_width = (int) ushort.MaxValue;
				int msg_x = 320;
				int msg_y = base_y + 90;
				int size = this.font_size + 2;
				// Paragraph spacing fits three text lines plus 10 pixels: if font_size were 20,
				// size would be 22 and each paragraph would start 22*3+10 = 76 pixels below the
				// previous one.
				int msg_step = size * 3 + 10;
				int put_flg = this.get_put_flg(1, 0, 0, 0);
				if (japan)
				{
					this._code_drawString(app, this.kakinShopMessageTable[0], 0, (int) ushort.MaxValue, msg_x, msg_y + msg_step * 0, put_flg, (int) ushort.MaxValue, size, msg_width, 0);
					this._code_drawString(app, this.kakinShopMessageTable[1], 0, (int) ushort.MaxValue, msg_x, msg_y + msg_step * 1, put_flg, (int) ushort.MaxValue, size, msg_width, 0);
					this._code_drawString(app, this.kakinShopMessageTable[2], 0, (int) ushort.MaxValue, msg_x, msg_y + msg_step * 2, put_flg, (int) ushort.MaxValue, size, msg_width, 0);
				}
				else
				{
					this._code_drawString(app, this.e_kakinShopMessageTable[0], 0, (int) ushort.MaxValue, msg_x, msg_y + msg_step * 0, put_flg, (int) ushort.MaxValue, size, msg_width, 0);
					this._code_drawString(app, this.e_kakinShopMessageTable[1], 0, (int) ushort.MaxValue, msg_x, msg_y + msg_step * 1, put_flg, (int) ushort.MaxValue, size, msg_width, 0);
					this._code_drawString(app, this.e_kakinShopMessageTable[2], 0, (int) ushort.MaxValue, msg_x, msg_y + msg_step * 2, put_flg, (int) ushort.MaxValue, size, msg_width, 0);
				}
				// The OK button is registered with key code 14, the same code the first button of
				// the other confirm screens uses.
				this.draw_win_cur_area(app, 138, base_y + 374, 364, 80, 16400, 3, 100, 14L);
				this.__setColor(app, 16776960);
				if (japan)
					this.drawString_sub(app, "ＯＫ", 320, base_y + 374 + KEY_DIR_14, 9);
				else
					this.drawString_sub(app, "OK", 320, base_y + 374 + KEY_DIR_14, 9);
			}
			else
			{
				// Stretches pattern 310 horizontally to 606 pixels by dividing 606 by its native
				// width; a 303-pixel-wide pattern would be scaled by 2.0.
				this.draw_ptn_sub2f(app, 310, KEY_DIR_2, base_y + 122, 606f / (float) this.get_ptn_width(app, 310), 1f, 0, 100, 100, 0, 0, 0, 0, 0, 0);
				// The row count comes from app.selMax, while the label tables hold five entries. A
				// count of exactly 5 switches to the tighter KEY_DIR_ANA_ALL spacing so that all
				// five rows fit.
				int row_max = app.selMax;
				int row_step = row_max != 5 ? 70 : KEY_DIR_ANA_ALL;
				int row_top = base_y + 172;
				int row = 0;
				while (row < row_max)
				{
					int row_y = row_top + row * row_step;
					int win_flg = KEY_DIR_2;
					int cur_type = 2;
					this.__setColor(app, 16777215);
					int alpha = 100;
					this.setShadowColor(app, 0);
					// The row matching selGrp gets the highlight flag 16384, the highlight colour
					// and cursor type 3.
					if (row == app.selGrp)
					{
						win_flg |= 16384;
						this.__setColor(app, 16776960);
						cur_type = 3;
					}
					// Once the stored LPP value reaches 15000, the purchase row (row 2) is drawn
					// dimmed at alpha KEY_DIR_ANA_ALL. Its highlight bit is kept so the cursor can
					// still sit on it.
					if (row == 2 && this.sint_get(app, app.kakin_hensu, 0) >= 15000)
					{
						this.__setColor(app, 9737364);
						win_flg = KEY_DIR_2 | win_flg & 16384;
						alpha = KEY_DIR_ANA_ALL;
					}
					// Each row binds key code 14+row. While a dialog or the ad-purchase check is
					// active, 0 is passed instead, and the rows are drawn without their own codes.
					this.draw_win_cur_area(app, KEY_DIR_24, row_y, 562, KEY_DIR_ANA_ALL3, win_flg, cur_type, alpha, app.dialogFlg != 0 || app.koukoku_buy_chk != 0 ? 0L : (long) (14 + row));
					if (japan)
						this.drawString_sub(app, menu_str[row], 320, row_y + 14, 9);
					else
						this.drawString_sub(app, e_menu_str[row], 320, row_y + 14, 9);
					string row_text = !japan ? e_menu_str[row] : menu_str[row];
					// Icons sit 10 pixels outside each end of the centred label: half the label
					// width from str_getWidth is subtracted for the left icon and added for the
					// right icon, with the left side also moved back by KEY_SENSOR_INIT.
					if (menu_icon_tbl[row * 2] != -1)
					{
						// Row 2 has its own icon size (130) and vertical offset, while other rows
						// use 80.
						if (row == 2)
						{
							this.draw_ptn_sub(app, menu_icon_tbl[row * 2], 480 - this.str_getWidth(row_text) / 2 - KEY_SENSOR_INIT - 10, row_y + KEY_DIR_4, 130, 130, 0);
							this.draw_ptn_sub(app, menu_icon_tbl[row * 2 + 1], 480 + this.str_getWidth(row_text) / 2 + 10, row_y + KEY_DIR_4, 130, 130, 0);
						}
						else
						{
							this.draw_ptn_sub(app, menu_icon_tbl[row * 2], 480 - this.str_getWidth(row_text) / 2 - KEY_SENSOR_INIT - 10, row_y + KEY_DIR_SC_UP, 80, 80, 0);
							this.draw_ptn_sub(app, menu_icon_tbl[row * 2 + 1], 480 + this.str_getWidth(row_text) / 2 + 10, row_y + KEY_DIR_SC_UP, 80, 80, 0);
						}
					}
					++row;
				}
				this.__setColor(app, 16777215);
				this.setShadowColor(app, 0);
				// On the purchase row with 15000 or more LPP, the normal help text is replaced by
				// a notice to use up LPP first, matching the dimmed row above.
				if (app.selGrp == 2 && this.sint_get(app, app.kakin_hensu, 0) >= 15000)
				{
					int help_y = base_y + KEY_DIR_2;
					int line_h = KEY_DIR_22;
					if (japan)
					{
						this.drawString_sub(app, "LPPの所持制限を超えています。", 320, help_y, 9);
						this.drawString_sub(app, "LPPを消費した後、新たにLPPを", 320, help_y + line_h, 9);
						this.drawString_sub(app, "ご購入ください。", 320, help_y + line_h * 2, 9);
					}
					else
					{
						this.drawString_sub(app, "You have too many LPP (Lapis Points)!", 320, help_y, 9);
						this.drawString_sub(app, "Please use some before trying to purchase more.", 320, help_y + line_h, 9);
						this.drawString_sub(app, " ", 320, help_y + line_h * 2, 9);
					}
				}
				else
				{
					int help_y = base_y + KEY_DIR_2;
					int line_h = KEY_DIR_22;
					// First help line for the highlighted row, taken from slot selGrp*3.
					if (japan)
						this.drawString_sub(app, menu_help_str[app.selGrp * 3], 320, help_y, 9);
					else
						this.drawString_sub(app, e_menu_help_str[app.selGrp * 3], 320, help_y, 9);
					// For rows 2 and up, the second and third help lines use a different colour,
					// which is set before those two lines are drawn.
					if (app.selGrp > 1)
						this.__setColor(app, 16775047);
					if (japan)
					{
						this.drawString_sub(app, menu_help_str[app.selGrp * 3 + 1], 320, help_y + line_h, 9);
						this.drawString_sub(app, menu_help_str[app.selGrp * 3 + 2], 320, help_y + line_h * 2, 9);
					}
					else
					{
						this.drawString_sub(app, e_menu_help_str[app.selGrp * 3 + 1], 320, help_y + line_h, 9);
						this.drawString_sub(app, e_menu_help_str[app.selGrp * 3 + 2], 320, help_y + line_h * 2, 9);
					}
				}
			}
		}
		else if (app.selSys == 1)
		{
			// Item shop (group 0): selItm 0 is the notice before shopping, 1 is buy or quit, 5 is
			// the save confirmation and 6 is the cancelled-save result.
			if (app.selGrp == 0)
			{
				if (app.selItm == 0)
				{
					// Point purchases only take effect after saving, so this step states that
					// before the button leads on to the purchase screen.
					this.window_draw(app, 6, 192, 948, 62, 4, 1, 100);
					this.__setColor(app, 16777215);
					if (japan)
					{
						this.drawStringCenter("LPPでの買い物終了後", 320, 200);
						this.drawStringCenter("データのセーブが必要となります｡", 320, 224);
					}
					else
					{
						this.drawStringCenter("Point purchases will be confirmed once saved.", 320, 200);
						this.drawStringCenter(" ", 320, 224);
					}
					int flip = 16400;
					// One full-width button with key code 14, the same code used by the first
					// choice on the other steps.
					this.draw_win_cur_area(app, 138, 320, 684, 80, flip, 3, 100, 14L);
					this.__setColor(app, 16776960);
					this.setShadowColor(app, 0);
					if (japan)
						this.drawString_sub(app, "買い物画面へ進む", 480, 348, 9);
					else
						this.drawString_sub(app, "Proceed to purchase screen", 480, 348, 9);
				}
				else if (app.selItm == 1)
				{
					string[] shop_str = new string[2]
					{
						"アイテム購入",
						"買い物終了"
					};
					string[] e_shop_str = new string[2]
					{
						"Buy items",
						"Quit shopping"
					};
					int ask = 0;
					// Two stacked choices, 90 pixels apart, bound to key codes 14 and 15; the one
					// matching selAsk is highlighted.
					while (ask < 2)
					{
						int cur_type = 0;
						int win_flg = KEY_DIR_2;
						this.__setColor(app, 16777215);
						this.setShadowColor(app, 0);
						if (app.selAsk == ask)
						{
							this.__setColor(app, 16776960);
							win_flg |= 16384;
							cur_type = 3;
						}
						this.draw_win_cur_area(app, 138, 270 + ask * 90, 684, 80, win_flg, cur_type, 100, (long)(14 + ask));
						if (japan)
							this.drawString_sub(app, shop_str[ask], 480, 298 + ask * 90, 9);
						else
							this.drawString_sub(app, e_shop_str[ask], 480, 298 + ask * 90, 9);
						++ask;
					}
				}
				else if (app.selItm == 5)
				{
					this.__setColor(app, 16777215);
					if (japan)
					{
						this.drawStringCenter("現在のデータをセーブします｡", 320, 150);
						// Choosing No here discards every purchase made in this session, which is
						// why the text says so in the middle of the prompt.
						this.drawStringCenter("｢いいえ｣を選ぶと購入結果は", 320, 280);
						this.drawStringCenter("全てキャンセルされます。\u3000", 320, 304);
					}
					else
					{
						this.drawStringCenter("Save the current game data?", 320, 150);
						this.drawStringCenter("Selecting ”No” will cancel the current purchase.", 320, 280);
						this.drawStringCenter(" ", 320, 304);
					}
					int ask = 0;
					while (ask < 2)
					{
						int cur_type = 0;
						int win_flg = KEY_DIR_2;
						this.__setColor(app, 16777215);
						this.setShadowColor(app, 0);
						if (app.selAsk == ask)
						{
							this.__setColor(app, 16776960);
							win_flg |= 16384;
							cur_type = 3;
						}
						this.draw_win_cur_area(app, 138, 370 + ask * 90, 684, 80, win_flg, cur_type, 100, (long)(14 + ask));
						// The answer labels are read in reverse (ask_str[1-ask]), so button 0
						// shows entry 1 of the shared yes/no table and button 1 shows entry 0.
						if (japan)
							this.drawString_sub(app, gameSystem.ask_str[1 - ask], 480, 398 + ask * 90, 9);
						else
							this.drawString_sub(app, gameSystem.e_ask_str[1 - ask], 480, 398 + ask * 90, 9);
						++ask;
					}
				}
				else if (app.selItm == 6)
				{
					if (japan)
					{
						this.__setColor(app, 16777215);
						this.drawStringCenter("データのセーブを", 320, 150);
						this.drawStringCenter("キャンセルしました｡", 320, 174);
						this.__setColor(app, 16776960);
						// The cancelled-purchase lines use put type 5 with an outline colour set
						// through setHutiColor, unlike the centred lines above.
						this.setHutiColor(app, 0);
						int put_type = 5;
						this.drawString_sub(app, "アイテムの購入は", 320, 250, put_type);
						this.drawString_sub(app, "キャンセルされました｡", 320, 274, put_type);
					}
					else
					{
						this.__setColor(app, 16777215);
						this.drawStringCenter("Data save canceled.", 320, 150);
						this.drawStringCenter(" ", 320, 174);
						this.__setColor(app, 16776960);
						this.setHutiColor(app, 0);
						int put_type = 5;
						this.drawString_sub(app, "Item purchase canceled.", 320, 250, put_type);
						this.drawString_sub(app, " ", 320, 274, put_type);
					}
					this.draw_win_cur_area(app, 138, 420, 684, 80, 16400, 3, 100, 14L);
					this.__setColor(app, 16776960);
					this.setHutiColor(app, 0);
					if (japan)
						this.drawString_sub(app, "購入選択画面に戻る", 480, 448, 5);
					else
						this.drawString_sub(app, "Return to selection screen", 480, 448, 5);
				}
			}
			else if (app.selGrp == 1)
			{
				// Lottery group. selItm 8 draws nothing here; every other step shares help_y,
				// which starts 110 minus KEY_DIR_ANA_ALL below base_y.
				if (app.selItm != 8)
				{
					int help_y = base_y + 110 - KEY_DIR_ANA_ALL;
					// gatya_type is fixed at 1, so gatya_category_tbl is always read on its second
					// row, and the category decides text, buttons and prices.
					int gatya_type = 1;
					// Rules page: the help table is chosen by the category of page itemIdxSta (0,
					// 1, or any other value), and lines are spaced KEY_DIR_16 apart.
					if (app.selItm == 3)
					{
						this.__setColor(app, 16777215);
						this.setShadowColor(app, 0);
						if (this.gatya_category_tbl[gatya_type, app.itemIdxSta] == 0)
						{
							int line;
							if (japan)
							{
								line = 0;
								while (line < this.gatya_help.Length)
								{
									this.drawString_sub(app, this.gatya_help[line], 320, help_y + line * KEY_DIR_16, 9);
									++line;
								}
							}
							else
							{
								line = 0;
								while (line < this.e_gatya_help.Length)
								{
									this.drawString_sub(app, this.e_gatya_help[line], 320, help_y + line * KEY_DIR_16, 9);
									++line;
								}
							}
							// During the first-play event, a note about the boosted draw is added
							// under the rules. Its y offset is 420 for category 0 and 300 for the
							// other two categories, matching their help lengths.
							if (app.gatya_event_flg != 0)
							{
								this.__setColor(app, 16776960);
								if (japan)
									this.drawString_sub(app, "初回サービスの【強化ふくびき】ではレアのアイテムしか当たりません。", 320, help_y + 420, 9);
								else
									this.drawString_sub(app, "When first playing the Lottery, only rare items are won.", 320, help_y + 420, 9);
							}
						}
						else if (this.gatya_category_tbl[gatya_type, app.itemIdxSta] == 1)
						{
							int line;
							if (japan)
							{
								line = 0;
								while (line < this.gatya_ace_help.Length)
								{
									this.drawString_sub(app, this.gatya_ace_help[line], 320, help_y + line * KEY_DIR_16, 9);
									++line;
								}
							}
							else
							{
								line = 0;
								while (line < this.e_gatya_ace_help.Length)
								{
									this.drawString_sub(app, this.e_gatya_ace_help[line], 320, help_y + line * KEY_DIR_16, 9);
									++line;
								}
							}
							if (app.gatya_event_flg != 0)
							{
								this.__setColor(app, 16776960);
								if (japan)
									this.drawString_sub(app, "初回サービスの【強化ふくびき】ではレアのアイテムしか当たりません。", 320, help_y + 300, 9);
								else
									this.drawString_sub(app, "When first playing the Lottery, only rare items are won.", 320, help_y + 300, 9);
							}
						}
						else
						{
							int line;
							if (japan)
							{
								line = 0;
								while (line < this.gatya_free_help.Length)
								{
									this.drawString_sub(app, this.gatya_free_help[line], 320, help_y + line * KEY_DIR_16, 9);
									++line;
								}
							}
							else
							{
								line = 0;
								while (line < this.e_gatya_free_help.Length)
								{
									this.drawString_sub(app, this.e_gatya_free_help[line], 320, help_y + line * KEY_DIR_16, 9);
									++line;
								}
							}
							if (app.gatya_event_flg != 0)
							{
								this.__setColor(app, 16776960);
								if (japan)
									this.drawString_sub(app, "初回サービスの【強化ふくびき】ではレアのアイテムしか当たりません。", 320, help_y + 300, 9);
								else
									this.drawString_sub(app, "When first playing the Lottery, only rare items are won.", 320, help_y + 300, 9);
							}
						}
					}
					else if (app.selItm == 4)
					{
						int page_max = app.mnuMax;
						if (app.menu_flick_jump_idx >= 0)
							this.page_window_draw(app, 320, base_y + KEY_DIR_20, KEY_DIR_10, KEY_DIR_26, page_max, app.menu_flick_jump_idx, 0, 640);
						else
							this.page_window_draw(app, 320, base_y + KEY_DIR_20, KEY_DIR_10, KEY_DIR_26, page_max, app.itemIdxSta, app.menu_pos_add_x, 640);
						int page_x = 0;
						int page_y = 0;
						// Covers the whole screen with the drag area so that swipes anywhere on
						// the screen move the pages.
						this.drag_area_set(0, -this.screen_ofx, -this.screen_ofy, this.screen_width, this.screen_height, 0, 0, 0, 0, 0, 0, 0, 0);
						// While a page is being dragged, queued drawing is flushed and the 2D
						// state is reset with a camera offset and no clipping. page_cnt 2 then
						// lets the loop draw the neighbour page next to the current one.
						if (app.menu_pos_add_x != 0)
						{
							this.req_flush(1);
							this.g2d_req_init(this.layer_zoom[this.cam_layer], (float) (page_x + this.screen_ofx), (float) (page_y - this.screen_ofy), 640f, 960f, 320f, 480f);
							this.clip_enable_flg = false;
							page_x -= this.screen_ofx;
							page_y -= this.screen_ofy;
							page_cnt = 2;
						}
						this.__setColor(app, 16777215);
						this.setShadowColor(app, 0);
						int page_idx = app.itemIdxSta;
						// Page 0 is the current page at the drag offset. Page 1 is the neighbour:
						// with menu_pos_add_x = 100, page_dir becomes -1, so page 1 is drawn at
						// 100-640 = -540 and shows index itemIdxSta-1. A pending flick jump
						// overrides that index.
						for (int page = 0; page < page_cnt; ++page)
						{
							int left_x = page_x + app.menu_pos_add_x;
							if (page != 0 && app.menu_pos_add_x > 0)
								page_dir = -1;
							if (app.menu_flick_jump_idx >= 0 && page > 0)
								page_idx = app.menu_flick_jump_idx;
							else
								page_idx = page_idx + page * page_dir;
							int x1 = left_x + 640 * (page * page_dir);
							int y1 = page_y;
							// The category check here reads app.selEqu rather than the page index.
							// Category 1 takes the else branch, which shows growth boards and
							// reads another rate table.
							if (this.gatya_category_tbl[gatya_type, app.selEqu] != 1)
							{
								int price_row = 0;
								int line = 0;
								int item_ofs = 0;
								int rare = 0;
								// shop_price_list holds one item count per rarity, and
								// have_item_list stores the candidates rarity by rarity. The loop
								// sums the counts before this page to find its first entry: with
								// counts 3 and 5 and page_idx 1, item_ofs ends at 3 and rare at 1.
								for (; rare < page_idx; ++rare)
									item_ofs += (int) app.shop_price_list[rare];
								// price_row is 0 and rare now equals page_idx, so this reads the
								// item count of the current rarity. A rarity with no items draws
								// nothing at all, not even its header.
								if ((int) app.shop_price_list[price_row * 4 + rare] > 0)
								{
									this.__setColor(app, 16777215);
									this.setFont(0, KEY_DIR_18);
									if (japan)
										this.drawString_sub(app, "【手に入るアイテム】", x1 + 320, y1 + base_y + 80, 9);
									else
										this.drawString_sub(app, "【Items: 】", x1 + 320, y1 + base_y + 80, 9);
									this.__setColor(app, 16776960);
									string rare_name = !japan ? this.e_gatya_rare_str_tbl[rare] : this.gatya_rare_str_tbl[rare];
									// In category 0 the rarity name is read one slot further on,
									// the same +1 shift the result screen uses when
									// kakin_gatya_flg is not 1.
									if (this.gatya_category_tbl[gatya_type, app.selEqu] == 0)
									{
										if (japan)
											rare_name = this.gatya_rare_str_tbl[rare + 1];
										else
											rare_name = this.e_gatya_rare_str_tbl[rare + 1];
									}
									// The chance of this rarity comes from gatya_rare_tbl[0] for
									// the selected option selOpt and is formatted by
									// get_str_small_num.
									if (japan)
										this.drawString_sub(app, rare_name + "の出現確率【" + this.get_str_small_num(app, this.gatya_rare_tbl[0][app.selOpt][rare], 1) + "％】", x1 + 320, y1 + base_y + 80 + KEY_DIR_26, 9);
									else
										this.drawString_sub(app, rare_name + "Rate: 【" + this.get_str_small_num(app, this.gatya_rare_tbl[0][app.selOpt][rare], 1) + "％】", x1 + 320, y1 + base_y + 80 + KEY_DIR_26, 9);
									// line counts grid cells, two per row. Starting at 2 makes the
									// first item row 1, column 0, and the KEY_DIR_16 subtracted
									// from y moves that row up one line.
									line += 2;
									this.__setColor(app, 16777215);
									this.setFont(0, KEY_DIR_10);
									int item;
									// Each record in have_item_list is 7 wide, and its first value
									// is the item id. With item_ofs 3, the items are read at
									// indexes 21, 28, 35 and so on.
									for (item = 0; item < (int) app.shop_price_list[price_row * 4 + rare]; ++item)
									{
										// line % 2 picks the column (the right one is 240 pixels
										// over) and line / 2 picks the row, so the names fill two
										// columns left to right.
										if (japan)
											this.drawString_sub(app, gameSystem.item_nam_tbl[(int) app.have_item_list[item_ofs * 7 + item * 7]], x1 + KEY_DIR_SC_UP + 88 + line % 2 * 240, y1 + base_y + 170 - KEY_DIR_16 + line / 2 * KEY_DIR_16, 8);
										else
											this.drawString_sub(app, gameSystem.e_item_nam_tbl[(int) app.have_item_list[item_ofs * 7 + item * 7]], x1 + KEY_DIR_SC_UP + 88 + line % 2 * 240, y1 + base_y + 170 - KEY_DIR_16 + line / 2 * KEY_DIR_16, 8);
										++line;
									}
									item_ofs += item;
									this.setFont(0, KEY_DIR_10);
									// Rounds line up to an even number so any following block
									// would start on a new row; 5 becomes 6.
									line = (line + 1) / 2 * 2;
								}
							}
							else
							{
								int price_row = 0;
								int line = 0;
								int item_ofs = 0;
								int red_board = 0;
								int rare = 0;
								for (; rare < page_idx; ++rare)
									item_ofs += (int) app.shop_price_list[rare];
								if ((int) app.shop_price_list[price_row * 4 + rare] > 0)
								{
									this.__setColor(app, 16777215);
									this.setFont(0, KEY_DIR_18);
									if (japan)
										this.drawString_sub(app, "【手に入るアイテム】", x1 + 320, y1 + base_y + 80, 9);
									else
										this.drawString_sub(app, "【Items: 】", x1 + 320, y1 + base_y + 80, 9);
									this.__setColor(app, 16776960);
									string rare_name = !japan ? this.e_gatya_rare_str_tbl[rare + 1] : this.gatya_rare_str_tbl[rare + 1];
									if (japan)
										this.drawString_sub(app, rare_name + "の出現確率【" + this.get_str_small_num(app, this.gatya_rare_tbl[3][app.selOpt][rare], 1) + "％】", x1 + 320, y1 + base_y + 80 + KEY_DIR_26, 9);
									else
										this.drawString_sub(app, rare_name + "Rate: 【" + this.get_str_small_num(app, this.gatya_rare_tbl[3][app.selOpt][rare], 1) + "％】", x1 + 320, y1 + base_y + 80 + KEY_DIR_26, 9);
									line += 2;
									this.__setColor(app, 16777215);
									this.setFont(0, KEY_DIR_10);
									int item;
									for (item = 0; item < (int) app.shop_price_list[price_row * 4 + rare]; ++item)
									{
										this.__setColor(app, 16777215);
										// Bit 4096 in the item value marks a growth board, and its
										// low 12 bits (& 4095) are the board number passed to
										// spe_board_chk and GetBoardName.
										if (((int) app.have_item_list[item_ofs * 7 + item * 7] & 4096) != 0)
										{
											// When spe_board_chk returns nonzero, the board is
											// drawn in the colour the footnote below calls red,
											// and red_board turns that footnote on.
											if (this.spe_board_chk(app, (int) app.have_item_list[item_ofs * 7 + item * 7] & 4095) != 0)
											{
												this.__setColor(app, 16711680);
												red_board = 1;
											}
											// Board names are placed without the -KEY_DIR_16 shift
											// that item names get, and both use a 242-pixel column
											// step here.
											if (japan)
												this.drawString_sub(app, this.GetBoardName((int) app.have_item_list[item_ofs * 7 + item * 7] & 4095, 1) + "の成長盤", x1 + KEY_DIR_SC_UP + 88 - KEY_DIR_8 + line % 2 * 242, y1 + base_y + 170 + line / 2 * KEY_DIR_16, 8);
											else
												this.drawString_sub(app, this.GetBoardName((int) app.have_item_list[item_ofs * 7 + item * 7] & 4095, 1) + " Plate", x1 + KEY_DIR_SC_UP + 88 - KEY_DIR_8 + line % 2 * 242, y1 + base_y + 170 + line / 2 * KEY_DIR_16, 8);
										}
										else if (japan)
											this.drawString_sub(app, gameSystem.item_nam_tbl[(int) app.have_item_list[item_ofs * 7 + item * 7]], x1 + KEY_DIR_SC_UP + 88 - KEY_DIR_8 + line % 2 * 242, y1 + base_y + 170 - KEY_DIR_16 + line / 2 * KEY_DIR_16, 8);
										else
											this.drawString_sub(app, gameSystem.e_item_nam_tbl[(int) app.have_item_list[item_ofs * 7 + item * 7]], x1 + KEY_DIR_SC_UP + 88 - KEY_DIR_8 + line % 2 * 242, y1 + base_y + 170 - KEY_DIR_16 + line / 2 * KEY_DIR_16, 8);
										++line;
									}
									item_ofs += item;
									this.setFont(0, KEY_DIR_10);
									line = (line + 1) / 2 * 2;
								}
								if (red_board > 0)
								{
									this.__setColor(app, 65535);
									if (japan)
										this.drawString_sub(app, "赤文字の成長盤は3枚手に入ります。", x1 + 320, y1 + base_y + 470, 9);
									else
										this.drawString_sub(app, "3 growth plates in red will be received.", x1 + 320, y1 + base_y + 470, 9);
								}
							}
						}
						// Ends the drag rendering: flushes the offset batch, resets the 2D state
						// to the camera layer with no offset, and turns clipping back on. Anything
						// drawn after this is not shifted.
						if (app.menu_pos_add_x != 0)
						{
							this.req_flush(1);
							this.g2d_req_init(this.layer_zoom[this.cam_layer]);
							this.clip_enable_flg = true;
						}
						this.__setColor(app, 16777215);
						// The side arrows move by sysTim/4%4, so they shift 0 to 3 pixels and
						// change position every 4 ticks. Their touch rectangles stay fixed and map
						// to the page-up and page-down key codes.
						this.draw_ptn_sub2(app, 244, KEY_DIR_20 - app.sysTim / 4 % 4, base_y + 222, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
						this.sys_key_req(KEY_DIR_SC_UP, 0, base_y + 222 + 2, 84, 60, 1, 2);
						this.draw_ptn_sub2(app, 245, 564 + app.sysTim / 4 % 4, base_y + 222, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
						this.sys_key_req(KEY_DIR_SC_DN, 559, base_y + 222 + 2, 82, 60, 1, 2);
					}
					else if (app.selItm == 5 || app.selItm == 6 || app.selItm == 10)
					{
						// selItm 6 tells the player the inventory is full; a full-screen dimming
						// fill is followed by a window, and any touch on the screen sends key code
						// 14.
						if (app.selItm == 6)
						{
							this.fillRectRGB(0, 0, 640, 960, 2130706432, 0, 1);
							this.window_draw(app, 0, SYS_KEY_BUTTON_ON, 640, 284, 1, 0, 100);
							this.__setColor(app, 16777215);
							if (japan)
							{
								this.drawString_sub(app, "アイテムがいっぱいなので、これ以上", 320, 379, 9);
								this.drawString_sub(app, "ふくびき生成に挑戦できません。", 320, 405, 9);
							}
							else
							{
								this.drawString_sub(app, "Carrying too many items to continue.", 320, 379, 9);
								this.drawString_sub(app, " ", 320, 405, 9);
							}
							// The prompt pattern 204 moves by sysTim/4%5, so it steps through five
							// vertical positions.
							this.draw_ptn(app, 204, 600, 510 + app.sysTim / 4 % 5);
							this.sys_key_req(14, -this.screen_ofx, -this.screen_ofy, this.screen_width, this.screen_height, 1, 2);
						}
						else
						{
							// genCnt 0 is while the draw plays: a Skip button with key code 18 is
							// shown and highlighted when sys_save[KEY_DIR_17] is set. If skip is
							// already on, not_flip_cnt is set to 1 instead.
							if (app.genCnt == 0)
							{
								if (app.gatya_skip_flg == 0)
								{
									int cur_type = 2;
									int win_flg = KEY_DIR_2;
									this.__setColor(app, 16777215);
									this.setShadowColor(app, 0);
									if (app.sys_save[KEY_DIR_17] != 0)
									{
										this.__setColor(app, 16776960);
										win_flg |= 16384;
										cur_type = 3;
									}
									this.draw_win_cur_area(app, 220, 672, 200, KEY_DIR_ANA_ALL, win_flg, cur_type, 100, 18L);
									if (japan)
										this.drawString_sub(app, "スキップ", 320, 684, 9);
									else
										this.drawString_sub(app, "Skip", 320, 684, 9);
								}
								else
									app.not_flip_cnt = 1;
							}
							else if (app.genCnt == 1)
							{
								// genCnt 1 shows the prize: the rarity name and pattern use
								// gatya_rare shifted by 1 unless kakin_gatya_flg is 1, so a rarity
								// of 2 in LPP mode would read slot 3 and pattern 406.
								this.fillRectRGB(0, 0, 640, 960, 2130706432, 0, 1);
								this.window_draw(app, 0, SYS_KEY_BUTTON_ON, 640, 284, 1, 0, 100);
								int rare_ofs = 0;
								if (app.kakin_gatya_flg != 1)
									rare_ofs = 1;
								this.__setColor(app, 16776960);
								if (japan)
									this.drawString_sub(app, "【" + this.gatya_rare_str_tbl[app.gatya_rare + rare_ofs] + "】", 320, 278, 9);
								else
									this.drawString_sub(app, "【" + this.e_gatya_rare_str_tbl[app.gatya_rare + rare_ofs] + "】", 320, 278, 9);
								this.draw_ptn(app, 403 + app.gatya_rare + rare_ofs, KEY_DIR_MOVE, 332);
								this.__setColor(app, 16777215);
								if (app.kakin_gatya_mode == 0)
								{
									int line;
									// Prints the generate_data[0] lines held in code_put_work_str,
									// spaced KEY_DIR_18 apart. The block is moved up by KEY_DIR_2
									// for each line after the first, so longer results start
									// higher.
									for (line = 0; line < (int) app.generate_data[0]; ++line)
										this.drawString_sub(app, app.code_put_work_str[line], 320, 330 - ((int) app.generate_data[0] - 1) * KEY_DIR_2 + line * KEY_DIR_18, 9);
									if (japan)
										this.drawString_sub(app, "を手に入れました！", 320, 378, 9);
									else
										this.drawString_sub(app, " received!", 320, 378, 9);
									this.draw_ptn(app, 204, 600, 510 + app.sysTim / 4 % 5);
								}
								else
								{
									int line;
									for (line = 0; line < (int) app.generate_data[0]; ++line)
										this.drawString_sub(app, app.code_put_work_str[line], 320, 330 - ((int) app.generate_data[0] - 1) * KEY_DIR_2 + line * KEY_DIR_18, 9);
									if (japan)
										this.drawString_sub(app, "を手に入れました！", 320, 378, 9);
									else
										this.drawString_sub(app, " received!", 320, 378, 9);
									this.draw_ptn(app, 204, 600, 510 + app.sysTim / 4 % 5);
								}
								// A touch anywhere on the screen sends key code 14 to dismiss the
								// result.
								this.sys_key_req(14, -this.screen_ofx, -this.screen_ofy, this.screen_width, this.screen_height, 1, 2);
							}
							else if (app.dialogFlg == 0)
							{
								// After the result, with no dialog open, asks whether to play
								// again. (selPos+1)&1 passes the other of the two choices, so 0
								// becomes 1 and 1 becomes 0.
								this.fillRectRGB(0, 0, 640, 960, 2130706432, 0, 1);
								if (japan)
									this.sel_window_draw(app, 0, SYS_KEY_BUTTON_ON, this.menu_sel_str_tbl[KEY_DIR_26], this.menu_sel_ans_str_tbl[KEY_DIR_26], 2, app.selPos + 1 & 1, KEY_DIR_1, 1, 0);
								else
									this.sel_window_draw(app, 0, SYS_KEY_BUTTON_ON, this.e_menu_sel_str_tbl[KEY_DIR_26], this.e_menu_sel_ans_str_tbl[KEY_DIR_26], 2, app.selPos + 1 & 1, KEY_DIR_1, 1, 0);
								this.__setColor(app, 16777215);
								if (japan)
									this.drawString_sub(app, "続けて、挑戦しますか？", 320, 278, 9);
								else
									this.drawString_sub(app, "Continue playing?", 320, 278, 9);
								this.__setColor(app, 16775047);
								// The cost line is chosen in this order: ticket mode
								// (kakin_gatya_flg 1), then a premium ticket for a single play,
								// then LPP. LPP prices come from gatya_10_price_tbl[1] or
								// gatya_price_tbl[selOpt] in mode 0, and from
								// gatya_10_price_tbl[2] or gatya_price_tbl[3] otherwise.
								if (app.kakin_gatya_flg == 1)
								{
									if (japan)
									{
										if (app.gatya_renzoku_flg != 0)
											this.drawString_sub(app, string.Format("ふくびきチケット{0}枚消費", (object) this.get_str_large_num(app, (int) this.gatya_10_price_tbl[0], 1)), 320, 310, 9);
										else
											this.drawString_sub(app, "ふくびきチケット1枚消費", 320, 310, 9);
									}
									else if (app.gatya_renzoku_flg != 0)
										this.drawString_sub(app, string.Format("Cost: {0} Tickets", (object) this.get_str_large_num(app, (int) this.gatya_10_price_tbl[0], 1)), 320, 310, 9);
									else
										this.drawString_sub(app, "Cost: 1 Ticket", 320, 310, 9);
								}
								else if (this.GetTicket(app) > 0 && app.gatya_renzoku_flg == 0)
								{
									if (japan)
										this.drawString_sub(app, "プレミアムチケット1枚消費", 320, 310, 9);
									else
										this.drawString_sub(app, "Cost: 1 Premium Ticket", 320, 310, 9);
								}
								else if (app.kakin_gatya_mode == 0)
								{
									if (japan)
									{
										if (app.gatya_renzoku_flg != 0)
											this.drawString_sub(app, string.Format("{0}LPP消費", (object) this.get_str_large_num(app, (int) this.gatya_10_price_tbl[1], 1)), 320, 310, 9);
										else
											this.drawString_sub(app, string.Format("{0}LPP消費", (object) this.get_str_large_num(app, (int) this.gatya_price_tbl[app.selOpt], 1)), 320, 310, 9);
									}
									else if (app.gatya_renzoku_flg != 0)
										this.drawString_sub(app, string.Format("Cost: {0} LPP", (object) this.get_str_large_num(app, (int) this.gatya_10_price_tbl[1], 1)), 320, 310, 9);
									else
										this.drawString_sub(app, string.Format("Cost: {0} LPP", (object) this.get_str_large_num(app, (int) this.gatya_price_tbl[app.selOpt], 1)), 320, 310, 9);
								}
								else if (japan)
								{
									if (app.gatya_renzoku_flg != 0)
										this.drawString_sub(app, string.Format("{0}LPP消費", (object) this.get_str_large_num(app, (int) this.gatya_10_price_tbl[2], 1)), 320, 310, 9);
									else
										this.drawString_sub(app, string.Format("{0}LPP消費", (object) this.get_str_large_num(app, (int) this.gatya_price_tbl[3], 1)), 320, 310, 9);
								}
								else if (app.gatya_renzoku_flg != 0)
									this.drawString_sub(app, string.Format("Cost: {0} LPP", (object) this.get_str_large_num(app, (int) this.gatya_10_price_tbl[2], 1)), 320, 310, 9);
								else
									this.drawString_sub(app, string.Format("Cost: {0} LPP", (object) this.get_str_large_num(app, (int) this.gatya_price_tbl[3], 1)), 320, 310, 9);
							}
							// Flushes the queued 2D drawing for the full-inventory and draw-result
							// steps at the end of this branch.
							this.draw_2d_req_draw(app);
						}
					}
					else
					{
						// Main lottery page, with three pages (page_max 3). The two buttons along
						// the bottom are drawn only while no swipe is under way.
						int page_max = 3;
						int page_x = 0;
						int page_y = 0;
						if (app.menu_pos_add_x == 0)
						{
							for (int btn = 0; btn < 2; ++btn)
							{
								// During the first-play event only the first of those two buttons
								// appears. Touch codes KEY_DIR_2+btn are registered only on step 0
								// with no dialog open.
								if (btn == 0 || app.gatya_event_flg == 0)
								{
									this.__setColor(app, 16777215);
									int win_flg = KEY_DIR_2;
									int cur_type = 2;
									if (app.selBtl == btn && app.selCurSubPos == 2 && app.sys_save[KEY_DIR_17] != 0)
									{
										cur_type = 3;
										win_flg |= 16384;
										this.__setColor(app, 16776960);
									}
									this.window_draw(app, 106 + btn * 236, base_y + 410, 186, KEY_DIR_SHARP, win_flg, cur_type, 100);
									if (japan)
										this.drawString_sub(app, gatya_btn_str[btn], 106 + btn * 236 + 93, base_y + 410 + KEY_DIR_SC_UP, 9);
									else
										this.drawString_sub(app, e_gatya_btn_str[btn], 106 + btn * 236 + 93, base_y + 410 + KEY_DIR_SC_UP, 9);
									if (app.selItm == 0 && app.dialogFlg == 0)
										this.sys_key_req(KEY_DIR_2 + btn, 106 + btn * 236, base_y + 410, 186, KEY_DIR_SHARP, 1, 2);
								}
							}
						}
						if (app.menu_flick_jump_idx >= 0)
							this.page_window_draw(app, 320, base_y + KEY_DIR_12, KEY_DIR_10, KEY_DIR_26, page_max, app.menu_flick_jump_idx, 0, 640);
						else
							this.page_window_draw(app, 320, base_y + KEY_DIR_12, KEY_DIR_10, KEY_DIR_26, page_max, app.itemIdxSta, app.menu_pos_add_x, 640);
						this.drag_area_set(0, -this.screen_ofx, -this.screen_ofy, this.screen_width, this.screen_height, 0, 0, 0, 0, 0, 0, 0, 0);
						// Same drag rendering as the list page, except that the 2D offset uses
						// screen_ofx alone for x.
						if (app.menu_pos_add_x != 0)
						{
							this.req_flush(1);
							this.g2d_req_init(this.layer_zoom[this.cam_layer], (float) this.screen_ofx, (float) (page_y - this.screen_ofy), 640f, 960f, 320f, 480f);
							this.clip_enable_flg = false;
							page_x -= this.screen_ofx;
							page_y -= this.screen_ofy;
							page_cnt = 2;
						}
						this.__setColor(app, 16777215);
						this.setShadowColor(app, 0);
						int page_idx = app.itemIdxSta;
						for (int page = 0; page < page_cnt; ++page)
						{
							int left_x = page_x + app.menu_pos_add_x;
							if (page != 0 && app.menu_pos_add_x > 0)
								page_dir = -1;
							if (app.menu_flick_jump_idx >= 0 && page > 0)
								page_idx = app.menu_flick_jump_idx;
							else
								page_idx = page_idx + page * page_dir;
							int x1 = left_x + 640 * (page * page_dir);
							int y1 = page_y;
							// Each page shows the banner pattern 432 plus its category, so
							// categories 0, 1 and 2 use patterns 432 to 434.
							this.draw_ptn_sub(app, 432 + this.gatya_category_tbl[gatya_type, page_idx], x1 + KEY_DIR_SC_UP + 82, y1 + base_y + KEY_DIR_SHARP + 10, 60, 60, 0);
							// Categories 0 and 1 use image buttons: 435/436 and 437/438 for single
							// and multi play. The first-play event swaps the first button to 439,
							// and premium tickets outside the event swap it to 440 or 441.
							if (this.gatya_category_tbl[gatya_type, page_idx] == 0)
							{
								for (int btn = 0; btn < 2; ++btn)
								{
									int alpha = 100;
									// The button under the cursor blinks with icade_col_par_get
									// while sys_save[KEY_DIR_17] is set. During the event the
									// multi-play button is drawn at alpha KEY_DIR_16 and gets no
									// touch area.
									if (app.selCurSubPos == btn && app.sys_save[KEY_DIR_17] != 0)
										alpha = this.icade_col_par_get();
									if (btn == 1 && app.gatya_event_flg != 0)
										alpha = KEY_DIR_16;
									int ptn = 435 + btn;
									if (btn == 0 && app.gatya_event_flg != 0)
										ptn = 439;
									if (btn == 0 && this.GetTicket(app) > 0 && app.gatya_event_flg == 0)
										ptn = 440;
									this.draw_ptn_sub2(app, ptn, x1 + KEY_DIR_SC_UP + 118, y1 + base_y + 242 + btn * 70, 60, 60, 0, alpha, 100, 0, 0, 0, 0, 0, 0);
									// Buttons map to key codes 14 and 15, but only on the current
									// page, on step 0, with no drag and no dialog, so the
									// neighbour page drawn during a swipe cannot be tapped.
									if (app.selItm == 0 && app.menu_pos_add_x == 0 && app.dialogFlg == 0 && (btn == 0 || app.gatya_event_flg == 0))
										this.sys_key_req(14 + btn, x1 + KEY_DIR_SC_UP + 118, y1 + base_y + 242 + btn * 70, 380, KEY_DIR_ANA_ALL, 1, 2);
								}
							}
							else if (this.gatya_category_tbl[gatya_type, page_idx] == 1)
							{
								for (int btn = 0; btn < 2; ++btn)
								{
									int alpha = 100;
									if (app.selCurSubPos == btn && app.sys_save[KEY_DIR_17] != 0)
										alpha = this.icade_col_par_get();
									if (btn == 1 && app.gatya_event_flg != 0)
										alpha = KEY_DIR_16;
									int ptn = 437 + btn;
									if (btn == 0 && app.gatya_event_flg != 0)
										ptn = 439;
									if (btn == 0 && this.GetTicket(app) > 0 && app.gatya_event_flg == 0)
										ptn = 441;
									this.draw_ptn_sub2(app, ptn, x1 + KEY_DIR_SC_UP + 118, y1 + base_y + 242 + btn * 70, 60, 60, 0, alpha, 100, 0, 0, 0, 0, 0, 0);
									if (app.selItm == 0 && app.menu_pos_add_x == 0 && (app.dialogFlg == 0 && (btn == 0 || app.gatya_event_flg == 0)))
										this.sys_key_req(14 + btn, x1 + KEY_DIR_SC_UP + 118, y1 + base_y + 242 + btn * 70, 380, KEY_DIR_ANA_ALL, 1, 2);
								}
							}
							else
							{
								// Any other category uses framed text buttons taken from
								// gatya_btn_str entries 2 and 3, and the event rule does not apply
								// to them.
								for (int btn = 0; btn < 2; ++btn)
								{
									this.__setColor(app, 16777215);
									int win_flg = KEY_DIR_2;
									int cur_type = 2;
									if (app.selCurSubPos == btn && app.sys_save[KEY_DIR_17] != 0)
									{
										cur_type = 3;
										win_flg |= 16384;
										this.__setColor(app, 16776960);
									}
									this.window_draw(app, x1 + KEY_DIR_SC_UP + 118 - KEY_DIR_6, y1 + base_y + 242 + btn * 70, 420, KEY_DIR_ANA_ALL, win_flg, cur_type, 100);
									if (japan)
										this.drawString_sub(app, gatya_btn_str[2 + btn], x1 + KEY_DIR_SC_UP + 118 + 190, y1 + base_y + 242 + btn * 70 + KEY_DIR_SC_DN, 9);
									else
										this.drawString_sub(app, e_gatya_btn_str[2 + btn], x1 + KEY_DIR_SC_UP + 118 + 190, y1 + base_y + 242 + btn * 70 + KEY_DIR_SC_DN, 9);
									if (app.selItm == 0 && app.menu_pos_add_x == 0 && app.dialogFlg == 0)
										this.sys_key_req(14 + btn, x1 + KEY_DIR_SC_UP + 118, y1 + base_y + 242 + btn * 70, 380, KEY_DIR_ANA_ALL, 1, 2);
								}
							}
						}
						// Restores normal drawing after the drag pass, as on the list page.
						if (app.menu_pos_add_x != 0)
						{
							this.req_flush(1);
							this.g2d_req_init(this.layer_zoom[this.cam_layer]);
							this.clip_enable_flg = true;
						}
						// Page arrows are hidden during the first-play event, and they are only
						// tappable on step 0 with no drag and no dialog.
						if (app.gatya_event_flg == 0)
						{
							this.draw_ptn_sub2(app, 244, KEY_DIR_20 - app.sysTim / 4 % 4, base_y + 222, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
							this.draw_ptn_sub2(app, 245, 564 + app.sysTim / 4 % 4, base_y + 222, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
							if (app.selItm == 0 && app.menu_pos_add_x == 0 && app.dialogFlg == 0)
							{
								this.sys_key_req(KEY_DIR_SC_UP, 0, base_y + 222 + 2, 84, 60, 1, 2);
								this.sys_key_req(KEY_DIR_SC_DN, 559, base_y + 222 + 2, 82, 60, 1, 2);
							}
						}
						// Steps 1 and 9 are confirmation dialogs over a dimmed screen, drawn only
						// while no other dialog is open; text_ofs places the text inside the
						// dialog window.
						if (app.selItm == 1 || app.selItm == 9)
						{
							int dlg_x = 0;
							int dlg_y = SYS_KEY_BUTTON_ON;
							int text_ofs = KEY_DIR_ANA_ALL3;
							if (app.dialogFlg == 0)
							{
								// With genFlg set, the ticket dialog (entry KEY_DIR_ASTER) is
								// drawn only in ticket mode; otherwise only the dimming fill
								// appears.
								if (app.genFlg != 0)
								{
									this.fillRectRGB(0, 0, 640, 960, 2130706432, 0, 1);
									if (app.kakin_gatya_flg == 1)
									{
										if (japan)
											this.sel_window_draw(app, dlg_x, dlg_y, this.menu_sel_str_tbl[KEY_DIR_ASTER], this.menu_sel_ans_str_tbl[KEY_DIR_ASTER], 2, app.selEqu + 1 & 1, KEY_DIR_1, 1, 0);
										else
											this.sel_window_draw(app, dlg_x, dlg_y, this.e_menu_sel_str_tbl[KEY_DIR_ASTER], this.e_menu_sel_ans_str_tbl[KEY_DIR_ASTER], 2, app.selEqu + 1 & 1, KEY_DIR_1, 1, 0);
										if (japan)
										{
											this.__setColor(app, 16777215);
											this.drawString_sub(app, "ふくびきチケットを消費して挑戦しますか？", 320, dlg_y + text_ofs, 9);
											this.__setColor(app, 16776960);
											this.drawString_sub(app, "（挑戦するを選択するとチケットを消費します。）", 320, dlg_y + text_ofs + KEY_DIR_18, 9);
										}
										else
										{
											this.__setColor(app, 16777215);
											this.drawString_sub(app, "Use a ticket and play the Lottery?", 320, dlg_y + text_ofs, 9);
											this.__setColor(app, 16776960);
											this.drawString_sub(app, "(Selecting ”Play” uses a Ticket.)", 320, dlg_y + text_ofs + KEY_DIR_18, 9);
										}
									}
								}
								else if (app.selItm == 9)
								{
									this.fillRectRGB(0, 0, 640, 960, 2130706432, 0, 1);
									if (japan)
										this.sel_window_draw(app, dlg_x, dlg_y, this.menu_sel_str_tbl[KEY_DIR_SHARP], this.menu_sel_ans_str_tbl[KEY_DIR_SHARP], 2, app.selEqu + 1 & 1, KEY_DIR_1, 1, 0);
									else
										this.sel_window_draw(app, dlg_x, dlg_y, this.e_menu_sel_str_tbl[KEY_DIR_SHARP], this.e_menu_sel_ans_str_tbl[KEY_DIR_SHARP], 2, app.selEqu + 1 & 1, KEY_DIR_1, 1, 0);
									if (app.kakin_gatya_flg == 1)
									{
										if (japan)
										{
											this.__setColor(app, 16777215);
											this.drawString_sub(app, "ふくびきチケットを消費して挑戦しますか？", 320, dlg_y + text_ofs, 9);
											this.__setColor(app, 16776960);
											this.drawString_sub(app, "（挑戦するを選択するとチケットを消費します。）", 320, dlg_y + text_ofs + KEY_DIR_18, 9);
										}
										else
										{
											this.__setColor(app, 16777215);
											this.drawString_sub(app, "Use a ticket andplay the Lottery?", 320, dlg_y + text_ofs, 9);
											this.__setColor(app, 16776960);
											this.drawString_sub(app, "(Selecting ”Play” uses a Ticket.)", 320, dlg_y + text_ofs + KEY_DIR_18, 9);
										}
									}
									else
									{
										this.__setColor(app, 16777215);
										if (app.gatya_event_flg == 0)
										{
											// Outside the event, a premium ticket is offered for
											// single plays whenever at least one is held;
											// otherwise the LPP cost is shown.
											if (this.GetTicket(app) > 0 && app.gatya_renzoku_flg == 0)
											{
												string msg = japan ? "プレミアムチケットを消費して1回挑戦します。" : "Use a Premium Ticket andplay the Lottery?";
												this.drawString_sub(app, msg, 320, dlg_y + text_ofs, 9);
												this.__setColor(app, 16776960);
												if (japan)
													this.drawString_sub(app, "（挑戦するを選択するとプレミアムチケットを消費します。）", 320, dlg_y + text_ofs + KEY_DIR_8 + KEY_DIR_18, 9);
												else
													this.drawString_sub(app, "(Selecting ”Play” uses a Premium Ticket.)", 320, dlg_y + text_ofs + KEY_DIR_8 + KEY_DIR_18, 9);
											}
											else
											{
												string msg;
												if (app.kakin_gatya_mode == 0)
												{
													if (japan)
													{
														// Multi-play is always worded as 11 plays, at the
														// multi-play price from gatya_10_price_tbl; the
														// table slot is 1 in mode 0 and 2 in the other mode.
														msg = app.gatya_renzoku_flg != 0 ? string.Format("{0}LPPを消費して{1}回挑戦しますか？", (object) this.get_str_small_num(app, (int) this.gatya_10_price_tbl[1], 1), (object) this.get_str_small_num(app, 11, 1)) : string.Format("{0}LPPを消費して1回挑戦しますか？", (object) this.get_str_small_num(app, (int) this.gatya_price_tbl[app.selOpt], 1));
													}
													else
													{
														msg = app.gatya_renzoku_flg != 0 ? string.Format("Use {0} LPP to play {1} times?", (object) this.get_str_small_num(app, (int) this.gatya_10_price_tbl[1], 1), (object) this.get_str_small_num(app, 11, 1)) : string.Format("Use {0} LPP to play once?", (object) this.get_str_small_num(app, (int) this.gatya_price_tbl[app.selOpt], 1));
													}
												}
												else if (japan)
												{
													msg = app.gatya_renzoku_flg != 0 ? string.Format("{0}LPPを消費して{1}回挑戦しますか？", (object) this.get_str_small_num(app, (int) this.gatya_10_price_tbl[2], 1), (object) this.get_str_small_num(app, 11, 1)) : string.Format("{0}LPPを消費して1回挑戦しますか？", (object) this.get_str_small_num(app, (int) this.gatya_price_tbl[3], 1));
												}
												else
												{
													msg = app.gatya_renzoku_flg != 0 ? string.Format("Use {0} LPP to play {1} times?", (object) this.get_str_small_num(app, (int) this.gatya_10_price_tbl[2], 1), (object) this.get_str_small_num(app, 11, 1)) : string.Format("Use {0} LPP to play once?", (object) this.get_str_small_num(app, (int) this.gatya_price_tbl[3], 1));
												}
												this.drawString_sub(app, msg, 320, dlg_y + text_ofs, 9);
												this.__setColor(app, 16776960);
												if (japan)
													this.drawString_sub(app, "（挑戦するを選択するとLPPを消費します。）", 320, dlg_y + text_ofs + KEY_DIR_18, 9);
												else
													this.drawString_sub(app, "(Selecting ”Play” uses LPP.)", 320, dlg_y + text_ofs + KEY_DIR_18, 9);
											}
										}
										else
										{
											this.__setColor(app, 16777215);
											if (japan)
												this.drawString_sub(app, "挑戦しますか？", 320, dlg_y + text_ofs + KEY_DIR_2, 9);
											else
												this.drawString_sub(app, "Play the Lottery?", 320, dlg_y + text_ofs + KEY_DIR_2, 9);
										}
									}
								}
							}
						}
						// The point-shop button is drawn highlighted when the sub-cursor is on
						// position 3. Its last argument is 1 only while sys_save[149] is 0.
						if (app.selCurSubPos == 3)
							this.drawButtonKakinPointShop(app, true, app.sys_save[149] == 0 ? 1 : 0);
						else
							this.drawButtonKakinPointShop(app, false, app.sys_save[149] == 0 ? 1 : 0);
					}
				}
			}
			else if (app.selGrp == 2)
			{
				// LPP purchase group: explains that saving and a connection happen before the
				// purchase and again after it. The first paragraph starts at text_y and the second
				// 132 pixels below it.
				int text_y = base_y + KEY_DIR_16;
				int line_h = KEY_DIR_16;
				if (japan)
				{
					this.__setColor(app, 16777215);
					this.drawStringCenter("LPPを購入するには､通信を行い", 320, text_y);
					this.drawStringCenter("購入画面で手続きを行う必要があります。", 320, text_y + line_h);
					this.drawStringCenter("｢は\u3000い｣を選択すると､セーブを行い", 320, text_y + line_h * 2);
					this.drawStringCenter("セーブ完了後に通信を行います。", 320, text_y + line_h * 3);
					this.drawStringCenter("LPP購入後に､LPPの確認の為､", 320, text_y + 132);
					this.drawStringCenter("再度通信を行います。", 320, text_y + 132 + line_h);
				}
				else
				{
					this.drawStringCenter("In order to purchase LPP, a transmmission", 320, text_y);
					this.drawStringCenter("is required to access the transaction site.", 320, text_y + line_h);
					this.drawStringCenter("Selecting ”Yes” will open the save menu and after", 320, text_y + line_h * 2);
					this.drawStringCenter("the data has been saved the site will be accessed.", 320, text_y + line_h * 3);
					this.drawStringCenter("Once LPP have been purchased, another", 320, text_y + 132);
					this.drawStringCenter("transmission will occur to validate the transaction.", 320, text_y + 132 + line_h);
				}
				if (japan)
				{
					this.drawStringCenter("通信後､LPPが確認できない場合は", 320, text_y + 132 + line_h * 2);
					this.drawStringCenter("｢LPP情報の更新｣を選択し､", 320, text_y + 132 + line_h * 3);
					this.drawStringCenter("手動で行って下さい｡", 320, text_y + 132 + line_h * 4);
				}
				else
				{
					this.drawStringCenter("If the transaction cannot be validated after the", 320, text_y + 132 + line_h * 2);
					this.drawStringCenter("transmission, select ”Update LPP Data”", 320, text_y + 132 + line_h * 3);
					this.drawStringCenter("to complete the process manually.", 320, text_y + 132 + line_h * 4);
				}
				// Yes/No buttons, 80 pixels apart, with key codes 14 and 15. As in the save
				// prompt, button 0 shows ask_str[1].
				for (int ask = 0; ask < 2; ++ask)
				{
					this.__setColor(app, 16777215);
					this.setShadowColor(app, 0);
					int win_flg = KEY_DIR_2;
					int cur_type = 2;
					if (app.selAsk == ask)
					{
						this.__setColor(app, 16776960);
						win_flg |= 16384;
						cur_type = 3;
					}
					this.draw_win_cur_area(app, KEY_DIR_24, base_y + 314 + ask * 80, 562, KEY_DIR_ANA_ALL3, win_flg, cur_type, 100, (long) (14 + ask));
					if (japan)
						this.drawString_sub(app, gameSystem.ask_str[1 - ask], 320, base_y + 314 + 8 + 4 + ask * 80, 9);
					else
						this.drawString_sub(app, gameSystem.e_ask_str[1 - ask], 320, base_y + 314 + 8 + 4 + ask * 80, 9);
				}
			}
			else if (app.selGrp == 3)
			{
				// LPP refresh group: same layout as the purchase prompt, but the text starts lower
				// (base_y+100), skips one line after the first two, and the buttons start at
				// base_y+254.
				int text_y = base_y + 100;
				int line_h = KEY_DIR_16;
				if (japan)
				{
					this.__setColor(app, 16777215);
					this.drawStringCenter("LPP情報の確認をするには", 320, text_y);
					this.drawStringCenter("通信を行う必要があります｡", 320, text_y + line_h);
					this.drawStringCenter("｢は\u3000い｣を選択すると､セーブを行い", 320, text_y + line_h * 3);
					this.drawStringCenter("セーブ完了後に通信を行います。", 320, text_y + line_h * 4);
				}
				else
				{
					this.__setColor(app, 16777215);
					this.drawStringCenter("In order to confirm the current LPP data,", 320, text_y);
					this.drawStringCenter("a transmission will be required.", 320, text_y + line_h);
					this.drawStringCenter("Selecting ”Yes” will open the save menu and after", 320, text_y + line_h * 3);
					this.drawStringCenter("the data has been saved, the server will be accessed.", 320, text_y + line_h * 4);
				}
				for (int ask = 0; ask < 2; ++ask)
				{
					this.__setColor(app, 16777215);
					this.setShadowColor(app, 0);
					int win_flg = KEY_DIR_2;
					int cur_type = 2;
					if (app.selAsk == ask)
					{
						this.__setColor(app, 16776960);
						win_flg |= 16384;
						cur_type = 3;
					}
					this.draw_win_cur_area(app, KEY_DIR_24, base_y + 254 + ask * 80, 562, KEY_DIR_ANA_ALL3, win_flg, cur_type, 100, (long) (14 + ask));
					if (japan)
						this.drawString_sub(app, gameSystem.ask_str[1 - ask], 320, base_y + 254 + 8 + 4 + ask * 80, 9);
					else
						this.drawString_sub(app, gameSystem.e_ask_str[1 - ask], 320, base_y + 254 + 8 + 4 + ask * 80, 9);
				}
			}
			else if (app.selGrp == 4)
			{
				// The web-view group is drawn entirely by web_view_ctrl_draw.
				this.web_view_ctrl_draw(app);
			}
			else if (app.selGrp == 5)
			{
				// Review group: the backing window and the note about saving appear only outside
				// the title-screen layout. The three main lines and the buttons move down by
				// jump_ofs.
				if (app.title_jump == 0)
					this.window_draw(app, 6, 130, 948, 158, 4, 1, 100);
				this.__setColor(app, 16777215);
				if (japan)
				{
					this.drawStringCenter("このアプリのレビューを書いてみませんか？", 320, 232 + jump_ofs);
					this.drawStringCenter("あなたのご意見・ご感想は", 320, 262 + jump_ofs);
					this.drawStringCenter("ゲーム開発の発展に役立てられます！", 320, 292 + jump_ofs);
				}
				else
				{
					this.drawStringCenter("Come write a review!", 320, 232 + jump_ofs);
					this.drawStringCenter("Your ideas will help make our games", 320, 262 + jump_ofs);
					this.drawStringCenter("even better!", 320, 292 + jump_ofs);
				}
				if (app.title_jump == 0)
				{
					if (japan)
					{
						this.drawStringCenter("｢レビューを書く｣を選択すると､セーブ画面に移行し､", 320, 234);
						this.drawStringCenter("セーブ完了後に通信を行います。", 320, 258);
					}
					else
					{
						this.drawStringCenter("Selecting ”Write a review” will take you to the save", 320, 234);
						this.drawStringCenter("screen and after saving a transmission will occur.", 320, 258);
					}
				}
				// The review buttons use font size KEY_DIR_18, and the size is set back to
				// KEY_DIR_10 afterwards so later drawing is not affected.
				this.setFont(0, KEY_DIR_18);
				for (int ask = 0; ask < 2; ++ask)
				{
					this.__setColor(app, 16777215);
					this.setShadowColor(app, 0);
					int win_flg = KEY_DIR_2;
					int cur_type = 2;
					if (app.selAsk == ask)
					{
						this.__setColor(app, 16776960);
						win_flg |= 16384;
						cur_type = 3;
					}
					// Two buttons, 80 pixels apart, with key codes 14 and 15. Unlike the other
					// prompts, the labels come from review_str in the order shown: write first,
					// return second.
					this.draw_win_cur_area(app, 88, 464 + ask * 80 - KEY_DIR_26 + jump_ofs, 462, KEY_DIR_ANA_ALL3, win_flg, cur_type, 100, (long) (14 + ask));
					if (japan)
						this.drawString_sub(app, review_str[ask], 319, 472 + ask * 80 - KEY_DIR_26 + jump_ofs, 9);
					else
						this.drawString_sub(app, e_review_str[ask], 319, 472 + ask * 80 - KEY_DIR_26 + jump_ofs, 9);
				}
				this.setFont(0, KEY_DIR_10);
			}
		}
	}
}
