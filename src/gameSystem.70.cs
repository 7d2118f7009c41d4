/*
 * Applies a battle character's death to the battle state: the character is found by idx, where
 * indices below btl_ply_max are players and the rest are enemies whose slot is idx - btl_ply_max.
 * A few flag bits are read first, then HP is zeroed, the character is cleared and removed from the
 * action queue, and the code splits by side. The player side removes lock-ons and attached effect
 * objects and pulls boosted HP/SP maxima back to their base caps. The enemy side adds experience
 * and gold, rolls item drops into the parallel getItem, getItemRareLv and getItemEmyLv arrays (at
 * most 8 entries), and advances sub-quest and metal counters. At the end the saved flag bits are
 * set again, references to idx held by other characters are cleared, and the mission-end check
 * runs.
 */
using System;
using UnityEngine;

public partial class gameSystem {
    /// <summary>
    /// In the code shown, mode 2 skips the enemy effect position, the whole reward and drop section
    /// and counter 1099. Mode 3 raises gold by 30%, skips counter 1099 and selects sub-quest rows
    /// whose column 5 is 1. Mode 4 matches sub-quest rows of either kind. Other values act as a
    /// normal kill: rewards are given and rows with column 5 equal to 0 are counted.
    /// </summary>
    private void btl_death_set(gameSystem.GameLib app, int idx, int mode) {
        // work1 carries experience and work2 carries gold through the reward math. work3 and work4
        // hold overkill bonus values. They are long so that the products formed before each
        // division by 100 have room before being cast to int.
        long work1, work2, work3, work4;
        // These locals record flag bits before btl_chr_clear runs, so the bits can be set again
        // near the end of the method whatever that reset did to them.
        int def_dlg_no = 0;
        int per, max;
        int oka, kabau_per;
        int exp_rate = 1;
        int gold_rate = 1;
        bool drop_flg = false;
        bool high_drop_flg = false;
        bool mon_appear_flg = false;
        bool msg_flg = false;
        bool tag_jump_flg = false;
        bool spt_break_recover_flg = false;
        bool eq_btl_end = false;
        int i;

        // The enemy's number is sent to the monster encyclopedia request with argument 2 before
        // any state is torn down.
        if (idx >= app.btl_ply_max) {
            monster_zukan_info_set_req(app, (int) (app.btl_emy_no[idx - app.btl_ply_max]), 2);
        }

        // Flag bit 4 in btl_chr_flg2 works differently per side. For an enemy it is remembered and
        // re-applied at the end together with stat bit 16384. For a player the floating position
        // is reset at once instead.
        if ((app.btl_chr_flg2[idx] & 4) != 0) {
            if (idx >= app.btl_ply_max) {
                tag_jump_flg = true;
            } else {
                btl_fuyuu_pos_reset(app, idx);
            }
        }

        // This bit is only used later on the player side, where it restores the scale kept in
        // btl_chr_scale_kp.
        if ((app.btl_chr_flg2[idx] & 0x02000000) != 0) {
            spt_break_recover_flg = true;
        }

        // btl_act_que_tbl[0] is the character currently acting. When that character is the one
        // dying, the KEY_DIR_2 bit is set in other_flg. The drop-duplication checks further down
        // require that bit to be clear, so in this case no duplicate drop is made during this
        // call. The combo state is also reset.
        if (idx == app.btl_act_que_tbl[0]) {
            app.other_flg |= KEY_DIR_2;        // この値がほんとにあっているかわからないが、原版を辿ると、ここまでくる。
            app.bcombo_ply_flg = false;
        }

        if ((app.btl_chr_flg[idx] & 0x02000000) != 0) {
            def_dlg_no = 1;
        }

        if ((app.btl_chr_flg3[idx] & 0x00000080) != 0) {
            mon_appear_flg = true;
        }

        if ((app.btl_chr_flg3[idx] & KEY_DIR_2) != 0) {
            msg_flg = true;
        }

        if ((app.btl_chr_flg3[idx] & 0x00000004) != 0) {
            eq_btl_end = true;
        }

        // A pending color change is only requested when either flag is set. The target is tinted
        // (102,102,255) if flg2 bit 0x01000000 is also set, and plain (255,255,255) otherwise.
        if (((app.btl_chr_flg2[idx] & (SYS_KEY_BUTTON_ON)) != 0) || ((app.btl_chr_flg[idx] & 0x00800000) != 0)) {
            if ((app.btl_chr_flg2[idx] & 0x01000000) != 0) {
                btl_chr_color_req_set(app, idx, 102, 102, 255, KEY_DIR_16, 0);
            } else {
                btl_chr_color_req_set(app, idx, 255, 255, 255, KEY_DIR_16, 0);
            }
        }

        if (idx < app.btl_ply_max) {
            // プレイヤー
        } else {
            // The enemy's HP has to be stored here, because HP is set to 0 a few lines below.
            app.keep_death_hp[idx - app.btl_ply_max] = app.btl_chr_hp[idx];
            // When a player killed the enemy, that player's tr gauge rises by 10, or by only 2
            // while btl_esc_flg is set.
            if (app.btl_act_que_tbl[0] < app.btl_ply_max) {
                if (!app.btl_esc_flg) {
                    tr_gauge_add(app, 10, (int) (app.btl_act_que_tbl[0]));
                } else {
                    tr_gauge_add(app, 2, (int) (app.btl_act_que_tbl[0]));
                }
            }
        }

        // Both the live HP and its display/write copy are zeroed before clearing and dequeuing, so
        // later code in this method sees the character at 0 HP.
        app.btl_chr_hp[idx] = 0;
        app.btl_chr_hp_write[idx] = 0;
        btl_chr_clear(app, idx);
        btl_que_chr_del(app, idx);
        app.btl_chr_death += 1;

        if (idx < app.btl_ply_max) {
            // プレイヤー
            app.btl_ply_death += 1;
            // scr_hensu[269 + idx] maps the player's battle slot to a character number. This
            // method uses that number as an offset into several per-character scr_hensu tables.
            app.scr_hensu[800 + app.scr_hensu[269 + idx]] = 0;       // 経験値の初期化（大勝利で取得できる経験値のこと。）
            app.btl_chr_bp_write[idx] = 0;
            // A dying player loses 20 from their own tr gauge.
            tr_gauge_add(app, -20, idx);
            // tag_lock_idx is indexed by enemy slot, so the loop runs over the enemy index range
            // and drops any enemy lock-on that points at this player.
            for (i = app.btl_ply_max ; i < app.btl_chr_max ; i ++) {
                if (app.tag_lock_idx[i - app.btl_ply_max] == idx) {
                    app.tag_lock_idx[i - app.btl_ply_max] = -1;         // ロックオン解除
                }
            }
            btl_obj_animation_req_clear(app, app.scr_hensu[269 + idx]);
            btl_animation_req(app.scr_hensu[269 + idx], 8, 0.0f, 0);      // 倒れるモーション
            // Each attached effect object is destroyed only if present, and its slot is set to
            // null so later code does not destroy it a second time. Every destruction also sets
            // res_unload_req_flg.
            if (app.btl_efe_obj_id[app.scr_hensu[269 + idx]] != null) {
                UnityEngine.Object.Destroy(app.btl_efe_obj_id[app.scr_hensu[269 + idx]]);           // 状態異常エフェクト消去
                app.btl_efe_obj_id[app.scr_hensu[269 + idx]] = null;
                GSYS.res_unload_req_flg = 1;                    // リソースの解放
            }

            if (app.btl_efe_obj_id_ijou[idx] != null) {
                UnityEngine.Object.Destroy(app.btl_efe_obj_id_ijou[idx]);               // 盾のエフェクトも消去
                app.btl_efe_obj_id_ijou[idx] = null;
                GSYS.res_unload_req_flg = 1;                    // リソースの解放
            }

            if (app.limit_efe_obj_id[idx] != null) {
                UnityEngine.Object.Destroy(app.limit_efe_obj_id[idx]);               // 天上のリングも消去
                app.limit_efe_obj_id[idx] = null;
                GSYS.res_unload_req_flg = 1;                    // リソースの解放
            }

            app.btl_ply_zoku[0] = -1;                           // 属性もクリア
            // Max HP above the base value from chr_para_get parameter 8 is cut back, and lower
            // values are kept. For example, max 1200 with base 1000 becomes 1000, while max 900
            // stays 900.
            if (app.btl_chr_hp_max[idx] > chr_para_get(app, app.scr_hensu[269 + idx], 8)) {
                app.btl_chr_hp_max[idx] = chr_para_get(app, app.scr_hensu[269 + idx], 8);
            }
            // The SP cap is the sum of three per-character scr_hensu entries at offsets 418, 554
            // and 730. For example, 40 + 10 + 5 caps max SP at 55.
            if (app.btl_chr_sp_max[idx] > app.scr_hensu[418 + app.scr_hensu[269 + idx]] + app.scr_hensu[554 + app.scr_hensu[269 + idx]] + app.scr_hensu[730 + app.scr_hensu[269 + idx]]) {
                app.btl_chr_sp_max[idx] = app.scr_hensu[418 + app.scr_hensu[269 + idx]] + app.scr_hensu[554 + app.scr_hensu[269 + idx]] + app.scr_hensu[730 + app.scr_hensu[269 + idx]];
            }
            // The write value is clamped to the new maximum before btl_chr_sp is rebuilt from it,
            // so current SP never exceeds the reduced cap.
            if (app.btl_chr_sp_write[idx] > app.btl_chr_sp_max[idx]) app.btl_chr_sp_write[idx] = app.btl_chr_sp_max[idx];

            app.btl_chr_sp[idx] = get_btl_chr_sp_write(app, idx);

            // The kept scale factor is passed as a whole-number percentage, so 1.0f becomes 100
            // and 1.25f becomes 125.
            if (spt_break_recover_flg) {
                // スキル盾でキャラを倒してしまっていた場合は
                btl_chr_scale_req_set(app, idx, (int) (app.btl_chr_scale_kp[idx, 0] * 100.0f), KEY_DIR_16, 10);         // 盾を外したときに大きさを戻す
            }

            // If this player was the one covering damage for others, the cover target is cleared.
            if (app.btl_dam_kabau_chr != -1 && app.btl_dam_kabau_chr == idx) {
                app.btl_dam_kabau_chr = -1;
            }
        } else {
            // エネミー
            if (app.com_set_selUse == idx - app.btl_ply_max) {
                app.com_set_selUse = -1;
                app.com_set_area_check = -1;
            }
            // The effect position is set only when non_jaaku_mon_chk returns 0 and mode is not 2.
            // For enemy numbers, the condition below is true below 999 and from 1005 upward, so
            // numbers 999 to 1004 skip it.
            if (non_jaaku_mon_chk(app, idx) == 0 && mode != 2) {
                if (app.btl_emy_no[idx - app.btl_ply_max] < 999 || (app.btl_emy_no[idx - app.btl_ply_max] >= 999 && app.btl_emy_no[idx - app.btl_ply_max] < 999 || app.btl_emy_no[idx - app.btl_ply_max] >= 1005)) {
                    // 防御モンスター、奈落ボス以外は、エフェクト位置を設定
                    efe_pos_set(app, idx, 0);
                }
            }
            // The live monster count drops by one and the enemy's area data is removed, whether or
            // not rewards follow.
            app.btl_mst_max -= 1;
            area_data_del(app, idx);

            // Rewards, drops and counter 1099 are all skipped when hoshoku_flg is set or mode is
            // 2.
            if (!app.hoshoku_flg && mode != 2) {
                // 逃走した時はドロップ無し。
                // エアトス経験値倍増計算
                oka = 0;
                // oka is a level allowance chosen by game level scr_flg[140]: 7 at level 2, 14 at
                // level 3, and 0 otherwise.
                if (app.scr_flg[140] == 2) {       // ゲームレベル
                    oka = 7;
                } else {
                    if (app.scr_flg[140] == 3) {
                        oka = 14;
                    }
                }

                // kabau_per is a percentage applied to experience and gold. It only changes when
                // the party's average level is above the enemy's level. For example, average 30
                // against enemy level 20 with oka 7 gives 100 - 10*(30-27) = 70. Average 22
                // against level 20 with oka 7 gives 100 - 10*(22-27) = 150. Large gaps are raised
                // to the KEY_DIR_ANA_ALL floor.
                kabau_per = 100;
                if (app.btl_chr_lv_ave > app.btl_emy_lv[idx - app.btl_ply_max]) {
                    kabau_per -= (10 * (app.btl_chr_lv_ave - (app.btl_emy_lv[idx - app.btl_ply_max] + oka)));       // なんかヘンテコ（が移植なので、念のためそのまま移植）
                    if (kabau_per < KEY_DIR_ANA_ALL) {
                        kabau_per = KEY_DIR_ANA_ALL;
                    }
                }

                per = max = 0;
                work1 = work2 = 0L;
                // Base experience comes from monster column 14 and base gold from column
                // KEY_DIR_1. Both are multiplied by 10 when bit 0x800 is set in column KEY_DIR_7.
                if ((app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_7] & 0x00000800) != 0) {
                    // エアトス指定
                    work1 = (((((app.monster_dat_tbl[idx - app.btl_ply_max][14]) * 100) / 100) * 10));          // 10倍
                    work2 = (((((app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_1]) * 100) / 100) * 10));          // 10倍
                } else {
                    work1 = ((((app.monster_dat_tbl[idx - app.btl_ply_max][14]) * 100) / 100));
                    work2 = ((((app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_1]) * 100) / 100));
                }
                // Integer math truncates here: 200 gold becomes 260, while 7 gold becomes 9.
                if (mode == 3) {
                    work2 = work2 * 130 / 100;		// 超必死モードは手に入るゴールドが1.3倍
                }

