/*
 * Draws the minimap overlay and keeps the record of which map blocks have been passed through.
 * mini_map_draw works out the scroll span and ticks its wait counters. It then hands off to
 * mini_map_write_new when scr_hensu[299] is 0 or less, or to mini_map_write otherwise. Both draw a
 * region of all_img[57], call mini_map_parts_set to paint green boxes for warps and some event
 * characters, and add a blinking player marker; mini_map_draw then frames the result with
 * window_draw, corner patterns and sys_key_req rectangles. mini_map_open_data_set sets scr_hensu
 * bits for blocks around a character, and mini_map_write reads the same bits to draw all_img[77]
 * over blocks whose bit is still clear.
 */
using UnityEngine;

partial class gameSystem
{


    // door of each place on the world map (cells), kept as the world return position
    short[][] map_pos_tbl = { new short[] { 0, 0 }, new short[] { 11, 12 }, new short[] { 11, 16 } };

    /// <summary>
    /// While this or screen_shot_timer2 is above zero, mini_map_draw returns at once and draws
    /// nothing.
    /// </summary>
    static int screen_shot_timer;
    static int screen_shot_timer2;



    /// <summary>
    /// Draws the minimap. It derives the scroll span, ticks mini_map_wait and mini_map_draw_wait,
    /// and returns early on sys_save[65] == 0, a nonzero efe_draw_flg or a pending draw wait.
    /// Otherwise it draws the map body, then the frame and corner icons for display mode 1 or 2. px
    /// is passed by reference because the write methods may move it, and the frame drawn here must
    /// follow that move.
    /// </summary>
    void mini_map_draw(GameLib app)
    {
        if (screen_shot_timer > 0 || screen_shot_timer2 > 0) return;

        int x;
        int[][] exit_pos = new int[][] {  new int[]{ 12, 148 },
                                    new int[]{ 12, 148 },
                                    new int[]{ 12, 148 },
                                    new int[]{ 12, 148 },
                             };

        int[][] chr_pos = new int[][] {   new int[]{ -1, 0, 3, -1 },
                                          new int[]{ 3, 2, -1, -1 },
                                          new int[]{ 1, -1, -1, 2 },
                                          new int[]{ -1, -1, 1, 0 },
                              };


        int sx, sy, map_sizex, map_sizey;
        int px, py;

        int scr_sx, scr_sy, scr_szx, scr_szy;

        int eve_sx;
        int eve_sy;

        if (screen_shot_timer > 0 || screen_shot_timer2 > 0) return; /* 撮影中は塗りつぶせないので */

        // Set before the wait and flag checks below, so it is 1 after any call that gets past the
        // screen shot test, whether or not anything is drawn.
        mini_map_write_flg = 1;

        // The scroll bounds are floating values truncated to ints; scr_szx and scr_szy are the
        // full scrollable span, not the screen size.
        scr_sx = (int)app.scr_min_x;
        scr_sy = (int)app.scr_min_y;
        scr_szx = (int)(app.scr_max_x - scr_sx);
        scr_szy = (int)(app.scr_max_y - scr_sy);

        // Span in 64-unit cells, e.g. a span of 1280 gives 20; these seed eve_sx and eve_sy.
        map_sizex = scr_szx / 64;
        map_sizey = scr_szy / 64;


        /* はみ出さないように補正 */
        if (scr_sx < app.scr_min_x) scr_sx = (int)app.scr_min_x;

        else if (scr_sx > app.scr_max_x - scr_szx) {
            if (app.scr_max_x - scr_szx < 0)	/* 裏技でマップを超小型化したとき */
                scr_sx = (int)app.scr_min_x;
            else if (app.scr_max_x - scr_szx < app.scr_min_x)	/* スクロールストップのとき */
                scr_sx = (int)app.scr_min_x;
            else
                scr_sx = (int)app.scr_max_x - scr_szx;
        }

        if (scr_sy < app.scr_min_y) scr_sy = (int)app.scr_min_y;

        else if (scr_sy > app.scr_max_y - scr_szy) {
            if (app.scr_max_y - scr_szy < 0)	/* 裏技でマップを超小型化したとき */
                scr_sy = (int)app.scr_min_y;
            else if (app.scr_max_y - scr_szy < app.scr_min_y)	/* スクロールストップのとき */
                scr_sy = (int)app.scr_min_y;
            else
                scr_sy = (int)app.scr_max_y - (int)scr_szy;
        }

        // sx and sy reach the write methods as ofx and ofy, so the map is drawn with no extra cell
        // offset.
        sx = sy = 0;

        eve_sx = map_sizex;
        eve_sy = map_sizey;

        // eve_sx and eve_sy are limited to the span counted in map_cel_size units; this differs
        // from the line above only when map_cel_size is not 64.
        if ((app.scr_max_x - app.scr_min_x) / app.map_cel_size < eve_sx) eve_sx = (int)(app.scr_max_x - app.scr_min_x) / app.map_cel_size;
        if ((app.scr_max_y - app.scr_min_y) / app.map_cel_size < eve_sy) eve_sy = (int)(app.scr_max_y - app.scr_min_y) / app.map_cel_size;

        // Both counters tick down on every call that reaches here, even when nothing is drawn
        // afterwards. With mini_map_draw_wait at 3, the next two calls return at the check below
        // (2, then 1) and the third draws.
        if (app.mini_map_wait > 0) app.mini_map_wait--;
        if (app.mini_map_draw_wait > 0) app.mini_map_draw_wait--;

        // sys_save[65] is the display mode: 0 hides the map, and 1 and 2 select the frame drawn
        // further down.
        if (app.sys_save[65] == 0 || app.efe_draw_flg != 0 || app.mini_map_draw_wait > 0)
            return;

        // Anchor of the map window. The top edge is at -screen_ofy. A nonzero sys_save[148] puts
        // the window at the left edge; zero puts it at screen_width, from where mini_map_write_new
        // shifts it left by the window width and mini_map_write pulls it back inside the right
        // edge.
        py = -screen_ofy;
        if (app.sys_save[148] != 0)
            px = -screen_ofx;
        else
            px = screen_width - screen_ofx;

        // A value of 0 or less means no area number, so the version without the visited-block
        // overlay is used. A positive value is the 1-based area whose passage bits mini_map_write
        // reads.
        if (app.scr_hensu[299] <= 0)	/* 差分だけ描画 */
            this.mini_map_write_new(app, (int)app.map_rewrite_flg, scr_sx, scr_sy, eve_sx, eve_sy, ref px, py, sx, sy, app.sys_save[148]);
        else
            this.mini_map_write(app, (int)app.map_rewrite_flg, scr_sx, scr_sy, eve_sx, eve_sy, ref px, py, sx, sy, (int)app.sys_save[148]);



        /* マップの大きさ */
        int map_w = KEY_DIR_18;
        // Window size in cells before clamping. key_w and key_h size the first sys_key_req
        // rectangle and are never allowed to exceed the window.
        int map_h = KEY_DIR_18;
        int key_w = KEY_DIR_20;
        int key_h = KEY_DIR_20;

        // Mode 1: the window is shrunk to the scroll span if that is smaller, then one border cell
        // is added on each side. Every cell is 4 pixels, so a clamped size of 18 cells becomes 20
        // cells and 80 pixels.
        if (app.sys_save[65] == 1)
        {
            if ((app.scr_max_x - app.scr_min_x) / app.map_cel_size < map_w) map_w = (int)(app.scr_max_x - app.scr_min_x) / app.map_cel_size;
            if ((app.scr_max_y - app.scr_min_y) / app.map_cel_size < map_h) map_h = (int)(app.scr_max_y - app.scr_min_y) / app.map_cel_size;
            map_w += 2;
            map_h += 2;
            if (key_w > map_w) key_w = map_w;
            if (key_h > map_h) key_h = map_h;
            // Left-anchored window: the corner patterns go at the window's right edge, and x
            // records that spot so the second sys_key_req can be placed from it.
            if (app.sys_save[148] != 0)
            {
                this.sys_key_req(KEY_DIR_23, px, py, key_w * 4, key_h * 4, 1, 2);
                this.window_draw(app, px, py, map_w * 4, map_h * 4, 1, 11, 100);
                this.draw_ptn(app, KEY_DIR_21, px + map_w * 4 - 2, py + map_h * 4 - KEY_DIR_26);

                // trans_mode 4 is set only for the next pattern and cleared straight after it, so
                // the first pattern and all later drawing use mode 0.
                app.trans_mode = 4;

                this.draw_ptn(app, KEY_DIR_20, px + map_w * 4 - 2 + 6, py + map_h * 4 - KEY_DIR_26 + 10);
                app.trans_mode = 0;

                x = px + map_w * 4 - 2;
            }
            else
            {
                // Right-anchored window: the key rectangle is measured back from x = 640 rather
                // than from px. px moves 8 further left before the window is drawn, so the value
                // returned by the write method is not used unchanged.
                this.sys_key_req(KEY_DIR_23, 640 - key_w * 4, py, key_w * 4, key_h * 4, 1, 2);
                px -= 8;
                this.window_draw(app, px, py, map_w * 4, map_h * 4, 1, 11, 100);
                // In this branch the corner patterns sit left of the window, KEY_DIR_12 before px.
                this.draw_ptn(app, KEY_DIR_18, px - KEY_DIR_12, py + map_h * 4 - KEY_DIR_26);
                this.draw_ptn(app, KEY_DIR_20, px - KEY_DIR_12 + 6 + 6, py + map_h * 4 - KEY_DIR_26 + 10);

                x = px - KEY_DIR_12;
            }
            // A fixed 92 by 92 rectangle placed KEY_DIR_16 left of and above the corner position
            // stored in x.
            this.sys_key_req(KEY_DIR_20, x - KEY_DIR_16, py + map_h * 4 - KEY_DIR_26 - KEY_DIR_16, 92, 92, 1, 2);
        }
        else if (app.sys_save[65] == 2)
        {
            // Mode 2 repeats mode 1, but starts from USER_KEY_BUTTON_MAX cells and draws pattern
            // KEY_DIR_19 in place of KEY_DIR_20 as the second corner icon.
            map_w = USER_KEY_BUTTON_MAX;
            map_h = USER_KEY_BUTTON_MAX;
            if ((app.scr_max_x - app.scr_min_x) / app.map_cel_size < map_w) map_w = (int)(app.scr_max_x - app.scr_min_x) / app.map_cel_size;
            if ((app.scr_max_y - app.scr_min_y) / app.map_cel_size < map_h) map_h = (int)(app.scr_max_y - app.scr_min_y) / app.map_cel_size;
            map_w += 2;
            map_h += 2;
            if (key_w > map_w) key_w = map_w;
            if (key_h > map_h) key_h = map_h;
            if (app.sys_save[148] != 0)
            {
                this.sys_key_req(KEY_DIR_23, px, py, key_w * 4, key_w * 4, 1, 2);
                this.window_draw(app, px, py, map_w * 4, map_h * 4, 1, 11, 100);
                this.draw_ptn(app, KEY_DIR_21, px + map_w * 4 - 2, py + map_h * 4 - KEY_DIR_26);

                app.trans_mode = 4;

                this.draw_ptn(app, KEY_DIR_19, px + map_w * 4 - 2 + 6, py + map_h * 4 - KEY_DIR_26 + 10);
                app.trans_mode = 0;

                x = px + map_w * 4 - 2;
            }
            else
            {
                this.sys_key_req(KEY_DIR_23, 640 - key_w * 4, py, key_w * 4, key_w * 4, 1, 2);
                px -= 8;
                this.window_draw(app, px, py, map_w * 4, map_h * 4, 1, 11, 100);
                this.draw_ptn(app, KEY_DIR_18, px - KEY_DIR_12, py + map_h * 4 - KEY_DIR_26);
                this.draw_ptn(app, KEY_DIR_19, px - KEY_DIR_12 + 6 + 6, py + map_h * 4 - KEY_DIR_26 + 10);

                x = px - KEY_DIR_12;
            }
            this.sys_key_req(KEY_DIR_20, x - KEY_DIR_16, py + map_h * 4 - KEY_DIR_26 - KEY_DIR_16, 92, 92, 1, 2);
        }
    }


