public partial class gameSystem
{
	/// <summary>
	/// A turn has been handed to the head of the queue and has not been closed yet. Phase 5 closes
	/// it (fresh turn clock for that fighter) before the clock runs on.
	/// </summary>
	private bool btl_main_turn_flg;
	// Enemy and think row of the event line being played.
	private int btl_main_ev_chr;
	private int btl_main_ev_no;
	// The result's experience has been handed out.
	private bool btl_main_exp_set_flg;
	// Item chosen by hand for the action in progress (-1: none).
	private int btl_main_item_no = -1;

	//####################################################battle main, btl_main
	/// <summary>
	/// One battle step per frame, chosen by btl_pha:
	///  0 start (walk-in) → 5;  5 turn clock, end of battle, next actor → 2 / 4 / 5 / 26 / 29 / 30;
	///  2 player command → 4, 5, 6, 7, KEY_DIR_MOVE;  6, 7 target choice → 4 (or back);
	///  KEY_DIR_MOVE flee prompt → 4 (flee) or 2;  4 action runs → KEY_DIR_18 (or 5 / 16 for flight);
	///  KEY_DIR_18 numbers shown → btl_act_end → 5 (or 4 for a counter);
	///  KEY_DIR_16 enemy line plays, KEY_DIR_15 enemy event done, KEY_DIR_12 enemy event skill;
	///  16 fled → battle end;  19 result → battle end;  38 chart (pha_btl runs btl_chart_draw).
	/// </summary>
	private void btl_main(GameLib app)
	{
		// The cockpit's "Auto off" button (key KEY_DIR_4) ends auto battle outside the choices
		// that use that key themselves.
		if (app.btl_auto_flg && app.btl_pha != 6 && app.btl_pha != 7 && app.btl_pha != KEY_DIR_MOVE
		    && (app.joyTrg & btl_main_key_flg(KEY_DIR_4)) != 0L) {
			snd_req_sub(app, KEY_DIR_9, 1);
			app.btl_auto_flg = app.btl_auto_flg_keep = false;
		}

		if (app.btl_pha == 0) {
			btl_main_start(app);
		} else if (app.btl_pha == 5) {
			btl_main_turn(app);
		} else if (app.btl_pha == 2) {
			btl_main_com(app);
		} else if (app.btl_pha == 6 || app.btl_pha == 7) {
			btl_main_tag(app);
		} else if (app.btl_pha == KEY_DIR_MOVE) {
			btl_main_esc_ask(app);
		} else if (app.btl_pha == 4) {
			btl_main_act(app);
		} else if (app.btl_pha == KEY_DIR_18) {
			btl_main_act_wait(app);
		} else if (app.btl_pha == KEY_DIR_16) {
			btl_main_event(app);
		} else if (app.btl_pha == KEY_DIR_15) {
			// Event over: the enemy goes on acting (or the turn ends when the enemies ran away).
			app.startbtlaniTime = 0;
			if (app.btl_ranaway_flg) {
				app.btl_pha = 5;
			} else {
				btl_main_emy(app);
			}
		} else if (app.btl_pha == KEY_DIR_12) {
			btl_main_event_skl(app);
		} else if (app.btl_pha == 16) {
			btl_main_end(app);
		} else if (app.btl_pha == 19) {
			btl_main_result(app);
		}
		// 38 (chart) is stepped by btl_chart_draw in pha_btl. 1, 17, 23, KEY_DIR_8 and KEY_DIR_14
		// are only read by the drawing code; nothing sets them.
	}

	// Input bit of touch key key (0 for a number outside the key table).
	private long btl_main_key_flg(int key)
	{
		if (key < 0 || key >= key_idx_flg_tbl.Length) {
			return 0L;
		}
		return key_idx_flg_tbl[key];
	}

	//####################################################start
	private void btl_main_start(GameLib app)
	{
		// The party walks in while btl_start_mov_wait runs down (pha_btl_ini3 queued the moves).
		if (app.btl_start_mov_wait > 0) {
			app.btl_start_mov_wait--;
			return;
		}
		app.btl_start_mov = false;
		btl_main_turn_flg = false;
		app.btl_pha = 5;
	}

