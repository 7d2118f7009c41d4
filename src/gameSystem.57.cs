/*
 * Tracks each character's jobs in the shared scr_hensu array and runs the job-change menu. Each
 * character has an owned-jobs bitmask at 3390+chr, a current job at 3394+chr and a level per job
 * at 3400+chr*KEY_DIR_SC_UP+job. Names, ranks and passive values are all derived from that level.
 * Granting a job or reaching a rank also sets bits in a 32-short bit field at 3229+chr*32. The
 * menu is registered through add_menu as ctrl, draw and ret callbacks that share the selSys/selEqu
 * state and the shop_* lists filled by job_list_set; menu_skill_soubi_init prepares the equipment
 * screen's models and camera the same way.
 */
using System.IO.Compression;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

public partial class gameSystem {

	/// <summary>
	/// Read only by job_passive_num as [passive_idx, offset], where the offset is the level within
	/// the required rank, capped at 2.
	/// </summary>
	private short[,] job_passive_data_tbl;

	/// <summary>
	/// Only row 0 is read, by menu_skill_soubi_init: columns 0-2 give the camera position, 3-5 its
	/// Euler angles and 6 its field of view.
	/// </summary>
	private float[,] zukan_cam_tbl;

	// special jobs a growth-board cell grants: {job, cell, ...} per row (none reached yet)
	private int[][] spe_job_get_board_tbl = new int[0][];

	// questions of the menus, by question (the answers are in menu_sel_ans_str_tbl)
	private string[][] menu_sel_str_tbl = {
		null, null, null,	// 0-2
		new string[] { "Who will use it?" },	// 3: choose a member
		new string[] { "Return to the title?" },	// 4: System, back to the title
		new string[] { "Restore HP with healing magic?" },	// 5: heal-all shortcut
		null, null, null, null, null, null, null, null, null, null,	// 6-15
		null, null,	// 16-17
		new string[] { "Buy it?" },	// 18: shop, buy
		new string[] { "Sell it?" },	// 19: shop, sell
		null, null, null, null,	// 20-23
		null, null, null, null, null, null, null, null,	// 24-31
		null, null, null, null, null, null, null, null,	// 32-39
		null, null, null, null, null, null, null, null,	// 40-47
		null, null, null, null, null, null, null, null,	// 48-55
		null, null, null, null, null, null, null, null,	// 56-63
		null, null, null, null,	// 64-67
		new string[] { "Change job to {0}?", "" },	// 68: job change, confirm
		null,	// 69
		new string[] { "Whose job will change?" },	// 70: job change
		null,	// 71
		null	// 72
	};
	// questions of the menus, by question (the answers are in e_menu_sel_ans_str_tbl)
	private string[][] e_menu_sel_str_tbl = {
		null, null, null,	// 0-2
		new string[] { "Who will use it?" },	// 3: choose a member
		new string[] { "Return to the title?" },	// 4: System, back to the title
		new string[] { "Restore HP with healing magic?" },	// 5: heal-all shortcut
		null, null, null, null, null, null, null, null, null, null,	// 6-15
		null, null,	// 16-17
		new string[] { "Buy it?" },	// 18: shop, buy
		new string[] { "Sell it?" },	// 19: shop, sell
		null, null, null, null,	// 20-23
		null, null, null, null, null, null, null, null,	// 24-31
		null, null, null, null, null, null, null, null,	// 32-39
		null, null, null, null, null, null, null, null,	// 40-47
		null, null, null, null, null, null, null, null,	// 48-55
		null, null, null, null, null, null, null, null,	// 56-63
		null, null, null, null,	// 64-67
		new string[] { "Change job to {0}?", "" },	// 68: job change, confirm
		null,	// 69
		new string[] { "Whose job will change?" },	// 70: job change
		null,	// 71
		null	// 72
	};

	// job names, three ranks per job (jobs 0 and 1)
	private string[] job_str_tbl = { "ファイター", "ファイター+", "ファイター++", "メイジ", "メイジ+", "メイジ++" };
	/// <summary>
	/// Indexed as job*3+rank by get_job_name and passed whole to item_list_draw2 when japan is
	/// false.
	/// </summary>
	private string[] e_job_str_tbl = { "Fighter", "Fighter+", "Fighter++", "Mage", "Mage+", "Mage++" };

	// job descriptions, two lines per job (jobs 0 and 1)
	private string[] job_setumei_tbl = { "A warrior who fights up front.", "", "A caster who heals from the back.", "" };
	/// <summary>
	/// Indexed as job*2+line by menu_job_draw, which draws both lines of the highlighted job.
	/// </summary>
	private string[] e_job_setumei_tbl = { "A warrior who fights up front.", "", "A caster who heals from the back.", "" };

