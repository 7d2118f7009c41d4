using System;
using System.Text;

#if DEBUG
#endif // DEBUG
using UnityEngine;

public partial class gameSystem
{

	private void scr_msg_clr(GameLib app)
	{
		int i;
		int[] scr_msg_clr_tbl_x = { 64,
		76,
		};
		int[] scr_msg_clr_tbl_y = { 186,
		191,
		};
		short[] scr_msg_clr_tbl_flg = { 0x608,
		0x430,
		};
		app.msg_se_flg = 0;
		app.bk_scr_msg_up_flg = 0;
		app.bk_scr_msg_user_x = -1;
		app.bk_scr_msg_user_y = -1;
		msg_skip_wait = 5;
		msg_show_flg = 0;
		app.scr_msg_draw_cnt_old = 0;
		app.scr_msg_draw_cnt = 0;
		app.scr_msg_record = 0;
		app.scr_msg_draw_chk = 0;
		app.scr_msg_draw_flg_cnt = 0;
		app.scr_msg_draw_flg_cnt_max = 0;

		for (i = 0; i < 4; i++)
		{
			app.scr_keep_msg_code_flg[i] = 0;
			app.now_scr_msg[i] = string.Empty;
			app.save_now_scr_msg[i] = string.Empty;
			app.scr_keep_msg_line[i] = 0;
			app.scr_msg_draw_flg[i] = 0;
		}

		for (i = 0; i < 3; i++)
		{
			app.bk_scr_msg[i] = string.Empty;
			app.bk_a_msg[i] = string.Empty;

			if (app.scr_msg[i] != null)
			{
				app.bk_scr_msg[i] = app.scr_msg[i];
				app.bk_a_msg[i] = app.a_msg[i].ToString();
				app.bk_scr_msg_up_flg = app.scr_msg_up_flg;
				app.bk_scr_msg_user_x = app.scr_msg_user_x;
				app.bk_scr_msg_user_y = app.scr_msg_user_y;
			}

			app.scr_msg[i] = string.Empty;
			app.scr_msg_cnt[i] = 0;
		}

		// 吹き出し初期化
		fukidasi_ctrl(app, 254);
		app.scr_msg_put_cnt = 0;
		app.scr_msg_cnt_max = 0;
		app.rnd_line_sta = 10;
		app.rnd_line_end = 0;
		app.rnd_idx = -1;
		app.can_idx = -1;
		app.kaiwa_sel_flg = 0;
		app.sel_cnt = 0;
		app.sel_idx = app.uin_cnt = app.uin_cnt_max = 0;

		app.scr_msg_wait_cnt = 0;
		app.scr_msg_wait = 0;
		app.scr_msg_wait_mode = 0;
		app.scr_msg_line = 0;
		app.scr_msg_x = scr_msg_clr_tbl_x[app.scr_hensu[7]];
		app.scr_msg_y = scr_msg_clr_tbl_y[app.scr_hensu[7]];
		app.uin_posi[0][2] = 0;
		app.msgFlg = scr_msg_clr_tbl_flg[app.scr_hensu[7]];
		app.cur_center_flg = 0;
		app.cur_msg_len = 0;
		app.msg_null_flg = 1;
		app.scr_msg_up_flg = 0;
		app.a_msg[0].Length = 0;
		app.a_msg[1].Length = 0;
		app.a_msg[2].Length = 0;
		app.sync_time = 90;	// 3.0秒
		app.scr_yad_flg = 0;
		app.scr_tp_add_flg = 0;
		app.scr_font_size = -1;
		app.scr_msg_user_x = -1;
		app.scr_work32 = 0;
		app.scr_msg_sel_wait = 0;

		for (i = 0; i < app.tbox_wep_param.Length; i++)
		{
			app.tbox_wep_param[i] = 0;
		}

		app.bup_all_clr_flg = 0;
		app.time_f = 0.0f;

	}
	
