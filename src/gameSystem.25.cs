/*
 * Draws a script message string and carries out the '%' commands embedded in it, in one
 * left-to-right pass that begins at a given index. Plain characters collect into a pending text
 * run. code_string_draw puts that run on screen at newlines, at colour or edge changes, at the
 * end, or one character at a time when output is progressive. Each command reads its arguments
 * through str_num_get or msg_cmd_get, which advance app.str_num_idx, and the scan index is then
 * resynchronised from it. put_cnt picks the mode: 65534 parses and applies state changes without
 * drawing, 65535 draws everything, and smaller values draw only that many characters. Most state
 * changes are guarded by flags or bit masks held in app, so an occurrence that is already marked
 * is not applied again.
 */
using System.Runtime.CompilerServices;
using System.Text;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

public partial class gameSystem
{
	/// <summary>
	/// Returns 1 when an E, e or T command was met, -1 when the scan reached the end of menustr,
	/// and 0 otherwise. put_flg packs several settings: the low byte is a centring flag, bits 8 to
	/// 11 are a colour index, bits 12 to 14 are an edge type shifted down by KEY_DIR_SC_UP, and bit
	/// 15 is a drawing flag. addH is the line height and defaults to app.fontHeight. When strW is
	/// positive it is the width at which a line wraps. A nonzero no_uin_put turns off the
	/// sel_btn_pos_tbl placement in the C command.
	/// </summary>
	private int _code_drawString(gameSystem.GameLib app, string menustr, int start, int len, int x, int y, int put_flg, int put_cnt, int addH = 0, int strW = 0, int no_uin_put = 0)
	{
		int idx;
		int charCnt;
		// General scratch value. The w command uses it to mark the non-centred variant; elsewhere
		// it is a loop counter or a slot index.
		int work = 0;
		// val first holds the value of the digit that may follow a command letter, and most
		// commands then overwrite it with a parsed argument; val2 to val7 hold further arguments.
		int val = 0;
		int val2 = 0;
		int val3 = 0;
		int val4 = 0;
		int val5 = 0;
		int val6 = 0;
		int val7 = 0;
		// Count of plain characters appended to the text run. The progressive drawing check at the
		// bottom of the loop compares it with put_cnt.
		int putNum = 0;
		// Vertical offset added to y in the draw calls; this method only ever sets it to 0.
		int ofsY = 0;
		// Reused to join the pending text with appended characters or values, and emptied after
		// each use by setting Length to 0.
		StringBuilder stringBuilder = new StringBuilder();
		// Set when the pending run has grown too wide for strW. On the next pass the loop replays
		// the current character as a newline first.
		bool wrapFlg = false;
		if (addH == 0)
		{
			addH = app.fontHeight;
		}
		int effectFlg = 0;
		// The value 1048575 asks for the no-draw mode plus the extra handling that depends on
		// effectFlg: put_cnt becomes 65534 and effectFlg is set, which the E, a and m commands
		// check before acting.
		if (put_cnt == 1048575)
		{
			effectFlg = 1;
			put_cnt = 65534;
		}
		// A zero len is replaced by SYS_KEY_BUTTON_OFF, which then caps the number of loop
		// iterations.
		if (len == 0)
		{
			len = SYS_KEY_BUTTON_OFF;
		}
		int result = 0;
		// lineX keeps the starting x, so each newline returns the pen to the left margin even
		// after centring or drawing has moved x.
		int lineX = x;
		// Example: put_flg 33537 (0x8301) gives centerFlg 1 and colorIdx 3, and put_flg itself
		// becomes 32768 after the mask below.
		int edgeType = (put_flg & 28672) >> KEY_DIR_SC_UP;
		int centerFlg = put_flg & 255;
		int colorIdx = (put_flg & 3840) >> 8;
		// From here on put_flg carries only bit 15. When that bit is set and centring is off, each
		// character is drawn as soon as it is read, unless put_cnt is 65534.
		put_flg &= 32768;
		string text = string.Empty;
		int keta = 0;
		// Centring at entry moves x left by half the width of the whole menustr, not only the part
		// that begins at start.
		if (put_flg > 0 && centerFlg != 0)
		{
			x -= this.get_str_width(menustr) >> 1;
		}
		int length = menustr.Length;
		string str = menustr;
		idx = start;
		// idx and charCnt advance together, but commands move idx past their arguments. len
		// therefore caps loop iterations rather than characters of menustr.
		for (charCnt = 0; idx < length && charCnt < len; idx++, charCnt++)
		{
			char code = str[idx];
			// idx is stepped back and a newline is processed instead. The loop increment then
			// brings the same character back on the next pass, now on the new line.
			if (wrapFlg)
			{
				wrapFlg = false;
				idx--;
				code = '\n';
			}
			switch (code)
			{
			case '\n':
				// In no-draw mode the pending text is simply dropped. Otherwise it is drawn at the
				// current x before the pen moves down by one line height.
				if (put_cnt != 65534 && text.Length > 0)
				{
					this.code_string_draw(app, text, x, y, colorIdx, centerFlg, edgeType);
				}
				y += addH;
				x = lineX;
				text = string.Empty;
				break;
			case '%':
			{
				// The character after '%' is the command letter. If the character after the letter
				// is a digit, val becomes that digit minus KEY_DIR_SHARP; otherwise val is 0.
				code = str[idx = idx + 1];
				if (str.Length > idx + 1 && str[idx + 1] >= '0' && str[idx + 1] <= '9')
				{
					val = str[idx + 1] - KEY_DIR_SHARP;
				}
				else
				{
					val = 0;
				}
				// idx now points just after the command letter. Because the loop also increments
				// idx after the switch, a command with a one-character argument such as %C3 needs
				// no further step. Fixed-width commands add more; for example, N adds 2 to skip a
				// three-digit code. Bracketed commands set idx to app.str_num_idx - 1, so scanning
				// resumes at app.str_num_idx.
				idx++;
				switch (code)
				{
				// @ stores the current pen position, x plus the width of the pending text, into
				// uin_posi and counts it in app.uin_cnt. It does this only when drawing.
				case '@':
					if (put_cnt != 65534)
					{
						ofsY = 0;
						// uin_posi holds two x,y pairs per row. An even uin_cnt writes slots 0 and
						// 1 of row uin_cnt / 2, and an odd one writes slots 2 and 3. For example,
						// uin_cnt 3 writes row 1, slots 2 and 3.
						int posIdx = (app.uin_cnt & 1) * 2;
						app.uin_posi[app.uin_cnt / 2][posIdx] = (short)(this.get_str_width(text) + x);
						app.uin_posi[app.uin_cnt / 2][posIdx + 1] = (short)y;
						// On an even count, a row that matches app.sel_idx switches the edge type
						// to 2 for the text that follows.
						if (app.uin_cnt % 2 == 0 && app.sel_idx == app.uin_cnt / 2)
						{
							edgeType = 2;
						}
						app.uin_cnt++;
						// When put_cnt is a character cap, the message counter jumps to its
						// maximum and put_cnt becomes 1980, which the progressive check at the
						// loop end then uses as the cap.
						if (put_cnt < 65535)
						{
							app.scr_msg_put_cnt = app.scr_msg_cnt_max;
							put_cnt = 1980;
						}
					}
					// @ takes no argument character, so idx steps back and the loop increment
					// lands on the character right after the letter.
					idx--;
					break;
				case '~':
					// ~ skips the three characters after the letter: two here and one through the
					// loop increment.
					idx += 2;
					break;
				// D, F, U and f write scr_flg entry val. F and f read a second number as the
				// value. D writes 0, U writes 1, and f adds the read number to the entry's current
				// value. For example, %f(5,2) with scr_flg[5] equal to 1 stores 3.
				case 'D':
				case 'F':
				case 'U':
				case 'f':
				{
					// Parsing starts after the opening bracket. Each str_num_get call continues
					// from where the previous one stopped, because all of them read and advance
					// app.str_num_idx.
					app.str_num_idx = idx + 1;
					val2 = 0;
					if (code == 'F' || code == 'f')
					{
						val = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
						val2 = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
					}
					else
					{
						val = this.str_num_get(app, menustr, app.str_num_idx, ")", 0);
					}
					idx = app.str_num_idx - 1;
					// Acts only in parse modes (put_cnt 65534 or above), and only when the bit for
					// the current mes_flg_cnt, taken modulo 32, is clear. That bit is then set and
					// the counter advanced, so an occurrence whose bit is already set is skipped.
					if (put_cnt >= 65534 && (app.mes_flg_bit & 1 << (app.mes_flg_cnt & 31)) == 0)
					{
						if (code == 'U')
						{
							val2 = 1;
						}
						else if (code == 'f')
						{
							val2 += app.scr_flg[val];
						}
						this.scr_flg_set(app, val, val2);
						app.chrMakChk = true;
						app.mes_flg_bit |= 1 << (app.mes_flg_cnt & 31);
						app.mes_flg_cnt++;
					}
					break;
				}
				// A adds its second number to scr_hensu entry val and clamps the sum through
				// hensu_min_max_chk; H stores the second number unchanged. The same
				// once-per-occurrence guard applies, using mes_hen_bit and mes_hen_cnt.
				case 'A':
				case 'H':
				{
					app.str_num_idx = idx + 1;
					val = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
					val2 = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
					idx = app.str_num_idx - 1;
					if (put_cnt >= 65534 && (app.mes_hen_bit & 1 << (app.mes_hen_cnt & 31)) == 0)
					{
						if (code == 'A')
						{
							val2 += app.scr_hensu[val];
							val2 = this.hensu_min_max_chk(val, val2);
						}
						this.scr_hensu_set(app, val, val2);
						app.chrMakChk = true;
						app.mes_hen_bit |= 1 << (app.mes_hen_cnt & 31);
						app.mes_hen_cnt++;
					}
					break;
				}
				// W appends the work value code_put_work[val], formatted by NumKeta; keta stays 0
				// throughout this method.
				case 'W':
					stringBuilder.Append(text);
					stringBuilder.Append(this.NumKeta(app, app.code_put_work[val], keta));
					text = stringBuilder.ToString();
					stringBuilder.Length = 0;
					break;
				// w appends string code_put_work_str[val]. Digits of 2 and up select the same
				// strings minus 2 without centring. For example, %w3 appends string 1 and leaves x
				// as it is, while %w1 appends string 1 and moves x left by half the width of the
				// whole pending text.
				case 'w':
					work = 0;
					if (val >= 2)
					{
						val -= 2;
						work = 1;
					}
					stringBuilder.Append(text);
					stringBuilder.Append(StrKeta(app, app.code_put_work_str[val], keta));
					text = stringBuilder.ToString();
					stringBuilder.Length = 0;
					if (work == 0)
					{
						x -= this.get_str_width(text) >> 1;
					}
					// When scr_hensu[318] is set and drawing is on, the following text uses the
					// colour stored in app.item_col_idx.
					if (app.scr_hensu[318] != 0 && put_cnt != 65534)
					{
						colorIdx = app.item_col_idx;
					}
					break;
				// C changes the colour and turns on per-character drawing; the digit selects the
				// new colour.
				case 'C':
				{
					// If nothing can be drawn yet (no-draw mode, bit 15 already set, or empty
					// text), a pending centre request only computes x as 320 minus half of
					// app.cur_msg_len, then clears both the request and cur_msg_len.
					if (put_cnt == 65534 || put_flg != 0 || text.Length <= 0)
					{
						if (centerFlg != 0)
						{
							centerFlg = 0;
							x = 320 - app.cur_msg_len / 2;
							// When no_uin_put is 0, scr_msg_disp_up_flg is 0 and scr_msg_wait is
							// 2, x comes from row uin_cnt_max - 2 of sel_btn_pos_tbl instead. The
							// formula is column 0, plus (uin_cnt / 2) times column 2, plus half of
							// column 1, minus cur_msg_len. Example with row values 100, 200, 220,
							// uin_cnt 2 and cur_msg_len 80: 100 + 220 + 100 - 40 - 40 = 340.
							if (no_uin_put == 0 && app.scr_msg_disp_up_flg == 0 && app.scr_msg_wait == 2)
							{
								work = app.uin_cnt_max - 2;
								// With uin_cnt_max below 2 the row index is negative, and x keeps
								// the plain centre value.
								if (work >= 0)
								{
									x = this.sel_btn_pos_tbl[work, 0] + app.uin_cnt / 2 * this.sel_btn_pos_tbl[work, 2] + this.sel_btn_pos_tbl[work, 1] / 2 - app.cur_msg_len / 2 - app.cur_msg_len / 2;
								}
							}
							app.cur_msg_len = 0;
						}
					}
					else
					{
						// Otherwise the pending text is drawn first, centred if a centre request
						// was waiting, and x advances past it so the new colour starts right after
						// it.
						if (centerFlg != 0)
						{
							x = 320 - app.cur_msg_len / 2;
							if (app.scr_msg_disp_up_flg == 0 && app.scr_msg_wait == 2)
							{
								x = 320 - app.cur_msg_len / 2;
							}
							app.cur_msg_len = 0;
							centerFlg = 0;
						}
						this.code_string_draw(app, text, x, y + ofsY, colorIdx, centerFlg, edgeType);
						x += this.get_str_width(text);
						text = string.Empty;
					}
					if (val == 7)
					{
						if (put_cnt != 65534 && app.item_col_idx2 != -1)
						{
							if (app.scr_hensu[318] == 0)
							{
								this.draw_ptn_sub(app, app.item_col_idx2, x, y + ofsY - 8 + 9, 70, 70, 0);
							}
							else
							{
								this.draw_ptn_sub(app, app.item_col_idx2, x, y + ofsY - 6 - 8 + 9, 70, 70, 0);
							}
							x += KEY_DIR_31;
						}
						colorIdx = app.item_col_idx;
					}
					else
					{
						colorIdx = val;
					}
					// With bit 15 now set, every later character is drawn as soon as it is read,
					// unless centring is turned on again.
					put_flg = 32768;
					break;
				}
				// G starts a centred block at x 320. put_flg is cleared and centerFlg set, so
				// characters are not drawn one by one. They collect until a newline, a C command
				// or the end of the string draws them.
				case 'G':
				{
					x = 320;
					if (app.scr_msg_disp_up_flg == 0 && app.scr_msg_wait == 2)
					{
						x = 320;
					}
					put_flg = 0;
					centerFlg = 1;
					app.cur_center_flg = 1;
					// Outside parse mode, G with no digit also sets app.scr_msg_put_cnt to
					// app.scr_msg_cnt_max.
					if (put_cnt < 65534 && val == 0)
					{
						app.scr_msg_put_cnt = app.scr_msg_cnt_max;
					}
					break;
				}
				// B draws the pending text with the old edge type, then sets edgeType to the digit
				// value and turns on per-character drawing.
				case 'B':
				{
					if (put_cnt != 65534 && put_flg == 0 && text.Length > 0)
					{
						this.code_string_draw(app, text, x, y + ofsY, colorIdx, centerFlg, edgeType);
						x += this.get_str_width(text);
						text = string.Empty;
					}
					edgeType = val;
					put_flg = 32768;
					break;
				}
				// K changes the two-part value at scr_hensu 255 and 1249 by its argument, once
				// while mes_medal_flg is 0. A positive amount is added again, multiplied by the
				// held count of item 472: 10 with two held adds 10 + 20 = 30. The total is clamped
				// to 0..99999999. A negative amount is also added, made positive, to the value at
				// 1007, which is capped at 99999999.
				case 'K':
					if (str[idx] == '(')
					{
						app.str_num_idx = idx + 1;
						val = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
						idx = app.str_num_idx - 1;
						if (put_cnt >= 65534 && app.mes_medal_flg == 0)
						{
							this.sint_add2(app, app.scr_hensu, 255, 1249, val);
							if (val > 0 && this.get_have_item_num(app, 472, 1, 0) > 0)
							{
								this.sint_add2(app, app.scr_hensu, 255, 1249, val * (int)this.get_have_item_num(app, 472, 1, 0));
							}
							if (this.sint_cmp2(app, app.scr_hensu, 255, 1249, 99999999) >= 0)
							{
								this.sint_set2(app, app.scr_hensu, 255, 1249, 99999999);
							}
							else if (this.sint_cmp2(app, app.scr_hensu, 255, 1249, 0) < 0)
							{
								this.sint_set2(app, app.scr_hensu, 255, 1249, 0);
							}
							if (val < 0)
							{
								this.sint_add(app, app.scr_hensu, 1007, val * -1);
								if (this.sint_get(app, app.scr_hensu, 1007) > 99999999)
								{
									this.sint_set(app, app.scr_hensu, 1007, 99999999);
								}
							}
							app.mes_medal_flg = 1;
						}
					}
					break;
				// h calls changeBustupPosition, which puts the slot code in val and the picture
				// number in val2; -1 in either means nothing to do. Code 3 clears all three slots,
				// once while bup_all_clr_flg is 0. Codes above 3 use slot (code - 4) % 3 and set
				// its tere_type to 1, so code 5 resets and marks slot 1.
				case 'h':
					if (put_cnt >= 65534)
					{
						val = (val2 = -1);
						this.changeBustupPosition(app, menustr, idx, ref val, ref val2);
						if (val != -1 && val2 != -1 && (val != 3 || app.bup_all_clr_flg == 0))
						{
							if (val == 3)
							{
								work = 0;
								while (work < 3)
								{
									app.face_type[work] = 0;
									app.mouth_type[work] = 0;
									app.tere_type[work] = 0;
									work++;
								}
								app.bup_all_clr_flg = 1;
							}
							else
							{
								work = val;
								if (work > 3)
								{
									work -= 4;
									work %= 3;
								}
								app.face_type[work] = 0;
								app.mouth_type[work] = 0;
								app.tere_type[work] = 0;
							}
							if (val > 3)
							{
								val -= 4;
								app.tere_type[val] = 1;
							}
							// If the slot already shows this picture, bup_set is skipped and only
							// bits 513 are added to cptDrw. A stored picture number that is
							// nonzero and below 11 also makes that slot bup_active_pos.
							if (val == 3 || app.bupOldNum[val] != val2)
							{
								this.bup_set(app, val2, val);
							}
							else
							{
								app.cptDrw |= 513;
								if (app.bupOldNum[val] != 0 && app.bupOldNum[val] < 11)
								{
									app.bup_active_pos = (short)val;
								}
							}
						}
					}
					// h consumes three characters after the letter; l below consumes seven.
					idx += 2;
					break;
				// l works like h but also reads face and mouth numbers of two digits each,
				// starting three characters after the letter. Codes 4 to 6 set tere_type to 1 as
				// in h. Codes 7 and up use slot code - 7, set tere_type to 2, and split each
				// number into tens (the sub type) and units. So face 23 gives sub type 2 and type
				// 3.
				case 'l':
					if (put_cnt >= 65534)
					{
						val = (val2 = -1);
						this.changeBustupPosition(app, menustr, idx, ref val, ref val2);
						if (val != -1 && val2 != -1 && (val != 3 || app.bup_all_clr_flg == 0))
						{
							if (val == 3)
							{
								work = 0;
								while (work < 3)
								{
									app.face_type[work] = 0;
									app.mouth_type[work] = 0;
									app.tere_type[work] = 0;
									app.face_sub_type[work] = 0;
									app.mouth_sub_type[work] = 0;
									work++;
								}
								app.bup_all_clr_flg = 1;
							}
							else
							{
								work = val;
								if (work > 3)
								{
									work -= 4;
									work %= 3;
								}
								app.face_type[work] = 0;
								app.mouth_type[work] = 0;
								app.tere_type[work] = 0;
								app.face_sub_type[work] = 0;
								app.mouth_sub_type[work] = 0;
								app.face_type[work] = (sbyte)int.Parse(menustr.Substring(idx + 3, 2));
								app.mouth_type[work] = (sbyte)int.Parse(menustr.Substring(idx + 5, 2));
							}
							if (val > 3)
							{
								if (val >= 7)
								{
									val -= 7;
									app.tere_type[val] = 2;
									app.face_sub_type[val] = (sbyte)(app.face_type[val] / 10);
									app.mouth_sub_type[val] = (sbyte)(app.mouth_type[val] / 10);
									app.face_type[val] %= 10;
									app.mouth_type[val] %= 10;
								}
								else
								{
									val -= 4;
									app.tere_type[val] = 1;
								}
							}
							if (val == 3 || app.bupOldNum[val] != val2)
							{
								this.bup_set(app, val2, val);
							}
							else
							{
								app.cptDrw |= 513;
								if (app.bupOldNum[val] != 0 && app.bupOldNum[val] < 11)
								{
									app.bup_active_pos = (short)val;
								}
							}
						}
					}
					idx += 6;
					break;
				// E always makes the method return 1. With effectFlg set it calls efe_set, using
				// either five bracketed numbers or nine fixed digits split as one digit and four
				// two-digit fields. Both forms pass the first number as the first argument.
				case 'E':
					result = 1;
					if (effectFlg != 0)
					{
						if (str[idx] == '(')
						{
							app.str_num_idx = idx + 1;
							val2 = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
							val = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
							val3 = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
							val4 = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
							val5 = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
							idx = app.str_num_idx - 1;
							if (put_cnt >= 65534)
							{
								this.efe_set(app, val2, val, val3, val4, val5);
							}
						}
						else
						{
							if (put_cnt >= 65534)
							{
								val = int.Parse(menustr.Substring(idx, 1));
								this.efe_set(app, val, int.Parse(menustr.Substring(idx + 1, 2)), int.Parse(menustr.Substring(idx + 3, 2)), int.Parse(menustr.Substring(idx + 5, 2)), int.Parse(menustr.Substring(idx + 7, 2)));
							}
							idx += 8;
						}
						if (put_cnt >= 65534)
						{
							// A following background value of 99 is reset to 0, and a value of 9
							// is replaced by scr_hensu[1090].
							if (app.efe_draw_next_bg == 99)
							{
								app.efe_draw_next_bg = 0;
							}
							else if (app.efe_draw_next_bg == 9)
							{
								app.efe_draw_next_bg = app.scr_hensu[1090];
							}
						}
					}
					else
					{
						// Without effectFlg, disp_efe_ctrl is called once per pass while bit 128
						// of efe_draw_flg is clear. When that call sets the bit and
						// efe_draw_key_wait is nonzero, the wait becomes 2. The arguments are
						// skipped in either form.
						if (put_cnt >= 65534 && (app.efe_draw_flg & 128) == 0)
						{
							this.disp_efe_ctrl(app);
							if ((app.efe_draw_flg & 128) != 0 && app.efe_draw_key_wait != 0)
							{
								app.efe_draw_key_wait = 2;
							}
						}
						if (str[idx] == '(')
						{
							app.str_num_idx = idx + 1;
							this.str_num_get(app, menustr, app.str_num_idx, ")", 0);
							idx = app.str_num_idx - 1;
						}
						else
						{
							idx += 8;
						}
					}
					break;
				// M reads one digit as the channel and two digits as the number. 97 stores
				// Slb.SndDrv.last_snd_no in scr_snd_memo without a request, and 96 requests the
				// stored number. Channel 0 is gated by scr_bgm_req_flg and the other channels by
				// scr_snd_req_flg, so a second request of the same kind is ignored while its flag
				// is set.
				case 'M':
					if (put_cnt >= 65534)
					{
						val = int.Parse(menustr.Substring(idx, 1));
						val2 = int.Parse(menustr.Substring(idx + 1, 2));
						if (val2 == 97)
						{
							scr_snd_memo = Slb.SndDrv.last_snd_no;
						}
						else
						{
							if (val2 == 96)
							{
								val2 = scr_snd_memo;
							}
							if (val == 0)
							{
								if (app.scr_bgm_req_flg == 0)
								{
									scr_snd_req(app, val, val2);
									app.scr_bgm_req_flg = 1;
								}
							}
							else if (app.scr_snd_req_flg == 0)
							{
								scr_snd_req(app, val, val2);
								app.scr_snd_req_flg = 1;
							}
						}
					}
					idx += 2;
					break;
				// N reads a three-digit code and acts only when it differs from name_win_cod. 999
				// sets bup_active_num to -1. Codes below 10 become bup_active_num directly, and
				// other codes set it to KEY_DIR_SC_DN.
				case 'N':
					if (put_cnt >= 65534)
					{
						val = int.Parse(menustr.Substring(idx, 3));
						if (app.name_win_cod != val)
						{
							app.name_win_cod = (short)val;
							if (app.name_win_cod != 999)
							{
								app.name_win_idx = app.name_win_cod;
								if (app.name_win_cod < 10)
								{
									app.bup_active_num = app.name_win_cod;
								}
								else
								{
									app.bup_active_num = KEY_DIR_SC_DN;
								}
							}
							else
							{
								app.bup_active_num = -1;
							}
						}
					}
					idx += 2;
					break;
				case 'i':
					if (str[idx] == '(')
					{
						app.str_num_idx = idx + 1;
						val3 = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
						val = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
						val2 = 1;
						// str_end_cod holds the delimiter at which str_num_get stopped, so a ')'
						// after the index means no count was given.
						if (app.str_end_cod != ')')
						{
							val2 = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
						}
						idx = app.str_num_idx - 1;
						if (put_cnt >= 65534 && (app.item_set_flg & 1 << (app.item_set_cnt & 31)) == 0)
						{
							app.item_col_idx2 = this.item_icon_ptn_get(app, this.item_base_tbl[val3] + val);
							app.item_col_idx = 10 + val3;
							// For i, item numbers from 100 to 199 use colour 11 instead.
							if (this.item_base_tbl[val3] + val >= 100 && this.item_base_tbl[val3] + val < 200)
							{
								app.item_col_idx = 11;
							}
							app.item_chk_cnt = val2;
							app.scr_flg[1] = (sbyte)this.item_chk(app, this.item_base_tbl[val3] + val, 1);
							app.item_set_flg |= 1 << (app.item_set_cnt & 31);
							app.item_set_cnt++;
						}
					}
					else
					{
						// The short form is a two-digit item number used directly, with no pattern
						// or colour change.
						if (put_cnt >= 65534 && (app.item_set_flg & 1 << (app.item_set_cnt & 31)) == 0)
						{
							val = int.Parse(menustr.Substring(idx, 2));
							app.scr_flg[1] = (sbyte)this.item_chk(app, val, 1);
							app.item_set_flg |= 1 << (app.item_set_cnt & 31);
							app.item_set_cnt++;
						}
						idx++;
					}
					break;
				case 'I':
					if (str[idx] == '(')
					{
						app.str_num_idx = idx + 1;
						val3 = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
						val = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
						val2 = 1;
						if (app.str_end_cod != ')')
						{
							val2 = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
						}
						idx = app.str_num_idx - 1;
						if (put_cnt >= 65534 && (app.item_clr_flg & 1 << (app.item_clr_cnt & 31)) == 0)
						{
							app.item_col_idx2 = this.item_icon_ptn_get(app, this.item_base_tbl[val3] + val);
							app.item_col_idx = 10 + val3;
							app.item_chk_cnt = val2;
							app.scr_flg[1] = (sbyte)this.item_chk(app, this.item_base_tbl[val3] + val, 0);
							app.item_clr_flg |= 1 << (app.item_clr_cnt & 31);
							app.item_clr_cnt++;
						}
					}
					else
					{
						if (put_cnt >= 65534)
						{
							val = int.Parse(menustr.Substring(idx, 2));
							if ((app.item_clr_flg & 1 << (app.item_clr_cnt & 31)) == 0)
							{
								app.scr_flg[1] = (sbyte)this.item_chk(app, val, 0);
								app.item_clr_flg |= 1 << (app.item_clr_cnt & 31);
								app.item_clr_cnt++;
							}
						}
						idx++;
					}
					break;
				// j evaluates condition clauses. It runs only in parse mode, and only while
				// msg_if_jyoken is -1. Clauses are separated by '#'; each has a condition, a ':'
				// and targets separated by ':'. A failed condition sets val to 1, which selects
				// the second target. Example: with targets 10 and 20, label 10 is chosen when the
				// condition holds and 20 when it fails.
				case 'j':
				{
					app.str_num_idx = idx + 1;
					app.str_end_cod = '\0';
					val7 = (val6 = (val = (val2 = 0)));
					if (put_cnt >= 65534 && app.msg_if_jyoken == -1)
					{
						app.msg_if_jmp_cnt = 0;
						while (app.str_end_cod != ')')
						{
							// val2 of 0 means a condition is read next, and 1 means targets are
							// read. A ':' after the condition switches to targets.
							if (val2 == 0)
							{
								this.msg_cmd_get(app, menustr, app.str_num_idx, "&:,)");
								if (app.msg_num_cnt > 0)
								{
									if (app.msg_cmd_str == "FON")
									{
										if ((this.flg_chk_data_get(app, app.msg_num[0], app.msg_num[1]) & 1) == 0)
										{
											val = 1;
										}
									}
									else if (app.msg_cmd_str == "FOF")
									{
										if ((this.flg_chk_data_get(app, app.msg_num[0], app.msg_num[1]) & 1) != 0)
										{
											val = 1;
										}
									}
									else if (app.msg_cmd_str == "FEQ")
									{
										if (this.flg_chk_data_get(app, app.msg_num[0], app.msg_num[1]) != app.msg_num[1])
										{
											val = 1;
										}
									}
									else if (app.msg_cmd_str == "FDE")
									{
										if (this.flg_chk_data_get(app, app.msg_num[0], app.msg_num[1]) < app.msg_num[1])
										{
											val = 1;
										}
									}
									else if (app.msg_cmd_str == "FSE")
									{
										if (this.flg_chk_data_get(app, app.msg_num[0], app.msg_num[1]) > app.msg_num[1])
										{
											val = 1;
										}
									}
									else if (app.msg_cmd_str == "HEQ")
									{
										this.hen_calc_chk(app, app.msg_num[0]);
										if (this.hensu_chk_data_get(app, app.msg_num[0], app.msg_num[1]) != app.msg_num[1])
										{
											val = 1;
										}
									}
									else if (app.msg_cmd_str == "HNE")
									{
										this.hen_calc_chk(app, app.msg_num[0]);
										if (this.hensu_chk_data_get(app, app.msg_num[0], app.msg_num[1]) == app.msg_num[1])
										{
											val = 1;
										}
									}
									else if (app.msg_cmd_str == "HDE")
									{
										this.hen_calc_chk(app, app.msg_num[0]);
										if (this.hensu_chk_data_get(app, app.msg_num[0], app.msg_num[1]) < app.msg_num[1])
										{
											val = 1;
										}
									}
									else if (app.msg_cmd_str == "HSE")
									{
										this.hen_calc_chk(app, app.msg_num[0]);
										if (this.hensu_chk_data_get(app, app.msg_num[0], app.msg_num[1]) > app.msg_num[1])
										{
											val = 1;
										}
									}
									else if (app.msg_cmd_str == "HBIT")
									{
										this.hen_calc_chk(app, app.msg_num[0]);
										if (this.sint_bit_get(app, app.scr_hensu, (int)app.msg_num[0], app.msg_num[1], app.msg_num[2] + 1) == 0)
										{
											val = 1;
										}
									}
									else if (app.msg_cmd_str == "IEQ2")
									{
										work = app.msg_num[0];
										val6 = this.item_base_tbl[work] + app.msg_num[1];
										if ((int)this.get_have_item_num(app, (short)val6, 0, 0) != app.msg_num[2])
										{
											val = 1;
										}
									}
									else if (app.msg_cmd_str == "IDE2")
									{
										work = app.msg_num[0];
										val6 = this.item_base_tbl[work] + app.msg_num[1];
										if ((int)this.get_have_item_num(app, (short)val6, 0, 0) < app.msg_num[2])
										{
											val = 1;
										}
									}
									else if (app.msg_cmd_str == "ISE2")
									{
										work = app.msg_num[0];
										val6 = this.item_base_tbl[work] + app.msg_num[1];
										if ((int)this.get_have_item_num(app, (short)val6, 0, 0) > app.msg_num[2])
										{
											val = 1;
										}
									}
									else if (app.msg_cmd_str == "IEQ")
									{
										work = app.msg_num[0];
										if (this.item_get(app, this.item_base_tbl[work] + app.msg_num[1]) != app.msg_num[2])
										{
											val = 1;
										}
									}
									else if (app.msg_cmd_str == "IDE")
									{
										work = app.msg_num[0];
										if (this.item_get(app, this.item_base_tbl[work] + app.msg_num[1]) < app.msg_num[2])
										{
											val = 1;
										}
									}
									else if (app.msg_cmd_str == "ISE")
									{
										work = app.msg_num[0];
										if (this.item_get(app, this.item_base_tbl[work] + app.msg_num[1]) > app.msg_num[2])
										{
											val = 1;
										}
									}
									else if (app.msg_cmd_str == "GEQ")
									{
										if ((int)this.sint_get(app, app.scr_hensu, 308) != app.msg_num[0])
										{
											val = 1;
										}
									}
									else if (app.msg_cmd_str == "GDE")
									{
										if ((int)this.sint_get(app, app.scr_hensu, 308) < app.msg_num[0])
										{
											val = 1;
										}
									}
									else if (app.msg_cmd_str == "GSE")
									{
										if ((int)this.sint_get(app, app.scr_hensu, 308) > app.msg_num[0])
										{
											val = 1;
										}
									}
									else if (app.msg_cmd_str == "SKLCHK")
									{
										if (this.sint_bit_get(app, app.scr_hensu, 3229 + app.msg_num[0] * KEY_DIR_18, KEY_DIR_18, app.msg_num[1] + 1) == 0)
										{
											val = 1;
										}
									}
									if (app.str_end_cod == ':')
									{
										val2 = 1;
									}
								}
							}
							else
							{
								// A target may start with a quote, which is recorded in
								// msg_if_jmp_lavel_adr. A single number is a label in map
								// scr_hensu[299]. With commas, the numbers are read as map, x, y,
								// muki and then the label; x, y and muki default to -1.
								app.msg_if_jmp_lavel_adr[app.msg_if_jmp_cnt] = 0;
								if (menustr[app.str_num_idx] == '\'')
								{
									app.msg_if_jmp_lavel_adr[app.msg_if_jmp_cnt] = 1;
								}
								val6 = app.scr_hensu[299];
								val7 = this.str_num_get(app, menustr, app.str_num_idx, "#:,)", 0);
								val5 = (val4 = (val3 = -1));
								if (app.str_end_cod == ',')
								{
									val6 = val7;
									val5 = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
									val4 = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
									val3 = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
									val7 = this.str_num_get(app, menustr, app.str_num_idx, "#:,)", 0);
								}
								app.msg_if_jmp_map[app.msg_if_jmp_cnt] = val6;
								app.msg_if_jmp_lavel[app.msg_if_jmp_cnt] = val7;
								app.msg_if_jmp_x[app.msg_if_jmp_cnt] = val5;
								app.msg_if_jmp_y[app.msg_if_jmp_cnt] = val4;
								app.msg_if_jmp_muki[app.msg_if_jmp_cnt] = val3;
								app.msg_if_jmp_cnt++;
								// '#' closes a clause. If its condition held and its first label
								// is nonzero, the rest of the list is skipped and that one target
								// is kept. Otherwise all state is reset, so the next clause is
								// evaluated from the start.
								if (app.str_end_cod == '#')
								{
									if (val == 0)
									{
										if (app.msg_if_jmp_lavel[val] != 0)
										{
											this.str_num_get(app, menustr, app.str_num_idx, ")", 0);
											app.msg_if_jmp_cnt = 1;
										}
										else
										{
											val7 = (val6 = (val = (val2 = 0)));
											app.msg_if_jmp_cnt = 0;
										}
									}
									else
									{
										val7 = (val6 = (val = (val2 = 0)));
										app.msg_if_jmp_cnt = 0;
									}
								}
							}
						}
						// After the list, the target at index val is chosen when it exists and its
						// label is nonzero. Otherwise msg_if_jmp_cnt is cleared and msg_if_jyoken
						// stays -1.
						if (val < app.msg_if_jmp_cnt)
						{
							if (app.msg_if_jmp_lavel[val] != 0)
							{
								app.msg_if_jyoken = val;
							}
							else
							{
								app.msg_if_jmp_cnt = 0;
							}
						}
					}
					else
					{
						// Outside parse mode, or while a choice is already pending, the whole
						// argument list is skipped.
						this.str_num_get(app, menustr, app.str_num_idx, ")", 0);
					}
					idx = app.str_num_idx - 1;
					break;
				}
				// z with 0 or 2 calls fairy_init. Value 2 also seeds fairy_vec_log with the
				// player's muki and fairy_vec_dis with USER_KEY_BUTTON_MAX, and scr_flg[74] is set
				// when scr_hensu[270] is not negative. Any other value sets fairy_end_flg, but
				// only while scr_flg[74] is set.
				case 'z':
					if (str[idx] == '(')
					{
						app.str_num_idx = idx + 1;
						val = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
						if (put_cnt >= 65534)
						{
							if (val == 0 || val == 2)
							{
								this.fairy_init(app);
								if (val == 2)
								{
									app.fairy_vec_log[0] = (short)app.gchr_muki[app.plyIdx];
									app.fairy_vec_dis[0] = USER_KEY_BUTTON_MAX;
								}
								if (app.scr_hensu[270] >= 0)
								{
									app.scr_flg[74] = 1;
								}
							}
							else if (app.scr_flg[74] != 0)
							{
								app.fairy_end_flg = 1;
							}
						}
						idx = app.str_num_idx - 1;
					}
					break;
				// J, R and Z fill the msg_jmp fields, but only in parse mode and only while
				// msg_jmp_flg is 0, so the first request wins. A single number is a label in map
				// scr_hensu[299]. With commas, the first number becomes the map; J and R then read
				// x, y, muki and label, while Z reads up to two optional numbers.
				case 'J':
				case 'R':
				case 'Z':
					if (str[idx] == '(')
					{
						int labelFlg = 0;
						app.str_num_idx = idx + 1;
						val2 = app.scr_hensu[299];
						if (menustr[app.str_num_idx] == '\'')
						{
							labelFlg = 1;
						}
						val = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
						val5 = (val4 = (val3 = -1));
						if (app.str_end_cod == ',')
						{
							val2 = val;
							if (code != 'Z')
							{
								val5 = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
								val4 = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
								val3 = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
								val = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
							}
							else
							{
								// Each optional Z read passes -1 as its default. A result of -1
								// restores app.str_num_idx to where that read began.
								int savedIdx = app.str_num_idx;
								val5 = this.str_num_get(app, menustr, app.str_num_idx, ",)", -1);
								if (val5 == -1)
								{
									app.str_num_idx = savedIdx;
								}
								else
								{
									savedIdx = app.str_num_idx;
									val4 = this.str_num_get(app, menustr, app.str_num_idx, ",)", -1);
									if (val4 == -1)
									{
										app.str_num_idx = savedIdx;
									}
								}
							}
						}
						idx = app.str_num_idx - 1;
						if (put_cnt >= 65534 && app.msg_jmp_flg == 0)
						{
							// msg_jmp_flg records the kind of request: 1 for J, 2 for R, 3 for J
							// or R with a quoted label, and 4 or 5 for Z depending on whether its
							// first number is 0. Z stores its optional numbers in wk_scr_gosub_chr
							// and wk_scr_gosub_ret_key.
							if (code == 'Z')
							{
								if (val == 0)
								{
									app.msg_jmp_flg = 4;
								}
								else
								{
									app.msg_jmp_flg = 5;
								}
								app.wk_scr_gosub_chr = val5;
								app.wk_scr_gosub_ret_key = val4;
							}
							else
							{
								if (labelFlg != 0)
								{
									app.msg_jmp_flg = 3;
								}
								else if (code == 'R')
								{
									app.msg_jmp_flg = 2;
								}
								else
								{
									app.msg_jmp_flg = 1;
								}
								app.msg_jmp_lavel = val;
								app.msg_jmp_map = val2;
								app.msg_jmp_x = val5;
								app.msg_jmp_y = val4;
								app.msg_jmp_muki = val3;
							}
						}
					}
					break;
				// c runs a list of named commands, each read by msg_cmd_get with its numbers in
				// app.msg_num and app.msg_num_cnt, until the ')' delimiter. A command acts only in
				// parse mode and only with at least one number. ace_soubi_hensu_chk runs after
				// each one.
				case 'c':
					app.str_num_idx = idx + 1;
					app.str_end_cod = '\0';
					while (app.str_end_cod != ')')
					{
						this.msg_cmd_get(app, menustr, app.str_num_idx, ",)");
						if (put_cnt >= 65534 && app.msg_num_cnt > 0)
						{
							// YAD runs once while scr_yad_flg is 0. The six slots at scr_hensu 269
							// to 274 hold ids, and a negative value means the slot is empty. With
							// one number every filled slot is processed; with more numbers, only
							// the ids listed after the first are processed.
							if (app.msg_cmd_str == "YAD")
							{
								if (app.scr_yad_flg == 0)
								{
									if (app.msg_num_cnt == 1)
									{
										for (int j = 0; j < 6; j++)
										{
											work = app.scr_hensu[269 + j];
											if (work >= 0)
											{
												// For an id: the two-part value at 394 + id and 1115
												// + id becomes chr_para_get(id, 8), and entry 410 +
												// id becomes the sum of entries 418, 554 and 730
												// plus id. Only bit 14 of entry 1040 + id is kept,
												// and entry 792 + id is copied to 800 + id.
												this.sint_set2(app, app.scr_hensu, 394 + work, 1115 + work, this.chr_para_get(app, work, 8));
												app.scr_hensu[410 + work] = (short)((int)app.scr_hensu[418 + work] + (int)app.scr_hensu[554 + work] + (int)app.scr_hensu[730 + work]);
												app.scr_hensu[1040 + work] &= 16384;
												app.scr_hensu[800 + work] = app.scr_hensu[792 + work];
											}
										}
									}
									else
									{
										for (int k = 1; k < app.msg_num_cnt; k++)
										{
											for (int l = 0; l < 6; l++)
											{
												work = app.scr_hensu[269 + l];
												if (work >= 0 && work == app.msg_num[k])
												{
													this.sint_set2(app, app.scr_hensu, 394 + work, 1115 + work, this.chr_para_get(app, work, 8));
													app.scr_hensu[410 + work] = (short)((int)app.scr_hensu[418 + work] + (int)app.scr_hensu[554 + work] + (int)app.scr_hensu[730 + work]);
													app.scr_hensu[1040 + work] &= 16384;
													app.scr_hensu[800 + work] = app.scr_hensu[792 + work];
												}
											}
										}
									}
									app.scr_yad_flg = 1;
								}
							}
							else
							{
								// BOARD calls CreateGrowthBoard while scr_hensu[6000] is below
								// 100. Its break leaves the command loop, so later commands in the
								// same list and ace_soubi_hensu_chk are not run in this pass.
								if (app.msg_cmd_str == "BOARD")
								{
									if (app.scr_hensu[6000] < 100)
									{
										Debug.Log("BOARD=" + app.msg_num[0]);
										this.CreateGrowthBoard(app, app.msg_num[0], false);
									}
									break;
								}
								// CSTC clears entry 1040 plus the slot position of the first slot
								// that holds the given id; YAD indexes the same range by id
								// instead.
								if (app.msg_cmd_str == "CSTC")
								{
									for (int m = 0; m < 6; m++)
									{
										if (app.scr_hensu[269 + m] == app.msg_num[0])
										{
											app.scr_hensu[1040 + m] = 0;
											break;
										}
									}
								}
								else if (app.msg_cmd_str == "COF")
								{
									// COF removes an id by shifting later slots left and writing
									// -1 into the last slot. It then counts, among the leading
									// filled slots within the first four, those whose value at
									// 394/1115 is 0 or less. If every counted slot is, the first
									// slot's value is set to 1. Example: remaining ids 2 and 5,
									// both at 0, give j 2 and deadCnt 2, so id 2 gets 1.
									int j;
									for (j = 0; j < 6; j++)
									{
										if (app.scr_hensu[269 + j] == app.msg_num[0])
										{
											break;
										}
									}
									if (j < 6)
									{
										int m;
										for (m = j; m < 5; m++)
										{
											app.scr_hensu[269 + m] = app.scr_hensu[269 + m + 1];
										}
										app.scr_hensu[269 + m] = -1;
										int deadCnt = 0;
										for (j = 0; j < 4; j++)
										{
											if (app.scr_hensu[269 + j] < 0)
											{
												break;
											}
											if (this.sint_get2(app, app.scr_hensu, 394 + app.scr_hensu[269 + j], 1115 + app.scr_hensu[269 + j]) <= 0)
											{
												deadCnt++;
											}
										}
										if (j == deadCnt)
										{
											this.sint_set2(app, app.scr_hensu, 394 + app.scr_hensu[269], 1115 + app.scr_hensu[269], 1);
										}
									}
									this.move_spd_up_chk(app);
								}
								else if (app.msg_cmd_str == "CON")
								{
									// CON puts an id into the first empty slot. An id that is
									// already present sets j to 6, and six filled slots also leave
									// j at 6, so in both cases nothing is added. After an add,
									// each item named by the first four equipTbl entries for that
									// id whose held count is above 99 is passed to item_chk with
									// 0.
									int j;
									for (j = 0; j < 6; j++)
									{
										if (app.scr_hensu[269 + j] == app.msg_num[0])
										{
											j = 6;
											break;
										}
										if (app.scr_hensu[269 + j] < 0)
										{
											break;
										}
									}
									if (j < 6)
									{
										int[] equipTbl = new int[]
										{
											514,
											522,
											3192,
											530,
											466,
											594,
											1219,
											1227,
											1235
										};
										app.scr_hensu[269 + j] = (short)app.msg_num[0];
										for (j = 0; j < 4; j++)
										{
											if (app.scr_hensu[equipTbl[j] + app.msg_num[0]] >= 0 && (int)this.get_have_item_num(app, app.scr_hensu[equipTbl[j] + app.msg_num[0]], 0, 0) > 99)
											{
												this.item_chk(app, app.scr_hensu[equipTbl[j] + app.msg_num[0]], 0);
											}
										}
									}
									this.move_spd_up_chk(app);
								}
								else if (app.msg_cmd_str == "PSAV")
								{
									// PSAV 0 copies the six slots into scr_flg from KEY_DIR_27,
									// each filled slot's scr_hensu[538 + id] into scr_flg from
									// KEY_DIR_ASTER, and entry 1000 into 1072. PSAV 1 copies them
									// back. scr_flg holds sbyte values, so the stored values are
									// narrowed to that range.
									if (app.msg_num[0] == 0)
									{
										for (int j = 0; j < 6; j++)
										{
											app.scr_flg[KEY_DIR_27 + j] = (sbyte)app.scr_hensu[269 + j];
											if (app.scr_hensu[269 + j] >= 0)
											{
												app.scr_flg[KEY_DIR_ASTER + j] = (sbyte)app.scr_hensu[538 + (int)app.scr_hensu[269 + j]];
											}
										}
										app.scr_hensu[1072] = app.scr_hensu[1000];
									}
									else if (app.msg_num[0] == 1)
									{
										for (int j = 0; j < 6; j++)
										{
											app.scr_hensu[269 + j] = (short)app.scr_flg[KEY_DIR_27 + j];
											if (app.scr_hensu[269 + j] >= 0)
											{
												app.scr_hensu[538 + (int)app.scr_hensu[269 + j]] = (short)app.scr_flg[KEY_DIR_ASTER + j];
											}
										}
										app.scr_hensu[1000] = app.scr_hensu[1072];
									}
								}
								else if (app.msg_cmd_str == "CSET")
								{
									// CSET takes image_ptn[1] from get_ply_ptn for id msg_num[0]
									// when it is below 8, and otherwise for the id in slot
									// scr_hensu[269].
									if (app.msg_num[0] < 8)
									{
										app.image_ptn[1] = this.get_ply_ptn(app, app.msg_num[0]);
									}
									else
									{
										app.image_ptn[1] = this.get_ply_ptn(app, (int)app.scr_hensu[269]);
									}
								}
								else if (app.msg_cmd_str == "VLOCK")
								{
									// VLOCK acts only when scr_flg[KEY_DIR_SC_DN] differs from the
									// argument. From 0 it switches to 1 and copies scr_x and scr_y
									// into both the view and the view target. From any other value
									// it switches to 0, whatever the argument.
									if (app.scr_flg[KEY_DIR_SC_DN] != (sbyte)app.msg_num[0])
									{
										if (app.scr_flg[KEY_DIR_SC_DN] == 0)
										{
											app.scr_flg[KEY_DIR_SC_DN] = 1;
											app.view_object_x = (app.view_x = app.scr_x);
											app.view_object_y = (app.view_y = app.scr_y);
										}
										else
										{
											app.scr_flg[KEY_DIR_SC_DN] = 0;
										}
									}
								}
								else if (app.msg_cmd_str == "VCHAR")
								{
									// VCHAR makes view viewIdx (the second number, 0 by default)
									// follow chr msg_num[0]. scroll_base_pos_get runs on that
									// chr's position, the result is copied into the v2 arrays, the
									// id is stored at scr_hensu[291 + viewIdx], and
									// v2_scr_stop_set reapplies the limits. Nothing happens if the
									// view already follows that chr.
									int viewIdx = 0;
									if (app.msg_num_cnt >= 2)
									{
										viewIdx = app.msg_num[1];
									}
									if (app.scr_hensu[291 + viewIdx] != (short)app.msg_num[0])
									{
										int chrNo = app.msg_num[0];
										this.scroll_base_pos_get(app, (short)app.gchr_x[chrNo], (short)app.gchr_y[chrNo]);
										app.v2_scr_x[viewIdx] = app.scr_x;
										app.v2_scr_y[viewIdx] = app.scr_y;
										app.v2_mini_scr_x[viewIdx] = app.mini_scr_x;
										app.v2_mini_scr_y[viewIdx] = app.mini_scr_y;
										app.scr_hensu[291 + viewIdx] = (short)chrNo;
										this.v2_scr_stop_set(app, 0, app.scr_min_x, app.scr_min_y, app.scr_max_x, app.scr_max_y);
									}
								}
								else if (app.msg_cmd_str == "LSET")
								{
									// LSET(chr, mode, n) sets the value at scr_hensu[738 + chr]
									// for chr below 8. Mode 0 uses the highest value among the
									// filled slots plus n, capped at 98. It does nothing when chr
									// already holds the highest value, or when the result would
									// not exceed chr's own value. Mode 1 copies the value of id n
									// unless it is lower. Other modes store n directly.
									if (app.msg_num[0] < 8)
									{
										int newLv = app.msg_num[2];
										int oldLv = 0;
										if (app.msg_num[1] == 0)
										{
											int maxLv = (int)app.scr_hensu[738 + app.msg_num[0]];
											oldLv = maxLv;
											for (int m = 0; m < 6; m++)
											{
												if (app.scr_hensu[269 + m] >= 0 && maxLv < (int)app.scr_hensu[738 + (int)app.scr_hensu[269 + m]])
												{
													maxLv = (int)app.scr_hensu[738 + (int)app.scr_hensu[269 + m]];
												}
											}
											// Example for mode 0: own value 10, highest slot value
											// 15 and n 2 give 17, which is stored. With an own
											// value of 15, nothing changes.
											if (maxLv > (int)app.scr_hensu[738 + app.msg_num[0]])
											{
												maxLv += newLv;
												if (maxLv <= (int)app.scr_hensu[738 + app.msg_num[0]])
												{
													maxLv = -1;
												}
												else if (maxLv >= 98)
												{
													maxLv = 98;
												}
												newLv = maxLv;
											}
											else
											{
												newLv = -1;
											}
										}
										else if (app.msg_num[1] == 1)
										{
											newLv = (int)app.scr_hensu[738 + newLv];
											if (newLv < (int)app.scr_hensu[738 + app.msg_num[0]])
											{
												newLv = -1;
											}
										}
										if (newLv >= 0)
										{
											app.scr_hensu[738 + app.msg_num[0]] = (short)newLv;
											this.lvup_dat_set(app, app.msg_num[0], 2);
											// The SetEnergy loop adds job_point_tbl entries from
											// oldLv up to newLv - 1. oldLv is loaded from the
											// current value only in mode 0 and stays 0 in the
											// other modes, so there the sum starts at entry 0.
											if (oldLv != newLv)
											{
												for (int m = oldLv; m < newLv; m++)
												{
													this.SetEnergy(app, app.msg_num[0], this.GetEnergy(app, app.msg_num[0]) + this.job_point_tbl[m]);
												}
											}
										}
									}
								}
								else if (app.msg_cmd_str == "YDPLT")
								{
									app.yad_plate_flg = (sbyte)app.msg_num[0];
								}
								else if (app.msg_cmd_str == "MWIN")
								{
									if ((int)app.scr_msg_disp_up_flg != app.msg_num[0])
									{
										app.scr_msg_disp_up_flg = (sbyte)app.msg_num[0];
									}
								}
								else if (app.msg_cmd_str == "MBIT")
								{
									// MBIT and MBITCLR set or clear bit msg_num[0] through
									// sint_bit_set on the field at scr_hensu 312.
									this.sint_bit_set(app, app.scr_hensu, 312, 3, app.msg_num[0], 1);
								}
								else if (app.msg_cmd_str == "CLRSAV")
								{
									// CLRSAV and TKSAV copy all 7000 flags and 16500 scr_hensu
									// entries into mem_flg and mem_hensu, then overwrite selected
									// entries in the copy. Both test and set mes_clear_save_flg,
									// so once either has run, neither runs again while the flag is
									// set.
									if (app.mes_clear_save_flg == 0)
									{
										for (int j = 0; j < 7000; j++)
										{
											app.mem_flg[j] = app.scr_flg[j];
										}
										for (int j = 0; j < 16500; j++)
										{
											app.mem_hensu[j] = app.scr_hensu[j];
										}
										for (int j = 0; j < 4; j++)
										{
											// In the copy, the two-part value at 394/1115 of each
											// of the first four ids becomes the sum of the pairs
											// at 402/1123, 546/1131 and 722/1139, and entry 410 is
											// rebuilt as in YAD.
											this.sint_set2(app, app.mem_hensu, 394 + j, 1115 + j, this.sint_get2(app, app.mem_hensu, 402 + j, 1123 + j) + this.sint_get2(app, app.mem_hensu, 546 + j, 1131 + j) + this.sint_get2(app, app.mem_hensu, 722 + j, 1139 + j));
											app.mem_hensu[410 + j] = (short)((int)app.mem_hensu[418 + j] + (int)app.mem_hensu[554 + j] + (int)app.mem_hensu[730 + j]);
											app.mem_hensu[1040 + j] &= 16384;
										}
										// The fixed values then overwrite selected entries, for
										// example 294 and 295 with 832 and 5248. TKSAV uses 1728
										// and 1472 for these, sets 1110 to 0 instead of 1, and
										// skips the sums above.
										app.mem_hensu[3] = 0;
										app.mem_hensu[0] = 0;
										app.mem_hensu[2] = 0;
										app.mem_flg[KEY_DIR_22] = 0;
										app.mem_hensu[10] = 200;
										app.mem_hensu[11] = 200;
										app.mem_hensu[7] = 1;
										app.mem_hensu[294] = 832;
										app.mem_hensu[295] = 5248;
										app.mem_hensu[1110] = 1;
										app.mem_hensu[90] = 1;
										app.mem_hensu[KEY_DIR_MAX] = 1;
										app.mes_clear_save_flg = 1;
									}
								}
								else if (app.msg_cmd_str == "TKSAV")
								{
									if (app.mes_clear_save_flg == 0)
									{
										for (int j = 0; j < 7000; j++)
										{
											app.mem_flg[j] = app.scr_flg[j];
										}
										for (int j = 0; j < 16500; j++)
										{
											app.mem_hensu[j] = app.scr_hensu[j];
										}
										app.mem_hensu[3] = 0;
										app.mem_hensu[0] = 0;
										app.mem_hensu[2] = 0;
										app.mem_flg[KEY_DIR_22] = 0;
										app.mem_hensu[10] = 200;
										app.mem_hensu[11] = 200;
										app.mem_hensu[7] = 1;
										app.mem_hensu[294] = 1728;
										app.mem_hensu[295] = 1472;
										app.mem_hensu[1110] = 0;
										app.mes_clear_save_flg = 1;
									}
								}
								else if (app.msg_cmd_str == "SKLSET")
								{
									// SKLSET sets the bit that SKLCHK in the j command tests, at
									// scr_hensu 3229 + id * KEY_DIR_18.
									if (this.sint_bit_get(app, app.scr_hensu, 3229 + app.msg_num[0] * KEY_DIR_18, KEY_DIR_18, app.msg_num[1] + 1) == 0)
									{
										this.sint_bit_set(app, app.scr_hensu, 3229 + app.msg_num[0] * KEY_DIR_18, KEY_DIR_18, app.msg_num[1] + 1, 1);
									}
								}
								else if (app.msg_cmd_str == "EQU_SET")
								{
									// EQU_SET(chr, kind, item): kinds 1 to 4 use slots 0 to 3, and
									// kind 8 uses slot 4 with item group 4; other kinds do
									// nothing. Item 9999 uses the other item_soubi argument order
									// with -1 as the item. Otherwise the item number is
									// item_base_tbl[kind] + item.
									int chrNo = app.msg_num[0];
									if (chrNo < 8)
									{
										int itemNo = app.msg_num[2];
										int kind = app.msg_num[1];
										int equipSlot = -1;
										if (kind == 1)
										{
											equipSlot = 0;
										}
										else if (kind == 2)
										{
											equipSlot = 1;
										}
										else if (kind == 3)
										{
											equipSlot = 2;
										}
										else if (kind == 4)
										{
											equipSlot = 3;
										}
										else if (kind == 8)
										{
											equipSlot = 4;
											kind = 4;
										}
										if (equipSlot != -1)
										{
											if (itemNo != 9999)
											{
												itemNo = this.item_base_tbl[kind] + app.msg_num[2];
												this.item_soubi(app, equipSlot, -1, chrNo, itemNo, 0);
											}
											else
											{
												this.item_soubi(app, equipSlot, itemNo, chrNo, -1, 0);
											}
										}
									}
								}
								else if (app.msg_cmd_str == "MSG_UP")
								{
									app.scr_msg_up_flg = 1;
								}
								else if (app.msg_cmd_str == "JIN_SET")
								{
									this.jinkei_set(app, app.msg_num[0]);
								}
								else if (app.msg_cmd_str == "HALF")
								{
									// HALF acts only when scr_flg[KEY_DIR_MAX] differs from the
									// first number or, for a nonzero first number, when the value
									// at scr_hensu 262 or scr_flg[USER_KEY_BUTTON_MAX] differs
									// from the arguments.
									if (app.scr_flg[KEY_DIR_MAX] != app.msg_num[0] || (app.msg_num_cnt >= 2 && app.msg_num[0] >= 1 && (this.sint_cmp(app, app.scr_hensu, 262, app.msg_num[1]) != 0 || app.scr_flg[USER_KEY_BUTTON_MAX] != app.msg_num[2])) || (app.msg_num[0] >= 1 && this.sint_cmp(app, app.scr_hensu, 262, app.msg_num[1]) != 0))
									{
										app.data_FlgHalfDrawAlphaWait = 0;
										app.scr_flg[KEY_DIR_MAX] = (sbyte)app.msg_num[0];
										if (app.scr_flg[KEY_DIR_MAX] != 0)
										{
											// A nonzero mode stores msg_num[1] at 262. A third
											// number gives scr_flg[USER_KEY_BUTTON_MAX], clamped
											// to 0..100. With five numbers,
											// data_FlgHalfDrawAlphaWork starts from that value
											// shifted left by KEY_DIR_SC_UP and steps toward
											// msg_num[3] over msg_num[4] frames. Example: from 0
											// to 100 over 50 frames gives a step of (100 <<
											// KEY_DIR_SC_UP) / 50, which is 2 << KEY_DIR_SC_UP.
											// With only two numbers, mode 1 gets KEY_DIR_ANA_ALL
											// and other modes get 100.
											this.sint_set(app, app.scr_hensu, 262, app.msg_num[1]);
											if (app.msg_num_cnt > 2)
											{
												app.scr_flg[USER_KEY_BUTTON_MAX] = (sbyte)app.msg_num[2];
												if (app.scr_flg[USER_KEY_BUTTON_MAX] < 0)
												{
													app.scr_flg[USER_KEY_BUTTON_MAX] = 0;
												}
												else if (app.scr_flg[USER_KEY_BUTTON_MAX] > 100)
												{
													app.scr_flg[USER_KEY_BUTTON_MAX] = 100;
												}
												app.data_FlgHalfDrawAlphaObj = (int)app.scr_flg[USER_KEY_BUTTON_MAX];
												if (app.msg_num_cnt > 4)
												{
													app.data_FlgHalfDrawAlphaWork = app.data_FlgHalfDrawAlphaObj << KEY_DIR_SC_UP;
													app.data_FlgHalfDrawAlphaObj = app.msg_num[3];
													if (app.data_FlgHalfDrawAlphaObj < 0)
													{
														app.data_FlgHalfDrawAlphaObj = 0;
													}
													else if (app.data_FlgHalfDrawAlphaObj > 100)
													{
														app.data_FlgHalfDrawAlphaObj = 100;
													}
													app.data_FlgHalfDrawAlphaAdd = (app.data_FlgHalfDrawAlphaObj << KEY_DIR_SC_UP) - app.data_FlgHalfDrawAlphaWork;
													app.data_FlgHalfDrawAlphaWait = app.msg_num[4];
													if (app.data_FlgHalfDrawAlphaWait > 0)
													{
														app.data_FlgHalfDrawAlphaAdd /= app.data_FlgHalfDrawAlphaWait;
													}
													else
													{
														app.data_FlgHalfDrawAlphaWait = 0;
													}
												}
											}
											else if (app.scr_flg[KEY_DIR_MAX] == 1)
											{
												app.scr_flg[USER_KEY_BUTTON_MAX] = KEY_DIR_ANA_ALL;
											}
											else
											{
												app.scr_flg[USER_KEY_BUTTON_MAX] = 100;
											}
										}
										else if (app.msg_num_cnt > 1)
										{
											// Mode 0 with a frame count sets up a step from the
											// current value (low byte) down to 0 over that many
											// frames, and sets scr_flg[KEY_DIR_MAX] back to 1. A
											// count of zero or less only clears the wait.
											app.data_FlgHalfDrawAlphaWait = app.msg_num[1];
											if (app.data_FlgHalfDrawAlphaWait > 0)
											{
												app.data_FlgHalfDrawAlphaWork = (app.scr_flg[USER_KEY_BUTTON_MAX] & 255) << KEY_DIR_SC_UP;
												app.data_FlgHalfDrawAlphaObj = 0;
												app.data_FlgHalfDrawAlphaAdd = -app.data_FlgHalfDrawAlphaWork / app.data_FlgHalfDrawAlphaWait;
												app.scr_flg[KEY_DIR_MAX] = 1;
											}
											else
											{
												app.data_FlgHalfDrawAlphaWait = 0;
											}
										}
									}
								}
								else if (app.msg_cmd_str == "WIN_PUT")
								{
									if ((int)app.scr_msg_win_put_flg != app.msg_num[0])
									{
										app.scr_msg_win_put_flg = (sbyte)app.msg_num[0];
									}
								}
								else if (app.msg_cmd_str == "SH_MSG")
								{
									// SH_MSG stores its flag. Turning the flag on sets
									// not_flip_cnt to 2, and while it is on, every pass also sets
									// the message counter to its maximum.
									if (app.scr_msg_shop_msg_flg != (sbyte)app.msg_num[0])
									{
										app.scr_msg_shop_msg_flg = (sbyte)app.msg_num[0];
										if (app.scr_msg_shop_msg_flg != 0)
										{
											app.not_flip_cnt = 2;
										}
									}
									if (app.scr_msg_shop_msg_flg != 0)
									{
										app.scr_msg_put_cnt = app.scr_msg_cnt_max;
									}
								}
								else if (app.msg_cmd_str == "ENC_LOK")
								{
									if ((int)app.scr_hensu[1088] != app.msg_num[0])
									{
										app.scr_hensu[1088] = (short)app.msg_num[0];
									}
								}
								else if (app.msg_cmd_str == "TRE_LOK")
								{
									if ((int)app.scr_hensu[1089] != app.msg_num[0])
									{
										app.scr_hensu[1089] = (short)app.msg_num[0];
									}
								}
								else if (app.msg_cmd_str == "ESCNUM")
								{
									if ((int)app.scr_hensu[268] != app.msg_num[0])
									{
										app.scr_hensu[268] = (short)app.msg_num[0];
									}
								}
								else if (app.msg_cmd_str == "B_OFF")
								{
									// B_OFF acts when scr_flg[KEY_DIR_23] is nonzero. For value 1,
									// value 2 or any other value, it writes the player's position
									// and muki into that case's entries and calls
									// world_flg_ride_map_set with 1, 2 or 3 and world_ride_pos_set
									// with 0, 1 or 2. It then clears the flag and refreshes
									// image_ptn[1] from slot scr_hensu[269].
									if (app.scr_flg[KEY_DIR_23] != 0)
									{
										switch (app.scr_flg[KEY_DIR_23])
										{
										case 1:
											app.scr_flg[KEY_SENSOR_INIT] = 1;
											app.scr_flg[KEY_DIR_25] = (sbyte)app.gchr_muki[app.plyIdx];
											app.gchr_x[1] = (app.scr_hensu[253] = app.gchr_x[app.plyIdx]);
											app.gchr_y[1] = (app.scr_hensu[254] = app.gchr_y[app.plyIdx]);
											this.world_flg_ride_map_set(app, 1, 1);
											this.world_ride_pos_set(app, 0, 0, (int)app.scr_hensu[253]);
											this.world_ride_pos_set(app, 0, 1, (int)app.scr_hensu[254]);
											this.world_ride_pos_set(app, 0, 2, (int)app.scr_flg[KEY_DIR_25]);
											break;
										case 2:
											app.air_ship_ofy = 0;
											app.scr_flg[58] = 1;
											app.scr_flg[KEY_DIR_26] = (sbyte)app.gchr_muki[app.plyIdx];
											app.gchr_x[2] = (app.scr_hensu[93] = app.gchr_x[app.plyIdx]);
											app.gchr_y[2] = (app.scr_hensu[94] = app.gchr_y[app.plyIdx]);
											this.world_flg_ride_map_set(app, 2, 1);
											this.world_ride_pos_set(app, 1, 0, (int)app.scr_hensu[93]);
											this.world_ride_pos_set(app, 1, 1, (int)app.scr_hensu[94]);
											this.world_ride_pos_set(app, 1, 2, (int)app.scr_flg[KEY_DIR_26]);
											break;
										default:
											app.scr_flg[65] = 1;
											app.scr_flg[KEY_DIR_17] = 2;
											app.scr_hensu[95] = app.gchr_x[app.plyIdx];
											app.scr_hensu[96] = app.gchr_y[app.plyIdx];
											this.world_flg_ride_map_set(app, 3, 1);
											this.world_ride_pos_set(app, 2, 0, (int)app.scr_hensu[95]);
											this.world_ride_pos_set(app, 2, 1, (int)app.scr_hensu[96]);
											this.world_ride_pos_set(app, 2, 2, (int)app.scr_flg[KEY_DIR_17]);
											break;
										}
										app.scr_flg[KEY_DIR_23] = 0;
										app.image_ptn[1] = this.get_ply_ptn(app, (int)app.scr_hensu[269]);
										app.chrMakChk = true;
									}
								}
								else if (app.msg_cmd_str == "FUKI")
								{
									// FUKI(chr, value, mode) writes gchr_fuk and gchr_fuk_mode for
									// chr, where 255 means wk_scr_gosub_chr; ids of 200 and above
									// are ignored. The once-per-occurrence bit is set in either
									// case.
									if ((app.mes_fuki_bit & 1 << (app.mes_fuki_cnt & 31)) == 0)
									{
										int chrNo = app.msg_num[0];
										if (chrNo == 255)
										{
											chrNo = app.wk_scr_gosub_chr;
										}
										if (chrNo < 200)
										{
											app.gchr_fuk[chrNo] = (sbyte)app.msg_num[1];
											app.gchr_fuk_mode[chrNo] = (sbyte)app.msg_num[2];
											app.gchr_fuk_move_cnt[chrNo] = KEY_DIR_SC_UP;
										}
										app.mes_fuki_bit |= 1 << (app.mes_fuki_cnt & 31);
										app.mes_fuki_cnt++;
									}
								}
								else if (app.msg_cmd_str == "MCKL")
								{
									// MCKL acts on a chr that move_chr_chk finds. A move_aft_eve
									// that points at it is cleared, the move is ended, and its
									// object x and y snap to its current position. A nonzero
									// gchr_old_z resets z and returns the object z to gchr_make_z.
									if (app.move_chr_cnt > 0 && this.move_chr_chk(app, app.msg_num[0]) != -1)
									{
										if (app.move_aft_eve == app.msg_num[0])
										{
											app.move_aft_eve = -1;
										}
										this.move_chr_kill(app, app.msg_num[0]);
										if (app.gchr_object_x[app.msg_num[0]] != app.gchr_x[app.msg_num[0]])
										{
											app.gchr_object_x[app.msg_num[0]] = app.gchr_x[app.msg_num[0]];
										}
										if (app.gchr_object_y[app.msg_num[0]] != app.gchr_y[app.msg_num[0]])
										{
											app.gchr_object_y[app.msg_num[0]] = app.gchr_y[app.msg_num[0]];
										}
										if (app.gchr_old_z[app.msg_num[0]] != 0)
										{
											app.gchr_old_z[app.msg_num[0]] = 0;
											app.gchr_z[app.msg_num[0]] = 0;
											app.gchr_object_z[app.msg_num[0]] = app.gchr_make_z[app.msg_num[0]];
										}
									}
								}
								else if (app.msg_cmd_str == "MYCS")
								{
									if (this.mov_yuka_ctrl_idx_get(app, app.msg_num[0]) == -1)
									{
										this.mov_yuka_ctrl_chr_set(app, app.msg_num[0]);
									}
								}
								else if (app.msg_cmd_str == "MYCC")
								{
									if (this.mov_yuka_ctrl_idx_get(app, app.msg_num[0]) != -1)
									{
										this.mov_yuka_ctrl_chr_clr(app, app.msg_num[0]);
									}
								}
								else if (app.msg_cmd_str == "MSG_F_POS")
								{
									// Values above 240 set scr_msg_fuki_cancel_flg; other values
									// clear it and store the value as scr_msg_fuki_pos_x.
									if (app.msg_num[0] > 240)
									{
										app.scr_msg_fuki_cancel_flg = 1;
									}
									else
									{
										app.scr_msg_fuki_cancel_flg = 0;
										app.scr_msg_fuki_pos_x = (short)app.msg_num[0];
									}
								}
								else if (app.msg_cmd_str == "PTRST")
								{
									app.gchr_ptn_cnt[app.msg_num[0]] = app.gchr_ptn_cnt[app.msg_num[1]];
								}
								else if (app.msg_cmd_str == "ICH")
								{
									int chrNo = app.msg_num[0];
									int imageNo = app.msg_num[1];
									if ((int)app.gchr_image_num[chrNo] != imageNo)
									{
										app.gchr_image_num[chrNo] = (sbyte)imageNo;
									}
								}
								else if (app.msg_cmd_str == "KP_ADD")
								{
									// KP_ADD adds to the value at kakin_hensu[0], capped at 99999,
									// saves the whole array with data_idx_save_short and calls
									// kakin_point_update. It shares mes_kakin_point_flg with
									// ST_ADD, so whichever runs first blocks the other while the
									// flag is set.
									if (app.mes_kakin_point_flg == 0)
									{
										this.sint_add(app, app.kakin_hensu, 0, app.msg_num[0]);
										if (this.sint_get(app, app.kakin_hensu, 0) >= 99999)
										{
											this.sint_set(app, app.kakin_hensu, 0, 99999);
										}
										this.data_idx_save_short(app, app.kakin_hensu, 6, 0, app.kakin_hensu.Length);
										this.kakin_point_update(app);
										app.mes_kakin_point_flg = 1;
									}
								}
								else if (app.msg_cmd_str == "FRND" || app.msg_cmd_str == "HRND")
								{
									// FRND and HRND call flg_hen_rnd_set with 0 or -1 as the first
									// argument and the next three numbers; a nonzero fourth number
									// raises chrMakChk.
									if ((app.mes_flg_hen_rnd_bit & 1 << (app.mes_flg_hen_rnd_cnt & 31)) == 0)
									{
										this.flg_hen_rnd_set(app, (app.msg_cmd_str == "FRND") ? 0 : -1, app.msg_num[0], app.msg_num[1], app.msg_num[2]);
										if (app.msg_num[3] != 0)
										{
											app.chrMakChk = true;
										}
										app.mes_flg_hen_rnd_bit |= 1 << (app.mes_flg_hen_rnd_cnt & 31);
										app.mes_flg_hen_rnd_cnt++;
									}
								}
								else if (app.msg_cmd_str == "ENC_RESET")
								{
									if (app.encounter_init_flg == 0)
									{
										app.encounter_init_flg = 1;
									}
								}
								else if (app.msg_cmd_str == "MBITCLR")
								{
									this.sint_bit_set(app, app.scr_hensu, 312, 3, app.msg_num[0], 0);
								}
								else if (app.msg_cmd_str == "SAVPOS")
								{
									app.scr_hensu[265] = app.gchr_x[app.plyIdx];
									app.scr_hensu[266] = app.gchr_y[app.plyIdx];
									app.scr_hensu[267] = (short)app.gchr_muki[app.plyIdx];
								}
								else if (app.msg_cmd_str == "MAPOBJCLR")
								{
									this.map_top_obj_init(app);
								}
								else if (app.msg_cmd_str == "ST_ADD")
								{
									// ST_ADD(chr, a, b, c, d, ...) calls stat_add_set for each
									// pair after the first number, first (a, b) and then (c, d).
									// At least three numbers are needed.
									if (app.mes_kakin_point_flg == 0)
									{
										if (app.msg_num_cnt > 2)
										{
											for (int m = 1; m < app.msg_num_cnt; m += 2)
											{
												this.stat_add_set(app, app.msg_num[0], app.msg_num[m], app.msg_num[m + 1], 1);
											}
										}
										app.mes_kakin_point_flg = 1;
									}
								}
								else if (app.msg_cmd_str == "SETUMEI")
								{
									this.setSetumeiWinCtrl(app, app.msg_num, app.msg_num_cnt, this.screen_ofx);
								}
								else if (app.msg_cmd_str == "JOBADD")
								{
									// JOBADD, JOBCHG and JOBLVSET act on id msg_num[0] among the
									// first four, or on all four when it is 9. Each skips ids
									// already in the requested state. JOBADD tests bit msg_num[1]
									// of scr_hensu[3390 + j], JOBCHG tests entry 3394 + j, and
									// JOBLVSET tests entry 3400 + j * KEY_DIR_SC_UP + msg_num[1].
									for (int j = 0; j < 4; j++)
									{
										if (j == app.msg_num[0] || app.msg_num[0] == 9)
										{
											if ((app.scr_hensu[3390 + j] & 1 << app.msg_num[1]) == 0)
											{
												this.ply_job_add(app, j, app.msg_num[1]);
											}
										}
									}
								}
								else if (app.msg_cmd_str == "JOBCHG")
								{
									for (int j = 0; j < 4; j++)
									{
										if (j == app.msg_num[0] || app.msg_num[0] == 9)
										{
											if (app.scr_hensu[3394 + j] != app.msg_num[1])
											{
												this.ply_job_chg(app, j, app.msg_num[1], 1);
											}
										}
									}
								}
								else if (app.msg_cmd_str == "JOBLVSET")
								{
									for (int j = 0; j < 4; j++)
									{
										if (j == app.msg_num[0] || app.msg_num[0] == 9)
										{
											if (app.scr_hensu[3400 + j * KEY_DIR_SC_UP + app.msg_num[1]] != app.msg_num[2])
											{
												this.job_lv_set(app, j, app.msg_num[1], app.msg_num[2]);
											}
										}
									}
								}
							}
							// Runs after every command in the list that passes the mode and number
							// checks, whichever command it was.
							this.ace_soubi_hensu_chk(app);
						}
					}
					idx = app.str_num_idx - 1;
					break;
				// V reads two digits and passes them to vib_time_set, once while mes_vib_flg is 0.
				case 'V':
					if (put_cnt >= 65534)
					{
						val = int.Parse(menustr.Substring(idx, 2));
						if (app.mes_vib_flg == 0)
						{
							this.vib_time_set(app, val);
							app.mes_vib_flg = 1;
						}
					}
					idx++;
					break;
				case 'X':
				{
					// X reads one digit, optionally followed by a bracket. Digit 0 sets up two
					// views, ids 0 and 1 by default, each half the width, with the second at x
					// 140. Any other digit sets up one full-width view following id 0 by default.
					// The layout is rebuilt only when scr_hensu 290 to 292 differ from the
					// request.
					val = int.Parse(menustr.Substring(idx, 1));
					char nextCode = str[idx + 1];
					if (val == 0)
					{
						// array[1] defaults to 1, so an unbracketed %X0 follows ids 0 and 1.
						int[] array = new int[2];
						array[1] = 1;
						if (nextCode == '(')
						{
							app.str_num_idx = idx + 2;
							array[0] = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
							array[1] = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
							idx = app.str_num_idx - 1;
						}
						if (app.scr_hensu[290] == 0 || app.scr_hensu[291] != array[0] || app.scr_hensu[292] != array[1])
						{
							this.v2_scr_cnt_set(app, 1);
							this.v2_scr_data_set(app, 0, array[0], 0, 0, ((short)((screen_width + 63) / USER_KEY_BUTTON_MAX) + 1) / 2, (short)((screen_height + 63) / USER_KEY_BUTTON_MAX));
							this.v2_scr_data_set(app, 1, array[1], 140, 0, ((short)((screen_width + 63) / USER_KEY_BUTTON_MAX) + 1) / 2, (short)((screen_height + 63) / USER_KEY_BUTTON_MAX));
							this.char_view_change(app, array[0]);
							this.char_view_change(app, array[1]);
							app.scr_flg[KEY_DIR_SC_DN] = 0;
							app.map_rewrite_flg = 1;
						}
					}
					else
					{
						int viewChr = 0;
						if (nextCode == '(')
						{
							app.str_num_idx = idx + 2;
							viewChr = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
							idx = app.str_num_idx - 1;
						}
						if (app.scr_hensu[290] != 0 || app.scr_hensu[291] != viewChr)
						{
							this.v2_scr_cnt_set(app, 0);
							this.v2_scr_data_set(app, 0, viewChr, 0, 0, (short)((screen_width + 63) / USER_KEY_BUTTON_MAX), (short)((screen_height + 63) / USER_KEY_BUTTON_MAX));
							this.char_view_change(app, viewChr);
							app.map_rewrite_flg = 1;
						}
					}
					break;
				}
				// e always makes the method return 1. It reads five numbers, and -1 in the second
				// or third is replaced by scr_hensu 265 or 266. A first number of 9999 ends the
				// efe held in tefe_lock_tbl slot n - 1 (n being the fifth number) and resets
				// back_shake. Otherwise a positive fifth number stores app.battle_efe_idx in that
				// slot.
				case 'e':
					result = 1;
					if (str[idx] == '(')
					{
						app.str_num_idx = idx + 1;
						val2 = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
						val = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
						val3 = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
						val4 = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
						val5 = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
						idx = app.str_num_idx - 1;
						if (val == -1)
						{
							val = (int)app.scr_hensu[265];
						}
						if (val3 == -1)
						{
							val3 = (int)app.scr_hensu[266];
						}
						// Once-per-occurrence guard using tefe_set_flg and tefe_set_cnt.
						if (put_cnt >= 65534 && (app.tefe_set_flg & 1 << (app.tefe_set_cnt & 31)) == 0)
						{
							if (val2 == 9999)
							{
								if (app.tefe_lock_tbl[val5 - 1] >= 0)
								{
									gameSystem.efe_kill(app.tefe_lock_tbl[val5 - 1]);
									this.shared_data.back_shake = 0;
									app.tefe_lock_tbl[val5 - 1] = -1;
									app.tefe_lock_cnt--;
								}
							}
							else if (val5 > 0)
							{
								app.tefe_lock_tbl[val5 - 1] = app.battle_efe_idx;
								app.tefe_lock_cnt++;
							}
							app.tefe_set_flg |= 1 << (app.tefe_set_cnt & 31);
							app.tefe_set_cnt++;
						}
					}
					break;
				case 't':
				{
					// t fills the worp fields, once while mes_worp_flg is 0. The defaults are map
					// 207 and the player's current cell and muki. Inside the brackets, X and Y set
					// cell coordinates with an optional fraction, R, U, L and D set muki 0 to 3,
					// and a 0x number sets the map.
					app.str_num_idx = idx + 1;
					int mapNo = 207;
					int posX = app.gchr_x[app.plyIdx] / USER_KEY_BUTTON_MAX;
					int posY = app.gchr_y[app.plyIdx] / USER_KEY_BUTTON_MAX;
					int subX;
					int subY = subX = 0;
					int muki = app.gchr_muki[app.plyIdx];
					app.str_end_cod = '\0';
					// Each key character is read directly into app.str_end_cod, and a following
					// value read replaces it with the delimiter, so the loop ends at ')'.
					while (app.str_end_cod != ')')
					{
						app.str_end_cod = str[app.str_num_idx];
						app.str_num_idx++;
						char warpCode = app.str_end_cod;
						switch (warpCode)
						{
						case 'X':
							posX = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
							// The fraction adds str_num_dec / str_num_car of a cell; for example,
							// dec 5 over car 10 adds half of USER_KEY_BUTTON_MAX.
							subX = app.str_num_dec * USER_KEY_BUTTON_MAX / app.str_num_car;
							break;
						case 'Y':
							posY = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
							subY = app.str_num_dec * USER_KEY_BUTTON_MAX / app.str_num_car;
							break;
						case 'R':
							muki = 0;
							app.str_end_cod = str[app.str_num_idx];
							app.str_num_idx++;
							break;
						case 'U':
							muki = 1;
							app.str_end_cod = str[app.str_num_idx];
							app.str_num_idx++;
							break;
						case 'L':
							muki = 2;
							app.str_end_cod = str[app.str_num_idx];
							app.str_num_idx++;
							break;
						case 'D':
							muki = 3;
							app.str_end_cod = str[app.str_num_idx];
							app.str_num_idx++;
							break;
						// A '0' sets the map only when an 'x' follows it, and the number is read
						// again starting from the '0' itself.
						case '0':
						{
							char hexCode = str[app.str_num_idx];
							int mapVal = this.str_num_get(app, menustr, app.str_num_idx - 1, ",)", 0);
							if (hexCode == 'x')
							{
								mapNo = mapVal;
							}
							break;
						}
						}
					}
					idx = app.str_num_idx - 1;
					if (put_cnt >= 65534 && app.mes_worp_flg == 0)
					{
						app.worpPosX = posX * USER_KEY_BUTTON_MAX + subX;
						app.worpPosY = posY * USER_KEY_BUTTON_MAX + subY;
						app.worpMuki = (sbyte)muki;
						app.worpMap = mapNo;
						app.worpFlg = 2;
						app.mes_worp_flg = 1;
						// When scr_flg[KEY_DIR_ANA_ALL4] is 1, the target comes from
						// map_escape_tbl row scr_hensu[260] instead. A row with 9999 in column 0
						// points into map_escape_ex_tbl, with the start in column 1 and the count
						// in column 2, and the entry whose map_escape_ex_idx_tbl value plus 1
						// equals scr_hensu[268] is used. If no entry matches, the player's current
						// position and map are kept. Table maps are shifted left by 2, and table
						// coordinates are multiplied by USER_KEY_BUTTON_MAX.
						if (app.scr_flg[KEY_DIR_ANA_ALL4] == 1)
						{
							if (this.map_escape_tbl[(int)app.scr_hensu[260]][0] == 9999)
							{
								int escIdx = this.map_escape_tbl[(int)app.scr_hensu[260]][1];
								int escCnt = 0;
								while (escCnt < this.map_escape_tbl[(int)app.scr_hensu[260]][2] && (int)(gameSystem.map_escape_ex_idx_tbl[escIdx + escCnt] + 1) != (int)app.scr_hensu[268])
								{
									escCnt++;
								}
								if (escCnt < this.map_escape_tbl[(int)app.scr_hensu[260]][2])
								{
									app.worpMap = (int)(gameSystem.map_escape_ex_tbl[escIdx + escCnt][0] << 2);
									app.worpPosX = gameSystem.map_escape_ex_tbl[escIdx + escCnt][1] * USER_KEY_BUTTON_MAX;
									app.worpPosY = gameSystem.map_escape_ex_tbl[escIdx + escCnt][2] * USER_KEY_BUTTON_MAX;
									// A non-negative column 3 replaces scr_hensu[260], and a new
									// value of exactly 1 is also copied to 1114.
									if (gameSystem.map_escape_ex_tbl[escIdx + escCnt][3] >= 0)
									{
										app.scr_hensu[260] = (short)gameSystem.map_escape_ex_tbl[escIdx + escCnt][3];
										if ((int)app.scr_hensu[260] <= 1 && (int)app.scr_hensu[260] > 0)
										{
											app.scr_hensu[1114] = app.scr_hensu[260];
										}
									}
								}
								else
								{
									app.worpPosX = app.gchr_x[app.plyIdx];
									app.worpPosY = app.gchr_y[app.plyIdx];
									app.worpMuki = (sbyte)app.gchr_muki[app.plyIdx];
									app.worpMap = (int)(app.scr_hensu[299] << 2);
								}
							}
							else
							{
								app.worpMap = (int)(this.map_escape_tbl[(int)app.scr_hensu[260]][0] << 2);
								app.worpPosX = this.map_escape_tbl[(int)app.scr_hensu[260]][1] * USER_KEY_BUTTON_MAX;
								app.worpPosY = this.map_escape_tbl[(int)app.scr_hensu[260]][2] * USER_KEY_BUTTON_MAX;
								// Same replacement rule for a direct map_escape_tbl row.
								if (this.map_escape_tbl[(int)app.scr_hensu[260]][3] >= 0)
								{
									app.scr_hensu[260] = (short)this.map_escape_tbl[(int)app.scr_hensu[260]][3];
									if ((int)app.scr_hensu[260] <= 1 && (int)app.scr_hensu[260] > 0)
									{
										app.scr_hensu[1114] = app.scr_hensu[260];
									}
								}
							}
							app.scr_flg[KEY_DIR_ANA_ALL4] = 2;
						}
						else if (app.scr_flg[62] != 0)
						{
							// Otherwise a set scr_flg[62] or scr_flg[KEY_DIR_13] takes the
							// position and muki from the saved entries 265 to 267 and keeps the
							// parsed map.
							app.worpPosX = (int)app.scr_hensu[265];
							app.worpPosY = (int)app.scr_hensu[266];
							app.worpMuki = (sbyte)app.scr_hensu[267];
							app.scr_flg[KEY_DIR_ANA_ALL4] = 3;
						}
						else if (app.scr_flg[KEY_DIR_13] != 0)
						{
							app.worpPosX = (int)app.scr_hensu[265];
							app.worpPosY = (int)app.scr_hensu[266];
							app.worpMuki = (sbyte)app.scr_hensu[267];
							app.scr_flg[KEY_DIR_13] = 0;
						}
						// 9999 at scr_hensu[275] skips the call; any other value is passed to
						// flg_eve_sys_set.
						if (app.scr_hensu[275] != 9999)
						{
							this.flg_eve_sys_set(app, (int)app.scr_hensu[275]);
						}
					}
					break;
				}
				case 'a':
				{
					// a acts only with effectFlg. If the first character inside the brackets is
					// 't', it and the following character are skipped and the form is (chr,
					// value): gchr_old_z becomes KEY_DIR_19, and row KEY_DIR_19 / 10 of
					// pyon_spd_tbl sets the z values. Otherwise (chr, offset, time) sets gchr_ofy
					// and gchr_ofy_tim. A value of -9999 marks a missing number, and a missing chr
					// does nothing.
					int jumpFlg = 0;
					app.str_num_idx = idx + 1;
					jumpFlg = 0;
					char nextCode = str[app.str_num_idx];
					int ofsTime = 0;
					if (nextCode == 't')
					{
						jumpFlg = 1;
						app.str_num_idx += 2;
					}
					// All three reads pass -9999 as the default, which the checks below treat as
					// absent.
					int chrNo = this.str_num_get(app, menustr, app.str_num_idx, ",)", -9999);
					int ofsVal = this.str_num_get(app, menustr, app.str_num_idx, ",)", -9999);
					if (jumpFlg == 0)
					{
						ofsTime = this.str_num_get(app, menustr, app.str_num_idx, ",)", -9999);
					}
					if (effectFlg != 0)
					{
						if (chrNo != -9999)
						{
							if (jumpFlg != 0)
							{
								app.gchr_old_z[chrNo] = KEY_DIR_19;
								int spdIdx = app.gchr_old_z[chrNo] / 10;
								app.gchr_object_z[chrNo] = (app.gchr_make_z[chrNo] = this.pyon_spd_tbl[spdIdx][0]);
								app.gchr_bef_z[chrNo] = 0;
								app.gchr_rot_add_frame[chrNo] = 1;
								app.gchr_rot_add_frame_add[chrNo] = 0;
							}
							else
							{
								app.gchr_ofy[chrNo] = (short)ofsVal;
								app.gchr_ofy_tim[chrNo] = (sbyte)ofsTime;
							}
						}
					}
					idx = app.str_num_idx - 1;
					break;
				}
				case 'm':
				{
					// m builds a move route and copies it into a move slot. When the second
					// character after the letter is 'w', it only sets scr_msg_wait_time, and only
					// with effectFlg. Otherwise a target number comes before '(', and each
					// bracketed step fills entry moveCnt of the wk_move arrays.
					int btlIdx = 0;
					int[] paraCnt = new int[2];
					int aftEveFlg = 0;
					int contFlg = 0;
					int cmdCnt = 0;
					int ofsSetFlg = 0;
					app.str_num_idx = idx;
					int loopFlg;
					int actFlg;
					int moveCnt = actFlg = (loopFlg = 0);
					if (app.str_num_idx + 1 < len && menustr.Substring(app.str_num_idx + 1, 1) == "w")
					{
						app.str_num_idx += 2;
						if (effectFlg != 0)
						{
							app.scr_msg_wait_time = this.str_num_get(app, menustr, app.str_num_idx, ")", 0);
						}
						idx = app.str_num_idx - 1;
					}
					else
					{
						// Target 255 means wk_scr_gosub_chr. 200 and 201 use view 0, 210 to 223
						// use btl_chr_cen positions, and other values use gchr entries.
						int target = this.str_num_get(app, menustr, app.str_num_idx, "(", 0);
						if (target == 255)
						{
							target = app.wk_scr_gosub_chr;
						}
						bool parseFlg = true;
						while (parseFlg)
						{
							// The first step starts from the target's current position and speed.
							// Each later step starts from the previous step's destination and
							// speed, so relative moves chain.
							if (moveCnt == 0)
							{
								// Targets 210 to 219 are resolved through
								// btl_narabi_idx_get(target - 210), and 220 to 223 index directly;
								// both start with speed 8.
								if (target >= 210 && target <= 223)
								{
									if (target < 220)
									{
										btlIdx = this.btl_narabi_idx_get(app, target - 210);
									}
									else
									{
										btlIdx = target - 220;
									}
									app.wk_move_pos_x[moveCnt] = app.btl_chr_cen_x[btlIdx];
									app.wk_move_pos_y[moveCnt] = app.btl_chr_cen_y[btlIdx];
									app.wk_move_spd[moveCnt] = 8;
								}
								else if (target == 200 || target == 201)
								{
									app.wk_move_pos_x[moveCnt] = (short)app.v2_scr_x[0];
									app.view_object_x = (app.view_x = app.wk_move_pos_x[moveCnt]);
									app.wk_move_pos_y[moveCnt] = (short)app.v2_scr_y[0];
									app.view_object_y = (app.view_y = app.wk_move_pos_y[moveCnt]);
									// A view target also sets view_x and view_y at once, with
									// speed USER_KEY_BUTTON_MAX / cel_move_cnt.
									app.wk_move_spd[moveCnt] = (short)(USER_KEY_BUTTON_MAX / gameSystem.cel_move_cnt);
								}
								else
								{
									app.wk_move_pos_x[moveCnt] = (short)app.gchr_x[target];
									app.wk_move_pos_y[moveCnt] = (short)app.gchr_y[target];
									app.wk_move_spd[moveCnt] = app.gchr_bas_spd[target];
								}
							}
							else
							{
								app.wk_move_pos_x[moveCnt] = app.wk_move_pos_x[moveCnt - 1];
								app.wk_move_pos_y[moveCnt] = app.wk_move_pos_y[moveCnt - 1];
								app.wk_move_spd[moveCnt] = app.wk_move_spd[moveCnt - 1];
							}
							// Every per-step field is reset to its default before the step's codes
							// are read: muki 127, sound 99, alpha and blend -1, z speed 1, pattern
							// -1.
							app.wk_move_muki[moveCnt] = 127;
							app.wk_move_ang[moveCnt] = 0;
							app.wk_move_wait[moveCnt] = 0;
							app.wk_move_jmp[moveCnt] = 0;
							app.wk_move_flg_set[moveCnt] = (app.wk_move_flg_clr[moveCnt] = 0);
							app.wk_move_pyon_cnt[moveCnt] = 0;
							app.wk_move_pyon_rot[moveCnt] = 0;
							app.wk_move_pyon_rot_frame[moveCnt] = 0;
							app.wk_move_draw_ofx[moveCnt] = 0;
							app.wk_move_draw_ofy[moveCnt] = 0;
							app.wk_move_ang_cnt[moveCnt] = 0;
							app.wk_move_pru_cnt[moveCnt] = 0;
							app.wk_move_efe_para[moveCnt][0] = 0;
							app.wk_move_snd_para[moveCnt][0] = 99;
							app.wk_move_alpha[moveCnt] = -1;
							app.wk_move_alpha_time[moveCnt] = 0;
							app.wk_move_blend_add[moveCnt] = -1;
							app.wk_move_blend_add_cnt[moveCnt] = 0;
							app.wk_move_blend_add_time[moveCnt] = 0;
							app.wk_move_pos_z[moveCnt] = 0;
							app.wk_move_zspd[moveCnt] = 1;
							for (int m = 0; m < 1; m++)
							{
								app.wk_move_fset_para[moveCnt][m][0] = -1;
								app.wk_move_hset_para[moveCnt][m][0] = -1;
							}
							for (int m = 0; m < 2; m++)
							{
								paraCnt[m] = 0;
							}
							for (int m = 0; m < 1; m++)
							{
								app.wk_move_cmd_para[moveCnt][m][0] = 0;
							}
							cmdCnt = 0;
							app.wk_move_ptn_num[moveCnt] = -1;
							// After a PC code, the next step starts at offset 0,0 with the jump
							// flag set and keeps the delimiter that PC already read. If that
							// delimiter was ')', the step reads no codes of its own.
							if (contFlg != 0)
							{
								contFlg = 0;
								app.wk_move_pos_x[moveCnt] = 0;
								app.wk_move_pos_y[moveCnt] = 0;
								app.wk_move_jmp[moveCnt] = 1;
							}
							else
							{
								app.str_end_cod = '\0';
							}
							// Step codes are read until the ')' delimiter. Each case consumes its
							// own argument and leaves the delimiter in app.str_end_cod.
							while (app.str_end_cod != ')')
							{
								char subCode = str[app.str_num_idx];
								app.str_num_idx++;
								switch (subCode)
								{
								// *M splits its number into hundreds and remainder, so 1205 gives
								// 12 and 5. *D, *U and *F share paraCnt[0], *H uses paraCnt[1],
								// and *V appends a command code with its value.
								case '*':
								{
									char subCode2 = str[app.str_num_idx];
									app.str_num_idx++;
									switch (subCode2)
									{
									case 'E':
										this.scr_eve_move_para_set(app, menustr, str, subCode2, moveCnt, 0, 5);
										break;
									case 'M':
									{
										int sndVal = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
										app.wk_move_snd_para[moveCnt][0] = (sbyte)(sndVal / 100 & 255);
										app.wk_move_snd_para[moveCnt][1] = (sbyte)(sndVal % 100 & 255);
										break;
									}
									case 'D':
									case 'U':
										this.scr_eve_move_para_set(app, menustr, str, subCode2, moveCnt, paraCnt[0], 1);
										paraCnt[0]++;
										break;
									case 'F':
										this.scr_eve_move_para_set(app, menustr, str, subCode2, moveCnt, paraCnt[0], 2);
										paraCnt[0]++;
										break;
									case 'H':
										this.scr_eve_move_para_set(app, menustr, str, subCode2, moveCnt, paraCnt[1], 2);
										paraCnt[1]++;
										break;
									case 'V':
									{
										int cmdVal = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
										app.wk_move_cmd_para[moveCnt][cmdCnt][0] = (short)subCode2;
										app.wk_move_cmd_para[moveCnt][cmdCnt][1] = (short)cmdVal;
										cmdCnt++;
										break;
									}
									}
									break;
								}
								// za and zs set the z position and z speed in fixed point shifted
								// by KEY_DIR_SC_UP, with the fraction scaled by str_num_dec /
								// str_num_car.
								case 'z':
								{
									char subCode2 = str[app.str_num_idx];
									app.str_num_idx++;
									if (subCode2 == 'a')
									{
										app.wk_move_pos_z[moveCnt] = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0) << KEY_DIR_SC_UP;
										app.wk_move_pos_z[moveCnt] += (app.str_num_dec << KEY_DIR_SC_UP) / app.str_num_car;
									}
									else if (subCode2 == 's')
									{
										app.wk_move_zspd[moveCnt] = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0) << KEY_DIR_SC_UP;
										app.wk_move_zspd[moveCnt] += (app.str_num_dec << KEY_DIR_SC_UP) / app.str_num_car;
									}
									break;
								}
								// V places the destination relative to the screen. R and D start
								// at scr_x or scr_y plus the visible size, L and U start one cell
								// before scr_x or scr_y, and each then moves outward by the given
								// cells.
								case 'V':
								{
									char subCode2 = str[app.str_num_idx];
									app.str_num_idx++;
									val2 = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
									if (subCode2 == 'R')
									{
										app.wk_move_pos_x[moveCnt] = (short)(app.scr_x + app.scr_put_dot_size_x);
										app.wk_move_pos_x[moveCnt] += (short)(val2 * USER_KEY_BUTTON_MAX);
										app.wk_move_pos_x[moveCnt] += (short)(app.str_num_dec * USER_KEY_BUTTON_MAX / app.str_num_car);
									}
									else if (subCode2 == 'U')
									{
										app.wk_move_pos_y[moveCnt] = (short)(app.scr_y - USER_KEY_BUTTON_MAX);
										app.wk_move_pos_y[moveCnt] -= (short)(val2 * USER_KEY_BUTTON_MAX);
										app.wk_move_pos_y[moveCnt] -= (short)(app.str_num_dec * USER_KEY_BUTTON_MAX / app.str_num_car);
									}
									else if (subCode2 == 'L')
									{
										app.wk_move_pos_x[moveCnt] = (short)(app.scr_x - USER_KEY_BUTTON_MAX);
										app.wk_move_pos_x[moveCnt] -= (short)(val2 * USER_KEY_BUTTON_MAX);
										app.wk_move_pos_x[moveCnt] -= (short)(app.str_num_dec * USER_KEY_BUTTON_MAX / app.str_num_car);
									}
									else if (subCode2 == 'D')
									{
										app.wk_move_pos_y[moveCnt] = (short)(app.scr_y + app.scr_put_dot_size_y);
										app.wk_move_pos_y[moveCnt] += (short)(val2 * USER_KEY_BUTTON_MAX);
										app.wk_move_pos_y[moveCnt] += (short)(app.str_num_dec * USER_KEY_BUTTON_MAX / app.str_num_car);
									}
									break;
								}
								// G sets wk_move_ang: R 1, U 0, L 3, D 2, and M followed by a
								// letter gives 5, 4, 7 or 6. An optional number sets
								// wk_move_ang_cnt; without one, the delimiter is consumed here.
								case 'G':
								{
									char subCode2 = str[app.str_num_idx];
									app.str_num_idx++;
									switch (subCode2)
									{
									case 'R':
										app.wk_move_ang[moveCnt] = 1;
										break;
									case 'U':
										app.wk_move_ang[moveCnt] = 0;
										break;
									case 'L':
										app.wk_move_ang[moveCnt] = 3;
										break;
									case 'D':
										app.wk_move_ang[moveCnt] = 2;
										break;
									case 'M':
									{
										char subCode3 = str[app.str_num_idx];
										app.str_num_idx++;
										if (subCode3 == 'R')
										{
											app.wk_move_ang[moveCnt] = 5;
										}
										else if (subCode3 == 'U')
										{
											app.wk_move_ang[moveCnt] = 4;
										}
										else if (subCode3 == 'L')
										{
											app.wk_move_ang[moveCnt] = 7;
										}
										else if (subCode3 == 'D')
										{
											app.wk_move_ang[moveCnt] = 6;
										}
										break;
									}
									}
									if (str[app.str_num_idx] != ',' && str[app.str_num_idx] != ')')
									{
										app.wk_move_ang_cnt[moveCnt] = (sbyte)this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
									}
									else
									{
										app.str_end_cod = str[app.str_num_idx];
										app.str_num_idx++;
									}
									break;
								}
								// X and Y set an absolute destination. For 210 to 223 the number
								// is used as is; for other targets it is in cells plus a fraction.
								// 255 means the battle centre or the player's position, minus the
								// route offset that the copy adds back.
								case 'X':
								{
									int posVal = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
									if (target >= 210 && target <= 223)
									{
										if (posVal != 255)
										{
											app.wk_move_pos_x[moveCnt] = (short)posVal;
										}
										else
										{
											app.wk_move_pos_x[moveCnt] = (short)(app.btl_chr_cen_x[btlIdx] - (short)app.wk_scr_ofs_x);
										}
									}
									else if (posVal != 255)
									{
										app.wk_move_pos_x[moveCnt] = (short)(posVal * USER_KEY_BUTTON_MAX);
										app.wk_move_pos_x[moveCnt] += (short)(app.str_num_dec * USER_KEY_BUTTON_MAX / app.str_num_car);
									}
									else
									{
										app.wk_move_pos_x[moveCnt] = (short)(app.gchr_x[app.plyIdx] - (short)app.wk_scr_ofs_x);
									}
									break;
								}
								case 'Y':
								{
									int posVal = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
									if (target >= 210 && target <= 223)
									{
										if (posVal != 255)
										{
											app.wk_move_pos_y[moveCnt] = (short)posVal;
										}
										else
										{
											app.wk_move_pos_y[moveCnt] = (short)(app.btl_chr_cen_y[btlIdx] - (short)app.wk_scr_ofs_y);
										}
									}
									else if (posVal != 255)
									{
										app.wk_move_pos_y[moveCnt] = (short)(posVal * USER_KEY_BUTTON_MAX);
										app.wk_move_pos_y[moveCnt] += (short)(app.str_num_dec * USER_KEY_BUTTON_MAX / app.str_num_car);
									}
									else
									{
										app.wk_move_pos_y[moveCnt] = (short)(app.gchr_y[app.plyIdx] - (short)app.wk_scr_ofs_y);
									}
									break;
								}
								// S and W set this step's speed and wait.
								case 'S':
									app.wk_move_spd[moveCnt] = (short)this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
									break;
								case 'W':
									app.wk_move_wait[moveCnt] = (short)this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
									break;
								// f skips one character, then reads an alpha and an optional time
								// (KEY_DIR_SC_UP by default); setting them also sets the wait to
								// -1.
								case 'f':
								{
									int alphaTime = -1;
									app.str_num_idx++;
									int alpha = this.str_num_get(app, menustr, app.str_num_idx, ",)", -9999);
									if (alpha != -9999)
									{
										alphaTime = this.str_num_get(app, menustr, app.str_num_idx, ",)", -9999);
									}
									if (alpha != -9999)
									{
										if (alphaTime == -9999)
										{
											alphaTime = KEY_DIR_SC_UP;
										}
										app.wk_move_wait[moveCnt] = -1;
										app.wk_move_alpha[moveCnt] = (sbyte)alpha;
										app.wk_move_alpha_time[moveCnt] = (sbyte)alphaTime;
									}
									break;
								}
								// R, U, L and D followed by a number move the destination that
								// many cells, plus a fraction, in that direction. Without a number
								// they set muki 0 to 3 and consume the delimiter.
								case 'R':
									if (str[app.str_num_idx] != ',' && str[app.str_num_idx] != ')')
									{
										int moveVal = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
										app.wk_move_pos_x[moveCnt] += (short)(moveVal * USER_KEY_BUTTON_MAX);
										app.wk_move_pos_x[moveCnt] += (short)(app.str_num_dec * USER_KEY_BUTTON_MAX / app.str_num_car);
									}
									else
									{
										app.wk_move_muki[moveCnt] = 0;
										app.str_end_cod = str[app.str_num_idx];
										app.str_num_idx++;
									}
									break;
								case 'U':
									if (str[app.str_num_idx] != ',' && str[app.str_num_idx] != ')')
									{
										int moveVal = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
										app.wk_move_pos_y[moveCnt] -= (short)(moveVal * USER_KEY_BUTTON_MAX);
										app.wk_move_pos_y[moveCnt] -= (short)(app.str_num_dec * USER_KEY_BUTTON_MAX / app.str_num_car);
									}
									else
									{
										app.wk_move_muki[moveCnt] = 1;
										app.str_end_cod = str[app.str_num_idx];
										app.str_num_idx++;
									}
									break;
								case 'L':
									if (str[app.str_num_idx] != ',' && str[app.str_num_idx] != ')')
									{
										int moveVal = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
										app.wk_move_pos_x[moveCnt] -= (short)(moveVal * USER_KEY_BUTTON_MAX);
										app.wk_move_pos_x[moveCnt] -= (short)(app.str_num_dec * USER_KEY_BUTTON_MAX / app.str_num_car);
									}
									else
									{
										app.wk_move_muki[moveCnt] = 2;
										app.str_end_cod = str[app.str_num_idx];
										app.str_num_idx++;
									}
									break;
								case 'D':
									if (str[app.str_num_idx] != ',' && str[app.str_num_idx] != ')')
									{
										int moveVal = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
										app.wk_move_pos_y[moveCnt] += (short)(moveVal * USER_KEY_BUTTON_MAX);
										app.wk_move_pos_y[moveCnt] += (short)(app.str_num_dec * USER_KEY_BUTTON_MAX / app.str_num_car);
									}
									else
									{
										app.wk_move_muki[moveCnt] = 3;
										app.str_end_cod = str[app.str_num_idx];
										app.str_num_idx++;
									}
									break;
								// F and J set the step's jump flag. F also takes the destination
								// from scr_hensu 1111 and 1112 and muki from 316. Both set
								// quick_save_flg to 2, and targets 200 and 201 also set
								// map_jamp_flg.
								case 'F':
								case 'J':
									if (subCode == 'F')
									{
										app.wk_move_pos_x[moveCnt] = (short)(app.scr_hensu[1111] - (short)app.wk_scr_ofs_x);
										app.wk_move_pos_y[moveCnt] = (short)(app.scr_hensu[1112] - (short)app.wk_scr_ofs_y);
										app.wk_move_muki[moveCnt] = (sbyte)app.scr_hensu[316];
									}
									app.wk_move_jmp[moveCnt] = 1;
									app.str_end_cod = str[app.str_num_idx];
									app.str_num_idx++;
									app.quick_save_flg = 2;
									if (target == 200 || target == 201)
									{
										app.map_jamp_flg = true;
									}
									break;
								// T, Q, C, H and r each own one bit. A number of 1 sets that bit
								// in wk_move_flg_set; any other number sets it in wk_move_flg_clr.
								case 'T':
								{
									int flgVal = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
									if (flgVal == 1)
									{
										app.wk_move_flg_set[moveCnt] |= SYS_KEY_BUTTON_ON;
									}
									else
									{
										app.wk_move_flg_clr[moveCnt] |= SYS_KEY_BUTTON_ON;
									}
									break;
								}
								// PT sets the pattern number. PC continues into a new step: PCN
								// keeps this step's destination, and plain PC sets it to the
								// player's position. PO jumps to the player's position, PR sets
								// wk_move_pru_cnt, and P followed by a number sets
								// wk_move_pyon_cnt.
								case 'P':
								{
									char subCode2 = str[app.str_num_idx];
									if (subCode2 == 'T')
									{
										app.str_num_idx++;
										app.wk_move_ptn_num[moveCnt] = (short)this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
									}
									else if (subCode2 == 'C')
									{
										contFlg = 1;
										if (str[app.str_num_idx + 1] == 'N')
										{
											app.str_num_idx++;
										}
										else
										{
											app.wk_move_pos_x[moveCnt] = (short)(app.gchr_x[app.plyIdx] - (short)app.wk_scr_ofs_x);
											app.wk_move_pos_y[moveCnt] = (short)(app.gchr_y[app.plyIdx] - (short)app.wk_scr_ofs_y);
										}
										app.str_num_idx++;
										app.str_end_cod = str[app.str_num_idx];
										app.str_num_idx++;
									}
									else if (subCode2 == 'O')
									{
										app.wk_move_pos_x[moveCnt] = (short)(app.gchr_x[app.plyIdx] - (short)app.wk_scr_ofs_x);
										app.wk_move_pos_y[moveCnt] = (short)(app.gchr_y[app.plyIdx] - (short)app.wk_scr_ofs_y);
										app.wk_move_jmp[moveCnt] = 1;
										app.str_num_idx++;
										app.str_end_cod = str[app.str_num_idx];
										app.str_num_idx++;
									}
									else if (subCode2 == 'R')
									{
										app.str_num_idx++;
										app.wk_move_pru_cnt[moveCnt] = (sbyte)this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
									}
									else
									{
										app.wk_move_pyon_cnt[moveCnt] = (sbyte)this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
									}
									break;
								}
								case 'K':
									app.wk_move_pyon_rot[moveCnt] = (sbyte)this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
									break;
								case 'k':
									app.wk_move_pyon_rot_frame[moveCnt] = (sbyte)this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
									break;
								case 'Q':
								{
									int flgVal = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
									if (flgVal == 1)
									{
										app.wk_move_flg_set[moveCnt] |= USER_KEY_BUTTON_MAX;
									}
									else
									{
										app.wk_move_flg_clr[moveCnt] |= USER_KEY_BUTTON_MAX;
									}
									break;
								}
								case 'C':
								{
									int flgVal = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
									if (flgVal == 1)
									{
										app.wk_move_flg_set[moveCnt] |= KEY_DIR_18;
									}
									else
									{
										app.wk_move_flg_clr[moveCnt] |= KEY_DIR_18;
									}
									break;
								}
								// AL sets alpha, clamped to 0..100, and AS sets its time. AAN sets
								// the blend amount (0..100), and AAC and AAS set its count and
								// time. Negative counts and times become 0.
								case 'A':
								{
									char subCode2 = str[app.str_num_idx];
									if (subCode2 == 'L')
									{
										app.str_num_idx++;
										int alphaVal = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
										if (alphaVal > 100)
										{
											alphaVal = 100;
										}
										else if (alphaVal < 0)
										{
											alphaVal = 0;
										}
										app.wk_move_alpha[moveCnt] = (sbyte)alphaVal;
									}
									else if (subCode2 == 'S')
									{
										app.str_num_idx++;
										int alphaVal = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
										if (alphaVal < 0)
										{
											alphaVal = 0;
										}
										app.wk_move_alpha_time[moveCnt] = (sbyte)alphaVal;
									}
									else if (subCode2 == 'A')
									{
										app.str_num_idx++;
										subCode2 = str[app.str_num_idx];
										if (subCode2 == 'N')
										{
											app.str_num_idx++;
											int blendVal = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
											if (blendVal > 100)
											{
												blendVal = 100;
											}
											else if (blendVal < 0)
											{
												blendVal = 0;
											}
											app.wk_move_blend_add[moveCnt] = (sbyte)blendVal;
										}
										else if (subCode2 == 'C')
										{
											app.str_num_idx++;
											int blendVal = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
											if (blendVal < 0)
											{
												blendVal = 0;
											}
											app.wk_move_blend_add_cnt[moveCnt] = (sbyte)blendVal;
										}
										else if (subCode2 == 'S')
										{
											app.str_num_idx++;
											int blendVal = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
											if (blendVal < 0)
											{
												blendVal = 0;
											}
											app.wk_move_blend_add_time[moveCnt] = (sbyte)blendVal;
										}
									}
									break;
								}
								case 'H':
								{
									int flgVal = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
									if (flgVal == 1)
									{
										app.wk_move_flg_set[moveCnt] |= 1073741824;
									}
									else
									{
										app.wk_move_flg_clr[moveCnt] |= 1073741824;
									}
									break;
								}
								// c, B and b set wk_scr_ofs_chr, wk_scr_ofs_x and wk_scr_ofs_y (x
								// and y in cells) and set ofsSetFlg, so the step is not counted
								// and the route is not copied. The offsets stay in app for later m
								// commands.
								case 'c':
									app.wk_scr_ofs_chr = (short)this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
									ofsSetFlg = 1;
									break;
								case 'B':
									app.wk_scr_ofs_x = (short)this.str_num_get(app, menustr, app.str_num_idx, ",)", 0) * USER_KEY_BUTTON_MAX;
									ofsSetFlg = 1;
									break;
								case 'b':
									app.wk_scr_ofs_y = (short)this.str_num_get(app, menustr, app.str_num_idx, ",)", 0) * USER_KEY_BUTTON_MAX;
									ofsSetFlg = 1;
									break;
								case 'O':
									app.wk_move_draw_ofx[moveCnt] = (sbyte)this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
									break;
								case 'o':
									app.wk_move_draw_ofy[moveCnt] = (sbyte)this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
									break;
								case 'r':
								{
									int flgVal = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
									if (flgVal == 1)
									{
										app.wk_move_flg_set[moveCnt] |= 8388608;
									}
									else
									{
										app.wk_move_flg_clr[moveCnt] |= 8388608;
									}
									break;
								}
								}
							}
							// A step for a chr below 200 whose destination differs from the chr's
							// position and whose speed is 0 gets speed KEY_DIR_SC_UP.
							if (target < 200)
							{
								if (app.wk_move_pos_x[moveCnt] != app.gchr_x[target] || app.wk_move_pos_y[moveCnt] != app.gchr_y[target])
								{
									if (app.wk_move_spd[moveCnt] == 0)
									{
										app.wk_move_spd[moveCnt] = KEY_DIR_SC_UP;
									}
								}
							}
							if (ofsSetFlg == 0)
							{
								moveCnt++;
							}
							// After a step, '+(' starts another step. '+E' also sets move_aft_eve
							// and the act flag, '+A' sets the act flag and '+L' the loop flag,
							// each skipping four characters. Any character other than '+' ends the
							// route.
							bool seekFlg = true;
							while (seekFlg)
							{
								if (contFlg != 0)
								{
									seekFlg = false;
								}
								else if (app.str_num_idx >= length)
								{
									parseFlg = (seekFlg = false);
								}
								else
								{
									char nextCode = str[app.str_num_idx];
									if (nextCode == '+')
									{
										nextCode = str[app.str_num_idx + 1];
										switch (nextCode)
										{
										case '(':
											app.str_num_idx += 2;
											seekFlg = false;
											break;
										case 'E':
											aftEveFlg = 1;
											app.str_num_idx += 4;
											actFlg = 1;
											break;
										case 'A':
											app.str_num_idx += 4;
											actFlg = 1;
											break;
										case 'L':
											app.str_num_idx += 4;
											loopFlg = 1;
											break;
										}
									}
									else
									{
										parseFlg = (seekFlg = false);
									}
								}
							}
						}
						// Equivalent to idx = app.str_num_idx - 1, so scanning resumes after the
						// route.
						idx += app.str_num_idx - idx - 1;
						// The route is copied only in parse mode, when no offset code was used,
						// and when move_chr_make_idx_get returns a slot. Each step is copied with
						// the route offset added to its x and y. Targets 200 and 201 also set
						// scr_flg[KEY_DIR_SC_DN], and other ids below 200 save their gchr_spd in
						// move_chr_spd_mem.
						if (put_cnt >= 65534 && ofsSetFlg == 0)
						{
							int slot = gameSystem.move_chr_make_idx_get(app, target + app.wk_scr_ofs_chr);
							if (slot >= 0)
							{
								if (aftEveFlg != 0)
								{
									app.move_aft_eve = target;
								}
								app.move_act_flg |= actFlg;
								app.move_lop_flg[slot] = loopFlg;
								if (loopFlg != 0)
								{
									app.move_lop_chr = target;
								}
								app.move_wait_time[slot] = 0;
								app.move_pos_idx[slot] = 0;
								app.move_pos_cnt[slot] = moveCnt;
								if (target == 200 || target == 201)
								{
									app.scr_flg[KEY_DIR_SC_DN] = 1;
								}
								else if (target + app.wk_scr_ofs_chr < 200)
								{
									app.move_chr_spd_mem[slot] = app.gchr_spd[target];
								}
								for (int m = 0; m < moveCnt; m++)
								{
									app.move_pos_x[slot][m] = (short)(app.wk_move_pos_x[m] + (short)app.wk_scr_ofs_x);
									app.move_pos_y[slot][m] = (short)(app.wk_move_pos_y[m] + (short)app.wk_scr_ofs_y);
									app.move_spd[slot][m] = app.wk_move_spd[m];
									app.move_ang[slot][m] = app.wk_move_ang[m];
									app.move_ang_cnt[slot][m] = app.wk_move_ang_cnt[m];
									app.move_muki[slot][m] = app.wk_move_muki[m];
									app.move_wait[slot][m] = app.wk_move_wait[m];
									app.move_jmp[slot][m] = app.wk_move_jmp[m];
									app.move_flg_set[slot][m] = app.wk_move_flg_set[m];
									app.move_flg_clr[slot][m] = app.wk_move_flg_clr[m];
									app.move_pyon_cnt[slot][m] = app.wk_move_pyon_cnt[m];
									app.move_pyon_rot[slot][m] = app.wk_move_pyon_rot[m];
									app.move_pyon_rot_frame[slot][m] = app.wk_move_pyon_rot_frame[m];
									app.move_draw_ofx[slot][m] = app.wk_move_draw_ofx[m];
									app.move_draw_ofy[slot][m] = app.wk_move_draw_ofy[m];
									app.move_pru_cnt[slot][m] = app.wk_move_pru_cnt[m];
									app.move_ptn_num[slot][m] = app.wk_move_ptn_num[m];
									app.move_alpha[slot][m] = app.wk_move_alpha[m];
									app.move_alpha_time[slot][m] = app.wk_move_alpha_time[m];
									app.move_blend_add[slot][m] = app.wk_move_blend_add[m];
									app.move_blend_add_cnt[slot][m] = app.wk_move_blend_add_cnt[m];
									app.move_blend_add_time[slot][m] = app.wk_move_blend_add_time[m];
									app.move_pos_z[slot][m] = app.wk_move_pos_z[m];
									app.move_zspd[slot][m] = app.wk_move_zspd[m];
									// The seven efe values, the two sound values and the single
									// fset, hset and cmd parameter sets are copied element by
									// element.
									for (int j = 0; j < 7; j++)
									{
										app.move_efe_para[slot][m][j] = app.wk_move_efe_para[m][j];
									}
									for (int j = 0; j < 2; j++)
									{
										app.move_snd_para[slot][m][j] = app.wk_move_snd_para[m][j];
									}
									for (int n = 0; n < 1; n++)
									{
										for (int j = 0; j < 2; j++)
										{
											app.move_fset_para[slot][m][n][j] = app.wk_move_fset_para[m][n][j];
										}
										for (int j = 0; j < 2; j++)
										{
											app.move_hset_para[slot][m][n][j] = app.wk_move_hset_para[m][n][j];
										}
									}
									for (int n = 0; n < 1; n++)
									{
										for (int j = 0; j < 2; j++)
										{
											app.move_cmd_para[slot][m][n][j] = app.wk_move_cmd_para[m][n][j];
										}
									}
								}
							}
						}
					}
					break;
				}
				// y passes its number to hen_gold_add, once while mes_gold_flg is 0.
				case 'y':
					if (str[idx] == '(')
					{
						app.str_num_idx = idx + 1;
						val = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
						idx = app.str_num_idx - 1;
						if (put_cnt >= 65534 && app.mes_gold_flg == 0)
						{
							this.hen_gold_add(app, val);
							app.mes_gold_flg = 1;
						}
					}
					break;
				// T always makes the method return 1. It reads seven numbers and an optional
				// eighth; when the eighth is not positive, the index is restored to just after the
				// seventh. When get_top_msg_idx returns an entry, the numbers fill top_msg_tbl:
				// the third is replaced by the entry index, and the seventh fills two columns.
				case 'T':
					result = 1;
					if (str[idx] == '(')
					{
						app.str_num_idx = idx + 1;
						val2 = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
						val = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
						val3 = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
						val4 = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
						val5 = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
						val6 = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
						val7 = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
						idx = app.str_num_idx - 1;
						int optVal = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
						if (optVal > 0)
						{
							idx = app.str_num_idx - 1;
						}
						else
						{
							app.str_num_idx = idx + 1;
						}
						if (put_cnt >= 65534 && (app.top_msg_set_flg & 1 << (app.top_msg_set_cnt & 31)) == 0)
						{
							int msgIdx = get_top_msg_idx(app);
							if (msgIdx >= 0)
							{
								app.top_msg_tbl[msgIdx][0] = (short)val2;
								app.top_msg_tbl[msgIdx][1] = (short)val;
								app.top_msg_tbl[msgIdx][2] = (short)msgIdx;
								app.top_msg_tbl[msgIdx][3] = (short)val4;
								app.top_msg_tbl[msgIdx][4] = (short)val5;
								app.top_msg_tbl[msgIdx][5] = (short)val6;
								app.top_msg_tbl[msgIdx][6] = (app.top_msg_tbl[msgIdx][7] = (short)val7);
								app.top_msg_tbl[msgIdx][8] = (short)optVal;
								app.top_msg_tbl_cnt++;
								app.top_msg_set_flg |= 1 << (app.top_msg_set_cnt & 31);
								app.top_msg_set_cnt++;
								app.key_zero_cnt_time = 0;
								app.not_key_zero_cnt_time = 200;
							}
						}
					}
					break;
				// d sets gamPha to 5 in every mode, whether drawing or not.
				case 'd':
					app.gamPha = 5;
					break;
				// O passes its number to setFont, only when drawing.
				case 'O':
					if (str[idx] == '(')
					{
						app.str_num_idx = idx + 1;
						val = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
						if (put_cnt != 65534)
						{
							this.setFont(0, val);
						}
						idx = app.str_num_idx - 1;
					}
					break;
				// In parse mode, p stores a user position and moves the pen: x becomes the first
				// number, and y becomes the second offset by KEY_DIR_10 - screen_ofy.
				case 'p':
					if (str[idx] == '(')
					{
						app.str_num_idx = idx + 1;
						val = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
						val2 = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
						if (put_cnt >= 65534)
						{
							app.scr_msg_user_x = val;
							app.scr_msg_user_y = val2;
							x = val;
							y = KEY_DIR_10 - this.screen_ofy + val2;
						}
						idx = app.str_num_idx - 1;
					}
					break;
				// o calls voice_req_trans with its number, once while scr_voice_req_flg is 0.
				case 'o':
					if (str[idx] == '(')
					{
						app.str_num_idx = idx + 1;
						val = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
						if (put_cnt >= 65534 && app.scr_voice_req_flg == 0)
						{
							this.voice_req_trans("evoi", val);
							app.scr_voice_req_flg = 1;
						}
						idx = app.str_num_idx - 1;
					}
					break;
				}
				break;
			}
			// Any other character is appended to the pending text and counted. With a wrap width
			// set, a run whose width plus font_size reaches strW makes the next character start on
			// a new line.
			default:
				stringBuilder.Append(text);
				stringBuilder.Append(code);
				text = stringBuilder.ToString();
				stringBuilder.Length = 0;
				putNum++;
				if (strW > 0)
				{
					int width = this.get_str_width(text) + this.font_size;
					if (width >= strW)
					{
						wrapFlg = true;
					}
				}
				break;
			}
			// When centring is off and either bit 15 of put_flg is set or put_cnt is a character
			// cap, each pending run is drawn at once. With a cap, the loop stops after exactly
			// put_cnt characters. For example, put_cnt 3 on abcd draws a, b and c and then leaves
			// the loop.
			if ((put_flg > 0 && centerFlg == 0) || (put_cnt < 65534 && centerFlg == 0))
			{
				if (put_cnt != 65534 && text.Length > 0)
				{
					if (put_cnt == 65535 || putNum <= put_cnt)
					{
						this.code_string_draw(app, text, x, y + ofsY, colorIdx, centerFlg, edgeType);
						x += this.get_str_width(text);
						text = string.Empty;
						if (put_cnt != 65535 && putNum == put_cnt)
						{
							break;
						}
					}
					else if (putNum > put_cnt)
					{
						// Text beyond the cap is discarded without drawing.
						text = string.Empty;
						break;
					}
				}
			}
		}
		// Any text still pending, such as a centred run, is drawn at the end, except in no-draw
		// mode.
		if (put_cnt != 65534 && text.Length > 0)
		{
			this.code_string_draw(app, text, x, y + ofsY, colorIdx, centerFlg, edgeType);
		}
		if (result != 0)
		{
			return result;
		}
		// -1 means the scan reached the end of menustr; 0 means it stopped earlier at the len or
		// put_cnt limit.
		if (idx >= length)
		{
			return -1;
		}
		return 0;
	}
}
