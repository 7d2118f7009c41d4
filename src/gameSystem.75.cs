/*
 * Restores a fallen battler to the fight, decides whether a skill may be chosen, and scales a
 * damage value through a long chain of percentage modifiers. All three methods read and write
 * battle state on the passed GameLib, in arrays indexed by battler, where indices below
 * btl_ply_max are players and the rest are monsters offset by btl_ply_max. The damage method reads
 * the current skill through app.skillIdxSta, so that field must be set before it is called. It may
 * also raise app.dam_req_num as a side effect.
 */
using UnityEngine;

using UnityEngine.UI;





public partial class gameSystem {

    // skills usable once per battle; none
    private int[] btl_one_skill_tbl = { };

    // physical and magic damage percent taken by each character (0..7)
    private byte[] buturi_dam_bairitu = { 100, 100, 100, 100, 100, 100, 100, 100 };

    /// <summary>
    /// Both tables are percentages indexed by app.scr_hensu[269 + target_idx] in
    /// add_para_hosei_dam_get, so that value must stay within 0..7; 100 leaves damage unchanged,
    /// and the byte type caps an entry at 255.
    /// </summary>
    private byte[] mahou_dam_bairitu = { 100, 100, 100, 100, 100, 100, 100, 100 };

    

    /// <summary>
    /// dat is the percent of max HP to restore, rounded up; dat of zero or less gives a flat 12000
    /// capped at max. The method then clears most status bits, puts idx back into both action
    /// queues and re-registers the model or monster data.
    /// </summary>
    private void revival_set(GameLib app, int idx, int dat) {
        if (dat > 0) {
            app.btl_chr_hp[idx] = app.btl_chr_hp_max[idx] * dat / 100;
            // Rounds up any remainder so a nonzero percent never truncates. Example: max 999 and
            // dat 25 give 24975 / 100 = 249, remainder 75, so HP becomes 250.
            if (app.btl_chr_hp_max[idx] * dat % 100 != 0) {
                app.btl_chr_hp[idx]++;
            }
            // The cap is needed when dat exceeds 100.
            if (app.btl_chr_hp[idx] > app.btl_chr_hp_max[idx]) {
                app.btl_chr_hp[idx] = app.btl_chr_hp_max[idx];
            }
        } else {
            app.btl_chr_hp[idx] = 12000;
            if (app.btl_chr_hp[idx] > app.btl_chr_hp_max[idx]) {
                app.btl_chr_hp[idx] = app.btl_chr_hp_max[idx];
            }
        }
        // hp_write gets the same value, because the damage code reads hp_write for its HP-ratio
        // passives.
        app.btl_chr_hp_write[idx] = app.btl_chr_hp[idx];
        // These AND masks clear every flag except the listed bits; btl_chr_flg keeps only bit 25.
        app.btl_chr_flg[idx] &= (1 << 25);
        app.btl_chr_flg2[idx] &= (1 << 27) + (1 << 24) + (1 << 22) + (1 << 10);
        app.btl_chr_flg3[idx] &= (1 << 16) + (1 << 7) + (1 << 4) + (1 << 2);
        app.btl_chr_stat[idx] = 0;
        // Restarts the action wait counter as btl_act_stn_time times KEY_DIR_ANA_ALL.
        app.btl_act_que_time_cnt[idx] = app.btl_act_stn_time * KEY_DIR_ANA_ALL;
        // The death count drops first, so the slot written below is the last living one. Example:
        // btl_chr_max 8 and death 3 become 2, and idx goes to slot 8 - 2 - 1 = 5.
        app.btl_chr_death--;
        app.btl_act_que_tbl[app.btl_chr_max - app.btl_chr_death - 1] = (short)idx;
        int i, j;
        if (idx < app.btl_ply_max) {
            // For players, clearing a nonzero vector also reapplies the stored scale to the model
            // held in scr_hensu[269 + idx].
            if (app.btl_chr_vector[idx] != 0) {
                app.btl_chr_vector[idx] = 0;
                M_postScale(app.scr_hensu[269 + idx], app.btl_chr_scale[idx, 0], app.btl_chr_scale[idx, 1], app.btl_chr_scale[idx, 2]);
            }
            i = app.scr_hensu[269 + idx];
            // Writes the new HP into script variables 394 + i and 1115 + i, where i is the
            // player's scr_hensu[269 + idx] value.
            sint_set2(app, app.scr_hensu, 394 + i, 1115 + i, app.btl_chr_hp[idx]);
            chr_btl_animation_all_stop(app, app.scr_hensu[269 + idx], -1);
            btl_chr_wait_motion_reset(app, idx);
            app.btl_ply_death--;
            // When equipment effect 111 returns a nonzero amount, that amount is passed to
            // para_all_up_set.
            j = soubi_kouka_chk(app, idx, 111);    // 急所無効
            if (j != 0) {
                para_all_up_set(app, idx, j, 0);
            }
        } else {
            // For monsters the vector is cleared without a scale call, because the scale is
            // rebuilt and applied just below.
            if (app.btl_chr_vector[idx] != 0) {
                app.btl_chr_vector[idx] = 0;
            }
            // Scale is monster column 2 read as a percent, times 1.5. Example: 100 gives 1.5 on
            // both axes.
            app.btl_chr_scale[idx, 0] = app.monster_dat_tbl[idx - app.btl_ply_max][2] * 1.5f / 100.0f;
            app.btl_chr_scale[idx, 1] = app.monster_dat_tbl[idx - app.btl_ply_max][2] * 1.5f / 100.0f;
            // The check receives the low byte of column 0, or -1 when column 0 is negative; a
            // nonzero result negates the X scale, mirroring the model.
            if (hanten_emy_chk(app.monster_dat_tbl[idx - app.btl_ply_max][0] >= 0 ? app.monster_dat_tbl[idx - app.btl_ply_max][0] & 0xff : -1) != 0) {
                app.btl_chr_scale[idx, 0] *= -1.0f;
            }
            // Monster models sit at slot 9 plus the monster's index.
            M_postScale(9 + idx - app.btl_ply_max, app.btl_chr_scale[idx, 0], app.btl_chr_scale[idx, 1], app.btl_chr_scale[idx, 2]);
            app.btl_mst_max++;
            app.btl_chr_death_turn[idx - app.btl_ply_max] = 0;
            app.btl_mst_zoku[idx - app.btl_ply_max] = (sbyte)app.monster_dat_tbl[idx - app.btl_ply_max][13];
            area_emy_idx_set(app, app.btl_chr_area[idx], idx, app.btl_chr_size[idx]);
            // Clears all 20 event counters and their checked flags, so the revived monster's
            // events can run again.
            for (j = 0; j < 20; j++) {
                app.btl_mon_ev_cnt[idx - app.btl_ply_max][j] = 0;
                app.btl_mon_ev_chk[idx - app.btl_ply_max][j] = false;
            }
        }
        // After act_tbl_copy, the back queue also gets idx at the same slot computed from
        // btl_chr_death.
        act_tbl_copy(app);
        app.btl_act_que_tbl_back[app.btl_chr_max - app.btl_chr_death - 1] = (short)idx;
        // jskill_chk runs last, so it sees the fully restored state.
        jskill_chk(app, idx);
    }

    