	//####################################################turn clock
	private void btl_main_turn(GameLib app)
	{
		app.btl_start_mov = false;

		// The fighter whose action has just ended gets a full turn clock again.
		if (btl_main_turn_flg) {
			btl_main_turn_end(app);
		}

		// A mission banner waits for a tap before the clock runs.
		if (app.btl_mission_flg == 1) {
			if (app.btlaniTime < 5) {
				app.btlaniTime++;
			} else if ((app.joyTrg & 17408L) != 0L) {
				snd_req_sub(app, 23, 1);
				app.btl_mission_flg = 2;
				app.btlaniTime = 0;
			}
			return;
		}

		// End of the battle, once dam_draw has no numbers queued or shown (draw_dam_num_chk)
		if (app.btl_ranaway_flg) {
			if (!app.draw_dam_num_chk) {
				btl_main_end(app);
			}
			return;
		}
		if (living_chr_get(app, 1) == 0) {
			// Victory waits for the last numbers, then btl_pha_result_ini_set adds up the rewards
			// and moves to 19.
			if (!app.draw_dam_num_chk) {
				btl_main_turn_flg = false;
				app.result_start_flg = true;
				btl_pha_result_ini_set(app);
				btl_main_exp_set_flg = false;
			}
			return;
		}
		if (living_chr_get(app, 0) == 0) {
			if (!app.draw_dam_num_chk) {
				btl_main_turn_flg = false;
				app.zenmetu_flg = true;
				app.gamPha = 38;
			}
			return;
		}

		que_tbl_move_chk(app);
		if (!app.act_chr_flg) {
			return;
		}
		btl_main_turn_start(app);
	}

	// Closes the turn of now_turn_chr.
	private void btl_main_turn_end(GameLib app)
	{
		int chr = app.now_turn_chr;

		btl_main_turn_flg = false;
		// The same full clock revival_set gives.
		if (chr >= 0 && chr < app.btl_chr_max) {
			app.btl_act_que_time_cnt[chr] = app.btl_act_stn_time * KEY_DIR_ANA_ALL;
		}
		app.act_chr_flg = false;
		app.ret_btl_pha_idx = 0;
		que_tbl_reset(app);
	}

	// Opens the turn of the queue head.
	private void btl_main_turn_start(GameLib app)
	{
		int actor = app.btl_act_que_tbl[0];

		btl_data_ini(app);
		btl_main_turn_flg = true;
		// A guard (bit 0, def_action_set) lasts until the member's next turn.
		app.btl_chr_flg[actor] &= ~1L;

		// Status recovery rolls, one per running status counter.
		btl_main_stat_recover(app, actor);
		// Sleep, paralysis and the like (0x100, 0x400, 0x800) let the turn pass.
		if ((app.btl_chr_stat[actor] & 0x00000D00) != 0) {
			app.btl_pha = 5;
			return;
		}

		if (actor >= app.btl_ply_max) {
			btl_main_emy(app);
		} else {
			app.btl_com_pha = 0;
			app.btl_pha = 2;
			if (app.btl_auto_flg || berserker_chk(app, actor) != 0) {
				auto_brain_set(app, actor);
			}
		}
	}

	// Recovery roll for each running status of fighter idx.
	private void btl_main_stat_recover(GameLib app, int idx)
	{
		// Status bit and counter pairs, as btl_statu_reset clears them.
		int[,] stat_cnt_tbl = {
			{ SYS_KEY_BUTTON_OFF, 1 },
			{ SYS_KEY_BUTTON_MOVE_END, 2 },
			{ 0x00000800, 4 },
			{ 0x00001000, KEY_DIR_ANA_ALL3 },
			{ 0x00008000, KEY_DIR_24 },
			{ 0x00002000, KEY_DIR_23 },
		};
		for (int i = 0; i < stat_cnt_tbl.GetLength(0); i++) {
			if ((app.btl_chr_stat[idx] & stat_cnt_tbl[i, 0]) != 0) {
				stat_counter_reset(app, idx, stat_cnt_tbl[i, 1], stat_cnt_tbl[i, 0], 0);
			}
		}
	}

	//####################################################command
	private void btl_main_com(GameLib app)
	{
		int actor = app.btl_act_que_tbl[0];
		int com = -1;
		int i, j;

		if (actor >= app.btl_ply_max) {
			btl_main_emy(app);
			return;
		}
		if (app.btl_auto_flg || berserker_chk(app, actor) != 0) {
			auto_brain_set(app, actor);
			return;
		}
		// The skill or item list runs as a menu until a choice moves on to targeting.
		if (app.btl_menu_flg) {
			btl_main_menu(app);
			return;
		}
		if (app.dialogFlg != 0 || app.btl_start_mov) {
			return;
		}

		// Cursor: left and right move in the row, up and down change the row.
		app.selBtlBk = sel_ctrl(app);
		if ((app.joyTrg & 1L) != 0L && app.btl_com_pha != 0) {
			snd_req_sub(app, KEY_DIR_8, 1);
			app.btl_com_pha = 0;
		} else if ((app.joyTrg & 8L) != 0L && app.btl_com_pha != 1) {
			snd_req_sub(app, KEY_DIR_8, 1);
			app.btl_com_pha = 1;
		}
		if ((app.joyTrg & _KEY_DIR_SELECT) != 0L) {
			com = get_btl_idx_to_com(app, app.selBtlBk, 0);
		}
		// Buttons tapped (b_key_tbl holds their key numbers).
		for (i = 0; i < 2 && com == -1; i++) {
			for (j = 0; j < 3; j++) {
				if ((app.joyTrg & btl_main_key_flg(b_key_tbl[i][j])) != 0L) {
					app.btl_com_pha = i;
					app.selBtlBk = j;
					com = get_btl_idx_to_com(app, j, 0);
					break;
				}
			}
		}
		if (com == -1) {
			return;
		}
		btl_main_com_set(app, com);
	}

