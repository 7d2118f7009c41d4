/*
 * Runs the paid lottery, the paid-point balance and the map overlay effects drawn above the field.
 * gatya_play is the lottery entry point: it calls gatya_item_generate to pick a rarity and reward
 * from the tables below, grants the reward, charges points, tickets or an item, requests the
 * result image and saves. The paid-point value sits at offset 0 of app.kakin_hensu, and every
 * change to it is followed by a block save and kakin_point_update. map_top_obj_init and
 * map_top_obj_chk decide whether overlay objects run for the current map and player area;
 * map_top_obj_draw then spawns, moves, expires and draws up to 400 object slots each frame, and
 * map_top_obj_draw2 and top_half_draw add full-screen tints.
 */
using UnityEngine;

public partial class gameSystem{
    /// <summary>
    /// Per-layer zoom factors, all starting at 1; only index 1 is read here, where any value other
    /// than 1 switches overlay spawning to the zoomed position formula.
    /// </summary>
    public float[] layer_zoom = new float[8] { 1, 1, 1, 1, 1, 1, 1, 1 };

    /// <summary>
    /// One row per tint rule for top_half_draw: [0] scr_flg index gating the rule (negative means
    /// always on), [1] map number matched against scr_hensu[299], [2] packed RGB colour, [3] alpha
    /// percent, [4] alpha_mode during the fill, [5..] stop-area indices the player must be in.
    /// </summary>
    private int[][] top_half_area_tbl = new int[][] { new int[6] { -1, 0, (0 << 16) | (0 << 8) | 0, 30, 2, 0 }, };
    /// <summary>
    /// Spawn rows for overlay objects: [0] x offset, [1] base pattern, [2] x speed, [3] y speed,
    /// with speeds in the same ×65535 fixed point as positions, so 2*65535 moves two pixels per
    /// frame. Rows 0–7 spawn type-0 objects and rows 8–15, which mirror them with leftward x
    /// speeds, spawn type-2 objects.
    /// </summary>
    private int[,] top_obj_make_tbl = new int[16, 4] { { 640, 256, 2 * 65535, 1 * 65535 }, { 640, 128, 3 * 65535, 2 * 65535 }, { 440, 339, 2 * 65535, 1 * 65535 }, { 440, 338, 3 * 65535, 2 * 65535 }, { 0, 192, 4 * 65535, 4 * 65535 }, { 440, 196, 3 * 65535, 3 * 65535 }, { 640, 192, 4 * 65535, 4 * 65535 }, { 0, 0, 4 * 65535, 4 * 65535 },
        { 640, 256, -1 * 65535, 1 * 65535 }, { 640, 128, -3 * 65535, 2 * 65535 }, { 440, 339, -1 * 65535, 1 * 65535 }, { 440, 338, -3 * 65535, 2 * 65535 }, { 0, 192, -4 * 65535, 4 * 65535 }, { 440, 196, -3 * 65535, 3 * 65535 }, { 640, 192, -4 * 65535, 4 * 65535 }, { 0, 0, -4 * 65535, 4 * 65535 }, };
    /// <summary>
    /// Indexed by scr_hensu[299]: element 0 is the overlay object type for that map and the
    /// remaining elements are the stop-area indices where it runs. A row holding only a type never
    /// matches any area.
    /// </summary>
    private short[][] top_obj_make_area_tbl = new short[][] { new short[] { 1, 0 }, new short[] { 2, KEY_DIR_6 }, new short[] { 1, KEY_DIR_10 }, new short[] { 3 }, };
    /// <summary>
    /// Half-open rectangles {x0, y0, x1, y1} tested by snow_area_chk as x0 &lt;= x &lt; x1 and y0
    /// &lt;= y &lt; y1.
    /// </summary>
    private short[,] world_snow_area_tbl = new short[2, 4] { { 1, 0, 78 + 4, 234 }, { 19 + 4, 98, 161 + 4, 161 + 4 }, };
    /// <summary>
    /// Tint colours packed as (r &lt;&lt; 16) | (g &lt;&lt; 8) | b, indexed by scr_hensu[299] when
    /// type-2 objects are drawn.
    /// </summary>
    private int[] kumo2_col_tbl = new int[4] { (128 << 16) | (128 << 8) | 128, (255 << 16) | (64 << 8) | 64, (64 << 16) | (64 << 8) | 255, (64 << 16) | (255 << 8) | 64, };
    /// <summary>
    /// [variant, channel, {start, peak, period}] for type-2 objects. Channel 0 drives alpha,
    /// channel 1 vertical scale and channel 2 horizontal scale, each in percent, swinging linearly
    /// from start to peak over half the period and back.
    /// </summary>
    private int[,,] kumo2_ctrl_tbl = new int[8, 3, 3] {
        { { 100, 50, 2000 }, { 100, 80, 2200 }, { 100, 110, 2400 } },
        { { 100, 50, 2100 }, { 100, 80, 2300 }, { 100, 110, 2500 } },
        { { 100, 50, 2000 }, { 100, 80, 2500 }, { 100, 150, 2000 } },
        { { 100, 115, 900 }, { 100, 130, 500 }, { 100, 110, 800 } },
        { { 100, 50, 2000 }, { 100, 80, 2500 }, { 100, 150, 2000 } },
        { { 100, 80, 780 }, { 100, 100, 450 }, { 100, 60, 800 } },
        { { 60, 100, 700 }, { 60, 70, 450 }, { 60, 150, 800 } },
        { { 100, 50, 2000 }, { 100, 80, 2500 }, { 100, 150, 2000 } },
    };

