using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Fields the pieces use and no piece declares. Work arrays are sized as the code indexes them;
/// tables of game data are only declared here, their contents come with the job that reads them.
/// </summary>
public partial class gameSystem
{
	// Touch input: index 0..2 is the finger slot (96.cs onTouchEvent loops lp < 3)
	private int[] key_newx = new int[3];
	private int[] key_newy = new int[3];
	private int[] key_newidx = new int[3];
	private int[] key_flgp = new int[3];
	private int[] sys_touch_on_cnt = new int[2];	// per swap side (sys_touch_swap is 0 or 1)
	private int[] sys_touch_off_cnt = new int[2];
	private int[,,] sys_touch_on_buff = new int[2, SYS_TOUCH_MAX, 3];	// side, event, (kind, x, y)

	// Drag areas: drag_id 0..2 (98.cs loops i < 3)
	private int[] drag_area_x = new int[3];
	private int[] drag_area_y = new int[3];
	private int[] drag_area_wh = new int[3];
	private int[] drag_area_ht = new int[3];
	private int[] drag_area_x2 = new int[3];
	private int[] drag_area_y2 = new int[3];
	private int[] drag_area_wh2 = new int[3];
	private int[] drag_area_ht2 = new int[3];
	private int[] drag_end_x = new int[3];
	private int[] drag_end_y = new int[3];
	private int[] drag_idx = new int[3];
	private int[] drag_key_area_addx = new int[3];
	private int[] drag_key_area_addy = new int[3];
	private int[] drag_key_area_height = new int[3];
	private int[] drag_key_area_max = new int[3];
	private int[] drag_key_area_ofx = new int[3];
	private int[] drag_key_area_width = new int[3];
	private int[] drag_key_area_xlen = new int[3];
	private int[] drag_reset_flg = new int[3];
	private int[] drag_sub_dist_x = new int[3];
	private int[] drag_sub_dist_y = new int[3];
	private int[] drag_time = new int[3];
	private int[] drag_wait = new int[3];

	// 2D draw requests: g2d_init fills 5000 rows; sort_cnt never exceeds req_cnt
	private Vector3[][] req_vert = new Vector3[5000][];
	private Vector2[][] req_uv = new Vector2[5000][];
	private Color[][] req_col = new Color[5000][];
	private int[] req_vcnt = new int[5000];
	private int[] req_flg = new int[5000];
	private int[] req_tno = new int[5000];
	private int[] req_mtl = new int[5000];
	private int[] mtl_tcnt = new int[5000];
	private int[] mtl_flg = new int[5000];
	private int[] mtl_tno = new int[5000];
	private int[] mtl_s = new int[5000];
	private Material[] mtl_tbl = new Material[500];	// deleteMaterial clears 500
	private GameObject[] gcam_tbl = new GameObject[8];	// g2d_init: 0 is the main camera, layers 1..7
	private int[][] save_clip = new int[10][];	// g2d_init creates rows 0..9
	private Font[] tex_font_res = new Font[1];	// one font; its texture is tex_tbl[299]

	// 3D object slots: indices reach 70 (63.cs, 67.cs); 300 like the texture slots
	private GameObject[] cobj_data_obj = new GameObject[300];
	private GameObject[] gobj3d_tbl = new GameObject[300];
	private string[] keep_read_fbx_name = new string[300];
	private string[] cobj_ply_motion_name = new string[300];
	private bool[] cobj_data_del_flg = new bool[300];
	private int[] cobj_ani_st = new int[300];
	private int[] cobj_ani_ed = new int[300];
	private int[] cobj_ani_tim = new int[300];
	private int[] cobj_ani_stop = new int[300];
	private bool[] cobj_ani_loop_flg = new bool[300];
	private bool[] cobj_tex_del_flg = new bool[300];	// obj_del_flg_ini clears 300
	private string[] keep_read_tex_name = new string[300];	// keep_read_tex_name_reset fills 300

	// Other work arrays
	private sbyte[] game_center_save = new sbyte[8];	// gc_save writes 8 + 8 bytes
	private sbyte[] game_center_save_trans = new sbyte[8];
	private sbyte[] game_center_save_back = new sbyte[8];
	private sbyte[] game_center_save_back_trans = new sbyte[8];
	private string[] notify_tit = new string[10];	// notify_req ring of 10
	private string[] notify_mes = new string[10];
	private sbyte[] icade_joy_act = new sbyte[8];	// icase_joy_act_clr clears 8
	private sbyte[] icade_joy_act_chk = new sbyte[8];
	private sbyte[] icade_joy_data_idx = new sbyte[8];
	private int[] analytics_item_req_idx = new int[86];	// analytics_item_init clears 86
	private int[] analytics_item_req_val = new int[86];
	private int[] charBusupPosion = new int[100];	// indexed by the two-digit character number of a script code
	private ImgCtrl[] imgCtrl = new ImgCtrl[4];	// initImgCtrl fills every slot; at most the save notice and its key image at once
	private MessageGameWaitPara[] messageGameWaitPara = new MessageGameWaitPara[2];	// initMessageGameWait creates 0 and 1
	private SetumeiWinCtrl[] workSetumeiWinCtrl = new SetumeiWinCtrl[2];	// getClassSetumeiWinCtrl loops 2
	private VersionData[] ver_data = new VersionData[16];	// one row per labelled line of ver.txt
	private sbyte[][] analytics_option_mem = new sbyte[1][];	// rows as opt_chg_chk_tbl