	// Carries out cockpit command com.
	private void btl_main_com_set(GameLib app, int com)
	{
		int actor = app.btl_act_que_tbl[0];
		int chr = app.scr_hensu[269 + actor];

		switch (com) {
		case 0:		// Attack: choose an enemy
			snd_req_sub(app, 23, 1);
			app.btl_com_dat = 1;
			app.skillIdxSta = 0;
			app.ret_btl_pha[app.ret_btl_pha_idx++] = app.btl_pha;
			fast_tag_set_sub(app, 1, 0, 0);
			app.btl_pha = 7;
			break;
		case 1:		// Skill
			snd_req_sub(app, 23, 1);
			menu_skill_init(app);
			app.show_chr = (sbyte)actor;
			use_zoku_set(app, chr, 2);
			app.selGrp = 0;
			if (app.use_zoku_max > 1) {
				use_skill_list_set(app, 1 << app.use_zoku_tbl[0], chr, 1);
				app.item_show_mode = 2;
			} else {
				use_skill_list_set(app, -1, chr, 4);
				app.item_show_mode = 3;
			}
			app.selSys = app.have_item_list_max > 0 ? 1 : 0;
			sel_ctrl_init(app, 1, app.selGrp, app.use_zoku_max);
			app.btl_menu_flg = true;
			break;
		case 2:		// Guard
			snd_req_sub(app, 23, 1);
			def_action_set(app);
			ply_charge(app, actor, 10);
			app.btl_pha = 5;
			break;
		case 3:		// Auto
			snd_req_sub(app, 23, 1);
			app.btl_auto_flg = app.btl_auto_flg_keep = true;
			auto_brain_set(app, actor);
			break;
		case 4:		// Item
			snd_req_sub(app, 23, 1);
			menu_item_init(app);
			app.selSys = app.have_item_list_max > 0 ? 1 : 0;
			app.item_show_mode = 1;
			app.btl_menu_flg = true;
			break;
		case 5:		// Flee
			// The cockpit shows no Flee button in battles that can't be fled.
			if (!app.btl_esc_flg && app.scr_flg[142] != 2) {
				break;
			}
			snd_req_sub(app, 23, 1);
			app.genFlg = 0;
			app.btl_pha = KEY_DIR_MOVE;
			break;
		}
	}

	// Skill or item list opened from the cockpit.
	private void btl_main_menu(GameLib app)
	{
		// btl_skill_item_menu draws the list through cock_wrt.
		app.cptDrw |= 0x0004;
		if ((app.joyTrg & _KEY_DIR_SOFT1) != 0L) {
			menu_exec(app, 2);
			kill_menu_all();
			app.btl_menu_flg = false;
			// The list used the selection work; the command cursor gets it back.
			sel_ctrl_sub_init(app, 1, app.selBtlBk, 3, 1, 1);
			return;
		}
		menu_exec(app, 0);
		// A choice moves on to targeting (6 or 7) with the list kept for a return.
	}

	//####################################################target choice
	private void btl_main_tag(GameLib app)
	{
		int actor = app.btl_act_que_tbl[0];
		int tag = -1;
		int i, k;

		if ((app.joyTrg & _KEY_DIR_SOFT1) != 0L) {
			snd_req_sub(app, KEY_DIR_9, 1);
			btl_target_reset(app);
			btl_chr_icade_reset(app);
			app.btl_pha = 2;
			if (app.ret_btl_pha_idx > 0) {
				app.btl_pha = app.ret_btl_pha[--app.ret_btl_pha_idx];
			}
			return;
		}
		if (app.btl_pha == 6) {
			// Ally windows are keys 14 + slot; btl_cock_draw registers only the allowed ones.
			long key = app.joyTrg & tap_key_get(14, app.btl_ply_max);
			if (key != 0L) {
				tag = get_sc_key_idx(key);
			}
		} else {
			// Enemy windows are keys KEY_DIR_5 + area - 5 for areas 5, 7, 9 and 11.
			for (i = 0; i < b_chk_area.Length; i++) {
				k = area_emy_idx_get(app, b_chk_area[i]);
				if (k != -1 && app.btl_chr_hp[k] > 0 && (app.joyTrg & btl_main_key_flg(KEY_DIR_5 + b_chk_area[i] - 5)) != 0L) {
					tag = k;
					break;
				}
			}
		}
		// The select key takes the marked choice.
		if (tag == -1 && (app.joyTrg & _KEY_DIR_SELECT) != 0L) {
			tag = app.btl_pha == 6 ? app.selUse : app.selUse + app.btl_ply_max;
		}
		if (tag < 0 || tag >= app.btl_chr_max) {
			return;
		}
		snd_req_sub(app, 23, 1);
		if (tag < app.btl_ply_max) {
			app.selUse = tag;
		} else {
			app.selUse = tag - app.btl_ply_max;
		}
		btl_chr_icade_reset(app);
		app.ret_btl_pha_idx = 0;
		kill_menu_all();
		app.btl_menu_flg = false;

		if (app.btl_com_dat == 1) {
			btl_attack_dat_set(app);
			app.Attack_Target = (short)nor_atk_tag_set(app, actor, tag);
		} else if (app.btl_com_dat == 3) {
			// Items that heal HP or MP (or bit 536870912) give an amount; the others act as their
			// skill.
			int item = app.have_item_list[app.itemIdx];
			int mode = (item_effect_no_tbl[item][2] & (1 | 2 | 536870912)) != 0 ? 1 : 0;
			btl_main_item_no = item;
			btl_item_use_dat_set(app, app.itemIdx, mode, tag);
		} else {
			btl_skill_use_dat_set(app, app.itemIdx, tag);
			btl_target_reset(app);
			skl_target_set(app, tag, skill_data_tbl[app.skillIdxSta][3]);
			if (app.tag_set_idx_max == 0) {
				btl_target_set(app, tag);
			}
			app.Attack_Target = (short)tag;
		}
	}

