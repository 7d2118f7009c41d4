/*
 * Advances one character by one frame. gchr_think first steps whatever is still in progress:
 * motion toward the target, shake, turn and scale requests, alpha and blend fades
 * (move_char_exec), and a jump or Z offset (chr_pyon_exec). Once the character has arrived and
 * those have settled, it reads the next entry of the character's scripted move list into the
 * shared per-character gchr_* arrays. The slot for the move_* arrays comes from move_chr_chk and
 * is -1 when the character has no list. Jump, turn, scale, shake, fade and Z requests read from a
 * step are only stored; the earlier parts of the same method carry them out on later frames.
 */
using UnityEngine;

public partial class gameSystem
{
	/// <summary>
	/// Jump profiles indexed by the action number, which is the tens digit of gchr_old_z. Column 0
	/// is the starting upward Z speed, copied into gchr_object_z and gchr_make_z. Column 1 is
	/// subtracted from that speed on each jump step.
	/// </summary>
	private int[][] pyon_spd_tbl;
	/// <summary>
	/// Steps a jump or a pending Z offset. Returns 1 while either is active and 0 otherwise; the
	/// jump wins when both are set. gchr_old_z packs a jump as action*10 + bounces left, so 23
	/// means profile 2 with three bounces; it becomes 0 when the last bounce lands.
	/// </summary>
	private	int		chr_pyon_exec(GameLib app, int num)
	{
		int mov;
		int new_jmp;
		int ret = 0;

		if(app.gchr_old_z[num] != 0)									// 現在はねてる？(ジャンプ中)
		{
			int now_jmp	=	app.gchr_old_z[num] / 10;								// アクション番号
			int now_add	=	app.gchr_old_z[num] % 10;								// ジャンプ加算回数

			new_jmp = 0;
			// Jump pacing shares gchr_rot_add_frame_add with turning. A step happens only when the
			// counter is 0 on entry, and the counter wraps at gchr_rot_add_frame. With a limit of
			// 3 the character moves on calls 1, 4, 7 and so on; with a limit of 1 or 0 it moves on
			// every call.
			if(app.gchr_rot_add_frame_add[num] == 0)						// リクエスト間隔を空けて飛べるかチェック
			{
				new_jmp = 1;
			}
			app.gchr_rot_add_frame_add[num] ++;								// ジャンプリクエスト間隔加算
			if(app.gchr_rot_add_frame_add[num] >= app.gchr_rot_add_frame[num])	// リクエスト間隔を超えてリクエスト可能なら
			{
				app.gchr_rot_add_frame_add[num] = 0;							// ジャンプリクエスト間隔を0に戻す
			}


			if(new_jmp != 0)												// リクエスト可能な場合
			{
				// ジャンプ中の方向転換リクエスト
				if(app.gchr_bef_z[num]!=0)												// ジャンプ中に方向転換リクエストか？
				{
					mov=1;													// 右方向サインをセット
					if( app.gchr_bef_z[num] == 1 ) mov=-1;					// 左方向サインがセットされていたら更新
					app.gchr_muki[num] += (sbyte)mov;											// 現在の向きを更新
					app.gchr_muki[num] 	&= 3;											// マイナスとオーバーする値を修正(0〜3)
				}

				// Ballistic step: the speed drops by column 1 and is then added to Z. With a start
				// speed of 8 and a drop of 2, Z goes 6, 10, 12, 12, 10, 6, 0.
				app.gchr_object_z[num] -= pyon_spd_tbl[now_jmp][1];					// ジャンプ用上昇値の加算
				app.gchr_z[num] += app.gchr_object_z[num];							// Z座標の加算

				
				// Landing clamps Z to 0 and spends one bounce. If bounces remain, gchr_make_z
				// relaunches the next hop. Otherwise both digits become 0, so gchr_old_z clears
				// and the pacing counter restarts.
				if(app.gchr_z[num] <= 0)							// Z座標が０になったら
				{
					app.gchr_z[num] = 0;								// Z座標を０にセット
					now_add --;										// 使用回数減算
					if(now_add > 0)									// 使用回数が残っていたら
					{
						app.gchr_object_z[num] = app.gchr_make_z[num];				// Z座標の移動スピードを初期のスピードにセット
					}
					else											// 使い切ったら
					{
						now_jmp = now_add = 0;							// ジャンプの数値を０に
						app.gchr_rot_add_frame_add[num] = 0;							// ジャンプリクエスト間隔をリセット
					}
					app.gchr_old_z[num] = now_jmp*10+now_add;						// 残った使用回数とアクションナンバーをセット
				}
			}
			// Returns 1 even on calls skipped by pacing, which keeps gchr_think from treating the
			// character as settled in the middle of a jump.
			ret = 1;
		}
		else if( app.gchr_add_z[num] != 0 )							// 座標調整中
		{
			// gchr_add_z is the Z distance still to go and gchr_add_zspd the per-frame step. With
			// 10 and 4, Z moves 4, then 4, then the overshoot (mov -2) is caught and the last 2 is
			// applied, leaving 0. If the step's sign is opposite to the distance, e.g. 10 with -4,
			// the whole 10 is applied at once.
			mov = app.gchr_add_z[num] - app.gchr_add_zspd[num];	//移動座標
			new_jmp = app.gchr_add_zspd[num];						//組み合わせループ回数
			if(new_jmp > 0 && mov < 0)								//目標座標に達していたら
			{
				new_jmp = app.gchr_add_z[num];
				mov		= 0;
			}
			else if(new_jmp < 0 && mov > 0)							//目標座標に達していたら
			{
				new_jmp = app.gchr_add_z[num];
				mov		= 0;
			}
			app.gchr_z[num] += new_jmp;						//リクエスト座標を移動
			app.gchr_add_z[num] = mov;							//リクエスト座標を移動
			ret = 1;
		}

		return ret;
	}

