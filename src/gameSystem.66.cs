/*
 * Chooses what a party member does on its turn when it acts on its own. auto_brain_set rolls an
 * action code from the weight and action columns of job_brain_tbl, then tries to back it with a
 * concrete skill, item or target through the helpers below, and falls back to attack or defend
 * when nothing fits. The helpers scan players' HP, SP and status bits and filter the skill list in
 * have_item_list into index lists in bh_item_list. The work passes through fields on GameLib:
 * Attack_Target, itemIdx, k_skl_idx, skillIdxSta and the list counters. Several helpers overwrite
 * these as they run, so call order decides what survives.
 */
using UnityEngine;

public partial class gameSystem
{
	#region define

	/// <summary>
	/// Status bitmasks tested against btl_chr_stat; entry i pairs with heel_item_tbl[i] and
	/// heel_skill_tbl[i], so table order sets cure priority.
	/// </summary>
	private int[]		ijyou_tbl;
	private int[]		heel_item_tbl;
	/// <summary>
	/// For each status entry, a list of skill numbers, tried in order; a first element of -1 stops
	/// the fallback to zen_heel_skill_tbl[0].
	/// </summary>
	private int[][]		heel_skill_tbl;
	/// <summary>
	/// Only element 0 is read, as the skill tried when no listed cure is held and as the cure for
	/// several statuses at once.
	/// </summary>
	private int[]		zen_heel_skill_tbl;
	/// <summary>
	/// HP item numbers in preference order; the first held item whose effect covers the missing HP
	/// wins.
	/// </summary>
	private int[]		hp_heel_item_tbl;
	private int[]		sp_heel_item_tbl;
	/// <summary>
	/// HP healing skill numbers in preference order, used by best_heel_skill_get in mode 0;
	/// zen_hp_heel_item_tbl serves mode 1.
	/// </summary>
	private int[]		hp_heel_item_tbl_num;
	private int[]		zen_hp_heel_item_tbl;
	/// <summary>
	/// Skills of type 11 enter the candidate list only if listed here.
	/// </summary>
	private int[]		sup_skill_tbl;
	/// <summary>
	/// Effect codes matched against skill columns 8 and 9; a match blocks automatic use in
	/// koudou_ply_chk.
	/// </summary>
	private short[]		jidou_non_use_skill_kouka_list;
	/// <summary>
	/// Row 1 gives the SP restored by items numbered 10 and up, indexed by item number minus 10.
	/// </summary>
	private int[][]		item_heal_hmp_add_tbl;

	#endregion
	#region 敵

