/*
 * Drives the return from the save menu, the load screen and the settings screen of the system
 * menu, plus a button that opens the full EULA. menu_load_init copies the selection state into the
 * bk_ fields. It then either pushes menu_load_ctrl, menu_load_draw and menu_load_ret with add_menu
 * or, when title_jump is non-zero, sets gamPha instead; the return handlers and the title exit
 * path copy the bk_ fields back. Loading runs as a two-phase state machine in sys_menu_pha: 0x15
 * is the slot list and 0x16 the yes/no confirmation, and the ret handler steps back from 0x16 to
 * 0x15 before leaving. The interstitial flags link menu_save_ret to the ad request calls, and the
 * EULA button keeps its own frame countdown in eula_wait.
 */
using System;

public partial class gameSystem
{
    private bool kakin_point_henkou;
    /// <summary>
    /// Frame countdown for the EULA button: set to 8 when the button fires and decremented by each
    /// ctrlButtonEula call. While it is non-zero the button is hidden and input is swallowed.
    /// </summary>
    private int eula_wait;
    /// <summary>
    /// Bit position in joyTrg that triggers the EULA button; initButtonEula sets it to KEY_DIR_13
    /// (27), so the test is against 1L &lt;&lt; 27.
    /// </summary>
    private int keyButtonEula;

    public const int KEY_DIR_4 = 18; /***< 十字キー左 */
    public const int KEY_DIR_5 = 19; /***< 十字キー左上 */
    public const int KEY_DIR_6 = 20; /***< 十字キー上 */
    public const int KEY_DIR_7 = 21; /***< 十字キー右上 */
    public const int KEY_DIR_8 = 22; /***< 十字キー右 */
    public const int KEY_DIR_9 = 23; /***< 十字キー右下 */
    public const int KEY_DIR_10 = 24; /***< 十字キー下 */
    public const int KEY_DIR_11 = 25; /***< 十字キー左下 */
    public const int KEY_DIR_12 = 26; /***< ＹＹボタン(ＦＮボタン増設) */
    public const int KEY_DIR_13 = 27; /***< ＺＺボタン(ＦＮボタン増設) */
    public const int KEY_DIR_18 = 32; /***< Ｏボタン 決定 */
    public const int KEY_DIR_23 = 37; /***< ＴＴボタン 選択 */
    public const int KEY_DIR_26 = 40; /***< Ｘボタン 取消 */
    public const int KEY_DIR_ALL = 55; /***< 全部 */
    public const int KEY_DIR_MAX = 56; /***< 最大値 */
    /// <summary>
    /// The _KEY_DIR_ values are bit masks on joyTrg. The KEY_DIR_ values above are plain numbers
    /// that this file uses as bit positions, font sizes, offsets and array indexes.
    /// </summary>
    public const long _KEY_DIR_SELECT = 0x0000000000000400;	/**< Form 選択 */
    public const long _KEY_DIR_SOFT1 = 0x0000000000000100;	/**< Form ｿﾌﾄ1 取消 */
    public const int SYS_KEY_BUTTON_ON = 0x00000100;      // ボタンＯＮ
    public const int SYS_KEY_BUTTON_MOVE_END = 0x00000400;      // ボタン入力後の次のボタン受付待ち
    public const int USER_KEY_BUTTON_MAX = 64;  // ユーザーボタンの数


    private int font_size;

    /// <summary>
    /// Compared with 2 in menu_save_ret to pick the shop return that goes through menu_kakin_ret.
    /// </summary>
    private int menu_func_exec_idx;

    private int menu_ret_snd_cancel_flg;

    // 全画面広告
    private int interstitial_request_cancel_flg;
    private int interstitial_request_flg;

    // セーブ開始後のバナー広告ロード開始抑止
    private int game_load_admob_cancel_flg;


    // 1次元目　OK・キャンセルは不要
    // terms button: its label, and the version line ({0} = GSYS.eulaVer())
    private string[] eula_pp_str = { "Terms of Use", "Version {0}" }, e_eula_pp_str = { "Terms of Use", "Version {0}" };