	/// <summary>
	/// Queues the HP and MP an item heals on its targets. btl_item_use_dat_set leaves the amount in
	/// btl_damage_point; attack items queue their own numbers.
	/// </summary>
	private void btl_main_item_heal_set(GameLib app, int item)
	{
		int kind = item_effect_no_tbl[item][2];
		int tag;
		int wait = 34;

		if (app.btl_damage_point <= 0 || (kind & 3) == 0) {
			return;
		}
		for (int i = 0; i < app.tag_set_idx_max; i++) {
			tag = app.btl_tag_set_tbl[i];
			if (tag < 0) {
				continue;
			}
			if ((kind & 1) != 0) {
				dam_draw_req(app, tag, app.btl_damage_point, 0, KEY_DIR_6, wait);
			}
			// Kind 1 entries go to SP.
			if ((kind & 2) != 0) {
				dam_draw_req(app, tag, app.btl_damage_point, 1, KEY_DIR_6, wait + 5);
			}
			wait += 5;
		}
	}

	// Flee prompt.
	private void btl_main_esc_ask(GameLib app)
	{
		int sel = -1;

		if ((app.joyTrg & _KEY_DIR_SOFT1) != 0L) {
			snd_req_sub(app, KEY_DIR_9, 1);
			app.btl_pha = 2;
			return;
		}
		// btl_cock_draw draws the answers as keys KEY_DIR_4 (yes) and KEY_DIR_4 + 1 (no).
		if ((app.joyTrg & btl_main_key_flg(KEY_DIR_4)) != 0L) {
			sel = 0;
		} else if ((app.joyTrg & btl_main_key_flg(KEY_DIR_4 + 1)) != 0L) {
			sel = 1;
		} else if ((app.joyTrg & (1L | 8L)) != 0L) {
			snd_req_sub(app, KEY_DIR_8, 1);
			app.genFlg ^= 1;
		} else if ((app.joyTrg & _KEY_DIR_SELECT) != 0L) {
			sel = app.genFlg & 1;
		}
		if (sel == -1) {
			return;
		}
		snd_req_sub(app, 23, 1);
		if (sel != 0) {
			app.btl_pha = 2;
			return;
		}
		// btl_escape_set rolls on its first call and counts down on the later ones (phase 4).
		app.btl_com_dat = 5;
		app.btlaniTime = 0;
		app.btl_pha = 4;
	}

	//####################################################action
	private void btl_main_act(GameLib app)
	{
		if (app.btl_com_dat == 5) {
			// Ends in 16 (fled) or 5 (cut off).
			btl_escape_set(app, 0);
			return;
		}
		if (app.atk_btl_wait > 0) {
			app.atk_btl_wait--;
		}
		// btl_item_use_dat_set has set the item up; the heal numbers follow here. Using the last
		// copy can rebuild have_item_list, so the item chosen by hand is kept in btl_main_item_no.
		if (app.btl_com_dat == 3) {
			int item = btl_main_item_no;
			if (item < 0 && app.itemIdx < app.have_item_list_max) {
				item = app.have_item_list[app.itemIdx];
			}
			if (item >= 0) {
				btl_main_item_heal_set(app, item);
			}
			btl_main_item_no = -1;
			app.btl_pha = KEY_DIR_18;
			return;
		}
		if (app.btlaniTime > 0) {
			app.btlaniTime--;
			return;
		}
		if (app.btl_com_dat == 1) {
			btl_main_atk_dam_set(app);
		} else {
			btl_main_skl_dam_set(app);
		}
	}

