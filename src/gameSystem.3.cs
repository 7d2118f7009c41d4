/*
 * Runs one frame of the game. paint_sub first does per-frame bookkeeping: counters, an ad reward,
 * the dialog, and the resource-loading gauge. It then dispatches on app.gamPha to draw and handle
 * input for the current screen: boot, consent questions, logo, title menu, prologue, field, battle
 * hand-offs, the world-map warp/escape menu and the sub-menus. Many phases come as an entry case
 * that sets counters and uses goto to fall into a per-frame case, and a screen changes by
 * assigning app.gamPha, which takes effect on the next call. After the switch, shared tail code
 * applies requested soft-key labels, re-runs equipment checks and draws a deferred dialog on top.
 * Counters such as genFlg, genCnt, fade_cnt and selNum are shared app fields that each screen
 * reuses for its own steps.
 */
using System;
using UnityEngine;

public partial class gameSystem
{
	/// <summary>
	/// Called once per frame with the shared app state. Early returns (first frame, back_draw_cnt,
	/// game_center_ctrl, a blocking dialog, loading mode, storage errors) skip the phase switch and
	/// also the tail after it.
	/// </summary>
	private void paint_sub(GameLib app)
	{
		party_stat_draw_disable = 0;
		// rireki_enable_flg is a countdown that stops at zero. party_stat_draw_disable is cleared
		// here, so any code that wants it set must set it again during this frame.
		if (rireki_enable_flg > 0)
		{
			rireki_enable_flg--;
		}
		// mini_map_write_flg is a one-frame request that is cleared below. Each request reloads
		// the counter to 6, so mini_map_write_flg_cnt stays nonzero for six more frames after the
		// last request. Example: a request in frame N gives 6, and with no further requests it
		// reads 5, 4, … and reaches 0 in frame N+6.
		if (mini_map_write_flg != 0)
		{
			mini_map_write_flg_cnt = 6;
		}
		else if (mini_map_write_flg_cnt > 0)
		{
			mini_map_write_flg_cnt--;
		}
		mini_map_write_flg = 0;
		// When ad_ctrl reports -2, pending system key areas and this frame's input are dropped, so
		// nothing reaches the screen underneath.
		if (GSYS.ad_ctrl() == -2)
		{
			sys_key_req_init();
			app.joy = (app.joyTrg = 0);
		}
		// A positive ad payout adds 3 points through kakin_point_set. It opens a dialog in
		// deferred mode (dialog_draw_out = 1), so the phase still runs this frame and the message
		// is drawn at the end.
		int ad_pay = GSYS.get_ad_pay();
		if (ad_pay > 0)
		{
			app.dialogFlg = 2;
			dialog_draw_out = 1;
			app.dia_str_col_num = 1;
			kakin_point_set(gameLibWork, 3);
			if (japan)
			{
				dialog(gameLibWork, "動画視聴によって3LPPが加算されました");
			}
			else
			{
				dialog(gameLibWork, "3 LPP added for watching movie!");
			}
		}
		// msg_skip_wait is held at 5 whenever msg_show_flg has already counted down to zero.
		if (msg_show_flg > 0)
		{
			msg_show_flg--;
		}
		else
		{
			msg_skip_wait = 5;
		}
		// Only the very first frame lands here. It draws the start screen and returns before any
		// input is read, and init_flg keeps this from repeating.
		if (app.init_flg == 0)
		{
			app.init_flg = 1;
			init_start_draw();
			return;
		}
		// While back_draw_cnt is positive, each frame is just a black screen and the counter drops
		// by one. Input, loading and the phase switch are all skipped.
		if (back_draw_cnt > 0)
		{
			__setColor(app, 0);
			_fillRect(0, 0, 640, 960);
			back_draw_cnt--;
			return;
		}
		if (game_center_ctrl(app) != 0)
		{
			return;
		}
		setFont(0, 24);
		// key_proc fills app.joy and app.joyTrg for this frame. Every phase below reads them, so
		// this call has to come before the switch.
		key_proc(app);
		if (app.keep_data_chk_start != 0)
		{
			chr_soubi_keep(app);
		}
		zoom_normal_flg = 0;
		ad_banner_request_cancel = 0;
		interstitial_request_end_flg = 0;
		// Above 2 the flag counts down by one per frame, but from 2 or less it drops straight to
		// 0. Example: 5 → 4 → 3 → 2 → 0.
		if (app.auto_eve_chk_set_flg > 2)
		{
			app.auto_eve_chk_set_flg--;
		}
		else
		{
			app.auto_eve_chk_set_flg = 0;
		}
		// In blocking mode (dialog_draw_out 0), the dialog is drawn before the phase, and a
		// nonzero drawDialog result ends the frame. In deferred mode, the trigger is kept in
		// dialog_trg and every input field is zeroed, so the phase sees no keys while the dialog
		// stays up.
		if (dialog_draw_out == 0)
		{
			dialog_trg = app.joyTrg;
			if (drawDialog(app) != 0)
			{
				return;
			}
		}
		else if (app.dialogFlg != 0)
		{
			dialog_trg = app.joyTrg;
			app.joy = (app.joyTrg = (app.joyOld = (app.joyCnt = (app.joyCntPad = (app.joyCntPadCnt = (app.joy_wait = (app.joy_mem = (app.joyPad = 0L))))))));
		}
		// Resource-loading mode: get_res_mode selects a row of get_res_mode_tbl, and
		// get_res_mode_idx walks that row one step per frame. Steps 1, 2, 3, 7 and 9 set the gauge
		// to 0, 90, 180, 270 and 360. Step 3 also loads fonts 1 and 2 after checking for 409600
		// free bytes. A step of 4 ends the row.
		if (app.get_res_mode != 0)
		{
			shared_data.sys_window_flg = KEY_DIR_18;
			switch (get_res_mode_tbl[app.get_res_mode - 1][(int)app.get_res_mode_idx])
			{
			case 1:
				app.curTim = app.sysTim;
				app.draw_gage_len = 0;
				break;
			case 2:
				app.draw_gage_len = 90;
				break;
			case 3:
				// With too little free storage, err_code 2 is set and the frame ends without
				// advancing the index, so the step is tried again on the next frame.
				if (check_free_size(app, 409600) == 0)
				{
					shared_data.err_code = 2;
					return;
				}
				char_font_set(app, 1);
				char_font_set(app, 2);
				app.datIni = 1;
				app.draw_gage_len = 180;
				break;
			case 7:
				app.draw_gage_len = 270;
				break;
			case 9:
				app.draw_gage_len = 360;
				break;
			case 8:
				if (coroutine_pha == 1)
				{
					// This decrement cancels the increment below, so the row stays on step 8 for
					// as long as coroutine_pha is 1.
					app.get_res_mode_idx -= 1;
				}
				break;
			}
			// The index never moves past a 4, so the row rests on its end marker until the
			// completion check below clears the mode.
			if (get_res_mode_tbl[app.get_res_mode - 1][(int)app.get_res_mode_idx] != 4)
			{
				app.get_res_mode_idx += 1;
			}
			if (app.get_res_mode == 1)
			{
				init_start_draw();
			}
			else
			{
				// scr_flg[101] picks the loading backdrop: 2 gives white and anything else gives
				// black. The loading animation is drawn only when the flag is 0.
				if (app.scr_flg[101] == 2)
				{
					__setColor(app, 16777215);
				}
				else
				{
					__setColor(app, 0);
				}
				_fillRect(0, 0, 640, 960);
				if (app.scr_flg[101] == 0)
				{
					draw_now_loading(app, app.curTim, icade_col_par_get_sub(1, app.curTim));
				}
			}
			// sysTim is frozen while loading and curTim grows by one per frame, so their low three
			// bits match within eight frames of reaching step 4. Example: sysTim 13 and curTim 20
			// match at curTim 21 (21 % 8 = 5 = 13 % 8). The mask -33 clears bit 32 of
			// sys_window_flg, and sysTim resumes from curTim.
			if (get_res_mode_tbl[app.get_res_mode - 1][(int)app.get_res_mode_idx] == 4 && app.sysTim % 8 == app.curTim % 8)
			{
				app.get_res_mode = 0;
				app.get_res_mode_idx = 0;
				shared_data.sys_window_flg &= -33;
				app.sysTim = app.curTim;
			}
			app.curTim++;
			// During loading no phase code runs. sysTim stays frozen and only curTim advances.
			return;
		}
		app.sysTim++;
		// sysTim advances only outside loading. curTim and curTim2 become three-step animation
		// counters that change every 2 and every 4 frames. Example: sysTim 10 gives curTim 5 % 3 =
		// 2 and curTim2 2 % 3 = 2.
		app.curTim = app.sysTim / 2 % 3;
		app.curTim2 = app.sysTim / 4 % 3;
		app.key_pad_chg_draw = 0;
		// While pad_chg_wait counts down, touch positions and the player's next-move target are
		// cleared each frame, so no stale move carries over.
		if (app.pad_chg_wait != 0)
		{
			touch_pos_clr();
			ply_next_pos_init(app);
			app.pad_chg_wait--;
		}
		// When scr_flg[227] is raised and the script is idle, the first pair (sys_save 77–80
		// unset, scr_flg 223–226 set) chooses twitter_req 4–7. scr_flg[227] is cleared even when
		// no pair matched, so each raise yields at most one request. While a request is active,
		// twitter_ctrl runs instead.
		if (twitter_req_stat == 0 && Scr_lock_chk(app) == false && app.scr_msg_wait == 0 && app.scr_flg[227] == 1)
		{
			if (app.sys_save[77] == 0 && app.scr_flg[223] == 1)
			{
				twitter_req(app, 4);
			}
			else if (app.sys_save[78] == 0 && app.scr_flg[224] == 1)
			{
				twitter_req(app, 5);
			}
			else if (app.sys_save[79] == 0 && app.scr_flg[225] == 1)
			{
				twitter_req(app, 6);
			}
			else if (app.sys_save[80] == 0 && app.scr_flg[226] == 1)
			{
				twitter_req(app, 7);
			}
			app.scr_flg[227] = 0;
		}
		else if (twitter_req_stat != 0)
		{
			twitter_ctrl(app);
		}
		switch (app.gamPha)
		{
		// Boot phase. gamMod steps through 0 (storage check), 20 (record store), 3 (load system
		// data), 1 (mark first run) and 2 (enter loading). Each frame clears both soft labels and
		// redraws the start screen on black.
		case 0:
			_setSoftLabel(app, 0, string.Empty);
			app.sftKeyChg = -1;
			app.sftKeyNum = 0;
			_setSoftLabel(app, 1, string.Empty);
			app.sftKeyChg2 = -1;
			app.sftKeyNum2 = 0;
			__setColor(app, 0);
			_fillRect(0, 0, 640, 960);
			init_start_draw();
			__setColor(app, 16777215);
			switch (app.gamMod)
			{
			case 0:
				shared_data.sys_window_flg = 2;
				// When storage is short, err_code 1 is set only if no error is pending, and the
				// frame ends with gamMod still 0.
				if (shared_data.err_code == 0 && file_free_size(app) == 0)
				{
					shared_data.err_code = 1;
					return;
				}
				app.gamMod = KEY_DIR_6;
				break;
			case 20:
				_initRecordStore(app);
				if (shared_data.err_code != 0)
				{
					return;
				}
				app.gamMod = 3;
				break;
			case 3:
			{
				// The stored system block is read into any_buff first, just to test it. A zero
				// first byte, or gamIniFlg, means a fresh start: script flags (7000), variables
				// (16500), 5 × 145 temporary variables, kakin_hensu and tickets are all zeroed
				// before the first-run step.
				data_idx_load(app, app.any_buff, 0, app.sys_save.Length);
				if (app.gamIniFlg || app.any_buff[0] == 0)
				{
					app.gamIniFlg = false;
					for (int i = 0; i < 7000; i++)
					{
						app.scr_flg[i] = 0;
					}
					for (int i = 0; i < 16500; i++)
					{
						app.scr_hensu[i] = 0;
					}
					for (int i = 0; i < 5; i++)
					{
						for (int j = 0; j < 145; j++)
						{
							app.tmp_hensu[i * 145 + j] = 0;
						}
					}
					for (int i = 0; i < app.kakin_hensu.Length; i++)
					{
						app.kakin_hensu[i] = 0;
					}
					InitTicket(app);
					app.gamMod = 1;
					snd_vol_chg(app);
				}
				else
				{
					// Otherwise the stored block is loaded into sys_save, and sound volume and key
					// positions are restored from it.
					data_idx_load(app, app.sys_save, 0, app.sys_save.Length);
					snd_vol_chg(app);
					// Two 16-bit key positions are built little-endian from bytes 200/201 and
					// 202/203. The & byte.MaxValue undoes sbyte sign extension. Example:
					// sys_save[200] = -56 (0xC8) and sys_save[201] = 1 give (1 << 8) | 200 = 456.
					key_pos_chg((int)(app.sys_save[201] & byte.MaxValue) << 8 | (int)(app.sys_save[200] & byte.MaxValue), (int)(app.sys_save[203] & byte.MaxValue) << 8 | (int)(app.sys_save[202] & byte.MaxValue));
					// Four 32-bit seed words at offsets 110, 114, 118 and 122 are read and masked
					// to unsigned values so the generator state can be restored exactly.
					long seedX = bdat_get(app, app.sys_save, 110, 4) & 4294967295L;
					long seedY = bdat_get(app, app.sys_save, 114, 4) & 4294967295L;
					long seedZ = bdat_get(app, app.sys_save, 118, 4) & 4294967295L;
					long seedW = bdat_get(app, app.sys_save, 122, 4) & 4294967295L;
					// An all-zero state means no seed was ever stored. Random slot 1 is then
					// seeded from the current millisecond + 1 (1 to 1000, never zero), and the
					// resulting four words are written back and saved at once, so later launches
					// resume the same sequence.
					if (seedX == 0L && seedY == 0L && seedZ == 0L && seedW == 0L)
					{
						int idx = 1;
						DateTime now = DateTime.Now;
						set_seed(app, idx, now.Millisecond + 1);
						bdat_set(app, app.sys_save, 110, (int)(app.srnd_x[1] & 4294967295L), 4);
						bdat_set(app, app.sys_save, 114, (int)(app.srnd_y[1] & 4294967295L), 4);
						bdat_set(app, app.sys_save, 118, (int)(app.srnd_z[1] & 4294967295L), 4);
						bdat_set(app, app.sys_save, 122, (int)(app.srnd_w[1] & 4294967295L), 4);
						data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
					}
					else
					{
						set_seed(app, 1, seedX, seedY, seedZ, seedW);
					}
					// sys_save[0] marks that the first run has been recorded. When it is unset,
					// gamMod 1 sets it to 1 and saves before going on to 2, so this happens once
					// per save.
					if (app.sys_save[0] == 0)
					{
						app.gamMod = 1;
					}
					else
					{
						app.gamMod = 2;
					}
				}
				app.gage_disp_flg = 1;
				break;
			}
			case 1:
				if (app.sys_save[0] != 1)
				{
					app.sys_save[0] = 1;
					data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
				}
				app.gamMod = 2;
				break;
			case 2:
				// Enters loading mode 1 from index 0 and hands over to phase 9 (the logo and
				// version check). fade_cnt starts at -1, so phase 9's first increment brings it to
				// 0.
				app.get_res_mode = 1;
				app.get_res_mode_idx = 0;
				app.draw_gage_len = 0;
				app.gamPha = 9;
				app.gage_disp_flg = 0;
				app.fade_cnt = -1;
				app.fade_read_flg = false;
				shared_data.key_spr_not_draw = 1;
				analytics_setting(app);
				if (icade_btn_data_init_chk())
				{
					icade_btn_data_init();
				}
				icade_joy_data_work_set();
				// icade_active simply mirrors the stored sys_save[101] setting. The same mirroring
				// is repeated when the title menu is set up in phase 6.
				if (app.sys_save[101] != 0)
				{
					icade_active = true;
				}
				else
				{
					icade_active = false;
				}
				icade_key_csr_init();
				break;
			}
			break;
		// Entry to the intro message screen. time_f records when it opened, so the 3-second wait
		// in case 79 is measured in real time rather than in frames.
		case 78:
			_setSoftLabel(app, 0, string.Empty);
			app.sftKeyChg = -1;
			app.sftKeyNum = 0;
			app.time_f = Time.time;
			app.gamPha = 79;
			app.genCnt = 0;
			app.gamIniFlg2 = false;
			goto case 79;
		case 79:
		{
			int winX = KEY_DIR_ANA_ALL;
			int winY = 160;
			fillRectGradationRGB(winX + KEY_DIR_4, winY, 824, 160, 16728878, 0, 100, 100, 0);
			fillRectGradationRGB(winX + KEY_DIR_4, winY + 160, 824, 160, 0, 16728878, 100, 100, 0);
			window_draw(app, winX, winY, 860, 320, 1, 5, 100);
			__setColor(app, 16776960);
			setShadowColor(app, 0);
			int lineCount;
			if (japan)
			{
				drawString_sub(app, shokai_msg_str[0], 320, 186, 9);
				lineCount = shokai_msg_str.Length;
			}
			else
			{
				drawString_sub(app, e_shokai_msg_str[0], 320, 186, 9);
				lineCount = e_shokai_msg_str.Length;
			}
			for (int i = 1; i < lineCount; i++)
			{
				__setColor(app, 16777215);
				if (i >= 10)
				{
					__setColor(app, 16728878);
				}
				if (japan)
				{
					drawString_sub(app, shokai_msg_str[i], 320, 154 + i * KEY_DIR_22, 9);
				}
				else
				{
					drawString_sub(app, e_shokai_msg_str[i], 320, 154 + i * KEY_DIR_22, 9);
				}
			}
			// After 3 seconds, the whole screen becomes one tap area and a blinking pattern (400 +
			// sysTim/4 % 5) appears. A trigger in mask 17408 starts a five-frame fade.
			if (Time.time - app.time_f >= 3f)
			{
				if (app.genCnt == 0)
				{
					sys_key_req(14, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
					draw_ptn(app, 204, 850, 400 + app.sysTim / 4 % 5);
					if ((app.joyTrg & 17408L) != 0L)
					{
						app.genCnt = 5;
					}
				}
				else
				{
					// The fade-out alpha is 255 × (5 − genCnt) / 5, packed into the top byte over
					// black. With genCnt going 5, 4, 3, 2, 1, the alpha is 0, 51, 102, 153, 204,
					// and when genCnt reaches 0 the analytics question (phase 110) starts.
					fillRectRGB(0, 0, 640, 960, 0 | ((255 * (5 - app.genCnt) / 5 & 255) << 24), 0, 1);
					app.genCnt--;
					if (app.genCnt == 0)
					{
						app.gamPha = 110;
					}
				}
			}
			break;
		}
		// Entry to the gcm question. sys_save[81] is preset from Binding.gcm_stat_get, so the
		// status line shows the current setting. genFlg 1 with genCnt 1 gives one idle frame
		// before input is taken.
		case 120:
			_setSoftLabel(app, 0, string.Empty);
			app.sftKeyChg = -1;
			app.sftKeyNum = 0;
			app.gamPha = 121;
			app.genFlg = 1;
			app.genCnt = 1;
			app.selAsk = 0;
			sel_ctrl_init(app, 0, app.selAsk, 2);
			app.sys_save[81] = (sbyte)(Binding.gcm_stat_get() ? 1 : 0);
			goto case 121;
		case 121:
		{
			// genFlg drives the question screen. 1 is the entry delay, 2 waits for the first input
			// with nothing highlighted, 0 is normal selection, and 3 up to KEY_DIR_2 is the flash
			// after a decision. The same scheme is used in phases 111 and 113.
			int decided = 0;
			long tapKey = 0L;
			int winX = -screen_ofx;
			int winY = -screen_ofy;
			int winW = screen_width;
			int winH = screen_height;
			draw_title(app);
			draw_menu_back(app);
			fillRectGradationRGB(winX, winY, winW, winH / 2, 12582912, 3145728, 100, 100, 0);
			fillRectGradationRGB(winX, winY + winH / 2, winW, winH / 2, 3145728, 12582912, 100, 100, 0);
			window_draw3(app, winX, winY, winW, winH, 8);
			int msgY = 140 + winY;
			int lineHeight = KEY_DIR_22;
			__setColor(app, 16777215);
			setShadowColor(app, 0);
			int msgCount = japan ? gcm_qes_msg_str.Length : e_gcm_qes_msg_str.Length;
			int i;
			for (i = 0; i < msgCount; i++)
			{
				if (japan)
				{
					drawString_sub(app, gcm_qes_msg_str[i], 320, msgY + i * lineHeight, 9);
				}
				else
				{
					drawString_sub(app, e_gcm_qes_msg_str[i], 320, msgY + i * lineHeight, 9);
				}
			}
			if (japan)
			{
				// The status line indexes the setting strings by sys_save[81], so that byte must
				// stay 0 or 1.
				drawString_sub(app, gcm_setting_str[(int)app.sys_save[81]], 320, msgY + i * lineHeight + KEY_DIR_6, 9);
			}
			else
			{
				drawString_sub(app, e_gcm_setting_str[(int)app.sys_save[81]], 320, msgY + i * lineHeight + KEY_DIR_6, 9);
			}
			for (i = 0; i < app.selMax; i++)
			{
				int winType = 8;
				int curType = 0;
				__setColor(app, 16777215);
				// The highlighted window type is used only when a selection is visible (genFlg 0)
				// or flashing (3 and up). The extra 1048576 bit is added only during the flash.
				if (i == app.selAsk && (app.genFlg == 0 || app.genFlg >= 3))
				{
					winType = 16392;
					if (app.genFlg >= 3)
					{
						winType |= 1048576;
					}
					__setColor(app, 16776960);
					curType = 3;
				}
				// tapKey stays 0 while genCnt is nonzero, so the buttons register no tap area
				// during the entry and exit transitions.
				if (app.genCnt == 0)
				{
					tapKey = 14 + i;
				}
				int btnW = 684;
				int btnH = 60;
				int btnX = (640 - btnW) / 2;
				int btnY = 460 + i * (btnH + KEY_DIR_6) + winY;
				draw_win_cur_area(app, btnX, btnY + KEY_DIR_ANA_ALL, btnW, btnH, winType, curType, 100, tapKey);
				if (japan)
				{
					drawString_sub(app, gcm_qes_str[i], btnX + btnW / 2, KEY_DIR_ANA_ALL + (btnY + btnH / 2 - 10), 9);
				}
				else
				{
					drawString_sub(app, e_gcm_qes_str[i], btnX + btnW / 2, KEY_DIR_ANA_ALL + (btnY + btnH / 2 - 10), 9);
				}
			}
			if (app.genCnt == 0)
			{
				// A tap is accepted only when none of the mask 1225 keys are held. Tapping the
				// highlighted button decides. Tapping the other one moves the cursor, and in
				// genFlg 2 (nothing highlighted yet) it decides at once.
				if ((app.joyCnt & 1225L) == 0L && (app.joyTrg & 49152L) != 0L)
				{
					int oldSel = app.selAsk;
					app.selAsk = get_sc_key_idx(app.joyTrg & 49152L);
					if (oldSel == app.selAsk)
					{
						decided = 1;
					}
					else
					{
						snd_req_sub(app, KEY_DIR_8, 1);
						sel_ctrl_init(app, 0, app.selAsk, app.selMax);
						if (app.genFlg == 2)
						{
							decided = 1;
						}
					}
				}
				// The select key decides only in genFlg 0, because in state 2 nothing is
				// highlighted yet.
				if ((app.joyTrg & _KEY_DIR_SELECT) != 0L && app.genFlg == 0)
				{
					decided = 1;
				}
				if (decided != 0)
				{
					snd_req_sub(app, KEY_DIR_9, 1);
					// Choosing the first button enables the setting (1) and the second disables it
					// (0). sys_save[89] records that the question was answered, the block is
					// saved, and gcm_setting applies it.
					if (app.selAsk == 0)
					{
						app.sys_save[81] = 1;
					}
					else
					{
						app.sys_save[81] = 0;
					}
					app.sys_save[89] = 1;
					data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
					app.genCnt = 1;
					gcm_setting(app);
					app.genFlg = 3;
				}
				else if (app.genFlg == 2)
				{
					// In genFlg 2, trigger bit 1 highlights the first button and bit 8 the second.
					// This only reveals the cursor (genFlg 0) without deciding.
					if ((app.joyTrg & 1L) != 0L)
					{
						app.selAsk = 0;
						app.genFlg = 0;
					}
					else if ((app.joyTrg & 8L) != 0L)
					{
						app.selAsk = 1;
						app.genFlg = 0;
					}
					if (app.genFlg == 0)
					{
						snd_req_sub(app, KEY_DIR_8, 1);
						sel_ctrl_init(app, 0, app.selAsk, 2);
					}
				}
				else if (app.genFlg == 0)
				{
					app.selAsk = sel_ctrl(app);
				}
			}
			else if (app.genFlg == 1)
			{
				// Entry delay: after genCnt frames the screen moves to waiting for input (genFlg
				// 2).
				app.genCnt--;
				if (app.genCnt == 0)
				{
					app.genFlg = 2;
				}
			}
			else if (app.genFlg >= 3)
			{
				// Post-decision flash: genFlg counts up to KEY_DIR_2 and then returns to 0. genCnt
				// is still 1 from the decision, so on the following frame the last branch counts
				// it down and leaves for the title menu (phase 6).
				app.genFlg++;
				if (app.genFlg >= KEY_DIR_2)
				{
					app.genFlg = 0;
				}
			}
			else
			{
				app.genCnt--;
				if (app.genCnt == 0)
				{
					app.gamPha = 6;
				}
			}
			break;
		}
		// Entry to the analytics question. It follows the gcm question's genFlg scheme, but genCnt
		// 5 adds a five-frame fade-in from black.
		case 110:
			_setSoftLabel(app, 0, string.Empty);
			app.sftKeyChg = -1;
			app.sftKeyNum = 0;
			app.gamPha = 111;
			app.genFlg = 1;
			app.genCnt = 5;
			app.selAsk = 0;
			sel_ctrl_init(app, 0, app.selAsk, 2);
			goto case 111;
		case 111:
		{
			int decided = 0;
			long tapKey = 0L;
			int winX = -screen_ofx;
			int winY = 0;
			int winW = screen_width;
			int winH = 960;
			fillRectGradationRGB(winX + KEY_DIR_8, winY, winW - KEY_DIR_30, winH / 2, 16728878, 0, 100, 100, 0);
			fillRectGradationRGB(winX + KEY_DIR_8, winY + winH / 2, winW - KEY_DIR_30, winH / 2, 0, 16728878, 100, 100, 0);
			window_draw(app, winX, winY, winW, winH, 1, 5, 100);
			int msgY = KEY_DIR_ANA_ALL;
			int lineHeight = KEY_DIR_22;
			__setColor(app, 16777215);
			setShadowColor(app, 0);
			if (japan)
			{
				int msgCount = analytics_qes_msg_str.Length;
				for (int i = 0; i < msgCount; i++)
				{
					drawString_sub(app, analytics_qes_msg_str[i], 320, msgY + i * lineHeight, 9);
				}
			}
			else
			{
				int msgCount = e_analytics_qes_msg_str.Length;
				for (int i = 0; i < msgCount; i++)
				{
					drawString_sub(app, e_analytics_qes_msg_str[i], 320, msgY + i * lineHeight, 9);
				}
			}
			// The privacy link sits five rows below the message top. Its tap area is 10 px wider
			// on each side and starts 4 px higher than the text. Example: urlWidth 300 gives areaW
			// 320 and areaX (640 − 320) / 2 = 160.
			int urlY = msgY + 5 * lineHeight;
			int padX = 10;
			int padY = 4;
			int urlWidth;
			if (japan)
			{
				urlWidth = get_str_width(analytics_privacy_url);
			}
			else
			{
				urlWidth = get_str_width(e_analytics_privacy_url);
			}
			int areaW = urlWidth + padX * 2;
			int areaH = lineHeight;
			int areaX = (640 - areaW) / 2;
			int areaY = urlY - padY;
			sys_key_req(KEY_DIR_10, areaX, areaY, areaW, areaH, 1, 2);
			__setColor(app, 65535);
			if (japan)
			{
				drawString_sub(app, analytics_privacy_url, 320, urlY, 9);
			}
			else
			{
				drawString_sub(app, e_analytics_privacy_url, 320, urlY, 9);
			}
			// The rectangle values are reused to draw a 2 px underline the width of the text, 4 px
			// below its height.
			areaW = urlWidth;
			areaH = 2;
			areaX = (640 - areaW) / 2;
			areaY = urlY + str_getHeight() + padY;
			_fillRect(areaX, areaY, areaW, areaH);
			for (int i = 0; i < app.selMax; i++)
			{
				int winType = KEY_DIR_2;
				int curType = 2;
				__setColor(app, 16777215);
				if (i == app.selAsk && (app.genFlg == 0 || app.genFlg >= 3))
				{
					winType = 16400;
					if (app.genFlg >= 3)
					{
						winType |= 1048576;
					}
					__setColor(app, 16776960);
					curType = 3;
				}
				if (app.genCnt == 0)
				{
					tapKey = 14 + i;
				}
				int btnW = 684;
				int btnH = 60;
				int btnX = (640 - btnW) / 2;
				int btnY = 460 + i * (btnH + KEY_DIR_6);
				draw_win_cur_area(app, btnX, btnY, btnW, btnH, winType, curType, 100, tapKey);
				if (japan)
				{
					drawString_sub(app, analytics_qes_str[i], btnX + btnW / 2, btnY + btnH / 2 - 10, 9);
				}
				else
				{
					drawString_sub(app, e_analytics_qes_str[i], btnX + btnW / 2, btnY + btnH / 2 - 10, 9);
				}
			}
			if (app.genCnt == 0)
			{
				if ((app.joyCnt & 1225L) == 0L && (app.joyTrg & 49152L) != 0L)
				{
					int oldSel = app.selAsk;
					app.selAsk = get_sc_key_idx(app.joyTrg & 49152L);
					if (oldSel == app.selAsk)
					{
						decided = 1;
					}
					else
					{
						snd_req_sub(app, KEY_DIR_8, 1);
						sel_ctrl_init(app, 0, app.selAsk, app.selMax);
						if (app.genFlg == 2)
						{
							decided = 1;
						}
					}
				}
				if ((app.joyTrg & _KEY_DIR_SELECT) != 0L && app.genFlg == 0)
				{
					decided = 1;
				}
				if (decided != 0)
				{
					snd_req_sub(app, KEY_DIR_9, 1);
					// Here the first button stores 0 and the second stores 1 in
					// sys_save[KEY_DIR_SHARP], and sys_save[KEY_DIR_MOVE] records that the
					// question was answered. analytics_setting is called after the save so the
					// stored choice takes effect.
					if (app.selAsk == 0)
					{
						app.sys_save[KEY_DIR_SHARP] = 0;
					}
					else
					{
						app.sys_save[KEY_DIR_SHARP] = 1;
					}
					app.sys_save[KEY_DIR_MOVE] = 1;
					data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
					app.genCnt = 5;
					analytics_setting(app);
					app.genFlg = 3;
				}
				else if ((app.joyTrg & 16777216L) != 0L)
				{
					if (japan)
					{
						Application.OpenURL(analytics_privacy_url);
					}
					else
					{
						Application.OpenURL(e_analytics_privacy_url);
					}
				}
				else if (app.genFlg == 2)
				{
					if ((app.joyTrg & 1L) != 0L)
					{
						app.selAsk = 0;
						app.genFlg = 0;
					}
					else if ((app.joyTrg & 8L) != 0L)
					{
						app.selAsk = 1;
						app.genFlg = 0;
					}
					if (app.genFlg == 0)
					{
						snd_req_sub(app, KEY_DIR_8, 1);
						sel_ctrl_init(app, 0, app.selAsk, 2);
					}
				}
				else if (app.genFlg == 0)
				{
					app.selAsk = sel_ctrl(app);
				}
			}
			else if (app.genFlg == 1)
			{
				// The fade-in alpha is 255 × genCnt / 5. From genCnt 5 it gives 255, 204, 153,
				// 102, 51, and at 0 the screen waits for input (genFlg 2).
				fillRectRGB(0, 0, 640, 960, 0 | ((255 * app.genCnt / 5 & 255) << 24), 0, 1);
				app.genCnt--;
				if (app.genCnt == 0)
				{
					app.genFlg = 2;
				}
			}
			else if (app.genFlg >= 3)
			{
				app.genFlg++;
				if (app.genFlg >= KEY_DIR_2)
				{
					app.genFlg = 0;
				}
			}
			else
			{
				// The fade-out mirrors the fade-in: alpha 0 up to 204 over five frames. Then the
				// screen returns to phase 9, the logo and version check.
				fillRectRGB(0, 0, 640, 960, 0 | ((255 * (5 - app.genCnt) / 5 & 255) << 24), 0, 1);
				app.genCnt--;
				if (app.genCnt == 0)
				{
					app.gamPha = 9;
				}
			}
			break;
		}
		// Ticket screen, drawn over the title. GatyaTicketPhase owns its input and whatever phase
		// follows it.
		case 116:
			draw_title(app);
			GatyaTicketPhase(app);
			break;
		// Entry to the EULA question. It uses the same genFlg scheme and a five-frame fade-in.
		case 112:
			_setSoftLabel(app, 0, string.Empty);
			app.sftKeyChg = -1;
			app.sftKeyNum = 0;
			app.gamPha = 113;
			app.genFlg = 1;
			app.genCnt = 5;
			app.selAsk = 0;
			sel_ctrl_init(app, 0, app.selAsk, 2);
			goto case 113;
		case 113:
		{
			int decided = 0;
			long tapKey = 0L;
			setFont(0, KEY_DIR_6);
			int winX = -screen_ofx;
			int winY = -screen_ofy;
			int winW = screen_width;
			int winH = screen_height;
			int edgeCol = 2192473;
			int baseCol = 1708084;
			fillRectGradationRGB(winX, winY, winW, winH, baseCol, baseCol, 100, 100, 0);
			fillRectGradationRGB(winX, winY, winW, winH / 2 / 4, edgeCol, baseCol, 100, 100, 0);
			fillRectGradationRGB(winX, winY + winH - winH / 2 / 4, winW, winH / 2 / 4, baseCol, edgeCol, 100, 100, 0);
			window_draw3(app, winX, winY, winW, winH, 4);
			int msgY = 100;
			int lineHeight = KEY_DIR_18;
			__setColor(app, 16777215);
			int msgCount = japan ? eula_qes_msg_str.Length : e_eula_qes_msg_str.Length;
			for (int i = 0; i < msgCount; i++)
			{
				setFont(0, KEY_DIR_6);
				if (japan)
				{
					drawStringCenter(eula_qes_msg_str[i], 320, msgY + i * lineHeight + 60);
				}
				else
				{
					drawStringCenter(e_eula_qes_msg_str[i], 320, msgY + i * lineHeight + 60);
				}
			}
			int btnW;
			int btnH;
			int btnX;
			int btnY;
			for (int i = 0; i < app.selMax; i++)
			{
				setFont(0, KEY_DIR_6);
				int winType = KEY_DIR_2;
				int curType = 2;
				__setColor(app, 16777215);
				if (i == app.selAsk && (app.genFlg == 0 || app.genFlg >= 3))
				{
					winType = 16400;
					if (app.genFlg >= 3)
					{
						winType |= 1048576;
					}
					__setColor(app, 16776960);
					setHutiColor(app, 0);
					curType = 3;
				}
				if (app.genCnt == 0)
				{
					tapKey = 14 + i;
				}
				btnW = 400;
				btnH = 60;
				btnX = (640 - btnW) / 2;
				btnY = 580 + i * (btnH + KEY_DIR_6);
				draw_win_cur_area(app, btnX, btnY + 60, btnW, btnH, winType, curType, 100, tapKey);
				if (japan)
				{
					drawString_sub(app, eula_qes_str[i], btnX + btnW / 2, btnY + btnH / 2 - 10 + 60, 9);
				}
				else
				{
					drawString_sub(app, e_eula_qes_str[i], btnX + btnW / 2, btnY + btnH / 2 - 10 + 60, 9);
				}
			}
			// Reset so the separate document button does not take the last option button's tap
			// key. It gets _KEY_DIR_DOWN_R only when genCnt is 0.
			tapKey = 0L;
			if (app.genCnt == 0)
			{
				tapKey = _KEY_DIR_DOWN_R;
			}
			int textGap = 4;
			btnW = 400;
			btnH = 80;
			btnX = (640 - btnW) / 2;
			btnY = 470;
			__setColor(app, 16777215);
			draw_win_cur_area(app, btnX, btnY + 60, btnW, btnH, KEY_DIR_2, 2, 100, tapKey);
			string eulaVer = GSYS.eulaVer();
			setFont(0, KEY_DIR_6);
			if (japan)
			{
				// The two lines are centred around the middle of the button: the first one
				// font_size + textGap above it, and the second textGap below it, with eulaVer
				// filled in.
				drawString_sub(app, eula_pp_str[0], btnX + btnW / 2, btnY + btnH / 2 - (font_size + textGap) + 60, 1);
				drawString_sub(app, string.Format(eula_pp_str[1], eulaVer), btnX + btnW / 2, btnY + btnH / 2 + textGap + 60, 1);
			}
			else
			{
				drawString_sub(app, e_eula_pp_str[0], btnX + btnW / 2, btnY + btnH / 2 - (font_size + textGap) + 60, 1);
				drawString_sub(app, string.Format(e_eula_pp_str[1], eulaVer), btnX + btnW / 2, btnY + btnH / 2 + textGap + 60, 1);
			}
			if (app.genCnt == 0)
			{
				if ((app.joyCnt & 1225L) == 0L && (app.joyTrg & 49152L) != 0L)
				{
					int oldSel = app.selAsk;
					app.selAsk = get_sc_key_idx(app.joyTrg & 49152L);
					if (oldSel == app.selAsk)
					{
						decided = 1;
					}
					else
					{
						// Unlike the other questions, the move sound here plays only when the tap
						// did not also decide in genFlg 2.
						sel_ctrl_init(app, 0, app.selAsk, app.selMax);
						if (app.genFlg == 2)
						{
							decided = 1;
						}
						else
						{
							snd_req_sub(app, KEY_DIR_8, 1);
						}
					}
				}
				if ((app.joyTrg & _KEY_DIR_SELECT) != 0L)
				{
					if (app.genFlg == 0)
					{
						decided = 1;
					}
				}
				else if ((app.joyTrg & _KEY_DIR_2) != 0L)
				{
					GSYS.eulaView();
				}
				if (decided != 0)
				{
					snd_req_sub(app, KEY_DIR_9, 1);
					// The first button declines (199 = 0). The second calls GSYS.eulaCheckOK and
					// accepts (199 = 1). The answer is also copied into the analytics byte and
					// applied before saving.
					if (app.selAsk == 0)
					{
						app.sys_save[199] = 0;
					}
					else
					{
						GSYS.eulaCheckOK();
						app.sys_save[199] = 1;
					}
					app.sys_save[KEY_DIR_SHARP] = app.sys_save[199];
					analytics_setting(app);
					data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
					app.genCnt = 5;
					app.genFlg = 3;
				}
				else if (app.genFlg == 2)
				{
					if ((app.joyTrg & 1L) != 0L)
					{
						app.selAsk = 0;
						app.genFlg = 0;
					}
					else if ((app.joyTrg & 8L) != 0L)
					{
						app.selAsk = 1;
						app.genFlg = 0;
					}
					if (app.genFlg == 0)
					{
						snd_req_sub(app, KEY_DIR_8, 1);
						sel_ctrl_init(app, 0, app.selAsk, 2);
					}
				}
				else if (app.genFlg == 0)
				{
					app.selAsk = sel_ctrl(app);
				}
			}
			else if (app.genFlg == 1)
			{
				fillRectRGB(0, 0, 640, 960, 0 | ((255 * app.genCnt / 5 & 255) << 24), 0, 1);
				app.genCnt--;
				if (app.genCnt == 0)
				{
					app.genFlg = 2;
				}
			}
			else if (app.genFlg >= 3)
			{
				app.genFlg++;
				if (app.genFlg >= KEY_DIR_2)
				{
					app.genFlg = 0;
				}
			}
			else
			{
				fillRectRGB(0, 0, 640, 960, 0 | ((255 * (5 - app.genCnt) / 5 & 255) << 24), 0, 1);
				app.genCnt--;
				if (app.genCnt == 0)
				{
					// After the fade-out, acceptance leads to the ticket screen (116) and sends
					// analytics event 81 with ver_str, plus "a" when crack_flg is set. Declining
					// returns to the title menu (phase 6).
					if (app.sys_save[199] != 0)
					{
						CheckGatyaTicket(app);
						app.gamPha = 116;
						string crackMark = string.Empty;
						if (shared_data.crack_flg != 0)
						{
							crackMark += "a";
						}
						analytics_send_idx(app, 81, ver_str + crackMark, 1L);
					}
					else
					{
						app.gamPha = 6;
					}
				}
			}
			break;
		}
		case 9:
		{
			int drawFlg = 1;
			// First frame of phase 9: the logo timer starts and the download state is reset.
			// ver.txt is requested only when sys_save[157] is 0 and network_act_chk(0) succeeds.
			// Otherwise, and when the network check fails, the version data is cleared.
			if (app.fade_read_flg == false)
			{
				app.fade_read_flg = true;
				app.logoTime = Time.realtimeSinceStartup;
				char_font_set(app, 128);
				file_down_init(app);
				if (app.sys_save[157] == 0)
				{
					if (network_act_chk(0))
					{
						file_down_set(app, "ver.txt");
						version_data_clear();
					}
				}
				else
				{
					version_data_clear();
				}
			}
			else
			{
				// While the download state is 1, the logo timer keeps restarting, so the fade
				// cannot begin. State 2 with text present is passed to ver_text_chk. Any other
				// nonzero state just resets the download.
				int downState = file_down_get_state(app);
				if (downState == 1)
				{
					app.logoTime = Time.realtimeSinceStartup;
					init_start_draw();
					break;
				}
				if (downState != 0)
				{
					if (downState == 2)
					{
						if (app.download_text != null)
						{
							ver_text_chk(app.download_text);
						}
					}
					file_down_init(app);
				}
			}
			// Once a full second has passed since logoTime, fade_cnt rises by one per frame.
			// Starting from -1, it reaches 5 on the sixth frame, which switches to phase 2 without
			// drawing.
			if (Time.realtimeSinceStartup - app.logoTime >= 1f)
			{
				app.fade_cnt++;
			}
			if (app.fade_cnt >= 5)
			{
				app.gamPha = 2;
				drawFlg = 0;
			}
			if (drawFlg != 0)
			{
				init_start_draw();
				if (app.fade_cnt > 0)
				{
					// Darkening overlay with alpha 255 × fade_cnt / 5: 51, 102, 153, 204 for
					// fade_cnt 1 to 4.
					fillRectRGB(0, 0, 640, 960, 0 | ((255 * app.fade_cnt / 5 & 255) << 24), 0, 1);
				}
			}
			break;
		}
		case 2:
			game_q_save_data = -1L;
			_setSoftLabel(app, 0, string.Empty);
			app.sftKeyChg = -1;
			app.sftKeyNum = 0;
			app.logo_idx = 0;
			app.fade_cnt = 0;
			try
			{
				// When Binding.ver_str_get throws, a fixed fallback text is used so the title
				// always has a version string.
				ver_str = "Ver:" + Binding.ver_str_get();
			}
			catch (Exception)
			{
				ver_str = "Ver: 1.0.0x";
			}
			init_start_end();
			goto case 3;
		case 3:
		{
			// logoImages holds one entry, so logo_idx has to be 0 whenever this case runs.
			int[] logoImages = new int[]
			{
				1
			};
			image_ptn_set_name_png(app, "set", 1, null, -1, logoImages[app.logo_idx], KEY_ALL_WORK_IDX);
			app.logo_cnt = logo_cnt_tim[app.logo_idx];
			// fade_cnt 5 starts the logo fully dark. Phase 4 then fades it in and out, timed by
			// logo_cnt from logo_cnt_tim.
			app.fade_cnt = 5;
			app.gamPha = 4;
			break;
		}
		case 4:
			__setColor(app, 16777215);
			_fillRect(0, 0, 640, 960);
			clip_enable_flg = false;
			// The logo image is scaled by 640/width and 960/height to fill the screen. Clipping is
			// turned off only for this draw.
			SprReqSubF(shared_data.all_img[1], 0, 0, -1, -1, -1, -1, 0, 0, 640f / Iget_image_width(1), 960f / Iget_image_height(1), 0, -1, 0, 100, 100);
			clip_enable_flg = true;
			fillRectRGB(0, 0, 640, 960, 0 | ((255 * app.fade_cnt / 5 & 255) << 24), 0, 1);
			i3d_flush(app);
			// When logo_cnt reaches 0, logo_pha_chg chooses the next phase. Before entering phase
			// 5, the sys_save[KEY_DIR_23] counter is stepped and saved, but only while it is 2 or
			// less.
			if (app.logo_cnt == 0)
			{
				app.gamPha = logo_pha_chg[app.logo_idx];
				app.logo_idx++;
				if (app.gamPha == 5)
				{
					// The counter cycles: 0 becomes 2, 2 becomes 1, and 1 becomes 0. Values above
					// 2 are left unchanged and not saved.
					if (app.sys_save[KEY_DIR_23] <= 2)
					{
						if (app.sys_save[KEY_DIR_23] == 0)
						{
							app.sys_save[KEY_DIR_23] = 2;
						}
						else
						{
							app.sys_save[KEY_DIR_23]--;
						}
						data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
					}
					__setColor(app, 0);
					_fillRect(0, 0, 640, 960);
					app.gamPha = 5;
					app.genCnt = 0;
				}
			}
			else
			{
				// On the logo's first frame (logo_cnt still at its full value), battle materials
				// are loaded. Then sys_save[KEY_DIR_29] character models are read, with their
				// textures in slots 100 + i.
				if (app.logo_cnt == logo_cnt_tim[app.logo_idx])
				{
					btl_chr_material_load();
					app.def_chr_obj_num = app.sys_save[KEY_DIR_29];
					for (int i = 0; i < app.sys_save[KEY_DIR_29]; i++)
					{
						GSYS.fbx_data_read(i, "cha/cha");
						makeTexture_png_sub(i, 100 + i, "cha/cha00_a", 0, 1, 0);
					}
				}
				sys_key_req(14, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
				// A tap after the fade-in finishes sets logo_cnt to 5, jumping straight to the
				// fade-out. While logo_cnt is 5 or more, fade_cnt falls toward 0 (fade in). Below
				// 5 it rises again, so the last five frames darken back to 5.
				if (app.fade_cnt == 0 && (app.joyTrg & 17408L) != 0L)
				{
					app.logo_cnt = 5;
				}
				app.logo_cnt--;
				if (app.logo_cnt < 5)
				{
					app.fade_cnt++;
				}
				else if (app.fade_cnt != 0)
				{
					app.fade_cnt--;
				}
			}
			break;
		// Entry to the social-page prompt. The news window is released before the prompt covers
		// the title.
		case 100:
			news_window_release();
			app.gamPha = 101;
			goto case 101;
		case 101:
		{
			clip_enable_flg = false;
			// The background is image 2, stretched to 1136 × 768 and placed at (-248, 96) with
			// clipping off, so it extends past the 640-wide view.
			SprReqSubF(shared_data.all_img[2], -248, 96, -1, -1, -1, -1, 0, 0, 1136f / Iget_image_width(2), 768f / Iget_image_height(2), 0, -1, 0, 100, 100);
			clip_enable_flg = true;
			int winW = 700;
			int winH = 250;
			int winX = (640 - winW) / 2;
			int winY = 960 - winH - KEY_DIR_2;
			fillRectRGB(winX, winY, winW, winH, -2147192900, 0, 1);
			__setColor(app, 2434341);
			_drawRect(winX, winY, winW, winH);
			__setColor(app, 13618653);
			_drawRect(winX + 1, winY + 1, winW - 2, winH - 2);
			__setColor(app, 7828625);
			_drawRect(winX + 2, winY + 2, winW - 4, winH - 4);
			int textY = winY + KEY_DIR_2;
			int lineHeight = KEY_DIR_16;
			__setColor(app, 16777215);
			setHutiColor(app, 0);
			if (japan)
			{
				drawString_sub(app, "KEMCOのFacebookページを「いいね！」して", 320, textY, 5);
				drawString_sub(app, "最新情報やセール情報をゲット！", 320, textY + lineHeight, 5);
			}
			else
			{
				drawString_sub(app, "Click ”Like” on PRIRITEC's Facebook page to", 320, textY, 5);
				drawString_sub(app, "get the latest updates and sales information!", 320, textY + lineHeight, 5);
			}
			int btnW = 660;
			int btnH = 80;
			int btnX = (640 - btnW) / 2;
			int btnY = winY + 76;
			int btnStep = 90;
			// Two buttons 90 px apart with tap keys 14 and 15. A selected button gets the
			// highlighted window type and bit 4 in its string attributes.
			for (int i = 0; i < 2; i++)
			{
				int winType = 1;
				if (app.selNum == i)
				{
					winType = 16400;
				}
				draw_win_cur_area(app, btnX, btnY + i * btnStep, btnW, btnH, winType, (long)(14 + i));
				__setColor(app, 16777215);
				int strAttr = 1;
				if (app.selNum == i)
				{
					__setColor(app, 16776960);
					setHutiColor(app, 0);
					strAttr |= 4;
				}
				if (i == 0)
				{
					if (japan)
					{
						drawString_sub(app, "KEMCOのFacebookページへ", 320, btnY + i * btnStep + (btnH - 24) / 2, strAttr);
					}
					else
					{
						drawString_sub(app, "Go to PRIRITEC's Facebook page", 320, btnY + i * btnStep + (btnH - 24) / 2, strAttr);
					}
				}
				else if (japan)
				{
					drawString_sub(app, "戻る", 320, btnY + i * btnStep + (btnH - 24) / 2, strAttr);
				}
				else
				{
					drawString_sub(app, "Return", 320, btnY + i * btnStep + (btnH - 24) / 2, strAttr);
				}
			}
			shared_data.key_spr_not_draw = 1;
			cock_waku_draw(app, 0);
			int decided = 0;
			// tap_key_get(14, 2) covers both buttons. Tapping the highlighted button decides, and
			// tapping the other one only moves the cursor. selNum 2 means "open the page" and 3
			// means "return".
			if ((app.joyTrg & tap_key_get(14, 2)) != 0L)
			{
				int tap_key_idx = get_tap_key_idx(app.joyTrg, 14, 2);
				if (tap_key_idx == app.selNum)
				{
					decided = 1;
					if (app.selNum == 0)
					{
						app.selNum = 2;
					}
					else
					{
						app.selNum = 3;
					}
				}
				else
				{
					app.selNum = tap_key_idx;
					snd_req_sub(app, KEY_DIR_8, 1);
				}
			}
			else if ((app.joyTrg & _KEY_DIR_SOFT1) != 0L)
			{
				decided = 1;
				app.selNum = 3;
			}
			else if ((app.joyTrg & _KEY_DIR_SELECT) != 0L)
			{
				decided = 1;
				if (app.selNum == 0)
				{
					app.selNum = 2;
				}
				else
				{
					app.selNum = 3;
				}
			}
			else
			{
				sel_ctrl(app);
			}
			if (decided != 0)
			{
				snd_req_sub(app, KEY_DIR_9, 1);
				if (app.selNum == 2)
				{
					// Opening the page goes through phase 102, which sets the next phase to 5
					// before calling out, so the title is rebuilt on return.
					app.gamPha = 102;
				}
				else
				{
					app.gamPha = 5;
				}
			}
			break;
		}
		case 102:
			app.gamPha = 5;
			__setColor(app, 0);
			_fillRect(0, 0, 640, 960);
			if (japan)
			{
				// jump_web_page2 gets an app address and a web address for the current language.
				string appUrl = "fb://profile/100000000000001";
				string webUrl = "http://www.facebook.com/priritec.japan";
				jump_web_page2(appUrl, webUrl);
			}
			else
			{
				string appUrl = "fb://profile/100000000000002";
				string webUrl = "http://www.facebook.com/priritec.global";
				jump_web_page2(appUrl, webUrl);
			}
			break;
		case 106:
			news_window_release();
			app.gamPha = 107;
			goto case 107;
		// otoiawase_wait 8 keeps the help button hidden and clears joyTrg for eight title frames
		// after returning, so the tap that opened help is not read again.
		case 107:
			app.gamPha = 7;
			otoiawase_wait = 8;
			otoiawase_req();
			goto case 7;
		// Black interval: genCnt counts down from KEY_DIR_2, and the frame that finds it at 0
		// moves to phase 5. This gives KEY_DIR_2 + 1 black frames.
		case 122:
			app.genCnt = KEY_DIR_2;
			app.gamPha = 123;
			goto case 123;
		case 123:
			__setColor(app, 0);
			_fillRect(0, 0, 640, 960);
			if (app.genCnt == 0)
			{
				app.gamPha = 5;
			}
			else
			{
				app.genCnt--;
			}
			break;
		// Title setup. It reloads title resources, frees field and battle data, resets many
		// per-game flags and clamps option settings, then falls into phase 6.
		case 5:
		{
			GSYS.set_fps(-1, 0);
			// Coming back from a session that flagged map_op_del_flg, the banner is requested for
			// ad type 1 and the shared title images are reloaded.
			if (app.map_op_del_flg)
			{
				if (btl_ad_show_type == 1)
				{
					ad_banner_request(app, 1, 0, 0);
				}
				if (app.btl_shouhi_agp_num != 0)
				{
					// Points spent in battle are added to kakin_hensu entry 0 and saved right
					// away. data_idx_load_short below reloads the whole array from storage, so an
					// unsaved change would be lost.
					sint_add(app, app.kakin_hensu, 0, app.btl_shouhi_agp_num);
					data_idx_save_short(app, app.kakin_hensu, 6, 0, app.kakin_hensu.Length);
					kakin_point_update(app);
					app.btl_shouhi_agp_num = 0;
				}
				image_ptn_set_name_png(app, "set1", KEY_DIR_25, null, -1, KEY_DIR_11, KEY_ALL_WORK_IDX);
				image_ptn_set_name_png(app, "set", KEY_DIR_30, sys01_ptn, 399, 5, KEY_ALL_WORK_IDX);
				menu_bup_img_reset(app);
				app_image_load();
				app.map_op_del_flg = false;
			}
			game_q_save_data = -1L;
			data_idx_load_short(app, app.kakin_hensu, 6, app.kakin_hensu.Length * 2);
			SetTicket(app);
			shared_data.sys_window_flg = 4;
			app.joy_wait = 6L;
			app.joyTrg = 0L;
			app.selOpt = 0;
			app.selOptSta = 0;
			snd_stop(app, 0);
			snd_stop(app, 1);
			delete_eve_field_map_tbl(app);
			ctl_img_free(app);
			btl_chr_img_init(app);
			map_chr_img_free(app);
			btl_voi_all_release();
			GSYS.game_btl_flg = false;
			app.fldNum = -1;
			app.plaNum = -1;
			app.suspendTime = (app.startGameTime = 0L);
			app.cur_col = 0;
			app.clr_save_flg = 0;
			if (icade_btn_data_init_chk())
			{
				icade_btn_data_init();
			}
			icade_joy_data_work_set();
			// With less than 307200 bytes free, err_code 2 is set and the frame ends before any
			// title image is loaded.
			if (check_free_size(app, 307200) == 0)
			{
				shared_data.err_code = 2;
				return;
			}
			app.keep_data_chk_start = 0;
			image_ptn_set_name_png(app, "set", 1, title_new_ptn, 611, 0, KEY_ALL_WORK_IDX);
			image_ptn_set_name_png(app, "set", 2, null, -1, 3, KEY_ALL_WORK_IDX);
			image_ptn_set_name_png(app, "set", 9, kumo03_ptn, 616, 7, KEY_ALL_WORK_IDX);
			image_ptn_set_name_png(app, "set", 3, null, -1, 10, KEY_ALL_WORK_IDX);
			image_ptn_set_name_png(app, "set", 10, null, -1, 8, KEY_ALL_WORK_IDX);
			app.title_bg_cnt = 0;
			app.title_bg_cnt2 = 0;
			app.title_bg_add = 32767;
			app.title_bg_add_hugo = 1;
			draw_title_init(app);
			app.logo_cnt = 0;
			app.fade_cnt = 5;
			for (int i = 1; i < 8; i++)
			{
				layer_zoom[i] = 1f;
			}
			app.bk_layer_zoom = 0f;
			app.game_load_flg = 0;
			app.kakin_shop_flg = 0;
			app.review_flg = 0;
			app.kakin_jump_flg = 0;
			menu_ret_cancel_flg = 0;
			chr_draw_scale_half_flg = 0;
			back_enable_flg = 1;
			cock_half_wait_init(app);
			// Collects managed memory after the frees above. Waiting for finalizers lets their
			// releases finish before the title images are used.
			GC.Collect();
			GC.WaitForPendingFinalizers();
			app.now_loading_type = 0;
			app.menu_pos_add_x = 0;
			app.menu_pos_spd_x = 0;
			app.soft_key_ret_hide = 0;
			app.zukan_jump_flg = 0;
			app.kakin_gatya_flg = 0;
			menu_work_init();
			btl_ad_banner_show_flg = 0;
			map_ad_banner_show_flg = 0;
			btl_ad_show_type = 0;
			game_load_admob_cancel_flg = 0;
			app.map_warp_fade_in_req = 0;
			app.tougijyou_next_flg = 0;
			app.zenmetu_bonus_item_cnt = 0;
			app.auto_quest_eve_flg = 0;
			app.auto_quest_lock_flg = 0;
			app.trap_btl_set_flg = false;
			app.mini_map_draw_wait = 0;
			app.auto_eve_chk_set_flg = 0;
			app.continue_pos_chk_flg = 0;
			app.menu_ret_posy_ofs = 0;
			gameSystem.FootPrint.Clear();
			gcm_start();
			// Option values are clamped against the table for the current mode. opt_dat_idx_clr is
			// used once sys_save[KEY_DIR_5] is set (phase 44 sets it).
			sbyte[] optIdxTbl = gameSystem.opt_dat_idx_nor;
			if (app.sys_save[KEY_DIR_5] != 0)
			{
				optIdxTbl = gameSystem.opt_dat_idx_clr;
			}
			int corrected = 0;
			for (int i = 0; i < optIdxTbl.Length; i++)
			{
				// A sys_sav_tbl entry of -1 means the option has no stored byte. A stored value at
				// or above its count is clamped to count − 1 (for example, count 3 with stored 5
				// becomes 2), and the block is saved only if something changed.
				if (gameSystem.sys_sav_tbl[(int)optIdxTbl[i]] != -1 && (int)app.sys_save[(int)gameSystem.sys_sav_tbl[(int)optIdxTbl[i]]] >= (int)this.opt_idx_cnt[(int)optIdxTbl[i]])
				{
					app.sys_save[(int)gameSystem.sys_sav_tbl[(int)optIdxTbl[i]]] = (sbyte)(this.opt_idx_cnt[(int)optIdxTbl[i]] - 1);
					corrected = 1;
				}
			}
			if (corrected != 0)
			{
				data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
			}
			goto case 6;
		}
		// Title menu setup. It finds whether any of the five save slots or a quick save exists,
		// which decides the starting cursor, which items are enabled and the item drum contents.
		case 6:
		{
			GSYS.set_fps(-1, 0);
			game_q_save_flg = 1L;
			game_q_save_data = -1L;
			int rollSel = 0;
			int selStart = 0;
			app.ttlDsp = 0;
			app.worpWalk = 0;
			app.mini_map_wait = 0;
			app.mini_map_pos = 255;
			int hasSave = 0;
			save_item_make(app);
			// A slot counts as used when the first byte of its sav_tmp_dat entry is nonzero. With
			// any used slot, Load is enabled (ttlDsp 1) and the cursor starts on item 2.
			for (int i = 0; i < 5; i++)
			{
				if (app.sav_tmp_dat[i][0] != 0)
				{
					hasSave = 1;
					break;
				}
			}
			if (hasSave != 0)
			{
				app.ttlDsp = 1;
				selStart = 2;
				rollSel = 2;
			}
			sel_ctrl_init(app, 0, selStart, 5);
			if (quick_save_chk(app) != 0)
			{
				app.selNum = 1;
				rollSel = 1;
			}
			if (app.sys_save[101] != 0)
			{
				icade_active = true;
			}
			else
			{
				icade_active = false;
			}
			icade_key_csr_init();
			// Chained assignment that zeroes endFlg, genFlg and genCnt.
			app.endFlg = (app.genFlg = (app.genCnt = 0));
			app.sftKeyChg = (app.sftKeyChg2 = 0);
			app.taiken_save_flg = 0;
			app.efe_wait_pha = 0;
			app.efe_wait_worp_x = -1;
			app.debComIdx = 0;
			app.bk_bgm = 0;
			app.bk_gamPha = 6;
			app.gamPha = 7;
			app.keep_data_chk_start = 0;
			shared_data.sys_window_flg = KEY_DIR_2;
			shared_data.key_spr_not_draw = 1;
			app.menu_act_time = 0;
			gctrl_game_init(app);
			app.review_flg = 0;
			movie_loop_cnt = Time.realtimeSinceStartup;
			app.mnuFlg = 0;
			app.efe_end_next_pha = 0;
			// With a quick save the drum lists items 0–5. Without one it lists 0, 2, 3, 4, 5,
			// skipping item 1. When crack_flg is set, the last item is dropped in both cases.
			if (quick_save_chk(app) != 0)
			{
				for (int i = 0; i < 6; i++)
				{
					app.have_item_list[i] = (short)i;
				}
				app.have_item_list_max = 6;
				if (shared_data.crack_flg != 0)
				{
					app.have_item_list_max -= 1;
				}
			}
			else
			{
				app.have_item_list[0] = 0;
				app.have_item_list[1] = 2;
				app.have_item_list[2] = 3;
				app.have_item_list[3] = 4;
				app.have_item_list[4] = 5;
				app.have_item_list_max = 5;
				if (rollSel != 0)
				{
					rollSel = 1;
				}
				if (shared_data.crack_flg != 0)
				{
					app.have_item_list_max -= 1;
				}
			}
			app.itemIdxSta = 0;
			app.itemIdx = 0;
			// rollSel − 2 is the drum's start offset. With no saves it is 0 − 2 = −2. With a slot
			// save or a quick save it is 1, giving −1.
			dram_roll_init(0, 1, 300, 262, app.have_item_list, null, null, 300, 60, ref app.have_item_list_max, 5, rollSel - 2, 2);
			daily_bonus_flg = 0;
			bgm_set_wait(app, 5);
			goto case 7;
		}
		case 7:
		{
			// -1 means the quick-save state is unknown. It is worked out once to 0 or 1 on the
			// first frame here (phases 2, 5 and 6 reset it), not on every frame.
			if (game_q_save_data == -1L)
			{
				game_q_save_data = 0L;
				if (quick_save_chk(app) != 0)
				{
					game_q_save_data = 1L;
				}
			}
			shared_data.enable_vol = 1;
			app.ttl_btl_flg = false;
			app.title_jump = (app.btl_jump = 0);
			app.kakin_jump_flg = 0;
			app.sync_time = 90;
			bgm_req(app, 0, 0, 0);
			app.selNum = icade_key_csr_get(app.selNum);
			__setColor(app, 786487);
			draw_title(app);
			i3d_flush(app);
			__setColor(app, 16776960);
			setHutiColor(app, 0);
			int logoWait = 0;
			// logo_cnt −1 means the menu is shown. Before that the whole screen is one select
			// area, and logoWait keeps that frame's press from also choosing an item.
			if (app.logo_cnt == -1)
			{
				// When a ticket is pending and the agreement is not yet accepted, the title hands
				// over to the ticket screen with selNumMemEula set to 6.
				if (CheckGatyaTicket(app) && !GSYS.eulaCheck())
				{
					selNumMemEula = 6;
					app.gamPha = 116;
					break;
				}
				int iconOfs = 0;
				if (shared_data.crack_flg == 0)
				{
					draw_ptn_key_icon(app, 474, 110, 721 + iconOfs, KEY_DIR_1, 4, app.selNum);
					draw_ptn_key_icon(app, 473, 270, 721 + iconOfs, KEY_DIR_3, 3, app.selNum);
					draw_ptn_key_icon(app, 460, 430, 721 + iconOfs, KEY_DIR_5, 5, app.selNum);
				}
				else
				{
					draw_ptn_key_icon(app, 474, 150, 721 + iconOfs, KEY_DIR_1, 4, app.selNum);
					draw_ptn_key_icon(app, 473, 430, 721 + iconOfs, KEY_DIR_3, 3, app.selNum);
				}
				if (japan)
				{
					// The last argument greys out Continue when no quick save exists and Load when
					// no slot is used. Item indexes are 0 for New Game, 1 for Continue and 2 for
					// Load.
					draw_ptn_key2(app, "コンティニュー", KEY_DIR_24, 460 + iconOfs, KEY_DIR_12, 1, app.selNum, (game_q_save_data != 0L) ? 0 : 1, true);
					draw_ptn_key(app, "ニューゲーム", KEY_DIR_24, 545 + iconOfs, 14, 0, app.selNum, true);
					draw_ptn_key2(app, "ロードゲーム", KEY_DIR_24, 630 + iconOfs, KEY_DIR_2, 2, app.selNum, (app.ttlDsp != 0) ? 0 : 1, true);
				}
				else
				{
					draw_ptn_key2(app, "Continue", KEY_DIR_24, 460 + iconOfs, KEY_DIR_12, 1, app.selNum, (game_q_save_data != 0L) ? 0 : 1, true);
					draw_ptn_key(app, "New Game", KEY_DIR_24, 545 + iconOfs, 14, 0, app.selNum, true);
					draw_ptn_key2(app, "Load Game", KEY_DIR_24, 630 + iconOfs, KEY_DIR_2, 2, app.selNum, (app.ttlDsp != 0) ? 0 : 1, true);
				}
				if (app.fade_cnt == 0)
				{
					news_window_ctrl();
				}
				int btnX;
				int btnY;
				int btnW;
				int btnH;
				if (otoiawase_wait == 0)
				{
					btnW = 220;
					btnH = KEY_DIR_26;
					btnX = screen_ofx + (640 - (btnW + 4 + KEY_DIR_1));
					btnY = 2 - screen_ofy;
					__setColor(app, 16777215);
					setShadowColor(app, 0);
					// The yellow highlight on the help button (item 6), like the icon alpha on
					// item 7 below, shows only when sys_save[KEY_DIR_17] is set.
					if (app.selNum == 6 && app.sys_save[KEY_DIR_17] != 0)
					{
						__setColor(app, 16776960);
					}
					sys_key_req_num_tag(6, 1);
					btnX += 2;
					btnW = 232;
					draw_win_cur_area(app, btnX, btnY, btnW, KEY_DIR_30, 8, 0, 100, KEY_LADDER);
					setFont(0, 24);
					if (japan)
					{
						drawString_sub(app, "攻略/お問い合わせ", btnX + btnW / 2, btnY + (btnH - font_size) / 2, 9);
					}
					else
					{
						drawString_sub(app, "Help/Contact", btnX + btnW / 2, btnY + (btnH - font_size) / 2, 9);
					}
				}
				else
				{
					otoiawase_wait--;
					app.joyTrg = 0L;
				}
				btnX = KEY_DIR_5 - screen_ofx;
				btnY = 2 - screen_ofy;
				__setColor(app, 16777215);
				setShadowColor(app, 0);
				int iconAlpha = 100;
				if (app.selNum == 7 && app.sys_save[KEY_DIR_17] != 0)
				{
					iconAlpha = icade_col_par_get();
					__setColor(app, 16776960);
				}
				sys_key_req_num_tag(7, 1);
				SprReqSub(shared_data.all_img[10], btnX, btnY, -1, -1, -1, -1, 0, 0, 100, 100, 0, -1, 0, 100, iconAlpha);
				sys_key_req(KEY_DIR_11, btnX, btnY, 150, KEY_DIR_ANA_ALL, 1, 2);
				btnW = 200;
				btnH = KEY_DIR_30;
				btnX = 204 - screen_ofx;
				btnY = 2 - screen_ofy;
				__setColor(app, 16777215);
				setShadowColor(app, 0);
				draw_win_cur_area(app, btnX, btnY, btnW, btnH, 8, 0, 100, KEY_MODE_CHG);
				if (japan)
				{
					drawString_sub(app, "通知設定", btnX + btnW / 2, btnY + (btnH - font_size) / 2, 9);
				}
				else
				{
					drawString_sub(app, "Message Settings", btnX + btnW / 2, btnY + (btnH - font_size) / 2, 9);
				}
			}
			else
			{
				logoWait = 1;
				sys_key_req(10, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
				if ((app.joyTrg & _KEY_DIR_SELECT) != 0L)
				{
					app.logo_cnt = -1;
				}
			}
			// Any _KEY_DIR_15 trigger skips all title input handling for this frame.
			if ((app.joyTrg & _KEY_DIR_15) == 0L)
			{
				// Items are handled only when no menu animation is running and no daily bonus is
				// shown, and either endFlg is set or a mask 69189632 trigger arrived after the
				// fade and menu appeared. endFlg with no matching key decides the current item.
				if (app.menu_act_time == 0 && (app.endFlg != 0 || ((app.joyTrg & 69189632L) != 0L && app.fade_cnt == 0 && logoWait == 0)) && daily_bonus_flg == 0)
				{
					// keyResult 0 decides the current item, 1 means the cursor just moved, and 2
					// means the item is disabled, in which case nothing happens. Example: pressing
					// Load's key with no used slot gives 2.
					int keyResult = 0;
					if ((app.joyTrg & _KEY_DIR_0) != 0L)
					{
						if (app.selNum != 0)
						{
							app.selNum = 0;
							shared_data._selNum = 0;
							keyResult = 1;
						}
					}
					else if ((app.joyTrg & _KEY_DIR_1) != 0L)
					{
						if (app.selNum != 4)
						{
							app.selNum = 4;
							shared_data._selNum = 4;
							keyResult = 1;
						}
					}
					else if ((app.joyTrg & _KEY_DIR_2) != 0L)
					{
						if (app.selNum != 2)
						{
							app.selNum = 2;
							shared_data._selNum = 2;
							keyResult = 1;
						}
						if (app.ttlDsp == 0)
						{
							keyResult = 2;
						}
					}
					else if ((app.joyTrg & _KEY_DIR_3) != 0L)
					{
						if (app.selNum != 3)
						{
							app.selNum = 3;
							shared_data._selNum = 3;
							keyResult = 1;
						}
					}
					else if ((app.joyTrg & _KEY_DIR_5) != 0L)
					{
						if (app.selNum != 5)
						{
							app.selNum = 5;
							shared_data._selNum = 5;
							keyResult = 1;
						}
					}
					else if ((app.joyTrg & 67108864L) != 0L)
					{
						if (app.selNum != 1)
						{
							app.selNum = 1;
							shared_data._selNum = 1;
							keyResult = 1;
						}
						if (game_q_save_data == 0L)
						{
							keyResult = 2;
						}
					}
					// In touch mode a move also decides. Tapping New Game while Load is
					// highlighted gives 1, then 0, and starts New Game at once.
					if (touch_mode != 0 && keyResult == 1)
					{
						keyResult = 0;
					}
					if (keyResult == 0)
					{
						news_window_release();
						_setSoftLabel(app, 1, string.Empty);
						app.sftKeyChg2 = -1;
						app.sftKeyNum2 = 0;
						_setSoftLabel(app, 0, string.Empty);
						app.sftKeyChg = -1;
						app.sftKeyNum = 0;
						app.joy_wait = 2L;
						app.continue_flg = 0;
						app.con_mst_flg = 0;
						app.worpFlg = 0;
						app.efe_draw_flg = 0;
						// Items that need the agreement first go to phase 112 and remember the
						// item. The EULA screen resumes it later through selNumMemEula.
						if (isChangeEulaQuestion(app, app.selNum))
						{
							selNumMemEula = app.selNum;
							app.gamPha = 112;
							snd_req_sub(app, KEY_DIR_9, 1);
						}
						else
						{
							bool playSe = true;
							// Continue skips the decide sound when interstitial_req_chk reports an
							// interstitial.
							if (app.selNum == 1 && interstitial_req_chk(app))
							{
								playSe = false;
							}
							if (playSe)
							{
								snd_req_sub(app, KEY_DIR_9, 1);
							}
							changeNextPhasePhaTit(app, app.selNum, true);
						}
					}
					else if (keyResult == 1)
					{
						snd_req_sub(app, KEY_DIR_8, 1);
					}
				}
				else
				{
					if (app.fade_cnt == 0)
					{
						// After the fade, phase-7 shortcuts apply: bit 16777216 or select on item
						// 6 opens help (106), bit 33554432 or select on item 7 opens the social
						// prompt (100), and bit 134217728 goes to KEY_ALL_WORK_IDX.
						if (app.gamPha == 7)
						{
							if ((app.joyTrg & 16777216L) != 0L || (app.selNum == 6 && (app.joyTrg & _KEY_DIR_SELECT) != 0L && daily_bonus_flg == 0))
							{
								snd_req_sub(app, KEY_DIR_9, 1);
								app.gamPha = 106;
							}
							else if ((app.joyTrg & 33554432L) != 0L || (app.selNum == 7 && (app.joyTrg & _KEY_DIR_SELECT) != 0L && daily_bonus_flg == 0))
							{
								snd_req_sub(app, KEY_DIR_9, 1);
								app.gamPha = 100;
							}
							else if ((app.joyTrg & 134217728L) != 0L)
							{
								snd_req_sub(app, KEY_DIR_9, 1);
								app.gamPha = KEY_ALL_WORK_IDX;
							}
						}
						snd_on_off_chk(app);
					}
					if (app.fade_cnt != 0)
					{
						// A positive fade_cnt fades the title in. From 5 the alpha goes 255, 204,
						// 153, 102, 51, and input is accepted once it reaches 0. A negative value
						// runs the alpha the other way and darkens the screen.
						if (app.fade_cnt > 0)
						{
							str_canvas_flush();
							fillRectRGB(0, 0, 640, 960, 0 | ((255 * app.fade_cnt / 5 & 255) << 24), 0, 1);
							i3d_flush(app);
							app.fade_cnt--;
						}
						else
						{
							str_canvas_flush();
							fillRectRGB(0, 0, 640, 960, 0 | ((255 * (5 + app.fade_cnt) / 5 & 255) << 24), 0, 1);
							i3d_flush(app);
							app.fade_cnt++;
							if (app.fade_cnt == 0)
							{
								app.fade_cnt = 9999;
							}
						}
					}
				}
			}
			if (app.menu_act_time != 0)
			{
				title_menu_back(app);
				title_menu_back_end(app);
			}
			break;
		}
		// Difficulty choice. The first button is index 0 and the second is index 2. These values
		// end up in scr_flg[140] and sys_save[KEY_DIR_11].
		case 57:
			bgm_req(app, 0, 0, 0);
			app.selNum = icade_key_csr_get(app.selNum);
			__setColor(app, 786487);
			draw_title(app);
			if (japan)
			{
				draw_ptn_key_sub(app, "さくさく", 68, 505, 202, 72, 14, 0, app.selNum, 0, true);
				draw_ptn_key_sub(app, "じっくり", 370, 505, 202, 72, KEY_DIR_2, 2, app.selNum, 0, true);
			}
			else
			{
				draw_ptn_key_sub(app, "Normal", 68, 505, 202, 72, 14, 0, app.selNum, 0, true);
				draw_ptn_key_sub(app, "Hard", 370, 505, 202, 72, KEY_DIR_2, 2, app.selNum, 0, true);
			}
			fillRectRGB(-screen_ofx, 600 + screen_ofy, screen_width, 160, -872415232, -1, 1);
			if (japan)
			{
				__setColor(app, 16774950);
				drawStringCenter("ゲームモードを選択してください。", 320, 610 + screen_ofy);
				__setColor(app, 16777215);
				drawStringCenter("さくさく: 難易度が低く、ＲＰＧ初心者におすすめ！", 320, 655 + screen_ofy);
				__setColor(app, 16746649);
				drawStringCenter("じっくり: 敵が強い！！\u3000戦闘をじっくりプレイ！", 320, 700 + screen_ofy);
			}
			else
			{
				__setColor(app, 16774950);
				drawStringCenter("Select a difficulty.", 320, 610 + screen_ofy);
				__setColor(app, 16777215);
				drawStringCenter("Normal: This mode is for players new to the RPG genre.", 320, 655 + screen_ofy);
				__setColor(app, 16746649);
				drawStringCenter("Hard  : Enemies are strong and battles are heated.", 320, 700 + screen_ofy);
			}
			app.menu_ret_posy_ofs = 110;
			// A decision only plays the sound and sets genFlg 1. Because a nonzero genFlg
			// re-enters this block without a key, the game actually starts on the following frame.
			if ((app.joyTrg & 245760L) != 0L || app.genFlg != 0)
			{
				int keyResult = 0;
				if (app.genFlg == 0)
				{
					if ((app.joyTrg & _KEY_DIR_0) != 0L)
					{
						if (app.selNum != 0)
						{
							app.selNum = 0;
							shared_data._selNum = 0;
							keyResult = 1;
						}
					}
					else if ((app.joyTrg & _KEY_DIR_2) != 0L && app.selNum != 2)
					{
						app.selNum = 2;
						shared_data._selNum = 2;
						keyResult = 1;
					}
					if (touch_mode != 0 && keyResult == 1)
					{
						keyResult = 0;
					}
				}
				if (keyResult == 0)
				{
					if (app.genFlg == 0)
					{
						snd_req_sub(app, KEY_DIR_9, 1);
						app.genFlg = 1;
						app.sftKeyChg = 0;
					}
					else
					{
						// Starting a game frees the title images, initialises game data, saves the
						// difficulty and goes to phase 11 (map loading) with a fresh play-time
						// start.
						snd_stop(app, 0);
						image_delete(app, 1);
						app.sync_time = KEY_DIR_ALL;
						image_delete(app, 2);
						image_delete(app, 9);
						image_delete(app, 3);
						image_delete(app, 10);
						__setColor(app, 0);
						_fillRect(0, 0, 640, 960);
						game_data_init(app);
						app.scr_flg[140] = (sbyte)app.selNum;
						app.sys_save[KEY_DIR_11] = app.scr_flg[140];
						data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
						analytics_gameLV_change(app, app.selNum, 0, 0);
						app.map_name_idx = app.scr_hensu[260];
						app.map_name_cancel = 0;
						app.battle_flg = false;
						app.jskl_set_flg = false;
						app.sftKeyChg = 0;
						app.gamPha = 11;
						app.genCnt = 0;
						app.genFlg = 0;
						app.image_ptn[1] = get_ply_ptn(app, app.scr_hensu[269]);
						app.startGameTime = currentTimeMillis();
						app.suspendTime = 0L;
						msg_rireki_init(app);
					}
				}
				else if (keyResult == 1)
				{
					snd_req_sub(app, KEY_DIR_8, 1);
				}
			}
			else if ((app.joyTrg & _KEY_DIR_SOFT1) != 0L)
			{
				snd_req_sub(app, KEY_DIR_9, 1);
				app.gamPha = 6;
				app.sftKeyChg = 0;
			}
			cock_waku_draw(app, 0);
			break;
		case 42:
			app.gamPha = KEY_DIR_29;
			app.proPha = 0;
			goto case 43;
		// Prologue. draw_pos_bai_flg is cleared while drawing and restored on exit. genCnt
		// advances by KEY_DIR_2 per frame while select is held, so the text scrolls faster.
		case 43:
		{
			int bakDrawPosBai = draw_pos_bai_flg;
			draw_pos_bai_flg = 0;
			snd_on_off_chk(app);
			__setColor(app, 788026);
			_fillRect(0, 0, 640, 960);
			sys_key_req(10, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
			if ((app.joy & _KEY_DIR_SELECT) != 0L || (app.joyPad & _KEY_DIR_SELECT) != 0L)
			{
				app.genCnt += KEY_DIR_2;
			}
			else
			{
				app.genCnt++;
			}
			switch (app.proPha)
			{
			case 0:
				bgm_req(app, 0, 0, 0);
				app.proPha = 5;
				app.pro_fill_ht = KEY_DIR_26;
				efe_set(app, KEY_DIR_SC_DN, 10, 0, 0, 0);
				goto case 5;
			case 5:
				SprReqSubF(shared_data.all_img[1], -248, 96, -1, -1, -1, -1, 0, 0, 1136f / Iget_image_width(1), 768f / Iget_image_height(1), 0, -1, 0, 100, 100);
				disp_efe_ctrl(app);
				// An effect counts as finished when its flag is 0 or has bit 128 set. This test is
				// required for both the main effect and the fade effect.
				if ((app.efe_draw_flg == 0 || (app.efe_draw_flg & 128) != 0) && (app.efe_fade_draw_flg == 0 || (app.efe_fade_draw_flg & 128) != 0))
				{
					app.genCnt = 0;
					app.pro_str_idx = -9;
					app.proPha = 6;
				}
				else
				{
					efe_draw(app);
				}
				break;
			case 6:
				SprReqSubF(shared_data.all_img[1], -248, 96, -1, -1, -1, -1, 0, 0, 1136f / Iget_image_width(1), 768f / Iget_image_height(1), 0, -1, 0, 100, 100);
				setClipPush();
				setClip(0, 115, 640, 429);
				// pro_str_idx starts at −9, so the text enters from below, and it steps each time
				// genCnt passes (idx + 10) × KEY_DIR_12. For example, −9 becomes −8 once genCnt
				// reaches KEY_DIR_12.
				if (app.genCnt >= (app.pro_str_idx + 10) * KEY_DIR_12)
				{
					app.pro_str_idx++;
				}
				if (japan)
				{
					for (int i = 0; i < 9; i++)
					{
						if (i + app.pro_str_idx < 0 || i + app.pro_str_idx >= prologue2_str.Length)
						{
							continue;
						}
						// Each prologue line holds a numeric colour index in [0], parsed into
						// col_tbl, and its text in [1]. Subtracting genCnt % KEY_DIR_12 scrolls
						// the nine visible lines smoothly between steps.
						int colIdx = int.Parse(prologue2_str[i + app.pro_str_idx][0]);
						__setColor(app, col_tbl[colIdx]);
						drawString_sub(app, prologue2_str[i + app.pro_str_idx][1], 320, (USER_KEY_BUTTON_MAX + i * KEY_DIR_12 - app.genCnt % KEY_DIR_12) * 2, 1);
					}
				}
				else
				{
					for (int i = 0; i < 9; i++)
					{
						if (i + app.pro_str_idx < 0 || i + app.pro_str_idx >= e_prologue2_str.Length)
						{
							continue;
						}
						int colIdx = int.Parse(e_prologue2_str[i + app.pro_str_idx][0]);
						__setColor(app, col_tbl[colIdx]);
						drawString_sub(app, e_prologue2_str[i + app.pro_str_idx][1], 320, (USER_KEY_BUTTON_MAX + i * KEY_DIR_12 - app.genCnt % KEY_DIR_12) * 2, 1);
					}
				}
				setClipPop();
				// The scroll ends KEY_DIR_16 counts after the line list plus eight more rows has
				// passed, which lets the last line clear the window before the closing effect 14.
				if ((japan && app.genCnt > (prologue2_str.Length + 8) * KEY_DIR_12 + KEY_DIR_16) || (!japan && app.genCnt > (e_prologue2_str.Length + 8) * KEY_DIR_12 + KEY_DIR_16))
				{
					app.proPha = 7;
					efe_set(app, 14, 10, 0, 0, 0);
				}
				break;
			case 7:
				SprReqSubF(shared_data.all_img[1], -248, 96, -1, -1, -1, -1, 0, 0, 1136f / Iget_image_width(1), 768f / Iget_image_height(1), 0, -1, 0, 100, 100);
				disp_efe_ctrl(app);
				if ((app.efe_draw_flg == 0 || (app.efe_draw_flg & 128) != 0) && (app.efe_fade_draw_flg == 0 || (app.efe_fade_draw_flg & 128) != 0))
				{
					__setColor(app, 0);
					_fillRect(0, 0, 640, 960);
					image_delete(app, 1);
					// After the closing effect: when scr_hensu[90] and [97] are both 0 the game
					// begins (phase 11) and [97] is set to 1. When only [90] is 0 the credits
					// phase setup runs. Otherwise the title is rebuilt.
					if (app.scr_hensu[90] == 0 && app.scr_hensu[97] == 0)
					{
						app.gamPha = 11;
						app.scr_flg[60] = 1;
						app.scr_hensu[89] = 99;
						app.scr_hensu[97] = 1;
					}
					else if (app.scr_hensu[90] == 0)
					{
						app.gamPha = KEY_DIR_30;
						app.credit_idx = 0;
						app.sftKeyChg = KEY_DIR_4;
						app.sftKeyChg2 = 0;
						app.genCnt = KEY_DIR_16;
					}
					else
					{
						app.gamPha = 5;
					}
					app.efe_draw_flg = 0;
					snd_stop(app, 0);
					app.sftKeyChg = 0;
				}
				else
				{
					efe_draw(app);
				}
				break;
			// Step 8 skips the effects and goes straight to map loading.
			case 8:
				__setColor(app, 0);
				_fillRect(0, 0, 640, 960);
				image_delete(app, 1);
				app.gamPha = 11;
				app.efe_draw_flg = 0;
				snd_stop(app, 0);
				app.sftKeyChg = 0;
				break;
			}
			draw_pos_bai_flg = bakDrawPosBai;
			break;
		}
		case 44:
			__setColor(app, 0);
			_fillRect(0, 0, 640, 960);
			setFont(0, 24);
			__setColor(app, 16777215);
			// Clear notice. The text is drawn only while credit_idx is 0, and genCnt blocks input
			// until it has counted down.
			if (app.credit_idx == 0)
			{
				if (japan)
				{
					__setColor(app, 65535);
					drawStringCenter("クリアデータをセーブすると「◆」マークがつきます。", 320, 190);
					__setColor(app, 16777215);
					drawStringCenter("「◆」マークのついたセーブデータをロードすると、", 320, 250);
					drawStringCenter("ハッピーエンドルート（ダンジョンの追加）が開放されます。", 320, 280);
					drawStringCenter("図鑑や成長盤を集めたり、さらなる強さを求めたりと", 320, 310);
					drawStringCenter("引き続き、ゲームをお楽しみください。", 320, 340);
					__setColor(app, 16711680);
					drawStringCenter("※注意！※", 320, 400);
					drawStringCenter("「◆」マークのセーブデータは、", 320, 430);
					drawStringCenter("悪魔王ワイズビルとの戦闘後データになりますので", 320, 460);
					drawStringCenter("保存先には、十分ご注意ください。", 320, 490);
				}
				else
				{
					__setColor(app, 65535);
					drawStringCenter("Saved Clear Data will have a ◆ next to it.", 320, 190);
					__setColor(app, 16777215);
					drawStringCenter("Loading this Save Data will open up a new", 320, 250);
					drawStringCenter("route to earn the Happy End. Players can", 320, 280);
					drawStringCenter("also complete the enemy guide and collect", 320, 310);
					drawStringCenter("growth plates to increase parameters.", 320, 340);
					__setColor(app, 16711680);
					drawStringCenter("※ Caution! ※", 320, 400);
					drawStringCenter("Save Data with a ◆ mark will load after", 320, 430);
					drawStringCenter("the battle with the Demon King, Wizebil, so", 320, 460);
					drawStringCenter("be aware of which file the game is saved to.", 320, 490);
				}
			}
			draw_ptn(app, 204, 596 + screen_ofx, 24 - screen_ofy + 146 - KEY_DIR_SC_UP + 450 + app.sysTim / 4 % 5);
			sys_key_req(10, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
			if (app.genCnt > 0)
			{
				app.genCnt--;
			}
			else if ((app.joyTrg & _KEY_DIR_SELECT) != 0L)
			{
				snd_req_sub(app, KEY_DIR_9, 1);
				// The first select opens the save menu (phase 24) in clear-save mode after
				// clear_save_make. It also sets sys_save[KEY_DIR_5], which makes phase 5 use the
				// option table for cleared games.
				app.credit_idx++;
				if (app.credit_idx == 1)
				{
					app.gamPha = 24;
					app.clr_save_flg = 1;
					app.title_jump = 1;
					clear_save_make(app);
					app.sys_save[KEY_DIR_5] = 1;
					data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
					app.sftKeyChg = 9;
				}
			}
			break;
		case 20:
			menu_load_init(app);
			goto case 21;
		case 21:
			draw_title(app);
			// menu_load_ctrl may change gamPha. Drawing happens only while it still equals
			// KEY_DIR_7, so the frame that leaves the menu draws nothing.
			menu_load_ctrl(app);
			if (app.gamPha == KEY_DIR_7)
			{
				title_menu_back(app);
				if (app.menu_act_time != 0 || app.title_menu_end_flg == 0)
				{
					menu_load_draw(app);
				}
				title_menu_back_end(app);
				if (app.title_jump != 0)
				{
					cock_waku_draw(app, 0);
				}
			}
			break;
		case 24:
			menu_save_init(app);
			goto case 25;
		case 25:
			__setColor(app, 0);
			_fillRect(0, 0, 640, 960);
			// Same arrangement for saving. The frame is also drawn when the save comes from a
			// clear or a trial save.
			menu_save_ctrl(app);
			if (app.gamPha == KEY_DIR_11)
			{
				title_menu_back(app);
				if (app.menu_act_time != 0 || app.title_menu_end_flg == 0)
				{
					menu_save_draw(app);
				}
				title_menu_back_end(app);
				if (app.title_jump != 0 || app.clr_save_flg != 0 || app.taiken_save_flg != 0)
				{
					cock_waku_draw(app, 0);
				}
			}
			break;
		// Map loading setup: frees title and battle resources, reads monster data and enters
		// loading mode 2. Every input field and the key buffer are cleared, so a press from the
		// previous screen cannot reach the field.
		case 11:
			zukan_atama_init(app);
			ctl_img_free(app);
			btl_chr_img_init(app);
			btl_voi_all_release();
			map_chr_img_free(app);
			monster_data_all_read(app);
			image_delete(app, KEY_DIR_ANA_ALL);
			image_delete(app, KEY_DIR_ANA_ALL2);
			image_delete(app, 57);
			image_delete(app, 77);
			image_delete(app, 11);
			image_delete(app, KEY_DIR_MOVE);
			image_delete(app, 1);
			// A continue into a map without scr_flg[60] waits on efe_wait_pha 2 instead of walking
			// in.
			if (app.continue_flg != 0 && app.scr_flg[60] == 0)
			{
				app.worpWalk = 0;
				app.efe_wait_pha = 2;
			}
			app.get_res_mode = 2;
			app.get_res_mode_idx = 0;
			app.draw_gage_len = 0;
			app.gamPha = KEY_DIR_SC_UP;
			app.sftKeyChg = 0;
			app.bk_sftKeyChg = (app.bk_sftKeyChg2 = -1);
			app.niku_reset_cancel_flg = 0;
			shared_data.key_spr_not_draw = 0;
			app.sub_cock_draw_cancel_flg = 0;
			app.game_load_flg = 0;
			layer_zoom[1] = 1f;
			GSYS.res_unload_req_flg = 1;
			// A second Collect after the finalizers also frees objects they released.
			GC.Collect();
			GC.WaitForPendingFinalizers();
			GC.Collect();
			key_buf_clear();
			app.joy = (app.joyTrg = (app.joyOld = (app.joyCnt = (app.joyCntPad = (app.joyCntPadCnt = (app.joy_wait = (app.joy_mem = (app.joyNowTrg = (app.joyPad = 0L)))))))));
			if (app.scr_flg[101] == 2)
			{
				__setColor(app, 16777215);
			}
			else
			{
				__setColor(app, 0);
			}
			_fillRect(0, 0, 640, 960);
			// coroutine_make_flg requests the map build. Phase 12 waits until both it and
			// coroutine_pha are back to 0.
			coroutine_make_flg = 1;
			// The banner is requested only when scr_flg[178], scr_flg[78] and the one-time cancel
			// flag are all clear. The cancel flag is consumed either way.
			if (app.scr_flg[178] == 0 && app.scr_flg[78] == 0 && game_load_admob_cancel_flg == 0 && ad_banner_request(app, 1, 1, 1) != 0)
			{
				map_ad_banner_show_flg = 1;
			}
			game_load_admob_cancel_flg = 0;
			break;
		case 12:
			layer_zoom[1] = 1f;
			if (app.scr_flg[101] == 2)
			{
				__setColor(app, 16777215);
			}
			else
			{
				__setColor(app, 0);
			}
			_fillRect(0, 0, 640, 960);
			if (app.scr_flg[101] == 0)
			{
				draw_now_loading(app, app.sysTim, icade_col_par_get());
			}
			// Once the build has finished, the field is initialised. Movement takes 4 cell steps,
			// or 2 when the equipment effect 166 check succeeds.
			if (coroutine_pha == 0 && coroutine_make_flg == 0)
			{
				all_kaifuku_chk = 1;
				GSYS.route_ctrl_init(1);
				zoom_tx = (zoom_ty = -1);
				app.gamPha = KEY_DIR_SC_DN;
				app.scr_flg[KEY_DIR_14] = KEY_DIR_2;
				app.scr_flg[63] = 0;
				app.now_loading_type = 0;
				cel_move_cnt = 4;
				nuru_chk_tbl = this.nuru_chk_tbl_base;
				if (soubi_kouka_chk(app, -1, 166) != 0)
				{
					cel_move_cnt = 2;
				}
				map_bgm_req_set(app);
				ad_banner_request_cancel = 1;
				app.scr_flg[78] = 0;
				// A warp fade-in request of 1 starts effect KEY_DIR_SC_DN, and 2 starts effect 11
				// centred on (320, 480). The request is then cleared.
				if (app.map_warp_fade_in_req != 0)
				{
					if (app.map_warp_fade_in_req == 1)
					{
						efe_set(app, KEY_DIR_SC_DN, 10, 0, 0, 0);
					}
					else if (app.map_warp_fade_in_req == 2)
					{
						efe_set(app, 11, 4, 320, 480, 0);
					}
					app.map_warp_fade_in_req = 0;
				}
			}
			shared_data.sys_window_flg = KEY_DIR_2;
			break;
		case 32:
			GSYS.set_fps(-1, 0);
			btl_ad_show_type = 0;
			// The ad type is 2 when btl_admob_cnt is 0, 1 when it is 2, and 0 otherwise. Any
			// battle id in ad_cancel_btl_tbl that matches scr_hensu[317] forces 0. Type 1 later
			// requests a banner in phases 5 and 71.
			if (app.btl_admob_cnt == 0)
			{
				btl_ad_show_type = 2;
			}
			else if (app.btl_admob_cnt == 2)
			{
				btl_ad_show_type = 1;
			}
			for (int i = 0; i < this.ad_cancel_btl_tbl.Length; i++)
			{
				if (app.scr_hensu[317] == this.ad_cancel_btl_tbl[i])
				{
					btl_ad_show_type = 0;
					break;
				}
			}
			btl_ad_banner_show_flg = 0;
			btl_ad_banner_show_flg = 9997;
			pha_btl_ini(app);
			GSYS.route_ctrl_init(1);
			zoom_tx = (zoom_ty = -1);
			ply_next_pos_init(app);
			break;
		case 49:
			pha_btl_retry_ini(app);
			break;
		case 33:
			pha_btl_ini_map(app);
			break;
		case 52:
			pha_btl_ini_map2(app);
			break;
		case 75:
			GSYS.game_btl_flg = true;
			char_font_set(app, KEY_DIR_2);
			__setColor(app, 0);
			_fillRect(0, 0, 640, 960);
			draw_now_loading(app, app.sysTim, icade_col_par_get());
			// A loading screen is shown for six frames, counted by ply_fbx_load_idx, before phase
			// 76 continues battle setup.
			app.ply_fbx_load_idx++;
			if (app.ply_fbx_load_idx >= 6)
			{
				app.gamPha = 76;
				app.ply_fbx_load_idx = 0;
			}
			break;
		case 76:
			pha_btl_ini2(app);
			break;
		case 77:
			pha_btl_ini3(app);
			break;
		case 34:
			pha_btl(app);
			break;
		case 13:
			monster_zukan_ctrl_init();
			player_move_flg = 0;
			GSYS.set_fps(-1, 0);
			// The field normally runs at the default rate. It switches to set_fps(-1, −8) only
			// when no lock, message, menu or active effect is present.
			if (!Scr_lock_chk(app) && app.scr_msg_wait == 0 && app.mnuFlg == 0 && app.efe_draw_flg <= 0)
			{
				GSYS.set_fps(-1, -8);
			}
			shared_data.sys_window_flg |= KEY_DIR_2;
			snd_on_off_chk(app);
			app.sync_time = KEY_DIR_ALL;
			// While rireki_disp_flg is set, the script does not run. cptDrw takes msgFlg, loses
			// the −521 bits during listed effects, and is cleared for message waits 3, 4, 8 and 9.
			if (app.rireki_disp_flg != 0)
			{
				app.cptDrw |= app.msgFlg;
				if (((app.efe_draw_flg & 127) == 2 || (app.efe_draw_flg & 127) == 3 || (app.efe_draw_flg & 127) == 1 || (shared_data.effect_req_cnt > app.tefe_lock_cnt && app.gamPha != KEY_DIR_MAX)) && !app.mov_next_flg)
				{
					app.cptDrw &= -521;
				}
				if (app.scr_msg_wait == 2)
				{
					if (app.uin_cnt > 0)
					{
						app.uin_cnt_copy = app.uin_cnt;
					}
					app.uin_cnt = 0;
				}
				if (app.scr_msg_wait == 3 || app.scr_msg_wait == 9 || app.scr_msg_wait == 4 || app.scr_msg_wait == 8)
				{
					cptDraw_clr(app, app.bup_not_clr);
				}
			}
			else
			{
				// Route movement runs only when the field is idle. Auto-heal, libra mode,
				// world-map return or the trap menu reset the route so the player stops. Any
				// non-idle state other than effect type 1 also resets it.
				if (!Scr_lock_chk(app) && app.scr_msg_wait == 0 && (app.efe_draw_flg == 0 || (app.efe_draw_flg & 128) != 0) && app.mnuFlg == 0)
				{
					GSYS.route_ctrl_exec();
					if (app.sys_save[KEY_DIR_17] == 0)
					{
						app.key_pad_chg_draw = 1;
					}
					if (app.heal_auto_pha != 0 || app.libra_mode_flg != 0 || app.world_map_ret_flg != 0 || app.map_trap_menu_flg != 0)
					{
						GSYS.route_ctrl_init(1);
						ply_next_pos_init(app);
						zoom_tx = (zoom_ty = -1);
					}
				}
				else if ((app.efe_draw_flg & 127) != 1)
				{
					GSYS.route_ctrl_init(1);
					ply_next_pos_init(app);
				}
				run_scr(app);
				// When the script has just loaded a game, the frame stops before painting the
				// replaced state.
				if (app.game_load_flg != 0)
				{
					app.game_load_flg = 0;
					break;
				}
				// sync_time 90 is used with a menu or any cptDrw bit in mask 5128, and 60 while
				// the script is locked or waiting on a message.
				if (app.mnuFlg != 0 || (app.cptDrw & 5128) != 0)
				{
					app.sync_time = 90;
				}
				else if (Scr_lock_chk(app) || app.scr_msg_wait != 0)
				{
					app.sync_time = 60;
				}
			}
			paint_scr(app);
			if (!Scr_lock_chk(app) && app.scr_msg_wait == 0)
			{
				monster_zukan_ctrl();
				story_notify_ctrl(app);
			}
			game_end_chk(app);
			// cock_half_wait counts up to KEY_DIR_6 while nothing is moving. Any direction input,
			// or a pending move target (a coordinate of 0 or more), resets it to 0.
			if (player_move_flg == 0 && shared_data.key_deg == -1 && !icade_move_key_on())
			{
				if (app.cock_half_wait < KEY_DIR_6)
				{
					app.cock_half_wait++;
				}
			}
			else if (shared_data.key_deg != -1 || icade_move_key_on() || app.ply_next_pos_x >= 0 || app.ply_next_pos_y >= 0)
			{
				app.cock_half_wait = 0;
			}
			break;
		case 47:
			pha_btl_end_ini(app);
			break;
		case 37:
			pha_btl_end(app);
			break;
		case 71:
			__setColor(app, 0);
			_fillRect(0, 0, 640, 960);
			// Return from battle: a loading screen shows while genCnt counts down, then the field
			// is restored in a single frame.
			if (app.genCnt > 0)
			{
				app.genCnt--;
				draw_now_loading(app, app.sysTim, icade_col_par_get());
				break;
			}
			if (btl_ad_show_type == 1)
			{
				ad_banner_request(app, 1, 0, 0);
			}
			btl_ad_show_type = 0;
			map_chr_img_set(app, app.scr_hensu[299]);
			if (app.map_op_del_flg)
			{
				// Field font: KEY_DIR_18 on the world map (scr_hensu[299] ≤ 0), and
				// USER_KEY_BUTTON_MAX inside a map.
				if (app.scr_hensu[299] <= 0)
				{
					char_font_set(app, KEY_DIR_18);
				}
				else
				{
					char_font_set(app, USER_KEY_BUTTON_MAX);
				}
				app.map_op_del_flg = false;
			}
			if (app.scr_hensu[261] == 2)
			{
				app.scr_hensu[261] = 0;
				efe_set(app, KEY_DIR_SC_DN, 5, 0, 0, 0);
			}
			app.mnuFlg = 0;
			app.selMnu = 0;
			app.map_rewrite_flg = 1;
			app.gamPha = KEY_DIR_SC_DN;
			app.bk_gamPha = KEY_DIR_SC_DN;
			shared_data.sys_window_flg &= -33;
			shared_data.key_spr_not_draw = 0;
			// bk_layer_zoom of 0 means no zoom was saved. Otherwise the field zoom comes back and
			// the backup is cleared.
			if (app.bk_layer_zoom != 0f)
			{
				layer_zoom[1] = app.bk_layer_zoom;
				app.bk_layer_zoom = 0f;
			}
			key_buf_clear();
			// Points spent in battle are committed and saved here too, then reset, so they are
			// counted once.
			if (app.btl_shouhi_agp_num != 0)
			{
				sint_add(app, app.kakin_hensu, 0, app.btl_shouhi_agp_num);
				data_idx_save_short(app, app.kakin_hensu, 6, 0, app.kakin_hensu.Length);
				kakin_point_update(app);
				app.btl_shouhi_agp_num = 0;
			}
			app.tougijyou_next_flg = 0;
			app.scr_flg[142] = 0;
			if (app.scr_hensu[317] == 250)
			{
				app.not_flip_cnt = 1;
			}
			break;
		case 38:
			app.gamPha = KEY_DIR_25;
			app.genCnt = 0;
			app.sftKeyChg = 0;
			app.sftKeyChg2 = 0;
			app.q_active = (app.q_active2 = 0);
			goto case 39;
		case 39:
			pha_btl_game_over(app);
			break;
		// World-map menu setup. selOdr 0 offers warps on the world map and 1 offers escape inside
		// a map. −1 disables both: on the world map when scr_hensu[SYS_KEY_BUTTON_ON] is set, or
		// in a map whose escape entry is negative or when scr_hensu[264] is set.
		case 40:
			app.gamPha = KEY_DIR_27;
			app.sftKeyChg2 = 0;
			app.sftKeyChg = 3;
			app.map_name_pha = 0;
			if (all_warp_use_chk(app) == 0)
			{
				app.sftKeyChg2 = 0;
			}
			app.player_max = (sbyte)player_num_get(app);
			app.selCurPos = (app.show_chr = 0);
			world_map_show_init(app);
			shared_data.key_spr_not_draw = 1;
			app.selEqu = 0;
			app.genCnt = 0;
			app.selOpt = 0;
			app.selMnu = 0;
			app.warp_cur = 0;
			if (app.scr_hensu[299] <= 0)
			{
				app.selOdr = 0;
			}
			else
			{
				app.selOdr = 1;
			}
			if ((app.scr_hensu[299] <= 0 && app.scr_hensu[SYS_KEY_BUTTON_ON] != 0) || (app.scr_hensu[299] > 0 && (map_escape_tbl[(int)app.scr_hensu[260]][0] < 0 || app.scr_hensu[264] != 0)))
			{
				app.selOdr = -1;
			}
			break;
		case 41:
		{
			app.sync_time = 90;
			snd_on_off_chk(app);
			app.menu_ret_posy_ofs = 180;
			// Event characters keep animating under the menu, except those flagged with
			// KEY_DIR_SHARP.
			for (int i = 0; i < app.eveChrCnt; i++)
			{
				if (app.gchr_flg[i] != 0 && (app.gchr_flg[i] & KEY_DIR_SHARP) == 0)
				{
					gchr_cnt_ctrl(app, i);
				}
			}
			paint_scr(app);
			world_map_show(app);
			cock_waku_draw(app, 0);
			if (app.efe_draw_flg == 0)
			{
				int tapDecide = 0;
				// At the top level the soft key starts effect 14 and returns to bk_gamPha through
				// efe_end_next_pha. Inside the list it closes the confirm (genFlg) or the list.
				if ((app.joyTrg & _KEY_DIR_SOFT1) != 0L)
				{
					if (app.selMnu == 0)
					{
						snd_req_sub(app, KEY_DIR_9, 1);
						efe_set(app, 14, 5, 0, 0, 0);
						app.efe_end_next_pha = (short)app.bk_gamPha;
						app.sync_time = KEY_DIR_ALL;
					}
					else
					{
						snd_req_sub(app, KEY_DIR_9, 1);
						if (app.genFlg == 0)
						{
							app.selMnu = 0;
							app.mnuFlg = 0;
						}
						else
						{
							app.genFlg = 0;
						}
					}
				}
				else if (app.selMnu == 0)
				{
					if (app.selOdr == 0 && (app.joyTrg & 17408L) != 0L)
					{
						snd_req_sub(app, KEY_DIR_9, 1);
						app.selMnu = 1;
						app.selAsk = 1;
						app.mnuFlg = 1048576;
						// All 700 list entries are zeroed before warp_list_make fills in
						// destinations and returns their count. The draggable list shows five
						// rows.
						for (int i = 0; i < 700; i++)
						{
							app.shop_item_list[i] = 0;
						}
						app.menu_csr = 0;
						app.menu_idx_start = 0;
						app.warp_cur = 0;
						app.mnuMax = (short)warp_list_make(app, app.shop_item_list, 0);
						drag_button_init(0, 1, 200, KEY_DIR_ANA_ALL3, app.mnuMax, 5, 1, 0);
					}
					// The escape question opens the same way; no other step leads to it.
					else if (app.selOdr == 1 && (app.joyTrg & 17408L) != 0L)
					{
						snd_req_sub(app, KEY_DIR_9, 1);
						app.selMnu = 1;
						app.selAsk = 1;
					}
				}
				else if (app.selMnu == 1)
				{
					if (app.selOdr == 0)
					{
						if (app.genFlg == 0)
						{
							// itemIdx and itemIdxSta are shared with other menus. The warp cursor
							// is copied in from menu_csr and menu_idx_start, the results are
							// copied back, and the originals are restored at the end.
							int bakItemIdx = app.itemIdx;
							int bakItemIdxSta = app.itemIdxSta;
							app.itemIdx = app.menu_csr;
							app.itemIdxSta = app.menu_idx_start;
							app.itemIdx = item_list_ctrl(app, app.itemIdx, app.itemIdxSta, 0, 5, 0);
							if ((app.joy & _KEY_DIR_ANA_ALL3) != 0L && drag_button_stat_chk(0) == 0)
							{
								// A drag scrolls the window but keeps the cursor's offset.
								// Example: itemIdx 7 with start 5 gives offset 2, and a new start
								// of 9 puts the cursor at 11.
								int csrOfs = app.itemIdx - app.itemIdxSta;
								analog_item_start_idx_move(app, 2, 392, 248, 70, 0, app.mnuMax, 5, 1, ref app.itemIdxSta);
								app.itemIdx = app.itemIdxSta + csrOfs;
								drag_button_idx_chk(0, app.itemIdxSta);
								app.menu_csr = app.itemIdx;
								app.menu_idx_start = app.itemIdxSta;
							}
							else if ((app.joyTrg & _KEY_DIR_SELECT) != 0L)
							{
								app.menu_csr = app.itemIdx;
								app.menu_idx_start = app.itemIdxSta;
								app.selOpt = app.menu_csr;
								// Selecting past the end of the list is ignored, and selOpt falls
								// back to 0.
								if (app.selOpt < app.mnuMax)
								{
									snd_req_sub(app, KEY_DIR_9, 1);
									app.genFlg = 1;
									app.selAsk = 1;
									app.warp_cur = (short)app.selOpt;
								}
								else
								{
									app.selOpt = 0;
								}
							}
							else
							{
								item_csr_ctrl(app, 5, app.mnuMax, 1);
								drag_button_idx_chk(0, app.itemIdxSta);
								app.menu_csr = app.itemIdx;
								app.menu_idx_start = app.itemIdxSta;
							}
							app.itemIdx = bakItemIdx;
							app.itemIdxSta = bakItemIdxSta;
						}
						else
						{
							// Warp confirm: a tap chooses and decides at once. Answer 0 returns to
							// the list, and 1 starts the fade whose end performs the warp. Mask 9
							// flips the answer with +1 & 1, so 0 becomes 1 and 1 becomes 0.
							if ((app.joyCnt & 1225L) == 0L && (app.joyTrg & 49152L) != 0L)
							{
								app.selAsk = get_sc_key_idx(app.joyTrg & 49152L);
								tapDecide = 1;
							}
							if ((app.joyTrg & _KEY_DIR_SELECT) != 0L || tapDecide != 0)
							{
								snd_req_sub(app, KEY_DIR_9, 1);
								if (app.selAsk == 0)
								{
									app.genFlg = 0;
								}
								else
								{
									efe_set(app, 14, 10, 0, 0, 0);
									app.sftKeyChg = 0;
								}
							}
							else if ((app.joyCnt & 9L) != 0L)
							{
								app.selAsk = app.selAsk + 1 & 1;
								snd_req_sub(app, KEY_DIR_8, 1);
							}
						}
					}
					else
					{
						// Escape confirm: 1 calls efe_wait_set(4) and 0 returns to the top. Mask
						// 192 flips the answer.
						if ((app.joyCnt & 1225L) == 0L && (app.joyTrg & 49152L) != 0L)
						{
							app.selAsk = get_sc_key_idx(app.joyTrg & 49152L);
							tapDecide = 1;
						}
						if ((app.joyTrg & _KEY_DIR_SELECT) != 0L || tapDecide != 0)
						{
							snd_req_sub(app, KEY_DIR_9, 1);
							if (app.selAsk == 1)
							{
								efe_wait_set(app, 4);
							}
							else
							{
								app.selMnu = 0;
							}
						}
						else if ((app.joyTrg & 192L) != 0L)
						{
							app.selAsk = app.selAsk + 1 & 1;
							snd_req_sub(app, KEY_DIR_8, 1);
						}
					}
				}
				else if (app.selMnu == 2 && (app.joyTrg & 17408L) != 0L)
				{
					snd_req_sub(app, KEY_DIR_9, 1);
					app.selMnu = 0;
				}
			}
			else
			{
				disp_efe_ctrl(app);
				// A negative efe_end_next_pha resets the menu state. The tail clears −1 to 0, so
				// this runs for one frame.
				if (app.efe_end_next_pha < 0)
				{
					image_delete(app, 1);
					shared_data.key_spr_not_draw = 0;
					app.sftKeyChg = 2;
					app.sftKeyChg2 = 5;
					app.selEqu = 0;
					app.genCnt = 0;
					app.selOpt = 0;
					app.selMnu = 0;
					app.selSys = 0;
					app.selGrp = 0;
				}
				if ((app.efe_draw_flg == 0 || (app.efe_draw_flg & 128) != 0) && (app.efe_fade_draw_flg == 0 || (app.efe_fade_draw_flg & 128) != 0))
				{
					// When the finished effect was KEY_DIR_SC_DN, only the flag is cleared and no
					// warp follows.
					if ((app.efe_draw_flg & 127) == KEY_DIR_SC_DN)
					{
						app.efe_draw_flg = 0;
					}
					else if (app.selOdr == 0)
					{
						app.mnuFlg = 0;
						image_delete(app, 1);
						image_delete(app, 2);
						// The destination is looked up in the current world's town list. When it
						// is found and both its map_jump_pos_tbl coordinates are nonzero, the
						// player lands there in cells × USER_KEY_BUTTON_MAX. Otherwise the player
						// keeps their position.
						int dest = app.shop_item_list[(int)app.warp_cur];
						int world = get_now_world(app);
						short[] townList = new short[mini_map_town_point[world].Length];
						int townCount = warp_list_make(app, townList, 1);
						int t;
						for (t = 0; t < townCount; t++)
						{
							if (townList[t] == dest)
							{
								break;
							}
						}
						app.gamPha = 11;
						app.worpMuki = 3;
						app.scr_hensu[260] = (short)get_now_world(app);
						app.worpMap = get_now_world(app) << 2;
						app.worpFlg = 2;
						if (t < townCount)
						{
							if (map_jump_pos_tbl[dest][0] != 0 && map_jump_pos_tbl[dest][1] != 0)
							{
								app.worpPosX = map_jump_pos_tbl[dest][0] * USER_KEY_BUTTON_MAX;
								app.worpPosY = map_jump_pos_tbl[dest][1] * USER_KEY_BUTTON_MAX;
							}
							else
							{
								app.worpPosX = app.gchr_x[app.plyIdx];
								app.worpPosY = app.gchr_y[app.plyIdx];
							}
						}
						else
						{
							app.worpPosX = app.gchr_x[app.plyIdx];
							app.worpPosY = app.gchr_y[app.plyIdx];
						}
						app.scr_hensu[6] = 6;
						app.efe_draw_flg = 0;
						app.map_warp_fade_in_req = 1;
						app.map_effect_mode = 2;
						// When scr_flg[KEY_SENSOR_INIT] is set or scr_flg[KEY_DIR_23] is 1, slot 1
						// and the player are moved to ship_jump_pos_tbl. The position is stored in
						// scr_hensu[253]/[254], and the KEY_DIR_23 case also calls fairy_init.
						if (app.scr_flg[KEY_SENSOR_INIT] != 0 || app.scr_flg[KEY_DIR_23] == 1)
						{
							app.scr_flg[KEY_DIR_25] = 3;
							app.scr_flg[KEY_SENSOR_INIT] = 1;
							app.scr_hensu[253] = (app.gchr_x[1] = (app.gchr_x[app.plyIdx] = (short)(ship_jump_pos_tbl[dest][0] * USER_KEY_BUTTON_MAX)));
							app.scr_hensu[254] = (app.gchr_y[1] = (app.gchr_y[app.plyIdx] = (short)(ship_jump_pos_tbl[dest][1] * USER_KEY_BUTTON_MAX)));
							if (app.scr_flg[KEY_DIR_23] == 1)
							{
								fairy_init(app);
								if (app.scr_hensu[270] >= 0)
								{
									app.scr_flg[74] = 1;
								}
							}
						}
						// Likewise slot 2 and the player are moved to air_ship_jump_pos_tbl, kept
						// in scr_hensu[93]/[94], with the height offsets reset.
						if (app.scr_flg[58] != 0 || app.scr_flg[KEY_DIR_23] == 2 || app.scr_flg[KEY_DIR_23] == 3 || app.scr_flg[KEY_DIR_23] == 4)
						{
							app.air_ship_addy = 0;
							app.air_ship_ofy = 0;
							app.scr_flg[KEY_DIR_26] = 3;
							app.scr_flg[58] = 1;
							app.scr_hensu[93] = (app.gchr_x[2] = (app.gchr_x[app.plyIdx] = (short)(air_ship_jump_pos_tbl[dest][0] * USER_KEY_BUTTON_MAX)));
							app.scr_hensu[94] = (app.gchr_y[2] = (app.gchr_y[app.plyIdx] = (short)(air_ship_jump_pos_tbl[dest][1] * USER_KEY_BUTTON_MAX)));
						}
						app.scr_flg[KEY_DIR_23] = 0;
						app.scr_flg[65] = 0;
						shared_data.key_spr_not_draw = 0;
						app.selEqu = 0;
						app.genCnt = 0;
						app.selOpt = 0;
						app.selMnu = 0;
						app.selSys = 0;
						app.selGrp = 0;
					}
					else
					{
						int posX = -1;
						int posY;
						int mapNo;
						int areaIdx = -1;
						int muki = app.gchr_muki[app.plyIdx];
						// An escape entry whose first column is 9999 points to a sub-list: [1] is
						// its start and [2] its length. The sub-list is searched for the entry
						// whose index + 1 equals scr_hensu[268]. With no match, the player stays
						// in place on the current map.
						if (map_escape_tbl[(int)app.scr_hensu[260]][0] == 9999)
						{
							int exStart = map_escape_tbl[(int)app.scr_hensu[260]][1];
							int j;
							for (j = 0; j < map_escape_tbl[(int)app.scr_hensu[260]][2]; j++)
							{
								if (map_escape_ex_idx_tbl[exStart + j] + 1 == app.scr_hensu[268])
								{
									break;
								}
							}
							if (j < map_escape_tbl[(int)app.scr_hensu[260]][2])
							{
								mapNo = map_escape_ex_tbl[exStart + j][0] << 2;
								posX = map_escape_ex_tbl[exStart + j][1] * USER_KEY_BUTTON_MAX;
								posY = map_escape_ex_tbl[exStart + j][2] * USER_KEY_BUTTON_MAX;
								if (map_escape_ex_tbl[exStart + j][3] >= 0)
								{
									areaIdx = map_escape_ex_tbl[exStart + j][3];
								}
							}
							else
							{
								posX = app.gchr_x[app.plyIdx];
								posY = app.gchr_y[app.plyIdx];
								mapNo = app.scr_hensu[299] << 2;
							}
						}
						else
						{
							// A plain entry gives the map [0], a cell position [1]/[2] and, when
							// it is 0 or more, a new area [3].
							mapNo = map_escape_tbl[(int)app.scr_hensu[260]][0] << 2;
							posX = map_escape_tbl[(int)app.scr_hensu[260]][1] * USER_KEY_BUTTON_MAX;
							posY = map_escape_tbl[(int)app.scr_hensu[260]][2] * USER_KEY_BUTTON_MAX;
							if (map_escape_tbl[(int)app.scr_hensu[260]][3] >= 0)
							{
								areaIdx = map_escape_tbl[(int)app.scr_hensu[260]][3];
							}
						}
						// A negative posX leaves the menu and phase as they are.
						if (posX >= 0)
						{
							app.gamPha = KEY_DIR_SC_DN;
							image_delete(app, 1);
							shared_data.key_spr_not_draw = 0;
							app.sftKeyChg = 2;
							app.sftKeyChg2 = 5;
							app.selEqu = 0;
							app.genCnt = 0;
							app.selOpt = 0;
							app.selMnu = 0;
							app.selSys = 0;
							app.selGrp = 0;
							// A different map becomes a warp request. On the same map the player
							// is moved in place with chara_worp, followed by efe_wait_set(3).
							if (mapNo >> 2 != app.scr_hensu[299])
							{
								app.worpPosX = posX;
								app.worpPosY = posY;
								app.worpMuki = (sbyte)muki;
								app.worpMap = mapNo;
								// As every other warp: the player is placed at worpPosX/Y, and the
								// finished fade is cleared (its flag would hide the field buttons).
								app.worpFlg = 2;
								app.efe_draw_flg = 0;
								app.scr_hensu[6] = 6;
							}
							else
							{
								chara_worp(app, (short)posX, (short)posY, (sbyte)muki);
								efe_wait_set(app, 3);
							}
							if (areaIdx >= 0)
							{
								app.scr_hensu[260] = (short)areaIdx;
								// Only area 1 passes both bounds, so only area 1 is copied into
								// scr_hensu[1114].
								if (app.scr_hensu[260] <= 1 && app.scr_hensu[260] > 0)
								{
									app.scr_hensu[1114] = app.scr_hensu[260];
								}
							}
						}
					}
				}
				else
				{
					efe_draw(app);
				}
			}
			game_end_chk(app);
			break;
		}
		case 58:
			icade_config_init(app);
			app.gamPha = 59;
			goto case 59;
		case 59:
		{
			// Controller setup runs with draw_pos_bai_flg cleared and restored, as the prologue
			// does.
			int bakDrawPosBai = draw_pos_bai_flg;
			draw_pos_bai_flg = 0;
			icade_config_ctrl(app);
			draw_pos_bai_flg = bakDrawPosBai;
			break;
		}
		case 14:
			menu_help_init(app);
			goto case 18;
		case 18:
			draw_title(app);
			menu_help_ctrl(app);
			if (app.gamPha == KEY_DIR_4)
			{
				title_menu_back(app);
				if (app.menu_act_time != 0 || app.title_menu_end_flg == 0)
				{
					menu_help_draw(app);
				}
				title_menu_back_end(app);
				if (app.title_jump != 0)
				{
					cock_waku_draw(app, 0);
				}
			}
			break;
		case 17:
			menu_option_init(app);
			goto case 19;
		case 19:
			draw_title(app);
			// sub_menu_flg 0 runs the option menu and 1 runs the settings menu. Drawing follows
			// the same rule, and only while gamPha is still KEY_DIR_5.
			if (app.sub_menu_flg == 0)
			{
				menu_option_ctrl(app);
			}
			else if (app.sub_menu_flg == 1)
			{
				menu_setting_ctrl(app);
			}
			if (app.gamPha == KEY_DIR_5)
			{
				title_menu_back(app);
				if (app.menu_act_time != 0 || app.title_menu_end_flg == 0)
				{
					if (app.sub_menu_flg == 0)
					{
						menu_option_draw(app);
					}
					else if (app.sub_menu_flg == 1)
					{
						menu_setting_draw(app);
					}
				}
				title_menu_back_end(app);
				if (app.title_jump != 0)
				{
					cock_waku_draw(app, 0);
				}
			}
			break;
		// Review menu entry: sets the highlighted group and item and the menu title for the
		// current language.
		case 80:
			app.selGrp = 5;
			app.selSys = 1;
			app.sftKeyChg = 4;
			app.sftKeyChg2 = 0;
			app.gamPha = 81;
			if (japan)
			{
				app.menu_title = "レビュー";
			}
			else
			{
				app.menu_title = "Review";
			}
			goto case 81;
		case 81:
			draw_title(app);
			kakin_chk_ctrl(app);
			// kakin_chk_ctrl may leave the phase. The menu is drawn only while it is still 81.
			if (app.gamPha == 81)
			{
				kakin_menu_draw(app, 0);
				cock_waku_draw(app, 0);
			}
			break;
		// Credits setup: black screen, music stopped, and credit_timer starting at −6.
		case 50:
			app.gamPha = KEY_DIR_30;
			app.sftKeyChg = KEY_DIR_4;
			app.sftKeyChg2 = 0;
			app.credit_timer = -6;
			app.credit_img_idx = 0;
			app.credit_img_idx2 = 0;
			app.credit_idx = 0;
			__setColor(app, 0);
			_fillRect(0, 0, 640, 960);
			bgm_stop(app);
			app.genCnt = KEY_DIR_16;
			break;
		}
		this.ctrlNotifySaveNow(app);
		pad_chg_chk(app);
		// Repeats the black fill for a phase that set back_draw_cnt this frame, so its drawing is
		// hidden.
		if (back_draw_cnt > 0)
		{
			__setColor(app, 0);
			_fillRect(0, 0, 640, 960);
		}
		if (app.efe_end_next_pha == -1)
		{
			app.efe_end_next_pha = 0;
		}
		// soft_all_chg_chk sets both labels to entry 0, even while a request for another label is
		// pending below.
		if (soft_all_chg_chk(app) != 0)
		{
			_setSoftLabel(app, 1, gameSystem.sftKeyTbl[0]);
			_setSoftLabel(app, 0, gameSystem.sftKeyTbl[0]);
		}
		// −1 means no request. The label is redrawn only when the index differs from the one
		// shown, and c_menu_return records it. The request is consumed either way.
		if (app.sftKeyChg != -1)
		{
			if (app.sftKeyNum != app.sftKeyChg)
			{
				_setSoftLabel(app, 0, gameSystem.sftKeyTbl[app.sftKeyChg]);
				app.c_menu_return[0] = app.sftKeyChg;
				app.sftKeyNum = app.sftKeyChg;
			}
			app.sftKeyChg = -1;
		}
		if (app.sftKeyChg2 != -1)
		{
			// During the battle tutorial, a request for label 6 on the second key becomes 0.
			if (app.btl_tut_flg != 0 && app.sftKeyChg2 == 6)
			{
				app.sftKeyChg2 = 0;
			}
			if (app.sftKeyNum2 != app.sftKeyChg2)
			{
				_setSoftLabel(app, 1, gameSystem.sftKeyTbl[app.sftKeyChg2]);
				app.c_menu_return[1] = app.sftKeyChg2;
				app.sftKeyNum2 = app.sftKeyChg2;
			}
			app.sftKeyChg2 = -1;
		}
		if (app.keep_data_chk_start != 0)
		{
			ijyou_soubi_chk(app);
			// have_item_list is rebuilt whenever the check finds it inconsistent.
			if (have_item_list_err_chk(app) != 0)
			{
				have_item_list_init(app);
			}
		}
		execImgCtrl();
		// A deferred dialog is drawn last so it sits on top. Input is cleared again so nothing
		// reaches it through the phase.
		if (dialog_draw_out != 0 && app.dialogFlg != 0)
		{
			app.joy = (app.joyTrg = (app.joyOld = (app.joyCnt = (app.joyCntPad = (app.joyCntPadCnt = (app.joy_wait = (app.joy_mem = (app.joyPad = 0L))))))));
			this.drawDialog(app);
		}
		// Once no dialog remains, the next dialog defaults to blocking mode again.
		if (app.dialogFlg == 0)
		{
			dialog_draw_out = 0;
		}
	}
}
