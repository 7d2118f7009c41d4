/*
 * Runs the party formation screen, the tactics submenu, the system menu, the point-shop phase
 * helpers and a timed "saved" notification. Each menu registers a ctrl, draw and ret delegate
 * through add_menu. Its ctrl reads the joyTrg/joyCnt bitmasks, its draw paints the screen and
 * registers touch regions through sys_key_req, and its ret handles going back. The menus share
 * cursor state on app: selCurPos, selPos, selSys, selGrp, selAsk, and genCnt as a flag for the
 * confirm prompt. A shop jump has to be asked for with requestGoKakinPointThread, which saves and
 * raises the notification; checkWaitGoKakinPointThread only calls goKakinPointThread once
 * ctrlNotifySaveNow has cleared codeNotifySaveNow.
 */
using System;
using UnityEngine;

public partial class gameSystem
{

	private void menu_narabi_draw(gameSystem.GameLib app)
	{
		// num is the panel's top y. Every later y in this method is an offset from it.
		int num = 288;
		menu_title_draw(app, 88, 238);
		this.window_draw(app, KEY_DIR_SC_UP, num, 616, 518, 1, 0, 100);
		// The x scale 606 / pattern width stretches pattern 310 to 606 pixels wide, whatever its
		// native width.
		this.draw_ptn_sub2f(app, 310, KEY_DIR_2, num + 122, 606f / this.get_ptn_width(app, 310), 1f, 0, 100, 100, 0, 0, 0, 0, 0, 0);
		this.setFont(0, KEY_DIR_18);
		this.__setColor(app, 16777215);
		// A negative selCurPos means no character has been picked yet, so the prompt asks who to
		// move; otherwise it asks where to.
		if (gameSystem.japan)
		{
			if (app.selCurPos < 0)
			{
				this.drawString_sub(app, "誰を移動させますか？", 320, num + KEY_DIR_2, 9);
			}
			else
			{
				this.drawString_sub(app, "どこに移動しますか？", 320, num + KEY_DIR_2, 9);
			}
		}
		else if (app.selCurPos < 0)
		{
			this.drawString_sub(app, "Select a character to move.", 320, num + KEY_DIR_2, 9);
		}
		else
		{
			this.drawString_sub(app, "Select a space to move to.", 320, num + KEY_DIR_2, 9);
		}
		this.setFont(0, KEY_DIR_10);
		if (gameSystem.japan)
		{
			// In Japanese the frame characters are drawn in white first, and the label is then
			// overdrawn in its own color at the same spot. The left legend at x 152 is the 100%
			// row and the right one at 476 is the 75% row.
			this.drawString_sub(app, "■　　　　■", 152, num + KEY_DIR_ANA_ALL3, 9);
			this.__setColor(app, 16735316);
			this.drawString_sub(app, "　前衛　", 152, num + KEY_DIR_ANA_ALL3, 9);
			this.__setColor(app, 16777215);
			this.drawString_sub(app, "与えるダメージ100％", 152, num + KEY_DIR_ANA_ALL3 + KEY_DIR_14, 9);
			this.drawString_sub(app, "受けるダメージ100％", 152, num + KEY_DIR_ANA_ALL3 + KEY_DIR_MAX, 9);
			this.drawString_sub(app, "■　　　　■", 476, num + KEY_DIR_ANA_ALL3, 9);
			this.__setColor(app, 65535);
			this.drawString_sub(app, "　後衛　", 476, num + KEY_DIR_ANA_ALL3, 9);
			this.__setColor(app, 16777215);
			this.drawString_sub(app, "与えるダメージ75％", 476, num + KEY_DIR_ANA_ALL3 + KEY_DIR_14, 9);
			this.drawString_sub(app, "受けるダメージ75％", 476, num + KEY_DIR_ANA_ALL3 + KEY_DIR_MAX, 9);
		}
		else
		{
			this.__setColor(app, 16735316);
			this.drawString_sub(app, "■　Vanguard　■", 152, num + KEY_DIR_ANA_ALL3, 9);
			this.__setColor(app, 16777215);
			this.drawString_sub(app, "Damage dealt 100％", 152, num + KEY_DIR_ANA_ALL3 + KEY_DIR_14, 9);
			this.drawString_sub(app, "Damage received 100％", 152, num + KEY_DIR_ANA_ALL3 + KEY_DIR_MAX, 9);
			this.__setColor(app, 65535);
			this.drawString_sub(app, "■ Rearguard  ■", 476, num + KEY_DIR_ANA_ALL3, 9);
			this.__setColor(app, 16777215);
			this.drawString_sub(app, "Damage dealt 75％", 476, num + KEY_DIR_ANA_ALL3 + KEY_DIR_14, 9);
			this.drawString_sub(app, "Damage received 75％", 476, num + KEY_DIR_ANA_ALL3 + KEY_DIR_MAX, 9);
		}
		// num5 is the y of the first row of boxes and num6 the row pitch. Party slot 2, for
		// example, sits at num5 + 176.
		int num5 = num + 156;
		int num6 = 88;
		int num7 = app.player_max;
		for (int i = 0; i < num7; i++)
		{
			// scr_hensu[269 + i] holds the character id in slot i. scr_hensu[538 + id] holds that
			// character's column, 0 or 1, which also sets the sprite x below and the cursor column
			// in menu_narabi_ret.
			short num8 = app.scr_hensu[269 + i];
			int num9 = (int)num8;
			for (int j = 0; j < 2; j++)
			{
				int num11 = KEY_DIR_2;
				int num12 = 2;
				// The moving cursor box is highlighted only while sys_save[KEY_DIR_17] is nonzero.
				// The picked character's starting box gets a different flag; both use pattern 3.
				if (i == app.selPos && j == app.selSubPos && app.sys_save[KEY_DIR_17] != 0)
				{
					num11 |= 16384;
					num12 = 3;
				}
				else if (i == app.selCurPos && j == app.selCurSubPos)
				{
					num11 |= 81920;
					num12 = 3;
				}
				// Key id 0 means no touch region. Before a pick, each slot gets a key only on the
				// box its character stands in; after a pick, all 2 × player_max boxes do. Slot 1,
				// column 1 gives key 14 + 2 + 1 = 17.
				int num13 = 0;
				if (app.selCurPos < 0 && (int)app.scr_hensu[538 + num9] == j)
				{
					num13 = 14 + i * 2 + j;
				}
				else if (app.selCurPos >= 0)
				{
					num13 = 14 + i * 2 + j;
				}
				// Column boxes sit at x 158 and 338 (158 + j × 180).
				this.window_draw(app, 158 + j * 180, num5 + i * num6, 136, 78, num11, num12, 100);
				if (num13 != 0)
				{
					this.sys_key_req(num13, 158 + j * 180, num5 + i * num6, 136, 78, 1, 2);
				}
			}
			// The flag is set only around this one sprite draw and is reset right after, so it
			// does not leak into other character drawing.
			chr_draw_scale_half_flg = 1;
			int pat = 2;
			if (app.selCurPos >= 0 && app.selCurPos == i)
			{
				pat = 3;
			}
			// sysTim % KEY_DIR_10 passes a cycling frame count. The sprite x is 192 + column ×
			// 180, so 192 or 372, which is 34 px inside the chosen box.
			int num14 = this.chr_pat_get(app, 2 + app.scr_hensu[269 + i], pat, app.sysTim % KEY_DIR_10);
			this.gchr_draw_chr(app, 0, (int)(192 + (int)app.scr_hensu[538 + num9] * 180), num5 + i * num6 + 6, (short)num14, 100, 100, 0, 0);
			chr_draw_scale_half_flg = 0;
		}
	}

