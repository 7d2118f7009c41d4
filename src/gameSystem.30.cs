/*
 * Draws the field cockpit overlay each frame and turns numbers into display strings.
 * cock_waku_draw first works out from game phase, effect and script flags whether the menu and the
 * cockpit may be drawn. It then fades the cockpit alpha, draws the virtual pad, ad icon and menu
 * icons, and registers their touch areas through sys_key_req. Last, it draws the return or log
 * button chosen by c_menu_return. Two pieces of state carry across frames: rireki_button_draw_cnt
 * counts down so the log button lingers after its trigger ends, and menu_ret_posy_ofs is cleared
 * on exit so it only shifts the return button for one frame.
 */
using System;
using System.IO.Compression;
using System.Text;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using System.Xml.Serialization;

public partial class gameSystem
{

	/// <summary>
	/// When nonzero under pad setting 2, this keeps the pad's alpha from fading below 20.
	/// </summary>
	private static int sys_ana_touch_set_x;

	/// <summary>
	/// Index 0 is No and 1 is Yes; the world-map prompt passes (selAsk + 1) &amp; 1, so selAsk 0
	/// highlights Yes and selAsk 1 highlights No.
	/// </summary>
	private static string[] ask_str = { "No", "Yes" };

	private static string[] e_ask_str = { "No", "Yes" };

