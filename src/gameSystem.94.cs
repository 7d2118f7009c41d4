using System;
using System.IO;

using UnityEngine;
using UnityEngine.SceneManagement;

using UnityEngine.Advertisements; // Advertisementの名前空間を追加

public partial class gameSystem{
	// Webview制御関数
	int web_view_ctrl( GameLib app ){
		int	ret = 0;
		 
		switch( web_view_ctrl_pha ){
		case 0:
			break;
		case 1:
			if( network_act_chk( 0 ) ){
				GSYS.webViewReq( web_view_url, web_view_ml, web_view_mt, web_view_mr, web_view_md );
				web_view_ctrl_pha = 2;
			}
			else{
				web_view_ctrl_pha = 3;
			}
			break;
		case 2:
			if( ( app.joyTrg & _KEY_DIR_SOFT1 ) != 0 ){
				GSYS.webViewExit();
				ret = 1;
				web_view_ctrl_pha = 0;
			}
			else if( Input.GetKeyDown( KeyCode.PageUp ) || Input.GetKeyDown( KeyCode.UpArrow ) ){
				GSYS.webViewPageUp();
			}
			else if( Input.GetKeyDown( KeyCode.PageDown ) || Input.GetKeyDown( KeyCode.DownArrow ) ){
				GSYS.webViewPageDown();
			}
			break;
		case 3:
			if( ( app.joyTrg & _KEY_DIR_SOFT1 ) != 0 ){
				GSYS.webViewExit();
				ret = 1;
				web_view_ctrl_pha = 0;
			}
			break;
		}
		
		return ret;
	}
	
	// Webview制御、画面表示
	void web_view_ctrl_draw( GameLib app ){
		int	x, y, w, h;
		int edge = 10;
		
		w = web_view_window_w + edge * 2;
		h = web_view_window_h + edge * 2;
		
		x = web_view_window_x - edge;
		y = web_view_window_y - edge;
		
		fillRectRGB( x, y, w, h, unchecked( (int)0x99000000 ), 0, 1 );
	
		switch( web_view_ctrl_pha ){
		case 3:
			int	font_h	= KEY_DIR_SC_UP;
			
			w = web_view_window_w;
			h = web_view_window_h;
			x = web_view_window_x;
			y = web_view_window_y;

			__setColor( app, 0xffffff );
			_fillRect( x, y, w, h );
			
			__setColor( app, 0 );
			if( gameSystem.japan ){
				drawStringCenter( "通信できませんでした。通信状況をご確認ください。", 320 , y + h / 2 - font_h );
			}
			else{
				drawStringCenter( "Transmission failed. Please check reception.", 320 , y + h / 2 - font_h );
			}
			break;
		}
	}
	
	// Webview起動要求関数
	void web_view_req( System.String url, int mx, int my, int mw, int mh ){
		int	n0, n1, n2, n3;
		float	f0, f1, f2, f3, f4, f5;
		float	scale = view_scale;
		float	camera_w = Glb.Wk.main_camear.pixelWidth;
		float	camera_h = Glb.Wk.main_camear.pixelHeight;
		f0 = screen_width;
		f1 = screen_height;
		f2 = (System.Single)System.Math.Round( f0 * scale );
		f3 = (System.Single)System.Math.Round( f1 * scale );
		f4 = ( camera_w - f2 ) / 2;
		if( f4 < 0 ){
			f4 = 0;
		}
		f5 = ( camera_h - f3 ) / 2;
		if( f5 < 0 ){
			f5 = 0;
		}	
		
		f2 = (System.Single)System.Math.Round( mx * scale );
		f3 = (System.Single)System.Math.Round( ( my + screen_ofy ) * scale );
		n0 = (int)( f2 + f4 );
		n1 = (int)( f3 + f5 );
		
		f2 = (System.Single)System.Math.Round( ( mx + mw ) * scale );
		f3 = (System.Single)System.Math.Round( ( my + mh + screen_ofy ) * scale );
		n2 = (int)( camera_w - ( f2 + f4 ) );
		n3 = (int)( camera_h - ( f3 + f5 ) );
		
		web_view_window_x = mx + - screen_ofx;
		web_view_window_y = my;
		web_view_window_w = mw;
		web_view_window_h = mh;
		
		web_view_url = url;
		web_view_ml = n0;
		web_view_mt = n1;
		web_view_mr = n2;
		web_view_md = n3;
		
		web_view_ctrl_pha = 1;
	}
		
	// Webview終了関数
	void web_view_exit(){
		GSYS.webViewExit();
	}
	// Webview上スクロール要求関数
	void web_view_pageUp(){
		GSYS.webViewPageUp();
	}
	// Webview下スクロール要求関数
	void web_view_pageDown(){
		GSYS.webViewPageDown();
	}
	
	// ---- Firebase Analyticsここから ----
	
