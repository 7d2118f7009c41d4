/*
 * Manages three display slots (0 to 2) whose state lives in parallel arrays on app, with each
 * slot's image held at image index 4 + slot. bup_set maps a code to a row of bup_num_tbl, loads
 * the matching pattern image only when the slot's code changes, and places it from the pattern
 * size data in app.all_ptn. bup_clr empties one slot, and bup_set uses it to empty all three.
 * bup_init and ctl_img_free reset every slot. bup_disp_chk reports whether any slot is occupied
 * while the screen is locked or a message is waiting.
 */
using UnityEngine;

public partial class gameSystem {
    #region メンバー変数宣言
    /// <summary>
    /// bup00_ptn through bup09_ptn are the pattern tables passed to image_ptn_set_name_png for
    /// codes 1 to 10 in bup_set, in that order.
    /// </summary>
    private System.Int16[] bup00_ptn;
    private System.Int16[] bup01_ptn;
    private System.Int16[] bup02_ptn;
    private System.Int16[] bup03_ptn;
    private System.Int16[] bup04_ptn;
    private System.Int16[] bup05_ptn;
    private System.Int16[] bup06_ptn;
    private System.Int16[] bup07_ptn;
    private System.Int16[] bup08_ptn;
    private System.Int16[] bup09_ptn;

    /// <summary>
    /// Base X coordinate for each slot, indexed by pos, before centring and the table's X offset
    /// are applied.
    /// </summary>
    private System.Int32[] bup_pos_tbl;

    /// <summary>
    /// Rows are indexed by code minus one, and row 10 is shared by every code of 11 or more. Column
    /// 0 goes to bupNum, column 2 to bupChr and column 3 is the X offset px. Column 1 is not read
    /// here.
    /// </summary>
    private System.Int16[][] bup_num_tbl;
    #endregion

    #region メソッド宣言
    /// <summary>
    /// Resets slot state first, then deletes the slot images 4, 5 and 6 and finally image 3.
    /// </summary>
    private void ctl_img_free(GameLib app)
    {
        bup_init(app);

        for (int i = 0; i < 3; i += 1)
        {
            image_delete(app, 4 + i);
        }

        image_delete(app, 3);
    }

    private void bup_init(GameLib app)
    {
        int i;

        for (i = 0; i < 3; i++)
        {
            app.bupNum[i] = 0;
            app.bupOldNum[i] = app.bupImg[i] = 0;
            app.bupChr[i] = KEY_DIR_16;
            app.face_type[i] = 0;
            app.mouth_type[i] = 0;
            app.tere_type[i] = 0;
            app.face_sub_type[i] = 0;
            app.mouth_sub_type[i] = 0;
        }

        // 99 and -1 act here as "no active slot" markers.
        app.bup_active_num = 99;
        app.bup_active_pos = -1;
    }

