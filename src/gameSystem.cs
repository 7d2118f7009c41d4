/*
 * Computes each party member's six stats from level tables and keeps them in app.scr_hensu,
 * alongside small encounter, fixed-point and 2D drawing helpers. Each stat is the sum of three
 * layers stored at fixed offsets per character: a level base (402, 418, 474, 490, 498, 506), an
 * added layer (546, 554, 562, 570, 586, 578) and an equipment-percent layer (722, 730, 936, 944,
 * 960, 952). Stat 0 goes through sint_get2/sint_set2 with second slot ranges at 1123, 1131 and
 * 1139. lvup_dat_set writes the base from lv_base_data_get, stat_add_set changes the added layer
 * and clamps the totals, and all_stat_add rebuilds the equipment layer. The placement and
 * monster-level helpers read the player's map cell, the party list at scr_hensu[269..274] and the
 * difficulty in scr_flg[140].
 */
using UnityEngine;

public partial class gameSystem
{

	/// <summary>
	/// Percent multipliers for levels 99 and up. lv_base_data_get picks an entry with the
	/// chr_up_rank value for the character and stat, and applies it to the level-98 row of
	/// stat_tbl.
	/// </summary>
	private int[] lvup_par_tbl;
	/// <summary>
	/// Index into lvup_par_tbl, indexed [character][stat 0..5]; it is only read once the stored
	/// level is 99 or more.
	/// </summary>
	private int[][] chr_up_rank;
	// per-character stat offsets (characters 0..7; stats hp, mp, str, def, 4, 5)
	private int[][] chr_stat_hosei = {
		new int[] { 0, 0, 0, 0, 0, 0 },
		new int[] { 0, 0, 0, 0, 0, 0 },
		new int[] { 0, 0, 0, 0, 0, 0 },
		new int[] { 0, 0, 0, 0, 0, 0 },
		new int[] { 0, 0, 0, 0, 0, 0 },
		new int[] { 0, 0, 0, 0, 0, 0 },
		new int[] { 0, 0, 0, 0, 0, 0 },
		new int[] { 0, 0, 0, 0, 0, 0 }
	};
	// base stats by level (row = level, 0..98: the level cap), the 6 stats as chr_stat_hosei
	private short[][] stat_tbl = {
		new short[] { 40, 70, 8, 6, 5, 5 },
		new short[] { 48, 80, 10, 7, 6, 6 },
		new short[] { 56, 90, 12, 8, 7, 7 },
		new short[] { 64, 100, 14, 9, 8, 8 },
		new short[] { 72, 110, 16, 10, 9, 9 },
		new short[] { 80, 120, 18, 11, 10, 10 },
		new short[] { 88, 130, 20, 12, 11, 11 },
		new short[] { 96, 140, 22, 13, 12, 12 },
		new short[] { 104, 150, 24, 14, 13, 13 },
		new short[] { 112, 160, 26, 15, 14, 14 },
		new short[] { 120, 170, 28, 16, 15, 15 },
		new short[] { 128, 180, 30, 17, 16, 16 },
		new short[] { 136, 190, 32, 18, 17, 17 },
		new short[] { 144, 200, 34, 19, 18, 18 },
		new short[] { 152, 210, 36, 20, 19, 19 },
		new short[] { 160, 220, 38, 21, 20, 20 },
		new short[] { 168, 230, 40, 22, 21, 21 },
		new short[] { 176, 240, 42, 23, 22, 22 },
		new short[] { 184, 250, 44, 24, 23, 23 },
		new short[] { 192, 260, 46, 25, 24, 24 },
		new short[] { 200, 270, 48, 26, 25, 25 },
		new short[] { 208, 280, 50, 27, 26, 26 },
		new short[] { 216, 290, 52, 28, 27, 27 },
		new short[] { 224, 300, 54, 29, 28, 28 },
		new short[] { 232, 310, 56, 30, 29, 29 },
		new short[] { 240, 320, 58, 31, 30, 30 },
		new short[] { 248, 330, 60, 32, 31, 31 },
		new short[] { 256, 340, 62, 33, 32, 32 },
		new short[] { 264, 350, 64, 34, 33, 33 },
		new short[] { 272, 360, 66, 35, 34, 34 },
		new short[] { 280, 370, 68, 36, 35, 35 },
		new short[] { 288, 380, 70, 37, 36, 36 },
		new short[] { 296, 390, 72, 38, 37, 37 },
		new short[] { 304, 400, 74, 39, 38, 38 },
		new short[] { 312, 410, 76, 40, 39, 39 },
		new short[] { 320, 420, 78, 41, 40, 40 },
		new short[] { 328, 430, 80, 42, 41, 41 },
		new short[] { 336, 440, 82, 43, 42, 42 },
		new short[] { 344, 450, 84, 44, 43, 43 },
		new short[] { 352, 460, 86, 45, 44, 44 },
		new short[] { 360, 470, 88, 46, 45, 45 },
		new short[] { 368, 480, 90, 47, 46, 46 },
		new short[] { 376, 490, 92, 48, 47, 47 },
		new short[] { 384, 500, 94, 49, 48, 48 },
		new short[] { 392, 510, 96, 50, 49, 49 },
		new short[] { 400, 520, 98, 51, 50, 50 },
		new short[] { 408, 530, 100, 52, 51, 51 },
		new short[] { 416, 540, 102, 53, 52, 52 },
		new short[] { 424, 550, 104, 54, 53, 53 },
		new short[] { 432, 560, 106, 55, 54, 54 },
		new short[] { 440, 570, 108, 56, 55, 55 },
		new short[] { 448, 580, 110, 57, 56, 56 },
		new short[] { 456, 590, 112, 58, 57, 57 },
		new short[] { 464, 600, 114, 59, 58, 58 },
		new short[] { 472, 610, 116, 60, 59, 59 },
		new short[] { 480, 620, 118, 61, 60, 60 },
		new short[] { 488, 630, 120, 62, 61, 61 },
		new short[] { 496, 640, 122, 63, 62, 62 },
		new short[] { 504, 650, 124, 64, 63, 63 },
		new short[] { 512, 660, 126, 65, 64, 64 },
		new short[] { 520, 670, 128, 66, 65, 65 },
		new short[] { 528, 680, 130, 67, 66, 66 },
		new short[] { 536, 690, 132, 68, 67, 67 },
		new short[] { 544, 700, 134, 69, 68, 68 },
		new short[] { 552, 710, 136, 70, 69, 69 },
		new short[] { 560, 720, 138, 71, 70, 70 },
		new short[] { 568, 730, 140, 72, 71, 71 },
		new short[] { 576, 740, 142, 73, 72, 72 },
		new short[] { 584, 750, 144, 74, 73, 73 },
		new short[] { 592, 760, 146, 75, 74, 74 },
		new short[] { 600, 770, 148, 76, 75, 75 },
		new short[] { 608, 780, 150, 77, 76, 76 },
		new short[] { 616, 790, 152, 78, 77, 77 },
		new short[] { 624, 800, 154, 79, 78, 78 },
		new short[] { 632, 810, 156, 80, 79, 79 },
		new short[] { 640, 820, 158, 81, 80, 80 },
		new short[] { 648, 830, 160, 82, 81, 81 },
		new short[] { 656, 840, 162, 83, 82, 82 },
		new short[] { 664, 850, 164, 84, 83, 83 },
		new short[] { 672, 860, 166, 85, 84, 84 },
		new short[] { 680, 870, 168, 86, 85, 85 },
		new short[] { 688, 880, 170, 87, 86, 86 },
		new short[] { 696, 890, 172, 88, 87, 87 },
		new short[] { 704, 900, 174, 89, 88, 88 },
		new short[] { 712, 910, 176, 90, 89, 89 },
		new short[] { 720, 920, 178, 91, 90, 90 },
		new short[] { 728, 930, 180, 92, 91, 91 },
		new short[] { 736, 940, 182, 93, 92, 92 },
		new short[] { 744, 950, 184, 94, 93, 93 },
		new short[] { 752, 960, 186, 95, 94, 94 },
		new short[] { 760, 970, 188, 96, 95, 95 },
		new short[] { 768, 980, 190, 97, 96, 96 },
		new short[] { 776, 990, 192, 98, 97, 97 },
		new short[] { 784, 1000, 194, 99, 98, 98 },
		new short[] { 792, 1010, 196, 100, 99, 99 },
		new short[] { 800, 1020, 198, 101, 100, 100 },
		new short[] { 808, 1030, 200, 102, 101, 101 },
		new short[] { 816, 1040, 202, 103, 102, 102 },
		new short[] { 824, 1050, 204, 104, 103, 103 }
	};
	// stat percentages by job (row = job)
	private short[][] chr_job_hosei = {
		new short[] { 100, 100, 100, 100, 100, 100 },
		new short[] { 80, 130, 70, 80, 130, 100 }
	};
	// monster level of each encounter area (map_emy_data value)
	private short[] map_monster_lv_tbl = { 1, 3 };
	// experience to the next step from the level cap (98) on, by hundred levels past 99; the
	// last ply_next_lv entry, as exp_dat_set adds there
	private int[] ply_next_lv2 = { 19000 };
	// monster level percent by difficulty (scr_flg[140] 0..2)
	private int[] slv_late = { 100, 100, 150 };
	// percent bonuses of each equipped item 100.. (row = item - 100), 8 stats; the Club: VIT +10
	private short[][] equ_up_stat_tbl = { new short[] { 0, 0, 0, 10, 0, 0, 0, 0 } };

