/*
 * Battle-scene support for the game system: it restores character alpha, position, rotation and
 * the camera after an effect shot, and shows a table-driven chart image that holds the battle
 * phase until a key press. It also counts surviving enemies, picks party or enemy area slots, and
 * loads or releases battle models, textures and animations. Party objects use the model number
 * read from scr_hensu[269 + slot], and enemy objects sit at index 9 + enemy number.
 * btl_fbx_tex_release sets GSYS.btl_release_tex_flg during battle, and btl_fbx_tex_reset checks
 * that flag to rebuild everything, then clears it, so the two calls must come in that order.
 */
using UnityEngine;

public partial class gameSystem {
	/// <summary>
	/// Texture table of 300 slots; btl_fbx_tex_release unloads and nulls slots 100 to 299, so any
	/// slot below 100 is left alone by it.
	/// </summary>
	public Texture2D[]	tex_tbl = new Texture2D[300];
	/// <summary>
	/// Current animation number per 3D object, indexed like GSYS.cobj_data_obj (enemies at 9 +
	/// enemy number); btl_chr_fbx_road mode 1 replays whatever is stored here, and with 20 entries
	/// every object index written must stay below 20.
	/// </summary>
	public byte[]	cobj_ani_type = new byte[20];			// アニメ種類格納 2023.12.28


//=============================================================================================
//	ＢＴＬ ＣＡＭ用抽出処理帰り
//=============================================================================================
	private void btl_cam_alpha_tra_reset(GameLib app, int mode)
	{
		for(int i=0; i<app.btl_chr_max; i++)
		{
			// Once btl_short_cut_num reaches KEY_DIR_2, only party slots (i < btl_ply_max) get
			// alpha requests and enemies are left as they are.
			if((app.btl_short_cut_num < KEY_DIR_2) ||
				(i < app.btl_ply_max))
			{
				// A set 0x00080000 bit hides the character with alpha 0 whatever its HP is.
				if((app.btl_chr_flg[i] & 0x00080000)==0)
				{
					// Party members are restored even at 0 HP; only enemies with HP at or below 0
					// go to alpha 0.
					if((app.btl_chr_hp[i] > 0) || (i < app.btl_ply_max))
					{
						if(mode != 1)
						{
							btl_chr_alpha_req_set(app, i, 100, 1, 0);
						}
						else
						{
							btl_chr_alpha_req_set(app, i, app.btl_chr_alpha[i], 1, 0);
						}
					}
					else
					{
						btl_chr_alpha_req_set(app, i, 0, 1, 0);
					}
				}
				else
				{
					btl_chr_alpha_req_set(app, i, 0, 1, 0);
				}
			}
		}
		
		// The second pass moves back only visible party members whose flags have none of the
		// 0x1080000 bits; the offset is btl_chr_pos times -0.21, so pos 2 gives -0.42.
		for(int i=0; i<app.btl_ply_max; i++)
		{
			if(app.btl_chr_alpha[i]!=0)
			{
				if((app.btl_chr_flg[i] & 0x1080000)==0)
				{	
					btl_chr_pos_reset(app, i, 1, app.btl_chr_pos[i]*-0.21f, 
										app.btl_chr_scale[i,0], app.btl_chr_scale[i,1], app.btl_chr_scale[i,2]);

					// During a camera roll, only the acting character (head of btl_act_que_tbl)
					// turns back to the angles stored in columns 3 to 5 of btl_chr_pos_dat.
					if(app.btl_efe_cam_roll_flg) {
						if(i == app.btl_act_que_tbl[0]){
						btl_chr_rotate_req_set(app, i, new Vector3(app.btl_chr_pos_dat[i, 3], 
																	app.btl_chr_pos_dat[i, 4], 
																	app.btl_chr_pos_dat[i, 5]), 8, 0);
						}
					}
				}
			}
		}

		// 敵の座標設定します
		if(app.btl_short_cut_num < KEY_DIR_2) {		
			// Enemy object index is 9 + (i - btl_ply_max); with 4 party slots, character 6 maps to
			// object 11, and its area number minus 5 is what emy_pos_get receives.
			for(int i=app.btl_ply_max; i<app.btl_chr_max; i++)	{
				if((app.btl_chr_hp[i] > 0) && 
					((app.btl_chr_flg[i] & 0x00080000)==0)) {
					M_postTranslate2(9 + i - app.btl_ply_max,emy_pos_get(app, i, app.btl_chr_area[i]-5, 0), 
							emy_pos_get(app, i, app.btl_chr_area[i]-5, 1), 
							emy_pos_get(app, i, app.btl_chr_area[i]-5, 2)+app.btl_chr_pos_ofsz[i] );
				}
				else {
					// Dead or flagged enemies get the same placement but with 7 added to the
					// second coordinate.
					M_postTranslate2(9 + i - app.btl_ply_max,emy_pos_get(app, i, app.btl_chr_area[i]-5, 0), 
							emy_pos_get(app, i, app.btl_chr_area[i]-5, 1)+7, 
							emy_pos_get(app, i, app.btl_chr_area[i]-5, 2)+app.btl_chr_pos_ofsz[i] );
				}

				app.kp_add_fuyuu_ofs_y[i] = 0;
				// stat_icon_draw_time is indexed by enemy number, not by character index.
				app.stat_icon_draw_time[i-app.btl_ply_max] = 0;
			}
		}

		// Bit 16 of other_flg blocks the actor's turn-back; it runs only when atk_rot_req_flg is
		// set and the actor is a party member, and clearing the flag makes it run once.
		if((app.other_flg & 16)==0) {
			// コンテキスト移動したプレイヤー戻します
			if(app.atk_rot_req_flg && (app.btl_act_que_tbl[0] < app.btl_ply_max)) {
				btl_chr_rotate_req_set(app, app.btl_act_que_tbl[0], new Vector3(app.btl_chr_pos_dat[app.btl_act_que_tbl[0], 3],
															app.btl_chr_pos_dat[app.btl_act_que_tbl[0], 4], 
															app.btl_chr_pos_dat[app.btl_act_que_tbl[0], 5]), 5, 0);
				app.atk_rot_req_flg = false;
			}
		}
		
		// カメラ戻し
		if(mode != 1) {
			// btl_default_cam_type_get returns 0 for every call, so chg_cam is always 0 here, and
			// the mode 2 check compares the previous camera against 0.
			int		 last_cam = app.now_def_cam_type;
			int chg_cam = btl_default_cam_type_get(app, 1);

			if(app.btl_efe_cam_roll_flg) {
				// Object 22 is rotated to the angles in columns 3 to 5 of btl_cam_dat; the roll
				// flag is cleared and btl_gcam_type records the camera that was chosen.
				btl_chr_rotate_req_set(app, 22, new Vector3(btl_cam_dat[chg_cam, 3],
															btl_cam_dat[chg_cam, 4], 
															btl_cam_dat[chg_cam, 5]), 8, 0);
				app.btl_efe_cam_roll_flg = false;
				app.btl_gcam_type = chg_cam;
			}
			else {
				if(mode == 2 && last_cam != chg_cam)
					set_3d_camera(app, chg_cam, 1, 0, 0);
				else
					set_3d_camera(app, chg_cam, 0, 0, 0);
			}

		}
		// The ambient light timer is set to 10 only when a skill effect was on, but the effect
		// flag is cleared in every case.
		if(app.skl_effect_on)	{
			app.ambient_light_chg_tim = 10;
		}
		app.skl_effect_on = false;
	}