	// Analyticsに送信する回数カウント初期化
	// まだ送信してない数を蓄積しているリストを初期化
	void analytics_item_init(){
		int	i;
		for( i = 0; i < 86;i++ ){
			analytics_item_req_idx[i] = -1;
			analytics_item_req_val[i] = 0;
		}
		analytics_item_cnt = 0;
	}
	// アイテムを送信するとき、どの送信インデックス位置が使用しているかを検索する。
	int analytics_item_send_idx_tbl_idx_get( int num, int base_cnt ){
		int i;
		int ret;
		
		ret = -1;
		for( i = 0; analytics_item_send_idx_tbl[i][0]!=-1 && i<kakin_item_para.GetLength(0); i++ ){
			if( kakin_item_para[i,2]==num && kakin_item_para[i,3]==base_cnt &&
					analytics_item_send_idx_tbl[i][1]==1 ){
				ret = i;
				break;
			}
		}
		return ret;
	}
	// Analyticsに送信する回数カウントアップ
	// また未送信リストに項目がない時は追加し、その項目の値を加算する。
	void analytics_item_req( int num, int cnt, int base_cnt ){
		int i;
		int link_num;
		int idx;
		int div;

		idx = analytics_item_send_idx_tbl_idx_get( num, base_cnt );
		if( idx != -1 ){
			link_num = analytics_item_send_idx_tbl[idx][0];
			div = gameSystem.kakin_item_para[idx,3];
			if( link_num != -1 ){
				idx = -1;
				for( i = 0; i < analytics_item_cnt;i++ ){
					if( analytics_item_req_idx[i] == link_num ){
						idx = i;
						break;
					}
				}

				if( idx == -1 ){
					idx = analytics_item_cnt;
					if( idx < 86 ){
						analytics_item_req_idx[idx] = link_num;
						analytics_item_req_val[idx] = 0;
						analytics_item_cnt++;
					}
				}
				if( idx < 86 ){
					if( div > 1 ){
						cnt /= div;
					}
					analytics_item_req_val[idx] += cnt;
				}
			}
		}
	}
	// ゲーム中の未送信リストを、analyticsライブラリー側に送信する。
	// analyticsライブラリー側で別スレッドで送信処理をするので、タイムラグはそれ程発生しないはず。
	void analytics_item_send( GameLib app ){
		int i;
		int idx;
		int val;

		for( i = 0; i < analytics_item_cnt; i++ ){
			idx = analytics_item_req_idx[i];
			val = analytics_item_req_val[i];
			analytics_send_idx( app, idx, val );
		}
		
		analytics_item_init();
	}
	
	// チェックポイントに到達したときに送信する項目。
	void analytics_check_point( GameLib app, int idx ){
		if( idx != 0 ){
			return;
		}
		if( app.sys_save[KEY_DIR_14] == 2 ){
			analytics_send_idx( app, 63, 1 );
		}
		else if( app.sys_save[KEY_DIR_14] == 3 ){
			analytics_send_idx( app, USER_KEY_BUTTON_MAX, 1 );
		}
		else if( app.sys_save[KEY_DIR_14] == 4 ){
			analytics_send_idx( app, 85, 1 );
		}
		else if( app.sys_save[KEY_DIR_14] == 0 ){
			analytics_send_idx( app, 65, 1 );
		}
		else if( app.sys_save[KEY_DIR_14] == 1 ){
			analytics_send_idx( app, 66, 1 );
		}
		if( app.sys_save[KEY_DIR_8] == 0 ){
			analytics_send_idx( app, 68, 1 );
		}
		else{
			analytics_send_idx( app, 67, 1 );
		}
		
		if( app.sys_save[88] == 0 ){
			analytics_send_idx( app, 69, 1 );
		}
		else{
			analytics_send_idx( app, 70, 1 );
		}
	}
	
	// クエストの現在進行度数を求める。
	// ストーリークエの進行度が何番目になっているかを、返り値に返す。
	// 0:エラー 1以上：進行度
	int get_story_quest_num( GameLib app ){
		int no, quest_id, i;
		int ret;
		
		ret = 0;
		set_quest_list( app, _FALSE );
		
		no = get_top_quest_no( app );
		if( no >= 0 ){
			quest_id = app.have_item_list[no];
			ret = 0;
			for( i = 0; i < this.quest_narabi_tbl[0].Length;i++ ){
		 	 	if( this.quest_narabi_tbl[0][i] == quest_id ){
					ret = i + 1;
					break;
				}
			}
		}
		return ret;
	}
	
	// ゲーム進行レベルの変化を通知する
	// ゲーム進行が、アリアンロッド（期間限定)とスターギア（超装備）のLVがあがったかどうか。
	void analytics_gameLV_change( GameLib app, int lv, int num, int mode ){
		int i;
		int[][] tbl = {
			new int[]{71, -1, 72, -1},
			new int[]{73, -1, 74, -1}
		};
		i = -1;
		if( mode >= 0 && mode < tbl.Length ){
			if( lv >= 0 && lv < tbl[mode].Length ){
				i = tbl[mode][lv];
			}
		}
		if( i >= 0 && i < 86 ){
			analytics_send_idx( app, i, 1 );
		}
	}
	
