/*
 * Runs a battle from start to finish. pha_btl_ini3 sets up the opening: the party slides in, the
 * opening voice plays, the camera and lights reset, memory is freed and battle BGM is chosen from
 * the boss table. pha_btl runs one battle frame and then draws the map, characters, combo and
 * damage counters, and camera flashes. pha_btl_end_ini and pha_btl_end close the battle: they
 * clamp party values, destroy enemy effect objects, restore party order and pick the next phase.
 * pha_btl_game_over draws the game over screen with its continue, retry and quit confirmation.
 * Nearly all state lives on app, mostly in scr_hensu slots; scr_hensu[317] holds the battle
 * number.
 */
using System;
using UnityEngine;

public partial class gameSystem  {

	/// <summary>
	/// カメラフラッシュ
	/// </summary>
	public bool    [] cam_flush_flg = new bool[3];
	/// <summary>
	/// Flashes still to draw in each of the three slots; pha_btl lowers it each time it draws one
	/// and clears the slot's flag when it reaches zero.
	/// </summary>
	public byte    [] cam_flush_num = new byte[3];
	/// <summary>
	/// Per-slot frame counter; a fill is drawn only when it is a multiple of 4. With num=2 and
	/// tim=0, frame 0 draws (num becomes 1), frames 1 to 3 skip, and tim=4 draws and ends the
	/// flash.
	/// </summary>
	public byte    [] cam_flush_tim = new byte[3];
	/// <summary>
	/// Flash colour per slot; pha_btl scales each 0..1 component by 255 and packs them as 0xRRGGBB.
	/// </summary>
	public Color   [] cam_flush_col = new Color[3];

	///////////// マルチ情報 ///////////////////
	/// <summary>
	/// 戦闘ＢＧＭとボス戦闘番号テーブル
	/// bosu_btoru.csvの列幅大きくなったら変更すること
	/// </summary>
	private short [,]btl_bgm_bos_tbl = new short[gameSystem.BOSU_MAX,2] {
		{gameSystem.BOSU_0_LIST,3},
		{gameSystem.BOSU_1_LIST,4},
		{gameSystem.BOSU_2_LIST,5},
		{gameSystem.BOSU_3_LIST,6},
		{gameSystem.BOSU_4_LIST,171},
		{gameSystem.BOSU_5_LIST,118},
		{gameSystem.BOSU_6_LIST,102},
		{gameSystem.BOSU_7_LIST,110},
		{gameSystem.BOSU_8_LIST,144},
		{gameSystem.BOSU_9_LIST,144},
		{gameSystem.BOSU_10_LIST,144},
		{gameSystem.BOSU_11_LIST,27},
		{gameSystem.BOSU_12_LIST,144},
	};

	private short []ana_boss_btl_no_tbl = new short[]{
		100,
	};
	
	//勝利後での最終入力確認タイマー
	private static int btl_end_key_wait = 0;