	private short[] gatya_price_tbl = new short[4] { 300, 4000, 4000, 300 };		// ガチャの料金 ([selOpt] item lotteries, [3] the seed lottery)
	private short[] gatya_10_price_tbl = new short[3] { 750, 3, 12 };		// ガチャの料金[0]=10連ガチャ金額 [1]=10連ガチャ課金ポイント [2]=種10連ガチャ課金ポイント
	/// <summary>
	/// Rarity weights as [group][rank][rarity]; gatya_item_generate reads group 0 for item
	/// lotteries and group 3 for the seed lottery, subtracting weights from a 1–100 roll until one
	/// exceeds the remainder.
	/// </summary>
	private short[][][] gatya_rare_tbl = {
		new short[][] {
			new short[] { 96, 3, 1, 0 },
			new short[] { 982, 15, 3, 0 },
			new short[] { 0 },
			new short[] { 10, 7719, 0 },
		},
		new short[][] {
			new short[] { 0 },
			new short[] { 52, 935, 13 },
			new short[] { 752, 150, 98 },
			new short[] { 0 },
		},
		new short[][] {
			new short[] { 0 },
			new short[] { 0 },
			new short[] { 800, 170, 30 },
			new short[] { 0 },
		},
		new short[][] {
			new short[] { 60, 16568, 1368 },
		},
	};
	/// <summary>
	/// Reward candidates as [rank][wep_type][rarity]; each innermost array is a flat list from
	/// which gatya_item_generate draws one element as the item number.
	/// </summary>
	private short[][][][] gatya_item_tbl = {
		new short[][][] {
			new short[][] {
				new short[] { 52, 1, 51, 3, 2, 2, 79, 13, 3, 80, 4, 15, 101, 5, 21, 125, 6, 14, 103, 2, 20, 314, 5 },
				new short[] { 67, 7, 15, 68, 12, 21, 69, 16, 22, 105, 17, 25, 106, 18, 32, 117, 38, 18, 120, 39, 22, 107, 20, 29, 108, 21, 24, 116, 28, 26, 118, 29, 18, 304, 13, 15, 306, 14, 24, 308, 15, 20 },
			},
			new short[][] {
				new short[] { 62, 1, 57, 3, 20, 2, 81, 13, 33, 82, 4, 7, 102, 5, 28, 124, 1, 32, 126, 2, 28 },
				new short[] { 73, 7, 5, 74, 8, 6, 94, 9, 6, 70, 17, 28, 71, 18, 30, 109, 20, 27, 110, 21, 34, 305, 13, 7, 307, 14, 30, 309, 15, 26 },
			},
			new short[][] {
				new short[] { 58, 1, 50, 67, 24, 2, 319, 5 },
				new short[] { 340, 8 },
			},
			new short[][] {
				new short[] { 25, 1, 93, 13, 33, 72, 4, 7, 103, 5, 28, 127, 7, 120, 211, 1, 26, 213, 2, 24 },
				new short[] { 76, 8, 6, 77, 9, 6, 95, 10, 2, 96, 11, 2, 121, 22, 29, 136, 24, 30, 112, 27, 31, 114, 28, 30, 310, 18, 27, 311, 19, 33, 313, 20, 30, 315, 24, 28 },
			},
		},
		new short[][][] {
			new short[][] {
				new short[] { 51, 2, 21, 92, 4, 19, 212, 7, 3, 606, 8, 1 },
				new short[] { 83, 6, 2, 78, 9, 2, 81, 11, 1, 84, 12, 1, 92, 30, 2, 50, 31, 1, 93, 32, 1, 67, 33, 1, 68, 34, 1, 70, 37, 2, 135, 42, 2, 129, 44, 1, 130, 45, 1, 131, 46, 1, 132, 48, 1, 133, 49, 1, 134, 50, 1 },
				new short[] { 132, 47, 1, 141, 51, 1, 142, 53, 1, 153, 56, 1, 154, 57, 1, 155, 58, 1, 156, 59, 1, 111, 63, 1, 112, 64, 1, 115, 65, 1, 116, 66, 1, 420, 71, 1, 421, 72, 1, 422, 73, 1, 423, 74, 1, 424, 75, 1, 429, 76, 1, 430, 77, 1, 431, 78, 1 },
				new short[] { 206, 34, 1, 207, 35, 1, 208, 36, 1, 213, 41, 1, 0 },
			},
			new short[][] {
				new short[] { 22, 2, 6, 200, 4, 6, 201, 5, 1 },
				new short[] { 79, 7, 2, 80, 8, 2, 82, 10, 1, 83, 12, 2, 39, 30, 1, 40, 31, 1, 92, 32, 1, 93, 33, 1, 67, 34, 1, 69, 35, 1, 72, 38, 1, 70, 39, 2, 125, 40, 1, 128, 43, 1, 131, 47, 2, 135, 48, 1, 136, 49, 1, 137, 50, 1 },
				new short[] { 142, 52, 2, 150, 54, 2, 151, 55, 1, 157, 60, 1, 158, 61, 1, 164, 64, 1, 165, 65, 1, 108, 67, 1, 109, 68, 1, 210, 69, 1, 211, 70, 1, 420, 74, 1, 421, 75, 1, 422, 76, 1, 425, 77, 1, 429, 78, 1, 430, 79, 1 },
			},
			new short[][] {
				new short[] { 220, 37, 1, 0 },
				new short[] { 202, 6, 1, 203, 7, 1, 84, 13, 1, 52, 35, 2, 67, 36, 1, 68, 38, 1, 70, 41, 1, 131, 50, 1, 132, 51, 2, 135, 57, 1, 140, 60, 1, 353, 67, 2, 354, 68, 1, 355, 69, 1, 356, 70, 2, 362, 73, 2, 368, 76, 1, 372, 83, 2 },
				new short[] { 850, 41, 2, 850, 42, 1, 851, 48, 1, 851, 38, 1, 851, 50, 1, 851, 56, 1, 851, 71, 1, 851, 72, 1, 851, 73, 1, 851, 74, 1, 851, 77, 1, 0 },
				new short[] { 0 },
			},
			new short[][] {
				new short[] { 25, 10, 1, 60, 11, 1, 103, 12, 1, 204, 2, 5 },
				new short[] { 86, 13, 1, 67, 37, 1, 68, 39, 1, 70, 42, 1, 131, 52, 1, 132, 58, 3, 141, 62, 1, 164, 66, 2, 165, 67, 1, 361, 71, 3, 363, 75, 2, 366, 79, 2, 370, 80, 2 },
				new short[] { 850, 43, 2, 851, 39, 1, 851, 51, 1, 851, 57, 3, 851, 59, 3, 851, 70, 2, 851, 75, 1, 851, 76, 1, 851, 78, 1, 850, 80, 3, 0 },
				new short[] { 0 },
			},
		},
		new short[][][] {
			new short[][] {
				new short[] { 26, 1, 144, 2, 650, 3, 1300, 4, 35, 10, 150, 100, 100, 101, 900, 407, 2, 1000, 208, 1, 26, 210, 1, 36, 105, 4, 33, 203, 4, 26, 200, 6, 26, 202, 6, 25 },
				new short[] { 40, 12, 500, 41, 41, 1070, 42, 16, 480, 43, 31, 380, 62, 151, 200, 64, 160, 450, 68, 3, 800, 221, 1, 37, 230, 4, 13, 232, 4, 13, 300, 1, 100, 87, 5, 25, 89, 5, 25, 90, 5, 54, 91, 5, 51 },
				new short[] { 249, 3, 200, 46, 27, 2372, 65, 161, 555, 66, 171, 590, 200, 88, 294, 30, 173, 900, 112, 18, 3, 100, 20, 250, 131, 25, 3, 120, 26, 550, 130, 26, 3, 167, 27, 600, 3, 31, 7, 17, 33, 7, 17, 35, 7, 17 },
				new short[] { 136, 37, 5, 151, 41, 50, 152, 42, 50, 155, 45, 50, 156, 46, 50, 157, 47, 50, 158, 48, 50, 31, 87, 20, 32, 88, 5, 0 },
			},
			new short[][] {
				new short[] { 26, 2, 109, 3, 322, 4, 969, 5, 27, 10, 219, 100, 213, 101, 1868, 201, 1, 48, 204, 6, 501, 208, 2, 23, 210, 2, 23, 105, 9, 24, 203, 5, 15, 200, 7, 15, 202, 8, 14 },
				new short[] { 279, 3, 156, 40, 95, 41, 431, 42, 34, 43, 80, 63, 32, 64, 31, 68, 17, 198, 23, 309, 131, 22, 4, 36, 132, 42, 1, 24, 41, 17, 6, 42, 17, 5, 130, 35, 1, 248, 97, 3, 179, 100, 304, 1, 52, 87, 20, 54 },
				new short[] { 44, 5, 2, 65, 57, 115, 66, 92, 233, 30, 114, 110, 4, 112, 41, 1, 43, 112, 3, 4, 20, 131, 35, 1, 130, 38, 1, 415, 97, 2, 217, 138, 903, 231, 202, 231, 135, 1, 108, 87, 7, 195, 89, 20, 278 },
				new short[] { 400, 7, 1, 455, 13, 30, 94, 16, 12, 131, 37, 1, 80, 106, 10, 62, 131, 10, 155, 149, 30, 415, 96, 2, 156, 163, 30, 416, 411, 3, 575, 175, 5, 522, 241, 25, 200, 138, 903 },
			},
			new short[][] {
				new short[] { 53, 105, 900, 95, 150, 180, 115, 92, 233, 222, 1, 101, 455, 14, 56, 108, 11, 141, 94, 17, 13, 131, 36, 1, 216, 133, 500, 77, 147, 900, 489, 139, 700, 236, 5, 500, 400, 7, 1, 130, 38, 1, 200, 138, 903, 597, 165, 300 },
				new short[] { 37, 147, 153, 15, 168, 1232, 16, 169, 1456, 18, 171, 103, 19, 172, 12, 20, 173, 69, 21, 174, 355, 333, 145, 30, 82, 407, 1, 48, 78, 120, 130, 380, 181, 62, 106, 700, 156, 209, 84, 131, 35, 1 },
				new short[] { 6, 147, 153, 9, 168, 360, 10, 169, 426, 13, 170, 438, 648, 147, 600, 374, 169, 70, 376, 171, 20, 79, 171, 10, 933, 210, 2, 415, 424, 15, 575, 58, 750, 431, 511, 200, 415, 435, 300 },
				new short[] { 495, 538, 800, 83, 551, 500, 233, 634, 1, 673, 253, 79, 100, 147, 600, 416, 449, 2, 394, 1300, 1, 530, 158, 20, 611, 170, 20, 131, 36, 1, 304, 1, 500, 234, 600, 222, 4 },
			},
		},
		new short[][][] {
			new short[][] {
				new short[] { 37, 147, 153, 15, 168, 1, 16, 169, 1, 18, 171, 1, 19, 172, 1, 20, 173, 1, 21, 174, 1, 82, 407, 1 },
				new short[] { 6, 147, 153, 9, 168, 1, 10, 169, 1, 13, 170, 1, 648, 147, 1, 376, 171, 1 },
				new short[] { 495, 538, 1, 83, 551, 1, 233, 634, 1, 673, 253, 1 },
				new short[] { 394, 1300, 1, 611, 170, 1, 131, 36, 1, 200, 138, 1, 304, 1, 1 },
			},
		},
	};
	/// <summary>
	/// Seed rewards as [rank][rarity][entry]; a drawn entry is copied into wep_data from index 2,
	/// and gatya_play reads it as (item number, count) pairs.
	/// </summary>
	private short[][][][] gatya_seed_item_tbl = {
		new short[][][] {
			new short[][] {
				new short[] { 37, 1, 40, 2 },
				new short[] { 1, 40, 2 },
				new short[] { 36, 75, 200 },
			},
			new short[][] {
				new short[] { 96, 773, 1000 },
				new short[] { 97, 774, 1000 },
				new short[] { 334, 1336, 8000 },
				new short[] { 332, 1337, 1000 },
				new short[] { 341, 1346, 500 },
				new short[] { 342, 1347, 500 },
			},
			new short[][] {
				new short[] { 404, 1400, 10000 },
				new short[] { 405, 1401, 20000 },
				new short[] { 402, 1402, 20000 },
				new short[] { 403, 1403, 7000 },
				new short[] { 406, 1500, 30000 },
			},
		},
		new short[][][] {
			new short[][] {
				new short[] { 37, 2, 80 },
				new short[] { 1, 2, 80 },
				new short[] { 18, 75, 200 },
			},
			new short[][] {
				new short[] { 97, 774, 1000 },
				new short[] { 98, 775, 1000 },
				new short[] { 335, 1336, 8000 },
				new short[] { 333, 1337, 1000 },
				new short[] { 343, 1346, 500 },
				new short[] { 344, 1347, 500 },
			},
			new short[][] {
				new short[] { 405, 1401, 20000 },
				new short[] { 407, 1402, 20000 },
				new short[] { 403, 1403, 7000 },
				new short[] { 421, 1405, 505 },
				new short[] { 426, 1406, 20000 },
			},
		},
		new short[][][] {
			new short[][] {
				new short[] { 43, 100, 5000 },
			},
			new short[][] {
				new short[] { 102, 300, 8000 },
				new short[] { 104, 301, 10000 },
				new short[] { 106, 302, 12000 },
				new short[] { 108, 303, 13000 },
				new short[] { 394, 776, 20000 },
				new short[] { 334, 1336, 8000 },
				new short[] { 332, 1337, 1000 },
				new short[] { 345, 1346, 500 },
				new short[] { 346, 1347, 500 },
			},
			new short[][] {
				new short[] { 418, 200, 20000 },
				new short[] { 402, 1402, 20000 },
				new short[] { 403, 1403, 18000 },
				new short[] { 427, 1406, 5000 },
			},
		},
		new short[][][] {
			new short[][] {
				new short[] { 56, 1 },
				new short[] { 391, 2, 0 },
			},
			new short[][] {
				new short[] { 44, 100, 15000 },
				new short[] { 45, 102, 15000 },
				new short[] { 103, 300, 8000 },
				new short[] { 105, 301, 10000 },
				new short[] { 107, 302, 12000 },
				new short[] { 109, 303, 13000 },
				new short[] { 335, 1336, 8000 },
				new short[] { 333, 1337, 1000 },
				new short[] { 347, 1346, 500 },
				new short[] { 348, 1347, 500 },
			},
			new short[][] {
				new short[] { 419, 200, 20000 },
				new short[] { 407, 1402, 20000 },
				new short[] { 404, 1403, 18000 },
				new short[] { 402, 1460, 8000 },
				new short[] { 428, 1406, 5000 },
			},
		},
	};

