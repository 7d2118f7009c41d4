/*
 * Handles two jobs: premium-ticket bookkeeping with its reward screen, and loading, drawing and
 * scrolling field maps. The ticket count is mirrored into ticket_hensu and ticket_hensuD1 and
 * saved in sys_save[156] with an offset of 23. AddTicket writes the count and saves it, and
 * SetTicket rebuilds the mirrors from the saved byte. Map loaders turn a map and place into a flat
 * index for map_data_read, which reads kind 0 (tiles), 3 (scroll areas), 4 (warps) or 7 (heights).
 * gctrl_map_ptn_tbl_get translates tiles through chgWlk, so gctrl_map_png_set must build chgWlk
 * for the same map first. The scroll methods clamp scr_now_x/y to the scr_min/scr_max bounds that
 * gctrl_map_stop_set chooses.
 */
using UnityEngine;

public partial class gameSystem
{

	// per map picture: attribute file, then the two map images
	private string[][] map_atr_file_table = {
		new string[] { "map_000_atr", "map_000_img0", "map_000_img1" },
		new string[] { "map_001_atr", "map_001_img0", "map_001_img1" },
		new string[] { "map_002_atr", "map_002_img0", "map_002_img1" },
		new string[] { "map_003_atr", "map_003_img0", "map_003_img1" }
	};

	// places (sub-maps) of each map
	private sbyte[] map_pla_cnt_tbl = { 1, 1, 1, 1 };

	/// <summary>
	/// Maps each of the 11 bytes in a warp record to a field slot of map_worp; a negative entry
	/// drops that byte.
	/// </summary>
	private short[] worp_data_get_tbl;

	// (map << 2 | place, picture) pairs where a place uses another map's picture; ends at -1
	private short[][] map_file_chg_tbl = {
		new short[] { -1, -1 }
	};

	/// <summary>
	/// Grants tickets once per event value. When the saved marker sys_save[157] is below the
	/// "EVENT" value, the "DATE" value decides what happens. 99 records the marker and grants
	/// nothing. A positive value records it and grants that many tickets. Zero or less leaves the
	/// marker alone, so the check runs again next time. Example: EVENT 3, marker 2, DATE 5 sets the
	/// marker to 3, adds 5 tickets and returns true; the next call sees 3 &lt; 3 is false and
	/// returns false.
	/// </summary>
	private bool CheckGatyaTicket(gameSystem.GameLib app){   
	    int TICKET_VALUE = 0;

	    int checkCount;
	    gameSystem.VersionData checkValue = get_VersionData("EVENT");
	    gameSystem.VersionData event_calendar = get_VersionData("DATE");
	    if(checkValue != null && event_calendar != null){
	        if(app.sys_save[157] < checkValue.value[0]){
	            checkCount = event_calendar.value[0];
	            if(checkCount == 99){
	                // Storing the event value as the marker makes later calls with the same value
	                // skip this block.
	                app.sys_save[157] = (sbyte)(checkValue.value[0] + TICKET_VALUE);
	                return false;
	            }
	            else 
	            if(checkCount > 0){
	                app.sys_save[157] = (sbyte)(checkValue.value[0] + TICKET_VALUE);
	                AddTicket(app, checkCount);
	                app.ticket_num=(sbyte)checkCount;
	                return true;
	            }
	        }
	        return false;
	    }
	    else {
	        return false;
	    }
	}

	/// <summary>
	/// Runs once per frame while the reward screen is up. It draws the window and messages until
	/// ticket_num drops to zero, then leaves the phase.
	/// </summary>
	private void GatyaTicketPhase(gameSystem.GameLib app) {
	    int i;
		int _WIND_Y = 256;
	    // A trigger on any key in this mask zeroes the count, so the exit below happens in this
	    // same call.
	    if ((app.joyTrg & 17408L) != 0L) {
	        app.ticket_num = 0;
	    }
	    if (app.ticket_num <= 0) {
	        // Menu choice 6 goes straight to phase 6; every other choice goes through
	        // changeNextPhasePhaTit.
	        if (selNumMemEula == 6) {
	            app.gamPha = 6;
	        }
	        else {
	            changeNextPhasePhaTit(app, selNumMemEula, false);
	        }
	        return;
	    }
		string[] GATYA_TICKET_MSG_JA;
		GATYA_TICKET_MSG_JA = new string[] {
	        "プレミアムチケットが" + (get_str_large_num(app, app.ticket_num, 1)).ToString() + "枚プレゼントされました。",
				"",
				"",
				"【メニュー】⇒【ショップ】⇒【ふくびき生成に挑戦！！】",
				"から、プレミアムチケットを消費して武器や防具、成長盤、",
				"アクセサリなどが入手できます！",
				"", 
				"",
		};
		string[] GATYA_TICKET_MSG_EN;
		GATYA_TICKET_MSG_EN = new string[] {
	        "Received Premium Ticket x"+ get_str_large_num(app, app.ticket_num, 1) + " as a present.",
				"",
				"",
			"Play the Lottery in the Shop section of the menu!",
				"Using Premium Tickets will net the party",
				"equipment, growth plates, accessories, etc!",
				"", 
				"",
		};
	    fillRectRGB(0 + 0, 0 + 0, 640, 960, -1308622848, 0, 1);
	    // The window height grows with the line count: 8 lines give 168 + 9*24 = 384. The Japanese
	    // array's length sizes both languages; the two arrays have the same 8 entries.
	    window_draw(app, 0, _WIND_Y, 640, 168 + (GATYA_TICKET_MSG_JA.Length+1) * 24, 128, 2, 100);

	    if(japan){
			__setColor(app, 0xffffff);
		   	setShadowColor(app, 0);

		    // The title sits 40 below the window top; message lines start 48 lower and are 24
		    // apart.
		    drawString_sub(app, "----プレミアムチケットプレゼント----", (640)/2, _WIND_Y + 40, 0x9);

	        for (i = 0; i < GATYA_TICKET_MSG_JA.Length; i++)
			    drawString_sub(app, GATYA_TICKET_MSG_JA[i], (640)/2, _WIND_Y + 40+48+(i)*24, 0x9);
	    }
	    else {
	        __setColor(app, 0xffffff);
	        setShadowColor(app, 0);
	        
	        drawString_sub(app, "----Premium Ticket----", (640)/2, _WIND_Y + 40, 0x9);

	        for (i = 0; i < GATYA_TICKET_MSG_EN.Length; i++)
	            drawString_sub(app, GATYA_TICKET_MSG_EN[i], (640)/2, _WIND_Y + 40+48+(i)*24, 0x9);
	    }
	    __setColor(app, 0xffff00);
	    if(japan){
	        // The note goes one line past the last message: 256 + 88 + 9*24 = 560.
	        drawStringCenter("※プレミアムチケットはセーブファイル間で共有されます。",(640)/2, _WIND_Y + (40+48) + (GATYA_TICKET_MSG_JA.Length+1)*24);
	    }
	    else {
	        drawStringCenter("※Premium Tickets are shared between save files.",(640)/2, _WIND_Y + (40+48) + (GATYA_TICKET_MSG_JA.Length+1)*24);
	    }
	    // sysTim / 4 % 5 moves the pattern down 0 to 4 pixels, one step every 4 ticks, then jumps
	    // back.
	    draw_ptn(app, 204, 600, _WIND_Y + 120+48-30 + (GATYA_TICKET_MSG_JA.Length+1)*24 + app.sysTim / 4 % 5);


	    sys_key_req(14, (-screen_ofx) + 0, (-screen_ofy) + 0, screen_width, screen_height, 1, 2);
	}