	// ゲームオプション変更チェック初期化
	void analytics_option_change_chk_init(){
		int	i;
		for( i = 0; i < opt_chg_chk_tbl.Length; i++ ){
			analytics_option_mem[i] = new sbyte[2];
		}
	}
	// ゲームオプション変更チェック開始
	void analytics_option_change_chk_start( GameLib app ){
		int	i, j;
		int	idx;
		for( i = 0;opt_chg_chk_tbl[i][0] != -1; i++ ){
			for( j = 0;j < 2; j++ ){
				idx = opt_chg_chk_tbl[i][j];
				if( idx != -1 ){
					analytics_option_mem[i][j] = app.sys_save[idx];
				}
			}
		}
	}
	// ゲームオプション変更チェックする
	void analytics_option_change_chk_exec( GameLib app ){
		int	i, j;
		int	idx;
		bool	flg;
		int	chk_type;
		for( i = 0;opt_chg_chk_tbl[i][0] != -1; i++ ){
			flg = false;
			chk_type = opt_chg_chk_tbl[i][2];
			for( j = 0;j < 2; j++ ){
				idx = opt_chg_chk_tbl[i][j];
				if( idx != -1 ){
					if( analytics_option_mem[i][j] != app.sys_save[idx] ){
						switch( chk_type ){
						case 1:
							if( app.sys_save[idx] != 0 ){
								flg = true;
							}
							break;
						case 2:
							if( app.sys_save[idx] == 0 ){
								flg = true;
							}
							break;
						default:
							flg = true;
							break;
						}
					}
				}
			}
			if( flg ){
				idx = opt_chg_chk_tbl[i][3];
				analytics_send_idx( app, idx, 1 );
			}
		}
	}
	
	// 初期化
	void analytics_init(){
		analytics_option_change_chk_init();
	}

	// firebase analytics処理開始
	void analytics_on( ){
		Binding.analytics_create();
	}
	// fire base analytics 処理終了
	void analytics_off( ){
		Binding.analytics_destroy();
	}

	// シェアリングオプションに合わせて設定
	void analytics_setting( gameSystem.GameLib app ){
		if( app.sys_save[KEY_DIR_SHARP] != 0 ){
			analytics_on();
		}
		else{
			analytics_off();
		}
	}
	
	// 送信テーブルのインデックス番号を規定して送信する
	void analytics_send_idx( GameLib app, int idx, long value ){
		if( idx >= 0 && idx < 86 ){
			analytics_send( app, analytics_send_str[idx][0], analytics_send_str[idx][1], analytics_send_str[idx][2], value );
		}
	}

	// 送信テーブルのインデックス番号を規定して送信する
	void analytics_send_idx( GameLib app, int idx, string label, long value ){
		if( idx >= 0 && idx < 86 ){
			analytics_send( app, analytics_send_str[idx][0], analytics_send_str[idx][1], label, value );
		}
	}

	// 送信テーブルのインデックス番号を規定して送信する
	void analytics_send_idx_label_num( GameLib app, int idx, long value, int num ){
		System.String label;
		if( idx >= 0 && idx < 86 ){
			label = System.String.Format( analytics_send_str[idx][2], num );

			analytics_send( app, analytics_send_str[idx][0], analytics_send_str[idx][1], label, value );
		}
	}

	// Analytics送信
	void analytics_send( GameLib app, System.String category, System.String action, System.String label, long value ){
		if( app.sys_save[KEY_DIR_SHARP] != 0 ){
			Binding.analytics_send( category, action, label, value );
		}
	}
	
	// ---- Firebase Analyticsここまで ----

	// Game Center エントリ関数
	void game_center_ctrl_init( GameLib app ){
		game_center_access = 0;
		game_center_chk_timer = 0;
		
		gc_authenticateLocalPlayer_result = 0;
		
		code_trophy_num = 0;
		
		// Game Centerのセーブデータ読み込み
		if( game_center_data_load() <= 0 ){
			int	i;
			
			// 読み込みに失敗したらゲームセンターのトロフィー状況をクリアする
			for( i = 0; i < 8; i++ ){
				game_center_save[i] = 0;
				game_center_save_trans[i] = 0;
			}
		}
		// ゲームセンターのデータのバックアップを取っておく
		// 送信失敗した場合、このデータからリトライする。
		Buffer.BlockCopy(game_center_save, 0, game_center_save_back, 0, game_center_save.Length);
		Buffer.BlockCopy(game_center_save_trans, 0, game_center_save_back_trans, 0, game_center_save_trans.Length);
		
		gc_signin_chk_flg = 0;
	}
	
