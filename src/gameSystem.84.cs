/*
 * Resolves the steal skill in battle, picks normal-attack targets and queues their animations and
 * effects, schedules per-target request waits, and decides whether the player may change the
 * target of a selected item or skill. All of it works on the shared GameLib state passed as app.
 * The target-setting code fills btl_tag_set_tbl and tag_set_idx_max, which tag_req_wait_set then
 * reads, so waits are set only after targets are chosen. Steal results go into steal_msg at
 * steal_msg_idx, which advances once per pass. The test combining btl_auto_flg_chg_chk_flg,
 * sys_save[KEY_DIR_8] == 1 and btl_auto_flg selects the full animated presentation over the
 * shortened one.
 */
using System;
using UnityEngine;


public partial class gameSystem {

 /*
  * 盗みスキルによる盗み実行
  * 引数：
  * app		ゲームシステム参照用構造体ポインタ
  * idx		盗む敵キャラ番号(1 + Index)
  * mode     盗み実効モード
  * 戻り値：	無し
  */
  private void skill_steal_set(gameSystem.GameLib app,int idx, int mode)
  {
    // The success roll is srnd % 100, a value from 0 to 99, so a ratio of 80 succeeds on 80 of 100
    // values; the value 99 in the SC_DN column makes it 100.
    int steal_ratio	= 80;		// 盗み成功確率
    int i;
    int ran;
    // Threshold for the item roll: values from 80 up to tuboru-1 take held item 2 and higher
    // values fall to held item 3 (95 by default, 91 when the SC_UP column is 2).
    int tuboru = 95;
    int steal_get_item_idx = 0;
    bool suri_kanze_flg = false;	// 盗みスキルスリ完全成功フラグ
    bool suri_zennin_flg = false;	// 全員

    // Number of passes: one normally, three when the SC_UP column is 4.
    i = 1;

    if( skill_data_tbl[app.skillIdxSta][KEY_DIR_SC_DN] == 99 ){
      steal_ratio = 100;
    }

    if( skill_data_tbl[app.skillIdxSta][KEY_DIR_SC_UP] == 4 ){
      i = 3;
      steal_ratio = 100;
    }

    for( int sri=0; sri < i; sri++ ) {

      // Each pass fills one message slot, and steal_msg_idx is advanced only inside this check, so
      // once it reaches KEY_DIR_2 the remaining passes produce no message.
      if(app.steal_msg_idx < KEY_DIR_2){
				if(idx >= app.btl_ply_max){
					// idx counts players first, so idx - btl_ply_max is the enemy row. When the
					// third held-item entry is -1, its taken flag is cleared, so the any-false
					// test below lets such an enemy through to the branches that choose the
					// message.
					if(app.monster_dat_tbl[idx-app.btl_ply_max][KEY_DIR_4] == -1){
						app.steal_end_chk[idx-app.btl_ply_max][2]=false;
					}
	  			if( ! app.steal_end_chk[idx-app.btl_ply_max][ 0 ]
						||  ! app.steal_end_chk[idx-app.btl_ply_max][ 1 ]
						||  ! app.steal_end_chk[idx-app.btl_ply_max][ 2 ]
					){

				if( skill_data_tbl[app.skillIdxSta][KEY_DIR_SC_UP] == 2 ){
				  tuboru = 91;
				}

					// First roll decides success; on success ran is rolled again and reused as the
					// item selector.
					ran = srnd(app) % 100 ;	// 盗み確率抽選

					if(ran < steal_ratio){
						ran = srnd(app) % 100 ;	// 盗みアイテム抽選

						// 全員のスリ
						if(skill_data_tbl[app.skillIdxSta][11] == 1){
							if(srnd(app) % 100 < KEY_DIR_11){
								suri_zennin_flg = true;
							}
						}
						// 完全スリ
						else if(skill_data_tbl[app.skillIdxSta][11] == 2){
							if(srnd(app) % 100 < KEY_DIR_1){
								suri_kanze_flg = true;
							}
							else if(srnd(app) % 100 < KEY_DIR_11){
								suri_zennin_flg = true;
							}
						}

						// 通常攻撃で盗む
						if( skill_data_tbl[app.skillIdxSta][KEY_DIR_SC_UP] == 3 ){
							if(srnd(app) % 100 < skill_data_tbl[app.skillIdxSta][KEY_DIR_SC_DN]){
								suri_zennin_flg = true;
							}
						}

						// Mode 4 discards earlier flags and forces one slot per pass: pass 0 sets
						// ran to 0 to take held item 1, pass 1 sets suri_zennin_flg to take held
						// item 2, pass 2 sets suri_kanze_flg, which skips items 1 and 2 and
						// reaches item 3.
						if( skill_data_tbl[app.skillIdxSta][KEY_DIR_SC_UP] == 4 ){
							suri_kanze_flg = suri_zennin_flg = false;
							if(sri == 0){
								ran = 0;
							}
							else if(sri == 1){
								suri_zennin_flg = true;
							}
							else if(sri == 2){
								suri_kanze_flg = true;
							}
						}

						// -1 means nothing was taken; the test further down uses it to choose
						// between an item message and a failure message.
						app.steal_item_no[app.steal_msg_idx]=-1;
						bool steal_set_flg = false;	// 盗む手持ち決定済みフラグ

						// Held item 1 is chosen only when ran is below 80 (or the mode is 0), the
						// mode is below 2 or equal to 4, and neither flag is set. steal_set_flg is
						// set even when that item is already taken or -1, so the pass ends empty
						// instead of falling through. For example, mode 1 with ran 42 and item 1
						// already taken gives the failure message.
						if(ran < 80  ||  skill_data_tbl[app.skillIdxSta][KEY_DIR_SC_UP] == 0){
							if(skill_data_tbl[app.skillIdxSta][KEY_DIR_SC_UP] < 2 || skill_data_tbl[app.skillIdxSta][KEY_DIR_SC_UP] == 4){
							if(suri_kanze_flg == false &&  suri_zennin_flg == false){
								// 手持ち1盗む
								if(! app.steal_end_chk[idx-app.btl_ply_max][0]
									&&  app.monster_dat_tbl[idx-app.btl_ply_max][KEY_DIR_2] != -1){
									app.steal_item_no[app.steal_msg_idx] = (short)app.monster_dat_tbl[idx-app.btl_ply_max][KEY_DIR_2] ;
									app.steal_end_chk[idx-app.btl_ply_max][0]=true;
									steal_get_item_idx = 0;
									efe_pos_set(app,idx,0);
									effect_request2(drop_item_efe_no_get(app,app.monster_dat_tbl[idx-app.btl_ply_max][KEY_DIR_2], 0),app.efe_pos[0],app.efe_pos[1],app.efe_pos[2],idx+1,0,btl_efe_size_get(app,idx),tag_pos_vec_get(app,idx),tag_pos_vec_get(app,idx));
								}
								steal_set_flg = true;
							}
							}
						}
						// Default example: ran 85 skips item 1 and takes item 2, while ran 97
						// skips both and reaches item 3. suri_kanze_flg blocks item 2 but still
						// marks the choice as made.
						if(! steal_set_flg && (ran < tuboru || suri_zennin_flg == true)){
							if(suri_kanze_flg == false){
							// 手持ち2を盗む
							if(! app.steal_end_chk[idx-app.btl_ply_max][1]
								&&  app.monster_dat_tbl[idx-app.btl_ply_max][KEY_DIR_3] != -1){
								app.steal_item_no[app.steal_msg_idx] = (short)app.monster_dat_tbl[idx-app.btl_ply_max][KEY_DIR_3];
								app.steal_end_chk[idx-app.btl_ply_max][1]=true;
								steal_get_item_idx = 1;
								efe_pos_set(app,idx,0);
								effect_request2(drop_item_efe_no_get(app,app.monster_dat_tbl[idx-app.btl_ply_max][KEY_DIR_3], 1),app.efe_pos[0],app.efe_pos[1],app.efe_pos[2],idx+1,sri * 5,btl_efe_size_get(app,idx),tag_pos_vec_get(app,idx),tag_pos_vec_get(app,idx));
							}
								steal_set_flg = true;
							}
						}
						// Mode 3 never reaches held item 3.
						if(! steal_set_flg && skill_data_tbl[app.skillIdxSta][KEY_DIR_SC_UP] != 3){
						// 手持ち3を盗む
						if(! app.steal_end_chk[idx-app.btl_ply_max][2]
							&&  app.monster_dat_tbl[idx-app.btl_ply_max][KEY_DIR_4] != -1){
							app.steal_item_no[app.steal_msg_idx] = (short)app.monster_dat_tbl[idx-app.btl_ply_max][KEY_DIR_4];
							app.steal_end_chk[idx-app.btl_ply_max][2]=true;
							steal_get_item_idx = 2;
							efe_pos_set(app,idx,0);
							effect_request2(drop_item_efe_no_get(app,app.monster_dat_tbl[idx-app.btl_ply_max][KEY_DIR_4], 2),app.efe_pos[0],app.efe_pos[1],app.efe_pos[2],idx+1,sri * 5,btl_efe_size_get(app,idx),tag_pos_vec_get(app,idx),tag_pos_vec_get(app,idx));
						}
						}

						// The slot's taken flag is already set at this point, so an item refused
						// for a full bag is not offered again.
						if(app.steal_item_no[app.steal_msg_idx] != -1){

					// Below 99 held, item_chk adds one. At 99 only the message is written. Column
					// 8 equal to 204 switches all wording from stealing to dropping.
					if(get_have_item_num(app,app.steal_item_no[app.steal_msg_idx],0,0) < 99) {
						item_chk(app, app.steal_item_no[app.steal_msg_idx], 1);
						if(japan){
							if(skill_data_tbl[app.skillIdxSta][8] == 204){
								app.steal_msg[app.steal_msg_idx] =
									$"{item_nam_tbl[app.steal_item_no[app.steal_msg_idx]]}を落とした";
							}
							else{
								app.steal_msg[app.steal_msg_idx] =
									$"{item_nam_tbl[app.steal_item_no[app.steal_msg_idx]]}を盗んだ";
							}
						}
						else{
							if(skill_data_tbl[app.skillIdxSta][8] == 204){
								app.steal_msg[app.steal_msg_idx] =
									$"{e_item_nam_tbl[app.steal_item_no[app.steal_msg_idx]]} dropped!";
							}
							else{
								app.steal_msg[app.steal_msg_idx] =
									$"Stole {e_item_nam_tbl[app.steal_item_no[app.steal_msg_idx]]}!";
							}
						}
					}
					else {
						if(japan){
							if(skill_data_tbl[app.skillIdxSta][8] == 204){
								app.steal_msg[app.steal_msg_idx] =
									$"{item_nam_tbl[app.steal_item_no[app.steal_msg_idx]]}を落としたが持ちきれない";
							}
							else{
								app.steal_msg[app.steal_msg_idx] =
									$"{item_nam_tbl[app.steal_item_no[app.steal_msg_idx]]}を盗んだが持ちきれない";
							}
						}
						else{
							if(skill_data_tbl[app.skillIdxSta][8] == 204){
								app.steal_msg[app.steal_msg_idx] =
									$"{e_item_nam_tbl[app.steal_item_no[app.steal_msg_idx]]} dropped, but cannot carry anymore...";
							}
							else{
								app.steal_msg[app.steal_msg_idx] =
									$"Stole {e_item_nam_tbl[app.steal_item_no[app.steal_msg_idx]]}, but cannot carry anymore...";
							}
						}
					}
						}else{
							// Outside mode 4, an enemy that still lists any held item gives a
							// failure message, and one with all three entries at -1 gives a
							// nothing-to-steal message. Mode 4 passes that found nothing always
							// report that nothing more can be stolen.
							if(skill_data_tbl[app.skillIdxSta][KEY_DIR_SC_UP] != 4){
							if(app.monster_dat_tbl[idx-app.btl_ply_max][KEY_DIR_2] != -1
								|| app.monster_dat_tbl[idx-app.btl_ply_max][KEY_DIR_3] != -1
								|| app.monster_dat_tbl[idx-app.btl_ply_max][KEY_DIR_4] != -1){
								// 盗むのに失敗

								if(japan){
									if( skill_data_tbl[app.skillIdxSta][8] == 204){
										app.steal_msg[app.steal_msg_idx] =
											$"{emy_name_get(app,idx)}は落とさなかった";
									}else{
										app.steal_msg[app.steal_msg_idx] =
											$"{emy_name_get(app,idx)}から盗めなかった";
									}
								}else{
										if( skill_data_tbl[app.skillIdxSta][8] == 204){
								app.steal_msg[app.steal_msg_idx]
									=$"{emy_name_get(app, idx)} did not drop anything...";
										}else{
								app.steal_msg[app.steal_msg_idx]
									=$"Could not steal from {emy_name_get(app, idx)}...";
										}
								}
							}
							else{
								// 持っているアイテムが無い
								if(japan){
									if(skill_data_tbl[app.skillIdxSta][8] == 204){
										app.steal_msg[app.steal_msg_idx] =
											$"{emy_name_get(app,idx)}は落とす物がない";
									}else{
										app.steal_msg[app.steal_msg_idx] =
											$"{emy_name_get(app,idx)}は盗める物がない";
									}
								}else{
										if( skill_data_tbl[app.skillIdxSta][8] == 204){
								app.steal_msg[app.steal_msg_idx]
									=$"{emy_name_get(app, idx)} has no drop items...";
										}else{
								app.steal_msg[app.steal_msg_idx]
									=$"{emy_name_get(app, idx)} has no items to steal...";
										}
								}
							}
							}else{
							if(japan){
								app.steal_msg[app.steal_msg_idx] =
									$"{emy_name_get(app,idx)}はこれ以上盗める物がない";
							}
							else{
								app.steal_msg[app.steal_msg_idx]
									=$"{emy_name_get(app, idx)} has no items to steal...";
							}
							}
						}
					}
					else{
						// 持っているアイテムが無い
						if(app.monster_dat_tbl[idx-app.btl_ply_max][KEY_DIR_2] == -1
							&& app.monster_dat_tbl[idx-app.btl_ply_max][KEY_DIR_3] == -1
							&& app.monster_dat_tbl[idx-app.btl_ply_max][KEY_DIR_4] == -1){
								// An enemy with no held items at all has all three slots recorded
								// as finished even though the roll failed.
								app.steal_end_chk[idx-app.btl_ply_max][0] = true;
								app.steal_end_chk[idx-app.btl_ply_max][1] = true;
								app.steal_end_chk[idx-app.btl_ply_max][2] = true;
							if(japan){
								if(skill_data_tbl[app.skillIdxSta][8] == 204){
									app.steal_msg[app.steal_msg_idx] =
										$"{emy_name_get(app,idx)}は落とす物がない";
								}else{
									app.steal_msg[app.steal_msg_idx] =
										$"{emy_name_get(app,idx)}は盗める物がない";
								}
							}else{
									if( skill_data_tbl[app.skillIdxSta][8] == 204){
							app.steal_msg[app.steal_msg_idx]
								=$"{emy_name_get(app, idx)} has no drop items...";
									}else{
							app.steal_msg[app.steal_msg_idx]
								=$"{emy_name_get(app, idx)} has no items to steal...";
									}
							}
						}
						else{
							// 盗むのに失敗

							if(japan){
								if( skill_data_tbl[app.skillIdxSta][8] == 204){
									app.steal_msg[app.steal_msg_idx] =
										$"{emy_name_get(app,idx)}は落とさなかった";
								}else{
									app.steal_msg[app.steal_msg_idx] =
										$"{emy_name_get(app,idx)}から盗めなかった";
								}
							}else{
									if( skill_data_tbl[app.skillIdxSta][8] == 204){
							app.steal_msg[app.steal_msg_idx]
								=$"{emy_name_get(app, idx)} did not drop anything...";
									}else{
							app.steal_msg[app.steal_msg_idx]
								=$"Could not steal from {emy_name_get(app, idx)}...";
									}
							}
						}
					}
				}
	  		else{
					// 持っているアイテムが無い
					if(japan){
							if(skill_data_tbl[app.skillIdxSta][8] == 204){
								app.steal_msg[app.steal_msg_idx] =
									$"{emy_name_get(app,idx)}は落とす物がない";
							}else{
								app.steal_msg[app.steal_msg_idx] =
									$"{emy_name_get(app,idx)}は盗める物がない";
							}
					}else{
							if( skill_data_tbl[app.skillIdxSta][8] == 204){
							app.steal_msg[app.steal_msg_idx]
								=$"{emy_name_get(app, idx)} has no drop items...";
							}else{
							app.steal_msg[app.steal_msg_idx]
								=$"{emy_name_get(app, idx)} has no items to steal...";
							}
					}
				}
				}
				else{
					// Indices below btl_ply_max are party members, who cannot be stolen from.
					if(japan){
						app.steal_msg[app.steal_msg_idx] =
							"仲間から盗むなんてとんでもない！";
					}
					else{
						app.steal_msg[app.steal_msg_idx] =
							"Who steals from a companion?!";
					}
				}
      app.steal_msg_idx++;
      }
    }
  }
 /*
  * 通常攻撃ヒット、きゅうしょにあたったフラグリセット処理
  * 引数：
  * app		ゲームシステム参照用構造体ポインタ
  * 戻り値：	無し
  */
  private void nor_atk_flg_reset(gameSystem.GameLib app)
  {
    // Entries are indexed by character position, matching how nor_atk_tag_set stores results per
    // target index.
    for (int sri = 0; sri < KEY_DIR_SC_UP; sri++) {
      app.nor_atk_hit_flg[sri]    = false;
      app.nor_atk_cri_flg[sri]    = false;
    }
  }

