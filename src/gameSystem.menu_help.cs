/*
 * Help pages, the settings sub-menu of the options and the description windows (SETUMEI).
 */
public partial class gameSystem
{
	// Help topics: a heading, then the lines of its pages.
	private static string[][] help_page_str = new string[][]{
		new string[]{ "移動", "行きたい場所をタップすると", "そこまで歩いていきます。", "方向キーでも移動できます。" },
		new string[]{ "会話・調べる", "人や物をタップすると", "話しかけたり調べたりします。" },
		new string[]{ "メニュー", "メニューからアイテム、スキル、", "装備などを使えます。" },
		new string[]{ "戦闘", "コマンドを選んで敵と戦います。", "オート戦闘も使えます。" },
		new string[]{ "セーブ", "メニューのシステムから", "セーブできます。" },
	};
	private static string[][] e_help_page_str = new string[][]{
		new string[]{ "Moving", "Tap a place to walk there.", "The direction keys move you too." },
		new string[]{ "Talk / Search", "Tap a person or an object", "to talk to it or search it." },
		new string[]{ "Menu", "Use items, skills and equipment", "from the menu." },
		new string[]{ "Battle", "Choose commands to fight.", "Auto battle is also available." },
		new string[]{ "Saving", "Save from System in the menu." },
	};

	// Settings sub-menu rows: notifications (sys_save[81]) and sending usage data (sys_save[48]).
	private const int SETTING_ROW_MAX = 2;
	private static string[] setting_row_str = new string[]{ "お知らせの通知", "利用データの送信" };
	private static string[] e_setting_row_str = new string[]{ "Notifications", "Send usage data" };
	private static string[] setting_val_str = new string[]{ "OFF", "ON" };
	// Settings cursor row.
	private int setting_csr;

	// Description windows shown by the SETUMEI script command, by table number.
	private static SetumeiWinTbl[] setumei_win_tbl = new SetumeiWinTbl[0];

	//----------------------------------------------
	//	Help
	//----------------------------------------------
	// Help phases in sys_menu_pha: 0 the topic list, 1 the pages of the topic help_idx
	// (menu_help_ret goes back from 1 to 0). help_idx_sta is the first listed topic, help_sub_idx
	// the page.
	private const int HELP_LIST_ROWS = 5;
	private const int HELP_PAGE_LINES = 8;

	/// <summary>
	/// From the field menu the help opens as a sub-menu; from the title (title_jump) the title
	/// phase KEY_DIR_4 drives it.
	/// </summary>
	private void menu_help_init(GameLib app)
	{
		app.help_idx = app.help_sub_idx = 0;
		app.help_idx_sta = 0;
		app.sys_menu_pha = 0;
		app.sftKeyChg = 3;
		app.sftKeyChg2 = 0;
		if (japan)
		{
			app.menu_title = "ヘルプ";
		}
		else
		{
			app.menu_title = "Help";
		}
		if (app.title_jump == 0)
		{
			add_menu(new Delegate(menu_help_ctrl), new Delegate(menu_help_draw), new Delegate(menu_help_ret));
		}
		else
		{
			app.gamPha = KEY_DIR_4;
		}
	}

	private string[][] help_tbl_get()
	{
		return japan ? help_page_str : e_help_page_str;
	}

	/// <summary>
	/// Pages of a topic: its lines after the heading, HELP_PAGE_LINES to a page.
	/// </summary>
	private int help_page_max_get(int topic)
	{
		int lines = help_tbl_get()[topic].Length - 1;
		return (lines + HELP_PAGE_LINES - 1) / HELP_PAGE_LINES;
	}

	/// <summary>
	/// Top of the help and settings windows: 288 in the field menu, 110 higher on the title as the
	/// options.
	/// </summary>
	private int help_win_y_get(GameLib app)
	{
		return (app.title_jump != 0) ? 178 : 288;
	}