	//####################################################①バトルの初期化１, pha_btl_ini3
	private void pha_btl_ini3(gameSystem.GameLib app) {

		// The next phase is written first, so it is already chosen when the rest of this setup
		// runs.
		app.gamPha = KEY_DIR_20;

		// Only non-shortcut battles get the slide-in; the loop covers btl_chr_max, but only the
		// first btl_ply_max entries (the party) act.
		if ( app.btl_short_cut_num < KEY_DIR_2 ) {
			app.btl_start_mov_wait = 8;
			int i;
			for ( i = 0; i < app.btl_chr_max; i++ ) {
				if ( i < app.btl_ply_max ) {
					if ( GSYS.cobj_data_obj[app.scr_hensu[269 + i]] != null ) {
						// The object is moved 1 unit along -x, and a move request returns it to
						// pos, so each member slides back into place.
						Vector3 pos = GSYS.cobj_data_obj[app.scr_hensu[269 + i]].transform.position;
						GSYS.cobj_data_obj[app.scr_hensu[269 + i]].transform.position = new Vector3( pos.x-1f, pos.y, pos.z );
						
						// pos is read before the shift, so the request's target is the original
						// position.
						btl_chr_trans_req_set( app, i, pos, 20f, app.btl_start_mov_wait, 0);
					
					}
				}
			}
		}
		else {		//ショートカットでのバトル
			// Shortcut battles start with no slide-in wait.
			app.btl_start_mov_wait = 0;
		}
		
		//リトライじゃない＆戦闘開始アナウンス
		if ( app.btl_retry_flg == 0 ) {
			// The opening voice for this battle number plays only on the first attempt, not on a
			// retry.
			btl_voi_data_set( app, (int)app.scr_hensu[317] );
		}
		//ふいうち効果音フラグ
		app.btl_in_voi_req_flg = false;
		if ( app.fuiuchi_flg)
			app.btl_in_voi_req_flg = true;
		
		app.btl_gcam_type = -1;

		app._up = new Vector3( 0, 1, 0 );
		
		set_3d_camera( app, 0, 0, 0, 0);
		
		app.btl_start_mov = true;
		

		
		app.gcam_angle = 6f;
		
		app.gcam_angle_add = -0.01f;
		
			//移動フラグ off
		app.chr_move_flg = false;
		
		app.kp_ye_cam = new Vector3( 0,0,0);
		
		player_move_flg = 0;
		
		GSYS.btl_release_tex_flg2 = false;
		
		btl_chr_icade_reset( app );	
		
		// The second Collect frees objects whose finalizers ran during WaitForPendingFinalizers.
		GC.Collect();
		GC.WaitForPendingFinalizers();
		GC.Collect();

		draw_now_loading( app, app.sysTim, icade_col_par_get() );
		
		GSYS.res_unload_req_flg = 1;

		// Saves the current BGM number before the battle track replaces it.
		app.bk_bgm2 = shared_data.bgm_no;

		// Linear search of column 0 for the battle number. BOSU_1_LIST gives track 4; a number not
		// in the table falls through to the default track 1.
		int max = btl_bgm_bos_tbl.GetLength(0);
		int i2;
		for (i2 = 0;i2 < max; i2++) {
			if (btl_bgm_bos_tbl[i2,0] == app.scr_hensu[317]) {
				break;
			}
		}
		if (i2 < max) {
			bgm_req( app, btl_bgm_bos_tbl[i2,1], 0, 0 ); //通常戦闘ＢＧＭ
			app.keep_bgm_no = (sbyte) btl_bgm_bos_tbl[i2,1];
		} else {
			bgm_req( app, 1, 0, 0 ); //通常戦闘ＢＧＭ
			app.keep_bgm_no = 1;
		}
		
		
		
		app.now_loading_type = 0;
		
	}