	private void menu_narabi_ret(gameSystem.GameLib app)
	{
		// Going back while a character is picked only cancels the pick. The cursor returns to that
		// slot and to the column the character stands in.
		if (app.selCurPos >= 0)
		{
			app.selPos = app.selCurPos;
			app.selSubPos = (int)app.scr_hensu[538 + (int)app.scr_hensu[269 + app.selPos]];
			app.selCurPos = -1;
			return;
		}
		// Leaving the screen refreshes image_ptn[1] from whoever now occupies slot 0, since the
		// formation may have changed it.
		app.image_ptn[1] = this.get_ply_ptn(app, app.scr_hensu[269]);
		app.selSys = 0;
		app.genCnt = 0;
		if (gameSystem.japan)
		{
			app.menu_title = "作戦";
		}
		else
		{
			app.menu_title = "Tactics";
		}
		app.sub_cock_draw_cancel_flg = 0;
		// selMnu 5 together with the "Tactics" title puts the caller back on the tactics submenu
		// entry.
		app.selMnu = 5;
		this.sel_ctrl_sub_init(app, 1, app.selSys, 2, 1, 1);
		this.kill_menu();
	}

	private void jinkei_set(gameSystem.GameLib app, int jinkei_no)
	{
	}

	private void menu_senryaku_init(gameSystem.GameLib app)
	{
		app.sftKeyChg = 3;
		app.selGrp = 0;
		app.selOpt = 0;
		app.selOptSta = 0;
		app.selEqu = 0;
		app.genCnt = 0;
		this.sel_ctrl_sub_init(app, 1, app.selOpt, 2, 1, 1);
		if (gameSystem.japan)
		{
			app.menu_title = "作戦";
		}
		else
		{
			app.menu_title = "Tactics";
		}
		// The ctrl, draw and ret delegates are installed last, after the cursor state they read
		// has been reset.
		this.add_menu(new gameSystem.Delegate(this.menu_senryaku_ctrl), new gameSystem.Delegate(this.menu_senryaku_draw), new gameSystem.Delegate(this.menu_senryaku_ret));
	}

	private void menu_senryaku_ctrl(gameSystem.GameLib app)
	{
		int num = 0;
		// A touch counts only while none of the 1225 bits are held in joyCnt. The touched key
		// index minus KEY_DIR_6 becomes selOpt and is treated as an immediate confirm.
		if ((app.joyCnt & 1225L) == 0L && (app.joyTrg & 51539607552L) != 0L)
		{
			int num2 = this.get_sc_key_idx(app.joyTrg & 51539607552L) - KEY_DIR_6;
			app.selOpt = num2;
			num = 1;
		}
		if ((app.joyTrg & _KEY_DIR_SELECT) != 0L || num != 0)
		{
			this.snd_req_sub(app, KEY_DIR_9, 1);
			app.sub_cock_draw_cancel_flg = 0;
			int num2 = app.selOpt;
			// The array below has two entries, so selOpt must be 0 (formation) or 1
			// (menu_tactics_init) when it is used as the index.
			app.selMnu = KEY_DIR_3 + app.selOpt;
			app.selEqu = num2;
			new gameSystem.Delegate[]
			{
				new gameSystem.Delegate(this.menu_narabi_init),
				new gameSystem.Delegate(this.menu_tactics_init)
			}[num2](app);
			return;
		}
		// Without a confirm, sel_ctrl moves the cursor and its result becomes the new selOpt.
		app.selOpt = this.sel_ctrl(app);
	}

