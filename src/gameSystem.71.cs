/*
 * Works out battle turn order and attack results for a partial gameSystem, keeping all state in
 * the shared GameLib passed to each method. Indices below btl_ply_max are party members and the
 * rest are enemies, whose rows in monster_dat_tbl and btl_emy_no are found at idx - btl_ply_max.
 * The action queue btl_act_que_tbl is filled by agility insertion sort in btl_que_tbl_set and
 * que_tbl_fset. Single characters are then moved or removed by btl_que_chr_pos_set and
 * btl_que_chr_del, which also edit the btl_act_que_tbl_back copy on removal. atk_hit_chk and
 * skl_critical_chk set the hit and critical flags that btl_damage_get reads, so they must run
 * first for those flags to count. Random rolls are srnd(app) % 100 compared with a percent
 * threshold.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Advertisements;

public partial class gameSystem
{
    /// <summary>
    /// These constants are used below as plain numbers: KEY_DIR_SC_UP (12) bounds the queue-table
    /// scans and KEY_SENSOR_INIT (54) is the count of status counters btl_chr_clear resets. The
    /// others serve as skill codes, table columns, counter indices, bit masks or percent chances.
    /// </summary>
    public const int KEY_DIR_SC_UP = 12;
    public const int KEY_DIR_SC_DN = 13;
    public const int KEY_DIR_1 = 15;
    public const int KEY_DIR_2 = 16;
    public const int KEY_DIR_16 = 30;
    public const int KEY_DIR_17 = 31;
    public const int KEY_DIR_24 = 38;
    public const int KEY_DIR_30 = 44;
    public const int KEY_DIR_SHARP = 48;
    public const int KEY_DIR_ANA_ALL = 50;
    public const int KEY_DIR_ANA_ALL2 = 51;
    public const int KEY_SENSOR_INIT = 54;

    /// <summary>
    /// Removes idx from both queue tables by shifting each later live entry one slot to the left.
    /// The live length is btl_chr_max - btl_chr_death, and the last live slot keeps its old value
    /// as a duplicate. Example: [3,0,5,1] with live length 4, removing 0, gives [3,5,1,1].
    /// </summary>
    private void btl_que_chr_del(gameSystem.GameLib app, int idx)
    {
        // An index that is not found gives 12, so the shift starts at 13 and does nothing unless
        // more than 13 entries are live.
        int a = que_tbl_pos_get(app, idx);
        a++;
        for (; a < app.btl_chr_max - app.btl_chr_death; a++)
        {
            app.btl_act_que_tbl[a - 1] = app.btl_act_que_tbl[a];
        }
        // The position is searched again because idx can sit at a different slot in the back
        // table.
        a = que_tbl_pos_get2(app, idx);
        a++;
        for (; a < app.btl_chr_max - app.btl_chr_death; a++)
        {
            app.btl_act_que_tbl_back[a - 1] = app.btl_act_que_tbl_back[a];
        }
    }

    /// <summary>
    /// Linear search over the first 12 slots; returns the slot holding idx, or 12 when it is
    /// absent, and callers treat 12 or more as not queued.
    /// </summary>
    private int que_tbl_pos_get(gameSystem.GameLib app, int idx)
    {
        int a = 0;
        for (; a < KEY_DIR_SC_UP && app.btl_act_que_tbl[a] != idx; a++)
            ;
        return a;
    }

    /// <summary>
    /// Same search as que_tbl_pos_get, but over btl_act_que_tbl_back.
    /// </summary>
    private int que_tbl_pos_get2(gameSystem.GameLib app, int idx)
    {
        int a = 0;
        for (; a < KEY_DIR_SC_UP && app.btl_act_que_tbl_back[a] != idx; a++)
            ;
        return a;
    }

    /// <summary>
    /// Moves idx to slot set_idx of the front queue only. It first removes idx, then walks down
    /// from the last live slot, shifting entries right until it reaches set_idx. Example: [3,5,1,0]
    /// moving 0 to slot 1: removal gives [3,5,1,1], the shifts give [3,5,5,1], then slot 1 is
    /// written, giving [3,0,5,1]. A set_idx at or past the last live slot writes idx into that last
    /// slot.
    /// </summary>
    private void btl_que_chr_pos_set(gameSystem.GameLib app, int idx, int set_idx)
    {
        // Only negative HP is skipped; a character at exactly 0 HP is still moved.
        if (app.btl_chr_hp[idx] < 0)
        {
            return;
        }
        int a;
        int b = que_tbl_pos_get(app, idx);
        if (b >= KEY_DIR_SC_UP)
        {
            return;
        }
        // Removal must come first: it leaves the spare duplicate at the end that the right shift
        // writes over, keeping the live length unchanged.
        this.btl_que_chr_del(app, idx);
        a = app.btl_chr_max - app.btl_chr_death - 1;
        for (; a >= 0; a--)
        {
            if (a <= set_idx)
            {
                app.btl_act_que_tbl[a] = (short)idx;
                break;
            }
            if (a > 0)
            {
                app.btl_act_que_tbl[a] = app.btl_act_que_tbl[a - 1];
            }
        }
        // In the tutorial every per-slot action timer is zeroed after a move.
        if (app.btl_tut_flg != 0)
        {
            a = 0;
            for (; a < KEY_DIR_SC_UP; a++)
            {
                app.btl_act_que_time_cnt[a] = 0;
            }
        }
    }

    /// <summary>
    /// -1 marks a slot with no requested character; btl_que_chr_pos_ini_chk skips these.
    /// </summary>
    private void btl_que_chr_pos_ini_init(gameSystem.GameLib app)
    {
        for (int a = 0; a < KEY_DIR_SC_UP; a++)
        {
            app.btl_que_chr_pos_ini[a] = -1;
        }
    }

    /// <summary>
    /// Each entry btl_que_chr_pos_ini[a] asks for that character to be moved to slot a. Entries are
    /// applied in slot order, so a later move that pulls a character out of an earlier slot shifts
    /// the placements already made to its right one slot left.
    /// </summary>
    private void btl_que_chr_pos_ini_chk(gameSystem.GameLib app)
    {
        for (int a = 0; a < KEY_DIR_SC_UP; a++)
        {
            if (app.btl_que_chr_pos_ini[a] != -1)
            {
                this.btl_que_chr_pos_set(app, app.btl_que_chr_pos_ini[a], a);
            }
        }
    }

    /// <summary>
    /// Resets the per-battle state of one character. Flags and status are cleared, except the bits
    /// kept by the masks on flg2 and flg3. Temporary stat additions are zeroed and opacity is set
    /// to 100 and 1f. Base stats are copied back from their _keep values, display offsets are
    /// zeroed, and each of the 54 status counters is set to 0 through stat_counter_set.
    /// </summary>
    private void btl_chr_clear(gameSystem.GameLib app, int idx)
    {
        app.btl_chr_flg[idx] = 0;
        app.btl_chr_flg2[idx] &= 155190272;
        app.btl_chr_flg3[idx] &= 65536;
        app.btl_chr_stat[idx] = 0;
        app.btl_chr_add_str[idx] = 0;
        app.btl_chr_add_def[idx] = 0;
        app.btl_chr_add_agl[idx] = 0;
        app.btl_chr_add_mnd[idx] = 0;
        app.btl_chr_add_mdef[idx] = 0;
        app.btl_chr_add_str2[idx] = 0;
        app.btl_chr_add_def2[idx] = 0;
        app.btl_chr_add_agl2[idx] = 0;
        app.btl_chr_add_mnd2[idx] = 0;
        app.btl_chr_add_mdef2[idx] = 0;
        app.btl_chr_atk2[idx] = 0;
        app.btl_chr_mnd2[idx] = 0;
        app.btl_chr_mdef2[idx] = 0;
        app.btl_chr_alpha[idx] = 100;
        app.btl_chr_alpha_now[idx] = 1f;
        app.btl_chr_str[idx] = app.btl_chr_str_keep[idx];
        app.btl_chr_def[idx] = app.btl_chr_def_keep[idx];
        app.btl_chr_mnd[idx] = app.btl_chr_mnd_keep[idx];
        app.btl_chr_mdef[idx] = app.btl_chr_mdef_keep[idx];
        app.btl_chr_agl[idx] = app.btl_chr_agl_keep[idx];
        app.kp_add_fuyuu_ofs_y[idx] = 0f;
        app.kp_add_mini_ofs_x[idx] = 0f;
        app.btl_up_damage[idx] = 0;
        for (int a = 0; a < KEY_SENSOR_INIT; a++)
        {
            this.stat_counter_set(app, idx, a, 0, 0);
        }
    }

    /// <summary>
    /// Returns 1 as soon as any of bits 1 to 453 is set in the character's bit field in scr_hensu.
    /// That field starts at 3229 + cha * KEY_DIR_18 and has width KEY_DIR_18. Returns 0 when none
    /// of these bits is set.
    /// </summary>
    private int cha_skill_master_chk(gameSystem.GameLib app, int cha, int skill_no)
    {
        int a;
        int b = 0;
        for (a = 0; a < 453; a++)
        {
            if (this.sint_bit_get(app, app.scr_hensu, 3229 + cha * KEY_DIR_18, KEY_DIR_18, a + 1) != 0)
            {
                b = 1;
                break;
            }
        }
        return b;
    }

    /// <summary>
    /// Applies start-of-battle effects to one combatant. jskl_set_flg stays true while they are
    /// applied and is reset at the end. Party members draw on fly_down_chk, equipment effect 84 and
    /// scr_flg[142]. Enemies draw on bits in column KEY_DIR_7 of their monster_dat_tbl row.
    /// </summary>
    private void jskill_chk(gameSystem.GameLib app, int idx)
    {
        app.jskl_set_flg = true;

        if (idx < app.btl_ply_max)
        {
            if (this.fly_down_chk(app, idx) == 0)
            {
                // Sets flg2 bit 4 and stat bit 16384, with status counter KEY_DIR_17 given 5 and
                // 5, when fly_down_chk returns 0.
                app.btl_chr_flg2[idx] |= 4;
                app.btl_chr_stat[idx] |= 16384;
                this.stat_counter_set(app, idx, KEY_DIR_17, 5, 5);
            }

            if (this.soubi_kouka_chk(app, idx, 84) != 0)
            {
                // The count passed is 3 plus srnd(app) % 3, so 3, 4 or 5 for non-negative rolls.
                this.dcount_dat_set(app, idx, 3 + this.srnd(app) % 3, 0);
            }
            if (app.scr_flg[142] == 1)
            {
                // The combined value scr_hensu[KEY_DIR_4] * 3 + scr_hensu[KEY_DIR_5] maps 6, 7 and
                // 8 to counts 9, 7 and 5; any other value sets nothing. Example: 2 and 1 give 7,
                // so the count is 7.
                if (app.scr_hensu[KEY_DIR_4] * 3 + app.scr_hensu[KEY_DIR_5] == 6)
                {
                    this.dcount_dat_set(app, idx, 9, 0);
                }
                else if (app.scr_hensu[KEY_DIR_4] * 3 + app.scr_hensu[KEY_DIR_5] == 7)
                {
                    this.dcount_dat_set(app, idx, 7, 0);
                }
                else if (app.scr_hensu[KEY_DIR_4] * 3 + app.scr_hensu[KEY_DIR_5] == 8)
                {
                    this.dcount_dat_set(app, idx, 5, 0);
                }
            }
        }
        else
        {
            if ((app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_7] & KEY_DIR_2) != 0)
            {
                app.btl_chr_flg2[idx] |= 262144;
            }
            if ((app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_7] & 4096) != 0)
            {
                // Enemies with bit 4096 get the same flg2 and stat bits as the party branch, but
                // the counter is set to 99 instead of 5.
                app.btl_chr_flg2[idx] |= 4;
                app.btl_chr_stat[idx] |= 16384;
                this.stat_counter_set(app, idx, KEY_DIR_17, 99, 99);
            }
            if ((app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_7] & KEY_DIR_18) != 0)
            {
                app.btl_chr_flg[idx] |= 8192;
                this.stat_counter_set(app, idx, 7, 5, 5);
            }
        }
        app.jskl_set_flg = false;
    }

    /// <summary>
    /// Returns the damage of use_idx against target_idx. mode 0 is the physical formula and any
    /// other value is the magic one; for commands 9 and 2 the mode is re-derived from the skill
    /// data. Some skill codes and targets with negative defense return early with fixed values.
    /// Otherwise the base formula is adjusted for position, critical and spread, then passed
    /// through damage_counter_stop.
    /// </summary>
    private int btl_damage_get(gameSystem.GameLib app, int use_idx, int target_idx, int mode)
    {
        // a is target defense, b attacker mind, c target magic defense and e attacker attack, each
        // with its second bonus and the hinshi_param_get term added. mode 0 uses e and a; the
        // magic path uses b and c, plus a for enemy attackers.
        int a = app.btl_chr_def[target_idx] + app.btl_chr_def2[target_idx] + this.hinshi_param_get(app, target_idx, app.btl_chr_vit[target_idx]);
        int b = app.btl_chr_mnd[use_idx] + app.btl_chr_mnd2[use_idx] + this.hinshi_param_get(app, use_idx, app.btl_chr_mnd[use_idx]);
        int c = app.btl_chr_mdef[target_idx] + app.btl_chr_mdef2[target_idx] + this.hinshi_param_get(app, target_idx, app.btl_chr_mdef[target_idx]);
        int d = 0;
        int e;
        int f;
        int g = 0;
        e = app.btl_chr_str[use_idx] + app.btl_chr_atk2[use_idx] + this.hinshi_param_get(app, use_idx, app.btl_chr_str2[use_idx]);
        if (app.btl_com_dat == 9 || app.btl_com_dat == 2)
        {
            // For command 9 or 2 with skillIdxSta at 453 or above, the mode is reset to physical.
            // It becomes magic again if column 9 is 118, column 12 is -109, or the command is 2.
            if (app.skillIdxSta >= 453)
            {
                mode = 0;
                if (this.skill_data_tbl[app.skillIdxSta][9] == 118 || this.skill_data_tbl[app.skillIdxSta][KEY_DIR_SC_UP] == -109 || app.btl_com_dat == 2)
                {
                    mode = 1;
                }
            }
        }
        if (mode == 0)
        {
            // Defense of -1 or below, without equipment effect 112, is a special case. A normal
            // attack (command 1) returns the KEY_DIR_SHARP equipment value when it is set, and
            // skill code 79 returns column 7 as fixed damage.
            if (app.btl_chr_def[target_idx] <= -1 && this.soubi_kouka_chk(app, use_idx, 112) == 0)
            {
                if (app.btl_com_dat == 1)
                {
                    d = this.soubi_kouka_chk(app, use_idx, KEY_DIR_SHARP);
                    if (d != 0)
                    {
                        return d;
                    }
                }
                if (this.skill_data_tbl[app.skillIdxSta][8] == 79)
                {
                    d = this.skill_data_tbl[app.skillIdxSta][7];
                    return d;
                }
                // Without any kind of critical, damage is only 0 or 1.
                if ((app.other_flg & SYS_KEY_BUTTON_ON) == 0 && !app.renkei_atk_clr_flg[use_idx] && !app.nor_atk_cri_flg[target_idx] && !app.atk_critical_flg)
                {
                    f = 1;

                    // A 70-in-100 roll clears attack_hit_flg and gives 0. Equipment effect 67 on
                    // command 1 then restores the result to 1, but attack_hit_flg stays false.
                    if (srnd(app) % 100 < 70)
                    {
                        app.attack_hit_flg = false;
                        f = 0;
                    }
                    if (app.btl_com_dat == 1 && this.soubi_kouka_chk(app, use_idx, 67) != 0)
                    {
                        f = 1;
                    }
                    return f;
                }
                // A critical against such a target continues with a fixed defense of 100, so e =
                // 50 gives 2500 / 100 = 25 before adjustments.
                a = 100;
            }
        }
        else if (app.btl_chr_def[target_idx] == -1 && this.soubi_kouka_chk(app, use_idx, 112) == 0 && !app.atk_critical_flg)
        {
            // The magic path takes this shortcut only for defense of exactly -1, and only
            // atk_critical_flg, not the other critical flags, avoids it.
            f = 1;
            if (srnd(app) % 100 < 70)
            {
                app.attack_hit_flg = false;
                f = 0;
            }
            return f;
        }
        // Skill code KEY_DIR_24 deals column 11 percent of the target's hp_write, but only when
        // btl_esc_flg is set or the target is a party member; otherwise it falls through to the
        // formulas. Example: 800 HP at 25 gives 200, halved to 100 for a party target with flg bit
        // 1.
        if (this.skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_24)
        {
            if (app.btl_esc_flg || target_idx < app.btl_ply_max)
            {
                f = this.skill_data_tbl[app.skillIdxSta][11];
                int h = app.btl_chr_hp_write[target_idx];
                f = h * f / 100;
                f = this.damage_counter_stop(app, f, 0);
                if ((app.btl_chr_flg[target_idx] & 1) != 0 && target_idx < app.btl_ply_max)
                {
                    f /= 2;
                }
                return f;
            }
        }
        if (this.skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_ANA_ALL2)
        {
            // Skill code KEY_DIR_ANA_ALL2 returns the attacker's own hp_write unchanged.
            return app.btl_chr_hp_write[use_idx];
        }
        if (this.skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_30)
        {
            // Skill code KEY_DIR_30 sets dam_limit_flg and returns 9999 when column 11 is 0,
            // otherwise 99999.
            app.dam_limit_flg = true;
            if (this.skill_data_tbl[app.skillIdxSta][11] == 0)
            {
                return 9999;
            }
            return 99999;
        }
        // Skill code 70 rolls column 11 as a percent chance. On success against a valid target it
        // leaves the target at 1 HP: 350 HP gives 349 damage. The roll is used up even when the
        // target check then fails.
        if (this.skill_data_tbl[app.skillIdxSta][8] == 70 && srnd(app) % 100 < this.skill_data_tbl[app.skillIdxSta][11])
        {
            if (app.btl_esc_flg || target_idx < app.btl_ply_max)
            {
                app.dam_limit_flg = true;
                app.hinshi_hit_flg = true;
                f = app.btl_chr_hp_write[target_idx] - 1;
                if (gameSystem.japan)
                {
                    this.btl_msg_log_set(app, "急所に当たった！！", string.Empty, KEY_DIR_16);
                }
                else
                {
                    this.btl_msg_log_set(app, "Critical!", string.Empty, KEY_DIR_16);
                }
                return f;
            }
        }
        // dam_limit_flg is set for every result that comes from the formulas below.
        app.dam_limit_flg = true;
        if (mode != 0)
        {
            if (use_idx < app.btl_ply_max)
            {
                // Magic against any target: a party attacker deals b² / c. An enemy attacker
                // divides by (3a + c) / 4, weighting physical defense three to one. Example: b =
                // 40, a = 100, c = 60 gives 1600 / 90 = 17, against 1600 / 60 = 26 for a party
                // attacker.
                d = b * b / c;
            }
            else
            {
                d = b * b / ((a * 3 + c) / 4);
            }
            d = this.add_para_hosei_dam_get(app, use_idx, target_idx, d, mode);
        }
        else
        {
            // Physical base is e² / a; e = 60 and a = 90 give 40.
            d = e * e / a;
            d = this.add_para_hosei_dam_get(app, use_idx, target_idx, d, mode);
            if (use_idx < app.btl_ply_max)
            {
                // g is the member's slot, and scr_hensu[514 + g] is an item id that is checked for
                // < 0 first, so a negative id never indexes item_dat_tbl. Position cuts apply when
                // there is no item, or when flg2 bit 1073741824 is clear and the item's column 1
                // is neither 1 nor 2.
                g = app.scr_hensu[269 + use_idx];
                if (app.scr_hensu[514 + g] < 0 || ((app.btl_chr_flg2[use_idx] & 1073741824) == 0 && this.item_dat_tbl[(int)app.scr_hensu[514 + g]][1] != 1 && this.item_dat_tbl[(int)app.scr_hensu[514 + g]][1] != 2))
                {
                    if (app.btl_chr_pos[use_idx] == 1)
                    {
                        // Position 1 removes a quarter and position 2 a third, for attacker and
                        // target alike. Example: 120 with attacker at 2 gives 80, then a target at
                        // 1 gives 60. Bit 4 set on the target only removes another quarter.
                        d -= d / 4;
                    }
                    else if (app.btl_chr_pos[use_idx] == 2)
                    {
                        d -= d / 3;
                    }
                    if ((app.btl_chr_flg2[use_idx] & 4) == 0 && (app.btl_chr_flg2[target_idx] & 4) != 0)
                    {
                        d -= d >> 2;
                    }
                    if (app.btl_chr_pos[target_idx] == 2)
                    {
                        d -= d / 3;
                    }
                    else if (app.btl_chr_pos[target_idx] == 1)
                    {
                        d -= d / 4;
                    }
                }
                if (target_idx < app.btl_ply_max)
                {
                    // Party attacks on party members are cut to a quarter.
                    d /= 4;
                }
            }
            else
            {
                // Enemy attackers always take the position and bit-4 cuts, applied in a different
                // order; integer rounding can make the result differ by a point from the party
                // order.
                if (app.btl_chr_pos[use_idx] == 2)
                {
                    d -= d / 3;
                }
                else if (app.btl_chr_pos[use_idx] == 1)
                {
                    d -= d / 4;
                }
                if (app.btl_chr_pos[target_idx] == 2)
                {
                    d -= d / 3;
                }
                else if (app.btl_chr_pos[target_idx] == 1)
                {
                    d -= d / 4;
                }
                if ((app.btl_chr_flg2[use_idx] & 4) == 0 && (app.btl_chr_flg2[target_idx] & 4) != 0)
                {
                    d -= d >> 2;
                }
            }
        }

        if (app.btl_com_dat == 9 || app.btl_com_dat == 2 || mode != 0)
        {
            // Applies zoku_hosei_chk with the skill's column 1 for skill commands or magic mode.
            d = this.zoku_hosei_chk(app, use_idx, target_idx, d, this.skill_data_tbl[app.skillIdxSta][1]);
        }

        if ((app.other_flg & SYS_KEY_BUTTON_ON) != 0 || app.renkei_atk_clr_flg[use_idx] || app.nor_atk_cri_flg[target_idx] || app.atk_critical_flg)
        {
            // Any critical source adds half. The job passive 4 multiplier then scales the result,
            // and the ±10% spread follows. Example: 150 gives d / 10 = 15, so srnd % 31 - 15 adds
            // -15 to +15. Below 10 the modulus is 1 and no spread is added.
            d += d / 2;
            if (this.job_passive_chk(app, use_idx, 4) != 0)
            {
                f = this.job_passive_num(app, use_idx, 4);
                d *= f;
            }
            f = this.srnd(app) % (d / 10 * 2 + 1) - d / 10;
            d += f;
            // The critical damage display request is skipped for skills whose column 3 or column 2
            // matches any of the listed values.
            if (this.skill_data_tbl[app.skillIdxSta][3] != KEY_DIR_SC_DN && this.skill_data_tbl[app.skillIdxSta][3] != KEY_DIR_1 && this.skill_data_tbl[app.skillIdxSta][3] != 11 && this.skill_data_tbl[app.skillIdxSta][3] != 8 && this.skill_data_tbl[app.skillIdxSta][3] != 6 && this.skill_data_tbl[app.skillIdxSta][2] != 2 && this.skill_data_tbl[app.skillIdxSta][2] != 1)
            {
                this.dam_draw_req(app, target_idx, 0, 3, 4, 0);
            }
        }
        else
        {
            f = this.srnd(app) % (d / 10 * 2 + 1) - d / 10;
            d += f;
        }
        if ((app.btl_chr_flg[target_idx] & 1) != 0 && target_idx < app.btl_ply_max)
        {
            // Party targets with flg bit 1 take half, after spread and before the final
            // damage_counter_stop.
            d >>= 1;
        }
        d = this.damage_counter_stop(app, d, 0);
        return d;
    }

    /// <summary>
    /// Returns damage as given; the other arguments do not change the result.
    /// </summary>
    private int zoku_hosei_chk(gameSystem.GameLib app, int use_idx, int target_idx, int damage, int zoku)
    {
        return damage;
    }

    /// <summary>
    /// Gives follow-up attacks on enemy tag from other party members and returns how many joined. A
    /// member joins if they are alive, not the queue head, not tag itself, and have vector 0,
    /// equipment effect 79 and no blocking flag or status bits. Each then joins with a 50-in-100
    /// chance, or always with effect 108. other_flg and atk_btl_wait are saved and restored around
    /// the loop.
    /// </summary>
    private int renkei_set(gameSystem.GameLib app, int tag)
    {
        int a;
        int b = 0;
        int c = 0;
        int d;
        short e = app.other_flg;
        sbyte f = app.atk_btl_wait;
        // d is the frame offset for each joiner's moves and animations; it starts at 6 and grows
        // by 6 for each member who joins.
        d = 6;
        app.atk_btl_wait = 5;
        for (a = 0; a < app.btl_ply_max; a++)
        {
            if (a != app.btl_act_que_tbl[0] && app.btl_chr_hp[a] > 0 && (app.btl_chr_stat[a] & 11520) == 0 && this.soubi_kouka_chk(app, a, 79) != 0 && (app.btl_chr_flg2[a] & 1107820544) == 0 && tag != a && app.btl_chr_vector[a] == 0 && (app.btl_chr_flg[a] & 17432580) == 0)
            {
                if (this.srnd(app) % 100 < KEY_DIR_ANA_ALL || this.soubi_kouka_chk(app, a, 108) != 0)
                {
                    app.btl_chr_flg2[a] |= 524288;
                    // Bit 256 is cleared before each joiner's check so one joiner's critical
                    // result is not carried over into the next check.
                    app.other_flg &= -257;
                    // Calls atk_hit_chk with mode 2, which cannot start another follow-up, since
                    // that needs mode 0.
                    this.atk_hit_chk(app, a, tag, 2);
                    app.renkei_atk_hit_flg[a] = app.attack_hit_flg;
                    app.renkei_atk_clr_flg[a] = false;
                    if ((app.other_flg & SYS_KEY_BUTTON_ON) != 0)
                    {
                        app.renkei_atk_clr_flg[a] = true;
                    }
                    app.renkei_atk_chr_idx[a] = (sbyte)tag;
                    if (app.attack_hit_flg && !app.btl_auto_flg_chg_chk_flg && app.sys_save[KEY_DIR_8] == 1 && !app.btl_auto_flg)
                    {
                        // Each model is moved beside the target's object, 0.7 further along z for
                        // each earlier joiner, then returned to its own object 16 frames after the
                        // outbound move.
                        Vector3 g = GSYS.cobj_data_obj[9 + tag - app.btl_ply_max].transform.position;
                        Vector3 h = GSYS.cobj_data_obj[(int)app.scr_hensu[269 + a]].transform.position;
                        g.z = g.z + 0.7f * (float)(c + 1);
                        g.x = g.x - (1f + (float)(app.btl_chr_width[tag] * 105 / 100) / 200f);
                        // The spot is raised by 2 units when scr_hensu[317] is 999.
                        if (app.scr_hensu[317] == 999)
                        {
                            g.y = g.y + 2f;
                        }
                        this.btl_chr_trans_req_set(app, a, g, 10f, app.atk_btl_wait, d);
                        this.btl_chr_trans_req_set(app, a, h, 10f, app.atk_btl_wait, KEY_DIR_16 + d);
                        c++;
                        app.battle_efe_idx = (short)this.btl_nor_atk_efe_set(app, a, tag + 1, d);
                    }
                    // Animation requests are made at d, d + 3 and d + 10.
                    this.btl_animation_req2(app, app.scr_hensu[269 + a], 11, 0f, 0, d);
                    this.btl_animation_req2(app, app.scr_hensu[269 + a], KEY_DIR_SC_UP, 0f, 0, d + 3);
                    this.btl_animation_req2(app, app.scr_hensu[269 + a], 0, 0f, 0, d + 10);
                    b++;
                    d += 6;
                }
            }
        }
        // Restoring other_flg keeps the follow-ups' critical results from leaking into the main
        // attack, and attack_hit_flg is forced back to true.
        app.other_flg = e;
        app.attack_hit_flg = true;
        if (b != 0)
        {
            // When anyone joined, the queue head gets flg bit 2 cleared and flg2 bit 524288 set.
            // Its critical flag is then taken from the restored other_flg.
            app.btl_chr_flg[(int)app.btl_act_que_tbl[0]] &= -3;
            app.btl_chr_flg2[(int)app.btl_act_que_tbl[0]] |= 524288;
            app.renkei_atk_clr_flg[(int)app.btl_act_que_tbl[0]] = false;
            if ((app.other_flg & SYS_KEY_BUTTON_ON) != 0)
            {
                app.renkei_atk_clr_flg[(int)app.btl_act_que_tbl[0]] = true;
            }
            if (!app.btl_auto_flg_chg_chk_flg && app.sys_save[KEY_DIR_8] == 1 && !app.btl_auto_flg)
            {
                app.battle_efe_idx = (short)this.btl_nor_atk_efe_set(app, app.btl_act_que_tbl[0], tag + 1, 0);
            }
            app.other_flg &= -257;
        }
        app.atk_btl_wait = f;
        return b;
    }

    /// <summary>
    /// Rolls a critical for a skill against an enemy target only; other targets leave
    /// atk_critical_flg false. The chance starts at 3 and party attackers add their weapon
    /// KEY_DIR_10 value, equipment effect 152 and job passive 1. cri_per_num is added for either
    /// side when flg2 bit 536870912 is set. A hit shakes the screen through vib_time_set(3).
    /// </summary>
    private void skl_critical_chk(gameSystem.GameLib app, int idx, int tag)
    {
        int a = 3;
        app.atk_critical_flg = false;
        if (tag >= app.btl_ply_max)
        {
            if (idx < app.btl_ply_max)
            {
                int b = this.get_wep_param_chk(app, app.scr_hensu[1694 + app.scr_hensu[269 + idx]], KEY_DIR_10);
                if (b != -1)
                {
                    a += b;
                }
                int c = this.soubi_kouka_chk(app, idx, 152);
                if (c != 0)
                {
                    a += c;
                }
                if (this.job_passive_chk(app, idx, 1) != 0)
                {
                    a += this.job_passive_num(app, idx, 1);
                }
            }
            if ((app.btl_chr_flg2[idx] & 536870912) != 0)
            {
                a += app.cri_per_num[idx];
            }
            if (this.srnd(app) % 100 < a)
            {
                app.atk_critical_flg = true;
                this.vib_time_set(app, 3);
            }
        }
    }

    /// <summary>
    /// Decides hit or miss and critical for a basic attack. The miss chance b is 2, or 0 with
    /// effect 67 or flg3 bit 4194304. The critical chance a is built like the one in
    /// skl_critical_chk. Equipment effect 86 is added when the target has flg2 bit 134217728.
    /// </summary>
    private void atk_hit_chk(gameSystem.GameLib app, int idx, int target, int mode)
    {
        int a = 3;
        int b = 2;
        if ((app.btl_chr_flg2[idx] & 536870912) != 0)
        {
            a += app.cri_per_num[idx];
            // The cap applies only after cri_per_num; the later bonuses can push a past 100, which
            // makes the roll always succeed.
            if (a > 100)
            {
                a = 100;
            }
        }
        if (idx < app.btl_ply_max)
        {
            int c = this.get_wep_param_chk(app, app.scr_hensu[1694 + app.scr_hensu[269 + idx]], KEY_DIR_10);
            if (c != -1)
            {
                a += c;
            }
            int d = this.soubi_kouka_chk(app, idx, 152);
            if (d != 0)
            {
                a += d;
            }
            if (this.job_passive_chk(app, idx, 1) != 0)
            {
                a += this.job_passive_num(app, idx, 1);
            }
        }
        if ((app.btl_chr_flg2[target] & 134217728) != 0)
        {
            a += this.soubi_kouka_chk(app, idx, 86);
        }
        if (this.soubi_kouka_chk(app, idx, 67) != 0 || (app.btl_chr_flg3[idx] & 4194304) != 0)
        {
            b = 0;
        }
        app.other_flg &= -257;
        app.nor_atk_hit_flg[target] = false;
        app.nor_atk_cri_flg[target] = false;
        app.attack_hit_flg = true;
        // In the tutorial the attack always hits with no critical, and the method returns before
        // follow-ups or gauge changes.
        if (app.btl_tut_flg != 0)
        {
            return;
        }
        // The miss roll comes first; the critical roll is made only on a hit and sets
        // SYS_KEY_BUTTON_ON in other_flg.
        if (this.srnd(app) % 100 < b)
        {
            app.attack_hit_flg = false;
        }
        else if (this.srnd(app) % 100 < a)
        {
            app.other_flg |= SYS_KEY_BUTTON_ON;
        }
        // Target status bits 3328 turn a rolled miss back into a hit.
        if ((app.btl_chr_stat[target] & 3328) != 0)
        {
            app.attack_hit_flg = true;
        }
        // Follow-ups are tried only for a party attacker in mode 0 whose hit landed on an enemy
        // while other_flg bit 8 is clear. renkei_set restores other_flg, so the critical bit
        // survives it.
        if (idx < app.btl_ply_max && (app.other_flg & 8) == 0 && mode == 0 && app.attack_hit_flg && target >= app.btl_ply_max && this.renkei_set(app, target) != 0)
        {
            this.item_kouka_msg_set(app, app.kouka_hatudou_soubi, 0);
        }
        // A critical adds 1 to the gauge for party attackers and -2 for enemies.
        if ((app.other_flg & SYS_KEY_BUTTON_ON) != 0)
        {
            if (idx < app.btl_ply_max)
            {
                this.tr_gauge_add(app, 1, idx);
            }
            else
            {
                this.tr_gauge_add(app, -2, idx);
            }
        }
    }

    /// <summary>
    /// Returns a new target from idx's own side when idx is dead or has flg bit 16777216; otherwise
    /// idx is returned unchanged. Mode 3 picks the first living member at position 0 and, failing
    /// that, uses the random pick.
    /// </summary>
    private short target_reset(gameSystem.GameLib app, int idx, int mode)
    {
        int a = 0;
        int b = 0;
        int c;
        int d = 0;
        int e = 5;
        int f = e + 9;
        if (app.btl_chr_hp[idx] <= 0 || (app.btl_chr_flg[idx] & 16777216) != 0)
        {
            a = (int)app.btl_ply_max;
            b = (int)app.btl_chr_max;
            if (idx < app.btl_ply_max)
            {
                a = 0;
                b = (int)app.btl_ply_max;
            }
            c = a;
            if (mode == 3)
            {
                for (; a < b; a++)
                {
                    if (app.btl_chr_hp[a] > 0 && (app.btl_chr_flg[a] & 16777216) == 0 && app.btl_chr_pos[a] != 2 && app.btl_chr_pos[a] != 1)
                    {
                        break;
                    }
                }
                if (a != b)
                {
                    return (short)a;
                }
                a = c;
            }
            // Mode 0 on the party side takes the first living member. On the enemy side it takes
            // the first living enemy whose btl_chr_area is lowest in 5 to 13. When no one
            // qualifies, 0 is returned.
            if (mode == 0)
            {
                idx = 0;
                for (; a < b; a++)
                {
                    d = a;
                    if (c == app.btl_ply_max)
                    {
                        while (true)
                        {
                            d = c;
                            for (; d < b; d++)
                            {
                                if (e == (int)app.btl_chr_area[d] && app.btl_chr_hp[d] > 0 && (app.btl_chr_flg[d] & 16777216) == 0)
                                {
                                    break;
                                }
                            }
                            if (d != b)
                            {
                                break;
                            }
                            e++;
                            if (e >= f)
                            {
                                if (c == app.btl_ply_max)
                                {
                                    e = 5;
                                }
                                else
                                {
                                    e = 0;
                                }
                                d = c;
                                break;
                            }
                        }
                    }
                    if (app.btl_chr_hp[d] > 0 && (app.btl_chr_flg[d] & 16777216) == 0)
                    {
                        idx = d;
                        break;
                    }
                }
            }
            else
            {
                // Each living member is taken with a 50-in-100 chance as the scan reaches them,
                // and passes repeat until one is taken. With two living members, one pass gives
                // 0.5, 0.25 and 0.25 for none, so the first is chosen 2/3 of the time. A pass with
                // nobody alive returns the side's first index.
                while (true)
                {
                    idx = -1;
                    a = c;
                    d = 0;
                    for (; a < b; a++)
                    {
                        if (app.btl_chr_hp[a] > 0 && (app.btl_chr_flg[a] & 16777216) == 0)
                        {
                            d++;
                            if (this.srnd(app) % 100 < KEY_DIR_ANA_ALL)
                            {
                                idx = a;
                                break;
                            }
                        }
                    }
                    if (idx != -1)
                    {
                        break;
                    }
                    if (d == 0)
                    {
                        idx = c;
                        break;
                    }
                }
            }
        }
        return (short)idx;
    }

    /// <summary>
    /// Builds the action queue. Mode 1 puts the party first and then enemies, each sorted by
    /// agility, and mirrors enemies with vector 1. Mode 2 puts enemies first, turns the party,
    /// swaps position 0 to 1 and any other position to 0, then mirrors their scale. Any other mode
    /// sorts everyone together and resets both timer sets.
    /// </summary>
    private void btl_que_tbl_set(gameSystem.GameLib app, int mode)
    {
        int a;
        app.moji_time = 6;
        if (mode == 1)
        {
            app.btl_moji_flg |= 4;
            // que_tbl_fset assumes the first slot of its segment already holds min_idx, so each
            // segment is seeded before it is sorted.
            app.btl_act_que_tbl[0] = 0;
            this.que_tbl_fset(app, 0, 0, (int)app.btl_ply_max);
            app.btl_act_que_tbl[(int)app.btl_ply_max] = (short)app.btl_ply_max;
            this.que_tbl_fset(app, (int)app.btl_ply_max, (int)app.btl_ply_max, (int)app.btl_emy_max);
            this.act_time_ini(app, 2, 0);
            // Enemies whose btl_emy_no is 999 keep their vector and scale.
            if (app.scr_hensu[317] != 999 && app.scr_hensu[317] != 999)
            {
                a = (int)app.btl_ply_max;
                for (; a < app.btl_chr_max; a++)
                {
                    if (app.btl_emy_no[a - app.btl_ply_max] != 999)
                    {
                        app.btl_chr_vector[a] = 1;
                        this.M_postScale(9 + a - app.btl_ply_max, app.btl_chr_scale[a, 0] * -1f, app.btl_chr_scale[a, 1], app.btl_chr_scale[a, 2]);
                    }
                }
            }
        }
        else if (mode == 2)
        {
            app.btl_moji_flg |= 8;
            app.btl_act_que_tbl[0] = app.btl_ply_max;
            this.que_tbl_fset(app, 0, (int)app.btl_ply_max, (int)app.btl_emy_max);
            app.btl_act_que_tbl[(int)app.btl_emy_max] = 0;
            this.que_tbl_fset(app, (int)app.btl_emy_max, 0, (int)app.btl_ply_max);
            a = 0;
            for (; a < app.btl_ply_max; a++)
            {
                app.btl_chr_vector[a] = 1;
                if (app.btl_chr_pos[a] == 0)
                {
                    app.btl_chr_pos[a] = 1;
                }
                else
                {
                    app.btl_chr_pos[a] = 0;
                }
                this.btl_chr_pos_reset(app, a, 0, app.btl_chr_pos[a] * -0.21f, 1.5f, 1.5f, 1.5f);
                this.M_postScale(app.scr_hensu[269 + a], app.btl_chr_scale[a, 0] * -1f, app.btl_chr_scale[a, 1], app.btl_chr_scale[a, 2]);
            }
            this.act_time_ini(app, 3, 0);
        }
        else
        {
            app.btlaniTime = 0;
            app.moji_time = 0;
            app.btl_act_que_tbl[0] = 0;
            this.que_tbl_fset(app, 0, 0, (int)app.btl_chr_max);
            this.act_time_ini(app, 0, 1);
            this.act_time_ini(app, 1, 1);
        }
    }

    /// <summary>
    /// Insertion sort by falling agility. It writes indices min_idx to min_idx + max - 1 into the
    /// max slots starting at str_idx. The strict &lt; keeps lower indices ahead on ties. Example:
    /// agility 30, 50, 40 for indices 0, 1 and 2 gives [1,2,0].
    /// </summary>
    private void que_tbl_fset(gameSystem.GameLib app, int str_idx, int min_idx, int max)
    {
        for (int a = 1; a < max; a++)
        {
            int b = a - 1;
            for (; b >= 0; b--)
            {
                int c = app.btl_chr_agl[(int)app.btl_act_que_tbl[b + str_idx]];
                int d = app.btl_chr_agl[a + min_idx];
                if (c < d)
                {
                    // The index a - (a - (b + 1)) equals b + 1, so this moves entry b one slot
                    // right to open room.
                    app.btl_act_que_tbl[a - (a - (b + 1)) + str_idx] = app.btl_act_que_tbl[b + str_idx];
                }
                else
                {
                    break;
                }
            }
            // The new index goes just after the first entry, scanning back, whose agility is not
            // lower, or at the front when all were lower.
            app.btl_act_que_tbl[b + 1 + str_idx] = (short)(a + min_idx);
        }
    }
}
