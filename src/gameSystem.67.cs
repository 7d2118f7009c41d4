using System;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.UI;

public partial class gameSystem{

	// brain type (0..2) of each job (jobs 0 and 1)
	private int[]     chr_brain_idx_tbl = { 0, 0 };
	// auto-battle brains, row = tactics pattern (0..10) * 3 + brain type: 7 (weight, action) pairs;
	// every brain attacks (action 0)
	private sbyte[,]  job_brain_tbl_sub = {
		{ 100, 0, 100, 0, 100, 0, 100, 0, 100, 0, 100, 0, 100, 0 },
		{ 100, 0, 100, 0, 100, 0, 100, 0, 100, 0, 100, 0, 100, 0 },
		{ 100, 0, 100, 0, 100, 0, 100, 0, 100, 0, 100, 0, 100, 0 },
		{ 100, 0, 100, 0, 100, 0, 100, 0, 100, 0, 100, 0, 100, 0 },
		{ 100, 0, 100, 0, 100, 0, 100, 0, 100, 0, 100, 0, 100, 0 },
		{ 100, 0, 100, 0, 100, 0, 100, 0, 100, 0, 100, 0, 100, 0 },
		{ 100, 0, 100, 0, 100, 0, 100, 0, 100, 0, 100, 0, 100, 0 },
		{ 100, 0, 100, 0, 100, 0, 100, 0, 100, 0, 100, 0, 100, 0 },
		{ 100, 0, 100, 0, 100, 0, 100, 0, 100, 0, 100, 0, 100, 0 },
		{ 100, 0, 100, 0, 100, 0, 100, 0, 100, 0, 100, 0, 100, 0 },
		{ 100, 0, 100, 0, 100, 0, 100, 0, 100, 0, 100, 0, 100, 0 },
		{ 100, 0, 100, 0, 100, 0, 100, 0, 100, 0, 100, 0, 100, 0 },
		{ 100, 0, 100, 0, 100, 0, 100, 0, 100, 0, 100, 0, 100, 0 },
		{ 100, 0, 100, 0, 100, 0, 100, 0, 100, 0, 100, 0, 100, 0 },
		{ 100, 0, 100, 0, 100, 0, 100, 0, 100, 0, 100, 0, 100, 0 },
		{ 100, 0, 100, 0, 100, 0, 100, 0, 100, 0, 100, 0, 100, 0 },
		{ 100, 0, 100, 0, 100, 0, 100, 0, 100, 0, 100, 0, 100, 0 },
		{ 100, 0, 100, 0, 100, 0, 100, 0, 100, 0, 100, 0, 100, 0 },
		{ 100, 0, 100, 0, 100, 0, 100, 0, 100, 0, 100, 0, 100, 0 },
		{ 100, 0, 100, 0, 100, 0, 100, 0, 100, 0, 100, 0, 100, 0 },
		{ 100, 0, 100, 0, 100, 0, 100, 0, 100, 0, 100, 0, 100, 0 },
		{ 100, 0, 100, 0, 100, 0, 100, 0, 100, 0, 100, 0, 100, 0 },
		{ 100, 0, 100, 0, 100, 0, 100, 0, 100, 0, 100, 0, 100, 0 },
		{ 100, 0, 100, 0, 100, 0, 100, 0, 100, 0, 100, 0, 100, 0 },
		{ 100, 0, 100, 0, 100, 0, 100, 0, 100, 0, 100, 0, 100, 0 },
		{ 100, 0, 100, 0, 100, 0, 100, 0, 100, 0, 100, 0, 100, 0 },
		{ 100, 0, 100, 0, 100, 0, 100, 0, 100, 0, 100, 0, 100, 0 },
		{ 100, 0, 100, 0, 100, 0, 100, 0, 100, 0, 100, 0, 100, 0 },
		{ 100, 0, 100, 0, 100, 0, 100, 0, 100, 0, 100, 0, 100, 0 },
		{ 100, 0, 100, 0, 100, 0, 100, 0, 100, 0, 100, 0, 100, 0 },
		{ 100, 0, 100, 0, 100, 0, 100, 0, 100, 0, 100, 0, 100, 0 },
		{ 100, 0, 100, 0, 100, 0, 100, 0, 100, 0, 100, 0, 100, 0 },
		{ 100, 0, 100, 0, 100, 0, 100, 0, 100, 0, 100, 0, 100, 0 }
	};
	private int[]     sup_chk_para_tbl;
	private int[]     sort_mode_tbl;
	private int[]     chk_flg_tbl;
	private int[]     sta_dowm_flg_tbl;
	private int[]     sta_dowm_tim_flg_tbl;
	private int[]     sta_ijyou_flg_tbl;
	private int[]     sta_ijyou_tim_flg_tbl;

	// Skill and support item related