    /// <summary>
    /// Returns 0 (allowed), 1, 2 or 3. Apart from the first test, checks do not exit early; each
    /// failure overwrites result, so the last failing check decides. mode 1 applies the general
    /// battle tests; any other mode accepts only certain skill categories and adds SP (2) and
    /// attribute (3) outcomes.
    /// </summary>
    private int skill_use_chk(GameLib app, int chr, int skill_no, int sp, int mode) {
        int result, i;
        const int OK = 0;
        const int NG1 = 1;
        const int NG2 = 2;
        const int NG3 = 3;
        int narabi_idx;
        int sp_use;

        result = OK;
        // Fails at once when btl_skl_use_select holds a value other than -1 that differs from
        // skill_no.
        if ((app.btl_skl_use_select != -1) && (app.btl_skl_use_select != (short)skill_no)) {
            return NG1;
        }
        if (result == OK) {
            if (mode == 1) {
                // narabi_idx is set only in this branch and is reused by the once-per-battle loop
                // below.
                narabi_idx = btl_narabi_idx_get(app, chr);
                // Cost comes from ace_shouhi_sp_get and is compared against the sp argument, not a
                // stored value.
                sp_use = ace_shouhi_sp_get(app, narabi_idx, skill_data_tbl[skill_no][0], skill_no);
                if (sp < sp_use) {
                    result = NG1;
                }
                // A column 11 value of -106 is refused when living_chr_get(app, 0) returns 1 or
                // less, unless column 8 is 22.
                if ((skill_data_tbl[skill_no][11] == -106) && (living_chr_get(app, 0) <= 1) && (skill_data_tbl[skill_no][8] != 22)) {
                    result = NG1;
                }
                if (skill_data_tbl[skill_no][2] == 19) {
                    result = NG1;
                }
                // When column 9 is 384 and column 12 is negative, script variable 308 must be
                // positive. Otherwise column 12 is the required amount, times btl_emy_max when
                // column 13 is 1, or times 10 when it is 2. Example: 5 with three enemies needs
                // 15; 5 with column 13 at 2 needs 50.
                if (skill_data_tbl[skill_no][9] == 384) {
                    if (skill_data_tbl[skill_no][12] < 0) {
                        if (sint_get(app, app.scr_hensu, 308) <= 0) {
                            result = NG1;
                        }
                    } else {
                        i = 1;
                        sp_use = skill_data_tbl[skill_no][12];
                        if (skill_data_tbl[skill_no][13] == 1) {
                            i = app.btl_emy_max;
                        } else if (skill_data_tbl[skill_no][13] == 2) {
                            sp_use *= 10;
                        }
                        if (sint_get(app, app.scr_hensu, 308) < (sp_use * i)) {
                            result = NG1;
                        }
                    }
                }
                // Column 8 value 49 is refused while btl_esc_flg is false.
                if ((!app.btl_esc_flg) && (skill_data_tbl[skill_no][8] == 49)) {
                    result = NG1;
                }
                for (i = 0; i < btl_one_skill_tbl.Length; i++) {
                    if ((btl_one_skill_tbl[i] == skill_no) && ((app.btl_one_skill_flg[narabi_idx] & (1 << i)) != 0)) {
                        result = NG1;
                        break;
                    }
                }
                // Because of the else-if, the column 12 item (when not -1) and the column 13 item
                // must both be held.
                if (skill_data_tbl[skill_no][9] == 383) {
                    if ((skill_data_tbl[skill_no][12] != -1) && (item_get(app, skill_data_tbl[skill_no][12]) == 0)) {
                        result = NG1;
                    } else if (item_get(app, skill_data_tbl[skill_no][13]) == 0) {
                        result = NG1;
                    }
                }
            } else {
                // Outside mode 1, only skills with column 2 equal to 10 or 12, or with 250 or 133
                // in column 8 or 9, pass.
                if ((skill_data_tbl[skill_no][2] != 10) && (skill_data_tbl[skill_no][2] != 12) && (skill_data_tbl[skill_no][8] != 250) && (skill_data_tbl[skill_no][9] != 250) && (skill_data_tbl[skill_no][8] != 133) && (skill_data_tbl[skill_no][9] != 133)) {
                    result = NG1;
                } else {
                    // Even then, column 2 at 10 with column 8 at 257 or 258 fails, column 3 at 2
                    // fails, and an SP shortfall gives 2.
                    if ((skill_data_tbl[skill_no][2] == 10) && ((skill_data_tbl[skill_no][8] == 257) || (skill_data_tbl[skill_no][8] == 258))) {
                        result = NG1;
                    } else if (skill_data_tbl[skill_no][3] == 2) {
                        result = NG1;
                    } else if (sp < ace_shouhi_sp_get(app, btl_narabi_idx_get(app, chr), skill_data_tbl[skill_no][0], skill_no)) {
                        result = NG2;
                    }
                }
                if (skill_data_tbl[skill_no][9] == 383) {
                    if ((skill_data_tbl[skill_no][12] != -1) && (item_get(app, skill_data_tbl[skill_no][12]) == 0)) {
                        result = NG1;
                    } else if (item_get(app, skill_data_tbl[skill_no][13]) == 0) {
                        result = NG1;
                    }
                }
                // Result 3 can replace 0 or 2, but never 1.
                if ((result != NG1) && (chr_zoku_chk(app, chr, skill_no) == 0)) {
                    result = NG3;
                }
            }
        }
        return result;
    }
    

