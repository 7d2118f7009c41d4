/*
 * Draws a battle character's status icons and runs the timing of ailments, stat bonuses, the
 * action queue and the battle message log, with all shared state held on the GameLib instance
 * passed as app. A stat change goes through para_chg_dat_set, which clamps it, updates the add_*
 * bonus, sets a pair of flag bits through btl_stat_flg_set and arms a per-status counter with
 * stat_counter_set. stat_counter_reset then advances that counter on each call and rolls a falling
 * chance to clear the status once the counter reaches its start value. rand_ijyou_set picks random
 * ailments and arms their counters the same way. Message setters store text with a countdown that
 * btl_msg_log_ctrl decrements on each call and clears at zero.
 */
using System;
using UnityEngine;

public partial class gameSystem
{

    // up and down status bits and icon of agility, strength, defence and mind; no bits listed, so
    // no buff icons are drawn
    int[] stat_up_flg_list = { 0, 0, 0, 0 };
    int[] stat_down_flg_list = { 0, 0, 0, 0 };
    /// <summary>
    /// Indexed in step with the two flag arrays by the second loop of btl_stat_ptn_draw, which
    /// draws the entry on top of the animated frame at the same position.
    /// </summary>
    int[] stat_icon_list = { 0, 0, 0, 0 };

    //3D版
    private void btl_stat_ptn_draw(GameLib app,int idx, int x, int y, int stat)
    {
        // Draws the icons of character idx at (x, y) from the mask stat and the character's flag
        // words. cnt counts every active icon in a fixed order, tables first and then flags, while
        // icon_num counts only those in the page now shown. When there are more icons than fit,
        // the shown page cycles with sysTim.
        int n, cnt = 0, draw_tbl = 0;
        int i, j, stat_max, num, scr_num, anime_num, stat_num, anime_time, disp_num, bdisp_num;
        int icon_num = 0;
        int disp_max = 3;
        int org_x;
        bool bkstat_disp;
        // Magnitude of each bonus after integer division by KEY_DIR_11, in agility, strength,
        // defence, mind order; the division truncates toward zero before Abs.
        int[] num_tbl = new int[4] { Math.Abs(app.btl_chr_add_agl[idx] / KEY_DIR_11), Math.Abs(app.btl_chr_add_str[idx] / KEY_DIR_11), Math.Abs(app.btl_chr_add_def[idx] / KEY_DIR_11), Math.Abs(app.btl_chr_add_mnd[idx] / KEY_DIR_11) };
        int[] prio_tbl = new int[4] { -1, -1, -1, -1 };
        int stat_num_org;

        draw_tbl = 0;
        // num only feeds the paging of the up/down row at the end, and j is the icon count that
        // sets row width and paging of the main row.
        num = st_icon_draw_num_get(app, stat, 0);
        j = st_icon_draw_num_get(app, stat, 1);


        // Either of these bits adds one to num, which can push num past 2 and make the up/down row
        // alternate pages.
        if ((app.btl_chr_flg[idx] & 0x28000000) != 0)
        {
            num++;
        }

        j += st_icon_draw_num_get_ex(app, idx);

        // This bit adds two icons to j; bkstat_disp is set only on the else branch.
        if ((app.btl_chr_flg[idx] & 0x4000000) != 0)
        {
            j++;
            j++;
        }
        else if (num <= 2 && j <= 4)
        {
            bkstat_disp = true;
        }

        stat_num_org = j;
        // Spacing between main-row icons; the up/down row uses KEY_DIR_16 instead.
        scr_num = KEY_DIR_8;
        anime_time = 1;
        anime_num = 0;
        org_x = x;

        // Players show up to 5 icons per page and others 3, and the row start moves left by 11 per
        // visible icon plus a fixed offset. For a player with j = 7, stat_num clamps to 5 and x
        // becomes x - KEY_DIR_ALL - 55.
        if (idx < app.btl_ply_max)
        {
            disp_max = 5;

            stat_num = j;

            if (stat_num > disp_max)
            {
                stat_num = disp_max;
            }

            x = x - KEY_DIR_ALL - stat_num * 11;
        }
        else
        {
            stat_num = j;

            if (stat_num > disp_max)
            {
                stat_num = disp_max;
            }

            x = x - KEY_DIR_19 - stat_num * 11;
        }

        // Page count is j divided by disp_max rounded up: j = 7 with disp_max = 5 gives 6 / 5 + 1
        // = 2, and anime_num flips between 0 and 1 every KEY_DIR_16 ticks. With j at or under
        // disp_max, anime_num stays 0 and page 0 holds everything.
        if (j > disp_max)
        {
            disp_num = (j - 1) / disp_max + 1;
            anime_num = app.sysTim / KEY_DIR_16 % disp_num;
        }

        stat_max = stat_darw_list.Length;

        // Each bit of stat found in stat_darw_list is one icon; it is drawn only when cnt falls in
        // the current page, so page 1 with disp_max 5 draws the icons with cnt 5 to 9.
        for (i = 0; i < stat_max; i++)
        {
            if ((stat & stat_darw_list[i]) != 0)
            {
                if (cnt >= anime_num * disp_max && cnt < (anime_num + 1) * disp_max)
                {
                    draw_ptn_sub(app, stat_darw_icon_tbl[i], x + icon_num * scr_num, y, 100, 100, 0);
                    icon_num++;
                }

                cnt++;
            }
        }

        // n is a zero vertical offset for the flag icons here and is reused as a pattern number in
        // the up/down row.
        n = 0;

        // Each flag check below adds one icon in the same way, continuing cnt after the table
        // icons, so this order decides which page each icon lands on.
        if ((app.btl_chr_flg[idx] & 0x40400000) != 0)
        {
            if (cnt >= anime_num * disp_max && cnt < (anime_num + 1) * disp_max)
            {
                draw_ptn_sub(app, 69, x + icon_num * scr_num, y + n, 100, 100, 0);
                icon_num++;
            }

            cnt++;
        }

        // The two branches exclude each other: the first draws 114, and only when it fails does
        // the second draw 114 or 115 depending on one flg2 bit.
        if ((app.btl_chr_flg[idx] & 0x4000) != 0 || (app.btl_chr_flg2[idx] & 0x4100008) != 0)
        {
            if (cnt >= anime_num * disp_max && cnt < (anime_num + 1) * disp_max)
            {
                draw_ptn_sub(app, 114, x + icon_num * scr_num, y + n, 100, 100, 0);
                icon_num++;
            }

            cnt++;
        }
        else if ((app.btl_chr_flg[idx] & 0x2000) != 0 || (app.btl_chr_flg2[idx] & 0x14010) != 0)
        {
            if (cnt >= anime_num * disp_max && cnt < (anime_num + 1) * disp_max)
            {
                if ((app.btl_chr_flg2[idx] & 0x10000) != 0)
                {
                    draw_ptn_sub(app, 114, x + icon_num * scr_num, y + n, 100, 100, 0);
                }
                else
                {
                    draw_ptn_sub(app, 115, x + icon_num * scr_num, y + n, 100, 100, 0);
                }
                icon_num++;
            }

            cnt++;
        }


        if ((app.btl_chr_flg[idx] & 0x2000000) != 0 || (app.btl_chr_flg3[idx] & 0x14) != 0)
        {
            if (cnt >= anime_num * disp_max && cnt < (anime_num + 1) * disp_max)
            {
                draw_ptn_sub(app, 113, x + icon_num * scr_num, y + n, 100, 100, 0);
                icon_num++;
            }

            cnt++;
        }

        if ((app.btl_chr_flg3[idx] & 0xC00) != 0)
        {
            if (cnt >= anime_num * disp_max && cnt < (anime_num + 1) * disp_max)
            {
                draw_ptn_sub(app, 376, x + icon_num * scr_num, y + n, 100, 100, 0);
                icon_num++;
            }

            cnt++;
        }

        if ((app.btl_chr_flg2[idx] & 0x2000) != 0)
        {
            if (cnt >= anime_num * disp_max && cnt < (anime_num + 1) * disp_max)
            {
                draw_ptn_sub(app, 374, x + icon_num * scr_num, y + n, 100, 100, 0);
                icon_num++;
            }

            cnt++;
        }

        if ((app.btl_chr_flg[idx] & 0x800000) != 0 || (app.btl_chr_flg3[idx] & 0x3800000) != 0)
        {
            if (cnt >= anime_num * disp_max && cnt < (anime_num + 1) * disp_max)
            {
                draw_ptn_sub(app, 373, x + icon_num * scr_num, y + n, 100, 100, 0);
                icon_num++;
            }

            cnt++;
        }

        if ((app.btl_chr_flg2[idx] & 0x20000000) != 0)
        {
            if (cnt >= anime_num * disp_max && cnt < (anime_num + 1) * disp_max)
            {
                draw_ptn_sub(app, 112, x + icon_num * scr_num, y + n, 100, 100, 0);
                icon_num++;
            }

            cnt++;
        }

        if ((app.btl_chr_flg3[idx] & 0x20000) != 0)
        {
            if (cnt >= anime_num * disp_max && cnt < (anime_num + 1) * disp_max)
            {
                draw_ptn_sub(app, 372, x + icon_num * scr_num, y + n, 100, 100, 0);
                icon_num++;
            }

            cnt++;
        }

        // The up/down row starts over at the unshifted x with its own counters, so it overlays the
        // start of the main row position.
        icon_num = 0;
        x = org_x;

        stat_num = 0;

        for (i = 0; i < 4; i++)
        {
            // A stat counts if either its up or its down bit is set in stat; a set down bit wins
            // when choosing the frame.
            if ((stat & (stat_up_flg_list[i] | stat_down_flg_list[i])) != 0)
            {
                anime_num = 0;

                // With num above 2, pages of two entries alternate on a 60-tick cycle: ticks 0 to
                // KEY_DIR_16 - 1 show the first page and the rest show the second.
                if (num > 2 && app.sysTim % 60 >= KEY_DIR_16)
                {
                    anime_num = 1;
                }

                if (icon_num >= anime_num * 2 && icon_num < (anime_num + 1) * 2)
                {
                    bdisp_num = 1;
                    // The raise frame cycles over 363 to 365 every KEY_DIR_16 ticks, and the lower
                    // frame over 366 to 368 every 5 ticks.
                    n = 363 + app.sysTim / KEY_DIR_16 % 3;

                    if ((stat & stat_down_flg_list[i]) != 0)
                    {
                        n = 366 + app.sysTim / 5 % 3;
                        bdisp_num = -1;
                    }

                    draw_ptn_sub(app, n, x + stat_num * KEY_DIR_16, y, 100, 100, 0);
                    draw_ptn_sub(app, stat_icon_list[i], x + stat_num * KEY_DIR_16, y, 100, 100, 0);
                    stat_num++;
                }

                // icon_num counts every active stat, including those off the current page, while
                // stat_num counts only drawn ones and so sets the position.
                icon_num++;
            }
        }
    }

