/*
 * Sets up each battle and applies experience and level gains. exp_dat_set lowers a character's
 * remaining-experience counter and refills it from ply_next_lv for each level reached.
 * magic_lv_up_chk counts skill levels against ply_next_skill_lv in the same way, and lv_up_cap_chk
 * stops both at a cap. The pha_btl_* methods each end by writing app.gamPha, so the caller's phase
 * dispatch picks the next step. pha_btl_ini_map picks the field and backdrop layout from the
 * tables above, and pha_btl_ini_map2 places the party from btl_chr_pos_dat_sub.
 */
using System;

public partial class gameSystem
{

    // energy gained on reaching each level (index = new level - 1), up to the cap (98)
    short[] job_point_tbl = {
        1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1,
        1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1,
        1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1,
        1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1
    };

    // experience to the next level, by level (0..97)
    int[] ply_next_lv = {
        20, 50, 100, 200, 400, 600, 800, 1000, 1200, 1400, 1600, 1800, 2000, 2200,
        2400, 2600, 2800, 3000, 3200, 3400, 3600, 3800, 4000, 4200, 4400, 4600, 4800, 5000,
        5200, 5400, 5600, 5800, 6000, 6200, 6400, 6600, 6800, 7000, 7200, 7400, 7600, 7800,
        8000, 8200, 8400, 8600, 8800, 9000, 9200, 9400, 9600, 9800, 10000, 10200, 10400, 10600,
        10800, 11000, 11200, 11400, 11600, 11800, 12000, 12200, 12400, 12600, 12800, 13000, 13200, 13400,
        13600, 13800, 14000, 14200, 14400, 14600, 14800, 15000, 15200, 15400, 15600, 15800, 16000, 16200,
        16400, 16600, 16800, 17000, 17200, 17400, 17600, 17800, 18000, 18200, 18400, 18600, 18800, 19000
    };

    /// <summary>
    /// Has no initializer here, so it must be assigned before magic_lv_up_chk runs. That method
    /// indexes it by current skill level plus pending count to get the points needed for the next
    /// skill level.
    /// </summary>
    short[] ply_next_skill_lv;

    // battle field by world tile range {low, high, field}; none listed, so every tile gives field 1
    short[][] world_ptn_btl_btbg_tbl = { };

    // party positions by party size (1..4): x, y, z and rotation x, y, z of each member
    float[][][] btl_chr_pos_dat_sub = {
        new float[][] {
            new float[] { 0f, -20f, 15f, 0f, 180f, 0f }
        },
        new float[][] {
            new float[] { -5f, -20f, 15f, 0f, 180f, 0f },
            new float[] { 5f, -20f, 15f, 0f, 180f, 0f }
        },
        new float[][] {
            new float[] { -10f, -20f, 15f, 0f, 180f, 0f },
            new float[] { 0f, -20f, 15f, 0f, 180f, 0f },
            new float[] { 10f, -20f, 15f, 0f, 180f, 0f }
        },
        new float[][] {
            new float[] { -15f, -20f, 15f, 0f, 180f, 0f },
            new float[] { -5f, -20f, 15f, 0f, 180f, 0f },
            new float[] { 5f, -20f, 15f, 0f, 180f, 0f },
            new float[] { 15f, -20f, 15f, 0f, 180f, 0f }
        }
    };

    // backdrop layouts (bt_map_kousei_dat rows) of each battle field, up to field 5 (scr_flg[37])
    sbyte[][] bt_map_kousei_dat_sub = {
        new sbyte[] { 0 },
        new sbyte[] { 0 },
        new sbyte[] { 0 },
        new sbyte[] { 0 },
        new sbyte[] { 0 },
        new sbyte[] { 0 }
    };

    // backdrop layouts of each map's own field
    sbyte[][] bt_map_kousei_dat_sub2 = {
        new sbyte[] { 0 },
        new sbyte[] { 0 }
    };

