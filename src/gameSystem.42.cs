/*
 * Moves game characters toward their target positions one step per call and answers the collision
 * questions that this movement raises. gctrl_gchr_move_add first keeps the player's trailing fairy
 * positions in step, then passes control to gctrl_gchr_move_add_sub, which moves the character by
 * at most its speed. The player moves on a 16.16 fixed-point position (ply_fmov_x/y, pixel value
 * times 65536), and other characters move in whole units. land_hit_chk, squ_hit_chk and
 * mov_hit_chk decide whether a grid-aligned step may go on. The fields fairy_rechk_distance and
 * fairy_rechk_dir keep their values between calls, and ply_act_chk decides what the action key
 * does for the current player.
 */
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using Rect = UnityEngine.Rect;

public partial class gameSystem
{
    /// <summary>
    /// Holds the distance a route step still has to cover beyond the one grid unit already given to
    /// the fairies, or -1 when nothing is pending. gctrl_gchr_move_add sets it and clears it when
    /// the player reaches ply_next_pos, or when the move-end flag is set while a route is active.
    /// </summary>
    private int fairy_rechk_distance = -1;
    /// <summary>
    /// Holds the chk_ply_move_dir result from the previous call made during route movement, or -1.
    /// When the direction on one call differs from the last one, dir_chg_flg is set and the fairy
    /// targets are recomputed.
    /// </summary>
    private int fairy_rechk_dir = -1;

    // 妖精の配置用.
    private sbyte[][] move_point_tbl2 = {
	    new sbyte[] {0, 3, 1, 2, 0, 1}, new sbyte[] {0, 1, 2, -1, -1, -1}, new sbyte[] {1, 0, 3, 2, 0, 0}, new sbyte[] {2, 3, 1, 4, 0, 1}, new sbyte[] {3, 1, 0, -1, -1, -1},
		new sbyte[] {1, 3, 0, -1, -1, -1}, new sbyte[] {2, 0, 3, 0, 2, 0}, new sbyte[] {0, 1, 2, -1, -1, -1}, new sbyte[] {5, 3, 1, 0, 0, 1}, new sbyte[] {0, 1, 2, -1, -1, -1},
		new sbyte[] {0, 2, 3, -1, -1, -1}, new sbyte[] {1, 2, 0, 0, 3, 0}, new sbyte[] {0, 1, 2, -1, -1, -1}, new sbyte[] {1, 2, 3, 0, 0, 0}, new sbyte[] {0, 1, 2, -1, -1, -1},
		new sbyte[] {0, 1, 2, -1, -1, -1}
	};