	/// <summary>
	/// List: up/down move the cursor, select or a second tap on a row opens the topic. Pages:
	/// left/right or the arrows turn them. From the title, back leaves a topic and then the help.
	/// </summary>
	private void menu_help_ctrl(GameLib app)
	{
		string[][] tbl = help_tbl_get();
		int decided = 0;
		if (app.menu_act_time == 0 && app.title_menu_end_flg == 0)
		{
			if (app.sys_menu_pha == 0)
			{
				if ((app.joyCnt & 1225L) == 0L && (app.joyTrg & (0x1FL << 14)) != 0L)
				{
					int row = app.help_idx_sta + get_sc_key_idx(app.joyTrg & (0x1FL << 14));
					if (row == app.help_idx)
					{
						decided = 1;
					}
					else if (row < tbl.Length)
					{
						app.help_idx = row;
						snd_req_sub(app, KEY_DIR_8, 1);
					}
				}
				else if ((app.joyTrg & _KEY_DIR_SELECT) != 0L)
				{
					decided = 1;
				}
				else if ((app.joyCnt & 1L) != 0L)
				{
					// The cursor wraps at both ends and the list follows it.
					app.help_idx = (app.help_idx + tbl.Length - 1) % tbl.Length;
					snd_req_sub(app, KEY_DIR_8, 1);
				}
				else if ((app.joyCnt & 8L) != 0L)
				{
					app.help_idx = (app.help_idx + 1) % tbl.Length;
					snd_req_sub(app, KEY_DIR_8, 1);
				}
				if (app.help_idx < app.help_idx_sta)
				{
					app.help_idx_sta = app.help_idx;
				}
				else if (app.help_idx >= app.help_idx_sta + HELP_LIST_ROWS)
				{
					app.help_idx_sta = app.help_idx - HELP_LIST_ROWS + 1;
				}
				if (decided != 0)
				{
					snd_req_sub(app, KEY_DIR_9, 1);
					app.sys_menu_pha = 1;
					app.help_sub_idx = 0;
					app.menu_title = tbl[app.help_idx][0];
				}
			}
			else
			{
				int pmax = help_page_max_get(app.help_idx);
				if (pmax > 1)
				{
					if ((app.joyCnt & 128L) != 0 || (app.joyTrg & _KEY_DIR_SC_UP) != 0)
					{
						snd_req_sub(app, KEY_DIR_8, 1);
						app.help_sub_idx = (app.help_sub_idx + pmax - 1) % pmax;
					}
					else if ((app.joyCnt & 64L) != 0 || (app.joyTrg & _KEY_DIR_SC_DN) != 0)
					{
						snd_req_sub(app, KEY_DIR_8, 1);
						app.help_sub_idx = (app.help_sub_idx + 1) % pmax;
					}
				}
			}
		}
		if (app.title_jump != 0 && app.menu_act_time == 0)
		{
			if (app.title_menu_end_flg != 0)
			{
				// Back to the title menu, as menu_option_ctrl leaves it.
				app.gamPha = app.bk_gamPha;
				app.sftKeyChg = 3;
				app.sftKeyChg2 = 7;
				sel_ctrl_sub_init(app, 1, app.selSys, 5, 1, 1);
				app.title_jump = 0;
				app.title_menu_end_flg = 0;
			}
			else if ((app.joyTrg & _KEY_DIR_SOFT1) != 0L)
			{
				snd_req_sub(app, KEY_DIR_9, 1);
				if (app.sys_menu_pha != 0)
				{
					menu_help_ret(app);
				}
				else
				{
					app.title_menu_end_flg = 1;
					app.sftKeyChg = 0;
					app.menu_ret_posy_ofs = 70;
				}
			}
		}
	}