	/// <summary>
	/// Copies one map cell from the tileset into map_write_texture through
	/// drawAtPointMapBuff_Write_id. An idx at or above SYS_KEY_BUTTON_ON draws nothing.
	/// </summary>
	private void id_drawImageNum(gameSystem.GameLib app, int idx, int x, int y)
	{
		if (idx >= SYS_KEY_BUTTON_ON)
		{
			return;
		}
		// The tileset holds map_cel_line_x cells per row. With 16 per row and 16-pixel cells, idx
		// 35 is column 3, row 2, so the source corner is (48, 32).
		int num = idx % app.map_cel_line_x * (int)app.map_cel_size;
		int num2 = idx / app.map_cel_line_x * (int)app.map_cel_size;
		drawAtPointMapBuff_Write_id(this.shared_data.map_write_texture, x, y, num, num2, (int)app.map_cel_size, (int)app.map_cel_size, 1);
	}

	/// <summary>
	/// Base value of one stat at a stored level, before the added and equipment layers. Below 99 it
	/// is the stat_tbl row scaled by the job percent from chr_job_hosei (job read from
	/// scr_hensu[3394 + idx]), plus the chr_stat_hosei offset. From 99 on, the job is ignored: the
	/// level-98 row is scaled by the character's lvup_par_tbl percent and then grows linearly.
	/// </summary>
	private int lv_base_data_get(gameSystem.GameLib app, int get_stat, int idx, int lv)
	{
		int num;
		if (lv < 99)
		{
			// Integer division truncates: level 10, stat 2, job 1 gives 28 * 70 / 100 = 19 (19.6
			// dropped), plus an offset of 0.
			num = (int)this.stat_tbl[lv][get_stat] * (int)this.chr_job_hosei[(int)app.scr_hensu[3394 + idx]][get_stat] / 100 + this.chr_stat_hosei[idx][get_stat];
		}
		else
		{
			// Row 98 is the last row of stat_tbl, so every higher level starts from it.
			num = (int)this.stat_tbl[98][get_stat] * this.lvup_par_tbl[this.chr_up_rank[idx][get_stat]] / 100 + this.chr_stat_hosei[idx][get_stat];
			// Growth counts from 99 inclusive: level 99 already adds one step (99 + 1 - 99), and
			// level 120 adds 22. Stat 0 grows by KEY_DIR_ANA_ALL per step, stat 1 by 7 and stats 2
			// to 5 by 2.
			if (get_stat == 0)
			{
				num += (lv + 1 - 99) * gameSystem.KEY_DIR_ANA_ALL;
			}
			else if (get_stat == 1)
			{
				num += (lv + 1 - 99) * 7;
			}
			else
			{
				num += (lv + 1 - 99) * 2;
			}
		}
		return num;
	}

	/// <summary>
	/// Rewrites all six base stats for the level in scr_hensu[738 + idx]. Then, depending on
	/// exp_flg, it refills the current values and the next-level experience at 746 + idx * 2. Flags
	/// 1 and 3 leave the current values alone, and every other flag refills them. Flag 0 adds to
	/// the experience slot, flag 2 overwrites it, and any other flag leaves it.
	/// </summary>
	private void lvup_dat_set(gameSystem.GameLib app, int idx, int exp_flg)
	{
		int num = this.lv_base_data_get(app, 0, idx, (int)app.scr_hensu[738 + idx]);
		this.sint_set2(app, app.scr_hensu, 402 + idx, 1123 + idx, num);
		// Each base write is followed by stat_add_set with mode 1 and num 0. That call leaves the
		// added layer unchanged unless it is at its cap, trims the base under the cap, and reruns
		// all_stat_add. Because all_stat_add rebuilds every stat, only the call after stat 5 sees
		// all six new bases. Each base must be written before its own stat_add_set call.
		this.stat_add_set(app, idx, 0, 0, 1);
		app.scr_hensu[418 + idx] = (short)this.lv_base_data_get(app, 1, idx, (int)app.scr_hensu[738 + idx]);
		this.stat_add_set(app, idx, 1, 0, 1);
		app.scr_hensu[474 + idx] = (short)this.lv_base_data_get(app, 2, idx, (int)app.scr_hensu[738 + idx]);
		this.stat_add_set(app, idx, 2, 0, 1);
		app.scr_hensu[490 + idx] = (short)this.lv_base_data_get(app, 3, idx, (int)app.scr_hensu[738 + idx]);
		this.stat_add_set(app, idx, 3, 0, 1);
		app.scr_hensu[498 + idx] = (short)this.lv_base_data_get(app, 4, idx, (int)app.scr_hensu[738 + idx]);
		this.stat_add_set(app, idx, 4, 0, 1);
		app.scr_hensu[506 + idx] = (short)this.lv_base_data_get(app, 5, idx, (int)app.scr_hensu[738 + idx]);
		this.stat_add_set(app, idx, 5, 0, 1);
		switch (exp_flg)
		{
		case 1:
			break;
		case 3:
			break;
		default:
			// Refills the stat-0 current slot (394/1115) from chr_para_get parameter 8. The stat-1
			// current slot 410 is set to the stat-1 total of base 418, added 554 and equipment
			// 730.
			this.sint_set2(app, app.scr_hensu, 394 + idx, 1115 + idx, this.chr_para_get(app, idx, 8));
			app.scr_hensu[410 + idx] = (short)((int)app.scr_hensu[418 + idx] + (int)app.scr_hensu[554 + idx] + (int)app.scr_hensu[730 + idx]);
			break;
		}
		// Levels below 98 read ply_next_lv by level; from 98 on, the amount comes from
		// ply_next_lv2.
		if ((int)app.scr_hensu[738 + idx] < 98)
		{
			if (exp_flg == 0)
			{
				this.sint_add(app, app.scr_hensu, 746 + idx * 2, this.ply_next_lv[(int)app.scr_hensu[738 + idx]]);
				return;
			}
			if (exp_flg == 2)
			{
				this.sint_set(app, app.scr_hensu, 746 + idx * 2, this.ply_next_lv[(int)app.scr_hensu[738 + idx]]);
				return;
			}
		}
		else
		{
			// The ply_next_lv2 index counts hundreds of levels past 99. Level 98 gives (98 - 99) /
			// 100 = 0, because C# division truncates toward zero. Level 250 gives 1, which a
			// one-entry ply_next_lv2 clamps back to 0.
			int num2 = ((int)app.scr_hensu[738 + idx] - 99) / 100;
			if (num2 < 0)
			{
				num2 = 0;
			}
			else if (num2 >= this.ply_next_lv2.Length)
			{
				num2 = this.ply_next_lv2.Length - 1;
			}
			if (exp_flg == 0)
			{
				this.sint_add(app, app.scr_hensu, 746 + idx * 2, this.ply_next_lv2[num2]);
				return;
			}
			if (exp_flg == 2)
			{
				this.sint_set(app, app.scr_hensu, 746 + idx * 2, this.ply_next_lv2[num2]);
				return;
			}
		}
	}