                // The tripling applies only when btl_esc_flg is set and flg2 bit 0x00400000 is on.
                // Both experience and gold are tripled.
                if (app.btl_esc_flg) {
                    // ガチ敵倍増計算
                    if ((app.btl_chr_flg2[idx] & 0x00400000) != 0) {
                        work1 = (work1 * 300 / 100);
                        work2 = (work2 * 300 / 100);
                    }
                }

                // The enemy type (low byte of column 0) and the game level select a percentage
                // row. Column 6 scales experience and column 7 scales gold. For example, 50
                // experience with a table value of 150 gives 75.
                work1 = (work1 * emy_nanido_per_tbl[app.monster_dat_tbl[idx - app.btl_ply_max][0] < 0 ? -1 : (app.monster_dat_tbl[idx - app.btl_ply_max][0]) & 0xff, (int) (app.scr_flg[140]), 6] / 100);           // ゲームレベルによって獲得経験値・金額が変わる計算
                work2 = (work2 * emy_nanido_per_tbl[app.monster_dat_tbl[idx - app.btl_ply_max][0] < 0 ? -1 : (app.monster_dat_tbl[idx - app.btl_ply_max][0]) & 0xff, (int) (app.scr_flg[140]), 7] / 100);           // ゲームレベルによって獲得経験値・金額が変わる計算

