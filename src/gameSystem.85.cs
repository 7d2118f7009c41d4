/*
 * Sets up and tears down the state around each battle action and handles the defeat menu.
 * btl_data_ini runs before the character at the head of btl_act_que_tbl acts: it advances turn
 * counters, records peak damage and clears the per-action flags, while a combo replay
 * (bcombo_ply_flg) keeps some values. dam_draw_req_sub queues damage numbers and adds each enemy's
 * damage to dam_keep_tbl to count overkills. all_stat_set and para_all_down_set apply groups of
 * stat drops and report success through the shared attack_hit_flg. q_select reads input, carries
 * out the chosen row and draws the defeat menu; its retry row calls btl_retry, which restores the
 * snapshot that btl_retry_data_init must have taken earlier.
 */
using UnityEngine;

public partial class gameSystem
{

    // game-over choices: revive for 50 LPP, retry the battle, back to the title
    private string[] retry_str = { "全回復して再開", "再挑戦", "タイトルへ" };
    /// <summary>
    /// English menu labels, used when japan is false. q_select indexes both arrays by row 0 to 2,
    /// and row 2 shows an end-battle label instead when scr_flg[142] is 2.
    /// </summary>
    private string[] e_retry_str = { "Revive (50 LPP)", "Retry", "Return to title" };

