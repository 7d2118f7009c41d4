public partial class gameSystem
{
    // weapon types each job can use, three columns (jobs 0 and 1: type 0)
    private sbyte[][] chr_soubi_wep_tbl = {
        new sbyte[] { 0, -1, -1 },
        new sbyte[] { 0, -1, -1 }
    };
    /// <summary>
    /// Works out the cost of skill skl_idx for battler idx. It starts from sp, or from a looked-up
    /// base value when sp is -1, and applies the soubi_kouka_chk percentage effects in a fixed
    /// order. In battle it also applies one of two job passives, rounded up, and it ends with a
    /// bskill_pw_get adjustment. Each percentage step works on the value the previous step
    /// produced, so reordering the steps changes the result.
    /// </summary>
    private int ace_shouhi_sp_get(GameLib app, int idx, int sp, int skl_idx)
    {
        // A value of -1 asks for the stored base value instead of a cost supplied by the caller.
        if (sp == -1)
        {
            if (app.battle_flg)
            {
                sp = get_btl_chr_sp_write(app, idx);
            }
            else
            {
                // scr_hensu[269 + idx] gives the character id in party slot idx, and 410 + that id
                // holds its stored value. For example, slot 0 holding character 2 reads
                // scr_hensu[412]; chr_para_get mode 7 reads the same entry.
                sp = app.scr_hensu[410 + app.scr_hensu[269 + idx]];
            }
        }
        // No index can be both at least 500 and below 500, so these two effects are applied only
        // when skl_idx is below 60.
        if (skl_idx < 60 || (skl_idx >= 500 && skl_idx < 500))
        {
            // Integer division truncates. With sp 50, effect 99 at 10 adds 5 to give 55, then
            // effect 135 at 20 removes 55*20/100 = 11 to give 44.
            sp += sp * soubi_kouka_chk(app, idx, 99) / 100;
            sp -= sp * soubi_kouka_chk(app, idx, 135) / 100;
        }
        sp -= sp * soubi_kouka_chk(app, idx, 63) / 100;
        // Several percentage reductions can add up to more than 100, so the cost is clamped at
        // zero before the battle-only steps.
        if (sp < 0)
        {
            sp = 0;
        }
        if (app.battle_flg)
        {
            // Effect 1 reduces only skills numbered 60 to 452, and only during battle.
            if (skl_idx >= 60 && skl_idx < 453)
            {
                sp -= sp * soubi_kouka_chk(app, idx, 1) / 100;
                if (sp < 0)
                {
                    sp = 0;
                }
            }
            int add_sp;
            // Passive 10 covers command type 2, plus those type-9 skills whose table column 2 is
            // 0, column 9 is 118 or column 12 is -109.
            if (btl_com_dat_get(app, skl_idx) == 2 || (btl_com_dat_get(app, skl_idx) == 9 && (skill_data_tbl[skl_idx][2] == 0 || skill_data_tbl[skl_idx][9] == 118 || skill_data_tbl[skl_idx][12] == -109)))
            {
                if (job_passive_chk(app, idx, 10) != 0)
                {
                    // The reduction is rounded up whenever the product leaves a remainder. With sp
                    // 25 and passive 10 at 10, 250/100 is 2 with remainder 50, so add_sp becomes 3
                    // and sp becomes 22.
                    add_sp = sp * job_passive_num(app, idx, 10) / 100;
                    if ((sp * job_passive_num(app, idx, 10) % 100) != 0)
                    {
                        add_sp++;
                    }
                    sp -= add_sp;
                }
            }
            // This condition is the exact complement, within type 9, of the type-9 clause above,
            // and type 2 can never match it, so a skill gets passive 10 or passive 22 but never
            // both. The rounding is the same as for passive 10.
            if (btl_com_dat_get(app, skl_idx) == 9 && skill_data_tbl[skl_idx][2] != 0 && skill_data_tbl[skl_idx][9] != 118 && skill_data_tbl[skl_idx][12] != -109 && job_passive_chk(app, idx, 22) != 0)
            {
                add_sp = sp * job_passive_num(app, idx, 22) / 100;
                if ((sp * job_passive_num(app, idx, 22) % 100) != 0)
                {
                    add_sp++;
                }
                sp -= add_sp;
            }
        }
        // Outside battle every idx gets the final bskill_pw_get pass; in battle only indices below
        // btl_ply_max get it, so other battlers keep the cost reached above.
        if (!app.battle_flg || idx < app.btl_ply_max)
        {
            sp = bskill_pw_get(app, app.scr_hensu[269 + idx], skl_idx, sp, 3);
        }
        return sp;
    }
    /// <summary>
    /// Maps the character to its job through scr_hensu[3394 + chr] and returns the first weapon
    /// type in that job's row of chr_soubi_wep_tbl.
    /// </summary>
    private int get_wep_type(GameLib app, int chr, int mode)
    {
        chr = app.scr_hensu[3394 + chr];
        return chr_soubi_wep_tbl[chr][0];
    }
    /// <summary>
    /// Returns the column where type appears in the character's job row of chr_soubi_wep_tbl, or 0
    /// if it is absent. For job 0 (row 0, -1, -1), type 0 gives column 0, while type 5 runs the
    /// loop to 3 and falls back to 0.
    /// </summary>
    private int get_wep_type_tbl_idx(GameLib app, int chr, int type)
    {
        int idx = -1;
        // A -1 type is replaced by the job's first weapon type before the search, so -1 never
        // matches the -1 padding columns.
        if (type == -1)
        {
            type = get_wep_type(app, chr, 0);
        }
        for (idx = 0; idx < 3; idx++)
        {
            if (chr_soubi_wep_tbl[app.scr_hensu[3394 + chr]][idx] == type)
            {
                break;
            }
        }
        if (idx == 3)
        {
            idx = 0;
        }
        return idx;
    }
    /// <summary>
    /// Draws hours, minutes and seconds right-aligned so the seconds end at x, with pattern 351
    /// between the fields. When hour is -1, every digit position is filled with pattern 395
    /// instead, and minute and second are ignored as well: three positions for hours, then two each
    /// for minutes and seconds.
    /// </summary>
    private void time_draw(GameLib app, int x, int y, int mode, int hour, int minute, int second)
    {
        __setColor(app, 0xffffff);
        int i;
        if (hour == -1)
        {
            for (i = 0; i < 3; i++)
            {
                draw_ptn(app, 395, x - 72 - i * KEY_DIR_SC_UP, y);
            }
        }
        else
        {
            // Hours are passed 1 where minutes and seconds are passed 2, using the same
            // KEY_DIR_SC_UP digit spacing.
            draw_kazu_ptn(app, hour, 1, x - 72 - 4, y, 0, KEY_DIR_SC_UP, 0, 0xffffff);
        }
        draw_ptn(app, 351, x - 60 - 4, y);
        if (hour == -1)
        {
            for (i = 0; i < 2; i++)
            {
                draw_ptn(app, 395, x - KEY_DIR_22 - i * KEY_DIR_SC_UP, y);
            }
        }
        else
        {
            draw_kazu_ptn(app, minute, 2, x - KEY_DIR_22 - 2, y, 0, KEY_DIR_SC_UP, 0, 0xffffff);
        }
        draw_ptn(app, 351, x - KEY_DIR_10 - 2, y);
        if (hour == -1)
        {
            for (i = 0; i < 2; i++)
            {
                draw_ptn(app, 395, x - i * KEY_DIR_SC_UP, y);
            }
        }
        else
        {
            draw_kazu_ptn(app, second, 2, x, y, 0, KEY_DIR_SC_UP, 0, 0xffffff);
        }
    }
    /// <summary>
    /// Draws three adjacent windows in one row, 220, 200 and 220 wide: the money held (scr_hensu
    /// 308), the value stored in kakin_hensu[0] and the elapsed game time. The font is switched to
    /// size 12 for the first window and to size 10 for the rest.
    /// </summary>
    private void time_gold_draw(GameLib app, int x, int y)
    {
        int hour;
        int min;
        window_draw(app, x, y, 220, KEY_DIR_MENU, 8, 0, 100);
        setFont(0, KEY_DIR_12);
        __setColor(app, 0xffffff);
        setShadowColor(app, 0);
        if (japan)
        {
            drawString_sub(app, "所持金", x + 8, y + 10, 8);
        }
        else
        {
            drawString_sub(app, "Gold: ", x + 8, y + 10, 8);
        }
        draw_kazu_ptn(app, sint_get(app, app.scr_hensu, 308), 1, x + 180 - 8, y + 14 + 1, 0, 0, 0, 0xffffff);
        draw_ptn(app, 348, x + 198 - 11, y + 14 + 1);
        setFont(0, KEY_DIR_10);
        window_draw(app, x + 220, y, 200, KEY_DIR_MENU, 8, 0, 100);
        if (!app.battle_flg)
        {
            draw_kazu_ptn(app, sint_get(app, app.kakin_hensu, 0), 1, x + 220 + 132, y + 14, 0, 0, 0, 0xffffff);
        }
        else
        {
            // During battle the shown figure adds btl_shouhi_agp_num to the stored value instead
            // of showing the stored value alone.
            draw_kazu_ptn(app, sint_get(app, app.kakin_hensu, 0) + app.btl_shouhi_agp_num, 1, x + 220 + 132, y + 14, 0, 0, 0, 0xffffff);
        }
        draw_ptn(app, 349, x + 220 + 148, y + 14);
        window_draw(app, x + 420, y, 220, KEY_DIR_MENU, 8, 0, 100);
        long tt = now_get_game_time(app);
        // The time is divided by 1000 and then split as seconds. For example, 3,725,000 becomes
        // 3725, giving hour 1; the remainder 125 gives min 2, and 125 % 60 leaves 5 seconds. Hours
        // have no upper cap.
        tt /= 1000;
        hour = (int)(tt / 3600);
        tt %= 3600;
        min = (int)(tt / 60);
        tt %= 60;
        draw_ptn(app, 350, x + 420 + KEY_DIR_SC_UP, y + 14);
        time_draw(app, x + 420 + 194, y + 14, 0, hour, min, (int)tt);
    }
    /// <summary>
    /// Repairs equipment entries for six slots across eight groups. Any non-negative entry outside
    /// its group's range (100 to 199 at 514, 200 to 299 at 522, 300 to 399 for the six other
    /// groups) is restored from the matching keep table. If the kept value is out of range too, the
    /// entry is cleared to -1. Negative entries are never touched, so chr_soubi_keep must have
    /// stored a snapshot beforehand for a restore to be possible.
    /// </summary>
    private void ijyou_soubi_chk(GameLib app)
    {
        for (int i = 0; i < 6; i++)
        {
            if (app.scr_hensu[514 + i] >= 0)
            {
                if (app.scr_hensu[514 + i] < 100 || app.scr_hensu[514 + i] >= 200)
                {
                    if (app.keep_wep_tbl[i] < 100 || app.keep_wep_tbl[i] >= 200)
                    {
                        app.scr_hensu[514 + i] = -1;
                    }
                    else
                    {
                        app.scr_hensu[514 + i] = app.keep_wep_tbl[i];
                    }
                }
            }
            if (app.scr_hensu[522 + i] >= 0)
            {
                if (app.scr_hensu[522 + i] < 200 || app.scr_hensu[522 + i] >= 300)
                {
                    if (app.keep_amr_tbl[i] < 200 || app.keep_amr_tbl[i] >= 300)
                    {
                        app.scr_hensu[522 + i] = -1;
                    }
                    else
                    {
                        app.scr_hensu[522 + i] = app.keep_amr_tbl[i];
                    }
                }
            }
            if (app.scr_hensu[530 + i] >= 0)
            {
                if (app.scr_hensu[530 + i] < 300 || app.scr_hensu[530 + i] >= 400)
                {
                    if (app.keep_ace_tbl[i] < 300 || app.keep_ace_tbl[i] >= 400)
                    {
                        app.scr_hensu[530 + i] = -1;
                    }
                    else
                    {
                        app.scr_hensu[530 + i] = app.keep_ace_tbl[i];
                    }
                }
            }
            if (app.scr_hensu[466 + i] >= 0)
            {
                if (app.scr_hensu[466 + i] < 300 || app.scr_hensu[466 + i] >= 400)
                {
                    if (app.keep_ace2_tbl[i] < 300 || app.keep_ace2_tbl[i] >= 400)
                    {
                        app.scr_hensu[466 + i] = -1;
                    }
                    else
                    {
                        app.scr_hensu[466 + i] = app.keep_ace2_tbl[i];
                    }
                }
            }
            if (app.scr_hensu[594 + i] >= 0)
            {
                if (app.scr_hensu[594 + i] < 300 || app.scr_hensu[594 + i] >= 400)
                {
                    if (app.keep_ace3_tbl[i] < 300 || app.keep_ace3_tbl[i] >= 400)
                    {
                        app.scr_hensu[594 + i] = -1;
                    }
                    else
                    {
                        app.scr_hensu[594 + i] = app.keep_ace3_tbl[i];
                    }
                }
            }
            if (app.scr_hensu[1219 + i] >= 0)
            {
                if (app.scr_hensu[1219 + i] < 300 || app.scr_hensu[1219 + i] >= 400)
                {
                    if (app.keep_ace4_tbl[i] < 300 || app.keep_ace4_tbl[i] >= 400)
                    {
                        app.scr_hensu[1219 + i] = -1;
                    }
                    else
                    {
                        app.scr_hensu[1219 + i] = app.keep_ace4_tbl[i];
                    }
                }
            }
            if (app.scr_hensu[1227 + i] >= 0)
            {
                if (app.scr_hensu[1227 + i] < 300 || app.scr_hensu[1227 + i] >= 400)
                {
                    if (app.keep_ace5_tbl[i] < 300 || app.keep_ace5_tbl[i] >= 400)
                    {
                        app.scr_hensu[1227 + i] = -1;
                    }
                    else
                    {
                        app.scr_hensu[1227 + i] = app.keep_ace5_tbl[i];
                    }
                }
            }
            if (app.scr_hensu[1235 + i] >= 0)
            {
                if (app.scr_hensu[1235 + i] < 300 || app.scr_hensu[1235 + i] >= 400)
                {
                    if (app.keep_ace6_tbl[i] < 300 || app.keep_ace6_tbl[i] >= 400)
                    {
                        app.scr_hensu[1235 + i] = -1;
                    }
                    else
                    {
                        app.scr_hensu[1235 + i] = app.keep_ace6_tbl[i];
                    }
                }
            }
        }
    }
    /// <summary>
    /// Copies all eight equipment groups for the six slots into the keep tables that
    /// ijyou_soubi_chk restores from.
    /// </summary>
    private void chr_soubi_keep(GameLib app)
    {
        for (int i = 0; i < 6; i++)
        {
            app.keep_wep_tbl[i] = app.scr_hensu[514 + i];
            app.keep_amr_tbl[i] = app.scr_hensu[522 + i];
            app.keep_ace_tbl[i] = app.scr_hensu[530 + i];
            app.keep_ace2_tbl[i] = app.scr_hensu[466 + i];
            app.keep_ace3_tbl[i] = app.scr_hensu[594 + i];
            app.keep_ace4_tbl[i] = app.scr_hensu[1219 + i];
            app.keep_ace5_tbl[i] = app.scr_hensu[1227 + i];
            app.keep_ace6_tbl[i] = app.scr_hensu[1235 + i];
        }
    }
    /// <summary>
    /// Returns stat mode for character chr, mostly as the sum of three stored components. Modes 6
    /// and 8 combine pairs of entries through sint_get2 and cap at 99999; modes 0 to 5, 7, 9 and
    /// any unknown mode cap at 9999. An unknown mode sums nothing and returns 0.
    /// </summary>
    private int chr_para_get(GameLib app, int chr, int mode)
    {
        int para = 0;
        if (mode == 6)
        {
            para = sint_get2(app, app.scr_hensu, 394 + chr, 1115 + chr);
        }
        else if (mode == 8)
        {
            para = sint_get2(app, app.scr_hensu, 402 + chr, 1123 + chr) + sint_get2(app, app.scr_hensu, 546 + chr, 1131 + chr) + sint_get2(app, app.scr_hensu, 722 + chr, 1139 + chr);
        }
        else if (mode == 7)
        {
            para = app.scr_hensu[410 + chr];
        }
        else if (mode == 9)
        {
            para = app.scr_hensu[418 + chr] + app.scr_hensu[554 + chr] + app.scr_hensu[730 + chr];
        }
        else if (mode == 0 || mode == 2)
        {
            para = app.scr_hensu[474 + chr] + app.scr_hensu[562 + chr] + app.scr_hensu[936 + chr];
            // Modes 0 and 2 share the same sum, but only mode 0 adds the equipped weapon. A weapon
            // id of 105, for example, adds wep_str_tbl[5].
            if (mode == 0)
            {
                if (app.scr_hensu[514 + chr] >= 100)
                {
                    para += wep_str_tbl[app.scr_hensu[514 + chr] - 100];
                }
            }
        }
        else if (mode == 1 || mode == 3)
        {
            para = app.scr_hensu[490 + chr] + app.scr_hensu[570 + chr] + app.scr_hensu[944 + chr];
            if (mode == 1)
            {
                // The entry at 3192 counts only from id 280 up, while the armor slot at 522 counts
                // from 200. Both index amr_def_tbl by id minus 200.
                if (app.scr_hensu[3192 + chr] >= 280)
                {
                    para += amr_def_tbl[app.scr_hensu[3192 + chr] - 200];
                }
                if (app.scr_hensu[522 + chr] >= 200)
                {
                    para += amr_def_tbl[app.scr_hensu[522 + chr] - 200];
                }
            }
        }
        else if (mode == 4)
        {
            para = app.scr_hensu[498 + chr] + app.scr_hensu[586 + chr] + app.scr_hensu[960 + chr];
        }
        else if (mode == 5)
        {
            para = app.scr_hensu[506 + chr] + app.scr_hensu[578 + chr] + app.scr_hensu[952 + chr];
        }
        if (mode == 2 || mode == 3 || mode == 4 || mode == 5)
        {
            if (para > 9999)
            {
                para = 9999;
            }
        }
        else if (mode == 6 || mode == 8)
        {
            if (para > 99999)
            {
                para = 99999;
            }
        }
        else
        {
            if (para > 9999)
            {
                para = 9999;
            }
        }
        return para;
    }
    /// <summary>
    /// Forwards to sys_stat_ico_draw_sub with the fixed extra arguments 0 and 100.
    /// </summary>
    private int sys_stat_ico_draw(GameLib app, int x, int y, int stat)
    {
        return sys_stat_ico_draw_sub(app, x, y, stat, 0, 100);
    }
    private void map_item_max_add(GameLib app, int tbox_pla_no, int tbox_idx)
    {
    }
    /// <summary>
    /// Scans the four rows of map_item_max_keep_tbl for sav_pla_no and returns the second column of
    /// the first match, or 0 when no row matches.
    /// </summary>
    private int map_item_max_get(GameLib app, int sav_pla_no)
    {
        int i;
        int ret = 0;
        for (i = 0; i < 4; i++)
        {
            if (app.map_item_max_keep_tbl[i][0] == sav_pla_no)
            {
                ret = app.map_item_max_keep_tbl[i][1];
                break;
            }
        }
        return ret;
    }
    /// <summary>
    /// Adds gold to the money at scr_hensu 308 and clamps the result to 0 through 99,999,999.
    /// Spending is added to the total at 1005 and earning to the total at 3188, each capped at
    /// 99,999,999. A gold of 0 leaves all three unchanged.
    /// </summary>
    private void hen_gold_add(GameLib app, int gold)
    {
        int tmp = sint_get(app, app.scr_hensu, 308);
        tmp += gold;
        if (tmp >= 99999999)
        {
            tmp = 99999999;
        }
        if (gold < 0)
        {
            // Only money actually held is counted as spent. With 100 held and gold -150, tmp -50
            // becomes 0, gold becomes -100, and 1005 grows by 100.
            if (tmp <= 0)
            {
                tmp = 0;
                gold = sint_get(app, app.scr_hensu, 308) * -1;
            }
            sint_add(app, app.scr_hensu, 1005, gold * -1);
            if (sint_get(app, app.scr_hensu, 1005) > 99999999)
            {
                sint_set(app, app.scr_hensu, 1005, 99999999);
            }
            // trophy_data_chk runs only after spending, against the 1005 total.
            trophy_data_chk(app, 1005);
        }
        else if (gold > 0)
        {
            if (tmp >= 99999999)
            {
                // Only the gain that fits under the cap is counted. With 99,999,990 held and gold
                // 20, tmp is capped and 3188 grows by 9.
                gold = 99999999 - sint_get(app, app.scr_hensu, 308);
            }
            sint_add(app, app.scr_hensu, 3188, gold);
            if (sint_get(app, app.scr_hensu, 3188) > 99999999)
            {
                sint_set(app, app.scr_hensu, 3188, 99999999);
            }
        }
        sint_set(app, app.scr_hensu, 308, tmp);
    }
    private void mon_zukan_set(GameLib app, int mon_num, int flg)
    {
        // Sets bit position mon_num * 2 within the scr_flg region handed to byte_bit_set, starting
        // at 1601 with the 100 argument.
        byte_bit_set(app, app.scr_flg, 1601, 100, mon_num * 2, 1);
    }
    /// <summary>
    /// Copies the first 7000 flags and 16500 variables into the quick-save buffers. It then
    /// overwrites three entries of the copy only with the given x, y and facing, truncated to
    /// short, so the live scr_hensu keeps its values.
    /// </summary>
    private void q_save(GameLib app, int x, int y, int muki)
    {
        int a = 0;
        for (a = 0; a < 7000; a++)
        {
            app.mem_flg_q[a] = app.scr_flg[a];
        }
        for (a = 0; a < 16500; a++)
        {
            app.mem_hensu_q[a] = app.scr_hensu[a];
        }
        app.mem_hensu_q[294] = (short)x;
        app.mem_hensu_q[295] = (short)y;
        app.mem_hensu_q[1110] = (short)muki;
    }
    private void fairy_ctrl(GameLib app)
    {
        int chk_flg, i, sub;
        // Runs per frame only while scr_flg[74] is set; fairy_move_chk and fairy_draw test the
        // same flag.
        if (app.scr_flg[74] != 0)
        {
            // When the end flag is 1 or 2 and all three followers sit on their targets, the
            // direction history shifts one place older with -1 at the front. fairy_move_chk, which
            // skips recording while the end flag is set, then retargets each follower from the
            // next older entry, moving the chain along one step.
            if (app.fairy_end_flg != 0 && app.fairy_end_flg != 3)
            {
                chk_flg = 0;
                for (i = 0; i < 3; i++)
                {
                    if (app.fairy_x[i] == app.fairy_obj_x[i] && app.fairy_y[i] == app.fairy_obj_y[i])
                    {
                        chk_flg++;
                    }
                }
                if (chk_flg >= 3)
                {
                    for (i = 2; i >= 0; i--)
                    {
                        app.fairy_vec_log[i + 1] = app.fairy_vec_log[i];
                    }
                    app.fairy_vec_log[0] = -1;
                    fairy_move_chk(app, app.gchr_spd[app.plyIdx], ply_move_size);
                    // With end flag 2, the flag clears once retargeting leaves all three still on
                    // their targets, meaning no movement is left in the history.
                    if (app.fairy_end_flg == 2)
                    {
                        chk_flg = 0;
                        for (i = 0; i < 3; i++)
                        {
                            if (app.fairy_x[i] == app.fairy_obj_x[i] && app.fairy_y[i] == app.fairy_obj_y[i])
                            {
                                chk_flg++;
                            }
                        }
                        if (chk_flg >= 3)
                        {
                            app.fairy_end_flg = 0;
                        }
                    }
                }
            }
            for (i = 0; i < 3; i++)
            {
                // Followers move only in state 4, which fairy_init sets.
                switch (app.fairy_stat)
                {
                    case 4:
                        fairy_move(app, i);
                        if ((app.gchr_flg[app.plyIdx] & SYS_KEY_BUTTON_MOVE_END) != 0 || app.fairy_end_flg == 2)
                        {
                            sub = 1;
                            // The facing turns once every third qualifying frame. For example, the
                            // count runs 0, 1, 2; on the next frame facing 3 becomes (3+1)&3 = 0
                            // and the count resets.
                            if (app.fairy_rot_cnt[i] >= 2)
                            {
                                app.fairy_disp_muki[i] = (sbyte)(app.fairy_disp_muki[i] + sub);
                                app.fairy_disp_muki[i] &= 3;
                                app.fairy_rot_cnt[i] = 0;
                            }
                            else
                            {
                                app.fairy_rot_cnt[i]++;
                            }
                        }
                        break;
                }
            }
            // Frame counters 0 to KEY_DIR_10-1 map to pattern columns by /2/3; count 7 gives 7/2 =
            // 3, then 3/3 = 1. The counter restarts at 0 when the column picked for follower 0's
            // facing holds -1.
            app.fairy_cnt = (sbyte)((app.fairy_cnt + 1) % KEY_DIR_10);
            if (chr_ptn_tbl[app.image_ptn[KEY_DIR_11]][app.fairy_muki[0] * 4 + app.fairy_cnt / 2 / 3] == -1)
            {
                app.fairy_cnt = 0;
            }
        }
    }
    /// <summary>
    /// Steps follower num toward its target by at most fairy_move_spd on each axis separately, so
    /// movement can be diagonal and stops exactly on the target. For example, a gap of -10 with
    /// speed 4 takes magnitude 10, caps it at 4 and restores the sign to give -4.
    /// </summary>
    private void fairy_move(GameLib app, int num)
    {
        if (app.fairy_obj_x[num] != app.fairy_x[num] || app.fairy_obj_y[num] != app.fairy_y[num])
        {
            short x_wk = (short)(app.fairy_obj_x[num] - app.fairy_x[num]);
            int mx = x_wk;
            short y_wk = (short)(app.fairy_obj_y[num] - app.fairy_y[num]);
            int my = y_wk;
            if (mx < 0)
            {
                mx *= -1;
            }
            if (my < 0)
            {
                my *= -1;
            }
            if (mx > app.fairy_move_spd)
            {
                mx = app.fairy_move_spd;
            }
            if (my > app.fairy_move_spd)
            {
                my = app.fairy_move_spd;
            }
            if (x_wk < 0)
            {
                mx *= -1;
            }
            if (y_wk < 0)
            {
                my *= -1;
            }
            app.fairy_x[num] += (short)mx;
            app.fairy_y[num] += (short)my;
        }
    }
    /// <summary>
    /// The condition groups as (flag KEY_DIR_23 clear and the player moved) or
    /// (sys_save[KEY_DIR_14] is 0 and cel_move_cnt is 2) or the end flag is set. When no end flag
    /// is set, it records the player's position, direction and step size at the front of four-entry
    /// histories. Follower i is then retargeted from entry i+1, so it trails the player by i+1
    /// recorded steps.
    /// </summary>
    private void fairy_move_chk(GameLib app, int spd, int move_size)
    {
        if (app.scr_flg[74] != 0)
        {
            if (app.scr_flg[KEY_DIR_23] == 0 && (app.ply_old_x != app.gchr_object_x[app.plyIdx] || app.ply_old_y != app.gchr_object_y[app.plyIdx]) || (app.sys_save[KEY_DIR_14] == 0 && cel_move_cnt == 2) || app.fairy_end_flg != 0)
            {
                if (app.fairy_end_flg == 0)
                {
                    for (int i = 2; i >= 0; i--)
                    {
                        app.fairy_vec_log[i + 1] = app.fairy_vec_log[i];
                        app.fairy_vec_dis[i + 1] = app.fairy_vec_dis[i];
                        app.fairy_log_x[i + 1] = app.fairy_log_x[i];
                        app.fairy_log_y[i + 1] = app.fairy_log_y[i];
                    }
                    app.fairy_log_x[0] = app.gchr_object_x[app.plyIdx];
                    app.fairy_log_y[0] = app.gchr_object_y[app.plyIdx];
                    app.fairy_vec_log[0] = (sbyte)chk_ply_move_dir(app);
                    app.fairy_vec_dis[0] = move_size;
                }
                app.fairy_move_spd = (short)spd;
                for (int i = 0; i < 3; i++)
                {
                    if (app.fairy_vec_log[1 + i] >= 0)
                    {
                        // The stored distance is zeroed once used, so one recorded step produces a
                        // relative move only once. Later calls fall back to snapping the target to
                        // the logged player position, unless that entry is still -1 from
                        // fairy_init.
                        move_size = app.fairy_vec_dis[i + 1];
                        app.fairy_vec_dis[i + 1] = 0;
                        if (move_size != 0)
                        {
                            // Direction codes: 0 means +x, 1 means -y, 2 means -x and 3 means +y,
                            // each applied as an offset from the follower's current position.
                            switch (app.fairy_vec_log[1 + i])
                            {
                                case 0:
                                    app.fairy_obj_x[i] = (short)(app.fairy_x[i] + move_size);
                                    break;
                                case 1:
                                    app.fairy_obj_y[i] = (short)(app.fairy_y[i] - move_size);
                                    break;
                                case 2:
                                    app.fairy_obj_x[i] = (short)(app.fairy_x[i] - move_size);
                                    break;
                                case 3:
                                    app.fairy_obj_y[i] = (short)(app.fairy_y[i] + move_size);
                                    break;
                            }
                        }
                        else if (app.fairy_log_x[i + 1] != -1)
                        {
                            app.fairy_obj_x[i] = (short)app.fairy_log_x[i + 1];
                            app.fairy_obj_y[i] = (short)app.fairy_log_y[i + 1];
                        }
                        app.fairy_muki[i] = app.fairy_vec_log[1 + i];
                        // The displayed facing follows the movement direction unless the rotation
                        // in fairy_ctrl is active, in which case that rotation owns it.
                        if ((app.gchr_flg[app.plyIdx] & SYS_KEY_BUTTON_MOVE_END) == 0 && app.fairy_end_flg != 2)
                        {
                            app.fairy_disp_muki[i] = app.fairy_muki[i];
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Converts the follower's world position to screen space by subtracting the scroll and adding
    /// the map and player draw offsets, then lifts it by gchr_z scaled down by 4096. The half-scale
    /// flag is set around the draw and cleared afterwards, so later character draws are unaffected.
    /// </summary>
    private void fairy_draw(GameLib app, int num)
    {
        int screen_x, screen_y, ptn, dir = 1;
        if (app.scr_flg[74] != 0)
        {
            screen_x = app.fairy_x[num] - app.scr_x + app.map_write_ofx + app.map_stop_err_ofx - screen_ofx;
            screen_y = app.fairy_y[num] - app.scr_y + app.map_write_ofy - screen_ofy;
            screen_y -= (int)(app.gchr_z[num] / 4096f);
            screen_x += app.gchr_ofs_x[app.plyIdx];
            screen_y += app.gchr_ofs_y[app.plyIdx];
            app.trans_mode = 0;
            chr_draw_scale_half_flg = 1;
            // The pattern row comes from scr_hensu[270 + num], one entry past num in the 269-based
            // list that narabi_chk walks. The frame uses the player's gchr_ptn_cnt, so followers
            // animate in step with the player.
            ptn = chr_ptn_tbl[KEY_DIR_ANA_ALL2 + app.scr_hensu[270 + num]][app.fairy_disp_muki[num] * 4 + app.gchr_ptn_cnt[app.plyIdx] / 2 / 3];
            int pr = 0;
            dir = 1;
            gchr_draw_chr(app, pr, screen_x, screen_y, (short)ptn, 100, 100, dir, (int)(app.gchr_z[app.plyIdx] / 4096f));
            app.trans_mode = 0;
            chr_draw_scale_half_flg = 0;
        }
    }
    /// <summary>
    /// Places all three followers on the player with matching facing and with targets equal to
    /// their positions, so fairy_move leaves them in place until fairy_move_chk sets new targets.
    /// All four history entries are marked -1, meaning nothing is logged yet.
    /// </summary>
    private void fairy_init(GameLib app)
    {
        for (int i = 0; i < 3; i++)
        {
            app.fairy_obj_x[i] = app.fairy_x[i] = app.gchr_x[app.plyIdx];
            app.fairy_obj_y[i] = app.fairy_y[i] = app.gchr_y[app.plyIdx];
            app.fairy_disp_muki[i] = app.fairy_muki[i] = app.gchr_muki[app.plyIdx];
            app.fairy_stat = 4;
            app.fairy_cnt = 0;
            app.fairy_rot_cnt[i] = 0;
        }
        for (int i = 0; i < 4; i++)
        {
            app.fairy_vec_log[i] = -1;
            app.fairy_vec_dis[i] = -1;
            app.fairy_log_x[i] = -1;
            app.fairy_log_y[i] = -1;
        }
        app.ply_old_x = app.gchr_x[0];
        app.ply_old_y = app.gchr_y[0];
    }
    /// <summary>
    /// Returns the 0 to 3 direction code that fairy_move_chk stores and switches on.
    /// </summary>
    private int chk_ply_move_dir(GameLib app)
    {
        return app.ply_fmov_muki[app.plyIdx];
    }
    /// <summary>
    /// Counts party entries from scr_hensu 269 up to the first negative one, at most four. For each
    /// member it lowers the value at 538 + character id to 2 when it is 2 or more; for example, 5
    /// becomes 2, and 0 or 1 stay as they are.
    /// </summary>
    private void narabi_chk(GameLib app)
    {
        int no = 0;
        int i;
        for (i = 0; i < 4; i++)
        {
            if (app.scr_hensu[269 + i] < 0)
            {
                break;
            }
        }
        no = i;
        for (i = 0; i < no; i++)
        {
            if (app.scr_hensu[538 + app.scr_hensu[269 + i]] >= 2)
            {
                app.scr_hensu[538 + app.scr_hensu[269 + i]] = 2;
            }
        }
    }
    /// <summary>
    /// Resets all message and script-run state for a new script, then scans scr_data for label
    /// markers to fill scr_label. The first label found becomes the start position.
    /// </summary>
    private void scr_init(GameLib app, int datIdx, int scr_size)
    {
        int i, j;
        int k;
        int ret = 0;
        sys_msg_key_wait_req = 0;
        sys_msg_key_wait = 0;
        app.short_menu_dis = 0;
        scr_msg_clr(app);
        app.msg_se_flg = 0;
        app.scr_msg_wait_time = 0;
        app.uin_sindo = app.uin_cnt_copy = app.sel_idx = app.uin_cnt = app.uin_cnt_max = 0;
        app.scr_idx = app.scr_msg_idx_mem = app.scr_msg_idx = -1;
        app.scr_msg_wait_cnt = 0;
        app.scr_msg_wait = app.old_scr_msg_wait = 0;
        app.scr_msg_wait_mode = 0;
        app.scr_msg_spd = 0;
        app.mes_fuki_bit = app.mes_fuki_cnt = 0;
        app.mes_flg_bit = app.mes_hen_bit = app.mes_befe_cnt = app.item_set_cnt = app.item_clr_cnt = app.top_msg_set_cnt = app.tefe_set_cnt = 0;
        app.mes_flg_cnt = app.mes_hen_cnt = app.mes_befe_bit = app.item_set_flg = app.item_clr_flg = app.top_msg_set_flg = app.tefe_set_flg = 0;
        app.mes_flg_hen_rnd_bit = app.mes_flg_hen_rnd_cnt = 0;
        app.mes_medal_flg = app.mes_vib_flg = app.mes_gold_flg = 0;
        app.scr_snd_req_flg = app.scr_bgm_req_flg = app.scr_voice_req_flg = app.scr_voice_req_flg_bk = 0;
        app.mes_clear_save_flg = 0;
        app.mes_kakin_point_flg = 0;
        app.mes_quest_count_flg = 0;
        app.wk_scr_ofs_x = app.wk_scr_ofs_y = app.wk_scr_ofs_chr = 0;
        app.wk_scr_gosub_cnt = app.wk_scr_gosub_chr = -1;
        app.wk_scr_gosub_ret_key = 0;
        for (i = 0; i < 200; i++)
        {
            app.tefe_lock_tbl[i] = -1;
        }
        app.tefe_lock_cnt = 0;
        for (i = 0; i < KEY_DIR_16; i++)
        {
            app.top_msg_tbl[i][0] = 9999;
            app.top_msg[i] = string.Empty;
        }
        app.top_msg_tbl_cnt = 0;
        app.top_msg_flg = 0;
        app.top_msg_id = 0;
        app.mes_worp_flg = 0;
        app.msg_null_flg = 1;
        app.mini_map_wait = 0;
        txt_spd_chg(app);
        // k bounds the scan to the script's actual size rather than the buffer length.
        k = scr_size;
        for (i = 0; i < 200; i++)
        {
            app.scr_label[i] = 0;
        }
        for (i = 0; i < 4; i++)
        {
            app.now_scr_msg[i] = string.Empty;
            app.save_now_scr_msg[i] = string.Empty;
            app.scr_keep_msg_line[i] = 0;
        }
        app.scr_keep_msg_idx2 = 0;
        // The scan stops at k-3, so reading i+2 stays inside the script.
        for (i = j = 0; i < k - 3; i++)
        {
            if (((app.scr_data[i] & 255) == 255) && ((app.scr_data[i + 1] & 255) == 252))
            {
                // A match needs a second byte of 252, whose low two bits are 0, so the label
                // number equals the third byte. For example, bytes 255 252 7 store label 7
                // pointing at i+3.
                ret = ((app.scr_data[i + 1] & 3) * SYS_KEY_BUTTON_ON) + (app.scr_data[i + 2] & 255);
                app.scr_label[ret] = i + 3;
                // Only the first marker sets scr_idx and scr_idxw; if there is none, scr_idx stays
                // at the -1 set above.
                if (app.scr_idx == -1)
                {
                    app.scr_idxw = app.scr_idx = i + 3;
                }
                // Together with the loop increment, this skips the three marker bytes so label
                // bytes are not rescanned as a marker.
                i += 2;
            }
        }
        app.chrMakChk = false;
        app.mov_next_chk = false;
        app.mov_next_flg = false;
        app.bup_not_clr = false;
        app.ret_cnt = 0;
        app.scr_flg[KEY_DIR_22] = app.scr_flg[0] = app.scr_flg[KEY_DIR_SC_DN] = app.scr_flg[KEY_DIR_2] = app.scr_flg[KEY_DIR_3] = 0;
        for (i = 6; i <= 9; i++)
        {
            app.scr_flg[i] = 0;
        }
        app.scr_hensu[0] = app.scr_hensu[6] = app.scr_hensu[7] = 0;
        app.scr_hensu[278] = 9999;
        app.makParCnt = 0;
        app.set_par_flg = 0;
        app.name_win_cod = 999;
        app.yad_plate_flg = 0;
        app.scr_msg_disp_up_flg = app.scr_msg_win_put_flg = 0;
        app.msg_jmp_flg = 0;
        app.msg_if_jyoken = -1;
        app.msg_jmp_x = app.msg_jmp_y = app.msg_jmp_muki = -1;
        app.ply_atr_now_eve_set_flg = true;
        app.scr_msg_fuki_cancel_flg = 0;
        app.scr_msg_fuki_pos_x = 0;
        app.scr_hensu[250] = 0;
        app.scr_unprotect_flg = 0;
        app.scr_work32 = 0;
        app.scr_hensu[318] = 0;
        app.data_FlgHalfDrawAlphaWait = 0;
        app.rireki_disp_flg = 0;
        app.scr_msg_shop_msg_flg = 0;
        initScrSub(app);
        delete_eve_field_map_tbl(app);
        app.scr_flg[KEY_DIR_11] = 0;
    }
    /// <summary>
    /// Stores num as a 16-bit little-endian value. For example, 0x1234 writes 0x34 at idx and 0x12
    /// at idx+1.
    /// </summary>
    private void set_scr_work(GameLib app, int idx, int num)
    {
        app.scr_data[idx] = (sbyte)(num & 255);
        app.scr_data[idx + 1] = (sbyte)((num >> 8) & 255);
    }
    /// <summary>
    /// Decodes the two bytes at idx and leaves get_w, get_w2 and get_lidx set on app for the
    /// caller. A first byte of 252 to 254 is a label reference built from its low two bits and the
    /// second byte; for example, 252 5 refers to label 5. Mode 0 returns 255 for a label marker,
    /// the byte at a referenced label, or else the first byte. Other modes return a 16-bit
    /// little-endian value, read through the label when one is referenced; mode 2 instead returns
    /// the label's position, or -1 when there is no reference.
    /// </summary>
    private int get_scr_code(GameLib app, int idx, int mode)
    {
        app.get_w = app.scr_data[idx] & 255;
        app.get_w2 = app.scr_data[idx + 1] & 255;
        if (mode == 0)
        {
            if (app.get_w == 255 && app.get_w2 == 252)
            {
                return 255;
            }
            if (app.get_w != 255 && app.get_w >= 252)
            {
                app.get_lidx = ((app.get_w & 3) << 8) + app.get_w2;
                app.get_w = app.scr_data[app.scr_label[app.get_lidx]] & 255;
            }
        }
        else
        {
            // In the non-zero modes a first byte of 255 is not a reference, so 255 252 decodes as
            // the plain value 0xFCFF.
            if (app.get_w != 255 && app.get_w >= 252)
            {
                app.get_lidx = ((app.get_w & 3) << 8) + app.get_w2;
                if (mode == 2)
                {
                    return app.scr_label[app.get_lidx];
                }
                app.get_w = app.scr_data[app.scr_label[app.get_lidx]] & 255;
                app.get_w += (app.scr_data[app.scr_label[app.get_lidx] + 1] & 255) << 8;
                app.get_w &= 65535;
            }
            else
            {
                if (mode == 2)
                {
                    return -1;
                }
                app.get_w += app.get_w2 << 8;
                app.get_w &= 65535;
            }
        }
        return app.get_w;
    }
    private int get_byte_code(GameLib app, int idx)
    {
        int ret = -1;
        // Masking with 255 turns the signed stored byte into 0 to 255, so -1 is read as 255.
        ret = app.scr_data[idx] & 255;
        return ret;
    }
}
