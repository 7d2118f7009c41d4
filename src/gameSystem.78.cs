/*
 * Drives each frame's battle sprite animation and queued 2D effects by moving texture offsets on
 * Unity materials. btl_ply_tex_chk picks the highest-layer active animation for each player slot,
 * steps through its (pattern, hold) pairs in btl_anime_ptn_tbl and passes each pattern to
 * chr_mat_tex_ofs_set. btl_emy_tex_chk cycles enemy slots through a four-frame strip. draw_2d_req
 * fills a ten-slot effect queue that draw_2d_req_init must clear first, and draw_2d_req_draw fires
 * each entry once its delay runs out. semi_auto_msg_get builds the label for a character's preset
 * battle command.
 */
using UnityEngine;

public partial class gameSystem {
	// priority of each anime_name_tbl entry; the highest one playing is shown
	private short[] anime_layer_tbl = { 0, 2, 1, 2, 1, 2, 2, 2, 3, 1, 3, 2, 2 };
	// 2D shows by number - 5100 (the lottery's draw: rarity, + 2 unless kakin_gatya_flg is 1):
	// (effect, frames before it) pairs ending at -1
	private int[][] anime_link_tbl = { new int[] { 0, 30, -1 }, new int[] { 0, 30, -1 }, new int[] { 0, 30, -1 }, new int[] { 0, 30, -1 }, new int[] { 0, 30, -1 }, new int[] { 0, 30, -1 } };