	//####################################################②戦闘メイン, pha_btl
	private void pha_btl( gameSystem.GameLib app ) {
	
		snd_on_off_chk( app );	//消音

		app.cptDrw |= 2;
		
		int t;
		// Battle logic runs only when no dialog is open and either the KEY_DIR_SC_UP bit of
		// btl_moji_flg is clear or a retry is in progress. The while loop calls btl_main exactly
		// once.
		if ( app.dialogFlg == 0 && ( ( app.btl_moji_flg & KEY_DIR_SC_UP ) == 0 || app.btl_retry_flg != 0 ) ) {
			srnd( app );
			t = 0;
			while ( t != 1 ) {
			   btl_main( app );
			   t++;
			}
		}
		// A load started inside btl_main ends the frame here, after the flag is cleared, and skips
		// all drawing.
		if ( app.game_load_flg != 0 ) {
			app.game_load_flg = 0;
			return;
		}
		else if ( app.gamPha != KEY_DIR_ASTER ) {
			// Map brightness in percent, passed to both btl_map_draw calls; 100 is full
			// brightness.
			int a = 100;
			
			ran_critical_flash_chk( app );
			Color req_col = new Color();
			
			// When the button-off bit is set and no attack wait is pending, a translucent white
			// full-screen fill replaces the map. Clearing the bit makes this last one frame, and
			// req_col2 is written back to its value from before the fill.
			if( ( app.other_flg & SYS_KEY_BUTTON_OFF ) != 0 && app.atk_btl_wait == 0) {
				//専用カラーによるリフレインの防止
				req_col = req_col2;
				req_flush( 1 );
				g2d_req_init( 1f );
				setColor( 0xFFFFFF );
				fillRect_half( -screen_ofx, -screen_ofy, screen_width, 960 + ( screen_ofy << 1), 70 );
				req_col2 = req_col;
				app.other_flg &= ~SYS_KEY_BUTTON_OFF;
				draw3d_start( 0, 0, 640, 960 );
				draw3d_camera2( _cam, _rot, app._up, field_of_view );
			} else {
				req_flush( 1 );
				g2d_req_init( 1f );
				app.chr_move_flg = false;
				float tmpF = 1;
				if ( app.skl_effect_on ) {
					// Darkens while ambient_light_chg_tim counts down: at 10, a=100; at 0, tmpF is
					// about 0.3, so a is about 30. The dimming holds while the timer stays at 0.
					tmpF = 1f - ((10 - app.ambient_light_chg_tim) * 0.07f); //やみのとばり維新の記しのときの画面をちょっと暗めにする
					a = (int)(tmpF * 100f);
					if ( app.ambient_light_chg_tim != 0 ) {
						app.ambient_light_chg_tim--;
					}
				}
				else {
					if ( app.ambient_light_chg_tim != 0 ) { //3dラインブレードしたときの制御
						// The reverse fade: at 10, a is about 30 and rises by 7 per frame; once
						// the timer is 0, a stays at 100.
						float tmpF2 = 0.3f + (10 - app.ambient_light_chg_tim) * 0.07f;
						a = (int)(tmpF2 * 100f);
						app.ambient_light_chg_tim--;
					}
				}
				// The map is drawn twice, with last argument 0 here and 1 after btl_char_disp, so
				// its layers fall on both sides of the characters.
				btl_map_draw( app, 0, a, 0);
				draw3d_start( 0, 0, 640, 960 );
				draw3d_camera2( _cam, _rot, app._up, field_of_view );
			}
			app.chr_move_flg = false;
			// Queued per-character color, alpha, move, rotate and scale requests are applied here,
			// before animation and texture checks and drawing.
			btl_chr_color_req_chk( app );
			btl_chr_alpha_req_chk( app );
			btl_chr_trans_req_chk( app );
			btl_chr_rotate_req_chk( app );
			btl_chr_scale_req_chk( app );
			btl_chr_scale_req_chk2( app );
			
			obj_ani_end_set_chk( app );
			
			btl_obj_animation_chk( app );
			btl_ply_tex_chk( app );
			btl_emy_tex_chk( app );
			
			btl_char_disp( app );
			
			btl_map_draw( app, 0, a, 1 );
			
			// The window is 54 high when both combo and total damage show, and KEY_DIR_18 high
			// when only one does.
			if ( app.skl_combo_draw_num > 1 && app.btl_total_dam2 > 1L ) {
				window_draw( app, 406, 124 - screen_ofy, 234, 54, 8, 0, 100);
			}else if ( app.skl_combo_draw_num > 1 || app.btl_total_dam2 > 1L ) {
				window_draw( app, 406, 124 - screen_ofy, 234, KEY_DIR_18, 8, 0, 100);
			}
			if ( app.skl_combo_draw_num > 1 ) {
				string str2 = get_str_large_num( app, (int)app.skl_combo_draw_num, 1);
				int y = -screen_ofy;
				// The hit count moves down 22 px when the total damage line takes the top row at y
				// 130.
				if ( app.btl_total_dam2 > 1L ) {
					y += 22;
				}
				__setColor( app, 0xFFFFFF );
				//日本語
				if (japan) {
					set_font_type2( KEY_DIR_6 );
					draw_kazu_ptn( app, app.skl_combo_draw_num, 1, 568, 130 + y, 0, 0, 0, 0xFFFFFF);
					drawString_sub( app, "ＨＩＴ", 584, 130 + y, 0, 17);
				}
				//英語
				else {		
					set_font_type2( KEY_DIR_6 );
					draw_kazu_ptn( app, app.skl_combo_draw_num, 1, 548, 130 + y, 0, 0, 0, 0xFFFFFF);
					drawString_sub( app, " hits!", 564, 130 + y, 0, 15);
				}
				set_font_type2( KEY_DIR_6 );
			}
			if ( app.btl_total_dam2 > 1L ) {
				int y;
				string str, str2;
				//日本語
				if (japan) {
					str = "総ダメージ";
					str2 = get_str_large_numL( app, app.btl_total_dam2, 1 );
				}
				else {
					str = "Total damage: ";
					str2 = get_str_large_numL( app, app.btl_total_dam2, 1 );
				}
				
				set_font_type2( KEY_DIR_6 );
				y = -screen_ofy;
				__setColor( app, 0xFFFFFF );
				_drawString( str, 414, 130 + y );
				draw_kazu_ptn( app, app.btl_total_dam2, 1, 620, 130 + y, 0, 0, 0, 0xFFFFFF);
				
			}
			
			int k;
			// Each active flash slot fills the whole screen on every fourth frame until its count
			// runs out.
			for ( k = 0; k < 3; k++ ) {
				if( cam_flush_flg[k] ) {
				    	if( (cam_flush_tim[k] % 4) == 0 ) {
						__setColor( app, ((((int)(cam_flush_col[k].r * 255f)) << 16) | 
								(((int)(cam_flush_col[k].g * 255f)) << 8)  | 
								((int)(cam_flush_col[k].b * 255f))  ));
				
						_fillRect( -screen_ofx, -screen_ofy, screen_width, screen_height );
						cam_flush_num[k]--;
					}
				    	if( cam_flush_num[k]!=0 ) {
						cam_flush_tim[k]++;
					} else {
						cam_flush_flg[k] = false;
	    				}
				}
   			}
			efe_control();
			dam_draw( app );
			
			// The shown combo count catches up to skl_combo_draw_num_sub by up to 2 per frame;
			// target 7 from 2 shows 4, 6, 7. Mission check 3 runs on each frame the count rises.
			if ( app.skl_combo_draw_num_sub > app.skl_combo_draw_num ) {
				app.skl_combo_draw_num++;
				if ( app.skl_combo_draw_num_sub > app.skl_combo_draw_num ) {
					app.skl_combo_draw_num++;
				}

				if ( btl_mission_end_chk( app, 3, 0 ) != 0 ) {
					app.btl_mission_success_flg = 0x1;
				}
			}
			
			// The queue table shows only while the result has not started, the battle has not
			// ended, and it is not a shortcut battle.
			if ( !app.result_start_flg && !app.btl_end_flg && app.btl_short_cut_num < KEY_DIR_2 ) {
				que_tbl_move_draw( app );
			}
			app.dram_draw_flg = false;
			if ( app.btl_jump != 1 ) {
				btl_cock_draw( app );
			}
		}
		// btl_moji_disp runs once per non-retry frame: before the cockpit when btl_pha is
		// KEY_DIR_14, and after the chart otherwise.
		if ( app.btl_pha == KEY_DIR_14 && app.btl_retry_flg == 0 ) {
			btl_moji_disp( app );
		}
		cock_disp( app );
		cock_waku_draw( app, 1 ); //下の方にあるフキダシみたいなの
		
		if ( app.btl_pha == KEY_DIR_24 ) {
			btl_chart_draw( app );
		}
		obj_ani_end_chk( app );
		if ( app.btl_pha != KEY_DIR_14 && app.btl_retry_flg == 0 ) {
			btl_moji_disp( app );
		}
		if ( app.gamPha != KEY_DIR_ASTER ) {
			snd_req_chk( app );
			keep_act_tbl_chk( app, 1 );
		}
		
		else if ( app.gamPha == KEY_DIR_ASTER ) {
			__setColor( app, 0);
			_fillRect( 0, 0, 640, 960);
			btl_eve_work_init( app );
		}

		game_end_chk( app );
		
		// Cleared at the end of every frame.
		app.btl_pause_flg = 0;
	}
	