    /// <summary>
    /// Paints a green box for each active warp and each active event character of type
    /// KEY_DIR_SC_UP that overlaps the map view. sx, sy, size_x and size_y give the view in minimap
    /// pixels (4 per cell), and ofx, ofy the screen position of its top-left corner. Boxes are
    /// clipped to the view, then moved by -sx+ofx and -sy+ofy.
    /// </summary>
    void mini_map_parts_set(GameLib app, int sx, int sy, int size_x, int size_y, int map_px, int map_py, int ofx, int ofy)
    {
        int i, j, w;
        int x, y;
        int ex, ey;
        int flg;

        int col;
        int tw;

        int size = 4;


        for (i = 0; i < app.worp_chr_cnt; i++)
        {
            if (app.worp_flg[i] != 0)
            {
                // flg starts at 1, so a warp is shown unless the area check below finds a clear
                // passage bit.
                flg = 1;

                // The gate applies only when scr_hensu[299] is 0 or less; in a numbered area every
                // active warp is drawn.
                if (app.scr_hensu[299] <= 0)
                {
                    // Finds the first map_pos_tbl entry from index 1 whose 4 by 4 cell square (2
                    // below to 1 above each coordinate) holds the warp's cell. E.g. a warp at cell
                    // (12, 15) misses entry 1 at (11, 12), because 15 is not in 10..13. It matches
                    // entry 2 at (11, 16), since 12 is in 9..12 and 15 is in 14..17.
                    for (j = 1; j < map_pos_tbl.Length; j++)
                    {
                        if (
                            app.worp_x[i] / app.map_cel_size >= map_pos_tbl[j][0] - 2 &&
                            app.worp_x[i] / app.map_cel_size < map_pos_tbl[j][0] + 2 &&
                            app.worp_y[i] / app.map_cel_size >= map_pos_tbl[j][1] - 2 &&
                            app.worp_y[i] / app.map_cel_size < map_pos_tbl[j][1] + 2

                            ) break;
                    }
                    // j equal to the table length means no entry matched, and the warp stays
                    // visible.
                    if (j < map_pos_tbl.Length)
                    {
                        // The same j selects a row of map_bit_tbl with two slots. A negative slot
                        // is skipped, and any slot whose bit (value plus 1) in scr_hensu 312 reads
                        // 0 hides the warp.
                        for (w = 0; w < 2; w++)
                        {
                            if (map_bit_tbl[j][w] >= 0)
                            {
                                if (sint_bit_get(app, app.scr_hensu, 312 /*星通過フラグ*/, 3, (short)(map_bit_tbl[j][w] + 1)) == 0)
                                {
                                    flg = 0;
                                    break;
                                }
                            }
                        }
                    }
                }

                if (flg != 0)
                {
                    // Cell position times 4 pixels; a warp not aligned to a cell boundary is
                    // nudged one pixel right or down.
                    x = app.worp_x[i] / app.map_cel_size * size;
                    y = app.worp_y[i] / app.map_cel_size * size;

                    if (app.worp_x[i] % app.map_cel_size != 0) x++;
                    if (app.worp_y[i] % app.map_cel_size != 0) y++;

                    // Box size counts whole cells only, so a warp smaller than one cell yields a
                    // zero width or height.
                    ex = app.worp_atr_size_x[i] / app.map_cel_size * size;
                    ey = app.worp_atr_size_y[i] / app.map_cel_size * size;

                    // Overlap test. The left and top tests use >=, so a box whose right edge just
                    // touches sx still passes, with zero width after clipping.
                    if (x + ex >= sx && x < sx + size_x && y + ey >= sy && y < sy + size_y)
                    {
                        // Trims the part left of the view, or else the part past its right edge;
                        // the vertical pair below works the same way. E.g. sx 40, x 32, ex 16: tw
                        // is 8, giving x 40 and ex 8.
                        if (x < sx)
                        {
                            tw = sx - x;
                            x += tw;
                            ex -= tw;
                        }
                        else if (x + ex > sx + size_x)
                        {
                            tw = x + ex - (sx + size_x);
                            ex -= tw;
                        }

                        if (y < sy)
                        {
                            tw = sy - y;
                            y += tw;
                            ey -= tw;
                        }
                        else if (y + ey > sy + size_y)
                        {
                            tw = y + ey - (sy + size_y);
                            ey -= tw;

                        }

                        // Turns map pixels into screen pixels relative to the view's top-left
                        // corner.
                        x = x - sx + ofx;
                        y = y - sy + ofy;
                        col = 0x00ff00;
                        this.__setColor(app, col);
                        this._fillRect(x, y, ex, ey);


                    }
                }


            }
        }
        // Event characters count only when their char_type is KEY_DIR_SC_UP. They skip the area
        // gate and the one-pixel nudge used for warps, but share the same clipping.
        for (i = 0; i < app.eveChrCnt; i++)
        {
            if (app.gchr_flg[i] != 0)
            {
                if (app.gchr_char_type[i] == KEY_DIR_SC_UP)
                {
                    x = app.gchr_x[i] / app.map_cel_size * size;
                    y = app.gchr_y[i] / app.map_cel_size * size;
                    ex = app.gchr_atr_size_x[i] / app.map_cel_size * size;
                    ey = app.gchr_atr_size_y[i] / app.map_cel_size * size;

                    if (x + ex >= sx && x < sx + size_x && y + ey >= sy && y < sy + size_y)
                    {
                        if (x < sx)
                        {
                            tw = sx - x;
                            x += tw;
                            ex -= tw;
                        }
                        else if (x + ex > sx + size_x)
                        {
                            tw = x + ex - (sx + size_x);
                            ex -= tw;
                        }

                        if (y < sy)
                        {
                            tw = sy - y;
                            y += tw;
                            ey -= tw;
                        }
                        else if (y + ey > sy + size_y)
                        {
                            tw = y + ey - (sy + size_y);
                            ey -= tw;
                        }

                        x = x - sx + ofx;
                        y = y - sy + ofy;
                        col = 0x00ff00;
                        this.__setColor(app, col);
                        this._fillRect(x, y, ex, ey);


                    }
                }


            }
        }


    }