	/// <summary>
	/// Clears the saved count and all three mirrors. AddTicket(app, 0) then stores 23 (a count of
	/// 0) and saves. SetTicket reloads the mirrors from that byte and fills ticket_hensuD2 with
	/// random values.
	/// </summary>
	private void InitTicket(gameSystem.GameLib app) {
	    int i;
		app.sys_save[156]	= 0;

	    for (i = 0; i < app.ticket_hensu.Length; i++) {
	        app.ticket_hensu[i]	= 0;
	    }
	    for (i = 0; i < app.ticket_hensuD1.Length; i++) {
	        app.ticket_hensuD1[i]	= 0;
	    }
	    for (i = 0; i < app.ticket_hensuD2.Length; i++) {
	        app.ticket_hensuD2[i]	= 0;
	    }

	    AddTicket(app, 0);
	    SetTicket(app);
	}

	public int GetTicket(gameSystem.GameLib app) {
 		return app.ticket_hensu[KEY_DIR_3];    
	}

	/// <summary>
	/// Adds value to the current count and caps the sum at 99; only the upper end is capped.
	/// Example: 95 + 10 gives 99, and sys_save[156] becomes 122. ticket_hensuD2 gets value added to
	/// each entry with no cap. Afterwards the first 0x100 bytes of sys_save are saved.
	/// </summary>
	private void AddTicket(gameSystem.GameLib app, int value) {
	    sbyte v;
	    int i;
	    int data;

		data = app.ticket_hensu[KEY_DIR_3] + value;

	    v = (sbyte)((data<=99)? (sbyte)data:(sbyte)99);

	    for (i = 0; i < app.ticket_hensu.Length; i++) {
	        app.ticket_hensu[i]	= v;
	    }
	    for (i = 0; i < app.ticket_hensuD1.Length; i++) {
	        app.ticket_hensuD1[i]	= v;
	    }
	    for (i = 0; i < app.ticket_hensuD2.Length; i++) {
			app.ticket_hensuD2[i] = (sbyte)(app.ticket_hensuD2[i] + value);
	    }
	    // The saved byte holds count + 23; SetTicket subtracts the 23 again.
	    app.sys_save[156]	= (sbyte)((v)+23) ;
	    data_idx_save(app, app.sys_save, 0, 0, 0x100);

	}

	/// <summary>
	/// Rebuilds the ticket mirrors from the saved byte. A byte below 23 is first raised to 23, so
	/// it reads as a count of 0. ticket_hensuD2 gets fresh srnd(app) % 99 values rather than saved
	/// ones.
	/// </summary>
	private void SetTicket(gameSystem.GameLib app) {
 	    sbyte v; int i;

	    if (app.sys_save[156] < 23) {
	        app.sys_save[156]	= 23;
	    }

	    v = (sbyte)(app.sys_save[156] - 23);
	    for (i = 0; i < app.ticket_hensu.Length; i++) {
	        app.ticket_hensu[i]	= v;
	    }
	    for (i = 0; i < app.ticket_hensuD1.Length; i++) {
	        app.ticket_hensuD1[i]	= v;
	    }
	    for (i = 0; i < app.ticket_hensuD2.Length; i++) {
	        app.ticket_hensuD2[i]	= (sbyte)(srnd(app) % 99);
	    }

	    app.ticket_hensu[KEY_DIR_3] = v;
	}

	private bool isCracked() {
		return false;
	}