 /*
  * 通常攻撃のターゲットを決定する処理
  * 引数：
  * app		ゲームシステム参照用構造体ポインタ
  * act_chr_idx			 行動位置
  * tag_idx		ターゲット対象位置
  * 戻り値：	通常攻撃ターゲット対象位置
  */
  private int nor_atk_tag_set(gameSystem.GameLib app,int act_chr_idx, int tag_idx)
  {
    int sri;
    int timer = tag_idx;
    int efe_size;

    // Read in pairs of animation number and delay: pair 0 uses only its first value (0), then (10,
    // 10), (11, 15) and (0, 30).
    int[] scr_num = new int[]{0, 0,    10, 10, 11, 15,   0, 30};

    btl_target_reset(app);

    // コンフューズ状態のキャラなら
    if((app.btl_chr_stat[act_chr_idx] & 0x2000) != 0){
      // Bit 0x2000 marks a confused character, whose target may be replaced by konran_skl_tag_chk.
      tag_idx = konran_skl_tag_chk(app, act_chr_idx, tag_idx, 0);
    }

    // 装備品判定
    efe_size = 0;
    // Checks run in the order 1, 0, 2 and the first match wins, giving an area size of 12, 7 or
    // 10; with no match the size stays 0.
    if(atk_hani_chg_soubi_chk(app, app.btl_act_que_tbl[0],1) != 0){
      efe_size = 12;
    }
    else if(atk_hani_chg_soubi_chk(app, app.btl_act_que_tbl[0],0) != 0){
      efe_size = 7;
    }
    else if(atk_hani_chg_soubi_chk(app, app.btl_act_que_tbl[0],2) != 0){
      efe_size = 10;
    }
    // Fills btl_tag_set_tbl and tag_set_idx_max, which everything below reads.
    skl_target_set(app,tag_idx,efe_size);

    // Only a single enemy target hit by a player, with both scene objects present, gets the
    // movement sequence. With several targets atk_btl_wait becomes 0.
    if( app.tag_set_idx_max != 1 ){
      app.atk_btl_wait = 0;
    }
    else if(app.btl_tag_set_tbl[0] >= app.btl_ply_max  &&  act_chr_idx < app.btl_ply_max
      &&  GSYS.cobj_data_obj[ 9 + app.btl_tag_set_tbl[0] - app.btl_ply_max ] != null
      &&  GSYS.cobj_data_obj[ app.scr_hensu[ 269 + app.btl_act_que_tbl[ 0 ] ] ] != null){
      Vector3 dojyou_pos = GSYS.cobj_data_obj[ 9 + app.btl_tag_set_tbl[0] - app.btl_ply_max ].transform.position;
      Vector3 act_pos = GSYS.cobj_data_obj[ app.scr_hensu[ 269 + app.btl_act_que_tbl[ 0 ] ] ].transform.position;

      if(! app.btl_auto_flg_chg_chk_flg  &&  app.sys_save[KEY_DIR_8] == 1  &&  ! app.btl_auto_flg){
				// Offsets accumulate: the first move goes to (+0.1, +0.1), the second to (+0.2, 0)
				// and the third back to the starting point.
				act_pos.x += 0.1f;
				act_pos.y += 0.1f;
				btl_chr_trans_req_set(app, act_chr_idx, act_pos, 10f,  1, 7);
				act_pos.x += 0.1f;
				act_pos.y -= 0.1f;
				btl_chr_trans_req_set(app, act_chr_idx, act_pos, 10f,  1, 8);
				act_pos.x -= 0.2f;
				btl_chr_trans_req_set(app, act_chr_idx, act_pos, 10f, app.atk_btl_wait, 30);
      }
    }

    // リクエストアニメーション発行
    if(! app.btl_auto_flg_chg_chk_flg  &&  app.sys_save[KEY_DIR_8] == 1  &&  ! app.btl_auto_flg){
      // scr_num.Length / 2 gives four requests. For example, sri 2 requests animation scr_num[4] =
      // 11 with scr_num[5] = 15.
      for(sri = 0 ; sri < (scr_num.Length/2) ; sri++){
				if(sri == 0){
					btl_animation_req(app.scr_hensu[269+act_chr_idx],scr_num[sri],0.0f,0);
				}
				else{
					btl_animation_req2(app, app.scr_hensu[269 + act_chr_idx], scr_num[sri*2], 0.0f, 0, scr_num[sri*2+1]);
				}
      }
    }
    else{
      // Shortened sequence used when the full animation is off: 11, then 12 with 3, then 0 with
      // 10.
      btl_animation_req(app.scr_hensu[269+act_chr_idx], 11, 0.0f, 0);
      btl_animation_req2(app, app.scr_hensu[269 + act_chr_idx], 12, 0.0f, 0, 3);
      btl_animation_req2(app, app.scr_hensu[269 + act_chr_idx], 0, 0.0f, 0, 10);
    }

    for(sri = 0 ; sri < app.tag_set_idx_max ; sri++){
      if(app.btl_tag_set_tbl[ sri ] != -1){
	// atk_hit_chk leaves its result in attack_hit_flg, which is copied per target before the next
	// target overwrites it.
	atk_hit_chk(app, act_chr_idx, app.btl_tag_set_tbl[ sri ], 0);
		app.nor_atk_hit_flg[ app.btl_tag_set_tbl[ sri ] ] = app.attack_hit_flg;
	if(! app.btl_auto_flg_chg_chk_flg  &&  app.sys_save[KEY_DIR_8] == 1  &&  ! app.btl_auto_flg){
				// Targets are passed as index + 1, and the last argument is 0 in the animated mode
				// and -7 otherwise.
				app.battle_efe_idx = (short)btl_nor_atk_efe_set(app,act_chr_idx,app.btl_tag_set_tbl[sri]+1, 0);
	}
	else{
				app.battle_efe_idx = (short)btl_nor_atk_efe_set(app,act_chr_idx,app.btl_tag_set_tbl[sri]+1, -7);
	}
	if(srnd(app) % 100 < 33){
        }
      }
    }
    // Returns the target after any confusion change, which may differ from the tag_idx passed in.
    return tag_idx;
  }