	// Assigned at run time (by g2d_init, tex_font_init, file_cash_set, the map loader, the item windows)
	private Dictionary<long, int> mtl_dict;
	private Dictionary<int, string> dynamic_font_tex_dict;
	private Dictionary<int, FontStrReqPos> font_str_req_dict;
	private sbyte[] file_cash_buff;
	private short[][][] eve_field_map_tbl;
	private short[][][] nuru_chk_tbl;	// points at nuru_chk_tbl_base
	private TextInputMenu TextInputMenu;	// the name-entry dialog (name_input_init)
	private SetumeiWinTbl battle_get_item;
	private SetumeiWinTbl result_battle_get_item;
	private COBWEB_TCB cobweb_mag_lock;

	// Tables whose contents the code fixes
	// sine of 0..90 degrees scaled by 65535, as sub_deg_get reads it
	private int[] sin90_tbl = {
		0, 1144, 2287, 3430, 4571, 5712, 6850, 7987, 9121, 10252,
		11380, 12505, 13625, 14742, 15854, 16962, 18064, 19161, 20251, 21336,
		22414, 23486, 24550, 25607, 26655, 27696, 28729, 29752, 30767, 31772,
		32767, 33753, 34728, 35693, 36647, 37589, 38521, 39440, 40347, 41243,
		42125, 42995, 43851, 44695, 45524, 46340, 47142, 47929, 48702, 49460,
		50203, 50930, 51642, 52339, 53019, 53683, 54331, 54962, 55577, 56174,
		56755, 57318, 57864, 58392, 58902, 59395, 59869, 60325, 60763, 61182,
		61583, 61965, 62327, 62671, 62996, 63302, 63588, 63855, 64103, 64331,
		64539, 64728, 64897, 65047, 65176, 65286, 65375, 65445, 65495, 65525,
		65535,
	};

