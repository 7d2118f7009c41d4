/*
 * Splits the map drawing into up to two side-by-side views, each following one character, and
 * holds the helpers for images, patterns, numbers, game time and bit flags that the drawing uses.
 * scr_hensu[290] holds the highest view index (0 or 1), and scr_hensu[291 + i] holds the character
 * that view i follows. Each view's scroll state lives in the v2_* arrays. v2_scr_push copies one
 * view's state into the shared scr_* and mini_scr_* fields that the drawing code reads, and
 * v2_scr_pop stores it back, so every push must be paired with a pop for the same index. Pattern
 * drawing reads four all_ptn entries per pattern and branches on img_type_tbl: 1 takes the sprite
 * path, 2 the 3D texture path, and any other value draws nothing in the functions that check the
 * type.
 */
using UnityEngine;

public partial class gameSystem {

	// first digit pattern of each number image (draw_kazu_ptn with a width)
	int[] ptn_top_tbl = { 0, 0, 0, 0 };
	/// <summary>
	/// Read by draw_kazu_img_sub when w_size is 0: [img_no, 0] is the scale used for both axes and
	/// [img_no, 1] is the step leftward per digit.
	/// </summary>
	int[,] num_size_tbl;
	/// <summary>
	/// First digit pattern per img_no, used by draw_kazu_ptn only when w_size is 0.
	/// </summary>
	int[] ptn_top_tbl_s = {0,0,0,0};

	// digit strings 0..9 (get_str_large_num)
	string[] num_str_large = { "0", "1", "2", "3", "4", "5", "6", "7", "8", "9" };
	/// <summary>
	/// Used instead of num_str_large when japan is false; the two tables hold the same strings
	/// here.
	/// </summary>
	string[] e_num_str_large = { "0", "1", "2", "3", "4", "5", "6", "7", "8", "9" };

	/// <summary>
	/// For each view, this draws map layer 0, then characters, then layer 1, then speech balloons,
	/// so characters appear between the two map layers; after all views it draws the mini map and
	/// the divider.
	/// </summary>
	private void v2_ctrl_draw(GameLib app) {
		int i;

		// The loop counts down, so with two views view 1 is drawn first and view 0 is drawn over
		// it wherever they overlap.
		for (i = app.scr_hensu[290] ; i >= 0 ;i--){
			app.v2_scr_idx = i;
			app.v2_scr_chr = app.scr_hensu[291 + i];
			gctrl_v2_scr_push(app,i);

			int map_put_size_x_bak;
			int scr_x_bak;

			// The stop-error branch below overwrites the view's widths, and they must be restored
			// before the pop so the narrowed width is not stored into the view.
			map_put_size_x_bak = app.map_put_size_x;
			if (app.map_stop_err_flg != 0){
				app.map_put_size_x = app.map_stop_err_sizex;
				app.scr_put_size_x = app.map_stop_err_sizex;
				app.scr_put_dot_size_x = app.map_stop_err_sizex * app.map_cel_size;
			}
			scr_x_bak = app.scr_x;
			if (app.map_rewrite_flg != 0){
				// The view follows its character only when scr_tobi_flg is 0; a value of 2 is
				// cleared to 0 so following resumes on the next frame, and other nonzero values
				// are left as they are.
				if (app.scr_tobi_flg == 0){
					gctrl_scroll_map(app,app.gchr_x[app.v2_scr_chr],
						    			      app.gchr_y[app.v2_scr_chr],0,0,screen_width,screen_height,0);
				}
				else if (app.scr_tobi_flg == 2){
					app.scr_tobi_flg = 0;
				}
			}
			gctrl_scr_map_write(app,app.v2_scr_ofs_x[i],app.v2_scr_ofs_y[i],0);
			char_disp(app);
			gctrl_scr_map_write(app,app.v2_scr_ofs_x[i],app.v2_scr_ofs_y[i],1);
			fukidasi_draw(app);

			// The right band starts at w, which is the map's left edge minus the scroll remainder
			// within one cell plus the offsets plus the view width, and it runs to x = 640. For
			// example, with ofs 0, scr_x 100, cell 32, offsets 0 and width 320, w = 0 - 4 + 320 =
			// 316. The variable x holds the band's top y. The left band is drawn only when w is
			// positive.
			if (app.scr_hensu[299] > 0 && app.scr_stop_cnt > 0){	// 止まった時，見えない部分を黒く塗る
				__setColor(app, 0);
				int w, x;
				if (app.scr_x + app.scr_put_dot_size_x >= app.scr_max_x){
					w = app.scr_ofs_x - app.scr_x % app.map_cel_size + app.map_write_ofx + app.map_stop_err_ofx + app.scr_put_dot_size_x;
					x = app.scr_ofs_y - app.scr_y % app.map_cel_size + app.map_write_ofy;
					_fillRect(w, x, 640 - w, 960);
				}
				if (app.scr_x <= app.scr_min_x){
					w = app.scr_ofs_x - app.scr_x % app.map_cel_size + app.map_write_ofx + app.map_stop_err_ofx;
					x = app.scr_ofs_y - app.scr_y % app.map_cel_size + app.map_write_ofy;
					if (w > 0){
						_fillRect(0, x, w, 960);
					}
				}
			}
			if (app.map_stop_err_flg == 1){
				__setColor(app, 0);
			}else if (app.map_stop_err_flg == 2){
				__setColor(app, 0);
			}
			// This restores the saved cell width and recomputes the pixel width from it as cells
			// times cell size.
			if (app.map_stop_err_flg != 0){
				app.map_put_size_x = (short)map_put_size_x_bak;
				app.scr_put_size_x = map_put_size_x_bak;
				app.scr_put_dot_size_x = map_put_size_x_bak * app.map_cel_size;
			}
			gctrl_v2_scr_pop(app,i);
		}
		// The mini map is normally drawn. When the scroll is locked or a message wait is pending,
		// it is drawn only for the four listed scr_hensu[3] values. In the other branch it is
		// drawn only while mini_map_write_flg_cnt is positive and no menu is open.
		if ((app.scr_flg[KEY_DIR_MAX] == 0) || (app.gamPha != KEY_DIR_SC_DN)){
			if( Scr_lock_chk(app) || (app.scr_msg_wait != 0)){
				if ((app.scr_hensu[3] == KEY_DIR_25) ||
			    	(app.scr_hensu[3] == KEY_DIR_26) ||
			    	(app.scr_hensu[3] == KEY_DIR_12) ||
			    	(app.scr_hensu[3] == KEY_DIR_13)){
					draw_mini_map(app);
				}
			}else{
				draw_mini_map(app);
			}
		}else if(mini_map_write_flg_cnt > 0 && app.mnuFlg == 0){
			draw_mini_map(app);
			mini_map_write_flg = 0;
		}
		// With two views, this draws a 2-pixel bar centred on view 1's left edge, as tall as view
		// 1.
		if(app.scr_hensu[290]!=0) {
			__setColor(app, 16777215);
			_fillRect(app.v2_scr_ofs_x[1] -1, app.v2_scr_ofs_y[1], 2, app.v2_scr_put_dot_size_y[1]);
		}
	}