	/// <summary>
	/// With mode 1 only the return item for c_menu_return[0] == 3 is drawn in the final button
	/// section; any other mode runs the full return and log button logic.
	/// </summary>
	private void cock_waku_draw(GameLib app, int mode)
	{
		int selectPressed = 0;
		int rirekiDrawn = 0;
		int posX = 0;
		int posY = 0;
		int drawMenu = 1;
		int drawCockpit = 1;
		int shortMenuFlg = 0;
		int showShortMenu = 1;
		// Extra vertical offset added to the return button; it becomes 180 in most phases.
		int retPosOfs = 0;
		int alpha = 100;
		int keyScale = 100;
		int zoom = 100;
		int ofsX = 0;
		int ofsY = 0;
		int ptnWidth = 0;
		int ptnHeight = 0;
		int padAlpha = 100;
		int adZoom = 100;
		int btnType, padDrawn, iconAlpha;
		// The log-button countdown survives only while phase 13 has the script locked or a message
		// waiting; otherwise it is cleared here.
		if (app.gamPha != 13 || (!Scr_lock_chk(app) && app.scr_msg_wait == 0))
		{
			rireki_button_draw_cnt = 0;
		}
		// The offset stays 0 when title_jump is set outside phases 21 and 25, and in phase 41.
		if (app.title_jump == 0 || app.gamPha == 21 || app.gamPha == 25)
		{
			if (app.gamPha != 41)
			{
				retPosOfs = 180;
			}
		}
		// Effect kinds 11, 12 and 14 in the low seven bits, or a pending effect phase, hide only
		// the menu; the cockpit still draws.
		if (app.efe_wait_pha != 0 || (app.efe_draw_flg != 0 && ((app.efe_draw_flg & 127) == 11 || (app.efe_draw_flg & 127) == 12 || (app.efe_draw_flg & 127) == 14)))
		{
			drawMenu = 0;
		}
		else if (app.gamPha == 13 && (app.gchr_flg[app.plyIdx] & 1024) != 0)
		{
			// In phase 13, bit 1024 on the current player character hides both menu and cockpit.
			drawMenu = 0;
			drawCockpit = 0;
		}
		// A forced-event state hides everything except when the return state is the log button
		// (41) or return button (3).
		if (app.scr_flg[66] == 2 || app.auto_eve_chk_set_flg >= 2)
		{
			if (app.c_menu_return[1] != 41 && app.c_menu_return[0] != 3)
			{
				drawMenu = 0;
				drawCockpit = 0;
			}
		}
		set_key_def(app);
		if (app.gamPha != 13 || ((!Scr_lock_chk(app) && app.scr_msg_wait == 0 && app.air_ship_addy == 0 && app.air_ship_obj_x == 0 && app.air_ship_obj_y == 0) || app.scr_hensu[3] == 14 || app.scr_hensu[3] == 15 || app.efe_wait_pha != 0))
		{
			if (shared_data.key_spr_not_draw == 0 && drawCockpit != 0)
			{
				// Cockpit parts draw only when no heal, libra, trap, world-map-return, ask or
				// wipe-out bonus overlay is active and the system-window flags permit it.
				if (app.heal_auto_pha == 0 && app.libra_mode_flg == 0 && app.map_trap_menu_flg == 0 && app.world_map_ret_flg == 0 && app.map_ask_flg == 0 && app.zenmetu_bonus_item_cnt == 0 && (shared_data.syswindow_key_on_wait > 0 || ((shared_data.sys_window_flg & 257) == 0 && (((shared_data.sys_window_flg & 32) == 0 && (shared_data.sys_window_flg & 16) != 0) || (shared_data.sys_window_flg & 47) == 0))))
				{
					// Touching the analog pad skips the wait, so the fade-out below starts at
					// once.
					if (sys_ana_touch_set_flg != 0 && app.cock_half_wait > 0)
					{
						app.cock_half_wait = 0;
					}
					// While the wait is under 20 the alpha drops 10 per frame to a floor of 40,
					// for example 100, 90, ... 40 in six frames; otherwise it climbs 10 per frame
					// back to 100.
					if (app.cock_half_wait < 20)
					{
						if (app.cock_draw_alpha > 40)
						{
							app.cock_draw_alpha -= 10;
						}
						else
						{
							app.cock_draw_alpha = 40;
						}
						alpha = app.cock_draw_alpha;
					}
					else if (app.cock_draw_alpha != 100)
					{
						if (app.cock_draw_alpha < 100)
						{
							app.cock_draw_alpha += 10;
						}
						else
						{
							app.cock_draw_alpha = 100;
						}
						alpha = app.cock_draw_alpha;
					}
					// Scaled by the saved opacity percentage, e.g. alpha 40 with setting 50 gives
					// 20.
					alpha = alpha * app.sys_save[44] / 100;
					// Pad visibility depends on the pad setting: setting 2 fades the pad in as the
					// cockpit fades out, settings 3 and 4 use a fixed 80, any other value hides
					// it.
					switch (app.sys_save[28])
					{
					default:
						padAlpha = 0;
						break;
					case 2:
						if (sys_ana_touch_set_flg != 0)
						{
							// E.g. cockpit alpha 20 gives pad 80; cockpit alpha 100 gives 0,
							// raised to 20 if a touch x is recorded.
							padAlpha = 100 - alpha;
							if (sys_ana_touch_set_x != 0 && padAlpha < 20)
							{
								padAlpha = 20;
							}
						}
						else
						{
							padAlpha = 0;
						}
						break;
					case 3:
					case 4:
						padAlpha = 80;
						break;
					}
					if (padAlpha < 0)
					{
						padAlpha = 0;
					}
					// With the pad invisible the touch-analog state is switched off as well.
					if (padAlpha == 0)
					{
						sys_touch_ana_off();
					}
					btnType = select_btn_typ_get(app);
					// Pad settings 0 and 1 show the select button at a fixed spot.
					if (btnType != 0 && gameLibWork.sys_save[28] <= 1)
					{
						posX = 256;
						posY = 700;
						select_btn_draw(app, btnType, posX, posY, alpha, -1);
					}
					if (app.sys_save[28] > 1 && app.sys_save[31] == 0)
					{
						posX = 236 + shared_data.key_disp_ofs[0].ofsX + screen_ofx;
						posY = 650 + shared_data.key_disp_ofs[0].ofsY;
						zoom = 120;
						padDrawn = 0;
						// A direction sprite is drawn only while the pad is touched or a key
						// direction is set.
						if (sys_ana_touch_set_flg != 0 || shared_data.key_deg != -1)
						{
							// The direction sprite is skipped while an interstitial or banner ad
							// flag is up or input bit 1024 is held.
							if (admob_show_interstitial_flg == 0 && cb_show_interstitial_flg == 0 && map_ad_banner_show_flg == 0 && (app.joyNowTrg & 1024) == 0)
							{
								// Four single bits and the four ORs of neighbouring pairs (65 =
								// 64|1, 129 = 128|1, 136 = 128|8, 72 = 64|8); the match must be
								// exact, so any other combination draws no direction sprite.
								long[] dirFlags = new long[8]
								{
									64L,
									65L,
									1L,
									129L,
									128L,
									136L,
									8L,
									72L
								};
								// Each diagonal shares its sprite with the preceding single
								// direction, so only fonts 4 to 7 are used.
								int[] dirFonts = new int[8]
								{
									4,
									4,
									5,
									5,
									6,
									6,
									7,
									7
								};
								for (int dirIdx = 0; dirIdx < 8; dirIdx++)
								{
									if (shared_data.analog_key_dir_flg == dirFlags[dirIdx])
									{
										int fontIdx = dirFonts[dirIdx];
										SprReqSub(shared_data.sys_tex_font[fontIdx], posX, posY, -1, -1, -1, -1, 0, 0, zoom, zoom, 0, -1, 0, padAlpha, 100);
										// padDrawn is set only for a visible sprite, so an
										// invisible one still lets the base sprite draw below.
										if (padAlpha > 0)
										{
											padDrawn = 1;
										}
										break;
									}
								}
							}
						}
						// Bit 1024 shows the pressed sprite at full alpha in settings below 3 and
						// marks the select button as pressed.
						if ((app.joyNowTrg & 1024) != 0L)
						{
							if (gameLibWork.sys_save[28] < 3)
							{
								SprReqSub(shared_data.sys_tex_font[3], posX, posY, -1, -1, -1, -1, 0, 0, zoom, zoom, 0, -1, 0, 100, 100);
							}
							selectPressed = 1;
							padDrawn = 1;
						}
						// Settings 3 and 4 always enter this branch and draw at full alpha next to
						// the touch point; lower settings draw the base sprite only when nothing
						// else was drawn.
						if (padDrawn == 0 || gameLibWork.sys_save[28] > 2)
						{
							if (gameLibWork.sys_save[28] < 3)
							{
								SprReqSub(shared_data.sys_tex_font[2], posX, posY, -1, -1, -1, -1, 0, 0, zoom, zoom, 0, -1, 0, padAlpha, 100);
							}
							else
							{
								int sys_image_size = get_sys_image_size(2, 0);
								set_key_def(app);
								if (padDrawn == 0 || selectPressed != 0)
								{
									SprReqSub(shared_data.sys_tex_font[2], posX, posY, -1, -1, -1, -1, 0, 0, zoom, zoom, 0, -1, 0, 100, 100);
								}
								// Setting 3 places the select button right of the touch point,
								// setting 4 left; in both the y is the touch y minus 58 minus
								// screen_ofy.
								if (gameLibWork.sys_save[28] == 3)
								{
									select_btn_draw(app, 1, 40 + sys_ana_touch_set_x + (sys_image_size + 16) / 2 + 48 + 16 - 16, sys_ana_touch_set_y - 160 + 102 - screen_ofy, 100, 0);
								}
								else
								{
									select_btn_draw(app, 1, -40 + sys_ana_touch_set_x - sys_image_size - 6 - (sys_image_size + 16) / 2 + 34 - 32 + 16 + 10, sys_ana_touch_set_y - 160 + 102 - screen_ofy, 100, 0);
								}
								// The second draw with last argument 1 adds the pressed look over
								// the normal button.
								if (selectPressed != 0)
								{
									if (gameLibWork.sys_save[28] == 3)
									{
										select_btn_draw(app, 1, 40 + sys_ana_touch_set_x + (sys_image_size + 16) / 2 + 48 + 16 - 16, sys_ana_touch_set_y - 160 + 102 - screen_ofy, 100, 1);
									}
									else
									{
										select_btn_draw(app, 1, -40 + sys_ana_touch_set_x - sys_image_size - 6 - (sys_image_size + 16) / 2 + 34 - 32 + 16 + 10, sys_ana_touch_set_y - 160 + 102 - screen_ofy, 100, 1);
									}
								}
							}
						}
					}
					// From here on only setting 2 can keep a nonzero pad alpha, so the short-menu
					// check below reacts only to that fading pad.
					if (app.sys_save[28] != 2)
					{
						padAlpha = 0;
					}
					// Next to another character, the select button is shown and key area 10 is
					// widened by 40 pixels in each dimension.
					if (gchr_rinsetu_idx != -1)
					{
						posX = 256;
						posY = 700;
						select_btn_draw(app, 1, posX, posY, alpha, -1);
						keyScale = 100;
						posX = 236;
						posY = 680;
						sys_key_req(10, posX, posY, (get_sys_image_size(0, 0) + 40) * keyScale / 100, (get_sys_image_size(0, 1) + 40) * keyScale / 100, 1, 2);
					}
					// Settings 3 and 4 pin the cockpit to full opacity, also resetting the stored
					// fade value.
					if (app.sys_save[28] > 2)
					{
						alpha = 100;
						app.cock_draw_alpha = 100;
					}
					if (app.sys_save[70] != 0 && !ad_disable_chk())
					{
						posX = 12;
						posY = 15;
						if (app.sys_save[148] != 0)
						{
							// sys_save[148] mirrors left-side icons to the right; this one moves
							// 480, the menu icons below move 522.
							posX += 480;
						}
						if (shared_data.crack_flg == 0)
						{
							sys_key_req(15, posX - 20, posY - 10, 110, 90, 1, 2);
							icase_joy_act_req(108, 0);
						}
						// While held, the icon grows to 120% and the offset recentres it; a
						// 100-pixel-wide pattern gives ofsX = (100 - 120) / 2 = -10.
						if ((app.joy & key_idx_flg_tbl[15]) != 0L)
						{
							adZoom = 120;
							ptnWidth = get_ptn_width(app, 442);
							ptnHeight = get_ptn_height(app, 442);
							ofsX = (ptnWidth - ptnWidth * adZoom / 100) / 2;
							ofsY = (ptnHeight - ptnHeight * adZoom / 100) / 2;
						}
						draw_ptn_sub2(app, 442, posX + ofsX, posY + ofsY, adZoom, adZoom, 0, alpha, 100, 0, 0, 0, 0, 0, 0);
					}
					if (drawMenu != 0)
					{
						// Movement keys, a visible setting-2 pad, or a touch or move target in
						// settings 0 and 1 hide the short menu, unless the menu is open or one of
						// the listed keys is held or triggered.
						if ((app.joy & 201L) != 0L || padAlpha != 0 || (app.sys_save[28] <= 1 && (touch_pos_x[0] != -1 || app.ply_next_pos_x != -1 || app.ply_next_pos_y != -1)))
						{
							if (app.menu_open_flg == 0 && (app.joy & 256) == 0L && (app.joyTrg & 256) == 0L && (app.joy & 512) == 0L && (app.joyTrg & 512) == 0L && (app.joy & 68719476736L) == 0L && (app.joyTrg & 68719476736L) == 0L && (app.joy & 17179869184L) == 0L && (app.joyTrg & 17179869184L) == 0L && (app.joy & 137438953472L) == 0L && (app.joyTrg & 137438953472L) == 0L)
							{
								showShortMenu = 0;
								app.menu_open_flg = 0;
							}
							if (padAlpha != 0)
							{
								showShortMenu = 0;
								app.menu_open_flg = 0;
							}
						}
						// While closed, the short-menu icon waits out short_menu_dis: hiding
						// resets it to 4 and each shown frame counts it down, so it reappears on
						// the fourth visible frame.
						if (app.menu_open_flg == 0)
						{
							if (showShortMenu != 0)
							{
								if (app.gamPha != 34 && app.mnuFlg == 0)
								{
									if (app.short_menu_dis > 0)
									{
										app.short_menu_dis--;
									}
									if (app.short_menu_dis == 0)
									{
										posX = 16;
										if (app.sys_save[148] != 0)
										{
											posX += 522;
										}
										window_draw(app, posX - 5, 469, 96, 162, 4, 0, alpha);
										window_draw(app, posX, 474, 85, 38, 4, 3, alpha);
										// sysTim / 10 % 2 alternates 0 and 1 every 10 ticks,
										// bobbing the icon between y 482 and 481.
										draw_ptn_sub2(app, 142, posX + 26, 694 - app.sysTim / 10 % 2 + -212, 120, 120, 0, alpha, 100, 0, 0, 0, 0, 0, 0);
										sys_key_req(9, posX, 474, 86, 38, 1, 2);
									}
								}
								else
								{
									app.short_menu_dis = 4;
								}
							}
							else
							{
								app.short_menu_dis = 4;
							}
						}
						else
						{
							// The open menu draws a tall panel and its close icon at full opacity
							// regardless of the fade.
							posX = 16;
							posY = 168;
							if (app.sys_save[148] != 0)
							{
								posX += 522;
							}
							window_draw(app, posX - 5, posY - 21, 96, 498, 4, 0, 100);
							window_draw(app, posX, posY - 30, 86, 38, 4, 3, 100);
							draw_ptn_sub2(app, 141, posX + 26, posY - 25 + 3 + app.sysTim / 10 % 2, 120, 120, 0, 100, 100, 0, 0, 0, 0, 0, 0);
							sys_key_req(36, posX, posY - 30, 86, 38, 1, 2);
						}
						// The item shortcut shows only with the menu open, no script flag 15, no
						// battle jump and its option enabled.
						if (app.scr_flg[15] == 0 && app.btl_jump == 0 && app.sys_save[55] != 0 && app.menu_open_flg > 0)
						{
							posX = 26;
							posY = 220;
							if (app.sys_save[148] != 0)
							{
								posX += 522;
							}
							menu_ckpt_item_draw(app, 2, posX, posY, 3, 0, 16);
							icase_joy_act_req(106, 0);
						}
						if (app.sys_save[29] != 0 && app.menu_open_flg > 0)
						{
							posX = 26;
							posY = 384;
							iconAlpha = 100;
							if (app.sys_save[148] != 0)
							{
								posX += 522;
							}
							zoom = 100;
							ofsX = 0;
							ofsY = 0;
							// iconAlpha is always 100 here, so only key 17 decides the enlarged
							// look.
							if ((app.joy & key_idx_flg_tbl[17]) != 0L && iconAlpha == 100)
							{
								zoom = 120;
								ptnWidth = get_ptn_width(app, 479);
								ptnHeight = get_ptn_height(app, 479);
								ofsX = (ptnWidth - ptnWidth * zoom / 100) / 2;
								ofsY = (ptnHeight - ptnHeight * zoom / 100) / 2;
							}
							window_draw(app, posX + ofsX, posY + ofsY, 66 * zoom / 100, 68 * zoom / 100, 4, 1, alpha);
							draw_ptn_sub2(app, 479, posX + 8 + ofsX, posY + 8 + ofsY, zoom, zoom, 0, alpha, iconAlpha, 0, 0, 0, 0, 0, 0);
							sys_key_req(17, posX - 14, posY - 5, 94, 78, 1, 2);
						}
						// The pad-change control follows the same countdown as the short-menu
						// icon.
						if (app.short_menu_dis == 0)
						{
							pad_chg_draw(app, alpha);
						}
					}
					// Records that the short menu was not suppressed this frame; checked after the
					// cockpit block.
					if (showShortMenu != 0)
					{
						shortMenuFlg = 1;
					}
				}
				// Phase 1 asks whether to heal; phases 2 to 4 show a result, and key 18 covers the
				// whole screen so any tap continues.
				if (app.heal_auto_pha != 0)
				{
					__setColor(app, 16777215);
					if (app.heal_auto_pha == 1)
					{
						if (japan)
						{
							sel_window_draw(app, 0, 256, menu_sel_str_tbl[5], menu_sel_ans_str_tbl[5], 2, app.selAsk, 18, 0, 0);
						}
						else
						{
							sel_window_draw(app, 0, 256, e_menu_sel_str_tbl[5], e_menu_sel_ans_str_tbl[5], 2, app.selAsk, 18, 0, 0);
						}
					}
					else
					{
						window_draw(app, 0, 256, 640, 284, 1, 0, 100);
						setShadowColor(app, 0);
						if (japan)
						{
							if (app.heal_auto_pha == 2)
							{
								drawString_sub(app, "ＨＰを回復しました。", 320, 385, 9);
							}
							else if (app.heal_auto_pha == 3)
							{
								drawString_sub(app, "全員のＨＰはすでに最大値です！", 320, 385, 9);
							}
							else if (app.heal_auto_pha == 4)
							{
								drawString_sub(app, "回復魔法を使用できるキャラクターがいません！", 320, 385, 9);
							}
						}
						else if (app.heal_auto_pha == 2)
						{
							drawString_sub(app, "HP restored!", 320, 385, 9);
						}
						else if (app.heal_auto_pha == 3)
						{
							drawString_sub(app, "The party's HP is already full!", 320, 385, 9);
						}
						else if (app.heal_auto_pha == 4)
						{
							drawString_sub(app, "No one with HP restoring magic in the party!", 320, 385, 9);
						}
						// The arrow cycles through 5 frames, advancing every 4 ticks.
						draw_ptn(app, 204, 600, 510 + app.sysTim / 4 % 5);
						sys_key_req(18, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
					}
				}
				if (app.world_map_ret_flg == 1)
				{
					__setColor(app, 16777215);
					string[] askStr = new string[2];
					if (japan)
					{
						// Script variable 299 equal to 1 selects the leave wording instead of
						// returning to map selection.
						if (app.scr_hensu[299] == 1)
						{
							askStr[0] = "外に出ますか？";
							askStr[1] = "";
						}
						else
						{
							askStr[0] = "マップ選択に戻りますか？";
							askStr[1] = "";
						}
						sel_window_draw(app, 8, 205, askStr, ask_str, 2, app.selAsk + 1 & 1, 19, 1, 0);
					}
					else
					{
						if (app.scr_hensu[299] == 1)
						{
							askStr[0] = "Leave?";
							askStr[1] = "";
						}
						else
						{
							askStr[0] = "Return to destination selection?";
							askStr[1] = "";
						}
						sel_window_draw(app, 8, 205, askStr, e_ask_str, 2, app.selAsk + 1 & 1, 19, 1, 0);
					}
				}
			}
		}
		// When the short menu was suppressed, return state 2 or menu state 5 also hides the
		// buttons drawn below.
		if (shortMenuFlg == 0 && (app.c_menu_return[0] == 2 || app.c_menu_return[1] == 5))
		{
			drawMenu = 0;
		}
		if (drawMenu != 0 && app.air_ship_addy == 0 && app.air_ship_obj_x == 0 && app.air_ship_obj_y == 0)
		{
			if ((!Scr_lock_chk(app) && app.scr_msg_wait == 0) || (app.scr_hensu[3] != 26 && app.scr_hensu[3] != 27))
			{
				if (mode == 1)
				{
					if (app.c_menu_return[0] != 0 && app.c_menu_return[0] == 3)
					{
						rireki_button_draw_cnt = 0;
						// x is 0 or 568 from sys_save[149]; y is 764 when the offset is 180 and
						// 584 when it is 0, plus menu_ret_posy_ofs.
						menu_ckpt_item_draw(app, 0, app.sys_save[149] * 568, 108 + retPosOfs + 476 + app.menu_ret_posy_ofs, 0, 0, 8);
					}
				}
				else
				{
					if (app.c_menu_return[0] != 0)
					{
						// Phase 34 without the menu flag uses the alternate branch, drawing state
						// 0 and placing item 1 near the screen corner.
						if (app.gamPha != 34 || app.mnuFlg != 0)
						{
							if (app.c_menu_return[0] == 3)
							{
								rireki_button_draw_cnt = 0;
								menu_ckpt_item_draw(app, 0, app.sys_save[149] * 568, 108 + retPosOfs + 476 + app.menu_ret_posy_ofs, 2, 0, 8);
							}
							else if (app.c_menu_return[0] == 2 && twitter_req_stat == 0)
							{
								posX = 26;
								posY = 548;
								if (app.short_menu_dis == 0)
								{
									if (app.sys_save[148] != 0)
									{
										posX += 522;
									}
									menu_ckpt_item_draw(app, 1, posX, posY, 2, 0, 8);
								}
							}
							else if (app.c_menu_return[0] == 4)
							{
								menu_ckpt_item_draw(app, 0, app.sys_save[149] * 568, 108 + retPosOfs + 476 + app.menu_ret_posy_ofs, 0, 0, 8);
							}
							else if (app.c_menu_return[0] == 9)
							{
								menu_ckpt_item_draw(app, 3, app.sys_save[149] * 568, 108 + retPosOfs + 476 + app.menu_ret_posy_ofs, 2, 0, 8);
							}
							else if (app.c_menu_return[0] == 17)
							{
								// Double-tap detection is set up once, then the skip hint is drawn
								// every frame.
								if (!double_touch_chk_flg)
								{
									double_touch_init(true);
								}
								__setColor(app, 16777215);
								if (japan)
								{
									_drawString("ダブルタップでスキップ", 340, 6 - screen_ofy);
								}
								else
								{
									_drawString("Double tap to skip", 340, 6 - screen_ofy);
								}
							}
						}
						else if (app.c_menu_return[0] == 3)
						{
							rireki_button_draw_cnt = 0;
							menu_ckpt_item_draw(app, 0, app.sys_save[149] * 568, 108 + retPosOfs + 476 + app.menu_ret_posy_ofs, 0, 0, 8);
						}
						else if (app.c_menu_return[0] == 2)
						{
							rireki_button_draw_cnt = 0;
							if (app.short_menu_dis == 0)
							{
								menu_ckpt_item_draw(app, 1, 10 - screen_ofx, 4 - screen_ofy, 0, 0, 8);
							}
						}
						else if (app.c_menu_return[0] == 4)
						{
							rireki_button_draw_cnt = 0;
							menu_ckpt_item_draw(app, 0, app.sys_save[149] * 568, 108 + retPosOfs + 476 + app.menu_ret_posy_ofs, 0, 0, 8);
						}
					}
					if (app.c_menu_return[1] != 0)
					{
						if (app.c_menu_return[1] == 5 && app.menu_open_flg > 0)
						{
							if (app.sys_save[56] != 0)
							{
								posX = 26;
								posY = 302;
								if (app.sys_save[148] != 0)
								{
									posX += 522;
								}
								menu_ckpt_item_draw(app, 35, posX, posY, 3, 0, 9);
								icase_joy_act_req(105, 0);
							}
						}
						else if (app.c_menu_return[1] == 41)
						{
							// rirekiDrawn stops the countdown block below from drawing the log
							// button a second time this frame.
							rirekiDrawn = 1;
							if (app.top_msg_flg == 0 && rireki_enable_flg != 0)
							{
								// Keeps the log button on screen for 50 more frames after this
								// state ends.
								rireki_button_draw_cnt = 50;
								menu_ckpt_item_draw(app, 5, 15 - screen_ofx, 700, 3, 0, 9);
							}
						}
						else if (app.c_menu_return[1] == 6)
						{
							menu_ckpt_item_draw(app, 7, 685, 18, 3, 0, 9);
						}
						else if (app.c_menu_return[1] == 16)
						{
							rireki_button_draw_cnt = 0;
							menu_ckpt_item_draw(app, 0, 685, 18, 3, 0, 9);
						}
					}
				}
			}
		}
		// Any pending input count cancels the lingering log button at once.
		if (rireki_button_draw_cnt > 0)
		{
			rireki_button_draw_cnt--;
			if (app.uin_cnt_copy != 0 || app.uin_cnt != 0)
			{
				rireki_button_draw_cnt = 0;
			}
			else if (rirekiDrawn == 0 && rireki_enable_flg != 0 && app.top_msg_flg == 0)
			{
				menu_ckpt_item_draw(app, 5, 15 - screen_ofx, 700, 3, 0, 0);
			}
		}
		// Callers must set this offset again each frame for it to take effect.
		app.menu_ret_posy_ofs = 0;
	}

	/// <summary>
	/// Builds the number from its lowest digit up, looking each digit up in a glyph table, and
	/// stops only when the value is used up and zketa padding digits are done; 7 with zketa 3 gives
	/// three glyphs 0, 0, 7, while 1234 with zketa 2 still gives all four digits.
	/// </summary>
	private string get_str_large_num(GameLib app, int data, int zketa)
	{
		int digit = 0;
		int minus = 0;
		StringBuilder stringBuilder = new StringBuilder();
		if (data < 0)
		{
			minus = 1;
			data *= -1;
		}
		do
		{
			digit = data % 10;
			data /= 10;
			if (japan)
			{
				stringBuilder.Insert(0, num_str_large[digit]);
			}
			else
			{
				stringBuilder.Insert(0, e_num_str_large[digit]);
			}
			if (zketa != 0)
			{
				zketa--;
			}
		}
		while (data != 0 || zketa != 0);
		if (minus != 0)
		{
			if (japan)
			{
				stringBuilder.Insert(0, "－");
			}
			else
			{
				stringBuilder.Insert(0, "-");
			}
		}
		return stringBuilder.ToString();
	}

	/// <summary>
	/// Same digit loop with plain ASCII digits; -5 with zketa 2 gives "-05", since the sign is
	/// added after padding.
	/// </summary>
	private string get_str_small_num(GameLib app, int data, int zketa)
	{
		int digit = 0;
		int minus = 0;
		StringBuilder stringBuilder = new StringBuilder();
		if (data < 0)
		{
			minus = 1;
			data *= -1;
		}
		do
		{
			digit = data % 10;
			data /= 10;
			stringBuilder.Insert(0, "" + digit);
			if (zketa != 0)
			{
				zketa--;
			}
		}
		while (data != 0 || zketa != 0);
		if (minus != 0)
		{
			stringBuilder.Insert(0, "-");
		}
		return stringBuilder.ToString();
	}

	/// <summary>
	/// Long version of the glyph formatter; it adds no sign.
	/// </summary>
	private string get_str_large_numL(GameLib app, long data, int zketa)
	{
		long digit = 0L;
		StringBuilder stringBuilder = new StringBuilder();
		do
		{
			digit = data % 10;
			data /= 10;
			if (japan)
			{
				stringBuilder.Insert(0, num_str_large[digit]);
			}
			else
			{
				stringBuilder.Insert(0, e_num_str_large[digit]);
			}
			if (zketa != 0)
			{
				zketa--;
			}
		}
		while (data != 0L || zketa != 0);
		return stringBuilder.ToString();
	}

	/// <summary>
	/// Returns the decimal digit count, capped at 6: 0 gives 1, 100 gives 3, 5000000 gives 6, and
	/// any negative value gives 1.
	/// </summary>
	private int get_num_keta(GameLib app, int data)
	{
		int[] limits = new int[6] { 9, 99, 999, 9999, 99999, 999999 };
		int i = 0;
		for (; i < limits.Length - 1 && data > limits[i]; i++)
		{
		}
		return i + 1;
	}
}