    private void menu_save_ret(GameLib app)
    {
        kakin_point_henkou = false;

        if (app.kakin_shop_flg == 2 || app.kakin_shop_flg == 3 || app.kakin_gatya_flg > 0)
        {
            // Bit 0x4000000 of cptDrw is set whenever shop state 2 or 3 or a gacha state is
            // active, whatever the phase.
            app.cptDrw |= 0x4000000;
        }

        // Phase 0x19 is the save slot list. Leaving it restores the selection state backed up in
        // the bk_ fields and returns either to the System menu or to the shop or gacha selection
        // when those flags are set.
        if (app.sys_menu_pha == 0x19)
        {
            app.selNum = app.bk_selNum;
            app.selVec = app.bk_selVec;
            app.selMax = app.bk_selMax;
            app.selXlen = app.bk_selXlen;
            app.selLoopMode = app.bk_selLoopMode;

            sel_ctrl_sub_init(app, 2, app.selSys, 5, 3, 1);
            app.sub_cock_draw_cancel_flg = 0;

            if (app.scut_save_flg == 0)
            {
                if (japan == true)
                    app.menu_title = "システム";
                else
                    app.menu_title = "System";
            }

            // Shop state 2 with menu_func_exec_idx 2 goes through menu_kakin_ret. Other shop-2
            // returns drop the shop state to 1 and rebuild the shop selection by copying selOpt,
            // selUse and selSubMnu back into selSys, selGrp and selAsk.
            if (app.kakin_shop_flg == 2 && menu_func_exec_idx == 2)
            {
                menu_kakin_ret(app);
                app.review_flg = 0;
                app.kakin_jump_flg = 0;
                interstitial_request_cancel_flg = 1;
            }
            else if (app.kakin_shop_flg == 2)
            {
                app.kakin_shop_flg = 1;
                app.sftKeyChg = 3;
                app.sftKeyChg2 = 0;
                if (app.selUse == 0)
                {
                    if (japan == true)
                        app.menu_title = "購入";
                    else
                        app.menu_title = "Buy";
                }
                else
                {
                    if (japan == true)
                        app.menu_title = "ショップ";
                    else
                        app.menu_title = "Shop";

                    app.koukoku_buy_chk = 0;
                    app.bk_kakin_point = -1;
                }

                app.review_flg = 0;
                app.kakin_jump_flg = 0;
                app.map_rewrite_flg = 1;
                app.selSys = app.selOpt;
                app.selGrp = app.selUse;
                app.selAsk = app.selSubMnu;
                kakin_sel_ctrl_init(app, app.selGrp);
                interstitial_request_cancel_flg = 1;
            }
            else if (app.review_flg != 0)
            {
                if (japan == true)
                    app.menu_title = "レビュー";
                else
                    app.menu_title = "Review";
            }
            else if (app.kakin_gatya_flg > 0)
            {
                app.selSys = app.selOpt;
                app.selGrp = app.selUse;
                // The gacha state is cleared when the restored selSys is 0.
                if (app.selSys == 0)
                    app.kakin_gatya_flg = 0;

                kakin_sel_ctrl_init(app, app.selGrp);
                interstitial_request_cancel_flg = 1;
            }
            else
            {
                // Plain return to the System menu: selMnu is 10, or 11 when the shop state is 3.
                app.selMnu = 10;
                if (app.kakin_shop_flg == 3)
                    app.selMnu = 11;
                app.not_flip_cnt = 4;
            }

            // When a save asked for an ad, a load is requested only if no shop or gacha branch
            // above set the cancel flag. The interstitial is then requested either way, and the
            // return sound is suppressed through menu_ret_snd_cancel_flg.
            if (app.save_admob_req_flg != 0)
            {
                if (interstitial_request_cancel_flg == 0)
                    interstitial_load_request(app, 1, 0);

                interstitial_request_flg = 1;
                interstitial_req(app, -1, 0);
                menu_ret_snd_cancel_flg = 1;
            }

            app.save_admob_req_flg = 0;
            kill_menu();
        }
        else if (app.sys_menu_pha == 0x1a)
        {
            // Phase 0x1a only steps back to the slot list 0x19; soft key set 9 is chosen when
            // clr_save_flg is set.
            app.sys_menu_pha = 0x19;

            if (app.clr_save_flg != 0)
            {
                app.sftKeyChg = 9;
            }
            app.sftKeyChg2 = 0;
        }
    }