                // The multiplier 4000/100 is 40, so 30 experience becomes 1200.
                if ((app.btl_chr_flg2[idx] & 0x08000000) != 0) {
                    // 本当に似ている敵を倒したときの経験値増加がここに来る
                    work1 = work1 * 4000 / 100;
                    work2 = work2 * 4000 / 100;
                }

                // After kabau_per is applied, experience is raised to at least 1, but gold is
                // allowed to stay at 0.
                work1 = (work1 * kabau_per / 100);
                if (work1 == 0) {
                    work1 = 1;
                }
                work2 = (work2 * kabau_per / 100);

                // The overkill bonus uses 5% of experience for each kill beyond the first. For
                // example, work1 200 with over_kill_num 3 gives 200*5*2/100 = 20. Both bonuses
                // have a minimum of 1.
                if (app.over_kill_num[idx] > 1) {
                    work3 = (((work1 * 5) * (app.over_kill_num[idx] - 1)) / 100);
                    if (work3 <= 0) {
                        work3 = 1;
                    }
                    app.btl_get_exp_bonus += (int) (work3);

                    // The gold bonus percentage is (over_kill_num - 2) / 2 + 5, capped at 10.
                    // Counts 3 and 4 give 5%, 8 gives 8%, and 12 or more give 10%. For example,
                    // 300 gold at 5% adds 15.
                    work4 = ((app.over_kill_num[idx] - 2) / 2) + 5;
                    if (work4 > 10) {
                        work4 = 10;
                    }
                    work3 = (work2 * work4) / 100;
                    if (work3 <= 0) {
                        work3 = 1;
                    }
                    app.btl_get_gold_bonus += (int) (work3);
                }