	//-----------------------------------------------------------------------------
	/**
	 * @brief		変数使用チェックをする際に変数を分析した上で値を取得
	 * @param		hensu_no			変数No.
	 * 				num					変数の値
	 * @retval		取得変数
	 * @note		
	 */
	//-----------------------------------------------------------------------------
	private int hensu_chk_data_get(GameLib app, int hensu_no, int num)
	{

		int chk_hensu;

		chk_hensu = app.scr_hensu[hensu_no];

		switch (hensu_no)
		{
			case 91:
				chk_hensu = -1;
				for (int idx = 0; idx < 6; idx++)
				{
					if (app.scr_hensu[269 + idx] == num)
					{
						chk_hensu = num;
						break;
					}
				}
				break;
			case 92:
				if (chk_hensu != (int)(app.gchr_muki[app.plyIdx]))
				{
					chk_hensu = app.gchr_muki[app.plyIdx] & 0xff;
				}
				break;
			case 34:
				chk_hensu = 0;
				break;
			case 32:
				chk_hensu = 1;
				if (ad_disable_chk() == false)
				{
					chk_hensu = 0;
				}
				break;
			case 33:
				chk_hensu = 0;
				if (all_chr_soubi_chk(app, 348, 0) != 0)
				{
					chk_hensu = 1;
				}
				break;
			case 43:
				// ステータスからいちばん高いものを検索し値を取ってくる
				int[] check_status_num = { 0, 1, 2, 3, };
				int change_num;
				int toNum;
				int fromNum;
				int changeCnt_max;
				int check_value_over = 85;
				changeCnt_max = check_status_num.Length;
				for (int idx = 0; idx < changeCnt_max - 1; idx++)
				{
					for (int changeCnt = changeCnt_max - 1; changeCnt > idx; changeCnt--)
					{
						toNum = app.scr_hensu[39 + check_status_num[changeCnt]];
						fromNum = app.scr_hensu[39 + check_status_num[changeCnt - 1]];
						// 大きい方がいちばんえらい
						if (fromNum < toNum)
						{
							change_num = check_status_num[changeCnt];
							check_status_num[changeCnt] = check_status_num[changeCnt - 1];
							check_status_num[changeCnt - 1] = (short)change_num;
						}
					}
				}
				if (app.scr_flg[187] != 0)
				{
					check_value_over = 100;
				}
				if (app.scr_hensu[39 + check_status_num[0]] >= check_value_over)
				{
					chk_hensu = check_status_num[0];
				}
				else
				{
					chk_hensu = 99;	// 普通以下のステータスしかないと思われ（汗）
				}
				break;
		}
		return chk_hensu;
	}

	//-----------------------------------------------------------------------------
	/**
	 * @brief		変数使用チェックをする
	 * @param		hensu_no			変数No.
	 * 				num					変数の値
	 * 				mode				チェック判定
	 * @retval		成立なら1
	 * @note		
	 */
	//-----------------------------------------------------------------------------
	private int chk_hensu(GameLib app, int hensu_no, int num, int mode)
	{

		int chk_hensu;
		int chk_val;	// check value
		int c_val;
		int c_idx;

		chk_hensu = hensu_chk_data_get(app, hensu_no, num);

		switch (mode)
		{
			case 229:	// 0XXイコール
			case 230:	// 0XX対象
				c_val = 0;
				c_idx = 1;
				while (c_idx <= 10000)
				{
					c_val = (num / c_idx) % 10;
					if (c_val != 0)
					{
						break;
					}
					c_idx = c_idx * 10;
				}
				chk_val = (chk_hensu / c_idx) % 10;
				if (mode == 230)
				{	// 対象
					if (chk_val == c_val)
					{
						return 1;
					}
				}
				else
				{	// イコール
					if (chk_val != c_val)
					{
						return 1;
					}
				}
				break;
			case 251:	// 指定の変数が定数と同じ場合を成立とする（大・小・イコール
				if (chk_hensu >= num)
				{
					return 1;
				}
				break;
			case 250:	// 指定の変数が定数と同じ場合を成立とする（大・小・イコール
				if (chk_hensu <= num)
				{
					return 1;
				}
				break;
			case 249:	// 指定の変数が定数より大きい場合を成立とする（大・小・イコール
				if (chk_hensu > num)
				{
					return 1;
				}
				break;
			case 248:	// 指定の変数が定数より小さい場合を成立とする（大・小・イコール
				if (chk_hensu < num)
				{
					return 1;
				}
				break;
			case 247:	// 指定の変数が定数と同じ場合を成立とする
				if (chk_hensu == num)
				{
					return 1;
				}
				break;
			case 246:	// 指定の変数が定数と違う場合を成立とする
				if (chk_hensu != num)
				{
					return 1;
				}
				break;
		}
		return 0;
	}

	//-----------------------------------------------------------------------------
	/**
	 * @brief		データの内容を調べて値が一致していたら1
	 * @param		chk_code			チェック対象格納アドレス番号
	 * 				param				チェック基準値
	 * @retval		1/0
	 * @note		
	 */
	//-----------------------------------------------------------------------------
	private int chk_data(GameLib app, int chk_code, int param, int cnt)
	{
		int r_code = 0;
		app.item_chk_cnt = cnt;
		if (item_chk(app, chk_code, 2) == param)
		{
			r_code = 1;
		}
		return r_code;
	}

	//-----------------------------------------------------------------------------
	/**
	 * @brief		フラグ使用チェックをする際にフラグを分析した上で値を取得
	 * @param		flg_no			フラグNo.
	 * 				num					フラグの値
	 * @retval		取得変数
	 * @note		
	 */
	//-----------------------------------------------------------------------------
	private int flg_chk_data_get(GameLib app, int flg_no, int num)
	{
		int chk_flg;
		chk_flg = app.scr_flg[flg_no];
		return chk_flg;
	}

