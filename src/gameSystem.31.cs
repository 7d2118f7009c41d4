/*
 * Turns menu state into on-screen buttons and touch hit areas, and turns a touched map point into
 * per-frame direction key bits for the player. menu_ckpt_item_draw picks an alpha, a press scale
 * and a pattern for each menu item, draws it with window_draw and draw_ptn_sub2, and registers its
 * hit rectangle through sys_key_req. The get_ptn_width and get_ptn_height helpers supply the sizes
 * used for centering and hit areas. Scroll-bar helpers map an analog gauge position to a knob
 * offset and a list start index. ply_next_pos_set records a target, ply_next_pos_key_get is polled
 * for key bits until the target is reached or movement stalls, and ply_next_pos_init clears the
 * shared ply_next_* state on app.
 */
using Pnt;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;
public partial class gameSystem
{

	/// <summary>
	/// Five pattern tables handed to image_ptn_set_name_png by menu_bup_img_set, one per sheet in
	/// the same order.
	/// </summary>
	private short[] st_bup00_ptn;

	private short[] st_bup01_ptn;

	private short[] st_bup02_ptn;

	private short[] st_bup03_ptn;

	private short[] st_bup04_ptn;

	/// <summary>
	/// Holds pairs of values per idx; get_mon_image_size returns the second entry of a pair when
	/// size_flg is 1 and the first otherwise.
	/// </summary>
	private int[] monster_image_size;

	// width, height of the system sheets sys_tex_00..02 (get_sys_image_size): the 1x1 placeholders
	private int[] image_file_size = { 1, 1, 1, 1, 1, 1 };

	// Entry i is the mask of key 14 + i (KEY_DIR_0 .. KEY_DIR_31); tap_key_get and get_sc_key_idx
	// count slots from key 14.
	private static long[] sc_key_tbl = {
		0x0000000000004000,	0x0000000000008000,	0x0000000000010000,	0x0000000000020000,	0x0000000000040000,	0x0000000000080000,	0x0000000000100000,	0x0000000000200000,
		0x0000000000400000,	0x0000000000800000,	0x0000000001000000,	0x0000000002000000,	0x0000000004000000,	0x0000000008000000,	0x0000000010000000,	0x0000000020000000,
		0x0000000040000000,	0x0000000080000000,	0x0000000100000000,	0x0000000200000000,	0x0000000400000000,	0x0000000800000000,	0x0000001000000000,	0x0000002000000000,
		0x0000004000000000,	0x0000008000000000,	0x0000010000000000,	0x0000020000000000,	0x0000040000000000,	0x0000080000000000,	0x0000100000000000,	0x0000200000000000,
	};

	// Soft-key labels by sftKeyChg (indices up to 41). 0 is none; 3 and 4 (the shop) are the return
	// key, and key_ctrl lets the back key return only while the label reads "BACK". The others are
	// still blank.
	public static string[] sftKeyTbl = {
		"", "", "", "BACK", "BACK", "", "", "",
		"", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "",
		"", "",
	};

