/*
 * Runs two menu screens on shared gameSystem and GameLib state, plus small achievement helpers.
 * The records screen shows its statistic rows 11 per page and reads each value from app.scr_hensu
 * in the way its row pattern selects. Keys, touch page buttons or a horizontal flick change the
 * page, and two pages are drawn side by side while a slide is in progress. The skill screen moves
 * through character choice, group choice and a six-per-page list, tracked in app.selSys. A
 * confirmed pick opens a dialog, starts field use or target selection, or pushes a battle phase.
 * Each screen registers a control, draw and return triple with add_menu, and its return handler
 * resets the title and either closes the screen or steps back.
 */
using System;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;

/*
 * 王国成績 
*/
public partial class gameSystem
{
	/// <summary>
	/// 画面移行---[王国成績]<インフォメーション>
	/// </summary>
	private void menu_rireki_init(GameLib app)
	{
		if (japan)
		{
			app.menu_title = "実績";
		}
		else
		{
			app.menu_title = "Achievements";
		}
		// selGrp holds the page currently shown on the records screen, starting at the first page.
		app.selGrp = 0;
		if (japan)
		{
			// Rounds up to whole pages of 11 rows: 10 strings give (10 + 10) / 11 = 1 page, 23
			// give 33 / 11 = 3.
			app.selUse = (rireki_str_tbl.Length + (11 - 1)) / 11;
		}
		else 
		{
			app.selUse = (e_rireki_str_tbl.Length + (11 - 1)) / 11;
		}
		app.genCnt = 0;
		get_map_item_init(app);
		for (int i = 0; i < map_item_max_tbl.Length; i++)
		{
			if (map_item_max_tbl[i] > 0)
			{
				app.genCnt += map_item_max_tbl[i];
			}
		}
		for (int i = 0; i < takara_sousuu_minus_chk.Length / 2; i++)
		{
			if (app.scr_hensu[takara_sousuu_minus_chk[i * 2]] == 0)
			{
				app.genCnt -= takara_sousuu_minus_chk[i * 2 + 1];
			}
		}
		// The value from get_box_data_cnt is the total drawn after the separator pattern on the
		// 1105 row in menu_rireki_draw, and menu_rireki_ret clears it.
		app.genCnt = get_box_data_cnt(app);
		menu_flick_init(app);
		page_window_touch_init(app);
		// The three delegates are called as control, draw and return for this screen until
		// kill_menu removes it.
		add_menu(new Delegate(menu_rireki_ctrl), new Delegate(menu_rireki_draw), new Delegate(menu_rireki_ret));
		gpg_key_init(app);	// 左右ボタンの制御に必要
	}
	
	/*
	画面制御---<インフォメーション>
	*/
	private void menu_rireki_ctrl(GameLib app)
	{
		int i = 0;
		
		// Flick and page-button input only applies when there is more than one page.
		if (app.selUse > 1) {
			// A result of 0 means no flick gesture. As handled below, 2 jumps to the first page
			// and 3 jumps to the last.
			i = menu_flick_chk(app, app.selGrp, app.selUse - 1);
			if (i == 0) {
				// The page-button hit is 1-based, so i - 1 is the page index. Touching the page
				// already shown only resets the touch state.
				i = page_window_touch_ctrl(app, 640 / 2, 432, 24, 40, app.selUse, app.selGrp);
				if (i > 0) {
					if ((i - 1) != app.selGrp) {
						snd_req_sub(app, 23, 1);
						menu_flick_set(app, i-1, app.selGrp, 1, 0);
					}
					else {
						page_window_touch_init(app);
					}
				}
			}
			else if (i == 2) {
				menu_flick_set(app, 0, app.selGrp, 1, 1);
			}
			else if (i == 3) {
				menu_flick_set(app, app.selUse - 1, app.selGrp, 1, 1);
			}
		}

		// Key paging runs only in frames where no flick or touch result was taken.
		if (i == 0)
		{
			if (app.selUse > 1 && ((app.joyCnt & 128L) != 0 || (app.joyTrg & gameSystem._KEY_DIR_SC_UP) != 0))
			{
				snd_req_sub(app, 22, 1);
				// On a later page the slide starts with speed 1 toward the previous page. On the
				// first page it jumps to the last page instead, so paging wraps around.
				if (app.selGrp > 0) {
					app.menu_pos_add_x = 0;
					app.menu_pos_spd_x = 1;
				}
				else {
					menu_flick_set(app, app.selUse - 1, app.selGrp, 1, 1);
				}
			}
			else if (app.selUse > 1 && ((app.joyCnt & 64L) != 0 || (app.joyTrg & gameSystem._KEY_DIR_SC_DN) != 0))
			{
				snd_req_sub(app, 22, 1);
				// Mirrors the branch above: it slides toward the next page, and from the last page
				// it jumps back to page 0.
				if (app.selGrp < app.selUse - 1) {
					app.menu_pos_add_x = 0;
					app.menu_pos_spd_x = -1;
				}
				else {
					menu_flick_set(app, 0, app.selGrp, 1, 1);
				}
			}
			else
			{
				gpg_key_ctrl(app);	// 左右ボタンがあるダイアログの場合
			}
		}
		
		if (app.selUse > 1) {
			// menu_flick_ctrl moves selGrp as the slide finishes. A pending jump target then
			// overrides it and is cleared back to -1.
			i = menu_flick_ctrl(app, ref app.selGrp, 1);
			if (i != 0 && app.menu_flick_jump_idx >= 0) {
				app.selGrp = app.menu_flick_jump_idx;
				app.menu_flick_jump_idx = -1;
			}
		}
	}
	