    /// <summary>
    /// Opens the store page for pack_name and saves that the jump happened. When app.title_jump is
    /// 0 it also updates script state, and it clears bit 26 of app.cptDrw.
    /// </summary>
    private void review_jump_set(GameLib app)
		{
			Application.OpenURL( "market://details?id=" + pack_name );
			// Clears the review request that kakin_menu_save_init sets when called with mode 0.
			app.review_flg = 0;
			back_draw_cnt = 3;

			// These scr_flg, scr_hensu and cptDrw updates run only when the jump was not made from
			// the title.
			if( app.title_jump == 0 )
			{
				app.scr_flg[185] = 1;
			}

            // The flag is set before data_idx_save so the same save writes it; the paid-point
            // block is saved and the binding refreshed next.
            app.sys_save[KEY_DIR_18] = 1;
			data_idx_save( app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON );
			data_idx_save_short( app, app.kakin_hensu, 0x6, 0, app.kakin_hensu.Length );
            kakin_point_update(app);

			if( app.title_jump == 0 )
			{
				// A scr_hensu[277] of 9 is moved on to 276 = 1, 277 = 0; any other value is left
				// as it is.
				if( app.scr_hensu[277] == 9 )
				{
					app.scr_hensu[276] = 1;
					app.scr_hensu[277] = 0;
				}

				app.cptDrw &= ~(1 << 26);
			}
		}

		/// <summary>
		/// Prepares the menu to come back after a paid-point screen. mode 0 requests a review jump;
		/// any other mode is stored in kakin_jump_flg, and 3 also sets kakin_point_henkou. The
		/// later path depends on whether the shop was already open.
		/// </summary>
		private void kakin_menu_save_init(GameLib app, short mode)
		{
			// These copies must run before selSys and selGrp are reset below, or the lottery kind,
			// item number and cursor position would be lost.
			app.selOpt = app.selSys;		// 課金ポイント：ガチャ種類
			app.selUse = app.selGrp;		// 課金ポイント：アイテム番号
			app.selSubMnu = app.selAsk;		// 課金ポイント：選択位置

			if( mode == 0 )
			{
				app.review_flg = 1;
			}
			else
			{
				app.kakin_jump_flg = mode;
				if( mode == 3 )
				{
					kakin_point_henkou = true;
				}
			}

			// Outside the shop, the player's object position and facing and the message state are
			// kept in scr_hensu and keep_msg_game, and the menu state is reset before
			// menu_save_init. Inside the shop only menu_save_init runs, and kakin_shop_flg becomes
			// 2.
			if( app.kakin_shop_flg == 0 )
			{
				app.selMnu = 10;
				app.selSys = 0;
				app.not_flip_cnt = 2;
				app.scr_hensu[294] = app.gchr_object_x[app.plyIdx];
				app.scr_hensu[295] = app.gchr_object_y[app.plyIdx];
				app.scr_hensu[1110] = app.gchr_muki[app.plyIdx];
				app.keep_msg_game[0] = app.scr_hensu[276];
				app.keep_msg_game[1] = app.scr_hensu[277];
				app.keep_msg_game[2] = app.scr_hensu[7];

				app.mnuFlg = KEY_DIR_SHARP;
				app.player_max = (sbyte)player_num_get( app );
				app.map_name_pha = 0;
				app.itemIdxSta = 0;
				app.itemIdx = 0;
				app.show_stat_sel = 0;
				app.show_chr = 0;
				app.selGrp = 0;				// グループ位置初期化
				app.selCurPos = -1;
				app.selCurSubPos = -1;
				app.item_use_mode = 0;
				app.use_item_num = -1;
				app.use_item_chr = -1;
				app.sub_cock_draw_cancel_flg = 0;

				menu_save_init( app );
				app.sftKeyChg = 0;
			}
			else
			{
				menu_save_init( app );
				app.kakin_shop_flg = 2;
			}
		}

		/// <summary>
		/// Ignores zero and negative amounts, so only a positive setPoint reaches kakin_point_add.
		/// </summary>
		private void kakin_point_set(GameLib app, int setPoint)
		{
			if( setPoint > 0 )
			{
				kakin_point_add( app, setPoint );
			}
		}

		/// <summary>
		/// Reads the balance at offset 0 of kakin_hensu, adds addPoint, writes it back, saves the
		/// whole array as block 0x6 and pushes the new value to the binding.
		/// </summary>
		private void kakin_point_add(GameLib app, int addPoint)
		{
			int work;

			work = sint_get( app, app.kakin_hensu, 0 );
			work += addPoint;

			// Only the upper bound is clamped: 99990 + 50 = 100040 is stored as 99999. A negative
			// addPoint can lower the value without limit here.
			if( work > 99999 )
			{
				work = 99999;
			}

			sint_set( app, app.kakin_hensu, 0, work );
			data_idx_save_short( app, app.kakin_hensu, 0x6, 0, app.kakin_hensu.Length );

            kakin_point_update(app);
		}