	/// <summary>
	/// Per-frame update for character num. Returns the gchr_move_add result while the character is
	/// busy, and 2 when an investigate request starts a script, which skips the rest of the frame.
	/// k decides whether the move list may advance this frame. o records whether the step just read
	/// queued any visible change.
	/// </summary>
	private	int		gchr_think( GameLib app, int  num, int  flg )
	{
		int mov = 0;
		int chk;
		int k,r;
		int o;
		int c;
		int v;
		short g;
		int ret = 0;
		int sp_num;
		short cm;

		// Move slot, or -1 when the character has no move list. Every use of the move_* arrays
		// below sits behind a chk != -1 test, either here or inside move_char_exec_chk and
		// move_char_exec.
		chk = move_chr_chk( app, num );
		// 必ず予約リストチェック後

		app.gchr_bef_x[num] = app.gchr_x[num];							// 現在座標を前回座標にセット
		app.gchr_bef_y[num] = app.gchr_y[num];



		// k starts at 1, so a character that is already still advances its script. Any motion or
		// effect still in progress resets it to 0 below.
		k=1;
		o=1;										// 0:向きアニメシフトをしない(予約リスト等による補正) 1:行う(通常時)
		if( app.gchr_move_type[num]== 9 )							// 操作キャラでジャンプ中でなかったら
		{
			o=2;									// 向きアニメシフトを２倍速にする
		}

		r = sub_dis_get(app, app.gchr_x[num], app.gchr_y[num], app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx] );	// 操作キャラとのデジタル距離を求める