	// Damage of a normal attack (or a counter).
	private void btl_main_atk_dam_set(GameLib app)
	{
		int use = app.btl_act_que_tbl[0];
		int tag;
		int dam;
		int wait = 0;
		bool hit;
		// A counter (other_flg bit 8) is made by btl_act_chr_idx against the fighter in turn, with
		// the hits btl_tuigeki_chk rolled.
		bool counter = (app.other_flg & 8) != 0;

		if (counter) {
			use = app.btl_act_chr_idx;
			tag = app.btl_act_que_tbl[0];
			hit = app.nor_atk_hit_flg[tag];
			dam = hit ? btl_damage_get(app, use, tag, 0) : 0;
			dam_draw_req(app, tag, -dam, 2, KEY_DIR_6, 0);
		} else {
			for (int i = 0; i < app.tag_set_idx_max; i++) {
				tag = app.btl_tag_set_tbl[i];
				if (tag < 0 || app.btl_chr_hp[tag] <= 0) {
					continue;
				}
				atk_hit_chk(app, use, tag, 0);
				hit = app.attack_hit_flg;
				app.nor_atk_hit_flg[tag] = hit;
				dam = hit ? btl_damage_get(app, use, tag, 0) : 0;
				dam_draw_req(app, tag, -dam, 2, KEY_DIR_6, wait);
				wait += 5;
			}
		}
		app.btl_pha = KEY_DIR_18;
	}

	// Damage or healing of a skill.
	private void btl_main_skl_dam_set(GameLib app)
	{
		int use = app.btl_act_que_tbl[0];
		int skl = app.skillIdxSta;
		int tag;
		int dam;
		int hit;
		int wait = 0;

		// The cost is taken at once; btl_act_end writes the character's SP back later.
		if (use < app.btl_ply_max) {
			int cost = ace_shouhi_sp_get(app, use, skill_data_tbl[skl][0], skl);
			app.btl_chr_sp[use] -= cost;
			if (app.btl_chr_sp[use] < 0) {
				app.btl_chr_sp[use] = 0;
			}
			app.btl_chr_sp_write[use] = app.btl_chr_sp[use];
			app.scr_hensu[410 + app.scr_hensu[269 + use]] = (short)app.btl_chr_sp[use];
		}
		skl_combo_num_add(app, use);

		// Support skills (type 10 and up): stat_chg_draw queues the healing.
		if (skill_data_tbl[skl][2] >= 10) {
			app.btl_pha = KEY_DIR_18;
			if (skill_data_tbl[skl][8] == KEY_DIR_10) {
				dam = heel_hp_damage_get(app, app.btl_chr_mnd[use] + app.btl_chr_mnd2[use], skl, use);
				stat_chg_draw(app, app.Attack_Target, dam, 0);
			}
			return;
		}

		// Auto battle may leave only Attack_Target; the skill's range is marked around it then.
		if (app.tag_set_idx_max == 0 && app.Attack_Target >= 0) {
			skl_target_set(app, app.Attack_Target, skill_data_tbl[skl][3]);
			if (app.tag_set_idx_max == 0) {
				btl_target_set(app, app.Attack_Target);
			}
		}
		hit = skl_atk_num_get(app, skl, app.btl_chr_hp_write[use], get_btl_chr_sp_write(app, use), 0, use);
		for (int i = 0; i < app.tag_set_idx_max; i++) {
			tag = app.btl_tag_set_tbl[i];
			if (tag < 0 || app.btl_chr_hp[tag] <= 0) {
				continue;
			}
			for (int h = 0; h < hit; h++) {
				dam = btl_damage_get(app, use, tag, 1);
				dam_draw_req(app, tag, -dam, 0, KEY_DIR_6, wait);
				wait += 5;
			}
		}
		app.btl_pha = KEY_DIR_18;
	}

	// Waits for the numbers, then ends the action.
	private void btl_main_act_wait(GameLib app)
	{
		if (app.draw_dam_num_chk) {
			return;
		}
		// Applies the numbers, settles deaths and leaves 5, or 4 when a counter starts.
		btl_act_end(app, 0);
	}

	//####################################################enemies
	private void btl_main_emy(GameLib app)
	{
		sbyte[] ev;

		// Think-table events first: lines, forced skills, running away.
		if (btl_mon_thk_tbl != null) {
			ev = emy_think_chk(app, app.btl_ply_max, app.btl_emy_max, -1, app.btl_act_que_tbl[0]);
			if (ev[1] >= 0 && ev[1] < app.btl_emy_max) {
				btl_main_ev_chr = ev[1];
				btl_main_ev_no = 1 + ev[0] * 6;
				emy_event_chk(app, btl_main_ev_chr, btl_main_ev_no, 0);
				return;
			}
		}
		btl_main_emy_act(app);
	}