    /// <summary>
    /// Works in 64 bits so the percentage products cannot overflow int. Each step divides by 100
    /// with truncation, so the order of steps changes the result. Mode 0 runs the physical block
    /// and mode 1 the magic block; every mode runs the shared modifiers. At the end, mode 0 uses
    /// the physical table and any other mode the magic table.
    /// </summary>
    private int add_para_hosei_dam_get(GameLib app, int use_idx, int target_idx, int dam, int mode) {
        int work, cnt, i;

        long m_dam = dam;
        // cnt is 1, so this loop body runs exactly once.
        for (i = 0, cnt = 1; i < cnt; i++) {
            if (mode == 0) {    // 物理補正値
                if ((app.btl_chr_add_str[use_idx] + app.btl_chr_add_str2[use_idx]) != 0) {
                    // Positive totals count the first stat twice; negative totals do not. Example:
                    // add_str 10 and add_str2 5 give +25%, turning 1000 into 1250; a total of -15
                    // gives 850.
                    if ((app.btl_chr_add_str[use_idx] + app.btl_chr_add_str2[use_idx]) > 0) {
                        m_dam += (m_dam * ((app.btl_chr_add_str[use_idx] << 1)
                            + app.btl_chr_add_str2[use_idx])) / 100;
                    } else {
                        m_dam += (m_dam * (app.btl_chr_add_str[use_idx]
                            + app.btl_chr_add_str2[use_idx])) / 100;
                    }
                }
                // Defense reduction is skipped for column 8 value 174 unless the defender's total
                // is negative. A negative total subtracts a negative amount and so raises damage,
                // e.g. -20 makes 1000 into 1200.
                if ((skill_data_tbl[app.skillIdxSta][8] != 174) || ((app.btl_chr_add_def[target_idx] + app.btl_chr_add_def2[target_idx]) < 0)) {
                    if ((app.btl_chr_add_def[target_idx] + app.btl_chr_add_def2[target_idx]) != 0) {
                        m_dam -= (m_dam * (app.btl_chr_add_def[target_idx] + app.btl_chr_add_def2[target_idx])) / 100;
                    }
                }
                // Effect 75 reduces damage for both sides, and effect 66 further down raises it
                // for both sides.
                work = soubi_kouka_chk(app, use_idx, 75);
                if (work != 0) {
                    m_dam -= (m_dam * work) / 100;
                }
                work = soubi_kouka_chk(app, target_idx, 75);
                if (work != 0) {
                    m_dam -= (m_dam * work) / 100;
                }
                work = soubi_kouka_chk(app, target_idx, 113);	// 攻撃力アップ耐性(即死)
                if (work != 0) {
                    m_dam -= (m_dam * work) / 100;
                }
                work = soubi_kouka_chk(app, use_idx, 66);	// 攻撃力アップ
                if (work != 0) {
                    m_dam += (m_dam * work) / 100;
                }
                work = soubi_kouka_chk(app, target_idx, 66);	// 攻撃力アップ
                if (work != 0) {
                    m_dam += (m_dam * work) / 100;
                }
                if (job_passive_chk(app, target_idx, 7) != 0) {
                    work = job_passive_num(app, target_idx, 7);
                    m_dam -= (m_dam * work) / 100;
                }
                // Below 30% HP, work becomes HP% / 10 + 1, a divisor of 1 to 3. Example: passive
                // 30 at 15% HP gives 30 / 2 = +15%; at 5% HP it gives +30%.
                if (job_passive_chk(app, use_idx, 8) != 0) {
                    work = (app.btl_chr_hp_write[use_idx] * 100) / app.btl_chr_hp_max[use_idx];
                    if (work < 30) {
                        work = (work / 10) + 1;
                        work = job_passive_num(app, use_idx, 8) / work;
                        m_dam = m_dam * (100 + work) / 100;
                    }
                }
                // Column 1 values 2, 4, 8 and 16 choose target effects 121, 122, 123 and 156;
                // other values get no reduction.
                if ((app.btl_com_dat == 9) || (app.btl_com_dat == 2)) {
                    if (skill_data_tbl[app.skillIdxSta][1] == 2) {
                        work = soubi_kouka_chk(app, target_idx, 121); // ダメージ減(菱)
                        if (work != 0) {
                            m_dam -= (m_dam * work) / 100;
                        }
                    } else if (skill_data_tbl[app.skillIdxSta][1] == 4) {
                        work = soubi_kouka_chk(app, target_idx, 122); // ダメージ減(火)
                        if (work != 0) {
                            m_dam -= (m_dam * work) / 100;
                        }
                    } else if (skill_data_tbl[app.skillIdxSta][1] == 8) {
                        work = soubi_kouka_chk(app, target_idx, 123); // ダメージ減(変)
                        if (work != 0) {
                            m_dam -= (m_dam * work) / 100;
                        }
                    } else if (skill_data_tbl[app.skillIdxSta][1] == 16) {
                        work = soubi_kouka_chk(app, target_idx, 156); // ダメージ減(獣)
                        if (work != 0) {
                            m_dam -= (m_dam * work) / 100;
                        }
                    }
                }
                // The constant is used only as a bit mask on btl_chr_flg3.
                if ((app.btl_chr_flg3[target_idx] & USER_KEY_BUTTON_MAX) != 0) {	// 命扇
                    m_dam = m_dam / 3;
                }
            } else if (mode == 1) {    // 魔法補正値
                // As in the physical block, a positive total counts the first stat twice.
                if ((app.btl_chr_add_mnd[use_idx] + app.btl_chr_add_mnd2[use_idx]) != 0) {
                    if ((app.btl_chr_add_mnd[use_idx] + app.btl_chr_add_mnd2[use_idx]) > 0) {
                        m_dam += (m_dam * ((app.btl_chr_add_mnd[use_idx] << 1)
                            + app.btl_chr_add_mnd2[use_idx])) / 100;
                    } else {
                        m_dam += (m_dam * (app.btl_chr_add_mnd[use_idx]
                            + app.btl_chr_add_mnd2[use_idx])) / 100;
                    }
                }
                // Here a negative defense total counts its first stat twice, so its penalty grows:
                // mdef -10 and mdef2 0 give +20%. The step is skipped for column 8 value 220
                // unless the total is negative.
                if ((app.btl_chr_add_mdef[target_idx] + app.btl_chr_add_mdef2[target_idx]) != 0) {
                    if ((skill_data_tbl[app.skillIdxSta][8] != 220) || ((app.btl_chr_add_mdef[target_idx] + app.btl_chr_add_mdef2[target_idx]) < 0)) {
                        if ((app.btl_chr_add_mdef[target_idx] + app.btl_chr_add_mdef2[target_idx]) < 0) {
                            m_dam -= (m_dam * ((app.btl_chr_add_mdef[target_idx] << 1)
                                + app.btl_chr_add_mdef2[target_idx])) / 100;
                        } else {
                            m_dam -= (m_dam * (app.btl_chr_add_mdef[target_idx]
                                + app.btl_chr_add_mdef2[target_idx])) / 100;
                        }
                    }
                }
                // Element reductions and effect 23 apply unless btl_com_dat is 3; effect 23 is
                // also skipped while bcombo_ply_flg is set.
                if (app.btl_com_dat != 3) {
                    if (skill_data_tbl[app.skillIdxSta][1] == 2) {
                        work = soubi_kouka_chk(app, target_idx, 121); // ダメージ減(菱)
                        if (work != 0) {
                            m_dam -= (m_dam * work) / 100;
                        }
                    } else if (skill_data_tbl[app.skillIdxSta][1] == 4) {
                        work = soubi_kouka_chk(app, target_idx, 122); // ダメージ減(火)
                        if (work != 0) {
                            m_dam -= (m_dam * work) / 100;
                        }
                    } else if (skill_data_tbl[app.skillIdxSta][1] == 8) {
                        work = soubi_kouka_chk(app, target_idx, 123); // ダメージ減(変)
                        if (work != 0) {
                            m_dam -= (m_dam * work) / 100;
                        }
                    } else if (skill_data_tbl[app.skillIdxSta][1] == 16) {
                        work = soubi_kouka_chk(app, target_idx, 156); // ダメージ減(獣)
                        if (work != 0) {
                            m_dam -= (m_dam * work) / 100;
                        }
                    }
                    if (!app.bcombo_ply_flg) {
                        work = soubi_kouka_chk(app, use_idx, 23);	// 魔力アップ
                        if (work != 0) {
                            m_dam += (m_dam * work) / 100;
                        }
                    }
                }
                work = soubi_kouka_chk(app, target_idx, 153);	// 魔力アップ耐性
                if (work != 0) {
                    m_dam -= (m_dam * work) / 100;
                }
                if ((app.btl_chr_flg3[target_idx] & 524288) != 0) {	// 結界反撃
                    m_dam = m_dam / 2;
                }
                // Passive 11 uses the same low-HP divisor as passive 8.
                if (job_passive_chk(app, use_idx, 11) != 0) {
                    work = (app.btl_chr_hp_write[use_idx] * 100) / app.btl_chr_hp_max[use_idx];
                    if (work < 30) {
                        work = (work / 10) + 1;
                        work = job_passive_num(app, use_idx, 11) / work;
                        m_dam = m_dam * (100 + work) / 100;
                    }
                }
                if (job_passive_chk(app, target_idx, 13) != 0) {
                    work = job_passive_num(app, target_idx, 13);
                    m_dam -= (m_dam * work) / 100;
                }
            }
            if (target_idx >= app.btl_ply_max) {	// 目標が敵
                // Column 8 value 219 gains 50% when the monster's column 21 shares a bit with
                // SYS_KEY_BUTTON_MOVE_END.
                if ((skill_data_tbl[app.skillIdxSta][8] == 219) && ((app.monster_dat_tbl[target_idx - app.btl_ply_max][21] & SYS_KEY_BUTTON_MOVE_END) != 0)) {
                    m_dam += m_dam / 2;
                }
                // Counts how many of scr_flg 480..494 (15 entries) equal 2 or 3, then sets the
                // multiplier: 0 gives 100, 1-5 give 120, 6-10 give 140, 11-14 give 160 and 15
                // gives 200. Index 156 is caught here, not by the next range.
                if ((app.skillIdxSta >= 129) && (app.skillIdxSta <= 156)) {
                    if (job_passive_chk(app, use_idx, 0) != 0) {
                        int flg_cnt = 0;
                        for (work = 480; work <= 494; work++) {
                            if ((app.scr_flg[work] == 2) || (app.scr_flg[work] == 3)) {
                                flg_cnt++;
                            }
                        }
                        work = 100;
                        if ((flg_cnt >= 1) && (flg_cnt < 6)) {
                            work = 120;
                        } else if ((flg_cnt >= 6) && (flg_cnt < 11)) {
                            work = 140;
                        } else if ((flg_cnt >= 11) && (flg_cnt < 15)) {
                            work = 160;
                        } else if (flg_cnt >= 15) {
                            work = 200;
                        }
                        m_dam = m_dam * work / 100;
                    }
                } else if ((app.skillIdxSta >= 156) && (app.skillIdxSta <= 183)) {
                    if (job_passive_chk(app, use_idx, 3) != 0) {
                        work = 100;
                        if (app.scr_flg[456] >= 1) {
                            work = 200;
                        } else if (app.scr_flg[442] >= 1) {
                            work = 160;
                        } else if (app.scr_flg[423] >= 1) {
                            work = 140;
                        } else if (app.scr_flg[418] >= 1) {
                            work = 120;
                        }
                        m_dam = m_dam * work / 100;
                    }
                }
                // Unlike the additive steps, these passives multiply by job_passive_num as a whole
                // percent, so a value below 100 lowers damage.
                if (job_passive_chk(app, use_idx, 6) != 0) {
                    if ((app.monster_dat_tbl[target_idx - app.btl_ply_max][21] & (1 << 16)) != 0) {
                        work = job_passive_num(app, use_idx, 6);
                        m_dam = m_dam * work / 100;
                    }
                }
                if (job_passive_chk(app, use_idx, 12) != 0) {
                    if ((app.monster_dat_tbl[target_idx - app.btl_ply_max][21] & (1 << 17)) != 0) {
                        work = job_passive_num(app, use_idx, 12);
                        m_dam = m_dam * work / 100;
                    }
                }
                if (job_passive_chk(app, use_idx, 16) != 0) {
                    // Passive 16 applies only when column 21 has none of bits 16, 17 and 10.
                    if ((app.monster_dat_tbl[target_idx - app.btl_ply_max][21] & ((1 << 16) + (1 << 17) + (1 << 10))) == 0) {
                        work = job_passive_num(app, use_idx, 16);
                        m_dam = m_dam * work / 100;
                    }
                }
                if (job_passive_chk(app, use_idx, 21) != 0) {
                    // Passive 21 needs full HP, and passive 9 below needs btl_keep_sp to equal max
                    // SP.
                    if (app.btl_chr_hp_write[use_idx] == app.btl_chr_hp_max[use_idx]) {
                        work = job_passive_num(app, use_idx, 21);
                        m_dam = m_dam * work / 100;
                    }
                }
                if (job_passive_chk(app, use_idx, 9) != 0) {
                    if (app.btl_keep_sp == app.btl_chr_sp_max[use_idx]) {
                        work = job_passive_num(app, use_idx, 9);
                        m_dam = m_dam * work / 100;
                    }
                }
            } else {
                // Damage to a player doubles when scr_flg[142] is 1 and scr_hensu[18] * 3 +
                // scr_hensu[19] equals 2.
                if ((app.scr_flg[142] == 1) && ((app.scr_hensu[18] * 3) + app.scr_hensu[19]) == 2) {
                    m_dam *= 2;
                }
                if (job_passive_chk(app, target_idx, 19) != 0) {
                    // The chance is job_passive_num percent. Subtracting half rounds in the
                    // player's disfavour: 7 becomes 4.
                    if ((srnd(app) % 100) < job_passive_num(app, target_idx, 19)) {
                        m_dam -= m_dam / 2;
                    }
                }
                // Same low-HP divisor as passive 8, but it lowers damage to the target.
                if (job_passive_chk(app, target_idx, 20) != 0) {
                    work = (app.btl_chr_hp_write[target_idx] * 100) / app.btl_chr_hp_max[target_idx];
                    if (work < 30) {
                        work = (work / 10) + 1;
                        work = job_passive_num(app, target_idx, 20) / work;
                        m_dam -= m_dam * work / 100;
                    }
                }
            }
            // Scales damage by the attacker's total agility over 200, so 200 leaves it unchanged
            // and 100 halves it. Flag bit 29 first adds 60% to that agility.
            if (skill_data_tbl[app.skillIdxSta][8] == 190) {
                work = app.btl_chr_agl[use_idx] + app.btl_chr_agl2[use_idx]
                       + (app.btl_chr_agl[use_idx]*(app.btl_chr_add_agl[use_idx] + app.btl_chr_add_agl2[use_idx])) / 100 + hinshi_param_get(app, use_idx, app.btl_chr_agl[use_idx]);
                if ((app.btl_chr_flg[use_idx] & 1 << 29) != 0) {
                    work += (work * 60) / 100;
                }
                m_dam = (m_dam * work) / 200;
            }
            // When the target has flag2 bit 2, only columns 8 or 9 at 124 matter (+50%). The
            // column 12 percent for column 9 value 179 applies only when that bit is clear.
            if ((app.btl_chr_flg2[target_idx] & 1 << 2) != 0) {	// 与ダメージ頑強
                if ((skill_data_tbl[app.skillIdxSta][8] == 124) || (skill_data_tbl[app.skillIdxSta][9] == 124)) {
                    m_dam += (m_dam * 5) / 10;
                }
            } else if (skill_data_tbl[app.skillIdxSta][9] == 179) {
                m_dam = (m_dam * skill_data_tbl[app.skillIdxSta][12]) / 100;
            }
            if ((app.btl_chr_flg2[use_idx] & 1 << 11) != 0) {
                m_dam += (m_dam * 30) / 100;
            }
            if ((app.btl_chr_flg2[use_idx] & 1 << 8) != 0) {	// パワーキャスト
                m_dam += m_dam * 2;
            }
            if ((app.btl_chr_flg[target_idx] & 1 << 9) != 0) {	// 命の盾
                m_dam = m_dam / 2;
            }
            if ((app.btl_chr_flg2[target_idx] & 1 << 8) != 0) {	// 影法師夜
                m_dam += m_dam / 2;
            }
            if ((app.btl_chr_flg3[use_idx] & 1 << 22) != 0) {	// 与ダメージ２倍(単体対象)
                m_dam += m_dam;
            }
            if ((app.btl_chr_flg2[target_idx] & 1 << 22) != 0) {	// 影法師夜２(単体対象)
                work = soubi_kouka_chk(app, use_idx, 37);
                if (work != 0) {
                    m_dam += (m_dam * work) / 100;
                }
            }
            // Attacker status bit 16 (+30%) takes precedence over bit 8 (-25%).
            if ((app.btl_chr_stat[use_idx] & 1 << 16) != 0) {
                m_dam += (m_dam * 30) / 100;
            } else if ((app.btl_chr_stat[use_idx] & 1 << 8) != 0) {
                m_dam -= m_dam >> 2;
            }
            if ((app.btl_chr_flg2[target_idx] & 1 << 26) != 0) { // 味方をかばう(障害物)
                m_dam = m_dam >> 1;
            }
            if ((app.btl_chr_stat[target_idx] & 1 << 16) != 0) {
                m_dam += (m_dam * 30) / 100;
            }
            // Only player-versus-monster hits in either direction double against a target with a
            // nonzero vector.
            if (((target_idx < app.btl_ply_max) && (use_idx >= app.btl_ply_max)) || ((target_idx >= app.btl_ply_max) && (use_idx < app.btl_ply_max))) {	// 線上布陣
                if (app.btl_chr_vector[target_idx] != 0) {
                    m_dam = m_dam << 1;
                }
            }
            if (app.nakama_kougeki_flg) {	// 仲間全体攻撃
                m_dam = m_dam >> 1;
            }
            // The combo count is capped at 200 and divided by 5 before the multiply. Example: 200
            // adds m_dam * 40 / KEY_MANUVA.
            if (app.skl_combo_num > 0) {
                work = app.skl_combo_num;
                if (work >= 200) {
                    work = 200;
                }
                m_dam += m_dam * (work / 5) / KEY_MANUVA;
            }
            if (app.btl_com_dat == 9 || app.btl_com_dat == 2) {
                if (skill_data_tbl[app.skillIdxSta][9] == 160) {
                    if (!app.btl_esc_flg) {
                        m_dam = m_dam >> 1;
                    }
                }
            }
            if ((skill_data_tbl[app.skillIdxSta][8] == 189) || (skill_data_tbl[app.skillIdxSta][9] == 189)) {
                if (app.btl_chr_pos[target_idx] != 0) {
                    m_dam = m_dam >> 1;
                }
            }
            if ((app.btl_chr_flg[use_idx] & 1 << 23) != 0) {
                m_dam = m_dam << 1;
            }
            // Attacker bit 31 (x8) wins over bit 25 (half). On the target, bit 31 halves and bit
            // 25 doubles, with bit 31 tested first.
            if ((app.btl_chr_flg2[use_idx] & (1 << 31)) != 0) {	// 必中
                m_dam = m_dam * 8;
            } else if ((app.btl_chr_flg2[use_idx] & 1 << 25) != 0) {	// ブラインド
                m_dam = m_dam >> 1;
            }
            if ((app.btl_chr_flg2[target_idx] & (1 << 31)) != 0) {	// 回避率低下
                m_dam /= 2;
            } else if ((app.btl_chr_flg2[target_idx] & 1 << 25) != 0) {	// 回避率上昇
                m_dam = m_dam * 2;
            }
            if (app.sensei_flg) {	// 先制攻撃
                work = soubi_kouka_chk(app, use_idx, 20);
                if (work != 0) {
                    m_dam += (m_dam * work) / 100;
                }
            }
            if (app.btl_up_damage[use_idx] != 0) {
                m_dam += (m_dam * app.btl_up_damage[use_idx]) / 100;
            }
            // Adds the combo count as a percent, capped at 400, so damage grows at most fivefold.
            if (soubi_kouka_chk(app, use_idx, 80) != 0) { // 先制攻撃3倍
                work = app.skl_combo_num;
                if (work > 400) {
                    work = 400;
                }
                m_dam += (m_dam * work) / 100;
            }
            work = soubi_kouka_chk(app, use_idx, 21);
            if (work != 0) {
                m_dam += (m_dam * work) / 100;
            }
            work = soubi_kouka_chk(app, target_idx, 115);
            if (work != 0) {
                m_dam -= (m_dam * work) / 100;
            }
            if (app.btl_com_dat == 9) {
                work = soubi_kouka_chk(app, use_idx, 28);
                if (work != 0) {
                    m_dam += (m_dam * work) / 100;
                }
            }
            if ((app.btl_com_dat == 9) || (app.bcombo_ply_flg)) {
                work = soubi_kouka_chk(app, use_idx, 13);
                if (work != 0) {
                    m_dam += (m_dam * work) / 100;
                }
            }
            // Removing a sixth turns 600 into 500.
            if (app.bcombo_ply_flg) {
                m_dam -= m_dam / 6;
            }
        }
        // Player targets use the percent table. For monsters, column 21 bit 13 halves damage and
        // is tested before bit 6, which forces damage to 1.
        if (mode == 0) {
            if (target_idx < app.btl_ply_max) {
                m_dam = (m_dam * buturi_dam_bairitu[app.scr_hensu[269 + target_idx]]) / 100;
            } else if ((app.monster_dat_tbl[target_idx - app.btl_ply_max][21] & (1 << 13)) != 0) {
                m_dam /= 2;
            } else if ((app.monster_dat_tbl[target_idx - app.btl_ply_max][21] & (1 << 6)) != 0) {
                m_dam = 1;
            }
        } else {
            // Other modes scale only player targets; monster damage passes unchanged.
            if (target_idx < app.btl_ply_max) {
                m_dam = (m_dam * mahou_dam_bairitu[app.scr_hensu[269 + target_idx]]) / 100;
            }
        }
        // Applies only when column 8 or 9 is 187 and column 3 or column 2 holds one of the listed
        // values.
        if ((skill_data_tbl[app.skillIdxSta][8] == 187) || (skill_data_tbl[app.skillIdxSta][9] == 187)) {
            if ((skill_data_tbl[app.skillIdxSta][3] == 13) || (skill_data_tbl[app.skillIdxSta][3] == 15) || (skill_data_tbl[app.skillIdxSta][3] == 11) || (skill_data_tbl[app.skillIdxSta][3] == 6) || (skill_data_tbl[app.skillIdxSta][3] == 8) || (skill_data_tbl[app.skillIdxSta][2] == 2) || (skill_data_tbl[app.skillIdxSta][2] == 1)) {
                if (skill_data_tbl[app.skillIdxSta][9] == 226) {
                    // Adds half the damage for each earlier hit. Example: dam_req_num 3 adds twice
                    // half, doubling the damage.
                    m_dam += (m_dam >> 1) * (app.dam_req_num - 1);
                } else {
                    // Removes 5% per count, e.g. 20% at 4, then raises the count.
                    m_dam -= (m_dam * (app.dam_req_num * 5)) / 100;
                    // By precedence the test is column 9 = 197, or column 2 at 1 or 2 with nonzero
                    // column 3. In that case the count rises only when dam_req_idx equals the
                    // target.
                    if ((skill_data_tbl[app.skillIdxSta][9] == 197) || ((skill_data_tbl[app.skillIdxSta][2] == 2) || (skill_data_tbl[app.skillIdxSta][2] == 1)) && (skill_data_tbl[app.skillIdxSta][3] != 0)) {
                        if (app.dam_req_idx == target_idx) {
                            app.dam_req_num++;
                        }
                    } else {
                        app.dam_req_num++;
                    }
                }
            }
        }
        // The value goes through long_damage_counter_stop before the narrowing cast to int.
        m_dam = long_damage_counter_stop(app, m_dam);
        dam = (int)m_dam;
        return dam;
    }
}