	/// <summary>
	/// Draws one menu item at x,y and registers its hit area when key_req is nonzero. Items 0, 1,
	/// 2, 3, 5, 8, 9 and 35 each have their own layout, and every other item goes through the
	/// array2 table. While key_req's bit is held in app.joy, the item is drawn at 120% with offsets
	/// that keep it centered.
	/// </summary>
	private void menu_ckpt_item_draw(gameSystem.GameLib app, int menu_item, int x, int y, int menu_item_type, int menu_item_sel, int key_req)
	{
		// Per-type frame pattern indexed by menu_item_type; an entry below 0 draws no frame.
		int[] array = new int[]
		{
			-1,
			-1,
			-1,
			-1,
			-1,
			-1
		};
		// One row per menu_item. Entry 0 is the pattern drawn when bit 0 of menu_item_sel is
		// clear, entry 1 when it is set, and entry 2 is a sftKeyTbl label index, or -1 for no
		// label.
		int[][] array2 = new int[][]
		{
			new int[]
			{
				-1,
				-1,
				3
			},
			new int[]
			{
				-1,
				-1,
				-1
			},
			new int[]
			{
				469,
				469,
				-1
			},
			new int[]
			{
				-1,
				-1,
				-1
			},
			new int[]
			{
				-1,
				-1,
				-1
			},
			new int[]
			{
				481,
				481,
				41
			},
			new int[]
			{
				478,
				478,
				-1
			},
			new int[]
			{
				-1,
				-1,
				-1
			},
			new int[]
			{
				66,
				66,
				12
			},
			new int[]
			{
				65,
				65,
				13
			},
			new int[]
			{
				-1,
				-1,
				-1
			},
			new int[]
			{
				-1,
				-1,
				-1
			},
			new int[]
			{
				-1,
				-1,
				-1
			},
			new int[]
			{
				-1,
				-1,
				-1
			},
			new int[]
			{
				-1,
				-1,
				-1
			},
			new int[]
			{
				-1,
				-1,
				-1
			},
			new int[]
			{
				-1,
				-1,
				-1
			},
			new int[]
			{
				-1,
				-1,
				-1
			},
			new int[]
			{
				-1,
				-1,
				-1
			},
			new int[]
			{
				-1,
				-1,
				-1
			},
			new int[]
			{
				-1,
				-1,
				-1
			},
			new int[]
			{
				-1,
				-1,
				-1
			},
			new int[]
			{
				-1,
				-1,
				-1
			},
			new int[]
			{
				-1,
				-1,
				-1
			},
			new int[]
			{
				-1,
				-1,
				-1
			},
			new int[]
			{
				-1,
				-1,
				-1
			},
			new int[]
			{
				-1,
				-1,
				-1
			},
			new int[]
			{
				-1,
				-1,
				-1
			},
			new int[]
			{
				-1,
				-1,
				-1
			},
			new int[]
			{
				-1,
				-1,
				-1
			},
			new int[]
			{
				-1,
				-1,
				-1
			},
			new int[]
			{
				-1,
				-1,
				-1
			},
			new int[]
			{
				-1,
				-1,
				-1
			},
			new int[]
			{
				-1,
				-1,
				-1
			}
		};
		// num is the draw alpha in percent; num2 is the scale in percent; num3 and num4 are the
		// centering offsets, and in the generic branch they are reused as the hit width and
		// height.
		int num = 100;
		int num2 = 100;
		int num3 = 0;
		int num4 = 0;
		if (app.cock_half_wait < 20)
		{
			num = app.cock_draw_alpha;
		}
		else if (app.cock_draw_alpha != 100)
		{
			num = app.cock_draw_alpha;
		}
		// Scales alpha by the percentage in sys_save[44]; e.g. cock_draw_alpha 80 and sys_save[44]
		// 50 give 40.
		num = num * (int)app.sys_save[44] / 100;
		// When sys_save[28] is above 2, any visible alpha is forced to 100 and written back, so
		// later frames also start opaque.
		if (num > 0 && app.sys_save[28] > 2)
		{
			num = 100;
			app.cock_draw_alpha = 100;
		}
		// key_idx_flg_tbl converts the key number to its bit in app.joy, and a held key enlarges
		// the item to 120%.
		if (key_req != 0 && (app.joy & gameSystem.key_idx_flg_tbl[key_req]) != 0L)
		{
			num2 = 120;
		}
		if (menu_item == 0 || menu_item == 3)
		{
			// A nonzero soft_key_ret_hide skips items 0 and 3 entirely, hit area included.
			if (app.soft_key_ret_hide == 0)
			{
				if (num2 != 100)
				{
					int ptn_width = this.get_ptn_width(app, 476);
					int ptn_height = this.get_ptn_height(app, 476);
					// Moves the scaled image back by half its growth to keep it centered; e.g.
					// width 40 at 120% gives (40 - 48) / 2 = -4.
					num3 = (ptn_width - ptn_width * num2 / 100) / 2;
					num4 = (ptn_height - ptn_height * num2 / 100) / 2;
				}
				int num5;
				// Colour percent comes from icade_col_par_get only while sys_save[31] is 0;
				// otherwise it is full 100.
				if (app.sys_save[31] == 0)
				{
					num5 = this.icade_col_par_get();
				}
				else
				{
					num5 = 100;
				}
				// Items 0 and 3 draw at fixed alpha 100, not num, with the icon at 140% times the
				// press scale.
				this.window_draw(app, x + num3, y + num4, 72 * num2 / 100, 72 * num2 / 100, 8, 1, 100);
				this.draw_ptn_sub2(app, 476, x + num3, y + num4, 140 * num2 / 100, 140 * num2 / 100, 0, 100, num5, 0, 0, 0, 0, 0, 0);
				int ptn_width2 = this.get_ptn_width(app, 476);
				int ptn_height2 = this.get_ptn_height(app, 476);
				// The hit area is the unscaled pattern size plus 20 in each dimension at the
				// unscaled x,y. sys_key_req_hosei_flg is cleared only for this call and set back
				// to 1 afterwards.
				if (key_req != 0)
				{
					app.sys_key_req_hosei_flg = 0;
					this.sys_key_req(key_req, x, y, ptn_width2 + 20, ptn_height2 + 20, 1, 2);
					app.sys_key_req_hosei_flg = 1;
				}
			}
		}
		else if (menu_item == 35)
		{
			// Item 35 shows the press enlargement only while menu_open_flg is 2.
			if (app.menu_open_flg != 2)
			{
				num2 = 100;
			}
			if (num2 != 100)
			{
				int ptn_width3 = this.get_ptn_width(app, 478);
				int ptn_height3 = this.get_ptn_height(app, 478);
				num3 = (ptn_width3 - ptn_width3 * num2 / 100) / 2;
				num4 = (ptn_height3 - ptn_height3 * num2 / 100) / 2;
			}
			this.window_draw(app, x + num3, y + num4, 66 * num2 / 100, 68 * num2 / 100, 4, 1, num);
			this.draw_ptn_sub2(app, 478, x + 6 + num3, y + 6 + num4, num2, num2, 0, num, 100, 0, 0, 0, 0, 0, 0);
			if (key_req != 0)
			{
				this.sys_key_req(key_req, x - 14, y - 5, 94, 78, 1, 2);
			}
		}
		else if (menu_item == 2)
		{
			int num6 = 1;
			if (num2 != 100)
			{
				int ptn_width4 = this.get_ptn_width(app, array2[menu_item][0]);
				int ptn_height4 = this.get_ptn_height(app, array2[menu_item][0]);
				num3 = (ptn_width4 - ptn_width4 * num2 / 100) / 2;
				num4 = (ptn_height4 - ptn_height4 * num2 / 100) / 2;
			}
			int num7 = 100;
			// A nonzero scr_hensu[261] dims item 2 to 60% colour and drops its hit area, so it
			// cannot be tapped.
			if (app.scr_hensu[261] != 0)
			{
				num7 = 60;
				num6 = 0;
			}
			this.window_draw(app, x + num3, y + num4, 66 * num2 / 100, 68 * num2 / 100, 4, 1, num);
			this.draw_ptn_sub2(app, array2[menu_item][0], x + 4 + num3, y + 4 + num4, num2, num2, 0, num, num7, 0, 0, 0, 0, 0, 0);
			if (key_req != 0 && num6 != 0)
			{
				this.sys_key_req(key_req, x - 14, y - 5, 94, 78, 1, 2);
			}
		}
		else if (menu_item == 5)
		{
			if (num2 != 100)
			{
				int ptn_width5 = this.get_ptn_width(app, array2[menu_item][0]);
				int ptn_height5 = this.get_ptn_height(app, array2[menu_item][0]);
				num3 = (ptn_width5 - ptn_width5 * num2 / 100) / 2;
				num4 = (ptn_height5 - ptn_height5 * num2 / 100) / 2;
			}
			this.window_draw(app, x + num3, y + num4, 80 * num2 / 100, 80 * num2 / 100, 8, 1, 100);
			this.draw_ptn_sub2(app, array2[menu_item][0], x + num3, y + num4, 160 * num2 / 100, 160 * num2 / 100, 0, 100 * (int)app.sys_save[44] / 100, 100, 0, 0, 0, 0, 0, 0);
			if (key_req != 0)
			{
				this.sys_key_req(key_req, x - 14, y - 5, 106, 90, 1, 2);
			}
		}
		else if (menu_item == 9 || menu_item == 8)
		{
			// Items 8 and 9 draw at 100% with no window, and the hit area is exactly the pattern
			// size.
			this.draw_ptn_sub2(app, array2[menu_item][0], x, y, 100, 100, 0, num, 100, 0, 0, 0, 0, 0, 0);
			if (key_req != 0)
			{
				this.sys_key_req(key_req, x, y, this.get_ptn_width(app, array2[menu_item][0]), this.get_ptn_height(app, array2[menu_item][0]), 1, 2);
			}
		}
		else if (menu_item == 1)
		{
			if (num2 != 100)
			{
				int ptn_width6 = this.get_ptn_width(app, 477);
				int ptn_height6 = this.get_ptn_height(app, 477);
				num3 = (ptn_width6 - ptn_width6 * num2 / 100) / 2;
				num4 = (ptn_height6 - ptn_height6 * num2 / 100) / 2;
			}
			this.window_draw(app, x + num3, y + num4, 66 * num2 / 100, 68 * num2 / 100, 4, 1, num);
			this.draw_ptn_sub2(app, 477, x + 2 + num3, y + 2 + num4, 120 * num2 / 100, 120 * num2 / 100, 0, num, 100, 0, 0, 0, 0, 0, 0);
			// Item 1 always registers key 8, whatever key_req holds.
			this.sys_key_req(8, x - 14, y - 5, 94, 78, 1, 2);
		}
		else
		{
			if (array[menu_item_type] >= 0)
			{
				this.draw_ptn(app, array[menu_item_type], x, y);
				num3 = this.get_ptn_width(app, array[menu_item_type]);
				num4 = this.get_ptn_height(app, array[menu_item_type]);
			}
			// The generic path draws the row's pattern for the selection bit, then a white label
			// (16777215 is 0xFFFFFF) at x+50, y+28, and takes the hit size from the last pattern
			// drawn; with no pattern the size stays 0.
			if (array2[menu_item][menu_item_sel & 1] >= 0)
			{
				this.draw_ptn(app, array2[menu_item][menu_item_sel & 1], x, y);
				if (array2[menu_item][2] >= 0)
				{
					this.__setColor(app, 16777215);
					this.setHutiColor(app, 0);
					this.drawString_sub(app, gameSystem.sftKeyTbl[array2[menu_item][2]], x + 50, y + 28, 9);
				}
				num3 = this.get_ptn_width(app, array2[menu_item][menu_item_sel & 1]);
				num4 = this.get_ptn_height(app, array2[menu_item][menu_item_sel & 1]);
			}
			if (key_req != 0)
			{
				this.sys_key_req(key_req, x, y, num3, num4, 1, 2);
			}
		}
	}

