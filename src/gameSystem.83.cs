using UnityEngine;
using UnityEngine.UI;
using System.Text;
using System;
#if UNITY_EDITOR
using UnityEditor;
#endif

public partial class gameSystem{

	int[]		map_not_set_monster_tbl	=	{
		72,75
	};
	short[][]	monster_skill_tbl = {
				new short[]{163,165,13,0,0,0,0,0,41,42,43,44,}, 
		new short[]{115,116,117,118,0,0,0,0,41,42,43,44,}, 
		new short[]{115,116,117,118,0,0,0,0,41,42,43,44,}, 
		new short[]{163,165,0,0,0,0,0,0,41,42,43,44,}, 
		new short[]{163,165,0,0,0,0,0,0,41,42,43,44,}, 
		new short[]{165,166,168,199,0,0,0,0,41,42,43,44,}, 
		new short[]{163,165,0,0,0,0,0,0,41,42,43,44,}, 
		new short[]{163,0,0,0,0,0,0,0,41,42,43,44,}, 
		new short[]{163,164,0,0,0,0,0,0,41,42,43,44,}, 
		new short[]{163,98,165,0,0,0,0,0,41,42,43,44,}, 

		new short[]{163,165,0,0,0,0,0,0,41,42,43,44,}, 
		new short[]{163,165,189,67,0,0,0,0,41,42,43,44,},
		new short[]{176,163,198,67,110,165,161,0,41,42,43,44,},
		new short[]{13,20,33,176,170,98,247,90,41,42,43,44,},
		new short[]{176,272,273,274,0,0,0,0,41,42,43,44,},
		new short[]{98,280,281,282,0,0,0,0,41,42,43,44,},
		new short[]{98,299,120,311,312,0,0,0,41,42,43,44,},
		new short[]{333,164,334,335,98,0,0,0,41,42,43,44,},
		new short[]{98,355,356,357,0,0,0,0,41,42,43,44,},
		new short[]{75,77,98,363,364,365,0,0,41,42,43,44,},

		new short[]{298,300,98,369,370,371,0,0,41,42,43,44,},
		new short[]{345,0,0,0,0,0,0,0,41,42,43,44,},
		new short[]{98,437,436,75,431,0,0,0,41,42,43,44,},
		new short[]{176,98,438,446,0,0,0,0,41,42,43,44,},
		new short[]{164,446,447,448,0,0,0,0,41,42,43,44,},
		new short[]{98,460,461,462,0,0,0,0,41,42,43,44,},
		new short[]{176,466,98,478,0,0,0,0,41,42,43,44,},
		new short[]{346,347,348,98,349,453,0,0,41,42,43,44,},
		new short[]{333,334,335,98,0,0,0,0,41,42,43,44,},
		new short[]{98,518,519,520,0,0,0,0,41,42,43,44,},

		new short[]{298,300,98,522,523,524,0,0,41,42,43,44,},
		new short[]{345,0,0,0,0,0,0,0,41,42,43,44,},
		
		new short[]{567,572,76,67,561,0,0,0,41,42,43,44,},
		new short[]{176,567,573,446,0,0,0,0,41,42,43,44,},
		new short[]{567,572,76,67,561,0,0,0,41,42,43,44,},
		new short[]{1016,613,614,0,0,0,0,0,41,42,43,44,},

		new short[]{164,584,585,586,0,0,0,0,41,42,43,44,},
		new short[]{98,598,164,599,600,601,0,0,41,42,43,44,},
		new short[]{346,347,348,0,598,1018,610,0,41,42,43,44,},
		new short[]{333,334,335,98,0,0,0,0,41,42,43,44,},
		new short[]{98,655,653,0,0,0,0,0,41,42,43,44,},

		new short[]{298,300,98,658,659,660,0,0,41,42,43,44,},
		new short[]{567,572,76,67,561,0,0,0,41,42,43,44,},
		new short[]{176,567,573,446,0,0,0,0,41,42,43,44,},
		new short[]{20,33,98,170,247,341,0,0,41,42,43,44,},
		new short[]{98,706,704,5,0,0,0,0,41,42,43,44,},

		new short[]{298,300,98,709,710,711,0,0,41,42,43,44,},
		new short[]{567,572,76,67,561,0,0,0,41,42,43,44,},
		new short[]{176,567,573,446,0,0,0,0,41,42,43,44,},
		new short[]{20,33,98,170,247,341,0,0,41,42,43,44,},
		new short[]{1016,613,614,0,0,0,0,0,41,42,43,44,},

		new short[]{567,572,76,67,561,0,0,0,41,42,43,44,},
		new short[]{176,615,616,0,0,0,0,0,41,42,43,44,},
		new short[]{298,300,98,764,765,766,0,0,41,42,43,44,},
		new short[]{33,20,98,170,247,341,0,0,41,42,43,44,},
		new short[]{98,806,804,5,0,0,0,0,41,42,43,44,},

		new short[]{298,300,98,809,810,811,0,0,41,42,43,44,},
		new short[]{567,572,76,67,561,0,0,0,41,42,43,44,},
		new short[]{176,567,573,446,0,0,0,0,41,42,43,44,},
		new short[]{20,33,98,170,247,341,0,0,41,42,43,44,},
		new short[]{333,334,335,98,0,0,0,0,41,42,43,44,},

		new short[]{567,572,76,67,561,0,0,0,41,42,43,44,},
		new short[]{176,615,616,0,0,0,0,0,41,42,43,44,},
		new short[]{298,300,98,873,874,875,0,0,41,42,43,44,},
		new short[]{33,20,98,170,247,341,0,0,41,42,43,44,},
		new short[]{98,906,904,5,0,0,0,0,41,42,43,44,},

		new short[]{298,300,98,909,910,911,0,0,41,42,43,44,},
		new short[]{567,572,76,67,561,0,0,0,41,42,43,44,},
		new short[]{176,567,573,446,0,0,0,0,41,42,43,44,},
		new short[]{20,33,98,170,247,341,0,0,41,42,43,44,},
		new short[]{1016,613,614,0,0,0,0,0,41,42,43,44,},

		new short[]{613,1017,611,614,612,0,0,0,41,42,43,44,},
		new short[]{176,953,954,573,0,0,0,0,41,42,43,44,},
		new short[]{164,955,956,584,586,887,886,75,41,42,43,44,},
		new short[]{1018,610,953,954,975,986,50,60,41,42,43,44,},
		new short[]{933,34,98,170,247,341,344,560,41,42,43,44,},

		new short[]{298,300,98,1028,1029,1030,0,0,41,42,43,44,},
		new short[]{613,1017,611,614,612,0,0,0,41,42,43,44,},
		new short[]{176,953,954,573,0,0,0,0,41,42,43,44,},
		new short[]{1018,610,953,954,975,986,50,60,41,42,43,44,},
		new short[]{933,34,98,170,247,341,344,560,41,42,43,44,},

		new short[]{1031,1032,1033,888,0,0,0,0,41,42,43,44,},
		new short[]{176,1034,1035,573,0,0,0,0,41,42,43,44,},
		new short[]{164,1023,1024,584,586,887,886,75,41,42,43,44,},
		new short[]{1018,610,953,954,975,986,50,60,41,42,43,44,},
		new short[]{933,34,98,170,247,341,344,560,41,42,43,44,},

		new short[]{566,204,96,171,1043,1044,0,0,41,42,43,44,},
		new short[]{176,953,954,573,0,0,0,0,41,42,43,44,},
		new short[]{164,955,956,584,586,887,886,75,41,42,43,44,},
		new short[]{1018,610,953,954,975,986,50,60,41,42,43,44,},
		new short[]{933,34,98,170,247,341,344,560,41,42,43,44,},

		new short[]{164,587,1021,614,612,0,0,0,41,42,43,44,},
		new short[]{176,953,954,613,1017,611,0,0,41,42,43,44,},
		new short[]{164,187,1023,1024,586,996,887,214,41,42,43,44,},
		new short[]{176,1043,1046,953,954,613,1017,611,41,42,43,44,},
		new short[]{298,300,98,1047,1049,1050,0,0,41,42,43,44,},

		new short[]{615,953,954,614,612,0,0,0,41,42,43,44,},
		new short[]{176,1034,1035,613,1017,611,0,0,41,42,43,44,},
		new short[]{96,1020,1022,1023,1080,986,887,214,41,42,43,44,},
		new short[]{507,1049,1080,1036,1037,1038,1039,309,41,42,43,44,},
		new short[]{298,300,98,1081,1082,1083,0,0,41,42,43,44,},
		
		new short[]{96,1020,188,167,1043,839,886,75,41,42,43,44,},
		new short[]{176,507,1080,1036,1037,1038,1039,1043,41,42,43,44,},

	};
	// battle groups (scr_hensu[317]): monsters drawn at 40/26/24/10 %, least and most count,
	// limited monster and its limit (-1: none)
	short[][]	monster_group_tbl = {
		new short[] { 0, 1, 0, 1, 1, 1, -1, -1 },	// a Jelly or a Bat
		new short[] { 2, 2, 2, 2, 1, 1, -1, -1 }	// one Ogre
	};
	// per monster: model (low byte) and colour, size, scale %, level, 0, habitat
	short[][]	monster_dat_tbl2 = {
		new short[] { 0, 0, 100, 1, 0, 0 },
		new short[] { 1, 0, 100, 2, 0, 0 },
		new short[] { 2, 0, 100, 3, 0, 0 }
	};
	// percent applied to the set1_022 record by monster level (row = level - 1): HP, SP, strength,
	// defence, magic, mind, agility, experience, gold
	short[][]	monster_stat_tbl = {
		new short[] { 100, 100, 100, 100, 100, 100, 100, 100, 100 },
		new short[] { 100, 100, 100, 100, 100, 100, 100, 100, 100 },
		new short[] { 100, 100, 100, 100, 100, 100, 100, 100, 100 }
	};
	float[]		fuyuu_pos_ofs;
	string[]	hako_name_tbl;
	string[]	e_hako_name_tbl;