	/// <summary>
	/// Rebuilds the equipment-percent layer of stats 0 to 5 and two derived values at 968 + chr and
	/// 976 + chr. It sums item percents over the nine soubi_idx_tbl slots, then lets
	/// get_skill_per_up work on the same array. Each percent is then applied to the stat's base
	/// plus added layers. With hp_mode 0 it also lowers current values when they exceed the new
	/// totals; any other hp_mode leaves them.
	/// </summary>
	private void all_stat_add(gameSystem.GameLib app, int chr, int hp_mode)
	{
		int[] array = new int[8];
		int[] array2 = new int[]
		{
			722,
			730,
			936,
			944,
			960,
			952
		};
		int[] array3 = new int[]
		{
			546,
			554,
			562,
			570,
			586,
			578,
			968,
			976
		};
		int[] array4 = new int[]
		{
			402,
			418,
			474,
			490,
			498,
			506
		};
		// The loop reads nine equipment slots, while array has eight percent columns, one per
		// entry of an equ_up_stat_tbl row.
		int num = 9;
		for (int i = 0; i < 8; i++)
		{
			array[i] = 0;
		}
		for (int i = 0; i < num; i++)
		{
			if (i == 0)
			{
				// Slot 0 only counts items 100 to 199, and the other slots count items 100 to 399.
				// Each item adds its row at item - 100, so item 100 adds row 0.
				if ((int)app.scr_hensu[this.soubi_idx_tbl[i] + chr] >= 100 && (int)app.scr_hensu[this.soubi_idx_tbl[i] + chr] < 200)
				{
					for (int j = 0; j < 8; j++)
					{
						array[j] += (int)this.equ_up_stat_tbl[(int)app.scr_hensu[this.soubi_idx_tbl[i] + chr] - 100][j];
					}
				}
			}
			else if ((int)app.scr_hensu[this.soubi_idx_tbl[i] + chr] >= 100 && (int)app.scr_hensu[this.soubi_idx_tbl[i] + chr] < 400)
			{
				for (int j = 0; j < 8; j++)
				{
					array[j] += (int)this.equ_up_stat_tbl[(int)app.scr_hensu[this.soubi_idx_tbl[i] + chr] - 100][j];
				}
			}
		}
		// Skill bonuses are added after the item sums and before the clamp, so they are limited in
		// the same way.
		this.get_skill_per_up(app, chr, array);
		for (int i = 0; i < 8; i++)
		{
			// A percent below -100 is raised to -100, so the layer can at most cancel base plus
			// added, leaving a total of 0.
			if (array[i] < -100)
			{
				array[i] = -100;
			}
			if (i < 6)
			{
				int num2;
				int num3;
				if (i == 0)
				{
					num2 = this.sint_get2(app, app.scr_hensu, array4[i] + chr, 1123 + chr) + this.sint_get2(app, app.scr_hensu, array3[i] + chr, 1131 + chr);
					// Here and in the branches below, any remainder raises the truncated quotient
					// by one. For example, 57 * 10 = 570 gives 5 + 1 = 6, and 31 * -50 = -1550
					// gives -15 + 1 = -14.
					num3 = num2 * array[i] / 100;
					if (num2 * array[i] % 100 != 0)
					{
						num3++;
					}
					this.sint_set2(app, app.scr_hensu, array2[i] + chr, 1139 + chr, num3);
				}
				else
				{
					num2 = (int)app.scr_hensu[array4[i] + chr] + (int)app.scr_hensu[array3[i] + chr];
					num3 = num2 * array[i] / 100;
					if (num2 * array[i] % 100 != 0)
					{
						num3++;
					}
					app.scr_hensu[array2[i] + chr] = (short)num3;
				}
				if (i == 0)
				{
					// If chr_para_get parameter 8 reaches 99999, the equipment layer is cut to
					// whatever room base plus added leaves under 99999. With hp_mode 0, the
					// current slot 394/1115 takes parameter 8 when parameter 6 is higher.
					int num4 = this.chr_para_get(app, chr, 8);
					if (num4 >= 99999)
					{
						this.sint_set2(app, app.scr_hensu, array2[i] + chr, 1139 + chr, 99999 - (this.sint_get2(app, app.scr_hensu, array4[i] + chr, 1123 + chr) + this.sint_get2(app, app.scr_hensu, array3[i] + chr, 1131 + chr)));
					}
					if (hp_mode == 0 && this.chr_para_get(app, chr, 8) < this.chr_para_get(app, chr, 6))
					{
						this.sint_set2(app, app.scr_hensu, 394 + chr, 1115 + chr, this.chr_para_get(app, chr, 8));
					}
				}
				else if (i == 1)
				{
					// Stats 1 to 5 keep the 9999 cap by shrinking the equipment layer. For stat 1,
					// hp_mode 0 also pulls the current value at 410 down to the new total.
					int num4 = (int)app.scr_hensu[array4[i] + chr] + (int)app.scr_hensu[array3[i] + chr] + (int)app.scr_hensu[array2[i] + chr];
					if (num4 > 9999)
					{
						app.scr_hensu[array2[i] + chr] = (short)(9999 - ((int)app.scr_hensu[array4[i] + chr] + (int)app.scr_hensu[array3[i] + chr]));
					}
					if (hp_mode == 0 && (int)app.scr_hensu[array4[i] + chr] + (int)app.scr_hensu[array3[i] + chr] + (int)app.scr_hensu[array2[i] + chr] < (int)app.scr_hensu[410 + chr])
					{
						app.scr_hensu[410 + chr] = (short)((int)app.scr_hensu[array4[i] + chr] + (int)app.scr_hensu[array3[i] + chr] + (int)app.scr_hensu[array2[i] + chr]);
					}
				}
				else
				{
					int num4 = (int)app.scr_hensu[array4[i] + chr] + (int)app.scr_hensu[array3[i] + chr] + (int)app.scr_hensu[array2[i] + chr];
					if (num4 > 9999)
					{
						app.scr_hensu[array2[i] + chr] = (short)(9999 - ((int)app.scr_hensu[array4[i] + chr] + (int)app.scr_hensu[array3[i] + chr]));
					}
				}
			}
			else
			{
				// Indices 6 and 7 come after stats 0 to 5 in the loop, so they read the equipment
				// layers just written: index 6 starts from the full stat 2 total, and index 7 from
				// stat 3.
				int num4 = (int)app.scr_hensu[array4[2 + (i - 6)] + chr] + (int)app.scr_hensu[array3[2 + (i - 6)] + chr] + (int)app.scr_hensu[array2[2 + (i - 6)] + chr];
				// Index 6 checks equipment slot 0 and adds get_equ_wep_atk with mode 3. Index 7
				// checks slot 1 and adds amr_def_tbl at item - 200. The percent is applied to that
				// sum and replaces the value at 968 + chr or 976 + chr.
				if ((int)app.scr_hensu[this.soubi_idx_tbl[i - 6] + chr] >= 100 && (int)app.scr_hensu[this.soubi_idx_tbl[i - 6] + chr] < 400)
				{
					if (i == 6)
					{
						num4 += this.get_equ_wep_atk(app, chr, 3);
					}
					else
					{
						num4 += (int)this.amr_def_tbl[(int)app.scr_hensu[this.soubi_idx_tbl[i - 6] + chr] - 200];
					}
				}
				int num3 = num4 * array[i] / 100;
				if (num4 * array[i] % 100 != 0)
				{
					num3++;
				}
				app.scr_hensu[array3[i] + chr] = (short)num3;
			}
		}
	}

