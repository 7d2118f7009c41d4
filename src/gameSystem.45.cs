public partial class gameSystem{
	/// <summary>
	/// Signed weight added to the balance total, picked by gchr_weight % 10 of each character
	/// standing in the balance zone in eve_sikake_ctrl.
	/// </summary>
	sbyte[] sikake_wit = {-11, -7, -4, -2, 0, 2, 5, 7, 11};
	/// <summary>
	/// Resting Y of the two balance characters. Entry 1 moves opposite to entry 0, and the success
	/// check compares the last one's Y with the integer midpoint (112 + 175) / 2 = 143.
	/// </summary>
	short[] sikake_pos = {112, 175};
	/// <summary>
	/// Indexed [map][place] with the values of scr_hensu[299] and scr_hensu[300]. A value above
	/// zero makes sp_chr_save_chk and sp_chr_save process moving floors, and get_map_item_num2 sums
	/// a row's earlier entries into a start offset.
	/// </summary>
	sbyte[][] map_flo_max_tbl = new sbyte[][]{
		new sbyte[]{5, 1, 0, 0, 0, 10, 0, 5, 0, 7, 0, 8, 0, 0, 13, 1, 0, 2, 0, 2, 0, 0, 1, 2, 0, 8},
		new sbyte[]{0, 3, 0, 0, 0, 0, 6, 0, 0, 6, 0, 6, 0, 2, 0, 5, 0, 6, 0, 5, 0, 0, 8, 6, 0, 0},
		new sbyte[]{1, 0, 0, 1, 0, 0, 3, 0, 0, 0, 0, 0, 0, -1, 0, -1, 0, 0, 0, 6, 0, 0, 0, 8, 0, 0},
		new sbyte[]{3, 0, 0, 3, 0, 6, 0, 0, 0, 0, 0, 4, 0, 0, 3, 0, 0, 0, 0, 0, 1, 0, 1, 0, 0, 0},
		new sbyte[]{2, 1, 0, 2, 0, 3, 0, 0, 2, 0, 0, 0, 0, 12, 0, -1, 0, 3, 0, 4, 0, 0, 1, 0, 0, 3},
		new sbyte[]{0, 3, 0, 0, 0, 0, 3, 0, 0, 3, 0, 3, 0, 2, 0, 3, 0, 0, 0, 3, 0, 0, 4, 3, 0, 0}
	};
	/// <summary>
	/// One row per moving floor. Column 0 is matched against the stage code built in mov_flor_init.
	/// Column 1 is matched against the floor's ordinal and also picks its save record. Column 2
	/// selects the axis. Columns 3 and 4 are the two end cells. Column 5 reloads gchr_think_cnt,
	/// and column 6 is doubled into the base speed. Column 7 is a scr_flg index that holds the
	/// floor still until set, or 999 for none. The row whose column 0 is -1 ends the table.
	/// </summary>
	short[][] flo_thk_tbl = new short[][]{
		new short[]{20480, 0, 1, 3, 6, 16, 1, 0},
		new short[]{20481, 0, 1, 2, 3, 20, 1, 0},
		new short[]{20482, 0, 0, 1, 6, 16, 1, 0},
		new short[]{20485, 0, 1, 2, 1, 10, 1, 0},
		new short[]{20485, 1, 0, 5, 6, 16, 1, 0},
		new short[]{20489, 0, 1, 3, 8, 16, 1, 0},
		new short[]{20810, 2, 1, 13, 23, 16, 1, 0},
		new short[]{20812, 0, 0, 7, 5, 16, 1, 0},
		new short[]{20813, 1, 1, 3, 15, 15, 1, 0},
		new short[]{20814, 2, 1, 13, 15, 15, 1, 0},
		new short[]{20815, 3, 0, 7, 4, 16, 1, 728},
		new short[]{20816, 0, 1, 1, 3, 16, 1, 0},
		new short[]{20816, 1, 0, 6, 3, 16, 1, 0},
		new short[]{20817, 0, 1, 2, 4, 20, 1, 0},
		new short[]{20821, 0, 1, -1, 5, 16, 1, 728},
		new short[]{20822, 0, 1, -1, 13, 15, 1, 0},
		new short[]{20823, 0, 1, -1, 20, 15, 1, 0},
		new short[]{20824, 0, 1, -1, 30, 16, 1, 0},
		new short[]{20825, 0, 1, 12, 14, 16, 1, 0},
		new short[]{20826, 0, 0, 5, 19, 16, 1, 0},
		new short[]{21361, 2, 0, 13, 23, 16, 1, 0},
		new short[]{21396, 3, 1, 5, 33, 16, 1, 0},
		new short[]{21396, 4, 0, 16, 33, 16, 1, 0},
		new short[]{21424, 1, 1, -1, 18, 16, 1, 664},
		new short[]{21425, 2, 1, 10, 23, 16, 1, 0},
		new short[]{21605, 0, 1, -1, 31, 16, 1, 728},
		new short[]{21840, 4, 0, 19, 16, 16, 1, 0},
		new short[]{22618, 0, 0, 8, 27, 16, 1, 0},
		new short[]{23404, 0, 0, 6, 16, 16, 1, 0},
		new short[]{23406, 0, 0, 6, 16, 16, 1, 0},
		new short[]{23891, 3, 0, 2, 14, 8, 1, 824},
		new short[]{23931, 0, 1, 13, 21, 16, 1, 0},
		new short[]{24110, 0, 1, 13, 30, 16, 1, 0},
		new short[]{24112, 0, 1, 10, 27, 16, 1, 0},
		new short[]{24113, 0, 1, 4, 24, 16, 1, 0},
		new short[]{24113, 0, 1, 4, 24, 16, 1, 0},
		new short[]{24114, 2, 0, 6, 4, 16, 1, 0},
		new short[]{24114, 3, 1, 12, 4, 16, 1, 0},
		new short[]{24121, 0, 1, 11, 13, 16, 1, 0},
		new short[]{24123, 0, 1, 5, 17, 16, 1, 0},
		new short[]{24151, 0, 1, 4, 25, 16, 1, 0},
		new short[]{24152, 3, 0, 15, 10, 6, 1, 0},
		new short[]{24173, 2, 1, 14, 16, 6, 1, 0},
		new short[]{24213, 0, 1, 3, 14, 10, 1, 0},
		new short[]{24214, 0, 1, 3, 14, 10, 1, 0},
		new short[]{24215, 0, 1, 3, 14, 8, 1, 0},
		new short[]{24552, 1, 0, 4, 24, 16, 1, 0},
		new short[]{24908, 0, 0, 6, 16, 16, 1, 0},
		new short[]{24912, 0, 0, 3, 15, 16, 1, 0},
		new short[]{25190, 2, 1, 6, 26, 8, 1, 0},
		new short[]{25195, 2, 0, 12, 7, 16, 1, 0},
		new short[]{25453, 0, 1, 3, 14, 10, 1, 0},
		new short[]{25454, 1, 0, 1, 7, 4, 1, 0},
		new short[]{-1, -1, -1, -1, -1, -1, -1, -1}
	};
	/// <summary>
	/// Indexed by a saved think value. eve_sinkei_ctrl restores column 0 as gchr_move_type when a
	/// pairing fails.
	/// </summary>
	sbyte[][] mst_think_tbl = new sbyte[][]{
		new sbyte[]{5, 0},
		new sbyte[]{5, 1},
		new sbyte[]{5, 2},
		new sbyte[]{8, -1},
		new sbyte[]{5, 4},
		new sbyte[]{4, -1},
		new sbyte[]{0, 2},
		new sbyte[]{12, -1}
	};

	/// <summary>
	/// Returns the highest-indexed living floor (move type 5) under a probe point of character num,
	/// or -1. The probe X is num's centre plus ofsx. The probe Y is the top edge when ofsy is
	/// negative, otherwise one move step above the bottom edge.
	/// </summary>
	int mov_flo_dis_chk(GameLib app,int num,int ofsx,int ofsy){
		int i;
		int chkx = app.gchr_x[num]+app.gchr_atr_size_x[num]/2+ofsx;
		int chky,chkdy;
		if(ofsy<0){
			chky = app.gchr_y[num]+ofsy;
			// chkdy = -1 always passes the player's lower-edge tolerance test below.
			chkdy = -1;
		}else{
			// Bottom edge minus one step of USER_KEY_BUTTON_MAX / cel_move_cnt, so the probe sits
			// just inside the feet.
			chky = app.gchr_y[num]+(app.gchr_atr_size_y[num]-USER_KEY_BUTTON_MAX/cel_move_cnt)+ofsy;
			chkdy = app.gchr_y[num]+app.gchr_atr_size_y[num];
		}
		// Searching from the end lets later-spawned floors win when two overlap.
		for(i=app.eveChrCnt-1;i>=0;i--){
			//床いらず
			if(app.gchr_move_type[i] != 5)continue;
			//生存チェック
			if(!gchr_chk_life(app,i))continue;
			//主人公キャラの場合
			if(app.plyIdx == num){
				int size_x = app.gchr_atr_size_x[i];
				int size_y = app.gchr_atr_size_y[i];
				// Player case: the probe must lie inside the floor box with inclusive edges.
				if(chkx >=app.gchr_x[i] && chkx<=(app.gchr_x[i]+size_x) && chky >= app.gchr_y[i] && chky<=(app.gchr_y[i]+size_y)){
					// The lower edge may hang below the floor by three move steps when now_mov_flg
					// is 0, but by only one step otherwise.
					if(app.now_mov_flg == 0){
						if(chkdy <= (app.gchr_y[i]+size_y+USER_KEY_BUTTON_MAX/cel_move_cnt*3))return i;
					}else{
						if(chkdy <= (app.gchr_y[i]+size_y+USER_KEY_BUTTON_MAX/cel_move_cnt))return i;
					}
				}
			}else{
				//さぶキャラの場合
				if(app.lif_thw_flg == 0){
					int size_x = app.gchr_atr_size_x[i];
					int size_y = app.gchr_atr_size_y[i];
					if(chkx >=(app.gchr_x[i] ) && chkx<=(app.gchr_x[i]+size_x)){ 
						// num is never plyIdx at this point, so this branch serves ply_sub_num
						// only.
						if(num == app.plyIdx ||num == app.ply_sub_num ){
							// With no offset, a probe in the floor's upper half is tested one step
							// lower, and a probe in the lower half is tested one step higher
							// against a range extended two steps below the floor's middle.
							if(ofsy == 0 && ofsx == 0){
								if(chky <= (app.gchr_y[i]+size_y/2) ){
									if((chky+USER_KEY_BUTTON_MAX/cel_move_cnt) >= app.gchr_y[i] && (chky+USER_KEY_BUTTON_MAX/cel_move_cnt) <= (app.gchr_y[i]+size_y)){
										return i;
									}
								}else{
									if((chky-USER_KEY_BUTTON_MAX/cel_move_cnt) >= app.gchr_y[i] && (chky-USER_KEY_BUTTON_MAX/cel_move_cnt) <= (app.gchr_y[i]+size_y/2+USER_KEY_BUTTON_MAX/cel_move_cnt*2)){
										return i;
									}
								}
							}else{
								if((chky+USER_KEY_BUTTON_MAX/cel_move_cnt) >= app.gchr_y[i] && (chky+USER_KEY_BUTTON_MAX/cel_move_cnt) <= (app.gchr_y[i]+size_y)){
									return i;
								}
							}
						}else{
							if((chky+USER_KEY_BUTTON_MAX/cel_move_cnt) >= app.gchr_y[i] && (chky+USER_KEY_BUTTON_MAX/cel_move_cnt) <= (app.gchr_y[i]+size_y)){
								return i;
							}
						}
					}
				}else{
					// While lif_thw_flg is set, only char type 0 is tested, using strict interior
					// bounds. Any other type ends the search at once with -1.
					if(app.gchr_char_type[num] == 0){
						int size_x = app.gchr_atr_size_x[i];
						int size_y = app.gchr_atr_size_y[i];	
						if(chkx >(app.gchr_x[i] ) && chkx<(app.gchr_x[i]+size_x) && chky >(app.gchr_y[i] ) && chky<(app.gchr_y[i]+size_y)){
							return i;
						}
					}else{
						return -1;
					}
				}
			}
		}
		// When no floor matched, the loop leaves i at -1, so -1 is returned.
		return i;
	}

	/// <summary>
	/// Returns 1 when character num should drop into a hole, else 0.
	/// </summary>
	int map_fal_chk(GameLib app,int num){
		int mapx,mapy;
		int akibi;
		int idx;

		// No falling while scr_hensu[3] equals KEY_DIR_MENU or while ply_ent_flg is set.
		if(app.scr_hensu[3] == KEY_DIR_MENU || app.ply_ent_flg != 0){
			return 0;
		}
		// Map cell of the character's centre point.
		mapx = (app.gchr_x[num]+app.gchr_atr_size_x[num]/2)/USER_KEY_BUTTON_MAX;
		mapy = (app.gchr_y[num]+app.gchr_atr_size_y[num]/2)/USER_KEY_BUTTON_MAX;
		// A hole is an attribute within atrWlk[KEY_DIR_7]..atrWlk[3], both ends inclusive.
		akibi = map_hit_get(app,num,mapx,mapy,0);
		//もし穴なら
		if(akibi >= app.atrWlk[KEY_DIR_7] && akibi <= app.atrWlk[3]){
			int tmpy;
			//穴のある位置のちょっと下を調べる
			tmpy = (app.gchr_y[num]+app.gchr_atr_size_y[num]*3/4)/USER_KEY_BUTTON_MAX;
			// The cell at three quarters of the height must also be a hole, so a character merely
			// touching a hole's edge does not fall.
			akibi = map_hit_get(app,num,mapx,tmpy,0);
			//もし穴じゃなかったら
			if(akibi < app.atrWlk[KEY_DIR_7] || akibi > app.atrWlk[3])return 0;
			//もしクモの巣があったら
			idx = cobweb_pos_chk(app,mapx*USER_KEY_BUTTON_MAX,mapy*USER_KEY_BUTTON_MAX);
			// A cobweb at the centre cell's pixel origin holds the character up.
			if(idx != -1){
				return 0;
			}
			return 1;
		}
		return 0;
	}


	/// <summary>
	/// Returns the movement speed to use when the next step is taken. mod 0 is normal walking along
	/// gchr_move_muki. Any other mod is being pushed along gchr_muki.
	/// </summary>
	int mov_srp_chk(GameLib app,int num,int spd,int mod){
		int akibi;
		int mapx,mapy;
		int muki;
		int posx,posy;

		muki = (mod == 0?app.gchr_move_muki[num]:app.gchr_muki[num]);
		posx = muki_pos_get2(app,0,app.gchr_x[num],(sbyte)muki,spd);
		posy = muki_pos_get2(app,1,app.gchr_y[num],(sbyte)muki,spd);
		//もし通常移動なら
		if(mod == 0){
			// One-pixel nudges per direction before taking the centre point, which shifts the
			// sampled cell near boundaries.
			if(muki == 1 || muki == 5 || muki == 4)posy -= 1;
			if(muki == 2 || muki == 5 || muki == 6)posx -= 1;
			if(muki == 4)posx += 1;
			mapx = posx+app.gchr_atr_size_x[num]/2;
			mapy = posy+app.gchr_atr_size_y[num]/2;
		}else{
		//押され移動なら
			if((muki&1) == 0){
				//上下向き
				posy += app.gchr_atr_size_y[num]/2;
			}else{
				//左右向き
				posx += app.gchr_atr_size_x[num]/2;
			}
			// For directions 0 and 3 the probe moves to the far edge of the box, so the leading
			// edge is tested.
			if(muki == 0)posx += app.gchr_atr_size_x[num]-1;
			if(muki == 3)posy += app.gchr_atr_size_y[num]-1;

			mapx = posx;
			mapy = posy;
		}
		//マップデータに直す
		mapx /= USER_KEY_BUTTON_MAX;
		mapy /= USER_KEY_BUTTON_MAX;

		// The mask keeps bit 0x2000 and the low byte of the map cell for comparison with atrWlk
		// thresholds.
		akibi = app.map_data[mapx][mapy] & 0x20ff;
		if(mod == 0){
			//穴だったら
			if(akibi > app.atrWlk[3] && akibi <= app.atrWlk[5]){
				return spd;
			}
		}else{
			// When pushed into an attribute above atrWlk[3], the speed is clipped to the distance
			// from the current coordinate to its cell boundary.
			if(akibi > app.atrWlk[3]){
				//マップの境目だったら
				if((muki & 1) == 0){
					// Distance back to the cell start. For cell size C and x = 2C + 6, this is 2C
					// - (2C + 6) = -6, which becomes 6.
					spd = (app.gchr_x[num]/USER_KEY_BUTTON_MAX)*USER_KEY_BUTTON_MAX-app.gchr_x[num];
				}else{
					spd = (app.gchr_y[num]/USER_KEY_BUTTON_MAX)*USER_KEY_BUTTON_MAX-app.gchr_y[num];
				}
				if(spd < 0)spd *= -1;
				if(muki == 0 || muki == 3 ){
					// Directions 0 and 3 measure to the next boundary instead. With the 6 above
					// this gives C - 6. A character already aligned keeps 0.
					if(spd > 0)spd = USER_KEY_BUTTON_MAX-spd;
				}
			}
			return spd;
		}
		return spd /2;
	}

	/// <summary>
	/// Returns pos minus one cell when pos lies ahead of the boss on the chosen axis, else 0. cod 0
	/// checks X and needs an odd move direction. cod 1 checks Y and needs an even one.
	/// </summary>
	int bos_correc_pos(GameLib app,int num,int cod,int pos){
		int sta = 0;
		if(cod == 0 && ((app.gchr_move_muki[num] & 1) == 1)){
			if(pos-app.gchr_x[num] > 0){
				sta = pos-USER_KEY_BUTTON_MAX;
			}
		}else if(cod == 1 && ((app.gchr_move_muki[num] & 1) == 0)){
			if(pos-app.gchr_y[num] > 0){
				sta = pos-USER_KEY_BUTTON_MAX;
			}
		}
		return sta;
	}

	/// <summary>
	/// Copies the low nibble of map_dat_height at the four corners of num's object box into
	/// gchr_height[num][0..3]. The order is top-left, top-right, bottom-left, bottom-right.
	/// </summary>
	void chr_height_set(GameLib app,int num){
		int size_x,size_y;
		int mapx,mapy;
		int posx,posy;
		int i;

		// Characters already flagged with SYS_KEY_BUTTON_MOVE_END keep their heights.
		if((app.gchr_flg2[num]&SYS_KEY_BUTTON_MOVE_END) != 0){//動くギミック済みだったら
			return ;
		}
		// Minus one so the right and bottom corners fall on the last pixel inside the box.
		size_x = app.gchr_atr_size_x[num]-1;
		size_y = app.gchr_atr_size_y[num]-1;
		for(i=0;i<4;i++){
			posx = app.gchr_object_x[num];
			posy = app.gchr_object_y[num];
			switch(i){
			case 1:posx += size_x;break;
			case 2:posy += size_y;break;
			case 3:posx += size_x;posy += size_y;break;
			}
			//マップのデータに直す
			mapx = posx/USER_KEY_BUTTON_MAX;
			mapy = posy/USER_KEY_BUTTON_MAX;
			// A corner outside the map keeps its previous height value.
			if(mapx >= 0 && mapx < app.map_size_x && mapy >= 0 && mapy < app.map_size_y){
				app.gchr_height[num][i] = (sbyte)(app.map_dat_height[mapx][mapy] & 0x0f);
			}
		}
	}

	/// <summary>
	/// Sums map_flo_max_tbl[map][0..pla-1] when mod is 0, giving the first index for place pla. For
	/// example, map 0 and pla 3 give 5 + 1 + 0 = 6. Any other mod yields 0.
	/// </summary>
	int get_map_item_num2(GameLib app,int map,int pla,int mod){
		int i;
		int start = 0;
		for(i=0;i<pla;i++){
			if(mod == 0){
				start += map_flo_max_tbl[map][i];
			}
		}
		return start;
	}
	/// <summary>
	/// Clears the small-object table. scr_hensu[3736] holds the slot count. Each slot i keeps X at
	/// 3740+i, Y at 3760+i, character number at 3780+i, image at 3800+i and direction at 3820+i.
	/// </summary>
	void sp_chr_init(GameLib app){
		int i;
		for(i=0;i<KEY_DIR_6;i++){
			app.scr_hensu[3780+i] = 0;
		}
		app.scr_hensu[3736] = 0;
	}

	/// <summary>
	/// Restores num from its slot if it is already registered. Otherwise it appends num with its
	/// current object position, image and direction, provided fewer than KEY_DIR_6 slots are in
	/// use.
	/// </summary>
	void sp_chr_req(GameLib app,int num){
		int i,max;
		int idx = 0;
		//空いてる場所を探す
		max = app.scr_hensu[3736];
		i=0;
		for(;i<max;i++){
			idx = i;
			if(app.scr_hensu[3780+idx] == num){
				//あったら位置情報を復元
				app.gchr_x[num] = app.gchr_object_x[num] = app.scr_hensu[3740+idx];
				app.gchr_y[num] = app.gchr_object_y[num] = app.scr_hensu[3760+idx];
				app.gchr_image_num[num] = (sbyte)(app.scr_hensu[3800+idx] & 0xff);
				app.gchr_move_muki[num] = app.gchr_muki[num] = (sbyte)(app.scr_hensu[3820+idx] & 0xff);
				break;
			}
		}
		// i reaches max only when the search found nothing. A full table silently skips
		// registration.
		if(i == max && i < KEY_DIR_6){
			//見つからなかったら登録
			idx = i;
			app.scr_hensu[3780+idx] = (short)num;
			app.scr_hensu[3740+idx] = app.gchr_object_x[num];
			app.scr_hensu[3760+idx] = app.gchr_object_y[num];
			// Image and direction are stored as their low byte only.
			app.scr_hensu[3800+idx] = (short)(app.gchr_image_num[num] & 0xff);
			app.scr_hensu[3820+idx] = (short)(app.gchr_muki[num] & 0xff);
			app.scr_hensu[3736]++;
		}
	}
	/// <summary>
	/// Returns num's slot index, or -1. A stored number of 0 never matches.
	/// </summary>
	int sp_chr_idx_get(GameLib app,int num){
		int idx = -1;
		int i,max;
		max = app.scr_hensu[3736];
		for(i=0;i<max;i++){
			int chkno = app.scr_hensu[3780+i];
			if(chkno != 0 && chkno == num){
				idx = i;
				break;
			}
		}
		return idx;
	}

	/// <summary>
	/// Writes num's live position, image and direction back into its slot. Unregistered characters
	/// are ignored.
	/// </summary>
	void sp_chr_hensu_set(GameLib app,int num){
		int idx = sp_chr_idx_get(app,num);
		if(idx >= 0){
			app.scr_hensu[3740+idx] = app.gchr_x[num];
			app.scr_hensu[3760+idx] = app.gchr_y[num];
			app.scr_hensu[3800+idx] = (short)(app.gchr_image_num[num] & 0xff);
			app.scr_hensu[3820+idx] = (short)(app.gchr_muki[num] &0xff);
		}
	}

	/*********************************/
	//現在の状況がセーブしてある状況と違うかチェック
	int sp_chr_save_chk(GameLib app){
		// Returns 1 as soon as any tracked floor or small object differs from its saved record,
		// else 0.
		int i,maxchk;
		int flomax,maxflomax;
		int idx;
		int curmap,curpla;
		flomax = 0;
		// scr_hensu[299] and [300] are the current map and place, as also used for the stage code
		// in mov_flor_init.
		curmap = app.scr_hensu[299];
		curpla = app.scr_hensu[300];
		maxflomax = map_flo_max_tbl[curmap][curpla];
		//まず床のチェック
		if(maxflomax > 0){
			// Indices 0 and 1 are skipped, and at most flo_idx_max floors are compared.
			for(i=2;i<app.eveChrCnt;i++){
				//キャラが床以外なら、そして生きていたら
				if(app.gchr_move_type[i] != 5)continue;
				if(!gchr_chk_life(app,i))continue;
				if(flomax == app.flo_idx_max)continue;
				//保存位置から床の座標情報を取り出す
				idx = (app.flo_start_idx +flo_thk_tbl[app.gchr_think_val[i]][1])*3;
				// Floor records are three words at 3737 + (flo_start_idx + table column 1) * 3.
				// The third word packs speed << 8 | direction, so speed 2 with direction 3 gives
				// 0x0203.
				if(app.scr_hensu[3737+idx] != app.gchr_x[i] || 
					app.scr_hensu[3738+idx] != app.gchr_y[i] || 
					app.scr_hensu[3739+idx] != (short)((app.gchr_spd[i] <<8)|app.gchr_move_muki[i]))return 1;
				flomax++;
			}
		}
		//小オブジェクトのチェック
		maxchk = app.scr_hensu[3736];
		for(i=0;i<maxchk;i++){
			idx = i;
			int chkno = app.scr_hensu[3780+idx];
			// Only slots with a positive character number are compared.
			if(chkno > 0){
				if(app.scr_hensu[3740+idx] != app.gchr_x[chkno] || 
				    app.scr_hensu[3760+idx] != app.gchr_y[chkno] || 
				    app.scr_hensu[3800+idx] != (app.gchr_image_num[chkno]&0xff) ||
				    app.scr_hensu[3820+idx] != (app.gchr_muki[chkno]&0xff))return 1;
			}
		}
		return 0;
	}


	/// <summary>
	/// Writes the same records that sp_chr_save_chk compares: each living floor's position and
	/// packed speed/direction, then every registered small object's state.
	/// </summary>
	void sp_chr_save(GameLib app,int map,int pla){
		int i,max;
		int mapmax;
		int flomax;
		int idx;
		flomax = 0;
		mapmax = map_flo_max_tbl[map][pla];
		if(mapmax > 0){
			for(i=2;i<app.eveChrCnt;i++){
				//キャラが床以外なら、そして生きていたら
				if(app.gchr_move_type[i] != 5)continue;
				if(!gchr_chk_life(app,i))continue;
				if(flomax == app.flo_idx_max)continue;
				//床の座標情報を保存位置から取り出す
				idx = (app.flo_start_idx +flo_thk_tbl[app.gchr_think_val[i]][1])*3;
				app.scr_hensu[3737+idx] = app.gchr_x[i];
				app.scr_hensu[3738+idx] = app.gchr_y[i];
				app.scr_hensu[3739+idx] = (short)((app.gchr_spd[i] <<8)|app.gchr_move_muki[i]);
				flomax++;
			}
		}
		//台車以外の持てるやつを保存する
		max = app.scr_hensu[3736];
		for(i=0;i<max;i++){
			idx = i;
			int chkno = app.scr_hensu[3780+idx];
			if(chkno > 0){
				app.scr_hensu[3740+idx] = app.gchr_x[chkno];
				app.scr_hensu[3760+idx] = app.gchr_y[chkno];
				app.scr_hensu[3800+idx] = (short)(app.gchr_image_num[chkno] & 0xff);
				app.scr_hensu[3820+idx] = (short)(app.gchr_muki[chkno] & 0xff);
			}
		}
	}

	/// <summary>
	/// mode 0 refreshes every registered slot from live data. Any other mode refreshes only num's
	/// slot and stops there.
	/// </summary>
	void chr_lift_save(GameLib app,int map,int pla,int num,int mode){
		int i,max;
		int idx;
		max = app.scr_hensu[3736];
		for(i=0;i<max;i++){
			idx = i;
			int chkno = app.scr_hensu[3780+idx];
			//モード０なら全部登録
			if(mode == 0){
				if(chkno != 0){
					app.scr_hensu[3740+idx] = app.gchr_x[chkno];
					app.scr_hensu[3760+idx] = app.gchr_y[chkno];
					app.scr_hensu[3800+idx] = (short)(app.gchr_image_num[chkno] &0xff);
					app.scr_hensu[3820+idx] = (short)(app.gchr_muki[chkno] & 0xff);
				}
			}else{	//さもなくば、番号のキャラだけ保存
				if(chkno != 0 && chkno == num){
					app.scr_hensu[3740+idx] = app.gchr_x[chkno];
					app.scr_hensu[3760+idx] = app.gchr_y[chkno];
					app.scr_hensu[3800+idx] = (short)(app.gchr_image_num[chkno] & 0xff);
					app.scr_hensu[3820+idx] = (short)(app.gchr_muki[chkno] & 0xff);
					break;
				}
			}
		}
	}

	/// <summary>
	/// Returns false when the box from (x, y) to (x + sizX, y + sizY) touches any registered small
	/// object other than num, or touches the player when num is not the player. Otherwise it
	/// returns true.
	/// </summary>
	bool lift_suc_chk(GameLib app,int num,int x,int y,int sizX,int sizY){
		int i,max;
		int idx;
		int xs,xe,ys,ye;
		int ax,ay,axm,aym;
		//まずは未使用状態の小キャラチェック
		xs = x;
		xe = xs+sizX;
		ys = y;
		ye = ys+sizY;

		max = app.scr_hensu[3736];
		for(i=0;i<max;i++){
			idx = i;
			int chkno = app.scr_hensu[3780+idx];
			//チェック対象キャラなら
			if(chkno != 0 && chkno != num){
				// Uses the saved slot position rather than the live one, and treats each object as
				// one cell square.
				ax = app.scr_hensu[3740+idx];
				ay = app.scr_hensu[3760+idx];
				axm = ax+(USER_KEY_BUTTON_MAX-1);
				aym = ay+(USER_KEY_BUTTON_MAX-1);
				// Comparisons are inclusive, so boxes that merely share an edge also block. For
				// example, xe = C against ax = C blocks.
				if(xs <= axm && xe >= ax && ys <= aym && ye >= ay){
					return false;
				}
			}
		}

		if(num != app.plyIdx){
			//問題なければ主人公キャラチェック
			ax = app.gchr_x[app.plyIdx];
			ay = app.gchr_y[app.plyIdx];
			axm = ax+(app.gchr_atr_size_x[app.plyIdx]-1);
			aym = ay+(app.gchr_atr_size_y[app.plyIdx]-1);
			if(xs <= axm && xe >= ax && ys <= aym && ye >= ay){
				return false;
			}
		}
		return true;
	}

	/***********************************/
	//固定床のリクエスト関数
	void kotei_flo_init(GameLib app){
		// Marks all KEY_DIR_2 fixed-floor slots free (-1) and zeroes the count.
		app.kotei_flo_cnt = 0;
		for(int i=0;i<(KEY_DIR_2) ;i++)app.kotei_flo_num[i] = -1;
	}
	/// <summary>
	/// Registers num as a fixed floor, storing its cell position and size in whole cells (size
	/// rounded down). Nothing happens if num is already registered or no slot is free.
	/// </summary>
	void kotei_flo_req(GameLib app,int num){
		int i,idx;
		idx = -1;
		for(i=0;i<(KEY_DIR_2) ;i++){
			// Remembers the first free slot but keeps scanning for an existing entry for num.
			if(app.kotei_flo_num[i] == -1 && idx == -1){
				idx = i;
			}else if(app.kotei_flo_num[i] == num){
				idx = i;
				break;
			}
		}
		// Completing the loop means num was not found, so the remembered free slot is used.
		if(i == (KEY_DIR_2) &&idx != -1){
			app.kotei_flo_num[idx] = (short)num;
			app.kotei_flo_x[idx] = (short)(app.gchr_x[num]/USER_KEY_BUTTON_MAX);
			app.kotei_flo_y[idx] = (short)(app.gchr_y[num]/USER_KEY_BUTTON_MAX);
			app.kotei_flo_sx[idx] = (short)(app.gchr_atr_size_x[num]/USER_KEY_BUTTON_MAX);
			app.kotei_flo_sy[idx] = (short)(app.gchr_atr_size_y[num]/USER_KEY_BUTTON_MAX);
			app.kotei_flo_cnt++;
		}
	}
	//固定床の解放
	void kotei_flo_free(GameLib app,int num){
		// Frees num's slot. A count driven below zero resets the whole table.
		int i;
		int idx = -1;
		for(i=0;i<(KEY_DIR_2) ;i++){
			if(app.kotei_flo_num[i] == num){
				idx = i;
				break;
			}
		}
		if(idx != -1){
			app.kotei_flo_num[idx] = -1;
			app.kotei_flo_cnt--;
			if(app.kotei_flo_cnt < 0)kotei_flo_init(app);
		}
	}
	//固定床かどうかの判定
	int kotei_flo_chk(GameLib app,int mx,int my){
		// Returns 1 if cell (mx, my) lies inside any registered fixed floor, using half-open
		// ranges.
		int i,idx;
		int flg = 0;
		idx = 0;
		// Stops once kotei_flo_cnt occupied slots have been checked, so free slots at the end are
		// not scanned needlessly.
		for(i=0;i<(KEY_DIR_2) && idx < app.kotei_flo_cnt;i++){
			if(app.kotei_flo_num[i] != -1){
				if(mx >= app.kotei_flo_x[i] && mx < (app.kotei_flo_x[i]+app.kotei_flo_sx[i]) && my >= app.kotei_flo_y[i] && my < (app.kotei_flo_y[i]+app.kotei_flo_sy[i])){
					flg = 1;
					break;
				}
				idx++;
			}
		}
		return flg;
	}

	/// <summary>
	/// Sets up floor character num from the flo_thk_tbl row for this stage and floor ordinal. If no
	/// row matches, num becomes a fixed floor. Floors are numbered in the order this is called, via
	/// flo_idx_max.
	/// </summary>
	void mov_flor_init(GameLib app,int num){
		int i;
		int semax,selast;
		int end;
		int muki,tmpl;
		int idx,ex,ey;
		int flag = 0;
		int stage;
		//床かチェキ
		//まずはステージ情報
		stage = (app.scr_hensu[299]&0x3f) <<2 | app.scr_hensu[300];
		// The stage code is (map & 0x3f) << 2 | place. For example, map 3 and place 1 give 13.
		for(i=0;flo_thk_tbl[i][0] != -1;i++){
			//ステージとマップがあってたらok
			if(flo_thk_tbl[i][0] == stage && flo_thk_tbl[i][1] == app.flo_idx_max){
				flag = 1;
				app.gchr_think_val[num] = (short)i;
				app.gchr_think_cnt[num] = (sbyte)flo_thk_tbl[i][5];
				app.gchr_bas_spd[num] = (short)(flo_thk_tbl[i][6]*2);
				app.gchr_flg[num] |= 0x80;
				app.gchr_spd[num] = app.gchr_bas_spd[num];
				// A floor with an event flag that is still clear starts with speed 0.
				// mov_flor_flg_chk starts it later.
				if(flo_thk_tbl[i][7] != 999 && app.scr_flg[flo_thk_tbl[i][7]] == 0)app.gchr_spd[num] = 0;
				//動く方向指定
				if((flo_thk_tbl[i][2]&1) == 0){
						// Direction points from column 3 toward column 4. On an even axis a 3→6
						// floor gets 0, and 6→3 gets 2. On an odd axis it gets 3 or 1.
						muki = (flo_thk_tbl[i][3]<=flo_thk_tbl[i][4])?0:2;
				}else{
						muki = (flo_thk_tbl[i][3]<=flo_thk_tbl[i][4])?3:1;
				}
				app.gchr_move_muki[num] = (sbyte)muki;
				//位置指定
				tmpl = flo_thk_tbl[i][4]*USER_KEY_BUTTON_MAX;
				//保存先から床の位置情報を取得
				semax = (app.flo_start_idx+app.flo_idx_max)*3;
				end = ((app.scr_hensu[3739+semax])>>8)&0xff;
				// A record with X of -1, or with a zero speed byte, is treated as unsaved. The
				// initial position is stored, and the third word is left as is.
				if(app.scr_hensu[3737+semax] == -1 || end == 0){
					app.scr_hensu[3737+semax] = app.gchr_object_x[num];
					app.scr_hensu[3738+semax] = app.gchr_object_y[num];
				}else{
					app.gchr_x[num] =app.gchr_object_x[num] = app.scr_hensu[3737+semax];
					app.gchr_y[num] =app.gchr_object_y[num] = app.scr_hensu[3738+semax];
					app.gchr_move_muki[num] = (sbyte)(app.scr_hensu[3739+semax] & 0xff);
					app.gchr_think_cnt[num] = 0;
					// A restored floor heading back toward column 3 must target that end instead
					// of column 4.
					if(muki != app.gchr_move_muki[num])tmpl = flo_thk_tbl[i][3]*USER_KEY_BUTTON_MAX;
				}

				// gchr_bef_x or gchr_bef_y holds the pixel target that mov_flor_think turns at.
				if(flo_thk_tbl[i][2] == 0){
					app.gchr_bef_x[num] = (short)tmpl;
				}else{
					app.gchr_bef_y[num] = (short)tmpl;
				}
				app.flo_idx_max++;
				break;
			}
		}
		//もしダメなら固定床として登録
		if(flag == 0){
			kotei_flo_req(app,num);
		}
	}

	//床の停止情報を班座する
	int mov_flor_flg_chk(GameLib app,int num){
		// Returns 1, once, when a stopped floor's event flag has become set and its base speed is
		// restored.
		int sta = 0;
		int idx = app.gchr_think_val[num];
		//もし床のイベントフラグがONでかつ速度がなかったら
		if(flo_thk_tbl[idx][7] != 999 && app.gchr_spd[num] == 0 && app.scr_flg[flo_thk_tbl[idx][7]] != 0){
			app.gchr_spd[num] = app.gchr_bas_spd[num];
			sta = 1;
		}
		return sta;
	}
	/// <summary>
	/// Carries characters standing on floor num along its direction. The floor's area is a fixed
	/// 64-pixel square from its position. With mode other than 0 it only reports whether anyone
	/// stands on it.
	/// </summary>
	int mov_flor_hit_chk(GameLib app,int num,int x,int y,int mode){
		int i;
		int size_x,size_y;
		int brx,bry;
		int chkdx,chkdy;
		int chky;
		int muki;

		brx = app.gchr_x[num]+63;
		bry = app.gchr_y[num]+63;

		muki = mode == 0?app.gchr_move_muki[num]:app.gchr_move_muki[num];

		for(i=app.eveChrCnt-1;i>=0;i--){
			//自分とかアリスのやつは関係ない
			if(i == num || i == app.ply_act_num || app.gchr_move_type[i] == 5)continue;
			// ply_sub_num rides only while bit 2 of scr_hensu[3700] is set, which is the same bit
			// ply_status_chk tests for flg 3.
			if(i == app.ply_sub_num && (app.scr_hensu[3700]&2) == 0)continue;
			if(i == 0 && app.ply_efe_num == 1 && app.ply_efe_cnt > 0)continue;
			//生存チェック
			if(!gchr_chk_life(app,i))continue;
			//消失フラグがたってなかったら
			if((app.gchr_flg[i]&0x20) == 0){
				//座標チェック
				//敵キャラの足の前
				chkdx = app.gchr_x[i]+32;
				// The probe is 32 pixels into the character and one move step above its bottom
				// edge.
				chky = app.gchr_y[i]+((USER_KEY_BUTTON_MAX-USER_KEY_BUTTON_MAX/cel_move_cnt));
				if( chkdx >= app.gchr_x[num] && chkdx <= brx &&
					chky >= app.gchr_y[num]  && chky <= bry){
						if(mode != 0)return 1;
						//床を動かす
						app.now_mov_flg = 4;
						// Flag 0x80 is set only for the duration of the gctrl_gchr_move call.
						app.gchr_flg[i] |= 0x80;
						if(app.plyIdx == i){
							app.flo_ply_sub_flg = 2;
						}
						gctrl_gchr_move(app,i,(sbyte)muki,app.gchr_spd[num],4,app.gchr_spd[num],1);
						app.gchr_flg[i] &= ~0x80;
						//もし敵キャラが主人公だったらアリスを移動させる
						//アリスだったら
						if(i == 0 && ply_status_chk(app,0)){
							int ty = app.gchr_y[i]-((app.gchr_atr_size_y[app.ply_act_num])-1)+8;
							app.gchr_x[app.ply_act_num] = app.gchr_object_x[app.ply_act_num] = app.gchr_x[i];
							app.gchr_y[app.ply_act_num] = app.gchr_object_y[app.ply_act_num] = (short)(ty);
							if(app.ply_act_num < 2){
								// Indices 0 and 1 also keep 16.16 fixed-point positions, which
								// must match the integer ones.
								app.ply_fmov_x[app.ply_act_num] =app.gchr_x[app.ply_act_num]*0x10000;
								app.ply_fmov_y[app.ply_act_num] =app.gchr_y[app.ply_act_num]*0x10000;
							}
						}
						//ジェリベィ
						if(i == app.ply_sub_num){
							app.ply_sub_mov_flg = 1;
						}

				}
			}

		}

		// Mode 0 always returns 0 after moving every rider.
		return 0;
	}
	/// <summary>
	/// Reverses floor num once candidate position x or y reaches the current target. It snaps the
	/// floor onto the target, switches to the other end cell and reloads the think count.
	/// </summary>
	void mov_flor_think(GameLib app,int num,int x,int y){
		//思考を反転させる
		int idx = (app.gchr_think_val[num]);
		int chkval;
		int muki = app.gchr_move_muki[num];
		int setpos;
		//もし横だったら
		if(flo_thk_tbl[idx][2] == 0){
			chkval = app.gchr_bef_x[num];
			// Direction 2 decreases along X and 0 increases, so passing the target in either sense
			// counts as arrival.
			if((muki == 2 && x <= chkval) || (muki == 0 && x >= chkval)){
				app.gchr_x[num] = app.gchr_object_x[num] = (short)(chkval);
				//保存してあるデータを反転対応させる
				setpos = chkval/USER_KEY_BUTTON_MAX;
				// The new target is the end that was not just reached. With ends 3 and 6, arriving
				// at cell 6 gives 3, and arriving at cell 3 gives 6.
				setpos = (setpos != flo_thk_tbl[idx][3]?flo_thk_tbl[idx][3]:flo_thk_tbl[idx][4]);
				app.gchr_think_cnt[num] = (sbyte)(flo_thk_tbl[idx][5]);
				app.gchr_bef_x[num] = (short)(setpos*USER_KEY_BUTTON_MAX);
				// Addition binds before &, so this is (muki + 2) & 3, which swaps 0↔2 and 1↔3.
				app.gchr_move_muki[num] = (sbyte)(app.gchr_move_muki[num]+2 & 3);
			}
		}else{
			chkval = app.gchr_bef_y[num];
			if((muki == 1 && y <= chkval) || (muki == 3 && y >= chkval)){
				app.gchr_y[num] = app.gchr_object_y[num] = (short)(chkval);
				//保存してあるデータを反転対応させる
				setpos = chkval/USER_KEY_BUTTON_MAX;
				setpos = (setpos != flo_thk_tbl[idx][3]?flo_thk_tbl[idx][3]:flo_thk_tbl[idx][4]);
				app.gchr_think_cnt[num] = (sbyte)(flo_thk_tbl[idx][5]);
				app.gchr_bef_y[num] = (short)(setpos*USER_KEY_BUTTON_MAX);
				app.gchr_move_muki[num] = (sbyte)(app.gchr_move_muki[num]+2 &3);
			}
		}
	}

	/// <summary>
	/// Returns 1 when num and idx collide. mod 0 compares the sub_dis_get distance of the box
	/// centres with KEY_DIR_2. Other modes use an inclusive box overlap that ignores dead
	/// characters and characters with flag 0x20.
	/// </summary>
	int chr_succes_chk(GameLib app,int num,int idx,int mod){
		int size_x,size_y;
		int dstx,dsty;
		int cntx,cnty;
		int dis;
		if(mod == 0){
			// A size of zero or less falls back to one cell.
			size_x = app.gchr_atr_size_x[num] <= 0?USER_KEY_BUTTON_MAX:app.gchr_atr_size_x[num]-1;
			size_y = app.gchr_atr_size_y[num] <= 0?USER_KEY_BUTTON_MAX:app.gchr_atr_size_y[num]-1;
			cntx = app.gchr_x[num]+(size_x/2);
			cnty = app.gchr_y[num]+(size_y/2);
			size_x = app.gchr_atr_size_x[idx] <= 0?USER_KEY_BUTTON_MAX:app.gchr_atr_size_x[idx]-1;
			size_y = app.gchr_atr_size_y[idx] <= 0?USER_KEY_BUTTON_MAX:app.gchr_atr_size_y[idx]-1;
			dstx = app.gchr_x[idx]+(size_x/2);
			dsty = app.gchr_y[idx]+(size_y/2);
			dis = sub_dis_get(app,cntx,cnty,dstx,dsty);
			//もし当たっていたらね
			if(dis <= KEY_DIR_2)return 1 ;
		}else{
			cntx = app.gchr_x[num]+(app.gchr_atr_size_x[num]-1);
			cnty = app.gchr_y[num]+(app.gchr_atr_size_y[num]-1);
			if(gchr_chk_life(app,idx)){
				if((app.gchr_flg[idx] & 0x20) != 0)return 0;
				dstx = app.gchr_x[idx]+(app.gchr_atr_size_x[idx]-1);
				dsty = app.gchr_y[idx]+(app.gchr_atr_size_y[idx]-1);
				if((app.gchr_x[num] <= dstx) && (cntx >= app.gchr_x[idx])
						&&( app.gchr_y[num] <= dsty) && (cnty >= app.gchr_y[idx])){
					return 1;
				}
			}
		}
		return 0;
	}

	/// <summary>
	/// Balance trap. It sums sikake_wit over characters inside the pan zone, then moves each trap
	/// character one pixel per call toward its target Y. Success fires once, when the trap has
	/// settled at the midpoint with a steady total of KEY_DIR_4.
	/// </summary>
	void eve_sikake_ctrl(GameLib app){
		//天秤の罠
		int i,idx;
		int chkcnt = 0;
		int wit = 0;
		int posx,posy;
		int finx,finy;
		int dstx,dsty;
		int sta;
		int tmp1;
		for(i=app.eveChrCnt-1;i>=0;i--){
			//問題外が
			if(app.gchr_char_type[i] == 0 ||(app.gchr_weight[i]%10) <= 0 || i == app.ply_act_num){continue;}
			//座標を求める
			posx = app.gchr_x[i];
			posy = app.gchr_y[i];
			finx = posx+app.gchr_atr_size_x[i]-1;
			finy = posy+app.gchr_atr_size_y[i]-1;
			//最初のチェック
			dstx = dsty = 0;
			//横
			if(finx > (USER_KEY_BUTTON_MAX*7-USER_KEY_BUTTON_MAX/4) && finx < (USER_KEY_BUTTON_MAX*9))dstx = finx-(USER_KEY_BUTTON_MAX*7-USER_KEY_BUTTON_MAX/4);
			else if(posx > (USER_KEY_BUTTON_MAX*7-USER_KEY_BUTTON_MAX/4) && posx < (USER_KEY_BUTTON_MAX*9))dstx = (USER_KEY_BUTTON_MAX*9)-posx;
			//縦
			if(finy > (USER_KEY_BUTTON_MAX*4+USER_KEY_BUTTON_MAX/2) && finy < (USER_KEY_BUTTON_MAX*7-USER_KEY_BUTTON_MAX/4))dsty = finy-(USER_KEY_BUTTON_MAX*4+USER_KEY_BUTTON_MAX/2);
			else if(posy > (USER_KEY_BUTTON_MAX*4+USER_KEY_BUTTON_MAX/2) && posy < (USER_KEY_BUTTON_MAX*7-USER_KEY_BUTTON_MAX/4))dsty = (USER_KEY_BUTTON_MAX*7-USER_KEY_BUTTON_MAX/4)-posy;
			// Counts only when the box reaches at least KEY_DIR_18 pixels into the zone on both
			// axes. dstx and dsty measure from whichever zone edge the box crosses.
			if(dstx >= KEY_DIR_18 && dsty >= KEY_DIR_18 ){
				wit += sikake_wit[(app.gchr_weight[i]%10)];
			}
		}
		for(i=0;i<app.sikake_idx_max;i++){
			chkcnt = app.sikake_num[i];
			// A positive total pushes entry 0 down and entry 1 up by that amount. Zero or a
			// negative total returns both to rest.
			if(wit > 0){
				//移動する座標を確定させる
				tmp1 = wit;
				if(i == 1)tmp1 *= -1;
				app.sikake_chk_y[i] = (short)(sikake_pos[i]+tmp1);
			}else{
				app.sikake_chk_y[i] = (short)(sikake_pos[i]);
			}
			if( app.gchr_y[chkcnt] != app.sikake_chk_y[i]){
				// Post-increment: gchr_y receives object_y from before the step, while object_y
				// itself advances.
				if( app.gchr_y[chkcnt] < app.sikake_chk_y[i])app.gchr_y[chkcnt] = app.gchr_object_y[chkcnt]++;
				else app.gchr_y[chkcnt] = app.gchr_object_y[chkcnt]--;
			}
		}
		if (app.scr_flg[1707] != 0 || app.sikake_idx_max == 0) return;
		app.omori_wit = wit;
		// chkcnt still holds the last trap's character from the loop.
		if (app.scr_flg[1707] == 0
				&& app.gchr_y[chkcnt] == (sikake_pos[0] + sikake_pos[1]) /2
				&& app.omori_wit_old == app.omori_wit
				&& app.omori_wit == KEY_DIR_4
		) {
			if (ply_status_chk(app, 2))
				ply_act_end(app, app.ply_act_num);
			app.scr_hensu[0] = 3;
			app.scr_flg[1707] = 1;
			return;
		}
		// Updated only while unsolved, so the check needs the same total on two consecutive calls.
		app.omori_wit_old = app.omori_wit;
	}

	/// <summary>
	/// Pair matching. Even-numbered steps always accept. Odd-numbered steps accept only if img
	/// equals the previous pattern. Four matched pairs set scr_hensu[3702] to 4 and scr_hensu[0] to
	/// 3.
	/// </summary>
	void eve_sinkei_ctrl(GameLib app,int num,int img,sbyte thk){
		int i;
		// At count 0 the modulo test succeeds first, so index -1 is never read.
		if(app.mst_eve_cnt%2 == 0 || img == app.mst_eve_pat[app.mst_eve_cnt-1]){
			app.mst_eve_num[app.mst_eve_cnt] = (short)(num);
			app.mst_eve_thk[app.mst_eve_cnt] = thk;
			app.mst_eve_pat[app.mst_eve_cnt] = (short)(img);
			app.gchr_move_type[num] = 1;
			app.gchr_think_val[num] = 0;
			//踏んだ音声
			if(app.mst_eve_cnt%2 != 0){
				snd_req_sub(app,KEY_DIR_9,1);
				app.mst_eve_suc++;
				if(app.mst_eve_suc >= 4){
					app.scr_hensu[3702] = 4;
					app.scr_hensu[0] = 3;
				}
			}
			app.mst_eve_cnt++;
		}else{
			// On a mismatch, every recorded character gets its think value and move type back from
			// mst_think_tbl. The counters then reset. The mismatching character was never changed,
			// so it needs no restore.
			app.scr_hensu[3702] = 2;
			//戻す
			for(i=app.mst_eve_cnt-1;i>=0;i--){
				app.gchr_think_val[app.mst_eve_num[i]] = app.mst_eve_thk[i];
				app.gchr_move_type[app.mst_eve_num[i]] = mst_think_tbl[app.mst_eve_thk[i]][0];
				app.mst_mov_typ[app.mst_eve_num[i]] = 0;
			}
			app.mst_eve_cnt = app.mst_eve_suc = 0;
			for(i=0;i<KEY_DIR_6;i++)app.mst_eve_pat[i] = 0;
		}
	}
	/// <summary>
	/// Tests one bit of scr_hensu[3700]: flg 0 uses KEY_DIR_SC_UP, 1 uses 4, 2 uses 8, 3 uses 2 and
	/// 4 uses 128. Any other flg returns false.
	/// </summary>
	bool ply_status_chk(GameLib app, int flg){
		if(flg == 0){
			if((app.scr_hensu[3700]&KEY_DIR_SC_UP) != 0){
				return true;
			}
		}else if(flg == 1){
			if((app.scr_hensu[3700]&4) != 0){
				return true;
			}
		}else if(flg == 2){
			if((app.scr_hensu[3700]&8) != 0){
				return true;
			}
		}else if(flg == 3){
			if((app.scr_hensu[3700]& 2) != 0){
				return true;
			}
		}else if(flg == 4){
			if((app.scr_hensu[3700]& 128) != 0){
				return true;
			}
		}
		return false;
	}
}