	/// <summary>
	/// Picks one action for chr_idx and leaves its data in GameLib: rnd 0 attacks, 6 defends, 2
	/// heals or cures with a skill, 1 and 3 use other skills, 5 uses an item. The outer loop
	/// repeats until a case keeps rnd other than -1.
	/// </summary>
	private void auto_brain_set( GameLib app, int chr_idx )
	{
		int			selAct;
		int			acnt, work;
		int			hpArea;
		int			zok_ipm;
		int			chk_cnt;
		int			rnd;
		int			skl_list_mode = 4;

		// selAct is the character id used as the row of job_brain_tbl and the offset into
		// scr_hensu settings such as 1013 + selAct.
		selAct = app.scr_hensu[ 269 + chr_idx ];
		app.skillIdxSta = 0;
		app.k_skl_idx = 0;
		rnd = -1;
		btl_target_reset( app );
		hpArea = 5;
		short targ = -1;
		zok_ipm = 0;
		// Builds a bitmask with one bit per element number from use_zoku_tbl; for example elements
		// 1 and 3 give 0b1010. It filters skills for actions 1 and 2.
		use_zoku_set( app, selAct, 2 );
		for( int i = 0; i < app.use_zoku_max; i++ )
		{
			zok_ipm |= ( 1 << app.use_zoku_tbl[ i ] );
		}
		// Tries areas 5 to 9 in turn for an enemy. If none is found, the first index past the
		// players (btl_ply_max) is used.
		do
		{
			targ = (short)area_emy_idx_get( app, hpArea );
			hpArea ++;
			if ( hpArea > 9 )
			{
				hpArea = 5;
				targ = app.btl_ply_max;
				break;
			}
		}
		while ( targ == -1 );
		targ = app.Attack_Target = target_reset( app, targ, 0 );
		while ( true )
		{
			// When the setting at 1013 + selAct is 0 or 6 and the last turn departed from slot 1's
			// action, that action is forced once and the counter is cleared.
			if ( !app.bcombo_ply_flg && ( app.scr_hensu[ 1013 + selAct ] == 0 || app.scr_hensu[ 1013 + selAct ] == 6 ) && app.auto_brain_hosei_chk[ chr_idx ] > 0 )
			{
				rnd = app.job_brain_tbl[ selAct, 1 ];
				app.auto_brain_hosei_chk[ chr_idx ] = 0;
				// Bit 25 of btl_chr_flg2, or the scr_flg[142] state tested here, turns forced
				// skill actions 1 to 3 into a plain attack.
				if ( !app.bcombo_ply_flg && rnd == 3 &&
					( ( app.btl_chr_flg2[ chr_idx ] & ( 1 << 25 ) ) != 0 ||
					( app.scr_flg[ 142 ] == 1 && app.scr_hensu[ KEY_DIR_4 ] * 3 + app.scr_hensu[ KEY_DIR_5 ] == 5 ) ) )
				{
					rnd = 0;
				}
				else if ( !app.bcombo_ply_flg && ( rnd == 1 || rnd == 2 ) &&
						( ( app.btl_chr_flg2[ chr_idx ] & ( 1 << 25 ) ) != 0 ||
						( app.scr_flg[ 142 ] == 1 && app.scr_hensu[ KEY_DIR_4 ] * 3 + app.scr_hensu[ KEY_DIR_5 ] == 5 ) ) )
				{
					rnd = 0;
				}
			}
			else
			{
				// Repeats full seven-slot passes until one slot's roll succeeds with an allowed
				// action.
				for( ; rnd == -1; )
				{
					for( acnt = 0; acnt < 7; acnt++ )
					{
						work = app.job_brain_tbl[ selAct, acnt * 2 ];
						int _koudou = app.job_brain_tbl[ selAct, acnt * 2 + 1 ];
						// Scales the weight by a multiplier from mode 4. Weight 30 with multiplier
						// 10 gives 30 + 3 * 10 = 60; with the default multiplier 1 it gives 33.
						work += ( work + 9 ) / 10 * sakusen_num_chg_get( app, _koudou, 4, chr_idx );
						// The roll runs from 1 to 100 and must be below the weight, so a weight of
						// 60 succeeds on 59 of 100 rolls. Slots are tried in order, so earlier
						// slots take precedence.
						if ( ( srnd( app ) % 100 + 1 ) < work )
						{
							rnd = _koudou;
							if ( rnd == 3 && app.scr_flg[ 142 ] == 1 &&
									app.scr_hensu[ KEY_DIR_4 ] * 3 + app.scr_hensu[ KEY_DIR_5 ] == 5 )
							{
								rnd = -1;
							}
							else if ( ( rnd == 1 || rnd == 2 ) && ( app.scr_flg[ 142 ] == 1 &&
								app.scr_hensu[ KEY_DIR_4 ] * 3 + app.scr_hensu[ KEY_DIR_5 ] == 5 ) )
							{
								rnd = -1;
							}
							else
							{
								break;
							}
						}
					}
				}
			}
			// Bit 25 overrides every other choice with attack. Settings 4 and 10 turn an attack
			// into defend.
			if ( ( app.btl_chr_flg2[ chr_idx ] & ( 1 << 25 ) ) != 0 )
			{
				rnd = 0;
			}
			else if ( app.scr_hensu[ 1013 + selAct ] == 4 || app.scr_hensu[ 1013 + selAct ] == 10 )
			{
				if ( rnd == 0 )
				{
					rnd = 6;
				}
			}
			if ( rnd != -1 )
			{
				// Item and list counters are cleared so each case starts from an empty list.
				app.itemIdx = 
				app.itemIdxSta = 
				app.have_item_list_max = 0;
				bool unit_chk = false;
				switch ( rnd )
				{
				case 0:
					btl_attack_dat_set( app );
					btl_target_reset( app );
					fast_tag_set( app, 1 );
					// The target is rebuilt from selUse, shifted past the player indices, and then
					// refined by nor_atk_tag_set for the acting character btl_act_que_tbl[0].
					app.Attack_Target = target_reset( app, app.selUse + app.btl_ply_max, 0 );
					app.Attack_Target = (short)nor_atk_tag_set( app, app.btl_act_que_tbl[ 0 ], app.Attack_Target );
					break;
				case 6:
					def_action_set( app );
					// Defend also charges the actor by 10 and moves the battle phase to 5.
					ply_charge( app, app.btl_act_que_tbl[ 0 ], 10 );
					app.btl_pha = 5;
					break;
				case 2:
					app.have_item_list_max = 0;
					// Only types 10 to 11 are kept as healing candidates. have_item_list_idx_get
					// and the helpers return indices into have_item_list, not skill numbers.
					use_skill_list_set( app, zok_ipm, selAct, skl_list_mode );
					if ( app.have_item_list_max != 0 )
					{
						have_skill_list_data_get( app, 10, 11 );
						if ( app.bh_item_list_max != 0 )
						{
							app.skillIdxSta = 
							app.k_skl_idx = -1;
							acnt = -1;
							// First priority is the player with the lowest HP ratio at or under
							// the KEY_DIR_16 percent threshold, healed with the best affordable
							// skill.
							work = hp_down_chr_get( app, KEY_DIR_16, -1 );
							if ( work != -1 )
							{
								hpArea = sakusen_num_chg_get( app, 0, 3, chr_idx );
								acnt = -1;
								acnt = best_heel_skill_get( app, work, 0, chr_idx );
								if ( acnt != -1 )
								{
									targ = app.Attack_Target = (short)work;
								}
							}
							if ( acnt == -1 )
							{
								// With percent 0 only characters at 0 HP qualify, so this looks
								// for a knocked-out player and a held skill 63 or 62.
								work = hp_down_chr_get( app, 0, -1 );
								if ( work != -1 )
								{
									acnt = have_item_list_idx_get( app, 63 );
									if ( acnt != -1 )
									{
										targ = app.Attack_Target = (short)work;
									}
									else
									{
										acnt = have_item_list_idx_get( app, 62 );
										if ( acnt != -1 )
										{
											targ = app.Attack_Target = (short)work;
										}
									}
								}
								if ( acnt == -1 )
								{
									// stat_abnormal_chr_get sets Attack_Target and itemIdx itself.
									// If it finds nothing it leaves Attack_Target at -1, and later
									// steps set it again.
									if( stat_abnormal_chr_get( app, 1 ) != -1 )
									{
										acnt = app.itemIdx;
									}
									else
									{
										work = hp_down_chr_get( app, sakusen_num_chg_get( app, 0, 1, chr_idx ), -1 );
										if ( work != -1 )
										{
											acnt = best_heel_skill_get( app, work, 0, chr_idx );
											if ( acnt != -1 )
											{
												targ = app.Attack_Target = (short)work;
											}
										}
										if ( acnt == -1 && ( work = skill_all_up_kouka_tag_chk( app, 0 ) ) != -1 )
										{
											targ = app.Attack_Target = (short)work;
											acnt = app.itemIdx;
										}
									}
								}
							}
							if ( acnt != -1 )
							{
								app.k_skl_idx =
								app.skillIdxSta = app.have_item_list[ acnt ];
								// Keeps rnd at 2 only if koudou_ply_chk approves the chosen skill.
								// In combo play the choice is kept without queuing use data.
								if ( koudou_ply_chk( app, rnd, app.Attack_Target, chr_idx ) != 0 )
								{
									if ( !app.bcombo_ply_flg )
									{
										app.selUse = app.Attack_Target;
										btl_target_set( app, app.Attack_Target );
										btl_skill_use_dat_set( app, acnt, app.Attack_Target );
									}
									break;
								}
							}
						}
					}
					// Reached when no skill or target qualified; rnd -1 sends control to the
					// fallback below.
					app.k_skl_idx = 
					app.skillIdxSta = 0;
					rnd = -1;
					break;
				case 1:
				case 3:
					if ( rnd == 1 )
					{
						app.have_item_list_max = 0;
						// Action 1 filters by the element mask; action 3 passes -1 instead of the
						// mask.
						use_skill_list_set( app, zok_ipm, selAct, skl_list_mode );
					}
					else
					{
						app.have_item_list_max = 0;
						use_skill_list_set( app, -1, selAct, 4 );
					}
					if ( app.have_item_list_max != 0 )
					{
						chk_cnt = 6;
						bool moyaroki_flg = false;
						// Uses a support skill on itself when, outside combo and escape, the
						// counter has reached 6 or this is its first turn and a 60% roll passes,
						// or always under setting 4. That path clears the counter.
						if ( ( !app.bcombo_ply_flg && ( app.brain_action_time[ chr_idx ] >= chk_cnt || app.btl_chr_turn[ chr_idx ] == 1 ) && !app.btl_esc_flg && srnd( app ) % 100 < 60 )
							|| app.scr_hensu[ 1013 + selAct ] == 4 )
						{
							have_skill_list_data_get_sub( app, rnd, 0, chr_idx );
							app.brain_action_time[ chr_idx ] = 0;
							moyaroki_flg = true;
						}
						else
						{
							have_skill_list_data_get_sub( app, rnd, 1, chr_idx );
						}
						if ( app.bh_item_list_max != 0 )
						{
							app.k_skl_idx = 
							app.skillIdxSta = -1;
							// Tries at most the number of candidates given by mode 2. Each
							// candidate has its own chance from mode 0, and the last list entry is
							// taken without a roll if the loop reaches it.
							hpArea = sakusen_num_chg_get( app, 0, 2, chr_idx );
							for ( int i = 0; i < hpArea; i++ )
							{
								acnt = sakusen_num_chg_get( app, i, 0, chr_idx );
								if ( ( srnd( app ) % 100 < acnt ) || i == ( app.bh_item_list_max - 1 ) )
								{
									app.k_skl_idx = app.have_item_list[ app.bh_item_list[ i ] ];
									app.skillIdxSta = app.have_item_list[ app.bh_item_list[ i ] ];
									if ( app.Attack_Target != -1 && koudou_ply_chk( app, rnd, app.Attack_Target, chr_idx ) != 0 &&
										 skill_data_tbl[ app.skillIdxSta ][ 8 ] != KEY_DIR_8 ) // かばう は キャラにだけ使用させる
									{
										if ( !app.bcombo_ply_flg )
										{
											if ( !moyaroki_flg )
											{
												// Offensive skills store the enemy's index relative
												// to the enemy block; support skills retarget to the
												// user itself.
												app.selUse = app.Attack_Target - app.btl_ply_max;
											}
											else
											{
												app.selUse = 
												app.Attack_Target = (short)chr_idx;
											}
											btl_skill_use_dat_set( app, app.bh_item_list[ i ], app.Attack_Target );
										}
										break;
									}
									else
									{
										app.k_skl_idx = 
										app.skillIdxSta = -1;
									}
								}
							}
							// skillIdxSta stays -1 after every rejection, so a value other than -1
							// means a skill was queued and rnd is kept.
							if(app.skillIdxSta != -1 )
							{
								break;
							}
						}
						else
						{
							// An empty list under settings other than 3 and 9 sets unit_chk, which
							// makes the fallback attack without a roll.
							if ( app.scr_hensu[ 1013 + selAct ] != 3 && app.scr_hensu[ 1013 + selAct ] != 9 )
							{
								unit_chk = true;
							}
						}
					}
					else
					{
						if ( app.scr_hensu[ 1013 + selAct ] != 3 && app.scr_hensu[ 1013 + selAct ] != 9 )
						{
							unit_chk = true;
						}
					}
					app.k_skl_idx = 
					app.skillIdxSta = 0;
					rnd = -1;
					break;
				case 5:
					app.have_item_list_max = 0;
					// Builds the held item list for this turn's choice. itemIdx starts at -1 so a
					// failed chain is detectable.
					btl_item_list_set( app, 100, 1, KEY_DIR_19 );
					app.itemIdx = -1;
					if ( app.have_item_list_max != 0 )
					{
						// Each step that finds an item breaks out, and the final check breaks when
						// none was found, so the body runs only once as a priority chain.
						while ( true )
						{
							work = hp_down_chr_get( app, KEY_DIR_16, -1 );
							if ( work != -1 )
							{
								app.itemIdx = best_heel_item_get( app, work, 0 );
								if ( app.itemIdx != -1 )
								{
									targ = app.Attack_Target = (short)work;
									break;
								}
							}
							// A cure target found by stat_abnormal_chr_get ends the chain with its
							// itemIdx and Attack_Target.
							if ( stat_abnormal_chr_get( app, 0 ) != -1 )
							{
								break;
							}
							work = sp_down_chr_get( app, KEY_DIR_ANA_ALL, -1 );
							if ( work != -1 )
							{
								app.itemIdx = best_heel_item_get( app, work, 1 );
								if ( app.itemIdx != -1 )
								{
									targ = app.Attack_Target = (short)work;
									break;
								}
							}
							work = hp_down_chr_get( app, sakusen_num_chg_get( app, 0, 1, chr_idx ), -1 );
							if ( work != -1 )
							{
								app.itemIdx = best_heel_item_get( app, work, 0 );
								if ( app.itemIdx != -1 )
								{
									targ = app.Attack_Target = (short)work;
									break;
								}
							}
							work = hp_down_chr_get( app, 0, -1 );
							if ( work != -1 )
							{
								app.itemIdx = have_item_list_idx_get( app, KEY_DIR_5 );
								if ( app.itemIdx == -1 )
								{
									app.itemIdx = have_item_list_idx_get( app, KEY_DIR_6 );
								}
								if ( app.itemIdx != -1 )
								{
									targ = app.Attack_Target = (short)work;
									break;
								}
							}
							// Support items need 2 counted turns normally, or 4 while btl_esc_flg
							// is set.
							chk_cnt = 4;
							if ( !app.btl_esc_flg )
							{
								chk_cnt = 2;
							}
							if ( app.brain_action_time[ chr_idx ] >= chk_cnt )
							{
								app.itemIdx = support_item_tag_set( app );
								if ( app.itemIdx != -1 )
								{
									targ = app.Attack_Target;
									break;
								}
							}
							if ( app.itemIdx == -1 )
							{
								break;
							}
						}
						if ( app.itemIdx != -1 )
						{
							app.selUse = app.Attack_Target;
							btl_target_set( app, app.Attack_Target );
							btl_item_use_dat_set( app, app.itemIdx, 1, app.Attack_Target );
							// itemIdxKeep records the queued item's list index.
							app.itemIdxKeep = app.itemIdx;
							break;
						}
					}
					rnd = -1;
					break;
				default:
					break;
				}
				if ( rnd != -1 )
				{
					targ = app.Attack_Target;
					break; // 最終的なターゲットを確定したら上記で選択した行動を返す
				}
				else // 行動を格納できなかった時
				{
					// Restores the target found at the start, because the helpers may have left
					// Attack_Target at -1 or on a friendly character.
					app.Attack_Target = targ;
					if ( !app.bcombo_ply_flg )
					{
						// The rolls give 90% attack, and a 5% roll plus a KEY_DIR_ANA_ALL roll
						// gives defend. Otherwise rnd stays -1 and the outer loop picks again.
						if ( ( srnd( app ) % 100 < 90 ) || unit_chk )
						{
							rnd = 0;
						}
						else if ( ( srnd( app ) % 100 < 5 && srnd( app ) % 100 < KEY_DIR_ANA_ALL ) )
						{
							rnd = 6;
						}
						// When the mode 4 multiplier for defend is 2 (the actor's HP is low),
						// another roll against the mode 5 chance can switch to defend.
						if ( sakusen_num_chg_get( app, 6, 4, chr_idx ) == 2 )
						{
							hpArea = sakusen_num_chg_get( app, 0, 5, chr_idx );
							if ( ( srnd( app ) % 100 < hpArea ) )
							{
								rnd = 6;
							}
						}
					}
				}
			}
		}
		if ( !app.bcombo_ply_flg && rnd != 0 && rnd != 6 ) // 行動が "たたかう" か "ぼうぎょ" の場合は 機嫌に影響しない
		{
			app.brain_action_time[ chr_idx ] ++;
		}
		if ( !app.bcombo_ply_flg )
		{
			if ( app.scr_hensu[ 1013 + selAct ] == 0 || app.scr_hensu[ 1013 + selAct ] == 6 )
			{
				// Counts turns that ignored slot 1's action, which arms the forced branch at the
				// top on the next call.
				if ( rnd != app.job_brain_tbl[ selAct, 1 ] )
				{
					app.auto_brain_hosei_chk[ chr_idx ] ++;
				}
			}
		}
		
	}

