//グローバル変数
public partial class gameSystem
{
    /// <summary>
    /// Holds the single pattern-animation control entry. gchr_ptn_ctrl_idx_get only ever looks at
    /// index 0, and the draw and table-set methods reach the entry through whatever index the
    /// caller passes in.
    /// </summary>
    private GCHR_PTN_CTRL[] gchr_ptn_ctrl_work = new gameSystem.GCHR_PTN_CTRL[1];

    /// <summary>
    /// A ring of 8 movement-instruction slots, with spc_key_st as the head and spc_key_ed one past
    /// the tail; both indices wrap back to 0 at 8. Each slot is read as [0] key, [1] ticks
    /// remaining, [2] repeat count of a changed direction, [3] last changed direction, and [4],[5]
    /// an accumulated x/y vector.
    /// </summary>
    private long[][] spc_key_buff = new long[8][];
    /// <summary>
    /// Web regions. Only the first cobweb_ctrl_cnt entries are scanned, and each entry's tcb array
    /// holds one tile record per map cell in row-major order.
    /// </summary>
    private COBWEB_CTRL[] cobweb_ctrl_work;

    /// <summary>
    /// cobweb_draw indexes this with sysTim &amp; 1, so only the first two entries are read: they
    /// give the horizontal sway offset on alternating frames.
    /// </summary>
    private short[] cobweb_yure_tbl;

    /// <summary>
    /// Direction vectors as {x, y}, indexed by the result of key_vect_get: 0 is +x, 1 is -y, 2 is
    /// -x, 3 is +y, and 4 to 7 are the diagonals. The diagonals use 11 rather than 16 because 11 is
    /// about 16 divided by the square root of 2, so diagonal steps cover roughly the same distance.
    /// </summary>
    private int[][] vect_spd_tbl = new int[][]
    {
        new int[]
        {
            16,
            0
        },
        new int[]
        {
            0,
            -16
        },
        new int[]
        {
            -16,
            0
        },
        new int[]
        {
            0,
            16
        },
        new int[]
        {
            11,
            -11
        },
        new int[]
        {
            -11,
            -11
        },
        new int[]
        {
            -11,
            11
        },
        new int[]
        {
            11,
            11
        }
    };

    /*************************************
	＊ボスマップのアイテム取得ステ関連
	*************************************/
    private int bos_war_item_spc_calc(GameLib app, int dmg, int chk_item_work)	/*個別得点 増減値計算*/
    {
        // spc is a signed percentage applied to dmg. C# integer division truncates toward zero, so
        // dmg 50 with spc -30 becomes 50 + (-1500/100) = 35. With spc -150 the result is 50 - 75 =
        // -25, which is then clamped to 0; a positive spc can only raise the value.
        int spc = bos_war_item_spc_chk(app, chk_item_work);
        if (spc != 0)
        {
            dmg += dmg * spc / 100;
            if (dmg < 0)
            {
                dmg = 0;
            }
        }
        return dmg;
    }

    /// <summary>
    /// Places a pickup display in the first of the 8 item-display slots whose counter is 0. It
    /// returns 1 when a slot was filled and 0 when all 8 are busy, in which case nothing is
    /// written.
    /// </summary>
    private int bos_war_item_parts_make(GameLib app, int x, int y, int item)
    {
        int ret = 0;
        int cnt;
        for (cnt = 0; cnt < 8; cnt++)
        {
            if (app.itemDspCnt[cnt] == 0)
            {
                break;
            }
        }
        if (cnt < 8)
        {
            // The item number is stored with 0x4000 added, and the display counter starts at 0x7f.
            // Column 11 of the item's row in bos_war_item_stat_tbl supplies the effect value.
            app.itemDspIdx[cnt] = (short)(0x4000 + item);
            app.itemDspCnt[cnt] = 0x7f;
            app.itemDspEfe[cnt] = bos_war_item_stat_tbl[item][11];
            // Cell coordinates are scaled by 16 into position units; the base position and the
            // current position start out equal.
            app.itemDspPosX[cnt] = app.itemDspBseX[cnt] = x * 0x10;
            app.itemDspPosY[cnt] = app.itemDspBseY[cnt] = y * 0x10;
            ret = 1;
        }
        return ret;
    }

    /***************************************
		＊判定とエフェクト
	***************************************/
    private short hako_nose_chk(GameLib app)
    {
        // The result is -1 when the list is empty, and 0 when any entry fails, either because its
        // character gives no talk_chk target or because that target matches no entry. It is 1 when
        // every entry resolves with matching image numbers and no repeated target, and 2 when all
        // entries resolve but some image differs or two entries point at the same target.
        short ret;
        int[] work = new int[9] { 0, 0, 0, 0, 0, 0, 0, 0, 0 };
        // work keeps, for each entry i, the target found for it, so later entries can check for a
        // repeat. It has 9 slots, which matches the fixed loop that clears it.
        if (app.hako_nose_cnt > 0)
        {
            int cnt;
            for (cnt = 0; cnt < 9; cnt++)
            {
                work[cnt] = 0;
            }
            ret = 0;
            int new_add_flg = 0;
            int work_dir = 0;
            int i = 0;
            for (; i < app.hako_nose_cnt; i++)
            {
                // Row 1 of hako_nose_chr holds character indices, and only the low 8 bits are
                // used. Row 0 holds the sbyte values that a talk_chk result is compared against.
                int work_chr = app.hako_nose_chr[1][i] & 0xff;
                work_dir = -1;
                // Only characters with flag bit 0 set that are not the acting player are asked for
                // a target; any other character keeps work_dir at -1, which ends the scan.
                if (((app.gchr_flg[work_chr]) & 1) != 0 && app.ply_act_num != work_chr)
                {
                    work_dir = talk_chk(app, work_chr, app.gchr_x[work_chr], app.gchr_y[work_chr], app.gchr_move_muki[work_chr], 0);
                }
                if (work_dir < 0)
                {
                    break;
                }
                int j = 0;
                for (; j < app.hako_nose_cnt; j++)
                {
                    if (app.hako_nose_chr[0][j] == (sbyte)work_dir)
                    {
                        break;
                    }
                }
                if (j >= app.hako_nose_cnt)
                {
                    break;
                }
                // j is the entry whose row-0 value equals the target. A different image number
                // between that entry's character and the current one marks a mismatch.
                if (app.gchr_image_num[app.hako_nose_chr[1][j]] != app.gchr_image_num[app.hako_nose_chr[1][i]])
                {
                    new_add_flg = 1;
                }
                else
                {
                    work[i] = work_dir;
                    int work_cnt = 0;
                    for (; work_cnt < i; work_cnt++)
                    {
                        if (work[work_cnt] == work_dir)
                        {
                            new_add_flg = 1;
                            break;
                        }
                    }
                }
            }
            // i only reaches hako_nose_cnt when no break happened, so 1 or 2 is returned only
            // after every entry resolved.
            if (i == app.hako_nose_cnt)
            {
                if (new_add_flg != 0)
                {
                    ret = 2;
                }
                else
                {
                    ret = 1;
                }
            }
        }
        else
        {
            ret = -1;
        }
        return ret;
    }

