/*
 * Sets up and drives shared runtime state for the gameSystem partial class. app_mem_init fills the
 * inner rows of GameLib's jagged arrays and then calls effect_work_init. The two volume methods
 * turn saved percentages into 0–1 volumes for SndDrv. The drawing helpers wrap draw_ptn and
 * draw_ptn_sub2, and rely on the class fields draw_cut_bai_flg and draw_pos_bai_flg, which
 * draw_ptn2 clears only for the length of one call.
 */
using System;
using UnityEngine;
using Velroren;

// システム共有変数の定義
public partial class gameSystem
{
	
	// メモリ確保用関数
	private void app_mem_init(GameLib app)
	{
		// Only inner rows are created here, so each outer array on app must already exist and be
		// at least as long as its loop count, or the assignment throws.
		for (int i=0;i<SYS_KEY_BUTTON_ON;i++) {
			app.map_emy_data[i]=new sbyte[SYS_KEY_BUTTON_ON];
			app.map_ex_data [i]=new short[SYS_KEY_BUTTON_ON];
			app.map_ex2_data[i]=new short[SYS_KEY_BUTTON_ON];
			app.map_ex_data_hit[i]=new short[SYS_KEY_BUTTON_ON];
		}
		for (int i=0;i<50;i++) {
			app.scr_stop[i]=new short[4];
		}
		for (int i=0;i<102;i++) {
			app.map_worp[i]	=new sbyte[11];
		}
		for (int i=0;i<5;i++)
		{
			app.sav_tmp_dat[i]=new Int16[145];
			app.sav_tmp_dat_name[i]=new string[6];
		}
		for (int i=0;i<4;i++)
		{
			app.map_item_max_keep_tbl[i]=new sbyte[2];
			app.lvup_cnt[i]=new sbyte[4];
			app.lvup_ani[i]=new sbyte[4];
		}
		for (int i=0;i<6;i++) app.map_mon_put_dat[i]=new short[2];
		for (int i=0;i<3;i++) app.map_mon_pat_tbl[i]=new short[6];
		for (int i=0;i<4;i++)
		{
			app.monster_dat_tbl[i]=new int[22];
			app.btl_mon_ev_cnt[i]=new sbyte[20];
			app.steal_end_chk[i]=new bool[3];
			app.btl_mon_ev_chk[i]=new bool[20];
			app.btl_emy_skill[i]=new short[5];
		}
		for (int i=0;i<300;i++) app._tex_size[i]=new short[2];
		for (int i=0;i<4;i++) app.btl_get_skill[i]=new short[30];
		for (int i=0;i<10;i++) app.draw_2d_req_efe_tbl[i]=new int[4];
		// Each of the 4000 entries gets a 9-short record plus six separate 3-byte arrays, so both
		// levels of btl_dam_moji are allocated here.
		for (int i=0;i<4000;i++)
		{
			app.req_dam_tbl[i]=new short[9];
			app.btl_dam_moji[i]=new sbyte[6][];
			for (int j=0;j<6;j++) {
				app.btl_dam_moji[i][j]=new sbyte[3];
			}
		}
		for (int i=0;i<12;i++)
		{
			app.btl_chr_stat_counter[i]=new sbyte[54];
			app.btl_stat_chk_start_cnt[i]=new sbyte[54];
			app.btl_stat_chk_max_cnt  [i]=new sbyte[54];
		}
		for (int i=0;i<16;i++)
		{
			app.move_pos_x[i]=new Int16[20];
			app.move_pos_y[i]=new Int16[20];
			app.move_spd[i]=new Int16[20];
			app.move_wait[i]=new Int16[20];
			app.move_muki[i]=new sbyte[20];
			app.move_jmp[i]=new sbyte[20];
			app.move_pyon_cnt[i]=new sbyte[20];
			app.move_flg_set[i]=new int[20];
			app.move_flg_clr[i]=new int[20];
			app.move_pyon_rot[i]=new sbyte[20];
			app.move_pru_cnt[i]=new sbyte[20];
			app.move_ptn_num[i]=new Int16[20];
			app.move_ang[i]=new sbyte[20];
			app.move_ang_cnt[i]=new sbyte[20];
			app.move_alpha[i]=new sbyte[20];
			app.move_alpha_time[i]=new sbyte[20];
			app.move_efe_para[i]=new sbyte[20][];
			app.move_snd_para[i]=new sbyte[20][];
			for (int j=0;j<20;j++) {
				app.move_efe_para[i][j]=new sbyte[7];
				app.move_snd_para[i][j]=new sbyte[2];
			}
			// The third level holds a single row of two shorts, so these are indexed as
			// [i][j][0][0..1].
			app.move_fset_para[i]=new Int16[20][][];
			app.move_hset_para[i]=new Int16[20][][];
			app.move_cmd_para[i]=new Int16[20][][];
			for (int j=0;j<20;j++) {
				app.move_fset_para[i][j]=new Int16[1][];
				app.move_hset_para[i][j]=new Int16[1][];
				app.move_cmd_para[i][j]=new Int16[1][];
				for (int k=0;k<1;k++) {
					app.move_fset_para[i][j][k]=new Int16[2];
					app.move_hset_para[i][j][k]=new Int16[2];
					app.move_cmd_para[i][j][k]=new Int16[2];
				}
			}
			app.move_pyon_rot_frame[i]=new sbyte[20];
			app.move_draw_ofx[i]=new sbyte[20];
			app.move_draw_ofy[i]=new sbyte[20];
			app.move_blend_add[i]=new sbyte[20];
			app.move_blend_add_cnt[i]=new sbyte[20];
			app.move_blend_add_time[i]=new sbyte[20];
			app.move_pos_z[i]=new int[20];
			app.move_zspd[i]=new int[20];
		}
		for (int i=0;i<20;i++)
		{
			app.wk_move_efe_para[i]=new sbyte[7];
			app.wk_move_snd_para[i]=new sbyte[2];
			app.wk_move_fset_para[i]=new Int16[1][];
			app.wk_move_hset_para[i]=new Int16[1][];
			app.wk_move_cmd_para[i]=new Int16[1][];
			for (int j=0;j<1;j++) {
				app.wk_move_fset_para[i][j]=new Int16[2];
				app.wk_move_hset_para[i][j]=new Int16[2];
				app.wk_move_cmd_para[i][j]=new Int16[2];
			}
		}
		for (int i=0;i<KEY_ALL_WORK_IDX;i++) app.worp_para[i]=new int[4];
		for (int i=0;i<4;i++) app.uin_posi[i]=new Int16[4];
		for (int i=0;i<30;i++) app.top_msg_tbl[i]=new Int16[9];
		
		for (int i=0;i<11;i++) {
			shared_data.key_disp_ofs[i]=new KeyOfs();
		}
		
		effect_work_init();		// エフェクト関係の実行ワークのポインタを作る
	}
	private void app_mem_free(GameLib app)
	{
	}
	
