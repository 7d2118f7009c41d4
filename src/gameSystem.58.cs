/*
 * Runs the per-character equipment-slot screen and the formation screen, each as a ctrl/draw/ret
 * trio driven once per tick. The slot screen keeps its state in GameLib fields. show_chr is the
 * party position shown and selOptSta says which area has focus: 0 is the character row, 1 the slot
 * list and 2 the top icons. selEqu is the slot (3 to 8), selUse says whether the item list is
 * open, and shop_item_list holds each slot's lock state as filled by skill_soubi_chk. Switching
 * character frees the old model and starts the genCnt countdown; the new model is loaded only when
 * it reaches zero, and draw shows it only then. Buying a slot goes through the ask mode flagged in
 * mnuFlg, which swaps the ctrl branch and adds the overlay in draw.
 */
using UnityEngine;

public partial class gameSystem
{

    /// <summary>
    /// Two description lines per item id: entries itemId*2 and itemId*2+1. For id 1 these are
    /// entries 2 and 3, "Restores 30 HP." and an empty second line. The draw code reads this table
    /// when gameSystem.japan is set and only for ids below 481.
    /// </summary>
    private static string[] item_setumei_tbl = {
        "", "",
        "Restores 30 HP.", "",
        "Cures poison.", "",
        "Restores all HP.", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "A wooden club.", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", ""
    };

    /// <summary>
    /// English counterpart of item_setumei_tbl with the same two-lines-per-id layout; draw reads it
    /// when gameSystem.japan is false, with the same index arithmetic and the same 481 bound.
    /// </summary>
    private static string[] e_item_setumei_tbl = {
        "", "",
        "Restores 30 HP.", "",
        "Cures poison.", "",
        "Restores all HP.", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "A wooden club.", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", "",
        "", ""
    };