	// Picks the party member a support item should be used on
	private int skill_all_up_kouka_tag_chk(GameLib app,int mode){
		int l;
		int item_idx, chr_idx;
		int chr_pos = -1;

		int max = sup_skill_tbl.Length;

		for(int i = 0; i < max; i++){

			item_idx = have_item_list_idx_get(app, sup_skill_tbl[i]);
			// Checks if inventory has the support item.
			if (item_idx != -1) {
				param_chr_sort_set (app, sort_mode_tbl[i]); // Sort characters
				for (l = 0; l < app.btl_ply_max; l++) {

					chr_idx = app.sort_chr_tbl [l]; // Get index of character (sorted)

					// Skip dead characters
					if (app.btl_chr_hp[chr_idx] <= 0)
						continue;

					// Tables are parallel by i. chk_flg_tbl picks the field: 0 flg, 1 flg2, 2
					// stat, anything else flg3. The first item in table order that is held and
					// fits a living ally wins. itemIdx is set only on success.
					if (chk_flg_tbl [i] == 0) { // Check flag 0 (If the character does not already have the status that the item gives)
						if ((app.btl_chr_flg [chr_idx] & sup_chk_para_tbl [i]) == 0) {
							chr_pos = chr_idx; // Apply on character
							break;
						}
					} else if (chk_flg_tbl [i] == 1) { // Check flag 1
						if ((app.btl_chr_flg2 [chr_idx] & sup_chk_para_tbl [i]) == 0) {
							chr_pos = chr_idx; // Apply on character
							break;
						}
					} else if (chk_flg_tbl [i] == 2) { // Check flag 2
						if ((app.btl_chr_stat [chr_idx] & sup_chk_para_tbl [i]) == 0) {
							chr_pos = chr_idx; // Apply on character
							break;
						}
					} else { // Check flag 3
						if ((app.btl_chr_flg3 [chr_idx] & sup_chk_para_tbl [i]) == 0) {
							chr_pos = chr_idx; // Apply on character
							break;
						}
					} // End of if...else if...else for check flags
				} // End of for (allies)

				// If item can be applied on a character...
				if (chr_pos != -1) {
					app.itemIdx = item_idx; // Tell game which support item will be used
					break; // Exit for-loop
				}
			} // End of if (support item found)
		} // End of for (support items)

		// Return character chosen to apply the support item on.
		return chr_pos;
	}

	// Checks whether a skill's status effects can still be applied
	private int skill_kouka_tag_chk(GameLib app, int skl_idx, int tag, int chr_idx){
		int NG = 0;
		int i = 0;
		int buff = tag;

		// Returns 0 when usable, 1 when not. A -1 makes the status check treat all enemies as a
		// group. Otherwise tag is checked as one character.
		if(skill_data_tbl[skl_idx][3] >= KEY_DIR_SC_UP){
			buff = -1;
		}

		// Checks for 2 possible statuses
		for(int temp = 0; temp < 2; temp++){
			int num = 8 + temp; // 8, then 9
		
			// Status codes 4 to 7 index sta_dowm tables 0 to 3, and 8 to 15 index sta_ijyou tables
			// 0 to 7. Other codes leave NG unchanged.
			if(skill_data_tbl[skl_idx][num] >= 4 && skill_data_tbl[skl_idx][num] <= 7){
				if(stat_ijyou_chr_num_chk(app, sta_dowm_flg_tbl[skill_data_tbl[skl_idx][num] - 4], 0, sta_dowm_tim_flg_tbl[skill_data_tbl[skl_idx][num] - 4], buff, chr_idx) == 0){
					NG = 1;
					// A blocked single target falls back to the first living enemy lacking the
					// status, and Attack_Target is moved there.
					if(buff != -1){
						// Look for an enemy that does not have the status yet
						i = stat_ijyou_chr_num_chk(app, sta_dowm_flg_tbl[skill_data_tbl[skl_idx][num] - 4], 0, sta_dowm_tim_flg_tbl[skill_data_tbl[skl_idx][num] - 4], -2, chr_idx);
						if(i != -1) {
							app.Attack_Target = (short)i;
							NG = 0;
						}
					}
				}
			}else if(skill_data_tbl[skl_idx][num] >= 8 && skill_data_tbl[skl_idx][num] <= 15){
				if(stat_ijyou_chr_num_chk(app, sta_ijyou_flg_tbl[skill_data_tbl[skl_idx][num] - 8], 0, sta_ijyou_tim_flg_tbl[skill_data_tbl[skl_idx][num] - 8], buff, chr_idx) == 0){
					NG = 1;
					if(buff != -1){
						i = stat_ijyou_chr_num_chk(app, sta_ijyou_flg_tbl[skill_data_tbl[skl_idx][num] - 8], 0, sta_ijyou_tim_flg_tbl[skill_data_tbl[skl_idx][num] - 8], -2, chr_idx);
						if(i != -1) {
							app.Attack_Target = (short)i;
							NG = 0;
						}
					}
				}
			}
			// Column 9 is checked only when column 8 was blocked. NG is not reset, so an
			// out-of-range column 9 keeps the earlier 1.
			if(NG == 0){
				break;
			}
		} // End of for (2 possible status effects)

		return NG;
	}

