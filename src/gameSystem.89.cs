/*
 * Draws the end-of-battle results screen and the layered battle backdrop, and moves their
 * animations forward as it draws. btl_draw_result reads party and reward state from app, draws a
 * row per party member, then runs the overlays chosen by the bits of app.result_phase: level-up,
 * element rank-up, learned skill, item spoils, metal bonus and mission reward. It also changes
 * game state as animations finish: counters in lvup_ani, lvup_cnt and btlaniTime step once per
 * call, and a finished level or rank is written back into scr_hensu and the battle stat arrays, so
 * animation speed follows how often it is called. btl_map_draw walks the layout row chosen by
 * app.btbg_kousei_tbl_idx, moving each layer between two positions over its frame count, and only
 * its mode 1 pass advances the shared per-layer frame counters.
 */
using UnityEngine;

public partial class gameSystem 
{
  // backdrop layouts: layer count, then 10 values per layer; layout 0 has no layers
  private short[][] bt_map_kousei_dat = {
    new short[] { 0 }
  };
  /// <summary>
  /// Name tables indexed by the element numbers gathered into zokuNo; the e_ table supplies the
  /// English text for the same index.
  /// </summary>
  private string[] zoku_name_tbl;
  private string[] e_zoku_name_tbl;
  
  //! バトルのリザルト表示
  private void btl_draw_result(gameSystem.GameLib app)
  {
    int chrNo;
    int color;
    int iconNum;
    int baseX;
    int baseY;
    int winOfsY;
    int zoku;
    string str;
    // Element slots for the rank-up pass; one array serves every party member, so a slot whose
    // stored value is -1 keeps the number left by an earlier member, or 0 if none has set it.
    int[] zokuNo = new int[4];
    // Bit 32 of sys_window_flg is cleared only in phase 47 and set in every other phase.
    if (app.gamPha != 47)
      this.shared_data.sys_window_flg |= 32;
    else
      this.shared_data.sys_window_flg &= -33;
    // The full-screen key area is registered only while no arena continue prompt is showing; with
    // the prompt up, input goes to the selection window drawn at the end.
    if (app.tougijyou_next_flg == 0)
      this.sys_key_req(14, -this.screen_ofx, -this.screen_ofy, this.screen_width, this.screen_height, 1, 2);
    int winX = 12;
    int winY = 196;
    int plyMax = (int) app.btl_ply_max;
    this.window_draw(app, 88, 146, 464, 58, 1, 0, 100);
    this.window_draw(app, 12, 196, 616, 518, 1, 0, 100);
    for (int line = 0; line < 5; ++line)
      this.draw_ptn_sub2f(app, 310, 18, 292 + line * 94, 604f / (float) this.get_ptn_width(app, 310), 1f, 0, 100, 100, 0, 0, 0, 0, 0, 0);
    this.setFont(0, 32);
    this.__setColor(app, 16777215);
    if (gameSystem.japan)
    {
      this.drawString_sub(app, "戦いに勝利しました！", 320, 158, 9);
    }
    else
    {
      this.drawString_sub(app, "Victory!", 320, 158, 9);
    }
    this.setFont(0, 24);
    if (gameSystem.japan)
    {
      this.__setColor(app, 16776192);
      this.drawString_sub(app, "獲得EXP", winX + 20 + 60, winY + 22, 8);
      this.drawString_sub(app, "お金", winX + 464 - 60, winY + 22, 8);
      this.drawString_sub(app, "ボーナス", winX + 20 + 60, winY + 62, 8);
    }
    else
    {
      this.__setColor(app, 16776192);
      this.drawString_sub(app, "EXP: ", winX + 20 + 60, winY + 22, 8);
      this.drawString_sub(app, "Gold: ", winX + 464 - 60, winY + 22, 8);
      this.drawString_sub(app, "Bonus: ", winX + 20 + 60, winY + 62, 8);
    }
    this.draw_kazu_ptn(app, (int) app.btl_get_exp, 1, winX + 224 + 60, winY + 24, 0, 0, 0, 16777215);
    this.draw_kazu_ptn(app, (int) app.btl_get_gold, 1, winX + 584 - 60, winY + 24, 0, 0, 0, 16777215);
    this.draw_kazu_ptn(app, (int) app.btl_get_exp_bonus, 1, winX + 224 + 60, winY + 64, 0, 0, 0, 16777215);
    this.draw_kazu_ptn(app, (int) app.btl_get_gold_bonus, 1, winX + 584 - 60, winY + 64, 0, 0, 0, 16777215);
    // This clip to the main window stays active for the whole method and is popped just before the
    // arena prompt; each overlay below pushes and pops its own full-screen clip inside it.
    this.setClipPush();
    this.setClip(winX, winY, 616, 518);
    for (int ply = 0; ply < plyMax; ++ply)
    {
      // Members with bit 524288 in btl_chr_flg get no row, though their row slot stays empty so
      // later members keep their place.
      if (((int) app.btl_chr_flg[ply] & 524288) == 0)
      {
        // scr_hensu[269 + ply] maps a party slot to a character number, which then indexes the
        // per-character blocks at 738 (level), 746 (two cells read by sint_get) and 3394 (job).
        chrNo = (int) app.scr_hensu[269 + ply];
        baseX = winX;
        // Rows are 94 px apart: slot 2 starts at 196 + 100 + 188 = 484.
        baseY = winY + 100 + ply * 94;
        this.setFont(0, 24);
        this.draw_ptn(app, 577 + chrNo, baseX + 30, baseY + 12 + 6);
        // Status icons are centred on x = baseX + 296: with 3 icons the start is 296 - 33, and
        // they sit at 263, 285 and 307.
        iconNum = this.st_icon_draw_num_get(app, (int) app.btl_chr_stat[ply] & 17920, 1);
        int listLen = this.stat_darw_list.Length;
        int drawnIcons = 0;
        // Only statuses in mask 17920 that also appear in stat_darw_list are drawn, in list order,
        // using the icon at the same list index.
        for (int listIdx = 0; listIdx < listLen; ++listIdx)
        {
          if (((int) app.btl_chr_stat[ply] & 17920 & (int) this.stat_darw_list[listIdx]) != 0)
          {
            this.draw_ptn_sub(app, (int) this.stat_darw_icon_tbl[listIdx], baseX + 296 - iconNum * 11 + drawnIcons * 22, baseY + 16, 100, 100, 0);
            ++drawnIcons;
          }
        }
        this.__setColor(app, 16777215);
        this.draw_ptn(app, 254, baseX + 244, baseY + 74);
        this.draw_kazu_ptn(app, this.sint_get(app, app.scr_hensu, 746 + chrNo * 2), 1, baseX + 406, baseY + 72, 0, 0, 0, 16777215);
        this.draw_ptn(app, 369, baseX + 116, baseY + 74);
        // The level is stored zero-based and shown plus one.
        this.draw_kazu_ptn(app, (int) app.scr_hensu[738 + chrNo] + 1, 1, baseX + 170, baseY + 72, 0, 0, 0, 16777215);
        this.setFont(0, 24);
        this.setHutiColor(app, 0);
        this.setShadowColor(app, 0);
        color = 16768512;
        if ((int) app.btl_chr_hp[ply] <= 0)
          color = 9737364;
        this.__setColor(app, color);
        this.draw_ptn(app, 96, baseX + 116, baseY + 46);
        this.draw_ptn(app, 97, baseX + 296 + 8, baseY + 46);
        this.__setColor(app, 16777215);
        this.drawString_sub(app, this.get_chr_name(app, chrNo), baseX + 116, baseY + 14, 8);
        if ((int) app.btl_chr_hp[ply] <= 0)
        {
          color = 9737364;
        }
        else
        {
          // The HP number switches colour below one fifth of max, by integer division: max 250
          // gives 50, so HP 49 is flagged and HP 50 is not.
          int hpWarn = (int) app.btl_chr_hp_max[ply] / 5;
          color = (int) app.btl_chr_hp[ply] >= hpWarn ? 16777215 : 16728878;
        }
        this.__setColor(app, color);
        this.draw_kazu_ptn(app, (int) app.btl_chr_hp[ply], 1, baseX + 190 + 4, baseY + 44, 0, 12, -1, color);
        this.draw_ptn(app, 352, baseX + 190 + 12 + 7, baseY + 44);
        this.draw_kazu_ptn(app, (int) app.btl_chr_hp_max[ply], 1, baseX + 266 + 5, baseY + 44, 0, 12, 0, 16777215);
        this.draw_kazu_ptn(app, (int) app.btl_chr_sp[ply], 1, baseX + 370 + 8, baseY + 44, 0, 0, 0, 16777215);
        this.__setColor(app, 16777215);
        this.drawString_sub(app, this.get_ply_job(app, chrNo, -1, 0), baseX + 512, baseY + 42, 9);
        this.draw_ptn(app, 101, baseX + 476, baseY + 74);
        // A stored job value of 0 or 1 shows a dash pattern in place of a job level.
        if ((int) app.scr_hensu[3394 + chrNo] == 0 || (int) app.scr_hensu[3394 + chrNo] == 1)
        {
          this.minus_draw_ptn(app, baseX + 528, baseY + 72 + 4, 2, 12);
        }
        else
        {
          this.draw_kazu_ptn(app, this.get_ply_job_lv(app, chrNo, (int) app.scr_hensu[3394 + chrNo], 1), 1, baseX + 528, baseY + 72, 0, 0, 0, 16777215);
        }
        this.set_font_type2(20);
        // Bit 64 means a level-up was already applied in this result, so its banner is drawn at
        // rest here rather than sliding; the cap bit in btl_lv_up_max_flg switches the text to the
        // EP message.
        if (((int) app.btl_chr_flg[ply] & 64) != 0)
        {
          this.window_draw(app, baseX + 226, baseY + 68, 384, 34, 8, 0, 100);
          this.__setColor(app, 16777215);
          if (gameSystem.japan)
          {
            if (((int) app.btl_lv_up_max_flg & 1 << ply) != 0)
            {
              this._drawString("マナを入手！", baseX + 226 + 24, baseY + 68 + 6);
            }
            else
            {
              this._drawString("レベルアップ！", baseX + 226 + 24, baseY + 68 + 6);
            }
          }
          else if (((int) app.btl_lv_up_max_flg & 1 << ply) != 0)
          {
            this._drawString("EP earned!", baseX + 226 + 24, baseY + 68 + 6);
          }
          else
          {
            this._drawString("Level up!", baseX + 226 + 24, baseY + 68 + 6);
          }
        }
        this.setFont(0, 24);
        // Bit 1024 is set by the skill pass once its slide reaches frame 8; from then on the row
        // shows the learned skill in a fixed box.
        if (((int) app.btl_chr_flg[ply] & 1024) != 0)
        {
          this.setFont(0, 22);
          str = string.Empty;
          // Once the slide has finished the current table entry is shown; before that the previous
          // entry is shown, if the index is above 0.
          if ((int) app.lvup_ani[0][ply] >= 8)
          {
            if (gameSystem.japan)
              str = string.Format("{0}を習得！", (object) gameSystem.skill_name_tbl[(int) app.btl_get_skill[ply][(int) app.get_skill_tbl_idx[ply]] - 1]);
            else
              str = string.Format("{0} learned!", (object) gameSystem.e_skill_name_tbl[(int) app.btl_get_skill[ply][(int) app.get_skill_tbl_idx[ply]] - 1]);
            this.window_draw(app, baseX + 190, baseY + 46, 348, 46, 1, 3, 100);
            this.__setColor(app, 16776960);
            this.drawString_sub(app, str, baseX + 190 + 20, baseY + 46 + 10, 0);
          }
          else if ((int) app.get_skill_tbl_idx[ply] - 1 != -1)
          {
            if (gameSystem.japan)
              str = string.Format("{0}を習得！", (object) gameSystem.skill_name_tbl[(int) app.btl_get_skill[ply][(int) app.get_skill_tbl_idx[ply] - 1] - 1]);
            else
              str = string.Format("{0} learned!", (object) gameSystem.e_skill_name_tbl[(int) app.btl_get_skill[ply][(int) app.get_skill_tbl_idx[ply] - 1] - 1]);
            this.window_draw(app, baseX + 190, baseY + 46, 348, 46, 1, 3, 100);
            this.__setColor(app, 16776960);
            this.drawString_sub(app, str, baseX + 190 + 20, baseY + 46 + 10, 0);
          }
          this.setFont(0, 24);
        }
        // The level-up slide runs only while result_phase bit 1 is clear and a level is still
        // pending; the box starts 384 px right of its resting x and moves 43 px left per call.
        if (((int) app.result_phase & 1) == 0 && (int) app.lvup_cnt[0][ply] > 0)
        {
          if (((int) app.btl_chr_flg[ply] & 64) == 0)
          {
            this.window_draw(app, baseX + 226 + 384 - (int) app.lvup_ani[0][ply] * 43, baseY + 68, 384, 34, 8, 0, 100);
            this.__setColor(app, 16777215);
            if (gameSystem.japan)
            {
              // A stored level of 98, shown as 99, gets the EP text in place of the level text.
              if ((int) app.scr_hensu[738 + chrNo] == 98)
              {
                this._drawString("マナを入手！", baseX + 226 + 24 + 384 - (int) app.lvup_ani[0][ply] * 43, baseY + 68 + 6);
              }
              else
              {
                this._drawString("レベルアップ！", baseX + 226 + 24 + 384 - (int) app.lvup_ani[0][ply] * 43, baseY + 68 + 6);
              }
            }
            else if ((int) app.scr_hensu[738 + chrNo] == 98)
            {
              this._drawString("EP earned!", baseX + 226 + 24 + 384 - (int) app.lvup_ani[0][ply] * 43, baseY + 68 + 6);
            }
            else
            {
              this._drawString("Level up!", baseX + 226 + 24 + 384 - (int) app.lvup_ani[0][ply] * 43, baseY + 68 + 6);
            }
          }
          // The counter goes 0 to 9, so each pending level takes nine calls, and its change is
          // applied on the ninth.
          ++app.lvup_ani[0][ply];
          if ((int) app.lvup_ani[0][ply] > 8)
          {
            --app.lvup_cnt[0][ply];
            app.lvup_ani[0][ply] = (sbyte) 0;
            app.btl_chr_flg[ply] |= 64U;
            // Levels are taken one at a time: the stored level rises by one, and on reaching 99
            // the player's cap bit is set and the rise is undone, so the stored level stays at 98.
            ++app.scr_hensu[738 + chrNo];
            if ((int) app.scr_hensu[738 + chrNo] >= 99)
            {
              app.btl_lv_up_max_flg |= (short) (1 << ply);
              --app.scr_hensu[738 + chrNo];
            }
            // The stats below are read after bskill_master_chk and lvup_dat_set, so they reflect
            // whatever those calls wrote into scr_hensu for this level.
            this.bskill_master_chk(app, ply, 0);
            this.lvup_dat_set(app, chrNo, 1);
            // Current HP and SP are written to both the live and the _write copies, so the two
            // agree after a level-up.
            app.btl_chr_hp[ply] = app.btl_chr_hp_write[ply] = this.sint_get2(app, app.scr_hensu, 394 + chrNo, 1115 + chrNo);
            app.btl_chr_sp[ply] = app.btl_chr_sp_write[ply] = app.scr_hensu[410 + chrNo];
            app.btl_chr_hp_max[ply] = this.chr_para_get(app, chrNo, 8);
            // Max SP is the sum of three per-character entries, while max HP comes from
            // chr_para_get.
            app.btl_chr_sp_max[ply] = app.scr_hensu[418 + chrNo] + app.scr_hensu[554 + chrNo] + app.scr_hensu[730 + chrNo];
          }
        }
      }
    }
    this.str_canvas_flush();
    // Rank-up pass for living members other than character 1; each member has four element slots,
    // and a slot animates only while the other three counters are 0, so at most one slot per
    // member moves at a time and lower slots start first.
    if (((int) app.result_phase & 1) != 0)
    {
      for (int ply = 0; ply < (int) app.btl_ply_max; ++ply)
      {
        chrNo = (int) app.scr_hensu[269 + ply];
        if ((int) app.btl_chr_hp[ply] > 0 && chrNo != 1)
        {
          baseX = 70;
          // This pass uses its own layout, with rows 115 px apart from y = 77.
          baseY = 77 + ply * 115;
          if ((int) app.scr_hensu[864 + chrNo * 4] != -1)
            zokuNo[0] = (int) app.scr_hensu[864 + chrNo * 4];
          if ((int) app.scr_hensu[865 + chrNo * 4] != -1)
            zokuNo[1] = (int) app.scr_hensu[865 + chrNo * 4];
          if ((int) app.scr_hensu[866 + chrNo * 4] != -1)
            zokuNo[2] = (int) app.scr_hensu[866 + chrNo * 4];
          if ((int) app.scr_hensu[867 + chrNo * 4] != -1)
            zokuNo[3] = (int) app.scr_hensu[867 + chrNo * 4];
          winOfsY = 0;
          if (((int) app.btl_chr_flg[ply] & 64) != 0)
            winOfsY = -50;
          if ((int) app.lvup_cnt[0][ply] > 0 && (int) app.lvup_ani[1][ply] == 0 && (int) app.lvup_ani[2][ply] == 0 && (int) app.lvup_ani[3][ply] == 0)
          {
            // The box slides right 8 px per call from just left of baseX, and the change is
            // applied on the ninth call.
            this.window_draw(app, baseX - 62 + (int) app.lvup_ani[0][ply] * 8, baseY + 62 + winOfsY, 262, 50, 1, 3, 100);
            this.__setColor(app, 16777215);
            if (gameSystem.japan)
            {
              this._drawString(this.zoku_name_tbl[zokuNo[0]] + "ランクＵＰ！", baseX + 20 - 64 + (int) app.lvup_ani[0][ply] * 8, baseY + 62 + 14 + winOfsY);
            }
            else
            {
              this._drawString(this.e_zoku_name_tbl[zokuNo[0]] + " rank up!", baseX + 20 - 64 + (int) app.lvup_ani[0][ply] * 8, baseY + 62 + 14 + winOfsY);
            }
            ++app.lvup_ani[0][ply];
            if ((int) app.lvup_ani[0][ply] > 8)
            {
              zoku = zokuNo[0];
              --app.lvup_cnt[0][ply];
              app.lvup_ani[0][ply] = (sbyte) 0;
              // Each slot's finish sets one bit from 128, 256, 512 and 4096 and clears the other
              // three: 4864 is 4096 + 512 + 256, so after slot 0 only 128 remains of the four.
              app.btl_chr_flg[ply] &= ~4864U;
              app.btl_chr_flg[ply] |= 128U;
              // Element ranks sit at 896 + chrNo + zoku * 8, eight characters per element block;
              // magic_master_chk runs after the rank is raised.
              app.scr_hensu[896 + chrNo + zoku * 8] += (short) 1;
              this.magic_master_chk(app, ply, zoku);
            }
          }
          else if ((int) app.lvup_cnt[1][ply] > 0 && (int) app.lvup_ani[0][ply] == 0 && (int) app.lvup_ani[2][ply] == 0 && (int) app.lvup_ani[3][ply] == 0)
          {
            this.window_draw(app, baseX - 64 + (int) app.lvup_ani[1][ply] * 8, baseY + 62 + winOfsY, 262, 50, 1, 3, 100);
            this.__setColor(app, 16777215);
            if (gameSystem.japan)
            {
              this._drawString(this.zoku_name_tbl[zokuNo[1]] + "ランクＵＰ！", baseX + 20 - 64 + (int) app.lvup_ani[1][ply] * 8, baseY + 62 + 14 + winOfsY);
            }
            else
            {
              this._drawString(this.e_zoku_name_tbl[zokuNo[1]] + " rank up!", baseX + 20 - 64 + (int) app.lvup_ani[1][ply] * 8, baseY + 62 + 14 + winOfsY);
            }
            ++app.lvup_ani[1][ply];
            if ((int) app.lvup_ani[1][ply] > 8)
            {
              zoku = zokuNo[1];
              --app.lvup_cnt[1][ply];
              app.lvup_ani[1][ply] = (sbyte) 0;
              app.btl_chr_flg[ply] &= ~4736U;
              app.btl_chr_flg[ply] |= 256U;
              app.scr_hensu[896 + chrNo + zoku * 8] += (short) 1;
              this.magic_master_chk(app, ply, zoku);
            }
          }
          else if ((int) app.lvup_cnt[2][ply] > 0 && (int) app.lvup_ani[0][ply] == 0 && (int) app.lvup_ani[1][ply] == 0 && (int) app.lvup_ani[3][ply] == 0)
          {
            this.window_draw(app, baseX - 64 + (int) app.lvup_ani[2][ply] * 8, baseY + 62 + winOfsY, 262, 50, 1, 3, 100);
            this.__setColor(app, 16777215);
            if (gameSystem.japan)
            {
              this._drawString(this.zoku_name_tbl[zokuNo[2]] + "ランクＵＰ！", baseX + 20 - 64 + (int) app.lvup_ani[2][ply] * 8, baseY + 62 + 14 + winOfsY);
            }
            else
            {
              this._drawString(this.e_zoku_name_tbl[zokuNo[2]] + " rank up!", baseX + 20 - 64 + (int) app.lvup_ani[2][ply] * 8, baseY + 62 + 14 + winOfsY);
            }
            ++app.lvup_ani[2][ply];
            if ((int) app.lvup_ani[2][ply] > 8)
            {
              zoku = zokuNo[2];
              --app.lvup_cnt[2][ply];
              app.lvup_ani[2][ply] = (sbyte) 0;
              app.btl_chr_flg[ply] &= ~4480U;
              app.btl_chr_flg[ply] |= 512U;
              app.scr_hensu[896 + chrNo + zoku * 8] += (short) 1;
              this.magic_master_chk(app, ply, zoku);
            }
          }
          else if ((int) app.lvup_cnt[3][ply] > 0 && (int) app.lvup_ani[0][ply] == 0 && (int) app.lvup_ani[1][ply] == 0 && (int) app.lvup_ani[2][ply] == 0)
          {
            this.window_draw(app, baseX - 64 + (int) app.lvup_ani[3][ply] * 8, baseY + 62 + winOfsY, 262, 50, 1, 3, 100);
            this.__setColor(app, 16777215);
            if (gameSystem.japan)
            {
              this._drawString(this.zoku_name_tbl[zokuNo[3]] + "ランクＵＰ！", baseX + 20 - 64 + (int) app.lvup_ani[3][ply] * 8, baseY + 62 + 14 + winOfsY);
            }
            else
            {
              this._drawString(this.e_zoku_name_tbl[zokuNo[3]] + " rank up!", baseX + 20 - 64 + (int) app.lvup_ani[3][ply] * 8, baseY + 62 + 14 + winOfsY);
            }
            ++app.lvup_ani[3][ply];
            if ((int) app.lvup_ani[3][ply] > 8)
            {
              zoku = zokuNo[3];
              --app.lvup_cnt[3][ply];
              app.lvup_ani[3][ply] = (sbyte) 0;
              app.btl_chr_flg[ply] &= ~896U;
              app.btl_chr_flg[ply] |= 4096U;
              app.scr_hensu[896 + chrNo + zoku * 8] += (short) 1;
              this.magic_master_chk(app, ply, zoku);
            }
          }
        }
      }
    }
    // Skill pass: runs for living members whose table index is still below now_get_skill_max.
    if (((int) app.result_phase & 4) != 0)
    {
      this.set_font_type2(22);
      for (int ply = 0; ply < (int) app.btl_ply_max; ++ply)
      {
        if ((int) app.btl_chr_hp[ply] > 0 && (int) app.get_skill_tbl_idx[ply] < this.now_get_skill_max(app, ply))
        {
          baseX = 31;
          baseY = 168 + ply * 100;
          // An entry of -1 draws nothing, but the counter still runs, so an empty entry still
          // reaches the done state below.
          if ((int) app.btl_get_skill[ply][(int) app.get_skill_tbl_idx[ply]] != -1 && (int) app.lvup_ani[0][ply] < 8)
          {
            if (gameSystem.japan)
              str = string.Format("{0}を習得！", (object) gameSystem.skill_name_tbl[(int) app.btl_get_skill[ply][(int) app.get_skill_tbl_idx[ply]] - 1]);
            else
              str = string.Format("{0} learned!", (object) gameSystem.e_skill_name_tbl[(int) app.btl_get_skill[ply][(int) app.get_skill_tbl_idx[ply]] - 1]);
            // The box slides in from baseX + 538, 44 px left per call, over frames 0 to 7.
            this.window_draw(app, baseX + 538 - (int) app.lvup_ani[0][ply] * 44, baseY + 46, 348, 46, 1, 3, 100);
            this.__setColor(app, 16776960);
            this.drawString_sub(app, str, baseX + 538 + 20 - (int) app.lvup_ani[0][ply] * 44, baseY + 46 + 10, 0);
          }
          ++app.lvup_ani[0][ply];
          // The counter is held at 8; bit 1024 and the reset of lvup_ani[1] happen only on the
          // call that first reaches 8. The rows were drawn earlier in the same call, so the fixed
          // box appears from the next call.
          if ((int) app.lvup_ani[0][ply] >= 8)
          {
            if ((int) app.lvup_ani[0][ply] == 8)
            {
              app.lvup_ani[1][ply] = (sbyte) 0;
              app.btl_chr_flg[ply] |= 1024U;
            }
            app.lvup_ani[0][ply] = (sbyte) 8;
          }
        }
      }
      this.setFont(0, 24);
    }
    // Spoils overlay: needs result_phase bit 2 and at least one item, and draws over the whole
    // screen, not just the result window.
    if (((int) app.result_phase & 2) != 0 && (int) app.get_item_cnt > 0)
    {
      this.setClipPush();
      this.setClip(-this.screen_ofx, -this.screen_ofy, this.screen_width, this.screen_height);
      int itemLines = 0;
      int itemOfsY = 40;
      // The spoils stay hidden and btlaniTime stays still while a battle effect is playing, that
      // is, while battle_efe_idx names a slot whose effect number is not -1.
      if (app.battle_efe_idx == (short) -1 || (int) this.shared_data.efe_buff_data_efe_no[(int) app.battle_efe_idx] == -1)
      {
        // Long lists start higher: more than 7 items lift the block to -120, 6 or 7 items to -40,
        // and shorter lists drop it to +40.
        if ((int) app.get_item_cnt > 7)
          itemOfsY = -120;
        else if ((int) app.get_item_cnt > 5)
          itemOfsY = -40;
        if ((int) app.btlaniTime != 0)
        {
          this.fillRectRGB(0, 0, 640, 960, 2130706432, 0, 1);
          // The window opens over four calls: for 3 drawn lines itemLines is 2 and shrinkStep is
          // (50 + 72) / 4 = 30, so the height goes 52, 82, 112, 142 as btlaniTime goes 1 to 4.
          itemLines = this.get_item_draw_height(app) - 1;
          int shrinkStep = (50 + itemLines * 36) / 4;
          this.window_draw(app, 0, 338 + itemOfsY, 640, 70 + itemLines * 36 - shrinkStep * (4 - (int) app.btlaniTime), 1, 0, 100);
          this.set_font_type2(32);
          this.__setColor(app, 16776960);
          if (gameSystem.japan)
          {
            this.drawStringCenter("獲得アイテム", 320, 356 + itemOfsY);
          }
          else
          {
            this.drawStringCenter("Battle Spoils: ", 320, 356 + itemOfsY);
          }
        }
        // Item names appear only when the window is fully open, at btlaniTime 4.
        if ((int) app.btlaniTime == 4)
        {
          int line = 0;
          string itemName = string.Empty;
          this.set_font_type2(24);
          this.__setColor(app, 16777215);
          for (int item = 0; item < (int) app.get_item_cnt; ++item)
          {
            // Ids below 481 are plain items; higher ids describe a growth plate through
            // getWepSetIdx, where bit 32768 marks a plate that could not be carried and the low 15
            // bits pick the board.
            if ((int) app.getItem[item] < 481)
            {
              if (gameSystem.japan)
                itemName = gameSystem.item_nam_tbl[(int) app.getItem[item]];
              else
                itemName = gameSystem.e_item_nam_tbl[(int) app.getItem[item]];
            }
            else if (((int) app.getWepSetIdx[item] & 32768) == 0)
            {
              try
              {
                if (gameSystem.japan)
                {
                  itemName = this.GetBoardName((int) app.getWepSetIdx[item]) + "の成長盤";
                }
                else
                {
                  itemName = this.GetBoardName((int) app.getWepSetIdx[item]) + " Plate";
                }
              }
              catch (System.Exception)
              {
                if (gameSystem.japan)
                  itemName = gameSystem.item_nam_tbl[0];
                else
                  itemName = gameSystem.e_item_nam_tbl[0];
              }
            }
            else
            {
              try
              {
                if (gameSystem.japan)
                {
                  itemName = this.GetBoardName((int) app.getWepSetIdx[item] & 32767) + "の成長盤は持ちきれない";
                }
                else
                {
                  itemName = this.GetBoardName((int) app.getWepSetIdx[item] & 32767) + " Plates exceeded.";
                }
              }
              catch (System.Exception)
              {
                if (gameSystem.japan)
                  itemName = gameSystem.item_nam_tbl[0];
                else
                  itemName = gameSystem.e_item_nam_tbl[0];
              }
            }
            // Ids 100 to 199 go through _code_drawString2, and all others are centred with
            // drawStringCenter; lines are 32 px apart.
            if ((int) app.getItem[item] < 100 || (int) app.getItem[item] >= 200)
            {
              this.drawStringCenter(itemName, 320, 402 + (line << 5) + itemOfsY);
            }
            else
            {
              this._code_drawString2(app, itemName, 320, 402 + (line << 5) + itemOfsY, 0, 2, 0);
            }
            ++line;
          }
        }
        ++app.btlaniTime;
        if ((int) app.btlaniTime > 4)
          app.btlaniTime = (sbyte) 4;
      }
      this.setClipPop();
    }
    // Metal bonus popup: the window grows from the centre point (320, 410) by 20% per call, from
    // 128x28 at btlaniTime 1 to 640x144 at 5, and the text appears only at 5.
    if (((int) app.result_phase & 512) != 0)
    {
      this.setClipPush();
      this.setClip(-this.screen_ofx, -this.screen_ofy, this.screen_width, this.screen_height);
      this.fillRectRGB(0, 0, 640, 960, 2130706432, 0, 1);
      if ((int) app.btlaniTime != 0)
      {
        this.window_draw(app, 320 - 320 * (int) app.btlaniTime * 20 / 100, 410 - 72 * (int) app.btlaniTime * 20 / 100, 640 * (int) app.btlaniTime * 20 / 100, 144 * (int) app.btlaniTime * 20 / 100, 1, 0, 100);
      }
      if ((int) app.btlaniTime == 5)
      {
        this.__setColor(app, 16777215);
        if (gameSystem.japan)
        {
          this.drawString_sub(app, "--メタルモンスター討伐ボーナス--", 320, 364, 9);
        }
        else
        {
          this.drawString_sub(app, "--Metal Monster - Extermination Bonus--", 320, 364, 9);
        }
        // The bonus is shown as a positive number even when stored negative.
        int metalBonus = (int) app.btl_metal_bonus;
        if ((int) app.btl_metal_bonus < 0)
          metalBonus *= -1;
        if (gameSystem.japan)
        {
          this.drawString_sub(app, string.Format("{0}マナ取得", (object) metalBonus), 320, 406, 9);
        }
        else
        {
          this.drawString_sub(app, string.Format("{0} EP earned!", (object) metalBonus), 320, 406, 9);
        }
      }
      ++app.btlaniTime;
      if ((int) app.btlaniTime > 5)
        app.btlaniTime = (sbyte) 5;
      this.setClipPop();
    }
    // Mission reward popup, with the same grow-in as the metal bonus.
    if (((int) app.result_phase & 256) != 0)
    {
      this.setClipPush();
      this.setClip(-this.screen_ofx, -this.screen_ofy, this.screen_width, this.screen_height);
      this.fillRectRGB(0, 0, 640, 960, 2130706432, 0, 1);
      if ((int) app.btlaniTime != 0)
      {
        this.window_draw(app, 320 - 320 * (int) app.btlaniTime * 20 / 100, 410 - 72 * (int) app.btlaniTime * 20 / 100, 640 * (int) app.btlaniTime * 20 / 100, 144 * (int) app.btlaniTime * 20 / 100, 1, 0, 100);
      }
      if ((int) app.btlaniTime == 5)
      {
        int missionType = (int) app.btl_mission_type;
        int missionSub = 0;
        // A sub index of -1 falls back to column 0, and any out-of-range lookup is caught and
        // shown as 1.
        if ((int) app.btl_mission_sub_idx != -1)
          missionSub = (int) app.btl_mission_sub_idx;
        this.__setColor(app, 16777215);
        if (gameSystem.japan)
        {
          this.drawString_sub(app, "--ミッション報酬--", 320, 364, 9);
          try
          {
            this.drawString_sub(app, string.Format("{0}マナ取得", (object) this.btl_mission_point[missionType][missionSub]), 320, 406, 9);
          }
          catch (System.Exception)
          {
            this.drawString_sub(app, string.Format("{0}マナ取得", (object) 1), 320, 406, 9);
          }
        }
        else
        {
          this.drawString_sub(app, "--Mission Reward--", 320, 364, 9);
          try
          {
            this.drawString_sub(app, string.Format("{0} EP earned!", (object) this.btl_mission_point[missionType][missionSub]), 320, 406, 9);
          }
          catch (System.Exception)
          {
            this.drawString_sub(app, string.Format("{0} EP earned!", (object) 1), 320, 406, 9);
          }
        }
      }
      ++app.btlaniTime;
      if ((int) app.btlaniTime > 5)
        app.btlaniTime = (sbyte) 5;
      this.setClipPop();
    }
    // Pops the result-window clip pushed before the party rows.
    this.setClipPop();
    // Arena continue prompt: dims the screen and draws the two-answer selection from table entry
    // 58 with the current choice app.selAsk.
    if ((int) app.tougijyou_next_flg == 1)
    {
      this.fillRectRGB(0, 0, 640, 960, 2130706432, 0, 1);
      if (gameSystem.japan)
      {
        this.sel_window_draw(app, 8, 205, this.menu_sel_str_tbl[58], this.menu_sel_ans_str_tbl[58], 2, (int) app.selAsk, 14, 0, 0);
      }
      else
      {
        this.sel_window_draw(app, 8, 205, this.e_menu_sel_str_tbl[58], this.e_menu_sel_ans_str_tbl[58], 2, (int) app.selAsk, 14, 0, 0);
      }
    }
    this.shared_data.draw_counter = 0;
  }
  
