using System.Text;

public partial class gameSystem
{
	/// <summary>
	/// Counters kept in two words of scr_hensu (sint). Every other counter is one word, except 1079,
	/// the best damage, which is a three-word slong written by the battle code.
	/// </summary>
	private static readonly int[] counter_sint_idx_tbl = {
		1005,	// gold spent
		1010,	// damage taken
		1012,	// best combo
		1097,	// steps
		1099,
		1101,	// skills used
		1103,	// damage dealt
		1105,
	};

	/// <summary>
	/// Counters that record the highest value passed instead of a running sum.
	/// </summary>
	private static readonly int[] counter_max_idx_tbl = {
		1012,	// best combo
	};

	// Name of character id.
	string get_chr_name(GameLib app, int id)
	{
		// Party members carry the name the player gave them; any other id uses the fixed table.
		if (id >= 0 && app.ply_name_tbl != null && id < app.ply_name_tbl.Length && app.ply_name_tbl[id] != null) {
			return app.ply_name_tbl[id];
		}
		string[] tbl = japan ? chr_name_tbl : e_chr_name_tbl;
		if (tbl != null && id >= 0 && id < tbl.Length) {
			return tbl[id];
		}
		return string.Empty;
	}

	// Current SP of character chr.
	int get_chr_sp(GameLib app, int chr)
	{
		return chr_para_get(app, chr, 7);
	}

	// Adds add to character chr's SP (negative spends).
	void add_chr_sp(GameLib app, int chr, int add)
	{
		// The maximum is the sum of the three SP parts, as the menus show it.
		int max = chr_para_get(app, chr, 9);
		int sp = chr_para_get(app, chr, 7) + add;
		if (sp > max) {
			sp = max;
		}
		if (sp < 0) {
			sp = 0;
		}
		app.scr_hensu[410 + chr] = (short)sp;
	}

	// Maximum SP of battle member idx: the gauge top of the battle status panel.
	int get_energy_max(GameLib app, int idx)
	{
		return app.btl_chr_sp_max[idx];
	}

	/// <summary>
	/// Count of item item_no. Mode 0 is everything owned (bag plus equipped copies), 1 the bag
	/// alone (what can be sold), 2 the equipped copies alone. With all_chr 0 only the party's gear
	/// is counted; otherwise every character's.
	/// </summary>
	int get_have_item_num(GameLib app, int item_no, int mode, int all_chr)
	{
		int i, j, chr;
		int num = 0;

		if (item_no < 0) {
			return 0;
		}
		if (mode != 2) {
			num = item_get(app, item_no);
		}
		if (mode != 1) {
			for (i = 0; i < 8; i++) {
				chr = i;
				if (all_chr == 0) {
					if (i >= 6) {
						break;
					}
					chr = app.scr_hensu[269 + i];
					if (chr < 0) {
						continue;
					}
				}
				for (j = 0; j < soubi_idx_tbl.Length; j++) {
					if (app.scr_hensu[soubi_idx_tbl[j] + chr] == item_no) {
						num++;
					}
				}
			}
		}
		return num;
	}