    private void menu_load_init(GameLib app)
    {
        // These bk_ copies are read back by menu_load_ret and by the title exit in menu_load_ctrl,
        // so nothing else may overwrite them while the load screen is open.
        app.bk_selNum = app.selNum;
        app.bk_selVec = app.selVec;
        app.bk_selMax = app.selMax;
        app.bk_selXlen = app.selXlen;
        app.bk_selLoopMode = app.selLoopMode;

        app.menu_csr = app.sys_save[4];

        app.selSys = 1;
        app.menu_idx_start = app.menu_csr;

        save_item_make(app);

        app.sftKeyChg = 3;

        app.genFlg = 0;
        app.selGrp = 1;
        app.loadAsk = 0;

        // With title_jump 0 the load screen is a pushed menu; otherwise gamPha is set to 0x15 and
        // no menu is pushed.
        if (app.title_jump == 0)
        {
            add_menu(menu_load_ctrl, menu_load_draw, menu_load_ret);
            app.sub_cock_draw_cancel_flg = 1;
        }
        else
        {
            app.sftKeyChg2 = 0;
            app.gamPha = 0x15;
        }

        app.selEqu = 3;

        // Only this second assignment counts, so the load list has 5 entries. A stored cursor of 5
        // or more starts at slot 0; for example, sys_save[4] = 7 gives menu_csr 0.
        app.selEqu = 5;
        if (app.menu_csr >= app.selEqu)
            app.menu_csr = 0;


        if (japan == true)
            app.menu_title = "ロード";
        else
            app.menu_title = "Load";

        menu_flick_init(app);
        page_window_touch_init(app);

        app.sys_menu_pha = 0x15;
    }