	// Checks characters for a given status.
	// Enemies (tag <= -1): with tag -2 returns the first living enemy without the status, or -1.
	// Ally (tag >= 0): returns 1 if that ally does not have the status.
	private int stat_ijyou_chr_num_chk(GameLib app, int stat, int mode, int con_flg, int tag, int chr_idx){
		int i;
		int num = 0;
		int flg;

		if(tag <= -1){ // Checking enemies
			for(i = app.btl_ply_max; i < app.btl_chr_max; i++){
				if(app.btl_chr_hp[i] > 0){
					if(mode == 0){
						flg = app.btl_chr_stat[i];
					}else{
						flg = app.btl_chr_flg2[i];
					}

					if((flg & stat) == 0){ // Count enemies which do not have a given status
						if(tag == -2){
							return i; // Return enemy chosen
						}
						num++;
					}else if(con_flg != -1){
						if(app.scr_hensu[1013 + app.scr_hensu[269 + chr_idx]] == 0 || app.scr_hensu[1013 + app.scr_hensu[269 + chr_idx]] == 6){
							if(app.btl_chr_stat_counter[i][con_flg] > 0){
								if(tag == -2){
									return i;
								}
								num++;
							}
						}
					}
				}
			} // End of for loop through enemies

			// Patterns 0 and 6 need one qualifying enemy. Others need num to equal btl_mst_max,
			// and only living enemies are counted.
			if(app.scr_hensu[1013 + app.scr_hensu[269 + chr_idx]] == 0 || app.scr_hensu[1013 + app.scr_hensu[269 + chr_idx]] == 6){
				if(num > 0){
					return 1;
				}
			}else if(num == app.btl_mst_max){
				return 1;
			}
		}else{ // Checking ally
			if(mode == 0){
				flg = app.btl_chr_stat[tag];
			}else{
				flg = app.btl_chr_flg2[tag];
			}

			// Check if the ally has the target status
			if((flg & stat) == 0){
				return 1;
			}
			if(con_flg != -1){
				if(app.scr_hensu[1013 + app.scr_hensu[269 + chr_idx]] == 0 || app.scr_hensu[1013 + app.scr_hensu[269 + chr_idx]] == 6){
					if(app.btl_chr_stat_counter[tag][con_flg] > 0){
						return 1;
					}
				}
			}
		} // End of if/else, checking allies or enemies

		// With tag -2 the result is an index or -1; other tags give 1 or 0.
		if(tag == -2){
			return -1;
		}

		return 0;
	}

	private int support_item_tag_set(GameLib app){
		// Always returns -1.
		int k = -1;
		return k;
	}

	// Item effect, Returns idx of party member the item should be used on
	private int item_kouka_chr_chk(GameLib app, int i_idx){
		int i;
		int k = -1;
		int j = item_effect_no_tbl [i_idx] [2];
		int l;

		int threshold = 0; // Sort mode

		// Sort mode comes from the first of 8192, 16384, 32768 that is set, checked in that order.
		// 4096 alone keeps mode 0, strongest first.
		if((j & 8192) != 0)
			threshold = 1;
		else if((j & 16384) != 0)
			threshold = 2;
		else if((j & 32768) != 0)
			threshold = 3;

		// Sort party members by stats
		param_chr_sort_set(app, threshold);

		// Returns the first living member in sorted order that lacks any requested status, or -1.
		// Bits map to stat bits: 4096→2, 8192→4, 16384→1, 32768→8.
		for(l = 0; l < app.btl_ply_max; l++){
			if(app.btl_chr_hp[app.sort_chr_tbl[l]] > 0){ // Living members only
				if((j & 4096) != 0 && (app.btl_chr_stat[app.sort_chr_tbl[l]] & 2) == 0){
					k = app.sort_chr_tbl[l];
					break;
				}
				if((j & 8192) != 0 && (app.btl_chr_stat[app.sort_chr_tbl[l]] & 4) == 0){
					k = app.sort_chr_tbl[l];
					break;
				}
				if((j & 16384) != 0 && (app.btl_chr_stat[app.sort_chr_tbl[l]] & 1) == 0){
					k = app.sort_chr_tbl[l];
					break;
				}
				if((j & 32768) != 0 && (app.btl_chr_stat[app.sort_chr_tbl[l]] & 8) == 0){
					k = app.sort_chr_tbl[l];
					break;
				}
			}
		}

		return k;
	}