	/*
	画面表示---<インフォメーション>
	*/
	private void menu_rireki_draw(GameLib app)
	{
		int j, k, m, n;
		int menu_ofs = 288;
		int kai, i;
		int loop_times = 1;
		int zure_increase = 1;
		long chk_value = 0;
		// Each row holds a scr_hensu slot and a read mode: 0 reads the slot directly, 1 uses
		// sint_get, anything else uses sint_get2 over the slot and the next two. The row index kai
		// + k is shared with the string tables.
		int[][] grp_pattern = new int[][]{
			new int[]{1097,1,0}, // モンスター図鑑  : 捕縛限定モンスターを除くモンスター図鑑の達成率が表示される
			new int[]{1005,1,0}, // 闘技場達成率    : 闘技場の達成率が表示される
			new int[]{3450,0,0}, // マップ達成率    : 探索するマップの場所への到達率が表示される
			new int[]{1105,0,0}, // 獲得宝箱数      : カバン内及び各フィールドに生成された獲得した宝箱の数及び生成される可能性のある総宝箱数が表示される
			new int[]{1099,1,0}, // 訪問NPC数       : 訪問したNPCの数と訪問対象となる全NPCの数が表示される
			new int[]{1085,1,0}, // 累計経過日       
			new int[]{1103,1,0}, // エンドレス進行状況
			new int[]{1010,1,0}, // 調理達成率      : 調理の達成率が表示される
			new int[]{3190,0,0}, // ショップ数      : 購入したショップの数と全てのショップの数が表示される
			new int[]{1048,0,0}  // ディスク取得
		};
		
		menu_title_draw(app, 88, 270 - 32);
		window_draw(app, 12, menu_ofs, 616, 518, 1, 0, 100);
		
		draw_ptn_sub2f(app, 310, 16, menu_ofs + 122, 606f / get_ptn_width(app, 310), 1.0f, 0, 100, 100, 0, 0, 0, 0, 0, 0);
		
		setFont(0, 32);
		__setColor(app, 0xffffff);
		if (japan)
		{
			drawString_sub(app, "ゲームの成績情報", 320, menu_ofs + 52, 9);
		}
		else 
		{
			drawString_sub(app, "Game Grade Information", 320, menu_ofs + 52, 9);
		}

		setFont(0, 24);
		if (app.selUse > 1)
		{
			if (app.menu_flick_jump_idx < 0) {
				// While a jump is pending, the page indicator shows the target page with no drag
				// offset.
				page_window_draw(app, 320, menu_ofs + 144, 24, 40, app.selUse, app.selGrp, app.menu_pos_add_x, 640);
			}
			else {
				page_window_draw(app, 320, menu_ofs + 144, 24, 40, app.selUse, app.menu_flick_jump_idx, 0, 640);
			}
		}

		n = m = 0;
		i = j = 0;

		if (app.selUse > 1) {
			drag_area_set(0, -screen_ofx, -screen_ofy, screen_width, screen_height, 0, 0, 0, 0, 0, 0, 0, 0);
		}

		// ドラッグ中
		if (app.menu_pos_add_x != 0) {
			// During a drag, drawing goes through a full-screen 2D request with clipping off so
			// the neighbouring page can be placed outside the window. It is undone after the loop.
			req_flush(loop_times);
			g2d_req_init(layer_zoom[cam_layer], n + screen_ofx, i - screen_ofy, 640, 960, 320, 480);
			clip_enable_flg = false;

			n -= screen_ofx;
			i -= screen_ofy;

			// A second pass draws the neighbouring page that slides in beside the current one.
			loop_times = 2;
		}

		int show_grp = app.selGrp;
		for (int l = 0; l < loop_times; ++l) {
			m = n + app.menu_pos_add_x;
			// A positive drag offset reveals the previous page, so the second pass steps back
			// instead of forward.
			if (l != 0 && app.menu_pos_add_x > 0) {
				zure_increase = -1;
			}

			if (app.menu_flick_jump_idx >= 0 && l > 0) {
				show_grp = app.menu_flick_jump_idx;
			}
			else {
				show_grp += l * zure_increase;
			}

			// Example: with selGrp 1 and a drag of +100, the second pass draws page 0 at m = n +
			// 100 - 640, left of the current page.
			m += 640 * (l * zure_increase);
			
			j = i - 12;
			// kai is the index of the first row on the page being drawn.
			kai = show_grp * 11;
			
			__setColor(app, 0xffffff);
			for (k = 0; k < 11; k++)
			{
				if (japan)
				{
					if (kai + k >= rireki_str_tbl.Length) break;
				}
				else
				{
					if (kai + k >= e_rireki_str_tbl.Length) break;
				}
				
				if (japan)
				{
					_drawString(get_quest_setumei_chg(app, rireki_str_tbl[kai + k]), m + 12 + 52, j + menu_ofs + 164 + (k * 28));
				}
				else 
				{
					_drawString(get_quest_setumei_chg(app, e_rireki_str_tbl[kai + k]), m + 12 + 52, j + menu_ofs + 164 + (k * 28));
				}
				
				{
					if (grp_pattern[kai + k][1] == 0)
					{
						chk_value = app.scr_hensu[grp_pattern[kai + k][0]];
					}
					else
					{
						if (grp_pattern[kai + k][1] == 1)
						{
							chk_value = sint_get(app, app.scr_hensu, grp_pattern[kai + k][0]);
						}
						else 
						{
							chk_value = sint_get2(app, app.scr_hensu, grp_pattern[kai + k][0],(grp_pattern[kai + k][0] + 1),(grp_pattern[kai + k][0] + 2));
						}
					}

					// The treasure row draws found / total, with the total taken from app.genCnt
					// rather than from scr_hensu.
					if (grp_pattern[kai + k][0] == 1105)
					{
						draw_kazu_ptn(app, chk_value,1,m + 12 + 552 - 48,j + menu_ofs + 164 + (k * 28) + 4,1,0,0,0xffffff);
						draw_ptn(app, 392,m + 12 + 552 - 36,j + menu_ofs + 164 + (k * 28) + 4);
						draw_kazu_ptn(app, app.genCnt,1,m + 12 + 552,j + menu_ofs + 164 + (k * 28) + 4,1,0,0,0xffffff);
					}
					else if (grp_pattern[kai + k][0] == 1085)
					{
						// The 1085 row adds the value read from slot 1101 and caps the sum at
						// 99999999 so it fits eight digits.
						chk_value += sint_get(app, app.scr_hensu, 1101);
						if (chk_value > 99999999)
						{
							chk_value = 99999999;
						}
						draw_kazu_ptn(app, chk_value,1,m + 12 + 552,j + menu_ofs + 164 + (k * 28) + 4,1,0,0,0xffffff);
					}
					else 
					{
						draw_kazu_ptn(app, chk_value,1,m + 12 + 552,j + menu_ofs + 164 + (k * 28) + 4,1,0,0,0xffffff);
					}
				}
			}
		}
		
		// Restores the normal draw request and clipping after the drag passes.
		if (app.menu_pos_add_x != 0) {
			req_flush(1);
			g2d_req_init(layer_zoom[cam_layer]);
			clip_enable_flg = true;
		}
		
		if (app.selUse > 1)
		{
			// The two scroll arrows bob by sysTim / 4 % 4 pixels. Each one also registers a touch
			// key mapped to the scroll-up or scroll-down direction.
			draw_ptn_sub2(app, 244,34-app.sysTim/4 % 4,menu_ofs + 292,100,100,0,70,100,0,0,0,0,0,0);
			sys_key_req(KEY_DIR_SC_UP, 0, menu_ofs + 292 + 2, 28 * 3, 20 * 3, 1, 2);
			draw_ptn_sub2(app, 245,100*5+64+app.sysTim/4 % 4,menu_ofs + 292,100,100,0,70,100,0,0,0,0,0,0);
			sys_key_req(KEY_DIR_SC_DN, 559, menu_ofs + 292 + 2, 82, 20 * 3, 1, 2);
		}

		// The left/right button row is hidden while a page is sliding.
		if (app.menu_pos_add_x == 0) {
			gpg_key_draw(app);		// 左右ボタンがあるダイアログの場合
		}
	}