	/// <summary>
	/// With two views, only the view that follows plyIdx draws the mini map, using that view's
	/// mini_scr state. With one view, the current state is used without a push.
	/// </summary>
	private void draw_mini_map(GameLib app){
		int i;

		if(app.scr_hensu[290] > 0){
			for (i = app.scr_hensu[290] ; i >= 0 ;i--){	// ミニマップ
				app.v2_scr_idx = i;
				app.v2_scr_chr = app.scr_hensu[291 + i];
				v2_scr_push(app,i);
				if (app.v2_scr_chr == app.plyIdx){
					mini_map_draw(app);
				}
				v2_scr_pop(app,i);
			}
		}else{
			mini_map_draw(app);
		}
	}

	/// <summary>
	/// Only the lowest bit is kept, so a cnt of 2 gives 0 (one view) and 3 gives 1 (two views).
	/// </summary>
	private void v2_scr_cnt_set(GameLib app, int cnt) {
		app.scr_hensu[290] = (short)(cnt & 1);
	}

	private void v2_scr_push(GameLib app, int idx) {
		app.scr_x = app.v2_scr_x[idx];
		app.scr_y = app.v2_scr_y[idx];
		app.scr_min_x = app.v2_scr_min_x[idx];
		app.scr_min_y = app.v2_scr_min_y[idx];
		app.scr_max_x = app.v2_scr_max_x[idx];
		app.scr_max_y = app.v2_scr_max_y[idx];
		app.scr_put_size_x = app.v2_scr_put_size_x[idx];
		app.scr_put_size_y = app.v2_scr_put_size_y[idx];
		app.scr_put_dot_size_x = app.v2_scr_put_dot_size_x[idx];
		app.scr_put_dot_size_y = app.v2_scr_put_dot_size_y[idx];
		app.scr_ofs_x = app.v2_scr_ofs_x[idx];
		app.scr_ofs_y = app.v2_scr_ofs_y[idx];
		app.mini_scr_x = app.v2_mini_scr_x[idx];
		app.mini_scr_y = app.v2_mini_scr_y[idx];
		app.mini_scr_put_size_x = app.v2_mini_scr_put_size_x[idx];
		app.mini_scr_put_size_y = app.v2_mini_scr_put_size_y[idx];
		app.mini_scr_put_dot_size_x = app.v2_mini_scr_put_dot_size_x[idx];
		app.mini_scr_put_dot_size_y = app.v2_mini_scr_put_dot_size_y[idx];
	}

	/// <summary>
	/// Writes the current state back into slot idx, so scrolling done while the view was active is
	/// kept for the next frame.
	/// </summary>
	private void v2_scr_pop(GameLib app, int idx) {
		app.v2_scr_x[idx] = app.scr_x;
		app.v2_scr_y[idx] = app.scr_y;
		app.v2_scr_min_x[idx] = app.scr_min_x;
		app.v2_scr_min_y[idx] = app.scr_min_y;
		app.v2_scr_max_x[idx] = app.scr_max_x;
		app.v2_scr_max_y[idx] = app.scr_max_y;
		app.v2_scr_put_size_x[idx] = app.scr_put_size_x;
		app.v2_scr_put_size_y[idx] = app.scr_put_size_y;
		app.v2_scr_put_dot_size_x[idx] = app.scr_put_dot_size_x;
		app.v2_scr_put_dot_size_y[idx] = app.scr_put_dot_size_y;
		app.v2_scr_ofs_x[idx] = app.scr_ofs_x;
		app.v2_scr_ofs_y[idx] = app.scr_ofs_y;
		app.v2_mini_scr_x[idx] = app.mini_scr_x;
		app.v2_mini_scr_y[idx] = app.mini_scr_y;
		app.v2_mini_scr_put_size_x[idx] = app.mini_scr_put_size_x;
		app.v2_mini_scr_put_size_y[idx] = app.mini_scr_put_size_y;
		app.v2_mini_scr_put_dot_size_x[idx] = app.mini_scr_put_dot_size_x;
		app.v2_mini_scr_put_dot_size_y[idx] = app.mini_scr_put_dot_size_y;
	}

