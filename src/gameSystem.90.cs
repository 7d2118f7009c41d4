/*
 * Battle helpers for a partial class. The defend action adds stat changes that come from
 * equipment, and soubi_kouka_chk supplies them by adding up soubi_kouka_tbl values over the
 * party's equipped items. Enemy think tables pick scripted events: emy_think_chk finds the first
 * firing row and returns its row and enemy index. emy_event_chk then carries out that row's action
 * and sets btl_mon_ev_chk so the row is skipped from then on. The rest are small lookups over
 * skills, enemy models and living enemies. All state is shared through app, with
 * btl_act_que_tbl[0] as the acting character and scr_hensu holding party and equipment script
 * values.
 */
using UnityEngine;

public partial class gameSystem {
	
    // enemy think tables (record column 19): target habit row, then rows of 6 (condition, its value,
    // action, 0, line or skill, 0) ended by -1; table 0's one row has condition 0, which never
    // fires, so the monsters take their own action (btl_main_emy_act)
    private short[][] btl_mon_thk_tbl = {
        new short[] { 0, 0, 0, 0, 0, 0, 0, -1 }
    };
    /// <summary>
    /// Skill numbers that un_learning_chk reports as listed; learning_skill_max_get counts the
    /// numbers 500 to 625 that are not in it.
    /// </summary>
    private short[] un_learning_skl_list;
    // monster models drawn mirrored
    private short[] hanten_emy_model_tbl = { };
    // equipment effects by item - 100: effect 1, effect 2, value 1, value 2 (-1 = none); the Club has none
    private int[][] soubi_kouka_tbl = {
        new int[] { -1, -1, 0, 0 }
    };

    /// <summary>
    /// Runs the defend command for the character at btl_act_que_tbl[0]. It marks the character with
    /// flag bit 1 and requests an animation. Equipment effects may then add stat changes, their
    /// message is queued, and the defence-mission bit for this character is set.
    /// </summary>
    private void def_action_set(gameSystem.GameLib app) {
        // scr_hensu[269 + slot] holds the party member in that battle slot; here it is passed on
        // as the animation number.
        int actno = app.scr_hensu[269 + app.btl_act_que_tbl[0]];
        int per;
        int add=0;
        bool effect = false;
        app.btl_chr_flg[app.btl_act_que_tbl[0]] |= 1;
        btl_animation_req(actno, 3, 0f, 0);
        // Each stat is tried only while its add value is not 25. add is passed as an offset that
        // grows by 6 for each change already queued, so a first change gets 0, a second 6 and a
        // third 12.
        if (app.btl_chr_add_str[app.btl_act_que_tbl[0]] != 25) {
            per = soubi_kouka_chk(app, app.btl_act_que_tbl[0], KEY_DIR_17);
            if (per != 0) {
                para_chg_dat_set(app, app.btl_act_que_tbl[0], per, 0, 1, 5, 8, KEY_DIR_SC_UP, 25, 1);
                effect = true;
                add += 6;
            }
        }
        if (app.btl_chr_add_def[app.btl_act_que_tbl[0]] != 25) {
            per = soubi_kouka_chk(app, app.btl_act_que_tbl[0], KEY_DIR_18);
            if (per != 0) {
                para_chg_dat_set(app, app.btl_act_que_tbl[0], per, add, 2, 5, 8, KEY_DIR_SC_DN, 25, 1);
                effect = true;
                add += 6;
            }
        }
        if (app.btl_chr_add_mnd[app.btl_act_que_tbl[0]] != 25) {
            per = soubi_kouka_chk(app, app.btl_act_que_tbl[0], KEY_DIR_19);
            if (per != 0) {
                para_chg_dat_set(app, app.btl_act_que_tbl[0], per, add, 3, 5, 8, 14, 25, 1);
                effect = true;
                add += 6;
            }
        }
        // Agility is the last single-stat check, so add is not advanced after it.
        if (app.btl_chr_add_agl[app.btl_act_que_tbl[0]] != 25) {
            per = soubi_kouka_chk(app, app.btl_act_que_tbl[0], KEY_DIR_20);
            if (per != 0) {
                para_chg_dat_set(app, app.btl_act_que_tbl[0], per, add, 0, 5, 8, 11, 25, 1);
                effect = true;
            }
        }
        // The all-stats effect is tried if any one of the four add values is not 25.
        if (app.btl_chr_add_agl[app.btl_act_que_tbl[0]] != 25 || app.btl_chr_add_str[app.btl_act_que_tbl[0]] != 25 || app.btl_chr_add_def[app.btl_act_que_tbl[0]] != 25 || app.btl_chr_add_mnd[app.btl_act_que_tbl[0]] != 25) {
            per = soubi_kouka_chk(app, app.btl_act_que_tbl[0], KEY_DIR_21);
            if (per != 0) {
                para_all_up_set(app, app.btl_act_que_tbl[0], per, 0);
                effect = true;
            }
        }
        // kouka_hatudou_soubi was set by soubi_kouka_chk to the number of the item behind the last
        // match, so the message names that item.
        if (effect) {
            item_kouka_msg_set(app, app.kouka_hatudou_soubi, 1);
        }
        app.not_flip_cnt = 2;
        // One bit per battle slot, e.g. slot 2 sets bit value 4, so the mission check can see
        // which characters have defended.
        app.btl_mission_defence_flg |= 1 << app.btl_act_que_tbl[0];
        if (btl_mission_end_chk(app, 9, 0) != 0) {
            app.btl_mission_success_flg = 1;
        }
    }