    /// <summary>
    /// Draws the minimap when there is no area number. It makes one SprReqSub of all_img[57] at res
    /// 2 source units per cell, draws warp boxes through mini_map_parts_set, and adds a blinking 4
    /// by 4 marker. The window is sized by display mode and centred on the span when the span is
    /// narrower; otherwise it centres on character v2_scr_chr, clamped to the span. Unless pos is
    /// -1 or 1, map_px is shifted left by the window width, and the caller sees that change.
    /// </summary>
    void mini_map_write_new(GameLib app, int mode, int sx_base, int sy_base, int sizex, int sizey, ref int map_px, int map_py, int ofx, int ofy, int pos = -1)
    {
        int w;
        int g, h;
        int n;
        int[] wp = new int[2];
        int trm;
        int tw;
        int gap;


        int p, q, in_out;
        int background = 498;
        int size_temp = KEY_DIR_8;					//地図のデフォルトの大きさ

        int hite = app.scr_hensu[90];


        int res = 2; //2=32 4=16


        // Nothing is drawn while map_size_x is 0 or all_img[57] holds -1.
        if (app.map_size_x == 0 || shared_data.all_img[57] == -1)
            return;

        // Splits the scroll origin into whole cells and a remainder; in_out and n are the
        // remainders that offset the source rectangle.
        p = sx_base / app.map_cel_size;
        q = sy_base / app.map_cel_size;

        in_out = sx_base % app.map_cel_size;
        n = sy_base % app.map_cel_size;


        g = (short)((screen_width + 63) / 64) / 2 * 4;
        h = (short)((screen_height + 63) / 64) / 2 * 4;

        g = ((int)(app.scr_max_x - app.scr_min_x)) / 64;
        h = ((int)(app.scr_max_y - app.scr_min_y)) / 64;



        int vv = g;
        int ww = h;

        int vx;
        int vy;


        int MAP_SIZE = 100;
        int sttx_ofs = 8;
        int sttx_ofs2 = 8;


        //超高画質地図
        if (app.sys_save[65] == 2)
        {
            // Window width and height in cells for mode 2; the else branch uses KEY_DIR_18 for the
            // normal map.
            g = USER_KEY_BUTTON_MAX;
            h = USER_KEY_BUTTON_MAX;

        }
        else
        {	//通常地図
            g = KEY_DIR_18;
            h = KEY_DIR_18;

        }

        //ズーム保管機能＆勝手調整

        if (pos != -1)
        {
            // pos comes from sys_save[148], where 0 means right-anchored, so the window's width in
            // pixels (g times res times 2) is taken off map_px. E.g. g of 18 gives 72 pixels.
            if (pos != 1)
            {

                map_px -= g * res * 2;

            }
        }



        // The controlled character's cell; the window centres on it when the span is wider than
        // the window.
        int wx = app.gchr_x[app.v2_scr_chr] / app.map_cel_size;
        int wy = app.gchr_y[app.v2_scr_chr] / app.map_cel_size;


        int asa = 0;
        vx = g;
        vy = h;
        tw = ((int)(app.scr_max_x - app.scr_min_x)) / 64;
        trm = ((int)(app.scr_max_y - app.scr_min_y)) / 64;

        //地図より画面の方が小さい場合
        if (tw <= vx)
        {
            // When the span is no wider than the window, vx becomes minus half the spare cells.
            // E.g. window 20, span 10: gap 5 and vx -5, which below turns into ofs_w 5 and g 15.
            // The sprite then starts 5*2-8 = 2 pixels in before sttx_ofs.
            gap = (vx - tw) / 2;
            if (gap < 0) gap *= -1;

            vx = -gap;
        }//地図より画面の方が大きい場合↓
        else
        {
            // When the span is wider, the start is half a window left of the character, clamped
            // into the span. E.g. wx 30 and a window of 20 give w 20, kept unless w+20 passes
            // scr_max_x/64.
            w = wx - vx / 2;
            tw = wy - vy / 2;

            if (w < app.scr_min_x / 64) w = (int)(app.scr_min_x / 64);
            else if (w + vx > app.scr_max_x / 64) w = (int)app.scr_max_x / 64 - vx;
            vx = w;
        }

        if (trm <= vy)
        {
            // Rows follow the same rule, with trm as the span height in cells.
            gap = (vy - trm) / 2;
            if (gap < 0) gap *= -1;


            vy = -gap;

        }
        else
        {
            // Row start: half a window above the character's row, clamped to the span's top and
            // bottom.
            w = wx - vx / 2;
            tw = wy - vy / 2;
            if (tw < app.scr_min_y / 64) tw = (int)(app.scr_min_y / 64);
            else if (tw + vy > app.scr_max_y / 64) tw = (int)app.scr_max_y / 64 - vy;
            vy = tw;
        }


        int ofs_w = 0;
        int ofs_h = 0;

        // A negative start becomes a screen offset in ofs_w or ofs_h and is taken off the window
        // size, so the source rectangle begins at cell 0.
        if (vx < 0)
        {
            ofs_w = vx * -1;
            g = g - ofs_w;

            vx = 0;
        }

        if (vy < 0)
        {
            ofs_h = vy * -1;
            h = h - ofs_h;

            vy = 0;
        }


        // Marker position relative to the view, in res units per 64-unit cell.
        int px = (app.gchr_x[app.v2_scr_chr] / 64 - vx) * res;
        int py = (app.gchr_y[app.v2_scr_chr] / 64 - vy) * res;

        // From here on values are in source units (cells times res). ofs_w also loses 8, so
        // together with sttx_ofs the horizontal shift is just ofs_w*res.
        ofs_w *= res;
        ofs_w -= 8;


        ofs_h *= res;

        vx *= res;

        vy *= res;

        g *= res;
        h *= res;

        // With size_temp at 1, the divisions below leave every value unchanged.
        size_temp = 1;


        // Source x is the scroll remainder in res units (in_out / 32 at res 2) plus vx. The sprite
        // is g by h source units, placed at map_px and map_py plus the offsets.
        SprReqSub(shared_data.all_img[57], ofs_w + map_px + sttx_ofs, ofs_h + map_py + sttx_ofs2,
            (in_out / (64 / res) + vx) / size_temp, (n / (64 / res) + vy) / size_temp,
            g / size_temp, h / size_temp,
            0, 0, 200 * size_temp, 200 * size_temp, 0, -1, 0, MAP_SIZE, 100);

        // mini_map_parts_set works at 4 pixels per cell, so the res-2 values are doubled; its
        // screen origin is 2 pixels up and left of the sprite's.
        this.mini_map_parts_set(app, (in_out / (64 / res) + vx) * 2, (n / (64 / res) + vy) * 2, g * 2, h * 2, 0, 0,
        ofs_w + map_px + sttx_ofs - 2, ofs_h + map_py + sttx_ofs2 - 2);

        // sysTim / 8 changes parity every 8 ticks, so the marker alternates between the two
        // colours every 8 ticks.
        if ((app.sysTim / 8) % 2 == 0)			//点滅
            this.__setColor(app, 0x1010e0);
        else
            this.__setColor(app, 0xffffff);

        // px and py are doubled to pixels and moved 2 up and left, so the 4 by 4 box centres on
        // the point.
        this._fillRect(ofs_w + map_px + sttx_ofs + px * 2 - 2, ofs_h + map_py + sttx_ofs2 + py * 2 - 2, 4, 4);

    }






