/*
 * Field: scripted character moves, the script view, map tables, the world map picture and the
 * tap-to-move route search.
 */
public partial class gameSystem
{
	// Move slots, as many as app_mem_init gives the move_* tables.
	private const int MOVE_CHR_SLOT_MAX = 16;
	// Character (or view 200/201) held by each move slot, -1 when free. Static because
	// move_chr_make_idx_get is called statically.
	private static int[] move_chr_slot_tbl;
	// Step per frame of the script view toward view_object_x/y.
	private int view_scrl_spd;

	// map_ptn_file_tbl columns read here: enemy groups and the two extra pattern layers.
	private const int MAP_FILE_EMY_IDX = 1;
	private const int MAP_FILE_EX_IDX = 2;
	private const int MAP_FILE_EX2_IDX = 5;
	// Size in cells of the world map, kept from its last load for the world map picture.
	private int world_map_cel_w;
	private int world_map_cel_h;

	// The route grid is the 32-pixel half cell. A node is the top-left of the 64x64 footprint.
	private const int ROUTE_CEL = 32;
	// Frames between two re-plans after the player left the route.
	private const int ROUTE_REPLAN_WAIT = 8;
	private static readonly int[] route_dx_tbl = { 1, 0, -1, 0 };
	private static readonly int[] route_dy_tbl = { 0, -1, 0, 1 };
	// Hit cache per node: 0 not read yet, 1 passable, 2 blocked.
	private sbyte[] route_hit_buf;
	private int[] route_dist;
	private int[] route_que;
	// Nodes of the route from the start to the goal, as y * route_w + x.
	private int[] route_path;
	private int route_w;
	private int route_h;
	private int route_path_cnt;
	private int route_path_idx;
	private int route_goal_x = -1;
	private int route_goal_y = -1;
	// Last player position the route was told about (pixels) and last grid tile stood on.
	private int route_last_px = -1;
	private int route_last_py = -1;
	private int route_old_tx = -1;
	private int route_old_ty = -1;
	// The tapped character (talk target) of the route: the route may end in it, the walk stops
	// beside it. -1 for none.
	private int route_talk_chr = -1;

	//----------------------------------------------
	//	Scripted character moves
	//----------------------------------------------
	private void move_chr_init(GameLib app)
	{
		if (move_chr_slot_tbl == null)
		{
			move_chr_slot_tbl = new int[MOVE_CHR_SLOT_MAX];
		}
		for (int i = 0; i < MOVE_CHR_SLOT_MAX; i++)
		{
			move_chr_slot_tbl[i] = -1;
			app.move_pos_idx[i] = 0;
			app.move_pos_cnt[i] = 0;
			app.move_wait_time[i] = 0;
			app.move_lop_flg[i] = 0;
		}
		app.move_chr_cnt = 0;
		app.move_aft_eve = -1;
		app.move_lop_chr = -1;
	}

