/*
 * Turns touch points into per-key button states and turns tilt sensor readings into direction
 * bits. The press, move and release handlers each resolve the touch to an area slot through
 * touch_posi_idx_chk and hit-test the point against the key rectangles in sys_button_key. For a
 * real touch they call the handler chosen by sys_key_proc and update the shared bit buffers
 * sys_on_key_buff, sys_off_key_buff, last_sys_key_buff and up_sys_key_buff; with mode 0 the hit
 * key's bit goes into in_key_work or out_key_work instead. The tilt code captures a base
 * orientation over a countdown of sys_katamui_sensor_ctrl calls, then compares each new reading's
 * angles with that base and sets bits in _katamuki_key_work._katamuki_key once an offset passes a
 * dead zone. sys_touch_ana_on and sys_touch_ana_ctrl work as a pair of counters that latch an
 * analog-touch origin and clear it after touches stop.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Advertisements;

public partial class gameSystem {

	/// <summary>
	/// Maps a key slot number to its bit: entry n holds 1 shifted left by n for n from 0 to 62, and
	/// the last entry is -1, so OR-ing it sets every bit and AND-ing its complement clears every
	/// bit. Every handler below sets, clears and tests key state in the 64-bit buffers through this
	/// table.
	/// </summary>
	private static long[]	key_idx_flg_tbl= {	
						0x0000000000000001,		0x0000000000000002,		0x0000000000000004,		0x0000000000000008,		0x0000000000000010,		0x0000000000000020,		0x0000000000000040,		0x0000000000000080,
						0x0000000000000100,		0x0000000000000200,		0x0000000000000400,		0x0000000000000800,		0x0000000000001000,		0x0000000000002000,		0x0000000000004000,		0x0000000000008000,	
						0x0000000000010000,		0x0000000000020000,		0x0000000000040000,		0x0000000000080000,		0x0000000000100000,		0x0000000000200000,		0x0000000000400000,		0x0000000000800000,	
						0x0000000001000000,		0x0000000002000000,		0x0000000004000000,		0x0000000008000000,		0x0000000010000000,		0x0000000020000000,		0x0000000040000000,		0x0000000080000000,	
						0x0000000100000000,		0x0000000200000000,		0x0000000400000000,		0x0000000800000000,		0x0000001000000000,		0x0000002000000000,		0x0000004000000000,		0x0000008000000000,	
						0x0000010000000000,		0x0000020000000000,		0x0000040000000000,		0x0000080000000000,		0x0000100000000000,		0x0000200000000000,		0x0000400000000000,		0x0000800000000000,	
						0x0001000000000000,		0x0002000000000000,		0x0004000000000000,		0x0008000000000000,		0x0010000000000000,		0x0020000000000000,		0x0040000000000000,		0x0080000000000000,	
						0x0100000000000000,		0x0200000000000000,		0x0400000000000000,		0x0800000000000000,		0x1000000000000000,		0x2000000000000000,		0x4000000000000000,			-1, 
	};

	// system habou
	private static int					sys_ana_touch_on_flg;
	/// <summary>
	/// Countdown for the analog-touch hold: sys_touch_ana_on loads 60, each sys_touch_ana_ctrl call
	/// takes one off, and at 0 the latched origin and sys_ana_touch_on_flg are cleared.
	/// </summary>
	private static int					sys_ana_touch_on_time;
	private static int					sys_ana_touch_set_flg;
	private static int					sys_ana_touch_set_chk;
	
	/// <summary>
	/// Count of consecutive sys_touch_ana_ctrl calls that saw a touch report, capped at 6;
	/// sys_touch_ana_on needs it at 1 or more to latch an origin and at 3 or more to copy the
	/// current point into the old one.
	/// </summary>
	private static int					sys_touch_ana_on_time;
	/// <summary>
	/// Cooldown set to 10 when a touch stops; while it is above 0, each sys_touch_ana_on report
	/// takes one off and clears the touch positions instead of using them.
	/// </summary>
	private static int					sys_touch_ana_off_time;
	/// <summary>
	/// Set to 1 by sys_touch_ana_on and consumed by the next mode 0 call of sys_touch_ana_ctrl,
	/// which uses it to tell whether a touch was reported since the previous call.
	/// </summary>
	private static int					sys_touch_ana_on_call;
	
public static gameSystem.GameWork gameWork;
public static gameSystem.KATAMUKI_KEY _katamuki_key_work = new gameSystem.KATAMUKI_KEY();
public static gameSystem.KATAMUKI _sys_katamuki = new gameSystem.KATAMUKI();
public static gameSystem.KATAMUKI _sys_now_katamuki = new gameSystem.KATAMUKI();

/// <summary>
/// Two halves selected by sys_key_buff_idx and (sys_key_buff_idx+1)&amp;1; a press clears its key
/// bit in both off halves so no release bit for that key stays pending in either half.
/// </summary>
public static long[]	sys_on_key_buff  = new long[2];
public static long[]	sys_off_key_buff = new long[2];
/// <summary>
/// Per touch area, the bit of the key that area last pressed; a release ORs it into the off buffer
/// alongside the released key's own bit, then zeroes it.
/// </summary>
public static long[]	last_sys_key_buff = new long[17];
/// <summary>
/// Per touch area, bits of keys released while the lift point was still inside their own rectangle,
/// set by sys_key_button_off.
/// </summary>
public static long[]	up_sys_key_buff = new long[18];
/// <summary>
/// Key rectangles: columns 0 to 3 are left, top, width and height, with both edges inclusive in
/// every hit test; a -1 in column 0 marks an unused slot that every scan skips.
/// </summary>
public static long[,]	sys_button_key = new long[KEY_ALL_WORK_IDX, 15];
/// <summary>
/// Press state per key: -1 when released, SYS_KEY_BUTTON_ON after a press, SYS_KEY_BUTTON_MOVE
/// while a slide is tracked; the move handler tests it with &amp; as a bit set.
/// </summary>
public static int[] sys_button_set_idx = new int[KEY_ALL_WORK_IDX];
/// <summary>
/// Per key, row 0 is the press point, row 1 the release point (set to -1 on press) and row 2 the
/// latest point, which key_on_proc copies into the analog gauge.
/// </summary>
public static int[,,] sys_button_set_move = new int[KEY_ALL_WORK_IDX, 3, 2];
/// <summary>
/// Per touch area: last x, last y, and the key index that area holds or -1; sys_key_button_off
/// falls back on the index when the lift point hits no rectangle.
/// </summary>
public static int[,]	sys_buton_old_posi = new int[17, 3];
// key model index
public static int[] sys_key_proc = new int[KEY_ALL_WORK_IDX];


	// ディジタル
	public void sys_key_button_on(int x, int y, int mode) {
		// Handles a touch press. For a real touch (mode nonzero) it records the point for the area
		// and takes the first enabled rectangle containing it: it stores the press point, calls
		// the handler chosen by sys_key_proc, marks the key on and returns. With mode 0 it instead
		// ORs the bit of every rectangle containing the point into in_key_work, so overlapping
		// keys are all reported.
		int		ii, jj;
		int		in_area_idx;
		int		ex;
		
		in_area_idx= touch_posi_idx_chk(x, y, mode);
		// No touch area slot for this point, so no state is changed.
		if (in_area_idx == -1) return; // エラー
		
		// While sys_key_req_wait is nonzero, presses are dropped.
		if (shared_data.sys_key_req_wait != 0) return; // 一時退避中
		
		ex= x;
		jj= y;
		if (in_area_idx != -1) {
			if (mode != 0) {
				sys_buton_old_posi[in_area_idx, 0] = ex;
				sys_buton_old_posi[in_area_idx, 1]= jj;
				sys_buton_old_posi[in_area_idx, 2]= -1;
				
				if (icade_btn_on_cnt > 2) {
					icade_btn_on_cnt= 2;
				}
			}
			
			for (ii=0; ii<KEY_ALL_WORK_IDX; ii++) {
				if (sys_button_key[ii, 0] != -1) {
					if (sys_button_key[ii, 0] <= ex) {
						if (ex <= (sys_button_key[ii, 0] + sys_button_key[ii, 2])) {
							if (sys_button_key[ii, 1] <= jj ) {
								if (jj <= (sys_button_key[ii, 1] + sys_button_key[ii, 3])) {
									if (mode != 0) {
										sys_buton_old_posi[in_area_idx, 2]= ii;
										sys_button_set_move[ii, 0, 0]= x;
										sys_button_set_move[ii, 0, 1]= y;
										sys_button_set_move[ii, 1, 0]= -1;
										sys_button_set_move[ii, 1, 1]= -1;
										// Only a key that is not already held takes the press
										// point as its latest point; a held key keeps its row 2
										// value.
										if (sys_button_set_idx[ii] == -1) {
											sys_button_set_move[ii, 2, 0]= x;
											sys_button_set_move[ii, 2, 1]= y;
										}
										
										// Handler choice: 0 none, 1 key_on_proc_menu, 2
										// key_on_proc, 3 key_on_proc_ana, 4 key_on_proc_ana_d; any
										// other value calls nothing. The same switch is used for
										// every state change below.
										switch (sys_key_proc[ii]) {
												case 0:
													// なし
													break;
												case 1:
													// menu
													key_on_proc_menu(ii, SYS_KEY_BUTTON_ON);
													break;
												case 2:
													// ゲー無処理
													key_on_proc(ii, SYS_KEY_BUTTON_ON);
													break;
												case 3:
													// ゲー無処理
													key_on_proc_ana(ii, SYS_KEY_BUTTON_ON);
													break;
												case 4:
													// ゲー無処理
													key_on_proc_ana_d(ii, SYS_KEY_BUTTON_ON);
													break;
										}

										
										// Example: with sys_key_buff_idx 1 the key bit is cleared
										// in off halves 1 and 0 and set only in on half 1.
										sys_off_key_buff[(int)(sys_key_buff_idx)] &= (~key_idx_flg_tbl[ii]);
										sys_off_key_buff[(int)((sys_key_buff_idx+1) & 1)] &= (~key_idx_flg_tbl[ii]);
										sys_on_key_buff[(int)(sys_key_buff_idx)] |= key_idx_flg_tbl[ii];
										last_sys_key_buff[in_area_idx]= key_idx_flg_tbl[ii];
										sys_button_set_idx[ii]= SYS_KEY_BUTTON_ON;
										// Stops at the first matching slot, so with overlapping
										// rectangles the lowest index wins for a real press.
										return;
									}
									else {
										// Mode 0 keeps scanning, so every rectangle containing the
										// point adds its bit.
										in_key_work |= key_idx_flg_tbl[ii];
									}
								}
							}
						}
					}
				}
			}			
		}
	}

	// アナログ+ディジタル
	public void sys_key_button_move(int x, int y, int mode) {
		
		// Handles a touch moving. ans is the first enabled rectangle under the point; ans2 is the
		// key index stored in touch_posi_work column 4 for this area when it differs from ans, and
		// for a real touch that key gets an OFF. The key under the point then either receives a
		// full press through sys_key_button_on or, when already sliding, a MOVE event with its
		// latest point updated; with mode 0 it only adds its bit to in_key_work.
		int		ii, jj, ans, ans2, tw;
		int		in_area_idx;
		int		ex;
		
		in_area_idx= touch_posi_idx_chk(x, y, mode);
		if (in_area_idx == -1) return; // エラー
		
		if (shared_data.sys_key_req_wait != 0) return; // 一時退避中
		
		ex= x;
		jj= y;
		tw= 0;

		ii= 0;
		ans= -1;
		// The loop stops once ans is set; ii is one past the hit afterwards, so only ans is used.
		for (; (ii<KEY_ALL_WORK_IDX) && (ans == -1); ii++) {
			if (sys_button_key[ii, 0] != -1) {
				if (sys_button_key[ii, 0] <= ex) {
					if (ex <= (sys_button_key[ii, 0] + sys_button_key[ii, 2])) {
						if (sys_button_key[ii, 1] <= jj ) {
							if (jj <= (sys_button_key[ii, 1] + sys_button_key[ii, 3])) {
								ans= ii;
							}
						}
					}
				}
			}
		}
		
		ans2= -1;
		if (ans != -1) {
			// touch_posi_work column 4 is compared with the hit key; when they differ, the stored
			// index becomes ans2 and is released below.
			if (touch_posi_work[in_area_idx, 4] == ans) {
			}
			else {
				ans2 = (int)touch_posi_work[in_area_idx, 4];
			}
		}
		else {
			// No hit: the stored index is taken for release unless it is KEY_DIR_MOVE; when it is
			// -1 the nearby-key sweep below runs instead, whatever the mode.
			ans2 = (int)touch_posi_work[in_area_idx, 4];
			if (ans2 != KEY_DIR_MOVE) {
				if (ans2 == -1) {
					for (ii=0; ii<KEY_ALL_WORK_IDX; ii++) {
						if (sys_button_key[ii, 0] != -1) {
{
								// ロングタッチの時の回避
								// エリア外にいっている。原点補正してチェック
								int w1,w2;
								// w1 and w2 are the gaps outside the rectangle on each axis and
								// start at 0, so an axis on which the point lies within the
								// rectangle's span counts as no gap. Example: left 100, width 50
								// and x 400 give w1 = 400 - 150 = 250, which passes the under-320
								// test.
								w1= 0;
								w2= 0;
								if (ex < sys_button_key[ii, 0]) {
									w1= (int)(sys_button_key[ii, 0] - ex);
								}
								else if (ex > (sys_button_key[ii, 0] + sys_button_key[ii, 2])) {
									w1= (int)(ex - (sys_button_key[ii, 0] + sys_button_key[ii, 2]));
								}
								if (jj < sys_button_key[ii, 1]) {
									w2= (int)(sys_button_key[ii, 1] - jj);
								}
								else if (jj > (sys_button_key[ii, 1] + sys_button_key[ii, 3])) {
									w2= (int)(jj - (sys_button_key[ii, 1] + sys_button_key[ii, 3]));
								}
								if (  (w1<320) && (w2<320) ) {
									sys_button_set_move[ii, 1, 0]= x;
									sys_button_set_move[ii, 1, 1]= y;
									sys_button_set_move[ii, 2, 0]= x;
									sys_button_set_move[ii, 2, 1]= y;
									
									switch (sys_key_proc[ii]) {
											case 0:
												// なし
												break;
											case 1:
												// menu
												key_on_proc_menu(ii, SYS_KEY_BUTTON_OFF);
												break;
											case 2:
												// ゲー無処理
												key_on_proc(ii, SYS_KEY_BUTTON_OFF);
												break;
											case 3:
												// ゲー無処理
												key_on_proc_ana(ii, SYS_KEY_BUTTON_OFF);
												break;
											case 4:
												// ゲー無処理
												key_on_proc_ana_d(ii, SYS_KEY_BUTTON_OFF);
												break;
									}
									
									
									sys_off_key_buff[(int)(sys_key_buff_idx)] |= key_idx_flg_tbl[ii];
									sys_off_key_buff[(int)(sys_key_buff_idx)] |= last_sys_key_buff[in_area_idx];
									last_sys_key_buff[in_area_idx]= 0;
									sys_button_set_idx[ii]= -1;
									sys_buton_old_posi[in_area_idx, 2]= -1;
								}
							}
						}
					}
				}
			}
		}
		// A touch whose stored key is KEY_DIR_MOVE keeps that key as the target instead of
		// releasing it; the bounds check below still decides whether it gets an event.
		if (ans2 == KEY_DIR_MOVE) {
			ans2= -1;
			ans= KEY_DIR_MOVE;
		}
		sys_buton_old_posi[in_area_idx, 0] = ex;
		sys_buton_old_posi[in_area_idx, 1]= jj;
		sys_buton_old_posi[in_area_idx, 2]= -1;
		
		// 放して離す
		if ( (ans2 != -1) && (mode != 0) ) {
			// Release of the key the finger slid off, done only for real touches.
			ii= ans2;
			sys_button_set_move[ii, 1, 0]= x;
			sys_button_set_move[ii, 1, 1]= y;
			sys_button_set_move[ii, 2, 0]= x;
			sys_button_set_move[ii, 2, 1]= y;
			
			switch (sys_key_proc[ii]) {
					case 0:
						// なし
						break;
					case 1:
						// menu
						key_on_proc_menu(ii, SYS_KEY_BUTTON_OFF);
						break;
					case 2:
						// ゲー無処理
						key_on_proc(ii, SYS_KEY_BUTTON_OFF);
						break;
					case 3:
						// ゲー無処理
						key_on_proc_ana(ii, SYS_KEY_BUTTON_OFF);
						break;
					case 4:
						// ゲー無処理
						key_on_proc_ana_d(ii, SYS_KEY_BUTTON_OFF);
						break;
			}
			
			
			sys_off_key_buff[(int)(sys_key_buff_idx)] |= key_idx_flg_tbl[ii];
			sys_off_key_buff[(int)(sys_key_buff_idx)] |= last_sys_key_buff[in_area_idx];
			last_sys_key_buff[in_area_idx]= 0;
			sys_button_set_idx[ii]= -1;
			sys_buton_old_posi[in_area_idx, 2]= -1;
		}
		
		// The target key only acts while the point is inside its rectangle; otherwise control
		// falls through to the final position update.
		if (ans != -1) {
			ii= ans;
			if (sys_button_key[ii, 0] <= ex) {
				if (ex <= (sys_button_key[ii, 0] + sys_button_key[ii, 2])) {
					if (sys_button_key[ii, 1] <= jj ) {
						if (jj <= (sys_button_key[ii, 1] + sys_button_key[ii, 3])) {
							if (mode != 0) {
								// A key whose bit is in _KEY_DIR_MOVE but is not yet in the MOVE
								// state is pressed through sys_key_button_on first; that call
								// resolves the same point again and sets the key ON.
								if ( (key_idx_flg_tbl[ii] & _KEY_DIR_MOVE) != 0 ) {
									if ( (sys_button_set_idx[ii] == -1) || ((sys_button_set_idx[ii] & SYS_KEY_BUTTON_MOVE) == 0) ) {
										// move 発動チェック
										sys_key_button_on(x, y, mode);
										return;
									}
									
								}
								// Keys outside _KEY_DIR_MOVE respond to moving only if already in
								// the MOVE state; other held keys get no event here.
								if ( ((key_idx_flg_tbl[ii] & _KEY_DIR_MOVE) != 0) || ( (sys_button_set_idx[ii] != -1) &&  ((sys_button_set_idx[ii] & SYS_KEY_BUTTON_MOVE) != 0) ) ) {
									sys_on_key_buff[(int)(sys_key_buff_idx)] |= key_idx_flg_tbl[ii];
									last_sys_key_buff[in_area_idx]= key_idx_flg_tbl[ii];
									sys_button_set_idx[ii]= SYS_KEY_BUTTON_MOVE;
									
									sys_button_set_move[ii, 2, 0]= x;
									sys_button_set_move[ii, 2, 1]= y;
									
									switch (sys_key_proc[ii]) {
											case 0:
												// なし
												break;
											case 1:
												// menu
												key_on_proc_menu(ii, SYS_KEY_BUTTON_MOVE);
												break;
											case 2:
												// ゲー無処理
												key_on_proc(ii, SYS_KEY_BUTTON_MOVE);
												break;
											case 3:
												// ゲー無処理
												key_on_proc_ana(ii, SYS_KEY_BUTTON_MOVE);
												break;
											case 4:
												// ゲー無処理
												key_on_proc_ana_d(ii, SYS_KEY_BUTTON_MOVE);
												break;
									}
									
									
									sys_buton_old_posi[in_area_idx, 2]= ii;
								}
							}
							else {
								// Mode 0 only reports the bit in in_key_work.
								in_key_work |= key_idx_flg_tbl[ii];
							}
							return;
						}
					}
				}
			}
			
		}
		if (mode != 0) {
			sys_buton_old_posi[in_area_idx, 0] = ex;
			sys_buton_old_posi[in_area_idx, 1]= jj;
			sys_buton_old_posi[in_area_idx, 2]= -1;
		}
	}

	// ディジタル off
	public void sys_key_button_off(int x, int y, int mode) {

		// Handles a touch release. The key is the first rectangle under the lift point, or failing
		// that the key the area recorded in sys_buton_old_posi; with a key found it frees the area
		// slot, sends OFF, moves the key's bits into the off buffer and marks the key released.
		// With neither, it releases nearby keys and returns without freeing the slot. Mode 0 only
		// ORs the found key's bit into out_key_work.
		int		ii, jj, ans, ans2;
		int		in_area_idx;
		int		ex;
		
		in_area_idx= touch_posi_idx_chk(x, y, mode);
		if (in_area_idx == -1) return; // エラー
		
		if (shared_data.sys_key_req_wait != 0) return; // 一時退避中
		
		ex= x;
		jj= y;
		if (mode != 0) {
			sys_buton_old_posi[in_area_idx, 0] = ex;
			sys_buton_old_posi[in_area_idx, 1]= jj;
		}
		
		ii= 0;
		ans= -1;
		ans2= -1;
		for (; (ii<KEY_ALL_WORK_IDX) && (ans == -1); ii++) {
			if (sys_button_key[ii, 0] != -1) {
				if (sys_button_key[ii, 0] <= ex) {
					if (ex <= (sys_button_key[ii, 0] + sys_button_key[ii, 2])) {
						if (sys_button_key[ii, 1] <= jj ) {
							if (jj <= (sys_button_key[ii, 1] + sys_button_key[ii, 3])) {
								ans= ii;
								// ans2 stays set only for a direct hit; it later decides whether
								// up_sys_key_buff records the release.
								ans2= ii;
							}
						}
					}
				}
			}
		}

		// The lift point missed every rectangle: the key this area held is used instead, so a
		// finger that slid off a key still releases it.
		if (ans == -1) {
			// 見つからない場合、喪うidxを利用してチェック
		    ans= sys_buton_old_posi[in_area_idx, 2];
		}

		if (ans == -1) {
						for (ii=0; ii<KEY_ALL_WORK_IDX; ii++) {
							if (sys_button_key[ii, 0] != -1) {
{
									// ロングタッチの時の回避
									// エリア外にいっている。原点補正してチェック
									int w1,w2;
									// w1 and w2 start at 9999, so an axis on which the point lies
									// within the rectangle's span never passes the under-160 test;
									// a key is released only when the point is beyond its
									// rectangle on both axes with each gap under 160. Example:
									// right edge 150, bottom edge 300 and point (200, 350) give
									// gaps 50 and 50.
									w1= 9999;
									w2= 9999;
									if (ex < sys_button_key[ii, 0]) {
										w1= (int)(sys_button_key[ii, 0] - ex);
									}
									else if (ex > (sys_button_key[ii, 0] + sys_button_key[ii, 2])) {
										w1= (int)(ex - (sys_button_key[ii, 0] + sys_button_key[ii, 2]));
									}
									if (jj < sys_button_key[ii, 1]) {
										w2= (int)(sys_button_key[ii, 1] - jj);
									}
									else if (jj > (sys_button_key[ii, 1] + sys_button_key[ii, 3])) {
										w2= (int)(jj - (sys_button_key[ii, 1] + sys_button_key[ii, 3]));
									}
									if (  (w1<160) && (w2<160) ) {
										sys_button_set_move[ii, 1, 0]= x;
										sys_button_set_move[ii, 1, 1]= y;
										sys_button_set_move[ii, 2, 0]= x;
										sys_button_set_move[ii, 2, 1]= y;
										
										switch (sys_key_proc[ii]) {
												case 0:
													// なし
													break;
												case 1:
													// menu
													key_on_proc_menu(ii, SYS_KEY_BUTTON_OFF);
													break;
												case 2:
													// ゲー無処理
													key_on_proc(ii, SYS_KEY_BUTTON_OFF);
													break;
												case 3:
													// ゲー無処理
													key_on_proc_ana(ii, SYS_KEY_BUTTON_OFF);
													break;
												case 4:
													// ゲー無処理
													key_on_proc_ana_d(ii, SYS_KEY_BUTTON_OFF);
													break;
										}
										
										
										sys_off_key_buff[(int)sys_key_buff_idx] |= key_idx_flg_tbl[ii];
										sys_off_key_buff[(int)sys_key_buff_idx] |= last_sys_key_buff[in_area_idx];
										last_sys_key_buff[in_area_idx]= 0;
										sys_button_set_idx[ii]= -1;
										sys_buton_old_posi[in_area_idx, 2]= -1;
									}
								}
							}
						}
						return;
		} 

		if (ans != -1) {
			ii= ans;

			if (in_area_idx != -1) {
				// Frees the touch area slot; the per-area entries below are still cleared through
				// the same index after it.
				touch_posi_idx_free(in_area_idx);
			}
			
			if (mode != 0) {
				sys_button_set_move[ii, 1, 0]= x;
				sys_button_set_move[ii, 1, 1]= y;
				sys_button_set_move[ii, 2, 0]= x;
				sys_button_set_move[ii, 2, 1]= y;
				
				switch (sys_key_proc[ii]) {
						case 0:
							// なし
							break;
						case 1:
							// menu
							key_on_proc_menu(ii, SYS_KEY_BUTTON_OFF);
							break;
						case 2:
							// ゲー無処理
							key_on_proc(ii, SYS_KEY_BUTTON_OFF);
							break;
						case 3:
							// ゲー無処理
							key_on_proc_ana(ii, SYS_KEY_BUTTON_OFF);
							break;
						case 4:
							// ゲー無処理
							key_on_proc_ana_d(ii, SYS_KEY_BUTTON_OFF);
							break;
				}
				
				sys_off_key_buff[(int)sys_key_buff_idx] |= key_idx_flg_tbl[ii];
				sys_off_key_buff[(int)sys_key_buff_idx] |= last_sys_key_buff[in_area_idx];
				last_sys_key_buff[in_area_idx]= 0;
				sys_button_set_idx[ii]= -1;
				sys_buton_old_posi[in_area_idx, 2]= -1;
				
				// Only a release that landed inside the key's own rectangle is recorded in
				// up_sys_key_buff; one found through the stored index is not.
				if (ans2 >= 0) {
					up_sys_key_buff[in_area_idx] |= key_idx_flg_tbl[ii];
				}
			}
			else {
				// Mode 0 reports the release through out_key_work only.
				out_key_work |= key_idx_flg_tbl[ans];
			}
		}
	}


/// <summary>
/// Resets the tilt state for a new calibration: marks _sys_katamuki.x with 9999 and init_wait 10,
/// zeroes angles, speeds and powers, sets the vertical dead zone from asobiy, then runs
/// sys_katamui_sensor_ctrl once, which starts the base capture if sensor data is present.
/// </summary>
public void sys_katamuki_init(int asobix, int asobiy) {
	int ii= 0;
	
	_sys_katamuki.x= 9999f;
	_sys_katamuki.init_wait= 10;
	
	// Spins at most 5000 times while _sys_katamuki.x holds the 9999 marker.
	while ( (_sys_katamuki.x == 9999) && (ii < 5000) ) {
		ii++;
	}
	
	_katamuki_key_work.now_degz= _katamuki_key_work.now_degy= _katamuki_key_work.now_degx= 0;
	_katamuki_key_work.base_degz= _katamuki_key_work.base_degy= _katamuki_key_work.base_degx= 0;
	_katamuki_key_work.mv_degz= _katamuki_key_work.mv_degy= _katamuki_key_work.mv_degx= 0;
	
	_katamuki_key_work._katamuki_key= 0;
	_katamuki_key_work._key_asobiy= asobiy;
	_katamuki_key_work._katamuki_key_pos.x=  _katamuki_key_work._katamuki_key_pos.y= _katamuki_key_work._katamuki_key_pos.z= 9999;
	_katamuki_key_work._katamuki_key_pos_old.x=  _katamuki_key_work._katamuki_key_pos_old.y= _katamuki_key_work._katamuki_key_pos_old.z= 9999;
	_katamuki_key_work._katamuki_key_move_spd.x=  _katamuki_key_work._katamuki_key_move_spd.y= _katamuki_key_work._katamuki_key_move_spd.z= 0;
	_katamuki_key_work._katamuki_power_right_left= 0;
	_katamuki_key_work._katamuki_power_up_down= 0;
	
	sys_katamui_sensor_ctrl();
}


/// <summary>
/// Returns Mathf.Atan2(dx, ey) in radians, between -π and π; every caller here starts at (0,0),
/// where ey equals dy, so the result is the angle of (dx, dy) measured from the second axis toward
/// the first. Example: (0,1000) gives 0 and (1000,0) gives π/2.
/// </summary>
public float line_rad_get(int sx, int sy, int ex, int ey) {
	int dx, dy;
	dx= ex - sx;
	dy= ey - sy;
	return (float)Mathf.Atan2((float)dx, (float)ey);
}
/// <summary>
/// Converts a tilt vector to three angles. Components are scaled by 1000 and truncated to int;
/// degxyz[1] comes from (x, z) and degxyz[2] from (z, y), each multiplied by 180 over PI, shifted
/// by 180 and wrapped into 0 to 359. Example: a raw angle of -90 becomes 90, and 180 becomes 360,
/// then 0 after % 360.
/// </summary>
public void sys_katamuki_deg_calc(gameSystem.KATAMUKI katamuki, short[] degxyz) {
	int kx, ky, kz, iy, iz, tsign;
	kx= (int)(katamuki.x * 1000);
	ky= (int)(katamuki.y * 1000);
	kz= (int)(katamuki.z * 1000);
	if (kx < 0) {
		tsign= -1;
	}
	else {
		tsign= 1;
	}
	if (ky < 0) {
		iy= -1;
	}
	else {
		iy= 1;
	}
	if (kz < 0) {
		iz= -1;
	}
	else {
		iz= 1;
	}
	degxyz[0]= (short)((line_rad_get(0, 0, kx ,(int)(iy*(Mathf.Sqrt(kx*kx + kz*kz))) * 180))/PI);
	degxyz[0]+= 180;
	for (; degxyz[0]<0; ) {degxyz[0]+= 360;}
	degxyz[0] %= 360;

	degxyz[1]= (short)((line_rad_get(0, 0, kx, kz) * 180)/PI);
	degxyz[1]+= 180;
	for (; degxyz[1]<0; ) {degxyz[1]+= 360;}
	degxyz[1] %= 360;

	degxyz[2]= (short)((line_rad_get(0, 0, kz, ky) * 180)/PI);
	degxyz[2]+= 180;
	for (; degxyz[2]<0; ) {degxyz[2]+= 360;}
	degxyz[2] %= 360;
}
/// <summary>
/// Same steps as sys_katamuki_deg_calc except that degxyz[0] comes from (x, y) in the same way as
/// the other two; sys_katamui_sensor_ctrl stores its output in the nor_deg fields.
/// </summary>
public void sys_katamuki_deg_calc2(gameSystem.KATAMUKI katamuki, short[] degxyz) {
	int kx, ky, kz, iy, iz, tsign;
	kx= (int)(katamuki.x * 1000);
	ky= (int)(katamuki.y * 1000);
	kz= (int)(katamuki.z * 1000);
	if (kx < 0) {
		tsign= -1;
	}
	else {
		tsign= 1;
	}
	if (ky < 0) {
		iy= -1;
	}
	else {
		iy= 1;
	}
	if (kz < 0) {
		iz= -1;
	}
	else {
		iz= 1;
	}
	degxyz[0]= (short)((line_rad_get(0, 0, kx, ky) * 180)/PI);
	degxyz[0]+= 180;
	for (; degxyz[0]<0; ) {degxyz[0]+= 360;}
	degxyz[0] %= 360;

	degxyz[1]= (short)((line_rad_get(0, 0, kx, kz) * 180)/PI);
	degxyz[1]+= 180;
	for (; degxyz[1]<0; ) {degxyz[1]= 360;}
	degxyz[1] %= 360;

	degxyz[2]= (short)((line_rad_get(0, 0, kz, ky) * 180)/PI);
	degxyz[2]+= 180;
	for (; degxyz[2]<0; ) {degxyz[2]+= 360;}
	degxyz[2] %= 360;
}

/// <summary>
/// Gives the same three angles as sys_katamuki_deg_calc2, from (x, y), (x, z) and (z, y), each
/// shifted by 180 and wrapped into 0 to 359.
/// </summary>
public void sys_katamuki_nor_deg_calc(gameSystem.KATAMUKI katamuki, short[] degxyz) {
	int kx, ky, kz, iy, iz, tsign;
	kx= (int)(katamuki.x * 1000);
	ky= (int)(katamuki.y * 1000);
	kz= (int)(katamuki.z * 1000);
	if (kx < 0) {
		tsign= -1;
	}
	else {
		tsign= 1;
	}
	if (ky < 0) {
		iy= -1;
	}
	else {
		iy= 1;
	}
	if (kz < 0) {
		iz= -1;
	}
	else {
		iz= 1;
	}
	degxyz[0]= (short)((line_rad_get(0, 0, kx, ky) * 180)/PI);
	degxyz[0]+= 180;
	for (; degxyz[0]<0; ) {degxyz[0]+= 360;}
	degxyz[0] %= 360;

	degxyz[1]= (short)((line_rad_get(0, 0, kx, kz) * 180)/PI);
	degxyz[1]+= 180;
	for (; degxyz[1]<0; ) {degxyz[1]+= 360;}
	degxyz[1] %= 360;

	degxyz[2]= (short)((line_rad_get(0, 0, kz, ky) * 180)/PI);
	degxyz[2]+= 180;
	for (; degxyz[2]<0; ) {degxyz[2]+= 360;}
	degxyz[2] %= 360;
}
/// <summary>
/// Signed shortest step from sdeg to ddeg on a 0 to 359 circle, negative when ddeg lies below sdeg
/// the short way. Example: sdeg 350, ddeg 10 give dd1 340 and dd2 20, so +20; sdeg 10, ddeg 350
/// give -20; equal angles give 0; angles 180 apart give +180.
/// </summary>
public int deg_ofs_calc(int sdeg, int ddeg) {
	int		dd1, dd2;
	if (sdeg > ddeg) {
		dd1= sdeg - ddeg;
		dd2= (360-sdeg) + ddeg;
		if (dd1 < dd2) {
			return (-dd1);
		}
		return dd2;
	}
	dd1= sdeg + (360 - ddeg);
	dd2= ddeg - sdeg;
	if (dd1 < dd2) {
		return (-dd1);
	}
	return dd2;
}
/// <summary>
/// Size of the same shortest step as deg_ofs_calc without its sign; sdeg 10, ddeg 350 give 20. The
/// sign checks only change results for inputs outside 0 to 359.
/// </summary>
public int abs_deg_ofs_calc(int sdeg, int ddeg) {
	int		dd1, dd2;
	if (sdeg > ddeg) {
		dd1= sdeg - ddeg;
		dd2= (360-sdeg) + ddeg;
		if (dd1 < dd2) {
			if (dd1 < 0) return (-dd1);
			return dd1;
		}
		if (dd2 < 0) return -dd2;
		return dd2;
	}
	dd1= sdeg + (360 - ddeg);
	dd2= ddeg - sdeg;
	if (dd1 < dd2) {
		if (dd1 < 0) return (-dd1);
		return (dd1);
	}
	if (dd2 < 0) return -dd2;
	return dd2;
}
/// <summary>
/// Restarts calibration: with sensor_data_in 0 sys_katamui_sensor_ctrl returns at once, and once
/// sensor_data_in is nonzero again the 9999 marker and init_wait of 10 make it capture a new base.
/// </summary>
public void sys_katamuki_deg_init() {
	sensor_data_in= 0;
	_sys_katamuki.x= 9999f;
	_sys_katamuki.init_wait= 10;
}

/// <summary>
/// Returns 1 while the base capture is still counting down, 0 once init_wait reaches 0.
/// </summary>
public int sys_katamui_sensor_init_chk() {
	if (_sys_katamuki.init_wait > 0) {
		return 1;
	}
	return 0;
}


/// <summary>
/// Returns 1 only when degx is within 90 of 0 on either side, degy is at most KEY_DIR_31 or at
/// least 295, and degz lies from KEY_DIR_16 to 70 inclusive, using the 0 to 359 angles the calc
/// methods produce.
/// </summary>
public int chk_sensor_deg(int degx, int degy, int degz) {
	if ( (degx <= 90) || (degx >= 270) ) {
		if ( (degy <= KEY_DIR_31) || (degy >= 295) ) {
			if ( (degz >= KEY_DIR_16) && (degz <= 70) ){
				return 1;
			}
		}
	}
	return 0;
}


/// <summary>
/// Each call clears _katamuki_key and stops there without sensor data. While the 9999 marker or
/// init_wait is set it copies the current reading into _sys_katamuki and takes its angles as base,
/// now and nor values, counting init_wait down by one per call, so the last of those calls fixes
/// the base. After that each call compares the current angles with the base and sets direction bits
/// and powers.
/// </summary>
public void sys_katamui_sensor_ctrl() {
	short[]		degxyz= new short[3];
	
	_katamuki_key_work._katamuki_key= 0;
	
	if (sensor_data_in == 0) return;

	if ( (_sys_katamuki.x == 9999) || (_sys_katamuki.init_wait > 0) ) {
		// 初回時
		
		// 無駄だけどメモ
		_sys_katamuki = _sys_now_katamuki;
		// The base is taken from the reading just copied, so base and now angles start equal and
		// every offset starts at 0.
		sys_katamuki_deg_calc(_sys_katamuki, degxyz);
		_katamuki_key_work.base_degx = degxyz[0];
		_katamuki_key_work.base_degy= degxyz[1];
		_katamuki_key_work.base_degz= degxyz[2];
		
		sys_katamuki_deg_calc(_sys_now_katamuki, degxyz);
		_katamuki_key_work.now_degx= degxyz[0];
		_katamuki_key_work.now_degy= degxyz[1];
		_katamuki_key_work.now_degz= degxyz[2];
		_katamuki_key_work.mv_degx= _katamuki_key_work.now_degx;
		_katamuki_key_work.mv_degy= _katamuki_key_work.now_degy;
		_katamuki_key_work.mv_degz= _katamuki_key_work.now_degz;

		sys_katamuki_deg_calc2(_sys_now_katamuki, degxyz);
		_katamuki_key_work.nor_degx= degxyz[0];
		_katamuki_key_work.nor_degy= degxyz[1];
		_katamuki_key_work.nor_degz= degxyz[2];
		chk_sensor_deg(_katamuki_key_work.nor_degx, _katamuki_key_work.nor_degy, _katamuki_key_work.nor_degz);
	}
	// The countdown shares a call with the capture above, so with init_wait 10 the base is
	// captured on ten calls and direction checks begin on the eleventh, provided the reading's x
	// is not 9999.
	if (_sys_katamuki.init_wait > 0) {
		_sys_katamuki.init_wait--;
	}
	else if (_sys_katamuki.x != 9999) {
		// 方向
		sys_katamuki_deg_calc(_sys_now_katamuki, degxyz);
		_katamuki_key_work.now_degx= degxyz[0];
		_katamuki_key_work.now_degy= degxyz[1];
		_katamuki_key_work.now_degz= degxyz[2];
		
		int wofs, hofs, vofs;
		
		wofs = hofs = vofs = deg_ofs_calc(_katamuki_key_work.now_degx, _katamuki_key_work.base_degx);
		hofs = vofs = deg_ofs_calc(_katamuki_key_work.now_degy, _katamuki_key_work.base_degy);
		vofs = hofs = deg_ofs_calc(_katamuki_key_work.now_degz, _katamuki_key_work.base_degz);
		// Offsets become magnitudes here; the sign is read again from deg_ofs_calc wherever a
		// direction bit is chosen.
		if (wofs < 0) wofs *= -1;
		if (hofs < 0) hofs *= -1;
		if (vofs < 0) vofs *= -1;



		// In every branch below, bit 1 is set when deg_ofs_calc for z is negative and bit 8
		// otherwise.
		_katamuki_key_work._katamuki_key= 0;

		// ちょっと遊び・・・
		if (vofs >= _katamuki_key_work._key_asobiy) {
			if (hofs >= _katamuki_key_work._key_asobiy) {
				if (hofs < vofs) {
					// 上下
					if (deg_ofs_calc(_katamuki_key_work.now_degz, _katamuki_key_work.base_degz) < 0) {
						_katamuki_key_work._katamuki_key |= (long)1;
					}
					else {
						_katamuki_key_work._katamuki_key |= (long)8;
					}
				}
				else {
					// 左右
					if (deg_ofs_calc(_katamuki_key_work.now_degz, _katamuki_key_work.base_degz) < 0) {
						_katamuki_key_work._katamuki_key |= (long)1;
					}
					else {
						_katamuki_key_work._katamuki_key |= (long)8;
					}
				}
			}
			else {
				// 上下
				if (deg_ofs_calc(_katamuki_key_work.now_degz, _katamuki_key_work.base_degz) < 0) {
					_katamuki_key_work._katamuki_key |= (long)1;
				}
				else {
					_katamuki_key_work._katamuki_key |= (long)8;
				}
			}		
			// Written only once the dead zone is passed; below it the power keeps its previous
			// value.
			_katamuki_key_work._katamuki_power_up_down= (short)vofs;
		}
		else {
			if (hofs >= _katamuki_key_work._key_asobiy) {
				// 左右
				if (deg_ofs_calc(_katamuki_key_work.now_degz, _katamuki_key_work.base_degz) < 0) {
					_katamuki_key_work._katamuki_key |= (long)1;
				}
				else {
					_katamuki_key_work._katamuki_key |= (long)8;
				}
			}		
		}

		// The x dead zone grows by 20% when bit 1 or bit 8 is already set, so a sideways tilt
		// needs more angle while a vertical one is active: _key_asobix 10 becomes 12, and 7
		// becomes 8 because integer division drops the fraction.
		short asox=_katamuki_key_work._key_asobix;
		if ( (_katamuki_key_work._katamuki_key & 1L+8L) != 0) {
			asox = (short)((asox * 120) / 100);
		}

		// ちょっと遊び・・・
		if (wofs >= asox) {
			// Bit 128 for a negative x offset from base, bit 64 otherwise;
			// _katamuki_power_right_left keeps its last value while under the dead zone.
			if (deg_ofs_calc(_katamuki_key_work.now_degx, _katamuki_key_work.base_degx) < 0) {
				_katamuki_key_work._katamuki_key |= (long)128;
			}
			else {
				_katamuki_key_work._katamuki_key |= (long)64;
			}
			_katamuki_key_work._katamuki_power_right_left= (short)wofs;
		}
	}
	else {
		_katamuki_key_work._katamuki_key= 0;
	}
}


/// <summary>
/// Clears gameWork.msg on every call, then for an ON or ON|OFF event on a key from KEY_DIR_ANA_ALL
/// to KEY_DIR_ANA_ALL4 copies that key's latest touch point into shared_data's analog gauge arrays
/// at the key's offset from KEY_DIR_ANA_ALL; for example KEY_DIR_ANA_ALL + 2 writes index 2. Other
/// modes change nothing else.
/// </summary>
public void key_on_proc(int key_idx, int key_mode) {
	// game up
	int ii;
	int w = 0;
	
	gameWork.msg = string.Empty;
	ii= 0;
	switch (key_mode) {
			
		case SYS_KEY_BUTTON_ON:		// 256
			// Key ON
			// ANALOGスティック用
			if ( (key_idx >= KEY_DIR_ANA_ALL) && (key_idx <= KEY_DIR_ANA_ALL4) ) { 
				ii = 1;
				w = key_idx - KEY_DIR_ANA_ALL;
			}
			break;
		case SYS_KEY_BUTTON_OFF:	// 512
		case 1024:
			break;
		case (SYS_KEY_BUTTON_ON|SYS_KEY_BUTTON_OFF):	// 768
			// ANALOGスティック用
			if ( (key_idx >= KEY_DIR_ANA_ALL) && (key_idx <= KEY_DIR_ANA_ALL4) ) { 
				ii = 1;
				w = key_idx - KEY_DIR_ANA_ALL;
			}
			break;
	}


	
	if (ii != 0) {
		// ANALOG
		shared_data.analog_gage_x_w[w]= sys_button_set_move[ key_idx, 2, 0 ];
		shared_data.analog_gage_y_w[w]= sys_button_set_move[ key_idx, 2, 1 ];
	}
}

// メニュー
public void key_on_proc_menu(int key_idx, int key_mode) {
	// ここは使われない・・・
}


/// <summary>
/// Ends the analog-touch hold at once: mode 1 zeroes sys_ana_touch_on_time, so the same call clears
/// the flags and latched origin, and it skips the per-call touch counting.
/// </summary>
public void sys_touch_ana_off() {
	sys_touch_ana_ctrl(1);
}
/// <summary>
/// Returns 1 or 0 from the cooldown sys_touch_ana_off_time that sys_touch_ana_ctrl sets to 10 when
/// a touch stops; the cooldown value is left as it was.
/// </summary>
public int chk_sys_touch_ena() {
	int w;
	w= sys_touch_ana_off_time;
	sys_touch_ana_off_time= sys_touch_ana_off_time;
	if ( (sys_touch_ana_off_time < 2) || ( (w == sys_touch_ana_off_time) && (sys_touch_ana_off_time >= 2) ) ) {
		return 1;
	}
	return 0;
}
/// <summary>
/// mode nonzero forces the analog touch on: it latches the last touch point as origin when its x is
/// above 0, sets key_start_on_time 280 ms ahead and loads the 60-call hold. mode 0 reports a touch
/// for this call: during the cooldown it clears positions, otherwise it latches the origin once
/// sys_touch_ana_on_time is at least 1, clears the current point while that count is under 3 with
/// an origin latched, and copies current into old when it is 3 or more.
/// </summary>
public void sys_touch_ana_on(int mode = 0) {
	if (mode != 0) {
		// set mode
		if ( (last_key_pos_on_x) > 0 ) {
			sys_ana_touch_set_flg= 1;
			sys_ana_touch_set_x = last_key_pos_on_x;
			sys_ana_touch_set_y= last_key_pos_on_y;
			
			key_start_on_time= System.DateTime.Now;
			key_start_on_time= key_start_on_time.AddMilliseconds(280);
		}
		sys_touch_ana_on_call= 1;
		sys_ana_touch_on_flg= 1;
		sys_ana_touch_on_time= 60;
		sys_ana_touch_set_chk= 0;
	}
	else {
		// check mode
		// OFF中
		if (sys_touch_ana_off_time > 0) {
			// touch off
			--sys_touch_ana_off_time;
			// During the cooldown every reported touch is discarded and the touch count restarts
			// at 0.
			last_key_pos_on_x= 0;
			sys_ana_touch_set_x= 0;
			last_key_pos_on_y= 0;
			sys_ana_touch_set_y= 0;
			old_last_key_pos_on_x= 0;
			old_last_key_pos_on_y= 0;
			sys_ana_touch_set_flg= 0;
			sys_touch_ana_on_time= 0;
		}
		else {
			sys_touch_ana_on_call= 1;
			// sys_ana_touch_set_chk is reset on every report; only a nonzero value renews the
			// 60-call hold here.
			if (sys_ana_touch_set_chk != 0) {
				sys_ana_touch_on_flg= 1;
				sys_ana_touch_on_time= 60;
			}
			sys_ana_touch_set_chk= 0;
			if ( (sys_touch_ana_on_time >= 1) && (sys_ana_touch_set_flg == 0) && ( last_key_pos_on_x > 0 )) {
				// 有効！
				if (sys_ana_touch_set_flg == 0) {
					sys_ana_touch_set_flg= 1;
					sys_ana_touch_set_x = last_key_pos_on_x;
					sys_ana_touch_set_y= last_key_pos_on_y;
					
					key_start_on_time= System.DateTime.Now;
					key_start_on_time= key_start_on_time.AddMilliseconds(280);
				
				}
			}
			else if ( (sys_touch_ana_on_time < 3) && (sys_ana_touch_set_flg != 0) ) {
				// touch off
				last_key_pos_on_y= last_key_pos_on_x= 0;
				// With an origin latched but fewer than 3 counted calls, the current and old
				// points are cleared to 0 while the origin stays.
				old_last_key_pos_on_x= last_key_pos_on_x;
				old_last_key_pos_on_y= last_key_pos_on_y;
			}
			else if ( (sys_touch_ana_on_time >= 3) && (last_key_pos_on_x > 0) ) {
				old_last_key_pos_on_x= last_key_pos_on_x;
				old_last_key_pos_on_y= last_key_pos_on_y;
			}
		}
	}
}
/// <summary>
/// sys_touch_ana_on must have run since the previous mode 0 call for a touch to be counted. mode 0
/// raises the touch count, capped at 6, when a touch was reported, and otherwise starts the 10-call
/// cooldown if a touch had been counted and clears the points. Any mode then counts the 60-call
/// hold down and, at 0, clears the flags, origin and old points.
/// </summary>
public void sys_touch_ana_ctrl(int mode = 0) {
	
	if (mode == 0) {
		if (sys_touch_ana_on_call != 0) {
			// 時間を取っておく
			sys_touch_ana_on_time++;
			if (sys_touch_ana_on_time > 6) {
				sys_touch_ana_on_time= 6;
			}
			sys_touch_ana_on_call= 0;
		}
		else {
			
			// The cooldown starts only if a touch had been counted, so calls with no touch before
			// them do not restart it.
			if (sys_touch_ana_on_time > 0) {
				sys_touch_ana_off_time= 10;	// この時間はタッチがlastxに入ってこない
			}
			last_key_pos_on_x= last_key_pos_on_y= 0;
			old_last_key_pos_on_x= last_key_pos_on_x;
			old_last_key_pos_on_y= last_key_pos_on_y;
			sys_touch_ana_on_time= 0;
		}
	}

	if (mode != 0) {
		sys_ana_touch_on_time= 0;
	}
	// 無入力継続か
	if (sys_ana_touch_on_time > 0) {
		// Example: after a load of 60, the 60th call brings it to 0 and the 61st clears the
		// latched state.
		sys_ana_touch_on_time--;
	}
	else {
		sys_ana_touch_on_time= 0;
		sys_ana_touch_on_flg= 0;
		sys_ana_touch_set_flg= 0;
		sys_ana_touch_set_x= 0;
		sys_ana_touch_set_y= 0;
		old_last_key_pos_on_x= 0;
		old_last_key_pos_on_y= 0;
	}
}
/// <summary>
/// Calls key_on_proc_ana with sys_ana_touch_on_flg forced to 1 and puts the previous value back
/// afterwards, so only that call sees the forced flag.
/// </summary>
public void key_on_proc_ana_d(int key_idx, int key_mode) {
	// game up
	// チュートリアルの方向転換処理
	int w;
	w= sys_ana_touch_on_flg;
	sys_ana_touch_on_flg= 1;
	
	key_on_proc_ana(key_idx, key_mode);
	
	sys_ana_touch_on_flg= w;
	
}


}