	//-------------------------------------------------------------------------
	private void	plu_hit_dam_set(GameLib app, int idx, int dam, int wait, int max, int mode, int use_idx, int flg)
	{ 
		int	num;
		int temp = dam;
		if(flg != 99) app.all_damage_point = 0;
	
		for(num=0;num<max;num++) {
			if(flg != 99){
				dam = temp;
				if(dam != 0 && !app.dam_non_hendou) {
					if(mode == 0) {
						dam >>= 1;
					} else {
						dam /= max;
					}
					if(dam<= 0) 	dam = 1;
				}
				if(app.btl_chr_def[idx] == -1 &&
					flg != 6 &&
					soubi_kouka_chk(app,idx,112) == 0 &&
					srnd(app) % 100 < KEY_DIR_ANA_ALL)	dam = 0;		// 回避
				dam = dam_draw_req_sub(app,idx,dam*-1,wait+num,flg);
				app.all_damage_point += (dam*-1);
				
				if(dam != 0) skl_combo_num_add(app,use_idx);
				app.dam_draw_position++;
				if(app.dam_draw_position >= 7)	app.dam_draw_position = 0;
			}
		}
		if(flg != 99){
			app.keep_atk_wait = (sbyte)(wait+((num -1) << 1));
		}else{
			app.keep_snd_wait = (sbyte)(wait+((num -1) << 1));
		}
	}
	//-------------------------------------------------------------------------
	// モンスター処理
	//-------------------------------------------------------------------------
	//-------------------------------------------------------------------------
	// アニメ見透し
	//-------------------------------------------------------------------------
	private void	chr_non_draw_req(GameLib app, int skl_no, int chr_no)
	{ 
		
	}
	