	//-----------------------------------------------------------------------------
	/**
	 * @brief		フラグ使用チェックをする
	 * @param		flg_no			フラグNo.
	 * 				num					変数の値
	 * 				mode				チェック判定
	 * @retval		成立なら1
	 * @note		
	 */
	//-----------------------------------------------------------------------------
	private int chk_flg(GameLib app, int flg_no, int num, int mode)
	{
		int chk_flg = flg_chk_data_get(app, flg_no, num);
		switch (mode)
		{
			case 245:	// 指定のフラグが定数と同じ場合を成立とする（大・小・イコール
				if (chk_flg >= num)
				{
					return 1;
				}
				break;
			case 244:	// 指定のフラグが定数と同じ場合を成立とする（大・小・イコール
				if (chk_flg <= num)
				{
					return 1;
				}
				break;
			case 243:	// 指定のフラグが定数より大きい場合を成立とする（大・小・イコール
				if (chk_flg > num)
				{
					return 1;
				}
				break;
			case 242:	// 指定のフラグが定数より小さい場合を成立とする（大・小・イコール
				if (chk_flg < num)
				{
					return 1;
				}
				break;
			case 241:	// 指定のフラグが定数と同じ場合を成立とする
				if (chk_flg == num)
				{
					return 1;
				}
				break;
			case 240:	// 指定のフラグが定数と違う場合を成立とする
				if (chk_flg != num)
				{
					return 1;
				}
				break;
		}
		return 0;
	}
	//-----------------------------------------------------------------------------
	/**
	 * @brief		条件データ先頭アドレスから実行条件をチェックする
	 * @param		start_idx	条件データ先頭アドレス
	 * 				base_size	条件部までのサイズ
	 * 				makFlg		書き込みフラグ（0：読み込み中、1：書き込み中、2：ループ処理
	 * @note		
	 */
	//-----------------------------------------------------------------------------
	private int scr_action_chk(GameLib app, int start_idx, int base_size, int makFlg)
	{
		return scr_action_chk_sub(app, start_idx, base_size, makFlg, 0);
	}

