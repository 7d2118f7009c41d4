/*
 * Holds the data tables and helpers behind the title screen, saving and loading, the field pad
 * layout, automatic healing outside battle, item icons, bust-up faces and per-world ride flags.
 * Most helpers read or write shared state on GameLib: scr_flg and scr_hensu are the live flag and
 * variable arrays, mem_flg and mem_hensu are copies of them, and sys_save holds system settings.
 * game_save and game_load use the same slot-to-index mapping and the same 40000-byte layout: 7000
 * flag bytes followed by 16500 variables. prologue_img_set and prologue_img_clr both work on image
 * slots starting at 61. eat_data_init must reset the list before set_eat_data appends to it.
 */
#define GAME_LITE_BANNER_ENABLE

using System;
using System.Collections.Generic;

using UnityEngine;

public partial class gameSystem{
	/// <summary>
	/// Rows are indexed by the place number in scr_hensu[0x12B]. Each row holds (stop area, zoom
	/// limit) pairs, which map_zoom_limit_chk scans.
	/// </summary>
	private short[][] map_zoom_limit_tbl;


	// number of values of each option (opt_dat_idx_nor): volumes 0..100, text speed 3 (2 shows a
	// page at once, 23.cs), pad layout 5, data sending 2, difficulty 3 (0 normal, 2 hard); option 3
	// has no value
	private sbyte[] opt_idx_cnt = { 101, 101, 3, 1, 5, 2, 3 };

	//--------------------
	// [vehicle 0-3, world]: the scr_flg index of the vehicle's ride flag, -1 = no such vehicle.
	// Row 0 is the world-map button (sftKeyChg2 5); town B's sage sets flag 1850.
	private short[,] world_ride_map_flg_idx_tbl = { { 1850 }, { -1 }, { -1 }, { -1 } };
	/// <summary>
	/// Column is the world. Rows mode*2+pos_mode (pos_mode 0 or 1) hold scr_hensu indices, and rows
	/// 6+mode hold scr_flg indices. A value of -1 means there is no entry.
	/// </summary>
	private short[,] world_ride_pos_idx_tbl;
	// draw_title_init picks 3 of each; nothing draws the stored values
	private short[] title_bg_y_tbl = { 0, 0, 0, 0 };
	private int[] title_bg_spd_tbl = { 0, 0, 0 };
	/// <summary>
	/// For each prologue mode, the first value of every entry is an image id passed to
	/// image_ptn_set_name_png. Entries whose id is -1 are skipped.
	/// </summary>
	private int[][][] prologue_img_tbl;
	/// <summary>
	/// Indexed by bust-up character: [0],[1] are the face offset and [2],[3] are the mouth offset,
	/// both relative to the base pattern's position.
	/// </summary>
	private short[][] face_pos_tbl;
	/// <summary>
	/// Offsets added to a bust-up base pattern. Faces use face_type-1, mouths use 18+mouth_type-1,
	/// and faces with tere_type set use 36+face_type.
	/// </summary>
	private short[] face_ptn_ofs_tbl;
	// towns (places, map_bit_tbl rows) of each world that the warp list offers
	private int[][] mini_map_town_point = { new int[] { 0, 1 } };

	// map files of each place (gctrl_map_idx_get): 0 parts, 1 enemy groups, 2 and 5 extra layers,
	// 3 scroll-stop areas, 4 warps, 7 heights ("" = none)
	private string[][] map_ptn_file_tbl = {
		new string[] { "map_000_ptn", "map_000_emy", "", "map_000_stop", "map_000_worp", "", "", "map_000_hgt" },
		new string[] { "map_001_ptn", "", "", "map_001_stop", "map_001_worp", "", "", "map_001_hgt" },
		new string[] { "map_002_ptn", "", "", "map_002_stop", "map_002_worp", "", "", "map_002_hgt" },
		new string[] { "map_003_ptn", "", "", "map_003_stop", "map_003_worp", "", "", "map_003_hgt" }
	};

	/// <summary>
	/// move_spd_up_chk assigns this back to nuru_chk_tbl when the speed-up state ends.
	/// </summary>
	private short[][][] nuru_chk_tbl_base;

	
	/// <summary>
	/// Town names used in Japanese mode, indexed by the town numbers listed in mini_map_town_point.
	/// </summary>
	private static readonly string[] mini_map_str = new string[]{
		"加工屋", 
		"からむ", 
		"ロマリア", 
		"シャンパーニ", 
		"新街はんじょー", 
		"灯台", 
		"エンゼルロッド", 
		"キングベビー", 
		"シーマシロ", 
		"ノアニール",
		"ｴﾙﾌの隠れ里", 
		"石炭鉱山",
		"呪われた街", 
		"プチトマト", 
		"モーブ", 
		"ランダの村",
		"さまようよろい", 
		"タリスの町", 
		"エリカのいえ", 
		"石版メダル",
		"拳鍵溶接", 
		"ロケの村", 
		"あつプゥ", 
		"カンダタ", 
		"無敵の鎧", 
		"下水道", 
		"バハラタ",
		"メルキド", 
		"レイアムランド", 
		"セルフ面接", 
		"闘技場", 
		"アリアハン", 
		"ひんやり箱",
		"ポカパマズ", 
		"ダーマ神殿", 
		"ドムドーラ", 
		"癒しの村",
		"サージ城", 
		"ウリハ城", 
		"カタリナ", 
		"エジンベア", 
		"セイレーンTV",
		"城下町", 
		"ムオル", 
		"天空城", 
		"ギンバリー", 
		"クリス面接", 
		"宿屋", 
		"ちかしつ", 
		"モンストルーム", 
		"ミルニウム",
		"べんぎょー部屋", 
		"大きな謎崖", 
		"病院", 
		"冒険の進み方なぞ", 
		"UFO", 
		"アレハンブロ",
		"NPC", 
		"洗い物", 
		"バトルマスター", 
		"何もない", 
		"意図しないザキ",
		"タレント地蔵", 
		"倉めぐり", 
		"あっぷるしゃんぷる", 
		"オーネの家", 
		"宿屋女クリア", 
		"山賊のアジト",
		"レーベの村", 
		"レーベの老人", 
		"酒場の老人", 
		"（生存確認）",
		"グリンラッド", 
		"ルプガナ", 
		"水門", 
		"天空への洞窟", 
		"マジックフラワー",
		"ありがたなみだ", 
		"たいら隠し通路", 
		"アマイトーのいえ", 
		"病室", 
		"黄金の像", 
		"リムルダールの滝", 
		"ラダトーム城",
		"呼び出しケース", 
		"タンスの洞窟", 
		"家：シド", 
		"王墓", 
		"ポプ面接", 
		"剣の館", 
		"ローラの門", 
		"バラモス城", 
		"武画屋", 
		"ネクロゴンド", 
		"旧ラダトーム", 
		"ウロウロくん", 
		"はぐれメタルリベレーション",
		"食堂（情報屋）", 
		"リーチの洞窟", 
		"ベラヌール", 
		"デルコンダル", 
		"城跡",
		"スーの王国", 
		"水上都市ポルトガ", 
		"オリビア岬", 
		"海底洞窟", 
		"墓守の塔", 
		"ルイーダの酒場", 
		"西の祠","世界最高のアトラクション"
		};
	/// <summary>
	/// Town names used in English mode, indexed the same way as mini_map_str; warp_list_make
	/// chooses between the two lists by the japan flag.
	/// </summary>
	private static readonly string[] e_mini_map_str = new string[]{
		"CityA", 
		"CityB", 
		"CityC", 
		"CityD", 
		"CityE", 
		"CityF", 
		"CityG", 
		"CityH", 
		"CityI", 
		"CityJ",
		"CityK", 
		"CityL",
		"CityM", 
		"CityN", 
		"CityO", 
		"CityP",
		"CityQ", 
		"CityR", 
		"CityS", 
		"CityT",
		"CityU", 
		"CityV", 
		"CityW", 
		"CityX", 
		"CityY", 
		"CityZ", 
		"Cityaa",
		"Citybb", 
		"Citycc", 
		"Citydd", 
		"Cityee", 
		"Cityff", 
		"Citygg",
		"Cityhh", 
		"Cityii", 
		"Cityjj", 
		"Citykk",
		"Cityll", 
		"Cityll", 
		"Citymm", 
		"Citynn", 
		"Cityoo",
		"Citypp", 
		"Cityqq", 
		"Cityrr", 
		"Citysss", 
		"Cityttt",
		"Cityuuu", 
		"Cityvvv", 
		"Cityww", 
		"Cityxxx", 
		"Cityyyy", 
		"Cityzzz", 
		"Cityab", 
		"Citytb", 
		"Citydb", 
		"Citywb",
		"Citysb", 
		"Citymb", 
		"Cityab2", 
		"Cityyb", 
		"Cityabc", 
		"Citywba",
		"Citywba1", 
		"Cityaaaa", 
		"Cityaaaaa", 
		"Citybbsa", 
		"Citycc2d", 
		"Citydde", 
		"Cityeee",
		"Cityffs", 
		"Cityggg", 
		"Cityhh3", 
		"Cityjjk", 
		"Citykkk",
		"Cityllm", 
		"Cityllll", 
		"Citymj", 
		"Citynmm", 
		"Cityoq",
		"Citypt", 
		"Cityqgg", 
		"Cityrh3", 
		"Citysss","Cityttt","Cityuuu","Cityvvv","Cityww"
		};