	// 個別のスライドバー制御
	private void snd_vol_chg(GameLib app)
	{
		// sys_save[2] holds a percentage, so 75 becomes 0.75. That value is kept in shared_data
		// and passed as the first of three volumes, alongside sys_save[26] and sys_save[27] scaled
		// the same way.
		shared_data.sound_main_vol=(float)(app.sys_save[ 2 ])/100.0f;
		Velroren.SndDrv.vol_set(
			shared_data.sound_main_vol,
			(float)(app.sys_save[ 26 ])/100.0f,
			(float)(app.sys_save[ 27 ])/100.0f
		);
	}
	
	// 個別のスライドバー制御
	private void snd_vol_chg_idx( int idx, float vol )
	{
		// Only slot idx gets a real value, and the other two are passed as -1. idx must be 0, 1 or
		// 2, or the index throws.
		float[] a=new float[]{-1,-1,-1};
		a[idx]=vol/100.0f;
		Velroren.SndDrv.vol_set( a[0], a[1], a[2] );
		
		// Setting the first volume to exactly 0 also calls se_stop(0).
		if (vol==0 && idx==0) Velroren.SndDrv.se_stop(0);
	}

	// 特定の位置が指定されていれば、倍率固定でも描画をおこなえるように
	void draw_ptn2( GameLib app, int ptn, int x, int y )
	{
		// Both flags are shared class fields, so they are zeroed only around the single draw_ptn
		// call and put back afterwards.
		int backup0=draw_cut_bai_flg;
		int backup1=draw_pos_bai_flg;
		draw_cut_bai_flg=0;
		draw_pos_bai_flg=0;
		draw_ptn( app, ptn, x, y );
		// プログラムで位置指定があったときにフラグを戻さないとマズイので
		draw_cut_bai_flg=backup0;
		draw_pos_bai_flg=backup1;
	}
	
	// 特定の位置が指定されていれば、倍率固定でも描画(センタリング版)
	void draw_ptn_center2( GameLib app, int ptn, int x, int y )
	{
		// all_ptn stores four ints per pattern. The low 16 bits of the third are halved and
		// subtracted, so a value of 64 moves x left by 32.
		int backup0=ptn*4;
		x-=(app.all_ptn[backup0+2]&0xffff)/2;
		draw_ptn2( app, ptn, x, y );
	}
	