		// Any of these means the character is busy: away from its target, jumping, shaking,
		// turning, scaling, fading (move_char_exec_chk) or applying a Z offset.
		if(	app.gchr_x[num] != app.gchr_object_x[num] ||							// 目標値と違っていたら
			app.gchr_y[num] != app.gchr_object_y[num] ||
			app.gchr_old_z[num] != 0 ||											// ジャンプ中か
			app.gchr_add_pru_cnt[num] != 0 ||									// プルプルすのカウントが０でない場合
			app.gchr_rot_add[num] != 0 ||										// 動作アニメリクエストしている時は
			app.gchr_ang_idx[num] != 0 ||										// グルグル中の場合は
			(move_char_exec_chk( app, chk, num )) != 0 ||								// スクリプト移動中の場合
			app.gchr_add_z[num] != 0)												// 操作中の場合
		{
			k= 0;
			ret = gchr_move_add( app, num );												// 座標調整作用

			app.gchr_stp_cnt[num] = 0;											// 座標調整ストップカウントをクリア

			// Needs the player to be moving, no script lock or message wait, the listed save
			// settings on, and the SELECT bit set in joyTrg.
			if(num == app.plyIdx && 
				ret != 0 &&
				!Scr_lock_chk(app) && 
				app.scr_msg_wait == 0 &&
				app.sys_save[KEY_DIR_ANA_ALL2] != 0 &&		// ARO値 沿わせ歩行あり
				app.sys_save[KEY_DIR_14] > 1 &&
				(app.joyTrg & _KEY_DIR_SELECT) != 0L )		// SELECTボタン
			{														// 沿わせ歩行解除
				app.jidou_muki = -1;
			}

			// An investigate request is honoured as soon as the character reaches its target. k
			// goes back to 1 so the lookup further down runs in this same frame.
			if(num == app.pshChr)			// 主人公が調べるをリクエストしていたら
			{
				// ただし1マス分の移動だったら向きを保ったままにする
				if( app.gchr_x[num] == app.gchr_object_x[num] &&
					app.gchr_y[num] == app.gchr_object_y[num] )
				{
					if(	( app.gchr_spc[num] == 5 ) ||								// 循環スクリプト５発動キャラがストップしていて
						( app.gchr_spc[num] == 6 ))									// 循環スクリプト６発動キャラがストップしていて
					{
						sai_change_set( app, num );									// 乱数セット
					}

					sp_chr_hensu_set( app, num );									// 移動したか判定用変数を立てる
					k = 1;
				}

			}

			// Shake alternates on and off. A nonzero flag is cleared; on the next frame the count
			// drops and the flag returns to 3 unless the count reached 0. A count of 2 gives flags
			// 0, 3, 0, 0 over four frames.
			if( app.gchr_add_pru_cnt[ num ] != 0 )								// プルプルするカウントが０出ない場合
			{
				if( app.gchr_add_pru[ num ] == 0 )								// プルプル中断が０の場合
				{
					app.gchr_add_pru_cnt[ num ] --;									// プルプルカウントを減算
					if( app.gchr_add_pru_cnt[ num ] == 0 )							// プルプルカウントが０になったら
					{																// プルプルフラグを０に戻す（表示中心座標調整）
						app.gchr_add_pru[ num ] = 0;
					}
					else
					{
						app.gchr_add_pru[ num ] = 3;								// プルプル中心座標調整フラグセット
					}
				}
				else
				{
					app.gchr_add_pru[ num ] = 0;									// プルプル中心座標調整フラグクリア
				}
			}

			// Turn request: values 1 and 3 turn by -1 and others by +1. Values of 3 and above are
			// never cleared by the stop test below.
			if( app.gchr_rot_add[ num ] != 0 )									// 回転リクエストされていたとき
			{
				mov=1;
				if( app.gchr_rot_add[ num ] == 1 ||								// 回転リクエストなら
				app.gchr_rot_add[ num ] == 3 ) mov=-1;						// 回転値を更新

				v=0;
				// Unlike jump pacing, the turn happens on the call where the counter reaches
				// gchr_rot_add_frame. The step reader preloads the counter with that limit, so
				// with a limit of 3 the character turns on calls 1, 4, 7 and so on.
				if( app.gchr_rot_add_frame[ num ] != 0 )						// フレーム毎リクエストされていたら
				{
					v=1;														// フレーム毎リクエスト状態にする
					app.gchr_rot_add_frame_add[ num ] ++;									// フレーム毎リクエストカウンター加算
					if( app.gchr_rot_add_frame_add[ num ] >= app.gchr_rot_add_frame[ num ] )	// カウンターがフレーム毎回転カウントに達したら
					{
						v=0;													// フレーム毎リクエストOFF
						app.gchr_rot_add_frame_add[ num ] = 0;							// フレーム毎リクエストカウント＝０
					}
				}
				if( v == 0 )
				{
					app.gchr_muki[ num ] += (sbyte)mov;										// 向きを更新

				}
				// The sbyte can go negative after the cast above, and &3 maps -1 to 3.
				app.gchr_muki[ num ] &= 3;											// マイナスとオーバーする値を修正(0〜3)
				if( app.gchr_talk_flg[ num ] != -1 )								// 会話補正中でなければ
				{
					app.gchr_talk_flg[ num ] = app.gchr_muki[ num ];					// 向き補正値更新
				}

				// The step reader sets gchr_rot_muki to the starting direction. A request of 1 or
				// 2 therefore ends after four turns bring the character back around.
				if( app.gchr_muki[ num ] == app.gchr_rot_muki[ num ]	// 動作で設定された向きになり
				&& app.gchr_rot_add[ num ] < 3 )							// 回数ループではなかったら
				{
					app.gchr_rot_add[ num ] = 0;										// 回転リクエストを０に
					app.gchr_rot_add_frame[ num ] = 0;									// フレーム毎リクエストを０に
				}

			}

			// Scale cycle: gchr_ang steps 0→1→2→3→0 for index 1, or the reverse for index 2. Each
			// return to 0 uses one unit of gchr_ang_cnt, so a count of 2 lasts eight frames.
			if( app.gchr_ang_idx[ num ] != 0 )									// 拡大縮小リクエストされていたとき
			{
				mov=1;													// 回転値を更新
				if( app.gchr_ang_idx[ num ] != 1 ) mov=-1;					// 回転値を更新

				app.gchr_ang[ num ] += (sbyte)mov;										// 回転を更新
				app.gchr_ang[ num ] &= 3;

				if( app.gchr_ang[ num ] == 0 )										// 目標角度に到達したら
				{
					app.gchr_ang_cnt[num] --;												// カウンタを減算し
					if( app.gchr_ang_cnt[num] <= 0 )											// 予定のリクエスト回数おわっていたら
					{
						app.gchr_ang_idx[ num ] = 0;										// 回転値リクエスト更新０
					}
				}
			}

			// Fades advance here on every busy frame. The move_char_exec_chk test in the busy
			// condition keeps this branch running until the fades finish.
			move_char_exec( app, chk, num );											// 差分値を見て移動などの計算

			// A jump or Z offset in progress blocks the arrival handling below, so the script
			// cannot advance until it ends.
			if(chr_pyon_exec(app, num) != 0){ }											// Ｚ指向など、ジャンプに使う計算
			else if (chk != -1 &&														// 目標位置に達していたら
				app.gchr_x[num]==app.gchr_object_x[num] && app.gchr_y[num]==app.gchr_object_y[num]
				&& app.gchr_add_pru_cnt[num] == 0)									// スクリプト位置調整していない場合
			{
				// Turn values of 3 and above loop without end, so the script may continue while
				// they run. Finite turns and scaling must finish first.
				if(app.gchr_rot_add[num] == 0 || app.gchr_rot_add[num] >= 3)								// 特殊な向きアニメリクエストが行われていない場合
				{
					if(app.gchr_ang_idx[num] == 0)
					{																	// 目標角度に達した場合
						int yukaIdx;

						// On a moving floor (nonzero mov_yuka_x or mov_yuka_y), the entry at
						// move_pos_idx, which is the next step to be read, is overwritten with the
						// target just reached. Reading that step then gives no new target.
						yukaIdx = mov_yuka_ctrl_idx_get( app, num );							// チェックキャラが位置指定ではないとき

						if(yukaIdx != -1)
						{
							if(app.mov_yuka_x[yukaIdx] != 0 || app.mov_yuka_y[yukaIdx] != 0)
							{
								app.move_pos_x[chk][ app.move_pos_idx[chk] ] = app.gchr_object_x[ num ];	// 予定座標を現在座標にセットし調整をなかった事にしてしまう
								app.move_pos_y[chk][ app.move_pos_idx[chk] ] = app.gchr_object_y[ num ];
							}
						}

						// Last gate: k becomes 1 only when no alpha or blend fade is running.
						if((move_char_exec_chk( app, chk, num )) == 0)					// スクリプト差分移動中でない場合						
						{																// フレーム加算に必要な条件を確認
							k = 1;
						}
					}
				}
			}

			// プレイヤー移動中
			if(num == app.plyIdx && 
				app.gchr_x[num] == app.gchr_object_x[num] && 
				app.gchr_y[num] == app.gchr_object_y[num] &&
				mov_yuka_chk(app, app.plyIdx)==0)						// プレイヤー目標地点到達
			{
				// エンカウント抽選
				encounter_chk(app);
			}
		}

