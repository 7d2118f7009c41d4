/*
 * Holds the pattern rectangle tables for the system images and the routines that load them. It
 * also decides whether a character lies in view, moves the player by warp, applies a stat bonus
 * and draws framed windows. char_font_set is driven by a bit mask and hands each table, with its
 * starting pattern index, to image_ptn_set_name_png. window_draw is driven by mode bits and builds
 * each window from a stretched fill, edge strips and corner pieces through draw_ptn_sub2.
 * char_disp_sub2 relies on chk_scr_area, which tests a character's box against each active scroll
 * view, and all routines work on the GameLib passed in plus class fields such as screen_width and
 * layer_zoom.
 */
using UnityEngine;
using UnityEngine.Advertisements;


public partial class gameSystem{

// Pattern tables of the system images (char_font_set 0x01). Each fills the patterns from its start up to
// the next table's start: sys00 0, sys01 399, sys05 442, sys07 447, sys08 549, title_new_ptn 611.
// patterns 0..398 (x, y, w, h each): the whole 1x1 placeholder set_006
short[] sys00_ptn = {
	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,
	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,
	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,
	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,
	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,
	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,
	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,
	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,
	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,
	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,
	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,
	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,
	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,
	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,
	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,
	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,
	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,
	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,
	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,
	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,
	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,
	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,
	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,
	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,
	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,
	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,
	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,
	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,
	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,
	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,
	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,
	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,
	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,
	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,
	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,
	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,
	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,
	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,
	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,
	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,
	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,
	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,
	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,
	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,
	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,
	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,
	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,
	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,
	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,
	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,
};
// patterns 399..441 (x, y, w, h each): the whole 1x1 placeholder set_005
short[] sys01_ptn = {
	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,
	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,
	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,
	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,
	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,
	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,
};
// patterns 442..446 (x, y, w, h each): the whole 1x1 placeholder set_019
short[] sys05_ptn = {
	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,
};
// patterns 447..548 (x, y, w, h each): the whole 1x1 placeholder set_024
short[] sys07_ptn = {
	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,
	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,
	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,
	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,
	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,
	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,
	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,
	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,
	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,
	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,
	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,
	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,
	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,
};
// patterns 549..610 (x, y, w, h each): the whole 1x1 placeholder set_027
short[] sys08_ptn = {
	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,
	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,
	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,
	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,
	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,
	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,
	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,
	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,	0, 0, 1, 1,
};
/// <summary>
/// These three are declared without an initializer, so they stay null until assigned; char_font_set
/// passes kumo00 and kumo01 with start 612 and kumo02 with start 615.
/// </summary>
short[] kumo00_ptn;
short[] kumo01_ptn;
short[] kumo02_ptn;
/// <summary>
/// Rows are indexed by col_num; the 0x400 branch of window_draw reads entries 2 and 3 of a row as
/// top and bottom gradient colours, so the row must be filled before that mode is used.
/// </summary>
int[][] win_col_tbl;
// fill pattern of each window colour (col_num 0..11): the one fill 197 that colour 6 uses
int[] win_col_ptn_tbl = { 197, 197, 197, 197, 197, 197, 197, 197, 197, 197, 197, 197 };

//----------------------------------------+
// 自分キャラの表示

void char_disp_sub2(GameLib app) {
	// Walks characters from the last index down to 0, so higher indices are drawn first; only type
	// 15 characters that are alive and pass chk_scr_area with no extra margin are drawn.
	for (int idx = app.eveChrCnt - 1; idx >= 0; idx--) {
		if (app.gchr_char_type[idx] == 15 && gchr_chk_life(app, idx) && chk_scr_area(app, idx, (int)app.gchr_x[idx], (int)app.gchr_y[idx], 0)) {
			gchr_disp(app, idx);
		}
	}
}

//----------------------------------------+
// キャラクターのワープ

void chara_worp(GameLib app, short chipx, short chipy, sbyte muki) {
	// The save flag is set before the wait check, so it takes effect whether the warp runs now or
	// is held.
	if (app.scr_hensu[261] == 0) {
		app.q_save_flg = true;
	}
	// While efe_wait_pha is 1, the target cell and facing are only stored in the efe_wait_worp
	// fields and nothing moves; a second request in that phase overwrites the first.
	if (app.efe_wait_pha == 1) {
		app.efe_wait_worp_x = chipx;
		app.efe_wait_worp_y = chipy;
		app.efe_wait_worp_muki = muki;
		return;
	}
	// Only an immediate warp moves the character at plyIdx and then runs ply_next_pos_init,
	// fairy_init and the scr_flg[28] assignment; the held path skips all of them.
	gctrl_chara_worp(app, app.plyIdx, chipx, chipy, muki);
	ply_next_pos_init(app);	// プレイヤーの次回の移動の初期化
	fairy_init(app);		// 精霊の初期化
	app.scr_flg[28] = 16;
}

void worp_pos_para_set(GameLib app) {
	// Packs gchr_make_x, gchr_make_y and gchr_make_muki of the player as three parameters in
	// makParDat, with makParCnt giving the count.
	app.makParCnt = 3;
	app.makParDat[0] = app.gchr_make_x[app.plyIdx];
	app.makParDat[1] = app.gchr_make_y[app.plyIdx];
	app.makParDat[2] = app.gchr_make_muki[app.plyIdx];
}

//----------------------------------------+
// 画面内にいるかのチェック

bool chk_scr_area(GameLib app, int num, int x, int y, int ofs) {
	// A character with no positive attribute width gets a 64 by 64 box on both axes, even if its
	// height was set.
	int size_x = app.gchr_atr_size_x[num];
	int size_y = app.gchr_atr_size_y[num];
	if (size_x <= 0) {
		size_x = size_y = 64;
	}
	// The bound is inclusive, so scr_hensu[290] is the index of the last view, not the count; a
	// value of 0 checks view 0 only.
	for (int scr = 0; scr <= app.scr_hensu[290]; scr++) {
		int scr_x = app.v2_scr_x[scr];
		int scr_y = app.v2_scr_y[scr];
		int scr_w = app.v2_scr_put_dot_size_x[scr];
		int scr_h = app.v2_scr_put_dot_size_y[scr];
		// When layer 1 is zoomed or zoom_normal_flg is set, the view is widened: it starts
		// screen_width/2 to the left and 544 up, grows by screen_width and 960, then is clamped to
		// scr_min and scr_max. Example: screen_width 960 and a view at x 1000 with width 960
		// become x 520 with width 1920, unless the width is cut so the right side ends at
		// scr_max_x.
		if (layer_zoom[1] != 1f || zoom_normal_flg != 0) {
			scr_x = app.v2_scr_x[scr] - screen_width / 2;
			scr_y = app.v2_scr_y[scr] - 544;
			scr_w = app.v2_scr_put_dot_size_x[scr] + screen_width;
			scr_h = app.v2_scr_put_dot_size_y[scr] + 960;
			if (scr_x < app.scr_min_x) {
				scr_x = app.scr_min_x;
			}
			if (scr_y < app.scr_min_y) {
				scr_y = app.scr_min_y;
			}
			if (scr_x + scr_w > app.scr_max_x) {
				scr_w = app.scr_max_x - scr_x;
			}
			if (scr_y + scr_h > app.scr_max_y) {
				scr_h = app.scr_max_y - scr_y;
			}
		}
		// Box overlap test with a margin of ofs+64 on each side. With a 64-wide box, x of -100,
		// scr_x 0 and ofs 0 give -36 > -64, so a character partly off the left edge still counts
		// as in view.
		if (x + size_x > scr_x - ofs - 64 && x < scr_x + ofs + scr_w + 64 && y + size_y > scr_y - ofs - 64 && y < scr_y + ofs + scr_h + 64) {
			return true;
		}
	}
	// When scr_flg[13] is set, the main scroll view is tested last with the same margin; its right
	// side here is measured from view_x rather than scr_x.
	if (app.scr_flg[13] != 0 && x + size_x > app.scr_x - ofs - 64 && x < app.view_x + ofs + app.scr_put_dot_size_x + 64 && y + size_y > app.scr_y - ofs - 64 && y < app.scr_y + ofs + app.scr_put_dot_size_y + 64) {
		return true;
	}
	return false;
}

//----------------------------------------+
// ボーナスによるステータスアップ

void bonus_status_up(GameLib app, int up_no, int idx) {
	// Maps up_no 0..5 to stat_add_set stat numbers 2, 3, 5, 0, 4 and 1; cases 3 and 5 pass 2 as
	// the amount where the others pass 1. Any other up_no changes nothing.
	switch (up_no) {
		case 0:
			stat_add_set(app, idx, 2, 1, 1);
			break;
		case 1:
			stat_add_set(app, idx, 3, 1, 1);
			break;
		case 2:
			stat_add_set(app, idx, 5, 1, 1);
			break;
		case 3:
			stat_add_set(app, idx, 0, 2, 1);
			break;
		case 4:
			stat_add_set(app, idx, 4, 1, 1);
			break;
		case 5:
			stat_add_set(app, idx, 1, 2, 1);
			break;
	}
}

//----------------------------------------+
// 画像パターンの読み込み

void char_font_set(GameLib app, int flg) {
	// Bits are checked in a fixed order (0x01, 0x80, 0x10, 0x02, 0x20, 0x40), so a mask with
	// several bits runs the groups in that order. Under 0x01, each table's start index matches the
	// pattern range listed above the tables, and the last two loads pass a null table with start
	// -1.
	if ((flg & 0x01) != 0) {
		image_ptn_set_name_png(app, "set", 52, sys00_ptn, 0, 6, 120);
		image_ptn_set_name_png(app, "set", 44, sys01_ptn, 399, 5, 120);
		image_ptn_set_name_png(app, "set", 31, sys05_ptn, 442, 19, 120);
		image_ptn_set_name_png(app, "set", 59, sys08_ptn, 549, 27, 120);
		image_ptn_set_name_png(app, "set", 60, sys07_ptn, 447, 24, 120);
		image_ptn_set_name_png(app, "set", 38, null, -1, 9, 120);
		image_ptn_set_name_png(app, "set1", 39, null, -1, 25, 120);
	}
	if ((flg & 0x80) != 0) {
		// Sizes are rounded up to whole 64-pixel cells: a screen_width of 960 gives (960+63)/64 =
		// 15, and 1000 gives 16.
		app.map_put_size_x = (short)((screen_width + 63) / 64);
		app.map_put_size_y = (short)((screen_height + 63) / 64);
		app.map_cel_size = 64;
		app.map_cel_line_x = (short)((screen_width + 63) / 64);
		mov_yuka_chk_init(app);
		app_image_load();
		menu_bup_img_set(app);
	}
	if ((flg & 0x10) != 0) {
		// cut_cen_data_flg is true only for the duration of the btl_chr_fbx_road_idx call and is
		// cleared right after it.
		shared_data.cut_cen_idx = 0;
		app.cut_cen_data_flg = true;
		// Mode 2 is used when scr_hensu[269+ply_fbx_load_idx] is not -1 and is at least
		// sys_save[43]; otherwise mode 1 is used. For example, a stored 5 against 3 picks 2, and a
		// stored -1 always picks 1.
		if (app.scr_hensu[269 + app.ply_fbx_load_idx] != -1 && app.scr_hensu[269 + app.ply_fbx_load_idx] >= app.sys_save[43]) {
			btl_chr_fbx_road_idx(app, 0, app.ply_fbx_load_idx, 2);
		} else {
			btl_chr_fbx_road_idx(app, 0, app.ply_fbx_load_idx, 1);
		}
		app.cut_cen_data_flg = false;
	}
	if ((flg & 0x02) != 0) {
		// Copies the first entry of each chr_ptn_idx_tbl row into image_ptn from index 1 upward,
		// leaving index 0 as is. Index 1 is then forced to 51 after the loop, overriding what row
		// 1 held.
		int tbl_max = chr_ptn_idx_tbl.Length;
		for (int i = 1; i < tbl_max; i++) {
			app.image_ptn[i] = chr_ptn_idx_tbl[i][0];
		}
		app.image_ptn[1] = 51;
	}
	if ((flg & 0x20) != 0) {
		// Both 0x20 and 0x40 load set1 images 11 and 49 with different fifth arguments. When
		// map_op_del_flg is set, each reloads set1 39 and the sys01 table, then calls
		// menu_bup_img_reset before app_image_load, whereas 0x80 calls app_image_load before
		// menu_bup_img_set.
		image_ptn_set_name_png(app, "set1", 11, null, -1, 21, 120);
		image_ptn_set_name_png(app, "set1", 49, kumo01_ptn, 612, 24, 120);
		if (app.map_op_del_flg) {
			image_ptn_set_name_png(app, "set1", 39, null, -1, 25, 120);
			image_ptn_set_name_png(app, "set", 44, sys01_ptn, 399, 5, 120);
			menu_bup_img_reset(app);
			app_image_load();
		}
	}
	if ((flg & 0x40) != 0) {
		image_ptn_set_name_png(app, "set1", 11, null, -1, 19, 120);
		// scr_hensu[299] indexes top_obj_make_area_tbl, so it must be a valid row. A first entry
		// of 2 selects kumo02_ptn at start 615; anything else selects kumo00_ptn at 612.
		if (top_obj_make_area_tbl[(int)app.scr_hensu[299]][0] == 2) {
			image_ptn_set_name_png(app, "set1", 49, kumo02_ptn, 615, 26, 120);
		} else {
			image_ptn_set_name_png(app, "set1", 49, kumo00_ptn, 612, 23, 120);
		}
		if (app.map_op_del_flg) {
			image_ptn_set_name_png(app, "set1", 39, null, -1, 25, 120);
			image_ptn_set_name_png(app, "set", 44, sys01_ptn, 399, 5, 120);
			menu_bup_img_reset(app);
			app_image_load();
		}
	}
}

//----------------------------------------+
// ウィンドウ色の点滅オフセット

int win_col_ofs_get(int wait, int time) {
	// The -1 ends the table, and the loop counts the 8 entries before it, so the result cycles
	// 0,0,1,1,2,2,1,1 and advances one step every wait ticks. Example: wait 2 and time 9 give 9/2
	// = 4 and 4 % 8 = 4, so the offset is 2. wait must be non-zero and time non-negative, or the
	// indexing fails.
	int[] ofs_tbl = new int[] { 0, 0, 1, 1, 2, 2, 1, 1, -1 };
	int cnt = 0;
	for (; ofs_tbl[cnt] != -1; cnt++) {
	}
	return ofs_tbl[time / wait % cnt];
}

//----------------------------------------+
// ウィンドウの描画

void window_draw(GameLib app, int x, int y, int wh, int ht, int mode, int col_num = 0, int rgb_alpha = 100) {
	int alpha = 100;
	int col_top = 0;
	int col_btm = 0;
	int tbl_ofs = 0;
	int scale_x_fx, scale_y_fx, scale_x, scale_y;
	int ptn_ofs = 0;
	int ofs_x = 0;
	int ofs_y = 0;
	// Mode 0x100000 flashes by switching alpha between 50 and 100 every 2 ticks of sysTim.
	// Otherwise 0x4000 shifts col_num by 0 to 2 through win_col_ofs_get, so col_num+2 must still
	// index win_col_ptn_tbl, which means at most 11.
	if ((mode & 0x100000) != 0) {
		alpha = 50 + (app.sysTim / 2 & 1) * 50;
	} else if ((mode & 0x4000) != 0) {
		col_num += win_col_ofs_get(2, app.sysTim);
	}
	// 0x8000 dims the window: alpha becomes 30, or half the current value when 0x4000 is set. For
	// example, it gives 25 or 50 when combined with the 0x100000 flash.
	if ((mode & 0x8000) != 0) {
		alpha = (mode & 0x4000) == 0 ? 30 : alpha / 2;
	}
	// The branches form one else-if chain tested in this order, so only the first matching bit
	// group draws; modes 1 and 8 from the wrappers below land here and in the 0x0C branch. col_num
	// 11 skips the fill.
	if ((mode & 0x81) != 0) {
		if (col_num != 11) {
			// The fill pattern, taken as 8 pixels wide, is stretched over the inner wh-8 pixels in
			// 65535 fixed point, then converted to a percent; adding 58982 before dividing lifts a
			// fraction of about 0.1 percent or more to the next whole percent. Example: wh 100
			// gives 92*65535/8 = 753652, then (75365200+58982)/65535 = 1150. The product times 100
			// stays within int only while wh-8 is below about 2620.
			scale_x_fx = (wh - 8) * 65535 / 8;
			scale_y_fx = (ht - 8) * 65535 / get_ptn_height(app, win_col_ptn_tbl[col_num]);
			scale_x = (scale_x_fx * 100 + 58982) / 65535;
			scale_y = (scale_y_fx * 100 + 58982) / 65535;
			draw_ptn_sub2(app, win_col_ptn_tbl[col_num], x + 4, y + 4, scale_x, scale_y, 0, 100, alpha * rgb_alpha / 100, 0, 0, 0, 0, 0, 0);
		}
		// Edge strips are scaled from 16-pixel pieces over wh-8 and ht-8, starting 4 pixels in.
		// The four 16 by 16 corners are drawn after them, and the frame uses rgb_alpha alone while
		// the fill uses alpha*rgb_alpha/100.
		scale_x_fx = (wh - 8) * 65535 / 16;
		scale_y_fx = (ht - 8) * 65535 / 16;
		scale_x = (scale_x_fx * 100 + 58982) / 65535;
		scale_y = (scale_y_fx * 100 + 58982) / 65535;
		draw_ptn_sub2(app, 170, x + 4, y, scale_x, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
		draw_ptn_sub2(app, 176, x + 4, y + ht - 16, scale_x, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
		draw_ptn_sub2(app, 172, x, y + 4, 100, scale_y, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
		draw_ptn_sub2(app, 174, x + wh - 16, y + 4, 100, scale_y, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
		draw_ptn_sub2(app, 169, x, y, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
		draw_ptn_sub2(app, 171, x + wh - 16, y, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
		draw_ptn_sub2(app, 177, x + wh - 16, y + ht - 16, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
		draw_ptn_sub2(app, 175, x, y + ht - 16, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
	} else if ((mode & 0x400) != 0) {
		// Draws a gradient fill using the top and bottom colours from win_col_tbl; tbl_ofs stays 0
		// here, so entries 2 and 3 of the row are used.
		col_top = win_col_tbl[col_num][tbl_ofs + 2];
		col_btm = win_col_tbl[col_num][tbl_ofs + 3];
		fillRectGradationRGB(x, y, wh, ht, col_top, col_btm, 75, 75, 0);
		scale_x_fx = wh * 65535 / 948;
		scale_x = (scale_x_fx * 100 + 58982) / 65535;
		if (col_num != 1) {
			ptn_ofs = 1;
		}
		if ((mode & 0x400) == 0) {
			draw_ptn_sub(app, 195 + ptn_ofs, x, y, scale_x, 100, 0);
			draw_ptn_sub(app, 195 + ptn_ofs, x, y + ht - 4, scale_x, 100, 0);
		}
	} else if ((mode & 0x0C) != 0) {
		// col_num 6 stretches pattern 197 by its own width and height. Other colours assume an
		// 8-pixel-wide fill pattern, as in the 0x81 branch.
		if (col_num != 11) {
			if (col_num == 6) {
				scale_x_fx = (wh - 8) * 65535 / get_ptn_width(app, 197);
				scale_y_fx = (ht - 8) * 65535 / get_ptn_height(app, 197);
				scale_x = (scale_x_fx * 100 + 58982) / 65535;
				scale_y = (scale_y_fx * 100 + 58982) / 65535;
			} else {
				scale_x_fx = (wh - 8) * 65535 / 8;
				scale_y_fx = (ht - 8) * 65535 / get_ptn_height(app, win_col_ptn_tbl[col_num]);
				scale_x = (scale_x_fx * 100 + 58982) / 65535;
				scale_y = (scale_y_fx * 100 + 58982) / 65535;
			}
			// Bit 0x04 swaps the eighth and ninth arguments of draw_ptn_sub2, so the alpha value
			// goes first and 100 second; the frame below does the same with rgb_alpha.
			if ((mode & 0x04) == 0) {
				draw_ptn_sub2(app, win_col_ptn_tbl[col_num], x + 4, y + 4, scale_x, scale_y, 0, 100, alpha * rgb_alpha / 100, 0, 0, 0, 0, 0, 0);
			} else {
				draw_ptn_sub2(app, win_col_ptn_tbl[col_num], x + 4, y + 4, scale_x, scale_y, 0, alpha * rgb_alpha / 100, 100, 0, 0, 0, 0, 0, 0);
			}
		}
		// These frames use 16-pixel corners, so the edges cover wh-32 and ht-32 starting 16 pixels
		// in; a box narrower than 32 pixels yields a negative scale.
		scale_x_fx = (wh - 32) * 65535 / 16;
		scale_y_fx = (ht - 32) * 65535 / 16;
		scale_x = (scale_x_fx * 100 + 58982) / 65535;
		scale_y = (scale_y_fx * 100 + 58982) / 65535;
		if ((mode & 0x04) == 0) {
			draw_ptn_sub2(app, 250, x + 16, y, scale_x, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
			draw_ptn_sub2(app, 252, x + 16, y + ht - 16, scale_x, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
			draw_ptn_sub2(app, 251, x, y + 16, 100, scale_y, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
			draw_ptn_sub2(app, 253, x + wh - 16, y + 16, 100, scale_y, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
			draw_ptn_sub2(app, 246, x, y, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
			draw_ptn_sub2(app, 247, x + wh - 16, y, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
			draw_ptn_sub2(app, 249, x + wh - 16, y + ht - 16, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
			draw_ptn_sub2(app, 248, x, y + ht - 16, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
		} else {
			draw_ptn_sub2(app, 250, x + 16, y, scale_x, 100, 0, rgb_alpha, 100, 0, 0, 0, 0, 0, 0);
			draw_ptn_sub2(app, 252, x + 16, y + ht - 16, scale_x, 100, 0, rgb_alpha, 100, 0, 0, 0, 0, 0, 0);
			draw_ptn_sub2(app, 251, x, y + 16, 100, scale_y, 0, rgb_alpha, 100, 0, 0, 0, 0, 0, 0);
			draw_ptn_sub2(app, 253, x + wh - 16, y + 16, 100, scale_y, 0, rgb_alpha, 100, 0, 0, 0, 0, 0, 0);
			draw_ptn_sub2(app, 246, x, y, 100, 100, 0, rgb_alpha, 100, 0, 0, 0, 0, 0, 0);
			draw_ptn_sub2(app, 247, x + wh - 16, y, 100, 100, 0, rgb_alpha, 100, 0, 0, 0, 0, 0, 0);
			draw_ptn_sub2(app, 249, x + wh - 16, y + ht - 16, 100, 100, 0, rgb_alpha, 100, 0, 0, 0, 0, 0, 0);
			draw_ptn_sub2(app, 248, x, y + ht - 16, 100, 100, 0, rgb_alpha, 100, 0, 0, 0, 0, 0, 0);
		}
	} else if ((mode & 0x10) != 0) {
		if (col_num != 11) {
			if (col_num == 10) {
				// Colour 10 is drawn as a plain rectangle fill inside the 4-pixel border instead
				// of a pattern.
				fillRectRGB(x + 4, y + 4, wh - 8, ht - 8, -16777216, 0, 1);
			} else {
				if (col_num == 6) {
					scale_x_fx = (wh - 8) * 65535 / get_ptn_width(app, 197);
					scale_y_fx = (ht - 8) * 65535 / get_ptn_height(app, 197);
					scale_x = (scale_x_fx * 100 + 58982) / 65535;
					scale_y = (scale_y_fx * 100 + 58982) / 65535;
				} else {
					scale_x_fx = (wh - 8) * 65535 / 8;
					scale_y_fx = (ht - 8) * 65535 / get_ptn_height(app, win_col_ptn_tbl[col_num]);
					scale_x = (scale_x_fx * 100 + 58982) / 65535;
					scale_y = (scale_y_fx * 100 + 58982) / 65535;
				}
				draw_ptn_sub2(app, win_col_ptn_tbl[col_num], x + 4, y + 4, scale_x, scale_y, 0, 100, alpha * rgb_alpha / 100, 0, 0, 0, 0, 0, 0);
			}
		}
		scale_x_fx = (wh - 32) * 65535 / 16;
		scale_y_fx = (ht - 32) * 65535 / 16;
		scale_x = (scale_x_fx * 100 + 58982) / 65535;
		scale_y = (scale_y_fx * 100 + 58982) / 65535;
		// Uses the same 16-pixel layout as the 0x0C branch, but built from patterns 305 to 312.
		draw_ptn_sub2(app, 306, x + 16, y, scale_x, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
		draw_ptn_sub2(app, 310, x + 16, y + ht - 16, scale_x, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
		draw_ptn_sub2(app, 312, x, y + 16, 100, scale_y, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
		draw_ptn_sub2(app, 308, x + wh - 16, y + 16, 100, scale_y, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
		draw_ptn_sub2(app, 305, x, y, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
		draw_ptn_sub2(app, 307, x + wh - 16, y, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
		draw_ptn_sub2(app, 309, x + wh - 16, y + ht - 16, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
		draw_ptn_sub2(app, 311, x, y + ht - 16, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
	} else if ((mode & 0x220) != 0) {
		// Mode 0x20 alone draws a fixed gradient behind the frame; with 0x200, only the frame is
		// drawn.
		if ((mode & 0x200) == 0) {
			fillRectGradationRGB(x, y, wh, ht, 3539071, 0, 80, 80, 0);
		}
		scale_x_fx = (wh - 32) * 65535 / 16;
		scale_y_fx = (ht - 32) * 65535 / 16;
		scale_x = (scale_x_fx * 100 + 58982) / 65535;
		scale_y = (scale_y_fx * 100 + 58982) / 65535;
		draw_ptn_sub2(app, 250, x + 16, y, scale_x, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
		draw_ptn_sub2(app, 252, x + 16, y + ht - 16, scale_x, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
		draw_ptn_sub2(app, 251, x, y + 16, 100, scale_y, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
		draw_ptn_sub2(app, 253, x + wh - 16, y + 16, 100, scale_y, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
		draw_ptn_sub2(app, 246, x, y, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
		draw_ptn_sub2(app, 247, x + wh - 16, y, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
		draw_ptn_sub2(app, 249, x + wh - 16, y + ht - 16, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
		draw_ptn_sub2(app, 248, x, y + ht - 16, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
	} else if ((mode & 0x100) != 0) {
		// This frame has 35-pixel corner pieces and 4-pixel edge pieces inset 31 pixels, and edges
		// are skipped when their scale is not positive. Example: wh 62 gives scale 0, and wh 61
		// gives (-1638300+58982)/65535 = -24, so only the corners are drawn. This branch ignores
		// alpha and rgb_alpha.
		scale_x_fx = (wh - 62) * 65535 / 4;
		scale_y_fx = (ht - 62) * 65535 / 4;
		scale_x = (scale_x_fx * 100 + 58982) / 65535;
		scale_y = (scale_y_fx * 100 + 58982) / 65535;
		if (scale_x > 0) {
			draw_ptn_sub2(app, 250, x + 31, y, scale_x, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
			draw_ptn_sub2(app, 252, x + 31, y + ht - 35, scale_x, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
		}
		if (scale_y > 0) {
			draw_ptn_sub2(app, 251, x, y + 31, 100, scale_y, 0, 100, 100, 0, 0, 0, 0, 0, 0);
			draw_ptn_sub2(app, 253, x + wh - 35, y + 31, 100, scale_y, 0, 100, 100, 0, 0, 0, 0, 0, 0);
		}
		draw_ptn_sub2(app, 246, x, y, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
		draw_ptn_sub2(app, 247, x + wh - 35, y, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
		draw_ptn_sub2(app, 249, x + wh - 35, y + ht - 35, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
		draw_ptn_sub2(app, 248, x, y + ht - 35, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
	} else if ((mode & 0x40) != 0) {
		if ((mode & 0x104000) != 0) {
			// With 0x100000 or 0x4000 set, each of the three colour constants is scaled by alpha
			// percent and packed into the low three bytes beside the fixed top byte; otherwise the
			// fixed value is used unscaled.
			fillRectRGB(x, y, wh, ht, 255 * alpha / 100 & 255 | (124 * alpha / 100 & 255) << 8 | (93 * alpha / 100 & 255) << 16 | 0x7F000000, 0, 1);
		} else {
			fillRectRGB(x, y, wh, ht, 0x7F000000, 0, 1);
		}
	} else if ((mode & 0x800) != 0) {
		if (col_num != 11) {
			// Here the fill assumes a 10-pixel-wide pattern. The frame below uses 10-pixel
			// corners, with edges stretched by float ratios of each edge pattern's own width or
			// height.
			scale_x_fx = (wh - 8) * 65535 / 10;
			scale_y_fx = (ht - 8) * 65535 / get_ptn_height(app, win_col_ptn_tbl[col_num]);
			scale_x = (scale_x_fx * 100 + 58982) / 65535;
			scale_y = (scale_y_fx * 100 + 58982) / 65535;
			draw_ptn_sub2(app, win_col_ptn_tbl[col_num], x + 4, y + 4, scale_x, scale_y, 0, 100, alpha * rgb_alpha / 100, 0, 0, 0, 0, 0, 0);
		}
		scale_x_fx = (wh - 20) * 65535 / 21;
		scale_y_fx = (ht - 20) * 65535 / 74;
		scale_x = (scale_x_fx * 100 + 58982) / 65535;
		scale_y = (scale_y_fx * 100 + 58982) / 65535;
		draw_ptn_sub2f(app, 306, x + 10, y, (float)(wh - 20) / (float)get_ptn_width(app, 306), 1f, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
		draw_ptn_sub2f(app, 310, x + 10, y + ht - 10, (float)(wh - 20) / (float)get_ptn_width(app, 310), 1f, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
		draw_ptn_sub2f(app, 312, x, y + 10, 1f, (float)(ht - 20) / (float)get_ptn_height(app, 312), 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
		draw_ptn_sub2f(app, 308, x + wh - 10, y + 10, 1f, (float)(ht - 20) / (float)get_ptn_height(app, 308), 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
		draw_ptn_sub2(app, 305, x, y, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
		draw_ptn_sub2(app, 307, x + wh - 10, y, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
		draw_ptn_sub2(app, 309, x + wh - 10, y + ht - 10, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
		draw_ptn_sub2(app, 311, x, y + ht - 10, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
	} else if ((mode & 0x1000) != 0) {
		// Two lines of pattern 195 (col_num 1) or 196 (other colours) are scaled from a 948-pixel
		// width to wh and drawn at the top and 4 pixels above the bottom. For example, wh 948
		// gives (6553500+58982)/65535 = 100 percent, and patterns 312 and 308 mark the sides at
		// natural size.
		scale_x_fx = wh * 65535 / 948;
		scale_x = (scale_x_fx * 100 + 58982) / 65535;
		if (col_num != 1) {
			ptn_ofs = 1;
		}
		draw_ptn_sub(app, 195 + ptn_ofs, x, y, scale_x, 100, 0);
		draw_ptn_sub(app, 195 + ptn_ofs, x, y + ht - 4, scale_x, 100, 0);
		draw_ptn_sub(app, 312, x - 6, y, 100, 100, 0);
		draw_ptn_sub(app, 308, x + wh - 4, y, 100, 100, 0);
	} else if ((mode & 0x62000) != 0) {
		int line_w, line_w2;
		if ((mode & 0x2000) != 0) {
			ofs_x = 0;
			ofs_y = 0;
			line_w = wh + 16 - 23;
			line_w2 = wh + 2 - 23;
		} else if ((mode & 0x20000) != 0) {
			ofs_x = 7;
			ofs_y = 21;
			line_w = wh + 16 - 23;
			line_w2 = wh + 2 - 23;
		} else {
			ofs_x = 7;
			ofs_y = 21;
			line_w = wh - 14;
			line_w2 = wh - 46 + 4;
		}
		scale_x_fx = (wh - 8) * 65535 / 8;
		// There is no col_num 11 check in this branch, so col_num must index win_col_ptn_tbl and
		// the fill is always drawn.
		scale_y_fx = (ht - 8) * 65535 / get_ptn_height(app, win_col_ptn_tbl[col_num]);
		scale_x = (scale_x_fx * 100 + 58982) / 65535;
		scale_y = (scale_y_fx * 100 + 58982) / 65535;
		draw_ptn_sub2(app, win_col_ptn_tbl[col_num], x + 4, y + 4, scale_x, scale_y, 0, 100, alpha * rgb_alpha / 100, 0, 0, 0, 0, 0, 0);
		// The frame has no top edge or top corners: side edges run from y over ht-16, and only the
		// bottom edge and bottom corners are drawn.
		scale_x_fx = (wh - 32) * 65535 / 16;
		scale_y_fx = (ht - 16) * 65535 / 16;
		scale_x = (scale_x_fx * 100 + 58982) / 65535;
		scale_y = (scale_y_fx * 100 + 58982) / 65535;
		draw_ptn_sub2(app, 310, x + 16, y + ht - 16, scale_x, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
		draw_ptn_sub2(app, 312, x, y, 100, scale_y, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
		draw_ptn_sub2(app, 308, x + wh - 16, y, 100, scale_y, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
		draw_ptn_sub2(app, 309, x + wh - 16, y + ht - 16, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
		draw_ptn_sub2(app, 311, x, y + ht - 16, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
	}
}

//----------------------------------------+
// 名前ウィンドウの描画

void name_window_draw(GameLib app, int x, int y, int wh, int ht) {
	// The name window always uses a 338 by 48 box with mode 8, which falls into the 0x0C branch of
	// window_draw, with colour 0 and full rgb_alpha.
	window_draw(app, x, y, 338, 48, 8, 0, 100);
}

//----------------------------------------+
// メッセージウィンドウの描画

void msg_window_draw(GameLib app, int x, int y, int mode) {
	// Spans the full screen_width at height 184 with mode 1, which uses the 0x81 branch.
	window_draw(app, x, y, screen_width, 184, 1, 0, 100);
}

void msg_window_draw2(GameLib app, int x, int y, int mode, int heigth) {
	// Draws a fixed gradient of height heigth across the screen, then pattern 195 scaled from 948
	// pixels to screen_width along the top and 4 pixels above the bottom; a screen_width of 948
	// gives 100 percent.
	fillRectGradationRGB(x, y, screen_width, heigth, 3688794, 1975603, 70, 70, 0);
	int scale_x_fx = screen_width * 65535 / 948;
	int scale_x = (scale_x_fx * 100 + 58982) / 65535;
	draw_ptn_sub(app, 195, x, y, scale_x, 100, 0);
	draw_ptn_sub(app, 195, x, y + heigth - 4, scale_x, 100, 0);
}

//----------------------------------------+
// 選択ウィンドウの描画

void sel_window_draw(GameLib app, int x, int y, string[] str_tbl, string[] btn_str_tbl, int sel_max, int sel, int key_start, int key_add, int str_ofs = 0) {
	// Forwards to sel_window_draw_sub with null for the third table and 0 for the two arguments
	// before str_ofs.
	sel_window_draw_sub(app, x, y, str_tbl, btn_str_tbl, null, sel_max, sel, key_start, key_add, 0, 0, str_ofs);
}
}
