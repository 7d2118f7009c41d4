/*
 * Collision and lookup helpers that all work on the shared GameLib's parallel per-character and
 * per-warp arrays. They cover map or view-area bounds tests, warp zone hits, character hit
 * searches, the nearest-monster pick, facing and speed-by-direction tables, and a per-frame reset
 * of scroll and map-cell work. gctrl_chr_idx_search_sub calls gctrl_worp_hit_chk first. A warp hit
 * copies the destination into the dedicated warp character worp_chr_idx and fills
 * makParCnt/makParDat, worpPosAddX/Y, worp_name_bk and worp_bit_bk. It also sets worp_on_flg and
 * worp_hit_idx for code run after it.
 */
using UnityEngine;
#pragma warning disable CS0219

public partial class gameSystem {

	// マップ外範囲チェック
	bool map_over_chk(gameSystem.GameLib app, int num, int		x, int		y)
	{
		int		view_idx;
		int		spx, spy, epx, epy;

		// Bounds default to the whole map, but a view area index of 0 or more replaces them with
		// that area's scroll min/max divided by USER_KEY_BUTTON_MAX; min edges are inclusive and
		// max edges exclusive, so true means outside.
		spx = spy = 0;
		epx = app.map_size_x;
		epy = app.map_size_y;

		view_idx = gctrl_v2_chr_view_idx_area_get(app, num);
		if (view_idx >= 0)
		{
			spx = app.v2_scr_min_x[view_idx] / USER_KEY_BUTTON_MAX;
			spy = app.v2_scr_min_y[view_idx] / USER_KEY_BUTTON_MAX;
			epx = app.v2_scr_max_x[view_idx] / USER_KEY_BUTTON_MAX;
			epy = app.v2_scr_max_y[view_idx] / USER_KEY_BUTTON_MAX;
		}

		if (x < spx || x >= epx || y < spy || y >= epy) { return true; }

		return false;
	}
	
	/// <summary>
	/// Passes when the character's centre lies strictly within half the warp's size of the warp's
	/// centre and sub_dis_get's centre distance is below the distance to (half widths summed, half
	/// heights summed). Example: a 64x64 character at (100,200) has centre (132,232); a 64x64 warp
	/// at (120,210) has centre (152,242); 20&lt;32 and 10&lt;32, so the distance test runs.
	/// </summary>
	bool worp_area_in_chk(gameSystem.GameLib app, int num, int i)
	{
		bool ret = false;
		int cpx,cpy,go_flg,chk_flg;

		go_flg=chk_flg=0;

		var cxs = app.gchr_atr_size_x[num] / 2;
		var cys = app.gchr_atr_size_y[num] / 2;
		var cx = app.gchr_x[num] + cxs;
		var cy = app.gchr_y[num] + cys;
		cpx=cx;
		cpy=cy;

		int rx;
		int ry;
		int rxs, rys;
		rxs = app.worp_atr_size_x[i] / 2;
		rys = app.worp_atr_size_y[i] / 2;
		var rx1 = (int)app.worp_x[i];
		var ry1 = (int)app.worp_y[i];
		var rx8 = rx1 + rxs;
		var ry8 = ry1 + rys;
		rx = (int)cx - rx8;
		if (rx < 0) { rx *= -1; }
		ry = (int)cy - ry8;
		if (ry < 0) { ry *= -1; }
		if (rx < rxs && ry < rys)
		{
			var v3 = app.gchr_atr_size_x[num] / 2 + rxs; 					//自分の横幅の半分とワープの横幅の半分を足して距離を図っている
			var v5 = app.gchr_atr_size_y[num] / 2 + rys; 					//自分の縦幅の半分とワープの縦幅の半分を足して距離を図っている
			var v6 = sub_dis_get(app, 0, 0, v3, v5);
			var v7 = sub_dis_get(app, (int)cx, (int)cy, rx8, ry8);
			if (v7 >= 0 && v7 < v6) {
				go_flg=1;
				chk_flg=1;
			}
		}
		
		if (go_flg == 1 && chk_flg == 1)
		{
			ret=true;//地面からのHIT
		}else if(go_flg!=0 && cpy == app.worp_y[i] -0x20){
			var atr_code = app.atrWlk[9];
			var atr_num = app.atrWlkCnt[9];
			if(atr_num > 0) {
				int _cx = cpx / USER_KEY_BUTTON_MAX;
				int _cy = (cpy + (USER_KEY_BUTTON_MAX - 1)) / USER_KEY_BUTTON_MAX;
				int hit = map_hit_get(app, num, _cx, _cy, 0);
				if (hit >= atr_code && hit < atr_code + atr_num)
				{
					ret = true;
				}
			}
		}
		return ret;
	}