                app.btl_get_exp += (int) (work1);
                app.btl_get_gold += (int) (work2);

                app.btl_get_exp_bonus += (int) (work1 * (exp_rate - 1));
                app.btl_get_gold_bonus += (int) (work2 * (gold_rate - 1));

                // These are running totals for the battle, so the caps at 9999999 apply to the sum
                // over all enemies killed so far.
                if (app.btl_get_exp > 9999999) {
                    app.btl_get_exp = 9999999;
                }
                if (app.btl_get_gold > 9999999) {
                    app.btl_get_gold = 9999999;
                }
                if (app.btl_get_exp_bonus > 9999999) {
                    app.btl_get_exp_bonus = 9999999;
                }
                if (app.btl_get_gold_bonus > 9999999) {
                    app.btl_get_gold_bonus = 9999999;
                }

                // When scr_flg[142] is 2, the battle-wide totals are reset to 0 on every enemy
                // kill, not just this enemy's share.
                if (app.scr_flg[142] == 2) {
                    // ゲームクリアしているとスコアはもらえない。
                    app.btl_get_exp = 0;
                    app.btl_get_gold = 0;
                    app.btl_get_exp_bonus = 0;
                    app.btl_get_gold_bonus = 0;
                }

                // Skill points are not added in this method. They are only clamped to 9999 here.
                if (app.btl_get_skill_point >= 9999) {
                    app.btl_get_skill_point = 9999;
                }
                if (app.btl_get_skill_point_bonus >= 9999) {
                    app.btl_get_skill_point_bonus = 9999;
                }