    private void menu_load_ctrl(GameLib app)
    {
        int i, j = 0, k = 0;

        // Input is read only while menu_act_time is 0 and title_menu_end_flg is clear. Once the
        // flag is set, the next call skips straight to the restore at the end.
        if (app.menu_act_time == 0 && app.title_menu_end_flg == 0)
        {
            if (app.sys_menu_pha == 0x15)
            {
                i = menu_flick_chk(app, app.menu_csr, app.selEqu - 1);

                // When menu_flick_chk returns 0 the page buttons are checked; 2 and 3 jump to the
                // first and the last slot.
                if (i == 0)
                {
                    // Entries per page are capped at ONE_PAGE_SAVE. The tapped page (i - 1)
                    // becomes a slot by multiplying with selEqu / maxOnePage, capped at selEqu -
                    // 1. For example, with ONE_PAGE_SAVE of 5 or more, selEqu 5 gives maxOnePage 5
                    // and maxPage 1, so i = 3 jumps to slot 2.
                    int maxOnePage = app.selEqu;

                    if (maxOnePage >= ONE_PAGE_SAVE)
                        maxOnePage = ONE_PAGE_SAVE;

                    int maxPage = app.selEqu / maxOnePage;

                    i = page_window_touch_ctrl(app, 320, 302, 24, 40, maxOnePage, app.menu_csr);
                    if (i > 0)
                    {
                        int jump = (i - 1) * maxPage;
                        if (jump >= app.selEqu)
                            jump = app.selEqu - 1;

                        // Tapping the page that is already the start index only resets the touch
                        // state, with no sound or scroll.
                        if (i - 1 != app.menu_idx_start)
                        {
                            snd_req_sub(app, 0x17, 1);

                            menu_flick_set(app, jump, app.menu_idx_start, 1, 0);
                        }
                        else
                            page_window_touch_init(app);
                    }
                }
                else if (i == 2)
                    menu_flick_set(app, 0, app.menu_idx_start, 1, 1);
                else if (i == 3)
                    menu_flick_set(app, app.selEqu - 1, app.menu_idx_start, 1, 1);

                // Slots can be picked only while genCnt is 0 and either selGrp or title_jump is
                // non-zero; otherwise menu_sel is -1 for this frame.
                if (app.genCnt == 0 && (app.selGrp != 0 || app.title_jump != 0))
                {
                    app.menu_sel = menu_proc(app, app.menu_one_page_data, app.selEqu, app.selEqu, -1, -1, 95, 0, -1, app.cur_col, -1, USER_KEY_BUTTON_MAX, 3);
                }
                else
                    app.menu_sel = -1;

                i = menu_flick_ctrl(app, ref app.menu_csr, 1);
                if (i != 0)
                {
                    // After a flick step, a pending jump index (-1 when there is none) wins over
                    // the cursor and is consumed; otherwise the page start follows the cursor.
                    if (app.menu_flick_jump_idx >= 0)
                    {
                        app.menu_csr = app.menu_idx_start = app.menu_flick_jump_idx;
                        app.menu_flick_jump_idx = -1;
                    }
                    else
                        app.menu_idx_start = app.menu_csr;
                }

                // A pick is taken only when neither joyTrg bit 0x100 (soft 1) nor bit 0x200 is set
                // this frame, and the slot's sav_tmp_dat entry 0 is non-zero.
                if ((app.selGrp != 0 || app.title_jump != 0) && app.menu_sel != -1 && (app.joyTrg
                    & 0x300L) == 0L && app.sav_tmp_dat[app.menu_sel][0] != 0)
                {
                    // どこでもバトルは出現マス数001のセーブデータのみ可能
                    if (app.sav_tmp_dat[app.menu_sel][4] == 0 && app.ttl_btl_flg == true)
                    {
                        // A refused slot opens dialog type 4 and leaves the phase at 0x15.
                        app.dialogFlg = 4;

                        if (japan == true)
                            dialog(app, "どこでもバトルに使用できないセーブデータです。");
                        else
                            dialog(app, "This save data cannot be used for Anywhere Battles.");
                    }
                    else
                    {
                        // The confirmation starts on answer 0 of two; answer 1 acts as No below.
                        app.selAsk = 0;
                        sel_ctrl_init(app, 0, app.selAsk, 2);
                        app.sys_menu_pha = 0x16;
                        app.sftKeyChg2 = 0;
                    }
                }
            }
            else if (app.sys_menu_pha == 0x16)
            {
                // Key bits 0xC0000 (positions 18 and 19) pick an answer by index. Pressing the
                // answer already selected, or any such press in touch mode, sets k, and the answer
                // is confirmed on this same frame. In key mode a changed answer only moves the
                // cursor, with a sound.
                if ((app.joyTrg & 0xC0000L) != 0L)
                {
                    i = get_sc_key_idx(app.joyTrg & 0xC0000L) - 4;
                    if (app.selAsk != i)
                    {
                        app.selAsk = i;
                        sel_ctrl_init(app, 0, app.selAsk, 2);
                        if (touch_mode == 0)
                        {
                            snd_req_sub(app, 22, 1);
                        }
                        else
                        {
                            k = 1;
                        }
                    }
                    else
                    {
                        k = 1;
                    }
                }
                else
                    app.selAsk = sel_ctrl(app);

                // Cancel sets j so that the title exit check at the end does not treat this same
                // press as leaving the screen, because the phase is already back at 0x15.
                if ((app.joyTrg & _KEY_DIR_SOFT1) != 0L)
                {
                    snd_req_sub(app, 0x17, 1);
                    app.sys_menu_pha = 0x15;
                    j = 1;
                    app.sftKeyChg2 = 0;
                }
                else if ((app.joyTrg & _KEY_DIR_SELECT) != 0L || k != 0)
                {
                    if(app.selAsk == 1 )snd_req_sub(app, 0x17, 1);

                    j = 1;
                    if (app.selAsk == 1)
                    {
                        app.sys_menu_pha = 0x15;
                        app.sftKeyChg2 = 0;
                    }
                    else
                    {
                        // ロードしたらこの時点で全画面広告リクエスト出したいのでreturnはしない

                        // ロード前の処理は一応ここで終わらせておく(menu_save_ret参照)
                        if (interstitial_req_chk(app) == false)
                        {
                            // The confirm sound plays only when interstitial_req_chk returns
                            // false.
                            snd_req_sub(app, 0x17, 1);
                        }

                        // Before the load, sound is stopped and image slots 1, 2, 9, 3 and 10 are
                        // released.
                        app.sync_time = 0x37;
                        snd_stop(app, 0);
                        image_delete(app, 1);
                        image_delete(app, 2);
                        image_delete(app, 9);
                        image_delete(app, 3);
                        image_delete(app, 10);

                        // When btl_jump is set and btl_shouhi_agp_num is non-zero, that number
                        // goes to sint_add on kakin_hensu index 0. The array is then saved at
                        // index 6 and the points refreshed, and zeroing the number afterwards
                        // means it is passed once.
                        if (app.btl_jump != 0 && app.btl_shouhi_agp_num != 0)
                        {
                            sint_add(app, app.kakin_hensu, 0, app.btl_shouhi_agp_num);
                            data_idx_save_short(app, app.kakin_hensu, 6, 0, app.kakin_hensu.Length);
                            kakin_point_update(app);
                            app.btl_shouhi_agp_num = 0;
                        }

                        if(app.title_jump == 0) game_load_admob_cancel_flg = 1;

                        // Slot numbers from 3 up are shifted by one, so this call never passes 3:
                        // menu_sel 2 loads 2, and menu_sel 3 loads 4.
                        if (app.menu_sel < 3)
                            game_load(app, app.menu_sel);
                        else
                            game_load(app, app.menu_sel + 1);

                        app.not_flip_cnt = 1;

                        if (app.title_jump == 0)
                        {
                            kill_menu_all();
                        } // ロード後のメニュー処理は、ゲームループに入る直前で終わらせる

                        // ダンジョン進入時に基本を「どこでもバトルのワープ基準、ひごと出現マス数手動数リセット」しているのを戻す
                        if (app.ttl_btl_flg == true)
                        {
                            // A value of 999 in scr_hensu[299] marks the values as already
                            // swapped. The six values are therefore backed up into scr_hensu[1243]
                            // to [1248] just once before 294, 295, 1110, 299 and 260 are
                            // overwritten; a second pass would otherwise copy the 999 markers over
                            // the backup.
                            if (app.scr_hensu[299] != 999)
                            {
                                app.scr_hensu[1243] = app.scr_hensu[294];
                                app.scr_hensu[1244] = app.scr_hensu[295];
                                app.scr_hensu[1245] = app.scr_hensu[299];
                                app.scr_hensu[1246] = app.scr_hensu[1114];  // どこでもバトル専用のマス描画変数として用意しておく
                                app.scr_hensu[1247] = app.scr_hensu[260];
                                app.scr_hensu[1248] = app.scr_flg[37];
                                app.scr_hensu[294] = 576;
                                app.scr_hensu[295] = 1024;
                                app.scr_hensu[1110] = 1; // 「もどる」中止
                                app.scr_hensu[299] = 999;
                                app.scr_hensu[260] = 999; // ダンジョンの出現マス数を本マップのものにしているので999にして戻す
                                if (app.scr_hensu[260] <= 1 && app.scr_hensu[260] > 0)
                                {
                                    app.scr_hensu[1114] = app.scr_hensu[260];
                                }
                                app.scr_flg[37] = 0;
                                countupDokodemoBtlMap();
                            }

                            // Cleared after the restore, so it runs once per load.
                            app.ttl_btl_flg = false;
                        }


                    }
                }
            }
        }

        // A screen opened with title_jump set ends over two frames. A soft-1 press on the list
        // sets title_menu_end_flg, and the next call with menu_act_time 0 restores the bk_
        // selection state, gamPha, BGM and soft keys and clears title_jump.
        if (app.title_jump != 0 && app.menu_act_time == 0)
        {
            if (app.title_menu_end_flg != 0)
            {
                app.selNum = app.bk_selNum;
                app.selVec = app.bk_selVec;
                app.selMax = app.bk_selMax;
                app.selXlen = app.bk_selXlen;
                app.selLoopMode = app.bk_selLoopMode;
                app.gamPha = app.bk_gamPha;

                bgm_req(app, app.bk_bgm, 0, 0);

                app.sftKeyChg = 3;
                app.sftKeyChg2 = 0;
                if (app.title_jump != 0)
                {
                    app.sftKeyChg2 = 0;
                    app.sftKeyChg2 = 7;
                }
                sel_ctrl_sub_init(app, 2, app.selSys, 5, 3, 1);
                app.map_rewrite_flg = 1;

                app.title_jump = 0;
                app.title_menu_end_flg = 0;
            }
            else if (j == 0 && app.sys_menu_pha == 0x15 && app.genCnt == 0 && (app.joyTrg & _KEY_DIR_SOFT1) != 0L)
            {
                snd_req_sub(app, 0x17, 1);
                app.title_menu_end_flg = 1;
                app.sftKeyChg = 0;
            }
        }
    }

