/*
 * Advances the game's scripted events by one step per call. While a message is open or waiting, it
 * parses the message bytes into up to three display lines and then handles the current wait state:
 * choice input, page end, flush or text reveal. Otherwise it runs a bytecode interpreter over
 * scr_idx until an opcode opens a message or asks to stop. The two halves share GameLib state:
 * opcodes 2, 8, 22 and 37 set scr_msg_idx, which hands the next call to the message half, and the
 * interpreter runs again only once scr_msg_idx is -1 and scr_msg_wait is 0. Opcode 38 can pass a
 * value above 65535 to the next message opcode through scr_work32.
 */
using System;
using System.Text;
using UnityEngine;

public partial class gameSystem
{
  /// <summary>
  /// Returns 1 when the message half ran, including its early returns, and 0 when the interpreter
  /// ran. With mode 1 the parse loop keeps going while scr_msg_idx is not -1, without the speed and
  /// wait checks, and all input handling is skipped. With mode 0 the loop stops after one element
  /// whenever a speed, wait or wait count is set, so text appears step by step.
  /// </summary>
  private int scr_go_sub(GameLib app, int mode)
  {
    int result = 0;
    if (app.scr_msg_idx != -1 || app.scr_msg_wait != 0)
    {
      // While map_name_pha is non-zero and scr_flg[71] is 0, text does not advance. Only a pending
      // effect is driven (bit 128 of efe_draw_flg clears it instead), and the call ends.
      if (app.map_name_pha != 0 && app.scr_flg[71] == 0)
      {
        if (app.efe_draw_flg != 0)
        {
          if ((app.efe_draw_flg & 128) == 0)
            this.disp_efe_ctrl(app);
          else
            app.efe_draw_flg = 0;
        }
        return 1;
      }
      // Counts down by one per call, and the message stays frozen until it reaches 0.
      if (app.scr_msg_wait_time > 0)
      {
        --app.scr_msg_wait_time;
        return 1;
      }
      // While the script window is hidden, the frame is cleared and the hide state is stepped
      // instead of parsing text.
      if (this.isHideScrWindow())
      {
        this.cptDraw_clr(app, app.bup_not_clr);
        this.procHideScrWindow();
        return 1;
      }
      // Scratch builder for concatenation; its Length is set back to 0 after each use so it can be
      // reused inside the loops.
      StringBuilder stringBuilder1 = new StringBuilder();
      // Set by code 92 followed by a byte in KEY_DIR_SHARP..57. The next line-end byte (0) then
      // empties the current line instead of moving to the next one, and every line end resets the
      // flag to 0.
      int clearLine = 0;
      int onlyJumpCmd;
      int noText;
      int hasCommand;
      int msgProcessed;
      int topMsgState;
      int repeat;
      // Repeats only when a page made solely of command blocks of kind 106 ends in wait 6, so that
      // the next message is loaded and parsed in the same call.
      do
      {
        // Per-pass page summary flags, all reset here. onlyJumpCmd stays 1 until a command block
        // of a kind other than 106 appears, and noText stays 1 until a visible character is
        // appended. hasCommand becomes 1 at the first command block, msgProcessed records that
        // anything was consumed, and topMsgState tracks the top-message command.
        onlyJumpCmd = 1;
        noText = 1;
        hasCommand = 0;
        msgProcessed = 0;
        topMsgState = 0;
        // Each iteration handles one element: a line end, one character, one escape or one whole
        // command block.
        do
        {
          if (app.scr_msg_idx != -1)
          {
            // The byte is masked to 0–255 so the comparisons below see it as unsigned.
            int code = app.scr_data[app.scr_msg_idx] & 255;
            // A 255 followed by a byte of 252 or more ends the message. The position is kept in
            // scr_msg_idx_mem, and scr_msg_idx becomes -1, which also ends the inner loop. Wait 1
            // is raised unless a flush has just happened (old_scr_msg_wait).
            if (code == 255 && (app.scr_data[app.scr_msg_idx + 1] & 255) >= 252)
            {
              if (app.old_scr_msg_wait == 0)
              {
                app.scr_msg_wait_mode = 0;
                app.scr_msg_wait = 1;
              }
              app.scr_msg_idx_mem = app.scr_msg_idx;
              app.scr_msg_idx = -1;
            }
            // Bytes are consumed only while no wait is pending, so a wait raised by one element
            // stops parsing for the rest of this call.
            if (app.scr_msg_idx != -1 && app.scr_msg_wait == 0)
            {
              msgProcessed = 1;
              // Counts down per consumed element after code 87 has loaded it; in mode 0 the inner
              // loop continues only while it is zero.
              if (app.scr_msg_wait_cnt != 0)
                --app.scr_msg_wait_cnt;
              if (code == 0)
              {
                if (app.old_scr_msg_wait == 0)
                {
                  if (app.scr_msg_line < 3)
                  {
                    if (clearLine == 0)
                    {
                      ++app.scr_msg_line;
                    }
                    else
                    {
                      app.scr_msg[app.scr_msg_line] = string.Empty;
                      app.a_msg[app.scr_msg_line].Length = 0;
                      if (app.scr_msg_line == 0)
                      {
                        noText = 1;
                        hasCommand = 0;
                        msgProcessed = 0;
                        onlyJumpCmd = 1;
                      }
                    }
                  }
                  else
                  {
                    app.scr_msg_wait_mode = 0;
                    app.scr_msg_wait = 1;
                  }
                }
                ++app.scr_msg_idx;
                clearLine = 0;
              }
              else
              {
                // source is the text appended to the display line scr_msg, and addLen is how many
                // characters it adds to the reveal counters. codeStart lets the top-message path
                // rewind to this element.
                string source = string.Empty;
                int addLen = 0;
                int codeStart = app.scr_msg_idx;
                ++app.scr_msg_idx;
                // nextCode is only peeked at; each branch below advances scr_msg_idx past whatever
                // bytes it uses.
                int nextCode = app.scr_data[app.scr_msg_idx] & 255;
                // Bytes 128–159 and 224–255 are the Shift-JIS lead-byte ranges, so both bytes are
                // converted together, the second byte is skipped, and the character counts once
                // toward reveal.
                if (code >= 128 && (code < 160 || code >= 224))
                {
                  source = this.sjis_to_unicode(app.scr_data, app.scr_msg_idx - 1, 2);
                  ++app.scr_msg_idx;
                  noText = 0;
                  app.msg_null_flg = 0;
                  addLen = 1;
                  app.a_msg[app.scr_msg_line].Append(source);
                }
                else if (code == 92)
                {
                  // Code 92 starts an escape whose meaning is chosen by nextCode. 71 starts the
                  // message game through msg_game_set and raises wait 5.
                  if (nextCode == 71)
                  {
                    this.msg_game_set(app);
                    app.scr_msg_wait_mode = 0;
                    app.scr_msg_wait = 5;
                  }
                  else if (nextCode == 80)
                  {
                    // 80 puts the placeholder "%@" into the display line and counts it in sel_cnt.
                    // It also widens rnd_line_sta..rnd_line_end to include the current line, which
                    // is the range that code 82 shuffles.
                    source = "%@";
                    ++app.scr_msg_idx;
                    ++app.sel_cnt;
                    if (app.rnd_line_sta > app.scr_msg_line)
                      app.rnd_line_sta = app.scr_msg_line;
                    if (app.rnd_line_end < app.scr_msg_line)
                      app.rnd_line_end = app.scr_msg_line;
                  }
                  else if (nextCode == 85)
                  {
                    // 85 opens a choice (wait 2). An optional next byte d in KEY_DIR_SHARP..57
                    // makes uin_sindo d - KEY_DIR_SHARP + 1; without it uin_sindo is 1. The
                    // selection branch turns this into a branch offset: uin_sindo 2 with pick 1
                    // jumps to message 4011.
                    int depth = app.scr_data[app.scr_msg_idx + 1] & 255;
                    app.uin_sindo = 0;
                    if (depth >= KEY_DIR_SHARP && depth <= 57)
                    {
                      app.uin_sindo = (short) (depth - KEY_DIR_SHARP);
                      ++app.scr_msg_idx;
                    }
                    ++app.uin_sindo;
                    app.scr_msg_wait_mode = 0;
                    app.scr_msg_wait = 2;
                    ++app.scr_msg_idx;
                    // The reveal branches add scr_msg_cnt_add only while not_flip_cnt is 0.
                    // shop_sel_wait replaces the default hold of 1 when it is set.
                    app.not_flip_cnt = 1;
                    if (app.shop_sel_wait != 0)
                      app.not_flip_cnt = app.shop_sel_wait;
                  }
                  else if (nextCode == 67)
                  {
                    // 67 reads one digit into can_idx, the pick used when the menu button
                    // auto-selects; int.Parse throws if the byte is not a digit.
                    app.can_idx = int.Parse(this.sjis_to_unicode(app.scr_data, app.scr_msg_idx + 1, 1));
                    app.scr_msg_idx += 2;
                  }
                  else if (nextCode == 82)
                  {
                    // 82 shuffles the lines from rnd_line_sta to rnd_line_end. They are copied
                    // out, and rnd_idx picks a row of rnd_sel_tbl (0–1 for two lines, 0–7
                    // otherwise). Line i then takes copy rnd_sel_tbl[rnd_idx][i]. The same row
                    // maps the player's pick back to script order in the selection branch.
                    int lineCount = app.rnd_line_end - app.rnd_line_sta + 1;
                    for (int i = 0; i < lineCount; ++i)
                      app.rnd_msg_tmp[i] = app.scr_msg[app.rnd_line_sta + i];
                    if (lineCount == 2)
                      app.rnd_idx = srnd(app) & 1;
                    else
                      app.rnd_idx = srnd(app) & 7;
                    for (int i = 0; i < lineCount; ++i)
                      app.scr_msg[app.rnd_line_sta + i] = app.rnd_msg_tmp[this.rnd_sel_tbl[app.rnd_idx][i]];
                    ++app.scr_msg_idx;
                  }
                  else if (nextCode == 84)
                  {
                    app.kaiwa_sel_flg = 1;
                    app.kaiwa_time = 0;
                    // 84 starts a timed choice. Three digits divided by 10 give kaiwa_time_add,
                    // capped at KEY_DIR_16, so "120" gives 12. The selection branch decides once
                    // kaiwa_time reaches 270. nextCode and the three digits are skipped.
                    app.kaiwa_time_add = (sbyte) (int.Parse(this.sjis_to_unicode(app.scr_data, app.scr_msg_idx + 1, 3)) / 10);
                    if (app.kaiwa_time_add > KEY_DIR_16)
                      app.kaiwa_time_add = KEY_DIR_16;
                    app.scr_msg_idx += 4;
                  }
                  else if (nextCode == 83)
                  {
                    // 83 presets the highlighted pick from one digit and zeroes entry 2 of that
                    // pick's uin_posi row.
                    app.sel_idx = (sbyte) int.Parse(this.sjis_to_unicode(app.scr_data, app.scr_msg_idx + 1, 1));
                    app.scr_msg_idx += 2;
                    app.uin_posi[(int) app.sel_idx][2] = 0;
                  }
                  else if (nextCode == 66 || nextCode == 75 || nextCode == 78 || nextCode == 107)
                  {
                    // 66, 75, 78 and 107 end a page. 78 also arms mov_next_chk, and 66 sets
                    // bup_not_clr, which later calls pass to cptDraw_clr.
                    if (nextCode == 78)
                      app.mov_next_chk = true;
                    else if (nextCode == 66)
                      app.bup_not_clr = true;
                    ++app.scr_msg_idx;
                    // A normal page end raises wait 1. A page with a command block but no visible
                    // text goes to flush instead: wait 4, with mode 1 for 107. If every command on
                    // it was kind 106 it goes to wait 6, which the outer loop answers by loading
                    // the next message at once. Other pages call setHideScrWindow.
                    if (app.top_msg_flg == 0)
                    {
                      app.scr_msg_wait_mode = 0;
                      app.scr_msg_wait = 1;
                      if (noText != 0 && hasCommand != 0)
                      {
                        if (nextCode == 107)
                        {
                          app.scr_msg_wait_mode = 1;
                          app.scr_msg_wait = 4;
                        }
                        else
                        {
                          app.scr_msg_wait_mode = 0;
                          app.scr_msg_wait = 4;
                        }
                        if (onlyJumpCmd == 1)
                          app.scr_msg_wait = 6;
                        this.checkHideScrWindow();
                      }
                      else
                        this.setHideScrWindow();
                    }
                    else
                    {
                      StringBuilder stringBuilder2 = new StringBuilder();
                      this.del_msg_com(app, app.scr_msg[app.scr_msg_line]);
                      this.del_msg_str(app, stringBuilder2, app.scr_msg[app.scr_msg_line]);
                      app.scr_msg[app.scr_msg_line] = stringBuilder2.ToString();
                      if (app.scr_msg_line > 0)
                      {
                        app.scr_msg[app.scr_msg_line - 1] += app.scr_msg[app.scr_msg_line];
                        app.scr_msg[app.scr_msg_line] = string.Empty;
                        app.scr_msg_line = 0;
                      }
                      app.top_msg_flg = 2;
                      topMsgState = 0;
                    }
                  }
                  else if (nextCode == 87)
                  {
                    // 87 loads a pause of KEY_DIR_16 elements into scr_msg_wait_cnt and raises
                    // wait 1.
                    app.scr_msg_wait_cnt = KEY_DIR_16;
                    app.scr_msg_wait_mode = 0;
                    app.scr_msg_wait = 1;
                    ++app.scr_msg_idx;
                  }
                  else if (nextCode == 77)
                  {
                    // 77 reads one digit into uin_cnt_max.
                    app.uin_cnt_max = (sbyte) int.Parse(this.sjis_to_unicode(app.scr_data, app.scr_msg_idx + 1, 1));
                    app.scr_msg_idx += 2;
                  }
                  else if (nextCode == 69 || nextCode == 70)
                  {
                    // 69 and 70 end the message like the 255 end code, but they also request a key
                    // wait (sys_msg_key_wait_req) and zero the scroll offsets; 70 also sets
                    // not_flip_cnt to 3. A text-free page with commands goes to flush (wait 4)
                    // instead of wait 1.
                    if (nextCode == 70)
                      app.not_flip_cnt = 3;
                    app.wk_scr_ofs_x = 0;
                    app.wk_scr_ofs_y = 0;
                    app.wk_scr_ofs_chr = 0;
                    sys_msg_key_wait_req = 1;
                    app.scr_msg_idx_mem = app.scr_msg_idx;
                    app.scr_msg_idx = -1;
                    if (app.old_scr_msg_wait == 0)
                    {
                      app.scr_msg_wait_mode = 0;
                      app.scr_msg_wait = 1;
                    }
                    if (noText != 0 && hasCommand != 0)
                    {
                      app.scr_msg_wait_mode = 0;
                      app.scr_msg_wait = 4;
                    }
                  }
                  else if (nextCode >= KEY_DIR_SHARP && nextCode <= 57)
                  {
                    // A byte in KEY_DIR_SHARP..57 after code 92 arms clearLine for the next line
                    // end.
                    clearLine = 1;
                  }
                }
                else
                {
                  // Any other byte is a one-byte character. KEY_DIR_23 instead opens a command
                  // block whose kind is the next byte: 110 inserts a name, 84 switches to
                  // top-message mode, 98 inserts a work string, and 81 and 113 insert a number.
                  // Kind 81 is formatted by get_str_large_num and kind 113 plainly. Any kind other
                  // than 106 clears onlyJumpCmd.
                  source = this.sjis_to_unicode(app.scr_data, app.scr_msg_idx - 1, 1);
                  if (code == KEY_DIR_23)
                  {
                    int endFound = 0;
                    int nameCmd = 0;
                    int workStrCmd = 0;
                    int numCmd = 0;
                    code = app.scr_data[app.scr_msg_idx] & 255;
                    hasCommand = 1;
                    if (code != 106)
                      onlyJumpCmd = 0;
                    if (code == 110)
                      nameCmd = 1;
                    else if (code == 84)
                    {
                      app.top_msg_flg = 1;
                      topMsgState = 1;
                    }
                    else if (code == 98)
                      workStrCmd = 1;
                    else if (code == 81)
                      numCmd = 1;
                    else if (code == 113)
                      numCmd = 2;
                    // Collects the block into source, which starts with the opening delimiter
                    // followed by the kind byte. Collection stops before a 0 or 255, which is left
                    // unread, or after consuming a closing KEY_DIR_23, which is not added.
                    do
                    {
                      code = app.scr_data[app.scr_msg_idx] & 255;
                      if (code == 0 || code == 255)
                      {
                        endFound = 1;
                      }
                      else
                      {
                        if (code != KEY_DIR_23)
                        {
                          stringBuilder1.Append(source);
                          stringBuilder1.Append(this.sjis_to_unicode(app.scr_data, app.scr_msg_idx, 1));
                          source = stringBuilder1.ToString();
                          stringBuilder1.Length = 0;
                        }
                        else
                          endFound = 1;
                        ++app.scr_msg_idx;
                      }
                    }
                    while (endFound == 0);
                    // Name block: index 2 is the name number and index 3 the length, with "A"
                    // meaning 10. Numbers 0–7 take that many leading characters of
                    // ply_name_tbl[n], or fewer if the name is shorter. Number 8 shows a counter
                    // picked by the first set flag among scr_flg 201, 202, 221 and 222. Higher
                    // numbers read tougijyou_emy_grp_name.
                    if (nameCmd != 0)
                    {
                      int nameNo = int.Parse(source.Substring(2, 1));
                      string lenStr = source.Substring(3, 1);
                      int nameLen;
                      if (lenStr == "A")
                        nameLen = 10;
                      else
                        nameLen = int.Parse(lenStr);
                      if (nameNo < 8)
                      {
                        if (nameLen > app.ply_name_tbl[nameNo].Length)
                          nameLen = app.ply_name_tbl[nameNo].Length;
                        source = app.ply_name_tbl[nameNo].Substring(0, nameLen);
                      }
                      else if (nameNo == 8)
                      {
                        if (app.scr_flg[201] != 0)
                          source = string.Empty + (object) this.slong_get(app, app.scr_hensu, 1079);
                        else if (app.scr_flg[202] != 0)
                          source = string.Empty + (object) app.btl_total_dam;
                        else if (app.scr_flg[221] != 0)
                          source = string.Empty + (object) (app.scr_hensu[764] + 1);
                        else if (app.scr_flg[222] != 0)
                          source = string.Empty + (object) (app.btl_toppa_klv + 1);
                      }
                      else
                        source = this.tougijyou_emy_grp_name[app.scr_hensu[KEY_DIR_4] * 4 * 3 + app.scr_hensu[KEY_DIR_5] * 4 + app.scr_hensu[KEY_DIR_SHARP]];
                      // The group-name index is hensu[KEY_DIR_4]*12 + hensu[KEY_DIR_5]*4 +
                      // hensu[KEY_DIR_SHARP], so 1, 2 and 3 give 23. The substituted text counts
                      // in full toward reveal and also goes to a_msg.
                      addLen = source.Length;
                      app.a_msg[app.scr_msg_line].Append(source);
                    }
                    else if (workStrCmd != 0)
                    {
                      // Work-string block: index 2 picks a code_put_work_str slot. If the string
                      // holds "%C", the text from index 3 up to the next "%C" found from index 3
                      // is kept and written back, so later uses see only that part. The display
                      // line gets the marker "%w2", while a_msg gets the real text and addLen its
                      // length.
                      int workNo = int.Parse(source.Substring(2, 1));
                      string workStr = source = app.code_put_work_str[workNo];
                      addLen = source.Length;
                      if (source.IndexOf("%C") >= 0)
                      {
                        int endPos = source.IndexOf("%C", 3);
                        workStr = source.Substring(3, endPos - 3);
                        addLen = workStr.Length;
                        app.code_put_work_str[workNo] = workStr;
                      }
                      source = "%w2";
                      app.a_msg[app.scr_msg_line].Append(workStr);
                    }
                    else if (numCmd != 0)
                    {
                      // Number block: index 3 picks scr_flg (0) or scr_hensu (anything else), and
                      // index 4 is a digit added to the value. Index 6 up to, but not including,
                      // the last character is the variable number. Flag 12 holding 5 with addend 1
                      // shows 6. Parse failures and bad indexes are caught and the fixed error
                      // text is shown instead.
                      try
                      {
                        int valueType = int.Parse(source.Substring(3, 1));
                        int addValue = int.Parse(source.Substring(4, 1));
                        int valueNo = int.Parse(source.Substring(6, source.Length - 6 - 1));
                        if (valueType == 0)
                        {
                          if (numCmd == 1)
                            source = this.get_str_large_num(app, app.scr_flg[valueNo] + addValue, 1);
                          else
                            source = string.Empty + (object) (app.scr_flg[valueNo] + addValue);
                        }
                        else if (numCmd == 1)
                          source = this.get_str_large_num(app, app.scr_hensu[valueNo] + addValue, 1);
                        else
                          source = string.Empty + (object) (app.scr_hensu[valueNo] + addValue);
                        addLen = source.Length;
                        app.a_msg[app.scr_msg_line].Append(source);
                      }
                      catch (Exception)
                      {
                        source = "##エラー##";
                        addLen = source.Length;
                        app.a_msg[app.scr_msg_line].Append(source);
                      }
                    }
                  }
                  else
                  {
                    // An ordinary visible character counts one toward reveal and marks the page as
                    // having text.
                    noText = 0;
                    app.msg_null_flg = 0;
                    addLen = 1;
                    app.a_msg[app.scr_msg_line].Append(source);
                  }
                  // Runs when top_msg_flg is set but topMsgState is 0, meaning the top message was
                  // not opened by a command in this pass or was closed by a page end. Wait 4
                  // flushes what has been collected, and scr_msg_idx returns to codeStart so this
                  // element is parsed again afterwards. topMsgState 2 keeps it off the display
                  // line for now.
                  if (app.top_msg_flg != 0 && topMsgState == 0)
                  {
                    app.top_msg_flg = 0;
                    app.scr_msg_wait = 4;
                    topMsgState = 2;
                    app.scr_msg_idx = codeStart;
                  }
                }
                // Every consumed non-zero byte clears old_scr_msg_wait, so the post-flush
                // suppression of end and line-end waits lasts only until real content follows.
                app.old_scr_msg_wait = 0;
                if (app.top_msg_flg != 2 && topMsgState != 2 && app.scr_msg_line < 3)
                {
                  stringBuilder1.Append(app.scr_msg[app.scr_msg_line]);
                  stringBuilder1.Append(source);
                  app.scr_msg[app.scr_msg_line] = stringBuilder1.ToString();
                  stringBuilder1.Length = 0;
                  app.scr_msg_cnt[app.scr_msg_line] += (short) addLen;
                  app.scr_msg_cnt_max += (short) (addLen * KEY_DIR_6);
                }
              }
            }
          }
        }
        while (app.scr_msg_idx != -1 && (mode == 1 || app.scr_msg_spd == 0 && app.scr_msg_wait == 0 && app.scr_msg_wait_cnt == 0));
        // Wait 6 means the page held only kind-106 commands: its codes are applied, the next
        // message is set, and parsing restarts without returning.
        repeat = 0;
        if (app.scr_msg_wait == 6)
        {
          this.scr_msg_code_set(app);
          this.next_msg_set(app, 0);
          repeat = 1;
        }
      }
      while (repeat != 0);
      // A page end may have called setHideScrWindow; if the window is now hidden, only the draw is
      // cleared this frame.
      if (this.isHideScrWindow())
      {
        this.cptDraw_clr(app, app.bup_not_clr);
        return 1;
      }
      // Soft-key labels are cleared on every call except during the message game (wait 5); the
      // code below may set them again.
      if (app.scr_msg_wait != 5)
      {
        app.sftKeyChg = 0;
        app.sftKeyChg2 = 0;
      }
      // While an effect runs (low seven bits of efe_draw_flg are 1, 2 or 3), or while effect
      // requests exceed tefe_lock_cnt outside gamPha KEY_DIR_MAX, bits 8 and 512 of cptDrw are
      // cleared unless mov_next_flg is set.
      app.cptDrw |= app.msgFlg;
      if ((app.efe_draw_flg & 127) == 2 || (app.efe_draw_flg & 127) == 3 || (app.efe_draw_flg & 127) == 1 || shared_data.effect_req_cnt > app.tefe_lock_cnt && app.gamPha != KEY_DIR_MAX)
      {
        if (!app.mov_next_flg)
          app.cptDrw &= -521;
      }
      // All input handling below runs only in mode 0.
      if (mode == 0)
      {
        app.map_rewrite_flg = 1;
        // Skip is offered only on screens 4 and KEY_DIR_8 of scr_hensu[3], with history, warp
        // message, scr_hensu[276] and flags 136/137 all clear. A double tap or soft key 1 sets
        // scr_flg[136] to 2 and drops the current message and character moves, then calls
        // next_msg_set(app, 1). In the first KEY_DIR_16 top-message slots, field 6 is capped at 2,
        // and slots with field 5 above 0 get 9999 in field 0 and empty text.
        if (app.scr_flg[137] == 0 && (app.scr_hensu[3] == 4 || app.scr_hensu[3] == KEY_DIR_8) && app.rireki_disp_flg == 0 && app.mes_worp_flg == 0 && app.scr_hensu[276] == 0 && app.scr_flg[136] == 0)
        {
          app.sftKeyChg = KEY_DIR_3;
          if (double_touch_chk(-1) || (app.joyTrg & _KEY_DIR_SOFT1) != 0L)
          {
            this.snd_req_sub(app, KEY_DIR_9, 1);
            app.scr_flg[136] = 2;
            app.scr_msg_wait_mode = 0;
            app.old_scr_msg_wait = 0;
            app.scr_msg_wait = 1;
            app.scr_msg_idx = -1;
            app.move_act_flg = app.move_chr_cnt = 0;
            this.next_msg_set(app, 1);
            for (int i = 0; i < KEY_DIR_16; ++i)
            {
              if (app.top_msg_tbl[i][6] > 2)
                app.top_msg_tbl[i][6] = 2;
              if (app.top_msg_tbl[i][5] > 0)
              {
                app.top_msg_tbl[i][0] = 9999;
                app.top_msg[i] = string.Empty;
              }
            }
            double_touch_init(false);
            return 1;
          }
        }
        // History is offered unless flag 177 is set, a skip is under way (scr_flg[136] 2) or one
        // of the listed state values holds. Bit 512 or the history button opens it. During a
        // choice the option count is stashed in uin_cnt_copy; during waits 3, 4, 8 and 9 the draw
        // is cleared.
        if (app.scr_flg[177] == 0 && app.scr_flg[136] != 2)
        {
          if (app.rireki_disp_flg == 0 && app.yad_plate_flg == 0 && app.scr_hensu[277] != 5 && app.scr_hensu[301] == 0 && app.scr_msg_shop_msg_flg == 0 && app.scr_hensu[277] != 8 && app.scr_hensu[277] != 9 && app.scr_hensu[277] != 4 && app.scr_hensu[277] != 10 && app.scr_hensu[277] != KEY_DIR_SC_DN && (app.scr_hensu[276] == 0 || app.scr_hensu[277] != 0 && app.scr_hensu[277] != 2))
          {
            app.sftKeyChg2 = KEY_DIR_27;
            if ((app.joyTrg & 512L) != 0L || this.hp_history_btn_chk(1))
            {
              this.snd_req_sub(app, KEY_DIR_9, 1);
              this.rireki_init(app);
              if (app.scr_msg_wait == 2)
              {
                if (app.uin_cnt > 0)
                  app.uin_cnt_copy = app.uin_cnt;
                app.uin_cnt = 0;
              }
              else if (app.scr_msg_wait == 3 || app.scr_msg_wait == 9 || app.scr_msg_wait == 4 || app.scr_msg_wait == 8)
                this.cptDraw_clr(app, app.bup_not_clr);
              return 1;
            }
          }
        }
        // Choice wait. The options are cycled as uin_cnt/2 entries. uin_cnt is zeroed at the end
        // of this branch, so input is handled only on calls where it has been filled again.
        if (app.scr_msg_wait == 2)
        {
          if (app.uin_cnt > 0)
          {
            // autoSelect marks a pick made by a shortcut button, which commits at once and skips
            // the shuffle mapping. decided is 1 for a confirmed touch or soft-key pick and 2 when
            // the confirmation delay scr_msg_sel_wait runs out.
            bool autoSelect = false;
            int decided = 0;
            if (app.scr_msg_sel_wait == 0)
            {
              // With KEY_DIR_2 set in mnuFlg, the button picks can_idx. If can_idx is -1, it picks
              // sel_cnt/2 - 1 when there are at least four placeholders (6 gives 2), and 0
              // otherwise.
              if ((app.mnuFlg & KEY_DIR_2) != 0)
              {
                int buttonMask = SYS_KEY_BUTTON_ON;
                app.sftKeyChg = 3;
                if ((app.joyTrg & buttonMask) != 0L)
                {
                  if (app.can_idx == -1)
                  {
                    if (app.sel_cnt >= 4)
                      app.sel_idx = (short) (app.sel_cnt / 2 - 1);
                    else
                      app.sel_idx = 0;
                  }
                  else
                    app.sel_idx = (short) app.can_idx;
                  autoSelect = true;
                }
              }
              else if (app.scr_hensu[3] == KEY_DIR_9 || app.scr_hensu[3] == KEY_DIR_10 || app.scr_hensu[3] == KEY_DIR_11 || app.scr_hensu[3] == KEY_DIR_17 || app.scr_hensu[3] == KEY_DIR_18 || app.scr_hensu[3] == KEY_DIR_16 || app.scr_hensu[3] == KEY_DIR_22)
              {
                // On the listed scr_hensu[3] screens, the button picks 9 on screen KEY_DIR_16 and
                // 2 on the others.
                int buttonMask = SYS_KEY_BUTTON_ON;
                if ((app.joyTrg & buttonMask) != 0L)
                {
                  if (app.scr_hensu[3] == KEY_DIR_16)
                    app.sel_idx = 9;
                  else
                    app.sel_idx = 2;
                  autoSelect = true;
                }
              }
              else if (app.scr_hensu[3] == 4 && app.scr_flg[KEY_DIR_ALL] != 0)
              {
                // On screen 4 with flag KEY_DIR_ALL set, soft key 1 picks 9.
                app.sftKeyChg = 3;
                if ((app.joyTrg & _KEY_DIR_SOFT1) != 0L)
                {
                  app.sel_idx = 9;
                  autoSelect = true;
                }
              }
              // Touch and soft-key picks (bits of 114688) are read only when no bit of 1225 is
              // held in joyCnt and no shortcut fired. Tapping the highlighted pick confirms it. On
              // the listed screens, with touch_mode 0, or with yad_plate_flg 2, another pick only
              // moves the cursor with a sound; elsewhere it confirms directly. Either way the
              // cursor moves to the tapped pick.
              if ((app.joyCnt & 1225L) == 0L && !autoSelect && (app.joyTrg & 114688L) != 0L)
              {
                int keyIdx = this.get_sc_key_idx(app.joyTrg & 114688L);
                if (app.sel_idx == keyIdx)
                  decided = 1;
                else if (this.touch_mode == 0 || app.scr_hensu[3] == 4 || app.scr_hensu[3] == KEY_DIR_8 || app.scr_hensu[3] == KEY_DIR_9 || app.scr_hensu[3] == KEY_DIR_10 || app.scr_hensu[3] == KEY_DIR_16 || app.scr_hensu[3] == KEY_DIR_11 || app.scr_hensu[3] == KEY_DIR_22 || app.scr_hensu[3] == KEY_DIR_18 || app.yad_plate_flg == 2)
                  this.snd_req_sub(app, KEY_DIR_8, 1);
                else
                  decided = 1;
                app.sel_idx = (short) keyIdx;
              }
            }
            else
            {
              // The delay counts down once per call; reaching 0 commits the pick without a second
              // sound.
              --app.scr_msg_sel_wait;
              if (app.scr_msg_sel_wait == 0)
                decided = 2;
            }
            // Nothing is decided while a delay runs or while scr_msg_draw_chk is non-zero.
            if (app.scr_msg_sel_wait == 0 && app.scr_msg_draw_chk == 0)
            {
              if (autoSelect || decided != 0 || (app.joyTrg & _KEY_DIR_SELECT) != 0L || app.kaiwa_sel_flg != 0 && app.kaiwa_time >= 270)
              {
                // For decided or _KEY_DIR_SELECT with yad_plate_flg 0–2, this pass only plays the
                // sound and starts the KEY_DIR_1 delay; the commit follows when decided becomes 2.
                // Shortcut picks, and other yad_plate_flg values, commit here at once.
                if (decided != 2 && !autoSelect && (app.yad_plate_flg == 0 || app.yad_plate_flg == 1 || app.yad_plate_flg == 2))
                {
                  this.snd_req_sub(app, KEY_DIR_9, 1);
                  if (decided != 0 || (app.joyTrg & _KEY_DIR_SELECT) != 0L)
                    app.scr_msg_sel_wait = KEY_DIR_1;
                }
                else
                {
                  if (autoSelect || decided == 1 || decided == 0 && (app.joyTrg & _KEY_DIR_SELECT) != 0L)
                    this.snd_req_sub(app, KEY_DIR_9, 1);
                  app.scr_msg_wait_mode = 0;
                  app.scr_msg_wait = 0;
                  // Shuffled options are mapped back to script order through the rnd_sel_tbl row:
                  // with row {2,0,1}, displayed pick 0 becomes 2. The pick goes to scr_hensu[4],
                  // and chk_scr_msg looks up message 4000 + pick + (uin_sindo - 1) × 10.
                  if (!autoSelect && app.rnd_idx != -1)
                    app.sel_idx = (short) this.rnd_sel_tbl[app.rnd_idx][(int) app.sel_idx];
                  app.scr_hensu[4] = app.sel_idx;
                  app.scr_msg_idx = this.chk_scr_msg(app, app.scr_msg_idx, 4000 + app.sel_idx + (app.uin_sindo - 1) * 10);
                  // The per-message request flags and bit 8 of cptDrw are cleared so none of the
                  // old message's requests carry into the chosen branch.
                  this.scr_msg_clr(app);
                  app.scr_bgm_req_flg = 0;
                  app.scr_snd_req_flg = 0;
                  app.mes_medal_flg = 0;
                  app.mes_gold_flg = 0;
                  app.mes_vib_flg = 0;
                  app.mes_fuki_bit = 0;
                  app.mes_flg_bit = app.mes_hen_bit = app.mes_befe_bit = app.item_set_flg = app.item_clr_flg = app.top_msg_set_flg = app.tefe_set_flg = 0;
                  app.mes_flg_hen_rnd_bit = app.mes_flg_hen_rnd_cnt = 0;
                  app.mes_kakin_point_flg = 0;
                  app.mes_quest_count_flg = 0;
                  app.cptDrw &= -9;
                  if (app.scr_hensu[7] == 0)
                    app.map_rewrite_flg = 1;
                  this.bup_set(app, 0, 3);
                  // not_flip_cnt is 3 by default, 0 on screen KEY_DIR_19, and 4 on screens
                  // KEY_DIR_9 and KEY_DIR_10.
                  app.not_flip_cnt = 3;
                  if (app.scr_hensu[3] == KEY_DIR_19)
                    app.not_flip_cnt = 0;
                  else if (app.scr_hensu[3] == KEY_DIR_9 || app.scr_hensu[3] == KEY_DIR_10)
                    app.not_flip_cnt = 4;
                  // If the mnuFlg bit tested by USER_KEY_BUTTON_MAX is set, bit 64 is cleared in
                  // mnuFlg and cptDrw, and cur_col is restored from last_cur_col.
                  if ((app.mnuFlg & USER_KEY_BUTTON_MAX) != 0)
                  {
                    app.mnuFlg &= -65;
                    app.cptDrw &= -65;
                    app.cur_col = app.last_cur_col;
                    app.map_rewrite_flg = 1;
                  }
                  this.checkClearSetumeiWinCtrl(app);
                }
              }
              else if ((app.joyCnt & 8L) != 0L)
              {
                ++app.sel_idx;
                app.sel_idx %= (short) (app.uin_cnt / 2);
                this.snd_req_sub(app, KEY_DIR_8, 1);
              }
              else if ((app.joyCnt & 1L) != 0L)
              {
                --app.sel_idx;
                if (app.sel_idx < 0)
                  app.sel_idx += (short) (app.uin_cnt / 2);
                this.snd_req_sub(app, KEY_DIR_8, 1);
              }
            }
            // uin_cnt_copy keeps the count seen this call, since uin_cnt is zeroed just below.
            app.uin_cnt_copy = app.uin_cnt;
          }
          app.uin_cnt = 0;
        }
        else if (app.scr_msg_wait == 5)
        {
          // The message-game wait ends only when scr_hensu[276] is 1. The message then advances,
          // bup and choice state are reset, and exitMessageGameWait runs.
          if (app.scr_hensu[276] == 1)
          {
            app.scr_hensu[276] = 0;
            this.next_msg_set(app, 0);
            this.bup_init(app);
            app.uin_cnt_copy = 0;
            app.uin_cnt_max = 0;
            app.uin_cnt = 0;
            app.sel_idx = 0;
            app.uin_sindo = 0;
            app.map_rewrite_flg = 1;
            app.cptDrw &= -9;
            this.exitMessageGameWait(app);
          }
        }
        else if (app.scr_msg_wait == 3 || app.scr_msg_wait == 9)
        {
          // Page-end wait. bup_not_clr is read before any next_msg_set here, so the final
          // cptDraw_clr uses the value held when this branch began. Effects are driven first; the
          // fairy return or the next message is handled only after they finish and effect requests
          // are within tefe_lock_cnt.
          bool flag = app.bup_not_clr;
          if (app.efe_draw_flg != 0)
          {
            if ((app.efe_draw_flg & 128) == 0)
              this.disp_efe_ctrl(app);
            else
              app.efe_draw_flg = 0;
          }
          else if (shared_data.effect_req_cnt <= app.tefe_lock_cnt)
          {
            // Fairy return under scr_flg[74]. State 1 calls fairy_move_chk three times, points all
            // three targets at the player's position and moves to state 3. Any other state waits
            // until all three fairies stand on their targets, or scr_hensu[270] is negative, and
            // then clears both flags.
            if (app.fairy_end_flg != 0)
            {
              if (app.scr_flg[74] == 0)
              {
                app.fairy_end_flg = 0;
              }
              else if (app.fairy_end_flg == 1)
              {
                this.fairy_move_chk(app, app.gchr_spd[app.plyIdx], 0);
                this.fairy_move_chk(app, app.gchr_spd[app.plyIdx], 0);
                this.fairy_move_chk(app, app.gchr_spd[app.plyIdx], 0);
                app.fairy_obj_x[0] = app.gchr_x[app.plyIdx];
                app.fairy_obj_y[0] = app.gchr_y[app.plyIdx];
                app.fairy_obj_x[1] = app.gchr_x[app.plyIdx];
                app.fairy_obj_y[1] = app.gchr_y[app.plyIdx];
                app.fairy_obj_x[2] = app.gchr_x[app.plyIdx];
                app.fairy_obj_y[2] = app.gchr_y[app.plyIdx];
                app.fairy_end_flg = 3;
              }
              else
              {
                int arrived = 0;
                if (app.scr_hensu[270] >= 0)
                {
                  for (int i = 0; i < 3; ++i)
                  {
                    if (app.fairy_x[i] == app.fairy_obj_x[i] && app.fairy_y[i] == app.fairy_obj_y[i])
                      ++arrived;
                  }
                }
                else
                  arrived = 3;
                if (arrived >= 3)
                {
                  app.scr_flg[74] = 0;
                  app.fairy_end_flg = 0;
                }
              }
            }
            else if (app.move_chr_cnt == 0 || app.scr_msg_wait_mode != 0 || (app.move_aft_eve != -1 && app.move_chr_cnt == 1 || app.mov_next_chk))
            {
              // The page advances when no character is moving, the wait mode is non-zero, only the
              // after-event character is still moving, or code 78 armed mov_next_chk, which
              // becomes mov_next_flg here.
              if (app.mov_next_chk)
              {
                app.mov_next_flg = true;
                app.mov_next_chk = false;
              }
              this.next_msg_set(app, 0);
            }
          }
          this.cptDraw_clr(app, flag);
          shared_data.sys_window_flg |= 1;
        }
        else if (app.scr_msg_wait == 4 || app.scr_msg_wait == 8)
        {
          // Flush wait. Codes are applied and the page is cleared. old_scr_msg_wait is set so the
          // line-end and end codes that follow do not raise another wait. The wait and its mode
          // are saved before scr_msg_clr and become 3 with the same mode, or 9 when the wait was
          // 8; both are handled by the page-end branch.
          this.scr_msg_code_set(app);
          this.cptDraw_clr(app, app.bup_not_clr);
          app.old_scr_msg_wait = 1;
          int prevWait = app.scr_msg_wait;
          int prevWaitMode = app.scr_msg_wait_mode;
          this.scr_msg_clr(app);
          if (prevWait == 8)
          {
            app.scr_msg_wait = 9;
          }
          else
          {
            app.scr_msg_wait = 3;
            app.scr_msg_wait_mode = (sbyte) prevWaitMode;
          }
          this.mes_chr_make_chk(app);
          shared_data.sys_window_flg |= 1;
        }
        else if (msgProcessed == 0 && (app.efe_draw_flg == 0 || (app.efe_draw_flg & 128) != 0) && (shared_data.effect_req_cnt <= app.tefe_lock_cnt || app.gamPha == KEY_DIR_MAX))
        {
          // Nothing was parsed this call and no effect is running. Advance is taken on
          // _KEY_DIR_SELECT (pad or held) for a non-null message, when a mov_next page's movement
          // is done, or for a null message whose effect has bit 128 and needs no key.
          if (app.msg_null_flg == 0 && !app.mov_next_flg && ((app.joyCntPad & _KEY_DIR_SELECT) != 0L || (app.joyCnt & _KEY_DIR_SELECT) != 0L) || app.mov_next_flg && (app.move_chr_cnt == 0 || app.move_aft_eve != -1 && app.move_chr_cnt == 1) || app.msg_null_flg == 1 && (app.efe_draw_flg & 128) != 0 && app.efe_draw_key_wait == 0)
          {
            if (app.joyCntPad == 0L)
              app.joyCntPadCnt = 10L;
            // An ended effect with no key wait counts as fully shown, so the same press advances.
            if ((app.efe_draw_flg & 128) != 0 && app.efe_draw_key_wait == 0)
              app.scr_msg_put_cnt = app.scr_msg_cnt_max;
            app.mov_next_flg = false;
            // A first press shows the rest of the page at once and sets joy_wait 3. Once
            // everything is shown, the press stops the sound and calls next_msg_set(app, 1).
            if (app.scr_msg_draw_chk <= 0)
            {
              if (app.scr_msg_put_cnt < app.scr_msg_cnt_max)
              {
                app.scr_msg_put_cnt = app.scr_msg_cnt_max;
                app.joy_wait = 3L;
              }
              else
              {
                this.snd_stop(app, 1);
                this.next_msg_set(app, 1);
              }
            }
          }
          else
          {
            // Reveal step: scr_msg_put_cnt grows by scr_msg_cnt_add per call while not_flip_cnt is
            // 0, clamped to scr_msg_cnt_max. sys_save[6] equal to 2 shows everything at once.
            if (app.not_flip_cnt == 0)
              app.scr_msg_put_cnt += app.scr_msg_cnt_add;
            if (app.scr_msg_put_cnt >= app.scr_msg_cnt_max || app.sys_save[6] == 2)
              app.scr_msg_put_cnt = app.scr_msg_cnt_max;
            // While a name window is shown and text is still appearing, msg_se_flg 3 is raised at
            // most once per 0.24 s of Time.time.
            if (app.name_win_cod != 999 && app.name_win_idx != 0 && app.scr_msg_put_cnt < app.scr_msg_cnt_max && Time.time - app.time_f >= 0.24f)
            {
              app.time_f = Time.time;
              app.msg_se_flg = 3;
            }
          }
        }
        else
        {
          // The same reveal step applies while text was parsed this call or an effect runs; on a
          // mov_next page the effect is also driven here.
          if (app.not_flip_cnt == 0)
            app.scr_msg_put_cnt += app.scr_msg_cnt_add;
          if (app.scr_msg_put_cnt >= app.scr_msg_cnt_max || app.sys_save[6] == 2)
            app.scr_msg_put_cnt = app.scr_msg_cnt_max;
          if (app.mov_next_flg && app.efe_draw_flg != 0)
          {
            if ((app.efe_draw_flg & 128) == 0)
              this.disp_efe_ctrl(app);
            else
              app.efe_draw_flg = 0;
          }
          if (app.name_win_cod != 999 && app.name_win_idx != 0 && app.scr_msg_put_cnt < app.scr_msg_cnt_max && Time.time - app.time_f >= 0.24f)
          {
            app.time_f = Time.time;
            app.msg_se_flg = 3;
          }
        }
      }
      result = 1;
    }
    else
    {
      // Script side: each iteration reads one opcode at scr_idx with get_scr_code selector 0.
      // Operands use selector 1 or 2 and sit 2 apart. The loop runs until an opcode opens a
      // message or sets stop.
      int stop = 0;
      app.uin_sindo = 0;
      // Leaving message mode clears scr_msg_shop_msg_flg.
      if (app.scr_msg_idx == -1 && app.scr_msg_shop_msg_flg != 0)
        app.scr_msg_shop_msg_flg = 0;
      do
      {
        int op = this.get_scr_code(app, app.scr_idx++, 0);
        int arg1;
        int arg2;
        int arg3;
        int arg4;
        int arg5;
        int tableAddr;
        int indexAddr;
        int tableIdx;
        // Opcodes not listed do nothing, so the next position is read as an opcode.
        switch (op)
        {
          // Op 23 sets flag arg1 to arg2. For flags 230–399, a non-zero value is written only if
          // flg_eve_sys_set_chk accepts arg1 - 230. Flags KEY_SENSOR_INIT and 65 also go through
          // scr_flg_set.
          case 23:
            arg1 = this.get_scr_code(app, app.scr_idx, 1);
            arg2 = this.get_scr_code(app, app.scr_idx + 2, 1);
            if (arg2 == 0 || arg1 < 230 || arg1 >= 400 || this.flg_eve_sys_set_chk(app, arg1 - 230))
            {
              app.scr_flg[arg1] = (sbyte) arg2;
              if (arg1 == KEY_SENSOR_INIT || arg1 == 65)
                this.scr_flg_set(app, arg1, arg2);
            }
            // Flag 1 turns the event character one step, whatever value is written: facing
            // decreases, and -1 wraps to 3. The next three cases store the player's facing and
            // call world_ride_pos_set when the flag is set to 1 while scr_flg[KEY_DIR_23] is 1, 2
            // or 5. Setting flag KEY_DIR_23 to 2 resets the air_ship values and requests music 9.
            if (arg1 == 1)
            {
              --app.gchr_muki[app.eve_chr_num];
              if (app.gchr_muki[app.eve_chr_num] < 0)
                app.gchr_muki[app.eve_chr_num] = 3;
            }
            else if (arg1 == KEY_SENSOR_INIT && arg2 == 1 && app.scr_flg[KEY_DIR_23] == 1)
            {
              app.scr_flg[KEY_DIR_25] = app.gchr_muki[app.plyIdx];
              this.world_ride_pos_set(app, 0, 2, app.gchr_muki[app.plyIdx]);
            }
            else if (arg1 == 58 && arg2 == 1 && app.scr_flg[KEY_DIR_23] == 2)
            {
              app.scr_flg[KEY_DIR_26] = app.gchr_muki[app.plyIdx];
              this.world_ride_pos_set(app, 1, 2, app.gchr_muki[app.plyIdx]);
            }
            else if (arg1 == 65 && arg2 == 1 && app.scr_flg[KEY_DIR_23] == 5)
            {
              app.scr_flg[KEY_DIR_17] = app.gchr_muki[app.plyIdx];
              this.world_ride_pos_set(app, 2, 2, app.gchr_muki[app.plyIdx]);
            }
            else if (arg1 == KEY_DIR_23 && arg2 == 2)
            {
              app.air_ship_ofy = 0;
              app.air_ship_addy = KEY_DIR_SC_UP;
              app.airship_chg_wait = KEY_DIR_SC_UP;
              this.bgm_req(app, 9, 0, 0);
            }
            // Every flag write except KEY_DIR_22 sets chrMakChk, which end opcode 0 checks before
            // rebuilding characters.
            app.scr_idx += 4;
            if (arg1 != KEY_DIR_22)
              app.chrMakChk = true;
            break;
          // Op 24 sets variable arg1 to arg2. Numbers 3996–3999 act as commands: 3998 stores an
          // analytics value, and 3999 sends it (1 if none was stored) and clears it. 3996 stores a
          // trophy number, and 3997 passes it to scr_trophy_set. arg1 -1 skips the write.
          case 24:
            arg1 = this.get_scr_code(app, app.scr_idx, 1);
            arg2 = this.get_scr_code(app, app.scr_idx + 2, 1);
            if (arg1 == 3998)
            {
              gameSystem.code_analytics_value = arg2;
              arg1 = -1;
            }
            else if (arg1 == 3999)
            {
              if (gameSystem.code_analytics_value == 0)
                gameSystem.code_analytics_value = 1;
              this.analytics_send_idx(app, arg2, (long) gameSystem.code_analytics_value);
              gameSystem.code_analytics_value = 0;
              arg1 = -1;
            }
            else if (arg1 == 3996)
            {
              this.code_trophy_num = arg2;
              arg1 = -1;
            }
            else if (arg1 == 3997)
            {
              this.scr_trophy_set(app, this.code_trophy_num, arg2);
              arg1 = -1;
            }
            else if (arg1 == KEY_DIR_SC_UP)
            {
              // Variable KEY_DIR_SC_UP keeps only 2. A value of 3 becomes srnd(app) %
              // (scr_hensu[298] + 1), and 14 becomes 30000 + makParDat[0]. Anything else becomes
              // 0.
              if (arg2 != 2)
              {
                if (arg2 == 3)
                  arg2 = srnd(app) % (app.scr_hensu[298] + 1);
                else if (arg2 == 14)
                  arg2 = 30000 + app.makParDat[0];
                else
                  arg2 = 0;
              }
            }
            if (arg1 >= 0)
              app.scr_hensu[arg1] = (short) arg2;
            // Writing to variable 278 runs event checks. 0 stores 9999 in variable 275, runs
            // eve_msg_go_chk_sub with it, and sets flag 230 + map_msg_eve when that is below 7000
            // and allowed. 1 runs eve_msg_go_chk, and 2 reruns the sub-check with variable 275.
            // Writing 9998 to 275 replaces it with chk_event's result; writing to 301 builds the
            // shop menu.
            if (arg1 == 278)
            {
              if (arg2 == 0)
              {
                arg3 = 9999;
                app.scr_hensu[275] = (short) arg3;
                this.eve_msg_go_chk_sub(app, (short) arg3);
                if (arg3 == 9999)
                {
                  arg4 = 230 + app.map_msg_eve;
                  if (arg4 < 7000 && this.flg_eve_sys_set_chk(app, arg4 - 230))
                    app.scr_flg[arg4] = 1;
                }
              }
              else if (arg2 == 1)
                this.eve_msg_go_chk(app);
              else if (arg2 == 2)
                this.eve_msg_go_chk_sub(app, app.scr_hensu[275]);
            }
            else if (arg1 == 275 && arg2 == 9998)
              app.scr_hensu[275] = (short) this.chk_event(app, 0, app.scr_hensu[1090]);
            else if (arg1 == 301)
              this.shop_menu_make(app, app.scr_hensu[301], app.makParDat[0]);
            app.scr_idx += 4;
            app.chrMakChk = true;
            break;
          // Op 25 jumps to arg3 when flag arg1 equals arg2; otherwise it skips its three operands.
          case 25:
            arg1 = this.get_scr_code(app, app.scr_idx, 1);
            arg2 = this.get_scr_code(app, app.scr_idx + 2, 1);
            arg3 = this.get_scr_code(app, app.scr_idx + 4, 2);
            if (app.scr_flg[arg1] == arg2)
              app.scr_idx = arg3;
            else
              app.scr_idx += 6;
            break;
          // Op 26 jumps when chk_hensu(arg2, arg3, arg1) is non-zero; otherwise it skips four
          // operands.
          case 26:
            arg1 = this.get_scr_code(app, app.scr_idx, 1);
            arg2 = this.get_scr_code(app, app.scr_idx + 2, 1);
            arg3 = this.get_scr_code(app, app.scr_idx + 4, 1);
            arg4 = this.get_scr_code(app, app.scr_idx + 6, 2);
            if (this.chk_hensu(app, arg2, arg3, arg1) != 0)
              app.scr_idx = arg4;
            else
              app.scr_idx += 8;
            break;
          // Ops 27/28 copy a flag (when op is KEY_DIR_13) or a variable, chosen by the second
          // operand, into the work slot named by the first.
          case 27:
          case 28:
            arg1 = this.get_scr_code(app, app.scr_idx, 2);
            arg2 = this.get_scr_code(app, app.scr_idx + 2, 1);
            if (op == KEY_DIR_13)
              arg2 = app.scr_flg[arg2];
            else
              arg2 = app.scr_hensu[arg2];
            this.set_scr_work(app, arg1, arg2);
            app.scr_idx += 4;
            break;
          // Ops 22/37 open message arg1, read with selector 2 when op is KEY_DIR_8. The sub-number
          // comes from scr_work32 (filled by op 38 and used only once) or from the second operand.
          // A found message makes scr_msg_idx non -1, which ends the loop.
          case 22:
          case 37:
            app.joy_wait = 3L;
            arg1 = this.get_scr_code(app, app.scr_idx, op != KEY_DIR_8 ? 1 : 2);
            if (app.scr_work32 != 0)
            {
              arg2 = app.scr_work32;
              app.scr_work32 = 0;
            }
            else
              arg2 = this.get_scr_code(app, app.scr_idx + 2, 1);
            app.scr_msg_idx = this.chk_scr_msg(app, arg1, arg2);
            if (app.scr_msg_idx != -1)
              this.scr_msg_clr(app);
            app.scr_idx += 4;
            break;
          // Ops 21/32 store the second operand in work slot arg1.
          case 21:
          case 32:
            arg2 = this.get_scr_code(app, app.scr_idx + 2, op != KEY_DIR_7 ? 2 : 1);
            arg1 = this.get_scr_code(app, app.scr_idx, 2);
            this.set_scr_work(app, arg1, arg2);
            app.scr_idx += 4;
            break;
          // Ops 9–14 compare two operands (==, !=, <, >, <=, >= in that order) and jump to the
          // third; otherwise they skip all three.
          case 9:
            arg1 = this.get_scr_code(app, app.scr_idx, 1);
            arg2 = this.get_scr_code(app, app.scr_idx + 2, 1);
            if (arg1 == arg2)
              app.scr_idx = this.get_scr_code(app, app.scr_idx + 4, 2);
            else
              app.scr_idx += 6;
            break;
          case 10:
            arg1 = this.get_scr_code(app, app.scr_idx, 1);
            arg2 = this.get_scr_code(app, app.scr_idx + 2, 1);
            if (arg1 != arg2)
              app.scr_idx = this.get_scr_code(app, app.scr_idx + 4, 2);
            else
              app.scr_idx += 6;
            break;
          case 11:
            arg1 = this.get_scr_code(app, app.scr_idx, 1);
            arg2 = this.get_scr_code(app, app.scr_idx + 2, 1);
            if (arg1 < arg2)
              app.scr_idx = this.get_scr_code(app, app.scr_idx + 4, 2);
            else
              app.scr_idx += 6;
            break;
          case 12:
            arg1 = this.get_scr_code(app, app.scr_idx, 1);
            arg2 = this.get_scr_code(app, app.scr_idx + 2, 1);
            if (arg1 > arg2)
              app.scr_idx = this.get_scr_code(app, app.scr_idx + 4, 2);
            else
              app.scr_idx += 6;
            break;
          case 13:
            arg1 = this.get_scr_code(app, app.scr_idx, 1);
            arg2 = this.get_scr_code(app, app.scr_idx + 2, 1);
            if (arg1 <= arg2)
              app.scr_idx = this.get_scr_code(app, app.scr_idx + 4, 2);
            else
              app.scr_idx += 6;
            break;
          case 14:
            arg1 = this.get_scr_code(app, app.scr_idx, 1);
            arg2 = this.get_scr_code(app, app.scr_idx + 2, 1);
            if (arg1 >= arg2)
              app.scr_idx = this.get_scr_code(app, app.scr_idx + 4, 2);
            else
              app.scr_idx += 6;
            break;
          // Ops 15–19 apply +, -, ×, / or % to the first two operands. The first slot is read
          // again with selector 2 as the destination. Division or remainder by 0 gives 0: op 18
          // with 7 and 0 stores 0, and op 19 with 17 and 5 stores 2.
          case 15:
          case 16:
          case 17:
          case 18:
          case 19:
            arg1 = this.get_scr_code(app, app.scr_idx, 1);
            arg3 = this.get_scr_code(app, app.scr_idx, 2);
            arg2 = this.get_scr_code(app, app.scr_idx + 2, 1);
            switch (op)
            {
              case 15:
                arg1 += arg2;
                break;
              case 16:
                arg1 -= arg2;
                break;
              case 17:
                arg1 *= arg2;
                break;
              case 18:
                if (arg2 == 0)
                  arg1 = 0;
                else
                  arg1 /= arg2;
                break;
              case 19:
                if (arg2 == 0)
                  arg1 = 0;
                else
                  arg1 %= arg2;
                break;
            }
            this.set_scr_work(app, arg3, arg1);
            app.scr_idx += 4;
            break;
          // 255 skips one operand.
          case 255:
            app.scr_idx += 2;
            break;
          // Op 0 ends the step. If chrMakChk is set, scr_hensu[1] is non-zero and scr_action_chk
          // finds it in the first table, char_make_ctrl runs; chrMakChk is cleared whenever that
          // block is entered.
          case 0:
            if (app.chrMakChk && app.scr_hensu[1] != 0)
            {
              if (this.scr_action_chk(app, app.scr_hensu[1], this.tbl_make_base[0], this.tbl_make_makFlg[0]) >= 0)
                this.char_make_ctrl(app);
              app.chrMakChk = false;
            }
            stop = 1;
            break;
          // Op 4 is a table jump: the index read at indexAddr selects a 2-wide entry. A table at
          // 100 with index 3 jumps to the address stored at 106.
          case 4:
            tableAddr = this.get_scr_code(app, app.scr_idx, 2);
            indexAddr = this.get_scr_code(app, app.scr_idx + 2, 2);
            tableIdx = this.get_scr_code(app, indexAddr, 1);
            tableAddr += tableIdx * 2;
            app.scr_idx = this.get_scr_code(app, tableAddr, 2);
            break;
          // Op 1 jumps to its operand.
          case 1:
            app.scr_idx = this.get_scr_code(app, app.scr_idx, 2);
            break;
          // Op 35 is a table call, pushing the address after its operands onto ret_idx. The push
          // happens only while fewer than 7 addresses are stacked.
          case 35:
            if (app.ret_cnt < 7)
            {
              tableAddr = this.get_scr_code(app, app.scr_idx, 2);
              indexAddr = this.get_scr_code(app, app.scr_idx + 2, 2);
              tableIdx = this.get_scr_code(app, indexAddr, 1);
              tableAddr += tableIdx * 2;
              app.ret_idx[app.ret_cnt++] = app.scr_idx + 4;
              app.scr_idx = this.get_scr_code(app, tableAddr, 2);
            }
            break;
          // Ops 29/30 call directly, with the same 7-entry limit; op 31 returns and does nothing
          // when the stack is empty.
          case 29:
          case 30:
            if (app.ret_cnt < 7)
            {
              app.ret_idx[app.ret_cnt++] = app.scr_idx + 2;
              app.scr_idx = this.get_scr_code(app, app.scr_idx, op != KEY_DIR_15 ? 1 : 2);
            }
            break;
          case 31:
            if (app.ret_cnt > 0)
              app.scr_idx = app.ret_idx[--app.ret_cnt];
            break;
          // Op 2 opens the message at the operand address.
          case 2:
            app.joy_wait = 3L;
            app.scr_msg_idx = this.get_scr_code(app, app.scr_idx, 2);
            app.scr_idx += 2;
            this.scr_msg_clr(app);
            break;
          // Op 3 stores a value (0 becomes 1) in the work slot, unless the slot number is
          // negative.
          case 3:
            int workValue = this.get_scr_code(app, app.scr_idx, 1);
            if (workValue == 0)
              workValue = 1;
            int workNo = this.get_scr_code(app, app.scr_idx + 2, 2);
            if (workNo >= 0)
              this.set_scr_work(app, workNo, workValue);
            app.scr_idx += 4;
            break;
          // Ops 6–8 look up an action with tbl_make_base[op - 6] and tbl_make_makFlg[op - 6]. When
          // found, op 6 rebuilds characters. Op 7 sets scr_hensu[3] from the byte after the match,
          // and stops with a rebuild when the player's gchr_flg is 0 and the value is 4 or
          // KEY_DIR_8. Op 8 opens the message address stored there.
          case 6:
          case 7:
          case 8:
            int actionNo = this.get_scr_code(app, app.scr_idx, 2);
            app.scr_idx += 2;
            int makeBase = this.tbl_make_base[op - 6];
            int actionIdx = this.scr_action_chk(app, actionNo, makeBase, this.tbl_make_makFlg[op - 6]);
            if (actionIdx >= 0)
            {
              ++actionIdx;
              switch (op)
              {
                case 6:
                  this.char_make_ctrl(app);
                  break;
                case 7:
                  app.scr_hensu[3] = (short) this.get_byte_code(app, actionIdx);
                  if (app.gchr_flg[app.plyIdx] == 0 && (app.scr_hensu[3] == 4 || app.scr_hensu[3] == KEY_DIR_8))
                  {
                    this.char_make_ctrl(app);
                    stop = 1;
                  }
                  break;
                case 8:
                  app.scr_msg_idx = this.get_scr_code(app, actionIdx, 2);
                  break;
              }
            }
            break;
          // Op 33 warps; with the player at 0 HP nothing further happens. Operand 99 sets worpFlg
          // 1, anything else 2. makParCnt picks the target: 1 is a map (192–196 set scr_hensu[6]
          // to 3 instead). More than 3 gives x, y, facing and map. 3 moves within the current map
          // and refreshes its name. 0 uses scr_hensu[299] × 4 + scr_hensu[300], so 5 and 2 give
          // 22.
          case 33:
            this.worp_chr_clr(app);
            GSYS.route_ctrl_init(1);
            this.zoom_tx = this.zoom_ty = -1;
            if (app.gchr_hp[app.plyIdx] == 0)
              break;
            this.efe_wait_set(app, 1);
            arg1 = this.get_scr_code(app, app.scr_idx, 1);
            app.worpPosX = -1;
            if (arg1 == 99)
              app.worpFlg = 1;
            else
              app.worpFlg = 2;
            if (app.makParCnt == 1)
            {
              switch (app.makParDat[0])
              {
                case 192:
                case 193:
                case 194:
                case 195:
                case 196:
                  app.scr_hensu[6] = 3;
                  break;
                default:
                  app.worpMap = app.makParDat[0];
                  app.scr_hensu[6] = 6;
                  break;
              }
            }
            else if (app.makParCnt > 3)
            {
              app.worpPosX = app.makParDat[0];
              app.worpPosY = app.makParDat[1];
              app.worpMuki = (sbyte) app.makParDat[2];
              app.worpMap = app.makParDat[3];
              app.scr_hensu[6] = 6;
              this.snd_req_sub(app, KEY_DIR_29, 1);
            }
            else if (app.makParCnt == 3)
            {
              this.chara_worp(app, (short) app.makParDat[0], (short) app.makParDat[1], (sbyte) app.makParDat[2]);
              if (app.scr_tobi_flg != 0)
                app.scr_tobi_flg = 2;
              if (app.map_name_floor_flg >= 0)
              {
                app.map_name_idx = -1;
                app.map_name_cancel = 0;
                this.map_name_chk(app, app.scr_hensu[260]);
                app.map_name_wait = 7;
              }
              this.snd_req_sub(app, KEY_DIR_29, 1);
            }
            else if (app.makParCnt == 0)
            {
              app.worpMap = (app.scr_hensu[299] << 2) + app.scr_hensu[300];
              app.scr_hensu[6] = 6;
            }
            app.scr_idx += 2;
            break;
          // Op 34 moves a character. If chr_mov_ctrl returns false, scr_idx steps back onto the
          // opcode and the loop stops, so the same op runs again on the next call.
          case 34:
            arg1 = this.get_scr_code(app, app.scr_idx, 2);
            if (this.chr_mov_ctrl(app, arg1))
            {
              app.scr_idx += 2;
            }
            else
            {
              --app.scr_idx;
              stop = 1;
            }
            break;
          // Op 36 checks items with count item_chk_cnt; the result goes to scr_flg[1] unless the
          // item is 65535.
          case 36:
            arg1 = this.get_scr_code(app, app.scr_idx, 1);
            arg2 = this.get_scr_code(app, app.scr_idx + 2, 1);
            app.item_chk_cnt = this.get_scr_code(app, app.scr_idx + 4, 1);
            if (arg1 != 65535)
              app.scr_flg[1] = (sbyte) this.item_chk(app, arg1, arg2);
            app.scr_idx += 6;
            break;
          // Op 38 packs makParDat into a work value. 6666 instead packs the two bytes of
          // scr_hensu[288], so 0x0305 gives 20000 + 3000 + 5 = 23005.
          case 38:
            arg1 = this.get_scr_code(app, app.scr_idx, 1);
            if (arg1 == 6666)
            {
              arg1 = this.get_scr_code(app, app.scr_idx, 2);
              arg2 = 20000 + (app.scr_hensu[288] >> 8 & 255) * 1000 + (app.scr_hensu[288] & 255);
              this.set_scr_work(app, arg1, arg2);
              app.scr_idx += 2;
              break;
            }
            arg1 = this.get_scr_code(app, app.scr_idx, 2);
            arg2 = app.scr_hensu[10];
            if (arg2 == 200)
              arg2 = 0;
            sbyte valid = 1;
            // With four or more parameters, flag makParDat[2] must be 0 when makParDat[3] is 0,
            // and otherwise 1, 2 or 4. If not, the value is 8888.
            if (app.makParCnt >= 4)
            {
              if (app.makParDat[3] == 0)
              {
                if (app.scr_flg[app.makParDat[2]] != 0)
                  valid = 0;
              }
              else if (app.scr_flg[app.makParDat[2]] != 1 && app.scr_flg[app.makParDat[2]] != 2 && app.scr_flg[app.makParDat[2]] != 4)
                valid = 0;
            }
            if (valid != 0)
            {
              // With three or more parameters the value is 30000 + d0 × 10000 + d1 × 100 + d2 %
              // 100, so 1, 2 and 345 give 40245. Fewer parameters give (d1, or scr_hensu[10] with
              // 200 read as 0) % 1000, plus d0 × 1000 when d0 exists.
              if (app.makParCnt >= 3)
              {
                arg2 = app.makParDat[2] % 100;
                arg2 += 30000 + app.makParDat[0] * 10000 + app.makParDat[1] * 100;
              }
              else
              {
                if (app.makParCnt >= 2)
                  arg2 = app.makParDat[1];
                arg2 %= 1000;
                if (app.makParCnt >= 1)
                  arg2 += app.makParDat[0] * 1000;
              }
            }
            else
              arg2 = 8888;
            // Values above 65535 go to scr_work32 for the next message opcode instead of a work
            // slot; d0 = 4 alone already gives 70000.
            app.scr_work32 = 0;
            if (arg2 > 65535)
              app.scr_work32 = arg2;
            else
              this.set_scr_work(app, arg1, arg2);
            app.scr_idx += 2;
            break;
          // Op 39 opens a chest whose 14-entry tbox_data record starts at makParDat[0] × 14. Entry
          // 3 is the item (3000 is a board, and numbers past the item table are gold); entry 4 is
          // the count. scr_flg[3] equal to 99 on entry skips board creation, the gold write, the
          // chest bookkeeping and the work write.
          case 39:
            arg1 = this.get_scr_code(app, app.scr_idx, 2);
            int checkOnly = 0;
            int isGold = 0;
            int isBoard = 0;
            int tboxOfs = app.makParDat[0] * 14;
            int itemNo = this.tbox_data[tboxOfs + 3];
            int resultNo = itemNo;
            int itemCnt = this.tbox_data[tboxOfs + 4];
            if (app.scr_flg[3] == 99)
              checkOnly = 1;
            if (itemNo == 3000)
              isBoard = 1;
            if (isBoard == 0 && this.item_dat_tbl.Length < itemNo)
              isGold = 1;
            // Boards: entries 5 and 6 give type and number. scr_flg[2] becomes 2 if the total
            // would exceed 100; otherwise it becomes 1 and the boards are created.
            if (isBoard != 0)
            {
              int boardType = this.tbox_data[tboxOfs + 5];
              itemNo = this.tbox_data[tboxOfs + 6];
              app.scr_flg[2] = 1;
              if (this.GetBoardNum(app) + itemCnt <= 100)
              {
                if (checkOnly == 0)
                {
                  for (int i = 0; i < itemCnt; ++i)
                    this.CreateGrowthBoard(app, boardType, itemNo, false);
                }
              }
              else
                app.scr_flg[2] = 2;
              app.item_col_idx2 = 531;
              app.item_col_idx = 10;
              if (gameSystem.japan)
                app.code_put_work_str[0] = this.GetBoardName(boardType, itemNo) + "の成長盤";
              else
                app.code_put_work_str[0] = this.GetBoardName(boardType, itemNo) + " Plate";
              app.code_put_work[0] = itemCnt;
              tboxOfs = 14;
              resultNo = 65535;
            }
            else if (isGold != 0)
            {
              // Gold: the count is multiplied by entry 5 when that is non-zero, then added to
              // variable 308 and to the running total at 3188, each capped at 99,999,999. In check
              // mode scr_flg[2] is 2 when the cap would be passed.
              int gold = this.sint_get(app, app.scr_hensu, 308);
              if (this.tbox_data[tboxOfs + 5] != 0)
                itemCnt *= this.tbox_data[tboxOfs + 5];
              gold += itemCnt;
              if (checkOnly == 0)
              {
                if (gold > 99999999)
                  gold = 99999999;
                this.sint_set(app, app.scr_hensu, 308, gold);
                app.scr_flg[2] = 1;
                this.sint_add(app, app.scr_hensu, 3188, itemCnt);
                if (this.sint_get(app, app.scr_hensu, 3188) > 99999999)
                  this.sint_set(app, app.scr_hensu, 3188, 99999999);
              }
              else
              {
                app.scr_flg[2] = 1;
                if (gold > 99999999)
                  app.scr_flg[2] = 2;
              }
              app.item_col_idx2 = 467;
              app.item_col_idx = 10;
              if (gameSystem.japan)
                app.code_put_work_str[0] = string.Format("{0} GOLD", (object) itemCnt);
              else
                app.code_put_work_str[0] = string.Format("{0} gold", (object) itemCnt);
              app.code_put_work[0] = 1;
              tboxOfs = 5;
              resultNo = 65535;
            }
            else
            {
              // Items call item_chk in mode 3 with item_chk_cnt set to the count.
              app.item_col_idx2 = this.item_icon_ptn_get(app, itemNo);
              app.item_col_idx = 10 + this.item_dat_tbl[itemNo][0];
              app.item_chk_cnt = itemCnt;
              this.item_chk(app, resultNo, 3);
              if (gameSystem.japan)
                app.code_put_work_str[0] = gameSystem.item_nam_tbl[resultNo];
              else
                app.code_put_work_str[0] = gameSystem.e_item_nam_tbl[resultNo];
              app.code_put_work[0] = itemCnt;
              tboxOfs = this.get_item_group(app, itemNo);
            }
            // tboxOfs is reused here: scr_flg[3] receives 14 for boards, 5 for gold, or the item
            // group, replacing the 99 check marker.
            app.scr_hensu[318] = (short) app.code_put_work[0];
            app.scr_flg[3] = (sbyte) tboxOfs;
            if (checkOnly == 0)
            {
              this.snd_req_sub(app, KEY_DIR_SC_UP, 3);
              int chrNo = app.eve_chr_num;
              int tboxNo = chrNo - app.tboxIdx;
              int mapItemCnt = this.get_map_item_cnt(app, app.scr_hensu[299], app.scr_hensu[300]);
              // The chest is marked open only when the event character's offset from tboxIdx is
              // below USER_KEY_BUTTON_MAX and within the map's item count.
              if (tboxNo < USER_KEY_BUTTON_MAX && mapItemCnt > 0 && chrNo - app.tboxIdx < mapItemCnt)
              {
                this.tbox_open(app, app.scr_hensu[299], tboxNo);
                this.Update_Counter(app, 1105, 1);
                this.tbx_open_set(app, chrNo);
                this.mini_map_point_set(app, app.gchr_x[chrNo], app.gchr_y[chrNo], app.gchr_atr_size_x[chrNo], app.gchr_atr_size_y[chrNo], -1);
              }
            }
            app.scr_tbox_msg_flg = 1;
            // The work slot gets the item number, or 65535 for boards and gold.
            if (checkOnly == 0)
              this.set_scr_work(app, arg1, resultNo);
            app.scr_idx += 2;
            break;
          // Op 40 stores a table entry, selected as in op 4, into work slot arg1.
          case 40:
            arg1 = this.get_scr_code(app, app.scr_idx, 2);
            tableAddr = this.get_scr_code(app, app.scr_idx + 2, 2);
            indexAddr = this.get_scr_code(app, app.scr_idx + 4, 2);
            tableIdx = this.get_scr_code(app, indexAddr, 1);
            tableAddr += tableIdx * 2;
            arg2 = this.get_scr_code(app, tableAddr, 2);
            this.set_scr_work(app, arg1, arg2);
            app.scr_idx += 6;
            break;
          // Op 41 copies makParDat[n] into a work slot when at least n + 1 parameters exist.
          case 41:
            arg2 = this.get_scr_code(app, app.scr_idx, 1);
            if (app.makParCnt > arg2)
            {
              arg1 = this.get_scr_code(app, app.scr_idx + 2, 2);
              this.set_scr_work(app, arg1, app.makParDat[arg2]);
            }
            app.scr_idx += 4;
            break;
          // Op 42 runs an effect over several calls. The first call starts it with efe_set and
          // steps back onto the opcode. Later calls repeat until disp_efe_ctrl returns true; then
          // the five operands are skipped and the flag is cleared.
          case 42:
            arg1 = this.get_scr_code(app, app.scr_idx, 1);
            if (app.efe_draw_flg == 0)
            {
              arg2 = this.get_scr_code(app, app.scr_idx + 2, 1);
              arg3 = this.get_scr_code(app, app.scr_idx + 4, 1);
              arg4 = this.get_scr_code(app, app.scr_idx + 6, 1);
              arg5 = this.get_scr_code(app, app.scr_idx + 8, 1);
              this.efe_set(app, arg1, arg2, arg3, arg4, arg5);
              --app.scr_idx;
              stop = 1;
            }
            else if (this.disp_efe_ctrl(app))
            {
              app.scr_idx += 10;
              app.efe_draw_flg = 0;
            }
            else
            {
              --app.scr_idx;
              stop = 1;
            }
            break;
          // Ops 47/48 set scr_break_flg when the flag or variable equals the value.
          case 47:
            arg1 = this.get_scr_code(app, app.scr_idx, 1);
            arg2 = this.get_scr_code(app, app.scr_idx + 2, 1);
            if (app.scr_flg[arg1] == arg2)
              scr_break_flg = 1;
            app.scr_idx += 4;
            break;
          case 48:
            arg1 = this.get_scr_code(app, app.scr_idx, 1);
            arg2 = this.get_scr_code(app, app.scr_idx + 2, 1);
            if (app.scr_hensu[arg1] == arg2)
              scr_break_flg = 1;
            app.scr_idx += 4;
            break;
          // Op 45 plays sound arg1 only when it is below KEY_DIR_30; 5555 takes the low byte of
          // makParDat[0].
          case 45:
            arg1 = this.get_scr_code(app, app.scr_idx, 1);
            if (arg1 == 5555)
              arg1 = app.makParDat[0] & 255;
            if (arg1 < KEY_DIR_30)
              this.snd_req_sub(app, arg1, 1);
            app.scr_idx += 2;
            break;
          // Op 43: 9996 replays the remembered track, 9997 remembers SndDrv.last_snd_no, and 9999
          // stops sound. 9998 requests the map music, and any other number is played.
          case 43:
            arg1 = this.get_scr_code(app, app.scr_idx, 1);
            if (arg1 == 9996)
              this.bgm_req(app, scr_snd_memo, 0, 0);
            else if (arg1 == 9997)
              scr_snd_memo = Slb.SndDrv.last_snd_no;
            else if (arg1 == 9999)
              this.snd_stop(app, 0);
            else if (arg1 == 9998)
              this.map_bgm_req_set(app);
            else
              this.bgm_req(app, arg1, 0, 0);
            app.scr_idx += 2;
            break;
          // Op 44 skips its operand.
          case 44:
            app.scr_idx += 2;
            break;
          // Op 46 calls make_eve_field_map_tbl for type 0 or makeItemNumTbxTbl for type 1, only
          // when its argument is not negative.
          case 46:
            int tblType = this.get_scr_code(app, app.scr_idx, 1);
            int tblArg = this.get_scr_code(app, app.scr_idx + 2, 2);
            if (tblArg >= 0)
            {
              switch (tblType)
              {
                case 0:
                  this.make_eve_field_map_tbl(app, tblArg);
                  break;
                case 1:
                  this.makeItemNumTbxTbl(app);
                  break;
              }
            }
            app.scr_idx += 4;
            break;
        }
      }
      while (app.scr_msg_idx == -1 && stop == 0);
      // scr_flg[KEY_DIR_21] is cleared after every interpreter run.
      app.scr_flg[KEY_DIR_21] = 0;
    }
    return result;
  }
}
