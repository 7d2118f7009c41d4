/*
 * Draws a choice window, with optional message lines above a list of buttons or party-member
 * portraits, and registers a touch area for each enabled choice; it also runs the per-frame
 * overlay drawing pass. sel_window_draw_sub picks a layout row from sel_btn_pos_tbl by choice
 * count. Button strings "%P" or "%P2" expand into one entry per member, which uses rows 5-9.
 * cock_disp draws sprites, then fills, effects, frame, map name, top messages, history and the
 * twitter_draw layer, in that order.
 */
using System;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;

public partial class gameSystem
{

	// by button count - 1 (sel_window_draw_sub): first button y (or x), width, step. Row 0: also the
	// end dialog's two buttons; row 1: two-button windows (the flee prompt). Rows 5-9: 1-5 party
	// members ("%P"), two to a row
	private short[,]				sel_btn_pos_tbl = {
		{ 100, 564, 70 }, { 100, 564, 70 }, { 100, 564, 70 }, { 100, 564, 70 }, { 100, 564, 70 },
		{ 38, 270, 294 }, { 38, 270, 294 }, { 38, 270, 294 }, { 38, 270, 294 }, { 38, 270, 294 }
	};

	private void sel_window_draw_sub(gameSystem.GameLib app, int x, int y, string[] str_tbl, string[] btn_str_tbl, int[] btn_enable_tbl, int sel_max, int sel, int key_start, int key_add, int cur_use, int ico_mode, int str_ofs=0)
	{
		int i, all_num, item_col_num, ofy;
		
		int item_type = 0;
		int par;
		int cg;
		// Layout row from the choice count: two choices use row 1, so buttons sit at y+100 and
		// y+170 (step 70), each 564 wide.
		int idx = sel_max-1;
		
		string[]	tbl = new string[5];
		
		// "%P2" marks members whose scr_hensu[269+i] is zero as "%P0", which the draw loop greys
		// out; idx += 5 then moves to the party rows.
		if (btn_str_tbl[0] == "%P" || btn_str_tbl[0] == "%P2") {
			
			if (ico_mode == 0 || ico_mode == 4 || ico_mode == 5) {	/* アイコン表示 */
				all_num = player_num_get(app);
			}else {		/* 顔グラ表示 */
				// Face modes drop one choice when this test holds; idx is recomputed before the
				// +5, and the smaller sel_max also shortens the draw loop.
				if (app.scr_hensu[KEY_DIR_6] < KEY_DIR_16) {
					sel_max--;
					idx = sel_max-1;
				}
				all_num = sel_max;
			}
		
		
			for (i = 0; i < all_num; i ++)
			{
				if (btn_str_tbl[0] == "%P2" && app.scr_hensu[269+i] == 0) {
					tbl[i] = "%P0";
				}else {
					tbl[i] = "%P";
				}
			}
			btn_str_tbl = tbl;
			
			
			idx += 5;
		
		}
		
		if (str_tbl != null) {
			
			// Modes 4 and 5 print at size 32 with no window. Other modes draw a 640x304 window and
			// shrink a size-32 font to 30, then restore the size returned by setFont.
			if (ico_mode == 4 || ico_mode == 5) {
				__setColor(app,0xffffff);
				setShadowColor(app,0x000000);
				setFont(0,32);
				
				for (i = 0; i < str_tbl.Length; i++)
				{
					drawString_sub(app,str_tbl[i],320,str_ofs+y+50+i*31,9);
				}
				setFont(0,24);
			}else {
				window_draw(app,x,y,640,152*2,1,0,100);
				__setColor(app,0xffffff);
				
				int org_font_size;
				org_font_size = setFont(0,999);
				if (org_font_size == 32) setFont(0,org_font_size-2);
				
				setShadowColor(app,0x000000);
			
				for (i = 0; i < str_tbl.Length; i++)
				{
					drawString_sub(app,str_tbl[i],320,y+str_ofs+22+i*31,9);
				}
				
				setFont(0,org_font_size);
			}
		}
		
		// Moves every button row down 20 from the window top.
		y += 20;
		
		for (i = 0; i < sel_max; i ++)
		{
			__setColor(app,0xffffff);
			ofy = 2;
			par = 16;
			cg = 100;
			
			
			// The highlight (yellow, bit 0x4000 in par, ofy 3) shows only when sys_save[31] or
			// cur_use is nonzero.
			if (i == sel) {
				if (app.sys_save[31] != 0 || cur_use != 0) {
					ofy = 3;
					par |= 0x4000;
					__setColor(app,0xffff00);
				} 
			}
			
			// Disabled choices draw grey at cg 50 and later get no touch area.
			if (btn_enable_tbl != null && btn_enable_tbl[i] != 0) {
				cg = 50;
				__setColor(app,0x949494);
			}
			
			if (btn_str_tbl[i].IndexOf("%P") >= 0) {
				
				if (ico_mode != 4 && ico_mode != 5) {
					if (btn_str_tbl[i] == "%P0") {
						cg = 50;
						__setColor(app,0x949494);
					}
					
					// For portraits cg becomes an index: 0 normal, 1 dimmed, 2 highlighted, 3
					// highlighted and dimmed.
					if ((par & 0x4000) != 0) {
						ofy = icade_col_par_get();
						if (cg == 100) cg = 2;
						else cg = 3;
					}else {
						ofy = cg;
						if (cg == 100) cg = 0;
						else cg = 1;
					}
				}
				item_type = 1;
				if (ico_mode == 0) {	/* アイコン表示 */
					menu_bup_draw_sub(app,x+sel_btn_pos_tbl[idx,0]+i*sel_btn_pos_tbl[idx,2],y+124,app.scr_hensu[269+i],7,0,cg,0,-1);
				}else if (ico_mode == 2) {	/* 顔グラ表示 */
					draw_ptn_sub2(app, 449, x+sel_btn_pos_tbl[idx,0]+i*sel_btn_pos_tbl[idx,2]+5, y+124, 133, 133, 0, 100, ofy, 0, 0, 0, 0, 0, 0);
				}else if (ico_mode == 3) {	/* 顔グラ表示 */
					draw_ptn_sub2(app, 49+i, x+sel_btn_pos_tbl[idx,0]+i*sel_btn_pos_tbl[idx,2]+5, y+124, 133, 133, 0, 100, ofy, 0, 0, 0, 0, 0, 0);
				}else if (ico_mode == 4 || ico_mode == 5) {	/* 二列表示 */
					// Two per row: i%2 picks the column, i/2 the row, so i=3 lands at x+38+294,
					// y+198+126.
					window_draw(app,x+sel_btn_pos_tbl[idx,0]+(i%2)*sel_btn_pos_tbl[idx,2],y+198+(i/2)*126,sel_btn_pos_tbl[idx,1],110,par,ofy,cg);
					draw_ptn(app,577+app.scr_hensu[269+i],x+sel_btn_pos_tbl[idx,0]+2+36+(i%2)*sel_btn_pos_tbl[idx,2],y+198+2+(i/2)*126);
					
					drawString_sub(app,get_chr_name(app,app.scr_hensu[269+i]),x+sel_btn_pos_tbl[idx,0]+2+66+(i%2)*sel_btn_pos_tbl[idx,2],str_ofs+y+198+6+7+68+(i/2)*126,9);
					item_type = 2;
				}
			}else {
				window_draw(app,x+38,y+sel_btn_pos_tbl[idx,0]+i*sel_btn_pos_tbl[idx,2],sel_btn_pos_tbl[idx,1],52,par,ofy,cg);
				drawString_sub(app,btn_str_tbl[i],x+38+sel_btn_pos_tbl[idx,1]/2,str_ofs+y+sel_btn_pos_tbl[idx,0]+i*sel_btn_pos_tbl[idx,2]+8+4,9);
				item_type = 0;
			}
			
			// Key ids count up from key_start, or down when key_add is nonzero: with key_start 10,
			// i=2 gives 12 or 8. Each hit box has the drawn item's height (52, 90 or 110).
			if (key_start != -1) {
				if (btn_enable_tbl == null || btn_enable_tbl[i] == 0) {
					if (item_type == 0) {	/* 通常メニュー表示 */
						if (key_add == 0) {
							sys_key_req(key_start+i,x+38,y+sel_btn_pos_tbl[idx,0]+i*sel_btn_pos_tbl[idx,2],sel_btn_pos_tbl[idx,1],52,1,2);
						}else {
							sys_key_req(key_start-i,x+38,y+sel_btn_pos_tbl[idx,0]+i*sel_btn_pos_tbl[idx,2],sel_btn_pos_tbl[idx,1],52,1,2);
						}
					}else if (item_type == 1) {	/* アイコン表示 */
						if (key_add == 0) {
							sys_key_req(key_start+i,x+sel_btn_pos_tbl[idx,0]+i*sel_btn_pos_tbl[idx,2],y+124,sel_btn_pos_tbl[idx,1],90,1,2);
						}else {
							sys_key_req(key_start-i,x+sel_btn_pos_tbl[idx,0]+i*sel_btn_pos_tbl[idx,2],y+124,sel_btn_pos_tbl[idx,1],90,1,2);
						}
					}else {
						if (key_add == 0) {
							sys_key_req(key_start+i,x+sel_btn_pos_tbl[idx,0]+(i%2)*sel_btn_pos_tbl[idx,2],y+198+(i/2)*126,sel_btn_pos_tbl[idx,1],110,1,2);
						}else {
							sys_key_req(key_start-i,x+sel_btn_pos_tbl[idx,0]+(i%2)*sel_btn_pos_tbl[idx,2],y+198+(i/2)*126,sel_btn_pos_tbl[idx,1],110,1,2);
						}
					}
				}
			}
		}
	}