	/// <summary>
	/// all_ptn stores four values per pattern, with the width at offset 2. all_idx maps the pattern
	/// to an all_img slot, and a slot holding -1 gives size 0.
	/// </summary>
	private int get_ptn_width(gameSystem.GameLib app, int ptn)
	{
		int num = ptn * 4;
		int num2 = (int)app.all_idx[ptn];
		if (this.shared_data.all_img[num2] == -1)
		{
			return 0;
		}
		return (int)app.all_ptn[num + 2];
	}

	/// <summary>
	/// Same lookup as get_ptn_width, reading the height at offset 3.
	/// </summary>
	private int get_ptn_height(gameSystem.GameLib app, int ptn)
	{
		int num = ptn * 4;
		int num2 = (int)app.all_idx[ptn];
		if (this.shared_data.all_img[num2] == -1)
		{
			return 0;
		}
		return (int)app.all_ptn[num + 3];
	}

	/// <summary>
	/// All three overloads draw a window and, for a nonzero key_req, register the same rectangle
	/// with sys_key_req_hosei_flg cleared during the call and left at 1. This one uses
	/// window_draw3, and the third overload shifts the hit area by key_ofsx and key_ofsy.
	/// </summary>
	private void draw_win_cur_area(gameSystem.GameLib app, int x, int y, int wh, int ht, int mode, long key_req)
	{
		this.window_draw3(app, x, y, wh, ht, mode);
		if (key_req != 0L)
		{
			app.sys_key_req_hosei_flg = 0;
			this.sys_key_req((int)key_req, x, y, wh, ht, 1, 2);
			app.sys_key_req_hosei_flg = 1;
		}
	}