        /// <summary>
        /// Sends the current paid-point value to Binding.user_priritec_point_update; callers run
        /// this after each save of kakin_hensu.
        /// </summary>
        private void kakin_point_update(GameLib app)
        {
            int point = sint_get(app, app.kakin_hensu, 0);
            Binding.user_priritec_point_update(point);
        }

        /// <summary>
        /// Fills wep_data with one lottery result and returns the rarity index. For the item
        /// lottery (kakin_gatya_mode 0) wep_data[0] is 1 and [2] is the item number. For the seed
        /// lottery [0] is half the entry length and the entry follows from [2]. In both cases [1]
        /// is a running position across the rarity lists of that rank.
        /// </summary>
        private int gatya_item_generate(GameLib app, int wep_type, int rank, short[] wep_data)
		{
			int			i, work;
			int			rank_pos;
			short       lot_idx;

			// どのレアリティにするか
			work = srnd_i( app , 1 ,100 );
			if( app.kakin_gatya_mode == 0 )
			{
				for( rank_pos = 0 ; rank_pos < gatya_rare_tbl[0][rank].Length ; rank_pos++ )
				{
					if( work < gatya_rare_tbl[0][rank][rank_pos] )
					{
						break;
					}
					work -= gatya_rare_tbl[0][rank][rank_pos];
				}

				// コイン後半イベント
				if( app.gatya_event_flg != 0 )
				{
					rank_pos = 0;
				}
				// どのアイテムか
				work = gatya_item_tbl[rank][wep_type][rank_pos].Length;
				// The drawn value is used directly as an index into the candidate list, and the
				// element found there becomes lot_idx.
				work = srnd_i( app , 1 ,work );
				lot_idx = gatya_item_tbl[rank][wep_type][rank_pos][work];

				// Clears the whole buffer so entries from an earlier, longer result cannot stay
				// behind.
				for( i = 0 ; i < wep_data.Length ; i++ )
				{
					wep_data[i] = 0;
				}

				wep_data[0] = 1;
				work = 0;
				// wep_data[1] starts as the total length of the lists for lower rarities and then
				// gains the first index where lot_idx appears. With rarity 1, a list 0 of 23
				// elements and lot_idx first at index 4, it becomes 27.
				for( i = 0 ; i < rank_pos ; i++ )
				{
					work = work + (int)gatya_item_tbl[rank][wep_type][i].Length;
				}
				wep_data[1] = (short)work;	// わざPOS
				for( i = 0 ; i < gatya_item_tbl[rank][wep_type][rank_pos].Length ; i++ )
				{
					if( gatya_item_tbl[rank][wep_type][rank_pos][i] == lot_idx )
					{
						wep_data[1] = (short)(wep_data[1] + i);	// わざPOS
						break;
					}
				}
				wep_data[2] = (short)lot_idx;	// わざNO
				wep_data[3] = 1;
			}
			else
			{
				// Same weight walk as the item lottery, but over group 3, whose only row is index
				// 0.
				for( rank_pos = 0 ; rank_pos < gatya_rare_tbl[3][rank].Length ; rank_pos++ )
				{
					if( work < gatya_rare_tbl[3][rank][rank_pos] )
					{
						break;
					}
					work -= gatya_rare_tbl[3][rank][rank_pos];
				}

				// コイン後半イベント
				if( app.gatya_event_flg != 0 )
				{
					rank_pos = 0;
				}
				// どのアイテムか
				work = gatya_seed_item_tbl[rank][rank_pos].Length;
				// Here the drawn value is the entry index itself, not an item number as in the
				// item lottery.
				lot_idx = (short)srnd_i( app , 1 ,work );


				for( i = 0 ; i < wep_data.Length ; i++ )
				{
					wep_data[i] = 0;
				}

				// The entry is read as (item, count) pairs; an entry of length 3 gives a count of
				// 1 and copies all three values.
				wep_data[0] = (short)(gatya_seed_item_tbl[rank][rank_pos][lot_idx].Length/2);
				work = 0;
				// The position is the number of entries in lower rarities plus the entry index.
				for( i = 0 ; i < rank_pos ; i++ )
				{
					work = work + (int)gatya_seed_item_tbl[rank][i].Length;
				}
				wep_data[1] = (short)(work + lot_idx);	// わざPOS

				for( i = 0 ; i < gatya_seed_item_tbl[rank][rank_pos][lot_idx].Length ; i++ )
				{
					wep_data[2+i] = gatya_seed_item_tbl[rank][rank_pos][lot_idx][i];	// わざNO
				}
			}
			return rank_pos;
		}