    /// <summary>
    /// Indexed by gchr_weight % 10 in ply_act_chk, so any weight maps into the ten entries. Every
    /// entry is 64, so weight does not change the distance passed to chr_throw_chk.
    /// </summary>
    private sbyte[] ply_act_kyori_tbl = {
			64,			// 重さ「０」の時の投げ距離
			64,			// 重さ「１」の時の投げ距離
			64,			// 重さ「２」の時の投げ距離
			64,			// 重さ「３」の時の投げ距離
			64,			// 重さ「４」の時の投げ距離
			64,			// 重さ「５」の時の投げ距離
			64,			// 重さ「６」の時の投げ距離
			64,			// 重さ「７」の時の投げ距離
			64,			// 重さ「８」の時の投げ距離
			64			// 重さ「９」の時の投げ距離
	};
    /// <summary>
    /// Per-step movement entry for character num. For the player only, it decides whether the fairy
    /// trail needs new targets. When it does, it calls fairy_move_chk and shifts the trail so that
    /// fairy_obj[0] holds the player's spot and fairy_obj[1] and [2] take the positions fairy 0 and
    /// fairy 1 hold now. Then it hands off to gctrl_gchr_move_add_sub and returns that result
    /// unchanged: 2, 255 or 0.
    /// </summary>
    private int gctrl_gchr_move_add(GameLib app, int num, int mode, int eve)
    {
        int ret, sx, sy, tx, ty;
        int rc= 0;

        sx = tx = 0;
        sy = ty = 0;

        // Despite the letters, tx holds the current x and sx the current y. The later modulo and
        // distance tests rely on this mapping.
        tx = app.gchr_x[num];
        sx = app.gchr_y[num];

        ty = app.gchr_object_x[num];
        sy = app.gchr_object_y[num];

        if (num == app.plyIdx)
        {
            // route_move counts down by one on each player call and is reset to 3 while a route
            // target is set. After ply_next_pos returns to -1 it goes 3, 2, 1, 0 over the next
            // three calls, so route handling ends three calls after the target clears.
            if (route_move > 0)
            {
                route_move--;
            }

            if (app.sys_save[KEY_DIR_14] == 0) {
                if (app.ply_next_pos_x != -1 || app.ply_next_pos_y != -1)
                {
                    route_move = 3;
                }
            }
        }

        if (num == app.plyIdx)
        {
            int dir_chg_flg = 0;
            int rechk_distance = 0;

            if (route_move != 0)
            {
                // Measures the distance to the route target along the axis of travel only:
                // directions 1 and 3 compare y, and 0 and 2 compare x. The sign is dropped just
                // below.
                int dir = chk_ply_move_dir(app);
                switch (dir)
                {
                    case 1:
                    case 3:
                        rechk_distance = sx - app.ply_next_pos_y;
                        break;
                    case 0:
                    case 2:
                        rechk_distance = tx - app.ply_next_pos_x;
                        break;
                }

                if (fairy_rechk_dir != -1 && fairy_rechk_dir != chk_ply_move_dir(app))
                {
                    dir_chg_flg = 1;    //平行移動先考慮用
                }
                fairy_rechk_dir = chk_ply_move_dir(app);

                if (rechk_distance < 0)
                {
                    rechk_distance *= -1;
                }
            }

            // Once the player stands exactly on the route target, no rechecked step is pending and
            // the direction history starts over.
            if (app.ply_next_pos_x == app.gchr_x[num] && app.ply_next_pos_y == app.gchr_y[num])
            {
                fairy_rechk_distance = -1;
                fairy_rechk_dir = -1;
            }

            if ((app.gchr_flg[num] & SYS_KEY_BUTTON_MOVE_END) != 0)
            {
                if (route_move > 0)
                {
                    fairy_rechk_distance = -1;
                    fairy_rechk_dir = -1;
                }
            }

            // Recomputes the fairy targets only when the move-end flag is clear and one of four
            // cases holds: the direction changed; there is no route, the player is grid aligned,
            // and it still has a target elsewhere; the route target differs from the one last
            // used; or the remaining distance has shrunk to the pending fairy_rechk_distance.
            // Example with grid unit G: a target 3G away stores 2G, and when the player is 2G away
            // this fires again.
            if ((app.gchr_flg[num] & SYS_KEY_BUTTON_MOVE_END) == 0 && (dir_chg_flg != 0 || (route_move == 0 && tx % USER_KEY_BUTTON_MAX == 0 && sx % USER_KEY_BUTTON_MAX == 0 && (app.gchr_object_x[num] != app.gchr_x[num] || app.gchr_object_y[num] != app.gchr_y[num]))
                || (route_move > 0 && ((app.ply_next_pos_x != -1 && app.ply_next_pos_x != app.ply_next_pos_before_x) || (app.ply_next_pos_y != -1 && app.ply_next_pos_y != app.ply_next_pos_before_y)))
                || (fairy_rechk_distance != -1 && rechk_distance <= fairy_rechk_distance)))
            {
                if (route_move > 0)
                {
                    // Takes absolute per-axis distances to the route target, then zeroes the axis
                    // across the direction of travel, so only one of x and y stays nonzero.
                    int x = tx - app.ply_next_pos_x;
                    int y = sx - app.ply_next_pos_y;

                    if (x < 0)
                    {
                        x *= -1;
                    }
                    if (y < 0)
                    {
                        y *= -1;
                    }

                    fairy_rechk_distance = -1;

                    switch (chk_ply_move_dir(app))
                    {
                        case 1:
                        case 3:
                            x = 0;
                            break;
                        case 0:
                        case 2:
                            y = 0;
                            break;
                    }

                    if (!(x == 0 && y == 0))
                    {   //平行移動先は何かある

                        if (x != 0)
                        {   /* 横方向に進む */
                            // Hands the fairies at most one grid unit at a time and keeps the rest
                            // in fairy_rechk_distance. For a distance of 2.5G, x becomes G and
                            // 1.5G is kept for the next trigger.
                            if (x > USER_KEY_BUTTON_MAX)
                            {   /* 一回で進める距離より大きかったら */
                                fairy_rechk_distance = (x - USER_KEY_BUTTON_MAX);
                                x = USER_KEY_BUTTON_MAX;   /* 一回の距離に */
                            }
                            else
                            {
                                fairy_rechk_distance = 0;
                            }
                        }
                        else
                        {   /* 縦方向に進む */
                            if (y > USER_KEY_BUTTON_MAX)
                            {   /* 一回で進める距離より大きかったら */
                                fairy_rechk_distance = (y - USER_KEY_BUTTON_MAX);
                                y = USER_KEY_BUTTON_MAX;   /* 一回の距離に */
                            }
                            else
                            {
                                fairy_rechk_distance = 0;
                            }
                        }

                        if ((x + y) == 0)
                        {
                            fairy_rechk_distance = -1;
                        }
                        else
                        {
                            fairy_move_chk(app, app.gchr_spd[app.plyIdx], (x + y));
                            app.fairy_obj_x[0] = app.gchr_x[num];
                            app.fairy_obj_y[0] = app.gchr_y[num];
                            app.fairy_obj_x[1] = app.fairy_x[0];
                            app.fairy_obj_y[1] = app.fairy_y[0];
                            app.fairy_obj_x[2] = app.fairy_x[1];
                            app.fairy_obj_y[2] = app.fairy_y[1];
                        }
                    }
                    // Remembers the target just used so the next call's target-changed test
                    // compares against it.
                    app.ply_next_pos_before_x = app.ply_next_pos_x;
                    app.ply_next_pos_before_y = app.ply_next_pos_y;
                }
                else
                {
                    // Without a route, the fairies are always scheduled one full grid unit.
                    fairy_move_chk(app, app.gchr_spd[app.plyIdx], USER_KEY_BUTTON_MAX);
                    app.fairy_obj_x[0] = app.gchr_x[num];
                    app.fairy_obj_y[0] = app.gchr_y[num];
                    app.fairy_obj_x[1] = app.fairy_x[0];
                    app.fairy_obj_y[1] = app.fairy_y[0];
                    app.fairy_obj_x[2] = app.fairy_x[1];
                    app.fairy_obj_y[2] = app.fairy_y[1];
                }
            }
            else if (route_move == 0 && tx % USER_KEY_BUTTON_MAX == 0 && sx % USER_KEY_BUTTON_MAX == 0)
            {
                fairy_move_chk(app, app.gchr_spd[app.plyIdx], USER_KEY_BUTTON_MAX);
                app.fairy_obj_x[0] = app.gchr_x[num];
                app.fairy_obj_y[0] = app.gchr_y[num];
                app.fairy_obj_x[1] = app.fairy_x[0];
                app.fairy_obj_y[1] = app.fairy_y[0];
                app.fairy_obj_x[2] = app.fairy_x[1];
                app.fairy_obj_y[2] = app.fairy_y[1];
            }
        }

        ret = gctrl_gchr_move_add_sub(app, num, mode, eve);

        return ret;
    }