	//-----------------------------------------------------------------------------
	/**
	 * @brief		条件データ先頭アドレスから実行条件をチェックする
	 * @param		start_idx	条件データ先頭アドレス
	 * 				base_size	条件部までのサイズ
	 * 				makFlg		書き込みフラグ（0：読み込み中、1：書き込み中、2：ループ処理
	 * 				chk_mode	0ならフラグ等の変化も実行する
	 * @retval		成立した条件の先頭アドレス、不成立なら-1
	 * @note		
	 */
	//-----------------------------------------------------------------------------
	private int scr_action_chk_sub(GameLib app, int start_idx, int base_size, int makFlg, int chk_mode)
	{
		int i, cod, cod2, arg, cnt, cnt2, ex, hit_f, chk_type;
		int item_cnt, chr_no, chr_hit, chr_cmd, chk_val;
		int hit_nx, hit_ny, hit_sx, hit_sy;
		bool debug_f;
		int hitChk = 0;
		int put_skip_f;
		int otoshiana_f = 0;
		int map_age_flg = 0;

		start_idx &= 0xffff;
		app.set_par_flg = 0;
		app.makFlgCnt = 0;
		app.makWorpCnt = 0;
		app.makObjCnt = app.makMstCnt = 0;
		app.makMedalCnt = 0;

		if (makFlg == 2)
		{
			start_idx = app.scr_hensu[2] & 0xffff;
			app.scr_hensu[3] = 0;
			if (app.scr_hensu[11] != app.plyIdx &&
			app.scr_hensu[11] != 200)
			{
				hitChk = 1;
			}
		}

		i = start_idx;		// ターゲットアドレス格納（計算用ではない）
		cod = get_byte_code(app, start_idx);		// 条件かたまりの先頭コード読込
		if (makFlg == 2 && cod == 254)
		{	// きれいに終了なら
			app.scr_hensu[2] = 0;
			return -1;
		}

		hit_f = 1;	// ヒットフラグ
		put_skip_f = 0;
		if (get_byte_code(app, start_idx + 1) == 13 && app.scr_flg[2] != 0)
		{
			put_skip_f = 1;
		}
		start_idx += base_size;		// データの固定部分だけ飛ばす
		while (true)
		{
			// 実行条件を１つずつチェックする
			cod2 = get_byte_code(app, start_idx);
			if (cod2 == 255 || cod2 == 254 || cod2 == 228)
			{
				if (hit_f == 1 && hitChk == 1 && otoshiana_f == 0)
				{
					hit_f = 0;
				}
				otoshiana_f = 0;
				if (makFlg == 1 || ((hit_f == 0) && (cod2 != 254)))
				{	// 条件かたまりのチェックが終わったら
					if (makFlg == 1)
					{
						if (cod == 228)
						{
							cnt = get_byte_code(app, i + 3);
							cnt = cnt >> 4;
							if ((map_age_flg != 0) || (cnt == 13))
							{
								if (cnt == 13)
								{
									app.makWorpIdx[app.makWorpCnt] = hit_f == 1 ? i : 0;
									app.makWorpCnt++;
								}
								else if (cnt == 1)
								{
									app.makMstIdx[app.makMstCnt] = hit_f == 1 ? i : 0;
									app.makMstCnt++;
								}
								else
								{
									app.makObjIdx[app.makObjCnt] = hit_f == 1 ? i : 0;
									app.makObjCnt++;
								}
							}
						}
						else if (app.makFlgCnt < 200)
						{
							app.makFlgIdx[app.makFlgCnt++] = (hit_f == 1 ? i : 0);
						}
						if (cod2 == 254)
						{
							return (0);
						}
					}
					hit_f = 1;	// 初期化。
					put_skip_f = 0;
					if (get_byte_code(app, start_idx + 1) == 13 && app.scr_flg[2] != 0)
					{
						put_skip_f = 1;
					}
					i = start_idx;
					start_idx += base_size;
					cod = cod2;
					map_age_flg = 0;
				}
				else
				{
					if (makFlg == 2)
					{
						app.scr_hensu[2] = (short)start_idx;
					}
					if (hit_f != 0)
					{
						return (i);
					}
					else
					{
						return -1;
					}
				}
			}
			else
			{
				chk_val = 0;
				arg = 0;
				switch (cod2)
				{
					case 253:		// フラグがオンか
						chk_val = 1;
						goto case 252;
					case 252:		// フラグがオフか
						ex = -1;
						arg = 1;		// 次の引数へ
						do
						{
							if (ex != -1)
							{
								if (chk_val != 0)
								{
									if (ex >= 6 && ex <= 9)
									{	// パーティ
										chk_val = app.scr_flg[ex] | (1 << app.scr_flg[10]);
									}
									else
									{
										chk_val = 1;
									}
								}
								if (ex == 54)
								{
									if (world_flg_ride_map_get(app, 1) != chk_val)
									{
										hit_f = 0;
									}
								}
								else if (ex == 65)
								{
									if (world_flg_ride_map_get(app, 3) != chk_val)
									{
										hit_f = 0;
									}
								}
								else if (ex == 58)
								{
									if (world_flg_ride_map_get(app, 2) != chk_val)
									{
										hit_f = 0;
									}
								}
								else
								{
									if (app.scr_flg[ex] != chk_val)
									{
										hit_f = 0;
									}
								}
							}
							cod2 = get_byte_code(app, start_idx + arg);	// 引数の中身取得
							if (cod2 < 228)
							{
								ex = get_byte_code(app, start_idx + arg);
								arg++;
							}
						}
						while (cod2 < 228);
						break;
					case 240:
					case 241:
					case 242:
					case 243:
					case 244:
					case 245:
						chk_type = cod2;
						cod2 = get_byte_code(app, start_idx + 1);
						ex = get_byte_code(app, start_idx + 2);
						if (chk_flg(app, cod2, ex, chk_type) == 0)
						{
							hit_f = 0;
						}
						arg = 3;
						break;
					case 229:
					case 230:
					case 246:
					case 247:
					case 248:
					case 249:
					case 250:
					case 251:
						debug_f = true;
						chk_type = cod2;
						cod2 = get_byte_code(app, start_idx + 1);
						ex = get_byte_code(app, start_idx + 2);
						if (cod2 == 307 && chk_type == 247)
						{
							if (app.scr_flg[230 + ex] == 0)
							{
								app.scr_hensu[307] = chk_event(app, 4, app.scr_hensu[299]);
							}
							else
							{
								app.scr_hensu[307] = 9999;
							}
						}
						if (debug_f && chk_hensu(app, cod2, ex, chk_type) == 0)
						{
							hit_f = 0;
						}
						arg = 3;
						break;
					case 239:		// 道具チェック
						item_cnt = 1;
						cnt2 = get_byte_code(app, start_idx + 1);
						cod2 = get_byte_code(app, start_idx + 2);
						cnt = get_byte_code(app, start_idx + 3);
						arg = 4;
						ex = get_byte_code(app, start_idx + 4);
						if (ex < 228)
						{	// 5byte目にデータ有れば個数として使う
							item_cnt = ex;
							arg++;
						}
						if (chk_data(app, item_base_tbl[cnt2] + cod2, cnt, item_cnt) == 0)
						{
							hit_f = 0;
						}
						break;
					case 238:
						otoshiana_f = 1;
						goto case 237;
					case 237:		// キャラチェック
						chr_no = cod2 - 237;
						arg = 1;
						chr_hit = 0;
						app.chkChrHit = -1;
						while (true)
						{
							cnt = get_byte_code(app, start_idx + arg);
							if (cnt < 228)
							{
								if (app.scr_hensu[10 + chr_no] == (short)cnt)
								{
									chr_hit = 1;
									app.chkChrHit = arg - 1;
								}
							}
							else
							{
								if (hit_f != 0)
								{
									hit_f = chr_hit;
								}
								break;
							}
							arg++;
						}
						break;
					case 231:		// タッチ
						cod2 = cnt = get_byte_code(app, start_idx + 1);
						debug_f = false;
						arg = 4;
						hit_nx = get_byte_code(app, start_idx + 2) * 64;
						hit_ny = get_byte_code(app, start_idx + 3) * 64;
						if ((cnt & 0x0f) == 1)
						{
							arg = 6;
							hit_sx = get_byte_code(app, start_idx + 4) * 64;
							hit_sy = get_byte_code(app, start_idx + 5) * 64;
							if (app.scr_hensu[294] >= hit_nx
							&& app.scr_hensu[294] <= (hit_nx + hit_sx)
							&& app.scr_hensu[295] >= hit_ny
							&& app.scr_hensu[295] <= (hit_ny + hit_sy))
							{
								debug_f = true;
							}
						}
						else
						{
							if (app.scr_hensu[294] == hit_nx && app.scr_hensu[295] == hit_ny)
							{
								debug_f = true;
							}
						}
						if (debug_f == false)
						{	// 条件が一致してなければ
							hit_f = 0;
						}
						break;
					case 236:		// イベントヒット
						if (hit_f != 0)
						{
							app.makParCnt = 0;
							app.set_par_flg = 1;
						}
						arg = 1;
						while (true)
						{
							cod2 = get_byte_code(app, start_idx + arg);	// 引数の中身取得
							if (cod2 < 228)
							{
								if (chk_mode == 0 && hit_f != 0)
								{
									app.makParDat[app.makParCnt++] = (sbyte)cod2;
								}
							}
							else
							{
								break;
							}
							arg++;
						}
						break;
					case 235:		// フラグ変化
						if (chk_mode == 0 && hit_f != 0 && put_skip_f == 0)
						{
							cod2 = get_byte_code(app, start_idx + 1);
							cnt = get_byte_code(app, start_idx + 2);
							if (cod2 >= 6 && cod2 <= 9)
							{	// パーティのフラグはビットで管理する
								if (cnt != 0)
								{
									cnt = app.scr_flg[cod2] | (1 << app.scr_flg[10]);
								}
								else
								{
									cnt = app.scr_flg[cod2] & (~(1 << app.scr_flg[10]));
								}
							}

							app.scr_flg[cod2] = (sbyte)(cnt);
							app.chrMakChk = true;
						}
						arg = 3;
						break;
					case 234:		// 変数変化
						if (chk_mode == 0 && hit_f != 0 && put_skip_f == 0)
						{
							cod2 = get_byte_code(app, start_idx + 1);
							cnt = get_byte_code(app, start_idx + 2);
							app.scr_hensu[cod2] = (short)(cnt);
							app.chrMakChk = true;
						}
						arg = 3;
						break;
					case 233:		// 道具
						if (chk_mode == 0 && hit_f != 0 && put_skip_f == 0)
						{
							cod2 = get_byte_code(app, start_idx + 1);
							cnt = get_byte_code(app, start_idx + 2);
							item_chk(app, cod2, cnt);
						}
						arg = 3;
						break;
					case 232:		// chrの生存フラグ
						chr_cmd = get_byte_code(app, start_idx + 1);
						arg = 2;
						while (true)
						{
							cod2 = get_byte_code(app, start_idx + arg);
							if (cod2 < 228)
							{
								if (chk_mode == 0 && hit_f != 0 && put_skip_f == 0)
								{
									if (chr_cmd == 0)
									{	// 表示
										app.gchr_flg[cod2] &= ~16;
										gchr_Reset(app, cod2);
										chr_idx_search(app, cod2, app.gchr_x[cod2], app.gchr_y[cod2], 1);
										app.map_rewrite_flg = 1;
										otoshiana_f = 1;
									}
									else if (chr_cmd == 1)
									{	// 敵対
										app.gchr_flg[cod2] |= 2 | 64 | 128;
									}
									else if (chr_cmd == 2)
									{	// 友好
										app.gchr_flg[cod2] &= ~(2 | 64 | 128);
									}
								}
								arg++;
							}
							else
							{	// データ終わり
								break;
							}
						}
						break;
					default:
						break;
				}
				start_idx += arg;
				if (arg == 0)
				{	// 不明な命令なら抜ける
					break;
				}
			}
		}
		return 0;
	}