    private void menu_load_draw(GameLib app)
    {
        string[] str_buf = new string[2];

        snd_on_off_chk(app);
        save_all_item_draw(app);

        // The confirmation window is drawn over the slot list only in phase 0x16.
        if (app.sys_menu_pha == 0x16)
        {
            // The KEY_DIR_ values serve here as font sizes: 32 while the texts are built and 24
            // for the window.
            setFont(0, KEY_DIR_18);
            if (japan == true)
                str_buf[0] = string.Format("データ．{0}をロードしますか？", get_str_large_num(app,app.menu_sel + 1, 1));
            else
                str_buf[0] = string.Format("Load File {0}?", get_str_large_num(app, app.menu_sel + 1, 1));
            // The loss warning appears only when title_jump is 0; otherwise the second line is
            // empty.
            if (app.title_jump == 0)
            {
                if (japan == true)
                    str_buf[1] = "注意：現在のプレイ状況は失われます！";
                else
                    str_buf[1] = "Warning: The current game data will be lost!";
            }
            else
            {
                str_buf[1] = String.Empty;
            }

            // Fills the whole 640x960 area with colour 0x7f000000 before the window is drawn.
            fillRectRGB(0, 0, 640, 960, 0x7f000000, 0, 1);
            setFont(0, KEY_DIR_10);

            if (japan == true)
                sel_window_draw(app, 0, SYS_KEY_BUTTON_ON, str_buf, menu_sel_ans_str_tbl[7], 2, app.selAsk, KEY_DIR_4, 0, 0);
            else
                sel_window_draw(app, 0, SYS_KEY_BUTTON_ON, str_buf, e_menu_sel_ans_str_tbl[7], 2, app.selAsk, KEY_DIR_4, 0, 0);
        }
    }

