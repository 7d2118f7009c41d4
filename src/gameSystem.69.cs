/*
 * Battle helpers that read and update the shared battle state held in the GameLib instance. One
 * group clears character flag bits and applies damage to the character at the head of the action
 * queue (btl_act_que_tbl[0]), using dam_ref_flg so that damage is applied at most once while the
 * flag stays set. The others compute an effect target position, a skill's hit count, a
 * status-ailment chance and a drop effect number. btl_status_set uses btl_status_rnd_get to adjust
 * the chance before rolling. It records each status it applies in btl_chr_stat_chk, which later
 * chance calculations against enemies read back.
 */
using UnityEngine;

public partial class gameSystem
{

    private void ref_ere_del(GameLib app, int idx)
    {
        // Clears bits 13 and 14 in btl_chr_flg and bit 14 in btl_chr_flg2 for this character; the
        // other bits are kept.
        app.btl_chr_flg[idx] &= ~((1 << 13) | (1 << 14));
        app.btl_chr_flg2[idx] &= ~(1 << 14);
    }

    // =========================================================================
    // 反射ダメージ設定
    // =========================================================================
    private void ref_dam_set(GameLib app, int idx, int ref_dam = 0)
    {
        // dam_ref_flg blocks every later call until something else clears it, so a second call
        // does nothing.
        if (!app.dam_ref_flg)
        {
            if (skill_data_tbl[app.skillIdxSta][9] == 82)
            {
                // Takes 10 percent of ref_dam, or of btl_damage_point when ref_dam is 0. Integer
                // division truncates: 250 gives 25, sent as -25, and 9 gives 0.
                int v;
                if (ref_dam != 0)
                    v = ref_dam * 10 / 100;
                else
                    v = app.btl_damage_point * 10 / 100;
                if (app.btl_act_que_tbl[0] >= app.btl_ply_max)
                {
                    if (v > 0) v *= -1;
                    dam_draw_req_sub(app, app.btl_act_que_tbl[0], v, 3, 8);
                }
                else
                {
                    if (v > 0) v *= -1;
                    dam_draw_req_sub(app, app.btl_act_que_tbl[0], v, 3, 8);
                }
                app.dam_ref_flg = true;
            }
            if (app.ref_dam_pt != 0)
            {
                // The stored value is negated before and after damage_counter_stop, so that call
                // sees it with the opposite sign. The result is then drawn and cleared so it
                // applies only once.
                app.ref_dam_pt = damage_counter_stop(app, app.ref_dam_pt * -1, 0) * -1;
                dam_draw_req_sub(app, app.btl_act_que_tbl[0], app.ref_dam_pt, 3, 8);
                app.dam_ref_flg = true;
                app.ref_dam_pt = 0;
            }
        }
    }

    // =========================================================================
    // エフェクト表示ターゲット位置取得
    // =========================================================================
    private Vector3 tag_pos_vec_get(GameLib app, int idx)
    {
        // efe_pos_set overwrites app.efe_pos. The caller's values are saved here and restored
        // below, so reading a target's position has no side effect on efe_pos.
        int[] spr_posi_x_bak = new int[3];
        spr_posi_x_bak[0] = app.efe_pos[0];
        spr_posi_x_bak[1] = app.efe_pos[1];
        spr_posi_x_bak[2] = app.efe_pos[2];

        efe_pos_set(app, idx, 0);

        // efe_pos holds hundredths, so 250 becomes 2.5f.
        Vector3 vec = new Vector3(
            app.efe_pos[0] / 100.0f,
            app.efe_pos[1] / 100.0f,
            app.efe_pos[2] / 100.0f
        );

        app.efe_pos[0] = spr_posi_x_bak[0];
        app.efe_pos[1] = spr_posi_x_bak[1];
        app.efe_pos[2] = spr_posi_x_bak[2];

        return vec;
    }

