/*
 * Downloads text files and runs assorted game-state routines. coroutine_ver_download fetches one
 * file per frame-yielding loop and reports through data_download_end_flg (1 success, 2 failure),
 * while the file_down_* helpers arm that state and poll it, advancing or retrying. Image groups
 * are freed and reloaded in stages by map_img_free and map_img_set, with gatya_img_load_flg
 * carrying whether the gatya images must come back. Timers live in scr_hensu and sys_save as split
 * date fields, and flag helpers work on ranges of scr_flg.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using UnityEngine.UI;

public partial class gameSystem {

	//ダウンロード
	public IEnumerator coroutine_ver_download(gameSystem.GameLib app) {
		// The request URL is this base plus app.download_file_name, which file_down_set stores
		// before the download starts.
		string url = "http://download.example/apk_files/AD01240000/";
		bool time_out_flg = false;
		string fname = app.download_file_name;

		www_load_size = 0;

		// The deadline is fixed once, 10 seconds after the request starts, and is not extended
		// while data arrives.
		photon_www_time_out = DateTime.Now;
		photon_www_time_out = photon_www_time_out.AddSeconds(10);

		var www = new WWW(url+fname);
		
		// Yields once per frame until the request finishes or the deadline passes; a timeout stops
		// the waiting but does not stop the request itself.
		while(!www.isDone && !time_out_flg){
			if(DateTime.Compare(photon_www_time_out, DateTime.Now) < 0){
				time_out_flg = true;
			}
			
			yield return 0;
		}
		
		if(www.error == null && !time_out_flg){
			app.download_text = www.text;
			data_download_end_flg = 1;
		}
		else{
			// Any flag other than 0 or 1 makes file_down_get_state sleep and schedule a retry.
			data_download_end_flg = 2;
			data_download_progress_add = 0;
			data_download_progress_time_out = 0;
			data_download_progress_keep = 0.0f;
		}

		// Disposing runs on both paths, so a request still open after a timeout is released here.
		www.Dispose();
		www = null;
		
		yield break;
	}
	/// <summary>
	/// Reports the write result through the shared flag: 1 when WriteAllBytes succeeds, 3 when it
	/// throws.
	/// </summary>
	private void down_file_write(string path, byte[] data)
	{
		try {
			File.WriteAllBytes(path, data);
			data_download_end_flg = 1;
		}
		catch (Exception e) {
			data_download_end_flg = 3;
		}

	}

	/// <summary>
	/// Rewrites the file only when its contents differ from data, so an unchanged file is left
	/// untouched while the flag is still set to 1.
	/// </summary>
	private void ver_file_write(string path, byte[] data)
	{
		byte[] fbase = null;
		
		try {
			fbase = File.ReadAllBytes(path);
			int i;
			for (i=0; i<fbase.Length; i++) {
				// The scan stops at the first differing byte or once the index reaches KEY_DIR_2,
				// and 9999 then marks that a write is needed.
				if (i >= KEY_DIR_2 || fbase[i] != data[i]) {
					i = 9999;
					break;
				}
			}
			data_download_end_flg = 1;
			if (i == 9999) {
				File.WriteAllBytes(path, data);
			}
		}
		catch (Exception e) {
			// A null fbase means ReadAllBytes itself failed, for example because the file does not
			// exist yet, so a fresh write is tried. Any failure after a successful read sets the
			// flag to 3.
			if (fbase == null) {
				try {
					File.WriteAllBytes(path, data);
					data_download_end_flg = 1;
				}
				catch (Exception e2) {
					data_download_end_flg = 3;
				}
			}
			else {
				data_download_end_flg = 3;
			}
		}
	}
	
	/// <summary>
	/// Returns false unless both files exist, and returns true without hashing while
	/// data_download_hash_chk_flg is nonzero.
	/// </summary>
	private bool chk_md5(string fname, string fname_hs)
	{
		bool ret = false;
		byte[] buf;
		byte[] buf_hs;
		byte[] hashbuf;
		int i;
		
		if (File.Exists(fname) && File.Exists(fname_hs)) {
			if (data_download_hash_chk_flg == 0) {
				try {
					// fname_hs holds the expected digest as raw bytes, not hex text. Each of the
					// 16 MD5 bytes is compared in turn, and a stored digest shorter than 16 bytes
					// throws here, giving false.
					buf = File.ReadAllBytes(fname);
					buf_hs = File.ReadAllBytes(fname_hs);			

					MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
					hashbuf = md5.ComputeHash(buf);

					ret = true;
					for (i=0; i<hashbuf.Length; i++) {
						if (buf_hs[i] != hashbuf[i]) {
							ret = false;
							break;
						}
					}
				}
				catch (Exception eee) {
					ret = false;
				}
			} 
			else {
				ret = true;
			}
		}
		
		return ret;
	}
	private int get_all_data_download_max()
	{
		int ret = data_download_max;
		return ret;
	}

	private int get_all_data_download_idx(int mode)
	{
		int idx = data_download_idx;
		return idx;
	}
	/** 
	 * ver_data （hisgka_txt.dat）の文字列解析
	 * @param text hisgka_txt.dat
	 */
	private void ver_text_chk(string text)
	{
		string line;
		string label;
		// Holds at most USER_KEY_BUTTON_MAX values for one line, and values past that count are
		// dropped.
		int[] arr2 = new int[USER_KEY_BUTTON_MAX];
		int i, val, val_cnt, idx;
		StringBuilder buf = new StringBuilder();
		
		// Text lacking either marker is ignored completely, which leaves ver_data as it was.
		if (text.IndexOf("[START]") >= 0 && text.IndexOf("[END]") >= 0) {
			StringReader reader = new StringReader(text);
			
			// idx advances only for lines that produced a label, so ver_data entries are packed
			// without gaps.
			idx = 0;
			while (reader.Peek() >= 0)	{
				line = reader.ReadLine();
				if (line != "[START]" && line != "[END]") {
					label = string.Empty;
					val_cnt = 0;
					buf.Length = 0;
					for (i=0; i<line.Length; i++) {
						char code = line[i];
						// Full-width characters are shifted to single-byte ones. Letters are
						// mapped onto 'A' or 'a', the comma and equals sign onto their ASCII
						// forms, and digits are offset from KEY_DIR_SHARP.
						if (code >= 0xFF10 && code <= 0xFF19) {
							code = (char)(code - 0xFF10 + KEY_DIR_SHARP);
						}
						else if (code >= 0xFF21 && code <= 0xFF3A) {
							code = (char)(code - 0xFF21 + 'A');
						}
						else if (code >= 0xFF41 && code <= 0xFF5A) {
							code = (char)(code - 0xFF41 + 'a');
						}
						else if (code == 0xFF0C) {
							code = ',';
						}
						else if (code == 0xFF1D) {
							code = '=';
						}
						// Only digits, letters, ',' and '=' get past this filter, so spaces and
						// tabs vanish and "SPD = 3, 4" reads the same as "SPD=3,4".
						if (code >= '0' && code <= '9' 
								|| code >= 'A' && code <= 'Z' 
								|| code >= 'a' && code <= 'z' 
								|| code == ',' || code == '=') {

							// Characters before the first '=' build the label. A line with no '='
							// never gets a label and adds no entry.
							if (label == string.Empty) {
								if (code != '=' && code != ' ') {
									buf.Append(code);
								}
								else if (code == '=') {
									label = buf.ToString();
									buf.Length = 0;
								}
							}
							else {
								
								switch(code) {
								case ' ':
								case ',':
								case '\t':
								case '\r':
								case '\n':
								case '\0':
									// A comma closes one value. Text that int.Parse rejects
									// becomes 0, so "1,,2" yields 1, 0 and 2, and "1,x" yields 1
									// and 0.
									if (code == ',' || code == '\0' || code == '\n') {
										if (val_cnt < arr2.Length) {
											try {
												arr2[val_cnt] = int.Parse(buf.ToString());
											}
											catch (Exception e) {
												arr2[val_cnt] = 0;
											}
											val_cnt++;
											buf.Length = 0;
										}
									}
									break;
								default:
									buf.Append(code);
									break;
								}
							}
						}
					}

					// The last value has no trailing comma and is flushed here. For example,
					// "SPD=3,4" stores label "SPD", value_cnt 2 and values 3 and 4.
					if (label != string.Empty) {
						if (buf.Length > 0 && val_cnt < arr2.Length) {
							try {
								arr2[val_cnt] = int.Parse(buf.ToString());
							}
							catch (Exception e) {
								arr2[val_cnt] = 0;
							}
							val_cnt++;
						}
						
						ver_data[idx].label = label;
						ver_data[idx].value_cnt = val_cnt;
						for (i=0; i<val_cnt; i++) {
							ver_data[idx].value[i] = arr2[i];
						}
						idx++;
					}
				}
			}
			
			reader.Close();
		}
	}
	
	private void get_kakin_event_flg(gameSystem.GameLib app)
	{
	}
	
	private void set_kakin_event_flg(gameSystem.GameLib app)
	{
	}

	public void map_img_free(gameSystem.GameLib app)
	{

		// The flag is only recomputed when it is not already 1, so a reload still pending from an
		// earlier free is not lost.
		if (app.gatya_img_load_flg != 1) {
			app.gatya_img_load_flg = 0;
			// Records whether the gatya image slot was loaded before it is deleted, so map_img_set
			// knows to load it again.
			if(shared_data.all_img[ KEY_DIR_SHARP ] != -1) {
				app.gatya_img_load_flg = 1;
			}
		}

		image_delete(app, KEY_DIR_25);
		image_delete(app, 60);
		image_delete(app, 59);
		image_delete(app, KEY_DIR_17);
		image_delete(app, KEY_DIR_SHARP);
		image_delete(app, 58);
		image_delete(app, KEY_DIR_ANA_ALL3);
		image_delete(app, KEY_DIR_30);
		image_delete(app, KEY_DIR_ANA_ALL4);
		image_delete(app, KEY_DIR_24);
		if (app.gamPha == KEY_DIR_SC_DN ) {
			app_image_delate(app);
		}
		image_delete(app, KEY_DIR_21);
		image_delete(app, KEY_DIR_22);
		image_delete(app, KEY_DIR_MENU);
		image_delete(app, KEY_DIR_ASTER);
		image_delete(app, KEY_SENSOR_INIT);
		image_delete(app, KEY_DIR_ALL);
		image_delete(app, KEY_DIR_MAX);
		// These slots are freed only in the two phases where map_img_set's third stage loads them.
		if (app.gamPha == KEY_DIR_SC_DN || app.gamPha == KEY_DIR_27) {
			image_delete(app, 0);
			image_delete(app, KEY_DIR_SC_UP);
			image_delete(app, KEY_DIR_SC_DN);
			image_delete(app, KEY_DIR_1);
			image_delete(app, 11);
			image_delete(app, KEY_DIR_MOVE);
			image_delete(app, KEY_DIR_ANA_ALL2);
			image_delete(app, KEY_DIR_ANA_ALL);
			image_delete(app, 57);
			image_delete(app, 77);
			// Slots 1 and 2 are freed under the same condition that map_img_set uses to load them.
			if (app.gamPha == KEY_DIR_27 || app.scr_hensu[299] <= 0) {
				image_delete(app, 1);
				image_delete(app, 2);
				
			}
		}
		// The font texture in tex_tbl[299] points into the font asset, so both references are
		// cleared before the asset is unloaded.
		for (int i = 0; i < 1; i++) {
			Resources.UnloadAsset(tex_font_res[i]);
			tex_font_res[i] = null;
			tex_tbl[299+i] = null;
		}
		// Collecting, waiting for finalizers and collecting again reclaims objects released by
		// finalizers before Unity unloads assets that no longer have references.
		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();
		System.GC.Collect();
		Resources.UnloadUnusedAssets();
	}

	//戻り値が０だったらリクエストを続ける。1だったら完了
	public int map_img_set(gameSystem.GameLib app)
	{
		int i;
		int ret = 0;
		
		
		// Runs one loading stage per call, chosen by map_img_set_cnt, and each matched stage
		// returns 1.
		if (map_img_set_cnt == Glb.Def.IMG_MAP_SET_FONT) {
			for (i = 0; i < 1; i++) {
				tex_font_res[i] = Resources.Load("font/PixelMplusRegular_"+i) as Font;
				tex_tbl[299+i] = (Texture2D)tex_font_res[i].material.mainTexture;
			}

			ret = 1;
		}
		else if (map_img_set_cnt == Glb.Def.IMG_MAP_SET_JYOU) {
			image_ptn_set_name_png(app, "set", KEY_DIR_ANA_ALL3, sys00_ptn, 0, 6, KEY_ALL_WORK_IDX);
			image_ptn_set_name_png(app, "set", KEY_DIR_30, sys01_ptn, 399, 5, KEY_ALL_WORK_IDX);
			image_ptn_set_name_png(app, "set", KEY_DIR_17, sys05_ptn, 442, KEY_DIR_5, KEY_ALL_WORK_IDX);
			
			// The gatya images are loaded only when map_img_free found them loaded, and the flag
			// is then cleared so later loads skip them.
			if (app.gatya_img_load_flg != 0) {
				image_ptn_set_name_png(app, "set", KEY_DIR_SHARP, sys03_ptn, 432, KEY_DIR_6, KEY_ALL_WORK_IDX);
				image_ptn_set_name_png(app, "set", 58, sys04_ptn, 435, KEY_DIR_12, KEY_ALL_WORK_IDX);
				app.gatya_img_load_flg = 0;
			}
			
			image_ptn_set_name_png(app, "set", 59, sys08_ptn, 549, KEY_DIR_13, KEY_ALL_WORK_IDX);
			image_ptn_set_name_png(app, "set", 60, sys07_ptn, 447, KEY_DIR_10, KEY_ALL_WORK_IDX);
			image_ptn_set_name_png(app, "set", KEY_DIR_24, null, -1, 9, KEY_ALL_WORK_IDX);
			
			image_ptn_set_name_png(app, "set1", KEY_DIR_25, null, -1, KEY_DIR_11, KEY_ALL_WORK_IDX);

			if (app.gamPha == KEY_DIR_SC_DN) {
				app_image_load();
			}
			
			menu_bup_img_set(app);

			ret = 1;
		}
		else if (map_img_set_cnt == Glb.Def.IMG_MAP_SET_HIJYOU) {
			// Map-specific images depend on scr_hensu[299], which also selects the character font
			// size and is passed with scr_hensu[300] to gctrl_map_png_set.
			if (app.gamPha == KEY_DIR_SC_DN || app.gamPha == KEY_DIR_27) {
				map_chr_img_set(app, app.scr_hensu[299]);
				if (app.scr_hensu[299] <= 0) {
					char_font_set(app, KEY_DIR_18);
				}
				else {
					char_font_set(app, USER_KEY_BUTTON_MAX);
				}
				gctrl_map_png_set(app, app.scr_hensu[299], app.scr_hensu[300]);
				
				if (app.gamPha == KEY_DIR_27) {
					image_ptn_set_name_png(app, "set", 1, null, -1, world_map_img_tbl[get_now_world(app)], KEY_ALL_WORK_IDX);
				}
				else if (app.scr_hensu[299] <= 0) {
					image_ptn_set_name_png(app, "set", 1, worldmap_ptn, 599, 11, KEY_ALL_WORK_IDX);
					image_ptn_set_name_png(app, "set", 2, worldmap_ptn, 605, KEY_DIR_7, KEY_ALL_WORK_IDX);
				}
			}
			
			ret = 1;
		}
		
		// Garbage collection runs on every call, including calls where no stage matched.
		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();
		System.GC.Collect();
		Resources.UnloadUnusedAssets();
		
		// An unmatched stage returns 0 and counts up reset_cnt. The tenth consecutive unmatched
		// call returns 1 anyway, so a caller waiting for completion cannot wait forever.
		if (ret == 0) {
			app.reset_cnt++;
			if (app.reset_cnt >= 10) {
				app.reset_cnt = 0;
				ret = 1;
			}
		}
		else {
			app.reset_cnt = 0;
		}
		
		return ret;
	}

	private int check_free_size(gameSystem.GameLib app, int size)
	{
		return 1;
	}
	
	private void clip_display(gameSystem.GameLib app, int x, int y, int wh, int ht)
	{
	}
	
	private void reset_clip_display(gameSystem.GameLib app)
	{
	}

	private int file_free_size(gameSystem.GameLib app)
	{
		return 1;
	}
	
	private void _paint_err(gameSystem.GameLib app)
	{

	}


	//iCadeの初期設定
	private void icade_config_init(GameLib app)
	{	
		app.sftKeyChg = 3;
		app.sftKeyChg2 = 0;
		
		app.selOption = 0;
		// Setting -1 makes icade_config_ctrl treat its next frame as the first and place the
		// cursor on the saved setting.
		shared_data._selNum = -1;

		icade_active = true;
	}
	
	/* iCade設定画面の表示と操作 */
	private void icade_config_ctrl(gameSystem.GameLib app)
	{
		int n, no;
		int x, y, wh, ht;
		int idx_lmt, btn_lmt, hosei;
		int str_x, str_y, y_jyuni;
		int dp_num, dp_idx;
		int dummy, hit_btn;
		int chg;
		int color;
		
		shared_data.key_spr_not_draw = 0;
		
		__setColor(app, 0xffffff);
		if (japan == true) {
			drawString_sub(app, "iCade 設定", screen_width/2, KEY_DIR_10, 1);
		}
		else {
			drawString_sub(app, "iCade Setting", screen_width/2, KEY_DIR_10, 1);
		}

		
		x = KEY_DIR_2;
		y = 80;
		wh = 608;
		ht = 240;
		window_draw3(app, x, y, wh, ht, 8);
		
		if (shared_data.menu_select_flg != 0)	{
			shared_data.menu_select_flg = 0;
		}
		
		chg = 0;
		// On the first frame the flat selection is taken from app.selOption and marked as changed
		// type 1, which is initialisation.
		if (shared_data._selNum == -1) {
			shared_data._selNum = app.selOption;
			chg = 1;
			check_dem_key_csr_pos_set(shared_data._selNum, -1);
		}

		if (chg == 0) {
			// Later frames let icade_opt_chk move _selNum. A new value counts as a change of type
			// 2, a user choice, and plays a sound.
			icade_opt_chk(icade_opt_idx_cnt, icade_opt_syssave_idx, icade_opt_typ_tbl);
			
			if(app.selOption != shared_data._selNum){
				chg = 2;
				snd_req_sub(app, KEY_DIR_8, 1);
			}
		}
		app.selOption = shared_data._selNum;
		
		no = 101;
		selOpt_selOptNum_set(app, app.selOption, no, icade_opt_idx_cnt, icade_opt_syssave_idx);
		if (chg != 0) {
			n = icade_opt_typ_tbl[app.selOptIdx];
			// For on/off rows (type 0), adding the saved value moves the cursor to the matching
			// column: a saved 1 lands on "ON" in that row.
			if (chg == 1) {
				switch(n) {
				case 0:
					app.selOption += app.sys_save[no+app.selOpt];
					break;
				case 1:
				default:
					break;
				}
				shared_data._selNum = app.selOption;
				selOpt_selOptNum_set(app, app.selOption, no, icade_opt_idx_cnt, icade_opt_syssave_idx);
			}
			else {
				switch(n) {
				case 0:
					// A user choice on an on/off row writes the chosen column into sys_save and
					// saves at once. Type 1 rows are not written here.
					app.sys_save[no+app.selOpt] = (sbyte)app.selOptNum;
					break;
				case 1:
				default:
					break;
				}
				data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
			}
			
			check_dem_key_csr_pos_set(shared_data._selNum, -1);
		}
		
		dp_idx = 0;
		hit_btn = 0;
		
		str_x = KEY_DIR_SHARP;
		str_y = 112;
		y_jyuni = 60;
		// Draws three option rows 60 px apart. Touch areas are numbered in order from 14, one per
		// drawn button, so each hit index matches a cursor cell.
		for(btn_lmt = 0; btn_lmt < 3; btn_lmt++){
			hosei = app.sys_save[icade_opt_syssave_idx[btn_lmt]];
			
			__setColor(app, 0xfcff00);
			
			if (japan == true) {
				drawString(icade_opt_str[btn_lmt], str_x, str_y, -1, 1); //display
			}
			else {
				drawString(eng_icade_opt_str[btn_lmt], str_x, str_y, -1, 1); //display
			}
			
			for(idx_lmt = 0; idx_lmt < icade_opt_idx_cnt[btn_lmt]; idx_lmt++){
				color = 100;
				
				switch(icade_opt_typ_tbl[btn_lmt]){
				case 0:
					x = str_x + 300 + 128*idx_lmt;
					y = str_y - KEY_DIR_2;
					wh = 100;
					ht = 60;
					dp_num = x + wh/2;
					dp_idx = 11;
					
					__setColor(app, 0xffffff);
					if (check_dim_key_csr_x == idx_lmt && check_dim_key_csr_y == btn_lmt) {
						color = icade_col_par_get();
						__setColor(app, icade_fnt_col_get());
					}
					
					dummy = 0;
					if (idx_lmt == 0) {
						// The button that does not match the saved value is drawn grey, so the
						// saved state stays visible while the cursor moves.
						if (hosei != 0) {
							dummy = 1;
							__setColor(app, 0x808080);
						}
						drawString_sub(app, "OFF", dp_num, str_y, 1); //設定ボタン
						
					}
					else {
						if (hosei == 0) {
							dummy = 1;
							__setColor(app, 0x808080);
						}
						drawString_sub(app, "ON", dp_num, str_y, 1); //設定ボタン
					}
					break;
				case 1:
					x = str_x + 300;
					y = str_y - KEY_DIR_2;
					wh = 228;
					ht = 60;
					dp_num = x + wh/2;
					dp_idx = KEY_DIR_SC_UP;
					__setColor(app, 0xffffff);
					if (check_dim_key_csr_x == idx_lmt && check_dim_key_csr_y == btn_lmt) {
						__setColor(app, icade_fnt_col_get());
					}

					// Only saved values 4 to 11 have a label, taken from the tables at index
					// hosei-4, and other values draw an empty button.
					if (hosei >= 4 && hosei <= 11) {
						if (japan == true) {
							drawString_sub(app, icade_opt_btn_str[hosei-4], dp_num, str_y, 1); //設定ボタン
						}
						else {
							drawString_sub(app, eng_icade_opt_btn_str[hosei-4], dp_num, str_y, 1); //設定ボタン
						}
					}
					break;
				}

				sys_key_req_num_tag(hit_btn, dp_idx);
				sys_key_req(14+hit_btn, x, y, wh, ht, 1, 1);
				
				hit_btn++;
			}
			
			str_y += y_jyuni;
		}			
		
		//戻るボタン
		menu_ckpt_item_draw(app, 0, 8, KEY_DIR_4, 2, 0, 8);
		if ((app.joyTrg & _KEY_DIR_SOFT1) != 0) {
			snd_req_sub(app, KEY_DIR_9, 1);
			app.selOption = app.selOpt = 0;
			app.gamPha = KEY_DIR_3;

			// On leaving, the active flag follows the saved value at index 101, the same base used
			// for the option offsets above.
			if (app.sys_save[101] != 0) {
				icade_active = true;
			}
			else {
				icade_active = false;
			}
		}
	}
	
	/// <summary>
	/// Splits a flat selection into a row, the row's sys_save offset from bseidx and a column. With
	/// counts {2,2,1} and selOption 3, row 0 covers 0–1 and row 1 covers 2–3, giving row 1 and
	/// column 1. A selection past the total count runs off the table and throws.
	/// </summary>
	private void selOpt_selOptNum_set(gameSystem.GameLib app, int selOption,  int bseidx, sbyte[] idx_cnt_tbl, sbyte[] syssave_idx_tbl)
	{
		int n, n1, n2, i;
		
		n = 0;
		n1 = n2 = 0;
		while(true) {
			n1 = idx_cnt_tbl[n];
			if (selOption < n2+n1) {
				break;
			}
			n2 += n1;
			n++;
		}
		
		i = syssave_idx_tbl[n];
		app.selOptIdx = n;
		app.selOpt = i - bseidx;
		app.selOptNum = selOption - n2;
	
	}
	
	/// <summary>
	/// Each of the six fields sits three entries apart (3210, 3213, …), so ueki_idx selects one of
	/// three slots.
	/// </summary>
	private void set_ueki_time(gameSystem.GameLib app, int ueki_idx)
	{
		DateTime dt = DateTime.UtcNow;
		app.scr_hensu[3210+ueki_idx] = (short)dt.Year;
		app.scr_hensu[3213+ueki_idx] = (short)dt.Month;
		app.scr_hensu[3216+ueki_idx] = (short)dt.Day;
		app.scr_hensu[3219+ueki_idx] = (short)dt.Hour;
		app.scr_hensu[3222+ueki_idx] = (short)dt.Minute;
		app.scr_hensu[3225+ueki_idx] = (short)dt.Second;
	}

	/// <summary>
	/// Moving the stored time back one day makes ueki_time_get see at least a full day elapsed and
	/// return 0.
	/// </summary>
	private void use_seichouzai(gameSystem.GameLib app, int ueki_idx)
	{
		DateTime set_time = new DateTime(app.scr_hensu[3210+ueki_idx], app.scr_hensu[3213+ueki_idx], app.scr_hensu[3216+ueki_idx], app.scr_hensu[3219+ueki_idx], app.scr_hensu[3222+ueki_idx], app.scr_hensu[3225+ueki_idx]);
		set_time = set_time.AddDays(-1);
		app.scr_hensu[3210+ueki_idx] = (short)set_time.Year;
		app.scr_hensu[3213+ueki_idx] = (short)set_time.Month;
		app.scr_hensu[3216+ueki_idx] = (short)set_time.Day;
		app.scr_hensu[3219+ueki_idx] = (short)set_time.Hour;
		app.scr_hensu[3222+ueki_idx] = (short)set_time.Minute;
		app.scr_hensu[3225+ueki_idx] = (short)set_time.Second;
	}

	public void ueki_time_reset_chk(gameSystem.GameLib app)
	{
		TimeSpan span;
		int i;
		DateTime nt = DateTime.UtcNow;

		for (i=0; i<3; i++) {
			// Only slots whose value at 3201 is 999 or more are checked. A stored time later than
			// now, after a clock change, is replaced with the current time.
			if (app.scr_hensu[3201+i] >= 999) {
				DateTime set_time = new DateTime(app.scr_hensu[3210+i], app.scr_hensu[3213+i], app.scr_hensu[3216+i], app.scr_hensu[3219+i], app.scr_hensu[3222+i], app.scr_hensu[3225+i]);
				span = nt - set_time;
				if (span.TotalSeconds < 0) {
					set_ueki_time(app, i);
				}
			}
		}
	}
	
	//mode==0 hour, mode==1 minutes, mode==2 seconds
	private int ueki_time_get(gameSystem.GameLib app, int ueki_idx, int mode)
	{
		int ret = 0;
		TimeSpan span;
		DateTime set_time = new DateTime(app.scr_hensu[3210+ueki_idx], app.scr_hensu[3213+ueki_idx], app.scr_hensu[3216+ueki_idx], app.scr_hensu[3219+ueki_idx], app.scr_hensu[3222+ueki_idx], app.scr_hensu[3225+ueki_idx]);
		DateTime dt = DateTime.UtcNow;
		span = dt - set_time;
		if (span.TotalDays >= 1) {
			ret = 0;
		}
		else if (mode == 0) {
			ret = (int)(ueki_syuukaku_time[app.scr_hensu[3201+ueki_idx]-999] - span.TotalHours);
			if (ret < 0) ret = 0;
		}
		else if (mode == 1) {
			ret = (int)(ueki_syuukaku_time[app.scr_hensu[3201+ueki_idx]-999]*60 - span.TotalMinutes) % 60;
			if (ret < 0) ret = 0;
		}
		else if (mode == 2) {
			ret = (int)(ueki_syuukaku_time[app.scr_hensu[3201+ueki_idx]-999]*3600 - span.TotalSeconds) % 60;
			if (ret < 0) ret = 0;
		}
		return ret;
	}

	private void syuukaku_time_keep(gameSystem.GameLib app)
	{
		// Stores the UTC year down to the minute as 2-byte values at sys_save 90–98, then saves at
		// once.
		bdat_set(app, app.sys_save, 90, (short)(DateTime.UtcNow.Year&0xffff), 2);
		bdat_set(app, app.sys_save, 92, (short)(DateTime.UtcNow.Month&0xffff), 2);
		bdat_set(app, app.sys_save, 94, (short)(DateTime.UtcNow.Day&0xffff), 2);
		bdat_set(app, app.sys_save, 96, (short)(DateTime.UtcNow.Hour&0xffff), 2);
		bdat_set(app, app.sys_save, 98, (short)(DateTime.UtcNow.Minute&0xffff), 2);
		data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
	}
	
	private void syuukaku_time_err_chk(gameSystem.GameLib app)
	{
		// A zero year means nothing was stored yet. A stored time more than one hour ahead of now
		// is overwritten with the current time.
		if (bdat_get(app, app.sys_save, 90, 2) != 0) {
			DateTime nt = new DateTime(bdat_get(app, app.sys_save, 90, 2), bdat_get(app, app.sys_save, 92, 2), bdat_get(app, app.sys_save, 94, 2), bdat_get(app, app.sys_save, 96, 2), bdat_get(app, app.sys_save, 98, 2), 0);
			DateTime pt = DateTime.UtcNow;
			TimeSpan span = pt - nt;
			if (span.TotalHours < -1) {
				syuukaku_time_keep(app);
			}
		}
	}
	
	/// <summary>
	/// Returns floor(log2) for positive input by halving, so 10 becomes 5, 2, then 1 and gives 3.
	/// Input of 1 or less gives 0.
	/// </summary>
	private int math_log(int dat)
	{
		int n = 0;

		while (dat > 1) {
			dat = dat / 2;
			n++;
		}
		
		return n;
	}
	
	/* エンカウントオフならret=1 */
	private int encount_off_chk(gameSystem.GameLib app)
	{
		int ret = 0;
		
		if (app.scr_flg[102] == 1
			|| (app.scr_hensu[299] == KEY_DIR_13 && app.scr_flg[104] >= 1)
			|| (app.scr_hensu[299] == KEY_DIR_13 && app.scr_flg[105] >= 1)
			|| (app.scr_hensu[299] == KEY_DIR_14 && app.scr_flg[105] >= 1)
			|| all_chr_soubi_chk(app, 345, 0) != 0) {
			ret = 1;
		}
		
		return ret;
	}
	
	/// <summary>
	/// Copies each group of btl_guild_tbl[nanido] to shop_buy_num_list starting at group*100, and
	/// keeps the group's size in shop_price_list. A group of three entries at index 1 fills 100–102
	/// with a count of 3.
	/// </summary>
	private void tougijyou_group_init(gameSystem.GameLib app, int nanido)
	{
		int n, m;
		int idx;
		
		app.tougijyou_btl_cnt = 0;
		idx = 0;
		for (n=0; n<btl_guild_tbl[nanido].Length; n++) {
			app.shop_price_list[n] = 0;
			for (m=0; m<btl_guild_tbl[nanido][n].Length; m++) {
				app.shop_buy_num_list[idx] = btl_guild_tbl[nanido][n][m];
				idx++;
				app.shop_price_list[n]++;
			}
			idx = (n+1)*100;
		}
	}
	
	private int get_toubijyou_group(gameSystem.GameLib app, int nanido)
	{
		int n, m;
		int ret = 0;
		
		// Five battles use each group, and on difficulty 3 the last battle takes the next group
		// instead.
		n = app.tougijyou_btl_cnt / 5;

		if (nanido == 3 && app.tougijyou_btl_cnt == tougijyou_btl_cnt_tbl[nanido]-1) {
			n++;
		}

		if (app.shop_price_list[n] > 0) {
			// Draws without replacement: the picked entry is returned and the rest of the group
			// shifts down one place. With count 3 and pick 1, entry 101 is returned, 102 moves to
			// 101 and the count becomes 2. An empty group returns 0.
			m = (int)(srnd(app)%app.shop_price_list[n]);
			m = m + n*100;
			ret = app.shop_buy_num_list[m];
			for (int i=m; i<n*100+app.shop_price_list[n]-1; i++) {
				app.shop_buy_num_list[i] = app.shop_buy_num_list[i+1];
			}
			app.shop_price_list[n]--;
		}

		app.tougijyou_btl_cnt++;
		
		return ret;
	}
	
	/// <summary>
	/// Tests the four corners of a box of size KEY_DIR_18 and returns 0 as soon as any corner is
	/// blocked, or 1 when all are clear.
	/// </summary>
	private int land_hit_chk4(gameSystem.GameLib app, int idx, int x, int y)
	{
		int ret;
		
		ret = land_hit_chk4_sub(app, idx, x, y);
		if (ret == 0) return 0;
		ret = land_hit_chk4_sub(app, idx, x+KEY_DIR_18, y);
		if (ret == 0) return 0;
		ret = land_hit_chk4_sub(app, idx, x, y+KEY_DIR_18);
		if (ret == 0) return 0;
		ret = land_hit_chk4_sub(app, idx, x+KEY_DIR_18, y+KEY_DIR_18);
		if (ret == 0) return 0;
		
		return 1;
	}
	
	private int land_hit_chk4_sub(gameSystem.GameLib app, int idx, int x, int y)
	{
		int hit_map_off;
		int dx, dy;
		int n, dat, hit_dat;
		char[,] buf = new char[2,2];
		
		// Splits a pixel position into a map cell and an offset within it, with
		// USER_KEY_BUTTON_MAX as the cell size.
		dx = x%USER_KEY_BUTTON_MAX;
		dy = y%USER_KEY_BUTTON_MAX;
		
		x /= USER_KEY_BUTTON_MAX;
		y /= USER_KEY_BUTTON_MAX;
		
		hit_map_off = 0;
		n = spc_land_hit_chk(app, 0, x, y); 
		// A special-hit result of 0 leaves the point open and 2 blocks it. Any other result falls
		// back to the map tile's hit group, where -1 blocks.
		if (n != 0) {
			if (n == 2) {
				hit_map_off = 1;
			}
			else {
				dat = Glb.Wk.game_system.map_data_get(Glb.Wk.game_system.gameLibWork, x, y);
				dat = Glb.Wk.game_system.map_hit_grp_chk(Glb.Wk.game_system.gameLibWork, dat);
				if (dat == -1) {
					hit_map_off = 1;
				}
				else {
					buf[0,0] = GSYS.char_map_hit_tbl[dat,0];
					buf[1,0] = GSYS.char_map_hit_tbl[dat,1];
					buf[0,1] = GSYS.char_map_hit_tbl[dat,2];
					buf[1,1] = GSYS.char_map_hit_tbl[dat,3];
					
					// The offset picks one quarter of the cell. Table entries 0 and 1 form the top
					// row and 2 and 3 the bottom row, and a '#' there blocks the point.
					dx = dx/KEY_DIR_18;
					dy = dy/KEY_DIR_18;
					hit_dat = buf[dx,dy];				
					if (hit_dat == '#') {
						hit_map_off = 1;
					}
				}
			}
		}
		
		if (hit_map_off != 0) {
			return 0;
		}

		return 1;	
	}
	
	private void status_illegal_chk(gameSystem.GameLib app)
	{
		int n, m, i;
		int val;
		int[] idx0 = {546,554,562,570,586,578};
		int[] idx1 = {402,418,474,490,498,506};
		
		// Checks each filled party slot (-1 means empty) and calls stat_add_set for any stat
		// outside its range. Stat 0 is read as a 32-bit value from two halves, and the others by
		// their low 16 bits.
		for (n=0; n<6; n++) {
			i = app.scr_hensu[269+n];
			if (i != -1) {
				for (m=0; m<6; m++) {
					if (m == 0) {
						if (sint_get2(app, app.scr_hensu, idx0[m]+i, 1131+i) > 99999 || sint_get2(app, app.scr_hensu, 394+i, 1115+i) < 0) {
							stat_add_set(app, i, m, 0, 1);
						}
					}
					else if (m == 1) {
						val = app.scr_hensu[idx0[m]+i]&0xffff;
						if (val > 9999 || app.scr_hensu[410+i] < 0) {
							stat_add_set(app, i, m, 0, 1);
						}
					}
					else {
						val = app.scr_hensu[idx0[m]+i]&0xffff;
						if (val > 9999) {
							stat_add_set(app, i, m, 0, 1);
						}
					}
				}
				
			}
		}
	}
	
	//指定フラグが０以外で最初に見つけたflg[]を返す。
	private int chk_flg_on(gameSystem.GameLib app, int st, int ed)
	{
		for (int i=st; i<=ed; i++) {
			if (app.scr_flg[i] != 0) {
				return app.scr_flg[i];
			}
		}
		return 0;
	}

	private int chk_flg_on_senmetu(gameSystem.GameLib app)
	{
		// Maps scr_flg[159] = k to flag index 70+k, so any k of 0 or less gives -1.
		int senmetu_talk_no = app.scr_flg[159]-1+71;

		if (senmetu_talk_no < 71) {
			return -1;
		}
		if (app.scr_flg[senmetu_talk_no] != 0) {
			return app.scr_flg[senmetu_talk_no];
		}
		return 0;
	}

	//指定フラグをnumに指定
	private void chk_flg_set(gameSystem.GameLib app, int st, int ed, int num)
	{
		for (int i=st; i<=ed; i++) {
			app.scr_flg[i] = (sbyte)num;
		}
	}

	private void chk_flg_set_senmetu(gameSystem.GameLib app, int num)
	{
		if (app.scr_flg[159] != 0) {
			int senmetu_talk_no = app.scr_flg[159]-1+71;
			app.scr_flg[senmetu_talk_no] = (sbyte)num;
		}
	}

	private void chk_flg_rnd_senmetu(gameSystem.GameLib app, int num)
	{
		// A zero num is skipped because the modulo below would divide by zero. Flags equal to 1
		// become a random value from 100 to 99+num.
		if (num == 0) return;
		
		int senmetu_talk_no = app.scr_flg[159]-1+71;
		if (app.scr_flg[senmetu_talk_no] == 1) {
			num = (int)(srnd(app)%num)+100;
			app.scr_flg[senmetu_talk_no] = (sbyte)num;
		}
	}

	private void chk_flg_rnd(gameSystem.GameLib app, int st, int ed, int num)
	{
		if (num == 0) return;
		
		for (int i=st; i<=ed; i++) {
			if (app.scr_flg[i] == 1) {
				int rnd = (int)(srnd(app)%num)+100;
				app.scr_flg[i] = (sbyte)rnd;
			}
		}
	}
	
	private void all_ply_kaifuku(gameSystem.GameLib app)
	{
		int i;
		int hp_dat;
		int n;
		
		// Runs for each party slot with a nonzero index. It sets the value pair at 394/1115 from
		// chr_para_get, sums three fields into 410, keeps only bit 0x4000 at 1040 and copies 792
		// to 800.
		for (n=0; n<6; n++) {
			i = app.scr_hensu[269+n];
			if (i >= 0) {
				sint_set2(app, app.scr_hensu, 394+i, 1115+i, chr_para_get(app, i, 8));
				hp_dat = app.scr_hensu[418+i] + app.scr_hensu[554+i] + app.scr_hensu[730+i];
				app.scr_hensu[410+i] = (short)hp_dat;

				app.scr_hensu[1040+i] &= 0x4000;
				app.scr_hensu[800+i] = app.scr_hensu[792+i];
			}
		}
	}

	/// <summary>
	/// Clears all download counters, including the retry count and the hash-check switch read by
	/// chk_md5, before a new download sequence.
	/// </summary>
	private void file_down_init(gameSystem.GameLib app)
	{
		data_download_idx = 0;
		data_download_max = 0;
		data_download_retry_cnt = 0;
		data_download_progress = 0;
		data_download_progress_add = 0;
		data_download_progress_time_out = 0;
		data_download_progress_keep = 0.0f;
		data_download_hash_chk_flg = 0;
		final_gage_len = 0;
	}
	
	private void file_down_set(gameSystem.GameLib app, string file_name)
	{
		// Arms a single-file download: end flag 0 means in progress until the result is known.
		data_download_max = 1;
		coroutine_make_flg = 5;
		data_download_end_flg = 0;
		data_download_progress_add = 0;
		data_download_progress_time_out = 0;
		data_download_progress_keep = 0.0f;

		app.download_file_name = file_name;
		app.download_text = null;
	}
	
	/// <summary>
	/// Returns 0 when nothing is armed, 1 while in progress, 2 once every file is done, and -1
	/// after retries run out.
	/// </summary>
	private int file_down_get_state(gameSystem.GameLib app)
	{
		int ret = 0;
		
		if (data_download_max > 0) {
			ret = 1;
			if (data_download_end_flg != 0) {
				data_download_progress_add = 0;
				data_download_progress_time_out = 0;
				data_download_progress_keep = 0.0f;

				if (data_download_end_flg == 1) {
					data_download_retry_cnt = 0;
					// Each finished file adds 100 to progress and moves to the next index, and
					// reaching data_download_max ends the sequence.
					data_download_progress += 100;
					data_download_idx++;
					if (data_download_idx >= data_download_max) {
						ret = 2;
					}
					else {
						coroutine_make_flg = 5;
					}
					data_download_end_flg = 0;
				}
				else {
					// Sleep blocks the polling thread for one second before each retry. Failures
					// raise the retry count to 1, 2, 3 and then 4, and the fourth failure returns
					// -1. The end flag stays set, so later calls sleep again and keep returning
					// -1.
					System.Threading.Thread.Sleep(1000);
					data_download_retry_cnt++;
					if (data_download_retry_cnt > 3) {
						ret = -1;
					}
					else {
						coroutine_make_flg = 5;
						data_download_end_flg = 0;
					}
				}
			}
		}
		return ret;
	}

}
