/*
 * Applies the damage and stat changes queued during a battle action, then decides whether a
 * counter or a repeated attack follows, and keeps the shared target list. btl_act_end drains
 * req_dam_tbl into HP or SP, decides who dies or survives at 1 HP, and remembers the first
 * qualifying target. It then makes one call to btl_tuigeki_chk. That call either starts a counter
 * and sets btl_pha to 4, which skips btl_act_end's own cleanup, or rebuilds the attack when the
 * target has gone down. btl_target_set_sub fills btl_tag_set_tbl one slot at a time, possibly
 * redirecting the target, and btl_target_reset empties it. All state lives on the GameLib instance
 * passed in as app.
 */
using UnityEngine;
using System;
using UnityEngine.SceneManagement;

public partial class gameSystem
{

    /// <summary>
    /// Returns 0 for no match, 1 for equipment effect 5, 2 for effect 4 and 3 for effect 6, each
    /// checked through soubi_kouka_chk. Mode 0, 1 or 2 tests only one effect. Mode -1 tests all
    /// three in that order, so a later match overwrites an earlier one: a character with both
    /// effect 5 and effect 6 gets 3.
    /// </summary>
    private int atk_hani_chg_soubi_chk(GameLib app, int idx, int mode)
    {
        int rt = 0;

        if (mode == -1 || mode == 0)
        {
            if (soubi_kouka_chk(app, idx, 5) != 0)
                rt = 1;
        }
        if (mode == -1 || mode == 1)
        {
            if (soubi_kouka_chk(app, idx, 4) != 0)
                rt = 2;
        }
        if (mode == -1 || mode == 2)
        {
            if (soubi_kouka_chk(app, idx, 6) != 0)
                rt = 3;
        }
        return rt;
    }

