/*
 * Per-character think logic and map-tile lookups share this partial class. gctrl_gchr_think
 * decides each call whether slot num is processed, then moves it toward gchr_object_x/y, runs its
 * jump, bounce and rotate counters, and reads the next point of its route j. map_data_get merges
 * the base and extra map layers and leaves map_hit_base and map_hit_umi behind, which
 * toti_kaidan_chk and map_hit_get read afterwards. map_hit_get reshapes the result for the plyIdx
 * slot according to scr_flg[KEY_DIR_23] and ship_chk_cancel, and may pass it through
 * map_toti_hanten. ship_oriru_chk and airship_oriru_chk change that shared state only while
 * land_hit_chk runs, then scan tile range tables.
 */
using UnityEngine;

public partial class gameSystem
{

	/// <summary>
	/// Returns 1 whenever slot num is skipped. Otherwise it returns d, which comes from ply_act_go
	/// or gctrl_gchr_move_add, is forced to 0 after a character switch, and is set to 1 when the
	/// plyIdx slot finishes a step. flg is not read.
	/// </summary>
	int gctrl_gchr_think( gameSystem.GameLib app , int num , int flg )
	{
		sbyte a;
		int b,c,d,e,f,g,h;
		short i;
		// m starts at 1 and is cleared only while the character still has motion pending, so the
		// stop handling further down runs only on calls with nothing left to move.
		int j,k,l,m=1;
		bool no_move_flg = true;

		//プレイヤーの向きを調整するためのやつ。
		if( route_move>0 )
		{
			route_move--;
		}
		else if( route_move==0 )
		{
			// route_move is a shared field that counts calls of this method for any num. After it
			// is set to 3, the fairy reset happens on the fourth later call: 3→2, 2→1, 1→0, then
			// the reset when it is found at 0.
			fairy_rechk_distance = -1;
			fairy_rechk_dir = -1;
			fairy_last_jump_flg=0;
		}
		
		if( app.sys_save[KEY_DIR_14]==0 ){
			if( app.ply_next_pos_x!=-1 || app.ply_next_pos_y!=-1 )
			{
				route_move=3;
			}
		}
		// k=1 makes the skip test below return early.
		k=0;	
		if( num>=2 && app.gchr_move_type[ num ] != 9 && app.gchr_char_type[ num ] == 1 && app.ply_act_num != num
				&& scroll_area_chk( app , app.gchr_x[ num ] , app.gchr_y[ num ] ) == 0
		){
			k=1;
		}

		if( app.gchr_move_type[ num ] != 9 && (app.gchr_flg[ num ]&0x10000)==0 && app.gchr_atr_type[ num ] != 1
				&& ! chk_scr_area( app,num , app.gchr_x[ num ] , app.gchr_y[ num ] , 128,0 )
		){
			
			// When the character lies outside the area chk_scr_area tests with the 128 margin, it
			// is processed only on calls whose game_think_cnt parity matches num. For example, num
			// 5 runs at counts 3 and 5 and is skipped at 4. k=-1 does not skip, and this overrides
			// the k=1 set above.
			if( ( app.game_think_cnt & 1 ) == ( num & 1 ) )
				k = 1;
			else
				k = -1;
		}
	
		// j is the route slot used by this character, or -1 when it has none.
		j=move_chr_chk( app,num );
		if( k == 1 || !gchr_chk_life( app , num )
				|| ( ( app.gchr_flg[ num ] & 0x2000 ) == 0 &&
				j == -1 && app.gchr_move_type[ num ] != 5 && ! chk_scr_area( app,num , app.gchr_x[ num ] , app.gchr_y[ num ] , 128,0 ) ) ){
			// A skipped character with out_cnt pending gets flag KEY_DIR_2 and think_cnt
			// KEY_ALL_WORK_IDX, and out_cnt is cleared.
			if(app.gchr_out_cnt[ num ] > 0){
				app.gchr_flg[ num ] |= KEY_DIR_2;
				app.gchr_think_cnt[ num ] = KEY_ALL_WORK_IDX;
				app.gchr_out_cnt[ num ] = 0;
			}
			return 1;
		}else{
			if( app.gchr_move_type[ num ] != 5 ){
				app.gchr_bef_x[ num ] = app.gchr_x[ num ];
				app.gchr_bef_y[ num ] = app.gchr_y[ num ];
			}
			d=0;

			// f is passed through as the last argument of gctrl_gchr_move. It is 2 only for images
			// below KEY_DIR_ANA_ALL4 that are wider than 64.
			f=1;
			if( app.gchr_image_num[ num ] < KEY_DIR_ANA_ALL4 && app.gchr_atr_size_x[ num ] > 64 ) {
				f=2;
			}
			if( app.ply_act_flg > 0 ) {

				// While ply_act_flg is set, only a narrow set of slots runs. Value 10 drops every
				// slot from 2 upward except ply_act_num.
				if( app.ply_act_flg == 10 && num >= 2 && app.ply_act_num != num ){
					return 1;
				}

				// With bits 0x30 set in scr_hensu[3700], only ply_act_num and plyIdx pass. The
				// exception is flag 11 for slots below 2, which goes to the else branch.
				if( !( app.ply_act_flg == 11 && num < 2 ) && ( app.scr_hensu[ 3700 ] & 0x30 ) != 0 ){
					
					if( num != app.ply_act_num && num != app.plyIdx ){
						return 1;
					}
				}else{
					// Otherwise only ply_act_num passes, unless flag 11 is set with move_masu_flg
					// 2. Flag 11 also always drops slots 2 and up.
					if( !( app.ply_act_flg == 11 && app.move_masu_flg == 2 ) ){
						if( num != app.ply_act_num ){
							return 1;
						}
					}

					if( app.ply_act_flg == 11 && num >= 2 ){
						return 1;
					}
				}

				d=ply_act_go( app,num );

			}else{
				// While ply_efe_num is 3..5 and ply_efe_cnt is non-negative, every slot except
				// plyIdx returns. plyIdx falls through with m=1 to the stop handling.
				if( app.ply_efe_num >= 3 && app.ply_efe_num <= 5 && app.ply_efe_cnt >= 0 ){
					if( num != app.plyIdx ){
						return 1;
					}
					
				}else if( app.gchr_move_type[ num ] == 5 ){

					// move_type 5 runs only while plyDth is 0. With positive speed it steps along
					// gchr_move_muki when think_cnt is 0, and otherwise counts think_cnt down,
					// clamped at 0. A speed of 0 or less hands the slot to mov_flor_flg_chk.
					if( app.plyDth == 0 ){
						g=app.gchr_spd[ num ];
						if( g > 0 ){
							if( app.gchr_think_cnt[ num ] == 0 ){
								gctrl_gchr_move( app,num,app.gchr_move_muki[ num ],(short)g,3,app.gchr_spd[ num ],f );
							}else{
								app.gchr_think_cnt[ num ]--;
								if( app.gchr_think_cnt[ num ] < 0 ) app.gchr_think_cnt[ num ]=0;
							}
						}else{
							mov_flor_flg_chk( app,num );
						}
					}

				}else if( (num == app.plyIdx && (app.ply_fmov_x[num] != app.gchr_object_x[num]*65536 || app.ply_fmov_y[num] != app.gchr_object_y[num]*65536))
				 || ( num != app.plyIdx && ((app.gchr_x[ num ] != app.gchr_object_x[ num ]) || ( app.gchr_y[ num ] != app.gchr_object_y[ num ])) || (app.gchr_old_z[num]!=0||app.gchr_add_pru_cnt[num]!=0||app.gchr_rot_add[num]!=0 )) ){
					// Reached when the character is off its target, or when any jump, bounce or
					// rotate counter is running. For plyIdx the test compares ply_fmov, a 16.16
					// fixed-point position, with object*65536.
					m=0;

					if(num == app.plyIdx){
						if(app.sys_save[KEY_DIR_14]<=1){
							
							if(app.ply_next_pos_key!=0){
								int pp1;
								int pp2;
								
								// Axis bits in ply_next_pos_key are dropped once the player is
								// within one speed step of the queued position. For example, next
								// x 100, x 96 and spd 8 give |4| < 8, so bits 0xC0 are cleared.
								pp1 = app.ply_next_pos_x-app.gchr_x[num];
								pp2 = app.ply_next_pos_y-app.gchr_y[num];
								if(pp1<0)pp1*=-1;
								if(pp2<0)pp2*=-1;
								
								if(pp1<app.gchr_spd[num]){
									app.ply_next_pos_key &= ~0xC0L;
								}
								if(pp2<app.gchr_spd[num]){
									app.ply_next_pos_key &= ~0x9L;
								}
							}
						}
						
					}
					d = gctrl_gchr_move_add( app,num,1,j );

					app.gchr_stp_cnt[ num ]=0;
					if( num == app.plyIdx ){
							// This else also runs when none of the three chg_key_flg bits is set.
							// Either branch therefore leaves chg_key_flgw at 6 whenever it was -1.
							if( app.chg_key_flgw == -1 ){
								if( (app.chg_key_flg&( 0x20000000 | 0x00800000 | 0x00400000 ))!=0 
									&& app.scr_hensu[ 269 ]>=0 && app.scr_hensu[ 269 ]<2 && app.scr_hensu[ 270 ]>=0 && app.scr_hensu[ 270 ]<2
								){
									app.chg_key_flgw = 6;
									app.chg_key_flg = 0;
									app.last_sepa_cnt = 6;
									if( (app.scr_hensu[ 3700 ] & (0x4|0x40|0x8) )==0 
											&& app.scr_flg[ 1702 ]==0
									){

										ply_main_chg( app );

										// When continue_flg is 2, sp_chr_save is skipped and
										// last_sepa_cnt becomes 20 instead of 6.
										if( app.continue_flg != 2 ){
											sp_chr_save( app,app.scr_hensu[ 299 ] , app.scr_hensu[ 300 ] );
										}else{
											app.last_sepa_cnt = 20;
										}
										// All four input fields are zeroed right after
										// ply_main_chg, so no input read before the switch carries
										// into the next character.
										app.joyTrg =
										app.joy =
										app.joyAdd =
										app.joyAddTrg =0;

										
										snd_req_sub( app,KEY_DIR_9,1 );
										d=0;
									}
								}else{
									app.chg_key_flgw = 6;
									app.joy=app.joyTrg=0;
									d=0;
								}
							}



						// While SYS_KEY_BUTTON_MOVE_END is set, facing steps +1 mod 4 on every
						// third call. genCnt goes 0→1, 1→2, and at 2 it rotates and resets to 0.
						if( ( app.gchr_flg[ num ] & SYS_KEY_BUTTON_MOVE_END ) != 0 ){
						
							h=1;
							if( app.genCnt >= 2 ){
								app.gchr_muki[ num ] += (sbyte)h;
								app.gchr_muki[ num ] &= 3;
								app.genCnt=0;
							}else{

								app.genCnt++;
							}
						}
					}
					app.gchr_stp_cnt[ num ]=0;

					// add_pru alternates between 3 and 0, and the count drops each time add_pru is
					// found at 0. For example, count 2 with add_pru 3 runs 3→0, then count 1 with
					// add_pru 3, then 0, then count 0. The effect lasts 2×count calls.
					if( app.gchr_add_pru_cnt[num] != 0 ){
						if( app.gchr_add_pru[num] == 0 ){
							app.gchr_add_pru_cnt[num]--;
							if( app.gchr_add_pru_cnt[num] == 0 )
							{
								app.gchr_add_pru[num] = 0;
							}else{
								app.gchr_add_pru[num] = 3;
							}
						}else{
							app.gchr_add_pru[num] = 0;
						}
					}

					//キャラクターを振り向かせる論理（１キャラずつ）
						if( app.gchr_rot_add[num] != 0 ){
							int tmp2;
							//設定した向きに変える
							tmp2 = (int)( app.gchr_rot_add[ num ]%10 );

							h=1;
							if( app.gchr_rot_add[num] < KEY_DIR_6 )
								h = -1;
							
							if( ( app.gchr_rot_cnt[ num ] & 0xff ) >= tmp2 )
							{
								
								app.gchr_muki[num] += (sbyte)h;
								app.gchr_muki[num] &= 3;
								//設定した向きに変えたら何もしない
								if( app.gchr_muki[num] == app.gchr_rot_muki[num] )
								{
									app.gchr_rot_add[num] = 0;
								}
								app.gchr_rot_cnt[num] = 0;
							}
							else
							{
								app.gchr_rot_cnt[num]++;
							}
						}
					
					
					// old_z holds the hops left and object_z is the vertical speed, lowered by
					// SYS_KEY_BUTTON_ON on each call. When z reaches 0 or less it is clamped, a
					// hop is used up, and the speed is reset to make_z (576 from the route). A
					// nonzero bef_z also spins the facing each call: -1 when it is 1, +1
					// otherwise.
					if( app.gchr_old_z[num] != 0 ){
						if( app.gchr_bef_z[ num ] != 0 ){
							h=1;
							if( app.gchr_bef_z[ num ] == 1 )
								h=-1;
							app.gchr_muki[ num ] += (sbyte)h;
							app.gchr_muki[ num ] &= 3;
						}
						app.gchr_object_z[ num ] -= SYS_KEY_BUTTON_ON;
						app.gchr_z[ num ] += app.gchr_object_z[num];
						if( app.gchr_z[num] <= 0 ){
							app.gchr_z[num] = 0;
							app.gchr_old_z[num]--;
							if( app.gchr_old_z[num] > 0 )
								app.gchr_object_z[num] = app.gchr_make_z[num];
						}
					}else if( j != -1 && app.gchr_x[num] == app.gchr_object_x[num] && app.gchr_y[num] == app.gchr_object_y[num]
							&& app.gchr_old_z[num] != 0 && app.gchr_add_pru_cnt[num] == 0 && app.gchr_rot_add[num] == 0
					){
						m=1;
					}
				}else{
					
					// A stopped ply_act_num is snapped onto the plyIdx position. Y is player y
					// minus (act height - 1) plus 8; for example, 640 with height 64 gives 585.
					if( app.ply_act_num == num 
							&& ply_status_chk( app,0 )
					){
						//ここでplyが止まってるときにNPCと乗り物に乗るとずれるので修正
						//幻獣オーブ出現とかでだめっぽ+
						if( app.ply_act_num == 1 ){
							app.gchr_muki[ num ]=app.gchr_move_muki[ num ] = app.gchr_muki[ app.plyIdx ];
						}
						b=app.gchr_y[app.plyIdx] - ( app.gchr_atr_size_y[ app.ply_act_num ] - 1) +8;
						app.gchr_x[ app.ply_act_num ] = app.gchr_object_x[ app.ply_act_num ] = app.gchr_x[app.plyIdx];
						app.gchr_y[ app.ply_act_num ] = app.gchr_object_y[ app.ply_act_num ] = (short)b;
						if( app.ply_act_num < 2 ){
							// Slots below 2 also keep ply_fmov, a 16.16 fixed-point copy, so it
							// must be rewritten whenever gchr_x/y is set directly.
							app.ply_fmov_x[app.ply_act_num] = app.gchr_x[app.ply_act_num]*65536;
							app.ply_fmov_y[app.ply_act_num] = app.gchr_y[app.ply_act_num]*65536;
						}
					}
				}
			}

			if( m != 0 && (app.gchr_flg[num]&0x2) == 0 
			){
				app.gchr_flg[ num ] &= ~SYS_KEY_BUTTON_OFF;
				// At the end of a move, flags 192 are set and the character steps toward the
				// opposite facing, (muki+2)&3. For example, facing 1 gives direction 3. The step
				// length is USER_KEY_BUTTON_MAX/cel_move_cnt.
				if( ( app.gchr_flg[ num ] & SYS_KEY_BUTTON_MOVE_END ) != 0 ){
					c=-1;
					app.gchr_flg[ num ] |= 192;
					a = (sbyte)((app.gchr_muki[ num ]+2)&3);
					e = (int)(USER_KEY_BUTTON_MAX/cel_move_cnt);
					gctrl_gchr_move(app,num,a,(short)(e),1,(int)e,f );

					if( num == app.plyIdx ){
						// c is the talk_chk tile value for the plyIdx slot. A value in
						// 0..atrWlk[5] starts a slide of 8 (ply_srp_flg, ply_srp_cnt), unless it
						// already falls in 0..atrWlk[3]. Other slots keep c at -1.
						c=talk_chk( app , num , app.gchr_x[num] , app.gchr_y[num],app.gchr_muki[num],3 );
						if( app.atrWlk[3]>0 && c>=0 && c<=app.atrWlk[3] )
						{
							//アニメーションの終了位置だけ直したかったのでここでは何もしない。
						}
						else if( app.atrWlk[5] > 0 && c >= 0 && c <= app.atrWlk[5] )
						{
							app.ply_srp_flg = 1;
							app.ply_srp_cnt = 8;
						}

						d = 1;
					}

					// With c < 0 and bit 0x100000 set, the flags clear only once stp_cnt is
					// positive. Otherwise they clear at once, move_muki follows muki when no slide
					// is running, and dam_cnt is capped at 6.
					if( c < 0 && ( app.gchr_flg[num] & 0x100000 )!= 0 ){
						if( app.gchr_stp_cnt[num] > 0 ){
							app.gchr_flg[num] &=~( 0x4C0 | 0x100000 );
						}
					}else{
						app.gchr_flg[num] &=~( 0x4C0 | 0x100000 );
						if( app.ply_srp_flg == 0 ){
							app.gchr_move_muki[ num ] = app.gchr_muki[ num ];
						}
						
							if( app.gchr_dam_cnt[num]>6 )app.gchr_dam_cnt[num]=6;
						
					}
				}else if( app.gchr_out_cnt[ num ] != 0 ){
					// A character with out_cnt nonzero turns +1 on each call where out_cnt is a
					// multiple of 4. The counter itself is not changed here.
					if( ( app.gchr_out_cnt[ num ] & 3 ) == 0 ){
						app.gchr_muki[ num ] = app.gchr_move_muki[ num ] = (sbyte)((app.gchr_muki[ num ]+1)&3);
					}
				}else if( app.gchr_dam_cnt[num] != 0 ){
				}

				if( j != -1 ){

					// Each route point waits move_wait_time calls before the next point is read.
					if( app.move_wait_time[ j ] > 0 ){

						app.move_wait_time[ j ]--;


						if( (app.joy & _KEY_DIR_SELECT) != 0 && app.scr_flg[ 59 ] != 0 && num == 0 ){
							shared_data.frate_high = 200;
						}
						
					}else if( app.move_pos_idx[ j ] < app.move_pos_cnt[ j ] ){
						int fov=0;
						int tmp;
						int tmp2;
						int fx = 0;
						// The next route point becomes the movement target.
						app.gchr_object_x[ num ] = app.move_pos_x[ j ][app.move_pos_idx[j]];
						app.gchr_object_y[ num ] = app.move_pos_y[ j ][app.move_pos_idx[j]];

						// A move_jmp of 2 places the character on the point at once. Other nonzero
						// values do the same for non-player slots, but for plyIdx they only record
						// worp* data, set local_map_jmp to 2 and set scr_hensu[6] to 6.
						if( app.move_jmp[ j ][app.move_pos_idx[j]] == 2 ){

							app.gchr_x[num] = app.move_pos_x[j][app.move_pos_idx[j]];
							app.gchr_y[num] = app.move_pos_y[j][app.move_pos_idx[j]];
							if( num < 2 ){
								app.ply_fmov_x[num] = app.gchr_x[num]*65536;
								app.ply_fmov_y[num] = app.gchr_y[num]*65536;
							}
						}else if( app.move_jmp[ j ][app.move_pos_idx[j]] != 0 ){
							
							if( app.plyIdx == num ){
							
								app.player_walk_end_flg_bk = app.player_walk_end_flg;

								app.worpPosX = app.move_pos_x[j][app.move_pos_idx[j]];
								app.worpPosY = app.move_pos_y[j][app.move_pos_idx[j]];
								app.worpMuki = app.gchr_muki[ num ];
								app.worpMap = app.mapNum;
								app.local_map_jmp =2; 
								app.scr_hensu[ 6 ] = 6;


								
								if( app.scr_hensu[ 261 ] == 0 ){
									app.q_save_flg =true;
								}
							}else{
								app.gchr_x[num] = app.move_pos_x[j][app.move_pos_idx[j]];
								app.gchr_y[num] = app.move_pos_y[j][app.move_pos_idx[j]];
								if( num < 2 ){
									app.ply_fmov_x[num] = app.gchr_x[num]*65536;
									app.ply_fmov_y[num] = app.gchr_y[num]*65536;
								}
								tmp = v2_chr_view_chk( app,num );		
								if( tmp != -1 ){
									gctrl_char_view_change( app,num );
								}
							}
							fx=1;
						}
						app.gchr_spd[ num ] =app.move_spd[j][app.move_pos_idx[j]];
						
						// Facing is taken from the route only when flag 0x80 is clear or flg2 bit
						// 0x8 is set.
						if( (app.gchr_flg[num]&0x80) == 0 || (app.gchr_flg2[num]&0x8)!=0 ){
							if( app.move_muki[ j ][app.move_pos_idx[j]] ==127 ){
								if( app.gchr_x[num] != app.move_pos_x[j][app.move_pos_idx[j]] ||
										app.gchr_y[num] != app.move_pos_y[j][app.move_pos_idx[j]] ){
									// Muki 127 means face the target. The angle is rounded to the
									// nearest quarter: 100 gives (145/90)&3 = 1, and 350 gives
									// (395/90)&3 = 0.
									i = sub_deg_get( app,app.gchr_x[num],app.gchr_y[num],
															app.gchr_object_x[num],app.gchr_object_y[num] );
									app.gchr_move_muki[ num ] 
										=app.gchr_muki[ num ] = (sbyte)( ((i+45)/90)&3 );
									if( num == app.plyIdx ){
										app.worpMuki = app.gchr_move_muki[ num ];
									}
									app.gchr_talk_flg[ num ] = -1;
									if( num < 2 ){
										app.ply_fmov_muki[num] = app.gchr_move_muki[num];
									}
									fov=1;
								}
							}else{
								app.gchr_move_muki[ num ] 
										=app.gchr_muki[ num ] =app.move_muki[ j ][app.move_pos_idx[j]];

								if( num == app.plyIdx ){
									app.worpMuki = app.gchr_move_muki[ num ];
									if( app.gchr_talk_id != -1 ){
										app.gchr_talk_flg[app.gchr_talk_id] =-1;
										app.gchr_talk_id = -1;
									}	
								}
								
								if( num < 2 ){
									app.ply_fmov_muki[num] = app.gchr_move_muki[num];
								}
								fov=1;
							}
						}

						if( fx != 0 && num == app.ply_sub_num ){
							app.worpMukiSub = app.gchr_move_muki[ num ];
							app.worpPosXSub = app.gchr_x[ num ];
							app.worpPosYSub = app.gchr_y[ num ];
						}
						tmp=ply_npc_get(app);
						if( tmp>0 && tmp==num ){
							app.ply_npc_muki = app.gchr_muki[ num ];
						}
					
						// The wait is loaded before the index advances, so the countdown happens
						// before the next point is read.
						app.move_wait_time[ j ] = (int)app.move_wait[ j ][app.move_pos_idx[j]];
						if( app.move_flg_set[ j ][app.move_pos_idx[j]] != 0 ){
							app.gchr_flg[ num ] |= app.move_flg_set[ j ][ app.move_pos_idx[j] ];
							
							if( ( app.move_flg_set[ j ][ app.move_pos_idx[j] ] & 0x20 ) != 0 ){
								fov=1;
							}
						}
						if( app.move_flg_clr[ j ][app.move_pos_idx[j]] != 0 ){
							app.gchr_flg[ num ] &= ~app.move_flg_clr[ j ][app.move_pos_idx[j]];
							fov=1;
						}
						// A jump sets the hop count, a launch speed of 576 and a spin from
						// pyon_rot. Without hops, a nonzero pyon_rot instead starts a rotation.
						// Values below 10 are scaled by ten, so the last digit 0 means a step on
						// every call.
						if( app.move_pyon_cnt[ j ][ app.move_pos_idx[j] ] != 0 ){	//ジャンプさせる
							app.gchr_old_z[num]	=(short)(app.move_pyon_cnt[ j ][ app.move_pos_idx[j] ]);
							app.gchr_object_z[num]=app.gchr_make_z[num]=576;
							app.gchr_bef_z[num] = (short)(app.move_pyon_rot[ j ][ app.move_pos_idx[j] ]);
							fov=1;
						}else if( app.move_pyon_rot[ j ][ app.move_pos_idx[j] ] != 0 ){	//キャラクターを回転させる
							tmp=(int)( app.move_pyon_rot[ j ][ app.move_pos_idx[j] ] & 0xff );
							if( tmp < 10 ) tmp *= 10;
							app.gchr_rot_add[ num ]=(sbyte)tmp;
							app.gchr_rot_cnt[ num ]=0;
							app.gchr_rot_muki[num] = app.gchr_muki[num];
							fov=1;
						}
						
						if( app.move_pru_cnt[ j ][ app.move_pos_idx[j] ] != 0 ){	//プリンキップ
							app.gchr_add_pru_cnt[ num ]=(short)( app.move_pru_cnt[ j ][ app.move_pos_idx[j] ] );
							app.gchr_add_pru[ num ]=3;
							fov=1;
						}

						// The loop runs once, so only command slot 0 of each route point is run,
						// dispatched on the character code in element 0.
						for( tmp2=0;tmp2 < 1;tmp2++ ){
							switch( (int)app.move_cmd_para[ j ][ app.move_pos_idx[ j ] ][tmp2][0] ){
							case 	'E': 	//スクリプトエフェクトコマンド
								efe_set( app,app.move_cmd_para[ j ][ app.move_pos_idx[ j ] ][ tmp2 ][1] 
											,app.move_cmd_para[ j ][ app.move_pos_idx[ j ] ][ tmp2 ][2] 
											,app.move_cmd_para[ j ][ app.move_pos_idx[ j ] ][ tmp2 ][3] 
											,app.move_cmd_para[ j ][ app.move_pos_idx[ j ] ][ tmp2 ][4] 
											,app.move_cmd_para[ j ][ app.move_pos_idx[ j ] ][ tmp2 ][5] );
								break;
							case 	'M': 	//SE演奏
								scr_snd_req( app
									,app.move_cmd_para[ j ][ app.move_pos_idx[ j ] ][ tmp2 ][1] 
									,app.move_cmd_para[ j ][ app.move_pos_idx[ j ] ][ tmp2 ][2] 
								);
								break;
							case 	'D': //スクリプトフラグコマンド
							case 	'F': //システムフラグコマンド
							case 	'U': //システムフラグコマンド
								scr_flg_set( app,app.move_cmd_para[ j ][ app.move_pos_idx[ j ] ][ tmp2 ][1] 
											,app.move_cmd_para[ j ][ app.move_pos_idx[ j ] ][ tmp2 ][2] );
								break;
							case 	'H': //スクリプト変数コマンド
								scr_hensu_set( app,app.move_cmd_para[ j ][ app.move_pos_idx[ j ] ][ tmp2 ][1] 
											,app.move_cmd_para[ j ][ app.move_pos_idx[ j ] ][ tmp2 ][2] );
								break;
							case 	'V': 	//バイブレーション設定。
								vib_time_set( app,app.move_cmd_para[ j ][ app.move_pos_idx[ j ] ][ tmp2 ][1] );
								break;

							}
						}



								
						app.move_pos_idx[j]++;
						// A non-looping route is ended only after its last point once the
						// character stands on the target with no wait or counter left. Otherwise
						// it is ended at the next visit here.
						if( app.move_lop_flg[ j ] == 0 && app.move_wait_time[ j ] == 0 && app.move_pos_idx[j] >= app.move_pos_cnt[j] &&
								 app.gchr_object_x[num] == app.gchr_x[num] && app.gchr_object_y[num] == app.gchr_y[num]
								&& app.gchr_old_z[num] == 0 && app.gchr_add_pru_cnt[num] == 0 && app.gchr_rot_add[num] == 0
						){
							move_chr_kill( app,num );
						}

					}else{
						// A looping route restarts from point 0.
						if( app.move_lop_flg[ j ] != 0 ) app.move_pos_idx[ j ]=0;	
						else move_chr_kill( app,num );
					}
				}else if( tnk_act_chk( app,num ) && muki_chg_chk( app,num ) ){
					if( app.gchr_move_type[num] == 17 ){
						switch_on_chr_chk( app,num );
					}else if( app.gchr_move_type[num] == 19 ){
						tbox_tmp_think( app,num );
					}else{
						int tmp=0;
					
						if( app.gchr_move_type[ num ] > 1 && (app.gchr_flg[ num ] & 0x200 ) == 0
								&& app.worpWalkOld==0)
						{
						
							e=g=0;
							if( app.gchr_move_type[ num ] >= 10 && app.gchr_move_type[ num ] <= KEY_DIR_SC_UP ){
								i=app.gchr_spd[ num ];
								g=i;e=i;
							}else if( app.gchr_move_type[ num ] <= KEY_DIR_SC_DN ){
								e=KEY_DIR_SC_UP;
							}
						}
					}
				}
			}

			if( num == app.plyIdx ){
				// The fairies are resynced once per change of SYS_KEY_BUTTON_MOVE_END relative to
				// fairy_last_jump_flg. Each time, three fairy_move_chk calls run and all three
				// fairy objects are placed on the player, then the flag is flipped.
				if( ( app.gchr_flg[num] & SYS_KEY_BUTTON_MOVE_END) == 0 && fairy_last_jump_flg!=0 ){
					fairy_move_chk( app,app.gchr_spd[ app.plyIdx ],0 );
					fairy_move_chk( app,app.gchr_spd[ app.plyIdx ],0 );
					fairy_move_chk( app,app.gchr_spd[ app.plyIdx ],0 );
					app.fairy_obj_x[0] = app.gchr_x[num];
					app.fairy_obj_y[0] = app.gchr_y[num];
					app.fairy_obj_x[1] = app.gchr_x[num];
					app.fairy_obj_y[1] = app.gchr_y[num];
					app.fairy_obj_x[2] = app.gchr_x[num];
					app.fairy_obj_y[2] = app.gchr_y[num];
					fairy_last_jump_flg=0;
				}else if( ( app.gchr_flg[num] & SYS_KEY_BUTTON_MOVE_END) != 0 && fairy_last_jump_flg==0 ){
					fairy_move_chk( app,app.gchr_spd[ app.plyIdx ],0 );
					fairy_move_chk( app,app.gchr_spd[ app.plyIdx ],0 );
					fairy_move_chk( app,app.gchr_spd[ app.plyIdx ],0 );
					app.fairy_obj_x[0] = app.gchr_x[num];
					app.fairy_obj_y[0] = app.gchr_y[num];
					app.fairy_obj_x[1] = app.gchr_x[num];
					app.fairy_obj_y[1] = app.gchr_y[num];
					app.fairy_obj_x[2] = app.gchr_x[num];
					app.fairy_obj_y[2] = app.gchr_y[num];
					fairy_last_jump_flg=1;
				}
			}

			
		}
		return d;
	}