	/// <summary>
	/// This records the view's scroll limits. When any limit is nonzero and the horizontal range is
	/// narrower than the map in pixels, it sets a stop error: flag 2, or flag 1 if min_x is
	/// nonzero, with ofx set to half the shortfall. For example, 10 cells of 32 give 320; a range
	/// of 0..256 leaves 64 short, so ofx is 32. The flag and ofx are shared by all views, so each
	/// call replaces what the previous call set.
	/// </summary>
	private void v2_scr_stop_set(GameLib app, int idx, int min_x, int min_y, int max_x, int max_y) {
		app.map_stop_err_flg = 0;
		app.map_stop_err_ofx = 0;
		if (min_x != 0 || max_x != 0 || min_y != 0 || max_y != 0){
			if (max_x - min_x < app.map_put_size_x * app.map_cel_size){
				app.map_stop_err_flg = 2;
				// This width replaces map_put_size_x in v2_ctrl_draw while the stop error is set.
				app.map_stop_err_sizex = (short)((screen_width+63) / USER_KEY_BUTTON_MAX);
				app.map_stop_err_ofx = (short)((app.map_put_size_x * app.map_cel_size - (max_x - min_x))/2);
				if (min_x != 0){
					app.map_stop_err_flg = 1;
				}
			}
		}
		app.v2_scr_min_x[idx] = min_x;
		app.v2_scr_min_y[idx] = min_y;
		app.v2_scr_max_x[idx] = max_x;
		app.v2_scr_max_y[idx] = max_y;
	}

	/// <summary>
	/// Binds view idx to character chr and starts its scroll at that character's position. Sizes
	/// are given in cells and stored in pixels too, so put_x 10 with 32-pixel cells gives 320. The
	/// mini map starts at the same position but takes its size from the global mini map settings.
	/// </summary>
	private void v2_scr_data_set(GameLib app, int idx, int chr, int ofs_x, int ofs_y, int put_x, int put_y) {
		app.scr_hensu[291 + idx] = (short)chr;
		app.v2_scr_x[idx] = app.gchr_x[chr];
		app.v2_scr_y[idx] = app.gchr_y[chr];
		app.v2_scr_put_size_x[idx] = put_x;
		app.v2_scr_put_size_y[idx] = put_y;
		app.v2_scr_put_dot_size_x[idx] = put_x * app.map_cel_size;
		app.v2_scr_put_dot_size_y[idx] = put_y * app.map_cel_size;
		app.v2_scr_ofs_x[idx] = ofs_x;
		app.v2_scr_ofs_y[idx] = ofs_y;

		app.v2_mini_scr_x[idx] = app.v2_scr_x[idx];
		app.v2_mini_scr_y[idx] = app.v2_scr_y[idx];
		app.v2_mini_scr_put_size_x[idx] = app.mini_map_put_size_x;
		app.v2_mini_scr_put_size_y[idx] = app.mini_map_put_size_y;
		app.v2_mini_scr_put_dot_size_x[idx] = app.mini_map_put_size_x * app.map_cel_size;
		app.v2_mini_scr_put_dot_size_y[idx] = app.mini_map_put_size_y * app.map_cel_size;
	}

	/// <summary>
	/// Returns the first view whose rectangle, widened by one cell to the left and top, overlaps
	/// the character's box, or -1 if none does. View 0 wins when both views overlap. The
	/// comparisons are strict, so boxes that only touch an edge do not count.
	/// </summary>
	private int v2_chr_view_idx_area_get(GameLib app, int chr) {
		int i;
		int cLeft;
		int cTop;
		int cWidth;
		int cHeight;

		cLeft = app.gchr_x[chr];
		cTop = app.gchr_y[chr];
		cWidth = app.gchr_atr_size_x[chr];
		cHeight = app.gchr_atr_size_y[chr];
		for (i = 0 ; i <= app.scr_hensu[290] ; i++){
			if ((cLeft + cWidth  > app.v2_scr_x[i] - app.map_cel_size) &&
				(cLeft < app.v2_scr_x[i] + app.v2_scr_put_dot_size_x[i]) &&
		    	(cTop + cHeight > app.v2_scr_y[i] - app.map_cel_size) &&
		    	(cTop < app.v2_scr_y[i] + app.v2_scr_put_dot_size_y[i])){
		    		return i;
		    	}
		}
		return -1;
	}

	private void char_view_change(GameLib app, int num) {
		gctrl_char_view_change(app, num);
	}

	/// <summary>
	/// Returns which view follows chr. If both views follow it, 0 wins, and view 1 is checked only
	/// when two views are active.
	/// </summary>
	private int v2_chr_view_chk(GameLib app, int chr) {
		if (app.scr_hensu[291] == chr){
			return 0;
		}
		else if (app.scr_hensu[290] == 1 && app.scr_hensu[292] == chr){
			return 1;
		}
		return -1;
	}

	private void image_ptn_set(GameLib app, int name, int imgIdx, short[] ptnTbl, int ptnIdx, int num, int pal) {
		java_image_ptn_set_sub(app, name, imgIdx, ptnTbl, ptnIdx, num, pal, -1, 0);
	}

	/// <summary>
	/// Builds the file name from name and num padded to three digits, for example ("chr", 7) gives
	/// "chr_007". It passes cut_cen_data_flg as 1 or 0 and marks the slot as type 1 so the sprite
	/// path draws it.
	/// </summary>
	private void image_ptn_set_name(GameLib app, string name, int imgIdx, short[] ptnTbl, int ptnIdx, int num, int pal) {
		string str_buf = string.Format("{0}_{1:D3}", name, num);
		if (app.cut_cen_data_flg) {
			java_image_ptn_set_file(app, str_buf, imgIdx, ptnTbl, ptnIdx, pal, 1);
		}
		else {
			java_image_ptn_set_file(app, str_buf, imgIdx, ptnTbl, ptnIdx, pal, 0);
		}
		app.img_type_tbl[imgIdx] = 1;
	}