	//####################################################③バトル終了初期化, pha_btl_end_ini
	private void pha_btl_end_ini( gameSystem.GameLib app ) {
		// Sets the next phase, blanks the screen and clears the global battle flag.
		app.gamPha = KEY_DIR_23;
		__setColor( app, 0 );
		_fillRect( 0, 0, 640, 960 );
		GSYS.game_btl_flg = false;
		
		draw_now_loading( app, app.sysTim, icade_col_par_get() );
		
	}
	
	//####################################################④ バトル終了, pha_btl_end
	private void pha_btl_end( gameSystem.GameLib app ) {
		
		app.sync_time = KEY_DIR_ALL;
		snd_stop( app, 1 );
		
		app.result_start_flg = false;
			
		app.snow_btl_map_flg = false;
		
		// Slot 276 at zero restores map input and map BGM, with sftKeyChg2 set to 5 while riding.
		// Otherwise it is set to 1 and BGM stops, unless the tougijyou chain goes on (next flag
		// set and selAsk nonzero).
		if ( (short)app.scr_hensu[276] == 0) {
			
			app.sftKeyChg = 2;
			
			app.sftKeyChg2 = 0;
			
			if ( world_flg_ride_map_get ( app, 0) != 0) {
				app.sftKeyChg2 = 5;
			}
			
			map_bgm_req_set ( app );
			app.joy_wait = 6;							
		
		} else {
			//特別
			if (app.tougijyou_next_flg == 0 || app.selAsk == 0 ) {
				app.scr_hensu[276] = (short)1;
				bgm_stop (app);
			}
			
		}
		
		int i;
		for ( i = app.btl_ply_max; i < app.btl_chr_max; i++ ) {
			// The enemy effect array starts at 0 for the first enemy, hence the index i -
			// btl_ply_max.
			if ( app.btl_efe_obj_id_emy[i-app.btl_ply_max] != null ) {
				UnityEngine.Object.Destroy( app.btl_efe_obj_id_emy[i-app.btl_ply_max] );
				app.btl_efe_obj_id_emy[i-app.btl_ply_max] = null;
			}
		}
		for ( i = 0; i < app.btl_ply_max; i++ ) {
			// For each member c = scr_hensu[269+i]: if parameter 6 is above parameter 8, the split
			// value at 394+c and 1115+c is cut to parameter 8.
			if ( chr_para_get( app, app.scr_hensu[269 + i], 6 ) > chr_para_get( app, app.scr_hensu[269 + i], 8 ) ) {
				sint_set2( app, app.scr_hensu, 394 + app.scr_hensu[269 + i], 1115 + app.scr_hensu[269 + i],chr_para_get( app, app.scr_hensu[269 + i], 8 ) );
			}
			// scr_hensu[410+c] is capped at the sum of slots 418+c, 554+c and 730+c.
			if ( app.scr_hensu[410 + app.scr_hensu[269 + i]] > (app.scr_hensu[418 + app.scr_hensu[269 + i]] + app.scr_hensu[554 + app.scr_hensu[269 + i]]) + app.scr_hensu[730 + app.scr_hensu[269 + i]] ) {
				app.scr_hensu[410 + app.scr_hensu[269 + i]] = (short)(app.scr_hensu[418 + app.scr_hensu[269 + i]] + app.scr_hensu[554 + app.scr_hensu[269 + i]] + app.scr_hensu[730 + app.scr_hensu[269 + i]]);
			}
			// A value of zero or less is raised to 1. Otherwise, an equipment effect 54 of tmp
			// percent resets both values to tmp% of their caps; with cap 300 and tmp 50, that
			// gives 150.
			if ( sint_get2( app, app.scr_hensu, 394 + app.scr_hensu[269 + i], 1115 + app.scr_hensu[269 + i] ) <= 0 ) {
				sint_set2( app, app.scr_hensu, 394 + app.scr_hensu[269 + i], 1115 + app.scr_hensu[269 + i], 1 );
			}
			else {
				int tmp;
				tmp = soubi_kouka_chk( app, i, 54 );
				if ( tmp != 0 ) {
					sint_set2( app, app.scr_hensu, 394 + app.scr_hensu[269 + i], 1115 + app.scr_hensu[269 + i], (chr_para_get( app, app.scr_hensu[269 + i], 8 ) * tmp) / 100 );
					app.scr_hensu[410 + app.scr_hensu[269 + i]] = (short)(((app.scr_hensu[418 + app.scr_hensu[269 + i]] + app.scr_hensu[554 + app.scr_hensu[269 + i]]) + app.scr_hensu[730 + app.scr_hensu[269 + i]]) * tmp /100 );
				}
			}
			
			// The saved order is restored last, because every line above indexes through the
			// current scr_hensu[269+i].
			app.scr_hensu[269 + i] = app.keep_chr_narabi[i];
		}
		GSYS.res_unload_req_flg = 1;
		//総力戦
		if ( app.tougijyou_next_flg != 0 && app.selAsk != 0 ) {
			app.gamPha = KEY_DIR_MOVE;
			app.scr_hensu[317] = (short)get_toubijyou_group( app, (int)app.scr_hensu[KEY_DIR_14] );
			btl_retry_data_init( app );
		}
		else {
			btl_chr_img_init( app );
			
			btl_voi_all_release ();

			app.gamPha = 71;
			app.genCnt = 5;
			// Battle 250 also sets scr_flg[72] and chrMakChk.
			if ( app.scr_hensu[317] == 250 ) {
				app.scr_flg[72] = 1;
				app.chrMakChk = true;
			}
			if ( app.scr_flg[143] != 0 ) {
				app.scr_flg[143] = 0;
			}
   		}

		__setColor( app, 0 );
		_fillRect( 0, 0, 640, 960 );
		draw_now_loading( app, app.sysTim, icade_col_par_get() );
		// Static wait, in frames, for the final input check after a win.
		btl_end_key_wait = 3;
		
	}
	