	/// <summary>
	/// Draws one map cell from the image in slot KEY_DIR_ANA_ALL. The source is column idx %
	/// map_haba and row idx / map_haba, each times USER_KEY_BUTTON_MAX, plus ofsx/ofsy. Example, if
	/// map_haba were 10: idx 23 is column 3, row 2.
	/// </summary>
	private void drawImageMap(gameSystem.GameLib app, int idx, int x, int y, int ofsx, int ofsy, int szx, int szy)
	{
		int num = -this.screen_ofx;
		int num2 = -this.screen_ofy;
		int num3 = app.scr_put_dot_size_y;
		// When layer 1 is zoomed or zoom_normal_flg is set, the culling bounds widen by half a
		// screen to the left, to the top and at the bottom.
		if (this.layer_zoom[1] != 1f || this.zoom_normal_flg != 0)
		{
			num = -this.screen_ofx - this.screen_width / 2;
			num2 = -this.screen_ofy - this.screen_height / 2;
			num3 = app.scr_put_dot_size_y + this.screen_height / 2;
		}
		// Skips negative indexes and cells wholly left of or above the view, or starting at or
		// below its bottom edge. There is no right-edge test.
		if (idx < 0 || x + szx < num || y + szy < num2 || y >= num3)
		{
			return;
		}
		if (this.shared_data.all_img[KEY_DIR_ANA_ALL] != -1)
		{
			// The low 15 bits are the texture number; bit 15 is added only for spr_req_font_set.
			this.shared_data.map_write_texture = (int)(this.shared_data.all_img[KEY_DIR_ANA_ALL] & 32767);
			spr_req_font_set((int)(this.shared_data.map_write_texture | 32768));
			drawAtPointMapBuff_Write(this.shared_data.map_write_texture, x, y, idx % app.map_haba * USER_KEY_BUTTON_MAX + ofsx, idx / app.map_haba * USER_KEY_BUTTON_MAX + ofsy, szx, szy, 1);
		}
	}

	/// <summary>
	/// Scaled version for the mini map. It skips the zoom widening and the unloaded-slot check, and
	/// draws each cell at szx/szy divided by mini_map_zoom.
	/// </summary>
	private void drawImageMapSml(gameSystem.GameLib app, int idx, int x, int y, int ofsx, int ofsy, int szx, int szy)
	{
		if (idx < 0 || x + szx < -this.screen_ofx || y + szy < -this.screen_ofy || y >= app.scr_put_dot_size_y)
		{
			return;
		}
		this.shared_data.map_write_texture = (int)(this.shared_data.all_img[KEY_DIR_ANA_ALL] & 32767);
		spr_req_font_set((int)(this.shared_data.map_write_texture | 32768));
		drawAtPointMapBuff_WriteScale(this.shared_data.map_write_texture, x, y, idx % app.map_haba * USER_KEY_BUTTON_MAX + ofsx, idx / app.map_haba * USER_KEY_BUTTON_MAX + ofsy, szx, szy, szx / app.mini_map_zoom, szy / app.mini_map_zoom, 1);
	}

	/// <summary>
	/// Uses the same culling as drawImageMap but draws from slot KEY_DIR_ANA_ALL2 through SprReq at
	/// 100% scale.
	/// </summary>
	private void drawImageMapUP(gameSystem.GameLib app, int idx, int x, int y, int ofsx, int ofsy, int szx, int szy)
	{
		int num = -this.screen_ofx;
		int num2 = -this.screen_ofy;
		int num3 = app.scr_put_dot_size_y;
		if (this.layer_zoom[1] != 1f || this.zoom_normal_flg != 0)
		{
			num = -this.screen_ofx - this.screen_width / 2;
			num2 = -this.screen_ofy - this.screen_height / 2;
			num3 = app.scr_put_dot_size_y + this.screen_height / 2;
		}
		if (idx < 0 || x + szx < num || y + szy < num2 || y >= num3)
		{
			return;
		}
		this.SprReq(this.shared_data.all_img[KEY_DIR_ANA_ALL2], x, y, idx % app.map_haba * USER_KEY_BUTTON_MAX + ofsx, idx / app.map_haba * USER_KEY_BUTTON_MAX + ofsy, szx, szy, 0, 0, 100, 100, 0, y, 0);
	}

	private void draw_ptn_zoom(gameSystem.GameLib app, int ptn, int x, int y, int zoom)
	{
		this.draw_ptn_sub(app, ptn, x, y, (int)app.all_idx[ptn], zoom);
	}

	private void draw_ptn_sub(gameSystem.GameLib app, int ptn, int x, int y, int img, int zoom)
	{
		if (this.shared_data.all_img[img] == -1)
		{
			return;
		}
		// Each pattern takes 4 values in all_ptn: source x, y, width and height.
		int num = ptn * 4;
		// zoom is a percentage and the division is integer. 200 halves the source rectangle, while
		// 150 leaves it as at 100, and so does any zoom below 100.
		int zoomRate = System.Math.Max(1, zoom / 100);
		int num2 = app.all_ptn[num] / zoomRate;
		int num3 = app.all_ptn[num + 1] / zoomRate;
		int num4 = app.all_ptn[num + 2] / zoomRate;
		int num5 = app.all_ptn[num + 3] / zoomRate;
		this.SprReq(this.shared_data.all_img[img], x, y, num2, num3, num4, num5, 0, 0, zoom, zoom, 0, -1, 0);
	}

	/// <summary>
	/// Reads byte 2 of the 4-byte chr_ptn record as unsigned and doubles it; 0x90 gives 288. The
	/// height method does the same with byte 3.
	/// </summary>
	private int get_chr_ptn_width(gameSystem.GameLib app, int pat)
	{
		int num = pat * 4;
		int num2 = ((int)this.chr_ptn[num + 2] & 255) * 2;
		return num2;
	}

	private int get_chr_ptn_height(gameSystem.GameLib app, int pat)
	{
		int num = pat * 4;
		int num2 = ((int)this.chr_ptn[num + 3] & 255) * 2;
		return num2;
	}