    /* キャラクタの移動 */
    private int gctrl_gchr_move_add_sub(GameLib app, int num, int mode, int eve)
    {
        // Moves character num one step toward gchr_object_x/y. It returns 255 while the character
        // is still short of its target or is held by a think counter, 2 when this call left it on
        // the target, and 0 when the player's key-held continuation was stopped by a character,
        // event, fall or action tile. An eve of -1 means normal play; any other value returns
        // straight after the position update and skips the arrival logic.
        int ret;
        short src, srx, sry, ety;
        int pmadx = 0, pmady = 0, spd;
        int bk_pmadx, bk_pmady;
        int pmx, pmy, mov_pos_xs, mov_pos_ys;
        int pmov_x = 0, pmov_y = 0;
        int mov_spd;

        if (eve == -1 && num == app.plyIdx)
        {
            player_old_mov = 2; //とまった
        }

        mov_pos_xs = mov_pos_ys = 0;
        // Speed is chosen in three steps, and a later step overrides an earlier one: the
        // character's own speed, then for the partner the player's last recorded speed, then for
        // indices 0 and 1 a nonzero ply_spd_chg.
        spd = app.gchr_spd[num];      /* キャラのスピードを読む */
        if (eve == -1)
        {
            if (app.plyIdx == num)
            {
                app.old_speed = spd;
            }

            if (app.ply_sub_num == num)
            {   /* 仲間はプレイヤーのスピードと同じ */
                if (!Scr_lock_chk(app) && app.move_chr_cnt == 0 && (app.scr_hensu[3700] & (0x0001 | 0x0002)) == 0)
                {
                    if (app.old_speed != -1)
                    {
                        spd = app.old_speed;
                    }
                    else
                    {
                        // Used when old_speed is -1, which the whole-unit branch below sets while
                        // the partner has not reached its target. The fallback is half of one
                        // movement cell, USER_KEY_BUTTON_MAX / cel_move_cnt.
                        spd = USER_KEY_BUTTON_MAX / cel_move_cnt / 2;
                    }
                }
            }
            if (num < 2)
            {   /* プレイヤー */
                if (app.ply_spd_chg[num] != 0)
                {
                    spd = app.ply_spd_chg[num];
                }
            }
        }

        ret = 2;
        // While the think counter of pshChr is nonzero, each call only decrements it and reports
        // 255 without moving.
        if (app.pshChr == num && app.gchr_think_cnt[num] != 0)
        {
            app.gchr_think_cnt[num]--;
            return 255;
        }

        srx = sry = 0;
        src = ety = 0;
        // src and ety keep the signed deltas to the target, and srx and sry are turned into their
        // absolute values below; both pairs are needed later to restore the sign.
        srx = src = (short)(app.gchr_object_x[num] - app.gchr_x[num]);
        sry = ety = (short)(app.gchr_object_y[num] - app.gchr_y[num]);

        /* キャラクタの絶対値を求める */
        if (srx < 0)
        {
            srx *= -1;
        }
        if (sry < 0)
        {
            sry *= -1;
        }

        if (num == app.plyIdx && eve == -1)
        {   /* 表示用ルーチン */
            // Target and remaining distance in 16.16 fixed point. pmov_x/y start at the current
            // fixed-point position and are advanced by a clamped amount, while ply_fmov is
            // advanced by the full step.
            pmx = app.gchr_object_x[num] * 65536;
            pmy = app.gchr_object_y[num] * 65536;
            pmov_x = app.ply_fmov_x[num];
            pmov_y = app.ply_fmov_y[num];

            bk_pmadx = pmadx = pmx - app.ply_fmov_x[num];
            bk_pmady = pmady = pmy - app.ply_fmov_y[num];

            if (app.ply_fmov_spd[num] != 0)
            {
                mov_spd = app.ply_fmov_spd[num];    /* 既に動いている場合はその移動量を使用 */
            }
            else
            {
                // Converts a speed in whole pixels per call to fixed point, for example 2 becomes
                // 131072.
                mov_spd = spd * 65536;
            }

            if (app.chg_key_flg == 0 && !((app.ply_efe_num >= 3 || app.ply_efe_num <= 5) && app.ply_efe_cnt >= 0)) {
                // Applies only to diagonal motion, where both remaining deltas are nonzero. The
                // product is formed in a long because a speed of 4 (262144) times 49152 is about
                // 1.3e10, which would overflow an int. The result is divided by _KEY_DIR_2 and
                // never drops below max.
                if (pmadx != 0 && pmady != 0)
                {
                    long tmp;
                    int max = 49152;  //とりあえず 0.75
                    tmp = mov_spd;
                    tmp *= max;
                    tmp /= _KEY_DIR_2;
                    mov_spd = (int)tmp;
                    if (mov_spd < max)
                    {
                        mov_spd = max;
                    }
                    app.ply_buf_chk = 0;
                }
            }

            // Each axis steps the full mov_spd in the sign of its remaining delta, and an axis
            // already on target does not move.
            if (pmadx > 0)
            {
                mov_pos_xs = mov_spd;
            }
            else if (pmadx < 0)
            {
                mov_pos_xs = mov_spd * -1;
            }

            if (pmady > 0)
            {
                mov_pos_ys = mov_spd;
            }
            else if (pmady < 0)
            {
                mov_pos_ys = mov_spd * -1;
            }

            app.ply_fmov_x[num] += mov_pos_xs;
            app.ply_fmov_y[num] += mov_pos_ys;

            // Clamps the step to the remaining distance and restores its sign, as ply_mov_add_get
            // does, so pmov never passes the target. With 32768 left and mov_spd 131072, pmov
            // moves 32768 while ply_fmov moves 131072, and that overshoot is what the
            // key-continuation check looks for later.
            if (bk_pmadx < 0)
            {
                bk_pmadx *= -1;
            }
            if (bk_pmady < 0)
            {
                bk_pmady *= -1;
            }

            if (bk_pmadx > mov_spd)
            {   /* 移動量の余っている分 */
                bk_pmadx = mov_spd;
            }
            if (bk_pmady > mov_spd)
            {   /* 移動量の余っている分 */
                bk_pmady = mov_spd;
            }

            if (pmadx < 0)
            {   /*  0地 */
                bk_pmadx *= -1;
            }
            if (pmady < 0)
            {   /*  0地 */
                bk_pmady *= -1;
            }

            pmov_x += bk_pmadx;
            pmov_y += bk_pmady;

            // Whole-pixel positions are the integer part of the clamped fixed-point position.
            app.gchr_x[num] = (short)(pmov_x / 65536);
            app.gchr_y[num] = (short)(pmov_y / 65536);
            // Still short of the target, so the call reports 255. If the new spot's talk_chk
            // mode-3 value lies in (atrWlk[3], atrWlk[5]] and spike_chk is false, srip_spc_key_set
            // runs.
            if (pmov_x != pmx || pmov_y != pmy)
            {
                shared_data.sys_window_flg |= KEY_DIR_2;
                ret = 255;
                int sub_data619 = 0;
                if (app.atrWlk[5] > 0)
                {       /*  action地 */
                    sub_data619 = talk_chk(app, num, app.gchr_x[num], app.gchr_y[num], app.ply_fmov_muki[num], 3);
                    if (sub_data619 > app.atrWlk[3] && sub_data619 <= app.atrWlk[5])
                    {         //actionジ
                        if (!spike_chk(app))
                        {   /* トゲでない */
                            srip_spc_key_set(app);
                        }
                    }
                }
            }
            else
            {
                // On arrival, mode 2 drops the overshoot by resyncing fixed point to the
                // whole-pixel position.
                if (mode == 2)
                {
                    app.ply_fmov_x[num] = app.gchr_x[num] * 65536;
                    app.ply_fmov_y[num] = app.gchr_y[num] * 65536;
                }
                if (app.chg_key_flg != 0) {
                   app.chg_key_flgw = -1;
                }
            }

        }
        else
        {
            // Whole-unit movement for other characters and for event moves: clamp each axis to
            // spd, then restore the sign. A delta of -10 at speed 4 moves -4, -4, then -2,
            // arriving on the third call.
            if (srx > spd) {
                srx = (short)spd;
            }

            if (sry > spd) {
                sry = (short)spd;
            }

            if (src < 0)
            {
                srx *= -1;
            }
            if (ety < 0)
            {
                sry *= -1;
            }

            app.gchr_x[num] += srx;
            app.gchr_y[num] += sry;

            if (app.gchr_x[num] != app.gchr_object_x[num] || app.gchr_y[num] != app.gchr_object_y[num])
            {
                if (num == app.ply_sub_num && eve == -1)
                {   /* 仲間なら */
                    app.old_speed = -1;
                }
                ret = 255;
            }

            // Keeps the fixed-point position of indices 0 and 1 equal to their whole-pixel
            // position, so a later fixed-point move starts from the right place.
            if (num < 2)
            {   /* プレイヤー */
                app.ply_fmov_x[num] = app.gchr_x[num] * 65536;
                app.ply_fmov_y[num] = app.gchr_y[num] * 65536;
            }
        }

        if (eve != -1)
        {    //eventからの場合は此処でRETURN
            return ret;
        }

        /* 動かしている時 */
        if (ret == 2)
        {
            // ret is still 2 here, so this call left the character on its target. For the player,
            // bit 4 of player_walk_end_flg marks the arrival and is cleared again if the walk
            // continues.
            if (num == app.plyIdx)
            {
                app.player_walk_end_flg |= 4;

                // A grid-aligned arrival with no script lock, no message wait and scr_hensu[304]
                // at zero arms the floor check through dmg_yuka_chk.
                if (app.scr_hensu[304] == 0 && !Scr_lock_chk(app) && app.scr_msg_wait == 0)
                {
                    if (app.gchr_x[app.plyIdx] % USER_KEY_BUTTON_MAX == 0
                            && app.gchr_y[app.plyIdx] % USER_KEY_BUTTON_MAX == 0)
                    {   /*  action地 */
                        app.dmg_yuka_chk = 1;
                    }
                }

                // ply_fmov differs from pmov only when the full step overshot the target, which
                // means movement was left over. Only then is continuing in the held direction
                // considered.
                if (pmov_x != app.ply_fmov_x[num] || pmov_y != app.ply_fmov_y[num])
                {
                    int tvec = -1;

                    // The direction comes from the pad when the KEY_DIR_14 setting is above 1 or a
                    // direction key is held, and that also drops any route target. Otherwise it
                    // comes from the route key. With the move-end flag set, tvec stays -1 and no
                    // continuation happens.
                    if ((app.gchr_flg[num] & SYS_KEY_BUTTON_MOVE_END) == 0)
                    {
                        if (app.sys_save[KEY_DIR_14] > 1 || (app.joy & DEF_KEY_MOVE) != 0)
                        {
                            tvec = key_vect_get(app.joy);
                            if (app.ply_next_pos_x != -1 || app.ply_next_pos_y != -1)
                            {
                                ply_next_pos_init(app);
                            }
                        }
                        else
                        {
                            tvec = key_vect_get(ply_next_pos_key_get(app));
                        }
                    }
                    if (tvec == app.ply_fmov_muki[num])
                    {   //キースクロールチェック
                        int jx, jy, n;
                        bool chk_succeed = false;
                        int sx, sy;
                        int mx, my;

                        // The probe point jx/jy is one more step past the already advanced
                        // ply_fmov, rounded toward travel to the cell size C = USER_KEY_BUTTON_MAX
                        // / cel_move_cnt. sx/sy, rounded the same way, become the next target. If
                        // C were 16 and the position were 33 moving right, both round up to 48;
                        // moving left, both round down to 32.
                        sx = mx = app.ply_fmov_x[num];
                        if (mov_pos_xs != 0)
                        {
                            mx += mov_pos_xs;
                            jx = mx / 65536;
                        }
                        else
                        {
                            jx = mx / 65536;
                        }

                        sx /= 65536;
                        if (pmadx > 0)
                        {
                            jx = (jx + (USER_KEY_BUTTON_MAX / cel_move_cnt - 1)) / (USER_KEY_BUTTON_MAX / cel_move_cnt) * (USER_KEY_BUTTON_MAX / cel_move_cnt);
                            sx = (sx + (USER_KEY_BUTTON_MAX / cel_move_cnt - 1)) / (USER_KEY_BUTTON_MAX / cel_move_cnt) * (USER_KEY_BUTTON_MAX / cel_move_cnt);
                        }
                        else if (pmadx < 0)
                        {
                            jx = jx / (USER_KEY_BUTTON_MAX / cel_move_cnt) * (USER_KEY_BUTTON_MAX / cel_move_cnt);
                            sx = sx / (USER_KEY_BUTTON_MAX / cel_move_cnt) * (USER_KEY_BUTTON_MAX / cel_move_cnt);
                        }

                        sy = my = app.ply_fmov_y[num];
                        if (mov_pos_ys != 0)
                        {
                            my += mov_pos_ys;
                            jy = my / 65536;
                        }
                        else
                        {
                            jy = my / 65536;
                        }

                        sy /= 65536;
                        if (pmady > 0)
                        {
                            jy = (jy + (USER_KEY_BUTTON_MAX / cel_move_cnt - 1)) / (USER_KEY_BUTTON_MAX / cel_move_cnt) * (USER_KEY_BUTTON_MAX / cel_move_cnt);
                            sy = (sy + (USER_KEY_BUTTON_MAX / cel_move_cnt - 1)) / (USER_KEY_BUTTON_MAX / cel_move_cnt) * (USER_KEY_BUTTON_MAX / cel_move_cnt);
                        }
                        else if (pmady < 0)
                        {
                            jy = jy / (USER_KEY_BUTTON_MAX / cel_move_cnt) * (USER_KEY_BUTTON_MAX / cel_move_cnt);
                            sy = sy / (USER_KEY_BUTTON_MAX / cel_move_cnt) * (USER_KEY_BUTTON_MAX / cel_move_cnt);
                        }

                        // A character found ahead stops the continuation, either because its move
                        // type equals KEY_DIR_2 or because Scr_event_go_chk_sub accepts it. When
                        // none is found, bk_talk_id takes -1 and makParCnt is reset.
                        chk_succeed = false;
                        n = talk_chk(app, num, (short)jx, (short)jy, (sbyte)tvec, 0);
                        if (n != -1)
                        {
                            if (app.gchr_move_type[n] == KEY_DIR_2)
                            {
                                chk_succeed = true;
                            }
                            else
                            {
                                chk_succeed = Scr_event_go_chk_sub(app, (short)n, 1);
                            }
                        }
                        else
                        {
                            app.bk_talk_id = n;
                            app.makParCnt = 0;
                        }

                        // Falling, or an action tile whose value is at most atrWlk[3], also stops
                        // the continuation.
                        if (chk_succeed == false)
                        {
                            if (map_fal_chk(app, num) != 0)
                            {   //落ちた
                                chk_succeed = true;
                            }
                            else
                            {
                                n = talk_chk(app, num, (short)jx, (short)jy, (sbyte)tvec, 99); /* アクションの検索 */
                                if (n >= 0 && app.atrWlk[3] > 0)
                                {       /*  action地 */
                                    if (n <= app.atrWlk[3])
                                    {  //actionジ
                                        chk_succeed = true;
                                    }
                                }
                            }
                        }

                        if (chk_succeed == false)
                        {
                            n = mov_hit_chk(app, num, (short)jx, (short)jy, app.ply_fmov_muki[num], 0);
                            // With bit value 4 set in the facing, a passable result is probed
                            // again at the first nuru_chk_tbl offset, snapped to the cell size. If
                            // that point is blocked, n becomes 1 << 13, and the test below then
                            // refuses the continuation.
                            if ((app.ply_fmov_muki[num] & 4) != 0)
                            {
                                if (n < app.atrWlk[1])
                                {       /*  hit地 */
                                    if ((n & (1 << 13)) == 0)
                                    {
                                        int nx, ny;
                                        sbyte nvec;
                                        nvec = app.ply_fmov_muki[num];
                                        nx = (app.gchr_x[num] + nuru_chk_tbl[nvec][0][0])
                                                / (USER_KEY_BUTTON_MAX / cel_move_cnt) * (USER_KEY_BUTTON_MAX / cel_move_cnt);
                                        ny = (app.gchr_y[num] + nuru_chk_tbl[nvec][0][1])
                                                / (USER_KEY_BUTTON_MAX / cel_move_cnt) * (USER_KEY_BUTTON_MAX / cel_move_cnt);
                                        n = mov_hit_chk(app, num, (short)nx, (short)ny, nvec, 0);
                                        if (n >= app.atrWlk[1])
                                        {   //hitジャない
                                            n = 1 << 13;
                                        }
                                    }
                                }
                            }

                            if (n < app.atrWlk[1])
                            {        /*  hit地 */
                                if ((n & (1 << 13)) == 0)
                                {       /*  hit地 */
                                    // Continues the walk: the position snaps to the fixed-point
                                    // integer part, the rounded sx/sy become the new target, the
                                    // arrival bit is cleared and 255 is reported. Action tiles and
                                    // boots_ctrl are then processed at the probe point.
                                    app.gchr_x[num] = (short)(app.ply_fmov_x[num] / 65536);
                                    app.gchr_y[num] = (short)(app.ply_fmov_y[num] / 65536);
                                    app.gchr_object_x[num] = (short)sx;
                                    app.gchr_object_y[num] = (short)sy;
                                    app.player_walk_end_flg &= ~4;

                                    shared_data.sys_window_flg |= KEY_DIR_2;
                                    ret = 255;

                                    if (app.atrWlk[5] > 0)
                                    {       /*  action地 */
                                        n = talk_chk(app, num, (short)jx, (short)jy, app.ply_fmov_muki[num], 3);
                                        if (n > app.atrWlk[3] && n <= app.atrWlk[5])
                                        {         //actionジ

                                            if (!spike_chk(app))
                                            {   /* トゲでない */
                                                srip_spc_key_set(app);
                                            }
                                        }
                                    }
                                    boots_ctrl(app);
                                }
                            }
                        }
                        else
                        {
                            // 0 tells the caller that something ahead stopped the key-held
                            // continuation.
                            ret = 0;
                        }
                    }
                }

                // Not continuing, so the overshoot is discarded. In mode 1 the arrival tile is
                // checked for an action and boots_ctrl runs.
                if (ret != 255)
                {
                    app.ply_fmov_x[num] = app.gchr_x[num] * 65536;
                    app.ply_fmov_y[num] = app.gchr_y[num] * 65536;

                    if (mode == 1)
                    {
                        int sub_data619 = 0;
                        if (app.atrWlk[5] > 0)
                        {       /*  action地 */
                            sub_data619 = talk_chk(app, num, app.gchr_x[num], app.gchr_y[num], app.ply_fmov_muki[num], 3);
                            if (sub_data619 > app.atrWlk[3] && sub_data619 <= app.atrWlk[5])
                            {         //actionジ
                                if (!spike_chk(app))
                                {   /* トゲでない */
                                    srip_spc_key_set(app);
                                }
                            }
                        }
                        boots_ctrl(app);
                    }
                }
            }
            else if (app.gchr_char_type[num] == 4 && (app.gchr_flg[num] & (1 << 25)) != 0)
            {   //自分から事故た場合(app.fire)
                // A type-4 character with flag bit 25 whose arrival spot gives hit_chk at least
                // atrWlk[5] gets move type 1, hp 0, and bits 25 and 7 cleared.
                int tmp = hit_chk(app, app.gchr_x[num], app.gchr_y[num], 0, 0);
                if (tmp >= app.atrWlk[5])
                {   /*  action地 */
                    app.gchr_move_type[num] = 1;
                    app.gchr_hp[num] = 0;
                    app.gchr_flg[num] &= ~((1 << 25) | (1 << 7));
                }
            }
        }

        // While the player moves and both bits 0x0002 and 0x0080 of scr_hensu[3700] are set, its
        // speed and facing are copied into chr_ind_spd and chr_ind_muki.
        if (ret == 255 && num == app.plyIdx && (app.scr_hensu[3700] & (0x0002 | 0x0080)) == (0x0002 | 0x0080))
        {
            app.chr_ind_spd = spd;
            app.chr_ind_muki = app.ply_fmov_muki[num];
        }

        if (app.gchr_move_type[num] == 0 && num == app.plyIdx)
        {
            app.ply_buf_chk = 0;
        }
        return ret;
    }

