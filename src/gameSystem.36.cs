/*
 * Runs the in-game tweet prompt, staged loading of a map, and the fetch of downloadable data
 * files, all driven frame by frame from the game loop. For the prompt, twitter_ctrl steps
 * twitter_req_stat and handles input, and twitter_draw renders the same state each frame. On
 * confirm it grants points by twitter_req_mode and opens a prefilled tweet through
 * twitter_url_req. The map and download coroutines yield between steps so each frame does a small
 * part of the work, and they report back through shared fields such as coroutine_pha,
 * data_download_end_flg and the data_download_progress_* values.
 */
using UnityEngine;
using System.Text;
using System.Collections;
using System;

public partial class gameSystem
{

    /// <summary>
    /// Maps data_download_idx to the file number used in download names and as the index into
    /// download_file_ext_tbl.
    /// </summary>
    private short[]  data_download_tbl;
    // escape target of each place: map, x, y, place name (map -1 = no escape). Places: 0 the
    // world and town A, 1 town B, 2 the dungeon (out to the world below its door).
    private short[][] map_escape_tbl = {
        new short[] { -1, 0, 0, -1 },
        new short[] { -1, 0, 0, -1 },
        new short[] { 0, 11, 17, 0 }
    };
    /// <summary>
    /// File extension for each download file number, looked up by coroutine_data_download for the
    /// second, main file.
    /// </summary>
    private string[] download_file_ext_tbl;
    // lottery rarity names, lowest first; item lotteries start at 1 (kakin_menu_draw, twitter_ctrl)
    private string[] gatya_rare_str_tbl = { "コモン", "ノーマル", "レア", "スーパーレア", "ウルトラレア" };
    /// <summary>
    /// English rarity names, in the same order and with the same indexing as gatya_rare_str_tbl.
    /// </summary>
    private string[] e_gatya_rare_str_tbl = { "Common", "Normal", "Rare", "Super Rare", "Ultra Rare" };