    /// <summary>
    /// In auto battle, act_tbl_copy runs and 0 is returned. Otherwise each of the 12 slots is
    /// compared against btl_act_que_tbl, and the result is 1 if any kept value (column 0) differs.
    /// With mode 1, each differing slot bumps its counter (column 1). When that reaches 6, the
    /// current value is adopted and the counter is cleared. For example, a counter at 5 plus one
    /// more differing mode-1 call adopts the change. The counter is not cleared when the values
    /// match again.
    /// </summary>
    private int keep_act_tbl_chk(GameLib app, int mode)
    {
        int i = 0;
        int i2 = 0;

        if (app.btl_auto_flg)
        {
            this.act_tbl_copy(app);
            return 0;
        }
        while (i < 12)
        {
            if (app.keep_act_que_tbl[i, 0] != app.btl_act_que_tbl[i])
            {
                i2 = 1;
                if (mode == 1)
                {
                    app.keep_act_que_tbl[i, 1]++;
                    if (app.keep_act_que_tbl[i, 1] >= 6)
                    {
                        app.keep_act_que_tbl[i, 0] = app.btl_act_que_tbl[i];
                        app.keep_act_que_tbl[i, 1] = 0;
                    }
                }
            }
            i++;
        }
        return i2;
    }

    /// <summary>
    /// Linear search of column 0 for dat; gives the first matching slot, or 12 when nothing
    /// matches, so a caller must test for 12 before indexing with the result.
    /// </summary>
    private int keep_act_tbl_idx_get(GameLib app, int dat)
    {
        int i = 0;
        while (i < 12)
        {
            if (app.keep_act_que_tbl[i, 0] == dat)
            {
                break;
            }
            i++;
        }
        return i;
    }

    /// <summary>
    /// Gives 1 when lv has reached the cap. Mode 0 uses a fixed cap of 99. Other modes read the cap
    /// from blocks of 8 per-character slots starting at 840, one block per mode. For example, mode
    /// 2 and chr 3 read slot 851, and a stored cap of 40 flags any lv of 40 or more.
    /// </summary>
    private int lv_up_cap_chk(GameLib app, int chr, int lv, int mode)
    {
        int i = 0;

        if (mode != 0)
        {
            if (app.scr_hensu[840 + chr + ((mode - 1) * 8)] <= lv)
            {
                i = 1;
            }
        }
        else if (lv >= 99)
        {
            i = 1;
        }
        return i;
    }

    private int bskill_pw_get(GameLib app, int chr, int skl_idx, int pow, int mode)
    {
        return pow;
    }

    private void bskill_exp_add(GameLib app, int idx, int skl_idx)
    {
    }