    /// <summary>
    /// Walks the rows of nuru_chk_tbl[vec], each row giving an offset and a direction, to probe the
    /// cells next to the player. It returns 2 when a touched character of image type 1 answers
    /// char_atr_chk, 1 when a map-marker row finds mov_hit_chk below atrWlk[1] without bit 13 or a
    /// group ends with a negative flg, and 0 otherwise. nuru_xw, nuru_yw and nuru_vec keep the last
    /// probe's snapped position and direction.
    /// </summary>
    private int chr_nuru_move_chk(GameLib app, int num, int vec, int speed)
    {
        // Returns 0 early for non-player types, for a set move-end flag, flag bit 18, an active
        // warp walk, falling, bit 0x80 of scr_hensu[3700], or route settings that do not match.
        if ((app.sys_save[KEY_DIR_14] == 0 && app.ply_next_pos_x != -1)
                || app.gchr_char_type[num] != 0 || (app.gchr_flg[num] & SYS_KEY_BUTTON_MOVE_END) != 0 || app.worpWalkOld > 0)
        {
            return 0;
        }

        if (app.gchr_char_type[num] == 0 && (app.ply_fal_flg >= 2 || (app.scr_hensu[3700] & 0x80) != 0))
        {
            return 0;
        }

        if ((app.gchr_flg[num] & (1 << 18)) != 0)
        {
            return 0;
        }
        if (app.sys_save[KEY_DIR_14] != 0 || ((app.ply_next_pos_x == -1) && (app.ply_next_pos_y == -1)))
        {
            return 0;
        }
        int ret;
        int cnt;
        int flg;
        int sx, sy;
        ret = cnt = 0;
        app.nuru_vec = 0;

        // 効かない地形があるやつ
        if (speed > USER_KEY_BUTTON_MAX / cel_move_cnt)
        {
            cnt = 0;
        }
        else
        {
            cnt = 2;
        }

        flg = 0;
        while (true)
        {
            if (flg == 0)
            {
                sx = app.nuru_xw = (short)((app.gchr_x[num] + nuru_chk_tbl[vec][cnt][0])
                        / (USER_KEY_BUTTON_MAX / cel_move_cnt) * (USER_KEY_BUTTON_MAX / cel_move_cnt));
                sy = app.nuru_yw = (short)((app.gchr_y[num] + nuru_chk_tbl[vec][cnt][1])
                        / (USER_KEY_BUTTON_MAX / cel_move_cnt) * (USER_KEY_BUTTON_MAX / cel_move_cnt));
                app.nuru_vec = nuru_chk_tbl[vec][cnt][2];
                // Row 0 only sets nuru_xw, nuru_yw and nuru_vec. Later rows are tested against
                // terrain, then against character boxes, and a probe that the terrain blocks
                // leaves flg at 0 and moves on.
                if (cnt > 0)
                {
                    if (app.gchr_move_muki[num] <= 3)
                    {
                        sx = muki_pos_get(app, 0, app.nuru_xw, app.gchr_move_muki[num],
                                        USER_KEY_BUTTON_MAX / cel_move_cnt);
                        sy = muki_pos_get(app, 1, app.nuru_yw, app.gchr_move_muki[num],
                                        USER_KEY_BUTTON_MAX / cel_move_cnt);
                    }
                    if (land_hit_chk(app, num, sx, sy) != 0)
                    {
                        flg = squ_hit_chk(app, num, sx, sy, 0);
                        // A character box that was not touched ends the probe with 0 unless a warp
                        // hit is reported, in which case flg stays -1 and the group result becomes
                        // 1.
                        if (flg == -1 && gctrl_ex_worp_hit_chk(app, num, (short)sx, (short)sy) == 0)
                        {    //矩形にあたったかworpのエフェクトが出ていない
                            return 0;
                        }
                        else if (flg >= 0)
                        {
                            if (app.gchr_char_type[flg] == 4 || app.scr_flg[KEY_DIR_1] != 0)
                            {   /* 自分に当たっている、又はイベントの描画中 */
                                return 0;
                            }

                            switch (app.gchr_image_num[flg])
                            {   /* tsumuタイプ別処理 */
                                case 1: /* tsumuタイプ */
                                        /* PCで、ふれた時に話しかけできるChrだった */
                                    if (app.gchr_char_type[num] == 0 && app.gchr_char_type[flg] == 1
                                            && char_atr_chk(app, app.plyIdx, app.nuru_vec, flg))
                                    {
                                        return 2;
                                    }
                                    return 0;
                                default:
                                    flg = 0;
                                    break;
                            }
                        }
                    }
                }
            }
            cnt++;
            // A row whose x is -1 is a marker. A y of -2 runs the map test for the group, a y of
            // -1 ends the table, and any other y closes a group without a map test. The skips over
            // marker rows let the next group start with flg at 0.
            if (nuru_chk_tbl[vec][cnt][0] == -1)
            {
                if (nuru_chk_tbl[vec][cnt][1] == -2)
                {   /* MAP当たり */
                    if (flg == 0)
                    {
                        flg = mov_hit_chk(app, num, app.nuru_xw, app.nuru_yw, (sbyte)(vec & 3), 0);
                    }
                    if (flg < 0 || flg >= app.atrWlk[1] || (flg & (1 << 13)) != 0)
                    {
                        cnt++;
                        flg = 0;
                    }
                    else
                    {
                        ret = 1;
                        break;
                    }
                }
                else
                {   /* 当たりなし */
                    if (flg < 0)
                    {
                        ret = 1;
                        break;
                    }
                    if (nuru_chk_tbl[vec][cnt][1] == -1)
                    {   /* end */
                        break;
                    }
                    cnt++;
                    flg = 0;
                }
            }
        }
        return ret;
    }