    // =========================================================================
    // スキル攻撃回数計算
    // =========================================================================
    private int skl_atk_num_get(GameLib app, int skl_no, int hp, int sp, int mode, int chr_idx)
    {
        int at_num = skill_data_tbl[skl_no][11];

        if (skill_data_tbl[skl_no][8] == KEY_ALL_WORK_IDX || skill_data_tbl[skl_no][9] == KEY_ALL_WORK_IDX || skill_data_tbl[skl_no][8] == 114)
        {
            // With mode 0 the count is random. When column 13 is 99, a non-negative roll gives 3
            // to 5. Otherwise base 2 with column 13 = 3 gives 2 to 5. Mode 1 gives the low end and
            // any other mode gives the high end.
            if (mode == 0)
            {
                if (skill_data_tbl[skl_no][13] == 99)
                    at_num = 3 + srnd(app) % 3;
                else
                    at_num = at_num + srnd(app) % (skill_data_tbl[skl_no][13] + 1);
            }
            else if (mode == 1)
            {
                if (skill_data_tbl[skl_no][13] == 99)
                    at_num = 3;
            }
            else
            {
                if (skill_data_tbl[skl_no][13] == 99)
                    at_num = 5;
                else
                    at_num += skill_data_tbl[skl_no][13];
            }

            if (skill_data_tbl[skl_no][8] == 114)
            {
                // Adds half of a script variable, chosen through a second script variable indexed
                // by chr_idx, and then caps the count at column 12.
                at_num += app.scr_hensu[738 + app.scr_hensu[269 + chr_idx]] / 2;
                if (at_num > skill_data_tbl[skl_no][12])
                    at_num = skill_data_tbl[skl_no][12];
            }
        }
        else if (skill_data_tbl[skl_no][8] == 172)
        {
            // Column 11 selects which decimal digit of hp is used and how it is scaled. For hp
            // 1234, case 0 gives 4 and case 2 gives 3 * 15 = 45.
            if (skill_data_tbl[skl_no][11] == 0) at_num = hp % 10;
            else if (skill_data_tbl[skl_no][11] == 1) at_num = hp % 100 / 10;
            else if (skill_data_tbl[skl_no][11] == 2) at_num = hp % 100 / 10 * 15;
            else if (skill_data_tbl[skl_no][11] == 3) at_num = hp % 100 / 10 * 20;
            else if (skill_data_tbl[skl_no][11] == 4) at_num = hp % 100 / 10 + skill_data_tbl[skl_no][13];
            else if (skill_data_tbl[skl_no][11] == 5) at_num = hp % 100 / 10;
            else if (skill_data_tbl[skl_no][11] == 6) at_num = hp % 10 * 2;
            else if (skill_data_tbl[skl_no][11] == 7) at_num = hp % 100 / 10 * 6;
            else if (skill_data_tbl[skl_no][11] == 8) at_num = hp % 1000 / 100 * 10;
            else at_num = hp % 1000 / 100 * 2;

            if (at_num <= 0) at_num = 1;
        }
        else if (skill_data_tbl[skl_no][8] == 188)
        {
            // Uses the tens digit of sp, so sp 57 gives 5.
            at_num = sp % 100 / 10;
        }

        // A count of zero becomes 1. Negative counts outside the 172 branch are not raised here.
        if (at_num == 0) at_num = 1;

        return at_num;
    }