	// Sort party members by a stat
	// Modes: ATK, DEF, AGL, MDEF
	private void param_chr_sort_set(GameLib app,int mode){
		int m;
		int l;
		// Only slot 0 is written for modes other than 0 to 3.
		app.sort_chr_tbl[0] = 0;

		if(mode == 0){
			for(m = 1; m < app.btl_ply_max; m++){

				for(l = m-1; l >= 0; l--){
					// Insertion sort of indices 0 to btl_ply_max-1. The index being inserted is m
					// itself, because the table holds 0..m-1 at this point. Ties keep the lower
					// index first.
					if(app.btl_chr_str[app.sort_chr_tbl[l]] < app.btl_chr_str[m]){ // (greatest to lowest)
						app.sort_chr_tbl[l+1] = app.sort_chr_tbl[l]; // Move idx [l] down the sort list (to l+1)
					}else{
						break;
					}
				} // End of for

				// After the shift, l+1 is the free slot, or 0 when every earlier entry moved down.
				app.sort_chr_tbl[l+1] = (sbyte)m;
			}
		}else if(mode == 1){
			for(m = 1; m < app.btl_ply_max; m++){

				for(l = m-1; l >= 0; l--){
					if(app.btl_chr_def[app.sort_chr_tbl[l]] > app.btl_chr_def[m]){ // (lowest to greatest)
						app.sort_chr_tbl[l+1] = app.sort_chr_tbl[l];
					}else{
						break;
					}
				}
				app.sort_chr_tbl[l+1] = (sbyte)m;
			}
		}else if(mode == 2){
			for(m = 1; m < app.btl_ply_max; m++){

				for(l = m-1; l >= 0; l--){
					if(app.btl_chr_agl[app.sort_chr_tbl[l]] > app.btl_chr_agl[m]){ // (lowest to greatest)
						app.sort_chr_tbl[l+1] = app.sort_chr_tbl[l];
					}else{
						break;
					}
				}
				app.sort_chr_tbl[l+1] = (sbyte)m;
			}
		}else if(mode == 3){
			for(m = 1; m < app.btl_ply_max; m++){

				for(l = m-1; l >= 0; l--){
					if(app.btl_chr_mdef[app.sort_chr_tbl[l]] > app.btl_chr_mdef[m]){ // (lowest to greatest)
						app.sort_chr_tbl[l+1] = app.sort_chr_tbl[l];
					}else{
						break;
					}
				}	
				app.sort_chr_tbl[l+1] = (sbyte)m;
			}
		}
	}

	private void btl_brain_set(GameLib app){
		for(int i = 0; i < 6; i++){
			int brain; // Index to brain data from table
			int job = app.scr_hensu[269 + i]; // Get party member's job index from battle party data

			if(job >= 0){ // Valid job index (party slot not empty)
				int pattern = app.scr_hensu[1013 + job]; // Get job battle pattern

				// Slots 4 and 5 with pattern 2, 4, 5, 8 or 10 are forced to pattern 1.
				if(i >= 4){ // Extra party slots
					switch(app.scr_hensu[1013 + app.scr_hensu[269 + i]]){
						case 2:
						case 4:
						case 8:
						case 10:
						case 5:
							pattern = 1; // Always fights
							break;
					}
				}


				// Row = pattern * 3 + type, so pattern 2 with type 1 is row 7. Rows are stored per
				// job, not per slot.
				brain = pattern * 3 + // Three brains for each pattern
					chr_brain_idx_tbl[app.scr_hensu[3394 + job]]; // Brain index for each type of job
				for(int j = 0; j < 14; j++){ // 14 values for each brain
					app.job_brain_tbl[job, j] = job_brain_tbl_sub[brain, j];
				}
			}
		}
	}

	private void btl_brain_chg(GameLib app,int chr,int no){ // Changes battle brain / pattern mid-battle
		int i, j;
		// chr is used as a job index here, the same way job is in btl_brain_set.
		j = no * 3 +
			chr_brain_idx_tbl[app.scr_hensu[3394 + chr]]; // Brain index for job

		for(i = 0; i < 14; i++){ // Brain data
			app.job_brain_tbl[chr, i] = job_brain_tbl_sub[j, i];
		}
	}

	// Effect number for drain / heal skills
	private int drain_heal_efe_get(int skl_idx){
		// Skill 94 uses effect 80. Every other skill uses 10.
		int num = 10;
		int[][] d_tbl = new int[][]{new int[]{94,80}};
		int max = d_tbl.Length;

		for(int i = 0; i < max; i++){
			if(d_tbl[i][0] == skl_idx){
				num = d_tbl[i][1];
				break;
			}
		}

		return num;
	}