    /***************************************
		＊スクリプト：移動先吸込み
	***************************************/
    private void scr_eve_move_suikomi_init(GameLib app)
    {
        // Both fields set to -1 mean no request is pending; the clear and check methods treat any
        // -1 as inactive.
        app.scr_eve_move_suikomi_eve = -1;
        app.scr_eve_move_suikomi_chr = -1;
    }

    private void scr_eve_move_suikomi_req(GameLib app, int eve, int idx)
    {
        // The event index and the character index are narrowed to short. The event index is later
        // used directly as a character index into gchr_x, gchr_y and the size arrays.
        app.scr_eve_move_suikomi_eve = (short)eve;
        app.scr_eve_move_suikomi_chr = (short)idx;
    }

    private void scr_eve_move_suikomi_clr(GameLib app, int idx)
    {
        // The request is dropped only when it belongs to idx, so clearing for another character
        // leaves a pending request in place.
        if (app.scr_eve_move_suikomi_eve != -1 && app.scr_eve_move_suikomi_chr != -1)
        {
            if (app.scr_eve_move_suikomi_chr == idx)
            {
                scr_eve_move_suikomi_init(app);
            }
        }
    }

    /// <summary>
    /// When a request is pending for idx, the move target at wk_move_pos_x or y slot pcnt is
    /// snapped to the event character's x or y on each axis where that character's size is 0x40.
    /// The return value is always 0.
    /// </summary>
    private int scr_eve_move_suikomi_chk(GameLib app, int idx, int pcnt, int vec)
    {
        int chk = 0;
        if (app.scr_eve_move_suikomi_eve != -1 && app.scr_eve_move_suikomi_chr != -1)
        {
            if (app.scr_eve_move_suikomi_chr == idx)
            {
                // cidx is captured before any snap, so the y check still runs on the same call
                // even after the x snap has reset the request.
                int cidx = app.scr_eve_move_suikomi_eve;
                //横幅ドットシャフト中心あわせ
                if (app.gchr_atr_size_x[cidx] == 0x40)
                {
                    if (app.wk_move_pos_x[pcnt] != app.gchr_x[cidx])
                    {
                        app.wk_move_pos_x[pcnt] = app.gchr_x[cidx];
                        scr_eve_move_suikomi_init(app);
                    }
                }
                //縦幅ドットシャフト中心あわせ
                if (app.gchr_atr_size_y[cidx] == 0x40)
                {
                    if (app.wk_move_pos_y[pcnt] != app.gchr_y[cidx])
                    {
                        app.wk_move_pos_y[pcnt] = app.gchr_y[cidx];
                        scr_eve_move_suikomi_init(app);
                    }
                }
            }
        }
        return chk;
    }

    /***************************************
		装備キャラステータス
	***************************************/
    private short monster_status_get(GameLib app, int statIdx, int typ)
    {
        // Returns 0 for any input, as shown.
        short now = 0;
        return now;
    }

    private int soubi_status_chk(GameLib app, int pidx, int status)
    {
        // Returns 0 for any input, as shown. chk_ply_spc_ctrl only applies its recovery when this
        // value is above 0.
        int chk = 0;
        return chk;
    }

    //属性チェック
    private int chk_ply_spc(GameLib app, int pidx, int zokusei)
    {
        int idx;
        // scr_hensu[269 + pidx] is the party slot number, and only slots 0 and 1 are accepted.
        // Attributes are stored in pairs, one per slot, so pidx 1 with zokusei 3 reads index 3874
        // + 1 + 6 = 3881. Zero and negative values return 0.
        int work = app.scr_hensu[269 + pidx];
        if (work >= 0 && work < 2)
        {
            idx = 3874 + (pidx + zokusei * 2);
            if (app.scr_hensu[idx] > 0)
            {
                return app.scr_hensu[idx];
            }
        }
        return 0;
    }

    private void chk_ply_spc_ctrl(GameLib app)
    {
        //ステータス回復　or　リセット
        int work = app.scr_hensu[269 + app.plyIdx];
        int l2,
            idx,
            chk_chr;
        // Recovery runs only on every 10th tick of sysTim, and only while no joy bit in mask 1225
        // is held, movKey is 0 and worpWalk is 0.
        if (app.sysTim % (10) == 0 && (app.joy & 1225L) == 0 && app.movKey == 0 && app.worpWalk == 0)
        {
            int status = soubi_status_chk(app, app.plyIdx, 32768);
            if (status > 0)
            {
                int k = app.scr_hensu[3720 + work];
                // The recovery amount is the cap times status percent, rounded up by adding 99
                // before the division. For example, a cap of 250 with status 3 gives (750 + 99) /
                // 100 = 8.
                int kk = ((k * status) + 99) / 100;
                app.gchr_hp[app.plyIdx] += (short)kk;
                if (app.gchr_hp[app.plyIdx] > k)
                {
                    app.gchr_hp[app.plyIdx] = (short)k;
                }
                // scr_hensu[3718 + work] is kept as a copy of the player's gchr_hp after recovery.
                // The loop below reads it to decide whether the slot's counters keep running.
                app.scr_hensu[3718 + work] = app.gchr_hp[app.plyIdx];
            }
            status = soubi_status_chk(app, app.plyIdx, 40960);
            if (status > 0)
            {
                // The second gauge at 3722 + work recovers by the same rounded-up percentage and
                // is capped by the value at 3724 + work.
                int m = app.scr_hensu[3724 + work];
                int mm = ((m * status) + 99) / 100;
                app.scr_hensu[3722 + work] += (short)mm;
                if (app.scr_hensu[3722 + work] > m)
                {
                    app.scr_hensu[3722 + work] = (short)m;
                }
            }
        }

        // Runs on every call with no tick gating. For each of the 9 attributes and both party
        // slots, a positive counter at 3874 + attribute*2 + slot drops by 1 while the slot's value
        // at 3718 is above 0, and is forced to 0 once that value is 0 or less. Slots whose number
        // at 269 is negative are skipped.
        for (l2 = 0; l2 < 9; l2++)
        {
            idx = 3874 + l2 * 2;
            for (chk_chr = 0; chk_chr < 2; chk_chr++)
            {
                work = app.scr_hensu[269 + chk_chr];
                if (work < 0)
                {
                    continue;
                }
                if (app.scr_hensu[3718 + work] > 0)
                {
                    if (app.scr_hensu[idx + chk_chr] > 0)
                    {
                        int chk = 1;
                        if (chk != 0)
                        {
                            app.scr_hensu[idx + chk_chr]--;
                        }
                    }
                }
                else
                {
                    app.scr_hensu[idx + chk_chr] = 0;
                }
            }
        }
    }
}

