public partial class gameSystem {
    /// <summary>
    /// Item number of each treasure box placed on the current map, in the order tbox_chr_make finds
    /// them; itemNumTbxTblMax holds how many entries are filled, and char_make_ctrl adds that count
    /// to the event character count.
    /// </summary>
    private int[] itemNumTbxTbl = new int[USER_KEY_BUTTON_MAX];
    // message and flash colours by colour code; code 15 (KEY_DIR_1) is the voiced-line colour
    private int[] col_tbl = { 0xFFFFFF, 0xFFFFFF, 0xFFFFFF, 0xFFFFFF, 0xFFFFFF, 0xFFFFFF, 0xFFFFFF, 0xFFFFFF, 0xFFFFFF, 0xFFFFFF, 0xFFFFFF, 0xFFFFFF, 0xFFFFFF, 0xFFFFFF, 0xFFFFFF, 0xFFFFFF };
    /// <summary>
    /// Static, so one value is shared by every gameSystem instance; char_make_ctrl sets it to 1
    /// before calling tbox_chr_make, so boxes are built only while it is still 0, and nothing here
    /// resets it.
    /// </summary>
    private static int gchr_tbox_flg;
    /// <summary>
    /// Stores a random value in 0..rmax-1 that differs from rnot, into scr_flg[ridx] when typ is 0
    /// (ridx must be below 7000) or into scr_hensu[ridx] otherwise (ridx below 16500); an index out
    /// of range does nothing at all.
    /// </summary>
    private void flg_hen_rnd_set(gameSystem.GameLib app, int typ, int ridx, int rmax, int rnot) {
        int value;
        int invalid = 0;
        if (typ == 0) {
            if (ridx < 0 || ridx >= 7000) {
                invalid = 1;
            }
        } else if (ridx < 0 || ridx >= 16500) {
            invalid = 1;
        }
        if (invalid == 0) {
            // A zero or negative range is treated as 1, so the modulo below never divides by zero.
            if (rmax <= 0) {
                rmax = 1;
            }
            // rnot of -2 means the new value must differ from the one stored now, e.g. rmax 3 with
            // scr_hensu[5] holding 2 loops until srnd gives 0 or 1; the masks read negative stored
            // values as unsigned, so -1 in scr_flg becomes 255.
            if (rnot == -2) {
                if (typ == 0) {
                    rnot = app.scr_flg[ridx] & 255;
                } else {
                    rnot = app.scr_hensu[ridx] & 65535;
                }
            }
            // With rmax 1 the only possible result is 0, so excluding 0 would make the loop below
            // spin forever; -1 lifts the exclusion.
            if (rmax == 1 && rnot == 0) {
                rnot = -1;
            }
            do {
                value = srnd(app) % rmax;
            } while (value == rnot);
            if (typ == 0) {
                // The result is narrowed to sbyte or short, so with a large rmax, results above
                // 127 (flags) or 32767 (variables) are stored as negative numbers.
                app.scr_flg[ridx] = (sbyte)value;
            } else {
                app.scr_hensu[ridx] = (short)value;
            }
        }
    }
    /// <summary>
    /// Track 0 drives background music, where 99 saves the current BGM number in bk_bgm and stops
    /// it and 98 requests the saved one again; track 1 passes num to snd_req_sub with 1 and every
    /// other track passes it with 3.
    /// </summary>
    private void scr_snd_req(gameSystem.GameLib app, int track, int num) {
        if (track == 0) {
            if (num == 99) {
                app.bk_bgm = shared_data.bgm_no;
                bgm_stop(app);
            } else if (num == 98) {
                bgm_req(app, app.bk_bgm, 0, 0);
            } else {
                bgm_req(app, num, 0, 0);
                // In game phase 10 a new BGM request also sets scr_hensu[259] to 99.
                if (app.gamPha == 10) {
                    app.scr_hensu[259] = 99;
                }
            }
        } else if (track == 1) {
            snd_req_sub(app, num, 1);
        } else {
            snd_req_sub(app, num, 3);
        }
    }
    /// <summary>
    /// When variable 289 is accessed while scr_hensu[257] holds a nonzero limit, 289 gets srnd %
    /// limit and the limit is cleared, so each limit yields one draw, e.g. limit 6 gives a value in
    /// 0..5 and then 257 is 0.
    /// </summary>
    private void hen_calc_chk(gameSystem.GameLib app, int idx) {
        if (idx == 289 && app.scr_hensu[257] != 0) {
            app.scr_hensu[289] = (short)(srnd(app) % app.scr_hensu[257]);
            app.scr_hensu[257] = 0;
        }
    }
    /// <summary>
    /// Parses "name=n1,n2,...t" from idx: the text before the first '=' goes to msg_cmd_str and
    /// each number ending in a character of end is appended to msg_num; a second '=' stops parsing,
    /// and without any '=' msg_cmd_str keeps its old value.
    /// </summary>
    private void msg_cmd_get(gameSystem.GameLib app, string str, int idx, string end) {
        string prefix;
        int endIdx;
        int start = idx;
        // Reset first, so a caller sees count 0 and end code '\0' when no terminator is found
        // before the string ends.
        app.str_end_cod = '\0';
        app.msg_num_cnt = 0;
        int num, pos, digit, len, endLen;
        char ch, hexCh;
        bool cmdFound = false;
        len = str.Length;
        string text = str;
        for (; idx < len; idx++) {
            ch = text[idx];
            if (ch == '=') {
                if (!cmdFound) {
                    app.msg_cmd_str = str.Substring(start, idx - start);
                    start = idx + 1;
                    cmdFound = true;
                } else {
                    return;
                }
            }
            for (endLen = end.Length, endIdx = 0; endIdx < endLen; endIdx++) {
                if (ch == end[endIdx]) {
                    // A "0x" start selects base KEY_DIR_2 parsing; otherwise the span is read as a
                    // decimal integer.
                    prefix = str.Substring(start, 2);
                    if (prefix == "0x") {
                        num = 0;
                        // The loop starts at the prefix itself; '0' adds a zero digit and 'x' or
                        // any other non-hex character counts as digit 0, so the prefix does not
                        // change the value.
                        for (pos = start; pos < idx; pos++) {
                            hexCh = text[pos];
                            digit = 0;
                            if (hexCh >= '0' && hexCh <= '9') {
                                digit = hexCh - KEY_DIR_SHARP;
                            } else if (hexCh >= 'A' && hexCh <= 'F') {
                                digit = hexCh - 65 + 10;
                            } else if (hexCh >= 'a' && hexCh <= 'f') {
                                digit = hexCh - 97 + 10;
                            }
                            num *= KEY_DIR_2;
                            num += digit;
                        }
                    } else {
                        // Any text int.Parse rejects, such as an empty span or letters, is stored
                        // as 0 rather than failing the whole command.
                        try {
                            num = int.Parse(str.Substring(start, idx - start));
                        } catch (System.Exception) {
                            num = 0;
                        }
                    }
                    // str_num_idx points just past the terminator and str_end_cod holds it, so the
                    // caller can continue scanning from there.
                    app.str_num_idx = idx + 1;
                    app.str_end_cod = ch;
                    app.msg_num[app.msg_num_cnt] = num;
                    app.msg_num_cnt++;
                    // A comma continues with the next number only if ',' is one of the end
                    // characters; any other terminator ends the parse.
                    if (ch == ',') {
                        start = idx + 1;
                    } else {
                        return;
                    }
                }
            }
        }
    }
    /// <summary>
    /// Reads one number at idx ending in a character of end, returning def_ret if none ends it; a
    /// leading '+' is skipped, and a leading apostrophe or "0x" selects base KEY_DIR_2. A '.'
    /// splits the value: the integer part is returned, the fraction digits go to str_num_dec and
    /// str_num_car gets the base raised to their count.
    /// </summary>
    private int str_num_get(gameSystem.GameLib app, string str, int idx, string end, int def_ret = 0) {
        string prefix;
        int endIdx, start, num, pos, digit, intPart, len, endLen;
        char ch, hexCh;
        string text = string.Empty;
        len = str.Length;
        endLen = end.Length;
        if (idx < len && str[idx] == '+') {
            idx++;
        }
        start = idx;
        app.str_end_cod = '\0';
        intPart = 0;
        // str_num_dec doubles as a "decimal point seen" marker (1) until the fraction is parsed,
        // and str_num_car starts as the decimal base used to scale the fraction.
        app.str_num_dec = 0;
        app.str_num_car = 10;
        // The apostrophe form switches to base KEY_DIR_2 without needing the "0x" prefix; start
        // still points at the apostrophe, which counts as a zero digit.
        if (idx < len && str[idx] == '\'') {
            app.str_num_car = KEY_DIR_2;
            idx++;
        }
        text = str;
        for (; idx < len; idx++) {
            ch = text[idx];
            for (endIdx = 0; endIdx < endLen; endIdx++) {
                // The '.' test sits inside the terminator loop, so with an empty end string
                // neither '.' nor any terminator is recognised and def_ret is returned.
                if (ch == end[endIdx] || ch == '.') {
                    prefix = str.Substring(start, 2);
                    // Once the base is KEY_DIR_2 it stays set, so the fraction after '.' is parsed
                    // in the same base and scaled by powers of it.
                    if (prefix == "0x" || app.str_num_car == KEY_DIR_2) {
                        app.str_num_car = KEY_DIR_2;
                        num = 0;
                        pos = start;
                        for (; pos < idx; pos++) {
                            hexCh = text[pos];
                            digit = 0;
                            if (hexCh >= '0' && hexCh <= '9') {
                                digit = hexCh - KEY_DIR_SHARP;
                            } else if (hexCh >= 'A' && hexCh <= 'F') {
                                digit = hexCh - 65 + 10;
                            } else if (hexCh >= 'a' && hexCh <= 'f') {
                                digit = hexCh - 97 + 10;
                            }
                            num *= KEY_DIR_2;
                            num += digit;
                        }
                    } else {
                        try {
                            num = int.Parse(str.Substring(start, idx - start));
                        } catch (System.Exception) {
                            // A span int.Parse rejects returns the caller's default instead of 0.
                            num = def_ret;
                        }
                    }
                    // The integer part is kept and scanning goes on past the '.'; break leaves
                    // only the terminator loop, not the scan.
                    if (ch == '.') {
                        intPart = num;
                        start = idx + 1;
                        app.str_num_dec = 1;
                        break;
                    }
                    // Trace of "3.25," with end ",": '.' stores 3, then "25" is parsed,
                    // str_num_dec becomes 25, and the loop below turns the base 10 into 100, so
                    // the result is 3 with 25/100.
                    if (app.str_num_dec != 0) {
                        app.str_num_dec = num;
                        num = intPart;
                        intPart = app.str_num_car;
                        // The loop runs once fewer than the fraction has digits because intPart
                        // already starts at one power of the base; counting digits keeps leading
                        // zeros, so "3.05" gives 5 over 100.
                        pos = start + 1;
                        for (; pos < idx; pos++) {
                            intPart *= app.str_num_car;
                        }
                        app.str_num_car = intPart;
                    }
                    app.str_num_idx = idx + 1;
                    app.str_end_cod = ch;
                    return num;
                }
            }
        }
        // Without a terminator the end code stays '\0' and str_num_idx is not moved.
        return def_ret;
    }
    /// <summary>
    /// Draws one piece of message text and, for ordinary messages, also adds it to the kept message
    /// lines; bold picks plain drawing or drawString_sub with shadow or outline colours, and cen
    /// adds the centring flag.
    /// </summary>
    private void code_string_draw(gameSystem.GameLib app, string str, int x, int y, int col, int cen, int bold) {
        int drawFlags = 4;
        // Wait modes 4 and 8 suppress both drawing and recording.
        if (app.scr_msg_wait == 4 || app.scr_msg_wait == 8) {
            return;
        }
        // Text is appended only when the kept character count has reached the stored line length,
        // so redrawing text already kept does not repeat it: a line holding "Hello" with count 0
        // ignores a redraw of "Hel" (count becomes 3), while with count 5 " there" is appended.
        // The count advances in every case.
        if (app.scr_msg_shop_msg_flg == 0 && app.scr_msg_wait != 2 && app.scr_keep_msg_idx2 < app.now_scr_msg.Length) {
            int line = app.scr_keep_msg_idx2;
            if (app.scr_keep_msg_line[line] >= app.now_scr_msg[line].Length) {
                app.now_scr_msg[line] = app.now_scr_msg[line] + str;
            }
            app.scr_keep_msg_line[line] += str.Length;
        }
        if (app.scr_voice_req_flg != 0 && col == 0) {
            col = KEY_DIR_1;
        }
        // Wait mode 2 draws colour 0 with the literal 16777215 (0xFFFFFF) instead of the table
        // entry.
        if (app.scr_msg_wait == 2 && col == 0) {
            __setColor(app, 16777215);
        } else {
            // col_tbl has 16 entries; any code outside 0..15 throws IndexOutOfRangeException,
            // caught here to fall back to entry 0.
            try {
                __setColor(app, col_tbl[col]);
            } catch (System.Exception) {
                __setColor(app, col_tbl[0]);
            }
        }
        // Outline styles 2 to 6: style 2 uses text colour 16776960, shadow 0, outline 16738052 and
        // flags 8; style 5 uses text colour 16776960 with outline 0; styles 3, 4 and 6 keep the
        // table colour with outline 0; all but 2 use flags 4, and centring adds 1 (5 or 9).
        if (bold == 0) {
            if (cen != 0) {
                drawStringCenter(str, x, y);
            } else {
                _drawString(str, x, y);
            }
        } else if (bold == 2 || bold == 3 || bold == 4 || bold == 5 || bold == 6) {
            if (bold == 2) {
                __setColor(app, 16776960);
                setShadowColor(app, 0);
                drawFlags = 8;
            } else if (bold == 5) {
                __setColor(app, 16776960);
            }
            if (bold == 3) {
                setHutiColor(app, 0);
            } else if (bold == 4 || bold == 5 || bold == 6) {
                setHutiColor(app, 0);
            } else {
                setHutiColor(app, 16738052);
            }
            if (cen != 0) {
                drawString_sub(app, str, x, y, drawFlags | 1);
            } else {
                drawString_sub(app, str, x, y, drawFlags);
            }
        } else if (bold == 7) {
            setHutiColor(app, 0);
            if (cen != 0) {
                drawString_sub(app, str, x, y, 9);
            } else {
                drawString_sub(app, str, x, y, 8);
            }
        } else if (cen != 0) {
            drawString_sub(app, str, x, y, 3);
        } else {
            drawString_sub(app, str, x, y, 2);
        }
    }
    /// <summary>
    /// Syncs event characters with the script's make table: each slot whose makFlgIdx entry is 0
    /// but whose character is active is removed, and each inactive slot with a nonzero entry is
    /// built from the bytes after that offset; then warps, monsters and objects are synced, and
    /// treasure boxes are built once.
    /// </summary>
    private void char_make_ctrl(gameSystem.GameLib app) {
        // Box slots follow the makFlgCnt event slots, so the count includes itemNumTbxTblMax; the
        // idx < makFlgCnt test below keeps box characters from being removed for having a zero
        // make entry.
        app.eveChrCnt = (short)(app.makFlgCnt + itemNumTbxTblMax);
        for (int idx = 0; idx < app.eveChrCnt; idx++) {
            int makIdx = app.makFlgIdx[idx];
            short chr = (short)idx;
            if ((app.gchr_flg[chr] & 1) != 0) {
                if (makIdx == 0 && idx < app.makFlgCnt) {
                    app.gchr_flg[chr] = 0;
                    // Removal clears the hit attribute at the character's old position and
                    // requests a map redraw; characters of type KEY_DIR_SC_UP also update the mini
                    // map, and move type 5 releases their fixed floor through kotei_flo_free.
                    set_hit_atr(app, app.gchr_old_x[chr], app.gchr_old_y[chr], app.gchr_atr_size_x[chr], app.gchr_atr_size_y[chr], false);
                    app.map_rewrite_flg = 1;
                    if (app.gchr_char_type[chr] == KEY_DIR_SC_UP) {
                        mini_map_point_set(app, app.gchr_x[chr], app.gchr_y[chr], app.gchr_atr_size_x[chr], app.gchr_atr_size_y[chr], 1);
                    }
                    if (app.gchr_move_type[chr] == 5) {
                        kotei_flo_free(app, chr);
                    }
                }
            } else if (makIdx != 0) {
                // The byte at offset 3 packs two values read as its upper bits shifted down and
                // its lower bits, each masked with KEY_DIR_1, passed as separate arguments.
                sbyte dirs = (sbyte)get_byte_code(app, makIdx + 3);
                gchr_Chara(app, idx, (short)get_byte_code(app, makIdx + 4), (short)get_byte_code(app, makIdx + 5), (sbyte)get_byte_code(app, makIdx + 1), (sbyte)get_byte_code(app, makIdx + 2), (sbyte)(dirs >> 4 & KEY_DIR_1), (sbyte)(dirs & KEY_DIR_1), (short)get_byte_code(app, makIdx + 6), (short)get_byte_code(app, makIdx + 7), (short)get_byte_code(app, makIdx + 8), (short)get_byte_code(app, makIdx + 9), (short)get_byte_code(app, makIdx + 10), (sbyte)get_byte_code(app, makIdx + 11), (sbyte)get_byte_code(app, makIdx + KEY_DIR_SC_UP), (sbyte)get_byte_code(app, makIdx + 14), (short)get_byte_code(app, makIdx + KEY_DIR_SC_DN), (sbyte)get_byte_code(app, makIdx + KEY_DIR_1));
            }
        }
        app.con_mst_flg = 0;
        // With no event or box slots, warps, sub monsters, sub objects and boxes are all skipped
        // for this call.
        if (app.eveChrCnt > 0) {
            worp_make_ctrl(app);
            sub_mst_make_ctrl(app);
            sub_obj_make_ctrl(app);
            // tbox_chr_make appends boxes at eveChrCnt and raises it, so it must run after the
            // event slots are counted.
            if (gchr_tbox_flg == 0) {
                gchr_tbox_flg = 1;
                tbox_chr_make(app);
            }
        }
    }
    /// <summary>
    /// Walks tbox_data in 14-int records until a -1 map field or the array end, and for each record
    /// on the map in scr_hensu[299] appends a box character at eveChrCnt, stores its item number
    /// and picks its open or closed picture.
    /// </summary>
    private void tbox_chr_make(gameSystem.GameLib app) {
        int tboxCnt = 0;
        int mapNo = app.scr_hensu[299];
        // boxNo counts every record, not just matches, so it equals the record index;
        // Scr_event_go_chk_sub multiplies gchr_para1 by 14 to find the record again.
        int boxNo = 0;
        for (int pos = 0; pos < tbox_data.Length && tbox_data[pos] != -1; pos += 14) {
            int boxMap = tbox_data[pos];
            int boxX = tbox_data[pos + 1];
            int boxY = tbox_data[pos + 2];
            int itemNo = tbox_data[pos + 3];
            int boxPara = tbox_data[pos + 5];
            if (mapNo == boxMap) {
                int chrNo = app.eveChrCnt;
                // Image KEY_DIR_ANA_ALL4 is one of the images Scr_event_go_chk_sub treats as a
                // treasure box.
                gchr_Chara(app, app.eveChrCnt, (short)boxX, (short)boxY, KEY_DIR_ANA_ALL4, 3, 8, 1, (short)boxNo, 0, (short)boxPara, 0, 0, 0, 0, 0, 0, 0);
                itemNumTbxTbl[tboxCnt] = itemNo;
                gameSystem.ItemTbxPicChangeTbl picTbl = getClassItemTbxPicChangeTbl(app, tboxCnt, -1);
                tboxCnt++;
                itemNumTbxTblMax = tboxCnt;
                // Without a picture table entry the image set by gchr_Chara is kept; otherwise
                // tbox_open_chk on this box's index (tboxCnt - 1) chooses picOp or picCl.
                if (picTbl != null) {
                    if (tbox_open_chk(app, app.scr_hensu[299], tboxCnt - 1) != 0) {
                        app.gchr_image_num[chrNo] = (sbyte)picTbl.picOp;
                    } else {
                        app.gchr_image_num[chrNo] = (sbyte)picTbl.picCl;
                    }
                }
                app.eveChrCnt++;
            }
            boxNo++;
        }
    }
    /// <summary>
    /// Rebuilds warp slots: the first makWorpCnt come from script byte code and are added or
    /// removed like event characters, and the map's own warps are appended after them once, flagged
    /// 8.
    /// </summary>
    private void worp_make_ctrl(gameSystem.GameLib app) {
        app.worp_chr_cnt = app.makWorpCnt;
        int idx = 0;
        int worpIdx, offX, offY;
        for (; idx < app.worp_chr_cnt; idx++) {
            worpIdx = app.makWorpIdx[idx];
            // Removing a warp clears its mini map point; a map redraw is needed only if it had an
            // image.
            if (app.worp_flg[idx] != 0) {
                if (worpIdx == 0) {
                    app.worp_flg[idx] = 0;
                    mini_map_point_set(app, app.worp_x[idx], app.worp_y[idx], app.worp_atr_size_x[idx], app.worp_atr_size_y[idx], 1);
                    if (app.worp_image_num[idx] != 0) {
                        app.map_rewrite_flg = 1;
                    }
                }
            } else if (worpIdx != 0) {
                int cellX = get_byte_code(app, worpIdx + 4);
                int cellY = get_byte_code(app, worpIdx + 5);
                app.worp_flg[idx] = 1;
                // Cell coordinates become positions by multiplying with USER_KEY_BUTTON_MAX; the
                // height comes from map_dat_height at that cell, masked with KEY_DIR_1.
                app.worp_x[idx] = (short)(cellX * USER_KEY_BUTTON_MAX);
                app.worp_y[idx] = (short)(cellY * USER_KEY_BUTTON_MAX);
                app.worp_image_num[idx] = (sbyte)get_byte_code(app, worpIdx + 1);
                app.worp_muki[idx] = (sbyte)get_byte_code(app, worpIdx + 2);
                app.worp_height[idx] = (sbyte)(app.map_dat_height[cellX][cellY] & KEY_DIR_1);
                // A size byte above KEY_DIR_ANA_ALL has that amount removed and shifts the warp
                // position by KEY_DIR_18 on that axis.
                if (get_byte_code(app, worpIdx + 6) > KEY_DIR_ANA_ALL) {
                    app.worp_atr_size_x[idx] = (short)((get_byte_code(app, worpIdx + 6) - KEY_DIR_ANA_ALL) * USER_KEY_BUTTON_MAX);
                    app.worp_x[idx] += KEY_DIR_18;
                } else {
                    app.worp_atr_size_x[idx] = (short)(get_byte_code(app, worpIdx + 6) * USER_KEY_BUTTON_MAX);
                }
                if (get_byte_code(app, worpIdx + 7) > KEY_DIR_ANA_ALL) {
                    app.worp_atr_size_y[idx] = (short)((get_byte_code(app, worpIdx + 7) - KEY_DIR_ANA_ALL) * USER_KEY_BUTTON_MAX);
                    app.worp_y[idx] += KEY_DIR_18;
                } else {
                    app.worp_atr_size_y[idx] = (short)(get_byte_code(app, worpIdx + 7) * USER_KEY_BUTTON_MAX);
                }
                // Dividing then multiplying rounds a non-negative offset down to a multiple of
                // KEY_DIR_2; negative offsets are then clamped to 0.
                offX = get_byte_code(app, worpIdx + KEY_DIR_SC_UP) / KEY_DIR_2 * KEY_DIR_2;
                offY = get_byte_code(app, worpIdx + KEY_DIR_SC_DN) / KEY_DIR_2 * KEY_DIR_2;
                if (offX < 0) {
                    offX = 0;
                }
                if (offY < 0) {
                    offY = 0;
                }
                app.worp_para[idx][0] = get_byte_code(app, worpIdx + 8) * USER_KEY_BUTTON_MAX + offX;
                app.worp_para[idx][1] = get_byte_code(app, worpIdx + 9) * USER_KEY_BUTTON_MAX + offY;
                // The two extra parameters are sign-extended bytes; -49 in the fourth one makes
                // the warp count only three parameters.
                app.worp_para[idx][2] = (sbyte)get_byte_code(app, worpIdx + 10);
                app.worp_para[idx][3] = (sbyte)get_byte_code(app, worpIdx + 11);
                if (app.worp_para[idx][3] == -49) {
                    app.worp_para_cnt[idx] = 3;
                } else {
                    app.worp_para_cnt[idx] = 4;
                }
                app.worp_map_name[idx] = (sbyte)get_byte_code(app, worpIdx + 14);
                app.worp_bit_num[idx] = (sbyte)get_byte_code(app, worpIdx + KEY_DIR_1);
                if (app.worp_bit_num[idx] != 0) {
                    mini_map_point_set(app, app.worp_x[idx], app.worp_y[idx], app.worp_atr_size_x[idx], app.worp_atr_size_y[idx], 2);
                }
                app.worp_target_atr_size_x[idx] = USER_KEY_BUTTON_MAX;
                app.worp_target_atr_size_y[idx] = USER_KEY_BUTTON_MAX;
            }
        }
        // Map warps are written only while map_worp_make_flg is 0, yet worp_chr_cnt always adds
        // map_worp_cnt, so the count still covers them on later calls; this relies on them staying
        // at the slots just after makWorpCnt.
        if (app.map_worp_make_flg == 0) {
            worpIdx = app.worp_chr_cnt;
            idx = 0;
            for (; idx < app.map_worp_cnt; idx++) {
                app.worp_flg[worpIdx] = 8;
                // Map warp positions are masked as unsigned bytes and scaled by map_cel_size,
                // while their sizes are scaled by USER_KEY_BUTTON_MAX.
                app.worp_x[worpIdx] = (short)((app.map_worp[idx][0] & 255) * app.map_cel_size);
                app.worp_y[worpIdx] = (short)((app.map_worp[idx][1] & 255) * app.map_cel_size);
                app.worp_image_num[worpIdx] = 0;
                app.worp_muki[worpIdx] = app.map_worp[idx][2];
                app.worp_height[worpIdx] = app.map_worp[idx][5];
                app.worp_atr_size_x[worpIdx] = (short)(app.map_worp[idx][3] * USER_KEY_BUTTON_MAX);
                app.worp_atr_size_y[worpIdx] = (short)(app.map_worp[idx][4] * USER_KEY_BUTTON_MAX);
                // The destination is moved toward the middle of the target area: a target 3 cells
                // wide gives (3-1)*USER_KEY_BUTTON_MAX/2, exactly one USER_KEY_BUTTON_MAX step;
                // widths of 0 or 1 give no offset.
                offX = (app.map_worp[idx][9] - 1) * USER_KEY_BUTTON_MAX / 2;
                offY = (app.map_worp[idx][10] - 1) * USER_KEY_BUTTON_MAX / 2;
                if (offX < 0) {
                    offX = 0;
                }
                if (offY < 0) {
                    offY = 0;
                }
                app.worp_para[worpIdx][0] = (app.map_worp[idx][6] & 255) * app.map_cel_size + offX;
                app.worp_para[worpIdx][1] = (app.map_worp[idx][7] & 255) * app.map_cel_size + offY;
                app.worp_para[worpIdx][2] = app.map_worp[idx][2];
                app.worp_para_cnt[worpIdx] = 3;
                app.worp_map_name[worpIdx] = 0;
                app.worp_bit_num[worpIdx] = 0;
                app.worp_target_atr_size_x[worpIdx] = (short)(app.map_worp[idx][9] * USER_KEY_BUTTON_MAX);
                app.worp_target_atr_size_y[worpIdx] = (short)(app.map_worp[idx][10] * USER_KEY_BUTTON_MAX);
                mini_map_point_set(app, app.worp_x[worpIdx], app.worp_y[worpIdx], app.worp_atr_size_x[worpIdx], app.worp_atr_size_y[worpIdx], 2);
                worpIdx++;
            }
            app.map_worp_make_flg = 1;
        }
        app.worp_chr_cnt += app.map_worp_cnt;
    }
    /// <summary>
    /// Syncs monster slots, which start at mst_chr_idx: an active slot without flg2 bit 2 and with
    /// a zero make entry is parked (flag KEY_DIR_3, flg2 2, type 2); a parked slot with a nonzero
    /// entry is cleared and rebuilt from byte code. A slot with neither flag bit 1 nor flg2 bit 2
    /// is never built here.
    /// </summary>
    private void sub_mst_make_ctrl(gameSystem.GameLib app) {
        app.mst_chr_cnt = app.makMstCnt;
        for (int idx = 0; idx < app.mst_chr_cnt; idx++) {
            int makIdx = app.makMstIdx[idx];
            int chr = idx + app.mst_chr_idx;
            if ((app.gchr_flg[chr] & 1) != 0 && (app.gchr_flg2[chr] & 2) == 0) {
                if (makIdx == 0) {
                    app.gchr_flg[chr] = KEY_DIR_3;
                    app.gchr_flg2[chr] = 2;
                    app.gchr_char_type[chr] = 2;
                    app.map_rewrite_flg = 1;
                }
            } else if (makIdx != 0 && (app.gchr_flg2[chr] & 2) != 0) {
                app.gchr_flg[chr] = 0;
                app.gchr_flg2[chr] = 0;
                sbyte dirs = (sbyte)get_byte_code(app, makIdx + 3);
                gchr_Chara(app, chr, (short)get_byte_code(app, makIdx + 4), (short)get_byte_code(app, makIdx + 5), (sbyte)get_byte_code(app, makIdx + 1), (sbyte)get_byte_code(app, makIdx + 2), (sbyte)(dirs >> 4 & KEY_DIR_1), (sbyte)(dirs & KEY_DIR_1), (short)get_byte_code(app, makIdx + 6), (short)get_byte_code(app, makIdx + 7), (short)get_byte_code(app, makIdx + 8), (short)get_byte_code(app, makIdx + 9), (short)get_byte_code(app, makIdx + 10), (sbyte)get_byte_code(app, makIdx + 11), (sbyte)get_byte_code(app, makIdx + KEY_DIR_SC_UP), 0, -1, 0);
            }
        }
    }
    /// <summary>
    /// Same add and park logic as sub_mst_make_ctrl, applied to object slots from obj_chr_idx using
    /// the object make table.
    /// </summary>
    private void sub_obj_make_ctrl(gameSystem.GameLib app) {
        app.obj_chr_cnt = app.makObjCnt;
        for (int idx = 0; idx < app.obj_chr_cnt; idx++) {
            int makIdx = app.makObjIdx[idx];
            int chr = idx + app.obj_chr_idx;
            if ((app.gchr_flg[chr] & 1) != 0 && (app.gchr_flg2[chr] & 2) == 0) {
                if (makIdx == 0) {
                    app.gchr_flg[chr] = KEY_DIR_3;
                    app.gchr_flg2[chr] = 2;
                    app.gchr_char_type[chr] = 2;
                    app.map_rewrite_flg = 1;
                }
            } else if (makIdx != 0 && (app.gchr_flg2[chr] & 2) != 0) {
                app.gchr_flg[chr] = 0;
                app.gchr_flg2[chr] = 0;
                sbyte dirs = (sbyte)get_byte_code(app, makIdx + 3);
                gchr_Chara(app, chr, (short)get_byte_code(app, makIdx + 4), (short)get_byte_code(app, makIdx + 5), (sbyte)get_byte_code(app, makIdx + 1), (sbyte)get_byte_code(app, makIdx + 2), (sbyte)(dirs >> 4 & KEY_DIR_1), (sbyte)(dirs & KEY_DIR_1), (short)get_byte_code(app, makIdx + 6), (short)get_byte_code(app, makIdx + 7), (short)get_byte_code(app, makIdx + 8), (short)get_byte_code(app, makIdx + 9), (short)get_byte_code(app, makIdx + 10), (sbyte)get_byte_code(app, makIdx + 11), (sbyte)get_byte_code(app, makIdx + KEY_DIR_SC_UP), 0, -1, 0);
            }
        }
    }
    /// <summary>
    /// Mode 0 both checks and starts the event.
    /// </summary>
    private bool Scr_event_go_chk(gameSystem.GameLib app, short ev_num) {
        return Scr_event_go_chk_sub(app, ev_num, 0);
    }
    /// <summary>
    /// Decides whether touching character ev_num starts an event; mode 0 also starts it, any other
    /// mode only reports. Flag bit 536870912 on the character, a running event (scr_flg[KEY_DIR_22]
    /// or scr_hensu[3]) or character type 1 blocks it.
    /// </summary>
    private bool Scr_event_go_chk_sub(gameSystem.GameLib app, short ev_num, sbyte mode) {
        int makIdx, evType, goOk;
        bool result = false;
        if ((app.gchr_flg[ev_num] & 536870912) == 0 && app.scr_flg[KEY_DIR_22] == 0 && app.scr_hensu[3] == 0 && app.gchr_char_type[ev_num] != 1) {
            // These script variables are written before any event is found, so they change even
            // when false is returned.
            app.scr_hensu[2] = app.scr_hensu[KEY_DIR_1];
            app.scr_hensu[10] = (short)(ev_num & 255);
            app.scr_hensu[294] = app.gchr_object_x[app.plyIdx];
            app.scr_hensu[295] = app.gchr_object_y[app.plyIdx];
            evType = -1;
            makIdx = -1;
            // Treasure box images bypass the script lookup: the event type is KEY_DIR_SC_DN and
            // makParDat gets the box index plus fields 3 and 4 of its tbox_data record.
            if (app.gchr_image_num[ev_num] == KEY_DIR_ANA_ALL4 || app.gchr_image_num[ev_num] == KEY_DIR_ALL || app.gchr_image_num[ev_num] == 57) {
                evType = KEY_DIR_SC_DN;
                int tboxPos = app.gchr_para1[ev_num] * 14;
                app.makParDat[0] = (short)app.gchr_para1[ev_num];
                app.makParDat[1] = tbox_data[tboxPos + 3];
                app.makParDat[2] = tbox_data[tboxPos + 4];
            } else {
                makIdx = scr_action_chk_sub(app, app.scr_hensu[KEY_DIR_1], tbl_make_base[1], tbl_make_makFlg[1], mode);
            }
            if (makIdx >= 0 || evType != -1) {
                if (evType == -1) {
                    evType = get_byte_code(app, makIdx + 1);
                }
                // Type 0 means no event; type KEY_DIR_8 also needs eve_msg_go_chk to agree, and
                // type 4 clears the parameter count unless parameters were already set.
                if (evType != 0) {
                    goOk = 1;
                    if (evType == KEY_DIR_8 && !eve_msg_go_chk(app)) {
                        goOk = 0;
                    }
                    if (goOk == 1) {
                        if (evType == 4 && app.set_par_flg == 0) {
                            app.makParCnt = 0;
                        }
                        // Starting sets scr_flg[KEY_DIR_22] and scr_hensu[3], which the entry test
                        // above checks, so no second event starts until they are cleared.
                        if (mode == 0) {
                            app.movKey = 0;
                            app.eve_chr_num = ev_num;
                            app.scr_hensu[3] = (short)evType;
                            app.scr_hensu[0] = 2;
                            app.scr_flg[KEY_DIR_22] = 1;
                        }
                        result = true;
                    }
                }
            }
        }
        return result;
    }
    /// <summary>
    /// When the script locks input, the route walk, pending next position, analog touch state and
    /// last key positions are cleared so none of them carries over; while unlocked, flag KEY_DIR_23
    /// cancels the route and an open menu clears everything the same way.
    /// </summary>
    private bool Scr_lock_chk(gameSystem.GameLib app) {
        bool locked = Scr_lock_chk_sub(app);
        if (locked) {
            route_move = 0;
            app.ply_next_pos_before_x = -1;
            app.ply_next_pos_before_y = -1;
            sys_ana_touch_on_time = 0;
            sys_ana_touch_on_flg = 0;
            sys_ana_touch_set_flg = 0;
            sys_ana_touch_set_x = 0;
            sys_ana_touch_set_y = 0;
            old_last_key_pos_on_x = 0;
            old_last_key_pos_on_y = 0;
        } else {
            if (app.scr_flg[KEY_DIR_23] != 0) {
                route_move = 0;
                app.ply_next_pos_before_x = -1;
                app.ply_next_pos_before_y = -1;
            }
            if (app.mnuFlg != 0) {
                route_move = 0;
                app.ply_next_pos_before_x = -1;
                app.ply_next_pos_before_y = -1;
                sys_ana_touch_on_time = 0;
                sys_ana_touch_on_flg = 0;
                sys_ana_touch_set_flg = 0;
                sys_ana_touch_set_x = 0;
                sys_ana_touch_set_y = 0;
                old_last_key_pos_on_x = 0;
                old_last_key_pos_on_y = 0;
            }
            // A pending key-wait request is turned into a wait of 10 once, and only while
            // unlocked.
            if (sys_msg_key_wait_req != 0) {
                sys_msg_key_wait_req = 0;
                sys_msg_key_wait = 10;
            }
        }
        return locked;
    }
    /// <summary>
    /// Order matters: a running message timer locks without touching the window flags, and wait
    /// modes 3 and 9 unlock as soon as mov_next_chk is false, even if an event is still running.
    /// </summary>
    private bool Scr_lock_chk_sub(gameSystem.GameLib app) {
        if (app.scr_msg_wait_time > 0) {
            return true;
        }
        // A pending NPC event locks unless player_walk_end_flg is 7.
        if (app.npc_eve_req != -1 && app.player_walk_end_flg != 7) {
            shared_data.sys_window_flg |= SYS_KEY_BUTTON_ON;
            return true;
        }
        if (app.scr_msg_wait == 3 || app.scr_msg_wait == 9) {
            if (!app.mov_next_chk) {
                return false;
            }
        }
        if (app.scr_flg[KEY_DIR_22] != 0 || app.scr_hensu[3] != 0 || app.chr_mov_flg != 0 || app.scr_msg_idx != -1 || app.scr_msg_wait != 0) {
            shared_data.sys_window_flg |= SYS_KEY_BUTTON_ON;
            if (app.scr_msg_wait == 2) {
                // -257 is ~256, so in wait mode 2 that bit of sys_window_flg is cleared after the
                // key button bit is set.
                shared_data.sys_window_flg &= -257;
            }
            return true;
        }
        return false;
    }
}