	/// <summary>
	/// Same as image_ptn_set_name but loads through the PNG loader.
	/// </summary>
	private void image_ptn_set_name_png(GameLib app, string name, int imgIdx, short[] ptnTbl, int ptnIdx, int num, int pal) {
		string str_buf = string.Format("{0}_{1:D3}", name, num);
		if (app.cut_cen_data_flg) {
			java_image_ptn_set_file_png(app, str_buf, imgIdx, ptnTbl, ptnIdx, pal, 1);
		}
		else {
			java_image_ptn_set_file_png(app, str_buf, imgIdx, ptnTbl, ptnIdx, pal, 0);
		}
		app.img_type_tbl[imgIdx] = 1;
	}

	/// <summary>
	/// The slot is marked as type 1 only when the loader returns something other than -1; the
	/// loader's result is returned either way.
	/// </summary>
	private int image_set(GameLib app, sbyte[] buf, int imgIdx, int size) {
		int ret;

		ret = java_image_set(buf, imgIdx, size);
		if (ret != -1) {
			app.img_type_tbl[imgIdx] = 1;
		}
		return ret;
	}

	/// <summary>
	/// Success is judged by the slot's handle no longer being -1 after the load, and that handle is
	/// returned.
	/// </summary>
	private int image_set_png(GameLib app, string name, int imgIdx) {
		java_image_ptn_set_file_png(app, name, imgIdx, null, 0, 0, 1);
		if (shared_data.all_img[imgIdx] != -1) {
			app.img_type_tbl[imgIdx] = 1;
		}
		return shared_data.all_img[imgIdx];
	}

	/// <summary>
	/// Resetting the type to 0 makes the draw functions that check the type skip this slot.
	/// </summary>
	private void image_delete(GameLib app, int imgIdx) {
		Iimage_free(imgIdx);
		app.img_type_tbl[imgIdx] = 0;
	}

	/// <summary>
	/// A get_size_flg of 0 returns the width; any other value returns the height.
	/// </summary>
	private int get_image_size(GameLib app, int imgIdx, int get_size_flg) {
		int ret = 0;
		if (get_size_flg == 0) {
			ret = Iget_image_width(shared_data.all_img[imgIdx]);
		}
		else {
			ret = Iget_image_height(shared_data.all_img[imgIdx]);
		}
		return ret;
	}

	private int chk_use_image(GameLib app, int imgIdx) {
		int ret = 0;
		if (shared_data.all_img[imgIdx] != -1) {
			ret = 1;
		}
		return ret;
	}

	private int tex_image_set(GameLib app, sbyte[] buff, int texIdx, int size) {
		return 0;
	}

	/// <summary>
	/// Reads the four all_ptn entries at ptn * 4 and passes them to SprReq with zoom for both axes.
	/// It draws only when the slot has a handle other than -1.
	/// </summary>
	private void draw_ptn_sub_old(GameLib app, int ptn, int x, int y, int img, int zoom) {
		if (shared_data.all_img[img] != -1) {
			int ide;
			int idx;
			int epx;
			int epy;
			int eph;

			ide = ptn * 4;

			idx = app.all_ptn[ide];
			epx = app.all_ptn[ide + 1];
			epy = app.all_ptn[ide + 2];
			eph = app.all_ptn[ide + 3];

			SprReq(shared_data.all_img[img], x, y, idx, epx, epy, eph, 0, 0, zoom, zoom, 0, -1, 0);
		}
	}

	private void draw_ptn(GameLib app, int ptn, int x, int y) {
		draw_ptn_sub(app, ptn, x, y, 100, 100, 0);
	}

	/// <summary>
	/// Pattern ptn takes its source x, y, width and height from all_ptn[ptn * 4 .. ptn * 4 + 3],
	/// and its image slot from all_idx[ptn].
	/// </summary>
	private void draw_ptn_sub(GameLib app, int ptn, int x, int y, int scalex, int scaley, int alpha_flg) {
		int r_ang;
		int r_alpha;
		int r_alpha_bak;

		r_alpha_bak = 100;
		if (app.img_type_tbl[app.all_idx[ptn]] == 1) {
			int ide;
			int r_idx;
			int r_ipx;
			int r_ipy;
			int r_iw;
			int r_ih;

			ide = ptn * 4;
			r_idx = app.all_idx[ptn];
			r_ipx = app.all_ptn[ide + 0];
			r_ipy = app.all_ptn[ide + 1];
			r_iw = app.all_ptn[ide + 2];
			r_ih = app.all_ptn[ide + 3];

			r_ang = 0;
			// trans_mode 0 to 3 rotates by 0, 90, 180 or 270 degrees, and 4 to 7 use the same
			// angles with sprite_hanten_flg set. Any other value draws unrotated.
			switch (app.trans_mode) {
			case 0:
				break;
			case 1:
				r_ang = 90;
				break;
			case 2:
				r_ang = 180;
				break;
			case 3:
				r_ang = 270;
				break;
			case 4:
				shared_data.sprite_hanten_flg = 1;
				break;
			case 5:
				shared_data.sprite_hanten_flg = 1;
				r_ang = 90;
				break;
			case 6:
				shared_data.sprite_hanten_flg = 1;
				r_ang = 180;
				break;
			case 7:
				shared_data.sprite_hanten_flg = 1;
				r_ang = 270;
				break;
			}

			// An alpha_flg of 2 or 4 sets r_alpha, 1 or 5 replaces the default 100 in r_alpha_bak,
			// and any other value keeps 0 and 100. A value of 5 makes the draw follow
			// app.draw_req_alpha.
			r_alpha = 0;
			if (alpha_flg == 2) {
				r_alpha = 4096;
			}
			else if (alpha_flg == 1) {
				r_alpha_bak = KEY_DIR_ANA_ALL;
			}
			else if (alpha_flg == 4) {
				r_alpha = 8192;
			}
			else if (alpha_flg == 5) {
				r_alpha_bak = app.draw_req_alpha;
			}
			SprReqSub(shared_data.all_img[r_idx], x, y, r_ipx, r_ipy, r_iw, r_ih, 0, 0, scalex, scaley, r_ang, -1, r_alpha, r_alpha_bak, 100);
			// The flag is cleared after each request so it cannot carry over to the next sprite.
			shared_data.sprite_hanten_flg = 0;
		}
		else if (app.img_type_tbl[app.all_idx[ptn]] == 2) {
			drawTex3D_img(app, app.all_idx[ptn], ptn, x, y, 0, alpha_flg, 100);
		}
	}