	/// <summary>
	/// Gets the pt.
	/// </summary>
	/// <returns>The pt.</returns>
	/// <param name="app">App.</param>
	/// <param name="chr">Chr.</param>
	private short get_ply_ptn(GameLib app, int chr)
	{
		// The pattern is the base constant offset by the character number; for example, chr 2
		// gives KEY_DIR_ANA_ALL2 + 2.
		short ptn = (short)(KEY_DIR_ANA_ALL2 + chr);
		return (ptn);
	}
	/// <summary>
	/// Items the icon ptn_get.
	/// </summary>
	/// <returns>The icon ptn_get.</returns>
	/// <param name="item_no">Item no.</param>
	private int item_icon_ptn_get(GameLib app, int item_no){
		// Passes the lookup to get_item_icon, so item numbers outside every range come back as -1.
		int ptn = get_item_icon(item_no);		// アイテム画像
		return ptn;
	}
	/// <summary>
	/// Draws the title_init.
	/// </summary>
	/// <param name="app">App.</param>
	private void draw_title_init(GameLib app){
		int i, j;
		// Candidate starting x positions for the title backgrounds; one is chosen at random for
		// each background.
		int[] x_pos = new int[] { 200, 400, 600, 800};
		long srnd_x, srnd_y, srnd_z, srnd_w;
		DateTime dt = DateTime.Now;
		app.title_bg_cnt = 0;
		app.title_bg_cnt2 = 0;
		app.title_bg_add = 0x7fff;
		for (i = 0; i < 10; i++) {
			app.title_bg_use[i] = 0;
		}
		// Saves the shared random generator state so the draws below can be undone at the end.
		srnd_x = app.srnd_x[0];
		srnd_y = app.srnd_y[0];
		srnd_z = app.srnd_z[0];
		srnd_w = app.srnd_w[0];
		// Steps the generator 0 to 99 times based on the clock's milliseconds, so each visit to
		// the title picks differently. At 437 ms, for example, it steps 37 times.
		j = dt.Millisecond % 100;
		for (i = 0; i < j; i++) {
			srnd(app);
		}
		// Sets up three of the ten background slots. The x position is kept scaled by 0xFFFF: if i
		// is 1 and 400 is picked, x is (400 + KEY_DIR_16) * 0xFFFF.
		for (i = 0; i < 3; i++) {
			app.title_bg_use[i] = 1;
			app.title_bg_x[i] = (x_pos[srnd(app) % 4] + i * KEY_DIR_16) * 0xFFFF;
			app.title_bg_y[i] = title_bg_y_tbl[srnd(app) % 4];
			app.title_bg_spd[i] = title_bg_spd_tbl[srnd(app) % 3];
		}
		// Restoring the saved state leaves the random sequence after the title exactly as it was
		// before these draws.
		app.srnd_x[0] = srnd_x;
		app.srnd_y[0] = srnd_y;
		app.srnd_z[0] = srnd_z;
		app.srnd_w[0] = srnd_w;
	}

