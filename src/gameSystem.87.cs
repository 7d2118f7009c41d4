/*
 * Builds the full state for a new battle in one pass. Party members become battle characters with
 * equipment and job effects applied. The enemy group is then chosen, placed on a 3x3 grid of areas
 * (5 to 13), and scaled by difficulty and size variants. Last, turn timing and a preemptive or
 * ambush roll are set. The retry flag runs through every step: a fresh battle saves its random
 * choices in mon_set_area_tbl and the kp_ flags, and a retry replays them. btl_short_cut_num
 * collects the level gap; at 16 or more the enemies die at once and the battle jumps to phase 5
 * before the game moves to phase 77.
 */
using UnityEngine;

public partial class gameSystem
{
	// first battle pattern of each character (0..7)
	private short[] btl_ptn_start = { 0, 0, 0, 0, 0, 0, 0, 0 };
	// percent by monster model and difficulty (scr_flg[140] 0..2): HP, strength, defence, magic,
	// mind, agility, experience, gold
	private short[,,] emy_nanido_per_tbl = {
		{ { 100, 100, 100, 100, 100, 100, 100, 100 }, { 100, 100, 100, 100, 100, 100, 100, 100 }, { 100, 100, 100, 100, 100, 100, 100, 100 } },
		{ { 100, 100, 100, 100, 100, 100, 100, 100 }, { 100, 100, 100, 100, 100, 100, 100, 100 }, { 100, 100, 100, 100, 100, 100, 100, 100 } },
		{ { 100, 100, 100, 100, 100, 100, 100, 100 }, { 100, 100, 100, 100, 100, 100, 100, 100 }, { 100, 100, 100, 100, 100, 100, 100, 100 } }
	};
	// target habit rows of (chance %, habit) pairs; the last chance is 100
	private sbyte[][] btl_mon_tag_thk_tbl = {
		new sbyte[] { 100, 0 }
	};
	// enemy SP, defence and mind, and agility percent by difficulty
	private int[] game_lv_late = { 100, 100, 150 };
	/// <summary>
	/// Indexed by scr_flg[140] like its neighbours, so difficulty 2 raises a rate by half, e.g. 100
	/// * 150 / 100 = 150.
	/// </summary>
	private int[] game_lv_def_late = { 100, 100, 150 };
	private int[] game_lv_spd_late = { 100, 100, 150 };
	/// <summary>
	/// Party characters are made before enemies, and every enemy slot is its enemy index plus
	/// btl_ply_max, so enemies follow the party in each btl_chr_ array.
	/// </summary>
	private void pha_btl_ini2(gameSystem.GameLib app)
	{
		int i;
		int j;
		int area;
		int emy_num;
		int set_num;
		int emy_idx;
		int work;
		int thk_per;
		int hp_base;
		int sp_base;
		int roll;
		int sensei_per;
		int fuiuchi_per;
		int passive_flg;
		bool big_set_flg = false;
		narabi_chk(app);
		app.nor_atk_num = 1;
		app.battle_flg = false;
		i = 0;
		// Walks party slots 0..3 and stops early at player_max, so a party of two builds only
		// slots 0 and 1.
		while (i < 4)
		{
			if (i == (int)app.player_max)
			{
				break;
			}
			// Party slot i holds a character number, and every scr_hensu stat block below is
			// offset by that number rather than by the slot.
			int chr_no = (int)app.scr_hensu[269 + i];
			// Each stat is the sum of several stored parts; the _base copies stay uncapped while
			// the working values are capped at 9999 just below.
			int str_base = (int)(app.scr_hensu[474 + chr_no] + app.scr_hensu[562 + chr_no] + app.scr_hensu[936 + chr_no] + app.scr_hensu[968 + chr_no]);
			int str = str_base;
			int mag;
			int mag_base = mag = (int)(app.scr_hensu[498 + chr_no] + app.scr_hensu[586 + chr_no] + app.scr_hensu[960 + chr_no]);
			int def;
			int def_base = def = (int)(app.scr_hensu[490 + chr_no] + app.scr_hensu[570 + chr_no] + app.scr_hensu[944 + chr_no] + app.scr_hensu[976 + chr_no]);
			int agl = (int)(app.scr_hensu[506 + chr_no] + app.scr_hensu[578 + chr_no] + app.scr_hensu[952 + chr_no]);
			if (def > 9999)
			{
				def = 9999;
			}
			if (str > 9999)
			{
				str = 9999;
			}
			if (mag > 9999)
			{
				mag = 9999;
			}
			// Equipment effect 74 halves the defence base and moves that half onto strength, e.g.
			// base defence 300 gives defence 150 and strength +150.
			if (soubi_kouka_chk(app, i, 74) != 0)
			{
				def = def_base = def_base / 2;
				str += def_base;
			}
			// A weapon number of 100 or more adds that weapon's attack.
			if (app.scr_hensu[514 + chr_no] >= 100)
			{
				str += get_equ_wep_atk(app, chr_no, 3);
			}
			// Armour numbers from 200 index amr_def_tbl from 0, so armour 205 adds amr_def_tbl[5].
			if (app.scr_hensu[522 + chr_no] >= 200)
			{
				def += (int)this.amr_def_tbl[(int)(app.scr_hensu[522 + chr_no] - 200)];
			}
			// This second slot only counts from 280, and it uses the same -200 offset, so 285
			// reads amr_def_tbl[85].
			if (app.scr_hensu[3192 + chr_no] >= 280)
			{
				def += (int)this.amr_def_tbl[(int)(app.scr_hensu[3192 + chr_no] - 200)];
			}
			int hp_max = chr_para_get(app, chr_no, 8);
			int hp = chr_para_get(app, chr_no, 6);
			// SP maximum is a sum of three stored parts, while current SP is read directly from
			// the saved value.
			int sp_max = (int)(app.scr_hensu[418 + chr_no] + app.scr_hensu[554 + chr_no] + app.scr_hensu[730 + chr_no]);
			int sp = (int)app.scr_hensu[410 + chr_no];
			// Kind 0 marks a party member, and the identity -(1 + chr_no) keeps party IDs
			// negative, so character 0 becomes -1.
			btl_chr_make(app, 0, hp_max, hp, sp_max, sp, str, str_base, def, def_base, mag, mag_base, agl, -(1 + chr_no), (int)this.btl_ptn_start[chr_no], (int)app.scr_hensu[1040 + chr_no], 1, i, (int)app.scr_hensu[738 + chr_no], 0);
			jskill_chk(app, i);
			// Effect 82 sets one of two flag3 bits by its value: 1 sets 16 and 2 sets 4.
			int kouka = soubi_kouka_chk(app, i, 82);
			if (kouka == 1)
			{
				app.btl_chr_flg3[i] |= 16;
			}
			else
			{
				if (kouka == 2)
				{
					app.btl_chr_flg3[i] |= 4;
				}
			}
			// Effect 18 refills HP and SP and also writes them back to the saved stats, so the
			// refill outlasts the battle.
			if (soubi_kouka_chk(app, i, 18) != 0)
			{
				app.btl_chr_hp[i] = app.btl_chr_hp_write[i] = app.btl_chr_hp_max[i];
				app.btl_chr_sp[i] = app.btl_chr_sp_write[i] = app.btl_chr_sp_max[i];
				sint_set2(app, app.scr_hensu, 394 + chr_no, 1115 + chr_no, app.btl_chr_hp[i]);
				app.scr_hensu[410 + chr_no] = (short)app.btl_chr_sp[i];
			}
			kouka = soubi_kouka_chk(app, i, 19);
			if (kouka != 0)
			{
				para_all_up_set(app, i, kouka, 20);
			}
			// The party-wide form of each effect (slot -1, 162..165) takes precedence; the
			// member's own form (158..161) is read only when the party-wide one is 0.
			kouka = soubi_kouka_chk(app, -1, 162);
			if (kouka == 0)
			{
				kouka = soubi_kouka_chk(app, i, 158);
			}
			if (kouka != 0)
			{
				para_chg_dat_set(app, i, kouka, 20, 1, 2, 4, 12, 25, 1);
			}
			kouka = soubi_kouka_chk(app, -1, 163);
			if (kouka == 0)
			{
				kouka = soubi_kouka_chk(app, i, 159);
			}
			if (kouka != 0)
			{
				para_chg_dat_set(app, i, kouka, 20, 2, 2, 4, 13, 25, 1);
			}
			kouka = soubi_kouka_chk(app, -1, 164);
			if (kouka == 0)
			{
				kouka = soubi_kouka_chk(app, i, 160);
			}
			if (kouka != 0)
			{
				para_chg_dat_set(app, i, kouka, 20, 3, 2, 4, 14, 25, 1);
			}
			kouka = soubi_kouka_chk(app, -1, 165);
			if (kouka == 0)
			{
				kouka = soubi_kouka_chk(app, i, 161);
			}
			if (kouka != 0)
			{
				para_chg_dat_set(app, i, kouka, 20, 0, 2, 4, 11, 25, 1);
			}
			// Party sprites start at 1.5 wide and tall; the _kp copies hold the scale that later
			// size changes can return to.
			app.btl_chr_scale[i, 0] = (app.btl_chr_scale_kp[i, 0] = 1.5f);
			app.btl_chr_scale[i, 1] = (app.btl_chr_scale_kp[i, 1] = 1.5f);
			app.btl_chr_scale[i, 2] = (app.btl_chr_scale_kp[i, 2] = 1f);
			// In battle 263 every character except number 3 gets common status 9 with the value
			// 200.
			if ((int)app.scr_hensu[317] == 263 && (int)app.scr_hensu[269 + i] != 3)
			{
				kyoutuu_stat_set(app, i, 9, 0, 200, 0, 0);
			}
			i++;
		}
		// Runs after all party members exist and before battle_flg is set and enemies are built.
		btl_brain_set(app);
		app.battle_flg = true;
		j = 0;
		j = (int)app.scr_hensu[317];
		area = 0;
		// A retry skips choosing a new group and keeps the one from the failed attempt;
		// monster_set then loads its data either way.
		if (app.btl_retry_flg == 0)
		{
			now_monster_set(app, j, 0);
		}
		monster_set(app, j, 0);
		btl_mon_name_get(app, j);
		area_data_del(app, -1);
		j = 0;
		emy_num = 0;
		app.wlong_emy_num = 0;
		i = 0;
		// Counts filled group slots; -1 marks an empty one.
		while (i < 4)
		{
			if ((int)app.now_monster_group_tbl[i] != -1)
			{
				emy_num++;
			}
			i++;
		}
		set_num = (work = 0);
		app.leader_kouka = -1;
		app.middle_emy_flg = false;
		app.small_emy_flg = false;
		app.leader_emy_flg = false;
		app.emy_taru_iwa_flg = false;
		app.emy_heni_flg = false;
		app.big_emy_flg = false;
		// Counts battles and is reset to 0 below whenever a size variant is chosen.
		app.scr_hensu[1058] = (short)(app.scr_hensu[1058] + 1);
		// j counts enemies actually placed and doubles as emy_idx, so monster data is indexed by
		// placement order; a skipped group leaves j unchanged.
		for (i = 0; i < 4; i++)
		{
			if (app.now_monster_group_tbl[i] >= 0)
			{
				emy_idx = j;
				// Battles below 250 pick random areas, and higher ones use the fixed offset table.
				if (app.scr_hensu[317] < 250)
				{
					if (app.btl_retry_flg == 0)
					{
						int try_cnt = 0;
						// If area_free_chk reports no room for this size, the group is skipped
						// without being placed.
						if (area_free_chk(app, (int)app.monster_dat_tbl[emy_idx][1], emy_num) == 0)
						{
							continue;
						}
						// Areas 5..13 form a 3x3 grid with column (area-5)%3 and row (area-5)/3;
						// size 4 needs column 0 and row 0, so only area 5 passes, with area 8
						// below it also free.
						if ((int)app.monster_dat_tbl[emy_idx][1] == 4)
						{
							do
							{
								area = 5 + (int)(srnd(app) % 6);
								try_cnt++;
								if (try_cnt >= 200)
								{
									break;
								}
							}
							while ((area - 5) % 3 != 0 || (area - 5) / 3 != 0 || area_chr_chk(app, area, 1) != 0 || area_chr_chk(app, area + 3, 1) != 0);
						}
						else
						{
							// Size 3 needs the middle column (area 6 or 9) with its left neighbour
							// also free.
							if ((int)app.monster_dat_tbl[emy_idx][1] == 3)
							{
								do
								{
									area = 5 + (int)(srnd(app) % 6);
									try_cnt++;
									if (try_cnt >= 200)
									{
										break;
									}
								}
								while ((area - 5) % 3 != 1 || area_chr_chk(app, area, 1) != 0 || area_chr_chk(app, area - 1, 1) != 0);
							}
							else
							{
								// The first enemy of another size goes straight to area 5 or 6
								// without any free check.
								if (j == 0)
								{
									area = 5 + (int)(srnd(app) % 2);
								}
								else
								{
									// Both branches keep to column 0 or 1 and row 0 or 1, i.e.
									// areas 5, 6, 8 or 9, and reject an occupied one.
									if ((int)app.monster_dat_tbl[emy_idx][1] == 1)
									{
										do
										{
											area = 5 + (int)(srnd(app) % 9);
											try_cnt++;
											if (try_cnt >= 200)
											{
												break;
											}
										}
										while ((area - 5) % 3 == 2 || (area - 5) / 3 == 2 || area_chr_chk(app, area, 1) != 0);
									}
									else
									{
										do
										{
											area = 5 + (int)(srnd(app) % 9);
											try_cnt++;
											if (try_cnt >= 200)
											{
												break;
											}
										}
										while ((area - 5) % 3 == 2 || (area - 5) / 3 == 2 || area_chr_chk(app, area, 1) != 0);
									}
								}
							}
						}
						// A lone enemy in group slot 0 is centred in area 9, (9-5) giving column 1
						// and row 1.
						if (emy_num <= 1 && i == 0)
						{
							area = 9;
						}
						// After 200 failed draws the group is left out, even if the lone-enemy
						// rule set area 9.
						if (try_cnt >= 200)
						{
							continue;
						}
					}
					else
					{
						// A retry reuses the area saved by the fresh attempt, and a negative entry
						// means that enemy was not placed then either.
						if (app.mon_set_area_tbl[emy_idx] >= 0)
						{
							area = (int)app.mon_set_area_tbl[emy_idx];
						}
						else
						{
							continue;
						}
					}
				}
				else
				{
					// Offsets keep to columns 0 and 1; since i runs 0..3, only areas 5, 6, 8 and 9
					// are used.
					int[] area_ofs_tbl = new int[]
					{
						0,
						1,
						3,
						4,
						6,
						7
					};
					area = 5 + area_ofs_tbl[i];
				}
				set_num++;
				app.big_emy_flg2 = false;
				app.big_emy_flg = false;
				// Saved so a retry puts this enemy in the same area.
				app.mon_set_area_tbl[emy_idx] = (short)area;
				if (app.scr_hensu[317] == 999 || app.scr_hensu[317] == 999)
				{
					app.btl_chr_scale[emy_idx + app.btl_ply_max, 0] = (float)(int)app.monster_dat_tbl[emy_idx][2] / 100f;
					app.btl_chr_scale[emy_idx + app.btl_ply_max, 1] = (float)(int)app.monster_dat_tbl[emy_idx][2] / 100f;
				}
				else
				{
					// Field 2 is a size percent times the same 1.5 the party uses, so 100 gives
					// 1.5.
					app.btl_chr_scale[emy_idx + app.btl_ply_max, 0] = (float)(int)app.monster_dat_tbl[emy_idx][2] * 1.5f / 100f;
					app.btl_chr_scale[emy_idx + app.btl_ply_max, 1] = (float)(int)app.monster_dat_tbl[emy_idx][2] * 1.5f / 100f;
				}
				app.btl_chr_scale[emy_idx + app.btl_ply_max, 2] = 1f;
				area_emy_idx_set(app, area, emy_idx + app.btl_ply_max, (int)app.monster_dat_tbl[emy_idx][1]);
				// On a fresh battle the kept variant flags are cleared; a retry keeps them so the
				// same variant comes back.
				if (app.btl_retry_flg == 0)
				{
					app.kp_small_emy_flg[emy_idx] = (app.kp_big_emy_flg[emy_idx] = (app.kp_leader_emy_flg[emy_idx] = (app.kp_kachin_emy_flg[emy_idx] = false)));
				}
				// Rule code scr_hensu[18]*3 + scr_hensu[19] equal to 11 (e.g. 3 and 2) marks every
				// placed enemy with flag2 bit 134217728 and the kept kachin flag.
				if ((int)app.scr_flg[142] == 1 && app.scr_hensu[18] * 3 + app.scr_hensu[19] == 11)
				{
					app.btl_chr_flg2[emy_idx + app.btl_ply_max] |= 134217728;
					app.kp_kachin_emy_flg[emy_idx] = true;
					app.emy_heni_flg = true;
				}
				else
				{
					// Size variants need btl_esc_flg, at least four party members and a monster
					// that size_chg_mon_chk allows; big_set_flg limits them to one per battle.
					if (app.btl_esc_flg && player_num_get(app) >= 4 && size_chg_mon_chk(app, (int)app.now_monster_group_tbl[i]) == 0)
					{
						if (!big_set_flg)
						{
							// With big_per 0 the check below always passes, and a fresh roll of 0
							// out of 30 triggers a variant.
							int big_per = 0;
							bool force_big = false;
							bool force_small = false;
							if (big_per != -1)
							{
								// The party-wide chance from effect 85 forces a big variant, but
								// only on a fresh battle.
								if (app.btl_retry_flg == 0 && (int)(srnd(app) % 100) < soubi_kouka_chk(app, -1, 85))
								{
									force_big = true;
								}
								if (((int)(srnd(app) % 30) <= big_per && app.btl_retry_flg == 0) || (app.btl_retry_flg != 0 && (app.kp_big_emy_flg[emy_idx] || app.kp_small_emy_flg[emy_idx])) || force_big || force_small)
								{
									big_set_flg = true;
									// A triggered variant is big 70% of the time unless it was
									// small on the kept try; big costs 5 from btl_short_cut_num,
									// tints red and grows by 1.1, or by 1.2 for sizes other than
									// 1, 2 or 4.
									if (((int)(srnd(app) % 100) < 70 && !app.kp_small_emy_flg[emy_idx] && !force_small) || app.kp_big_emy_flg[emy_idx] || force_big)
									{
										app.btl_short_cut_num -= 5;
										app.btl_chr_flg2[emy_idx + app.btl_ply_max] |= 4194304;
										app.btl_chr_col[emy_idx + app.btl_ply_max, 0] = 1f;
										app.btl_chr_col[emy_idx + app.btl_ply_max, 1] = 0.1f;
										app.btl_chr_col[emy_idx + app.btl_ply_max, 2] = 0.1f;
										if ((int)app.monster_dat_tbl[emy_idx][1] == 1)
										{
											app.btl_chr_scale[emy_idx + app.btl_ply_max, 0] *= 1.1f;
											app.btl_chr_scale[emy_idx + app.btl_ply_max, 1] *= 1.1f;
										}
										else
										{
											if ((int)app.monster_dat_tbl[emy_idx][1] == 4)
											{
												app.btl_chr_scale[emy_idx + app.btl_ply_max, 0] *= 1.1f;
												app.btl_chr_scale[emy_idx + app.btl_ply_max, 1] *= 1.1f;
											}
											else
											{
												if ((int)app.monster_dat_tbl[emy_idx][1] == 2)
												{
													app.btl_chr_scale[emy_idx + app.btl_ply_max, 0] *= 1.1f;
													app.btl_chr_scale[emy_idx + app.btl_ply_max, 1] *= 1.1f;
												}
												else
												{
													app.btl_chr_scale[emy_idx + app.btl_ply_max, 0] *= 1.2f;
													app.btl_chr_scale[emy_idx + app.btl_ply_max, 1] *= 1.2f;
												}
											}
										}
										app.big_emy_flg = true;
										app.emy_heni_flg = true;
										app.kp_big_emy_flg[emy_idx] = true;
									}
									else
									{
										// The small variant sets flag2 bit 16777216, tints blue
										// and shrinks to 0.75 of its scale.
										app.btl_chr_flg2[emy_idx + app.btl_ply_max] |= 16777216;
										app.btl_chr_col[emy_idx + app.btl_ply_max, 0] = 0.4f;
										app.btl_chr_col[emy_idx + app.btl_ply_max, 1] = 0.4f;
										app.btl_chr_col[emy_idx + app.btl_ply_max, 2] = 1f;
										app.btl_chr_scale[emy_idx + app.btl_ply_max, 0] *= 0.75f;
										app.btl_chr_scale[emy_idx + app.btl_ply_max, 1] *= 0.75f;
										app.kp_small_emy_flg[emy_idx] = true;
										app.small_emy_flg = true;
										app.emy_heni_flg = true;
									}
									app.scr_hensu[1058] = 0;
								}
							}
						}
					}
				}
				// Kept scale is taken after the variant, so a 1.5 big enemy of size 3 keeps 1.8.
				app.btl_chr_scale_kp[emy_idx + app.btl_ply_max, 0] = app.btl_chr_scale[emy_idx + app.btl_ply_max, 0];
				app.btl_chr_scale_kp[emy_idx + app.btl_ply_max, 1] = app.btl_chr_scale[emy_idx + app.btl_ply_max, 1];
				app.btl_chr_scale_kp[emy_idx + app.btl_ply_max, 2] = app.btl_chr_scale[emy_idx + app.btl_ply_max, 2];
				// work tracks the highest level among the placed enemies.
				if (work < (int)app.btl_emy_lv[j])
				{
					work = (int)app.btl_emy_lv[j];
				}
				j++;
			}
		}
		app.takara_num = 0;
		// Adds party size minus placed enemies, e.g. 4 members against 2 enemies adds 2.
		app.btl_short_cut_num += (short)(app.btl_ply_max - j);
		j = 0;
		i = 0;
		// Sums each member's level plus one, e.g. levels 9, 9, 19, 19 give 60, for an average of
		// 15.
		while (i < (int)app.btl_ply_max)
		{
			j += (int)(app.scr_hensu[738 + app.scr_hensu[269 + i]] + 1);
			i++;
		}
		app.btl_chr_lv_ave = (sbyte)(j / (int)app.btl_ply_max);
		app.btl_emy_max_lv = (sbyte)(work * this.slv_late[(int)app.scr_flg[140]] / 100);
		// Only with btl_esc_flg and save bit 1 does the gap between the party average and the
		// scaled enemy level add to the counter, e.g. 40 - 20 adds 20; otherwise the counter is
		// zeroed.
		if (app.btl_esc_flg && (app.sys_save[45] & 1) != 0)
		{
			app.btl_short_cut_num += (short)(j / (int)app.btl_ply_max - work * this.slv_late[(int)app.scr_flg[140]] / 100);
		}
		else
		{
			app.btl_short_cut_num = 0;
		}
		app.fast_emy_num = 0;
		i = 0;
		while (i < 4)
		{
			// emy_idx is the number of characters built beyond the party, so an enemy whose saved
			// area is negative is never built and stops the later checks at that index.
			if (app.now_monster_group_tbl[i] >= 0 && (int)app.mon_set_area_tbl[(int)app.btl_chr_max - (int)app.btl_ply_max] >= 0)
			{
				emy_idx = (int)app.btl_chr_max - (int)app.btl_ply_max;
				hp_base = (int)app.monster_dat_tbl[emy_idx][6];
				sp_base = (int)app.monster_dat_tbl[emy_idx][7];
				int agl_base = (int)app.monster_dat_tbl[emy_idx][12];
				area = (int)app.mon_set_area_tbl[emy_idx];
				work = (int)app.monster_dat_tbl[emy_idx][1];
				// Here work is the monster size, and size 8 keeps its own area even when alone.
				if (emy_num <= 1 && i == 0 && work != 8)
				{
					area = 9;
				}
				// Bit 1 of field 21 multiplies HP and SP bases by ten.
				if (((int)app.monster_dat_tbl[emy_idx][21] & 1) != 0)
				{
					hp_base *= 10;
					sp_base *= 10;
				}
				// The low byte of field 0 selects the table row, and emy_nanido_per_tbl has rows
				// only for 0..2.
				int mon_idx = app.monster_dat_tbl[emy_idx][0] < 0 ? -1 : app.monster_dat_tbl[emy_idx][0] & 255;
				int sp_late;
				int spd_late;
				int atk_late;
				int def_late;
				int mnd_late;
				sp_late = spd_late = atk_late = def_late = mnd_late = 100;
				int hp_per = (int)this.emy_nanido_per_tbl[mon_idx, (int)app.scr_flg[140], 0];
				int str_per = (int)this.emy_nanido_per_tbl[mon_idx, (int)app.scr_flg[140], 1];
				int def_per = (int)this.emy_nanido_per_tbl[mon_idx, (int)app.scr_flg[140], 2];
				int int_per = (int)this.emy_nanido_per_tbl[mon_idx, (int)app.scr_flg[140], 3];
				int mnd_per = (int)this.emy_nanido_per_tbl[mon_idx, (int)app.scr_flg[140], 4];
				int agl_per = (int)this.emy_nanido_per_tbl[mon_idx, (int)app.scr_flg[140], 5];
				// Only sp_late reaches btl_chr_make; at difficulty 2 it becomes 150, so SP base 40
				// gives 60.
				sp_late = sp_late * this.game_lv_late[(int)app.scr_flg[140]] / 100;
				spd_late = spd_late * this.game_lv_spd_late[(int)app.scr_flg[140]] / 100;
				atk_late = atk_late * this.game_lv_late[(int)app.scr_flg[140]] / 100;
				def_late = def_late * this.game_lv_def_late[(int)app.scr_flg[140]] / 100;
				mnd_late = mnd_late * this.game_lv_def_late[(int)app.scr_flg[140]] / 100;
				mnd_late = mnd_late * 100 / 100;
				def_late = def_late * 100 / 100;
				// Mask 20971520 is the big bit 4194304 plus the small bit 16777216.
				if ((app.btl_chr_flg2[emy_idx + app.btl_ply_max] & 20971520) != 0)
				{
					if ((app.btl_chr_flg2[emy_idx + app.btl_ply_max] & 4194304) != 0)
					{
						// Big enemies double HP, strength and magic, so HP base 500 at 100%
						// becomes 1000; the rates are replaced outright, which drops the
						// difficulty scaling.
						hp_per = hp_per * 200 / 100;
						str_per = str_per * 200 / 100;
						def_per = def_per * 135 / 100;
						int_per = int_per * 200 / 100;
						mnd_per = mnd_per * 135 / 100;
						agl_per = agl_per * 75 / 100;
						sp_late = 200;
						spd_late = 75;
						atk_late = 200;
						def_late = 135;
						mnd_late = 200;
						// A big enemy of size 0 is passed on as size 1.
						if (work == 0)
						{
							work = 1;
						}
					}
					else
					{
						// Small enemies trade defence and mind (x0.75) for double agility.
						def_per = def_per * 75 / 100;
						mnd_per = mnd_per * 75 / 100;
						agl_per = agl_per * 200 / 100;
						def_late = 75;
						spd_late = 200;
					}
				}
				if ((int)app.scr_flg[142] == 1)
				{
					// Each point of scr_hensu[19] adds 8 to every rate, e.g. 2 adds 16.
					sp_late += app.scr_hensu[19] * 8;
					spd_late += app.scr_hensu[19] * 8;
					atk_late += app.scr_hensu[19] * 8;
					def_late += app.scr_hensu[19] * 8;
					mnd_late += app.scr_hensu[19] * 8;
				}
				if ((app.btl_chr_flg2[emy_idx + app.btl_ply_max] & 134217728) != 0)
				{
					// The kachin mark writes -1 into the stored defence field, which also triggers
					// the reset to 100% further down.
					app.monster_dat_tbl[emy_idx][9] = -1;
					if (hp_base >= 10)
					{
						atk_late = 10;
					}
				}
				// Battle 297 drops rate changes, and an HP base of 0 becomes 9999999.
				if (app.scr_hensu[317] == 999 || app.scr_hensu[317] == 999 || app.scr_hensu[317] == 999 || app.scr_hensu[317] == 297)
				{
					def_late = (atk_late = (spd_late = (sp_late = 100)));
					if (hp_base == 0)
					{
						hp_base = 9999999;
					}
				}
				// With scr_flg[29] set, battle 251 uses extreme multipliers, e.g. 2000000% HP.
				if (app.scr_flg[29] != 0 && app.scr_hensu[317] == 251)
				{
					agl_per = 1000000;
					hp_per = 2000000;
					def_per = 10000;
					mnd_per = 10000;
					str_per = 100000;
					int_per = 100000;
					sp_late = 1000000;
					spd_late = 1000000;
					atk_late = 2000000;
					def_late = 10000;
					mnd_late = 100000;
				}
				// A stored defence of -1 keeps defence and mind percents at 100, so the -1 passes
				// to btl_chr_make unchanged.
				if ((int)app.monster_dat_tbl[emy_idx][9] == -1)
				{
					def_per = 100;
					mnd_per = 100;
					def_late = 100;
				}
				mon_zukan_set(app, (int)app.now_monster_group_tbl[i], 1);
				// A negative x scale mirrors the enemy, and the kept scale is copied after the
				// flip.
				if (hanten_emy_chk(mon_idx) != 0)
				{
					app.btl_chr_scale[emy_idx + app.btl_ply_max, 0] *= -1f;
				}
				app.btl_chr_scale_kp[emy_idx + app.btl_ply_max, 0] = app.btl_chr_scale[emy_idx + app.btl_ply_max, 0];
				app.btl_chr_scale_kp[emy_idx + app.btl_ply_max, 1] = app.btl_chr_scale[emy_idx + app.btl_ply_max, 1];
				app.btl_chr_scale_kp[emy_idx + app.btl_ply_max, 2] = app.btl_chr_scale[emy_idx + app.btl_ply_max, 2];
				// Kind 1 marks an enemy; current and maximum HP and SP start equal, e.g. HP base
				// 500 at 200% gives 1000 of 1000.
				btl_chr_make(app, 1, hp_base * hp_per / 100, hp_base * hp_per / 100, sp_base * sp_late / 100, sp_base * sp_late / 100, (int)app.monster_dat_tbl[emy_idx][8] * str_per / 100, (int)app.monster_dat_tbl[emy_idx][8] * str_per / 100, (int)app.monster_dat_tbl[emy_idx][9] * def_per / 100, 0, (int)app.monster_dat_tbl[emy_idx][10] * int_per / 100, (int)app.monster_dat_tbl[emy_idx][11] * mnd_per / 100, agl_base * agl_per / 100, (int)app.monster_dat_tbl[emy_idx][0], 0, 0, work, area, 0, (int)app.monster_dat_tbl[emy_idx][21]);
				// The enemy just made sits at btl_chr_max - 1, which is the index passed here.
				area_emy_idx_set(app, area, (int)(app.btl_chr_max - 1), (int)app.monster_dat_tbl[emy_idx][1]);
				app.btl_emy_no[emy_idx] = app.now_monster_group_tbl[i];
				// Field 20 is a 1-based skill table number, and 0 means none.
				work = (int)app.monster_dat_tbl[emy_idx][20] - 1;
				if ((int)app.monster_dat_tbl[emy_idx][20] != 0)
				{
					monster_skill_tbl_set(app, emy_idx, work, 5);
				}
				// Enemy 260 has half the party's average full agility, at least 1, e.g. 40, 60,
				// 80, 60 sum to 240, average 60, agility 30.
				if ((int)app.btl_emy_no[emy_idx] == 260)
				{
					work = 0;
					j = 0;
					while (j < (int)app.btl_ply_max)
					{
						work += (int)(app.btl_chr_agl[j] + app.btl_chr_agl2[j] + app.btl_chr_agl[j] * (app.btl_chr_add_agl[j] + app.btl_chr_add_agl2[j]) / 100);
						j++;
					}
					work = work / (int)app.btl_ply_max / 2;
					if (work <= 0)
					{
						work = 1;
					}
					app.btl_chr_agl[app.btl_chr_max - 1] = (short)work;
					app.btl_chr_agl_keep[app.btl_chr_max - 1] = app.btl_chr_agl[app.btl_chr_max - 1];
				}
				// Its habit row comes from btl_mon_thk_tbl; each (chance, habit) pair gets a fresh
				// roll, and the final chance of 100 always ends the walk.
				app.btl_mst_thk[emy_idx] = (short)app.monster_dat_tbl[emy_idx][19];
				work = 0;
				for (;;)
				{
					thk_per = (int)this.btl_mon_tag_thk_tbl[(int)this.btl_mon_thk_tbl[(int)app.btl_mst_thk[emy_idx]][0]][work];
					if ((int)(srnd(app) % 100) < thk_per)
					{
						break;
					}
					work += 2;
				}
				// For a row {30, a, 100, b} this gives a 30% of the time and b otherwise.
				app.btl_mst_tag_thk[emy_idx] = this.btl_mon_tag_thk_tbl[(int)this.btl_mon_thk_tbl[(int)app.btl_mst_thk[emy_idx]][0]][work + 1];
				app.btl_mst_zoku[emy_idx] = (sbyte)app.monster_dat_tbl[emy_idx][13];
				jskill_chk(app, emy_idx + app.btl_ply_max);
				app.btl_mst_max++;
				app.fast_emy_num++;
			}
			i++;
		}
		// Party-wide effect 50 lowers every enemy, and only then does up_turn become 24.
		int down_kouka = soubi_kouka_chk(app, -1, 50);
		int up_turn = 0;
		if (down_kouka != 0)
		{
			i = (int)app.btl_ply_max;
			while (i < (int)app.btl_chr_max)
			{
				para_all_down_set(app, i, down_kouka, 100, 0, 0);
				up_turn = 24;
				i++;
			}
		}
		// Rule code 1 raises all enemies for up_turn turns; code 4 turns the party around by
		// setting vector 1 and mirroring each model's x scale.
		if ((int)app.scr_flg[142] == 1)
		{
			if (app.scr_hensu[18] * 3 + app.scr_hensu[19] == 1)
			{
				i = (int)app.btl_ply_max;
				while (i < (int)app.btl_chr_max)
				{
					para_all_up_set(app, i, 25, up_turn);
					i++;
				}
			}
			else
			{
				if (app.scr_hensu[18] * 3 + app.scr_hensu[19] == 4)
				{
					i = 0;
					while (i < (int)app.btl_ply_max)
					{
						app.btl_chr_vector[i] = 1;
						M_postScale((int)app.scr_hensu[269 + i], app.btl_chr_scale[i, 0] * -1f, app.btl_chr_scale[i, 1], app.btl_chr_scale[i, 2]);
						i++;
					}
				}
			}
		}
		btl_chr_pos_set(app);
		obj_size_set(app);
		btl_cam_alpha_tra_reset(app, 0);
		que_tbl_fset(app, 0, 0, (int)app.btl_chr_max);
		// The start time is the mean agility of the first and last in the queue, e.g. 120 and 40
		// give 80, so every counter starts at 4000.
		app.btl_act_stn_time = (short)((int)(app.btl_chr_agl[(int)app.btl_act_que_tbl[0]] + app.btl_chr_agl[(int)app.btl_act_que_tbl[(int)(app.btl_chr_max - 1)]]) / 2);
		i = 0;
		while (i < (int)app.btl_chr_max)
		{
			app.btl_act_que_time_cnt[i] = (int)app.btl_act_stn_time * 50;
			// Each call advances the shared random stream once per character, so later rolls
			// depend on the character count.
			srnd(app);
			i++;
		}
		roll = (int)(srnd(app) % 100);
		// Only fresh battles with btl_esc_flg and a counter below 16 allow this: roll 0..9 is
		// preemptive and 10..11 an ambush; effect 2 can set sensei_per to roll + 1, which always
		// preempts.
		if (app.btl_esc_flg && app.btl_retry_flg == 0 && (int)app.btl_short_cut_num < 16)
		{
			sensei_per = 10;
			fuiuchi_per = 2;
			if ((int)(srnd(app) % 100) < soubi_kouka_chk(app, -1, 2))
			{
				sensei_per = roll + 1;
			}
		}
		else
		{
			// A window of -200 cannot be hit by a roll of 0..99, and ambush has width 0.
			sensei_per = -200;
			fuiuchi_per = 0;
		}
		if (app.btl_retry_flg != 0)
		{
			if (app.sensei_flg)
			{
				// roll -201 is below -200, so a retry repeats an earlier preemptive strike.
				roll = sensei_per - 1;
			}
			else
			{
				if (app.fuiuchi_flg)
				{
					// Opens the ambush window, zero on a retry, and puts roll inside it so the
					// earlier ambush repeats.
					fuiuchi_per = 2;
					roll = sensei_per + 1;
				}
			}
		}
		if (roll < sensei_per)
		{
			btl_que_tbl_set(app, 1);
			if (gameSystem.japan)
			{
				btl_msg_log_set(app, string.Empty, "先制攻撃！", 20);
			}
			else
			{
				btl_msg_log_set(app, string.Empty, "Preemptive strike!", 20);
			}
			app.sensei_flg = true;
		}
		else
		{
			// Ambush is dropped when a big enemy is present or fewer than three members remain.
			if (roll < sensei_per + fuiuchi_per && !app.big_emy_flg && player_num_get(app) >= 3)
			{
				btl_que_tbl_set(app, 2);
				if (gameSystem.japan)
				{
					btl_msg_log_set(app, string.Empty, "不意をつかれた！", 20);
				}
				else
				{
					btl_msg_log_set(app, string.Empty, "Caught off guard!", 20);
				}
				app.fuiuchi_flg = true;
			}
			else
			{
				btl_que_tbl_set(app, 0);
			}
		}
		act_tbl_copy(app);
		// One member with job passive 2 is enough to give the 10% boost to every member whose
		// character number is not 0.
		passive_flg = 0;
		i = 0;
		while (i < (int)app.btl_ply_max)
		{
			if (job_passive_chk(app, i, 2) != 0)
			{
				passive_flg = 1;
				break;
			}
			i++;
		}
		i = 0;
		while (i < (int)app.btl_ply_max)
		{
			if (soubi_kouka_chk(app, i, 83) != 0)
			{
				app.btl_act_que_time_cnt[i] = 0;
			}
			// Members under a status in mask 48896 or below a fifth of max HP (100 of 500) play
			// animation 7.
			if (((int)app.btl_chr_stat[i] & 48896) != 0 || app.btl_chr_hp[i] < app.btl_chr_hp_max[i] / 5)
			{
				btl_animation_req(app.scr_hensu[269 + i], 7, 0f, 0);
			}
			// Big and small enemies switch on the strength and agility bonuses from effects 169
			// and 170, and each keep copy is refreshed.
			if (app.big_emy_flg)
			{
				app.btl_chr_str[i] += (short)(app.btl_chr_str2[i] * soubi_kouka_chk(app, i, 169) / 100);
				app.btl_chr_str_keep[i] = app.btl_chr_str[i];
			}
			if (app.small_emy_flg)
			{
				app.btl_chr_agl[i] += (short)(app.btl_chr_agl[i] * soubi_kouka_chk(app, i, 170) / 100);
				app.btl_chr_agl_keep[i] = app.btl_chr_agl[i];
			}
			if (passive_flg != 0 && (int)app.scr_hensu[269 + i] != 0)
			{
				app.btl_chr_str[i] += (short)(app.btl_chr_str2[i] * 10 / 100);
				app.btl_chr_str_keep[i] = app.btl_chr_str[i];
				app.btl_chr_def[i] += (short)(app.btl_chr_vit[i] * 10 / 100);
				app.btl_chr_def_keep[i] = app.btl_chr_def[i];
				app.btl_chr_mnd[i] += (short)(app.btl_chr_mnd[i] * 10 / 100);
				app.btl_chr_mnd_keep[i] = app.btl_chr_mnd[i];
				app.btl_chr_agl[i] += (short)(app.btl_chr_agl[i] * 10 / 100);
				app.btl_chr_agl_keep[i] = app.btl_chr_agl[i];
			}
			if (job_passive_chk(app, i, 35) != 0)
			{
				// Passive 35 gives a percent to strength, defence, mind and agility; strength
				// scales from str2 and defence from vit.
				int passive_per = job_passive_num(app, i, 35);
				app.btl_chr_str[i] += (short)(app.btl_chr_str2[i] * passive_per / 100);
				app.btl_chr_str_keep[i] = app.btl_chr_str[i];
				app.btl_chr_def[i] += (short)(app.btl_chr_vit[i] * passive_per / 100);
				app.btl_chr_def_keep[i] = app.btl_chr_def[i];
				app.btl_chr_mnd[i] += (short)(app.btl_chr_mnd[i] * passive_per / 100);
				app.btl_chr_mnd_keep[i] = app.btl_chr_mnd[i];
				app.btl_chr_agl[i] += (short)(app.btl_chr_agl[i] * passive_per / 100);
				app.btl_chr_agl_keep[i] = app.btl_chr_agl[i];
			}
			i++;
		}
		app.result_start_flg = false;
		app.btl_menu_move_time = 0;
		app.btl_pha = 0;
		// At 16 or more the battle is skipped: every enemy dies at once, flag bit 32 is cleared,
		// and phase 5 starts with all reward multipliers set to 1.
		if (app.btl_short_cut_num >= 16)
		{
			btl_data_ini(app);
			i = (int)app.btl_ply_max;
			while (i < (int)app.btl_chr_max)
			{
				btl_death_set(app, i, 1);
				app.btl_chr_flg[i] &= -33;
				app.btl_chr_flg3[i] &= -33;
				i++;
			}
			app.btldeathTime = 0;
			this.shared_data.btl_scr_ofs_x = 0;
			this.shared_data.btl_scr_ofs_spd = 0;
			app.btl_pha = 5;
			btl_msg_log_clear(app);
			app.kibako_set_flg = false;
			app.kibako_open_flg = false;
			app.takara_num = 0;
			app.sftKeyChg2 = 0;
			app.get_gold_late2 = 1;
			app.get_exp_late = 1;
			app.get_gold_late = 1;
			app.get_exp_late2 = 1;
		}
		else
		{
			i = 0;
			while (i < (int)app.btl_ply_max)
			{
				// The first member whose passive 32 roll succeeds raises the whole party for 5
				// turns; break allows one such raise per battle.
				if (job_passive_chk(app, i, 32) != 0 && (int)(srnd(app) % 100) < job_passive_num(app, i, 32))
				{
					j = 0;
					while (j < (int)app.btl_ply_max)
					{
						para_all_up_set(app, j, 25, 5);
						j++;
					}
					break;
				}
				i++;
			}
		}
		app.sync_time = 80;
		app.command_ini_wait_time = 4;
		GSYS.res_unload_req_flg = 1;
		// Phase 77 follows, and the screen is filled with colour 0 and then a loading display.
		app.gamPha = 77;
		__setColor(app, 0);
		_fillRect(0, 0, 640, 960);
		draw_now_loading(app, (int)app.sysTim, icade_col_par_get());
	}
}