	/// <summary>
	/// Works like draw_ptn_sub but passes the scales as fractions (150 becomes 1.5f) together with
	/// the rgb tint. The type 2 path ignores both rgb and scale.
	/// </summary>
	private void draw_ptn_sub_rgb(GameLib app, int ptn, int x, int y, int scalex, int scaley, int alpha_flg, int rgb) {
		int r_ang;
		int r_alpha;
		int r_alpha_bak;

		r_alpha_bak = 100;
		if (app.img_type_tbl[app.all_idx[ptn]] == 1) {
			int ide;
			int r_idx;
			int r_ipx;
			int r_ipy;
			int r_iw;
			int r_ih;

			ide = ptn * 4;
			r_idx = app.all_idx[ptn];
			r_ipx = app.all_ptn[ide + 0];
			r_ipy = app.all_ptn[ide + 1];
			r_iw = app.all_ptn[ide + 2];
			r_ih = app.all_ptn[ide + 3];

			r_ang = 0;
			switch (app.trans_mode) {
			case 0:
				break;
			case 1:
				r_ang = 90;
				break;
			case 2:
				r_ang = 180;
				break;
			case 3:
				r_ang = 270;
				break;
			case 4:
				shared_data.sprite_hanten_flg = 1;
				break;
			case 5:
				shared_data.sprite_hanten_flg = 1;
				r_ang = 90;
				break;
			case 6:
				shared_data.sprite_hanten_flg = 1;
				r_ang = 180;
				break;
			case 7:
				shared_data.sprite_hanten_flg = 1;
				r_ang = 270;
				break;
			}

			r_alpha = 0;
			if (alpha_flg == 2) {
				r_alpha = 4096;
			}
			else if (alpha_flg == 1) {
				r_alpha_bak = KEY_DIR_ANA_ALL;
			}
			else if (alpha_flg == 4) {
				r_alpha = 8192;
			}
			else if (alpha_flg == 5) {
				r_alpha_bak = app.draw_req_alpha;
			}
			SprReqSubRGB(shared_data.all_img[r_idx], x, y, r_ipx, r_ipy, r_iw, r_ih, 0, 0, scalex / 100f, scaley / 100f, r_ang, -1, r_alpha, r_alpha_bak, rgb);
			shared_data.sprite_hanten_flg = 0;
		}
		else if (app.img_type_tbl[app.all_idx[ptn]] == 2) {
			drawTex3D_img(app, app.all_idx[ptn], ptn, x, y, 0, alpha_flg, 100);
		}
	}

	/// <summary>
	/// Clamps the clip rectangle to the pattern's screen rectangle at x, y, using the low 16 bits
	/// of the width and height entries. For example, with x 100, width 50, cx 80 and cwh 100: the
	/// left trim gives cx 100 and cwh 80, then the right trim gives cwh 50.
	/// </summary>
	private void draw_ptn_clip(GameLib app, int ptn, int x, int y, int cx, int cy, int cwh, int cht) {
		int its;

		its = ptn * 4;
		if (cx < x) {
			cwh -= x - cx;
			cx = x;
		}
		if (cy < y) {
			cht -= y - cy;
			cy = y;
		}
		if (cx + cwh > x + (app.all_ptn[its + 2] & 65535)) {
			cwh -= cx + cwh - (x + (app.all_ptn[its + 2] & 65535));
		}
		if (cy + cht > y + (app.all_ptn[its + 3] & 65535)) {
			cht -= cy + cht - (y + (app.all_ptn[its + 3] & 65535));
		}

		if (app.img_type_tbl[app.all_idx[ptn]] == 2) {
			drawTex3D_img_sub(app, app.all_idx[ptn], ptn, x, y, 0, 0, 100, cx, cy, cwh, cht);
		}
		else {
			IdrawImageNumCut(app.all_idx[ptn], cx, cy, app.all_ptn[its], app.all_ptn[its + 1], cwh, cht);
		}
	}

	/// <summary>
	/// Centres only horizontally: x moves left by half the scaled width, so width 64 at scale 150
	/// moves it by 64*150/100/2 = 48.
	/// </summary>
	private void draw_ptn_center(GameLib app, int ptn, int x, int y, int scalex, int scaley, int alpha, int rgb_alpha) {
		int its;
		its = ptn * 4;
		x -= (app.all_ptn[its + 2] & 65535) * scalex / 100 / 2;
		draw_ptn_sub2(app, ptn, x, y, scalex, scaley, 0, alpha, rgb_alpha, 0, 0, 0, 0, 0, 0);
	}