	/// <summary>
	/// Lists the skills character chr has learned into have_item_list. zoku_mask holds element
	/// bits (1 &lt;&lt; element) the skill's column 1 must share; 0 or -1 take every element. Mode 1
	/// keeps element skills usable in battle, mode 4 (and 18) the skills of no element (weapon and
	/// personal skills); the other modes list everything learned.
	/// </summary>
	void use_skill_list_set(GameLib app, int zoku_mask, int chr, int mode)
	{
		int i;
		int max = skill_data_tbl.Length;

		if (max > 453) {
			max = 453;
		}
		// The lists draw each skill's name, so only skills skill_name_tbl names are listed.
		if (max > skill_name_tbl.Length) {
			max = skill_name_tbl.Length;
		}
		app.have_item_list_max = 0;
		if (chr < 0) {
			return;
		}
		for (i = 0; i < max; i++) {
			if (sint_bit_get(app, app.scr_hensu, 3229 + chr * 32, 32, i + 1) == 0) {
				continue;
			}
			// Enemy-only skills are never listed.
			if (skill_data_tbl[i][8] == KEY_DIR_10 && skill_data_tbl[i][11] == 1) {
				continue;
			}
			if (mode == 4 || mode == KEY_DIR_4) {
				if (skill_data_tbl[i][1] != 0) {
					continue;
				}
			} else {
				if (zoku_mask > 0 && (skill_data_tbl[i][1] & zoku_mask) == 0) {
					continue;
				}
				if (mode == 1 && (skill_data_tbl[i][1] == 0 || skill_data_tbl[i][2] >= 12)) {
					continue;
				}
			}
			if (app.have_item_list_max >= app.have_item_list.Length) {
				break;
			}
			app.have_item_list[app.have_item_list_max++] = (short)i;
		}
	}

	/// <summary>
	/// Returns 1 when party member idx may not use skill_no because of the job: job skills
	/// (129 to 452, 27 per job) need the skill's job and, within it, a job tier of at least
	/// use_job_skill_limit_get. Other skills are never limited.
	/// </summary>
	int use_job_skill_limit_chk(GameLib app, int idx, int skill_no)
	{
		int chr;
		int job;
		int tier;

		if (skill_no < 129 || skill_no >= 453 || idx < 0) {
			return 0;
		}
		chr = app.scr_hensu[269 + idx];
		if (chr < 0) {
			return 0;
		}
		job = app.scr_hensu[3394 + chr];
		if (job != (skill_no - 129) / 27) {
			return 1;
		}
		// The tier is the job level / 5, capped at 2, as GetJobName reads it.
		tier = app.scr_hensu[3400 + chr * KEY_DIR_SC_UP + job] / 5;
		if (tier > 2) {
			tier = 2;
		}
		if (tier < use_job_skill_limit_get(app, skill_no)) {
			return 1;
		}
		return 0;
	}

	/// <summary>
	/// Job tier (0 to 2) from which skill_no can be used: each job's 27 skills come in three
	/// blocks of nine. Non-job skills give 0.
	/// </summary>
	int use_job_skill_limit_get(GameLib app, int skill_no)
	{
		if (skill_no < 129 || skill_no >= 453) {
			return 0;
		}
		return ((skill_no - 129) % 27) / 9;
	}

	/// <summary>
	/// Stores name as chr's player name in the flag area: a length byte at 1512 + chr * 20 and the
	/// UTF-8 bytes after it (at most 19). The old index form at 1352 + chr * 20 is cleared to -1.
	/// </summary>
	void name_data_set(GameLib app, string name, int chr)
	{
		int i;
		int len;
		byte[] dat;

		if (name == null) {
			name = string.Empty;
		}
		// Characters are dropped from the end until the bytes fit, so no character is cut in half.
		dat = Encoding.UTF8.GetBytes(name);
		while (dat.Length > 19) {
			name = name.Substring(0, name.Length - 1);
			dat = Encoding.UTF8.GetBytes(name);
		}
		len = dat.Length;
		for (i = 0; i < 20; i++) {
			app.scr_flg[1352 + chr * 20 + i] = -1;
		}
		for (i = 0; i < 20; i++) {
			app.scr_flg[1512 + chr * 20 + i] = 0;
		}
		app.scr_flg[1512 + chr * 20] = (sbyte)len;
		for (i = 0; i < len; i++) {
			app.scr_flg[1512 + chr * 20 + 1 + i] = (sbyte)dat[i];
		}
	}