/*
  spc_key_init : 移動指示バッファ初期化
  */
public partial class gameSystem
{
    private void spc_key_init(GameLib app)
    {
        // Setting head equal to tail empties the ring. The speed-change, pattern-lock and
        // slide-key values for both characters are reset with it.
        spc_key_st = spc_key_ed = 0;
        app.ply_spd_chg[0] = app.ply_spd_chg[1] = 0;
        app.chr_ptn_lock[0] = app.chr_ptn_lock[1] = 0;
        app.suberi_key[0] = app.suberi_key[1] = 0;
    }

    /*
      spc_key_chk : 移動指示バッファチェック
      return  0<  :(未消化バッファー時)キーデータ返す
      return == -1:(移動指示なし時)-1返す
      return == -2:(バッファを消化しきった時)-2返す
      */
    private long spc_key_chk(GameLib app)
    {
        int st, ed;
        long key = -1;
        st = spc_key_st;
        ed = spc_key_ed;
        // A slot is consumed only when the ring is non-empty and the head slot still has ticks
        // left. A head slot already at 0 returns -1 and does not advance.
        if (st != ed && spc_key_buff[st][1] > 0)
        {
            key = spc_key_buff[st][0];
            spc_key_buff[st][1]--;
            if (spc_key_buff[st][1] <= 0)
            {
                spc_key_buff[st][1] = 0;
                // When the last tick of the head slot is used, the head moves on with wraparound.
                // If that empties the ring, this final tick reports -2 instead of the key. For
                // example, a slot holding 2 ticks returns the key once and then returns -2.
                st++;
                if (st >= 8)
                {
                    st = 0;
                }
                if (st == ed)
                {
                    key = -2;
                }
            }
        }
        spc_key_st = st;
        return key;
    }

    /*指示間隔残り情報

          0:終了
          1:残っている
        */
    private int spc_key_info(GameLib app)
    {
        int st, ed;
        long key = -1;
        st = spc_key_st;
        ed = spc_key_ed;
        // The same test as spc_key_chk, but nothing is consumed or moved.
        if (st != ed && spc_key_buff[st][1] > 0)
        {
            return 1;
        }
        return 0;
    }

    /*
      mode
              0:完全に上書き
              1:バッファ状況によって上書き、追加
              2:すべて消去する
              4:最後のキーを3カウント目で消化して上書き、追加
        */
    private void spc_key_set(GameLib app, long key, int cnt, int mode)
    {
        int i, st, ed;
        int disp_chg = 0;
        st = spc_key_st;
        ed = spc_key_ed;
        // mode 2, or the player being driven by chr_mov, clears everything. disp_chg stays 0 on
        // this path, so no new key is stored.
        if (mode == 2 || (app.chr_mov_flg != 0 && app.chr_mov_num == app.plyIdx))
        {
            app.chr_ptn_lock[0] = app.chr_ptn_lock[1] = 0;
            app.ply_spd_chg[0] = app.ply_spd_chg[1] = 0;
            app.suberi_key[0] = app.suberi_key[1] = 0;
            spc_key_st = spc_key_ed = 0;
        }
        else if (mode == 4 && st == ed)
        {
            // mode 4 only works on a buffer that already holds something; an empty buffer ignores
            // the call.
            return;
        }
        else
        {
            // mode 0 or an empty buffer replaces the buffer outright through the disp_chg block.
            // The other modes merge the key into the head slot.
            if (mode == 0)
            {
                disp_chg = 1;
            }
            else if (st == ed)
            {
                disp_chg = 1;
            }
            else
            {
                if (mode == 4)
                {
                    // mode 4 cuts the remaining ticks to at most 2, takes one away, and keeps a
                    // floor of 1. Both 5 and 1 remaining end as 1.
                    if (spc_key_buff[st][1] > 2) spc_key_buff[st][1] = 2;
                    spc_key_buff[st][1]--;
                    if (spc_key_buff[st][1] <= 0)
                    {
                        spc_key_buff[st][1] = 1;
                    }
                }

                //移動アニメ変化
                int work = USER_KEY_BUTTON_MAX / cel_move_cnt;
                if (app.scr_hensu[3871] > 0)
                {
                    work *= 2;
                }
                if (spc_key_buff[st][1] < (384 / (USER_KEY_BUTTON_MAX / cel_move_cnt)) - 2)
                {
                    work /= 2;
                }

                app.ply_spd_chg[app.plyIdx] = (short)work;
                // With both bit 2 and bit 0x80 of scr_hensu[3700] set, the sub character
                // (ply_sub_num) gets the same speed. The same bit pair also governs the shared
                // pattern lock below.
                if ((app.scr_hensu[3700] & 2) != 0 && (app.scr_hensu[3700] & 0x80) != 0)
                {
                    app.ply_spd_chg[app.ply_sub_num] = (short)work;
                }

                // Only movement bits are merged. A key without movement bits changes nothing past
                // the speed already set and stores nothing, unless the head slot is already empty
                // of ticks.
                if ((key & DEF_KEY_MOVE) != 0)
                {
                    long oldkey;
                    oldkey = spc_key_buff[st][0] & DEF_KEY_MOVE;
                    // The key is reduced to its movement bits here. If the buffer is replaced
                    // later, this reduced key is what gets stored.
                    key &= DEF_KEY_MOVE;
                    // A new direction locks the player's pattern to it at half the per-cell speed.
                    // With bit pair 2 and 0x80 set, both characters are locked, and the slot gives
                    // up about half a cell's worth of ticks, with a floor of 1.
                    if (key != oldkey)
                    {
                        app.chr_ptn_lock_wait[0] = app.chr_ptn_lock_wait[1] = -1;
                        app.ply_spd_chg[app.plyIdx] = (short)(USER_KEY_BUTTON_MAX / cel_move_cnt / 2);
                        app.chr_ptn_lock[app.plyIdx] = key;

                        if ((app.scr_hensu[3700] & 4) != 0)
                        {
                            app.suberi_key[app.ply_sub_num] = key;
                        }

                        if ((app.scr_hensu[3700] & 2) != 0 && (app.scr_hensu[3700] & 0x80) != 0) //主主
                        {
                            app.ply_spd_chg[app.ply_sub_num] = (short)(USER_KEY_BUTTON_MAX / cel_move_cnt / 2);
                            app.gchr_spd[app.ply_sub_num] = (short)(USER_KEY_BUTTON_MAX / cel_move_cnt / 2);
                            app.chr_ptn_lock[0] = key;
                            app.chr_ptn_lock[1] = key;
                            spc_key_buff[st][1] -= USER_KEY_BUTTON_MAX / (USER_KEY_BUTTON_MAX / cel_move_cnt) / 2;
                            if (spc_key_buff[st][1] <= 0)
                            {
                                spc_key_buff[st][1] = 1;
                            }
                        }

                        // Slot [3] remembers the last new direction and [2] counts how often that
                        // same direction was requested in a row. On the 10th repeat, [2] exceeds 9
                        // and the buffer is replaced with half the requested count.
                        if (key == spc_key_buff[st][3])
                        {
                            spc_key_buff[st][2]++;
                        }
                        else
                        {
                            spc_key_buff[st][2] = 0;
                            spc_key_buff[st][3] = key;
                        }
                        if (spc_key_buff[st][2] > 9)
                        {
                            disp_chg = 1;
                            cnt /= 2;
                        }
                    }
                    else
                    {
                        // Repeating the current direction extends the slot by about one cell's
                        // worth of ticks (USER_KEY_BUTTON_MAX divided by the per-cell quotient),
                        // up to the cap of 384 divided by that quotient.
                        app.chr_ptn_lock[0] = app.chr_ptn_lock[1] = 0;
                        spc_key_buff[st][1] += USER_KEY_BUTTON_MAX / (USER_KEY_BUTTON_MAX / cel_move_cnt);

                        if (spc_key_buff[st][1] > 384 / (USER_KEY_BUTTON_MAX / cel_move_cnt))
                        {
                            // The sound request fires only when first_suberi_flg is 0, and the
                            // flag is then set to 4. Repeated hits on the cap therefore do not
                            // replay it until something else brings the flag back to 0.
                            if (app.first_suberi_flg == 0)
                            {
                                snd_req_sub(app, KEY_DIR_9, 1);
                            }
                            app.first_suberi_flg = 4;

                            spc_key_buff[st][1] = 384 / (USER_KEY_BUTTON_MAX / cel_move_cnt);
                        }
                        spc_key_buff[st][2] = 0;
                        spc_key_buff[st][3] = key; // 移動量が直前と違わない場合はリセット
                        app.suberi_key[app.plyIdx] = key;
                        // The slide key is copied to the sub character only when bit 2 of
                        // scr_hensu[3700] is clear.
                        if ((app.scr_hensu[3700] & 2) == 0)
                        {
                            app.suberi_key[app.ply_sub_num] = key;
                        }
                    }
                    // A head slot that has run out of ticks cannot be extended, so the buffer is
                    // replaced instead.
                    if (spc_key_buff[st][1] <= 0)
                    {
                        disp_chg = 1;
                    }
                }
            }
        }
        if (disp_chg != 0)
        {
            app.chr_ptn_lock_wait[0] = app.chr_ptn_lock_wait[1] = -1;
            app.ply_spd_chg[0] = app.ply_spd_chg[1] = 0;
            // Replacement always writes slot 0 and sets the tail to 1, so this path leaves exactly
            // one entry in the ring.
            spc_key_st = spc_key_ed = 0;
            int new_st = 0;
            int j = new_st;
            spc_key_buff[j][3] = spc_key_buff[j][0] = key;
            spc_key_buff[j][1] = cnt;
            spc_key_buff[j][2] = 0;
            long[] wwk = new long[2];
            // Slots [4] and [5] are not cleared first. The vector for this key and count is added
            // to whatever slot 0 already held.
            wwk[0] = spc_key_buff[j][4];
            wwk[1] = spc_key_buff[j][5];
            spc_key_vect_get(app, key, cnt, wwk);
            spc_key_buff[j][4] = wwk[0];
            spc_key_buff[j][5] = wwk[1];
            j++;
            if (j >= 8)
            {
                j = 0;
            }
            spc_key_ed = j;
        }
    }

