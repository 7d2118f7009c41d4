/*
 * Helpers behind the party menus, the battle screen and the top-of-screen message overlay, nearly
 * all of which read and write the shared GameLib state passed in as app. A party slot is turned
 * into a character number through scr_hensu[269 + slot], and that number is then added to a fixed
 * base to reach per-character values such as equipment, stored skill choices and semi-auto
 * actions. have_item_list and have_item_list_max are filled by list builders such as
 * use_skill_list_set and soubi_list_set_sub, then searched, paged in steps of six and drawn by the
 * methods here. The equipment preview and the best-equipment picker work by equipping items with
 * item_soubi_sub and then putting the earlier state back, so the order of those calls matters.
 * top_msg_draw runs once per frame and counts each message's wait and display time down until the
 * row is freed.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public partial class gameSystem
{
    //
    private int st_icon_draw_num_get_ex(GameLib app, int idx)
    {
        // Each crest group adds at most one icon, however many of its bits are set, so the result
        // runs from 0 to 8. Each test reads the character's three battle flag words at the same
        // idx.
        int icon_num = 0;

        //紋章 -----------------
        //味方
        if (0 != (app.btl_chr_flg[idx] & 0x40400000))
        {
            icon_num++; //不屈の心
        }
        if (0 != (app.btl_chr_flg[idx] & 0x00004000) ||
            0 != (app.btl_chr_flg2[idx] & 0x04100008) )
        {
            icon_num++; //戦いの心
        }
        else
        {
            // This test runs only when none of the 戦いの心 bits are set, so the two crests never both
            // count. For example, flags holding both 0x00004000 and 0x00002000 add only one icon.
            if (0 != (app.btl_chr_flg[idx] & 0x00002000) ||
                0 != (app.btl_chr_flg2[idx] & 0x00014010) )
            {
                icon_num++; //経験の心
            }
        }
        if (0 != (app.btl_chr_flg[idx] & 0x02000000) ||
            0 != (app.btl_chr_flg3[idx] & 0x00000014) )
        {
            icon_num++; //炎の心
        }
        if (0 != (app.btl_chr_flg3[idx] & 0x00000C00) )
        {
            icon_num++; //陸海空の心
        }
        if (0 != (app.btl_chr_flg[idx] & 0x00800000) ||
            0 != (app.btl_chr_flg3[idx] & 0x03800000) )
        {
            icon_num++; //水の心
        }
        if (0 != (app.btl_chr_flg2[idx] & 0x00002000))
        {
            icon_num++; //知恵の心
        }
        if ( 0!=(app.btl_chr_flg2[idx] & 0x20000000) )
        {
            icon_num++; //影の心
        }
        if (0 != (app.btl_chr_flg3[idx] & 0x00020000))
        {
            icon_num++; //王冠の心
        }
        return icon_num;
    }

    //
    private int have_item_list_idx_get(GameLib app, int item_idx)
    {
        int i;
        int ret = -1; //-1:無

        // A linear scan that stops at the first match, so with duplicate entries the lowest
        // position is returned. An empty list (have_item_list_max of 0) or an item that is absent
        // gives -1.
        for (i = 0; i < app.have_item_list_max; i++)
        {
            if (app.have_item_list[i] == item_idx)
            {
                ret = i;
                break;
            }
        }

        return ret;
    }

    //装備しているか調べる
    private int all_chr_soubi_chk(GameLib app, int item_no, int mode)
    {
        int i, rtn;
        int ret = 0;
        
        // Mode 0 counts occupied slots among the six party slots, and the loop then visits slot
        // indices 0 up to that count minus one. Any other mode visits every battle slot below
        // btl_ply_max. The result is the sum of chr_soubi_chk over the visited slots.
        if (0 == mode)
        {
            rtn = player_num_get(app); //冒険中の場合
        }
        else
        { //戦闘で使う
            rtn = app.btl_ply_max;
        }
        
        for (i = 0; i < rtn; i++)
        {
            ret += chr_soubi_chk(app, i, item_no);
        }
        
        return ret;
    }
    
    //
    private int ace_soubi_chk(GameLib app, int idx, int item_no)
    {
        int chr_idx;
        int ret = 0;

        // Outside battle any slot index is accepted. In battle only slots below btl_ply_max are
        // checked, and higher indices return 0. The result counts how many of the six equipment
        // fields hold item_no, so it runs from 0 to 6.
        if (!app.battle_flg || idx < app.btl_ply_max)
        {
            chr_idx = app.scr_hensu[269 + idx];
            if (app.scr_hensu[530 + chr_idx] == item_no)
            { //武器
                ret++;
            }
            if (app.scr_hensu[466 + chr_idx] == item_no)
            { //盾
                ret++;
            }
            if (app.scr_hensu[594 + chr_idx] == item_no)
            { //鎧
                ret++;
            }
            if (app.scr_hensu[1219 + chr_idx] == item_no)
            { //アクセサリー1
                ret++;
            }
            if (app.scr_hensu[1227 + chr_idx] == item_no)
            { //アクセサリー2
                ret++;
            }
            if (app.scr_hensu[1235 + chr_idx] == item_no)
            { //アクセサリー3
                ret++;
            }
        }

        return ret;
    }
    
    //トップメッセージを表示
    private void top_msg_draw(GameLib app)
    {
        // These two counters are reset on every call. When a message finishes, lines further down
        // raise not_key_zero_cnt_time to 300 instead.
        app.not_key_zero_cnt_time = 3;
        app.key_zero_cnt_time = 0;

        app.scr_msg_draw_cnt_old = app.scr_msg_draw_cnt = 0;
        int i, flg;
        int r, g, b;
        int mi;

        // top_msg_tbl has 30 rows, and 9999 in column 0 marks a row as free. The columns used are:
        // 0 for x, 1 for y, 2 for the index into top_msg, 3 for the colour table index, 4 for the
        // border bits, 5 for the wait frames, 6 for the display frames left, 7 as the reference
        // for the fade, and 8 for the font size, where 0 means 32.
        for (i = 0; i < 30; i++)
        {
            if (app.top_msg_tbl[i][0] != 9999)
            {
                //ウェイト時間加算
                if (app.top_msg_tbl[i][5] > 0)
                {
                    // While rireki_disp_flg is nonzero the wait does not count down, and the
                    // display count below is frozen the same way, so messages pause rather than
                    // expire.
                    if (0 == app.rireki_disp_flg)
                    {
                        app.top_msg_tbl[i][5]--;
                    }
                }
                else
                { //描画
                    if (app.top_msg_tbl[i][6] > 0)
                    {
                        // Bit 2 of column 4 removes the default value 4 and bit 1 adds 1. Column 4
                        // values 0, 1, 2 and 3 therefore give flg values 4, 5, 0 and 1.
                        flg = 4;
                        setHutiColor(app, 0);
                        if (0 != (app.top_msg_tbl[i][4] & 2))
                        {
                            flg = 0; //下フチドリ無し
                        }
                        if ((app.top_msg_tbl[i][4] & 1) == 1)
                        {
                            flg |= 1; //上ぶちどり
                            setHutiColor(app, 0);
                        }
                        
                        mi = 96;
                        // Column 6 counts down while column 7 stays fixed, so (column 7 − column
                        // 6) / 3 grows by one every three drawn frames. The text is drawn at 33%
                        // brightness for the first three frames and the last three, and at 66% for
                        // the next three and for remaining counts of 6 or less. For example, with
                        // column 7 at 12 and column 6 at 10, 2 / 3 is 0, so the 33% branch is
                        // taken.
                        if ((app.top_msg_tbl[i][7] - app.top_msg_tbl[i][6]) / 3 == 0 ||
                            app.top_msg_tbl[i][6] <= 3)
                        {
                            // Each 8-bit channel is scaled down with integer arithmetic, so a
                            // channel of 255 becomes 255 × 33 / 100 = 84. The scaled channels are
                            // then packed back into 0xRRGGBB. mi is the alpha of the backing bar
                            // and follows the same three steps: 31, 63 and 96.
                            r = ((int)(top_msg_col_tbl[app.top_msg_tbl[i][3]]) >> 16 & 0xff) * 33 / 100;
                            g = ((int)(top_msg_col_tbl[app.top_msg_tbl[i][3]]) >> 8 & 0xff) * 33 / 100;
                            b = ((int)(top_msg_col_tbl[app.top_msg_tbl[i][3]]) >> 0 & 0xff) * 33 / 100;
                            __setColor(app, r << 16 | g << 8 | b);
                            mi = 31;
                        }
                        else if ((app.top_msg_tbl[i][7] - app.top_msg_tbl[i][6]) / 3 == 1 ||
                            app.top_msg_tbl[i][6] <= 6)
                        {
                            r = ((int)(top_msg_col_tbl[app.top_msg_tbl[i][3]]) >> 16 & 0xff) * 66 / 100;
                            g = ((int)(top_msg_col_tbl[app.top_msg_tbl[i][3]]) >> 8 & 0xff) * 66 / 100;
                            b = ((int)(top_msg_col_tbl[app.top_msg_tbl[i][3]]) >> 0 & 0xff) * 66 / 100;
                            __setColor(app, r << 16 | g << 8 | b);
                            mi = 63;
                        }
                        else
                        {
                            __setColor(app, top_msg_col_tbl[app.top_msg_tbl[i][3]]);
                        }
                        
                        // The dark bar is drawn only when scr_flg[179] is 1. It is 640 wide
                        // starting at x 0, or it starts at −screen_ofx and is screen_width wide
                        // when the screen is offset. Its height of 44 follows the font size: a
                        // size of 40 gives 44 + 40 − 32 = 52. The alpha mi goes in the top byte of
                        // the colour.
                        if ( 1 == app.scr_flg[179] )
                        {
                            int ofx = 0, cnt = 640, targeth = 44;
                            if (0 != screen_ofx)
                            {
                                ofx = -screen_ofx;
                                cnt = screen_width;
                            }
                            if ( 0 != app.top_msg_tbl[i][8] )
                            {
                                targeth += app.top_msg_tbl[i][8] - 32;
                            }
                            this.fillRectRGB(ofx, app.top_msg_tbl[i][1] - 4, cnt, targeth, 0x00000000 | (mi & 0xff) << 24, 0, 1);
                        }
                        
                        //フォント指定
                        if (app.top_msg_tbl[i][8] == 0)
                        {
                            setFont(0, 32);
                        }
                        else
                        {
                            setFont(0, app.top_msg_tbl[i][8]);
                        }

                        drawString_sub(app, get_pname_chg(app, app.top_msg[app.top_msg_tbl[i][2]]), app.top_msg_tbl[i][0], app.top_msg_tbl[i][1], flg);
                        
                        // The font goes back to size 24 after each message, because other drawing
                        // code runs after this method with the font state it leaves behind.
                        setFont(0, 24);
                        if (0 == app.rireki_disp_flg)
                        {
                            app.top_msg_tbl[i][6]--;
                        }
                    }
                    
                    // A row whose display count reaches zero, including one that starts at zero
                    // once its wait is over, is copied into save_now_scr_msg slot 1 for
                    // msg_rireki_set. It is then freed by writing 9999 to column 0 and decreasing
                    // top_msg_tbl_cnt.
                    if (app.top_msg_tbl[i][6] == 0)
                    {
                        //履歴に入れるため
                        app.keep_scr_name = "";
                        app.save_now_scr_msg[0] = "";
                        app.save_now_scr_msg[1] = get_pname_chg(app, app.top_msg[i]);
                        app.save_now_scr_msg[3] = app.save_now_scr_msg[2] = "";

                        //履歴に入れる
                        msg_rireki_set(app);
                        
                        app.not_key_zero_cnt_time = 300;
                        app.key_zero_cnt_time = 0;
                        
                        app.top_msg_tbl[i][0] = 9999;
                        app.top_msg[i] = "";
                        app.top_msg_tbl_cnt--;
                    }
                }
            }
        }
    }
    
    //
    private int btl_narabi_idx_get(GameLib app, int chr)
    {
        // Only the first four slots are searched. A character that is not found returns 0, which
        // cannot be told apart from slot 0. btl_narabi_idx_get2 below returns −1 in that case
        // instead.
        int i;
        int ret = 0;
        for (i = 0; i < 4; i++)
        {
            if (app.scr_hensu[269 + i] == chr)
            {
                ret = i;
                break;
            }
        }

        return ret;
    }
    
    //
    private int btl_narabi_idx_get2(GameLib app, int chr)
    {
        int i;
        int ret = -1;
        for (i = 0; i < 4; i++)
        {
            if (app.scr_hensu[269 + i] == chr)
            {
                ret = i;
                break;
            }
        }
        
        return ret;
    }
    
    //半自動で行動設定するため
    private void semi_auto_dat_set(GameLib app, int idx, int koudou, int dat)
    {
        // The values are stored per character, not per slot, so a character keeps its semi-auto
        // setting when its slot changes. The short casts keep only the low 16 bits.
        app.scr_hensu[984 + app.scr_hensu[269 + idx]] = (short)koudou;
        app.scr_hensu[992 + app.scr_hensu[269 + idx]] = (short)dat;
    }

    //
    private void skl_pos_dat_set(GameLib app, int idx, int itemidx, int mode)
    {
        if (0 == mode)
        {
            // Mode 0 stores at base 784 and any other mode at base 768. skl_pos_dat_get reads the
            // same two bases back, keyed by the same character.
            app.scr_hensu[784 + app.scr_hensu[269 + idx]] = (short)itemidx;
        }
        else
        {
            app.scr_hensu[768 + app.scr_hensu[269 + idx]] = (short)itemidx;
        }
    }

    //
    private void skl_pos_dat_get(GameLib app, int idx, int mode)
    {
        int ret;
        int skl = 0;
        int chr = app.scr_hensu[269 + idx];

        // Only modes 0 and 1 rebuild the skill list and set a stored skill. For any other mode skl
        // stays 0, and the lookup below runs against whatever list already exists.
        app.selGrp = 0;
        if (0 == mode)
        {
            skl = app.scr_hensu[784 + chr];
            use_skill_list_set(app, 0, chr, 4);
            app.item_show_mode = 2;
        }
        else if (1 == mode)
        {
            skl = app.scr_hensu[768 + chr];
            use_skill_list_set(app, 0, chr, 17);
            app.item_show_mode = 3;
        }
        sel_ctrl_init(app, 1, app.selGrp, app.use_zoku_max);
        
        // The stored skill is looked up in the list that use_skill_list_set has just built. The
        // cursor moves only when the skill is found. itemIdx must be set before
        // bitem_idx_start_get is called, because that method reads it.
        ret = have_item_list_idx_get(app, skl);
        if (-1 != ret)
        {
            app.itemIdx = ret;
            app.itemIdxSta = bitem_idx_start_get(app, app.selBtl);
        }
    }

    //
    private void ace_skill_reset(GameLib app, int chr)
    {
    }

    //
    private void ace_soubi_hensu_chk(GameLib app)
    {
    }
    
    //
    private int bitem_idx_start_get(GameLib app, int mode)
    {
        int ret;
        int d_item_num;
        // This gives the first index of the six-entry page that holds itemIdx. For example,
        // itemIdx 13 gives 13 / 6 × 6 = 12, and any itemIdx below 6 gives 0. The mode argument is
        // not read.
        d_item_num = 6;
        ret = 0;
        
        if  (app.itemIdx >= d_item_num)
        {
            ret = app.itemIdx / d_item_num * d_item_num;
        }
        
        return ret;
    }
    
    //
    private int heel_hp_damage_get(GameLib app, int use_chr_mnd, int skl_no, int idx)
    {
        int ret, i;
        int base_pw = skill_data_tbl[skl_no][7];
        int limit = skill_data_tbl[skl_no][11];

        i = 0;

        // The base power and the cap are adjusted by bskill_pw_get only outside battle, or for
        // slots below btl_ply_max. Higher battle indices use the raw skill_data_tbl values.
        if (!app.battle_flg || idx < app.btl_ply_max)
        {
            int chr = app.scr_hensu[269 + idx];
            base_pw = bskill_pw_get(app, chr, skl_no, base_pw, 0);
            if (skill_data_tbl[skl_no][11] != -1)
            {
                limit = bskill_pw_get(app, chr, skl_no, limit, 0);
            }
        }

        // Integer percentage of use_chr_mnd. For example, power 150 with a value of 80 gives 120,
        // and a cap of 100 brings it down to 100.
        ret = base_pw * use_chr_mnd / 100;
        
        // Column 11 set to −1 in skill_data_tbl means no clamping at all. Otherwise the result is
        // held between 0 and the cap. The test reads the table value, not the adjusted cap.
        if (skill_data_tbl[skl_no][11] != -1)
        {
            if (ret < i)
            {
                ret = i;
            }
            if (ret > limit)
            {
                ret = limit;
            }
        }
        
        return ret;
    }
    
    //
    private string skl_setumei_chk(GameLib app, int chr, string str, int skl_no)
    {
        try
        {
            // On any exception the same call is made once more with the same arguments. An
            // exception from the retry goes out to the caller.
            return skl_setumei_chk_sub(app, chr, str, skl_no);
        }
        catch (Exception)
        {
            return skl_setumei_chk_sub(app, chr, str, skl_no);
        }
    }

    //
    private string skl_setumei_chk_sub(GameLib app, int chr, string str, int skl_no)
    {
        // j marks the start of text not yet copied into ret. While j is 0, the text before the
        // first marker is assigned directly instead of appended.
        int i, j, n, t;
        string ret = "";
        j = 0;
        
        n = str.Length;

        //＊の数字→数値データを取得して文字列に代入
        for (i = 0; i < n; i++)
        {
            // An '&' is treated as a number marker only while ret is still empty. Once any text
            // has been collected, later '&' characters are copied as plain text. For example,
            // "A&12&B" gives "A", then the formatted 12, then "B".
            if (str[i] == '&' && ret == "" && i + 1 < n && str[i + 1] >= '0' && str[i + 1] <= '9')
            {
                if (j != 0)
                {
                    ret += str.Substring(j, i - j);
                }
                else if (i != 0)
                {
                    ret = str.Substring(0, i);
                }
                j = 1;
                
                // The scan stops at the closing '&' or at the end of the string, and j − 1 is the
                // length of the digits. With chr of −1 the raw number is shown; otherwise it goes
                // through bskill_pw_get first.
                while (i + j < n && str[i + j] != '&')
                {
                    j++;
                }
                
                if (-1 == chr)
                {
                    t = int.Parse(str.Substring(i + 1, j - 1));
                }
                else
                {
                    t = bskill_pw_get(app, chr, skl_no, int.Parse(str.Substring(i + 1, j - 1)), 0);
                }
                ret += get_str_large_num(app, t, 1);
                // i jumps to just past the closing marker and j follows it. The loop's own i++
                // then skips that next character for marker tests, but j still includes it in the
                // text copied later.
                i = i + j + 1;
                j = i;
            }
            else if (str[i] == '$')
            {
                if (j != 0)
                {
                    ret += str.Substring(j, i - j);
                }
                else if (i != 0)
                {
                    ret = str.Substring(0, i);
                }
                j = 1;
                
                while (i + j < n && str[i + j] != '$')
                {
                    j++;
                }
                
                try
                {
                    t = int.Parse(str.Substring(i + 1, j - 1));
                }
                catch (Exception)
                {
                    t = 0;
                }
                ret += spe_skill_setumei_add(app, skl_no, t);
                i = i + j + 1;
                j = i;
            }
        }
        // Copies the tail after the last marker, or the whole string when it has no markers. An
        // empty string returns "". When a marker has no closing character, j ends past n and no
        // tail is added.
        if (j < n)
        {
            ret += str.Substring(j, i - j);
        }
        return ret;
    }
    
    //
    private void chr_skill_draw(GameLib app, int m_mode)
    {
        int i, j;
        int x = 288;
        int c_num;
        int item_draw, num, chr;
        int filter_k;
        int draw_submode = 0;
        int selMode = 1, selNum = 6;
        int list_flg = 0;

        int other_ofs = 0;

        // Nothing is drawn when menu flag 0x2000 is set, use_item_wait_cnt is 0, item_use_mode is
        // 5 and no dialog is open.
        if ((app.mnuFlg & 0x2000) != 0)
        {
            if (0 == app.use_item_wait_cnt)
            {
                if (app.item_use_mode == 5)
                {
                    if( 0==app.dialogFlg )
                    {
                        return;
                    }
                }
            }
        }

        menu_title_draw(app, 88, 238);

        window_draw(app, 12, x, 616, 518, 1, 0, 100);
        draw_ptn_sub2f(app, 310, 16, x + 122, 606f / get_ptn_width(app, 310), 1f, 0, 100, 100, 0, 0, 0, 0, 0, 0);

        // selSys 2 draws only the character selection window for this menu and returns before the
        // skill list.
        if (app.selSys == 2)
        {
            if (japan)
            {
                sel_window_draw_sub(app, 12, x, menu_sel_str_tbl[3], menu_sel_ans_str_tbl[3], null, app.player_max, app.show_chr, KEY_DIR_14, 0, 1, 5, 0);
            } else {
                sel_window_draw_sub(app, 12, x, e_menu_sel_str_tbl[3], e_menu_sel_ans_str_tbl[3], null, app.player_max, app.show_chr, KEY_DIR_14, 0, 1, 5, 0);
            }
            return;
        }

        chr = app.scr_hensu[269 + app.show_chr];
        num = app.show_chr;
        item_draw = app.itemIdxSta;

        filter_k = 0;
        // The m_mode settings decide the list's selection style (selMode), the rows per page
        // (selNum) and whether the list can be highlighted (draw_submode). Modes 0 and 4 turn
        // highlighting off while menu flag 0x2000 is set.
        if (m_mode == 0 || m_mode == 1)
        { //魔法品
            draw_submode = 1;
            if (m_mode == 0)
            {
                selMode = 2;
                if ( 0!=(app.mnuFlg & 0x2000) )
                {
                    draw_submode = 0;
                }
            }
            else if (m_mode == 1)
            {
                list_flg = 1;
                if (app.item_show_mode == 6)
                {
                    selMode = 11;
                    selNum = 3;
                }
                else if (app.selBtl == 1)
                {
                    selMode = 2;
                }
            }
        }
        else if (m_mode == 4)
        { //通常スキル
            selNum = 6;
            selMode = 3;
            if (app.selSys == 2)
            {
                selMode = 11;
                selNum = 6;
                filter_k = 20;
            }
            other_ofs = -7;
            draw_submode = 1;
            if ( 0!=(app.mnuFlg & 0x2000) )
            {
                draw_submode = 0;
            }
        }
        else if (m_mode == 14)
        { //紋章の心
            selMode = 10;
            selNum = 6;
            draw_submode = 1;
            filter_k = 20;
        }
        else if (m_mode == 15)
        {
            selMode = 18;
            selNum = 8;
            draw_submode = 1;
            filter_k = 20;
        }
        if (m_mode == 1)
        {
            c_num = app.use_zoku_max;
            // For mode 1, a character whose scr_hensu[3394 + chr] is 9 also gets a gold window
            // showing sint_get of scr_hensu at 308.
            if (app.scr_hensu[3394 + chr] == 9)
            {
                window_draw(app, 388, x, 240, KEY_DIR_MENU, 8, 0, 100);
                setFont(0, 26);
                __setColor(app, 16777215);
                setShadowColor(app, 0);
                if (japan)
                {
                    drawString_sub(app, "所持金", 396, x + 10, 8);
                }
                else
                {
                    drawString_sub(app, "Gold: ", 396, x + 10, 8);
                }
                draw_kazu_ptn(app, sint_get(app, app.scr_hensu, 308), 1, 580, x + 14 + 1, 0, 0, 0, 16777215);
                draw_ptn(app, 348, 595, x + 14 + 1);
            }
        }

        //show_page_window
        if (m_mode != 4 || app.selSys < 2)
        {
            if (m_mode != 14)
            {
                if (m_mode != 1 || app.selBtl != 99)
                {
                    if (0 <= app.menu_flick_jump_idx)
                    {
                        // The page count rounds up: 13 entries at 6 per page gives (13 + 5) / 6 =
                        // 3 pages. The current page comes from menu_flick_jump_idx when it is 0 or
                        // above, and from itemIdxSta otherwise.
                        page_window_draw(app, 320, x + 144 + other_ofs, 24, 40, (app.have_item_list_max + selNum - 1) / selNum, app.menu_flick_jump_idx / selNum, 0, 640);
                    }
                    else
                    {
                        page_window_draw(app, 320, x + 144 + other_ofs, 24, 40, (app.have_item_list_max + selNum - 1) / selNum, app.itemIdxSta / selNum, app.menu_pos_add_x, 640);
                    }
                }
            }
        }

        drag_area_set(0, -screen_ofx, -screen_ofy, screen_width, screen_height, 0, 0, 0, 0, 0, 0, 0, 0);
        
        // The name and the two description lines of the skill under the cursor are drawn only
        // while the list is non-empty and menu_pos_spd_x is 0. In modes 10 and 11 an entry of 0
        // also skips them.
        if (app.have_item_list_max > 0 && app.menu_pos_spd_x == 0)
        {
            if (m_mode != 4 && app.selSys == 1
                || (m_mode == 4
                && (app.selPos == 1
                    && ((11 != selMode && 10 != selMode) || app.have_item_list[app.itemIdx] != 0))))
            {
                //スキル効果表示
                __setColor(app, 16777215);
                setShadowColor(app, 0);
                if (app.have_item_list[app.itemIdx] >= 0)
                {
                    setFont(0, 32);
                    if (japan)
                    {
                        drawString_sub(app, skill_name_tbl[app.have_item_list[app.itemIdx]], 30, x + 16, 8);
                        for (i = 0; i < 2; i++)
                        {
                            // Each skill has two description lines, at skill × 2 and skill × 2 +
                            // 1, and both are passed through skl_setumei_chk to expand their
                            // markers.
                            drawString_sub(app, skl_setumei_chk(app, chr, skill_setumei_tbl[app.have_item_list[app.itemIdx] * 2 + i], app.have_item_list[app.itemIdx])
                                    , 30, x + 16 + 36 + other_ofs + i * 36, 8);
                        }
                    }
                    else
                    {
                        drawString_sub(app, e_skill_name_tbl[app.have_item_list[app.itemIdx]], 30, x + 16, 8);
                        for (i = 0; i < 2; i++)
                        {
                            drawString_sub(app, skl_setumei_chk(app, chr, e_skill_setumei_tbl[app.have_item_list[app.itemIdx] * 2 + i], app.have_item_list[app.itemIdx])
                                    , 30, x + 16 + 36 + other_ofs + i * 36, 8);
                        }
                    }
                    setFont(0, 24);
                }
            }
        }

        // j is the highlight state passed to item_list_draw2: 2 when highlighting is off, 1 when
        // the list is not the focused part of the menu, and 0 when it is.
        j = 0;
        if (0 == draw_submode)
        {
            j = 2;
        }
        else
        {
            if ((m_mode != 4 && m_mode != 14 && app.selSys != 1) || (m_mode == 4 && app.selPos != 1) || (m_mode == 14 && app.selOptSta != 0))
            {
                j = 1;
            }
        }

        //show_list
        if (m_mode != 1 || app.selBtl != 99)
        {
            // selMode 10 and 11 use a wide layout with different geometry. In the selBtl 99 case
            // of mode 1, a separate layout is used.
            if (11 != selMode && 10 != selMode)
            {
                if (japan)
                {
                    if (m_mode == 1)
                        item_list_draw2(app, 110, x + 190, 202, 88, 220, 100, app.have_item_list, skill_name_tbl, item_draw, selNum, app.have_item_list_max, 2, app.itemIdx, j, selMode, list_flg, 20, 0);
                    else
                        item_list_draw2(app, 110, x + 190, 202, 88, 220, 100, app.have_item_list, skill_name_tbl, item_draw, selNum, app.have_item_list_max, 2, app.itemIdx, j, selMode, list_flg, 20, 0);
                }
                else {
                    if (m_mode == 1)
                        item_list_draw2(app, 110, x + 190, 202, 88, 220, 100, app.have_item_list, e_skill_name_tbl, item_draw, selNum, app.have_item_list_max, 2, app.itemIdx, j, selMode, list_flg, 20, 0);
                    else
                        item_list_draw2(app, 110, x + 190, 202, 88, 220, 100, app.have_item_list, e_skill_name_tbl, item_draw, selNum, app.have_item_list_max, 2, app.itemIdx, j, selMode, list_flg, 20, 0);
                }
            }
            else
            {
                if (japan)
                {
                    item_list_draw2(app, 86, 219, 786, 60, 0, 93, app.have_item_list, skill_name_tbl, item_draw, selNum, app.have_item_list_max, 1, app.itemIdx, j, selMode, list_flg, 20, 0);
                }
                else
                {
                    item_list_draw2(app, 86, 219, 786, 60, 0, 93, app.have_item_list, e_skill_name_tbl, item_draw, selNum, app.have_item_list_max, 1, app.itemIdx, j, selMode, list_flg, 20, 0);
                }
            }
        }
        else
        {
            if (japan)
            {
                if (11 != selMode)
                {
                    item_list_draw2(app, 86, 221, 383, 74, 404, 80, app.have_item_list, skill_name_tbl, item_draw, selNum, app.have_item_list_max, 2, app.itemIdx, j, selMode, list_flg, 20, 0);
                }
                else
                {
                    item_list_draw2(app, 86, 312, 786, 60, 0, 93, app.have_item_list, skill_name_tbl, item_draw, selNum, app.have_item_list_max, 1, app.itemIdx, j, selMode, list_flg, 20, 0);
                }
            }
            else
            {
                if (11 != selMode)
                {
                    item_list_draw2(app, 86, 221, 383, 74, 404, 80, app.have_item_list, e_skill_name_tbl, item_draw, selNum, app.have_item_list_max, 2, app.itemIdx, j, selMode, list_flg, 20, 0);
                }
                else
                {
                    item_list_draw2(app, 86, 312, 786, 60, 0, 93, app.have_item_list, e_skill_name_tbl, item_draw, selNum, app.have_item_list_max, 1, app.itemIdx, j, selMode, list_flg, 20, 0);
                }
            }
        }

        //スクロール矢印
        if (app.have_item_list_max > selNum)
        {
            // The arrows are drawn only when entries overflow one page and the list has focus.
            // Their frame moves every 4 ticks of sysTim and cycles through 4 frames. Each arrow is
            // paired with a sys_key_req call for KEY_DIR_SC_UP or KEY_DIR_SC_DN.
            if ((m_mode == 14 && (app.selAsk != 0 || app.selEqu != 0))
                || (m_mode == 0 && app.selSys == 1)
                || (m_mode == 4 && app.selPos == 1)
                || (m_mode == 1 && app.selSys == 1)
                || m_mode == 15)
            {
                draw_ptn_sub2(app, 244, KEY_DIR_20 - app.sysTim / 4 % 4, x + 292 + other_ofs
                        , 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
                sys_key_req(KEY_DIR_SC_UP, 0, x + 292 + 2 + other_ofs, 84, 60, 1, 2);
                draw_ptn_sub2(app, 245, 564 + app.sysTim / 4 % 4, x + 292 + other_ofs
                        , 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
                sys_key_req(KEY_DIR_SC_DN, 559, x + 292 + 2 + other_ofs, 82, 60, 1, 2);
            }
        }
        
        // Menu flag 0x100000 draws the world map, and any active effects, after the skill menu.
        if ((app.mnuFlg & 0x100000) != 0 )
        {
            world_map_show(app);

            if (app.efe_draw_flg != 0 || app.efe_fade_draw_flg != 0)
            {
                efe_draw(app);
            }
        }
    }

    //スキルのアイコンを返す
    private int get_skill_icon(int skill_no)
    {
        int i;
        int ret = -1;

        // Each row holds an icon and a half-open skill range [low, high), and the first matching
        // row wins. For example, a row {5, 100, 120} returns 5 for skill 119 but not for skill
        // 120. No match gives −1.
        for (i = 0; i < skill_icon_idx_tbl.GetLength(0); i++)
        {
            if (skill_no >= skill_icon_idx_tbl[i, 1] && skill_no < skill_icon_idx_tbl[i, 2])
            {
                ret = skill_icon_idx_tbl[i, 0];
                break;
            }
        }

        return ret;
    }

    //パーティ人数を返す
    private int player_num_get(GameLib app)
    {
        int i;
        int ret = 0;
        
        // All six slots are checked, and a slot counts when its character number is 0 or above.
        for (i = 0; i < 6; i++)
        {
            if (app.scr_hensu[269 + i] >= 0)
            {
                ret++;
            }
        }

        return ret;
    }

    //
    private void soubi_para_draw(GameLib app, int chr, int i_idx, int x, int y, int mode)
    {
        int kk_num;
        int filter_k;
        int old_idx;

        int c = 0, c3, j = 0, k = -1;

        int itemDat, keta;

        int[] ptn_list_hp = new int[] { 25, 26, 27, 28, 29 };
        int[] o = new int[8];
        int[] n = new int[8];
        string[] para_name = new string[] {"ＨＰ", "ＭＰ", "ＡＴＫ", "ＳＴＲ", "ＤＥＦ", "ＶＩＴ", "ＩＮＴ", "ＳＰＤ"};
        string[] e_para_name = new string[] { "HP", "MP", "ATK", "STR", "DEF", "VIT", "INT", "SPD" };

        if (party_stat_draw_disable != 0)
        {
            return;
        }

        // chr indexes a five-entry array here, so it must be 0 to 4 or the call throws.
        j = ptn_list_hp[chr];
        
        __setColor(app, 16777215);
        setShadowColor(app, 0);

        //現在表示中の装備品の情報を取得
        kk_num = i_idx;
        // 63 lets every job bit pass. Items numbered 100–199 and 200–299 instead use column 0 or
        // column 1 of chr_soubi_job_tbl for the character's scr_hensu[3394 + chr]. An item whose
        // column 3 shares no bit with the filter is shown as 装備不可.
        filter_k = 63;
        if (kk_num >= 100 && kk_num < 200)
        {
            filter_k = chr_soubi_job_tbl[app.scr_hensu[3394 + chr], 0];
        }
        else if (kk_num >= 200 && kk_num < 300)
        {
            filter_k = chr_soubi_job_tbl[app.scr_hensu[3394 + chr], 1];
        }
        
        //装備品の情報
        if (i_idx == app.scr_hensu[soubi_idx_tbl[mode] + chr])
        {
            if (japan)
            {
                drawString_sub(app, "装備中", x + 42, y + 78, 8);
            }
            else
            {
                drawString_sub(app, "Equip", x + 42, y + 78, 8);
            }
        }
        else if ((item_dat_tbl[i_idx][3] & filter_k) == 0)
        {
            __setColor(app, 16728878);
            if (japan)
            {
                drawString_sub(app, "装備不可", x + 42, y + 78, 8);
            }
            else
            {
                drawString_sub(app, "Equip - X", x + 42, y + 78, 8);
            }
        }
        else
        {
            //数値部分の表示
            setFont(0, 20);
            
            // o keeps the eight stats with the current equipment. The item is then equipped
            // through item_soubi_sub, n reads the same stats again, and the old item is put back
            // at the end. Skipping that restore would leave the previewed item equipped.
            o[0] = chr_para_get(app, chr, 8);
            o[1] = chr_para_get(app, chr, 9);
            o[2] = get_equ_wep_atk(app, chr, 0);
            o[3] = app.scr_hensu[474 + chr] + app.scr_hensu[562 + chr] + app.scr_hensu[936 + chr];
            o[4] = app.scr_hensu[490 + chr] + app.scr_hensu[570 + chr] + app.scr_hensu[944 + chr] + app.scr_hensu[976 + chr]; //防御
            o[5] = app.scr_hensu[490 + chr] + app.scr_hensu[570 + chr] + app.scr_hensu[944 + chr];
            o[6] = app.scr_hensu[498 + chr] + app.scr_hensu[586 + chr] + app.scr_hensu[960 + chr];
            o[7] = app.scr_hensu[506 + chr] + app.scr_hensu[578 + chr] + app.scr_hensu[952 + chr];

            // Values of 200 or more at scr_hensu[522 + chr] add a defence bonus from amr_def_tbl,
            // indexed from 200: a value of 203 uses amr_def_tbl[3].
            if (app.scr_hensu[522 + chr] >= 200)
            {
                o[4] += amr_def_tbl[app.scr_hensu[522 + chr] - 200];
            }
            
            old_idx = app.scr_hensu[soubi_idx_tbl[mode] + chr];
            item_soubi_sub(app, mode, kk_num, chr, -1, 1, 1, false);
            
            n[0] = chr_para_get(app, chr, 8);
            n[1] = chr_para_get(app, chr, 9);
            n[2] = get_equ_wep_atk(app, chr, 0);
            n[3] = app.scr_hensu[474 + chr] + app.scr_hensu[562 + chr] + app.scr_hensu[936 + chr];
            n[4] = app.scr_hensu[490 + chr] + app.scr_hensu[570 + chr] + app.scr_hensu[944 + chr] + app.scr_hensu[976 + chr]; //防御
            n[5] = app.scr_hensu[490 + chr] + app.scr_hensu[570 + chr] + app.scr_hensu[944 + chr];
            n[6] = app.scr_hensu[498 + chr] + app.scr_hensu[586 + chr] + app.scr_hensu[960 + chr];
            n[7] = app.scr_hensu[506 + chr] + app.scr_hensu[578 + chr] + app.scr_hensu[952 + chr];
            
            if (app.scr_hensu[522 + chr] >= 200)
            {
                n[4] += amr_def_tbl[app.scr_hensu[522 + chr] - 200];
            }
            
            //それぞれの差を数える
            int f = 0;
            c3 = 0;
            for (; c3 < n.Length; c3++)
            {
                // Only changed stats are listed. The ATK row is always listed for slot base 514,
                // and the DEF row for base 522, even when the difference is zero.
                if (n[c3] - o[c3] != 0 || (soubi_idx_tbl[mode] == 514 && c3 == 2) || (soubi_idx_tbl[mode] == 522 && c3 == 4))
                {
                    f++;
                }
            }

            setFont(0, 17);
            
            //表示開始位置
            int q, h, ofsy; //h：高さ
            // The rows are centred in a height of 158 with a row pitch of q = 26. For f = 4, ofsy
            // is y + 79 − 26 = y + 53, and the rows fall at +0, +26, +52 and +78. For f = 3 the
            // start moves up half a row and then down 2, to y + 55. For f = 6 the pitch shrinks to
            // 23.
            if (f > 0)
            {
                h = 158;
                ofsy = y + h / 2 - f / 2 * (h / 6 / 2);
                q = h / 6;
                if (f > 1 && f % 2 != 0)
                {
                    ofsy -= h / 6 / 2;
                }
                
                if (f == 6)
                {
                    q -= 3;
                    ofsy -= 6;
                }
                if (f == 3)
                {
                    ofsy += 2;
                }
            }
            else
            {
                h = 120 - (5 - f);
                q = 0;
                ofsy = y + 46 + h / 2;
            }
            
            kk_num = 0;
            c3 = 0;
            for (; c3 < n.Length; c3++)
            {
                if (n[c3] - o[c3] != 0 || (soubi_idx_tbl[mode] == 514 && c3 == 2) || (soubi_idx_tbl[mode] == 522 && c3 == 4))
                {
                    k = 3;
                    if ((n[c3] - o[c3]) / 1000 != 0)
                    {
                        k = 4;
                    }
                    
                    // The amount is drawn as a positive number. The arrow pattern (394 for a rise,
                    // 395 for a drop, each in its own colour) is placed keta × 12 left of x + 138,
                    // so it sits just before the digits drawn at 12 per digit.
                    itemDat = n[c3] - o[c3];
                    if (itemDat < 0)
                    {
                        itemDat *= -1;
                    }
                    keta = get_num_keta(app, itemDat);

                    if (n[c3] < o[c3])
                    {
                        __setColor(app, 16728878);
                        c = 16728878;
                        draw_ptn_sub_rgb(app, 395, x + 138 - keta * 12, ofsy + kk_num * q, 100, 100, 0, 16728878);
                    }
                    else
                    {
                        __setColor(app, 65535);
                        c = 65535;
                        draw_ptn_sub_rgb(app, 394, x + 138 - keta * 12, ofsy + kk_num * q, 100, 100, 0, 65535);
                    }
                    draw_kazu_ptn(app, itemDat, 1, x + 138, ofsy + kk_num * q, 0, 12, -1, c);

                    if (japan)
                    {
                        drawString_sub(app, para_name[c3], x + 6, ofsy + kk_num * q, 8, 14); //項目名
                    }
                    else
                    {
                        drawString_sub(app, e_para_name[c3], x + 6, ofsy + kk_num * q, 8, 14);
                    }
                    kk_num++;
                }
            }

            setFont(0, 24);

            // Restores the earlier equipment. A negative old index is passed as 9999, the same
            // value saikyou_soubi_set uses for an empty slot.
            if (old_idx >= 0)
            {
                item_soubi_sub(app, mode, old_idx, chr, -1, 1, 1, false);
            }
            else
            {
                item_soubi_sub(app, mode, 9999, chr, -1, 1, 1, false);
            }
        }
    }

    //最強装備をセット
    private void saikyou_soubi_set(GameLib app, int chr, int mode)
    {
        int i, j, best, best_dat, dat;
        int soubi_num = 3;

        // Any nonzero mode limits the loop to the first two equipment kinds instead of three.
        if (0 != mode)
        {
            soubi_num--;
        }

        for (i = 0; i < soubi_num; i++)
        {
            // soubi_list_set_sub rebuilds have_item_list for this kind, so the list is only valid
            // inside this pass of the loop.
            soubi_list_set_sub(app, chr, i);
            if (app.have_item_list_max > 0)
            {
                int now_item = app.scr_hensu[soubi_idx_tbl[i] + chr];
                best = -1;
                // The score to beat is that of the item already worn, and only a strictly higher
                // score replaces it, so ties keep the current item. Entries of 9999 are skipped.
                best_dat = get_soubi_dat_chr(app, chr, app.scr_hensu[soubi_idx_tbl[i] + chr]);

                for (j = 0; j < app.have_item_list_max; j++)
                {
                    if (app.have_item_list[j] != 9999)
                    {
                        dat = get_soubi_dat_chr(app, chr, app.have_item_list[j]);
                        if (dat > best_dat)
                        {
                            best = j;
                            best_dat = dat;
                        }
                    }
                }

                // The current item, or 9999 when the slot is empty, goes back through
                // item_soubi_sub before any switch. After that, item_soubi is called only when a
                // better entry was found.
                if (now_item >= 0)
                {
                    item_soubi_sub(app, soubi_type_tbl2[i], now_item, chr, -1, 1, 1, false);
                }
                else
                {
                    item_soubi_sub(app, soubi_type_tbl2[i], 9999, chr, -1, 1, 1, false);
                }

                if (best >= 0)
                {
                    item_soubi(app, soubi_type_tbl2[i], app.have_item_list[best], chr, -1, 0);
                }
            }
        }
    }
}