    /// <summary>
    /// Input handling for the equipment-slot screen, called once per tick. With none of the 655360
    /// bits set in mnuFlg it routes keys by focus: item list open, character row, top icons or slot
    /// list. Touch results are gathered first into action and slotTouched, so the key branches
    /// below can treat a touch like a button press. With those bits set it drives the yes/no unlock
    /// question and its result window instead.
    /// </summary>
    private void menu_skill_soubi_ctrl(gameSystem.GameLib app)
    {
        int action = 0;
        int idx;
        int prevItemIdx;
        int chrId;
        int slotTouched = 0;
        int prevShowChr;
        int wrapDir = 0;
        // Kept so that a character change made by any branch this tick, key or touch, can be
        // detected afterwards and the previous character's model freed.
        prevShowChr = app.show_chr;
        // mnuFlg 655360 covers the 131072 bit set when the unlock question opens; clearing it with
        // -655361 elsewhere returns to normal mode.
        if ((app.mnuFlg & 655360) == 0)
        {
            action = 0;
            // Touch keys are only read while none of the 1225 bits are held in joyCnt, so a held
            // key and a touch in the same tick never both act.
            if ((app.joyCnt & 1225L) == 0L)
            {
                if (app.selUse == 0 && (app.joyTrg & 1032192L) != 0L)
                {
                    // Adding 3 puts the touched key into the slot numbering, which runs from 3 to
                    // 8.
                    idx = get_sc_key_idx(app.joyTrg & 1032192L) + 3;
                    slotTouched = 1;
                    // A first touch only moves the cursor; touching the slot already selected sets
                    // action 1, which the confirm branch below treats like the confirm key.
                    // slotTouched is cleared so that branch is not skipped.
                    if (app.selEqu != idx)
                    {
                        app.selEqu = idx;
                        snd_req_sub(app, KEY_DIR_8, 1);
                    }
                    else
                    {
                        action = 1;
                        slotTouched = 0;
                    }
                    // Any slot touch moves focus to the slot list even if it was on the character
                    // row or the icons.
                    app.selOptSta = 1;
                }
                else if ((app.joyTrg & 536870912L) != 0L)
                {
                    // action 4 takes the icon branch below, which opens the skill menu; selUse is
                    // cleared so that branch is reachable.
                    action = 4;
                    app.selUse = 0;
                }
                else if ((app.joyTrg & 520093696L) != 0L)
                {
                    // Subtracting 10 turns the touch key index back into a party position. action
                    // 2 is set only when the position changes, which forces the character-row
                    // branch so the model swap runs this tick.
                    idx = get_sc_key_idx(app.joyTrg & 520093696L) - 10;
                    if (app.show_chr != idx)
                    {
                        app.show_chr = (sbyte)idx;
                        action = 2;
                    }
                    // The focus goes to the slot list. Key 8 to the top icons leaves selEqu at 0, no
                    // slot, so the list then starts at slot 3 as key 8 from the top icons does.
                    if (app.selEqu < 3)
                    {
                        app.selEqu = 3;
                    }
                    app.selOptSta = 1;
                    app.selUse = 0;
                }
            }
            // selUse 0 means the slot list is showing; otherwise the pick list for the selected
            // slot is open.
            if (app.selUse == 0)
            {
                // Nothing moves while a dialog is up, or on the tick a slot was just touched to
                // select it, so the same touch is not also read as a key press.
                if (app.dialogFlg == 0 && slotTouched == 0)
                {
                    if (action == 3)
                    {
                        if (app.selEqu >= 3 && app.selEqu < 9 && app.scr_hensu[soubi_idx_tbl[app.selEqu] + app.scr_hensu[269 + app.show_chr]] >= 300)
                        {
                            snd_req_sub(app, KEY_DIR_9, 1);
                            app.itemIdx = 0;
                            app.itemIdxSta = 0;
                            app.have_item_list[0] = app.scr_hensu[soubi_idx_tbl[app.selEqu] + app.scr_hensu[269 + app.show_chr]];
                            app.selSys = 3;
                            menu_stat_skill_init(app);
                        }
                    }
                    else if (app.selOptSta == 0 && action != 4 || action == 2)
                    {
                        // Left and right cycle through party positions with wrap-around. With
                        // player_max 3, left from 0 gives -1, then 2.
                        if ((app.joyTrg & 128L) != 0L)
                        {
                            // Character-row up and down read joyTrg, one step per press, while the
                            // slot list below reads joyCnt.
                            app.show_chr -= 1;
                            if (app.show_chr < 0)
                            {
                                app.show_chr += app.player_max;
                            }
                        }
                        else if ((app.joyTrg & 64L) != 0L)
                        {
                            app.show_chr += 1;
                            if (app.show_chr >= app.player_max)
                            {
                                app.show_chr = 0;
                            }
                        }
                        else if ((app.joyTrg & 1L) != 0L)
                        {
                            // Up from the character row enters the slot list at its bottom slot 8;
                            // down goes to the top icons with selEqu 0. The layout is icons on
                            // top, slot list in the middle and character row at the bottom.
                            snd_req_sub(app, KEY_DIR_8, 1);
                            app.selOptSta = 1;
                            app.selEqu = 8;
                        }
                        else if ((app.joyTrg & 8L) != 0L)
                        {
                            snd_req_sub(app, KEY_DIR_8, 1);
                            app.selOptSta = 2;
                            app.selEqu = 0;
                        }
                        // On a character change the old character's resources are freed by
                        // whichever path loaded them. With its bit in btl_model_load_flg clear,
                        // the model came from soubi_chr_img_get and soubi_chr_img_del removes it;
                        // with the bit set, only a delete request is queued for the battle model.
                        // Slot states and the cached equipment ids are then rebuilt for the new
                        // character.
                        if (prevShowChr != app.show_chr)
                        {
                            snd_req_sub(app, KEY_DIR_8, 1);
                            if ((app.btl_model_load_flg & 1 << app.scr_hensu[269 + prevShowChr]) == 0)
                            {
                                soubi_chr_img_del(app, (int)app.scr_hensu[269 + prevShowChr]);
                            }
                            else
                            {
                                g3d_del_req(GSYS.cobj_data_obj[(int)app.scr_hensu[269 + prevShowChr]]);
                            }
                            skill_soubi_chk(app, (int)app.scr_hensu[269 + app.show_chr]);
                            // Starts the load delay. It is decremented at the end of this same
                            // call, so the model loads on the fifth call counting this one: 5
                            // becomes 4 now, then 3, 2, 1 and 0.
                            app.genCnt = 5;
                            // The four equipment ids come from per-character tables at scr_hensu
                            // 514, 522, 530 and 3192, each indexed by character id rather than
                            // party position.
                            app.equ_wep = app.scr_hensu[514 + app.scr_hensu[269 + app.show_chr]];
                            app.equ_amr = app.scr_hensu[522 + app.scr_hensu[269 + app.show_chr]];
                            app.equ_ace = app.scr_hensu[530 + app.scr_hensu[269 + app.show_chr]];
                            app.equ_hed = app.scr_hensu[3192 + app.scr_hensu[269 + app.show_chr]];
                        }
                    }
                    else if (app.selOptSta == 2 || action == 4)
                    {
                        // In the icon area up returns to the character row and down enters the
                        // slot list at slot 3. Left or right, or an icon touch (action 4), opens
                        // the skill menu.
                        if ((app.joyCnt & 1L) != 0L)
                        {
                            snd_req_sub(app, KEY_DIR_8, 1);
                            app.selOptSta = 0;
                        }
                        else if ((app.joyCnt & 8L) != 0L)
                        {
                            snd_req_sub(app, KEY_DIR_8, 1);
                            app.selOptSta = 1;
                            app.selEqu = 3;
                        }
                        else if ((app.joyCnt & 192L) != 0L || action == 4)
                        {
                            snd_req_sub(app, KEY_DIR_8, 1);
                            app.skill_equ_flg = 1;
                            app.sub_cock_draw_cancel_flg = 0;
                            menu_skill_init(app);
                        }
                    }
                    else if ((app.joyTrg & 1024L) != 0L || action == 1)
                    {
                        // shop_item_list is indexed by slot minus 3. State 0 opens the pick list:
                        // soubi_list_set fills have_item_list for this character and slot, and the
                        // drag area is set up for have_item_list_max entries with six rows shown.
                        if (app.shop_item_list[app.selEqu - 3] == 0)
                        {
                            snd_req_sub(app, KEY_DIR_9, 1);
                            app.selUse = 1;
                            app.itemIdx = 0;
                            app.itemIdxSta = 0;
                            soubi_list_set(app, (int)app.scr_hensu[269 + app.show_chr], (int)app.selEqu);
                            drag_button_init(0, 1, 373, 61, (int)app.have_item_list_max, 6, 1, (int)app.itemIdxSta);
                        }
                        else if (app.shop_item_list[app.selEqu - 3] == 2)
                        {
                            // State 2 is a purchasable slot. It costs 100 points from kakin_hensu
                            // entry 0, and the ask mode opens with the cursor on option 0. With
                            // fewer than 100 points a message dialog is shown instead. State 1,
                            // level-locked, matches neither branch, so confirming on it does
                            // nothing.
                            snd_req_sub(app, KEY_DIR_9, 1);
                            if (sint_get(app, app.kakin_hensu, 0) >= 100)
                            {
                                app.selAsk = 1;
                                app.selOdr = 0;
                                app.mnuFlg |= 131072;
                            }
                            else
                            {
                                app.dialogFlg = 4;
                                if (gameSystem.japan)
                                {
                                    dialog(app, "所持しているＡＮＰが足りません！");
                                }
                                else
                                {
                                    dialog(app, "Insufficient ANP!");
                                }
                            }
                        }
                    }
                    else
                    {
                        // Up and down move through slots 3 to 8. Leaving past either end also
                        // moves focus out of the list, as in the trace below.
                        idx = app.selEqu;
                        if ((app.joyCnt & 1L) != 0L)
                        {
                            app.selEqu -= 1;
                            if (app.selEqu < 3)
                            {
                                app.selEqu += 6;
                                wrapDir = -1;
                            }
                        }
                        else if ((app.joyCnt & 8L) != 0L)
                        {
                            app.selEqu += 1;
                            if (app.selEqu >= 9)
                            {
                                app.selEqu = 3;
                                wrapDir = 1;
                            }
                        }
                        if (idx != app.selEqu)
                        {
                            snd_req_sub(app, KEY_DIR_8, 1);
                            // Down past slot 8 wraps selEqu to 3 and moves focus to the character
                            // row; up past 3 wraps to 8 and moves focus to the icons. Coming back
                            // into the list from those areas lands on slot 8 and slot 3
                            // respectively, the slot next to the area left.
                            if (wrapDir > 0)
                            {
                                app.selOptSta = 0;
                            }
                            else if (wrapDir < 0)
                            {
                                app.selOptSta = 2;
                            }
                        }
                    }
                }
            }
            else
            {
                // Pick-list mode. prevItemIdx lets the later steps tell whether the cursor already
                // moved this tick, so that only one input source acts per tick.
                prevItemIdx = app.itemIdx;
                if ((app.joy & _KEY_DIR_ANA_ALL3) != 0L && drag_button_stat_chk(0) == 0)
                {
                    // Analog scrolling keeps the cursor's offset within the visible window while
                    // the window's start moves. With itemIdx 7 and itemIdxSta 4 the offset is 3;
                    // if the start moves to 5, itemIdx becomes 8.
                    idx = (int)(app.itemIdx - app.itemIdxSta);
                    analog_item_start_idx_move(app, 2, 268, 220, 62, 0, (int)app.have_item_list_max, 6, 1, ref app.itemIdxSta);
                    app.itemIdx = (short)((int)app.itemIdxSta + idx);
                    drag_button_idx_chk(0, (int)app.itemIdxSta);
                }
                else
                {
                    app.itemIdx = item_list_ctrl(app, (int)app.itemIdx, (int)app.itemIdxSta, 0, 6, 0);
                }
                // item_csr_ctrl runs only if neither the analog nor the key handling moved the
                // cursor and no drag is in progress. The drag button is then re-synced to the
                // possibly new window start.
                if (prevItemIdx == (int)app.itemIdx && drag_button_stat_chk(0) == 0)
                {
                    item_csr_ctrl(app, 6, (int)app.have_item_list_max, 1);
                    drag_button_idx_chk(0, (int)app.itemIdxSta);
                }
                if (drag_button_stat_chk(0) == 0 && prevItemIdx == (int)app.itemIdx)
                {
                    // Confirm equips only when the list is non-empty, the cursor has not moved
                    // this tick and the highlighted entry is not negative. item_soubi writes it
                    // into the slot, ace_skill_reset runs for the character, and the list closes.
                    if ((app.joyTrg & 1024L) != 0L && (int)app.have_item_list_max > 0 && app.have_item_list[(int)app.itemIdx] >= 0)
                    {
                        snd_req_sub(app, KEY_DIR_9, 1);
                        app.selUse = 0;
                        item_soubi(app, (int)app.selEqu, (int)app.have_item_list[(int)app.itemIdx], (int)app.scr_hensu[269 + app.show_chr], -1, 0);
                        ace_skill_reset(app, (int)app.scr_hensu[269 + app.show_chr]);
                    }
                }
            }
            // Counts down the delay started by a character change. At zero the shown character's
            // model is built at scale 3 with the cached equipment ids, unless its battle-model bit
            // is set in btl_model_load_flg.
            if (app.genCnt != 0)
            {
                app.genCnt -= 1;
                if (app.genCnt == 0 && (app.btl_model_load_flg & 1 << app.scr_hensu[269 + app.show_chr]) == 0)
                {
                    soubi_chr_img_get(app, (int)app.show_chr, 3f, 3f, 3f, app.equ_wep, app.equ_amr, app.equ_ace, app.equ_hed);
                }
            }
        }
        else
        {
            // Ask mode, entered from a purchasable slot.
            action = 0;
            if ((app.joyCnt & 1225L) == 0L)
            {
                // While asking, the answer keys map to option 0 or 1 after subtracting 8. In
                // touch_mode a touch on the other option selects and confirms at once; otherwise
                // the first touch only moves the cursor. During the result window the 8388608
                // trigger confirms instead.
                if (app.selAsk == 1)
                {
                    if ((app.joyTrg & 12582912L) != 0L)
                    {
                        idx = get_sc_key_idx(app.joyTrg & 12582912L) - 8;
                        if (app.selOdr != idx)
                        {
                            app.selOdr = (byte)idx;
                            if (touch_mode == 0)
                            {
                                snd_req_sub(app, KEY_DIR_8, 1);
                            }
                            else
                            {
                                action = 1;
                            }
                        }
                        else
                        {
                            action = 1;
                        }
                    }
                }
                else if ((app.joyTrg & 8388608L) != 0L)
                {
                    action = 1;
                }
            }
            // Each press that reaches here sets bit 2 of cptDrw, whether it confirmed or
            // cancelled.
            if ((app.joyTrg & 1280L) != 0L || action != 0)
            {
                if ((app.joyTrg & 1024L) != 0L || action != 0)
                {
                    snd_req_sub(app, KEY_DIR_9, 1);
                    if (app.selAsk == 1)
                    {
                        // Option 0 closes the question without changes. The overlay and ask mode
                        // go away together because both are keyed on the same mnuFlg bits.
                        if (app.selOdr == 0)
                        {
                            app.mnuFlg &= -655361;
                        }
                        else
                        {
                            // Buying a slot sets a save flag per character and slot: base 133 for
                            // slot 7 or 143 for slot 8, plus the character id. For character 2 on
                            // slot 8 that is sys_save[145]. skill_soubi_chk reads these same
                            // bases, so the slot stays open after the next rebuild. The points are
                            // deducted and the slot opened at once, then both save arrays are
                            // written and kakin_point_update is called.
                            if ((app.mnuFlg & 131072) != 0)
                            {
                                idx = 133;
                                if (app.selEqu == 8)
                                {
                                    idx = 143;
                                }
                                idx += (int)app.scr_hensu[269 + app.show_chr];
                                app.sys_save[idx] = 1;
                                sint_add(app, app.kakin_hensu, 0, -100);
                                app.shop_item_list[app.selEqu - 3] = 0;
                                data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
                                data_idx_save_short(app, app.kakin_hensu, 6, 0, app.kakin_hensu.Length);
                                kakin_point_update(app);
                            }
                            else if (app.selEqu == 9)
                            {
                                // Without the 131072 bit, saikyou_soubi_set is applied to the
                                // shown character when selEqu is 9, or else to every party member
                                // counted by player_num_get.
                                chrId = (int)app.scr_hensu[269 + app.show_chr];
                                saikyou_soubi_set(app, chrId, 0);
                            }
                            else
                            {
                                idx = 0;
                                while (idx < player_num_get(app))
                                {
                                    chrId = (int)app.scr_hensu[269 + idx];
                                    saikyou_soubi_set(app, chrId, 0);
                                    idx++;
                                }
                            }
                            // selAsk 2 shows the result window; the next confirm closes ask mode
                            // and resets selAsk and selOdr.
                            app.selAsk = 2;
                        }
                    }
                    else if (app.selAsk == 2)
                    {
                        app.mnuFlg &= -655361;
                        app.selAsk = 0;
                        app.selOdr = 0;
                    }
                }
                else if ((app.joyTrg & 256L) != 0L)
                {
                    // Cancel closes the overlay from either the question or the result window.
                    snd_req_sub(app, KEY_DIR_9, 1);
                    app.mnuFlg &= -655361;
                }
                app.cptDrw |= 2;
            }
            else if ((app.joyCnt & 192L) != 0L && app.selAsk == 1)
            {
                snd_req_sub(app, KEY_DIR_8, 1);
                // Left or right flips between the two answers; adding 1 and masking with 1 turns 0
                // into 1 and 1 into 0.
                app.selOdr = (byte)((int)app.selOdr + 1 & 1);
            }
        }
    }