    /// <summary>
    /// Resets per-action battle state before the character in btl_act_que_tbl[0] acts. Turn
    /// counting and peak-damage tracking happen only for a real new turn. Values that a combo
    /// replay (bcombo_ply_flg) must keep are skipped in that case.
    /// </summary>
    void btl_data_ini(GameLib app)
    {
        // Restores the auto-battle setting from its kept copy. The revive row of q_select clears
        // both, so auto stays off after a revive.
        app.btl_auto_flg = app.btl_auto_flg_keep;

        app.trans_action_time = 0;
        app.trans_chg_flg = false;
        app.ret_btl_pha_idx = 0;
        app.skillIdxSta = 0;
        app.moji_time = 0;
        app.btl_moji_flg = 0;

        app.selBtl = 0;
        // selBtlBk is computed here so that sel_ctrl_sub_init further down can place the command
        // cursor when a player acts.
        app.selBtlBk = get_btl_com_to_idx(app, 0, 1);
        app.other_flg = 0;
        app.btlemyTime = 0;
        app.itemIdx = 0;
        app.itemIdxSta = 0;
        app.nor_atk_num = 1;
        int chr_idx;

        // Turn bookkeeping runs only when bit value 4 of the actor's btl_chr_flg is clear. When
        // that bit is set, the else-branch below may only reset the combo counters.
        if ((app.btl_chr_flg[app.btl_act_que_tbl[0]] & 4) == 0)
        {
            // A combo replay, or the character stored in turn_through_chr, does not count as a new
            // turn. In that case btl_chr_turn, btl_all_trun and the damage record stay unchanged.
            if (!app.bcombo_ply_flg && app.turn_through_chr != app.btl_act_que_tbl[0])
            {
                app.btl_chr_turn[app.btl_act_que_tbl[0]]++;
                // Indices at or above btl_ply_max are enemies, and their per-enemy arrays use
                // index minus btl_ply_max. For example, with btl_ply_max 4, actor 6 uses enemy row
                // 2.
                if (app.btl_act_que_tbl[0] >= app.btl_ply_max)
                {
                    // Taken only when the actor index equals btl_ply_max + 999. Then every enemy
                    // slot whose HP is 0 or less gets its death-turn counter raised by one.
                    if (app.btl_act_que_tbl[0] == (app.btl_ply_max + 999))
                    {
                        for (chr_idx = app.btl_ply_max; chr_idx < app.btl_chr_max; chr_idx++)
                        {
                            if (app.btl_chr_hp[chr_idx] <= 0)
                            {
                                app.btl_chr_death_turn[chr_idx - app.btl_ply_max]++;
                            }
                        }
                    }

                    // Clears the acting enemy's four think-target entries and sets its think skill
                    // to -1.
                    for (chr_idx = 0; chr_idx < 4; chr_idx++)
                    {
                        app.emy_chk_think_target[app.btl_act_que_tbl[0] - app.btl_ply_max, 0, chr_idx] = 0;
                        app.emy_chk_think_skill[app.btl_act_que_tbl[0] - app.btl_ply_max, 0] = -1;
                    }
                }
                else
                {
                    // For a player actor, equipment effect 103 makes the tension gauge gain 5 per
                    // turn instead of 1.
                    if (soubi_kouka_chk(app, app.btl_act_que_tbl[0], 103) != 0)
                    {
                        tr_gauge_add(app, 5, app.btl_act_que_tbl[0]);
                    }
                    else
                    {
                        tr_gauge_add(app, 1, app.btl_act_que_tbl[0]);   /* １ターン経過ごとにテンションゲージを加算 */
                    }
                }

                app.btl_all_trun++;

                // keep_act_chr_idx is overwritten further down, so here it still names the
                // previous actor. Its damage total counts as a new peak only if that actor was a
                // player. Example: previous actor 2 dealt 1200 against a peak of 900, so the peak
                // becomes 1200; btl_total_dam2 is then zeroed.
                if (app.keep_act_chr_idx < app.btl_ply_max && app.btl_high_total_dam2 < app.btl_total_dam2)
                {
                    app.btl_high_total_dam2 = app.btl_total_dam2;
                }

                app.btl_total_dam2 = 0;
            }

            // Combo counters survive while a combo count is being shown (skl_combo_num_flg) or a
            // combo replay is running.
            if (!app.skl_combo_num_flg && !app.bcombo_ply_flg)
            {
                app.skl_combo_num = app.skl_combo_draw_num_sub = app.skl_combo_draw_num = 0;
            }
        }
        else if (app.keep_act_chr_idx != app.btl_act_que_tbl[0])
        {
            // With bit 4 set, the combo counters are reset only when the actor differs from the
            // one stored last call, and only under the same display/replay rule.
            if (!app.skl_combo_num_flg && !app.bcombo_ply_flg)
            {
                app.skl_combo_num = app.skl_combo_draw_num_sub = app.skl_combo_draw_num = 0;
            }
        }

        if (app.btl_code_msg_draw_flg)
        {
            btl_msg_log_clear(app); /* コードメッセージのクリア */
        }

        // Stored as sbyte, so actor indices must fit in -128 to 127. From here on this is the
        // "previous actor" that the checks above compare against on the next call.
        app.keep_act_chr_idx = (sbyte)app.btl_act_que_tbl[0];
        for (int keeyAct = 0; keeyAct < 4; keeyAct++)
        {
            app.renkei_atk_clr_flg[keeyAct] = false;    /* 連携攻撃があったかを記録する配列のクリア */
        }

        // Per-character work slots are cleared for the first KEY_DIR_SC_UP indices, covering drain
        // damage, request waits, weapon-effect flags and follow-up targets.
        for (int keeyAct = 0; keeyAct < KEY_DIR_SC_UP; keeyAct++)
        {
            app.btl_chr_drain_damage[keeyAct] = 0;  /* ドレインダメージ */
            app.btl_req_wait_time[keeyAct] = 0;     /* 技要求追加ウェイトタイム   0=すぐ実行 */
            app.buki_kouka_chk_flg[keeyAct] = false;/* 武器装備による効果判定フラグ */
            app.tuigeki_tag_keep[keeyAct] = 0;      /* 追撃攻撃対象保存配列 */
        }

        // Damage taken and overkill counts build up across a combo replay and are only cleared for
        // a fresh action. dam_draw_req_sub reads both.
        if (!app.bcombo_ply_flg)
        {
            for (int keeyAct = 0; keeyAct < KEY_DIR_SC_UP; keeyAct++)
            {
                app.dam_keep_tbl[keeyAct] = 0;      /* 受けたダメージの保存用配列 */
                app.over_kill_num[keeyAct] = 0;     /* オーバーキルした回数 */
            }
            app.btl_auto_flg_chg_chk_flg = false;   /* オートモード変更判定ＯＫフラグ */
            app.subsuteyu_flg = false;              /* みがわり処理使用中フラグ */
            app.skill_act_flg = false;              /* スキル行動フラグ */
            app.skl_death_set_flg = false;          /* スキルによる死亡処理発生フラグ */
            app.bcombo_num_idx = 0;                 /* 突進完了数カウント */
            app.stan_chk_dam_idx = -1;              /* スタン専用の受けたダメージ索引保存 */
        }
        else
        {
            // During a combo replay, the text and animation timers start at 30 instead of being
            // cleared.
            app.moji_time = app.btlaniTime = 30;
        }

        app.emy_attack_flg = false;     /* 敵攻撃フラグ */
        app.btl_damage_point = 0;       /* 戦闘中合計ダメージ保存用 */
        app.battle_efe_idx = -1;        /* エフェクトに何をあげているかの確認 */
        app.selUse = 0;                 /* 選択中の技使用数 */
        app.damage_wait = 0;            /* ダメージメーター表示用ウエイト */
        shared_data.effect_data_num = 0;     /* エフェクト同時表示 書き込み時 */
        app.reflect_cnt = 0;            /* 魔法反射した回数カウント */
        app.reflect_cnt_keep = 0;       /* 魔法反射した回数保存カウント */
        app.double_atk_death_time = -1; /* 敵が二回攻撃で死亡時の待ち時間セット */
        app.mov_chk_cnt = app.efe_chk_cnt = 0;
        app.btlaniTime2 = -1;

        app.btl_shouhi_ep = app.btl_shouhi_hp = 0;  /* 使用した技のコストで消費したHP,PP */

        // Steal results use -1 as "nothing stolen" and an empty message for each of the KEY_DIR_2
        // slots.
        for (int keeyAct = 0; keeyAct < KEY_DIR_2; keeyAct++)
        {
            app.steal_item_no[keeyAct] = -1;    /* スティールしたアイテム番号保存 */
            app.steal_msg[keeyAct] = string.Empty;
        }

        app.kibako_idx = 0;     /* 宝箱の中身を何番目まで表示したかをカウント */
        app.top_tag_idx = -1;   /* 計算のみの一番最初にダメージ計算をした敵の索引が格納される */
        app.get_bskill_num = -1;/* 装備されているスキルでBスキルを取得したスキルの数格納 -1=初期値 */
        app.dam_req_num = 0;     /* ダメージ表示要求カウント初期化 */
        app.dam_req_idx = -1;    /* ダメージを受けた人の配列初期化処理 */
        app.steal_msg_draw_idx = app.steal_msg_idx = 0; /* スティールメッセージの文章番号カウント */
        shared_data.wait_ofs = 0;     /* ダメージを受けた際の表示間隔調整用 */
        app.ref_dam_pt = 0;     /* 反射対象の人番号保存用配列 */
        app.btl_keep_sp = 0;    /* TPが足りなかったら保存 */
        app.btl_keep_bp = 0;    /* BPが足りなかったら保存 */
        app.stan_button_draw_time = 0;  /* スタンボタンを押した時の持続時間の保存 */
        app.btl_menu_flg = false;   /* 戦闘中メニューを開いている */
        app.kaiwa_flg = false;  /* 会話シーンが発生してるか */
        app.inferno_flg = false;/* インフェルノ */
        app.d_dnt_chk = false;  /* 今回使用で使用不能にしたか */
        app.esc_win_flg = false;/* 逃走で勝利したかどうか */
        app.death_set_flg = false;  /* 死亡要求があったかどうか */
        app.non_act_flg = false;/* 動いている対象の調整用フラグ */
        app.mahi_sleep_flg = false; /* 麻痺の時になる眠り */
        app.rand_dam_req_flg = false;   /* ランダムで大小のダメージを出す */
        app.dam_limit_flg = false;  /* ダメージ数値表示制限 */
        app.dam_ref_flg = false;    /* ダメージ反射判定にしたらtrue */
        app.non_pos_reset_flg = false;  /* 行動しない敵の立ち位置はどこでもリセットする */
        app.ran_dam_flg = false;    /* ランダムでクリティカルするかどうか判定 */
        app.nor_atk_heel_flg = false;   /* 通常攻撃で回復があるかどうか */
        app.tag_set_flg = false;    /* 使用する技の対象が手動で選べるかどうか */
        app.nakama_kougeki_flg = false; /* 仲間から攻撃をしてきたかどうか */
        app.steal_msg_flg = false;  /* スティールした時のメッセージ表示フラグ合図 */
        app.semi_auto_flg = false;  /* キャラごとの自動戦闘 */
        app.trust_skill_flg = false;    /* 信頼スキルかどうか */
        app.she_hit_flg = false;    /* リリィの一撃で生死に区別がなく攻撃対象になる */
        app.jyogai_flg = false; /* 麻痺やけどでスキル使用除外要求 */
        app.atk_tuigeki_flg = false;    /* 追撃専用のターゲット設定 */
        /* 以下、自分でフラグは立てず、描画スクリプトが検知し立ち下げる物 */
        shared_data.efe_chr_draw_flg = 0;    /* 0だと対象に色が付く エフェクトを出し終わったら落とす 3だと追撃 ダメージ算出時に複数回でた場合再びセットして起動してもらう */

        app.now_turn_chr = app.btl_act_que_tbl[0];   /* HPゲージ表示時に今の行動キャラを見極める */

        app.item_show_mode = 0;
        if (!app.bcombo_ply_flg)
        {
            app.skl_combo_num_flg = false;  /* スキル連打の値表示 */
        }
        app.skill_miss_flg = false;     /* スキル行動が外れた */

        // Only a player actor gets the command cursor initialised, starting from selBtlBk; enemies
        // choose their actions without it.
        if (app.btl_act_que_tbl[0] < app.btl_ply_max)
        {
            sel_ctrl_sub_init(app, 1, app.selBtlBk, 3, 1, 1);
        }

        // The message log is cleared here only when btl_msg_log_time is negative and no combo
        // replay is running. A replay keeps the previous log on screen.
        if (app.btl_msg_log_time < 0 && !app.bcombo_ply_flg)
        {
            btl_msg_log_clear(app);
        }

        for (int keeyAct = 0; keeyAct < KEY_DIR_21; keeyAct++)
        {
            shared_data.one_draw_efe_idx[keeyAct] = -1;    /* エフェクトを出す際に、書き込み待ちか判定 */
        }

        app.ply_stat_draw_flg = 1;  /* スキルによる敵ステ表示 */
        app.dam_ref_cnt = 0;        /* 攻撃判定で受けるダメージを反射した回数 */
        app.skill_dam_up_flg = false;   /* メテオ判定系の決着をつける時にたった時だけダメージを増やして補正を元に戻す */
        app.atk_critical_flg = false;
        app.hoshoku_flg = false;    /* 補食判定 */
        app.ncall_idx = 0;          /* 怪しい動作をするノックのセット配列比較に */
        app.btl_counter_use_idx = -1;   /* 請うんとしようしている時、削り率に応じ先手というかどうか判別 */
        app.btl_emy_sum_damage = 0;     /* 敵の今行った人の一回じゃの処理に使用 */
        app.btl_skill_idx_bak = -1;     /* ブラックオーダスルーブレイクチェインチェック用 */
        app.btl_acm_mov_wait = 0;       /* 通常攻撃で動いた場合の終わる時間をあわせる */
        app.death_voi_wait = 0;      /* 死亡時のバグ調査 */
        app.atk_hit_draw_flg = app.atk_hit_draw_flg2 = false;       /* 攻撃が当たっているかどうか */
        app.atk_hit_draw_flg_chk = app.atk_hit_draw_flg_chk2 = false;   /* 攻撃が当たっているかどうか書き込み前 */
        app.dam_draw_num = 0;       /* ダメージに関する予約待ち */
        app.btl_efe_cam_roll_flg = false;   /* バトルカメラにロールをさせるかどうか */
        app.tag_chg_flg = false;    /* タッチ式で対象を決めた度のフラグ */
        app.atk_rot_req_flg = false;    /* 攻撃用ローテートさせたかどうか */
        app.tag_area_draw_wait = 0; /* 対象選択オーラを表示する時間をセット */
        app.drop_item_msg_idx = 0;
        app.keep_snd_wait = app.keep_atk_wait = 0;
        app.btl_com_pha = 0;    /* 敵が行動する時に、攻撃を行った人のみを判断する為の対応 */
        app.btl_over_kill_max = 0;  /* オーバーキルした敵の一番多い数値を採用してHPを0にする対応 */
        app.btl_damage_max = 0;     /* オーバーキルした敵の一番多い数値を採用してHPを0にする対応 */
        app.btl_item_use_cnt = 0;   /* アイテム使用した回数 */
        app.kp_tag_lock_idx = -1;   /* ターゲットロックオン、一番最初に押した時に発動 */
        app.btl_menu_move_set_time = 0; /* メニュー移動が完全に終了するまでの時間セット */
        app.voice_req_dat = -1;     /* ボイスを鳴らす要求時の値格納 */
        app.voice_req_wait = 0;     /* ボイスを鳴らす要求値格納 */
        app.ran_critical_flash_wait = 0;    /* ナイフエッジが二回連続で出ないように */
        app.learning_skill_no = -1;     /* 決着後の学習が〇に格納されるのを防ぐ */
        app.learning_msg_wait = 0;      /* 学習後の判明した時の演出待ち時間 */
        app.moshasu_chg_idx = 0;        /* もしかしたら判定xの字のカウント数 */
        app.moshasu_wait = 0;           /* もしかしたら判定したかタイマー */
        app.tuigeki_tag_keep_idx = 0;   /* 最後に誰も追撃対象たってないなら、先に決めてたターゲットを入れる */
        app.brave_arts_use = false;     /* 無所属専用スキルを使用後のステータス調整用 */
        app.btl_menu_move_set_flg = false;
        app.dcounter_end_flg = false;
        app.dcounter_chk_flg = false;
        app.hinshi_hit_flg = false;    /* HP0になるかフラグ */

        // Drops the cached actor and target objects, positions, scale and motion names so that
        // nothing from the previous action carries over.
        now_act_ply_obj = now_tag_obj = null;
        del_motion_name = string.Empty;
        now_act_ply_pos = now_tag_pos = now_act_ply_scale = UnityEngine.Vector3.zero;
        now_ply_motion_name = string.Empty;

        // From the second counted turn on, battle voices are released and the garbage collector
        // runs twice. WaitForPendingFinalizers between the two runs lets objects freed by
        // finalizers in the first pass be collected in the second.
        if (app.btl_all_trun > 1)
        {
            btl_voi_all_release();

            // ガベコレ
            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();
            System.GC.Collect();
        }

        app.atk_spd_up_flg = false; /* エフェクト更新のポーズボタンが押されて補正がかかってるかどうか調べる */
        app.efe_req_wait_chk = false;   /* エフェクトの書き込み完了待ち */
        app.two_active_flg = false;     /* ２体動かすフラグ */
        app.kiri_kouka_set_flg = false;
        app.stat_wep_kouka_chk = false;
        app.blvup_efe_req_flg = false;  /* ブレイクゲージアップのエフェクトを出したかどうか */
        app.tap_key_select = false;     /* KeyDownの処理を使った人のフラグ 位置がおかしくなるバグ修正のため使用 */
        app.pre_action_csr = 5;         /* 使用予定カーソル */
        // 先制攻撃のカーソルは維持
        if (app.taihou_csr_flg != 2)
        {
            app.taihou_csr_flg = 0;      /* 大砲のカーソル */
        }
        app.skill_use_flg = false;      /* 連携スキルを使用したか確認用 */
        app.doubling_flg = false;       /* 武器スキルで確定でダブるチェック用 */
    }