	/// <summary>
	/// Returns a power value for skill skl_no used by chr_idx. The base is column 7 times a hit
	/// count, adjusted by the effect code in column 8. Mode is passed to skl_atk_num_get and
	/// enables the area heal and percentage cases only when it is 2.
	/// </summary>
	private int skl_pw_data_get( GameLib app, int skl_no, int chr_idx, int mode )
	{
		int siz = 1;
		int skl;
		int cnId = app.scr_hensu[ 269 + chr_idx ];
		int hp, hpmx, sp, spmx, bp;
		// Outside battle the stats come from saved scr_hensu slots read as pairs by sint_get2, and
		// max HP is the sum of three pairs. In battle they come from the live battle arrays.
		if ( !app.battle_flg )
		{
			hp = sint_get2( app, app.scr_hensu, 394 + cnId, 1115 + cnId );
			hpmx = sint_get2( app, app.scr_hensu, 402 + cnId, 1123 + cnId ) +
						sint_get2( app, app.scr_hensu, 546 + cnId, 1131 + cnId ) +
						sint_get2( app, app.scr_hensu, 722 + cnId, 1139 + cnId );
			sp = app.scr_hensu[ 410 + cnId ];
			spmx = app.scr_hensu[ 418 + cnId ];
			bp = app.scr_hensu[ 800 + cnId ];
		}
		else
		{
			hp = app.btl_chr_hp_write[ chr_idx ];
			hpmx = app.btl_chr_hp_max[ chr_idx ];
			sp = get_btl_chr_sp_write( app, chr_idx );
			spmx = app.btl_chr_sp_max[ chr_idx ];
			bp = app.btl_chr_bp_write[ chr_idx ];
		}

		if( skill_data_tbl[ skl_no ][ 2 ] == 2 ||
			skill_data_tbl[ skl_no ][ 3 ] == KEY_DIR_SC_DN ||
			skill_data_tbl[ skl_no ][ 3 ] == 11 || skill_data_tbl[ skl_no ][ 3 ] == 8 ||
			skill_data_tbl[ skl_no ][ 3 ] == 6 || skill_data_tbl[ skl_no ][ 2 ] == 1 )
		{
			// siz is 1 unless the type or category column matches one of these values, so most
			// skills score just column 7.
			siz = skl_atk_num_get( app, skl_no, hp, sp, mode, chr_idx );
		}
		skl = 0;
		skl = skill_data_tbl[ skl_no ][ 7 ] * siz;

		if( skill_data_tbl[ skl_no ][ 8 ] == 112 )		// 範囲回復
		{
			if ( mode == 2 )
			{
				skl += skill_data_tbl[ skl_no ][ KEY_DIR_SC_DN ];
			}
		}
		else if ( skill_data_tbl[ skl_no ][ 8 ] == 143 )
		{
			if ( mode == 2 )
			{
				skl = skl * skill_data_tbl[ skl_no ][ KEY_DIR_SC_DN ] / 100;
			}
		}
		else if( skill_data_tbl[ skl_no ][ 8 ] == 132 )
		{
			long tmp;
			tmp = skl;
			// The long avoids overflow in the product. Base 200 with 30 of 60 SP gives 200 * 30 /
			// 60 = 100.
			tmp = tmp * sp / spmx;
			skl = (int)tmp;
		}
		else if( skill_data_tbl[ skl_no ][ 8 ] == 169 )	// 威力変更ＰＯＷ
		{
			skl = skill_data_tbl[ skl_no ][ KEY_DIR_SC_DN ];
		}
		else if( skill_data_tbl[ skl_no ][ 8 ] == 233 )	// 自身のＨＰが減るほど強くなる技　補助版
		{
			long tmp;
			tmp = skl;
			// Scales by missing HP: base 200, HP 25 of 100 gives 200 * 75 / 100 = 150.
			tmp = tmp * ( hpmx - hp ) / hpmx;
			skl = (int)tmp;
		}
		else if( skill_data_tbl[ skl_no ][ 8 ] == 168 )	// 防御力の3倍の威力
		{
			skl = 3 * bp;
		}
		else if( skill_data_tbl[ skl_no ][ 8 ] == 247 )	// ＨＰが偶数の時、威力二倍
		{
			if ( hp % 2 == 0 )
			{
				skl *= 2;
			}
		}
		else if ( skill_data_tbl[ skl_no ][ 8 ] == 121 )
		{
			if ( chr_idx < app.btl_ply_max )
			{
				// Only players get the bonus: (scr_hensu[738 + id] + 1) times column 11, capped at
				// column KEY_DIR_SC_DN times 100.
				skl += ( ( app.scr_hensu[ 738 + app.scr_hensu[ 269 + chr_idx ] ] + 1 ) * skill_data_tbl[ skl_no ][ 11 ] );
				if ( skl > skill_data_tbl[ skl_no ][ KEY_DIR_SC_DN ] * 100 )
				{
					skl = skill_data_tbl[ skl_no ][ KEY_DIR_SC_DN ] * 100;
				}
			}
		}
		// This check runs after the effect branch, so at full HP and SP it replaces any value
		// computed above.
		if( skill_data_tbl[ skl_no ][ 9 ] == 122 && hp == hpmx && sp == spmx )			// フルチャージ
		{
			skl = skill_data_tbl[ skl_no ][ KEY_DIR_SC_DN ];
		}

		return skl;
	}