	/// <summary>
	/// Draws the title.
	/// </summary>
	/// <param name="app">App.</param>
	private void draw_title(GameLib app){
		int column, ptn_max, ly;
		int tmp_offset_y;

		tmp_offset_y = KEY_DIR_MENU;

		// Clipping is switched off only while the full-screen background is drawn, then switched
		// back on for the logo.
		clip_enable_flg = false;

		// The scale factors stretch image 2 to 720 by 1136, whatever its pixel size, starting at
		// -40,-88.
		SprReqSubF(shared_data.all_img[2], -40, -88, -1, -1, -1, -1, 0, 0, 720f / Iget_image_width(2),1136f / Iget_image_height(2) , 0, -1, 0, 100, 100);

		clip_enable_flg = true;
		// While logo_cnt is not -1 the logo fades in strip by strip; once it is -1 the logo is
		// drawn as one pattern.
		if (app.logo_cnt != -1) {
			// all_ptn[2444 + 0..3] give the logo's source x, source y, width and height.
			ptn_max = 2444;
			app.logo_cnt++;
			int next_ptn = 0;
			// The logo is cut into 10-pixel columns, rounded up: a width of 95 gives 10 strips.
			for (int i = 0; i < ((app.all_ptn[ptn_max + 2] + 9) / 10); i++) {
				// Strip i starts i frames late, and its alpha (logo_cnt - i) * 2 rises by 2 per
				// frame, passing 100 after 51 frames.
				if (app.logo_cnt > i) {
					ly = ((app.logo_cnt - i) * 2);
					if (ly > 100) {
						// Once strip i is opaque it stops being drawn alone; next_ptn counts the
						// opaque strips from the left. When they cover the whole width, logo_cnt
						// becomes -1 and the fade ends.
						next_ptn = i + 1;
						if (next_ptn * 10 >= app.all_ptn[ptn_max + 2])
						{
							app.logo_cnt = -1;
						}
					}
					else {
						column = 10;
						// The last strip is clipped to the remaining width: with a width of 95,
						// strip 9 is 5 pixels wide.
						if ((i*10+column) > app.all_ptn[ptn_max + 2]) {
							column = app.all_ptn[ptn_max + 2] - (i * 10);
						}
						SprReqSub(
							shared_data.all_img[app.all_idx[611]], 
							320 - (app.all_ptn[ptn_max + 2] / 2) + (i * 10),
							-screen_ofy + tmp_offset_y,
							app.all_ptn[ptn_max + 0] + (i * 10),
							app.all_ptn[ptn_max + 1],
							column,
							app.all_ptn[ptn_max + 3],
							0,
							0,
							100,
							100,
							0,
							-1,
							0,
							ly,
							100);
					}
				}
			}
			// All strips that are already opaque are drawn together in one call, next_ptn*10
			// pixels wide, at full alpha.
			if (next_ptn > 0) {
				SprReqSub(
					shared_data.all_img[app.all_idx[611]], 
					320 - (app.all_ptn[ptn_max + 2] / 2),
					-screen_ofy + tmp_offset_y,
					app.all_ptn[ptn_max + 0],
					app.all_ptn[ptn_max + 1],
					next_ptn * 10,
					app.all_ptn[ptn_max + 3],
					0,
					0,
					100,
					100,
					0,
					-1,
					0,
					100,
					100);
			}

		}
		else {
			// Fade finished: the whole logo pattern is drawn centred on x 320.
			draw_ptn(app, 611, 320 - (get_ptn_width(app, 611) / 2), -screen_ofy + tmp_offset_y);

		}

		// Image 3 is centred at the bottom, following the screen's vertical offset.
		_drawImageNum(app, 3, (320 - Iget_image_width(3) / 2), 812 + screen_ofy);
	}
	/// <summary>
	/// Gs the save.
	/// </summary>
	/// <returns>The save.</returns>
	/// <param name="app">App.</param>
	/// <param name="timew">Timew.</param>
	/// <param name="save_no">Save no.</param>
	private int game_save(GameLib app, long timew, int save_no){
		int i, idx, result;
		// 40000 bytes is the 7000 flag bytes plus 16500 variables at two bytes each.
		int cnt = 40000;
		int buck = 1;
		int save_limit = 3;
		int[] idx_order = new int[]{
     0,  5};

		// Slots 0 to 3 map to index 0 to 3, and slot 4 and up skip to 5: save_no 4 gives index 5
		// and data index 7. Slot 3 (save_limit) takes the special paths below.
		if (save_no <= save_limit) {
			idx = idx_order[0] + save_no;
		} else {
			idx = idx_order[1] + (save_no - save_limit - 1);
		}
		app.startGameTime = currentTimeMillis();
		// The 64-bit time value is stored as four 16-bit words. It is then turned into hours and
		// leftover seconds: 7,384,000 ms becomes 7384 s, so 284 gets 2 and 285 gets 184.
		app.scr_hensu[280] = (short)(timew & 0xffff);
		app.scr_hensu[281] = (short)(timew >> 16 & 0xffff);
		app.scr_hensu[282] = (short)(timew >> 32 & 0xffff);
		app.scr_hensu[283] = (short)(timew >> 48 & 0xffff);
		timew /= 1000;
		app.scr_hensu[284] = (short)(timew / 3600);
		timew %= 3600;
		app.scr_hensu[285] = (short)(timew);

		sp_chr_save(app, app.scr_hensu[299], app.scr_hensu[300]);

		// The floor-damage position and pattern are recorded only while one is active (ptn not
		// -1).
		if (app.yuka_dam_ptn != -1) {
			app.scr_hensu[0x43B] = (short)app.yuka_dam_posx;
			app.scr_hensu[0x43C] = (short)app.yuka_dam_posy;
			app.scr_hensu[0x43A] = (short)app.yuka_dam_ptn;
		}

		// Every slot except slot 3 records the current quest number.
		if (save_no != save_limit) {
			//現在のクエストフラグ番号格納
			app.scr_hensu[0x2FD] = get_now_quest(app, app.scr_flg, 0);
		}

		// The copies into mem_* are taken before the slot-3 position fields are written, so those
		// three values are copied into mem_hensu separately below.
		for (i = 0; i < 7000; i++) {
			app.mem_flg[i] = app.scr_flg[i];
		}
		for (i = 0; i < 16500; i++) {
			app.mem_hensu[i] = app.scr_hensu[i];
		}
		// For slot 3, the player's current object position and facing go into the save unless
		// clr_save_flg is set. Other slots pass the stored position on to q_save.
		if (save_no == save_limit) {
			if (app.clr_save_flg == 0) {
				app.scr_hensu[0x126] = app.gchr_object_x[app.plyIdx];
				app.scr_hensu[0x127] = app.gchr_object_y[app.plyIdx];
				app.scr_hensu[0x456] = app.gchr_muki[app.plyIdx];
				app.mem_hensu[0x126] = app.scr_hensu[0x126];
				app.mem_hensu[0x127] = app.scr_hensu[0x127];
				app.mem_hensu[0x456] = app.scr_hensu[0x456];
			}
		} else {
			q_save(app, app.scr_hensu[0x126], app.scr_hensu[0x127], app.scr_hensu[0x456]);
		}

		// Packs the flags into bytes 0 to 6999 and the variables from byte 7000 on. It is written
		// to data index 2 + idx, the same layout game_load unpacks.
		data_move_byte2byte(app.any_buff, app.scr_flg, 0, 0, 7000);
		data_move_short2byte(app.any_buff, app.scr_hensu, 7000, 0, 16500);
		result = data_idx_save(app, app.any_buff, 2 + idx, 0, cnt);
		// For regular slots, sys_save[4] records the slot last used, with slots 4 and up stored
		// one lower to close the gap at slot 3 (save_no 5 is stored as 4). The system block and
		// kakin_hensu are saved afterwards.
		if (save_no < save_limit || save_no > save_limit) {
			if (save_no < save_limit) {
                app.sys_save[0x04] = (sbyte)save_no;
			} else {
                app.sys_save[0x04] = (sbyte)(save_no - 1);
			}
			data_idx_save(app, app.sys_save, 0, 0, 256);
			data_idx_save_short(app, app.kakin_hensu, 6, 0, app.kakin_hensu.Length);

			// A pending point change is flushed only after a regular save, and the flag is cleared
			// first.
			if (kakin_point_henkou) {
				kakin_point_henkou = false;
				kakin_point_update(app);
			}
		} else if (save_no == save_limit && result > 0) {
			app.sys_save[0x11] = 1;
			data_idx_save(app, app.sys_save, 0, 0, 256);
		}
		// Any negative result is reported as -1.
		if (result < 0 || buck < 0) {
			result = -1;
		}
		return result;
	}
	/// <summary>
	/// Gs the load.
	/// </summary>
	/// <param name="app">App.</param>
	/// <param name="load_no">Load no.</param>
	private void game_load(GameLib app, int load_no){
		int idx, i;
		int save_limit = 3;
		int[] idx_order = new int[] {
			0, 5};

		// Uses the same slot-to-index mapping as game_save.
		if (load_no <= save_limit) {
			idx = idx_order[0] + load_no;
		} else {
			idx = idx_order[1] + (load_no - save_limit - 1);
		}
		// Clears the live and mem arrays first, so no part of the previous game remains in fields
		// that the read does not fill.
		for(i=0;i<7000;i++){
			app.mem_flg[i] = app.scr_flg[i] = 0;
		}
		for(i=0;i<16500;i++){
			app.mem_hensu[i] = app.scr_hensu[i] = 0;
		}
		data_idx_load(app, app.any_buff, 2 + idx, 40000);
		data_move_byte2byte(app.scr_flg, app.any_buff, 0, 0, 7000);
		// Unpacks in the order game_save packed: 7000 flag bytes, then variables from byte 7000.
		data_move_byte2short(app.scr_hensu, app.any_buff, 0, 7000, 16500);

		status_illegal_chk(app);

		//必要チケット枚数のセット
		item_dat_set2(app, 0x1AA, GetTicket(app));

		// scr_flg[0x1D] becomes 1 or 0 to match whether shared_data.crack_flg is set, overwriting
		// the loaded value.
		if (shared_data.crack_flg == 0) {
			app.scr_flg[0x1D] = 0;
		} else {
			app.scr_flg[0x1D] = 1;
		}

		// scr_flg[185] is 2 when crack_flg is set, 1 when sys_save[0x20] is set, and 0 otherwise.
		// Variable 59 always restarts at 0.
		app.scr_hensu[59] = 0;
		app.scr_flg[185] = 0;
		if (shared_data.crack_flg != 0) {
			app.scr_flg[185] = 2;
		} else if (app.sys_save[0x20] != 0) {
			app.scr_flg[185] = 1;
		}
		// Regular slots go to load_set(false). Slot 3 first copies the loaded state into mem_* and
		// then calls load_set(true).
		if (load_no < save_limit || load_no > save_limit) {
			load_set(app, false);
		} else {
			for (i = 0; i < 7000; i++) {
				app.mem_flg[i] = app.scr_flg[i];
			}
			for (i = 0; i < 16500; i++) {
				app.mem_hensu[i] = app.scr_hensu[i];
			}
			load_set(app, true);
		}
		game_q_save_flg = 1;
		app.bk_layer_zoom = 0f;
		app.game_load_flg = 1;
		trophy_data_chk(app, -1);
		monster_zukan_ctrl_all_init();
		story_notify_init(app);
		exp_event_req_flg = 0;
	}
	/// <summary>
	/// Quick_saves the chk.
	/// </summary>
	/// <returns>The chk.</returns>
	/// <param name="app">App.</param>
	private int quick_save_chk(GameLib app){
		int result = 0;
		// 5 is 2 + 3, the data index game_save uses for save_no 3. The result is 1 if that file
		// exists, otherwise 0.
		string path = mem_path + string.Format("savedata{0}", 5);
		if (System.IO.File.Exists(path)) {
			result = 1;
		}
		return (result);
	}
	/// <summary>
	/// Cock_halves the wait_init.
	/// </summary>
	/// <param name="app">App.</param>
	private void cock_half_wait_init(GameLib app) {
		// Any active analog touch, key direction or move key sets the wait to 0. Otherwise a wait
		// of 20 starts, with alpha at 100.
		if (sys_ana_touch_set_flg != 0 || shared_data.key_deg != -1 || icade_move_key_on()) {
			app.cock_half_wait = 0;
		}
		else {
			app.cock_half_wait = 20;
			app.cock_draw_alpha = 100;
		}
	}