    /// <summary>
    /// A num of 0 clears, and with pos 3 it clears all three slots. Any other num indexes the slot
    /// arrays by pos, so pos must then be 0 to 2.
    /// </summary>
    private void bup_set(GameLib app, int /*u8*/ num, int /*s32*/ pos)
    {
        int i, j;
        int /*u8*/ old_num;
        int /*s32*/ px = 0;

        app.map_rewrite_flg = 1;

        if (num != 0)
        {
            j = num - 1;

            old_num = app.bupNum[pos];

            // Codes 1 to 10 use their own row and make pos the active slot. Larger codes share row
            // 10 and leave no slot active.
            if (num < 11)
            {
                app.bupNum[pos] = bup_num_tbl[j][0];
                app.bupChr[pos] = bup_num_tbl[j][2];
                px = bup_num_tbl[j][3];

                app.bup_active_pos = (System.Int16)pos;
            }
            else
            {
                app.bupNum[pos] = bup_num_tbl[10][0];
                app.bupChr[pos] = bup_num_tbl[10][2];
                px = bup_num_tbl[10][3];

                app.bup_active_pos = -1;
            }

            // Nothing is reloaded while the slot keeps the same code. For codes 1 to 10, the image
            // is also kept when the new row's column-0 number equals the old one.
            if (app.bupImg[pos] != (System.SByte)num)
            {
                if (num <= 10)
                {
                    if (old_num != app.bupNum[pos])
                    {
                        image_delete(app, 4 + pos);

                        if (num <= 1)
                        {
                            image_ptn_set_name_png(app, "set1", (4 + pos), bup00_ptn, (int)967 - 1, (System.Int16)0, KEY_ALL_WORK_IDX);
                        }
                        else if (num <= 2)
                        {
                            image_ptn_set_name_png(app, "set1", (4 + pos), bup01_ptn, (int)1021 - 1, (System.Int16)1, KEY_ALL_WORK_IDX);
                        }
                        else if (num <= 3)
                        {
                            image_ptn_set_name_png(app, "set1", (4 + pos), bup02_ptn, (int)1075 - 1, (System.Int16)2, KEY_ALL_WORK_IDX);
                        }
                        else if (num <= 4)
                        {
                            image_ptn_set_name_png(app, "set1", (4 + pos), bup03_ptn, (int)1129 - 1, (System.Int16)3, KEY_ALL_WORK_IDX);
                        }
                        else if (num <= 5)
                        {
                            image_ptn_set_name_png(app, "set1", (4 + pos), bup04_ptn, (int)1183 - 1, (System.Int16)4, KEY_ALL_WORK_IDX);
                        }
                        else if (num <= 6)
                        {
                            image_ptn_set_name_png(app, "set1", (4 + pos), bup05_ptn, (int)1237 - 1, (System.Int16)5, KEY_ALL_WORK_IDX);
                        }
                        else if (num <= 7)
                        {
                            image_ptn_set_name_png(app, "set1", (4 + pos), bup06_ptn, (int)1284 - 1, (System.Int16)6, KEY_ALL_WORK_IDX);
                        }
                        else if (num <= 8)
                        {
                            image_ptn_set_name_png(app, "set1", (4 + pos), bup07_ptn, (int)1331 - 1, (System.Int16)7, KEY_ALL_WORK_IDX);
                        }
                        else if (num <= 9)
                        {
                            image_ptn_set_name_png(app, "set1", (4 + pos), bup08_ptn, (int)1378 - 1, (System.Int16)8, KEY_ALL_WORK_IDX);
                        }
                        else if (num <= 10)
                        {
                            image_ptn_set_name_png(app, "set1", (4 + pos), bup09_ptn, (int)1425 - 1, (System.Int16)9, KEY_ALL_WORK_IDX);
                        }
                    }
                }
                else
                {
                    if (num >= 11)
                    {
                        // Always loads into image index 4 whatever pos is. The pattern is chosen
                        // by offset from KEY_DIR_14, so num 12 gives KEY_DIR_14 + 1.
                        image_ptn_set_name_png(app, "set1", (4), null, -1, KEY_DIR_14 + num - 11, KEY_ALL_WORK_IDX);
                    }
                }

                app.bupImg[pos] = (System.SByte)num;
                app.bupCnt[pos] = 0;
            }

            app.bupOldNum[pos] = (System.SByte)num;

            if (num < 11)
            {
                if (num <= 10)
                {
                    // Centres the image on the slot base using half the width in all_ptn entry
                    // bupNum*4+2, then adds px. With a base of 320, a width of 200 and px of 10, X
                    // is 320 - 100 + 10 = 230. Y bottom-aligns at 960 + screen_ofy minus the
                    // height in entry bupNum*4+3.
                    app.bupPosX[pos] = (System.Int16)((bup_pos_tbl[pos] - (app.all_ptn[app.bupNum[pos] * 4 + 2] / 2) + px) & 0xffff);
                    app.bupPosY[pos] = (System.Int16)(960 + screen_ofy - (app.all_ptn[app.bupNum[pos] * 4 + 3] & 0xffff));
                }
                else
                {
                    app.bupPosY[pos] = (System.Int16)USER_KEY_BUTTON_MAX;
                }
            }
            else
            {
                // Codes of 11 or more are centred on X 320 using the width of image 4, with the
                // top edge at Y 0.
                app.bupPosX[pos] = (System.Int16)(320 - (Iget_image_width(4) / 2));
                app.bupPosY[pos] = 0;
            }

            // Set whenever a slot is shown, and cleared by bup_clr once every slot is empty.
            app.cptDrw |= SYS_KEY_BUTTON_OFF;
        }
        else
        {
            if (pos == 3)
            {
                for (i = 0; i < 3; i++)
                {
                    bup_clr(app, i);
                }
            }
            else
            {
                bup_clr(app, pos);
            }
        }
    }

    /// <summary>
    /// Deletes the slot's image and resets its numbers, dropping the active slot if it was this
    /// one.
    /// </summary>
    private void bup_clr(GameLib app, int pos)
    {
        image_delete(app, 4 + pos);

        app.bupNum[pos] = 0;
        app.bupChr[pos] = KEY_DIR_16;
        app.bupOldNum[pos] = 0;
        app.bupImg[pos] = 0;

        if (app.bup_active_pos == pos)
        {
            app.bup_active_pos = -1;
        }

        // The flag stays set while any slot still holds a number.
        for (int i = 0; i < 3; i += 1)
        {
            if (app.bupNum[i] != 0)
            {
                return;
            }
        }

        app.cptDrw &= ~SYS_KEY_BUTTON_OFF;
    }

    /// <summary>
    /// Returns 1 only when the screen is locked or scr_msg_wait is non-zero and at least one slot
    /// holds a number. Otherwise it returns 0.
    /// </summary>
    private int bup_disp_chk(GameLib app)
    {
        int i;
        int ret = 0;

        if (Scr_lock_chk(app) || (app.scr_msg_wait != 0))
        {
            for (i = 0; i < 3; i += 1)
            {
                if (app.bupNum[i] != 0)
                {
                    ret = 1;

                    break;
                }
            }
        }

        return (ret);
    }
    #endregion
};