	/// <summary>
	/// Type 1 draws the whole pattern region and ignores flg and alpha. Type 2 maps the single-bit
	/// flags 1, 2, 4, 8, 16, 32 and 64 to trans_mode 1 to 7; any other value, including
	/// combinations of bits, gives 0. trans_mode is reset to 0 afterwards so later draws are not
	/// rotated.
	/// </summary>
	private void draw_ptn_trans(GameLib app, int ptn, int x, int y, int flg, int alpha) {
		int its;

		if (app.img_type_tbl[app.all_idx[ptn]] == 1) {
			its = ptn * 4;
			IdrawImageNumCut(app.all_idx[ptn], x, y, app.all_ptn[its], app.all_ptn[its + 1], app.all_ptn[its + 2], app.all_ptn[its + 3]);
		}
		else if (app.img_type_tbl[app.all_idx[ptn]] == 2) {
			switch (flg) {
			case 1:
				app.trans_mode = 1;
				break;
			case 2:
				app.trans_mode = 2;
				break;
			case 4:
				app.trans_mode = 3;
				break;
			case 8:
				app.trans_mode = 4;
				break;
			case 16:
				app.trans_mode = 5;
				break;
			case 32:
				app.trans_mode = 6;
				break;
			case 64:
				app.trans_mode = 7;
				break;
			default:
				app.trans_mode = 0;
				break;
			}
			drawTex3D_img(app, app.all_idx[ptn], ptn, x, y, 0, alpha, 100);
			app.trans_mode = 0;
		}
	}

	/// <summary>
	/// Uses the image slot given by img instead of all_idx[ptn].
	/// </summary>
	private void draw_ptn_img(GameLib app, int ptn, int x, int y, int img) {
		int its;

		if (app.img_type_tbl[img] == 1) {
			its = ptn * 4;
			IdrawImageNumCut(img, x, y, app.all_ptn[its], app.all_ptn[its + 1], app.all_ptn[its + 2], app.all_ptn[its + 3]);
		}
		else if (app.img_type_tbl[img] == 2) {
			drawTex3D_img(app, img, ptn, x, y, 0, 0, 100);
		}
	}

	/// <summary>
	/// One scale is used for both axes. Only flg 2 and 4 change the alpha on the sprite path, and
	/// flg is passed as is to the texture path.
	/// </summary>
	private void draw_ptn_img_scale(GameLib app, int ptn, int x, int y, int img, int scale, int flg) {
		int r_alpha;

		if (app.img_type_tbl[img] == 1) {
			int ide;
			int r_idx;
			int r_ipx;
			int r_ipy;
			int r_iw;
			int r_ih;
			int r_ang;

			ide = ptn * 4;
			r_idx = img;
			r_ipx = app.all_ptn[ide + 0];
			r_ipy = app.all_ptn[ide + 1];
			r_iw = app.all_ptn[ide + 2];
			r_ih = app.all_ptn[ide + 3];

			r_ang = 0;
			switch (app.trans_mode) {
			case 0:
				break;
			case 1:
				r_ang = 90;
				break;
			case 2:
				r_ang = 180;
				break;
			case 3:
				r_ang = 270;
				break;
			case 4:
				shared_data.sprite_hanten_flg = 1;
				break;
			case 5:
				shared_data.sprite_hanten_flg = 1;
				r_ang = 90;
				break;
			case 6:
				shared_data.sprite_hanten_flg = 1;
				r_ang = 180;
				break;
			case 7:
				shared_data.sprite_hanten_flg = 1;
				r_ang = 270;
				break;
			}

			r_alpha = 0;
			if (flg == 2) {
				r_alpha = 4096;
			}
			else if (flg == 4) {
				r_alpha = 8192;
			}
			SprReqSub(shared_data.all_img[r_idx], x, y, r_ipx, r_ipy, r_iw, r_ih, 0, 0, scale, scale, r_ang, -1, r_alpha, 100, 100);
			shared_data.sprite_hanten_flg = 0;
		}
		else if (app.img_type_tbl[img] == 2) {
			drawTex3D_img(app, img, ptn, x, y, 0, flg, scale);
		}
	}

	private void draw_kazu(GameLib app, long data, int zketa, int psX, int psY) {
		draw_kazu_img(app, data, zketa, psX, psY, 0, 0);
	}

	/// <summary>
	/// Draws the lowest digit at psX first and steps leftward. The loop runs while digits remain or
	/// zketa is nonzero, so zketa pads with zeros: 42 with zketa 4 draws 2, 4, 0, 0, which reads as
	/// 0042. A value of 0 still draws one "0", and a zketa smaller than the digit count does not
	/// cut any digits. Negative values are drawn as their magnitude.
	/// </summary>
	private void draw_kazu_img_sub(GameLib app, long data, int zketa, int psX, int psY, int scalex, int scaley, int col, int img_no, int w_size) {
		int kuraten;
		int ov;

		kuraten = 0;
		ov = 0;
		// Setting kuraten to 5 routes each digit through draw_ptn_sub's alpha case that uses
		// draw_req_alpha.
		if (app.draw_req_alpha != 100) {
			kuraten = 5;
		}
		if (data < 0) {
			ov = 1;
			data *= -1;
		}
		do {
			int jtx = (int) (data % 10);
			data /= 10;
			if (w_size == 0) {
				draw_ptn_sub(app, ptn_top_tbl[col] + jtx, psX, psY, num_size_tbl[img_no, 0], num_size_tbl[img_no, 0], kuraten);
				psX -= num_size_tbl[img_no, 1];
			}
			else {
				draw_ptn_sub(app, ptn_top_tbl[col] + jtx, psX, psY, scalex, scaley, 0);
				psX -= w_size;
			}
			if (zketa != 0) {
				zketa -= 1;
			}
		} while(data != 0 || zketa != 0);
	}