    // =========================================================================
    // 状態変化付与確率取得
    // =========================================================================
    private int btl_status_rnd_get(GameLib app, int idx, int status_idx, int rnd)
    {
        // Indexes at or above btl_ply_max are enemies and the rest are players. A rnd of exactly
        // 200 skips the per-side reductions on both sides, but the later boost and zeroing checks
        // still apply.
        if (idx >= app.btl_ply_max)
        {
            // 敵の場合
            if (rnd != 200)
            {
                // If this status was already applied to the enemy, which btl_status_set records,
                // the chance is capped at 10.
                if ((app.btl_chr_stat_chk[idx] & (1 << status_idx)) != 0 && rnd > 10)
                    rnd = 10;

                if (app.btl_chr_size[idx] == 2 || (app.btl_chr_flg2[idx] & (1 << 22)) != 0)
                {
                    // For status 15 the chance is cut to a tenth, so 80 becomes 8. Other statuses
                    // are scaled by KEY_DIR_ANA_ALL percent.
                    if (status_idx == 15)
                        rnd = rnd * 10 / 100;
                    else
                        rnd = rnd * KEY_DIR_ANA_ALL / 100;
                }
            }

            if (app.btl_emy_no[idx - app.btl_ply_max] == 999 ||
                app.btl_emy_no[idx - app.btl_ply_max] == 999 ||
                app.btl_emy_no[idx - app.btl_ply_max] == 999 ||
                app.btl_emy_no[idx - app.btl_ply_max] == 260)
                rnd = 0;
        }
        else
        {
            if (rnd != 200)
            {
                int res = soubi_kouka_chk(app, idx, 70);
                // Each equipment effect lowers the chance by its percentage, and the effects
                // compound. For example, 60 with 25 gives 45, and a further 20 gives 36.
                if (res != 0) rnd -= rnd * res / 100;

                if (status_idx == 9)
                {
                    res = soubi_kouka_chk(app, idx, 140);
                    if (res != 0) rnd -= rnd * res / 100;
                }

                if (status_idx == 11)
                {
                    res = soubi_kouka_chk(app, idx, 141);
                    if (res != 0) rnd -= rnd * res / 100;
                }

                if (status_idx == 10)
                {
                    res = soubi_kouka_chk(app, idx, 142);
                    if (res != 0) rnd -= rnd * res / 100;
                }

                if (status_idx == 13)
                {
                    res = soubi_kouka_chk(app, idx, 143);
                    if (res != 0) rnd -= rnd * res / 100;
                }

                if (status_idx == 15)
                {
                    res = soubi_kouka_chk(app, idx, 144);
                    if (res != 0) rnd -= rnd * res / 100;
                }

                if (job_passive_chk(app, idx, 20) != 0 && (srnd(app) % 100 < job_passive_num(app, idx, 20)))
                    rnd = 0;

                if (status_idx == 16 || status_idx == 8)
                {
                    if (soubi_kouka_chk(app, idx, KEY_DIR_ANA_ALL3) != 0)
                        rnd = 0;
                }
            }
        }

        // The acting character's effect 49 raises the chance by its percentage, so 45 with 50
        // gives 67. The checks below run afterwards, so they can override this boost with zero.
        int scrVal = soubi_kouka_chk(app, app.btl_act_que_tbl[0], 49);
        if (scrVal != 0)
            rnd += rnd * scrVal / 100;

        if (soubi_kouka_chk(app, idx, 60) != 0)
            rnd = 0;

        if ((app.btl_chr_flg3[idx] & (1 << 0)) != 0)
            rnd = 0;

        if ((app.btl_chr_flg3[idx] & (1 << 12)) != 0)
            rnd = 0;

        if ((app.btl_chr_flg[idx] & (1 << 0)) != 0)
            rnd = 0;

        return rnd;
    }

    // =========================================================================
    // 状態変化付与
    // =========================================================================
    private void btl_status_set(GameLib app, int idx, int status_idx, int rnd)
    {
        rnd = btl_status_rnd_get(app, idx, status_idx, rnd);

        // With a non-negative roll, a chance of 100 or more always succeeds and 0 never does.
        if (srnd(app) % 100 < rnd)
        {
            btl_stat_flg_set(app, idx, 1 << status_idx, 0);
            app.attack_hit_flg = true;
            // Recording the bit here makes btl_status_rnd_get cap later chances against this enemy
            // at 10.
            app.btl_chr_stat_chk[idx] |= 1 << status_idx;
        }
    }

    // =========================================================================
    // ドロップアイテムエフェクト番号取得
    // =========================================================================
    private int drop_item_efe_no_get(GameLib app, int item_no, int rare)
    {
        int[] efeTbl = { 238, 239, 240, 238, 239, 240, 238, 239, 240 };
        int idx2 = 0;

        // Item numbers 100–299 use column 1 and 300–399 use column 2; all other numbers use column
        // 0.
        if (item_no >= 100 && item_no < 300)
            idx2 = 1;
        else if (item_no >= 300 && item_no < 400)
            idx2 = 2;

        // The row is chosen by rare, so rare must be 0 to 2. For example, item 150 with rare 2
        // reads index 7, which is 239.
        return efeTbl[3 * rare + idx2];
    }
}