    /// <summary>
    /// Advances the tweet prompt by one frame. State 1 counts five frames while twitter_draw grows
    /// the window, then moves to state 2. State 2 reads input and closes the prompt. On a tweet it
    /// gives points according to twitter_req_mode and opens the share page. All input fields are
    /// cleared on return, so keys pressed here never reach other handlers in the same frame.
    /// </summary>
    private void twitter_ctrl(GameLib app)
    {
        int touch_f = 0, end_f = 0;
        string ggg;

        // Damage texts and point rewards for modes 4 to 7, indexed by mode minus 4. Mode 6, for
        // example, gives 15 points.
        string[] gazillion_str1 = {"１０００００００","５０００００００","１００００００００","２００００００００"};
        string[] gazillion_str2 = {"10000000","50000000","100000000","200000000"};
        int[] gazillion_value = {5,10,15,20};

        // Outside a menu, the key sprites are hidden while the prompt is up and shown again when
        // it closes.
        if(app.mnuFlg == 0){
            shared_data.key_spr_not_draw = 1;
        }

        switch(twitter_req_stat){
        case 1:
            twitter_req_time++;
            if(twitter_req_time >= 5){
                twitter_req_stat = 2;
            }
            break;
        case 2:
            // A touch trigger with none of the masked held keys down picks the button under the
            // touch and counts as a confirm in the same frame.
            if((app.joyCnt & 1225) == 0 && (app.joyTrg & 49152) != 0){
                twitter_sel_idx = get_sc_key_idx(app.joyTrg & 49152);
                touch_f = 1;
            }
            // The soft key closes without tweeting, whatever button is highlighted.
            if((app.joyTrg & _KEY_DIR_SOFT1) != 0){
                snd_req_sub(app, KEY_DIR_9, 1);
                end_f = 1;
            }
            else if((app.joyTrg & _KEY_DIR_SELECT) != 0 || touch_f != 0){
                snd_req_sub(app, KEY_DIR_9, 1);
                end_f = 1;

                // Index 0 is the quit button and index 1 is tweet, matching the label order in
                // twitter_draw, so only index 1 leads to the reward and share.
                if(twitter_sel_idx != 0){
                    end_f = 2;
                }
            }
            else if((app.joyCnt & 192) != 0){
                snd_req_sub(app, KEY_DIR_8, 1);
                // Any held direction in the mask toggles between the two buttons. With +1 & 1,
                // index 0 becomes 1 and 1 becomes 0.
                twitter_sel_idx = (twitter_sel_idx + 1) & 1;
            }

            if(end_f >= 1){
                twitter_req_stat = 0;
                if(app.mnuFlg == 0){
                    shared_data.key_spr_not_draw = 0;
                }
                if(end_f == 2)
                {
                    // Mode 0 is the menu tweet. Points come at most once per calendar day:
                    // daily_chk in mode 1 both tests and records today's date, and the tweet opens
                    // whether or not points were given.
                    if(twitter_req_mode == 0){
                        if(daily_chk(app, 1) != 0){
                            kakin_point_add(app, 10);
                        }
                        if (japan)
                        {
                            // The place name comes from scr_hensu[260], which also indexes
                            // map_escape_tbl in coroutine_map_res_read.
                            ggg = string.Format("【ドラゴンラピス】ただいま{0}を冒険中！", map_str[(int)app.scr_hensu[260]]);
                            twitter_url_req(app, ggg, "皆もKEMCOのレトロ『無料』ファンタジーRPG「ドラゴンラピス」で遊ぼう！ #PRIRITEC #ドラゴンラピス ");
                        }
                        else
                        {
                            ggg = string.Format("I'm playing Dragon Lapis in {0}! ", e_map_str[(int)app.scr_hensu[260]]);
                            twitter_url_req(app, ggg, "Come play PRIRITEC's latest freemium RPG! #PRIRITEC #DragonLapis ");
                        }
                    }
                    else if(twitter_req_mode == 1 || twitter_req_mode == 2){
                        // Modes 1 and 2 pay 10 points on every tweet, with no daily limit.
                        kakin_point_add(app, 10);
                        if (japan)
                        {
                            // Mode - 1 + 2 + 1 turns mode 1 into index 3 and mode 2 into index 4,
                            // the two highest rarities in the table.
                            ggg = string.Format("【ドラゴンラピス】ふくびき生成に挑戦で{0}を獲得したよ！", gatya_rare_str_tbl[twitter_req_mode -1+2+1]);
                            twitter_url_req(app, ggg, "皆もKEMCOのレトロ『無料』ファンタジーRPG「ドラゴンラピス」で遊ぼう！ #PRIRITEC #ドラゴンラピス ");
                        }
                        else
                        {
                            ggg = string.Format("I won {0} items in Dragon Lapis! ", e_gatya_rare_str_tbl[twitter_req_mode -1+2+1]);
                            twitter_url_req(app, ggg, "Come play PRIRITEC's latest freemium RPG! #PRIRITEC #DragonLapis ");
                        }
                    }
                    else if(twitter_req_mode == 3){
                        // Points scale with the lottery hit count. With gatya_rare_cnt 3, 30
                        // points are added.
                        kakin_point_add(app, 10 * app.gatya_rare_cnt);
                        if (japan)
                        {
                            ggg = string.Format("【ドラゴンラピス】ふくびき生成に挑戦でSUPER RARE以上が{0}回当たったよ！", get_str_large_num(app, app.gatya_rare_cnt, 1));
                            twitter_url_req(app, ggg, "皆もKEMCOのレトロ『無料』ファンタジーRPG「ドラゴンラピス」で遊ぼう！ #PRIRITEC #ドラゴンラピス ");
                        }
                        else
                        {
                            ggg = string.Format("I won {0} super rare or better items in Dragon Lapis! ", get_str_large_num(app, app.gatya_rare_cnt, 1));
                            twitter_url_req(app, ggg, "Come play PRIRITEC's latest freemium RPG! #PRIRITEC #DragonLapis ");
                        }
                    }
                    else if(twitter_req_mode >= 4 && twitter_req_mode <= 7){
                        // For modes 4 to 7, scr_flg[223..226] is set to 2 and sys_save[77..80] to
                        // 1, and the system save is written at once. Mode 5, for example, sets
                        // scr_flg[224] and sys_save[78] and adds 10 points.
                        app.scr_flg[223 + twitter_req_mode - 4] = 2;
                        kakin_point_add(app, gazillion_value[twitter_req_mode -4]);
                        app.sys_save[77 + twitter_req_mode -4] = 1;
                        data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
                        if (japan)
                        {
                            ggg = string.Format("【ドラゴンラピス】億千万の帰郷で受付嬢に{0}のダメージを与えたよ！", gazillion_str1[twitter_req_mode -4]);
                            twitter_url_req(app, ggg, "皆もKEMCOのレトロ『無料』ファンタジーRPG「ドラゴンラピス」で遊ぼう！ #PRIRITEC #ドラゴンラピス ");
                        }
                        else
                        {
                            ggg = string.Format("I dealt {0}+ damage in the Gazillion Challenge! ", gazillion_str2[twitter_req_mode -4]);
                            twitter_url_req(app, ggg, "Come play PRIRITEC's latest freemium RPG! #PRIRITEC #DragonLapis ");
                        }
                    }
                }
                else if(twitter_req_mode >= 4 && twitter_req_mode <= 7){
                    // Quitting a mode 4 to 7 prompt resets its flag to 0 instead of 2.
                    app.scr_flg[223 + twitter_req_mode - 4] = 0;
                }
            }
            break;
        }

        // Clearing every joy field at once makes the next frame start with no held or triggered
        // keys.
        app.joy = app.joyTrg = app.joyOld = app.joyCnt = app.joyCntPad = app.joyCntPadCnt = app.joy_wait = app.joy_mem = app.joyNowTrg = app.joyPad = 0;
    }