    /// <summary>
    /// Draws the minimap for a numbered area at 4 pixels per cell, reading the source at half
    /// scale. The view is 64 cells in mode 2, otherwise KEY_DIR_18 cells. After the base image,
    /// every 5 by 5 cell block whose passage bit is 0 gets all_img[77] drawn over it, clipped to
    /// the view; warp boxes and the marker follow. The branches differ only in view size and in
    /// writing the grid width as 52 or as KEY_DIR_ANA_ALL3.
    /// </summary>
    void mini_map_write(GameLib app, int mode, int sx_base, int sy_base, int sizex, int sizey, ref int map_px, int map_py, int ofx, int ofy, int pos = -1)
    {
        int i, j;
        int x, y; //描画x.y
        int px_temp, py_temp;	//画面の表示位置。
        int hite = app.scr_hensu[90];
        int[] wp = new int[2];


        int background = 498;
        int size_temp = KEY_DIR_8;					//地図のデフォルトの大きさ

        int p, q, in_out;			//go配置場所
        int n;
        int g, h;
        int size;
        int map_pos_x;


        int dmy_sizex = sizex;
        int dmy_sizey = sizey;


        int dmy_sx;
        int dmy_sy;
        int dmy_ex;
        int dmy_ey;

        int blk_w, blk_h;
        int spr_w, spr_h;
        int become_x, become_y, surplus_x, surplus_y;

        int clmap_num;
        int s;

        int au = 0;


        if (app.map_size_x == 0 || shared_data.all_img[57] == -1)
            return;

        // size is pixels per cell; map_pos_x divides pixels into source units of the images.
        size = 4;
        map_pos_x = 2;

        p = sx_base / app.map_cel_size;
        q = sy_base / app.map_cel_size;

        in_out = sx_base % app.map_cel_size;
        n = sy_base % app.map_cel_size;

        g = (short)((screen_width + 63) / 64) / 2 * 4;
        h = (short)((screen_height + 63) / 64) / 2 * 4;



        g = ((int)(app.scr_max_x - app.scr_min_x)) / 64;
        h = ((int)(app.scr_max_y - app.scr_min_y)) / 64;


        int tate_wari = g;
        int yoko_wari = h;

        int vx;
        int vy;
        int MAP_SIZE = 0;


        int sttx_ofs = 8;
        int sttx_ofs2 = 8;

        if (app.sys_save[65] == 2)
        {
            g = 64 * size;
            h = 64 * size;

            // vx is the character's offset from sx_base in view pixels: whole cells times 4, plus
            // the remainder in 16-unit steps, plus ofx cells. E.g. 200 units with map_cel_size 64
            // gives 3*4 + 8/16 = 12. Subtracting 16 cells places the character 64 pixels right of
            // the view's left edge.
            vx = ofx * size + (app.gchr_x[app.v2_scr_chr] - sx_base) / app.map_cel_size * size + (app.gchr_x[app.v2_scr_chr] - sx_base) % app.map_cel_size / (64 / size);
            vy = ofy * size + (app.gchr_y[app.v2_scr_chr] - sy_base) / app.map_cel_size * size + (app.gchr_y[app.v2_scr_chr] - sy_base) % app.map_cel_size / (64 / size);
            vx -= 16 * size;
            vy -= 16 * size;
            // Clamps to the span's far edge first and then to 0, so on a span smaller than the
            // view the start ends at 0.
            if (vx + 64 * size > (app.scr_max_x - sx_base) / app.map_cel_size * size) vx = (int)((app.scr_max_x - sx_base) / app.map_cel_size * size) - 64 * size;
            if (vy + 64 * size > (app.scr_max_y - sy_base) / app.map_cel_size * size) vy = (int)((app.scr_max_y - sy_base) / app.map_cel_size * size) - 64 * size;
            if (vx < 0) vx = 0;
            if (vy < 0) vy = 0;
            // The view size is also capped to the span in pixels.
            if (g > (app.scr_max_x - app.scr_min_x) / app.map_cel_size * size) g = (int)(app.scr_max_x - app.scr_min_x) / app.map_cel_size * size;
            if (h > (app.scr_max_y - app.scr_min_y) / app.map_cel_size * size) h = (int)(app.scr_max_y - app.scr_min_y) / app.map_cel_size * size;
            // A view that would pass the right edge at 640 + screen_ofx is pulled back to end
            // there, and the horizontal inset flips from +8 to -8. The change to map_px reaches
            // the caller.
            if (map_px + g > 640 + screen_ofx)
            {
                map_px = 640 + screen_ofx - (int)g;
                sttx_ofs = -8;
            }
            // MAP_SIZE, handed to every SprReqSub below, drops from 100 to 65 while the
            // character's y offset from sy_base is under h.
            MAP_SIZE = 100;
            if (app.gchr_y[app.v2_scr_chr] - sy_base < h) MAP_SIZE = 65;

            // p,q,g,hを利用
            SprReqSub(shared_data.all_img[57], map_px + sttx_ofs, map_py + sttx_ofs2,
                (p * size + in_out / (64 / size) + vx) / map_pos_x, (q * size + n / (64 / size) + vy) / map_pos_x,
                g / map_pos_x, h / map_pos_x,
                0, 0, 100 * map_pos_x, 100 * map_pos_x, 0, -1, 0, MAP_SIZE, 100);



            // px_temp and py_temp keep the view size in pixels for clipping. become_x/y is the
            // 5-cell block holding the scroll origin, and surplus_x/y is how many cells into that
            // block it starts.
            px_temp = g; py_temp = h;
            become_x = (p + in_out / 64) / 5;
            become_y = (q + n / 64) / 5;
            surplus_x = (p + in_out / 64) % 5;
            surplus_y = (q + n / 64) % 5;

            g = g / size + surplus_x;
            h = h / size + surplus_y;

            // Block columns and rows in the span, rounded up: a 20-cell span gives (20+4)/5 = 4,
            // and a 22-cell span gives 5.
            sizex = ((int)(app.scr_max_x - app.scr_min_x) / 64 + (1 + 3)) / 5;
            sizey = ((int)(app.scr_max_y - app.scr_min_y) / 64 + (1 + 3)) / 5;

            au = h;

            // The overlay runs only when there is an area number. The bit index is (area-1)*52*52
            // + (become_x + j) + (become_y + i)*52, the layout mini_map_open_data_set also writes,
            // with 52 as the row width here.
            if (app.scr_hensu[299] >= 1)
            {

                clmap_num = 0;
                for (i = 0; i < sizey; i++)
                {
                    h = g;

                    for (j = 0; j < sizex; j++)
                    {

                        dmy_sx = 0;
                        dmy_sy = 0;
                        dmy_ex = 0;
                        dmy_ey = 0;


                        // Block top-left on screen: 20 pixels per block, shifted back by the start
                        // cells inside the first block and by the view offset.
                        x = map_px + j * size * 5 - surplus_x * size - vx;
                        y = map_py + i * size * 5 - surplus_y * size - vy;
                        blk_w = 5;
                        blk_h = 5;

                        // dmy_sx, dmy_sy, dmy_ex and dmy_ey are the pixels of the block lying
                        // outside the view on each side.
                        if (x < map_px) dmy_sx = map_px - x;
                        if (y < map_py) dmy_sy = map_py - y;

                        if (x + size * blk_w > map_px + px_temp) dmy_ex = x + size * blk_w - (map_px + px_temp);
                        if (y + size * blk_h > map_py + py_temp) dmy_ey = y + size * blk_h - (map_py + py_temp);
                        // Blocks with less than one source unit left after halving are skipped;
                        // e.g. 1 visible pixel gives 1/2 = 0.
                        if ((size * blk_w - dmy_sx - dmy_ex) / map_pos_x > 0 && (size * blk_h - dmy_sy - dmy_ey) / map_pos_x > 0)
                        {
                            // Source position of the visible part: the view's source origin plus
                            // this block's pixel offset inside the view, halved.
                            dmy_sizex = (p * size + in_out / (64 / size) + vx + (x + dmy_sx - map_px)) / map_pos_x;
                            dmy_sizey = (q * size + n / (64 / size) + vy + (y + dmy_sy - map_py)) / map_pos_x;

                            // Visible size in source units, rounded up: 20 pixels with 7 clipped
                            // gives (13 + 1)/2 = 7.
                            spr_w = (size * blk_w - dmy_sx - dmy_ex + map_pos_x - 1) / map_pos_x;
                            spr_h = (size * blk_h - dmy_sy - dmy_ey + map_pos_x - 1) / map_pos_x;

                            // A bit of 0 means the block has not been passed, so the cover image
                            // is drawn over it.
                            if (sint_bit_get3(app, app.scr_hensu, 10017, 6422 /*通過済エリア情報*/, (app.scr_hensu[299] - 1) * 52 * 52 + become_x + become_y * 52 + j + i * 52) == 0)
                            {
                                SprReqSub(shared_data.all_img[77], x + dmy_sx + sttx_ofs, y + dmy_sy + sttx_ofs2, dmy_sizex, dmy_sizey, spr_w, spr_h,
                                    0, 0, 100 * map_pos_x, 100 * map_pos_x, 0, -1, 0, MAP_SIZE, 100);
                            }
                        }

                        clmap_num = 1 - clmap_num;
                        h -= 5;
                    }
                    au -= 5;

                }
            }



            // Passes the view origin and size in pixels, so warp boxes share the same clipping.
            this.mini_map_parts_set(app, p * size + in_out / (64 / size) + vx, q * size + n / (64 / size) + vy, px_temp, py_temp, 0, 0,
            map_px + sttx_ofs, map_py + sttx_ofs2);


            if ((app.sysTim / 8) % 2 == 0)			//点滅
                this.__setColor(app, 0x1010e0);
            else
                this.__setColor(app, 0xffffff);

            // Marker at half-cell precision: offset / (map_cel_size/2) * size/2. E.g. 200 units
            // with map_cel_size 64 gives 6 half cells, which is 12 pixels.
            this._fillRect(map_px - vx + (app.gchr_x[app.v2_scr_chr] - sx_base) / (app.map_cel_size / 2) * size / 2 + sttx_ofs, map_py - vy + (app.gchr_y[app.v2_scr_chr] - sy_base) / (app.map_cel_size / 2) * size / 2 + sttx_ofs2, size, size);
        }
        else
        {
            // Normal view of KEY_DIR_18 cells; the steps below mirror the mode 2 branch.
            g = KEY_DIR_18 * size;
            h = KEY_DIR_18 * size;


            vx = ofx * size + (app.gchr_x[app.v2_scr_chr] - sx_base) / app.map_cel_size * size + (app.gchr_x[app.v2_scr_chr] - sx_base) % app.map_cel_size / (64 / size);
            vy = ofy * size + (app.gchr_y[app.v2_scr_chr] - sy_base) / app.map_cel_size * size + (app.gchr_y[app.v2_scr_chr] - sy_base) % app.map_cel_size / (64 / size);
            vx -= 16 * size;
            vy -= 16 * size;
            if (vx + KEY_DIR_18 * size > (app.scr_max_x - sx_base) / app.map_cel_size * size) vx = (int)((app.scr_max_x - sx_base) / app.map_cel_size * size) - KEY_DIR_18 * size;
            if (vy + KEY_DIR_18 * size > (app.scr_max_y - sy_base) / app.map_cel_size * size) vy = (int)((app.scr_max_y - sy_base) / app.map_cel_size * size) - KEY_DIR_18 * size;
            if (vx < 0) vx = 0;
            if (vy < 0) vy = 0;
            if (g > (app.scr_max_x - app.scr_min_x) / app.map_cel_size * size) g = (int)(app.scr_max_x - app.scr_min_x) / app.map_cel_size * size;
            if (h > (app.scr_max_y - app.scr_min_y) / app.map_cel_size * size) h = (int)(app.scr_max_y - app.scr_min_y) / app.map_cel_size * size;
            if (map_px + g > 640 + screen_ofx)
            {
                map_px = 640 + screen_ofx - (int)g;
                sttx_ofs = -8;
            }
            MAP_SIZE = 100;
            if (app.gchr_y[app.v2_scr_chr] - sy_base < h) MAP_SIZE = 65;

            // p,q,g,hを利用
            SprReqSub(shared_data.all_img[57], map_px + sttx_ofs, map_py + sttx_ofs2,
                (p * size + in_out / (64 / size) + vx) / map_pos_x, (q * size + n / (64 / size) + vy) / map_pos_x,
                g / map_pos_x, h / map_pos_x,
                0, 0, 100 * map_pos_x, 100 * map_pos_x, 0, -1, 0, MAP_SIZE, 100);



            px_temp = g; py_temp = h;
            become_x = (p + in_out / 64) / 5;
            become_y = (q + n / 64) / 5;
            surplus_x = (p + in_out / 64) % 5;
            surplus_y = (q + n / 64) % 5;

            g = g / size + surplus_x;
            h = h / size + surplus_y;

            sizex = ((int)(app.scr_max_x - app.scr_min_x) / 64 + (1 + 3)) / 5;
            sizey = ((int)(app.scr_max_y - app.scr_min_y) / 64 + (1 + 3)) / 5;

            au = h;

            if (app.scr_hensu[299] >= 1)
            {

                clmap_num = 0;
                for (i = 0; i < sizey; i++)
                {
                    h = g;

                    for (j = 0; j < sizex; j++)
                    {

                        dmy_sx = 0;
                        dmy_sy = 0;
                        dmy_ex = 0;
                        dmy_ey = 0;


                        x = map_px + j * size * 5 - surplus_x * size - vx;
                        y = map_py + i * size * 5 - surplus_y * size - vy;
                        blk_w = 5;
                        blk_h = 5;

                        if (x < map_px) dmy_sx = map_px - x;
                        if (y < map_py) dmy_sy = map_py - y;

                        if (x + size * blk_w > map_px + px_temp) dmy_ex = x + size * blk_w - (map_px + px_temp);
                        if (y + size * blk_h > map_py + py_temp) dmy_ey = y + size * blk_h - (map_py + py_temp);
                        if ((size * blk_w - dmy_sx - dmy_ex) / map_pos_x > 0 && (size * blk_h - dmy_sy - dmy_ey) / map_pos_x > 0)
                        {
                            dmy_sizex = (p * size + in_out / (64 / size) + vx + (x + dmy_sx - map_px)) / map_pos_x;
                            dmy_sizey = (q * size + n / (64 / size) + vy + (y + dmy_sy - map_py)) / map_pos_x;

                            spr_w = (size * blk_w - dmy_sx - dmy_ex + map_pos_x - 1) / map_pos_x;
                            spr_h = (size * blk_h - dmy_sy - dmy_ey + map_pos_x - 1) / map_pos_x;

                            // Same passage-bit test, with KEY_DIR_ANA_ALL3 as the grid width.
                            if (sint_bit_get3(app, app.scr_hensu, 10017, 6422 /*通過済エリア情報*/, (app.scr_hensu[299] - 1) * KEY_DIR_ANA_ALL3 * KEY_DIR_ANA_ALL3 + become_x + become_y * KEY_DIR_ANA_ALL3 + j + i * KEY_DIR_ANA_ALL3) == 0)
                            {
                                if (clmap_num == 0) s = 0x800000;
                                else s = 0x008080;

                                SprReqSub(shared_data.all_img[77], x + dmy_sx + sttx_ofs, y + dmy_sy + sttx_ofs2, dmy_sizex, dmy_sizey, spr_w, spr_h,
                                    0, 0, 100 * map_pos_x, 100 * map_pos_x, 0, -1, 0, MAP_SIZE, 100);
                            }
                        }

                        clmap_num = 1 - clmap_num;
                        h -= 5;
                    }
                    au -= 5;

                }
            }



            this.mini_map_parts_set(app, p * size + in_out / (64 / size) + vx, q * size + n / (64 / size) + vy, px_temp, py_temp, 0, 0,
            map_px + sttx_ofs, map_py + sttx_ofs2);


            if ((app.sysTim / 8) % 2 == 0)			//点滅
                this.__setColor(app, 0x1010e0);
            else
                this.__setColor(app, 0xffffff);

            this._fillRect(map_px - vx + (app.gchr_x[app.v2_scr_chr] - sx_base) / (app.map_cel_size / 2) * size / 2 + sttx_ofs, map_py - vy + (app.gchr_y[app.v2_scr_chr] - sy_base) / (app.map_cel_size / 2) * size / 2 + sttx_ofs2, size, size);

        }



    }