	// Game Center起動制御
	int game_center_ctrl( GameLib app ){
		int	again_flg;
		bool	isSignIn;
		System.String id;
		int	type;
		
		do{
			again_flg = 0;
			if( game_center_access != 0 ){
				app.not_flip_cnt = 2;
				switch( game_center_access ){
				case 1:
					// Game Centerにサインインしているか確認する
					game_center_access = 2;
	
					return 1;
				case 2:
					game_center_chk_timer = 0;
					game_center_access = 3;
					
					isSignIn = gc_isGameCenterAvailable();
					if( isSignIn == false ){
						game_center_access = 6;
					}
					else{
						// サインインが確認できた場合
						gc_authenticateLocalPlayer_result = 1;
					}
					return 1;
				case 3:
					game_center_chk_timer++;
					
					// Game Centerのシステムの問題でリトライを試みる、
					// 2回リトライしても正常なデータが返ってこない場合は処理を中止
					if( game_center_chk_timer < 2 && gc_authenticateLocalPlayer_result == -1 ){
						// 応答待機
						return 1;		// now running...
					}
					if( gc_authenticateLocalPlayer_result == -1 ||
							gc_authenticateLocalPlayer_result == 0 ){
						// 処理を終了
						game_center_access = 6;
					}
					else{
						// 送信開始
						game_center_access = 4;
					}
					return 1;
				case 4:
					// 情報公開予告
					Buffer.BlockCopy(game_center_save, 0, game_center_save_back, 0, game_center_save.Length);
					Buffer.BlockCopy(game_center_save_trans, 0, game_center_save_back_trans, 0, game_center_save_trans.Length);

					loop_trophy = 0;
					idx_trophy = 0;
					game_center_access = 11;
					return 1;
				case 11:
					//  トロフィー送信
					// 送信するトロフィーのIDを求める
					id = trophy_id_chk_trans( game_center_save_back, game_center_save_back_trans, loop_trophy, idx_trophy, 2 );
					if( id != null ){
						type = 0;
						if( type == 0 ){
							gc_reportAchievement( 100, id );
						}
						else{
							game_center_access = 6;
						}
					}
					else{
						// 送信対象のトロフィーが見つからなかった
						gc_authenticateLocalPlayer_result = 1;
					}
					game_center_access = 12;
					goto case 12;
				case 12:
					//  トロフィー送信結果確認
					if( gc_authenticateLocalPlayer_result == -1 ){
						// スルー
						return 1;
					}
					// サインインの状態が、エラー時とエラーなしの2パターンのみで判断している
					// なぜなら、トロフィーの送信結果が正常に届くといったん通信を切断するようで
					// サインインの状況監視タイマーに切断状態が検出されるから。
					if( gc_authenticateLocalPlayer_result == 1 ){
						// 送信成功
						again_flg = 1;		// redo=1
						
						game_center_access = 11;
						idx_trophy++;
						if( idx_trophy >= KEY_DIR_26 ){
							// バックアップからセーブデータに戻す。
							Buffer.BlockCopy(game_center_save_back, 0, game_center_save, 0, game_center_save.Length);
							Buffer.BlockCopy(game_center_save_back_trans, 0, game_center_save_trans, 0, game_center_save_trans.Length);
							
							// セーブデータを保存
							game_center_data_save();
							
							// Game Centerへのアクセス認証確認
							game_center_access = 8;
							gc_authenticateLocalPlayer_result = 1;
						}
					}
					else{
						// 送信失敗
						game_center_access = 6;
					}
					continue;
				case 8:
					//  Game Center アクセス認証確認
					if( gc_authenticateLocalPlayer_result == -1 ){
						return 1;	// now running...
					}
					game_center_access = 10;
					return 1;
				case 10:
					game_center_access = 9;
					goto case 9;
				case 9:
					//  情報公開
					if( gc_authenticateLocalPlayer_result == 1 ){
						if( game_center_access_mode == 1 ){
							gc_showLeaderboard();
						}
						else if( game_center_access_mode == 2 ){
							gc_showTrophyboard();
						}
						game_center_access = 5;
					}
					else{
						// 処理を終了
						game_center_access = 6;
					}
					return 1;
				case 6:
					game_center_access = 7;
					return 1;
				case 7:
					game_center_access = 5;
					return 1;
				case 5:
					// 終了
					game_center_access = 0;
					return 1;
				default:
					continue;
				}
			}
		}while( again_flg == 1 );
		return 0;
	}

	// GooleSignInをしているか確認する
	bool gc_isGameCenterAvailable()
	{
#if UNITY_ANDROID && !UNITY_EDITOR
		return GSYS.gpg_stat_chk();
#else
		return false;
#endif
	}
	
	// Sign Inのチェック
	void gc_resign_in_chk( GameLib app ){
		// 起動時に一度だけSignInして良いかタイミングを測るように変更
		if( gc_signin_chk_flg == 0 ){
			gc_signin_chk_flg = 1;
			if( gc_isGameCenterAvailable() == false ){
				gc_SignIn();
			}
		}
	}

	//	Sign Inする
	void gc_SignIn(){
#if UNITY_ANDROID && !UNITY_EDITOR
		GSYS.gpg_sign_in();
#else
#endif
	}
	
	//	Sign Outする
	void gc_SignOut(){
#if UNITY_ANDROID && !UNITY_EDITOR
		GSYS.gpg_sign_out();
#else
#endif
	}
	
	// スコアをリーダーボードへ送信
	void gc_reportScore( long score, System.String category ){
	}
	
	// 実績を送信する
	void gc_reportAchievement( float percent, System.String identifier ){
		if( gc_isGameCenterAvailable() == false ){
			gc_authenticateLocalPlayer_result = 0;
			return;
		}
#if UNITY_ANDROID && !UNITY_EDITOR
		GSYS.gpg_achievement_set( identifier, percent );
		gc_authenticateLocalPlayer_result = 1;			// no error
#else
		gc_authenticateLocalPlayer_result = 0;
#endif
	}
	
	// 実績をゲーム開始時にリセットする
	void gc_resetAchievement(){
	}
	
	// トロフィー取得通知処理
	void gc_notifyAchievement( System.String title, System.String message ){
		// 通知リクエスト
		game_center_access_mode = 0;		// テスト表示
		game_center_access = 1;
	}
	
	// ランキングリストを見る
	void gc_showLeaderboard(){
	}
	// トロフィーを見る
	void gc_showTrophyboard(){
#if UNITY_ANDROID && !UNITY_EDITOR
		GSYS.gpg_achievement_show();
#else
#endif
	}
	
	//----- トロフィー（Game Center）通知開始 -----
	