    /// <summary>
    /// Sets btl_pha to 5 first, so the check at the end can tell whether btl_tuigeki_chk replaced
    /// the phase. Passing mode 1 applies the damage but skips the per-action flag cleanup.
    /// </summary>
    private void btl_act_end(GameLib app, int mode)
    {
        int i;
        int old_Attack_Target = -1;
        sbyte keep_Attack_Target_flg = 0;
        sbyte tui_atk_flg = 0;
        int bk_hp;

        app.btl_pha = 5;
        // Queued damage is applied only when the combo count has reached its maximum or no player
        // combo is running, so damage from a combo in progress stays queued.
        if ((app.bcombo_num_idx >= app.bcombo_num_max) || (!app.bcombo_ply_flg))
        {
            // Scans every one of the 4000 slots, not just up to dam_req_idx_max. A slot whose [0]
            // is -1 is empty. [0] holds the character index and [2] the kind code. req_dam_tbl_num
            // holds a signed amount that is added, so a negative amount is damage.
            for (i = 0; i < 4000; i++)
            {
                if (app.req_dam_tbl[i][0] != -1)
                {
                    // bk_hp keeps the HP from before this entry. The survive-at-1 rules below use
                    // it, so they only apply when the character had more than 1 HP beforehand: at
                    // bk_hp 1, a 50 point hit leaves 0 HP and equipment effect 116 does not help.
                    bk_hp = app.btl_chr_hp[app.req_dam_tbl[i][0]];
                    // Only living characters without flag 0x00020000 take this path. KEY_DIR_6 and
                    // KEY_DIR_14 entries are excluded; KEY_DIR_6 is handled by the else-if further
                    // down.
                    if ((app.btl_chr_hp[app.req_dam_tbl[i][0]] > 0) &&
                        ((app.btl_chr_flg[app.req_dam_tbl[i][0]] & 0x00020000) == 0) &&
                        (app.req_dam_tbl[i][2] != gameSystem.KEY_DIR_6) &&
                        (app.req_dam_tbl[i][2] != gameSystem.KEY_DIR_14))
                    {
                        // Kinds 0x01, KEY_DIR_13 and KEY_DIR_15 skip HP. The else-if below sends
                        // 0x01 and KEY_DIR_15 to SP, and KEY_DIR_13 changes neither value.
                        if ((app.req_dam_tbl[i][2] != 0x01) &&
                            (app.req_dam_tbl[i][2] != gameSystem.KEY_DIR_13) &&
                            (app.req_dam_tbl[i][2] != gameSystem.KEY_DIR_15))
                        {
                            // HP is clamped to the range 0 to max. With HP 30 and max 100, an
                            // amount of -50 gives -20, clamped to 0. An amount of +90 gives 120,
                            // clamped to 100.
                            app.btl_chr_hp[app.req_dam_tbl[i][0]] += app.req_dam_tbl_num[i];
                            if (app.btl_chr_hp[app.req_dam_tbl[i][0]] > app.btl_chr_hp_max[app.req_dam_tbl[i][0]])
                                app.btl_chr_hp[app.req_dam_tbl[i][0]] = app.btl_chr_hp_max[app.req_dam_tbl[i][0]];
                            if (app.btl_chr_hp[app.req_dam_tbl[i][0]] < 0x00)
                                app.btl_chr_hp[app.req_dam_tbl[i][0]] = 0x00;
                            // For enemy slots, btl_emy_no is indexed by the character index minus
                            // btl_ply_max. When scr_hensu[317] is 999 or the enemy number is 999
                            // or 260, HP is restored to max after every change on this path.
                            if (app.req_dam_tbl[i][0] >= app.btl_ply_max)
                            {
                                if ((app.scr_hensu[317] == 999) ||
                                    (app.btl_emy_no[app.req_dam_tbl[i][0] - app.btl_ply_max] == 999) ||
                                    (app.btl_emy_no[app.req_dam_tbl[i][0] - app.btl_ply_max] == 999) ||
                                    (app.btl_emy_no[app.req_dam_tbl[i][0] - app.btl_ply_max] == 999) ||
                                    (app.btl_emy_no[app.req_dam_tbl[i][0] - app.btl_ply_max] == 260))
                                    app.btl_chr_hp[app.req_dam_tbl[i][0]] = app.btl_chr_hp_max[app.req_dam_tbl[i][0]];
                            }
                            // The reactions below run only for damage, meaning a negative amount.
                            if (app.req_dam_tbl_num[i] < 0x00)
                            {
                                if ((app.other_flg & gameSystem.USER_KEY_BUTTON_MAX) == 0)
                                {
                                    // Damage clears status bits 0x800 and 0x2000, each unless its
                                    // holding flag (0x40000 or 0x10000) is set. btl_statu_reset
                                    // also zeroes their counters.
                                    if ((app.btl_chr_stat[app.req_dam_tbl[i][0]] & 0x00002800) != 0)
                                    {
                                        if ((app.btl_chr_flg[app.req_dam_tbl[i][0]] & 0x00040000) == 0)
                                            btl_statu_reset(app, app.req_dam_tbl[i][0], 0x00000800);
                                        if ((app.btl_chr_flg[app.req_dam_tbl[i][0]] & 0x00010000) == 0)
                                            btl_statu_reset(app, app.req_dam_tbl[i][0], 0x00002000);
                                    }
                                    // btl_chr_hp_write still holds the value from before this
                                    // entry, because it is refreshed only after this block. A
                                    // nonzero btl_chr_vector is zeroed and the scale is posted
                                    // again: players use object index scr_hensu[269 + idx],
                                    // enemies use 9 plus their enemy slot.
                                    if (((app.btl_chr_flg[app.req_dam_tbl[i][0]] & 0x00008000) == 0) &&
                                        (app.btl_chr_hp_write[app.req_dam_tbl[i][0]] > 0x00) &&
                                        (app.btl_chr_vector[app.req_dam_tbl[i][0]] != 0x00))
                                    {
                                        app.btl_chr_vector[app.req_dam_tbl[i][0]] = 0x00;
                                        if (app.req_dam_tbl[i][0] < app.btl_ply_max)
                                            M_postScale(app.scr_hensu[(269 + app.req_dam_tbl[i][0])], app.btl_chr_scale[app.req_dam_tbl[i][0], 0], app.btl_chr_scale[app.req_dam_tbl[i][0], 1], app.btl_chr_scale[app.req_dam_tbl[i][0], 2]);
                                        else
                                            M_postScale((9 + app.req_dam_tbl[i][0] - app.btl_ply_max), app.btl_chr_scale[app.req_dam_tbl[i][0], 0], app.btl_chr_scale[app.req_dam_tbl[i][0], 1], app.btl_chr_scale[app.req_dam_tbl[i][0], 2]);
                                    }
                                }
                                if (app.req_dam_tbl[i][0] >= app.btl_ply_max)
                                    app.emy_req_use_item[app.req_dam_tbl[i][0] - app.btl_ply_max] = -1;
                                // Any damage except kind 0x08 clears SYS_KEY_BUTTON_OFF and flag
                                // bit 0x04. For players it also destroys the effect object held
                                // under their object index and raises GSYS.res_unload_req_flg.
                                if ((app.req_dam_tbl[i][2] != 0x08) &&
                                    ((app.btl_chr_flg2[app.req_dam_tbl[i][0]] & gameSystem.SYS_KEY_BUTTON_OFF) != 0))
                                {
                                    app.btl_chr_flg2[app.req_dam_tbl[i][0]] &= ~gameSystem.SYS_KEY_BUTTON_OFF;
                                    app.btl_chr_flg[app.req_dam_tbl[i][0]] &= ~0x04;

                                    if ((app.req_dam_tbl[i][0] < app.btl_ply_max) &&
                                        (app.btl_efe_obj_id[(app.scr_hensu[(269 + app.req_dam_tbl[i][0])])] != null))
                                    {
                                        UnityEngine.Object.Destroy(app.btl_efe_obj_id[(app.scr_hensu[(269 + app.req_dam_tbl[i][0])])]);
                                        app.btl_efe_obj_id[(app.scr_hensu[(269 + app.req_dam_tbl[i][0])])] = null;
                                        GSYS.res_unload_req_flg = 1;
                                    }
                                }
                            }
                            // The displayed HP copy follows the real HP after every entry, so the
                            // next entry for the same character sees current values.
                            app.btl_chr_hp_write[app.req_dam_tbl[i][0]] = app.btl_chr_hp[app.req_dam_tbl[i][0]];
                        }
                        else if (app.req_dam_tbl[i][2] != gameSystem.KEY_DIR_13)
                        {
                            // SP is clamped to the range 0 to max in the same way as HP, and the
                            // displayed copy is refreshed.
                            app.btl_chr_sp[app.req_dam_tbl[i][0]] += app.req_dam_tbl_num[i];
                            if (app.btl_chr_sp[app.req_dam_tbl[i][0]] > app.btl_chr_sp_max[app.req_dam_tbl[i][0]])
                                app.btl_chr_sp[app.req_dam_tbl[i][0]] = app.btl_chr_sp_max[app.req_dam_tbl[i][0]];
                            if (app.btl_chr_sp[app.req_dam_tbl[i][0]] < 0x00)
                                app.btl_chr_sp[app.req_dam_tbl[i][0]] = 0x00;
                            app.btl_chr_sp_write[app.req_dam_tbl[i][0]] = app.btl_chr_sp[app.req_dam_tbl[i][0]];
                        }
                        // The outcomes at 0 HP are tried in order. Kind 0x08 always leaves 1 HP.
                        // Next, non_death_chk or equipment effect 116 leaves 1 HP. Then a player's
                        // job passive 5 leaves 1 HP on a percent roll. Anything else dies through
                        // btl_death_set. Example with passive number 30: a roll of 12 survives and
                        // a roll of 45 dies.
                        if (app.btl_chr_hp[app.req_dam_tbl[i][0]] <= 0x00)
                        {
                            if (app.req_dam_tbl[i][2] == 0x08)
                            {
                                app.btl_chr_hp[app.req_dam_tbl[i][0]] = 0x01;
                                app.btl_chr_hp_write[app.req_dam_tbl[i][0]] = 0x01;
                            }
                            else if ((non_death_chk(app, app.req_dam_tbl[i][0]) != 0) || ((bk_hp > 1) && (soubi_kouka_chk(app, app.req_dam_tbl[i][0], 116) != 0)))
                            {
                                app.btl_chr_hp[app.req_dam_tbl[i][0]] = 0x01;
                                app.btl_chr_hp_write[app.req_dam_tbl[i][0]] = 0x01;
                            }
                            else if ((bk_hp > 1) && (app.req_dam_tbl[i][0] < app.btl_ply_max) && (job_passive_chk(app, app.req_dam_tbl[i][0], 5) != 0) && (srnd(app) % 100 < job_passive_num(app, app.req_dam_tbl[i][0], 5)))
                            {
                                app.btl_chr_hp[app.req_dam_tbl[i][0]] = 0x01;
                                app.btl_chr_hp_write[app.req_dam_tbl[i][0]] = 0x01;
                            }
                            else
                            {
                                btl_death_set(app, app.req_dam_tbl[i][0], 0);
                                if (app.req_dam_tbl[i][0] >= app.btl_ply_max)
                                    keep_Attack_Target_flg = 1;
                            }
                        }

                        // Player results are copied into script variables keyed by object index:
                        // HP through sint_set2 into slots 394 and 1115 past that index, and SP,
                        // cast to short, into slot 410 past it.
                        if (app.req_dam_tbl[i][0] < app.btl_ply_max)
                        {
                            sint_set2(app, app.scr_hensu, (394 + app.scr_hensu[(269 + app.req_dam_tbl[i][0])]), (1115 + app.scr_hensu[(269 + app.req_dam_tbl[i][0])]), app.btl_chr_hp[app.req_dam_tbl[i][0]]);
                            app.scr_hensu[(410 + app.scr_hensu[(269 + app.req_dam_tbl[i][0])])] = (short)app.btl_chr_sp[app.req_dam_tbl[i][0]];
                        }
                    }
                    else if (app.req_dam_tbl[i][2] == gameSystem.KEY_DIR_6)
                    {
                        // KEY_DIR_6 changes SP even for downed or flagged characters. It is
                        // floored at 0 but not capped at max, and btl_chr_sp_write is not
                        // refreshed.
                        app.btl_chr_sp[app.req_dam_tbl[i][0]] += app.req_dam_tbl_num[i];
                        if (app.btl_chr_sp[app.req_dam_tbl[i][0]] < 0x00)
                            app.btl_chr_sp[app.req_dam_tbl[i][0]] = 0x00;
                        if (app.req_dam_tbl[i][0] < app.btl_ply_max)
                            app.scr_hensu[(410 + app.scr_hensu[(269 + app.req_dam_tbl[i][0])])] = (short)app.btl_chr_sp[app.req_dam_tbl[i][0]];
                    }

                    // Only kinds 0x02, 0x06 and KEY_DIR_8, kind 0 with a positive amount, or an
                    // entry seen while nor_atk_heel_flg is set can choose a follow-up target. The
                    // flag is cleared by the first such entry.
                    if ((app.req_dam_tbl[i][2] == 0x02) ||
                        (app.nor_atk_heel_flg) ||
                        (app.req_dam_tbl[i][2] == 0x06) ||
                        (app.req_dam_tbl[i][2] == gameSystem.KEY_DIR_8) ||
                        ((app.req_dam_tbl[i][2] == 0x00) && (app.req_dam_tbl_num[i] > 0x00)))
                    {

                        // Target selection needs command 1 or target flag3 bit 0x10000000. It also
                        // needs the actor at btl_act_que_tbl[0] and the target on opposite sides,
                        // unless atk_tuigeki_flg is already pending.
                        if ((app.btl_com_dat == 1) || (((app.btl_chr_flg3[app.req_dam_tbl[i][0]] & 0x10000000) != 0)))
                        {
                            if ((((app.btl_act_que_tbl[0] < app.btl_ply_max) && (app.req_dam_tbl[i][0] >= app.btl_ply_max)) ||
                                ((app.btl_act_que_tbl[0] >= app.btl_ply_max) && (app.req_dam_tbl[i][0] < app.btl_ply_max)) ||
                                (app.atk_tuigeki_flg))
                            )
                            {
                                // tui_atk_flg is 0 until a target is picked, 1 for a first pick
                                // and 2 for a counter candidate. Each pick clears other_flg bit
                                // 0x20. This branch applies when the actor has any range equipment
                                // effect.
                                if (atk_hani_chg_soubi_chk(app, app.btl_act_que_tbl[0], -1) != 0)
                                {
                                    // A pending atk_tuigeki_flg is used first: keep_tuigeki_idx
                                    // becomes the target and the pending flag is dropped.
                                    if ((tui_atk_flg == 0) && (app.atk_tuigeki_flg))
                                    {
                                        old_Attack_Target = app.keep_tuigeki_idx;
                                        app.other_flg &= ~0x00000020;
                                        tui_atk_flg = 1;
                                        app.atk_tuigeki_flg = false;
                                    }
                                    else if ((app.btl_chr_hp[app.req_dam_tbl[i][0]] <= 0) ||
                                            ((app.btl_chr_flg[app.req_dam_tbl[i][0]] & 0x00020000) != 0))
                                    {
                                        // A defeated target is chosen only if nothing was chosen
                                        // yet. It is still stored in keep_tuigeki_idx and appended
                                        // to tuigeki_tag_keep, and btl_tuigeki_chk later fades and
                                        // scales every target on that list.
                                        if (tui_atk_flg == 0)
                                        {
                                            old_Attack_Target = app.req_dam_tbl[i][0];
                                            app.other_flg &= ~0x00000020;
                                            tui_atk_flg = 1;
                                        }
                                        app.keep_tuigeki_idx = (sbyte)app.req_dam_tbl[i][0];
                                        app.tuigeki_tag_keep[app.tuigeki_tag_keep_idx++] = app.req_dam_tbl[i][0];
                                        app.atk_tuigeki_flg = true;
                                    }
                                    else if ((tui_atk_flg != 2) &&
                                        ((app.other_flg & 0x00000008) == 0) &&
                                        ((app.btl_chr_stat[app.req_dam_tbl[i][0]] & (0x00000800 | 0x00000400 | 0x00000100)) == 0) &&
                                        ((app.btl_chr_stat[app.req_dam_tbl[i][0]] & 0x00010000) != 0))
                                    {
                                        old_Attack_Target = app.req_dam_tbl[i][0];
                                        app.Attack_Target = (short)old_Attack_Target;
                                        app.other_flg &= ~0x00000020;
                                        tui_atk_flg = 2;
                                    }
                                }
                                else
                                {
                                    // Without a range effect, only the first qualifying entry is
                                    // remembered.
                                    if (tui_atk_flg == 0)
                                    {
                                        old_Attack_Target = app.req_dam_tbl[i][0];
                                        app.other_flg &= ~0x00000020;
                                        tui_atk_flg = 1;
                                    }
                                }
                            }
                        }
                        app.nor_atk_heel_flg = false;
                    }

                    // The slot is emptied so the next scan treats it as free.
                    app.req_dam_tbl[i][0] = -1;
                    app.req_dam_tbl[i][1] = 0;
                    app.req_dam_tbl_num[i] = 0;
                    app.req_dam_tbl[i][2] = 0;
                }
            }
            app.dam_req_idx_max = 0;
            app.stan_chk_dam_idx = -1;

            // btl_tuigeki_chk runs at most once per drain, for the remembered target.
            if (old_Attack_Target != -1)
                btl_tuigeki_chk(app, old_Attack_Target);
            // The loop covers players with displayed HP above 0 and flag 0x01000000 clear. They
            // switch to animation 7 from the motion_chg_chk motion when they have a listed status
            // or HP under a fifth of max, and switch back when neither holds. With max 250 the
            // threshold is 50 under integer division: HP 49 switches and HP 50 returns.
            for (i = 0; i < app.btl_chr_max; i++)
            {
                if ((app.btl_chr_hp_write[i] > 0) && (i < app.btl_ply_max))
                {
                    if ((app.btl_chr_flg[i] & 0x01000000) == 0)
                    {
                        if ((cobj_ani_type[(int)app.scr_hensu[(269 + i)]] == motion_chg_chk(app, i, 0)) &&
                                ((app.btl_chr_stat[i] & (0x00008000 | 0x00002000 | 0x00001000 | 0x00000800 | 0x00000400 | 0x00000200 | 0x00000100)) != 0 || (app.btl_chr_hp[i] < app.btl_chr_hp_max[i] / 5)))
                            btl_animation_req(app.scr_hensu[(269 + i)], 7, 0.0f, 0);

                        if ((cobj_ani_type[(int)app.scr_hensu[(269 + i)]] == 7) &&
                                ((app.btl_chr_stat[i] & (0x00008000 | 0x00002000 | 0x00001000 | 0x00000800 | 0x00000400 | 0x00000200 | 0x00000100)) == 0 && (app.btl_chr_hp[i] >= app.btl_chr_hp_max[i] / 5)))
                            btl_animation_req(app.scr_hensu[(269 + i)], motion_chg_chk(app, i, 0), 0.0f, 0);
                    }
                }
            }
        }

        // btl_tuigeki_chk sets btl_pha to 4 when it starts a counter. That skips this cleanup, so
        // the counter's flags survive.
        if ((mode != 1) && (app.btl_pha == 5))
        {
            // The acting character keeps its 0x04 and SYS_KEY_BUTTON_OFF flags while other_flg has
            // KEY_DIR_2 set.
            if ((app.other_flg & gameSystem.KEY_DIR_2) == 0)
            {
                app.btl_chr_flg[app.btl_act_que_tbl[0]] &= ~0x04;
                app.btl_chr_flg2[app.btl_act_que_tbl[0]] &= ~gameSystem.SYS_KEY_BUTTON_OFF;
            }

            for (i = 0; i < app.btl_chr_max; i++)
            {
                app.btl_chr_flg[i] &= ~0x10000002;
                app.btl_chr_flg2[i] &= ~0x80000;
            }

            app.other_flg &= ~0x00000100;
            nor_atk_flg_reset(app);

            if ((app.bcombo_num_idx >= app.bcombo_num_max) || (!app.bcombo_ply_flg))
                app.dam_req_idx_max = 0;
        }
        // Set in every path, whatever the mode or phase.
        app.ply_stat_draw_flg = 1;
    }

