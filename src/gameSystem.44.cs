/*
 * Collision and movement prediction on a tile map and on the character arrays held in GameLib.
 * L_hit_chk and blk_hit_chk return -1 when a probe misses the solid part of a wall tile, otherwise
 * the tile value. chr_throw_chk_sub walks a thrown character forward in band-sized steps, feeding
 * those checks, height comparisons and character hit tests, and leaves a landing point in
 * app.throw_chk_pos. ply_jump_chk_sub decides a step up or down and writes the target to
 * app.ply_act_mov_pos. The chr_hit_chk family scans characters and returns the first overlapping
 * index or -1. app.oldMapX/oldMapY persist between throw checks until ply_status_init zeroes them.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using System.Net.Sockets;
using UnityEngine.Networking;

public partial class gameSystem
{ 
	/* まとめて管理した方がいい変数まとめ */
	short[][] jmp_chk_hosei_tbl;	//移動方向ごとの補正定義
	/*=========================================
	横方向の壁判定
	=========================================*/
	int L_hit_chk(GameLib app, int toti , int point , int souX , int souY , int disX , int disY , int mapX , int mapY)
	{
		// Returns -1 when the path from sou to dis clears the solid band of cell (mapX, mapY),
		// else toti. The point bits come from move_point_tbl: value 1 means the probe was shifted
		// by the box width, value 2 by its height.
		int j;

		// Orders each axis so sou is the smaller end, e.g. souX=50, disX=10 becomes 10..50, so the
		// range tests below work for either movement direction.
		if(souX > disX){	//大きい順に入れ替え
			j = disX;
			disX = souX;
			souX = j;
		}
		if(souY > disY){
			j = disY;
			disY = souY;
			souY = j;
		}

		// Cell index to world coordinate: cell 3 starts at 3*USER_KEY_BUTTON_MAX.
		mapX *= USER_KEY_BUTTON_MAX;	//世界座標に直す
		mapY *= USER_KEY_BUTTON_MAX;
		// The ranges are tried lowest bound first, and a range with a zero atrWlkCnt is skipped.
		// This range tests the top band of the cell, one band (USER_KEY_BUTTON_MAX/cel_move_cnt)
		// thick.
		if(toti <= app.atrWlk[KEY_DIR_SC_DN] && app.atrWlkCnt[KEY_DIR_SC_DN] > 0){
			if((souY > mapY + (USER_KEY_BUTTON_MAX/cel_move_cnt))||(disY < mapY)){
				// The Y miss counts only if the probe was not shifted by height, or it starts more
				// than a cell beyond the band.
				if(((point & 2) == 0)||((souY - (mapY + (USER_KEY_BUTTON_MAX/cel_move_cnt))) > USER_KEY_BUTTON_MAX)){
					if(toti <= app.atrWlk[KEY_DIR_SC_UP]){	//上
						if((souX > mapX + (USER_KEY_BUTTON_MAX/cel_move_cnt))||(disX < mapX)){
							if(((point & 1) == 0)||((souX - (mapX + (USER_KEY_BUTTON_MAX/cel_move_cnt))) > USER_KEY_BUTTON_MAX)){
								return -1;
							}
						}
					}else{
						// Tiles above atrWlk[KEY_DIR_SC_UP] use a right-hand band, starting two
						// bands before the cell's right edge.
						if((souX > mapX + (USER_KEY_BUTTON_MAX))||(disX < mapX + (USER_KEY_BUTTON_MAX - (USER_KEY_BUTTON_MAX/cel_move_cnt*2)))){
							if(((point & 1) == 1)||(((mapX + (USER_KEY_BUTTON_MAX - (USER_KEY_BUTTON_MAX/cel_move_cnt*2))) - souX) > USER_KEY_BUTTON_MAX)){
								return -1;
							}
						}
					}
				}
			}
		}else if(toti <= app.atrWlk[KEY_DIR_1] && app.atrWlkCnt[KEY_DIR_1] > 0){
			// This range tests the bottom band in Y and requires the height-shifted probe (bit
			// value 2).
			if((souY > mapY + USER_KEY_BUTTON_MAX) || (disY <mapY + (USER_KEY_BUTTON_MAX - (USER_KEY_BUTTON_MAX/cel_move_cnt*2)))){
				if(((point & 2) == 2)||(((mapY + (USER_KEY_BUTTON_MAX - (USER_KEY_BUTTON_MAX/cel_move_cnt*2))) - souY) > USER_KEY_BUTTON_MAX)){
					if(toti <= app.atrWlk[14]){	//右
						if((souX > mapX + (USER_KEY_BUTTON_MAX/cel_move_cnt))||(disX < mapX)){
							if(((point & 1) == 0)||((souX - (mapX + (USER_KEY_BUTTON_MAX/cel_move_cnt))) > USER_KEY_BUTTON_MAX)){
								return -1;
							}
						}
					}else{
						if((souX > mapX + (USER_KEY_BUTTON_MAX))||(disX < mapX + (USER_KEY_BUTTON_MAX - (USER_KEY_BUTTON_MAX/cel_move_cnt*2)))){
							if(((point & 1) == 1)||(((mapX + (USER_KEY_BUTTON_MAX - (USER_KEY_BUTTON_MAX/cel_move_cnt*2))) - souX) > USER_KEY_BUTTON_MAX)){
								return -1;
							}
						}
					}
				}
			}
		}
		// Reaching here means the path overlaps the band, so callers keep the tile as blocking.
		return toti;
	}

	/*=========================================
	ブロック、移動床の壁判定
	=========================================*/
	int blk_hit_chk(GameLib app, int toti , int point , int x , int  y , int sizX ,  int  sizY , int mapX , int mapY)
	{
		// Tests the box x..x+sizX, y..y+sizY against one band pair chosen by toti's range: left or
		// right band in X, top or bottom band in Y. Returns -1 on no overlap.
		mapX *= USER_KEY_BUTTON_MAX;
		mapY *= USER_KEY_BUTTON_MAX;
		if(toti <= app.atrWlk[KEY_DIR_2] && app.atrWlkCnt[KEY_DIR_2] > 0){	//上
			if((x > mapX + (USER_KEY_BUTTON_MAX/cel_move_cnt))||(x + sizX < mapX)||
			   (y > mapY + (USER_KEY_BUTTON_MAX/cel_move_cnt))||(y + sizY < mapY)){
				return -1;
			}
		}else if(toti <= app.atrWlk[KEY_DIR_3] && app.atrWlkCnt[KEY_DIR_3] > 0){	//右
			if((x > mapX + USER_KEY_BUTTON_MAX) || (x + sizX < mapX + (USER_KEY_BUTTON_MAX - (USER_KEY_BUTTON_MAX/cel_move_cnt*2)))||
			   (y > mapY + (USER_KEY_BUTTON_MAX/cel_move_cnt))||(y + sizY < mapY)){
				return -1;
			}
		}else if(toti <= app.atrWlk[KEY_DIR_4] && app.atrWlkCnt[KEY_DIR_4] > 0){	//左
			if((x > mapX + (USER_KEY_BUTTON_MAX/cel_move_cnt))||(x + sizX < mapX)||
			   (y > mapY + USER_KEY_BUTTON_MAX) || (y + sizY < mapY + (USER_KEY_BUTTON_MAX - (USER_KEY_BUTTON_MAX/cel_move_cnt*2)))){
				return -1;
			}
		}else if(toti <= app.atrWlk[KEY_DIR_5] && app.atrWlkCnt[KEY_DIR_5] > 0){	//右下
			if((x > mapX + USER_KEY_BUTTON_MAX) || (x + sizX < mapX + (USER_KEY_BUTTON_MAX- (USER_KEY_BUTTON_MAX/cel_move_cnt*2)))||
			   (y > mapY + USER_KEY_BUTTON_MAX) || (y + sizY < mapY + (USER_KEY_BUTTON_MAX- (USER_KEY_BUTTON_MAX/cel_move_cnt*2)))){
				return -1;
			}
		}
		return toti;
	}

	//上下で移動できるかチェック
	int ply_jump_chk(GameLib app, int x , int y , sbyte vec)
	{
		// Mode 0 makes ply_jump_chk_sub write its destination into ply_act_mov_pos.
		return ply_jump_chk_sub(app , x , y , vec , 0);
	}
	/*=========================================
	//上下移動チェック(ply_jump_chkのサブ関数(2007/07/01追加))
	=========================================*/
	public int ply_jump_chk_sub(GameLib app, int x , int y , sbyte vec , int mode)
	{
		// Returns 1 for stepping up onto a reachable cell masu cells ahead, and 2 when both probe
		// corners stand higher than the tiles ahead at equal heights. It returns 0 when one probe
		// goes up and the other down. It returns -1 for no height change, -2 for a blocking tile
		// and -3 when a character is in the way.
		int		i,j,ret,k,dsizX,dsizY,work,mapX,mapY,mov,hokan,chip,diff,cnt,masu;
		int[]	height = new int[2];
		
		ret =- 1;
		// Mode 0 accepts only direction 3.
		if(mode == 0 && vec != 3){
			return  -1;
		}
		//2022.10.4 プレイだけのマジックシャッフルの時にズレル位置へめり込み防止2
		if(app.plyIdx == 0 && app.ply_efe_num >= 0){
			return -1;	
		}
	
	
		// Subtracting one gives the last pixel inside the box, e.g. width 32 at x=0 gives a far
		// edge of 31.
		dsizX = app.gchr_atr_size_x[app.plyIdx] - 1;
		dsizY = app.gchr_atr_size_y[app.plyIdx] - 1;
		masu = cnt = mapX = mapY = hokan = work = 0;
		//正面チェック
		for(i = 0; i < 2;i++)
		{
			j = x;
			k = y;
			mov = masu = 1;
			// Chooses the corner for probe i: 1 adds width, 2 adds height, 3 adds both, other
			// values keep the origin.
			switch(move_point_tbl[vec][i])
			{
				case 1:	j += dsizX;	break;
				case 2:	k += dsizY;	break;
				case 3:	j += dsizX;
						k += dsizY; break;
			}
			work = j / USER_KEY_BUTTON_MAX;
			hokan = k / USER_KEY_BUTTON_MAX;
			mapX = j;
			mapY = k;
			if(j < 0 || k < 0 || map_over_chk(app, app.plyIdx, work, hokan)){
				break;
			}
			
			// Only the low 12 bits of map_data are the tile attribute.
			chip = app.map_data[work][hokan] & 0x0fff;
			if(app.atrWlk[KEY_DIR_6] == 1499 || chip > app.atrWlk[KEY_DIR_6] || ((vec & 1) == 0 && chip >= app.atrWlk[1])){ret = -2;break;}
			
			diff = app.map_dat_height[work][hokan] & KEY_DIR_1;
			height[i] = app.gchr_height[app.plyIdx][move_point_tbl[vec][i]];
			if(height[i] != diff)
			{
				// Negative diff means the tile ahead stands higher than this player corner.
				diff = height[i] - diff;
				if(diff < 0){
					// Climbing is only allowed in odd directions and onto tiles between atrWlk[1]
					// and atrWlk[KEY_DIR_6].
					if((vec & 1) == 1 && chip >= app.atrWlk[1] && chip <= app.atrWlk[KEY_DIR_6]){
					//中から進行方向上段へ
					for(;;){
						// Walks forward from the object position (shifted by jmp_chk_hosei_tbl for
						// the second probe) over at most two such raised tiles. A third gives -2.
						// The landing cell must be an ordinary tile lower than the player corner,
						// or the result is -1.
						ret = 0;
						int ox = app.gchr_object_x[app.plyIdx];
						int oy = app.gchr_object_y[app.plyIdx];
						if(i > 0){
							ox += jmp_chk_hosei_tbl[vec][0];
							oy += jmp_chk_hosei_tbl[vec][1];
						}
						mapX = muki_pos_get(app , 0 ,(short)ox , vec , (USER_KEY_BUTTON_MAX * mov));
						mapY = muki_pos_get(app , 1 ,(short)oy , vec , (USER_KEY_BUTTON_MAX * mov));
						work = mapX / USER_KEY_BUTTON_MAX;
						hokan = mapY / USER_KEY_BUTTON_MAX;
						if(mapX < 0 || mapY < 0 || map_over_chk(app, app.plyIdx, work, hokan)){ret = -2;break;}
						chip = map_data_get(app , work , hokan);
						if(chip >= app.atrWlk[1]){
							if(chip <= app.atrWlk[KEY_DIR_6]){
								mov++;
								if(mov <= 2){
									continue;
								}
							}
							ret = -2;break;
						}else if(height[i] - (app.map_dat_height[work][hokan] & KEY_DIR_1) > 0){
							cnt++;break;
						}else{
							ret = -1;break;
						}
					}
					if(ret < 0){break;}
					//移動元セット
					mapX = muki_pos_get(app , 0 , (short)j , vec , (USER_KEY_BUTTON_MAX * (mov - 1)));
					mapY = muki_pos_get(app , 1 , (short)k , vec , (USER_KEY_BUTTON_MAX * (mov - 1)));
					// cnt%10 reaches 2 only when both probes found a landing cell.
					if(cnt % 10 == 2){
						ret = 1;
						masu = mov;
					}
					}else{ret = -1;break;}
				}else{
					// Each lower probe adds 10, so ret becomes 2 only on the second lower probe.
					if(cnt / 10 == 1){
						ret = 2;
					}
					cnt += 10;
				}
			}
			mov = 0;
			// Sweeps one cell forward in band steps from the chosen point; any other character hit
			// there ends with -3.
			for(;mov < (USER_KEY_BUTTON_MAX /(USER_KEY_BUTTON_MAX/cel_move_cnt));mov++)
			{
				j = muki_pos_get(app , 0 , (short)mapX , vec , (USER_KEY_BUTTON_MAX/cel_move_cnt*mov));
				k = muki_pos_get(app , 1 , (short)mapY , vec , (USER_KEY_BUTTON_MAX/cel_move_cnt*mov));
				if(chr_hit_chk(app , app.plyIdx , (short)j , (short)k , 0) >= 0){
					ret = -3;
					break;
				}
			}
			if(ret == -3){
				break;
			}
		}
		if(ret == 2 && height[0] != height[1]){
			ret = -1;
		}
		if(ret > 0 && mode == 0){
			// Destination is masu cells ahead in direction vec. Player 0 uses slots 2 and 3,
			// player 1 uses slots 4 and 5.
			app.ply_act_mov_pos[(app.plyIdx + 1) * 2 + 0] = (short) muki_pos_get( app ,0 , app.gchr_object_x[app.plyIdx] , vec , (USER_KEY_BUTTON_MAX * masu));
			app.ply_act_mov_pos[(app.plyIdx + 1) * 2 + 1] = (short) muki_pos_get( app ,1 , app.gchr_object_y[app.plyIdx] , vec , (USER_KEY_BUTTON_MAX * masu));
		}
		return ret;
	}