    private void menu_load_ret(GameLib app)
    {
        // Leaving the list restores the bk_ selection state and returns to System entry 10;
        // leaving the confirmation only steps back to the list.
        if (app.sys_menu_pha == 0x15)
        {
            app.selNum = app.bk_selNum;
            app.selVec = app.bk_selVec;
            app.selMax = app.bk_selMax;
            app.selXlen = app.bk_selXlen;
            app.selLoopMode = app.bk_selLoopMode;

            sel_ctrl_sub_init(app, 2, app.selSys, 5, 3, 1);

            app.title_jump = 0;
            app.sub_cock_draw_cancel_flg = 0;

            if (japan == true)
                app.menu_title = "システム";
            else
                app.menu_title = "System";

            app.selMnu = 10;

            kill_menu();
        }
        else if (app.sys_menu_pha == 0x16)
        {
            app.sys_menu_pha = 0x15;
        }
    }

    // 『ＥＵＬＡ全文表示』のボタン
    private void initButtonEula(GameLib app)
    {
        eula_wait = 0;
        keyButtonEula = KEY_DIR_13;
    }
    // 『ＥＵＬＡ全文表示』のボタン
    private bool isActiveButtonEula()
    {
        bool ret = false;
        if (eula_wait > 0)
            ret = true;
        return ret;
    }
    // 『ＥＵＬＡ全文表示』のボタン
    private int getWidthButtonEula()
    {
        // Returns the label width plus KEY_DIR_26 (40) and KEY_DIR_6 (20), i.e. 60 pixels beyond
        // the text.
        return (get_str_width((japan == true) ? eula_pp_str[0] : e_eula_pp_str[0]) + KEY_DIR_26 + KEY_DIR_6);
    }
    // 『ＥＵＬＡ全文表示』のボタン
    private void ctrlButtonEula(GameLib app)
    {
        if (eula_wait == 0)
        {
            // The button fires on the joyTrg bit at keyButtonEula and opens the viewer through
            // GSYS.eulaView.
            if ((app.joyTrg & (1L << keyButtonEula)) != 0)
            {
                eula_wait = 8;  // ＥＵＬＡ表示中
                GSYS.eulaView();
            }
        }
        else
        {
            // For the 8 calls after a press joyTrg is cleared, so the screen beneath ignores input
            // and the button stays hidden until eula_wait is back at 0.
            eula_wait--;
            app.joyTrg = 0;
        }
    }
    // 『ＥＵＬＡ全文表示』のボタン
    private void drawButtonEula(GameLib app)
    {
        if (eula_wait == 0)
        {
            int px;
            int py;
            int width;
            int height;
            int frame;
            int type;
            int alpha;
            int reserved;
            string kanzenhyoujistr;
            int fontbak = font_size;
            int jmp_ofs_x = 0;
            int jmp_ofs_y = 0;

            // With title_jump 0 the offsets are -70 and 180; both enter the y sum below, a net 110
            // added to py.
            if (app.title_jump == 0)
            {
                jmp_ofs_x = -70;
                jmp_ofs_y = 180;
            }
            setFont(0, KEY_DIR_4);
            reserved = 0;
            kanzenhyoujistr = (japan == true) ? eula_pp_str[0] : e_eula_pp_str[0];
            // The box is the label width plus 40 wide and font_size plus 22 tall, and it is
            // centred on the 640-wide screen.
            width = (get_str_width(kanzenhyoujistr) + KEY_DIR_26);
            height = (font_size + KEY_DIR_8);
            px = (((640 - (width + reserved)) / 2));
            // Worked case with height 40: title_jump 0 gives py = 686 + 180 - 70 - 44 + 56 = 808,
            // and title_jump set gives 698.
            py = ((686 + jmp_ofs_y + jmp_ofs_x) - (height + 4)) + KEY_DIR_MAX;
            frame = 8;
            type = 2;
            alpha = 100;
            __setColor(app, 0x00FFFFFF);
            setShadowColor(app, 0x00000000);
            
            draw_win_cur_area(app,px, py, width, height, frame, type, alpha, keyButtonEula);
            // The label is drawn at the box centre x and centred vertically in it; the saved font
            // size is restored afterwards.
            drawString_sub(app,kanzenhyoujistr, px + (width / 2), py + ((height - font_size) / 2), 9);
            setFont(0, fontbak);
        }
    }