    /// <summary>
    /// Overlap test between num's box placed at (x, y), shrunk one pixel on each side, and the
    /// boxes of event characters, scanned from eveChrCnt-1 down to 0. For example, a 32-wide box at
    /// x 0 spans 1..30, so a 32-wide character at 31 (31..62) does not hit. Mode 2 counts every hit
    /// in squ_hit_cnt and returns the highest-index one; other modes return the first index hit.
    /// The result is -1 when nothing overlaps.
    /// </summary>
    private int squ_hit_chk(GameLib app, int num, int x, int y, int mod)//明示的にGameLibを渡す
    {
        int i;
        int cntb, pxb, pxs, pxe, pyb, pys, pye, cobbSize;
        int retChr = -1;
        pxs = x;
        pys = y;

        pxe = pxs + (app.gchr_atr_size_x[num] - 2);
        pye = pys + (app.gchr_atr_size_y[num] - 2);

        pxb = pxs + 1;
        pyb = pys + 1;

        cobbSize = 0;
        if (num == app.plyIdx && (app.scr_hensu[3700] & KEY_DIR_SC_UP) != 0)
        {
            cobbSize = 1;
        }

        app.squ_hit_cnt = 0;

        for (i = app.eveChrCnt - 1; i >= 0; i--)
        {
            // The mover itself, the active and partner characters and type 14 never count, and
            // only on-screen, living characters without the KEY_DIR_18 flag are tested.
            if (i == num || i == app.ply_act_num || i == app.ply_sub_num || app.gchr_char_type[i] == 14)
            {
                continue;
            }
            cntb = pxe;

            if (
                    chk_scr_area(app, i, app.gchr_x[i], app.gchr_y[i], 0, 0)
                    && gchr_chk_life(app, i) && (app.gchr_flg[i] & KEY_DIR_18) == 0
                )
            {   //画面内 生存 非表示でない
                // Mode 0 ignores types 2, 9, 11 and KEY_DIR_SC_UP. In other modes those types are
                // tested with a fixed 64-pixel square (offsets 0..63) instead of their own size.
                if (mod == 0 && (app.gchr_char_type[i] == 2 ||
                        app.gchr_char_type[i] == 9 ||
                        app.gchr_char_type[i] == 11 ||
                        app.gchr_char_type[i] == KEY_DIR_SC_UP))
                {    //fadeout あたりぬけ 魚 チェンジ永眠中
                    continue;
                }

                int pex, pet, pes, pey;

                pet = app.gchr_x[i];
                pes = app.gchr_y[i];

                if (app.gchr_char_type[i] != 2 && app.gchr_char_type[i] != 9 &&
                        app.gchr_char_type[i] != 11 && app.gchr_char_type[i] != KEY_DIR_SC_UP)
                {   //fadeout あたりぬけ 魚 チェンジ永眠中
                    pex = app.gchr_x[i] + (app.gchr_atr_size_x[i] - 1);
                    pey = app.gchr_y[i] + (app.gchr_atr_size_y[i] - 1);
                }
                else
                {
                    const int wSize = 63;
                    pex = app.gchr_x[i] + wSize;
                    pey = app.gchr_y[i] + wSize;
                }

                if (pxb <= pex && cntb >= pet && pyb <= pey && pye >= pes)
                {       /* hit */
                    if (mod == 2)
                    {
                        if (app.squ_hit_cnt == 0)
                        {
                            retChr = i;
                        }
                        app.squ_hit_cnt++;
                    }
                    else
                    {
                        break;
                    }
                }
            }
        }
        if (mod == 2)
        {
            i = retChr;
        }

        return i;
    }