	private void menu_senryaku_draw(gameSystem.GameLib app)
	{
		int num2 = 288;
		int[] array2 = new int[]
		{
			458,
			459
		};
		string[] array3 = new string[]
		{
			"隊列",
			"命令"
		};
		string[] array4 = new string[]
		{
			"Formation",
			"Tactics"
		};
		menu_title_draw(app, 88, 238);
		this.window_draw(app, KEY_DIR_SC_UP, num2, 616, 518, 1, 0, 100);
		this.draw_ptn_sub2f(app, 310, KEY_DIR_2, num2 + 122, 606f / this.get_ptn_width(app, 310), 1f, 0, 100, 100, 0, 0, 0, 0, 0, 0);
		this.setFont(0, KEY_DIR_18);
		this.__setColor(app, 16777215);
		if (gameSystem.japan)
		{
			this.drawString_sub(app, "確認したい項目を選択してください", 320, num2 + KEY_DIR_ANA_ALL3, 9);
		}
		else
		{
			this.drawString_sub(app, "Select an item to view.", 320, num2 + KEY_DIR_ANA_ALL3, 9);
		}
		this.setFont(0, KEY_DIR_10);
		for (int i = 0; i < 2; i++)
		{
			// The two entry boxes sit at x 168 and 328, and each registers touch key KEY_DIR_20 +
			// i.
			int num3 = 168 + i * 160;
			int num4 = num2 + 260;
			this.__setColor(app, 16777215);
			int pat = 2;
			int num5 = KEY_DIR_2;
			int num6 = 100;
			// The highlight, including the text color change, appears only when
			// sys_save[KEY_DIR_17] is nonzero.
			if (i == app.selOpt && app.sys_save[KEY_DIR_17] != 0)
			{
				pat = 3;
				num5 |= 16384;
				this.__setColor(app, 16776960);
			}
			this.window_draw(app, num3, num4, 136, 110, num5, pat, num6);
			this.draw_ptn(app, array2[i], num3 + KEY_DIR_30, num4 + 6);
			if (gameSystem.japan)
			{
				this.drawString_sub(app, array3[i], num3 + 66, num4 + KEY_DIR_MAX, 9);
			}
			else
			{
				this.drawString_sub(app, array4[i], num3 + 66, num4 + KEY_DIR_MAX, 9);
			}
			this.sys_key_req(KEY_DIR_20 + i, num3, num4, 136, 110, 1, 2);
		}
	}

	private void menu_senryaku_ret(gameSystem.GameLib app)
	{
		// While an effect is playing, going back is swallowed and menu_ret_snd_cancel_flg is set.
		// An open prompt (genCnt) is closed first instead.
		if (app.efe_draw_flg != 0)
		{
			this.menu_ret_snd_cancel_flg = 1;
			return;
		}
		if (app.genCnt != 0)
		{
			app.genCnt = 0;
			return;
		}
		// btl_jump 0 returns to field menu entry 5. Otherwise btl_jump is cleared and the battle
		// menu cursor is rebuilt from selBtlBk before the menu is killed.
		if (app.btl_jump == 0)
		{
			app.image_ptn[1] = this.get_ply_ptn(app, app.scr_hensu[269]);
			app.sftKeyChg2 = 0;
			app.selMnu = 5;
			this.sel_ctrl_sub_init(app, 2, app.selMnu, KEY_DIR_SC_UP, 3, 1);
			app.selSys = 0;
			app.selGrp = 0;
			app.selOpt = 0;
			this.kill_menu();
		}
		else
		{
			app.btl_jump = 0;
			app.sftKeyChg = 0;
			app.sftKeyChg2 = 6;
			this.sel_ctrl_sub_init(app, 0, app.selBtlBk, 3, 1, 1);
			app.ply_stat_draw_flg = 1;
			app.sync_time = 80;
			app.ply_stat_draw_flg = 2;
			shared_data.key_spr_not_draw = 1;
			shared_data.sys_window_flg |= KEY_DIR_18;
			this.menu_bup_sub_img_del(app);
			this.kill_menu();
		}
		// The title is reset after kill_menu on both paths.
		if (gameSystem.japan)
		{
			app.menu_title = "メニュー";
			return;
		}
		app.menu_title = "Menu";
	}

	private void menu_sys_init(gameSystem.GameLib app)
	{
		app.sftKeyChg = 3;
		app.selSys = 0;
		app.selGrp = 0;
		app.selOpt = 0;
		// The current game phase and BGM number are kept in bk_gamPha and bk_bgm before the
		// submenus run.
		app.bk_gamPha = app.gamPha;
		app.bk_bgm = shared_data.bgm_no;
		app.genCnt = 0;
		app.ttlDsp = 0;
		this.save_item_make(app);
		// ttlDsp becomes 1 if any of the five sav_tmp_dat slots built by save_item_make has a
		// nonzero first element. When it stays 0, the Load entry is disabled in both ctrl and
		// draw.
		for (int i = 0; i < 5; i++)
		{
			if (app.sav_tmp_dat[i][0] != 0)
			{
				app.ttlDsp = 1;
				break;
			}
		}
		this.sel_ctrl_sub_init(app, 2, app.selSys, 5, 3, 1);
		if (gameSystem.japan)
		{
			app.menu_title = "システム";
		}
		else
		{
			app.menu_title = "System";
		}
		this.add_menu(new gameSystem.Delegate(this.menu_sys_ctrl), new gameSystem.Delegate(this.menu_sys_draw), new gameSystem.Delegate(this.menu_sys_ret));
	}