	/// <summary>
	/// Counts the places of all earlier maps (at most KEY_DIR_25 of them), then adds the place
	/// number. With one place per map, map 2 place 0 gives 2.
	/// </summary>
	private int gctrl_map_idx_get(gameSystem.GameLib app, int map_no, int pla_no)
	{
		int num = 0;
		int i;
		i = 0;
		while (i < map_no && i < KEY_DIR_25)
		{
			num += this.map_pla_cnt_tbl[i];
			i++;
		}
		num += pla_no;
		return num;
	}

	/// <summary>
	/// A kind-3 record is a count byte, then per area four 2-byte values read with bdat_get: left,
	/// top, right, bottom in cells. Each is multiplied by USER_KEY_BUTTON_MAX to get pixels. Areas
	/// are parsed only when the count is at most KEY_DIR_ANA_ALL.
	/// </summary>
	private void gctrl_map_stop_get(gameSystem.GameLib app, int map_no, int pla_no)
	{
		int num2 = this.map_data_read(app, 3, this.gctrl_map_idx_get(app, map_no, pla_no), app.any_buff);
		app.map_stop_no = (sbyte)pla_no;
		app.scr_stop_cnt = 0;
		if (num2 > 0)
		{
			app.scr_stop_cnt = app.any_buff[0];
			if (app.scr_stop_cnt <= KEY_DIR_ANA_ALL)
			{
				int num3 = 1;
				for (int i = 0; i < app.scr_stop_cnt; i++)
				{
					for (int j = 0; j < 4; j++)
					{
						app.scr_stop[i][j] = (short)this.bdat_get(app, app.any_buff, num3, 2);
						app.scr_stop[i][j] = (short)(app.scr_stop[i][j] * USER_KEY_BUTTON_MAX);
						num3 += 2;
					}
				}
			}
		}
		// -1 means no area is chosen until gctrl_map_stop_set runs.
		app.scr_stop_idx = -1;
	}

	/// <summary>
	/// Chooses the first area containing (x, y); left and top are inclusive, right and bottom
	/// exclusive. If none matches, it leaves index 0.
	/// </summary>
	private void gctrl_map_stop_set_sub(gameSystem.GameLib app, short x, short y)
	{
		app.scr_stop_idx = 0;
		for (int i = 0; i < app.scr_stop_cnt; i++)
		{
			if (x >= app.scr_stop[i][0] && x < app.scr_stop[i][2] && y >= app.scr_stop[i][1] && y < app.scr_stop[i][3])
			{
				app.scr_stop_idx = i;
				break;
			}
		}
	}

	/// <summary>
	/// Like the _sub variant, but also copies the matching area into the scroll bounds. If no area
	/// matches, the bounds become the whole map in pixels and scr_stop_idx stays 0.
	/// </summary>
	private void gctrl_map_stop_set(gameSystem.GameLib app, short x, short y)
	{
		app.scr_stop_idx = 0;
		int i;
		for (i = 0; i < app.scr_stop_cnt; i++)
		{
			if (x >= app.scr_stop[i][0] && x < app.scr_stop[i][2] && y >= app.scr_stop[i][1] && y < app.scr_stop[i][3])
			{
				app.scr_stop_idx = i;
				app.scr_min_x = app.scr_stop[i][0];
				app.scr_min_y = app.scr_stop[i][1];
				app.scr_max_x = app.scr_stop[i][2];
				app.scr_max_y = app.scr_stop[i][3];
				break;
			}
		}
		if (i >= app.scr_stop_cnt)
		{
			app.scr_min_x = (app.scr_min_y = 0);
			app.scr_max_x = (short)(app.map_size_x * USER_KEY_BUTTON_MAX);
			app.scr_max_y = (short)(app.map_size_y * USER_KEY_BUTTON_MAX);
		}
	}

	/// <summary>
	/// A kind-4 record is a count byte, then 11 bytes per warp. The read position advances even for
	/// bytes the table drops. Warps are loaded only when there are at most 102.
	/// </summary>
	private void gctrl_map_worp_get(gameSystem.GameLib app, int map_no, int pla_no)
	{
		int num2 = this.map_data_read(app, 4, this.gctrl_map_idx_get(app, map_no, pla_no), app.any_buff);
		app.map_worp_make_flg = 0;
		app.map_worp_cnt = 0;
		if (num2 > 0)
		{
			app.map_worp_cnt = app.any_buff[0];
			if (app.map_worp_cnt <= 102)
			{
				int num3 = 1;
				for (int i = 0; i < app.map_worp_cnt; i++)
				{
					for (int j = 0; j < 11; j++)
					{
						int num4 = (int)this.worp_data_get_tbl[j];
						if (num4 >= 0)
						{
							app.map_worp[i][num4] = app.any_buff[num3];
						}
						num3++;
					}
				}
			}
		}
	}