    /* 地形だけ判定する */
    private int spc_land_hit_chk(GameLib app, int num, int x, int y)
    {
        // Treats x and y as map cell indices, not pixels. A cell whose height, masked with
        // KEY_DIR_1, equals 14 returns 2 before its attribute is read; otherwise the result is 1
        // when map_hit_get in mode 1 reaches atrWlk[1], and 0 below that.
        int n, mapTmp;

        mapTmp = 0;

        n = app.map_dat_height[x][y] & KEY_DIR_1;
        if (n == 14)
        {       /* トンネル地形は当たらないよ */
            return 2;
        }

        n = map_hit_get(app, 0, x, y, 1);
        if (n >= app.atrWlk[1])
        {  /*  hit地 */
            return 1;
        }

        return 0;
    }

    /* 地形にあたっているか判定する */
    private int land_hit_chk(GameLib app, int num, int x, int y)
    {
        // Tests four corners of num's box placed at pixel (x, y), in the order that
        // move_point_tbl2 gives for gchr_muki & 3. Entry values 1, 2 and 3 move the corner right,
        // down, or both by size - 1, and other values keep the top-left corner. The result is 0
        // when any corner blocks, or when all four pass and one is a toti kaidan height; it is 2
        // when one passing corner sits on height 14, and 1 otherwise.
        int i, work, height;
        int hit, px, py, pwx, pwy, wx, wy;
        int wx2, wy2;
        int tunnel_okFlg = 0;
        int okFlg = 0;

        wx2 = app.gchr_atr_size_x[num] - 1;
        wy2 = app.gchr_atr_size_y[num] - 1;

        work = app.gchr_muki[num] & 3;

        for (i = 0; i < 4; i++)
        {
            px = x;
            py = y;
            pwx = app.gchr_x[num];
            pwy = app.gchr_y[num];

            switch (move_point_tbl2[work][i])
            {
                case 1:
                    px += wx2;
                    pwx += wx2;
                    break;
                case 2:
                    py += wy2;
                    pwy += wy2;
                    break;
                case 3:
                    px += wx2;
                    py += wy2;
                    pwx += wx2;
                    pwy += wy2;
                    break;
            }

            wx = px / USER_KEY_BUTTON_MAX;
            wy = py / USER_KEY_BUTTON_MAX;

            // Negative coordinates or a cell outside the map count as a full hit and end the scan.
            if (px < 0 || py < 0 || map_over_chk(app, num, wx, wy))
            {
                hit = app.atrWlk[1];
                break;
            }

            hit = map_hit_get(app, num, wx, wy, 0);

            height = app.map_dat_height[wx][wy] & KEY_DIR_1;
            if (height == 14)
            {
                tunnel_okFlg = 1;
            }

            //段差
            int pre_hit = map_hit_get(app, num, pwx / USER_KEY_BUTTON_MAX, pwy / USER_KEY_BUTTON_MAX, 0);
            // Where both the corner's current cell and its new cell are at least
            // atrWlk[KEY_DIR_9], a new height that differs from the stored height for that corner
            // blocks the move.
            if (pre_hit >= app.atrWlk[KEY_DIR_9] && hit >= app.atrWlk[KEY_DIR_9] && height != app.gchr_height[num][move_point_tbl2[work][i]])
            {
                hit = app.atrWlk[1];
                break;
            }

            // For ordinary heights, attribute values above atrWlk[KEY_DIR_8] are checked in ranges
            // of partial shapes: up to atrWlk[11], then up to atrWlk[KEY_DIR_1], then up to
            // atrWlk[KEY_DIR_5]. Each range has its own sub-test, and a negative sub-test clears
            // the hit.
            if (hit > app.atrWlk[KEY_DIR_8] && height < KEY_DIR_1)
            {  /*  hit地 MAPか道具 かつ 通常地形 */
                if (hit <= app.atrWlk[11])
                {    /* hedge */
                    if (hedge_hit_chk(app, hit, move_point_tbl2[work][i], pwx, pwy, px, py, wx, wy) < 0)
                    {       /*  hitしなかった */
                        hit = 0;
                    }
                }
                else if (hit <= app.atrWlk[KEY_DIR_1])
                {  /* L字atr */
                    if (L_hit_chk(app, hit, move_point_tbl2[work][i], pwx, pwy, px, py, wx, wy) < 0)
                    {       /*  hitしなかった */
                        hit = 0;
                    }
                }
                else if (hit <= app.atrWlk[KEY_DIR_5])
                {  /* 矩形atr */
                    if (blk_hit_chk(app, hit, move_point_tbl2[work][i], x, y, wx2, wy2, wx, wy) < 0)
                    {       /*  hitしなかった */
                        hit = 0;
                    }
                }
            }
            else if (height >= KEY_DIR_1 && toti_kaidan_chk(app, hit))
            {   /* toti kaidan があるか */
                okFlg = 1;
            }
            if (hit >= app.atrWlk[1])
            {
                break;
            }
        }

        // MAP地形の存在検査
        if (i == 4)
        {
            if (okFlg != 0)
            {
                return 0;
            }
            if (tunnel_okFlg != 0)
            {
                return 2;
            }
            return 1;
        }
        else
        {
            return 0;
        }
    }