    /// <summary>
    /// Draws the tweet prompt for the state set by twitter_ctrl. Nothing is drawn when
    /// twitter_req_stat is 0.
    /// </summary>
    private void twitter_draw(GameLib app)
    {
        int i, x, y, no, pal;
        string str;

        string[] twitter_str1 = {"やめる", "つぶやく"};
        string[] twitter_str2 = {"Quit", "Tweet"};
        string[] gazillion_str1 = {"１０００００００","５０００００００","１００００００００","２００００００００"};
        string[] gazillion_str2 = {"10000000","50000000","100000000","200000000"};
        int[] gazillion_value = {5,10,15,20};

        switch(twitter_req_stat){
        case 1:
            // Dims the whole screen behind the window in both states.
            fillRectRGB(0,  0, 640, 960, -1308622848, 0, 1);
            if(twitter_req_time < 5){
                // The window grows from the centre point (320, 396) by 20% per frame. At
                // twitter_req_time 2 it is 256 by 112 at (192, 340), and from frame 5 it is drawn
                // at full size at (0, 256).
                window_draw(app, 320-320*twitter_req_time*20/100, 396-140*twitter_req_time*20/100, 640*twitter_req_time*20/100, 280*twitter_req_time*20/100,   1,0,100);
            }
            else{
                window_draw(app, 0, 256, 640, 280,   128,2,100);
            }
            break;
        case 2:
            fillRectRGB(0,  0, 640, 960, -1308622848, 0, 1);
            window_draw(app, 0, 256, 640, 280,  1,0,100);
            __setColor(app, 16777215);
            setShadowColor(app, 0);
            y = 285;

            // Text lines are laid out from y = 285 in 30-pixel steps, and some steps are skipped
            // to leave blank lines.
            if(twitter_req_mode == 0){
                if (japan)
                {
                    drawString_sub(app, "ツイッターで冒険の内容を皆とシェアしてみませんか？", 320, y, 9);
                    drawString_sub(app, "メニューからのツイートで、貴重なアイテムの購入に", 320, y+60, 9);
                    drawString_sub(app, "使えるLPPが1日10ポイントもらえます！", 320, y+90, 9);
                }
                else
                {
                    drawString_sub(app, "Share your adventures with those on Twitter?", 320, y, 9);
                    drawString_sub(app, "Get up to 10 LPP a day with which to purchase", 320, y + 60, 9);
                    drawString_sub(app, "and win convenient items by tweeting about them!", 320, y + 90, 9);
                }
            }
            else if(twitter_req_mode == 1 || twitter_req_mode == 2){
                if(japan){
                    drawString_sub(app, "おめでとうございます！", 320, y, 9);
                    str = string.Format("{0}を獲得しました！", gatya_rare_str_tbl[twitter_req_mode -1+2+1]);
                    drawString_sub(app, str, 320, y+30, 9);
                    drawString_sub(app, "結果をツイートすることで、貴重アイテムの購入に", 320, y+90, 9);
                    drawString_sub(app, "使えるLPPが10ポイントもらえます！", 320, y+120, 9);
                }
                else{
                    drawString_sub(app, "Congratulations!", 320, y, 9);
                    str = string.Format("Won {0}!", e_gatya_rare_str_tbl[twitter_req_mode -1+2+1]);
                    drawString_sub(app, str, 320, y + 30, 9);
                    drawString_sub(app, "Get up to 10 LPP a day with which to purchase", 320, y + 90, 9);
                    drawString_sub(app, "and win convenient items by tweeting about them!", 320, y + 120, 9);
                }
            }
            else if(twitter_req_mode == 3){
                if (japan)
                {
                    drawString_sub(app, "おめでとうございます！", 320, y, 9);
                    // Mode 3 shows both the hit count and the reward, which is ten times the
                    // count, the same amount twitter_ctrl adds.
                    str = string.Format("２等以上が合わせて{0}回、当たりました！", get_str_large_num(app, app.gatya_rare_cnt, 1));
                    drawString_sub(app, str, 320, y + 30, 9);
                    drawString_sub(app, "結果をツイートすることで、貴重アイテムの購入に", 320, y + 90, 9);
                    str = string.Format("使えるLPPが{0}ポイントもらえます！", get_str_large_num(app, app.gatya_rare_cnt * 10, 1));
                    drawString_sub(app, str, 320, y + 120, 9);
                }
                else
                {
                    drawString_sub(app, "Congratulations!", 320, y, 9);
                    str = string.Format("You have won {0} 2nd prizes or better playing the Lottery!", get_str_large_num(app, app.gatya_rare_cnt, 1));
                    drawString_sub(app, str, 320, y + 30, 9);
                    drawString_sub(app, "Get up to 10 LPP a day with which to purchase", 320, y + 90, 9);
                    str = string.Format("and win convenient items by tweeting about them!", get_str_large_num(app, app.gatya_rare_cnt * 10, 1));
                    drawString_sub(app, str, 320, y + 120, 9);
                }
            }

            if (japan)
            {
                drawString_sub(app, "※ツイッター連携を使用しない場合、オプション画面で", 320, y + 180, 9);
                drawString_sub(app, "設定を切り替えられます。", 320, y + 210, 9);
            }
            else
            {
                drawString_sub(app, "※Settings for Twitter can be changed in the", 320, y + 180, 9);
                drawString_sub(app, "Option menu in the case it will not be used.", 320, y + 210, 9);
            }

            // Draws the two buttons 290 pixels apart. The highlighted look is used only when
            // sys_save[31] is nonzero and the button matches twitter_sel_idx, so the highlight can
            // be hidden while the selection index still applies.
            for(i=0;i < 2;i++){
                __setColor(app, 16777215);
                pal = 2;
                no  = 16;
                x   = 100;
                if(i == twitter_sel_idx && app.sys_save[31] != 0){
                    pal = 3;
                    no |= 16384;
                    __setColor(app, 16776960);
                }
                // The last argument, 14 + i, identifies the button area, so button 0 uses 14 and
                // button 1 uses 15.
                draw_win_cur_area(app, KEY_DIR_ANA_ALL + i * 290,539,  250,70,  no,pal,100,  14+i);
                if (japan)
                {
                    drawString_sub(app, twitter_str1[i], 175 + i * 290, y+278, 9);
                }
                else
                {
                    drawString_sub(app, twitter_str2[i], 175 + i * 290, y + 278, 9);
                }
            }

            menu_ckpt_item_draw(app, 0,
                app.sys_save[149] * 568, 764 + app.menu_ret_posy_ofs,
                0,0,8);

            break;
        }
    }

