public partial class gameSystem
{
	// monster sheets of each map: (image, put data, palette) triples ending in -1
	short[][] map_mon_png_tbl = {
		new short[] { -1 },
		new short[] { -1 },
		new short[] { -1 },
		new short[] { -1 }
	};
	// battle groups (monster_group_tbl rows) of each encounter area (map_emy_data value)
	short[][] map_monster_group_tbl = {
		new short[] { 0 },
		new short[] { 1 }
	};
	// floors of each place (map_name_floor_chk): none
	short[][] map_floor_tbl = { new short[] { 0 }, new short[] { 0 }, new short[] { 0 } };
	sbyte[][] encount_hosuu_tbl;
	// world map (low part, high part, encounter step bonus) ranges; none here
	short[,] world_ptn_enc_tbl = new short[0, 3];

	// first item number of each kind: tools, weapons, armour, accessories, valuables, end
	short[] item_base_tbl = { 0, 100, 200, 300, 400, 481 };

	static int all_kaifuku_chk;
	static int last_encount_idx;

	private static readonly string[] quest_map_str = new string[] {
		"幻影城跡",
		"ブラウディス",
		"グリモワールヴィレッジ",
		"ディアブロ城",
		"ペイパーロ城",
		"記録の洞窟",
		"ピケットライン",
		"カワノワン",
		"地下迷宮",
		"名もなき海岸",
		"シャークアイ砦",
		"講演会",
		"異次元世界",
		"アスワン洞",
		"東西の荒野",
		"つゆみ川",
		"異次元の回廊",
		"来てはいけない場所",
		"ラーメン屋",
		"ザルカバードの街",
		"ルイ城",
		"聖結晶内部",
		"アクセスポイント",
		"カチード地下宮殿",
		"エスバルタ城",
		"リリム城",
		"アヌビス城",
		"ヴァーリマップ",
		"竜人族の地",
		"ドレック火山",
		"つるぎ島",
		"英雄の丘",
		"ゲーム屋メシューロス",
		"リーミア湖",
		"スミス城",
		"イーバスエキト城",
		"黒い神殿",
		"ビアグラン渓谷",
		"ドラバド塔",
		"ベルダムの子供たち",
		"神竜の大樹",
		"アデス連峰",
		"魔王リオネアの着た服",
		"トプール寺院",
		"トムラン図書館",
		"トリアコチ寺院",
		"魔王城ゼアノス",
		"魔王城回廊",
		"波紋の小塔",
		"東舘",
		"ケモノ城"
	};

	private static readonly string[] e_quest_map_str = new string[] {
		"The Phantom City",
		"Braudis",
		"Grimoire Village",
		"Diablo Castle",
		"Penpero Castle",
		"Cave of Records",
		"Picket Line",
		"Kawanowan",
		"Dungeon",
		"The Nameless Coast",
		"Sharkeye Fort",
		"Lecture Hall",
		"The Alternate World",
		"Aswan Cave",
		"The East-West Wastelands",
		"Tuyumi River",
		"The Alternate Wasteland Corridor",
		"You Don't Belong Here",
		"Ramen Shop",
		"Zarcarbard",
		"The Castle of Luis",
		"The Holy Crystal, Interior",
		"Access Point",
		"Qachite Underground Palace",
		"The Castle of Es-balta",
		"The Castle of Lili",
		"The Castle of Anubis",
		"The Valley of Vari",
		"The Domain of the Dragonfolk",
		"Drakovolk Volcano",
		"Sword Island",
		"Hero's Hill",
		"Game Store Mesuroth",
		"Lake Libiya",
		"The Castle of Smith",
		"The Castle of Ehvass-Acto",
		"The Black Shrine",
		"Aguilan Dale",
		"Tower of Dragonsbane",
		"Children of the Verdammen",
		"The Great Tree of the Divine Dragon",
		"The Ades Mountains",
		"Clothes Rio-Nea Put On",
		"The Temple of Toprl",
		"The Thomlan Library",
		"The Tyariqoqii Temple",
		"The Dark Castle of Zeanos",
		"The Dark Corridor of Zeanos",
		"Tower of Ripples",
		"Eastern Mansion",
		"The Strange Prison"
	};