	/// <summary>
	/// Changes one stat's added layer, then clamps the layers. Mode 0 sets the added layer to num
	/// and does not rerun all_stat_add, so the equipment layer keeps its old value. Mode 1 adds num
	/// with caps and reruns all_stat_add. Any other mode reloads the base from the level table for
	/// stats 2 to 5. After that, every mode caps the three-layer total (99999 for stat 0, 9999
	/// otherwise) by lowering the base.
	/// </summary>
	private void stat_add_set(gameSystem.GameLib app, int chr, int idx, int num, int mode)
	{
		int[] array = new int[]
		{
			722,
			730,
			936,
			944,
			960,
			952
		};
		int[] array2 = new int[]
		{
			546,
			554,
			562,
			570,
			586,
			578
		};
		int[] array3 = new int[]
		{
			402,
			418,
			474,
			490,
			498,
			506
		};
		// Only stats 0 to 5 have layers here; the derived indices 6 and 7 of all_stat_add cannot
		// be set through this method.
		if (idx >= 6)
		{
			return;
		}
		if (mode == 0)
		{
			if (idx == 0)
			{
				this.sint_set2(app, app.scr_hensu, array2[idx] + chr, 1131 + chr, num);
			}
			else
			{
				app.scr_hensu[array2[idx] + chr] = (short)num;
			}
		}
		else if (mode == 1)
		{
			if (idx == 0)
			{
				if (this.sint_get2(app, app.scr_hensu, array2[idx] + chr, 1131 + chr) + num >= 99999)
				{
					this.sint_set2(app, app.scr_hensu, array2[idx] + chr, 1131 + chr, 99999);
				}
				else
				{
					this.sint_add2(app, app.scr_hensu, array2[idx] + chr, 1131 + chr, num);
				}
				// After the add, the base is lowered so base plus added stays within 99999. The
				// equipment layer only counts in the shared check after the mode branches.
				int total = this.sint_get2(app, app.scr_hensu, array3[idx] + chr, 1123 + chr) + this.sint_get2(app, app.scr_hensu, array2[idx] + chr, 1131 + chr);
				if (total > 99999)
				{
					this.sint_set2(app, app.scr_hensu, array3[idx] + chr, 1123 + chr, 99999 - this.sint_get2(app, app.scr_hensu, array2[idx] + chr, 1131 + chr));
				}
			}
			else
			{
				// The added layer is read as unsigned 0..65535 and num is narrowed to short. For
				// example, an added layer of 9990 plus 20 gives 10010, which sets 9999.
				int current = app.scr_hensu[array2[idx] + chr] & 65535;
				if (current + (int)((short)num) >= 9999)
				{
					app.scr_hensu[array2[idx] + chr] = 9999;
				}
				else
				{
					app.scr_hensu[array2[idx] + chr] += (short)num;
				}
				int total = (int)app.scr_hensu[array3[idx] + chr] + (int)app.scr_hensu[array2[idx] + chr];
				if (total > 9999)
				{
					app.scr_hensu[array3[idx] + chr] = (short)(9999 - (int)app.scr_hensu[array2[idx] + chr]);
				}
			}
			// The equipment percents depend on base plus added, so they are recomputed after every
			// mode-1 change.
			this.all_stat_add(app, chr, 0);
		}
		else
		{
			if (idx >= 6)
			{
				return;
			}
			if (idx <= 1)
			{
				int num2 = -1;
				if (num2 >= 0)
				{
					int num3 = 0;
					if (num3 != 0)
					{
						app.scr_hensu[array3[idx] + chr] = (short)this.lv_base_data_get(app, idx, chr, (int)app.scr_hensu[738 + chr]);
						int num4;
						if (idx == 0)
						{
							num4 = (int)app.scr_hensu[array3[idx] + chr] + (int)app.scr_hensu[array2[idx] + chr];
							if (num4 > 99999)
							{
								app.scr_hensu[array3[idx] + chr] = (short)(99999 - (int)app.scr_hensu[array2[idx] + chr]);
							}
						}
						else
						{
							num4 = (int)app.scr_hensu[array3[idx] + chr] + (int)app.scr_hensu[array2[idx] + chr];
							if (num4 > 9999)
							{
								app.scr_hensu[array3[idx] + chr] = (short)(9999 - (int)app.scr_hensu[array2[idx] + chr]);
							}
						}
						app.scr_hensu[array[idx] + chr] = (short)(((int)app.scr_hensu[array3[idx] + chr] + (int)app.scr_hensu[array2[idx] + chr]) * num3 / 100);
					}
				}
			}
			else
			{
				// In the other modes, stats 2 to 5 get their base back from lv_base_data_get at
				// the stored level, while stats 0 and 1 keep theirs.
				app.scr_hensu[array3[idx] + chr] = (short)this.lv_base_data_get(app, idx, chr, (int)app.scr_hensu[738 + chr]);
			}
		}
		// The base is lowered to fit the three-layer cap. For stat 2, a base of 9000, added 500
		// and equipment 800 total 10300, so the base becomes 9999 - 1300 = 8699.
		if (idx == 0)
		{
			int total = this.sint_get2(app, app.scr_hensu, array3[idx] + chr, 1123 + chr) + this.sint_get2(app, app.scr_hensu, array2[idx] + chr, 1131 + chr) + this.sint_get2(app, app.scr_hensu, array[idx] + chr, 1139 + chr);
			if (total > 99999)
			{
				this.sint_set2(app, app.scr_hensu, array3[idx] + chr, 1123 + chr, 99999 - (this.sint_get2(app, app.scr_hensu, array2[idx] + chr, 1131 + chr) + this.sint_get2(app, app.scr_hensu, array[idx] + chr, 1139 + chr)));
			}
			// The stat-0 current value is set to the total when it is above the total or negative.
			// Stat 1 does the same with slot 410.
			if (this.sint_get2(app, app.scr_hensu, array3[idx] + chr, 1123 + chr) + this.sint_get2(app, app.scr_hensu, array2[idx] + chr, 1131 + chr) + this.sint_get2(app, app.scr_hensu, array[idx] + chr, 1139 + chr) < this.sint_get2(app, app.scr_hensu, 394 + chr, 1115 + chr) || this.sint_get2(app, app.scr_hensu, 394 + chr, 1115 + chr) < 0)
			{
				this.sint_set2(app, app.scr_hensu, 394 + chr, 1115 + chr, this.sint_get2(app, app.scr_hensu, array3[idx] + chr, 1123 + chr) + this.sint_get2(app, app.scr_hensu, array2[idx] + chr, 1131 + chr) + this.sint_get2(app, app.scr_hensu, array[idx] + chr, 1139 + chr));
			}
		}
		else if (idx == 1)
		{
			int total = (int)app.scr_hensu[array3[idx] + chr] + (int)app.scr_hensu[array2[idx] + chr] + (int)app.scr_hensu[array[idx] + chr];
			if (total > 9999)
			{
				app.scr_hensu[array3[idx] + chr] = (short)(9999 - ((int)app.scr_hensu[array2[idx] + chr] + (int)app.scr_hensu[array[idx] + chr]));
			}
			if ((int)app.scr_hensu[array3[idx] + chr] + (int)app.scr_hensu[array2[idx] + chr] + (int)app.scr_hensu[array[idx] + chr] < (int)app.scr_hensu[410 + chr] || (int)app.scr_hensu[410 + chr] < 0)
			{
				app.scr_hensu[410 + chr] = (short)((int)app.scr_hensu[array3[idx] + chr] + (int)app.scr_hensu[array2[idx] + chr] + (int)app.scr_hensu[array[idx] + chr]);
			}
		}
		else
		{
			int total = (int)app.scr_hensu[array3[idx] + chr] + (int)app.scr_hensu[array2[idx] + chr] + (int)app.scr_hensu[array[idx] + chr];
			if (total > 9999)
			{
				app.scr_hensu[array3[idx] + chr] = (short)(9999 - ((int)app.scr_hensu[array2[idx] + chr] + (int)app.scr_hensu[array[idx] + chr]));
			}
		}
	}