    /// <summary>
    /// Returns 0 if any living party member (HP above 0) has scr_hensu[269 + slot] equal to chr,
    /// and 1 otherwise. Example: slot 1 alive with scr_hensu[270] == chr gives 0. With btl_ply_max
    /// at 0 the result is always 1.
    /// </summary>
    int chr_death_get(GameLib app, int chr)
    {
        int chr_idx;
        int death_chk = 1;

        for (chr_idx = 0; chr_idx < app.btl_ply_max; chr_idx++)
        {
            if (app.btl_chr_hp[chr_idx] > 0 && app.scr_hensu[269 + chr_idx] == chr)
            {
                death_chk = 0;
                break;
            }
        }

        return death_chk;
    }

    /// <summary>
    /// Queues a damage-number display for character idx and, for enemies, adds the shown damage to
    /// dam_keep_tbl to detect overkill. Negative dam means damage, as the sign flip below shows.
    /// The value returned is whatever dam_draw_req gave back, or the scaled value on the player
    /// overkill path.
    /// </summary>
    int dam_draw_req_sub(GameLib app, int idx, int dam, int wait, int dam_flg)
    {
        int dam_new_flg = 22;

        // A non-zero dam_flg replaces the default display type 22.
        if (dam_flg != 0)
        {
            dam_new_flg = dam_flg;
        }

        // This path needs a prior overkill and negative dam, and then either a player or an enemy
        // whose scr_hensu[317] and btl_emy_no are not the excluded values. Because && binds
        // tighter than ||, idx < btl_ply_max alone satisfies the second group.
        if ((app.over_kill_num[idx] != 0 && dam < 0) && (idx >= app.btl_ply_max && app.scr_hensu[317] != 999 && app.btl_emy_no[idx - app.btl_ply_max] != 999 && app.btl_emy_no[idx - app.btl_ply_max] != 999 && app.btl_emy_no[idx - app.btl_ply_max] != 999 && app.btl_emy_no[idx - app.btl_ply_max] != 260 || idx < app.btl_ply_max))
        {
            // On the overkill path, a zero-value request of type 21 comes first. The real number
            // follows 4 frames later.
            dam_draw_req(app, idx, 0, 21, 10, wait);  /* HPゲージをそんとする */
            if (idx < app.btl_ply_max)
            {
                // Player overkill damage is shown divided by 20 and never as 0. For example, -130
                // becomes -6, and -15 becomes 0 and then -1.
                dam /= 20;
                if (dam == 0)
                {
                    dam = -1;
                }
                dam_draw_req(app, idx, dam, 20, 14, wait + 4);    /* オーバーキルした時の間をもっていれる */
            }
            else
            {
                dam = dam_draw_req(app, idx, dam, dam_new_flg, 14, wait + 4);   /* ダメージ数値を描画 */
            }
        }
        else
        {
            dam = dam_draw_req(app, idx, dam, dam_new_flg, 14, wait);   /* ダメージ数値を描画 */
        }

        // Only enemies collect damage, and only when the returned value is non-zero, non_death_chk
        // gives 0 and the display type is not 1, 27, 28 or 29.
        if (dam != 0 && non_death_chk(app, idx) == 0 && dam_new_flg != 1 && dam_new_flg != 27 && dam_new_flg != 29 && dam_new_flg != 28 && idx >= app.btl_ply_max)
        {
            // Before the first overkill, any sign is added, so healing lowers the kept total.
            // After an overkill, only damage (negative dam) is added. Example: dam -300 adds 300.
            if (app.over_kill_num[idx] == 0 || dam < 0)     /* マイナス値足したらダメ */
            {
                app.dam_keep_tbl[idx] += dam * -1;

                // Caps the kept damage at 99999999.
                if (app.dam_keep_tbl[idx] > 99999999)
                {
                    app.dam_keep_tbl[idx] = 99999999;
                }

                // Type 8 can never cause the first overkill. Kept damage is held at one below
                // current HP; for example, HP 500 with 620 kept becomes 499.
                if (dam_new_flg == 8 && app.over_kill_num[idx] == 0 && app.btl_chr_hp[idx] <= app.dam_keep_tbl[idx])
                {
                    app.dam_keep_tbl[idx] = app.btl_chr_hp[idx] - 1;
                }

                // An overkill is counted once kept damage reaches current HP, except for types 24,
                // 8 and 30. Example: HP 500 with 500 kept raises over_kill_num to 1.
                if (app.btl_chr_hp[idx] <= app.dam_keep_tbl[idx] && dam_new_flg != 24 && dam_new_flg != 8 && dam_new_flg != 30)
                {
                    app.over_kill_num[idx]++;   /* 戦闘中の一回目のオーバーキルチェック */
                }
            }
        }

        return dam;
    }