	private void stat_chg_draw(GameLib app,int idx,int damage,int dm_wait){
		int k;
		int dam;
		int liv = 0;
		int ref_wait;
		int i,j;
		// Negated here, so a positive damo is the amount healed.
		int damo = damage * -1;
		int act_chr = app.btl_act_que_tbl[0];
		bool f = false;
		int maho = 0;
		bool isPC = false;

		if(act_chr < app.btl_ply_max){
			isPC = true;
		}

		// Player skills 60 to 452 cast by a character of element 2 are forced onto the caster
		// alone. This skips the wide loop and the type 3 effect.
		if(isPC && app.skillIdxSta >= 60 && app.skillIdxSta < 453){
			if(get_chr_zoku(app, act_chr, 0) == 2){
				maho = 1;
			}
		}

		app.btl_pha = KEY_DIR_18;
		tag_req_wait_reset(app);

		if(skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_10 || maho == 1){
			app.Attack_Target = (short)act_chr;

			// Wide skills run the loop over the caster's own side. A KEY_DIR_SC_DN value of 97 or
			// a maho caster keeps it single-target.
			if(skill_data_tbl[app.skillIdxSta][11] >= 4 && 	skill_data_tbl[app.skillIdxSta][KEY_DIR_SC_DN] != 97 && maho == 0){ // Wide skill (Loop through user's side)
				i = 0; // Index at 0
				j = app.btl_ply_max;
				ref_wait = 0; // Animation Wait

				liv = living_chr_get(app, 0); // Count how many allies are alive
				if(act_chr >= app.btl_ply_max){ // If user is an enemy
					i = app.btl_ply_max;
					j = app.btl_chr_max;
					liv = living_chr_get(app, 1); // Count how many enemies are alive
				}
				for(; i < j; i++){
					k = i; // Index

					// A reflected hit is redirected to the caster. Each reflection adds 10 more
					// frames than the last (+10, then +20, then +30) on top of the 5 frames per
					// slot. btl_ref_draw_time is marked on the original target before k is
					// switched.
					if(reflect_chk(app, idx) != 0 && i != act_chr && app.btl_com_dat == 2){
						efe_pos_set(app, idx, 0);
						if(idx < app.btl_ply_max){
							effect_request(73, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx + 1, dm_wait, btl_efe_size_get(app, idx), tag_pos_vec_get(app, idx), tag_pos_vec_get(app, idx)); // Counter come out
						}else{
							effect_request(73, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx + 1, dm_wait, btl_efe_size_get(app, idx), tag_pos_vec_get(app, idx), tag_pos_vec_get(app, idx)); // Counter come out
						}

						app.btl_ref_draw_time[k] = 6; // Animation
						k = act_chr; // Effect on the user
						ref_wait += 10;
						dm_wait += ref_wait;
					}

					if(app.btl_chr_hp[k] > 0 && ( app.btl_chr_flg[k] & 524288 ) == 0 ){ // Check target is alive

						// Help / Drain Effect
						if (!app.btl_auto_flg && app.sys_save [KEY_DIR_8] == 1) {
							if (skill_data_tbl[app.skillIdxSta][11] != 8 || // If not Help / Drain (if is Help / Drain only apply effect to caster / user)
								(skill_data_tbl[app.skillIdxSta][11] == 8 && app.btl_act_que_tbl[0] == k)) {

								efe_pos_set(app, k, 2);

								// Only the first target's effect starts at wait 0. Later ones keep
								// their own dm_wait so the effects stagger.
								if (!f) {
									app.btl_req_wait_time[k] = 0; // Animation waittime
									app.battle_efe_idx = (short)effect_request (
										                    drain_heal_efe_get (app.skillIdxSta), app.efe_pos [0], app.efe_pos [1], app.efe_pos [2],
										                    k + 1, KEY_DIR_9 + dm_wait, btl_efe_size_get (app, k),
										                    tag_pos_vec_get (app, app.btl_act_que_tbl [0]), tag_pos_vec_get (app, idx));
									f = true;
								} else {
									app.btl_req_wait_time [k] = (sbyte)dm_wait;
									app.battle_efe_idx = (short)effect_request (
										                    drain_heal_efe_get (app.skillIdxSta), app.efe_pos [0], app.efe_pos [1], app.efe_pos [2],
										                    k + 1, KEY_DIR_9 + app.btl_req_wait_time [k], btl_efe_size_get (app, k),
										                    tag_pos_vec_get (app, app.btl_act_que_tbl [0]), tag_pos_vec_get (app, idx));
								}
							}
						}


						// Display heal numbers
						if(ace_shade_chk(app, k, 1) == 0 && damo != 0 && ( app.btl_chr_flg[k] & 16777216) == 0){

							if(skill_data_tbl[app.skillIdxSta][11] == 8){ // Help / Drain
								if(app.btl_act_que_tbl[0] == k){ // Only heals the user
									// Drain heals the user alone, for half the amount: damo 301
									// gives 150.
									dam = damo / 2;
									if(dam <= 0){
										dam = 1;
									}
									dam_draw_req_sub(app,k,dam,KEY_DIR_10 + dm_wait, 0);
								}
							}else if(skill_data_tbl[app.skillIdxSta][11] == 7){
								dam_draw_req(app,k,skill_data_tbl[app.skillIdxSta][KEY_DIR_SC_DN],
									KEY_DIR_13,
									KEY_DIR_6,KEY_DIR_10 + dm_wait);
							}else if(skill_data_tbl[app.skillIdxSta][11] == 9){
								// Shared heals are split over living members of the caster's side:
								// damo 300, three alive and a factor of 5 in the KEY_DIR_SC_DN
								// column give 300 * 5 / 10 / 3 = 50 each, floored at 1.
								dam = (damo * skill_data_tbl[app.skillIdxSta][KEY_DIR_SC_DN]) / 10 / liv;
								if(dam <= 0){
									dam = 1;
								}
								dam_draw_req_sub(app,k,dam,KEY_DIR_10 + dm_wait, 0);
							}else if(skill_data_tbl[app.skillIdxSta][11] == 10){
								dam = damo / liv;
								if(dam <= 0){ // Round up
									dam = 1;
								}
								dam_draw_req_sub(app,k,dam,KEY_DIR_10 + dm_wait, 0);

								dam = damo / skill_data_tbl[app.skillIdxSta][KEY_DIR_SC_DN] / liv;
								if(dam <= 0){ // Round up
									dam = 1;
								}
								dam_draw_req(app,k,dam,1,KEY_DIR_6,KEY_DIR_20 + dm_wait);
							}else if(skill_data_tbl[app.skillIdxSta][11] == 5){
								dam = damo
									/ skill_data_tbl[app.skillIdxSta][KEY_DIR_SC_DN]
									/ liv;
								if(dam <= 0){
									dam = 1;
								}

								dam_draw_req(app,k,dam,1,KEY_DIR_6,14 + dm_wait);
							}else{
								// Normal healing
								dam = damo / liv;
								if(dam <= 0){
									dam = 1;
								}
								dam_draw_req_sub(app,k,dam,KEY_DIR_10 + dm_wait, 0);
								if(skill_data_tbl[app.skillIdxSta][11] == 6){
									if(skill_data_tbl[app.skillIdxSta][KEY_DIR_SC_DN] == 98){
										dam = damo / liv / 5;
									}else{
										dam = damo / liv / 10;
									}

									if(dam <= 0){
										dam = 1;
									}

									dam_draw_req(app,k,dam,1,KEY_DIR_6,KEY_DIR_20 + dm_wait);
									if(skill_data_tbl[app.skillIdxSta][KEY_DIR_SC_DN] == 99){
										dam = damo / liv / 200;
										if(dam <= 0){
											dam = 1;
										}
										dam_draw_req(app,k,dam,KEY_DIR_13,KEY_DIR_6,KEY_DIR_30 + dm_wait);
									}
								}
							}
						}else{
							dam_draw_req(app,k,0,0,KEY_DIR_6,KEY_DIR_10 + dm_wait);
						}
					}
					dm_wait+=5; // Offset by 5 frames
				} // End of loop through allies / enemies
			}

			if(skill_data_tbl[app.skillIdxSta][11] == 3 && maho == 0){
				if(!app.btl_auto_flg && app.sys_save[KEY_DIR_8] == 1) {
					efe_pos_set(app,act_chr,0);
					app.battle_efe_idx = (short)effect_request(
						drain_heal_efe_get(app.skillIdxSta),app.efe_pos[0],app.efe_pos[1],app.efe_pos[2],
							act_chr+1, KEY_DIR_10,
							btl_efe_size_get(app,act_chr),
							tag_pos_vec_get(app,app.btl_act_que_tbl[0]),
							tag_pos_vec_get(app,idx));
				}
			}else if(damo > 0 && liv == 0) { // Single heal
				if(!app.btl_auto_flg && app.sys_save[KEY_DIR_8] == 1) {
					efe_pos_set (app, act_chr, 2);
					app.battle_efe_idx = (short)effect_request (
						drain_heal_efe_get (app.skillIdxSta), app.efe_pos [0], app.efe_pos [1], app.efe_pos [2],
						act_chr + 1, KEY_DIR_10, btl_efe_size_get (app, act_chr),
						tag_pos_vec_get (app, app.btl_act_que_tbl [0]),
						tag_pos_vec_get (app, idx));
				}
			}
		}
		app.btlaniTime = 0; // Animation wait
		app.btl_damage_point = 0;
	}