	/*
	画面終了---<インフォメーション>
	*/
	private void menu_rireki_ret(GameLib app)
	{
		// Clears the box total and the title set for this screen, then returns to the system menu
		// at entry 10.
		app.sub_cock_draw_cancel_flg= 0;
		app.genCnt = 0;
		if (japan)
		{
			app.menu_title = "システム";
		}
		else 
		{
			app.menu_title = "System";
		}
		app.selMnu = 10;
		kill_menu();
	}

	/// <summary>
	/// 功績ウィンドウ全開放
	/// </summary>
	public void board_point_all_open(GameLib app) 
	{
		// Sets trophy 22 in group 0 directly, without any condition.
		scr_trophy_set(app, 0, 22);
	}

	/// <summary>
	/// 功績ウィンドウ開閉数カウントアップ処理
	/// </summary>
	public void board_point_open_count_up(GameLib app, int add) 
	{
		Update_Counter(app, 3191, add);
	}

	/// <summary>
	/// 職Lv達成チェック
	/// </summary>
	private void job_lv_master_chk(GameLib app, int chr, int job)
	{
		// 職Lv15達成時に功績をゲットする
		int[] set_kouseki = new int[]{25,26,27,28,29,30,34,32,31,33};
		// The table maps a job index to its trophy id. Jobs past the table end get no trophy, and
		// the trophy is set once the job level reaches 15.
		if (job < set_kouseki.Length)
		{
			if (get_ply_job_lv(app, chr, job, 0) >= 15)
			{
				scr_trophy_set(app, 0, set_kouseki[job]);
			}
		}
	}