	/// <summary>
	/// Reads one stat total for a character. Mode 0 sums the base, added and equipment layers. Mode
	/// 2 reads the same sum around item_soubi_sub calls. Other modes add the level-table base from
	/// lv_base_data_get to the added layer, ignoring the stored base and the equipment layer.
	/// </summary>
	private int get_stat(gameSystem.GameLib app, int chr, int idx, int mode)
	{
		int[] array = new int[]
		{
			722,
			730,
			936,
			944,
			960,
			952
		};
		int[] array2 = new int[]
		{
			546,
			554,
			562,
			570,
			586,
			578
		};
		int[] array3 = new int[]
		{
			402,
			418,
			474,
			490,
			498,
			506
		};
		if (mode == 0)
		{
			if (idx == 0)
			{
				return this.sint_get2(app, app.scr_hensu, array3[idx] + chr, 1123 + chr) + this.sint_get2(app, app.scr_hensu, array2[idx] + chr, 1131 + chr) + this.sint_get2(app, app.scr_hensu, array[idx] + chr, 1139 + chr);
			}
			return (int)app.scr_hensu[array3[idx] + chr] + (int)app.scr_hensu[array2[idx] + chr] + (int)app.scr_hensu[array[idx] + chr];
		}
		else
		{
			// The nine slot items are saved first, and each slot is passed item 9999 before the
			// total is read. Afterwards, each saved item that is 0 or above is passed back to
			// item_soubi_sub for its slot; negative saved values are not passed back.
			if (mode == 2)
			{
				int[] array4 = new int[9];
				for (int i = 0; i < 9; i++)
				{
					array4[i] = (int)app.scr_hensu[this.soubi_idx_tbl[i] + chr];
					this.item_soubi_sub(app, i, 9999, chr, -1, 1, 1, false);
				}
				int result;
				if (idx == 0)
				{
					result = this.sint_get2(app, app.scr_hensu, array3[idx] + chr, 1123 + chr) + this.sint_get2(app, app.scr_hensu, array2[idx] + chr, 1131 + chr) + this.sint_get2(app, app.scr_hensu, array[idx] + chr, 1139 + chr);
				}
				else
				{
					result = (int)app.scr_hensu[array3[idx] + chr] + (int)app.scr_hensu[array2[idx] + chr] + (int)app.scr_hensu[array[idx] + chr];
				}
				for (int i = 0; i < 9; i++)
				{
					if (array4[i] >= 0)
					{
						this.item_soubi_sub(app, i, array4[i], chr, -1, 1, 1, false);
					}
				}
				return result;
			}
			// Here the base comes from the level tables rather than the stored slot, so a base
			// trimmed by the caps in stat_add_set is not reflected.
			if (idx == 0)
			{
				return this.lv_base_data_get(app, idx, chr, (int)app.scr_hensu[738 + chr]) + this.sint_get2(app, app.scr_hensu, array2[idx] + chr, 1131 + chr);
			}
			return this.lv_base_data_get(app, idx, chr, (int)app.scr_hensu[738 + chr]) + (int)app.scr_hensu[array2[idx] + chr];
		}
	}

	/// <summary>
	/// Picks a treasure rank for the player's current cell. It returns -1 when the cell has no
	/// group and scr_flg[KEY_DIR_23] is not 1, or when the group's rank entry is -1. The table
	/// holds a (rank, count) pair per group, the count goes to emy_takara_num, and each count in
	/// this table is 1.
	/// </summary>
	private int haichi_kibako_idx(gameSystem.GameLib app)
	{
		int result = -1;
		sbyte[] array = new sbyte[]
		{
			-1,
			1,
			-1,
			1,
			0,
			1,
			0,
			1,
			0,
			1,
			1,
			1,
			1,
			1,
			1,
			1,
			2,
			1,
			2,
			1,
			2,
			1,
			3,
			1,
			4,
			1,
			5,
			1,
			5,
			1,
			5,
			1,
			5,
			1,
			5,
			1,
			5,
			1,
			5,
			1,
			-1,
			1,
			-1,
			1,
			0,
			1,
			0,
			1,
			0,
			1,
			0,
			1,
			1,
			1,
			1,
			1,
			1,
			1,
			1,
			1,
			2,
			1,
			2,
			1,
			3,
			1,
			3,
			1,
			3,
			1,
			3,
			1,
			4,
			1,
			4,
			1,
			4,
			1,
			4,
			1,
			4,
			1,
			5,
			1,
			5,
			1,
			5,
			1,
			2,
			1,
			3,
			1,
			-1,
			1,
			-1,
			1,
			-1,
			1,
			-1,
			1
		};
		// Converts the player's pixel position to a cell: x 100 with 16-pixel cells is column 6.
		int num = app.gchr_x[app.plyIdx] / (int)app.map_cel_size;
		int num2 = app.gchr_y[app.plyIdx] / (int)app.map_cel_size;
		int num3 = this.monster_group_get(app, num, num2);
		if (num3 >= 0 || app.scr_flg[gameSystem.KEY_DIR_23] == 1)
		{
			// num3 is a group from map_emy_data and must index inside the pair table; on the ship
			// a cell without one takes the sea group.
			if (num3 < 0)
			{
				num3 = this.sea_monster_group_get(app, num, num2);
			}
			sbyte num4 = array[num3 * 2];
			result = (int)num4;
			app.emy_takara_num = (int)array[num3 * 2 + 1];
			int num5 = (int)num4;
			// Starting from the table rank, each step keeps the rank when srnd(app) % 100 is below
			// 75, and otherwise drops it by one, stopping at 0. Group 12 starts at rank 4 and
			// stays there on the first draw three times in four; it reaches 0 only after four
			// drops in a row. A rank of -1 runs no steps and is returned as is.
			for (int i = 0; i < num5; i++)
			{
				if (this.srnd(app) % 100 < 75 || result == 0)
				{
					break;
				}
				result--;
			}
		}
		return result;
	}