    /// <summary>
    /// Builds a tweet intent address and opens it in the platform browser. Each part is URL-escaped
    /// and parts are joined with %0a, an encoded line break. A language-specific share link is
    /// appended directly after the last part with no separator. For two parts A and B the text is
    /// escaped A, %0a, escaped B, then the escaped link.
    /// </summary>
    private void twitter_url_req(GameLib app, params string[] para)
    {
        string fmt = "https://twitter.com/intent/tweet?&text={0}";
        System.Text.StringBuilder tm = new System.Text.StringBuilder();

        for (int i = 0; i < para.Length; i++)
        {
            if (i > 0)
            {
                tm.Append("%0a");
            }
            tm.Append(WWW.EscapeURL(para[i]));
        }

        tm.Append(japan ? WWW.EscapeURL("http://share.example/j/jAh08") : WWW.EscapeURL("http://share.example/j/eAh08"));

        var url = string.Format(fmt, tm.ToString());
        Application.OpenURL(url);
    }

    /// <summary>
    /// Returns 1 when no date is saved (stored year 0) or when the current time is at least one
    /// full day past midnight of the saved date, and 0 otherwise. The saved date is midnight, so
    /// any time on a later calendar day passes. For example, saved day 10 and now day 11 at 00:05
    /// gives Days = 1. Only a nonzero mode records today and writes the system save, so mode 0
    /// checks without using up the day.
    /// </summary>
    private int daily_chk(GameLib app, int mode)
    {
        int   year1,  month1, day1;
        int ret = 0;
        int year2, month2, day2;

        System.DateTime dt1 = System.DateTime.Now;
        year1  = dt1.Year;
        month1 = dt1.Month;
        day1   = dt1.Day;

        // The year is kept in two bytes from sys_save[73], and month and day are single bytes at
        // 75 and 76.
        year2  = bdat_get(app, app.sys_save, 73, 2);
        month2 = app.sys_save[75];
        day2   = app.sys_save[76];

        if(year2 != 0){
            System.DateTime dt2 = new DateTime(year2, month2, day2);
            if((dt1-dt2).Days >= 1){
                ret = 1;
            }
        }
        else{
            ret = 1;
        }

        if(ret != 0 && mode != 0){
            bdat_set(app, app.sys_save, 73, (short)(year1 & 65535), 2);
            app.sys_save[75] = (sbyte)month1;
            app.sys_save[76] = (sbyte)day1;
            data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
        }
        return ret;
    }

    /// <summary>
    /// Deadline for the current download request, moved forward as bytes arrive.
    /// </summary>
    private static DateTime photon_www_time_out;

    /// <summary>
    /// Byte count seen at the last progress check. A change in it resets the download deadline.
    /// </summary>
    private static long www_load_size;