	//ワープ処理
	int		gctrl_worp_hit_chk(gameSystem.GameLib app, int num, short x, short y, int mode)
	{
		// Only the player index or a type 1 character may warp; any other caller sets the warp
		// character's flag to 0x11 and gets -1.
		if (num != app.plyIdx && app.gchr_char_type[ num ] != 1) {
			app.gchr_flg[app.worp_chr_idx] = 0x11;
			return -1;
		}
		// Scans from the last warp down and skips flag 0 entries, so where rectangles overlap the
		// higher index wins.
		for (int i = app.worp_chr_cnt - 1; i >= 0 ; i--)
		{
			if (app.worp_flg[i] == 0) { continue; }
			
			// A hit needs the point inside the warp rectangle widened by 0xf per side, plus para
			// count 3, a clear bit 8 in scr_hensu[3700] or a type 1 character; with mode 1,
			// worp_hani_chk alone can also accept the point.
			if((x >= app.worp_x[i]-0xf && x < app.worp_x[i] + app.worp_atr_size_x[i] + 0xf &&
				y >= app.worp_y[i]-0xf && y < app.worp_y[i] + app.worp_atr_size_y[i] + 0xf &&
				(app.worp_para_cnt[i] == 3 || (app.scr_hensu[3700] & 8) == 0 || app.gchr_char_type[num] == 1) ||
				mode == 1 && worp_hani_chk(app, x, y, i) == true))
			{
				if (app.gchr_char_type[num] == 1) {					//プレイヤーでなくて Hit判定
					return i;
				}

				if (worp_area_in_chk(app, num,i) == false)
				{
					return -1;	//地面からの位置でないなら
				}
				
				// With scr_flg[0x25] set and scr_hensu[0xF1F] positive, event characters down to
				// index 2 are scanned for a live spc 2 character without flag 0x20 whose box holds
				// the point.
				if (num == app.plyIdx && app.scr_flg[0x25] != 0 && app.scr_hensu[0xF1F] > 0) 
				{									//敵乗客 判定
					for (int j = app.eveChrCnt - 1;j >= 2 ;j--) 
					{
						if (app.gchr_spc[j] == 2 && gchr_chk_life(app, j) == true && (app.gchr_flg[j] & 0x20) == 0 && 
							x >= app.gchr_x[j] && x < app.gchr_x[j] + app.gchr_atr_size_x[j] && 
							y >= app.gchr_y[j] && y < app.gchr_y[j] + app.gchr_atr_size_y[j]) 
						{
							int age = 0;
							// The passenger's facing (low two bits) picks three player move
							// directions; moving in any of them cancels the warp with -1,
							// otherwise the first matching passenger ends the scan and the warp
							// goes ahead.
							switch (app.gchr_muki[j] & 0x3) 
							{
							case 0:
								 if (app.gchr_move_muki[num] == 2 || app.gchr_move_muki[num] == 5 || app.gchr_move_muki[num] == 6) 
								 { //進行方向が乗客では無かった
									age = 1;
								 }
								 break;
							case 2:
								if (app.gchr_move_muki[num] == 0 || app.gchr_move_muki[num] == 4 || app.gchr_move_muki[num] == 7) 
								{ // 左 相対 右 進行方向が乗客では無かった
									age = 1;
								}
								break;
							case 3:
								if (app.gchr_move_muki[num] == 1 || app.gchr_move_muki[num] == 5 || app.gchr_move_muki[num] == 4) 
								{ //上 相対 下 進行方向が乗客では無かった
									age = 1;
								}
								break;
							case 1:
								if (app.gchr_move_muki[num] == 3 || app.gchr_move_muki[num] == 6 || app.gchr_move_muki[num] == 7) 
								{
									age = 1;
								}
								break;
							}
							if (age == 1) { //乗客ではない ワープゴール
								return -1;
							}
							break;
						}
					}
				}
			
				int chr;
				var hitIdx = i;
				// Destination data goes into the dedicated warp character, not into num.
				chr = app.worp_chr_idx;
				app.worp_on_flg = 1;
				app.worp_hit_idx = hitIdx;

				// Mode 4 only records the hit and returns the warp character index without moving
				// or configuring it.
				if (mode != 4) 
				{
					app.gchr_flg[chr] = 1;
					// All four coordinate sets get the same position so no stale old, make or
					// object position survives the jump.
					app.gchr_make_x[chr] = app.gchr_old_x[chr] = app.gchr_object_x[chr] = app.gchr_x[chr] = (short)app.worp_x[i];
					app.gchr_make_y[chr] = app.gchr_old_y[chr] = app.gchr_object_y[chr] = app.gchr_y[chr] = (short)app.worp_y[i];
					app.gchr_muki[chr] = (sbyte)app.worp_muki[i];

					// Facings 4 to 7 fold to 0 to 3; 6 becomes 2.
					if ((app.gchr_muki[chr]) > 3) 
					{
						app.gchr_muki[chr] = (sbyte)(app.gchr_muki[chr] - 4);
					}
					// Indexes 0 and 1 also keep fixed-point movement state, scaled by 0x10000.
					if(chr < 2)
					{
						app.ply_fmov_x[chr] = app.gchr_x[chr] * 0x10000;
						app.ply_fmov_y[chr] = app.gchr_y[chr] * 0x10000;
						app.ply_fmov_muki[chr] = app.gchr_muki[chr];
					}

					//COMMON
					for (int j = 0; j < 4; j++) {
						// The warp height is applied for all four facings.
						app.gchr_height[chr][j] = (sbyte)app.worp_height[i];
					}

					//POP
					app.makParCnt = (int)app.worp_para_cnt[i];
					
					for (int j = 0; j < app.makParCnt; j++) 
					{
						app.makParDat[j] = app.worp_para[i][j];
					}
					
					if (app.worp_para[i][2] > 3) 
					{
						app.makParDat[2] -= 4;
					}

					//ROLL
					if ((app.worp_flg[i] & 0x2) != 0) 
					{
						app.makParDat[0] = app.gchr_object_x[num] / 0x40;
					}
					else if ((app.worp_flg[i] & 0x4) != 0) 
					{
						app.makParDat[1] = app.gchr_object_y[num] / 0x40;
					}
					else if ((app.worp_flg[i] & 0x8) != 0) 
					{
						// Directions 0 and 2 use the target width and 1 and 3 the height; a size
						// above 0x40 is averaged with 0x40, so 0xC0 gives 0x80, and anything else
						// gives 0x40.
						int value;
						if (app.makParDat[2] == 0 || app.makParDat[2] == 2) 
						{
							if (app.worp_target_atr_size_x[i] > 0x40) 
							{
								value = (app.worp_target_atr_size_x[i] + 0x40) / 2;
							}
							else 
							{
								value = 0x40;
							}
						}
						else if (app.makParDat[2] == 1 || app.makParDat[2] == 3) 
						{
							if (app.worp_target_atr_size_y[i] > 0x40) 
							{
								value = (app.worp_target_atr_size_y[i] + 0x40) / 2;
							}
							else 
							{
								value = 0x40;
							}
						}
						else 
						{
							value = 0x40;
						}
						app.makParDat[0] = muki_pos_get(app, 0, (short)app.makParDat[0], (sbyte)app.makParDat[2], value);
						app.makParDat[1] = muki_pos_get(app, 1, (short)app.makParDat[1], (sbyte)app.makParDat[2], value);
					}


					// Sizes are cast to byte, so values above 255 wrap.
					app.gchr_atr_size_x[chr] = (byte)app.worp_atr_size_x[i];
					app.gchr_atr_size_y[chr] = (byte)app.worp_atr_size_y[i];
					app.worpPosAddX = app.worp_x_ofs[i];
					app.worpPosAddY = app.worp_y_ofs[i];
					// Map name and bit number are stored only when positive, and the map name is
					// stored minus one.
					if (app.worp_map_name[i] > 0) 
					{
						app.worp_name_bk = (sbyte)(app.worp_map_name[i] - 1);
					}
					if (app.worp_bit_num[i] > 0) 
					{
						app.worp_bit_bk = app.worp_bit_num[i];
					}
				}

				return chr;//ワープ処理終了
			}
		}
		return -1;	//Hitしなかった
	}