	private void skl_combo_num_add(GameLib app,int idx){
		app.skl_combo_num++; // Add +1 combo for using skill
		app.skl_combo_num += (short)soubi_kouka_chk(app,idx,127); // Bonus from equipment
		// soubi_kouka_chk can add more than one per use, so the cap is applied after both
		// additions.
		if(app.skl_combo_num > 999){ // Max combo
			app.skl_combo_num = 999;
		}
	}

	// Message in log for item effect
	private void item_kouka_msg_set(GameLib app,int item_no,int mode){
		string info;

		if (japan) {
			info = item_nam_tbl [item_no] + "の効果発動！";
		} else {
			info = e_item_nam_tbl [item_no] + "'s effects triggered!";
		}

		if(mode != 0){
			btl_msg_log_set2(app,info,KEY_DIR_14);
		}else{
			btl_msg_log_set(app,info,string.Empty,KEY_DIR_14);
		}
	}

	// Applies attack bonuses to normal attack damage
	private int nor_atk_dam_chk_chk(GameLib app,int idx,int tag,int damage){
		int org_dam = damage;
		// Kept in long so the stacked multipliers below cannot overflow int before the final cast.
		// The bonuses compound in this order: 100 damage with the x4 flag is 400, and an
		// effect-134 value of 50 makes it 600.
		long dam = damage;
		long f;

		if((app.btl_chr_flg2[idx] & 8192) != 0){
			dam *= 4;
		}

		f = soubi_kouka_chk(app, idx, 134);
		if(f != 0){
			dam += (dam * f) / 100;
		}

		if((app.btl_chr_flg2[tag] & 4) != 0){
			f = soubi_kouka_chk(app,idx,KEY_DIR_13);
			if(f != 0){
				dam += (dam * f) / 100;
			}
		}

		if((app.btl_chr_flg2[idx] & 4) != 0){
			f = soubi_kouka_chk(app,idx,KEY_DIR_MENU);
			if(f != 0){
				dam += (dam * f) / 100;
			}
		}

		if(tag >= app.btl_ply_max){
			if((app.monster_dat_tbl[tag - app.btl_ply_max][KEY_DIR_7] & SYS_KEY_BUTTON_MOVE_END) != 0){
				f = soubi_kouka_chk(app,idx, KEY_DIR_SC_UP);
				if(f != 0){
					dam += (dam * f) / 100;
				}
			}
		}

		if((app.other_flg & 8) != 0){
			f = soubi_kouka_chk(app,idx, 11);
			if(f != 0){ // Make sure equiped
				dam += (dam * f) / 100;
			} else if((app.btl_chr_flg3[idx] & 268435456) != 0) {
				dam *= 8;
				app.btl_chr_flg3[idx] &= ~268435456;
			}
		}

		if(soubi_kouka_chk(app,idx,96) != 0){
			// Multiplies by the last digit of btl_chr_hp_write, so 137 gives x7. A digit of 0 is
			// lifted to 1.
			dam *= (app.btl_chr_hp_write[idx] % 10);
			if(dam == 0){
				dam = 1;
			}
		}
		damage = (int)dam;
		damage = damage_counter_stop(app,damage,0);
		// The floor of 1 applies only when the incoming damage was non-zero.
		if(org_dam != 0 && damage <= 0){ // Minimum damage 1
			damage = 1;
		}
	
		return damage;
	}