    //3D版
    int zen_tag_chk(GameLib app, int idx)
    {
        // Returns 1 when idx passes every check for the current skill skillIdxSta or item. The
        // outer test accepts a living character that isn't the open kibako one when skill column 8
        // isn't KEY_DIR_8, a downed character when it is, any character when it is 92, or the item
        // command 3 for items with column 2 KEY_DIR_31 or 79.
        int rtn = 0;

        if ((app.btl_chr_hp[idx] > 0 && (app.kibako_open_flg == false || app.kibako_idx != idx) && skill_data_tbl[app.skillIdxSta][8] != KEY_DIR_8) ||
            (app.btl_chr_hp[idx] <= 0 && skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_8) || skill_data_tbl[app.skillIdxSta][8] == 92 || (app.btl_com_dat == 3 && (item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_31 || item_dat_tbl[app.have_item_list[app.itemIdx]][2] == 79)))
        {
            // Exclusions: the front of the action queue when column 11 is -106; characters with
            // bit 0x1000000; players with scr_hensu[269 + idx] zero when column 12 is -110;
            // characters with bit 0x80000 for the listed column 2 and 3 values. The last clause
            // bars the queue front for skills below 453 with the listed column 3 values unless
            // column 2 is 11.
            if ((skill_data_tbl[app.skillIdxSta][11] != -106 || idx != app.btl_act_que_tbl[0]) &&
                (app.btl_chr_flg[idx] & 0x1000000) == 0 &&
                (skill_data_tbl[app.skillIdxSta][12] != -110 || idx >= app.btl_ply_max || app.scr_hensu[269 + idx] != 0) &&
                ((app.btl_chr_flg[idx] & 0x80000) == 0 || (skill_data_tbl[app.skillIdxSta][2] != 11 && skill_data_tbl[app.skillIdxSta][2] != 10 && skill_data_tbl[app.skillIdxSta][3] != 14 && skill_data_tbl[app.skillIdxSta][3] != 15)) &&
                (app.skillIdxSta >= 453 ||
                 (skill_data_tbl[app.skillIdxSta][3] != 13 && skill_data_tbl[app.skillIdxSta][3] != 11 && skill_data_tbl[app.skillIdxSta][3] != 8 && skill_data_tbl[app.skillIdxSta][3] != 6 && !((skill_data_tbl[app.skillIdxSta][2] == 2 && skill_data_tbl[app.skillIdxSta][3] == 12) || (skill_data_tbl[app.skillIdxSta][2] == 1 && skill_data_tbl[app.skillIdxSta][3] == 12))) ||
                 skill_data_tbl[app.skillIdxSta][2] == 11 || idx != app.btl_act_que_tbl[0]))
            {
                rtn = 1;
            }
        }

        return rtn;
    }