    /// <summary>
    /// Applies a group of debuffs to idx. The first btl_status_set roll (kind 10, chance rnd)
    /// decides everything, and the rest is applied only if it set attack_hit_flg. Modes 1 to 3 add
    /// a critical-rate drop and flag bit 262144 on top of mode 0; mode 1 also lowers the combo
    /// rate, and mode 2 also calls para_all_down_set. Any other mode does nothing.
    /// </summary>
    void all_stat_set(GameLib app, int idx, int mode, int rnd, int wait)
    {
        int bak_flg = 0;
        int rndtime1 = 5;
        int rndtime2 = 5;

        // Cleared first so that a hit can only come from this call's first roll.
        app.attack_hit_flg = false;

        if (mode == 0) /* 全部下げ */
        {
            btl_status_set(app, idx, 10, rnd);  /* 技成功率低下 */
            if (app.attack_hit_flg)
            {
                bak_flg = 1;
                stat_counter_set(app, idx, 2, rndtime1, rndtime2);  /* 被クリティカル率下げ*/
                btl_status_set(app, idx, 9, 200);   /* 対抗率低下 */
                stat_counter_set(app, idx, 1, rndtime1, rndtime2);  /* 対抗率低下の長さ */
                // Only mode 0 registers the mini icon data here.
                btl_mini_dat_set(app, idx);        /* ミニアイコンデータ登録 */
                efe_pos_set(app, idx, 0);           /* エフェクト書き込み位置を行くのターゲット位置に変更 */
            }
        }
        else if (mode == 1)
        {
            btl_status_set(app, idx, 10, rnd);  /* 技成功率低下 */
            if (app.attack_hit_flg)
            {
                bak_flg = 1;
                stat_counter_set(app, idx, 2, rndtime1, rndtime2);  /* 被クリティカル率下げ*/
                btl_status_set(app, idx, 9, 200);   /* 対抗率低下 */
                stat_counter_set(app, idx, 1, rndtime1, rndtime2);  /* 対抗率低下の長さ */
                btl_status_set(app, idx, 11, 200);  /* クリティカル率低下 */
                stat_counter_set(app, idx, 4, rndtime1, rndtime2);  /* クリティカル率低下の長さ */
                app.btl_chr_flg[idx] |= 262144;    /* クリティカル率低下時の赤の点滅判定用 */
                btl_status_set(app, idx, 15, 200);  /* 連撃率低下 */
                stat_counter_set(app, idx, 38, rndtime1, rndtime2); /* 連撃率低下の長さ */
                efe_pos_set(app, idx, 0);           /* エフェクト書き込み位置を行くのターゲット位置に変更 */
            }
        }
        else if (mode == 2)
        {
            btl_status_set(app, idx, 10, rnd);  /* 技成功率低下 */
            if (app.attack_hit_flg)
            {
                bak_flg = 1;
                stat_counter_set(app, idx, 2, rndtime1, rndtime2);  /* 被クリティカル率下げ*/
                btl_status_set(app, idx, 9, 200);   /* 対抗率低下 */
                stat_counter_set(app, idx, 1, rndtime1, rndtime2);  /* 対抗率低下の長さ */
                btl_status_set(app, idx, 11, 200);  /* クリティカル率低下 */
                stat_counter_set(app, idx, 4, rndtime1, rndtime2);  /* クリティカル率低下の長さ */
                app.btl_chr_flg[idx] |= 262144;    /* クリティカル率低下時の赤の点滅判定用 */
                efe_pos_set(app, idx, 0);           /* エフェクト書き込み位置を行くのターゲット位置に変更 */
                // A chance of 200 always passes para_all_down_set's srnd(app) % 100 test for any
                // non-negative roll. Its waits start 24 frames after wait.
                para_all_down_set(app, idx, 25, 200, wait + 24, 0);   /* 状態異常攻撃力 */
            }
        }
        else if (mode == 3) /* エアリアルすっぽんぽん */
        {
            btl_status_set(app, idx, 10, rnd);  /* 技成功率低下 */
            if (app.attack_hit_flg)
            {
                bak_flg = 1;
                stat_counter_set(app, idx, 2, rndtime1, rndtime2);  /* 被クリティカル率下げ*/
                btl_status_set(app, idx, 9, 200);   /* 対抗率低下 */
                stat_counter_set(app, idx, 1, rndtime1, rndtime2);  /* 対抗率低下の長さ */
                btl_status_set(app, idx, 11, 200);  /* クリティカル率低下 */
                stat_counter_set(app, idx, 4, rndtime1, rndtime2);  /* クリティカル率低下の長さ */
                app.btl_chr_flg[idx] |= 262144;    /* クリティカル率低下時の赤の点滅判定用 */
                efe_pos_set(app, idx, 0);           /* エフェクト書き込み位置を行くのターゲット位置に変更 */
            }
        }

        // If the first roll hit, attack_hit_flg is forced back to true, whatever the later calls
        // left in it.
        if (bak_flg == 1)
        {
            app.attack_hit_flg = true;
        }
    }