	/// <summary>
	/// Orders bh_item_list by descending mode 0 power by exchanging entries. Power is recomputed on
	/// each comparison, so a list of n entries makes about n * n / 2 calls.
	/// </summary>
	private void bh_item_list_sort( GameLib app, int chr_idx )
	{
		for ( int i = 0; i < app.bh_item_list_max - 1; i++ )
		{
			int j,_min;
			int siki = skl_pw_data_get( app, app.have_item_list[ app.bh_item_list[ i ] ], chr_idx, 0 );
			for ( j = i + 1; j < app.bh_item_list_max; j++ )
			{
				int siki2 = skl_pw_data_get( app, app.have_item_list[ app.bh_item_list[ j ] ], chr_idx, 0 );
				if ( siki < siki2 )
				{
					_min = app.bh_item_list[ i ];
					app.bh_item_list[ i ] = app.bh_item_list[ j ];
					app.bh_item_list[ j ] = (short)_min;
					siki = siki2;
				}
			}
		}
	}

	/// <summary>
	/// Mode 0 keeps support skills of type 11; mode 1 keeps types 0 to 8 sorted strongest first.
	/// Other modes leave bh_item_list unchanged.
	/// </summary>
	private void have_skill_list_data_get_sub( GameLib app, int koudou, int mode, int chr_idx )
	{
		if ( mode == 0 )
		{
			have_skill_list_data_get( app, 11, 11 );
		}
		else if ( mode == 1 )
		{
			have_skill_list_data_get( app, 0, 8 );
			bh_item_list_sort( app, chr_idx );
		}
	}