	private void gctrl_map_height_get(gameSystem.GameLib app, int map_no, int pla_no)
	{
		int num2 = 0;
		int num3 = 0;
		int num4 = 0;
		int num5 = 0;
		int num6 = 0;
		int num7 = 0;
		// Retries a read that returns 0, up to KEY_DIR_ANA_ALL times. If every try fails, the size
		// stays 0 and no heights are written.
		while (num2 == 0 && num3 < KEY_DIR_ANA_ALL)
		{
			
			int data;
			
			data = this.gctrl_map_idx_get(app, map_no, pla_no);
			Debug.LogError ("## EXE MN:"+data );

			num2 = this.map_data_read(app,7,data,app.any_buff);
			if (num2 > 0)
			{
				num4 = (short)(app.any_buff[0] & 255);
				num5 = (short)(app.any_buff[1] & 255);
				
			}
			else
			{
				num3++;
			}
		}
		num6 = 0;
		int i = 2;
		int num10 = 0;
		// Heights are 4-bit values, two per byte, high nibble first, filled row by row. num10
		// carries across rows, so with an odd width a byte's low nibble starts the next row. A
		// stored 0 becomes 14, so byte 0x30 yields 3 and 14.
		for (int j = 0; j < num5; j++)
		{
			for (int k = 0; k < num4; k++)
			{
				if ((num10 & 1) == 0)
				{
					num6 = app.any_buff[i++] & 255;
					num7 = num6 >> 4;
				}
				else
				{
					num7 = (num6 & 15);
				}
				num10++;
				if (num7 == 0)
				{
					num7 = 14;
				}
				app.map_dat_height[k][j] = (sbyte)num7;
			}
		}
	}

	private void gctrl_map_ptn_tbl_get(gameSystem.GameLib app, int map_no, int pla_no)
	{
		int num2 = 0;
		int num3 = 0;
		// Width is in byte 0 and height in byte 2. Tiles start at offset 4, two bytes each, low
		// byte first: 0x2A, 0x01 gives 298.
		while (num2 == 0 && num3 < KEY_DIR_ANA_ALL)
		{
			num2 = this.map_data_read(app, 0, this.gctrl_map_idx_get(app, map_no, pla_no), app.any_buff);
			if (num2 > 0)
			{
				app.map_size_x = (short)(app.any_buff[0] & 255);
				app.map_size_y = (short)(app.any_buff[2] & 255);
			}
			else
			{
				num3++;
			}
		}
		int num5 = 4;
		for (int j = 0; j < app.map_size_y; j++)
		{
			for (int k = 0; k < app.map_size_x; k++)
			{
				app.map_data_put[k][j] = ((app.any_buff[num5 + 1] & 255) << 8) | (app.any_buff[num5 ] & 255);
				// 65535 marks an empty cell and takes chgWlk[1499]. Values of 1500 or more are
				// logged and leave map_data unchanged. Other values are translated through chgWlk.
				if (app.map_data_put[k][j] == 65535)
				{
					app.map_data[k][j] = app.chgWlk[1499];
				}
				else if (app.map_data_put[k][j] >= 1500)
				{
					 	Debug.LogError("Basic MAP Parts err =" + k + " " + j + " " + ( (  app.map_data_put[k][j])));
				}
				else
				{
					app.map_data[k][j] = app.chgWlk[(int)app.map_data_put[k][j]];
				}
				num5 += 2;
			}
		}
	}

	/// <summary>
	/// Builds the key map_no &lt;&lt; 2 | pla_no and scans for it until the -1 row; map 3 place 1
	/// gives key 13. With no match, the picture index is map_no itself.
	/// </summary>
	private int map_file_tbl_idx_get(gameSystem.GameLib app, int map_no, int pla_no)
	{
		int i = 0;
		int num = map_no;
		int num2 = map_no << 2 | pla_no;
		while (this.map_file_chg_tbl[i][0] != -1)
		{
			if (num2 == (int)this.map_file_chg_tbl[i][0])
			{
				num = (int)this.map_file_chg_tbl[i][1];
				break;
			}
			i++;
		}
		return num;
	}

