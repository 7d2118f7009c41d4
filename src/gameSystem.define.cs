/// <summary>
/// Constants the pieces use and no piece declares. Key indices follow KEY_DIR_n = n + 14 and
/// their masks _KEY_DIR_n = 1L &lt;&lt; KEY_DIR_n (47.cs:995 masks joyAddTrg with bits 22, 23, 29).
/// </summary>
public partial class gameSystem
{
	// Key indices (they double as sizes, sound, image and phase numbers)
	public const int KEY_DIR_3 = 17;
	public const int KEY_DIR_14 = 28;
	public const int KEY_DIR_15 = 29;
	public const int KEY_DIR_19 = 33;
	public const int KEY_DIR_20 = 34;
	public const int KEY_DIR_21 = 35;
	public const int KEY_DIR_22 = 36;
	public const int KEY_DIR_25 = 39;
	public const int KEY_DIR_27 = 41;
	public const int KEY_DIR_28 = 42;
	public const int KEY_DIR_29 = 43;
	public const int KEY_DIR_31 = 45;
	// Free slots 46 and 47 next to SHARP (48): image_delete runs 35, 36, MENU, ASTER, 54 (37.cs:314-318)
	public const int KEY_DIR_MENU = 46;
	// Phase 47 is pha_btl_end_ini (3.cs case 47), entered from pha_btl / q_select
	public const int KEY_DIR_ASTER = 47;
	// Phase 49 is pha_btl_retry_ini (3.cs case 49), entered for the next arena battle
	public const int KEY_DIR_MOVE = 49;
	// Analog keys run ANA_ALL (50) .. ANA_ALL4 and index analog_gage_x_w[4]
	public const int KEY_DIR_ANA_ALL3 = 52;
	// Closed/open chest images pair {ANA_ALL4, 54}, {55, 56}, {57, 58} (6.cs tbx_open_set)
	public const int KEY_DIR_ANA_ALL4 = 53;
	// Title top bar: key 24 leads to phase 106 (Help/Contact), key 27 to phase 120
	public const int KEY_LADDER = 24;
	public const int KEY_MODE_CHG = 27;
	// Work slot of image_ptn_set_name_png (10.cs:151 passes the literal 120) and phase 120
	public const int KEY_ALL_WORK_IDX = 120;

	// Key bit masks
	public const long _KEY_DIR_0 = 1L << 14;
	public const long _KEY_DIR_1 = 1L << KEY_DIR_1;
	public const long _KEY_DIR_2 = 1L << KEY_DIR_2;
	public const long _KEY_DIR_3 = 1L << KEY_DIR_3;
	public const long _KEY_DIR_4 = 1L << KEY_DIR_4;
	public const long _KEY_DIR_5 = 1L << KEY_DIR_5;
	public const long _KEY_DIR_6 = 1L << KEY_DIR_6;
	public const long _KEY_DIR_8 = 1L << KEY_DIR_8;
	public const long _KEY_DIR_9 = 1L << KEY_DIR_9;
	public const long _KEY_DIR_14 = 1L << KEY_DIR_14;
	public const long _KEY_DIR_15 = 1L << KEY_DIR_15;
	public const long _KEY_DIR_17 = 1L << KEY_DIR_17;
	public const long _KEY_DIR_20 = 1L << KEY_DIR_20;
	public const long _KEY_DIR_21 = 1L << KEY_DIR_21;
	public const long _KEY_DIR_22 = 1L << KEY_DIR_22;
	public const long _KEY_DIR_24 = 1L << KEY_DIR_24;
	public const long _KEY_DIR_SC_UP = 1L << KEY_DIR_SC_UP;
	public const long _KEY_DIR_SC_DN = 1L << KEY_DIR_SC_DN;
	public const long _KEY_DIR_MENU = 1L << KEY_DIR_MENU;
	public const long _KEY_DIR_MOVE = 1L << KEY_DIR_MOVE;
	public const long _KEY_DIR_ANA_ALL2 = 1L << KEY_DIR_ANA_ALL2;
	public const long _KEY_DIR_ANA_ALL3 = 1L << KEY_DIR_ANA_ALL3;
	public const long _KEY_DIR_ANA_ALL4 = 1L << KEY_DIR_ANA_ALL4;
	// The EULA terms button registers this as its key index; _KEY_DIR_2 then opens the terms
	public const long _KEY_DIR_DOWN_R = 0x10;
	// Slot keys 14..29 (KEY_DIR_0..KEY_DIR_15); get_sc_key_idx maps bit 14 + i to slot i
	public const long _KEY_DIR_NUM = 0x3FFFC000L;
	// The four direction bits (0x01, 0x08, 0x40, 0x80) that the walk code decodes
	public const int DEF_KEY_MOVE = 0xC9;

	// Touch button states
	public const int SYS_KEY_BUTTON_OFF = 0x200;
	// ON | OFF: a held button that moved (key_on_proc case 768)
	public const int SYS_KEY_BUTTON_MOVE = 0x300;
	// Touch events kept per frame (3 fingers, up to 6 events each)
	public const int SYS_TOUCH_MAX = 32;

	// Stick sectors on the 4096-step circle: straight + diagonal width is 1024
	public const int E_DIR_4DIR = 512;
	public const int E_DIR_8DIR = 512;

	// 20.12 fixed point, as fix_div (x * _KEY_DIR_SC_UP / y) and _atan (1.0 = 4096)
	public const int BFIXED = 4096;
	// Damage modifiers are parts per hundred
	public const long KEY_MANUVA = 100L;
	public const float PI = 3.14159265f;
	public const int _FALSE = 0;

	// Boss battle groups of btl_bgm_bos_tbl (their numbers come from a table the files lack;
	// 999 is the number the files use for every boss battle check)
	public const int BOSU_0_LIST = 999;
	public const int BOSU_1_LIST = 999;
	public const int BOSU_2_LIST = 999;
	public const int BOSU_3_LIST = 999;
	public const int BOSU_4_LIST = 999;
	public const int BOSU_5_LIST = 999;
	public const int BOSU_6_LIST = 999;
	public const int BOSU_7_LIST = 999;
	public const int BOSU_8_LIST = 999;
	public const int BOSU_9_LIST = 999;
	public const int BOSU_10_LIST = 999;
	public const int BOSU_11_LIST = 999;
	public const int BOSU_12_LIST = 999;
	public const int BOSU_MAX = 13;
}