	/// <summary>
	/// Sets two step countdowns: scr_hensu[1106] counts down to the next possible battle, and
	/// scr_hensu[1092] counts down to the next reroll of both. There are three sets of bases: world
	/// map with scr_flg[KEY_DIR_23] not 1, world map with it set to 1, and a positive
	/// scr_hensu[299], which selects a row of encount_hosuu_tbl. Each set is stretched by the
	/// monster level found under the player.
	/// </summary>
	void encounter_init(GameLib app)
	{
		int encount_rnd;
		int encount_rate_rnd;
		int encount_rate_rnd2;
		int rnd;

		int skill_ply_val = 0;

		// encounter_init_flg is cleared on every call.
		app.encounter_init_flg = 0;

		// encounter_chk raises enco_chk_flg on each step it checks, and a new roll lowers it
		// again.
		if (app.enco_chk_flg == 1)
		{
			app.enco_chk_flg = 0;
		}

		// A value of zero or less in scr_hensu[299] means no encount_hosuu_tbl row applies, so
		// fixed bases are used.
		if (app.scr_hensu[299] <= 0)
		{
			if (app.scr_flg[KEY_DIR_23] != 1)
			{
				encount_rnd = KEY_DIR_11 + (KEY_DIR_11 * skill_ply_val / 100);
				encount_rate_rnd = KEY_DIR_5 + (KEY_DIR_5 * skill_ply_val / 100);
				encount_rate_rnd2 = KEY_DIR_1;

				// The tile under the player picks a monster group, and monster_lv_chk_sub turns it
				// into a level value; zero or less leaves the bases unscaled.
				int tbl_idx = monster_lv_chk_sub(app, monster_group_get(app, app.gchr_x[app.plyIdx] / app.map_cel_size,
					app.gchr_y[app.plyIdx] / app.map_cel_size));

				if (tbl_idx > 0)
				{
					// The level is capped at 10, so the stretch is at most 100%. Level 3 gives
					// -30, which is negated to 30 below; a base of 20 then becomes 20 * 130 / 100
					// = 26 steps.
					if (tbl_idx > 10) tbl_idx = 10;
					skill_ply_val = -(tbl_idx * 10);
				}

				if (skill_ply_val > 100) skill_ply_val = 100;

				if (skill_ply_val != 9999)
				{
					if (skill_ply_val > 0)
					{
						encount_rnd = encount_rnd * (100 - skill_ply_val) / 100;
						encount_rate_rnd = encount_rate_rnd * (100 - skill_ply_val) / 100;
						encount_rate_rnd2 = encount_rate_rnd2 * (100 - skill_ply_val) / 100;
					}
					else if (skill_ply_val < 0)
					{
						skill_ply_val *= -1;

						encount_rnd = encount_rnd * (100 + skill_ply_val) / 100;
						encount_rate_rnd = encount_rate_rnd * (100 + skill_ply_val) / 100;
						encount_rate_rnd2 = encount_rate_rnd2 * (100 + skill_ply_val) / 100;
					}

					// encount_rate_rnd2 is the modulus of the next line, and % by zero throws, so
					// it is kept at 1 or more.
					if (encount_rate_rnd2 == 0) encount_rate_rnd2 = 1;
				}

				// The reroll distance is the base plus srnd() % encount_rate_rnd2 of jitter.
				app.scr_hensu[1092] = (short)(encount_rnd + (srnd(app) % encount_rate_rnd2));
				// The battle distance falls between encount_rate_rnd and the reroll distance, so a
				// battle comes before the reroll. The % needs scr_hensu[1092] to differ from
				// encount_rate_rnd.
				rnd = (srnd(app) % (app.scr_hensu[1092] - encount_rate_rnd)) + encount_rate_rnd;
				// Both counts are multiplied by cel_move_cnt here, and the end of the method
				// divides it back out.
				app.scr_hensu[1106] = (short)(rnd * cel_move_cnt);
				app.scr_hensu[1092] *= cel_move_cnt;
			}
			else
			{
				// Same roll with a second set of bases. It is used when scr_flg[KEY_DIR_23] is 1,
				// which is also the value that blocks no-group step counting in encounter_chk.
				encount_rnd = KEY_DIR_ANA_ALL + (KEY_DIR_ANA_ALL * skill_ply_val / 100);
				encount_rate_rnd = KEY_DIR_6 + (KEY_DIR_6 * skill_ply_val / 100);
				encount_rate_rnd2 = KEY_DIR_7;

				int tbl_idx = monster_lv_chk_sub(app, monster_group_get(app, app.gchr_x[app.plyIdx] / app.map_cel_size,
					app.gchr_y[app.plyIdx] / app.map_cel_size));

				if (tbl_idx > 0)
				{
					if (tbl_idx > 10) tbl_idx = 10;
					skill_ply_val = -(tbl_idx * 10);
				}

				if (skill_ply_val > 100) skill_ply_val = 100;

				if (skill_ply_val != 9999)
				{
					if (skill_ply_val > 0)
					{
						encount_rnd = encount_rnd * (100 - skill_ply_val) / 100;
						encount_rate_rnd = encount_rate_rnd * (100 - skill_ply_val) / 100;
						encount_rate_rnd2 = encount_rate_rnd2 * (100 - skill_ply_val) / 100;
					}
					else if (skill_ply_val < 0)
					{
						skill_ply_val *= -1;

						encount_rnd = encount_rnd * (100 + skill_ply_val) / 100;
						encount_rate_rnd = encount_rate_rnd * (100 + skill_ply_val) / 100;
						encount_rate_rnd2 = encount_rate_rnd2 * (100 + skill_ply_val) / 100;
					}

					if (encount_rate_rnd2 == 0) encount_rate_rnd2 = 1;
				}

				app.scr_hensu[1092] = (short)(encount_rnd + (srnd(app) % encount_rate_rnd2));
				// A zero reroll distance is raised to 1 before it takes part in the % of the next
				// roll.
				if (app.scr_hensu[1092] == 0) app.scr_hensu[1092] = 1;

				rnd = (srnd(app) % (app.scr_hensu[1092] - encount_rate_rnd)) + encount_rate_rnd;
				app.scr_hensu[1106] = (short)(rnd * cel_move_cnt);
				app.scr_hensu[1092] *= cel_move_cnt;
			}
		}
		else
		{
			// Column 0 of the row gives the reroll base and column 1 gives the lower bound of the
			// battle distance. Both are read as signed bytes.
			encount_rnd = (encount_hosuu_tbl[app.scr_hensu[299]][0]) + ((encount_hosuu_tbl[app.scr_hensu[299]][0]) * skill_ply_val / 100);
			encount_rate_rnd = (encount_hosuu_tbl[app.scr_hensu[299]][1]) + ((encount_hosuu_tbl[app.scr_hensu[299]][1]) * skill_ply_val / 100);
			encount_rate_rnd2 = KEY_DIR_5;

			int tbl_idx = monster_lv_chk_sub(app, monster_group_get(app, app.gchr_x[app.plyIdx] / app.map_cel_size,
				app.gchr_y[app.plyIdx] / app.map_cel_size));

			if (tbl_idx > 0)
			{
				if (tbl_idx > 10) tbl_idx = 10;
				skill_ply_val = -(tbl_idx * 10);
			}

			if (skill_ply_val > 100) skill_ply_val = 100;

			if (skill_ply_val != 9999)
			{
				if (skill_ply_val > 0)
				{
					encount_rnd = encount_rnd * (100 - skill_ply_val) / 100;
					encount_rate_rnd = encount_rate_rnd * (100 - skill_ply_val) / 100;
					encount_rate_rnd2 = encount_rate_rnd2 * (100 - skill_ply_val) / 100;
				}
				else if (skill_ply_val < 0)
				{
					skill_ply_val *= -1;

					encount_rnd = encount_rnd * (100 + skill_ply_val) / 100;
					encount_rate_rnd = encount_rate_rnd * (100 + skill_ply_val) / 100;
					encount_rate_rnd2 = encount_rate_rnd2 * (100 + skill_ply_val) / 100;
				}

				if (encount_rate_rnd2 == 0) encount_rate_rnd2 = 1;
			}

			app.scr_hensu[1092] = (short)(encount_rnd + (srnd(app) % encount_rate_rnd2));
			if (app.scr_hensu[1092] == 0) app.scr_hensu[1092] = 1;

			rnd = (srnd(app) % (app.scr_hensu[1092] - encount_rate_rnd)) + encount_rate_rnd;
			app.scr_hensu[1106] = (short)(rnd * cel_move_cnt);
			app.scr_hensu[1092] *= cel_move_cnt;
		}

		// The multiply by cel_move_cnt is exact, so the divide restores the step counts. The ×8
		// then matches encounter_chk, which subtracts counter_value (8 by default) per sub-step. A
		// roll of 12 gives scr_hensu[1106] = 96.
		app.scr_hensu[1106] /= cel_move_cnt;
		app.scr_hensu[1092] /= cel_move_cnt;
		app.scr_hensu[1106] *= 8;
		app.scr_hensu[1092] *= 8;
		// scr_hensu[310] holds grace steps that encounter_chk uses up before any countdown.
		// Clearing it lets the new countdowns start on the next step.
		app.scr_hensu[310] = 0;
	}

