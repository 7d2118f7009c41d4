/*
 * Turns a screen touch into a movement target for the player character and then into direction
 * bits, handles in-game name entry through a text-input menu, and keeps and scrolls a history of
 * shown message lines. The touch path snaps the touch to a grid tile and tags the tile as a
 * character, a warp (1000 plus its index) or a blocked tile (9999). It stores the target in the
 * app's ply_next_pos_* fields, which the direction step then reads to set mjoy. Name entry needs
 * name_input_init before name_input_ctrl is run each frame. msg_rireki_set fills the scr_keep_msg
 * list that rireki_draw pages through.
 */
using System.IO;

using UnityEngine;
using UnityEngine.UI;

public partial class gameSystem
{

    /// <summary>
    /// Each call takes the current touch, or a target held over from zoomed view, and routes it
    /// through GSYS. It stores the next waypoint with ply_next_pos_set and, when the caller passed
    /// no pad input in mjoy, fills mjoy with direction bits toward that waypoint. When
    /// sys_save[KEY_DIR_14] is 1, the whole job goes to touch_pos_chg_key2 instead.
    /// </summary>
    private void touch_pos_chg_key(GameLib app, ref int mjoy, int spd)
    {
        int hit_flg;
        int atr_x = -1;
        int atr_y = -1;
        int hit_x = -1;
        int hit_y = -1;

        if ((int)app.sys_save[KEY_DIR_14] == 1)
        {
            touch_pos_chg_key2(app, ref mjoy, spd);
            return;
        }

        Pnt.Point2D naga_pos = new Pnt.Point2D(0, 0); ;

        // Only when the character sits exactly on a 32-pixel cell is its cell index recorded as
        // the previous map position.
        if ((app.gchr_x[app.plyIdx] % 32) == 0 && (app.gchr_y[app.plyIdx] % 32) == 0)
        {
            GSYS.next_map_posi_set_old(app.gchr_x[app.plyIdx] / 32, app.gchr_y[app.plyIdx] / 32);
        }

        app.ply_next_pos_key = 0;

        // After a flick ends there is no live touch, so the last touched point is reused and the
        // release still counts as a tap target.
        if (this.flick_end_flg != 0 && this.touch_pos_x[0] == -1 && this.last_touch_pos_x[0] != -1)
        {
            this.touch_pos_x[0] = this.last_touch_pos_x[0];
            this.touch_pos_y[0] = this.last_touch_pos_y[0];
        }
        
        // This runs for a zoomed view that still holds a target picked while zoomed, or for a
        // fresh touch that is not the start of a flick.
        if ((layer_zoom[1] == 1 && zoom_tx != -1) || (touch_pos_x[0] != -1 && flick_start_x[0] == -1))
        {
            // A fresh touch replaces any target left over from zoomed view.
            if (this.touch_pos_x[0] != -1 && this.flick_start_x[0] == -1)
            {
                this.zoom_tx = this.zoom_ty = -1;
            }
            // A stored zoom target of 0 is treated like none, so the target is worked out from the
            // touch again.
            if (this.zoom_tx != -1 && this.zoom_tx != 0)
            {
                if (this.layer_zoom[1] == 1)
                {
                    // The target chosen while zoomed is applied only once zoom is back to 1, and
                    // both waits are cleared so the route is looked up at once.
                    atr_x = this.zoom_tx;
                    atr_y = this.zoom_ty;

                    this.zoom_tx = -1;
                    this.zoom_ty = -1;
                    app.ply_next_pos_set_wait = 0;
                    GSYS.route_key_wait = 0;
                }
            }
            else
            {
                // The touch is mapped back to unzoomed screen space about the point (320, 480).
                // With zoom 2, a touch at x 420 gives (420-320)/2+320 = 370, before the scroll is
                // added and the result is snapped down to a multiple of USER_KEY_BUTTON_MAX.
                float mx = this.touch_pos_x[0] - 320;
                float my = this.touch_pos_y[0] - 480;
                mx = mx / layer_zoom[1] + 320;
                my = my / layer_zoom[1] + 480;
                atr_x = (((int)mx + app.scr_x) / USER_KEY_BUTTON_MAX) * USER_KEY_BUTTON_MAX;
                atr_y = (((int)my + app.scr_y) / USER_KEY_BUTTON_MAX) * USER_KEY_BUTTON_MAX;
                // While zoomed, the snapped target is kept so that it can be used after the zoom
                // returns to 1.
                if (layer_zoom[1] != 1)
                {
                    zoom_tx = atr_x;
                    zoom_ty = atr_y;
                }
            }
            // map_hit_get gets the tile's hit value, which is compared below against app.atrWlk[1]
            // to decide whether the tile is blocked.
            hit_flg = this.map_hit_get(app, app.plyIdx, atr_x / USER_KEY_BUTTON_MAX, atr_y / USER_KEY_BUTTON_MAX, 0);

            if (app.scr_flg[KEY_DIR_23] == 0)
            {
                // Box hits are checked first. Only when none is found are plain character hits
                // tried, and after those, on an open tile, warps, which are encoded as 1000 plus
                // the warp index.
                hit_x = this.chr_box_hit_chk(app, app.plyIdx, (short)((atr_x / USER_KEY_BUTTON_MAX) * USER_KEY_BUTTON_MAX), (short)((atr_y / USER_KEY_BUTTON_MAX) * USER_KEY_BUTTON_MAX));
                if (hit_x == -1)
                {
                    hit_x = this.chr_hit_chk(app, app.plyIdx, (short)((atr_x / USER_KEY_BUTTON_MAX) * USER_KEY_BUTTON_MAX), (short)((atr_y / USER_KEY_BUTTON_MAX) * USER_KEY_BUTTON_MAX), 0);
                    if (hit_x < 0)
                    {
                        if (hit_flg >= app.atrWlk[1])
                        {
                            hit_x = -1;
                        }
                        else
                        {
                            int worp_idx = this.gctrl_worp_idx_search(app, app.plyIdx, (short)(atr_x / USER_KEY_BUTTON_MAX * USER_KEY_BUTTON_MAX), (short)(atr_y / USER_KEY_BUTTON_MAX * USER_KEY_BUTTON_MAX));
                            if (worp_idx >= 0)
                            {
                                hit_x = 1000 + worp_idx;
                            }
                        }
                    }
                    else if (hit_x == 1)
                    {
                        if (hit_flg >= app.atrWlk[1])
                        {
                            hit_x = -1;
                        }
                        else
                        {
                            hit_x = -1;
                        }
                    }
                }
            }
            else
            {
                // With scr_flg[KEY_DIR_23] set, character checks are skipped and a blocked tile is
                // tagged 9999.
                if (hit_flg >= app.atrWlk[1])
                {
                    hit_x = 9999;
                }
            }
            // The current position is recorded before the route lookup.
            GSYS.next_map_old_set(app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx]);
            
            // A route is only looked up once ply_next_pos_set_wait is zero or below. It is set to
            // 8 after each accepted lookup, and nothing in this file lowers it.
            if (app.ply_next_pos_set_wait <= 0)
            {
                Pnt.Point2D ret = new Pnt.Point2D( 0, 0 );

                ret = GSYS.next_map_posi_get(app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], atr_x, atr_y, hit_x );

                if (ret.x != -1 && ret.y != -1 && app.ply_next_pos_wait == 0)
                {
                    // A negative result marks a target whose marker is hidden. Both coordinates
                    // are negated back to positive, the target is set, and the display position is
                    // cleared.
                    if (ret.x < 0)
                    {
                        ret.x *= -1;
                        ret.y *= -1;

                        this.ply_next_pos_set(app, ret.x, ret.y, hit_x);
                        app.ply_next_pos_disp_x = -1;
                        app.ply_next_pos_disp_y = -1;
                    }
                    else
                    {
                        this.ply_next_pos_set(app, ret.x, ret.y, hit_x);
                    }
                    atr_x = ret.x;
                    atr_y = ret.y;

                    // If GSYS already has a further waypoint for the current position, it replaces
                    // the target just set and gets talk id -2.
                    naga_pos = GSYS.next_map_posi_ctrl(app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx]);
                    if (naga_pos.x != -1)
                    {
                        this.ply_next_pos_set(app, naga_pos.x, naga_pos.y, -2);
                    }
                    app.ply_next_pos_wait = 0;
                    app.ply_next_pos_set_wait = 8;
                }
                else
                {
                    // When no route is found, the touch is dropped entirely so that it is not
                    // retried on the next call.
                    touch_pos_x[0] = touch_pos_y[0] = last_touch_pos_x[0] = last_touch_pos_y[0] = -1;
                }
            }
            // While a move wait is active, the route is reset and the touch is discarded.
            if (app.ply_next_pos_wait != 0)
            {
                GSYS.route_ctrl_init(0);
                touch_pos_x[0] = -1;
                touch_pos_y[0] = -1;
            }
        }
        // When there is no target and the character is aligned to the 32-pixel grid, or the
        // character has reached its target, the next waypoint is pulled from GSYS. The current
        // cell itself is skipped, and a result of -1 stores no target, with talk id -3.
        if (((app.ply_next_pos_x == -1 || app.ply_next_pos_y == -1)
            && (app.gchr_x[app.plyIdx] % 32) == 0 && (app.gchr_y[app.plyIdx] % 32) == 0)
            || (app.ply_next_pos_x == app.gchr_x[app.plyIdx] && app.ply_next_pos_y == app.gchr_y[app.plyIdx]))
        {
            naga_pos = GSYS.next_map_posi_ctrl(app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx]);
            if (naga_pos.x != -1)
            {
                if (naga_pos.x != ((app.gchr_x[app.plyIdx] / 32) * 32) || naga_pos.y != ((app.gchr_y[app.plyIdx] / 32) * 32))
                {
                    this.ply_next_pos_set(app, naga_pos.x, naga_pos.y, -2);
                }
            }
            else
            {
                this.ply_next_pos_set(app, naga_pos.x, naga_pos.y, -3);
            }
        }
        
        // Direction bits come from the target only when the caller passed no pad input and no wait
        // is active.
        if (mjoy == 0 && app.ply_next_pos_wait == 0)
        {
            mjoy = this.ply_next_pos_key_get(app);
        }
        else if (app.ply_next_pos_x != -1 || app.ply_next_pos_y != -1)
        {
            // Pad input while a target exists cancels touch movement, but only once the character
            // is aligned to the grid, so a step in progress is finished first.
            if ((app.gchr_x[app.plyIdx] % USER_KEY_BUTTON_MAX) == 0 && (app.gchr_y[app.plyIdx] % USER_KEY_BUTTON_MAX) == 0)
            {
                this.ply_next_pos_init(app);
                GSYS.route_ctrl_init(1);
            }
        }
        // With no target, the marker and talk id are cleared. Otherwise the direction used this
        // frame is published in ply_next_pos_key.
        if (app.ply_next_pos_x == -1 && app.ply_next_pos_y == -1)
        {
            app.ply_next_pos_disp_x = -1;
            app.ply_next_pos_disp_y = -1;
            app.ply_next_talk_id = -1;
        }
        else
        {
            app.ply_next_pos_key = mjoy;
        }
    }
    
    /// <summary>
    /// Sets the movement target and its display marker to the same point, cutting each value to
    /// short.
    /// </summary>
    private void ply_next_pos_set2(GameLib app, int x, int y, int talk_id)
    {
        app.ply_next_pos_x = (short)x;
        app.ply_next_pos_y = (short)y;
        app.ply_next_pos_disp_x = app.ply_next_pos_x;
        app.ply_next_pos_disp_y = app.ply_next_pos_y;
        app.ply_next_talk_id = (short)talk_id;
    }
    
    /// <summary>
    /// Shifts both the target and its display marker by the same offset, so the marker stays on the
    /// target.
    /// </summary>
    private void ply_next_pos_add(GameLib app, int ofx, int ofy)
    {
        app.ply_next_pos_x += (short)ofx;
        app.ply_next_pos_y += (short)ofy;
        app.ply_next_pos_disp_x += (short)ofx;
        app.ply_next_pos_disp_y += (short)ofy;
    }
    
    /// <summary>
    /// Clears every piece of touch-movement state at once, including the before-position and the
    /// count of frames without movement.
    /// </summary>
    private void ply_next_pos_init2( GameLib app )
    {
        this.route_move = 0;
        app.ply_next_pos_before_x = -1;
        app.ply_next_pos_before_y = -1;
        app.ply_next_pos_x = -1;
        app.ply_next_pos_y = -1;
        app.ply_next_pos_disp_x = -1;
        app.ply_next_pos_disp_y = -1;
        app.ply_next_talk_id = -1;
        app.ply_next_pos_key = 0;
        app.ply_next_move_not_cnt = 0;
    }
    
    /// <summary>
    /// Builds direction bits from the target's offset to the character, using the character's speed
    /// as a dead zone: 128 when the target is left, 64 right, 1 up, 8 down. With speed 4, a target
    /// at x 96 and the character at 90 gives 6, which is at least 4, so 64 is set. At x 94 the
    /// offset is 2 and no x bit is set. An axis whose target is negative is ignored.
    /// </summary>
    private int ply_next_pos_key_get2( GameLib app )
    {
        int plykey = 0;
        int spd = app.gchr_spd[app.plyIdx];

        if (app.ply_next_pos_x >= 0)
        {
            int ofx = app.ply_next_pos_x - app.gchr_x[app.plyIdx];
            if (ofx <= -spd)
            {
                plykey |= 128;
            }
            else if (ofx >= spd)
            {
                plykey |= 64;
            }
        }
        if (app.ply_next_pos_y >= 0)
        {
            int ofy = app.ply_next_pos_y - app.gchr_y[app.plyIdx];
            if (ofy <= -spd)
            {
                plykey |= 1;
            }
            else if (ofy >= spd)
            {
                plykey |= 8;
            }
        }
        return (plykey);
    }

    /// <summary>
    /// This simpler touch path is used when sys_save[KEY_DIR_14] is 1. There is no zoom or GSYS
    /// routing, and the snapped touch becomes the target directly.
    /// </summary>
    private void touch_pos_chg_key2(GameLib app, ref int mjoy, int spd)
    {
        int hit_flg;
        int hit_x = -1;

        app.ply_next_pos_key = 0;

        if (this.flick_end_flg != 0 && this.touch_pos_x[0] == -1 && this.last_touch_pos_x[0] != -1)
        {
            this.touch_pos_x[0] = this.last_touch_pos_x[0];
            this.touch_pos_y[0] = this.last_touch_pos_y[0];
        }

        if (this.touch_pos_x[0] != -1 && this.flick_start_x[0] == -1)
        {
            int atr_x;
            int atr_y;
            // The touch plus scroll is snapped down to a multiple of USER_KEY_BUTTON_MAX, giving
            // the tile's pixel origin.
            atr_x = (((this.touch_pos_x[0] + app.scr_x) / USER_KEY_BUTTON_MAX) * USER_KEY_BUTTON_MAX);
            atr_y = (((this.touch_pos_y[0] + app.scr_y) / USER_KEY_BUTTON_MAX) * USER_KEY_BUTTON_MAX);
            hit_flg = map_hit_get(app, app.plyIdx, atr_x / USER_KEY_BUTTON_MAX, atr_y / USER_KEY_BUTTON_MAX, 0);

            if (app.scr_flg[KEY_DIR_23] == 0)
            {
                hit_x = this.chr_hit_chk(app, app.plyIdx, (short)atr_x, (short)atr_y, 0);

                if (hit_x < 0)
                {
                    // Unlike the routed path, an empty but blocked tile is tagged 9999 here
                    // instead of -1.
                    if (hit_flg >= app.atrWlk[1])
                    {
                        hit_x = 9999;
                    }
                    else
                    {
                        int worp_idx = this.gctrl_worp_idx_search(app, app.plyIdx, (short)atr_x, (short)atr_y);
                        if (worp_idx >= 0)
                        {
                            hit_x = 1000 + worp_idx;
                        }
                    }
                }
                else if (hit_x == 1)
                {
                    if (hit_flg >= app.atrWlk[1])
                    {
                        hit_x = 9999;
                    }
                    else
                    {
                        hit_x = -1;
                    }
                }
            }
            else
            {
                if (hit_flg >= app.atrWlk[1])
                {
                    hit_x = 9999;
                }
            }
            
            // The target is stored only when no move wait is active. Otherwise the touch is
            // dropped.
            if (app.ply_next_pos_wait == 0)
            {
                ply_next_pos_set(app, atr_x, atr_y, hit_x);
            }
            else
            {
                this.touch_pos_x[0] = -1;
                this.touch_pos_y[0] = -1;
            }
        }
        // With no pad input, this uses the same bit scheme as ply_next_pos_key_get2, and it also
        // clears an axis's target once the character is within one speed step of it. When both
        // axes are cleared, the target ends.
        if (mjoy == 0)
        {
            int atr_x;
            int atr_y;

            if (app.ply_next_pos_x >= 0)
            {
                atr_x = app.ply_next_pos_x - app.gchr_x[app.plyIdx];

                if (atr_x <= -spd)
                {
                    mjoy |= 128;
                }
                else if (atr_x >= spd)
                {
                    mjoy |= 64;
                }
                else
                {
                    app.ply_next_pos_x = -1;
                }
            }
            if (app.ply_next_pos_y >= 0)
            {
                atr_y = app.ply_next_pos_y - app.gchr_y[app.plyIdx];
                if (atr_y <= -spd)
                {
                    mjoy |= 1;
                }
                else if (atr_y >= spd)
                {
                    mjoy |= 8;
                }
                else
                {
                    app.ply_next_pos_y = -1;
                }
            }
        }
        else if (app.ply_next_pos_x != -1 || app.ply_next_pos_y != -1)
        {
            ply_next_pos_init2( app );
        }
        if ((app.ply_next_pos_x == -1) && (app.ply_next_pos_y == -1))
        {
            app.ply_next_pos_disp_x = -1;
            app.ply_next_pos_disp_y = -1;
            app.ply_next_talk_id = -1;
        }
        else
        {
            app.ply_next_pos_key = mjoy;
        }
    }
    
    /// <summary>
    /// Reports true when chk_input_string returns a non-null result for the string.
    /// </summary>
    public bool CheckString(GameLib app, string str)
    {
        if (chk_input_string(str) != null)
        {
            return (true);
        }
        return (false);
    }
    
    /// <summary>
    /// The name data is stored first, and the name string is then built from that data for the same
    /// character index.
    /// </summary>
    public void SetName(GameLib app, int chr, string name)
    {
        name_data_set(app, name, chr);
        name_str_set(app, chr);
    }

    /// <summary>
    /// Creates the text-input menu with the character's current name as its default. The menu is
    /// kept in TextInputMenu until name_input_ctrl finishes with it.
    /// </summary>
    private void name_input_init(GameLib app, int chr)
    {
        app.sftKeyChg = 3;
        app.name_input_end_chk = 0;

        this.TextInputMenu = uGUIObject.Create<TextInputMenu>(PrefabData.TextInput);

        app.show_chr = (sbyte)chr;
        this.TextInputMenu.DefaultName = get_chr_name(app, app.show_chr);
        this.TextInputMenu.Init();

        // SoundID is reset so that no sound left over from an earlier menu is played on the first
        // frame.
        uGUIMenu.SoundID = 0;
    }

    /// <summary>
    /// Runs the text-input menu for one frame, plays the sound the menu asked for, and, once input
    /// ends, applies the name and removes the menu. Returns at once if no menu exists.
    /// </summary>
    private void name_input_ctrl(GameLib app, int input_mode)
    {
        app.cptDrw |= 0x10000;

        if (TextInputMenu == null)
            return;

        // Key mode is on only when sys_save[KEY_DIR_17] is 0.
        uGUIMenu.KeyMode = (int)app.sys_save[KEY_DIR_17] == 0;

        TextInputMenu.gameObject.SetActive(true);
        TextInputMenu.Run();

        // Menu sound ids 1 and 3 play the same sound and id 2 another. The id is then cleared so
        // that each request plays once.
        if (uGUIMenu.SoundID != 0) {
            switch (uGUIMenu.SoundID) {
            case 1: snd_req_sub(app, KEY_DIR_9, 1); break;
            case 2: snd_req_sub(app, KEY_DIR_8, 1); break;
            case 3: snd_req_sub(app, KEY_DIR_9, 1); break;
            }
            uGUIMenu.SoundID = 0;
        }
        // Soft key 1 acts like the menu's back button.
        if ((app.joyTrg & _KEY_DIR_SOFT1) != 0L) {
            TextInputMenu.OnBackButton();
        }
        if (TextInputMenu.InputEndFlag)
        {
            // The name is stored before the menu is deleted. Clearing the field stops further
            // calls from running the menu again.
            this.SetName(app, app.show_chr, TextInputMenu.GetInputName);

            app.name_input_end_chk = 1;
            TextInputMenu.Delete();
            TextInputMenu = null;

            app.scr_hensu[276] = 1;
            app.scr_hensu[277] = 0;
            app.not_flip_cnt = 1;
            this.shared_data.key_spr_not_draw = 0;
            app.sftKeyChg = 0;
        }
    }
    
    private void name_input_draw(GameLib app, int input_mode)
    {
    }
    
    /// <summary>
    /// Empties all KEY_DIR_ANA_ALL history slots and sets the fill count to 0.
    /// </summary>
    private void msg_rireki_init(GameLib app)
    {
        for (int i = 0; i < KEY_DIR_ANA_ALL; i++)
        {
            app.scr_keep_msg[i] = string.Empty;
            app.scr_keep_name_idx[i] = -1;
        }
        app.keep_scr_name = string.Empty;
        app.scr_keep_msg_idx = 0;
    }
    /// <summary>
    /// Moves each of the four current message lines that is neither empty nor a single space into
    /// the history, then blanks all four current lines.
    /// </summary>
    private void msg_rireki_set(GameLib app)
    {
        for (int i = 0; i < 4; i++)
        {
            if (app.save_now_scr_msg[i] != string.Empty && app.save_now_scr_msg[i] != " ")
            {
                // When the history is full, every entry is shifted down one slot, which drops the
                // oldest, and the new line goes in the freed last slot.
                if (app.scr_keep_msg_idx == KEY_DIR_ANA_ALL)
                {
                    for (int ii = 1; ii < KEY_DIR_ANA_ALL; ii++)
                    {
                        app.scr_keep_msg[ii - 1] = app.scr_keep_msg[ii];
                        app.scr_keep_name_idx[ii - 1] = app.scr_keep_name_idx[ii];
                    }
                    app.scr_keep_msg_idx--;
                }
                app.scr_keep_msg[(int)app.scr_keep_msg_idx] = app.save_now_scr_msg[i];
                app.scr_keep_name_idx[(int)app.scr_keep_msg_idx] = -1;
                if (i == 0)
                {
                    app.scr_keep_name_idx[(int)app.scr_keep_msg_idx] = 1;
                    app.keep_scr_name = app.save_now_scr_msg[i];
                }
                app.save_now_scr_msg[i] = string.Empty;
                app.scr_keep_msg_idx++;
            }
            app.now_scr_msg[i] = string.Empty;
            app.key_zero_cnt_time = 0;
        }
    }
    
    /// <summary>
    /// Opens the history view scrolled so that its last KEY_DIR_3 rows are shown, with each row
    /// KEY_DIR_18 pixels high, or at the top when there are fewer rows. It also starts a 10-frame
    /// fade-in.
    /// </summary>
    private void rireki_init(GameLib app)
    {
        app.itemIdx = 0;
        app.itemIdxSta = ((app.scr_keep_msg_idx - KEY_DIR_3) * KEY_DIR_18);
        if (app.itemIdxSta < 0)
        {
            app.itemIdxSta = 0;
        }
        app.sftKeyChg2 = 0;
        app.sftKeyChg = 0;
        app.rireki_disp_flg = 1;
        app.genCnt = 0;
        app.genFlg = 10;
        if (japan)
        {
            app.menu_title = ("履歴");
        }
        else
        {
            app.menu_title = ("History");
        }
    }

    /// <summary>
    /// Draws one frame of the history view and handles its input. The scroll position is split into
    /// a base (itemIdxSta) and a live drag offset (itemIdx), and genCnt carries the momentum after
    /// a flick.
    /// </summary>
    private void rireki_draw(GameLib app)
    {
        int i;
        int rcnt;
        int rofsy;
        int rcnt_max;
        int dm;
        int ki;
        int by;
        int x;
        int y;
        int sec;
        int last_pos;
        int ix;
        int maxval;
        int pad_x = 92;
        int pad_y = 382;

        app.not_key_zero_cnt_time = 3;
        app.key_zero_cnt_time = 0;
        app.scr_msg_draw_cnt_old = app.scr_msg_draw_cnt = 0;
        this.shared_data.sys_window_flg &= unchecked((int)~1);
        this.shared_data.sys_window_flg |= (int)KEY_DIR_18;
        // Fade-in: the gradient value is (10-genFlg)*8, so after the decrement it runs 8, 16 and
        // so on up to 80, the value used afterwards.
        if (app.genFlg > 0)
        {
            app.genFlg--;
            fillRectGradationRGB(-screen_ofx, -screen_ofy, screen_width, screen_height, 0, 0, (10 - app.genFlg) * 8, (10 - app.genFlg) * 8, 0);
            if (app.genFlg == 0)
            {
                this.double_touch_init(false);
            }
        }
        else
        {
            fillRectGradationRGB(-screen_ofx, -screen_ofy, screen_width, screen_height, 0, 0, 80, 80, 0);

            by = (int)((app.itemIdxSta + app.itemIdx) / KEY_DIR_18);
            ki = (int)((app.itemIdxSta + app.itemIdx) % KEY_DIR_18);

            rcnt_max = KEY_DIR_3;
            if ((int)ki != 0)
            {
                rcnt_max += 1;
            }
            setClipPush();
            setClip(KEY_ALL_WORK_IDX, 28, 25 * 32, 552);
            rofsy = 28;
            for (rcnt = 0; rcnt < rcnt_max; rcnt++)
            {
                if ((int)rcnt >= app.scr_keep_msg_idx)
                {
                    break;
                }
                
                __setColor(app, 0xffffff);
                if (app.scr_keep_name_idx[rcnt + by] != -1)
                {
                    __setColor(app, 0xffff00);
                }
                _drawString(app.scr_keep_msg[rcnt + by], 124, ((int)rofsy + ((int)rcnt * KEY_DIR_18) - (int)ki));
            }
            setClipPop();
            
            // The scroll bar and drag area are set up only when there are at least KEY_DIR_3 rows.
            if ((int)app.scr_keep_msg_idx >= KEY_DIR_3)
            {
                this.draw_item_bar_analog(app, (640 - 40), pad_x, pad_y, (int)app.scr_keep_msg_idx * KEY_DIR_18, 544, (int)app.itemIdxSta + (int)app.itemIdx);
                int maxx = 640 + screen_ofx;
                int maxy = screen_height;
                drag_area_set(0, -screen_ofx, -screen_ofy, maxx, maxy, 0, 0, 0, 0, 0, 0, 0, 0);
            }

            app.sftKeyChg = 3;
            // Soft key 1 closes the view. If Scr_lock_chk holds, it also sets sftKeyChg2 to 41.
            if (((long)app.joyTrg & _KEY_DIR_SOFT1) != 0)
            {
                snd_req_sub(app, KEY_DIR_9, 1);
                app.rireki_disp_flg = 0;
                if (this.Scr_lock_chk(app))
                {
                    app.sftKeyChg = 0;
                    app.sftKeyChg2 = 41;
                }
            }
            else if (((long)app.joy & _KEY_DIR_ANA_ALL3) != 0)
            {
                pad_x += 12;
                pad_y -= 65;
                // The cursor position on the bar is scaled to 0..65535 and then to the scroll
                // range. A cursor at the bar's end gives the last page.
                rofsy = get_analog_item_bar_cur_pos(app, pad_x, pad_y, 0, 2);
                maxval = 65535;
                ix = (rofsy * maxval) / pad_y;
                app.itemIdxSta = ((int)((int)(((app.scr_keep_msg_idx - KEY_DIR_3)))) * KEY_DIR_18) * (ix) / (maxval);
                if (app.itemIdxSta < 0)
                {
                    app.itemIdxSta = 0;
                }
            }
            else
            {
                // drag_ctrl reports the drag distance in y and a state in dm. The code below tells
                // release (0), dragging (1) and the flick ranges apart.
                dm = drag_ctrl(0, out x, out y, out sec, out maxval, out last_pos , true, 7, 6);
                if (y != 0 || app.genCnt != 0)
                {
                    if (app.genCnt != 0)
                    {
                        if (drag_start_y[0] != -1)
                        {
                            app.genCnt = 0;
                        }
                        else
                        {
                            // Momentum is fixed point with 65535 as one pixel. Each frame it moves
                            // the view by -genCnt/65535 and keeps 85% of it. Starting at 20*65535,
                            // the moves are 20, 17, 14, 12 and so on, and it stops once the whole
                            // part is within plus or minus 5.
                            app.itemIdxSta += (int)(app.genCnt * -1) / 65535;
                            app.genCnt = (app.genCnt * 85) / 100;

                            if (app.genCnt / 65535 <= 5 && app.genCnt / 65535 >= -5)
                            {
                                app.genCnt = 0;
                            }
                        }
                        // Hitting either end stops the momentum and resets the drag origin. The
                        // largest scroll is rows*KEY_DIR_18 minus the 544-pixel view.
                        if ((app.itemIdxSta + (app.itemIdx)) < 0)
                        {
                            app.itemIdxSta = 0;
                            app.itemIdx = 0;
                            app.genCnt = 0;
                            this.drag_ctrl_start_pos_set(0, 0, 0);
                        }
                        else if ((app.itemIdxSta + (app.itemIdx) + (544)) > (app.scr_keep_msg_idx * KEY_DIR_18))
                        {
                            app.itemIdxSta = ((int)app.scr_keep_msg_idx * KEY_DIR_18) - (544);
                            app.itemIdx = 0;
                            app.genCnt = 0;
                            this.drag_ctrl_start_pos_set(0, 0, 0);
                        }
                    }
                    else
                    {
                        // y is negated so that dragging up scrolls toward later rows. The offset
                        // stays separate until release, when it is folded into the base and
                        // clamped.
                        y *= -1;
                        app.itemIdx = (short)y;
                        if (dm == 0)
                        {
                            app.itemIdxSta += app.itemIdx;
                            app.itemIdx = 0;
                            if (app.itemIdxSta < 0)
                            {
                                app.itemIdxSta = 0;
                            }
                            else if (app.itemIdxSta + 544 > app.scr_keep_msg_idx * KEY_DIR_18)
                            {
                                app.itemIdxSta = app.scr_keep_msg_idx * KEY_DIR_18 - 544;
                            }
                        }
                        else if (dm == 1)
                        {
                            if ((app.itemIdxSta + (app.itemIdx)) < 0)
                            {
                                app.itemIdxSta = 0;
                                app.itemIdx = 0;
                                this.drag_ctrl_start_pos_set(0, 0, 0);
                            }
                            else if ((app.itemIdxSta + (app.itemIdx) + (544)) > (app.scr_keep_msg_idx * KEY_DIR_18))
                            {
                                app.itemIdxSta = ((int)app.scr_keep_msg_idx * KEY_DIR_18) - (544);
                                app.itemIdx = 0;
                                this.drag_ctrl_start_pos_set(0, 0, 0);
                            }
                        }
                        else if (dm >= 6 && dm <= 9)
                        {
                            // dm 6 to 9 gives negative momentum, which the update above turns into
                            // increasing scroll. dm 14 and up gives the opposite, and higher dm
                            // values in each range mean stronger momentum.
                            app.genCnt = -(KEY_DIR_6 + ((dm - 6) * 10)) * 65535;
                            app.itemIdxSta += app.itemIdx;
                            app.itemIdx = 0;
                        }
                        else if (dm >= 14 && dm <= KEY_DIR_3)
                        {
                            app.genCnt = (KEY_DIR_6 + ((dm - 14) * 10)) * 65535;
                            app.itemIdxSta += app.itemIdx;
                            app.itemIdx = 0;
                        }
                    }
                }
                else
                {
                    if (app.scr_keep_msg_idx > KEY_DIR_3)
                    {
                        // Held bit 1 scrolls up one row and wraps to the bottom from the top. Held
                        // bit 8 scrolls down one row and wraps to the top when exactly at the
                        // bottom.
                        if (((long)app.joyCnt & 1) != 0)
                        {
                            if (app.itemIdxSta > 0)
                            {
                                app.itemIdxSta -= KEY_DIR_18;
                                if (app.itemIdxSta < 0)
                                {
                                    app.itemIdxSta = 0;
                                }
                            }
                            else
                            {
                                app.itemIdxSta = (app.scr_keep_msg_idx - KEY_DIR_3)*KEY_DIR_18;
                                if (app.itemIdxSta < 0)
                                {
                                    app.itemIdxSta = 0;
                                }
                            }
                            app.itemIdx = 0;
                        }
                        else if (((long)app.joyCnt & 8) != 0)
                        {
                            if ((app.itemIdxSta + (544)) == (app.scr_keep_msg_idx * KEY_DIR_18))
                            {
                                app.itemIdxSta = 0;
                            }
                            else
                            {
                                app.itemIdxSta += KEY_DIR_18;
                                if ((app.itemIdxSta + (544)) > (app.scr_keep_msg_idx * KEY_DIR_18))
                                {
                                    app.itemIdxSta = ((int)app.scr_keep_msg_idx * KEY_DIR_18) - (544);
                                }
                            }
                            app.itemIdx = 0;

                        }
                    }
                }
            }
        }
        this.cock_waku_draw(app, 0);
    }

    /// <summary>
    /// Starts selection slot 0 at the given item with 4 choices.
    /// </summary>
    private void kakin_sel_ctrl_init(GameLib app, int sel)
    {
        int selMax = 5;
        selMax = 4;
        this.sel_ctrl_init(app, 0, (int)sel, selMax);
    }
    
}