    //3D版
    int stat_counter_reset(GameLib app, int idx, int cnt_flg, int stat_flg,int mode)
    {
        // Returns 1 when the status was cleared on this call, else 0; rate is the percent chance
        // that the status stays.
        int rate, rate_st;
        int rtn = 0;

        rate = -1;

        // A max count of 99 holds the counter still, so the chance never moves.
        if (app.btl_stat_chk_max_cnt[idx][cnt_flg] != 99)
        {
            app.btl_chr_stat_counter[idx][cnt_flg]++;
        }

        if (app.btl_chr_stat_counter[idx][cnt_flg] >= app.btl_stat_chk_start_cnt[idx][cnt_flg])
        {
            // The chance falls evenly from start to max. With start 2 and max 5, rate_st = 100 / 4
            // = 25, and counters 2, 3, 4, 5 give rate 75, 50, 25 and 0, the last clearing for sure
            // since the roll is 1 to 100.
            rate_st = 100 / (app.btl_stat_chk_max_cnt[idx][cnt_flg] - app.btl_stat_chk_start_cnt[idx][cnt_flg] + 1);
            rate = 100 - ((app.btl_chr_stat_counter[idx][cnt_flg] + 1 - app.btl_stat_chk_start_cnt[idx][cnt_flg]) * rate_st);

            // A rate of 95 or more becomes 100, which no roll of 1 to 100 can exceed, so that step
            // never clears.
            if (rate >= 95)
            {
                rate = 100;
            }
        }

        // Mode 0 clears through btl_statu_reset and modes 1 to 3 clear stat_flg from the matching
        // flag word; any other mode clears nothing but still zeroes the counter and returns 1.
        if (rate != -1 && srnd(app) % 100 + 1 > rate)
        {
            if (mode == 0)
            {
                btl_statu_reset(app, idx, stat_flg);
            }
            else if (mode == 1)
            {
                app.btl_chr_flg[idx] &= ~stat_flg;
            }
            else if (mode == 2)
            {
                app.btl_chr_flg2[idx] &= ~stat_flg;
            }
            else if (mode == 3)
            {
                app.btl_chr_flg3[idx] &= ~stat_flg;
            }

            stat_counter_set(app,idx, cnt_flg, 0, 0);
            rtn = 1;
        }

        return rtn;
    }

    //3D版
    int fusegu_chk(GameLib app, int idx)
    {
        // Returns 0 for every call.
        int rtn = 1;

        rtn = 0;

        return rtn;
    }