	int bit_data_get( sbyte[] bdat, int num, int len ){
		int ret;
		int	wk0, wk1;
		
		ret = 0;
		
		if( num < len ){
			wk0 = num / 8;
			wk1 = 1 << ( num & 7 );
			if( ( bdat[wk0] & wk1 ) != 0 ){
				ret = 1;
			}
		}
		return ret;
	}
	
	void bit_data_set( sbyte[] bdat, int num, int len, int setDat  ){
		int	wk0, wk1;
		
		if( num < len ){
			wk0 = num / 8;
			wk1 = 1 << ( num & 7 );
			if( setDat != 0 ){
				bdat[wk0] |= (sbyte)( wk1 & 0xff );
			}
			else{
				bdat[wk0] &= (sbyte)( ~wk1 & 0xff );
			}
		}
	}
	
	// BitDataをカウントする 
	int bit_data_cnt_get( sbyte[] bdat, int chk, int len ){
		int	i;
		int	wk0, wk1;
		int ret;
		
		ret = 0;
		for( i = 0; i < len; i++ ){
			wk0 = i / 8;
			wk1 = 1 << ( i & 7 );
			if( chk != 0 ){
				if( ( bdat[wk0] & wk1 ) != 0 ){
					ret++;
				}
			}
			else{
				if( ( bdat[wk0] & wk1 ) == 0 ){
					ret++;
				}
			}
		}
		return ret;
	}
	
	// 新トロフィーシステム用 スクリプトから設定のみ
	void scr_trophy_set( GameLib app, int mode, int num ){
		int	flg = 1;
		if( flg != 0 ){
			trophy_set( app, mode, num ) ;
		}
	}
	
	// トロフィー送信・送信データチェック
	bool trophy_trans_chk( GameLib app ){
		int	i;
		int		bit0, bit1;
		bool	ret = false;
		
		for( i = 0;i < KEY_DIR_26; i++ ){
			bit0 = bit_data_get( game_center_save, i, KEY_DIR_26 );
			if( bit0 == 1 ){
				bit1 = bit_data_get( game_center_save_trans, i, KEY_DIR_26 );
				if( bit1 == 0 ){
					ret = true;
					break;
				}
			}
		}
		
		return ret;
	}
	
	// トロフィー獲得用API 本筋からはこれだけ呼ぶ
	void trophy_set( GameLib app, int mode, int num ){
		// トロフィーの設定
		if( trophy_set_sub( app, mode, num, 0 ) != 0 ){
		}
		// トロフィーの送信
		if( trophy_trans_chk( app ) ){
			game_center_access_mode = 0;
			game_center_access = 1;
		}
	}
	
	//----- トロフィー（Game Center）通知終了 -----
	
	//----- トロフィー（Game Center）ローカルシステム開始 -----
	
	// mode : TROPHY_ID_＊ 現在は固定で設定済み
	// num : ユニークワードのifndef trophy_num_enumに列挙された値を設定の事
	int trophy_set_sub( GameLib app, int mode, int num, int reset ){
		int	ret, trophy_id, trophy_num;
		trophy_id = trophy_num = -1;
		ret = 0;
		if( mode >= 0 && mode < 1 ){
			// トロフィー取得処理
			trophy_id = mode;
			trophy_num = num;
		}
		
		if( trophy_id != -1 ){
			// トロフィーテーブルに存在するかチェックする。
			if( trophy_id_chk_trans( game_center_save, null, mode, num, 3 ) == null ){
				return ret;
			}
			
			// 設定内容チェック
			int bit0 = bit_data_get( game_center_save, trophy_num, KEY_DIR_26 );

			if( reset != 0 ){
				// レイドクエストのストーリー一位報酬が対応
				if( bit0 != 0 ){
					ret = 1;
					bit0 = 0;
				}
			}
			else{
				ret = 1;
				// 未登録ローカルトロフィーに通知キューがあり、
				// かつ、新規取得ならばキューを積む
				if( trophy_id_chk_trans( game_center_save, null, mode, num, 0 ) != null && bit0 == 0 ){
					System.String[] title = new System.String[1];
					System.String[] message = new System.String[1];
					
					// 通知内容取得
					notify_achievement_msg_get( mode, num, title, message );
					
					// 通知キューを貯める
					gc_notifyAchievement( title[0], message[0] );
				}
				bit0 = 1;
			}
			
			// ローカルにトロフィー獲得データ設定
			bit_data_set( game_center_save, trophy_num, KEY_DIR_26, bit0 );
			
			if( ret != 0 ){
				// トロフィー獲得データ設定の場合のみにcenter_saveにサヴェしたいが
				// 実質ここしか使われていないのでそのまま
				game_center_data_save();
			}
		}
		return ret;
	}
	
	// トロフィーテーブルのインデックス番号を返す
	int trophy_tbl_idx_get( int id, int num ){
		int	i;
		int	idx = -1;
		
		for( i = 0;trophy_tbl[i][0] != -1;i++ ){
			if( trophy_tbl[i][0] == id && trophy_tbl[i][1] == num ){
				idx = i;
				break;
			}
		}
		return idx;
	}
	
	// 通知内容取得
	void notify_achievement_msg_get( int id, int num, System.String[] title, System.String[] message ){
		int	idx = trophy_tbl_idx_get( id, num );
		if( idx < 0 ){
			title[0] = ns_msg_null;
			message[0] = ns_msg_null;
		}
		else if( japan ){
			title[0] = notify_achievement_tbl[idx][0];
			message[0] = notify_achievement_tbl[idx][1];
		}
		else{
			title[0] = e_notify_achievement_tbl[idx][0];
			message[0] = e_notify_achievement_tbl[idx][1];
		}
	}
	