    private void menu_option_init(GameLib app)
    {
        // Sets up a 21-entry options list and resets the option cursors and counters.
        sel_ctrl_init(app, 0, 0, 21);
        app.selOptSta = 0;
        app.selOpt = 0;
        app.sftKeyChg = 3;
        app.sftKeyChg2 = 0;

        app.selGrp = 4;
        app.selSubMnu = 0;
        app.genCnt = 0;
        app.selEqu = 0;
        // The BGM playing on entry is kept in bk_bgm and bk_bgm2, and menu_option_ret requests
        // bk_bgm again.
        app.bk_bgm = shared_data.bgm_no;
        app.selItm = 0;
        app.selPos = 0;
        app.bk_bgm2 = app.bk_bgm;
        for (int i = 0; i < 2; i++)
        {
            app.opt_sound_chg_flg[i] = 0;
        }

        // As with the load screen, title_jump decides between pushing the menu handlers and
        // setting gamPha, here to 0x13.
        if (app.title_jump == 0)
        {
            add_menu(menu_option_ctrl, menu_option_draw, menu_option_ret);
        }
        else
        {
            app.sftKeyChg2 = 0;
            app.gamPha = 0x13;
        }

        if (japan == true)
            app.menu_title = "設定";
        else
            app.menu_title = "Settings";

        menu_flick_init(app);
        page_window_touch_init(app);
        // Starts the change check that menu_option_ret finishes with
        // analytics_option_change_chk_exec, so the two calls must stay paired.
        analytics_option_change_chk_start(app);

        // ＥＵＬＡ全文表示ボタン
        initButtonEula(app);
    }

    // Back from the options opened from the System menu: the settings are applied and saved as
    // on leaving them at the title, then the System menu takes over again.
    private void menu_option_ret(GameLib app)
    {
        bgm_req(app, app.bk_bgm, 0, 0);
        vib_time_set(app, 99);
        txt_spd_chg(app);
        // KEY_DIR_11 (25) is the sys_save index copied into scr_flg[140], and SYS_KEY_BUTTON_ON
        // (256) is the last argument given to data_idx_save.
        app.scr_flg[140] = app.sys_save[KEY_DIR_11];
        data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
        analytics_setting(app);
        analytics_option_change_chk_exec(app);

        sel_ctrl_sub_init(app, 2, app.selSys, 5, 3, 1);
        app.sub_cock_draw_cancel_flg = 0;
        app.genCnt = 0;
        if (japan == true)
            app.menu_title = "システム";
        else
            app.menu_title = "System";
        app.selMnu = 10;
        kill_menu();
    }
}