	private void have_skill_list_data_get( GameLib app, int type_min, int type_max )
	{
		app.bh_item_list_max = 0;
		// Scans from the end, so bh_item_list holds have_item_list indices in reverse list order.
		for ( int i = app.have_item_list_max - 1; i >= 0; i-- )
		{
			if ( skill_data_tbl[ app.have_item_list[ i ] ][ 2 ] >= type_min && skill_data_tbl[ app.have_item_list[ i ] ][ 2 ] <= type_max )
			{
				if ( skill_data_tbl[ app.have_item_list[ i ] ][ 2 ] != 11 )
				{
					if ( skill_data_tbl[ app.have_item_list[ i ] ][ 8 ] != KEY_DIR_10 || skill_data_tbl[ app.have_item_list[ i ] ][ 11 ] != 1 )  // 敵専用技はリストに入れない
					{
						app.bh_item_list[ app.bh_item_list_max++ ] = (short)i;
					}
				}
				else
				{
					// Type 11 skills need a match in sup_skill_tbl; the break stops a duplicate
					// from being added twice.
					for ( int SLen = sup_skill_tbl.Length, n = 0; n < SLen; n++ )
					{
						if ( sup_skill_tbl[ n ] == app.have_item_list[ i ] )
						{
							app.bh_item_list[ app.bh_item_list_max++ ] = (short)i;
							break;
						}
					}
				}
			}
		}
	}

	private int btl_skl_sp_get( GameLib app, int skl_no )
	{
		// Column 0 is what best_heel_skill_get compares against the caster's current SP.
		return skill_data_tbl[ skl_no ][ 0 ];
	}

