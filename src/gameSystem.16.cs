/*
 * Draws party status panels and HP/SP-style gauges for menu and battle screens, builds equip
 * candidate lists, and keeps item list scrolling in range. party_stat_draw and
 * ply_stat_one_draw_sub lay out the four party slots and pass each one to ply_stat_one_draw. That
 * method reads its numbers from save data, field variables or battle arrays, depending on mode,
 * and draws gauges with stat_gage_draw2 or stat_gage_draw3. soubi_list_set, soubi_list_set_sub and
 * item_reset each refill app.have_item_list. item_reset also clamps itemIdx and itemIdxSta to the
 * new length. Slot i holds the character index in scr_hensu[269 + i], and a negative value means
 * the slot is empty.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class gameSystem {
   // item masks each job may equip: [job, 0] weapons, [job, 1] armour (-1 = all)
   private sbyte[,] chr_soubi_job_tbl = { { -1, -1 }, { -1, -1 } };
   // status bits shown as icons, and their icon patterns (parallel); none listed
   private int[] stat_darw_list = { };
   private short[] stat_darw_icon_tbl = { };
   /// <summary>
   /// When nonzero, party_stat_draw and ply_stat_one_draw_sub return at once without drawing.
   /// ply_stat_one_draw does not check this flag itself.
   /// </summary>
   public static int party_stat_draw_disable;

   /// <summary>
   /// Draws a bar wid pixels wide: a left cap, a middle piece stretched to wid - 16, and a right
   /// cap. It then fills a rectangle in proportion to num out of num_max, with a marker at the
   /// fill's end.
   /// </summary>
   private void vol_gage_draw(gameSystem.GameLib app, int num, int num_max, int x, int y, int wid) {
      int[] color = new int[]{16777143, 16630018, 16477186, 9437194};
      this.draw_ptn_sub2(app, '\u0140', x, y, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
      this.draw_ptn_sub2f(app, '\u0141', x + 8, y, (float)(wid - 16) / (float)this.get_ptn_width(app, 321), 1f, 0, 100, 100, 0, 0, 0, 0, 0, 0);
      this.draw_ptn_sub2(app, '\u0142', x + wid - 8, y, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
      // Uses 16.16 fixed-point to scale without floats. For example, wid 108, num_max 10 and num 3
      // give 100*65536/10 = 655360, and 655360*3/65536 = 30 pixels.
      int num2 = (wid - 8) * 65536 / num_max;
      num2 = num2 * num / 65536;
      // A nonzero value that rounds down to 0 still shows 2 pixels. A full value is forced to
      // exactly wid - 8 so that rounding cannot leave it short.
      if(num > 0 && num2 == 0) {
         num2 = 2;
      } else if(num_max == num) {
         num2 = wid - 8;
      }

      if(num2 > 0) {
         this.__setColor(app, 16748544);
         this._fillRect(x + 4, y + 4, num2, 8);
      }

      // The marker is drawn at x - 8 + num2, so it follows the end of the fill.
      this.draw_ptn_sub(app, 30, x + 4 - 12 + num2, y - 4, 100, 100, 0);
   }

   /// <summary>
   /// Row col of numArray picks two pattern bases. Column 0 is the frame: base is the left cap,
   /// base+1 the middle and base+2 the right cap. Column 1 is the fill: base is the fill cap and
   /// base+1 the fill body.
   /// </summary>
   private void stat_gage_draw2(gameSystem.GameLib app, long num, long num_max, int x, int y, int col, int width) {
      int xx = 0;
      int[,] numArray = new int[,]{{320, 314}, {320, 316}, {-1, -1}, {320, 318}, {217, 218}, {325, 323}};
      int manager1 = this.get_ptn_width(app, numArray[col, 0]);
      this.draw_ptn_sub2f(app, numArray[col, 0], x, y, 1f, 1f, 0, 100, 100, 0, 0, 0, 0, 0, 0);
      // The middle piece is stretched by (width - 2 * cap width) / its own width, so the frame
      // spans exactly width pixels.
      this.draw_ptn_sub2f(app, numArray[col, 0] + 1, x + manager1, y, (float)(width - manager1 * 2) / (float)this.get_ptn_width(app, numArray[col, 0] + 1), 1f, 0, 100, 100, 0, 0, 0, 0, 0, 0);
      this.draw_ptn_sub2f(app, numArray[col, 0] + 2, x + width - manager1, y, 1f, 1f, 0, 100, 100, 0, 0, 0, 0, 0, 0);
      // When num or num_max is zero or negative, only the empty frame is drawn.
      if(num_max > 0L && num > 0L) {
         // The fill length is scaled to width - 6, leaving a 3-pixel inset on each side. For
         // example, num 50, num_max 200 and width 128 give 0.25 * 122 = 30.5 pixels.
         float num3 = (float)num / (float)num_max;
         num3 *= (float)(width - 6);
         // A fill of 1 pixel or less draws only the cap, so a small nonzero value is still
         // visible.
         if(num > 0L && num3 <= 1f) {
            this.draw_ptn_sub2f(app, numArray[col, 1], x + 3, y, 1f, 1f, 0, 100, 100, 0, 0, 0, 0, 0, 0);
         } else {
            // A full value snaps to the whole inner width so that float error cannot leave a gap.
            if(num_max == num) {
               num3 = (float)(width - 6);
            }

            // The body is stretched to num3 pixels first, and then the cap is drawn over its
            // start.
            this.draw_ptn_sub2f(app, numArray[col, 1] + 1, x + 3, y, num3 / (float)this.get_ptn_width(app, numArray[col, 1] + 1), 1f, 0, 100, 100, 0, 0, 0, 0, 0, 0);
            this.draw_ptn_sub2f(app, numArray[col, 1], x + 3, y, 1f, 1f, 0, 100, 100, 0, 0, 0, 0, 0, 0);
         }
      }

   }

   /// <summary>
   /// A flat-rectangle version of the gauge. Row col gives the background colour (column 0) and the
   /// fill colour (column 1). ORing with -16777216 sets the top alpha byte, so both rectangles are
   /// fully opaque.
   /// </summary>
   private void stat_gage_draw3(gameSystem.GameLib app, long num, long num_max, int x, int y, int col, int width, int height) {
      int xx = 0;
      int[,] numArray = new int[,]{{7555072, 16752640}, {2712711, 2011647}};
      this.fillRectRGB(x, y, width, height, numArray[col, 0] | -16777216, 0, 1);
      if(num_max > 0L && num > 0L) {
         // For example, width 58, num 29 and num_max 116 give 14.5, which the int cast below
         // truncates to 14 pixels.
         float manager1 = (float)width * (float)num / num_max;
         // A nonzero value that scales to at most 1 pixel is drawn as a single 1-pixel column.
         if(num > 0L && manager1 <= 1f) {
            this.fillRectRGB(x, y, 1, height, numArray[col, 1] | -16777216, 0, 1);
         } else {
            if(num_max == num) {
               manager1 = (float)width;
            }

            this.fillRectRGB(x, y, (int)manager1, height, numArray[col, 1] | -16777216, 0, 1);
         }
      }

   }

   /// <summary>
   /// Draws the four party slots side by side, 160 pixels apart. cur is the highlighted slot, and
   /// 99 highlights every slot. The _lock slot is highlighted only when cur equals it. Mode 0 draws
   /// 160x174 windowed panels and mode 1 draws 158x92 ones. Any other mode calls ply_stat_one_draw
   /// for each slot, which itself skips empty slots.
   /// </summary>
   private void party_stat_draw(gameSystem.GameLib app, int cur, int _lock, int mode, int key_req, int ofs_y, int ofs_mode) {
      int xx;
      int yy;
      int i;
      int st_idx;
      int scroll_x = 0;
      int scroll_y = 0;
      int number3 = 0;
      int[] flip_flg_tbl = new int[5];
      if(party_stat_draw_disable != 0) {
         return;
      }

      // With ofs_mode 0 the screen offset is subtracted so the panels stay fixed on screen. The
      // key regions then add it back so that they use unshifted coordinates.
      if(ofs_mode == 0) {
         scroll_x -= this.screen_ofx;
         scroll_y -= this.screen_ofy;
      }

      // In battle outside a menu, the row is also pushed down by screen_ofy.
      if(app.battle_flg && app.mnuFlg == 0) {
         number3 = this.screen_ofy;
      }

      // flip_flg_tbl is freshly zeroed, so base_x is 0 here. player_num_get must return 1 to 5 to
      // stay inside the table.
      int base_x = flip_flg_tbl[this.player_num_get(app) - 1];

      for(i = 0; i < 4; ++i) {
         st_idx = app.scr_hensu[269 + i];
         xx = base_x + i * 160 + scroll_x;
         yy = 40 + number3 + ofs_y + scroll_y;
         int _act_flg;
         int manager1;
         // In mode 0 an empty slot still gets its window, and only filled slots get contents and
         // key regions.
         if(mode == 0) {
            if(st_idx >= 0) {
               _act_flg = 0;
               manager1 = 100;
               if(i == _lock) {
                  if(cur >= 0 && i == cur) {
                     _act_flg = 1;
                     manager1 = this.icade_col_par_get();
                  }
               } else if(cur >= 0 && (i == cur || cur == 99)) {
                  _act_flg = 1;
                  manager1 = this.icade_col_par_get();
               }

               this.window_draw(app, xx, yy, 160, 174, 16, 0, 100);
               this.ply_stat_one_draw(app, xx, yy, i, 5, _act_flg);

               // key_req 1 registers ids 27 + i and key_req 2 registers ids 28 + i. Each region
               // covers the panel's rectangle.
               if(key_req == 1) {
                  if(ofs_mode == 0) {
                     this.sys_key_req(27 + i, xx + this.screen_ofx, yy + this.screen_ofy, 160, 174, 1, 2);
                  } else {
                     this.sys_key_req(27 + i, xx, yy, 160, 174, 1, 2);
                  }
               } else if(key_req == 2) {
                  if(ofs_mode == 0) {
                     this.sys_key_req(28 + i, xx + this.screen_ofx, yy + this.screen_ofy, 160, 174, 1, 2);
                  } else {
                     this.sys_key_req(28 + i, xx, yy, 160, 174, 1, 2);
                  }
               }
            } else {
               this.window_draw(app, xx, yy, 160, 174, 16, 0, 100);
            }
         } else if(mode == 1) {
            _act_flg = 0;
            if(st_idx >= 0) {
               int manager2 = 1245165;
               int number = (manager2 * 100 + 58982) / 65535;
               _act_flg = 0;
               if(i == _lock) {
                  if(cur >= 0 && i == cur) {
                     _act_flg = 1;
                  }
               } else if(cur >= 0 && (i == cur || cur == 99)) {
                  _act_flg = 1;
               }

               // In mode 1 the contents are drawn first and the window over them. The locked slot
               // gets a second window in style 256 on top.
               this.ply_stat_one_draw(app, xx, yy, i, 5, _act_flg);
               this.window_draw(app, xx, yy, 158, 92, 16, 11, 100);
               if(i == _lock) {
                  this.window_draw(app, xx, yy, 158, 92, 256, 11, 100);
               }

               if(key_req == 1) {
                  if(ofs_mode == 0) {
                     this.sys_key_req(27 + i, xx + this.screen_ofx, yy + this.screen_ofy, 158, 92, 1, 2);
                  } else {
                     this.sys_key_req(27 + i, xx, yy, 158, 92, 1, 2);
                  }
               } else if(key_req == 2) {
                  if(ofs_mode == 0) {
                     this.sys_key_req(28 + i, xx + this.screen_ofx, yy + this.screen_ofy, 158, 92, 1, 2);
                  } else {
                     this.sys_key_req(28 + i, xx, yy, 158, 92, 1, 2);
                  }
               }
            }
         } else {
            // Empty slots reach ply_stat_one_draw here, which returns without drawing when the
            // slot index is negative.
            _act_flg = 0;
            this.ply_stat_one_draw(app, xx, yy, i, 5, _act_flg);
         }
      }
   }

   /// <summary>
   /// Draws every party slot in one of several layouts. Mode 1 is the battle list, which takes its
   /// cursor from the front of the action queue. The cursor becomes -1 while the battle scroll
   /// offset differs from its sub value, or when the front entry is not a player (index &gt;=
   /// btl_ply_max). Other modes use selCurPos.
   /// </summary>
   private void ply_stat_one_draw_sub(gameSystem.GameLib app, int xx, int yy, int mode) {
      if(party_stat_draw_disable != 0) {
         return;
      }

      int _cur;
      if(mode == 1) {
         _cur = app.btl_act_que_tbl[0];
         if(this.shared_data.btl_scr_ofs_x != this.shared_data.btl_scr_ofs_x_sub || app.btl_act_que_tbl[0] >= app.btl_ply_max) {
            _cur = -1;
         }
      } else {
         _cur = app.selCurPos;
      }

      int i;
      int draw_x;
      int draw_y;
      int _act_flg;
      int j;
      int st_idx;
      if(mode != 1) {
         for(i = 0; i < 4; ++i) {
            _act_flg = 0;
            st_idx = app.scr_hensu[269 + i];
            // Mode 7 places windowed panels in a row 160 pixels apart. Mode 2 draws at the origin.
            // Other modes stack slots 144 pixels apart and highlight the cursor slot, except in
            // mode 8.
            if(mode == 7) {
               draw_x = xx + i * 160;
               draw_y = yy;
               this.window_draw(app, draw_x, draw_y, 160, 174, 16, 0, 100);
            } else if(mode == 2) {
               draw_x = draw_y = 0;
            } else {
               draw_x = xx;
               draw_y = yy + i * 144;
               if(st_idx >= 0 && i == _cur && mode != 7 && mode != 8) {
                  _act_flg = 1;
               }
            }

            if(st_idx >= 0) {
               this.ply_stat_one_draw(app, draw_x, draw_y, i, mode, _act_flg);
            }
         }
      } else {
         // The battle list makes two passes over rows spaced 32 pixels apart. The first pass uses
         // mode 1 and the second mode 12, so the name and number text drawn in mode 12 lands on
         // top of the first pass's output.
         for(i = 0; i < 4; ++i) {
            _act_flg = 0;
            draw_x = xx;
            draw_y = yy + i * 32;
            bool save = false;
            // During btl_pha 6 the highlight follows target_set_chk. Otherwise it marks the acting
            // character's row. When brave_arts_use is set, it also marks every slot whose
            // character index is 0.
            if(app.btl_pha == 6) {
               if(this.target_set_chk(app, i) != 0) {
                  save = true;
               }
            } else if(i < app.btl_ply_max && app.act_chr_flg && _cur != -1 && (i == _cur || app.brave_arts_use && app.scr_hensu[269 + i] == 0)) {
               save = true;
            }

            if(save) {
               _act_flg = 1;
            }

            if(app.scr_hensu[269 + i] >= 0) {
               this.ply_stat_one_draw(app, draw_x, draw_y, i, 1, _act_flg);
            }
         }

         for(j = 0; j < 4; ++j) {
            _act_flg = 0;
            draw_x = xx;
            draw_y = yy + j * 32;
            if(app.scr_hensu[269 + j] >= 0) {
               bool manager1 = false;
               if(app.btl_pha == 6) {
                  if(this.target_set_chk(app, j) != 0) {
                     manager1 = true;
                  }
               } else if(j < app.btl_ply_max && app.act_chr_flg && _cur != -1 && (j == _cur || app.brave_arts_use && app.scr_hensu[269 + j] == 0)) {
                  manager1 = true;
               }

               if(manager1) {
                  _act_flg = 1;
               }

               this.ply_stat_one_draw(app, draw_x, draw_y, j, 12, _act_flg);
            }
         }
      }

      // ply_stat_draw_flg counts down by one on each call, but only while not_flip_cnt is 0.
      if(app.ply_stat_draw_flg > 0 && app.not_flip_cnt == 0) {
         --app.ply_stat_draw_flg;
      }

   }

   /// <summary>
   /// Draws one slot. Mode 10 reads save slot app.menu_csr, treating party_idx as the character
   /// index and column save_item_chr_idx. Non-battle modes other than 1 and 12 read scr_hensu.
   /// Battle reads the arrays indexed by slot. Mode 6 is the portrait card, other modes except 1,
   /// 2, 7, 8 and 12 draw the full card, 1 and 12 draw battle rows, 7 only the name, and 2 and 8
   /// nothing.
   /// </summary>
   private void ply_stat_one_draw(gameSystem.GameLib app, int x, int y, int party_idx, int mode, int act_flg) {
      int color = 0;
      int para_num;
      int number2;
      int number4;
      int number5;
      int manager2;
      int number8;
      int manager3;
      int bp_num;
      int sub_num;
      int num;
      int color2;
      int skl_no;
      int manager4;
      int num2 = 0;
      int job_no1 = 0;
      int job_no2 = 0;
      if(mode == 10) {
         para_num = party_idx;
      } else {
         para_num = app.scr_hensu[269 + party_idx];
      }

      // idx keeps the character index for the portrait pattern (577 + idx) and for
      // menu_bup_draw_sub.
      int idx = para_num;
      num = 0;
      if(para_num >= 0) {
         if(mode == 10) {
            color = app.save_item_chr_idx;
            number4 = this.sint_get2(app, app.sav_tmp_dat[app.menu_csr], 24 + color, 89 + color);
            number8 = app.sav_tmp_dat[app.menu_csr][32 + color];
            number2 = this.sint_get2(app, app.sav_tmp_dat[app.menu_csr], 48 + color, 97 + color);
            number5 = app.sav_tmp_dat[app.menu_csr][56 + color];
            // Only the low 16 status bits are kept. The icon loops and the battle status drawing
            // test these bits.
            manager4 = app.sav_tmp_dat[app.menu_csr][40 + color] & '\uffff';
            // The number drawn is the stored value plus one.
            manager3 = app.sav_tmp_dat[app.menu_csr][16 + color] + 1;
            manager2 = 967 + para_num * 6;
            bp_num = app.sav_tmp_dat[app.menu_csr][105 + color];
            sub_num = app.sav_tmp_dat[app.menu_csr][113 + color];
            skl_no = app.sav_tmp_dat[app.menu_csr][65 + color];
            job_no1 = app.sav_tmp_dat[app.menu_csr][121 + color];
            job_no2 = app.sav_tmp_dat[app.menu_csr][129 + color];
            num2 = app.sav_tmp_dat[app.menu_csr][137 + color];
         } else if(mode != 1 && mode != 12 && !app.battle_flg) {
            number4 = this.sint_get2(app, app.scr_hensu, 394 + para_num, 1115 + para_num);
            number8 = app.scr_hensu[410 + para_num];
            number2 = this.chr_para_get(app, para_num, 8);
            // The SP gauge maximum is the sum of three scr_hensu entries for the character.
            number5 = app.scr_hensu[418 + para_num] + app.scr_hensu[554 + para_num] + app.scr_hensu[730 + para_num];
            manager4 = app.scr_hensu[1040 + para_num] & '\uffff';
            manager3 = app.scr_hensu[738 + para_num] + 1;
            manager2 = 967 + para_num * 6;
            bp_num = app.scr_hensu[800 + para_num];
            sub_num = app.scr_hensu[792 + para_num];
            job_no1 = app.scr_hensu[3394 + para_num];
            job_no2 = app.scr_hensu[3400 + para_num * 12 + app.scr_hensu[3394 + para_num]];
            num2 = this.GetEnergy(app, para_num);
         } else {
            // Battle values are indexed by slot, not by character. num2 and the job numbers keep
            // their initial 0 here.
            number4 = app.btl_chr_hp_write[party_idx];
            number8 = this.get_btl_chr_sp_write(app, party_idx);
            number2 = app.btl_chr_hp_max[party_idx];
            number5 = this.get_energy_max(app, party_idx);
            manager4 = app.btl_chr_stat[party_idx] & '\uffff';
            manager3 = app.scr_hensu[738 + para_num] + 1;
            bp_num = app.btl_chr_bp_write[party_idx];
            sub_num = app.scr_hensu[792 + para_num];
         }

         string str;
         if(mode == 10) {
            str = app.sav_tmp_dat_name[app.menu_csr][color];
         } else {
            str = this.get_chr_name(app, para_num);
         }

         int color3;
         if(mode == 6) {
            this.menu_bup_draw_sub(app, x + 12, y + 8, idx, 8, 0, 0, 0, -1);
            this.__setColor(app, 16777215);
            this.setShadowColor(app, 0);
            // In mode 6, when menu flag bit 128 is set and the item in use has a column-2 type in
            // the listed set, a four-stat block replaces the HP gauge. Each stat is the sum of
            // three scr_hensu entries.
            if((app.mnuFlg & 128) != 0 && (this.item_dat_tbl[(int) this.use_item_num][2] >= 39 && this.item_dat_tbl[(int) this.use_item_num][2] < 44 || this.item_dat_tbl[(int) this.use_item_num][2] == 80 || this.item_dat_tbl[(int) this.use_item_num][2] == 43)) {
               this.fillRectRGB(x + 10, y + 6, 138, 80, 2130706432, 0, 1);
               this.__setColor(app, 16777215);
               this.setFont(0, 18);
               // The Japanese build uses full-width labels, and others use ASCII.
               if(gameSystem.japan) {
                  this.drawString_sub(app, "ＳＴＲ", x + 14, y + 8, 8, 14);
                  color = app.scr_hensu[474 + para_num] + app.scr_hensu[562 + para_num] + app.scr_hensu[936 + para_num];
                  this.draw_kazu_str_sub(app, color, 1, x + 124, y + 8, 1, 8, 12);
                  this.drawString_sub(app, "ＶＩＴ", x + 14, y + 8 + 19, 8, 14);
                  color = app.scr_hensu[490 + para_num] + app.scr_hensu[570 + para_num] + app.scr_hensu[944 + para_num];
                  this.draw_kazu_str_sub(app, color, 1, x + 124, y + 8 + 19, 1, 8, 12);
                  this.drawString_sub(app, "ＩＮＴ", x + 14, y + 8 + 38, 8, 14);
                  color = app.scr_hensu[498 + para_num] + app.scr_hensu[586 + para_num] + app.scr_hensu[960 + para_num];
                  this.draw_kazu_str_sub(app, color, 1, x + 124, y + 8 + 38, 1, 8, 12);
                  this.drawString_sub(app, "ＳＰＤ", x + 14, y + 8 + 57, 8, 14);
                  color = app.scr_hensu[506 + para_num] + app.scr_hensu[578 + para_num] + app.scr_hensu[952 + para_num];
                  this.draw_kazu_str_sub(app, color, 1, x + 124, y + 8 + 57, 1, 8, 12);
               } else {
                  this.drawString_sub(app, "STR", x + 14, y + 8, 8, 14);
                  color = app.scr_hensu[474 + para_num] + app.scr_hensu[562 + para_num] + app.scr_hensu[936 + para_num];
                  this.draw_kazu_str_sub(app, color, 1, x + 124, y + 8, 1, 8, 12);
                  this.drawString_sub(app, "VIT", x + 14, y + 8 + 19, 8, 14);
                  color = app.scr_hensu[490 + para_num] + app.scr_hensu[570 + para_num] + app.scr_hensu[944 + para_num];
                  this.draw_kazu_str_sub(app, color, 1, x + 124, y + 8 + 19, 1, 8, 12);
                  this.drawString_sub(app, "INT", x + 14, y + 8 + 38, 8, 14);
                  color = app.scr_hensu[498 + para_num] + app.scr_hensu[586 + para_num] + app.scr_hensu[960 + para_num];
                  this.draw_kazu_str_sub(app, color, 1, x + 124, y + 8 + 38, 1, 8, 12);
                  this.drawString_sub(app, "SPD", x + 14, y + 8 + 57, 8, 14);
                  color = app.scr_hensu[506 + para_num] + app.scr_hensu[578 + para_num] + app.scr_hensu[952 + para_num];
                  this.draw_kazu_str_sub(app, color, 1, x + 124, y + 8 + 57, 1, 8, 12);
               }
            } else {
               this.fillRectRGB(x + 18, y + 58, 128, 24, 2130706432, 0, 1);
               this.setFont(0, 18);
               this.stat_gage_draw2(app, number4, number2, x + 16, y + 72, 0, 128);
               this.__setColor(app, 16768512);
               if(gameSystem.japan) {
                  this.drawString_sub(app, "Ｈ", x + 14, y + 56, 8);
                  this.drawString_sub(app, "Ｐ", x + 14 + 14, y + 56, 8);
               } else {
                  this.drawString_sub(app, "H", x + 14, y + 56, 8);
                  this.drawString_sub(app, "P", x + 14 + 14, y + 56, 8);
               }

               color3 = 16777215;
               // HP at 0 or below gets the dimmed colour, and HP below one fifth of max gets the
               // warning colour. With integer division, max 500 and HP 99 warn because 100 > 99,
               // while HP 100 does not.
               if(number4 <= 0) {
                  color3 = 9737364;
               } else if(number2 / 5 > number4) {
                  color3 = 16728878;
               }

               this.__setColor(app, color3);
               this.draw_kazu_str_sub(app, number4, 1, x + 130, y + 56, 1, 8, 12);
            }

            int num3 = 0;
            int i = this.stat_darw_list.Length;

            // One icon is drawn for each listed bit present in the status, 20 pixels apart, in
            // list order.
            for(int j = 0; j < i; ++j) {
               if((manager4 & this.stat_darw_list[j]) != 0) {
                  this.draw_ptn_sub(app, this.stat_darw_icon_tbl[j], x + 10 + num3 * 20, y + 38, 66, 66, 0);
                  ++num3;
               }
            }

            this.setFont(0, 24);
         } else if(mode != 2) {
            // Standard menu card: portrait, name, HP and SP gauges with values, level, energy and
            // job name.
            if(mode != 1 && mode != 12 && mode != 7 && mode != 8) {
               num = 0;
               if(act_flg != 0) {
                  num = 2;
               }

               if(mode != 10) {
                  skl_no = -1;
               }

               this.draw_ptn(app, 577 + idx, x + 4, y + 50 - 4 + 20);
               this.__setColor(app, 16777215);
               this.setShadowColor(app, 0);
               this.drawString_sub(app, str, x + 80, y + 12, 9);
               this.stat_gage_draw3(app, number4, number2, x + 94, y + 92 - 4 - 32, 0, 58, 6);
               // The SP gauge uses colour row 1, while HP above uses row 0. Both are 58x6.
               this.stat_gage_draw3(app, number8, number5, x + 94, y + '\u0078' - 4 - 32, 1, 58, 6);
               this.draw_ptn(app, 96, x + 70, y + 82 - 4 - 32);
               this.draw_ptn(app, 97, x + 68, y + 110 - 4 - 32);
               this.draw_ptn(app, 369, x + 80 - 70, y + 50 - 4 - 5);
               this.draw_ptn(app, 70, x + 70 + 58, y + 132 - 30 - 4);
               this.__setColor(app, 16768512);
               this.draw_kazu_ptn(app, manager3, 1, x + 118 - 70, y + 52 - 4 - 5, 1, 0, 0, 16777215);
               int color4 = 16777215;
               if(number4 <= 0) {
                  color4 = 9737364;
               } else if(number2 / 5 > number4) {
                  color4 = 16728878;
               }

               this.__setColor(app, color4);
               this.draw_kazu_ptn(app, number4, 1, x + 142, y + 78 - 4 - 32, 1, 0, 0, 16777215);
               if(color4 != 9737364) {
                  color4 = 16777215;
               }

               this.draw_kazu_ptn(app, number8, 1, x + 142, y + 106 - 4 - 32, 1, 0, 0, 16777215);
               int num3 = 0;
               int i = this.stat_darw_list.Length;

               for(int j = 0; j < i; ++j) {
                  if((manager4 & this.stat_darw_list[j]) != 0) {
                     this.draw_ptn_sub(app, this.stat_darw_icon_tbl[j], x + 68 + 14 + num3 * 22, y + 100 + 20 + 6, 90, 90, 0);
                     ++num3;
                  }
               }

               this.__setColor(app, 16777215);
               if(gameSystem.japan) {
                  // The non-Japanese layout shifts the energy number 2 pixels left.
                  this.draw_kazu_ptn(app, num2, 1, x + 100 + 18, y + '\u0078' - 18, 1, 0, 0, 16777215);
               } else {
                  this.draw_kazu_ptn(app, num2, 1, x + 100 + 18 - 2, y + '\u0078' - 18, 1, 0, 0, 16777215);
               }

               this.setFont(0, 20);
               this.__setColor(app, 16777215);
               this.drawString_sub(app, this.get_ply_job(app, para_num, job_no1, job_no2), x + 80, y + 140 + 6, 9);
               this.setFont(0, 24);
            } else if(mode != 7) {
               // Slots with flag bit 524288 set are skipped completely. When the second flag bit
               // is set, HP is shown as 0.
               if((app.btl_chr_flg[party_idx] & 524288) == 0) {
                  if((app.btl_chr_flg2[party_idx] & 2097152) != 0) {
                     number4 = 0;
                  }

                  if(mode == 12) {
                     // skl_no is reused to count status icons. The job name is drawn only when
                     // that count is 0.
                     skl_no = this.st_icon_draw_num_get(app, manager4, 0);
                     skl_no += this.st_icon_draw_num_get(app, manager4, 1);
                     skl_no += this.st_icon_draw_num_get_ex(app, party_idx);
                     // The name uses the highlight colour when active and the dimmed colour when
                     // HP is at 0 or below.
                     if(act_flg != 0) {
                        this.__setColor(app, 16776960);
                     } else if(app.btl_chr_hp[party_idx] <= 0) {
                        this.__setColor(app, 9737364);
                     } else {
                        this.__setColor(app, 16777215);
                     }

                     this.drawString_sub(app, str, x + 16, y + 6, 8);
                     this.setFont(0, 20);
                     this.__setColor(app, 16768512);
                     this.setShadowColor(app, 0);
                     this.draw_ptn(app, 96, x + 176, y + 11);
                     this.draw_ptn(app, 97, x + 354, y + 11);
                     int color5 = 16777215;
                     color2 = 0;
                     if(number4 <= 0) {
                        color5 = 9737364;
                        color2 = 5;
                     } else if(number2 / 5 > number4) {
                        color5 = 16728878;
                        color2 = 1;
                     }

                     this.__setColor(app, color5);
                     this.draw_kazu_ptn(app, number4, 1, x + 250, y + 10, 0, 12, -1, color5);
                     this.draw_ptn(app, 352, x + 250 + 13, y + 10);
                     this.draw_kazu_ptn(app, number2, 1, x + 325, y + 10, 0, 12, 0, 16777215);
                     this.draw_kazu_ptn(app, number8, 1, x + 430, y + 10, 0, 12, 0, 16777215);
                     if(skl_no == 0) {
                        this.__setColor(app, 16777215);
                        this.drawString_sub(app, this.get_ply_job(app, para_num, -1, 0), x + 550, y + 8, 9);
                     }

                     this.setFont(0, 24);
                  }

                  if(mode == 1) {
                     // Only mode 1 draws the battle status patterns at the row's right side. Mode
                     // 12 draws the text.
                     this.btl_stat_ptn_draw(app, party_idx, x + 536 + 26, y + 10, manager4);
                  }
               }
            } else {
               this.__setColor(app, 16777215);
               this.drawString_sub(app, str, x + 80, y + 5, 9);
            }
         }
      }
   }

   /// <summary>
   /// Fills have_item_list with owned items that match the slot type mask for mode. With soubi_chr
   /// -1 there is no job filter. Otherwise a 9999 entry comes first when that slot already holds an
   /// item.
   /// </summary>
   private void soubi_list_set(gameSystem.GameLib app, int soubi_chr, int mode) {
      int i2 = 0;
      int number3 = this.item_type_tbl[this.soubi_type_tbl[mode]];
      app.have_item_list_max = (short) 0;
      int number1 = soubi_chr == -1 ? 0 : (int) this.chr_soubi_job_tbl[(int) app.scr_hensu[3394 + soubi_chr], 0];
      int number2 = soubi_chr == -1 ? 0 : (int) this.chr_soubi_job_tbl[(int) app.scr_hensu[3394 + soubi_chr], 1];
      if(soubi_chr == -1) {
      } else if(app.scr_hensu[this.soubi_idx_tbl[mode] + soubi_chr] != -1) {
         app.have_item_list[app.have_item_list_max++] = (short) 9999;
         i2 = 1;
      }

      int i;
      // Modes 1 and 2 walk entries 100 to 199 of soubi_item_narabi_chg_tbl in table order and use
      // the job's column-1 mask. Other modes scan item ids 0 to 399 against the column-0 mask.
      if(mode == 1 | mode == 2) {
         for(i = 200; i < 300; ++i) {
            if(this.item_get(app, this.soubi_item_narabi_chg_tbl[i - 100]) > 0 && ((int) this.item_dat_tbl[this.soubi_item_narabi_chg_tbl[i - 100]][0] & number3) != 0 && (soubi_chr == -1 || ((int) this.item_dat_tbl[this.soubi_item_narabi_chg_tbl[i - 100]][3] & number2) != 0)) {
               app.have_item_list[app.have_item_list_max++] = (short) this.soubi_item_narabi_chg_tbl[i - 100];
            }
         }
      } else {
         for(i = 0; i < 400; ++i) {
            if(this.item_get(app, i) > 0 && ((int) this.item_dat_tbl[i][0] & number3) != 0 && (soubi_chr == -1 || ((int) this.item_dat_tbl[i][3] & number1) != 0)) {
               app.have_item_list[app.have_item_list_max++] = (short) i;
            }
         }
      }
   }

   /// <summary>
   /// Works like soubi_list_set, but needs a character and always starts with 9999. In modes 0 and
   /// 1, when the slot holds an item, only items with the same column-1 value are listed. For
   /// example, if the equipped item has 3 there, only items with 3 qualify. Mode 2 and above skip
   /// this check.
   /// </summary>
   private void soubi_list_set_sub(gameSystem.GameLib app, int soubi_chr, int mode) {
      int i;
      int number1 = this.item_type_tbl[this.soubi_type_tbl[mode]];
      int number2 = (int) this.chr_soubi_job_tbl[(int) app.scr_hensu[3394 + soubi_chr], 0];
      int number3 = (int) this.chr_soubi_job_tbl[(int) app.scr_hensu[3394 + soubi_chr], 1];
      app.have_item_list_max = (short) 0;
      app.have_item_list[app.have_item_list_max++] = (short) 9999;
      if(mode == 1 || mode == 2) {
         for(i = 200; i < 300; ++i) {
            if(this.item_get(app, this.soubi_item_narabi_chg_tbl[i - 100]) > 0 && ((int) this.item_dat_tbl[this.soubi_item_narabi_chg_tbl[i - 100]][0] & number1) != 0 && ((int) this.item_dat_tbl[this.soubi_item_narabi_chg_tbl[i - 100]][3] & number3) != 0 && (mode > 1 || (int) app.scr_hensu[this.soubi_idx_tbl[mode] + soubi_chr] < 0 || (int) this.item_dat_tbl[this.soubi_item_narabi_chg_tbl[i - 100]][1] == (int) this.item_dat_tbl[(int) app.scr_hensu[this.soubi_idx_tbl[mode] + soubi_chr]][1])) {
               app.have_item_list[app.have_item_list_max++] = (short) this.soubi_item_narabi_chg_tbl[i - 100];
            }
         }
      } else {
         for(i = 0; i < 400; ++i) {
            if(this.item_get(app, i) > 0 && ((int) this.item_dat_tbl[i][0] & number1) != 0 && ((int) this.item_dat_tbl[i][3] & number2) != 0 && (mode > 1 || (int) app.scr_hensu[this.soubi_idx_tbl[mode] + soubi_chr] < 0 || (int) this.item_dat_tbl[i][1] == (int) this.item_dat_tbl[(int) app.scr_hensu[this.soubi_idx_tbl[mode] + soubi_chr]][1])) {
               app.have_item_list[app.have_item_list_max++] = (short) i;
            }
         }
      }
   }

   private int get_mag_zoku(gameSystem.GameLib app, int skl_no) {
      int num = -1;
      return num;
   }

   private void use_zoku_set(gameSystem.GameLib app, int chr, int mode) {
      int[] numArray = new int[]{864, 865, 866, 867};
      app.use_zoku_max = (short) 0;
      if(mode != 2) {
         app.use_zoku_tbl[app.use_zoku_max++] = (short) 1;
      } else {
         app.use_zoku_tbl[app.use_zoku_max++] = (short) 1;
      }

   }

   /// <summary>
   /// Rebuilds the list for app.selGrp through item_list_make, using an identity table for 0 to 5,
   /// then pulls the cursor and page start back into range. dsp is visible rows and retu is
   /// columns. Mode 0 scrolls by rows and mode 1 by pages.
   /// </summary>
   private void item_reset(gameSystem.GameLib app, int dsp, int retu, int mode) {
      int num;
      int[] numArray = new int[]{0, 1, 2, 3, 4, 5};
      app.have_item_list_max = (short) 0;
      this.item_list_make(app, numArray[(int) app.selGrp]);
      if(mode == 0) {
         if(retu == 1) {
            num = (int) app.have_item_list_max;
         } else {
            // Rounds the length up to whole rows. For example, 7 items in 2 columns give (7+1)/2*2
            // = 8.
            num = ((int) app.have_item_list_max + (retu - 1)) / retu * retu;
         }

         // When everything fits on one page, only a cursor sitting one past the end moves back
         // one.
         if(num < dsp * retu) {
            if((int) app.itemIdx > 0 && (int) app.itemIdx == (int) app.have_item_list_max) {
               --app.itemIdx;
            }
         } else if((int) app.itemIdxSta + dsp * retu >= num) {
            // When the page runs past the end, it moves up one row if the length is a whole number
            // of rows and the page end is not exactly there. The cursor moves with it.
            if((int) app.itemIdxSta + dsp * retu != num && (int) app.have_item_list_max % retu == 0) {
               app.itemIdxSta -= retu;
               app.itemIdx -= retu;
            }

            if((int) app.itemIdx > 0 && (int) app.itemIdx >= (int) app.have_item_list_max) {
               --app.itemIdx;
            }
         }
      } else {
         if((int) app.have_item_list_max <= dsp * retu) {
            app.itemIdxSta = 0;
         } else if((int) app.itemIdxSta + dsp * retu > (int) app.have_item_list_max) {
            // Snaps the page start to the start of the last page. For example, 10 items with dsp *
            // retu = 4 give 10/4*4 = 8. With exactly 8 items the start would equal the length, so
            // it steps back to 4.
            app.itemIdxSta = (int) app.have_item_list_max / (dsp * retu) * (dsp * retu);
            if((int) app.itemIdxSta == (int) app.have_item_list_max) {
               app.itemIdxSta -= dsp * retu;
               --app.itemIdx;
            }
         }

         // Steps the cursor back until it lies inside the list. With an empty list, itemIdx is
         // left unchanged.
         while((int) app.have_item_list_max > 0 && (int) app.itemIdx >= (int) app.have_item_list_max) {
            --app.itemIdx;
         }
      }

   }
}