	/// <summary>
	/// Loads a map picture and builds its tile tables. The attribute file gives one attribute byte
	/// per tile part from offset 116. Parts are renumbered so each attribute group in atrOrder is
	/// contiguous. atrWlk[atr] holds the group's last new index, and atrWlkCnt[atr] its size.
	/// Missing boundaries then get fallbacks, and the map images are loaded.
	/// </summary>
	private void gctrl_map_png_set(gameSystem.GameLib app, int map_no, int pla_no)
	{
		GSYS.route_ctrl_init(1);
		this.game_q_save_wait = 3L;
		app.scr_loop_flg = 0;
		if (map_no <= 0)
		{
			app.scr_loop_flg = 1;
		}
		// sys_flag_3gs is off during the load and restored at the end; sys_spc_col_flg is 2 until
		// then.
		int num = this.shared_data.sys_flag_3gs;
		this.shared_data.sys_flag_3gs = 0;
		this.shared_data.sys_spc_col_flg = 2;
		this.mini_map_wait = (this.kumo_stop = 0);
		int num2 = this.map_file_tbl_idx_get(app, map_no, pla_no);
		int num3 = 0;
		app.map_png_num = (sbyte)num2;
		Iimage_free(KEY_DIR_ANA_ALL );

		// The order in which attribute groups get new indexes; -1 ends it. Each attribute also
		// claims tiles with value atr + 34, which keep an extra 16384 flag.
		int[] atrOrder = new int[] { 23, 0, 2, 21, 3, 4, 5, 6, 7, 1, 20, 22, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19, -1 };
		int fileSize = 0;
		int cashIdx = file_cash_set(this.map_atr_file_table[num2][0]);
		sbyte[] fileBuff = null;
		if (cashIdx != -1)
		{
			fileSize = file_cash_size_get(cashIdx);
			fileBuff = file_cash_buff_get(cashIdx);
		}
		app.chgWlkCnt = 0;
		// chgWlk holds at most 1500 entries, or fileSize - 116 if that is fewer. Without a cached
		// file, every entry stays -1.
		for (int i = 0; i < 1500; i++)
		{
			app.atrWlk[i] = 0;
			app.atrWlkCnt[i] = 0;
			app.chgWlk[i] = -1;
			if (cashIdx != -1 && i < fileSize - 116)
			{
				app.chgWlk[(int)app.chgWlkCnt] = (short)(fileBuff[i + 116] & 255);
				app.chgWlkCnt++;
			}
		}
		int partsIdx = 0;
		for (int i = 0; atrOrder[i] != -1; i++)
		{
			int atr = atrOrder[i];
			int atrTop = atr + 34;
			int count = 0;
			int first = -1;
			app.atrWlk[atr] = 0;
			app.atrWlkCnt[atr] = 0;
			for (int j = 0; j < 1500; j++)
			{
				if (app.chgWlk[j] == atr || app.chgWlk[j] == atrTop)
				{
					// atrWlk[1] takes the first index of group 20 if no earlier step set it.
					if (atr == 20 && app.atrWlk[1] == 0 && partsIdx > 0)
					{
						app.atrWlk[1] = (short)partsIdx;
					}
					if (first == -1)
					{
						first = partsIdx;
					}
					if (app.chgWlk[j] == atrTop)
					{
						// Setting bit 15 makes the entry negative as a short, so later groups
						// can't match it again. The loop at 636 clears the bit. Example: file
						// bytes 0, 23, 0. Group 23 maps tile 1 to part 0 (atrWlkStiStart 0,
						// atrWlk[23] 1). Group 0 maps tiles 0 and 2 to parts 1 and 2 (atrWlk[0]
						// 2). chgWlk ends as 1, 0, 2.
						app.chgWlk[j] = (short)(partsIdx | 32768 | 16384);
					}
					else
					{
						app.chgWlk[j] = (short)(partsIdx | 32768);
					}
					partsIdx++;
					count++;
				}
			}
			if (count > 0)
			{
				if (atr == 23)
				{
					app.atrWlkStiStart = (short)first;
					app.atrWlk[atr] = (short)partsIdx;
				}
				else
				{
					app.atrWlk[atr] = (short)(partsIdx - 1);
				}
				app.atrWlkCnt[atr] = (short)count;
			}
			else if (atr == 22)
			{
				if (first != -1)
				{
					app.atrWlk[atr] = (short)first;
				}
				else
				{
					app.atrWlk[atr] = (short)partsIdx;
				}
			}
		}
		// Each zero boundary borrows from a related group. For 21: atrWlk[3] - 1, then atrWlk[7],
		// then 1499. Group 20 uses 7, then 21. Group 1 uses 20, or 0 if that gave 1499. Group 2
		// uses 1.
		if (app.atrWlk[21] == 0)
		{
			app.atrWlk[21] = (short)(app.atrWlk[3] - 1);
			if (app.atrWlk[21] <= 0)
			{
				app.atrWlk[21] = app.atrWlk[7];
				if (app.atrWlk[21] == 0)
				{
					app.atrWlk[21] = 1499;
				}
			}
		}
		if (app.atrWlk[20] == 0)
		{
			app.atrWlk[20] = app.atrWlk[7];
			if (app.atrWlk[20] == 0)
			{
				app.atrWlk[20] = app.atrWlk[21];
			}
		}
		if (app.atrWlk[1] == 0)
		{
			app.atrWlk[1] = app.atrWlk[20];
			if (app.atrWlk[1] == 1499)
			{
				app.atrWlk[1] = app.atrWlk[0];
			}
		}
		if (app.atrWlkCnt[3] > 0 && app.atrWlkCnt[1] == 0)
		{
			if (app.atrWlk[1] > app.atrWlk[3])
			{
				app.atrWlk[1] = app.atrWlk[0];
			}
			if (app.atrWlkCnt[21] == 0 && app.atrWlk[21] > app.atrWlk[0])
			{
				app.atrWlk[21] = app.atrWlk[0];
			}
		}
		if (app.atrWlk[2] == 0)
		{
			app.atrWlk[2] = app.atrWlk[1];
		}
		for (int i = 0; i < 1500; i++)
		{
			if (app.chgWlk[i] != -1 && (app.chgWlk[i] & 32768) != 0)
			{
				app.chgWlk[i] &= 32767;
			}
		}
		// If group 12 ends after group 15, each zero boundary in 12..15 takes the largest of the
		// four.
		if (app.atrWlk[12] > app.atrWlk[15])
		{
			short maxAtr = -1;
			for (int i = 12; i <= 15; i++)
			{
				if (maxAtr < app.atrWlk[i])
				{
					maxAtr = app.atrWlk[i];
				}
			}
			for (int i = 12; i <= 15; i++)
			{
				if (app.atrWlk[i] == 0)
				{
					app.atrWlk[i] = maxAtr;
				}
			}
		}
		// Empty boundaries in groups 8..19 take the previous non-zero one, starting from
		// atrWlk[22] + 1.
		short nextAtr = (short)(app.atrWlk[22] + 1);
		for (int i = 8; i <= 19; i++)
		{
			if (app.atrWlk[i] == 0)
			{
				app.atrWlk[i] = nextAtr;
			}
			else
			{
				nextAtr = app.atrWlk[i];
			}
		}
		app.atrCnt_hedge_hit = app.atrWlkCnt[8] + app.atrWlkCnt[9] + app.atrWlkCnt[10] + app.atrWlkCnt[11];
		app.atrCnt_L_hit = app.atrWlkCnt[12] + app.atrWlkCnt[13] + app.atrWlkCnt[14] + app.atrWlkCnt[15];
		app.atrCnt_blk_hit = app.atrWlkCnt[16] + app.atrWlkCnt[17] + app.atrWlkCnt[18] + app.atrWlkCnt[19];

		Iimage_free(KEY_DIR_ANA_ALL2);
		// num3 is 0, so image 1 loads into KEY_DIR_ANA_ALL2 and image 0 into KEY_DIR_ANA_ALL. A
		// row with a fourth name would also load that image into slot 77, and the same name plus
		// "k" into slot 57.
		image_set_png(app, this.map_atr_file_table[num2][2 + num3], gameSystem.KEY_DIR_ANA_ALL2);
		image_set_png(app, this.map_atr_file_table[num2][1 + num3], gameSystem.KEY_DIR_ANA_ALL );
		image_delete(app, 57);
		image_delete(app, 77);
		if (this.map_atr_file_table[num2].Length > 3)
		{
			image_set_png(app, this.map_atr_file_table[num2][3 + num3], 77);
			image_set_png(app, this.map_atr_file_table[num2][3 + num3] + "k", 57);
		}
		// drawImageMap divides cell indexes by this value to find the source column and row.
		app.map_haba = gameSystem.KEY_DIR_2;
		this.shared_data.sys_flag_3gs = num;
		this.shared_data.sys_spc_col_flg = 0;
	}