    /// <summary>
    /// Draws the slot screen each tick: the top icons, the party portraits with their touch keys
    /// and the six slots with their lock text. It also draws the description of the selected slot
    /// or list entry, the point counter, the 3D model once loaded, the pick list when open, and the
    /// unlock overlay. Touch keys are registered only while no dialog or question is up.
    /// </summary>
    private void menu_skill_soubi_draw(gameSystem.GameLib app)
    {
        int itemId;
        int idx;
        int colorPar;
        int chrId;
        int winFlags;
        int alpha;
        int x;
        int y;
        int width;
        int height;
        string text;
        // Unlock levels for slots 3 to 8, read at selEqu minus 3. The first four must match the
        // levels in skill_soubi_chk, which decide when the text is shown. The last two are read
        // only for a slot in state 1, and skill_soubi_chk never sets that for them.
        int[] unlockLevels = new int[] { 1, KEY_DIR_6, KEY_DIR_26, 60, 999, 999 };
        int[] ptnIds = new int[] { 85, 271 };
        chrId = app.scr_hensu[269 + app.show_chr];
        window_draw(app, 10, 96, 938, 78, 4, 1, 100);
        idx = 0;
        // Two top icons, 104 pixels apart. The first gets a frame and, when sys_save[KEY_DIR_17]
        // is set and focus is on the icons, a pulsing colour from icade_col_par_get, or its dialog
        // variant while a dialog is up. Only the second registers a touch key.
        while (idx < ptnIds.Length)
        {
            colorPar = 100;
            x = 394;
            y = KEY_DIR_6;
            if (idx == 0)
            {
                if (app.sys_save[KEY_DIR_17] != 0 && app.selOptSta == 2)
                {
                    if (app.dialogFlg == 0)
                    {
                        colorPar = icade_col_par_get();
                    }
                    else
                    {
                        colorPar = icade_col_par_get_sub(1, app.diaTim);
                    }
                }
                window_draw(app, x + idx * 104 - 6, y - 6, 80, 80, SYS_KEY_BUTTON_ON, 11, 100);
            }
            draw_ptn_sub2(app, ptnIds[idx], x + idx * 104, y, 100, 100, 0, 100, colorPar, 0, 0, 0, 0, 0, 0);
            if ((app.mnuFlg & 131072) == 0 && app.dialogFlg == 0 && idx == 1)
            {
                sys_key_req(KEY_DIR_15, x + idx * 104, y, get_ptn_width(app, ptnIds[idx]), get_ptn_height(app, ptnIds[idx]), 1, 2);
            }
            idx++;
        }
        idx = 0;
        while (idx < app.player_max)
        {
            // Centres the portrait row on SYS_KEY_BUTTON_OFF with 136 pixels between portraits.
            // For 3 members the offsets are -136, 0 and +136.
            x = SYS_KEY_BUTTON_OFF - (app.player_max - 1) * 68 + idx * 136;
            colorPar = 0;
            // The highlight colour on the shown portrait appears only when focus is on the
            // character row and sys_save[KEY_DIR_17] is set. The frame window marks the shown
            // character regardless of focus.
            if (idx == (int)app.show_chr && app.selOptSta == 0 && app.sys_save[KEY_DIR_17] != 0)
            {
                colorPar = 2;
            }
            menu_bup_draw_sub(app, x, 559, app.scr_hensu[269 + idx], 0, 0, colorPar, 0, -1);
            sys_key_req(KEY_DIR_10 + idx, x, 559, 90, 66, 1, 2);
            if (idx == (int)app.show_chr)
            {
                window_draw(app, x, 559, 90, 66, SYS_KEY_BUTTON_ON, 11, 100);
            }
            idx++;
        }
        if (app.selUse == 0)
        {
            // The six slot rows are 62 pixels apart starting at y 182, the same geometry the pick
            // list uses, so the list covers the slots.
            idx = 3;
            while (idx < 9)
            {
                x = 496;
                y = 182 + (idx - 3) * 62;
                width = 382;
                height = KEY_SENSOR_INIT;
                winFlags = KEY_DIR_2;
                colorPar = 0;
                __setColor(app, 16777215);
                setShadowColor(app, 0);
                // The focused slot gets the 16384 window flag and yellow text. A level-locked slot
                // then overrides the colour with grey and lower alpha, so a locked slot never
                // shows yellow.
                if (idx == (int)app.selEqu && app.selOptSta == 1)
                {
                    winFlags |= 16384;
                    colorPar = 3;
                    __setColor(app, 16776960);
                }
                alpha = 100;
                if (idx >= 3 && app.shop_item_list[idx - 3] == 1)
                {
                    __setColor(app, 9737364);
                    alpha = KEY_DIR_ANA_ALL;
                }
                // Touch key 14 plus the slot offset is registered only with no question or dialog
                // up; 0 disables it.
                draw_win_cur_area(app, x, y, width, height, winFlags, colorPar, alpha, (long)((app.mnuFlg & 131072) != 0 || app.dialogFlg != 0 ? 0 : 14 + idx - 3));
                itemId = (int)app.scr_hensu[soubi_idx_tbl[idx] + chrId];
                // Ids of 100 or more count as equipped. The MP cost is looked up through
                // skill_data_tbl at the id minus 300.
                if (itemId >= 100)
                {
                    draw_ptn_sub2(app, get_item_icon(itemId), x + KEY_DIR_4, y + 9, 60, 60, 0, 100, 100, 0, 0, 0, 0, 0, 0);
                    if (gameSystem.japan)
                    {
                        drawString_sub(app, gameSystem.item_nam_tbl[itemId], x + USER_KEY_BUTTON_MAX, y + 14, 8);
                    }
                    else
                    {
                        drawString_sub(app, gameSystem.e_item_nam_tbl[itemId], x + USER_KEY_BUTTON_MAX, y + 14, 8);
                    }
                    setFont(0, KEY_DIR_2);
                    if (gameSystem.japan)
                    {
                        drawString_sub(app, "ＭＰ", x + 284 + 8 - 3, y + 9, 8);
                    }
                    else
                    {
                        drawString_sub(app, "MP", x + 284 + 8 - 3, y + 9, 8);
                    }
                    draw_kazu_str_sub(app, ace_shouhi_sp_get(app, (int)app.show_chr, skill_data_tbl[itemId - 300][0], itemId - 300), 1, x + 350 - 2, y + KEY_DIR_13, 1, 8, KEY_DIR_1);
                    setFont(0, KEY_DIR_10);
                }
                else if (app.shop_item_list[idx - 3] == 0)
                {
                    // Empty text is for an open slot; state 2 shows the price and state 1 the
                    // unlock level.
                    if (gameSystem.japan)
                    {
                        drawString_sub(app, "未装備", x + KEY_DIR_ANA_ALL3, y + KEY_DIR_2, 8);
                    }
                    else
                    {
                        drawString_sub(app, "Empty", x + KEY_DIR_ANA_ALL3, y + KEY_DIR_2, 8);
                    }
                }
                else if (app.shop_item_list[idx - 3] == 2)
                {
                    if (gameSystem.japan)
                    {
                        text = string.Format("{0}Ｐで開放", 100);
                    }
                    else
                    {
                        text = string.Format("Unlock for {0}P.", 100);
                    }
                    drawString_sub(app, text, x + 191, y + 14, 9);
                    // The point icon is placed to the left of the centred price text: half the
                    // text width plus KEY_DIR_16 left of the centre x+191.
                    draw_ptn(app, 264, x + 191 - str_getWidth(text) / 2 - KEY_DIR_16, y + KEY_DIR_SC_UP);
                }
                else if (gameSystem.japan)
                {
                    drawString_sub(app, string.Format("Ｌｖ．{0}で開放", unlockLevels[idx - 3]), x + 191, y + 14, 9);
                }
                else
                {
                    drawString_sub(app, string.Format("Unlock at Lv. {0}.", unlockLevels[idx - 3]), x + 191, y + 14, 9);
                }
                idx++;
            }
            // With focus on the slot list, the header shows the equipped item's two description
            // lines, or a message telling an empty slot from a closed one. Any non-zero state,
            // including purchasable, is reported as locked.
            if (app.selOptSta == 1)
            {
                itemId = (int)app.scr_hensu[soubi_idx_tbl[app.selEqu] + chrId];
                __setColor(app, 16777215);
                setShadowColor(app, 0);
                if (itemId >= 100)
                {
                    // The description tables are read only for ids below 481.
                    if (itemId < 481)
                    {
                        if (gameSystem.japan)
                        {
                            idx = 0;
                            while (idx < 2)
                            {
                                // get_quest_setumei_chg is applied to each line before drawing;
                                // the lines sit KEY_DIR_18 apart.
                                drawString_sub(app, get_quest_setumei_chg(app, gameSystem.item_setumei_tbl[(itemId << 1) + idx]), 320, 106 + idx * KEY_DIR_18, 9);
                                idx += 1;
                            }
                        }
                        else
                        {
                            idx = 0;
                            while (idx < 2)
                            {
                                drawString_sub(app, get_quest_setumei_chg(app, gameSystem.e_item_setumei_tbl[(itemId << 1) + idx]), 320, 106 + idx * KEY_DIR_18, 9);
                                idx += 1;
                            }
                        }
                    }
                }
                else if (gameSystem.japan)
                {
                    if (app.shop_item_list[app.selEqu - 3] == 0)
                    {
                        drawString_sub(app, "何も装備されていません。", 320, 122, 9);
                    }
                    else
                    {
                        drawString_sub(app, "開放されていません。", 320, 122, 9);
                    }
                }
                else if (app.shop_item_list[app.selEqu - 3] == 0)
                {
                    drawString_sub(app, "Nothing equipped.", 320, 122, 9);
                }
                else
                {
                    drawString_sub(app, "Locked.", 320, 122, 9);
                }
            }
        }
        // Shown for as long as ctrl's load countdown runs; the model itself is held back below
        // until it reaches zero.
        if (app.genCnt > 0)
        {
            __setColor(app, 16777215);
            drawStringCenter("Now Loading...", 248, 377);
        }
        // Point counter box at the top showing kakin_hensu entry 0, the same value the unlock
        // price is checked against.
        x = 413;
        y = 0;
        window_draw(app, x, y, 227, 60, 1, 2, 100);
        __setColor(app, 16777215);
        setShadowColor(app, 0);
        draw_kazu_str_sub(app, sint_get(app, app.kakin_hensu, 0), 1, x + 185, y + KEY_DIR_2, 1, 8, KEY_DIR_5);
        draw_ptn(app, 264, x + KEY_DIR_8, y + 14);
        draw3d_start(0, 0, 640, 960);
        draw3d_camera2(_cam, _rot, app._up, field_of_view);
        // The model is drawn only after the countdown ends and only if an object exists for the
        // shown character.
        if (app.genCnt == 0 && GSYS.cobj_data_obj[(int)app.scr_hensu[269 + app.show_chr]] != null)
        {
            g3d_req(GSYS.cobj_data_obj[(int)app.scr_hensu[269 + app.show_chr]]);
        }
        draw3d_end();
        if (app.selUse != 0)
        {
            __setColor(app, 16777215);
            setShadowColor(app, 0);
            if ((int)app.have_item_list_max > 0)
            {
                // Entry 9999 is drawn as the unequip choice. Other entries show their two
                // description lines if the id is below 481.
                if (app.have_item_list[(int)app.itemIdx] != 9999)
                {
                    if (app.have_item_list[(int)app.itemIdx] < 481)
                    {
                        if (gameSystem.japan)
                        {
                            idx = 0;
                            while (idx < 2)
                            {
                                drawString_sub(app, get_quest_setumei_chg(app, gameSystem.item_setumei_tbl[((int)app.have_item_list[(int)app.itemIdx] << 1) + idx]), 320, 106 + idx * KEY_DIR_18, 9);
                                idx += 1;
                            }
                        }
                        else
                        {
                            idx = 0;
                            while (idx < 2)
                            {
                                drawString_sub(app, get_quest_setumei_chg(app, gameSystem.e_item_setumei_tbl[((int)app.have_item_list[(int)app.itemIdx] << 1) + idx]), 320, 106 + idx * KEY_DIR_18, 9);
                                idx += 1;
                            }
                        }
                    }
                }
                else if (gameSystem.japan)
                {
                    drawString_sub(app, "装備を外します。", 320, 122, 9);
                }
                else
                {
                    drawString_sub(app, "Unequips current equipment.", 320, 122, 9);
                }
            }
            // The drag area and list use six rows of 62 pixels from y 182, matching the
            // drag_button_init call made when the list opened.
            drag_area_set(0, 496, 132, 382, 472, 0, KEY_DIR_ANA_ALL, 6, 1, 382, KEY_SENSOR_INIT, 0, 62);
            if (gameSystem.japan)
            {
                item_list_draw(app, 496, 182, 382, KEY_SENSOR_INIT, 0, 62, app.have_item_list, gameSystem.item_nam_tbl, ref app.itemIdxSta, 6, (int)app.have_item_list_max, 1, (int)app.itemIdx, -1, KEY_DIR_SC_UP, -1);
            }
            else
            {
                item_list_draw(app, 496, 182, 382, KEY_SENSOR_INIT, 0, 62, app.have_item_list, gameSystem.e_item_nam_tbl, ref app.itemIdxSta, 6, (int)app.have_item_list_max, 1, (int)app.itemIdx, -1, KEY_DIR_SC_UP, -1);
            }
            // Scroll range for the bar. With 8 entries it is (8-5)*62 = 186 pixels; with 5 or
            // fewer it clamps to 0.
            idx = (int)(app.have_item_list_max - 5);
            if (idx < 0)
            {
                idx = 0;
            }
            draw_item_bar_analog(app, 910, 238, 280, idx * 62, 62, (int)(app.itemIdxSta * 62));
        }
        if ((app.mnuFlg & 131072) != 0)
        {
            // A full-screen fill under the question or result window, drawn while the 131072 bit
            // is set.
            fillRectRGB(0, 0, 640, 960, 2130706432, 0, 1);
            if (app.selAsk == 1)
            {
                if (gameSystem.japan)
                {
                    sel_window_draw(app, 8, 205, menu_sel_str_tbl[KEY_DIR_ALL], menu_sel_ans_str_tbl[KEY_DIR_ALL], 2, (int)app.selOdr, KEY_DIR_8, 0, 0);
                }
                else
                {
                    sel_window_draw(app, 8, 205, e_menu_sel_str_tbl[KEY_DIR_ALL], e_menu_sel_ans_str_tbl[KEY_DIR_ALL], 2, (int)app.selOdr, KEY_DIR_8, 0, 0);
                }
            }
            else if (app.selAsk == 2)
            {
                window_draw(app, 8, 205, 944, 230, 1, 10, 100);
                __setColor(app, 16777215);
                setShadowColor(app, 0);
                if (gameSystem.japan)
                {
                    drawString_sub(app, "装備枠を開放しました。", 480, 307, 9);
                }
                else
                {
                    drawString_sub(app, "Unlocked equipment slot.", 480, 307, 9);
                }
                // sysTim/4 % 5 moves the marker down by 0 to 4 pixels, one step every 4 ticks. The
                // full-screen key lets a touch anywhere dismiss the window.
                draw_ptn(app, 204, 902, 355 + (int)(app.sysTim / 4 % 5));
                sys_key_req(KEY_DIR_9, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
            }
        }
    }

    /// <summary>
    /// Back handling, unwinding one layer per call: the ask overlay first, then the pick list, then
    /// the show_equ_sel state, and finally the screen itself.
    /// </summary>
    private void menu_skill_soubi_ret(gameSystem.GameLib app)
    {
        // Clearing these bits alone returns to normal mode; selAsk and selOdr are reset when the
        // question next opens.
        if ((app.mnuFlg & 655360) != 0)
        {
            app.mnuFlg &= -655361;
        }
        else if (app.selUse != 0)
        {
            app.selUse = 0;
            // Closing the list refreshes the cached equipment ids, and only when slot 3 was
            // selected.
            if (app.selEqu == 3)
            {
                app.equ_wep = app.scr_hensu[514 + app.scr_hensu[269 + app.show_chr]];
                app.equ_amr = app.scr_hensu[522 + app.scr_hensu[269 + app.show_chr]];
                app.equ_ace = app.scr_hensu[530 + app.scr_hensu[269 + app.show_chr]];
                app.equ_hed = app.scr_hensu[3192 + app.scr_hensu[269 + app.show_chr]];
            }
        }
        else if (app.show_equ_sel != 0)
        {
            app.show_equ_sel = 0;
            sel_ctrl_init(app, 0, (int)app.selEqu, 6);
        }
        else
        {
            // Leaving the screen frees the shown character's model by the same bit test used on a
            // character change. It restores the main menu title and selection, scales any battle
            // models loaded in bits 0 to 3 to 1.5, clears both model flags, then pops this menu.
            app.sftKeyChg2 = 0;
            app.selUse = 0;
            app.genCnt = 0;
            image_delete(app, 4);
            app.sub_cock_draw_cancel_flg = 0;
            if ((app.btl_model_load_flg & 1 << app.scr_hensu[269 + app.show_chr]) == 0)
            {
                soubi_chr_img_del(app, (int)app.scr_hensu[269 + app.show_chr]);
            }
            else
            {
                g3d_del_req(GSYS.cobj_data_obj[(int)app.scr_hensu[269 + app.show_chr]]);
            }
            app.menu_title = "MENU";
            app.show_chr_sel = 0;
            sel_ctrl_sub_init(app, 2, (int)app.selMnu, 12, 3, 1);
            for (int i = 0; i < 4; i++)
            {
                if ((app.btl_model_load_flg & 1 << i) != 0)
                {
                    M_postScale(i, 1.5f, 1.5f, 1.5f);
                }
            }
            app.btl_model_del_flg = 0;
            app.btl_model_load_flg = 0;
            kill_menu();
        }
    }

    /// <summary>
    /// Fills shop_item_list for one character with a state per slot: 0 open, 1 level-locked, 2
    /// purchasable. Entries 0 to 3 are the level slots; entries 4 and 5 are the bought slots. ctrl
    /// and draw read it at selEqu minus 3.
    /// </summary>
    private void skill_soubi_chk(gameSystem.GameLib app, int chr)
    {
        int[] unlockLevels = new int[] { 1, KEY_DIR_6, KEY_DIR_26, 60 };
        int[] purchaseFlagBase = new int[] { 133, 143 };
        for (int i = 0; i < 4; i++)
        {
            app.shop_item_list[i] = 0;
            // The value at 738 plus the character id is compared after adding one. For the 60
            // entry, a stored 58 gives 59, so the slot stays locked; a stored 59 gives 60 and
            // opens it. The first entry, 1, is open for any stored value of 0 or more.
            if ((int)app.scr_hensu[738 + chr] + 1 < unlockLevels[i])
            {
                app.shop_item_list[i] = 1;
            }
        }
        // A purchase flag at base 133 or 143 plus the character id opens the slot; these are the
        // flags ctrl sets when a slot is bought.
        for (int i = 4; i < 6; i++)
        {
            app.shop_item_list[i] = 2;
            if (app.sys_save[purchaseFlagBase[i - 4] + chr] != 0)
            {
                app.shop_item_list[i] = 0;
            }
        }
    }

    /// <summary>
    /// Loads the 3D model for the character at party position idx. That is a position, not a
    /// character id; the id is read from scr_hensu at 269 plus idx and used as both model number
    /// and object slot. The equipment arguments are not used in the shown body.
    /// </summary>
    private void soubi_chr_img_get(gameSystem.GameLib app, int idx, float scalex, float scaley, float scalez, short wep, short amr, short ace, short hed)
    {
        int slot = idx;
        // A position holding -1 loads nothing, but the unload request below is still raised.
        if ((int)app.scr_hensu[269 + slot] != -1)
        {
            short chrNo = app.scr_hensu[269 + slot];
            int modelNo = (int)chrNo;
            int objIdx = (int)chrNo;
            // The model path is built from the character id: id 3 reads "cha/cha03". Scaling is
            // applied only if the read produced an object.
            GSYS.fbx_data_read(objIdx, "cha/cha0" + modelNo.ToString());
            if (GSYS.cobj_data_obj[objIdx] != null)
            {
                M_postScale(objIdx, scalex, scaley, scalez);
            }
            btl_animation_gobj_set(objIdx);
            // The texture goes into slot 100 plus the id, the same slot soubi_chr_img_del frees.
            // Its name adds the job texture suffix and job rank for the job stored at 3394 plus
            // the id.
            makeTexture_png_sub(objIdx, 100 + objIdx, string.Concat(new object[]
            {
                "cha/cha0",
                objIdx,
                job_tex_tbl[(int)app.scr_hensu[3394 + objIdx]],
                get_job_rank(app, objIdx, (int)app.scr_hensu[3394 + objIdx])
            }), 0, 1, 0);
        }
        GSYS.res_unload_req_flg = 1;
    }

    private void soubi_chr_img_del(gameSystem.GameLib app, int chr)
    {
        // Frees what soubi_chr_img_get made for a character id: the object, the texture at 100
        // plus the id, and textures at offsets 114, 119 and 124. Callers pass the character id,
        // not the party position.
        deleteGameObjectRec(chr);
        deleteTexRec(100 + chr);
        deleteTexRec(114 + chr);
        deleteTexRec(119 + chr);
        deleteTexRec(124 + chr);
        keep_read_tex_name_reset();
        GSYS.res_unload_req_flg = 1;
    }

    /// <summary>
    /// Opens the formation menu with no member picked (selCurPos -1) and the cursor on position 0.
    /// selSubPos starts at the first member's row value, read at 538 plus its character id. The
    /// three formation handlers are then pushed with add_menu.
    /// </summary>
    private void menu_narabi_init(gameSystem.GameLib app)
    {
        app.sftKeyChg = 3;
        app.selCurPos = -1;
        app.selPos = 0;
        narabi_chk(app);
        sel_ctrl_sub_init(app, 2, 0, (int)app.player_max, 1, 0);
        app.selSubPos = app.scr_hensu[538 + app.scr_hensu[269 + (int)app.selPos]];
        if (gameSystem.japan)
        {
            app.menu_title = "隊列";
        }
        else
        {
            app.menu_title = "Formation";
        }
        add_menu(new gameSystem.Delegate(this.menu_narabi_ctrl), new gameSystem.Delegate(this.menu_narabi_draw), new gameSystem.Delegate(this.menu_narabi_ret));
    }

    /// <summary>
    /// Two-step formation edit. First a party position is picked; then a target position and a row
    /// (selSubPos 0 or 1) are chosen, and confirming moves the picked member there. Rows are stored
    /// per character id at scr_hensu 538 plus the id, so a row moves with its character.
    /// </summary>
    private void menu_narabi_ctrl(gameSystem.GameLib app)
    {
        int keyIdx;
        int curIdx;
        int touched = 0;
        // Each member has two touch keys, one per row, numbered position*2 + row; key 5 is
        // position 2, row 1.
        if ((app.joyCnt & 1225L) == 0L && (app.joyTrg & 16760832L) != 0L)
        {
            if (app.selCurPos < 0)
            {
                // While nothing is picked, either of a member's keys selects that member, and
                // touched makes it count as picked at once. The row shown follows that member's
                // stored row.
                keyIdx = get_sc_key_idx(app.joyTrg & 16760832L);
                keyIdx /= 2;
                if (keyIdx == (int)app.selPos)
                {
                    touched = 1;
                }
                else
                {
                    app.selPos = (short)keyIdx;
                    app.selSubPos = app.scr_hensu[538 + app.scr_hensu[269 + (int)app.selPos]];
                    touched = 1;
                }
            }
            else
            {
                // With a member picked, the key sets both target position and row before
                // confirming.
                keyIdx = get_sc_key_idx(app.joyTrg & 16760832L);
                curIdx = (int)(app.selPos * 2 + app.selSubPos);
                if (keyIdx == curIdx)
                {
                    touched = 1;
                }
                else
                {
                    app.selPos = (short)(keyIdx / 2);
                    app.selSubPos = (short)(keyIdx & 1);
                    touched = 1;
                }
            }
        }
        // A touch confirms just like the confirm key.
        if ((app.joyTrg & 1024L) != 0L || touched != 0)
        {
            snd_req_sub(app, KEY_DIR_9, 1);
            // On the first confirm the current position and its member's row are remembered.
            if (app.selCurPos < 0)
            {
                app.selCurPos = app.selPos;
                app.selCurSubPos = app.scr_hensu[538 + app.scr_hensu[269 + (int)app.selCurPos]];
            }
            else
            {
                // On the second confirm rows are updated before positions swap, because both steps
                // find each character through the current positions. If the target member already
                // has the chosen row, the two rows are exchanged; otherwise only the picked
                // member's row is set. Example: A at 0 with row 0 and B at 1 with row 1; choosing
                // position 1 with row 1 gives A row 1 and B row 0, then the swap puts B at 0 and A
                // at 1.
                if (app.scr_hensu[538 + app.scr_hensu[269 + (int)app.selPos]] == app.selSubPos)
                {
                    int swap = (int)app.scr_hensu[538 + app.scr_hensu[269 + (int)app.selCurPos]];
                    app.scr_hensu[538 + app.scr_hensu[269 + (int)app.selCurPos]] = app.scr_hensu[538 + app.scr_hensu[269 + (int)app.selPos]];
                    app.scr_hensu[538 + app.scr_hensu[269 + (int)app.selPos]] = (short)swap;
                }
                else
                {
                    app.scr_hensu[538 + app.scr_hensu[269 + (int)app.selCurPos]] = (short)app.selSubPos;
                }
                // Swaps the two party entries. Choosing the picked member's own position swaps it
                // with itself and only changes its row.
                int swapChr = (int)app.scr_hensu[269 + (int)app.selCurPos];
                app.scr_hensu[269 + (int)app.selCurPos] = app.scr_hensu[269 + (int)app.selPos];
                app.scr_hensu[269 + (int)app.selPos] = (short)swapChr;
                app.selCurPos = -1;
            }
        }
        else if ((app.joyCnt & 1L) != 0L)
        {
            // Up moves one position with wrap-around. With a single member it neither moves nor
            // plays a sound. Before a pick the row shown follows the member under the cursor;
            // after a pick the chosen row is kept.
            keyIdx = (int)app.selPos - 1;
            if (keyIdx < 0)
            {
                // The wrap to the last position happens here; the check inside the else branch
                // below never wraps, because keyIdx was already known not to be negative.
                if (app.player_max > 1)
                {
                    snd_req_sub(app, KEY_DIR_8, 1);
                    app.selPos = (short)(app.player_max - 1);
                    if (app.selCurPos < 0)
                    {
                        app.selSubPos = app.scr_hensu[538 + app.scr_hensu[269 + (int)app.selPos]];
                    }
                }
            }
            else
            {
                app.selPos -= 1;
                if (app.selPos < 0)
                {
                    app.selPos += app.player_max;
                }
                if (app.selCurPos < 0)
                {
                    app.selSubPos = app.scr_hensu[538 + app.scr_hensu[269 + (int)app.selPos]];
                }
                if (app.player_max > 1)
                {
                    snd_req_sub(app, KEY_DIR_8, 1);
                }
            }
        }
        else if ((app.joyCnt & 8L) != 0L)
        {
            keyIdx = (int)app.selPos + 1;
            if (keyIdx >= (int)app.player_max)
            {
                if (app.player_max > 1)
                {
                    snd_req_sub(app, KEY_DIR_8, 1);
                    app.selPos = 0;
                    if (app.selCurPos < 0)
                    {
                        app.selSubPos = app.scr_hensu[538 + app.scr_hensu[269 + (int)app.selPos]];
                    }
                }
            }
            else
            {
                app.selPos += 1;
                if (app.selPos >= (int)app.player_max)
                {
                    app.selPos = 0;
                }
                if (app.selCurPos < 0)
                {
                    app.selSubPos = app.scr_hensu[538 + app.scr_hensu[269 + (int)app.selPos]];
                }
                if (app.player_max > 1)
                {
                    snd_req_sub(app, KEY_DIR_8, 1);
                }
            }
        }
        else if ((app.joyCnt & 192L) != 0L && app.selCurPos >= 0)
        {
            // Changing the row is allowed only after a pick. With two rows, left and right both
            // flip between 0 and 1.
            if ((app.joyCnt & 64L) != 0L)
            {
                app.selSubPos += 1;
                if (app.selSubPos >= 2)
                {
                    app.selSubPos = 0;
                }
            }
            else if ((app.joyCnt & 128L) != 0L)
            {
                app.selSubPos -= 1;
                if (app.selSubPos < 0)
                {
                    app.selSubPos = 1;
                }
            }
            snd_req_sub(app, KEY_DIR_8, 1);
        }
    }
}