    /// <summary>
    /// Loads the map selected by scr_hensu[299] (field) and scr_hensu[300] (place) over many
    /// frames. It collects garbage and unloads assets between steps. coroutine_pha 1 means graphics
    /// must be reloaded, 2 marks the script and scroll setup, and 0 marks completion, so callers
    /// can poll that field.
    /// </summary>
    public IEnumerator coroutine_map_res_read(GameLib app)
    {
        String buff;
        int scr_size;

        // Waits, one frame at a time, until no interstitial or banner ad is showing before freeing
        // memory and loading.
        if(admob_show_interstitial_flg != 0 || cb_show_interstitial_flg != 0 || map_ad_banner_show_flg != 0){
            while(true){
                if(admob_show_interstitial_flg == 0 && cb_show_interstitial_flg == 0 && map_ad_banner_show_flg == 0){
                    break;
                }
                yield return 0;
            }
        }

        System.GC.Collect();
        System.GC.WaitForPendingFinalizers();
        System.GC.Collect();
        Resources.UnloadUnusedAssets();
        yield return 0;

        if(coroutine_pha == 1){
            // Graphics, enemy tables and tile sizes are rebuilt only when the field or place
            // differs from the one loaded last. Because fldNum and plaNum are updated below,
            // reloading the same map skips this block.
            if(app.fldNum != app.scr_hensu[299] || app.plaNum != app.scr_hensu[300]){
                requestDownloadRewardBasedVideo(app, app.scr_hensu[299]);

                if(app.scr_hensu[299] <= 0){
                    // Tile counts are screen sizes divided by 64 and rounded up. A 640-wide screen
                    // gives (640 + 63) / 64 = 10 columns.
                    app.map_put_size_x = (short)((screen_width + (64 - 1)) / 64);
                    app.map_put_size_y = (short)((screen_height + (64 - 1)) / 64);
                    app.map_cel_size = SYS_KEY_BUTTON_ON >> 2;
                    app.map_cel_line_x = (short)((screen_width + (USER_KEY_BUTTON_MAX - 1)) / 64);
                    app.mini_map_put_size_x = 24;
                    app.mini_map_put_size_y = 24;
                }
                else{
                    app.map_put_size_x = (short)(((long)screen_width + (USER_KEY_BUTTON_MAX - 1)) / USER_KEY_BUTTON_MAX);
                    app.map_put_size_y = (short)(((long)screen_height + (SYS_KEY_BUTTON_ON >> 2) - 1) / (SYS_KEY_BUTTON_ON >> 2));
                    app.map_cel_size = SYS_KEY_BUTTON_ON >> 2;
                    app.map_cel_line_x = (short)((screen_width + (SYS_KEY_BUTTON_ON >> 2) - 1) / USER_KEY_BUTTON_MAX);
                    app.mini_map_put_size_x = 48;
                    app.mini_map_put_size_y = KEY_DIR_SHARP;
                }

                mov_yuka_chk_init(app);
                app.enco_chk_flg = 0;

                gctrl_map_png_set(app, app.scr_hensu[299], app.scr_hensu[300]);
                System.GC.Collect();
                System.GC.WaitForPendingFinalizers();
                System.GC.Collect();
                Resources.UnloadUnusedAssets();
                yield return 0;

                map_emy_tbl_get(app, app.scr_hensu[299], app.scr_hensu[300]);

                // Recording the loaded field and place here is what lets the next call detect an
                // unchanged map.
                app.fldNum = (sbyte)app.scr_hensu[299];
                app.plaNum = (sbyte)app.scr_hensu[300];
                System.GC.Collect();
                System.GC.WaitForPendingFinalizers();
                System.GC.Collect();
                Resources.UnloadUnusedAssets();
                yield return 0;

                if(app.scr_hensu[299] <= 0){
                    char_font_set(app, KEY_DIR_18);
                }
                else{
                    char_font_set(app, USER_KEY_BUTTON_MAX);
                }
                app.map_op_del_flg = false;
            }
            else if(app.map_op_del_flg){

                if(app.scr_hensu[299] <= 0){
                    char_font_set(app, KEY_DIR_18);
                }
                else{
                    char_font_set(app, USER_KEY_BUTTON_MAX);
                }
                app.map_op_del_flg = false;
            }
            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();
            System.GC.Collect();
            Resources.UnloadUnusedAssets();
            yield return 0;

            image_ptn_set_name_png(app, "set", 0, null, -1, 2, KEY_ALL_WORK_IDX);
            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();
            System.GC.Collect();
            Resources.UnloadUnusedAssets();
            yield return 0;

            image_ptn_set_name_png(app, "set1", KEY_DIR_SC_UP, null, -1, KEY_DIR_6, KEY_ALL_WORK_IDX);
            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();
            System.GC.Collect();
            Resources.UnloadUnusedAssets();
            yield return 0;

            image_ptn_set_name_png(app, "set", KEY_DIR_SC_DN, null, -1, KEY_DIR_4, KEY_ALL_WORK_IDX);
            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();
            System.GC.Collect();
            Resources.UnloadUnusedAssets();
            yield return 0;

            image_ptn_set_name_png(app, "set", KEY_DIR_1, null, -1, KEY_DIR_11, KEY_ALL_WORK_IDX);
            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();
            System.GC.Collect();
            Resources.UnloadUnusedAssets();
            yield return 0;

            map_chr_img_set2(app, app.scr_hensu[299]);
            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();
            System.GC.Collect();
            Resources.UnloadUnusedAssets();
            yield return 0;
        }
        coroutine_pha=2;

        // Packs field and place into one number as field * 4 + place. Field 2, place 1 gives 9.
        app.mapNum = (app.scr_hensu[299] << 2) + app.scr_hensu[300];

        gctrl_gchr_init(app);
        gchr_init(app);
        yield return 0;

        System.GC.Collect();
        System.GC.WaitForPendingFinalizers();
        System.GC.Collect();
        Resources.UnloadUnusedAssets();
        yield return 0;

        // The script buffer is the common file (index 000) followed by the field's file at index
        // field + 1, appended at the end of the first. Field 1 reads mstr_000 and then mstr_002,
        // or the emstr names outside Japanese, and scr_init gets the combined size.
        buff = string.Format("{0}_{1:D3}", japan ? "mstr" : "emstr", 0);
        scr_size = file_read(buff, app.scr_data, 0, app.scr_data.Length);
        System.GC.Collect();
        System.GC.WaitForPendingFinalizers();
        System.GC.Collect();
        Resources.UnloadUnusedAssets();
        yield return 0;

        buff = string.Format("{0}_{1:D3}", japan ? "mstr" : "emstr", app.scr_hensu[299] + 1);
        scr_size += file_read(buff, app.scr_data, scr_size, app.scr_data.Length);
        scr_init(app, 0, scr_size);
        app.scr_hensu[0] = 3;
        effect_work_init();
        app.air_ship_ofy = 0;
        app.air_ship_addy = 0;
        yield return 0;
        // An airship landing flag on the world map (field 0 or below) sets the airship offset,
        // stores the airship type, and clears the landing flags. A pending effect value of 3 plays
        // effect 11 and is cleared.
        if(app.scr_flg[62] != 0){
            if(app.scr_hensu[299] <= 0){
                app.air_ship_ofy = 96;
                app.scr_flg[62] = 0;
                app.scr_flg[KEY_DIR_23] = (sbyte)airship_typ_get(app);
                app.scr_flg[58] = 0;
                if(app.scr_flg[KEY_DIR_ANA_ALL4] == 3){
                    efe_set(app, 11, 4, 9998, 9998, 0);
                    app.scr_flg[KEY_DIR_ANA_ALL4] = 0;
                }
            }
        }
        // When continuing a save, airship types 2 and 5 get the raised offset again. A pending
        // scr_flg[60] suppresses the map name; this must be read before scr_flg[60] is cleared
        // further down.
        if(app.continue_flg != 0){
            if(app.scr_flg[KEY_DIR_23] == 2 || app.scr_flg[KEY_DIR_23] == 5){
                app.air_ship_ofy = 96;
            }
            if(app.scr_flg[60] != 0){
                app.map_name_cancel = 1;
            }
        }
        yield return 0;
        System.GC.Collect();
        System.GC.WaitForPendingFinalizers();
        System.GC.Collect();
        Resources.UnloadUnusedAssets();
        yield return 0;
        if(app.continue_flg == 0){
            // A fresh entry clears KEY_DIR_6 values from scr_hensu[100]. When
            // niku_reset_cancel_flg is set, the first two are kept.
            for(int i=0;i < KEY_DIR_6;i++)
            {
                if(app.niku_reset_cancel_flg != 0 && i < 2){
                    continue;
                }
                app.scr_hensu[100+i] = 0;
            }
            app.encounter_init_flg = 1;
            app.scr_hensu[763] = 0;
            sp_chr_init(app);
        }
        else if(app.scr_hensu[310] == 0 && app.scr_hensu[1094] == 0 && app.scr_hensu[1106] >= 0 && app.scr_hensu[1106] + 1 < 5){
            app.scr_hensu[310] = (short)(srnd(app) % 4 + 1);
        }
        System.GC.Collect();
        System.GC.WaitForPendingFinalizers();
        System.GC.Collect();
        Resources.UnloadUnusedAssets();
        yield return 0;
        app.scr_hensu[261] = 0;
        app.mnuFlg = 0;
        app.selMnu = 0;


        app.map_rewrite_flg	= 1;
        app.joy_wait		= 8;
        app.map_effect_mode = 0;
        app.null_parts_map_num = app.scr_hensu[299];
        int sub_map_num = app.scr_hensu[300];
        app.OldmapNum = app.mapNum;

        // Only the KEY_DIR_1 bits of the place number select the pattern, height, stop and warp
        // tables.
        sub_map_num	&= KEY_DIR_1;
        gctrl_map_ptn_tbl_get(app, app.scr_hensu[299], sub_map_num);
        map_ex_ptn_tbl_get(app, app.scr_hensu[299], sub_map_num);

        app.scr_min_x = app.scr_min_y = 0;
        // The scroll limits cover the whole map, in tiles times USER_KEY_BUTTON_MAX.
        app.scr_max_x = app.map_size_x * USER_KEY_BUTTON_MAX;
        app.scr_max_y = app.map_size_y * USER_KEY_BUTTON_MAX;
        System.GC.Collect();
        System.GC.WaitForPendingFinalizers();
        System.GC.Collect();
        Resources.UnloadUnusedAssets();
        yield return 0;
        // scr_hensu[290] chooses between one full-screen view and two side-by-side views. In the
        // split case each view is half the screen width with (columns + 1) / 2 tiles, so a
        // 640-wide screen gives 5 columns and 320 pixels per view, and the second view starts at x
        // 320.
        if(app.scr_hensu[290] == 0){
            gctrl_v2_scr_data_set(app, 0,  app.scr_hensu[3701],  0,0,
                                   (short)((screen_width + (64 - 1)) / 64),
                                   (short)((screen_height + (64 - 1)) / 64),
                                   screen_width , screen_height);
            gctrl_v2_scr_stop_set(app, 0,   app.scr_min_x, app.scr_min_y, app.scr_max_x, app.scr_max_y);
        }
        else{
            v2_scr_cnt_set(app,1);
            gctrl_v2_scr_data_set(app, 0,  0,  0,0,
                                   (short)((((screen_width + (64 - 1)) / 64) + 1) / 2),
                                   (short)((screen_height + (64 - 1)) / 64),
                                   screen_width / (2), screen_height);
            gctrl_v2_scr_stop_set(app, 0,   app.scr_min_x, app.scr_min_y, app.scr_max_x, app.scr_max_y);

            gctrl_v2_scr_data_set(app, 1,  1,  screen_width / 2, 0,
                                   (short)((((screen_width + (64 - 1)) / 64) + 1) / 2),
                                   (short)((screen_height + (64 - 1)) / 64),
                                   screen_width / (2), screen_height);
            gctrl_v2_scr_stop_set(app, 1,   app.scr_min_x, app.scr_min_y, app.scr_max_x, app.scr_max_y);
        }
        yield return 0;

        gctrl_v2_scr_push(app, 0);
        yield return 0;
        {
            int mnum = app.scr_hensu[299];

            UnityEngine.Debug.LogError("## EXE MNUM:" + mnum);
            gctrl_map_height_get(app, mnum, sub_map_num);
            UnityEngine.Debug.LogError("## EXE MNUM END");
            yield return 0;
        }
        yield return 0;
        System.GC.Collect();
        System.GC.WaitForPendingFinalizers();
        System.GC.Collect();
        Resources.UnloadUnusedAssets();
        yield return 0;

        gctrl_map_stop_get(app, app.scr_hensu[299], sub_map_num);
        gctrl_map_worp_get(app, app.scr_hensu[299], sub_map_num);
        app.map_scroll_hosei_flg = 1;
        // Turns the pending scr_flg[60] into scr_flg[59]: 0 stays 0, 1 gives 1, any other value
        // gives 3. The pending flag is then cleared.
        if(app.scr_flg[60] == 0){
            app.scr_flg[59] = 0;
        }
        else{
            if(app.scr_flg[60] == 1){
                app.scr_flg[59] = 1;
            }
            else{
                app.scr_flg[59] = 3;
            }
            app.scr_flg[60] = 0;
        }
        System.GC.Collect();
        System.GC.WaitForPendingFinalizers();
        System.GC.Collect();
        Resources.UnloadUnusedAssets();
        yield return 0;

        app.scr_btl_field = -1;
        map_name_chk(app, app.scr_hensu[260]);
        map_name_floor_chk(app, app.scr_hensu[260]);
        // A pending effect value of 2 or more plays effect 11 on arrival and is cleared.
        if(app.scr_flg[KEY_DIR_ANA_ALL4] >= 2){
            efe_set(app, 11, 4, 9998, 9998, 0);
            app.scr_flg[KEY_DIR_ANA_ALL4] = 0;
        }
        // scr_hensu[268] is reset unless the current place's escape map entry is 9999.
        if(map_escape_tbl[(int)app.scr_hensu[260]][0] != 9999){
            app.scr_hensu[268] = 0;
        }

        app.niku_reset_cancel_flg = 0;
        btl_wait_jyoken_reset(app);
        btl_eve_work_init(app);
        cock_half_wait_init(app);
        map_top_obj_init(app);


        // Setting coroutine_pha to 0 marks the load as finished before the final cleanup.
        coroutine_pha = 0;

        System.GC.Collect();
        System.GC.WaitForPendingFinalizers();
        System.GC.Collect();
        Resources.UnloadUnusedAssets();
        // Negative values in scr_hensu[1094] and [1096] are raised to 0.
        if(app.scr_hensu[1094] < 0){
            app.scr_hensu[1094] = 0;
        }
        if(app.scr_hensu[1096] < 0){
            app.scr_hensu[1096] = 0;
        }
    }