    /// <summary>
    /// Skill range comes from skl_start_tbl and skl_max_tbl at 5 plus the weapon type. Each skill
    /// in range is unlocked when the value at 738 + character (the one exp_dat_set raises as the
    /// level) plus 1 reaches its column 6. The skill must also still be clear in that character's
    /// bit set at 3229 + character*32, where skill number i+1 is used as the bit index. Mode 0 also
    /// appends the skill number to btl_get_skill[idx] while that list holds fewer than 30.
    /// </summary>
    private void bskill_master_chk(GameLib app, int idx, int mode)
    {
        int i;
        int i2;
        int i3 = app.scr_hensu[269 + idx];
        int wep_type = get_wep_type(app, i3, 0);
        for (i = this.skl_start_tbl[5 + wep_type]; i < this.skl_start_tbl[5 + wep_type] + this.skl_max_tbl[5 + wep_type]; i++)
        {
            if (app.scr_hensu[738 + i3] + 1 >= this.skill_data_tbl[i][6] && sint_bit_get(app, app.scr_hensu, 3229 + (i3 * 32), 32, i + 1) == 0)
            {
                sint_bit_set(app, app.scr_hensu, 3229 + (i3 * 32), 32, i + 1, 1);
                if (mode == 0)
                {
                    i2 = now_get_skill_max(app, idx);
                    if (i2 < 30)
                    {
                        app.btl_get_skill[idx][i2] = (short)(i + 1);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Slot 426 + chr + h_zoku*8 holds accumulated points and slot 896 + the same holds the current
    /// skill level; cnt is the number of levels already counted. Each pass pays the threshold for
    /// the next level and increments cnt. The level slot is never written here, only the count is
    /// returned. For example, level 10 with 25 points and thresholds of 20 and 30 returns cnt 1
    /// with 5 points left.
    /// </summary>
    private int magic_lv_up_chk(GameLib app, int chr, int h_zoku, int cnt, int mode) {
        int i = 1;
        while (app.scr_hensu[426 + chr + h_zoku * 8] >= this.ply_next_skill_lv[app.scr_hensu[896 + chr + (h_zoku * 8)] + cnt])
        {
            // Checked before paying: if the next level would reach 99 or the cap from
            // lv_up_cap_chk, the remaining points are discarded.
            if (app.scr_hensu[896 + chr + (h_zoku * 8)] + cnt + 1 >= 99 || lv_up_cap_chk(app, chr, app.scr_hensu[896 + chr + (h_zoku * 8)] + cnt + 1, mode) != 0)
            {
                app.scr_hensu[426 + chr + h_zoku * 8] = 0;
                break;
            }
            app.scr_hensu[426 + chr + h_zoku * 8] -= this.ply_next_skill_lv[app.scr_hensu[896 + chr + (h_zoku * 8)] + cnt];
            cnt++;
            // Checked again after the level is counted, so points are also dropped as soon as the
            // level after the one just gained would hit the cap. With the fixed cap, a level
            // starting at 96 ends with cnt 2.
            if (app.scr_hensu[896 + chr + (h_zoku * 8)] + cnt + 1 >= 99 || lv_up_cap_chk(app, chr, app.scr_hensu[896 + chr + (h_zoku * 8)] + cnt + 1, mode) != 0)
            {
                app.scr_hensu[426 + chr + h_zoku * 8] = 0;
                break;
            }
        }
        return cnt;
    }

    private void skl_point_dat_set(GameLib app, int idx, int num) {
    }

    /// <summary>
    /// Slot 11 always uses character 5, and other slots read their character from 269 + i.
    /// Equipment effects 171 and 172 add a percentage with integer division: num 100 with a 10
    /// bonus becomes 110. Experience is applied only when sint_get2 is positive and bit 524288 of
    /// btl_chr_flg is clear. The return value is the number of levels gained in this call.
    /// </summary>
    private int exp_dat_set(GameLib app, int i, int num) {
        int i2;
        int i3 = 0;
        int i4 = 0;
        if (i == 11)
        {
            i2 = 5;
        }
        else
        {
            i2 = app.scr_hensu[269 + i];
        }
        int num2 = soubi_kouka_chk(app, i, 171) + soubi_kouka_chk(app, i, 172);
        if (num2 != 0)
        {
            num += num * num2 / 100;
        }
        if (sint_get2(app, app.scr_hensu, 394 + i2, 1115 + i2) > 0 && (app.btl_chr_flg[i] & 524288) == 0)
        {
            // Subtract from the counter of experience still needed; each time it falls to zero or
            // below, one level is taken and the next level's amount is added back, so leftover
            // experience carries over.
            sint_add(app, app.scr_hensu, 746 + i2 * 2, -num);
            while (sint_get(app, app.scr_hensu, 746 + i2 * 2) <= 0)
            {
                // Slot 11 writes the level at 738 directly and stops at 98, clearing the counter
                // there.
                if (i == 11)
                {
                    if (app.scr_hensu[738 + i2] >= 98)
                    {
                        sint_set(app, app.scr_hensu, 746 + i2 * 2, 0);
                        break;
                    }
                    app.scr_hensu[738 + i2]++;
                    if (app.scr_hensu[738 + i2] < 98)
                    {
                        sint_add(app, app.scr_hensu, 746 + i2 * 2, ply_next_lv[(int)app.scr_hensu[738 + i2]]);
                    }
                    else
                    {
                        // At level 98, (98 - 99) / 100 truncates to 0, so the first ply_next_lv2
                        // entry is used; higher levels step one entry per 100 levels, clamped to
                        // the table's end.
                        int num3 = (app.scr_hensu[738 + i2] - 99) / 100;
                        if (num3 < 0)
                        {
                            num3 = 0;
                        }
                        else if (num3 >= ply_next_lv2.Length)
                        {
                            num3 = ply_next_lv2.Length - 1;
                        }
                        sint_add(app, app.scr_hensu, 746 + i2 * 2, ply_next_lv2[num3]);
                    }
                    i3++;
                }
                else
                {
                    // Other slots leave the stored level alone and count gains in lvup_cnt[0][i].
                    // For example, stored level 10 plus one gain refills ply_next_lv[11] = 1800
                    // and adds job_point_tbl[10] energy. From 98 on, the last entries of both
                    // tables are used.
                    app.lvup_cnt[0][i]++;
                    if (app.scr_hensu[738 + i2] + app.lvup_cnt[0][i] < 98)
                    {
                        sint_add(app, app.scr_hensu, 746 + i2 * 2, ply_next_lv[app.scr_hensu[738 + i2] + app.lvup_cnt[0][i]]);
                    }
                    else
                    {
                        sint_add(app, app.scr_hensu, 746 + i2 * 2, ply_next_lv[ply_next_lv.Length - 1]);
                    }
                    i3++;
                    if (app.scr_hensu[738 + i2] + app.lvup_cnt[0][i] < 98)
                    {
                        SetEnergy(app, i2, GetEnergy(app, i2) + job_point_tbl[app.scr_hensu[738 + i2] + app.lvup_cnt[0][i] - 1]);
                    }
                    else
                    {
                        SetEnergy(app, i2, GetEnergy(app, i2) + job_point_tbl[job_point_tbl.Length - 1]);
                    }
                }
            }
            // Total experience also grows by the bonus-adjusted amount and is held at 999999999.
            sint_add(app, app.scr_hensu, 808 + i2 * 2, num);
            if (sint_get(app, app.scr_hensu, 808 + i2 * 2) > 999999999)
            {
                sint_set(app, app.scr_hensu, 808 + i2 * 2, 999999999);
            }
        }
        return i3;
    }

    private void magic_master_chk(GameLib app, int idx, int h_zoku) {
    }

    /// <summary>
    /// Clears the acquired-skill lists of the 4 party slots and their indices, the lists
    /// bskill_master_chk fills up to 30 entries.
    /// </summary>
    private void get_skill_tbl_clear(GameLib app)
    {
        for (int i = 0; i < 4; i++)
        {
            app.get_skill_tbl_idx[i] = 0;
            for (int i2 = 0; i2 < 30; i2++)
            {
                app.btl_get_skill[i][i2] = 0;
            }
        }
    }

    /// <summary>
    /// Releases map-side images and resources, shows the loading screen and sets gamPha 49. It then
    /// matches the character object count to sys_save[43]. Extra objects are deleted, and missing
    /// ones get a model plus a texture named from "cha/cha0", the index, the job's texture suffix
    /// and the job rank. For example, index 2 starts with "cha/cha02". The new count is stored
    /// last.
    /// </summary>
    private void pha_btl_ini(GameLib app)
    {
        btl_chr_obj_layer_reset();
        GSYS.route_ctrl_init(1);
        ply_next_pos_init(app);
        shared_data.sys_window_flg |= 32;
        shared_data.key_spr_not_draw = 1;
        btl_retry_data_init(app);
        ctl_img_free(app);
        map_chr_img_free(app);
        keep_read_tex_name_reset();
        image_delete(app, 11);
        image_delete(app, 49);
        image_delete(app, 39);
        image_delete(app, 44);
        menu_bup_sub_img_del(app);
        app_image_delate(app);
        app.map_op_del_flg = true;
        GSYS.res_unload_req_flg = 1;
        // The zoom is saved only when it differs from 1, so a previously saved value is kept when
        // the layer is already at 1.
        if (layer_zoom[1] != 1.0f)
        {
            app.bk_layer_zoom = layer_zoom[1];
            layer_zoom[1] = 1.0f;
        }
        draw_now_loading(app, app.sysTim, icade_col_par_get());
        app.gamPha = 49;
        // Collect, run pending finalizers, then collect again so objects released by those
        // finalizers are reclaimed in the same step.
        GC.Collect();
        GC.WaitForPendingFinalizers();
        GC.Collect();
        
        if (app.def_chr_obj_num > app.sys_save[43])
        {
            for (int i = app.sys_save[43]; i < app.def_chr_obj_num; i++)
            {
                deleteGameObjectRec(i);
            }
        }
        else if (app.def_chr_obj_num < app.sys_save[43])
        {
            for (int i = app.def_chr_obj_num; i < app.sys_save[43]; i++)
            {
                GSYS.fbx_data_read(i, "cha/cha");
                makeTexture_png_sub(i, 100 + i, "cha/cha0" + i + this.job_tex_tbl[app.scr_hensu[3394 + i]] + get_job_rank(app, i, app.scr_hensu[3394 + i]), 0, 1, 0);
            }
        }
        app.def_chr_obj_num = app.sys_save[43];
    }

    /// <summary>
    /// Resets battle flags and sets gamPha 33. When this is not a retry, battle images and voices
    /// are reinitialized. For each of the first six character objects that exist and fall within
    /// sys_save[43], animations are stopped and deletion is requested.
    /// </summary>
    private void pha_btl_retry_ini(GameLib app)
    {
        app.jidou_muki = -1;
        if (app.scr_hensu[261] == 0)
        {
            app.scr_hensu[261] = 2;
        }
        app.scr_flg[59] = 0;
        app.snow_btl_map_flg = false;
        app.btl_pause_flg = 0;
        app.gamPha = 33;
        app.sftKeyChg = 0;
        app.ply_stat_draw_flg = 1;
        if (app.btl_retry_flg == 0)
        {
            btl_chr_img_init(app);
            btl_voi_all_release();
        }
        draw_now_loading(app, app.sysTim, icade_col_par_get());
        for (int i = 0; i < 6; i++)
        {
            if (i < app.sys_save[43] && GSYS.cobj_data_obj[i] != null)
            {
                chr_btl_animation_all_stop(app, i, -1);
                GSYS.cobj_data_obj[i].transform.rotation = new UnityEngine.Quaternion(0f, 0f, 0f, 0f);
                GSYS.cobj_data_obj[i].transform.position.Set(0f, 0f, 0f);
                g3d_del_req(GSYS.cobj_data_obj[i]);
            }
        }
        System.GC.Collect();
        System.GC.WaitForPendingFinalizers();
        System.GC.Collect();
    }

    /// <summary>
    /// A field preset in scr_btl_field is used once (reset to -1) with its first layout. Otherwise,
    /// when slot 299 is below 1, the field comes from the tile under the player. Otherwise
    /// btl_map_num_set picks it, and the layout comes from the map's own list only when the field
    /// equals the map's btl_btbg_tbl entry. Layouts are picked with srnd modulo the list length.
    /// </summary>
    private void pha_btl_ini_map(GameLib app)
    {
        app.sftKeyChg2 = 0;
        if (app.btl_retry_flg != 0)
        {
            app.sftKeyChg2 = 0;
        }
        int num = 1;
        if (app.scr_btl_field < 0)
        {
            if (app.scr_hensu[299] < 1)
            {
                // Positions are divided by 64 to get the tile, and only the low 16 bits of its map
                // value are matched; a player at x 130, y 70 is on tile (2, 1).
                int num2 = app.gchr_x[app.plyIdx] / 64;
                int num3 = app.gchr_y[app.plyIdx] / 64;
                int num4 = app.map_data_put[num2][num3] & 65535;
                if (app.scr_flg[37] == 1)
                {
                    num = 5;
                }
                else
                {
                    int num5 = world_ptn_btl_btbg_tbl.Length;
                    int num6 = 0;
                    while (num6 < num5)
                    {
                        if (num4 >= world_ptn_btl_btbg_tbl[num6][0] && num4 <= world_ptn_btl_btbg_tbl[num6][1])
                        {
                            num = world_ptn_btl_btbg_tbl[num6][2];
                            break;
                        }
                        num6++;
                    }
                    // Also true when the range table is empty, since the loop never runs; the
                    // field then stays 1.
                    if (num6 == num5)
                    {
                        num = 1;
                    }
                }
                app.btbg_kousei_tbl_idx = bt_map_kousei_dat_sub[num][srnd(app) % bt_map_kousei_dat_sub[num].Length];
            }
            else
            {
                num = btl_map_num_set(app, (int)app.scr_hensu[299]);
                if (num != (int)btl_btbg_tbl[(int)app.scr_hensu[299]])
                {
                    app.btbg_kousei_tbl_idx = bt_map_kousei_dat_sub[num][srnd(app) % bt_map_kousei_dat_sub[num].Length];
                }
                else
                {
                    app.btbg_kousei_tbl_idx = bt_map_kousei_dat_sub2[(int)app.scr_hensu[299]][srnd(app) % bt_map_kousei_dat_sub2[(int)app.scr_hensu[299]].Length];
                }
                // Field 8 is set after the layout has been chosen, so it only reaches
                // keep_btl_field and btl_map_png_set.
                if (app.scr_flg[37] == 1)
                {
                    num = 8;
                }
            }
        }
        else
        {
            num = app.scr_btl_field;
            app.scr_btl_field = -1;
            app.btbg_kousei_tbl_idx = bt_map_kousei_dat_sub[num][0];
        }
        app.keep_btl_field = (short)num;
        // Field images load only on a first attempt and when tougijyou_next_flg is clear; that
        // flag is cleared afterwards so it affects one battle only.
        if (app.btl_retry_flg == 0)
        {
            btl_chr_img_init(app);
            btl_voi_all_release();
            if (app.tougijyou_next_flg == 0)
            {
                btl_map_png_set(app, num);
            }
        }
        app.tougijyou_next_flg = 0;
        app.gamPha = 52;
        draw_now_loading(app, app.sysTim, icade_col_par_get());
    }

    /// <summary>
    /// Resets effect, camera and menu state, sizes the party and calls btl_init while gamPha is 34,
    /// leaving it at 75. A pending trap battle is consumed once. btl_esc_flg is set when slot 276
    /// is zero, slot 277 is outside 0, 2 and 11, slot 317 is listed in eve_btl_esc_tbl, or the
    /// battle is a trap.
    /// </summary>
    private void pha_btl_ini_map2(GameLib app)
    {
        req_efe_idx = 0;
        req_efe_idx2 = 0;
        req_efe_speed = 1f;
        req_efe_delay = 0f;
        req_efe_size = 1f;
        cam_shake_flg = false;
        app.now_def_cam_type = 0;
        app.mnuFlg = 0;
        app.selMnu = 0;
        app.selBtl = 0;
        app.map_rewrite_flg = 1;
        app.gamPha = 34;
        app.btl_pha = 0;
        app.joy_wait = 2L;
        app.btl_mst_max = 0;
        app.efe_draw_flg = 0;
        app.worpWalk = 0;
        app.player_max = (sbyte)player_num_get(app);
        app.btl_jinkei_type = 0;
        btl_init(app);
        app.trap_btl_flg = false;
        if (app.trap_btl_set_flg)
        {
            app.trap_btl_flg = true;
            app.trap_btl_set_flg = false;
        }
        app.btl_esc_flg = false;
        if (app.scr_hensu[276] == 0 || (app.scr_hensu[277] != 0 && app.scr_hensu[277] != 2 && app.scr_hensu[277] != 11))
        {
            app.btl_esc_flg = true;
        }
        if (!app.btl_esc_flg)
        {
            for (int i = 0; i < eve_btl_esc_tbl.Length; i++)
            {
                if ((int)eve_btl_esc_tbl[i] == app.scr_hensu[317])
                {
                    app.btl_esc_flg = true;
                    break;
                }
            }
        }
        if (app.trap_btl_flg)
        {
            app.btl_esc_flg = true;
        }
        // Each member with a non-negative character id copies six position and rotation values
        // from the layout for the party size, so player_max must be 1 to 4 to fit
        // btl_chr_pos_dat_sub.
        for (int i = 0; i < (int)app.player_max; i++)
        {
            if (app.scr_hensu[269 + i] >= 0L)
            {
                for (int j = 0; j < 6; j++)
                {
                    app.btl_chr_pos_dat[i, j] = btl_chr_pos_dat_sub[(int)(app.player_max - 1)][i][j];
                }
            }
        }
        app.btl_short_cut_num = 0;
        app.btl_chr_lv_ave = 0;
        app.btl_emy_max_lv = 0;
        app.emy_iwa_num = 0;
        app.emy_takara_num = 0;
        app.gamPha = 75;
        app.ply_fbx_load_idx = 0;
        draw_now_loading(app, app.sysTim, icade_col_par_get());
    }
}