	/// <summary>
	/// Runs once for each tile the player reaches. The step weight is 8, adjusted by the world tile
	/// range and by sys_save[KEY_SENSOR_INIT]. The method then counts steps on tiles with no group,
	/// or uses up grace steps, or runs the countdowns set by encounter_init. When scr_hensu[1106]
	/// is spent, it stores a battle group in scr_hensu[317] and starts the transition. Last it
	/// credits the steps taken to the shared counters.
	/// </summary>
	void encounter_chk(GameLib app)
	{
		int rnd, i;
		int skill_read_old = 0;
		int base_val = 0;

		int wx;
		int wy;

		int ptn;

		int ret = 0;

		int emy_flg = 0;

		int wayFlg = 0;
		// stop_sdim_flg is 1 only when scr_flg[KEY_DIR_23] is 1; it blocks the no-group step count
		// below.
		int stop_sdim_flg = app.scr_flg[KEY_DIR_23] != 1 ? 0 : 1;
		int moveFlg = 0;
		int moveCnt;
		int moveCnt2;
		// moveCnt3 is the number of steps credited at the end. It stays 1 unless one of the
		// counting loops changes it.
		int moveCnt3 = 1;
		// The per-sub-step weight is 8, matching the ×8 scale used in encounter_init.
		int counter_value = 8;

		if (app.scr_hensu[3] != 0)
			return;

		// Only positions on the USER_KEY_BUTTON_MAX grid are checked, so steps in between change
		// nothing.
		if (((app.gchr_x[app.plyIdx] % USER_KEY_BUTTON_MAX) != 0) ||
			((app.gchr_y[app.plyIdx] % USER_KEY_BUTTON_MAX) != 0))
			return;

		// The first world_ptn_enc_tbl row whose range holds the low 16 bits of the tile pattern
		// adds its column 2 to the weight. With the zero-row table declared above, nothing is
		// added.
		if (app.scr_hensu[299] <= 0)
		{
			wx = app.gchr_x[app.plyIdx] / USER_KEY_BUTTON_MAX;
			wy = app.gchr_y[app.plyIdx] / USER_KEY_BUTTON_MAX;
			ptn = app.map_data_put[wx][wy] & 0xffff;

			for (i = 0; i < world_ptn_enc_tbl.GetLength(0); i++)
			{
				if (ptn >= world_ptn_enc_tbl[i, 0] && ptn <= world_ptn_enc_tbl[i, 1])
				{
					counter_value += world_ptn_enc_tbl[i, 2];
					break;
				}
			}
		}

		i = 0;

		// Mode 1 halves the weight, with a minimum of 1; mode 3 doubles it. A weight of 8 becomes
		// 4 or 16.
		if (app.sys_save[KEY_SENSOR_INIT] == 1)
		{
			counter_value /= 2;

			if (counter_value == 0) counter_value = 1;
		}
		else if (app.sys_save[KEY_SENSOR_INIT] == 3)
		{
			counter_value *= 2;
		}

		// A nonzero result from encount_off_chk blocks the whole check below.
		base_val = encount_off_chk(app);

		if (skill_read_old == 9999)
		{
			skill_read_old = 1;
		}
		else
		{
			skill_read_old = 0;
		}

		// The check runs only with no message waiting, no character moving, encounters enabled for
		// the map, and scr_flg[KEY_DIR_23] not 2 or 5.
		if (base_val == 0 && app.scr_msg_wait == 0 && app.chr_mov_flg == 0 &&
			app.map_emy_flg != 0 && app.scr_flg[KEY_DIR_23] != 2 && app.scr_flg[KEY_DIR_23] != 5 && skill_read_old == 0)
		{

			// moveFlg is raised only when both x and y changed since the last stored position,
			// that is after a diagonal move.
			if (app.ply_old_x != app.gchr_x[app.plyIdx] && app.ply_old_y != app.gchr_y[app.plyIdx])
			{
				moveFlg = 1;
			}

			app.enco_chk_flg = 1;

			// A non-negative index means gctrl_chr_idx_search (mode 4) found another character at
			// the player's spot. Then emy_flg is 1 and all counting below is skipped.
			i = gctrl_chr_idx_search(app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], 4);

			if (i >= 0)
			{

				emy_flg = 1;
			}

			if (emy_flg == 0)
			{

				i = app.gchr_x[app.plyIdx] / app.map_cel_size;

				int q = app.gchr_y[app.plyIdx] / app.map_cel_size;

				// On a tile with no monster group, steps are added to scr_flg[KEY_DIR_14] instead
				// of the countdowns.
				if ((monster_group_get(app, i, q) < 0) && (stop_sdim_flg == 0))
				{
					emy_flg = 2;
					rnd = 1;

					if (moveFlg != 0)
					{
						// A distance is turned into sub-steps of USER_KEY_BUTTON_MAX /
						// cel_move_cnt, taking the absolute value and raising 0 to 1. If
						// cel_move_cnt is 4 and a diagonal move covered one tile each way, rnd = 4
						// + 4 = 8.
						moveCnt = (app.gchr_x[app.plyIdx] - app.ply_old_x) / (USER_KEY_BUTTON_MAX / cel_move_cnt);

						if (moveCnt < 0)
						{
							moveCnt *= -1;
						}
						else if (moveCnt == 0)
						{
							moveCnt = 1;
						}

						moveCnt2 = (app.gchr_y[app.plyIdx] - app.ply_old_y) / (USER_KEY_BUTTON_MAX / cel_move_cnt);

						if (moveCnt2 < 0)
						{
							moveCnt2 *= -1;
						}
						else if (moveCnt2 == 0)
						{
							moveCnt2 = 1;
						}

						rnd = moveCnt + moveCnt2;
					}

					// The counter moves only when it is below KEY_DIR_2 on entry. Then all rnd
					// steps are added at once, and moveCnt3 ends equal to rnd.
					if (app.scr_flg[KEY_DIR_14] < KEY_DIR_2)
					{
						moveCnt3 = 0;

						for (i = 0; i < rnd; i++)
						{
							app.scr_flg[KEY_DIR_14]++;
							moveCnt3++;
						}
					}
					else
					{
						moveCnt3 = rnd;
					}
				}

				if (emy_flg == 0)
				{
					// Entering a tile with a group clears the no-group step counter.
					app.scr_flg[KEY_DIR_14] = 0;

					// Equipment effect 76 zeroes all three counters. The loop below then finds
					// scr_hensu[1106] at 0 and picks a group on this same step.
					if (soubi_kouka_chk(app, -1, 76) != 0)
					{
						app.scr_hensu[310] = 0;
						app.scr_hensu[1106] = 0;
						app.scr_hensu[1092] = 0;
					}

					// Grace steps are used up first: one per check, or two after a diagonal move.
					// The countdowns wait until scr_hensu[310] reaches 0.
					if (app.scr_hensu[310] > 0)
					{
						app.scr_hensu[310]--;

						if (moveFlg != 0)
						{
							if (app.scr_hensu[310] > 0) app.scr_hensu[310]--;
						}
					}
					else if (app.debBtlFlg == 0)
					{
						i = 0;

						int wz = 0;

						rnd = 1;

						if (moveFlg != 0)
						{
							moveCnt = (app.gchr_x[app.plyIdx] - app.ply_old_x) / (USER_KEY_BUTTON_MAX / cel_move_cnt);

							if (moveCnt < 0)
							{
								moveCnt *= -1;
							}
							else if (moveCnt == 0)
							{
								moveCnt = 1;
							}

							moveCnt2 = (app.gchr_y[app.plyIdx] - app.ply_old_y) / (USER_KEY_BUTTON_MAX / cel_move_cnt);

							if (moveCnt2 < 0)
							{
								moveCnt2 *= -1;
							}
							else if (moveCnt2 == 0)
							{
								moveCnt2 = 1;
							}

							rnd = moveCnt + moveCnt2;
						}

						moveCnt3 = 0;

						// Each sub-step subtracts counter_value from scr_hensu[1106], stopping at
						// 0. The sub-step that finds it already at 0 sets wz and marks it -1
						// (spent). For example, 16 goes to 8, then 0, and the third sub-step
						// triggers.
						for (i = 0; i < rnd; i++)
						{
							moveCnt3++;

							if (app.scr_hensu[1106] == 0)
							{
								wz = 1;
							}

							if (app.scr_hensu[1106] >= 0)
							{
								if (app.scr_hensu[1106] == 0)
								{
									app.scr_hensu[1106] = -1;
								}
								else
								{
									app.scr_hensu[1106] -= (short)counter_value;

									if (app.scr_hensu[1106] < 0) app.scr_hensu[1106] = 0;
								}
							}

							// The reroll distance drops on every sub-step. At zero or below,
							// encounter_init rolls new counts, and the break also stops moveCnt3.
							app.scr_hensu[1092] -= (short)counter_value;

							if (app.scr_hensu[1092] <= 0)
							{
								encounter_init(app);
								break;
							}
						}

						// Here wz holds the tile row. scr_hensu[317] stays -1 (no battle) unless
						// the tile has a group.
						if (wz != 0)
						{

							i = app.gchr_x[app.plyIdx] / app.map_cel_size;

							wz = app.gchr_y[app.plyIdx] / app.map_cel_size;

							app.scr_hensu[317] = -1;

							if (monster_group_get(app, i, wz) >= 0)
							{
								app.scr_hensu[1107] = 0;

								rnd = monster_group_get(app, i, wz);

								// A column of the group's row is drawn at random. If it matches
								// last_encount_idx, it is drawn once more, so a repeat is less
								// likely but not ruled out.
								wayFlg = srnd(app) % map_monster_group_tbl[rnd].Length;

								if (last_encount_idx == wayFlg)
								{
									wayFlg = srnd(app) % map_monster_group_tbl[rnd].Length;
								}

								last_encount_idx = wayFlg;

								app.scr_hensu[317] = map_monster_group_tbl[rnd][wayFlg];
							}

							// While scr_hensu[1094] is nonzero, the group found here is dropped
							// and no battle starts.
							if (app.scr_hensu[1094] != 0)
							{
								app.scr_hensu[317] = -1;
							}

							// Starting a battle sets ret to 1. That stops the scr_hensu[1094]
							// countdown below on this step.
							if (app.scr_hensu[317] >= 0)
							{
								efe_set(app, KEY_DIR_8, KEY_DIR_SC_UP, 0, 0, 0);

								app.map_effect_mode = 1;

								snd_req_sub(app, KEY_DIR_15, 1);

								ret = 1;

								ply_next_pos_init(app);

								// Each test ends in a percentage roll of srnd() % 100 below
								// KEY_DIR_ANA_ALL; the first test that passes replaces the group
								// with 101, 102 or 103. The && tests stop early, so a roll is made
								// only when its flags match.
								if (app.scr_flg[494] == 1 && app.scr_hensu[299] == KEY_DIR_16 && (srnd(app) % 100) < KEY_DIR_ANA_ALL)
								{
									app.scr_hensu[317] = 101;
								}
								else if (app.scr_hensu[209] == KEY_DIR_6 && app.scr_hensu[299] == KEY_DIR_10
									&& (srnd(app) % 100) < KEY_DIR_ANA_ALL)
								{
									app.scr_hensu[317] = 102;
								}
								else if (app.scr_flg[487] == 1 && app.scr_hensu[299] == 0
									&& app.scr_flg[KEY_DIR_23] == 1 && (srnd(app) % 100) < KEY_DIR_ANA_ALL)
								{
									app.scr_hensu[317] = 103;
								}
							}
						}
					}
				}
			}
		}