 /*
  * リクエストwait時間初期化処理
  * 引数：
  * app		ゲームシステム参照用構造体ポインタ
  * 戻り値：	無し
  */
  private void tag_req_wait_reset(gameSystem.GameLib app)
  {
    // Clears the waits that tag_req_wait_set assigns per character.
    for (int sri = 0; sri < KEY_DIR_SC_UP; sri++) {
      app.btl_req_wait_time[sri] = 0;
    }
  }

 /*
  * リクエストwait時間設定処理
  * 引数：
  * app		ゲームシステム参照用構造体ポインタ
  * tag		ターゲット対象キャラid(プレイヤー or 敵)
  * 戻り値：	無し
  */
  private void tag_req_wait_set(gameSystem.GameLib app,int tag)
  {
    int i,k,startIdx, endIdx, areaEmyIdx;
    int wait;
    wait = 0;

    // Outside the animated mode nothing is written, so any earlier wait values stay in place.
    if(! app.btl_auto_flg_chg_chk_flg  &&  app.sys_save[KEY_DIR_8] == 1  &&  ! app.btl_auto_flg){
      // 初期化
      for (i = 0; i < KEY_DIR_SC_UP; i++) {
				app.btl_req_wait_time_chk[i] = false;
      }

      // チーム区分判定
      startIdx = 0;
      // Players are scanned over positions 0 to btl_ply_max-1 and enemies over positions 5 to 10.
      endIdx = app.btl_ply_max;
      if( tag >= app.btl_ply_max){
				startIdx = 5;
				endIdx = 11;
      }

      // ターゲット到着順にリクエスト上がってくるように、wait時間を決定する
      // 六人パーティに対応できるように+5と11を行った
      for(i = startIdx ; i < endIdx ; i++){
				// Positions are scanned in order and mapped to character indices. Each targeted
				// character gets the next wait once, guarded by btl_req_wait_time_chk. For
				// example, three targets found in position order get 0, 6 and 12.
				areaEmyIdx = area_emy_idx_get(app,i);
      if( areaEmyIdx != -1){
				// 対象数ループ
	 		for(k = 0 ; k < app.tag_set_idx_max ; k++){
	    		if( app.btl_tag_set_tbl[ k ] == areaEmyIdx
					&& ! app.btl_req_wait_time_chk[ areaEmyIdx ] ){
	      			app.btl_req_wait_time[ areaEmyIdx ] = (sbyte)wait;
	      			app.btl_req_wait_time_chk[ areaEmyIdx ] = true;
	      			wait += 6;
	      			break;
	    		}
	  		}
      }
      }
    }
  }