	// Tables of game data and text (contents come with the job that reads them)
	private string[] achievement_id_tbl;
	private int[][] air_ship_jump_pos_tbl;
	// per kakin_item_para row: analytics entry and 1 = counted; -1 ends the table
	private int[][] analytics_item_send_idx_tbl = { new int[] { 1, 1 }, new int[] { 2, 1 }, new int[] { 3, 1 }, new int[] { -1, 0 } };
	private string analytics_privacy_url;
	private string[] analytics_qes_msg_str;
	private string[] analytics_qes_str;
	// category, action, label of the 86 analytics events (analytics_send_idx); the stand-in sends nothing
	private string[][] analytics_send_str = {
		new string[] { "", "", "" }, new string[] { "", "", "" }, new string[] { "", "", "" }, new string[] { "", "", "" }, new string[] { "", "", "" }, new string[] { "", "", "" },
		new string[] { "", "", "" }, new string[] { "", "", "" }, new string[] { "", "", "" }, new string[] { "", "", "" }, new string[] { "", "", "" }, new string[] { "", "", "" },
		new string[] { "", "", "" }, new string[] { "", "", "" }, new string[] { "", "", "" }, new string[] { "", "", "" }, new string[] { "", "", "" }, new string[] { "", "", "" },
		new string[] { "", "", "" }, new string[] { "", "", "" }, new string[] { "", "", "" }, new string[] { "", "", "" }, new string[] { "", "", "" }, new string[] { "", "", "" },
		new string[] { "", "", "" }, new string[] { "", "", "" }, new string[] { "", "", "" }, new string[] { "", "", "" }, new string[] { "", "", "" }, new string[] { "", "", "" },
		new string[] { "", "", "" }, new string[] { "", "", "" }, new string[] { "", "", "" }, new string[] { "", "", "" }, new string[] { "", "", "" }, new string[] { "", "", "" },
		new string[] { "", "", "" }, new string[] { "", "", "" }, new string[] { "", "", "" }, new string[] { "", "", "" }, new string[] { "", "", "" }, new string[] { "", "", "" },
		new string[] { "", "", "" }, new string[] { "", "", "" }, new string[] { "", "", "" }, new string[] { "", "", "" }, new string[] { "", "", "" }, new string[] { "", "", "" },
		new string[] { "", "", "" }, new string[] { "", "", "" }, new string[] { "", "", "" }, new string[] { "", "", "" }, new string[] { "", "", "" }, new string[] { "", "", "" },
		new string[] { "", "", "" }, new string[] { "", "", "" }, new string[] { "", "", "" }, new string[] { "", "", "" }, new string[] { "", "", "" }, new string[] { "", "", "" },
		new string[] { "", "", "" }, new string[] { "", "", "" }, new string[] { "", "", "" }, new string[] { "", "", "" }, new string[] { "", "", "" }, new string[] { "", "", "" },
		new string[] { "", "", "" }, new string[] { "", "", "" }, new string[] { "", "", "" }, new string[] { "", "", "" }, new string[] { "", "", "" }, new string[] { "", "", "" },
		new string[] { "", "", "" }, new string[] { "", "", "" }, new string[] { "", "", "" }, new string[] { "", "", "" }, new string[] { "", "", "" }, new string[] { "", "", "" },
		new string[] { "", "", "" }, new string[] { "", "", "" }, new string[] { "", "", "" }, new string[] { "", "", "" }, new string[] { "", "", "" }, new string[] { "", "", "" },
		new string[] { "", "", "" }, new string[] { "", "", "" },
	};
	// per map picture: (low, high) part ranges that take footprints, -1 = none
	private int[][] ashiato_pt_tbl = {
		new int[] { -1 },
		new int[] { -1 },
		new int[] { -1 },
		new int[] { -1 }
	};
	// growth-board items each battle group may drop; none
	private int[][] board_drop_mon_tbl = { };
	// light colour (r, g, b, a) on the fighters of each battle field, up to field 8 (scr_flg[37])
	private float[][] btl_chr_amb_light_col_tbl = {
		new float[] { 1f, 1f, 1f, 1f },
		new float[] { 1f, 1f, 1f, 1f },
		new float[] { 1f, 1f, 1f, 1f },
		new float[] { 1f, 1f, 1f, 1f },
		new float[] { 1f, 1f, 1f, 1f },
		new float[] { 1f, 1f, 1f, 1f },
		new float[] { 1f, 1f, 1f, 1f },
		new float[] { 1f, 1f, 1f, 1f },
		new float[] { 1f, 1f, 1f, 1f }
	};
	private short[][][] btl_guild_tbl;
	private char[,] char_map_hit_tbl;
	private string e_analytics_privacy_url;
	private string[] e_analytics_qes_msg_str;
	private string[] e_analytics_qes_str;
	private string[] e_eula_qes_msg_str = { "Please read the Terms of Use.", "Do you accept them?" };
	private string[] e_eula_qes_str = { "Decline", "Accept" };	// answer 0 declines, 1 accepts
	// lottery rules, one line each, by page category (gatya_category_tbl): 1 ace, 2 free, 0 plain
	private string[] e_gatya_ace_help = { "Spend LPP to draw items or growth plates." };
	private string[] e_gatya_free_help = { "Spend a lottery ticket to draw an item." };
	private string[] e_gatya_help = { "Spend LPP to draw an item." };
	private string[] e_gcm_qes_msg_str = { "Receive notices from the game?" };
	private string[] e_gcm_qes_str = { "Yes", "No" };	// answer 0 turns notices on
	private string[] e_gcm_setting_str = { "Now: Off", "Now: On" };	// by sys_save[81]
	// premium shop notice until it is accepted: three paragraphs (kakin_menu_draw)
	private string[] e_kakinShopMessageTable = {
		"LPP are paid points.",
		"They buy items and lottery plays.",
		"Tap OK to open the shop."
	};
	// the lottery's point-shop button by mode, 0 left, 1 right (sys_save[149] 0): place, window (key 19), label
	private LayoutItem[][] e_layoutItemButtonKakinPointShop = {
		new LayoutItem[] { new LayoutItem(0, 698, 100, 100, 100, 100), new LayoutItem(-1, 0, 0, 72, 76, 100, 100, 19), new LayoutItem("LPP", -99999, -99999, 24, 0xffffff, 0, 9) },
		new LayoutItem[] { new LayoutItem(568, 698, 100, 100, 100, 100), new LayoutItem(-1, 0, 0, 72, 76, 100, 100, 19), new LayoutItem("LPP", -99999, -99999, 24, 0xffffff, 0, 9) }
	};
	private string[][] e_notify_achievement_tbl;
	private string[][] e_opt_dat_str = {
		new string[] { },
		new string[] { },
		new string[] { "Slow", "Normal", "Instant" },
		new string[] { "" },
		new string[] { "Type 1", "Type 2", "Type 3", "Type 4", "Type 5" },
		new string[] { "Off", "On" },
		new string[] { "Normal", "", "Hard" },
	};
	private string[] e_opt_idx_str = { "Music", "Sound", "Text Speed", "", "Touch Pad", "Send Data", "Difficulty" };
	private string[] e_opt_setumei_tbl = {
		"Sets the music volume.", "", "",
		"Sets the sound volume.", "", "",
		"Sets how fast messages appear.", "", "",
		"", "", "",
		"Sets the layout of the touch pad.", "", "",
		"Sends play data for analysis.", "", "",
		"Sets the difficulty.", "", "",
	};
	// ending scroll (phase 43): colour index (col_tbl), line
	private string[][] e_prologue2_str = {
		new string[] { "0", "The king of the deep is at rest." },
		new string[] { "0", "" },
		new string[] { "0", "Thank you for playing." }
	};
	// quest names by quest number (quest_narabi_tbl); only quest 70, started in the town, is reached
	private string[] e_quest_name_tbl = {
		null, null, null, null, null, null, null, null, null, null,	// 0-9
		null, null, null, null, null, null, null, null, null, null,	// 10-19
		null, null, null, null, null, null, null, null, null, null,	// 20-29
		null, null, null, null, null, null, null, null, null, null,	// 30-39
		null, null, null, null, null, null, null, null, null, null,	// 40-49
		null, null, null, null, null, null, null, null, null, null,	// 50-59
		null, null, null, null, null, null, null, null, null, null,	// 60-69
		"Bea's Journey"	// 70
	};
	// quest descriptions by quest number, one string per line (main quests: every line)
	private string[][] e_quest_setumei_tbl = {
		null, null, null, null, null, null, null, null, null, null,	// 0-9
		null, null, null, null, null, null, null, null, null, null,	// 10-19
		null, null, null, null, null, null, null, null, null, null,	// 20-29
		null, null, null, null, null, null, null, null, null, null,	// 30-39
		null, null, null, null, null, null, null, null, null, null,	// 40-49
		null, null, null, null, null, null, null, null, null, null,	// 50-59
		null, null, null, null, null, null, null, null, null, null,	// 60-69
		new string[] { "Bea wants to see the world.", "Take her along on your travels." }	// 70
	};
	// row labels of System > History, one per row of menu_rireki_draw's grp_pattern
	private string[] e_rireki_str_tbl = {
		"Monster book", "Arena", "Places reached", "Chests found", "People met",
		"Days passed", "Endless floors", "Dishes cooked", "Shops", "Discs found"
	};
	private string[] e_shokai_msg_str;
	private string[,] e_skill_add_setumei;
	// English skill descriptions, as skill_setumei_tbl
	private string[] e_skill_setumei_tbl = {
		"", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "Cuts one foe with a blade of light.", "",
		"", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", ""
	};
	private string[] e_sound_test_str_tbl;
	private string[] eng_icade_opt_btn_str;
	private string[] eng_icade_opt_str;
	private string[] eula_qes_msg_str = { "Please read the Terms of Use.", "Do you accept them?" };
	private string[] eula_qes_str = { "Decline", "Accept" };
	private string[] gatya_ace_help = { "LPPを使ってアイテムや成長盤を引きます。" };
	// category of each lottery page (0 LPP, 1 ace, 2 ticket) by [gatya_type][page]; gatya_type is 1
	private int[,] gatya_category_tbl = { { 0, 1, 2 }, { 0, 1, 2 } };
	private string[] gatya_free_help = { "ふくびきチケットを使ってアイテムを引きます。" };
	private string[] gatya_help = { "LPPを使ってアイテムを引きます。" };
	private string[] gcm_qes_msg_str = { "Receive notices from the game?" };
	private string[] gcm_qes_str = { "Yes", "No" };
	private string[] gcm_setting_str = { "Now: Off", "Now: On" };
	// load steps, one a frame, up to 4 (end); row 0 the boot load (3 loads the system images), row 1 the
	// map load after the title (8 waits for the map coroutine)
	private int[][] get_res_mode_tbl = {
		new int[] { 1, 2, 3, 7, 9, 4 },
		new int[] { 1, 2, 8, 7, 9, 4 },
	};
	private int[][] icade_joy_tbl;
	private string[] icade_opt_btn_str;
	private sbyte[] icade_opt_idx_cnt;
	private string[] icade_opt_str;
	private sbyte[] icade_opt_syssave_idx;
	private sbyte[] icade_opt_typ_tbl;
	private ItemTbxPicChangeTbl[] itemTbxPicChangeTbl;
	// item list group of each Items tab: tools, weapons, armour, accessories (300-399), valuables (400-480)
	private int[] item_grp_tbl = { 0, 1, 2, 4, 5 };
	private string[] kakinShopMessageTable = {
		"LPPは有料のポイントです。",
		"アイテムやふくびきに使えます。",
		"OKを押すとショップを開きます。"
	};
	private short[] kumo03_ptn = { 0, 0, 1, 1 };	// pattern 616: x, y, w, h on the 1x1 placeholder set_007
	private LayoutItem[][] layoutItemButtonKakinPointShop = {
		new LayoutItem[] { new LayoutItem(0, 698, 100, 100, 100, 100), new LayoutItem(-1, 0, 0, 72, 76, 100, 100, 19), new LayoutItem("LPP", -99999, -99999, 24, 0xffffff, 0, 9) },
		new LayoutItem[] { new LayoutItem(568, 698, 100, 100, 100, 100), new LayoutItem(-1, 0, 0, 72, 76, 100, 100, 19), new LayoutItem("LPP", -99999, -99999, 24, 0xffffff, 0, 9) }
	};
	private int[] logo_cnt_tim = { 60 };	// frames each logo shows; phase 3 shows one (logoImages)
	private short[] logo_pha_chg = { 5 };	// phase after each logo: 5 sets up the title
	// per map picture: first and last damage-floor part and the layer to read (-1 = none); the
	// town's part 2 is a swamp
	private int[,] map_dmg_ptn_tbl = { { -1, -1, 0 }, { 2, 2, 0 }, { -1, -1, 0 }, { 2, 2, 0 } };
	private static int[] map_escape_ex_idx_tbl;
	private static int[][] map_escape_ex_tbl;
	// warp-list landing cell on the world map of each town (place): beside its door
	private int[][] map_jump_pos_tbl = { new int[] { 20, 15 }, new int[] { 11, 13 } };
	private int[] metal_point_tbl;
	// per monster: HP override (-1: none, the record's HP is used)
	private int[] monster_life_tbl = { -1, -1, -1 };
	private string[][] notify_achievement_tbl;
	private string ns_msg_null;
	// sys_save slots, check type and event of option changes to report; only the end row (-1)
	private int[][] opt_chg_chk_tbl = { new int[] { -1, -1, -1, -1 } };
	private static sbyte[] opt_dat_idx_clr = { 0, 1, 2, 3, 4, 5, 6 };	// as opt_dat_idx_nor
	// option of each row of the options screen: rows 0, 1 are the volume bars, row 3 is never shown (page 0
	// shows rows 0..2), row 6 is the difficulty (the save list reads opt_dat_idx_nor[6])
	private static sbyte[] opt_dat_idx_nor = { 0, 1, 2, 3, 4, 5, 6 };
	private string[][] opt_dat_str = {
		new string[] { },
		new string[] { },
		new string[] { "Slow", "Normal", "Instant" },
		new string[] { "" },
		new string[] { "Type 1", "Type 2", "Type 3", "Type 4", "Type 5" },
		new string[] { "Off", "On" },
		new string[] { "Normal", "", "Hard" },
	};
	private string[] opt_idx_str = { "Music", "Sound", "Text Speed", "", "Touch Pad", "Send Data", "Difficulty" };
	private string[] opt_setumei_tbl = {
		"Sets the music volume.", "", "",
		"Sets the sound volume.", "", "",
		"Sets how fast messages appear.", "", "",
		"", "", "",
		"Sets the layout of the touch pad.", "", "",
		"Sends play data for analysis.", "", "",
		"Sets the difficulty.", "", "",
	};
	private string[][] pre_response_tbl;
	private string[][] prologue2_str = {
		new string[] { "0", "The king of the deep is at rest." },
		new string[] { "0", "" },
		new string[] { "0", "Thank you for playing." }
	};
	// quest names by quest number (quest_narabi_tbl); only quest 70, started in the town, is reached
	private string[] quest_name_tbl = {
		null, null, null, null, null, null, null, null, null, null,	// 0-9
		null, null, null, null, null, null, null, null, null, null,	// 10-19
		null, null, null, null, null, null, null, null, null, null,	// 20-29
		null, null, null, null, null, null, null, null, null, null,	// 30-39
		null, null, null, null, null, null, null, null, null, null,	// 40-49
		null, null, null, null, null, null, null, null, null, null,	// 50-59
		null, null, null, null, null, null, null, null, null, null,	// 60-69
		"Bea's Journey"	// 70
	};
	// quest descriptions by quest number, one string per line (main quests: every line)
	private string[][] quest_setumei_tbl = {
		null, null, null, null, null, null, null, null, null, null,	// 0-9
		null, null, null, null, null, null, null, null, null, null,	// 10-19
		null, null, null, null, null, null, null, null, null, null,	// 20-29
		null, null, null, null, null, null, null, null, null, null,	// 30-39
		null, null, null, null, null, null, null, null, null, null,	// 40-49
		null, null, null, null, null, null, null, null, null, null,	// 50-59
		null, null, null, null, null, null, null, null, null, null,	// 60-69
		new string[] { "Bea wants to see the world.", "Take her along on your travels." }	// 70
	};
	private int[][] rikka_jump_pos_tbl;
	// row labels of System > History, one per row of menu_rireki_draw's grp_pattern
	private string[] rireki_str_tbl = {
		"Monster book", "Arena", "Places reached", "Chests found", "People met",
		"Days passed", "Endless floors", "Dishes cooked", "Shops", "Discs found"
	};
	private int[][] rnd_sel_tbl;
	private int[][] ship_jump_pos_tbl;
	private string[] shokai_msg_str;
	private string[,] skill_add_setumei;
	// skill icons: {icon, first skill, end skill}; Lasixer Saber (64) the weapon icon
	private int[,] skill_icon_idx_tbl = { { 448, 64, 65 } };
	// skill descriptions, two lines for each skill_name_tbl entry (95 skills); Lasixer Saber (64) has one
	private string[] skill_setumei_tbl = {
		"", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "Cuts one foe with a blade of light.", "",
		"", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", ""
	};
	// equipment slot of each best-equipment pass (saikyou_soubi_set)
	private int[] soubi_type_tbl2 = { 0, 1, 2 };
	private int[] sound_test_num_tbl;
	private string[] sound_test_str_tbl;
	// sub-quest kill counters, 8 columns (see btl_death_set); none
	private int[,] sub_quest_mon_cnt = new int[0, 8];
	// sys_save slot of each option, -1 none: volumes 2 and 26, text speed 6, pad 28, data sending 48,
	// difficulty 25
	private static int[] sys_sav_tbl = { 2, 26, 6, -1, 28, 48, 25 };
	private short[] title_new_ptn = { 0, 0, 1, 1 };	// pattern 611 (title logo): x, y, w, h on the 1x1 placeholder set_000
	private int[] top_msg_col_tbl;
	private int[] tougijyou_btl_cnt_tbl;
	private string[] tougijyou_emy_grp_name;
	private int[][] trophy_tbl;
	private double[] ueki_syuukaku_time;
	private static string without_string = "";	// characters a typed name may not hold: none
	// picture of each world for the world-map screen (set_NNN)
	private int[] world_map_img_tbl = { 40 };
	private short[] worldmap_ptn;