    /// <summary>
    /// With chance rnd out of 100, lowers several stats of idx by dat (passed as -dat) and sets
    /// attack_hit_flg. The calls are 6 frames apart starting at wait. Mode 2 lowers attack, magic
    /// attack and the kind-6 stat; other modes lower attack, magic attack and defence, plus the
    /// kind-6 stat unless mode is 1. A failed roll leaves attack_hit_flg as it was.
    /// </summary>
    void para_all_down_set(GameLib app, int idx, int dat, int rnd, int wait, int mode)
    {
        if (((srnd(app) % 100) < rnd))
        {
            // plus_dat is -25 on every path and goes to each para_chg_dat_set call below.
            int plus_dat = -25;

            if (app.btl_esc_flg == false && idx >= app.btl_ply_max && rnd != 200)
            {
                plus_dat = -25;
            }

            // Example: dat 25 gives a change of -25 for each stat.
            int nagative_num = dat * -1;

            if (mode == 2)
            {
                para_chg_dat_set(app, idx, nagative_num, wait, 4, 5, 8, 15, plus_dat, 1);    /* 攻撃力下がり値セット + 判定チェック */
                para_chg_dat_set(app, idx, nagative_num, wait + 6, 5, 5, 8, 16, plus_dat, 1);       /* 魔法攻撃下がり値セット + 判定チェック */
                para_chg_dat_set(app, idx, nagative_num, wait + 12, 6, 5, 8, 17, plus_dat, 1);      /* 回復量下がり値セット + 判定チェック */
            }
            else
            {
                para_chg_dat_set(app, idx, nagative_num, wait, 4, 5, 8, 15, plus_dat, 1);    /* 攻撃力下がり値セット + 判定チェック */
                para_chg_dat_set(app, idx, nagative_num, wait + 6, 5, 5, 8, 16, plus_dat, 1);       /* 魔法攻撃下がり値セット + 判定チェック */
                para_chg_dat_set(app, idx, nagative_num, wait + 12, 7, 5, 8, 18, plus_dat, 1);     /* 防御力下がり値セット + 判定チェック */
                if (mode != 1)
                {
                    para_chg_dat_set(app, idx, nagative_num, wait + 18, 6, 5, 8, 17, plus_dat, 1);    /* 魔法防御下がり値セット + 判定チェック */
                }
            }
            app.attack_hit_flg = true;
        }
    }

    /// <summary>
    /// Raises four stats (kinds 0 to 3, icon codes 11 to 14) by dat with no chance roll, 6 frames
    /// apart starting at wait. Unlike the down version, it leaves attack_hit_flg untouched.
    /// </summary>
    void para_all_up_set(GameLib app, int idx, int dat, int wait)
    {
        para_chg_dat_set(app, idx, dat, wait, 0, 3, 3, 11, 25, 1);    /* 全ステアップ値セット + 判定チェック */
        para_chg_dat_set(app, idx, dat, wait + 6, 1, 3, 3, 12, 25, 1);  /* 全ステアップ値セット + 判定チェック */
        para_chg_dat_set(app, idx, dat, wait + 12, 2, 3, 3, 13, 25, 1);  /* 全ステアップ値セット + 判定チェック */
        para_chg_dat_set(app, idx, dat, wait + 18, 3, 3, 3, 14, 25, 1);  /* 全ステアップ値セット + 判定チェック */
    }

    /// <summary>
    /// Returns 0 when idx has equipment effect 69, otherwise 1.
    /// </summary>
    int fly_down_chk(GameLib app, int idx)
    {
        int eff_pos_num = 1;

        if (soubi_kouka_chk(app, idx, 69) != 0)
        {
            eff_pos_num = 0;
        }

        return eff_pos_num;
    }