	/// <summary>
	/// Rebuilds ply_name_tbl[chr] from the flag area, in either stored form (see name_data_set and
	/// the save list in save_item_make). An empty record keeps the current name.
	/// </summary>
	void name_str_set(GameLib app, int chr)
	{
		int i;
		int len;
		int name_n;
		string str = string.Empty;

		len = app.scr_flg[1512 + chr * 20] & 0xff;
		if (len == 0) {
			for (i = 0; i < 10; i++) {
				name_n = (short)((app.scr_flg[1352 + chr * 20 + i * 2] & 0xff) | ((app.scr_flg[1352 + chr * 20 + i * 2 + 1] & 0xff) << 8));
				if (name_n >= 0 && name_str_tbl != null && name_n < name_str_tbl.Length) {
					str += name_str_tbl[name_n];
				}
			}
		} else {
			if (len > 19) {
				len = 19;
			}
			byte[] dat = new byte[len];
			for (i = 0; i < len; i++) {
				dat[i] = (byte)app.scr_flg[1512 + chr * 20 + 1 + i];
			}
			str = Encoding.UTF8.GetString(dat);
		}
		if (str.Length > 0) {
			app.ply_name_tbl[chr] = str;
		}
	}

	/// <summary>
	/// Text of the script's name command, worked out as the message reader's name command does
	/// (23.cs): number 0 to 7 is a player name cut to len, 8 a value the flags choose (empty when
	/// none), anything higher the arena group name.
	/// </summary>
	string pname_cmd_str_get(GameLib app, int name_no, int len)
	{
		string str = string.Empty;

		if (name_no < 8) {
			str = app.ply_name_tbl[name_no];
			if (str == null) {
				str = string.Empty;
			}
			if (len < str.Length) {
				str = str.Substring(0, len);
			}
		} else if (name_no == 8) {
			if (app.scr_flg[201] != 0) {
				str = string.Empty + slong_get(app, app.scr_hensu, 1079);
			} else if (app.scr_flg[202] != 0) {
				str = string.Empty + app.btl_total_dam;
			} else if (app.scr_flg[221] != 0) {
				str = string.Empty + (app.scr_hensu[764] + 1);
			} else if (app.scr_flg[222] != 0) {
				str = string.Empty + (app.btl_toppa_klv + 1);
			}
		} else {
			str = tougijyou_emy_grp_name[app.scr_hensu[KEY_DIR_4] * 4 * 3 + app.scr_hensu[KEY_DIR_5] * 4 + app.scr_hensu[KEY_DIR_SHARP]];
		}
		return str;
	}

	/// <summary>
	/// Replaces each name command "%n&lt;number&gt;&lt;length&gt;%" in str (length "A" means 10) with the
	/// text pname_cmd_str_get gives. Anything else is copied as it is.
	/// </summary>
	string get_pname_chg(GameLib app, string str)
	{
		int i;
		int len;
		StringBuilder sb;

		if (str == null || str.IndexOf("%n") < 0) {
			return str;
		}
		sb = new StringBuilder();
		for (i = 0; i < str.Length; i++) {
			if (str[i] == '%' && i + 4 < str.Length && str[i + 1] == 'n' && str[i + 4] == '%'
			    && str[i + 2] >= '0' && str[i + 2] <= '9') {
				if (str[i + 3] == 'A') {
					len = 10;
				} else if (str[i + 3] >= '0' && str[i + 3] <= '9') {
					len = str[i + 3] - '0';
				} else {
					sb.Append(str[i]);
					continue;
				}
				sb.Append(pname_cmd_str_get(app, str[i + 2] - '0', len));
				i += 4;
			} else {
				sb.Append(str[i]);
			}
		}
		return sb.ToString();
	}