	/// <summary>
	/// Returns 1 if the action may be used automatically, 0 if not. Callers must set k_skl_idx and
	/// skillIdxSta first, and the acting character is always btl_act_que_tbl[0]. Actions other than
	/// 1 to 3 pass unchecked.
	/// </summary>
	private int koudou_ply_chk( GameLib app, int koudou, int tag, int chr_idx )
	{
		int ret = 1;
		if ( koudou == -1 )
		{
			return 0;
		}
		else if ( koudou == 1 || koudou == 2 || koudou == 3 )
		{
			// Actions 1 and 2 read SP through get_btl_chr_sp_write, while action 3 reads
			// btl_chr_sp_write directly.
			if ( koudou == 1 || koudou == 2 )
			{
				if ( skill_use_chk( app, app.scr_hensu[ 269 + app.btl_act_que_tbl[ 0 ] ], app.k_skl_idx, get_btl_chr_sp_write( app, app.btl_act_que_tbl[ 0 ] ), 1 ) != 0 )
				{
					ret = 0;
				}
				if ( use_job_skill_limit_chk( app, app.btl_act_que_tbl[ 0 ], app.k_skl_idx ) != 0 )
				{
					ret = 0;
				}
			}
			else
			{
				if ( skill_use_chk( app, app.scr_hensu[ 269 + app.btl_act_que_tbl[ 0 ] ], app.k_skl_idx, app.btl_chr_sp_write[ app.btl_act_que_tbl[ 0 ] ], 1 ) != 0 )
				{
					ret = 0;
				}
				if ( use_job_skill_limit_chk( app, app.btl_act_que_tbl[ 0 ], app.k_skl_idx ) != 0 )
				{
					ret = 0;
				}
			}

			// Every check runs even after one fails, and any failure leaves ret at 0.
			if( skill_kouka_tag_chk( app, app.skillIdxSta, tag, chr_idx ) != 0 )
			{
				ret = 0;
			}

			if ( skill_data_tbl[ app.skillIdxSta ][ 3 ] == 14 ||
				 skill_data_tbl[ app.skillIdxSta ][ 3 ] == KEY_DIR_1 ) // 説得・メッセージ では 敵専用技を自動で使わない
			{
				ret = 0;
			}
			int slen = jidou_non_use_skill_kouka_list.Length;
			for (int i = 0; i < slen; i++ )
			{
				if ( skill_data_tbl[ app.skillIdxSta ][ 8 ] == jidou_non_use_skill_kouka_list[ i ] ||
					 skill_data_tbl[ app.skillIdxSta ][ 9 ] == jidou_non_use_skill_kouka_list[ i ] )
				{
					ret = 0;
					break;
				}
			}
		}
		return ret;
	}

	/// <summary>
	/// Counts players on the same btl_chr_pos as idx whose HP is at or under percent of max. With
	/// max 200 and percent 30 the limit is 60. Knocked-out players count only when percent is 0.
	/// </summary>
	private int hp_down_chr_tate_get( GameLib app, int percent, int idx )
	{
		int ret = 0;
		for ( int i = 0; i < app.btl_ply_max; i ++ )
		{
			if ( app.btl_chr_pos[ idx ] == app.btl_chr_pos[ i ] )
			{
				int st_per = app.btl_chr_hp_max[ i ] * percent / 100;
				if ( st_per >= app.btl_chr_hp_write[ i ] )
				{
					if ( app.btl_chr_hp_write[ i ] != 0 || percent == 0 )
					{
						ret ++;
					}
				}
			}
		}
		return ret;
	}

	/// <summary>
	/// dat 0 returns a count of players at or under the threshold, dat -1 the index of the lowest
	/// HP ratio or -1, and dat n checks only player n - 1. Players with bit 16 of btl_chr_flg3 are
	/// always skipped.
	/// </summary>
	private int hp_down_chr_get( GameLib app, int percent, int dat )
	{
		int st_per;
		int youryou = 100;
		int ritsu = 0;
		int i;
		int itm = -1;
		if ( dat == 0 )
		{
			itm = 0;
			for ( i = 0; i < app.btl_ply_max; i++ )
			{
				st_per = app.btl_chr_hp_max[ i ] * percent / 100;
				if ( st_per >= app.btl_chr_hp_write[ i ] )
				{
					if ( app.btl_chr_hp_write[ i ] != 0 || percent == 0 )
					{
						if ( ( app.btl_chr_flg3[ i ] & ( 1 << 16 ) ) == 0 )
						{
							itm++;
						}
					}
				}
			}
		}
		else if ( dat == -1 )
		{
			for ( i = 0; i < app.btl_ply_max; i++ )
			{
				st_per = app.btl_chr_hp_max[ i ] * percent / 100;
				// Max 300 and HP 90 give ratio 30. With percent 50 the limit is 150, so the player
				// qualifies. Strict < keeps the earlier index on ties, and a full-HP player never
				// wins because youryou starts at 100.
				ritsu = app.btl_chr_hp_write[ i ] * 100 / app.btl_chr_hp_max[ i ];
				if ( st_per >= app.btl_chr_hp_write[ i ] && ritsu < youryou )
				{
					if ( app.btl_chr_hp_write[ i ] != 0 || percent == 0 )
					{
						if ( ( app.btl_chr_flg3[ i ] & ( 1 << 16 ) ) == 0 )
						{
							itm = i;
							youryou = ritsu;
						}
					}
				}
			}
		}
		else
		{
			st_per = app.btl_chr_hp_max[ dat - 1 ] * percent / 100;
			if ( st_per >= app.btl_chr_hp_write[ dat - 1 ] )
			{
				if ( app.btl_chr_hp_write[ dat - 1 ] != 0 || percent == 0 )
				{
					if ( ( app.btl_chr_flg3[ dat - 1 ] & ( 1 << 16 ) ) == 0 )
					{
						itm = dat - 1;
					}
				}
			}
		}
		return itm;
	}

	/// <summary>
	/// Same dat modes as hp_down_chr_get, applied to SP. Zero SP and the btl_chr_flg3 bit are not
	/// excluded.
	/// </summary>
	private int sp_down_chr_get( GameLib app, int percent, int dat )
	{
		int st_per;
		int youryou = 100;
		int ritsu = 0;
		int i;
		int itm = -1;
		if ( dat == 0 )
		{
			itm = 0;
			for ( i = 0; i < app.btl_ply_max; i++ )
			{
				st_per = app.btl_chr_sp_max[ i ] * percent / 100;
				if ( st_per >= get_btl_chr_sp_write( app, i ) )
				{
					itm++;
				}
			}
		}
		else if ( dat == -1 )
		{
			for ( i = 0; i < app.btl_ply_max; i++ )
			{
				st_per = app.btl_chr_sp_max[ i ] * percent / 100;
				ritsu = get_btl_chr_sp_write( app, i ) * 100 / app.btl_chr_sp_max[ i ];
				if ( st_per >= get_btl_chr_sp_write( app, i ) && ritsu < youryou )
				{
					itm = i;
					youryou = ritsu;
				}
			}
		}
		else
		{
			st_per = app.btl_chr_sp_max[ dat - 1 ] * percent / 100;
			if ( st_per >= get_btl_chr_sp_write( app, dat - 1 ) )
			{
				itm = dat - 1;
			}
		}
		return itm;
	}

