/*
 * Draws the scrolling tile map for one or two side-by-side views, plus a zoomed-out mini map, and
 * keeps each view's scroll state. For each view, gctrl_v2_ctrl_draw loads that view's saved scroll
 * fields into the shared app fields. It then draws the base layer, the characters and the overlay
 * layers by calling gctrl_scr_map_write with different put_mode values, and stores the fields back
 * afterwards. gctrl_scr_map_write eases scr_x/scr_y toward the target scroll position and passes
 * the result to gctrl_map_write, which walks the visible cells column by column. mini_map_write
 * borrows the same shared fields for a temporary view and restores them afterwards.
 * gctrl_v2_scr_push and gctrl_v2_scr_pop copy a view's slot into and out of the shared fields, and
 * the remaining methods set or look up which character each view follows and its scroll bounds.
 */
using UnityEngine;

public partial class gameSystem {
    /// <summary>
    /// Per map picture index: a pair whose first entry is a base-layer pattern that gctrl_map_write
    /// draws as the second entry while scr_hensu[1096] is positive.
    /// </summary>
    private short[][] kakusi_yuka_tbl;
    // animated parts of each map picture (callers check the length); none here
    private short[][][][] map_ani_ofs_tbl = { };
    /// <summary>
    /// Shake offsets as (x, y) rows; gctrl_scr_map_write picks row (elapsed effect time % 6), so
    /// six rows are read.
    /// </summary>
    private sbyte[][] shake_pos_tbl;
    // per map: (stop area, pattern) pairs for the ground outside the scroll bounds; none here
    private short[][] map_over_ptn_tbl = {
        new short[] { },
        new short[] { },
        new short[] { },
        new short[] { }
    };
    // fade of the walk-target mark, one step every 4 frames (100 - value is drawn)
    private int[] mark_alpha_tbl = { 0, 10, 20, 30, 40, 50, 40, 30, 20, 10 };
    // part drawn for empty ground of each map (-1 = a blank tile)
    private short[] map_null_parts_idx_tbl = { -1, -1, -1, -1 };
    /// <summary>
    /// Per null_parts_map_num: this value times KEY_DIR_2 is the pattern number that splits overlay
    /// layer 1 (at or above it) from layer 2 (below it).
    /// </summary>
    private sbyte[] map_kabuse_start_tbl;
    /// <summary>
    /// Cleared whenever the mini map is drawn through the counter path in gctrl_v2_ctrl_draw.
    /// </summary>
    private static int mini_map_write_flg;
    /// <summary>
    /// Any positive value lets the mini map be drawn even when the usual conditions fail, as long
    /// as no menu is open.
    /// </summary>
    private static int mini_map_write_flg_cnt;

    /// <summary>
    /// Moves the view's scroll position toward its target and draws one map layer there. put_mode 0
    /// is the base layer, 1 to 3 are overlay layers from the extra map data, and 999 is the mini
    /// map. Only 0 and 999 move the scroll position, so overlay calls made after the base call
    /// reuse the position it produced.
    /// </summary>
    private void gctrl_scr_map_write(GameLib app, int xpos, int ypos, int put_mode)
    {
        // While libra_mode_flg is set, the view is pinned to the stored camera position. Value 2
        // instead restores the backed-up position once and clears the flag, so later calls scroll
        // normally.
        if (app.libra_mode_flg != 0) {
            if (app.libra_mode_flg == 2) {
                app.scr_x = app.scr_now_x = app.libra_scr_x_bk;
                app.scr_y = app.scr_now_y = app.libra_scr_y_bk;
                app.libra_mode_flg = 0;
            } else {
                app.scr_x = app.scr_now_x = app.libra_cam_x;
                app.scr_y = app.scr_now_y = app.libra_cam_y;
            }
        }
        if (app.map_size_x == 0) {
            return;
        }
        // Drawing happens only for the mini map, when a rewrite is requested, or when the low bit
        // of cptDrw is set; otherwise the call changes nothing further.
        if (put_mode == 999 || app.map_rewrite_flg != 0 || (app.cptDrw & 1) != 0) {
            int diffX = 0;
            int diffY = 0;
            int shakeX = 0;
            int shakeY = 0;
            int shakeIdx = 0;
            if (put_mode == 0 || put_mode == 999) {
                // The target is scr_now plus the add_scr offset; diffX/diffY keep the sign while
                // distX/distY become magnitudes.
                int distX = diffX = app.scr_now_x + app.add_scr_x - app.scr_x;
                int distY = diffY = app.scr_now_y + app.add_scr_y - app.scr_y;
                if (distX < 0) {
                    distX = -distX;
                }
                if (distY < 0) {
                    distY = -distY;
                }
                // Jump straight to the target when a snap is pending (next_sroll_init), when scr_x
                // holds -9999, or when the target is over 320 dots away on either axis. Each snap
                // uses up one count of a positive next_sroll_init.
                if (app.next_sroll_init != 0 || app.scr_x == -9999 || distX > 320 || distY > 320) {
                    app.scr_x = app.scr_now_x + app.add_scr_x;
                    app.scr_y = app.scr_now_y + app.add_scr_y;
                    if (app.next_sroll_init > 0) {
                        app.next_sroll_init -= 1;
                    }
                } else {
                    int maxStep;
                    // With scroll flag KEY_DIR_SC_DN set on the base layer, the cap is ten cells,
                    // which is effectively a snap. Otherwise the cap is one cell divided by
                    // cel_move_cnt, doubled when the player is not warp-walking, locked or pushing
                    // and speed_max_chk, scroll flag KEY_DIR_23 or the player's
                    // SYS_KEY_BUTTON_MOVE_END bit is set.
                    if (put_mode == 0 && app.scr_flg[KEY_DIR_SC_DN] != 0) {
                        maxStep = USER_KEY_BUTTON_MAX * 10;
                    } else {
                        maxStep = USER_KEY_BUTTON_MAX / cel_move_cnt;
                        if (app.worpWalk == 0 && !Scr_lock_chk(app) && app.pshChr == -1) {
                            if (speed_max_chk(app) != 0 || app.scr_flg[KEY_DIR_23] != 0 || (app.gchr_flg[app.plyIdx] & SYS_KEY_BUTTON_MOVE_END) != 0) {
                                maxStep = USER_KEY_BUTTON_MAX / cel_move_cnt * 2;
                            }
                        }
                    }
                    // If the remaining distance plus the pending work offset fits within maxStep,
                    // the axis lands on its target; otherwise it moves maxStep minus the work
                    // offset in the target's direction. Example: distX 40, work 0, maxStep 16
                    // moves scr_x 16 dots toward the target.
                    if (distX + app.add_scr_x_work <= maxStep) {
                        app.scr_x = app.scr_now_x + app.add_scr_x;
                    } else {
                        if (distX + app.add_scr_x_work > maxStep) {
                            distX = maxStep - app.add_scr_x_work;
                        }
                        if (diffX < 0) {
                            distX *= -1;
                        }
                        app.scr_x += distX + app.add_scr_y_work;
                    }
                    if (distY + app.add_scr_y_work <= maxStep) {
                        app.scr_y = app.scr_now_y + app.add_scr_y;
                    } else {
                        if (distY + app.add_scr_y_work > maxStep) {
                            distY = maxStep - app.add_scr_y_work;
                        }
                        if (diffY < 0) {
                            distY *= -1;
                        }
                        app.scr_y += distY + app.add_scr_y_work;
                    }
                }
            }
            shakeX = shakeY = 0;
            if (put_mode == 0 || put_mode == 1 || put_mode == 2 || put_mode == 3) {
                // Shake applies to the normal map layers, not the mini map, while effect 7 has
                // more than one tick left. The offset is added only to the position passed on, not
                // stored. The base layer first fills the whole screen with colour 0, so any edge
                // uncovered by the offset has a defined colour.
                if (app.efe_draw_flg == 7 && app.efe_draw_time > 1) {
                    shakeIdx = (app.efe_draw_st_time - app.efe_draw_time) % 6;
                    shakeX = shake_pos_tbl[shakeIdx][0];
                    shakeY = shake_pos_tbl[shakeIdx][1];
                    if (put_mode == 0) {
                        __setColor(app, 0);
                        shared_data.fill_tex_no = -1;
                        _fillRect(-screen_ofx, -screen_ofy, screen_width, screen_height);
                    }
                }
            }
            // xpos/ypos is the view's screen position; the put sizes are counts of cells.
            gctrl_map_write(app, app.map_rewrite_flg, xpos, ypos, app.scr_x + shakeX, app.scr_y + shakeY, app.scr_put_size_x, app.scr_put_size_y, put_mode);
        }
    }
    
