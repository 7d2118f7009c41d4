using UnityEngine;
#if UNITY_AND
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
#endif
using UnityEngine.SocialPlatforms;
using System.Security.Cryptography;
using UnityEngine.UI;

public partial class gameSystem {

	private void jyogai_set(GameLib app,int idx) { //被り除外
	  	app.btl_chr_hp[idx]=app.btl_chr_hp_write[idx]=0;
		btl_que_chr_del(app,idx);
        app.btl_chr_death++;
		if(idx<app.btl_ply_max) { app.btl_ply_death++; }
		else { 
			area_data_del(app,idx);
			app.btl_mst_max--;
		}
		for(int ida=0;ida<app.btl_chr_max;ida++) {
			if((app.btl_chr_flg3[ida]&(1<<26))!=0 && app.madmaddo_idx[ida]==idx)
			{
				app.btl_chr_flg3[ida]=(app.btl_chr_flg3[ida]&~(1<<26));
				app.madmaddo_idx[ida]=0;
			}
		}
        app.btl_chr_flg[idx]=(app.btl_chr_flg[idx]&~((1<<0)|(1<<2)|(1<<3)|(1<<4)|(1<<5)|(1<<6)|(1<<7)|(1<<8)|(1<<10)|(1<<11)|(1<<12)|(1<<15)|(1<<16)|(1<<18)|(1<<21)|(1<<28)|(1<<30)|(1<<31)));
		app.btl_chr_flg[idx]=(app.btl_chr_flg[idx]&~((1<<13)|(1<<14)|(1<<22)|(1<<25)|(1<<30)));
		app.btl_chr_flg2[idx]=(app.btl_chr_flg2[idx]&~((1<<8)|(1<<11)|(1<<14)|(1<<20)));
		app.btl_chr_flg[idx]|=(1<<19); //HP0フラグ
		app.bcombo_ply_flg=false;

		if(japan==true) {
			if(app.btl_act_que_tbl[0]<app.btl_ply_max) { 
				btl_msg_log_set2(app,"弾き飛ばした！",30); 
			}
			else { 
				btl_msg_log_set2(app,"弾き飛ばされた！",30); 
			}
		}
		else {
			if(app.btl_act_que_tbl[0]<app.btl_ply_max) { 
				btl_msg_log_set2(app,"Deflected!",30); 
			}
			else { 
				btl_msg_log_set2(app,"Deflected!",30); 
			}
		}

		M_postScale(9+idx-app.btl_ply_max,0,app.btl_chr_scale[idx,1],app.btl_chr_scale[idx,2]);
	}

	private int btl_skl_act_cha_get(GameLib app) { 
		int cha_num=app.btl_act_que_tbl[0];
		return cha_num;
	}