    /// <summary>
    /// Returns 2 or 9 for a skill number. Numbers below 60 give 2 and numbers 60 to 452 give 9.
    /// Higher numbers are decided by their skill_data_tbl columns 1, 2, 9 and 12; for example, a
    /// column 2 of 9 or 11 with column 1 equal to 0 gives 9.
    /// </summary>
    private int btl_com_dat_get(gameSystem.GameLib app, int skl_dat) {
        int ret = 2;
        if (skl_dat < 60) {
            ret = 2;
        } else if (skl_dat >= 60 && skl_dat < 453) {
            ret = 9;
        } else if (skill_data_tbl[skl_dat][2] == 2 || skill_data_tbl[skl_dat][2] == 4) {
            ret = 9;
            if (skill_data_tbl[skl_dat][9] == 118 || skill_data_tbl[skl_dat][12] == -109 || skill_data_tbl[skl_dat][2] == 1) {
                ret = 2;
            }
        } else {
            if ((skill_data_tbl[skl_dat][2] == 9 || skill_data_tbl[skl_dat][2] == 11) && skill_data_tbl[skl_dat][1] == 0) {
                ret = 9;
            } else if (skill_data_tbl[skl_dat][9] == 119) {
                ret = 9;
            }
        }
        return ret;
    }

    /// <summary>
    /// Returns 1 (usable) unless bit 2048 is set in the item's effect flags in column 2. In that
    /// case the script checks and column 3 of the item's effect row decide, and a column 3 outside
    /// 0 to 2 still leaves the item usable.
    /// </summary>
    private int exp_up_item_use_chk(gameSystem.GameLib app, int item_no) {
        int use_flg = 1;
        if ((item_effect_no_tbl[item_no][2] & 2048) != 0) {
            if (app.scr_hensu[317] == 999 || app.scr_hensu[317] == 999 || app.scr_hensu[317] == 999 || app.scr_hensu[317] == 999 || app.scr_hensu[317] == 999 || app.scr_flg[142] == 1) {
                use_flg = 0;
            } else if (item_effect_no_tbl[item_no][3] == 0) {
                use_flg = 0;
            } else if (item_effect_no_tbl[item_no][3] == 1) {
                use_flg = 0;
            } else if (item_effect_no_tbl[item_no][3] == 2) {
                use_flg = 0;
            }
        }
        return use_flg;
    }