	/// <summary>
	/// Rock version of the rank picker; it returns -1 under the same conditions as
	/// haichi_kibako_idx.
	/// </summary>
	private int haichi_iwa_idx(gameSystem.GameLib app)
	{
		int result = -1;
		sbyte[] array = new sbyte[]
		{
			-1,
			1,
			-1,
			1,
			0,
			1,
			0,
			1,
			0,
			1,
			1,
			1,
			1,
			1,
			1,
			1,
			2,
			1,
			2,
			1,
			2,
			1,
			3,
			1,
			4,
			1,
			5,
			1,
			5,
			1,
			5,
			1,
			5,
			1,
			5,
			1,
			5,
			1,
			5,
			1,
			-1,
			1,
			-1,
			1,
			0,
			1,
			0,
			1,
			0,
			1,
			0,
			1,
			1,
			1,
			1,
			1,
			1,
			1,
			1,
			1,
			2,
			1,
			2,
			1,
			3,
			1,
			3,
			1,
			3,
			1,
			3,
			1,
			4,
			1,
			4,
			1,
			4,
			1,
			4,
			1,
			4,
			1,
			5,
			1,
			5,
			1,
			5,
			1,
			2,
			1,
			3,
			1,
			-1,
			1,
			-1,
			1,
			-1,
			1,
			-1,
			1
		};
		int num = app.gchr_x[app.plyIdx] / (int)app.map_cel_size;
		int num2 = app.gchr_y[app.plyIdx] / (int)app.map_cel_size;
		int num3 = (int)app.map_emy_data[num][num2];
		if (num3 >= 0 || app.scr_flg[gameSystem.KEY_DIR_23] == 1)
		{
			// Same pairs and drop-off as the treasure version, but the group comes straight from
			// map_emy_data (on the ship, the sea group where it has none).
			if (num3 < 0)
			{
				num3 = this.sea_monster_group_get(app, num, num2);
			}
			sbyte num4 = array[num3 * 2];
			result = (int)num4;
			// The count goes to emy_iwa_num, so this call leaves the emy_takara_num written by the
			// treasure picker untouched.
			app.emy_iwa_num = (int)array[num3 * 2 + 1];
			int num5 = (int)num4;
			for (int i = 0; i < num5; i++)
			{
				if (this.srnd(app) % 100 < 75 || result == 0)
				{
					break;
				}
				result--;
			}
		}
		return result;
	}

	/// <summary>
	/// Returns 0 when the party's average level reaches the area's monster level scaled by the
	/// difficulty percent, otherwise 1. The average uses stored level + 1 over slots 269 to 274
	/// that hold a member index of 0 or above. A negative area, or one past map_monster_lv_tbl,
	/// also gives 1.
	/// </summary>
	private int monster_lv_chk(gameSystem.GameLib app, int area)
	{
		int result = 1;
		if (area >= 0)
		{
			int num = 0;
			int num2 = 0;
			for (int i = 0; i < 6; i++)
			{
				if (app.scr_hensu[269 + i] >= 0)
				{
					num += (int)app.scr_hensu[738 + (int)app.scr_hensu[269 + i]] + 1;
					num2++;
				}
			}
			// The average uses integer division: stored levels 2 and 4 give (3 + 5) / 2 = 4. Area
			// 1 at difficulty 2 needs 3 * 150 / 100 = 4, so the result is 0.
			num /= num2;
			if (area < this.map_monster_lv_tbl.Length && num >= (int)this.map_monster_lv_tbl[area] * this.slv_late[(int)app.scr_flg[140]] / 100)
			{
				result = 0;
			}
		}
		return result;
	}

	/// <summary>
	/// Returns twice the gap between the party's average level and the scaled area level, averaged
	/// as in monster_lv_chk. The result is negative when the party is below, and 0 for a negative
	/// or out-of-table area. With the numbers above at difficulty 0, the gap is 4 - 3 = 1, so the
	/// result is 2.
	/// </summary>
	private int monster_lv_chk_sub(gameSystem.GameLib app, int area)
	{
		int num = 0;
		if (area >= 0)
		{
			int num2 = 0;
			int num3 = 0;
			for (int i = 0; i < 6; i++)
			{
				if (app.scr_hensu[269 + i] >= 0)
				{
					num2 += (int)app.scr_hensu[738 + (int)app.scr_hensu[269 + i]] + 1;
					num3++;
				}
			}
			num2 /= num3;
			if (area < this.map_monster_lv_tbl.Length)
			{
				num = num2 - (int)this.map_monster_lv_tbl[area] * this.slv_late[(int)app.scr_flg[140]] / 100;
			}
		}
		return num * 2;
	}

	/// <summary>
	/// Every entry is KEY_DIR_31, so the result is KEY_DIR_31 - 1 for any scr_hensu[299] from 0 to
	/// 3; emx and emy are not used.
	/// </summary>
	private int sea_monster_group_get(gameSystem.GameLib app, int emx, int emy)
	{
		int[] array = new int[]
		{
			gameSystem.KEY_DIR_31,
			gameSystem.KEY_DIR_31,
			gameSystem.KEY_DIR_31,
			gameSystem.KEY_DIR_31
		};
		return array[(int)app.scr_hensu[299]] - 1;
	}

	/// <summary>
	/// map_emy_data is indexed x first, then y. The callers treat a negative value as a cell
	/// without a group.
	/// </summary>
	private int monster_group_get(gameSystem.GameLib app, int emx, int emy)
	{
		return (int)app.map_emy_data[emx][emy];
	}

	private int abs(int num)
	{
		if (num < 0)
		{
			num *= -1;
		}
		return num;
	}

	private float absf(float num)
	{
		if (num < 0f)
		{
			num *= -1f;
		}
		return num;
	}

	/// <summary>
	/// Fixed-point multiply with KEY_DIR_2 fraction bits. The product is formed in 64 bits, shifted
	/// right and narrowed to int, which drops any high bits that do not fit.
	/// </summary>
	private int fixmul(gameSystem.GameLib app, long x, long y)
	{
		return (int)(x * y >> gameSystem.KEY_DIR_2);
	}

	/// <summary>
	/// Fixed-point divide: the dividend is shifted left by KEY_DIR_2 before the 64-bit division, so
	/// the quotient keeps its fraction bits. A y of 0 throws DivideByZeroException.
	/// </summary>
	private int fixdiv(gameSystem.GameLib app, long x, long y)
	{
		return (int)((x << gameSystem.KEY_DIR_2) / y);
	}

