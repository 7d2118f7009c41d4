public partial class gameSystem {

    /// <summary>
    /// Draws one frame's layers in a fixed order, each gated by a bit of flg, and returns the bits
    /// of the sections it handled plus whatever ended up in app.clrDrw. Several sections clear bits
    /// from the local flg, most often 0x0008 for the message window, so that later sections are
    /// skipped. The script-message section ORs app.cptDrw into flg, which can switch on the
    /// sections after it. Because flg is a copy, none of these changes reach the caller except
    /// through ret.
    /// </summary>
    int cock_wrt(GameLib app, int flg) {
        // ret collects one bit per handled section; for most sections the bit is set even when the
        // section's inner conditions drew nothing.
        int ret = 0;
        // ofs is only used in the shop totals block, where 4 moves the total line down in the
        // charged-item and money cases.
        int ofs = 0;
        // e is a loop counter reused by every loop; p holds a slot index, a portrait variant or a
        // clamped gauge value depending on the section; sel is the cursor handed to the selection
        // windows, -1 when max_use_flg is 2.
        int e, ii, p, sel, rgb;
        string str;

        /*** 描画を行ったかどうかをクリアします ***/
        app.clrDrw = 0;
        // Reset on every call; this method itself never sets it back to true.
        app.draw_name_flg = false;

        // Bit 0x0001 has no drawing of its own here; it is only echoed back in ret.
        if ((flg & 0x0001) != 0) {
            ret |= 0x0001;
        }

        /*** ＨＰ表示ウィンドウ描画 ***/
        if ((flg & 0x0002) != 0) {
            // 戦闘中はウィンドウを表示しない
            if (app.gamPha == KEY_DIR_20 || app.gamPha == KEY_DIR_ALL || app.gamPha == KEY_DIR_MAX) {
                // Even in the phases tested above, the HP window is left out while a battle result
                // is showing, when btl_jump is 1, or once btl_end_flg is set.
                if (app.btl_result_flg == false && app.btl_jump != 1
                 && app.btl_end_flg == false) {
                    // メインウィンドウを描画
                    window_draw(app, 0, 536, 640, 138, 1, 0, 100);

                    for (e = 0; e < 3; e++) {
                        // Three separator bars at y 560, 560 + KEY_DIR_18 and 560 + 2 *
                        // KEY_DIR_18; the x scale 628 / pattern width stretches pattern 310 to 628
                        // px whatever its source width, e.g. a 157 px pattern is drawn at scale
                        // 4.0.
                        draw_ptn_sub2f(app, 310, 6, 560 + e * KEY_DIR_18, 628.0f / get_ptn_width(app, 310), 1.0f, 0, 100, 100, 0, 0, 0, 0, 0, 0);
                    }
                    // プレイヤー情報
                    ply_stat_one_draw_sub(app, 0, 538, 1);
                    // プレイヤー情報バー減衰用カウンタ
                    if (app.draw_stat_str_chg_tim != 0) {
                        // Counts down once per call and holds at 0.
                        app.draw_stat_str_chg_tim--;
                    }
                }
            }

            // When the bit that runs menu_exec (KEY_DIR_2) is also requested, the message window
            // bit 0x0008 is taken out of flg, so the message window section later in this call is
            // skipped unless scr_msg_win_put_flg forces it, yet 0x0008 is still reported in ret.
            if ((flg & KEY_DIR_2) != 0) {
                flg &= ~0x0008;
                ret |= 0x0008;
            }

            ret |= 0x0002;
        }

        /*** プレイヤー枠 ***/
        if ((flg & SYS_KEY_BUTTON_MOVE_END) != 0) {
            // scr_msg_code_set runs every time this bit is requested, before the effect check
            // below.
            scr_msg_code_set(app);
            // Only the low seven bits of efe_draw_flg are compared, so bit 0x80 does not affect
            // the match; that bit is tested on its own in the system-text section.
            if ((app.efe_draw_flg & 127) == 2
             || (app.efe_draw_flg & 127) == 3
             || (app.efe_draw_flg & 127) == 1
             || (app.efe_draw_flg & 127) == 14
             || (app.efe_draw_flg & 127) == KEY_DIR_SC_DN
             || (app.efe_draw_flg & 127) == KEY_DIR_2
             || (app.efe_draw_flg & 127) == KEY_DIR_1
               ) {
                // For a matching effect code the message window bit is dropped from flg until
                // mov_next_flg becomes true; the script text and name sections below still run
                // because they test SYS_KEY_BUTTON_MOVE_END, not 0x0008.
                if (app.mov_next_flg == false) {
                    // 動作監視中はプレイヤー枠を描画しない
                    flg &= ~0x0008;
                }
            }

            ret |= SYS_KEY_BUTTON_MOVE_END;
        }

        /*** 半透明 ***/
        if (app.scr_flg[KEY_DIR_MAX] != 0) {
            // The tinted overlay is drawn only in the gamPha values KEY_DIR_SC_DN and KEY_DIR_26,
            // with no menu open and bit 0x00001000 of cptDrw clear.
            if (app.gamPha == KEY_DIR_SC_DN || app.gamPha == KEY_DIR_26) {
                if (app.mnuFlg == 0 && (app.cptDrw & 0x00001000) == 0) {
                    // scr_flg[KEY_DIR_MAX] is both switch and mode: 0 disables the overlay, and
                    // any other value n sets alpha_mode to n - 1, e.g. 1 gives alpha_mode 0.
                    shared_data.alpha_mode = (sbyte)(app.scr_flg[KEY_DIR_MAX] - 1);

                    // The overlay colour comes from script variable 262; its low byte, bits 8 to
                    // 15 and the byte at shift KEY_DIR_2 are repacked at the same positions.
                    rgb = sint_get(app, app.scr_hensu, 262);
                    // The alpha byte is scr_flg[USER_KEY_BUTTON_MAX] read as a percentage and
                    // scaled to 0 to 255, e.g. 50 becomes 50 * 255 / 100 = 127, and it is placed
                    // at shift KEY_DIR_10.
                    fillRectRGB(0, 0, 640, 960, (rgb & 0xff) | ((rgb >> 8 & 0xff) << 8) | ((rgb >> KEY_DIR_2 & 0xff) << KEY_DIR_2) | ((app.scr_flg[USER_KEY_BUTTON_MAX] * 255 / 100 & 0xff) << KEY_DIR_10), 0, 1);
                    // A fade runs while data_FlgHalfDrawAlphaWait is above 0, one step per call;
                    // the percentage is the accumulator Work divided by 4096, so Work carries 12
                    // fraction bits. Example: Work 0 with Add 40960 gives 10, 20, 30 over three
                    // calls.
                    if (app.data_FlgHalfDrawAlphaWait > 0) {
                        // On the last step the percentage is set straight to the target
                        // data_FlgHalfDrawAlphaObj, dropping any rounding left in the accumulator,
                        // and a target of 0 also turns the overlay off.
                        if (app.data_FlgHalfDrawAlphaWait == 1) {
                            app.scr_flg[USER_KEY_BUTTON_MAX] = (sbyte)app.data_FlgHalfDrawAlphaObj;
                            if (app.scr_flg[USER_KEY_BUTTON_MAX] == 0) {
                                app.scr_flg[KEY_DIR_MAX] = 0;
                            }
                        } else {
                            app.data_FlgHalfDrawAlphaWork += app.data_FlgHalfDrawAlphaAdd;
                            // The cast truncates toward zero, e.g. Work 43008 is 10.5 and is
                            // stored as 10.
                            app.scr_flg[USER_KEY_BUTTON_MAX] = (sbyte)(app.data_FlgHalfDrawAlphaWork / 4096f);
                        }
                        app.data_FlgHalfDrawAlphaWait--;
                    }

                    // alpha_mode is non-zero only for the fill above and is put back to 0 before
                    // i3d_flush.
                    shared_data.alpha_mode = 0;
                    i3d_flush(app);

                    // The mini map is drawn over the overlay only with no menu open, Scr_lock_chk
                    // false, no script message wait pending and script variable 301 at 0.
                    if (app.mnuFlg == 0 && Scr_lock_chk(app) == false && app.scr_msg_wait == 0 && app.scr_hensu[301] == 0) {
                        mini_map_draw(app);
                    }
                }
            }
        }

        /*** 半透明ホワイト ***/
        if (app.scr_flg[59] == 2 || app.scr_flg[59] == 4) {
            if (app.gamPha == KEY_DIR_SC_DN || app.gamPha == KEY_DIR_26) {
                if (app.mnuFlg == 0) {
                    if (app.scr_flg[59] == 2) {
                        __setColor(app, 0x000000);
                    } else {
                        __setColor(app, 0xffffff);
                    }
                    _fillRect(0, 0, 640, 960);
                }
            }
        }

        /*** 課金アイテムメニュー ***/
        if ((flg & 0x04000000) != 0) {
            // 0x0400, 0x0020 and 0x0008 are taken out of flg before it is passed on, so
            // kakin_menu_draw sees them cleared and the message window section later in this call
            // is skipped unless scr_msg_win_put_flg is set.
            flg &= ~(0x0400 | 0x0020 | 0x0008);
            kakin_menu_draw(app, flg);
            ret |= 0x04000000;
        }

        /*** メインメニュー描画 ***/
        if ((flg & KEY_DIR_18) != 0) {
            // The main menu is skipped while kakin_shop_flg is non-zero, and then its bit is not
            // reported in ret.
            if (app.kakin_shop_flg == 0) {
                menu_main_draw(app, 0, flg);
                // When KEY_DIR_2 is also set, the main-menu bit is left out of ret and only
                // KEY_DIR_2 is reported, by the next section.
                if ((flg & KEY_DIR_2) == 0) {
                    ret |= KEY_DIR_18;
                }
            }
        }

        /*** メニュー実行（メインメニュー） ***/
        if ((flg & KEY_DIR_2) != 0) {
            // menu_exec runs right after menu_main_draw in the same call, so its drawing comes
            // after the main menu.
            menu_exec(app, 1);
            ret |= KEY_DIR_2;
        }

        /*** テロップ描画 ***/
        if ((flg & 0x10002080) != 0) {

            // Top edge of the 616 by 518 frame of the character-select panel; every text and gauge
            // in that panel is placed relative to it, e.g. the title line at 288 + KEY_DIR_2.
            int kakin_str_y = 288;

            // Four exclusive telops in priority order: a non-zero use_item_wait_cnt wins over
            // everything, then item_use_mode 6 or 2 asks yes or no, then bit 0x10000000 picks the
            // generation screen or party list, and anything else shows the character-select panel.
            if (app.use_item_wait_cnt != 0) {
                /*** アイテム使用時テロップ ***/

                // テロップ下地
                fillRectRGB(0, 0, 640, 960, 0x7F000000, 0, 1);
                window_draw(app, 0, SYS_KEY_BUTTON_ON, 640, 284, 1, 0, 100);

                setFont(0, KEY_DIR_18);
                __setColor(app, 0xff432e);
                setShadowColor(app, 0);
                // item_use_mode 1 and 2 report the item at use_item_num as used up; every other
                // mode reports running out of MP.
                if (japan) {
                    if (app.item_use_mode == 1 || app.item_use_mode == 2) {
                        str = item_nam_tbl[app.use_item_num] + "を使い切りました｡";
                    } else {
                        str = "ＭＰが足りなくなりました。";
                    }
                } else {
                    if (app.item_use_mode == 1 || app.item_use_mode == 2) {
                        str = e_item_nam_tbl[app.use_item_num] + " used up.";
                    } else {
                        str = "Insufficient MP.";
                    }
                }
                drawString_sub(app, str, 320, 382, 9);

                // Pattern 204 bobs vertically: (sysTim / 4) % 5 steps through 0 to 4 and changes
                // every fourth tick, e.g. sysTim 37 gives 9 % 5 = 4, so it sits at y 503.
                draw_ptn(app, 204, 596, 499 + (app.sysTim / 4) % 5);
                // The key request covers the whole screen shifted by the scroll offsets, so a tap
                // anywhere answers the telop.
                sys_key_req(KEY_DIR_1, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);

                setFont(0, KEY_DIR_10);
            } else if (app.item_use_mode == 6 || app.item_use_mode == 2) {

                // The backdrop and yes/no window are only drawn while dialogFlg is 0.
                if (app.dialogFlg == 0) {
                    /*** アイテム使用時ｙ/ｎテロップ ***/

                    // テロップ下地
                    fillRectRGB(0, 0, 640, 960, 0x7F000000, 0, 1);

                    // ｙｎ確認ウィンドウ
                    sel = app.selUse;
                    // (sel + 1) & 1 flips the cursor for the window: selUse 0 becomes 1, 1 becomes
                    // 0, and the -1 set here becomes 0.
                    if (app.max_use_flg == 2) { // キーなし
                        sel = -1;
                    }

                    if (japan) {
                        if (app.item_use_mode == 2) {
                            // For item_use_mode 2, an item whose data column 2 equals
                            // KEY_DIR_ASTER or 85 takes question entry KEY_DIR_SC_UP; every other
                            // case takes entry 11. The English branch mirrors this with the e_
                            // tables.
                            if (item_dat_tbl[app.use_item_num][2] == KEY_DIR_ASTER || item_dat_tbl[app.use_item_num][2] == 85) {
                                sel_window_draw(app, 0, SYS_KEY_BUTTON_ON, menu_sel_str_tbl[KEY_DIR_SC_UP], menu_sel_ans_str_tbl[KEY_DIR_SC_UP], 2, (sel + 1) & 1, KEY_DIR_1, 1, 0);
                            } else {
                                sel_window_draw(app, 0, SYS_KEY_BUTTON_ON, menu_sel_str_tbl[11], menu_sel_ans_str_tbl[11], 2, (sel + 1) & 1, KEY_DIR_1, 1, 0);
                            }
                        } else {
                            sel_window_draw(app, 0, SYS_KEY_BUTTON_ON, menu_sel_str_tbl[11], menu_sel_ans_str_tbl[11], 2, (sel + 1) & 1, KEY_DIR_1, 1, 0);
                        }
                    } else {
                        if (app.item_use_mode == 2) {
                            if (item_dat_tbl[app.use_item_num][2] == KEY_DIR_ASTER || item_dat_tbl[app.use_item_num][2] == 85) {
                                sel_window_draw(app, 0, SYS_KEY_BUTTON_ON, e_menu_sel_str_tbl[KEY_DIR_SC_UP], e_menu_sel_ans_str_tbl[KEY_DIR_SC_UP], 2, (sel + 1) & 1, KEY_DIR_1, 1, 0);
                            } else {
                                sel_window_draw(app, 0, SYS_KEY_BUTTON_ON, e_menu_sel_str_tbl[11], e_menu_sel_ans_str_tbl[11], 2, (sel + 1) & 1, KEY_DIR_1, 1, 0);
                            }
                        } else {
                            sel_window_draw(app, 0, SYS_KEY_BUTTON_ON, e_menu_sel_str_tbl[11], e_menu_sel_ans_str_tbl[11], 2, (sel + 1) & 1, KEY_DIR_1, 1, 0);
                        }
                    }
                }
            } else if ((flg & 0x10000000) != 0) {

                // A non-zero genFlg is used as a 1-based character number: it picks row genFlg - 1
                // of pre_response_tbl and offset genFlg - 1 into the script variables at
                // KEY_DIR_25.
                if (app.genFlg != 0) {
                    /*** 世代交代 ***/
                    window_draw(app, 8, 205, 944, 230, 8, 10, 100);

                    // The portrait variant follows the sign of selOpt: positive gives 3, negative
                    // 1, zero 0.
                    p = 0;
                    if (app.selOpt > 0) {
                        p = 3;        // 色変更
                    } else if (app.selOpt < 0) {
                        p = 1;
                    }
                    menu_bup_draw_sub(app, 14, 211, app.genFlg, 5, p, 0, 0, -1);

                    // テキスト
                    __setColor(app, 0xffffff);
                    setShadowColor(app, 0);
                    // The character's name heads the text, followed by two response lines.
                    drawString_sub(app, get_chr_name(app, app.genFlg), 281, 250, 8);

                    for (e = 0; e < 2; e++) {
                        // Each selOptSta value owns two consecutive text lines at columns
                        // (selOptSta << 1) and the one after, e.g. selOptSta 2 reads columns 4 and
                        // 5.
                        drawString_sub(app, get_pname_chg(app, pre_response_tbl[app.genFlg - 1][(app.selOptSta << 1) + e]), 281, 284 + e * KEY_DIR_20, 8);
                    }

                    draw_ptn(app, 212, 282, 356);
                    draw_ptn(app, 213, 468, 356);
                    // The shown value is the stored value plus the pending change genCnt, clamped
                    // to 0 to 100 before it is drawn against a maximum of 100, e.g. 95 + 10 shows
                    // 100 and 3 - 8 shows 0.
                    p = app.scr_hensu[KEY_DIR_25 + app.genFlg - 1] + app.genCnt;
                    if (p < 0) {
                        p = 0;
                    } else if (p > 100) {
                        p = 100;
                    }
                    stat_gage_draw(app, p, 100L, 326, 363, 4);
                    draw_kazu_str_sub(app, p, 1, 548, 362, 1, 8, KEY_DIR_8);

                    // The continue marker and the full-height key only appear once selEqu is 9999
                    // and genCnt equals selOpt.
                    if (app.selEqu == 9999 && app.genCnt == app.selOpt) {
                        draw_ptn(app, 204, 860, 355 + (app.sysTim / 4) % 5);
                        sys_key_req(KEY_DIR_1, -screen_ofx, 0, screen_width, 960, 1, 2);
                    }
                } else {
                    // With genFlg 0 a selection window lists app.player_max entries with the
                    // selUse cursor, unflipped.
                    sel_window_draw(app, 8, 205, japan ? menu_sel_str_tbl[KEY_DIR_24] : e_menu_sel_str_tbl[KEY_DIR_24], japan ? menu_sel_ans_str_tbl[KEY_DIR_24] : e_menu_sel_ans_str_tbl[KEY_DIR_24], app.player_max, app.selUse, 14, 0, 0);
                }
            } else {
                /*** キャラ選択 ***/

                sel = app.selUse;
                // Same -1 cursor rule as in the yes/no telop, but here the value goes to
                // sel_window_draw_sub unflipped.
                if (app.max_use_flg == 2) { // キーなし
                    sel = -1;
                }

                // 使用項目
                setFont(0, KEY_DIR_18);

                // ii is the character id held in party slot selUse, read from script variables 269
                // onward; every stat below indexes its slots with ii, and the shop's equipment
                // comparison uses the same 269 + slot lookup.
                ii = app.scr_hensu[269 + app.selUse];
                window_draw(app, 88, 238, 464, 58, 1, 0, 100);
                __setColor(app, 0xffffff);
                if (japan) {
                    drawString_sub(app, "誰に使いますか？", 320, 250, 9);
                } else {
                    drawString_sub(app, "Use on who?", 320, 250, 9);
                }

                // 枠
                window_draw(app, KEY_DIR_SC_UP, kakin_str_y, 616, 518, 1, 0, 100);

                // item_use_mode 1 shows an item, any other mode a skill; both take the id at
                // have_item_list[itemIdx].
                if (app.item_use_mode == 1) {
                    // アイテム
                    if (japan) {
                        drawString_sub(app, item_nam_tbl[(int)app.have_item_list[app.itemIdx]], KEY_DIR_16, kakin_str_y + KEY_DIR_2, 8);

                        for (e = 0; e < 2; e++) {
                            // Descriptions have two lines per id, at id * 2 and id * 2 + 1, e.g.
                            // id 10 reads entries 20 and 21; get_quest_setumei_chg processes each
                            // line before it is drawn.
                            drawString_sub(app, get_quest_setumei_chg(app, item_setumei_tbl[(app.have_item_list[app.itemIdx] << 1) + e]), KEY_DIR_16, kakin_str_y + KEY_DIR_2 + KEY_DIR_22 + e * KEY_DIR_22, 8);
                        }
                    } else {
                        drawString_sub(app, e_item_nam_tbl[(int)app.have_item_list[app.itemIdx]], KEY_DIR_16, kakin_str_y + KEY_DIR_2, 8);

                        for (e = 0; e < 2; e++) {
                            drawString_sub(app, get_quest_setumei_chg(app, e_item_setumei_tbl[(app.have_item_list[app.itemIdx] << 1) + e]), KEY_DIR_16, kakin_str_y + KEY_DIR_2 + KEY_DIR_22 + e * KEY_DIR_22, 8);
                        }
                    }
                } else {
                    // スキル
                    if (japan) {
                        drawString_sub(app, skill_name_tbl[(int)app.have_item_list[app.itemIdx]], KEY_DIR_16, kakin_str_y + KEY_DIR_2, 8);

                        for (e = 0; e < 2; e++) {
                            // Skill descriptions go through skl_setumei_chk with the target
                            // character ii and the skill id.
                            drawString_sub(app, skl_setumei_chk(app, ii, skill_setumei_tbl[app.have_item_list[app.itemIdx] * 2 + e], app.have_item_list[app.itemIdx]), KEY_DIR_16, kakin_str_y + KEY_DIR_2 + KEY_DIR_22 + e * KEY_DIR_22, 8);
                        }
                    } else {
                        drawString_sub(app, e_skill_name_tbl[(int)app.have_item_list[app.itemIdx]], KEY_DIR_16, kakin_str_y + KEY_DIR_2, 8);

                        for (e = 0; e < 2; e++) {
                            drawString_sub(app, skl_setumei_chk(app, ii, e_skill_setumei_tbl[app.have_item_list[app.itemIdx] * 2 + e], app.have_item_list[app.itemIdx]), KEY_DIR_16, kakin_str_y + KEY_DIR_2 + KEY_DIR_22 + e * KEY_DIR_22, 8);
                        }
                    }
                }

                // Two separators bracket the stats area at 128 and 220 below the frame top, each
                // stretched to 604 px.
                draw_ptn_sub2f(app, 310, KEY_DIR_4, kakin_str_y + 128, 604.0f / get_ptn_width(app, 310), 1.0f, 0, 100, 100, 0, 0, 0, 0, 0, 0);
                draw_ptn_sub2f(app, 310, KEY_DIR_4, kakin_str_y + 220, 604.0f / get_ptn_width(app, 310), 1.0f, 0, 100, 100, 0, 0, 0, 0, 0, 0);
                setFont(0, KEY_DIR_6);
                // HP current is read by sint_get2 from slots 394 + ii and 1115 + ii, its maximum
                // from chr_para_get parameter 8; MP current is slot 410 + ii and its maximum the
                // sum of slots 418, 554 and 730 + ii. The numbers below repeat these same values.
                stat_gage_draw3(app, sint_get2(app, app.scr_hensu, 394 + ii, 1115 + ii), chr_para_get(app, ii, 8), 100, kakin_str_y + 140 + KEY_DIR_6, 0, 146, 6);
                stat_gage_draw3(app, app.scr_hensu[410 + ii], app.scr_hensu[418 + ii] + app.scr_hensu[554 + ii] + app.scr_hensu[730 + ii], 100, kakin_str_y + 140 + KEY_DIR_2 + KEY_DIR_14, 1, 146, 6);

                if (japan) {
                    drawString_sub(app, "ＨＰ", 58, kakin_str_y + 151, 8, KEY_DIR_6);
                    draw_kazu_ptn(app, sint_get2(app, app.scr_hensu, 394 + ii, 1115 + ii), 1, 150, kakin_str_y + 151, 0, KEY_DIR_SC_UP, 0, 0xffffff);
                    draw_ptn(app, 352, 163, kakin_str_y + 151);
                    draw_kazu_ptn(app, chr_para_get(app, ii, 8), 1, 224, kakin_str_y + 151, 0, KEY_DIR_SC_UP, 0, 0xffffff);
                    drawString_sub(app, "ＭＰ", 58, kakin_str_y + 151 + KEY_DIR_10, 8, KEY_DIR_6);
                    draw_kazu_ptn(app, app.scr_hensu[410 + ii], 1, 150, kakin_str_y + 151 + KEY_DIR_10, 0, KEY_DIR_SC_UP, 0, 0xffffff);
                    draw_ptn(app, 352, 163, kakin_str_y + 151 + KEY_DIR_10);
                    draw_kazu_ptn(app, app.scr_hensu[418 + ii] + app.scr_hensu[554 + ii] + app.scr_hensu[730 + ii], 1, 224, kakin_str_y + 151 + KEY_DIR_10, 0, KEY_DIR_SC_UP, 0, 0xffffff);

                    // Each stat shown is the sum of three script-variable slots offset by ii, e.g.
                    // STR adds 474, 562 and 936 + ii.
                    drawString_sub(app, "ＳＴＲ", 274, kakin_str_y + 151, 8);
                    draw_kazu_ptn(app, app.scr_hensu[474 + ii] + app.scr_hensu[562 + ii] + app.scr_hensu[936 + ii], 1, 394, kakin_str_y + 151, 0, KEY_DIR_SC_UP, 0, 0xffffff);
                    drawString_sub(app, "ＶＩＴ", 274, kakin_str_y + 151 + KEY_DIR_10, 8);
                    draw_kazu_ptn(app, app.scr_hensu[490 + ii] + app.scr_hensu[570 + ii] + app.scr_hensu[944 + ii], 1, 394, kakin_str_y + 151 + KEY_DIR_10, 0, KEY_DIR_SC_UP, 0, 0xffffff);
                    drawString_sub(app, "ＩＮＴ", 446, kakin_str_y + 151, 8);
                    draw_kazu_ptn(app, app.scr_hensu[498 + ii] + app.scr_hensu[586 + ii] + app.scr_hensu[960 + ii], 1, 566, kakin_str_y + 151, 0, KEY_DIR_SC_UP, 0, 0xffffff);
                    drawString_sub(app, "ＳＰＤ", 446, kakin_str_y + 151 + KEY_DIR_10, 8);
                    draw_kazu_ptn(app, app.scr_hensu[506 + ii] + app.scr_hensu[578 + ii] + app.scr_hensu[952 + ii], 1, 566, kakin_str_y + 151 + KEY_DIR_10, 0, KEY_DIR_SC_UP, 0, 0xffffff);

                    drawString_sub(app, "所持マナ数", 212, kakin_str_y + 204, 8);
                    // GetEnergy(app, ii) supplies the count on the last line of the panel.
                    draw_kazu_ptn(app, GetEnergy(app, ii), 1, 382, kakin_str_y + 204, 0, KEY_DIR_SC_UP, 0, 0xffffff);
                } else {
                    drawString_sub(app, "HP", 58, kakin_str_y + 151, 8, KEY_DIR_6);
                    draw_kazu_ptn(app, sint_get2(app, app.scr_hensu, 394 + ii, 1115 + ii), 1, 150, kakin_str_y + 151, 0, KEY_DIR_SC_UP, 0, 0xffffff);
                    draw_ptn(app, 352, 163, kakin_str_y + 151);
                    draw_kazu_ptn(app, chr_para_get(app, ii, 8), 1, 224, kakin_str_y + 151, 0, KEY_DIR_SC_UP, 0, 0xffffff);
                    drawString_sub(app, "MP", 58, kakin_str_y + 151 + KEY_DIR_10, 8, KEY_DIR_6);
                    draw_kazu_ptn(app, app.scr_hensu[410 + ii], 1, 150, kakin_str_y + 151 + KEY_DIR_10, 0, KEY_DIR_SC_UP, 0, 0xffffff);
                    draw_ptn(app, 352, 163, kakin_str_y + 151 + KEY_DIR_10);
                    draw_kazu_ptn(app, app.scr_hensu[418 + ii] + app.scr_hensu[554 + ii] + app.scr_hensu[730 + ii], 1, 224, kakin_str_y + 151 + KEY_DIR_10, 0, KEY_DIR_SC_UP, 0, 0xffffff);

                    drawString_sub(app, "STR", 274, kakin_str_y + 151, 8);
                    draw_kazu_ptn(app, app.scr_hensu[474 + ii] + app.scr_hensu[562 + ii] + app.scr_hensu[936 + ii], 1, 394, kakin_str_y + 151, 0, KEY_DIR_SC_UP, 0, 0xffffff);
                    drawString_sub(app, "VIT", 274, kakin_str_y + 151 + KEY_DIR_10, 8);
                    draw_kazu_ptn(app, app.scr_hensu[490 + ii] + app.scr_hensu[570 + ii] + app.scr_hensu[944 + ii], 1, 394, kakin_str_y + 151 + KEY_DIR_10, 0, KEY_DIR_SC_UP, 0, 0xffffff);

                    drawString_sub(app, "INT", 446, kakin_str_y + 151, 8);
                    draw_kazu_ptn(app, app.scr_hensu[498 + ii] + app.scr_hensu[586 + ii] + app.scr_hensu[960 + ii], 1, 566, kakin_str_y + 151, 0, KEY_DIR_SC_UP, 0, 0xffffff);
                    drawString_sub(app, "SPD", 446, kakin_str_y + 151 + KEY_DIR_10, 8);
                    draw_kazu_ptn(app, app.scr_hensu[506 + ii] + app.scr_hensu[578 + ii] + app.scr_hensu[952 + ii], 1, 566, kakin_str_y + 151 + KEY_DIR_10, 0, KEY_DIR_SC_UP, 0, 0xffffff);

                    drawString_sub(app, "EP Points: ", 212, kakin_str_y + 204, 8);
                    draw_kazu_ptn(app, GetEnergy(app, ii), 1, 382, kakin_str_y + 204, 0, KEY_DIR_SC_UP, 0, 0xffffff);
                }

                setFont(0, KEY_DIR_10);

                // ｙｎ確認ウィンドウ
                if (japan) {
                    // The party list has app.player_max rows; key base 14 is passed only while
                    // dialogFlg is 0, and -1 otherwise.
                    sel_window_draw_sub(app, KEY_DIR_SC_UP, 328, null, menu_sel_ans_str_tbl[3], null, app.player_max, sel, app.dialogFlg == 0 ? 14 : -1, 0, 1, 4 + 1, 0);
                } else {
                    sel_window_draw_sub(app, KEY_DIR_SC_UP, 328, null, e_menu_sel_ans_str_tbl[3], null, app.player_max, sel, app.dialogFlg == 0 ? 14 : -1, 0, 1, 4 + 1, 0);
                }
            }
            ret |= 0x10002080;
        }

        /*** バトルリザルト描画 ***/
        if ((flg & 0x00000800) != 0) {
            // The battle result is drawn before the battle skill and item menu, which is handled
            // next in the same call.
            btl_draw_result(app);
            flg &= ~0x00004000;
            ret |= 0x00000800;
        }

        /*** バトル時の技・アイテム等選択メニュー ***/
        if ((flg & 0x0004) != 0) {
            btl_skill_item_menu(app);
            ret |= 0x0004;
        }

        /*** サブメニュー ***/
        if ((flg & 0x00010000) != 0) {
            // 0x0400 and 0x0008 are taken out of flg, so the message window section later in this
            // call only runs if scr_msg_win_put_flg is set.
            flg &= ~(0x0400 | 0x0008);
            name_input_draw(app, 0);
            ret |= 0x00010000;
        }

        /*** ショップ ***/
        if ((flg & 0x00001000) != 0) {
            // Verb tables indexed by shop_mode; entries 5 and 6 are empty, and mode 8 uses its own
            // wording everywhere instead of reading them.
            string[] mPurchase = { "購入", "売却", "強化", "生成", "交換", "", "", "交換" };
            string[] mPurchase_e = { "Buy", "Sell", "Upgrade", "Synthesize", "Exchange", "", "", "Exchange" };

            // Six items per page; iPages rounds up, e.g. mnuMax 13 gives (13 + 5) / 6 = 3 pages
            // and mnuMax 0 gives 0.
            int iSaleWidth = 6;
            int iPages = 0;
            string sMsg = "";
            int iWidth, iOfs, iy, iMyNum;

            int iLimitNum = 0;

            // Page-indicator button size, reduced for modes 1 and 7; sy is the top edge of the
            // shop frame used for all list and text positions.
            int iMainBtnW = KEY_DIR_10;
            int iMainBtnH = KEY_DIR_26;
            int sy = 288;

            // shop_mode 10 skips the whole shop body, but the lower-right button is still drawn
            // and the shop bit still reported.
            if (app.shop_mode == 10) {
                // カーテン演出中

            } else {
                if (app.shop_mode == 1 || app.shop_mode == 7) {
                    iMainBtnW = KEY_DIR_4;
                    iMainBtnH = KEY_DIR_14;
                }

                // 背景
                draw_menu_back(app);

                menu_title_draw(app, 88, 238);

                // 枠
                window_draw(app, KEY_DIR_SC_UP, sy, 616, 518, 1, 0, 100);

                // ヘッダ区切り線
                draw_ptn_sub2f(app, 310, KEY_DIR_2, sy + 122, 606.0f / get_ptn_width(app, 310), 1.0f, 0, 100, 100, 0, 0, 0, 0, 0, 0);

                setFont(0, KEY_DIR_10);
                __setColor(app, 0xFFFFFF);
                setShadowColor(app, 0);

                // The header depends on shop_mode: 0 and 1 show money from script variable 308, 4
                // and 7 show coins read by sint_get2 from 255 and 1249, and 8 shows LPP from
                // kakin_hensu slot 0; other modes show no header.
                if (app.shop_mode == 0 || app.shop_mode == 1) {
                    // 所持金

                    // 所持金枠
                    window_draw(app, 0, 0, 220, KEY_DIR_MENU, 8, 0, 100);
                    setFont(0, KEY_DIR_10);
                    __setColor(app, 0xffffff);
                    if (japan) {
                        drawString_sub(app, "所持金", 8, 10, 8);
                    } else {
                        drawString_sub(app, "Gold: ", 8, 10, 8);
                    }
                    __setColor(app, 0xffffff);
                    draw_kazu_ptn(app, sint_get(app, app.scr_hensu, 308), 1, 172, KEY_DIR_1, 0, 0, 0, 0xffffff);
                    draw_ptn(app, 348, 187, KEY_DIR_1);
                } else if (app.shop_mode == 4 || app.shop_mode == 7) {
                    // 所持枠
                    window_draw(app, 0, 0, 220, KEY_DIR_MENU, 8, 0, 100);
                    __setColor(app, 0xffffff);
                    setFont(0, KEY_DIR_10);
                    if (japan) {
                        drawString_sub(app, "所持コイン", 8, 10, 8);
                    } else {
                        drawString_sub(app, "Coins: ", 8, 10, 8);
                    }
                    __setColor(app, 0xffffff);
                    draw_kazu_ptn(app, sint_get2(app, app.scr_hensu, 255, 1249), 1, 172, KEY_DIR_SC_DN, 0, 0, 0, 0xffffff);
                    if (japan) {
                        drawString_sub(app, "枚", 188, 8, 8);
                    } else {
                        drawString_sub(app, " ", 188, 8, 8);
                    }
                } else if (app.shop_mode == 8) {
                    // ＬＰＰ
                    __setColor(app, 0xffba00);
                    window_draw(app, 0, 0, 220, KEY_DIR_MENU, 8, 0, 100);

                    setFont(0, KEY_DIR_8);
                    __setColor(app, 0xffffff);
                    if (japan) {
                        drawString_sub(app, "所持LPP", 8, 11, 8);
                    } else {
                        drawString_sub(app, "LPP: ", 8, 11, 8);
                    }
                    __setColor(app, 0xffffff);

                    draw_kazu_ptn(app, sint_get(app, app.kakin_hensu, 0), 1, 193, KEY_DIR_SC_DN, 0, 0, 0, 0xffffff);
                }

                iPages = (app.mnuMax + iSaleWidth - 1) / iSaleWidth;
                // After a flick jump the page comes from menu_flick_jump_idx with no scroll
                // offset, e.g. index 14 is page 14 / 6 = 2; otherwise it comes from menu_idx_start
                // and follows menu_pos_add_x.
                if (app.menu_flick_jump_idx >= 0) {
                    // ジャンプ後のページ表示
                    page_window_draw(app, 320, sy + 144, iMainBtnW, iMainBtnH, iPages, app.menu_flick_jump_idx / iSaleWidth, 0, 640);
                } else {
                    page_window_draw(app, 320, sy + 144, iMainBtnW, iMainBtnH, iPages, app.menu_idx_start / iSaleWidth, app.menu_pos_add_x, 640);
                }

                // The drag area covers the whole visible screen and is set only when the list has
                // entries.
                if (app.mnuMax > 0) {
                    // 道具をドラッグ可能
                    int iRx = -screen_ofx;
                    drag_area_set(0, iRx, -screen_ofy, screen_width, screen_height, 0, 0, 0, 0, 0, 0, 0, 0);
                }
                // Passed as 2 to item_list_draw2 while a quantity or result window is open, 0
                // otherwise.
                int orkmap_can_info_flg = 0;
                if (app.shop_sel_flg != 0) {
                    orkmap_can_info_flg = 2;
                }

                item_list_draw2(app, 110, sy + 190, 202, 88, 220, 100, app.shop_item_list, app.menu_one_page_data, app.menu_idx_start, iSaleWidth, app.mnuMax, 2, app.menu_csr, orkmap_can_info_flg, 6, 0, 14, 0);

                // Page arrows and their keys appear only with more than one page and no window
                // open; they bob in opposite directions by (sysTim / 4) % 4.
                if (app.mnuMax > iSaleWidth && app.shop_sel_flg == 0) {
                    draw_ptn_sub2(app, 244, KEY_DIR_20 - (app.sysTim / 4) % 4, sy + 292, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
                    sys_key_req(KEY_DIR_SC_UP, 0, sy + 292 + 2, 84, 60, 1, 2);
                    draw_ptn_sub2(app, 245, 564 + (app.sysTim / 4) % 4, sy + 292, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
                    sys_key_req(KEY_DIR_SC_DN, 559, sy + 292 + 2, 82, 60, 1, 2);
                }

                // This message appears for every shop_mode when the list is empty.
                if (app.mnuMax == 0) {
                    if (japan) {
                        drawString_sub(app, "交換する魔石がありません。", 320, sy + KEY_DIR_2 + KEY_DIR_6, 1);
                    } else {
                        drawString_sub(app, "No Magus Stones to exchange.", 320, sy + KEY_DIR_2 + KEY_DIR_6, 1);
                    }
                } else if (app.mnuMax > 0 && app.menu_pos_spd_x == 0) {
                    // ありの時

                    // 道具情報
                    if (app.shop_mode == 8 && get_have_item_num(app, app.shop_item_list[app.menu_csr], 0, 1) >= kakin_item_para[app.menu_csr, 4]) {
                        // 課金アイテムで購入の上限を超える場合
                        __setColor(app, 0xff432e);
                        if (japan) {
                            // Text is only drawn for ids below 481; a non-negative item_price_tbl
                            // entry adds the lines about selling or using items.
                            if (app.shop_item_list[app.menu_csr] < 481) {
                                drawString_sub(app, "所持限界数を超えるため購入する事が出来ません。", 320, sy + KEY_DIR_2, 9);
                                if (item_price_tbl[app.shop_item_list[app.menu_csr]] >= 0) {
                                    // 上限を超える場合のみ
                                    drawString_sub(app, "再度購入するには一定個数を売却", 320, sy + KEY_DIR_2 + KEY_DIR_22, 9);
                                    drawString_sub(app, "または消費する必要があります。", 320, sy + KEY_DIR_2 + 72, 9);
                                }
                            }
                        } else {
                            if (app.shop_item_list[app.menu_csr] < 481) {
                                if (item_price_tbl[app.shop_item_list[app.menu_csr]] >= 0) {
                                    // 上限を超える場合のみ
                                    drawString_sub(app, "Current inventory has exceeded limits for a", 320, sy + KEY_DIR_2, 9);
                                    drawString_sub(app, "transaction. To make this purchase existing", 320, sy + KEY_DIR_2 + KEY_DIR_22, 9);
                                    drawString_sub(app, "inventory must be sold or used.", 320, sy + KEY_DIR_2 + 72, 9);
                                } else {
                                    // メダルなど設定不可
                                    drawString_sub(app, "Current inventory has exceeded limits for a", 320, sy + KEY_DIR_2, 9);
                                    drawString_sub(app, "transaction.                               ", 320, sy + KEY_DIR_2 + KEY_DIR_22, 9);
                                }
                            }
                        }
                    } else {
                        // 道具・メダルの経験値
                        setFont(0, KEY_DIR_18);
                        __setColor(app, 0xffffff);
                        // Ids of 481 and above get no name or description here.
                        if (app.shop_item_list[app.menu_csr] < 481 && app.menu_pos_spd_x == 0) {
                            if (japan) {
                                drawString_sub(app, item_nam_tbl[app.shop_item_list[app.menu_csr]], KEY_DIR_16, sy + KEY_DIR_2, 8);
                                for (e = 0; e < 2; e++) {
                                    // 道具・メダルの説明文
                                    drawString_sub(app, get_quest_setumei_chg(app, item_setumei_tbl[(app.shop_item_list[app.menu_csr] << 1) + e]), KEY_DIR_16, sy + KEY_DIR_2 + KEY_DIR_22 + e * KEY_DIR_22, 8);
                                }
                            } else {
                                drawString_sub(app, e_item_nam_tbl[app.shop_item_list[app.menu_csr]], KEY_DIR_16, sy + KEY_DIR_2, 8);
                                for (e = 0; e < 2; e++) {
                                    // 道具・メダルの説明文
                                    drawString_sub(app, get_quest_setumei_chg(app, e_item_setumei_tbl[(app.shop_item_list[app.menu_csr] << 1) + e]), KEY_DIR_16, sy + KEY_DIR_2 + KEY_DIR_22 + e * KEY_DIR_22, 8);
                                }
                            }
                        }

                        setFont(0, KEY_DIR_10);
                    }
                }

                // shop_sel_flg drives the quantity flow: 0 is plain browsing, values below
                // KEY_DIR_7 show the quantity window, among those values from 11 up show the
                // yes/no confirmation instead of the dimmed backdrop, and larger values show the
                // result message.
                if (app.shop_sel_flg != 0) {
                    // 数選択ウィンドウ
                    int yy = -156;
                    if (app.shop_sel_flg < KEY_DIR_7) {
                        //特殊処理禁止フラグ設定
                        party_stat_draw_disable = 1;

                        // 下地背景
                        if (app.shop_sel_flg < 11) {
                            fillRectRGB(0, 0, 640, 960, 0x7F000000, 0, 1);
                        }

                        // yy is -156, so the whole window and its contents sit 156 px above their
                        // base positions.
                        window_draw(app, 0, SYS_KEY_BUTTON_ON + yy, 640, 304, 1, 0, 100);

                        __setColor(app, 0xffbb00);
                        setShadowColor(app, 0);

                        // 合計金額
                        __setColor(app, 0xffff00);
                        setShadowColor(app, 0);
                        if (app.shop_mode == 8) {
                            if (japan) {
                                drawString_sub(app, "合計個数", 780, 357 + yy, 9);
                            } else {
                                drawString_sub(app, "Total: ", 780, 357 + yy, 9);
                            }
                        } else if (app.shop_mode == 4 || app.shop_mode == 7) {
                            // モンスターメダルは枚数表示
                            if (japan) {
                                drawString_sub(app, "合計枚数", 192, 357 + yy, 8);
                            } else {
                                drawString_sub(app, "Total: ", 192, 357 + yy, 8);
                            }
                        } else {
                            if (japan) {
                                drawString_sub(app, "合計金額", 192, 355 + yy, 8);
                            } else {
                                drawString_sub(app, "Total: ", 192, 355 + yy, 8);
                            }
                        }

                        if (app.shop_mode == 8) {
                            // 課金アイテム
                            if (drag_button_stat_chk(2) == 0) {
                                // The mode-8 total is centred on x 780: the span is digits *
                                // KEY_DIR_2 + KEY_DIR_16 wide, from kazu_keta_get, with the icon
                                // at its left end less 3 and the number at its right end less
                                // KEY_DIR_2 and 3. Both need drag_button_stat_chk(2) to return 0,
                                // or shop_sel_flg of 11 and up for the number.
                                draw_ptn(app, 264, 780 - ((kazu_keta_get(app, app.shop_all_price) * KEY_DIR_2 + KEY_DIR_16) / 2) - 3, 360 + yy);
                            }
                        } else if (app.shop_mode == 4 || app.shop_mode == 7) {
                            // モンスターメダルは枚数表示
                            __setColor(app, 0xffba00);
                            if (japan) {
                                drawString_sub(app, "枚", 428, 357 + yy, 8);
                            } else {
                                drawString_sub(app, " ", 428, 357 + yy, 8);
                            }
                        } else {
                            __setColor(app, 0xffba00);
                            draw_ptn(app, 348, 428, 360 + yy);
                        }

                        // 金額を記載
                        __setColor(app, 0xffffff);
                        if (app.shop_sel_flg >= 11 || drag_button_stat_chk(2) == 0) {
                            if (app.shop_mode == 8) {
                                // 課金アイテム
                                draw_kazu_str_sub(app, app.shop_all_price, 1, 780 + ((kazu_keta_get(app, app.shop_all_price) * KEY_DIR_2 + KEY_DIR_16) / 2 - KEY_DIR_2) - 3, 326 + yy, 1, 8, KEY_DIR_1);
                            } else {
                                draw_kazu_ptn(app, app.shop_all_price, 1, 410, 360 + yy, 0, 0, 0, 0xFFFFFF);
                            }
                        }

                        if (app.shop_sel_flg < KEY_DIR_7) {
                            // setFont returns the previous size; the call with 999 captures it so
                            // it can be restored after the prompt, and the size actually used is
                            // set right after.
                            int iOldFontSize = setFont(0, 999); // 戦闘メッセージ
                            // 購入数変更
                            iWidth = 1;
                            iMyNum = 99;
                            if (app.shop_mode == 8) {
                                // 課金アイテム
                                iWidth = kakin_item_para[app.menu_csr, 3];
                                iMyNum = (iWidth + kakin_item_para[app.menu_csr, 4] - 1);
                            }
                            int iTemp = 0;
                            // iTemp becomes 1 if one more step still fits. Mode 0 needs money for
                            // the current total plus price * step and a held count of at most 99
                            // after adding: with 95 held and 3 ordered a step of 1 gives 99 and
                            // passes, with 4 ordered it gives 100 and fails.
                            if (app.shop_mode == 0) {
                                // 購入可能
                                if (sint_cmp(app, app.scr_hensu, 308, app.shop_all_price + app.shop_price_list[app.menu_csr] * iWidth) >= 0
                                    && get_have_item_num(app, app.shop_item_list[app.menu_csr], 0, 0) + (app.shop_buy_num_list[app.menu_csr] + iWidth) <= 99) {
                                    iTemp = 1;
                                }
                            } else if (app.shop_mode == 1 || app.shop_mode == 7) {
                                // 売却可能
                                if (get_have_item_num(app, app.shop_item_list[app.menu_csr], 1, 0) - (app.shop_buy_num_list[app.menu_csr] + iWidth) >= 0) {
                                    // Selling passes while the held count minus ordered plus step
                                    // stays at 0 or more, e.g. 5 held with 4 ordered still allows
                                    // one more.
                                    iTemp = 1;
                                }
                            } else if (app.shop_mode == 4) {
                                // モンスターメダル交換可能
                                if (sint_cmp2(app, app.scr_hensu, 255, 1249, app.shop_all_price + app.shop_price_list[app.menu_csr] * iWidth) >= 0
                                    && get_have_item_num(app, app.shop_item_list[app.menu_csr], 0, 0) + (app.shop_buy_num_list[app.menu_csr] + iWidth) <= 99) {
                                    // Mode 4 checks the coin pair 255 and 1249 in place of money,
                                    // with the same cap of 99.
                                    iTemp = 1;
                                }
                            } else if (app.shop_mode == 8) {
                                // 課金アイテム購入可能
                                if (sint_get(app, app.kakin_hensu, 0) >= app.shop_all_price + app.shop_price_list[app.menu_csr]
                                    && get_have_item_num(app, app.shop_item_list[app.menu_csr], 0, 1) + (app.shop_buy_num_list[app.menu_csr] + iWidth) <= iMyNum) {
                                    // Mode 8 compares LPP with the total plus one unit price,
                                    // checks the held count against iMyNum, and then also needs
                                    // script variable 90 non-zero or a cursor row inside
                                    // kakin_item_para.
                                    if (app.scr_hensu[90] != 0 || app.menu_csr < kakin_item_para.GetLength(0)) {
                                        iTemp = 1;
                                    }
                                }
                            }

                            if (iTemp == 0) {
                                // iLimitNum becomes the step when no further step fits, but is
                                // reset to 0 once more than one step is already ordered; a
                                // non-zero value turns the prompt from asking how many into a
                                // fixed-quantity question.
                                iLimitNum = iWidth;
                            }

                            if (app.shop_buy_num_list[app.menu_csr] > iWidth) {
                                iLimitNum = 0;
                            }

                            draw_kazu_ptn(app, app.shop_buy_num_list[app.menu_csr], 1, 318, SYS_KEY_BUTTON_ON + yy + 58 + 2, 0, 0, 0, 0xffffff);
                            setFont(0, KEY_DIR_18);
                            __setColor(app, 0xffffff);

                            // 数
                            if (iLimitNum == 0) {
                                if (japan) {
                                    if (app.shop_mode == 8) {
                                        sMsg = "いくつ購入しますか？";
                                    } else {
                                        sMsg = "いくつ" + mPurchase[app.shop_mode] + "しますか？";
                                    }
                                } else {
                                    if (app.shop_mode == 8) {
                                        sMsg = "How many?";
                                    } else {
                                        sMsg = "How many " + mPurchase_e[app.shop_mode] + "?";
                                    }
                                }
                            } else {
                                if (iWidth == 1) {
                                    if (japan) {
                                        if (app.shop_mode == 8) {
                                            sMsg = "1つ購入しますか？";
                                        } else {
                                            sMsg = "1つ" + mPurchase[app.shop_mode] + "しますか？";
                                        }
                                    } else {
                                        if (app.shop_mode == 8) {
                                            sMsg = "Buy 1?";
                                        } else {
                                            sMsg = mPurchase_e[app.shop_mode] + " 1?";
                                        }
                                    }
                                } else {
                                    if (japan) {
                                        if (app.shop_mode == 8) {
                                            sMsg = get_str_small_num(app, iWidth, 1) + "個購入しますか？";
                                        } else {
                                            sMsg = "1つ" + mPurchase[app.shop_mode] + "しますか？";
                                        }
                                    } else {
                                        if (app.shop_mode == 8) {
                                            sMsg = "Buy " + get_str_small_num(app, iWidth, 1) + " ?";
                                        } else {
                                            sMsg = mPurchase_e[app.shop_mode] + " 1?";
                                        }
                                    }
                                }
                            }
                            drawString_sub(app, sMsg, 320, 272 + yy, 9);

                            setFont(0, iOldFontSize);
                            // Two buttons: e = 0 is cancel, drawn 80 px lower, and e = 1 the
                            // action on top; they answer keys 14 and 15. The one matching selMnu
                            // is highlighted with flag 0x4000, style 3 and yellow only when
                            // sys_save[KEY_DIR_17] is non-zero.
                            for (e = 0; e < 2; e++) {
                                iOldFontSize = setFont(0, 999); // 戦闘メッセージ
                                iOfs = KEY_DIR_2;
                                iy = 2;
                                __setColor(app, 0xffffff);
                                if (e == app.selMnu && app.sys_save[KEY_DIR_17] != 0) {
                                    iOfs |= 0x4000;
                                    iy = 3;
                                    __setColor(app, 0xffff00);
                                }

                                window_draw(app, KEY_DIR_24, 402 + yy + (1 - e) * 80, 562, KEY_DIR_ANA_ALL3, iOfs, iy, 100);
                                sys_key_req(14 + e, KEY_DIR_24, 402 + yy + (1 - e) * 80, 562, KEY_DIR_ANA_ALL3, 1, 2);
                                setFont(0, KEY_DIR_18);
                                if (japan) {
                                    if (e == 0) {
                                        sMsg = "やめる";
                                    } else if (app.shop_mode == 8) {
                                        sMsg = "購　入";
                                    } else {
                                        sMsg = mPurchase[app.shop_mode];
                                    }
                                } else {
                                    if (e == 0) {
                                        sMsg = "Cancel";
                                    } else if (app.shop_mode == 8) {
                                        sMsg = "Buy";
                                    } else {
                                        sMsg = mPurchase_e[app.shop_mode];
                                    }
                                }

                                drawString_sub(app, sMsg, 319, 402 + yy + 8 + (1 - e) * 80, 9);

                                setFont(0, iOldFontSize);
                            }
                            // Outside mode 8, a have_item_list_max of 1 draws the arrows and the
                            // -10 and +10 buttons greyed with no keys; above 1 they are animated
                            // and answer KEY_DIR_2 to KEY_DIR_5; at 0 or below none are drawn.
                            if (app.shop_mode != 8) {
                                if (app.have_item_list_max == 1) {
                                    draw_ptn_sub2(app, 378, 234, SYS_KEY_BUTTON_ON + yy + 58, 100, 100, 0, 80, 100, 0, 0, 0, 0, 0, 0);
                                    draw_ptn_sub2(app, 379, 386, SYS_KEY_BUTTON_ON + yy + 58, 100, 100, 0, 80, 100, 0, 0, 0, 0, 0, 0);
                                    // 10
                                    __setColor(app, 0x949494);
                                    window_draw(app, 68, 304 + yy, 100, KEY_DIR_ANA_ALL3, KEY_DIR_2, 2, 100);
                                    drawString_sub(app, " -10 ", 122, 317 + yy, 9);
                                    window_draw(app, 458, 304 + yy, 100, KEY_DIR_ANA_ALL3, KEY_DIR_2, 2, 100);
                                    drawString_sub(app, " +10 ", SYS_KEY_BUTTON_OFF, 317 + yy, 9);
                                } else {
                                    // 10
                                    __setColor(app, 0xFFFFFF);
                                    if (app.have_item_list_max > 1) {
                                        draw_ptn_sub2(app, 378, 234 - (app.sysTim / 4) % 4, 314 + yy, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
                                        sys_key_req(KEY_DIR_2, 229, 309 + yy, KEY_DIR_ANA_ALL, 60, 1, 2);
                                        window_draw(app, 68, 304 + yy, 100, KEY_DIR_ANA_ALL3, KEY_DIR_2, 2, 100);
                                        drawString_sub(app, " -10 ", 122, 317 + yy, 9);
                                        sys_key_req(KEY_DIR_4, 68, 304 + yy, 100, KEY_DIR_ANA_ALL3, 1, 2);
                                    }
                                    if (app.have_item_list_max > 1) {
                                        draw_ptn_sub2(app, 379, 386 + (app.sysTim / 4) % 4, 314 + yy, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
                                        sys_key_req(KEY_DIR_3, 381, 309 + yy, KEY_DIR_ANA_ALL, 60, 1, 2);
                                        window_draw(app, 458, 304 + yy, 100, KEY_DIR_ANA_ALL3, KEY_DIR_2, 2, 100);
                                        drawString_sub(app, " +10 ", SYS_KEY_BUTTON_OFF, 317 + yy, 9);
                                        sys_key_req(KEY_DIR_5, 458, 304 + yy, 100, KEY_DIR_ANA_ALL3, 1, 2);
                                    }
                                }
                            } else {
                                // 課金アイテム
                                if (app.have_item_list_max == 1) {
                                    // Mode 8 has only the single-step arrows, placed closer
                                    // together at 254 and 366, with no -10 or +10 buttons.
                                    draw_ptn_sub2(app, 378, 254, SYS_KEY_BUTTON_ON + yy + 58, 100, 100, 0, 80, 100, 0, 0, 0, 0, 0, 0);
                                    draw_ptn_sub2(app, 379, 366, SYS_KEY_BUTTON_ON + yy + 58, 100, 100, 0, 80, 100, 0, 0, 0, 0, 0, 0);
                                } else {
                                    // 10
                                    __setColor(app, 0xFFFFFF);
                                    if (app.have_item_list_max > 1) {
                                        draw_ptn_sub2(app, 378, 254 - (app.sysTim / 4) % 4, 314 + yy, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
                                        sys_key_req(KEY_DIR_2, 229, 309 + yy, KEY_DIR_ANA_ALL, 60, 1, 2);
                                    }
                                    if (app.have_item_list_max > 1) {
                                        draw_ptn_sub2(app, 379, 366 + (app.sysTim / 4) % 4, 314 + yy, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
                                        sys_key_req(KEY_DIR_3, 381, 309 + yy, KEY_DIR_ANA_ALL, 60, 1, 2);
                                    }
                                }
                            }
                        }

                        // 合計
                        ofs = 0;
                        // Tested against shop_sel_flg, not shop_mode: exactly 8 shows an LPP total
                        // line moved down by ofs 4, and values of 11 and up draw the confirmation
                        // instead.
                        if (app.shop_sel_flg == 8) {
                            // 課金アイテム
                            setFont(0, KEY_DIR_10);
                            ofs = 4;
                            __setColor(app, 0xffff00);
                            setShadowColor(app, 0);
                            if (japan) {
                                drawString_sub(app, "合計", 192, 345 + ofs + yy, 8);
                                __setColor(app, 0xffffff);
                                draw_kazu_ptn(app, app.shop_all_price, 1, 390, 348 + ofs + yy, 0, 0, 0, 0xffffff);
                                __setColor(app, 0xffffff);
                                drawString_sub(app, "LPP", 414, 345 + ofs + yy, 8);
                                __setColor(app, 0xffffff);
                            } else {
                                drawString_sub(app, "Total: ", 192, 345 + ofs + yy, 8);
                                __setColor(app, 0xffffff);
                                draw_kazu_ptn(app, app.shop_all_price, 1, 390, 348 + ofs + yy, 0, 0, 0, 0xffffff);
                                __setColor(app, 0xffffff);
                                drawString_sub(app, "LPP: ", 414, 345 + ofs + yy, 8);
                                __setColor(app, 0xffffff);
                            }
                        } else if (app.shop_sel_flg >= 11) {
                            // The confirmation dims the screen again and picks its question by
                            // mode: 1 uses entry KEY_DIR_5, 4 and 7 share KEY_DIR_6, all others
                            // KEY_DIR_4; (selAsk + 1) & 1 flips the cursor as in the item telop.
                            int iOldFontSize = setFont(0, 999); // 戦闘メッセージ

                            // 数選択ウィンドウ
                            setFont(0, KEY_DIR_18);
                            fillRectRGB(0, 0, 640, 960, 0x7F000000, 0, 1);

                            if (app.shop_mode == 1) {
                                if (japan) {
                                    sel_window_draw(app, 0, SYS_KEY_BUTTON_ON + yy, menu_sel_str_tbl[KEY_DIR_5], menu_sel_ans_str_tbl[KEY_DIR_5], 2, (app.selAsk + 1) & 1, KEY_DIR_1, 1, -2);
                                } else {
                                    sel_window_draw(app, 0, SYS_KEY_BUTTON_ON + yy, e_menu_sel_str_tbl[KEY_DIR_5], e_menu_sel_ans_str_tbl[KEY_DIR_5], 2, (app.selAsk + 1) & 1, KEY_DIR_1, 1, -2);
                                }
                            } else if (app.shop_mode == 7) {
                                if (japan) {
                                    sel_window_draw(app, 0, SYS_KEY_BUTTON_ON + yy, menu_sel_str_tbl[KEY_DIR_6], menu_sel_ans_str_tbl[KEY_DIR_6], 2, (app.selAsk + 1) & 1, KEY_DIR_1, 1, -2);
                                } else {
                                    sel_window_draw(app, 0, SYS_KEY_BUTTON_ON + yy, e_menu_sel_str_tbl[KEY_DIR_6], e_menu_sel_ans_str_tbl[KEY_DIR_6], 2, (app.selAsk + 1) & 1, KEY_DIR_1, 1, -2);
                                }
                            } else if (app.shop_mode == 4) {
                                if (japan) {
                                    sel_window_draw(app, 0, SYS_KEY_BUTTON_ON + yy, menu_sel_str_tbl[KEY_DIR_6], menu_sel_ans_str_tbl[KEY_DIR_6], 2, (app.selAsk + 1) & 1, KEY_DIR_1, 1, -2);
                                } else {
                                    sel_window_draw(app, 0, SYS_KEY_BUTTON_ON + yy, e_menu_sel_str_tbl[KEY_DIR_6], e_menu_sel_ans_str_tbl[KEY_DIR_6], 2, (app.selAsk + 1) & 1, KEY_DIR_1, 1, -2);
                                }
                            } else {
                                // 購入
                                if (japan) {
                                    sel_window_draw(app, 0, SYS_KEY_BUTTON_ON + yy, menu_sel_str_tbl[KEY_DIR_4], menu_sel_ans_str_tbl[KEY_DIR_4], 2, (app.selAsk + 1) & 1, KEY_DIR_1, 1, -2);
                                } else {
                                    sel_window_draw(app, 0, SYS_KEY_BUTTON_ON + yy, e_menu_sel_str_tbl[KEY_DIR_4], e_menu_sel_ans_str_tbl[KEY_DIR_4], 2, (app.selAsk + 1) & 1, KEY_DIR_1, 1, -2);
                                }
                            }

                            __setColor(app, 0xffff00);
                            setShadowColor(app, 0);
                            setFont(0, iOldFontSize); // 戦闘メッセージ
                            // Mode 8 and the money modes add a quantity line above the total and
                            // move the total down by ofs 4; modes 4 and 7 show only the total.
                            if (app.shop_mode == 8) {
                                // 課金アイテム
                                ofs = 4;
                                if (japan) {
                                    drawString_sub(app, "合計LPP", 192, SYS_KEY_BUTTON_ON + yy + 97 - KEY_DIR_4 + 10 + ofs, 8);
                                } else {
                                    drawString_sub(app, "Total: ", 192, SYS_KEY_BUTTON_ON + yy + 97 - KEY_DIR_4 + 10 + ofs, 8);
                                }
                                __setColor(app, 0xffffff);

                                if (japan) {
                                    drawString_sub(app, "購入個数", 192, SYS_KEY_BUTTON_ON + yy + 97 - KEY_DIR_4 - KEY_DIR_16 + 10, 8);
                                } else {
                                    drawString_sub(app, "Quantity: ", 192, SYS_KEY_BUTTON_ON + yy + 97 - KEY_DIR_4 - KEY_DIR_16 + 10, 8);
                                }

                                // 数
                                draw_kazu_ptn(app, app.shop_buy_num_list[app.menu_csr], 1, 410, SYS_KEY_BUTTON_ON + yy + 104 - KEY_DIR_4 - KEY_DIR_16 + 10, 0, 0, 0, 0xffffff);
                            } else if (app.shop_mode == 4 || app.shop_mode == 7) {
                                // モンスターメダルは枚数表示
                                if (japan) {
                                    drawString_sub(app, "合計枚数", 192, SYS_KEY_BUTTON_ON + yy + 97 - KEY_DIR_4 + 10, 8);
                                } else {
                                    drawString_sub(app, "Total: ", 192, SYS_KEY_BUTTON_ON + yy + 97 - KEY_DIR_4 + 10, 8);
                                }
                            } else {
                                ofs = 4;
                                if (japan) {
                                    drawString_sub(app, "合計金額", 192, SYS_KEY_BUTTON_ON + yy + 97 - KEY_DIR_4 + 10 + ofs, 8);
                                    __setColor(app, 0xffffff);
                                    drawString_sub(app, "購入個数", 192, SYS_KEY_BUTTON_ON + yy + 97 - KEY_DIR_4 - KEY_DIR_16 + 10, 8);
                                    draw_kazu_ptn(app, app.shop_buy_num_list[app.menu_csr], 1, 410, SYS_KEY_BUTTON_ON + yy + 104 - KEY_DIR_4 - KEY_DIR_16 + 10, 0, 0, 0, 0xffffff);
                                } else {
                                    drawString_sub(app, "Total: ", 192, SYS_KEY_BUTTON_ON + yy + 97 - KEY_DIR_4 + 10 + ofs, 8);
                                    __setColor(app, 0xffffff);
                                    drawString_sub(app, "Quantity: ", 192, SYS_KEY_BUTTON_ON + yy + 97 - KEY_DIR_4 - KEY_DIR_16 + 10, 8);
                                    draw_kazu_ptn(app, app.shop_buy_num_list[app.menu_csr], 1, 410, SYS_KEY_BUTTON_ON + yy + 104 - KEY_DIR_4 - KEY_DIR_16 + 10, 0, 0, 0, 0xffffff);
                                }
                            }
                            __setColor(app, 0xffffff);
                            // The total itself is shared by all modes and follows the same ofs.
                            draw_kazu_ptn(app, app.shop_all_price, 1, 410, SYS_KEY_BUTTON_ON + yy + 104 - KEY_DIR_4 + 9 + ofs, 0, 0, 0, 0xffffff);

                            __setColor(app, 0xffba00);
                            // Mode 8 draws no unit after the total; the coin modes draw text, and
                            // the rest draw pattern 348, the same pattern as in the money header.
                            if (app.shop_mode != 8) {
                                if (app.shop_mode == 4 || app.shop_mode == 7) {
                                    // モンスターメダルは枚数表示
                                    if (japan) {
                                        drawString_sub(app, "枚", 428, SYS_KEY_BUTTON_ON + yy + 104 - KEY_DIR_4 + 6, 8);
                                    } else {
                                        drawString_sub(app, " ", 428, SYS_KEY_BUTTON_ON + yy + 104 - KEY_DIR_4 + 6, 8);
                                    }
                                } else {
                                    draw_ptn(app, 348, 428, SYS_KEY_BUTTON_ON + yy + 104 - KEY_DIR_4 + 9 + ofs);
                                }
                            }
                        }
                    } else {
                        // うんたら購入しました。
                        int iOldFontSize = setFont(0, 999); // 戦闘メッセージ
                        // shop_sel_flg at KEY_DIR_7 or above shows the result: KEY_DIR_7 and
                        // KEY_DIR_14 report a purchase, KEY_DIR_10 and KEY_DIR_13 an exchange,
                        // KEY_DIR_8 a sale; any other value shows only the window and marker.
                        setFont(0, KEY_DIR_18);
                        fillRectRGB(0, 0, 640, 960, 0x7F000000, 0, 1);
                        window_draw(app, 0, 320, 640, 284, 1, 0, 100);

                        __setColor(app, 0xffffff);
                        if (japan) {
                            if (app.shop_sel_flg == KEY_DIR_7 || app.shop_sel_flg == KEY_DIR_14) {
                                drawString_sub(app, "購入しました。", 320, 448, 9);
                            } else if (app.shop_sel_flg == KEY_DIR_10 || app.shop_sel_flg == KEY_DIR_13) {
                                drawString_sub(app, "交換しました。", 320, 448 - 1, 9);
                            } else if (app.shop_sel_flg == KEY_DIR_8) {
                                drawString_sub(app, "売却しました。", 320, 448, 9);
                            }
                        } else {
                            if (app.shop_sel_flg == KEY_DIR_7 || app.shop_sel_flg == KEY_DIR_14) {
                                drawString_sub(app, "Made the purchase!", 320, 448, 9);
                            } else if (app.shop_sel_flg == KEY_DIR_10 || app.shop_sel_flg == KEY_DIR_13) {
                                drawString_sub(app, "Made the exchange!", 320, 448 - 1, 9);
                            } else if (app.shop_sel_flg == KEY_DIR_8) {
                                drawString_sub(app, "Made the sale!", 320, 448, 9);
                            }
                        }

                        draw_ptn(app, 204, 600, 574 + (app.sysTim / 4) % 5);
                        // A tap anywhere sends key 14, the same key as the cancel button.
                        sys_key_req(14, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);

                        setFont(0, iOldFontSize);
                    }
                }

                // メダル経験値
                if (app.shop_sel_flg == 0 || app.shop_mode != 8) {
                    // The party stats show except while a mode-8 window is open.
                    int iStatX = 0;
                    ply_stat_one_draw_sub(app, iStatX, KEY_DIR_26, 7);

                    // The equipment comparison runs only for ids below 400 whose item_dat_tbl
                    // column 0 has any of bits 0x010F, and only while the list is still.
                    if (app.mnuMax > 0 && app.shop_item_list[app.menu_csr] < 400 && app.menu_pos_spd_x == 0) {
                        if ((item_dat_tbl[app.shop_item_list[app.menu_csr]][0] & 0x010F) != 0) {
                            // One 160 px column per party member; soubi_para_draw gets the
                            // member's character id from slot 269 + e.
                            for (e = 0; e < app.player_max; e++) {
                                // 装備の増減
                                int iAt = 0;
                                // iAt classes the id by range: 300 to 399 gives 3, 280 to 299
                                // gives 2, 200 to 279 gives 1, lower ids 0; e.g. id 285 gives 2.
                                if (app.shop_item_list[app.menu_csr] >= 300) {
                                    iAt = 3;
                                } else if (app.shop_item_list[app.menu_csr] >= 280) {
                                    iAt = 2;
                                } else if (app.shop_item_list[app.menu_csr] >= 200) {
                                    iAt = 1;
                                }
                                soubi_para_draw(app, app.scr_hensu[269 + e], app.shop_item_list[app.menu_csr], iStatX + e * 160, KEY_DIR_26, iAt);
                            }
                        }
                    }
                }
            }

            // 右下ボタン
            if (app.shop_mode == 8 && app.selOdr != 0 && app.sys_save[KEY_DIR_17] != 0) {
                // キャンセルあり
                drawButtonKakinPointShop(app, true, app.sys_save[149] != 0 ? 0 : 1);
            } else {
                // The cancel variant needs mode 8, a non-zero selOdr and a non-zero
                // sys_save[KEY_DIR_17]; the second argument is 0 when sys_save[149] is set and 1
                // otherwise.
                drawButtonKakinPointShop(app, false, app.sys_save[149] != 0 ? 0 : 1);
            }

            ret |= 0x00001000;
        }

        /*** キャラクター描画 ***/
        if ((flg & SYS_KEY_BUTTON_OFF) != 0) {

            int x, y_;
            int darkenIndex;

            // Slots are drawn from 2 down to 0, so slot 0 is drawn last; darkenIndex is reset for
            // each slot.
            for (p = 2; p >= 0; p--) {
                darkenIndex = 100;
                if (app.bupNum[p] != 0) {
                    x = app.bupPosX[p];
                    y_ = app.bupPosY[p];

                    // bupImg of 11 or more draws image 4 at the stored position, with no scroll
                    // offset, mirroring or darkening.
                    if (app.bupImg[p] >= 11) {
                        // 定点で描画
                        _drawImageNum(app, 4, x, y_);
                    } else {
                        // Slot 2 moves with screen_ofx and slot 1 against it, e.g. an offset of 20
                        // puts them 40 px further apart; slot 0 stays put.
                        if (p == 2) {//プレイヤーは左右に動く
                            x += screen_ofx;
                        } else if (p == 1) {
                            x -= screen_ofx;
                        }

                        // Slot 1 is mirrored unless its bupChr is 2; the flag is cleared after the
                        // draw so it does not carry over to the next slot.
                        if (p == 1 && app.bupChr[p] != 2) {
                            shared_data.sprite_hanten_flg = 1;
                        }

                        //character active
                        if (app.bup_active_pos == p) {
                            darkenIndex = 100;
                        } else {
                            darkenIndex = KEY_DIR_ANA_ALL;
                        }

                        // Only the slot at bup_active_pos draws with darkenIndex 100; the others
                        // use KEY_DIR_ANA_ALL.
                        msg_bup_draw(app, x,
                                          y_,
                                          app.bupChr[p],
                                          app.bupNum[p], app.face_type[p], app.mouth_type[p], app.tere_type[p],
                                          app.bupCnt[p],
                                          darkenIndex);

                        shared_data.sprite_hanten_flg = 0;
                    }
                }
            }
        }

        /*** メッセージ描画 ***/
        if ((flg & 0x0008) != 0 || app.scr_msg_win_put_flg != 0) {
            // The message bit is reported in ret even when isHideMessageWindow hides the window.
            if (!isHideMessageWindow(app)) { //中央トークウィンドウ表示する
                if (app.scr_tbox_msg_flg != 0) {
                    // With a text-box message a scr_msg_wait of 2 suppresses the frame; without
                    // one, msg_window_draw runs only if scr_window_chk is non-zero, shifted by the
                    // screen offsets.
                    if (app.scr_msg_wait != 2) {
                        //1行待ちイベントの描画抑止
                        window_draw(app, 0, 360, 640, 242, 1, 0, 100);
                    }
                } else if (scr_window_chk(app) != 0) {
                    msg_window_draw(app, -screen_ofx, KEY_DIR_10 - screen_ofy, 0);
                }
            }
            ret |= 0x0008;
        }

        /*** スクリプト文章表示 ***/
        if ((flg & SYS_KEY_BUTTON_MOVE_END) != 0) {
            scr_msg_draw(app);
            // Bits from app.cptDrw are merged into flg only after the script text is drawn, so
            // they can enable the name and system-text sections below but none of those above.
            flg |= app.cptDrw;

            ret |= SYS_KEY_BUTTON_MOVE_END;
        }

        /*** 名前表示 ***/
        if ((flg & SYS_KEY_BUTTON_MOVE_END) != 0) {
            // The name is drawn only when scr_window_chk returns non-zero.
            if (scr_window_chk(app) != 0) {
                scr_name_draw(app);
            }
            ret |= SYS_KEY_BUTTON_MOVE_END;
        }

        /*** システム汎用テキスト表示 ***/
        if ((flg & 0x00008000) != 0) {
            for (e = 0; e < 4; e++) {
                // Four lines of any_str, one fontHeight apart, starting at y 186.
                _code_drawString(app, app.any_str[e], 0, 0xffff, USER_KEY_BUTTON_MAX, 186 + e * app.fontHeight, 0, 0xffff, 0, 0, 0);
            }
            // The prompt marker shows when efe_draw_flg is 0 or has bit 0x80 set.
            if (app.efe_draw_flg == 0 || (app.efe_draw_flg & 0x80) != 0) {
                draw_ptn(app, 204, 596 + screen_ofx, KEY_DIR_10 - screen_ofy + 146 + (app.sysTim / 4) % 5);
            }

            ret |= 0x00008000;
        }

        // Counts down once per call, whatever bits were passed, and holds at 0.
        if (app.mini_map_wait > 0) {
            app.mini_map_wait--;
        }

        // clrDrw was zeroed on entry, so only values stored in it during this call are merged into
        // ret; it is then zeroed again.
        ret |= (int)app.clrDrw;
        app.clrDrw = 0;

        return ret;
    }
}