    /// <summary>
    /// Combined keys are tested before single ones, so diagonals win. For example, 128 with 8 gives
    /// 6, which reads (-11, 11) from vect_spd_tbl. With no movement bit, gameLibWork.jidou_muki is
    /// used unless it is -1, and -1 is returned when neither applies.
    /// </summary>
    private int key_vect_get(long key)
    {
        int vect = -1;

        if ((key & 128L) != 0 && (key & 1L) != 0)
        {
            vect = 5;
        }
        else if ((key & 128L) != 0 && (key & 8L) != 0)
        {
            vect = 6;
        }
        else if ((key & 64L) != 0 && (key & 1L) != 0)
        {
            vect = 4;
        }
        else if ((key & 64L) != 0 && (key & 8L) != 0)
        {
            vect = 7;
        }
        else if ((key & 128L) != 0)
        {
            vect = 2;
        }
        else if ((key & 64L) != 0)
        {
            vect = 0;
        }
        else if ((key & 1L) != 0)
        {
            vect = 1;
        }
        else if ((key & 8L) != 0)
        {
            vect = 3;
        }

        if (vect == -1 && gameLibWork.jidou_muki != -1)
        {
            vect = gameLibWork.jidou_muki;
        }
        return vect;
    }

    /// <summary>
    /// Adds cnt times the direction vector to both components. For example, cnt 4 in direction 4
    /// adds (44, -44). long arithmetic is used for the product, and nothing changes when no
    /// direction is found.
    /// </summary>
    private void spc_key_vect_get(GameLib app, long key, int cnt, long[] _p_vect)
    {
        int i;

        int vect = key_vect_get(key);
        if (vect != -1)
        {
            for (i = 0; i < 2; i++)
            {
                long wvect = cnt;
                wvect *= vect_spd_tbl[vect][i];
                wvect += _p_vect[i];
                _p_vect[i] = wvect;
            }
        }
    }
}

/*
  蜘蛛の巣関連
  */
public partial class gameSystem
{
    /*
  pos_cobweb_ctrl_get : 座標上の蜘蛛の巣管理取得
  */
    private COBWEB_CTRL pos_cobweb_ctrl_get(GameLib app, int x, int y)
    {
        // Returns the first region whose half-open rectangle from pos to pos + siz contains the
        // point, or null. Overlapping regions resolve in array order.
        if (cobweb_ctrl_cnt > 0)
        {
            int i;
            COBWEB_CTRL[] wctrl = cobweb_ctrl_work;
            for (i = 0; i < cobweb_ctrl_cnt; i++)
            {
                if (x >= wctrl[i].posX && x < wctrl[i].posX + wctrl[i].sizX &&
                    y >= wctrl[i].posY && y < wctrl[i].posY + wctrl[i].sizY)
                {
                    return wctrl[i];
                }
            }
        }
        return null;
    }

    private COBWEB_TCB pos_cobweb_tcb_get(GameLib app, int x, int y)
    {
        int i;
        COBWEB_CTRL[] wctrl;
        COBWEB_TCB tp = null;

        if (cobweb_ctrl_cnt > 0)
        {
            wctrl = cobweb_ctrl_work;
            for (i = 0; i < cobweb_ctrl_cnt; i++)
            {
                if (x >= wctrl[i].posX && x < wctrl[i].posX + wctrl[i].sizX &&
                    y >= wctrl[i].posY && y < wctrl[i].posY + wctrl[i].sizY)
                {
                    // Pixels become map cells by dividing by 0x40, so x 200 gives cell 3. The
                    // search stops at the first containing region even if it has no tile there.
                    short mx = (short)(x / 0x40);//64->USER_KEY_BUTTON_MAX
                    short my = (short)(y / 0x40);
                    tp = cobweb_tcb_get(app, wctrl[i], mx, my);
                    break;
                }
            }
        }
        return tp;
    }