		/// <summary>
		/// Runs one lottery draw, or an 11-result batch when gatya_renzoku_flg is set, and returns
		/// the rarity of the first result. mode 1 pays with item 479 through item_chk; other modes
		/// pay with paid points or a ticket. With test_flg set it only generates into
		/// app.generate_data, charges and saves nothing, and ret_wep_idx is -1.
		/// </summary>
		private short gatya_play(GameLib app, byte mode, out int ret_wep_idx, bool test_flg)					// どのレアリティが出たかを返す
		{
			short		rare_max_get = 0;
			long		play_time;

			int			i, j, k;

            int art_idx = 0;

			if( test_flg == false )
			{
				// The batch path generates 11 results, grants each one as it is generated, charges
				// once from gatya_10_price_tbl and saves unconditionally.
				if( app.gatya_renzoku_flg != 0 )
				{
					app.gatya_renzoku_idx = 1;
					app.gatya_rare_cnt = 0;

					draw_2d_req_init( app );

					if( app.kakin_gatya_mode == 0 )
					{
						// Each result is stored in the renzoku_* arrays; generate_data is read
						// back as (item, count) pairs starting at index 2.
						for( i = 0 ; i < 11 ; i++ )
						{
							if( mode == 1 )
							{
								// 武器のレアリティとアイテム
								app.renzoku_wep_rare_save[i] = (short)gatya_item_generate( app, 0, 0, app.generate_data );
							}
							else
							{
								// 武器のレアリティとアイテム
								app.renzoku_wep_rare_save[i] = (short)gatya_item_generate( app, app.selOdr, app.selOpt+1, app.generate_data );
							}

							app.renzoku_wep_idx_save[i] = (short)i;
							for( j = 0 ; j < app.generate_data[0] ; j++ )
							{
								app.renzoku_item_no_save[i,j] = app.generate_data[(2+j*2)];
								app.renzoku_item_num_save[i,j] = app.generate_data[(3+j*2)];
								app.item_chk_cnt = app.generate_data[(3+j*2)];
								item_chk( app, app.generate_data[(2+j*2)], 1 );
							}
							// Results of rarity 2 or higher are counted in gatya_rare_cnt.
							if( app.renzoku_wep_rare_save[i] >= 2 )
							{
								app.gatya_rare_cnt++;
							}
						}

						// The returned rarity and index come from the first of the 11 results, not
						// the highest.
						rare_max_get = app.renzoku_wep_rare_save[0];
						ret_wep_idx = app.renzoku_wep_idx_save[0];

						// Batch price: mode 1 spends gatya_10_price_tbl[0] of item 479, and other
						// modes subtract gatya_10_price_tbl[1] from the paid points.
						if( mode == 1 )
						{
							app.item_chk_cnt = gatya_10_price_tbl[0];
							item_chk( app, 479, 0 );	// 勾玉使用

							analytics_send_idx( app , KEY_DIR_ALL , 1 );
						}
						else
						{
							sint_add( app, app.kakin_hensu, 0, gatya_10_price_tbl[1] * -1 );
							analytics_send_idx( app , 0x39 , 1 );
						}

						// The result image id is 5100 plus the rarity, or 5102 plus the rarity
						// when kakin_gatya_flg is not 1.
						if( app.kakin_gatya_flg == 1 )
						{
							draw_2d_req( app, 5100 + rare_max_get, 320+screen_ofx, 480+screen_ofy );
						}
						else
						{
							draw_2d_req( app, 5100 + rare_max_get + 0x2, 320+screen_ofx, 480+screen_ofy );
						}
					}
					else
					{		// 種ガチャ
						for( i = 0 ; i < 11 ; i++ )
						{
							if( mode == 1 )
							{
								// 武器のレアリティとアイテム
								app.renzoku_wep_rare_save[i] = (short)gatya_item_generate( app, 0, 0, app.generate_data );
							}
							else
							{
								// 武器のレアリティとアイテム
								app.renzoku_wep_rare_save[i] = (short)gatya_item_generate( app, 0, app.selOpt+1, app.generate_data );
							}
							if( app.renzoku_wep_rare_save[i] >= 2 )
							{
								app.gatya_rare_cnt++;
							}
							// In the seed batch this slot holds the pair count of the result
							// rather than its index.
							app.renzoku_wep_idx_save[i] = (short)app.generate_data[0];
							app.renzoku_board_save[i] = 0;

							for( j = 0 ; j < app.generate_data[0] ; j++ )
							{		// アイテム
								app.renzoku_item_no_save[i,j] = app.generate_data[(2+j*2)];
								app.renzoku_item_num_save[i,j] = app.generate_data[(3+j*2)];
								// Item numbers with bit 0x1000 set are board rewards: the low 12
								// bits go to spe_board_chk, and a non-zero result creates three
								// boards with only the first index kept. Other numbers are granted
								// through item_chk with their count.
								if( (app.generate_data[(2+j*2)] & 0x1000) != 0 )
								{
									art_idx = spe_board_chk( app, app.generate_data[(2+j*2)] & 0xFFF );
									if( art_idx == 0 )
									{
										app.renzoku_board_save[i] = (short)CreateGrowthBoard( app, app.generate_data[(2+j*2)] & 0xFFF, false );
									}
									else
									{
										for( k = 0 ; k < 3 ; k++ )
										{
											if( k == 0 )
											{
												app.renzoku_board_save[i] = (short)CreateGrowthBoard( app, app.generate_data[(2+j*2)] & 0xFFF, false );
											}
											else
											{
												CreateGrowthBoard( app, app.generate_data[(2+j*2)] & 0xFFF, false );
											}
										}
									}
									spe_job_get( app, app.generate_data[(2+j*2)] & 0xFFF );
								}
								else
								{
									app.item_chk_cnt = app.generate_data[(3+j*2)];
									item_chk( app, app.generate_data[(2+j*2)], 1 );
								}
							}
						}

						rare_max_get = app.renzoku_wep_rare_save[0];
						ret_wep_idx = 0;

						if( mode == 1 )
						{
							app.item_chk_cnt = gatya_10_price_tbl[0];
							item_chk( app, 479, 0 );	// 勾玉使用

							analytics_send_idx( app , KEY_DIR_ALL , 1 );
						}
						else
						{
							sint_add( app, app.kakin_hensu, 0, gatya_10_price_tbl[2] * -1 );
							analytics_send_idx( app , 0x3B , 1 );
						}

						if( app.kakin_gatya_flg == 1 )
						{
							draw_2d_req( app, 5100 + rare_max_get, 320+screen_ofx, 480+screen_ofy );
						}
						else
						{
							draw_2d_req( app, 5100 + rare_max_get + 0x2, 320+screen_ofx, 480+screen_ofy );
						}
					}

					// The play time is read before startGameTime is reset, so the time is counted
					// once in the save.
					play_time = now_get_game_time( app );
					app.startGameTime = currentTimeMillis();

					// Slot numbers below 3 are saved as they are; 3 or higher are shifted up by
					// one, and system slot 0x03 is saved after the game slot.
					if( app.sys_save[4] < 3 )
					{
						game_save( app, play_time, app.sys_save[4] );
					}
					else
					{
						game_save( app, play_time, (sbyte)(app.sys_save[4] + 1) );
					}
					game_save( app, play_time, 0x03  ); // システム

					data_idx_save_short( app, app.kakin_hensu, 0x6, 0, app.kakin_hensu.Length );
					kakin_point_update(app);
					requestNotifySaveNow( app , false );
				}
				else
				{
					// Single-draw path: it generates one result, charges, requests the result
					// image and grants the reward. Saving and ticket use happen only when no coin
					// event is active.
					draw_2d_req_init( app );

					if( app.kakin_gatya_mode == 0 )
					{
						if( mode == 1 )
						{
							// 武器のレアリティとアイテム
							rare_max_get = (short)gatya_item_generate( app, 0, 0, app.generate_data );

							item_chk( app, 479, 0 );	// 勾玉使用

							analytics_send_idx( app , KEY_SENSOR_INIT , 1 );
						}
						else
						{
							// 武器のレアリティとアイテム
							rare_max_get = (short)gatya_item_generate( app, app.selOdr, app.selOpt+1, app.generate_data );

							// During a coin event no points are charged. Otherwise the price is
							// taken from gatya_price_tbl[selOpt] only when no ticket is held; a
							// held ticket is used up after the save below.
							if( app.gatya_event_flg == 0 )
							{
								if( GetTicket(app) <= 0 )
								{
									sint_add( app, app.kakin_hensu, 0, gatya_price_tbl[app.selOpt] * -1 );
								}

								analytics_send_idx( app , KEY_DIR_MAX , 1 );
							}
						}

						if( app.kakin_gatya_flg == 1 )
						{
							draw_2d_req( app, 5100 + rare_max_get, 320+screen_ofx, 480+screen_ofy );
						}
						else
						{
							draw_2d_req( app, 5100 + rare_max_get + 0x2, 320+screen_ofx, 480+screen_ofy );
						}

						// Grants each (item, count) pair of the result; for the item lottery this
						// is a single pair.
						for( j = 0 ; j < app.generate_data[0] ; j++ )
						{
							app.item_chk_cnt = app.generate_data[(3+j*2)];
							item_chk( app, app.generate_data[(2+j*2)], 1 );
						}

						ret_wep_idx = 0;
					}
					else
					{		// 種ガチャ
						// Seed single draw: the non-item path always uses rank 1, and the price is
						// gatya_price_tbl[3].
						if( mode == 1 )
						{
							// 武器のレアリティとアイテム
							rare_max_get = (short)gatya_item_generate( app, 0, 0, app.generate_data );

							item_chk( app, 479, 0 );	// 勾玉使用

							analytics_send_idx( app , KEY_SENSOR_INIT , 1 );
						}
						else
						{
							// 武器のレアリティとアイテム
							rare_max_get = (short)gatya_item_generate( app, 0, 1, app.generate_data );

							if( app.gatya_event_flg == 0 )
							{
								if( GetTicket(app) <= 0 )
								{
									sint_add( app, app.kakin_hensu, 0, gatya_price_tbl[3] * -1 );
								}

								analytics_send_idx( app , 0x3A , 1 );
							}
						}

						if( app.kakin_gatya_flg == 1 )
						{
							draw_2d_req( app, 5100 + rare_max_get, 320+screen_ofx, 480+screen_ofy );
						}
						else
						{
							draw_2d_req( app, 5100 + rare_max_get + 0x2, 320+screen_ofx, 480+screen_ofy );
						}

						// Same board-or-item handling as the batch, but board indices are stored
						// by pair index j.
						for( j = 0 ; j < app.generate_data[0] ; j++ )
						{
							// アイテム
							if( (app.generate_data[(2+j*2)] & 0x1000) != 0 )
							{
								art_idx = spe_board_chk( app, app.generate_data[(2+j*2)] & 0xFFF );
								if( art_idx == 0 )
								{
									app.renzoku_board_save[j] = (short)CreateGrowthBoard( app, app.generate_data[(2+j*2)] & 0xFFF, false );
								}
								else
								{
									for( k = 0 ; k < 3 ; k++ )
									{
										if( k == 0 )
										{
											app.renzoku_board_save[j] = (short)CreateGrowthBoard( app, app.generate_data[(2+j*2)] & 0xFFF, false );
										}
										else
										{
											CreateGrowthBoard( app, app.generate_data[(2+j*2)] & 0xFFF, false );
										}
									}
								}
								spe_job_get( app, app.generate_data[(2+j*2)] & 0xFFF );
							}
							else
							{
								app.item_chk_cnt = app.generate_data[(3+j*2)];
								item_chk( app, app.generate_data[(2+j*2)], 1 );
							}
						}
						ret_wep_idx = 0;
					}
					if( app.gatya_event_flg == 0 )
					{
						play_time = now_get_game_time( app );
						app.startGameTime = currentTimeMillis();
						if( app.sys_save[4] < 3 )
						{
							game_save( app, play_time, app.sys_save[4] );
						}
						else
						{
							game_save( app, play_time, (sbyte)(app.sys_save[4] + 1) );
						}
						game_save( app, play_time, 0x03  ); // システム

						// A ticket is used only when one is held and kakin_gatya_flg is not 1.
						// ticket_zero becomes true when that use empties the stock, and item 426
						// goes through item_chk. When no ticket is used, the paid-point block is
						// saved instead.
						ticket_zero = false;
						if( GetTicket(app) > 0 &&  app.kakin_gatya_flg != 1 && app.gatya_event_flg == 0 )
						{
							AddTicket( app, -1 );

                            item_chk(app, 426, 0);

							if( GetTicket(app) == 0 )
							{
								ticket_zero = true;
							}
							analytics_send_idx( app , 60 , 1 );
						}
						else
						{
							data_idx_save_short( app, app.kakin_hensu, 0x6, 0, app.kakin_hensu.Length );
						}
                        kakin_point_update(app);
						requestNotifySaveNow( app , false );
					}
				}
			}
			else
			{
				// Test path: the same generation calls as the real draw, so generate_data and the
				// returned rarity can be previewed without side effects beyond the random numbers
				// drawn.
				if( app.kakin_gatya_mode == 0 )
				{
					if( mode == 1 )
					{
						// 武器のレアリティとアイテム
						rare_max_get = (short)gatya_item_generate( app, 0, 0, app.generate_data );
					}
					else
					{
						// 武器のレアリティとアイテム
						rare_max_get = (short)gatya_item_generate( app, app.selOdr, app.selOpt+1, app.generate_data );
					}
				}
				else
				{
					if( mode == 1 )
					{
						// 武器のレアリティとアイテム
						rare_max_get = (short)gatya_item_generate( app, 0, 0, app.generate_data );
					}
					else
					{
						// 武器のレアリティとアイテム
						rare_max_get = (short)gatya_item_generate( app, 0, 1, app.generate_data );
					}
				}
				ret_wep_idx = -1;
			}

			return rare_max_get;
		}