    /// <summary>
    /// Returns 1 when both indices are on the same side of btl_ply_max. With btl_ply_max 4, indices
    /// 2 and 3 give 1 and indices 2 and 5 give 0.
    /// </summary>
    private int chr_grp_chk(GameLib app, int idx, int idx2)
    {
        int rt = 0;

        if (((idx < app.btl_ply_max) && (idx2 < app.btl_ply_max)) ||
            ((idx >= app.btl_ply_max) && (idx2 >= app.btl_ply_max))
        )
            rt = 1;

        return rt;
    }

    /// <summary>
    /// Clears the given status bits through btl_stat_flg_set with last argument 1. Each status bit
    /// also zeroes its own stat_counter_set slot. Masks are tested for any shared bit, so a flag
    /// sharing a bit with 68 or 136 zeroes the defense or mind bonus.
    /// </summary>
    private void btl_statu_reset(GameLib app, int idx, int flg)
    {
        btl_stat_flg_set(app, idx, flg, 1);

        if ((flg & gameSystem.SYS_KEY_BUTTON_OFF) != 0)
            stat_counter_set(app, idx, 1, 0, 0);

        if ((flg & gameSystem.SYS_KEY_BUTTON_MOVE_END) != 0)
            stat_counter_set(app, idx, 2, 0, 0);

        if ((flg & 0x00000800) != 0)
            stat_counter_set(app, idx, 4, 0, 0);

        if ((flg & 0x00001000) != 0)
            stat_counter_set(app, idx, gameSystem.KEY_DIR_ANA_ALL3, 0, 0);

        if ((flg & 0x00008000) != 0)
            stat_counter_set(app, idx, gameSystem.KEY_DIR_24, 0, 0);

        if ((flg & 0x00002000) != 0)
            stat_counter_set(app, idx, gameSystem.KEY_DIR_23, 0, 0);

        if ((flg & gameSystem.KEY_DIR_3) != 0)
            app.btl_chr_add_agl[idx] = 0;

        if ((flg & 68) != 0)
            app.btl_chr_add_def[idx] = 0;

        if ((flg & gameSystem.KEY_DIR_20) != 0)
            app.btl_chr_add_str[idx] = 0;

        if ((flg & 136) != 0)
            app.btl_chr_add_mnd[idx] = 0;
    }