	//-----------------------------------------------------------------------------
	/**
	 * @brief		指定したシナリオ命令を探す
	 * @param		start	検索スタート
	 * 				dat		探したいシナリオ命令
	 * @retval		見つけた位置、終端まで見つからなければ-1
	 * @note		
	 */
	//-----------------------------------------------------------------------------
	private int chk_scr_dat(GameLib app, int start_idx, int chk_dat)
	{
		int i;
		int cod = chk_dat & 0xff;

		while (true)
		{
			i = get_scr_code(app, start_idx, 0);
			if (i == 255 && (app.scr_data[start_idx + 1] & 0xff) == 252)
			{	// 終点
				return -1;
			}
			if (i == cod)
			{
				return start_idx;
			}
			start_idx++;
		}
	}


	//-----------------------------------------------------------------------------
	/**
	 * @brief		指定したメッセージ番号のメッセージ命令を探す
	 * @param		start		検索スタート
	 * 				chknum		探したいメッセージ番号
	 * @retval		見つけたメッセージ番号の次の位置、見つからなければ-1
	 * @note		9999番は常に一致とする
	 */
	//-----------------------------------------------------------------------------
	private int chk_scr_msg(GameLib app, int start, int chknum)
	{
		int i = -1;
		int ra = -1;
		int ri, rb;
		StringBuilder num = new StringBuilder(string.Empty);

		app.scr_now_chk_msg = -1;

		if (start < 0)
		{
			start &= 0xffff;
		}
		do
		{
			start = chk_scr_dat(app, start, 92);
			if (start >= 0)
			{
				ri = 1;
				rb = 0;
				do
				{
					ra = get_scr_code(app, start + ri, 0);
					if ((ra >= '0') && (ra <= '9'))
					{	// ０〜９
						num.Append((char)ra);
						ri++;
					}
					else
					{
						rb = 1;
					}
				} while (rb == 0);
				if (ra == 0)
				{	// 番号の終端
					try
					{
						ra = Int32.Parse(num.ToString());
					}
					catch (Exception)
					{
						ra = 0;
					}
					num.Length = 0;
					if (ra == chknum || ra == 9999)
					{
						i = start + ri + 1;
						app.scr_now_chk_msg = ra;
					}
				}
				start++;
			}
		} while ((i == -1) && start >= 0);
		return i;
	}