    /// <summary>
    /// Returns 1 when idx blocks the current command (btl_com_dat) and plays effect 74 at idx's
    /// target position with effect index idx + 1, otherwise 0. Command 2 is blocked by the
    /// btl_chr_flg mask or equipment effect 65. Commands 1 and 9 are blocked by btl_chr_flg3 bit
    /// 1048576 when mode is 0. Command 9 alone is also blocked by equipment effect 126 while
    /// brave_arts_use is false.
    /// </summary>
    int ace_shade_chk(GameLib app, int idx, int mode)
    {
        int effChk = 0;

        if (app.btl_com_dat == 2)
        {
            if ((app.btl_chr_flg[idx] & 17317888) != 0 || soubi_kouka_chk(app, idx, 65) != 0) /* ミス、壁、リーチ、前系の装備 */
            {
                effChk = 1;
                efe_pos_set(app, idx, 0);   /* エフェクト書き込み位置を行くのターゲット位置に変更 */
                if (idx < app.btl_ply_max)
                {
                    effect_request(74, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx + 1, 0, btl_efe_size_get(app, idx), tag_pos_vec_get(app, idx), tag_pos_vec_get(app, idx));
                }
                else
                {
                    effect_request(74, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx + 1, 0, btl_efe_size_get(app, idx), tag_pos_vec_get(app, idx), tag_pos_vec_get(app, idx));
                }
            }
        }
        else if (app.btl_com_dat == 9 || app.btl_com_dat == 1) /* 無所属スキル or 前技防御効果の武器  */
        {
            // && binds tighter than ||: this is (flag bit and mode 0) or (command 9 with effect
            // 126 and no brave arts).
            if ((app.btl_chr_flg3[idx] & 1048576) != 0 && mode == 0 || (app.btl_com_dat == 9 && soubi_kouka_chk(app, idx, 126) != 0 && app.brave_arts_use == false)) /* うさ耳 のときは前技からの攻撃を防ぐ、装備効果　*/
            {
                effChk = 1;
                efe_pos_set(app, idx, 0);   /* エフェクト書き込み位置を行くのターゲット位置に変更 */
                if (idx < app.btl_ply_max)
                {
                    effect_request(74, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx + 1, 0, btl_efe_size_get(app, idx), tag_pos_vec_get(app, idx), tag_pos_vec_get(app, idx));
                }
                else
                {
                    effect_request(74, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx + 1, 0, btl_efe_size_get(app, idx), tag_pos_vec_get(app, idx), tag_pos_vec_get(app, idx));
                }
            }
        }

        return effChk;
    }

    /// <summary>
    /// Removes only the negative parts of idx's agility, strength, defence and mind bonuses;
    /// positive bonuses stay. It then updates status flags 16, 32, 64 and 128 through
    /// btl_stat_flg_set with mode 1.
    /// </summary>
    void bad_stat_del(GameLib app, int idx)
    {
        if (app.btl_chr_add_agl[idx] < 0)
        {
            app.btl_chr_add_agl[idx] = 0;
        }

        if (app.btl_chr_add_str[idx] < 0)
        {
            app.btl_chr_add_str[idx] = 0;
        }

        if (app.btl_chr_add_def[idx] < 0)
        {
            app.btl_chr_add_def[idx] = 0;
        }

        if (app.btl_chr_add_mnd[idx] < 0)
        {
            app.btl_chr_add_mnd[idx] = 0;
        }

        btl_stat_flg_set(app, idx, 16, 1);        /* 対抗率減少 */
        btl_stat_flg_set(app, idx, 32, 1);        /* 与クリ保護 */
        btl_stat_flg_set(app, idx, 64, 1);        /* 連撃率減少 */
        btl_stat_flg_set(app, idx, 128, 1);       /* 技成功率低下 */
    }