	/// <summary>
	/// With w_size 0, digits come from ptn_top_tbl_s, step by num_wsize_tbl[img_no], and honour
	/// draw_req_alpha. Otherwise they come from ptn_top_tbl and step by w_size. A col of 0 draws
	/// untinted, -1 tints with col2, and any other value tints with ptn_col_tbl[col]. Padding works
	/// as in draw_kazu_img_sub.
	/// </summary>
	private void draw_kazu_ptn(GameLib app, long data, int zketa, int psX, int psY, int img_no, int w_size = 0, int col = 0, int col2 = 16777215) {
		int kuraten;
		int itff;
		// This table has three entries, so img_no must be 0 to 2 whenever w_size is 0.
		int[] num_wsize_tbl = new int[]{14, KEY_DIR_SC_UP, KEY_DIR_18};

		kuraten = 0;
		itff = 0;
		if (app.draw_req_alpha != 100) {
			kuraten = 5;
		}
		if (data < 0) {
			itff = 1;
			data *= -1;
		}
		do {
			int iti = (int) (data % 10);
			data /= 10;
			if (w_size == 0) {
				if (col == 0) {
					draw_ptn_sub(app, ptn_top_tbl_s[img_no] + iti, psX, psY, 100, 100, kuraten);
				}
				else if (col == -1) {
					draw_ptn_sub_rgb(app, ptn_top_tbl_s[img_no] + iti, psX, psY, 100, 100, kuraten, col2);
				}
				else {
					draw_ptn_sub_rgb(app, ptn_top_tbl_s[img_no] + iti, psX, psY, 100, 100, kuraten, ptn_col_tbl[col]);
				}
				psX -= num_wsize_tbl[img_no];
			}
			else {
				if (col == 0) {
					draw_ptn_sub(app, ptn_top_tbl[img_no] + iti, psX, psY, 100, 100, 0);
				}
				else if (col == -1) {
					draw_ptn_sub_rgb(app, ptn_top_tbl[img_no] + iti, psX, psY, 100, 100, 0, col2);
				}
				else {
					draw_ptn_sub_rgb(app, ptn_top_tbl[img_no] + iti, psX, psY, 100, 100, 0, ptn_col_tbl[col]);
				}
				psX -= w_size;
			}
			if (zketa != 0) {
				zketa -= 1;
			}
		} while(data != 0 || zketa != 0);
	}

	private void draw_kazu_img(GameLib app, long data, int zketa, int psX, int psY, int col, int img_no) {
		draw_kazu_img_sub(app, data, zketa, psX, psY, 100, 100, col, img_no, 0);
	}

	/// <summary>
	/// Draws decimal digits as text, each one the width of "1" apart and right-aligned at psX. A
	/// minus sign goes one step to the left of the last digit, so -7 draws "7" at psX and "-" at
	/// psX minus the width of "1".
	/// </summary>
	private void draw_kazu_str(GameLib app, int data, int zketa, int psX, int psY) {
		int itt;
		int itw;
		int judge;

		judge = 0;
		if (data < 0){
			judge = 1;
			data *= -1;
		}
		itw = get_str_width("1");
		do {
			itt = data % 10;
			data /= 10;
			_drawString(string.Empty + itt, psX, psY);
			psX -= itw;
			if (zketa != 0) {
				zketa -= 1;
			}
		} while(data != 0 || zketa != 0);
		if (judge != 0) {
			_drawString("-", psX, psY);
		}
	}

	/// <summary>
	/// Sums the width the digits will take, using the same loop and padding rule as
	/// draw_kazu_str_sub so the two agree. A non-negative ofs is a fixed step; otherwise mode 0
	/// uses the width of "1" and other modes use the real width of each digit string. The sign is
	/// not counted.
	/// </summary>
	private int kazu_str_width_get(long data, int zketa, int mode, int ofs) {
		int itn;
		int itw;
		int itm = 0;

		itw = get_str_width("1");
		do {
			itn = (int)(data % 10);
			data /= 10;
			if (ofs >= 0){
				itm += ofs;
			}else if (mode == 0){
				itm += itw;
			}else if (japan) {
				itm += get_str_width(num_str_large[itn]);
			}else{
				itm += get_str_width(e_num_str_large[itn]);
			}
			if (zketa != 0){
				zketa -= 1;
			}
		} while((data != 0)||(zketa != 0));
		return itm;
	}

	/// <summary>
	/// Bit 1 of type centres the number: psX moves right by half the total width and back by one
	/// digit step, because digits are drawn from the rightmost position leftward. The bit is
	/// cleared before type reaches drawString_sub.
	/// </summary>
	private void draw_kazu_str_sub(GameLib app, long data, int zketa, int psX, int psY, int mode, int type, int ofs) {
		string[] num_till_tbl = new string[]{
			"-",
			"－"
		};
		// When data is negative, mode indexes num_till_tbl, so it must be 0 or 1.
		int judge = 0;

		int itw = get_str_width("1");

		if (data < 0){
			judge = 1;
			data *= -1;
		}
		if ((type & 1)!=0){
			psX += kazu_str_width_get(data,zketa,mode,ofs) / 2;
			if (ofs >= 0){
				psX -= ofs;
			}
			else if (mode == 0){
				psX -= itw;
			}
			else if (japan) {
				psX -= get_str_width(num_str_large[0]);
			}else{
				psX -= get_str_width(e_num_str_large[0]);
			}
			type &= ~1;
		}
		do {
			int itn = (int) (data % 10);
			data /= 10;
			if (mode == 0){
				drawString_sub(app,string.Empty + itn,psX,psY,type);
			}
			else if (japan){
				drawString_sub(app,string.Empty + num_str_large[itn],psX,psY,type);
			}
			else{
				drawString_sub(app,string.Empty + e_num_str_large[itn],psX,psY,type);
			}
			if (ofs >= 0){
				psX -= ofs;
			}else if (mode == 0){
				psX -= itw;
			}
			else if (japan) {
				psX -= get_str_width(num_str_large[itn]);
			}else {
				psX -= get_str_width(e_num_str_large[itn]);
			}
			if (zketa != 0) {
				zketa -= 1;
			}
		} while((data != 0)||(zketa != 0));
		if (judge != 0){
			drawString_sub(app,num_till_tbl[mode],psX,psY,type);
		}
	}