    void mini_map_point_set(GameLib app, int x, int y, int size_x, int size_y, int mode)
    {

    }

    /// <summary>
    /// Marks as passed the 320-unit blocks in the 3 by 3 square around character idx. Only blocks
    /// inside the KEY_DIR_ANA_ALL3 grid that overlap the scroll bounds are marked. Bits go into
    /// scr_hensu through sint_bit_set3 at matome*K*K + column + row*K, where K is KEY_DIR_ANA_ALL3.
    /// E.g. a character at (700, 100) is in block (2, 0); row -1 is off the grid, so at most six
    /// blocks are set.
    /// </summary>
    void mini_map_open_data_set(GameLib app, int idx)
	{
		int i, j, tx, ty, tw;
		int kx;
		int ky;


		kx = app.gchr_x[idx] / 320;
		ky = app.gchr_y[idx] / 320;

        // matome is the 0-based area index taken from scr_hensu[299].
        int matome = app.scr_hensu[299] - 1;//地域分割し始まりから数字をずらす為

        for (i = -1; i < 2; i++)
		{
			for (j = -1; j < 2; j++)
			{
                    if (kx + j >= 0 && kx + j < KEY_DIR_ANA_ALL3 && ky + i >= 0 && ky + i < KEY_DIR_ANA_ALL3)
                    {
                        // Half-open overlap test with the scroll bounds: a block that ends exactly
                        // at scr_min_x is left out.
                        if ((kx + j) * 320 < app.scr_max_x && (kx + j) * 320 + 320 > app.scr_min_x)
                        {
                            if ((ky + i) * 320 < app.scr_max_y && (ky + i) * 320 + 320 > app.scr_min_y)
                            {
                                tx = matome * KEY_DIR_ANA_ALL3 * KEY_DIR_ANA_ALL3 + (kx + j) + (ky + i) * KEY_DIR_ANA_ALL3;
                                ty = 6422;
                                tw = 10017;
                                sint_bit_set3(app, app.scr_hensu, tw, ty, tx, 1);
                            }
                        }
                    }
			}
		}
		
		
        // Second pass, only for area 0 and only when gchr_y / USER_KEY_BUTTON_MAX is under 65. The
        // same marking is repeated around a row computed from y + 4160, 13 blocks further down;
        // e.g. y 100 gives ky 13.
        if (matome == 0 && (app.gchr_y[idx] / USER_KEY_BUTTON_MAX) < 65)
		{
            ky = (app.gchr_y[idx] + 4160) / 320;


            // map_stop_area_chk is called on the player (plyIdx, not idx), and a result of 2 or 3
            // shifts the block column two to the right.
            int iwaku = map_stop_area_chk(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx]);
            if (iwaku == 2 || iwaku == 3) kx += 2;



            // The scroll stop is moved to the target block's corner before marking, so this loop's
            // bounds tests read whatever scroll limits that call leaves. It is set back to the
            // player's position afterwards.
            gctrl_map_stop_set(app, (short)(kx * 320), (short)(ky * 320));
			for (i = -1; i < 2; i++)
			{
				for (j = -1; j < 2; j++)
				{
                    if (kx + j >= 0 && kx + j < KEY_DIR_ANA_ALL3 && ky + i >= 0 && ky + i < KEY_DIR_ANA_ALL3)
                    {
                        if ((kx + j) * 320 < app.scr_max_x && (kx + j) * 320 + 320 > app.scr_min_x)
                        {
                            if ((ky + i) * 320 < app.scr_max_y && (ky + i) * 320 + 320 > app.scr_min_y)
                            {
                                tx = matome * KEY_DIR_ANA_ALL3 * KEY_DIR_ANA_ALL3 + (kx + j) + (ky + i) * KEY_DIR_ANA_ALL3;
                                ty = 6422;
                                tw = 10017;
                                sint_bit_set3(app, app.scr_hensu, tw, ty, tx, 1);
                            }
                        }
                    }
				}
			}
			gctrl_map_stop_set(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx]);
		}



	}

	    /// <summary>
	    /// Draws num minus signs from x leftward, one every ofs pixels; e.g. x 100, ofs 10 and num
	    /// 3 put them at 100, 90 and 80. With japan set, mode 1 picks a full-width sign; otherwise
	    /// both modes give the ASCII one. mode must be 0 or 1, and a num of 0 or less draws
	    /// nothing.
	    /// </summary>
	    private void minus_draw_str(GameLib app, int x, int y, int num, int mode, int type, int ofs)
	    {
            int i;
            string[] d = new string[2] { "-", "－" };
                string []  e = new string[2] { "-", "-" };
                
    		    for (i = 0; i < num; i++)
    		    {
    			    if (japan)
                        this.drawString_sub(app, d[mode], x - i * ofs, y, type);
                    else
                        this.drawString_sub(app, e[mode], x - i * ofs, y, type);

    		    }
        }

        /// <summary>
        /// Same leftward run, drawing pattern 395 num times instead of text.
        /// </summary>
        private void minus_draw_ptn(GameLib app, int x, int y, int num, int ofs)
	    {
            int i;
            for (i = 0; i < num; i++)
            {
                this.draw_ptn(app, 395, x - i * ofs, y);

            }
        }





    /// <summary>
    /// Counts how many masks overlap stat. Mode 0 tests four fixed masks; any other mode tests each
    /// entry of stat_darw_list. A mask counts once however many of its bits are set, e.g. stat 3
    /// overlaps 17 and 34 only, which gives 2.
    /// </summary>
    private int st_icon_draw_num_get(GameLib app, int stat, int mode)
        {
        	int num;

        	num = 0;

        	//始めの4つだけ複数で描画している為、残りは１つずつ描画になる
        	if (mode == 0)
        	{
        		if ((stat & 17 /*条件アイコン_恋人*/) != 0) num++;
        		if ((stat & 34/*条件アイコン_守る*/) != 0) num++;
        		if ((stat & 68/*条件アイコン_恋人状態になる*/) != 0) num++;
        		if ((stat & 136/*条件アイコン_守る状態になる*/) != 0) num++;
        	}
        	else 
        	{
        		int i;
        		int size = stat_darw_list.Length;
        		for(i=0; i<size; i++)
        		{
        			if ((stat & stat_darw_list[i]) != 0)
        			{
        				num++;
        			}
        		}
        	}

        	return num;
	}

}