		// Bit 0x2 of gchr_flg blocks all step processing, including the investigate lookup, even
		// when k is 1.
		if( k!=0 && (app.gchr_flg[ num ]&0x2) == 0 )					// フレーム加算を行うか かつ 移動停止していなかったら
		{

			// Move types 10 to 13 (0xd) are advanced along gchr_move_muki by gctrl_gchr_move
			// before the script is read.
			if(app.gchr_move_type[num] >= 10 && app.gchr_move_type[num] <= 0xd)	// キーで移動中の主人公ならば
			{
				gctrl_gchr_move(app, num, app.gchr_move_muki[num], 0x40, 1, app.gchr_spd[num], 0x40);	// 座標を進めてもしかしたら到達する
			}


			// Direction 1 is changed to 0. The request is cleared so it runs once, and any script
			// found at the target is offered to Scr_event_go_chk; if it accepts, the method
			// returns 2 before any step is read.
			if(app.pshChr == num)										// 主人公が調べるをリクエストしていたら
			{
				if( app.gchr_muki[num] == 1 ) app.gchr_muki[num] = 0;	// 右と左を入力したら下向きに

				app.pshChr = -1;										// 調べるの主人公リクエストを取り消し

				sp_num = chr_idx_search( app, num, app.gchr_object_x[num], app.gchr_object_y[num], 0 );	// 座標を調べてスクリプトがあったら実行準備

				if(sp_num != -1)										// スクリプトがあったら
				{
					app.scr_flg[10] = 2;									// 通常スクリプト起動２セット
					if(	( app.gchr_spc[num] == 5 ) ||					// 循環スクリプト５発動キャラがストップしていて
						( app.gchr_spc[num] == 6 ))						// 循環スクリプト６発動キャラがストップしていて
					{
						// Gives 4 + gchr_image_num, so image 1 gives 5 and image 3 gives 7.
						app.scr_hensu[ KEY_DIR_SC_DN ] = (short)( 5 + ( app.gchr_image_num[num] -1 ) );		// サイ振り変数に乱数セット
					}
					else
					{
						app.scr_hensu[ KEY_DIR_SC_DN ] = 3;							// 通常スクリプト起動３（調べる）経由の場合はこの値を代入
					}
					app.scr_hensu[ 11 ] = (short)num;							// 実行する主人公
					if((Scr_event_go_chk( app, (short)sp_num )))						// スクリプト起動判定処理呼び出し
					{
						return 2;											// 実行可能なスクリプトだったら2を返して処理中断
					}
				}
			}

			// Cleared before the step below can set it again through move_flg_set.
			app.gchr_flg[num] &= ~0x200;								// ジャンプ補正アリフラグをクリア

			if(chk != -1 && mov_yuka_chk(app, num)==0)					// スクリプト移動中
			{

				// A wait of 3 holds the character for three frames before the next entry is read.
				if( app.move_wait_time[ chk ] > 0 )						// 待ち時間が残っていたら
				{
					app.move_wait_time[ chk ] --;								// 待ち時間を減らして終了
				}
				else if( app.move_pos_idx[ chk ] < app.move_pos_cnt[ chk ] )	// スクリプトでの移動中なら
				{
					// o restarts at 0 here. Every branch below that queues a visible change sets
					// it to 1, and only an o still at 0 allows the early list kill after this
					// step.
					o = 0;
					// Entries with a wait of -1 carry only an alpha change. Each one sets up a
					// fade and is consumed at once, so several can apply in one frame until a
					// normal entry or the end of the list is reached.
					do
					{
						r = 0;
						short movWait = app.move_wait[chk][app.move_pos_idx[chk]];
						// アルファ値のみリクエストでウエイトコード"-1"がいた場合は
						// 空きに更新をかけるようにループする
						if(movWait == -1)
						{
							r = 1;
							app.gchr_fuk[num]			= app.move_alpha[chk][app.move_pos_idx[chk]];		// アルファ値更新
							app.gchr_fuk_mode[num]		= -4;								// 変化方向フラグをフェードパターンに
							app.gchr_fuk_move_cnt[num]	= 0xc;								// 0xc(12) = 16
							app.gchr_fuk_life_time[num]	= app.move_alpha_time[chk][app.move_pos_idx[chk]];			// 補完時間

							app.move_pos_idx[chk] ++;								// 情報を更新
							
							if( app.move_pos_idx[ chk ] >= app.move_pos_cnt[ chk ] )	// データパターンがループをしているとき
							{
								r = 0;
							}
						}
					}while(r != 0);

					// If the list ended on alpha-only entries, nothing more is read. A later frame
					// then loops or kills the list in the else-branches below.
					if( app.move_pos_idx[ chk ] >= app.move_pos_cnt[ chk ] ) return ( ret );	// 予約移動データ終了時は終了


					// The new target makes the busy test at the top true until the character
					// reaches it.
					app.gchr_object_x[ num ] = app.move_pos_x[ chk ][ app.move_pos_idx[ chk ] ];		// 移動先座標設定
					app.gchr_object_y[ num ] = app.move_pos_y[ chk ][ app.move_pos_idx[ chk ] ];

					if(num == app.plyIdx)									// 操作キャラなら
					{
						app.ply_old_x = app.gchr_object_x[num];
						app.ply_old_y = app.gchr_object_y[num];				// 行き先座標を保存
					}

					// A nonzero move_jmp places the character on the target at once, clears its
					// draw offsets and checks whether it has entered another camera view.
					if(app.move_jmp[chk][app.move_pos_idx[chk]] != 0)	// 座標移動タイプなら
					{
						app.gchr_x[num] = app.move_pos_x[chk][app.move_pos_idx[chk]];	// 現在座標更新
						app.gchr_y[num] = app.move_pos_y[chk][app.move_pos_idx[chk]];
						app.gchr_ofy_tim[num] = 0;
						app.gchr_ofy[ num ] = app.gchr_ofs_x[ num ] = app.gchr_ofs_y[ num ] = 0;

						gctrl_play_pos_set(app, num);

						if(num == app.plyIdx && app.scr_hensu[261]==0 )			// 操作キャラが８方向アニメ設定じゃない場合
						{
							app.q_save_flg = true;							// 操作キャラの座標を記憶してよいフラグを立てる
						}

						c = v2_chr_view_chk( app, num );						// カメラ切り替わり判定

						if(c != -1)
						{
							if(app.v2_scr_min_x[ c ] > app.gchr_x[ num ] ||		// カメラの枠外に外れたら
								app.v2_scr_max_x[ c ] < app.gchr_x[ num ] ||
								app.v2_scr_min_y[ c ] > app.gchr_y[ num ] ||
								app.v2_scr_max_y[ c ] < app.gchr_y[ num ] )
							{
								app.scr_flg[KEY_DIR_SC_DN] = 0;							// 回り込みスクリプト起動を可能にする．
							}
							char_view_change( app, num );						// シーン切り替わっていたら表示マップナンバーをチェンジ

							o = 1;											// 向きアニメーションシフトフラグをセット
						}
					}

					app.gchr_spd[ num ] = app.move_spd[ chk ][ app.move_pos_idx[ chk ] ];				// 移動スピード更新
					// gchr_ang is set again to 0 further down when the step also requests scaling.
					app.gchr_ang[ num ] = app.move_ang[ chk ][ app.move_pos_idx[ chk ] ];				// 回転更新

					// The direction comes from the step when gchr_flg bit 0x80 is clear or
					// gchr_flg2 bit 0x8 is set; otherwise the current direction is kept.
					if( ( app.gchr_flg[ num ] & 0x80 ) == 0 ||									// 向き変化なしかつ
					( app.gchr_flg2[num] & 0x8 ) != 0 )												// 大きさ変化が行われているとき
					{
						// 127 means face the target. KEY_DIR_31 is added to the sub_deg_get angle,
						// and dividing by 90 then masking with 3 gives one of four directions.
						// After a teleport step the position already equals the entry, so 127
						// leaves the direction unchanged.
						if( app.move_muki[ chk ][ app.move_pos_idx[ chk ] ] == 127 )						// 向きが127ならば移動先からだりから算出
						{
							if( app.gchr_x[ num ] != app.move_pos_x[ chk ][ app.move_pos_idx[ chk ] ] ||		// 移動先座標と現在地が同じでなければ向き更新
							app.gchr_y[ num ] != app.move_pos_y[ chk ][ app.move_pos_idx[ chk ] ] )
							{
								g = sub_deg_get( app, app.gchr_x[ num ], app.gchr_y[ num ],					// 目的地の方向をゲット
								app.gchr_object_x[ num ], app.gchr_object_y[ num ] );
								app.gchr_muki[num] = (sbyte)( ( g + KEY_DIR_31 ) / 90 & 3 );									// ８方向を作る
								if( app.gchr_talk_flg[ num ] != -1 )								// 会話補正中でなければ
								{
									app.gchr_talk_flg[ num ] = app.gchr_muki[ num ];					// 向き補正値更新
								}
								gctrl_play_muki_set( app, num );

								o = 1;											// 向きアニメーションシフトフラグをセット
							}
						}
						else		// 向きが０以外だったら 
						{
							app.gchr_muki[ num ] = app.move_muki[ chk ][ app.move_pos_idx[ chk ] ];			// 向き更新
							if( app.gchr_talk_flg[ num ] != -1 )									// 会話補正中でなければ
							{
								app.gchr_talk_flg[ num ] = app.gchr_muki[ num ];						// 向き補正値更新
							}
							gctrl_play_muki_set(app ,num);

							o = 1;												// 向きアニメーションシフトフラグをセット
						}
					}



					// Counted down at the top of this block on later frames.
					app.move_wait_time[ chk ] = app.move_wait[ chk ][ app.move_pos_idx[ chk ] ];		// 移動先での待ち時間更新

					if( app.move_flg_set[ chk ][ app.move_pos_idx[ chk ] ] != 0 )						// スクリプトフラグ変更を行うならば
					{
						// Bits are OR-ed in. Clear bits are applied next, so a bit named in both
						// move_flg_set and move_flg_clr ends up cleared.
						app.gchr_flg[ num ] |= app.move_flg_set[ chk ][ app.move_pos_idx[ chk ] ];		// いくつかのキャラクター指定フラグを立て下げする

						if( ( app.move_flg_set[ chk ][ app.move_pos_idx[ chk ] ] & KEY_DIR_18 ) != 0	)			// ８方向行動指定フラグを立てたら
						{
							set_hit_atr( app, app.gchr_old_x[ num ], app.gchr_old_y[ num ], app.gchr_atr_size_x[ num ], app.gchr_atr_size_y[ num ], false );	// 見えない壁を更新
							o = 1;											// 向きアニメーションシフトフラグをセット
						}
					}
					if( app.move_flg_clr[ chk ][ app.move_pos_idx[ chk ] ] != 0 )						// スクリプトフラグ変更を行うならば
					{
						app.gchr_flg[ num ] &= ~app.move_flg_clr[ chk ][ app.move_pos_idx[ chk ] ];		// いくつかのキャラクター指定フラグを下げる
						o = 1;												// 向きアニメーションシフトフラグをセット
					}

	
					// Uses the same packed tens/ones value as gchr_old_z. The start speed comes
					// from the table row named by the tens digit. The pacing limit is 1 unless
					// move_pyon_rot_frame gives one, and the zeroed counter makes the first call
					// take a step.
					if( app.move_pyon_cnt[ chk ][ app.move_pos_idx[ chk ] ] != 0 )						// ジャンプ指定だったら
					{
						app.gchr_old_z[ num ] = app.move_pyon_cnt[ chk ][ app.move_pos_idx[ chk ] ];		// ジャンプ状態指定
								int v1 = app.gchr_old_z[ num ] / 10;												// アクション番号
								app.gchr_object_z[ num ] = app.gchr_make_z[ num ] = pyon_spd_tbl[ v1][ 0 ];		// Z座標の初期指定

						app.gchr_bef_z[ num ] = app.move_pyon_rot[ chk ][ app.move_pos_idx[ chk ] ];		// 向き
						app.gchr_rot_add_frame[ num ] = 1;														// ジャンプ使用回数
						app.gchr_rot_add_frame_add[ num ] = 0;													// ジャンプリクエスト更新カウンタをクリア
						if( app.move_pyon_rot_frame[ chk ][ app.move_pos_idx[ chk ] ] != 0 )					// フレーム補正があったら
						{
							app.gchr_rot_add_frame[ num ] = app.move_pyon_rot_frame[ chk ][ app.move_pos_idx[ chk ] ];	// リクエストカウントセット
						}

						o = 1;											// 向きアニメーションシフトフラグをセット
					}
					else if( app.move_pyon_rot[ chk ][ app.move_pos_idx[ chk ] ] != 0 )					// ジャンプ指定なしかつ回転動作指定があったら
					{
						// Without a jump, move_pyon_rot is a turn request, and 5 cancels any turn.
						// The turn starts from gchr_talk_flg unless that is -1, otherwise from the
						// current direction; gchr_rot_muki records the start as the stop point.
						if( app.move_pyon_rot[ chk ][ app.move_pos_idx[ chk ] ] != 5)						// さゆう指定以外だったら
						{
							app.gchr_rot_add[ num ] = app.move_pyon_rot[ chk ][ app.move_pos_idx[ chk ] ];	// 回転リクエストセット
						}
						else
						{
							app.gchr_rot_add[ num ] = 0;
						}

						if(app.gchr_talk_flg[ num ] != -1)													// 会話補正中でなければ
						{
							app.gchr_rot_muki[ num ] = app.gchr_talk_flg[ num ];							// 回転リクエスト指定
							app.gchr_muki[ num ] = app.gchr_talk_flg[ num ];								// 向き補正値更新
						}
						else																				// 会話補正中なら
						{
							app.gchr_rot_muki[ num ] = app.gchr_muki[ num ];								// 回転リクエスト指定
						}
						app.gchr_rot_add_frame [ num ] = 0;													// フレームリクエスト一旦０
						if( app.move_pyon_rot_frame[ chk ][ app.move_pos_idx[ chk ] ] != 0 )				// フレームリクエスト数指定が行われている時はその数値をセット
						{
							app.gchr_rot_add_frame[ num ] = app.move_pyon_rot_frame[ chk ][ app.move_pos_idx[ chk ] ];	// リクエストカウントセット
							// Preloading the counter with the limit makes the first paced turn
							// happen on the next call.
							app.gchr_rot_add_frame_add[ num ] = app.gchr_rot_add_frame[ num ];
						}
						o = 1;											// 向きアニメーションシフトフラグをセット
					}

					if( app.move_draw_ofx[chk][ app.move_pos_idx[ chk ] ] != 0 )						// 表示中心座標ＸとＹがそれぞれ指定してあったら
					{
						// Offsets accumulate onto the current ones, and the sbyte cast wraps sums
						// outside -128..127.
						app.gchr_ofs_x[ num ] = (sbyte)( app.gchr_ofs_x[ num ] + app.move_draw_ofx[ chk ][ app.move_pos_idx[ chk ] ] );	// 表示位置を変更
						o = 1;															// 向きアニメーションシフトフラグをセット
					}
					if( app.move_draw_ofy[ chk ][ app.move_pos_idx[ chk ] ] != 0 )						// 表示中心座標ＸとＹがそれぞれ指定してあったら
					{
						app.gchr_ofs_y[ num ] = (sbyte)( app.gchr_ofs_y[ num ] + app.move_draw_ofy[ chk ][ app.move_pos_idx[ chk ] ] );	// Y座標を動かす
						o = 1;															// 向きアニメーションシフトフラグをセット
					}

					// move_ang 3 shrinks (index 2) and any other value grows (index 1). gchr_ang
					// is reset so each cycle runs from 0.
					if( app.move_ang_cnt[ chk ][ app.move_pos_idx[ chk ] ] != 0 )						// 大きさを変更するなら
					{
						app.gchr_ang_cnt[ num ] = app.move_ang_cnt[ chk ][ app.move_pos_idx[ chk ] ];			// 拡大縮小リクエスト回数
						app.gchr_ang_idx[ num ] = 1;														// 拡大（デフォルトの大きさを100とした場合）
						if( app.move_ang[ chk ][ app.move_pos_idx[ chk ] ] == 3 ) app.gchr_ang_idx[ num ] = 2;	// 縮小
						app.gchr_ang[ num ] = 0;															// ANGの値をクリア

						o = 1;																	// 向きアニメーションシフトフラグをセット
					}

					if( app.move_pru_cnt[ chk ][ app.move_pos_idx[ chk ] ] != 0 )						// プルプルするスクリプトならば
					{
						// Starts the on/off shake alternation handled near the top of the method.
						app.gchr_add_pru_cnt[num] = app.move_pru_cnt[ chk ][ app.move_pos_idx[ chk ] ];	// プルプルカウンターセット
						app.gchr_add_pru[num] = 3;															// プルプルする座標調整
						o = 1;																	// 向きアニメーションシフトフラグをセット
					}


					// -1 means no alpha change. Otherwise the difference is spread in 4096ths
					// (<<12) over time frames. For 0 to 10 in 3 frames the speed is 40960/3 =
					// 13653, the value is 40959 after three frames, and the fourth frame clamps to
					// the target. If the alpha already equals the target, no fade starts.
					if( app.move_alpha[ chk ][ app.move_pos_idx[ chk ] ] != -1 )						// アルファ値の入力が行われていたら
					{
						sbyte tobe = app.move_alpha[ chk ][ app.move_pos_idx[ chk ] ];					// 新しいアルファ値
						sbyte time = app.move_alpha_time[ chk ][ app.move_pos_idx[ chk ] ];			// 移行時間
						app.move_alpha_spd[ chk ] = 0;													// 調整速度０

						if( time <= 0 )																	// 移行時間が０なら
						{
							app.gchr_alpha[ num ] = tobe;													// 即時アルファ値変更
						}
						else																			// 時間をおいて移行するならば
						{
							if( app.gchr_alpha[ num ] != tobe )											// 現在の値と違うなら
							{
								app.move_alpha_obj[chk] = tobe << 12;									// 目標アルファ値
								app.move_alpha_now[chk] = app.gchr_alpha[num] << 12;						// 現在アルファ値
								app.move_alpha_spd[chk] = (app.move_alpha_obj[chk] - app.move_alpha_now[chk]) / time;	// 毎フレームアルファ値の差分値
								o = 1;																// 向きアニメーションシフトフラグをセット
							}
						}
					}

					if( app.move_blend_add[ chk ][ app.move_pos_idx[ chk ] ] != -1 )						// 合成キャラ表示の入力が行われていたら
					{
						// Same 4096ths scheme as alpha. move_blend_add_base is the character
						// number written while fading, and cnt_max is the target count.
						app.move_blend_add_base[chk] = app.move_blend_add[chk][app.move_pos_idx[chk]];		// 新しいキャラクター番号

						int time = app.move_blend_add_time[chk][app.move_pos_idx[chk]];
						app.move_blend_add_cnt_max[chk] = app.move_blend_add_cnt[chk][app.move_pos_idx[chk]] << 12;
						app.move_blend_add_cnt_now[chk] = 0;
						app.move_blend_add_spd[chk] = 0;

						if( time <= 0 )																	// 移行時間が０なら
						{
							app.gchr_blend_add_cnt[num] = app.move_blend_add_cnt[chk][app.move_pos_idx[chk]];			// 即時アルファ値変更
							app.gchr_blend_add_num[num] = app.move_blend_add[chk][app.move_pos_idx[chk]];
						}
						else																			// 時間をおいて移行するならば
						{
							app.move_blend_add_cnt_now[chk] = app.gchr_blend_add_cnt[num] << 12;										// 現在アルファ値
							app.move_blend_add_spd[chk] = (app.move_blend_add_cnt_max[chk] - (app.gchr_blend_add_cnt[num] << 12)) / time;	// 毎フレームアルファ値の差分値
							o = 1;																// 向きアニメーションシフトフラグをセット
						}
					}


					// Carried out by chr_pyon_exec's second branch, and only while no jump is
					// running.
					if( app.move_pos_z[ chk ][ app.move_pos_idx[ chk ] ] != 0 )						// Z座標指定の座標リクエストが行われているツキには
					{
						app.gchr_add_z[num] = app.move_pos_z[chk][app.move_pos_idx[chk]];			// Z座標
						app.gchr_add_zspd[num] = app.move_zspd[chk][app.move_pos_idx[chk]];		// Z座標補正スピード

						o = 1;															// 向きアニメーションシフトフラグをセット
					}

					// Effects are skipped while scr_flg[136] is 2.
					if( app.move_efe_para[ chk ][ app.move_pos_idx[ chk ] ][ 0 ] != 0 &&			// スクリプトから効果操作指示があるかつ
						app.scr_flg[ 136 ] != 2 )													// スクリプト停止中でない時は
					{
						// C# binds & tighter than |, so each last term is still masked. Type
						// KEY_DIR_3 packs p6, p5 and p3 into mov at bits 16, 8 and 0, with r = p2.
						// Types 0xb and 0xc pack two bytes each; p2 0x10 with p5 0x02 gives r
						// 0x0210. Other types pass p3 and p2 alone.
						if( ( app.move_efe_para[ chk ][ app.move_pos_idx[ chk ] ][ 0 ] & 0xff ) == KEY_DIR_3 )// スゴイ長い番号のエフェクトだったら
						{

							mov = ( app.move_efe_para[ chk ][ app.move_pos_idx[ chk ] ][ 6 ] & 0xff ) << 16|		// 表示Y座標用
								( app.move_efe_para[ chk ][ app.move_pos_idx[ chk ] ][ 5 ] & 0xff ) << 8|		// 駆動Y座標用
								app.move_efe_para[ chk ][ app.move_pos_idx[ chk ] ][ 3 ] & 0xff;				// 表示X座標用
							r = ( app.move_efe_para[ chk ][ app.move_pos_idx[ chk ] ][ 2 ] & 0xff );		// 駆動X座標用
						}
						else if( ( app.move_efe_para[ chk ][ app.move_pos_idx[ chk ] ][ 0 ] & 0xff ) == 0xc	||	// 一部スゴ過去データ番号のエフェクトだったら
						( app.move_efe_para[ chk ][ app.move_pos_idx[ chk ] ][ 0 ] & 0xff ) == 0xb )		// いずれの場合も
						{
							mov = ( app.move_efe_para[ chk ][ app.move_pos_idx[ chk ] ][ 3 ] & 0xff ) |			// 表示X座標用
								( app.move_efe_para[ chk ][ app.move_pos_idx[ chk ] ][ 6 ] & 0xff ) << 8 ;		// 表示Y座標用
							r = ( app.move_efe_para[ chk ][ app.move_pos_idx[ chk ] ][ 2 ] & 0xff ) |			// 駆動X座標用
								( app.move_efe_para[ chk ][ app.move_pos_idx[ chk ] ][ 5 ] & 0xff ) << 8 ;		// 駆動Y座標用
						}
						else
						{
							mov = app.move_efe_para[ chk ][ app.move_pos_idx[ chk ] ][ 3 ] & 0xff;		// 表示ｘ座標用
							r = app.move_efe_para[ chk ][ app.move_pos_idx[ chk ] ][ 2 ] & 0xff;		// 駆動ｘ座標用
						}
						efe_set( app, app.move_efe_para[ chk ][ app.move_pos_idx[ chk ] ][ 0 ] & 0xff, app.move_efe_para[ chk ][ app.move_pos_idx[ chk ] ][ 1 ] & 0xff,
							r, mov, app.move_efe_para[ chk ][ app.move_pos_idx[ chk ] ][ 4 ] & 0xff);		// スクリプトから設定されたエフェクトの設定
					}

					// 99 marks no sound.
					if( app.move_snd_para[ chk ][ app.move_pos_idx[ chk ] ][ 0 ] != 99 )				// サウンド指定があれば
					{
						scr_snd_req( app, app.move_snd_para[ chk ][ app.move_pos_idx[ chk ] ][ 0 ] & 0xff,
							app.move_snd_para[ chk ][ app.move_pos_idx[ chk ] ][ 1 ] & 0xff);
					}


					// Both loops run once (r < 1), so each step carries one flag, one variable and
					// one command. A -1 in the first field means none.
					for( r=0;r<1;r++ )
					{
						if( app.move_fset_para[ chk ][ app.move_pos_idx[ chk ] ][r][0] != -1 )
						{
							scr_flg_set( app, app.move_fset_para[ chk ][ app.move_pos_idx[ chk ] ][r][0], app.move_fset_para[ chk ][ app.move_pos_idx[ chk ] ][r][1]);	// フラグを操作
						}
						if( app.move_hset_para[ chk ][ app.move_pos_idx[ chk ] ][r][0] != -1 )
						{
							scr_hensu_set( app, app.move_hset_para[ chk ][ app.move_pos_idx[ chk ] ][r][0], app.move_hset_para[ chk ][ app.move_pos_idx[ chk ] ][r][1]);	// 変数を操作
						}
					}


					for( r=0;r<1;r++ )
					{
						cm = app.move_cmd_para[chk][app.move_pos_idx[chk]][r][0];
						// Only command 0x56, which sets the vibration time, is handled here.
						if(cm == 0x56) vib_time_set(app, app.move_cmd_para[ chk ][ app.move_pos_idx[ chk ] ][r][1]);
					}

					// Must come after all the reads above, which used the entry at the old index.
					app.move_pos_idx[ chk ] ++;							// 移動先インデックスをインクリメント

					// パフォーマンス向上（スクロール音が響いていた）
					if( o == 0 &&												// 向きアニメシフトなし指定かつ
						app.move_lop_flg[ chk ] == 0 &&								// ループフラグを使用していなく	
						app.move_wait_time[ chk ] == 0 &&							// 移動終了かつ
						app.move_pos_idx[ chk ] >= app.move_pos_cnt[ chk ] &&		// 現在座標と移動先座標が同じだったら自殺
						app.gchr_object_x[ num ] == app.gchr_x[ num ] &&
						app.gchr_object_y[ num ] == app.gchr_y[ num ] )
					{
						// A step that queued nothing visible, ends a non-looping list with no
						// wait, and leaves the character at its target clears the move state now
						// instead of on a later frame.
						move_chr_kill( app, num ) ;								// キャラ動作中変数をクリア】
					}
				}
				else if( app.move_lop_flg[ chk ] != 0 )							// データ終了かつループ指定がされていたら
				{
					// A looping list restarts at entry 0 on the next read.
					app.move_pos_idx[ chk ] = 0;								// 参照インデックスをリセットしてリピート
				}
				else 
				{
					move_chr_kill( app, num );									// キャラ動作中変数をクリア
				}
			}
		}