    //3D版
    int dam_draw_now_chk(GameLib app, int idx, int mode)
    {
        // Returns 1 when a living idx has an entry among the first dam_req_idx_max in req_dam_tbl
        // with column 3 not -1, column 4 zero and a negative req_dam_tbl_num; a character with hp
        // 0 or less returns 0 without scanning.
        int i;
        int rtn = 0;

        if (app.btl_chr_hp[idx] <= 0)
        {
            return 0;
        }

        for (i = 0; i < app.dam_req_idx_max; i++)
        {
            if (app.req_dam_tbl[i][0] == idx && app.req_dam_tbl[i][3] != -1 && app.req_dam_tbl[i][4] == 0 && app.req_dam_tbl_num[i] < 0)
            {
                rtn = 1;
                break;
            }
        }

        return rtn;
    }

    //3D版
    void stat_counter_set(GameLib app,int idx, int cnt_idx, int chk_start_time, int chk_end_time)
    {
        // Zeroes counter cnt_idx of idx and stores its start and max. For non-players, nonzero
        // times are replaced by fixed values, while zero stays zero and player values pass
        // through.
        if (idx >= app.btl_ply_max)
        {
            // The first matching condition wins here: 4 for the skill with column 8 of 101 and
            // column 12 of 200, 2 when btl_esc_flg is false, otherwise 3 with flg2 bit 0x400000.
            if (cnt_idx <= 6 || cnt_idx == KEY_DIR_ANA_ALL3)
            {
                if (skill_data_tbl[app.skillIdxSta][8] == 101 && skill_data_tbl[app.skillIdxSta][12] == 200)
                {
                    if (chk_start_time != 0)
                    {
                        chk_start_time = 4;
                    }

                    if (chk_end_time != 0)
                    {
                        chk_end_time = 4;
                    }
                }
                else if (app.btl_esc_flg == false)
                {
                    if (chk_start_time != 0)
                    {
                        chk_start_time = 2;
                    }

                    if (chk_end_time != 0)
                    {
                        chk_end_time = 2;
                    }
                }
                else if ((app.btl_chr_flg2[idx] & 0x400000) != 0)
                {
                    if (chk_start_time != 0)
                    {
                        chk_start_time = 3;
                    }

                    if (chk_end_time != 0)
                    {
                        chk_end_time = 3;
                    }
                }
            }

            // This runs after the block above and overrides it for counters 1, 2, 4 and
            // KEY_DIR_24. A size-2 enemy called for counter 1 with (5, 5) and btl_esc_flg false
            // gets 2, 2 above, then ends with start 2 and max 4.
            if (app.btl_chr_size[idx] == 2 || (app.btl_chr_flg2[idx] & 0x400000) != 0)
            {
                if (cnt_idx == 1)
                {
                    if (chk_start_time != 0)
                    {
                        chk_start_time = 2;
                    }

                    if (chk_end_time != 0)
                    {
                        chk_end_time = 4;
                    }
                }
                else if (cnt_idx == 2)
                {
                    if (chk_start_time != 0)
                    {
                        chk_start_time = 2;
                    }

                    if (chk_end_time != 0)
                    {
                        chk_end_time = 3;
                    }
                }
                else if (cnt_idx == 4)
                {
                    if (chk_start_time != 0)
                    {
                        chk_start_time = 2;
                    }

                    if (chk_end_time != 0)
                    {
                        chk_end_time = 3;
                    }
                }
                else if (cnt_idx == KEY_DIR_24)
                {
                    if (chk_start_time != 0)
                    {
                        chk_start_time = 2;
                    }

                    if (chk_end_time != 0)
                    {
                        chk_end_time = 2;
                    }
                }
            }
        }

        app.btl_chr_stat_counter[idx][cnt_idx] = 0;
        // The times are stored as sbyte, so values outside -128 to 127 wrap.
        app.btl_stat_chk_start_cnt[idx][cnt_idx] = (sbyte)chk_start_time;
        app.btl_stat_chk_max_cnt[idx][cnt_idx] = (sbyte)chk_end_time;
    }