	//移動先のワープ情報取得
	int		gctrl_ex_worp_hit_chk(gameSystem.GameLib app, int num, short x, short y)
	{
		int ret;
		int worpChkRet;
		ret = -1;
		// Returns -1 while now_worp_hit is set.
		if (app.now_worp_hit != 0) 
		{
			return -1;
		}
		// Yields 0 only for a warp with direction above 3, no movement key held and
		// ply_next_talk_id minus 1000 not equal to that index; otherwise -1.
		worpChkRet = gctrl_worp_idx_search(app, num, x, y);
		var idx = worpChkRet;
		if (-1 < worpChkRet && 3 < app.worp_muki[idx] && (app.joy & DEF_KEY_MOVE) == 0 && app.ply_next_talk_id-1000 != idx) 
		{
			ret = 0;//フライワープのみ
		}
		return ret;
	}


	/// <summary>
	/// Box overlap of character num at (x,y) against each active warp, newest first; the
	/// character's far edges compare with &gt;=, so touching counts.
	/// </summary>
	int		gctrl_worp_idx_search(gameSystem.GameLib app, int num, short x, short y)
	{
		//ワープ座標検索
		for (int i = app.worp_chr_cnt - 1; i >= 0 ; i--) 
		{
			if (app.worp_flg[i] == 0) {
				continue;
			}

			if (x + app.gchr_atr_size_x[num] >= app.worp_x[i] && x < app.worp_x[i] + app.worp_atr_size_x[i] 
			&& y + app.gchr_atr_size_y[num] >= app.worp_y[i] && y < app.worp_y[i] + app.worp_atr_size_y[i]) 
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// Same overlap test as gctrl_worp_idx_search, but with USER_KEY_BUTTON_MAX as the probe box
	/// size.
	/// </summary>
	public int  map_worp_chk(gameSystem.GameLib app, short x, short y)
	{
		for (int i = app.worp_chr_cnt - 1; i >= 0; i--) 
		{
			if (app.worp_flg[i] == 0) {
				continue;
			}

			if (x + USER_KEY_BUTTON_MAX >= app.worp_x[i] && x < app.worp_x[i] + app.worp_atr_size_x[i] && y + USER_KEY_BUTTON_MAX >= app.worp_y[i] && y < app.worp_y[i] + app.worp_atr_size_y[i]) 
			{
				return i;
			}
		}
		return -1;
	}

	//Hit検索
	int		gctrl_chr_idx_search(gameSystem.GameLib app, int num, short x, short y, int mode)
	{
		// Top-level call with sub 0, so the warp check and the edge retry are enabled.
		return gctrl_chr_idx_search_sub(app, num, x, y, mode, 0);
	}

	int		gctrl_chr_idx_search_sub(gameSystem.GameLib app, int num , short x, short y, int mode, int sub)
	{
		int i,j,cnt,step,cx,cy,spx,spy,epx,epy,retX, retY, midX, midY;
		var ret = 0;
		int dx = 0;
		var step2 = 0;
		
		epx = 0;
		retY = 0;
		retX = 0;
		spx = x;
		spy = y;
		// epy keeps the mode with its flag bits so an edge retry repeats it exactly.
		epy = mode;
		cx = app.gchr_x[num] + 0x20;
		cy = app.gchr_y[num] + 0x20;
		// Bit 0x80 makes (x,y) a point probe by leaving retX/retY unextended; bit 0x100 skips the
		// warp check; -129 and -257 clear those bits.
		if ((mode & 0x80) != 0) 
		{
			mode &= -129;
			ret = 1;
		}
		if ((mode & 0x100) != 0) 
		{
			mode &= -257;
			dx = 1;
		}
		if (sub == 0 && dx == 0)
		{
			// A warp hit returns the warp character index, or 256 for a type 1 character, and sets
			// worp_ret.
			i = gctrl_worp_hit_chk(app, num, x, y, 0);
			if (i >= 0)
			{
				if (app.gchr_char_type[num] == 1) 
				{
					i = 256;
				}
				app.worp_ret = 1;
				return i;
			}
		}
		// Mode 1 scans indexes upward to eveChrCnt-1, any other mode downward to 0.
		if (mode == 1)
		{ // 使い方が分からない・・・
			cnt = 0;
			step = 1;
			step2 = app.eveChrCnt;
		}
		else
		{
			cnt = app.eveChrCnt - 1;
			step = -1;
			step2 = -1;
		}
		retX = x;
		retY = y;
		// Without 0x80, (x,y)-(retX,retY) is num's whole box placed at (x,y), giving an inclusive
		// rectangle overlap test.
		if (ret == 0)
		{
			retX += app.gchr_atr_size_x[num] - 1;
			retY += app.gchr_atr_size_y[num] - 1;
		}
		midX = app.gchr_x[num] + app.gchr_atr_size_x[num] / 2;
		midY = app.gchr_y[num] + app.gchr_atr_size_y[num] / 2;
		// Retry bits nudge the probe point one pixel: 1 right, 2 left, 4 down, 8 up.
		if ((sub & 1) != 0) {
			cx++;
		}
		else if ((sub & 2) != 0) {
			cx--;
		}
		if ((sub & 4) != 0) {
			cy++;
		}
		else if ((sub & 8) != 0) {
			cy--;
		}

		do
		{
			// Skips num itself, ply_act_num, the warp character, dead characters, flag 0x20 and
			// type 14.
			if (cnt != num && 
				cnt != app.ply_act_num && 
				cnt != app.worp_chr_idx && 
				gchr_chk_life(app, cnt) && 
				(app.gchr_flg[cnt] & 0x20) == 0 && 
				app.gchr_char_type[cnt] != 14)
			{
				// Move type 5 is hit only when num's centre lies inside its box, in the top-level
				// call.
				if (app.gchr_move_type[cnt] == 5) 
				{
					if (sub == 0 &&
						midX >= app.gchr_x[cnt] && 
						midX <= app.gchr_x[cnt] + (app.gchr_atr_size_x[cnt] - 1) && 
						midY >= app.gchr_y[cnt] && 
						midY <= app.gchr_y[cnt] + (app.gchr_atr_size_y[cnt] - 1)) {
						return cnt;
					}
				}
				else if (app.gchr_char_type[cnt] == 2 || 
					app.gchr_char_type[cnt] == 9 || 
					app.gchr_char_type[cnt] == 11 || 
					app.gchr_char_type[cnt] == 0xc) 
				{
					// For num 0 or 1 the probe point (position plus 0x20) hits when strictly
					// inside the target's half sizes; landing exactly on an edge sets side bits in
					// epx and reruns the search nudged outward. Example: k=32 and cx=rx1-32 gives
					// i1=-32, epx=2, and the rerun probes cx-1.
					if (num < 2) {
						int i1;
						int j1;
						int rx_1;
						int rx1;
						int ry_1;
						int ry1;

						int k = app.gchr_atr_size_x[cnt] / 2;
						rx1 = (int)app.gchr_x[cnt] + k;
						i1 = rx_1 = cx - rx1;
						if (rx_1 < 0) {
							rx_1 *= -1;
						}

						int l = app.gchr_atr_size_y[cnt] / 2;
						ry1 = (int)app.gchr_y[cnt] + l;
						j1 = ry_1 = cy - ry1;
						if (ry_1 < 0) {
							ry_1 *= -1;
						}
						if (rx_1 < k && ry_1 < l) {
							return cnt;
						}
						else if (sub == 0) {
							if (rx_1 <= k && ry_1 <= l) 
							{
								if (rx_1 == k || ry_1 == l) 
								{
									if (rx_1 == k && ry_1 == l)
									{
										if (i1 < 0) {
											epx |= 2;
										}
										else {
											epx |= 1;
										}
										if (j1 < 0) {
											epx |= 8;
										}
										else {
											epx |= 4;
										}
									}
									else if (rx_1 == k) 
									{
										if (i1 < 0) {
											epx |= 2;
										}
										else {
											epx |= 1;
										}
									}
									else if (j1 < 0) 
									{
										epx |= 8;
									}
									else {
										epx |= 4;
									}
								}
							}
							
							if (epx != 0 && sub == 0) 
							{
								j = gctrl_chr_idx_search_sub(app, num, (short)spx, (short)spy, epy, epx);
								// The rerun's result counts only if it is a different character;
								// epx is then cleared for the next candidate.
								if (j != -1 && j != cnt) 
								{
									return j;
								}
								epx = 0;
							}
						}
					}
					else if (sub == 0 &&
						cx >= app.gchr_x[cnt] && 
						cx <= app.gchr_x[cnt] + (app.gchr_atr_size_x[cnt] - 1) && 
						cy >= app.gchr_y[cnt] && 
						cy <= app.gchr_y[cnt] + (app.gchr_atr_size_y[cnt] - 1)) 
					{
						return cnt;
					}
				}
				else if (x <= app.gchr_x[cnt] + (app.gchr_atr_size_x[cnt] - 1) && retX >= app.gchr_x[cnt] && 
					y <= app.gchr_y[cnt] + (app.gchr_atr_size_y[cnt] - 1) && retY >= app.gchr_y[cnt] && sub == 0) {
					return cnt;
				}
			}
			cnt += step;
		} while (cnt != step2);

		return -1;
	}

	//プレイヤー攻撃範囲にいる Hit座標から探しに行く
	int		near_mst_get(gameSystem.GameLib app, short posX, short posY, int height, short disChk)
	{
		int i;
		int ret;
		int j,k,l;
		int wk;

		// Bit 0x10 of height means ignore height; the low four bits are the height to match;
		// disChk above 0 sets the distance limit.
		wk = height & 0x10;
		height &= 0xF;
		ret=-1;
		j=int.MaxValue;
		if (disChk > 0) 
		{
			j = disChk;
		}

		// Monsters from mst_idx_sta to mst_idx_max inclusive must be alive, inside both scroll
		// checks, above 0 HP and of type 1.
		for (i = app.mst_idx_sta; i <= app.mst_idx_max; i++) 
		{
			//生きている?
			if (gchr_chk_life(app, i) == false) { continue; }	
			
			//表示範囲内か?
			if (scroll_area_chk(app, app.gchr_x[i], app.gchr_y[i]) == 0){ continue; }

			//他の表示範囲内か?
			if (chk_scr_area(app, i, app.gchr_x[i], app.gchr_y[i], 0, 0) == false) { continue; }

			//ＨＰが０以下なら
			if (app.gchr_hp[i] <= 0)
			{
				continue;
			}
			
			if (app.gchr_char_type[i] == 1) 
			{
				if (wk != 0 || app.gchr_height[i][app.gchr_muki[i] & 3] == height) 
				{
					// Manhattan distance with strict comparison: monster (100,50) from (80,90) is
					// 60, which is rejected when disChk is 60, and ties keep the lower index.
					k = app.gchr_x[i] - posX;
					l = app.gchr_y[i] - posY;
					if (k < 0) {
						k *= -1;
					}
					if (l < 0) {
						l *= -1;
					}
					k += l;
					if (j > k) 
					{
						j = k;
						ret = i;
					}
				}
			}
		}

		return ret;
	}

	/// <summary>
	/// True only when chk's mtk count and num's act count are both 0 and their heights at current
	/// facing match, and then either muki is 9999 or chr_wid_range_chk with range 8 is nonzero.
	/// </summary>
	bool	char_atr_chk(GameLib app, int num, int muki, int chk)
	{
		var ret = false;
		sbyte cnt = app.gchr_mtk_cnt[ chk ];
		if (cnt == 0 && app.gchr_act_cnt[ num ] == 0) 
		{	//実行中でない
			if (app.gchr_height[num][app.gchr_muki[ num ] & 3] != app.gchr_height[chk][app.gchr_muki[ chk ] & 3]) 
			{
				return false;
			}
			else 
			{
				if (muki == 9999) 
				{
					return true;
				}
				else 
				{
					if (chr_wid_range_chk(app, num, chk, muki, 8) != 0) 
					{
						return true;
					}
				}
			}
		}

		return ret;
	}

	/// <summary>
	/// Returns the highest index of a type 1 character passing every check, or -1 once the loop
	/// runs out.
	/// </summary>
	int char_atr_chk2(GameLib app, int num, int tarDis)
	{
		int i;
		i = app.eveChrCnt - 1;

		for(;i >= 0; i--)
		{
			if ( app.gchr_char_type[i] != 1      || 
				i == num                         || 
				i == app.ply_act_num             || 
				i == app.ply_sub_num             || 
				app.gchr_height[i][app.gchr_muki[i] & 3] != app.gchr_height[num][app.gchr_muki[num] & 3] || 
				chk_scr_area(app, i, app.gchr_x[i], app.gchr_y[i], 0, 0) == false || 
				gchr_chk_life(app, i) == false || 
				(app.gchr_flg[i] & 0x20) != 0 || 
				chr_wid_range_chk(app, num, i, 0x7f, tarDis) == 0
			) 
			{ 
				continue; 
			}

			break;
		}

		return i;
	}

	//画面移動処理で使われるワーク初期化処理
	void run_scr_work_clr(GameLib app)
	{
		app.spd_mul = 0;
		app.gchr_main_sub_flg = 0;
		// Both counters step down by one per call and stop at 0.
		if (0 < app.scr_move_flg) 
		{
			app.scr_move_flg--;
		}
		if (0 < app.move_add_lock) 
		{
			app.move_add_lock--;
		}
		
		for (int i = 0; i < app.map_size_x; i++) 
		{
			for (int j = 0; j < app.map_size_y; j++) 
			{				
				// Bit 0x2000 (-8193 clears it) is dropped on cells whose atr count is still 0 from
				// before this reset; every count is then zeroed.
				if ((app.map_data[i][j] & 0x2000)!= 0 && app.map_atr_cnt[i][j] == 0) 
				{
					app.map_data[i][j] &= -8193;
				}
				app.map_atr_cnt[i][j] = 0;
			}
		}
		app.map_top_obj_wind_flg = 0;

		ship_btn_ctrl_init(app);
		return;
	}
	
	//キャラクターが向いてる方向チェック
	int talk_dir_chk(GameLib app, int chr_id, int ply_id)
	{
		int disX,disY;
		int dir = 0;
		int v4;		
		int ret = -1;

		// Needs flag 0x80 clear and image number 0 to 0x30; other cases return -1.
		if ((app.gchr_flg[chr_id] & 0x80) == 0 && app.gchr_image_num[chr_id] >= 0 && app.gchr_image_num[chr_id] <= 0x30) 
		{
			// A 64x64 character faces the player along the larger axis, with ties going vertical;
			// disY holds the x difference. Example: character (200,100), player (100,120) gives
			// 100 against 20, so 2; left gives 0, below 1, above 3, and the same position gives
			// -1.
			if (app.gchr_atr_size_x[chr_id] == 1 * 64 && app.gchr_atr_size_y[chr_id] == 1 * 64) 
			{
				disY = dir = app.gchr_x[chr_id] - app.gchr_x[ply_id];
				disX = v4 = app.gchr_y[chr_id] - app.gchr_y[ply_id];
				if (dir < 0) { 
					dir = 0 - dir;
				}
				if (v4 < 0) {
					v4 = 0 - v4;
				}
				
				if (dir > v4) 
				{ 
					disX = 0; 
				} 
				else { 
					disY = 0; 
				}

				if (disY > 0) {
					ret = 2;
				}
				else if (disY < 0) {
					ret = 0;
				}
			
				if (disX > 0) {
					ret = 1;
				}
				else if (disX < 0) {
					ret = 3;
				}
			}
			else
			{
				// Other sizes return their stored facing.
				ret = app.gchr_muki[chr_id];
			}
		}
	
		return ret;
	}

	/// <summary>
	/// Direction 0 is +x and 2 is -x; diagonals 4 and 7 give +x, 5 and 6 give -x, scaled by
	/// 0xc000/0x10000 (3/4), so spd 8 gives 6 and spd 3 truncates to 2.
	/// </summary>
	int muki_spd_x_get(GameLib app, int muki, int spd)
	{
		int ret = 0;
		switch (muki) 
		{
		case 0:
			ret = spd;
			break;
		case 2:
			ret = -spd;
			break;
		case 4:
		case 7:
			ret = spd * 0xc000 / 0x10000;
			break;
		case 5:
		case 6:
			ret = -(spd * 0xc000 / 0x10000);
			break;
		}

		return ret;
	}

	/// <summary>
	/// 3 is +y and 1 is -y; 6 and 7 give +3/4 spd, 4 and 5 give -3/4 spd, matching the diagonals of
	/// muki_spd_x_get.
	/// </summary>
	int muki_spd_y_get(GameLib app, int muki, int spd)
	{
		int ret = 0;
		switch (muki) 
		{
		case 3:
			ret = spd;
			break;
		case 1:
			ret = -spd;
			break;
		case 6:
		case 7:
			ret = spd * 0xc000 / 0x10000;
			break;
		case 4:
		case 5:
			ret = -(spd * 0xc000 / 0x10000);
			break;
		}
		return ret;
	}

	/// <summary>
	/// Returns 1 when the two talk targets are images 0x3b and 0x3c, in either order, at the same
	/// position.
	/// </summary>
	int swt_on_off_chr_chk(GameLib app, int talk_id, int bk_talk_id)
	{
		int ret = 0;
		if (talk_id != -1 && bk_talk_id != -1) 
		{
			if (app.gchr_image_num[talk_id] == 0x3b && app.gchr_image_num[bk_talk_id] == 0x3c 
				|| app.gchr_image_num[talk_id] == 0x3c && app.gchr_image_num[bk_talk_id] == 0x3b
			) 
			{
				if (app.gchr_x[talk_id] == app.gchr_x[bk_talk_id] && app.gchr_y[talk_id] == app.gchr_y[bk_talk_id]) 
				{
					ret = 1;
				}
			}
		}
		return ret;
	}

	/// <summary>
	/// Modes 0, 1 and 2 read buttons 8, 9 and 5; any other mode gives false.
	/// </summary>
	bool hp_history_btn_chk(int mode)
	{
		var ret = false;
		if (mode == 0)
		{
			ret = Input_GetButtonDown(8);
		} 
		else if (mode == 1) 
		{
			ret = Input_GetButtonDown(9);
		} 
		else if (mode == 2) 
		{
			ret = Input_GetButtonDown(5);
		}
		return ret;
	}
}