	/// <summary>
	/// Rebuilds one long from scr_hensu[280..283], with each short taken as 16 unsigned bits (-1
	/// becomes 65535) and the four pieces shifted into place.
	/// </summary>
	private long get_game_time(GameLib app) {
		int itw;
		short[] itp = new short[4];

		for (itw = 0; itw < 4; itw++) {
			itp[itw] = app.scr_hensu[280 + itw];
		}
		long cam;
		long dala;
		dala = itp[0] & 65535;//0xFFFF
		cam = dala & 65535;
		dala = itp[1];
		cam |= (dala & 65535)<<KEY_DIR_2;
		dala = itp[2];
		cam |= (dala & 65535)<<KEY_DIR_18;
		dala = itp[3];
		cam |= (dala & 65535)<<KEY_DIR_SHARP;
		return cam;
	}

	/// <summary>
	/// Adds the time elapsed since startGameTime and caps the total at 3599999 * 1000 = 3599999000.
	/// The mask leaves that value unchanged because it is below 4294967295.
	/// </summary>
	private long now_get_game_time(GameLib app) {
		long itpq = get_game_time(app);
		itpq += currentTimeMillis() - app.startGameTime;
		long itme = 3599999L;
		itme *= 1000;
		itme &= 4294967295L;
		if (itpq >= itme){
			itpq = itme;
		}
		return itpq;
	}

	/// <summary>
	/// Bits are numbered from 0: byte idx + bit / 8, bit bit % 8, so bit 10 sets mask 1&lt;&lt;2 in
	/// byte idx + 1. Bits that fall beyond len bytes are ignored.
	/// </summary>
	private void byte_bit_set(GameLib app, sbyte[] sdat, int idx, int len, int bit, int set) {
		int itx = len - 1;
		int its = bit / 8;
		bit %= 8;
		if (itx < its) {
			return;
		}
		if (set == 0) {
			sdat[idx + its] = (sbyte)(sdat[idx + its] & (~(1<<bit)));
		}else {
			sdat[idx + its] = (sbyte)(sdat[idx + its] | (1<<bit));
		}
	}

	/// <summary>
	/// A bit beyond len bytes reads as 0, just like a cleared bit.
	/// </summary>
	private int byte_bit_get(GameLib app, sbyte[] sdat, int idx, int len, int bit) {
		int its;

		int itx = len - 1;
		its = bit / 8;
		bit %= 8;
		if (itx < its) {
			return 0;
		}
		if ((sdat[idx + its] & (1<<bit)) != 0) {
			return 1;
		}
		return 0;
	}

	/// <summary>
	/// Bits are numbered from 1 here, because bit is decreased first; each short element holds
	/// KEY_DIR_2 bits, and bits beyond len elements are ignored.
	/// </summary>
	private void sint_bit_set(GameLib app, short[] sdat, int idx, int len, int bit, int set) {
		int its;

		bit -= 1;
		int itx = len - 1;
		its = bit / KEY_DIR_2;
		bit %= KEY_DIR_2;
		if (itx < its) {
			return;
		}
		if (set == 0) {
			sdat[idx + its] = (short)(sdat[idx + its] & (~(1<<bit)));
		}else {
			sdat[idx + its] = (short)(sdat[idx + its] | (1<<bit));
		}
	}

	private int sint_bit_get(GameLib app, short[] sdat, int idx, int len, int bit) {
		int its;

		bit -= 1;
		int itx = len - 1;
		its = bit / KEY_DIR_2;
		bit %= KEY_DIR_2;
		if (itx < its) {
			return 0;
		}
		if ((sdat[idx + its] & (1<<bit)) != 0) {
			return 1;
		}
		return 0;
	}

	/// <summary>
	/// Elements are chosen indirectly: para[its] is the index into sdat, and para.Length bounds the
	/// bit number.
	/// </summary>
	private void sint_bit_set2(GameLib app, short[] sdat, short[] para, int bit, int set) {
		int its = 0;

		bit -= 1;
		int len = para.Length;
		len -= 1;
		its = bit / KEY_DIR_2;
		bit %= KEY_DIR_2;
		if (len < its) {
			return;
		}
		if (set == 0) {
			sdat[para[its]] = (short)(sdat[para[its]] & (~(1<<bit)));
		}else {
			sdat[para[its]] = (short)(sdat[para[its]] | (1<<bit));
		}
	}

	private int sint_bit_get2(GameLib app, short[] sdat, short[] para, int bit) {
		int its;

		bit -= 1;
		int len = para.Length;
		len -= 1;
		its = bit / KEY_DIR_2;
		bit %= KEY_DIR_2;
		if (len < its) {
			return 0;
		}
		if ((sdat[para[its]] & (1<<bit)) != 0) {
			return 1;
		}
		return 0;
	}

	/// <summary>
	/// Unlike sint_bit_set, bits are numbered from 0 here, and the write is skipped when the
	/// element would fall past the end of sdat.
	/// </summary>
	private void sint_bit_set3(GameLib app, short[] sdat, int idx, int len, int bit, int set) {
		int its;

		int itx = len - 1;
		its = bit / KEY_DIR_2;
		bit %= KEY_DIR_2;
		if (itx < its || idx + its >= sdat.Length) {
			return;
		}
		if (set == 0) {
			sdat[idx + its] = (short)(sdat[idx + its] & (~(1<<bit)));
		}else {
			sdat[idx + its] = (short)(sdat[idx + its] | (1<<bit));
		}
	}
}