	private void skl_item_act_set(GameLib app, int mode, byte top_target_flg, int skl_tag, int wait)
	{
	}



	/// <summary>
	/// Returns 1 for any index.
	/// </summary>
	private float btl_efe_size_get(GameLib app, int idx)
	{
		float		size = 1;
		
		return		size;
	}

//=============================================================================================
//  チャート周回チェック
//	"btl_chart_draw_chk( TOP)"		2018.08.07
//=============================================================================================
	private int[][] chart_chk_tbl = new int[][]{
		new int[]{ ((0*512) + 242), 1, 2 },
		new int[]{ ((0*512) + 243), 1, 3 },
		new int[]{ ((0*512) + 244), 1, 0 },
		new int[]{ ((0*512) + 245), 1, 1 },
		new int[]{ ((0*512) + 243), 2, 5 },
		new int[]{ ((0*512) + 249), 1, 6 },
		new int[]{ ((0*512) + 249), 2, 7 },	//コサツ  2019.03.22
		new int[]{ ((0*512) + 249), 3, 8 },
		new int[]{ ((0*512) + 249), 4, 9 },
		new int[]{ ((0*512) + 249), 5, 10 },
		new int[]{ ((0*512) + 195), 1, 11 },	//「カルラチョウの羽」(サッカクの亜種)　2019.02.21
		new int[]{ ((0*512) + 295), 1, 13 },	//「ウサミミカチューシャ」
		new int[]{ ((0*512) + 290), 1, 18 },	//ワルハリ屋国の倉庫
		new int[]{ ((0*512) + 285), 1, 14 },	//翔光倒した
		new int[]{ ((0*512) + 296), 1, 15 },	//翔光チャート
		new int[]{ ((0*512) + 297), 1, 16 },	//水葡　　　
		new int[]{ ((0*512) + 298), 1, 17 },	//ラグリマのチャート 
		new int[]{ ((2*512) + 510), 5, 19 },	//転生10周年　2021.0
		new int[]{ ((2*512) + 510), 6, 20 },	//転生10周年
		new int[]{ ((2*512) + 510), 7, 21 },	//転生10周年
	};