	private void menu_skill_init(GameLib app)
	{
		app.sftKeyChg = 3;
		app.sftKeyChg2 = 0;
		app.show_chr_sel = 1;
		app.show_chr = 0;
		// scr_hensu from 269 onward maps a party slot to a character id. The list is built for the
		// character in slot show_chr.
		int chr = app.scr_hensu[269 + app.show_chr];
		app.selPos = 0;
		app.selGrp = 0;
		app.selSys = 0;

		app.itemIdx = 0;
		app.itemIdxSta = 0;
		app.selSubMnu = 0;
		app.sftKeyChg2 = 0;
		app.use_zoku_max = 1;
		use_skill_list_set(app, 0, chr, 2);

		if (japan)
		{
			app.menu_title = "スキル";
		}
		else
		{
			app.menu_title = "Skill";
		}
		menu_flick_init(app);
		page_window_touch_init(app);
		app.selSys = 2;	// キャラ変更用
		// Starts in character choice (selSys 2), with the selection cursor over app.player_max
		// party members.
		sel_ctrl_sub_init(app, 2, app.show_chr, app.player_max,2,1);
		add_menu(new Delegate(menu_skill_ctrl), new Delegate(menu_skill_draw), new Delegate(menu_skill_ret));
	}
	
	private void menu_skill_ctrl(GameLib app)
	{
		int k, w;
		int i = 0, dec = 0;
		int add_y = 0;
		int a,b,c;
		int x,cnt;

		w = 0;
		// c is the character id of the party slot being viewed. It is refreshed later if show_chr
		// changes.
		c = app.scr_hensu[269 + app.show_chr];

		// All input is ignored while a dialog is open.
		if (app.dialogFlg == 0)
		{
			// Touch keys are read only when none of the masked held-key bits are set and no page
			// slide is running.
			if ((app.joyCnt & 1225L) == 0
			   && app.menu_pos_add_x == 0)
			{
				// Touch keys in this mask pick a group tab. get_sc_key_idx turns the hit key into
				// the group index.
				if ((app.joyTrg & 1032192L) != 0)
				{
					a = get_sc_key_idx(app.joyTrg & 1032192L);

					if (app.selGrp != a)
					{
						snd_req_sub(app, 22, 1);
						app.selGrp = a;
						app.itemIdx = 0;
						app.itemIdxSta = 0;
						if (app.battle_flg != true)
						{
							use_skill_list_set(app, 0, c, 0);
							sel_ctrl_init(app, 1, app.selGrp, app.use_zoku_max);
							
							app.selSys = 0;
							if (app.have_item_list_max > 0)
							{
								app.selSys = 1;
							}
						}
						else 
						{
							// In battle, every group below the last two filters the list by the
							// attribute bit of use_zoku_tbl. The second-to-last uses list mode 4,
							// and the last builds its own list.
							if (app.selGrp < app.use_zoku_max - 1)
							{
								use_skill_list_set(app, 1 << app.use_zoku_tbl[app.selGrp], c, 1);
								app.item_show_mode = 2;
							}
							else if (app.selGrp < app.use_zoku_max)
							{
								use_skill_list_set(app, -1, c, 4);
								app.item_show_mode = 3;
							}
							else 
							{
								// Adds one entry for each of up to three battle positions that is
								// filled. Example: for k = 1 with scr_hensu[40] = 85, the id is
								// 453 + 3 + 2 = 458.
								app.have_item_list_max = 0;
								for (k = 0; k < 3; k++)
								{
									if ( btl_narabi_idx_get2(app, k + 1) != -1)
									{
										app.have_item_list[app.have_item_list_max++] = (short)(453 + k * 3 + app.scr_hensu[39 + k]/40);
									}
								}
								app.item_show_mode = 6;
							}
							sel_ctrl_init(app, 1, app.selGrp, app.use_zoku_max);
						}
					}
					else
					{
						// Tapping the tab already selected just moves focus into the list, if it
						// has entries.
						if (app.selSys == 0 && app.have_item_list_max > 0)
						{
							app.selSys = 1;
						}
					}
					// w = 1 skips the regular cursor handling for the rest of this frame.
					w = 1;
				}
				else if (app.selSys == 1 && (app.joyTrg & 4293918720L) != 0)
				{
					// List touch keys follow six group keys, so subtracting 6 and adding the page
					// start gives the list index. Tapping the row already selected confirms it.
					a = get_sc_key_idx(app.joyTrg & 4293918720L) - 6 + app.itemIdxSta;
					if (app.itemIdx != a)
					{
						snd_req_sub(app, 22, 1);
						app.itemIdx = a;
					}
					else
					{
						dec = 1;
					}
				}
				else if(app.battle_flg != true)
				{
					if ((app.joyTrg & 8321499136L) != 0)
					{
						// Character touch keys start at key index 14. Picking one forces the
						// character-change path below through dec = 2.
						a = get_sc_key_idx(app.joyTrg & 8321499136L) - 14;
						app.show_chr = (SByte)a;
						dec = 2;
					}
				}
			}
			if (w == 0)
			{
				if (app.selSys == 0 && app.menu_pos_add_x == 0)
				{
					// sel_ctrl moves the group cursor. A new group resets the list to its top and
					// rebuilds it exactly like the tab-touch path above.
					a = sel_ctrl(app);
					if (a != app.selGrp)
					{
						app.selGrp = a;
						app.itemIdx = 0;
						app.itemIdxSta = 0;
						if (app.battle_flg != true) 
						{
							use_skill_list_set(app, 0, c, 0);
						}
						else 
						{
							if (app.selGrp < app.use_zoku_max - 1)
							{
								use_skill_list_set(app, 1 << app.use_zoku_tbl[app.selGrp], c, 1);
								app.item_show_mode = 2;
							}
							else if (app.selGrp < app.use_zoku_max)
							{
								use_skill_list_set(app, -1, c, 4);
								app.item_show_mode = 3;
							}
							else 
							{
								app.have_item_list_max = 0;
								for (k = 0; k < 3; k++)
								{
									if (btl_narabi_idx_get2(app, k + 1) != -1)
									{
										app.have_item_list[app.have_item_list_max++] = (short)(453 + k * 3 + app.scr_hensu[39 + k]/40);
									}
								}
								app.item_show_mode = 6;
							}
						}
					}
					else
					{
						if (app.have_item_list_max > 0)
						{
							if (app.battle_flg != true)
							{
								// On the field, key bit 1 leaves for character choice and key bit
								// 8 enters the list at the page top.
								if ((app.joyTrg & 1L) != 0)
								{
									snd_req_sub(app, 22, 1);
									app.selSys = 2;
								}
								else if ((app.joyTrg & 8L) != 0)
								{
									snd_req_sub(app, 22, 1);
									app.selSys = 1;
									app.itemIdx = app.itemIdxSta;
								}
							}
							else
							{
								if (app.have_item_list_max > 0)
								{
									if ((app.joyTrg & 1L) != 0)
									{
										snd_req_sub(app, 22, 1);
										app.selSys = 1;
										// Enters the list on its last row: page start + 4,
										// stepping back two rows until it lands inside the list.
										// With page start 6 and 9 entries, 10 becomes 8.
										app.itemIdx = app.itemIdxSta + 6 - 2;
										while (app.itemIdx >= app.have_item_list_max)
										{
											app.itemIdx -= 2;
										}
									}
									else if ((app.joyTrg & 8L) != 0)
									{
										snd_req_sub(app, 22, 1);
										app.selSys = 1;
										app.itemIdx = app.itemIdxSta;
									}
								}
							}
						}
						else if (app.battle_flg != true && (app.joyTrg & 9L) != 0)
						{
							snd_req_sub(app, 22, 1);
							app.selSys = 2;
						}
					}
				}
				else
				{
					// Character choice: a confirm, or a character touch, rebuilds the list for
					// that slot and enters it. Otherwise the cursor only moves show_chr.
					if ((app.selSys == 2 || dec == 2) && app.menu_pos_add_x == 0)
					{
						if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || dec != 0)
						{
							snd_req_sub(app, 23, 1);
							// スキルと所持アイテムを選択できる状態
							c = app.scr_hensu[269 + app.show_chr];
							app.selPos = 0;
							app.selGrp = 0;
							app.itemIdx = 0;
							app.itemIdxSta = 0;
							app.selSubMnu = 0;
							app.sftKeyChg2 = 0;
							app.selSys = 1;
							use_skill_list_set(app, 0, c, 2);

							if (japan)
							{
								app.menu_title = string.Format("{0}のスキル", get_chr_name(app, c));
							}
							else
							{
								app.menu_title = string.Format("{0}'s Skills", get_chr_name(app, c));
							}
							menu_flick_init(app);
							page_window_touch_init(app);
						}
						else
						{
							app.show_chr = (sbyte)sel_ctrl(app);
						}
					}
					else
					{
						// a is the start index of the last page: 13 entries give 12, exactly 12
						// give 6.
						a = app.have_item_list_max / 6 * 6;
						if (a == app.have_item_list_max)
						{
							a -= 6;
						}

						i = menu_flick_chk(app, app.itemIdxSta, a);
						if (i == 0) {
							// Page count rounds up to whole pages of 6, and the current page is
							// itemIdxSta / 6.
							i = page_window_touch_ctrl(app, 640 / 2, 432 + add_y, 24, 40, (app.have_item_list_max + (6 - 1)) / 6, app.itemIdxSta / 6);
							if (i > 0) {
								if ((i - 1) != app.itemIdxSta / 6) {
									snd_req_sub(app, 23, 1);
									menu_flick_set(app, i-1, app.itemIdxSta, 6, 0);
								}
								else {
									page_window_touch_init(app);
								}
							}
						}
						else if (i == 2) {
							menu_flick_set(app, 0, app.itemIdxSta, 6, 1);
						}
						else if (i == 3) {
							menu_flick_set(app, a / 6, app.itemIdxSta, 6, 1);
						}
						
						if (i == 0) {
							if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || dec != 0)
							{
								if (app.have_item_list_max > 0)
								{
									if (app.battle_flg != true)
									{
										//フィールドで使えるスキル
										if (skill_use_chk(app, app.scr_hensu[269 + app.show_chr], app.have_item_list[app.itemIdx], get_chr_sp(app, app.scr_hensu[269 + app.show_chr]), 0) == 0)
										{
											//キャラ専用スキルかどうかのチェック
											if (use_job_skill_limit_chk(app, app.show_chr, app.have_item_list[app.itemIdx]) != 0)
											{
												// The skill is limited to certain jobs. The dialog
												// lists the character's job names from entry b to 2
												// of that job's three-name block.
												string kigou = string.Empty;
												app.dialogFlg = 2;

												// b is the first index of that character job's
												// three-name block that the loop lists.
												b = use_job_skill_limit_get(app, app.have_item_list[app.itemIdx]);
												for (a = b; a < 3; a++)
												{
													if (japan)
													{
														kigou = kigou + "「" + job_str_tbl[app.scr_hensu[3394 + app.scr_hensu[269 + app.show_chr]] * 3 + a] + "」";
													}
													else 
													{
														kigou = kigou + "「" + e_job_str_tbl[app.scr_hensu[3394 + app.scr_hensu[269 + app.show_chr]] * 3 + a] + "」";
													}
												}
												if (japan)
												{
													app.diaSubStr = "使用できるスキルです｡";
													dialog(app, kigou + "が");
												}
												else
												{
													app.diaSubStr = " is a useable skills.";
													dialog(app, kigou + " ");
												}
											}
											else
											{
												// Needs parameter 6 above 0 and none of the masked
												// status bits in the character's scr_hensu entry at
												// 1040 + id.
												if (chr_para_get(app, app.scr_hensu[269 + app.show_chr], 6) > 0
												   && (app.scr_hensu[1040 + app.scr_hensu[269 + app.show_chr]] & 295936) == 0)
												{
													snd_req_sub(app, 23, 1);
													// Skills whose column 8 or 9 is 117 and whose column
													// 7 is 0 open the warp screen instead of target
													// selection.
													if ((skill_data_tbl[app.have_item_list[app.itemIdx]][8] == 117 // 冒険費使用
													   || skill_data_tbl[app.have_item_list[app.itemIdx]][9] == 117)
													   && skill_data_tbl[app.have_item_list[app.itemIdx]][7] == 0)
													{
														// The warp starts only when slot 256 is 0 and slot
														// 299 is not positive. Otherwise a failure dialog is
														// shown.
														if (app.scr_hensu[256] == 0 && app.scr_hensu[299] <= 0)
														{
															app.mnuFlg |= 1048576;
															menu_item_warp_init(app, new Delegate(menu_skill_draw));
															app.item_use_mode = 5;
															app.use_item_num = app.have_item_list[app.itemIdx];
															app.use_item_chr = app.scr_hensu[269 + app.show_chr];
															app.use_item_wait_cnt = 0;
														}
														else 
														{
															app.sftKeyChg = 0;
															app.dialogFlg = 2;

															if (japan)
															{
																dialog(app, "使用できませんでした｡");
															}
															else 
															{
																dialog(app, " cannot be used!");
															}
														}
													}
													else
													{
														app.joy_wait = 3;
														// Column 2 equal to 10, or an effect of 133, uses
														// column 3 to choose between no-target use (mode 5,
														// party cursor) and targeted use (mode 6). Every
														// other skill goes to targeted use.
														if (skill_data_tbl[app.have_item_list[app.itemIdx]][2] == 10
														   || skill_data_tbl[app.have_item_list[app.itemIdx]][8] == 133    // 器用の神の贈り物
														   || skill_data_tbl[app.have_item_list[app.itemIdx]][9] == 133    // 器用の神の贈り物
														   ) 
														{
															if (skill_data_tbl[app.have_item_list[app.itemIdx]][3] == 0) 
															{
																app.item_use_mode = 5; // 対象なしスキル
																cnt = 0;
																app.selUse = cnt;
																sel_ctrl_sub_init(app, 2, app.selUse, app.player_max, 2, 1);
															}
															else 
															{
																app.item_use_mode = 6; // 対象スキル
																cnt = 0;
																app.selUse = cnt;
																sel_ctrl_init(app, 0,app.selUse, 2);
															}
														}
														else 
														{
															app.item_use_mode = 6; // 対象スキル
															cnt = 0;
															app.selUse = cnt;
															sel_ctrl_init(app, 0,app.selUse, 2);
														}
														// These fields carry the chosen skill and user into
														// the use flow that bit 8192 of mnuFlg starts.
														app.use_item_num = app.have_item_list[app.itemIdx];
														app.use_item_chr = app.scr_hensu[269 + app.show_chr];
														app.mnuFlg |= 8192;
														app.sftKeyChg2 = 0;
														app.show_chr_sel = 0;
														app.not_flip_cnt = 1;
														app.use_item_wait_cnt = 0;
													}
												}
												else 
												{
													app.dialogFlg = 2;

													if (japan)
													{
														dialog(app, "使用できる状態ではありません！");
													}
													else 
													{
														dialog(app, "Cannot use!");
													}
												}
											}
										}
									}
									else
									{
										//戦闘で使えるスキル
										x = app.have_item_list[app.itemIdx];
										// An entry of -1 is ignored.
										if (x != -1) 
										{
											// A column-8 effect of 22 is refused when the living
											// count plus the excluded count equals btl_ply_max.
											if (skill_data_tbl[x][8] != 22 || living_chr_get(app, 0) + jyogai_chk(app, 0) != app.btl_ply_max) 
											{
												// A column-8 effect of 117 is allowed only while
												// btl_esc_flg is set.
												if (skill_data_tbl[x][8] != 117 || app.btl_esc_flg == true) 
												{
													// A column-9 effect of 383 requires item column 13
													// in stock, and item column 12 in stock unless it is
													// -1.
													if (skill_data_tbl[x][9] != 383 || ((skill_data_tbl[x][12] == -1 || item_get(app, skill_data_tbl[x][12]) > 0) && item_get(app, skill_data_tbl[x][13]) > 0))
													{
														// キャラ専用スキルかどうかのチェック
														if (use_job_skill_limit_chk(app, app.btl_act_que_tbl[0], x) != 0)
														{
															string kigou = string.Empty;
															app.dialogFlg = 2;

															b = use_job_skill_limit_get(app, x);
															for (a = b; a < 3; a++)
															{
																if (japan)
																{
																	kigou = kigou + "「" + job_str_tbl[app.scr_hensu[3394 + app.scr_hensu[269 + app.btl_act_que_tbl[0]]] * 3 + a] + "」";
																}
																else 
																{
																	kigou = kigou + "「" + e_job_str_tbl[app.scr_hensu[3394 + app.scr_hensu[269 + app.btl_act_que_tbl[0]]] * 3 + a] + "」";
																}
															}
															if (japan)
															{
																app.diaSubStr = "使用できるスキルです｡";
																dialog(app, kigou + "が");
															}
															else 
															{
																app.diaSubStr = " is a useable skills.";
																dialog(app, kigou + " ");
															}
														}
														else
														{
															c = app.scr_hensu[269 + app.btl_act_que_tbl[0]];

															app.skillIdxSta = x;
															// Pushes the current phase onto ret_btl_pha so that
															// a failed cost check, or a later return, can
															// restore it.
															app.ret_btl_pha[app.ret_btl_pha_idx++] = app.btl_pha;
															app.selUse = 0;
															app.btl_com_dat = 2;	// 味方
															// スキル使い直しコンボかメンバーループの場合はスキルコストのチェックはスキップ
															if (app.bcombo_ply_flg == true
															    || skill_use_chk(app, c, app.skillIdxSta, get_btl_chr_sp_write(app, app.btl_act_que_tbl[0]), 1) == 0)
															{
																// Marks the acting character with flag bit 4 and its
																// chosen skill. The list cursor is saved in the Keep
																// fields so it can be restored afterwards.
																snd_req_sub(app, 23, 1);
																app.btl_chr_flg[app.btl_act_que_tbl[0]] |= 4;
																app.btl_chr_skill[app.btl_act_que_tbl[0]] = (short)app.skillIdxSta;
																app.not_flip_cnt = 1;
																app.sftKeyChg2 = 0;
																app.tag_set_flg = false;
																app.itemIdxKeep = app.itemIdx;
																app.itemIdxStaKeep = app.itemIdxSta;
																// Column 2 of 10 or 11 with a column 3 other than 14
																// goes to phase 6 with fast_tag_set(app, 0) and an
																// alpha reset. Every other skill goes to phase 7
																// with fast_tag_set(app, 1).
																if (skill_data_tbl[app.skillIdxSta][2] == 10
																	|| skill_data_tbl[app.skillIdxSta][2] == 11
																	)
																{
																	if (skill_data_tbl[app.skillIdxSta][3] != 14)
																	{
																		app.btl_pha = 5+1;
																		fast_tag_set(app, 0);
																		btl_alpha_pos_reset(app);
																	}
																	else
																	{
																		app.btl_pha = 5+2;
																		fast_tag_set(app, 1);
																	}
																}
																else
																{
																	app.btl_pha = 5+2;
																	fast_tag_set(app, 1);
																}

																if ((app.joyTrg & _KEY_DIR_SELECT) != 0)
																{
																	app.tap_key_select = true;
																}
															}
															else
															{
																// Pops the phase pushed above, so the stack index
																// and btl_pha are as they were before the pick.
																app.ret_btl_pha_idx--;
																app.btl_pha = app.ret_btl_pha[app.ret_btl_pha_idx];
															}
														}
													}
												}
											}
										}
									}
								}
							}
							else
							{
								a = app.itemIdx;
								// Mode 6 is the one-column list. At the first or last entry,
								// cursor movement is skipped while the matching key bit is held.
								if (app.item_show_mode == 6)
								{
									if ((app.joyCnt & 8L) == 0 || app.itemIdx != app.have_item_list_max - 1)
									{
										if ((app.joyCnt & 1L) == 0 || app.itemIdx != 0)
										{
											item_csr_ctrl3(app, 3, app.have_item_list_max, 1, ref app.itemIdx, ref app.itemIdxSta);
										}
									}
								}
								else
								{
									// Other list modes move the cursor in two columns.
									item_csr_ctrl3(app, 3, app.have_item_list_max, 2, ref app.itemIdx, ref app.itemIdxSta);
								}
								if (a == app.itemIdx)
								{
									if ((app.joyCnt & 1L) != 0)
									{
										snd_req_sub(app, 22, 1);
										// If the cursor did not move, key bit 1 wraps to the
										// page's last row in the same column, stepping back two
										// rows until it lands inside the list.
										app.itemIdx = app.itemIdx + 6 - 2;
										while (app.itemIdx >= app.have_item_list_max)
										{
											app.itemIdx -= 2;
										}
									}
									else if ((app.joyCnt & 8L) != 0)
									{
										snd_req_sub(app, 22, 1);
										// Key bit 8 wraps to the page's top row, keeping the
										// column: with page start 6 and itemIdx 9, itemIdx becomes
										// 7.
										app.itemIdx = app.itemIdxSta + app.itemIdx % 2;
									}
								}
							}
						}

						// Keeps the old page start so the cursor can shift by the same amount as
						// the page.
						a = app.itemIdxSta;
						i = menu_flick_ctrl(app, ref app.itemIdxSta, 6);
						if (i != 0) {
							if (app.menu_flick_jump_idx >= 0) {
								app.itemIdx = app.itemIdxSta = app.menu_flick_jump_idx;
								if (app.menu_flick_jump_csr >= 0) {
									app.itemIdx = app.menu_flick_jump_csr;
								}
								app.menu_flick_jump_idx = -1;
								app.menu_flick_jump_csr = -1;
							}
							else {
								// Example: itemIdx 7 on the page starting at 6, after a flick to
								// page start 0, becomes 1.
								app.itemIdx += app.itemIdxSta - a;
							}
							// Clamps the cursor to the last entry when the new page is shorter.
							if (app.itemIdx >= app.have_item_list_max) {
								app.itemIdx = app.have_item_list_max - 1;
							}
						}
					}
				}
			}
		}
	}

	/*
	画面表示---<スキル>
	*/
	private void menu_skill_draw(GameLib app)
	{
		// Drawing is fully delegated to chr_skill_draw in mode 0.
		chr_skill_draw(app, 0);
	}
	
	/*
	画面終了---<スキル>
	*/
	private void menu_skill_ret(GameLib app)
	{
		// Backing out of character choice returns to the main menu, with its cursor at selMnu over
		// 12 entries. Backing out of the list returns to character choice instead of closing.
		if (app.selSys == 2) 
		{
			app.sftKeyChg2 = 0;
			app.show_chr_sel = 0;
			sel_ctrl_sub_init(app, 2, app.selMnu,(SByte)12,3,1);
			if (japan)
			{
				app.menu_title = "MENU";
			}
			else 
			{
				app.menu_title = "Menu";
			}
			kill_menu();
		}
		else 
		{
			app.selSys = 2;
			
			if (japan)
			{
				app.menu_title = "スキル";
			}
			else 
			{
				app.menu_title = "Skill";
			}
			sel_ctrl_sub_init(app, 2, app.show_chr, app.player_max,2,1);
		}
	}

	/// <summary>
	/// 特殊スキル説明追加情報
	/// </summary>
	private string spe_skill_setumei_add(GameLib app, int skill_no, int idx)
	{
		int flg,k;
		
		string ret = string.Empty;

		// Skills 129–131 append a tier based on how many of the 15 flags 480–494 are 2 or 3.
		if (skill_no >= 129 && skill_no < 132) 
		{
			flg = 0;
			for (k = 480; k <= 494; k++) 
			{	// フラグチェック
				if (app.scr_flg[k] == 2 || app.scr_flg[k] == 3)
				{	// クリア済み
					flg++;
				}
			}
			// Tiers: none set gives 0, 1–5 give 1, 6–10 give 2, 11–14 give 3, and all 15 give 4.
			// Seven set flags give tier 2.
			k= 0;
			if (flg >= 1 && flg < 6)
			{
				k = 1;
			}
			else if (flg >= 6 && flg < 11)
			{
				k = 2;
			}
			else if (flg >= 11 && flg < 15)
			{
				k = 3;
			}
			else if (flg >= 15)
			{
				k = 4;
			}

			if (japan)
			{
				ret = "現在" + skill_add_setumei[0, k];
			}
			else 
			{
				ret = "Current: " + e_skill_add_setumei[0, k];
			}
		}

		if (skill_no >= 156 && skill_no < 159)
		{
			k = 0;
			// Checked from the highest milestone down, so the first flag that is set decides the
			// tier.
			if (app.scr_flg[456] >= 1)
			{
				k = 4;
			}
			else if (app.scr_flg[442] >= 1)
			{
				k = 3;
			}
			else if (app.scr_flg[423] >= 1)
			{
				k = 2;
			}
			else if (app.scr_flg[418] >= 1)
			{
				k = 1;
			}

			if (japan)
			{
				ret = "現在" + skill_add_setumei[1, k];
			}
			else 
			{
				ret = "Current: " + e_skill_add_setumei[1, k];
			}
		}
		// Skills outside both ranges return an empty string.
		return ret;
	}
}