	// Flags
	private bool actMessageGameWait;
	private bool actWaitGoKakinPointThread;
	private bool bold_flg;
	private bool btl_release_tex_flg;
	private bool btl_release_tex_flg2;
	private bool cam_shake_flg;
	private bool clip_enable_flg;
	private bool code_escape_on;
	private bool code_menu_on;
	private bool double_touch_chk_flg;
	private bool emy_tex_png_flg;
	private bool enablePriorityVector;
	private bool game_btl_flg;
	private bool icade_active;
	private bool isCheckKakinPoint;
	private bool isDrawButtonKakinPointShop;
	private bool isHideWindowMessageGameWait;
	private bool isJoyLock;
	private bool isKoukokuClear;
	private bool isSetTimeHideScrWindow;
	private bool l_code_escape_on;
	private bool lang_flg;
	private bool network_act;
	private bool ticket_zero;

	// Counters, positions and states
	private int SysScreenSizeX;
	private int SysScreenSizeY;
	private int ad_banner_request_cancel;
	private int ad_banner_request_dat;
	private int ad_banner_request_flg;
	private int ad_banner_request_scene;
	private int ad_banner_request_size;
	private int admob_cancel_item_buy_chk;
	private int admob_show_interstitial_flg;
	private int admob_show_interstitial_scene;
	private int all_trophy_cnt;
	private int analytics_item_cnt;
	private int backKeyChk;
	private int backKeyOnFlg;
	private int backKeyPadFlg;
	private int back_draw_cnt;
	private int back_enable_flg;
	private int battle_auto_cancel;
	private int battle_auto_trg;
	private int battle_auto_wait;
	private int battle_semi_auto_trg;
	private int battle_waza_trg;
	private int bold_col;
	private int bold_type;
	private int btl_ad_banner_show_flg;
	private int btl_ad_show_type;
	private int calac_key_x;
	private int calac_key_y;
	private int call_touch_x;
	private int call_touch_y;
	private int cam_layer;
	private int cam_shake_set_id;
	private int cam_shake_time;
	private int cam_shake_time2;
	private int canvas_rotate;
	private int cb_show_interstitial_flg;
	private int check_dim_key_csr_num;
	private int check_dim_key_csr_num_chg_wait;
	private int check_dim_key_csr_x;
	private int check_dim_key_csr_y;
	private int check_key_dim_min_idx;
	private int check_key_dim_min_x;
	private int check_key_dim_min_y;
	private int check_key_dim_sx;
	private int check_key_dim_sy;
	private int check_key_dim_x;
	private int check_key_dim_x_max;
	private int check_key_dim_y;
	private int check_key_dim_y_max;
	private int chr_draw_scale_half_flg;
	private int clip_h;
	private int clip_w;
	private int clip_x;
	private int clip_y;
	private int cntPlayMoveStop;
	private int cntTimeHideScrWindow;
	private int cobweb_ctrl_cnt;
	private int code_trophy_num;
	private int coroutine_make_flg;
	private int coroutine_pha;
	private int daily_bonus_flg;
	private int data_download_end_flg;
	private int data_download_hash_chk_flg;
	private int data_download_idx;
	private int data_download_max;
	private int data_download_progress;
	private int data_download_progress_time_out;
	private int data_download_retry_cnt;
	private int delegate_idx;
	private int dialog_draw_out;
	private int dim_key_flg;
	private int disp_height;
	private int disp_size_ofs;
	private int disp_width;
	private int draw_cut_bai_flg;
	private int draw_pos_bai_flg;
	private int end_cam_layer;
	private int fairy_last_jump_flg;
	private int final_gage_len;
	private int first_exec_flg;
	private int flick_end_flg;
	private int font_render_flg;
	private int font_reset_flg;
	private int g3d_req_cnt;
	private int game_center_access;
	private int game_center_access_mode;
	private int game_center_chk_timer;
	private int game_synch_timer;
	private int game_synch_timer_old;
	private int gc_authenticateLocalPlayer_result;
	private int gc_signin_chk_flg;
	private int gms_sign_in_btn_ctrl_draw;
	private int gms_sign_in_btn_ctrl_mode;
	private int gms_sign_in_btn_ctrl_wait;
	private int icade_btn_num;
	private int icade_btn_num_trg;
	private int icade_btn_on_cnt;
	private int icade_cur_loop_typ;
	private int icade_cur_snd_ok;
	private int icade_not_flip_flg;
	private int icade_opt_chg_btn;
	private int icade_opt_chg_num;
	private int icade_page_over;
	private int icade_page_over_x;
	private int icade_page_over_y;
	private int idx_trophy;
	private int indexAutoSaveKakinShop;
	private int interstitial_request_end_flg;
	private int interstitial_request_wait;
	private int ios_btag_scut_flg;
	private int ios_flg;
	private int ios_save_scut_flg;
	private int itemNumTbxTblMax;
	private int kakin_ans_flg;
	private int kakin_cancel_flg;
	private int kakin_req_flg;
	private int key_ctrl_move_flg;
	private int key_reset_buff_idx;
	private int key_up_down_flg;
	private int kumo_stop;
	private int last_key_pos_on_x;
	private int last_key_pos_on_y;
	private int last_mv_timer;
	private int last_mv_x;
	private int last_mv_y;
	private int loop_trophy;
	private int mag_trg_cnt;
	private int mag_trg_flg;
	private int map_ad_banner_show_end_flg;
	private int map_ad_banner_show_flg;
	private int map_img_set_cnt;
	private int map_item_max_tbl_cnt;
	private int map_name_pos_y;
	private int map_not_set_monster_tbl_cnt;
	private int maxTimeHideScrWindow;
	private int memoKakinPoint;
	private int memoPhaseKakinShop;
	private int menu_ok_wait;
	private int menu_ret_cancel_flg;
	private int menu_ret_req_flg;
	private int messageGameWaitParaCnt;
	private int mini_map_posi;
	private int mini_map_posi_w;
	private int mini_map_wait;
	private int move_time_cnter;
	private int move_time_cnter_w;
	private int msg_show_flg;
	private int msg_skip_wait;
	private int mtl_idx;
	private int n_icon_w;
	private int n_icon_x;
	private int news_flg;
	private int next_pause_on;
	private int next_pause_wait;
	private int not_game_pad_time;
	private int not_render_flg;
	private int notify_draw_idx;
	private int notify_dy;
	private int notify_h;
	private int notify_pha;
	private int notify_req_cnt;
	private int notify_req_idx;
	private int notify_spd;
	private int notify_w;
	private int notify_wait;
	private int notify_x;
	private int notify_y;
	private int old_ev_time;
	private int old_last_key_pos_on_x;
	private int old_last_key_pos_on_y;
	private int old_select_out_flg;
	private int otoiawase_wait;
	private int page_window_touch_id;
	private int page_window_touch_idx;
	private int pinch_flg;
	private int player_move_flg;
	private int player_old_mov;
	private int ply_move_size;
	private int req_cnt;
	private int req_efe_idx;
	private int req_efe_idx2;
	private int res_unload_req_flg;
	private int retPhaGoKakinPointThread;
	private int rireki_button_draw_cnt;
	private int route_key_wait;
	private int route_move;
	private int save_clip_idx;
	private int scr_break_flg;
	private int scr_snd_memo;
	private int screen_banner_ofy;
	private int screen_height;
	private int screen_ofx;
	private int screen_ofy;
	private int screen_rotate;
	private int screen_width;
	private int selNumMemEula;
	private int sensor_data_in;
	private int show_interstitial_end_flg;
	private int spc_key_ed;
	private int spc_key_st;
	private int storage_mode;
	private int sys_height;
	private int sys_key_buff_idx;
	private int sys_key_flg;
	private int sys_key_req_num;
	private int sys_key_req_tag;
	private int sys_key_spd_x;
	private int sys_key_spd_y;
	private int sys_key_wait;
	private int sys_menu_csr_add_x;
	private int sys_menu_csr_add_x_old;
	private int sys_menu_csr_add_y;
	private int sys_menu_csr_add_y_old;
	private int sys_menu_csr_select;
	private int sys_menu_csr_select_idx;
	private int sys_move_key_timer;
	private int sys_move_key_to_select_flg;
	private int sys_move_key_to_select_set;
	private int sys_msg_key_wait;
	private int sys_msg_key_wait_req;
	private int sys_touch_now_idx;
	private int sys_touch_swap;
	private int sys_width;
	private int tag_typ_flg;
	private int tbox_all_box_cnt;
	private int tex_font_ed;
	private int tex_font_st;
	private int text_font_start_flg;
	private int touch_offheight;
	private int touch_offwidth;
	private int touch_screen_height;
	private int touch_screen_width;
	private int touch_time;
	private int twitter_button_flg;
	private int twitter_req_mode;
	private int twitter_req_stat;
	private int twitter_req_time;
	private int twitter_sel_idx;
	private int updateBustupPosion;
	private int use_item_num;
	private int warp_chk_flg;
	private int web_view_ctrl_pha;
	private int web_view_md;
	private int web_view_ml;
	private int web_view_mr;
	private int web_view_mt;
	private int web_view_window_h;
	private int web_view_window_w;
	private int web_view_window_x;
	private int web_view_window_y;
	private int xplay_chk_cnt;
	private int xplay_flg;
	private int zoom_down_flg;
	private int zoom_normal_flg;
	private int zoom_tx;
	private int zoom_ty;
	private int zoom_up_flg;