	// Enemy's own action: a skill or a normal attack.
	private void btl_main_emy_act(GameLib app)
	{
		int actor = app.btl_act_que_tbl[0];
		int emy = actor - app.btl_ply_max;
		int[] cand = new int[5];
		int cnt = 0;
		int s;

		if (emy >= 0 && emy < app.btl_emy_skill.Length && app.btl_emy_skill[emy] != null) {
			for (int i = 0; i < app.btl_emy_skill[emy].Length && i < cand.Length; i++) {
				s = app.btl_emy_skill[emy][i];
				if (s >= 0 && s < skill_data_tbl.Length) {
					cand[cnt++] = s;
				}
			}
		}
		// Half the turns use one of the monster's skills, when it has any.
		if (cnt > 0 && srnd(app) % 100 < 50) {
			btl_main_emy_skl_set(app, cand[srnd(app) % cnt], -1);
			return;
		}
		// Normal attack
		app.skillIdxSta = 0;
		app.btl_com_dat = 1;
		app.btl_effect = KEY_DIR_SC_DN;
		app.startbtlaniTime = app.btlaniTime = KEY_DIR_1;
		if (app.btl_auto_flg) {
			app.btlaniTime = 3;
		}
		app.atk_btl_wait = 0;
		app.btl_chr_flg[actor] |= 2;
		app.btl_pha = 4;
		// nor_atk_tag_set animates a party member's model, so an enemy's target is set here.
		app.Attack_Target = (short)btl_main_rnd_tag_get(app, 0);
		btl_target_reset(app);
		skl_target_set(app, app.Attack_Target, 0);
		if (app.tag_set_idx_max == 0) {
			btl_target_set(app, app.Attack_Target);
		}
	}

	// Enemy uses skill skl (tag -1: a target is picked).
	private void btl_main_emy_skl_set(GameLib app, int skl, int tag)
	{
		int actor = app.btl_act_que_tbl[0];

		app.skillIdxSta = skl;
		app.k_skl_idx = skl;
		app.btl_com_dat = btl_com_dat_get(app, skl);
		app.btl_chr_skill[actor] = (short)skl;
		app.btl_chr_flg[actor] |= 4;
		app.btl_moji_flg |= 2048;
		app.btlaniTime = KEY_DIR_SC_UP;
		app.moji_time = 11;
		app.btl_effect = KEY_DIR_10;
		// Support skills (type 10 and up) go to the monsters' own side, the others to the party.
		if (tag < 0) {
			tag = btl_main_rnd_tag_get(app, skill_data_tbl[skl][2] >= 10 ? 1 : 0);
		}
		btl_target_reset(app);
		skl_target_set(app, tag, skill_data_tbl[skl][3]);
		if (app.tag_set_idx_max == 0) {
			btl_target_set(app, tag);
		}
		app.Attack_Target = (short)tag;
		app.btl_pha = 4;
	}

	// Random living fighter of side 0 (party) or 1 (enemies).
	private int btl_main_rnd_tag_get(GameLib app, int side)
	{
		int st = side == 0 ? 0 : app.btl_ply_max;
		int ed = side == 0 ? app.btl_ply_max : app.btl_chr_max;
		int cnt = 0;
		int i;

		for (i = st; i < ed; i++) {
			if (app.btl_chr_hp[i] > 0 && (app.btl_chr_flg[i] & 0x01080000) == 0) {
				cnt++;
			}
		}
		if (cnt == 0) {
			return st;
		}
		cnt = srnd(app) % cnt;
		for (i = st; i < ed; i++) {
			if (app.btl_chr_hp[i] > 0 && (app.btl_chr_flg[i] & 0x01080000) == 0) {
				if (cnt == 0) {
					break;
				}
				cnt--;
			}
		}
		return i;
	}

	// Enemy event: the line plays.
	private void btl_main_event(GameLib app)
	{
		if (app.btlaniTime > 0) {
			app.btlaniTime--;
			return;
		}
		// Called again with the line over, emy_event_chk marks the row and moves to KEY_DIR_15.
		emy_event_chk(app, btl_main_ev_chr, btl_main_ev_no, 0);
	}

	// Enemy event: the queued skill.
	private void btl_main_event_skl(GameLib app)
	{
		int actor = app.btl_act_que_tbl[0];
		int tag = app.btl_chr_skill_tag[actor];

		// emy_event_chk names the user itself or leaves 0, which means "pick one".
		if (tag != actor) {
			tag = -1;
		}
		// A skill number outside the table gives a plain action instead.
		if (app.btl_chr_skill[actor] < 0 || app.btl_chr_skill[actor] >= skill_data_tbl.Length) {
			btl_main_emy_act(app);
			return;
		}
		btl_main_emy_skl_set(app, app.btl_chr_skill[actor], tag);
	}

	//####################################################end of battle
	private void btl_main_end(GameLib app)
	{
		btl_main_turn_flg = false;
		app.btl_end_flg = true;
		app.battle_flg = false;
		app.gamPha = 47;
	}