    //3D版
    void para_chg_dat_set(GameLib app, int idx, int chg_num, int wait, int mode, int s_tim, int e_tim, int d_flg, int max, int miss_flg)
    {
        // Changes one battle stat bonus by chg_num: modes 0 to 3 raise and 4 to 7 lower agility,
        // strength, defence and mind. max is a ceiling for raises and a floor for lowers.
        // attack_hit_flg starts false and picks between the hit and miss displays at the end.
        int f = 1;

        int flg0 = chg_num;

        int mgc = 1;

        app.attack_hit_flg = false;

        if (app.scr_flg[140] == 2)
        {
            // When scr_flg[140] is 2, both the change and the limit double.
            mgc = 2;
        }

        chg_num *= mgc;
        max *= mgc;


        // f = 0 blocks the change: the KEY_DIR_ALL equipment check blocks all modes, the check for
        // 60 or either flag bit blocks only negative changes, and the 0x28000000 bits block
        // agility lowering.
        if (soubi_kouka_chk(app, idx, KEY_DIR_ALL) != 0)
        {
            f = 0;
        }
        else
        {
            if (soubi_kouka_chk(app, idx, 60) != 0 || (app.btl_chr_flg3[idx] & SYS_KEY_BUTTON_ON) != 0 || (app.btl_chr_flg[idx] & 1) != 0)
            {
                if (chg_num < 0)
                {
                    f = 0;
                }
            }
            if (mode == 4 && (app.btl_chr_flg[idx] & 0x28000000) != 0)
            {
                f = 0;
            }
        }

        // A character with btl_chr_def of -1 takes no change, as when blocked.
        if (app.btl_chr_def[idx] != -1 && f != 0)
        {
            switch (mode)
            {
                case 0:		//素早さアップ
                    // The change is cut so the total lands on max: bonus 30, change 20, max 40
                    // gives 20 - (50 - 40) = 10 and a bonus of 40. If the bonus already exceeds
                    // max the change turns negative and the else branch runs.
                    if (app.btl_chr_add_agl[idx] + chg_num > max)
                    {
                        chg_num -= (app.btl_chr_add_agl[idx] + chg_num) - max;
                    }

                    if (chg_num > 0)
                    {
                        app.btl_chr_add_agl[idx] += (short)chg_num;
                        app.attack_hit_flg = true;

                        // The sign of the resulting bonus picks the flag values: positive passes 0
                        // for the low bit and 1 for the high one, negative the reverse, zero 1 for
                        // both. The same pattern holds for every mode.
                        if (app.btl_chr_add_agl[idx] > 0)
                        {
                            btl_stat_flg_set(app, idx, 0x01, 0);
                            btl_stat_flg_set(app, idx, 0x10, 1);
                        }
                        else if (app.btl_chr_add_agl[idx] < 0)
                        {
                            btl_stat_flg_set(app, idx, 0x01, 1);
                            btl_stat_flg_set(app, idx, 0x10, 0);
                        }
                        else
                        {
                            btl_stat_flg_set(app, idx, 0x01, 1);
                            btl_stat_flg_set(app, idx, 0x10, 1);
                        }

                        stat_counter_set(app,idx, 10, s_tim, e_tim);
                    }
                    else
                    {
                        // Even with nothing added, the call counts as a hit and the counter is
                        // re-armed.
                        app.attack_hit_flg = true;
                        stat_counter_set(app,idx, 10, s_tim, e_tim);
                    }

                    break;
                case 1:		//筋力アップ
                    if (app.btl_chr_add_str[idx] + chg_num > max)
                    {
                        chg_num -= (app.btl_chr_add_str[idx] + chg_num) - max;
                    }

                    if (chg_num > 0)
                    {
                        app.btl_chr_add_str[idx] += (short)chg_num;
                        app.attack_hit_flg = true;

                        if (app.btl_chr_add_str[idx] > 0)
                        {
                            btl_stat_flg_set(app, idx, 0x02, 0);
                            btl_stat_flg_set(app, idx, 0x20, 1);
                        }
                        else if (app.btl_chr_add_str[idx] < 0)
                        {
                            btl_stat_flg_set(app, idx, 0x02, 1);
                            btl_stat_flg_set(app, idx, 0x20, 0);
                        }
                        else
                        {
                            btl_stat_flg_set(app, idx, 0x02, 1);
                            btl_stat_flg_set(app, idx, 0x20, 1);
                        }

                        stat_counter_set(app,idx, 8, s_tim, e_tim);
                    }
                    else
                    {
                        app.attack_hit_flg = true;
                        stat_counter_set(app,idx, 8, s_tim, e_tim);
                    }

                    break;
                case 2:		//守備力アップ
                    if (app.btl_chr_add_def[idx] + chg_num > max)
                    {
                        chg_num -= (app.btl_chr_add_def[idx] + chg_num) - max;
                    }

                    if (chg_num > 0)
                    {
                        app.btl_chr_add_def[idx] += (short)chg_num;
                        app.attack_hit_flg = true;

                        if (app.btl_chr_add_def[idx] > 0)
                        {
                            btl_stat_flg_set(app, idx, 0x04, 0);
                            btl_stat_flg_set(app, idx, USER_KEY_BUTTON_MAX, 1);
                        }
                        else if (app.btl_chr_add_def[idx] < 0)
                        {
                            btl_stat_flg_set(app, idx, 0x04, 1);
                            btl_stat_flg_set(app, idx, USER_KEY_BUTTON_MAX, 0);
                        }
                        else
                        {
                            btl_stat_flg_set(app, idx, 0x04, 1);
                            btl_stat_flg_set(app, idx, USER_KEY_BUTTON_MAX, 1);
                        }

                        stat_counter_set(app,idx, 9, s_tim, e_tim);
                    }
                    else
                    {
                        app.attack_hit_flg = true;
                        stat_counter_set(app,idx, 9, s_tim, e_tim);
                    }

                    break;
                case 3:		//魔力アップ
                    if (app.btl_chr_add_mnd[idx] + chg_num > max)
                    {
                        chg_num -= (app.btl_chr_add_mnd[idx] + chg_num) - max;
                    }

                    if (chg_num > 0)
                    {
                        app.btl_chr_add_mnd[idx] += (short)chg_num;
                        app.attack_hit_flg = true;

                        if (app.btl_chr_add_mnd[idx] > 0)
                        {
                            btl_stat_flg_set(app, idx, 0x08, 0);
                            btl_stat_flg_set(app, idx, 0x80, 1);
                        }
                        else if (app.btl_chr_add_mnd[idx] < 0)
                        {
                            btl_stat_flg_set(app, idx, 0x08, 1);
                            btl_stat_flg_set(app, idx, 0x80, 0);
                        }
                        else
                        {
                            btl_stat_flg_set(app, idx, 0x08, 1);
                            btl_stat_flg_set(app, idx, 0x80, 1);
                        }

                        stat_counter_set(app, idx, 11, s_tim, e_tim);
                    }
                    else
                    {
                        app.attack_hit_flg = true;
                        stat_counter_set(app, idx, 11, s_tim, e_tim);
                    }

                    // The mind bonus is copied to add_mdef after every mind change, including when
                    // nothing was added.
                    app.btl_chr_add_mdef[idx] = app.btl_chr_add_mnd[idx];
                    break;
                case 4:		//素早さダウン
                    // Mirror of the raise clamp: bonus -10, change -20, floor -20 gives -20 - (-30
                    // + 20) = -10, ending at -20.
                    if (app.btl_chr_add_agl[idx] + chg_num < max)
                    {
                        chg_num -= (app.btl_chr_add_agl[idx] + chg_num) - max;
                    }

                    if (chg_num < 0)
                    {
                        app.btl_chr_add_agl[idx] += (short)chg_num;
                        app.attack_hit_flg = true;

                        if (app.btl_chr_add_agl[idx] > 0)
                        {
                            btl_stat_flg_set(app, idx, 0x01, 0);
                            btl_stat_flg_set(app, idx, 0x10, 1);
                        }
                        else if (app.btl_chr_add_agl[idx] < 0)
                        {
                            btl_stat_flg_set(app, idx, 0x01, 1);
                            btl_stat_flg_set(app, idx, 0x10, 0);
                        }
                        else
                        {
                            btl_stat_flg_set(app, idx, 0x01, 1);
                            btl_stat_flg_set(app, idx, 0x10, 1);
                        }

                        stat_counter_set(app, idx, 10, s_tim, e_tim);

                        // Outside btl_esc_flg, lowering shortens the counter to a third plus one:
                        // start and max of 5 become 2, and the 2 that stat_counter_set gives
                        // enemies becomes 1.
                        if (app.btl_esc_flg == false)
                        {
                            app.btl_stat_chk_start_cnt[idx][10] = (sbyte)(app.btl_stat_chk_start_cnt[idx][10] / 3 + 1);
                            app.btl_stat_chk_max_cnt[idx][10] = (sbyte)(app.btl_stat_chk_max_cnt[idx][10] / 3 + 1);
                        }
                    }
                    else
                    {
                        app.attack_hit_flg = true;
                        stat_counter_set(app, idx, 10, s_tim, e_tim);

                        if (app.btl_esc_flg == false)
                        {
                            app.btl_stat_chk_start_cnt[idx][10] = (sbyte)(app.btl_stat_chk_start_cnt[idx][10] / 3 + 1);
                            app.btl_stat_chk_max_cnt[idx][10] = (sbyte)(app.btl_stat_chk_max_cnt[idx][10] / 3 + 1);
                        }
                    }

                    break;
                case 5:		//筋力ダウン
                    if (app.btl_chr_add_str[idx] + chg_num < max)
                    {
                        chg_num -= (app.btl_chr_add_str[idx] + chg_num) - max;
                    }

                    if (chg_num < 0)
                    {
                        app.btl_chr_add_str[idx] += (short)chg_num;
                        app.attack_hit_flg = true;

                        if (app.btl_chr_add_str[idx] > 0)
                        {
                            btl_stat_flg_set(app, idx, 0x02, 0);
                            btl_stat_flg_set(app, idx, 0x20, 1);
                        }
                        else if (app.btl_chr_add_str[idx] < 0)
                        {
                            btl_stat_flg_set(app, idx, 0x02, 1);
                            btl_stat_flg_set(app, idx, 0x20, 0);
                        }
                        else
                        {
                            btl_stat_flg_set(app, idx, 0x02, 1);
                            btl_stat_flg_set(app, idx, 0x20, 1);
                        }

                        stat_counter_set(app, idx, 8, s_tim, e_tim);

                        if (app.btl_esc_flg == false)
                        {
                            app.btl_stat_chk_start_cnt[idx][8] = (sbyte)(app.btl_stat_chk_start_cnt[idx][8] / 3 + 1);
                            app.btl_stat_chk_max_cnt[idx][8] = (sbyte)(app.btl_stat_chk_max_cnt[idx][8] / 3 + 1);
                        }
                    }
                    else
                    {
                        app.attack_hit_flg = true;
                        stat_counter_set(app, idx, 8, s_tim, e_tim);

                        if (app.btl_esc_flg == false)
                        {
                            app.btl_stat_chk_start_cnt[idx][8] = (sbyte)(app.btl_stat_chk_start_cnt[idx][8] / 3 + 1);
                            app.btl_stat_chk_max_cnt[idx][8] = (sbyte)(app.btl_stat_chk_max_cnt[idx][8] / 3 + 1);
                        }
                    }

                    break;
                case 6:		//守備力ダウン
                    if (app.btl_chr_add_def[idx] + chg_num < max)
                    {
                        chg_num -= (app.btl_chr_add_def[idx] + chg_num) - max;
                    }

                    if (chg_num < 0)
                    {
                        app.btl_chr_add_def[idx] += (short)chg_num;
                        app.attack_hit_flg = true;

                        if (app.btl_chr_add_def[idx] > 0)
                        {
                            btl_stat_flg_set(app, idx, 0x04, 0);
                            btl_stat_flg_set(app, idx, USER_KEY_BUTTON_MAX, 1);
                        }
                        else if (app.btl_chr_add_def[idx] < 0)
                        {
                            btl_stat_flg_set(app, idx, 0x04, 1);
                            btl_stat_flg_set(app, idx, USER_KEY_BUTTON_MAX, 0);
                        }
                        else
                        {
                            btl_stat_flg_set(app, idx, 0x04, 1);
                            btl_stat_flg_set(app, idx, USER_KEY_BUTTON_MAX, 1);
                        }

                        stat_counter_set(app, idx, 9, s_tim, e_tim);

                        if (app.btl_esc_flg == false)
                        {
                            app.btl_stat_chk_start_cnt[idx][9] = (sbyte)(app.btl_stat_chk_start_cnt[idx][9] / 3 + 1);
                            app.btl_stat_chk_max_cnt[idx][9] = (sbyte)(app.btl_stat_chk_max_cnt[idx][9] / 3 + 1);
                        }
                    }
                    else
                    {
                        app.attack_hit_flg = true;
                        stat_counter_set(app, idx, 9, s_tim, e_tim);

                        if (app.btl_esc_flg == false)
                        {
                            app.btl_stat_chk_start_cnt[idx][9] = (sbyte)(app.btl_stat_chk_start_cnt[idx][9] / 3 + 1);
                            app.btl_stat_chk_max_cnt[idx][9] = (sbyte)(app.btl_stat_chk_max_cnt[idx][9] / 3 + 1);
                        }
                    }

                    break;
                case 7:		//魔力ダウン
                    if (app.btl_chr_add_mnd[idx] + chg_num < max)
                    {
                        chg_num -= (app.btl_chr_add_mnd[idx] + chg_num) - max;
                    }

                    if (chg_num < 0)
                    {
                        app.btl_chr_add_mnd[idx] += (short)chg_num;
                        app.attack_hit_flg = true;

                        if (app.btl_chr_add_mnd[idx] > 0)
                        {
                            btl_stat_flg_set(app, idx, 0x08, 0);
                            btl_stat_flg_set(app, idx, 0x80, 1);
                        }
                        else if (app.btl_chr_add_mnd[idx] < 0)
                        {
                            btl_stat_flg_set(app, idx, 0x08, 1);
                            btl_stat_flg_set(app, idx, 0x80, 0);
                        }
                        else
                        {
                            btl_stat_flg_set(app, idx, 0x08, 1);
                            btl_stat_flg_set(app, idx, 0x80, 1);
                        }

                        stat_counter_set(app, idx, 11, s_tim, e_tim);

                        if (app.btl_esc_flg == false)
                        {
                            app.btl_stat_chk_start_cnt[idx][11] = (sbyte)(app.btl_stat_chk_start_cnt[idx][11] / 3 + 1);
                            app.btl_stat_chk_max_cnt[idx][11] = (sbyte)(app.btl_stat_chk_max_cnt[idx][11] / 3 + 1);
                        }
                    }
                    else
                    {
                        app.attack_hit_flg = true;
                        stat_counter_set(app, idx, 11, s_tim, e_tim);

                        if (app.btl_esc_flg == false)
                        {
                            app.btl_stat_chk_start_cnt[idx][11] = (sbyte)(app.btl_stat_chk_start_cnt[idx][11] / 3 + 1);
                            app.btl_stat_chk_max_cnt[idx][11] = (sbyte)(app.btl_stat_chk_max_cnt[idx][11] / 3 + 1);
                        }
                    }

                    app.btl_chr_add_mdef[idx] = app.btl_chr_add_mnd[idx];
                    break;
            }

            // Every case of the switch sets attack_hit_flg on both branches, so the hit path runs
            // for modes 0 to 7.
            if (app.attack_hit_flg == false)
            {
                if (miss_flg != 0 && mode >= 4)
                {
                    dam_draw_req(app, idx, 0, 0, 10, wait);
                }
            }
            else
            {
                dam_draw_req(app, idx, 0, d_flg, 10, wait);

                // Enemy indexes are shifted by btl_ply_max into stat_icon_draw_time, so the first
                // enemy uses slot 0.
                if (idx >= app.btl_ply_max)
                {
                    app.stat_icon_draw_time[idx - app.btl_ply_max] = KEY_DIR_ANA_ALL;
                }
            }
        }
        else
        {
            // When the change is refused, a lowering mode with miss_flg still requests a display,
            // with d_flg replaced by 0.
            if (miss_flg != 0 && mode >= 4)
            {
                dam_draw_req(app, idx, 0, 0, 10, wait);
            }
        }
    }

