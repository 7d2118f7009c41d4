public partial class gameSystem
{
    /// <summary>
    /// Runs once per call after check_dim_key_get, from icade_key_ctrl. It turns the analog stick,
    /// or buttons 0–3, into real_ana_key bits and answers a pending grid press or release. It then
    /// merges button data into gameLibWork's joy, joyAdd, joyTrg, joyAddTrg and joyNowTrg masks and
    /// moves the grid cursor with auto-repeat. At the end it clears the per-call requests
    /// (dim_key_flg, tag_typ_flg, icade_cur_loop_typ and the action slots), so they must be set
    /// again before the next call.
    /// </summary>
    private void dim_key_move_ctrl()
    {
        int num = 0;
        long num2 = 0L;
        long num3 = 0L;
        int num4 = 0;
        long num5 = 0L;
        int num6 = 0;
        int num19;
        // menu_ok_wait is decremented before the escape/menu check further down, so a value of 2
        // drops those events for exactly one following call: set on call N, it reads 1 on call N+1
        // (dropped) and 0 on call N+2 (allowed).
        if (this.menu_ok_wait > 0)
        {
            this.menu_ok_wait--;
        }
        if (gameSystem.sys_key_clr_time > 0)
        {
            gameSystem.sys_key_clr_time--;
        }
        this.l_code_escape_on = false;
        bool flag = false;
        this.code_escape_on = false;
        this.code_menu_on = false;
        int num7 = 0;
        gameSystem.GameLib gameLib = this.gameLibWork;
        this.real_ana_key_old = this.real_ana_key;
        this.real_ana_key = 0L;
        // dim_key_flg is copied here because it is cleared near the end of this method. The copy
        // decides whether a grid press goes through sys_key_chk or through the mapped button data.
        num = this.dim_key_flg;
        this.trb_button_ret = 0L;
        this.map_trb_button_ret = 0L;
        this.icade_opt_chg_btn = -1;
        this.icade_page_over = 0;
        this.icade_joy_mem = 0L;
        int num8 = 0;
        // A nonzero kakin_save_flg skips stick reading entirely, which leaves digital buttons 0–3
        // as the only direction source for this call.
        if (gameLib.kakin_save_flg != 0)
        {
            num4 = 1;
        }
        int num9 = 0;
        int num10 = num9;
        int num11 = num9;
        int num12 = num9;
        int num13 = num9;
        float num14 = 0f;
        float num15 = 0f;
        // num14 and num15 are still zero at this point, so only num4 decides whether the stick is
        // read.
        if (num4 == 0 && num14 == 0f && num15 == 0f)
        {
            // Both stick axes are scaled by 1000, and they are zeroed while not_game_pad_time is
            // positive. If both scaled magnitudes are below 100, the input counts as centred: num8
            // stays 0 and the digital buttons are read instead.
            num14 = this.get_ana_key_x() * 1000f;
            num15 = this.get_ana_key_y() * 1000f;
            if (this.not_game_pad_time > 0)
            {
                num14 = 0f;
                num15 = 0f;
            }
            num13 = (num12 = (int)num14);
            num11 = (num10 = (int)num15);
            if (num12 < 0)
            {
                num12 *= -1;
            }
            if (num10 < 0)
            {
                num10 *= -1;
            }
            if (num12 < 100 && num10 < 100)
            {
                num14 = (num15 = 0f);
            }
        }
        if (num14 != 0f || num15 != 0f)
        {
            if (num12 >= 100 || num10 >= 100)
            {
                num8 = 1;
                // Each scaled axis is moved into a range around the point (100,100) before the
                // angle lookup: -1000 becomes 0, 0 becomes 100 and 1000 becomes 200. The result is
                // reversed (4096 minus the angle), offset by 40 and wrapped into 0..4095.
                int num16 = this.search_deg4096(100, 100, (num13 + 1000) / 10, (num11 + 1000) / 10);
                num16 = 4096 - num16;
                num16 += 40;
                // The 4096-unit circle is split into eight sectors that alternate 607 and 417
                // units wide (4×607 + 4×417 = 4096), with upper bounds 607, 1024, 1631, 2048,
                // 2655, 3072, 3679 and 4096. Wide sectors give one bit (64, 8, 128, 1). Narrow
                // sectors give the OR of their two neighbours (72 = 64|8, 136 = 8|128, 129 =
                // 128|1, 65 = 1|64). Example: an adjusted angle of 700 falls in 607..1023 and
                // yields 72.
                int num17 = 417;
                int num18 = 607;
                while (num16 < 0)
                {
                    num16 += 4096;
                }
                while (num16 >= 4096)
                {
                    num16 -= 4096;
                }
                if (num16 < num18)
                {
                    this.real_ana_key |= 64L;
                }
                else if (num16 < num18 + num17)
                {
                    this.real_ana_key |= 72L;
                }
                else if (num16 < num18 + num17 + num18)
                {
                    this.real_ana_key |= 8L;
                }
                else if (num16 < num18 + num17 + num18 + num17)
                {
                    this.real_ana_key |= 136L;
                }
                else if (num16 < num18 + num17 + num18 + num17 + num18)
                {
                    this.real_ana_key |= 128L;
                }
                else if (num16 < num18 + num17 + num18 + num17 + num18 + num17)
                {
                    this.real_ana_key |= 129L;
                }
                else if (num16 < num18 + num17 + num18 + num17 + num18 + num17 + num18)
                {
                    this.real_ana_key |= 1L;
                }
                else
                {
                    this.real_ana_key |= 65L;
                }
            }
        }
        // Buttons 0–3 only count when the stick gave no direction, so stick and buttons never
        // combine in one call. Button 4, held, feeds the joyCntPad repeat at the end of this
        // method.
        if (num8 == 0)
        {
            if (this.Input_GetButton(0) || this.Input_GetButtonDown(0))
            {
                this.real_ana_key |= 1L;
            }
            if (this.Input_GetButton(1) || this.Input_GetButtonDown(1))
            {
                this.real_ana_key |= 8L;
            }
            if (this.Input_GetButton(2) || this.Input_GetButtonDown(2))
            {
                this.real_ana_key |= 64L;
            }
            if (this.Input_GetButton(3) || this.Input_GetButtonDown(3))
            {
                this.real_ana_key |= 128L;
            }
            if (this.Input_GetButton(4))
            {
                num6 = 1;
            }
        }
        // Trigger bits are those set in this call but not in the previous one. The chk_ fields are
        // snapshots of this call's values.
        this.real_ana_key_trg = (this.real_ana_key & ~this.real_ana_key_old);
        this.chk_real_ana_key_trg = this.real_ana_key_trg;
        this.chk_real_ana_key = this.real_ana_key;
        this.chk_real_ana_key_old = this.real_ana_key_old;
        // Each of these battle counters drops by one per call and stops at zero.
        if (this.battle_auto_wait > 0L)
        {
            this.battle_auto_wait--;
        }
        if (this.battle_auto_trg > 0L)
        {
            this.battle_auto_trg--;
        }
        if (this.battle_semi_auto_trg > 0L)
        {
            this.battle_semi_auto_trg--;
        }
        if (this.battle_waza_trg > 0L)
        {
            this.battle_waza_trg--;
        }
        if (this.battle_auto_cancel > 0L)
        {
            this.battle_auto_cancel--;
        }
        // This applies under tag 12 (flag 4096) while sys_key_flg is 1 and the button number is 4
        // or more. If the cell under the cursor holds a button whose column 2 is 2, that button's
        // column-11 number and icade_btn_num are recorded, and clearing sys_key_flg drops the
        // pending step.
        if ((this.tag_typ_flg & 4096) != 0 && this.sys_key_flg == 1 && this.icade_btn_num >= 4)
        {
            num19 = this.check_key_dim_tbl[this.check_dim_key_csr_x][this.check_dim_key_csr_y];
            if (num19 != -1)
            {
                int num20 = (int)gameSystem.sys_button_key[num19, 2];
                if (num20 == 2)
                {
                    int num21 = (int)gameSystem.sys_button_key[num19, 11];
                    this.icade_opt_chg_num = num21;
                    this.icade_opt_chg_btn = this.icade_btn_num;
                    this.sys_key_flg = 0;
                }
            }
        }
        // A sys_menu_csr_select of 1 is a press request. It is answered once and then moved to 2,
        // so it does not repeat on later calls.
        if (this.sys_menu_csr_select == 1)
        {
            gameSystem.sys_key_clr_time = 2;
            this.sys_key_flg = 0;
            this.sys_menu_csr_select = 2;
            if (num != 0)
            {
                this.sys_menu_csr_select_idx = (num19 = this.check_key_dim_tbl[this.check_dim_key_csr_x][this.check_dim_key_csr_y]);
                // Simulates a press at the stored top-left corner of the button under the cursor.
                // An empty (-1) cell, left under the cursor when the grid shrank, presses nothing.
                if (num19 != -1)
                {
                    this.sys_key_chk((int)gameSystem.sys_button_key[num19, 0], (int)gameSystem.sys_button_key[num19, 1], 1);
                }
            }
            else
            {
                // Without dim_key_flg, the press is the mapped data of icade_btn_num. It becomes
                // trigger bits only while icade_btn_on_cnt is positive, but it is always recorded
                // in icade_joy_mem.
                long num22 = this.icade_joy_data_get(this.icade_btn_num);
                if (this.icade_btn_on_cnt > 0)
                {
                    this.gameLibWork.joyTrg |= num22;
                    this.gameLibWork.joyNowTrg |= num22;
                }
                this.icade_joy_mem |= num22;
            }
            this.sys_menu_csr_add_x = (this.sys_menu_csr_add_y = 0);
        }
        else if (this.sys_menu_csr_select < 0)
        {
            this.sys_key_flg = 0;
            this.sys_menu_csr_select = 0;
            if (num != 0 && this.sys_menu_csr_select_idx != -1)
            {
                this.sys_key_chk((int)gameSystem.sys_button_key[this.sys_menu_csr_select_idx, 0], (int)gameSystem.sys_button_key[this.sys_menu_csr_select_idx, 1], 2);
            }
            this.sys_menu_csr_add_x = (this.sys_menu_csr_add_y = 0);
        }
        this.reset_gpad_key = 0L;
        this.old_gpad_key = this.new_gpad_key;
        this.ios_save_scut_flg = 0;
        this.ios_btag_scut_flg = 0;
        // In general reset_gpad_key = ~old_gpad_key | num3, so masking joy and joyAdd with it
        // clears bits that were in old_gpad_key and are not in num3. The constant -202 is ~201,
        // which removes bits 1, 8, 64 and 128 from num3. global_trg keeps the bits of num2 that
        // were not in old_gpad_key.
        this.global_joy = (num3 = num2);
        num3 &= -202L;
        this.global_trg = (num5 = (this.old_gpad_key & num2 ^ -1L) & num2);
        this.reset_gpad_key = (this.old_gpad_key & (num3 ^ -1L) ^ -1L);
        this.new_gpad_key = num3;
        if ((num2 & 16384L) == 0L)
        {
            // This block runs on a trigger, a set escape flag, or while sys_key_flg is 1. It
            // restarts the cursor repeat timer and moves sys_key_flg from 1 to 2.
            if (flag || this.l_code_escape_on || num5 != 0L || this.sys_key_flg == 1)
            {
                this.sys_move_key_timer = 0;
                if (this.sys_key_flg == 1)
                {
                    this.sys_key_flg = 2;
                }
                // Tag flags 8192, 16384, 32768 and 65536 (tags 13–16) strip bits 64, 128, 8 and 1
                // from this direct input. Under the same flags, dim_key_csr_move can emit those
                // bits when it pushes the cursor off an empty cell.
                long num23 = this.icade_joy_data_get(this.icade_btn_num) | num5;
                if ((this.tag_typ_flg & 8192) != 0)
                {
                    num23 &= -65L;
                }
                if ((this.tag_typ_flg & 16384) != 0)
                {
                    num23 &= -129L;
                }
                if ((this.tag_typ_flg & 32768) != 0)
                {
                    num23 &= -9L;
                }
                if ((this.tag_typ_flg & 65536) != 0)
                {
                    num23 &= -2L;
                }
                gameLib.joyTrg |= num23;
                gameLib.joyAddTrg |= num23;
                gameLib.joyNowTrg |= num23;
                this.icade_joy_mem |= num23;
                // btntrg_tag_typ_set reads this call's sys_menu_csr_add_x and add_y here, before
                // dim_key_csr_move clears them further down.
                this.btntrg_tag_typ_set();
                // code_escape_on and code_menu_on were set by the icade_joy_data_get call just
                // above. They must be read before the next icade_joy_data_get call, because that
                // call clears them on entry.
                if (this.menu_ok_wait > 0)
                {
                    flag = (this.code_menu_on = false);
                    this.l_code_escape_on = (this.code_escape_on = false);
                }
                // Either event sets menu_ok_wait to 2, so the same event is ignored on the next
                // call.
                if (this.l_code_escape_on || this.code_escape_on)
                {
                    this.menu_ok_wait = 2;
                    this.onKeyEventBack(1);
                }
                if (flag || this.code_menu_on)
                {
                    this.menu_ok_wait = 2;
                    this.onKeyEventMenu();
                }
            }
        }
        // Held bits for this call come from three sources: button 6 alone (mask 1 << 6), the
        // directional tag buttons for all four flags (128|256|512|1024 = 1920), and num3. They are
        // then filtered by the reset mask.
        long num24 = this.icade_joy_data_get(6);
        num24 |= this.dim_key_tag_dir_btn_get(1920);
        num24 |= num3;
        num24 &= this.reset_gpad_key;
        // After a trb_button_ret result or a zoom change, bits 64, 128, 8 and 1 are kept out of
        // the held state, and 1920 joins reset_gpad_key so bits 128–1024 survive the masking of
        // joy. zoom_up_down_flg_old stretches this: set to 2, it reads 2 on the next call and 1 on
        // the one after, so both calls are suppressed; set to 1, it covers one following call.
        if (this.trb_button_ret != 0L || num7 != 0 || this.zoom_up_down_flg_old != 0L)
        {
            num24 &= -65L;
            num24 &= -129L;
            num24 &= -9L;
            num24 &= -2L;
            this.reset_gpad_key |= 1920L;
        }
        if (this.zoom_up_down_flg_old > 0L)
        {
            this.zoom_up_down_flg_old -= 1L;
        }
        if (num7 != 0)
        {
            this.zoom_up_down_flg_old = 2L;
        }
        else if (this.trb_button_ret != 0L && this.zoom_up_down_flg_old == 0L)
        {
            this.zoom_up_down_flg_old = 1L;
        }
        if ((this.tag_typ_flg & 8192) != 0)
        {
            num24 &= -65L;
        }
        if ((this.tag_typ_flg & 16384) != 0)
        {
            num24 &= -129L;
        }
        if ((this.tag_typ_flg & 32768) != 0)
        {
            num24 &= -9L;
        }
        if ((this.tag_typ_flg & 65536) != 0)
        {
            num24 &= -2L;
        }
        // joy and joyAdd first drop the bits released since the last call and then take this
        // call's held bits. icade_joy_mem gathers every bit produced during the call.
        gameLib.joy &= this.reset_gpad_key;
        gameLib.joyAdd &= this.reset_gpad_key;
        gameLib.joy |= num24;
        gameLib.joyAdd |= num24;
        this.icade_joy_mem |= num24;
        // Cursor auto-repeat: the timer is zeroed on a fresh trigger and incremented once per call
        // at the end. The first move happens on the trigger call and the first repeat when the
        // timer reaches 8. After that a repeat happens every 4 calls, because each repeat rewinds
        // the timer to 4 (then 5, 6, 7, 8). Repeats replay the saved step from
        // sys_menu_csr_add_x_old and sys_menu_csr_add_y_old.
        if (this.sys_key_flg != 0)
        {
            if (this.sys_move_key_timer == 0 || this.sys_move_key_timer >= 8)
            {
                if (this.sys_move_key_timer >= 8)
                {
                    this.sys_move_key_timer = 4;
                    this.sys_menu_csr_add_x = this.sys_menu_csr_add_x_old;
                    this.sys_menu_csr_add_y = this.sys_menu_csr_add_y_old;
                    this.btntrg_tag_typ_set();
                }
                else
                {
                    this.sys_menu_csr_add_x_old = this.sys_menu_csr_add_x;
                    this.sys_menu_csr_add_y_old = this.sys_menu_csr_add_y;
                }
                this.dim_key_csr_move(this.sys_menu_csr_add_x, this.sys_menu_csr_add_y);
                this.sys_menu_csr_add_x = (this.sys_menu_csr_add_y = 0);
            }
        }
        // A sys_key_flg of 3 lasts through one call and is then cleared. sys_key_wait counts down
        // only while sys_key_flg is 0.
        if (this.sys_key_flg == 3)
        {
            this.sys_key_flg = 0;
        }
        if (this.sys_key_flg == 0 && this.sys_key_wait > 0)
        {
            this.sys_key_wait--;
        }
        this.sys_move_key_timer++;
        // These requests are cleared on every call, so dim_key_flg, tag_typ_flg and
        // icade_cur_loop_typ must be set again, for example through sys_key_req_num_tag, before
        // each call. Action slots set by icase_joy_act_req_set last for one call.
        this.dim_key_flg = 0;
        this.tag_typ_flg = 0;
        this.icade_cur_snd_ok = 1;
        this.icade_cur_loop_typ = 0;
        this.icase_joy_act_clr();
        // icade_btn_on_cnt becomes 99999 on any call that produced a bit, and this branch never
        // counts 99999 down. Any other positive value drops by one per call. sys_key_chk and the
        // grid press path add bits to joy only while this count is positive.
        if (this.icade_joy_mem != 0L)
        {
            this.icade_btn_on_cnt = 99999;
        }
        else if (this.icade_btn_on_cnt > 0 && this.icade_btn_on_cnt != 99999)
        {
            this.icade_btn_on_cnt--;
        }
        // While zoom_down_flg or zoom_up_flg is set, bits 1, 8, 64 and 128 (the complement of
        // -202) are removed from every output mask.
        if (this.zoom_down_flg != 0 || this.zoom_up_flg != 0)
        {
            this.global_trg &= -202L;
            this.global_joy &= -202L;
            this.global_trg &= -202L;
            gameLib.joy &= -202L;
            gameLib.joyAdd &= -202L;
            gameLib.joyTrg &= -202L;
            gameLib.joyAddTrg &= -202L;
            this.icade_joy_mem &= -202L;
        }
        // Holding button 4 sets joyPad to 16384 on every call and pulses joyCntPad. It pulses at
        // once when the counter is 0 (the counter becomes 10), and later whenever the counter,
        // after its own decrement, is below 5 (5 is added). Held from call 0, pulses come at calls
        // 0, 6, 11, 16 and so on. After a release the counter runs down, and a new press pulses at
        // once only if the counter has dropped below 5.
        gameLib.joyCntPad = 0L;
        gameLib.joyPad = 0L;
        if (gameLib.joyCntPadCnt > 0L)
        {
            gameLib.joyCntPadCnt -= 1L;
        }
        if (num6 != 0)
        {
            if (gameLib.joyCntPadCnt == 0L)
            {
                gameLib.joyCntPad = 16384L;
                gameLib.joyCntPadCnt = 10L;
            }
            else if (gameLib.joyCntPadCnt < 5L)
            {
                gameLib.joyCntPadCnt += 5L;
                gameLib.joyCntPad = 16384L;
            }
            gameLib.joyPad = 16384L;
        }
        this.st_select_key = 0L;
    }

    /// <summary>
    /// Turns the pending cursor step into a direction code, with x taking priority over y: negative
    /// x gives 3, positive x 1, negative y 0, positive y 2, and no step -1. Under flag 2048 (tag
    /// 11) the code is stored in icade_btn_num_trg. Flags 128 and 256 emit the directional tag
    /// button bits for codes 0 and 2. Flags 512 and 1024 emit them for codes 3 and 1. The bits go
    /// out as triggers and into icade_joy_mem.
    /// </summary>
    private void btntrg_tag_typ_set()
    {
        gameSystem.GameLib gameLib = this.gameLibWork;
        int num = -1;
        if (this.sys_menu_csr_add_x < 0)
        {
            num = 3;
        }
        else if (this.sys_menu_csr_add_x > 0)
        {
            num = 1;
        }
        else if (this.sys_menu_csr_add_y < 0)
        {
            num = 0;
        }
        else if (this.sys_menu_csr_add_y > 0)
        {
            num = 2;
        }
        if ((this.tag_typ_flg & 2048) != 0 && (num == 3 || num == 1 || num == 0 || num == 2))
        {
            this.icade_btn_num_trg = num;
        }
        if ((this.tag_typ_flg & 128) != 0 && num == 0)
        {
            long num2 = this.dim_key_tag_dir_btn_get(128);
            this.gameLibWork.joyTrg |= num2;
            this.gameLibWork.joyAddTrg |= num2;
            this.gameLibWork.joyNowTrg |= num2;
            this.icade_joy_mem |= num2;
        }
        else if ((this.tag_typ_flg & 256) != 0 && num == 2)
        {
            long num3 = this.dim_key_tag_dir_btn_get(256);
            this.gameLibWork.joyTrg |= num3;
            this.gameLibWork.joyAddTrg |= num3;
            this.gameLibWork.joyNowTrg |= num3;
            this.icade_joy_mem |= num3;
        }
        if ((this.tag_typ_flg & 512) != 0 && num == 3)
        {
            long num4 = this.dim_key_tag_dir_btn_get(512);
            this.gameLibWork.joyTrg |= num4;
            this.gameLibWork.joyAddTrg |= num4;
            this.gameLibWork.joyNowTrg |= num4;
            this.icade_joy_mem |= num4;
        }
        else if ((this.tag_typ_flg & 1024) != 0 && num == 1)
        {
            long num5 = this.dim_key_tag_dir_btn_get(1024);
            this.gameLibWork.joyTrg |= num5;
            this.gameLibWork.joyAddTrg |= num5;
            this.gameLibWork.joyNowTrg |= num5;
            this.icade_joy_mem |= num5;
        }
    }

    /// <summary>
    /// Moves the grid cursor by (addx, addy) and returns early when the grid has no rows or there
    /// is no step. Landing on an empty cell pushes the cursor. A positive addx returns to column 0
    /// (num5 = 1). A negative addx, or any step while icade_cur_loop_typ is 0, steps to lower
    /// columns until a filled cell (num5 = -1). With loop type 1, a vertical step onto an empty
    /// cell goes to row 0 for positive addy, or to lower rows for negative addy (num3 = ±1).
    /// </summary>
    private void dim_key_csr_move(int addx, int addy)
    {
        if (this.check_key_dim_y <= 0)
        {
            return;
        }
        if (addx == 0 && addy == 0)
        {
            return;
        }
        int num = this.check_dim_key_csr_x;
        int num2 = this.check_dim_key_csr_y;
        this.check_dim_key_csr_x += addx;
        this.check_dim_key_csr_y += addy;
        // Rows wrap both ways: moving below row 0 adds the row count, and moving past the last row
        // lands on row 0.
        while (this.check_dim_key_csr_y < 0)
        {
            this.check_dim_key_csr_y += this.check_key_dim_y;
        }
        while (this.check_dim_key_csr_y >= this.check_key_dim_y)
        {
            this.check_dim_key_csr_y = 0;
        }
        while (this.check_dim_key_csr_x < 0)
        {
            this.check_dim_key_csr_x += 10;
        }
        // Moving right past the last of the 10 columns goes to column 0.
        while (this.check_dim_key_csr_x >= 10)
        {
            this.check_dim_key_csr_x = 0;
        }
        int num3;
        int num5;
        num5 = (num3 = 0);
        // Example: in a row holding columns 0–2, a cursor at column 2 with addx +1 lands on empty
        // column 3 and goes to column 0 with num5 = 1. From column 0, addx -1 wraps to 9 and steps
        // down to 2 with num5 = -1. Column 0 of every row built by check_dim_key_get holds a
        // button, so a return to column 0 ends the loop.
        while (this.check_dim_key_csr_x >= 0 && this.check_dim_key_csr_y >= 0 && this.check_key_dim_tbl[this.check_dim_key_csr_x][this.check_dim_key_csr_y] == -1)
        {
            if (addx > 0)
            {
                this.check_dim_key_csr_x = 0;
                num5 = 1;
            }
            else if (addx < 0 || this.icade_cur_loop_typ == 0)
            {
                this.check_dim_key_csr_x--;
                num5 = -1;
            }
            if (this.icade_cur_loop_typ == 1)
            {
                if (addy > 0)
                {
                    this.check_dim_key_csr_y = 0;
                    num3 = 1;
                }
                else if (addy < 0)
                {
                    this.check_dim_key_csr_y--;
                    num3 = -1;
                }
            }
        }
        // Stepping below column 0 or row 0 inside the loop leaves a negative index, which is
        // clamped back to 0 here.
        if (this.check_dim_key_csr_x < 0)
        {
            this.check_dim_key_csr_x = 0;
        }
        if (this.check_dim_key_csr_y < 0)
        {
            this.check_dim_key_csr_y = 0;
        }
        int num9 = this.icade_cur_snd_ok;
        // A push off an empty cell emits a bit when the matching flag is set: num5 > 0 with 8192
        // gives 64, num5 < 0 with 16384 gives 128, num3 > 0 with 32768 gives 8, and num3 < 0 with
        // 65536 gives 1. Emitting a bit records the landing cell in icade_page_over_x and
        // icade_page_over_y and silences the cursor sound.
        if (num5 != 0 || num3 != 0)
        {
            gameSystem.GameLib gameLib = this.gameLibWork;
            long num10 = 0L;
            if (num5 > 0 && (this.tag_typ_flg & 8192) != 0)
            {
                num10 |= 64L;
            }
            else if (num5 < 0 && (this.tag_typ_flg & 16384) != 0)
            {
                num10 |= 128L;
            }
            if (num3 > 0 && (this.tag_typ_flg & 32768) != 0)
            {
                num10 |= 8L;
            }
            else if (num3 < 0 && (this.tag_typ_flg & 65536) != 0)
            {
                num10 |= 1L;
            }
            if (num10 != 0L)
            {
                this.gameLibWork.joyTrg |= num10;
                this.gameLibWork.joyAddTrg |= num10;
                this.gameLibWork.joyNowTrg |= num10;
                this.icade_joy_mem |= num10;
                this.icade_page_over = 1;
                this.icade_page_over_x = this.check_dim_key_csr_x;
                this.icade_page_over_y = this.check_dim_key_csr_y;
                num9 = 0;
            }
        }
        // The selection is updated only when the cell changed and dim_key_flg is set.
        // dim_key_move_ctrl calls this method before it clears dim_key_flg.
        if (num != this.check_dim_key_csr_x || num2 != this.check_dim_key_csr_y)
        {
            if (this.dim_key_flg != 0)
            {
                this.icade_csr_move_num_set(this.check_dim_key_csr_x, this.check_dim_key_csr_y, num9);
                return;
            }
        }
    }

    /// <summary>
    /// Rebuilds check_key_dim_tbl, a grid of up to 10 columns of sys_button_key indices. It visits
    /// eligible buttons in chk_dim_near_idx order, by position divided by 4, row first and then
    /// column. A new row starts whenever the divided y grows, and unused cells of each row become
    /// -1. It then applies any pending cursor jump to the button numbered check_dim_key_csr_num.
    /// </summary>
    private void check_dim_key_get()
    {
        this.check_key_dim_min_idx = -1;
        this.check_key_dim_x = (this.check_key_dim_y = 0);
        this.check_key_dim_x_max = (this.check_key_dim_y_max = 0);
        int num = 0;
        while (num == 0)
        {
            int num2 = this.chk_dim_near_idx(this.check_key_dim_min_idx);
            if (this.check_key_dim_min_idx == -1 && num2 != -1)
            {
                this.check_key_dim_sx = 0;
                this.check_key_dim_sy = 0;
                this.check_key_dim_min_idx = num2;
            }
            else if (num2 != -1)
            {
                // Positions are compared after integer division by 4: buttons at raw y 0 and raw y
                // 3 stay in one row, while a button at raw y 4 opens a new row.
                int num3 = (int)gameSystem.sys_button_key[num2, 0] / 4;
                int num4 = (int)gameSystem.sys_button_key[num2, 1] / 4;
                if (num4 > this.check_key_dim_min_y)
                {
                    // Before a new row opens, the unused columns of the current row are set to -1,
                    // so indices from an earlier build cannot be reached.
                    for (int i = this.check_key_dim_x; i < 10; i++)
                    {
                        this.check_key_dim_tbl[i][this.check_key_dim_y] = -1;
                    }
                    this.check_key_dim_y++;
                    this.check_key_dim_y_max = this.check_key_dim_y;
                    if (this.check_key_dim_x_max < this.check_key_dim_x)
                    {
                        this.check_key_dim_x_max = this.check_key_dim_x;
                    }
                    this.check_key_dim_x = 0;
                }
                this.check_key_dim_min_idx = num2;
            }
            else
            {
                num = 1;
            }
            if (num == 0 && this.check_key_dim_min_idx != -1)
            {
                this.check_key_dim_tbl[this.check_key_dim_x][this.check_key_dim_y] = this.check_key_dim_min_idx;
                this.check_key_dim_min_x = (int)gameSystem.sys_button_key[this.check_key_dim_min_idx, 0] / 4;
                this.check_key_dim_min_y = (int)gameSystem.sys_button_key[this.check_key_dim_min_idx, 1] / 4;
                this.check_key_dim_x++;
            }
        }
        // The last row is closed only if it received a button. With no eligible buttons the row
        // count stays 0, and dim_key_csr_move then does nothing.
        if (this.check_key_dim_x > 0)
        {
            for (int j = this.check_key_dim_x; j < 10; j++)
            {
                this.check_key_dim_tbl[j][this.check_key_dim_y] = -1;
            }
            this.check_key_dim_y++;
            this.check_key_dim_y_max = this.check_key_dim_y;
            if (this.check_key_dim_x_max < this.check_key_dim_x)
            {
                this.check_key_dim_x_max = this.check_key_dim_x;
            }
        }
        // check_dim_key_csr_num_chg_wait delays the jump. A positive value counts down once per
        // call, so 3 applies the jump on the fourth call. A negative value waits until the grid
        // has at least one row and one column. If no cell holds the requested number, the cursor
        // goes to (0,0). In both cases the request is cleared.
        if (this.check_dim_key_csr_num != -1)
        {
            if (this.check_dim_key_csr_num_chg_wait < 0 && this.check_key_dim_x_max > 0 && this.check_key_dim_y_max > 0)
            {
                this.check_dim_key_csr_num_chg_wait = 0;
            }
            if (this.check_dim_key_csr_num_chg_wait == 0)
            {
                if (this.check_key_dim_x_max > 0 && this.check_key_dim_y_max > 0)
                {
                    int num5;
                    int num6;
                    int num7 = num6 = (num5 = 0);
                    for (int k = 0; k < this.check_key_dim_y_max; k++)
                    {
                        for (int l = 0; l < this.check_key_dim_x_max; l++)
                        {
                            this.check_key_dim_min_idx = this.check_key_dim_tbl[l][k];
                            if (this.check_key_dim_min_idx != -1)
                            {
                                int num8 = (int)gameSystem.sys_button_key[this.check_key_dim_min_idx, 11];
                                if (num8 == this.check_dim_key_csr_num)
                                {
                                    num6 = l;
                                    num5 = k;
                                    num7 = 1;
                                    break;
                                }
                            }
                        }
                        if (num7 != 0)
                        {
                            break;
                        }
                    }
                    this.check_dim_key_csr_x = num6;
                    this.check_dim_key_csr_y = num5;
                }
                else
                {
                    this.check_dim_key_csr_x = (this.check_dim_key_csr_y = 0);
                }
                this.check_dim_key_csr_num = -1;
                return;
            }
            if (this.check_dim_key_csr_num_chg_wait > 0)
            {
                this.check_dim_key_csr_num_chg_wait--;
            }
        }
    }

    /// <summary>
    /// Returns the eligible button (column 11 is 10 or 14..44) with the smallest key row*40 +
    /// column, both divided by 4, that is strictly greater than the key of idx; it returns -1 if
    /// there is none. An idx of -1 admits every key. When buttons share a key, the lowest index
    /// wins and the others are skipped, because the next call needs a strictly greater key.
    /// </summary>
    private int chk_dim_near_idx(int idx)
    {
        int num = 9999999;
        int num3;
        int num4;
        num3 = (num4 = 0);
        int num5 = -1;
        if (idx != -1)
        {
            num3 = (int)gameSystem.sys_button_key[idx, 0] / 4;
            num4 = (int)gameSystem.sys_button_key[idx, 1] / 4;
            idx = num4 * 40 + num3;
        }
        for (int i = 0; i < KEY_ALL_WORK_IDX; i++)
        {
            if (gameSystem.sys_button_key[i, 11] != -1L)
            {
                int num6 = (int)gameSystem.sys_button_key[i, 11];
                if (num6 == 10 || (num6 >= 14 && num6 <= 44))
                {
                    num3 = (int)gameSystem.sys_button_key[i, 0] / 4;
                    num4 = (int)gameSystem.sys_button_key[i, 1] / 4;
                    int num7 = num4 * 40 + num3;
                    if (num7 < num && num7 > idx)
                    {
                        num = num7;
                        num5 = i;
                    }
                }
            }
        }
        return num5;
    }

    /// <summary>
    /// Restores each active button's rectangle (columns 0–3) from columns 4–7. It then runs 8
    /// passes in which every active button tries to grow by one unit on each side. A step is kept
    /// only if the grown rectangle overlaps no other active button whose column 2 is not 5. Lower
    /// indices grow first within each pass. Example: two buttons facing each other across a
    /// horizontal gap of 10 close it by 2 per pass and meet after 5 passes; a gap of 20 leaves 4
    /// after 8 passes.
    /// </summary>
    private void sys_key_resize()
    {
        for (int i = 0; i < KEY_ALL_WORK_IDX; i++)
        {
            int num = (int)gameSystem.sys_button_key[i, 10];
            if (num != -1)
            {
                gameSystem.sys_button_key[i, 0] = gameSystem.sys_button_key[i, 4];
                gameSystem.sys_button_key[i, 1] = gameSystem.sys_button_key[i, 5];
                gameSystem.sys_button_key[i, 2] = gameSystem.sys_button_key[i, 6];
                gameSystem.sys_button_key[i, 3] = gameSystem.sys_button_key[i, 7];
            }
        }
        for (int j = 0; j < 8; j++)
        {
            for (int k = 0; k < KEY_ALL_WORK_IDX; k++)
            {
                int num2 = (int)gameSystem.sys_button_key[k, 10];
                if (num2 != -1)
                {
                    for (int l = 0; l < 4; l++)
                    {
                        int num3 = (int)gameSystem.sys_button_key[k, 0];
                        int num4 = (int)gameSystem.sys_button_key[k, 1];
                        int num5 = (int)gameSystem.sys_button_key[k, 0] + (int)gameSystem.sys_button_key[k, 2];
                        int num6 = (int)gameSystem.sys_button_key[k, 1] + (int)gameSystem.sys_button_key[k, 3];
                        bool flag = false;
                        switch (l)
                        {
                            case 0:
                                num3--;
                                break;
                            case 1:
                                num4--;
                                break;
                            case 2:
                                num5++;
                                break;
                            case 3:
                                num6++;
                                break;
                        }
                        for (int m = 0; m < KEY_ALL_WORK_IDX; m++)
                        {
                            int num7 = (int)gameSystem.sys_button_key[m, 10];
                            int num8 = (int)gameSystem.sys_button_key[m, 2];
                            if (num7 != -1 && k != m && num8 != 5)
                            {
                                int num9 = (int)gameSystem.sys_button_key[m, 0];
                                int num10 = (int)gameSystem.sys_button_key[m, 1];
                                int num11 = (int)gameSystem.sys_button_key[m, 0] + (int)gameSystem.sys_button_key[m, 2];
                                int num12 = (int)gameSystem.sys_button_key[m, 1] + (int)gameSystem.sys_button_key[m, 3];
                                // The overlap test is half-open, so edges may touch but not cross.
                                if (num3 < num11 && num5 > num9 && num4 < num12 && num6 > num10)
                                {
                                    flag = true;
                                    break;
                                }
                            }
                        }
                        if (!flag)
                        {
                            gameSystem.sys_button_key[k, 0] = (long)num3;
                            gameSystem.sys_button_key[k, 1] = (long)num4;
                            gameSystem.sys_button_key[k, 2] = (long)(num5 - num3);
                            gameSystem.sys_button_key[k, 3] = (long)(num6 - num4);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Hit-tests the point (x, y) against the grown rectangles of active buttons. Actions outside
    /// 1–3 return at once. A hit on a button whose column 2 is 1 sets selNum to its column-10
    /// value. Unless icade_not_flip_flg is set, the hit's bit (1 &lt;&lt; column 11) goes to
    /// icade_joy_mem. While icade_btn_on_cnt is positive it also goes to joy and joyAdd, and for
    /// action 1 to the trigger masks and menu_select_flg. Once a bit has been added, a hit on a
    /// button whose column 2 is 5 stops the scan.
    /// </summary>
    private void sys_key_chk(int x, int y, int action)
    {
        int num = 0;
        gameSystem.GameLib gameLib = this.gameLibWork;
        if (action != 1 && action != 2 && action != 3)
        {
            return;
        }
        this.sys_key_resize();
        for (int i = 0; i < KEY_ALL_WORK_IDX; i++)
        {
            int num2 = (int)gameSystem.sys_button_key[i, 10];
            if (num2 != -1)
            {
                if (x >= (int)gameSystem.sys_button_key[i, 0] && x < (int)gameSystem.sys_button_key[i, 0] + (int)gameSystem.sys_button_key[i, 2] && y >= (int)gameSystem.sys_button_key[i, 1] && y < (int)gameSystem.sys_button_key[i, 1] + (int)gameSystem.sys_button_key[i, 3] && (action == 1 || action == 3))
                {
                    bool flag = false;
                    int num3 = (int)gameSystem.sys_button_key[i, 2];
                    if (num3 == 1)
                    {
                        gameLib.selNum = (shared_data._selNum = num2);
                    }
                    flag = true;
                    if (num > 0 && gameSystem.sys_button_key[i, 2] == 5L)
                    {
                        break;
                    }
                    if (flag && this.icade_not_flip_flg == 0)
                    {
                        long num4 = 1L << (int)gameSystem.sys_button_key[i, 11];
                        if (this.icade_btn_on_cnt > 0)
                        {
                            this.gameLibWork.joy |= num4;
                            this.gameLibWork.joyAdd |= num4;
                            if (action == 1)
                            {
                                this.gameLibWork.joyTrg |= num4;
                                this.gameLibWork.joyAddTrg |= num4;
                                this.gameLibWork.joyNowTrg |= num4;
                                shared_data.menu_select_flg = 1;
                            }
                            num++;
                        }
                        this.icade_joy_mem |= num4;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Ages active buttons: column 14 drops by one per call, and at 0 or below the button is
    /// deactivated (column 10 = -1). Example: a value of 3 keeps a button active for two calls and
    /// deactivates it on the third.
    /// </summary>
    private void sys_key_time_chk()
    {
        for (int i = 0; i < KEY_ALL_WORK_IDX; i++)
        {
            int num = (int)gameSystem.sys_button_key[i, 10];
            if (num != -1)
            {
                gameSystem.sys_button_key[i, 14] -= 1L;
                if (gameSystem.sys_button_key[i, 14] <= 0L)
                {
                    gameSystem.sys_button_key[i, 10] = -1L;
                }
            }
        }
    }

    /// <summary>
    /// Records a request for the next dim_key_move_ctrl, which clears both flags at its end. Tag 1
    /// sets dim_key_flg, and any nonzero tag sets bit 1 &lt;&lt; tag in tag_typ_flg (tag 7 gives
    /// 128, up to tag 16 giving 65536). C# masks an int shift count to 5 bits, so tag 32 would set
    /// bit 0.
    /// </summary>
    private void sys_key_req_num_tag(int num, int tag)
    {
        if (tag == 1)
        {
            this.dim_key_flg = 1;
        }
        if (tag != 0)
        {
            this.tag_typ_flg |= 1 << tag;
        }
        this.sys_key_req_num = num;
        this.sys_key_req_tag = tag;
    }

    /// <summary>
    /// Writes the default button assignment into save slots 102–108. The -1 entry only ends the
    /// loop, so seven values are stored.
    /// </summary>
    private void icade_btn_data_init()
    {
        gameSystem.GameLib gameLib = this.gameLibWork;
        short[] array = new short[] { 9, 11, 4, 8, 10, 7, 5, -1 };
        for (int i = 0; array[i] != -1; i++)
        {
            this.gameLibWork.sys_save[102 + i] = (sbyte)array[i];
        }
    }

    /// <summary>
    /// Returns true when any of save slots 102–108 holds 0.
    /// </summary>
    private bool icade_btn_data_init_chk()
    {
        bool result = false;
        if (this.gameLibWork.sys_save[102] == 0)
        {
            result = true;
        }
        else
        {
            for (int i = 102; i <= 108; i++)
            {
                if (this.gameLibWork.sys_save[i] == 0)
                {
                    result = true;
                    break;
                }
            }
        }
        return result;
    }

    /// <summary>
    /// The grid is rebuilt before input is handled, so cursor moves and presses in this call use
    /// the current button layout.
    /// </summary>
    private void icade_key_ctrl()
    {
        this.check_dim_key_get();
        this.dim_key_move_ctrl();
    }

    private void icase_joy_act_clr()
    {
        for (int i = 0; i < 8; i++)
        {
            this.icade_joy_act[i] = 0;
        }
    }

    /// <summary>
    /// Maps a key code to a button through two lookups. A -1 from the first lookup means nothing is
    /// requested.
    /// </summary>
    private void xplay_btn_act_req(int keyCode, int type)
    {
        int num = this.icade_key_code_tbl_idx_get(keyCode);
        if (num != -1)
        {
            int idx = this.icade_key_code_idx_get(num);
            this.icase_joy_act_req_set(idx, type);
        }
    }

    /// <summary>
    /// idx is a save slot from 102 to 108 whose stored value is a button index, as written by
    /// icade_btn_data_init. Other values of idx are ignored.
    /// </summary>
    private void icase_joy_act_req(int idx, int type)
    {
        if (idx >= 102 && idx <= 108)
        {
            int idx2 = (int)this.gameLibWork.sys_save[idx];
            this.icase_joy_act_req_set(idx2, type);
        }
    }

    /// <summary>
    /// Only buttons 4–7 marked in icade_joy_act_chk accept a request. type + 1 is stored, so 0
    /// keeps meaning that no request was made.
    /// </summary>
    private void icase_joy_act_req_set(int idx, int type)
    {
        if (idx >= 4 && idx < 8 && this.icade_joy_act_chk[idx] != 0)
        {
            this.icade_joy_act[idx] = (sbyte)(type + 1);
        }
    }

    /// <summary>
    /// Returns the data for button idx from its icade_joy_tbl row. A button with icade_joy_act_chk
    /// set reports only when an action was requested, using the table column given by the stored
    /// value minus 1. Any other button always reports column 0.
    /// </summary>
    private long icase_joy_act_chk(int idx)
    {
        long num = 0L;
        int num2 = (int)this.icade_joy_data_idx[idx];
        if (this.icade_joy_act_chk[idx] != 0)
        {
            int num3 = (int)this.icade_joy_act[idx];
            if (num3 > 0)
            {
                num = (long)this.icade_joy_tbl[num2][num3 - 1];
            }
        }
        else
        {
            num = (long)this.icade_joy_tbl[num2][0];
        }
        return num;
    }

    /// <summary>
    /// Buttons 0–3 use table rows 0–3 and always report. Each button i from 4 to 7 is looked up
    /// among save slots 102–108; if slot 102 + n holds i, the button uses row 4 + n and is
    /// action-driven when n is 3 or more. Example: sys_save[105] == 5 gives button 5 row 7 and
    /// action mode. A button found in no slot keeps its earlier settings.
    /// </summary>
    private void icade_joy_data_work_set()
    {
        gameSystem.GameLib gameLib = this.gameLibWork;
        sbyte[] array = new sbyte[]
        {
            0,
            0,
            0,
            1,
            1,
            1,
            1
        };
        this.icade_joy_data_idx[0] = 0;
        this.icade_joy_data_idx[1] = 1;
        this.icade_joy_data_idx[2] = 2;
        this.icade_joy_data_idx[3] = 3;
        this.icade_joy_act_chk[0] = 0;
        this.icade_joy_act_chk[1] = 0;
        this.icade_joy_act_chk[2] = 0;
        this.icade_joy_act_chk[3] = 0;
        for (int i = 4; i < 8; i++)
        {
            int num = -1;
            for (int j = 102; j <= 108; j++)
            {
                if ((int)this.gameLibWork.sys_save[j] == i)
                {
                    num = j;
                    break;
                }
            }
            if (num != -1)
            {
                int num2 = num - 102;
                this.icade_joy_data_idx[i] = (sbyte)(4 + num2);
                this.icade_joy_act_chk[i] = array[num2];
            }
        }
        this.icase_joy_act_clr();
    }

    private long icade_joy_data_get(int btnNum)
    {
        this.code_escape_on = (this.code_menu_on = false);
        // A btnNum below 8 selects one button, and 8 or more selects all eight; the 4095 mask
        // covers bits 0–11, but the loop checks only 0–7. Only buttons marked in
        // icade_button_selected contribute.
        if (btnNum < 0 || this.icade_not_flip_flg != 0)
        {
            return 0L;
        }
        int num;
        if (btnNum >= 8)
        {
            num = 4095;
        }
        else
        {
            num = 1 << btnNum;
        }
        long num2 = 0L;
        for (int i = 0; i < 8; i++)
        {
            if ((num & 1 << i) != 0 && this.icade_button_selected[i])
            {
                long num3 = this.icase_joy_act_chk(i);
                // Table values -2 and -3 are not bits. They set code_escape_on or code_menu_on,
                // which this method clears on entry.
                if (num3 == -2L)
                {
                    this.code_escape_on = true;
                }
                else if (num3 == -3L)
                {
                    this.code_menu_on = true;
                }
                else if (num3 != 0L)
                {
                    num2 |= num3;
                }
            }
        }
        return num2;
    }

    /// <summary>
    /// Linear search for the first active button (column 11 not -1) whose column typ equals dat, or
    /// -1 if none matches.
    /// </summary>
    private int sys_button_key_idx_get(int typ, int dat)
    {
        int result = -1;
        for (int i = 0; i < KEY_ALL_WORK_IDX; i++)
        {
            if (gameSystem.sys_button_key[i, 11] != -1L && (int)gameSystem.sys_button_key[i, typ] == dat)
            {
                result = i;
                break;
            }
        }
        return result;
    }

    /// <summary>
    /// Tag 0, no match, or a column-11 value of 0 all yield 0, so bit 0 is never produced here.
    /// </summary>
    private long dim_key_tag_joy_get(int tag)
    {
        long num = 0L;
        if (tag != 0)
        {
            int num2 = this.sys_button_key_idx_get(2, tag);
            if (num2 != -1)
            {
                int num3 = (int)gameSystem.sys_button_key[num2, 11];
                if (num3 != 0)
                {
                    num = 1L << num3;
                }
            }
        }
        return num;
    }

    /// <summary>
    /// Two independent pairs each contribute at most one button. In the first pair, flag 128 (if
    /// button 0 is selected) looks up tag 7, and otherwise flag 256 (button 2) looks up tag 9. In
    /// the second pair, flag 512 (button 3) looks up tag 10, and otherwise flag 1024 (button 1)
    /// looks up tag 8. Passing 1920 asks for all four, so each pair falls back to its second flag
    /// only when the first flag's button is not selected.
    /// </summary>
    private long dim_key_tag_dir_btn_get(int tagFlg)
    {
        long num = 0L;
        int tag = 0;
        if ((tagFlg & 128) != 0 && this.icade_button_selected[0])
        {
            tag = 7;
        }
        else if ((tagFlg & 256) != 0 && this.icade_button_selected[2])
        {
            tag = 9;
        }
        num |= this.dim_key_tag_joy_get(tag);
        tag = 0;
        if ((tagFlg & 512) != 0 && this.icade_button_selected[3])
        {
            tag = 10;
        }
        else if ((tagFlg & 1024) != 0 && this.icade_button_selected[1])
        {
            tag = 8;
        }
        num |= this.dim_key_tag_joy_get(tag);
        return num;
    }

    /// <summary>
    /// Returns the column-10 value of the button in cell (x, y), or -1 for an empty cell.
    /// </summary>
    private int icade_pos_num_get(int x, int y)
    {
        gameSystem.GameLib gameLib = this.gameLibWork;
        int num = this.check_key_dim_tbl[x][y];
        int result = -1;
        if (num != -1)
        {
            result = (int)gameSystem.sys_button_key[num, 10];
        }
        return result;
    }

    /// <summary>
    /// Selection changes only for a cell whose value is 0 or more, and the sound request is made
    /// only when snd is nonzero. dim_key_csr_move passes 0 when it has emitted a page bit.
    /// </summary>
    private void icade_csr_move_num_set(int x, int y, int snd)
    {
        gameSystem.GameLib gameLib = this.gameLibWork;
        int num = this.icade_pos_num_get(x, y);
        if (num >= 0)
        {
            gameLib.selNum = (shared_data._selNum = num);
            if (snd != 0)
            {
                this.snd_req_sub(gameLib, 8, 1);
            }
        }
    }
}
