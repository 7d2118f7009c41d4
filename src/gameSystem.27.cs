/*
 * Script-driven character movement, map event messages, pending character creation and warps, and
 * message text clean-up. chr_mov_ctrl runs a small state machine kept in app.chr_mov_flg: 0
 * initialises, 2 reads script bytes, and 1 means a step is being walked. While a step is walked,
 * chr_mov_code_get hands control back to reading by setting the state to 2 again. Event flags are
 * set only for numbers that pass a range check and a cancel list. The string helpers split T( and
 * %...% commands out of message text, appending into caller-supplied builders or free top_msg
 * slots.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;    //UI

public partial class gameSystem : MonoBehaviour {

	#region	制作
	//	キャラ備制作テーブル				1:いす   2:たて   3:１セル
	//						                      (FNC)          (FNC)           (00)           (00)               玉座の間   玉座の間
	// Rows 0-2 (script ops 6-8: make characters, event type, message): the fixed size of a record
	// and the scr_action_chk mode (1 records every block, 0 returns the first hit).
	int[] tbl_make_base = {	   16,      2,      3,  22565,  63200, 335168, 315700, 355130, 324840, 333120, 339073, 104448,  98560};
	/// <summary>
	/// mes_chr_make_chk reads index 0 of this table and of tbl_make_base, passing them to
	/// scr_action_chk as mode and record size.
	/// </summary>
	int[] tbl_make_makFlg = {       1,      0,      0,     16,     17,     20,     21,     22,     23,     24,     25,     26,     27};
	#endregion

	/// <summary>
	/// Event numbers that flg_eve_sys_set must not turn into flags; flg_eve_sys_set_chk searches it
	/// linearly.
	/// </summary>
	short[] flg_eve_sys_set_cancel_tbl = { 9, 12, 13, 15, 16, 17, 18, 20, 21, 22, 23, 24, 25, 32, 33, 34, 35, 36, 37, 38, 39, 40, 41, 43, 44, 48, 49,
											 53, 56, 57, 58, 59, 60, 61, 62, 63, 64, 65, 66, 67, 69, 75, 78, 79, 83, 85, 90, 91, 94, 95, 104, 106,
											 110, 111, 115, 120, 123, 127, 136, 137, 139, 140, 142, 143, 144, 145, 148, 152, 153, 154, 155, 157,
											 160, 162, 163, 164, 165, 168, 171, 176, 180, 181, 183, 185, 190, 191, 194, 197, 210, 213, 215, 216,
											 219, 231, 232, 233, 234, 236, 237, 238, 240, 243, 245, 246, 247, 248, 249, 250, 253, 256, 257, 258,
											 259, 261, 262, 263, 264, 266, 267, 268, 269, 270, 271, 273, 276, 278, 279, 280, 286, 287, 288, 289,
											 291, 294, 295, 296, 297, 298, 301, 302, 303, 305, 306, 307, 308, 309, 310, 311, 312, 313, 316, 319,
											 323, 324, 325, 326 };

	//------------------------------------------------------------------
	/// <summary>
	/// 	キャラ移動制御
	/// 	@param  app     :GameLibクラス 
	/// 	@param  idx :　元データアドレス
	/// 	@retval 	bool	true:終了	false:継続
    /// </summary>
	bool chr_mov_ctrl( GameLib app, int idx ){
		// Becomes true only when code 0x80 is read and the selected character already stands on
		// its object position.
		bool end			= false;;
		// State 0 starts a run. It selects the player, sets a speed of one cell divided by
		// cel_move_cnt per frame and a distance of one cell, and marks the player with bit
		// 0x040000.
		if( app.chr_mov_flg == 0 ){
        	app.chr_mov_ply = 0;
        	app.chr_mov_idx = 0;
        	app.chr_mov_flg = 2;
        	app.chr_mov_num = (sbyte)(app.plyIdx);
        	app.chr_mov_spd = (sbyte)((short)(USER_KEY_BUTTON_MAX / cel_move_cnt));
        	app.chr_mov_dis = (sbyte)((short)(USER_KEY_BUTTON_MAX));
        	app.gchr_flg[app.chr_mov_num] |= 0x040000;
        	// A target of -1 means no fixed destination; chr_mov_code_get then ends the step as
        	// soon as it is polled.
        	app.chr_mov_y = app.chr_mov_x = (short)(-1);
		}
		// Bytes are read until one starts a step or stops reading. Codes 0x81 to 0x83 only change
		// settings and loop on to the next byte.
		if( app.chr_mov_flg == 2 ){
			bool flag = true;
			while( flag ){
				// Bytes 0x80 and above become negative as sbyte, which is why the cases are
				// written as unchecked sbyte values.
				sbyte code = (sbyte)get_byte_code( app, idx + app.chr_mov_idx );
				switch((short)code){
				case unchecked((sbyte)0x80):	///	終了
					// If the character is not yet on its object position, the index is not
					// advanced. The next call reads 0x80 again, so the script waits until the
					// position matches.
					if( app.gchr_x[app.chr_mov_num] == app.gchr_object_x[app.chr_mov_num] && app.gchr_y[app.chr_mov_num] == app.gchr_object_y[app.chr_mov_num] ){
						if( app.chr_mov_ply != 0 ){
							app.player_walk_end_flg = ( byte )7;
						}
						// Clears the control bit and both display bits, releasing the character.
						app.gchr_flg[app.chr_mov_num] &= ~0x0400c0;
						app.chr_mov_flg = 0;
						end = true;
					} else {
						app.map_rewrite_flg = 1;
					}
					flag = false;
					continue;
				case unchecked((sbyte)0x81):	///	キャラクター設定
					app.gchr_flg[app.chr_mov_num] &= ~0x0400c0;
					app.chr_mov_idx++;
					// Code 0x81 takes two bytes: the code and the index of the next character to
					// control.
					app.chr_mov_num = (sbyte)(get_byte_code( app, idx + app.chr_mov_idx ));
					app.gchr_flg[app.chr_mov_num] |= 0x040000;
					app.chr_mov_idx++;
					continue;
				case unchecked((sbyte)0x82):	///	表示
					app.gchr_flg[app.chr_mov_num] |= 0x00c0;
					app.chr_mov_idx++;
					continue;
				case unchecked((sbyte)0x83):	///	非表示
					app.gchr_flg[app.chr_mov_num] &= (short)~0x00c0;
					app.chr_mov_idx++;
					continue;
				case unchecked((sbyte)0x85):	///	乗る
					// A ride step is one cell long and sets chr_mov_ply, so the player's walk-end
					// handling also runs for it. The target depends on scr_hensu[3].
					if( app.scr_hensu[3] == KEY_DIR_13 ){
						app.gchr_muki[1] = app.scr_flg[KEY_DIR_25] = app.gchr_muki[app.chr_mov_num];
						world_ride_pos_set( app, 0, 2, app.scr_flg[KEY_DIR_25]);
					} else if( app.scr_hensu[3] == KEY_DIR_27 ){
						app.gchr_muki[app.chr_mov_num] = 2;
						if( (app.sys_save[KEY_DIR_10] & KEY_DIR_1) != 0 ){
							app.chr_mov_spd = (sbyte)((USER_KEY_BUTTON_MAX / cel_move_cnt) * 2);
						}
						app.ply_old_x = app.gchr_x[app.plyIdx];
						app.ply_old_y = app.gchr_y[app.plyIdx];
					} else {
						int num = 1;
						if( app.gchr_move_muki[app.chr_mov_num] != app.gchr_muki[app.chr_mov_num] ){
							// When the move direction differs from the facing, the facing is
							// recomputed from the player toward character 1.
							app.gchr_muki[app.chr_mov_num] = move_muki_get(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_x[num], app.gchr_y[num]);
						}
						app.chr_mov_x = app.gchr_object_x[num];
						app.chr_mov_y = app.gchr_object_y[num];
					}
					app.chr_mov_dis = (short)(USER_KEY_BUTTON_MAX);
					app.chr_mov_cod = app.gchr_muki[app.chr_mov_num];
	                app.map_rewrite_flg = 1;
					app.chr_mov_ply = 1;
					app.chr_mov_flg = 1;
					app.chr_mov_idx++;
					flag = false;
					continue;
				case unchecked((sbyte)0x86):	///	放す
				case unchecked((sbyte)0x87):
				case unchecked((sbyte)0x88):
	                // In the KEY_DIR_15 and KEY_DIR_26 modes, 0x88 sets no position. The other
	                // codes face their rider and call world_ride_pos_set.
	                if( app.scr_hensu[3] == KEY_DIR_15 || app.scr_hensu[3] == KEY_DIR_26 ){
						if( code == unchecked((sbyte)0x88) ){
						} else if( app.scr_hensu[3] == KEY_DIR_26 ){
							app.gchr_muki[999] = app.scr_flg[KEY_DIR_17] = app.gchr_muki[app.chr_mov_num];
							world_ride_pos_set( app, 2, 2, app.scr_flg[KEY_DIR_17]);
						} else {
							app.gchr_muki[2] = app.scr_flg[KEY_DIR_26] = app.gchr_muki[app.chr_mov_num];
							world_ride_pos_set( app, 1, 2, app.scr_flg[KEY_DIR_26]);
						}
					} else if( code == unchecked((sbyte)0x88) ){
						app.chr_mov_x = app.gchr_object_x[app.plyIdx];
						app.chr_mov_y = app.gchr_object_y[app.plyIdx];
					} else {
						// talk_chk gives the index of the character whose object position becomes
						// the target.
						int num = talk_chk( app, app.plyIdx, app.gchr_x[app.chr_mov_num], app.gchr_y[app.chr_mov_num], app.gchr_move_muki[app.chr_mov_num], SYS_KEY_BUTTON_ON );
						if( app.gchr_move_muki[app.chr_mov_num] != app.gchr_muki[app.chr_mov_num] ){
							app.gchr_muki[app.chr_mov_num] = move_muki_get(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_x[num], app.gchr_y[num]);
						}
						app.chr_mov_x = app.gchr_object_x[num];
						app.chr_mov_y = app.gchr_object_y[num];
					}
					app.chr_mov_dis = (short)(USER_KEY_BUTTON_MAX);
					app.chr_mov_cod = app.gchr_muki[app.chr_mov_num];
	                app.map_rewrite_flg = 1;
					app.chr_mov_ply = 1;
					app.chr_mov_flg = 1;
					app.chr_mov_idx++;
					flag = false;
					continue;
				// The distance is measured to the edge of the visible screen, rounded up to whole
				// cells. For example, with a 16-pixel cell, width 240, scr_x 0 and character x
				// 224, right gives 0 + 15*16 - 224 = 16.
				case unchecked((sbyte)0x84):	///	隣の画面に移動
					app.scr_flg[KEY_DIR_SC_DN] = 1;
					app.view_x = app.view_object_x = app.scr_x;
					app.view_y = app.view_object_y = app.scr_y;
					app.chr_mov_spd = (sbyte)((USER_KEY_BUTTON_MAX / cel_move_cnt) * 2);
					switch( app.chr_mov_cod ){
					case 0:		///	右
						app.chr_mov_dis = (short)(app.scr_x + ((screen_width + USER_KEY_BUTTON_MAX - 1) / USER_KEY_BUTTON_MAX) * USER_KEY_BUTTON_MAX - app.gchr_x[app.chr_mov_num]);
						break;
					case 1:		///	上
						app.chr_mov_dis = (short)(app.gchr_y[app.chr_mov_num] - app.scr_y + USER_KEY_BUTTON_MAX);
						break;
					case 2:		///	左
						app.chr_mov_dis = (short)(app.gchr_x[app.chr_mov_num] - app.scr_x + USER_KEY_BUTTON_MAX);
						break;
					case 3:
						app.chr_mov_dis = (short)(app.scr_y + ((screen_height + USER_KEY_BUTTON_MAX - 1)  / USER_KEY_BUTTON_MAX) * USER_KEY_BUTTON_MAX - app.gchr_y[app.chr_mov_num]);
						break;
					}
					// Replacing the code with the current direction keeps the common step code
					// below moving the same way.
					code = (sbyte)(app.chr_mov_cod);
					break;
				default:
					break;
				}
				///
				app.map_rewrite_flg = 1;
				// Any other byte is a direction (0 right, 1 up, 2 left). It starts a step in state
				// 1 and the index moves past the byte.
				if( app.chr_mov_num == app.plyIdx ){
					app.chr_mov_ply = 1;
				}
				app.chr_mov_cod = code;
				app.chr_mov_flg = 1;
				app.chr_mov_idx++;
				flag = false;
			}
		}
		return end;
	}
	//
	//　移動コード獲得
	bool chr_mov_code_get(GameLib app, int num ){
		bool mov_end = false;
		// Returns true while character num is the one walking a step. It switches to reading
		// (state 2) once the target is -1 or reached, but still returns true for that call.
		if( app.chr_mov_flg == 1 && app.chr_mov_num == num ){
			if( app.chr_mov_x == (-1) || app.chr_mov_y == (-1) || ( app.chr_mov_x == app.gchr_x[num] && app.chr_mov_y == app.gchr_y[num] )){
				app.chr_mov_flg = 2;
			}
			mov_end = true;
		}
		return mov_end;
	}

    //-----------------------------------------------------------
    ///---------------------------
    ///	event check
    /// @param	: GameLib	app
    /// @retval	: bool		true：発見
    ///---------------------------
    bool eve_msg_go_chk( GameLib app ){
	    // chk_event is asked for a mode-4 event. The result, 9999 meaning none, is kept both in
	    // map_msg_eve and scr_hensu[275].
	    app.map_msg_eve = app.scr_hensu[275] = chk_event( app, 4, app.scr_hensu[299]);
	    if( eve_msg_go_chk_sub( app, app.scr_hensu[275] )){
	    	return true;
	    }
	    return false;
	}
    //---------------------------
    ///	メッセージ実行判定
    ///---------------------------
    bool eve_msg_go_chk_sub( GameLib app, short ev_num){
	    int key;
	    // A message key is 10000 plus the event number, so event 12 looks up key 10012.
	    // scr_hensu[278] gets the key when a message exists and 9999 otherwise.
	    if(ev_num != 9999){
		    key = map_eve_msg_key_get(app, ev_num);
		    if(chk_scr_msg(app, app.scr_hensu[306], key) != -1){
			    app.scr_hensu[278]  = (short)key;
		       	scr_msg_clr(app);
			    return true;
		    }
	    }
	    app.scr_hensu[278]  = 9999;
	    return false;
	}

    //---------------------------
    ///	マップイベントメッセージキー
    ///---------------------------
    int map_eve_msg_key_get( GameLib app, int ev_num ){
	    int hash = 10000 + ev_num;
	    return hash;
	}
	//
	//----------------------------------------------
	///	キャラ制作のチェック
	///----------------------------------------------
	void	mes_chr_make_chk( GameLib app ){
		// Runs once for each time chrMakChk is set, whether or not scr_action_chk finds a block.
		// It waits while scr_hensu[1] is 0.
		if( app.chrMakChk == true && app.scr_hensu[1] != 0 ){
			if( scr_action_chk( app, app.scr_hensu[1], tbl_make_base[0], tbl_make_makFlg[0] ) >= 0 ){
				char_make_ctrl( app );
			}
			app.chrMakChk = false;
		}
	}
	
	//----------------------------------------------
	///	ワープチェック
	///----------------------------------------------
	void mes_worp_chk( GameLib app ){
		if( app.mes_worp_flg != 0 ){
			// When the warp target is this map, or map 207, and scr_flg[1600] is 0, the character
			// is moved in place. Otherwise a map change is set up through scr_hensu[260] and
			// scr_hensu[6].
			if( (app.worpMap == 207 || app.worpMap == app.mapNum) && app.scr_flg[1600] == 0 ){		//	rco1逆フィールド用
				chara_worp( app, (short)app.worpPosX, (short)app.worpPosY, app.worpMuki );
				if( app.scr_flg[KEY_DIR_ANA_ALL4] == 2 ){
					efe_set( app, 11, 4, 9998, 9998, 0 );
					app.scr_flg[KEY_DIR_ANA_ALL4]	= 0;
				}
				//	ワープ先のBGM
				if( app.scr_hensu[89] != -1 ){
					map_bgm_req_set(app);
				}
			} else {
				//	メッセージ後、ワープ移動を行う
				set_map_pos( app, app.scr_hensu[260] );
				app.scr_hensu[6] = 6;
				if( app.scr_flg[71] == 0 ){
					app.map_name_cancel = 1;
				}
				// Setting both backups to -1 forces the map-name and bit values to be taken again
				// after the change.
				app.worp_name_bk = (short)-1;
				app.worp_bit_bk = (short)-1;
			}
			// Clearing the flag on both paths makes each request warp only once.
			app.mes_worp_flg = 0;
		}
	}
	
	
	
	//	フラグセット(より適用範囲を狭めたもの)
	private bool flg_eve_sys_set_chk(GameLib app, int eve){
		bool	ret = true;
		// Only events 0 to 169 that are not in the cancel table pass.
		if( eve >= 0 && eve < 170 ){
			int		i, c;
			c = flg_eve_sys_set_cancel_tbl.Length;
			for( i = 0 ; i < c ; i++ ){
				if( eve == flg_eve_sys_set_cancel_tbl[i] ){
					ret = false;
					break;
				}
			}
		} else {
			ret = false;
		}
		return ret;
	}
	//
	private void flg_eve_sys_set(GameLib app, int eve){
		if( flg_eve_sys_set_chk( app, eve ) == true ){
			// Event 10 sets scr_flg[240]. Event 9 is in the cancel table and sets nothing.
			app.scr_flg[ 230 + eve ] = 1;
		}
	}
	
	
	//---------------------
	//---	文字スピード変更
	//---------------------
	private void txt_spd_chg(GameLib app){
		// Values other than 0 and 1 leave scr_msg_cnt_add unchanged.
		if(app.sys_save[6] == 1){	///	ノーマル（遅い）
	        app.scr_msg_cnt_add = 10;
		} else if(app.sys_save[6] == 0){
	        app.scr_msg_cnt_add = 5;
	    }
	}
    //----------------------------------------------------
    private int get_top_msg_idx(GameLib app ){
	    int i;
		int	ret = -1;
	    // Returns the first of KEY_DIR_16 slots whose first entry is 9999, or -1 when all are in
	    // use.
	    for( i = 0 ; i < KEY_DIR_16 ; i++ ){
		    if( app.top_msg_tbl[i][0] == 9999 ){
		    	ret = i;
		    	break;
		    }
	    }
	    return ret;
	}
	// 
    //----------------------------------------------------
    private int get_top_msg_idx2(GameLib app ){
	    int i;
		int	ret = -1;
	    for( i = 0 ; i < KEY_DIR_16 ; i++ ){
		    // A slot counts as free when its string is empty.
		    if( app.top_msg[i].Length <= 0 ){
		    	ret = i;
		    	break;
		    }
	    }
	    return ret;
	}
    //----------------------------------------------------
	//---	:Tコマンドを削除する メッセージは[]だけに
	//----------------------------------------------------
	private void del_msg_com( GameLib app, string msg ){
		int i, n, j, k;
		string	test = msg;
		k = msg.Length;	//	文字列長さ
		// Looks for the first "T(". If there is none, i ends at k and nothing is stored.
		for( i = 0 ; i < k ; i++ ){
			if( test[i] == 'T' && i + 1 < k && test[i+1] == '(' ){
		        break;
		    }
		}
		n = 0;
		for( ; i < k ; i++ ){
            // n stops after the first ')' following "T(". For "abcT(3)xyz", "xyz" goes into the
            // first free top_msg slot. A ')' at the end stores an empty string, which leaves the
            // slot still counted as free.
            if(n == 0 && test[i] == ')' ){
                if( i < k ){
                    j = get_top_msg_idx2( app );
                    if( j >= 0 ){
                        app.top_msg[j] = msg.Substring(i+1);
					}
				}
                n = 1;
			}
		}
	}
        
	//---------------------
	private void del_msg_str( GameLib app, StringBuilder ret_msg, string msg ){
        // Keeps text up to and including the first ')' after "%T", so "Hi%T(2)rest" appends
        // "Hi%T(2)". Without a ')', only the text before "%T" is kept; without "%T", all of it is
        // kept. It appends and never clears ret_msg.
        int i = msg.IndexOf("%T");
        if(i >= 0){
            int j = msg.IndexOf(")", i);
            if(j >= 0){
                ret_msg.Append(msg.Substring(0, j+1));
            } else {
                ret_msg.Append(msg.Substring(0, i));
            }
        } else {
        	ret_msg.Append( msg );
        }
	}

  //---------------------------------
	private void del_com_str( GameLib app, StringBuilder ret_msg, StringBuilder ret_msg2, string msg) {
    int i;
		 
    // ret_msg gets the text with %...% sections removed. ret_msg2 keeps the opening % and the
    // section but drops the closing %. "a%b%c" gives "ac" and "a%bc". After an unclosed %, the
    // rest goes only to ret_msg2.
    for(i = 0;i < msg.Length;i++){
      if(msg[i] == '%'){
        ret_msg2.Append(msg.Substring( i, 1));
        for(i++; i < msg.Length ; i++){
          if(msg[i] == '%'){
            break;
          }
          ret_msg2.Append(msg.Substring( i, 1));
        }
      } else {
        ret_msg.Append(msg.Substring( i, 1));
        ret_msg2.Append(msg.Substring( i, 1));
      }
    }
 
	}
}