    //3D版
    int target_set_chk(GameLib app, int idx)
    {
        // Returns 1 if idx appears among the first tag_set_idx_max entries of btl_tag_set_tbl,
        // else 0.
        int i;
        int rtn = 0;

        for (i = 0; i < app.tag_set_idx_max; i++)
        {
            if (app.btl_tag_set_tbl[i] == idx)
            {
                rtn = 1;
                break;
            }
        }

        return rtn;
    }

    //3D版
    int pos_x_get(GameLib app, int idx, int x)
    {
        // Returns x unchanged.
        return x;
    }

    //3D版
    int pos_y_get(GameLib app, int idx, int y)
    {
        // Returns y unchanged.
        return y;
    }

    //3D版
    void btl_que_chr_sort(GameLib app, int idx)
    {
        // Reinserts idx into btl_act_que_tbl so that higher btl_act_que_time_cnt values stand
        // nearer the front; a character with hp below 0 is skipped, while hp 0 is still sorted.
        int now_pos, i;

        if (app.btl_chr_hp[idx] < 0)
        {
            return;
        }

        // The old slot is read before btl_que_chr_del is called, because the loop needs it
        // afterwards.
        now_pos = que_tbl_pos_get(app, idx);
        btl_que_chr_del(app, idx);

        // The scan runs from the last live slot toward the front, moving entries one slot back
        // while idx has a strictly higher time count. Reaching now_pos stops it, so idx ends at
        // its old slot or later, and ties place it behind equal counts.
        for (i = app.btl_chr_max - app.btl_chr_death - 1; i >= 0; i--)
        {
            if (i > 0 && app.btl_act_que_time_cnt[idx] > app.btl_act_que_time_cnt[app.btl_act_que_tbl[i - 1]] && i != now_pos)
            {
                app.btl_act_que_tbl[i] = app.btl_act_que_tbl[i - 1];
            }
            else
            {
                app.btl_act_que_tbl[i] = (short)idx;
                break;
            }
        }
    }