		return ( ret );																	// 返却値を返す
	}

	/// <summary>
	/// Returns 1 while slot moveChrIdx has an alpha or blend fade running (nonzero speed), and 0
	/// otherwise or for slot -1. gchr_think uses it both as a busy test and as the gate for
	/// advancing the script.
	/// </summary>
	private	int		move_char_exec_chk( GameLib app, int  moveChrIdx, int  num )
	{
		int ret = 0;

		if( moveChrIdx != -1 )				// 子犬の時に来る場合がある
		{
			if( app.move_alpha_spd[ moveChrIdx ] != 0)
			{
				ret = 1;
			}
			else if( app.move_blend_add_spd[ moveChrIdx ] != 0)
			{
				ret = 1;
			}
		}

		return ( ret );
	}

	/// <summary>
	/// Steps one frame of the slot's fade. Alpha comes first, so a blend fade waits until an alpha
	/// fade ends. Values are in 4096ths; on reaching or passing the target they snap to it and the
	/// speed becomes 0, which ends the busy state reported by move_char_exec_chk.
	/// </summary>
	private	void	move_char_exec( GameLib app, int  moveChrIdx, int  num )
	{
		if( moveChrIdx != -1 )									// 子犬の場合スクリプト移動がないため範囲外になる場合がある
		{
			if( app.move_alpha_spd[ moveChrIdx ] != 0 )								// キャラ指定でアルファ値を操作していた場合
			{
				app.move_alpha_now[moveChrIdx] += app.move_alpha_spd[moveChrIdx];									// 現在アルファ値(intを使った計算後にshortに代入)
				if( ( app.move_alpha_spd[moveChrIdx] < 0 && app.move_alpha_now[moveChrIdx] <= app.move_alpha_obj[moveChrIdx] ) ||	// 目標に到達したかをチェックし
					( app.move_alpha_spd[moveChrIdx] > 0 && app.move_alpha_now[moveChrIdx] >= app.move_alpha_obj[moveChrIdx] ) )
				{
					app.move_alpha_now[moveChrIdx] = app.move_alpha_obj[moveChrIdx];									// 現在アルファ値を目標に到達したものと置換
					app.move_alpha_spd[moveChrIdx] = 0;																// アルファ値補正速度０
				}
				// The cast truncates, so 40959 gives 9, not 10.
				app.gchr_alpha[num] = (sbyte)(app.move_alpha_now[moveChrIdx] / 4096f);								// アルファ値を更新
			}
			else if( app.move_blend_add_spd[ moveChrIdx ] != 0 )
			{
				app.move_blend_add_cnt_now[moveChrIdx] += app.move_blend_add_spd[moveChrIdx];									// 合成値(intを使った計算後にshortに代入)
				if( ( app.move_blend_add_spd[moveChrIdx] < 0 && app.move_blend_add_cnt_now[moveChrIdx] <= app.move_blend_add_cnt_max[moveChrIdx] ) ||	// 目標に到達したかをチェックし
					( app.move_blend_add_spd[moveChrIdx] > 0 && app.move_blend_add_cnt_now[moveChrIdx] >= app.move_blend_add_cnt_max[moveChrIdx] ) )
				{
					app.move_blend_add_cnt_now[moveChrIdx] = app.move_blend_add_cnt_max[moveChrIdx];			// 現在合成値を目標に到達したものと置換
					app.move_blend_add_spd[moveChrIdx] = 0;														// 合成速度０
				}
				app.gchr_blend_add_cnt[num] = (sbyte)(app.move_blend_add_cnt_now[moveChrIdx] / 4096f);			// 合成値を更新
				// The character number is written on every fading frame.
				app.gchr_blend_add_num[num] = app.move_blend_add_base[moveChrIdx];							// 代用キャラクター番号を更新
			}
		}
	}
}