    /*
      キャラ上にある蜘蛛の巣を取得
      */
    private COBWEB_TCB chr_cobweb_tcb_get(GameLib app, int x, int y)
    {

        // The point sampled is 32 right of and 63 below (x, y), which is the bottom-centre pixel
        // of a 64×64 cell anchored at the character's position.
        x += 0x20;
        y += 0x3f;

        COBWEB_TCB tp;

        tp = pos_cobweb_tcb_get(app, x, y);
        return tp;
    }

    /*
      蜘蛛の巣は挟み蜘蛛の罠かどうか
      return	0:挟み蜘蛛の罠
      -1:それ以外（何もない含む）
      */
    private int cobweb_pos_chk(GameLib app, int x, int y)
    {
        int ret = -1;
        x += 0x20;
        y += 0x3f;
        COBWEB_TCB tp = pos_cobweb_tcb_get(app, x, y);
        // A tile counts when it is in state act 1 and still has a pattern; ptn -1 means no web is
        // shown on that tile.
        if (tp != null && tp.act == 1 && tp.ptn != -1)
        {
            ret = 0;
        }
        return ret;
    }

    /*
      蜘蛛の巣は磁力かどうか
      return	0:磁力
      -1:それ以外（何もない含む）
      */
    private int cobweb_chr_chk(GameLib app, int x, int y)
    {
        x += 0x20;
        y += 0x3f;
        int ret = -1;
        // cobweb_mag_lock is cleared on every call and set only to a matching tile. cobweb_mag_chk
        // spares that tile, so this check must run before cobweb_mag_chk for the lock to apply.
        cobweb_mag_lock = null;
        COBWEB_TCB tp = pos_cobweb_tcb_get(app, x, y);
        if (tp != null && tp.act == 1 && tp.ptn != -1)
        {
            cobweb_mag_lock = tp;
            ret = 0;
        }
        return ret;
    }

    /*
      スピード低下蜘蛛の巣領域かどうか
      return	0:領域範囲内
      -1:それ以外（領域含む）
      */
    private int cobweb_speed_down_chk(GameLib app, int x, int y)
    {
        x += 0x20;
        y += 0x3f;
        int ret = -1;
        cobweb_mag_lock = null;
        COBWEB_CTRL wp = pos_cobweb_ctrl_get(app, x, y);
        // Only regions of ptntyp 1 qualify. This check also resets and sets cobweb_mag_lock,
        // replacing any lock set by cobweb_chr_chk.
        if (wp != null && wp.ptntyp == 1)
        {
            COBWEB_TCB tp = pos_cobweb_tcb_get(app, x, y);
            if (tp != null && tp.act == 1 && tp.ptn != -1)
            {
                cobweb_mag_lock = tp;
                ret = 0;
            }
        }
        return ret;
    }

    /*
      蜘蛛の磁力
      */
    private int cobweb_mag_chk(GameLib app, int x, int y)
    {
        // Unlike the checks above, this uses x and y without the cell offset. In regions whose typ
        // is not 2, a patterned tile is cleared to -1 unless it is the locked tile, and 0 is
        // returned whenever a patterned tile was found.
        int ret = -1;
        COBWEB_CTRL wp = pos_cobweb_ctrl_get(app, x, y);
        if (wp != null && wp.typ != 2)
        {
            COBWEB_TCB tp = pos_cobweb_tcb_get(app, x, y);
            if (tp != null && tp.ptn != -1)
            {
                if (cobweb_mag_lock == null || cobweb_mag_lock != tp)
                {
                    tp.ptn = -1;
                }
                ret = 0;
            }
        }
        return ret;
    }

    /*
      蜘蛛のタイマー
      */
    private int cobweb_timer_chk(GameLib app, int x, int y)
    {
        int ret = -1;
        COBWEB_CTRL wp = pos_cobweb_ctrl_get(app, x, y);
        if (wp != null && wp.typ == 2)
        {
            COBWEB_TCB tp = pos_cobweb_tcb_get(app, x, y);
            if (tp != null && tp.ptn != -1)
            {
                // Only typ 2 regions are affected. The timer is set to 1, and cobweb_draw sways a
                // tile once its timer reaches 4.
                tp.timer = 1;
                ret = 0;
            }
        }
        return ret;
    }