	/// <summary>
	/// Each chart_chk_tbl row holds an scr_flg index, the value that flag must equal, and the
	/// pattern passed to image_ptn_set_name_png; indices are block*512 plus offset, so the last
	/// rows give 2*512+510 = 1534. Returns 1 when the chart was set up, else 0.
	/// </summary>
	private int btl_chart_draw_chk(GameLib app, int chk_no)
	{
		int flg = 0;
		// chk_no indexes the 20 table rows directly, so values outside 0 to 19 throw.
		if(app.scr_flg[ chart_chk_tbl[chk_no][0] ] == chart_chk_tbl[chk_no][1])	{
			// Row 4 fires only while more than one enemy remains.
			if((chk_no != 4) || (app.btl_emy_max > 1)) {	//女王以外は行動後チャートチェック	2019.06.10
				app.soft_label[0] = "";
				app.c_menu_return[ 0] = 0;
				// The running phase is saved in kepp_btl_pha so btl_chart_draw can restore it on
				// key press; zeroing the script flag below makes each chart show once, and
				// btl_chart_draw_cnt 5 drives the zoom-in.
				app.kepp_btl_pha = app.btl_pha;
				app.btl_pha = 38;
				app.btl_chart_draw_cnt = 5;
				app.scr_flg[chart_chk_tbl[chk_no][0]] = 0;
				image_ptn_set_name_png( app, "set1", 30, null ,-1, chart_chk_tbl[chk_no][2], 120);
				flg = 1;
			}
		}
		return		flg;
	}

//=============================================================================================
//	チャート周回表示
//	"btl_chart_draw( TOP)"		2018.08.07
//=============================================================================================
	private void btl_chart_draw(GameLib app)
	{
		int w,h,f;
		// Scale grows as the count falls: 5 gives 0%, 4 gives 20%, 0 gives 100%; at count 2, f is
		// 60, so w is 614 and h is 307, centred on x 320 and y 410.
		f = 100 - app.btl_chart_draw_cnt*20;
		w = (1024*f)/100;
		h = (512*f)/100;
		SprReq(shared_data.all_img[30], 320-w/2, 480-h/2-70, -1, -1, -1, -1, 0, 0, f, f, 0, -1, 0);
		// Input is read only once the count reaches 0; each earlier call decrements it by one.
		if(app.btl_chart_draw_cnt==0) {
			sys_key_req(14, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
			// The prompt image bobs by sysTim/4 % 5, an offset of 0 to 4 pixels.
			draw_ptn(app, 204, 320+w/2-88, 480+h/2-70 + app.sysTim/4%5);
			// Any of the trigger bits in 17408 closes the chart: soft keys are restored, image
			// slot 30 loaded by btl_chart_draw_chk is freed, and the saved phase comes back.
			if((app.joyTrg  & 17408) != 0) {
				app.sftKeyChg= app.sftKeyNum;
				app.sftKeyNum = 0;
				image_delete(app, 30);
				app.btl_pha = app.kepp_btl_pha;
				app.not_flip_cnt = 1;
				snd_req_sub(app,23,1);
			}
		}
		else {
			app.btl_chart_draw_cnt--;
		}
	}
//=============================================================================================
//  全滅チェック
//	"emy_zenmetu_chk( TOP)"		2013.07.08
//=============================================================================================
	private int emy_zenmetu_chk(GameLib app)
	{
		int flg = 0;

		short dec = 0;
		short emy = dec = 0;

		// dec counts every character at or below 0 HP, party members included.
		for(int i=0; i<app.btl_chr_max; i++)
		{
			if(app.btl_chr_hp[i] <= 0)
			{
				dec++;
			}
		}
		
		for(int i=app.btl_ply_max; i<app.btl_chr_max; i++)
		{
			if(app.btl_chr_hp[i] > 0)
			{
				emy++;
			}
		}

		if(app.btl_mst_max != emy)
		{
			app.btl_mst_max = emy;
			// The death count is updated only in a call where the enemy count changed.
			if(app.btl_chr_death!=dec) {
				app.btl_chr_death = dec;
			}
			flg = 1;
		}

		if((flg==1) && ((app.btl_mst_max - app.takara_num)<=0))
		{
			flg = 0;
		}
		
		return			flg;
	}
//=============================================================================================
//	有効な速さ最速のキャラクターindexを取得
//	"get_fast_chr_idx( TOP)"		2013.11.13
//=============================================================================================
	private int get_fast_chr_idx(GameLib app, int idx_mode, int chk_mode)
	{
		// idx_mode= 0:PC	1:EMY
		// chk_mode= 0:最速	1:最遅
		int i, loop_sta, loop_end;
		int target = -1;

		loop_sta = 0;
		loop_end = 5;
		if(idx_mode != 0) {
			loop_sta = 5;
			loop_end = 18;
		}

		// 最速
		if(chk_mode == 0) {
			for(i=loop_sta; i<loop_end; i++)
			{
				target = area_chr_idx_get(app, i);
				if(target != -1)
				{
					break;
				}
			}
		}
		else {
			// 最遅
			for(i=loop_end-1; i>=loop_sta; i--)
			{
				target = area_chr_idx_get(app, i);
				if(target != -1)
				{
					// With btl_com_dat 3 no filter applies; with btl_com_dat 1 or skill column 3
					// equal to 5, targets failing btl_atk_chk are dropped; otherwise a target not
					// of size 2 is dropped for skill types 4 or 6 when its pos is nonzero.
					if(app.btl_com_dat != 3)
					{
						// 範囲と対象違う
						if(((app.btl_com_dat == 1)||(skill_data_tbl[app.skillIdxSta][3]==5)) &&
							(btl_atk_chk(app, target) == 0))
						{
							target = -1;
						}
						else if((app.btl_com_dat != 1)&&(app.btl_chr_size[target] != 2))
						{
							if(((skill_data_tbl[app.skillIdxSta][3]==4)||
								(skill_data_tbl[app.skillIdxSta][3]==6)) && 
										  (app.btl_chr_pos[target] != 0))
							{
								target = -1;	// 通常飛び道具　取得しない
							}
						}
					}

					// A dropped target resets to -1, so the loop moves on to the next lower slot.
					if(target != -1)
					{
						break;
					}
				}
			}
		}

		return			target;
	}

//=============================================================================================
//	BATTLE カメラ用デフォルト位置番号取得
//	"btl_default_cam_type_get( int mode)" 	2013.07.08
//=============================================================================================
	private int btl_default_cam_type_get(GameLib app, int mode)
	{
		// Always returns 0, whatever the mode.
		return			0;
	}

//=============================================================================================
//	BATTLE データモデルテクスチャ開放.戦闘用
//	"btl_fbx_tex_release( TOP)"		2013.07.08
//=============================================================================================
	public void btl_fbx_tex_release(GameLib app)
	{
		int		 spare;
		if(GSYS.game_btl_flg) {
			for(spare=100; spare<108; spare++) {				// モンスターテクスチャ
				if(tex_tbl[spare]!=null){
					Resources.UnloadAsset( tex_tbl[spare]);
					tex_tbl[spare] = null;
				}
			}
			if(app.non_tex_load_flg==false) {
				for(spare=108; spare<114; spare++) {				// モンスターテクスチャ
					if(tex_tbl[spare] != null){
						Resources.UnloadAsset(tex_tbl[spare]);
						tex_tbl[spare] = null;
					}
				}
				for(spare=9; spare<15; spare++) {
					if(GSYS.gobj3d_tbl[spare]!=null) {	// モンスターデータモデル
						GSYS.gobj3d_tbl[spare]=null;
					}

					if(GSYS.cobj_data_obj[spare]!=null) {
						Object.Destroy(GSYS.cobj_data_obj[spare]);
						GSYS.cobj_data_obj[spare] = null;
					}
					GSYS.keep_read_fbx_name[spare]="\0";
					GSYS.cobj_ply_motion_name[spare] = "";
				}
				for(spare=114; spare<119; spare++) {				// モンスターテクスチャ
					if(tex_tbl[spare] != null){
						Resources.UnloadAsset(tex_tbl[spare]);
						tex_tbl[spare] = null;
					}
				}
				for(spare=119; spare<124; spare++) {				// モンスターテクスチャ
					if(tex_tbl[spare] != null){
						Resources.UnloadAsset(tex_tbl[spare]);
						tex_tbl[spare] = null;
					}
				}
				for(spare=124; spare<128; spare++) {				// モンスターテクスチャ
					if(tex_tbl[spare] != null){
						Resources.UnloadAsset(tex_tbl[spare]);
						tex_tbl[spare] = null;
					}
				}
				for(spare=128; spare<300; spare++) {				// モンスターテクスチャ
					if(tex_tbl[spare] != null){
						Resources.UnloadAsset(tex_tbl[spare]);
						tex_tbl[spare] = null;
					}
				}
			}
			keep_read_tex_name_reset();	
			GSYS.btl_release_tex_flg = true;
			GSYS.btl_release_tex_flg2 = false;
			GSYS.emy_tex_png_flg = false;
			// Collect, wait for finalizers, collect again: the second pass gathers objects whose
			// finalizers only just ran.
			Resources.UnloadUnusedAssets();
			System.GC.Collect();
			System.GC.WaitForPendingFinalizers();
			System.GC.Collect();
		}
		else {
			if(app.btl_model_load_flg == 0) {
				// sys_save[43] sets the slot count, so it must not exceed the length of the GSYS
				// object tables.
				for(spare=0; spare<app.sys_save[43]; spare++) {
					if(GSYS.gobj3d_tbl[spare]!=null) {
						GSYS.gobj3d_tbl[spare]=null;
					}

					if(GSYS.cobj_data_obj[spare]!=null) {
						Object.Destroy(GSYS.cobj_data_obj[spare]);
						GSYS.cobj_data_obj[spare] = null;
					}
					GSYS.keep_read_fbx_name[spare]="\0";
					GSYS.cobj_ply_motion_name[spare] = "";
					if(app.shadow_use_flg == false) {
						GSYS.keep_read_fbx_name[spare]="\0";
					}
				}
			}
			else {
				for(spare=0; spare<4; spare++) {
					if(GSYS.gobj3d_tbl[spare]!=null) {
						GSYS.gobj3d_tbl[spare]=null;
					}

					if(GSYS.cobj_data_obj[spare]!=null) {
						Object.Destroy(GSYS.cobj_data_obj[spare]);
						GSYS.cobj_data_obj[spare] = null;
						// One bit per destroyed slot; destroying slots 0 and 2 leaves
						// btl_model_del_flg at 5, which btl_fbx_tex_reset reads to reload just
						// those.
						app.btl_model_del_flg |= 1<<spare;
					}
					GSYS.keep_read_fbx_name[spare]="\0";
					GSYS.cobj_ply_motion_name[spare] = "";
					if(app.shadow_use_flg == false) {
						GSYS.keep_read_fbx_name[spare]="\0";
					}
				}
			}
			Resources.UnloadUnusedAssets();
			System.GC.Collect();
			System.GC.WaitForPendingFinalizers();
			System.GC.Collect();
		}
	}

	/// <summary>
	/// With the release flag set it reloads party models through btl_chr_fbx_road mode 1, rebuilds
	/// each enemy's model, animation, place, scale and colour, reloads the field map, then clears
	/// the flag. Otherwise it rereads party models by count or by the btl_model_del_flg mask, at
	/// scale 3, and clears the mask.
	/// </summary>
	public void btl_fbx_tex_reset(GameLib app)
	{
		int		 spare;
		
		if(GSYS.btl_release_tex_flg) {
			System.GC.Collect();
			System.GC.WaitForPendingFinalizers();
			System.GC.Collect();

			btl_chr_fbx_road(app, 1);
			for(spare=0; spare<app.btl_ply_max; spare++) {
				// btl_chr_alpha_now is passed back so half-transparent characters return as they
				// were.
				g3d_col_set_chr(app, spare, app.btl_chr_col[spare,0],app.btl_chr_col[spare,1],app.btl_chr_col[spare,2],app.btl_chr_alpha_now[spare], 0);
			}
			for(spare=app.btl_ply_max; spare<app.btl_chr_max; spare++) {
				btl_emy_model_set(app, spare, app.btl_chr_area[spare], app.monster_dat_tbl[spare-app.btl_ply_max][21]);
				// Bit 16384 in monster column 21 starts the damage clip (entry 2) at time 0, sets
				// stand (entry 0) as its end clip, and records type 2.
				if((app.monster_dat_tbl[spare-app.btl_ply_max][21] & 16384) != 0)
				{
					btl_obj_animation_req(9 + spare-app.btl_ply_max, emy_anime_name_tbl[2], 0.0f, 0);
					obj_ani_end_set(app, 9 + spare-app.btl_ply_max, emy_anime_name_tbl[0]);
					cobj_ani_type[9 + spare-app.btl_ply_max] = 2;
				}
				M_postTranslate2(9 + spare-app.btl_ply_max, emy_pos_get(app, spare, app.btl_chr_area[spare]-5, 0), 
						emy_pos_get(app, spare, app.btl_chr_area[spare]-5, 1), 
						emy_pos_get(app, spare, app.btl_chr_area[spare]-5, 2)+app.btl_chr_pos_ofsz[spare] );

				// A nonzero btl_chr_vector mirrors the enemy by negating the x scale.
				if(app.btl_chr_vector[spare] == 0)
					M_postScale(9 + spare-app.btl_ply_max, 
						app.btl_chr_scale[spare,0], 
						app.btl_chr_scale[spare,1], 
						app.btl_chr_scale[spare,2]);	
				else
					M_postScale(9 + spare-app.btl_ply_max, 
						app.btl_chr_scale[spare,0]*-1, 
						app.btl_chr_scale[spare,1], 
						app.btl_chr_scale[spare,2]);	
				g3d_col_set_chr(app, spare, app.btl_chr_col[spare,0],app.btl_chr_col[spare,1],app.btl_chr_col[spare,2],app.btl_chr_alpha_now[spare], 0);
			}
			btl_map_png_set(app, app.keep_btl_field);
			btl_alpha_pos_rreset(app);
			GSYS.btl_release_tex_flg = false;
		}
		else {
			if(app.btl_model_load_flg == 0) {
				for(spare=0; spare<app.sys_save[43]; spare++) {
					GSYS.fbx_data_read(spare, "cha/cha");
				}
			}
			else {
				for(spare=0; spare<4; spare++) {
					if((app.btl_model_del_flg & (1<<spare))!=0) {
						GSYS.fbx_data_read(spare, "cha/cha");
						M_postScale(spare, 3,3,3);
					}
				}
				app.btl_model_del_flg = 0;
			}
		}
	}
//=============================================================================================
//	味方フィールド戦闘モデル・テクスチャ読み込み処理
//	"btl_chr_fbx_road( TOP)"		2013.06.10
//=============================================================================================
	private void btl_chr_fbx_road(GameLib app, int mode)
	{
		short		mdl_no;
		int			spare;

		for(int i=0; i<6; i++)
		{
			if(app.scr_hensu[269 + i]!= -1)
			{
				mdl_no = app.scr_hensu[269 + i];
				spare = mdl_no;
				if(app.btl_retry_flg == 0)
				{
					if(mode == 0)
					{
						GSYS.fbx_data_read(spare, "cha/cha");
					}
				}
				else if(GSYS.cobj_data_obj[spare]!=null)
				{
					GSYS.cobj_data_obj[spare].transform.rotation = new Quaternion(0,0,0,0);
				}

				if(mode == 0)
				{
					if(i < 4) {
						// Slots 0 to 3 are offset by pos times -0.21; slots 4 and 5 stay at 0;
						// scale is 1.5 on each axis.
						btl_chr_pos_reset(app, i, 0, app.btl_chr_pos[i]*-0.21f, 1.5f, 1.5f, 1.5f);				// 基本的な座表系を再設定 2018.08.07
					}
					else {
						btl_chr_pos_reset(app, i, 0, 0, 1.5f, 1.5f, 1.5f);				// 基本的な座表系を再設定 2018.08.07
					}

					g3d_col_set_chr(app, i, 1,1,1,1, 6);

					if(i >= 4)	// 非表示設定
					{
						if(GSYS.cobj_data_obj[spare]!=null)
						{
							g3d_del_req(GSYS.cobj_data_obj[spare]);
						}
					}
					else		// 表示設定有効
					{
						// プレイヤーの場合 半透明・座標設定有効
						app.btl_chr_alpha_now[i] = 1;
						if(app.btl_retry_flg != 0)
						{
							btl_animation_req(spare, motion_chg_chk(app, i, 0), 0.0f, 3); 			// 立ちアニメ起動
							// On retry the clip number is stored in cobj_ani_type so a later mode
							// 1 call replays it, and flag entry 8 is cleared.
							cobj_ani_type[spare] = (byte)motion_chg_chk(app, i, 0);
							if(GSYS.cobj_data_obj[spare] != null)
							{
								app.btl_ply_animation_ply_flg[spare, motion_chg_chk(app, i, 0)] = true;
								app.btl_ply_animation_ply_flg[spare, 8] = false;
							}
						}
						else
						{
							btl_animation_req(spare, motion_chg_chk(app, i, 0), 0.0f, 3); 			// 立ちアニメ起動
						}
					}
				}
				else
				{
					g3d_col_set_chr(app, i, app.btl_chr_col[i,0], app.btl_chr_col[i,1], app.btl_chr_col[i,2], app.btl_chr_alpha_now[i], 2);
					btl_animation_req(spare, cobj_ani_type[spare], 0.0f, 3);
				}
			}
		}
	}

//=============================================================================================
//	味方フィールド戦闘モデル・テクスチャ読み込み処理2 動的生成　2024.12.04
//	"btl_chr_fbx_road_idx( int mdl_no, int loop)"		2020.01.20
//=============================================================================================
	private void btl_chr_fbx_road_idx(GameLib app, int mode, int idx, int read_mode)
	{
		int i,spare,loop;

		i=idx;
		if(app.scr_hensu[269 + i]!= -1) {
				short mdl_no = app.scr_hensu[269 + i];
				spare=loop=mdl_no;

			if(app.btl_retry_flg == 0) {
				if(read_mode != 1) {
					if(mode == 0) {
						GSYS.fbx_data_read(spare, "cha/cha");
					}
				}
				
				// The texture path joins the model and job suffix; model 2 with job entry 5 gives
				// "cha/cha02p2p" followed by the rank, loaded into 100 + model.
				makeTexture_png_sub( spare,  100+spare, "cha/cha0"+spare+job_tex_tbl[app.scr_hensu[3394 + mdl_no]] + get_job_rank(app, loop, app.scr_hensu[3394 + mdl_no]), 0,1, 0);
			}
			else	{
				btl_animation_req(spare, motion_chg_chk(app, i, 0), 0.0f, 3); 			// 立ちアニメ起動
				if(GSYS.cobj_data_obj[spare]!=null) {
					GSYS.cobj_data_obj[spare].transform.rotation = new Quaternion(0,0,0,0);
				}
			}
			if((read_mode != 0)&&(mode==0)) {
				if(i<4) {
					btl_chr_pos_reset(app, i, 0, app.btl_chr_pos[i]*-0.21f, 1.5f, 1.5f, 1.5f);				// 基本的な座表系を再設定 2018.08.07
				}
				else {
					btl_chr_pos_reset(app, i, 0, 0, 1.5f, 1.5f, 1.5f);				// 基本的な座表系を再設定 2018.08.07
				}

				g3d_col_set_chr(app, i, 1,1,1,1, 6);		// テキスチャ・シェーダー再設定

				if(i >= 4) {	// 非表示設定
					if(GSYS.cobj_data_obj[spare]!=null) {
						g3d_del_req(GSYS.cobj_data_obj[spare]);
					}
				}
				else {		// 表示設定有効
					// プレイヤーの場合 半透明・座標設定有効
					app.btl_chr_alpha_now[i] = 1;
					if(app.btl_retry_flg != 0) {
						cobj_ani_type[spare] = (byte)motion_chg_chk(app, i, 0);
						if(GSYS.cobj_data_obj[spare] != null) {
							app.btl_ply_animation_ply_flg[spare, motion_chg_chk(app, i, 0)] = true;
							app.btl_ply_animation_ply_flg[spare, 8] = false;
						}
					} else {
						btl_animation_req(spare, motion_chg_chk(app, i, 0), 0.0f, 3); 			// 立ちアニメ起動
					}
					// 影無し設定
					if(GSYS.cobj_data_obj[spare] != null) {
						// Every child renderer has shadow casting and receiving turned off.
						Renderer[] com = GSYS.cobj_data_obj[spare].GetComponentsInChildren<Renderer>();
						int loop2 = com.Length;
						for(int j=0; j<loop2; j++) {
							com[j].castShadows = false;
							com[j].receiveShadows = false;
						}
					}
				}
			}
		}
		GSYS.res_unload_req_flg = 1;
	}

//=============================================================================================
//	モンスター追加戦闘モデル・テクスチャ
//	"btl_mon_fbx_road( TOP)"		2020.11.08
//=============================================================================================
	private void btl_mon_fbx_road(GameLib app, int img_no, int col, int no, int pos)
	{
		int fast = 0;
		if((pos == -1) || (GSYS.btl_release_tex_flg2)) {
			fast = 1;
		}
		
		if(img_no<26) {
			if(pos != -1) {
				GSYS.fbx_data_read(9+no, "mon/mon_"+string.Format("{0:D2}", btl_mon_model_type[img_no]));	// 3D小型モデル1
			}
			if(img_no == 99) {
				makeTexture_png_sub( 9+no,  108+no, "mon/mon"+string.Format("{0:D2}", (img_no-1))+"p"+col, 0,1, fast);					// 月の顔用
			}
			else {
				makeTexture_png_sub( 9+no,  108+no, "mon/mon"+string.Format("{0:D2}", img_no)+"p"+col, 0,1, fast);
			}
		}
		else {
			if(pos != -1) {
				GSYS.fbx_data_read(9+no, "mon/mon_"+string.Format("{0:D2}", btl_mon_model_type[img_no]));	// 3D小型モデル1
				makeTexture_png_sub( 9+no,  108+no, "mon/mon"+string.Format("{0:D2}", img_no)+"p"+col, 0,1, fast);
			}
		}

		if(pos >= 0) {
			// The animation starts at a random offset of 0 to 29 from srnd, and the clip type is
			// reset to 0.
			M_animate2_sub(9+no, srnd(app)%30, true);
			cobj_ani_type[9+no] = 0;

			M_postTranslate2(9+no, emy_pos_get(app, no+app.btl_ply_max, pos, 0), 
									emy_pos_get(app, no+app.btl_ply_max, pos, 1), 
									emy_pos_get(app, no+app.btl_ply_max, pos, 2));
			// Rotation comes from columns 3 to 5 of emy_pos_get and scale from btl_chr_scale for
			// that character.
			M_postRotate2(9+no, emy_pos_get(app, no+app.btl_ply_max, pos, 3), emy_pos_get(app, no+app.btl_ply_max, pos, 4), emy_pos_get(app, no+app.btl_ply_max, pos, 5));
			M_postScale(9+no, app.btl_chr_scale[no+app.btl_ply_max,0], 
									app.btl_chr_scale[no+app.btl_ply_max,1], 
										app.btl_chr_scale[no+app.btl_ply_max,2]);
			// 影無し設定
			if(GSYS.cobj_data_obj[9+no] != null) {
				Renderer[] com = GSYS.cobj_data_obj[9+no].GetComponentsInChildren<Renderer>();
				int loop2 = com.Length;
				for(int i=0; i<loop2; i++) {
					com[i].castShadows = false;
					com[i].receiveShadows = false;
				}
			}
		}
	}

	private void obj_size_set(GameLib app)
	{
	}

//=============================================================================================
//	敵可変アニメーション番号取得
//	"btl_emy_ani_idx_chk( TOP)"		2013.06.10
//=============================================================================================
	private int btl_emy_ani_idx_chk(GameLib app, int eidx, int eani_idx )
	{
		int ret = eani_idx;
		return		ret;
	}

//=============================================================================================
//	敵アニメーション再生制御
//	"btl_emy_ani_ctrl( TOP)"		2013.07.05
//=============================================================================================
	private void btl_emy_ani_ctrl(GameLib app,int emy_idx, int type)
	{
		if(GSYS.cobj_data_obj[9 + emy_idx] != null)
		{
			// The Animation component is fetched by its type name and indexed by clip name to get
			// that clip's state.
			AnimationState anim = (GSYS.cobj_data_obj[9 + emy_idx].GetComponent("Animation") as Animation)[emy_anime_name_tbl[btl_emy_ani_idx_chk(app, emy_idx+app.btl_ply_max, 0)]];

			if(cobj_ani_type[9 + emy_idx] == btl_emy_ani_idx_chk(app, emy_idx+app.btl_ply_max, 0) && anim.time >= anim.length && ((app.monster_dat_tbl[emy_idx][21] & 256) == 0)) {		// 待機アニメーション
				if((app.scr_hensu[317] != 999)
					&&(app.scr_hensu[317] != 999)
					&&(app.scr_hensu[317] != 999)) {
					anim.time = 0.0f;
				}
			}
			else if((app.monster_dat_tbl[emy_idx][21] & 256) != 0)	{
				anim = (GSYS.cobj_data_obj[9 + emy_idx].GetComponent("Animation") as Animation)[emy_anime_name_tbl[btl_emy_ani_idx_chk(app, emy_idx+app.btl_ply_max, 2)]];
				if(cobj_ani_type[9 + emy_idx] == btl_emy_ani_idx_chk(app, emy_idx+app.btl_ply_max, 2) &&
					anim.time >= anim.length)																					// ダメージアニメーション
				{ 
					anim.time = 0.0f;	

					if((GSYS.cobj_data_obj[9 + emy_idx].GetComponent("Animation") as Animation).IsPlaying(emy_anime_name_tbl[btl_emy_ani_idx_chk(app, emy_idx+app.btl_ply_max, 3)]) == false) {
						if(srnd(app)%100 < 15)	{
							btl_emy_animation_req(emy_idx, btl_emy_ani_idx_chk(app, emy_idx+app.btl_ply_max, 3), 0.1f, 1);
						}
					}
				}
			}			
		}
	}

	/// <summary>
	/// Sends the first four objects to g3d_del_req where they exist.
	/// </summary>
	void btl_chr_obj_layer_reset()
	{
		for(int i=0; i<4; i++) {
			if(GSYS.cobj_data_obj[i] != null) {
				g3d_del_req(GSYS.cobj_data_obj[i]);
			}
		}
	}
//=======================================================================================
//	アニメーション時間
//=======================================================================================
	private float obj_ani_time_get(int obj_idx, string ani_name)
	{
		if(GSYS.cobj_data_obj[obj_idx] != null) {
		}
		return		0;
	}
//=============================================================================================
//	PC・NPCアニメーション再生制御
//	"btl_chr_ani_ctrl( TOP)"		2013.08.08
//=============================================================================================
	private void btl_chr_ani_ctrl(GameLib app, int cha, int mode)
	{
		if(GSYS.cobj_data_obj[cha] != null)
		{
			int chr_idx = btl_narabi_idx_get(app, cha);	//2019.11.25

			AnimationState	anim = (GSYS.cobj_data_obj[cha].GetComponent("Animation") as Animation)[c_ani_name[mode*2]];
			if(cobj_ani_type[cha] == motion_chg_chk(app, chr_idx, 0) &&
				anim.time >= anim.length)																							// 待機アニメーション
			{
				anim.time = 0.0f;
				
				if((GSYS.cobj_data_obj[cha].GetComponent("Animation") as Animation).IsPlaying(c_ani_name[mode*2+1])==false) {
					// A finished idle clip is rewound, and with a 15 in 100 chance the second
					// motion starts, but only while learning_msg_wait is 0.
					if(srnd(app)%100 < 15 && app.learning_msg_wait == 0){
						btl_animation_req(cha, motion_chg_chk(app, chr_idx, 1), 0.0f, 0);			// 群衆用アニメーション起動				
					}
				}
			}
		}
	}

	/// <summary>
	/// Auto battle doubles the divisor, halving each threshold: a table value of 0.6 becomes 0.3.
	/// Each hit flag latches through its check flag, so it is set once until something clears the
	/// check.
	/// </summary>
	private void btl_atk_snd_flg_set(GameLib app, int idx)
	{
		float spare = 1;
		float size;
		int obj_idx;
		if(app.btl_auto_flg == true)
			spare = 2;

		obj_idx = app.scr_hensu[269+idx];
		
		// size comes from obj_ani_time_get, which returns 0, so a threshold passes only when the
		// table value is at or below 0.
		size = obj_ani_time_get(obj_idx, anime_name_tbl[10]);
		// A value of -1 in column 1 turns off the second hit flag for that object.
		if(btl_atk_snd_req_tbl[obj_idx,1] != -1 && 
				app.atk_hit_draw_flg_chk2 == false && 
				size >= btl_atk_snd_req_tbl[obj_idx,1]/spare)
		{
			app.atk_hit_draw_flg_chk2 = app.atk_hit_draw_flg2 = true;
		}
		
		if(!app.atk_hit_draw_flg_chk && size >= btl_atk_snd_req_tbl[obj_idx,0]/spare)
		{
			app.atk_hit_draw_flg_chk = app.atk_hit_draw_flg = true;
		}
	}

	/// <summary>
	/// Fourteen texture-name suffixes indexed by the job value read in btl_chr_fbx_road_idx.
	/// </summary>
	private string[] job_tex_tbl = new string[]	{
       "p0","p1","p1","p1","p2","p2p","p3","p4p","p5",									// 01～09 光者の血族
		"p3p","p4p","p5p","p6p","p7p"													// 0A～0E 闇者の一族
	};

	/// <summary>
	/// Model number per monster image number, printed in two digits for the "mon/mon_" file; it
	/// holds 59 entries, so img_no must be below 59.
	/// </summary>
	private sbyte []	btl_mon_model_type = new sbyte []{  
		1, 1, 1, 2, 1, 2, 6, 5, 1, 3, 4, 3, 						// 01-0C 体色1
		7, 													// 0D:フォルカロル
		2, 3, 5, 1, 5, 1, 									// 0E-13:パスキーレ、ケルビン司祭、モレッカ、ヨガ、ズバリビー、ガラン
		7, 1, 1, 1, 1, 15, 1, 3,							// 14-1B:オゾマ、フウメイ、チイフ、シシツ、アポロノア、ラグリマ、ゴリエ、ビー2
		2, 2, 8, 0, 2, 8, 8, 10, 9, 2, 1, 1,				// 1C-27:子守フィオナ、フラ、ヒア、モンスター子ワミル、カニカニ、ヴィオレッタ、ホム、エイシャ、ヒマリ、ツバキ、フェリシア、オルガ
		0, 9, 3, 7, 7, 8, 4, 0, 1, 2,						// 28-31:オルガ、コスモクイック、リコリエラ、ウィンローズ、リューナ、オアポス、アラート、ヴィラーテ、カットロザ、キャサリーナ。
		2, 1, 1, 1, 1, 1, 1, 1, 1, 1						// 32-3B:ナナリス、タちゃん、メイゼル,アンジェリカ、タガタメ,コロコロフォー、ダムダム、ピアノ、西行
	};

	private string[] anime_name_tbl = new string[]{
		"stand","damage","ready_front","attack_front","ready_back","attack_back", "atk_mgn",
		"radius_mgn_tgh", "blow_away", "run_bk", "falldown_front", "attack", "attack_end"	};

	/// <summary>
	/// Entries 0, 2 and 3 (stand, damage, escape) are the ones btl_emy_ani_ctrl picks by index.
	/// </summary>
	private string[] emy_anime_name_tbl = new string[]{
		"stand","attack","damage","escape","sleep","sleep_remain","sleep_end","death","charge"	};


	/// <summary>
	/// Read in pairs by btl_chr_ani_ctrl: mode*2 is the looping clip, and mode*2+1 is the clip
	/// whose playing state is checked.
	/// </summary>
	private string[] c_ani_name = { "up","up_stop","down","down_stop" };
	/// <summary>
	/// Per object, column 0 is the first hit threshold and column 1 the second; both are compared
	/// with the animation time divided by 1, or by 2 in auto battle.
	/// </summary>
	private float[,] btl_atk_snd_req_tbl;
}