	//-----------------------------------------------------------------------------
	/**
	 * @brief		取得コマンドの解析
	 * @param		str					取得データ
	 * 				br_idx				取得データ中のどこからはじめるか
	 * 				mode				判定する形態
	 * @retval		1：引数終わり、0：引数が続く
	 * @note		
	 */
	//-----------------------------------------------------------------------------
	private int cmd_dat_get(GameLib app, sbyte[] str, int br_idx, int mode = 0)
	{
		string str_wk = string.Empty;
		int chk_end;
		int i, bk_idx;
		sbyte cod;

		app.str_num_idx = bk_idx = br_idx;
		app.str_end_cod = (char)0;
		i = 0;
		chk_end = 1;

		for (; i < 4; br_idx++)
		{
			cod = str[br_idx];
			switch (i)
			{
				case 0:
					if (cod == '(' || cod == ',')
					{
						bk_idx = br_idx;
						i = 1;
					}
					bk_idx++;
					break;
				case 1:
					if (cod == '=')
					{
						app.get_cmd = sjis_to_unicode(str, bk_idx, br_idx - bk_idx);
						bk_idx = br_idx + 1;
						i = 2;
					}
					else
					{
						if (mode == 1)
						{
							if (cod == ',' || cod == ')')
							{
								app.get_cmd = string.Empty;
								goto case 2;
							}
						}
					}
					break;
				case 2:
					if (cod == ',' || cod == ')')
					{
						str_wk = sjis_to_unicode(str, bk_idx, br_idx - bk_idx + 1);
						app.get_dat = str_num_get(app, str_wk, 0, ",)", 0);
						if (cod == ',')
						{
							app.str_num_idx = br_idx;
							chk_end = 0;
							i = 4;
						}
						else
						{
							i = 3;
						}
					}
					break;
				case 3:
					if (cod == '\\')
					{
						app.str_num_idx = br_idx;
						i = 4;
					}
					else
					{
						if (cod == '(')
						{
							app.str_num_idx = br_idx;
							i = 4;
							chk_end = 0;
						}
					}
					break;
				default:
					break;
			}
		}
		return chk_end;
	}