        /// <summary>
        /// Sets the horizontal wind added to type-1 objects. vec 0 blows left and vec 2 blows
        /// right, and any other vec means no wind. With scr_hensu[299] at 0 or below the strength
        /// is 4, or 8 when scr_flg[KEY_DIR_23] is set; otherwise it is 5. So vec 0 with map 0 and
        /// the flag clear gives -4.
        /// </summary>
        private void map_top_obj_wind_set(GameLib app, int vec)
		{
			app.map_top_obj_wind = 0;
			if( vec == 0 || vec == 2 )
			{
				if( app.scr_hensu[299] <= 0 )
				{
					if( app.scr_flg[KEY_DIR_23] == 0 )
					{
						app.map_top_obj_wind = 4;
					}
					else
					{
						app.map_top_obj_wind = 8;
					}
				}
				else
				{
					app.map_top_obj_wind = 5;
				}
				if( vec == 0 )
				{
					app.map_top_obj_wind *= -1;
				}
			}
		}

		/// <summary>
		/// Returns 1 when (x, y) lies in any snow rectangle, else 0. For example (50, 100) is
		/// inside {1, 0, 82, 234}.
		/// </summary>
		private int snow_area_chk(GameLib app, int x, int y)
		{
			int			i, cnt;
			int			ret_num = 0;

			for( i = 0, cnt = world_snow_area_tbl.GetLength(0) ; i < cnt ; i++ )
			{
				if( x >= world_snow_area_tbl[i,0]
				&&  x < world_snow_area_tbl[i,2]
				&&  y >= world_snow_area_tbl[i,1]
				&&  y < world_snow_area_tbl[i,3] )
				{
					ret_num = 1;
					break;
				}
			}
			
			return ret_num;
		}

		/// <summary>
		/// Returns the index of the first app.scr_stop rectangle holding (x, y), using the same
		/// half-open test. It returns 0 both when area 0 matches and when none does.
		/// </summary>
		private int map_stop_area_chk(GameLib app, int x, int y)
		{
			int			i;
			int			ret_num = 0;

			for( i = 0 ; i < app.scr_stop_cnt ; i++ )
			{
				if( x >= app.scr_stop[i][0]
				&&  x < app.scr_stop[i][2]
				&&  y >= app.scr_stop[i][1]
				&&  y < app.scr_stop[i][3] )
				{
					ret_num = (int)i;
					break;
				}
			}
			
			return ret_num;
		}

		/// <summary>
		/// Marks all 400 slots free (use -1, pattern -1), resets spawn timers and mode, then
		/// decides from the current map and area whether objects run.
		/// </summary>
		private void map_top_obj_init(GameLib app)
		{
			app.map_top_obj_on = 0;
			app.map_top_obj_make_time = 0;
			app.map_top_obj_make_time_max = 0;
			app.map_top_obj_type = 0;
			app.map_top_obj_mode = 0;
			app.map_top_obj_sub_time = 0;
			for( int i = 0 ; i < 400 ; i++ )
			{
				app.map_top_obj_use[i] = -1;
				app.map_top_obj_x[i] = 0;
				app.map_top_obj_y[i] = 0;
				app.map_top_obj_ptn[i] = -1;
			}

			map_top_obj_chk(app);
		}

		/// <summary>
		/// Puts an object in the first free slot with the given type, fixed-point position, pattern
		/// and speeds. It starts at time 0, alpha 100 and work 0. Returns the slot index, or -1
		/// when all 400 are in use.
		/// </summary>
		private int map_top_obj_make(GameLib app, int type, int x, int y, int ptn, int spdx, int spdy)
		{
			int		i;

			for( i = 0 ; i < 400 ; i++ )
			{
				if( app.map_top_obj_use[i] == -1 )
				{
					break;
				}
			}

			if( i < 400 )
			{
				app.map_top_obj_use[i] = (sbyte)type;
				app.map_top_obj_x[i] = x;
				app.map_top_obj_y[i] = y;
				app.map_top_obj_ptn[i] = ptn;
				app.map_top_obj_spdx[i] = spdx;
				app.map_top_obj_spdy[i] = spdy;
				app.map_top_obj_time[i] = 0;
				app.map_top_obj_alpha[i] = 100;
				app.map_top_obj_work[i] = 0;

				return i;
			}

			return -1;
		}