    /* 目の前にキャラクタがいるか */
    private int presence_chk(GameLib app, int num)
    {
        int x, y;

        // Looks one full grid unit ahead in the current facing. The result is 1 only when that
        // spot is passable terrain and no character box overlaps it; otherwise it is 0.
        x = muki_pos_get(app, 0, app.gchr_x[num], app.gchr_muki[num], USER_KEY_BUTTON_MAX);
        y = muki_pos_get(app, 1, app.gchr_y[num], app.gchr_muki[num], USER_KEY_BUTTON_MAX);
        if (land_hit_chk(app, num, x, y) != 0 && squ_hit_chk(app, num, x, y, 0) < 0)
        {
            return 1;
        }
        return 0;
    }

    private int ply_mov_add_get(GameLib app, int pos, int spd)
    {
        // Clamps pos to a magnitude of spd and keeps its sign: -10 at spd 4 gives -4, 3 gives 3,
        // and 0 gives 0.
        int ry;

        ry = pos;
        if (ry < 0)
        {
            ry *= -1;
        }

        if (ry > spd)
        {       /* 移動量の余っている分 */
            ry = spd;
        }

        if (pos < 0)
        {       /*  0地 */
            ry *= -1;
        }
        return ry;
    }

    private void ply_status_set(GameLib app, int pidx, int mode)
    {
        int sys_work;

        // scr_hensu[269 + pidx] selects a slot. Only slots 0 and 1 receive hp, and only when flag
        // bit 0 is set. For the partner, when bit 0x0002 of scr_hensu[3700] is also set, its
        // position is stored and ply_sub_mov_flg is cleared.
        sys_work = app.scr_hensu[269 + pidx];
        if ((app.gchr_flg[pidx] & (1 << 0)) != 0)
        {
            if (sys_work >= 0 && sys_work < 2)
            {
                app.scr_hensu[3718 + sys_work] = app.gchr_hp[pidx];
            }
            if (pidx == app.ply_sub_num && (app.scr_hensu[3700] & (0x0002)) != 0)
            {
                app.scr_hensu[3714 + pidx] = app.gchr_x[pidx];
                app.scr_hensu[3716 + pidx] = app.gchr_y[pidx];
                app.ply_sub_mov_flg = 0;
            }
        }
    }