	private void draw_win_cur_area(gameSystem.GameLib app, int x, int y, int wh, int ht, int mode, int col, int rgb_alpha, long key_req)
	{
		this.window_draw(app, x, y, wh, ht, mode, col, rgb_alpha);
		if (key_req != 0L)
		{
			app.sys_key_req_hosei_flg = 0;
			this.sys_key_req((int)key_req, x, y, wh, ht, 1, 2);
			app.sys_key_req_hosei_flg = 1;
		}
	}

	private void draw_win_cur_area(gameSystem.GameLib app, int x, int y, int wh, int ht, int key_ofsx, int key_ofsy, int mode, int col, int rgb_alpha, long key_req)
	{
		this.window_draw(app, x, y, wh, ht, mode, col, rgb_alpha);
		if (key_req != 0L)
		{
			app.sys_key_req_hosei_flg = 0;
			this.sys_key_req((int)key_req, x + key_ofsx, y + key_ofsy, wh, ht, 1, 2);
			app.sys_key_req_hosei_flg = 1;
		}
	}

	/// <summary>
	/// Returns how many of the bits 512 and 1024 are set in stat, from 0 to 2; e.g. stat 1536 gives
	/// 2.
	/// </summary>
	private int sys_stat_ico_draw_sub(gameSystem.GameLib app, int x, int y, int stat, int mode, int scale)
	{
		int num = 0;
		if ((stat & 512) != 0)
		{
			num++;
		}
		if ((stat & 1024) != 0)
		{
			num++;
		}
		return num;
	}

	/// <summary>
	/// Returns the index of the first sc_key_tbl slot whose bit is in key, which is the lowest set
	/// bit from 0x4000 up, or -1 when none is set; e.g. 0x30000 gives 2.
	/// </summary>
	private int get_sc_key_idx(long key)
	{
		int num = -1;
		for (int i = 0; i < gameSystem.sc_key_tbl.Length; i++)
		{
			if ((key & gameSystem.sc_key_tbl[i]) != 0L)
			{
				num = i;
				break;
			}
		}
		return num;
	}

	/// <summary>
	/// ORs the masks of keyCnt consecutive keys starting at key number keySta; e.g. keySta 16 and
	/// keyCnt 3 cover slots 2 to 4, giving 0x70000. keySta - 14 + keyCnt must not exceed 32, or the
	/// table index runs past the end.
	/// </summary>
	private long tap_key_get(int keySta, int keyCnt)
	{
		keySta -= 14;
		long result = 0L;
		for (int i = keySta; i < keySta + keyCnt; i++)
		{
			result |= gameSystem.sc_key_tbl[i];
		}
		return result;
	}

	/// <summary>
	/// Returns the position of the tapped key within the range, 0 to keyCnt - 1. When no key in the
	/// range is set, -1 minus the slot offset is always negative; e.g. keySta 16 gives -3.
	/// </summary>
	private int get_tap_key_idx(long trg, int keySta, int keyCnt)
	{
		int sc_key_idx = this.get_sc_key_idx(trg & this.tap_key_get(keySta, keyCnt));
		return sc_key_idx - (keySta - 14);
	}

	private int get_mon_image_size(int idx, int size_flg)
	{
		int num = 0;
		if (size_flg == 1)
		{
			num = 1;
		}
		return this.monster_image_size[idx * 2 + num];
	}

	/// <summary>
	/// Reads image_file_size as width and height pairs per sheet; with the 1x1 table, idx must be 0
	/// to 2.
	/// </summary>
	private int get_sys_image_size(int idx, int size_flg)
	{
		int num = 0;
		if (size_flg == 1)
		{
			num = 1;
		}
		return this.image_file_size[idx * 2 + num];
	}