	//####################################################⑤バトル終了画面、負け（ゲームオーバー）, pha_btl_game_over
	private void pha_btl_game_over( gameSystem.GameLib app ) {
		int y = 260;
		
		shared_data.sys_window_flg = 16;
		
		snd_on_off_chk( app );	//消音
		
		// genCnt rises each frame; the question opens once it passes 5, with row 1 selected first.
		app.genCnt += 1;

		if ( app.q_active == 0 && app.genCnt > 5 ) {
			app.q_active = 1;
			app.selAsk = 0;
			app.q_selAsk = 1;
		}
		
		__setColor( app, 0 );
		_fillRect( 0, 0, 640, 960 );
		
		req_flush( 1 );
		g2d_req_init( 1f );
		__setColor( app, 0xFFFFFF );
		setFont( 0, 32 );
		
	//=================　ｇａｍｅｏｖｅｒ　=================
		if (japan) {
			if ( app.q_active2 == 0 ) {
				_drawStringWidthCenter( "ゲームオーバー", 320, y + 28 + app.fonty );
			}
			// The LPP shown is the stored kakin value plus btl_shouhi_agp_num.
			_drawStringWidthCenter( "現在の所持LPP：" + (sint_get( app, app.kakin_hensu, 0 ) + app.btl_shouhi_agp_num),
						320, (y + 360) - 52 + app.fonty );
		} else {
			if ( app.q_active2 == 0 ) {
				_drawStringWidthCenter( "Game Over", 320, y + 28 + app.fonty );
			}
			_drawStringWidthCenter( "Current LPP: " + (sint_get( app, app.kakin_hensu, 0 ) + app.btl_shouhi_agp_num),
						320, (y + 360) - 52 + app.fonty);
		}	
			
		setFont( 0, 24);

		if ( app.q_active == 1 ) {
			// q_select runs while no option is chosen or while an effect is playing.
			if ( app.q_active2 == 0 || app.efe_draw_flg != 0) {	//終了選択か、効果音が働いているとき
				q_select( app );
			}

			//いずれかがクリックされた
			if ( app.q_active2 != 0) {	
				int fg = 0;
				setFont( 0, 30 );
				
				//コンティニュー
				if ( app.q_active2 == 1 ) {
					if (japan) {
					    _drawStringWidthCenter( "50LPPで全回復し", 320, y + 28 + app.fonty );
					    _drawStringWidthCenter( "途中から戦闘を再開します。", 320, y + 28 + 32 + app.fonty);
					} else {
					    _drawStringWidthCenter( "Resume battle fully restored", 320, y + 28 + app.fonty );
					    _drawStringWidthCenter( "(Cost: 50 LPP)", 320, y + 28 + 32 + app.fonty);
					}
					y += 10;
				//初めから戦闘
				}else if ( app.q_active2 == 2 ) {
					if (japan) {
					  _drawStringWidthCenter( "この戦闘の始めから再挑戦します。", 320, y + 28 + app.fonty );
				        }else {
					  _drawStringWidthCenter( "Retry", 320, y + 28 + app.fonty );
				        }
				//戦闘終了
				}else if ( app.q_active2 == 3 ) {
					if (japan) {
					// The quit text depends on scr_flg[142]: 2 means ending the battle, any other
					// value means returning to title.
					if ( app.scr_flg[142] == 2) {
						_drawStringWidthCenter( "戦闘を終了します。", 320, y + 28 + app.fonty );
					}else {
						_drawStringWidthCenter( "タイトルへ戻ります。", 320, y + 28 + app.fonty );
					}
					}else {
					if ( app.scr_flg[142] == 2) {
						_drawStringWidthCenter( "Quit battle", 320, y + 28 + app.fonty );
					}else {
						_drawStringWidthCenter( "Return to title", 320, y + 28 + app.fonty );
					}
					}
				}	//end 選んだものの、言葉
				
				//確認
				if (japan) {
					_drawStringWidthCenter( "よろしいですか？", 320, y + 28 + 62 + app.fonty );
				}else {
					_drawStringWidthCenter( "Is this okay?", 320, y + 28 + 62 + app.fonty );
				}

				int k;
				for ( k = 0; k < 2; k++ ) {
				
					int wk = 16;
					int col = 2;
					int col2 = 1;
					__setColor( app, 0xFFFFFF );
					// The row matching q_selAsk is drawn highlighted: flag 0x4000, yellow, col 3.
					if ( k == app.q_selAsk ) {
						wk |= 0x4000;
						__setColor( app, 0xFFFF00 );
						col = 3;
						col2 |= 4;
						setHutiColor( app, 0 );
					}
					// The flag is 0 while the box is drawn and 1 afterwards, to line up the drawn
					// position with touch detection.
					app.sys_key_req_hosei_flg = 0;
					
					draw_win_cur_area( app, 80, y + 10 + 152 + k * 82 - 7, 480, 46, wk, col, 100, 14 + k );
					app.sys_key_req_hosei_flg = 1; //表示座標と、タッチ判定のズレ修正につき
					
					if (japan) {
						drawString_sub( app, ask_str2[k], 320, y + 10 + 152 + k * 82, col2);
					}else {
						drawString_sub( app, e_ask_str2[k], 320, y + 10 + 152 + k * 82, col2);
					}

				}
				setFont( 0, 24 );

				// Touch input counts only while none of the 1225 bits are held. Touching the
				// selected row confirms it (fg=1); touching the other row only moves the cursor
				// (fg=2), which skips confirmation this frame.
				if ( (app.joyCnt & 1225L) == 0 ) {
					if ( (app.joyTrg & 49152) != 0 ) {
						k = (int)app.q_selAsk;
						app.q_selAsk = (sbyte)get_sc_key_idx( app.joyTrg & 49152L );
	    					if ( k == app.q_selAsk ) {
							fg = 1;
						}else {
							snd_req_sub( app, 22, 1);
							fg = 2;
						}
           				}
				}
				
				if ( fg != 2 ) {
					if ( ( app.joyTrg & _KEY_DIR_SELECT) != 0 || fg != 0 ) {
						snd_req_sub( app, 23, 1);
						
						// Row 0 starts effect 14; row 1 clears q_active2 and returns to the option
						// list.
						if ( app.q_selAsk == 0 ) {
							efe_set( app, 14, 5, 0, 0, 0 );
						}else {
							app.q_active2 = 0;
						}
					}else if ( (app.joyCnt & 9) != 0 ) {
						snd_req_sub( app, 22, 1);
						// Masking with 1 toggles between rows 0 and 1.
						app.q_selAsk = (sbyte)((app.q_selAsk + 1) & 1);
					}
				}
			}
		}
		
		cock_waku_draw( app, 1);

		#region 調整で切り替わりやすいポイント

		if ( app.efe_draw_flg != 0) {
			disp_efe_ctrl( app );
			
			// Bit 0x80 of efe_draw_flg shows a black screen in place of the effect.
			if ( (app.efe_draw_flg & 0x80) != 0) {
				__setColor( app, 0);
				_fillRect( 0, 0, 640, 960);
			} else {
				efe_draw( app );
			}

		}else if ( app.gamPha != KEY_DIR_25) {
			__setColor( app, 0);
			_fillRect( 0, 0, 640, 960);
			app.scr_flg[59] = 0;
		}
		
		#endregion
	}

	#region 戦闘用スキル・アイテムメニューを処理

	/// <summary>
	/// item_show_mode 1 draws the item menu; any other value draws the status and skill menu.
	/// </summary>
	private void btl_skill_item_menu (gameSystem.GameLib app) {
		if(app.item_show_mode == 1){
        		menu_item_draw( app );
        	} else {
        		menu_stat_skill_draw( app );	//スキルはここ
        	}
	}

	#endregion
}