	/// <summary>
	/// Sets the scroll position. In mode 0 with the KEY_DIR_SC_DN flag set, it follows view_x/y.
	/// Otherwise it centres on xpos/ypos, with the height used for centring capped at 832. Unless
	/// scr_flg[63] is set, both paths clamp to the scroll bounds.
	/// </summary>
	private void gctrl_scroll_map(gameSystem.GameLib app, int xpos, int ypos, int sofsx, int sofsy, int ssizex, int ssizey, int mode)
	{
		int num = app.scr_put_dot_size_y;
		int num2;
		if (mode == 0 && app.scr_flg[KEY_DIR_SC_DN] != 0)
		{
			num2 = app.scr_now_x;
			int num3 = (int)app.view_x - (int)app.scr_now_x;
			if (num3 > 0)
			{
				app.scr_now_x = (short)app.view_x;
				if (app.scr_flg[63] == 0 && (int)app.scr_now_x > (int)app.scr_max_x - app.scr_put_dot_size_x)
				{
					app.scr_now_x = (short)((int)app.scr_max_x - app.scr_put_dot_size_x);
				}
			}
			else if (num3 < 0)
			{
				app.scr_now_x = (short)app.view_x;
				if (app.scr_flg[63] == 0 && (int)app.scr_now_x < (int)app.scr_min_x)
				{
					app.scr_now_x = app.scr_min_x;
				}
			}
			num3 = (int)app.view_y - (int)app.scr_now_y;
			if (num3 > 0)
			{
				app.scr_now_y = (short)app.view_y;
				if (app.scr_flg[63] == 0 && (int)app.scr_now_y > (int)app.scr_max_y - app.scr_put_dot_size_y)
				{
					app.scr_now_y = (short)((int)app.scr_max_y - app.scr_put_dot_size_y);
				}
			}
			else if (num3 < 0)
			{
				app.scr_now_y = (short)app.view_y;
				if (app.scr_flg[63] == 0 && (int)app.scr_now_y < (int)app.scr_min_y)
				{
					app.scr_now_y = app.scr_min_y;
				}
			}
		}
		else
		{
			num2 = app.scr_now_x;
			if (num > 832)
			{
				num = 832;
			}
			app.scr_now_x =(short)( xpos - app.scr_put_dot_size_x / 2 + 32);
			app.scr_now_y =(short)( ypos - num / 2 + 32);
			int num7 = 0;
			int num8 = 640;
			int num9 = (int)app.gchr_x[(int)app.plyIdx];
			int num10 = (int)app.gchr_y[(int)app.plyIdx];
			// On a looping map, a player whose object position equals the character position is
			// moved to the mirrored spot when within 640 px of an edge. With bounds 0..4000 and x
			// 500, the overshoot is 140, so x becomes 4000 - 640 - 140 = 3220. Flags 1/4 mark
			// horizontal moves and 2/8 vertical.
			if (app.scr_loop_flg != 0 && app.gchr_object_x[(int)app.plyIdx] == num9)
			{
				if (num9 < (int)app.scr_min_x + num8)
				{
					int num11 = (int)app.scr_min_x + num8 - num9;
					num9 = (int)app.scr_max_x - num8 - num11;
					num7 |= 1;
				}
				else if (num9 > (int)app.scr_max_x - num8)
				{
					int num12 = num9 - ((int)app.scr_max_x - num8);
					num9 = (int)app.scr_min_x + num8 + num12;
					num7 |= 4;
				}
			}
			else if (app.scr_flg[63] == 0)
			{
				if ((int)app.scr_now_x < (int)app.scr_min_x)
				{
					app.scr_now_x = app.scr_min_x;
				}
				else if ((int)app.scr_now_x + app.scr_put_dot_size_x >= (int)app.scr_max_x)
				{
					app.scr_now_x = (short)((int)app.scr_max_x - app.scr_put_dot_size_x);
				}
			}
			if (app.scr_loop_flg != 0 && app.gchr_object_y[(int)app.plyIdx] == num10)
			{
				if (num10 < (int)app.scr_min_y + num8)
				{
					int num13 = (int)app.scr_min_y + num8 - num10;
					num10 = (int)app.scr_max_y - num8 - num13;
					num7 |= 2;
				}
				else if (num10 > (int)app.scr_max_y - num8)
				{
					int num14 = num10 - ((int)app.scr_max_y - num8);
					num10 = (int)app.scr_min_y + num8 + num14;
					num7 |= 8;
				}
			}
			else if (app.scr_flg[63] == 0)
			{
				// The bottom clamp lets the view go 256 px past scr_max_y.
				int num15 = 256;
				if ((int)app.scr_now_y < (int)app.scr_min_y)
				{
					app.scr_now_y =  app.scr_min_y;
				}
				else if ((int)app.scr_now_y + app.scr_put_dot_size_y >=( (int)app.scr_max_y + num15 )  )
				{
					app.scr_now_y = ((short)((int)app.scr_max_y + num15 - app.scr_put_dot_size_y));
				}
			}
			// After a wrap, top objects and any queued next position shift by the same delta as
			// the player, then the player is warped.
			if (num7 != 0)
			{
				app.map_loop_worp_flg = true;
				int num16 = 0;
				int num17 = 0;
				if ((num7 & 5) != 0)
				{
					num16 = num9 - (int)app.gchr_x[(int)app.plyIdx];
				}
				if ((num7 & 10) != 0)
				{
					num17 = num10 - (int)app.gchr_y[(int)app.plyIdx];
				}
				this.map_top_obj_ofs_add(app, num16, num17);
				if (app.sys_save[KEY_DIR_14] == 1)
				{
					if (app.ply_next_pos_x != -1 || app.ply_next_pos_y != -1)
					{
						this.ply_next_pos_add(app, num16, num17);
					}
				}
				this.gctrl_chara_worp(app, app.plyIdx, (short)num9, (short)num10, app.gchr_muki[(int)app.plyIdx]);
				
				if (app.sys_save[KEY_DIR_14] == 0)
				{
					route_search_loop(app, num7, num8);
				}
			}
		}
		// If the area is no wider than ssizex, the view is centred on it: width 600 and ssizex 640
		// give -20, so scr_now_x is scr_min_x - 20.
		int num18 = ((int)app.scr_max_x - (int)app.scr_min_x) - ssizex;
		if (num18 <= 0)
		{
			num18 /= 2;
			app.scr_now_x = (short)(app.scr_min_x + num18);
		}
		if (app.map_top_obj_wind_flg != 0 && (int)num2 != (int)app.scr_now_x)
		{
			this.map_top_obj_wind_set(app, app.map_top_obj_wind_flg - 1);
		}
		app.add_scr_x_work = (app.add_scr_y_work = 0);
		if (app.next_sroll_init > 0)
		{
			app.add_scr_x = (app.add_scr_y = 0);
		}
		this.mini_map_posi = -1;
		// Mode 0 keeps pending scroll amounts unless next_sroll_init is positive; any other mode
		// clears them.
		if (mode == 0)
		{
		}
		else
		{
			app.add_scr_x_work = (app.add_scr_y_work = 0);
			app.add_scr_x = (app.add_scr_y = 0);
		}
		app.map_rewrite_flg = 1;
	}

