/*
 * Handles several battle actions and the end of a battle: an item used by the acting character at
 * btl_act_que_tbl[0], an escape attempt that plays out over repeated calls, and the reward tally
 * that opens the result screen. Small helpers reset event-battle state, map script character
 * numbers to battle slots, and look up per-skill effect and damage-draw timing tables. Every
 * method reads and writes shared state on the GameLib passed in. This includes btl_pha, which
 * these methods set to pick the next battle phase, the btl_chr_flg bit words, scr_hensu (script
 * variables holding the party list at 269 onward and per-character saved status) and sys_save
 * counters. Visual effects are requested only when sys_save[22] is 1 and auto battle is off.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;

public partial class gameSystem
{
    /// <summary>
    /// Sets up an item use by the actor at the head of the action queue. i_idx indexes
    /// have_item_list and tag picks the targets. Mode 0 uses the item as a skill, taking the skill
    /// index from column 4 of item_effect_no_tbl. Any other mode computes a heal amount into
    /// btl_damage_point. The method consumes one item, marks targets, requests effects, logs the
    /// item name and charges the actor.
    /// </summary>
    private void btl_item_use_dat_set(GameLib app, int i_idx, int mode, int tag)
    {
        // Moves the battle to phase 4. btl_escape_set also steers the battle through btl_pha,
        // using phases 5, 16 and 19.
        app.btl_com_dat = 3;
        app.btl_effect = 14;
        app.btl_pha = 4;
        // The use count saturates at 4, so a fifth or later item use in the battle still leaves it
        // at 4.
        app.btl_item_use_cnt++;
        if (app.btl_item_use_cnt > (sbyte)4)
        {
            app.btl_item_use_cnt = 4;
        }
        // When the last non-key item (id below 100) is used up, the owned-item list in scr_hensu is
        // rebuilt. have_item_list is left as it is, so later reads of have_item_list[i_idx] in this
        // method still see the used item.
        item_add(app, app.have_item_list[i_idx], -1);
        if (item_get(app, app.have_item_list[i_idx]) == 0 && app.have_item_list[i_idx] < (short)100)
        {
            have_item_list_reset(app);
        }
        // Sets bit 28 in the actor's flag word and leaves its other bits as they were.
        app.btl_chr_flg[app.btl_act_que_tbl[0]] |= 268435456;
        // btl_escape_set later reads moji_time when it derives its failure wait as moji_time - 1.
        app.moji_time = (sbyte)20;
        if (mode == 0)
        {
            // Restores the actor's stored colour at full alpha. btl_escape_set fades players by
            // passing an alpha below 1 to the same g3d_col_set_chr call.
            app.btl_chr_alpha[app.btl_act_que_tbl[0]] = 100;
            g3d_col_set_chr(app, (int)app.btl_act_que_tbl[0], (float)app.btl_chr_col[app.btl_act_que_tbl[0], 0], (float)app.btl_chr_col[app.btl_act_que_tbl[0], 1], (float)app.btl_chr_col[app.btl_act_que_tbl[0], 2], 1f, 0);
            // Only these items act as their skill (the skill-type check below).
            app.skillIdxSta = item_effect_no_tbl[(int)app.have_item_list[i_idx]][4];
        }
        else
        {
            // -1 stays as the result when none of the flag bits tested below is set.
            app.btl_damage_point = (short)-1;
            // Column 2 of item_effect_no_tbl is a flag word: bit 1 means HP and bit 2 means MP.
            // Both bits together select the combined table, and bit 29 selects a heal computed
            // from the actor's mind. Item 1 has flags 1, so it takes the HP branch.
            if ((item_effect_no_tbl[(int)app.have_item_list[i_idx]][2] & 1) != 0)
            {
                if ((item_effect_no_tbl[(int)app.have_item_list[i_idx]][2] & 2) != 0)
                {
                    // HP and MP together read row 1 of item_heal_hmp_add_tbl, indexed by
                    // item_dat_tbl's effect number minus 20, so effect number 20 reads the first
                    // entry.
                    app.btl_damage_point = item_heal_hmp_add_tbl[1][item_dat_tbl[(int)app.have_item_list[i_idx]][2] - 20];
                }
                else
                {
                    // HP only: effect number minus 1 indexes item_heal_hp_add_tbl. Effect number 1
                    // gives 30 and effect number 2 gives 999, and any other number falls outside
                    // the two-entry table.
                    app.btl_damage_point = item_heal_hp_add_tbl[item_dat_tbl[(int)app.have_item_list[i_idx]][2] - 1];
                }
            }
            else if ((item_effect_no_tbl[(int)app.have_item_list[i_idx]][2] & 2) != 0)
            {
                // MP only: item_heal_mp_add_tbl is indexed by effect number minus 12.
                app.btl_damage_point = item_heal_mp_add_tbl[item_dat_tbl[(int)app.have_item_list[i_idx]][2] - 12];
            }
            else if ((item_effect_no_tbl[(int)app.have_item_list[i_idx]][2] & 536870912) != 0)
            {
                // The heal scales with the actor's combined mind (btl_chr_mnd plus btl_chr_mnd2)
                // and with column 4 of the item row, passed as the skill value.
                app.btl_damage_point = heel_hp_damage_get(app, app.btl_chr_mnd[app.btl_act_que_tbl[0]] + app.btl_chr_mnd2[app.btl_act_que_tbl[0]], item_effect_no_tbl[(int)app.have_item_list[i_idx]][4], (int)app.btl_act_que_tbl[0]);
            }
        }
        // Targets are cleared and then rebuilt from tag and the item's target kind (column 1).
        // tag_req_wait_set then fills the per-target wait times that the effect loop below adds to
        // its base wait of 34.
        btl_target_reset(app);
        skl_target_set(app, tag, item_effect_no_tbl[(int)app.have_item_list[i_idx]][1]);
        tag_req_wait_set(app, tag);
        // The first chosen target becomes Attack_Target, which every hit of the multi-hit branch
        // below aims its damage at.
        app.Attack_Target = (sbyte)app.btl_tag_set_tbl[0];
        if (!app.btl_auto_flg && app.sys_save[22] == 1)
        {
            app.btl_acm_mov_wait = (sbyte)32;
        }
        // num2 and num3 are reused loop and result variables and carry nothing between the
        // branches below.
        int num2;
        int num3;
        // Only in mode 0, and only for skills of type 1 or 2 (column 2 of skill_data_tbl), does
        // the item behave as a multi-hit skill. Every other case draws one effect per chosen
        // target.
        if (mode == 0 && (skill_data_tbl[app.skillIdxSta][2] == 2 || skill_data_tbl[app.skillIdxSta][2] == 1))
        {
            // The hit count comes from skl_atk_num_get, which is given the actor's displayed HP
            // and SP.
            int num4 = skl_atk_num_get(app, app.skillIdxSta, (int)app.btl_chr_hp_write[app.btl_act_que_tbl[0]], (int)get_btl_chr_sp_write(app, (int)app.btl_act_que_tbl[0]), 0, (int)app.btl_act_que_tbl[0]);
            efe_pos_set(app, (int)app.Attack_Target, 0);
            for (num2 = 0; num2 < num4; num2++)
            {
                if (!app.btl_auto_flg && app.sys_save[22] == 1)
                {
                    // Hits are spaced 5 frames apart. Hit n requests its effect at wait 34 + 5n
                    // and its damage draw at 35 + 5n, so the third hit (n = 2) uses 44 and 45.
                    app.battle_efe_idx = (short)effect_request(item_effect_no_tbl[(int)app.have_item_list[i_idx]][0], (int)app.efe_pos[0], (int)app.efe_pos[1], (int)app.efe_pos[2], (int)app.btl_tag_set_tbl[num2] + 1, 34 + num2 * 5, btl_efe_size_get(app, (int)app.btl_tag_set_tbl[num2]), tag_pos_vec_get(app, (int)app.btl_act_que_tbl[0]), tag_pos_vec_get(app, (int)app.Attack_Target));
                }
                // A damage of 1 is passed negated, as -1, to dam_draw_req_sub, and whatever that
                // returns replaces btl_damage_point.
                app.btl_damage_point = 1;
                app.btl_damage_point = dam_draw_req_sub(app, (int)app.Attack_Target, (int)app.btl_damage_point * -1, 35 + num2 * 5, 26);
                if (!app.btl_auto_flg && app.sys_save[22] == 1)
                {
                    app.skl_effect_on = true;
                    app.ambient_light_chg_tim = (sbyte)10;
                }
                // dam_draw_position cycles through 0 to 6, moving one step per hit, so the eighth
                // hit reuses slot 0.
                app.dam_draw_position += 1;
                if (app.dam_draw_position >= (sbyte)7)
                {
                    app.dam_draw_position = (sbyte)0;
                }
            }
        }
        else if (app.sys_save[22] == 1 && !app.btl_auto_flg)
        {
            for (num2 = 0; num2 < (int)app.tag_set_idx_max; num2++)
            {
                // Slots holding -1 in btl_tag_set_tbl have no target and get no effect.
                if (app.btl_tag_set_tbl[num2] != (sbyte)-1)
                {
                    // efe_pos is zeroed before efe_pos_set fills it for this target, so no
                    // coordinates carry over from the previous target.
                    app.efe_pos[0] = 0;
                    app.efe_pos[1] = 0;
                    app.efe_pos[2] = 0;
                    efe_pos_set(app, (int)app.btl_tag_set_tbl[num2], 0);
                    num3 = effect_request(item_effect_no_tbl[(int)app.have_item_list[i_idx]][0], (int)app.efe_pos[0], (int)app.efe_pos[1], (int)app.efe_pos[2], (int)app.btl_tag_set_tbl[num2] + 1, 34 + (int)app.btl_req_wait_time[app.btl_tag_set_tbl[num2]], btl_efe_size_get(app, (int)app.btl_tag_set_tbl[num2]), tag_pos_vec_get(app, (int)app.btl_act_que_tbl[0]), tag_pos_vec_get(app, (int)app.btl_tag_set_tbl[num2]));
                    // effect_request returning -1 leaves battle_efe_idx at the last successful
                    // request.
                    if (num3 != -1)
                    {
                        app.battle_efe_idx = (short)num3;
                    }
                    app.skl_effect_on = true;
                    app.ambient_light_chg_tim = (sbyte)10;
                }
            }
            app.not_flip_cnt = (sbyte)3;
        }
        // The japan switch picks the Japanese or English item-name table for the battle log.
        if (gameSystem.japan)
        {
            btl_msg_log_set(app, gameSystem.item_nam_tbl[(int)app.have_item_list[i_idx]], string.Empty, -1);
        }
        else
        {
            btl_msg_log_set(app, gameSystem.e_item_nam_tbl[(int)app.have_item_list[i_idx]], string.Empty, -1);
        }
        ply_charge(app, (int)app.btl_act_que_tbl[0], 2);
        // A nonzero result from mission check 8 marks the battle mission as succeeded.
        if (btl_mission_end_chk(app, 8, 0) != 0)
        {
            app.btl_mission_success_flg = 1;
        }
    }

    /// <summary>
    /// Returns the chant effect number for a party slot: 122 plus the character number stored in
    /// scr_hensu[269 + slot]. Slot 1 holding character 3 gives 125. Indices at or past btl_ply_max,
    /// which are enemies, give -1.
    /// </summary>
    private int get_eishou_efe(GameLib app, int chr_idx)
    {
        int result = -1;
        if (chr_idx < (int)app.btl_ply_max)
        {
            result = 122 + (int)app.scr_hensu[269 + chr_idx];
        }
        return result;
    }

    /// <summary>
    /// Runs an escape across several calls. While the actor's flags have neither bit 8 (fled) nor
    /// bit 16 (cut off), mask 24, the call decides the outcome and sets one of those bits along
    /// with a wait in btlaniTime. Each later call counts btlaniTime down, fades the fleeing party,
    /// and at zero selects the next phase. Mode 0 is the player's own escape, with messages,
    /// movement and fade. Any other mode skips those and sets phase 16 right away.
    /// </summary>
    private void btl_escape_set(GameLib app, int mode)
    {
        int num;
        if ((app.btl_chr_flg[app.btl_act_que_tbl[0]] & 24) == 0)
        {
            num = (int)app.btl_ply_max;
            int num2 = 0;
            int num3;
            for (; num < (int)app.btl_chr_max; num++)
            {
                // Effective agility is base plus flat bonus plus base times the summed percent
                // bonuses over 100. Agility 40 with a 25% bonus gives 40 + 0 + 10 = 50.
                num3 = app.btl_chr_agl[num] + app.btl_chr_agl2[num] + app.btl_chr_agl[num] * (app.btl_chr_add_agl[num] + app.btl_chr_add_agl2[num]) / 100;
                num2 += num3;
            }
            // The first loop covers enemy slots from btl_ply_max up to btl_chr_max, so this is the
            // average enemy agility. num5 below is the party average.
            num2 /= (int)app.btl_emy_max;
            int num4 = 50;
            num = 0;
            int num5 = 0;
            for (; num < (int)app.btl_ply_max; num++)
            {
                num3 = app.btl_chr_agl[num] + app.btl_chr_agl2[num] + app.btl_chr_agl[num] * (app.btl_chr_add_agl[num] + app.btl_chr_add_agl2[num]) / 100;
                num5 += num3;
            }
            num5 /= (int)app.btl_ply_max;
            // The escape chance in percent is 50 minus twice the amount by which enemies are
            // faster, clamped to 1..100. An enemy average of 60 against a party average of 50
            // gives 50 - 20 = 30.
            num4 -= (num2 - num5) * 2;
            if (num4 <= 0)
            {
                num4 = 1;
            }
            else if (num4 > 100)
            {
                num4 = 100;
            }
            num2 = 0;
            // num2 is reused here as a flag set when the current battle group in scr_hensu[317] is
            // listed in eve_btl_esc_tbl. With the table empty, the flag stays 0.
            for (num = 0; num < eve_btl_esc_tbl.Length; num++)
            {
                if (eve_btl_esc_tbl[num] == app.scr_hensu[317])
                {
                    num2 = 1;
                    break;
                }
            }
            // The roll runs 0 to 99 and the chance must exceed it, so a chance of 30 succeeds on
            // rolls 0 to 29. Escape is also forced by skill column 8 equal to 49, by equipment
            // check 347 on any character, by sensei_flg on the actor's first turn, or by a listed
            // battle group.
            num = srnd(app) % 100;
            if (num4 > num || skill_data_tbl[app.skillIdxSta][8] == 49 || all_chr_soubi_chk(app, 347, 0) != 0 || (app.sensei_flg && app.btl_chr_turn[(int)app.btl_act_que_tbl[0]] == 1) || num2 != 0)
            {
                // A successful roll ends the battle only when btl_esc_flg is set, mode is nonzero,
                // or scr_flg[142] is 2. Otherwise it is reported the same way as a failed roll.
                if (app.btl_esc_flg || mode != 0 || app.scr_flg[142] == 2)
                {
                    // Fleeing forfeits all rewards: monster count, experience, gold, bonuses and
                    // dropped items are all zeroed.
                    app.btl_mst_max = 0;
                    app.btl_get_hunter_exp = 0;
                    app.btl_get_exp = 0;
                    app.btl_get_gold = 0;
                    app.get_item_cnt = 0;
                    app.btl_get_exp_bonus = (app.btl_get_gold_bonus = (app.btl_get_skill_point_bonus = 0));
                    num = 0;
                    string str;
                    for (; num < (int)app.btl_chr_max; num++)
                    {
                        // Flags are cleared for the character at queue position num, but status is
                        // saved for battle slot num. Both loops cover btl_chr_max entries.
                        // btl_chr_flg2 keeps only the bits in mask 155190276.
                        int num6 = app.btl_act_que_tbl[num];
                        app.btl_chr_flg[num6] = 0;
                        app.btl_chr_flg2[num6] &= 155190276;
                        if (num < (int)app.btl_ply_max)
                        {
                            num3 = (int)app.scr_hensu[269 + num];
                            // Status bits 512, 1024, 16384 and 32768 (together 50688) are carried
                            // into the character's saved status at scr_hensu[1040 + character].
                            // The remaining counters of each set status go to their own blocks at
                            // 832, 824, 1029 and 1021, read from counter slots 1, 2, 31 and 38.
                            app.scr_hensu[1040 + num3] = (short)(app.btl_chr_stat[num] & 50688);
                            if ((app.btl_chr_stat[num] & 512) != 0)
                            {
                                app.scr_hensu[832 + num3] = (short)app.btl_chr_stat_counter[num][1];
                            }
                            if ((app.btl_chr_stat[num] & 1024) != 0)
                            {
                                app.scr_hensu[824 + num3] = (short)app.btl_chr_stat_counter[num][2];
                            }
                            if ((app.btl_chr_stat[num] & 16384) != 0)
                            {
                                app.scr_hensu[1029 + num3] = (short)app.btl_chr_stat_counter[num][31];
                            }
                            if ((app.btl_chr_stat[num] & 32768) != 0)
                            {
                                app.scr_hensu[1021 + num3] = (short)app.btl_chr_stat_counter[num][38];
                            }
                            // In mode 0, each living party member with a scene object walks 1 unit
                            // toward -x. A member facing the other way (btl_chr_vector 0) is first
                            // turned by negating its x scale and setting vector 1.
                            if (app.btl_chr_hp[num] > 0 && GSYS.cobj_data_obj[(int)app.scr_hensu[269 + num]] != null && mode == 0)
                            {
                                Vector3 vector = GSYS.cobj_data_obj[(int)app.scr_hensu[269 + num]].transform.position;
                                vector.x -= 1f;
                                if (app.btl_chr_hp[num] > 0 && app.btl_chr_vector[num] == 0)
                                {
                                    app.btl_chr_vector[num] = 1;
                                    M_postScale(app.scr_hensu[269 + num], app.btl_chr_scale[num, 0] * -1f, app.btl_chr_scale[num, 1], app.btl_chr_scale[num, 2]);
                                }
                                btl_chr_trans_req_set(app, num, vector, 20f, 10, 0);
                            }
                            if (app.limit_efe_obj_id[num] != null)
                            {
                                g3d_del_req(app.limit_efe_obj_id[num]);
                            }
                        }
                    }
                    // Bit 8 on the actor marks a completed escape. The later countdown calls test
                    // it to decide on the fade and on phase 16.
                    app.btl_chr_flg[app.btl_act_que_tbl[0]] |= 8;
                    if (mode == 0)
                    {
                        if (gameSystem.japan)
                        {
                            // With more than one party member, the message names the actor as
                            // leading the whole party.
                            if (app.btl_ply_max != 1)
                            {
                                str = string.Format("{0}たちは", get_chr_name(app, app.scr_hensu[269 + app.btl_act_que_tbl[0]]));
                            }
                            else
                            {
                                str = string.Format("{0}は", get_chr_name(app, app.scr_hensu[269 + app.btl_act_que_tbl[0]]));
                            }
                            btl_msg_log_set(app, str, "逃げ出した", 30);
                        }
                        else
                        {
                            if (app.btl_ply_max != 1)
                            {
                                str = string.Format("{0} and party", get_chr_name(app, app.scr_hensu[269 + app.btl_act_que_tbl[0]]));
                            }
                            else
                            {
                                str = string.Format("{0}", get_chr_name(app, app.scr_hensu[269 + app.btl_act_que_tbl[0]]));
                            }
                            btl_msg_log_set(app, str, " fled!", 30);
                        }
                    }
                    // All effects are reset and battle_flg is cleared with ply_escape_flg set.
                    // When scr_flg[142] is 2, scr_flg[38] is also set to 1.
                    efe_all_reset(0, 0);
                    app.sftKeyChg = 0;
                    app.sftKeyChg2 = 0;
                    app.battle_flg = false;
                    app.ply_escape_flg = true;
                    if (app.scr_flg[142] == 2)
                    {
                        app.scr_flg[38] = 1;
                    }
                }
                else
                {
                    app.btlaniTime = 0;
                    app.sftKeyChg = 0;
                    app.sftKeyChg2 = 0;
                    // Bit 16 marks being cut off. When the countdown ends, this sends the battle
                    // to phase 5 instead of 16.
                    app.btl_chr_flg[app.btl_act_que_tbl[0]] |= 16;
                    if (gameSystem.japan)
                    {
                        btl_msg_log_set(app, string.Empty, "まわりこまれた！", 30);
                    }
                    else
                    {
                        btl_msg_log_set(app, string.Empty, "Cut off in escape!", 30);
                    }
                }
            }
            else
            {
                app.btlaniTime = 0;
                app.sftKeyChg = 0;
                app.sftKeyChg2 = 0;
                app.btl_chr_flg[app.btl_act_que_tbl[0]] |= 16;
                if (gameSystem.japan)
                {
                    btl_msg_log_set(app, string.Empty, "まわりこまれた！", 30);
                }
                else
                {
                    btl_msg_log_set(app, string.Empty, "Cut off in escape!", 30);
                }
            }
            // In mode 0, a flight waits 24 frames and a failure waits one frame less than the
            // current moji_time. Other modes jump straight to phase 16. moji_time is then made
            // equal to btlaniTime.
            if (mode == 0)
            {
                if ((app.btl_chr_flg[app.btl_act_que_tbl[0]] & 8) != 0)
                {
                    app.btlaniTime = (sbyte)24;
                }
                else
                {
                    app.btlaniTime = (sbyte)(app.moji_time - 1);
                }
            }
            else
            {
                app.btl_pha = 16;
            }
            app.moji_time = app.btlaniTime;
        }
        else
        {
            // This is a countdown call. Reaching zero selects phase 16, or phase 5 if the actor
            // was cut off. In that case bits 16 and 4 are cleared (masks -17 and -5) so the next
            // escape attempt starts fresh.
            app.btlaniTime -= 1;
            if (app.btlaniTime <= 0)
            {
                app.btlaniTime = 0;
                app.btl_pha = 16;
                if ((app.btl_chr_flg[app.btl_act_que_tbl[0]] & 16) != 0)
                {
                    app.btl_pha = 5;
                    app.btl_chr_flg[app.btl_act_que_tbl[0]] &= -17;
                    app.btl_chr_flg[app.btl_act_que_tbl[0]] &= -5;
                }
            }
            if ((app.btl_chr_flg[app.btl_act_que_tbl[0]] & 8) != 0 && mode == 0)
            {
                // Alpha is 1 - (24 - t) * 2 / 24, with t the remaining frames, clamped at 0. With
                // t at 18 the alpha is 0.5. It reaches 0 at t = 12, so the party stays invisible
                // for the last 12 frames.
                float num7 = 1f - 0.041666668f * (float)((24 - (int)app.btlaniTime) * 2);
                if (num7 < 0f)
                {
                    num7 = 0f;
                }
                num = 0;
                for (; num < (int)app.btl_ply_max; num++)
                {
                    g3d_col_set_chr(app, num, app.btl_chr_col[num, 0], app.btl_chr_col[num, 1], app.btl_chr_col[num, 2], num7, 0);
                }
            }
        }
    }

    /// <summary>
    /// Computes the battle rewards and opens the result phase (19). Base and bonus experience, gold
    /// and skill points are combined in long arithmetic through passive, rate, debug, equipment,
    /// weapon and item multipliers, capped after each stage, and stored back. The method then saves
    /// party status, grants dropped items and gold, and advances the sys_save counters behind
    /// result tips, periodic reward items and the advert counter.
    /// </summary>
    private void btl_pha_result_ini_set(GameLib app)
    {
        int num;
        int num2;
        long num3 = (long)app.btl_get_exp;
        long num4 = (long)app.btl_get_exp_bonus;
        long num5 = (long)app.btl_get_gold;
        long num6 = (long)app.btl_get_gold_bonus;
        long num7 = (long)app.btl_get_skill_point;
        long num8 = (long)app.btl_get_skill_point_bonus;
        num2 = 0;
        // Passive 27 on each living member adds a gold percentage. Two members with 10 each give
        // 20%, so 1000 base gold gains 200. Both base gold and bonus gold receive the increase.
        for (num = 0; num < (int)app.btl_ply_max; num++)
        {
            if (app.btl_chr_hp[num] > 0 && job_passive_chk(app, num, 27) != 0)
            {
                num2 += job_passive_num(app, num, 27);
            }
        }
        num5 += app.btl_get_gold * (long)num2 / 100L;
        num6 += app.btl_get_gold_bonus * (long)num2 / 100L;
        app.sftKeyChg = 0;
        app.sftKeyChg2 = 0;
        app.btl_pha = 19;
        btl_eve_work_init(app);
        // The rate multiplier is the sum of both rates minus one, truncated to int. Rates of 1 and
        // 1 leave experience as it is, and 2 and 1 double it.
        num3 *= (long)((int)(app.get_exp_late + app.get_exp_late2 - 1));
        num5 *= (long)((int)(app.get_gold_late + app.get_gold_late2 - 1));
        // Each debug setting multiplies by its value plus one, so a setting of 0 changes nothing.
        num3 *= (long)((int)app.debExpFlg + 1);
        num7 *= (long)((int)app.debSklExpFlg + 1);
        num5 *= (long)((int)app.debGldNum + 1);
        // Experience and gold are capped at 9,999,999 and skill points at 9,999. The caps are
        // applied again after each later stage, which keeps the final int casts in range.
        if (num3 > 9999999L)
        {
            num3 = 9999999L;
        }
        if (num5 > 9999999L)
        {
            num5 = 9999999L;
        }
        if (num7 > 9999L)
        {
            num7 = 9999L;
        }
        // These flags add the full base amount to the bonus, doubling the total shown.
        if (app.btl_exp_up_flg)
        {
            num4 += num3;
        }
        if (app.btl_gold_up_flg)
        {
            num6 += num5;
        }
        if (app.taihou_bonus_gold > 0L)
        {
            num6 += num5 * app.taihou_bonus_gold / 100L;
        }
        if (app.taihou_bonus_exp > 0L)
        {
            num4 += num3 * app.taihou_bonus_exp / 100L;
        }
        for (num = 0; num < (int)app.btl_ply_max; num++)
        {
            if (app.btl_chr_hp[num] > 0)
            {
                // For each living member, the weapon found through scr_hensu[1694 + character]
                // supplies percent bonuses: parameter 9 for experience, 10 for skill points and 11
                // for gold. -1 means the weapon has no such parameter.
                long wep_param_chk = get_wep_param_chk(app, (int)app.scr_hensu[1694 + (int)app.scr_hensu[269 + num]], 9);
                if (wep_param_chk != -1L)
                {
                    num4 += num3 * (long)((int)wep_param_chk) / 100L;
                }
                wep_param_chk = get_wep_param_chk(app, (int)app.scr_hensu[1694 + (int)app.scr_hensu[269 + num]], 10);
                if (wep_param_chk != -1L)
                {
                    num8 += num7 * (long)((int)wep_param_chk) / 100L;
                }
                wep_param_chk = get_wep_param_chk(app, (int)app.scr_hensu[1694 + (int)app.scr_hensu[269 + num]], 11);
                if (wep_param_chk != -1L)
                {
                    num6 += num5 * (long)((int)wep_param_chk) / 100L;
                }
                // Equipment effect 133 gives extra skill experience. For each of the 453 skills
                // whose bit (skill + 1) is set in the member's 32-word field at 3229 + character *
                // 32, bskill_exp_add runs as many times as the effect value. num2 is reused here
                // as the skill index.
                wep_param_chk = (long)soubi_kouka_chk(app, num, 133);
                if (wep_param_chk != 0L)
                {
                    for (num2 = 0; num2 < 453; num2++)
                    {
                        if (sint_bit_get(app, app.scr_hensu, 3229 + (int)app.scr_hensu[269 + num] * 32, 32, num2 + 1) != 0)
                        {
                            for (int i = 0; i < (int)wep_param_chk; i++)
                            {
                                bskill_exp_add(app, num, num2);
                            }
                        }
                    }
                }
            }
        }
        if (num3 > 9999999L)
        {
            num3 = 9999999L;
        }
        if (num5 > 9999999L)
        {
            num5 = 9999999L;
        }
        if (num4 > 9999999L)
        {
            num4 = 9999999L;
        }
        if (num8 > 9999L)
        {
            num8 = 9999L;
        }
        if (num6 > 9999999L)
        {
            num6 = 9999999L;
        }
        // Party-wide equipment effects 42, 44 and 43 add percentages of base experience, skill
        // points and gold to the bonuses.
        long wep_param_chk2 = (long)soubi_kouka_chk(app, -1, 42);
        if (wep_param_chk2 != 0L)
        {
            num4 += num3 * wep_param_chk2 / 100L;
        }
        wep_param_chk2 = (long)soubi_kouka_chk(app, -1, 44);
        if (wep_param_chk2 != -1L)
        {
            num8 += num7 * wep_param_chk2 / 100L;
        }
        wep_param_chk2 = (long)soubi_kouka_chk(app, -1, 43);
        if (wep_param_chk2 != -1L)
        {
            num6 += num5 * wep_param_chk2 / 100L;
        }
        if (num3 > 9999999L)
        {
            num3 = 9999999L;
        }
        if (num5 > 9999999L)
        {
            num5 = 9999999L;
        }
        if (num4 > 9999999L)
        {
            num4 = 9999999L;
        }
        if (num8 > 9999L)
        {
            num8 = 9999L;
        }
        if (num6 > 9999999L)
        {
            num6 = 9999999L;
        }
        // Owning n of item 470 adds n times the bonus plus n times the base to the experience
        // bonus. With base 100, bonus 50 and n of 1, the bonus becomes 50 + 50 + 100 = 200. Item
        // 471 does the same for gold.
        if (get_have_item_num(app, 470, 1, 0) > 0)
        {
            num4 += num4 * get_have_item_num(app, 470, 1, 0);
            num4 += num3 * get_have_item_num(app, 470, 1, 0);
        }
        if (get_have_item_num(app, 471, 1, 0) > 0)
        {
            num6 += num6 * get_have_item_num(app, 471, 1, 0);
            num6 += num5 * get_have_item_num(app, 471, 1, 0);
        }
        if (num3 > 9999999L)
        {
            num3 = 9999999L;
        }
        if (num5 > 9999999L)
        {
            num5 = 9999999L;
        }
        if (num7 >= 9999L)
        {
            num7 = 9999L;
        }
        if (num4 > 9999999L)
        {
            num4 = 9999999L;
        }
        if (num6 > 9999999L)
        {
            num6 = 9999999L;
        }
        if (num8 >= 9999L)
        {
            num8 = 9999L;
        }
        app.btl_get_exp = (int)num3;
        app.btl_get_exp_bonus = (int)num4;
        app.btl_get_gold = (int)num5;
        app.btl_get_gold_bonus = (int)num6;
        app.btl_get_skill_point = (int)num7;
        app.btl_get_skill_point_bonus = (int)num8;
        num = 0;
        // Counts how many times experience reaches twice a power of ten (20, 200, 2000, 20000), up
        // to 4. loop_exp_point is then 8 * (k - 1) * k + 6. 500 experience gives k = 2 and 22,
        // while anything under 200 gives 6.
        int num9 = 10;
        while (num < 4 && num3 / (long)(num9 * 2) != 0L)
        {
            num++;
            num9 *= 10;
        }
        app.loop_exp_point = (short)(8 * (num - 1) * num + 6);
        // Walks all six party entries at scr_hensu[269..274], where -1 marks an empty entry.
        // Status is saved only for members who were in battle. Any member for whom sint_get2 over
        // 394 and 1115 is positive has a negative value at 746 + character * 2 raised to 0.
        for (num = 0; num < 6; num++)
        {
            int num10 = (int)app.scr_hensu[269 + num];
            if (num10 != -1)
            {
                if (num < (int)app.btl_ply_max)
                {
                    app.scr_hensu[1040 + num10] = (short)(app.btl_chr_stat[num] & 50688);
                    if ((app.btl_chr_stat[num] & 512) != 0)
                    {
                        app.scr_hensu[832 + num10] = (short)app.btl_chr_stat_counter[num][1];
                    }
                    if ((app.btl_chr_stat[num] & 1024) != 0)
                    {
                        app.scr_hensu[824 + num10] = (short)app.btl_chr_stat_counter[num][2];
                    }
                    if ((app.btl_chr_stat[num] & 16384) != 0)
                    {
                        app.scr_hensu[1029 + num10] = (short)app.btl_chr_stat_counter[num][31];
                    }
                    if ((app.btl_chr_stat[num] & 32768) != 0)
                    {
                        app.scr_hensu[1021 + num10] = (short)app.btl_chr_stat_counter[num][38];
                    }
                }
                if (sint_get2(app, app.scr_hensu, 394 + num10, 1115 + num10) > 0)
                {
                    if (sint_get(app, app.scr_hensu, 746 + num10 * 2) < 0)
                    {
                        sint_set(app, app.scr_hensu, 746 + num10 * 2, 0);
                    }
                }
            }
        }
        for (num = 0; num < (int)app.get_item_cnt; num++)
        {
            if (app.getItem[num] >= 0)
            {
                // Ids of 3000 and above are growth boards, built from id - 3000. If 100 or more
                // boards existed before this one was built, the sign bit (-32768) is set on its
                // getWepSetIdx entry.
                if (app.getItem[num] >= 3000)
                {
                    try
                    {
                        num9 = GetBoardNum(app);
                        app.getWepSetIdx[num] = (short)CreateGrowthBoard(app, app.getItem[num] - 3000, false);
                        if (num9 >= 100)
                        {
                            app.getWepSetIdx[num] |= -32768;
                        }
                    }
                    catch (Exception)
                    {
                        // If board creation throws, the entry becomes item 0, which is then
                        // granted like an ordinary item.
                        app.getItem[num] = 0;
                        if (get_have_item_num(app, (int)app.getItem[num], 0, 0) < 99)
                        {
                            item_chk(app, (int)app.getItem[num], 1);
                        }
                    }
                }
                else if (get_have_item_num(app, (int)app.getItem[num], 0, 0) < 99)
                {
                    item_chk(app, (int)app.getItem[num], 1);
                }
            }
        }
        // Gold is added after the reward values have been written back, so the capped amounts are
        // what the player receives.
        hen_gold_add(app, app.btl_get_gold);
        hen_gold_add(app, app.btl_get_gold_bonus);
        app.eat_gem_no = 0;
        app.genCnt = 0;
        app.result_phase = 0;
        app.btl_result_flg = true;
        app.btlaniTime2 = 0;
        app.kakin_makechisiki_flg = false;
        // sys_save[81] counts results. Every sixth result shows a randomly chosen tip from
        // result_kmame_chishiki and resets the count. Other results step sys_save[89] through
        // result_mame_chishiki. Each array holds one pair, so both indices are always 0.
        app.sys_save[81] += 1;
        if (app.sys_save[81] == 6)
        {
            app.kakin_makechisiki_flg = true;
            app.sys_save[81] = 0;
            app.kakin_mamechisiki_idx = (sbyte)(srnd(app) % (result_kmame_chishiki.Length / 2));
        }
        else
        {
            app.mamechisiki_idx = app.sys_save[89];
            app.sys_save[89] += 1;
            if (app.sys_save[89] >= result_mame_chishiki.Length / 2)
            {
                app.sys_save[89] = 0;
            }
        }
        // This block runs only when btl_short_cut_num is below 16 and scr_flg[142] is not 2.
        if (app.btl_short_cut_num < 16 && app.scr_flg[142] != 2)
        {
            // Every third such battle adds 1 to kakin_hensu[0], capped at 99999, saves the array
            // and appends item 98 to the shown drops. That item is appended after the grant loop
            // above, so item_chk is not called for it here.
            app.sys_save[52] += 1;
            if (app.sys_save[52] >= 3)
            {
                app.sys_save[52] = 0;
                sint_add(app, app.kakin_hensu, 0, 1);
                if (sint_get(app, app.kakin_hensu, 0) >= 99999)
                {
                    sint_set(app, app.kakin_hensu, 0, 99999);
                }
                data_idx_save_short(app, app.kakin_hensu, 6, 0, app.kakin_hensu.Length);
                kakin_point_update(app);
                app.getItem[app.get_item_cnt++] = 98;
            }
            // Every sixth such battle appends item 479 and grants it if fewer than 99 are held.
            app.sys_save[69] += 1;
            if (app.sys_save[69] >= 6)
            {
                app.getItem[(int)app.get_item_cnt] = 479;
                app.sys_save[69] = 0;
                if (get_have_item_num(app, (int)app.getItem[(int)app.get_item_cnt], 0, 0) < 99)
                {
                    item_chk(app, (int)app.getItem[(int)app.get_item_cnt], 1);
                }
                app.get_item_cnt += 1;
            }
            // When sys_save[70] is nonzero and the battle group is not listed in
            // ad_cancel_btl_tbl, btl_admob_cnt steps through 0 to 3. The loop leaves num at the
            // table length when nothing matches.
            if (app.sys_save[70] != 0)
            {
                for (num = 0; num < ad_cancel_btl_tbl.Length; num++)
                {
                    if (app.scr_hensu[317] == (int)ad_cancel_btl_tbl[num])
                    {
                        break;
                    }
                }
                if (num >= ad_cancel_btl_tbl.Length)
                {
                    app.btl_admob_cnt += 1;
                    if (app.btl_admob_cnt >= 4)
                    {
                        app.btl_admob_cnt = 0;
                    }
                }
            }
        }
    }

    private void btl_rank_achivement_chk(GameLib app, int rank)
    {
    }

    /// <summary>
    /// Clears event-battle work values: last-battle and tutorial flags, the tactics lock, the blink
    /// counter and flag, the status display flag, and the effect and queue-swap locks. It also
    /// reinitialises queued character positions. btl_pha_result_ini_set calls it when entering the
    /// result phase.
    /// </summary>
    private void btl_eve_work_init(GameLib app)
    {
        app.btl_last_flg = (app.btl_tut_flg = 0);
        app.scr_btl_sakusen_lock = 0;
        app.unipar_tenmetu_cnt = (app.unipar_tenmetu_flg = 0);
        app.gpst_disp_flg = 0;
        btl_que_chr_pos_ini_init(app);
        app.efe_tame_lock = (app.que_irekae_lock = 0);
    }

    /// <summary>
    /// Resets the scripted battle wait conditions. Its four wait slots are zeroed with label -1,
    /// the target and end-character values become -1, and all 12 per-character skill selections
    /// become -1.
    /// </summary>
    private void btl_wait_jyoken_reset(GameLib app)
    {
        app.scr_btl_wait_idx = -1;
        for (int i = 0; i < 4; i++)
        {
            app.scr_btl_wait[i] = 0;
            app.scr_btl_wait_chr[i] = 0;
            app.scr_btl_wait_dat[i] = 0;
            app.scr_btl_wait_label[i] = -1;
        }
        app.btl_skl_use_select = -1;
        app.btl_chr_no_death = 0;
        app.btl_chr_one_death = 0;
        app.btl_end_chr = -1;
        app.btl_eve_target = -1;
        app.btl_menu_sel_chr = 0;
        for (int i = 0; i < 12; i++)
        {
            app.toki_btl_skl_use_select[i] = -1;
        }
    }

    /// <summary>
    /// Converts a script character number to a battle slot. Numbers from 220 up count past the
    /// filled party entries, so with three members 221 gives slot 4. Numbers 210 to 219 give the
    /// slot holding character number - 210, or 0 if it is not in the first four entries. Anything
    /// below 210 gives 0.
    /// </summary>
    private int btl_chr_idx_get(GameLib app, int num)
    {
        int result = 0;
        if (num >= 220)
        {
            int i = 0;
            for (; i < 4; i++)
            {
                if (app.scr_hensu[269 + i] < 0)
                {
                    break;
                }
            }
            result = i + (num - 220);
        }
        else if (num >= 210)
        {
            int num2 = num - 210;

            int i = 0;
            while (i < 4)
            {
                if (app.scr_hensu[269 + i] == num2)
                {
                    result = (short)i;
                    break;
                }
                i++;
            }
            if (i >= 4)
            {
                result = 0;
            }
        }
        return result;
    }

    /// <summary>
    /// Returns 1 only when idx is an enemy slot whose monster number appears in non_jaaku_mon_tbl,
    /// and 0 for party slots or unlisted monsters.
    /// </summary>
    private int non_jaaku_mon_chk(GameLib app, int idx)
    {
        int num = 0;
        if (idx >= (int)app.btl_ply_max)
        {
            int num2 = non_jaaku_mon_tbl.Length;
            for (int i = 0; i < num2; i++)
            {
                if (non_jaaku_mon_tbl[i] == app.btl_emy_no[idx - (int)app.btl_ply_max])
                {
                    num = 1;
                    break;
                }
            }
        }
        return num;
    }

    /// <summary>
    /// Requests the per-hit effect for the current skill (skillIdxSta) on target tag, plus a
    /// closing effect on the last hit (atk_num equal to max_atk_num - 1). Only the first matching
    /// row of each table is used.
    /// </summary>
    private void skl_ran_efe_req(GameLib app, int wait, int tag, int atk_num, int max_atk_num)
    {
        if (!app.btl_auto_flg && app.sys_save[22] == 1)
        {
            // The effect size stays 1 unless the skill index is below 60 or at least 453, in which
            // case it follows the target's size. The closing effect always uses the target's size.
            float num2 = 1f;
            int actor = (int)app.btl_act_que_tbl[0];
            app.effect_set_flg = true;
            efe_pos_set(app, tag, 0);

            int num = ran_efe_draw_tbl.Length;
            for (int i = 0; i < num; i++)
            {
                if (ran_efe_draw_tbl[i][0] == app.skillIdxSta)
                {
                    if (app.skillIdxSta < 60 || app.skillIdxSta >= 453)
                    {
                        num2 = (float)btl_efe_size_get(app, tag);
                    }
                    int wait2;
                    // Wait mode 1 subtracts the row's offset from wait as frames. Any other mode
                    // converts frames to a negative value scaled by 100/30. Wait 40 with offset 10
                    // gives 30 * 100 / 30 = 100, sent as -100.
                    if (ran_efe_draw_tbl[i][3] == 1)
                    {
                        wait2 = wait - ran_efe_draw_tbl[i][2];
                    }
                    else
                    {
                        wait2 = (wait - ran_efe_draw_tbl[i][2]) * 100 / 30 * -1;
                    }
                    app.battle_efe_idx = (short)effect_request(ran_efe_draw_tbl[i][1], (int)app.efe_pos[0], (int)app.efe_pos[1], (int)app.efe_pos[2], tag + 1, wait2, num2, tag_pos_vec_get(app, actor), tag_pos_vec_get(app, tag));
                    break;
                }
            }
            if (max_atk_num - 1 == atk_num)
            {
                int num3 = ran_end_efe_draw_tbl.Length;
                for (int j = 0; j < num3; j++)
                {
                    if (ran_end_efe_draw_tbl[j][0] == app.skillIdxSta)
                    {
                        int wait2;
                        if (ran_end_efe_draw_tbl[j][3] == 1)
                        {
                            // Closing effects add their offset instead of subtracting it, so they
                            // land after the hit.
                            wait2 = wait + ran_end_efe_draw_tbl[j][2];
                        }
                        else
                        {
                            wait2 = (wait + ran_end_efe_draw_tbl[j][2]) * 100 / 30 * -1;
                        }
                        app.battle_efe_idx = (short)effect_request(ran_end_efe_draw_tbl[j][1], (int)app.efe_pos[0], (int)app.efe_pos[1], (int)app.efe_pos[2], tag + 1, wait2, (float)btl_efe_size_get(app, tag), tag_pos_vec_get(app, actor), tag_pos_vec_get(app, tag));
                        break;
                    }
                }
            }
            app.effect_set_flg = false;
        }
    }

    /// <summary>
    /// Returns the damage-draw wait for hit wait_idx of skill skl_idx, with shared_data.wait_ofs
    /// added. When column 1 is -1, the wait is linear: column 2 plus column 3 times wait_idx, so 10
    /// and 5 give 20 + offset for hit 2. Otherwise the wait is read from column 1 + wait_idx. A hit
    /// past the row's end, or a skill with no row, gives 0 with no offset.
    /// </summary>
    private int skill_draw_dam_wait_get(GameLib app, int skl_idx, int wait_idx, int max)
    {
        int num = ran_dam_draw_wait.Length;
        int result = 0;
        for (int i = 0; i < num; i++)
        {
            if (ran_dam_draw_wait[i][0] == skl_idx)
            {
                if (ran_dam_draw_wait[i][1] == -1)
                {
                    return ran_dam_draw_wait[i][2] + ran_dam_draw_wait[i][3] * wait_idx + shared_data.wait_ofs;
                }
                if (ran_dam_draw_wait[i].Length <= 1 + wait_idx)
                {
                    return 0;
                }
                return ran_dam_draw_wait[i][1 + wait_idx] + shared_data.wait_ofs;
            }
        }
        return result;
    }

    /// <summary>
    /// Returns 1 when equipment effect 94 is active for character idx, and 0 otherwise.
    /// </summary>
    private int non_death_chk(GameLib app, int idx)
    {
        int num = 0;
        if (soubi_kouka_chk(app, idx, 94) != 0)
        {
            num = 1;
        }
        return num;
    }

    // event battles that may be fled (battle group numbers)
    private short[] eve_btl_esc_tbl = { };

    // battle groups shown with no advert
    private short[] ad_cancel_btl_tbl = { };

    /// <summary>
    /// Rows give a skill index, effect number, wait offset and wait mode (1 means frames), as read
    /// by skl_ran_efe_req.
    /// </summary>
    private short[][] ran_efe_draw_tbl;

    /// <summary>
    /// Same row layout as ran_efe_draw_tbl, used only for the closing effect on a skill's last hit.
    /// </summary>
    private short[][] ran_end_efe_draw_tbl;

    /// <summary>
    /// Rows begin with a skill index. Column 1 is either -1 followed by a base and step, or the
    /// first of the per-hit waits.
    /// </summary>
    private short[][] ran_dam_draw_wait;

    // monsters that are not evil (monster numbers); none
    private int[] non_jaaku_mon_tbl = { };

    // result tips, pairs of strings (only counted, never drawn): one empty pair each
    private string[] result_mame_chishiki = { "", "" };

    /// <summary>
    /// Holds the tips shown on every sixth result. Its length halved gives the number of tip pairs,
    /// here 1.
    /// </summary>
    private string[] result_kmame_chishiki = { "", "" };

    // per item: effect, target, flags (1 HP, 2 MP), amount, skill
    private int[][] item_effect_no_tbl = {
        new int[] { 0, 0, 0, 0, 0 },
        new int[] { 0, 0, 1, 30, 0 },
        new int[] { 0, 0, 0, 0, 0 },
        new int[] { 0, 0, 1, 999, 0 }
    };

    // HP an item heals, by effect number - 1 (item_dat_tbl column 2): 1 Potion, 2 Elixir
    private int[] item_heal_hp_add_tbl = { 30, 999 };

    /// <summary>
    /// MP an item restores, indexed by item_dat_tbl's effect number minus 12.
    /// </summary>
    private int[] item_heal_mp_add_tbl;

}
