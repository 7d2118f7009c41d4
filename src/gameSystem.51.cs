/*
 * Covers the menu side of the game: drawing a character bust with face overlays, checking whether
 * gacha pulls would push held items past their caps, summing weapon attack from script variables,
 * horizontal flick paging, and the save menu. The save menu is a phase machine held in
 * app.sys_menu_pha. menu_save_init sets phase 25 and registers menu_save_ctrl, menu_save_draw and
 * menu_save_ret through add_menu. menu_save_ctrl then moves from 25 to 26 (confirm), then to 27
 * (saved) or 28 (failed), and back to 25, while menu_save_draw renders the overlay for the current
 * phase. Flick paging shares menu_pos_spd_x, menu_pos_add_x and menu_flick_jump_idx:
 * menu_flick_chk or menu_flick_set starts a slide, menu_flick_ctrl moves it until it lands, and
 * menu_flick_init clears it.
 */
using System;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

public partial class gameSystem{
	// Page dots of the save and load lists: one dot per slot (5 slots). Nothing set it, and 0
	// divided by zero in menu_save_ctrl/menu_load_ctrl.
	private int ONE_PAGE_SAVE = 5;

	/// <summary>
	/// Draws the body pattern (base + 53) at x,y with the given alpha, then up to two face overlays
	/// at full alpha. It draws nothing if the base pattern's image slot in shared_data.all_img is
	/// -1. x and y are shifted into the base pattern's frame before the overlays are placed, so
	/// face_pos_tbl offsets are relative to the base pattern, not the body.
	/// </summary>
	private void menu_bup_draw(gameSystem.GameLib app,int x,int y,int chr,int hyoujyou,int tere,int alpha)
	{
		// Base pattern number for each chr, so chr must be 0..4.
		int[] array =
		{
			966,
			1020,
			1074,
			1128,
			1182
		};
		// One row per hyoujyou (0..4). Column 0 selects the first overlay (0 = none unless tere is
		// set) and column 1 the second (0 = none). Row 4 repeats row 1.
		int[,] array2 = new int[,]
		{
			{ 0, 0 },
			{ 1, 1 },
			{ 2, 2 },
			{ 3, 3 },
			{ 1, 1 }
		};
		int num = -1;
		int num2 = -1;
		int num3 = array[chr];
		int num4 = app.all_idx[num3];
		if (this.shared_data.all_img[num4] == -1)
		{
			return;
		}
		this.draw_ptn_sub2(app, num3 + 53, x, y, 100, 100, 0, alpha, 100, 0, 0, 0, 0, 0, 0);
		// all_ptn holds four ints per pattern and the first two are read as an offset. If the
		// body's first value is 10 and the base's is 4, x moves left by 6.
		num4 = (num3 + 53) * 4;
		int num5 = app.all_ptn[num4];
		int num6 = app.all_ptn[num4 + 1];
		num4 = array[chr] * 4;
		x -= num5 - app.all_ptn[num4];
		y -= num6 - app.all_ptn[num4 + 1];
		// With tere set, the first overlay comes from the block at 36 and is drawn even for column
		// 0. Otherwise it comes from the block at 0 and is drawn only for column values above 0.
		// For hyoujyou 2 with tere 0, the overlays are base + face_ptn_ofs_tbl[1] and base +
		// face_ptn_ofs_tbl[19].
		if (tere != 0)
		{
			num = num3 + this.face_ptn_ofs_tbl[36 + array2[hyoujyou, 0]];
		}
		else if (array2[hyoujyou, 0] > 0)
		{
			num = num3 + this.face_ptn_ofs_tbl[array2[hyoujyou, 0] - 1];
		}
		if (array2[hyoujyou, 1] > 0)
		{
			num2 = num3 + this.face_ptn_ofs_tbl[18 + (array2[hyoujyou, 1] - 1)];
		}
		if (num >= 0)
		{
			num5 = x + this.face_pos_tbl[chr][0];
			num6 = y + this.face_pos_tbl[chr][1];
			this.draw_ptn_sub2(app, num, num5, num6, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
		}
		if (num2 >= 0)
		{
			num5 = x + this.face_pos_tbl[chr][2];
			num6 = y + this.face_pos_tbl[chr][3];
			this.draw_ptn_sub2(app, num2, num5, num6, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
		}
	}

	/// <summary>
	/// Returns 0 if none of the items obtainable in this mode would go over its cap after play_num
	/// pulls. Otherwise it returns (count of such items &lt;&lt; 16) | first such id. For example,
	/// two overflowing items with the first id 0x1005 give 0x21005.
	/// </summary>
	private int get_have_seed_max(gameSystem.GameLib app,int mode,int play_num)
	{
		int result = 0;
		// Up to 50 distinct (id, largest per-pull amount) pairs. An id of -1 marks a free slot.
		// Slots fill in order, so a repeated id is always met before the first free slot. Ids
		// beyond the 50th are dropped.
		int[,] array = new int[50, 2];
		for (int i = 0; i < array.GetLength(0);++i)
		{
			array[i, 0] =  -1;
			array[i, 1] = 0;
		}
		// Only rarity groups whose gatya_rare_tbl[3] entry is positive are counted. Each inner
		// array is read as (id, amount) pairs, and the k + 1 bound ignores a trailing odd value.
		for (int j = 0; j < this.gatya_seed_item_tbl[mode].Length;++j)
		{
			if (this.gatya_rare_tbl[3][mode][j] > 0)
			{
				for (int i = 0; i < this.gatya_seed_item_tbl[mode][j].Length;++i)
				{
					for (int k = 0; k + 1 < this.gatya_seed_item_tbl[mode][j][i].Length;k += 2)
					{
						for (int l = 0; l < array.GetLength(0);++l)
						{
							if (array[l, 0] == this.gatya_seed_item_tbl[mode][j][i][k] && array[l, 1] >= this.gatya_seed_item_tbl[mode][j][i][k + 1])
							{
								break;
							}
							// A repeated id keeps the larger amount. A new id takes the first free
							// slot.
							if ((array[l, 0] == this.gatya_seed_item_tbl[mode][j][i][k] && array[l, 1] < this.gatya_seed_item_tbl[mode][j][i][k + 1]) || (array[l, 0] != this.gatya_seed_item_tbl[mode][j][i][k] && array[l, 0] ==  -1))
							{
								array[l, 0] = this.gatya_seed_item_tbl[mode][j][i][k];
								array[l, 1] = this.gatya_seed_item_tbl[mode][j][i][k + 1];
								break;
							}
						}
					}
				}
			}
		}
		for (int i = 0; i < array.GetLength(0);++i)
		{
			// Bit 4096 marks a board entry whose low 12 bits are passed to spe_board_chk. When
			// that check is nonzero, the per-pull amount triples.
			if (array[i, 0] !=  -1 && (array[i, 0] & 4096) != 0 && this.spe_board_chk(app,array[i, 0] & 4095) != 0)
			{
				array[i, 1] = array[i, 1] * 3;
			}
		}
		int num = 0;
		for (int i = 0; i < array.GetLength(0);++i)
		{
			if (array[i, 0] !=  -1)
			{
				// Board entries are projected from GetBoardNum and overflow above 100. Items are
				// projected from get_have_item_num and overflow above 99. Both add amount ×
				// play_num: holding 95, amount 2 and play_num 3 gives 101, which counts.
				if ((array[i, 0] & 4096) != 0)
				{
					int boardNum = this.GetBoardNum(app);
					for (int k = 0; k < play_num;++k)
					{
						boardNum += array[i, 1];
					}
					if (boardNum > 100)
					{
						if (result == 0)
						{
							result = array[i, 0];
						}
						num++;
					}
				}
				else
				{
					int num2 = this.get_have_item_num(app,array[i, 0], 0, 0);
					for (int k = 0; k < play_num;++k)
					{
						num2 += array[i, 1];
					}
					if (num2 > 99)
					{
						if (result == 0)
						{
							result = array[i, 0];
						}
						num++;
					}
				}
			}
		}
		if (num > 0)
		{
			result = num << 16 | result;
		}
		return result;
	}

	/// <summary>
	/// Same return encoding as get_have_seed_max, but for the ids in gatya_item_tbl[mode][0]. Each
	/// pull adds exactly one, so holding 97 with play_num 3 reaches 100 and counts as over 99.
	/// </summary>
	private int get_have_equ_max(gameSystem.GameLib app,int mode,int play_num)
	{
		int result = 0;
		int[] array = new int[50];
		for (int i = 0; i < array.Length;++i)
		{
			array[i] =  -1;
		}
		for (int j = 0; j < this.gatya_item_tbl[mode][0].Length;++j)
		{
			if (this.gatya_rare_tbl[3][mode][j] > 0)
			{
				for (int i = 0; i < this.gatya_item_tbl[mode][0][j].Length;++i)
				{
					// Keeps each id once. A repeated id stops at its own slot before reaching a
					// free one.
					for (int k = 0; k < array.GetLength(0);++k)
					{
						if (array[k] == this.gatya_item_tbl[mode][0][j][i])
						{
							break;
						}
						if (array[k] ==  -1)
						{
							array[k] = this.gatya_item_tbl[mode][0][j][i];
							break;
						}
					}
				}
			}
		}
		int num = 0;
		for (int i = 0; i < array.Length;++i)
		{
			if (array[i] !=  -1)
			{
				int num2 = this.get_have_item_num(app,array[i], 0, 0);
				for (int k = 0; k < play_num;++k)
				{
					num2++;
				}
				if (num2 > 99)
				{
					if (result == 0)
					{
						result = array[i];
					}
					num++;
				}
			}
		}
		if (num > 0)
		{
			result = num << 16 | result;
		}
		return result;
	}

	private int get_wep_param_chk(gameSystem.GameLib app,int param_idx, int mode)
	{
		return  -1;
	}

	/// <summary>
	/// scr_hensu[514 + chr] is read as the equipped weapon id. Ids 100..199 add wep_str_tbl[id -
	/// 100] unless mode is 2. Mode 0 also adds four per-character script values at bases 474, 562,
	/// 936 and 968. For example, weapon 103 in mode 1 returns wep_str_tbl[3].
	/// </summary>
	private int get_equ_wep_atk(gameSystem.GameLib app,int chr,int mode)
	{
		int num = 0;
		int num2 = app.scr_hensu[514 + chr];
		if (num2 >= 100 && num2 < 200 && mode != 2)
		{
			num += this.wep_str_tbl[num2 - 100];
		}
		if (mode == 0)
		{
			num += app.scr_hensu[474 + chr] + app.scr_hensu[562 + chr] + app.scr_hensu[936 + chr] + app.scr_hensu[968 + chr];
		}
		return num;
	}

	/// <summary>
	/// Computes the same sum as the three-argument overload.
	/// </summary>
	private int get_equ_wep_atk(gameSystem.GameLib app,int chr,int mode,int add_lv)
	{
		int num = 0;
		int num2 = app.scr_hensu[514 + chr];
		if (num2 >= 100 && num2 < 200 && mode != 2)
		{
			num += this.wep_str_tbl[num2 - 100];
		}
		if (mode == 0)
		{
			num += app.scr_hensu[474 + chr] + app.scr_hensu[562 + chr] + app.scr_hensu[936 + chr] + app.scr_hensu[968 + chr];
		}
		return num;
	}

	/// <summary>
	/// Returns wep_str_tbl[wep - 100] for ids 100..199 when mode is not 2, and 0 otherwise.
	/// </summary>
	private int get_wep_atk(gameSystem.GameLib app,int wep,int param,int mode,  int add_lv)
	{
		int num = 0;
		if (wep >= 100 && wep < 200 && mode != 2)
		{
			num += this.wep_str_tbl[wep - 100];
		}
		return num;
	}

	/// <summary>
	/// Returns 0 when idle, 1 while a slide is running or has just been started, 2 for a drag in
	/// the 10..13 group at the last item (sel == max), and 3 for a drag in the 2..5 group at the
	/// first item. Input is read only while menu_pos_spd_x is 0. When max is 0 or less, drags are
	/// ignored.
	/// </summary>
	private int menu_flick_chk(gameSystem.GameLib app,int sel,int max)
	{
		int result = 0;
		if (app.menu_pos_spd_x == 0)
		{
			int num;
			int num2;
			int num3;
			int num4;
			int num5;
			int num6 = this.drag_ctrl(0, out num, out num2, out num3, out num4, out num5, true, 15, 6);
			// drag_ctrl codes 0 and 19 drop any partial drag offset.
			if (num6 == 0 || num6 == 19)
			{
				app.menu_pos_add_x = 0;
			}
			else if (max > 0)
			{
				// A 10..13 drag starts a slide with speed -1, which menu_flick_ctrl turns into sel
				// + add. A 2..5 drag uses +1, which becomes sel - add.
				if (num6 >= 10 && num6 <= 13)
				{
					if (sel == max)
					{
						result = 2;
					}
					else
					{
						app.menu_pos_add_x = 0;
						app.menu_pos_spd_x =  -1;
						result = 1;
					}
				}
				else if (num6 >= 2 && num6 <= 5)
				{
					if (sel == 0)
					{
						result = 3;
					}
					else
					{
						app.menu_pos_add_x = 0;
						app.menu_pos_spd_x = 1;
						result = 1;
					}
				}
			}
		}
		else
		{
			result = 1;
		}
		return result;
	}

	/// <summary>
	/// Each call moves menu_pos_add_x 85% of the way toward 640 × speed, with the step clamped to
	/// ±100. The slide lands once the remaining distance measured before the step is under 10. When
	/// it lands, sel shifts against the speed by add, the state is cleared and the method returns
	/// 1. From 0 with speed -1, the steps are -100 (×6), -34, then -5 at remaining -6, which lands.
	/// </summary>
	private int menu_flick_ctrl(gameSystem.GameLib app,ref int sel,int add)
	{
		int result = 0;
		if (app.menu_pos_spd_x != 0)
		{
			int num = 640 * (int)app.menu_pos_spd_x - app.menu_pos_add_x;
			int num2 = num * 85 / 100;
			if (num2 > 100)
			{
				num2 = 100;
			}
			else if (num2 < -100)
			{
				num2 =  -100;
			}
			app.menu_pos_add_x += num2;
			if ((app.menu_pos_spd_x < 0 && num > -10) || (app.menu_pos_spd_x > 0 && num < 10))
			{
				sel -= (int)(app.menu_pos_spd_x * add);
				app.menu_pos_add_x = 0;
				app.menu_pos_spd_x = 0;
				result = 1;
			}
		}
		return result;
	}

	/// <summary>
	/// Aims a slide at page jump_idx × disp_max and stores that target in menu_flick_jump_idx, so
	/// the caller can jump there on landing. Speed -1 is used when the target lies past idx_start,
	/// and +1 when it is equal or before. A nonzero loop swaps the two, which makes wrap-around
	/// slides move the other way.
	/// </summary>
	private void menu_flick_set(gameSystem.GameLib app,int jump_idx,int idx_start,int disp_max,int loop)
	{
		app.menu_flick_jump_idx = jump_idx * disp_max;
		if (app.menu_flick_jump_idx > idx_start)
		{
			if (loop == 0)
			{
				app.menu_pos_add_x = 0;
				app.menu_pos_spd_x =  -1;
			}
			else
			{
				app.menu_pos_add_x = 0;
				app.menu_pos_spd_x = 1;
			}
		}
		else if (loop == 0)
		{
			app.menu_pos_add_x = 0;
			app.menu_pos_spd_x = 1;
		}
		else
		{
			app.menu_pos_add_x = 0;
			app.menu_pos_spd_x =  -1;
		}
	}

	/// <summary>
	/// A jump index of -1 means no jump is pending, so a landing only steps the cursor.
	/// </summary>
	private void menu_flick_init(gameSystem.GameLib app)
	{
		app.menu_pos_add_x = 0;
		app.menu_pos_spd_x = 0;
		app.menu_flick_jump_idx =  -1;
		app.menu_flick_jump_csr =  -1;
	}

	private void draw_menu_back(gameSystem.GameLib app)
	{
	}

	private void title_menu_back(gameSystem.GameLib app)
	{
		if (app.menu_act_time != 0 || app.title_menu_end_flg == 0)
		{
			this.draw_menu_back(app);
		}
	}

	private void title_menu_back_end(gameSystem.GameLib app)
	{
	}

	/// <summary>
	/// True selects the Japanese tables and strings, false the e_ (English) ones. A saved language
	/// setting (game_language_get) overrides this default.
	/// </summary>
	public static bool japan = false;

	/// <summary>
	/// Copies the current selection state into the bk_ fields so that the back key in
	/// menu_save_ctrl can restore it after a save reached through title_jump. Without a title jump,
	/// this method registers the save menu handlers. With a title jump, it only sets gamPha to 25.
	/// </summary>
	private void menu_save_init(gameSystem.GameLib app)
	{
		app.sftKeyChg = 3;
		app.bk_selNum = app.selNum;
		app.bk_selVec = app.selVec;
		app.bk_selMax = app.selMax;
		app.bk_selXlen = app.selXlen;
		app.bk_selLoopMode = app.selLoopMode;
		app.selSys = 0;
		app.menu_csr = app.sys_save[4];
		app.menu_idx_start = app.menu_csr;
		this.save_item_make(app);
		if (app.title_jump == 0)
		{
			this.add_menu(new gameSystem.Delegate(this.menu_save_ctrl), new gameSystem.Delegate(this.menu_save_draw), new gameSystem.Delegate(this.menu_save_ret));
			app.sub_cock_draw_cancel_flg = 1;
			app.save_admob_req_flg = 0;
			// Sets save_admob_req_flg only when srnd(app) % 100 is below 50.
			if ((this.srnd(app) % 100) < 50)
			{
				app.save_admob_req_flg = 1;
			}
		}
		else
		{
			app.sftKeyChg2 = 0;
			app.gamPha = 25;
		}
		// Clear saves and taiken saves both use soft-key layout 9.
		if (app.clr_save_flg != 0)
		{
			app.sftKeyChg = 9;
			app.sftKeyChg2 = 0;
		}
		if (app.taiken_save_flg != 0)
		{
			app.sftKeyChg = 9;
			app.sftKeyChg2 = 0;
		}
		app.genCnt = 0;
		app.genFlg = 0;
		app.selGrp = 1;
		app.selEqu = 3;
		app.selEqu = 5;
		// selEqu is 5 here, so a stored cursor of 5 or more restarts at slot 0.
		if (app.menu_csr >= app.selEqu)
		{
			app.menu_csr = 0;
		}
		if (japan)
		{
			app.menu_title = "セーブ";
		}
		else
		{
			app.menu_title = "Save";
		}
		this.menu_flick_init(app);
		this.page_window_touch_init(app);
		app.sys_menu_pha = 25;
	}

	private void menu_save_ctrl(gameSystem.GameLib app)
	{
		int num = 0;
		int num2 = 0;
		long num3 = 0L;
		long stms = 0L;
		int num4 = 0;
		// Sets bit 67108864 of cptDrw on every call while the shop or gacha flags are active.
		if (app.kakin_shop_flg == 2 || app.kakin_shop_flg == 3 || app.kakin_gatya_flg > 0)
		{
			app.cptDrw |= 67108864;
		}
		// Input is handled only when no menu animation is running (menu_act_time 0) and the title
		// menu has not ended.
		if (app.menu_act_time == 0 && app.title_menu_end_flg == 0)
		{
			if (app.sys_menu_pha == 25)
			{
				int num5 = this.menu_flick_chk(app,app.menu_csr, app.selEqu - 1);
				if (num5 == 0)
				{
					// num6 is the number of page dots, at most ONE_PAGE_SAVE, and num7 is the
					// number of slots per dot. With selEqu 5, both work out to 5 and 1, so tapping
					// dot 3 (num5 3) targets slot 2.
					int num6 = app.selEqu;
					if (num6 >= this.ONE_PAGE_SAVE)
					{
						num6 = this.ONE_PAGE_SAVE;
					}
					int num7 = app.selEqu / num6;
					num5 = this.page_window_touch_ctrl(app,320, 302, 24, 40, num6, app.menu_csr);
					if (num5 > 0)
					{
						num7 = (num5 - 1) * num7;
						if (num7 >= app.selEqu)
						{
							num7 = app.selEqu - 1;
						}
						// Tapping the dot of the current page just resets the dot touch state,
						// without a sound or slide.
						if (num5 - 1 != app.menu_idx_start)
						{
							this.snd_req_sub(app,23, 1);
							this.menu_flick_set(app,num7, app.menu_idx_start, 1, 0);
						}
						else
						{
							this.page_window_touch_init(app);
						}
					}
				}
				else if (num5 == 2)
				{
					// Swiping past the last slot wraps to slot 0, and swiping before the first
					// wraps to the last. loop 1 reverses the slide direction.
					this.menu_flick_set(app,0, app.menu_idx_start, 1, 1);
				}
				else if (num5 == 3)
				{
					this.menu_flick_set(app,app.selEqu - 1, app.menu_idx_start, 1, 1);
				}
				// The slot list takes input only while no return-to-title prompt is open (genCnt
				// 0), and only when selGrp or title_jump is set.
				if (app.genCnt == 0)
				{
					if (app.selGrp != 0 || app.title_jump != 0)
					{
						app.menu_sel = this.menu_proc(app,app.menu_one_page_data, app.selEqu, app.selEqu,  -1,  -1, 95, 0,  -1, app.cur_col,  -1, 64, 3);
					}
					else
					{
						app.menu_sel =  -1;
					}
				}
				else
				{
					app.menu_sel =  -1;
				}
				num5 = this.menu_flick_ctrl(app,ref app.menu_csr, 1);
				if (num5 != 0)
				{
					// When the slide lands, a pending page jump takes priority over the stepped
					// cursor, and both menu_csr and menu_idx_start move to it.
					if (app.menu_flick_jump_idx >= 0)
					{
						app.menu_idx_start = (app.menu_csr = app.menu_flick_jump_idx);
						app.menu_flick_jump_idx =  -1;
					}
					else
					{
						app.menu_idx_start = app.menu_csr;
					}
				}
				if (app.selGrp != 0 || app.title_jump != 0 || app.clr_save_flg != 0 || app.taiken_save_flg != 0 || app.genCnt != 0)
				{
					// A chosen slot opens the yes/no confirmation (phase 26) with answer 0
					// highlighted, unless a 768 key is also triggered this frame.
					if (app.menu_sel != -1 && (app.joyTrg & 768L) == 0L && app.genCnt == 0)
					{
						app.selAsk = 0;
						this.sel_ctrl_init(app,0, app.selAsk, 2);
						app.sys_menu_pha = 26;
						app.sftKeyChg = 3;
						app.sftKeyChg2 = 0;
						app.joy_wait = 3L;
					}
					else if (app.genCnt != 0)
					{
						// Return-to-title prompt: a touch on an answer highlights it. In touch
						// mode, or when the same answer is touched again, the touch also confirms
						// it (num = 1).
						if ((app.joyCnt & 1225L) == 0L && (app.joyTrg & 786432L) != 0L)
						{
							int num8 = this.get_sc_key_idx(app.joyTrg & 786432L) - 4;
							if (app.genFlg != num8)
							{
								app.genFlg = (sbyte)num8;
								if (this.touch_mode == 0)
								{
									this.snd_req_sub(app,22, 1);
								}
								else
								{
									num = 1;
								}
							}
							else
							{
								num = 1;
							}
						}
						if ((app.joyTrg & 1280L) != 0L || num != 0)
						{
							if ((app.joyTrg & 1024L) != 0L || num != 0)
							{
								this.snd_req_sub(app,23, 1);
								// Confirming answer 0 at prompt level 1 sets gamPha 122. Any other
								// confirm or cancel lowers genCnt by one, never below 0.
								if (app.genCnt == 1 && app.genFlg == 0)
								{
									app.gamPha = 122;
								}
								else
								{
									if (app.clr_save_flg == 0)
									{
										app.sftKeyChg = 3;
									}
									else
									{
										app.sftKeyChg = 9;
										app.sftKeyChg2 = 0;
									}
									if (app.taiken_save_flg != 0)
									{
										app.sftKeyChg = 9;
										app.sftKeyChg2 = 0;
									}
									app.genCnt--;
									if (app.genCnt < 0)
									{
										app.genCnt = 0;
									}
								}
							}
							else
							{
								this.snd_req_sub(app,23, 1);
								if (app.clr_save_flg == 0)
								{
									app.sftKeyChg = 3;
								}
								else
								{
									app.sftKeyChg = 9;
									app.sftKeyChg2 = 0;
								}
								if (app.taiken_save_flg != 0)
								{
									app.sftKeyChg = 9;
									app.sftKeyChg2 = 0;
								}
								app.genCnt--;
								if (app.genCnt < 0)
								{
									app.genCnt = 0;
								}
							}
						}
						else if ((app.joyCnt & 9L) != 0L && app.genCnt <= 2)
						{
							// Holding a 9-bit key toggles the highlighted answer between 0 and 1,
							// but only while genCnt is 2 or less.
							app.genFlg = (sbyte)(app.genFlg + 1 & 1);
							this.snd_req_sub(app,22, 1);
						}
						// Except at prompt level 1, the rest of the method is skipped.
						if (app.genCnt != 1)
						{
							return;
						}
					}
				}
			}
			else if (app.sys_menu_pha == 26)
			{
				// The current game time is taken once, so every game_save call in this confirm
				// writes the same timestamp.
				long num10 = num3 = this.now_get_game_time(app);
				int num8;
				if ((app.joyTrg & 786432L) != 0L)
				{
					num8 = this.get_sc_key_idx(app.joyTrg & 786432L) - 4;
					if (app.selAsk != num8)
					{
						app.selAsk = num8;
						this.sel_ctrl_init(app,1, app.selAsk, 2);
						if (this.touch_mode == 0)
						{
							this.snd_req_sub(app,22, 1);
						}
						else
						{
							num = 1;
						}
					}
					else
					{
						num = 1;
					}
				}
				else
				{
					app.selAsk = this.sel_ctrl(app);
				}
				// Cancelling returns to the slot list. num4 = 1 stops the back-key handling at the
				// end of the method from also acting on this frame.
				if ((app.joyTrg & 256L) != 0L)
				{
					this.snd_req_sub(app,23, 1);
					app.sys_menu_pha = 25;
					num4 = 1;
					if (app.clr_save_flg != 0)
					{
						app.sftKeyChg = 9;
					}
					app.sftKeyChg2 = 0;
				}
				else if ((app.joyTrg & 1024L) != 0L || num != 0)
				{
					app.sys_menu_pha = 25;
					num4 = 1;
					app.joy_wait = 3L;
					this.snd_req_sub(app,23, 1);
					if (app.clr_save_flg != 0 || app.taiken_save_flg != 0)
					{
						app.sftKeyChg = 9;
					}
					// selAsk 0 is the yes answer.
					if (app.selAsk == 0)
					{
						// Outside the shop, scr_hensu 7, 276 and 277 are set to fixed values for
						// the save and restored afterwards from keep_msg_game.
						if (app.kakin_jump_flg != 0 || app.review_flg != 0)
						{
							if (app.kakin_shop_flg == 0)
							{
								app.scr_hensu[7] = 1;
								app.scr_hensu[276] = 0;
								app.scr_hensu[277] = 0;
							}
						}
						if (this.isKakinShop(app))
						{
							if (app.menu_sel < 3)
							{
								this.indexAutoSaveKakinShop = app.menu_sel;
							}
							else
							{
								this.indexAutoSaveKakinShop = app.menu_sel + 1;
							}
							app.sys_menu_pha = 27;
						}
						app.startGameTime = currentTimeMillis();
						// Slot 3 is skipped in the mapping because it is written separately on
						// every save: menu_sel 0..2 map to slots 0..2 and menu_sel 3 maps to slot
						// 4. The result of the chosen slot alone decides between phase 27
						// (success) and phase 28 (failure).
						if (app.menu_sel < 3)
						{
							num8 = this.game_save(app,num10, app.menu_sel);
						}
						else
						{
							num8 = this.game_save(app,num10, app.menu_sel + 1);
						}
						this.game_save(app,num10, 3);
						this.save_item_make(app);
						if (num8 > 0)
						{
							app.sys_menu_pha = 27;
							this.analytics_item_send(app);
						}
						else
						{
							app.sys_menu_pha = 28;
						}
						// Stays 1 while the save result is shown and is cleared when it is
						// dismissed.
						this.menu_ret_cancel_flg = 1;
						if (app.kakin_jump_flg != 0 || app.review_flg != 0)
						{
							if (app.kakin_shop_flg == 0)
							{
								app.scr_hensu[276] = app.keep_msg_game[0];
								app.scr_hensu[277] = app.keep_msg_game[1];
								app.scr_hensu[7] = app.keep_msg_game[2];
							}
							else
							{
								app.kakin_shop_flg = 3;
							}
						}
					}
				}
			}
			else if (app.sys_menu_pha == 28)
			{
				// In the failure phase, any key in the 17664 mask returns to the slot list with
				// the prompt closed. Inside the shop, kakin_shop_flg is also set to 2.
				if ((app.joyTrg & 17664L) != 0L)
				{
					if ((app.joyTrg & 256L) != 0L)
					{
						this.snd_req_sub(app,23, 1);
					}
					else
					{
						this.snd_req_sub(app,23, 1);
					}
					if (app.clr_save_flg == 0)
					{
						app.sftKeyChg = 3;
					}
					else
					{
						app.sftKeyChg = 9;
					}
					if (app.taiken_save_flg != 0)
					{
						app.sftKeyChg = 9;
					}
					app.genCnt = 0;
					app.sftKeyChg2 = 0;
					app.sys_menu_pha = 25;
					app.joy_wait = 3L;
					this.menu_ret_cancel_flg = 0;
					num4 = 1;
					if ((app.kakin_jump_flg != 0 || app.review_flg != 0) && app.kakin_shop_flg != 0)
					{
						app.kakin_shop_flg = 2;
					}
				}
			}
			else if ((app.joyTrg & 17664L) != 0L)
			{
				if ((app.joyTrg & 256L) != 0L)
				{
					this.snd_req_sub(app,23, 1);
				}
				else
				{
					this.snd_req_sub(app,23, 1);
				}
				if (app.clr_save_flg == 0)
				{
					app.sftKeyChg = 3;
				}
				else
				{
					app.sftKeyChg = 9;
				}
				if (app.taiken_save_flg != 0)
				{
					app.sftKeyChg = 9;
				}
				app.genCnt = 0;
				app.sftKeyChg2 = 0;
				app.sys_menu_pha = 25;
				app.joy_wait = 3L;
				this.menu_ret_cancel_flg = 0;
				num4 = 1;
				if (app.kakin_jump_flg != 0 || app.review_flg != 0)
				{
					if (app.review_flg == 0)
					{
						this.interstitial_request_cancel_flg = 1;
					}
					this.menu_save_ret(app);
					app.selSys = 0;
					app.selGrp = 0;
					app.kakin_jump_flg = 0;
					if (app.kakin_shop_flg == 0)
					{
						app.mnuFlg = 0;
						app.cptDrw &= -33;
						app.scr_hensu[7] = 0;
					}
					else
					{
						app.kakin_shop_flg = 1;
					}
					app.sftKeyChg = 3;
					app.sftKeyChg2 = 0;
					if (app.review_flg != 0)
					{
						this.review_jump_set(app);
					}
					else
					{
						if (japan)
						{
							app.menu_title = "ショップ";
						}
						else
						{
							app.menu_title = "Shop";
						}
						if (this.isKoukokuClear)
						{
							this.isKoukokuClear = false;
							this.changePhaseKakinShop(app, 2);
						}
					}
					this.kakin_sel_ctrl_init(app, app.selGrp);
				}
				else if (app.kakin_gatya_flg > 0)
				{
					// selOpt is 1 only for the duration of the menu_save_ret call.
					app.selOpt = 1;
					this.interstitial_request_cancel_flg = 1;
					this.menu_save_ret(app);
					app.selOpt = 0;
					app.sftKeyChg = 3;
					app.sftKeyChg2 = 0;
					this.menu_flick_init(app);
					this.page_window_touch_init(app);
					if (japan)
					{
						app.menu_title = "ショップ";
					}
					else
					{
						app.menu_title = "Shop";
					}
				}
			}
		}
		// Back key on a title-jump save, in the slot list with no prompt and nothing else handled
		// this frame. A normal save restores the bk_ selection, phase and BGM. Clear and taiken
		// saves instead open the return-to-title prompt, with answer 1 highlighted.
		if (app.title_jump != 0 && app.menu_act_time == 0 && num4 == 0 && app.sys_menu_pha == 25 && app.genCnt == 0 && (app.joyTrg & 256L) != 0L)
		{
			this.snd_req_sub(app,23, 1);
			if (app.clr_save_flg == 0 && app.taiken_save_flg == 0)
			{
				app.selNum = app.bk_selNum;
				app.selVec = app.bk_selVec;
				app.selMax = app.bk_selMax;
				app.selXlen = app.bk_selXlen;
				app.selLoopMode = app.bk_selLoopMode;
				app.gamPha = app.bk_gamPha;
				this.bgm_req(app,app.bk_bgm, 0, 0);
				app.sftKeyChg = 3;
				app.sftKeyChg2 = 0;
				if (app.title_jump != 0)
				{
					app.sftKeyChg2 = 20;
					app.sync_time = 55;
					app.mnuFlg &= -49;
					app.map_rewrite_flg = 1;
					app.scr_hensu[7] = 0;
				}
				this.sel_ctrl_sub_init(app,1, app.selSys, 5, 1, 1);
				app.title_jump = 0;
			}
			else
			{
				app.genCnt = 1;
				app.genFlg = 1;
				app.sftKeyChg = 3;
				app.sftKeyChg2 = 0;
			}
		}
	}

	/// <summary>
	/// Answer pair for the return-to-title prompt. Index 0 is the answer that leads to gamPha 122
	/// in menu_save_ctrl.
	/// </summary>
	private static string[] ask_str2 =
	{
		"はい",
		"いいえ"
	};

	private static string[] e_ask_str2 =
	{
		"Yes",
		"No"
	};

	/// <summary>
	/// Draws on top of the slot list (save_all_item_draw) for the current phase: the
	/// return-to-title prompt in phase 25 when genCnt is 1, the confirmation in 26, the failure
	/// notice in 28, and the success notice in any other phase. Slot numbers are shown as menu_sel
	/// + 1.
	/// </summary>
	private void menu_save_draw(gameSystem.GameLib app)
	{
		string[] array = new string[2];
		int num = 1;
		bool flag = false;
		int dnm_style_flg = 0;
		int th_flg = 1;
		this.snd_on_off_chk(app);
		this.save_all_item_draw(app);
		this.setFont(0, 32);
		if (app.sys_menu_pha == 25)
		{
			if (app.genCnt != 0 && app.genCnt == 1)
			{
				if (japan)
				{
					array[0] = "タイトルに戻りますか？";
					array[1] = "";
				}
				else
				{
					array[0] = "Return to title?";
					array[1] = "";
				}
				this.fillRectRGB(0, 0, 640, 960, 2130706432, 0, 1);
				if (japan)
				{
					this.sel_window_draw(app, 0, 256, array, gameSystem.ask_str2, 2, (int)app.genFlg, 18, 0, 0);
				}
				else
				{
					this.sel_window_draw(app, 0, 256, array, gameSystem.e_ask_str2, 2, (int)app.genFlg, 18, 0, 0);
				}
			}
		}
		else if (app.sys_menu_pha == 26)
		{
			// Answer row 6 is used normally and row 72 inside the shop.
			int num2 = 6;
			if (this.isKakinShop(app))
			{
				num2 = 72;
				if (japan)
				{
					array[0] = string.Format("データ．{0}をセーブ場所にしますか？", this.get_str_large_num(app,app.menu_sel + 1, 1));
				}
				else
				{
					array[0] = string.Format("Use File {0} as a save space?", this.get_str_large_num(app,app.menu_sel + 1, 1));
				}
			}
			else if (japan)
			{
				// A nonzero first value in sav_tmp_dat for the slot selects the overwrite wording.
				if (app.sav_tmp_dat[app.menu_sel][0] != 0)
				{
					array[0] = string.Format("データ．{0}を上書きしてセーブしますか？", this.get_str_large_num(app,app.menu_sel + 1, 1));
				}
				else
				{
					array[0] = string.Format("データ．{0}にセーブしますか？", this.get_str_large_num(app,app.menu_sel + 1, 1));
				}
			}
			else if (app.sav_tmp_dat[app.menu_sel][0] != 0)
			{
				array[0] = string.Format("Overwrite File {0}?", this.get_str_large_num(app,app.menu_sel + 1, 1));
			}
			else
			{
				array[0] = string.Format("Save to File {0}?", this.get_str_large_num(app,app.menu_sel + 1, 1));
			}
			array[1] = "";
			this.fillRectRGB(0, 0, 640, 960, 2130706432, 0, 1);
			this.setFont(0, 24);
			if (japan)
			{
				this.sel_window_draw(app, 0, 256, array, this.menu_sel_ans_str_tbl[num2], 2, (int)app.selAsk, 18, 0, 0);
			}
			else
			{
				this.sel_window_draw(app, 0, 256, array, this.e_menu_sel_ans_str_tbl[num2], 2, (int)app.selAsk, 18, 0, 0);
			}
			if (app.kakin_gatya_flg != 0)
			{
				this.__setColor(app,16776960);
				if (japan)
				{
					this.drawString_sub(app,"（挑戦１回ごとに、このデータに自動でセーブされます）", 320, 308, 9);
				}
				else
				{
					this.drawString_sub(app,"(Each time the game is challenged, the game will be auto-saved.)", 320, 308, 9);
				}
			}
		}
		else if (app.sys_menu_pha == 28)
		{
			this.fillRectRGB(0, 0, 640, 960, 2130706432, 0, 1);
			this.window_draw(app,0, 256, 640, 284, 1, 0, 100);
			this.__setColor(app,16777215);
			this.setShadowColor(app,0);
			if (japan)
			{
				array[0] = string.Format("データ．{0}にセーブできませんでした｡", this.get_str_large_num(app,app.menu_sel + 1, 1));
				this.drawString_sub(app,array[0], 320, 371, 9);
				this.drawString_sub(app,"空き容量や設定等をご確認ください。", 320, 397, 9);
			}
			else
			{
				array[0] = string.Format("Cannot save to File {0}.", this.get_str_large_num(app,app.menu_sel + 1, 1));
				this.drawString_sub(app,array[0], 320, 371, 9);
				this.drawString_sub(app,"Please check available space or device settings.", 320, 397, 9);
			}
			// The last argument cycles through five values, advancing every four sysTim ticks.
			this.draw_ptn(app,204, 600, 510 + app.sysTim / 4 % 5);
			this.sys_key_req(14, -this.screen_ofx, -this.screen_ofy, this.screen_width, this.screen_height, 1, 2);
		}
		else
		{
			this.fillRectRGB(0, 0, 640, 960, 2130706432, 0, 1);
			this.window_draw(app,0, 256, 640, 284, 1, 0, 100);
			this.__setColor(app,16777215);
			this.setShadowColor(app,0);
			if (this.isKakinShop(app))
			{
				if (japan)
				{
					array[0] = string.Format("データ．{0}をセーブ場所にしました。", this.get_str_large_num(app,app.menu_sel + 1, 1));
					this.drawString_sub(app,array[0], 320, 384, 9);
				}
				else
				{
					array[0] = string.Format("Used File {0} as save space.", this.get_str_large_num(app,app.menu_sel + 1, 1));
					this.drawString_sub(app,array[0], 320, 384, 9);
				}
			}
			else if (app.kakin_gatya_flg == 0)
			{
				if (japan)
				{
					array[0] = string.Format("データ．{0}にセーブしました｡", this.get_str_large_num(app,app.menu_sel + 1, 1));
					this.drawString_sub(app,array[0], 320, 384, 9);
				}
				else
				{
					array[0] = string.Format("Saved to File {0}.", this.get_str_large_num(app,app.menu_sel + 1, 1));
					this.drawString_sub(app,array[0], 320, 384, 9);
				}
			}
			else
			{
				// The gacha variant moves the result line up to y 354 so that the two auto-save
				// notice lines fit above it.
				if (japan)
				{
					array[0] = string.Format("データ．{0}にセーブしました｡", this.get_str_large_num(app,app.menu_sel + 1, 1));
					this.drawString_sub(app,array[0], 320, 354, 9);
				}
				else
				{
					array[0] = string.Format("Saved to File {0}.", this.get_str_large_num(app,app.menu_sel + 1, 1));
					this.drawString_sub(app,array[0], 320, 354, 9);
				}
				this.__setColor(app,16742006);
				if (japan)
				{
					this.drawString_sub(app,"（ふくびき生成に１回挑戦するたびにセーブが行われます。データ破損を防ぐため、", 320, 307, 9);
					this.drawString_sub(app,"ふくびき生成に挑戦中は電源を切ったりしないようお願いします）", 320, 337, 9);
				}
				else
				{
					this.drawString_sub(app,"(Each time the game is played, the game will be auto-saved. To", 320, 307, 9);
					this.drawString_sub(app,"prevent data corruption, do not turn off the device while playing.)", 320, 337, 9);
				}
			}
			this.draw_ptn(app,204, 600, 510 + app.sysTim / 4 % 5);
			this.sys_key_req(14, -this.screen_ofx, -this.screen_ofy, this.screen_width, this.screen_height, 1, 2);
		}
		// Leaves the font at size 24 whatever phase was drawn.
		this.setFont(0, 24);
	}
}
