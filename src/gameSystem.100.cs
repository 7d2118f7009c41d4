/*
 * Drives scrolling button lists, flick detection, double-tap detection and key and cursor state
 * resets. Each dram_button_ctrl call for a slot (drag_id 0..2) reads drag_ctrl, then runs one of
 * three phases: inertial scrolling, easing a leftover offset back to zero, or handling new drag,
 * key or selection input. It writes drag_btn_idx, drag_btn_add_idx and drag_btn_add_posx/posy,
 * which dram_button_draw_ctrl then reads, so the draw call reflects the most recent control call.
 * A double tap set by double_touch_ctrl is cleared on its next call, so double_touch_chk sees it
 * only until then. check_dim_csr_idx reads the grid that dim_key_work_init allocates.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class gameSystem {

    /// <summary>
    /// Cursor grid indexed [x][y], holding a first-dimension index into sys_button_key; rows are
    /// allocated by dim_key_work_init and nulled by dim_key_work_free.
    /// </summary>
    private int[][] check_key_dim_tbl = new int[10][];

    /// <summary>
    /// Previous move positions per slot; key_buf_clear sets every entry of these four arrays to -1.
    /// </summary>
    public volatile int[] old_mv_x = new int[3];
    public volatile int[] old_mv_y = new int[3];
    public volatile int[] old_mv_x2 = new int[3];
    public volatile int[] old_mv_y2 = new int[3];

    /// <summary>
    /// Real time of each finger's pending first tap, indexed by fingerId 0..2, and 0 after a double
    /// tap.
    /// </summary>
    private float[] double_touch_chk_time = new float[3];
    /// <summary>
    /// Per-finger tap state: 0 none, 1 first tap pending, 2 double tap seen since the last
    /// double_touch_ctrl call.
    /// </summary>
    private byte[] double_touch_stat = new byte[3];

    /// <summary>
    /// Total item count per drag slot, the bound for end clamping and for wrapping the index.
    /// </summary>
    private int[] drag_btn_list_all_num = new int[3];
    /// <summary>
    /// First visible item index per slot; horizontal scrolling clamps it to 0..list_all_num - gyo,
    /// while vertical scrolling mostly wraps it around list_all_num.
    /// </summary>
    private int[] drag_btn_idx = new int[3];
    /// <summary>
    /// Horizontal inertia speed in pixels per call, reduced by 5 each call until its size is under
    /// 5.
    /// </summary>
    private int[] drag_btn_spdx = new int[3];
    /// <summary>
    /// Per-call step that eases the horizontal residual drag_btn_hoseix toward zero;
    /// drag_btn_hosei_addy does the same vertically.
    /// </summary>
    private int[] drag_btn_hosei_addx = new int[3];
    private int[] drag_btn_hosei_addy = new int[3];
    /// <summary>
    /// Selected position relative to drag_btn_idx, or -1 for none.
    /// </summary>
    private int[] drag_btn_select_idx = new int[3];
    /// <summary>
    /// Set to 1 after a selection caused a one-row scroll; the next call with no inertia or
    /// residual then reports that selection.
    /// </summary>
    private int[] drag_btn_select_roll_cnt = new int[3];

    /// <summary>
    /// Advances one step of the scrolling list in slot drag_id and returns the position given by a
    /// confirmed selection (do_flg from drag_ctrl), or -1. Only one phase runs per call: inertia
    /// while drag_btn_spdx/spdy is nonzero, easing while drag_btn_hoseix/hoseiy is nonzero,
    /// otherwise new drag, key or selection input. On paths that reach the end, list_start always
    /// receives drag_btn_idx; list_idx is written only when no sub-cell offset remains.
    /// </summary>
    private int dram_button_ctrl(int drag_id, ref int list_start, ref int list_idx, bool flick_on, long key) {

        int button_req;
        int move_x, move_y;
        int dram_move;
        int retu;
        int gyo;
        int list_all_num;
        int max_size_x;
        int max_size_y;

        // 0 means nothing moved, 1 a scroll or residual is active, 2 and 3 come from drag_ctrl
        // results 1 and 2..KEY_DIR_3. It is not returned; it gates the cell split near the end
        // and, when 2, lets an end clamp shift the drag start.
        int ret_code;
        int ret_idx;
        int now_move_x, now_move_y;
        int do_flg;
        int drag_start_x_flg;
        int drag_start_y_flg;
        int bef_move_x, bef_move_y;
        int sponge_move;
        int x2_key;

        ret_code = 0;
        ret_idx = -1;

        drag_start_x_flg = 0;
        drag_start_y_flg = 0;
        bef_move_x = 0;
        bef_move_y = 0;
        dram_move = 0;
        // An unconfigured slot reports nothing and leaves list_start, list_idx and all slot state
        // untouched.
        if (drag_set_flg[drag_id] == 0) {
            return -1;
        }

        max_size_x = drag_btn_width[drag_id];
        max_size_y = drag_btn_height[drag_id];
        list_all_num = drag_btn_list_all_num[drag_id];
        retu = drag_btn_retu[drag_id];
        gyo = drag_btn_gyo[drag_id];

        // Cleared before drag_ctrl so that the early return below leaves the slot with no button
        // state.
        drag_btn_stat[drag_id] = 0;
        button_req = drag_ctrl(drag_id, out move_x, out move_y, out do_flg, out now_move_x, out now_move_y, flick_on,7,6);
        // A list that fits in gyo rows of retu items, or a slot flagged in dram_roll_move_flg,
        // ignores everything but a KEY_DIR_4 result; this return writes neither list_start nor
        // list_idx.
        if (((list_all_num <= gyo*retu) && (button_req != KEY_DIR_4)) || ((dram_roll_move_flg[drag_id] != 0) && (button_req != KEY_DIR_4))) {
            return -1;
        }

        // A KEY_DIR_4 result only survives if it fits the current selection: with the roll flag
        // set, do_flg must equal drag_btn_select_idx, otherwise it may differ by at most one. With
        // selection 2, do_flg 1, 2 or 3 is kept and 4 becomes 0.
        if ((button_req == KEY_DIR_4) && (drag_btn_select_idx[drag_id]!= -1)) {
            if (((dram_roll_move_flg[drag_id] != 0) && (drag_btn_select_idx[drag_id] != do_flg))
            || ((dram_roll_move_flg[drag_id] == 0) &&
            ((drag_btn_select_idx[drag_id] - 1 > do_flg) || (drag_btn_select_idx[drag_id] + 1 < do_flg)))) {
                button_req = 0;
            }
        }
        // KEY_DIR_5 is handled the same as no input.
        if (button_req == KEY_DIR_5) {
            button_req = 0;
        }
        drag_btn_stat[drag_id] = button_req;

        sponge_move = 0;
        // Inertia phase: a nonzero speed on either axis means a list released earlier is still
        // moving.
        if ((drag_btn_spdx[drag_id] != 0) || (drag_btn_spdy[drag_id] != 0)) {
            // A new touch (drag start recorded) halts inertia; the built-up offset is kept in
            // bef_move and is folded into the index by the drag_start_x_flg block further down, so
            // the list does not jump.
            if ((drag_start_x[drag_id] != -1) || (drag_start_y[drag_id] != -1)) {
                ret_code = 1;
                drag_start_x_flg = 1;
                bef_move_x = drag_btn_addx[drag_id];
                bef_move_y = drag_btn_addy[drag_id];

                drag_btn_spdx[drag_id] = 0;
                drag_btn_spdy[drag_id] = 0;
                drag_btn_addx[drag_id] = 0;
                drag_btn_addy[drag_id] = 0;
                drag_btn_select_roll_cnt[drag_id] = 0;
            }
            else if (drag_btn_spdx[drag_id] != 0) {
                // The horizontal offset grows by the speed while the speed loses 5 per call, so a
                // start of 30 travels 30+25+20+15+10+5 = 105 pixels before stopping.
                drag_btn_addx[drag_id] += drag_btn_spdx[drag_id];
                if (drag_btn_spdx[drag_id] > 0) {
                    drag_btn_spdx[drag_id] -= 5;
                }
                else if (drag_btn_spdx[drag_id] < 0) {
                    drag_btn_spdx[drag_id] += 5;
                }
                move_x = drag_btn_addx[drag_id];

                // Once the speed is under 5, the whole offset becomes item steps plus a residual,
                // which the easing phase then animates to zero.
                if ((drag_btn_spdx[drag_id] < 5) && (drag_btn_spdx[drag_id] > -5)) {
                    drag_btn_addx[drag_id] = 0;
                    drag_btn_spdx[drag_id] = 0;
                    x2_key = move_x;
                    move_x = 0;

                    // A leftward offset advances the index by whole widths, clamped to
                    // list_all_num - gyo so the last page stays full; the clamped case drops the
                    // residual and leaves ret_code unchanged.
                    if ((x2_key < 0) && (drag_btn_idx[drag_id] < list_all_num - gyo)) {
                        drag_btn_idx[drag_id] += x2_key * -1 / max_size_x;
                        if (drag_btn_idx[drag_id] > list_all_num - gyo) {
                            drag_btn_idx[drag_id] = list_all_num - gyo;
                        }
                        else {
                            // A remainder over half a width rounds up to the next item and leaves
                            // a positive residual that shrinks by 10 per call; otherwise a
                            // negative residual grows by 10. With width 100, -260 gives +2,
                            // remainder 60 > 50 so +1 more and residual 40; -230 gives +2 and
                            // residual -30.
                            if (x2_key * -1 % max_size_x >  max_size_x / 2) {
                                drag_btn_idx[drag_id] += 1;
                                x2_key = max_size_x + (x2_key % max_size_x);
                                drag_btn_hosei_addx[drag_id] = -10;
                            }
                            else {
                                drag_btn_hosei_addx[drag_id] = 10;
                            }
                            drag_btn_hoseix[drag_id] = x2_key % max_size_x;
                                move_x = drag_btn_hoseix[drag_id];
                                ret_code = 1;
                            }
                    }
                    else if ((x2_key > 0) && (drag_btn_idx[drag_id] > 0)) {
                        drag_btn_idx[drag_id] += x2_key * -1 / max_size_x - 1;
                        x2_key = (x2_key % max_size_x) - max_size_x;
                        if (drag_btn_idx[drag_id] < 0) {
                            drag_btn_idx[drag_id] = 0;
                        }
                        else {
                            if (x2_key * -1 % max_size_x >  max_size_x / 2) {
                                drag_btn_idx[drag_id] += 1;
                                x2_key = max_size_x + (x2_key % max_size_x);
                                drag_btn_hosei_addx[drag_id] = -10;
                            }
                            else {
                                drag_btn_hosei_addx[drag_id] = 10;
                            }
                            drag_btn_hoseix[drag_id] = x2_key % max_size_x;
                            move_x = drag_btn_hoseix[drag_id];
                            ret_code = 1;
                        }
                    }
                }
                else {
                    // Still slowing: report movement so the split below turns the offset into
                    // cells and a draw offset.
                    ret_code = 1;
                }
            }
            else {
                // Vertical speed is kept scaled by 65535 so the 85 percent decay per call keeps
                // its fractions; only the whole part moves the offset.
                drag_btn_addy[drag_id] += drag_btn_spdy[drag_id] / 65535;
                drag_btn_spdy[drag_id] = drag_btn_spdy[drag_id] * 85 / 100;
                move_y = drag_btn_addy[drag_id];

                // When the whole part of the speed is within -4..4, scrolling stops; w becomes the
                // easing step, its size or 1 once it reaches 0, so easing carries on near the
                // final scroll speed.
                if ((drag_btn_spdy[drag_id] / 65535 < 5) && (drag_btn_spdy[drag_id] / 65535 > -5)) {
                    int w;
                    w = drag_btn_spdy[drag_id] / 65535;
                    if (w < 0) {
                        w *= -1;
                    }
                    else if (w == 0) {
                        w = 1;
                    }
                    drag_btn_addy[drag_id] = 0;
                    drag_btn_spdy[drag_id] = 0;
                    x2_key = move_y;
                    move_y = 0;

                    // An upward offset advances by whole rows of retu items, plus one row for any
                    // remainder, and wraps past the end. With height 80 and retu 3, -200 gives 2
                    // rows (+6), remainder -40 adds 3 more, and the residual is 80 - 40 = 40 with
                    // step -w.
                    if (x2_key < 0) {
                        drag_btn_idx[drag_id] += x2_key * -1 / max_size_y * retu;
                        if ((x2_key) % max_size_y != 0) {
                            drag_btn_idx[drag_id] += retu;
                        }
                        x2_key = max_size_y + (x2_key % max_size_y);
                        drag_btn_hosei_addy[drag_id] = -w;
                        if (drag_btn_idx[drag_id] >= drag_btn_list_all_num[drag_id]) {
                            drag_btn_idx[drag_id] -= drag_btn_list_all_num[drag_id];
                        }
                        drag_btn_hoseiy[drag_id] = x2_key % max_size_y;
                        move_y = drag_btn_hoseiy[drag_id];
                        ret_code = 1;
                    }
                    else if (x2_key > 0) {
                        // A downward offset moves back only if the index is above 0 or the last
                        // cell step was negative; otherwise it is dropped. A remainder costs one
                        // row more, e.g. height 80, retu 3, offset 100 gives -3 - 3 = -6 and
                        // residual 20 - 80 = -60; a negative index wraps by adding list_all_num.
                        if ((drag_btn_idx[drag_id] > 0) || (drag_btn_add_idx[drag_id] < 0)) {
                            if ((x2_key) % max_size_y == 0) {
                                drag_btn_idx[drag_id] += x2_key * -1 / max_size_y * retu;
                            }
                            else {
                                drag_btn_idx[drag_id] += x2_key * -1 / max_size_y * retu - retu;
                            }
                            x2_key = (x2_key % max_size_y) - max_size_y;
                            if (drag_btn_idx[drag_id] < 0) {
                                drag_btn_idx[drag_id] += drag_btn_list_all_num[drag_id];
                            }
                            drag_btn_hosei_addy[drag_id] = w;
                            drag_btn_hoseiy[drag_id] = x2_key % max_size_y;
                            move_y = drag_btn_hoseiy[drag_id];
                            ret_code = 1;
                        }
                    }
                }
                else {
                    ret_code = 1;
                }
            }
        }
        else if ((drag_btn_hoseix[drag_id] != 0) || (drag_btn_hoseiy[drag_id] != 0)) {
            // A new touch during easing passes the residual to the drag, the same as the inertia
            // case.
            if ((drag_start_x[drag_id] != -1) || (drag_start_y[drag_id] != -1)) {
                ret_code = 1;
                drag_start_y_flg = 1;
                bef_move_x = drag_btn_hoseix[drag_id];
                bef_move_y = drag_btn_hoseiy[drag_id];

                drag_btn_hoseix[drag_id] = 0;
                drag_btn_hoseiy[drag_id] = 0;
                drag_btn_hosei_addx[drag_id] = 0;
                drag_btn_hosei_addy[drag_id] = 0;
                drag_btn_select_roll_cnt[drag_id] = 0;
            }
            else {
                // The horizontal residual moves by its step until under 10 pixels remain or it
                // reaches a full width, then is cleared.
                if (drag_btn_hoseix[drag_id] != 0) {
                    drag_btn_hoseix[drag_id] += drag_btn_hosei_addx[drag_id];
                    x2_key = drag_btn_hoseix[drag_id];
                    if (x2_key < 0) {
                        x2_key *= -1;
                    }
                    if ((x2_key < 10) || (x2_key >= max_size_x)) {
                        drag_btn_hoseix[drag_id] = 0;
                        drag_btn_hosei_addx[drag_id] = 0;
                    }
                    move_x = drag_btn_hoseix[drag_id];
                    ret_code = 1;
                }
                // The vertical residual stops once less than one step (the size of hosei_addy)
                // remains or it reaches a full height.
                if (drag_btn_hoseiy[drag_id] != 0) {
                    drag_btn_hoseiy[drag_id] += drag_btn_hosei_addy[drag_id];
                    x2_key = drag_btn_hoseiy[drag_id];
                    if (x2_key < 0) {
                        x2_key *= -1;
                    }
                    sponge_move = drag_btn_hosei_addy[drag_id];
                    if (sponge_move < 0) {
                        sponge_move *= -1;
                    }
                    if ((x2_key < sponge_move) || (x2_key >= max_size_y)) {
                        drag_btn_hoseiy[drag_id] = 0;
                        drag_btn_hosei_addy[drag_id] = 0;
                    }
                    move_y = drag_btn_hoseiy[drag_id];
                    ret_code = 1;
                }
            }
        }
        else {

            // A positive roll count means the previous idle call scrolled one row for a selection
            // next to the current one; with easing done, the stored selection is reported as a
            // KEY_DIR_4 result.
            if (drag_btn_select_roll_cnt[drag_id] > 0) {
                drag_btn_select_roll_cnt[drag_id] = 0;
                do_flg = drag_btn_select_idx[drag_id];
                drag_btn_stat[drag_id] = KEY_DIR_4;
                button_req = KEY_DIR_4;
            }

            // Movement is handled for no button result, or for a KEY_DIR_4 whose do_flg differs
            // from drag_btn_select_idx; the two comparisons together mean do_flg is not equal to
            // the selection.
            if ((button_req == 0) || 
                ((button_req == KEY_DIR_4) && (drag_btn_select_idx[drag_id]!= -1) && 
                 ((drag_btn_select_idx[drag_id] - 1 >= do_flg) || (drag_btn_select_idx[drag_id] + 1 <= do_flg)))) {
                // Key bits 1 or 8, with no drag offset, ask for a one-step vertical scroll: bit 1
                // gives +10, otherwise -10. sponge_move makes that step round to a full row below.
                if (((key & 9L) != 0) && (move_x == 0) && (move_y == 0)) {
                    if ((key & 1L) != 0) {
                        move_y = 10;
                    }
                    else {
                        move_y = -10;
                    }
                    sponge_move = 1;
                }
                else if ((button_req == KEY_DIR_4) && (drag_btn_select_idx[drag_id] != -1)) {
                    if (drag_btn_select_idx[drag_id] - 1 >= do_flg) {
                        move_y = 10;
                    }
                    else if (drag_btn_select_idx[drag_id] + 1 <= do_flg) {
                        move_y = -10;
                    }
                    sponge_move = 1;
                    button_req = 0;
                    drag_btn_stat[drag_id] = button_req;
                    drag_btn_select_roll_cnt[drag_id] = 1;
                }
                // Offset built up this call is split into index steps and a residual, by the same
                // rules as when inertia stops.
                if ((move_x != 0) || (move_y != 0)) {
                    bef_move_x = move_x;
                    bef_move_y = move_y;

                    move_x = 0;
                    move_y = 0;

                    // Mode 0 scrolls horizontally and reads only the x offset; other modes scroll
                    // vertically in rows of retu items.
                    if (drag_btn_mode[drag_id] == 0) {
                        if ((bef_move_x < 0) && (drag_btn_idx[drag_id] < list_all_num - gyo)) {
                            drag_btn_idx[drag_id] += bef_move_x * -1 / max_size_x;
                            if (drag_btn_idx[drag_id] > list_all_num - gyo) {
                                drag_btn_idx[drag_id] = list_all_num - gyo;
                            }
                            else {
                                if (bef_move_x * -1 % max_size_x >  max_size_x / 2) {
                                    drag_btn_idx[drag_id] += 1;
                                    bef_move_x = max_size_x + (bef_move_x % max_size_x);
                                    drag_btn_hosei_addx[drag_id] = -10;
                                }
                                else {
                                    drag_btn_hosei_addx[drag_id] = 10;
                                }
                                drag_btn_hoseix[drag_id] = bef_move_x % max_size_x;
                                move_x = drag_btn_hoseix[drag_id];
                                ret_code = 1;
                            }
                        }
                        else if ((bef_move_x > 0) && (drag_btn_idx[drag_id] > 0)) {
                            drag_btn_idx[drag_id] += bef_move_x * -1 / max_size_x - 1;
                            bef_move_x = (bef_move_x % max_size_x) - max_size_x;
                            if (drag_btn_idx[drag_id] < 0) {
                                drag_btn_idx[drag_id] = 0;
                            }
                            else {
                                if (bef_move_x * -1 % max_size_x >  max_size_x / 2) {
                                    drag_btn_idx[drag_id] += 1;
                                    bef_move_x = max_size_x + (bef_move_x % max_size_x);
                                    drag_btn_hosei_addx[drag_id] = -10;
                                }
                                else {
                                    drag_btn_hosei_addx[drag_id] = 10;
                                }
                                drag_btn_hoseix[drag_id] = bef_move_x % max_size_x;
                                move_x = drag_btn_hoseix[drag_id];
                                ret_code = 1;
                            }
                        }
                    }
                    else {
                        if (bef_move_y < 0) {
                            drag_btn_idx[drag_id] += bef_move_y * -1 / max_size_y * retu;
                            // Upward: a remainder over half a height, or any remainder from a key
                            // or selection step, rounds to the next row. With height 80, a -10
                            // step gives 0 whole rows, sponge_move adds retu and leaves residual
                            // 70, which eases back by 10 per call as a one-row advance.
                            if (((bef_move_y) % max_size_y) * -1 > max_size_y / 2 || sponge_move != 0) {
                                if ((bef_move_y) % max_size_y != 0) {
                                    drag_btn_idx[drag_id] += retu;
                                }
                                if (drag_btn_idx[drag_id] >= drag_btn_list_all_num[drag_id]) {
                                    drag_btn_idx[drag_id] -= drag_btn_list_all_num[drag_id];
                                }
                                bef_move_y = max_size_y + (bef_move_y % max_size_y);
                                drag_btn_hosei_addy[drag_id] = -10;
                            }
                            else {
                                drag_btn_hosei_addy[drag_id] = 10;
                            }
                            drag_btn_hoseiy[drag_id] = bef_move_y % max_size_y;
                            move_y = drag_btn_hoseiy[drag_id];
                            ret_code = 1;
                        }
                        else if (bef_move_y > 0) {
                            // Downward: a remainder moves the index back one row past the whole
                            // rows, and the residual is measured from that row. Key and selection
                            // steps skip rounding forward, so a +10 step ends one row back with
                            // residual -70.
                            if ((bef_move_y) % max_size_y == 0) {
                                drag_btn_idx[drag_id] += bef_move_y * -1 / max_size_y * retu;
                            }
                            else {
                                drag_btn_idx[drag_id] += bef_move_y * -1 / max_size_y * retu - retu;
                            }
                            bef_move_y = (bef_move_y % max_size_y) - max_size_y;
                            if (drag_btn_idx[drag_id] < 0) {
                                drag_btn_idx[drag_id] += drag_btn_list_all_num[drag_id];
                            }
                            if (((bef_move_y) % max_size_y) * -1 > max_size_y / 2 && sponge_move == 0) {
                                drag_btn_idx[drag_id] += retu;
                                bef_move_y = max_size_y + (bef_move_y % max_size_y);
                                drag_btn_hosei_addy[drag_id] = -10;
                            }
                            else {
                                drag_btn_hosei_addy[drag_id] = 10;
                            }
                            drag_btn_hoseiy[drag_id] = bef_move_y % max_size_y;
                            move_y = drag_btn_hoseiy[drag_id];
                            ret_code = 1;
                        }
                    }
                }
            }
            else {
                // With no movement to handle, drag_ctrl results 2..KEY_DIR_3 set ret_code 3,
                // result 1 sets 2, and a KEY_DIR_4 that matches the selection, or comes with none,
                // returns do_flg to the caller.
                if ((button_req >= 2) && (button_req <= KEY_DIR_3)) {
                    ret_code = 3;
                }
                else if (button_req == 1) {
                    ret_code = 2;
                }
                else if (button_req == KEY_DIR_4) {
                    ret_idx = do_flg;
                }
            }
        }
        // A touch that broke into inertia or easing: whole cells of the old offset go into the
        // index and the rest is given to drag_ctrl_start_pos_set negated, so the drag goes on from
        // the drawn position. The index wraps both ways here in either mode.
        if ((drag_start_x_flg != 0) || (drag_start_y_flg != 0)) {
            ret_code = 1;
            if (drag_btn_mode[drag_id] == 0){
                drag_btn_idx[drag_id] += bef_move_x * -1 / max_size_x;
                move_x = bef_move_x % max_size_x; 
                drag_ctrl_start_pos_set(drag_id, -move_x, 0);
            }
            else {
                drag_btn_idx[drag_id] += bef_move_y * -1 / max_size_y * retu;
                move_y = bef_move_y % max_size_y; 
                drag_ctrl_start_pos_set(drag_id, 0, -move_y);
            }
            if (drag_btn_idx[drag_id] >= drag_btn_list_all_num[drag_id]) {
                drag_btn_idx[drag_id] -= drag_btn_list_all_num[drag_id];
            }
            else if (drag_btn_idx[drag_id] < 0){
                drag_btn_idx[drag_id] += drag_btn_list_all_num[drag_id];
            }
            drag_btn_stat[drag_id] = drag_mode[drag_id];
        }

        // Splits the current offset into whole cells (dram_move, saved as drag_btn_add_idx) and a
        // sub-cell draw offset, then may start inertia from the drag result.
        if (ret_code != 0) {
            bef_move_x = move_x;
            bef_move_y = move_y;
            if (drag_btn_mode[drag_id] == 0) {
                // Leftward: dram_move counts whole widths and the remainder stays negative;
                // reaching list_all_num - gyo pins the list to its last page, and when ret_code is
                // 2 the offset is also added to drag_start_x/y.
                if (move_x < 0) {
                    dram_move = move_x * -1 / max_size_x;
                    move_x = move_x % max_size_x; 
                    if (drag_btn_idx[drag_id] + dram_move >= list_all_num - gyo) {
                        move_x = 0;
                        drag_btn_idx[drag_id] = list_all_num - gyo;
                        dram_move = 0;
                        if (ret_code == 2) {
                            drag_start_x[drag_id] = bef_move_x + drag_start_x[drag_id];
                            drag_start_y[drag_id] = bef_move_y + drag_start_y[drag_id];
                        }
                    }
                }
                else if (move_x > 0) {
                    dram_move = move_x * -1 / max_size_x - 1;
                    move_x = (move_x % max_size_x) - max_size_x;
                    if (drag_btn_idx[drag_id] + dram_move < 0) {
                        move_x = 0;
                        drag_btn_idx[drag_id] = 0;
                        dram_move = 0;
                        if (ret_code == 2) {
                            drag_start_x[drag_id] = bef_move_x + drag_start_x[drag_id];
                            drag_start_y[drag_id] = bef_move_y + drag_start_y[drag_id];
                        }
                    }
                }
                // Results 10..KEY_DIR_SC_DN start leftward inertia of -30 per call (doubled for
                // 11) and results 2..5 rightward inertia of 30 (doubled for 3), starting from the
                // offset before the split.
                if ((button_req >= 10) && (button_req <= KEY_DIR_SC_DN)) {
                    drag_btn_spdx[drag_id] = -30 * 1/1;
                    if (button_req == 11) {
                        drag_btn_spdx[drag_id] *= 2;
                    }
                    drag_btn_addx[drag_id] = bef_move_x;
                }
                else if ((button_req >= 2) && (button_req <= 5)) {
                    drag_btn_spdx[drag_id] = 30 * 16 /16;
                    if (button_req == 3) {
                        drag_btn_spdx[drag_id] *= 2;
                    }
                    drag_btn_addx[drag_id] = bef_move_x;
                }
            }
            else {
                if (move_y < 0) {
                    dram_move = move_y * -1 / max_size_y * retu;
                    move_y = move_y % max_size_y;

                    // x2_key is list_all_num rounded up to whole rows, e.g. 10 items in rows of 3
                    // give 12.
                    x2_key = (list_all_num + ((retu) - 1)) / retu * retu;
                    if (drag_btn_spdx[drag_id] != 0 || drag_btn_spdy[drag_id] != 0) {
                        // Only during inertia, a forward scroll stops at x2_key minus gyo - gyo/2
                        // rows. With 30 items, retu 3 and gyo 5 the stop index is 30 - 3*3 = 21,
                        // used when the target reaches 21 from an index below 18.
                        if ((drag_btn_idx[drag_id] + dram_move >= (x2_key - (((gyo - (gyo / 2))) * retu))) && (drag_btn_idx[drag_id] < ((x2_key - (((gyo - (gyo / 2))) * retu))) - retu)) {
                            move_y = 0;
                            drag_btn_idx[drag_id] = ((x2_key) - (((gyo - (gyo / 2))) * retu));
                            dram_move = 0;
                            drag_btn_addy[drag_id] = 0;
                            drag_btn_spdy[drag_id] = 0;
                            if (ret_code == 2) {
                                drag_start_x[drag_id] = bef_move_x + drag_start_x[drag_id];
                                drag_start_y[drag_id] = bef_move_y + drag_start_y[drag_id];
                            }
                        }
                    }
                }
                else if (move_y > 0) {
                    // Downward the row is measured from the previous one; during inertia, going
                    // below -(gyo/2)*retu jumps to list_all_num - (gyo/2)*retu and stops, e.g. 24
                    // for 30 items, retu 3, gyo 5.
                    dram_move = move_y * -1 / max_size_y * retu - retu;
                    move_y = (move_y % max_size_y) - max_size_y;
                    if (drag_btn_spdx[drag_id] != 0 || drag_btn_spdy[drag_id] != 0) {
                        if ((drag_btn_idx[drag_id] + dram_move < ((gyo / 2) * retu) * -1)) {
                            move_y = 0;
                            drag_btn_idx[drag_id] = ((gyo / 2) * retu) * -1 + list_all_num;
                            dram_move = 0;
                            drag_btn_addy[drag_id] = 0;
                            drag_btn_spdy[drag_id] = 0;
                            if (ret_code == 2) {
                                drag_start_x[drag_id] = bef_move_x + drag_start_x[drag_id];
                                drag_start_y[drag_id] = bef_move_y + drag_start_y[drag_id];
                            }
                        }
                    }
                }
                // Results 6..9 and 14..KEY_DIR_3 start vertical inertia in opposite directions,
                // the speed rising by 10 per result step and scaled by 65535 as in the decay
                // above.
                if ((button_req >= 6) && (button_req <= 9)) {
                    drag_btn_spdy[drag_id] = -(KEY_DIR_6 + (button_req - 6) * 10) * 65535;
                    drag_btn_addy[drag_id] = bef_move_y;
                }
                else if ((button_req >= 14) && (button_req <= KEY_DIR_3)) {
                    drag_btn_spdy[drag_id] = (KEY_DIR_6 + (button_req - 14) * 10) * 65535;
                    drag_btn_addy[drag_id] = bef_move_y;
                }
            }
        }

        // list_start is the first item index; list_idx, the selected item, wraps once past the
        // end.
        list_start = drag_btn_idx[drag_id];
        if (move_x == 0 && move_y == 0) {
            list_idx = list_start + drag_btn_select_idx[drag_id];
            if (list_idx >= list_all_num) {
                list_idx = list_idx - list_all_num;
            }
        }

        // The cell step and draw offset are kept for dram_button_draw_ctrl.
        drag_btn_add_idx[drag_id] = dram_move;

        drag_btn_add_posx[drag_id] = move_x;
        drag_btn_add_posy[drag_id] = move_y;
        return ret_idx;
    }

    /// <summary>
    /// Applies the offsets from the last dram_button_ctrl call for this slot to the draw origin x,y
    /// and returns 1 while the list is dragged (drag_btn_stat 1), coasting or easing. list_start
    /// then includes drag_btn_add_idx and is not wrapped here, so it can fall outside
    /// 0..list_all_num-1. Otherwise it returns 0 with list_start at drag_btn_idx, or 0 with nothing
    /// written for an unconfigured slot.
    /// </summary>
    private int dram_button_draw_ctrl(int drag_id, ref int x, ref int y, ref int list_start) {
        int max_num;
        int move_x, move_y;
        int list_idx;
        int ret=0;
        int gyo, retu;
        int list_all_num;

        GameLib lib = gameLibWork;

        if (drag_set_flg[drag_id] == 0) {
            return 0;
        }
        list_all_num = drag_btn_list_all_num[drag_id];
        retu = drag_btn_retu[drag_id];
        gyo = drag_btn_gyo[drag_id];

        list_idx = drag_btn_idx[drag_id];
        list_idx += drag_btn_add_idx[drag_id];
        if (drag_btn_mode[drag_id] == 0) { 
            max_num = gyo;
            if ((drag_btn_add_posx[drag_id] != 0) || (drag_btn_add_posy[drag_id] != 0)
            || (drag_btn_hoseix[drag_id] != 0) || (drag_btn_hoseiy[drag_id] != 0)
            || (drag_btn_spdx[drag_id] != 0) || (drag_btn_spdy[drag_id] != 0)) {
                max_num++;
            }
        }
        else {
            max_num = gyo * retu;
            if ((drag_btn_add_posx[drag_id] != 0) || (drag_btn_add_posy[drag_id] != 0)
            || (drag_btn_hoseix[drag_id] != 0) || (drag_btn_hoseiy[drag_id] != 0)
            || (drag_btn_spdx[drag_id] != 0) || (drag_btn_spdy[drag_id] != 0)) {
                max_num += retu;
            }
        }

        move_x = move_y = 0;
        // Only the axis matching drag_btn_mode is applied; the other offset stays 0.
        if (drag_btn_stat[drag_id] == 1 || drag_btn_spdx[drag_id] != 0 || drag_btn_spdy[drag_id] != 0
            || drag_btn_hoseix[drag_id] != 0 || drag_btn_hoseiy[drag_id] != 0) {
            if (drag_btn_mode[drag_id] == 0) {
                move_x = drag_btn_add_posx[drag_id];
            }
            else {
                move_y = drag_btn_add_posy[drag_id];
            }
            ret = 1;
        }
        if (ret != 0 || drag_btn_stat[drag_id] == 1) {
            x += move_x;
            y += move_y;
            list_start = drag_btn_idx[drag_id] + drag_btn_add_idx[drag_id];
            return 1;
        }
        list_start = drag_btn_idx[drag_id];
        return 0;
    }

    /// <summary>
    /// Detects a flick by touch 0 that starts inside the rectangle st_x, st_y, st_wh, st_ht for
    /// flick slot key_idx - KEY_DIR_ANA_ALL. It returns -1 until release; then, if either axis
    /// moved more than 20 pixels, 0 for a move to larger x, 2 to smaller x, 1 to smaller y, 3 to
    /// larger y.
    /// </summary>
    public int flick_chk(int key_idx, int x, int y, int wh, int ht, 
    int st_x, int st_y, int st_wh, int st_ht) {

        int a = (key_idx - KEY_DIR_ANA_ALL);
        int move_x, move_y, move_r;
        int flick_ret;

        flick_ret = -1;
        flick_end_flg = 0;
        // Any DEF_KEY_MOVE bit in the joystick state cancels a pending flick for this slot.
        if ((gameLibWork.joy & DEF_KEY_MOVE) != 0) {
            flick_start_x[a] = -1;
            flick_start_y[a] = -1;
            flick_time[a] = 0;
            return -1;
        }
        if (touch_pos_x[0] != -1) {
            move_x = touch_pos_x[0];
            move_y = touch_pos_y[0];

            // The region test subtracts screen_ofx/ofy, but the start is stored in raw touch
            // coordinates, the same as last_touch_pos on release.
            if ((move_x - screen_ofx > st_x) && (move_x - screen_ofx < st_x+st_wh)
            && (move_y - screen_ofy > st_y) && (move_y - screen_ofy < st_y+st_ht)) {
                // flick_time stays at 1 while the finger is inside; the start is recorded only on
                // the first such call.
                if (flick_time[a] == 0) {
                    flick_start_x[a] = move_x;
                    flick_start_y[a] = move_y;
                }
                flick_time[a] = 1;
            }
            else {
                // Outside the region the count rises toward 10; after nine calls outside, it
                // reaches 10 and the flick no longer counts.
                if (flick_time[a] < 10) {
                    flick_time[a]++;
                }
            }
        }
        else {
            // A release needs a recorded start, a count under 10 and a valid last touch;
            // flick_end_flg marks that a release was judged even when the move was too short.
            if ((flick_start_x[a] >= 0) && (flick_time[a] < 10) && (last_touch_pos_x[0] != -1)) {
                move_x = flick_start_x[a] - last_touch_pos_x[0];
                if (move_x < 0) {
                    move_x *= -1;
                }
                move_y = flick_start_y[a] - last_touch_pos_y[0];
                if (move_y < 0) {
                    move_y *= -1;
                }
                if ((move_x > 20) || (move_y > 20)) {
                    // The larger axis wins and ties go horizontal. Start (100,200) and last
                    // (150,205) give 50 against 5, horizontal, and 100 - 150 < 0 gives 0.
                    if (move_x >= move_y) {
                        flick_ret = 2;
                        if (flick_start_x[a] - last_touch_pos_x[0] < 0) {
                            flick_ret = 0;
                        }
                    }
                    else {
                        flick_ret = 1;
                        if (flick_start_y[a] - last_touch_pos_y[0] < 0) {
                            flick_ret = 3;
                        }
                    }
                }
                flick_end_flg = 1;
            }
            // State resets after every release so the next touch begins a new flick.
            flick_start_x[a] = -1;
            flick_start_y[a] = -1;
            flick_time[a] = 0;
        }
        return flick_ret;
    }

    /// <summary>
    /// Resets all key and touch buffers: on-buffers to 0, off-buffers to -1, per-slot button keys
    /// and move slots to -1, and analog values and procedure counters to 0.
    /// </summary>
    private void key_buf_clear() {
        shared_data.analog_key_dir_flg = 0;
        shared_data.analog_key_dir_flg_old = 0;
        shared_data.analog_key_dir_idx_old = 0;
        sys_key_old_cnt = 0;
        sys_key_old_cnt_w = 0;
        touch_ctrl_init();
        sys_on_key_buff[0] = 0;
        sys_off_key_buff[0] = -1;

        sys_on_key_buff[1] = 0;
        sys_off_key_buff[1] = -1;

        last_sys_key_buff[0] = 0;
        last_sys_key_buff[1] = 0;

        up_sys_key_buff[0] = 0;
        up_sys_key_buff[1] = 0;
        sys_key_buff_idx = 0;

        for (int i = 0; i < KEY_ALL_WORK_IDX; i++) {
            for (int j = 0; j < 8; j++) {
                sys_button_key[i, j] = -1;
            }
            sys_key_ana[i, 0] = 0;
            sys_key_ana[i, 1] = 0;

            for (int j = 0; j < 3; j++) {
                for (int k = 0; k < 2; k++) {
                    sys_button_set_move[i, j, k] = -1;
                }
            }
            sys_key_proc[i] = 0;
            sys_key_draw_proc[i] = 0;
            sys_button_set_idx[i] = -1;
            // Also clears the KEY_DIR_SC_UP column of sys_button_key, which check_dim_csr_idx
            // reads to map a grid slot to a button.
            sys_button_key[i, KEY_DIR_SC_UP] = -1;
        }

        for (int i = 0; i < 3; i++) {
            old_mv_x[i] = -1;
            old_mv_y[i] = -1;
            old_mv_x2[i] = -1;
            old_mv_y2[i] = -1;
        }
    }

    /// <summary>
    /// Turns double-tap detection on or off and drops any pending first taps.
    /// </summary>
    private void double_touch_init(bool mode) {
        double_touch_chk_flg = mode;
        for (int i = 0; i < 3; i++) {
            double_touch_chk_time[i] = 0.0f;
            double_touch_stat[i] = 0;
        }
    }
    /// <summary>
    /// Reports a double tap for finger tid 0..2, or for any of the three fingers when tid is
    /// outside that range; always false while detection is off.
    /// </summary>
    private bool double_touch_chk(int tid) {
        bool check_ret = false;
        if (double_touch_chk_flg != false) {
            if (tid >= 0 && tid < 3) {
                if (double_touch_stat[tid] == 2) {
                    check_ret = true;
                }
            }
            else {
                for (int i = 0; i < 3; i++) {
                    if (double_touch_stat[i] == 2) {
                        check_ret = true;
                        break;
                    }
                }
            }
        }
        return check_ret;
    }
    /// <summary>
    /// Tracks double taps from Unity touches: state 1 means a first tap began at
    /// double_touch_chk_time, and a second Began within 0.3 seconds of real time sets state 2.
    /// </summary>
    private void double_touch_ctrl() {
        if (double_touch_chk_flg != false) {
            int i;
            int cnt, id;
            for (i = 0; i < 3; i++) {
                // State 2 lasts until the next call, so double_touch_chk sees a double tap only
                // until then; the finger then starts fresh.
                if (double_touch_stat[i] == 2) {
                    double_touch_stat[i] = 0;
                }
            }

            cnt = Input.touchCount;
            for (i = 0; i < cnt; i++) {
                Touch t = Input.GetTouch(i);
                id = t.fingerId;
                // Only fingerId 0..2 fit the three-entry arrays; others are skipped.
                if (id >= 3) {
                    continue;
                }
                if (double_touch_stat[id] == 1) {
                    // realtimeSinceStartup does not depend on Time.timeScale. A first Began at
                    // 5.00 s and a second at 5.20 s give 0.20 < 0.3, a double tap; a second tap at
                    // 5.40 s instead opens a new window.
                    if (Time.realtimeSinceStartup - double_touch_chk_time[id] < 0.3f) {
                        if (t.phase == TouchPhase.Began) {
                            double_touch_stat[id] = 2;
                            double_touch_chk_time[id] = 0.0f;
                        }
                    }
                    else {
                        // An expired window restarts with this Began as the new first tap.
                        if (t.phase == TouchPhase.Began) {
                            double_touch_stat[id] = 1;
                            double_touch_chk_time[id] = Time.realtimeSinceStartup;
                        }
                    }
                }
                else {
                    if (t.phase == TouchPhase.Began) {
                        double_touch_stat[id] = 1;
                        double_touch_chk_time[id] = Time.realtimeSinceStartup;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Allocates the 10 by 10 cursor grid; entries start at 0.
    /// </summary>
    private void dim_key_work_init() {
        for (int i = 0; i < 10; i++) {
            check_key_dim_tbl[i] = new int[10];
        }
    }
    /// <summary>
    /// Drops the grid rows; check_dim_csr_idx throws on a null row if called after this without a
    /// new init.
    /// </summary>
    private void dim_key_work_free() {
        for (int i = 0; i < 10; i++) {
            check_key_dim_tbl[i] = null;
        }
    }
    /// <summary>
    /// Zeroes sys_key_flg, sys_key_wait and the current and previous cursor movement.
    /// </summary>
    private void dim_key_reset() {
        sys_key_flg = sys_key_wait = 0;
        sys_menu_csr_add_x = sys_menu_csr_add_y = 0;
        sys_menu_csr_add_x_old = sys_menu_csr_add_y_old = 0;
    }
    /// <summary>
    /// Returns the cursor system to its start: grid cursor at 0,0 with no cursor number, cleared
    /// dim_key_flg and menu_ok_wait, icade button numbers at -1 and icade_cur_snd_ok at 1.
    /// </summary>
    private void check_dim_key_init() {
        check_key_dim_sx = check_key_dim_sy = 0;
        check_key_dim_min_x = 9999;
        check_key_dim_min_y = 9999;
        check_key_dim_min_idx = -1;
        sys_menu_csr_select = 0;
        sys_menu_csr_add_x = 0;
        sys_menu_csr_add_y = 0;
        sys_menu_csr_add_x_old = sys_menu_csr_add_y_old = 0;
        check_dim_key_csr_init();
        dim_key_flg = 0;
        icade_btn_num = icade_btn_num_trg = -1;
        icade_cur_snd_ok = 1;
        icade_cur_loop_typ = 0;
        menu_ok_wait = 0;
    }
    private void check_dim_key_csr_init() {
        check_dim_key_csr_x = check_dim_key_csr_y = 0;
        check_dim_key_csr_num = -1;
        check_dim_key_csr_num_chg_wait = 0;
    }
    /// <summary>
    /// Sets the cursor number together with the wait that goes with changing it.
    /// </summary>
    private void check_dem_key_csr_pos_set(int num, int wait) {
        check_dim_key_csr_num = num;
        check_dim_key_csr_num_chg_wait = wait;
    }
    /// <summary>
    /// Maps the grid cursor to a button: the table gives a slot index into sys_button_key, whose
    /// KEY_DIR_SC_UP column holds the result. check_dim_key_csr_x and _y must be in 0..9 and
    /// dim_key_work_init must have run; after key_buf_clear that column is -1 for every slot.
    /// </summary>
    private int check_dim_csr_idx() {
        int now_idx = check_key_dim_tbl[check_dim_key_csr_x][check_dim_key_csr_y];
        now_idx = (int)sys_button_key[now_idx, KEY_DIR_SC_UP];
        return now_idx;
    }
}