	private void kyoutuu_stat_set(GameLib app,int tag,int flg,int num,int rnd,int wait,int miss_flg) {
        int chr_no;
        int chr_size=0;
		app.attack_hit_flg = false;
		
		if(flg==4) {
            chr_no=-25;
			if(app.btl_esc_flg==false && tag>=app.btl_ply_max) chr_no=-25;
			if(app.btl_com_dat==8) para_chg_dat_set(app,tag,num,wait,4,5,5,15,chr_no,miss_flg);
			else para_chg_dat_set(app,tag,num,wait,4,5,8,15,chr_no,miss_flg);
			app.ply_stat_draw_flg=1;
		}
        else if(flg==7) {
            chr_no=-25;
			if(app.btl_esc_flg==false && tag>=app.btl_ply_max) chr_no=-25;
			if(app.btl_com_dat==8) para_chg_dat_set(app,tag,num,wait,7,5,5,18,chr_no,miss_flg);
			else para_chg_dat_set(app,tag,num,wait,7,5,8,18,chr_no,miss_flg);
			app.ply_stat_draw_flg=1;
		}
        else if(flg==6) {
            chr_no=-25;
			if(app.btl_esc_flg==false && tag>=app.btl_ply_max) chr_no=-25;
			if(app.btl_com_dat==8) para_chg_dat_set(app,tag,num,wait,6,5,5,17,chr_no,miss_flg);
			else para_chg_dat_set(app,tag,num,wait,6,5,8,17,chr_no,miss_flg);
			app.ply_stat_draw_flg=1;
		}
        else if(flg==5) {
            chr_no=-25;
			if(app.btl_esc_flg==false && tag>=app.btl_ply_max) chr_no=-25;
			if(app.btl_com_dat==8) para_chg_dat_set(app,tag,num,wait,5,5,5,16,chr_no,miss_flg);
			else para_chg_dat_set(app,tag,num,wait,5,5,8,16,chr_no,miss_flg);
			app.ply_stat_draw_flg=1;
		}
        else if(flg==11) {
			btl_status_set(app,tag,flg,rnd);
			if(app.attack_hit_flg==true) {
				app.btl_chr_flg[tag]|=(1<<18);
				stat_counter_set(app,tag,4,5,8);
				efe_pos_set(app,tag,chr_size);
				effect_request2(71,app.efe_pos[0],app.efe_pos[1],app.efe_pos[2],tag+1,wait,btl_efe_size_get(app,tag),new Vector3(0,0,0),new Vector3(0,0,0));
			}
		}
        else if(flg==KEY_DIR_SC_DN) {
			btl_status_set(app,tag,flg,rnd);
			if(app.attack_hit_flg==true) {
				app.btl_chr_flg[tag]|=(1<<16);
				stat_counter_set(app,tag,37,5,8);
				efe_pos_set(app,tag,chr_size);
				effect_request2(72,app.efe_pos[0],app.efe_pos[1],app.efe_pos[2],tag+1,wait,btl_efe_size_get(app,tag),new Vector3(0,0,0),new Vector3(0,0,0));
			}
		}
        else if(flg==KEY_DIR_1) {
			btl_status_set(app,tag,flg,rnd);
			if(app.attack_hit_flg==true) {
				if(tag>=app.btl_ply_max && app.btl_esc_flg==false) {
					stat_counter_set(app,tag,38,1,1);
				}
				else {
					stat_counter_set(app,tag,38,1,3);
				}
				efe_pos_set(app,tag,chr_size);
				effect_request2(155,app.efe_pos[0],app.efe_pos[1],app.efe_pos[2],tag+1,wait,btl_efe_size_get(app,tag),new Vector3(0,0,0),new Vector3(0,0,0));			
			}
		}
        else if(flg==10) {
			btl_status_set(app,tag,flg,rnd);
			if(app.attack_hit_flg==true) {
				if(app.btl_com_dat==8) { stat_counter_set(app,tag,2,4,4);	}
				else { stat_counter_set(app,tag,2,5,8); }
				efe_pos_set(app,tag,chr_size);
				effect_request2(70,app.efe_pos[0],app.efe_pos[1],app.efe_pos[2],tag+1,wait,btl_efe_size_get(app,tag),new Vector3(0,0,0),new Vector3(0,0,0));			
			}
		}
        else if(flg==KEY_DIR_SC_UP) {
          btl_status_set(app,tag,flg,rnd);
          if(app.attack_hit_flg==true) {
            stat_counter_set(app,tag,KEY_DIR_ANA_ALL3,5,8);
            efe_pos_set(app,tag,chr_size);
            effect_request2(82,app.efe_pos[0],app.efe_pos[1],app.efe_pos[2],tag+1,wait,btl_efe_size_get(app,tag),new Vector3(0,0,0),new Vector3(0,0,0));			
          }
        }
        else if(flg==9) {
			btl_status_set(app,tag,flg,rnd);
			if(app.attack_hit_flg==true) {
				stat_counter_set(app,tag,1,5,8);
				efe_pos_set(app,tag,chr_size);
				effect_request2(69,app.efe_pos[0],app.efe_pos[1],app.efe_pos[2],tag+1,wait,btl_efe_size_get(app,tag),new Vector3(0,0,0),new Vector3(0,0,0));			
			}
		}
        else if(flg==KEY_DIR_2) {
			btl_status_set(app,tag,flg,rnd);
			if(app.attack_hit_flg==true) {
				if((app.btl_chr_stat[tag]&(1<<8))!=0) { 
					app.btl_chr_stat[tag]=(app.btl_chr_stat[tag]&~((1<<8)|(1<<16)));
				}
				else {
					if(app.btl_com_dat==8) { stat_counter_set(app,tag,0,4,4);	}
					else { stat_counter_set(app,tag,0,5,8); }
					efe_pos_set(app,tag,chr_size);
					effect_request(245,app.efe_pos[0],app.efe_pos[1],app.efe_pos[2],tag+1,wait,btl_efe_size_get(app,tag),new Vector3(0,0,0),new Vector3(0,0,0));			
				}
			}
		}
        else if(flg==8) {
			btl_status_set(app,tag,flg,rnd);
			if(app.attack_hit_flg==true) {
				if((app.btl_chr_stat[tag]&(1<<16))!=0) { 
					app.btl_chr_stat[tag]=(app.btl_chr_stat[tag]&~((1<<8)|(1<<16)));
				}
				else {
					stat_counter_set(app,tag,3,5,8);
					efe_pos_set(app,tag,chr_size);
					effect_request(244,app.efe_pos[0],app.efe_pos[1],app.efe_pos[2],tag+1,wait,btl_efe_size_get(app,tag),new Vector3(0,0,0),new Vector3(0,0,0));			
				}
			}
		}
	}
}
