/*
 * Battle-scene helpers that place player and enemy objects, pick the battle backdrop, and schedule
 * and play animations. Animation work goes through fixed 24-slot tables in app (btl_obj_ani_req,
 * chr_ani_end_req, obj_ani_end_req_dat), where a slot is free while its object index is -1:
 * setters fill the first free slot, and per-frame checkers count its wait down to zero, then act
 * and free the slot. Object slots 0–8 only record play state in btl_ply_animation_ply_flg, while
 * slots 9–14 drive Unity's legacy Animation component directly. A looping or holding animation is
 * stored in cobj_ani_type as the object's resting animation, which chr_ani_chg_chk restarts when
 * needed.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public partial class gameSystem {

    /// <summary>
    /// Pattern arrays passed to image_ptn_set_name_png by btl_map_png_set, one per backdrop; fields
    /// 20 to 22 reuse the 07, 09 and 14 arrays.
    /// </summary>
    private short[] btbg00_ptn;
    private short[] btbg01_ptn;
    private short[] btbg02_ptn;
    private short[] btbg03_ptn;
    private short[] btbg04_ptn;
    private short[] btbg05_ptn;
    private short[] btbg06_ptn;
    private short[] btbg07_ptn;
    private short[] btbg08_ptn;
    private short[] btbg09_ptn;
    private short[] btbg10_ptn;
    private short[] btbg11_ptn;
    private short[] btbg12_ptn;
    private short[] btbg13_ptn;
    private short[] btbg14_ptn;
    private short[] btbg15_ptn;
    private short[] btbg16_ptn;
    private short[] btbg17_ptn;
    private short[] btbg18_ptn;
    private short[] btbg19_ptn;

    // per anime_name_tbl entry: (frame, duration) pairs, then 100 loop, 101 hold or 102 one-shot
    private short[][] btl_anime_ptn_tbl = {
        new short[] { 0, 8, 100 },
        new short[] { 0, 8, 102 },
        new short[] { 0, 8, 100 },
        new short[] { 0, 8, 102 },
        new short[] { 0, 8, 100 },
        new short[] { 0, 8, 102 },
        new short[] { 0, 8, 102 },
        new short[] { 0, 8, 102 },
        new short[] { 0, 8, 101 },
        new short[] { 0, 8, 100 },
        new short[] { 0, 8, 101 },
        new short[] { 0, 8, 102 },
        new short[] { 0, 8, 102 }
    };

    /// <summary>
    /// Animation indices that chr_ani_chg_chk compares with each player's resting animation; its
    /// Length drives that loop, so it must be non-null before that method runs.
    /// </summary>
    private int[] chk_ani_name_tbl_idx_list;

    // battle field of each map
    private sbyte[] btl_btbg_tbl = { 1, 1 };
    // per map: backdrop and scroll-stop zones, -1 = the map's own field only
    private sbyte[][] btl_btbg_chg_tbl = {
        new sbyte[] { -1 },
        new sbyte[] { -1 }
    };

    /// <summary>
    /// When soubi_kouka_chk(app, idx, 124) returns 0, the character gets flag 67108864 and status
    /// counter 16 starts with num as both values; any other result instead calls dam_draw_req with
    /// code 14. wait is used only in that second branch.
    /// </summary>
    private void dcount_dat_set(
        gameSystem.GameLib app,
        int idx,
        int num,
        int wait
    )
    {
        if (this.soubi_kouka_chk(app, idx, 124) == 0) {
            this.btl_chr_flg_set(app, idx, 67108864);
            this.stat_counter_set(app, idx, 16, num, num);
        } else {
            this.dam_draw_req(app, idx, 0, 0, 14, wait);
        }
    
    }

    private void btl_chr_material_load()
    {
    }

    /// <summary>
    /// Moves every visible player (nonzero alpha) to its stored position lowered by 60 on y, with x
    /// shifted by btl_chr_pos * -0.21; for example btl_chr_pos 10 gives an x shift of -2.1.
    /// btl_end_fbx_mov_reset puts the same objects back without the 60 drop.
    /// </summary>
    private void btl_end_fbx_mov(
        gameSystem.GameLib app
    )
    {
        int i = 0;
        while (i < app.btl_ply_max) {
            // Players with alpha 0 keep their current position.
            if (app.btl_chr_alpha[i] != 0) {
                this.M_postTranslate2(app.scr_hensu[269 + i], app.btl_chr_pos_dat[i, 0] + (float)app.btl_chr_pos[i] * -0.21f, app.btl_chr_pos_dat[i, 1] - 60f, app.btl_chr_pos_dat[i, 2]);
            }
            i++;
        }
        // Enemies are lowered only while btl_short_cut_num is below 16, whereas the reset method
        // always moves them back.
        if (app.btl_short_cut_num < 16) {
            int j = app.btl_ply_max;
            while (j < app.btl_chr_max) {
                // Enemy j uses object slot 9 + (j - btl_ply_max); with btl_ply_max 4, enemy j = 5
                // maps to slot 10. The area passed to emy_pos_get is btl_chr_area[j] - 5.
                this.M_postTranslate2(9 + j - app.btl_ply_max, this.emy_pos_get(app, j, app.btl_chr_area[j] - 5, 0), this.emy_pos_get(app, j, app.btl_chr_area[j] - 5, 1) - 60f, this.emy_pos_get(app, j, app.btl_chr_area[j] - 5, 2) + app.btl_chr_pos_ofsz[j]);
                j++;
            }
        }
    }

    private void btl_end_fbx_mov_reset(
        gameSystem.GameLib app
    )
    {
        int i = 0;
        while (i < app.btl_ply_max) {
            // motion_chg_chk returns its last argument unchanged, so each player's object is
            // restarted on animation index 0 before being repositioned.
            this.btl_animation_req(app.scr_hensu[269 + i], this.motion_chg_chk(app, i, 0), 0f, 0);
            if (app.btl_chr_alpha[i] != 0) {
                this.M_postTranslate2(app.scr_hensu[269 + i], app.btl_chr_pos_dat[i, 0] + (float)app.btl_chr_pos[i] * -0.21f, app.btl_chr_pos_dat[i, 1], app.btl_chr_pos_dat[i, 2]);
            }
            i++;
        }
        int j = app.btl_ply_max;
        while (j < app.btl_chr_max) {
            this.M_postTranslate2(9 + j - app.btl_ply_max, this.emy_pos_get(app, j, app.btl_chr_area[j] - 5, 0), this.emy_pos_get(app, j, app.btl_chr_area[j] - 5, 1), this.emy_pos_get(app, j, app.btl_chr_area[j] - 5, 2) + app.btl_chr_pos_ofsz[j]);
            j++;
        }
    }

    private void btl_3d_map_read(
        int field_num, 
        int mode
    )
    {
    }

    /// <summary>
    /// Fields 0 to 19 load the btbgNN_ptn array with id 50 + field_num, and fields 20, 21 and 22
    /// load the 07, 09 and 14 arrays with ids 70, 71 and 72. Field 0 alone passes KEY_DIR_18 where
    /// the others pass 32. Any other field_num loads nothing.
    /// </summary>
    private void btl_map_png_set(
        gameSystem.GameLib app,
        int field_num
    )
    {
        if (field_num == 0) {
            image_ptn_set_name_png(app, "set", KEY_DIR_18, this.btbg00_ptn, 1471, 50, 120);
        } else if (field_num == 1) {
            image_ptn_set_name_png(app, "set", 32, this.btbg01_ptn, 1471, 51, 120);
        } else if (field_num == 2) {
            image_ptn_set_name_png(app, "set", 32, this.btbg02_ptn, 1471, 52, 120);
        } else if (field_num == 3) {
            image_ptn_set_name_png(app, "set", 32, this.btbg03_ptn, 1471, 53, 120);
        } else if (field_num == 4) {
            image_ptn_set_name_png(app, "set", 32, this.btbg04_ptn, 1471, 54, 120);
        } else if (field_num == 5) {
            image_ptn_set_name_png(app, "set", 32, this.btbg05_ptn, 1471, 55, 120);
        } else if (field_num == 6) {
            image_ptn_set_name_png(app, "set", 32, this.btbg06_ptn, 1471, 56, 120);
        } else if (field_num == 7) {
            image_ptn_set_name_png(app, "set", 32, this.btbg07_ptn, 1471, 57, 120);
        } else if (field_num == 8) {
            image_ptn_set_name_png(app, "set", 32, this.btbg08_ptn, 1471, 58, 120);
        } else if (field_num == 9) {
            image_ptn_set_name_png(app, "set", 32, this.btbg09_ptn, 1471, 59, 120);
        } else if (field_num == 10) {
            image_ptn_set_name_png(app, "set", 32, this.btbg10_ptn, 1471, 60, 120);
        } else if (field_num == 11) {
            image_ptn_set_name_png(app, "set", 32, this.btbg11_ptn, 1471, 61, 120);
        } else if (field_num == 12) {
            image_ptn_set_name_png(app, "set", 32, this.btbg12_ptn, 1471, 62, 120);
        } else if (field_num == 13) {
            image_ptn_set_name_png(app, "set", 32, this.btbg13_ptn, 1471, 63, 120);
        } else if (field_num == 14) {
            image_ptn_set_name_png(app, "set", 32, this.btbg14_ptn, 1471, 64, 120);
        } else if (field_num == 15) {
            image_ptn_set_name_png(app, "set", 32, this.btbg15_ptn, 1471, 65, 120);
        } else if (field_num == 16) {
            image_ptn_set_name_png(app, "set", 32, this.btbg16_ptn, 1471, 66, 120);
        } else if (field_num == 17) {
            image_ptn_set_name_png(app, "set", 32, this.btbg17_ptn, 1471, 67, 120);
        } else if (field_num == 18) {
            image_ptn_set_name_png(app, "set", 32, this.btbg18_ptn, 1471, 68, 120);
        } else if (field_num == 19) {
            image_ptn_set_name_png(app, "set", 32, this.btbg19_ptn, 1471, 69, 120);
        } else if (field_num == 20) {
            image_ptn_set_name_png(app, "set", 32, this.btbg07_ptn, 1471, 70, 120);
        } else if (field_num == 21) {
            image_ptn_set_name_png(app, "set", 32, this.btbg09_ptn, 1471, 71, 120);
        } else if (field_num == 22) {
            image_ptn_set_name_png(app, "set", 32, this.btbg14_ptn, 1471, 72, 120);
        }
    }

    /// <summary>
    /// Returns the battle field for map_num. If the map's change table starts with -1, the result
    /// is btl_btbg_tbl[map_num]; with the tables above, maps 0 and 1 both give field 1. Otherwise
    /// the player's scroll-stop zone can select a different backdrop.
    /// </summary>
    private int btl_map_num_set(
        gameSystem.GameLib app,
        int map_num
    )
    {
        // A change table is a list of groups, each made of a backdrop number, then zone indices,
        // then -1. Every group must end in -1, because the inner loop keeps reading until it finds
        // one.
        if (this.btl_btbg_chg_tbl[map_num][0] >= 0) {
            int num = (int)this.btl_btbg_tbl[map_num];
            int num2 = 9999;
            for (int i = 0; i < app.scr_stop_cnt; i++) {
                // A zone contains the player when x lies in [scr_stop[i][0], scr_stop[i][2]) and y
                // lies in [scr_stop[i][1], scr_stop[i][3]); the first matching zone wins. num2
                // stays 9999 when no zone matches, and the map's own field is then returned.
                if (app.gchr_x[app.plyIdx] >= app.scr_stop[i][0] && app.gchr_x[app.plyIdx] < app.scr_stop[i][2] && app.gchr_y[app.plyIdx] >= app.scr_stop[i][1] && app.gchr_y[app.plyIdx] < app.scr_stop[i][3]) {
                    num2 = i;
                    break;
                }
            }
            if (num2 < app.scr_stop_cnt) {
                int j = 0;
                int num3 = 0;
                while (j < this.btl_btbg_chg_tbl[map_num].Length) {
                    int num4 = (int)this.btl_btbg_chg_tbl[map_num][j++];
                    // Example: table {5, 0, 2, -1, 7, 1, -1} with the player in zone 1. The first
                    // group reads backdrop 5, checks zones 0 and 2, and stops at -1; the second
                    // reads 7, matches zone 1, and 7 is returned. If no group lists the zone, num
                    // keeps the map's own field.
                    while (this.btl_btbg_chg_tbl[map_num][j++] != -1) {
                        if (this.btl_btbg_chg_tbl[map_num][j - 1] == num2) {
                            num3 = -1;
                            break;
                        }
                    }
                    if (num3 == -1) {
                        num = num4;
                        break;
                    }
                }
            }
            return num;
        }
        return (int)this.btl_btbg_tbl[map_num];
    }

    /// <summary>
    /// Queues the end of a named animation on obj_idx after wait calls to obj_ani_end_set_chk. If
    /// all 24 slots are in use, the request is dropped without notice.
    /// </summary>
    private void obj_ani_end_set2(
        gameSystem.GameLib app,
        int obj_idx,
        string ani_name,
        int wait
    )
    {
        for (int i = 0; i < 24; i++) {
            if (app.obj_ani_end_req_dat[i, 0] == -1) {
                app.obj_ani_end_req_dat[i, 0] = obj_idx;
                app.obj_ani_end_req_dat[i, 1] = wait;
                app.obj_ani_end_req_name[i] = ani_name;
                break;
            }
        }
    }

    /// <summary>
    /// Processes the queue that obj_ani_end_set2 fills, once per call: a slot with wait 2 is
    /// handled on the third call. Play flags are cleared only for existing objects 0 to 3, but the
    /// slot is freed either way.
    /// </summary>
    private void obj_ani_end_set_chk(
            gameSystem.GameLib app
    )
    {
        for (int i = 0; i < 24; i++) {
            if (app.obj_ani_end_req_dat[i, 0] != -1) {
                if (app.obj_ani_end_req_dat[i, 1] == 0) {
                    // Object index and name both come from the queued slot. The name is turned
                    // back into an index by btl_chr_ani_name_idx_get, so an unknown name clears
                    // the flag of entry 0.
                    if (this.GSYS.cobj_data_obj[app.obj_ani_end_req_dat[i, 0]] != null && 0 <= app.obj_ani_end_req_dat[i, 0] && app.obj_ani_end_req_dat[i, 0] <= 3) {
                        app.btl_ply_animation_ply_flg[app.obj_ani_end_req_dat[i, 0], this.btl_chr_ani_name_idx_get(app.obj_ani_end_req_name[i])] = false;
                    }
                    app.obj_ani_end_req_dat[i, 0] = -1;
                    app.obj_ani_end_req_dat[i, 1] = 0;
                    app.obj_ani_end_req_name[i] = string.Empty;
                } else {
                    app.obj_ani_end_req_dat[i, 1]--;
                }
            }
        }
    }

    /// <summary>
    /// The result is always mmode; neither app nor idx changes it.
    /// </summary>
    private int motion_chg_chk(
        gameSystem.GameLib app,
        int idx, 
        int mmode
    )
    {
        return mmode;
    }

    /// <summary>
    /// For each living player object whose flag bit 4 is clear and whose resting animation is not
    /// 0, this clears the play flag of every listed animation that differs from the resting one. It
    /// then requests the resting animation again in mode 0, which sets that animation's flag.
    /// </summary>
    private void chr_ani_chg_chk(
        gameSystem.GameLib app
    )
    {
        for (int i = 0; i < app.btl_ply_max; i++) {
            int num = app.scr_hensu[269 + i];
            if ((app.btl_chr_flg[i] & 4) == 0 && app.btl_chr_hp[i] > 0 && (int)this.cobj_ani_type[num] > 0) {
                bool flag = false;
                int num2 = this.chk_ani_name_tbl_idx_list.Length;
                for (int j = 0; j < num2; j++) {
                    // Any listed index that differs from the resting animation sets flag, so the
                    // resting animation is requested again on every call while the list holds such
                    // an index. Example: resting 2 and list {1, 3} clear flags 1 and 3 and replay
                    // 2.
                    if (this.GSYS.cobj_data_obj[num] != null && this.motion_chg_chk(app, i, this.chk_ani_name_tbl_idx_list[j]) != (int)this.cobj_ani_type[num]) {
                        app.btl_ply_animation_ply_flg[num, this.motion_chg_chk(app, i, this.chk_ani_name_tbl_idx_list[j])] = false;
                        flag = true;
                    }
                }
                // Even when nothing was cleared, the resting animation is started again if its
                // play flag has gone false, for example after an end request.
                if (flag || (this.GSYS.cobj_data_obj[num] != null && !app.btl_ply_animation_ply_flg[num, (int)this.cobj_ani_type[num]])) {
                    this.btl_obj_animation_req(num, this.anime_name_tbl[(int)this.cobj_ani_type[num]], 0f, 0);
                }
            }
        }
    }

    /// <summary>
    /// Clears the play flag at once, but only for existing objects 0 to 3; other indices are
    /// ignored.
    /// </summary>
    private void obj_ani_end_set(
        gameSystem.GameLib app,
        int obj_idx,
        string ani_name
    )
    {
        if (this.GSYS.cobj_data_obj[obj_idx] != null && 0 <= obj_idx && obj_idx <= 3) {
            app.btl_ply_animation_ply_flg[obj_idx, this.btl_chr_ani_name_idx_get(ani_name)] = false;
        }
    }

    /// <summary>
    /// Each chr_ani_end_req row holds the animation index in [0], the object index in [1] and the
    /// remaining wait in [2]. When the wait reaches 0, the flag is cleared by name through the
    /// overload above, and the row is freed.
    /// </summary>
    private void obj_ani_end_chk(
        gameSystem.GameLib app
    )
    {
        for (int i = 0; i < 24; i++) {
            if (app.chr_ani_end_req[i, 0] != -1) {
                if (app.chr_ani_end_req[i, 2] != 0) {
                    app.chr_ani_end_req[i, 2]--;
                } else {
                    this.obj_ani_end_set(app, (int)app.chr_ani_end_req[i, 1], this.anime_name_tbl[(int)app.chr_ani_end_req[i, 0]]);
                    app.chr_ani_end_req[i, 0] = -1;
                    app.chr_ani_end_req[i, 2] = 0;
                    app.chr_ani_end_req[i, 1] = 0;
                }
            }
        }
    }

    /// <summary>
    /// Queues an end request handled by obj_ani_end_chk. The values are stored as sbyte, so each
    /// must fit in -128 to 127. The request is dropped if no slot is free.
    /// </summary>
    private void obj_ani_end_set(
        gameSystem.GameLib app,
        int no, 
        int obj_idx,
        int wait
    )
    {
        for (int i = 0; i < 24; i++) {
            if (app.chr_ani_end_req[i, 0] == -1) {
                app.chr_ani_end_req[i, 0] = (sbyte)no;
                app.chr_ani_end_req[i, 1] = (sbyte)obj_idx;
                app.chr_ani_end_req[i, 2] = (sbyte)wait;
                // Ending the object's resting animation resets cobj_ani_type to 0, so
                // chr_ani_chg_chk stops restarting it.
                if ((int)this.cobj_ani_type[obj_idx] == no) {
                    this.cobj_ani_type[obj_idx] = 0;
                }
                break;
            }
        }
    }

    /// <summary>
    /// Puts the player's object back at its stored position, shifted on x by ofsx, and applies the
    /// scale. The x scale is negated when btl_chr_vector is nonzero, which mirrors the model. The
    /// mode argument does not affect anything here.
    /// </summary>
    private void btl_chr_pos_reset(
        gameSystem.GameLib app,
        int idx,
        int mode,
        float ofsx,
        float sx,
        float sy,
        float sz
    )
    {
        this.M_postTranslate2(app.scr_hensu[269 + idx], app.btl_chr_pos_dat[idx, 0] + ofsx, app.btl_chr_pos_dat[idx, 1], app.btl_chr_pos_dat[idx, 2]);
        if ((int)app.btl_chr_vector[idx] != 0) {
            this.M_postScale(app.scr_hensu[269 + idx], sx * -1f, sy, sz);
        } else {
            this.M_postScale(app.scr_hensu[269 + idx], sx, sy, sz);
        }
        // The extra x and y offsets are zeroed along with the reposition.
        app.kp_add_mini_ofs_x[idx] = 0f;
        app.kp_add_fuyuu_ofs_y[idx] = 0f;
    }

    /// <summary>
    /// Frees every queued slot for obj_idx, not just the first one, so no deferred animation for
    /// that object still plays.
    /// </summary>
    private void btl_obj_animation_req_clear(
        gameSystem.GameLib app,
        int obj_idx
    )
    {
        for (int i = 0; i < 24; i++) {
            if (app.btl_obj_ani_req[i].obj_idx == obj_idx) {
                app.btl_obj_ani_req[i].obj_idx = -1;
                app.btl_obj_ani_req[i].mode = 0;
                app.btl_obj_ani_req[i].wait = 0;
                app.btl_obj_ani_req[i].fade_time = 0f;
                app.btl_obj_ani_req[i].ani_name = string.Empty;
            }
        }
    }

    /// <summary>
    /// Queues an animation for btl_obj_animation_chk to play after wait calls. If all 24 slots are
    /// taken, the request is lost.
    /// </summary>
    private void btl_obj_animation_req2(
        gameSystem.GameLib app,
        int obj_idx, 
        string ani_name,
        float fade_time,
        int mode,
        int wait
    )
    {
        for (int i = 0; i < 24; i++) {
            if (app.btl_obj_ani_req[i].obj_idx == -1) {
                app.btl_obj_ani_req[i].obj_idx = obj_idx;
                app.btl_obj_ani_req[i].mode = mode;
                app.btl_obj_ani_req[i].wait = wait;
                app.btl_obj_ani_req[i].fade_time = fade_time;
                app.btl_obj_ani_req[i].ani_name = ani_name;
                break;
            }
        }
    }

    /// <summary>
    /// Runs once per frame. A slot with wait 3 is counted down on three calls and played on the
    /// fourth, then freed in the same pass.
    /// </summary>
    private void btl_obj_animation_chk(
        gameSystem.GameLib app
    )
    {
        for (int i = 0; i < 24; i++) {
            if (app.btl_obj_ani_req[i].obj_idx != -1) {
                if (app.btl_obj_ani_req[i].wait == 0) {
                    this.btl_obj_animation_req(app.btl_obj_ani_req[i].obj_idx, app.btl_obj_ani_req[i].ani_name, app.btl_obj_ani_req[i].fade_time, app.btl_obj_ani_req[i].mode);
                    app.btl_obj_ani_req[i].obj_idx = -1;
                    app.btl_obj_ani_req[i].mode = 0;
                    app.btl_obj_ani_req[i].wait = 0;
                    app.btl_obj_ani_req[i].fade_time = 0f;
                    app.btl_obj_ani_req[i].ani_name = string.Empty;
                } else {
                    app.btl_obj_ani_req[i].wait--;
                }
            }
        }
    }

    /// <summary>
    /// Returns the index of the last anime_name_tbl entry equal to ani_name under string.Compare,
    /// which is culture-sensitive. If nothing matches it returns 0, which cannot be told apart from
    /// a match on entry 0.
    /// </summary>
    private int btl_chr_ani_name_idx_get(
        string ani_name
    )
    {
        int num = this.anime_name_tbl.Length;
        int num2 = 0;
        for (int i = 0; i < num; i++) {
            if (string.Compare(ani_name, this.anime_name_tbl[i]) == 0) {
                num2 = i;
            }
        }
        return num2;
    }

    private void btl_animation_gobj_set(int chr_idx)
    {
    }

    private void btl_animation_gobj_set2(int chr_idx, int model_idx)
    {
    }

    /// <summary>
    /// Only objects below 9 are forwarded. btl_animation_obj_chg has an empty body, so the call
    /// changes nothing.
    /// </summary>
    public void btl_animation_obj_chg_sub(int obj_idx, string anime_name)
    {
        if (obj_idx < 9) {
            this.btl_animation_obj_chg(obj_idx, this.btl_chr_ani_name_idx_get(anime_name));
        }
    }

    private void btl_animation_obj_chg(int obj_idx, int anime_idx)
    {
    }

    /// <summary>
    /// For an existing object, slots 0–8 only mark the animation as playing, in every mode except 2
    /// and 4. Slots 9–14 use Unity's Animation component: mode 0 calls Play, 2 PlayQueued, 3 Blend
    /// to weight 1 over fade_time, 4 Rewind, and any other mode CrossFade.
    /// </summary>
    private void btl_obj_animation_req(int obj_idx, string ani_name, float fade_time, int mode)
    {
        if (this.GSYS.cobj_data_obj[obj_idx] != null) {
            if (0 <= obj_idx && obj_idx < 9) {
                if (mode == 0) {
                    Glb.Wk.game_system.gameLibWork.btl_ply_animation_ply_flg[obj_idx, this.btl_chr_ani_name_idx_get(ani_name)] = true;
                } else if (mode != 2) {
                    if (mode != 3) {
                        if (mode != 4) {
                            Glb.Wk.game_system.gameLibWork.btl_ply_animation_ply_flg[obj_idx, this.btl_chr_ani_name_idx_get(ani_name)] = true;
                        }
                    } else {
                        Glb.Wk.game_system.gameLibWork.btl_ply_animation_ply_flg[obj_idx, this.btl_chr_ani_name_idx_get(ani_name)] = true;
                    }
                }
            } else if (9 <= obj_idx && obj_idx <= 14) {
                if (mode == 0) {
                    this.GSYS.cobj_data_obj[obj_idx].GetComponent<UnityEngine.Animation>().Play(ani_name);
                } else if (mode == 2) {
                    this.GSYS.cobj_data_obj[obj_idx].GetComponent<UnityEngine.Animation>().PlayQueued(ani_name);
                } else if (mode == 3) {
                    this.GSYS.cobj_data_obj[obj_idx].GetComponent<UnityEngine.Animation>().Blend(ani_name, 1f, fade_time);
                } else if (mode == 4) {
                    this.GSYS.cobj_data_obj[obj_idx].GetComponent<UnityEngine.Animation>().Rewind(ani_name);
                } else {
                    this.GSYS.cobj_data_obj[obj_idx].GetComponent<UnityEngine.Animation>().CrossFade(ani_name, fade_time);
                }
            }
            // The name is recorded for every existing object, including indices outside both
            // ranges that play nothing.
            this.GSYS.cobj_ply_motion_name[obj_idx] = ani_name;
        }
    }

    /// <summary>
    /// Clears every set play flag of chr except non_ani_idx; passing -1 clears them all. Nothing
    /// changes when the object does not exist.
    /// </summary>
    private void chr_btl_animation_all_stop(
        gameSystem.GameLib app,
        int chr,
        int non_ani_idx
    )
    {
        int num = this.anime_name_tbl.Length;
        for (int i = 0; i < num; i++) {
            if (this.GSYS.cobj_data_obj[chr] != null && app.btl_ply_animation_ply_flg[chr, i]) {
                if (non_ani_idx == -1 || non_ani_idx != i) {
                    app.btl_ply_animation_ply_flg[chr, i] = false;
                }
            }
        }
    }

    /// <summary>
    /// idx is a character index, so the enemy's object slot is 9 + idx - btl_ply_max. Each listed
    /// clip that is currently playing on it is stopped.
    /// </summary>
    private void emy_btl_animation_all_stop(
        gameSystem.GameLib app,
        int idx
    )
    {
        int num = this.anime_name_tbl.Length;
        // Only the first two names are checked unless monster data field 21 has any bit of 16640
        // set or scr_hensu[317] equals 999.
        if ((app.monster_dat_tbl[idx - app.btl_ply_max][21] & 16640) == 0 && app.scr_hensu[317] != 999 && app.scr_hensu[317] != 999 && app.scr_hensu[317] != 999) {
            num = 2;
        }
        for (int i = 0; i < num; i++) {
            if (this.GSYS.cobj_data_obj[9 + idx - app.btl_ply_max] != null && this.GSYS.cobj_data_obj[9 + idx - app.btl_ply_max].GetComponent<UnityEngine.Animation>().IsPlaying(this.anime_name_tbl[i])) {
                this.GSYS.cobj_data_obj[9 + idx - app.btl_ply_max].GetComponent<UnityEngine.Animation>().Stop(this.anime_name_tbl[i]);
            }
        }
    }

    /// <summary>
    /// The result is ani_idx unchanged; the btl_narabi_idx_get lookup does not alter it.
    /// </summary>
    private int btl_obj_animation_idx_chk(
        gameSystem.GameLib app,
        int chr, 
        int ani_idx
    )
    {
        int num = this.btl_narabi_idx_get(app, chr);
        return ani_idx;
    }

    /// <summary>
    /// Deferred form of btl_animation_req: the clip is queued with wait, but the resting type is
    /// recorded right away, before the clip starts.
    /// </summary>
    private void btl_animation_req2(
        gameSystem.GameLib app,
        int chr,
        int ani_idx,
        float fade_time,
        int mode,
        int wait
    )
    {
        ani_idx = this.btl_obj_animation_idx_chk(Glb.Wk.game_system.gameLibWork, chr, ani_idx);
        this.btl_obj_animation_req2(app, chr, this.anime_name_tbl[ani_idx], fade_time, mode, wait);
        if (this.GSYS.cobj_data_obj[chr] != null) {
            // The last entry of the pattern row decides: 100 (loop) or 101 (hold) makes ani_idx
            // the resting animation, while 102 (one-shot) leaves the resting animation unchanged.
            // For example, index 8 ends in 101 and index 1 ends in 102.
            if (this.btl_anime_ptn_tbl[ani_idx][this.btl_anime_ptn_tbl[ani_idx].Length - 1] == 100 || this.btl_anime_ptn_tbl[ani_idx][this.btl_anime_ptn_tbl[ani_idx].Length - 1] == 101) {
                this.cobj_ani_type[chr] = (byte)ani_idx;
            }
        }
    }

    /// <summary>
    /// Plays the animation at once through btl_obj_animation_req, then applies the same
    /// resting-animation rule as btl_animation_req2.
    /// </summary>
    private void btl_animation_req(
        int chr, 
        int ani_idx, 
        float fade_time, 
        int mode
    )
    {
        ani_idx = this.btl_obj_animation_idx_chk(Glb.Wk.game_system.gameLibWork, chr, ani_idx);
        this.btl_obj_animation_req(chr, this.anime_name_tbl[ani_idx], fade_time, mode);
        if (this.GSYS.cobj_data_obj[chr] != null) {
            if (this.btl_anime_ptn_tbl[ani_idx][this.btl_anime_ptn_tbl[ani_idx].Length - 1] == 100 || this.btl_anime_ptn_tbl[ani_idx][this.btl_anime_ptn_tbl[ani_idx].Length - 1] == 101) {
                this.cobj_ani_type[chr] = (byte)ani_idx;
            }
        }
    }

    /// <summary>
    /// chr counts enemies from 0, so their objects start at slot 9. Enemy names come from
    /// emy_anime_name_tbl.
    /// </summary>
    private void btl_emy_animation_req(
        int chr, 
        int ani_idx, 
        float fade_time, 
        int mode
    )
    {
        this.btl_obj_animation_req(9 + chr, this.emy_anime_name_tbl[ani_idx], fade_time, mode);
        if (this.GSYS.cobj_data_obj[9 + chr] != null) {
            // Unlike players, enemies take their resting type from the clip's own wrapMode: Loop
            // or ClampForever makes it resting.
            if (this.GSYS.cobj_data_obj[9 + chr].GetComponent<UnityEngine.Animation>()[this.emy_anime_name_tbl[ani_idx]].wrapMode == WrapMode.Loop || this.GSYS.cobj_data_obj[9 + chr].GetComponent<UnityEngine.Animation>()[this.emy_anime_name_tbl[ani_idx]].wrapMode == WrapMode.ClampForever) {
                this.cobj_ani_type[9 + chr] = (byte)ani_idx;
            }
        }
    }

    /// <summary>
    /// Stores an effect position in app.efe_pos as integers scaled by 100; the cast truncates, so x
    /// 1.234 becomes 123. An idx at or beyond btl_chr_max leaves efe_pos unchanged.
    /// </summary>
    private void efe_pos_set(
        gameSystem.GameLib app,
        int idx,
        int mode
    )
    {
        if (idx < app.btl_ply_max) {
            app.efe_pos[0] = (int)((app.btl_chr_pos_dat[idx, 0] + (float)app.btl_chr_pos[idx] * -0.21f) * 100f);
            app.efe_pos[1] = (int)(app.btl_chr_pos_dat[idx, 1] * 100f);
            app.efe_pos[2] = (int)(app.btl_chr_pos_dat[idx, 2] * 100f);
            // In mode 2, the stored player position is replaced by the object's live transform
            // position.
            if (mode == 2 && this.GSYS.cobj_data_obj[(int)app.scr_hensu[269 + idx]] != null) {
                app.efe_pos[0] = (int)(this.GSYS.cobj_data_obj[(int)app.scr_hensu[269 + idx]].transform.position.x * 100f);
                app.efe_pos[1] = (int)(this.GSYS.cobj_data_obj[(int)app.scr_hensu[269 + idx]].transform.position.y * 100f);
                app.efe_pos[2] = (int)(this.GSYS.cobj_data_obj[(int)app.scr_hensu[269 + idx]].transform.position.z * 100f);
            }
        } else if (idx < app.btl_chr_max) {
            app.efe_pos[0] = (int)(this.emy_pos_get(app, idx, app.btl_chr_area[idx] - 5, 0) * 100f);
            app.efe_pos[1] = (int)(this.emy_pos_get(app, idx, app.btl_chr_area[idx] - 5, 1) * 100f);
            app.efe_pos[2] = (int)((this.emy_pos_get(app, idx, app.btl_chr_area[idx] - 5, 2) + app.btl_chr_pos_ofsz[idx]) * 100f);
            // Enemy effects are raised by 200 when scr_hensu[317] is 999, and by a further 50 for
            // characters of size 8.
            if (app.scr_hensu[317] == 999) {
                app.efe_pos[1] += 200;
            }
            if ((int)app.btl_chr_size[idx] == 8) {
                app.efe_pos[1] += 50;
            }
        }
    }

    /// <summary>
    /// Mode 0 covers players [0, btl_ply_max), mode 1 enemies [btl_ply_max, btl_chr_max), and mode
    /// 2 both; any other mode behaves like 0. Reset characters become fully opaque with alpha 100.
    /// </summary>
    private void btl_cha_alpha_reset(
        gameSystem.GameLib app,
        int mode
    )
    {
        int i = 0;
        int num = app.btl_ply_max;
        if (mode == 1) {
            i = app.btl_ply_max;
            num = app.btl_chr_max;
        } else if (mode == 2) {
            num = app.btl_chr_max;
        }
        while (i < num) {
            // Players are always reset. An enemy is reset only if it still has HP or
            // non_jaaku_mon_chk returns nonzero.
            if (this.non_jaaku_mon_chk(app, i) != 0 || app.btl_chr_hp[i] > 0 || i < app.btl_ply_max) {
                this.g3d_col_set_chr(app, i, app.btl_chr_col[i, 0], app.btl_chr_col[i, 1], app.btl_chr_col[i, 2], 1f, 0);
                app.btl_chr_alpha[i] = 100;
            }
            i++;
        }
    }

    /// <summary>
    /// Requests alpha 100 for each player, or 0 when flag 524288 is set. It then puts visible
    /// players without flag 16777216 back in place.
    /// </summary>
    private void btl_alpha_pos_reset(
        gameSystem.GameLib app
    )
    {
        for (int i = 0; i < app.btl_ply_max; i++) {
            if (i < app.btl_ply_max) {
                if ((app.btl_chr_flg[i] & 524288) == 0) {
                    this.btl_chr_alpha_req_set(app, i, 100, 1, 0);
                } else {
                    this.btl_chr_alpha_req_set(app, i, 0, 1, 0);
                }
            }
        }
        for (int j = 0; j < app.btl_ply_max; j++) {
            if (app.btl_chr_alpha[j] != 0 && (app.btl_chr_flg[j] & 16777216) == 0) {
                this.btl_chr_pos_reset(app, j, 1, (float)app.btl_chr_pos[j] * -0.21f, app.btl_chr_scale[j, 0], app.btl_chr_scale[j, 1], app.btl_chr_scale[j, 2]);
                // With camera roll on, the acting character (btl_act_que_tbl[0]) is also turned
                // back to its stored angles, pos_dat 3 to 5.
                if (app.btl_efe_cam_roll_flg && j == (int)app.btl_act_que_tbl[0]) {
                    this.btl_chr_rotate_req_set(app, j, new Vector3(app.btl_chr_pos_dat[j, 3], app.btl_chr_pos_dat[j, 4], app.btl_chr_pos_dat[j, 5]), 8, 0);
                }
            }
        }
    }

    /// <summary>
    /// Camera types 31, 35 and 36 only make the acting character opaque again. Otherwise, during
    /// phase 6, each visible player's colour is set directly (opaque, or transparent under flag
    /// 524288) and its position is reset as in btl_alpha_pos_reset. Other phases change nothing.
    /// </summary>
    private void btl_alpha_pos_rreset(
        gameSystem.GameLib app
    )
    {
        if (app.btl_gcam_type == 31 || app.btl_gcam_type == 36 || app.btl_gcam_type == 35) {
            this.g3d_col_set_chr(app, (int)app.btl_act_que_tbl[0], app.btl_chr_col[(int)app.btl_act_que_tbl[0], 0], app.btl_chr_col[(int)app.btl_act_que_tbl[0], 1], app.btl_chr_col[(int)app.btl_act_que_tbl[0], 2], 1f, 0);
        } else if (app.btl_pha == 6) {
            for (int i = 0; i < app.btl_ply_max; i++) {
                if (app.btl_chr_alpha[i] != 0) {
                    if ((app.btl_chr_flg[i] & 524288) == 0) {
                        this.g3d_col_set_chr(app, i, app.btl_chr_col[i, 0], app.btl_chr_col[i, 1], app.btl_chr_col[i, 2], 1f, 0);
                    } else {
                        this.g3d_col_set_chr(app, i, app.btl_chr_col[i, 0], app.btl_chr_col[i, 1], app.btl_chr_col[i, 2], 0f, 0);
                    }
                    if ((app.btl_chr_flg[i] & 16777216) == 0) {
                        this.btl_chr_pos_reset(app, i, 1, (float)app.btl_chr_pos[i] * -0.21f, app.btl_chr_scale[i, 0], app.btl_chr_scale[i, 1], app.btl_chr_scale[i, 2]);
                        if (app.btl_efe_cam_roll_flg && i == (int)app.btl_act_que_tbl[0]) {
                            this.btl_chr_rotate_req_set(app, i, new Vector3(app.btl_chr_pos_dat[i, 3], app.btl_chr_pos_dat[i, 4], app.btl_chr_pos_dat[i, 5]), 8, 0);
                        }
                    }
                }
            }
        }
    }
}