	/// <summary>
	/// Returns 1 after finding the first status in ijyou_tbl order that some player has and the
	/// party can cure, leaving the target in Attack_Target and the list index in itemIdx. It
	/// returns -1 otherwise. Mode 0 looks for items, and any other mode looks for skills.
	/// </summary>
	private int stat_abnormal_chr_get( GameLib app, int mode )
	{
		int a;
		int flg = -1;
		int itm = -1;
		int p_size = ijyou_tbl.Length;
		// Attack_Target is cleared first and stays -1 when nothing is found.
		app.Attack_Target = -1;
		if ( app.Attack_Target == -1 )
		{
			for ( int i = 0; i < p_size; i++ )
			{
				if ( mode == 0 )
				{
					itm = have_item_list_idx_get( app, heel_item_tbl[ i ] );
					if ( itm != -1 )
					{
						for ( a = 0; a < app.btl_ply_max; a++ )
						{
							if ( ( app.btl_chr_stat[ a ] & ijyou_tbl[ i ] ) != 0 )
							{
								app.Attack_Target = (short)a;
								break;
							}
						}
					}
				}
				else
				{
					for ( int j = 0; j < heel_skill_tbl[ i ].Length; j++ )
					{
						itm = have_item_list_idx_get( app, heel_skill_tbl[ i ][ j ] );
						if ( itm != -1 )
						{
							break;
						}
					}
					// Falls back to zen_heel_skill_tbl[0] when no listed cure is held, unless the
					// entry starts with -1.
					if ( itm == -1 && heel_skill_tbl[ i ][ 0 ] != -1 )
					{
						itm = have_item_list_idx_get( app, zen_heel_skill_tbl[ 0 ] );
					}

					if ( itm != -1 )
					{
						for ( a = 0; a < app.btl_ply_max; a++ )
						{
							if ( ( app.btl_chr_stat[ a ] & ijyou_tbl[ i ] ) != 0 )
							{
								app.Attack_Target = (short)a;
								break;
							}
						}
					}
				}

				if ( app.Attack_Target != -1 )
				{
					flg = 1;
					app.itemIdx = itm;
					// If the target also has any later status in the table and
					// zen_heel_skill_tbl[0] is held, that entry replaces the single cure.
					itm = have_item_list_idx_get( app, zen_heel_skill_tbl[ 0 ] );
					if ( itm != -1 )
					{
						for ( int j = i + 1; j < p_size; j++ )
						{
							if ( ( app.btl_chr_stat[ app.Attack_Target ] & ijyou_tbl[ j ] ) != 0 )
							{
								app.itemIdx = itm;
								break;
							}
						}
					}
					break;
				}
			}
		}
		return flg;
	}

	/// <summary>
	/// Returns tuning numbers that depend on the setting at scr_hensu[1013 + id]. Mode 0 gives the
	/// chance in percent to pick candidate dat; modes 1 and 3 give HP thresholds in percent; mode 2
	/// gives the candidate count; mode 4 gives a weight multiplier for action code dat; mode 5
	/// gives a defend chance.
	/// </summary>
	private int sakusen_num_chg_get( GameLib app, int dat, int mode, int chr_idx )
	{
		int ret = 0;
		if ( mode == 0 )
		{
			ret = 100;
			// Candidates whose column 4 is 10 always keep 100. Others get 0 on the first turn
			// outside combo, or KEY_DIR_ANA_ALL under settings other than 0 and 6.
			if ( skill_data_tbl[ (int)app.have_item_list[ (int)app.bh_item_list[ dat ] ] ][ 4 ] != 10 )
			{
				if ( !app.bcombo_ply_flg && app.btl_chr_turn[ chr_idx ] == 1 )
				{
					ret = 0;
				}
				else if ( app.scr_hensu[ 1013 + app.scr_hensu[ 269 + chr_idx ] ] != 0 &&
						  app.scr_hensu[ 1013 + app.scr_hensu[ 269 + chr_idx ] ] != 6 )
				{
					ret = KEY_DIR_ANA_ALL;
				}
			}
		}
		else if ( mode == 1 )
		{
			// Settings 3 and 6 raise the threshold to 60%.
			ret = KEY_DIR_26;
			if ( app.scr_hensu[ 1013 + app.scr_hensu[ 269 + chr_idx ] ] == 3 || app.scr_hensu[ 1013 + app.scr_hensu[ 269 + chr_idx ] ] == 6 )
			{
				ret = 60;
			}
		}
		else if ( mode == 2 )
		{
			ret = 4;
			if ( app.scr_hensu[ 1013 + app.scr_hensu[ 269 + chr_idx ] ] == 0 || app.scr_hensu[ 1013 + app.scr_hensu[ 269 + chr_idx ] ] == 6 )
			{
				// Settings 0 and 6 try every candidate, and others try 4. The cap keeps the loop
				// inside the list, so 2 candidates give 2.
				ret = app.bh_item_list_max;
			}
			if ( ret > app.bh_item_list_max )
			{
				ret = app.bh_item_list_max;
			}
		}
		else if ( mode == 3 )
		{
			ret = KEY_DIR_26;
			if ( app.scr_hensu[ 1013 + app.scr_hensu[ 269 + chr_idx ] ] == 3 || app.scr_hensu[ 1013 + app.scr_hensu[ 269 + chr_idx ] ] == 6 )
			{
				ret = 60;
			}
		}
		else if ( mode == 4 )
		{
			// Under settings other than 0 and 6, codes 2 and 5 get 10 when any player is at or
			// under KEY_DIR_6 percent HP, and code 6 gets 2 when the actor itself is.
			ret = 1;
			switch ( dat )
			{
			case 2:
			case 5:
			case 6:
				if ( app.scr_hensu[ 1013 + app.scr_hensu[ 269 + chr_idx ] ] != 0 && app.scr_hensu[ 1013 + app.scr_hensu[ 269 + chr_idx ] ] != 6 )
				{
					if ( dat == 6 )
					{
						if ( hp_down_chr_get( app, KEY_DIR_6, app.btl_act_que_tbl[ 0 ] + 1 ) != -1 )
						{
							ret = 2;
						}
					}
					else
					{
						if ( hp_down_chr_get( app, KEY_DIR_6, 0 ) > 0 )
						{
							ret = 10;
						}
					}
				}
				break;
			}
		}
		else if ( mode == 5 )
		{
			ret = KEY_DIR_6;
			if ( app.scr_hensu[ 1013 + app.scr_hensu[ 269 + chr_idx ] ] == 3 || app.scr_hensu[ 1013 + app.scr_hensu[ 269 + chr_idx ] ] == 6 )
			{
				ret = KEY_DIR_26;
			}
		}
		return ret;
	}