	// Follow-up attacks from allies
	private int renkei_dam_set(GameLib app,int tag){
		int i,j,k;
		int com;
		int damage;
		int flg;
		int damo;
		int f;
		int per;

		app.dam_draw_position = 1; // Default damage number vertical position
		// First number waits 12 frames, or 8 with effects shown. Later numbers step by 12 with
		// effects shown and by 8 without.
		damo = 12;
		if(!app.btl_auto_flg_chg_chk_flg && app.sys_save[KEY_DIR_8] == 1 && !app.btl_auto_flg){
			damo = 8;
		}
		flg = 0;
		for(i = 0; i < app.btl_ply_max; i++){ // Each ally
			if((app.btl_chr_flg2[i] & 524288) != 0){ // If they are supposed to help
				if(app.renkei_atk_chr_idx[i] == tag){
					if(i != app.btl_act_que_tbl[0]){ // Not the current attacker
						damage = btl_damage_get(app, i, tag,0);

						per = soubi_kouka_chk(app, i, 101);
						if(per != 0){
							damage += (damage * per) / 100;
						}

						// Follow-up damage is cut by a quarter before attack bonuses apply: 200
						// with effect 101 at 10 becomes 220, then 165.
						damage -= damage / 4;
						damage = nor_atk_dam_chk_chk(app, i, tag, damage);

						com = 1; // One attack
						// A miss still draws a 0 but leaves flg unset. The method returns 1 only
						// if some ally actually hit.
						if(!app.renkei_atk_hit_flg[i]){ // If did not land a hit
							damage = 0;
						}else{
							if(damage <= 0){
								damage = 1;
							}
							flg = 1; // Used if valid damage
						}

						j = 2;
						if(app.renkei_atk_clr_flg[i]){
							j = 6;
						}

						f = damage; // Damage this ally has inflicted upon the target
						for(k = 0; k < com; k++){
							damage = dam_draw_req_sub(app,tag,damage * -1,damo, j);
							if(damage != 0){
								skl_combo_num_add(app,i); // Add used skill combo
							}
							if(!app.btl_auto_flg_chg_chk_flg && app.sys_save[KEY_DIR_8] == 1 && !app.btl_auto_flg){
								damo += 12;
							}else{
								damo += 8;
							}

							app.dam_draw_position++; // Damage numbers vertical position
							// Vertical slots cycle 1 to 6, then 0.
							if(app.dam_draw_position >= 7){
								app.dam_draw_position = 0;
							}
							damage = f;
						}
					}
				}
			}
		}
		return flg;
	}
	