                drop_flg = false;
                // Drops are considered only while fewer than 8 items are recorded and scr_flg[142]
                // is not 1. Every drop writes the item, its rarity and the enemy's level at the
                // same index, then advances get_item_cnt.
                if (app.get_item_cnt < 8 && app.scr_flg[142] != 1) {
                    if (!app.btl_esc_flg) {
                        // 土下座じゃない
                        if (app.scr_flg[142] == 2) {
                            // ゲームクリア後は通常の敵が落とすアイテムが落ちる
                            if (srnd(app) % 100 < KEY_DIR_ANA_ALL) {
                                // 一定の確率で高級品を落とすのでまずはテーブルをチェック
                                if (app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_3] != -1) {
                                    // In this branch a KEY_DIR_ANA_ALL percent roll puts the rare
                                    // column first, falling back to the normal column. When the
                                    // roll misses, the order is normal first, then rare.
                                    app.getItemEmyLv[app.get_item_cnt] = app.btl_emy_lv[idx - app.btl_ply_max];
                                    app.getItemRareLv[app.get_item_cnt] = 1;
                                    app.getItem[app.get_item_cnt++] = (short) (app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_3]);
                                    drop_flg = true;
                                } else {
                                    if (app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_2] != -1) {
                                        app.getItemEmyLv[app.get_item_cnt] = app.btl_emy_lv[idx - app.btl_ply_max];
                                        app.getItemRareLv[app.get_item_cnt] = 0;
                                        app.getItem[app.get_item_cnt++] = (short) (app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_2]);
                                        drop_flg = true;
                                    }
                                }
                            } else {
                                if (app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_2] != -1) {
                                    app.getItemEmyLv[app.get_item_cnt] = app.btl_emy_lv[idx - app.btl_ply_max];
                                    app.getItemRareLv[app.get_item_cnt] = 0;
                                    app.getItem[app.get_item_cnt++] = (short) (app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_2]);
                                    drop_flg = true;
                                } else {
                                    if (app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_3] != -1) {
                                        app.getItemEmyLv[app.get_item_cnt] = app.btl_emy_lv[idx - app.btl_ply_max];
                                        app.getItemRareLv[app.get_item_cnt] = 1;
                                        app.getItem[app.get_item_cnt++] = (short) (app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_3]);
                                        drop_flg = true;
                                    }
                                }
                            }
                        } else {
                            // Outside that state the choice is not random: the rare column
                            // KEY_DIR_3 wins whenever it is not -1, and otherwise the normal
                            // column KEY_DIR_2 is used. No effect is requested for these drops,
                            // and high_drop_flg is not set.
                            if (app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_3] != -1) {
                                // 高級品テーブルがある場合はこっち
                                app.getItemEmyLv[app.get_item_cnt] = app.btl_emy_lv[idx - app.btl_ply_max];
                                app.getItemRareLv[app.get_item_cnt] = 1;
                                app.getItem[app.get_item_cnt++] = (short) (app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_3]);
                                drop_flg = true;
                            } else {
                                if (app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_2] != -1) {
                                    // 通常品テーブルがある場合はこっち
                                    app.getItemEmyLv[app.get_item_cnt] = app.btl_emy_lv[idx - app.btl_ply_max];
                                    app.getItemRareLv[app.get_item_cnt] = 0;
                                    app.getItem[app.get_item_cnt++] = (short) (app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_2]);
                                    drop_flg = true;
                                }
                            }

                            // 盤面固有のドロップが出るように。
                            if (app.scr_hensu[317] >= 0 && app.scr_hensu[317] < board_drop_mon_tbl.Length && board_drop_mon_tbl[app.scr_hensu[317]].Length > 0) {
                                // A board-specific item is also added when scr_hensu[317] is a
                                // valid index into board_drop_mon_tbl and that board's list is not
                                // empty. The item is chosen by srnd modulo the list length, so a
                                // list of 4 gives positions 0 to 3.
                                app.getItemEmyLv[app.get_item_cnt] = app.btl_emy_lv[idx - app.btl_ply_max];
                                app.getItemRareLv[app.get_item_cnt] = 0;

                                try {
                                    i = srnd(app);
                                    i = i % board_drop_mon_tbl[app.scr_hensu[317]].Length;

                                    app.getItem[app.get_item_cnt++] = (short) (board_drop_mon_tbl[app.scr_hensu[317]][i] + 3000);        // 特殊アイテムは3000はコードの都合上足しておく。実際に手に入れる時に引けばよい
                                } catch (System.Exception) {
                                    // If choosing or storing the board item throws, item 0 is
                                    // recorded in its place and drop_flg is still set.
                                    app.getItem[app.get_item_cnt++] = 0;
                                }

                                drop_flg = true;
                            }
                        }
                    } else {
                        // 土下座の場合
                        i = KEY_DIR_6;
                        // This is the btl_esc_flg path. The drop chance in percent starts at
                        // KEY_DIR_6 and is raised by the extra overkills, by owning item 473, by
                        // drop_percentage_up, and by the acting character's job passive KEY_DIR_1.
                        // For example, a base plus 2 extra overkills plus a drop_percentage_up of
                        // 5 gives base + 7.
                        if (app.over_kill_num[idx] > 1) {
                            i += (app.over_kill_num[idx] - 1);
                        }
                        if (get_have_item_num(app, 473, 1, 0) > 0) {        // 黒獅子の焼き印
                            i += KEY_DIR_ANA_ALL;
                        }
                        if (app.drop_percentage_up > 0) {
                            i += app.drop_percentage_up;
                        }
                        if (job_passive_chk(app, app.btl_act_que_tbl[0], KEY_DIR_1) != 0) {
                            i += job_passive_num(app, app.btl_act_que_tbl[0], KEY_DIR_1);
                        }

                        // A drop needs a first roll below i. A rare item also needs a second roll
                        // below KEY_DIR_ANA_ALL and a third roll below 10. Otherwise the normal
                        // column is tried. Missing columns yield no item and no fallback.
                        if (srnd(app) % 100 < i) {
                            if (srnd(app) % 100 < KEY_DIR_ANA_ALL) {
                                if (srnd(app) % 100 < 10) {
                                    // 高級品
                                    if (app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_3] != -1) {
                                        app.getItemEmyLv[app.get_item_cnt] = app.btl_emy_lv[idx - app.btl_ply_max];
                                        app.getItemRareLv[app.get_item_cnt] = 1;
                                        app.getItem[app.get_item_cnt++] = (short) (app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_3]);
                                        drop_flg = true;
                                        high_drop_flg = true;

                                        efe_pos_set(app, idx, 0);
                                        // The effect is placed at the enemy's position from
                                        // efe_pos_set. Its kind comes from drop_item_efe_no_get
                                        // using the item and its rarity (1 rare, 0 normal, 2
                                        // highest).
                                        effect_request2(drop_item_efe_no_get(app, (int) (app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_3]), 1), app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx + 1, 0, btl_efe_size_get(app, idx), tag_pos_vec_get(app, idx), tag_pos_vec_get(app, idx));
                                    }
                                } else {
                                    // 通常品
                                    if (app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_2] != -1) {
                                        app.getItemEmyLv[app.get_item_cnt] = app.btl_emy_lv[idx - app.btl_ply_max];
                                        app.getItemRareLv[app.get_item_cnt] = 0;
                                        app.getItem[app.get_item_cnt++] = (short) (app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_2]);
                                        drop_flg = true;

                                        efe_pos_set(app, idx, 0);
                                        effect_request2(drop_item_efe_no_get(app, (int) (app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_2]), 0), app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx + 1, 0, btl_efe_size_get(app, idx), tag_pos_vec_get(app, idx), tag_pos_vec_get(app, idx));
                                    }
                                }
                            } else {
                                // 通常品
                                if (app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_2] != -1) {
                                    app.getItemEmyLv[app.get_item_cnt] = app.btl_emy_lv[idx - app.btl_ply_max];
                                    app.getItemRareLv[app.get_item_cnt] = 0;
                                    app.getItem[app.get_item_cnt++] = (short) (app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_2]);
                                    drop_flg = true;

                                    efe_pos_set(app, idx, 0);
                                    effect_request2(drop_item_efe_no_get(app, (int) (app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_2]), 0), app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx + 1, 0, btl_efe_size_get(app, idx), tag_pos_vec_get(app, idx), tag_pos_vec_get(app, idx));
                                }
                            }
                        }
                    }

                    // This runs only if nothing has dropped yet. The chance in percent is the
                    // equipment value from soubi_kouka_chk(app, -1, 92). On a hit, 66% of rolls
                    // try the rare column and the rest try column KEY_DIR_4 at rarity 2. An empty
                    // column gives nothing.
                    if (!drop_flg && app.get_item_cnt < 8) {
                        // 運が悪ければ通常ドロップから高級品がでることがある
                        oka = (short) (soubi_kouka_chk(app, -1, 92));
                        if (srnd(app) % 100 < oka) {
                            if (srnd(app) % 100 < 66) {
                                // 高級品
                                if (app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_3] != -1) {
                                    app.getItemEmyLv[app.get_item_cnt] = app.btl_emy_lv[idx - app.btl_ply_max];
                                    app.getItemRareLv[app.get_item_cnt] = 1;
                                    app.getItem[app.get_item_cnt++] = (short) (app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_3]);
                                    drop_flg = true;
                                    high_drop_flg = true;

                                    efe_pos_set(app, idx, 0);
                                    effect_request2(drop_item_efe_no_get(app, (int) (app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_3]), 1), app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx + 1, 0, btl_efe_size_get(app, idx), tag_pos_vec_get(app, idx), tag_pos_vec_get(app, idx));
                                }
                            } else {
                                // 超高級品
                                if (app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_4] != -1) {
                                    app.getItemEmyLv[app.get_item_cnt] = app.btl_emy_lv[idx - app.btl_ply_max];
                                    app.getItemRareLv[app.get_item_cnt] = 2;
                                    app.getItem[app.get_item_cnt++] = (short) (app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_4]);
                                    drop_flg = true;

                                    efe_pos_set(app, idx, 0);
                                    effect_request2(drop_item_efe_no_get(app, (int) (app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_4]), 2), app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx + 1, 0, btl_efe_size_get(app, idx), tag_pos_vec_get(app, idx), tag_pos_vec_get(app, idx));
                                }
                            }
                        }
                    }

                    // This runs only if there is still no drop, and the chance is
                    // rare_percentage_up percent. One roll i from 0 to 99 picks the tier: below 70
                    // gives normal if that column exists, below 95 gives rare, and anything else
                    // tries rarity 2. A missing column falls through to the next tier. For
                    // example, i = 50 with no normal column gives the rare item.
                    if (!drop_flg && app.get_item_cnt < 8 && srnd(app) % 100 < app.rare_percentage_up) {
                        // 盤面効果によりアイテムがドロップしなかったモンスターからも高級品や超高級品がでることが有る
                        i = srnd(app) % 100;
                        if ((app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_2] != -1) && (i < 70)) {
                            // 通常品
                            app.getItemEmyLv[app.get_item_cnt] = app.btl_emy_lv[idx - app.btl_ply_max];
                            app.getItemRareLv[app.get_item_cnt] = 0;
                            app.getItem[app.get_item_cnt++] = (short) (app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_2]);
                            drop_flg = true;

                            efe_pos_set(app, idx, 0);
                            effect_request2(drop_item_efe_no_get(app, (int) (app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_2]), 0), app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx + 1, 0, btl_efe_size_get(app, idx), tag_pos_vec_get(app, idx), tag_pos_vec_get(app, idx));
                        } else {
                            if ((app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_3] != -1) && (i < 95)) {
                                // 高級品
                                app.getItemEmyLv[app.get_item_cnt] = app.btl_emy_lv[idx - app.btl_ply_max];
                                app.getItemRareLv[app.get_item_cnt] = 1;
                                app.getItem[app.get_item_cnt++] = (short) (app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_3]);
                                drop_flg = true;
                                high_drop_flg = true;

                                efe_pos_set(app, idx, 0);
                                effect_request2(drop_item_efe_no_get(app, (int) (app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_3]), 1), app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx + 1, 0, btl_efe_size_get(app, idx), tag_pos_vec_get(app, idx), tag_pos_vec_get(app, idx));
                            } else {
                                if (app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_4] != -1) {
                                    // 超高級品
                                    app.getItemEmyLv[app.get_item_cnt] = app.btl_emy_lv[idx - app.btl_ply_max];
                                    app.getItemRareLv[app.get_item_cnt] = 2;
                                    app.getItem[app.get_item_cnt++] = (short) (app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_4]);
                                    drop_flg = true;

                                    efe_pos_set(app, idx, 0);
                                    effect_request2(drop_item_efe_no_get(app, (int) (app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_4]), 2), app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx + 1, 0, btl_efe_size_get(app, idx), tag_pos_vec_get(app, idx), tag_pos_vec_get(app, idx));
                                }
                            }
                        }
                    }

                    // The last recorded item is copied into the next slot, together with its
                    // rarity and level, when the acting character has equipment effect 68 and the
                    // other_flg KEY_DIR_2 bit is clear. The effect call passes 10 where the other
                    // drop effects pass 0.
                    if (drop_flg && ((app.other_flg & KEY_DIR_2) == 0) && app.get_item_cnt < 8 && soubi_kouka_chk(app, app.btl_act_que_tbl[0], 68) != 0) {
                        app.getItemEmyLv[app.get_item_cnt]  = app.getItemEmyLv[app.get_item_cnt - 1];
                        app.getItemRareLv[app.get_item_cnt] = app.getItemRareLv[app.get_item_cnt - 1];
                        app.getItem[app.get_item_cnt]       = app.getItem[app.get_item_cnt - 1];
                        efe_pos_set(app, idx, 0);
                        effect_request2(drop_item_efe_no_get(app, app.getItem[(int) (app.get_item_cnt)], app.getItemRareLv[app.get_item_cnt]), app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx + 1, 10, btl_efe_size_get(app, idx), tag_pos_vec_get(app, idx), tag_pos_vec_get(app, idx));
                        app.get_item_cnt++;
                    }

                    // The acting player's job passive KEY_DIR_9 can add a rare item, with a chance
                    // in percent given by the passive's number. high_drop_flg blocks this only
                    // after one of the rolled rare drops. A rare item from the non-random table
                    // choice does not block it.
                    if (!high_drop_flg && app.get_item_cnt < 8 && app.btl_act_que_tbl[0] < app.btl_ply_max && job_passive_chk(app, app.btl_act_que_tbl[0], KEY_DIR_9) != 0 && app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_3] != -1 && (srnd(app) % 100) < job_passive_num(app, app.btl_act_que_tbl[0], KEY_DIR_9)) {
                        app.getItemEmyLv[app.get_item_cnt] = app.btl_emy_lv[idx - app.btl_ply_max];
                        app.getItemRareLv[app.get_item_cnt] = 1;
                        app.getItem[app.get_item_cnt++] = (short) (app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_3]);
                        drop_flg = true;
                        efe_pos_set(app, idx, 0);
                        effect_request2(drop_item_efe_no_get(app, (int) (app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_3]), 1), app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx + 1, 0, btl_efe_size_get(app, idx), tag_pos_vec_get(app, idx), tag_pos_vec_get(app, idx));
                        // The extra rare item can itself be copied by equipment effect 68 under
                        // the same conditions, but the copy requests no effect.
                        if (drop_flg && ((app.other_flg & KEY_DIR_2) == 0) && app.get_item_cnt < 8 && soubi_kouka_chk(app, app.btl_act_que_tbl[0], 68) != 0) {
                            app.getItemEmyLv[app.get_item_cnt]  = app.getItemEmyLv[app.get_item_cnt - 1];
                            app.getItemRareLv[app.get_item_cnt] = app.getItemRareLv[app.get_item_cnt - 1];
                            app.getItem[app.get_item_cnt]       = app.getItem[app.get_item_cnt - 1];
                            app.get_item_cnt++;
                        }
                    }

                    try {
                        // The board-drop chance depends on the parity of the enemy slot. Slot 0
                        // gives per = 1, which is odd, so KEY_DIR_1 is used. Slot 1 gives 2, which
                        // is even, so KEY_DIR_8 is used. The pattern repeats for later slots.
                        per = idx - app.btl_ply_max;
                        if (per < 0) {
                            per = 0;
                        }
                        per += 1;
                        if ((per & 0x01) == 0) {
                            per = KEY_DIR_8;
                        } else {
                            per = KEY_DIR_1;
                        }
                    } catch (System.Exception) {
                        per = KEY_DIR_1;
                    }

                    // On a hit a board-specific item is appended in the same way as above. The
                    // effect, requested with item number 300 (or 0 on failure), is only shown if
                    // this enemy produced no drop before, so one enemy shows at most one such
                    // effect from this step.
                    if (app.get_item_cnt < 8 && ((srnd(app) % 100) < per)) {
                        // 盤面ごとにドロップアイテムがかわるように
                        if (app.scr_hensu[317] >= 0 && app.scr_hensu[317] < board_drop_mon_tbl.Length && board_drop_mon_tbl[app.scr_hensu[317]].Length > 0) {
                            app.getItemEmyLv[app.get_item_cnt] = app.btl_emy_lv[idx - app.btl_ply_max];
                            app.getItemRareLv[app.get_item_cnt] = 0;

                            try {
                                i = srnd(app);
                                i = i % board_drop_mon_tbl[app.scr_hensu[317]].Length;

                                app.getItem[app.get_item_cnt++] = (short) (board_drop_mon_tbl[app.scr_hensu[317]][i] + 3000);        // 特殊アイテムは3000はコードの都合上足しておく。実際に手に入れる時に引けばよい

                                if (!drop_flg) {
                                    efe_pos_set(app, idx, 0);
                                    effect_request2(drop_item_efe_no_get(app, 300, 0), app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx + 1, 0, btl_efe_size_get(app, idx), tag_pos_vec_get(app, idx), tag_pos_vec_get(app, idx));
                                    drop_flg = true;
                                }
                            } catch (System.Exception) {
                                app.getItem[app.get_item_cnt++] = 0;

                                if (!drop_flg) {
                                    efe_pos_set(app, idx, 0);
                                    effect_request2(drop_item_efe_no_get(app, 0, 0), app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx + 1, 0, btl_efe_size_get(app, idx), tag_pos_vec_get(app, idx), tag_pos_vec_get(app, idx));
                                    drop_flg = true;
                                }
                            }
                        }
                    }

                    // The raised rare chance is cleared after any enemy's drop section has run. It
                    // therefore applies to a single kill, and stays in place only while the item
                    // list is full or scr_flg[142] is 1.
                    app.rare_percentage_up = 0;
                }

                if (mode != 3) {
                    Update_Counter(app, 1099, 1);
                }
            }

            // The character is marked with the KEY_DIR_18 flag. btldeathTime is KEY_DIR_7, except
            // for enemy number 999, which gets KEY_DIR_28.
            app.btl_chr_flg[idx] |= KEY_DIR_18;         // 消えてね
            app.btldeathTime = KEY_DIR_7;
            if (app.btl_emy_no[idx - app.btl_ply_max] == 999 || app.btl_emy_no[idx - app.btl_ply_max] == 999 || app.btl_emy_no[idx - app.btl_ply_max] == 999 || app.btl_emy_no[idx - app.btl_ply_max] == 999) {
                app.btldeathTime = KEY_DIR_28;
            }

            // Each sub_quest_mon_cnt row is applied only if several conditions hold. Its scr_flg
            // at column 1 must be 1, column 4 must equal this enemy's number, and column 7 must be
            // -1 or equal scr_hensu[260]. Column 5 must also match the mode, as described at the
            // method head.
            for (i = 0 ; i < sub_quest_mon_cnt.GetLength(0) ; i ++) {
                if (app.scr_flg[(int) sub_quest_mon_cnt[i, 1]] == 1) {
                    if (app.btl_emy_no[idx - app.btl_ply_max] == sub_quest_mon_cnt[i, 4]) {
                        if (sub_quest_mon_cnt[i, 7] == -1 || app.scr_hensu[260] == sub_quest_mon_cnt[i, 7]) {
                            if (sub_quest_mon_cnt[i, 5] == 0 && (mode == 4 || mode != 3) || sub_quest_mon_cnt[i, 5] == 1 && (mode == 4 || mode == 3)) {
                                // Column 6 selects the counter store: 0 means scr_hensu, anything
                                // else means scr_flg. Column 3 is the counter's index and column 2
                                // its cap. For example, with a cap of 5 a counter already at 5
                                // stays at 5.
                                if (sub_quest_mon_cnt[i, 6] == 0) {
                                    // H数値カウンタ
                                    if (app.scr_hensu[(int) sub_quest_mon_cnt[i, 3]] < sub_quest_mon_cnt[i, 2]) {
                                        app.scr_hensu[(int) sub_quest_mon_cnt[i, 3]] += 1;
                                    }
                                } else {
                                    // Fフラグカウンタ
                                    if (app.scr_flg[(int) sub_quest_mon_cnt[i, 3]] < sub_quest_mon_cnt[i, 2]) {
                                        app.scr_flg[(int) sub_quest_mon_cnt[i, 3]] += 1;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Enemy animation objects sit 9 positions after the enemy slot, so slot 0 uses object
            // 9.
            btl_obj_animation_req(idx - app.btl_ply_max + 9, emy_anime_name_tbl[1], 0.0f, 0);

            // The enemy's status effect object is destroyed and its slot nulled, in the same way
            // as on the player side, which also requests a resource unload.
            if (app.btl_efe_obj_id_emy[idx - app.btl_ply_max] != null) {
                UnityEngine.Object.Destroy(app.btl_efe_obj_id_emy[idx - app.btl_ply_max]);           // 状態異常エフェクト消去
                app.btl_efe_obj_id_emy[idx - app.btl_ply_max] = null;
                GSYS.res_unload_req_flg = 1;                    // リソースの解放
            }

            // The four think-target entries for this enemy are zeroed and its chosen skill is
            // reset to -1.
            for (i = 0 ; i < 4 ; i ++) {
                app.emy_chk_think_target[idx - app.btl_ply_max, 0, i] = 0;
                app.emy_chk_think_skill[idx - app.btl_ply_max, 0] = -1;
            }

            // This only applies when btl_chr_def is -1. metal_point_tbl is read as pairs of enemy
            // number and points. Every matching pair adds its points to btl_metal_bonus and bumps
            // counter 1048 once.
            if (app.btl_chr_def[idx] == -1) {
                for (i = 0 ; i < metal_point_tbl.Length / 2 ; i ++) {
                    if (metal_point_tbl[i * 2] == app.btl_emy_no[idx - app.btl_ply_max]) {
                        app.btl_metal_bonus += metal_point_tbl[i * 2 + 1];
                        Update_Counter(app, 1048, 1);
                    }
                }
            }
        }

        if (idx < app.btl_ply_max) {
            // The player's HP, which is already 0 at this point, is written through sint_set2 into
            // the character's scr_hensu entries, using offsets 394 and 1115 plus the character
            // number.
            sint_set2(app, app.scr_hensu, 394 + app.scr_hensu[269 + idx], 1115 + (app.scr_hensu[269 + idx]), (app.btl_chr_hp[idx]));
        }

        // Any character whose flg3 bit 0x04000000 is linked to the dying character through
        // madmaddo_idx has the bit cleared and the link reset to 0.
        for (i = 0 ; i < app.btl_chr_max ; i ++) {
            // おかあさんがいなくなったらモザイクを消す
            if ((app.btl_chr_flg3[i] & 0x04000000) != 0 && app.madmaddo_idx[i] == idx) {
                app.btl_chr_flg3[i] &= ~(0x04000000);
                app.madmaddo_idx[i] = 0;
            }
        }

        // The bits read before btl_chr_clear are set again here, so they are present once the
        // method returns.
        if (def_dlg_no > 0) app.btl_chr_flg[idx] |= 0x02000000;

        if (mon_appear_flg) app.btl_chr_flg3[idx] |= 0x00000080;
        if (msg_flg) app.btl_chr_flg3[idx] |= KEY_DIR_2;
        if (eq_btl_end) app.btl_chr_flg3[idx] |= 0x00000004;
        // For an enemy that had flg2 bit 4, the bit is restored and status bit 16384 is added as
        // well. On the player side tag_jump_flg is never set, so this does not happen.
        if (tag_jump_flg) {
            app.btl_chr_flg2[idx] |= 4;
            app.btl_chr_stat[idx] |= 16384;
        }

        // Counter 1009 counts the extra overkills of enemies only. over_kill_num is then reset to
        // 0 for every death, after all the bonus and drop-chance code above has read it.
        if (app.over_kill_num[idx] > 1 && idx >= app.btl_ply_max) {
            Update_Counter(app, 1009, app.over_kill_num[idx] - 1);
        }
        app.over_kill_num[idx] = 0;

        // Mission condition 5 is checked after the death has been fully applied, and a nonzero
        // result marks the mission as succeeded.
        if (btl_mission_end_chk(app, 5, 0) != 0) {
            app.btl_mission_success_flg = 1;
        }
    }
}