		// Update_Counter adds the moveCnt3 steps to counter 1097 whenever no message or movement
		// is pending, even when the checks above were skipped.
		if (app.scr_msg_wait == 0 && app.chr_mov_flg == 0)
		{
			Update_Counter(app, 1097, moveCnt3);

			// scr_hensu[1094] counts down the steps left with encounters off. When it runs out, a
			// message is picked by encount_off_mode, both values are reset, and encounter_init
			// rolls fresh counts.
			if (app.scr_hensu[1094] > 0 && ret == 0)
			{
				app.scr_hensu[1094] -= (short)moveCnt3;

				if (app.scr_hensu[1094] <= 0)
				{
					if (app.encount_off_mode == 0)
					{
						set_eat_data(app, 0, KEY_DIR_MENU);
					}
					else
					{
						set_eat_data(app, 1, KEY_DIR_13);
					}

					app.scr_hensu[1094] = 0;
					app.encount_off_mode = 0;
					encounter_init(app);
				}
			}

			// Slots scr_hensu[269..274] hold indexes r, and a negative r means an empty slot.
			// While scr_flg[KEY_DIR_23] is 0 and all_chr_soubi_chk(344, 0) holds, each value at
			// 746 + 2r is lowered by 1 per check but not below 1. This happens only while
			// scr_hensu[738 + r] + 1 is below 99.
			for (i = 0; i < 6; i++)
			{
				int r = app.scr_hensu[269 + i];

				if (r >= 0 && app.scr_flg[KEY_DIR_23] == 0 && all_chr_soubi_chk(app, 344, 0) != 0)
				{
					if ((app.scr_hensu[738 + r] + 1) < 99)
					{
						sint_add(app, app.scr_hensu, 746 + (r << 1), -1);

						if (sint_get(app, app.scr_hensu, 746 + (r << 1)) <= 0)
						{
							sint_set(app, app.scr_hensu, 746 + (r << 1), 1);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// A new idx with no cancel pending starts the banner animation, or hides it when idx is zero
	/// or less. Calling again with the same idx, or with map_name_cancel set, hides the banner,
	/// stores idx and clears the cancel and wait values.
	/// </summary>
	void map_name_chk(GameLib app, int idx)
	{
		if (app.map_name_idx != idx && app.map_name_cancel == 0)
		{
			app.map_name_idx = idx;

			if (idx > 0)
			{
				// The banner starts at width 79 and grows by KEY_DIR_16 per frame in
				// map_name_ctrl, up to map_name_pos_x (480). Colour and alpha start at 0.
				app.map_name_pos_x = 480;
				app.map_name_pos_x2 = 0;
				app.map_disp_col = 0;
				app.map_disp_col_time = 0;
				app.map_name_x = 79;
				app.map_name_y = 226;
				app.map_name_pha = 1;
				app.map_name_cnt = KEY_DIR_SHARP;
				app.map_name_alpha = 0;
				app.map_name_wait = 0;
			}
			else
			{
				app.map_name_pha = 0;
			}
		}
		else
		{
			app.map_name_pha = 0;
			app.map_name_idx = idx;
			app.map_name_cancel = 0;
			app.map_name_wait = 0;
		}
	}

	/// <summary>
	/// Runs once per frame. Phase 1 widens the banner and fades it in, phase 2 holds it, phase 3
	/// narrows and fades it, and 0 means done. map_name_cnt drives the phase changes. The frame is
	/// skipped when eveChrCnt is zero or less, and it is used up by a positive scr_flg[71] or
	/// map_name_wait.
	/// </summary>
	void map_name_ctrl(GameLib app)
	{
		int r, g, b;

		if (app.map_name_pha == 0 || app.eveChrCnt <= 0)
			return;

		if (app.scr_flg[71] > 0)
		{
			app.scr_flg[71]--;
			return;
		}

		if (app.map_name_wait > 0)
		{
			app.map_name_wait--;
			return;
		}

		if (app.map_name_pha == 1)
		{
			// When map_name_cnt falls below KEY_DIR_20, phase 1 snaps to full width, white text,
			// colour step 14 and full alpha.
			if (app.map_name_cnt < KEY_DIR_20)
			{
				app.map_name_x = app.map_name_pos_x;
				app.map_name_pha = 2;
				app.map_disp_col = 0xffffff;
				app.map_disp_col_time = 14;
				app.map_name_alpha = 100;
			}
			else
			{
				app.map_name_x += KEY_DIR_16;
				if (app.map_name_x > app.map_name_pos_x)
					app.map_name_x = app.map_name_pos_x;

				app.map_name_cnt--;

				// The grey level is KEY_DIR_4 × map_disp_col_time, packed into all three channels
				// as 0xRRGGBB.
				int d = KEY_DIR_4 * app.map_disp_col_time;
				b = d;
				g = d;
				r = d;

				app.map_disp_col = (r << 16) | (g << 8) | b;

				app.map_disp_col_time++;

				// Alpha rises 10 per frame and is capped at 100, so it is full after ten frames.
				app.map_name_alpha += 10;

				if (app.map_name_alpha > 100)
					app.map_name_alpha = 100;
			}
		}
		else if (app.map_name_pha == 2)
		{
			// Phase 2 only counts down until map_name_cnt drops below 14.
			if (app.map_name_cnt < 14)
			{
				app.map_name_pha = 3;
			}
			else
				app.map_name_cnt--;
		}
		else if (app.map_name_pha == 3)
		{
			// Phase 3 ends once map_name_cnt goes negative. Until then the width and grey level
			// shrink each frame, and alpha drops by 10 once the count is below 10.
			if (app.map_name_cnt < 0)
			{
				app.map_name_pha = 0;
				app.map_disp_col = 0;
			}
			else
			{
				app.map_name_x -= KEY_DIR_16;

				app.map_name_cnt--;

				int d = KEY_DIR_4 * app.map_disp_col_time;
				b = d;
				g = d;
				r = d;

				app.map_disp_col = (r << 16) | (g << 8) | b;

				app.map_disp_col_time--;

				if (app.map_name_cnt < 10)
				{
					app.map_name_alpha -= 10;

					if (app.map_name_alpha < 0)
						app.map_name_alpha = 0;
				}
			}
		}

		if (app.map_name_pha != 0)
		{
			// The banner is drawn on every frame a phase is active, and map_rewrite_flg is raised.
			map_name_draw(app, app.map_name_idx, app.map_name_x, 0, app.map_name_y);

			app.map_rewrite_flg = 1;
		}
	}

	/// <summary>
	/// Draws the banner centred on x = 320. Each rule is a 2-pixel white line over a 2-pixel black
	/// line, split into two halves of x &gt;&gt; 1, with one rule above the text and one below.
	/// Alpha is 255 * map_name_alpha / 100 in the top byte, so alpha 50 gives 0x7F. Nothing is
	/// drawn while a screenshot timer runs.
	/// </summary>
	void map_name_draw(GameLib app, int idx, int x, int x2, int y)
	{
		if (screen_shot_timer > 0 || screen_shot_timer2 > 0)
		{
			return;
		}

		// A pending all_kaifuku_chk request is cleared at the first draw whatever idx is, and the
		// party is healed only when idx equals KEY_DIR_24.
		if (all_kaifuku_chk == 1)
		{
			all_kaifuku_chk = 0;

			if (idx == KEY_DIR_24)
			{
				all_ply_kaifuku(app);
			}
		}

		__setColor(app, 0xffffff);
		fillRectRGB(320 - (x >> 1), y, x >> 1, 2, 0xffffff | (((255 * app.map_name_alpha / 100) & 0xff) << 24), 0, 1);
		fillRectRGB(320, y, x >> 1, 2, 0xffffff | (((255 * app.map_name_alpha / 100) & 0xff) << 24), 0, 1);
		fillRectRGB(320 - (x >> 1), y + KEY_DIR_18 + 4, x >> 1, 2, 0xffffff | (((255 * app.map_name_alpha / 100) & 0xff) << 24), 0, 1);
		fillRectRGB(320, y + KEY_DIR_18 + 4, x >> 1, 2, 0xffffff | (((255 * app.map_name_alpha / 100) & 0xff) << 24), 0, 1);

		__setColor(app, 0x000000);
		fillRectRGB(320 - (x >> 1), y + 2, x >> 1, 2, 0x000000 | (((255 * app.map_name_alpha / 100) & 0xff) << 24), 0, 1);
		fillRectRGB(320, y + 2, x >> 1, 2, 0x000000 | (((255 * app.map_name_alpha / 100) & 0xff) << 24), 0, 1);
		fillRectRGB(320 - (x >> 1), y + KEY_DIR_18 + 2 + 4, x >> 1, 2, 0x000000 | (((255 * app.map_name_alpha / 100) & 0xff) << 24), 0, 1);
		fillRectRGB(320, y + KEY_DIR_18 + 2 + 4, x >> 1, 2, 0x000000 | (((255 * app.map_name_alpha / 100) & 0xff) << 24), 0, 1);

		// The text, with a floor suffix when map_floor_tbl has an entry for the current area, is
		// drawn only while map_name_cnt is 1 or more.
		if (app.map_name_cnt >= 1)
		{
			int len, i;
			string c, name;
			int flg = 0;

			// map_name_floor_flg picks a map_floor_tbl row and map_stop_area_chk picks the entry.
			// A floor number below 0 becomes a basement suffix, -99 the bottom floor and 99 the
			// top floor; other values add the floor number.
			if (app.map_name_floor_flg >= 0)
			{
				if (map_floor_tbl[app.map_name_floor_flg].Length > map_stop_area_chk(app, app.gchr_x[app.plyIdx],
					app.gchr_y[app.plyIdx]))
				{
					flg = 1;
				}
			}

			if (japan)
			{
				name = quest_map_str[idx];
			}
			else
			{
				name = e_quest_map_str[idx];
			}

			if (flg != 0)
			{
				i = map_stop_area_chk(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx]);

				if (i < map_floor_tbl[app.map_name_floor_flg].Length)
				{
					if (map_floor_tbl[app.map_name_floor_flg][i] < 0)
					{
						if (japan)
						{
							if (map_floor_tbl[app.map_name_floor_flg][i] == -99)
							{
								name = quest_map_str[idx] + "最下層";
							}
							else
							{
								name = quest_map_str[idx] + "地下" + get_str_large_num(app, (map_floor_tbl[app.map_name_floor_flg][i] * -1), 1) + "階";
							}
						}
						else
						{
							if (map_floor_tbl[app.map_name_floor_flg][i] == -99)
							{
								name = e_quest_map_str[idx] + " Bottom Floor";
							}
							else
							{
								name = e_quest_map_str[idx] + " B " + get_str_large_num(app, (map_floor_tbl[app.map_name_floor_flg][i] * -1), 1) + " F";
							}
						}
					}
					else
					{
						if (japan)
						{
							if (map_floor_tbl[app.map_name_floor_flg][i] == 99)
							{
								name = quest_map_str[idx] + "最上階";
							}
							else
							{
								name = quest_map_str[idx] + get_str_large_num(app, map_floor_tbl[app.map_name_floor_flg][i], 1) + "階";
							}
						}
						else
						{
							if (map_floor_tbl[app.map_name_floor_flg][i] == 99)
							{
								name = e_quest_map_str[idx] + " Top Floor";
							}
							else
							{
								name = e_quest_map_str[idx] + " " + get_str_large_num(app, map_floor_tbl[app.map_name_floor_flg][i], 1) + " F";
							}
						}
					}
				}
			}

			__setColor(app, app.map_disp_col);
			setHutiColor(app, 0);

			// Letter positions scale by fz/14, so the letters spread out from x = 320 as
			// map_disp_col_time climbs. Values of 14 and up are replaced by KEY_DIR_SC_DN.
			int fz = app.map_disp_col_time;

			if (fz >= 14)
				fz = KEY_DIR_SC_DN;

			len = name.Length;

			// Characters are drawn in pairs from both ends inward. For an odd length the middle
			// character is drawn last at x = 320.
			for (i = 0; i < (len >> 1); i++)
			{
				c = name.Substring(i, 1);

				drawString_sub(app, c, 320 + ((i * KEY_DIR_10 - ((len - 1) * KEY_DIR_SC_UP)) * fz / 14), 234, 5);

				c = name.Substring(len - i - 1, 1);

				drawString_sub(app, c, 320 + (((len - i - 1) * KEY_DIR_10 - ((len - 1) * KEY_DIR_SC_UP)) * fz / 14), 234, 5);
			}

			if ((len & 1) != 0)
			{
				c = name.Substring(len >> 1, 1);

				drawString_sub(app, c, 320, 234, 5);
			}
		}
	}

	/// <summary>
	/// Releases image slots 0 and 14 and four slots named by constants, including the fixed sheets
	/// loaded by map_chr_img_set.
	/// </summary>
	void map_chr_img_free(GameLib app)
	{
		image_delete(app, 0);
		image_delete(app, KEY_DIR_SC_UP);
		image_delete(app, KEY_DIR_SC_DN);
		image_delete(app, 14);
		image_delete(app, KEY_DIR_1);
		image_delete(app, KEY_DIR_2);
	}

	/// <summary>
	/// Fills up to six monster put slots, map_mon_put_dat, from map_num's triples in
	/// map_mon_png_tbl, sharing three image slots, 14 to 16. A sheet with the same palette that is
	/// already loaded reuses its slot, so two triples can point at one image. Once all three slots
	/// hold other sheets, the loop stops. An out-of-range map_num loads nothing, and every slot
	/// keeps the empty mark 9999.
	/// </summary>
	void map_chr_img_set2(GameLib app, int map_num)
	{
		int i;

		for (i = 0; i < 6; i++)
		{
			app.map_mon_put_dat[i][0] = 9999;
		}

		for (i = 0; i < 3; i++)
		{
			app.map_mon_use_img[i] = 9999;
		}

		for (i = 0; (i / 3) < 6 && map_num < map_mon_png_tbl.Length && map_mon_png_tbl[map_num][i] != -1; i += 3)
		{
			// ptrn_stg is the table's image number offset by 9999, and ptrn_stg - 9999 gives the
			// number back.
			int ptrn_stg = 9999 + map_mon_png_tbl[map_num][i];
			int pofs = map_mon_png_tbl[map_num][i + 2];

			int pnjCmd;

			// The slot key is image | (pnjCmd << 8), where pnjCmd is the palette plus 1, or 0 for
			// KEY_ALL_WORK_IDX. Image 5 with palette 0 gives the key 5 | 256 = 261.
			if (pofs == KEY_ALL_WORK_IDX)
			{
				pnjCmd = 0;
			}
			else
			{
				pnjCmd = pofs + 1;
			}

			int j;

			for (j = 0; j < 3; j++)
			{
				if ((app.map_mon_use_img[j] == 9999) ||
				    (app.map_mon_use_img[j] == (map_mon_png_tbl[map_num][i] | (pnjCmd << 8))))
				{
					break;
				}
			}

			if (j >= 3)
			{
				break;
			}

			// Images below KEY_DIR_12 take image + palette × 16 as their palette; image 3 with
			// palette 2 gives 35. Images below KEY_DIR_15 ask bos_pal_num_get, where -1 means
			// none. All others get none.
			if (pofs != KEY_ALL_WORK_IDX)
			{
				if (map_mon_png_tbl[map_num][i] < KEY_DIR_12)
				{
					pofs = ptrn_stg - 9999 + (pofs * 16);
				}
				else if (map_mon_png_tbl[map_num][i] < KEY_DIR_15)
				{
					pofs = bos_pal_num_get(app, map_mon_png_tbl[map_num][i] - KEY_DIR_12, pofs);

					if (pofs == -1)
					{
						pofs = KEY_ALL_WORK_IDX;
					}
				}
				else
				{
					pofs = KEY_ALL_WORK_IDX;
				}
			}

			if (app.map_mon_use_img[j] == 9999)
			{
				image_ptn_set_name(app, "set", 14 + j, null, -1, ptrn_stg, pofs);

				app.map_mon_use_img[j] = (short)(map_mon_png_tbl[map_num][i] | (pnjCmd << 8));
			}

			app.map_mon_put_dat[i / 3][0] = (short)(14 + j);
			app.map_mon_put_dat[i / 3][1] = map_mon_png_tbl[map_num][i + 1];

			// map_mon_pat_tbl[j] is rewritten for every triple using slot j, with sizes 0 and 1
			// from get_mon_image_size.
			app.map_mon_pat_tbl[j][0] = 0;
			app.map_mon_pat_tbl[j][1] = 0;
			app.map_mon_pat_tbl[j][2] = (short)get_mon_image_size(ptrn_stg - 9999, 0);
			app.map_mon_pat_tbl[j][3] = (short)get_mon_image_size(ptrn_stg - 9999, 1);
			app.map_mon_pat_tbl[j][4] = 0;
			app.map_mon_pat_tbl[j][5] = 0;
		}
	}

	/// <summary>
	/// Loads four fixed sheets into slot 0 and three constant slots, then fills the monster slots
	/// as map_chr_img_set2 does. It has no range check, so map_num must index map_mon_png_tbl.
	/// </summary>
	void map_chr_img_set(GameLib app, int map_num)
	{
		int i;
		
		image_ptn_set_name_png(app, "set", 0, null, -1, 2, KEY_ALL_WORK_IDX);
		image_ptn_set_name_png(app, "set1", KEY_DIR_SC_UP, null, -1, KEY_DIR_6, KEY_ALL_WORK_IDX);
		image_ptn_set_name_png(app, "set", KEY_DIR_SC_DN, null, -1, KEY_DIR_4, KEY_ALL_WORK_IDX);
		image_ptn_set_name_png(app, "set", KEY_DIR_1, null, -1, KEY_DIR_11, KEY_ALL_WORK_IDX);

		for (i = 0; i < 6; i++)
		{
			app.map_mon_put_dat[i][0] = 9999;
		}

		for (i = 0; i < 3; i++)
		{
			app.map_mon_use_img[i] = 9999;
		}

		for (i = 0; (i / 3) < 6 && map_mon_png_tbl[map_num][i] != -1; i += 3)
		{
			int ptrn_stg = 9999 + map_mon_png_tbl[map_num][i];
			int pofs = map_mon_png_tbl[map_num][i + 2];

			int pnjCmd;

			if (pofs == KEY_ALL_WORK_IDX)
			{
				pnjCmd = 0;
			}
			else
			{
				pnjCmd = pofs + 1;
			}

			int j;

			for (j = 0; j < 3; j++)
			{
				if ((app.map_mon_use_img[j] == 9999) ||
				    (app.map_mon_use_img[j] == (map_mon_png_tbl[map_num][i] | (pnjCmd << 8))))
				{
					break;
				}
			}

			if (j >= 3)
			{
				break;
			}

			if (pofs != KEY_ALL_WORK_IDX)
			{
				if (map_mon_png_tbl[map_num][i] < KEY_DIR_12)
				{
					pofs = ptrn_stg - 9999 + (pofs * 16);
				}
				else if (map_mon_png_tbl[map_num][i] < KEY_DIR_15)
				{
					pofs = bos_pal_num_get(app, map_mon_png_tbl[map_num][i] - KEY_DIR_12, pofs);

					if (pofs == -1)
					{
						pofs = KEY_ALL_WORK_IDX;
					}
				}
				else
				{
					pofs = KEY_ALL_WORK_IDX;
				}
			}

			if (app.map_mon_use_img[j] == 9999)
			{
				image_ptn_set_name(app, "set", 14 + j, null, -1, ptrn_stg, pofs);

				app.map_mon_use_img[j] = (short)(map_mon_png_tbl[map_num][i] | (pnjCmd << 8));
			}

			app.map_mon_put_dat[i / 3][0] = (short)(14 + j);
			app.map_mon_put_dat[i / 3][1] = map_mon_png_tbl[map_num][i + 1];

			app.map_mon_pat_tbl[j][0] = 0;
			app.map_mon_pat_tbl[j][1] = 0;
			app.map_mon_pat_tbl[j][2] = (short)get_mon_image_size(ptrn_stg - 9999, 0);
			app.map_mon_pat_tbl[j][3] = (short)get_mon_image_size(ptrn_stg - 9999, 1);
			app.map_mon_pat_tbl[j][4] = 0;
			app.map_mon_pat_tbl[j][5] = 0;
		}
	}

	/// <summary>
	/// Rebuilds the held-item list: its count goes in scr_hensu[1302] and its item numbers in
	/// scr_hensu[1303..1702], with unused entries left 0. Items 0..399 are listed only when held
	/// and when item_dat_tbl flags any of bits 0x00b0. After them come all held valuables,
	/// 400..480, each part in item number order.
	/// </summary>
	void have_item_list_init(GameLib app)
	{
		app.scr_hensu[1302] = 0;

		for (int i = 1303; i < (1303 + 400); i++)
		{
			app.scr_hensu[i] = 0;
		}

		int p = 0;

		for (int i = 0; i < 400; i++)
		{
			if (item_get(app, i) != 0)
			{
				if ((item_dat_tbl[i][0] & 0x00b0) != 0)
				{
					app.scr_hensu[1303 + p] = (short)i;
					app.scr_hensu[1302]++;
					p++;
				}
			}
		}

		for (int i = 0; i < 81; i++)
		{
			if (item_get(app, i + 400) != 0)
			{
				app.scr_hensu[1303 + p] = (short)(i + 400);
				app.scr_hensu[1302]++;
				p++;
			}
		}
	}

	/// <summary>
	/// Linear search over the first scr_hensu[1302] entries; returns 1 when item_no is present,
	/// else 0.
	/// </summary>
	int have_item_list_chk(GameLib app, int item_no)
	{
		int result = 0;

		for (int i = 0; i < app.scr_hensu[1302]; i++)
		{
			if (app.scr_hensu[1303 + i] == item_no)
			{
				result = 1;
				break;
			}
		}

		return result;
	}

	/// <summary>
	/// Checks all 400 entries, not just the counted ones. It returns 1 if any entry lies outside
	/// 0..480, so a zeroed unused entry passes.
	/// </summary>
	int have_item_list_err_chk(GameLib app)
	{
		int result = 0;

		for (int i = 1303; i < (1703); i++)
		{
			if (app.scr_hensu[i] < 0 || app.scr_hensu[i] >= (400 + 81))
			{
				result = 1;
				break;
			}
		}

		return result;
	}

	/// <summary>
	/// Appends item_no to the end without checking for duplicates. The call is ignored once the
	/// list holds 400 entries.
	/// </summary>
	void have_item_list_add(GameLib app, int item_no)
	{
		if (app.scr_hensu[1302] >= 400)
			return;

		int pos = app.scr_hensu[1302];
		app.scr_hensu[1303 + pos] = (short)item_no;
		app.scr_hensu[1302]++;
	}

	/// <summary>
	/// Compacts the list in order and keeps only items for which item_get is positive. Entries past
	/// the new count keep their old values, but have_item_list_chk reads only up to the count.
	/// </summary>
	void have_item_list_reset(GameLib app)
	{
		int cnt = 0;
		short[] work = new short[400];

		for (int i = 0; i < app.scr_hensu[1302]; i++)
		{
			int flg = item_get(app, app.scr_hensu[1303 + i]);

			if (flg > 0)
			{
				work[cnt] = app.scr_hensu[1303 + i];
				cnt++;
			}
		}

		for (int i = 0; i < cnt; i++)
		{
			app.scr_hensu[1303 + i] = work[i];
		}

		app.scr_hensu[1302] = (short)cnt;
	}

	/// <summary>
	/// Rebuilds app.have_item_list and its length for one item group. Group 0 lists held items
	/// 0..99, group 5 valuables 400..480 and group 4 items 300..399; other groups use the ranges in
	/// item_base_tbl.
	/// </summary>
	void item_list_make(GameLib app, int item_grp)
	{
		app.have_item_list_max = 0;

		if (item_grp == 0)
		{
			for (int i = 0; i < 100; i++)
			{
				if (item_get(app, i) > 0)
				{
					app.have_item_list[app.have_item_list_max++] = (short)i;
				}
			}
		}
		else if (item_grp == 5)
		{
			for (int i = 0; i < 81; i++)
			{
				if (item_get(app, i + 400) != 0)
				{
					app.have_item_list[app.have_item_list_max++] = (short)(i + 400);
				}
			}
		}
		else if (item_grp == 4)
		{
			for (int i = 300; i < (400); i++)
			{
				if (item_get(app, i) > 0)
				{
					app.have_item_list[app.have_item_list_max++] = (short)i;
				}
			}
		}
		else if (item_grp == 2 || item_grp == 4)
		{
			// For group 2, items 200..299 are read through soubi_item_narabi_chg_tbl at i - 100,
			// so the list follows that table's order and stores the mapped item numbers.
			int j = item_base_tbl[item_grp];
			int item_num = item_base_tbl[item_grp + 1];

			for (int i = j; i < item_num; i++)
			{
				if (item_get(app, soubi_item_narabi_chg_tbl[i - 100]) != 0)
				{
					app.have_item_list[app.have_item_list_max] = (short)soubi_item_narabi_chg_tbl[i - 100];
					app.have_item_list_max++;
				}
			}
		}
		else
		{
			int j = item_base_tbl[item_grp];
			int item_num = item_base_tbl[item_grp + 1];

			for (int i = j; i < item_num; i++)
			{
				if (item_get(app, i) != 0)
				{
					app.have_item_list[app.have_item_list_max] = (short)i;
					app.have_item_list_max++;
				}
			}
		}
	}

	/// <summary>
	/// For item numbers 100..399, returns the item's position in soubi_item_narabi_chg_tbl; if the
	/// table holds 150 first, 150 maps to 0. Numbers outside that range, or not in the table, come
	/// back unchanged.
	/// </summary>
	int get_soubi_item_narabi_idx(GameLib app, int item_no)
	{
		if (item_no >= 100 && item_no < 400)
		{
			int i;
			int num = soubi_item_narabi_chg_tbl.Length;

			for (i = 0; i < num; i++)
			{
				if (soubi_item_narabi_chg_tbl[i] == item_no)
				{
					break;
				}
			}

			if (i < num)
			{
				item_no = i;
			}
		}

		return item_no;
	}
}