	/// <summary>
	/// Grants job_type to character chr. On the first grant only, it also sets that job's
	/// first-rank bit in the bit field. For example, job 1 gives bit 129+27+1 = 157, while jobs 10
	/// and 11 use an offset three higher, so job 10 gives bit 403.
	/// </summary>
	void ply_job_add(GameLib app, int chr, int job_type)
	{
		if ((app.scr_hensu[3390+chr] & (1 << job_type)) == 0)
		{
			if (job_type == 10 || job_type == 11)
			{
				if (sint_bit_get(app, app.scr_hensu, 3229+chr*32, 32, 129+(job_type*27+3)+1) == 0)
				{
					sint_bit_set(app, app.scr_hensu, 3229+chr*32, 32, 129+(job_type*27+3)+1, 1);
				}
			}
			else
			{
				if (sint_bit_get(app, app.scr_hensu, 3229+chr*32, 32, 129+(job_type*27)+1) == 0)
				{
					sint_bit_set(app, app.scr_hensu, 3229+chr*32, 32, 129+(job_type*27)+1, 1);
				}
			}
		}
		// The mask bit is set after the check, so a repeat call leaves both the mask and the bit
		// field unchanged.
		app.scr_hensu[3390+chr] |= (short)(1 << job_type);
	}

	/// <summary>
	/// The two item_soubi calls for chr with -1 run before the new job is stored, and lvup_dat_set
	/// runs after it. saikyou_soubi_set runs only when equ_mode is 0, the default used by
	/// menu_job_ctrl.
	/// </summary>
	void ply_job_chg(GameLib app, int chr, int job_type, int equ_mode = 0)
	{
		item_soubi(app, 0, 9999, chr, -1, 0);
		item_soubi(app, 1, 9999, chr, -1, 0);
		app.scr_hensu[3394+chr] = (short)job_type;
		lvup_dat_set(app, chr, 3);
		if (equ_mode == 0)
		{
			saikyou_soubi_set(app, chr, 1);
		}
	}

	/// <summary>
	/// Falls back to the rank-0 name of job 0. With job -1 it reads the current job and that job's
	/// stored level, keeping the fallback if the current job is negative. Any job below -1 also
	/// keeps the fallback.
	/// </summary>
	string get_ply_job(GameLib app, int chr, int job = -1, int job_lv = 0)
	{
		string ret_str;

		if (japan)
		{
			ret_str = job_str_tbl[0];
		}
		else
		{
			ret_str = e_job_str_tbl[0];
		}
		if (job == -1)
		{
			if (app.scr_hensu[3394+chr] >= 0)
			{
				ret_str = get_job_name(app, (int)app.scr_hensu[3394+chr], (int)app.scr_hensu[3400+chr*KEY_DIR_SC_UP+app.scr_hensu[3394+chr]]);
			}
		}
		else if (job >= 0)
		{
			ret_str = get_job_name(app, job, job_lv);
		}
		return ret_str;
	}

	/// <summary>
	/// The stored level is 0-based. Mode 0 returns it as a 1-based level; any other mode returns
	/// the position within its rank, 1 to 5. For example, stored 7 gives 8 in mode 0 and 3
	/// otherwise.
	/// </summary>
	int get_ply_job_lv(GameLib app, int chr, int job, int mode)
	{
		int job_lv;

		job_lv = app.scr_hensu[3400+chr*KEY_DIR_SC_UP+job];
		if (mode != 0)
		{
			job_lv = job_lv % 5 + 1;
		}
		else
		{
			job_lv++;
		}
		return job_lv;
	}

	/// <summary>
	/// Rank is lv/5, capped at 2, so levels 0-4, 5-9 and 10 or more pick the three names. For
	/// example, job 1 at level 7 gives index 3+1 = 4, "Mage+".
	/// </summary>
	string get_job_name(GameLib app, int job, int lv)
	{
		int set_idx;
		int rank;

		set_idx = job*3;
		rank = lv / 5;
		if (rank >= 3)
		{
			rank = 2;
		}
		set_idx += rank;
		if (japan)
		{
			return job_str_tbl[set_idx];
		}
		else
		{
			return e_job_str_tbl[set_idx];
		}
	}

	/// <summary>
	/// Same rank rule as get_job_name, applied to the stored level.
	/// </summary>
	int get_job_rank(GameLib app, int chr, int job)
	{
		int rank;

		rank = app.scr_hensu[3400+chr*KEY_DIR_SC_UP+job];
		rank /= 5;
		if (rank >= 3)
		{
			rank = 2;
		}
		return rank;
	}