	// Key masks
	private long backKeyTrg;
	private long chk_real_ana_key;
	private long chk_real_ana_key_old;
	private long chk_real_ana_key_trg;
	private long end_off_key;
	private long game_q_save_data;
	private long game_q_save_flg;
	private long game_q_save_wait;
	private long global_joy;
	private long global_trg;
	private long icade_joy_mem;
	private long in_key_work;
	private long map_trb_button_ret;
	private long memJoy;
	private long memJoyCnt;
	private long memJoyTrg;
	private long menuKeyTrg;
	private long new_gpad_key;
	private long old_gpad_key;
	private long old_key;
	private long out_key_work;
	private long real_ana_key;
	private long real_ana_key_old;
	private long real_ana_key_trg;
	private long reset_gpad_key;
	private long st_select_key;
	private long trb_button_ret;
	private long zoom_up_down_flg_old;

	// Small values
	private static short cel_move_cnt;
	private short data_download_progress_add;
	private short icade_button_type_now;
	private sbyte menu_stat_img_set_flg;
	private short notify_mh;
	private short notify_th;
	private byte now_act_ply_obj_idx;

	// Scales and timers
	private float btl_3d_camera_scale_factor;
	private float canvas_scale = 1.0f;	// onTouchEventSub divides by it; nothing sets it
	private float data_download_progress_keep;
	private float draw_ofx;
	private float draw_ofy;
	private float draw_pofs;
	private float field_of_view;
	private float movie_loop_cnt;
	private float pinch_dist;
	private float pinch_old_dist;
	private float pofs;
	private float req_efe_delay;
	private float req_efe_size;
	private float req_efe_speed;
	private float timerNotifySaveNow;
	private float timerThanksDialog;
	private float view_scale;
	private float view_x;
	private float view_y;

	// Strings
	private string ama_key_str;
	private string ama_key_str_back;
	private string codeNotifySaveNow;
	private string codeThanksDialog;
	private string del_motion_name;
	private string dl_fname;
	private string mem_path;
	private string model_name;
	private string notify_draw_mes;
	private string notify_draw_tit;
	private string now_ply_motion_name;
	private string pack_name;
	private string sdcard_path;
	private string ver_str;
	private string web_view_url;

	// Times
	private DateTime key_start_on_time;
	private DateTime key_start_wait_time;

	// Camera, objects and 3D values
	private Vector3 _cam;
	private Quaternion _rot;
	private GameObject gcam;
	private GameObject gobj2d;
	private GameObject now_act_ply_obj;
	private Vector3 now_act_ply_pos;
	private Vector3 now_act_ply_scale;
	private GameObject now_tag_obj;
	private Vector3 now_tag_pos;
	private Color req_col2;
}