	/// <summary>
	/// Maps the data read.
	/// </summary>
	/// <returns>The data read.</returns>
	/// <param name="app">App.</param>
	/// <param name="type">Type.</param>
	/// <param name="idx">Index.</param>
	/// <param name="data">Data.</param>
	private int map_data_read(GameLib app, int type, int idx, sbyte[] data) {
		int result = -1;
		// type picks the column of map_ptn_file_tbl and idx picks the row. An empty name means the
		// place has no such file and counts as success (1). Otherwise up to 524288 bytes are read
		// into data.
		if (map_ptn_file_tbl[idx][type].Length > 0) {
			result = file_read(map_ptn_file_tbl[idx][type], data, 0, 524288);
		}
		else {
			result = 1;
		}
		return (result);
	}

	/// <summary>
	/// Maps the zoom limit_chk.
	/// </summary>
	/// <returns>The zoom limit_chk.</returns>
	/// <param name="app">App.</param>
	private int map_zoom_limit_chk(GameLib app) {
		int i;
		// The limit defaults to 10, and place 0 always gets it. For a row {3, 6, 7, 8}, stop area
		// 7 gives 8 and stop area 5 gives 10.
		int limit = 10;
		int wln;
		if (app.scr_hensu[0x12B] > 0) {
			wln = map_stop_area_chk(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx]);
			for (i = 0; i < map_zoom_limit_tbl[app.scr_hensu[0x12B]].Length; i += 2) {
				if (map_zoom_limit_tbl[app.scr_hensu[0x12B]][i] == wln) {
					limit = map_zoom_limit_tbl[app.scr_hensu[0x12B]][i + 1];
					break;
				}
			}
		}
		return (limit);
	}


	/// <summary>
	/// Pad_chg_draw.
	/// </summary>
	/// <param name="app">App.</param>
	/// <param name="alpha">Alpha.</param>
	private void pad_chg_draw(GameLib app, int alpha) {
		int zx = 0x64, w, h;
		int xpos_ofs, ypos_ofs;

		xpos_ofs = 0;
		ypos_ofs = 0;
		// Indexed by the pad layout number sys_save[0x1C], 0 to 4, which pad_chg_chk wraps at
		// opt_idx_cnt[4] = 5.
		int[] ptn_order = new int[]{
      0x1E0, 0x215, 0x216, 0x217, 0x218,
    };
		int x = 0x0C;
		int y = 0x1d2;
		if (app.key_pad_chg_draw != 0 && app.menu_open_flg > 0) {
			// With sys_save[0x94] set, the button moves from x 12 to x 534.
			if (app.sys_save[0x94] != 0) {
				x += 0x20A;
			}
			// While the post-change wait runs, the icon is drawn at normal size and no touch
			// region is registered.
			if (app.pad_chg_wait > 0) {
				window_draw(app, x, y, 0x42, 0x44, 0x04, 0x01, alpha);
				draw_ptn_sub2(app, ptn_order[app.sys_save[0x1C]], x + 8, y + 8, 100, 100, 0, (alpha), 100, 0, 0, 0, 0, 0, 0);
			} else {
				int ptn = ptn_order[app.sys_save[0x1C]];
				// While key 0x23 is held, the icon is drawn at 120% and moved by half the growth
				// of half its size: a width of 100 gives w 50 and an x offset of (50 - 60) / 2 =
				// -5.
				if ((app.joy & key_idx_flg_tbl[0x23]) != 0) {
					zx = 0x78;
					w = get_ptn_width(app, ptn) / 2;
					h = get_ptn_height(app, ptn) / 2;
					xpos_ofs = (w - (w * zx / 100)) / 2;
					ypos_ofs = (h - (h * zx / 100)) / 2;
				}
				window_draw(app, x + xpos_ofs, y + ypos_ofs, (0x42 * zx / 100), (0x44 * zx / 100), 0x04, 0x01, (alpha));
				draw_ptn_sub2(app, ptn, x + 8 + xpos_ofs, y + 8 + ypos_ofs, zx, zx, 0, (alpha), 100, 0, 0, 0, 0, 0, 0);
				// The touch region for key 0x23 is registered again on every frame in which the
				// button is drawn.
				sys_key_req(0x23, x - 14, y - 5, 94, 78, 1, 2);
			}
		}
	}

	//------------------------------------------------------------------------------
	/**
	* @brief	入力パッドの配置を変更するかのチェック
	* @param	app  ゲーム管理構造体へのポインタ
	* @return	無し
	* @note
	*/
	//------------------------------------------------------------------------------
	private void pad_chg_chk(GameLib app) {
		// The layout changes only with no pending move target, menu state 2, sys_save[0x1F] clear,
		// no wait running and the key pressed.
		if (app.key_pad_chg_draw != 0 && app.pad_chg_wait == 0 && app.ply_next_pos_x == -1 && app.ply_next_pos_y == -1 && 
			app.menu_open_flg == 2 && app.sys_save[0x1F] == 0 && (app.joy & _KEY_DIR_21) != 0) {
			snd_req_sub(app, 0x17, 1);
			ply_next_pos_init(app);
			GSYS.route_ctrl_init(1);
			zoom_tx = zoom_ty = -1;
			// The layout number advances and wraps at 5, so layout 4 goes to 0. A wait of 5 is
			// then started, during which no further change is accepted.
			app.sys_save[0x1C]++;
			if (app.sys_save[0x1C] >= opt_idx_cnt[4]) {
				app.sys_save[0x1C] = 0;
			}
			app.pad_chg_wait = 5;
		}
	}

	/// <summary>
	/// Hp_auto_heals the specified app.
	/// </summary>
	/// <returns>The auto_heal.</returns>
	/// <param name="app">App.</param>
	private int hp_auto_heal(GameLib app) {
		// Returns 1 when no member is missing HP, and 2 when HP is missing but no member qualifies
		// to cast. Returns 0 when the members above 0 HP are restored in full, and 3 when every
		// caster ran out of SP first.
		int k, kk, l, m, n, o, p, q, qq;
		int na_btl_idx;
		int result = 3;
		int idx;
		int lp_cnt = 0;
		int tmp;
		// Casters from row 0 heal one chosen member; casters from row 1 heal every party slot.
		// Within a row, the entry listed earlier wins if a member knows several.
		int[][] skill_list = new int[][]{
     new int[]{0x10, 0x19, 0x33, 999, 999},
     new int[]{0x11, 0x12, 0x1a, 0x1b, 0x34, 0x35, 0x90, 0x91, 0x92, 0x96, 0x97, 0x98, 0x165, 0x166, 0x167, 0x16B, 0x16C, 0x16D, 0x171, 0x172, 0x173 }, 
		};
		// Indexed [character, row, field]: field 0 is the SP cost, 1 the heal amount and 2 the
		// skill id. All three are -1 when the member knows nothing from that row.
		int[,,] skill_list_gijyutu = new int [6,2,3];
		int cnt_a = 0;
		int cnt_b = 0;
		int[] party_a = new int[6];
		int[] party_b = new int[6];

		// Makes at most two passes, stopping once nobody is missing HP or at least one caster is
		// found.
		for (p = 0; p < 2; p++) {
			lp_cnt = 0;
			cnt_a = 0;
			cnt_b = 0;
			for (k = 0; k < 6; k++) {
				// Each party slot holds a character number, or -1 when the slot is empty.
				l = app.scr_hensu[0x10D + k];
				if (l == -1) {
					continue;
				}
				// Fills have_item_list with this character's usable skills before it is searched
				// for the row's entries.
				use_skill_list_set(app, KEY_DIR_9, l, (0));
				for (n = 0; n < skill_list.Length; n++) {
					for (m = 0; m < skill_list[n].Length; m++) {
						for (kk = 0; kk < app.have_item_list_max; kk++) {
							o = app.have_item_list[kk];
							if (skill_list[n][m] == o) {
								skill_list_gijyutu[l , n , 0] = ace_shouhi_sp_get(app, k, skill_data_tbl[o][0], o);
								na_btl_idx = btl_narabi_idx_get(app, l);
								skill_list_gijyutu[l, n, 1] = heel_hp_damage_get(app, app.scr_hensu[0x1F2+l]+app.scr_hensu[0x24A+l]+app.scr_hensu[0x3C0+l], o, na_btl_idx);
								skill_list_gijyutu[l, n, 2] = o;
								break;
							}
						}
						if (kk < app.have_item_list_max) {
							break;
						}
					}
					// Reaching the end of the row means none of its skills were found.
					if (m >= skill_list[n].Length) {
						skill_list_gijyutu[l , n , 0] = -1;
						skill_list_gijyutu[l , n , 1] = -1;
						skill_list_gijyutu[l , n , 2] = -1;
					}
				}

				// A caster needs HP above 0 and none of the tested status bits. Row 0 is preferred
				// when the member has enough SP for it; each member joins at most one list.
				if (sint_get2(app, app.scr_hensu, 394 + l, 1115 + l) > 0 && (app.scr_hensu[1040+l] & 33792) == 0) {
					if (skill_list_gijyutu[l , 0 , 0] >= 0 && get_chr_sp(app, l) >= skill_list_gijyutu[l , 0 , 0]) {
						party_a[cnt_a] = l;
						cnt_a++;
					}
					else if (skill_list_gijyutu[l , 1 , 0] >= 0 && get_chr_sp(app, l) >= skill_list_gijyutu[l , 1 , 0]) {
						party_b[cnt_b] = l;
						cnt_b++;
					}
				}

				// Adds max HP (parameter 8) minus current HP for every filled slot.
				lp_cnt += chr_para_get(app, l, 8) - sint_get2(app, app.scr_hensu, 394 + l, 1115 + l);
			}
			//０になるかそもそもHP全回復なら終了
			if (lp_cnt == 0 || cnt_a > 0 || cnt_b > 0) {
				break;
			}
		}
		if (lp_cnt == 0) {
			return 1;
		}
		else if (cnt_a == 0 && cnt_b == 0) {
			return 2;
		}

		//Hp割合によってソート
		n = 0;
		float hpa, hpb;
		// Bubble sort of party_a by heal per SP point, highest first: heal 30 for cost 3 (10)
		// comes ahead of heal 40 for cost 8 (5).
		for (k = 0; k < cnt_a - 1; k++) {
			for (o = cnt_a - 1; o > k; o--) {
				hpa = (float)skill_list_gijyutu[party_a[o] ,0 , 1] / (float)skill_list_gijyutu[party_a[o] ,0 , 0];
				hpb = (float)skill_list_gijyutu[party_a[o - 1] ,0 , 1] / (float)skill_list_gijyutu[party_a[o - 1] ,0 , 0];
				if (hpb < hpa) {
					l = party_a[o];
					party_a[o] = party_a[o - 1];
					party_a[o - 1] = l;
				}
			}
		}
		// party_b is sorted the other way, lowest heal per SP point first.
		for (k = 0; k < cnt_b - 1; k++) {
			for (o = cnt_b - 1; o > k; o--) {
				hpa = (float)skill_list_gijyutu[party_b[o] ,1 , 1] / (float)skill_list_gijyutu[party_b[o] ,1 , 0];
				hpb = (float)skill_list_gijyutu[party_b[o - 1] ,1 , 1] / (float)skill_list_gijyutu[party_b[o - 1] ,1 , 0];
				if (hpa < hpb) {
					l = party_b[o];
					party_b[o] = party_b[o - 1];
					party_b[o - 1] = l;
				}
			}
		}
		//回復呪文
		idx = 0;
		// Each loop makes one cast by party_a[idx], or by party_b[idx] once party_a is empty.
		do {
			tmp = 0;
			na_btl_idx = -1;
			// Missing HP of the members above 0 HP is recounted before every cast. The first of
			// them still missing HP is the row-0 target.
			for (k = 0; k < 6; k++) {
				l = app.scr_hensu[0x10D + k];
				if (l == -1 || sint_get2(app, app.scr_hensu, 394 + l, 1115 + l) <= 0) {
					continue;
				}
				o = chr_para_get(app, l, 8) - sint_get2(app, app.scr_hensu, 394 + l, 1115 + l);
				tmp += o;
				if (o != 0 && na_btl_idx < 0) {
					na_btl_idx = l;
				}
			}
			//全回復対象無しならやめ
			if (tmp == 0) {
				result = 0;
				break;
			}
			n = 0;
			l = -1;
			m = 0;
			qq = 0;
			if (cnt_a > 0) {
				l = party_a[idx];
				m = skill_list_gijyutu[l , 0 , 0];
				n = skill_list_gijyutu[l , 0 , 1];
				qq = skill_list_gijyutu[l , 0 , 2];
			}
			else if (cnt_b > 0) {
				l = party_b[idx];
				m = skill_list_gijyutu[l , 1 , 0];
				n = skill_list_gijyutu[l , 1 , 1];
				qq = skill_list_gijyutu[l , 1 , 2];
			}
			// A row-0 cast touches only the party slot of the first living member missing HP. A
			// row-1 cast goes over slots 0 to player_num-1.
			if (n > 0) {
				o = 0;
				if (cnt_a > 0) {
					tmp = get_party_idx(app, na_btl_idx);
					o = tmp + 1; 
				}
				else if (cnt_b > 0) {
					tmp = 0; 
					o = player_num_get(app); 
				}
				for (kk = tmp; kk < o; kk++) {
					k = app.scr_hensu[0x10D + kk];
					if (sint_get2(app, app.scr_hensu, 394 + k, 1115 + k) > 0) {
						q = chr_para_get(app, k, 8);
						// Max HP is capped at 99999, and healed HP is clamped to that cap: HP 95
						// of 100 healed by 30 ends at 100.
						if (q > 99999) {
							q = 99999;
						}
						if (sint_get2(app, app.scr_hensu, 394 + k, 1115 + k) < q) {
							sint_add2(app, app.scr_hensu, 394 + k, 1115 + k, n);
							if (sint_get2(app, app.scr_hensu, 394 + k, 1115 + k) > q) {
								sint_set2(app, app.scr_hensu, 394 + k, 1115 + k, q);
							}
						}
					}
				}
				// Every cast bumps counter 0x44D, spends the SP and adds skill experience.
				Update_Counter(app, 0x44D, 1);
				add_chr_sp(app, l, -m);
				bskill_exp_add(app, btl_narabi_idx_get(app, l), qq);
				//「スペ」「アイテム」が足りなく成ったら消す
				if (get_chr_sp(app, l) < m) {
					if (cnt_a > 0) {
						for (k = idx; k < (cnt_a - 1); k++) {
							party_a[k] = party_a[k + 1];
						}
						cnt_a--;
						if (cnt_a == 0) {
							idx = -1;
						}
					}
					else if (cnt_b > 0) {
						for (k = idx; k < (cnt_b - 1); k++) {
							party_b[k] = party_b[k + 1];
						}
						cnt_b--;
					}
					if (idx >= 0) {
						idx--;
					}
				}
			}
			//増やす
			if (idx >= 0) {
				// Casters take turns in round-robin order, wrapping to the first one at the end of
				// the list.
				idx++;
				if (cnt_a > 0) {
					if (idx >= cnt_a) {
						idx = 0;
					}
				}
				else if (cnt_b > 0) {
					if (idx >= cnt_b) {
						idx = 0;
					}
				}
			}
			else {
				idx = 0;
			}
		} while (cnt_a > 0 || cnt_b > 0);
		return (result);
	}
	/// <summary>
	/// Sets the eat_data.
	/// </summary>
	/// <param name="app">App.</param>
	private void eat_data_init(GameLib app) {
		// Every row is marked -1 and the count reset, so set_eat_data starts appending at row 0.
		for (int i = 0; i < app.eat_keep_data.GetLength(0); i++) {
			app.eat_keep_data[i, 0] = -1;
			app.eat_keep_data[i, 1] = -1;
		}
		app.eat_keep_max = 0;
	}
	/// <summary>
	/// Sets the eat_data.
	/// </summary>
	/// <param name="app">App.</param>
	/// <param name="mode">Mode.</param>
	/// <param name="idx">Index.</param>
	private void set_eat_data(GameLib app, int mode, int idx) {
		// Entries are appended in order; once all rows are used, further entries are dropped.
		if (app.eat_keep_max < app.eat_keep_data.GetLength(0)) {
			app.eat_keep_data[app.eat_keep_max, 0] = mode;
			app.eat_keep_data[app.eat_keep_max, 1] = idx;
			app.eat_keep_max++;
		}
	}
	
	/// <summary>
	/// Texs the fbx_chg_soubi_chk.
	/// </summary>
	/// <returns>The fbx_chg_soubi_chk.</returns>
	/// <param name="item_no">Item no.</param>
	private int tex_fbx_chg_soubi_chk(int item_no) {
		int ret = 0;
		return ret;
	}
	/// <summary>
	/// Gets the item_icon.
	/// </summary>
	/// <returns>The item_icon.</returns>
	/// <param name="item_no">Item no.</param>
	private int get_item_icon(int item_no) {
		int idx;
		int ret = -1;
		// Each row holds {icon, first item, end item (exclusive), alternate icon}. Item 130 falls
		// in 125 to 149 and gets icon 489; items below 0 or from 481 on get -1.
		int[,] item_list_tbl = new int[,]{{ 447,   0, 100, -1 },
										  { 448, 100, 125, -1 }, 
										  { 489, 125, 150, -1 }, 
										  { 490, 150, 175, -1 }, 
										  { 488, 175, 200, -1 },
										  { 449, 200, 300, -1 }, 
										  { 450, 300, 400, -1 }, 
										  { 451, 400, 481, -1 } };
		int[] skill_ptn = new int[] { 74, 70, 71, 73, 72 };
		for (idx = 0; idx < item_list_tbl.GetLength(0); idx++) {
			if (item_no >= item_list_tbl[idx, 1] && item_no < item_list_tbl[idx, 2]) {
				ret = item_list_tbl[idx, 0];
				if (item_list_tbl[idx, 3] != -1 && tex_fbx_chg_soubi_chk(item_no) != 0) {
					ret = item_list_tbl[idx, 3];
				}
				else if (item_list_tbl[idx, 0] == 81) {
					ret = skill_ptn[ace_use_skill_type_tbl[item_no - item_list_tbl[idx, 1]][2] - 5];
				}
				break;
			}
		}
		return ret;
	}
	/// <summary>
	/// Alls the zoku_max_chk.
	/// </summary>
	/// <returns>The zoku_max_chk.</returns>
	/// <param name="app">App.</param>
	/// <param name="chr">Chr.</param>
	private int all_zoku_max_chk(GameLib app, int chr) {
		int idx;
		int ret = 1;
		// The four values sit 8 apart, at scr_hensu[896 + chr], [904 + chr] and so on. The result
		// is 1 only if all four are at least 98, otherwise 0.
		int[] scr_order = new int[] { 896, 904, 912, 920 };
		for (idx = 0; idx < 4; idx++) {
			if (app.scr_hensu[scr_order[idx] + chr] < 98) {
				ret = 0;
				break;
			}
		}
		return ret;
	}
	/// <summary>
	/// Draws the now_load.
	/// </summary>
	/// <param name="app">App.</param>
	/// <param name="time">Time.</param>
	/// <param name="alpha">Alpha.</param>
	private void draw_now_loading(GameLib app, int time, int alpha) {
		if (app.now_loading_type == 0) {
			// The type is picked once while it is 0: wall-clock seconds 0 to 9 give 1, 10 to 19
			// give 2, 20 to 29 give 3, and 35 gives 1 again.
			app.now_loading_type = (byte)(((DateTime.Now.Second / 10) % 3) + 1);
		}
		alpha = 0x64;
		draw_ptn_sub2(
			app, 
			KEY_DIR_17,
			210,
			458,
			100, 
			100, 
			0, 
			alpha,
			100,
			0,
			0,
			0,
			0,
			0,
			0);

		// The second sprite steps through 8 frames, with time % 8 times KEY_DIR_31 as the source
		// offset.
		draw_ptn_sub2(
			app, 
			0x9A,
			240,
			758 + screen_ofy - 60,
			100, 
			100, 
			0, 
			100,
			100,
			0,
			0,
			0,
			0,
			(time % 8) * KEY_DIR_31,
			0);
	}

	/// <summary>
	/// Prologues the img_set.
	/// </summary>
	/// <param name="app">App.</param>
	/// <param name="mode">Mode.</param>
	private void prologue_img_set(GameLib app, int mode) {
		int i;
		int idx;
		idx = 0;
		// Loads up to KEY_DIR_1 images into slots 61 and up. Slots are packed, so skipped -1
		// entries leave no gaps.
		for (i = 0; i < prologue_img_tbl[mode].Length && idx < KEY_DIR_1; i++) {
			if (prologue_img_tbl[mode][i][0] != -1) {
				image_ptn_set_name_png(app, "set1", 61 + idx, null, -1, prologue_img_tbl[mode][i][0], 120);
				idx += 1;
			}
		}
		app.pro_img_pha_idx = 0;
		app.pro_img_idx = -1;
		app.pro_img_old_idx = -1;
	}

	/// <summary>
	/// Prologues the img_clear.
	/// </summary>
	/// <param name="app">App.</param>
	private void prologue_img_clr(GameLib app) {
		// Deletes every slot from 61 to 61 + KEY_DIR_1 - 1, however many were loaded.
		for (int i = 0; i < KEY_DIR_1; i++) {
			image_delete(app, 61 + i);
		}
	}

	/// <summary>
	/// Draws the message bust-up with face and mouth.
	/// </summary>
	/// <param name="app">App.</param>
	/// <param name="x">X.</param>
	/// <param name="y">Y.</param>
	/// <param name="bup_chr">Bust-up character.</param>
	/// <param name="base_ptn">Base ptn.</param>
	/// <param name="face_type">Face type.</param>
	/// <param name="mouth_type">Mouth type.</param>
	/// <param name="tere_type">Tere type.</param>
	/// <param name="bup_cnt">Bust-up count.</param>
	/// <param name="rgb_alpha">Rgb alpha.</param>
	private void msg_bup_draw(GameLib app, int x, int y, int bup_chr, int base_ptn, int face_type, int mouth_type, int tere_type, int bup_cnt, int rgb_alpha) {
		// The base is drawn first, so the face and mouth patterns are drawn on top of it.
		draw_ptn_sub2(app, base_ptn, x, y, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
		int px, py;
		int face_ptn = -1;
		int mouth_ptn = -1;
		// 表情
		if (tere_type != 0) {
			face_ptn = base_ptn + face_ptn_ofs_tbl[36 + face_type];
		}
		else if (face_type > 0) {
			face_ptn = base_ptn + face_ptn_ofs_tbl[face_type - 1];
		}
		if (face_ptn >= 0) {
			px = x + face_pos_tbl[bup_chr][0];
			py = y + face_pos_tbl[bup_chr][1];
			// When the sprite is mirrored, the offset is measured from the right edge: a base
			// width of 200, offset 40 and part width 30 give x + 130.
			if (shared_data.sprite_hanten_flg == 1) {
				px = x + get_ptn_width(app, base_ptn) - face_pos_tbl[bup_chr][0] - get_ptn_width(app, face_ptn);
			}
			draw_ptn_sub2(app, face_ptn, px, py, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
		}
		// 口
		if (mouth_type > 0) {
			mouth_ptn = base_ptn + face_ptn_ofs_tbl[18 + (mouth_type - 1)];
		}
		if (mouth_ptn >= 0) {
			px = x + face_pos_tbl[bup_chr][2];
			py = y + face_pos_tbl[bup_chr][3];
			if (shared_data.sprite_hanten_flg == 1) {
				px = x + get_ptn_width(app, base_ptn) - face_pos_tbl[bup_chr][2] - get_ptn_width(app, mouth_ptn);
			}
			draw_ptn_sub2(app, mouth_ptn, px, py, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
		}
	}

	/// <summary>
	/// Gets the now_world.
	/// </summary>
	/// <returns>The now_world.</returns>
	/// <param name="app">App.</param>
	private int get_now_world(GameLib app) {
		int[] world_ply_tbl = new int[41];
		return (world_ply_tbl[app.scr_hensu[0x12B]]);
	}
	/// <summary>
	/// World_flg_rides the map_get.
	/// </summary>
	/// <returns>The flg_ride map_get.</returns>
	/// <param name="app">App.</param>
	/// <param name="mode">Mode.</param>
	private int world_flg_ride_map_get(GameLib app, int mode) {
		int ret = 0;
		int now_world = get_now_world(app);
		// Only a world of 0 or below is looked up. A row holding -1 makes the getter return 0 and
		// the setter do nothing.
		if (now_world <= 0 && world_ride_map_flg_idx_tbl[mode,now_world] != -1) {
			ret = app.scr_flg[world_ride_map_flg_idx_tbl[mode ,now_world]];
		}
		return ret;
	}
	/// <summary>
	/// World_flg_rides the map_set.
	/// </summary>
	/// <param name="app">App.</param>
	/// <param name="mode">Mode.</param>
	/// <param name="value">Value.</param>
	private void world_flg_ride_map_set(GameLib app, int mode, int value) {
		int now_world = get_now_world(app);
		if (now_world <= 0 && world_ride_map_flg_idx_tbl[mode ,now_world] != -1) {
			app.scr_flg[world_ride_map_flg_idx_tbl[mode,now_world]] = (sbyte)value;
		}
	}

	/// <summary>
	/// World_ride_poss the get.
	/// </summary>
	/// <returns>The ride pos get.</returns>
	/// <param name="app">App.</param>
	/// <param name="mode">Mode.</param>
	/// <param name="pos_mode">Position mode.</param>
	private short world_ride_pos_get(GameLib app, int mode, int pos_mode) {
		short ret = 0;
		int now_world = get_now_world(app);
		if (now_world <= 0) {
			if (pos_mode != 2) {
				// pos_mode 0 and 1 read variables from row mode*2 + pos_mode (mode 1 with pos_mode
				// 1 reads row 3). pos_mode 2 reads a flag from row 6 + mode.
				if (world_ride_pos_idx_tbl[(mode * 2) + pos_mode,now_world] != -1) {
					ret = app.scr_hensu[world_ride_pos_idx_tbl[(mode * 2) + pos_mode,now_world]];
				}
			}
			else if (world_ride_pos_idx_tbl[6 + mode,now_world] != -1) {
				ret = (short)app.scr_flg[world_ride_pos_idx_tbl[6 + mode,now_world]];
			}
		}
		return ret;
	}
	/// <summary>
	/// World_ride_poss the set.
	/// </summary>
	/// <param name="app">App.</param>
	/// <param name="mode">Mode.</param>
	/// <param name="pos_mode">Position mode.</param>
	/// <param name="value">Value.</param>
	private void world_ride_pos_set(GameLib app, int mode, int pos_mode, int value) {
		int now_world = get_now_world(app);
		if(now_world <= 0) {
			if (pos_mode != 2) {
				if (world_ride_pos_idx_tbl[(mode * 2) + pos_mode,now_world] != -1) {
					app.scr_hensu[world_ride_pos_idx_tbl[(mode * 2) + pos_mode,now_world]] = (short)value;
				}
			}
			else if (world_ride_pos_idx_tbl[6 + mode,now_world] != -1) {
				app.scr_flg[world_ride_pos_idx_tbl[6 + mode,now_world]] = (sbyte)value;
			}
		}
	}
	/// <summary>
	/// Maps the name_floor_chk.
	/// </summary>
	/// <param name="app">App.</param>
	/// <param name="place">Place.</param>
	private void map_name_floor_chk(GameLib app, int place) {
		// The flag defaults to -1 and place 0 is never flagged. Other places are flagged when
		// their first floor entry is non-zero or they have more than one entry.
		app.map_name_floor_flg = -1;
		if(place > 0){
			if (map_floor_tbl[place][0] != 0 || map_floor_tbl[place].Length > 1) {
				app.map_name_floor_flg = place;
			}
		}
	}

	/// <summary>
	/// Warps the list_make.
	/// </summary>
	/// <returns>The list_make.</returns>
	/// <param name="app">App.</param>
	/// <param name="list">List.</param>
	/// <param name="mode">Mode.</param>
	private int warp_list_make(GameLib app, short[] list, int mode) {
		int i, j, now_world ;
		int ret = 0;

		now_world = get_now_world(app);
		// A town is listed once if either of its two map_bit_tbl entries is non-negative and its
		// bit is set in the bit field read from scr_hensu[312]. Entries of -1 are skipped.
		for (i = 0; i < mini_map_town_point[now_world].Length; i++) {
			for (j = 0; j < 2; j++) {
				if (map_bit_tbl[mini_map_town_point[now_world][i]][j] >= 0 && sint_bit_get(app, app.scr_hensu, 312 , 3, (map_bit_tbl[mini_map_town_point[now_world][i]][j] + 1)) != 0) {
					list[ret] = (short)mini_map_town_point[now_world][i];
					// Mode 0 also fills the menu text with the town name for the current language.
					// The return value is how many towns were listed.
					if (mode == 0) {
						if (japan) {
							app.menu_one_page_data[ret] = mini_map_str[mini_map_town_point[now_world][i]];
						}
						else {
							app.menu_one_page_data[ret] = e_mini_map_str[mini_map_town_point[now_world][i]];
						}
					}
					ret++;
					break;
				}
			}
		}
		return ret;
	}
	// 飛空船によるエリア切り替えチェック
	private bool chk_air_ship_chg(GameLib app) {
		bool result = false;

		// True when scr_hensu[0x16] is at least 105 and scr_hensu[299] is 0 or less.
		if (app.scr_hensu[0x16] >= 105 && app.scr_hensu[299] <= 0) {
				result = true;
		}
		return result;
	}
	// 移動速度UPチェック
	private void move_spd_up_chk(GameLib app) {
		// 移動速度UP中？
		if (cel_move_cnt == 2) {
			// 装備なし？
			if (soubi_kouka_chk(app, -1, 166) == 0) {
				// Leaving speed-up state 2 without equipment effect 166 sets the move count back
				// to 4 and restores the base nuru_chk_tbl.
				cel_move_cnt = 4;
				nuru_chk_tbl = nuru_chk_tbl_base;
			}
		}
		// 装備あり？
		if (soubi_kouka_chk(app, -1, 166) != 0) {
			// While any equipment gives effect 166, the move count is held at 2.
			cel_move_cnt = 2;
		}
	}

	/// <summary>
	/// Twitters the req.
	/// </summary>
	/// <param name="app">App.</param>
	/// <param name="mode">Mode.</param>
	private void twitter_req(GameLib app, int mode) {
		// Nothing happens unless sys_save[0x48] is set. Otherwise the request state restarts at
		// stage 1 with time and selection at 0.
		if (app.sys_save[0x48] != 0) {
			twitter_req_mode = mode;
			twitter_req_stat = 1;
			twitter_req_time = 0;
			twitter_sel_idx = 0;
			app.not_flip_cnt = 1;
		}
	}
}