	/// <summary>
	/// Stores lv, clamped below KEY_DIR_1, then lets job_lv_master_chk react to the new value.
	/// </summary>
	void job_lv_set(GameLib app, int chr, int job, int lv)
	{
		int	i;
		int	job_rank;

		app.scr_hensu[3400+chr*KEY_DIR_SC_UP+job] = (short)lv;

		if (app.scr_hensu[3400+chr*KEY_DIR_SC_UP+job] >= KEY_DIR_1)
		{
			app.scr_hensu[3400+chr*KEY_DIR_SC_UP+job] = KEY_DIR_1 - 1;
		}

		// Only jobs 0 and 1 get rank bits here. The count uses the unclamped lv argument: for job
		// 0 at lv 9, (9+1)/5 = 2 ranks, so bits 130 and 133 are set.
		if (job == 0 || job == 1)
		{
			job_rank = (lv+1) / 5;
			for (i = 0; i < job_rank; i++)
			{
				if (sint_bit_get(app, app.scr_hensu, 3229+chr*32, 32, 129+i*3+job*27+1) == 0)
				{
					sint_bit_set(app, app.scr_hensu, 3229+chr*32, 32, 129+i*3+job*27+1, 1);
				}
			}
		}
		job_lv_master_chk(app, chr, job);
	}

	/// <summary>
	/// Lists owned jobs 0-11 in order, in parallel arrays: shop_item_list holds the job id,
	/// shop_buy_num_list the position in rank and shop_price_list the 1-based level. mnuMax is the
	/// count, so a mask of 0b101 gives jobs 0 and 2 and a count of 2.
	/// </summary>
	void job_list_set(GameLib app, int chr)
	{
		int	i;

		app.mnuMax = 0;
		for (i = 0; i < 12; i++)
		{
			if ((app.scr_hensu[3390+chr] & (1 << i)) != 0)
			{
				app.shop_item_list[app.mnuMax] = (short)i;
				app.shop_buy_num_list[app.mnuMax] = (short)get_ply_job_lv(app, chr, i, 1);
				app.shop_price_list[app.mnuMax++] = (short)get_ply_job_lv(app, chr, i, 0);
			}
		}
	}

	/// <summary>
	/// idx is a party slot; the value at 269+idx is used as the character number. passive_idx/3
	/// selects the job and passive_idx%3 the required rank. The result is 1 when that rank is
	/// reached and either the level is at least 3+rank*5 or the job is the current one. For
	/// example, passive 4 needs job 1 at level 5 or more, and is active from level 8 or while job 1
	/// is equipped.
	/// </summary>
	int job_passive_chk(GameLib app, int idx, int passive_idx)
	{
		int	ret_num;
		int	passive_job;
		int	job_rank, job_lv;

		ret_num = 0;
		passive_job = app.scr_hensu[269+idx];
		// Applies outside battle when the slot holds a member, or in any mode for slots below
		// btl_ply_max.
		if ((!app.battle_flg && passive_job >= 0) || idx < app.btl_ply_max)
		{
			job_rank = app.scr_hensu[3400+passive_job*KEY_DIR_SC_UP + passive_idx/3] / 5;
			job_lv = app.scr_hensu[3400+passive_job*KEY_DIR_SC_UP + passive_idx/3];
			if (job_rank >= passive_idx%3)
			{
				if (job_lv >= 3+(passive_idx%3)*5 || app.scr_hensu[3394+passive_job] == passive_idx/3)
				{
					ret_num = 1;
				}
			}
		}
		return ret_num;
	}

	/// <summary>
	/// Uses the same gate and job/rank split as job_passive_chk, but returns a table value. The
	/// column is the level minus rank*5, capped at 2. For example, passive 4 with job 1 at level 6
	/// reads [4,1], and at level 12 it reads [4,2].
	/// </summary>
	int job_passive_num(GameLib app, int idx, int passive_idx)
	{
		int job_rank, job_lv;
		int ret_num;
		int passive_job;

		passive_job = app.scr_hensu[269+idx];
		ret_num = 0;
		if ((!app.battle_flg && passive_job >= 0) || idx < app.btl_ply_max)
		{
			job_rank = app.scr_hensu[3400+passive_job*KEY_DIR_SC_UP + passive_idx/3] / 5;
			if (job_rank > 2)
			{
				job_rank = 2;
			}
			job_lv = app.scr_hensu[3400+passive_job*KEY_DIR_SC_UP + passive_idx/3];
			job_lv -= (passive_idx%3)*5;
			if (job_lv > 2)
			{
				job_lv = 2;
			}
			// The column is computed first but used only when the rank is reached, so it is never
			// negative here.
			if (job_rank >= passive_idx%3)
			{
				ret_num = job_passive_data_tbl[passive_idx, job_lv];
			}
		}
		return ret_num;
	}