	private void btl_ply_tex_chk(GameLib app) {
		int i, j, max;
		int bit;
		int idx;
		
		for(i=0;i<app.btl_ply_max;i++) {
			bit = -1;
			// Falls back to pattern 0 when no animation flag is set for this character.
			app.btl_chr_ptn_chg[i] = 0;
			
			// The character index read here is also the flag row; chr_mat_tex_ofs_set reads the
			// same entry to find the scene object.
			idx = app.scr_hensu[269+i];
			
			// bit starts at -1, so any playing animation wins, even on layer 0; with <= a later
			// index wins ties. Example: flags on at 1 and 3, both layer 2, selects 3.
			for(j=0;j<KEY_DIR_10;j++) {
				if(	app.btl_ply_animation_ply_flg[idx, j] == true &&
					bit <= anime_layer_tbl[j]) {
					bit = anime_layer_tbl[j];
					app.btl_chr_ptn_chg[i] = (short)j;
				}
			}
			
			if(app.btl_chr_now_ptn[i] != app.btl_chr_ptn_chg[i]) {
				// On a switch, the old animation's flag is cleared only if its row ends in 102
				// (one-shot), so a cut-off one-shot does not come back later; looping rows stay
				// flagged.
				if(app.btl_chr_now_ptn[i] != -1) {
					max = btl_anime_ptn_tbl[(int)app.btl_chr_now_ptn[i]].Length;
						
					if(btl_anime_ptn_tbl[(int)app.btl_chr_now_ptn[i]][max-1] == 102) {
						app.btl_ply_animation_ply_flg[idx, (int)app.btl_chr_now_ptn[i]] = false;
					}
				}
					
				app.btl_chr_now_ptn[i] = app.btl_chr_ptn_chg[i];
				
				// Restart timing so the new animation plays from its first pair.
				app.btl_chr_ptn_chg_time[i] = 0;
				app.btl_chr_ptn_chg_idx[i] = 0;
			}
			
			// If nothing was flagged, the default pattern 0 is not played and the texture is left
			// unchanged.
			if(app.btl_ply_animation_ply_flg[idx, (int)app.btl_chr_now_ptn[i]] == true) {
				// Rows hold (pattern, hold) pairs at idx*2 and idx*2+1.
				int ptn = btl_anime_ptn_tbl[(int)app.btl_chr_now_ptn[i]][app.btl_chr_ptn_chg_idx[i]*2];
				
				chr_mat_tex_ofs_set(app, i, ptn);
				
				app.btl_chr_ptn_chg_time[i]++;
				
				// The step advances only once the timer exceeds the hold, so a hold of 3 shows the
				// pattern for 4 calls.
				if(app.btl_chr_ptn_chg_time[i] > btl_anime_ptn_tbl[(int)app.btl_chr_now_ptn[i]][app.btl_chr_ptn_chg_idx[i]*2+1]) {
					app.btl_chr_ptn_chg_time[i] = 0;
					app.btl_chr_ptn_chg_idx[i]++;
					
					// End markers: 100 loops to the first pair, 101 steps back to hold the last
					// pair, 102 clears the flag and rewinds, ending a one-shot.
					if(btl_anime_ptn_tbl[(int)app.btl_chr_now_ptn[i]][app.btl_chr_ptn_chg_idx[i]*2] == 100) {
						app.btl_chr_ptn_chg_idx[i] = 0;
					}else if(btl_anime_ptn_tbl[(int)app.btl_chr_now_ptn[i]][app.btl_chr_ptn_chg_idx[i]*2] == 101) {
						app.btl_chr_ptn_chg_idx[i]--;
					}else if(btl_anime_ptn_tbl[(int)app.btl_chr_now_ptn[i]][app.btl_chr_ptn_chg_idx[i]*2] == 102) {
						app.btl_ply_animation_ply_flg[idx, (int)app.btl_chr_now_ptn[i]] = false;
						app.btl_chr_ptn_chg_idx[i] = 0;
					}
				}
			}
		}
	}
	/// <summary>
	/// Enemy slots follow the player slots in the btl_chr_ptn_* arrays; enemy slot i uses scene
	/// object 9 + (i - btl_ply_max).
	/// </summary>
	private void btl_emy_tex_chk(GameLib app) {
		for(int i=app.btl_ply_max;i<app.btl_chr_max;i++) {
			if(GSYS.cobj_data_obj[9+(i-app.btl_ply_max)] != null) {
				Renderer[] rend = GSYS.cobj_data_obj[9+(i-app.btl_ply_max)].GetComponentsInChildren<Renderer>();
				
				for(int n=0, m=rend.Length;n<m;n++) {
					for(int k=0;k<rend[n].materials.Length;k++) {
						// Only the material named after the model type is shown; every other
						// material gets scale (0,0), which stretches one texel over it.
						if("mon_"+btl_mon_model_type[(int)app.btl_chr_img_no[i]]+" (Instance)" == rend[n].materials[k].name) {
							// Four frames across the strip: step 2 gives x offset 0.5, the third
							// quarter.
							rend[n].materials[k].mainTextureOffset = new Vector2((app.btl_chr_ptn_chg_idx[i] % 4) * 0.25f, 0);
							
							rend[n].materials[k].mainTextureScale = new Vector2(1, 1);
						}else{
							rend[n].materials[k].mainTextureOffset = new Vector2(0, 0);
							
							rend[n].materials[k].mainTextureScale = new Vector2(0, 0);
						}
					}
				}
				
				app.btl_chr_ptn_chg_time[i]++;
				
				// Advances one frame every KEY_DIR_1+1 calls and wraps after frame 3.
				if(app.btl_chr_ptn_chg_time[i] > KEY_DIR_1) {
					app.btl_chr_ptn_chg_time[i] = 0;
					app.btl_chr_ptn_chg_idx[i]++;
					
					if(app.btl_chr_ptn_chg_idx[i] >= 4) {
						app.btl_chr_ptn_chg_idx[i] = 0;
					}
				}
			}
		}
	}
	/// <summary>
	/// Patterns index an 8-column sheet whose rows step down by 0.25: ptn 10 gives offset (0.25,
	/// -0.25).
	/// </summary>
	private void chr_mat_tex_ofs_set(GameLib app, int idx, int ptn) {
		int i = app.scr_hensu[269+idx];
	
		// now_ani_ptn_idx caches the last pattern, so materials are rewritten only on a change;
		// the cache is updated even when the object is absent.
		if(app.now_ani_ptn_idx[idx] != ptn) {
			if(GSYS.cobj_data_obj[i]) {
				Renderer[] rend = (GSYS.cobj_data_obj[i]).GetComponentsInChildren<Renderer>();
				
				for(int n=0, m=rend.Length;n<m;n++) {
					for(int k=0;k<rend[n].materials.Length;k++) {
						if("cha_surf (Instance)" == rend[n].materials[k].name) {
							rend[n].materials[k].mainTextureOffset = new Vector2((ptn % 8) * 0.125f, (ptn / 8) * (-0.25f));
							
							rend[n].materials[k].mainTextureScale = new Vector2(1, 1);
						}else{
							rend[n].materials[k].mainTextureOffset = new Vector2(0, 0);
							
							rend[n].materials[k].mainTextureScale = new Vector2(0, 0);
						}
					}
				}
			}
			
			app.now_ani_ptn_idx[idx] = (sbyte)ptn;
		}
	}
	/// <summary>
	/// Same sheet mapping as chr_mat_tex_ofs_set, but takes an object index directly and has no
	/// cache, so it rewrites the materials on every call.
	/// </summary>
	private void obj_mat_tex_ofs_set(GameLib app, int obj_idx, int ptn) {
		if(GSYS.cobj_data_obj[obj_idx]) {
			Renderer[] rend = (GSYS.cobj_data_obj[obj_idx]).GetComponentsInChildren<Renderer>();
			
			for(int n=0, m=rend.Length;n<m;n++) {
				for(int k=0;k<rend[n].materials.Length;k++) {
					if("cha_surf (Instance)" == rend[n].materials[k].name) {
						rend[n].materials[k].mainTextureOffset = new Vector2((ptn % 8) * 0.125f, (ptn / 8) * (-0.25f));
						
						rend[n].materials[k].mainTextureScale = new Vector2(1, 1);
					}else{
						rend[n].materials[k].mainTextureOffset = new Vector2(0, 0);
						
						rend[n].materials[k].mainTextureScale = new Vector2(0, 0);
					}
				}
			}
		}
	}
	private void draw_2d_req(GameLib app, int efe_no, int x, int y) {
		int i, f;
		
		// Numbers from 5100 expand through anime_link_tbl: 5102 queues effect 0 with a 30-call
		// delay.
		if(efe_no >= 5100) {
			efe_no -= 5100;
			
			for(i=0;anime_link_tbl[efe_no][i*2] != -1;i++) {
				f = anime_link_tbl[efe_no][i*2];
				
				// Negative effect numbers in a link row are queued as their absolute value.
				if(f < 0) {
					f *= -1;
				}
				
				// Each linked effect takes the first free slot; when all ten are busy it is
				// dropped without notice.
				for(int j=0;j<10;j++) {
					if(app.draw_2d_req_efe_tbl[j][0] == -1) {
						app.draw_2d_req_efe_tbl[j][0] = f;
						app.draw_2d_req_efe_tbl[j][1] = x;
						app.draw_2d_req_efe_tbl[j][2] = y;
						app.draw_2d_req_efe_tbl[j][3] = anime_link_tbl[efe_no][1+i*2];
						
						// req_efe_idx counts only effects queued through link rows.
						req_efe_idx++;
						
						break;
					}
				}
			}
			
			return;
		}
	
		// Plain requests get delay 0 and fire on the next draw.
		for(i=0;i<10;i++) {
			if(app.draw_2d_req_efe_tbl[i][0] == -1) {
				app.draw_2d_req_efe_tbl[i][0] = efe_no;
				app.draw_2d_req_efe_tbl[i][1] = x;
				app.draw_2d_req_efe_tbl[i][2] = y;
				app.draw_2d_req_efe_tbl[i][3] = 0;
				
				break;
			}
		}
	}
	/// <summary>
	/// Column 0 set to -1 marks a free slot; draw_2d_req needs this before its first use.
	/// </summary>
	private void draw_2d_req_init(GameLib app) {
		for(int i=0;i<10;i++) {
			app.draw_2d_req_efe_tbl[i][0] = -1;
			app.draw_2d_req_efe_tbl[i][1] = -1;
			app.draw_2d_req_efe_tbl[i][2] = -1;
			app.draw_2d_req_efe_tbl[i][3] = 0;
		}
		
		req_efe_idx = 0;
		req_efe_idx2 = 0;
	}
	private void draw_2d_req_draw(GameLib app) {
		draw_2d_req_draw_sub(app, 2);
	}
	private void draw_2d_req_draw_sub(GameLib app, int layer) {
		int i;
		
		// cam_layer is swapped only around the efe_particle_set calls and is put back afterwards.
		int temp = cam_layer;
		
		cam_layer = layer;
		
		for(i=0;i<10;i++) {
			if(app.draw_2d_req_efe_tbl[i][0] != -1) {
				// The delay counts down one step per call, so a delay of 30 fires on the 31st
				// call; firing also frees the slot.
				if(app.draw_2d_req_efe_tbl[i][3] == 0) {
					efe_particle_set(app.draw_2d_req_efe_tbl[i][0], app.draw_2d_req_efe_tbl[i][1], app.draw_2d_req_efe_tbl[i][2], 0, 0, 1, 1, 0, new Vector3(0, 0, 0), new Vector3(0, 0, 0), "2D");
					app.draw_2d_req_efe_tbl[i][0] = -1;
				}else{
					app.draw_2d_req_efe_tbl[i][3]--;
				}
			}
		}
		
		cam_layer = temp;
	}
	private void semi_auto_msg_get(GameLib app, int idx) {
		int i, c;
		int o = app.scr_hensu[269+idx];
		
		app.semi_auto_msg = string.Empty;
	
		// The command code is at scr_hensu[984+o] and its argument at 992+o; codes other than 0,
		// 1, 2, 4 and 5 leave the message empty.
		if(app.scr_hensu[984+o] == 0) {
			if(japan) {
				app.semi_auto_msg += "通常攻撃";
			}else app.semi_auto_msg += "Attack";
			
		}else if(app.scr_hensu[984+o] == 2) {
			if(japan) {
				app.semi_auto_msg += "防御";
			}else app.semi_auto_msg += "Guard";
			
		}else if(app.scr_hensu[984+o] == 5) {
			if(japan) {
				app.semi_auto_msg += "逃走";
			}else app.semi_auto_msg += "Flee";
		
		}else if(app.scr_hensu[984+o] == 4) {
			// Rebuilds have_item_list with held items among ids 0-99 that have bit 128 set; if the
			// chosen item is not among them, the generic label is used.
			app.have_item_list_max = 0;
			
			for(i=0;i<100;i++) {
				if(item_get(app, i) > 0) {
					if((item_dat_tbl[i][0] & 128) != 0) {	//使用可能
						app.have_item_list[app.have_item_list_max++] = (short)i;
					}
				}
			}
			
			i = have_item_list_idx_get(app, app.scr_hensu[992+o]);
			
			if(i != -1) {
				if(japan) {
					app.semi_auto_msg += item_nam_tbl[(int)app.scr_hensu[992+o]];
				}else app.semi_auto_msg += e_item_nam_tbl[(int)app.scr_hensu[992+o]];
			}else{
				if(japan) {
					app.semi_auto_msg += "アイテム";
				}else app.semi_auto_msg += "Item";
			}
			
		}else if(app.scr_hensu[984+o] == 1) {
			bool not_ok = false;
			int oo = -1;
			
			// For ids below 453, use_skill_list_set refills have_item_list with skills before the
			// lookup.
			if(app.scr_hensu[992+o] < 453) {
				use_skill_list_set(app, oo, o, KEY_DIR_4);
				i = have_item_list_idx_get(app, app.scr_hensu[992+o]);
				
				if(i != -1) {
					// The skill is marked unusable if its column 8 is KEY_DIR_8 and living plus
					// excluded players add up to btl_ply_max, if it is 117 while btl_esc_flg is
					// false, or if skill_use_chk does not return 0.
					if(skill_data_tbl[(int)app.have_item_list[i]][8] == KEY_DIR_8 && living_chr_get(app, 0)+jyogai_chk(app, 0) == app.btl_ply_max) {
						not_ok = true;
					}else{
						if(skill_data_tbl[(int)app.have_item_list[i]][8] == 117 && app.btl_esc_flg == false) {
							not_ok = true;
						}else{
							c = get_btl_chr_sp_write(app, idx);
							// btl_com_dat is set before the check, so it changes even when the
							// skill turns out to be unusable.
							app.btl_com_dat = btl_com_dat_get(app, app.have_item_list[i]);
							
							if(japan) {
								if(skill_use_chk(app, o, app.have_item_list[i], c, 1) == 0) {
									app.semi_auto_msg += skill_name_tbl[(int)app.scr_hensu[992+o]];
								}else not_ok = true;
							}else{
								if(skill_use_chk(app, o, app.have_item_list[i], c, 1) == 0) {
									app.semi_auto_msg += e_skill_name_tbl[(int)app.scr_hensu[992+o]];
								}else not_ok = true;
							}
						}
					}
				}else not_ok = true;
				
				if(not_ok == true) {
					if(japan) {
						// The fallback label treats ids below 60 as magic and the rest as physical
						// skills.
						if(app.scr_hensu[992+o] < 60) {
							app.semi_auto_msg += "魔法スキル";
						}else app.semi_auto_msg += "物理スキル";
					}else{
						if(app.scr_hensu[992+o] < 60) {
							app.semi_auto_msg += "Magic";
						}else app.semi_auto_msg += "Skill";
					}
				}
				
			}else if(app.scr_hensu[393] == app.scr_hensu[762]) {
				if(japan) {
					app.semi_auto_msg += skill_name_tbl[(int)app.scr_hensu[992+o]];
				}else app.semi_auto_msg += e_skill_name_tbl[(int)app.scr_hensu[992+o]];
				
			}else{
				if(japan) {
					app.semi_auto_msg += "ブレイブアーツ";
				}else app.semi_auto_msg += "Brave Arts";
			}
		}
	}
}