	private void cock_disp(gameSystem.GameLib app)
	{
		int save_draw;
		int spr_draw;
		
		if (app.map_rewrite_flg != 0) {
			app.map_rewrite_flg = 0;
		}
		
		// cock_wrt runs with a zeroed mask; old bits that it does not return are put back. With
		// saved 0b0110 and returned 0b0100, 0b0010 is restored alongside any bits cock_wrt set.
		save_draw = app.cptDrw;
		app.cptDrw = 0;
		spr_draw = cock_wrt(app, save_draw);
		app.cptDrw |= save_draw & ~spr_draw;
		
		procSetumeiWinCtrl(app);
		
		// Values 1 and 5 fill black, 3 and 6 fill white; 5 and 6 stop at KEY_DIR_10-screen_ofy
		// instead of the full 960. Any other nonzero value sets black but fills nothing.
		if (app.scr_flg[59] != 0) {
			__setColor(app,0x000000);
			if (app.scr_flg[59] == 1 || app.scr_flg[59] == 5) {
				if (app.scr_flg[59] == 5) {
					_fillRect(0, 0, 640, KEY_DIR_10-screen_ofy);
				}else {
					_fillRect(0, 0, 640, 960);
				}
			}else if (app.scr_flg[59] == 3 || app.scr_flg[59] == 6){
				__setColor(app,0xffffff);
				if (app.scr_flg[59] == 6) {
					_fillRect(0, 0, 640, KEY_DIR_10-screen_ofy);
				}else {
					_fillRect(0, 0, 640, 960);
				}
			}
		}

		if (app.btl_pha == 17) {
			str_canvas_flush();
		}
		
		// Effects draw while either flag is nonzero and its 0x80 bit is clear.
		if ((app.efe_draw_flg != 0 && (app.efe_draw_flg & 0x80)==0) || (app.efe_fade_draw_flg != 0 && (app.efe_fade_draw_flg & 0x80)==0)){
			efe_draw(app);
		}
		
		// Drawing history after messages keeps it on top; the frame is skipped while it shows.
		if (app.gamPha != KEY_DIR_20  && app.rireki_disp_flg == 0) {
			cock_waku_draw(app,0);
		}
		
		map_name_ctrl(app);	/* マップ名表示制御 */

		if (app.top_msg_tbl_cnt > 0) {	/* topに出る連絡メッセージ */
			top_msg_draw(app);
		}
		
		if (app.rireki_disp_flg != 0) {			// 台詞履歴
			rireki_draw(app);
		}
		
		
		if (twitter_req_stat != 0) {
			twitter_draw(app);
		}
		
		
	}

}
