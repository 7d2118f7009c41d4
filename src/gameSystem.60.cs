/*
 * Runs the in-app shop menu, builds the skill list for a character and an attribute, and feeds the
 * monster book and its maps to the uGUI menu. Each menu registers its control, draw and return
 * handlers through add_menu and later leaves through kill_menu. Monster-book progress is one byte
 * per monster, two monsters packed into each scr_hensu short from index 5400. Updates found in a
 * battle are queued first, merged per monster, and written later by monster_zukan_info_set_ctrl.
 * Book rows come from mon_zukan_narabi_tbl, where negative entries are heading rows and the rest
 * are monster numbers.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Advertisements;

public partial class gameSystem {

	/// <summary>
	/// Pattern tables that menu_kakin_init passes to image_ptn_set_name_png when it loads the
	/// shop's "set" images.
	/// </summary>
	private short[] sys03_ptn;
	private short[] sys04_ptn;

	// habitats (monster_dat_tbl2 column 5): map point x, y
	private short[,] seisoku_point_tbl = { { 0, 0 } };
	// visit bits of each place (bit number - 1 at scr_hensu 312; -1 = none): the warp list
	private short[][] map_bit_tbl = { new short[] { 0, -1 }, new short[] { 1, -1 }, new short[] { -1, -1 } };
	// area-map points of the places (rows as mini_map_str): x, y, kind, 1 = named
	private int[][] world_point_tbl = { new int[] { 20, 15, 0, 1 }, new int[] { 11, 13, 0, 1 } };
	// offsets of the places' names from their points
	private int[,] world_point_str_pos_tbl = { { 0, 0 }, { 0, 0 } };
	private string[] seisoku_point_name = { "フィールド" };
	private string[] e_seisoku_point_name = { "Field" };
	// monster-book headings: a heading row -n of mon_zukan_narabi_tbl reads entry n
	private static readonly string[] label = { "", "モンスター" };
	private static readonly string[] e_label = { "", "Monsters" };
	// monster-book updates queued in a battle, one per enemy slot (4)
	private static int[] monster_info_req_work = new int[4];
	private static int[] monster_info_req_dat = new int[4];
	private static int monster_info_req_work_cnt;
	private static int monster_zukan_set_flg;
	// monster names by monster number (monster_dat_tbl2 rows)
	private static readonly string[] monster_name_tbl = { "ゼリー", "コウモリ", "オーガ" };
	private static readonly string[] e_monster_name_tbl = { "Jelly", "Bat", "Ogre" };

	/// <summary>
	/// Saves selSys in selOptSta so that menu_kakin_ret can restore it on exit. Also clears the
	/// selection state, loads the two shop image patterns and registers the shop handlers.
	/// bk_kakin_point starts at -1.
	/// </summary>
	private void menu_kakin_init(GameLib app) {
		app.selOptSta = (byte) app.selSys;
		app.selGrp = 0;
		app.selSys = 0;
		app.itemIdx = 0;
		app.itemIdxSta = 0;
		app.sftKeyChg = 4;
		app.sftKeyChg2 = 0;
		app.player_max = (sbyte) player_num_get(app);
		kakin_sel_ctrl_init(app, 0);

		app.kakin_shop_flg = 1;
		app.gatya_event_flg = 0;

		app.cptDrw |= 67108864;
		add_menu(menu_kakin_ctrl, menu_kakin_draw, menu_kakin_ret);
		app.selEqu = 0;
		if (japan)
			app.menu_title = "ショップ";
		else
			app.menu_title = "Shop";
		image_ptn_set_name_png(app, "set", (byte) KEY_DIR_SHARP, sys03_ptn, 432, (byte) KEY_DIR_6, KEY_ALL_WORK_IDX);
		image_ptn_set_name_png(app, "set", (byte) 58, sys04_ptn, 435, (byte) KEY_DIR_12, KEY_ALL_WORK_IDX);
		app.koukoku_buy_chk = (byte) 0;
		app.bk_kakin_point = -1;
	}
	private void menu_kakin_ctrl(GameLib app) {
		kakin_chk_ctrl(app);
	}
	/// <summary>
	/// Sets sftKeyChg to 3 only while the shop is open (kakin_shop_flg 1), scut_kakin_flg is set
	/// and the top entry (selSys 0) is selected.
	/// </summary>
	private void menu_kakin_draw(GameLib app) {
		app.cptDrw |= 67108864;
		if (app.kakin_shop_flg == 1 && app.scut_kakin_flg != 0 && app.selSys == 0) {
			app.sftKeyChg = 3;
		}
	}
	/// <summary>
	/// kakin_chk_ctrl runs on every return call, but teardown happens only once it has left
	/// kakin_shop_flg at 99. Teardown restores the saved selection, deletes image slots 48 and 58,
	/// rebuilds the sub-selection, kills the menu and then calls exitKakinShop.
	/// </summary>
	private void menu_kakin_ret(GameLib app) {
		kakin_chk_ctrl(app);
		menu_ret_snd_cancel_flg = 1;
		if (app.kakin_shop_flg == 99) {
			app.selOpt = 1;
			app.kakin_shop_flg = 0;
			app.selSys = app.selOptSta;
			image_delete(app, 48);
			image_delete(app, 58);
			sel_ctrl_sub_init(app, 2, app.selMnu, 12, 3, 1);
			app.sub_cock_draw_cancel_flg = 0;
			kill_menu();
			exitKakinShop(app);
		}
	}

	//連携技
	private void bcombo_data_init(GameLib app) {
	}
	private void bcom_name_set(GameLib app, int chr_no, int bcom_idx) {
	}
	private int bcom_set_max_get(GameLib app, int chr) {
		int ret = 0;
		return ret;
	}
	private int bcom_parts_set_max_get(GameLib app, int chr, int combo_no) {
		int ret = 0;
		return ret;
	}
	private void bcname_data_get(GameLib app, int chr_no, int bcon_idx) {
	}
	private void bskill_data_chk(GameLib app) {
	}
	private int combo_cost_get(GameLib app, int chr, int combo_sel) {
		int ret = 0;
		return ret;
	}
	private void combo_setumei_draw(GameLib app, int chr, int combo_sel, int x, int y) {
	}
	private int combo_skill_use_chk(GameLib app, int chr, int skl_no) {
		int ret = 0;
		return ret;
	}
	/// <summary>
	/// Fills have_item_list with skill numbers 0 to 59 and sets have_item_list_max to their count.
	/// A skill is listed when bit i+1 is set in the character's 32-wide bit area at scr_hensu 3229
	/// + mag_chr*32. Skills with column 2 at 12 or more are dropped in mode 0. Column 1 is an
	/// attribute mask tested at bit zoku-1, so zoku 3 tests the value 4.
	/// </summary>
	private void magic_list_set(GameLib app, int mag_chr, int zoku, int mode) {
		int i;
		app.have_item_list_max = 0;
		for (i = 0; i < 60; i++) {
			if (sint_bit_get(app, app.scr_hensu, 3229 + mag_chr * 32, 32, i + 1) == 0) continue;
			if (skill_data_tbl[i][2] >= 12 && mode == 0) {
				continue;
			}
			if ((skill_data_tbl[i][1] & (1<<(zoku-1))) == 0 || i >= 60 && zoku != 5) {
				continue;
			}
			// A skill passes in mode 1, or when zoku equals the character's slot at 864. It also
			// passes when zoku equals one of the slots at 865 to 867 and the matching value at
			// 840, 848 or 856 (+mag_chr) reaches the skill's column 6. If zoku matches no slot in
			// mode 0, the skill is skipped.
			if (i < 60) {
				if (zoku == app.scr_hensu[864 + mag_chr * 4]
				    || mode == 1
				    || zoku == app.scr_hensu[865 + mag_chr * 4] && app.scr_hensu[840 + mag_chr] >= skill_data_tbl[i][6]
				    || zoku == app.scr_hensu[866 + mag_chr * 4] && app.scr_hensu[848 + mag_chr] >= skill_data_tbl[i][6]
				    || zoku == app.scr_hensu[867 + mag_chr * 4] && app.scr_hensu[856 + mag_chr] >= skill_data_tbl[i][6]) {
				}
				else {
					continue;
				}
			}
			app.have_item_list[app.have_item_list_max++] = (short)i;
		}
	}
	private void bcombo_name_input_init(GameLib app, int chr, int idx) {
	}
	private int get_now_bcombo_max(GameLib app) {
		return 3;
	}
	private int get_now_bcombo_parts_max(GameLib app) {
		return 4;
	}
	private void menu_bcombo_init(GameLib app) {
	}
	private void menu_bcombo_ctrl(GameLib app) {
	}
	private void menu_bcombo_draw(GameLib app) {
	}
	private void menu_bcombo_ret(GameLib app) {
	}

	//図鑑
	private void menu_zukan_init(GameLib app) {
		g2d_req_init(layer_zoom[cam_layer]);
		uGUIObject.Create<uGUIMenu>(PrefabData.uGUIMenu);
		uGUIMenu.KeyMode = app.sys_save[31] == 0;
		uGUIMenu.ModeChange(MenuMode.Zukan_Main);
		add_menu(menu_uGUIMenu_ctrl, menu_uGUIMenu_draw, menu_uGUIMenu_ret);
	}
	
	/// <summary>
	/// Converts a book row to the monster number it holds. Heading rows return their negative
	/// value.
	/// </summary>
	public int GetMonIndex(int index) {
		return japan ? mon_zukan_narabi_tbl[index] : e_mon_zukan_narabi_tbl[index];
	}

	/// <summary>
	/// Numbers monster rows from 1, not counting heading rows: the index minus the negative entries
	/// before it, plus 1. With a table of -1, 0, 1, -2, 2, index 4 gives 4 - 2 + 1 = 3. A heading
	/// row returns its own negative value, and an index past the end returns -1.
	/// </summary>
	public int GetZukanIndex(int index) {
		if (japan) {
			if (mon_zukan_narabi_tbl.Length <= index) return -1;
			return (mon_zukan_narabi_tbl[index] >= 0) ? index - mon_zukan_narabi_tbl.Take(index).Count(x => x < 0) + 1 : mon_zukan_narabi_tbl[index];
		}
		else {
			if (e_mon_zukan_narabi_tbl.Length <= index) return -1;
			return (e_mon_zukan_narabi_tbl[index] >= 0) ? index - e_mon_zukan_narabi_tbl.Take(index).Count(x => x < 0) + 1 : e_mon_zukan_narabi_tbl[index];
		}
	}

	/// <summary>
	/// Negates the heading value to pick the label, so a heading holding -1 gives label[1].
	/// </summary>
	public string GetZukanLabel(int index) {
		index = GetZukanIndex(index);
		return japan ? label[index * -1] : e_label[index * -1];
	}

	/// <summary>
	/// monster_set loads the monster first. Null is returned unless its book state is 2. The path
	/// uses the low byte of monster_dat_tbl2 column 0 as two digits and the next byte after "p", so
	/// 0x0203 loads "mon/mon03p2".
	/// </summary>
	public Texture GetZukanTexture(GameLib app, int index) {
		monster_set(app, GetMonIndex(index) | 32768, 0);
		if (monster_zukan_info(app, japan ? mon_zukan_narabi_tbl[index] : e_mon_zukan_narabi_tbl[index]) != 2) return null;
		var no = monster_dat_tbl2[japan ? mon_zukan_narabi_tbl[index] : e_mon_zukan_narabi_tbl[index]][0];
		return Resources.Load<Texture>("mon/mon" + string.Format("{0:D2}", no < 0 ? -1 : no & 0xFF) + "p" + (no >> 8 & 0xFF));
	}

	/// <summary>
	/// Flags are tested in a fixed order and the first match wins, so a kind with both 131072 and
	/// 65536 set gives 2.
	/// </summary>
	private int GetZukanType(int kind) {
		if ((kind & SYS_KEY_BUTTON_MOVE_END) != 0) {
			return 3;
		}
		if ((kind & 131072) != 0) {
			return 2;
		}
		if ((kind & 65536) != 0) {
			return 1;
		}
		return 0;
	}

	/// <summary>
	/// One label per place whose column 3 is nonzero. Its position is the point plus the name
	/// offset with y negated, and its text is the same row of mini_map_str or e_mini_map_str.
	/// </summary>
	public IEnumerable<MapTextParam> GetMapText() {
		return japan ? Enumerable.Range(0, world_point_tbl.Length)
		       .Where(x => world_point_tbl[x][3] != 0)
		       .Select(index => new MapTextParam(new Vector3(world_point_tbl[index][0] + world_point_str_pos_tbl[index, 0], -world_point_tbl[index][1] - world_point_str_pos_tbl[index, 1]), mini_map_str[index]))
		               : Enumerable.Range(0, world_point_tbl.Length)
		       .Where(x => world_point_tbl[x][3] != 0)
		       .Select(index => new MapTextParam(new Vector3(world_point_tbl[index][0] + world_point_str_pos_tbl[index, 0], -world_point_tbl[index][1] - world_point_str_pos_tbl[index, 1]), e_mini_map_str[index]))
		               ;
	}

	/// <summary>
	/// Row 0 of map_bit_tbl is skipped. Place x is listed when bit map_bit_tbl[x][0]+1 is set in
	/// the 3-short bit area at scr_hensu 312. Unnamed places (column 3 is 0) get an empty name.
	/// </summary>
	public IEnumerable<MapPointParam> GetZukanMapPoint(GameLib app) {
		return japan ? Enumerable.Range(1, map_bit_tbl.Length - 1)
		       .Where(x => sint_bit_get(app, app.scr_hensu, 312, 3, map_bit_tbl[x][0] + 1) != 0)
		       .Select(index => new MapPointParam(world_point_tbl[index][3] == 0 ? string.Empty : mini_map_str[index], world_point_tbl[index], world_point_str_pos_tbl[index, 0], world_point_str_pos_tbl[index, 1]))

		               : Enumerable.Range(1, map_bit_tbl.Length - 1)
		       .Where(x => sint_bit_get(app, app.scr_hensu, 312, 3, map_bit_tbl[x][0] + 1) != 0)
		       .Select(index => new MapPointParam(world_point_tbl[index][3] == 0 ? string.Empty : e_mini_map_str[index], world_point_tbl[index], world_point_str_pos_tbl[index, 0], world_point_str_pos_tbl[index, 1]))
		               ;
	}

	/// <summary>
	/// monster_set fills app.zukan_monster_dat_tbl, and the fields are read from it: 21 type flags,
	/// 6 HP, 14 EXP, 15 gold, and 16 and 17 item numbers, where -1 means none. Area name and map
	/// point both come from habitat column 5 of monster_dat_tbl2. The point has y negated and is
	/// scaled by 1.2.
	/// </summary>
	public ZukanParam GetZukanParam(GameLib app, int index) {
		ZukanParam p = new ZukanParam();
		var no = japan ? mon_zukan_narabi_tbl[index] : e_mon_zukan_narabi_tbl[index];
		monster_set(app, 32768 | no, 0);
		if (japan) {
			p.Number = GetZukanIndex(index);
			p.OpenFlag = monster_zukan_info(app, no) == 2;
			p.Type = GetZukanType(app.zukan_monster_dat_tbl[21]);
			p.Name = japan ? monster_name_tbl[no] : monster_name_tbl[no];
			p.HP = app.zukan_monster_dat_tbl[6];
			p.EXP = (app.zukan_monster_dat_tbl[14] * 100) / 100;
			p.GOLD = (app.zukan_monster_dat_tbl[15] * 100) / 100;
			p.Item = app.zukan_monster_dat_tbl[16] != -1 ? item_nam_tbl[app.zukan_monster_dat_tbl[16]] : "なし";
			p.Item2 = app.zukan_monster_dat_tbl[17] != -1 ? item_nam_tbl[app.zukan_monster_dat_tbl[17]] : "なし";
			p.Area = seisoku_point_name[monster_dat_tbl2[no][5]];
			p.Point = new Vector2(seisoku_point_tbl[monster_dat_tbl2[no][5], 0], -seisoku_point_tbl[monster_dat_tbl2[no][5], 1]) * 1.2f;
		}
		else {
			p.Number = GetZukanIndex(index);
			p.OpenFlag = monster_zukan_info(app, no) == 2;
			p.Type = GetZukanType(app.zukan_monster_dat_tbl[21]);
			p.Name = japan ? monster_name_tbl[no] : e_monster_name_tbl[no];
			p.HP = app.zukan_monster_dat_tbl[6];
			p.EXP = (app.zukan_monster_dat_tbl[14] * 100) / 100;
			p.GOLD = (app.zukan_monster_dat_tbl[15] * 100) / 100;
			p.Item = app.zukan_monster_dat_tbl[16] != -1 ? e_item_nam_tbl[app.zukan_monster_dat_tbl[16]] : "None";
			p.Item2 = app.zukan_monster_dat_tbl[17] != -1 ? e_item_nam_tbl[app.zukan_monster_dat_tbl[17]] : "None";
			p.Area = e_seisoku_point_name[monster_dat_tbl2[no][5]];
			p.Point = new Vector2(seisoku_point_tbl[monster_dat_tbl2[no][5], 0], -seisoku_point_tbl[monster_dat_tbl2[no][5], 1]) * 1.2f;
		}
		
		return p;
	}
	/// <summary>
	/// Row count including heading rows, matching the indexes GetZukanParam accepts.
	/// </summary>
	public int GetZukanMax { get { return japan ? mon_zukan_narabi_tbl.Length : e_mon_zukan_narabi_tbl.Length; } }
	/// <summary>
	/// Points of places whose column 2 equals type, skipping rows whose x is -1, with y negated.
	/// </summary>
	public IEnumerable<Vector2> GetZukanMapPoint(GameLib app, int type) {
		return world_point_tbl.Where(x => x[2] == type && x[0] != -1).Select(x => new Vector2(x[0], -x[1]));
	}

	private void menu_zukan_draw(GameLib app) {}

	/// <summary>
	/// Clears both the pending notification count and the battle update queue.
	/// </summary>
	private void monster_zukan_ctrl_all_init() {
		monster_zukan_ctrl_init();
		monster_info_req_work_cnt = 0;
	}
	private void monster_zukan_ctrl_init() {
		monster_zukan_set_flg = 0;
	}
	/// <summary>
	/// Posts one notification when the counter is nonzero, using the plural text when it is above
	/// 1, then clears the counter so the notice is not repeated.
	/// </summary>
	private void monster_zukan_ctrl() {
		if (monster_zukan_set_flg != 0) {
			string title, mess;
			if (japan) {
				title = "図鑑情報更新";
				if (monster_zukan_set_flg > 1)
					mess = "複数の図鑑にオニゴの情報が一部追加されました。";
				else
					mess = "図鑑にオニゴの情報が一部追加されました。";
			}
			else {
				title = "Update Guide Information";
				if (monster_zukan_set_flg > 1)
					mess = "Information for multiple Onigo have been added!";
				else
					mess = "Information for an Onigo has been added!";
			}
			notify_req(title, mess);
			monster_zukan_set_flg = 0;
		}
	}
	//モンスターが図鑑に有るかチェック
	private int mon_zukan_narabi_tbl_chk(GameLib app, int mon_no) {
		if (japan) {
			int monmax = mon_zukan_narabi_tbl.GetLength(0);
			for (int i = 0; i < monmax; i++) {
				if (mon_zukan_narabi_tbl[i] == mon_no) {
					return 1;
				}
			}
		}
		else {
			int monmax = e_mon_zukan_narabi_tbl.GetLength(0);
			for (int i = 0; i < monmax; i++) {
				if (e_mon_zukan_narabi_tbl[i] == mon_no) {
					return 1;
				}
			}
		}
		return 0;
	}
	//図鑑情報セットリクエスト
	private void monster_zukan_info_set_req(GameLib app, int mon_no, int dat) {
		int i;
		if (mon_zukan_narabi_tbl_chk(app, mon_no) == 0) {
			return;
		}
		for (i = 0; i < monster_info_req_work_cnt; i++) {
			if (monster_info_req_work[i] == mon_no) {
				if (monster_info_req_dat[i] > dat)
					return;
				monster_info_req_dat[i] = dat;
				return;
			}
		}
		monster_info_req_work[monster_info_req_work_cnt] = mon_no;
		monster_info_req_dat[monster_info_req_work_cnt] = dat;
		monster_info_req_work_cnt++;
	}
	/// <summary>
	/// Only queued entries whose value is 2 are written to the book. The queue is then emptied
	/// whatever the values were.
	/// </summary>
	private void monster_zukan_info_set_ctrl(GameLib app) {
		int i;
		for (i = 0; i < monster_info_req_work_cnt; i++) {
			monster_zukan_set_flg = 0;
			if (monster_info_req_dat[i] == 2) {
				monster_zukan_info_set(app, monster_info_req_work[i], monster_info_req_dat[i]);
			}
		}
		monster_zukan_set_flg = 0;

		monster_info_req_work_cnt = 0;
	}
	/// <summary>
	/// State only rises, since nothing is written unless mode exceeds the stored byte. A rise to 2
	/// for a listed monster increments counter 3190. Even monsters use the low byte and odd ones
	/// the high byte. For mon_no 5 with mode 2, short 5402 becomes (old &amp; 0xff) | 0x0200.
	/// </summary>
	private void monster_zukan_info_set(GameLib app, int mon_no, int mode) {
		int idx_h = mon_no / 2;
		int idx_l = (mon_no & 1) * 8;
		int msk = 0xff;
		int dat = monster_zukan_info(app, mon_no);
		if (mode > dat) {
			if(mode == 1){
				monster_zukan_set_flg++;
			}
			else {
				if(mon_zukan_narabi_tbl_chk(app , mon_no) != 0){
					Update_Counter(app, 3190, 1);//新種ゲット
				}
			}
			// msk keeps the other monster's byte, and mode is moved into this monster's byte
			// before the OR.
			if (idx_l > 0) {
				mode <<= idx_l;
				mode &= 0xff00;
				msk = 0xff;
			}
			else {
				msk = 0xff00;
			}
			short zukan_data = (short) ((app.scr_hensu[5400 + idx_h] & msk) | mode);
			// Bit (mon_no << 1) | 1 of the scr_flg area at 1601 is set only when the stored short
			// actually changes.
			if (zukan_data != app.scr_hensu[5400 + idx_h]) {
				byte_bit_set(app, app.scr_flg, 1601, 100, (mon_no << 1) | 1, 0);
			}
			app.scr_hensu[5400 + idx_h] = zukan_data;
		}
	}

	//図鑑情報取得
	public int monster_zukan_info(GameLib app, int mon_no) {
		int idx_h = mon_no / 2;
		int idx_l = (mon_no & 1) * 8;
		int wk = app.scr_hensu[5400 + idx_h];
		if (idx_l > 0) {
			wk >>= idx_l;
		}
		wk &= 0xff;
		return wk;
	}
	//サイズ変換はここ
	private int monster_size_chg(int dat_size) {
		switch (dat_size) {
		case 0: return 0;
		case 1: return 1;
		}
		return 2;
	}
	//種族変換
	private int monster_kind_chg(int kind) {
		if ((kind & 1024) != 0) {
			return 0;
		}
		if ((kind & 32768) != 0) {
			return 1;
		}
		if ((kind & 65536) != 0) {
			return 2;
		}
		if ((kind & 131072) != 0) {
			return 3;
		}
		if ((kind & 262144) != 0) {
			return 4;
		}
		return 1;
	}
	//ヒューマン種族かチェック
	private int monster_human_chk(GameLib app, int mon_no) {
		switch (mon_no) {
		case 212:
		case 213:
		case 215:
		case 218:
		case 219:
		case 222:
		case 225:
		case 226:
			return 1;
		}
		switch (mon_no) {
		case 201:
		case 208:
		case 301:
			return 1;
		}
		return 0;
	}
	//ボスモンスターかチェック
	private int monster_boss_chk(GameLib app, int mon_no) {
		switch (mon_no) {
		case 200:
		case 201:
		case 202:
		case 203:
		case 204:
		case 205:
		case 206:
		case 207:
		case 208:
		case 209:
		case 210:
		case 211:
		case 212:
		case 213:
		case 214:
		case 215:
		case 216:
		case 217:
		case 218:
		case 219:
		case 220:
		case 221:
		case 222:
		case 223:
		case 224:
		case 225:
		case 226:
		case 227:
		case 228:
		case 229:
		case 230:
		case 231:
		case 232:
		case 233:
		case 234:
		case 235:
		case 236:
		case 237:
		case 238:
		case 239:
		case 240:
		case 241:
		case 243:
		case 244:
		case 245:
		case 246:
		case 247:
		case 248:
			return 1;
		}
		switch (mon_no) {
		case 84:
		case 85:
		case 86:
		case 87:
		case 88:
		case 89:
		case 164:
		case 165:
		case 166:
		case 301:
			return 1;
		}
		return 0;
	}
	//罠のみ出現のモンスターかチェック
	private int monster_trap_only_chk(GameLib app, int mon_no) {
		if (mon_no == -1) {
			return 0;
		}
		if (monster_life_tbl.GetLength(0) <= mon_no) {
			return 0;
		}
		if ((monster_life_tbl[mon_no] & 0xffff) == 0xffff && monster_boss_chk(app, mon_no) == 0){
			return 1;
		}
		return 0;
	}
	private void zukan_emy_status_draw(GameLib app, int mon_no, int x, int y, int mode) {
	}
	//図鑑の番号を取得
	private int zukan_no_get(GameLib app, int idx) {
		int i, ret;
		for (i = 0; i < app.mon_zukan_atama_tbl_max; i++) {
			if (app.mon_zukan_atama_tbl[i] > idx) {
				break;
			}
		}
		ret = idx - (i - 1);
		return ret;
	}
	/// <summary>
	/// Built once, only while the table is null, and it records the row of each heading. The table
	/// holds 15 headings for the Japanese list and 31 for the English one.
	/// </summary>
	private void zukan_atama_init(GameLib app) {
		int i;
		if (app.mon_zukan_atama_tbl == null) {
			if (japan) {
				app.mon_zukan_atama_tbl = new short[15];
				app.mon_zukan_atama_tbl_max = 0;
				int monmax = mon_zukan_narabi_tbl.GetLength(0);
				for (i = 0; i < monmax; i++) {
					if (mon_zukan_narabi_tbl[i] < 0) {
						app.mon_zukan_atama_tbl[app.mon_zukan_atama_tbl_max++] = (short) i;
					}
				}
			}
			else {
				app.mon_zukan_atama_tbl = new short[31];
				app.mon_zukan_atama_tbl_max = 0;
				int monmax = e_mon_zukan_narabi_tbl.GetLength(0);
				for (i = 0; i < monmax; i++) {
					if (e_mon_zukan_narabi_tbl[i] < 0) {
						app.mon_zukan_atama_tbl[app.mon_zukan_atama_tbl_max++] = (short) i;
					}
				}
			}
		}
	}
	/// <summary>
	/// Model slot 9+idx is loaded with the same byte split as GetZukanTexture. Scaling is applied
	/// only if the object was created.
	/// </summary>
	private void zukan_mon_img_get(GameLib app, int img_no, int idx, float scalex, float scaley, float scalez) {
		//fbxファイルを読み込む
		btl_mon_fbx_road(app, ((img_no < 0) ? (-1) : (img_no & 0xff)), ((img_no >> 8) & 0xff), idx, -2);

		if (GSYS.cobj_data_obj[9 + idx] != null) {
			//サイズ変更
			M_postScale(9 + idx, scalex, scaley, scalez);
		}
	}
	/// <summary>
	/// Releases what zukan_mon_img_get made: object 9+idx, plus texture 108+idx.
	/// </summary>
	private void zukan_mon_img_del(GameLib app, int idx) {
		deleteGameObjectRec(9 + idx);

		deleteTexRec(108 + idx);//テクスチャデータ
		keep_read_tex_name_reset();                //常駐させない
		GSYS.res_unload_req_flg = 1;               //使ってない状態のリソースを削除
	}
	/// <summary>
	/// genCnt starts at 3 and menu_zukan_map_ctrl lowers it by one per call until 0. The draw
	/// handler does nothing.
	/// </summary>
	private void menu_zukan_map_init(GameLib app) {
		world_map_show_init(app);
		app.genCnt = 3;
		app.genFlg = 0;
		app.selOpt = 0;
		app.not_flip_cnt = 1;
		add_menu(menu_zukan_map_ctrl, menu_zukan_draw, menu_zukan_map_ret);
	}
	private void menu_zukan_map_ctrl(GameLib app) {
		if (app.genCnt != 0) {
			app.genCnt--;
		}
	}
	private void menu_zukan_map_ret(GameLib app) {
		//初期化
		image_delete(app, 1);
		app.zukan_jump_flg = 0;          //図鑑へのジャンプ許可取り消し
		app.zukan_map_new_flg = 0;       //ワールドマップへの遷移
		kill_menu();                     //メニュー解放
	}
}