	private void menu_sys_ctrl(gameSystem.GameLib app)
	{
		int num = 0;
		// While an effect plays, input is ignored and only disp_efe_ctrl runs, in the else branch
		// below.
		if (app.efe_draw_flg == 0)
		{
			if ((app.joyCnt & 1225L) == 0L)
			{
				if (app.genCnt == 0)
				{
					// Mask 507904 selects touches on the five entries. Touching a different entry
					// moves the cursor there and also confirms, so one tap opens an entry.
					if ((app.joyTrg & 507904L) != 0L)
					{
						int num2 = this.get_sc_key_idx(app.joyTrg & 507904L);
						if (app.selSys != num2)
						{
							app.selSys = num2;
							this.sel_ctrl_sub_init(app, 2, app.selSys, 5, 3, 1);
							num = 1;
						}
						else
						{
							num = 1;
						}
					}
				}
				else if ((app.joyTrg & 49152L) != 0L)
				{
					int num2 = this.get_sc_key_idx(app.joyTrg & 49152L);
					if (app.selAsk != num2)
					{
						app.selAsk = num2;
						if (touch_mode == 0)
						{
							this.snd_req_sub(app, KEY_DIR_8, 1);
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
			}
			if ((app.joyTrg & _KEY_DIR_SELECT) != 0L || num != 0)
			{
				// Load (1) without any save data, and Save (0) while scr_hensu[261] is nonzero,
				// are refused with no sound. These match the greyed boxes drawn by menu_sys_draw.
				if (app.selSys == 1 && app.ttlDsp == 0)
				{
					return;
				}
				if (app.selSys == 0 && app.scr_hensu[261] != 0)
				{
					return;
				}
				this.snd_req_sub(app, KEY_DIR_9, 1);
				if (app.genCnt == 0)
				{
					// Entries 0 to 3 open save, load, history and options, with selMnu =
					// KEY_DIR_SC_UP + selSys. Entry 4 opens the yes/no prompt with the answer
					// reset to 0.
					if (app.selSys < 4)
					{
						app.not_flip_cnt = 1;
						app.selMnu = KEY_DIR_SC_UP + app.selSys;
						gameSystem.Delegate[] array = new gameSystem.Delegate[]
						{
							new gameSystem.Delegate(this.menu_save_init),
							new gameSystem.Delegate(this.menu_load_init),
							new gameSystem.Delegate(this.menu_rireki_init),
							new gameSystem.Delegate(this.menu_option_init)
						};
						if (array[app.selSys] != null)
						{
							array[app.selSys](app);
							return;
						}
						app.selMnu = 10;
						return;
					}
					else
					{
						app.selAsk = 0;
						app.genCnt = 1;
						return;
					}
				}
				else
				{
					// A nonzero answer starts effect 14. When that effect finishes, the else
					// branch below closes every menu and sets gamPha 5. Answer 0 just closes the
					// prompt.
					if (app.selAsk != 0)
					{
						this.efe_set(app, 14, 10, 0, 0, 0);
						return;
					}
					app.genCnt = 0;
					return;
				}
			}
			else if (app.genCnt == 0)
			{
				int selSys = app.selSys;
				app.selSys = this.sel_ctrl(app);
				// When sel_ctrl leaves the cursor unchanged and a key in joyCnt mask 9 is held,
				// the cursor jumps straight to entry 4.
				if (selSys == app.selSys && (app.joyCnt & 9L) != 0L)
				{
					this.snd_req_sub(app, KEY_DIR_8, 1);
					app.selSys = 4;
					this.sel_ctrl_sub_init(app, 2, app.selSys, 5, 3, 1);
					return;
				}
			}
			else if ((app.joyCnt & 9L) != 0L)
			{
				// Because + binds tighter than &, this is (selAsk + 1) & 1, which flips 0 to 1 and
				// 1 to 0.
				app.selAsk = (app.selAsk + 1 & 1);
				this.snd_req_sub(app, KEY_DIR_8, 1);
				return;
			}
		}
		else
		{
			this.disp_efe_ctrl(app);
			// Bit 128 of efe_draw_flg marks the effect as finished. When selEqu is 1, the effect
			// only clears selEqu and the menu stays open.
			if ((app.efe_draw_flg & 128) != 0)
			{
				app.efe_draw_flg = 0;
				if (app.selEqu == 1)
				{
					app.selEqu = 0;
					return;
				}
				// When reached from battle with points pending in btl_shouhi_agp_num, those points
				// are added back to kakin_hensu value 0 and saved before the menus close.
				if (app.btl_jump != 0 && app.btl_shouhi_agp_num != 0)
				{
					this.sint_add(app, app.kakin_hensu, 0, app.btl_shouhi_agp_num);
					this.data_idx_save_short(app, app.kakin_hensu, 6, 0, app.kakin_hensu.Length);
					this.kakin_point_update(app);
					app.btl_shouhi_agp_num = 0;
				}
				this.kill_menu_ret_all(app);
				app.gamPha = 5;
			}
		}
	}

	private void menu_sys_draw(gameSystem.GameLib app)
	{
		int num = 288;
		this.menu_title_draw(app, 88, 238);
		this.window_draw(app, KEY_DIR_SC_UP, num, 616, 518, 1, 0, 100);
		this.draw_ptn_sub2f(app, 310, KEY_DIR_2, num + 122, 606f / this.get_ptn_width(app, 310), 1f, 0, 100, 100, 0, 0, 0, 0, 0, 0);
		this.setFont(0, KEY_DIR_18);
		this.__setColor(app, 16777215);
		if (gameSystem.japan)
		{
			this.drawString_sub(app, "確認したい項目を選択してください", 320, num + KEY_DIR_ANA_ALL3, 9);
		}
		else
		{
			this.drawString_sub(app, "Select an item to view.", 320, num + KEY_DIR_ANA_ALL3, 9);
		}
		this.setFont(0, KEY_DIR_10);
		for (int i = 0; i < 5; i++)
		{
			// The first row holds three boxes at x 89, 249 and 409. The second row is 126 px lower
			// and shifted 80 px, so entry 3 is at 169 and entry 4 at 329.
			int num2 = 89 + i % 3 * 160;
			int num3 = num + 164 + i / 3 * 126;
			if (i >= 3)
			{
				num2 += 80;
			}
			int num4 = 100;
			int num5 = 0;
			this.__setColor(app, 16777215);
			if (i == app.selSys)
			{
				if (app.sys_save[KEY_DIR_17] != 0)
				{
					this.__setColor(app, 16773376);
					num5 = 16384;
				}
				if (app.sys_save[KEY_DIR_17] != 0)
				{
					this.window_draw(app, num2, num3, 136, 98, KEY_DIR_2 | num5, 3, 100);
				}
				else
				{
					this.window_draw(app, num2, num3, 136, 98, KEY_DIR_2, 2, 100);
				}
			}
			else
			{
				this.window_draw(app, num2, num3, 136, 98, KEY_DIR_2, 2, 100);
			}
			int num6 = 14 + i;
			// A disabled entry gets its alpha scaled to KEY_DIR_ANA_ALL percent, a grey color and
			// no touch key.
			if ((i == 1 && app.ttlDsp == 0) || (i == 0 && app.scr_hensu[261] != 0))
			{
				num4 = num4 * KEY_DIR_ANA_ALL / 100;
				num6 = 0;
				this.__setColor(app, 9737364);
			}
			// While a dialog or the prompt is open, no entry registers a touch key.
			if (app.dialogFlg != 0 || app.genCnt != 0)
			{
				num6 = 0;
			}
			this.draw_menu_icon_button(app, this.fld_menu_idx_tbl[KEY_DIR_SC_UP + i], num2 + KEY_DIR_30, num3 + 4, 100, 0, 100, num4, 0, 0, 0, 0);
			if (num6 != 0)
			{
				this.sys_key_req(num6, num2, num3, 136, 98, 1, 2);
			}
			if (gameSystem.japan)
			{
				this.drawString_sub(app, this.fld_menu_str_tbl[KEY_DIR_SC_UP + i], num2 + 66, num3 + KEY_DIR_MAX, 9);
			}
			else
			{
				this.drawString_sub(app, this.e_fld_menu_str_tbl[KEY_DIR_SC_UP + i], num2 + 66, num3 + KEY_DIR_MAX, 9);
			}
		}
		if (app.genCnt != 0)
		{
			if (gameSystem.japan)
			{
				// The prompt first dims the whole 640 × 960 screen. Its answer index is (selAsk +
				// 1) & 1, the reverse of selAsk.
				this.fillRectRGB(0, 0, 640, 960, 2130706432, 0, 1);
				this.sel_window_draw(app, 0, SYS_KEY_BUTTON_ON, this.menu_sel_str_tbl[4], this.menu_sel_ans_str_tbl[4], 2, app.selAsk + 1 & 1, KEY_DIR_1, 1, 0);
			}
			else
			{
				this.fillRectRGB(0, 0, 640, 960, 2130706432, 0, 1);
				this.sel_window_draw(app, 0, SYS_KEY_BUTTON_ON, this.e_menu_sel_str_tbl[4], this.e_menu_sel_ans_str_tbl[4], 2, app.selAsk + 1 & 1, KEY_DIR_1, 1, 0);
			}
		}
		// The effect is drawn last so it sits over the menu and the prompt.
		if (app.efe_draw_flg != 0)
		{
			this.efe_draw(app);
		}
	}

	private void menu_sys_ret(gameSystem.GameLib app)
	{
		if (app.efe_draw_flg != 0)
		{
			this.menu_ret_snd_cancel_flg = 1;
			return;
		}
		if (app.genCnt != 0)
		{
			app.genCnt = 0;
			return;
		}
		// Unlike menu_senryaku_ret, this keeps selMnu and image_ptn, and kill_menu runs once at
		// the end for both paths.
		if (app.btl_jump == 0)
		{
			app.sftKeyChg2 = 0;
			this.sel_ctrl_sub_init(app, 2, app.selMnu, KEY_DIR_SC_UP, 3, 1);
			app.selSys = 0;
			app.selGrp = 0;
			app.selOpt = 0;
		}
		else
		{
			app.btl_jump = 0;
			app.sftKeyChg = 0;
			app.sftKeyChg2 = 6;
			this.sel_ctrl_sub_init(app, 0, app.selBtlBk, 3, 1, 1);
			app.ply_stat_draw_flg = 1;
			app.sync_time = 80;
			app.ply_stat_draw_flg = 2;
			shared_data.key_spr_not_draw = 1;
			shared_data.sys_window_flg |= KEY_DIR_18;
			this.menu_bup_sub_img_del(app);
		}
		if (gameSystem.japan)
		{
			app.menu_title = "メニュー";
		}
		else
		{
			app.menu_title = "Menu";
		}
		this.kill_menu();
	}

	private void initKakinShop(gameSystem.GameLib app, int mode)
	{
		// Mode 0, used by exitKakinShop, also clears isKoukokuClear. Mode 1 keeps it. All the
		// other shop state returns to -1 or false, and -1 in indexAutoSaveKakinShop means no
		// auto-save slot.
		if (mode == 0)
		{
			this.isKoukokuClear = false;
		}
		this.indexAutoSaveKakinShop = -1;
		this.memoPhaseKakinShop = -1;
		this.isDrawButtonKakinPointShop = false;
		this.isCheckKakinPoint = false;
		this.actWaitGoKakinPointThread = false;
		this.retPhaGoKakinPointThread = -1;
	}

	private void exitKakinShop(gameSystem.GameLib app)
	{
		this.initKakinShop(app, 0);
	}

	private void requestSaveKakinShop(gameSystem.GameLib app, bool bdraw = false)
	{
		// Nothing happens unless an auto-save slot index is set.
		int num = this.indexAutoSaveKakinShop;
		if (num != -1)
		{
			// The game is saved to that slot and also to slot 3, with the same time value.
			// kakin_hensu is then saved, the points are refreshed and the notification is raised;
			// bdraw adds a dark full-screen overlay.
			long time = this.now_get_game_time(app);
			app.startGameTime = currentTimeMillis();
			this.game_save(app, time, num);
			this.game_save(app, time, 3);
			this.data_idx_save_short(app, app.kakin_hensu, 6, 0, app.kakin_hensu.Length);
			this.kakin_point_update(app);
			this.analytics_item_send(app);
			this.requestNotifySaveNow(app, bdraw);
		}
	}

	private void startCheckKakinPoint(gameSystem.GameLib app, int pha)
	{
		// Only phase 2 starts a check. It stores the current value of kakin_hensu index 0 so that
		// isBuyKakinPoint can later spot an increase.
		if (pha == 2)
		{
			this.isCheckKakinPoint = true;
			this.memoKakinPoint = this.sint_get(app, app.kakin_hensu, 0);
		}
	}

	private bool isBuyKakinPoint(gameSystem.GameLib app)
	{
		bool result = false;
		// True only while a check is running, no request is pending (kakin_req_flg 0) and the
		// value has risen above the stored one.
		if (this.isCheckKakinPoint && this.kakin_req_flg == 0 && this.memoKakinPoint < this.sint_get(app, app.kakin_hensu, 0))
		{
			result = true;
		}
		return result;
	}

	private bool isKakinShop(gameSystem.GameLib app)
	{
		return app.kakin_shop_flg != 0;
	}

	private bool isActiveKoukoku(gameSystem.GameLib app)
	{
		return !ad_disable_chk();
	}

	private void menu_koukoku_clear_init(gameSystem.GameLib app)
	{
		// isKoukokuClear is set after menu_kakin_save_init, so the mode 1 reset inside it does not
		// touch the new value.
		this.menu_kakin_save_init(app);
		this.isKoukokuClear = true;
	}

	private void menu_kakin_save_init(gameSystem.GameLib app)
	{
		// The shop is initialised first if it is not already open. The save phase (kakin_shop_flg
		// 2) is entered only when sys_save[KEY_DIR_ASTER] is nonzero.
		if (app.kakin_shop_flg == 0)
		{
			this.menu_kakin_init(app);
		}
		if (app.sys_save[KEY_DIR_ASTER] != 0)
		{
			this.initKakinShop(app, 1);
			this.kakin_menu_save_init(app, 2);
			app.kakin_shop_flg = 2;
		}
	}

	private void returnKakinTopMenu(gameSystem.GameLib app)
	{
		app.sftKeyChg = 4;
		app.selSys = 0;
		this.kakin_sel_ctrl_init(app, app.selGrp);
	}

	private void changePhaseItemShop(gameSystem.GameLib app)
	{
		app.selItm = 2;
		app.selAsk = 0;
		// The current point value and the first 7000 scr_flg entries are copied. Both scr_flg and
		// mem_flg_btl need at least 7000 elements.
		app.keep_kakin_point = this.sint_get(app, app.kakin_hensu, 0);
		for (int i = 0; i < 7000; i++)
		{
			app.mem_flg_btl[i] = app.scr_flg[i];
		}
	}

	private void changePhaseKakinShop(gameSystem.GameLib app, int pha)
	{
		app.selGrp = pha;
		app.selSys = 1;
	}

	private void changePhasePointShop(gameSystem.GameLib app)
	{
		// The current group is remembered so returnPhasePointShop can go back to it. If bit 1 is
		// already set in sys_save[109] (set by goKakinPointThread on an earlier visit), the jump
		// is requested at once with the remembered group to return to.
		this.memoPhaseKakinShop = app.selGrp;
		app.selGrp = 2;
		int num = this.getBitSysKakinPointIn(app.selGrp);
		if ((app.sys_save[109] & num) != 0)
		{
			this.requestGoKakinPointThread(app, app.selGrp, this.memoPhaseKakinShop);
		}
	}

	private void returnPhasePointShop(gameSystem.GameLib app)
	{
		// The remembered group is restored once and then cleared. With nothing remembered, the
		// shop drops to its top menu.
		if (this.memoPhaseKakinShop != -1)
		{
			app.selGrp = this.memoPhaseKakinShop;
			this.memoPhaseKakinShop = -1;
		}
		else
		{
			app.selSys = 0;
			app.sftKeyChg = 4;
		}
	}

	private int getBitSysKakinPointIn(int idx)
	{
		// Maps group 2 to bit 1 and group 3 to bit 2. Any other group gives 0, meaning no bit is
		// tracked.
		int result = 0;
		if (idx != 2)
		{
			if (idx == 3)
			{
				result = 2;
			}
		}
		else
		{
			result = 1;
		}
		return result;
	}

	private bool isWaitGoKakinPointThread()
	{
		return this.actWaitGoKakinPointThread;
	}

	private void checkWaitGoKakinPointThread(gameSystem.GameLib app)
	{
		// Meant to be polled each frame. It fires only after the save notification has ended, then
		// disarms itself so the jump happens once.
		if (this.actWaitGoKakinPointThread && !this.isDrawNotifySaveNow())
		{
			this.goKakinPointThread(app, this.retPhaGoKakinPointThread);
			this.actWaitGoKakinPointThread = false;
		}
	}

	private void requestGoKakinPointThread(gameSystem.GameLib app, int selGrp, int retPha = -1)
	{
		// kakin_jump_flg is 2 for group 3 and 1 otherwise, and it becomes kakin_req_flg - 5 in
		// goKakinPointThread. retPha is stored for the deferred call.
		if (retPha != -1)
		{
			app.selGrp = retPha;
		}
		else
		{
			app.selSys = 0;
		}
		if (selGrp != 3)
		{
			app.kakin_jump_flg = 1;
		}
		else
		{
			app.kakin_jump_flg = 2;
		}
		this.requestSaveKakinShop(app, true);
		this.actWaitGoKakinPointThread = true;
		this.retPhaGoKakinPointThread = retPha;
	}

	private void goKakinPointThread(gameSystem.GameLib app, int retPha = -1)
	{
		if (app.review_flg == 0)
		{
			this.interstitial_request_cancel_flg = 1;
		}
		if (app.review_flg == 0 && app.kakin_jump_flg != 3)
		{
			// With no review pending, jump flag 1 or 2 gives request 6 or 7.
			this.kakin_req_flg = app.kakin_jump_flg + 5;
			this.back_draw_cnt = 3;
		}
		int num;
		int num2;
		// A return phase forces request 6 and makes the check and bit use group 2, whatever group
		// is restored. Example: from group 0, selGrp returns to 0 while num is 2.
		if (retPha != -1)
		{
			this.kakin_req_flg = 6;
			app.selGrp = retPha;
			num = 2;
		}
		else
		{
			app.selSys = 0;
			num = app.selGrp;
		}
		app.kakin_jump_flg = 0;
		// Outside the shop, the menu flags are cleared, including bit 32 of cptDrw through &= -33.
		// Inside it, kakin_shop_flg goes back to 1.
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
			this.startCheckKakinPoint(app, num);
		}
		this.kakin_sel_ctrl_init(app, app.selGrp);
		num2 = this.getBitSysKakinPointIn(num);
		// The group's bit is written to sys_save[109], and sys_save is persisted, only the first
		// time.
		if (num2 != 0 && (app.sys_save[109] & num2) == 0)
		{
			app.sys_save[109] |= (sbyte)num2;
			this.data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
		}
	}

	private void initNotifySaveNow(gameSystem.GameLib app)
	{
		this.codeNotifySaveNow = string.Empty;
		this.timerNotifySaveNow = 0f;
	}

	private void requestNotifySaveNow(gameSystem.GameLib app, bool bdraw = false)
	{
		// The first Pos2Int is the position: x is 100 when sys_save[149] is 0 and 0 when it is 1,
		// and y is 754. The two calls go from alpha 0 to 100, with 0.25 as the second call's time
		// argument, and the timer runs for 1.
		gameSystem.Pos2Int sca = new gameSystem.Pos2Int((1 - app.sys_save[149]) * 100, 754);
		gameSystem.Pos2Int sca2 = new gameSystem.Pos2Int(100, 100);
		int alp = 0;
		int alp2 = 100;
		int rgb = 16777215;
		this.codeNotifySaveNow = "NotifySaveNow";
		this.reqImgCtrl(this.codeNotifySaveNow, sca, sca2, alp, rgb, 0f, "easeOutExpo");
		this.reqImgCtrl(this.codeNotifySaveNow, sca, sca2, alp2, rgb, 0.25f, "easeOutExpo");
		this.setTimer(ref this.timerNotifySaveNow, 1f);
		if (bdraw)
		{
			string bkey = "FillRect";
			// The overlay covers the whole screen from the negative screen offset and fades toward
			// alpha KEY_DIR_ANA_ALL.
			sca = new gameSystem.Pos2Int(-screen_ofx, -screen_ofy);
			sca2 = new gameSystem.Pos2Int(screen_width, screen_height);
			alp = 0;
			alp2 = KEY_DIR_ANA_ALL;
			int rgb2 = 0;
			this.reqImgCtrl(bkey, sca, sca2, alp, rgb2, 0f, "easeOutExpo");
			this.reqImgCtrl(bkey, sca, sca2, alp2, rgb2, 0.25f, "easeOutExpo");
		}
	}

	private bool isDrawNotifySaveNow()
	{
		// A non-empty code is what marks the notification as active.
		return !this.codeNotifySaveNow.Equals(string.Empty);
	}

	private void ctrlNotifySaveNow(gameSystem.GameLib app)
	{
		if (this.isDrawNotifySaveNow())
		{
			string bkey = "FillRect";
			this.countdownTimer(ref this.timerNotifySaveNow);
			gameSystem.ImgCtrl classImgCtrl = this.getClassImgCtrl(this.codeNotifySaveNow);
			gameSystem.ImgCtrl classImgCtrl2 = this.getClassImgCtrl(bkey);
			if (classImgCtrl != null)
			{
				if (classImgCtrl2 != null)
				{
					// The overlay is drawn before the notification so that it sits underneath.
					this.drawFillRect(classImgCtrl2);
				}
				this.drawNotifySaveNow(app, classImgCtrl);
				// Once the timer reaches 0.25 or less, the image is retargeted to alpha 0 over the
				// remaining time. alpDst then stops being 100, so this runs once.
				if (classImgCtrl.alpDst == 100 && this.timerNotifySaveNow <= 0.25f)
				{
					int alp = 0;
					this.reqImgCtrl(this.codeNotifySaveNow, classImgCtrl.pos, classImgCtrl.sca, alp, classImgCtrl.rgb, this.timerNotifySaveNow, "easeOutExpo");
					if (classImgCtrl2 != null)
					{
						this.reqImgCtrl(bkey, classImgCtrl2.pos, classImgCtrl2.sca, alp, classImgCtrl2.rgb, this.timerNotifySaveNow, "easeOutExpo");
					}
				}
			}
			// When the timer ends or the image is gone, both images are turned off and the code is
			// cleared. Clearing the code releases checkWaitGoKakinPointThread.
			if (classImgCtrl == null || this.isCompletedTimer(ref this.timerNotifySaveNow))
			{
				this.offImgCtrl(this.codeNotifySaveNow);
				this.offImgCtrl(bkey);
				this.codeNotifySaveNow = string.Empty;
				this.timerNotifySaveNow = 0f;
			}
		}
	}

	private void drawNotifySaveNow(gameSystem.GameLib app, gameSystem.ImgCtrl ictrl)
	{
		if (ictrl != null)
		{
			int mtype = 0;
			int mtype2 = 1;
			gameSystem.Pos2Int[] array =
			{
				new gameSystem.Pos2Int(60, KEY_DIR_6),
				new gameSystem.Pos2Int(0, 0),
				new gameSystem.Pos2Int(208, -8)
			};
			int x = ictrl.pos.x;
			int y = ictrl.pos.y;
			gameSystem.Pos2Int sca = ictrl.sca;
			int alp = ictrl.alp;
			int alp2 = 100;
			gameSystem.Pos2Int pos = array[mtype];
			// The text is drawn only when alpha is above KEY_DIR_16, at offset (60, KEY_DIR_6),
			// and the font size is restored afterwards.
			if (alp > KEY_DIR_16)
			{
				this.setFont(0, KEY_DIR_6);
				this.__setColor(app, 16777215);
				if (gameSystem.japan)
				{
					this.drawString_sub(app, "セーブしました", x + pos.x, y + pos.y, 8);
				}
				else
				{
					this.drawString_sub(app, "Saved.", x + pos.x, y + pos.y, 8);
				}
				this.setFont(0, KEY_DIR_10);
			}
			pos = array[mtype2];
			// sysTim % KEY_DIR_4 × KEY_DIR_6 steps through values that are passed to pattern 154
			// as an animation argument.
			int num = app.sysTim % KEY_DIR_4 * KEY_DIR_6;
			this.draw_ptn_sub2(app, 154, x + pos.x, y + pos.y, sca.x, sca.y, 0, alp, alp2, 0, 0, 0, 0, num, 0);
		}
	}

	private void drawFillRect(gameSystem.ImgCtrl bctrl)
	{
		this.fillRectRGB(bctrl.pos.x, bctrl.pos.y, bctrl.sca.x, bctrl.sca.y, bctrl.GetRGBA(), 0, 1);
	}

	private void requestDrawButtonKakinPointShop(gameSystem.GameLib app, int mode)
	{
		// The flag asks drawButtonKakinPointShop to draw the button this frame. A tap enters the
		// point shop only while the point value is below 15000, using the language's layout table.
		this.isDrawButtonKakinPointShop = true;
		if (gameSystem.japan)
		{
			if (this.sint_get(app, app.kakin_hensu, 0) < 15000 && this.isKeyOnLayoutItem(app.joyTrg, this.layoutItemButtonKakinPointShop[mode]))
			{
				this.snd_req_sub(app, KEY_DIR_9, 1);
				this.changePhasePointShop(app);
				return;
			}
		}
		else if (this.sint_get(app, app.kakin_hensu, 0) < 15000 && this.isKeyOnLayoutItem(app.joyTrg, this.e_layoutItemButtonKakinPointShop[mode]))
		{
			this.snd_req_sub(app, KEY_DIR_9, 1);
			this.changePhasePointShop(app);
		}
	}

	private void drawButtonKakinPointShop(gameSystem.GameLib app, bool active = false, int mode = 0)
	{
		if (this.isDrawButtonKakinPointShop)
		{
			int num = 100;
			int num2 = 100;
			int num3 = KEY_DIR_ANA_ALL;
			int rgb = 16777215;
			bool flag = false;
			// Below 15000 points the button is enabled at full alpha; otherwise it uses
			// KEY_DIR_ANA_ALL. active scales alpha by icade_col_par_get() percent and changes the
			// color.
			if (this.sint_get(app, app.kakin_hensu, 0) < 15000)
			{
				flag = true;
				num3 = 100;
			}
			if (active)
			{
				num3 = num3 * this.icade_col_par_get() / 100;
				rgb = 16776960;
			}
			if (gameSystem.japan)
			{
				this.drawLayoutItem(app, this.layoutItemButtonKakinPointShop[mode], flag, num, num2, num3, rgb, 0, 0);
			}
			else
			{
				this.drawLayoutItem(app, this.e_layoutItemButtonKakinPointShop[mode], flag, num, num2, num3, rgb, 0, 0);
			}
			// The flag is consumed here, so requestDrawButtonKakinPointShop must run every frame
			// for the button to stay visible.
			this.isDrawButtonKakinPointShop = false;
		}
	}

	private void initThanksDialog(gameSystem.GameLib app)
	{
		// Uses the same empty-code and timer convention as the save notification.
		this.codeThanksDialog = string.Empty;
		this.timerThanksDialog = 0f;
	}

	private bool isDrawThanksDialog()
	{
		return !this.codeThanksDialog.Equals(string.Empty);
	}
}