	//-------------------------------------------------------------------------
	// ダメージ効果音を送信する
	//-------------------------------------------------------------------------
	private void	dam_sound_req(GameLib app, int skl_idx, int num, int wait)
	{ 
		
	}
	//-------------------------------------------------------------------------
	// １戦のモンスター名を取得
	//-------------------------------------------------------------------------
	private void	one_btl_mon_name_get(GameLib app, int tbl_idx, StringBuilder name)
	{ 
		if(japan){
			name.Append(monster_name_tbl[tbl_idx]);
		}else{
			name.Append(e_monster_name_tbl[tbl_idx]);
		}
	}

	private void	btl_mon_name_get(GameLib app, int tbl_idx)
	{ 
		StringBuilder	name = new StringBuilder();
		int	num, idx, idx2;
		idx2 = 0;
		for(num=0;num< 4;num++) {
			if(num < 4) {
				idx = app.now_monster_group_tbl[num];
				if(idx >= 0) {
					name.Length = 0;
					one_btl_mon_name_get(app, idx, name);
					app.btl_mon_name[idx2] = name.ToString();
					idx2++;
				}
			}
		}
	}
	//-------------------------------------------------------------------------
	// モンスタースキルテーブルをセット
	//-------------------------------------------------------------------------
	private void	monster_skill_tbl_set(GameLib app, int chr_idx, int tbl_idx, int max)
	{ 
		int	num;
		int	skl_max;
		if(japan){
			skl_max = skill_name_tbl2.Length;
		}else{
			skl_max = skill_name_tbl2.Length;
		}
		for(num=0;num<max;num++) {
			app.btl_emy_skill[chr_idx][num] = monster_skill_tbl[tbl_idx][num];
			if(app.btl_emy_skill[chr_idx][num] >= skl_max) {
				app.btl_emy_skill[chr_idx][num] = 109;
			}
		}
	}
	//-------------------------------------------------------------------------
	// 闘技場用モンスターセット
	//-------------------------------------------------------------------------
	private void	now_monster_set(GameLib app, int	tbl_idx, int mode)
	{ 
		int	fix_mon;		// 固定モンスター
		int	num;
		int	mon_cnt;		// 出現数
		int	rnd;
		int	chk;
		int	ofs;
		int	lim_cnt;
		int	loop_cnt;
		int	lim_mon;		// 出現数制限モンスター
		sbyte	keep_cnt = 0;
		short	hosei1 = 0;
		short	hosei2 = 0;
		hosei1 += (short)soubi_kouka_chk(app,-1,90);
		hosei2 += (short)soubi_kouka_chk(app,-1,91);
		for(num=0;num<4;num++) {
			app.mst_no_keep_tbl[num] = 0;
		}
		for(num=0;num<4;num++) {
			app.now_monster_group_tbl[num] = -1;
			app.mon_set_area_tbl[num] = -1;
		}
		ofs = 0;
		fix_mon = -1;
		if(tbl_idx != -1 && (tbl_idx & 0x4000) != 0) {
			fix_mon = tbl_idx & 0x3ff;
			tbl_idx = 0;
		}
		if(tbl_idx >= 0 && tbl_idx < 250) {
			if(monster_group_tbl[tbl_idx][5] == monster_group_tbl[tbl_idx][4]) {
				mon_cnt = monster_group_tbl[tbl_idx][5];
			} else {
				mon_cnt = srnd(app) % (monster_group_tbl[tbl_idx][5] - monster_group_tbl[tbl_idx][4] + 1) + monster_group_tbl[tbl_idx][4];
			}
			lim_mon = -1;
			if(fix_mon == -1) lim_mon = monster_group_tbl[tbl_idx][6];
			loop_cnt = 0;
			lim_cnt = 0;
			if(fix_mon != -1) {
				if(monster_dat_tbl2[fix_mon][1] == 2 || monster_dat_tbl2[fix_mon][1] == 7 || monster_dat_tbl2[fix_mon][1] == 3) {
					mon_cnt = 1;
				} else if(monster_dat_tbl2[fix_mon][1] == 1 && mon_cnt > 2) {
					mon_cnt = 2;
				}
			}
			num = 0;
			while(num < mon_cnt) {
				if(fix_mon != -1) {
					app.now_monster_group_tbl[num+ofs] = (short)fix_mon;
				} else {
					rnd = srnd(app) % 100;
					if(rnd < 40) {
						app.now_monster_group_tbl[num+ofs] = monster_group_tbl[tbl_idx][0];
					} else if(rnd < 66) {
						if(map_not_set_monster_tbl_cnt > 0 && srnd(app) % 100 < 50) {
							app.now_monster_group_tbl[num+ofs] = (short)map_not_set_monster_tbl[srnd(app) % 100 % map_not_set_monster_tbl_cnt];
						} else {
							app.now_monster_group_tbl[num+ofs] = monster_group_tbl[tbl_idx][1];
						}
					} else if(rnd < 90) {
						app.now_monster_group_tbl[num+ofs] = monster_group_tbl[tbl_idx][2];
					} else {
						app.now_monster_group_tbl[num+ofs] = monster_group_tbl[tbl_idx][3];
					}
				}
				if(app.now_monster_group_tbl[num+ofs] != -1) {
					if(lim_mon != -1 && monster_group_tbl[tbl_idx][7] != -1 && lim_mon == app.now_monster_group_tbl[num+ofs]) {
						if(lim_cnt < monster_group_tbl[tbl_idx][7]) {
							for(chk=0;chk<4;chk++) {
								if(app.mst_no_keep_tbl[chk] == app.now_monster_group_tbl[num+ofs]) break;
							}
							if(chk == 4) {
								app.mst_no_keep_tbl[keep_cnt++] = app.now_monster_group_tbl[num+ofs];
							}
							lim_cnt++;
							num++;
						}
					} else {
						for(chk=0;chk<4;chk++) {
							if(app.mst_no_keep_tbl[chk] == app.now_monster_group_tbl[num+ofs]) break;
						}
						if(chk == 4) {
							app.mst_no_keep_tbl[keep_cnt++] = app.now_monster_group_tbl[num+ofs];
						}
						num++;
					}
				}
				loop_cnt++;
				if(loop_cnt > 200) {
					app.now_monster_group_tbl[num+ofs] = 30;
					num++;
					break;
				}
			}
		} else if(tbl_idx >= 0) {
			int	grp_len = monster_group_tbl[tbl_idx].Length;
			for(num=0;num<grp_len;num++) {
				app.now_monster_group_tbl[num+ofs] = monster_group_tbl[tbl_idx][num];
			}
		}
	}
	//-------------------------------------------------------------------------
	// 召喚用モンスター取得(set1.datから)
	//-------------------------------------------------------------------------
	private void	shoukan_mon_set(GameLib app, int mon_no)
	{
		string fnm = String.Format("set1_{0:D3}", KEY_DIR_8);
		
		int	read_size;
		read_size = file_read(fnm,app.any_buff, 0, 1024*512);
		
		int	mem_cnt;
		int	mem_size;
		mem_cnt = (app.any_buff[1] & 0xff)<<8 | (app.any_buff[0] & 0xff);
		mem_size = (app.any_buff[3] & 0xff) << 8 | (app.any_buff[2] & 0xff);

		int[]	val;
		val = new int[mem_size];
	
		int	offset;
		int	set_idx2;
		int	num;
		int	idx;
		int	bar_pos, bar_pos2;
		
		set_idx2 = mon_no;
		for(num=0;num<=5;num++) {
			app.monster_dat_tbl_uni[num] = monster_dat_tbl2[set_idx2][num];
		}
		for(num=0;num< mem_size;num++) {

			if(app.scr_flg[140] == 2 && set_idx2 >= 999) {
				offset = 4 + ((set_idx2+100)*mem_size+num)*4;	// 不穏なモン10体追加。
			} else {
				offset = 4 + (set_idx2*mem_size+num)*4;
			}
			val[num] = (app.any_buff[offset+3] & 0xff)<<24 | (app.any_buff[offset+2] & 0xff)<<16 |
					(app.any_buff[offset+1] & 0xff)<<8  | (app.any_buff[offset] & 0xff); 		// offset


			bar_pos = bar_pos2 = (app.monster_dat_tbl_uni[3]) - 1;
			if(bar_pos >= 98) bar_pos = 98;
			bar_pos2 -= bar_pos;

			idx = 6+num;
			if(idx == KEY_DIR_SC_DN || idx >= KEY_DIR_2 || (idx== 9 && val[num] == -1)) {
				app.monster_dat_tbl_uni[idx] = val[num];

			} else {
				int	dat_idx;
				dat_idx = num;
				if(idx >= KEY_DIR_SC_DN)	dat_idx--;

				val[num] = monster_stat_tbl[bar_pos][dat_idx] * val[num] + 50;
				app.monster_dat_tbl_uni[idx] = val[num] / 100; 
				if(app.monster_dat_tbl_uni[idx] <= 0) app.monster_dat_tbl_uni[idx] = 1;

				if(bar_pos2 > 0 && idx != 12) {			// １２は行動パターン用なので別にする
					app.monster_dat_tbl_uni[idx] += bar_pos2*2;	// 元々のレベルが高い場合はその分強化
				}
			}

		}
	}
	//-------------------------------------------------------------------------
	// モンスターテーブルをセット
	//-------------------------------------------------------------------------
	void	monster_data_all_read(GameLib app)
	{ 
		app.monster_all_data = null;
		string fnm = String.Format("set1_{0:D3}", KEY_DIR_8);
		
		int	read_size;
		read_size = file_read(fnm,app.any_buff, 0, 1024*512);
		if(read_size<=0) return;
		int	mem_cnt;	// 格納数
		int	mem_size;	// １個当たりの数
		mem_cnt = (app.any_buff[1] & 0xff)<<8 | (app.any_buff[0] & 0xff);
		mem_size = (app.any_buff[3] & 0xff) << 8 | (app.any_buff[2] & 0xff);
		
		app.monster_all_data = new byte[read_size];
		Buffer.BlockCopy(app.any_buff,0,app.monster_all_data,0,read_size);
	}
	void	monster_set(GameLib app, int tbl_idx, int spc=0)
	{
		int idx;
		int emy_idx;
		int mon_no;
		if(app.monster_all_data == null) return;
				int	mem_cnt;
				int	mem_size;
				mem_cnt = (app.monster_all_data[1] & 0xff)<<8 | (app.monster_all_data[0] & 0xff);
				mem_size = (app.monster_all_data[3] & 0xff) << 8 | (app.monster_all_data[2] & 0xff);
				int[]	val;
				val = new int[mem_size];
				int	offset;
				int	set_idx2;
				int	num;
				int idx2;
				int	bar_pos,bar_pos1,bar_pos2;
				int	dat_idx;
				int[] btl_emy_ptr_tbl;
				short[] use_mon_grp_tbl;
				int use_mon_cnt;
				int	z_mon_flg=0;
				int just_mon_flg=0;
				if(tbl_idx == -2){
					just_mon_flg = 1;
					tbl_idx = -1;
				}
				if(tbl_idx != -1 && (tbl_idx & 0x8000) != 0) {
					app.zukan_monster_group_tbl[0] = (short)(tbl_idx & 0x7fff);
					use_mon_grp_tbl = app.zukan_monster_group_tbl;
					use_mon_cnt = 1;
					z_mon_flg = 1;
				} else if(tbl_idx == -1) {
					use_mon_grp_tbl = app.zukan_monster_group_tbl;
					use_mon_cnt = 1;
					z_mon_flg = 1;
				} else {
					use_mon_grp_tbl = app.now_monster_group_tbl;
					use_mon_cnt = 4;
				}
				emy_idx=0;
				for(idx2=0; idx2<use_mon_cnt; idx2++) {

					mon_no =  use_mon_grp_tbl[idx2]; 
					if(mon_no < 0) continue;

					if(z_mon_flg != 0 || tbl_idx == -1) {
						btl_emy_ptr_tbl = app.zukan_monster_dat_tbl;
					} else {
						btl_emy_ptr_tbl = app.monster_dat_tbl[emy_idx]; 
					}
					if(spc == 0){
						for(num=0;num<=5;num++) {
							btl_emy_ptr_tbl[num] = monster_dat_tbl2[mon_no][num];
							if(num == 5 && (monster_life_tbl[mon_no] &0xffff) != 0xffff)
								btl_emy_ptr_tbl[num] = monster_life_tbl[mon_no];
						}
					}
					if(just_mon_flg == 0)
					{ 
						if(tbl_idx != -1 && (tbl_idx & 0x8000) != 0) {
							app.btl_emy_lv[emy_idx] = monster_dat_tbl2[mon_no][3];
						} else {
							app.btl_emy_lv[emy_idx] = (short)monster_lv_hosei(app,monster_dat_tbl2[mon_no][3]);
						}
					}
					if(spc != 0){
						num = 7;
							set_idx2 = mon_no;
							//------------------
							if(app.scr_flg[140] == 2 && set_idx2 >= 999) {
								offset = 4 + ((set_idx2+100)*mem_size+num)*4;	// 不穏なモン10体追加。
							} else {
								offset = 4 + (set_idx2*mem_size+num)*4;
							}
							//------------------
							val[num] = (app.monster_all_data[offset+3] & 0xff)<<24 | (app.monster_all_data[offset+2] & 0xff)<<16 |
							(app.monster_all_data[offset+1] & 0xff)<<8  | (app.monster_all_data[offset] & 0xff); 		// offset
							idx = 6+num;
							btl_emy_ptr_tbl[idx] =  val[num]; 
					}else{
					for(num=0;num < mem_size; num++) {
						set_idx2 = mon_no;
						//------------------
						if(app.scr_flg[140] == 2 && set_idx2 >= 999) {
							offset = 4 + ((set_idx2+100)*mem_size+num)*4;	// 不穏なモン10体追加。
						} else {
							offset = 4 + (set_idx2*mem_size+num)*4;
						}
						//------------------
						val[num] = (app.monster_all_data[offset+3] & 0xff)<<24 | (app.monster_all_data[offset+2] & 0xff)<<16 |
							(app.monster_all_data[offset+1] & 0xff)<<8  | (app.monster_all_data[offset] & 0xff); 		// offset

						if(tbl_idx != -1 && (tbl_idx & 0x8000) != 0) {
							bar_pos = bar_pos1 = bar_pos2 = (btl_emy_ptr_tbl[3]) - 1;
						} else {
							bar_pos = bar_pos1 = bar_pos2 = (monster_lv_hosei(app,btl_emy_ptr_tbl[3])) - 1;
						}

						if(bar_pos >= 98) bar_pos = 98;


						bar_pos2 = bar_pos1 - bar_pos;
						idx = 6+num;
						if(idx == KEY_DIR_SC_DN || idx >= KEY_DIR_2 || (idx== 9 && val[num] == -1)) {
							btl_emy_ptr_tbl[idx] =  val[num];

						} else {
							dat_idx = num;
							if(idx >= KEY_DIR_SC_DN)	dat_idx--;

							val[num] = monster_stat_tbl[bar_pos][dat_idx] * val[num] + 50;
							btl_emy_ptr_tbl[idx] =  val[num] / 100; 
							if(btl_emy_ptr_tbl[idx] <= 0) btl_emy_ptr_tbl[idx] = 1;

							if(bar_pos2 > 0 && idx != 12) {			// １２は行動パターン用なので別にする
								btl_emy_ptr_tbl[idx] += bar_pos2*2;	// 元々のレベルが高い場合はその分強化
							}
						}

					}
					}
					emy_idx++;
				}
	}
	private void	btl_msg_set(GameLib app, int sp_idx, int time)
	{ 
		string[] 	spech_tbl ={"No Message"};
		btl_msg_log_set(app, string.Empty,spech_tbl[sp_idx],time);
	}
	int		reflect_chk(GameLib app,int idx)
	{ 
		int	flg = 0;
		if(app.btl_com_dat == 2 && (skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_27 ||
			skill_data_tbl[app.skillIdxSta][8] == 135) ||
				(app.skillIdxSta >= 60 && app.skillIdxSta < 453) ){
			// 戦闘中扱いのスペルは反射しない。
			return flg;
		}
		if(	(app.btl_chr_flg[idx] & 0x2000) != 0) {
			flg = 1;
			if(app.btl_com_dat != 2) flg = 0;
		}
		return	flg;
	}
	//-------------------------------------------------------------------------
	// モンスター描画
	//-------------------------------------------------------------------------
	void		emy_draw_ptn_sub(GameLib app, int idx, int ptn, int ptn2, int x, int y, int flg, int kage_flg)
	{
		int	col;
		int emy_ofs = 1;
		int	use_col;
		int	rate;
		emy_ofs += app.emy_draw_add_cnt;	// ゾンビキングは下側は透明度を下げている
		use_col = flg;
		float h;
		h=fuyuu_pos_ofs[app.sysTim%20];
		rate = emy_draw_rate_get(app, idx);
	
		int	mv_flg = 0;
		int dummy;

		col = dummy = 0;
		mv_flg = dummy = 0;
		flg = use_col;
		if(flg == 0 && (app.btl_chr_flg2[idx] & SYS_KEY_BUTTON_MOVE_END) != 0) flg = 1;

		if(GSYS.cobj_data_obj[9 + (idx-app.btl_ply_max)] != null){	// ロード前はnull;
			g3d_req(GSYS.cobj_data_obj[9 + (idx-app.btl_ply_max)]);
			if((app.monster_dat_tbl[idx-app.btl_ply_max][KEY_DIR_7] & SYS_KEY_BUTTON_ON) == 0
				  || app.btl_emy_no[idx-app.btl_ply_max] < 999
				  || app.btl_chr_agl[idx] != 0
			  )
			{
				btl_emy_ani_ctrl(app,idx-app.btl_ply_max,-1);	// スキルのアニメではなく怪獣の自然なアニメをする
			}
		}
		flg = use_col;
		app.trans_mode = 0;
	}
	int	emy_draw_rate_get(GameLib app, int idx)
	{ 
		int hosei = 100;
		return hosei;
	}
	string	emy_name_get(GameLib app, int idx)
	{ 
		return emy_name_get_sub(app,idx,1);
	}
	//-------------------------------------------------------------------------
	string		emy_name_get_sub(GameLib app, int idx, int mode)
	{ 
		string	name = string.Empty;
		if(idx >= app.btl_ply_max) {		// エネミーなら怪獣名を取得
			if(app.btl_esc_flg != false  && mode != 2) {
				name = get_emy_prefix(app, idx);		// プチやギガモンスターのプレフィックス対応
			}
			if(app.btl_emy_no[idx - app.btl_ply_max] >= 999 && app.btl_emy_no[idx - app.btl_ply_max] < 1005&& app.btl_chr_agl[idx] == 0 ) { // 特殊怪獣専用
				if(japan){
					name = name + hako_name_tbl[(int)app.btl_emy_no[idx - app.btl_ply_max] - 999];
				}else{
					name = name + e_hako_name_tbl[(int)app.btl_emy_no[idx - app.btl_ply_max] - 999];
				}
			} else {	// 通常怪獣
				name = name + app.btl_mon_name[idx - app.btl_ply_max];
			}
			if(mode != 0) {
				if(app.scr_hensu[317] == 999 || app.scr_hensu[317] == 999 ||
					app.scr_hensu[317] == 999 || app.scr_hensu[317] == 297) {
					if(app.btl_emy_no[idx-app.btl_ply_max] != 999 &&
							app.btl_emy_no[idx-app.btl_ply_max] != 999 &&
							app.btl_emy_no[idx-app.btl_ply_max] != 999 &&
							app.btl_emy_no[idx-app.btl_ply_max] != 260) {
						if(japan){
							name = name +"ＬＶ"+ get_str_large_num(app, (app.btl_emy_toppa_lv[idx-app.btl_ply_max]+1),1);
						}else{
							name = name +"Lv."+ get_str_large_num(app, (app.btl_emy_toppa_lv[idx-app.btl_ply_max]+1),1);
						}
					}
				}
			}
		}

		return name;
	}
	string get_emy_prefix(GameLib app, int idx)
	{ 
		string	name = string.Empty;

		if(japan){
			if((app.btl_chr_flg2[idx] & 0x400000) != 0) {	// ギガ
				name  = "ギガ";
			} else if((app.btl_chr_flg2[idx] & 0x1000000) != 0) {	// ちいさく
				name  = "プチ";
			}
		}else{
			if((app.btl_chr_flg2[idx] & 0x400000) != 0) {	// TITAN
   				name  = "Titan";
			} else if((app.btl_chr_flg2[idx] & 0x1000000) != 0) {	// MINIMUM
   				name  = "Dwarf";
			}
		}
		return	name;
	}
	//-------------------------------------------------------------------------
	int datk_rand_get(GameLib app, int idx)
	{ 
		int	val=0;
		if( soubi_kouka_chk(app,idx,72) != 0) {
			val=100;
		}
		return val;
	}
	//-------------------------------------------------------------------------
	// 死亡及び、魅了状態なら行動させない（プレイヤー、エネミー共用）
	//-------------------------------------------------------------------------
	int btl_atk_chk(GameLib app, int tag)
	{ 
		int	val = 0;
		int	flg;
		flg = atk_hani_chg_soubi_chk(app,app.btl_act_que_tbl[0],-1);
		if(app.btl_com_dat != 1) flg = 0;	// 全体攻撃は除く
		if( (app.btl_chr_flg[tag] & (0x1000000|0x0080000|0x0020000)) == 0) val = 1;
		return	val;
	}
	//-------------------------------------------------------------------------
	// 行動順序描画高さを取得
	//-------------------------------------------------------------------------
	int	get_item_draw_height(GameLib app)
	{ 
		int	skip,skip2;
		int	val = 0;
		for(skip=0;skip<app.get_item_cnt;skip++) {
			skip2 = skip-1;
			for(;skip2>=0;skip2--) {
			}
			if(skip2<0) {
				val++;
			}
		}
		if(app.get_item_cnt>0) {
			val++;
		}
		return	val;
	}
	//-------------------------------------------------------------------------
	// 混乱時の攻撃対象変更
	//-------------------------------------------------------------------------
	int	konran_skl_tag_chk(GameLib app, int idx, int tag, int skl_idx)
	{
		int	new_tag;
		int	flg = 0;
		if(app.btl_com_dat == 2 || app.btl_com_dat == 9) {
			if(skill_data_tbl[skl_idx][11] == -102) return idx;
		}
		if(srnd(app)%100 < 20) return tag;
		if(srnd(app)%100 < 50) flg = 1;
		if(tag_emy_chr_chg_chk(app) == 0) return tag;
		if(tag >= app.btl_ply_max) {
			new_tag = srnd(app) % app.btl_emy_max + app.btl_ply_max;
			tag = target_reset(app, new_tag, 1);
		} else {
			new_tag = srnd(app) % app.btl_ply_max;
			tag = target_reset(app, new_tag, 1);
		}
		return tag;
	}
}