    // name of each place in the share text
    private static string[] map_str = { "CityA", "CityB", "Deep Cave" };
    /// <summary>
    /// English place names, indexed by scr_hensu[260] like map_str.
    /// </summary>
    private static string[] e_map_str = { "CityA", "CityB", "Deep Cave" };

    /// <summary>
    /// Downloads the file chosen by data_download_tbl[data_download_idx] in two requests: first a
    /// _hs.bin file, then the main file with its table extension. Each is saved under a "data"
    /// prefix in storage chosen by storage_mode. data_download_end_flg is 2 on a failed or
    /// timed-out request and 3 when the first file arrived but the flag was not 1. When both
    /// requests succeed the flag is left at 0.
    /// </summary>
    public IEnumerator coroutine_data_download(GameLib app)
    {
        string url = "http://files.example/apk_files/AD01240000/";
        string fname;
        string local_fname;

        bool time_out_flg = false;

        string path;
        // The masked constant is 1, so storage_mode 1 selects the SD card path and any other value
        // selects internal memory.
        if(storage_mode == (1 << 0 & 0xff)){
            path = sdcard_path;
        }
        else{
            path = mem_path;
        }
        // The {1, 2:d2} item writes the file number as two digits, so 5 becomes "05", giving names
        // such as data05_hs.bin.
        fname = string.Format("{0}{1, 2:d2}_hs.bin", dl_fname, data_download_tbl[data_download_idx]);
        local_fname = string.Format("{0}{1, 2:d2}_hs.bin", "data", data_download_tbl[data_download_idx]);

        www_load_size = 0;
        photon_www_time_out = System.DateTime.Now;
        // The first request has a fixed 10-second deadline from its start, with no extension as
        // data arrives.
        photon_www_time_out = photon_www_time_out.AddSeconds(10);

        WWW www = new WWW(url + fname);

        while(!www.isDone && !time_out_flg){

            if(DateTime.Compare(photon_www_time_out, DateTime.Now) < 0){
                time_out_flg = true;
            }
            yield return 0;
        }

        if(www.error == null && !time_out_flg){
            down_file_write(path + local_fname, www.bytes);

            // The main file is fetched only when data_download_end_flg is 1 on entry. The flag is
            // cleared first, so success leaves it 0.
            if(data_download_end_flg == 1){
                data_download_end_flg = 0;

                fname = string.Format("{0}{1, 2:d2}.{2}", dl_fname, data_download_tbl[data_download_idx], download_file_ext_tbl[data_download_tbl[data_download_idx]]);
                local_fname = string.Format("{0}{1, 2:d2}.{2}", "data", data_download_tbl[data_download_idx], download_file_ext_tbl[data_download_tbl[data_download_idx]]);

                www_load_size = 0;
                photon_www_time_out = System.DateTime.Now;
                photon_www_time_out = photon_www_time_out.AddSeconds(10);

                www = new WWW(url + fname);

                while(!www.isDone && !time_out_flg){

                    if(www.error == null){
                        // Progress is reported as a whole percentage from 0 to 100 for the loading
                        // display.
                        data_download_progress_add = (short)(www.progress * 100);

                        // Starts with a 10-second deadline. Each frame in which the byte count
                        // grows resets the deadline to one second from that frame, so after data
                        // starts a one-second stall times out.
                        if(DateTime.Compare(photon_www_time_out, DateTime.Now) < 0){
                            time_out_flg = true;
                        }

                        if(www.bytesDownloaded != www_load_size){
                            www_load_size = www.bytesDownloaded;
                            photon_www_time_out = System.DateTime.Now;
                            photon_www_time_out = photon_www_time_out.AddSeconds(1);
                        }

                        if(data_download_progress_keep != www.progress){
                            data_download_progress_keep = www.progress;
                            data_download_progress_time_out = 0;
                        }
                    }
                    yield return 0;
                }

                if(!time_out_flg){
                    if(www.error == null){
                        data_download_progress_add = (short)(www.progress * 100);
                    }
                }

                if(www.error == null && !time_out_flg){
                    // Shows 100% for one frame before the write, which can take time on a large
                    // file.
                    data_download_progress_add = 100;
                    yield return 0;
                    down_file_write(path + local_fname, www.bytes);
                }
                else{
                    data_download_end_flg = 2;
                    data_download_progress_add = 0;
                    data_download_progress_time_out = 0;
                    data_download_progress_keep = 0;
                }
            }
            else{
                data_download_end_flg = 3;
                data_download_progress_add = 0;
                data_download_progress_time_out = 0;
                data_download_progress_keep = 0;
            }
        }
        else{
            data_download_end_flg = 2;
            data_download_progress_add = 0;
            data_download_progress_time_out = 0;
            data_download_progress_keep = 0;
        }

        www.Dispose();
        www = null;
    }