	// トロフィーチェック 指定のトロフィーIDとブロック番号の実質的なバッファインデックスは
	// 一対一の対応であるので、実質的な生成バッファを渡して、idとnumが設定されているかどうか
	// 問い合わせが可能。
	System.String trophy_id_chk_trans(
		sbyte[]	buff,			// トロフィーセーブバッファ
		sbyte[] buff_trans,		// トロフィー送信バッファ
		int		id,				// 検索するトロフィーID
		int		num,			// 検索する獲得番号
		int		mode			// 0,3：テーブルに存在するかを確認し、返答のみ
								// 1：常に該当なし
								// 2：バッファのidとnumのビットが1であることを確認し、返答
		){
		int	n;
		int ret, bit1, trans;
		GameLib app = gameLibWork;
		ret = 0;
		all_trophy_cnt = 0;

		n = 0;
		bit1 = bit_data_get( buff, num, KEY_DIR_26 );
		for( ;trophy_tbl[n][0] != -1;n++ ){
			all_trophy_cnt++;
			if( mode == 1 ){
				continue;
			}
			// トロフィー情報が入っているか、一旦絞り込みをかける
			if( trophy_tbl[n][0] != id || trophy_tbl[n][1] != num ){
				continue;
			}
			if( mode != 3 && mode != 0 && bit1 == 0 ){
				continue;
			}
			// ここまで来たら該当のインデックスを掴んだ
			// 送信バッファがあれば送信済みフラグを立てる
			if( buff_trans != null ){
				trans = bit_data_get( buff_trans, num, KEY_DIR_26 );
				bit_data_set( buff_trans, num, KEY_DIR_26, 1 );
			}
			return achievement_id_tbl[n];
		}
		return null;
	}
	
	//----- トロフィー（Game Center）通知終了 -----
	
	//----- Game Center　通知ゲーム画面通知処理開始 -----

	void notify_ctrl_init(){
		int	i;
		for( i = 0; i < 10; i++ ){
 			notify_tit[i] = null;
 			notify_mes[i] = null;
		}
		notify_draw_idx = 0;
		notify_req_idx = 0;
		notify_req_cnt = 0;
		notify_pha = 0;
	}
	
	// Game Center　通知リクエスト
	void notify_req( System.String tit, System.String mes ){
		notify_tit[notify_req_idx] = tit;
		notify_mes[notify_req_idx] = mes;
		
		notify_req_cnt++;
		notify_req_idx++;
		if( notify_req_idx >= 10 ){
			notify_req_idx = 0;
		}
	}
	void notify_ctrl(){
		GameLib app = gameLibWork;
		switch( notify_pha ){
		case 0:
			if( notify_req_cnt == 0 ){
				break;
			}
			goto case 1;
		case 1:
			notify_draw_tit = notify_tit[notify_draw_idx];
			notify_draw_mes = notify_mes[notify_draw_idx];
			notify_draw_idx++;
			if( notify_draw_idx >= 10 ){
				notify_draw_idx = 0;
			}
			
			// ポップアップサイズ算出
			setFont( 0, KEY_DIR_14 );	// フォントサイズ必ずチェック サイズ間違っていた。修正
			int title_w = get_str_width( notify_draw_tit );
			setFont( 0, KEY_DIR_10 );	// フォントサイズ必ずチェック サイズ間違っていた。修正
			int mess_w = get_str_width( notify_draw_mes );
			setFont( 0, KEY_DIR_18 );	// フォントサイズ必ずチェック サイズ間違っていた。修正
			if( mess_w < title_w ){
				mess_w = title_w;
			}
			notify_w = mess_w + KEY_DIR_18;
			notify_th = KEY_DIR_MENU;
			notify_mh = KEY_DIR_20;
			notify_h = notify_th + notify_mh;
			n_icon_w = 0;
			
			// ポップアップ表示座標初期化
			setPosNotifyCtrl();
			
			notify_wait = KEY_DIR_ANA_ALL;
			notify_pha = 2;
			goto case 2;
		case 2:
			if( isNotifyCtrlIn() ){
				notify_pha = 3;
			}
			break;
		case 3:
			notify_wait--;
			if( notify_wait <= 0 ){
				notify_wait = 0;
				notify_req_cnt--;
				if( notify_req_cnt > 0 ){
					notify_pha = 1;
				}
				else{
					notify_pha = 4;
				}
			}
			break;
		case 4:
			if( isNotifyCtrlOut() ){
				notify_pha = 0;
			}
			break;
		}
		if( notify_pha != 0 ){
			// 表示
			int	sx, sy, xx;
			sx = notify_x;
			sy = notify_y;
			xx = sx - n_icon_w;
			// フレーム表示
			__setColor( app, 0xc0c0c0 );
			_fillRect( sx, sy, notify_w, notify_th );
			__setColor( app, 0xf0f0f0 );
			_fillRect( sx, sy + notify_th, notify_w, notify_mh );
			__setColor( app, 0x606060 );
			_drawRect( xx, sy, n_icon_w + notify_w, notify_h );
			// テキスト表示
			__setColor( app, 0 );
			// FontSet を 後述の drawStringCenterと 連動させて不具合修正
			setFont( 0, KEY_DIR_14 );
			drawStringCenter(
					notify_draw_tit,
					sx + notify_w/2, sy + ( notify_th - KEY_DIR_18 ) / 2	// 中央表示
					);
			setFont( 0, KEY_DIR_10 );
			drawStringCenter(
					notify_draw_mes,
					sx + notify_w/2, sy + notify_th + ( notify_mh - KEY_DIR_10 ) / 2	// 中央表示
					);
			// FontSet を 前述の drawStringCenterと 連動させて不具合修正
			setFont( 0, KEY_DIR_18 );
		}
	}
	