    private int gchr_shadow_disp(GameLib app, int num, int ChrX, int ChrY)
    {
        // Returns 1 for any input.
        return 1;
    }

    /* アクションキーorスペースキーが押された時の処理 */
    private int ply_act_chk(GameLib app, int num)
    {
        // rec starts at -1 and stays -1 when ply_fal_flg is 2 and search mode is off. It is 2 for
        // the nearby character 1, 3 for another character with a nonzero type, and 4 when either
        // of those occurs while facing 1. In search mode it is 5 when a throw check succeeds and
        // 100 when it does not.
        int ret, n;
        int rec = -1;

        // プレイヤーなのか
        if (num < 2)
        {
            n = (num + 1) * 2;
        }
        else
        {
            n = 0;
        }

        if ((app.scr_hensu[3700] & KEY_DIR_SC_UP) == 0 && app.ply_fal_flg != 2
        )
        { //検索モードでない
            if (app.plyIdx == 0)
            {   //プレイヤー 主人公
                if (num == 1)
                {   //CHARAはウラシマ
                    int deg = sub_deg_get(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_x[num], app.gchr_y[num]);
                    // Sorts the angle into four 90-degree bins centred on multiples of 90: 0..44
                    // and 315..359 give 0, 45..134 give 1, 135..224 give 2, and 225..314 give 3.
                    // For example, 90 gives (2 + 1) & 7 = 3, and 3 / 2 = 1.
                    int muki = ((deg / 45 + 1) & 0x07) / 2;
                    if (chr_dis_get(app, app.plyIdx, num, 1) <= 68)       //近づいている
                    {
                        // Compares horizontal centres, each taken as x + 32, so character 1 counts
                        // as near only within 63 pixels horizontally as well as within distance
                        // 68.
                        int xa = app.gchr_x[app.plyIdx] + 32 - (app.gchr_x[num] + 32);
                        if (xa < 0)
                        {
                            xa *= -1;
                        }
                        if (xa < 16 * 4)
                        { //近くにいる
                            app.scr_hensu[3700] &= ~0x0002;    //主人公を止めない
                            rec = 2;
                            app.gchr_muki[app.plyIdx] = app.gchr_move_muki[app.plyIdx] = app.ply_fmov_muki[app.plyIdx] = (sbyte)muki;
                        }
                    }
                }
                else if (app.gchr_char_type[num] != 0)
                {  /* 近づいているmapitem等 */
                    rec = 3;
                }

                if (app.gchr_muki[app.plyIdx] == 1)
                {  /* 北向いている */
                    if (rec == 2 || rec == 3)
                    {  /* 近づいているオブジ */
                        rec = 4;       /* 足の位置調整 */
                    }
                }
            }
        }
        else if ((app.scr_hensu[3700] & KEY_DIR_SC_UP) != 0)
        { //search中なら
            ply_status_init(app);

            // Tries the throw at the weight-based distance first, then for actors with index 2 or
            // more at an offset of minus one cell, and finally at distance 0 for the partner or
            // bomb character. Success leaves search mode by clearing KEY_DIR_SC_UP and bit 10.
            rec = chr_throw_chk(app, app.ply_act_num
                            , ply_act_kyori_tbl[app.gchr_weight[app.ply_act_num] % 10], 0);
            if (rec <= 0 && app.ply_act_num >= 2)
            { //非反撃チェックは呪文のときのみ
                rec = chr_throw_chk(app, app.ply_act_num, ply_act_kyori_tbl[app.gchr_weight[app.ply_act_num] % 10], -(USER_KEY_BUTTON_MAX / cel_move_cnt));
            }
            if (rec <= 0)
            {
                if (app.ply_act_num == app.ply_sub_num || (app.bomb_chr_idx != -1 && app.ply_act_num == app.bomb_chr_idx))
                {   /* 仲間なら */
                    rec = chr_throw_chk(app, app.ply_act_num, 0, 0);
                }
            }
            if (rec > 0)
            {
                rec = 5;    //close
                app.scr_hensu[3700] &= ~(KEY_DIR_SC_UP | (1 << 10));
            }
            else
            {
                rec = 100;  //never
            }
        }

        return rec;
    }
}