	// Result screen.
	private void btl_main_result(GameLib app)
	{
		int i;

		// cock_wrt draws the results (btl_draw_result), which also plays the level-ups.
		app.cptDrw |= 0x00000800;
		if (!btl_main_exp_set_flg) {
			btl_main_exp_set_flg = true;
			for (i = 0; i < app.btl_ply_max; i++) {
				exp_dat_set(app, i, app.btl_get_exp + app.btl_get_exp_bonus);
			}
			return;
		}
		if (party_lvup_ani_end_chk(app, -1) != 0) {
			return;
		}
		if ((app.joyTrg & 17408L) == 0L) {
			return;
		}
		snd_req_sub(app, 23, 1);
		// Element ranks, then learned skills and dropped items when there are any, then the map.
		if ((app.result_phase & 1) == 0) {
			app.result_phase |= 1;
		} else if ((app.result_phase & 4) == 0 && party_skill_get_chk(app, 0) != 0) {
			app.result_phase |= 4;
		} else if ((app.result_phase & 2) == 0 && app.get_item_cnt > 0) {
			app.btlaniTime = 0;
			app.result_phase |= 2;
		} else {
			btl_main_end(app);
		}
	}

	//####################################################fighter drawing
	/// <summary>
	/// The 2-D parts drawn over the fighters (the models draw themselves): enemy HP bars and
	/// status icons, and the target marks while targets are chosen or shown.
	/// </summary>
	private void btl_char_disp(GameLib app)
	{
		int i;
		int emy;

		if (app.result_start_flg || app.btl_end_flg) {
			return;
		}
		for (i = app.btl_ply_max; i < app.btl_chr_max; i++) {
			emy = i - app.btl_ply_max;
			if (app.btl_chr_hp_write[i] <= 0) {
				continue;
			}
			// A bar shows once the enemy has been hit, while enemies are chosen, and while its
			// status icon timer runs.
			if (app.dam_bar_write_flg[emy] || app.btl_pha == 7 || app.stat_icon_draw_time[emy] > 0) {
				emy_hp_bar_draw(app, i);
			}
			if (app.stat_icon_draw_time[emy] > 0) {
				app.stat_icon_draw_time[emy]--;
			}
		}
		if (app.btl_pha == 2 || app.btl_pha == 4 || app.btl_pha == 6 || app.btl_pha == 7 || app.btl_pha == 23) {
			tag_sel_draw(app);
		}
	}

	//####################################################mission
	/// <summary>
	/// Returns 1 when check kind completes the running mission. The kind is the mission type it
	/// belongs to: 1 total damage, 2 one hit, 3 combo, 5 enemies defeated, 6 HP healed on every
	/// member, 7 MP healed on every member, 8 item use (val = the item's damage), 9 every member
	/// guarded. btl_mission_jyoken_tbl[0] is the goal.
	/// </summary>
	private int btl_mission_end_chk(GameLib app, int kind, int val)
	{
		int goal;
		int all;
		int cnt = 0;
		int i;

		if (app.btl_mission_flg != 2 || app.btl_mission_success_flg != 0 || app.btl_mission_type != kind) {
			return 0;
		}
		goal = app.btl_mission_jyoken_tbl[0];
		all = (1 << app.btl_ply_max) - 1;
		switch (kind) {
		case 1:
			return app.btl_mission_total_dmg >= goal ? 1 : 0;
		case 2:
			return val >= goal ? 1 : 0;
		case 3:
			return app.skl_combo_draw_num >= goal ? 1 : 0;
		case 5:
			// A goal of 0 means every enemy.
			for (i = app.btl_ply_max; i < app.btl_chr_max; i++) {
				if (app.btl_chr_hp[i] <= 0) {
					cnt++;
				}
			}
			if (goal <= 0) {
				goal = app.btl_emy_max;
			}
			return cnt >= goal ? 1 : 0;
		case 6:
			return (app.btl_mission_heal_hp_flg & all) == all ? 1 : 0;
		case 7:
			return (app.btl_mission_heal_mp_flg & all) == all ? 1 : 0;
		case 8:
			return (app.btl_com_dat == 3 && val >= goal) ? 1 : 0;
		case 9:
			return (app.btl_mission_defence_flg & all) == all ? 1 : 0;
		}
		return 0;
	}

	//####################################################fighter data
	/// <summary>
	/// SP of battle fighter idx as shown, kept inside 0..max (the shown value runs behind while
	/// numbers are drawn).
	/// </summary>
	private int get_btl_chr_sp_write(GameLib app, int idx)
	{
		int sp = app.btl_chr_sp_write[idx];

		if (sp > app.btl_chr_sp_max[idx]) {
			sp = app.btl_chr_sp_max[idx];
		}
		if (sp < 0) {
			sp = 0;
		}
		return sp;
	}