	/// <summary>
	/// Slot of the move running for num, or -1. With move_chr_cnt at 0 (a skipped script clears
	/// it) no move runs.
	/// </summary>
	private int move_chr_chk(GameLib app, int num)
	{
		if (app.move_chr_cnt <= 0 || move_chr_slot_tbl == null)
		{
			return -1;
		}
		for (int i = 0; i < MOVE_CHR_SLOT_MAX; i++)
		{
			if (move_chr_slot_tbl[i] == num)
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// Slot for a new move of num: its running slot, else the first free one (counted in
	/// move_chr_cnt), else -1.
	/// </summary>
	public static int move_chr_make_idx_get(GameLib app, int num)
	{
		int i;
		int slot = -1;
		if (move_chr_slot_tbl == null)
		{
			move_chr_slot_tbl = new int[MOVE_CHR_SLOT_MAX];
			app.move_chr_cnt = 0;
		}
		// A count cleared from outside frees every slot.
		if (app.move_chr_cnt <= 0)
		{
			app.move_chr_cnt = 0;
			for (i = 0; i < MOVE_CHR_SLOT_MAX; i++)
			{
				move_chr_slot_tbl[i] = -1;
			}
		}
		for (i = 0; i < MOVE_CHR_SLOT_MAX; i++)
		{
			if (move_chr_slot_tbl[i] == num)
			{
				return i;
			}
			if (slot == -1 && move_chr_slot_tbl[i] == -1)
			{
				slot = i;
			}
		}
		if (slot != -1)
		{
			move_chr_slot_tbl[slot] = num;
			app.move_chr_cnt++;
		}
		return slot;
	}

	private void move_chr_kill(GameLib app, int num)
	{
		int slot = move_chr_chk(app, num);
		if (slot < 0)
		{
			return;
		}
		move_chr_slot_tbl[slot] = -1;
		app.move_pos_idx[slot] = 0;
		app.move_pos_cnt[slot] = 0;
		app.move_wait_time[slot] = 0;
		app.move_lop_flg[slot] = 0;
		app.move_chr_cnt--;
		// Ordinary characters get back the speed kept in move_chr_spd_mem when the move began.
		if (num < 200)
		{
			app.gchr_spd[num] = app.move_chr_spd_mem[slot];
		}
		if (app.move_lop_chr == num)
		{
			app.move_lop_chr = -1;
		}
	}

	/// <summary>
	/// True while chr has a scripted move; the player then takes no direct control.
	/// </summary>
	private bool move_play_chk(GameLib app, int chr)
	{
		return move_chr_chk(app, chr) != -1;
	}

	/// <summary>
	/// True when chr must keep thinking during a script message: it has a scripted move, or it is
	/// the character chr_mov_ctrl is moving (its steps are taken after the think).
	/// </summary>
	private bool move_char_chk(GameLib app, int chr)
	{
		if (move_chr_chk(app, chr) != -1)
		{
			return true;
		}
		return app.chr_mov_flg != 0 && app.chr_mov_num == chr;
	}

	//----------------------------------------------
	//	Script view
	//----------------------------------------------
	/// <summary>
	/// Moves the locked view (characters 200 and 201 of a move script) through its points the way
	/// gchr_think moves a character: on arrival the point's wait runs out, then the next point
	/// is taken.
	/// </summary>
	private void view_scrl_ctrl(GameLib app)
	{
		for (int chr = 200; chr <= 201; chr++)
		{
			int slot = move_chr_chk(app, chr);
			if (slot < 0)
			{
				continue;
			}
			// Without the view lock nothing follows the view, so the move is dropped and the
			// script does not wait on it.
			if (app.scr_flg[KEY_DIR_SC_DN] == 0)
			{
				move_chr_kill(app, chr);
				continue;
			}
			if (app.view_x == app.view_object_x && app.view_y == app.view_object_y)
			{
				if (app.move_wait_time[slot] > 0)
				{
					app.move_wait_time[slot]--;
				}
				else if (app.move_pos_idx[slot] < app.move_pos_cnt[slot])
				{
					int idx = app.move_pos_idx[slot];
					app.view_object_x = app.move_pos_x[slot][idx];
					app.view_object_y = app.move_pos_y[slot][idx];
					view_scrl_spd = app.move_spd[slot][idx];
					if (app.move_jmp[slot][idx] != 0)
					{
						app.view_x = app.view_object_x;
						app.view_y = app.view_object_y;
					}
					app.move_wait_time[slot] = app.move_wait[slot][idx];
					app.move_pos_idx[slot]++;
				}
				else if (app.move_lop_flg[slot] != 0)
				{
					app.move_pos_idx[slot] = 0;
				}
				else
				{
					move_chr_kill(app, chr);
					continue;
				}
			}
			app.view_x = view_scrl_step(app.view_x, app.view_object_x, view_scrl_spd);
			app.view_y = view_scrl_step(app.view_y, app.view_object_y, view_scrl_spd);
			app.map_rewrite_flg = 1;
		}
	}

	/// <summary>
	/// One step of at most spd toward target; a speed of 0 or less jumps.
	/// </summary>
	private int view_scrl_step(int now, int target, int spd)
	{
		if (spd <= 0)
		{
			return target;
		}
		if (now < target)
		{
			now += spd;
			if (now > target)
			{
				now = target;
			}
		}
		else if (now > target)
		{
			now -= spd;
			if (now < target)
			{
				now = target;
			}
		}
		return now;
	}

	/// <summary>
	/// Scroll position that shows a 64-pixel character at (x, y) in the middle of the view,
	/// kept inside the scroll bounds, for the main and the mini-map view.
	/// </summary>
	private void scroll_base_pos_get(GameLib app, short x, short y)
	{
		int miniW = (int)app.mini_scr_put_dot_size_x;
		int miniH = (int)app.mini_scr_put_dot_size_y;
		app.scr_now_x = (short)gctrl_scroll_base_x_get(app, x, USER_KEY_BUTTON_MAX);
		app.scr_now_y = (short)gctrl_scroll_base_y_get(app, y, USER_KEY_BUTTON_MAX);
		app.scr_x = app.scr_now_x;
		app.scr_y = app.scr_now_y;
		app.mini_scr_x = view_scrl_clamp(x - (miniW - USER_KEY_BUTTON_MAX) / 2, app.scr_min_x, app.scr_max_x - miniW);
		app.mini_scr_y = view_scrl_clamp(y - (miniH - USER_KEY_BUTTON_MAX) / 2, app.scr_min_y, app.scr_max_y - miniH);
	}

	/// <summary>
	/// The upper bound first, so a map smaller than the view keeps its lower bound.
	/// </summary>
	private int view_scrl_clamp(int pos, int min, int max)
	{
		if (pos > max)
		{
			pos = max;
		}
		if (pos < min)
		{
			pos = min;
		}
		return pos;
	}

	//----------------------------------------------
	//	Map tables
	//----------------------------------------------
	/// <summary>
	/// World map position (scr_hensu[251]/[252]) set to the place of area num in map_pos_tbl
	/// (cells), so the next return to the world starts there. Unknown areas keep the old one.
	/// </summary>
	private void set_map_pos(GameLib app, short num)
	{
		if (map_pos_tbl == null || num <= 0 || num >= map_pos_tbl.Length || map_pos_tbl[num] == null)
		{
			return;
		}
		if (map_pos_tbl[num][0] == 0 && map_pos_tbl[num][1] == 0)
		{
			return;
		}
		app.scr_hensu[251] = (short)(map_pos_tbl[num][0] * USER_KEY_BUTTON_MAX);
		app.scr_hensu[252] = (short)(map_pos_tbl[num][1] * USER_KEY_BUTTON_MAX);
	}

	/// <summary>
	/// Encounter group of each cell. The file is laid out as the pattern file: width at byte 0,
	/// height at byte 2, then one signed byte per cell from byte 4, row after row; -1 is no
	/// encounter. map_emy_flg is set when any cell has a group.
	/// </summary>
	private void map_emy_tbl_get(GameLib app, short map_no, short pla_no)
	{
		int x, y;
		int w, h;
		int ofs = 4;
		for (x = 0; x < app.map_emy_data.Length; x++)
		{
			for (y = 0; y < app.map_emy_data[x].Length; y++)
			{
				app.map_emy_data[x][y] = -1;
			}
		}
		app.map_emy_flg = 0;
		// map_data_read leaves the buffer as it was for a map without this file; the cleared
		// header then reads as an empty map.
		app.any_buff[0] = app.any_buff[1] = app.any_buff[2] = app.any_buff[3] = 0;
		if (map_data_read(app, MAP_FILE_EMY_IDX, gctrl_map_idx_get(app, map_no, pla_no), app.any_buff) <= 0)
		{
			return;
		}
		w = app.any_buff[0] & 255;
		h = app.any_buff[2] & 255;
		for (y = 0; y < h; y++)
		{
			for (x = 0; x < w; x++)
			{
				sbyte grp = app.any_buff[ofs++];
				if (x < app.map_emy_data.Length && y < app.map_emy_data[x].Length)
				{
					app.map_emy_data[x][y] = grp;
					if (grp >= 0)
					{
						app.map_emy_flg = 1;
					}
				}
			}
		}
	}

	/// <summary>
	/// The two extra pattern layers (map_ex_data over the ground, map_ex2_data on top), in the
	/// pattern file's layout: 2-byte little-endian part numbers from byte 4, 65535 for an empty
	/// cell (-1 here). The first layer's hit class comes from chgWlk like the ground's.
	/// </summary>
	private void map_ex_ptn_tbl_get(GameLib app, short map_no, int pla_no)
	{
		int idx = gctrl_map_idx_get(app, map_no, pla_no);
		map_ex_layer_read(app, MAP_FILE_EX_IDX, idx, app.map_ex_data, app.map_ex_data_hit);
		map_ex_layer_read(app, MAP_FILE_EX2_IDX, idx, app.map_ex2_data, null);
		if (map_no <= 0)
		{
			world_map_cel_w = app.map_size_x;
			world_map_cel_h = app.map_size_y;
		}
	}

	private void map_ex_layer_read(GameLib app, int type, int idx, short[][] layer, short[][] hit)
	{
		int x, y, ptn;
		int w, h;
		int ofs = 4;
		for (x = 0; x < layer.Length; x++)
		{
			for (y = 0; y < layer[x].Length; y++)
			{
				layer[x][y] = -1;
				if (hit != null)
				{
					hit[x][y] = -1;
				}
			}
		}
		app.any_buff[0] = app.any_buff[1] = app.any_buff[2] = app.any_buff[3] = 0;
		if (map_data_read(app, type, idx, app.any_buff) <= 0)
		{
			return;
		}
		w = app.any_buff[0] & 255;
		h = app.any_buff[2] & 255;
		for (y = 0; y < h; y++)
		{
			for (x = 0; x < w; x++)
			{
				ptn = ((app.any_buff[ofs + 1] & 255) << 8) | (app.any_buff[ofs] & 255);
				ofs += 2;
				// Parts past the attribute table count as empty.
				if (ptn == 65535 || ptn >= 1500 || x >= layer.Length || y >= layer[x].Length)
				{
					continue;
				}
				layer[x][y] = (short)ptn;
				if (hit != null)
				{
					hit[x][y] = app.chgWlk[ptn];
				}
			}
		}
	}

	//----------------------------------------------
	//	World map picture
	//----------------------------------------------
	/// <summary>
	/// The current world's picture goes to image slot 1; the callers free it on leaving.
	/// </summary>
	private void world_map_show_init(GameLib app)
	{
		image_ptn_set_name_png(app, "set", 1, null, -1, world_map_img_tbl[get_now_world(app)], KEY_ALL_WORK_IDX);
	}

	/// <summary>
	/// Draws the world picture centred like mini_map_png_draw, the party's position and the
	/// destination under the warp list's cursor, and on the warp screen (phase 41) its list and
	/// yes/no buttons (tap keys 14 and 15, as its control reads them).
	/// </summary>
	private void world_map_show(GameLib app)
	{
		int tex = shared_data.all_img[1];
		int w = Iget_image_width(tex);
		int h = Iget_image_height(tex);
		int x = (screen_width - w) / 2 - screen_ofx;
		int y = (screen_height - h) / 2 - screen_ofy;
		int i;
		bool warpPha = (app.gamPha == KEY_DIR_27);
		bool listOn = warpPha ? (app.selMnu == 1 && app.selOdr == 0) : (app.mnuMax > 0);
		fillRectRGB(-screen_ofx, -screen_ofy, screen_width, screen_height, unchecked((int)0x99000000), 0, 1);
		if (tex != -1)
		{
			SprReq(tex, x, y, -1, -1, -1, -1, 0, 0, 100, 100, 0, -1, 0);
			// The party: the player on the world, else the world position kept in 251/252.
			if (app.scr_hensu[299] <= 0)
			{
				world_map_mark_draw(app, x, y, w, h, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], 16718311);
			}
			else
			{
				world_map_mark_draw(app, x, y, w, h, app.scr_hensu[251], app.scr_hensu[252], 16718311);
			}
			if (listOn)
			{
				int sel = warpPha ? ((app.genFlg != 0) ? app.warp_cur : app.menu_csr) : app.selOpt;
				if (sel >= 0 && sel < app.mnuMax)
				{
					int dest = app.shop_item_list[sel];
					// The warp lands at map_jump_pos_tbl (cells), as the warp itself reads it.
					if (map_jump_pos_tbl != null && dest >= 0 && dest < map_jump_pos_tbl.Length && map_jump_pos_tbl[dest] != null)
					{
						world_map_mark_draw(app, x, y, w, h, map_jump_pos_tbl[dest][0] * USER_KEY_BUTTON_MAX, map_jump_pos_tbl[dest][1] * USER_KEY_BUTTON_MAX, 16776960);
					}
				}
			}
			mini_map_waku_draw(app, x, y, w, h);
		}
		setFont(0, KEY_DIR_6);
		__setColor(app, 16777215);
		setShadowColor(app, 0);
		if (warpPha)
		{
			if (app.selMnu == 0 && app.selOdr == 0)
			{
				// The first screen: the button that opens the list (key 14, read with select).
				draw_win_cur_area(app, 170, 800, 300, 64, KEY_DIR_2, 2, 100, 14L);
				drawString_sub(app, japan ? "ワープ先を選ぶ" : "Choose destination", 320, 800 + 16, 9);
			}
			else if (app.selMnu == 0 && app.selOdr == 1)
			{
				// In a dungeon: the button that asks the escape question (key 14).
				draw_win_cur_area(app, 170, 800, 300, 64, KEY_DIR_2, 2, 100, 14L);
				drawString_sub(app, japan ? "脱出する" : "Escape", 320, 800 + 16, 9);
			}
			else if (listOn && app.genFlg == 0)
			{
				// Five rows from menu_idx_start, the cursor row on menu_csr.
				window_draw(app, 120, 200, 400, 5 * 72 + 16, 1, 0, 100);
				for (i = 0; i < 5 && app.menu_idx_start + i < app.mnuMax; i++)
				{
					int n = app.menu_idx_start + i;
					int dest = app.shop_item_list[n];
					// Each row is tap key 14 + i, which item_list_ctrl reads (key_def_tbl).
					if (n == app.menu_csr)
					{
						draw_win_cur_area(app, 128, 208 + i * 72, 384, 64, 16400, 3, 100, 14L + i);
						__setColor(app, 16776960);
					}
					else
					{
						draw_win_cur_area(app, 128, 208 + i * 72, 384, 64, KEY_DIR_2, 2, 100, 14L + i);
						__setColor(app, 16777215);
					}
					drawString_sub(app, japan ? mini_map_str[dest] : e_mini_map_str[dest], 320, 208 + i * 72 + 16, 9);
				}
			}
		}
		// Yes/no: a picked warp destination, or the escape question.
		if (warpPha ? (app.selMnu == 1 && (app.selOdr == 1 || app.genFlg != 0)) : (app.genFlg != 0))
		{
			world_map_ask_draw(app);
		}
	}

	/// <summary>
	/// A blinking marker for world position (px, py) on the picture at (x, y) of size w x h.
	/// </summary>
	private void world_map_mark_draw(GameLib app, int x, int y, int w, int h, int px, int py, int col)
	{
		int worldW = world_map_cel_w;
		int worldH = world_map_cel_h;
		if (app.scr_hensu[299] <= 0)
		{
			worldW = app.map_size_x;
			worldH = app.map_size_y;
		}
		if (worldW <= 0 || worldH <= 0)
		{
			return;
		}
		int mx = x + px * w / (worldW * USER_KEY_BUTTON_MAX);
		int my = y + py * h / (worldH * USER_KEY_BUTTON_MAX);
		int save = shared_data.fill_tex_no;
		shared_data.fill_tex_no = -1;
		__setColor(app, ((app.sysTim >> 2 & 1) != 0) ? col : 0);
		_fillRect(mx - 4, my - 4, 8, 8);
		__setColor(app, 0);
		shared_data.fill_tex_no = save;
	}

	private void world_map_ask_draw(GameLib app)
	{
		for (int i = 0; i < 2; i++)
		{
			int winType = KEY_DIR_2;
			int curType = 2;
			__setColor(app, 16777215);
			if (i == app.selAsk)
			{
				winType = 16400;
				curType = 3;
				__setColor(app, 16776960);
			}
			draw_win_cur_area(app, 60 + i * 280, 800, 240, 64, winType, curType, 100, 14L + i);
			// Answer 0 goes back, answer 1 goes.
			drawString_sub(app, japan ? ask_str2[1 - i] : e_ask_str2[1 - i], 60 + i * 280 + 120, 800 + 16, 9);
		}
	}

	//----------------------------------------------
	//	Tap-to-move route (called through GSYS)
	//----------------------------------------------
	/// <summary>
	/// Mode 0 drops the route. Mode 1 (new map, battle, menus) also drops the hit cache, the
	/// re-plan wait and the remembered positions.
	/// </summary>
	public void route_ctrl_init(int mode)
	{
		route_path_cnt = 0;
		route_path_idx = 0;
		route_goal_x = -1;
		route_goal_y = -1;
		route_talk_chr = -1;
		if (mode != 0)
		{
			route_w = 0;
			route_h = 0;
			route_key_wait = 0;
			route_old_tx = -1;
			route_old_ty = -1;
			route_last_px = -1;
			route_last_py = -1;
		}
	}

	/// <summary>
	/// Per frame on the field: the re-plan wait runs down, and once it is out a player who left
	/// the route (a slide, a push, a warp) gets a new one from his last grid tile to the goal.
	/// </summary>
	public void route_ctrl_exec()
	{
		GameLib app = gameLibWork;
		if (route_key_wait > 0)
		{
			route_key_wait--;
			return;
		}
		if (app.sys_save[KEY_DIR_14] == 1 || route_path_cnt <= 0 || route_old_tx < 0)
		{
			return;
		}
		if (route_path_find(route_old_tx, route_old_ty, route_path_idx) < 0)
		{
			int gx = route_goal_x;
			int gy = route_goal_y;
			if (!route_buf_set(app) || !route_search(app, route_old_tx, route_old_ty, gx, gy))
			{
				route_ctrl_init(0);
			}
			route_key_wait = ROUTE_REPLAN_WAIT;
		}
	}

	/// <summary>
	/// Plans a route from the player at (x, y) to the tapped tile (tx, ty). Returns the goal in
	/// pixels, negated when the tapped tile cannot be reached and the nearest reachable tile is
	/// used instead, or (-1, -1) for no route. A negative tx asks again for the kept goal after a
	/// map wrap moved the player. hit 9999 is a blocked tile tapped from a vehicle.
	/// </summary>
	public Pnt.Point2D next_map_posi_get(short x, short y, int tx, int ty, int hit)
	{
		GameLib app = gameLibWork;
		Pnt.Point2D ret = new Pnt.Point2D(-1, -1);
		int sx = (x + ROUTE_CEL / 2) / ROUTE_CEL;
		int sy = (y + ROUTE_CEL / 2) / ROUTE_CEL;
		int gx;
		int gy;
		bool moved = false;
		if (tx < 0 || ty < 0)
		{
			if (route_goal_x < 0 || route_last_px < 0)
			{
				return ret;
			}
			// The goal moves with the player's jump, rounded to the grid.
			gx = route_goal_x + route_jump_get(x, route_last_px);
			gy = route_goal_y + route_jump_get(y, route_last_py);
			moved = true;
		}
		else
		{
			if (hit == 9999)
			{
				route_ctrl_init(0);
				return ret;
			}
			gx = tx / ROUTE_CEL;
			gy = ty / ROUTE_CEL;
		}
		route_last_px = x;
		route_last_py = y;
		route_talk_chr = hit;
		if (!route_buf_set(app) || !route_search(app, sx, sy, gx, gy))
		{
			route_ctrl_init(0);
			return ret;
		}
		ret.x = route_goal_x * ROUTE_CEL;
		ret.y = route_goal_y * ROUTE_CEL;
		if (moved || route_goal_x != gx || route_goal_y != gy)
		{
			ret.x = -ret.x;
			ret.y = -ret.y;
		}
		return ret;
	}

	/// <summary>
	/// Next waypoint for the player at (x, y): the end of the straight run ahead on the route,
	/// or (-1, -1) when the route is done or gone. A player off the route gets a new one.
	/// </summary>
	public Pnt.Point2D next_map_posi_ctrl(int x, int y)
	{
		GameLib app = gameLibWork;
		Pnt.Point2D ret = new Pnt.Point2D(-1, -1);
		int tx = (x + ROUTE_CEL / 2) / ROUTE_CEL;
		int ty = (y + ROUTE_CEL / 2) / ROUTE_CEL;
		int i;
		route_last_px = x;
		route_last_py = y;
		if (route_path_cnt <= 0)
		{
			return ret;
		}
		i = route_path_find(tx, ty, route_path_idx);
		if (i < 0)
		{
			if (!route_buf_set(app) || !route_search(app, tx, ty, route_goal_x, route_goal_y))
			{
				route_ctrl_init(0);
				return ret;
			}
			i = 0;
		}
		route_path_idx = i;
		if (i >= route_path_cnt - 1)
		{
			route_ctrl_init(0);
			return ret;
		}
		int d = route_path[i + 1] - route_path[i];
		int j = i + 1;
		while (j + 1 < route_path_cnt && route_path[j + 1] - route_path[j] == d)
		{
			j++;
		}
		ret.x = route_path[j] % route_w * ROUTE_CEL;
		ret.y = route_path[j] / route_w * ROUTE_CEL;
		return ret;
	}

	/// <summary>
	/// The player's position when a tap is taken; a later jump from it is a map wrap.
	/// </summary>
	public void next_map_old_set(short x, short y)
	{
		route_last_px = x;
		route_last_py = y;
	}

	/// <summary>
	/// The grid tile (32-pixel units) the player last stood on exactly.
	/// </summary>
	public void next_map_posi_set_old(int tx, int ty)
	{
		route_old_tx = tx;
		route_old_ty = ty;
		route_last_px = tx * ROUTE_CEL;
		route_last_py = ty * ROUTE_CEL;
	}

	/// <summary>
	/// 1 when the player's footprint can stand one grid step (dx, dy) from (x, y), else 0.
	/// </summary>
	public int easy_map_chk(int x, int y, int dx, int dy)
	{
		return route_pass_get(gameLibWork, x / ROUTE_CEL + dx, y / ROUTE_CEL + dy) != 0 ? 1 : 0;
	}

	/// <summary>
	/// 1 when the 64x64 footprint at grid node (cx, cy) is passable: no solid character but the
	/// tapped one on its corners (the walk's chr_hit_chk test), no warp but at the goal node
	/// (worp_hit_chk), then on foot by land_hit_chk4, in a vehicle by the player's map_hit_get
	/// rules for each cell it covers.
	/// </summary>
	private int route_pass_get(GameLib app, int cx, int cy)
	{
		if (cx < 0 || cy < 0 || cx > app.map_size_x * 2 - 2 || cy > app.map_size_y * 2 - 2)
		{
			return 0;
		}
		for (int k = 0; k < 4; k++)
		{
			int px = cx * ROUTE_CEL + (k & 1) * (app.gchr_atr_size_x[app.plyIdx] - 1);
			int py = cy * ROUTE_CEL + (k >> 1) * (app.gchr_atr_size_y[app.plyIdx] - 1);
			if (chr_hit_chk_sub(app, app.plyIdx, (short)px, (short)py, 2, 0, route_talk_chr) >= 0)
			{
				return 0;
			}
		}
		if ((cx != route_goal_x || cy != route_goal_y) && worp_hit_chk(app, app.plyIdx, (short)(cx * ROUTE_CEL), (short)(cy * ROUTE_CEL), 0) >= 0)
		{
			return 0;
		}
		if (app.scr_flg[KEY_DIR_23] == 0)
		{
			return land_hit_chk4(app, app.plyIdx, cx * ROUTE_CEL, cy * ROUTE_CEL) != 0 ? 1 : 0;
		}
		for (int mx = cx / 2; mx <= (cx + 1) / 2; mx++)
		{
			for (int my = cy / 2; my <= (cy + 1) / 2; my++)
			{
				if (map_hit_get(app, app.plyIdx, mx, my, 0) >= app.atrWlk[1])
				{
					return 0;
				}
			}
		}
		return 1;
	}

	private int route_pass_chk(GameLib app, int cx, int cy)
	{
		int i = cy * route_w + cx;
		if (route_hit_buf[i] == 0)
		{
			route_hit_buf[i] = (sbyte)((route_pass_get(app, cx, cy) != 0) ? 1 : 2);
		}
		return (route_hit_buf[i] == 1) ? 1 : 0;
	}

	/// <summary>
	/// Sizes the work for the current map and clears the hit cache, so a search reads the map as
	/// it is now (doors and switches change it). False for a map with no cells.
	/// </summary>
	private bool route_buf_set(GameLib app)
	{
		int w = app.map_size_x * 2 - 1;
		int h = app.map_size_y * 2 - 1;
		if (w <= 0 || h <= 0)
		{
			route_w = route_h = 0;
			return false;
		}
		if (route_hit_buf == null || route_hit_buf.Length < w * h)
		{
			route_hit_buf = new sbyte[w * h];
			route_dist = new int[w * h];
			route_que = new int[w * h];
			route_path = new int[w * h];
			route_path_cnt = 0;
		}
		else if (route_w != w || route_h != h)
		{
			route_path_cnt = 0;
		}
		route_w = w;
		route_h = h;
		System.Array.Clear(route_hit_buf, 0, w * h);
		return true;
	}

	/// <summary>
	/// Breadth-first search from (sx, sy). The goal, or when it cannot be reached the reached
	/// node nearest to it, is walked back to the start down the step counts, keeping the last
	/// direction where it still leads down, so the route is made of long straight runs. False
	/// when no node other than the start is chosen.
	/// </summary>
	private bool route_search(GameLib app, int sx, int sy, int gx, int gy)
	{
		int w = route_w;
		int n = route_w * route_h;
		int head = 0;
		int tail = 0;
		int d, k;
		sx = view_scrl_clamp(sx, 0, route_w - 1);
		sy = view_scrl_clamp(sy, 0, route_h - 1);
		gx = view_scrl_clamp(gx, 0, route_w - 1);
		gy = view_scrl_clamp(gy, 0, route_h - 1);
		route_goal_x = gx;
		route_goal_y = gy;
		for (k = 0; k < n; k++)
		{
			route_dist[k] = -1;
		}
		int s = sy * w + sx;
		int best = s;
		int bestLen = System.Math.Abs(sx - gx) + System.Math.Abs(sy - gy);
		route_dist[s] = 0;
		route_que[tail++] = s;
		while (head < tail && bestLen > 0)
		{
			int c = route_que[head++];
			int cx = c % w;
			int cy = c / w;
			int len = System.Math.Abs(cx - gx) + System.Math.Abs(cy - gy);
			if (len < bestLen)
			{
				best = c;
				bestLen = len;
				if (len == 0)
				{
					break;
				}
			}
			for (d = 0; d < 4; d++)
			{
				int nx = cx + route_dx_tbl[d];
				int ny = cy + route_dy_tbl[d];
				if (nx < 0 || ny < 0 || nx >= route_w || ny >= route_h)
				{
					continue;
				}
				int ni = ny * w + nx;
				if (route_dist[ni] != -1 || route_pass_chk(app, nx, ny) == 0)
				{
					continue;
				}
				route_dist[ni] = route_dist[c] + 1;
				route_que[tail++] = ni;
			}
		}
		if (best == s)
		{
			return false;
		}
		int cnt = route_dist[best] + 1;
		int p = best;
		int dir = -1;
		for (k = cnt - 1; k >= 0; k--)
		{
			route_path[k] = p;
			if (k == 0)
			{
				break;
			}
			int px = p % w;
			int py = p / w;
			int next = -1;
			for (int t = 0; t < 5 && next == -1; t++)
			{
				d = (t == 0) ? dir : t - 1;
				if (d < 0)
				{
					continue;
				}
				int nx = px + route_dx_tbl[d];
				int ny = py + route_dy_tbl[d];
				if (nx < 0 || ny < 0 || nx >= route_w || ny >= route_h)
				{
					continue;
				}
				if (route_dist[ny * w + nx] == route_dist[p] - 1)
				{
					next = ny * w + nx;
					dir = d;
				}
			}
			p = next;
		}
		route_path_cnt = cnt;
		route_path_idx = 0;
		route_goal_x = best % w;
		route_goal_y = best / w;
		return true;
	}

	/// <summary>
	/// Index of node (tx, ty) on the route, looked for from idx on and then from the start; -1
	/// when it is not on it.
	/// </summary>
	private int route_path_find(int tx, int ty, int idx)
	{
		if (route_path_cnt <= 0 || tx < 0 || ty < 0 || tx >= route_w || ty >= route_h)
		{
			return -1;
		}
		int node = ty * route_w + tx;
		int i;
		for (i = (idx < 0 ? 0 : idx); i < route_path_cnt; i++)
		{
			if (route_path[i] == node)
			{
				return i;
			}
		}
		for (i = 0; i < idx && i < route_path_cnt; i++)
		{
			if (route_path[i] == node)
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// Grid steps of a jump from old to now larger than two cells (a map wrap), else 0.
	/// </summary>
	private int route_jump_get(int now, int old)
	{
		int jump = now - old;
		if (System.Math.Abs(jump) <= USER_KEY_BUTTON_MAX * 2)
		{
			return 0;
		}
		if (jump < 0)
		{
			return -((-jump + ROUTE_CEL / 2) / ROUTE_CEL);
		}
		return (jump + ROUTE_CEL / 2) / ROUTE_CEL;
	}
}