	private void menu_help_draw(GameLib app)
	{
		string[][] tbl = help_tbl_get();
		int winY = help_win_y_get(app);
		int i;
		if (app.title_jump != 0)
		{
			app.menu_ret_posy_ofs = 70;
		}
		menu_title_draw(app, 88, winY - 50);
		window_draw(app, 12, winY, 616, 518, 1, 0, 100);
		setShadowColor(app, 0);
		if (app.sys_menu_pha == 0)
		{
			setFont(0, 32);
			for (i = 0; i < HELP_LIST_ROWS && app.help_idx_sta + i < tbl.Length; i++)
			{
				int topic = app.help_idx_sta + i;
				int winType = KEY_DIR_2;
				int curType = 2;
				int y = winY + 40 + i * 90;
				__setColor(app, 16777215);
				if (topic == app.help_idx)
				{
					winType = 16400;
					curType = 3;
					__setColor(app, 16776960);
				}
				draw_win_cur_area(app, 40, y, 560, 76, winType, curType, 100, 14L + i);
				drawString_sub(app, tbl[topic][0], 320, y + 20, 9);
			}
		}
		else
		{
			int pmax = help_page_max_get(app.help_idx);
			int line = 1 + app.help_sub_idx * HELP_PAGE_LINES;
			setFont(0, 24);
			__setColor(app, 16777215);
			for (i = 0; i < HELP_PAGE_LINES && line + i < tbl[app.help_idx].Length; i++)
			{
				_drawString(tbl[app.help_idx][line + i], 12 + 52, winY + 60 + i * 48);
			}
			if (pmax > 1)
			{
				page_window_draw(app, 320, winY + 470, 24, 40, pmax, app.help_sub_idx, 0, 640);
				// The arrows shift by 0-3 pixels, one step every 4 frames.
				draw_ptn_sub2(app, 244, 34 - app.sysTim / 4 % 4, winY + 292, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
				sys_key_req(KEY_DIR_SC_UP, 0, winY + 292 + 2, 28 * 3, 20 * 3, 1, 2);
				draw_ptn_sub2(app, 245, 100 * 5 + 64 + app.sysTim / 4 % 4, winY + 292, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
				sys_key_req(KEY_DIR_SC_DN, 559, winY + 292 + 2, 82, 20 * 3, 1, 2);
			}
		}
	}

	//----------------------------------------------
	//	Settings (sub-menu of the options)
	//----------------------------------------------
	/// <summary>
	/// Opens the settings page over the options: sub_menu_flg 1 makes the title's options phase
	/// run it; from the field menu it is pushed as a sub-menu.
	/// </summary>
	private void menu_setting_init(GameLib app)
	{
		app.sub_menu_flg = 1;
		setting_csr = 0;
		// The notification state is the platform's, as the message settings page reads it.
		app.sys_save[81] = (sbyte)(Binding.gcm_stat_get() ? 1 : 0);
		if (app.title_jump == 0)
		{
			add_menu(new Delegate(menu_setting_ctrl), new Delegate(menu_setting_draw), new Delegate(menu_setting_ret));
		}
	}

	private int setting_val_get(GameLib app, int row)
	{
		if (row == 0)
		{
			return (app.sys_save[81] != 0) ? 1 : 0;
		}
		return (app.sys_save[KEY_DIR_SHARP] != 0) ? 1 : 0;
	}

	/// <summary>
	/// Up/down move the cursor; select, or a second tap on the same row, turns its setting over,
	/// applies it and saves the system data. Back returns to the options.
	/// </summary>
	private void menu_setting_ctrl(GameLib app)
	{
		int decided = 0;
		if (app.menu_act_time != 0)
		{
			return;
		}
		if ((app.joyCnt & 1225L) == 0L && (app.joyTrg & 49152L) != 0L)
		{
			int row = get_sc_key_idx(app.joyTrg & 49152L);
			if (row == setting_csr)
			{
				decided = 1;
			}
			else if (row >= 0 && row < SETTING_ROW_MAX)
			{
				setting_csr = row;
				snd_req_sub(app, KEY_DIR_8, 1);
			}
		}
		else if ((app.joyTrg & _KEY_DIR_SELECT) != 0L)
		{
			decided = 1;
		}
		else if ((app.joyCnt & 1L) != 0L)
		{
			// Up and down wrap at both ends.
			setting_csr = (setting_csr + SETTING_ROW_MAX - 1) % SETTING_ROW_MAX;
			snd_req_sub(app, KEY_DIR_8, 1);
		}
		else if ((app.joyCnt & 8L) != 0L)
		{
			setting_csr = (setting_csr + 1) % SETTING_ROW_MAX;
			snd_req_sub(app, KEY_DIR_8, 1);
		}
		else if (app.title_jump != 0 && (app.joyTrg & _KEY_DIR_SOFT1) != 0L)
		{
			snd_req_sub(app, KEY_DIR_9, 1);
			app.sub_menu_flg = 0;
			return;
		}
		if (decided != 0)
		{
			snd_req_sub(app, KEY_DIR_9, 1);
			if (setting_csr == 0)
			{
				app.sys_save[81] = (sbyte)(setting_val_get(app, 0) ^ 1);
				gcm_setting(app);
			}
			else
			{
				app.sys_save[KEY_DIR_SHARP] = (sbyte)(setting_val_get(app, 1) ^ 1);
				analytics_setting(app);
			}
			data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
		}
	}

	private void menu_setting_draw(GameLib app)
	{
		int winY = help_win_y_get(app);
		string[] rows = japan ? setting_row_str : e_setting_row_str;
		menu_title_draw(app, 88, winY - 50);
		window_draw(app, 12, winY, 616, 518, 1, 0, 100);
		setFont(0, 32);
		for (int i = 0; i < SETTING_ROW_MAX; i++)
		{
			int winType = KEY_DIR_2;
			int curType = 2;
			int y = winY + 60 + i * 110;
			__setColor(app, 16777215);
			if (i == setting_csr)
			{
				winType = 16400;
				curType = 3;
				__setColor(app, 16776960);
			}
			setShadowColor(app, 0);
			draw_win_cur_area(app, 40, y, 560, 90, winType, curType, 100, 14L + i);
			_drawString(rows[i], 72, y + 28);
			drawString_sub(app, setting_val_str[setting_val_get(app, i)], 520, y + 28, 9);
		}
	}

	/// <summary>
	/// Back from the field menu's settings page to the options.
	/// </summary>
	private void menu_setting_ret(GameLib app)
	{
		app.sub_menu_flg = 0;
		kill_menu();
	}

	//----------------------------------------------
	//	Description windows
	//----------------------------------------------
	/// <summary>
	/// Table number num, or null for none (a cleared window has num -1).
	/// </summary>
	private SetumeiWinTbl getSetumeiWinTbl(int num)
	{
		if (num < 0 || num >= setumei_win_tbl.Length)
		{
			return null;
		}
		return setumei_win_tbl[num];
	}

	/// <summary>
	/// A copy of table num to draw lots from; an unknown number gives an empty table, which wins
	/// nothing.
	/// </summary>
	private SetumeiWinTbl cloneSetumeiTbl(int num)
	{
		SetumeiWinTbl wTbl = getSetumeiWinTbl(num);
		if (wTbl == null)
		{
			return new SetumeiWinTbl();
		}
		return wTbl.CloneWinTbl();
	}

	/// <summary>
	/// Both window slots exist and are cleared.
	/// </summary>
	private void initSetumeiWinCtrl(GameLib app)
	{
		if (workSetumeiWinCtrl == null || workSetumeiWinCtrl.Length < 2)
		{
			workSetumeiWinCtrl = new SetumeiWinCtrl[2];
		}
		for (int i = 0; i < workSetumeiWinCtrl.Length; i++)
		{
			if (workSetumeiWinCtrl[i] == null)
			{
				workSetumeiWinCtrl[i] = new SetumeiWinCtrl();
			}
			workSetumeiWinCtrl[i].init();
		}
	}
}