	/// <summary>
	/// Command of a cockpit button (0 Attack, 1 Skill, 2 Guard, 3 Auto, 4 Item, 5 Flee). Mode 0:
	/// idx is a column of the row in use (btl_com_pha); 1: a slot 0..5 over both rows; 2: a column
	/// of the second row. sys_save[150] mirrors the panel's columns.
	/// </summary>
	private int get_btl_idx_to_com(GameLib app, int idx, int mode)
	{
		int row;
		int col;

		if (mode == 0) {
			row = app.btl_com_pha;
			col = idx;
		} else if (mode == 2) {
			row = 1;
			col = idx;
		} else {
			row = idx / 3;
			col = idx % 3;
		}
		if (app.sys_save[150] != 0) {
			col = 2 - col;
		}
		return row * 3 + col;
	}

	/// <summary>
	/// Where command com sits: mode 1 gives its column (the cursor selBtlBk), 0 its slot 0..5.
	/// </summary>
	private int get_btl_com_to_idx(GameLib app, int com, int mode)
	{
		int col = com % 3;

		if (app.sys_save[150] != 0) {
			col = 2 - col;
		}
		if (mode == 1) {
			return col;
		}
		return (com / 3) * 3 + col;
	}

	/// <summary>
	/// Enemy think score of target tag for acting enemy idx: one more each time a range covers
	/// it, nothing for a fighter that is down or gone.
	/// </summary>
	private int get_chk_think_target_cnt(GameLib app, short idx, int tag)
	{
		int emy = idx - app.btl_ply_max;
		int cnt;

		if (emy < 0 || emy >= app.emy_chk_think_target.GetLength(0) || tag < 0 || tag >= app.emy_chk_think_target.GetLength(2)) {
			return 0;
		}
		cnt = app.emy_chk_think_target[emy, 0, tag];
		if (app.btl_chr_hp[tag] > 0 && (app.btl_chr_flg[tag] & 0x01080000) == 0) {
			cnt++;
		}
		return cnt;
	}

	/// <summary>
	/// Charges party member idx's B-skill gauge (scr_hensu[800 + chr], 0..100, shown as BP) by
	/// num. Enemies have none.
	/// </summary>
	private void ply_charge(GameLib app, int idx, int num)
	{
		int chr;

		if (idx < 0 || idx >= app.btl_ply_max) {
			return;
		}
		chr = app.scr_hensu[269 + idx];
		if (chr < 0) {
			return;
		}
		chr_bskill_gauge_add(app, chr, num);
		app.btl_chr_bp_write[idx] = app.scr_hensu[800 + chr];
	}

	/// <summary>
	/// Element of fighter idx: an enemy's from its data, a party member's battle element when one
	/// is set, else its attribute slot (0..3) at scr_hensu[864 + chr * 4].
	/// </summary>
	private int get_chr_zoku(GameLib app, int idx, int slot)
	{
		int chr;

		if (idx >= app.btl_ply_max) {
			return app.btl_mst_zoku[idx - app.btl_ply_max];
		}
		if (slot == 0 && idx < app.btl_ply_zoku.Length && app.btl_ply_zoku[idx] != -1) {
			return app.btl_ply_zoku[idx];
		}
		chr = app.scr_hensu[269 + idx];
		if (chr < 0) {
			return -1;
		}
		if (slot < 0 || slot > 3) {
			slot = 0;
		}
		return app.scr_hensu[864 + chr * 4 + slot];
	}

	/// <summary>
	/// Level a monster of table level lv fights at: in the arena and multi battles (317 = 999 or
	/// 297) the break-through level reached is added. It stays within 1..99.
	/// </summary>
	private int monster_lv_hosei(GameLib app, int lv)
	{
		if (app.scr_hensu[317] == 999 || app.scr_hensu[317] == 297) {
			lv += app.btl_toppa_klv;
		}
		if (lv > 99) {
			lv = 99;
		}
		if (lv < 1) {
			lv = 1;
		}
		return lv;
	}

	/// <summary>
	/// 0 when monster mon_no may come as a giant or tiny variant. Bosses, humans, treasure boxes
	/// (999 and up), trap-only monsters and monsters not of normal size give 1.
	/// </summary>
	private int size_chg_mon_chk(GameLib app, int mon_no)
	{
		if (mon_no < 0 || mon_no >= 999) {
			return 1;
		}
		if (monster_boss_chk(app, mon_no) != 0 || monster_human_chk(app, mon_no) != 0 || monster_trap_only_chk(app, mon_no) != 0) {
			return 1;
		}
		if (monster_dat_tbl2 != null && mon_no < monster_dat_tbl2.Length && monster_size_chg(monster_dat_tbl2[mon_no][1]) != 0) {
			return 1;
		}
		return 0;
	}

	/// <summary>
	/// Palette image for boss image no (0..2, images KEY_DIR_12 to KEY_DIR_15 - 1) in palette
	/// pofs, laid out like the other map images (16 per palette). -1 when there is none.
	/// </summary>
	private int bos_pal_num_get(GameLib app, int no, int pofs)
	{
		if (no < 0 || no >= KEY_DIR_15 - KEY_DIR_12 || pofs < 0) {
			return -1;
		}
		return KEY_DIR_12 + no + pofs * 16;
	}
}