	// ポップアップ制御設定
	void setPosNotifyCtrl(){
		n_icon_x = ( 640 - ( n_icon_w + notify_w ) ) / 2;
		notify_x = n_icon_x + n_icon_w;
		notify_y = -notify_h;
		notify_dy = 100;
		notify_spd = KEY_DIR_6;
	}
	
	// ゲーム中の通知ポップアップ表示入りチェック
	bool isNotifyCtrlIn(){
		bool	ret;
		
		ret = false;
		
		notify_y += notify_spd;
		if( notify_y >= notify_dy ){
			notify_y = notify_dy;
			ret = true;
		}
		return ret;
	}
	
	// ゲーム中の通知ポップアップ表示出入りチェック
	bool isNotifyCtrlOut(){
		bool	ret;
		
		ret = false;
		
		notify_y -= notify_spd;
		if( notify_y <= -notify_h ){
			notify_y = -notify_h;
			ret = true;
		}
		return ret;
	}
	
	//----- Game Center　通知ゲーム画面通知処理終了 -----
	
	// Game Centerのデータをセーブする
	int game_center_data_save(){
		FileStream	fs = null;
		
		int	i, j;
		
		int	len;
		
		System.String	fname = "gc_save";
		byte[]	savBuff = new byte[KEY_DIR_2];
		len = KEY_DIR_2;
		
		Buffer.BlockCopy(game_center_save, 0, savBuff, 0, 8);
		Buffer.BlockCopy(game_center_save_trans, 0, savBuff, 8, 8);
		
		for(i=0;i<5;i++){
			j = 0;
			try{
				fs = new FileStream( mem_path + fname, FileMode.Create, FileAccess.Write );
				fs.Write( savBuff, 0, len );
			}catch( System.Exception ){
				j = 1;
			}
			try{
				if( fs != null ){
					fs.Close();
					fs.Dispose();
				}
			}catch( System.Exception ){
				j = 1;
			}
			if( j == 0 ){
				break;
			}
		}
		if( i >= 5 ){
			return -1;			// セーブ失敗
		}

		return len;
	}
	
	// Game Centerのデータをロードする
	int game_center_data_load(){
		FileStream	fs = null;
		
		byte[]	loadBuff = null;
		
		int	 i, j, ofs, size;
		
		int		err, len;
		
		System.String	fname = "gc_save";

		len = KEY_DIR_2;
		
		for(i=0;i<5;i++){
			j = 0;
			try{
				fs = new FileStream( mem_path + fname, FileMode.Open, FileAccess.Read );
				size = (int)fs.Length;
				if( loadBuff != null ){
					loadBuff = null;
				}
				loadBuff = new byte[size];
				
				ofs = 0;
				while( size > 0 ){
					err = fs.Read( loadBuff, ofs, size );
					ofs += err;
					size -= err;
				}
			}catch( System.Exception ){
				j = 1;
			}
			finally {
				if (fs != null){
					fs.Close();
					fs.Dispose();
				}
			}
			if( j == 0 ){
				break;
			}
		}
		if( i >= 5 ){
			return -1;			// 継続データなし
		}
		
		if( len > loadBuff.Length ){
			len = loadBuff.Length;
		}
		// A file cut short reads as zeros past its end.
		System.Array.Resize(ref loadBuff, KEY_DIR_2);
		Buffer.BlockCopy(loadBuff, 0, game_center_save, 0, 8);
		Buffer.BlockCopy(loadBuff, 8, game_center_save_trans, 0, 8);

		return len;
	}
	
	//----- サインインボタン表示 -----
	void gms_sign_in_btn_ctrl_init(){
		gms_sign_in_btn_ctrl_wait = 0;
		gms_sign_in_btn_ctrl_draw = 0;
		gms_sign_in_btn_ctrl_mode = 0;		
	}
	
	// サインインボタン表示リクエスト
	void gms_sign_in_btn_ctrl_draw_req( int mode ){
		if( mode == 0 ){
			gms_sign_in_btn_ctrl_draw = 0;
			gms_sign_in_btn_ctrl_mode = 0;
		}
		else{
			gms_sign_in_btn_ctrl_draw = 1;
			gms_sign_in_btn_ctrl_mode = mode - 1;
		}
	}
	