    /*
  cobweb_draw : 蜘蛛の巣描画
  */
    private void cobweb_draw(GameLib app)
    {
        if (cobweb_ctrl_cnt > 0)
        {
            COBWEB_CTRL[] wctrl = cobweb_ctrl_work;
            {
                for (short l = 0; l < cobweb_ctrl_cnt; l++)
                {
                    short x1 = (short)(wctrl[l].posX + wctrl[l].sizX);
                    short y1 = (short)(wctrl[l].posY + wctrl[l].sizY);
                    // A region is skipped when its rectangle lies entirely outside the range from
                    // scr_min to scr_max on either axis.
                    if (wctrl[l].posX >= app.scr_max_x || app.scr_min_x >= x1 ||
                        wctrl[l].posY >= app.scr_max_y || app.scr_min_y >= y1)
                    {
                        continue;
                    }
                    short ox = (short)(wctrl[l].posX - app.scr_x);
                    short oy = (short)(wctrl[l].posY - app.scr_y);
                    short mx, my, cnt_x, cnt_y;
                    short cut_w = 64, cut_h = 64;
                    short disp_x;
                    short y_work;
                    {
                        y_work = oy;
                        // y_work keeps the region's top edge in screen pixels. oy becomes that
                        // offset in cells and is passed unchanged to every draw call for the
                        // region.
                        oy /= 0x40;
                        for (cnt_y = 0, my = wctrl[l].mapY; cnt_y < wctrl[l].cntY; cnt_y++)
                        {
                            // Rows and columns are culled against a 960 by 640 pixel window with a
                            // one-cell margin. The row or column counter and the map coordinate
                            // still advance for skipped cells, so later cells stay aligned.
                            if (y_work <= -cut_h || y_work >= 960)
                            {
                                y_work += cut_h;
                                my++;
                                continue;
                            }
                            disp_x = ox;
                            for (cnt_x = 0, mx = wctrl[l].mapX; cnt_x < wctrl[l].cntX; cnt_x++)
                            {
                                if (disp_x <= -cut_w || disp_x >= 640)
                                {
                                    disp_x += cut_w;
                                    mx++;
                                    continue;
                                }
                                var tp = cobweb_tcb_get(app, wctrl[l], mx, my);
                                if (tp == null || tp.ptn == -1)
                                {
                                    disp_x += cut_w;
                                    mx++;
                                    continue;
                                }
                                else
                                {
                                    short ptn;
                                    short px;
                                    short py;
                                    short par;
                                    short fp = par = 100;

                                    int work_xylate = 0;
                                    px = py = (short)work_xylate;

                                    // A tile in state act 2 shrinks by par percent and stays
                                    // anchored low. For example, par 75 gives py = 64*25/100 = 16
                                    // and px = 8. Otherwise a timer of 4 or more shakes the tile
                                    // sideways.
                                    if (tp.act == 2)
                                    {
                                        par = tp.par;
                                        py = (short)(cut_h * (100 - par) / 100);
                                        px = (short)(py / 2);
                                    }
                                    else if (tp.timer >= 4)
                                    {
                                        px = cobweb_yure_tbl[app.sysTim & 1];
                                    }

                                    if (wctrl[l].ptntyp == 0)
                                    {
                                        // Patterns 3 to 11 map onto a 3×3 sheet of 64×64 cuts: ptn
                                        // - 3 gives the column by modulo 3 and the row by
                                        // division. Pattern 7 therefore cuts at (64, 64), the
                                        // middle, and pattern 11 cuts at (128, 128). par doubles
                                        // as the scale.
                                        ptn = (short)(tp.ptn - 3);
                                        short xstr = (short)((ptn % 3) * cut_w);
                                        short ystr = (short)((ptn / 3) * cut_h);
                                        fp = par;
                                        SprReq(shared_data.all_img[32], disp_x + px, y_work + py, xstr, ystr, cut_w, cut_h, 0, 0, fp, fp, 0, oy, 0);
                                    }
                                    else if (wctrl[l].ptntyp == 1)
                                    {
                                        // The ptntyp 1 style ignores the sway and shrink offsets
                                        // and always draws with the fixed arguments 7 and 433.
                                        int work_ysize = 0;
                                        py = px = (short)work_ysize;
                                        draw_chr_sub(app, 7, (short)(disp_x + px), (short)(y_work + py), 433, oy, 100, par);
                                    }
                                    else
                                    {
                                        // Other types take the pattern from the low 15 bits of
                                        // image_ptn for that type and the draw number from column
                                        // 1 of chr_ptn_idx_tbl. The offsets are halved.
                                        int o = wctrl[l].ptntyp;
                                        ptn = (short)(app.image_ptn[o] & 32767);
                                        int chr_no;
                                        chr_no = chr_ptn_idx_tbl[o][1];
                                        px /= 2;
                                        py /= 2;
                                        draw_chr_sub(app, chr_no, (short)(disp_x + px), (short)(y_work + py), ptn, oy, 100, par);
                                    }
                                }
                                disp_x += cut_w;
                                mx++;
                            }
                            y_work += cut_h;
                            my++;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns -1 for cells outside the region or not covered by the rules below. Without step only
    /// the centre pattern 7 is given. With step, neighbours whose remembered pattern (ptn_mem) is
    /// -1 or missing, including those outside the region, pick an edge piece laid out like the 3×3
    /// sheet: 3, 4 and 5 on top, 6 and 8 at the sides, and 9, 10 and 11 at the bottom.
    /// </summary>
    private short cobweb_ptn_make(GameLib app, COBWEB_CTRL _p_wctrl, short mx, short my, int step)
    {
        COBWEB_TCB tcb_l, tcb_r, tcb_p, tcb_n;
        short ptn = -1;
        short ltx = (short)(mx - _p_wctrl.mapX);
        short lty = (short)(my - _p_wctrl.mapY);
        if (ltx < 0 || ltx >= _p_wctrl.cntX ||
            lty < 0 || lty >= _p_wctrl.cntY)
        {
            return ptn;
        }

        short atr;
        if (_p_wctrl.typ == 0)
        {
            // typ 0 reads the low 12 bits of map_data as the attribute and requires height 1 as
            // well as an attribute below atrWlk[1] for a walkable cell.
            atr = (short)(app.map_data[mx][my] & 4095);
            short atr_h = (short)(app.map_dat_height[mx][my] & 0xf);
            if (atr < app.atrWlk[1] && atr_h == 1)//歩行可能
            {
                ptn = 7;//中心
                if (step != 0)
                {
                    tcb_l = cobweb_tcb_get(app, _p_wctrl, (short)(mx - 1), my);
                    tcb_r = cobweb_tcb_get(app, _p_wctrl, (short)(mx + 1), my);
                    tcb_p = cobweb_tcb_get(app, _p_wctrl, mx, (short)(my - 1));
                    tcb_n = cobweb_tcb_get(app, _p_wctrl, mx, (short)(my + 1));

                    // A missing left neighbour gives the left edge, becoming the corner when the
                    // top is also missing. The bottom-row pieces are chosen only for attribute
                    // 0x2a.
                    if (tcb_l == null || tcb_l.ptn_mem == -1)
                    {
                        ptn = 6;
                        if (tcb_p == null || tcb_p.ptn_mem == -1)
                        {
                            ptn = 3;
                        }
                        else if (tcb_n == null || tcb_n.ptn_mem == -1)
                        {
                            if (atr == 0x2a)
                            {
                                ptn = 9;//左下
                            }
                        }
                    }
                    else if (tcb_r == null || tcb_r.ptn_mem == -1)
                    {
                        ptn = 8;
                        if (tcb_p == null || tcb_p.ptn_mem == -1)
                        {
                            ptn = 5;
                        }
                        else if (tcb_n == null || tcb_n.ptn_mem == -1)
                        {
                            if (atr == 0x2a)
                            {
                                ptn = 11;//右下
                            }
                        }
                    }
                    else
                    {
                        if (tcb_p == null || tcb_p.ptn_mem == -1)
                        {
                            ptn = 4;//上
                        }
                        else if (tcb_n == null || tcb_n.ptn_mem == -1)
                        {
                            if (atr == 0x2a)
                            {
                                ptn = 10;//下
                            }
                        }
                    }
                    // For attributes 0x2b to 0x2d, top-row pieces 3 to 5 shift down to 0 to 2,
                    // below the sheet range that cobweb_draw maps.
                    if (ptn >= 3 && ptn <= 5 && atr >= 0x2b && atr <= 0x2d)
                    {
                        ptn -= 3;
                    }
                }
            }
            else if (atr >= app.atrWlk[8] && atr < app.atrWlk[9])//進行不能（奥側と判定）
            {
                // A blocked cell in the range atrWlk[8] to atrWlk[9] gets the bottom piece 10 only
                // when the cell above has a remembered pattern.
                tcb_p = cobweb_tcb_get(app, _p_wctrl, mx, (short)(my - 1));
                if (tcb_p != null && tcb_p.ptn_mem != -1)
                {
                    ptn = 10;//下
                }
            }
            else
            {
                ptn = -1;
            }
        }
        else if (_p_wctrl.typ == 1 || _p_wctrl.typ == 2)
        {
            // typ 1 and 2 use the inclusive range atrWlk[21] to atrWlk[3] with no height test. The
            // neighbour rules that follow are the same as for typ 0.
            atr = (short)(app.map_data[mx][my] & 4095);
            if (atr >= app.atrWlk[21] && atr <= app.atrWlk[3])//歩行可能
            {
                ptn = 7;//中心
                if (step != 0)
                {
                    tcb_l = cobweb_tcb_get(app, _p_wctrl, (short)(mx - 1), my);
                    tcb_r = cobweb_tcb_get(app, _p_wctrl, (short)(mx + 1), my);
                    tcb_p = cobweb_tcb_get(app, _p_wctrl, mx, (short)(my - 1));
                    tcb_n = cobweb_tcb_get(app, _p_wctrl, mx, (short)(my + 1));

                    if (tcb_l == null || tcb_l.ptn_mem == -1)
                    {
                        ptn = 6;
                        if (tcb_p == null || tcb_p.ptn_mem == -1)
                        {
                            ptn = 3;
                        }
                        else if (tcb_n == null || tcb_n.ptn_mem == -1)
                        {
                            if (atr == 0x2a)
                            {
                                ptn = 9;//左下
                            }
                        }
                    }
                    else if (tcb_r == null || tcb_r.ptn_mem == -1)
                    {
                        ptn = 8;
                        if (tcb_p == null || tcb_p.ptn_mem == -1)
                        {
                            ptn = 5;
                        }
                        else if (tcb_n == null || tcb_n.ptn_mem == -1)
                        {
                            if (atr == 0x2a)
                            {
                                ptn = 11;//右下
                            }
                        }
                    }
                    else
                    {
                        if (tcb_p == null || tcb_p.ptn_mem == -1)
                        {
                            ptn = 4;//上
                        }
                        else if (tcb_n == null || tcb_n.ptn_mem == -1)
                        {
                            if (atr == 0x2a)
                            {
                                ptn = 10;//下
                            }
                        }
                    }
                    if (ptn >= 3 && ptn <= 5 && atr >= 0x2b && atr <= 0x2d)
                    {
                        ptn -= 3;
                    }
                }
            }
            else if (atr >= app.atrWlk[8] && atr < app.atrWlk[9])//進行不能（奥側と判定）
            {
                tcb_p = cobweb_tcb_get(app, _p_wctrl, mx, (short)(my - 1));
                if (tcb_p != null && tcb_p.ptn_mem != -1)
                {
                    ptn = 10;//下
                }
            }
            else
            {
                ptn = -1;
            }
        }
        return ptn;
    }

    /// <summary>
    /// Converts map cells to region-local cells and indexes the tile array in row-major order. With
    /// mapX 10, mapY 4 and cntX 5, cell (12, 6) is local (2, 2), which is index 12. The result is
    /// null when the region has no tiles or the cell is outside it.
    /// </summary>
    private COBWEB_TCB cobweb_tcb_get(GameLib app, COBWEB_CTRL _p_wctrl, short mx, short my)
    {
        COBWEB_TCB ret = null;
        if (_p_wctrl.tcb != null)
        {
            short ltx = (short)(mx - _p_wctrl.mapX);
            short lty = (short)(my - _p_wctrl.mapY);
            if (ltx >= 0 && ltx < _p_wctrl.cntX && lty >= 0 && lty < _p_wctrl.cntY)
            {
                ret = _p_wctrl.tcb[lty * _p_wctrl.cntX + ltx];
            }
        }
        return ret;
    }
}

/*
 gchr_ptn_ctrl_idx_get : 効果ポインタのポインタ取得
 gchr_ptn_ctrl_tbl_set : 表示テーブルの設定
 gchr_ptn_ctrl_draw    : 表示更新・描画処理
 gchr_ptn_draw         : 効果描画処理
 */
public partial class gameSystem
{
    /// <summary>
    /// Only entry 0 is examined, because the loop stops at 1. The result is 0 when that entry's num
    /// equals the request, and -1 otherwise.
    /// </summary>
    private int gchr_ptn_ctrl_idx_get(GameLib app, int num)
    {
        int i,
            ret = -1;
        GCHR_PTN_CTRL[] gp;
        int count = 0;
        ret = -1;
        i = 0;
        gp = gchr_ptn_ctrl_work;
        while (i < 1)
        {
            if (gp[count].num == num)
            {
                return i;
            }
            i++;
            count++;
        }
        return -1;
    }

    private int gchr_ptn_ctrl_tbl_set(GameLib app, int idx, int ptn_idx)
    {
        GCHR_PTN_CTRL gp = gchr_ptn_ctrl_work[idx];
        PTN_DRAW pp = gp.tbl[ptn_idx];
        int ret;
        // A negative cnt in the table acts as the terminator: num is set to -1, which frees the
        // control so a later lookup no longer matches it.
        if (pp.cnt >= 0)
        {
            gp.ptn_idx = (short)ptn_idx;
            gp.ptn_cnt = pp.cnt;
            ret = 0;
        }
        else
        {
            gp.num = -1;
            ret = -1;
        }

        return ret;
    }

    /// <summary>
    /// The cut table is flat, with 6 shorts per pattern, so pattern 2 reads elements 12 to 17.
    /// These are passed in order to draw_chr_cut.
    /// </summary>
    private void gchr_ptn_draw(GameLib app, int img,
                        short[] _p_cut, int ptn,
                        int x, int y, int pri, int alpha, int zoom)
    {
        short[] ct = new short[6];
        ct[0] = _p_cut[ptn * 6];
        ct[1] = _p_cut[ptn * 6 + 1];
        ct[2] = _p_cut[ptn * 6 + 2];
        ct[3] = _p_cut[ptn * 6 + 3];
        ct[4] = _p_cut[ptn * 6 + 4];
        ct[5] = _p_cut[ptn * 6 + 5];
        draw_chr_cut(app, img, x, y, ct[0], ct[1], ct[2], ct[3], ct[4], ct[5], pri, alpha, zoom);
    }

    private void gchr_ptn_ctrl_draw(GameLib app, int idx, int x, int y, int pri, int alpha, int zoom)
    {
        GCHR_PTN_CTRL gp = gchr_ptn_ctrl_work[idx];
        PTN_DRAW bp = gp.tbl[gp.ptn_idx];
        int pt;
        // Each table entry draws up to two layered patterns, and -1 skips a layer.
        for (int i = 0; i < 2; i++)
        {
            pt = bp.ptn[i];
            if (pt != -1)
            {
                gchr_ptn_draw(app, gp.img, gp.cut, pt, x, y, pri, alpha, zoom);
            }
        }
        // The countdown runs after drawing, so an entry with cnt 3 is shown for 3 frames, and cnt
        // 0 still shows once. The table then advances to the next entry, which may end the
        // animation.
        gp.ptn_cnt--;
        if (gp.ptn_cnt <= 0)
        {
            gchr_ptn_ctrl_tbl_set(app, idx, gp.ptn_idx + 1);
        }
    }
}

public partial class gameSystem
{
    /*
	＊スケールマップ系
	*/
    private short[][] chr_ptn_idx_tbl = new short[][]{
        new short[]{
        20,
        8,
        9,
        14
    },
    new short[]{
        113,
        112,
        43,
        14
    },
    new short[]{
        27,
        19,
        -1,
        -1
    },
    new short[]{
        20,
        20,
        20
    },
    new short[]{
        0,
        0
    },
    new short[]{
        20,
        1
    },
    new short[]{
        0,
        0
    },
    new short[]{
        20,
        -1
    }
};
    private void mini_map_png_set(GameLib app, int mapNum)
    {
        // The flag is cleared before anything else, so no match, or scr_flg[37] being 0, leaves
        // act 0. game_map_show_init then falls back to the scaled map.
        app.mini_map_png_act = 0;
        if (app.scr_flg[37] == 0)
        {
            return;
        }
        // The scan stops at the row whose map number is -1. Rows are not sorted by map number.
        for (int i = 0; mini_map_png_data_tbl[i][0] != -1; i++)
        {
            // The first row with a matching map number wins. Column 5 selects the size from
            // mini_map_png_size_tbl, and columns 2 and 3 are the marker origin.
            if (mini_map_png_data_tbl[i][0] == mapNum)
            {
                int idx = mini_map_png_data_tbl[i][5];
                app.mini_map_png_px = mini_map_png_data_tbl[i][2];
                app.mini_map_png_py = mini_map_png_data_tbl[i][3];
                // The width and height are read from image slot 1, so that image must already be
                // loaded when this runs.
                app.mini_map_png_w = (short)Iget_image_width(shared_data.all_img[1]);
                app.mini_map_png_h = (short)Iget_image_height(shared_data.all_img[1]);
                app.mini_map_png_siz = mini_map_png_size_tbl[idx];
                app.mini_map_png_act = 1;
                return;
            }
        }
    }

    private void mini_map_png_clr(GameLib app)
    {
        app.mini_map_png_act = 0;
        // Clearing also releases image slot 1, which mini_map_png_set and mini_map_png_draw read.
        Iimage_free(1);
    }
    private void mini_map_png_draw(GameLib app)
    {
        // Centres the image on the screen. Integer halving puts any odd leftover pixel on the
        // right or bottom side. The same origin is then passed to the position and frame drawing.
        var x = (screen_width - app.mini_map_png_w) / 2;
        var y = (screen_height - app.mini_map_png_h) / 2;
        SprReq(shared_data.all_img[1], x, y, -1, -1, -1, -1, 0, 0, 100, 100, 0, -1, 0);
        mini_map_pos_draw(app, x, y);
        mini_map_waku_draw(app, x, y, app.mini_map_png_w, app.mini_map_png_h);
    }

    private void game_map_show_init(GameLib app)
    {
        // The image lookup runs first, so that mini_map_png_act decides whether the zoom fallback
        // below is needed. The object position comes from scr_hensu 3708 to 3710.
        mini_map_png_set(app, app.mapNum);
        mini_map_obj_pos_set(app, app.scr_hensu[3708], app.scr_hensu[3709], app.scr_hensu[3710]);
        if (app.mini_map_png_act == 0)
        {
            // The map size is measured in 0x40 cells. A map wider or taller than 20 cells doubles
            // both values, so 1920 pixels gives 30 cells and the result is zoom 6 with a put size
            // of 40.
            int map_w = (app.scr_max_x - app.scr_min_x) / 0x40;
            int map_h = (app.scr_max_y - app.scr_min_y) / 0x40;
            int zoom = 3;
            int put = 20;
            if (map_w > put || map_h > put)
            {
                zoom *= 2;
                put *= 2;
            }
            app.mini_map_zoom = (short)zoom;
            app.mini_map_put_w = app.mini_map_put_h = (short)put;
        }
    }

    /// <summary>
    /// Indexed by column 5 of mini_map_png_data_tbl: 0 selects 256 and 1 selects 128.
    /// </summary>
    private short[] mini_map_png_size_tbl = new short[]
   {
       256,
       128
   };

    /// <summary>
    /// Each row is read as map number, two unread columns, marker origin x and y in columns 2 and
    /// 3, one more unread column, and the size index. The final row, with -1, ends the scan.
    /// </summary>
    private short[][] mini_map_png_data_tbl = new short[][]{
    new short[]{
        131,
        0,
        964,
        960,
        30,
        0
    },
    new short[]{
        0,
        0,
        127,
        0,
        0,
        0
    },
    new short[]{
        1,
        255,
        255,
        255,
        30,
        1
    },
    new short[]{
        2,
        0xff,
        0xff,
        0xff,
        20,
        1
    },
    new short[]{
        3,
        1,
        1,
        1,
        20,
        1
    },
    new short[]{
        4,
        90,
        90,
        59,
        0x24,
        1
    },
    new short[]{
        5,
        0xff,
        0xff,
        0xff,
        28,
        1
    },
    new short[]{
        6,
        0x40,
        36,
        0x10,
        28,
        1
    },
    new short[]{
        7,
        79,
        59,
        30,
        29,
        1
    },
    new short[]{
        9,
        1,
        0,
        0,
        28,
        1
    },
    new short[]{
        10,
        22,
        1,
        0,
        28,
        1
    },
    new short[]{
        12,
        0x47,
        25,
        25,
        28,
        1
    },
    new short[]{
        13,
        10,
        0x30,
        35,
        27,
        1
    },
    new short[]{
        15,
        0xf,
        0x10,
        0xa,
        0xe,
        1
    },
    new short[]{
        16,
        47,
        36,
        0,
        34,
        1
    },
    new short[]{
        17,
        0,
        0,
        0,
        34,
        1
    },
    new short[]{
        18,
        17,
        17,
        17,
        34,
        1
    },
    new short[]{
        19,
        0x44,
        0x44,
        0x18,
        34,
        1
    },
    new short[]{
        20,
        34,
        0x50,
        0xf,
        31,
        1
    },
    new short[]{
        23,
        56,
        52,
        26,
        18,
        1
    },
    new short[]{
        26,
        35,
        37,
        19,
        23,
        1
    },
    new short[]{
        27,
        50,
        47,
        23,
        25,
        1
    },
    new short[]{
        28,
        30,
        0x1b,
        9,
        14,
        1
    },
    new short[]{
        35,
        0xe,
        0x20,
        10,
        26,
        1
    },
    new short[]{
        36,
        26,
        31,
        10,
        26,
        1
    },
    new short[]{
        38,
        33,
        0x25,
        14,
        29,
        1
    },
    new short[]{
        47,
        36,
        0x29,
        0xf,
        22,
        1
    },
    new short[]{
        50,
        0x10,
        0x16,
        7,
        10,
        1
    },
    new short[]{
        -1,
        0,
        0,
        0,
        0,
        1
    }
};

}
