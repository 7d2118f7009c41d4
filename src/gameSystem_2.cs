/*
 * Translates keyboard, analog and pad input into presses and releases of twelve virtual buttons,
 * and drives menu cursors and button-remapping options from those presses. Each frame,
 * icade_key_event_chk scans icade_key_code_tbl for the first row whose key event fired and turns
 * it into icade_buttonDown or icade_buttonUp. Both go through icade_setState, which records held
 * state and type bits per button and sets the sys_key and sys_menu cursor fields that menu code
 * reads. icade_opt_chk later consumes the pending icade_btn_num_trg and icade_opt_chg_btn values
 * against caller-supplied option tables and writes remapped buttons back into sys_save. The
 * remaining helpers return time-driven animation values and select localized skill names.
 */
using UnityEngine;

public partial class gameSystem
{
	/// <summary>
	/// Held state per virtual button id 0..11, indexed by the id that icade_setState derives from a
	/// single-bit button mask.
	/// </summary>
	private bool[] icade_button_selected = new bool[12];
	/// <summary>
	/// Per button, the OR of 1 &lt;&lt; icade_button_type_now for every press that reached it,
	/// cleared to 0 on release; icade_key_err_release_chk tests these bits.
	/// </summary>
	private short[] icade_button_type = new short[12];

    /// <summary>
    /// Row layout as read below: [0] key code, with -1 ending the table; [1] 0 for press, 1 for
    /// release; [2] button id, or a sys_save index when bit 0x1000 is set; [3] 0 to fire on key
    /// down, otherwise on key up; [4] type bit number.
    /// </summary>
    static short[][] icade_key_code_tbl = { new short[] { -1, 0, 0, 0, 0 } };