	private void menu_bup_img_set(gameSystem.GameLib app)
	{
		// Loads the five pattern tables from the "set1" sheets, each with its own fixed set of
		// numbers.
		this.image_ptn_set_name_png(app, "set1", 35, this.st_bup00_ptn, 617, 12, 120);
		this.image_ptn_set_name_png(app, "set1", 36, this.st_bup01_ptn, 638, 13, 120);
		this.image_ptn_set_name_png(app, "set1", 46, this.st_bup02_ptn, 659, 14, 120);
		this.image_ptn_set_name_png(app, "set1", 47, this.st_bup03_ptn, 680, 15, 120);
		this.image_ptn_set_name_png(app, "set1", 54, this.st_bup04_ptn, 701, 16, 120);
	}

	private void menu_bup_sub_img_del(gameSystem.GameLib app)
	{
	}

	private void menu_bup_img_reset(gameSystem.GameLib app)
	{
		// Reads party slots 4 and 5 (scr_hensu[273] and [274]), but the switch has no cases, so
		// nothing changes.
		for (int i = 4; i < 6; i++)
		{
			int num = app.scr_hensu[269 + i];
			switch (num)
			{
			}
		}
	}

	private void menu_bup_img_delete(gameSystem.GameLib app)
	{
	}

	private void draw_menu_icon_button(gameSystem.GameLib app, int ptn, int x, int y, int scale, int key_req, int alpha = 100, int rgb_alpha = 100, int ofx = 0, int ofy = 0, int ofw = 0, int ofh = 0)
	{
		// A rgb_alpha above 100 draws the pattern at normal colour, then a second pass with flag
		// 4096 at 70 alpha and 70 colour.
		if (rgb_alpha <= 100)
		{
			this.draw_ptn_sub2(app, ptn, x, y, scale, scale, 0, alpha, rgb_alpha, 0, 0, 0, 0, 0, 0);
		}
		else
		{
			this.draw_ptn_sub2(app, ptn, x, y, scale, scale, 0, alpha, 100, 0, 0, 0, 0, 0, 0);
			this.draw_ptn_sub2(app, ptn, x, y, scale, scale, 4096, 70, 70, 0, 0, 0, 0, 0, 0);
		}
		if (key_req != 0)
		{
			// The hit area scales with the image, and ofx, ofy, ofw and ofh adjust it; e.g. a
			// 64-pixel pattern at scale 150 gives 96 plus ofw.
			int num = this.get_ptn_width(app, ptn) * scale / 100;
			int num2 = this.get_ptn_height(app, ptn) * scale / 100;
			this.sys_key_req(key_req, x + ofx, y + ofy, num + ofw, num2 + ofh, 1, 2);
		}
	}

	/// <summary>
	/// Mode 0 measures along y and any other mode along x. The gauge coordinate, minus start and
	/// the screen offset, is clamped to 0 to dist; e.g. gauge y 130, start 100, offset 0 and dist
	/// 200 give 30.
	/// </summary>
	private int get_analog_item_bar_cur_pos(gameSystem.GameLib app, int start, int dist, int mode, int ana_key_idx)
	{
		int num;
		if (mode == 0)
		{
			num = this.shared_data.analog_gage_y_w[ana_key_idx] - start - this.screen_ofy;
		}
		else
		{
			num = this.shared_data.analog_gage_x_w[ana_key_idx] - start - this.screen_ofx;
		}
		if (num < 0)
		{
			num = 0;
		}
		else if (num > dist)
		{
			num = dist;
		}
		return num;
	}