	/// <summary>
	/// Description lines take the name commands of get_pname_chg and the work-string command
	/// "%b&lt;number&gt;%" (code_put_work_str, with a "%C" wrapped value cut out as the message reader
	/// does).
	/// </summary>
	string get_quest_setumei_chg(GameLib app, string str)
	{
		int i;
		int no;
		int end;
		string work;
		StringBuilder sb;

		str = get_pname_chg(app, str);
		if (str == null || str.IndexOf("%b") < 0) {
			return str;
		}
		sb = new StringBuilder();
		for (i = 0; i < str.Length; i++) {
			if (str[i] == '%' && i + 3 < str.Length && str[i + 1] == 'b' && str[i + 3] == '%'
			    && str[i + 2] >= '0' && str[i + 2] <= '9') {
				no = str[i + 2] - '0';
				work = string.Empty;
				if (no < app.code_put_work_str.Length && app.code_put_work_str[no] != null) {
					work = app.code_put_work_str[no];
				}
				if (work.IndexOf("%C") >= 0) {
					end = work.IndexOf("%C", 3);
					if (end > 3) {
						work = work.Substring(3, end - 3);
					}
				}
				sb.Append(work);
				i += 3;
			} else {
				sb.Append(str[i]);
			}
		}
		return sb.ToString();
	}

	/// <summary>
	/// Value of the record counter at scr_hensu[idx], in the width it is kept in.
	/// </summary>
	long counter_get(GameLib app, int idx)
	{
		int i;

		if (idx == 1079) {
			return slong_get(app, app.scr_hensu, idx);
		}
		for (i = 0; i < counter_sint_idx_tbl.Length; i++) {
			if (counter_sint_idx_tbl[i] == idx) {
				return sint_get(app, app.scr_hensu, idx);
			}
		}
		return app.scr_hensu[idx];
	}

	/// <summary>
	/// Adds num to the record counter at scr_hensu[idx] (steps, damage, skill uses …), or keeps
	/// the larger value for the counters in counter_max_idx_tbl. Two-word counters stop at
	/// 999,999,999 and one-word counters at 32767. The trophies on the counter are checked after.
	/// </summary>
	void Update_Counter(GameLib app, int idx, int num)
	{
		int i;
		long val;
		long max = 32767;
		bool max_flg = false;

		for (i = 0; i < counter_sint_idx_tbl.Length; i++) {
			if (counter_sint_idx_tbl[i] == idx) {
				max = 999999999;
				break;
			}
		}
		for (i = 0; i < counter_max_idx_tbl.Length; i++) {
			if (counter_max_idx_tbl[i] == idx) {
				max_flg = true;
				break;
			}
		}
		val = counter_get(app, idx);
		if (max_flg) {
			if (num <= val) {
				return;
			}
			val = num;
		} else {
			val += num;
		}
		if (val > max) {
			val = max;
		}
		if (val < 0) {
			val = 0;
		}
		if (max == 999999999) {
			sint_set(app, app.scr_hensu, idx, (int)val);
		} else {
			app.scr_hensu[idx] = (short)val;
		}
		trophy_data_chk(app, idx);
	}

	/// <summary>
	/// Sets the counter trophies of record counter idx (-1: of every counter, after a load).
	/// Counter trophies are the trophy_tbl rows that carry a counter index in column 2 and the
	/// value to reach in column 3. Trophies already held are left alone.
	/// </summary>
	void trophy_data_chk(GameLib app, int idx)
	{
		int i;

		if (trophy_tbl == null || game_center_save == null) {
			return;
		}
		for (i = 0; i < trophy_tbl.Length && trophy_tbl[i][0] != -1; i++) {
			if (trophy_tbl[i].Length < 4) {
				continue;
			}
			if (idx != -1 && trophy_tbl[i][2] != idx) {
				continue;
			}
			if (trophy_tbl[i][2] < 0) {
				continue;
			}
			if (bit_data_get(game_center_save, trophy_tbl[i][1], KEY_DIR_26) != 0) {
				continue;
			}
			if (counter_get(app, trophy_tbl[i][2]) >= trophy_tbl[i][3]) {
				trophy_set(app, trophy_tbl[i][0], trophy_tbl[i][1]);
			}
		}
	}