//********************************************
//投げ予測
//num=falg , masu=マスの個数 , ofsy=y補正値
//********************************************
	int chr_throw_chk(GameLib app, int num , int masu , int ofsy)
	{
		// On success, num 0 writes slots 2–3, num 1 writes slots 4–5, and any other num writes
		// slots 0–1.
		int ret = chr_throw_chk_sub( app, num , masu , ofsy , app.plyIdx);
		if( ret == 1){
			if( num < 2){
				app.ply_act_mov_pos[(num + 1) * 2 + 0] = app.throw_chk_pos[0];
				app.ply_act_mov_pos[(num + 1) * 2 + 1] = app.throw_chk_pos[1];
			}else{
				app.ply_act_mov_pos[0] = app.throw_chk_pos[0];
				app.ply_act_mov_pos[1] = app.throw_chk_pos[1];
			}
		}
		return ret;
	}

	int chr_throw_chk_sub(GameLib app, int num , int masu , int ofsy , int oya)
	{
		// Predicts where character num lands when thrown masu cells in oya's facing direction.
		// Returns 1 with app.throw_chk_pos set, or a negative code. curX/curY track the probe, and
		// sx/sy the last stable landing point.
		int		i,j,k,dx,dy,sx,sy,souX,souY,move,tm,param,work,curX,curY,mapX,mapY,jump,ret;
		int		cnt,celX,celY,hit,mov,step,step_max;
		int[]	mapHeight = new int[2];
		int[]	w_mapHeight = new int[2];
		int[]	param_tbl  = new int[2];
		int[]	w_param_tbl = new int[2];
		int lp;

		curX = curY = ret = 0;
		tm = cnt = param = work = jump = 0;
		k = app.gchr_muki[oya];
		i = app.gchr_atr_size_x[num] - 1;
		j = app.gchr_atr_size_y[num] - 1;
		lp = app.gchr_object_x[oya];
		mapX = lp;
		lp = app.gchr_object_y[oya];
		mapY = lp;
		move = KEY_DIR_18;
		if(num == app.ply_sub_num){
			move = KEY_DIR_18;
		}
		// Snaps to the nearer multiple of move. For a step of 10, 37 gives dx=7 and dy=3, so it
		// snaps up to 40.
		dx = mapX - (mapX / move * move);
		if(dx < 0){dx *= -1;}
		dy = (mapX / move + 1) * move - mapX;
		if(dy < 0){dy *= -1;}
		if(dx < dy){
			if(dx < move){
				mapX = (mapX / move) * move;
			}
		}else if(dy < move){
			mapX = ((mapX + move - 1) / move) * move;
		}
		sx = mapX;
		// ofsy shifts Y before snapping.
		mapY += ofsy;
		dx = mapY - (mapY / move * move);
		if(dx < 0){dx *= -1;}
		dy = (mapY / move + 1) * move - mapY;
		if(dy < 0){dy *= -1;}
		if(dx < dy){
			if(dx < move){
				mapY = (mapY / move) * move;
			}
		}else if(dy < move){
			mapY = ((mapY + move - 1) / move) * move;
		}
		sy = mapY;
		// A zero-distance throw of num 0 or 1, or of the bomb character, lands at oya's screen
		// position without walking.
		if(masu == 0){
			if(num < 2 || (app.bomb_chr_idx != -1 && num == app.bomb_chr_idx)){
				app.throw_chk_pos[0] = app.gchr_x[oya];
				app.throw_chk_pos[1] = app.gchr_y[oya];
				return 1;
			}
		}
		// Six steps per cell plus two, reduced as obstacles are met; setting step_max = step ends
		// the loop after the current pass.
		step_max = (masu * 6) + 2; 
		for(step = 0; step < step_max;step++)
		{
			// mov grows one band per step plus param (the aerial-block delay), clamped to masu
			// cells.
			mov = (USER_KEY_BUTTON_MAX / cel_move_cnt) * (step + param);
			if(mov >= masu * USER_KEY_BUTTON_MAX){
				mov = masu * USER_KEY_BUTTON_MAX;
			}
			curX = muki_pos_get(app , 0 , (short)mapX , (sbyte)k , mov);
			curY = muki_pos_get(app , 1 , (short)mapY , (sbyte)k , mov);
			param_tbl[0] = param_tbl[1] = work = 0;
			for(tm = 0; tm < 2;tm++)
			{
				dx = curX;
				dy = curY;
				souX = sx;
				souY = sy;
				switch(move_point_tbl[k][tm])
				{
					case 1:	dx += i;
							souX += i;	break;
					case 2:	dy += j;
							souY += j;	break;
					case 3:	dx += i;
							dy += j;
							souX += i;
							souY += j;	break;
				}
				celX = dx / USER_KEY_BUTTON_MAX;
				celY = dy / USER_KEY_BUTTON_MAX;
				// Off-map with no delay so far breaks with tm < 2, so the code at 465 returns -1.
				// Later, off-map only shortens the walk.
				if(dx < 0 || dy < 0 || map_over_chk(app , num , celX , celY)){
					if(param == 0){
						param_tbl[tm] = ret = -1;
						break;
					}else{
						step_max = step;
						work = -1;
					}
				}else{
					w_param_tbl[tm] = app.map_data[celX][celY] & 0x0fff;
					// Tiles above atrWlk[KEY_DIR_6] block (-2) unless the hedge, L or block check
					// for their range clears the probe. Those up to atrWlk[KEY_DIR_8] always
					// block.
					if(w_param_tbl[tm] > app.atrWlk[KEY_DIR_6]){//移動床判定
						param_tbl[tm] = -2;
						if(w_param_tbl[tm] > app.atrWlk[KEY_DIR_8]){
							if(w_param_tbl[tm] <= app.atrWlk[11]){//蔦判定
								if(hedge_hit_chk( app, w_param_tbl[tm], move_point_tbl[k][tm] , souX , souY , dx , dy , celX , celY) < 0){
									param_tbl[tm] = 0;
								}
							}else if(w_param_tbl[tm] <= app.atrWlk[KEY_DIR_1]){//Lブロック判定
								if(L_hit_chk(app, w_param_tbl[tm], move_point_tbl[k][tm] , souX , souY , dx , dy , celX , celY) < 0){
									param_tbl[tm] = 0;
								}
							}else if(w_param_tbl[tm] <= app.atrWlk[KEY_DIR_5]){//ブロック判定
								if(blk_hit_chk(app, w_param_tbl[tm] , move_point_tbl[k][tm] , curX , curY , i , j , celX , celY) < 0){
									param_tbl[tm] = 0;
								}
							}
						}
						if(param_tbl[tm] < 0){
							step_max = step;
							work = -1;
						}
					}
					// For num 2 and up, only characters other than oya, the sub character and type
					// 1 stop the throw. For num 0 or 1 any hit stops it. Step 0 is never tested.
					if(num >= 2){
						if(step > 0){
							hit = chr_hit_chk_throw(app , num , (short)dx , (short)dy , 1);
							if(hit >= 0 && hit != oya && hit != app.ply_sub_num && app.gchr_char_type[hit] != 1){//敵はそのまま
								step_max = step;
								work = -2;
							}
						}
					}else if(step > 0 && chr_hit_chk_throw( app, num , (short)dx , (short)dy , 1) >= 0){//味方は少し進んだところで停止
						step_max = step;
						work = -2;
					}
					mapHeight[tm] = app.map_dat_height[celX][celY] & KEY_DIR_1;
					// Height is compared only while no 888 rise is pending and this probe is
					// unblocked.
					if((mapHeight[tm] != app.gchr_height[oya][move_point_tbl[k][tm]]) && jump != 888 && param_tbl[tm] >= 0 && work >= 0){
						jump = mapHeight[tm] - app.gchr_height[oya][move_point_tbl[k][tm]];
						if(jump > 0){
							if(w_param_tbl[tm] >= app.atrWlk[1] && w_param_tbl[tm] <= app.atrWlk[KEY_DIR_6]){//空中ブロック
								//空中ブロック上段は進行方向奥側のみ可能
								if(step_max - step >= 6 && ((k & 1) == 1)){	//手間かかるけどマップに穴があいていないかチェック
									param_tbl[tm] = 99;
								}else{
									step_max = step;
									work= -3;
								}
							}else if((step > 1) || (jump != 1)){//飛び上がり高さ制限(高さ1、足場なし、移動距離1のみ許容)
								step_max = step;
								work = -4;
							}

							if(jump == 1)
							{
								param_tbl[tm] = 888;
							}
						}else{
							// On a drop, the cell is compared with the last one stored in
							// app.oldMapX/oldMapY. A height change within the last six steps stops
							// the walk with -5.
							if(app.oldMapX[tm] != celX || app.oldMapY[tm] != celY){
								if(w_mapHeight[tm] != mapHeight[tm]){
									if(step_max - step < 6){		//手間かかるけどマップに穴があいていないかチェック
										step_max = step;
										work = -5;
									}
								}
								app.oldMapX[tm] = celX;
								app.oldMapY[tm] = celY;
								w_mapHeight[tm] = mapHeight[tm];
								cnt = 0;
							}
							param_tbl[tm] = 999;//平坦を示す
						}
					}
				}
			}
			//マップ平坦面チェック
			if(tm >= 2){
				// tm is reused as a flag: one less than atrWlk[KEY_DIR_9] when either tile lies
				// below that bound.
				tm = app.atrWlk[KEY_DIR_9];
				if(work >= 0){
					if(w_param_tbl[0] < app.atrWlk[KEY_DIR_9] || w_param_tbl[1] < app.atrWlk[KEY_DIR_9]){
						tm = app.atrWlk[KEY_DIR_9] - 1;
					}
				}
				if(work >= 0){
					if(param_tbl[0] == 888 || param_tbl[1] == 888){
						jump = 888;
					}
				}
				if(param_tbl[0] == 999 || param_tbl[1] == 999){
					cnt ++;
				}
				// Uneven corners near the end, or both tiles below atrWlk[KEY_DIR_9], rewind to
				// the last stable point. A pending 888 rise also gives -4.
				if(mapHeight[0] != mapHeight[1] && (step_max - step < 6 || (w_param_tbl[0] < app.atrWlk[KEY_DIR_9] && w_param_tbl[1] < app.atrWlk[KEY_DIR_9]))){	//手間かかるけどマップに穴があいていないかチェック
					if(tm == app.atrWlk[KEY_DIR_9] || jump == 888){
						curX = sx;
						curY = sy;
						if(jump == 888){
							ret = -4;
						}
						break;
					}
				}else if(work < 0){
					curX = sx;
					curY = sy;
					if(jump == 888){
						jump = 0;
						ret = -4;
						break;
					}
				}else if(mapHeight[0] == mapHeight[1] && param_tbl[0] != 99 && param_tbl[1] != 99){	//正常終了
					if(cnt == 0 || cnt >= 6){
						sx = curX;
						sy = curY;
					}
				}

				// Holding step back while param advances keeps mov growing one band per pass.
				// Lowering step_max keeps the final distance unchanged.
				if(param_tbl[0] == 99 || param_tbl[1] == 99){//空中ブロックならワンステップ遅らせる
					if(k == 1 || k == 3){
						param ++;
						step_max --;
						step --;
					}
				}else if(jump == 888)	{//プレス穴不完全なのでちょっと戻す
					step_max = 7;
				}
			}else{
				// Reached only through the off-map break, so this returns -1.
				return param_tbl[tm];
			}
		}
		if(ret < 0){
			return ret;
		}
		// Less than one full cell of travel, or landing on oya's own position, counts as no throw
		// (-5).
		if(step_max * (USER_KEY_BUTTON_MAX / cel_move_cnt) < USER_KEY_BUTTON_MAX){
			return -5;
		}
		if(curX == app.gchr_object_x[oya] && curY == app.gchr_object_y[oya]){
			return -5;
		}
		app.throw_chk_pos[0] = (short)curX;
		app.throw_chk_pos[1] = (short)curY;
		return 1;
	}
	void ply_status_init(GameLib app)
	{
		// Clears the cell memory chr_throw_chk_sub keeps between calls, and the six
		// ply_act_mov_sub entries.
		int i;
		for(i = 0; i < 2;i++)
		{
			app.oldMapX[i] = app.oldMapY[i] = 0;
		}
		for(i = 0;i < 6;i++)
		{
			app.ply_act_mov_sub[i] = 0;
		}
	}
	
	bool psh_chk(GameLib app, int  num)
	{
		return true;
	}
	
	
	/////////////////////////////////
	//あたり判定(実際の座標で判定)
	//num=非表示にしてほしいキャラNo x,y=非表示にしてほしいキャラの座標
	//modは2が放物線判定在、0が通常判定
	/////////////////////////////////
	public int chr_hit_chk(GameLib app, int num  , short x , short y , int mod)
	{
		// Mode 0 scans forward. chr_hit_chk_throw scans backward and skips move type 9 characters.
		return chr_hit_chk_sub( app, num , x , y , mod , 0 ,-1);
	}

	int chr_hit_chk_throw(GameLib app, int num , short x , short y , int mod)
	{
		return chr_hit_chk_sub( app , num , x , y , mod , 1 ,-1);
	}
	int chr_hit_chk_sub(GameLib app, int num  , short x , short y , int mod , int chk_mode , int not_chk)
	{
		// Returns the first character whose box contains (x, y), or -1; not_chk names one index to
		// ignore.
		int		i,j,continues,finish,mod_bosu,w_mod,w_mod_y;
		mod_bosu = 1;
		
		if(chk_mode == 1){
			mod_bosu = 0;
		}
		if(mod_bosu == 0){//逆順チェック
			i = app.eveChrCnt - 1;
			j = 0;
			continues = -1;
			finish = i;
		}else{
			i = 0;
			j = app.eveChrCnt - 1;
			continues = 1;
			finish = j;
		}
		// Move type 11 checks only indices 1 and 0. finish=1 also lets them skip the screen, life
		// and flag tests.
		if(app.gchr_move_type[num] == 11){
			i = 1;
			j = 0;
			continues = -1;
			finish = i;
		}
		for(;((continues > 0 && i <= j) || (continues < 0 && i >= j));i+=continues)
		{
			if(i == not_chk){
				continue;
			}
			if(app.gchr_move_type[i] == 9 && chk_mode != 0){//放物線対象外＆投げ判定なし
				continue;
			}			//2021.9.24クイズマジック対策
			// Skips the checker itself, the acting character, the partner pairs and type 14.
			if( i == num || i == app.ply_act_num|| (num == app.ply_sub_num && i == app.plyIdx) || (ply_npc_chk(app) != 0 && ply_npc_get(app) == i && num == app.plyIdx) || app.gchr_char_type[i] == 14){
				continue;
			}
			// The sub character is ignored for mod 0 and 2. Other mods consider it only when bit
			// value 2 of scr_hensu[3700] is set.
			if(i == app.ply_sub_num && app.gchr_move_type[num] != 5 && app.gchr_char_type[num] != 4){
				switch(mod){
					case 0:
					case 2:
						continue;
					default:
						if((app.scr_hensu[3700] & 2) == 0){ continue;}
						break;
				}
			}
			if((app.gchr_flg[num] & 0x20000) != 0 && app.gchr_bur_chr[num] == i){
				continue;
			}
			// If num itself has flg2 bit 0x80, every candidate is skipped and the result is -1.
			if((app.gchr_flg2[num] & 0x80) != 0){
				continue;
			}
			// Candidates must be on screen within 128, alive, and have KEY_DIR_18 and flg2 0x80
			// clear.
			if(finish == 1 || (chk_scr_area( app , i , app.gchr_x[i] , app.gchr_y[i] , 128 , 0) && gchr_chk_life( app , i) != false && (app.gchr_flg[i] & KEY_DIR_18) == 0 && (app.gchr_flg2[i] & 0x80) == 0)){
				w_mod = w_mod_y = 0;
				//放物線判定起動時は画像の位置で判定しない
				if(app.gchr_move_type[num] == 9){	//放物線判定
					w_mod = bos_correc_pos( app , num , 0 , x);
					w_mod_y = bos_correc_pos( app , num , 1 , y);
					if(w_mod != 0){
						if(w_mod >= app.gchr_x[i] && w_mod < app.gchr_x[i] + app.gchr_atr_size_x[i] && y >= app.gchr_y[i] && y < app.gchr_y[i] + app.gchr_atr_size_y[i]){
							break;
						}
					}else if(w_mod_y != 0 && x >= app.gchr_x[i] && x < app.gchr_x[i] + app.gchr_atr_size_x[i] && w_mod_y >= app.gchr_y[i] && w_mod_y < app.gchr_y[i] + app.gchr_atr_size_y[i]){
						break;
					}
				}
				//通常判定
				if((app.gchr_char_type[i] != 2 && app.gchr_char_type[i] != 9 && app.gchr_char_type[i] != 11 && app.gchr_char_type[i] != KEY_DIR_SC_UP) && x >= app.gchr_x[i] && x < app.gchr_x[i] + app.gchr_atr_size_x[i] && y >= app.gchr_y[i] && y < app.gchr_y[i] + app.gchr_atr_size_y[i]){//通常判定
					bool height_chk = false;
					// If either side has SYS_KEY_BUTTON_OFF in flg2, a hit needs one of num's four
					// corner heights to equal one of i's.
					if( ((app.gchr_flg2[num] & SYS_KEY_BUTTON_OFF) != 0) || ((app.gchr_flg2[i] & SYS_KEY_BUTTON_OFF) != 0))
					{
						for(int t = 0; t < 4; t++)
						{
							for(int z = 0; z < 4; z++)
							{
								if(app.gchr_height[num][t] == app.gchr_height[i][z])
								{
									height_chk = true;
								}
							}
						}
					}else{
						height_chk = true;
					}
					if(height_chk && ( app.gchr_image_num[i] != 0 || app.gchr_char_type[i] == 3 || app.gchr_char_type[i] == 10 ||nul_floor_chk(app, app.gchr_x[ i ], app.gchr_y[ i ]) )){
						break;
					}
				}else if(app.gchr_char_type[num] == 1 && mod == 2 && (app.gchr_char_type[i] == 2 || app.gchr_char_type[i] == 9 || app.gchr_char_type[i] == 11 || app.gchr_char_type[i] == KEY_DIR_SC_UP) && (x >= app.gchr_x[i] && x < app.gchr_x[i] + app.gchr_atr_size_x[i] && y >= app.gchr_y[i] && y < app.gchr_y[i] + app.gchr_atr_size_y[i])){
					break;
				}
			}
		}
		// A finished forward scan ends at j+1, so it is mapped to -1; a backward scan already ends
		// at -1.
		if(continues > 0 && i > j){
			i = -1;
		}
		// In this airship state the player can only hit type 10 characters.
		if(app.air_ship_ofy > 0 && num == app.plyIdx && app.scr_flg[KEY_DIR_23] == 2)
		{
			if(i >= 0 && app.gchr_char_type[i] == 10){
				return i;
			}
			return  -1;
		}
		return i;
	}

	//特定キャラ判定用
	int chr_hit_chk2(GameLib app, int num  , int x ,int y)
	{
		int		i;
		int		w_r,w_d;
		// Scans backward for a live, hittable character strictly overlapping num's box placed at
		// (x, y); it returns -1 when none does.
		w_r = x + app.gchr_atr_size_x[num];

		w_d = y + app.gchr_atr_size_y[num];

		i = app.eveChrCnt - 1;
		for(;i >= 0;i--)
		{
			if(i == num || i == app.ply_act_num || i == app.ply_sub_num || app.gchr_char_type[i] == 14){
				continue;
			}
			int chr_x = w_r;
			int chr_y = w_d;
			if(gchr_chk_life( app , i) && (app.gchr_flg[i] & KEY_DIR_18) == 0 && app.gchr_char_type[i] != 2 && app.gchr_char_type[i] != 9 && app.gchr_char_type[i] != 11 && app.gchr_char_type[i] != KEY_DIR_SC_UP){
				int chr_width = app.gchr_x[ i ] + app.gchr_atr_size_x[ i ];
				int chr_height = app.gchr_y[ i ] + app.gchr_atr_size_y[ i ];
				if(x < chr_width && chr_x > app.gchr_x[ i ] &&
				   y < chr_height && chr_y > app.gchr_y[ i ]){	//あたり
				   	break;
				}
			}
		}
		return i;
	}

	/*=========================================
	あたり判定(宝箱用(40*40を掘った際、足元が空間かそうでないかで場合分けする))
	=========================================*/
	public int chr_box_hit_chk(GameLib app, int num  , int x , int y)
	{
		int		i;
		int		w_r,w_d,test;
		test = 0;
		// Both boxes are one cell square, and only image numbers 53 to 60 count.
		w_r = x + USER_KEY_BUTTON_MAX;

		w_d = y + USER_KEY_BUTTON_MAX;

		for(i = app.eveChrCnt - 1;i >= 0;i--)
		{
			if(i == num || i == app.ply_act_num || i == app.ply_sub_num || app.gchr_char_type[i] == 14){
				continue;
			}
			test = 0;
			int chr_x = w_r;
			int chr_y = w_d;
			if(gchr_chk_life( app , i)){
				switch(app.gchr_image_num[i]){
					case 53://雲:0
					case 54://アイス楕円:0
					case 55://氷:0
					case 56://東の氷:0
					case 57://赤い氷:0
					case 58://南の氷:0
					case 59://緑の氷:0
					case 60:test = 1;break;//西の氷:0
				}
				if(test != 0){
					int chr_width = app.gchr_x[ i ] + USER_KEY_BUTTON_MAX;

					int chr_height = app.gchr_y[ i ] + USER_KEY_BUTTON_MAX;
					if(x < chr_width && chr_x > app.gchr_x[ i ] && y < chr_height && chr_y > app.gchr_y[ i ]){	//あたり
						return i;
					}
				}
			}
		}
		return -1;
	}

	public int chr_hit_chk3(GameLib app, int num  , int x ,int y)
	{
		int		i;
		int		w_r,w_d;
		// Same scan as chr_hit_chk2, but both boxes are one cell square.
		w_r = x + USER_KEY_BUTTON_MAX;

		w_d = y + USER_KEY_BUTTON_MAX;

		i = app.eveChrCnt - 1;
		for(;i >= 0;i--)
		{
			if(i == num || i == app.ply_act_num || i == app.ply_sub_num || app.gchr_char_type[i] == 14){
				continue;
			}
			int chr_x = w_r;
			int chr_y = w_d;
			if(gchr_chk_life( app , i) && (app.gchr_flg[i] & KEY_DIR_18) == 0 && app.gchr_char_type[i] != 2 && app.gchr_char_type[i] != 9 && app.gchr_char_type[i] != 11 && app.gchr_char_type[i] != KEY_DIR_SC_UP){
				int chr_width = app.gchr_x[ i ] + USER_KEY_BUTTON_MAX;
				int chr_height = app.gchr_y[ i ] + USER_KEY_BUTTON_MAX;
				if(x < chr_width && chr_x > app.gchr_x[ i ] &&
				   y < chr_height && chr_y > app.gchr_y[ i ]){	//あたり
				   	break;
				}
			}
		}
		return i;
	}
	

	//キャラクターの判定面積(ｘｙを起点としてパ−センテージで大きさ決定)
	//num:判定起点キャラ,x:起点Ｘ,y:起点Ｙ,chk:判定の相手先,par:半径の長さ
	int chr_area_hit_chk(GameLib app, int num  , int x , int y , int chk , int par)
	{

		int		i,j,k,l;
		int		w_hanrei;
		int		w_ret = -1;

		if(gchr_chk_life( app , chk) && (app.gchr_flg[chk] & KEY_DIR_18) == 0 && app.gchr_char_type[chk] != 2 && app.gchr_char_type[chk] != 9 && app.gchr_char_type[chk] != 11 && app.gchr_char_type[chk] != KEY_DIR_SC_UP){
			// Radius is the mean width scaled by par percent: widths 32 and 48 at par 80 give
			// 40*80/100 = 32, compared with the centre distance.
			w_hanrei = (app.gchr_atr_size_x[num] + app.gchr_atr_size_x[chk]) / 2;
			w_hanrei = w_hanrei * par / 100;
			i = x + app.gchr_atr_size_x[num] / 2;

			j = y + app.gchr_atr_size_y[num] / 2;

			k = app.gchr_x[ chk ] + app.gchr_atr_size_x[ chk ] / 2;

			l = app.gchr_y[ chk ] + app.gchr_atr_size_y[ chk ] / 2;
			
			if(sub_dis_get( app , i , j , k , l) <= w_hanrei){
				w_ret = chk;
			}
		}
		return w_ret;
	}
	
	

	
	void switch_on_chr_chk(GameLib app, int num)
	{
		int w_mask,i,continues,w_ret,psh;

		w_mask = 0;
		continues = psh = 0;
		w_ret = 6;
		int ix;
		int eve_scr_hensu = app.scr_hensu[269 + app.ply_sub_num];

		// Runs only when the fixed-point position equals the screen position times 65536.
		ix = app.gchr_x[ app.plyIdx ] * 65536;

		int iy = app.gchr_y[ app.plyIdx ];

		iy *= 65536;
		if(app.ply_fmov_x[ app.plyIdx ] != ix || app.ply_fmov_y[ app.plyIdx ] != iy){
			return ;
		}
		for(i = 0;i < 2;i++)
		{
			// The other player counts only when its event value is 0 or 1 and bit value 2 of
			// scr_hensu[3700] is set.
			if(i != app.plyIdx && (eve_scr_hensu < 0 || eve_scr_hensu >= 2 || (app.scr_hensu[3700] & 2) == 0)){
				continue;
			}
			int par = KEY_DIR_ANA_ALL;
			// A player already on the switch uses a smaller radius of 80 percent, so stepping off
			// takes more distance than stepping on.
			if((app.scr_flg[w_ret] & (1 << (1 + i))) != 0){
				par = 80;
			}
			if(chr_area_hit_chk( app, num , app.gchr_x[ num ] , app.gchr_y[ num ] , i , par) != -1){
				w_mask |= (1 << (1 + i));
			}
			psh = 1;
		}
		if(psh != 0){
			continues = -1;
			// The event fires on a change from no bits set to some, or from some to none.
			if(app.scr_flg[w_ret] == 0){
				if(w_mask != 0){	//新しくトリガー
					continues = num;
				}
			}else{
				if(w_mask == 0){	//オフトリガー
					continues = num;
				}
			}
			app.scr_flg[w_ret] = (sbyte)w_mask;
			if(continues != -1){
				app.scr_hensu[KEY_DIR_SC_DN] = 1;
				Scr_event_go_chk(app , (short)num);
			}
		}
	}
	void tbox_tmp_think(GameLib app, int num)	//一時的に出す仮処理(本来はフラグ、ベクトル、変数で管理？)
	{
		// Counts down while visible. Below 6, even counts set KEY_DIR_18, which nothing here
		// clears. At 0 the character becomes hidden, which stops the countdown.
		if((app.gchr_flg[ num ] & KEY_DIR_2) == 0 && app.gchr_think_cnt[ num ] > 0){
			app.gchr_think_cnt[ num ] --;
			app.gchr_flg[ num ] &= ~ 0x20;		//文字表示OFF
			if(app.gchr_think_cnt[ num ] < 6 && (app.gchr_think_cnt[ num ] & 1) == 0){
				app.gchr_flg[ num ] |= KEY_DIR_18;		//あたり判定OFF
			}
			if(app.gchr_think_cnt[ num ] == 0){
				app.gchr_flg[ num ] |= KEY_DIR_2;		//見えない
			}
		}
	}

	bool nul_floor_chk( GameLib app , int x,int y)
	{
		int i;
		// Returns false for tiles between atrWlk[KEY_DIR_7] and atrWlk[3], and true for any other
		// tile.
		int mapX = x / USER_KEY_BUTTON_MAX;
		
		int mapY = y / USER_KEY_BUTTON_MAX;
		i = app.map_data[ mapX ][ mapY ] & 0x0fff;
		if( i >= app.atrWlk[ KEY_DIR_7 ] && i <= app.atrWlk[ 3 ])
		{
			return false;
		}
		return true;
	}

}