		/// <summary>
		/// Sets map_top_obj_on and map_top_obj_type from the map number in scr_hensu[299] and the
		/// stop area under the player. A map number of 0 or below switches objects off. If no area
		/// matches, the type keeps its previous value while on becomes 0.
		/// </summary>
		private void map_top_obj_chk(GameLib app)
		{
			int			i;
			int         area_num;
			sbyte		chk_flg = 0;

			if( app.scr_hensu[299] <= 0 )
			{
				app.map_top_obj_on = 0;
				app.map_top_obj_type = 0;
				return;
			}

			area_num = map_stop_area_chk( app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx] );
			// Starts at 1 because element 0 is the type. For map 2, a player in area KEY_DIR_10
			// gives type 1.
			for( i = 1 ; i < (top_obj_make_area_tbl[app.scr_hensu[299]].Length) ; i++ )
			{
				if( top_obj_make_area_tbl[app.scr_hensu[299]][i] == area_num )
				{
					chk_flg = 1;
					app.map_top_obj_type = (sbyte)top_obj_make_area_tbl[app.scr_hensu[299]][0];
					break;
				}
			}
			app.map_top_obj_on = chk_flg;
		}

		/// <summary>
		/// Runs each frame while objects are on and scr_flg[139] is clear. Unless rireki_disp_flg
		/// is set it advances the spawn timer and spawns by type. It then moves every used slot,
		/// frees those that left the screen or faded out, and draws the rest.
		/// </summary>
		private void map_top_obj_draw(GameLib app)
		{
			int			i, j;
			int			x = 0;
			int			y = 0;
			int			rnd;
			int			ptn = -1;
			// Per-frame horizontal jitter of -0.5, 0 or +0.5 pixel in fixed point for type-1
			// objects.
			int[]		wspd = new int[] { -32767, 0, 32767 };
			int			wind_spd;
			int			all_idx;
			int			col;
            int cnt, pos, loop_cnt, work;
			int[]   iwork = new int[3];

			if( app.map_top_obj_on != 0 && app.scr_flg[139] == 0 )
			{
				if( app.rireki_disp_flg == 0 )
				{
					app.map_top_obj_make_time++;
					// Types 0 and 3 spawn one drifting object every 600 frames while scr_flg[182]
					// is clear; type 3 also runs a fade-in, shower and fade-out sequence through
					// map_top_obj_mode.
					if( app.map_top_obj_type == 0 || app.map_top_obj_type == 3 )
					{
						if( app.map_top_obj_make_time % 600 == 0 && app.scr_flg[182] == 0 )
						{
							if( app.map_top_obj_type == 3 )
							{
								// From mode 0 there is a KEY_DIR_16 percent chance to start the
								// sequence, and only when scripts are unlocked and no message is
								// waiting.
								if( app.map_top_obj_mode == 0 && srnd( app ) % 100 < KEY_DIR_16 && Scr_lock_chk( app ) == false
								&&	app.scr_msg_wait == 0 )
								{
									app.map_top_obj_mode = 1;
								}
							}
							// Regular spawning pauses while a type-3 sequence runs.
							if( app.map_top_obj_type == 0 || app.map_top_obj_mode == 0 )
							{
								// Picks one of the first eight spawn rows and one of three
								// patterns after its base.
								rnd = srnd( app ) & 0x7;
								ptn = top_obj_make_tbl[rnd,1] + (srnd( app ) % 3);
								// When zoomed, the x offset is doubled and measured from the
								// screen centre, and y is raised an extra 480.
								if(layer_zoom[1] != 1f || zoom_normal_flg != 0)
								{
									x = app.scr_x - (screen_width/2) + top_obj_make_tbl[rnd,0]*2 + (srnd( app ) % 128) - USER_KEY_BUTTON_MAX;
									y = app.scr_y - 480 - get_ptn_height( app , ptn ) * 2;
								}
								else
								{
									x = app.scr_x + top_obj_make_tbl[rnd,0] + (srnd( app ) % 128) - USER_KEY_BUTTON_MAX;
									y = app.scr_y - get_ptn_height( app , ptn ) * 2;
								}
								map_top_obj_make( app, 0,
									x * 65535,
									y * 65535,
									ptn,
									top_obj_make_tbl[rnd,2],
									top_obj_make_tbl[rnd,3] );
							}
						}
						// Mode 1 lasts 10 frames and then becomes 2. Mode 2 spawns streaks until
						// scripts lock, a message waits or a KEY_DIR_26 percent check every 300
						// frames passes. Mode 3 lasts KEY_DIR_6 frames and returns to 0.
						if( app.map_top_obj_type == 3 && app.map_top_obj_mode >= 1 )
						{
							if( app.map_top_obj_mode == 3 )
							{
								app.map_top_obj_sub_time++;
								if( app.map_top_obj_sub_time >= KEY_DIR_6 )
								{
									app.map_top_obj_mode = 0;
									app.map_top_obj_sub_time = 0;
								}
							}
							else if( app.map_top_obj_mode == 1 )
							{
								app.map_top_obj_sub_time++;
								if( app.map_top_obj_sub_time >= 10 )
								{
									app.map_top_obj_mode = 2;
									app.map_top_obj_sub_time = 0;
								}
							}
							else if( app.map_top_obj_mode == 2 )
							{
								if( Scr_lock_chk( app ) || app.scr_msg_wait != 0 )
								{
									app.map_top_obj_mode = 3;
									app.map_top_obj_sub_time = 0;
								}
								else if( app.map_top_obj_make_time % 300 == 0 && srnd( app ) % 100 < KEY_DIR_26 )
								{
									app.map_top_obj_mode = 3;
									app.map_top_obj_sub_time = 0;
								}
								// Every 5 frames a row of KEY_DIR_10 type-3 streaks is spread
								// across one and a half screen widths, shifted by make_time % 10
								// so the rows do not line up.
								if( app.map_top_obj_make_time % 5 == 0 )
								{
									rnd = app.map_top_obj_make_time % 10;
									cnt = KEY_DIR_10;
									for( i = 0 ; i < cnt ; i++ )
									{
										x = -screen_ofx - (screen_width/2) + (screen_width + (screen_width/2)) / cnt * i + (srnd( app ) % KEY_DIR_6) - 10 - ((screen_width + (screen_width/2)) / cnt / 10) * rnd;
										y = -screen_ofy - KEY_DIR_ANA_ALL + (srnd( app ) % KEY_DIR_16);
										j = map_top_obj_make( app, 3,
											x * 65535,
											y * 65535,
											-1,
											(KEY_DIR_6 - ((srnd( app ) % KEY_DIR_6) - 10)) * 65535,
											(KEY_DIR_26 - ((srnd( app ) % KEY_DIR_6) - 10)) * 65535 );
										// work is set only when a slot was free.
										if( j >= 0 )
										{
											app.map_top_obj_work[j] = 330;
										}
									}
								}
							}
						}
					}
					else if( app.map_top_obj_type == 2 && app.map_top_obj_make_time % 600 == 0 )
					{
						// Type 2 uses the leftward rows 8–15. A random 0–7 cloud variant is packed
						// above the pattern and later selects the kumo2_ctrl_tbl row.
						rnd = (srnd( app ) & 0x7) + 0x8;
						ptn = top_obj_make_tbl[rnd,1]
							|  ((srnd( app ) & 0x7) << KEY_DIR_10);
						if(layer_zoom[1] != 1f || zoom_normal_flg != 0)
						{
							x = app.scr_x - (screen_width/2) + top_obj_make_tbl[rnd,0]*2 + (srnd( app ) % 128) - USER_KEY_BUTTON_MAX;
							y = app.scr_y - 480 - get_ptn_height( app , ptn & 0xFFFFFF );
						}
						else
						{
							x = app.scr_x + top_obj_make_tbl[rnd,0] + (srnd( app ) % 128) - USER_KEY_BUTTON_MAX;
							y = app.scr_y - get_ptn_height( app , ptn & 0xFFFFFF );
						}
						map_top_obj_make( app, 2,
							x * 65535,
							y * 65535,
							ptn,
							top_obj_make_tbl[rnd,2],
							top_obj_make_tbl[rnd,3] );
					}
				}

				// Wind in the same ×65535 fixed point as positions.
				wind_spd = app.map_top_obj_wind * 65535;

				// Clipping is turned off while overlay sprites are drawn and turned back on
				// afterwards.
				clip_enable_flg = false;
				for( i = 0 ; i < 400 ; i++ )
				{
					if( app.map_top_obj_use[i] >= 0 )
					{
						// Type 0 is stored in map coordinates and drawn relative to the scroll;
						// while a type-3 sequence runs it fades by 10 alpha per frame and is freed
						// at 0.
						if( app.map_top_obj_use[i] == 0 )
						{
							app.map_top_obj_x[i] += app.map_top_obj_spdx[i];
							app.map_top_obj_y[i] += app.map_top_obj_spdy[i];
							x = app.map_top_obj_x[i] / 65535 - app.scr_x;
							y = app.map_top_obj_y[i] / 65535 - app.scr_y;
							if( app.map_top_obj_mode >= 1 )
							{
								app.map_top_obj_alpha[i] -= 10;
								if( app.map_top_obj_alpha[i] <= 0 )
								{
									app.map_top_obj_alpha[i] = 0;
								}
							}
						}
						else if( app.map_top_obj_use[i] == 1 )
						{
							// Type 1 is kept in screen coordinates. It jitters, falls 0–2 pixels
							// plus its own y speed each frame, and takes wind only while inside
							// the horizontal view.
							if( app.rireki_disp_flg == 0 )
							{
								app.map_top_obj_x[i] += wspd[srnd( app ) % 3];
								app.map_top_obj_y[i] += (srnd( app ) % 3) * 65535 + app.map_top_obj_spdy[i];
								if( app.map_top_obj_x[i] / 65535 >= -screen_ofx && app.map_top_obj_x[i] / 65535 < (640 + screen_ofx) )
								{
									app.map_top_obj_x[i] += wind_spd;
								}
							}
							x = app.map_top_obj_x[i] / 65535;
							y = app.map_top_obj_y[i] / 65535;
							// With wind, an object just past one side within 10 pixels reappears
							// at the other side.
							if( app.map_top_obj_wind != 0 )
							{
								if( app.map_top_obj_x[i] / 65535 >= 640 + screen_ofx && app.map_top_obj_x[i] / 65535 < 640 + screen_ofx + 10 )
								{
									app.map_top_obj_x[i] = -screen_ofx * 65535;
								}
								else if( app.map_top_obj_x[i] / 65535 < -screen_ofx && app.map_top_obj_x[i] / 65535 > -screen_ofx - 10 )
								{
									app.map_top_obj_x[i] = (640 + screen_ofx - 1) * 65535;
								}
							}
						}
						else if( app.map_top_obj_use[i] == 2 )
						{
							// Type 2 moves only while rireki_disp_flg is clear and is drawn
							// relative to the scroll.
							if( app.rireki_disp_flg == 0 )
							{
								app.map_top_obj_x[i] += app.map_top_obj_spdx[i];
								app.map_top_obj_y[i] += app.map_top_obj_spdy[i];
							}
							x = app.map_top_obj_x[i] / 65535 - app.scr_x;
							y = app.map_top_obj_y[i] / 65535 - app.scr_y;
						}
						else if( app.map_top_obj_use[i] == 3 )
						{
							// Type 3 always moves and uses screen coordinates.
							app.map_top_obj_x[i] += app.map_top_obj_spdx[i];
							app.map_top_obj_y[i] += app.map_top_obj_spdy[i];
							x = app.map_top_obj_x[i] / 65535;
							y = app.map_top_obj_y[i] / 65535;
						}

						if( app.rireki_disp_flg == 0 )
						{
							app.map_top_obj_time[i]++;
						}

						// Type-3 streaks are freed below 960 plus the offset or past the right
						// edge. Any type is freed at one and a half screen heights down or at
						// alpha 0.
						if( (app.map_top_obj_use[i] == 3 && (y >= 960+screen_ofy || x >= 640 + screen_ofx)) ||
							(y >= screen_height + (screen_height/2) || app.map_top_obj_alpha[i] == 0) )
						{
							app.map_top_obj_use[i] = -1;
							continue;
						}

						// Slots with a negative pattern, such as the type-3 streaks, are moved and
						// expired but not drawn.
						if( app.map_top_obj_ptn[i] >= 0 )
						{
							if( app.map_top_obj_use[i] == 2 )
							{
								cnt = (app.map_top_obj_ptn[i] >> KEY_DIR_10) & 0xFF;
								ptn = app.map_top_obj_ptn[i] & 0xFFFFFF;
								for( pos = 0 ; pos < 3 ; pos++ )
								{
									// Triangle wave per channel. For row 0, channel 1 {100, 80,
									// 2200} at time 550: 550 < 1100 gives 100 + (80 - 100) * 550 /
									// 1100 = 90 percent.
									loop_cnt = app.map_top_obj_time[i] % kumo2_ctrl_tbl[cnt,pos,2];
									work = kumo2_ctrl_tbl[cnt,pos,2];
									if( loop_cnt < work / 2 )
									{
										iwork[pos] = kumo2_ctrl_tbl[cnt,pos,0]
												+ ((kumo2_ctrl_tbl[cnt,pos,1] - kumo2_ctrl_tbl[cnt,pos,0]) * loop_cnt / (work / 2));
									}
									else
									{
										loop_cnt = loop_cnt - (work / 2);
										iwork[pos] = kumo2_ctrl_tbl[cnt,pos,1]
												+ ((kumo2_ctrl_tbl[cnt,pos,0] - kumo2_ctrl_tbl[cnt,pos,1]) * loop_cnt / (work / 2));
									}
								}
								all_idx = app.all_idx[ptn];
								j = (int)ptn*4;
								col = kumo2_col_tbl[app.scr_hensu[299]];
								// Draws the sprite centred on (x, y) by subtracting half the
								// scaled width and height, with alpha from channel 0 and the map's
								// tint colour.
								SprReqSubRGB( shared_data.all_img[all_idx], x-app.all_ptn[j+2]*iwork[2]/100/2, y-app.all_ptn[j+3]*iwork[1]/100/2, app.all_ptn[j+0], app.all_ptn[j+1], app.all_ptn[j+2], app.all_ptn[j+3],
                                              0, 0, iwork[2]/(float)100, iwork[1]/(float)100, 0, 0, 0, iwork[0], col );
							}
							else if( app.map_top_obj_use[i] == 0 )
							{
								draw_ptn_sub2( app, app.map_top_obj_ptn[i], x, y, 200, 200, 0, app.map_top_obj_alpha[i], 100, 0, 0, 0, 0, 0, 0 );
							}
							else
							{
								draw_ptn( app, app.map_top_obj_ptn[i], x, y );
							}
						}
					}
				}
				clip_enable_flg = true;
			}
		}

		/// <summary>
		/// Draws the full-screen darkening for the type-3 sequence. Mode 1 fades in: sub_time 9
		/// gives step 4 and alpha 4 * 10 * 255 / 100 = 102. Mode 2 holds alpha 0x7f. Mode 3 waits
		/// 10 frames and then fades out from step 5.
		/// </summary>
		private void map_top_obj_draw2(GameLib app)
		{
			int		alpha;

			if( app.map_top_obj_on != 0 && app.scr_flg[139] == 0 )
			{
				if( app.map_top_obj_mode == 1 )
				{
					alpha = app.map_top_obj_sub_time / 2;
					fillRectRGB( -screen_ofx, -screen_ofy, screen_width, screen_height, 0 | (((alpha * 10 * 255) / 100) << 24), 0, 1 );
				}
				else if( app.map_top_obj_mode == 3 )
				{
					alpha = 0;
					if( app.map_top_obj_sub_time >= 10 )
					{
						alpha = (app.map_top_obj_sub_time - 10) / 2;
					}
					fillRectRGB( -screen_ofx, -screen_ofy, screen_width, screen_height, 0 | ((((5-alpha) * 10 * 255) / 100) << 24), 0, 1 );
				}
				else if( app.map_top_obj_mode == 2 )
				{
					fillRectRGB( -screen_ofx, -screen_ofy, screen_width, screen_height, 0x7f000000, 0, 1 );
				}

				clip_enable_flg = false;
				clip_enable_flg = true;
			}
		}

		/// <summary>
		/// Shifts every type-0 object by (ofx, ofy) pixels in fixed point, only when scr_hensu[299]
		/// is 0 or below and objects are on.
		/// </summary>
		private void map_top_obj_ofs_add(GameLib app, int ofx, int ofy)
		{
			if( app.scr_hensu[299] <= 0 )
			{
				if( app.map_top_obj_on != 0 && app.scr_flg[139] == 0 )
				{
					for( int i = 0 ; i < 400 ; i++ )
					{
						if( app.map_top_obj_use[i] >= 0 )
						{
							if( app.map_top_obj_use[i] == 0 )
							{
								app.map_top_obj_x[i] += ofx * 65535;
								app.map_top_obj_y[i] += ofy * 65535;
							}
						}
					}
				}
			}
		}

        /// <summary>
        /// Applies the first tint rule whose map number, gating flag and area list match the
        /// player's position. For the only row the fill is colour 0 with alpha 30 * 255 / 100 = 76
        /// in the top byte, drawn with alpha_mode 2.
        /// </summary>
        private void top_half_draw(GameLib app)
		{
			int			i , j;
			int area_num;

			area_num = map_stop_area_chk( app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx] );
			for( i = 0 ; i < top_half_area_tbl.Length ; i++ )
			{
				if( top_half_area_tbl[i][1] == app.scr_hensu[299] )
				{		// マップ番地が同じ
					// A negative flag index means the rule always applies and keeps scr_flg from
					// being indexed with it.
					if(    top_half_area_tbl[i][0] < 0
						|| app.scr_flg[top_half_area_tbl[i][0]] != 0 )
					{		// 対象フラグがOFFマイナスかONになっている
						for( j = 5 ; j < top_half_area_tbl[i].Length ; j++ )
						{
							if( top_half_area_tbl[i][j] == area_num )
							{
								break;
							}
						}
						// j stops below the length only when the area was found. alpha_mode is
						// reset to 0 after the fill so later draws are not affected.
						if( j < top_half_area_tbl[i].Length )
						{		// 対象のエリア内だった
							{
								shared_data.alpha_mode = (sbyte)top_half_area_tbl[i][4];
								fillRectRGB( -screen_ofx, -screen_ofy, screen_width, screen_height, top_half_area_tbl[i][2] | ((top_half_area_tbl[i][3] * 255 / 100) << 24), 0, 1 );
								shared_data.alpha_mode = 0;
							}
							break;
						}
					}
				}
			}
		}
}
