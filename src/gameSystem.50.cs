public partial class gameSystem {
	/// <summary>
	/// Only index 0 is ever written: file_cash_set stores the byte count read there, and
	/// file_cash_size_get reads whatever index it is given.
	/// </summary>
	public int[] file_cash_buff_size = new int[1];
	/// <summary>
	/// Stack of up to 8 menu entries, each holding three delegates: control (slot 0), draw (slot 1)
	/// and return (slot 2). delegate_idx counts the filled entries, and menu_init must allocate the
	/// inner arrays before add_menu or menu_work_init touch them.
	/// </summary>
	private gameSystem.Delegate[][] menu_func_tbl = new gameSystem.Delegate[8][];
	/// <summary>
	/// Indexed by chr, this gives the first portrait pattern number; the mode offsets in
	/// menu_bup_draw_sub and menu_bup_draw_sub2 are added to it.
	/// </summary>
	private int[] stat_bup_start_tbl;
	private int[] stat_hyoujyou_start_tbl;
	/// <summary>
	/// Per chr: columns 0 and 1 position the first expression overlay, and columns 2 and 3 position
	/// the second, relative to the portrait's top-left corner.
	/// </summary>
	private int[,] stat_hyoujyou_ofs_tbl;
	// map pictures (map_atr_file_table column 1) by picture row: the row indexes MyukaTbl, KyukaTbl,
	// map_dmg_ptn_tbl, ashiato_pt_tbl
	private string[][] map_png_name_tbl = {
		new string[] { "map_000_img0" },
		new string[] { "map_001_img0" },
		new string[] { "map_002_img0" },
		new string[] { "map_003_img0" }
	};
	/// <summary>
	/// Row is bits 2–7 of the map number, columns 0–3 are chosen by bits 0–1, and column 9 holds
	/// the map name index used with map_str.
	/// </summary>
	private short[][] map_floor_num_tbl;
	/// <summary>
	/// Rows of {map number, override type, data index}; a -1 in column 0 ends the table.
	/// </summary>
	private short[][] map_floor_num_sp_tbl;
	/// <summary>
	/// Each block is a list of {floor, name index} rows ended by a row whose first value is 99.
	/// </summary>
	private short[][][] map_floor_num_sp_data;
	/// <summary>
	/// Rows keyed by map number in column 0; a -1 there ends the table.
	/// </summary>
	private short[][] home_map_pos_tbl;
	/// <summary>
	/// An empty title means no dialog is pending; sys_dialog_ctrl shows it once and then clears the
	/// title.
	/// </summary>
	private static string sys_dialog_titile;
	private static string sys_dialog_msg;
	/// <summary>
	/// Draws the prepared picture when mini_map_png_act is set. Otherwise it centres a window in a
	/// 640x960 area, whose size is the put size scaled by 64/zoom. Example: put_w 20 and zoom 128
	/// give c = 10 and a = 315. A zoom of 0 would divide by zero.
	/// </summary>
	private void game_map_show(gameSystem.GameLib app) {
		this.shared_data.sys_2d_ofs_x = 0;
		this.shared_data.sys_2d_ofs_y = 0;
		if (app.mini_map_png_act != 0) {
			this.mini_map_png_draw(app);
		} else {
			int a, b, c, d;
			int e = (int)app.mini_map_put_w;
			int f = (int)app.mini_map_put_h;
			c = e * 64 / (int)app.mini_map_zoom;
			d = f * 64 / (int)app.mini_map_zoom;
			a = (640 - c) / 2;
			b = (960 - d) / 2;
			this.mini_map_write(app, a, b, e, f);
			this.mini_map_waku_draw(app, a, b, c, d);
		}
	}
	private void mini_map_obj_pos_set(gameSystem.GameLib app, int mapNum, int mx, int my) {
		// Cleared first, so the marker stays off unless a table row matches. A position of (0,0)
		// counts as no object.
		app.mini_map_obj_act = 0;
		if (mx != 0 || my != 0) {
			if (app.scr_flg[37] != 0) {
				// Rows are scanned until column 0 is -1. Column 5 selects the picture size, and
				// columns 2 and 3 give the picture origin.
				for (int a = 0; this.mini_map_png_data_tbl[a][0] != -1; a++) {
					if ((int)this.mini_map_png_data_tbl[a][0] == mapNum) {
						int b, c, d, e, f, g;
						int h = (int)this.mini_map_png_data_tbl[a][5];
						int i = (int)this.mini_map_png_size_tbl[h];
						f = (int)this.mini_map_png_data_tbl[a][2];
						g = (int)this.mini_map_png_data_tbl[a][3];
						b = (int)app.map_size_x * 64;
						c = (int)app.map_size_y * 64;
						// The tile position is scaled from map pixels to picture pixels. Example:
						// map_size_x 32 (b = 2048), mx 16 and size 128 give d = 16*64*128/2048 =
						// 64.
						d = mx * 64 * i / b;
						e = my * 64 * i / c;
						app.mini_map_obj_px = (short)(f + d);
						app.mini_map_obj_py = (short)(g + e);
						app.mini_map_obj_act = 1;
						break;
					}
				}
			}
		}
	}
	/// <summary>
	/// Places the player marker on the minimap picture by scaling the tracked character's world
	/// position by png_siz over the map's pixel size, then adding the picture and window origins.
	/// The object marker is drawn afterwards at the same size.
	/// </summary>
	private void mini_map_pos_draw(gameSystem.GameLib app, int wx, int wy) {
		int a, b, c, d, e, f, g, h;
		// The current fill texture is saved here and restored after the fills, because the marker
		// must be drawn untextured (-1).
		int i = this.shared_data.fill_tex_no;
		f = (int)app.map_size_x * 64;
		g = (int)app.map_size_y * 64;
		b = (int)app.gchr_x[(int)app.v2_scr_chr] * (int)app.mini_map_png_siz / f;
		c = (int)app.gchr_y[(int)app.v2_scr_chr] * (int)app.mini_map_png_siz / g;
		d = wx + b + (int)app.mini_map_png_px;
		e = wy + c + (int)app.mini_map_png_py;
		// Bit 2 of sysTim flips every 4 ticks, so the marker blinks between a colour and 0.
		if ((app.sysTim >> 2 & 1) != 0) {
			this.shared_data.fill_tex_no = -1;
			this.__setColor(app, 16718311);
		} else {
			this.__setColor(app, 0);
			this.shared_data.fill_tex_no = -1;
		}
		// Marker size is one tile scaled down, with a minimum of 8 px. The box is shifted back by
		// half the growth so it stays centred. Example: png_siz 128 on a 64-tile map gives f =
		// 4096 and a = 2, so h = 3 and the box is moved 3 px up and left at size 8.
		a = 64 * (int)app.mini_map_png_siz / f;
		if (a < 8) {
			h = (8 - a) / 2;
			d -= h;
			e -= h;
			a = 8;
		}
		this._fillRect(d, e, a, a);
		this.__setColor(app, 0);
		this.shared_data.fill_tex_no = i;
		if ((int)app.mini_map_obj_act != 0) {
			d = wx + (int)app.mini_map_obj_px;
			e = wy + (int)app.mini_map_obj_py;
			this.mini_map_obj_pos_draw(app, d, e, a);
		}
	}
	/// <summary>
	/// Draws three nested squares, each inset by ww/6 (at least 1). Example: ww 8 gives c = 1, so
	/// the squares are 8, 6 and 4 px. The colour row cycles through the four rows of the table
	/// every 4 ticks.
	/// </summary>
	private void mini_map_obj_pos_draw(gameSystem.GameLib app, int wx, int wy, int ww) {
		int a, b, c;
		int[][] array = new int[][]{
			new int[]{
				16711680,
				16777215,
				16744833
			},
			new int[]{
				16744833,
				16744833,
				16777215
			},
			new int[]{
				16777215,
				16711680,
				16744833
			},
			new int[]{
				16744833,
				16744833,
				16711680
			}
		};
		b = (int)((app.sysTim >> 2) % 4);
		c = ww / 3 / 2;
		if (c <= 0) {
			c = 1;
		}
		this.__setColor(app, array[b][0]);
		this._fillRect(wx, wy, ww, ww);
		for (a = 0; a < 2; a++) {
			wx += c;
			wy += c;
			ww -= c * 2;
			if (ww <= 0) {
				ww = 1;
			}
			this.__setColor(app, array[b][a + 1]);
			this._fillRect(wx, wy, ww, ww);
		}
	}
	/// <summary>
	/// Each table row is {thickness, colour} and the -1 row ends the table. Every row grows the
	/// rectangle outward by its thickness and draws four edge bars, so the first row lies directly
	/// against the map and later rows wrap around it.
	/// </summary>
	private void mini_map_waku_draw(gameSystem.GameLib app, int x, int y, int w, int h) {
		int a, b;
		int[][] array = new int[][]{
			new int[]{
				2,
				8421504
			},
			new int[]{
				2,
				16777215
			},
			new int[]{
				-1
			}
		};
		for (a = 0; array[a][0] != -1; a++) {
			b = array[a][0];
			x -= b;
			y -= b;
			w += b * 2;
			h += b * 2;
			this.__setColor(app, array[a][1]);
			this._fillRect(x, y, w, b);
			this._fillRect(x, y, b, h);
			this._fillRect(x, y + h - b, w, b);
			this._fillRect(x + w - b, y, b, h);
		}
	}
	private void scr_go_pause_init(gameSystem.GameLib app) {
		this.scr_go_pause_req(app, 0);
	}
	/// <summary>
	/// Mode 2 does not change the mode; it only sets the kill flag, so the active mode's handler
	/// sees the flag on its next run and shuts itself down.
	/// </summary>
	private void scr_go_pause_req(gameSystem.GameLib app, int mode) {
		if (mode == 2) {
			app.scr_go_pause_kill = 1;
		} else {
			app.scr_go_pause_mode = (short)mode;
			app.scr_go_pause_kill = 0;
		}
	}
	/// <summary>
	/// Only mode 1 (the shop) has a handler; every other mode does nothing here.
	/// </summary>
	private void scr_go_pause_ctrl(gameSystem.GameLib app) {
		short a = app.scr_go_pause_mode;
		if (a != 1) {
		} else {
			this.scr_go_pause_shop_exec(app);
		}
	}
	private void scr_go_pause_shop_exec(gameSystem.GameLib app) {
		// The kill path clears the shop selector in scr_hensu[303], returns to mode 0 and zeroes
		// both chg_key flags.
		if (app.scr_go_pause_kill != 0) {
			app.scr_hensu[303] = 0;
			this.scr_go_pause_init(app);
			app.chg_key_flg = (app.chg_key_flgw = 0L);
		} else {
			app.sftKeyChg = 3;
			// Runs every frame with the current selector. When select_shop_item leaves
			// scr_hensu[303] at 0, the pause mode ends.
			this.select_shop_item(app, (int)app.scr_hensu[303]);
			if (app.scr_hensu[303] == 0) {
				this.scr_go_pause_init(app);
			}
		}
	}
	private void map_floor_num_get(gameSystem.GameLib app, int mapNum) {
		int a, b;
		// Example: mapNum 22 gives c = 2 and b = 5, so the floor comes from row 5, column 2.
		int c = mapNum & 3;
		b = (mapNum >> 2 & 63);
		app.map_floor_num_flo = (int)this.map_floor_num_tbl[b][c];
		app.map_floor_num_nam = (int)this.map_floor_num_tbl[b][9];
		app.map_floor_num_typ = 0;
		app.map_floor_num_idx = 0;
		// The first matching override row wins. No match leaves type 0, which means no override.
		for (a = 0; this.map_floor_num_sp_tbl[a][0] != -1; a++) {
			if ((int)this.map_floor_num_sp_tbl[a][0] == mapNum) {
				app.map_floor_num_typ = (int)this.map_floor_num_sp_tbl[a][1];
				app.map_floor_num_idx = (int)this.map_floor_num_sp_tbl[a][2];
				break;
			}
		}
	}
	/// <summary>
	/// Must run after map_floor_num_get, because it reads the type and index that call stored. Only
	/// in-range entries replace the default floor and name.
	/// </summary>
	private void map_floor_num_sp_get(gameSystem.GameLib app) {
		int a = app.map_floor_num_typ;
		int b = app.map_floor_num_idx;
		int c = -1;
		int d = 0;
		if (a != 0 && b >= 0) {
			d = 0;
			// Counts the entries before the 99 terminator, so d stays 0 when there is no override.
			while ((int)this.map_floor_num_sp_data[b][d][0] != 99) {
				d++;
			}
		}
		switch (a) {
			case 1:
				c = (int)app.scr_stop_idx;
				break;
			case 2:
				// Type 2 picks the entry by the player's height value in the facing direction
				// (muki & 3). Type 1 uses scr_stop_idx instead.
				c = (int)app.gchr_height[(int)app.plyIdx][(int)app.gchr_muki[(int)app.plyIdx] & 3];
				break;
		}
		// The default c of -1 (any other type) and out-of-range values keep the values already set
		// by map_floor_num_get.
		if (c >= 0 && c < d) {
			app.map_floor_num_flo = (int)this.map_floor_num_sp_data[b][c][0];
			app.map_floor_num_nam = (int)this.map_floor_num_sp_data[b][c][1];
		}
	}
	private void map_floor_num_draw(gameSystem.GameLib app) {
		int a = 1;
		// The label is hidden when the floor is 0, when scr_msg_wait is 3 or 9, while the script
		// lock is held, or while scr_flg[15] is set.
		if (app.map_floor_num_flo == 0 || (int)app.scr_msg_wait == 3 || (int)app.scr_msg_wait == 9 || this.Scr_lock_chk(app) || (int)app.scr_flg[15] != 0) {
			a = 0;
		}
		if (a > 0) {
			string b;
			int c = app.map_floor_num_flo;
			int d = app.map_floor_num_nam;
			if (gameSystem.japan) {
				b = gameSystem.map_str[d];
			} else {
				b = gameSystem.e_map_str[d];
			}
			// Example: floor 3 gives "name : 3F" and floor -2 gives "name : B2F".
			if (c > 0) {
				string n = b;
				b = string.Concat(new object[]{
					n,
					" : ",
					c,
					"F"
				});
			} else {
				c *= -1;
				string n = b;
				b = string.Concat(new object[]{
					n,
					" : B",
					c,
					"F"
				});
			}
			this.shared_data.sys_2d_ofs_x = 0;
			this.shared_data.sys_2d_ofs_y = 0;
			// The box is the text width plus 32 px padding and 40 px tall, centred horizontally.
			// Its y follows cock_draw_alpha - 100, and map_name_pos_y keeps its bottom edge.
			int g = this.get_str_width(b) + 32;
			int h = 40;
			int e = (this.screen_width - g) / 2;
			int f = app.cock_draw_alpha - 100;
			this.map_name_pos_y = f + h;
			this.fillRectRGB(e, f, g, h, -2145378272, -1, 1);
			int i = 0;
			int k = 0;
			int l = 160;
			int m = 50;
			// Two 160x50 cells from font texture 2 (source rows 0 and 50) are centred on the box's
			// left and right edges.
			this.SprReqSub(this.shared_data.sys_tex_font[2], e - l / 2, f, i, k, l, m, 0, 0, 100, 100, 0, -1, 0, 100, 100);
			k = m;
			this.SprReqSub(this.shared_data.sys_tex_font[2], e + g - l / 2, f, i, k, l, m, 0, 0, 100, 100, 0, -1, 0, 100, 100);
			this.__setColor(app, 16777215);
			this.drawString_sub(app, b, e + g / 2, f + 4, 1);
		}
	}
	private void home_map_set(gameSystem.GameLib app, int mapNum) {
		// scr_hensu[3707] is updated only while scr_flg[1710] is 0 and the map appears in
		// home_map_pos_tbl.
		if (app.scr_flg[1710] == 0 && this.home_map_idx_get(app, mapNum) != -1) {
			app.scr_hensu[3707] = (short)mapNum;
		}
	}
	/// <summary>
	/// Linear scan that returns the row index of mapNum, or -1.
	/// </summary>
	private int home_map_idx_get(gameSystem.GameLib app, int mapNum) {
		int a;
		int result = -1;
		for (a = 0; (int)this.home_map_pos_tbl[a][0] != -1; a++) {
			int b = (int)this.home_map_pos_tbl[a][0];
			if (b == mapNum) {
				result = a;
				break;
			}
		}
		return result;
	}
	/// <summary>
	/// Fills the inner arrays of jagged arrays whose outer arrays must already be at least as long
	/// as these loop counts. The map grids are 256x256.
	/// </summary>
	private void gctrl_mem_init(gameSystem.GameLib app) {
		int a = 0;
		while (a < 200) {
			app.gchr_height[a] = new sbyte[4];
			a++;
		}
		a = 0;
		while (a < 12) {
			app.ply_pos_buf[a] = new short[2];
			a++;
		}
		a = 0;
		while (a < 256) {
			app.map_data[a] = new int[256];
			app.map_data_put[a] = new int[256];
			app.map_atr_cnt[a] = new sbyte[256];
			app.map_dat_height[a] = new sbyte[256];
			a++;
		}
		a = 0;
		while (a < 8) {
			this.spc_key_buff[a] = new long[6];
			a++;
		}
		a = 0;
		while (a < 2) {
			app.hako_nose_chr[a] = new sbyte[9];
			a++;
		}
	}
	/// <summary>
	/// Reads up to 524288 bytes into the shared any_buff and stores a reference to it, not a copy,
	/// so any later use of any_buff changes the cached data. Returns 0 on success, or -1 with the
	/// cache unchanged when the read gives 0 or less.
	/// </summary>
	private int file_cash_set(string fname) {
		int a, b;
		sbyte[] array = Glb.Wk.game_system.gameLibWork.any_buff;
		b = this.file_read(fname, array, 0, 524288);
		a = -1;
		if (b > 0) {
			a = 0;
			this.file_cash_buff = array;
			this.file_cash_buff_size[a] = b;
		}
		return a;
	}
	/// <summary>
	/// fidx is ignored, because there is a single cache buffer.
	/// </summary>
	private sbyte[] file_cash_buff_get(int fidx) {
		sbyte[] a = this.file_cash_buff;
		return a;
	}
	private int file_cash_size_get(int fidx) {
		return this.file_cash_buff_size[fidx];
	}
	/// <summary>
	/// Converts pixel coordinates to a tile and reads its pattern from the given layer. Tiles
	/// outside the scroll window [min, max) give 0. Layers 1 and 2 keep -1 and otherwise mask to
	/// the low 16 bits.
	/// </summary>
	private int map_ptn_no_get(gameSystem.GameLib app, int x, int y, int layer) {
		int a, b, c, d, e, f, g, h, i;
		int k = 9999;
		a = (int)app.scr_min_x / 64;
		c = (int)app.scr_max_x / 64;
		b = (int)app.scr_min_y / 64;
		d = (int)app.scr_max_y / 64;
		e = this.gctrl_map_png_idx_get(app);
		// 9999 marks "no animation". A picture row is used only if its first entry for this layer
		// is not -1.
		if (e >= 0 && e < this.map_ani_ofs_tbl.Length && this.map_ani_ofs_tbl[e][layer][0][0] != -1) {
			k = e;
		}
		g = x / 64;
		h = y / 64;
		if (h >= b && h < d && g >= a && g < c) {
			if (layer == 0) {
				i = (app.map_data_put[g][h] & 65535);
			} else if (layer == 1) {
				i = (int)app.map_ex_data[g][h];
				if (i != -1) {
					i &= 65535;
				}
			} else {
				i = (int)app.map_ex2_data[g][h];
				if (i != -1) {
					i &= 65535;
				}
			}
		} else {
			i = 0;
		}
		if (k != 9999) {
			// Each entry is {base, period, frame...}, and l is the frame count including the base.
			// Example: {5, 8, 6, 7} gives l = 3, and sysTim/8 % 3 selects 5, 6 or 7. In phase 0
			// the tile is kept and later entries are still checked.
			for (f = 0; f < this.map_ani_ofs_tbl[k][layer].Length; f++) {
				int l = this.map_ani_ofs_tbl[k][layer][f].Length - 2 + 1;
				int m = (int)this.map_ani_ofs_tbl[k][layer][f][0];
				int n = (int)this.map_ani_ofs_tbl[k][layer][f][1];
				if (m == i) {
					e = (int)app.sysTim / n % l;
					if (e != 0) {
						i = (int)this.map_ani_ofs_tbl[k][layer][f][2 + e - 1];
						break;
					}
				}
			}
		}
		return i;
	}
	/// <summary>
	/// Finds the picture row whose names include the current map's picture name (map_atr_file_table
	/// column 1), or returns -1. Setting a to Length ends the outer loop after a match.
	/// </summary>
	private int gctrl_map_png_idx_get(gameSystem.GameLib app) {
		int a, b;
		int result = -1;
		for (a = 0; a < this.map_png_name_tbl.Length; a++) {
			for (b = 0; b < this.map_png_name_tbl[a].Length; b++) {
				if (this.map_atr_file_table[(int)app.scr_hensu[299]][1] == this.map_png_name_tbl[a][b]) {
					result = a;
					a = this.map_png_name_tbl.Length;
					break;
				}
			}
		}
		return result;
	}
	private void ship_btn_ctrl_init(gameSystem.GameLib app) {
		app.ship_btn_ctrl_typ = 0;
	}
	/// <summary>
	/// Reset first, so every unmatched case ends at 0. The low 8 bits of scr_flg[37] select the
	/// state. In state 0, a tid of -1 becomes 2 when chk_air_ship_chg passes, 2 gives type 2, and 1
	/// or 999 give type 3. States 1, 2 and 5 give type 1 when their check is non-zero.
	/// </summary>
	private void ship_btn_ctrl(gameSystem.GameLib app, int tid) {
		int a = app.scr_flg[37] & 255;
		app.ship_btn_ctrl_typ = 0;
		if (a == 0) {
			if (tid == -1 && this.chk_air_ship_chg(app)) {
				tid = 2;
			}
			if (tid == 2) {
				app.ship_btn_ctrl_typ = 2;
			} else if (tid == 1) {
				app.ship_btn_ctrl_typ = 3;
			} else if (tid == 999) {
				app.ship_btn_ctrl_typ = 3;
			}
		} else if (a == 1) {
			if (this.ship_oriru_chk(app) != 0) {
				app.ship_btn_ctrl_typ = 1;
			}
		} else if (a == 2) {
			if (this.airship_oriru_chk(app, 2) != 0) {
				app.ship_btn_ctrl_typ = 1;
			}
		} else if (a == 5 && this.rikka_oriru_chk(app, 2) != 0) {
			app.ship_btn_ctrl_typ = 1;
		}
	}
	/// <summary>
	/// Maps the ride state and ship_btn_ctrl_typ to a select_btn_draw type: states 1 and 5 with
	/// type 1 give 7, state 2 gives 5, and other states give 2 for type 2 or 6 for type 3. Anything
	/// else gives 0, which draws nothing.
	/// </summary>
	private int select_btn_typ_get(gameSystem.GameLib app) {
		int a = 0;
		int b = app.scr_flg[37] & 255;
		switch (b) {
			case 1:
				if (app.ship_btn_ctrl_typ == 1) {
					a = 7;
				}
				break;
			case 2:
				if (app.ship_btn_ctrl_typ == 1) {
					a = 5;
				}
				break;
			case 5:
				if (app.ship_btn_ctrl_typ == 1) {
					a = 7;
				}
				break;
			default:
				if (app.ship_btn_ctrl_typ == 2) {
					a = 2;
				} else if (app.ship_btn_ctrl_typ == 3) {
					a = 6;
				}
				break;
		}
		return a;
	}
	private void select_btn_draw(gameSystem.GameLib app, int btnTyp, int wx, int wy, int alpha, int on_off = -1) {
		int a;
		int b = 0;
		// on_off -1 means the pressed state is read from input: bit 1024 of joy while not_flip_cnt
		// is 0.
		if (on_off != -1) {
			if (on_off != 0) {
				b = 1;
			}
		} else if (app.not_flip_cnt == 0 && (app.joy & 1024L) != 0L) {
			b = 1;
		}
		if (btnTyp == 1) {
			if (b != 0) {
				a = (int)this.shared_data.sys_tex_font[1];
			} else {
				a = (int)this.shared_data.sys_tex_font[0];
			}
			this.SprReqSub(a, wx, wy, 0, 0, 128, 128, 0, 0, 100, 100, 0, -1, 0, alpha, 100);
		} else if (btnTyp != 0) {
			// btnTyp must be 0–7. Types 2 and 6 give 285 and types 5 and 7 give 287, which pick
			// the overlay cell at (0,128) or (128,128) drawn over the base cell. These types
			// ignore the pressed state.
			int[] array = new int[]{
				-1,
				-1,
				285,
				-1,
				-1,
				287,
				285,
				287
			};
			a = array[btnTyp];
			if (a != -1) {
				this.SprReqSub(this.shared_data.sys_tex_font[0], wx, wy, 0, 0, 128, 128, 0, 0, 100, 100, 0, -1, 0, alpha, 100);
				if (a == 285) {
					this.SprReqSub(this.shared_data.sys_tex_font[0], wx, wy, 0, 128, 128, 128, 0, 0, 100, 100, 0, -1, 0, alpha, 100);
				} else {
					this.SprReqSub(this.shared_data.sys_tex_font[0], wx, wy, 128, 128, 128, 128, 0, 0, 100, 100, 0, -1, 0, alpha, 100);
				}
			}
		}
	}
	/// <summary>
	/// A hit above atrWlk[22] is checked against the thresholds atrWlk[8..19] in order. The first
	/// threshold at or above hit whose atrWlkCnt is positive gives the group 0–11; groups with a
	/// zero count are skipped. Otherwise the result is -1.
	/// </summary>
	public int map_hit_grp_chk(gameSystem.GameLib app, int hit) {
		if (hit > (int)app.atrWlk[22]) {
			if (hit <= (int)app.atrWlk[8] && app.atrWlkCnt[8] > 0) {
				return 0;
			}
			if (hit <= (int)app.atrWlk[9] && app.atrWlkCnt[9] > 0) {
				return 1;
			}
			if (hit <= (int)app.atrWlk[10] && app.atrWlkCnt[10] > 0) {
				return 2;
			}
			if (hit <= (int)app.atrWlk[11] && app.atrWlkCnt[11] > 0) {
				return 3;
			}
			if (hit <= (int)app.atrWlk[12] && app.atrWlkCnt[12] > 0) {
				return 4;
			}
			if (hit <= (int)app.atrWlk[13] && app.atrWlkCnt[13] > 0) {
				return 5;
			}
			if (hit <= (int)app.atrWlk[14] && app.atrWlkCnt[14] > 0) {
				return 6;
			}
			if (hit <= (int)app.atrWlk[15] && app.atrWlkCnt[15] > 0) {
				return 7;
			}
			if (hit <= (int)app.atrWlk[16] && app.atrWlkCnt[16] > 0) {
				return 8;
			}
			if (hit <= (int)app.atrWlk[17] && app.atrWlkCnt[17] > 0) {
				return 9;
			}
			if (hit <= (int)app.atrWlk[18] && app.atrWlkCnt[18] > 0) {
				return 10;
			}
			if (hit <= (int)app.atrWlk[19] && app.atrWlkCnt[19] > 0) {
				return 11;
			}
		}
		return -1;
	}
	public int map_num_get(gameSystem.GameLib app) {
		return (int)app.scr_hensu[299];
	}
	public int get_ride_num(gameSystem.GameLib app) {
		return (int)app.scr_flg[37];
	}
	/// <summary>
	/// Does nothing when sys_save[28] is 1. Bits 1 and 4 shift horizontally (bit 1 wins) and bits 2
	/// and 8 shift vertically (bit 2 wins). Each shift adds the wrap distance scr_max and a doubled
	/// norisiro in the opposite direction. Example: flg 1, norisiro 3 and scr_max_x 4096 give
	/// +4090.
	/// </summary>
	public void route_search_loop(gameSystem.GameLib app, int flg, int norisiro) {
		if ((int)app.sys_save[28] != 1) {
			int a, b;
			a = (b = 0);
			int c, d;
			c = (d = 0);
			norisiro *= 2;
			if ((flg & 1) != 0) {
				c = -norisiro;
				a = (int)app.scr_max_x;
			} else if ((flg & 4) != 0) {
				c = norisiro;
				a = -(int)app.scr_max_x;
			}
			if ((flg & 2) != 0) {
				d = -norisiro;
				b = (int)app.scr_max_y;
			} else if ((flg & 8) != 0) {
				d = norisiro;
				b = -(int)app.scr_max_y;
			}
			// Only an existing target (x not -1) is moved. The display, old and hosei points move
			// only when they are set.
			if ((int)app.ply_next_pos_x != -1) {
				app.ply_next_pos_x += (short)(c + a);
				app.ply_next_pos_y += (short)(d + b);
				app.ply_next_pos_start_x += (short)(c + a);
				app.ply_next_pos_start_y += (short)(d + b);
				if ((int)app.ply_next_pos_disp_x != -1) {
					app.ply_next_pos_disp_x += (short)(c + a);
					app.ply_next_pos_disp_y += (short)(d + b);
				}
				if ((int)app.ply_next_pos_old_x != -1) {
					app.ply_next_pos_old_x += (short)(c + a);
					app.ply_next_pos_old_y += (short)(d + b);
				}
				if ((int)app.ply_next_hosei_x != -1) {
					app.ply_next_hosei_x += (short)(c + a);
					app.ply_next_hosei_y += (short)(d + b);
				}
				int e, f;
				Pnt.Point2D point2D = new Pnt.Point2D(0, 0);
				point2D = GSYS.next_map_posi_get(app.gchr_x[(int)app.plyIdx], app.gchr_y[(int)app.plyIdx], (int)app.ply_next_pos_disp_x, (int)app.ply_next_pos_disp_y, (int)app.ply_next_talk_id);
				// A negative x is negated back and passed to ply_next_pos_set with -2, and the
				// display target is cleared. Otherwise next_map_posi_ctrl supplies the new target.
				if (point2D.x < 0) {
					point2D.x *= -1;
					point2D.y *= -1;
					app.ply_next_pos_x = -1;
					app.ply_next_pos_y = -1;
					this.ply_next_pos_set(app, point2D.x, point2D.y, -2);
					app.ply_next_pos_disp_x = -1;
					app.ply_next_pos_disp_y = -1;
				} else {
					point2D = GSYS.next_map_posi_ctrl(app.gchr_x[(int)app.plyIdx], app.gchr_y[(int)app.plyIdx]);
					e = point2D.x;
					f = point2D.y;
					app.ply_next_pos_x = (short)e;
					app.ply_next_pos_y = (short)f;
				}
			}
		}
	}
	private void sys_dialog_ctrl_init(gameSystem.GameLib app) {
		gameSystem.sys_dialog_titile = string.Empty;
		gameSystem.sys_dialog_msg = string.Empty;
	}
	private void sys_dialog_ctrl(gameSystem.GameLib app) {
		if (gameSystem.sys_dialog_titile != string.Empty) {
			app.diaStr = gameSystem.sys_dialog_titile;
			app.diaSubStr = gameSystem.sys_dialog_msg;
			this.dialog(app, string.Empty);
			// All joystick state is zeroed and keys are reinitialised, so input from the dialog is
			// not seen by the game afterwards.
			app.joy = (app.joyTrg = (app.joyOld = (app.joyCnt = (app.joyCntPad = (app.joyCntPadCnt = (app.joy_wait = (app.joy_mem = (app.joyPad = 0L))))))));
			this.sys_key_init(-1, -1);
			gameSystem.sys_dialog_titile = string.Empty;
		}
	}
	private void sys_dialog_req(gameSystem.GameLib app, string title, string msg) {
	}
	/// <summary>
	/// Sets or clears flag bits only on the first 16 characters that gchr_chk_life reports alive.
	/// </summary>
	private void all_chr_ptn_set(gameSystem.GameLib app, int flg) {
		for (int a = 0; a < 16; a++) {
			if (this.gchr_chk_life(app, a)) {
				app.gchr_flg[a] |= flg;
			}
		}
	}
	private void all_chr_ptn_reset(gameSystem.GameLib app, int flg) {
		for (int a = 0; a < 16; a++) {
			if (this.gchr_chk_life(app, a)) {
				app.gchr_flg[a] &= ~flg;
			}
		}
	}
	/// <summary>
	/// Must run before add_menu or menu_work_init, because it allocates the three-slot rows.
	/// </summary>
	private void menu_init() {
		for (int a = 0; a < this.menu_func_tbl.Length; a++) {
			this.menu_func_tbl[a] = new gameSystem.Delegate[3];
		}
		this.delegate_idx = 0;
		this.menu_ret_snd_cancel_flg = (this.menu_ret_cancel_flg = (this.menu_ret_req_flg = 0));
	}
	/// <summary>
	/// Clears every entry and the counters without reallocating the rows.
	/// </summary>
	private void menu_work_init() {
		for (int a = 0; a < this.menu_func_tbl.Length; a++) {
			this.menu_func_tbl[a][0] = null;
			this.menu_func_tbl[a][1] = null;
			this.menu_func_tbl[a][2] = null;
		}
		this.delegate_idx = 0;
		this.menu_ret_snd_cancel_flg = (this.menu_ret_cancel_flg = (this.menu_ret_req_flg = 0));
	}
	/// <summary>
	/// Pushes onto the top; the call is ignored when all 8 entries are used or the slot is
	/// occupied.
	/// </summary>
	private void add_menu(gameSystem.Delegate func_ctrl, gameSystem.Delegate func_draw, gameSystem.Delegate func_ret) {
		if (this.delegate_idx < this.menu_func_tbl.Length && this.menu_func_tbl[this.delegate_idx][0] == null) {
			this.menu_func_tbl[this.delegate_idx][0] = func_ctrl;
			this.menu_func_tbl[this.delegate_idx][1] = func_draw;
			this.menu_func_tbl[this.delegate_idx][2] = func_ret;
			this.delegate_idx++;
		}
	}
	private void kill_menu() {
		if (this.delegate_idx > 0) {
			this.menu_func_tbl[this.delegate_idx - 1][0] = null;
			this.menu_func_tbl[this.delegate_idx - 1][1] = null;
			this.menu_func_tbl[this.delegate_idx - 1][2] = null;
			this.delegate_idx--;
		}
	}
	/// <summary>
	/// idx 0–2 selects the top entry's control, draw or return delegate, and it is recorded in
	/// menu_func_exec_idx.
	/// </summary>
	private void menu_exec(gameSystem.GameLib app, int idx) {
		if (this.delegate_idx > 0) {
			this.menu_func_exec_idx = idx;
			this.menu_func_tbl[this.delegate_idx - 1][idx](app);
		}
	}
	private void kill_menu_all() {
		while (this.delegate_idx > 0) {
			this.kill_menu();
		}
	}
	/// <summary>
	/// Calls the top entry's return delegate repeatedly, so each return handler must remove its own
	/// entry or this loop does not end. Afterwards bit 16 of mnuFlg is cleared (-17 is ~16), a map
	/// redraw is requested and both soft-key states are reset.
	/// </summary>
	private void kill_menu_ret_all(gameSystem.GameLib app) {
		while (this.delegate_idx > 0) {
			this.menu_func_tbl[this.delegate_idx - 1][2](app);
		}
		app.mnuFlg &= -17;
		app.map_rewrite_flg = 1;
		app.sftKeyChg = (app.sftKeyChg2 = 0);
	}
	/// <summary>
	/// Draws the absolute difference with mode 1 when num is below num2, mode 2 when above, or 0
	/// when equal. Example: 12 against 15 draws 3 with mode 1.
	/// </summary>
	private void para_num_draw(gameSystem.GameLib app, int num, int num2, int x, int y, int size) {
		int a = 0;
		if (num - num2 < 0) {
			a = 1;
			num = num2 - num;
		} else if (num - num2 > 0) {
			a = 2;
			num -= num2;
		}
		this.draw_kazu_img(app, num, 1, x, y, a, size);
	}
	/// <summary>
	/// Same difference rule as para_num_draw, but the sign picks the text colour instead of an
	/// image mode.
	/// </summary>
	private void para_num_str_draw(gameSystem.GameLib app, int num, int num2, int x, int y, int size, int mode, int ofx) {
		int a = 16777215;
		if (num - num2 < 0) {
			a = 16728878;
			num = num2 - num;
		} else if (num - num2 > 0) {
			a = 255;
			num -= num2;
		}
		this.__setColor(app, a);
		this.draw_kazu_str_sub(app, num, 1, x, y, size, mode, ofx);
	}
	/// <summary>
	/// Draws nothing unless the portrait's base image is loaded. gray_flg 1 sets brightness to 50,
	/// 2 uses icade_col_par_get, and 3 uses half of that. The mode adds an offset to the base
	/// pattern, the face overlay comes from f_hyoujyou-1, and the mouth overlay starts at 8 in mode
	/// 0 and at 7 in other modes.
	/// </summary>
	private void menu_bup_draw_sub2(gameSystem.GameLib app, int x, int y, int chr, int mode, int f_hyoujyou, int m_hyoujyou, int gray_flg, int ofs_w, int sin) {
		int a = -1;
		int b = -1;
		int c = 100;
		int d = (int)this.stat_bup_start_tbl[chr];
		int e = (int)app.all_idx[d];
		if (this.shared_data.all_img[e] != -1) {
			if (gray_flg == 1) {
				c = 50;
			} else if (gray_flg >= 2) {
				c = this.icade_col_par_get();
				if (gray_flg == 3) {
					c = c * 50 / 100;
				}
			}
			int g = (int)this.stat_bup_start_tbl[chr];
			if (mode == 6) {
				g += 12;
			} else if (mode == 5) {
				g += 13;
			} else if (mode == 8) {
				g += 14;
			} else if (mode == 0) {
				g += 8;
			} else if (mode == 2) {
				g++;
			}
			int h = g * 4;
			// all_ptn holds four values per pattern; its first two move the drawing point to the
			// portrait's top-left corner, which the overlay offsets are relative to.
			int i = x - ((int)app.all_ptn[h] - ofs_w / 2);
			int k = y - (int)app.all_ptn[h + 1];
			this.draw_ptn_sub2(app, g, x, y, 100, 100, 0, 100, c, ofs_w / -2, 0, ofs_w, 0, 0, 0);
			if (f_hyoujyou != 0) {
				a = f_hyoujyou - 1;
			}
			if (m_hyoujyou != 0) {
				if (mode == 0) {
					b = 8 + (m_hyoujyou - 1);
				} else {
					b = 7 + (m_hyoujyou - 1);
				}
			}
			int l = 0;
			// The value l comes from scr_hensu[38+chr] when sin is -1, is 0 when sin is -2, and is
			// sin itself otherwise. At 85 or more the face overlay shifts by 4, or becomes 3 if
			// none was set. Example: f_hyoujyou 2 and l 90 give a = 5.
			if (chr > 0) {
				if (sin == -1) {
					l = (int)app.scr_hensu[39 + chr - 1];
				} else if (sin != -2) {
					l = sin;
				}
				if (l >= 85) {
					if (a >= 0) {
						a += 4;
					} else {
						a = 3;
					}
				}
			}
			if (a >= 0) {
				this.draw_ptn_sub2(app, (int)this.stat_hyoujyou_start_tbl[chr] + a, i + (int)this.stat_hyoujyou_ofs_tbl[chr, 0], k + (int)this.stat_hyoujyou_ofs_tbl[chr, 1], 100, 100, 0, 100, c, 0, 0, 0, 0, 0, 0);
			}
			if (b >= 0) {
				this.draw_ptn_sub2(app, (int)this.stat_hyoujyou_start_tbl[chr] + b, i + (int)this.stat_hyoujyou_ofs_tbl[chr, 2], k + (int)this.stat_hyoujyou_ofs_tbl[chr, 3], 100, 100, 0, 100, c, 0, 0, 0, 0, 0, 0);
			}
		}
	}
	/// <summary>
	/// Works like menu_bup_draw_sub2, except a single hyoujyou drives both overlays, and modes 3
	/// and 1 add offsets 19 and 20.
	/// </summary>
	private void menu_bup_draw_sub(gameSystem.GameLib app, int x, int y, int chr, int mode, int hyoujyou, int gray_flg, int ofs_w, int sin) {
		int a = -1;
		int b = -1;
		int c = 100;
		int d = (int)this.stat_bup_start_tbl[chr];
		int e = (int)app.all_idx[d];
		if (this.shared_data.all_img[e] != -1) {
			if (gray_flg == 1) {
				c = 50;
			} else if (gray_flg >= 2) {
				c = this.icade_col_par_get();
				if (gray_flg == 3) {
					c = c * 50 / 100;
				}
			}
			int g = (int)this.stat_bup_start_tbl[chr];
			if (mode == 6) {
				g += 12;
			} else if (mode == 5) {
				g += 13;
			} else if (mode == 8) {
				g += 14;
			} else if (mode == 0) {
				g += 8;
			} else if (mode == 2) {
				g++;
			} else if (mode == 3) {
				g += 19;
			} else if (mode == 1) {
				g += 20;
			}
			int h = g * 4;
			int i = x - ((int)app.all_ptn[h] - ofs_w / 2);
			int k = y - (int)app.all_ptn[h + 1];
			this.draw_ptn_sub2(app, g, x, y, 100, 100, 0, 100, c, ofs_w / -2, 0, ofs_w, 0, 0, 0);
			if (hyoujyou != 0) {
				a = hyoujyou - 1;
				if (mode == 0) {
					b = 8 + (hyoujyou - 1);
				} else {
					b = 7 + (hyoujyou - 1);
				}
			}
			int l = 0;
			if (chr > 0) {
				if (sin == -1) {
					l = (int)app.scr_hensu[39 + chr - 1];
				} else if (sin != -2) {
					l = sin;
				}
				if (l >= 85) {
					if (a >= 0) {
						a += 4;
					} else {
						a = 3;
					}
				}
			}
			if (a >= 0) {
				this.draw_ptn_sub2(app, (int)this.stat_hyoujyou_start_tbl[chr] + a, i + (int)this.stat_hyoujyou_ofs_tbl[chr, 0], k + (int)this.stat_hyoujyou_ofs_tbl[chr, 1], 100, 100, 0, 100, c, 0, 0, 0, 0, 0, 0);
			}
			if (b >= 0) {
				this.draw_ptn_sub2(app, (int)this.stat_hyoujyou_start_tbl[chr] + b, i + (int)this.stat_hyoujyou_ofs_tbl[chr, 2], k + (int)this.stat_hyoujyou_ofs_tbl[chr, 3], 100, 100, 0, 100, c, 0, 0, 0, 0, 0, 0);
			}
		}
	}
}