	//-----------------------------------------------------------------------------
	/**
	 * @brief		メッセージゲーム用の戦闘データの作成
	 * @note		
	 */
	//-----------------------------------------------------------------------------
	private void msg_game_set(GameLib app)
	{
		int i;
		int mode = 0;
		int enemy_num = -1;
		int end_code;

		btl_wait_jyoken_reset(app);
		initMessageGameWait(app);
		app.scr_msg_idx++;
		app.scr_hensu[276] = 2;
		i = 0;
		while (i == 0)
		{
			i = cmd_dat_get(app, app.scr_data, app.scr_msg_idx, mode);
			if (app.get_cmd == "G")	// Grid:編成
			{
				app.scr_hensu[277] = (short)app.get_dat;
				enemy_num = app.get_dat;
			}
			else if (app.get_cmd == "P")
			{
				app.scr_hensu[317] = (short)app.get_dat;
			}
			else if (app.get_cmd == "F")	// FIELD
			{
				app.scr_btl_field = (short)app.get_dat;
			}
			else if (app.get_cmd == "W")
			{	//戦闘台詞
				app.scr_btl_wait_idx++;
				app.scr_btl_wait[app.scr_btl_wait_idx] = (short)app.get_dat;
			}
			else if (app.get_cmd == "D")
			{	//戦闘台詞　判定値
				app.scr_btl_wait_dat[app.scr_btl_wait_idx] = app.get_dat;
			}
			else if (app.get_cmd == "C")
			{	//戦闘台詞　wait_chr
				app.scr_btl_wait_chr[app.scr_btl_wait_idx] = (short)btl_chr_idx_get(app, app.get_dat);
			}
			else if (app.get_cmd == "L")
			{	//戦闘台詞　ラベル設定
				app.scr_btl_wait_label[app.scr_btl_wait_idx] = app.get_dat;
			}
			else if (app.get_cmd == "I")
			{
			}
			else if (app.get_cmd == "K" || app.get_cmd == "TOP" || app.get_cmd == "NXT")
			{	//キャラ順変更
				if (app.get_dat >= 210 && app.get_dat <= 223)
				{
					int chr_idx;
					int now_next;
					chr_idx = btl_chr_idx_get(app, app.get_dat);
					now_next = 0;
					if (app.get_cmd == "NXT")
					{
						now_next = 1;
					}
					if (app.btl_pha == 5)
					{
						now_next++;		// 戦闘後の連戦時には1つずれる
					}
					app.btl_que_chr_pos_ini[now_next] = chr_idx;
					btl_que_chr_pos_set(app, chr_idx, now_next);
				}
			}
			else if (app.get_cmd == "KS")
			{
			}
			else if (app.get_cmd == "COM")
			{	//Command
				switch (app.get_dat)
				{
					case 4:
						app.btl_tut_flg = 1;
						goto case 2;
					case 2:
						app.scr_btl_sakusen_lock = 1;
						break;
					case 9:
						app.btl_tut_flg = 0;
						goto case 3;
					case 3:
						app.scr_btl_sakusen_lock = 0;
						break;
					case 5:
					case 6:
						app.btl_last_flg = (short)app.get_dat;
						break;
					case 7:	// 入れ替え不可
						app.que_irekae_lock = 1;
						break;
				}
			}
			else if (app.get_cmd == "US")
			{	//Use Skill
				app.btl_skl_use_select = (short)app.get_dat;
			}
			else if (app.get_cmd == "ND")
			{	//No Death
				int chr_idx = btl_chr_idx_get(app, app.get_dat);
				app.btl_chr_no_death = (app.btl_chr_no_death | (1 << chr_idx));
			}
			else if (app.get_cmd == "OD")
			{	//キャラ一回だけ死
				int chr_idx = btl_chr_idx_get(app, app.get_dat);
				app.btl_chr_one_death = (app.btl_chr_one_death | (1 << chr_idx));
			}
			else if (app.get_cmd == "EC")
			{
				int chr_idx = btl_chr_idx_get(app, app.get_dat);
				app.btl_end_chr = chr_idx;
			}
			else if (app.get_cmd == "TGT")
			{
				int chr_idx = btl_chr_idx_get(app, app.get_dat);
				app.btl_eve_target = (short)chr_idx;
			}
			else if (app.get_cmd == "SC")
			{
				int chr_idx = btl_chr_idx_get(app, app.get_dat);
				app.btl_menu_sel_chr = app.btl_menu_sel_chr | (1 << chr_idx);
			}
			else if (app.get_cmd == "EX")
			{
			}
			else if (app.get_cmd == "TK0US")
			{
				app.toki_btl_skl_use_select[0] = (short)app.get_dat;
			}
			else if (app.get_cmd == "TK1US")
			{
				app.toki_btl_skl_use_select[1] = (short)app.get_dat;
			}
			else if (enemy_num == 12)
			{
				setParaMessageGameWait(app, app.get_cmd, app.get_dat);
				mode = 1;
			}
			app.scr_msg_idx = app.str_num_idx;	//つぎの引数命令に移す
		}
		end_code = app.scr_data[app.scr_msg_idx + 1] & 0xff;
		if (end_code == 75)
		{
			app.scr_msg_idx += 2;
		}
		else if (end_code == 69)
		{	// キー待ちしてから再開する
			sys_msg_key_wait_req = 1;
			app.scr_msg_idx_mem = app.scr_msg_idx;
			app.scr_msg_idx = -1;
		}
		if (app.scr_hensu[277] != 5)
		{
			app.name_win_cod = 999;
		}
		bup_set(app, 0, 3);
		app.sftKeyChg = 0;
		app.sftKeyChg2 = 0;
	}
	//-----------------------------------------------------------------------------
	/**
	 * @brief		条件によって移動する場所が変更になったら変更する
	 * @note		
	 */
	//-----------------------------------------------------------------------------
	private void msg_jmp_chk(GameLib app)
	{
		int cnt;

		// 条件付きジャンプ
		if (app.msg_if_jyoken != -1)
		{
			if (app.msg_if_jyoken >= 0
			&& app.msg_if_jyoken <= 1
			&& app.msg_if_jyoken < app.msg_if_jmp_cnt)
			{
				if (app.msg_if_jmp_lavel[app.msg_if_jyoken] > 0)
				{
					if (app.msg_if_jmp_lavel_adr[app.msg_if_jyoken] != 0)
					{
						// アドレス指定のジャンプ
						app.msg_jmp_flg = 3;
					}
					else
					{
						app.msg_jmp_flg = 1;
					}
					app.msg_jmp_lavel = app.msg_if_jmp_lavel[app.msg_if_jyoken];
					app.msg_jmp_map = app.msg_if_jmp_map[app.msg_if_jyoken];
					app.msg_jmp_x = app.msg_if_jmp_x[app.msg_if_jyoken];
					app.msg_jmp_y = app.msg_if_jmp_y[app.msg_if_jyoken];
					app.msg_jmp_muki = app.msg_if_jmp_muki[app.msg_if_jyoken];
				}
			}
			app.msg_if_jyoken = -1;
			app.uin_sindo = app.sel_idx = app.uin_cnt = app.uin_cnt_max = 0;
		}

		// 飛ぶフラグ展開して飛ぶ
		if (app.msg_jmp_flg != 0)
		{
			if (app.msg_jmp_flg != 3)
			{
				cnt = app.msg_jmp_lavel - 10000;
				if (cnt >= 0 && cnt < 170)
				{
					flg_eve_sys_set(app, app.scr_hensu[275]);
					app.map_msg_eve = (app.scr_hensu[275] = (short)cnt);
				}
				app.scr_hensu[293] = (short)app.msg_jmp_lavel;
			}

			if (app.msg_jmp_map == app.scr_hensu[299])
			{
				if (app.scr_msg_idx == -1)
				{	// 開始アドレスを戻す
					app.scr_msg_idx = app.scr_msg_idx_mem;
				}
				if (app.msg_jmp_flg == 3)
				{	// アドレス指定
					app.scr_msg_idx = app.msg_jmp_lavel;
				}
				else if (app.msg_jmp_flg == 2)
				{
					cnt = app.scr_hensu[306];
					app.scr_msg_idx = chk_scr_msg(app, cnt, app.msg_jmp_lavel);
				}
				else
				{
					app.scr_msg_idx = chk_scr_msg(app, app.scr_msg_idx, app.msg_jmp_lavel);
					if (app.scr_msg_idx == -1)
					{
						app.scr_msg_idx = chk_scr_msg(app, app.scr_hensu[306], app.msg_jmp_lavel);
					}
					if (app.scr_msg_idx == -1)
					{
						app.scr_msg_idx = chk_scr_msg(app, app.scr_hensu[5800], app.msg_jmp_lavel);
					}
				}
				if (app.msg_jmp_x >= 0)
				{	// キャラの移動
					chara_worp(app, (short)(app.msg_jmp_x * 64), (short)(app.msg_jmp_y * 64), (sbyte)app.msg_jmp_muki);
					app.msg_jmp_x = -1;
				}
				app.scr_hensu[293] = 9999;
			}
			else
			{	// マップを飛ぶ
				app.scr_hensu[6] = 6;
				app.worpPosX = app.msg_jmp_x * 64;
				app.worpPosY = app.msg_jmp_y * 64;
				app.worpMuki = (sbyte)app.msg_jmp_muki;
				app.worpMap = app.msg_jmp_map;
				app.worpFlg = 2;
				app.mes_worp_flg = 1;
			}
			app.msg_jmp_flg = 0;
			app.uin_sindo = app.sel_idx = app.uin_cnt = app.uin_cnt_max = 0;
		}
	}
}