    //3D版
    void rand_ijyou_set(GameLib app, int idx, int mode, int wait)
    {
        // Applies one or two distinct random ailments to idx. Mode 1 draws from choices 0 to 2,
        // mode 2 from 0 to 3, mode 3 takes two from 0 to 4, and any other mode takes one from 0 to
        // 5, where choice 5 applies nothing.
        int i, j, num, ij_num, ij_num_max;
        bool[] ij_flg = new bool[6];

        for (i = 0; i < ij_flg.Length; i++)
        {
            ij_flg[i] = false;
        }

        ij_num_max = 6;
        ij_num = 1;

        if (mode == 1)
        {
            ij_num_max = 3;
        }
        else if (mode == 2)
        {
            ij_num_max = 4;
        }
        else if (mode == 3)
        {
            ij_num_max = 5;
            ij_num = 2;
        }

        num = 0;
        j = idx;

        // Fills app.efe_pos for idx, which every effect_request2 call below uses.
        efe_pos_set(app, idx, 0);

        for (i = 0; i < ij_num; i++)
        {
            // Redraws until an unused choice comes up; this ends because at most two picks come
            // from at least three choices.
            do
            {
                num = srnd(app) % ij_num_max;
            } while (ij_flg[num]);

            // Cleared before each pick so the check after btl_status_set reflects that call alone.
            app.attack_hit_flg = false;

            if (num == 0)
            {
                btl_status_set(app, j, 10, 100);

                if (app.attack_hit_flg)
                {
                    // On a hit, the ailment's counter is armed with start and max of 5, which
                    // stat_counter_set can shorten for non-players.
                    stat_counter_set(app, j, 2, 5, 5);
                    effect_request2(70, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], j + 1, wait, btl_efe_size_get(app, j), new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0f));
                }
            }
            else if (num == 1)
            {
                btl_status_set(app, j, 11, 100);

                if (app.attack_hit_flg)
                {
                    stat_counter_set(app, j, 4, 5, 5);
                    // This choice alone also sets bit 0x40000 on the character.
                    app.btl_chr_flg[j] |= 0x40000;
                    effect_request2(71, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], j + 1, wait, btl_efe_size_get(app, j), new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0f));
                }
            }
            else if (num == 2)
            {
                btl_status_set(app, j, 9, 100);

                if (app.attack_hit_flg)
                {
                    stat_counter_set(app, j, 1, 5, 5);
                    effect_request2(69, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], j + 1, wait, btl_efe_size_get(app, j), new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0f));
                }
            }
            else if (num == 3)
            {
                btl_status_set(app, j, 15, 100);

                if (app.attack_hit_flg)
                {
                    stat_counter_set(app, j, 38, 5, 5);
                    effect_request2(155, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], j + 1, wait, btl_efe_size_get(app, j), new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0f));
                }
            }
            else if (num == 4)
            {
                btl_status_set(app, j, 12, 100);

                if (app.attack_hit_flg)
                {
                    stat_counter_set(app, j, 52, 5, 5);
                    effect_request2(82, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], j + 1, wait, btl_efe_size_get(app, j), new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0f));
                }
            }

            // The choice is marked used even when btl_status_set did not hit, so it is never
            // retried.
            ij_flg[num] = true;
        }
    }

    //3D版
    void btl_msg_log_set(GameLib app, string msg, string msg2, int time)
    {
        // Replaces the main log with msg followed by msg2.
        app.btl_msg_log_tbl = string.Format("{0}{1}", msg, msg2);
        app.btl_msg_log_time = (short)time;

        // A positive time gets 5 extra ticks: 60 gives a 65-tick countdown. A time of 0 stores 0,
        // which btl_msg_log_ctrl never counts down, so that text stays until replaced.
        if (time > 0)
        {
            app.btl_msg_log_time += 5;
        }

        app.btl_skl_msg_flg = false;

        app.moji_time = time + 5;
    }

    //3D版
    void btl_msg_log_set2(GameLib app, string msg, int time)
    {
        // In auto battle the message goes to the main log instead, after btl_msg_log_clear, and
        // the second slot is left as it was.
        if (app.btl_auto_flg)
        {
            btl_msg_log_clear(app);
            btl_msg_log_set(app,msg, string.Empty, time);
            return;
        }

        app.btl_msg_log_tbl2 = msg;
        app.btl_msg_log_time2 = (short)time;

        if (time > 0)
        {
            app.btl_msg_log_time2 += 5;
        }

        // moji_time gets time + 5 whatever the sign of time.
        app.moji_time = time = time + 5;
    }

    //3D版
    void btl_msg_log_ctrl(GameLib app)
    {
        // Called once per tick; each log empties on the tick its timer reaches 0, and emptying the
        // main log also clears btl_skl_msg_flg.
        if (app.btl_msg_log_time > 0)
        {
            app.btl_msg_log_time--;

            if (app.btl_msg_log_time == 0)
            {
                app.btl_msg_log_tbl = string.Empty;
                app.btl_skl_msg_flg = false;
            }
        }

        if (app.btl_msg_log_time2 > 0)
        {
            app.btl_msg_log_time2--;

            if (app.btl_msg_log_time2 == 0)
            {
                app.btl_msg_log_tbl2 = string.Empty;
            }
        }
    }
}