    /// <summary>
    /// Draws one layer covering sizex × sizey cells from screen position (wx, wy), with the map
    /// scrolled to dot position (sx, sy). It walks columns left to right and, within each column,
    /// rows top to bottom. The first column and row are narrowed by the part of the cell scrolled
    /// off, and the last ones are trimmed to end at the area's edge.
    /// </summary>
    private void gctrl_map_write(GameLib app, int mode, int wx, int wy, int sx, int sy, int sizex, int sizey, int put_mode)
    {
        int drawX, drawY, startY, startTileY;
        int minTileX, maxTileX, minTileY, maxTileY;
        int srcOfsX, srcOfsY, firstSrcOfsY;
        int cellW, cellH, firstCellH;
        int saved3gs, ptn, over, work;
        int aniIdx, aniFrames, aniWait, aniBase;
        // 9999 means no animation table is in use.
        int aniTblIdx = 9999;
        int tileCntX = sizex;
        int tileCntY = sizey;
        int stopArea;
        // 65535 reads as -1 once cast to short, so by default cells outside the bounds count as
        // empty.
        int outsidePtn = 65535;
        int aniMode = put_mode;
        int pngIdx = 0;
        if (app.map_size_x == 0) {
            return;
        }
        // From here on, sizex/sizey hold the right and bottom edges in screen dots rather than
        // cell counts.
        wx -= screen_ofx;
        wy -= screen_ofy;
        sizex = wx + USER_KEY_BUTTON_MAX * sizex;
        sizey = wy + USER_KEY_BUTTON_MAX * sizey;
        cellW = cellH = USER_KEY_BUTTON_MAX;
        // srcOfsX is the dot offset into the first cell, kept non-negative for negative scroll
        // positions. Example with 64-dot cells: sx = -10 gives 64 - 10 = 54, so the first column
        // is 10 dots wide (cellW); sx = -64 gives 64 % 64 = 0, a full cell.
        if (sx < 0) {
            srcOfsX = USER_KEY_BUTTON_MAX - -sx % USER_KEY_BUTTON_MAX;
            srcOfsX %= USER_KEY_BUTTON_MAX;
        } else {
            srcOfsX = sx % USER_KEY_BUTTON_MAX;
        }
        if (srcOfsX != 0) {
            cellW = USER_KEY_BUTTON_MAX - srcOfsX;
        }
        if (sy < 0) {
            srcOfsY = USER_KEY_BUTTON_MAX - -sy % USER_KEY_BUTTON_MAX;
            srcOfsY %= USER_KEY_BUTTON_MAX;
        } else {
            srcOfsY = sy % USER_KEY_BUTTON_MAX;
        }
        if (srcOfsY != 0) {
            cellH = USER_KEY_BUTTON_MAX - srcOfsY;
        }
        firstCellH = cellH;
        // Converts dots to a cell index rounding down, since C# integer division truncates toward
        // zero. With 64-dot cells, sx = -10 gives -73 / 64 = -1 rather than 0.
        if (sx < 0) {
            sx = (sx - 63) / USER_KEY_BUTTON_MAX;
        } else {
            sx /= USER_KEY_BUTTON_MAX;
        }
        if (sy < 0) {
            sy = (sy - 63) / USER_KEY_BUTTON_MAX;
        } else {
            sy /= USER_KEY_BUTTON_MAX;
        }
        // The starting row values are saved so each column restarts from the same row, offset and
        // height.
        startY = wy;
        startTileY = sy;
        firstSrcOfsY = srcOfsY;
        // Scroll bounds in cells; cells outside them use the outside pattern or are skipped.
        minTileX = app.scr_min_x / USER_KEY_BUTTON_MAX;
        maxTileX = app.scr_max_x / USER_KEY_BUTTON_MAX;
        minTileY = app.scr_min_y / USER_KEY_BUTTON_MAX;
        maxTileY = app.scr_max_y / USER_KEY_BUTTON_MAX;
        __setColor(app, 0);
        // For the mini map, the end edges are divided by mini_map_zoom.
        if (put_mode == 999) {
            sizex /= app.mini_map_zoom;
            sizey /= app.mini_map_zoom;
        }
        // sys_flag_3gs is restored at the end. The mini map keeps it as 0 or 1, and the other
        // layers draw with it cleared.
        saved3gs = shared_data.sys_flag_3gs;
        if (put_mode == 999) {
            if (saved3gs != 0) {
                shared_data.sys_flag_3gs = 1;
            } else {
                shared_data.sys_flag_3gs = 0;
            }
        } else {
            shared_data.sys_flag_3gs = 0;
            // Layer 3 shares layer 2's animation table.
            if (aniMode >= 2) {
                aniMode = 2;
            }
            pngIdx = gctrl_map_png_idx_get(app);
            // Animations apply only when scr_flg[139] is clear and the map picture has a table
            // whose first entry for this layer is not -1.
            if (app.scr_flg[139] == 0 && pngIdx >= 0 && pngIdx < map_ani_ofs_tbl.Length && map_ani_ofs_tbl[pngIdx][aniMode][0][0] != -1) {
                aniTblIdx = pngIdx;
            }
        }
        // Under layer zoom, the area is widened by half the cell count on each side so the wider
        // zoomed view is covered. Example: 10 cells across gives work 5, so drawing starts 5 cells
        // further left and ends 5 cells further right.
        if (layer_zoom[1] != 1f || zoom_normal_flg != 0) {
            work = (tileCntX + 1) / 2;
            wx -= work * USER_KEY_BUTTON_MAX;
            sx -= work;
            sizex += work * USER_KEY_BUTTON_MAX;
            work = (tileCntY + 1) / 2;
            wy -= work * USER_KEY_BUTTON_MAX;
            sy -= work;
            sizey += work * USER_KEY_BUTTON_MAX;
            startY = wy;
            startTileY = sy;
        }
        // The base layer looks up the pattern for cells outside the bounds. map_over_ptn_tbl for
        // map scr_hensu[299] holds (stop area, pattern) pairs, and the first pair matching the
        // player's stop area wins; with no match, outsidePtn stays empty.
        if (put_mode == 0) {
            stopArea = map_stop_area_chk(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx]);
            work = 0;
            for (; work < map_over_ptn_tbl[app.scr_hensu[299]].Length; work += 2) {
                if (map_over_ptn_tbl[app.scr_hensu[299]][work] == stopArea) {
                    outsidePtn = map_over_ptn_tbl[app.scr_hensu[299]][work + 1];
                    break;
                }
            }
        }
        // A texture position offset of 0.5 is used while cells are drawn and set back to 0 after
        // the loop.
        set_tex_pofs(0.5f);
        drawX = wx;
        while (drawX < sizex) {
            wy = startY;
            sy = startTileY;
            srcOfsY = firstSrcOfsY;
            cellH = firstCellH;
            drawY = wy;
            while (drawY < sizey) {
                // Outside the scroll bounds, overlay layers draw nothing, while the base layer and
                // the mini map use outsidePtn.
                if (sy < minTileY || sy >= maxTileY || sx < minTileX || sx >= maxTileX) {
                    if (put_mode == 1 || put_mode == 2 || put_mode == 3) {
                        ptn = -1;
                    } else {
                        ptn = outsidePtn;
                    }
                } else if (put_mode == 1 || put_mode == 2) {
                    // Overlay patterns are kept to 16 bits; -1 is tested as a short so both -1 and
                    // 65535 mean an empty cell.
                    ptn = app.map_ex_data[sx][sy];
                    if ((short)ptn != -1) {
                        ptn &= 65535;
                    }
                } else if (put_mode == 3) {
                    ptn = app.map_ex2_data[sx][sy];
                    if ((short)ptn != -1) {
                        ptn &= 65535;
                    }
                } else {
                    ptn = app.map_data_put[sx][sy] & 65535;
                    // While scr_hensu[1096] is positive, the first pattern listed in
                    // kakusi_yuka_tbl for this picture is drawn as the second.
                    if (app.scr_hensu[1096] > 0 && ptn == kakusi_yuka_tbl[pngIdx][0]) {
                        ptn = kakusi_yuka_tbl[pngIdx][1];
                    }
                }
                // An empty base cell falls back to map_null_parts_idx_tbl; if that is -1 too, a
                // blank tile (-1) is drawn. The mini map draws empty cells as blank tiles without
                // the fallback, and overlay layers draw nothing for them.
                if ((short)ptn == -1 && put_mode == 0) {
                    ptn = map_null_parts_idx_tbl[app.null_parts_map_num] & 65535;
                }
                if ((short)ptn == -1) {
                    if (put_mode == 0) {
                        drawImageMap(app, -1, drawX, drawY, srcOfsX, srcOfsY, cellW, cellH);
                    } else if (put_mode == 999) {
                        drawImageMapSml(app, -1, drawX, drawY, srcOfsX, srcOfsY, cellW, cellH);
                    }
                } else {
                    if (put_mode != 999 && aniTblIdx != 9999) {
                        // Each animation entry holds the base pattern, the wait, then the extra
                        // frames, so the base counts as frame 0 and aniFrames is Length - 1.
                        // Example: entry {10, 8, 11, 12} gives 3 frames; sysTim 20 gives 20 / 8 =
                        // 2 and 2 % 3 = 2, so pattern 12 is drawn. Frame 0 leaves the base
                        // pattern.
                        for (aniIdx = 0; aniIdx < map_ani_ofs_tbl[aniTblIdx][aniMode].Length; aniIdx++) {
                            aniFrames = map_ani_ofs_tbl[aniTblIdx][aniMode][aniIdx].Length - 2 + 1;
                            aniBase = map_ani_ofs_tbl[aniTblIdx][aniMode][aniIdx][0];
                            aniWait = map_ani_ofs_tbl[aniTblIdx][aniMode][aniIdx][1];
                            if (aniBase == ptn) {
                                work = app.sysTim / aniWait % aniFrames;
                                if (work != 0) {
                                    ptn = map_ani_ofs_tbl[aniTblIdx][aniMode][aniIdx][2 + work - 1];
                                    break;
                                }
                            }
                        }
                    }
                    if (put_mode == 0) {
                        drawImageMap(app, ptn, drawX, drawY, srcOfsX, srcOfsY, cellW, cellH);
                    } else if (put_mode == 999) {
                        drawImageMapSml(app, ptn, drawX, drawY, srcOfsX, srcOfsY, cellW, cellH);
                    } else if (sx >= 0 && sy >= 0 && ptn != -1) {
                        if (put_mode == 1 && ptn >= map_kabuse_start_tbl[app.null_parts_map_num] * KEY_DIR_2) {
                            drawImageMapUP(app, ptn, drawX, drawY, srcOfsX, srcOfsY, cellW, cellH);
                        } else if (put_mode == 2 && ptn < map_kabuse_start_tbl[app.null_parts_map_num] * KEY_DIR_2) {
                            drawImageMapUP(app, ptn, drawX, drawY, srcOfsX, srcOfsY, cellW, cellH);
                        } else if (put_mode == 3) {
                            drawImageMapUP(app, ptn, drawX, drawY, srcOfsX, srcOfsY, cellW, cellH);
                        }
                    }
                }
                // Only the first row uses the scrolled offset; later rows start at the cell's top.
                srcOfsY = 0;
                // Advances by the height just drawn, then trims the next cell if it would cross
                // the bottom edge. Example with 64-dot cells: if drawY reaches sizey - 20, over is
                // 44 and the next cell is 20 dots high. On the mini map, the step is divided by
                // the zoom and the overshoot multiplied back up to source dots.
                if (put_mode == 999) {
                    drawY += cellH / app.mini_map_zoom;
                    cellH = USER_KEY_BUTTON_MAX;
                    if (drawY + USER_KEY_BUTTON_MAX / app.mini_map_zoom > sizey) {
                        over = drawY + USER_KEY_BUTTON_MAX / app.mini_map_zoom - sizey;
                        over *= app.mini_map_zoom;
                        cellH -= over;
                    }
                } else {
                    drawY += cellH;
                    cellH = USER_KEY_BUTTON_MAX;
                    if (drawY + USER_KEY_BUTTON_MAX > sizey) {
                        // put_mode 99 ends the column instead of drawing a trimmed cell.
                        if (put_mode != 99) {
                            over = drawY + USER_KEY_BUTTON_MAX - sizey;
                            cellH -= over;
                        } else {
                            drawY = sizey;
                        }
                    }
                }
                sy++;
            }
            // Columns follow the same rule as rows: the offset applies only to the first column,
            // and the width is trimmed at the right edge.
            srcOfsX = 0;
            if (put_mode == 999) {
                drawX += cellW / app.mini_map_zoom;
                cellW = USER_KEY_BUTTON_MAX;
                if (drawX + USER_KEY_BUTTON_MAX / app.mini_map_zoom > sizex) {
                    over = drawX + USER_KEY_BUTTON_MAX / app.mini_map_zoom - sizex;
                    over *= app.mini_map_zoom;
                    cellW -= over;
                }
            } else {
                drawX += cellW;
                cellW = USER_KEY_BUTTON_MAX;
                if (drawX + USER_KEY_BUTTON_MAX > sizex) {
                    if (put_mode != 99) {
                        over = drawX + USER_KEY_BUTTON_MAX - sizex;
                        cellW -= over;
                    } else {
                        drawX = sizex;
                    }
                }
            }
            sx++;
        }
        set_tex_pofs(0);
        // The base layer flushes the queued sprites itself, sorted, passing 0 as the last argument
        // where the other calls here pass 1.
        if (put_mode == 0) {
            SprReqSort(0, shared_data.spr_req_cnt);
            SprReqTrans(0, shared_data.spr_req_cnt, 0);
        }
        shared_data.sys_flag_3gs = saved3gs;
    }
    
    /// <summary>
    /// Draws the mini map at screen position (x, y), showing szx × szy cells around the character
    /// the current view follows. It adds a blinking square at that character and, on map
    /// scr_hensu[3708], a marker at the cell in scr_hensu[3709]/[3710]. Every shared scroll field
    /// it changes is saved first and restored at the end, so the main view's scrolling carries on.
    /// Nothing is drawn in split view.
    /// </summary>
    private void mini_map_write(GameLib app, int x, int y, int szx, int szy)
    {
        if (app.scr_hensu[290] != 0) {
            return;
        }
        int savePutSizeX = 0;
        int savePutSizeY = 0;
        int saveScrollInit = 0;
        int saveViewX = 0;
        int saveViewY = 0;
        int saveNowX = 0;
        int saveNowY = 0;
        savePutSizeX = app.scr_put_size_x;
        savePutSizeY = app.scr_put_size_y;
        int[] saveOfsX = new int[2];
        int[] saveOfsY = new int[2];
        saveOfsX[0] = app.v2_scr_ofs_x[0];
        saveOfsY[0] = app.v2_scr_ofs_y[0];
        saveOfsX[1] = app.v2_scr_ofs_x[1];
        saveOfsY[1] = app.v2_scr_ofs_y[1];
        saveScrollInit = app.next_sroll_init;
        saveViewX = app.view_x;
        saveViewY = app.view_y;
        saveNowX = app.scr_now_x;
        saveNowY = app.scr_now_y;
        int saveDotSizeX = 0;
        int saveDotSizeY = 0;
        int saveMaxX = 0;
        int saveMaxY = 0;
        saveDotSizeX = app.scr_put_dot_size_x;
        saveDotSizeY = app.scr_put_dot_size_y;
        saveMaxX = app.scr_max_x;
        saveMaxY = app.scr_max_y;
        int saveMinX = 0;
        int saveMinY = 0;
        saveMinX = app.scr_min_x;
        saveMinY = app.scr_min_y;
        int saveAddX = 0;
        int saveAddY = 0;
        int saveAddWorkX = 0;
        int saveAddWorkY = 0;
        saveAddX = app.add_scr_x;
        saveAddY = app.add_scr_y;
        saveAddWorkX = app.add_scr_x_work;
        saveAddWorkY = app.add_scr_y_work;
        int saveScrX = 0;
        int saveScrY = 0;
        saveScrX = app.scr_x;
        saveScrY = app.scr_y;
        // Sets up a temporary view in cells and dots, with no extra offset, centred on the
        // character.
        app.scr_put_size_x = szx;
        app.scr_put_size_y = szy;
        app.scr_put_dot_size_x = szx * 64;
        app.scr_put_dot_size_y = szy * 64;
        app.add_scr_x = app.add_scr_y = 0;
        app.add_scr_x_work = app.add_scr_y_work = 0;
        app.scr_now_x = app.gchr_x[app.v2_scr_chr] - app.scr_put_dot_size_x / 2;
        app.scr_now_y = app.gchr_y[app.v2_scr_chr] - app.scr_put_dot_size_y / 2;
        app.scr_x = app.scr_now_x;
        app.scr_y = app.scr_now_y;
        // Recomputes the scroll bounds for this view. next_sroll_init = 1 makes the following
        // scroll step snap straight to the target instead of easing.
        gctrl_scroll_base_pos_get(app, app.gchr_x[app.v2_scr_chr], app.gchr_y[app.v2_scr_chr]);
        app.next_sroll_init = 1;
        gctrl_scroll_map(app, app.gchr_x[app.v2_scr_chr], app.gchr_y[app.v2_scr_chr], 0, 0, app.scr_put_size_x * 64, app.scr_put_size_y * 64, 1);
        // scr_x is set again from scr_now after gctrl_scroll_map, so the mini map draws at the
        // position that call left.
        app.scr_x = app.scr_now_x;
        app.scr_y = app.scr_now_y;
        // The 2D offset moves the put_mode 999 drawing to the mini map's place, one dot up and
        // left of (x, y), and is cleared right after.
        shared_data.sys_2d_ofs_x = x - 1;
        shared_data.sys_2d_ofs_y = y - 1;
        gctrl_scr_map_write(app, 0, 0, 999);
        shared_data.sys_2d_ofs_x = 0;
        shared_data.sys_2d_ofs_y = 0;
        SprReqSort(0, shared_data.spr_req_cnt);
        SprReqTrans(0, shared_data.spr_req_cnt, 1);
        {
            int saveTexNo = 0;
            int markX = 0;
            int markY = 0;
            saveTexNo = shared_data.fill_tex_no;
            // The character's mini-map position is its dot offset from the view's left/top edge,
            // plus KEY_DIR_18, divided by the zoom.
            markX = x + (app.gchr_x[app.v2_scr_chr] - app.scr_x + KEY_DIR_18) / app.mini_map_zoom;
            markY = y + (app.gchr_y[app.v2_scr_chr] - app.scr_y + KEY_DIR_18) / app.mini_map_zoom;
            // Blinks: bit 2 of sysTim flips every 4 ticks between the marker colour and colour 0.
            if ((app.sysTim >> 2 & 1) != 0) {
                shared_data.fill_tex_no = -1;
                __setColor(app, 16718311);
            } else {
                __setColor(app, 0);
                shared_data.fill_tex_no = -1;
            }
            // A square one cell wide at mini-map scale (64 / zoom), centred on the mark.
            _fillRect(markX - 64 / app.mini_map_zoom / 2, markY - 64 / app.mini_map_zoom / 2, 64 / app.mini_map_zoom, 64 / app.mini_map_zoom);
            __setColor(app, 0);
            shared_data.fill_tex_no = saveTexNo;
            if (app.mapNum == app.scr_hensu[3708]) {
                int objX = 0;
                int objY = 0;
                int objOfsX = 0;
                int objOfsY = 0;
                objX = app.scr_hensu[3709] * 64;
                objY = app.scr_hensu[3710] * 64;
                objOfsX = objX - app.scr_x;
                objOfsY = objY - app.scr_y;
                // The object marker is drawn only if its cell overlaps the mini map's view.
                if (objOfsX + 64 / app.mini_map_zoom > 0 && objOfsX < app.scr_put_dot_size_x && objOfsY + 64 / app.mini_map_zoom > 0 && objOfsY < app.scr_put_dot_size_y) {
                    markX = x + objOfsX / app.mini_map_zoom;
                    markY = y + objOfsY / app.mini_map_zoom;
                    mini_map_obj_pos_draw(app, markX, markY, 64 / app.mini_map_zoom);
                }
            }
            // Restores every saved field so the main view continues from where it was.
            app.next_sroll_init = saveScrollInit;
            app.view_x = saveViewX;
            app.view_y = saveViewY;
            app.scr_now_x = saveNowX;
            app.scr_now_y = saveNowY;
            app.scr_put_dot_size_x = saveDotSizeX;
            app.scr_put_dot_size_y = saveDotSizeY;
            app.scr_max_x = saveMaxX;
            app.scr_max_y = saveMaxY;
            app.scr_min_x = saveMinX;
            app.scr_min_y = saveMinY;
            app.add_scr_x = saveAddX;
            app.add_scr_y = saveAddY;
            app.add_scr_x_work = saveAddWorkX;
            app.add_scr_y_work = saveAddWorkY;
            app.scr_x = saveScrX;
            app.scr_y = saveScrY;
            app.v2_scr_ofs_x[0] = saveOfsX[0];
            app.v2_scr_ofs_y[0] = saveOfsY[0];
            app.v2_scr_ofs_x[1] = saveOfsX[1];
            app.v2_scr_ofs_y[1] = saveOfsY[1];
            app.scr_put_size_x = savePutSizeX;
            app.scr_put_size_y = savePutSizeY;
        }
    }
    
    /// <summary>
    /// Draws the map scene for each active view, then the mini map, the split divider, the floor
    /// number and the top-level overlays. scr_hensu[290] is 0 for one view and 1 for two, and
    /// scr_hensu[291 + i] is the character that view i follows.
    /// </summary>
    private void gctrl_v2_ctrl_draw(GameLib app)
    {
        top_draw_chr_init(app);
        int viewIdx = 0;
        int markX = 0;
        int markY = 0;
        int save3gs = 0;
        for (viewIdx = 0; viewIdx <= app.scr_hensu[290]; viewIdx++) {
            app.v2_scr_idx = viewIdx;
            app.v2_scr_chr = app.scr_hensu[291 + viewIdx];
            // Loads view i's saved scroll state into the shared fields; v2_scr_pop at the end of
            // the loop stores it back, so the two calls must stay paired.
            v2_scr_push(app, viewIdx);
            // Clipping is off during zoomed drawing and turned back on after the view.
            if (layer_zoom[1] != 1f || zoom_normal_flg != 0) {
                clip_enable_flg = false;
            }
            // A single view scrolls over the whole screen; in split view the area passed is half
            // the screen width.
            if (app.scr_hensu[290] == 0) {
                gctrl_scroll_map(app, app.gchr_x[app.v2_scr_chr], app.gchr_y[app.v2_scr_chr], 0, 0, screen_width, screen_height, 0);
            } else {
                gctrl_scroll_map(app, app.gchr_x[app.v2_scr_chr], app.gchr_y[app.v2_scr_chr], screen_width / 2, 0, screen_width / 2, screen_height, 0);
            }
            // mini_map_posi is copied out before drawing and reset to -1 after the layers are
            // drawn.
            mini_map_posi_w = mini_map_posi;
            // The call order sets the stacking: base map, characters drawn underneath, layer 2, a
            // sprite flush, effects and characters, then layers 1 and 3 over them, then markers,
            // balloons and top objects. While scr_flg[59] is set or a menu is open, the map is
            // skipped and only a 1 × 1 rectangle in colour 0 is filled.
            if (app.scr_flg[59] == 0 && app.mnuFlg == 0) {
                gctrl_scr_map_write(app, app.v2_scr_ofs_x[viewIdx], app.v2_scr_ofs_y[viewIdx], 0);
                char_disp_sub2(app);
                gctrl_scr_map_write(app, app.v2_scr_ofs_x[viewIdx], app.v2_scr_ofs_y[viewIdx], 2);
                SprReqSort(0, shared_data.spr_req_cnt);
                SprReqTrans(0, shared_data.spr_req_cnt, 1);
                cobweb_draw(app);
                DrawFootPrint(app);
                char_disp(app);
                gctrl_scr_map_write(app, app.v2_scr_ofs_x[viewIdx], app.v2_scr_ofs_y[viewIdx], 1);
                gctrl_scr_map_write(app, app.v2_scr_ofs_x[viewIdx], app.v2_scr_ofs_y[viewIdx], 3);
                char_disp_sub(app);
                // The walk-target mark is drawn only when a target is set and ply_next_talk_id is
                // not 9999. Map coordinates become screen coordinates by subtracting the scroll
                // position and adding the map write and stop offsets.
                if (app.ply_next_pos_disp_x >= 0 && app.ply_next_pos_disp_y >= 0 && app.ply_next_talk_id != 9999) {
                    markX = app.ply_next_pos_disp_x - app.scr_x + app.map_write_ofx + app.map_stop_err_ofx - screen_ofx;
                    markY = app.ply_next_pos_disp_y - app.scr_y + app.map_write_ofy - screen_ofy;
                    draw_ptn_sub2(app, 140, markX + 3, markY + 10, 100, 100, 0, 100 - mark_alpha_tbl[app.sysTim / 4 % 10], 100, 0, 0, 0, 0, 0, 0);
                }
                // An extra flush of the queued sprites runs with sys_flag_3gs cleared, and the
                // flag's value is kept afterwards.
                if (shared_data.sys_flag_3gs != 0) {
                    save3gs = shared_data.sys_flag_3gs;
                    shared_data.sys_flag_3gs = 0;
                    SprReqSort(0, shared_data.spr_req_cnt);
                    SprReqTrans(0, shared_data.spr_req_cnt, 1);
                    shared_data.sys_flag_3gs = save3gs;
                }
                fukidasi_draw(app);
                map_top_obj_chk(app);
                map_top_obj_draw(app);
                top_draw_chr_disp(app);
                SprReqSort(0, shared_data.spr_req_cnt);
                SprReqTrans(0, shared_data.spr_req_cnt, 1);
                mini_map_posi = -1;
            } else {
                __setColor(app, 0);
                _fillRect(0, 0, 1, 1);
            }
            if (layer_zoom[1] != 1f || zoom_normal_flg != 0) {
                clip_enable_flg = true;
            }
            v2_scr_pop(app, viewIdx);
        }
        int miniMapMode = 0;
        // Mode 1 draws the mini map in normal play. && binds tighter than ||, so the phase test
        // passes when no menu is open and scr_flg[KEY_DIR_MAX] is clear, or whenever the phase is
        // not KEY_DIR_SC_DN. Inside these checks, scr_flg[KEY_DIR_11] == 1 alone is enough.
        if (app.gamPha != KEY_DIR_27) {
            if (app.mnuFlg == 0 && app.scr_flg[KEY_DIR_MAX] == 0 || app.gamPha != KEY_DIR_SC_DN) {
                if (app.scr_hensu[301] == 0) {
                    if ((!Scr_lock_chk(app) && app.scr_msg_wait == 0 || (app.scr_hensu[3] == KEY_DIR_25 || app.scr_hensu[3] == KEY_DIR_26 || app.scr_hensu[3] == KEY_DIR_12 || app.scr_hensu[3] == KEY_DIR_13)) && (app.scr_flg[66] != 2 && app.auto_eve_chk_set_flg < 2) || app.scr_flg[KEY_DIR_11] == 1) {
                        miniMapMode = 1;
                    }
                }
            }
        }
        // Mode 2 draws the mini map anyway while the counter is positive and no menu is open,
        // clearing mini_map_write_flg.
        if (mini_map_write_flg_cnt > 0 && miniMapMode == 0 && mini_map_write_flg_cnt > 0 && app.mnuFlg == 0) {
            miniMapMode = 2;
            mini_map_write_flg = 0;
        }
        if (miniMapMode != 0) {
            draw_mini_map(app);
            if (miniMapMode == 2) {
                mini_map_write_flg = 0;
            }
        }
        // In split view, a bar 2 dots wide is drawn across view 1's left edge at full view height.
        if (app.scr_hensu[290] != 0) {
            __setColor(app, 16777215);
            _fillRect(app.v2_scr_ofs_x[1] - 1, app.v2_scr_ofs_y[1], 2, app.v2_scr_put_dot_size_y[1]);
        }
        map_floor_num_sp_get(app);
        if (app.map_floor_num_flo != 0) {
            map_floor_num_draw(app);
        }
        // Flushes the queued requests and starts a new batch at the camera layer's zoom before the
        // last overlays.
        req_flush(1);
        g2d_req_init(layer_zoom[cam_layer]);
        map_top_obj_draw2(app);
        top_half_draw(app);
    }
    
    /// <summary>
    /// Copies view idx's saved scroll fields into the shared fields that the drawing and scrolling
    /// code reads. scr_x/scr_y get the position last drawn for that view, so the easing in
    /// gctrl_scr_map_write carries on from there.
    /// </summary>
    private void gctrl_v2_scr_push(GameLib app, int idx)
    {
        app.add_scr_x = app.v2_add_scr_x[idx];
        app.add_scr_y = app.v2_add_scr_y[idx];
        app.scr_x = -1;
        app.scr_y = -1;
        app.scr_now_x = app.v2_scr_x[idx];
        app.scr_now_y = app.v2_scr_y[idx];
        app.scr_x = app.v2_old_scr_x[idx];
        app.scr_y = app.v2_old_scr_y[idx];
        app.scr_min_x = app.v2_scr_min_x[idx];
        app.scr_min_y = app.v2_scr_min_y[idx];
        app.scr_max_x = app.v2_scr_max_x[idx];
        app.scr_max_y = app.v2_scr_max_y[idx];
        app.scr_put_size_x = app.v2_scr_put_size_x[idx];
        app.scr_put_size_y = app.v2_scr_put_size_y[idx];
        app.scr_put_dot_size_x = app.v2_scr_put_dot_size_x[idx];
        app.scr_put_dot_size_y = app.v2_scr_put_dot_size_y[idx];
        app.scr_ofs_x = app.v2_scr_ofs_x[idx];
        app.scr_ofs_y = app.v2_scr_ofs_y[idx];
    }
    
    /// <summary>
    /// Reverse of gctrl_v2_scr_push: stores the shared fields back into slot idx, writing scr_now
    /// to both v2_scr_x and v2_scr_now_x.
    /// </summary>
    private void gctrl_v2_scr_pop(GameLib app, int idx)
    {
        app.v2_old_scr_x[idx] = app.scr_x;
        app.v2_old_scr_y[idx] = app.scr_y;
        app.v2_scr_x[idx] = app.scr_now_x;
        app.v2_scr_y[idx] = app.scr_now_y;
        app.v2_add_scr_x[idx] = app.add_scr_x;
        app.v2_add_scr_y[idx] = app.add_scr_y;
        app.v2_scr_now_x[idx] = app.scr_now_x;
        app.v2_scr_now_y[idx] = app.scr_now_y;
        app.v2_scr_min_x[idx] = app.scr_min_x;
        app.v2_scr_min_y[idx] = app.scr_min_y;
        app.v2_scr_max_x[idx] = app.scr_max_x;
        app.v2_scr_max_y[idx] = app.scr_max_y;
        app.v2_scr_put_size_x[idx] = app.scr_put_size_x;
        app.v2_scr_put_size_y[idx] = app.scr_put_size_y;
        app.v2_scr_put_dot_size_x[idx] = app.scr_put_dot_size_x;
        app.v2_scr_put_dot_size_y[idx] = app.scr_put_dot_size_y;
        app.v2_scr_ofs_x[idx] = app.scr_ofs_x;
        app.v2_scr_ofs_y[idx] = app.scr_ofs_y;
    }
    
    /// <summary>
    /// Stores scroll bounds for view idx only; the shared scr_min/scr_max fields change on the next
    /// push.
    /// </summary>
    private void gctrl_v2_scr_stop_set(GameLib app, int idx, int min_x, int min_y, int max_x, int max_y)
    {
        app.v2_scr_min_x[idx] = min_x;
        app.v2_scr_min_y[idx] = min_y;
        app.v2_scr_max_x[idx] = max_x;
        app.v2_scr_max_y[idx] = max_y;
    }
    
    /// <summary>
    /// Sets which character view idx follows, along with its size and screen offset, unless
    /// map_continue_flg is 0 and bit 2048 of scr_hensu[3700] is set, in which case the existing
    /// layout is kept. The scroll position is always reset to the character's position.
    /// </summary>
    private void gctrl_v2_scr_data_set(GameLib app, int idx, int chr, int ofs_x, int ofs_y, int put_x, int put_y, int put_dot_x, int put_dot_y)
    {
        if (app.map_continue_flg != 0 || (app.scr_hensu[3700] & 2048) == 0) {
            app.scr_hensu[291 + idx] = (short)chr;
            app.v2_scr_put_size_x[idx] = put_x;
            app.v2_scr_put_size_y[idx] = put_y;
            app.v2_scr_put_dot_size_x[idx] = put_dot_x;
            app.v2_scr_put_dot_size_y[idx] = put_dot_y;
            app.v2_scr_ofs_x[idx] = ofs_x;
            app.v2_scr_ofs_y[idx] = ofs_y;
        }
        app.v2_scr_x[idx] = app.gchr_x[chr];
        app.v2_scr_y[idx] = app.gchr_y[chr];
    }
    
    /// <summary>
    /// Returns 1 only when the character is followed by view 1 and not by view 0. Every other case,
    /// including a character no view follows, gives 0.
    /// </summary>
    private int gctrl_v2_chr_view_idx_get(GameLib app, int chr)
    {
        if (app.scr_hensu[292] == chr && app.scr_hensu[291] != chr) {
            return 1;
        }
        return 0;
    }
    
    /// <summary>
    /// Returns the first view whose area, widened one cell up and left, overlaps the character's
    /// box, or -1 if none does. When both views overlap, view 0 wins.
    /// </summary>
    private int gctrl_v2_chr_view_idx_area_get(GameLib app, int chr)
    {
        int idx = 0;
        int chrX = 0;
        int chrY = 0;
        int sizeX = 0;
        int sizeY = 0;
        chrX = app.gchr_x[chr];
        chrY = app.gchr_y[chr];
        sizeX = app.gchr_atr_size_x[chr];
        sizeY = app.gchr_atr_size_y[chr];
        for (idx = 0; idx <= app.scr_hensu[290]; idx++) {
            if (chrX + sizeX > app.v2_scr_x[idx] - USER_KEY_BUTTON_MAX && chrX < app.v2_scr_x[idx] + app.v2_scr_put_dot_size_x[idx] && chrY + sizeY > app.v2_scr_y[idx] - USER_KEY_BUTTON_MAX && chrY < app.v2_scr_y[idx] + app.v2_scr_put_dot_size_y[idx]) {
                return idx;
            }
        }
        return -1;
    }
    
    /// <summary>
    /// Re-centres the view that follows character num: sets the stop area from its position,
    /// recomputes the base scroll position and copies the resulting bounds into that view's slot.
    /// With one view, view 0 is also made to follow num; with two, only a view already following
    /// num changes.
    /// </summary>
    private void gctrl_char_view_change(GameLib app, int num)
    {
        gctrl_map_stop_set(app, app.gchr_x[num], app.gchr_y[num]);
        if (app.scr_hensu[290] == 0) {
            gctrl_scroll_base_pos_get(app, app.gchr_x[num], app.gchr_y[num]);
            app.v2_scr_x[0] = app.scr_now_x;
            app.v2_scr_y[0] = app.scr_now_y;
            app.scr_hensu[291] = (short)num;
            gctrl_v2_scr_stop_set(app, 0, app.scr_min_x, app.scr_min_y, app.scr_max_x, app.scr_max_y);
        } else {
            for (int idx = 0; idx < 2; idx++) {
                if (app.scr_hensu[291 + idx] == num) {
                    gctrl_scroll_base_pos_get(app, app.gchr_x[num], app.gchr_y[num]);
                    app.v2_scr_x[idx] = app.scr_now_x;
                    app.v2_scr_y[idx] = app.scr_now_y;
                    gctrl_v2_scr_stop_set(app, idx, app.scr_min_x, app.scr_min_y, app.scr_max_x, app.scr_max_y);
                    break;
                }
            }
        }
        // Adding 5 makes the next five scroll steps in gctrl_scr_map_write snap instead of ease.
        app.next_sroll_init += 5;
    }
    
    /// <summary>
    /// Unlike gctrl_v2_chr_view_idx_get, this returns -1 for a character no view follows, and
    /// returns 1 only in split view.
    /// </summary>
    private int gctrl_v2_chr_view_chk(GameLib app, int chr)
    {
        if (app.scr_hensu[291] == chr) {
            return 0;
        }
        if (app.scr_hensu[290] == 1 && app.scr_hensu[292] == chr) {
            return 1;
        }
        return -1;
    }
}