    /// <summary>
    /// There are two phases. If idx is alive and qualifies, a counter against the acting character
    /// starts and the method returns. Otherwise, if idx is down, the actor's attack may be rebuilt
    /// on a random roll.
    /// </summary>
    private void btl_tuigeki_chk(GameLib app, int idx)
    {
        int i;
        int j;
        int tui_hit_flg = 0;
        int old_Target;
        if (app.btl_chr_hp[idx] > 0x00)
        {
            if ((((app.btl_chr_flg[idx] & 0x00000800) != 0) ||
                (soubi_kouka_chk(app, idx, 77) != 0) ||
                ((app.btl_chr_stat[idx] & 0x00010000) != 0) ||
                ((app.btl_chr_flg[idx] & 0x00100000) != 0) ||
                ((app.btl_chr_flg3[idx] & 0x10000000) != 0))
                && ((app.other_flg & gameSystem.KEY_DIR_2) == 0)
            )
            {
                // other_flg bit 0x8 both blocks this step and is set by it, so only one counter
                // runs until that bit is cleared at the retarget step below.
                if ((app.other_flg & 0x00000008) == 0 &&
                    (app.btl_chr_vector[idx] == 0x00) &&
                    ((app.btl_chr_stat[idx] & (0x00000800 | 0x00000400 | 0x00000100)) == 0x00)
                )
                {
                    app.btl_total_dam2 = 0;
                    app.btl_pha = 4;
                    app.other_flg |= 0x00000008;
                    // Attack_Target is saved in keep_Target; the retarget step later reads it
                    // back.
                    app.keep_Target = app.Attack_Target;
                    app.btl_act_chr_idx = app.Attack_Target;

                    app.btl_com_dat = 1;
                    app.moji_time = 6;
                    app.skl_combo_draw_num = (app.skl_combo_draw_num_sub = (short)(app.skl_combo_num = 0));

                    // Hit order: effect 4 hits every enemy slot passing zen_tag_chk, effect 5 hits
                    // enemies in the actor's area column, effect 6 hits enemies at the actor's
                    // position, and otherwise only the actor is hit. attack_hit_flg is read right
                    // after each atk_hit_chk.
                    if (atk_hani_chg_soubi_chk(app, idx, 1) != 0)
                    {
                        for (j = app.btl_ply_max; j < app.btl_chr_max; j++)
                        {
                            app.nor_atk_hit_flg[j] = false;
                            if (zen_tag_chk(app, j) != 0)
                            {
                                atk_hit_chk(app, idx, j, 1);
                                app.nor_atk_hit_flg[j] = app.attack_hit_flg;
                            }
                        }
                    }
                    else if (atk_hani_chg_soubi_chk(app, idx, 0) != 0)
                    {

                        for (j = app.btl_ply_max; j < app.btl_chr_max; j++)
                        {
                            app.nor_atk_hit_flg[j] = false;
                            // Columns match on (area - 5) % 4. Area 6 gives 1 and area 10 gives 5
                            // % 4 = 1, so they match; area 7 gives 2 and does not.
                            if (((app.btl_chr_area[app.btl_act_que_tbl[0]] - 5) % 4 == (app.btl_chr_area[j] - 5) % 4) && (zen_tag_chk(app, j) != 0))
                            {
                                atk_hit_chk(app, idx, j, 1);
                                app.nor_atk_hit_flg[j] = app.attack_hit_flg;
                            }
                        }
                    }
                    else if (atk_hani_chg_soubi_chk(app, idx, 2) != 0)
                    {
                        for (j = app.btl_ply_max; j < app.btl_chr_max; j++)
                        {
                            app.nor_atk_hit_flg[j] = false;
                            if (app.btl_chr_pos[j] == app.btl_chr_pos[app.btl_act_que_tbl[0]] && (zen_tag_chk(app, j) != 0))
                            {
                                atk_hit_chk(app, idx, j, 1);
                                app.nor_atk_hit_flg[j] = app.attack_hit_flg;
                            }
                        }
                    }
                    else
                    {
                        atk_hit_chk(app, idx, app.btl_act_que_tbl[0], 1);
                        app.nor_atk_hit_flg[app.btl_act_que_tbl[0]] = app.attack_hit_flg;
                    }

                    // The normal timings are 8, 8 and 10. Auto battle keeps the start at 8, sets
                    // the animation time to 4 and drops the wait.
                    app.startbtlaniTime = app.btlaniTime = 8;
                    app.atk_btl_wait = 10;
                    if (app.btl_auto_flg)
                    {
                        app.startbtlaniTime = 8;
                        app.btlaniTime = 4;
                        app.atk_btl_wait = 0;
                    }
                    if (idx < app.btl_ply_max)
                    {
                        app.btl_chr_flg[idx] |= 0x00000002;
                        app.btl_effect = gameSystem.KEY_DIR_SC_DN;

                        if (atk_hani_chg_soubi_chk(app, idx, -1) != 0)
                        {
                            for (j = app.btl_ply_max; j < app.btl_chr_max; j++)
                            {
                                // Each enemy that was hit gets an effect, and battle_efe_idx keeps
                                // the index of the last one.
                                if (app.nor_atk_hit_flg[j])
                                    app.battle_efe_idx = (short)btl_nor_atk_efe_set(app, idx, j + 1, 0);
                            }

                        }
                        else
                        {
                            // Bit 0x8 was set just above, so only flag3 bit 0x10000000 decides
                            // here. The x position is shifted by btl_chr_pos times -0.21: position
                            // 2 moves it by -0.42.
                            if (((app.btl_chr_flg3[idx] & 0x10000000) != 0) && ((app.other_flg & 0x00000008) != 0))
                            {
                                now_act_ply_obj_idx = (byte)app.scr_hensu[(269 + idx)];
                                now_act_ply_obj = GSYS.cobj_data_obj[app.scr_hensu[(269 + idx)]];
                                now_ply_motion_name = GSYS.cobj_ply_motion_name[app.scr_hensu[(269 + idx)]];
                                now_act_ply_pos = new Vector3((app.btl_chr_pos_dat[idx, 0] + (float)app.btl_chr_pos[idx] * -0.21f), app.btl_chr_pos_dat[idx, 1], app.btl_chr_pos_dat[idx, 2]);
                                now_act_ply_scale = new Vector3(app.btl_chr_scale[idx, 0], app.btl_chr_scale[idx, 1], app.btl_chr_scale[idx, 2]);
                            }
                            app.battle_efe_idx = (short)btl_nor_atk_efe_set(app, idx, (app.btl_act_que_tbl[0] + 1), 0);
                        }
                        app.btl_keep_sp = get_btl_chr_sp_write(app, idx);
                        string sts;
                        if (japan)
                        {
                            sts = String.Format("{0}の", get_chr_name(app, app.scr_hensu[(269 + idx)]));
                            btl_msg_log_set(app, sts, "カウンター！", gameSystem.KEY_DIR_6);
                        }
                        else
                        {
                            sts = String.Format("{0} ", get_chr_name(app, app.scr_hensu[(269 + idx)]));
                            btl_msg_log_set(app, sts, "countered!", gameSystem.KEY_DIR_6);
                        }

                        app.act_chr_idx = (short)idx;
                        app.non_pos_reset_flg = false;

                        // This is the inverse of the condition above. It queues 0x0B, then
                        // KEY_DIR_SC_UP, then the motion that was active before (saved in i), with
                        // last arguments 0, 3 and 10.
                        if (((app.btl_chr_flg3[idx] & 0x10000000) == 0) || ((app.other_flg & 0x00000008) == 0))
                        {
                            i = cobj_ani_type[app.scr_hensu[(269 + idx)]];
                            btl_animation_req2(app, app.scr_hensu[(269 + idx)], 0x0B, 0.0f, 0, 0);
                            btl_animation_req2(app, app.scr_hensu[(269 + idx)], gameSystem.KEY_DIR_SC_UP, 0.0f, 0, 3);
                            btl_animation_req2(app, app.scr_hensu[(269 + idx)], i, 0.0f, 0, 10);
                        }
                    }
                    else
                    {
                        // An enemy counter clears bit 0x02 on the actor and uses btlemyTime 4, or
                        // 2 in auto battle.
                        app.btl_effect = gameSystem.KEY_DIR_6;
                        app.btl_chr_flg[app.btl_act_que_tbl[0]] &= ~0x02;

                        app.btlemyTime = 4;
                        if (app.btl_auto_flg)
                            app.btlemyTime = 2;

                        app.battle_efe_idx = (short)btl_nor_atk_efe_set(app, idx, (app.btl_act_que_tbl[0] + 1), 0);
                        string sts;
                        if (japan)
                        {
                            sts = String.Format("{0}の", emy_name_get(app, idx));
                            btl_msg_log_set(app, sts, "カウンター！", gameSystem.KEY_DIR_6);
                        }
                        else
                        {
                            sts = String.Format("{0} ", emy_name_get(app, idx));
                            btl_msg_log_set(app, sts, "countered!", gameSystem.KEY_DIR_6);
                        }

                        app.act_chr_idx = (short)idx;
                    }
                    app.btl_counter_use_idx = (short)idx; //カウンターコンボ表示用
                    return;
                }
            }
        }

        // This phase is reached only when no counter started. With datk_rand_get returning 25,
        // rolls 0 to 24 pass while other_flg lacks KEY_DIR_SHARP; living_chr_get(app, 1) must also
        // be nonzero.
        if (app.btl_chr_hp[idx] <= 0x00 || (app.btl_chr_flg[idx] & 0x00020000) != 0)
        {
            if ((app.other_flg & gameSystem.KEY_DIR_SHARP) == 0 && srnd(app) % 100 < datk_rand_get(app, app.btl_act_que_tbl[0]))
            {
                if (living_chr_get(app, 1) != 0)
                {
                    for (i = 0; i < app.tuigeki_tag_keep_idx; i++)
                    {
                        btl_chr_alpha_req_set(app, app.tuigeki_tag_keep[i], 0, gameSystem.KEY_DIR_7, 0);
                        btl_chr_scale_req_set2(app, app.tuigeki_tag_keep[i], 0, (app.btl_chr_scale[(int)app.tuigeki_tag_keep[i], 1] * 2), app.btl_chr_scale[(int)app.tuigeki_tag_keep[i], 2], gameSystem.KEY_DIR_7, 0);
                    }
                    // The stored target list is emptied after its fade and scale requests, so the
                    // next drain starts fresh.
                    app.tuigeki_tag_keep_idx = 0;
                    app.btl_chr_flg3[idx] |= gameSystem.KEY_DIR_18;

                    for (i = 0; i < app.btl_chr_max; i++)
                    {
                        app.dam_keep_tbl[i] = (short)(app.over_kill_num[i] = (app.renkei_atk_chr_idx[i] = 0));
                        app.btl_chr_flg2[i] &= ~0x00080000;
                    }

                    // btl_attack_dat_set runs after the per-character damage tables are zeroed.
                    // The counter bit 0x8 and the pending follow-up are then cleared.
                    btl_attack_dat_set(app);

                    app.other_flg |= gameSystem.KEY_DIR_18;
                    app.other_flg &= ~0x00000008;
                    app.atk_tuigeki_flg = false;
                    // A saved keep_Target takes over as idx. If that character is also down,
                    // fast_tag_set picks from the same side and Attack_Target comes from selUse,
                    // offset by btl_ply_max for enemies. nor_atk_tag_set makes the final choice.
                    if (app.keep_Target != -1)
                        idx = app.keep_Target;

                    app.atk_btl_wait = 0;
                    app.damage_wait = 0;
                    app.keep_Target = -1;
                    old_Target = idx;
                    if (app.btl_chr_hp[idx] <= 0 || ((app.btl_chr_flg[idx] & 0x00020000) != 0))
                    {
                        if (idx < app.btl_ply_max)
                        {
                            fast_tag_set(app, 0);
                            app.Attack_Target = (short)app.selUse;
                        }
                        else
                        {
                            fast_tag_set(app, 1);
                            app.Attack_Target = (short)(app.selUse + app.btl_ply_max);
                        }
                    }
                    app.btl_chr_flg[app.btl_act_que_tbl[0]] |= 0x00000002;
                    app.Attack_Target = (short)nor_atk_tag_set(app, app.btl_act_que_tbl[0], app.Attack_Target);
                }
            }
        }
    }