	// サインインボタン 表示モードが1:処理 2:表示 3:処理＋表示
	void gms_sign_in_btn_ctrl( GameLib app, int mode ){
		int	key_n = KEY_DIR_30;	// キーに割り当てておく
		int		sx, sy;
		int	w = 246;
		int	h = 84;
		
		// 中央寄せパラメータ
		sx = 320 - w / 2;
		
		// 上下位置はスクリーンクロップにしておく
		sy = 724;
		
		int		xj, yj;
		const int	fnt = 8;
 		
		long	down = 1L << key_n;

		if( ( mode & 1 ) != 0 ){
			if( gc_isGameCenterAvailable() ){
				// GooleLogoinが正常に行われていないと ログオン処理が行われ続けてしまい、
				// 正常に計算できないため サインアウトボタンの大きさ、位置は適当
				sx =  320 - w / 2 + 90;
				sy = 724;
				w = 246;
				h = 84;
				sys_key_req( key_n, sx, sy, w, h, 1, 1 );
			}
			else{
				sys_key_req( key_n, sx, sy, w, h, 1, 1 );
			}
		}
		
 		if( ( mode & 2 ) != 0 ){
 			if( gc_isGameCenterAvailable() == false ){
				// シェアリングボタンのマッハ描画
				xj = 8;
				yj = 10;	// 表示基準位置補正
				SprReq( shared_data.sys_tex_font[fnt], sx + xj, sy + yj, -1,-1, -1,-1,
						0,0, 100, 100, 0, -1, 0 );
			}
			else{
				sx =  320 - w / 2 + 90;
				// シェアリングボタンのマッハ描画
				xj = 8;
				yj = 8;	// 大きさの差ぶん補正
				window_draw( app, sx + xj, sy + yj, w - xj * 2, h - yj * 2, KEY_DIR_2, 2, 100 );
				
				// テキスト表示
				__setColor( app, 0xffffff );
				setHutiColor( app, 0 );
				System.String	post_mes;
				if( japan ){
					post_mes = "ログアウト";
				}
				else{
					post_mes = "Sign Out";
				}
				drawString_sub( app, post_mes, sx + w / 2, sy + ( h - font_size ) / 2, 5 );
			}
		}

		if( ( mode & 1 ) != 0 ){
			if( gms_sign_in_btn_ctrl_wait == 0 ){
				if( ( app.joyTrg & down ) != 0 ){
					snd_req_sub( app, KEY_DIR_9, 1 );
					if( gc_isGameCenterAvailable() == false ){
						gc_SignIn();
						app.sys_save[KEY_DIR_ANA_ALL] = 1;
					}
					else{
						gc_SignOut();
						app.sys_save[KEY_DIR_ANA_ALL] = 0;
					}
					gms_sign_in_btn_ctrl_wait = 4;
					// 共有オプション設定をセーブ
					data_idx_save( app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON );
				}
			}
			else{
				gms_sign_in_btn_ctrl_wait--;
			}
		}
	}
	
	//----- Game Center　実績送信ボタン表示開始 -----
	
	// サインインボタン 表示モードが1:処理 2:表示 3:処理＋表示
	void gc_achivement_ctrl( GameLib app, int mode ){
		int	key_n = KEY_DIR_29;	// キーに割り当てておく
		int		sx, sy;
		const int	w = 110;
		const int	h = 84;
		
		// 中央寄せパラメータ
		sx = ( 640 - w ) / 2;
		
		// 上下位置はスクリーンクロップにしておく
		sy = 724;
		
		int		yj;
		const int	fnt = 9;
 		
		long	down = 1L << key_n;

		if( ( mode & 1 ) != 0 && gc_isGameCenterAvailable() && gms_sign_in_btn_ctrl_wait == 0 ){
			// ログインボタンと重ならない座標に調整する
			sx = ( 640 - w ) / 2 - KEY_ALL_WORK_IDX;
			sys_key_req( key_n, sx, sy, w, h, 1, 1 );

			if( ( app.joyTrg & down ) != 0 ){
				snd_req_sub( app, KEY_DIR_9, 1 );
				game_center_access_mode = 2;
				game_center_access = 1;
			}
		}

		if( ( mode & 2 ) != 0 && gc_isGameCenterAvailable() ){
			// ログインボタンと重ならない座標に調整する
			sx = ( 640 - w ) / 2 - KEY_ALL_WORK_IDX;
			
			yj = w;		// Wを流用して位置決めだけする
			SprReq( shared_data.sys_tex_font[fnt], sx + ( yj - 90 ) / 2, sy + ( h - USER_KEY_BUTTON_MAX ) / 2, -1,-1, -1,-1,
					0,0, 100, 100, 0, -1, 0 );
		}
	}
	//----- Game Center　実績送信ボタン表示終了 -----

	void gpg_key_init( GameLib app ){
		gms_sign_in_btn_ctrl_init();
	}
	
	void gpg_key_ctrl( GameLib app ){
		gms_sign_in_btn_ctrl( app, 1 );
		
		//----- Game Center　実績送信ボタン処理 -----
		gc_achivement_ctrl( app, 1 );
		//----- Game Center　実績送信ボタン処理 -----
	}
	
	void gpg_key_draw( GameLib app ){
		gms_sign_in_btn_ctrl( app, 2 );
		
		//----- Game Center　実績送信ボタン表示 -----
		gc_achivement_ctrl( app, 2 );
		//----- Game Center　実績送信ボタン表示 -----
	}
	
	// ログファイル初期化
	static public void log_file_init(){
		log_file_init_sub( 0 );
	}
	static public void log_file_init_sub( int mode ){
	}
	// ログファイル書きだし静的版
	static public void LogFile( System.String dat ){
	}
	// ログファイル書きだし非静的版
	public void _LogFile( System.String dat ){
	}

	// ログファイル出力
	static public void LogOut(
		System.String fname
	){
	}
}