	/// <summary>
	/// Counts gchr_muki_chg down and returns false while it was nonzero, including the call that
	/// brings it to 0. For example, 2 gives false, false, then true.
	/// </summary>
	bool muki_chg_chk( gameSystem.GameLib app , int num ){
		if( app.gchr_muki_chg[ num ] != 0 ) {
			app.gchr_muki_chg[ num ]--;
			if( app.gchr_muki_chg[ num ] == 0 )
			{
				//アニメパターンを元に戻す
			}
			return false;
		}
		return true;
	}
	/// <summary>
	/// One below atrWlk[1], clamped to 0. For example, 16 gives 15. map_hit_get uses this value as
	/// its replacement result.
	/// </summary>
	int move_ok_hit_get( gameSystem.GameLib app ){
		int hit = app.atrWlk[1]-1;
		if( hit<0 )hit=0;
		return hit;
		
	}

	/// <summary>
	/// True for hit in [atrWlkStiStart, atrWlk[KEY_DIR_9]). Otherwise it retries with map_hit_base,
	/// so its result depends on the last map_data_get call.
	/// </summary>
	public bool toti_kaidan_chk( gameSystem.GameLib app , int hit ){
		bool rt_flg=false;
        if( hit>=app.atrWlkStiStart && hit<app.atrWlk[KEY_DIR_9] )rt_flg=true;
        else if( hit != app.map_hit_base ){
                hit=app.map_hit_base;
			if( hit>=app.atrWlkStiStart && hit<app.atrWlk[KEY_DIR_9] )rt_flg=true;
		}
		return rt_flg;
	}
/// <summary>
/// Positions outside the map return atrWlk[1]. Inside, the low 12 bits of the base layer are read,
/// and map_ex_data_hit is used where map_ex_data is not -1.
/// </summary>
public int map_data_get( gameSystem.GameLib app,int mx,int my )
{
	int hit;
	int hex = -1;
	if( mx<0 || my<0 || mx>=app.map_size_x || my>=app.map_size_y ){
		hit=app.atrWlk[1];
		return hit;
	}
	hit = app.map_data[ (int)mx][ (int)my ] & 0xFFF;

	if( app.map_ex_data[(int)mx][(int)my]!=-1){
		hex = app.map_ex_data_hit[ (int)mx][ (int)my ] & 0xFFF;
	}

	//海の判定
	app.map_hit_base = (short)hit;
	app.map_hit_umi=0;
	// map_hit_umi is set when atrWlkCnt[3] > 0 and the base or extra value lies in (atrWlk[1],
	// atrWlk[3]].
	if( app.atrWlkCnt[3]>0 && hit>app.atrWlk[1] && hit<=(int)app.atrWlk[3] ) app.map_hit_umi=1;
	else if( hex!=-1 && app.atrWlkCnt[3]>0 && hex>app.atrWlk[1] && hex<=(int)app.atrWlk[3] ) app.map_hit_umi=1;
	

	// The extra layer wins when the base is below atrWlk[1] or map_hit_umi is set. Otherwise it
	// wins only when it is below atrWlk[1]. With atrWlk[1] = 16: base 20 and extra 5 give 5, and
	// base 3 and extra 40 give 40.
	if( hit<app.atrWlk[1] || app.map_hit_umi != 0 ){

		if( hex!=-1){
			hit =app.map_ex_data_hit[ (int)mx][ (int)my ] & 0xFFF;
		}
	}else if( hex!=-1 && (hex<app.atrWlk[1] || app.map_hit_umi != 0 )){
		hit = (int)hex;
	}
	return hit;
}

/// <summary>
/// Slots other than plyIdx get the map_data_get value unchanged. For plyIdx, a kotei_flo_chk match
/// gives move_ok_hit_get, but a later branch can overwrite it.
/// </summary>
public int map_hit_get( gameSystem.GameLib app,int num,int mx,int my ,int mode=0)
{
	int hit = map_data_get( app,mx,my );
	int hit3;

	if( num == app.plyIdx ){
		if( kotei_flo_chk(app,mx,my) != 0 ){
			hit = move_ok_hit_get(app);
		}
		if( mode != 0 || app.scr_flg[KEY_DIR_23]==0 ){		//船、気球に乗ってnot
		
			// kakoi_wlk_chk returns -1 when it does not apply, 0 to return atrWlk[1], and nonzero
			// to return move_ok_hit_get.
			hit3 = kakoi_wlk_chk( app,mx,my );	//乗り物の囲みは、入る時だけでよい。
			if( hit3 != -1 ){
				if( hit3 != 0 ){
					hit = move_ok_hit_get(app);
				}else{
					hit = app.atrWlk[1];
				}
			}else if( hit>=app.atrWlk[KEY_DIR_7] && hit<=(int)app.atrWlk[3] ) hit = app.atrWlk[1];
		
		}else if( app.ship_chk_cancel == 0 ){
			// scr_flg[KEY_DIR_23] value 2 returns move_ok_hit_get for every tile. Value 5 does so
			// for two ranges. Other values use the range and sea tests below.
			if( app.scr_flg[KEY_DIR_23] == 2 ) hit = move_ok_hit_get(app);
			else if( app.scr_flg[KEY_DIR_23] == 5 ){ 
				if( hit>=app.atrWlk[KEY_DIR_7] && hit<=(int)app.atrWlk[3]
					|| hit>=app.atrWlk[KEY_DIR_2] && hit<=(int)app.atrWlk[KEY_DIR_5] ){ 
					hit = move_ok_hit_get(app);
				}
			}else if( hit>=app.atrWlk[KEY_DIR_7] && hit<=(int)app.atrWlk[3] ){		//船がサポート壊れた。何で？謎。
				hit = move_ok_hit_get(app);
			}else if( app.map_hit_umi != 0 && hit > (int)app.atrWlk[3] && hit <=(int)app.atrWlk[KEY_DIR_5] ){
					// Values in (atrWlk[3], atrWlk[KEY_DIR_5]] on a map_hit_umi tile are remapped
					// by map_toti_hanten.
					hit = (int)map_toti_hanten( app,hit );
			}else if( hit<app.atrWlk[1]
				|| (hit>app.atrWlk[1] && app.map_hit_umi == 0)
			){		//池を
				hit = app.atrWlk[1];
			}
		}else if( hit>=app.atrWlk[KEY_DIR_7] && hit<=(int)app.atrWlk[3] ) hit = app.atrWlk[1];
	}
	
	return hit;
}
/// <summary>
/// The first upper bound that hit does not exceed, among those whose atrWlkCnt is nonzero, picks a
/// partner value. Ranges with a zero count are passed over, and a hit above every bound is returned
/// unchanged.
/// </summary>
int map_toti_hanten( gameSystem.GameLib app ,int hit ){

	//12
	//南西
	if( hit <= app.atrWlk[KEY_DIR_8] && app.atrWlkCnt[KEY_DIR_8]>0 ) hit = app.atrWlk[1];
	//14
	//北西
	else if( hit <= app.atrWlk[8] && app.atrWlkCnt[8]>0 )  hit = app.atrWlk[9];
	//15
	else if( hit <= app.atrWlk[9] && app.atrWlkCnt[9]>0 ) hit = app.atrWlk[8];
	//16
	else if( hit <= app.atrWlk[10] && app.atrWlkCnt[10]>0 )  hit = app.atrWlk[11];
	//17
	else if( hit <= app.atrWlk[11] && app.atrWlkCnt[11]>0 )  hit = app.atrWlk[10];
	//18
	else if( hit <= app.atrWlk[KEY_DIR_SC_UP] && app.atrWlkCnt[KEY_DIR_SC_UP]>0 )  hit = app.atrWlk[KEY_DIR_5];
	//19
	else if( hit <= app.atrWlk[KEY_DIR_SC_DN] && app.atrWlkCnt[KEY_DIR_SC_DN]>0 )  hit = app.atrWlk[KEY_DIR_4];
	//20
	else if( hit <= app.atrWlk[14] && app.atrWlkCnt[14]>0 )  hit = app.atrWlk[KEY_DIR_3];
	//21
	else if( hit <= app.atrWlk[KEY_DIR_1] && app.atrWlkCnt[KEY_DIR_1]>0 )  hit = app.atrWlk[KEY_DIR_2];
	//22
	else if( hit <= app.atrWlk[KEY_DIR_2] && app.atrWlkCnt[KEY_DIR_2]>0 )  hit = app.atrWlk[KEY_DIR_1];
	//23
	else if( hit <= app.atrWlk[KEY_DIR_3] && app.atrWlkCnt[KEY_DIR_3]>0 )  hit = app.atrWlk[14];
	//24
	else if( hit <= app.atrWlk[KEY_DIR_4] && app.atrWlkCnt[KEY_DIR_4]>0 )  hit = app.atrWlk[KEY_DIR_SC_DN];
	//25
	else if( hit <= app.atrWlk[KEY_DIR_5] && app.atrWlkCnt[KEY_DIR_5]>0 )  hit = app.atrWlk[KEY_DIR_SC_UP];
	return hit;
}

//船から降りるときに、降りる場所が水または川なら降りれないのでチェック
int ship_oriru_chk(gameSystem.GameLib app){
	
	// Returns 1 when land_hit_chk accepts the tile 64 units ahead and no character other than
	// char_type 11 stands there, unless the map_data_put value is 59. ship_chk_cancel is 1 only
	// during the check and is left at 0 afterwards, not restored.
	int rt_flg=0;

	app.ship_chk_cancel=1;	//船か気球か出現オーブに乗っているのでfalseにしているが、それがチェックに引っかかって降りれなかったりするのを回避
	
	int n1=app.plyIdx;
	int q=0;

	// muki_pos_get offsets the player position by 64 along the current facing, one axis per call.
	int xx2=muki_pos_get( app,0,app.gchr_x[n1],app.gchr_muki[n1],64 );
	int yy2=muki_pos_get( app,1,app.gchr_y[n1],app.gchr_muki[n1],64 );

	if( land_hit_chk( app,n1,xx2,yy2 ) != 0 ){
		int n2=chr_idx_search( app,n1,(short)xx2,(short)yy2,1 );
		if(n2 < 0 || app.gchr_char_type[n2] == 11){
			
			rt_flg=1;
			int[,] ca2=
			{
				//chk_flg	hit
				{0 , 59,59},	//つり橋
			};				

			//先にデータを取得しておけば、今後は↑のテーブルを引いて判定すれば良いので
			//違うな。普通のと逆だからこっちの方が大変、

			int i2;

			// Dividing by 64 turns the position into tile indices. For example, 200 gives tile 3.
			// Only the low 16 bits are compared.
			q=app.map_data_put[(int)xx2/64][(int)yy2/64]&0xffff;
			for(i2=0;i2<ca2.GetLength(0);i2++){
				if( ca2[i2,0]==0 && q>=ca2[i2,1] && q<=ca2[i2,2] ){
					rt_flg=0;
					break;
				}
			}
			

		}
	}
	app.ship_chk_cancel=0;
	return rt_flg;
}

//飛行船から降りるときに、降りる場所が草原or海or川なら降りれないのでチェック
//mode		0:飛行船から降りる	1:飛行船に乗る	2:小型飛行機に乗る。プレイヤー本体と重なってたらNGで
int airship_oriru_chk(gameSystem.GameLib app,int mode){
	
	//id[0]	この判定をするかしないか　0は=。1は==
	//id[1]	from
	//id[2]	to
	int[,] ca2=
	{
		//chk_flg	hit
		{0 , 0,	3},		//海
		{0 , 14	,30},		//砂漠
		{0 , 32	,46},		//川
		{0 , 48 ,62},		//噴水
		{0 , 64 ,72},		//砂浜
		{0 , 80	,88},		//廃墟
		{0 , 86	,104},	//山
		{0 , 164,169},	//凍
		{0 , 180,185},	//錆び木
		{0 , 196,200},	//火山
		{0 , 212,216},	//自然
		{0 , 228,230},	//崖
		{1 , 156,156},	//小屋(地形データなしのため)
	};
	int rt_flg=0;
	int scr_bef;
	
	// scr_flg[KEY_DIR_23] is cleared only around land_hit_chk and restored before chr_hit_chk2 and
	// talk_chk run.
	scr_bef = (int)app.scr_flg[KEY_DIR_23];
	app.scr_flg[KEY_DIR_23]=0;

		short xx2=app.gchr_x[app.plyIdx];
		short yy2=app.gchr_y[app.plyIdx];
		if( mode == 2 ){
			// Only mode 2 snaps to the tile under the character's centre. For example, x 100 with
			// width 64 gives (132/64)*64 = 128.
			xx2=(short)( ( (app.gchr_x[app.plyIdx]+app.gchr_atr_size_x[app.plyIdx]/2)/64 )*64 );
			yy2=(short)( ( (app.gchr_y[app.plyIdx]+app.gchr_atr_size_y[app.plyIdx]/2)/64 )*64 );
		}

		int hit;
		hit = land_hit_chk( app,app.plyIdx,xx2,yy2 );
		app.scr_flg[KEY_DIR_23]=(sbyte)scr_bef;

		if( hit != 0 && chr_hit_chk2( app,app.plyIdx,xx2,yy2 ) == -1
				&& talk_chk( app,app.plyIdx,xx2,yy2 ,app.gchr_move_muki[app.plyIdx],0 ) == -1 ){
			//先にデータを取得しておけば、今後は↑のテーブルを引いて判定すれば良いので
			int mx,my,i;
			mx=xx2/64;
			my=yy2/64;
			hit = app.map_data_put[(int)mx][(int)my]&0xffff;
			// i = -1 marks a match among the twelve rows flagged 0. Without a match the loop
			// leaves i at the row count, so the extra-layer scan is skipped and the result is 0.
			for(i=0;i<ca2.GetLength(0);i++){
				if( ca2[i,0]==0 && hit>=ca2[i,1] && hit<=ca2[i,2] ){
					i=-1;
					break;
				}
			}
			if( i==-1 ){
				//ex_data
				hit = app.map_ex_data[(int)mx][(int)my];
				for(i=0;i<ca2.GetLength(0);i++){
				
					// The extra-layer scan succeeds at once when map_ex_data is -1, or on the
					// single row flagged 1 (156). So rt_flg is 1 only when both scans match.
					if( hit==-1 || ( ca2[i,0]==1 && hit>=ca2[i,1] && hit<=ca2[i,2] ) ){
						i=-1;
						break;
					}
				}
				if( i==-1 ){
					rt_flg = 1;
				}
			}
		}


	return rt_flg;
}
}