	/// <summary>
	/// Column 0 of each row holds the job, and the later columns hold board cells. The first row
	/// containing board_id wins.
	/// </summary>
	void spe_job_get(GameLib app, int board_id)
	{
		int	i, j;
		int	board_data_idx;

		board_data_idx = -1;
		for (i = 0; i < spe_job_get_board_tbl.Length; i++)
		{
			for (j = 1; j < spe_job_get_board_tbl[i].Length; j++)
			{
				if (spe_job_get_board_tbl[i][j] == board_id)
				{
					board_data_idx = i;
					break;
				}
			}
			if (board_data_idx >= 0)
			{
				break;
			}
		}
		if (board_data_idx >= 0)
		{
			// Bit 2*row records the grant, so each row's job is handed out once. All four
			// characters 0-3 receive it and are set straight to level 5, the "+" rank.
			if ((app.scr_flg[1712] & (1 << board_data_idx*2)) == 0)
			{
				app.scr_flg[1712] |= (sbyte)(1 << board_data_idx*2);
				for (i = 0; i < 4; i++)
				{
					ply_job_add(app, i, spe_job_get_board_tbl[board_data_idx][0]);
					app.scr_hensu[3400+i*KEY_DIR_SC_UP+spe_job_get_board_tbl[board_data_idx][0]] = 5;
				}
			}
		}
	}

	/// <summary>
	/// Reports rows that have been granted (bit 2*row) but not yet shown (bit 2*row+1). It sets the
	/// shown bit as it goes, so each row is reported only once; for row 1 the return value is 0b10.
	/// </summary>
	int chk_spe_job_get_disp(GameLib app)
	{
		int	i;
		int	show_bit;

		show_bit = 0;
		for (i = 0; i < spe_job_get_board_tbl.Length; i++)
		{
			if ((app.scr_flg[1712] & (1 << i*2)) != 0 && (app.scr_flg[1712] & (1 << i*2+1)) == 0)
			{
				app.scr_flg[1712] |= (sbyte)(1 << i*2+1);
				show_bit |= 1 << i;
			}
		}
		return show_bit;
	}

	/// <summary>
	/// Same search as spe_job_get, returning 1 on a match and leaving the flags untouched.
	/// </summary>
	int spe_board_chk(GameLib app, int board_no)
	{
		int	i, j;
		int	ret_num;
		
		ret_num = 0;
		for (i = 0; i < spe_job_get_board_tbl.Length; i++)
		{
			for (j = 1; j < spe_job_get_board_tbl[i].Length; j++)
			{
				if (spe_job_get_board_tbl[i][j] == board_no)
				{
					ret_num = 1;
					break;
				}
			}
			if (ret_num != 0)
			{
				break;
			}
		}
		return ret_num;
	}

	/// <summary>
	/// Starts at member selection (selSys 0, selEqu 0), with the selector spanning player_max
	/// slots, before registering the three callbacks.
	/// </summary>
	void menu_job_init(GameLib app)
	{
		app.sftKeyChg = 3;
		app.sftKeyChg2 = 0;
		app.show_equ_sel = 0;
		app.selEqu = 0;
		app.selAsk = 0;
		app.genCnt = 0;
		app.selSys = 0;
		app.selUse = 0;
		app.selOptSta = 0;

		sel_ctrl_sub_init(app, 2, app.selUse, app.player_max, 2, 1);
		menu_flick_init(app);

		if (japan)
		{
			app.menu_title = "転職";
		}
		else
		{
			app.menu_title = "Job: ";
		}

		add_menu(menu_job_ctrl, menu_job_draw, menu_job_ret);
	}