	// Resets position offset of a floating character
	private void btl_fuyuu_pos_reset(GameLib app,int chr_idx){
		Vector3 _v;
		int i;
		int chr_p = app.scr_hensu[269 + chr_idx];
		if(chr_idx < app.btl_ply_max){
			i = chr_p;
			GSYS.cobj_data_obj[KEY_DIR_ANA_ALL4 + chr_p].transform.localPosition =
			new Vector3(0,0,0);
		}else{
			i = 9 + (chr_idx - app.btl_ply_max);
			GSYS.cobj_data_obj[61 + (chr_idx - app.btl_ply_max)].transform.localPosition =
				new Vector3(0,0,0);
		}

		_v = GSYS.cobj_data_obj[i].transform.position;
		_v.y -= app.kp_add_fuyuu_ofs_y[chr_idx];
		GSYS.cobj_data_obj[i].transform.position = _v;
		// Zeroed so a second call does not move the object again.
		app.kp_add_fuyuu_ofs_y[chr_idx] = 0;
	}

	// Resets position offset of a shrunk character
	private void btl_mini_pos_reset(GameLib app,int chr_idx){
		Vector3 _v;
		int i;
		int chr_p = app.scr_hensu[269 + chr_idx];
		if(chr_idx < app.btl_ply_max){
			i = chr_p;
		}else{
			i = 9 + (chr_idx - app.btl_ply_max);
		}

		_v = GSYS.cobj_data_obj[i].transform.position;
		// kp_add_mini_ofs_x is not cleared, so each call subtracts it again.
		_v.x -= app.kp_add_mini_ofs_x[chr_idx];
		GSYS.cobj_data_obj[i].transform.position = _v;
	}

	// Mini flag (reduces size)
	private void btl_mini_dat_set(GameLib app,int idx){
		// Scale change takes 3 frames in auto battle.
		int act = KEY_DIR_16;
		if(app.btl_auto_flg){
			act = 3;
		}
		stat_counter_set(app,idx,KEY_DIR_13,5,8);
		btl_chr_flg_set2(app,idx,0x42000000);

		// Print
		if(japan) {
			if(app.btl_act_que_tbl[0] >= app.btl_ply_max){
				btl_msg_log_set(app,"体が小さくなってしまった…",string.Empty,KEY_DIR_16);
			}else{
				btl_msg_log_set(app,"体を小さくさせた",string.Empty,KEY_DIR_16);
			}
		} else {
			if(app.btl_act_que_tbl[0] >= app.btl_ply_max){
				btl_msg_log_set(app,"Shrunk down...",string.Empty,KEY_DIR_16);
			}else{
				btl_msg_log_set(app,"Shrunk down!",string.Empty,KEY_DIR_16);
			}
		}

		if(app.btl_chr_vector[idx] == 0){
			// Shrinks to 30% of the kept scale. The second form also negates x when btl_chr_vector
			// is non-zero.
			btl_chr_scale_req_set(app,idx,(int)(app.btl_chr_scale_kp[idx,0] * 30f),act, 0);
		}else{
			btl_chr_scale_req_set2(app,idx,app.btl_chr_scale_kp[idx,0] * .3f * -1,app.btl_chr_scale_kp[idx,1] * .3f,app.btl_chr_scale[idx,2], act, 0);
		}
	}

	// Battle Brain, Motions

	// Sets party member's waiting animation
	private void btl_chr_wait_motion_reset(GameLib app,int idx){
		int chr_p = app.scr_hensu[269 + idx];
		if((app.btl_chr_flg[idx] & 1) != 0){ // Guard enabled
			btl_animation_req(chr_p,3,0f,0);
		}else if((app.btl_chr_stat[idx] & 48896) != 0 || app.btl_chr_hp[idx] < (app.btl_chr_hp_max[idx] / 5)){
			btl_animation_req(app.scr_hensu[269 + idx],7,0f,0);
		}else{
			btl_animation_req(app.scr_hensu[269 + idx],motion_chg_chk(app,idx,0),0f,0);
		}
	}
}