    /// <summary>
    /// Mode 0 means a reflected target plays no effect.
    /// </summary>
    private short btl_target_set(GameLib app, int idx)
    {
        return btl_target_set_sub(app, idx, 0);
    }

    /// <summary>
    /// Writes idx into the first free slot of btl_tag_set_tbl and returns idx, possibly redirected.
    /// If no slot is free, nothing is written and idx comes back unchanged.
    /// </summary>
    private short btl_target_set_sub(GameLib app, int idx, int mode)
    {
        int i, j;
        bool ref_flg = false;

        // Tested before any redirection, so the original target decides this flag.
        if ((idx >= app.btl_ply_max) && (app.btl_act_que_tbl[0] < app.btl_ply_max))
            app.emy_attack_flg = true;

        for (i = 0; i < 4000; i++)
        {
            if (app.btl_tag_set_tbl[i] == -1)
            {
                // Phases 7, 6 and KEY_DIR_8 skip both redirections.
                if ((app.btl_pha != 7) && (app.btl_pha != 6) && (app.btl_pha != gameSystem.KEY_DIR_8))
                {
                    if ((idx < app.btl_ply_max) && (idx != app.btl_act_que_tbl[0]))
                    {
                        if ((app.btl_com_dat == 9) || (app.btl_com_dat == 2) || (app.btl_com_dat == 1))
                        {
                            // For command 1, or a skill whose column 2 is under 10,
                            // btl_chr_kabau_get may return another player. kabau_set records the
                            // pair and that player becomes the target.
                            if ((app.btl_com_dat == 1) || (skill_data_tbl[app.skillIdxSta][2] < 10))
                            {
                                j = idx;
                                j = (short)btl_chr_kabau_get(app, j);
                                if ((j != -1) && (idx != j))
                                {
                                    kabau_set(app, idx, j);
                                    idx = j;
                                }
                            }
                        }
                    }

                    // A reflecting target other than the actor sends the hit back to the actor.
                    // Only a nonzero mode plays effect 73, and each reflect adds 5 to reflect_cnt.
                    if ((idx != app.btl_act_que_tbl[0]) && (reflect_chk(app, idx) != 0))
                    {
                        if (mode != 0)
                        {
                            efe_pos_set(app, idx, 0);
                            if (idx < app.btl_ply_max)
                                effect_request(73, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], (idx + 1), 0, btl_efe_size_get(app, idx), tag_pos_vec_get(app, idx), tag_pos_vec_get(app, idx));
                            else
                                effect_request(73, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], (idx + 1), 0, btl_efe_size_get(app, idx), tag_pos_vec_get(app, idx), tag_pos_vec_get(app, idx));
                        }
                        app.btl_ref_draw_time[idx] = 3;
                        idx = app.btl_act_que_tbl[0];
                        app.reflect_cnt += 5;
                        ref_flg = true;
                    }
                }

                app.btl_tag_set_tbl[i] = (short)idx;
                // tag_set_idx_max is one past the highest slot used: filling slot 3 raises it to
                // at least 4.
                if (app.tag_set_idx_max < i + 1)
                    app.tag_set_idx_max = (short)(i + 1);

                // The lowest (area - 5) % 3 wins. An area 8 target (0) replaces an area 6 one (1).
                if ((app.top_tag_idx == -1) || ((app.btl_chr_area[idx] - 5) % 3 < (app.btl_chr_area[app.top_tag_idx] - 5) % 3))
                    app.top_tag_idx = (sbyte)idx;

                break;
            }
        }

        return (short)idx;
    }

    /// <summary>
    /// Fills the table with -1, which btl_target_set_sub treats as free. emy_attack_flg is kept
    /// while btl_pha is 5.
    /// </summary>
    private void btl_target_reset(GameLib app)
    {
        app.reflect_cnt = 0;
        app.reflect_cnt_keep = 0;

        if (app.btl_pha != 5)
            app.emy_attack_flg = false;

        for (int i = 0; i < 4000; i++)
        {
            app.btl_tag_set_tbl[i] = -1;
        }
        app.tag_set_idx_max = 0;
        app.top_tag_idx = -1;
    }

    /// <summary>
    /// Mode 0 is passed to skl_target_set_sub.
    /// </summary>
    private void skl_target_set(GameLib app, int idx, int tag)
    {
        skl_target_set_sub(app, idx, tag, 0);
    }
}