    /// <summary>
    /// Runs each frame of the defeat menu in three stages. With efe_draw_flg at 0 it reads input
    /// and may confirm a row into q_active2 (1 + row). When bit 128 of efe_draw_flg is set, it
    /// carries out the row in selAsk. While q_active2 is 0, it draws the three rows.
    /// </summary>
    void q_select(GameLib app)
    {
        int sel, skl_no, skl_idx;
        int ox = 800;
        int flg = 0;

        string ret_str;

        if (app.efe_draw_flg == 0)
        {
            // Reacts to a shortcut trigger (mask 114688) only when none of the held bits in mask
            // 1225 are set. get_sc_key_idx turns the shortcut into a row. Pressing the same row
            // twice confirms it.
            if ((app.joyCnt & 1225) == 0 && (app.joyTrg & 114688) != 0)    /* 戻る、スキップ、オートの割り当てボタン */
            {
                sel = app.selAsk;
                app.selAsk = (int)get_sc_key_idx(app.joyTrg & 114688);
                if (sel == app.selAsk)
                {
                    flg = 1; /* 二度押しして決定 */
                }
                else if (touch_mode == 0)
                {
                    // A new row picked by shortcut in non-touch mode only moves the cursor. flg 2
                    // then skips the rest of the input handling for this frame. In touch mode it
                    // confirms at once.
                    snd_req_sub(app, 22, 1);
                    flg = 2;
                }
                else
                {
                    flg = 1;
                }
            }

            if (flg != 2)
            {
                if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || flg != 0)
                {
                    // Retry and title can always be confirmed. Revive also needs the stored points
                    // plus pending btl_shouhi_agp_num to reach KEY_DIR_ANA_ALL, and no llboss
                    // death.
                    if (app.selAsk != 0 || (sint_get(app, app.kakin_hensu, 0) + app.btl_shouhi_agp_num >= KEY_DIR_ANA_ALL && app.llboss_death_flg == false))  /* 残り７個用 全回復か、挑戦か決定したら残りダイヤを差し引く(全回復の作業のみ) */
                    {
                        snd_req_sub(app, 23, 1);
                        app.q_active2 = (short)(1 + app.selAsk);
                        app.q_selAsk = 1;
                        // The select and shortcut triggers are consumed so that the same press
                        // does not act again in the next phase.
                        app.joyTrg &= ~(_KEY_DIR_SELECT | 16384L | 32768L);
                        app.not_flip_cnt = 2;
                    }
                }
                else if ((app.joyCnt & 1) != 0)
                {
                    // Up and down wrap within rows 0 to 2; for example, up from 0 goes to 2.
                    snd_req_sub(app, 22, 1);
                    app.selAsk--;
                    if (app.selAsk < 0)
                    {
                        app.selAsk = 2;
                    }
                }
                else if ((app.joyCnt & 8) != 0 )
                {
                    snd_req_sub(app, 22, 1);
                    app.selAsk++;
                    if (app.selAsk > 2)
                    {
                        app.selAsk = 0;
                    }
                }
            }
        }
        else if ((app.efe_draw_flg & 128) != 0)
        {
            // Retry first commits any pending point change: it adds btl_shouhi_agp_num to
            // kakin_hensu, saves it, refreshes the display and zeroes the pending value. Then
            // btl_retry restores the battle snapshot.
            if (app.selAsk == 1)
            {
                btl_end_fbx_mov_reset(app);
                if (app.btl_shouhi_agp_num != 0)
                {
                    sint_add(app, app.kakin_hensu, 0, app.btl_shouhi_agp_num); /* 残り７個用 残りダイヤを VERSION.txt に直接書き込み */
                    data_idx_save_short(app, app.kakin_hensu, 6, 0, app.kakin_hensu.Length);
                    kakin_point_update(app);
                    app.btl_shouhi_agp_num = 0;
                }
                btl_retry(app);
            }
            else if (app.selAsk == 0)
            {
                // The revive condition is checked again here. If it fails, this row does nothing
                // except clear efe_draw_flg below.
                if (sint_get(app, app.kakin_hensu, 0) + app.btl_shouhi_agp_num >= KEY_DIR_ANA_ALL && app.llboss_death_flg == false) /* 残り７個用 全回復なので残りダイヤは引かない */
                {
                    app.gamPha = KEY_DIR_20;
                    app.btl_pha = 5;
                    btl_end_fbx_mov_reset(app);
                    for (sel = 0; sel < app.btl_ply_max; sel++)
                    {
                        app.btl_chr_flg3[sel] |= 128;    /* 全回復したときの色調整用 */
                    }

                    app.zenmetu_flg = false;
                    app.battle_flg = true;
                    app.battle_end_flg = false;
                    app.scr_flg[KEY_DIR_24] = 0;
                    if (japan) {
                        btl_msg_log_set(app, "全回復で復活！！", string.Empty, KEY_DIR_16);
                    }
                    else
                    {
                        btl_msg_log_set(app, "Revived with full HP!", string.Empty, KEY_DIR_16);
                    }
                    app.btl_auto_flg = app.btl_auto_flg_keep = false;
                    // The 50 is only taken from the pending btl_shouhi_agp_num here. This method
                    // writes the pending value into kakin_hensu only in the retry and title
                    // branches.
                    app.btl_shouhi_agp_num += -50;
                    bgm_stop(app);
                    bgm_req(app, app.keep_bgm_no, 0, 0);
                    analytics_send_idx_label_num(app, 83, 1, app.scr_hensu[317]);
                }
            }
            else if (app.scr_flg[142] == 2)
            {
                // When scr_flg[142] is 2, row 2 ends the battle through phase KEY_DIR_ASTER and
                // skips the title return, as its "End battle" label shows.
                app.gamPha = KEY_DIR_ASTER;
            }
            else
            {
                if (btl_ad_show_type == 1)
                {
                    ad_banner_request(app, 1, 0, 0);
                }

                // Returning to the title sets phase 5 with fade count 5. Any pending point change
                // is then committed the same way as for retry.
                app.gamPha = 5;
                app.fade_cnt = 5;

                if (app.map_op_del_flg)
                {
                    // Reloads the return-button and system images only when map_op_del_flg says
                    // they were dropped, then clears the flag.
                    image_ptn_set_name_png(app, "set1", KEY_DIR_25, null, -1, KEY_DIR_11, KEY_ALL_WORK_IDX);    /* 帰還ボタン */
                    image_ptn_set_name_png(app, "set", KEY_DIR_30, sys01_ptn, 399, 5, KEY_ALL_WORK_IDX);
                    menu_bup_img_reset(app);
                    app_image_load();

                    app.map_op_del_flg = false;
                }

                if (app.btl_shouhi_agp_num != 0)
                {
                    sint_add(app, app.kakin_hensu, 0, app.btl_shouhi_agp_num); /* 残り７個用 残りダイヤを VERSION.txt に直接書き込み */
                    data_idx_save_short(app, app.kakin_hensu, 6, 0, app.kakin_hensu.Length);
                    kakin_point_update(app);
                    app.btl_shouhi_agp_num = 0;
                }
            }

            // Every row except revive clears the combo and reward counters. It then destroys each
            // enemy's effect object and asks for resources to be unloaded.
            if (app.selAsk != 0)  /* 戻る以外を選択時 */
            {
                app.skl_combo_num = app.skl_combo_draw_num_sub = app.skl_combo_draw_num = 0;
                app.btl_get_exp_bonus = app.btl_get_gold_bonus = app.btl_get_skill_point_bonus = 0;
                app.btl_get_exp = 0;
                app.btl_get_gold = 0;
                app.get_item_cnt = 0;

                for (skl_no = 0; skl_no < app.btl_chr_max; skl_no++)
                {
                    // Slots from btl_ply_max up map to enemy effect entries at slot minus
                    // btl_ply_max.
                    if (skl_no >= app.btl_ply_max && app.btl_efe_obj_id_emy[skl_no - app.btl_ply_max] != null)
                    {
                        UnityEngine.Object.Destroy(app.btl_efe_obj_id_emy[skl_no - app.btl_ply_max]);
                        app.btl_efe_obj_id_emy[skl_no - app.btl_ply_max] = null; /* 敵用メモリ解放 */
                        GSYS.res_unload_req_flg = 1;
                    }
                }

                efe_all_reset(0, 0);
            }

            app.efe_draw_flg = 0;
        }

