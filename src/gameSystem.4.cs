public partial class gameSystem
{
    // new-game party, one row per character 0..7: level, 3 element ids, 4 equipment items,
    // 9 starting skills (-1 = none)
    private short[][] ini_ply_data = {
        new short[] { 0, -1, -1, -1, -1, -1, -1, -1, 64, -1, -1, -1, -1, -1, -1, -1, -1 },
        new short[] { 0, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1 },
        new short[] { 0, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1 },
        new short[] { 0, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1 },
        new short[] { 0, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1 },
        new short[] { 0, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1 },
        new short[] { 0, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1 },
        new short[] { 0, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1 }
    };
    // new-game element values (scr_hensu 896..928), one row per character
    private sbyte[][] ini_zoku_data = {
        new sbyte[] { 0, 0, 0, 0, 0 },
        new sbyte[] { 0, 0, 0, 0, 0 },
        new sbyte[] { 0, 0, 0, 0, 0 },
        new sbyte[] { 0, 0, 0, 0, 0 },
        new sbyte[] { 0, 0, 0, 0, 0 },
        new sbyte[] { 0, 0, 0, 0, 0 },
        new sbyte[] { 0, 0, 0, 0, 0 },
        new sbyte[] { 0, 0, 0, 0, 0 }
    };
    // new-game job of characters 0..3
    private sbyte[] ini_job_tbl = { 0, 0, 0, 0 };
    // new-game second learned job of characters 0..3 (-1 = none)
    private sbyte[] ini_job_add_tbl = { -1, 1, -1, -1 };
    private string name_str_tbl;
    private static long dialog_trg;
    private static int exp_event_req_flg;

    /**
     * ダイアログを描画し、閉じられたら後始末をする
     */
    private int drawDialog(gameSystem.GameLib app)
    {
        int loop;
        int use_ok;
        int draw_flg = 0;

        if (app.dialogFlg != 0)
        {
            draw_flg = 1;
            this.dialog(app, "rewrite");
            // The dialog is torn down only when a bit of the 0x8400 mask is set in dialog_trg.
            // Otherwise it stays open and is redrawn each call.
            if ((dialog_trg & 0x8400L) != 0L)
            {
                if (app.gamPha == 13 || app.gamPha == 10)
                {
                    app.not_flip_cnt = 2;
                }
                app.diaSubStr = "";
                for (loop = 0; loop < 2; loop++)
                {
                    app.dia_sub_str[loop] = "";
                }
                app.dia_sub_str_col_num = 0;
                app.dia_str_col_num = 0;
                app.map_rewrite_flg = 1;
                app.dialogFlg = 0;
                app.dialog_disp_flg = 0;
                app.joy_wait = 5;
                // diaTim was copied from sysTim when the dialog text was set and has advanced once
                // per drawn frame since. Copying it back carries the timer forward past the frames
                // spent in the dialog. For example, opened at 100 and drawn 30 times, sysTim
                // resumes at 130.
                app.sysTim = app.diaTim;
                app.dlgDrwFlg = 0;
                // When menu flag 0x80000 is set, the party-member selection is reopened over
                // player_max instead of clearing both soft keys.
                if ((app.mnuFlg & 0x80000) != 0)
                {
                    app.sftKeyChg = app.sftKeyNum;
                    app.sftKeyNum = 0;
                    app.sftKeyChg2 = 21;
                    app.sftKeyNum2 = 21;
                    sel_ctrl_init(app, 2, app.selUse, app.player_max);
                    drag_ctrl_wait_set(0, 5);
                }
                else
                {
                    app.sftKeyChg = app.sftKeyNum;
                    app.sftKeyNum = 0;
                    app.sftKeyChg2 = app.sftKeyNum2;
                    app.sftKeyNum2 = 0;
                    drag_ctrl_wait_set(0, 5);
                    snd_req_sub(app, 23, 1);
                    // After the dialog closes, a pending item or skill use is resumed only if it
                    // is still possible. Otherwise every part of the use state is cleared
                    // together.
                    if (app.item_use_mode != 0)
                    {
                        use_ok = 0;
                        if (app.item_use_mode == 1 || app.item_use_mode == 2 || app.item_use_mode == 7)
                        {
                            if (get_have_item_num(app, app.use_item_num, 0, 0) != 0)
                            {
                                use_ok = 1;
                                if (app.item_use_mode == 2)
                                {
                                    sel_ctrl_init(app, 0, app.selUse, 2);
                                }
                                else
                                {
                                    sel_ctrl_sub_init(app, 2, app.selUse, app.player_max, 2, 1);
                                }
                                // Items whose column 2 in item_dat_tbl equals 85 are refused once
                                // GetBoardNum reaches 100, even when the item is held.
                                if (this.item_dat_tbl[(int)app.use_item_num][2] == 85 && GetBoardNum(app) >= 100)
                                {
                                    use_ok = 0;
                                }
                            }
                        }
                        else if (app.item_use_mode == 5 || app.item_use_mode == 6)
                        {
                            // If the shown character's parameter 6 is zero or below, or its state
                            // word has a bit of 0x48400 set, the use is kept without the SP check.
                            // In that case the selection cursor is not re-initialised.
                            if (chr_para_get(app, app.scr_hensu[269 + app.show_chr], 6) <= 0 || (app.scr_hensu[1040 + app.scr_hensu[269 + app.show_chr]] & 0x48400) != 0)
                            {
                                use_ok = 1;
                            }
                            else if (get_chr_sp(app, app.use_item_chr) >= ace_shouhi_sp_get(app, btl_narabi_idx_get(app, app.use_item_chr), this.skill_data_tbl[(int)app.use_item_num][0], app.use_item_num))
                            {
                                use_ok = 1;
                                if (app.item_use_mode == 6)
                                {
                                    sel_ctrl_init(app, 0, app.selUse, 2);
                                }
                                else
                                {
                                    sel_ctrl_sub_init(app, 2, app.selUse, app.player_max, 2, 1);
                                }
                            }
                        }
                        if (use_ok == 0)
                        {
                            app.mnuFlg &= ~0x2080;
                            app.use_item_num = -1;
                            app.use_item_chr = -1;
                            app.item_use_mode = 0;
                            app.use_item_wait_cnt = 0;
                            // With an empty item list, the system selection goes back to 0.
                            if (app.have_item_list_max <= 0)
                            {
                                app.selSys = 0;
                            }
                            app.sub_cock_draw_cancel_flg = 0;
                        }
                    }
                }
            }
        }
        return draw_flg;
    }

    private bool isChangeEulaQuestion(gameSystem.GameLib app, int selNum)
    {
        bool isChange = false;

        // Only title choices 0 to 2 consult eulaCheck. Any other choice never triggers the EULA
        // question.
        switch(selNum)
        {
            case 0:
            case 1:
            case 2:
                isChange = GSYS.eulaCheck();
                break;
            default:
                break;
        }

        return isChange;
    }

    private void changeNextPhasePhaTit(gameSystem.GameLib app, int selNum, bool isTitle)
    {
        // Audio is stopped and image slots 1, 2, 9, 3 and 10 are freed before game_load runs.
        if (selNum == 1)
        {
            this.bgm_stop(app);
            this.snd_stop(app, 0);
            this.image_delete(app, 1);
            this.image_delete(app, 2);
            this.image_delete(app, 9);
            this.image_delete(app, 3);
            this.image_delete(app, 10);
            this.game_load(app, 3);
            app.not_flip_cnt = 2;
        }
        else if (selNum == 3)
        {
            app.sftKeyChg = 0;
            app.selOpt = 0;
            app.selOptSta = 0;
            app.gamPha = 17;
            app.selMnu = 10;
            app.title_jump = 1;
            app.selSys = app.selGrp = 4;
        }
        else if (selNum == 4)
        {
            app.help_idx = app.help_sub_idx = 0;
            app.help_idx_sta = 0;
            app.sftKeyChg = 0;
            app.selMnu = 10;
            app.gamPha = 14;
            app.title_jump = 1;
            app.selSys = app.selGrp = 3;
        }
        else if (selNum == 2)
        {
            app.gamPha = 20;
            app.selMnu = 10;
            app.title_jump = 1;
            app.selSys = app.selGrp = 1;
        }
        else if (selNum == 5)	// プロモ
        {
            app.gamPha = 80;
            app.title_jump = 1;
        }
        else
        {
            app.gamPha = 57;
            app.sftKeyChg = 3;
            this.icade_key_csr_init();
            this.sel_ctrl_init(app, 1, 1, 2);
            app.genFlg = 0;
        }	
    }

    private void load_set(gameSystem.GameLib app, bool qflg)
    {
        int loop;

        // Names are rebuilt for the first four characters, the same ones that get names in
        // game_data_init.
        for (loop = 0; loop < 4; loop++)
        {
            this.name_str_set(app, loop);
        }
        app.fldNum = -1;
        app.plaNum = -1;
        app.continue_flg = 1;
        app.gamPha = 11;
        app.mini_map_pos = 0xff;
        app.mini_map_wait = 0;
        // This snapshots the loaded flags and variables into mem_flg and mem_hensu using the same
        // 7000 and 16500 sizes.
        for (loop = 0; loop < 7000; loop++)
        {
            app.mem_flg[loop] = app.scr_flg[loop];
        }
        for (loop = 0; loop < 16500; loop++)
        {
            app.mem_hensu[loop] = app.scr_hensu[loop];
        }
        app.sftKeyChg = 0;
        app.title_jump = (app.btl_jump = 0);
        app.image_ptn[1] = get_ply_ptn(app, (int)app.scr_hensu[269]);
        app.startGameTime = gameSystem.currentTimeMillis();
        app.suspendTime = 0L;
        app.map_name_idx = -1;
        app.map_name_cancel = 0;
        app.battle_flg = false;
        // When qflg is false, a menu selection below 5 is stored in system save byte 4 and written
        // out straight away. A pending return to phase 34 is redirected to 21.
        if (!qflg)
        {
            if (app.menu_sel < 5)
            {
                app.sys_save[4] = (sbyte)app.menu_sel;
                data_idx_save(app, app.sys_save, 0, 0, 256);
            }
            if (app.bk_gamPha == 34)
            {
                app.bk_gamPha = 21;
            }
        }
        // This keeps the system save copy of flag 140 in step with the loaded game, as
        // game_data_init does for a new game.
        app.sys_save[25] = app.scr_flg[140];
        app.keep_data_chk_start = 1;
        app.debComIdx = 0;
        msg_rireki_init(app);	// メッセージ履歴初期化
        gameSystem.FootPrint.Clear();
    }
            
    /***************************************************
     * カーソルキーの同時押し禁止
     */
    private int soft_all_chg_chk(gameSystem.GameLib app)
    {
        int key_cnt = 0;

        // -1 means no change is pending. The method returns 1 only when both soft-key pairs have a
        // change pending at the same time.
        if (app.sftKeyChg != -1 && app.sftKeyNum != app.sftKeyChg)
        {
            ++key_cnt;
        }

        if (app.sftKeyChg2 != -1 && app.sftKeyNum2 != app.sftKeyChg2)
        {
            ++key_cnt;
        }

        if (key_cnt > 1)
        {
            return 1;
        }
        return 0;
    }

    /**
     * ダイアログを表示する
     */
    private void dialog(gameSystem.GameLib app, string bstr)
    {
        string str = "";
        int i, wi, x, col, sub_str_y;
        int sel_y = 0;
        int[] st_y = new int[]{382,	// ダイアログ1行目のy座標
                               382,
                               382,
                               382,
                               382};
        int sub_y = 0;
        int def_col = 16777215;

        // Only a closed dialog is switched to style 1. A caller that has already set dialogFlg to
        // 2 or 3 keeps that style.
        if(app.dialogFlg == 0)
        {
            app.now_not_flip_flg = true;
            app.dialogFlg = 1;
        }
        this._setSoftLabel(app, 1, "");
        this._setSoftLabel(app, 0, "");
		
        // Any other string only stores the text and records the start time; nothing is drawn on
        // that call. The box is drawn on later "rewrite" calls made from drawDialog.
        if (bstr == "rewrite")
        {
            str = app.diaStr;
            app.dialog_disp_flg = 1;
        }
        else
        {
            app.diaStr = bstr;
            app.joy_wait = 5;
            app.diaTim = app.sysTim;
            return;
        }

        sub_str_y = 2;
        if (app.diaSubStr.Length > 0)	// サブの文があるとき
        {
            sub_str_y += 2;
            sub_y = -16;
            if (app.dia_sub_str[0].Length > 0)
            {
                sub_y = -32;
            }
        }

        // On the title phase the screen is blacked out and the text is centred on the wider of the
        // two strings. In other phases the scene is redrawn first so the box overlays it.
        if (app.gamPha == 0)
        {
            __setColor(app, 0x000000);
            _fillRect(0, 0, 640, 960);
            if (app.draw_gage_flg != 0)
            {
                this.draw_gage(app, (int)app.draw_gage_len);
            }
			
            wi = get_str_width(str);
            if (sub_str_y != 10)
            {
                int wi1 = get_str_width(app.diaSubStr);
                if (wi < wi1)
                {
                    wi = wi1;
                }
            }
            x = (640 - wi) / 2;
            __setColor(app, 0xffffff);
        }
        else
        {
            if (app.gamPha == 13)
            {
                this.gctrl_v2_ctrl_draw(app);
            }
            else if (app.gamPha == 21 && app.ttl_btl_flg)
            {
                // ロード画面のとき
                draw_title(app);	// バックのみ表示
                title_menu_back(app);
                menu_load_draw(app);
                title_menu_back_end(app);
            }
            else if (app.gamPha == 34)	// バトル中
            { 
                app.cptDrw |= 0x04;

                pha_btl(app);
            }
	
            if (app.mnuFlg != 0)
            {
                app.cptDrw = (short)(app.cptDrw | (int)app.mnuFlg);
            }

            if (app.scr_hensu[301] != 0)
            {
                this.select_shop_item(app, (int)app.scr_hensu[301]);
            }

            if (app.dlgDrwFlg != 0)
            {
                app.cptDrw = (short)(app.cptDrw | app.dlgDrwFlg);
            }

            if (!(app.gamPha == 21 && app.ttl_btl_flg))
            {
                this.cock_disp(app);
            }
	
            str_canvas_flush();
	
            if (app.dialogFlg == 1)	// ダイアログか
            {
                this.window_draw(app, 8, 205, 944, 230, 1, 10, 100);
                // The indicator cycles through 5 patterns, changing every 4 frames. For example,
                // diaTim 13 gives 13 / 4 % 5 = 3, which is pattern 358.
                this.draw_ptn(app, 204, 860, 355 + app.diaTim / 4 % 5);

                x = 320;
                sel_y = 9;
                this.setShadowColor(app, 0x000000);
                def_col = 16728878;
                if (app.dia_str_col_num != 0)
                {
                    def_col = 16777215;
                }
                // In every non-title branch the sub colour is set to -1, so no colour is set at
                // 467 and the sub lines keep def_col. The yellow and white choice below only takes
                // effect on the gamPha 0 path.
                app.dia_sub_str_col_num = -1;
                this.sys_key_req(15, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
            }
            else if (app.dialogFlg == 2)	// ダイアログか
            {
                this.fillRectRGB(0, 0, 640, 960, 0x7f000000, 0, 1);
                this.window_draw(app, 0, 256, 640, 284, 1, 0, 100);
                this.draw_ptn(app, 204, 596, 499 + app.diaTim / 4 % 5);

                x = 320;
                sel_y = 9;
                this.setShadowColor(app, 0x000000);
                def_col = 0xff432e;
                if (app.dia_str_col_num != 0)
                {
                    def_col = 0xffffff;
                }
                app.dia_sub_str_col_num = -1;
                this.sys_key_req(15, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
            }
            else if (app.dialogFlg == 3)	// ダイアログか
            {
                this.fillRectRGB(0, 0, 640, 784, 0x7f000000, 0, 1);
                this.window_draw(app, 8, 205, 944, 230, 1, 10, 100);
                this.draw_ptn(app, 204, 860, 355 + app.diaTim / 4 % 5);

                x = 320;
                sel_y = 9;
                this.setShadowColor(app, 0x000000);
                def_col = 0xff432e;
                if (app.dia_str_col_num != 0)
                {
                    def_col = 0xffffff;
                }
                app.dia_sub_str_col_num = -1;
                this.sys_key_req(15, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
            }
            else
            {
                this.fillRectRGB(0, 0, 640, 960, 0x7f000000, 0, 1);
                this.window_draw(app, 0, 256, 640, 284, 1, 0, 100);
                this.draw_ptn(app, 204, 596, 499 + app.diaTim / 4 % 5);

                x = 320;
                sel_y = 9;
                this.setShadowColor(app, 0x000000);
                def_col = 0xff432e;
                if (app.dia_str_col_num != 0)
                {
                    def_col = 0xffffff;
                }
                app.dia_sub_str_col_num = -1;
                this.sys_key_req(15, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
            }
            app.diaTim++;
        }
        // 描画
        setFont(0, 32);

        __setColor(app, def_col);
        // st_y is indexed by dialogFlg - 1, so dialogFlg must be 1 to 5 whenever text is drawn.
        // sub_y lifts the whole block so the extra lines fit. With both sub strings present, the
        // main line sits at 350, diaSubStr at 386 and dia_sub_str[0] at 422.
        this.drawString_sub(app, str, x, st_y[app.dialogFlg - 1] + sub_y, sel_y);
        // sub_str_y differs from 2 only when diaSubStr is non-empty.
        if (sub_str_y != 2)
        {
            this.drawString_sub(app, app.diaSubStr, x, st_y[app.dialogFlg - 1] + 36 + sub_y, sel_y);
        }
        if (app.dia_sub_str_col_num == 0)
        {
            __setColor(app, 0xffd622);
        }
        else if (app.dia_sub_str_col_num != -1)
        {
            __setColor(app, 0xffffff);
        }
        for (i = 0; i < 2; i++)
        {
            if (app.dia_sub_str[i].Length > 0)
            {
                this.drawString_sub(app, app.dia_sub_str[i], x, st_y[app.dialogFlg - 1] + (i + 2) * 36 + sub_y, sel_y);
            }
        }
        // The dialog is drawn with size 32 text. The default size 24 is restored so later drawing
        // is unaffected.
        setFont(0, 24);
    }

    /***********************************************
     * ゲームデータ初期化
     */
    private void game_data_init(gameSystem.GameLib app)
    {
        int loop, loop2, plus_val;
        int[] sp_table = new int[] {
            896, 904, 912, 920, 928
        };
        this.story_notify_init(app);
        this.monster_zukan_ctrl_all_init();
        exp_event_req_flg = 0;
        app.plyIdx = 0;
        // Every script flag and variable is zeroed first. All the per-character values below are
        // written on top of this cleared state.
        for (loop = 0; loop < 7000; loop++)
        {
            app.scr_flg[loop] = 0;
        }
        for (loop = 0; loop < 16500; loop++)
        {
            app.scr_hensu[loop] = 0;
        }

        this.sint_set(app, app.scr_hensu, 308, 100);

        this.bcombo_data_init(app);

        // プレーヤーパラメータ初期化
        for (loop = 0; loop < 8; loop++)
        {
            app.scr_hensu[738 + loop] = this.ini_ply_data[loop][0];
            app.scr_hensu[514 + loop] = -1;
            app.scr_hensu[522 + loop] = -1;
            app.scr_hensu[3192 + loop] = -1;
            app.scr_hensu[530 + loop] = -1;
            app.scr_hensu[466 + loop] = -1;
            app.scr_hensu[594 + loop] = -1;
            app.scr_hensu[1219 + loop] = -1;
            app.scr_hensu[1227 + loop] = -1;
            app.scr_hensu[1235 + loop] = -1;
            app.scr_hensu[864 + loop * 4] = this.ini_ply_data[loop][1];
            app.scr_hensu[865 + loop * 4] = this.ini_ply_data[loop][2];
            app.scr_hensu[866 + loop * 4] = this.ini_ply_data[loop][3];
            app.scr_hensu[867 + loop * 4] = -1;
            app.scr_hensu[538 + loop] = 0;
            app.scr_hensu[984 + loop] = 0;
            app.scr_hensu[992 + loop] = 0;
            this.lvup_dat_set(app, loop, 2);
            app.scr_hensu[792 + loop] = 100;
            app.scr_hensu[800 + loop] = 100;
            // A negative table value means the slot starts empty. Columns 4 to 7 fill equipment
            // slots 0, 1, 3 and 4.
            if (this.ini_ply_data[loop][4] >= 0)
            {
                this.item_soubi(app, 0, -1, loop, this.ini_ply_data[loop][4], 0);
            }
            if (this.ini_ply_data[loop][5] >= 0)
            {
                this.item_soubi(app, 1, -1, loop, this.ini_ply_data[loop][5], 0);
            }
            if (this.ini_ply_data[loop][6] >= 0)
            {
                this.item_soubi(app, 3, -1, loop, this.ini_ply_data[loop][6], 0);
            }
            if (this.ini_ply_data[loop][7] >= 0)
            {
                this.item_soubi(app, 4, -1, loop, this.ini_ply_data[loop][7], 0);
            }
            plus_val = 0;
            // Only the first four characters get their starting skill bits set. A table value n
            // sets bit n + 1.
            for (loop2 = 8; loop2 <= 16; loop2++)
            {
                if (this.ini_ply_data[loop][loop2] >= 0)
                {
                    if (loop < 4)
                    {
                        this.sint_bit_set(app, app.scr_hensu, 3229 + loop * 32, 32, this.ini_ply_data[loop][loop2] + 1, 1);
                    }
                }
            }
            this.ace_skill_reset(app, loop);
            this.sint_set2(app, app.scr_hensu, 394 + loop, 1115 + loop, this.chr_para_get(app, loop, 8));
            app.scr_hensu[410 + loop] = (short)((int)app.scr_hensu[418 + loop] + (int)app.scr_hensu[554 + loop] + (int)app.scr_hensu[730 + loop]);
            for (loop2 = 0; loop2 < 5; loop2++)
            {
                app.scr_hensu[sp_table[loop2] + loop] = this.ini_zoku_data[loop][loop2];
                app.scr_hensu[426 + loop + loop2 * 8] = 0;
            }
            if (loop < 4)
            {
                // プレイヤー名前初期化
                if (japan)
                {
                    app.ply_name_tbl[loop] = chr_name_tbl[loop];
                }
                else
                {
                    app.ply_name_tbl[loop] = e_chr_name_tbl[loop];
                }
                this.name_data_set(app, app.ply_name_tbl[loop], loop);
                this.ply_job_add(app, loop, (int)this.ini_job_tbl[loop]);
                if (this.ini_job_add_tbl[loop] >= 0)
                {
                    this.ply_job_add(app, loop, (int)this.ini_job_add_tbl[loop]);
                }
                this.ply_job_chg(app, loop, (int)this.ini_job_tbl[loop], 0);
            }
            app.scr_hensu[1013 + loop] = 2;

            app.scr_hensu[776 + loop] = 0;
            app.scr_hensu[784 + loop] = 0;
            app.scr_hensu[768 + loop] = 0;
        }

        app.scr_hensu[275] = 9999;
        app.scr_hensu[293] = 9999;
        app.scr_hensu[299] = 0;
        app.scr_flg[140] = 0;
        // The saved copy of flag 140 is written to system save data at once, not only with the
        // game save.
        app.sys_save[25] = app.scr_flg[140];
        data_idx_save(app, app.sys_save, 0, 0, 256);
        app.scr_hensu[260] = 0;
        app.scr_hensu[1114] = app.scr_hensu[260];

        this.sint_bit_set(app, app.scr_hensu, 312, 3, 1, 1);

        // All six party slots are emptied with -1, then character 0 is placed in the first slot.
        for (loop = 0; loop < 6; loop++)
        {
            app.scr_hensu[269 + loop] = -1;
        }
        app.scr_hensu[269] = 0;

        app.encounter_init_flg = 1;
        app.scr_hensu[89] = 6;
        app.scr_hensu[258] = -1;
        app.scr_hensu[98] = -1;
        app.scr_hensu[393] = 0;
        app.scr_hensu[762] = 111;
        app.scr_hensu[1000] = 0;
        this.have_item_list_init(app);
        this.effect_work_init();
        app.scr_flg[60] = 1;
        app.scr_flg[101] = 0;
        app.keep_data_chk_start = 1;
        app.ship_chk_cancel = 0;
        app.gchr_talk_id = -1;
        if (GetTicket(app) != 0)
        {
            this.item_dat_set2(app, 426, GetTicket(app));
        }
        if (this.shared_data.crack_flg == 0)
            app.scr_flg[29] = 0;
        else
            app.scr_flg[29] = 1;

        // This fills variables 6000 to 10012 with -1 (6000 + 4012 = 10012), then marks 6000 and
        // the four growth-board slots. Variable 10013 onward, read per character in
        // save_item_make, lies outside this range and keeps the zero set above.
        for (loop = 0; loop < 4013; loop++)
        {
            app.scr_hensu[loop + 6000] = -1;
        }
        app.scr_hensu[6000] = 0;
        // The board list is cleared before the boards are created, so a new game never inherits
        // boards from a previous session.
        if (GrowthBoardData.BoardList != null)
        {
            GrowthBoardData.BoardList = null;
        }
        for (loop = 0; loop < 4; loop++)
        {
            CreateGrowthBoard(app, loop + 1, false);
            // Each growth board entry uses a stride of 3, so the character numbers land at 6001,
            // 6004, 6007 and 6010.
            app.scr_hensu[6001 + loop * 3] = (short)loop;
        }
        app.scr_hensu[59] = 0;
        app.scr_flg[185] = 0;
        if (this.shared_data.crack_flg != 0)
        {
            app.scr_flg[185] = 2;
        }
        else if (app.sys_save[32] != 0)
        {
            app.scr_flg[185] = 1;
        }
        app.scr_flg[137] = 1;
        app.scr_flg[177] = 1;
    } 

    /***********************************************
     * セーブ所持アイテムを作成
     */
    private void save_item_make(gameSystem.GameLib app)
    {
        int loop, loop2, loop3, save_n, name_num, plus_val;
        sbyte[] namedt = new sbyte[10];
        short name_n;
        // Menu rows 0 to 2 map to save numbers 0 to 2 and rows 3 to 4 to save numbers 5 to 6. The
        // files read are therefore indexes 2, 3, 4, 7 and 8.
        int[] index_n = new int[]{0, 5};
        sbyte[] mem_flg = new sbyte[7000];
        short[] mem_hensu = new short[16500];

        for (loop = 0; loop < 5; loop++)
        {
            // メニュー表示
            if (japan)
            {
                if (loop < 3)
                {
                    app.menu_one_page_data[loop] = ("データ．" + this.get_str_large_num(app, loop + 1, 1));
                    save_n = index_n[0] + loop;
                }
                else
                {
                    app.menu_one_page_data[loop] = ("データ．" + this.get_str_large_num(app, loop + 1, 1));
                    save_n = index_n[1] + (loop - 3);
                }
            }
            else
            {
                if (loop < 3)
                {
                    app.menu_one_page_data[loop] = ("File " + this.get_str_large_num(app, loop + 1, 1));
                    save_n = index_n[0] + loop;
                }
                else
                {
                    app.menu_one_page_data[loop] = ("File " + this.get_str_large_num(app, loop + 1, 1));
                    save_n = index_n[1] + (loop - 3);
                }
            }
            // データロード
            if (this.data_idx_load(app, app.any_buff, (2 + save_n), 40000) > 0)
            {
                // The buffer holds the 7000 flag bytes first, followed by the 16500 variables as
                // shorts. This must match the sizes copied in load_set and cleared in
                // game_data_init.
                data_move_byte2byte(mem_flg, app.any_buff, 0, 0, 7000);
                data_move_byte2short(mem_hensu, app.any_buff, 0, 7000, 16500);

                app.sav_tmp_dat[loop][1] = (sbyte)mem_hensu[260];	// 今いる地名
                app.sav_tmp_dat[loop][2] = mem_hensu[284];
                // Play time is packed as whole units of 60 in the high byte and the remainder in
                // the low byte. For example, 125 in mem_hensu[285] becomes 2 << 8 | 5 = 517.
                app.sav_tmp_dat[loop][3] = (short)(mem_hensu[285] / 60 << 8 | mem_hensu[285] % 60);

                app.sav_tmp_dat[loop][4] = mem_hensu[765];

                app.sav_tmp_dat[loop][5] = 0;

                // Bit 0 marks the slot as occupied, and bits 1 to 2 take the low two bits of
                // mem_hensu[90]. For example, a value of 3 gives 1 | 6 = 7. Empty slots below get
                // 0 here, so bit 0 is clear.
                app.sav_tmp_dat[loop][0] = (short)(1 | (mem_hensu[90] << 1 & 6));

                // ゴールド
                app.sav_tmp_dat[loop][6] = mem_hensu[308];
                app.sav_tmp_dat[loop][7] = mem_hensu[309];

                app.sav_tmp_dat[loop][64] = mem_flg[140];

                for (loop2 = 0; loop2 < 6; loop2++)
                {
                    plus_val = app.sav_tmp_dat[loop][8 + loop2] = mem_hensu[269 + loop2];

                    // Only party entries 0 to 5 are summarised. An empty entry is -1, and for it
                    // the other columns of that row are not written.
                    if (plus_val >= 0 && plus_val < 6)
                    {
                        app.sav_tmp_dat[loop][16 + loop2] = mem_hensu[738 + plus_val];		// 種族
                        this.sint_set2(app, app.sav_tmp_dat[loop], 24 + loop2, 89 + loop2, this.sint_get2(app, mem_hensu, 394 + plus_val, 1115 + plus_val));
                        app.sav_tmp_dat[loop][32 + loop2] = mem_hensu[410 + plus_val];
                        app.sav_tmp_dat[loop][40 + loop2] = mem_hensu[1040 + plus_val];
                        this.sint_set2(app, app.sav_tmp_dat[loop], 48 + loop2, 97 + loop2, this.sint_get2(app, mem_hensu, 402 + plus_val, 1123 + plus_val) + this.sint_get2(app, mem_hensu, 546 + plus_val, 1131 + plus_val) + this.sint_get2(app, mem_hensu, 722 + plus_val, 1139 + plus_val));
                        // This is the same three-way sum that game_data_init stores at 410.
                        app.sav_tmp_dat[loop][56 + loop2] = (short)((int)mem_hensu[418 + plus_val] + (int)mem_hensu[554 + plus_val] + (int)mem_hensu[730 + plus_val]);
                        app.sav_tmp_dat[loop][105 + loop2] = mem_hensu[800 + plus_val];
                        app.sav_tmp_dat[loop][113 + loop2] = mem_hensu[792 + plus_val];
                        if (plus_val == 0)
                        {
                            app.sav_tmp_dat[loop][65 + loop2] = 0;
                        }
                        else
                        {
                            // Character 0 always reads 0 here. Characters 1 to 5 read variables 39
                            // to 43.
                            app.sav_tmp_dat[loop][65 + loop2] = mem_hensu[39 + plus_val - 1];
                        }

                        app.sav_tmp_dat[loop][121 + loop2] = mem_hensu[3394 + plus_val];
                        // Each character has a 12-entry row starting at 3400 + plus_val * 12,
                        // indexed by the value stored at 3394 + plus_val.
                        app.sav_tmp_dat[loop][129 + loop2] = mem_hensu[3400 + plus_val * 12 + (int)mem_hensu[3394 + plus_val]];
                        if (plus_val < 4)
                        {
                            app.sav_tmp_dat[loop][137 + loop2] = mem_hensu[10013 + plus_val];
                        }

                        app.sav_tmp_dat_name[loop][loop2] = "";
                        // A zero length byte at 1512 + plus_val * 20 means the name is stored as
                        // ten 16-bit indexes into name_str_tbl. These start at 1352 + plus_val *
                        // 20, low byte first, and entries equal to -1 are skipped. A nonzero value
                        // is the byte count of a UTF-8 name that follows it directly. For example,
                        // for plus_val 2 the length byte is at 1552 and the indexes occupy 1392 to
                        // 1411.
                        if (mem_flg[1512 + plus_val * 20] == 0)
                        {
                            for (loop3 = 0; loop3 < 10; loop3++)
                            {
                                name_num = 1352 + plus_val * 10 * 2;
                                name_n = (short)((mem_flg[name_num + loop3 * 2] & 0xff) | ((mem_flg[name_num + loop3 * 2 + 1] & 0xff) << 8));	// 名前
                                if (name_n != -1)
                                {
                                    app.sav_tmp_dat_name[loop][loop2] += this.name_str_tbl[name_n];
                                }
                            }
                        }
                        else
                        {
                            var namedts = new byte[mem_flg[1512 + plus_val * 20]];
                            for (loop3 = 0; loop3 < namedts.Length; loop3++)
                            {
                                namedts[loop3] = (byte)mem_flg[1512 + plus_val * 20 + 1 + loop3];
                            }
                            app.sav_tmp_dat_name[loop][loop2] = System.Text.Encoding.UTF8.GetString(namedts);
                        }
                    }
                }
            }
            else
            {
                app.sav_tmp_dat[loop][0] = 0x00;
                app.sav_tmp_dat[loop][1] = 47;
                app.sav_tmp_dat[loop][64] = 1;
            }
        }
    }
}
