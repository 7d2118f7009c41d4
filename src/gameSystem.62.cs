public partial class gameSystem
{

    private short[] menu_bup_start_tbl;
    private int[] mon_zoku_icon_tbl;

    // items of the LPP shop: price in LPP, (unused), item number, items per purchase, most held
    private static short[,] kakin_item_para = { { 100, 0, 1, 1, 99 }, { 100, 0, 2, 1, 99 }, { 300, 0, 3, 1, 99 } };

    /// <summary>
    /// Draws one screen of a list as a grid of framed cells and registers each filled cell as a
    /// touch/key area. There are draw_dip_max cells, x_line per row, spaced xwh by yht, and the
    /// first cell shows list[draw_idx_sta]. draw_type selects both the greying rules and the cell
    /// contents. Each cell's frame is drawn first with a type, style and alpha that mark the
    /// current selection and any unusable entry, and the content is drawn over it. While the menu
    /// is sliding sideways (menu_pos_add_x != 0), the current page and its neighbour are drawn 640
    /// apart inside a temporary draw region.
    /// </summary>
    private void item_list_draw2(gameSystem.GameLib app, int sx, int sy, int wh, int ht, int xwh, int yht, short[] list, string[] draw_str_tbl, int draw_idx_sta, int draw_dip_max, int list_max, int x_line, int now_sel, int stop_sel, int draw_type, int option, int sys_key_st, int str_ofs = 0)
    {
        // When this is nonzero, no cell is registered through sys_key_req. It is set while a
        // submenu, dialog, shop choice or slide animation owns the input.
        int key_lock = 0;
        // Stays -1 unless a skill-type or party-type list is drawn. In those cases it is read from
        // scr_hensu[269 + show_chr] and passed to skill_use_chk.
        int chr_num = -1;
        // page_max is 1 for a still menu and 2 while sliding. page_dir becomes -1 when the
        // neighbouring page lies to the left.
        int page_max = 1;
        int page_dir = 1;
        // Item lists (types 0 and 9) lock their cells when any of the bits in this mnuFlg mask are
        // set.
        if (draw_type == 0 || draw_type == 9)
        {
            if ((app.mnuFlg & 403710080) != 0)
            {
                key_lock = 1;
            }
        }
        else if (draw_type == 2 || draw_type == 1 || draw_type == 3 || draw_type == 11)
        {
            // Skill and party lists use a smaller mnuFlg mask than item lists.
            if ((app.mnuFlg & 8320) != 0)
            {
                key_lock = 1;
            }
            // This is the same character lookup that types 10 and 11 use below.
            chr_num = app.scr_hensu[269 + app.show_chr];
        }
        else if (draw_type == 6)
        {
            if (app.shop_sel_flg != 0)
            {
                key_lock = 1;
            }
        }
        else if (draw_type == 10)
        {
            if (app.selOpt > 0)
            {
                key_lock = 1;
            }
            chr_num = app.scr_hensu[269 + app.show_chr];
        }
        else if (draw_type == 15 || draw_type == 16)
        {
            if (app.selSys != 0)
            {
                key_lock = 1;
            }
        }
        // An open dialog locks the cells for every draw_type, on top of the per-type checks above.
        if (app.dialogFlg != 0)
        {
            key_lock = 1;
        }
        int base_x = sx;
        int base_y = sy;
        // During a slide, pending requests are flushed and drawing is redirected into a region 640
        // wide. Its height is the row count, draw_dip_max / x_line in integer division, times yht.
        // Example: 8 cells, 2 per row, yht 100 gives a region 400 high whose centre is at (320,
        // 200). After this block, base_x is screen-local and base_y equals -screen_ofy, so rows
        // start at the top of the region. Clipping is turned off until the region is reset at the
        // end.
        if (app.menu_pos_add_x != 0)
        {
            req_flush(1);
            g2d_req_init(this.layer_zoom[this.cam_layer], (float)this.screen_ofx, (float)(base_y - this.screen_ofy), 640f, (float)(yht * (draw_dip_max / x_line)), 320f, (float)(yht * (draw_dip_max / x_line) / 2));
            this.clip_enable_flg = false;
            base_x -= this.screen_ofx;
            base_y -= sy + this.screen_ofy;
            page_max = 2;
            key_lock = 1;
        }
        int top_y = base_y;
        int page_idx = draw_idx_sta;
        // Page 0 is the current page. Page 1 exists only while sliding and shows the page the
        // slide moves toward.
        for (int page = 0; page < page_max; page++)
        {
            int page_x = base_x + app.menu_pos_add_x;
            // A positive slide offset means the content moves right, so the incoming page is the
            // previous one, to the left.
            if (page != 0 && app.menu_pos_add_x > 0)
            {
                page_dir = -1;
            }
            // A pending flick jump replaces the neighbour's start index with menu_flick_jump_idx
            // instead of stepping a whole page.
            if (app.menu_flick_jump_idx >= 0 && page > 0)
            {
                page_idx = app.menu_flick_jump_idx;
            }
            else
            {
                // Only page 1 changes the start index. Example: start 16, 8 cells, page_dir -1
                // gives 8, and page_dir 1 gives 24.
                page_idx += draw_dip_max * page * page_dir;
            }
            // The neighbour page is placed one screen width (640) to the left or right of the
            // current page.
            page_x += 640 * (page * page_dir);
            int idx = page_idx;
            for (int cell = 0; cell < draw_dip_max; cell++)
            {
                // Example: cell 5 with x_line 2, xwh 320 and yht 100 sits in column 1, row 2, at
                // offset (320, 200).
                int cell_x = cell % x_line * xwh;
                int cell_y = cell / x_line * yht;
                // Key areas use the unscrolled sx/sy, so they stay where the cell rests. Drawing
                // uses the page position, which includes the slide offset and the region shift.
                int key_x = sx + cell_x;
                int key_y = sy + cell_y;
                int draw_x = page_x + cell_x;
                // str_ofs moves only the contents. Frames subtract it again so they stay on the
                // cell grid.
                int draw_y = top_y + cell_y + str_ofs;
                // Cells past the end of the list get an empty frame and no key area, but idx still
                // advances.
                if (idx >= list_max)
                {
                    window_draw(app, draw_x, draw_y - str_ofs, wh, ht, 16, 10, 100);
                }
                else
                {
                    // in_a is the content alpha: 100 is normal, 50 or 60 marks an unusable entry.
                    // in_col is the frame type; bit 16384 is added only for the cursor. in_a2 is
                    // the frame style: 2 is normal, 3 is the cursor.
                    int in_a = 100;
                    int item_no = (int)list[idx];
                    int in_col = 16;
                    int in_a2 = 2;
                    __setColor(app, 16777215);
                    setShadowColor(app, 0);
                    // The cursor is shown only when stop_sel is 0 or 2 and the menu is not
                    // sliding. Only stop_sel 0 also sets bit 16384 on the frame.
                    if (idx == now_sel && (stop_sel == 0 || stop_sel == 2) && app.menu_pos_add_x == 0)
                    {
                        in_a2 = 3;
                        if (stop_sel == 0)
                        {
                            in_col = (in_col | 16384);
                        }
                        __setColor(app, 16776960);
                    }
                    if (draw_type == 0)
                    {
                        // Outside battle, with selGrp 0, items whose flag bit 16 is clear are
                        // greyed. The assignment keeps only the cursor bit of the frame type.
                        if ((this.item_dat_tbl[item_no][0] & 16) == 0 && app.selGrp == 0 && !app.battle_flg)
                        {
                            in_col = (16 | (in_col & 16384));
                            in_a = 50;
                        }
                        // In battle, items whose class in column 2 is not 45 or 79 pass through
                        // these checks. Greying here lowers only the alpha, not the frame type.
                        if (app.battle_flg && this.item_dat_tbl[item_no][2] != 45 && this.item_dat_tbl[item_no][2] != 79)
                        {
                            // Classes 33 and 34 grey out when living_chr_get plus jyogai_chk
                            // equals btl_ply_max.
                            if ((this.item_dat_tbl[item_no][2] == 33 || this.item_dat_tbl[item_no][2] == 34) && this.living_chr_get(app, 0) + this.jyogai_chk(app, 0) == app.btl_ply_max)
                            {
                                in_a = 50;
                            }
                            else if (this.exp_up_item_use_chk(app, item_no) == 0)
                            {
                                in_a = 50;
                            }
                            else if ((this.item_effect_no_tbl[item_no][2] & 65536) != 0 && (app.scr_hensu[317] == 999 || app.scr_hensu[317] == 999 || app.scr_hensu[317] == 999))
                            {
                                in_a = 50;
                            }
                        }
                    }
                    else if (draw_type == 2 || draw_type == 1)
                    {
                        // use_ng nonzero means the skill cannot be used now, and the cell is
                        // greyed.
                        int use_ng = 0;
                        if (option == 0)
                        {
                            // Both draw types run the same check against the character's current
                            // SP from get_chr_sp.
                            if (draw_type == 1)
                            {
                                use_ng = this.skill_use_chk(app, chr_num, item_no, get_chr_sp(app, chr_num), 0);
                            }
                            else
                            {
                                use_ng = this.skill_use_chk(app, chr_num, item_no, get_chr_sp(app, chr_num), 0);
                            }
                        }
                        else if (option == 1)
                        {
                            // With option 1 the skill starts as unusable. It is allowed when a
                            // combo is being played, or when skill_use_chk in mode 1 returns 0
                            // against the acting battler at the head of btl_act_que_tbl: its SP
                            // for type 2, its btl_chr_bp_write value for type 1.
                            use_ng = 1;
                            if (app.bcombo_ply_flg || (draw_type == 2 && this.skill_use_chk(app, chr_num, item_no, get_btl_chr_sp_write(app, (int)app.btl_act_que_tbl[0]), 1) == 0) || (draw_type == 1 && this.skill_use_chk(app, chr_num, item_no, (int)app.btl_chr_bp_write[(int)app.btl_act_que_tbl[0]], 1) == 0))
                            {
                                use_ng = 0;
                            }
                        }
                        if (use_ng != 0)
                        {
                            in_a = 50;
                            in_col = (16 | (in_col & 16384));
                        }
                        if (app.battle_flg)
                        {
                            // In battle, skills with column 8 equal to 22 grey out under the same
                            // living-plus-jyogai count rule that item classes 33/34 use.
                            if (this.skill_data_tbl[item_no][8] == 22 && this.living_chr_get(app, 0) + this.jyogai_chk(app, 0) == app.btl_ply_max)
                            {
                                in_a = 50;
                                in_col = (16 | (in_col & 16384));
                            }
                            else if (this.skill_data_tbl[item_no][9] == 383 && ((this.skill_data_tbl[item_no][12] != -1 && this.item_get(app, (int)this.skill_data_tbl[item_no][12]) == 0) || this.item_get(app, (int)this.skill_data_tbl[item_no][13]) == 0))
                            {
                                in_a = 60;
                                in_col = (16 | (in_col & 16384));
                            }
                        }
                    }
                    else if (draw_type == 6)
                    {
                        // A shop row greys out when its price is negative, or when the mode's
                        // check fails. Mode 0 compares the value at scr_hensu[308] with the price.
                        // Mode 4 uses sint_cmp2 over scr_hensu 255/1249. Mode 8 subtracts the
                        // price from kakin_hensu. Modes 0 and 4 also grey when held plus queued
                        // reaches 99; mode 8 uses the row's cap from kakin_item_para column 4.
                        // Example: cap 99, 98 held, 1 queued gives 99 and the row greys. Mode 8
                        // rows past the table's row count also grey while scr_hensu[90] is 0.
                        if (app.shop_price_list[idx] < 0 || (app.shop_mode == 0 && (this.sint_cmp(app, app.scr_hensu, 308, (int)app.shop_price_list[idx]) < 0 || this.get_have_item_num(app, item_no, 0, 0) + app.shop_buy_num_list[idx] >= 99)) || (app.shop_mode == 4 && (this.sint_cmp2(app, app.scr_hensu, 255, 1249, (int)app.shop_price_list[idx]) < 0 || this.get_have_item_num(app, item_no, 0, 0) + app.shop_buy_num_list[idx] >= 99)) || (app.shop_mode == 8 && (sint_get(app, app.kakin_hensu, 0) - (int)app.shop_price_list[idx] < 0 || this.get_have_item_num(app, item_no, 0, 1) + app.shop_buy_num_list[idx] >= (int)gameSystem.kakin_item_para[idx, 4])) || (app.shop_mode == 8 && app.scr_hensu[90] == 0 && idx >= gameSystem.kakin_item_para.GetLength(0)))
                        {
                            in_a = 50;
                            in_col = (16 | (in_col & 16384));
                        }
                        // With these settings in mode 8, the cursor look is removed again. Adding
                        // -16385 with & clears exactly bit 16384.
                        if (app.shop_mode == 8 && app.selOdr != 0 && app.sys_save[17] != 0)
                        {
                            in_col &= -16385;
                            in_a2 = 2;
                            __setColor(app, 16777215);
                        }
                    }
                    else if (draw_type == 10)
                    {
                        if (app.selOpt > 0)
                        {
                            in_col &= -16385;
                        }
                    }
                    else if (draw_type == 11)
                    {
                        // Party entries use item numbers in steps of 3 from 453. Example: 459
                        // gives (459 - 453) / 3 + 1 = 3, which btl_narabi_idx_get turns into a
                        // battle slot whose HP, status and flags decide the greying.
                        int btl_idx = this.btl_narabi_idx_get(app, (item_no - 453) / 3 + 1);
                        if (app.scr_hensu[393] != app.scr_hensu[762] || app.btl_chr_hp[btl_idx] <= 0 || (app.btl_chr_stat[btl_idx] & 3072) != 0 || (app.btl_chr_flg[btl_idx] & 17301508) != 0)
                        {
                            in_a = 50;
                        }
                    }
                    else if (draw_type == 12)
                    {
                        // Type 12 drops the cursor look unless selAsk or selEqu is set.
                        if (app.selAsk == 0 && app.selEqu == 0)
                        {
                            in_col &= -16385;
                            in_a2 = 0;
                            __setColor(app, 16777215);
                        }
                    }
                    else if (draw_type == 13)
                    {
                        // Type 13 values pack a number in bits 12–15 and skill number + 1 in the
                        // low 12 bits. Example: 12293 (0x3005) gives 3 and skill 4. The check runs
                        // only while skill_gousei[0]'s low 12 bits, minus 1 and read as a short,
                        // is below 60.
                        if ((short)((app.skill_gousei[0] & 4095) - 1) < 60 && this.chr_zoku_chk(app, (short)(item_no >> 12 & 15), (short)((item_no & 4095) - 1)) == 0)
                        {
                            in_a = 50;
                        }
                    }
                    else if (draw_type == 15 || draw_type == 16)
                    {
                        if (app.selOpt != 0 && app.sys_save[17] != 0)
                        {
                            in_col &= -16385;
                            in_a2 = 0;
                            __setColor(app, 16777215);
                        }
                    }
                    else if (draw_type == 23 && app.scr_hensu[3394 + app.scr_hensu[269 + app.selUse]] == (int)app.shop_item_list[idx] && in_a2 == 2)
                    {
                        in_a2 = 3;
                    }
                    // The frame is drawn before the contents so icons and text appear on top of
                    // it.
                    this.window_draw(app, draw_x, draw_y - str_ofs, wh, ht, in_col, in_a2, in_a);
                    if (in_a != 100)
                    {
                        // A greyed cell switches the text colour so labels dim together with the
                        // alpha.
                        this.__setColor(app, 9737364);
                    }
                    if (draw_type == 0 || draw_type == 5 || draw_type == 9)
                    {
                        // Type 9 rows index wep_str_tbl with item_no - 100, so their item numbers
                        // start at 100.
                        if (draw_type == 9)
                        {
                            int icon = this.get_item_icon(item_no);
                            if (icon >= 0)
                            {
                                if (gameSystem.japan)
                                {
                                    this.draw_ptn_sub2(app, icon, draw_x + 13, draw_y + 31, 60, 60, 0, 100, in_a, 0, 0, 0, 0, 0, 0);
                                }
                                else
                                {
                                    this.draw_ptn_sub2(app, icon, draw_x + 13, draw_y + 31, 60, 60, 0, 100, in_a, 0, 0, 0, 0, 0, 0);
                                }
                            }
                            if (gameSystem.japan)
                            {
                                this.drawString_sub(app, "ＡＴＫ", draw_x + 189 - 16, draw_y + 69, 8);
                            }
                            else
                            {
                                this.drawString_sub(app, "ATK", draw_x + 189 - 16, draw_y + 69, 8);
                            }
                            this.draw_kazu_str_sub(app, (int)this.wep_str_tbl[item_no - 100], 1, draw_x + 366 - 80, draw_y + 69, 1, 8, 15);
                            // A nonzero price entry puts a filled square behind marker pattern
                            // 179. Pattern 179 itself is drawn in every case.
                            if (app.shop_price_list[idx] != 0)
                            {
                                __setColor(app, 16713472);
                                _fillRect(draw_x + 390 + 6, draw_y + 37 + 6, 16, 16);
                            }
                            this.draw_ptn(app, 179, draw_x + 390, draw_y + 37);
                            // Items with flag bit 64 get a translucent fill over the whole cell,
                            // drawn after the contents.
                            if ((this.item_dat_tbl[item_no][0] & 64) != 0)
                            {
                                fillRectRGB(draw_x, draw_y, wh, ht, 2130706432, 0, 1);
                            }
                        }
                        else if (draw_type == 0 || item_no != 9999)
                        {
                            // The smaller font is used only for these rows and is reset to 24
                            // afterwards. 24 is the size both methods here leave in place.
                            setFont(0, 18);
                            if (draw_type == 5 && app.selEqu == 0)
                            {
                                // For equipment slots, the item comes from the low byte of
                                // scr_hensu[1700 + list value] plus 100. Example: low byte 7 gives
                                // item 107.
                                item_no = (int)((short)(app.scr_hensu[1700 + (int)list[idx]] & 255)) + 100;
                            }
                            int icon = this.get_item_icon(item_no);
                            if (icon >= 0)
                            {
                                if (gameSystem.japan)
                                {
                                    this.draw_ptn_sub2(app, icon, draw_x + 6, draw_y + 24, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
                                }
                                else
                                {
                                    this.draw_ptn_sub2(app, icon, draw_x + 2, draw_y + 23, 92, 92, 0, 100, 100, 0, 0, 0, 0, 0, 0);
                                }
                            }
                            int have_num = this.item_get(app, item_no);
                            if (item_no >= 200 && item_no < 300)
                            {
                                this.drawString_sub(app, draw_str_tbl[item_no], draw_x + 48, draw_y + 22, 8);
                                this.draw_kazu_ptn(app, have_num, 1, draw_x + 174, draw_y + 48, 1, 0, 0, 16777215);
                            }
                            else if (item_no >= 100 && item_no < 200)
                            {
                                this.drawString_sub(app, draw_str_tbl[item_no], draw_x + 48, draw_y + 22, 8);
                                this.draw_kazu_ptn(app, have_num, 1, draw_x + 174, draw_y + 48, 1, 0, 0, 16777215);
                            }
                            else
                            {
                                // For items outside 100–299, only the call order changes;
                                // positions and sizes are the same as the other branches.
                                this.draw_kazu_ptn(app, have_num, 1, draw_x + 174, draw_y + 48, 1, 0, 0, 16777215);
                                this.drawString_sub(app, draw_str_tbl[item_no], draw_x + 48, draw_y + 22, 8);
                            }
                            this.setFont(0, 24);
                        }
                        else if (gameSystem.japan)
                        {
                            this.drawString_sub(app, "装備を外す", draw_x + 60, draw_y + 25, 8);
                        }
                        else
                        {
                            this.drawString_sub(app, "Unequip", draw_x + 60, draw_y + 25, 8);
                        }
                    }
                    else if (draw_type == 22)
                    {
                        // An entry of -1 marks an empty slot, which shows a plain text line. A
                        // filled slot takes its icon from list[idx] through mon_zoku_icon_tbl and
                        // its name from shop_item_list[idx].
                        if ((int)list[idx] != -1)
                        {
                            int icon = this.mon_zoku_icon_tbl[(int)list[idx]];
                            this.draw_ptn_sub2(app, icon, draw_x + 18, draw_y + 19, 60, 60, 0, 100, in_a, 0, 0, 0, 0, 0, 0);
                            if (gameSystem.japan)
                            {
                                this.drawString_sub(app, gameSystem.monster_name_tbl[(int)app.shop_item_list[idx]], draw_x + 64, draw_y + 14, 8);
                            }
                            else
                            {
                                this.drawString_sub(app, gameSystem.e_monster_name_tbl[(int)app.shop_item_list[idx]], draw_x + 64, draw_y + 14, 8);
                            }
                            // This marker repeats the type 9 shop marker, moved for this row
                            // layout.
                            if (app.shop_price_list[idx] != 0)
                            {
                                __setColor(app, 16713472);
                                _fillRect(draw_x + 334 + 6, draw_y + 10 + 6, 16, 16);
                            }
                            this.draw_ptn(app, 179, draw_x + 334, draw_y + 10);
                        }
                        else if (gameSystem.japan)
                        {
                            this.drawString_sub(app, "捕獲していません", draw_x + 64, draw_y + 14, 8);
                        }
                        else
                        {
                            this.drawString_sub(app, "Not caught.", draw_x + 64, draw_y + 14, 8);
                        }
                    }
                    else if (draw_type == 2 || draw_type == 1 || draw_type == 3 || draw_type == 19)
                    {
                        // Negative skill numbers leave the cell as a bare frame.
                        if (item_no > -1)
                        {
                            this.skill_data_draw(app, draw_x, draw_y, app.show_chr, item_no, in_a);
                        }
                    }
                    else if (draw_type == 11 || draw_type == 10)
                    {
                        // The picture pattern is menu_bup_start_tbl at the same party index as
                        // type 11's greying, plus 15. The name is drawn at the cell's horizontal
                        // midpoint with alignment 9 instead of the usual 8.
                        this.draw_ptn_sub2(app, (int)this.menu_bup_start_tbl[(item_no - 453) / 3 + 1] + 15, draw_x + 618, draw_y + 6, 100, 100, 0, 100, in_a, 0, 0, 0, 0, 0, 0);
                        this.setFont(0, 32);
                        this.drawString_sub(app, draw_str_tbl[item_no], draw_x + wh / 2, draw_y + 10, 9);
                        this.setFont(0, 24);
                    }
                    else if (draw_type == 12 || draw_type == 13)
                    {
                        // The low 12 bits minus 1 give the skill number, which indexes both the
                        // icon and the name table. For type 12, item_no holds no high bits that
                        // are read.
                        int skill_no = (short)((item_no & 4095) - 1);
                        this.draw_ptn_sub2(app, this.get_skill_icon(skill_no), draw_x + 13, draw_y + 17, 60, 60, 0, 100, in_a, 0, 0, 0, 0, 0, 0);
                        if (draw_type == 13)
                        {
                            // The last-but-two argument is 1 when the cell is greyed, so the drawn
                            // value dims with the row.
                            this.menu_bup_draw_sub(app, draw_x + 209, draw_y + 8, (short)(item_no >> 12 & 15), 6, 0, (in_a == 100) ? 0 : 1, 0, -1);
                        }
                        this.drawString_sub(app, draw_str_tbl[skill_no], draw_x + 60, draw_y + 25, 8);
                    }
                    else if (draw_type == 14 || draw_type == 15 || draw_type == 16 || draw_type == 17 || draw_type == 21)
                    {
                        int list_no;
                        // list_no picks the source list: types 14 and 17 read the player's held
                        // list, the others the shop list. item_no is then remapped to a real
                        // weapon number before drawing.
                        if (draw_type == 14 || draw_type == 17)
                        {
                            list_no = (int)app.have_item_list[idx];
                        }
                        else
                        {
                            list_no = (int)app.shop_item_list[idx];
                        }
                        // The value 9999 is shown as item 475. Values from 150 up are equipped
                        // slots: they get an "E" tag and take their item from scr_hensu[514 +
                        // value - 150]. For example, 152 reads scr_hensu[516].
                        if (item_no == 9999)
                        {
                            item_no = 475;
                        }
                        else if (item_no >= 150)
                        {
                            item_no = app.scr_hensu[514 + (item_no - 150)];
                            if (gameSystem.japan)
                            {
                                this.drawString_sub(app, "Ｅ", draw_x + 60 - 30, draw_y + 10, 8);
                            }
                            else
                            {
                                this.drawString_sub(app, "E", draw_x + 60 - 30, draw_y + 10, 8);
                            }
                        }
                        else
                        {
                            // Other values are decoded through the scr_hensu[1700 + list_no] low
                            // byte plus 100, the same rule as type 5 equipment rows.
                            item_no = (int)((short)(app.scr_hensu[1700 + list_no] & 255)) + 100;
                        }
                        int icon = this.get_item_icon(item_no);
                        if (icon >= 0)
                        {
                            this.draw_ptn_sub2(app, icon, draw_x + 13, draw_y + 31, 60, 60, 0, 100, in_a, 0, 0, 0, 0, 0, 0);
                        }
                        // Weapon rows show the ATK value and pattern 256. The 9999 entry instead
                        // shows the held count and name of item 475.
                        if (list_no != 9999)
                        {
                            if (gameSystem.japan)
                            {
                                this.drawString_sub(app, "ＡＴＫ", draw_x + 189 - 16, draw_y + 72, 8);
                            }
                            else
                            {
                                this.drawString_sub(app, "ATK", draw_x + 189 - 16, draw_y + 72, 8);
                            }
                            this.draw_kazu_str_sub(app, (int)this.wep_str_tbl[item_no - 100], 1, draw_x + 366 - 80, draw_y + 72, 1, 8, 15);
                            this.draw_ptn(app, 256, draw_x + 41, draw_y + 76);
                            // Only type 15 marks rows that have a queued purchase.
                            if (draw_type == 15)
                            {
                                if (app.shop_buy_num_list[idx] != 0)
                                {
                                    __setColor(app, 16713472);
                                    _fillRect(draw_x + 390 + 6, draw_y + 37 + 6, 16, 16);
                                }
                                this.draw_ptn(app, 179, draw_x + 390, draw_y + 37);
                            }
                        }
                        else
                        {
                            this.draw_kazu_str_sub(app, this.item_get(app, item_no), 1, draw_x + 360, draw_y + 38, 1, 8, 15);
                            this.drawString_sub(app, draw_str_tbl[item_no], draw_x + 60, draw_y + 38, 8);
                        }
                    }
                    else if (draw_type == 6)
                    {
                        // Shop names are indexed by row (idx), not by item number, so draw_str_tbl
                        // must follow the shop list's order.
                        this.setFont(0, 18);
                        int icon = this.get_item_icon(item_no);
                        if (icon >= 0)
                        {
                            if (gameSystem.japan)
                            {
                                this.draw_ptn_sub2(app, icon, draw_x + 6, draw_y + 24, 100, 100, 0, 100, in_a, 0, 0, 0, 0, 0, 0);
                            }
                            else
                            {
                                this.draw_ptn_sub2(app, icon, draw_x + 2, draw_y + 23, 92, 92, 0, 100, in_a, 0, 0, 0, 0, 0, 0);
                            }
                        }
                        this.drawString_sub(app, draw_str_tbl[idx], draw_x + 48, draw_y + 10, 8);
                        // In mode 8, while scr_hensu[90] is 0, rows past the kakin_item_para rows
                        // skip the held-count block.
                        if (app.shop_mode != 8 || app.scr_hensu[90] != 0 || idx < gameSystem.kakin_item_para.GetLength(0))
                        {
                            // Items with any of flag bits 1–4 (mask 7) show two counts separated
                            // by pattern 392: the get_have_item_num result with third argument 1
                            // on the left, with 0 on the right. In mode 8, mask 264 does the same.
                            if ((this.item_dat_tbl[item_no][0] & 7) != 0)
                            {
                                int have_num = this.get_have_item_num(app, item_no, 0, 0);
                                int box_num = this.get_have_item_num(app, item_no, 1, 0);
                                this.draw_kazu_ptn(app, box_num, 1, draw_x + 174 - 36, draw_y + 36, 1, 0, 0, 16777215);
                                this.draw_ptn(app, 392, draw_x + 174 - 24, draw_y + 36);
                                this.draw_kazu_ptn(app, have_num, 1, draw_x + 174, draw_y + 36, 1, 0, 0, 16777215);
                            }
                            else if (app.shop_mode == 8 && (this.item_dat_tbl[item_no][0] & 264) != 0)
                            {
                                this.draw_kazu_ptn(app, this.get_have_item_num(app, item_no, 1, 0), 1, draw_x + 174 - 36, draw_y + 36, 1, 0, 0, 16777215);
                                this.draw_ptn(app, 392, draw_x + 174 - 24, draw_y + 36);
                                this.draw_kazu_ptn(app, this.get_have_item_num(app, item_no, 0, 0), 1, draw_x + 174, draw_y + 36, 1, 0, 0, 16777215);
                            }
                            else
                            {
                                this.draw_kazu_ptn(app, this.get_have_item_num(app, item_no, 0, 0), 1, draw_x + 174, draw_y + 36, 1, 0, 0, 16777215);
                                if ((this.item_dat_tbl[item_no][0] & 264) != 0)
                                {
                                    this.draw_ptn(app, 392, draw_x + 174 - 24, draw_y + 36);
                                    this.draw_kazu_ptn(app, this.get_have_item_num(app, item_no, 1, 0), 1, draw_x + 174 - 36, draw_y + 36, 1, 0, 0, 16777215);
                                }
                                else if (app.shop_mode == 8 && gameSystem.kakin_item_para[idx, 3] > 1)
                                {
                                    if (gameSystem.japan)
                                    {
                                        this.drawString_sub(app, gameSystem.kakin_item_para[idx, 3] + "個セット", draw_x + 10, draw_y + 58 + 4, 8);
                                    }
                                    else
                                    {
                                        this.drawString_sub(app, gameSystem.kakin_item_para[idx, 3] + "-item Set", draw_x + 10, draw_y + 58 + 4, 8);
                                    }
                                }
                            }
                        }
                        // A negative price shows a dash pattern in place of a number. The same
                        // negative price also greys the row above.
                        if (app.shop_price_list[idx] >= 0)
                        {
                            // Mode 8 prices shift 20 pixels left to make room for currency pattern
                            // 264. Modes 4 and 7 use a text suffix, and the other modes use
                            // pattern 263.
                            if (app.shop_mode == 8)
                            {
                                this.draw_kazu_ptn(app, (int)app.shop_price_list[idx], 1, draw_x + 164 - 20, draw_y + 58, 1, 0, 0, 16777215);
                            }
                            else
                            {
                                this.draw_kazu_ptn(app, (int)app.shop_price_list[idx], 1, draw_x + 164, draw_y + 58, 1, 0, 0, 16777215);
                            }
                        }
                        else
                        {
                            this.minus_draw_ptn(app, draw_x + 164, draw_y + 58, 5, 12);
                        }
                        if (app.shop_mode == 8)
                        {
                            this.draw_ptn(app, 264, draw_x + 178 - 20, draw_y + 58 - 2);
                        }
                        else if (app.shop_mode == 4 || app.shop_mode == 7)
                        {
                            __setColor(app, 16759296);
                            if (gameSystem.japan)
                            {
                                this.drawString_sub(app, "枚", draw_x + 178, draw_y + 58 - 2, 8);
                            }
                            else
                            {
                                this.drawString_sub(app, " ", draw_x + 178, draw_y + 58 - 2, 8);
                            }
                        }
                        else
                        {
                            __setColor(app, 16759296);
                            this.draw_ptn(app, 263, draw_x + 178, draw_y + 58);
                        }
                        this.setFont(0, 24);
                    }
                    else if (draw_type == 18)
                    {
                        this.draw_ptn_sub2(app, this.get_skill_icon(item_no), draw_x + 13, draw_y + 17, 60, 60, 0, 100, in_a, 0, 0, 0, 0, 0, 0);
                        this.drawString_sub(app, draw_str_tbl[item_no], draw_x + 48 + 5, draw_y + 11, 8);
                    }
                    else if (draw_type == 23)
                    {
                        // The job name uses the price entry minus 1 as its second argument.
                        // Entries 0 and 1 show a dash instead of the shop_buy_num_list value.
                        this.drawString_sub(app, get_job_name(app, item_no, app.shop_price_list[idx] - 1), draw_x + 112, draw_y + 12, 9);
                        this.draw_ptn(app, 101, draw_x + 270, draw_y + 16);
                        if (item_no == 0 || item_no == 1)
                        {
                            this.minus_draw_ptn(app, draw_x + 330, draw_y + 16, 2, 12);
                        }
                        else
                        {
                            this.draw_kazu_ptn(app, (int)app.shop_buy_num_list[idx], 1, draw_x + 330, draw_y + 16, 0, 0, 0, 16777215);
                        }
                    }
                    // Key ids are sys_key_st + cell, so they follow screen position, not list
                    // index. A negative sys_key_st turns off registration for the whole list.
                    if (sys_key_st >= 0 && key_lock == 0)
                    {
                        this.sys_key_req(sys_key_st + cell, key_x, key_y, wh, ht, 1, 2);
                    }
                }
                idx++;
            }
        }
        // This undoes the slide setup: pending draws are flushed, the default request region is
        // restored, and clipping is turned back on.
        if (app.menu_pos_add_x != 0)
        {
            req_flush(1);
            g2d_req_init(this.layer_zoom[this.cam_layer]);
            this.clip_enable_flg = true;
        }
    }


    /// <summary>
    /// Draws the inner part of one skill row at (xw, yw): the cost line, the name, the icon, and an
    /// overlay when use_job_skill_limit_chk is nonzero. rgb_col is the alpha item_list_draw2
    /// passes, where 100 is normal. Any other value dims the text and numbers. The cost is read for
    /// app.show_chr, while the limit check uses the show_chr argument; item_list_draw2 passes
    /// app.show_chr for both.
    /// </summary>
    private void skill_data_draw(gameSystem.GameLib app, int xw, int yw, int show_chr, int skill_no, int rgb_col)
    {
        // col is passed to the number and pattern calls, which take a colour argument, so they dim
        // together with the text.
        int col = 16777215;
        setFont(0, 18);
        if (rgb_col != 100)
        {
            __setColor(app, 9737364);
            col = 9737364;
        }
        // The battle and field branches lay out the cost line the same way.
        if (app.battle_flg)
        {
            // Item-consuming skills (column 9 equal to 383) show the item in column 13 on the cost
            // line with its held count. When column 12 is not -1, its item and count go 20 pixels
            // above. This matches the check that greys such skills in item_list_draw2.
            if (skill_data_tbl[skill_no][9] == 383)
            {
                if (japan)
                {
                    drawString_sub(app, item_nam_tbl[skill_data_tbl[skill_no][13]], xw + 164 - 84, yw + 58, 8);
                }
                else
                {
                    drawString_sub(app, e_item_nam_tbl[skill_data_tbl[skill_no][13]], xw + 164 - 84, yw + 58, 8);
                }
                if (skill_data_tbl[skill_no][12] != -1)
                {
                    if (japan)
                    {
                        drawString_sub(app, item_nam_tbl[(int)skill_data_tbl[skill_no][12]], xw + 164 - 84, yw + 58 - 20, 8);
                        draw_kazu_ptn(app, item_get(app, skill_data_tbl[skill_no][12]), 1, xw + 164, yw + 58 - 20, 1, 0, -1, col);
                    }
                    else
                    {
                        drawString_sub(app, e_item_nam_tbl[(int)skill_data_tbl[skill_no][12]], xw + 164 - 84, yw + 58 - 20, 8);
                        draw_kazu_ptn(app, item_get(app, skill_data_tbl[skill_no][12]), 1, xw + 164, yw + 58 - 20, 1, 0, -1, col);
                    }
                }
                draw_kazu_ptn(app, item_get(app, skill_data_tbl[skill_no][13]), 1, xw + 164, yw + 58, 1, 0, -1, col);
            }
            else if (skill_data_tbl[skill_no][2] != 19)
            {
                draw_ptn_sub_rgb(app, 97, xw + 164 - 72, yw + 58 - 2, 100, 100, 0, col);
                draw_kazu_ptn(app, ace_shouhi_sp_get(app, app.show_chr, skill_data_tbl[skill_no][0], skill_no), 1, xw + 164, yw + 58, 1, 0, -1, col);
            }
        }
        else if (skill_data_tbl[skill_no][9] == 383)
        {
            if (japan)
            {
                drawString_sub(app, item_nam_tbl[skill_data_tbl[skill_no][13]], xw + 164 - 84, yw + 58, 8);
            }
            else
            {
                drawString_sub(app, e_item_nam_tbl[skill_data_tbl[skill_no][13]], xw + 164 - 84, yw + 58, 8);
            }
            if (skill_data_tbl[skill_no][12] != -1)
            {
                if (japan)
                {
                    drawString_sub(app, item_nam_tbl[skill_data_tbl[skill_no][12]], xw + 164 - 84, yw + 58 - 20, 8);
                    draw_kazu_ptn(app, item_get(app, skill_data_tbl[skill_no][12]), 1, xw + 164, yw + 58 - 20, 1, 0, -1, col);
                }
                else
                {
                    drawString_sub(app, e_item_nam_tbl[(int)skill_data_tbl[skill_no][12]], xw + 164 - 84, yw + 58 - 20, 8);
                    draw_kazu_ptn(app, item_get(app, skill_data_tbl[skill_no][12]), 1, xw + 164, yw + 58 - 20, 1, 0, -1, col);
                }
            }
            draw_kazu_ptn(app, item_get(app, skill_data_tbl[skill_no][13]), 1, xw + 164, yw + 58, 1, 0, -1, col);
        }
        else if (skill_data_tbl[skill_no][2] != 19)
        {
            draw_ptn_sub_rgb(app, 97, xw + 164 - 72, yw + 58 - 2, 100, 100, 0, col);
            draw_kazu_ptn(app, ace_shouhi_sp_get(app, app.show_chr, skill_data_tbl[skill_no][0], skill_no), 1, xw + 164, yw + 58, 1, 0, -1, col);
        }
        if (app.battle_flg)
        {
            if (japan)
            {
                drawString_sub(app, skill_name_tbl[skill_no], xw + 48, yw + 10, 8);
            }
            else
            {
                drawString_sub(app, e_skill_name_tbl[skill_no], xw + 48, yw + 10, 8);
            }
            int num = get_skill_icon(skill_no);
            if (num != -1)
            {
                draw_ptn_sub2(app, num, xw + 6, yw + 24, 100, 100, 0, 100, rgb_col, 0, 0, 0, 0, 0, 0);
            }
        }
        else
        {
            if (japan)
            {
                drawString_sub(app, skill_name_tbl[skill_no], xw + 48, yw + 10, 8);
            }
            else
            {
                drawString_sub(app, e_skill_name_tbl[skill_no], xw + 48, yw + 10, 8);
            }
            int num = get_skill_icon(skill_no);
            if (num != -1)
            {
                draw_ptn_sub2(app, num, xw + 6, yw + 24, 100, 100, 0, 100, rgb_col, 0, 0, 0, 0, 0, 0);
            }
        }
        // The overlay uses pattern 475 at full alpha, so it stays clear even on a dimmed row.
        if (use_job_skill_limit_chk(app, show_chr, skill_no) != 0)
        {
            draw_ptn_sub2(app, 475, xw + 6, yw + 24, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
        }
        // The font goes back to 24, the size item_list_draw2 expects after this call.
        setFont(0, 24);
    }
}