        // Rows are drawn only while nothing is confirmed. Once q_active2 is non-zero the menu
        // disappears.
        if (app.q_active2 == 0)
        {
            setFont(0, KEY_DIR_12);
            // Each row sits 82 pixels below the previous one. For example, row 1 draws its window
            // at y 425 and its text at y 434.
            for (sel = 0; sel < 3; sel++)
            {
                skl_no = 2;
                skl_idx = 16;
                flg = 1;

                __setColor(app, 0xFFFFFF); /* フォントの色 */
                // The selected row uses window style 3 with bit 16384 and yellow text, and its
                // text flag gets bit 4.
                if (sel == app.selAsk)
                {
                    skl_no = 3;
                    skl_idx |= 16384;
                    __setColor(app, 0xFFFF00); /* フォントの色 */
                    setHutiColor(app, 0);
                    flg |= 4;
                }

                if (sel == 0)
                {
                    // The revive row turns grey when it cannot be chosen, using the same test as
                    // confirmation. If it is selected, its bit 4 is removed.
                    if (sint_get(app, app.kakin_hensu, 0) + app.btl_shouhi_agp_num < KEY_DIR_ANA_ALL || app.llboss_death_flg)
                    {
                        if (sel == app.selAsk)
                        {
                            flg &= ~4;
                        }
                        __setColor(app, 0x808080); /* フォントの色 */
                    }
                }

                // sys_key_req_hosei_flg is 0 only while this row's touch key is registered and is
                // set back to 1 right after.
                app.sys_key_req_hosei_flg = 0;
                ox = 480;
                window_draw(app, 80, 350 + (sel * 82) - 7, ox, KEY_DIR_31, skl_idx, skl_no, 100);
                sys_key_req(14 + sel, 80, 350 + (sel * 82) - 9, ox, KEY_DIR_MOVE, 1, 2);    /* 決定ボタン */
                app.sys_key_req_hosei_flg = 1;

                if (japan)
                {
                    if (sel == 2 && app.scr_flg[142] == 2)   /* 降参してよいフラグが立っていれば */
                    {
                        ret_str = "戦闘を終了する";
                    }
                    else
                    {
                        ret_str = retry_str[sel];
                    }
                }
                else if (sel == 2 && app.scr_flg[142] == 2)    /* 降参してよいフラグが立っていれば */
                {
                    ret_str = "End battle";
                }
                else
                {
                    ret_str = e_retry_str[sel];
                }

                drawString_sub(app, ret_str, 320, 352 + (sel * 82), flg);
            }

            setFont(0, KEY_DIR_10);
        }
    }

    /// <summary>
    /// Takes the snapshot that btl_retry restores: the first 7000 script flags, the first 16500
    /// script variables and the battle field. It must run before a battle for retry to bring back
    /// that battle's start state. It also clears btl_retry_flg.
    /// </summary>
    void btl_retry_data_init(GameLib app)
    {
        int res_data;

        for (res_data = 0; res_data < 7000; res_data++)
        {
            app.mem_flg_btl[res_data] = app.scr_flg[res_data];
        }

        for (res_data = 0; res_data < 16500; res_data++)
        {
            app.mem_hensu_btl[res_data] = app.scr_hensu[res_data];
        }

        app.mem_scr_btl_field = app.scr_btl_field;

        app.btl_retry_flg = 0;
    }

    /// <summary>
    /// Copies the btl_retry_data_init snapshot back into the script flags, variables and battle
    /// field. It sets phase KEY_DIR_MOVE, stops the music and marks btl_retry_flg as 1. It then
    /// deletes the game objects and textures for four slots.
    /// </summary>
    void btl_retry(GameLib app)
    {
        int res_data;

        for (res_data = 0; res_data < 7000; res_data++)
        {
            app.scr_flg[res_data] = app.mem_flg_btl[res_data];
        }

        for (res_data = 0; res_data < 16500; res_data++)
        {
            app.scr_hensu[res_data] = app.mem_hensu_btl[res_data];
        }

        app.gamPha = KEY_DIR_MOVE;
        app.scr_btl_field = app.mem_scr_btl_field;
        bgm_stop(app);

        app.btl_retry_flg = 1;

        for (res_data = 0; res_data < 4; res_data++)
        {
            deleteGameObjectRec(9 + res_data);
            if (!app.shadow_use_flg)
            {
                // (3 * 20) + 1 + res_data removes objects 61 to 64. Without shadows they are
                // always deleted; with shadows, only when scr_hensu[317] is not 999.
                deleteGameObjectRec((3 * 20) + 1 + res_data);
            }
            else if (app.scr_hensu[317] != 999 && app.scr_hensu[317] != 999 && app.scr_hensu[317] != 999)
            {
                deleteGameObjectRec((3 * 20) + 1 + res_data);
            }

            deleteTexRec(108 + res_data);
        }

        // Resets the fade object's scale to 1 so that it no longer covers the screen.
        gobj2d_tbl[1].transform.localScale = new Vector3(1, 1, 1);  /* フェード用消去 */
    }

    /// <summary>
    /// Returns 1 if tag appears anywhere in the first 4000 entries of btl_tag_set_tbl, otherwise 0.
    /// The scan stops at the first match.
    /// </summary>
    int tag_sel_chk(GameLib app, int tag)
    {
        int sel_chk;
        int res;

        res = 0;
        for (sel_chk = 0; sel_chk < 4000; sel_chk++)
        {
            if (app.btl_tag_set_tbl[sel_chk] == tag)
            {
                res = 1;
                break;
            }
        }
        return res;
    }

    /// <summary>
    /// With time -1, returns 1 if any party member still has a positive value in any of the four
    /// lvup_ani or lvup_cnt rows. With any other time, it returns 1 only when row 0 of lvup_ani
    /// equals time exactly for some member.
    /// </summary>
    int party_lvup_ani_end_chk(GameLib app, int time)
    {
        int inc;
        int efe_draw = 0;

        for (inc = 0; inc < app.btl_ply_max; inc++)
        {
            if (time == -1)
            {
                if (app.lvup_ani[0][inc] > 0 || app.lvup_cnt[0][inc] > 0 || app.lvup_ani[1][inc] > 0 || app.lvup_cnt[1][inc] > 0 || app.lvup_ani[2][inc] > 0 || app.lvup_cnt[2][inc] > 0 || app.lvup_ani[3][inc] > 0 || app.lvup_cnt[3][inc] > 0)
                {
                    efe_draw = 1;
                    break;
                }
            }
            else
            {
                if (app.lvup_ani[0][inc] == time)
                {
                    efe_draw = 1;
                    break;
                }
            }
        }

        return efe_draw;
    }

    /// <summary>
    /// Mode 0 returns 1 as soon as any party member has a non-zero now_get_skill_max. Any other
    /// mode counts members whose get_skill_tbl_idx has reached their maximum. Example: maxes 2, 0,
    /// 5 with indices 2, 0, 1 give 2, because 0 &gt;= 0 counts.
    /// </summary>
    int party_skill_get_chk(GameLib app, int mode)
    {
        int chr_chk;
        int res = 0;

        if (mode == 0) /* スキルゲットのリストの中にデータがあるか確認 */
        {
            for (chr_chk = 0; chr_chk < app.btl_ply_max; chr_chk++)
            {
                if (now_get_skill_max(app, chr_chk) != 0)
                {
                    res = 1;
                    break;
                }
            }
        }
        else /* 全てのキャラを調べる */
        {
            for (chr_chk = 0; chr_chk < app.btl_ply_max; chr_chk++)
            {
                if (app.get_skill_tbl_idx[chr_chk] >= now_get_skill_max(app, chr_chk))
                {
                    res++;
                }
            }
        }

        return res;
    }

    /// <summary>
    /// Clears the queued move and rotate requests for KEY_DIR_16 characters. Integer slots (six
    /// move, four rotate) become -1, the two move vectors become zero and the two rotations become
    /// identity.
    /// </summary>
    void mov_rol_req_reset(GameLib app)
    {
        int act_chk, val;

        for (act_chk = 0; act_chk < KEY_DIR_16; act_chk++)
        {
            for (val = 0; val < 6; val++)
            {
                app.btl_chr_trans_req[act_chk, val] = -1; /* 移動要求フラグ  */
            }

            for (val = 0; val < 2; val++)
            {
                app.btl_chr_trans_reqf[act_chk, val].x = 0;
                app.btl_chr_trans_reqf[act_chk, val].y = 0;
                app.btl_chr_trans_reqf[act_chk, val].z = 0;
            }
        }

        for (act_chk = 0; act_chk < KEY_DIR_16; act_chk++)
        {
            for (val = 0; val < 4; val++)
            {
                app.btl_chr_rotate_req[act_chk, val] = -1;
            }

            for (val = 0; val < 2; val++)
            {
                app.btl_chr_rotate_reqf[act_chk, val] = Quaternion.identity;
            }
        }
    }

    /// <summary>
    /// Copies the first KEY_DIR_SC_UP action-queue entries into column 0 of keep_act_que_tbl and
    /// zeroes column 1 of each row.
    /// </summary>
    void act_tbl_copy(GameLib app)
    {
        for (int chr_idx = 0; chr_idx < KEY_DIR_SC_UP; chr_idx++)
        {
            app.keep_act_que_tbl[chr_idx, 0] = app.btl_act_que_tbl[chr_idx];
            app.keep_act_que_tbl[chr_idx, 1] = 0;
        }
    }
}