    /// <summary>
    /// Fetches the _hs.bin file for data_download_idx itself, not through data_download_tbl, and
    /// saves it only if its length is KEY_DIR_2 bytes. Timeout counts frames, not seconds: 300
    /// frames in a row with unchanged progress end the wait. Success changes no flag, and failure
    /// sets data_download_end_flg to 2 and clears the progress values.
    /// </summary>
    public IEnumerator coroutine_data_chk(GameLib app)
    {
        string url = "http://files.example/apk_files/AD01240000/";
        string fname;
        string local_fname;

        bool time_out_flg = false;

        fname = string.Format("{0}{1, 2:d2}_hs.bin", dl_fname, data_download_idx);
        local_fname = string.Format("{0}{1, 2:d2}_hs.bin", "data", data_download_idx);

        WWW www = new WWW(url + fname);

        while(!www.isDone && !time_out_flg){
            // While the request reports an error, neither progress nor the stall counter changes,
            // and the loop only waits for it to finish.
            if(www.error == null){
                data_download_progress_add = (short)(www.progress * 100);

                if(data_download_progress_keep != www.progress){
                    data_download_progress_keep = www.progress;
                    data_download_progress_time_out = 0;
                }
                else{
                    data_download_progress_time_out++;
                    if(data_download_progress_time_out >= 300){
                        time_out_flg = true;
                    }
                }
            }
            yield return 0;
        }

        if(!time_out_flg){
            if(www.error == null){
                data_download_progress_add = (short)(www.progress * 100);
            }
            // Yielding the request hands it back to Unity, which resumes the coroutine once the
            // request is done, before its bytes are read.
            yield return www;
        }

        if(www.error == null && !time_out_flg){
            data_download_progress_add = 100;
            yield return 0;

            string path;
            if(storage_mode == (1 << 0 & 0xff)){
                path = sdcard_path;
            }
            else{
                path = mem_path;
            }
            // A file of any other length counts as a failure and is not written.
            if(www.bytes.Length == KEY_DIR_2){
                ver_file_write(path + local_fname, www.bytes);
            }
            else{
                data_download_end_flg = 2;
                data_download_progress_add = 0;
                data_download_progress_time_out = 0;
                data_download_progress_keep = 0;
            }
        }
        else{
            data_download_end_flg = 2;
            data_download_progress_add = 0;
            data_download_progress_time_out = 0;
            data_download_progress_keep = 0;
        }

        // Both coroutines release the request on every path, success or failure.
        www.Dispose();
        www = null;
    }
}