  //! バトルのマップ表示
  private void btl_map_draw(gameSystem.GameLib app, int ofs_x, int ab_col, int mode)
  {
    int posX;
    int posY;
    int ptnNo;
    float stepX;
    float stepY;
    // Strong shake: (time / 2) & 3 gives an 8-tick cycle of two ticks at +5, two at rest, two at
    // -5 and two at rest. The weak shake, used only when the strong one is off, swaps between +1
    // and -1 every two ticks.
    if (this.cam_shake_flg)
    {
      switch (this.cam_shake_time / 2 & 3)
      {
        case 0:
          ofs_x += 5;
          break;
        case 2:
          ofs_x -= 5;
          break;
      }
    }
    else if (this.cam_shake_time2 != 0)
    {
      switch (this.cam_shake_time2 & 2)
      {
        case 0:
          ofs_x += 1;
          break;
        case 2:
          --ofs_x;
          break;
      }
    }
    int baseOfs = 0;
    // Each layer takes 10 values from 1 + layer * 10: frame count (its sign picks the pass),
    // pattern, start x and y, end x and y, repeat count, pattern count and wait. Index 0 holds the
    // layer count, so a layout with 0 layers draws nothing.
    for (int layer = 0; layer < (int) this.bt_map_kousei_dat[(int) app.btbg_kousei_tbl_idx][0]; ++layer)
    {
      int frameMax = (int) Mathf.Abs((float) this.bt_map_kousei_dat[(int) app.btbg_kousei_tbl_idx][1 + layer * 10]);
      // Layers with a non-negative frame count are drawn only in mode 0, and negative ones only in
      // mode 1.
      if (mode == 0 && (int) this.bt_map_kousei_dat[(int) app.btbg_kousei_tbl_idx][1 + layer * 10] >= 0 || mode == 1 && (int) this.bt_map_kousei_dat[(int) app.btbg_kousei_tbl_idx][1 + layer * 10] < 0)
      {
        // From frame frameMax - 1 onward the layer rests at its end point; a frame count of 0
        // always takes this branch, so the division below never sees 0.
        if ((int) app.btbg_act_koma[layer] >= frameMax - 1)
        {
          posX = (int) this.bt_map_kousei_dat[(int) app.btbg_kousei_tbl_idx][1 + layer * 10 + 4];
          posY = (int) this.bt_map_kousei_dat[(int) app.btbg_kousei_tbl_idx][1 + layer * 10 + 5];
        }
        else
        {
          // Linear move: start x 0, end x 100 and 10 frames give a step of 10, so frame 3 is drawn
          // at x 30.
          stepX = (float) ((int) this.bt_map_kousei_dat[(int) app.btbg_kousei_tbl_idx][1 + layer * 10 + 4] - (int) this.bt_map_kousei_dat[(int) app.btbg_kousei_tbl_idx][1 + layer * 10 + 2]) / (float) frameMax;
          stepY = (float) ((int) this.bt_map_kousei_dat[(int) app.btbg_kousei_tbl_idx][1 + layer * 10 + 5] - (int) this.bt_map_kousei_dat[(int) app.btbg_kousei_tbl_idx][1 + layer * 10 + 3]) / (float) frameMax;
          posX = (int) this.bt_map_kousei_dat[(int) app.btbg_kousei_tbl_idx][1 + layer * 10 + 2] + (int) (stepX * (float) app.btbg_act_koma[layer]);
          posY = (int) this.bt_map_kousei_dat[(int) app.btbg_kousei_tbl_idx][1 + layer * 10 + 3] + (int) (stepY * (float) app.btbg_act_koma[layer]);
        }
        // A wait of 0 means a single pattern; otherwise the pattern advances every wait frames and
        // wraps at the pattern count, so wait 2, count 3 and frame 7 give 7 / 2 % 3 = 0.
        if ((int) this.bt_map_kousei_dat[(int) app.btbg_kousei_tbl_idx][1 + layer * 10 + 8] == 0)
        {
          ptnNo = (int) this.bt_map_kousei_dat[(int) app.btbg_kousei_tbl_idx][1 + layer * 10 + 1];
        }
        else
        {
          int ptnBaseIdx = 1 + layer * 10 + 1;
          int koma = (int) app.btbg_act_koma[layer];
          int waitIdx = 1 + layer * 10 + 8;
          int wait = (int) this.bt_map_kousei_dat[(int) app.btbg_kousei_tbl_idx][waitIdx];
          int ptnCnt = (int) this.bt_map_kousei_dat[(int) app.btbg_kousei_tbl_idx][1 + layer * 10 + 7];
          int animNo = koma / wait % ptnCnt;
          ptnNo = (int) this.bt_map_kousei_dat[(int) app.btbg_kousei_tbl_idx][ptnBaseIdx] + animNo;
        }
        // all_ptn holds four values per pattern, passed on as the source rectangle; the third is
        // also the step between repeats, so copies tile side by side from the layer position plus
        // ofs_x and btl_scr_ofs_x.
        for (int rep = 0; rep < (int) this.bt_map_kousei_dat[(int) app.btbg_kousei_tbl_idx][1 + layer * 10 + 6]; ++rep)
          this.SprReqSub((int) this.shared_data.all_img[(int) app.all_idx[ptnNo]], posX + ofs_x + (int) this.shared_data.btl_scr_ofs_x - baseOfs + rep * (int) app.all_ptn[ptnNo * 4 + 2], posY, (int) app.all_ptn[ptnNo * 4], (int) app.all_ptn[ptnNo * 4 + 1], (int) app.all_ptn[ptnNo * 4 + 2], (int) app.all_ptn[ptnNo * 4 + 3], 0, 0, 100, 100, 0, -1, 0, 100, ab_col);
      }
      // Only mode 1 advances the counters, for every layer including those drawn in mode 0, and
      // wraps each to 0 at its frame count; so a mode 0 call and a mode 1 call in the same frame
      // move the animation one step, and mode 0 calls alone leave it still.
      if (mode == 1)
      {
        ++app.btbg_act_koma[layer];
        if ((int) app.btbg_act_koma[layer] >= frameMax)
          app.btbg_act_koma[layer] = (sbyte) 0;
      }
    }
  }
}