	/// <summary>
	/// Per-frame shop control: waits out a purchase request, starts the purchase once the save
	/// notice is done, reads the result (the balance rising is the only proof of a purchase),
	/// then moves through the shop's top menu, the Buy item and lottery pages, the point pages and
	/// the review page.
	/// </summary>
	void kakin_chk_ctrl(GameLib app)
	{
		int sel;
		long key;
		int i, j, k, n;

		// The store plug-in owns the frame while a request is open.
		if (kakin_req_flg != 0) {
			return;
		}
		checkWaitGoKakinPointThread(app);
		if (kakin_req_flg != 0) {
			return;
		}
		// The purchase flow has returned: only a higher balance than before counts as bought.
		if (isCheckKakinPoint && !isWaitGoKakinPointThread()) {
			if (isBuyKakinPoint(app)) {
				data_idx_save_short(app, app.kakin_hensu, 6, 0, app.kakin_hensu.Length);
				kakin_point_update(app);
			}
			isCheckKakinPoint = false;
		}
		if (app.dialogFlg != 0 || isWaitGoKakinPointThread()) {
			return;
		}
		if (app.selGrp == 0 && app.selItm == 2 && app.selSys == 1) {
			// The Buy item page's item shop runs the shop's own control, its back key included.
			select_shop_item(app, 9);
			return;
		}
		// Called as the menu's return function: the back key was pressed.
		if (menu_func_exec_idx == 2 && delegate_idx > 0 && app.kakin_shop_flg != 0) {
			if (app.selSys == 0) {
				app.kakin_shop_flg = 99;
			} else {
				returnKakinTopMenu(app);
			}
			return;
		}

		key = app.joyTrg;
		if (app.selSys == 0) {
			if (app.kakin_shop_flg != 1) {
				return;
			}
			if ((key & _KEY_DIR_SOFT1) != 0L) {
				snd_req_sub(app, KEY_DIR_9, 1);
				app.kakin_shop_flg = 99;
				return;
			}
			// Until the notice is accepted, its OK button (key 14) is the only choice.
			if (app.sys_save[KEY_DIR_ASTER] == 0) {
				if ((key & 17408L) != 0L) {
					snd_req_sub(app, 23, 1);
					app.sys_save[KEY_DIR_ASTER] = 1;
					data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
				}
				return;
			}
			sel = -1;
			if ((key & tap_key_get(14, app.selMax)) != 0L) {
				sel = get_sc_key_idx(key & tap_key_get(14, app.selMax));
			} else {
				app.selGrp = sel_ctrl(app);
				if ((key & _KEY_DIR_SELECT) != 0L) {
					sel = app.selGrp;
				}
			}
			if (sel < 0 || app.koukoku_buy_chk != 0) {
				return;
			}
			// The point row is refused once the balance has reached the 15000 cap.
			if (sel == 2 && sint_get(app, app.kakin_hensu, 0) >= 15000) {
				snd_req_sub(app, KEY_DIR_9, 1);
				return;
			}
			snd_req_sub(app, 23, 1);
			app.selAsk = 0;
			app.selItm = 0;
			// The lottery starts on its first kind, its prizes of weapon type selOdr and rank selOpt
			// (+ 1 for LPP, gatya_play); selOdr 0 is also the item shop's list cursor.
			app.itemIdxSta = 0;
			app.selOpt = 0;
			app.selOdr = 0;
			if (sel == 2 || sel == 3) {
				app.selSys = 1;
				app.selGrp = sel;
				sel_ctrl_init(app, 0, 0, 2);
			} else {
				changePhaseKakinShop(app, sel);
			}
			return;
		}

		// Shop pages
		if ((key & _KEY_DIR_SOFT1) != 0L) {
			snd_req_sub(app, KEY_DIR_9, 1);
			if (app.gamPha == 81) {
				// The review page opened from the title goes back to the title.
				app.gamPha = 6;
			} else {
				returnKakinTopMenu(app);
			}
			return;
		}
		if (app.selGrp == 1) {
			// The lottery: 0 its page (itemIdxSta the kind), 3 the rules, 4 the prizes (selEqu the
			// kind, itemIdxSta the rarity), 9 the question, 5 the results (genCnt 0 the show, 1 a
			// prize, 2 play again?), 6 the bag is full.
			if ((app.selItm == 0 || app.selItm == 4) && (key & (_KEY_DIR_SC_UP | _KEY_DIR_SC_DN)) != 0L) {
				i = app.selItm == 0 ? gatya_category_tbl.GetLength(1) : app.mnuMax;
				app.itemIdxSta = (app.itemIdxSta + ((key & _KEY_DIR_SC_UP) != 0L ? i - 1 : 1)) % i;
				snd_req_sub(app, KEY_DIR_8, 1);
				return;
			}
			i = gatya_category_tbl[1, app.selItm == 4 ? app.selEqu : app.itemIdxSta];
			if (app.selItm == 5 && app.genCnt == 1) {
				// The prize shown: the one play's, or draw gatya_renzoku_idx of the run.
				if (app.gatya_renzoku_flg != 0) {
					j = app.gatya_renzoku_idx - 1;
					app.gatya_rare = app.renzoku_wep_rare_save[j];
					app.generate_data[0] = (short)(app.kakin_gatya_mode == 0 ? 1 : app.renzoku_wep_idx_save[j]);
					for (k = 0; k < app.generate_data[0]; k++) {
						app.generate_data[2 + k * 2] = app.renzoku_item_no_save[j, k];
					}
				}
				for (k = 0; k < app.generate_data[0]; k++) {
					app.code_put_work_str[k] = japan ? item_nam_tbl[app.generate_data[2 + k * 2]] : e_item_nam_tbl[app.generate_data[2 + k * 2]];
				}
			}
			sel = -1;
			if (app.selItm == 0 && (key & 65536L) != 0L) {
				// Rules (key 16)
				app.selItm = 3;
			} else if (app.selItm == 0 && (key & 131072L) != 0L) {
				// List (key 17): the kind's prizes by rarity, a count each in shop_price_list and 7
				// entries a prize in have_item_list, the prize first.
				app.selEqu = app.itemIdxSta;
				app.itemIdxSta = 0;
				app.selItm = 4;
				app.mnuMax = (short)(i == 1 ? gatya_seed_item_tbl[app.selOpt].Length : gatya_item_tbl[app.selOpt][0].Length);
				n = 0;
				for (j = 0; j < app.mnuMax; j++) {
					app.shop_price_list[j] = i == 1 ? gatya_seed_item_tbl[app.selOpt][j].Length : gatya_item_tbl[app.selOpt][0][j].Length;
					for (k = 0; k < app.shop_price_list[j]; k++) {
						app.have_item_list[n++ * 7] = i == 1 ? gatya_seed_item_tbl[app.selOpt][j][k][0] : gatya_item_tbl[app.selOpt][0][j][k];
					}
				}
			} else if (app.selItm == 0 && (key & 49152L) != 0L) {
				// One play (key 14) or the run of eleven (key 15); the ace kind draws seeds.
				app.gatya_renzoku_flg = get_sc_key_idx(key & 49152L);
				app.kakin_gatya_mode = i == 1 ? 1 : 0;
				sel = 2;
			} else if ((app.selItm == 9 || app.selItm == 5 && app.genCnt == 2) && (key & 49152L) != 0L) {
				// The questions draw "Play" on key 15 and "Stop" on key 14.
				sel = get_sc_key_idx(key & 49152L);
				if (sel == 0) {
					app.selItm = 0;
				}
			} else if (app.selItm == 5 && app.genCnt == 0) {
				// The show lasts until its 2D requests have fired; Skip (key 18) ends it at once.
				for (j = 0; j < 10 && app.draw_2d_req_efe_tbl[j][0] == -1; j++) {
				}
				if ((key & 262144L) != 0L) {
					draw_2d_req_init(app);
					j = 10;
				}
				if (j == 10) {
					app.genCnt = 1;
				}
				return;
			} else if ((app.selItm == 5 && app.genCnt == 1 || app.selItm == 6) && (key & 16384L) != 0L) {
				// The whole screen is key 14: the next prize of the run, then the question; the
				// full bag's message goes back to the page.
				if (app.selItm == 6) {
					app.selItm = 0;
				} else if (app.gatya_renzoku_flg != 0 && app.gatya_renzoku_idx < 11) {
					app.gatya_renzoku_idx++;
				} else {
					app.genCnt = 2;
					app.selPos = 0;
				}
			} else {
				return;
			}
			snd_req_sub(app, 23, 1);
			if (sel < 1) {
				return;
			}
			// A play button (2) or Play (1): the price first, in tickets (item 479) on the ticket
			// kind, else in LPP (one play is free with a premium ticket or in the event).
			j = i == 2 ? get_have_item_num(app, 479, 0, 0) : sint_get(app, app.kakin_hensu, 0);
			if (i == 2) {
				k = app.gatya_renzoku_flg != 0 ? gatya_10_price_tbl[0] : 1;
			} else if (app.gatya_renzoku_flg != 0) {
				k = gatya_10_price_tbl[1 + app.kakin_gatya_mode];
			} else {
				k = GetTicket(app) > 0 || app.gatya_event_flg != 0 ? 0 : gatya_price_tbl[app.kakin_gatya_mode == 0 ? app.selOpt : 3];
			}
			if (j < k) {
				app.selItm = 0;
				app.dialogFlg = 2;
				if (japan) {
					dialog(app, i == 2 ? "所持しているふくびきチケットが足りません！" : "所持しているLPPが足りません！");
				} else {
					dialog(app, i == 2 ? "Insufficient Tickets!" : "Insufficient LPP!");
				}
				return;
			}
			if (sel == 2) {
				app.selItm = 9;
				return;
			}
			k = app.gatya_renzoku_flg != 0 ? 11 : 1;
			if ((app.kakin_gatya_mode == 0 ? get_have_equ_max(app, app.selOpt, k) : get_have_seed_max(app, app.selOpt, k)) != 0) {
				app.selItm = 6;
				return;
			}
			app.gatya_rare = gatya_play(app, (byte)(i == 2 ? 1 : 0), out j, false);
			app.genCnt = 0;
			app.selItm = 5;
			return;
		}
		if (app.selGrp == 4) {
			return;
		}
		sel = -1;
		if ((key & 49152L) != 0L) {
			sel = get_sc_key_idx(key & 49152L);
			app.selAsk = sel;
		} else {
			app.selAsk = sel_ctrl(app);
			if ((key & _KEY_DIR_SELECT) != 0L) {
				sel = app.selAsk;
			}
		}
		if (sel < 0) {
			return;
		}
		snd_req_sub(app, 23, 1);
		if (app.selGrp == 0) {
			// Buy item: 0 the notice, 1 buy items (0) or quit, 5 save (0) or not, 6 not saved.
			if (app.selItm == 1 && sel == 0) {
				shop_menu_make(app, 9, 0);
				changePhaseItemShop(app);
			} else if (app.selItm == 5 && sel == 0) {
				kakin_menu_save_init(app, 3);
			} else {
				app.selItm = app.selItm == 1 ? 5 : app.selItm == 5 ? 6 : 1;
				sel_ctrl_init(app, 0, 0, 2);
			}
			return;
		}
		if (app.selGrp == 5) {
			// 0 writes a review, 1 returns.
			if (sel == 0) {
				review_jump_set(app);
			}
			if (app.gamPha == 81) {
				app.gamPha = 6;
			} else {
				returnKakinTopMenu(app);
			}
			return;
		}
		// The point pages draw "Yes" on key 14 and "No" on key 15.
		if (sel == 0) {
			requestGoKakinPointThread(app, app.selGrp);
		} else {
			returnKakinTopMenu(app);
		}
	}
}