	/// <summary>
	/// Scrolls only when the target is more than half a cell from the screen centre. With 64-px
	/// cells and the target 40 px right of centre, the view moves 8 px. The vertical centre uses
	/// the capped 832 height, but the clamp uses the full height.
	/// </summary>
	private void gctrl_scroll_base_pos_get(gameSystem.GameLib app, int xpos, int ypos)
	{
		int num = app.scr_put_dot_size_y;
		int num2;
		num2 = xpos - ((int)app.scr_now_x + app.scr_put_dot_size_x / 2);
		if (num2 > app.map_cel_size / 2 )
		{
			app.scr_now_x += (short)(num2 - app.map_cel_size / 2);
			if ((int)app.scr_now_x > (int)app.scr_max_x - app.scr_put_dot_size_x)
			{
				app.scr_now_x = (short)((int)app.scr_max_x - app.scr_put_dot_size_x);
			}
		}
		if (num2 < -(app.map_cel_size / 2))
		{
			app.scr_now_x += (short)(num2 - -(app.map_cel_size / 2));
			if ((int)app.scr_now_x < (int)app.scr_min_x)
			{
				app.scr_now_x = app.scr_min_x;
			}
		}
		if (num > 832)
		{
			num = 832;
		}
		num2 = ypos - ((int)app.scr_now_y + num / 2);
		if (num2 > app.map_cel_size / 2)
		{
			app.scr_now_y += (short)(num2 - app.map_cel_size / 2);
			if ((int)app.scr_now_y > (int)app.scr_max_y - app.scr_put_dot_size_y)
			{
				app.scr_now_y = (short)((int)app.scr_max_y - app.scr_put_dot_size_y);
			}
		}
		if (num2 < -(app.map_cel_size / 2))
		{
			app.scr_now_y += (short)(num2 - -(app.map_cel_size / 2));
			if ((int)app.scr_now_y < (int)app.scr_min_y)
			{
				app.scr_now_y = app.scr_min_y;
			}
		}
	}

	/// <summary>
	/// Returns the left edge that centres a span of siz pixels starting at xpos. With a 640 screen
	/// and siz 64, xpos 1000 gives 712. The upper limit is tested first, so an area narrower than
	/// the screen returns scr_max_x - screen width. The y variant works the same way.
	/// </summary>
	private int gctrl_scroll_base_x_get(gameSystem.GameLib app, int xpos, int siz)
	{
		int num = xpos - (app.scr_put_dot_size_x - siz) / 2;
		if (num > (int)app.scr_max_x - app.scr_put_dot_size_x)
		{
			num = (int)((short)((int)app.scr_max_x - app.scr_put_dot_size_x));
		}
		else if (num < (int)app.scr_min_x)
		{
			num = (int)app.scr_min_x;
		}
		return num;
	}

	private int gctrl_scroll_base_y_get(gameSystem.GameLib app, int ypos, int siz)
	{
		int num = ypos - (app.scr_put_dot_size_y - siz) / 2;
		if (num > (int)app.scr_max_y - app.scr_put_dot_size_y)
		{
			num = (int)((short)((int)app.scr_max_y - app.scr_put_dot_size_y));
		}
		else if (num < (int)app.scr_min_y)
		{
			num = (int)app.scr_min_y;
		}
		return num;
	}
}