	/// <summary>
	/// Bit 0 of flg centres the text on x; the other bits are ignored.
	/// </summary>
	private void j_drawString(gameSystem.GameLib app, string str, int x, int y, int flg)
	{
		if ((flg & 1) != 0)
		{
			this._drawStringWidthCenter(str, x, y);
			return;
		}
		this._drawStringWidth(str, x, y);
	}

	/// <summary>
	/// Draws one string with y offset by app.fonty. Bit 0 of type centres it. Bit 2 draws it twice,
	/// one pixel apart; bit 4 adds a huti_col outline at four one-pixel offsets; bit 8 adds a
	/// shadow_col copy at (+1, +1). The checks run in that order, so only the first set bit among
	/// 2, 4 and 8 applies. Outline and shadow restore shared_data.now_col before the main pass, and
	/// the bit-2 passes use whatever colour is current.
	/// </summary>
	public void drawString_sub(gameSystem.GameLib app, string str, int x, int y, int type)
	{
		int num = 0;
		if ((type & 1) != 0)
		{
			num |= 1;
		}
		if ((type & 2) != 0)
		{
			this.j_drawString(app, str, x, y + app.fonty, num);
			this.j_drawString(app, str, x + 1, y + app.fonty, num);
			return;
		}
		if ((type & 4) != 0)
		{
			this._setColor(app.huti_col);
			this.j_drawString(app, str, x - 1, y + app.fonty, num);
			this.j_drawString(app, str, x, y + app.fonty - 1, num);
			this.j_drawString(app, str, x + 1, y + app.fonty, num);
			this.j_drawString(app, str, x, y + app.fonty + 1, num);
			this.__setColor(app, this.shared_data.now_col);
			this.j_drawString(app, str, x, y + app.fonty, num);
			return;
		}
		if ((type & 8) != 0)
		{
			this._setColor(app.shadow_col);
			this.j_drawString(app, str, x + 1, y + 1 + app.fonty, num);
			this.__setColor(app, this.shared_data.now_col);
			this.j_drawString(app, str, x, y + app.fonty, num);
			return;
		}
		this.j_drawString(app, str, x, y + app.fonty, num);
	}

	/// <summary>
	/// Draws the string one character at a time, advancing x by ofx after each, which gives
	/// fixed-pitch text. The outline offsets here are two pixels instead of one.
	/// </summary>
	private void drawString_sub(gameSystem.GameLib app, string str, int x, int y, int type, int ofx)
	{
		int num = 0;
		if ((type & 1) != 0)
		{
			// Centring uses the fixed pitch: 5 characters at an ofx of 12 move x left by 30.
			x -= str.Length * ofx / 2;
		}
		for (int i = 0; i < str.Length; i++)
		{
			if ((type & 2) != 0)
			{
				this.j_drawString(app, str.Substring(i, 1), x, y + app.fonty, num);
				this.j_drawString(app, str.Substring(i, 1), x + 1, y + app.fonty, num);
			}
			else if ((type & 4) != 0)
			{
				this._setColor(app.huti_col);
				this.j_drawString(app, str.Substring(i, 1), x - 2, y + app.fonty, num);
				this.j_drawString(app, str.Substring(i, 1), x, y + app.fonty - 2, num);
				this.j_drawString(app, str.Substring(i, 1), x + 2, y + app.fonty, num);
				this.j_drawString(app, str.Substring(i, 1), x, y + app.fonty + 2, num);
				this.__setColor(app, this.shared_data.now_col);
				this.j_drawString(app, str.Substring(i, 1), x, y + app.fonty, num);
			}
			else if ((type & 8) != 0)
			{
				this._setColor(app.shadow_col);
				this.j_drawString(app, str.Substring(i, 1), x + 1, y + 1 + app.fonty, num);
				this.__setColor(app, this.shared_data.now_col);
				this.j_drawString(app, str.Substring(i, 1), x, y + app.fonty, num);
			}
			else
			{
				this.j_drawString(app, str.Substring(i, 1), x, y + app.fonty, num);
			}
			x += ofx;
		}
	}

	/// <summary>
	/// Same tile lookup as id_drawImageNum, but written through drawAtPointMapBuff_Write.
	/// </summary>
	private void drawImageNum(gameSystem.GameLib app, int idx, int x, int y)
	{
		if (idx >= gameSystem.SYS_KEY_BUTTON_ON)
		{
			return;
		}
		int num = idx % app.map_cel_line_x * (int)app.map_cel_size;
		int num2 = idx / app.map_cel_line_x * (int)app.map_cel_size;
		this.drawAtPointMapBuff_Write(this.shared_data.map_write_texture, x, y, num, num2, (int)app.map_cel_size, (int)app.map_cel_size, 1);
	}

	private void _drawImageNum(gameSystem.GameLib app, int idx, int x, int y)
	{
		this.java__drawImageNum(idx, x, y);
	}

	/// <summary>
	/// fillCircle and drawCircle draw an ellipse as a rounded rectangle whose corner arcs span the
	/// whole box. A centre of (50, 50) with rx 10 and ry 5 gives the box (40, 45, 20, 10).
	/// </summary>
	private void fillCircle(gameSystem.GameLib app, int x, int y, int rx, int ry)
	{
		this.fillRoundRect(x - rx, y - ry, rx * 2, ry * 2, rx * 2, ry * 2);
	}

	private void drawCircle(gameSystem.GameLib app, int x, int y, int rx, int ry)
	{
		this.drawRoundRect(x - rx, y - ry, rx * 2, ry * 2, rx * 2, ry * 2);
	}

	/// <summary>
	/// Fills a vertical gradient from col at the top toward col2 in bands. Each colour is split
	/// into three 8-bit channels: the top one by a KEY_DIR_2 shift, then &gt;&gt; 8 and the low
	/// byte. Each band takes the channel values at its row offset over a span of sy - 1, and the
	/// result is packed back the same way.
	/// </summary>
	private void fillRectGradationY(gameSystem.GameLib app, int x1, int y1, int sx, int sy, int col, int col2, int dankai)
	{
		int num = col >> gameSystem.KEY_DIR_2 & 255;
		int num2 = col >> 8 & 255;
		int num3 = col & 255;
		int num4 = col2 >> gameSystem.KEY_DIR_2 & 255;
		int num5 = col2 >> 8 & 255;
		int num6 = col2 & 255;
		int num7 = y1 + sy;
		// Band height is sy / dankai, at least 1: sy 100 and dankai 10 give 10-pixel bands, the
		// last at offset 90. A one-row rectangle has no colour span (sy - 1) and draws nothing.
		int num8 = sy / dankai;
		if (num8 < 1)
		{
			num8 = 1;
		}
		int num9 = 0;
		// Only whole bands are drawn: sy 100 and dankai 3 give 33-row bands at offsets 0, 33 and
		// 66, so row 99 is not filled.
		while (y1 <= num7 - num8 && sy > 1)
		{
			// The colour is sampled at the band's first row, so the last band in the 100-row,
			// 10-band case is 90/99 of the way to col2.
			int num10 = num + (num4 - num) * num9 / (sy - 1);
			int num11 = num2 + (num5 - num2) * num9 / (sy - 1);
			int num12 = num3 + (num6 - num3) * num9 / (sy - 1);
			this.__setColor(app, (num10 << gameSystem.KEY_DIR_2) + (num11 << 8) + num12);
			this._fillRect(x1, y1, sx, num8);
			num9 += num8;
			y1 += num8;
		}
	}