	/// <summary>
	/// The track is a top cap at y, a middle piece stretched to all_ht - 16 from y + 8, and a
	/// bottom cap at y + all_ht - 8. The knob travels all_ht - 24 pixels.
	/// </summary>
	private void draw_item_bar_analog(gameSystem.GameLib app, int x, int y, int all_ht, int base_ht, int disp_ht, int now_pos)
	{
		int num = all_ht - 24;
		this.draw_ptn_sub2(app, 291, x, y, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
		this.draw_ptn_sub2f(app, 292, x, y + 8, 1f, (float)(all_ht - 16) / (float)this.get_ptn_height(app, 292), 0, 100, 100, 0, 0, 0, 0, 0, 0);
		this.draw_ptn_sub2(app, 293, x, y + all_ht - 8, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
		if (base_ht > disp_ht)
		{
			// Uses a 65535 fixed-point fraction. E.g. now_pos 50, base_ht 300, disp_ht 100 and
			// all_ht 124 give 50*65535/200 = 16383, then 16383*100/65535 = 24, so the knob sits at
			// y + 24. now_pos should stay within base_ht - disp_ht.
			int num2 = now_pos * 65535 / (base_ht - disp_ht);
			num2 *= num;
			this.draw_ptn_sub(app, 30, x - 4, y + num2 / 65535, 100, 100, 0);
			this.sys_key_req(52, x - 17, y - 45, 63, all_ht + 90, 1, 2);
		}
		else
		{
			// When the content fits, a solid bar replaces the knob and no hit area is registered.
			this.__setColor(app, 16728878);
			this._fillRect(x + 4, y + 4, 6, all_ht - 8);
		}
	}

	/// <summary>
	/// Maps the bar position to the first visible list index, in whole rows of retu items. dist,
	/// next_dist and retu must be nonzero because each one is a divisor.
	/// </summary>
	private void analog_item_start_idx_move(gameSystem.GameLib app, int ana_key_idx, int start, int dist, int next_dist, int mode, int list_max, int disp_max, int retu, ref int idx_start)
	{
		int num = this.get_analog_item_bar_cur_pos(app, start, dist, mode, ana_key_idx);
		num = num * 65535 / dist;
		int num2 = list_max - (disp_max - retu);
		if (num2 < 0)
		{
			num2 = 0;
		}
		// num2 / retu scrollable rows times next_dist pixels, scaled by the fraction. E.g.
		// list_max 20, disp_max 8, retu 2 and next_dist 40 at half travel give 7 * 40 * 32767 /
		// 65535 = 139, so idx_start = 139 / 40 * 2 = 6.
		num = num2 / retu * next_dist * num / 65535;
		idx_start = num / next_dist * retu;
		if (idx_start + disp_max > list_max)
		{
			// Clamps to the last page, rounded up to whole rows; e.g. list_max 21, retu 2 and
			// disp_max 8 give 22 - 8 = 14.
			idx_start = (list_max + (retu - 1)) / retu * retu - disp_max;
			if (idx_start < 0)
			{
				idx_start = 0;
			}
		}
	}

	/// <summary>
	/// Returns the group from 1 to 4 whose range [skl_start_tbl, skl_start_tbl + skl_max_tbl) holds
	/// skill_no. A later group wins on overlap, 0 means none, and group 0 is never tested.
	/// </summary>
	private int skill_zoku_get(int skill_no)
	{
		int num = 0;
		for (int i = 1; i < 5; i++)
		{
			if (this.skl_start_tbl[i] <= skill_no && this.skl_start_tbl[i] + this.skl_max_tbl[i] > skill_no)
			{
				num = i;
			}
		}
		return num;
	}

	/// <summary>
	/// 9999 in either argument leaves that offset unchanged.
	/// </summary>
	private void key_pos_chg(int ofx, int ofy)
	{
		if (ofx != 9999)
		{
			this.shared_data.key_disp_ofs[0].ofsX = (short)ofx;
		}
		if (ofy != 9999)
		{
			this.shared_data.key_disp_ofs[0].ofsY = (short)ofy;
		}
	}

	/// <summary>
	/// Stores x and y as little-endian 16-bit values in sys_save 200 to 203, then saves all 256
	/// bytes; e.g. x 300 becomes bytes 44 and 1.
	/// </summary>
	private void key_pos_save(gameSystem.GameLib app, int x, int y)
	{
		app.sys_save[200] = (sbyte)(x & 255);
		app.sys_save[201] = (sbyte)(x >> 8 & 255);
		app.sys_save[202] = (sbyte)(y & 255);
		app.sys_save[203] = (sbyte)(y >> 8 & 255);
		this.data_idx_save(app, app.sys_save, 0, 0, 256);
	}

	private void menu_stat_img_set(gameSystem.GameLib app, int chr)
	{
		this.image_delete(app, 4);
		// chr is kept in the low bits with bits 0x80 and 0x20 set; as an sbyte the stored value is
		// negative, e.g. chr 0 gives -96.
		this.menu_stat_img_set_flg = (sbyte)(chr | 160);
	}

	/// <summary>
	/// For skills 60 to 452 whose bit i + 1 is set in chr's 32-entry block at scr_hensu[3229 + chr
	/// * 32], and whose column 2 is 13 to 18, keeps the largest column 7 value per type in slot
	/// type - 13. Those values are then added to base_per, which needs at least 8 entries; slots 6
	/// and 7 add 0. E.g. learned type-15 skills with 5 and 10 add 10 to base_per[2].
	/// </summary>
	private void get_skill_per_up(gameSystem.GameLib app, int chr, int[] base_per)
	{
		int[] array = new int[]
		{
			13,
			14,
			15,
			16,
			17,
			18
		};
		int[] array4 = new int[8];
		int num2 = 0;
		while (num2 < 8)
		{
			array4[num2] = 0;
			num2++;
		}
		for (int i = 60; i < 453; i++)
		{
			if (this.sint_bit_get(app, app.scr_hensu, 3229 + chr * 32, 32, i + 1) != 0 && this.skill_data_tbl[i][2] >= 13 && this.skill_data_tbl[i][2] <= 18)
			{
				for (int j = 0; j < 6; j++)
				{
					if (array[j] == (int)this.skill_data_tbl[i][2] && (int)array4[j] < (int)this.skill_data_tbl[i][7])
					{
						array4[j] = this.skill_data_tbl[i][7];
						break;
					}
				}
			}
		}
		num2 = 0;
		while (num2 < 8)
		{
			base_per[num2] += (int)array4[num2];
			num2++;
		}
	}

	/// <summary>
	/// Returns the first slot 0 to 5 whose scr_hensu[269 + i] equals chr, or -1 when chr is in none
	/// of them.
	/// </summary>
	private int get_party_idx(gameSystem.GameLib app, int chr)
	{
		int num = -1;
		for (int i = 0; i < 6; i++)
		{
			if (app.scr_hensu[269 + i] == chr)
			{
				num = i;
				break;
			}
		}
		return num;
	}

	/// <summary>
	/// Records the touched target for ply_next_pos_key_get. talk_id -3 clears the target state and
	/// the last touch position, while sys_save[28] == 1 hands everything to the variant 2 routines.
	/// </summary>
	private void ply_next_pos_set(gameSystem.GameLib app, int x, int y, int talk_id)
	{
		if (app.sys_save[28] == 1)
		{
			this.ply_next_pos_set2(app, x, y, talk_id);
			return;
		}
		if (talk_id == -3)
		{
			app.ply_next_pos_x = -1;
			app.ply_next_pos_y = -1;
			app.ply_next_pos_start_x = -1;
			app.ply_next_pos_start_y = -1;
			app.ply_next_pos_old_x = -1;
			app.ply_next_pos_old_y = -1;
			app.ply_next_key_dir = -1;
			app.ply_next_pos_disp_x = -1;
			app.ply_next_pos_disp_y = -1;
			app.ply_next_hosei_x = -1;
			app.ply_next_hosei_y = -1;
			this.last_touch_pos_x[0] = (this.last_touch_pos_y[0] = -1);
			GSYS.route_ctrl_init(0);
			return;
		}
		if (app.ply_next_pos_x == -1)
		{
			// On a fresh target, the player's position is rounded to the nearest 32-pixel grid
			// point, which becomes the first waypoint; e.g. x 47 gives 32 and x 48 gives 64.
			app.ply_next_hosei_x = (short)((int)(app.gchr_x[(int)app.plyIdx] + 16) / 32 * 32);
			app.ply_next_hosei_y = (short)((int)(app.gchr_y[(int)app.plyIdx] + 16) / 32 * 32);
			app.ply_next_pos_start_x = (short)(x - (int)(app.gchr_x[(int)app.plyIdx] + 16) / 32 * 32);
			app.ply_next_pos_start_y = (short)(y - (int)(app.gchr_y[(int)app.plyIdx] + 16) / 32 * 32);
			int num = (int)app.ply_next_pos_start_x;
			int num2 = (int)app.ply_next_pos_start_y;
			if (num < 0)
			{
				num *= -1;
			}
			if (num2 < 0)
			{
				num2 *= -1;
			}
			// The preferred axis is horizontal (0) when the x distance from the grid point is
			// larger, otherwise vertical (1).
			if (num > num2)
			{
				app.ply_next_key_dir = 0;
			}
			else
			{
				app.ply_next_key_dir = 1;
			}
			app.ply_next_key_dir_cnt = 0;
		}
		// Touching the same target again may swap it for the point from GSYS.next_map_posi_ctrl.
		// talk_id becomes -2, so the displayed target and the talk id keep their earlier values.
		if (app.ply_next_pos_x == (short)x && app.ply_next_pos_y == (short)y)
		{
			if (app.ply_next_pos_disp_x != -1)
			{
				Point2D point2D = new Point2D(0, 0);
				point2D = GSYS.next_map_posi_ctrl((int)app.gchr_x[(int)app.plyIdx], (int)app.gchr_y[(int)app.plyIdx]);
				if (point2D.x != -1)
				{
					x = point2D.x;
					y = point2D.y;
				}
			}
			talk_id = -2;
		}
		app.ply_next_pos_x = (short)x;
		app.ply_next_pos_y = (short)y;
		if (talk_id != -2)
		{
			app.ply_next_pos_disp_x = (short)x;
			app.ply_next_pos_disp_y = (short)y;
			app.ply_next_talk_id = (short)talk_id;
		}
	}

	/// <summary>
	/// Resets route_move, the pending key, the talk id and every ply_next_* coordinate to -1, then
	/// resets GSYS routing.
	/// </summary>
	private void ply_next_pos_init(gameSystem.GameLib app)
	{
		if (app.sys_save[28] == 1)
		{
			this.ply_next_pos_init2(app);
			return;
		}
		this.route_move = 0;
		app.ply_next_pos_before_x = -1;
		app.ply_next_pos_before_y = -1;
		app.ply_next_pos_x = -1;
		app.ply_next_pos_y = -1;
		app.ply_next_pos_start_x = -1;
		app.ply_next_pos_start_y = -1;
		app.ply_next_key_dir = -1;
		app.ply_next_pos_old_x = -1;
		app.ply_next_pos_old_y = -1;
		app.ply_next_pos_disp_x = -1;
		app.ply_next_pos_disp_y = -1;
		app.ply_next_talk_id = -1;
		app.ply_next_pos_key = 0L;
		app.ply_next_hosei_x = -1;
		app.ply_next_hosei_y = -1;
		GSYS.route_ctrl_init(0);
	}

	/// <summary>
	/// Returns direction bits for this frame: 128 toward smaller x, 64 toward larger x, 1 toward
	/// smaller y and 8 toward larger y, or 0. The grid waypoint is reached first, then the target.
	/// </summary>
	private int ply_next_pos_key_get(gameSystem.GameLib app)
	{
		if (app.sys_save[28] == 1)
		{
			return this.ply_next_pos_key_get2(app);
		}
		int num5;
		int num8;
		int num9;
		int num2;
		// num3 and num5 hold the step sign on each axis for GSYS.easy_map_chk; num8 and num9 hold
		// absolute distances.
		int num3 = num2 = (num5 = (num8 = (num9 = 0)));
		int num10 = (int)app.gchr_spd[(int)app.plyIdx];
		if (app.ply_next_hosei_x != -1 && app.ply_next_hosei_y != -1)
		{
			int num11 = (int)app.ply_next_hosei_x - (int)app.gchr_x[(int)app.plyIdx];
			int num12 = (int)app.ply_next_hosei_y - (int)app.gchr_y[(int)app.plyIdx];
			num8 = num11;
			if (num8 < 0)
			{
				num8 *= -1;
			}
			num9 = num12;
			if (num9 < 0)
			{
				num9 *= -1;
			}
			if (num8 != 0)
			{
				// A gap smaller than the speed sets no bit; e.g. speed 4 with a gap of 2 leaves
				// num2 at 0, and control falls through to the target step.
				if (num11 <= -num10)
				{
					num3 = -1;
					num2 |= 128;
				}
				else if (num11 >= num10)
				{
					num3 = 1;
					num2 |= 64;
				}
			}
			else if (num9 != 0)
			{
				if (num12 <= -num10)
				{
					num5 = -1;
					num2 |= 1;
				}
				else if (num12 >= num10)
				{
					num5 = 1;
					num2 |= 8;
				}
			}
			else
			{
				// Once the grid waypoint is reached on both axes, it is cleared and later calls go
				// straight to the target.
				app.ply_next_hosei_x = -1;
				app.ply_next_hosei_y = -1;
			}
		}
		if (num2 != 0)
		{
			return num2;
		}
		num3 = (num5 = 0);
		if (app.ply_next_pos_x != -1 && app.ply_next_pos_y != -1)
		{
			num10 = (int)app.gchr_spd[(int)app.plyIdx];
			int num15 = (int)app.ply_next_pos_x - (int)app.gchr_x[(int)app.plyIdx];
			int num16 = (int)app.ply_next_pos_y - (int)app.gchr_y[(int)app.plyIdx];
			// If the player has not moved since the last call while short of the target, the
			// preferred axis flips. After five stalled calls in a row, the target is cleared and 0
			// is returned.
			if ((num15 != 0 || num16 != 0) && (int)app.ply_next_pos_old_x == (int)app.gchr_x[(int)app.plyIdx] && (int)app.ply_next_pos_old_y == (int)app.gchr_y[(int)app.plyIdx])
			{
				app.ply_next_key_dir = (short)((int)(app.ply_next_key_dir + 1) & 1);
				app.ply_next_key_dir_cnt += 1;
				if ((int)app.ply_next_key_dir_cnt >= 5)
				{
					num2 = 0;
					this.ply_next_pos_init(app);
					return num2;
				}
			}
			else
			{
				app.ply_next_key_dir_cnt = 0;
			}
			app.ply_next_pos_old_x = app.gchr_x[(int)app.plyIdx];
			app.ply_next_pos_old_y = app.gchr_y[(int)app.plyIdx];
			num8 = num15;
			if (num8 < 0)
			{
				num8 *= -1;
			}
			num9 = num16;
			if (num9 < 0)
			{
				num9 *= -1;
			}
			int num17 = 0;
			int num18 = 0;
			if (num8 != 0 && (int)app.ply_next_pos_x >= 0)
			{
				if (num15 <= -num10)
				{
					num17 |= 128;
					num3 = -1;
				}
				else if (num15 >= num10)
				{
					num3 = 1;
					num17 |= 64;
				}
			}
			if (num9 != 0 && (int)app.ply_next_pos_y >= 0)
			{
				if (num16 <= -num10)
				{
					num5 = -1;
					num18 |= 1;
				}
				else if (num16 >= num10)
				{
					num5 = 1;
					num18 |= 8;
				}
			}
			// Blocking is tested only when the player stands exactly on a 32-pixel tile; an
			// easy_map_chk result of 0 drops that axis.
			if (num17 != 0 && app.gchr_x[(int)app.plyIdx] % 32 == 0 && app.gchr_y[(int)app.plyIdx] % 32 == 0 && GSYS.easy_map_chk((int)app.gchr_x[(int)app.plyIdx], (int)app.gchr_y[(int)app.plyIdx], num3, 0) == 0)
			{
				num17 = 0;
			}
			if (num18 != 0 && app.gchr_x[(int)app.plyIdx] % 32 == 0 && app.gchr_y[(int)app.plyIdx] % 32 == 0 && GSYS.easy_map_chk((int)app.gchr_x[(int)app.plyIdx], (int)app.gchr_y[(int)app.plyIdx], 0, num5) == 0)
			{
				num18 = 0;
			}
			// With both axes dropped, the target is cleared and the call returns num2, which is 0
			// at this point.
			if (num17 == 0 && num18 == 0)
			{
				this.ply_next_pos_init(app);
			}
			// The preferred axis wins when both have a bit; otherwise whichever axis still has one
			// is returned.
			if (app.ply_next_key_dir == 0 && num17 != 0)
			{
				return num17;
			}
			if (app.ply_next_key_dir == 1 && num18 != 0)
			{
				return num18;
			}
			if (num17 != 0)
			{
				return num17;
			}
			if (num18 != 0)
			{
				return num18;
			}
		}
		return num2;
	}
}