	/// <summary>
	/// Returns a have_item_list index of an HP item (mode 0) or SP item (mode 1) for player
	/// chr_idx, or -1. It takes the first held item in table order that covers the shortfall, and
	/// otherwise the last held item seen.
	/// </summary>
	private int best_heel_item_get( GameLib app, int chr_idx, int mode )
	{
		int a, j;
		int ret = -1;
		int work = -1;
		int idx_max;
		if ( mode == 0 )
		{
			idx_max = hp_heel_item_tbl.Length;
			// The shortfall uses btl_chr_hp, while the other helpers read btl_chr_hp_write.
			a = app.btl_chr_hp_max[ chr_idx ] - app.btl_chr_hp[ chr_idx ];
			for ( j = 0; j < idx_max; j++ )
			{
				ret = have_item_list_idx_get( app, hp_heel_item_tbl[ j ] );
				if ( ret != -1 )
				{
					work = ret;
					// Items numbered KEY_DIR_5 and up qualify only when the target is also at or
					// under the KEY_DIR_ANA_ALL percent SP limit.
					if ( a <= item_effect_no_tbl[ hp_heel_item_tbl[ j ] ][ 3 ] &&
						( hp_heel_item_tbl[ j ] < KEY_DIR_5 || sp_down_chr_get( app, KEY_DIR_ANA_ALL, chr_idx + 1 ) != -1 ) )
					{
						break;
					}
				}
			}
		}
		else
		{
			idx_max = sp_heel_item_tbl.Length;
			a = app.btl_chr_sp_max[ chr_idx ] - get_btl_chr_sp_write( app, chr_idx );
			for ( j = 0; j < idx_max; j++ )
			{
				ret = have_item_list_idx_get( app, sp_heel_item_tbl[ j ] );
				if ( ret != -1 )
				{
					work = ret;
					if ( sp_heel_item_tbl[ j ] < 10 )
					{
						if ( a <= item_effect_no_tbl[ sp_heel_item_tbl[ j ] ][ 3 ] )
						{
							break;
						}
					}
					else
					{
						// SP items numbered 10 and up qualify only when the target is also low on
						// HP.
						if ( a <= item_heal_hmp_add_tbl[ 1 ][ sp_heel_item_tbl[ j ] - 10 ] &&
							 hp_down_chr_get( app, KEY_DIR_ANA_ALL, chr_idx + 1 ) != -1 )
						{
							break;
						}
					}
				}
			}
		}
		// ret holds the last table entry's lookup, which is -1 unless that item is held, so the
		// fallback takes the last held item found.
		if ( ret == -1 && work != -1 )
		{
			ret = work;
		}
		return ret;
	}

	/// <summary>
	/// Like best_heel_item_get, but over healing skills: mode 1 uses zen_hp_heel_item_tbl and other
	/// modes use hp_heel_item_tbl_num. chr_idx is the one healed and chr_idx2 the caster.
	/// </summary>
	private int best_heel_skill_get( GameLib app, int chr_idx, int mode, int chr_idx2 )
	{
		int a, j;
		int ret = -1;
		int work = -1;
		int idx_max;
		int itm_idx = 0;
		idx_max = hp_heel_item_tbl_num.Length;
		if ( mode == 1 )
		{
			idx_max = zen_hp_heel_item_tbl.Length;
		}
		a = app.btl_chr_hp_max[ chr_idx ] - app.btl_chr_hp[ chr_idx ];
		for ( j = 0; j < idx_max; j++ )
		{
			if ( mode == 1 )
			{
				ret = have_item_list_idx_get( app, zen_hp_heel_item_tbl[ j ] );
				itm_idx = zen_hp_heel_item_tbl[ j ];
			}
			else
			{
				ret = have_item_list_idx_get( app, hp_heel_item_tbl_num[ j ] );
				itm_idx = hp_heel_item_tbl_num[ j ];
			}
			if ( ret != -1 )
			{
				// Skills the caster cannot pay for are dropped, except in combo play, so they are
				// never the fallback either.
				if ( get_btl_chr_sp_write( app, chr_idx2 ) < btl_skl_sp_get( app, app.have_item_list[ ret ] ) && !app.bcombo_ply_flg )
				{
					ret = -1;
				}
			}
			if ( ret != -1 )
			{
				work = ret;
				// The heal amount comes from the caster's two mnd values. The first skill whose
				// amount covers the missing HP is chosen.
				int hpw = heel_hp_damage_get( app, app.btl_chr_mnd[ chr_idx2 ] + app.btl_chr_mnd2[ chr_idx2 ], itm_idx, chr_idx2 );
				if ( a <= hpw )
				{
					break;
				}
			}
		}
		if ( ret == -1 && work != -1 )
		{
			ret = work;
		}
		return ret;
	}

	#endregion
}