    /// <summary>
    /// Returns 0 when either skill_data_tbl column 8 or column 9 of the skill equals any value in
    /// non_repeat_tbl, and 1 otherwise.
    /// </summary>
    private int non_repeat_skill_chk(gameSystem.GameLib app, int skill_no) {
        int j;
        int i;
        int ret = 1;
        short[] non_repeat_tbl = new short[] {84, KEY_DIR_18, 202, 92, 60, 161, KEY_DIR_17, 99, 159, 147, 156, 178, 150, 227, 139, 103, KEY_DIR_27, 270, 273};
        if (skill_no >= 453 && skill_no < 453) {
            ret = 0;
        } else {
            j = non_repeat_tbl.Length;
            for (i = 0; i < j; i++) {
                if (skill_data_tbl[skill_no][8] == non_repeat_tbl[i] || skill_data_tbl[skill_no][9] == non_repeat_tbl[i]) {
                    ret = 0;
                    break;
                }
            }
        }
        return ret;
    }
	
    /// <summary>
    /// Adds up the values of one equipment effect over the equipped items of one battle slot, or of
    /// every slot when idx is -1. Returns 0 when no item has the effect, and otherwise the total,
    /// raised to at least 1.
    /// </summary>
    private int soubi_kouka_chk(gameSystem.GameLib app, int idx, int chk_kouka) {
        int kouka = 0;
        int kouka_exist = 0;
        int idx_sta = idx;
        int idx_end = idx + 1;
        int party_num = player_num_get(app);
        // With idx -1 the range covers btl_ply_max slots in battle and player_num_get members
        // outside it. The test inside the loop keeps a given idx within those same bounds.
        if (idx == -1) {
            idx_sta = 0;
            if (app.battle_flg) {
                idx_end = app.btl_ply_max;
            } else {
                idx_end = player_num_get(app);
            }
        }
        for (int i = idx_sta; i < idx_end; i++) {
            if ((!app.battle_flg && i < party_num) || (app.battle_flg && i < app.btl_ply_max)) {
                int party_member = app.scr_hensu[269 + i];
                if (party_member >= 0) {
                    // Each of the seven equipment slots stores an item number plus 100, so
                    // subtracting 100 gives the soubi_kouka_tbl row. A stored value below 100
                    // means the slot is empty and is skipped by the >= 0 tests.
                    int soubi_ido = app.scr_hensu[514 + party_member] - 100;
                    int soubi_hera = app.scr_hensu[522 + party_member] - 100;
                    int soubi_te = app.scr_hensu[3192 + party_member] - 100;
                    int soubi_izuri = app.scr_hensu[530 + party_member] - 100;
                    int soubi_oobi = app.scr_hensu[466 + party_member] - 100;
                    int soubi_ude = app.scr_hensu[594 + party_member] - 100;
                    int soubi_koubu_head = app.scr_hensu[1219 + party_member] - 100;
                    if (soubi_ido >= 0) {
                        // An effect matched in column 0 adds value column 2, and one matched in
                        // column 1 adds value column 3. Only the first of the two that matches
                        // counts for an item.
                        if (soubi_kouka_tbl[soubi_ido][0] == chk_kouka) {
                            kouka += soubi_kouka_tbl[soubi_ido][2];
                            app.kouka_hatudou_soubi = (short)(soubi_ido + 100);
                            kouka_exist = 1;
                        } else if (soubi_kouka_tbl[soubi_ido][1] == chk_kouka) {
                            kouka += soubi_kouka_tbl[soubi_ido][3];
                            app.kouka_hatudou_soubi = (short)(soubi_ido + 100);
                            kouka_exist = 1;
                        }
                    }
                    // Once effect 172 has matched, the rest of this member's slot checks are
                    // skipped, so further matching items add nothing for that member.
                    if (chk_kouka == 172 && kouka_exist != 0) {
                        continue;
                    }
                    if (soubi_hera >= 0) {
                        if (soubi_kouka_tbl[soubi_hera][0] == chk_kouka) {
                            kouka += soubi_kouka_tbl[soubi_hera][2];
                            app.kouka_hatudou_soubi = (short)(soubi_hera + 100);
                            kouka_exist = 1;
                        } else if (soubi_kouka_tbl[soubi_hera][1] == chk_kouka) {
                            kouka += soubi_kouka_tbl[soubi_hera][3];
                            app.kouka_hatudou_soubi = (short)(soubi_hera + 100);
                            kouka_exist = 1;
                        }
                    }
                    if (chk_kouka == 172 && kouka_exist != 0) {
                        continue;
                    }
                    if (soubi_te >= 0) {
                        if (soubi_kouka_tbl[soubi_te][0] == chk_kouka) {
                            kouka += soubi_kouka_tbl[soubi_te][2];
                            app.kouka_hatudou_soubi = (short)(soubi_te + 100);
                            kouka_exist = 1;
                        } else if (soubi_kouka_tbl[soubi_te][1] == chk_kouka) {
                            kouka += soubi_kouka_tbl[soubi_te][3];
                            app.kouka_hatudou_soubi = (short)(soubi_te + 100);
                            kouka_exist = 1;
                        }
                    }
                    if (chk_kouka == 172 && kouka_exist != 0) {
                        continue;
                    }
                    if (soubi_izuri >= 0) {
                        if (soubi_kouka_tbl[soubi_izuri][0] == chk_kouka) {
                            kouka += soubi_kouka_tbl[soubi_izuri][2];
                            app.kouka_hatudou_soubi = (short)(soubi_izuri + 100);
                            kouka_exist = 1;
                        } else if (soubi_kouka_tbl[soubi_izuri][1] == chk_kouka) {
                            kouka += soubi_kouka_tbl[soubi_izuri][3];
                            app.kouka_hatudou_soubi = (short)(soubi_izuri + 100);
                            kouka_exist = 1;
                        }
                    }
                    if (chk_kouka == 172 && kouka_exist != 0) {
                        continue;
                    }
                    if (soubi_oobi >= 0) {
                        if (soubi_kouka_tbl[soubi_oobi][0] == chk_kouka) {
                            kouka += soubi_kouka_tbl[soubi_oobi][2];
                            app.kouka_hatudou_soubi = (short)(soubi_oobi + 100);
                            kouka_exist = 1;
                        } else if (soubi_kouka_tbl[soubi_oobi][1] == chk_kouka) {
                            kouka += soubi_kouka_tbl[soubi_oobi][3];
                            app.kouka_hatudou_soubi = (short)(soubi_oobi + 100);
                            kouka_exist = 1;
                        }
                    }
                    if (chk_kouka == 172 && kouka_exist != 0) {
                        continue;
                    }
                    if (soubi_ude >= 0) {
                        if (soubi_kouka_tbl[soubi_ude][0] == chk_kouka) {
                            kouka += soubi_kouka_tbl[soubi_ude][2];
                            app.kouka_hatudou_soubi = (short)(soubi_ude + 100);
                            kouka_exist = 1;
                        } else if (soubi_kouka_tbl[soubi_ude][1] == chk_kouka) {
                            kouka += soubi_kouka_tbl[soubi_ude][3];
                            app.kouka_hatudou_soubi = (short)(soubi_ude + 100);
                            kouka_exist = 1;
                        }
                    }
                    if (chk_kouka == 172 && kouka_exist != 0) {
                        continue;
                    }
                    if (soubi_koubu_head >= 0) {
                        if (soubi_kouka_tbl[soubi_koubu_head][0] == chk_kouka) {
                            kouka += soubi_kouka_tbl[soubi_koubu_head][2];
                            app.kouka_hatudou_soubi = (short)(soubi_koubu_head + 100);
                            kouka_exist = 1;
                        } else if (soubi_kouka_tbl[soubi_koubu_head][1] == chk_kouka) {
                            kouka += soubi_kouka_tbl[soubi_koubu_head][3];
                            app.kouka_hatudou_soubi = (short)(soubi_koubu_head + 100);
                            kouka_exist = 1;
                        }
                    }
                }
            }
        }
        // Lets a matching item whose value is 0 still report as present. For example, a single
        // match with value 0 returns 1, which callers testing != 0 treat as active.
        if (kouka_exist != 0 && kouka == 0) {
            kouka = 1;
        }
        return kouka;
    }
	