 /**
  * 効果対象キャラ変更チェック処理
  *
  * パラメータ
  * app	ゲームシステム参照用構造体ポインタ
  *
  * 戻り値:
  * 	TRUE 対象キャラ変更可能
  *	FALSE 対象キャラ変更不可能
  */
  private int tag_emy_chr_chg_chk(gameSystem.GameLib app)
  {
    // 1 means the target may be changed and 0 means it may not. Any selBtl other than 1, 4 or 99
    // keeps 1.
    int chg_flg = 1;

    if(app.selBtl == 4){
      // For item use, any bit of 0x401B0200 in the item's third effect entry locks the target.
      if(  (item_effect_no_tbl[ app.have_item_list[ app.itemIdx ] ][2] & 0x401B0200) != 0  ){
	chg_flg = 0;
      }
    }
    else if(app.selBtl == 99  ||  app.selBtl == 1  ||  app.selBtl == 99){
      // バトルスキルのスキル効果参照用定義データ
      if(app.skillIdxSta >= 453  &&  app.skillIdxSta < 453){
	chg_flg = 0;
      }
      else{
	if(skill_data_tbl[app.skillIdxSta][3] == 13
	   ||  skill_data_tbl[app.skillIdxSta][3] == 15
	   ||  skill_data_tbl[app.skillIdxSta][3] == 11
	   ||  skill_data_tbl[app.skillIdxSta][3] == 8
	   ||  skill_data_tbl[app.skillIdxSta][3] == 6
	   ||  (skill_data_tbl[app.skillIdxSta][2] == 2 && skill_data_tbl[app.skillIdxSta][3] == 12)
	   ||  (skill_data_tbl[app.skillIdxSta][2] == 1 && skill_data_tbl[app.skillIdxSta][3] == 12)){
	  // For these effect kinds, when living_chr_get(app,0) is at most 1 and the skill index lies
	  // in 60 to 452, the function returns 0 at once without the checks below.
	  if(living_chr_get(app,0) <= 1  &&  app.skillIdxSta >= 60  &&  app.skillIdxSta < 453){
	    chg_flg = 0;
	    return chg_flg;
	  }
	}
	// These column 8 values, or column 3 equal to 2, lock the target outright.
	if(skill_data_tbl[app.skillIdxSta][8] == 22
	   ||  skill_data_tbl[app.skillIdxSta][8] == 60
	   ||  skill_data_tbl[app.skillIdxSta][8] == 147
	   ||  skill_data_tbl[app.skillIdxSta][8] == 85
	   ||  skill_data_tbl[app.skillIdxSta][8] == 176
	   ||  skill_data_tbl[app.skillIdxSta][8] == 92
	   ||  skill_data_tbl[app.skillIdxSta][8] == 67
	   ||  skill_data_tbl[app.skillIdxSta][3] == 2
	   ||  skill_data_tbl[app.skillIdxSta][8] == 224
	   ||  skill_data_tbl[app.skillIdxSta][8] == 166
	   ||  skill_data_tbl[app.skillIdxSta][8] == 94
	   ||  skill_data_tbl[app.skillIdxSta][8] == 37
	   ||  skill_data_tbl[app.skillIdxSta][8] == 36
	   ||  skill_data_tbl[app.skillIdxSta][8] == 151
	){
	  chg_flg = 0;
	}
	else if(skill_data_tbl[app.skillIdxSta][3] == 4
		||  skill_data_tbl[app.skillIdxSta][3] == 6
		||  skill_data_tbl[app.skillIdxSta][3] == 5){
	  // Kinds 4, 5 and 6 allow a change only while some party member with btl_chr_pos 0 still has
	  // HP above 0; for example, if every such member has 0 HP the result is 0.
	  chg_flg = 0;
	  for(int i = 0 ; i < app.btl_ply_max ; i++){
	    if(app.btl_chr_pos[i] == 0  &&  app.btl_chr_hp[i] > 0){
	      chg_flg = 1;
	      break;
	    }
	  }
	}
      }
    }
    return chg_flg;
  }

}