    /// <summary>
    /// Rows of the option tables are indexed by check_dim_key_csr_y: idx_cnt_tbl holds each row's
    /// column count, syssave_idx_tbl its sys_save slot (0 ends the list), and typ_tbl its kind (1
    /// marks a remappable button row).
    /// </summary>
    private void icade_opt_chk(sbyte[] idx_cnt_tbl, sbyte[] syssave_idx_tbl, sbyte[] typ_tbl)
    {
        if (icade_btn_num_trg != -1)
        {
            // Trigger 1 wraps the cursor from column 0 to the last column, and trigger 3 wraps it
            // from the last column to 0. Otherwise the move call runs with the unchanged x, and
            // the wrap branches skip that call.
            if (icade_btn_num_trg == 1)
            {
                if (check_dim_key_csr_x == 0)
                {
                    check_dim_key_csr_x = (int)(idx_cnt_tbl[check_dim_key_csr_y] - 1);
                }
                else
                {
                    icade_csr_move_num_set(check_dim_key_csr_x, check_dim_key_csr_y, 0);
                }
            }
            else if (icade_btn_num_trg == 3)
            {
                if (check_dim_key_csr_x == (idx_cnt_tbl[check_dim_key_csr_y] - 1))
                {
                    check_dim_key_csr_x = 0;
                }
                else
                {
                    icade_csr_move_num_set(check_dim_key_csr_x, check_dim_key_csr_y, 0);
                }
            }
            // Triggers 0 and 2 reload x from the saved value of the current row, except on type-1
            // rows, where x resets to 0.
            if (icade_btn_num_trg == 0 || icade_btn_num_trg == 2)
            {
                int sys_save_idx;
                GameLib g = gameLibWork;
                sbyte btzsflg = 0;
                if (typ_tbl != null)
                {
                    btzsflg = (sbyte)typ_tbl[check_dim_key_csr_y];
                }
                sys_save_idx = (int)syssave_idx_tbl[check_dim_key_csr_y];
                if (btzsflg != 1)
                {
                    check_dim_key_csr_x = gameLibWork.sys_save[sys_save_idx];
                }
                else
                {
                    check_dim_key_csr_x = 0;
                }
                icade_csr_move_num_set(check_dim_key_csr_x, check_dim_key_csr_y, 0);
            }
            // Cleared at the end so each trigger is handled in only one call.
            icade_btn_num_trg = -1;
        }
        if (icade_opt_chg_btn != -1)
        {
            if (typ_tbl != null)
            {
                GameLib g = gameLibWork;
                int i = 0;
                int n = 0, n2 = 0;
                // Finds the row holding flat item icade_opt_chg_num by summing column counts. With
                // idx_cnt_tbl {3,2,...} and number 4: row 0 spans 0..2, so n becomes 3; row 1
                // spans 3..4, and 4 < 5 stops at i = 1. The loop has no bound of its own, so the
                // number must fall inside the total count.
                while (true)
                {
                    n2 = (int)idx_cnt_tbl[i];
                    if (icade_opt_chg_num < (n + n2))
                    {
                        break;
                    }
                    n += n2;
                    ++i;
                }
                int j;
                j = i;
                {
                    int sys_save_idx;
                    int oldKeyCode;
                    
                    sys_save_idx = (int)syssave_idx_tbl[j];
                    oldKeyCode = (int)gameLibWork.sys_save[sys_save_idx];
                    // A new button equal to the row's current one changes nothing.
                    if (oldKeyCode != icade_opt_chg_btn)
                    {
                        i = 0;
                        // Finds other type-1 rows already holding the new button and swaps their
                        // values: that row takes row j's old button, and row j takes the new one,
                        // so no two such rows share a button. The sound, save and joy refresh run
                        // once per swap.
                        while (syssave_idx_tbl[i] != 0)
                        {
                            if (j != i)
                            {
                                if (typ_tbl[i] == 1)
                                {
                                   
                                    int n5 = (int)syssave_idx_tbl[i];
                                    int n6 = (int)gameLibWork.sys_save[n5];
                                    if (n6 == icade_opt_chg_btn)
                                    {
										gameLibWork.sys_save[n5] = (sbyte)oldKeyCode;
                                        gameLibWork.sys_save[sys_save_idx] = (sbyte)icade_opt_chg_btn;
                                        snd_req_sub(g, KEY_DIR_9, 1);
                                        data_idx_save(g, gameLibWork.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
                                        icade_joy_data_work_set();
                                    }
                                }
                            }
                            ++i;
                        }
                    }
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Cycles a 12-step value ramp by frame time. The loop counts entries before the -1 end marker
    /// (12), so sysTim 14 gives index 2, which returns 102.
    /// </summary>
    int icade_csr_zoom_get()
    {
        int[] array = new int[]
		{
			100, 101, 102, 103, 104, 105, 
			105, 104, 103, 102, 101, 100, 
			-1
		};
        GameLib g = gameLibWork;
        int i = 0;
        while (array[i] != -1)
        {
            ++i;
        }
        return array[g.sysTim % i];
    }

    int icade_col_par_get()
    {
        return icade_col_par_get_sub(2, gameLibWork.sysTim);
    }

    /// <summary>
    /// Counts the 10 entries before -1 and steps one entry every wait ticks. With wait 2 and time
    /// 25, 25 / 2 = 12 and 12 % 10 = 2, which returns 75.
    /// </summary>
    int icade_col_par_get_sub(int wait, int time)
    {
        int[] array = new int[]
		{
			100, 87, 75, 62, KEY_DIR_ANA_ALL, KEY_DIR_ANA_ALL, 
			62, 75, 87, 100, -1
		};
        GameLib g = gameLibWork;
        int i = 0;
        while (array[i] != -1)
        {
            ++i;
        }
        return array[time / wait % i];
    }

    /// <summary>
    /// Same counted-cycle scheme as icade_col_par_get_sub, with wait fixed at 1 over 10 entries, so
    /// sysTim 13 returns the entry at index 3.
    /// </summary>
    int icade_fnt_col_get()
    {
        int[] array = new int[]
		{
			16777215, 14737632, 12632256, 10526880, 8421504, 8421504, 
			10526880, 12632256, 14737632, 16777215, -1
		};
        GameLib g = gameLibWork;
        int i = 0;
        while (array[i] != -1)
        {
            ++i;
        }
        return array[g.sysTim % i];
    }

    /// <summary>
    /// Only ids 0..3 are checked; icade_setState treats these as the four cursor-direction buttons.
    /// </summary>
    private bool icade_move_key_on()
    {
        bool key_on = false;
        for (int i = 0; i <= 3; i++)
        {
            if (icade_button_selected[i])
            {
                key_on = true;
                break;
            }
        }
        return key_on;
    }

    void icade_key_csr_init()
    {
        shared_data._selNum = -1;
    }

    /// <summary>
    /// Lazily seeds the selection with csr while it is still -1 after icade_key_csr_init. A later
    /// call returns the stored value and ignores csr.
    /// </summary>
    int icade_key_csr_get(int csr)
    {
        if (shared_data._selNum == -1)
        {
            icade_key_csr_set(csr);
        }
        return shared_data._selNum;
    }

    void icade_key_csr_set(int csr)
    {
        shared_data._selNum = csr;
        check_dem_key_csr_pos_set(csr, -1);
    }



    /// <summary>
    /// icade_button_type_now starts at -1, so no type bits are recorded until icade_key_event_chk
    /// assigns a type from a table row.
    /// </summary>
    void icade_init()
    {
        int i;
        for (i = 0; i < 12; ++i)
        {
            icade_button_selected[i] = false;
            icade_button_type[i] = 0;
        }

        dim_key_reset();
        
        code_escape_on = code_menu_on = false;
        icade_button_type_now = -1;
        
        icade_btn_on_cnt = 0;
        icade_joy_mem = 0;
    }

    /// <summary>
    /// Only the twelve single-bit masks 0x1..0x800 map to an id. Zero, multi-bit or higher masks
    /// leave id at -1 and are ignored, as is every event while icade_active is false.
    /// </summary>
    void icade_setState(bool state, int button)
    {
        int id = -1;

        switch (button)
        {
            case 0x00000001: id = 0; break;
            case 0x00000002: id = 1; break;
            case 0x00000004: id = 2; break;
            case 0x00000008: id = 3; break;
            case 0x00000010: id = 4; break;
            case 0x00000020: id = 5; break;
            case 0x00000040: id = 6; break;
            case 0x00000080: id = 7; break;
            case 0x00000100: id = 8; break;
            case 0x00000200: id = 9; break;
            case 0x00000400: id = 10; break;
            case 0x00000800: id = 11; break;
        }

        if (id >= 0 && icade_active)
        {
            if (icade_button_type_now != -1)
            {
                if (state)
                {
                    icade_button_type[id] |= (short)(1 << icade_button_type_now);
                }
                else
                {
                    icade_button_type[id] = 0;
                }
            }

            // Only state changes act, so a repeated down or up for the same button is ignored
            // apart from the type-bit update above.
            if (icade_button_selected[id] != state)
            {
                icade_button_selected[id] = state;
                
                // A press registers only when sys_key_flg is 0. It sets flag 1 with a wait of 8,
                // and ids 0..3 set cursor deltas: 0 gives y -1, 2 gives y +1, 3 gives x -1 and 1
                // gives x +1. For ids 4 and up, select becomes 1 only when the id equals the
                // button saved in sys_save[102].
                if (state && sys_key_flg == 0)
                {
                    sys_key_flg = 1;
                    sys_key_wait = 8;
                    icade_btn_num = id;
                    if (id >= 4)
                    {
                        GameLib g = gameLibWork;
                        if (id == gameLibWork.sys_save[102])
                        {
                            sys_menu_csr_select = 1;
                        }
                    }
                    else
                    {
                        switch (id)
                        {
                            case 0:
                                sys_menu_csr_add_x = 0;
                                sys_menu_csr_add_y = -1;
                                break;
                            case 2:
                                sys_menu_csr_add_x = 0;
                                sys_menu_csr_add_y = 1;
                                break;
                            case 3:
                                sys_menu_csr_add_x = -1;
                                sys_menu_csr_add_y = 0;
                                break;
                            case 1:
                                sys_menu_csr_add_x = 1;
                                sys_menu_csr_add_y = 0;
                                break;
                        }
                    }
                }
                else
                {
                    // Reached on any release, and also on a press while sys_key_flg is nonzero;
                    // both move a nonzero flag to 3. For ids 4 and up, a select value of 2 becomes
                    // -1, and any other value becomes 0.
                    if (sys_key_flg != 0)
                    {                        
                        sys_key_flg = 3;
                    }
                    if (id >= 4)
                    {
                        if (sys_menu_csr_select == 2)
                        {
                            sys_menu_csr_select = -1;
                        }
                        else
                        {
                            sys_menu_csr_select = 0;
                        }
                    }
                }
            }
        }
    }

    void icade_buttonDown(int button)
    {
        icade_setState(true, button);
    }

    void icade_buttonUp(int button)
    {
        icade_setState(false, button);
    }

    /// <summary>
    /// Linear search on column 0 up to the -1 row; returns the first matching row, or -1 if none
    /// matches.
    /// </summary>
    int icade_key_code_tbl_idx_get(int keyCode)
    {
        int i, idx = -1;
        for (i = 0; icade_key_code_tbl[i][0] != -1; ++i)
        {
            if (icade_key_code_tbl[i][0] == keyCode)
            {
                idx = i;
                break;
            }
        }
        return idx;
    }

    /// <summary>
    /// Codes 4..23 and 34..40 map to fixed keys. Codes 24..27 test bits 1, 64, 8 and 128 of the
    /// analog trigger mask. Codes 28..33 map to pad indices out of order (28→4, 31→5, 29→6, 30→7,
    /// 32→9, 33→8). Unlisted codes return false.
    /// </summary>
    bool key_code_event_down_chk(int code)
    {
        bool ret = false;
        switch (code)
        {
            case 4: ret = Input.GetKeyDown(KeyCode.Y); break;
            case 5: ret = Input.GetKeyDown(KeyCode.H); break;
            case 6: ret = Input.GetKeyDown(KeyCode.U); break;
            case 7: ret = Input.GetKeyDown(KeyCode.J); break;
            case 8: ret = Input.GetKeyDown(KeyCode.I); break;
            case 9: ret = Input.GetKeyDown(KeyCode.K); break;
            case 10: ret = Input.GetKeyDown(KeyCode.O); break;
            case 11: ret = Input.GetKeyDown(KeyCode.L); break;
            case 16: ret = Input.GetKeyDown(KeyCode.T); break;
            case 17: ret = Input.GetKeyDown(KeyCode.R); break;
            case 18: ret = Input.GetKeyDown(KeyCode.F); break;
            case 19: ret = Input.GetKeyDown(KeyCode.N); break;
            case 20: ret = Input.GetKeyDown(KeyCode.M); break;
            case 21: ret = Input.GetKeyDown(KeyCode.P); break;
            case 22: ret = Input.GetKeyDown(KeyCode.G); break;
            case 23: ret = Input.GetKeyDown(KeyCode.V); break;
            case 24: if ((chk_real_ana_key_trg & 1) != 0) { ret = true; } break;
            case 25: if ((chk_real_ana_key_trg & 64) != 0) { ret = true; } break;
            case 26: if ((chk_real_ana_key_trg & 8) != 0) { ret = true; } break;
            case 27: if ((chk_real_ana_key_trg & 128) != 0) { ret = true; } break;
            case 28: ret = Input_GetButtonDown(4); break;
            case 31: ret = Input_GetButtonDown(5); break;
            case 29: ret = Input_GetButtonDown(6); break;
            case 30: ret = Input_GetButtonDown(7); break;
            case 32: ret = Input_GetButtonDown(9); break;
            case 33: ret = Input_GetButtonDown(8); break;
            case 34: ret = Input.GetKeyDown(KeyCode.Return); break;
            case 35: ret = Input.GetKeyDown(KeyCode.F1); break;
            case 36: ret = Input.GetKeyDown(KeyCode.F2); break;
            case 37: ret = Input.GetKeyDown(KeyCode.F3); break;
            case 38: ret = Input.GetKeyDown(KeyCode.F4); break;
            case 39: ret = Input.GetKeyDown(KeyCode.F5); break;
            case 40: ret = Input.GetKeyDown(KeyCode.F6); break;
        }
        return ret;
    }

    /// <summary>
    /// Same code mapping as the down check. Analog codes count as released when the bit was set in
    /// chk_real_ana_key_old and is clear in chk_real_ana_key.
    /// </summary>
    bool key_code_event_up_chk(int code)
    {
        bool ret = false;
        switch (code)
        {
            case 4: ret = Input.GetKeyUp(KeyCode.Y); break;
            case 5: ret = Input.GetKeyUp(KeyCode.H); break;
            case 6: ret = Input.GetKeyUp(KeyCode.U); break;
            case 7: ret = Input.GetKeyUp(KeyCode.J); break;
            case 8: ret = Input.GetKeyUp(KeyCode.I); break;
            case 9: ret = Input.GetKeyUp(KeyCode.K); break;
            case 10: ret = Input.GetKeyUp(KeyCode.O); break;
            case 11: ret = Input.GetKeyUp(KeyCode.L); break;
            case 16: ret = Input.GetKeyUp(KeyCode.T); break;
            case 17: ret = Input.GetKeyUp(KeyCode.R); break;
            case 18: ret = Input.GetKeyUp(KeyCode.F); break;
            case 19: ret = Input.GetKeyUp(KeyCode.N); break;
            case 20: ret = Input.GetKeyUp(KeyCode.M); break;
            case 21: ret = Input.GetKeyUp(KeyCode.P); break;
            case 22: ret = Input.GetKeyUp(KeyCode.G); break;
            case 23: ret = Input.GetKeyUp(KeyCode.V); break;
            case 24: if ((chk_real_ana_key_old & 1) != 0 && (chk_real_ana_key & 1) == 0) { ret = true; } break;
            case 25: if ((chk_real_ana_key_old & 64) != 0 && (chk_real_ana_key & 64) == 0) { ret = true; } break;
            case 26: if ((chk_real_ana_key_old & 8) != 0 && (chk_real_ana_key & 8) == 0) { ret = true; } break;
            case 27: if ((chk_real_ana_key_old & 128) != 0 && (chk_real_ana_key & 128) == 0) { ret = true; } break;
            case 28: ret = Input_GetButtonUp(4); break;
            case 31: ret = Input_GetButtonUp(5); break;
            case 29: ret = Input_GetButtonUp(6); break;
            case 30: ret = Input_GetButtonUp(7); break;
            case 32: ret = Input_GetButtonUp(9); break;
            case 33: ret = Input_GetButtonUp(8); break;
            case 34: ret = Input.GetKeyUp(KeyCode.Return); break;
            case 35: ret = Input.GetKeyUp(KeyCode.F1); break;
            case 36: ret = Input.GetKeyUp(KeyCode.F2); break;
            case 37: ret = Input.GetKeyUp(KeyCode.F3); break;
            case 38: ret = Input.GetKeyUp(KeyCode.F4); break;
            case 39: ret = Input.GetKeyUp(KeyCode.F5); break;
            case 40: ret = Input.GetKeyUp(KeyCode.F6); break;
        }
        return ret;
    }

    /// <summary>
    /// Held-state version of the same mapping; analog codes read the current mask chk_real_ana_key.
    /// </summary>
    bool key_code_event_now_chk(int code)
    {
        bool ret = false;
        switch (code)
        {
            case 4: ret = Input.GetKey(KeyCode.Y); break;
            case 5: ret = Input.GetKey(KeyCode.H); break;
            case 6: ret = Input.GetKey(KeyCode.U); break;
            case 7: ret = Input.GetKey(KeyCode.J); break;
            case 8: ret = Input.GetKey(KeyCode.I); break;
            case 9: ret = Input.GetKey(KeyCode.K); break;
            case 10: ret = Input.GetKey(KeyCode.O); break;
            case 11: ret = Input.GetKey(KeyCode.L); break;
            case 16: ret = Input.GetKey(KeyCode.T); break;
            case 17: ret = Input.GetKey(KeyCode.R); break;
            case 18: ret = Input.GetKey(KeyCode.F); break;
            case 19: ret = Input.GetKey(KeyCode.N); break;
            case 20: ret = Input.GetKey(KeyCode.M); break;
            case 21: ret = Input.GetKey(KeyCode.P); break;
            case 22: ret = Input.GetKey(KeyCode.G); break;
            case 23: ret = Input.GetKey(KeyCode.V); break;
            case 24: if ((chk_real_ana_key & 1) != 0) { ret = true; } break;
            case 25: if ((chk_real_ana_key & 64) != 0) { ret = true; } break;
            case 26: if ((chk_real_ana_key & 8) != 0) { ret = true; } break;
            case 27: if ((chk_real_ana_key & 128) != 0) { ret = true; } break;
            case 28: ret = Input_GetButton(4); break;
            case 31: ret = Input_GetButton(5); break;
            case 29: ret = Input_GetButton(6); break;
            case 30: ret = Input_GetButton(7); break;
            case 32: ret = Input_GetButton(9); break;
            case 33: ret = Input_GetButton(8); break;
            case 34: ret = Input.GetKey(KeyCode.Return); break;
            case 35: ret = Input.GetKey(KeyCode.F1); break;
            case 36: ret = Input.GetKey(KeyCode.F2); break;
            case 37: ret = Input.GetKey(KeyCode.F3); break;
            case 38: ret = Input.GetKey(KeyCode.F4); break;
            case 39: ret = Input.GetKey(KeyCode.F5); break;
            case 40: ret = Input.GetKey(KeyCode.F6); break;
        }
        return ret;
    }

    /// <summary>
    /// Returns the first row whose event fired this frame, testing key down when column 3 is 0 and
    /// key up otherwise. Table order therefore decides which row wins when several fire at once.
    /// </summary>
    int icade_key_idx_get()
    {
        int i, idx = -1;
        for (i = 0; icade_key_code_tbl[i][0] != -1; ++i)
        {
            if (icade_key_code_tbl[i][3] == 0)
            {
                if (key_code_event_down_chk(icade_key_code_tbl[i][0]))
                {
                    idx = i;
                    break;
                }
            }
            else if (key_code_event_up_chk(icade_key_code_tbl[i][0]))
            {
                idx = i;
                break;
            }
        }
        return idx;
    }

    /// <summary>
    /// With bit 0x1000 set, the low 12 bits select a sys_save slot that holds the button id, so
    /// 0x1000 | 102 returns sys_save[102]. Without the flag, column 2 is the id itself.
    /// </summary>
    int icade_key_code_idx_get(int id)
    {
        int chk_num = icade_key_code_tbl[id][2];
        if (((chk_num) & 0x1000) != 0)
        {
	        chk_num &= 4095;
            chk_num = (int)gameLibWork.sys_save[chk_num];
        }
        return chk_num;
    }

	/// <summary>
	/// Releases virtual buttons that are still held although no key mapped to them is down. The
	/// check covers only release-on-key-up rows whose type bit was recorded for that button. If any
	/// such row's key is still held, save_on_dir marks the button, removes it from the release set,
	/// and makes later rows for that button skip it.
	/// </summary>
	void icade_key_err_release_chk()
	{
		int i;
		int nB;
		int save_on_dir 	= 0;
		int save_on_btn_now = 0;
		for (i = 0; icade_key_code_tbl[i][0] != -1; ++i)
		{
            if (icade_key_code_tbl[i][1] == 1 && icade_key_code_tbl[i][3] == 1)
            {
				nB =  icade_key_code_idx_get(i);
				int b_typ = (int)icade_key_code_tbl[i][4];
				if (icade_button_selected[nB])
				{
					if ((icade_button_type[nB] & (1 << b_typ)) != 0)
					{
						int flg_data = 1 << nB;
						if ((save_on_dir & flg_data) == 0)
						{
							
							if (key_code_event_now_chk(icade_key_code_tbl[i][0]) == false)
							{
								// icade_button_type_now keeps the type of the last row marked for
								// release when the releases below run.
								icade_button_type_now = (short)b_typ;
								save_on_btn_now |= flg_data;
							} else {
								save_on_dir 	|=  flg_data;
								save_on_btn_now &= ~flg_data;
							}
						}											
					}
				}
			}
		}
		// Each marked bit i is sent back as the mask 1 << i, which icade_setState maps to id i
		// again.
		if (save_on_btn_now != 0)
		{
			for (i = 0; i < 12; ++i)
			{
				if ((save_on_btn_now & (1 << i)) != 0)
				{
					icade_buttonUp( 1 << i );
				}
			}
		}
	}

    /// <summary>
    /// Called per frame: handles one table event if found, otherwise looks for stuck buttons.
    /// icade_active is set only after this work, so events in the first call are ignored by
    /// icade_setState.
    /// </summary>
    public void icade_key_event_chk()
    {
        int idx = icade_key_idx_get();
        if (idx >= 0)
        {
            int chk;
            chk = icade_key_code_idx_get(idx);
            // Set before the down or up call so icade_setState records this row's type bit on the
            // button.
            icade_button_type_now = icade_key_code_tbl[idx][4];
            if (icade_key_code_tbl[idx][1] == 0)
            {
                icade_buttonDown(1 << chk);
            }
            else
            {
                icade_buttonUp(1 << chk);
            }
        }
        else
        {
			icade_key_err_release_chk();        
        }
        
        if (!icade_active)
        {
            icade_active = true;
        }
    }

    /// <summary>
    /// Chosen on every read from the static japan flag, so changing the flag switches the returned
    /// table immediately.
    /// </summary>
    public static string[] SkillList
    {
        get
        {
            return japan ? skill_name_tbl : e_skill_name_tbl;
        }
    }
}