    /// <summary>
    /// Returns 1 if skl_no is in un_learning_skl_list and 0 otherwise. The loop ends with i == j
    /// only when no entry matched, and an empty list also gives 0.
    /// </summary>
    private int un_learning_chk(int skl_no) {
        int i;
        int j;
        int ret = 1;
        j = un_learning_skl_list.Length;
        for (i = 0; i < j; i++) {
            if (skl_no == un_learning_skl_list[i]) {
                break;
            }
        }
        if (i == j) {
            ret = 0;
        }
        return ret;
    }

    /// <summary>
    /// Returns 1 when the model number appears in hanten_emy_model_tbl, else 0.
    /// </summary>
    private int hanten_emy_chk(int model_no) {
        int j;
        int i;
        int ret = 0;
        j = hanten_emy_model_tbl.Length;
        for (i = 0; i < j; i++) {
            if (model_no == hanten_emy_model_tbl[i]) {
                ret = 1;
                break;
            }
        }
        return ret;
    }
    /// <summary>
    /// Starts at 453 and adds one for each number 500 to 625 that is not listed. For example, with
    /// 3 of those 126 numbers listed it returns 453 + 123 = 576.
    /// </summary>
    private int learning_skill_max_get() {
        int ret = 453;
        for (int i = 500; i < 626; i++) {
            if (un_learning_chk(i) == 0) {
                ret++;
            }
        }
        return ret;
    }
    private int hinshi_param_get(gameSystem.GameLib app, int idx, int num) {
        int ret = 0;
        return ret;
    }
    /// <summary>
    /// Returns 1 if any enemy with number emy_no still has btl_chr_hp_write above 0. Enemy k sits
    /// at character slot btl_ply_max + k, which is why btl_emy_no is indexed by i - btl_ply_max.
    /// </summary>
    private int living_emy_chk(gameSystem.GameLib app, int emy_no) {
        int ret = 0;
        for (int i = app.btl_ply_max; i < app.btl_chr_max; i++) {
            if (app.btl_emy_no[i - app.btl_ply_max] == emy_no && app.btl_chr_hp_write[i] > 0) {
                ret = 1;
            }
        }
        return ret;
    }
    //emy_think_chk
    private sbyte[] emy_think_chk(gameSystem.GameLib app, int ply_max, int emy_max, int emy_idx, int act_idx) {
        int i;
        int lp = 0;
        int cnt;
        int j;
        int k;
        int eve = 0;
        int p = 0;
        bool hit = false;
        sbyte[] ret = new sbyte[2];
        // With emy_idx -1 every enemy is scanned in order and the first one with a firing row
        // wins. Otherwise only emy_idx is tested, and the loop still runs through to emy_max when
        // that enemy has nothing.
        for (cnt = 0; cnt < emy_max; cnt++) {
            if (emy_idx != -1 && cnt != emy_idx) {
                continue;
            }
            lp = 0;
            while (true) {
                hit = false;
                // An enemy that is down or carries flag bit 4 gives no event; emy_event_chk sets
                // bit 4 when it queues a skill.
                if (app.btl_chr_hp[cnt + ply_max] <= 0 || ((app.btl_chr_flg[cnt + ply_max] & 4) != 0)) {
                    i = -1;
                    break;
                }
                j = btl_mon_thk_tbl[app.btl_mst_thk[cnt]].Length;
                // Row lp starts at 1 + lp * 6 because entry 0 is the target habit. Row 0 therefore
                // reads entries 1 to 6 and row 1 starts at 7.
                if (1 + lp * 6 >= j) {
                    i = -1;
                    break;
                }
                i = btl_mon_thk_tbl[app.btl_mst_thk[cnt]][1 + lp * 6];
                eve = btl_mon_thk_tbl[app.btl_mst_thk[cnt]][1 + lp * 6 + 1];
                // A row already marked in btl_mon_ev_chk keeps hit false, so the scan moves on to
                // the next row.
                if (!app.btl_mon_ev_chk[cnt][lp]) {
                    switch (i) {
                        case 1:
                            // Condition 1 is HP at or below eve percent of max HP and fires even
                            // when this enemy is not acting. For example, a max of 500 with eve 30
                            // fires at HP 150 or less.
                            if (app.btl_chr_hp[ply_max + cnt] <= app.btl_chr_hp_max[ply_max + cnt] * eve / 100) {
                                hit = true;
                            }
                            break;
                        case 2:
                            // Condition 2 fires on every eve-th turn of this enemy while it is
                            // acting, e.g. eve 3 fires on turns 3, 6 and 9.
                            if (app.btl_chr_turn[ply_max + cnt] % eve == 0 && cnt + ply_max == act_idx) {
                                hit = true;
                            }
                            break;
                        case 11:
                            if (app.btl_chr_turn[ply_max + cnt] == eve && cnt + ply_max == act_idx) {
                                hit = true;
                            }
                            break;
                        case 9:
                            if (app.btl_chr_hp[ply_max + cnt] <= app.btl_chr_hp_max[ply_max + cnt] * eve / 100 && cnt + ply_max == act_idx) {
                                hit = true;
                            }
                            break;
                        case 12:
                            for (k = 0; k < app.btl_chr_max - ply_max; k++) {
                                // Fires while this enemy acts if any enemy slot's death turn is at
                                // least eve.
                                if (app.btl_chr_death_turn[k] >= eve && cnt + ply_max == act_idx) {
                                    hit = true;
                                }
                            }
                            break;
                        case 18:
                            if (app.skl_count[ply_max + cnt] == eve && cnt + ply_max == act_idx) {
                                hit = true;
                            }
                            break;
                        case 17:
                            // Fires while this enemy acts when living_chr_get(app, 1) is eve or
                            // fewer.
                            if (living_chr_get(app, 1) <= eve && cnt + ply_max == act_idx) {
                                hit = true;
                            }
                            break;
                        case 13:
                            if (cnt + ply_max == act_idx) {
                                int die_hensin_num = 0;
                                // Counts living party members with flag bit 8192 and fires when
                                // there are at least eve of them.
                                for (k = 0; k < ply_max; k++) {
                                    if (app.btl_chr_hp[k] > 0 && ((app.btl_chr_flg[k] & 8192) != 0)) {
                                        die_hensin_num++;
                                    }
                                }
                                if (die_hensin_num >= eve) {
                                    hit = true;
                                }
                            }
                            break;
                        case 6:
                            // eve 4 means the whole party is down, as counted in btl_ply_death.
                            // Any other eve fires as soon as one party member has HP 0 or less.
                            if (eve == 4) {
                                if (app.btl_ply_death == ply_max) {
                                    hit = true;
                                }
                            } else {
                                for (k = 0; k < ply_max; k++) {
                                    if (app.btl_chr_hp[k] <= 0) {
                                        hit = true;
                                        break;
                                    }
                                }
                            }
                            break;
                        case 7:
                        case 10:
                            p = 0;
                            int tmp = i;
                            // Counts downed party members other than member eve. It fires when
                            // that count is ply_max - 1, e.g. two down in a party of three.
                            // Condition 10 also needs this enemy to be acting.
                            for (k = 0; k < ply_max; k++) {
                                if (app.scr_hensu[269 + k] != eve && app.btl_chr_hp[k] <= 0) {
                                    p++;
                                }
                            }
                            if (p == (ply_max - 1)) {
                                if (tmp != 10 || cnt + ply_max == act_idx) {
                                    hit = true;
                                }
                            }
                            break;
                        case 8:
                            for (k = 0; k < ply_max; k++) {
                                // Fires when party member eve is in any battle slot.
                                if (app.scr_hensu[269 + k] == eve) {
                                    hit = true;
                                    break;
                                }
                            }
                            break;
                        case 16:
                            for (k = 0; k < app.btl_chr_max - ply_max; k++) {
                                // Fires when an enemy with number eve is alive and none of status
                                // bits 265216 are set on it.
                                if (app.btl_emy_no[k] == eve && (app.btl_chr_hp[k + ply_max] > 0) && (((app.btl_chr_stat[k + ply_max] & 265216) == 0))) {
                                    hit = true;
                                    break;
                                }
                            }
                            break;
                        default:
                            break;
                    }
                }
                // A hit counts only for actions 101 and above. A hit on a lower action is passed
                // over and the scan goes on.
                if (hit && btl_mon_thk_tbl[app.btl_mst_thk[cnt]][1 + lp * 6 + 2] >= 101) {
                    break;
                }
                // The entry after this row is -1 at the table's end, so i becomes -1 and the scan
                // moves on to the next enemy. A value other than -1 returned in i therefore always
                // comes from a hit.
                if (btl_mon_thk_tbl[app.btl_mst_thk[cnt]][1 + (lp + 1) * 6] == -1) {
                    i = btl_mon_thk_tbl[app.btl_mst_thk[cnt]][1 + (lp + 1) * 6];
                    break;
                }
                lp++;
            }
            if (i != -1) {
                break;
            }
        }
        ret[0] = (sbyte)lp;
        ret[1] = (sbyte)cnt;
        return ret;
    }
	