	/// <summary>
	/// Chooses the polygon blend flag from shared_data.alpha_mode: 0 gives 1, 1 gives 2, and any
	/// other value gives 3. fillRectHalfAng and fillTriangleHalf use the same mapping.
	/// </summary>
	private void fillRectHalf(gameSystem.GameLib app, int x, int y, int z, int wh, int ht, int color)
	{
		if (this.shared_data.alpha_mode == 0)
		{
			this.fillRectPoly(x, y, z, wh, ht, color, 1);
			return;
		}
		if (this.shared_data.alpha_mode == 1)
		{
			this.fillRectPoly(x, y, z, wh, ht, color, 2);
			return;
		}
		this.fillRectPoly(x, y, z, wh, ht, color, 3);
	}

	private void fillRectHalfAng(gameSystem.GameLib app, int x, int y, int z, int wh, int ht, int color, int ang)
	{
		if (this.shared_data.alpha_mode == 0)
		{
			this.fillRectPolyAng(x, y, z, wh, ht, color, 1, ang);
			return;
		}
		if (this.shared_data.alpha_mode == 1)
		{
			this.fillRectPolyAng(x, y, z, wh, ht, color, 2, ang);
			return;
		}
		this.fillRectPolyAng(x, y, z, wh, ht, color, 3, ang);
	}

	/// <summary>
	/// Wraps the single colour into a one-entry colour table for drawPoly_col.
	/// </summary>
	private void fillRectPoly(int x, int y, int z, int wh, int ht, int color, int flg)
	{
		int[] color_tbl = new int[]
		{
			color
		};
		this.drawPoly_col(x, y, wh, ht, 0, color_tbl, color_tbl.Length, flg);
	}

	private void fillTriangleHalf(gameSystem.GameLib app, int x1, int y1, int x2, int y2, int x3, int y3, int z, int color)
	{
		if (this.shared_data.alpha_mode == 0)
		{
			this.fillTrianglePoly(x1, y1, x2, y2, x3, y3, z, color, 1);
			return;
		}
		if (this.shared_data.alpha_mode == 1)
		{
			this.fillTrianglePoly(x1, y1, x2, y2, x3, y3, z, color, 2);
			return;
		}
		this.fillTrianglePoly(x1, y1, x2, y2, x3, y3, z, color, 3);
	}

	/// <summary>
	/// Packs the three corners as x, y pairs, and the colour as a one-entry table, for
	/// drawTriangle_col.
	/// </summary>
	private void fillTrianglePoly(int x1, int y1, int x2, int y2, int x3, int y3, int z, int color, int flg)
	{
		int[] color_tbl = new int[]
		{
			color
		};
		int[] pos_tbl = new int[]
		{
			x1,
			y1,
			x2,
			y2,
			x3,
			y3
		};
		this.drawTriangle_col(pos_tbl, pos_tbl.Length, 0, color_tbl, color_tbl.Length, flg);
	}

	/// <summary>
	/// Looks up the texture holding image img_idx in app.all_idx and draws the image from that
	/// texture.
	/// </summary>
	private void drawTex3D(gameSystem.GameLib app, int img_idx, int x, int y, int z, int alpha_flg, int size)
	{
		this.drawTex3D_img(app, (int)app.all_idx[img_idx], img_idx, x, y, z, alpha_flg, size);
	}

	private void drawTex3D_img(gameSystem.GameLib app, int tex_idx, int img_idx, int x, int y, int z, int alpha_flg, int size)
	{
		this.drawTex3D_img_sub(app, tex_idx, img_idx, x, y, z, alpha_flg, size, 0, 0, 0, 0);
	}

	/// <summary>
	/// Draws only when tex_idx is 0 or above and that texture is loaded. all_ptn holds four values
	/// per image (source x, y, width, height), each read as unsigned 16 bits. drawTex_base receives
	/// that rectangle with the caller's x, y, z, alpha_flg and size percent, and i3d_flush follows.
	/// </summary>
	private void drawTex3D_img_sub(gameSystem.GameLib app, int tex_idx, int img_idx, int x, int y, int z, int alpha_flg, int size, int cx, int cy, int cw, int ch)
	{
		int num = img_idx * 4;
		int num2 = (int)app.all_ptn[num + 2] & 65535;
		int num3 = (int)app.all_ptn[num + 3] & 65535;
		int num4 = num2 * size / 100;
		int num5 = num3 * size / 100;
		if (tex_idx >= 0 && app.texture_load_flg[tex_idx])
		{
			int num6 = x;
			int num7 = y;
			if (app.trans_mode == 1 || app.trans_mode == 3 || app.trans_mode == 5 || app.trans_mode == 7)
			{
				num2 = num4;
				num4 = num5;
				num5 = num2;
			}
			if (x < 0)
			{
				num4 += x;
				x = 0;
			}
			if (y < 0)
			{
				num5 += y;
				y = 0;
			}
			this.drawTex_base(app, tex_idx, num6, num7, z, alpha_flg, (int)app.all_ptn[num] & 65535, (int)app.all_ptn[num + 1] & 65535, (int)app.all_ptn[num + 2] & 65535, (int)app.all_ptn[num + 3] & 65535, size);
			this.i3d_flush(app);
		}
	}

	/// <summary>
	/// Draws a whole loaded texture at its _tex_size, scaled by app.draw_tex_scale. A nonzero
	/// center_flg puts the texture's centre at (x, y). A clip_flg of 2 skips i3d_flush, leaving the
	/// flush to a later call.
	/// </summary>
	private void drawTex(gameSystem.GameLib app, int tex_idx, int x, int y, int alpha_flg, int center_flg, int clip_flg)
	{
		if (tex_idx >= 0 && app.texture_load_flg[tex_idx])
		{
			int num = app._tex_size[tex_idx][0];
			int num2 = app._tex_size[tex_idx][1];
			if (center_flg != 0)
			{
				x -= num / 2;
				y -= num2 / 2;
			}
			this.drawTex_base(app, tex_idx, x, y, 0, alpha_flg, 0, 0, num, num2, app.draw_tex_scale);
			if (clip_flg != 2)
			{
				this.i3d_flush(app);
			}
		}
	}

	/// <summary>
	/// cut_tbl holds the source x, y, width and height. Centring uses the cut size, the scale is
	/// fixed at 100, and the flush always runs.
	/// </summary>
	private void drawTex_cut(gameSystem.GameLib app, int tex_idx, int x, int y, int alpha_flg, int center_flg, int clip_flg, int[] cut_tbl)
	{
		if (tex_idx >= 0 && app.texture_load_flg[tex_idx])
		{
			if (center_flg != 0)
			{
				x -= cut_tbl[2] / 2;
				y -= cut_tbl[3] / 2;
			}
			this.drawTex_base(app, tex_idx, x, y, 0, alpha_flg, cut_tbl[0], cut_tbl[1], cut_tbl[2], cut_tbl[3], 100);
			this.i3d_flush(app);
		}
	}

	private void drawTex_base(gameSystem.GameLib app, int tex_idx, int x, int y, int z, int alpha_flg, int cut_x, int cut_y, int cut_wh, int cut_ht, int size)
	{
	}
}
