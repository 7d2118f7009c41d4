/*
 * Exposes character job levels, skills, items and equipment stored in the app.scr_hensu short
 * array, and runs the quest memo menu. Job levels live at 3400 + chr*12 + job. AddJobLevel raises
 * a level, then grants the matching passive skill, whose level is kept as one of three bits per
 * skill in a 32-word block per character. Equipment slots are read from scr_hensu at 514, 522, 530
 * and 466 plus chr. menu_memo_init registers the memo handlers through add_menu, and confirming
 * there calls menu_quest_init. menu_quest_init fills have_item_list and registers the quest
 * handlers, which share itemIdx, itemIdxSta, menu_pos_add_x, menu_flick_jump_idx and genCnt.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public partial class gameSystem
{
    /// <summary>
    /// Maps a job level to rank 1 below 5, rank 2 from 5 to 9, and rank 3 from 10 up. Level 7 gives
    /// 2. These are the same thresholds AddPassiveSkill uses to choose its skill offset.
    /// </summary>
    public short GetJobRank(GameLib app, int chr, int job)
    {
        short level = GetJobLevel(app, chr, job);
        return level >= 5 ? level >= 10 ? (short)3 : (short)2 : (short)1;
    }
    public void SetJobLevel(GameLib app, int chr, int job, int value)
    {
        // Job levels sit at 3400 + chr*12 + job, 12 slots per character: chr 2, job 5 is index
        // 3429. The value is cast to short, so anything outside the short range wraps.
        app.scr_hensu[3400 + (chr) * 12 + (job)] = (short)(value);
    }
    /// <summary>
    /// Writes to the same slot as SetJobLevel. The short cast and += wrap silently if the sum
    /// leaves the short range.
    /// </summary>
    public void AddJobLevel(GameLib app, int chr, int job, int value)
    {
        app.scr_hensu[3400 + (chr) * 12 + (job)] += (short)(value);
        // This has to come after the add, because AddPassiveSkill reads the level back and so sees
        // the new value.
        AddPassiveSkill(app, chr, job);
        //LV10達成時のボーナス
        job_lv_master_chk(app, chr, job);
    }
    /// <summary>
    /// Chooses offset 0 below level 5, 1 for levels 5 to 9, and 2 from 10 up, and adds it to the
    /// integer quotient job_passive_skill_tbl[job] / 3. A table entry of 30 at level 7 gives skill
    /// id 11. SetSkill raises that id by one level per call, so repeated calls at one job level
    /// keep raising the same skill until it reaches LV3. After that, SetSkill changes nothing.
    /// </summary>
    public void AddPassiveSkill(GameLib app, int chr, int job)
    {
        int job_lv = GetJobLevel(app, chr, job);
        int level;
        if (job_lv < 5)
            level = 0;
        else
            level = job_lv < 10 ? 1 : 2;
        SetSkill(app,job_passive_skill_tbl[job] / 3 + level,chr);
    }
    /// <summary>
    /// Subtracts 447 from the raw icon number, so a raw icon of 448 comes back as 1. GetItemIconID
    /// does the same.
    /// </summary>
    public int GetSKillIconID(int skill)
    {
        return get_skill_icon(skill) - 447;
    }
    public int GetItemIconID(int item)
    {
        return get_item_icon(item) - 447;
    }
    /// <summary>
    /// For type 0, reads the character's job from scr_hensu[3394 + chr] and takes
    /// chr_soubi_job_tbl[job, 0] as a key. Keys 1, 2, 4 and 8 map to 448, 489, 490 and 488, which
    /// give 1, 42, 43 and 41 after the 447 offset. Any other key makes the dictionary indexer throw
    /// KeyNotFoundException. Types 1, 2 and 3 return fixed ids, and every other type returns 1.
    /// </summary>
    public int GetItemIconID(GameLib app,int chr, int type)
    {
        switch (type)
        {
            case 0:
                {
                    int job = app.scr_hensu[3394 + (chr)];
                    Dictionary<int,int> dic = new Dictionary<int, int>
                    {
                        {1,448},
                        {2,489},
                        {4,490},
                        {8,488}
                    };
                    return dic[chr_soubi_job_tbl[job, 0]] - 447;
                }
            case 1:
                return 2;
            case 2:
            case 3:
                return 3;
            default:
                return 1;
        }
    }
    /// <summary>
    /// Uses the japan flag to choose the Japanese or the English name table. An id outside that
    /// table's bounds returns an empty string instead of throwing.
    /// </summary>
    public string GetSkillName(int skill)
    {
        if (japan)
        {
            if (skill < 0 || skill >= skill_name_tbl.Length)
                return string.Empty;
            return skill_name_tbl[skill];
        }
        else
        {
            if (skill < 0 || skill >= e_skill_name_tbl.Length)
                return string.Empty;
            return e_skill_name_tbl[skill];
        }
    }
    /// <summary>
    /// Each skill has two description lines, at skill*2 and skill*2+1 in the chosen language's
    /// table. Each line passes through skl_setumei_chk with gameLibWork and -1, and the two results
    /// are joined with a newline.
    /// </summary>
    public string GetSkillText(int skill)
    {
        if (japan)
        {
            if (skill < 0 || skill >= skill_setumei_tbl.Length)
                return string.Empty;
        }
        else if (skill < 0 || skill >= e_skill_setumei_tbl.Length)
            return string.Empty;
        if (japan)
        return skl_setumei_chk(gameLibWork, -1, skill_setumei_tbl[skill * 2], skill) + "\n" + skl_setumei_chk(gameLibWork, -1, skill_setumei_tbl[(skill * 2) + 1], skill);
        else
        return skl_setumei_chk(gameLibWork, -1, e_skill_setumei_tbl[skill * 2], skill) + "\n" + skl_setumei_chk(gameLibWork, -1, e_skill_setumei_tbl[(skill * 2) + 1], skill);
    }
    /// <summary>
    /// Returns 0 when none of the three bits is set. SetSkill relies on that to start a skill at
    /// LV1.
    /// </summary>
    public int GetSkillLevel(GameLib app, int chr, int id)
    {
        // Each character owns 32 scr_hensu words from 3229, and each skill id owns three bits in
        // them: id*3+1 for LV1, id*3+2 for LV2 and id*3+3 for LV3. For id 4 those are 13, 14 and
        // 15. The highest bit is tested first, so it wins if more than one is set.
        if (sint_bit_get(app, app.scr_hensu, 3229 + ((chr) * 32), 32, (id * 3) + 2 + 1) == 1)
        {
            return 3;
        }
        else if (sint_bit_get(app, app.scr_hensu, 3229 + ((chr) * 32), 32, (id * 3) + 1 + 1) == 1)
        {
            return 2;
        }
        else if (sint_bit_get(app, app.scr_hensu, 3229 + ((chr) * 32), 32, (id * 3) + 1) == 1)
        {
            return 1;
        }
        else
        {
            return 0;
        }
    }
    /// <summary>
    /// The parameter order is (id, chr), which is the reverse of GetSkillLevel. Each call moves the
    /// skill up exactly one level, from 0 to 1, 1 to 2 or 2 to 3. At LV3 no case matches, so the
    /// call does nothing.
    /// </summary>
    public void SetSkill(GameLib app, int id, int chr)
    {
        switch (GetSkillLevel(app, chr, id))
        {
            case 0:
                //スキル未取得->LV1
                sint_bit_set(app, app.scr_hensu, 3229 + ((chr) * 32), 32, (id * 3) + 1, 1);
                break;
            case 1:
                //スキルLV1->LV2
                sint_bit_set(app, app.scr_hensu, 3229 + ((chr) * 32), 32, (id * 3) + 1, 0);
                sint_bit_set(app, app.scr_hensu, 3229 + ((chr) * 32), 32, (id * 3) + 1 + 1, 1);
                break;
            case 2:	//スキルLV2->LV3
                sint_bit_set(app, app.scr_hensu, 3229 + ((chr) * 32), 32, (id * 3) + 1 + 1, 0);
                sint_bit_set(app, app.scr_hensu, 3229 + ((chr) * 32), 32, (id * 3) + 2 + 1, 1);
                break;
        }
    }
    public int GetItemNum(GameLib app, int index)
    {
        return get_have_item_num(app, index, 1, 0);
    }
    /// <summary>
    /// Item ids are offset by category: type 0 reads wep_str_tbl at index-100, so item 105 gives
    /// wep_str_tbl[5], and type 1 reads amr_def_tbl at index-200. Type 5 reads column 0 of
    /// skill_data_tbl with no offset. Every other type, including 2 to 4, returns -1.
    /// </summary>
    public int GetItemParam(int index,int type)
    {
        switch (type)
        {
            case 0: //武器攻撃力
                return wep_str_tbl[index - 100];
            case 1: //防具防御力
                return amr_def_tbl[index - 200];
            case 5: //スキル消費SP
                return skill_data_tbl[index][0];
            default:
                return -1;
        }
    }
    /// <summary>
    /// Returns the positions in row Index-100 of equ_up_stat_tbl whose value is positive. A row {0,
    /// 3, -1, 2} yields 1 and 3. The LINQ query runs when the result is enumerated.
    /// </summary>
    public IEnumerable<int> GetItemIcon(int Index,int type)
    {
        var ary = equ_up_stat_tbl[Index - 100];
        return ary.Select((x,index) => x <= 0 ? -1 : index).Where(x => x >= 0);
    }
/// <summary>
/// Types 0 to 3 read the slots at 514, 522, 530 and 466 plus chr, which is the same order
/// GetEquipName uses. An unknown type returns -1, the value GetEquipName treats as an empty slot.
/// </summary>
public int GetEquipIndex(GameLib app, int chr, int type)
{
    int retIndex = -1;
    switch (type)
    {
        case 0:
            retIndex = app.scr_hensu[514 + chr];
            break;
        case 1:
            retIndex = app.scr_hensu[522 + chr];
            break;
        case 2:
            retIndex = app.scr_hensu[530 + chr];
            break;
        case 3:
            retIndex = app.scr_hensu[466 + chr];
            break;
    }
    return retIndex;
}

/// <summary>
/// The id 9999 is checked before the negative check and gets fixed text about taking equipment off.
/// A negative id returns an empty string. Any other id joins the two description lines at index*2
/// and index*2+1 with a newline.
/// </summary>
public string GetItemText(int index)
{
    if (japan)
        {
            if (index == 9999)
                return "装備を外します";
        }
        else if (index == 9999)
            return "Removes current equipment.";
        if (index < 0)
            return string.Empty;
        if (japan)
        return item_setumei_tbl[index * 2] + "\n" + item_setumei_tbl[(index * 2) + 1];
        else
        return e_item_setumei_tbl[index * 2] + "\n" + e_item_setumei_tbl[(index * 2) + 1];
    }
    /// <summary>
    /// Picks the name table by language, and returns an empty string for an id outside its bounds.
    /// </summary>
    public string GetItemName(int index)
    {
        if (japan)
        {
            if (index < 0 || index >= item_nam_tbl.Length)
                return string.Empty;
            return item_nam_tbl[index];
        }
        else
        {
            if (index < 0 || index >= e_item_nam_tbl.Length)
                return string.Empty;
            return e_item_nam_tbl[index];
        }
    }
    /// <summary>
    /// Converts menu modes 0, 1, 2 and 3 to categories 0, 1, 3 and 4 for item_soubi, the same
    /// mapping GetItemList uses. Any other mode is passed through unchanged.
    /// </summary>
    public void SetEquip(GameLib app,int chr, int mode, int id)
    {
        switch (mode)
        {
            case 0: //武器
                mode = 0;
                break;
            case 1: //防具
                mode = 1;
                break;
            case 2: //護符
                mode = 3;
                break;
            case 3: //スキル
                mode = 4;
                break;
        }
        item_soubi(app, mode, id, chr, -1, 0);
    }
    /// <summary>
    /// Refills app.have_item_list using the category mapping in SetEquip. Mode 5 fills it through
    /// use_skill_list_set instead. An unknown mode leaves the list as it was and still returns it.
    /// Only the first have_item_list_max entries count as valid, so the rest are cut off.
    /// </summary>
    public IEnumerable<short> GetItemList(GameLib app,int chr, int mode)
    {
        switch (mode)
        {
            case 0: //武器
                soubi_list_set(app, chr, 0);
                break;
            case 1: //防具
                soubi_list_set(app, chr, 1);
                break;
            case 2: //護符
                soubi_list_set(app, chr, 3);
                break;
            case 3: //スキル
                soubi_list_set(app, chr, 4);
                break;
            case 5: //スキル(ダミー)
                use_skill_list_set(app, 0, chr, 3);
                break;
        }
        return app.have_item_list.Take(app.have_item_list_max);
    }
    /// <summary>
    /// Builds one CharaParam for each party member reported by player_num_get, taking the value
    /// from scr_hensu[269 + x]. KeyMode is true when sys_save[17] is zero, while the quest and memo
    /// draws highlight the selection only when it is nonzero. The uGUIMenu handlers are registered
    /// last, after the menu is set to Soubi_Main.
    /// </summary>
    private void menu_soubi_init(GameLib app)
    {
        uGUIObject.Create<uGUIMenu>(PrefabData.uGUIMenu);
        uGUIMenu.CharaParam = Enumerable.Range(0, player_num_get(app)).Select(x => new CharaParam(app.scr_hensu[269 + x])).ToList();
        uGUIMenu.KeyMode = app.sys_save[17] == 0;
        uGUIMenu.ModeChange(MenuMode.Soubi_Main);

        add_menu(menu_uGUIMenu_ctrl, menu_uGUIMenu_draw, menu_uGUIMenu_ret);
    }
    /// <summary>
    /// Passes the character to saikyou_soubi_set with a fixed 0. The array overload does the same
    /// for each entry, in array order.
    /// </summary>
    public void SaikyouSoubi(GameLib app, short chr)
    {
        saikyou_soubi_set(app, chr, 0);
    }
    public void SaikyouSoubi(GameLib app, short[] chr)
    {
        for (int i = 0; i < chr.Length; i++)
        {
            saikyou_soubi_set(app, chr[i], 0);
        }
    }
    /// <summary>
    /// Returns four names in the slot order used by GetEquipIndex types 0 to 3. A slot holding -1
    /// shows the "none" placeholder text, and any other value indexes the name table directly.
    /// </summary>
    public string[] GetEquipName(GameLib app,int chr)
    {
        if (japan)
    return new string[]{
                app.scr_hensu[514+chr] != -1 ? item_nam_tbl[app.scr_hensu[514+chr]] : "装備なし",
                app.scr_hensu[522+chr] != -1 ? item_nam_tbl[app.scr_hensu[522+chr]] : "装備なし",
                app.scr_hensu[530+chr] != -1 ? item_nam_tbl[app.scr_hensu[530+chr]] : "装備なし",
                app.scr_hensu[466+chr] != -1 ? item_nam_tbl[app.scr_hensu[466+chr]] : "装備なし"};
        else
return new string[]{
    app.scr_hensu[514+chr] != -1 ? e_item_nam_tbl[app.scr_hensu[514+chr]] : "Empty",
    app.scr_hensu[522+chr] != -1 ? e_item_nam_tbl[app.scr_hensu[522+chr]] : "Empty",
    app.scr_hensu[530+chr] != -1 ? e_item_nam_tbl[app.scr_hensu[530+chr]] : "Empty",
    app.scr_hensu[466+chr] != -1 ? e_item_nam_tbl[app.scr_hensu[466+chr]] : "Empty"};

}
    /// <summary>
    /// Resets selSys and selOpt to 0 so that menu_memo_draw highlights the first of the two boxes.
    /// It then sets up selection control for them and registers the memo handlers.
    /// </summary>
    private void menu_memo_init(GameLib app)
    {
        app.sftKeyChg = 3;

        app.selSys = 0;
        app.selOpt = 0;
        sel_ctrl_init(app, 1, app.selOpt, 2);

        if (japan)
            app.menu_title = "クエスト";
        else
            app.menu_title = "Quest";

        add_menu(menu_memo_ctrl, menu_memo_draw, menu_memo_ret);
    }
    /// <summary>
    /// Two paths confirm a choice: the select trigger, or a direct hit on one of the two boxes
    /// registered by menu_memo_draw. A hit picks the box and confirms it in the same frame through
    /// chg_frg. Without either, sel_ctrl only moves the cursor.
    /// </summary>
    private void menu_memo_ctrl(GameLib app)
    {
        int chg_frg = 0;
        int i;
        int tmp_sel_pos = app.selOpt;

        // Direct hits count only when no joyCnt bit in mask 1225 is held. The 98304 mask covers
        // the two hit keys, and subtracting 1 from the index gives selOpt 0 or 1.
        if ((app.joyCnt & 1225L) == 0L && (app.joyTrg & 98304L) != 0L)
        {
            i = get_sc_key_idx(app.joyTrg & 98304L) - 1;
            app.selOpt = i;
            sel_ctrl_sub_init(app, 1, app.selOpt, 2, 1, 1);
            chg_frg = 1;
        }

        if ((app.joyTrg & _KEY_DIR_SELECT) != 0L || (chg_frg != 0))
        {

            snd_req_sub(app, 9, 1);

            // selSys carries the choice into menu_quest_init, which copies it to show_quest: 0
            // selects the main list and 1 the sub list.
            app.selSys = app.selOpt;

            // メインクエストとサブクエストを一緒くたに処理してしまっているので
            // パラメータの内容によってメソッドを呼び分けるように処理を行った
            Delegate[] menu = {
                   menu_quest_init,  // メインクエスト
                   menu_quest_init   // サブクエスト
                };
            // Both entries call menu_quest_init, so selSys only indexes the array, and the list
            // type is decided inside menu_quest_init.
            menu[app.selSys](app);
        }
        else
        {
            app.selOpt = sel_ctrl(app);
        }
    }
    /// <summary>
    /// Draws the title and frame, then the two choice boxes, 160 px apart from x 168. Box 0 sits at
    /// 168 and box 1 at 328, both at y menu_pos_y + 260. Only the array for the active language is
    /// filled, and the same japan test chooses which one is read.
    /// </summary>
    private void menu_memo_draw(GameLib app)
    {
        int i, j, ofx, ofy;
        int ww = 1;
        int menu_pos_y;
        int[] pat = new int[] { 0x1cd, 0x1cf };
        string[] nam = new string[2];
        string[] e_nam = new string[2];

        if (japan)
        {
            nam[0] = "メイン";
            nam[1] = "サブ";
        }
        else
        {
            e_nam[0] = "Main";
            e_nam[1] = "Sub";
        }

        if (japan)
            app.menu_title = "クエスト";
        else
            app.menu_title = "Quest";

        menu_title_draw(app, 0x58, 0xee);
        menu_pos_y = 0x120;

        window_draw(app, 0x20, menu_pos_y, 0x268, 0x206, 1, 0, 100);

        // Stretches pattern 310 horizontally to 0x25e px by dividing that width by the pattern's
        // own width.
        draw_ptn_sub2f(app, 310, 2, menu_pos_y + 0x7a, (float)0x25e / (float)get_ptn_width(app, 310), 1.0f, 0, 100, 100, 0, 0, 0, 0, 0, 0);

        setFont(0, 0x12);
        __setColor(app, 0xffffff);
        if (japan)
            drawString_sub(app, "確認したい項目を選択してください", 320, menu_pos_y + KEY_DIR_ANA_ALL3, 9);
        else
            drawString_sub(app, "Select an item to view.", 320, menu_pos_y + KEY_DIR_ANA_ALL3, 9);
        setFont(0, 0xa);

        for (i = 0; i < 2; i++)
        {
            ofx = 0xa8 + (i * 160);
            ofy = menu_pos_y + 260;
            __setColor(app, 0xffffff);
            ww = 2;
            j = 2;
            // The highlight is drawn only when sys_save[17] is nonzero. It uses frame style 3,
            // flag 16384 and colour 16776960.
            if (i == app.selOpt && app.sys_save[17] != 0)
            {
                ww = 3;
                j |= 16384;
                __setColor(app, 16776960);
            }
            window_draw(app, ofx, ofy, 136, 110, j, ww, 100);
            draw_ptn(app, pat[i], ofx + 0x1e, ofy + 6);
            if (japan)
                drawString_sub(app, nam[i], ofx + 66, ofy + 59, 9);
            else
                drawString_sub(app, e_nam[i], ofx + 66, ofy + 59, 9);

            // Keys 15 and 16: menu_memo_ctrl reads bits 15-16 (98304) and subtracts 1.
            sys_key_req(KEY_DIR_1 + i, ofx, ofy, 136, 110, 1, 2);
        }
    }
    /// <summary>
    /// Restores selection control for the main menu's selMnu and clears genCnt before kill_menu
    /// removes this layer.
    /// </summary>
    private void menu_memo_ret(GameLib app)
    {
        sel_ctrl_sub_init(app, 2, app.selMnu, 0x20, 3, 1);
        app.sub_cock_draw_cancel_flg = 0;

        app.genCnt = 0;

        kill_menu();
    }
    /// <summary>
    /// Fills have_item_list with quests of type selSys and starts on the quest get_top_quest_no
    /// returns, using 0 when that is negative. itemIdxSta becomes the last index once itemIdx
    /// reaches it, with a list of 5 and quest 4 giving 4. Otherwise itemIdxSta equals itemIdx when
    /// that is 1 or more, and stays 0 otherwise.
    /// </summary>
    private void menu_quest_init(GameLib app)
    {
        app.show_quest = (sbyte)app.selSys;
        app.sftKeyChg = 3;
        app.sftKeyChg2 = 0;
        app.selCurPos = -1;
        //クエスト一覧のセット
        if (app.show_quest == 0)
        {//メインクエスト
            app.itemIdx = 0;
            app.itemIdxSta = 0;

            // The main branch clears the index, page and list size before set_quest_list runs. The
            // sub branch only resets itemIdxSta, after the list is built.
            app.have_item_list_max = 0;
            set_quest_list(app, (int)app.selSys);//クエスト一覧表示

            app.itemIdx = (short)get_top_quest_no(app);//現在受注しているクエスト番号取得
            if (app.itemIdx < 0)
            {
                app.itemIdx = 0;
            }
            else if (app.have_item_list_max > 1 && app.itemIdx >= app.have_item_list_max - 1)
            {
                app.itemIdxSta = (short)(app.have_item_list_max - 1);
            }
            else if (app.itemIdx >= 1)
            {
                app.itemIdxSta = app.itemIdx;
            }
        }
        else
        {//サブクエスト
            set_quest_list(app, (int)app.selSys);//クエスト一覧表示
            app.itemIdxSta = 0;

            app.itemIdx = (short)get_top_quest_no(app);//現在受注しているクエスト番号取得
            if (app.itemIdx < 0)
            {
                app.itemIdx = 0;
            }
            else if (app.have_item_list_max > 1 && app.itemIdx >= app.have_item_list_max - 1)
            {
                app.itemIdxSta = (short)(app.have_item_list_max - 1);
            }
            else if (app.itemIdx >= 1)
            {
                app.itemIdxSta = app.itemIdx;
            }
        }
        app.genCnt = 0;

        //クエスト名取得
        if (japan)
            app.menu_title = "メインクエスト";
        else
            app.menu_title = "Main Quest";

        // For sub quests, genCnt counts entries whose id is 9000 or more or whose scr_flg[400 +
        // id] equals 1. The ctrl and draw methods offer the jump to the current quest only when
        // genCnt is at least 1.
        if (app.show_quest == 1)
        {
            for (int i = 0; i < app.have_item_list_max; i++)
            {
                if (app.have_item_list[i] >= 9000 || app.scr_flg[400 + app.have_item_list[i]] == 1)
                {
                    app.genCnt++;
                }
            }
            if (japan)
                app.menu_title = "サブクエスト";
            else
                app.menu_title = "Subquest";
        }

        menu_flick_init(app);
        page_window_touch_init(app);

        add_menu(menu_quest_ctrl, menu_quest_draw, menu_quest_ret);
    }
    /// <summary>
    /// Handles paging through the quest pages. menu_flick_chk results 2 and 3 request a move to
    /// index 0 and to the last index. Keys are read only when it returns 0. menu_flick_ctrl then
    /// advances itemIdxSta, and itemIdx follows once a move finishes.
    /// </summary>
    private void menu_quest_ctrl(GameLib app)
    {
        int i, j, flick;
        int show_type = app.show_quest;
        int quest_idx;
        int tmp_quest_no;
        int tmp_quest_sta;

        flick = menu_flick_chk(app, app.itemIdxSta, app.have_item_list_max - 1);
        if (flick == 0)
        {
        }
        else if (flick == 2)
        {
            menu_flick_set(app, 0, app.itemIdxSta, 1, 1);
        }
        else if (flick == 3)
        {
            menu_flick_set(app, app.have_item_list_max - 1, app.itemIdxSta, 1, 1);
        }

        if (flick == 0)
        {
            i = 0;
            if ((app.joyCnt & 1225L) == 0L && (app.joyTrg & _KEY_DIR_0) != 0L)
            {
                i = 1;
            }

            //決定ボタン
            if ((app.joyTrg & _KEY_DIR_SELECT) != 0L || (i != 0))
            {
                // For an int, genCnt >= 2 || genCnt == 1 is the same as genCnt >= 1. Main quests
                // allow the jump unless the current page is the last entry.
                if ((show_type == 0 && app.itemIdx != app.have_item_list_max - 1) || (show_type == 1 && (app.genCnt >= 2 || app.genCnt == 1)))
                {
                    quest_idx = get_quest_no_end_num(app, 0, app.itemIdx, 1);
                    if (quest_idx >= 0)
                    {
                        snd_req_sub(app, 9, 1);
                        tmp_quest_no = app.itemIdx;
                        tmp_quest_sta = app.itemIdxSta;
                        app.itemIdx = (short)quest_idx;
                        // With more than one entry, these branches always leave itemIdxSta equal
                        // to quest_idx. A higher or lower value is copied, and the < 1 case gives
                        // 0, which is quest_idx itself because quest_idx is at least 0. With one
                        // entry or none, itemIdxSta keeps its old value.
                        if (app.have_item_list_max > 1)
                        {
                            if (app.itemIdx > app.itemIdxSta)
                            {
                                app.itemIdxSta = app.itemIdx;
                            }
                            else if (app.itemIdx < app.itemIdxSta)
                            {
                                if (app.itemIdx < 1)
                                {
                                    app.itemIdxSta = 0;
                                }
                                else
                                {
                                    app.itemIdxSta = app.itemIdx;
                                }
                            }
                        }
                        // The target is stored in menu_flick_jump_idx, and a scroll with speed -1
                        // is started. The index and page are restored to their old values, so the
                        // visible page changes only when menu_flick_ctrl reports the scroll
                        // finished.
                        app.menu_flick_jump_idx = app.itemIdxSta;
                        app.menu_pos_add_x = 0;
                        app.menu_pos_spd_x = -1;

                        app.itemIdx = tmp_quest_no;
                        app.itemIdxSta = tmp_quest_sta;
                    }
                }
            }
            else if (app.have_item_list_max > 1)
            {
                //↑
                if ((app.joyCnt & (long)0x80L) != 0 || (app.joyTrg & _KEY_DIR_SC_UP) != 0)
                {
                    snd_req_sub(app, 8, 1);
                    // Moves back with speed +1 unless already on the first entry. On the first
                    // entry it wraps to the last one instead.
                    if (app.itemIdx > 0)
                    {
                        app.menu_pos_add_x = 0;
                        app.menu_pos_spd_x = 1;
                    }
                    else
                    {
                        menu_flick_set(app, app.have_item_list_max - 1, app.itemIdxSta, 1, 1);
                    }
                }
                //↓
                else if ((app.joyCnt & (long)0x40L) != 0 || (app.joyTrg & _KEY_DIR_SC_DN) != 0)
                {
                    snd_req_sub(app, 8, 1);
                    // Moves forward with speed -1 unless already on the last entry. On the last
                    // entry it wraps to index 0.
                    if (app.itemIdx < app.have_item_list_max - 1)
                    {
                        app.menu_pos_add_x = 0;
                        app.menu_pos_spd_x = -1;
                    }
                    else
                    {
                        menu_flick_set(app, 0, app.itemIdxSta, 1, 1);
                    }
                }
            }
        }

        flick = menu_flick_ctrl(app, ref app.itemIdxSta, 1);
        // A pending jump target takes priority and is cleared back to -1. Otherwise the selection
        // follows the page menu_flick_ctrl settled on.
        if (flick != 0)
        {
            if (app.menu_flick_jump_idx >= 0)
            {
                app.itemIdx = app.itemIdxSta = app.menu_flick_jump_idx;
                app.menu_flick_jump_idx = -1;
            }
            else
            {
                app.itemIdx = app.itemIdxSta;
            }
        }
    }
    /// <summary>
    /// Draws the page counter, then the quest on itemIdxSta and, while a scroll is running, a
    /// second page beside it. It then draws the jump button and the scroll arrows that
    /// menu_quest_ctrl reads as keys. An empty list shows only a message.
    /// </summary>
    private void menu_quest_draw(GameLib app)
    {
        int i, q_no, j, odr, idx;
        int menu_pos_y = 0x120;
        int ofx, ofy;
        int ww = 1;
        int jlp = 1;
        int dir = 1;
        string str;

        int show_type = app.show_quest;

        ofx = 0x20;
        ofy = 0x120;
        menu_title_draw(app, 0x58, 0xee);
        window_draw(app, 0x20, menu_pos_y, 0x268, 0x206, 1, 0, 100);

        //タイトル表示
        show_type = app.show_quest;
        if (app.have_item_list_max > 0)
        {
            if (app.show_quest == 0)
            {
                // Shows itemIdxSta + 1 over the list size, so page 0 of 4 reads 1/4. Both branches
                // draw the same thing.
                draw_kazu_ptn(app, app.itemIdxSta + 1, 1, 0x136, menu_pos_y + 0x1e6, 1, 0, 0, 0xffffff);
                draw_ptn(app, 0x188, 0x142, menu_pos_y + 0x1e6);
                draw_kazu_ptn(app, app.have_item_list_max, 1, 0x15a, menu_pos_y + 0x1e6, 1, 0, 0, 0xffffff);
            }
            else
            {
                draw_kazu_ptn(app, app.itemIdxSta + 1, 1, 0x136, menu_pos_y + 0x1e6, 1, 0, 0, 0xffffff);
                draw_ptn(app, 0x188, 0x142, menu_pos_y + 0x1e6);
                draw_kazu_ptn(app, app.have_item_list_max, 1, 0x15a, menu_pos_y + 0x1e6, 1, 0, 0, 0xffffff);
            }

            //説明文表示
            __setColor(app, 0xffffff);
            if (app.have_item_list_max > 1)
            {
                if (((show_type == 0) && (app.itemIdx != app.have_item_list_max - 1)) || ((show_type == 1) && ((app.genCnt >= 2) || (app.genCnt == 1))))
                {
                    if (japan)
                    {
                        // sys_save[149] also places the jump button: 0 puts it at x 568, the lower
                        // right, and 1 at x 0, the lower left. That is why the hint names a
                        // different corner for each value.
                        if (app.sys_save[149] == 0)
                        {
                            drawString_sub(app, "※右下のボタンで現在進行中の内容が呼び出せます", 0x140, menu_pos_y + 0x1aa, 9);
                        }
                        else
                        {
                            drawString_sub(app, "※左下のボタンで現在進行中の内容が呼び出せます", 0x140, menu_pos_y + 0x1aa, 9);
                        }
                    }
                    else
                    {
                        if (app.sys_save[149] == 0)
                        {
                            drawString_sub(app, "※Press lower right button to view current quest.", 0x140, menu_pos_y + 0x1aa, 9);
                        }
                        else
                        {
                            drawString_sub(app, "※Press lower left button to view current quest.", 0x140, menu_pos_y + 0x1aa, 9);
                        }
                    }

                }
            }

            // During a scroll, drawing is clipped to the window and two pages are drawn. ofx and
            // ofy are moved into the clip area's coordinates so that later offsets stay relative
            // to the window.
            if (app.menu_pos_add_x != 0)
            {
                req_flush(1);
                //描画クリップ用サイズの指定
                g2d_req_init(layer_zoom[cam_layer], (float)(0x20 + screen_ofx), (float)(menu_pos_y - screen_ofy), 0x268, 0x1f4, (float)0x134, (float)0xfa);
                clip_enable_flg = false;
                ofx -= 0x20 + screen_ofx;
                ofy -= menu_pos_y + screen_ofy;

                jlp = 2;
            }

            idx = app.itemIdxSta;
            q_no = app.have_item_list[idx];
            for (j = 0; j < jlp; j++)
            {
                // Page j is drawn shifted by the scroll offset plus j*dir*640. When the offset is
                // positive, dir is -1 and the second page is the previous entry at -640. Otherwise
                // it is the next entry at +640, or the jump target when one is pending.
                odr = ofx + app.menu_pos_add_x;
                if (j != 0 && app.menu_pos_add_x > 0)
                {
                    dir = -1;
                }
                if (app.menu_flick_jump_idx >= 0 && j > 0)
                {
                    idx = app.menu_flick_jump_idx;
                }
                else
                {
                    idx += (j * dir);
                }
                odr += 0x280 * (j * dir);
                q_no = app.have_item_list[idx];
                __setColor(app, 0xffb000);
                setShadowColor(app, 0);
                //クエスト名表示
                if (q_no < 9000 && app.scr_flg[400 + q_no] == 0)
                {
                    setFont(0, 0xa);
                }
                else
                {
                    __setColor(app, 0xffffff);
                    setFont(0, 0xa);
                    if (show_type == 1)
                    {
                        // Flag value 2 labels a sub quest as resolved, and value 3 as available to
                        // accept again. Other values add no label.
                        if (app.scr_flg[400 + q_no] == 2)
                        {
                            //解決済み
                            __setColor(app, 0xff432e);
                            setShadowColor(app, 0);
                            if (japan)
                                drawString_sub(app, "解決済み", odr + 420, ofy + 0x1e6, 9);
                            else
                                drawString_sub(app, "Resolved", odr + 420, ofy + 0x1e6, 9);
                            __setColor(app, 0xffffff);
                        }
                        else if (app.scr_flg[400 + q_no] == 3)
                        {
                            //期限切れ
                            __setColor(app, 0xff00);
                            setShadowColor(app, 0);
                            if (japan)
                                drawString_sub(app, "再受付可能", odr + 420, ofy + 0x1e6, 9);
                            else
                                drawString_sub(app, "Available", odr + 420, ofy + 0x1e6, 9);
                            __setColor(app, 0xffffff);
                        }
                    }
                    // Main quests show the name at ofy + 0x9a and every description line, 16 px
                    // apart. Sub quests show the name at the top, the first three description
                    // lines, then the client and location and two reward lines. The client and
                    // location appear only if the row has at least 5 entries, and the reward lines
                    // only if it has at least 8.
                    if (show_type == 0)
                    {
                        setFont(0, 0x12);
                        if (japan)
                        drawString_sub(app, get_pname_chg(app, quest_name_tbl[q_no]), odr + 0x134, ofy + 0x9a, 9);
                        else
                            drawString_sub(app, get_pname_chg(app, e_quest_name_tbl[q_no]), odr + 0x134, ofy + 0x9a, 9);
                        setFont(0, 0xa);
                        //説明文表示
                        if (japan)
                        {
                            int j_count = quest_setumei_tbl[q_no].Length;
                            for (i = 0; i < j_count; i++)
                            {
                                drawString_sub(app, get_quest_setumei_chg(app, quest_setumei_tbl[q_no][i]), odr + 0x134, ofy + 0xd2 + (i * 16), 9);
                            }
                        }
                        else
                        {
                            int j_count = e_quest_setumei_tbl[q_no].Length;
                            for (i = 0; i < j_count; i++)
                            {
                                drawString_sub(app, get_quest_setumei_chg(app, e_quest_setumei_tbl[q_no][i]), odr + 0x134, ofy + 0xd2 + (i * 16), 9);
                            }
                        }
                    }
                    else
                    {
                        setFont(0, 0x12);
                        if (japan)
                            drawString_sub(app, get_pname_chg(app, quest_name_tbl[q_no]), odr + 0x134, ofy + 0x14, 9);
                        else
                            drawString_sub(app, get_pname_chg(app, e_quest_name_tbl[q_no]), odr + 0x134, ofy + 0x14, 9);
                        setFont(0, 0xa);
                        //依頼者・受注場所
                        if (japan)
                        {
                            __setColor(app, 0xffff00);
                            drawString_sub(app, "■依頼主：", odr + 0x80, ofy + 0x5a, 8);
                            __setColor(app, 65535);
                            drawString_sub(app, "■場所　：", odr + 0x80, ofy + 0x5a + 0x10, 8);
                            __setColor(app, 0xffffff);
                        }
                        else
                        {
                            __setColor(app, 0xffff00);
                            drawString_sub(app, "■Client: ", odr + 0x80, ofy + 0x5a, 8);
                            __setColor(app, 65535);
                            drawString_sub(app, "■Location: ", odr + 0x80, ofy + 0x5a + 0x10, 8);
                            __setColor(app, 0xffffff);
                        }

                        for (i = 0; i < 3; i++)
                        {
                            if (japan)
                                drawString_sub(app, get_quest_setumei_chg(app, quest_setumei_tbl[q_no][i]), odr + 0x134, ofy + 0x98 + (0x10 * i), 9);
                            else
                                drawString_sub(app, get_quest_setumei_chg(app, e_quest_setumei_tbl[q_no][i]), odr + 0x134, ofy + 0x98 + (0x10 * i), 9);
                        }

                        //依頼者・受注場所
                        if (japan)
                        {
                            if (quest_setumei_tbl[q_no].Length >= 5)
                            {
                                drawString_sub(app, get_pname_chg(app, quest_setumei_tbl[q_no][3]), odr + 0x80 + KEY_ALL_WORK_IDX, ofy + 0x5a, 8);
                                drawString_sub(app, quest_setumei_tbl[q_no][4], odr + 0x80 + KEY_ALL_WORK_IDX, ofy + 0x5a + 0x10, 8);
                            }
                        }
                        else
                        {
                            if (e_quest_setumei_tbl[q_no].Length >= 5)
                            {
                                drawString_sub(app, get_pname_chg(app, e_quest_setumei_tbl[q_no][3]), odr + 0x80 + KEY_ALL_WORK_IDX, ofy + 0x5a, 8);
                                drawString_sub(app, e_quest_setumei_tbl[q_no][4], odr + 0x80 + KEY_ALL_WORK_IDX, ofy + 0x5a + 0x10, 8);
                            }
                        }
                        //依頼者・受注場所end

                        //排出アイテム表示
                        __setColor(app, 0xffb000);
                        if (japan)
                            drawString_sub(app, "------報酬------", odr + 0x134, ofy + 0xf2, 9);
                        else
                            drawString_sub(app, "------Reward------", odr + 0x134, ofy + 0xf2, 9);
                        if (japan)
                        {
                            if (quest_setumei_tbl[q_no].Length >= 8)
                            {
                                __setColor(app, 0xffffff);
                                for (i = 0; i < 2; i++)
                                {
                                    drawString_sub(app, get_quest_setumei_chg(app, quest_setumei_tbl[q_no][5 + i]), odr + 0x128, ofy + 0x142 + (0x10 * i) - 0xa, 9);
                                }
                            }
                        }
                        else
                        {
                            if (e_quest_setumei_tbl[q_no].Length >= 8)
                            {
                                __setColor(app, 0xffffff);
                                for (i = 0; i < 2; i++)
                                {
                                    drawString_sub(app, get_quest_setumei_chg(app, e_quest_setumei_tbl[q_no][5 + i]), odr + 0x128, ofy + 0x142 + (0x10 * i) - 0xa, 9);
                                }
                            }
                        }
                    }
                    __setColor(app, 0xffffff);
                    //依頼対象封底者表示
                    for (i = 0; i < sub_quest_mon_cnt.GetLength(0); i++)
                    {
                        if (q_no == sub_quest_mon_cnt[i, 0] && app.scr_flg[(int)sub_quest_mon_cnt[i, 1]] > 0)
                        {
                            int tmp_kill_cnt;
                            int chk_kill_cnt;
                            tmp_kill_cnt = sub_quest_mon_cnt[i, 2];
                            if (sub_quest_mon_cnt[i, 6] == 0)
                            {
                                chk_kill_cnt = app.scr_hensu[(int)sub_quest_mon_cnt[i, 3]];
                            }
                            else
                            {
                                chk_kill_cnt = app.scr_flg[(int)sub_quest_mon_cnt[i, 3]];
                            }
                            // Flag value 2 forces progress to equal the target, so the remaining
                            // count shows 0.
                            if (app.scr_flg[(int)sub_quest_mon_cnt[i, 1]] == 2)
                            {
                                chk_kill_cnt = tmp_kill_cnt;
                            }
                            if (japan)
                            str = string.Format("残り討伐数：{0}", get_str_large_num(app, tmp_kill_cnt - chk_kill_cnt, 1));
                            else
                                str = string.Format("Left to kill:  {0}", get_str_large_num(app, tmp_kill_cnt - chk_kill_cnt, 1));

                            drawString_sub(app, str, odr + 0x134, ofy + 0x142 + 0x3c, 9);
                            break;
                        }
                    }
                }
            }

            // Flushes the clipped draws and resets the clip, so the later buttons are not clipped.
            if (app.menu_pos_add_x != 0)
            {
                req_flush(1);
                g2d_req_init(layer_zoom[cam_layer]); //描画クリップ用サイズの指定解除
                clip_enable_flg = true;
            }

            if (app.have_item_list_max > 1)
            {
                drag_area_set(0, -screen_ofx, -screen_ofy, screen_width, screen_height, 0, 0, 0, 0, 0, 0, 0, 0);

                __setColor(app, 0xffffff);
                setShadowColor(app, 0);
                ww = 2;
                j = 0;

                if (app.sys_save[17] != 0 && app.selOptSta != 0)
                {
                    ww |= 16384;
                    j = 3;
                    __setColor(app, 16776960);
                }

                // The jump button is hidden while a scroll is running. Key 14 is registered at the
                // same rectangle as the window.
                if (app.menu_pos_add_x == 0)
                {
                    if ((show_type == 0) && (app.itemIdx != app.have_item_list_max - 1))
                    {
                        //→
                        window_draw(app, (1 - app.sys_save[149]) * 568, menu_pos_y + 476, 72, 76, ww, j, 100);
                        draw_ptn(app, 0x1ce, (1 - app.sys_save[149]) * 568 + 0x20, menu_pos_y + 476 + 14);
                        sys_key_req(14, (1 - app.sys_save[149]) * 568, menu_pos_y + 476, 72, 76, 1, 2);
                    }
                    else if (show_type == 1)
                    {
                        if ((app.genCnt >= 2) || (app.genCnt == 1))
                        {
                            //→
                            window_draw(app, (1 - app.sys_save[149]) * 568, menu_pos_y + 476, 72, 76, ww, j, 100);
                            draw_ptn(app, 0x1ce, (1 - app.sys_save[149]) * 568 + 0x20, menu_pos_y + 476 + 14);
                            sys_key_req(14, (1 - app.sys_save[149]) * 568, menu_pos_y + 476, 72, 76, 1, 2);
                        }
                    }
                }
            }

            if (app.have_item_list_max > 1)
            {
                // (sysTim / 4) % 4 cycles from 0 to 3, changing every 4 ticks, so the arrows bob 3
                // px. The left arrow moves from x 20 to 17 and the right one from 564 to 567.
                // Their hit areas feed the up and down keys that menu_quest_ctrl reads.
                draw_ptn_sub2(app, 244, 20 - ((app.sysTim / 4) % 4), menu_pos_y + 146 + 2 + 144, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
                sys_key_req(KEY_DIR_SC_UP, 0, menu_pos_y + 292 + 2, 84, 60, 1, 2);

                draw_ptn_sub2(app, 245, 564 + ((app.sysTim / 4) % 4), menu_pos_y + 146 + 2 + 144, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
                sys_key_req(KEY_DIR_SC_DN, 559, menu_pos_y + 292 + 2, 82, 60, 1, 2);
            }
        }
        else
        {
            // have_item_list_max of 0 skips the counter, the pages, the jump button and the
            // arrows, and shows only this message.
            __setColor(app, 0xffffff);
            if (japan)
                drawStringCenter("受注しているクエストがありません。", 0x140, menu_pos_y + 0xd2);
            else
                drawStringCenter("No subquests available.", 0x140, menu_pos_y + 0xd2);
        }
    }
    /// <summary>
    /// Restores the soft-key settings, clears genCnt and resets the menu title before kill_menu
    /// removes this layer.
    /// </summary>
    private void menu_quest_ret(GameLib app)
    {

        app.sftKeyChg = 3;
        app.sftKeyChg2 = 0;

        app.sub_cock_draw_cancel_flg = 0;

        app.genCnt = 0;

        if (japan)
            app.menu_title = "クエスト";
        else
            app.menu_title = "Subquest: ";
        kill_menu();
    }
    /// <summary>
    /// Searches rows 0 and 1 of quest_narabi_tbl, row 0 first, and returns the row that holds
    /// quest_no. A quest in neither row also returns 0, the same as one found in row 0.
    /// </summary>
    private int get_quest_type(GameLib app, int quest_no)
    {
        for (int i = 0; i < 2; i++)
        {
            for (int j = 0; j < quest_narabi_tbl[i].Length; j++)
            {
                if (quest_narabi_tbl[i][j] == quest_no)
                {
                    return i;
                }
            }
        }

        return 0;
    }
}