    /// <summary>
    /// Carries out the action of one think-table row for enemy ev_chr. ev_no is the offset of the
    /// row's condition entry, so ev_no + 2 is the action, ev_no + 4 the line or skill, and ev_no /
    /// 6 the row number when ev_no is 1 + row * 6, as in emy_think_chk.
    /// </summary>
    private void emy_event_chk(gameSystem.GameLib app, int ev_chr, int ev_no, int mode) {
        int i = 0;
        int j;
        bool flg = false;
        app.btl_pha = KEY_DIR_16;
        i = btl_mon_thk_tbl[app.btl_mst_thk[ev_chr]][ev_no + 2];
        
        switch (i) {
            case 102:
            case 109:
            case 111:
                // A line starts only when no start animation is running and mode is 0. It sets all
                // three timers to 40, or shows for 15 when btl_esc_flg is set.
                if (app.startbtlaniTime == 0 && mode == 0) {
                    app.startbtlaniTime = app.btlaniTime = app.moji_time = 40;
                    app.speak_tbl_idx = btl_mon_thk_tbl[app.btl_mst_thk[ev_chr]][ev_no + 4];
                    app.Attack_Target = -1;
                    app.btl_moji_flg |= 1024;
                    app.kaiwa_flg = true;
                    if (app.btl_esc_flg) {
                        btl_msg_set(app, app.speak_tbl_idx, 15);
                        app.btlaniTime = app.moji_time = 15;
                    } else {
                        btl_msg_set(app, app.speak_tbl_idx, 40);
                    }
                }
                break;
            case 107:
                // Queues the row's skill for the acting character, aimed at slot 0 by default.
                app.btl_chr_skill[app.btl_act_que_tbl[0]] = btl_mon_thk_tbl[app.btl_mst_thk[ev_chr]][ev_no + 4];
                app.btl_chr_skill_tag[app.btl_act_que_tbl[0]] = 0;
                // Skill types 10 and 11 target the user. When column 8 is 22, they target the
                // first downed enemy without flag bit 524288 instead, if there is one.
                if (skill_data_tbl[app.btl_chr_skill[app.btl_act_que_tbl[0]]][2] == 11 || skill_data_tbl[app.btl_chr_skill[app.btl_act_que_tbl[0]]][2] == 10) {
                    app.btl_chr_skill_tag[app.btl_act_que_tbl[0]] = (sbyte)app.btl_act_que_tbl[0];
                    if (skill_data_tbl[app.btl_chr_skill[app.btl_act_que_tbl[0]]][8] == 22) {
                        for (int k = app.btl_ply_max; k < app.btl_chr_max; k++) {
                            if (app.btl_chr_hp[k] <= 0 && ((app.btl_chr_flg[k] & 524288) == 0)) {
                                app.btl_chr_skill_tag[app.btl_act_que_tbl[0]] = (sbyte)k;
                                break;
                            }
                        }
                    }
                }
                // A column 3 of 2 forces the skill onto its user, overriding the choices above.
                if (skill_data_tbl[app.btl_chr_skill[app.btl_act_que_tbl[0]]][3] == 2) {
                    app.btl_chr_skill_tag[app.btl_act_que_tbl[0]] = (sbyte)app.btl_act_que_tbl[0];
                }
                if (mode == 0) {
                    // Flag bit 4 makes emy_think_chk skip this enemy later. The row is marked done
                    // and counted right away, so the completion step below does not run.
                    app.btl_chr_flg[app.btl_act_que_tbl[0]] |= 4;
                    app.btlaniTime = 0;
                    app.dcounter_end_flg = false;
                    app.dcounter_chk_flg = false;
                    app.btl_pha = KEY_DIR_12;
                    app.btl_mon_ev_chk[ev_chr][ev_no / 6] = true;
                    app.btl_mon_ev_cnt[ev_chr][ev_no / 6]++;
                    flg = true;
                    // The combo counters reset when the acting side changes between party and
                    // enemies, e.g. from a party slot to an enemy slot.
                    if ((app.btl_act_que_tbl[0] >= app.btl_ply_max && app.act_chr_idx < app.btl_ply_max) || (app.btl_act_que_tbl[0] < app.btl_ply_max && app.act_chr_idx >= app.btl_ply_max)) {
                        app.skl_combo_draw_num_sub = app.skl_combo_draw_num = app.skl_combo_num = 0;
                    }
                    app.act_chr_idx = app.btl_act_que_tbl[0];
                }
                break;
            case 103:
                app.btl_ranaway_flg = true;
                app.btlaniTime = 0;
                break;
            case 112:
                app.btl_chr_flg2[app.btl_act_que_tbl[0]] |= 262144;
                break;
        }
        // A just-started line leaves btlaniTime at 40, so its row is only marked on a call made
        // once btlaniTime is 0.
        if (app.btlaniTime == 0 && !flg) {
            app.btl_pha = KEY_DIR_15;
            switch (i) {
                case 102:
                case 109:
                case 110:
                case 111:
                    app.kaiwa_flg = false;
                    btl_msg_log_clear(app);
                    // Talk rows are marked for every enemy sharing this enemy's number, so copies
                    // of the same monster do not say the line again.
                    for (j = 0; j < app.btl_emy_max; j++) {
                        if (app.btl_emy_no[ev_chr] == app.btl_emy_no[j]) {
                            app.btl_mon_ev_chk[j][ev_no / 6] = true;
                            app.btl_mon_ev_cnt[j][ev_no / 6]++;
                        }
                    }
                    break;
                // Other actions mark the row for this enemy only.
                default:
                    app.btl_mon_ev_chk[ev_chr][ev_no / 6] = true;
                    app.btl_mon_ev_cnt[ev_chr][ev_no / 6]++;
                    break;
            }
        }
    }
}