	// UI系の窓を隙間なく(signedなんで4000x4000幅が上限ですがな)
	void window_draw3( GameLib app, int x, int y, int wh, int ht, int mode )
	{
		int window_col=100;		// ウィンドウ描画部の半透明度
		int is_closed=KEY_DIR_15;
		if ((mode&0x100000)!=0) {
			// (sysTim/2)&1 flips every two ticks, so window_col alternates between KEY_DIR_ANA_ALL
			// and twice that value.
			window_col=KEY_DIR_ANA_ALL+(app.sysTim/2&1)*KEY_DIR_ANA_ALL;
		}
		else if ((mode&0x4000)!=0) {
			window_col=icade_col_par_get();
		}
		
		// Bit 0x8000 overrides either colour chosen above.
		if ((mode&0x8000)!=0) {
			window_col=KEY_DIR_16;
		}
		// Nothing is drawn unless at least one of bits 0x20, 0x40, 0x800 or 0x1000 is set.
		if ((mode&0x1860)!=0)
		{
			// 画像サイズを自動調整する場合は、角丸のサイズを求める
			float calc3=(wh-KEY_DIR_18)*65535/KEY_DIR_2;
			float calc2=(ht-KEY_DIR_18)*65535/KEY_DIR_2;
			// calc works out to (wh-KEY_DIR_18)*100/KEY_DIR_2 as a percentage. Adding 58982 before
			// the integer division by 65535 rounds it up once the fraction reaches about 0.1.
			int calc =(int)(calc3*100.0f+58982.0f)/65535;
			int calc0=(int)(calc2*100.0f+58982.0f)/65535;
			
			int key_plus=0;
			// Bit 0x40 lowers every frame pattern index by 9 and switches the fill pattern to
			// KEY_DIR_6. The 0x4000-with-0x1000 case switches only the fill pattern.
			if ((mode&0x40)!=0) {
				key_plus=9;
				is_closed=KEY_DIR_6;
			}
			else if ((mode&0x5000)==0x5000) {
				is_closed=KEY_DIR_6;
			}
			
			// Bit 0x800 suppresses the fill, which is drawn inset by 5 pixels.
			if ((mode&0x800)==0) {
				draw_ptn_sub2( app, is_closed, x+5,y+5,calc,calc0,0,100,window_col,0,0,0,0,0,0 );
			}
			
			// ウィンドウ枠を描画
			if ((mode&0x1000)==0)
			{
				calc3=((wh-KEY_DIR_MAX)/4.0f);
				// Edges are stretched by percentage: for example, wh-KEY_DIR_MAX of 100 gives
				// 25.009*100, truncated to 2500. The 0.009 keeps a float just under a whole value
				// from truncating one too low.
				calc =(int)((calc3+0.009)*100.0);
				calc2=((ht-KEY_DIR_MAX)/4.0f);
				calc0=(int)((calc2+0.009)*100.0);
				draw_ptn_sub2( app, KEY_DIR_8 -key_plus, x+28,y   ,calc,100   ,0, 100 ,window_col,0,0,0,0,0,0);		// 上
				draw_ptn_sub2( app, KEY_DIR_13-key_plus, x+28,y+ht-28 ,calc,100   ,0, 100 ,window_col,0,0,0,0,0,0);		// 下
				draw_ptn_sub2( app, KEY_DIR_10-key_plus, x   ,y+28,100  ,calc0	,0, 100 ,window_col,0,0,0,0,0,0);		// 左
				draw_ptn_sub2( app, KEY_DIR_11-key_plus, x+wh-28,y+28,100  ,calc0	,0, 100 ,window_col,0,0,0,0,0,0);		// 右
				// Corners are drawn at 100%, and the edges above start 28 pixels in so they meet
				// them.
				draw_ptn_sub2( app, KEY_DIR_7 -key_plus, x   ,y   ,100  ,100	,0, 100 ,window_col,0,0,0,0,0,0);		// 左上
				draw_ptn_sub2( app, KEY_DIR_9 -key_plus, x+wh-28,y   ,100  ,100	,0, 100 ,window_col,0,0,0,0,0,0);		// 右上
				draw_ptn_sub2( app, KEY_DIR_12-key_plus, x   ,y+ht-28 ,100  ,100	,0, 100 ,window_col,0,0,0,0,0,0);		// 左下
				draw_ptn_sub2( app, KEY_DIR_14-key_plus, x+wh-28,y+ht-28 ,100  ,100	,0, 100 ,window_col,0,0,0,0,0,0);		// 右下
			}
		}
	}
}