	/// <summary>
	/// Input is ignored while a dialog is open. selEqu 1 is the yes/no confirm, selEqu 2 is the
	/// result notice, and otherwise selSys 0 chooses a member and selSys 1 browses the job list.
	/// </summary>
	void menu_job_ctrl(GameLib app)
	{
		int	i;
		int	tmp;

		int	equ_set = 0;

		if (app.dialogFlg == 0)
		{
			if (app.selEqu == 1)
			{
				// A triggered shortcut key, read only while no bit of 1225 is held, picks an
				// answer and confirms it in the same frame.
				if ((app.joyCnt & 1225L) == 0 && (app.joyTrg & 49152L) != 0)
				{
					app.selAsk = get_sc_key_idx(app.joyTrg & 49152L);
					equ_set = 1;
				}
				if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || equ_set != 0)
				{
					snd_req_sub(app, KEY_DIR_9, 1);
					if (app.selAsk == 0)
					{
						// Answer 0 means yes. The character comes from the chosen party slot and
						// the job from the list entry under the cursor.
						ply_job_chg(app, (int)app.scr_hensu[269+app.selUse], app.shop_item_list[app.itemIdx]);
						Update_Counter(app, 3450, 1);
						app.selEqu = 2;
						analytics_send_idx(app, 84, 1);
					}
					else
					{
						app.selEqu = 0;
					}
				}
				else if ((app.joyCnt & 9L) != 0)
				{
					snd_req_sub(app, KEY_DIR_8, 1);
					// Toggles the answer between 0 and 1.
					app.selAsk = (app.selAsk+1) & 1;
				}
			}
			else if (app.selEqu == 2)
			{
				if ((app.joyTrg & 17408L) != 0)
				{
					snd_req_sub(app, KEY_DIR_9, 1);
					app.selEqu = 0;
				}
			}
			else if (app.selSys == 0)
			{
				if ((app.joyCnt & 1225L) == 0 && (app.joyTrg & 245760L) != 0)
				{
					app.selUse = get_sc_key_idx(app.joyTrg & 245760L);
					equ_set = 1;
				}
				if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || equ_set != 0)
				{
					snd_req_sub(app, KEY_DIR_9, 1);
					app.selSys = 1;
					app.itemIdx = 0;
					app.itemIdxSta = 0;
					// The list is rebuilt for the chosen member, and the cursor and page start are
					// reset to the top.
					job_list_set(app, app.scr_hensu[269+app.selUse]);
					if (japan)
					{
						app.menu_title = string.Format("{0}の転職", get_chr_name(app, app.scr_hensu[269+app.selUse]));
					}
					else
					{
						app.menu_title = string.Format("Change job for {0}.", get_chr_name(app, app.scr_hensu[269+app.selUse]));
					}
				}
				else
				{
					app.selUse = sel_ctrl(app);
				}
			}
			else
			{
				// tmp is the start index of the last page of four. For example, 9 entries give 8
				// and 8 entries give 4.
				tmp = app.mnuMax / 4 * 4;
				if (tmp == app.mnuMax)
				{
					tmp -= 4;
				}
				// Results 2 and 3 jump to the first page and the last page (tmp/4). Only result 0
				// lets key and touch input through.
				i = menu_flick_chk(app, app.itemIdxSta, tmp);
				if (i == 2)
				{
					menu_flick_set(app, 0, app.itemIdxSta, 4, 1);
				}
				else if (i == 3)
				{
					menu_flick_set(app, tmp/4, app.itemIdxSta, 4, 1);
				}
				if (i == 0)
				{
					if ((app.joyCnt & 1225L) == 0 && (app.joyTrg & 245760L) != 0)
					{
						// The key index is relative to the page. Touching the entry that is
						// already highlighted confirms it.
						i = get_sc_key_idx(app.joyTrg & 245760L)+app.itemIdxSta;
						if (app.itemIdx != i)
						{
							snd_req_sub(app, KEY_DIR_8, 1);
							app.itemIdx = i;
						}
						else
						{
							equ_set = 1;
						}
					}
					if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || equ_set != 0)
					{
						snd_req_sub(app, KEY_DIR_9, 1);

						// Picking the current job only shows a dialog. Any other job opens the
						// confirm with yes preselected.
						if (app.scr_hensu[3394+app.scr_hensu[269+app.selUse]] == app.shop_item_list[app.itemIdx])
						{
							app.sftKeyChg = 0;
							app.dialogFlg = 2;
							if (japan)
							{
								dialog(app, "現在の職業と同じです");
							}
							else
							{
								dialog(app, "Current job is the same.");
							}
						}
						else
						{
							app.selEqu = 1;
							app.selAsk = 0;
						}
					}
					else
					{
						i = app.itemIdx;
						item_csr_ctrl3(app, 4, app.mnuMax, 1, ref app.itemIdx, ref app.itemIdxSta);
						// When item_csr_ctrl3 left the cursor in place, bit 1 moves it three
						// ahead, pulled back below mnuMax, and bit 8 moves it to the page start.
						// For example, page 4, cursor 4 and 6 entries give 7, which becomes 5.
						if (i == app.itemIdx)
						{
							if ((app.joyCnt & 1L) != 0)
							{
								snd_req_sub(app, KEY_DIR_8, 1);
								app.itemIdx += 4 - 1;
								while (app.itemIdx >= app.mnuMax)
								{
									app.itemIdx--;
								}
							}
							else if ((app.joyCnt & 8L) != 0)
							{
								snd_req_sub(app, KEY_DIR_8, 1);
								app.itemIdx = app.itemIdxSta;
							}
						}
					}
				}
				i = app.itemIdxSta;
				// After a flick scroll, the cursor either jumps to the requested entry or shifts
				// by the same amount as the page. It is then clamped to the last entry.
				tmp = menu_flick_ctrl(app, ref app.itemIdxSta, 4);
				if (tmp != 0)
				{
					if (app.menu_flick_jump_idx >= 0)
					{
						app.itemIdx = app.itemIdxSta = app.menu_flick_jump_idx;
						if (app.menu_flick_jump_csr >= 0)
						{
							app.itemIdx = app.menu_flick_jump_csr;
						}
						app.menu_flick_jump_idx = -1;
						app.menu_flick_jump_csr = -1;
					}
					else
					{
						app.itemIdx += app.itemIdxSta-i;
					}
					if (app.itemIdx >= app.mnuMax)
					{
						app.itemIdx = app.mnuMax-1;
					}
				}
			}
		}
	}

	/// <summary>
	/// With selSys 0 it draws the member question (entry 70). Otherwise it draws the highlighted
	/// job's description, stats and the paged list, plus the confirm or result overlay.
	/// </summary>
	void menu_job_draw(GameLib app)
	{
		int	x;
		int	d;
		int	tmp;
		
		d = 288;
		 string[] tmp_str = new string[2];

		menu_title_draw(app, 88, 238);

		window_draw(app, KEY_DIR_SC_UP, d, 616, 518, 1, 0, 100);

		draw_ptn_sub2f(app, 310, KEY_DIR_2, d+154, 606f/get_ptn_width(app, 310), 1f, 0, 100, 100, 0, 0, 0, 0, 0, 0);

		if (app.selSys == 0)
		{
			if (japan)
			{
				sel_window_draw_sub(app, KEY_DIR_SC_UP, d, menu_sel_str_tbl[70], menu_sel_ans_str_tbl[70], null,
					app.player_max, app.selUse, 14, 0, 0, 4, 0);
			}
			else
			{
				sel_window_draw_sub(app, KEY_DIR_SC_UP, d, e_menu_sel_str_tbl[70], e_menu_sel_ans_str_tbl[70], null,
					app.player_max, app.selUse, 14, 0, 0, 4, 0);
			}
		}
		else
		{
			int	idx = app.scr_hensu[269+app.selUse];
			int	data = app.scr_hensu[3394+idx];
			// The stats below are computed while the highlighted job sits in the current-job slot,
			// so they preview that job. The real value is written back once they are drawn.
			app.scr_hensu[3394+idx] = app.shop_item_list[app.itemIdx];
			__setColor(app, 0xffffff);
			if (japan)
			{
				for (int i = 0; i < 2; i++)
				{
					drawString_sub(app, job_setumei_tbl[app.shop_item_list[app.itemIdx]*2+i], 320, (int)d+26+31*i, 9);
				}
				drawString_sub(app, "ＨＰ", 58, (int)d+98, 8, KEY_DIR_10);
			}
			else
			{
				for (int i = 0; i < 2; i++)
				{
					drawString_sub(app, e_job_setumei_tbl[app.shop_item_list[app.itemIdx]*2+i], 320, (int)d+26+31*i, 9);
				}
				drawString_sub(app, "HP", 58, (int)d+98, 8, KEY_DIR_10);
			}

			// HP adds a two-short value read by sint_get2 and is capped at 99999; the other stats
			// add one short each and are capped at 9999.
			tmp = lv_base_data_get(app, 0, idx, app.scr_hensu[738+idx]) + sint_get2(app, app.scr_hensu, 546+idx, 1131+idx);
			if (tmp > 99999)
			{
				tmp = 99999;
			}
			draw_kazu_ptn(app, tmp, 1, 164, (int)d+102, 0, KEY_DIR_SC_UP, 0, 0xffffff);

			if (japan)
			{
				drawString_sub(app, "ＭＰ", 58, (int)d+98+30, 8, KEY_DIR_10);
			}
			else
			{
				drawString_sub(app, "MP", 58, (int)d+98+30, 8, KEY_DIR_10);
			}
			tmp = lv_base_data_get(app, 1, idx, app.scr_hensu[738+idx]) + app.scr_hensu[554+idx];
			if (tmp > 9999)
			{
				tmp = 9999;
			}
			draw_kazu_ptn(app, tmp, 1, 164, (int)d+102+30, 0, KEY_DIR_SC_UP, 0, 0xffffff);

			if (japan)
			{
				drawString_sub(app, "ＳＴＲ", 248, (int)d+98, 8, KEY_DIR_10);
			}
			else
			{
				drawString_sub(app, "STR", 248, (int)d+98, 8, KEY_DIR_10);
			}
			tmp = lv_base_data_get(app, 2, idx, app.scr_hensu[738+idx]) + app.scr_hensu[562+idx];
			if (tmp > 9999)
			{
				tmp = 9999;
			}
			draw_kazu_ptn(app, tmp, 1, 370, (int)d+102, 0, KEY_DIR_SC_UP, 0, 0xffffff);

			if (japan)
			{
				drawString_sub(app, "ＶＩＴ", 248, (int)d+98+30, 8, KEY_DIR_10);
			}
			else
			{
				drawString_sub(app, "VIT", 248, (int)d+98+30, 8, KEY_DIR_10);
			}
			tmp = lv_base_data_get(app, 3, idx, app.scr_hensu[738+idx]) + app.scr_hensu[570+idx];
			if (tmp > 9999)
			{
				tmp = 9999;
			}
			draw_kazu_ptn(app, tmp, 1, 370, (int)d+102+30, 0, KEY_DIR_SC_UP, 0, 0xffffff);

			if (japan)
			{
				drawString_sub(app, "ＩＮＴ", 458, (int)d+98, 8, KEY_DIR_10);
			}
			else
			{
				drawString_sub(app, "INT", 458, (int)d+98, 8, KEY_DIR_10);
			}
			tmp = lv_base_data_get(app, 4, idx, app.scr_hensu[738+idx]) + app.scr_hensu[586+idx];
			if (tmp > 9999)
			{
				tmp = 9999;
			}
			draw_kazu_ptn(app, tmp, 1, 580, (int)d+102, 0, KEY_DIR_SC_UP, 0, 0xffffff);

			if (japan)
			{
				drawString_sub(app, "ＳＰＤ", 458, (int)d+98+30, 8, KEY_DIR_10);
			}
			else
			{
				drawString_sub(app, "SPD", 458, (int)d+98+30, 8, KEY_DIR_10);
			}
			tmp = lv_base_data_get(app, 5, idx, app.scr_hensu[738+idx]) + app.scr_hensu[578+idx];
			if (tmp > 9999)
			{
				tmp = 9999;
			}
			draw_kazu_ptn(app, tmp, 1, 580, (int)d+102+30, 0, KEY_DIR_SC_UP, 0, 0xffffff);

			app.scr_hensu[3394+idx] = (short)data;

			drag_area_set(0, -screen_ofx, -screen_ofy, screen_width, screen_height, 0, 0, 0, 0, 0, 0, 0, 0);
			if (japan)
			{
				item_list_draw2(app, 138, d+178, 360, KEY_DIR_ANA_ALL3, 0, 80, app.shop_item_list, job_str_tbl, (int)app.itemIdxSta, 4, (int)app.mnuMax,
					1, (int)app.itemIdx, 0, KEY_DIR_9, 0, 14, 3);
			}
			else
			{
				item_list_draw2(app, 138, d+178, 360, KEY_DIR_ANA_ALL3, 0, 80, app.shop_item_list, e_job_str_tbl, (int)app.itemIdxSta, 4, (int)app.mnuMax,
					1, (int)app.itemIdx, 0, KEY_DIR_9, 0, 14, 3);
			}

			x = 0;
			// Page arrows appear only with more than four entries, and their touch areas only
			// while no overlay is open.
			if (app.mnuMax > 4)
			{
				draw_ptn_sub2(app, 244, KEY_DIR_20 - (app.sysTim / 4 % 4), (int)d+292, 100, 100, x, 70, 100, 0, 0, 0, 0, 0, 0);
				draw_ptn_sub2(app, 245, 564 + (app.sysTim / 4 % 4), (int)d+292, 100, 100, x, 70, 100, 0, 0, 0, 0, 0, 0);
				if (app.selEqu == 0)
				{
					sys_key_req(KEY_DIR_SC_UP, x, (int)d+292+2, 84, 60, 1, 2);
					sys_key_req(KEY_DIR_SC_DN, 559, (int)d+292+2, 82, 60, 1, 2);
				}
			}
			// The current page is itemIdxSta/4+1. The total is mnuMax/4 rounded up, so 8 entries
			// give 2 pages and 9 give 3.
			draw_kazu_ptn(app, (int)(app.itemIdxSta / 4 + 1), 1, 310, (int)d+486, 1, 0, 0, 0xffffff);
			draw_ptn(app, 392, 322, (int)d+486);
			tmp = app.mnuMax / 4 + 1;
			if ((app.mnuMax % 4) == 0)
			{
				tmp--;
			}
			draw_kazu_ptn(app, tmp, 1, 346, (int)d+486, 1, 0, 0, 0xffffff);

			if (app.selEqu != 0)
			{
				// Translucent black fill behind the overlay.
				fillRectRGB(0, 0, 640, 960, 0x7f << 24, 0, 1);
				if (app.selEqu == 1)
				{
					if (japan)
					{
						// shop_price_list minus 1 recovers the stored level, so the name carries
						// that job's rank suffix.
						tmp_str[0] = string.Format(menu_sel_str_tbl[68][0], get_job_name(app, app.shop_item_list[app.itemIdx], app.shop_price_list[app.itemIdx]-1));
						tmp_str[1] = menu_sel_str_tbl[68][1];
						sel_window_draw(app, x, SYS_KEY_BUTTON_ON, tmp_str, menu_sel_ans_str_tbl[68], 2, (int)app.selAsk, 14, 0, 5);
					}
					else
					{
						tmp_str[0] = string.Format(e_menu_sel_str_tbl[68][0], get_job_name(app, app.shop_item_list[app.itemIdx], app.shop_price_list[app.itemIdx]-1));
						tmp_str[1] = e_menu_sel_str_tbl[68][1];
						sel_window_draw(app, x, SYS_KEY_BUTTON_ON, tmp_str, e_menu_sel_ans_str_tbl[68], 2, (int)app.selAsk, 14, 0, 5);
					}
				}
				else
				{
					window_draw(app, x, SYS_KEY_BUTTON_ON, 640, 284, 1, 0, 100);
					__setColor(app, 0xffffff);
					setShadowColor(app, 0);
					if (japan)
					{
						drawString_sub(app, string.Format("{0}に転職しました", get_job_name(app, app.shop_item_list[app.itemIdx], app.shop_price_list[app.itemIdx]-1)), 320, 385, 9);
					}
					else
					{
						drawString_sub(app, string.Format("Changed job to {0}!", get_job_name(app, app.shop_item_list[app.itemIdx], app.shop_price_list[app.itemIdx]-1)), 320, 385, 9);
					}
					draw_ptn(app, 204, 600, 510+(app.sysTim/4%5));
					sys_key_req(14, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
				}
			}
		}
	}

	/// <summary>
	/// Back steps one state at a time. An open overlay closes first, the job list returns to member
	/// choice, and member choice restores the main menu before kill_menu.
	/// </summary>
	void menu_job_ret(GameLib app)
	{
		if (app.selEqu == 0)
		{
			if (app.selSys == 0)
			{
				if (japan)
				{
					app.menu_title = "メニュー";
				}
				else
				{
					app.menu_title = "Menu";
				}
				sel_ctrl_sub_init(app, 2, app.selMnu, 12, 3, 1);
				kill_menu();
			}
			else
			{
				if (japan)
				{
					app.menu_title = "転職";
				}
				else
				{
					app.menu_title = "Change Job";
				}
				app.selSys = 0;
			}
		}
		else
		{
			app.selEqu = 0;
		}
	}

	/// <summary>
	/// For each of the four party slots with a member whose model object exists, it loads that
	/// member's equipment into the equ_* fields, scales and places the model, restarts animation 0
	/// and marks the member in btl_model_load_flg.
	/// </summary>
	void menu_skill_soubi_init(GameLib app)
	{
		int	i;
		int	chr_no;

		app.sftKeyChg = 3;
		app.sftKeyChg2 = 0;
		app.show_chr_sel = 1;
		app.show_chr = 0;
		app.show_equ_sel = 0;
		app.selEqu = 3;
		app.selAsk = 0;
		app.genCnt = 5;
		app.selOptSta = 1;
		app.btl_model_del_flg = 0;
		app.btl_model_load_flg = 0;
		for (i = 0; i < 4; i++)
		{
			if (app.scr_hensu[269+i] >= 0)
			{
				chr_no = app.scr_hensu[269+i];
				if (GSYS.cobj_data_obj[chr_no] != null)
				{
					app.equ_wep = app.scr_hensu[514+chr_no];
					app.equ_amr = app.scr_hensu[522+chr_no];
					app.equ_ace = app.scr_hensu[530+chr_no];
					app.equ_hed = app.scr_hensu[3192+chr_no];
					M_postScale(chr_no, 3, 3, 3);
					M_postTranslate2(chr_no, 0, 0, 0);
					chr_btl_animation_all_stop(app, chr_no, -1);
					btl_animation_req(chr_no, 0, 0f, 0);
					app.btl_model_load_flg |= 1 << chr_no;
				}
			}
		}
		// The loop leaves the last member's equipment in equ_*, so the shown member's equipment is
		// loaded again.
		chr_no = app.scr_hensu[269+app.show_chr];
		app.equ_wep = app.scr_hensu[514+chr_no];
		app.equ_amr = app.scr_hensu[522+chr_no];
		app.equ_ace = app.scr_hensu[530+chr_no];
		app.equ_hed = app.scr_hensu[3192+chr_no];
		app.sub_cock_draw_cancel_flg = 1;

		if (japan)
		{
			app.menu_title = "装備";
		}
		else
		{
			app.menu_title = "Equip";
		}
		app.itemIdx = 0;
		app.itemIdxSta = 0;
		soubi_list_set(app, app.scr_hensu[269+app.show_chr], app.selEqu);
		skill_soubi_chk(app, app.scr_hensu[269+app.show_chr]);

		i = 0;
		_cam.x = zukan_cam_tbl[i, 0];
		_cam.y = zukan_cam_tbl[i, 1];
		_cam.z = zukan_cam_tbl[i, 2];
		_rot = Quaternion.Euler(
			zukan_cam_tbl[i, 3],
			zukan_cam_tbl[i, 4],
			zukan_cam_tbl[i, 5]
		);
		field_of_view = zukan_cam_tbl[i, 6];
		// x and y replace the table values, while z, rotation and field of view stay from row 0.
		_cam.x = -1.73f;
		_cam.y = 1.88f;

		add_menu(menu_skill_soubi_ctrl, menu_skill_soubi_draw, menu_skill_soubi_ret);
	}
}
