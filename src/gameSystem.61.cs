public partial class gameSystem {
	private int[] drag_key_area_ofy = new int[3];
	private int[] drag_btn_height = new int[3];
	private short[][] dram_roll_list = new short[3][];
	private string[][] dram_roll_str_list = new string[3][];
	private short[][] dram_roll_icon_list = new short[3][];
	private int[] dram_roll_width = new int[3];
	private int[] dram_roll_height = new int[3];
	private sbyte[] dram_roll_move_flg = new sbyte[3];
	// shortcut key of each list row (item_list_ctrl): row n is key 14 + n, so get_sc_key_idx gives n
	private long[] key_def_tbl = { _KEY_DIR_0, _KEY_DIR_1, _KEY_DIR_2, _KEY_DIR_3, _KEY_DIR_4, _KEY_DIR_5 };
	private string[] zukan_kasira_str;
	private string[] e_zukan_kasira_str;
	private string[] title_str_tbl;
	private string[] e_title_str_tbl;

	/// <summary>
	/// Draws a page of list rows starting at entry draw_idx_sta and handles drag scrolling for drag
	/// slot 0. When list_camera_cancel is 0 it clips drawing to the list box and works in
	/// box-relative coordinates, restoring the full clip at the end. The now_sel row is drawn
	/// yellow unless a drag is in progress or stop_sel is -2. Rows past list_max are drawn as empty
	/// frames so the page keeps its shape.
	/// </summary>
	private void item_list_draw( GameLib app, int x, int y, int wh, int ht, int xwh, int wht, short[] list, string[] draw_str_tbl, ref int draw_idx_sta, int draw_dip_max, int list_max, int x_line, int now_sel, int stop_sel, int draw_type, int sys_key_st ){
		int base_x;
		int base_y;
		int wk_x;
		int bak_h;
		int wk;
		// Cleared while dragging, which turns off the selection highlight for the whole pass.
		int chk_flag = 1;
		int ax_ofs = 0;
		// Keeps the caller's visible row count, because draw_dip_max may grow by one line while
		// dragging and the clip box and bottom arrow must not grow with it.
		int key_bak = draw_dip_max;
		int ohd_ofs;
		int i;
		string mstr;
		int r = 0;
		int g = 0;
		int b = 0;
		int r2 = 0;
		int g2 = 0;
		int b2 = 0;
		int h = 0;
		
		wk_x = base_x = x;
		bak_h = base_y = y;
		
		// A nonzero result means a drag is in progress, and x, y and draw_idx_sta may have been
		// shifted by it.
		i = drag_button_draw_ctrl( 0 , ref x , ref y , ref draw_idx_sta );
		if( i != 0 ) {
			// One extra line is drawn while dragging so the partly scrolled-in row shows, but only
			// if entries remain. Example: list_max 10, draw_dip_max 5, x_line 1 gives an extra row
			// only while draw_idx_sta is below 5.
			if( draw_idx_sta < list_max - draw_dip_max ){
				draw_dip_max += x_line;
			}
			
			chk_flag = 0;
		}
		
		// Type 9 widens the clip 16 pixels to the left.
		if(draw_type == 9){
			ax_ofs = 16;
		}
		
		if(app.list_camera_cancel == 0){
			wk = xwh;
			// A zero column pitch falls back to the row width for the clip width.
			if(xwh == 0) wk = wh;
			req_flush(1);
			// Clip height is the rows times the pitch, minus the gap after the last row. Example:
			// wht 60, ht 50, key_bak 4, x_line 1 gives 240 - 10 = 230.
			g2d_req_init( layer_zoom[cam_layer] ,(base_x-ax_ofs+screen_ofx),(base_y-screen_ofy),(wk*x_line+ax_ofs),(wht*key_bak/x_line-(wht-ht))
			,((wk*x_line+ax_ofs)/2),((wht*key_bak/x_line-(wht-ht))/2));
			clip_enable_flg = false;
			
			x-=base_x-ax_ofs+screen_ofx;
			y-=base_y+screen_ofy;
		}
		
		
		int t = draw_idx_sta;
		for(ohd_ofs = 0 ; ohd_ofs < draw_dip_max ; ohd_ofs++,t++){
			if(x_line == 1){
				base_x = x + ohd_ofs % x_line * xwh;
				base_y = y + ohd_ofs / x_line * wht;
			}else{
				base_x = x + ohd_ofs % x_line * xwh;
				base_y = y + ohd_ofs / x_line * wht;
			}
			
			h = 100;
			int id = 16;
			int inc_s = 0;
			int win_no = 2;
			int st = 8;
			__setColor(app,0xffffff);
			setShadowColor(app,0x0);
			
			if(t == now_sel && chk_flag != 0 && stop_sel != -2){
				id|=0x4000;
				win_no = 3;
				__setColor(app,0xffff00);//now_sel color
			}
			
			if(draw_type == 0){
				
				// For type 0, when selSys is nonzero and selGrp is 0, the 0x4000 flag set above is
				// dropped but window style 3 is kept.
				if(t == now_sel && app.selSys != 0 && app.selGrp == 0){
					id = 16;
					win_no = 3;
				}
			}else if(draw_type == 14){
				// Entries with a value of 9000 or more use window style 9.
				if(t < list_max && list[t] >= 9000){
					win_no = 9;
				}
			}
			if(t >= list_max){
				// Type 17 draws nothing for rows past the end of the list.
				if(draw_type == 17){
				}else if(inc_s == 0){
					window_draw( app,base_x,base_y,wh,ht,16,10,100 );
				}else{
					fillRectGradationRGB(base_x,base_y,wh,ht,(r2&0xff) | (g2&0xff)<<8 | (b2&0xff)<<16 , (b&0xff) | (g&0xff)<<8 | (r&0xff)<<16 ,100,100,0);
				}
			}else{
				if(draw_type != 17){
					if(inc_s == 0){
						window_draw( app,base_x,base_y,wh,ht,id,win_no,h );
					}else{
						fillRectGradationRGB(base_x,base_y,wh,ht,(r2&0xff) | (g2&0xff)<<8 | (b2&0xff)<<16 , (b&0xff) | (g&0xff)<<8 | (r&0xff)<<16 ,100,100,0);
					}
				}
				
				// A negative sys_key_st turns off key areas. Otherwise each visible row registers
				// key index sys_key_st + ohd_ofs.
				if(sys_key_st >= 0){
					sys_key_req( sys_key_st+ohd_ofs ,base_x,base_y,wh,ht,1,2 );
				}
				
				if(h != 100){
					__setColor(app,0x949494);
				}
				
				if(draw_type == 0){
					// Type 0 tables hold three strings per entry, and only the first and third are
					// drawn, the third 26 pixels lower.
					drawString_sub( app, draw_str_tbl[list[t]*3],(base_x+6),(base_y+6),st );
					drawString_sub( app, draw_str_tbl[list[t]*3+2],(base_x+6),((base_y+6)+26),st );
				}else if(draw_type == 9){
					// Type 9 values: any value of 0 or more shows draw_str_tbl[t], picked by row
					// and not by value. A value of -1 shows a placeholder. A value of -2 or less
					// shows a heading at index -value-2, so -2 gives 0 and -5 gives 3.
					if(list[t] > -1){
						drawString_sub(app, draw_str_tbl[t],(base_x+30),(base_y+17),st);
						
						// A nonzero price at this row adds pattern 258 over the frame.
						if(app.shop_price_list[t] != 0){
							draw_ptn(app,258,base_x,base_y);
						}
							
					}else if(list[t]==-1){
						if(japan == true){
							drawString_sub(app, "？？？？？？？？？",(x+30),(base_y+17),st);
						}else{
							drawString_sub(app, "???",(x+30),(base_y+17),st);
						}
						
					}else{
						if(japan == true){
							mstr = string.Format("【{0}】",zukan_kasira_str[(list[t]*-1)-2]);
						}else{
							mstr = string.Format("【{0}】",e_zukan_kasira_str[(list[t]*-1)-2]);
						}
						drawString_sub(app, mstr,(x+30),(base_y+17),st);
					}
				}else if(draw_type == 18){
					drawString_sub(app, draw_str_tbl[t] ,(base_x+100),(base_y+16),9 );
				}
			}
		}
		
		if(app.list_camera_cancel == 0){
			req_flush(1);
			g2d_req_init( layer_zoom[cam_layer] );
			clip_enable_flg = true;
		}
		
		if(draw_type != 17 && stop_sel != -2){
			//リストの矢印
			if(draw_idx_sta > 0 || ( i != 0 && y != 0) ) fillRectGradationRGB(wk_x , bak_h-2 , wh , ht/2 , 0 , 0 , 100 , 0 , 0);
			// The bottom fade covers the lower half of the last visible row, plus 2 pixels.
			if(draw_idx_sta + draw_dip_max < list_max || ( i != 0 && y != 0) ) fillRectGradationRGB(wk_x , bak_h + wht * (key_bak-1) +ht- ht/2 +2 , wh , ht/2 , 0 , 0 , 0 , 100 , 0);
		}
		
	}
	
	
	
	
	/**
	 * リストコントロール（drag_func併用）
	 * @param	now_sel
	 * @param	sel_sta
	 * @param	chk_key_str
	 * @param	chk_key_max
	 * @param	sel_mode
	 * @return
	 */
	private int item_list_ctrl( GameLib app, int now_sel , int sel_sta , int chk_key_str , int chk_key_max , int sel_mode ){
		int i;
		// Updates app.itemIdxSta and app.itemIdx by ref. It returns -1 when no row was tapped.
		int drag_idx = drag_button_ctrl( 0 , ref app.itemIdxSta , ref app.itemIdx , true , 10 );
		if(drag_idx != -1){
			i = sel_sta + drag_idx;
			
			if( sel_mode == 0 ){
				if(now_sel != i){
					snd_req_sub( app , 22 , 1 );
					now_sel = i;
				}else{
					app.joyTrg |= _KEY_DIR_SELECT;
				}
			}else{
				now_sel = i;
				app.joyTrg |= _KEY_DIR_SELECT;
			}
			return now_sel;
		}
		if( now_sel != app.itemIdx ){
			now_sel = app.itemIdx;
		}
		
		for(int k = 0 ; k < chk_key_max ; k++){
			// Shortcut keys count only while no bit of the 1225 mask is held in joyCnt. Only the
			// first matching key in the range is handled, because of the break.
			if((app.joyCnt & 1225) == 0 && (app.joyTrg & key_def_tbl[chk_key_str+k]) != 0){
				// Subtracting chk_key_str makes i relative to the first checked key, so it lines
				// up with sel_sta.
				i = get_sc_key_idx( app.joyTrg & key_def_tbl[chk_key_str+k] ) - chk_key_str;
				if(now_sel != sel_sta+i){
					snd_req_sub( app , 22 , 1 );
					now_sel = sel_sta+i;
				}else{
					app.joyTrg |= _KEY_DIR_SELECT;
				}
				break;
			}
		}
		return now_sel;
	}
	
	
	
	/**
	 * ドラムロール（素描用）
	 * @param	drag_id
	 * @param	x
	 * @param	y
	 * @param	draw_idx_sta	描画Ｉ＆Ｄスタート
	 */
	private void dram_roll_item_draw( GameLib app, int drag_id, int x, int y, ref int draw_idx_sta, int stop_sel , int draw_type ){
		
		setFont(0,26);
		
		int base_x;
		int base_y;
		int bak_x;
		int bak_h;
		int chk_flag = 1;
		int key_bak;
		int ohd_ofs;
		string mstr;
		int a;
		int grad_size;
		int zoom_ofs = 75;
		
		// key_bak first holds the visible row count, which is copied into t. It is then reused as
		// the total entry count used for wrapping.
		key_bak = drag_btn_gyo[drag_id];
		
		// The background alpha is 255*75/100 = 191 by default, or 255 when sys_save[63] is set.
		if( app.sys_save[63] != 0 ){
			zoom_ofs = 100;
		}
		
		
		if( dram_roll_move_flg[drag_id] == 0 ){
			fillRectRGB(x + 1, y + 1, dram_roll_width[drag_id] - 2, dram_roll_height[drag_id] - 2, win_col_tbl[4][0]|(((255*zoom_ofs/100)&0xff)<<24), 0, 1);
		}else{
			fillRectRGB(x + 1, y + drag_key_area_ofy[drag_id] + drag_btn_select_idx[drag_id]*drag_btn_height[drag_id] + 1, dram_roll_width[drag_id] - 2, drag_btn_height[drag_id] - 2, win_col_tbl[4][0]|(((255*zoom_ofs/100)&0xff)<<24), 0, 1);
		}
		
		bak_x = base_x = x;
		bak_h = base_y = y;
		
		int t = key_bak;
		key_bak = drag_btn_list_all_num[drag_id];
		
		y += drag_key_area_ofy[drag_id];
		//ドラック開始
		int drag_rt = dram_button_draw_ctrl( drag_id , ref x , ref y , ref draw_idx_sta );
		// While dragging, one extra row is drawn to fill the gap, and the highlight is turned off.
		if( drag_rt != 0 ){
			t++;
			chk_flag = 0;
		}
		//ドラック終了
		
		if(app.list_camera_cancel == 0){
			req_flush(1);
			g2d_req_init( layer_zoom[cam_layer] , (base_x+screen_ofx),(base_y+1-screen_ofy),(dram_roll_width[drag_id]),(dram_roll_height[drag_id]-2),(dram_roll_width[drag_id]/2),((dram_roll_height[drag_id]-2)/2));
			clip_enable_flg = false;
			
			x-=base_x+screen_ofx;
			y-=base_y+1+screen_ofy;
		}
		
		
		int m = draw_idx_sta;
		for(ohd_ofs = 0 ; ohd_ofs < t ; ohd_ofs++,m++){
			// With the move flag set, only the middle row t/2 is drawn. Example: t 5 draws row 2.
			if( dram_roll_move_flg[drag_id] != 0 && (ohd_ofs!=t/2) ) continue;
			
			base_y = y + (ohd_ofs*drag_btn_height[drag_id]);
			
			// The index wraps so the roll is circular. Example: with 10 entries, m 12 becomes 2
			// and m -1 becomes 9.
			if(m>=key_bak){
				
				while(m >= key_bak){
					m -= key_bak;
				}
			}else if(m < 0){
				while(m < 0){
					m+= key_bak;
				}
			}
			
			a = 100;
			int st = 9;
			__setColor(app,0xffffff);
			setShadowColor(app,0);
			// A select index of -1 highlights every row.
			if(drag_btn_select_idx[drag_id] == -1 || ohd_ofs == drag_btn_select_idx[drag_id]){
				if(chk_flag != 0 && stop_sel != -2){
					__setColor(app,0xffff00);//now_sel color
				}
				
			}
			if( draw_type == 1 ){
				
				// Title entry value 2 is greyed out while ttlDsp is 0.
				if( dram_roll_list[drag_id][m] == 2 && app.ttlDsp==0 ){
					__setColor(app,0x949494);
					a = 50;
				}

				if(japan == true){
					// The text y is the row center minus 13, which is half the 26 size set at the
					// top.
					drawString_sub( app, "" + title_str_tbl[(dram_roll_list[drag_id][m])],(x+dram_roll_width[drag_id]/2),(base_y+drag_btn_height[drag_id]/2-13),st );
				}else{
					drawString_sub( app, "" + e_title_str_tbl[(dram_roll_list[drag_id][m])],(x+dram_roll_width[drag_id]/2),(base_y+drag_btn_height[drag_id]/2-13),st );	//海外対応
				}
				
			}else if( draw_type == 2 ){
				
				// Shop entries marked 1 are greyed, and their icon is drawn at alpha 50.
				if(app.shop_item_list[m] == 1){
					__setColor(app,0x949494);
					a = 50;
				}
				
				// Type 2 picks both the text and the icon by the list value. Types 3 and 5 index
				// the string table by the wrapped position m.
				mstr = dram_roll_str_list[drag_id][(dram_roll_list[drag_id][m])];
				int ptn_num = dram_roll_icon_list[drag_id][(dram_roll_list[drag_id][m])];
				
				drawString_sub( app, ""+mstr,(x+dram_roll_width[drag_id]/2),(base_y+drag_btn_height[drag_id]/2-13),st );
				
				draw_ptn_sub2(app,ptn_num,x+30-5,base_y+5, 100,100,0,100, a,0,0,0,0,0,0);
				
			}else if( draw_type == 3 ){
				
				drawString_sub( app, ""+dram_roll_str_list[drag_id][m],(x+dram_roll_width[drag_id]/2),(base_y+drag_btn_height[drag_id]/2-13),st );
				
			}else if( draw_type == 4 ){
				
				draw_kazu_str_sub(app,dram_roll_list[drag_id][m],1,x+dram_roll_width[drag_id]/2,(base_y+drag_btn_height[drag_id]/2-13) ,1 ,st ,19 );
				
				
			}else if( draw_type == 5 ){
				if(dram_roll_list[drag_id][m] > -1){
					drawString_sub(app, dram_roll_str_list[drag_id][m],(x+dram_roll_width[drag_id]/2),(base_y+drag_btn_height[drag_id]/2-13),st);
						
				}else if(dram_roll_list[drag_id][m]==-1){
					if(japan == true){
							drawString_sub(app, "？？？？？？？？？",(x+dram_roll_width[drag_id]/2),(base_y+drag_btn_height[drag_id]/2-13),st);
						}else{
							drawString_sub(app, "???",(x+dram_roll_width[drag_id]/2),(base_y+drag_btn_height[drag_id]/2-13),st);
						}
					
				}else{
					if(japan == true){
						mstr = string.Format("【{0}】",zukan_kasira_str[(dram_roll_list[drag_id][m]*-1)-2]);
					}else{
						mstr = string.Format("【{0}】",e_zukan_kasira_str[(dram_roll_list[drag_id][m]*-1)-2]);
					}
					drawString_sub(app, mstr,(x+dram_roll_width[drag_id]/2),(base_y+drag_btn_height[drag_id]/2-13),st);
				}
					
			}else{
				drawString_sub( app, ""+dram_roll_str_list[drag_id][m],(x+dram_roll_width[drag_id]/2),(base_y+drag_btn_height[drag_id]/2-13),st );
			}
		}
		
		
		if(app.list_camera_cancel == 0){
			req_flush(1);
			g2d_req_init( layer_zoom[cam_layer] );
			clip_enable_flg = true;
		}
		
		
		if( dram_roll_move_flg[drag_id] == 0 ){
			
			// The shading bands are each 30% of the panel height. Example: height 200 gives
			// 60-pixel bands at the top and bottom.
			ohd_ofs=dram_roll_height[drag_id]*30/100;
			fillRectGradationRGB( bak_x+2 , bak_h+2 , dram_roll_width[drag_id]-4 , ohd_ofs , 0x28170d ,0x28170d,100,0,0);
			fillRectGradationRGB( bak_x+2 , bak_h+dram_roll_height[drag_id]-2-ohd_ofs , dram_roll_width[drag_id]-4 , ohd_ofs , 0x28170d ,0x28170d
			,0,100,0 );
		
			window_draw( app,bak_x,bak_h,dram_roll_width[drag_id],dram_roll_height[drag_id],16,11,100);
		}else{
			
			window_draw( app,bak_x,bak_h + drag_key_area_ofy[drag_id] + drag_btn_select_idx[drag_id]*drag_btn_height[drag_id],dram_roll_width[drag_id],drag_btn_height[drag_id],16,11,100);
		}
		
		// y now points at the top of the selected slot, where the marker patterns below are
		// placed.
		y = bak_h + drag_key_area_ofy[drag_id] + drag_btn_select_idx[drag_id]*drag_btn_height[drag_id];
		
		// This scale works out to about (width + 2) * 100 / 8 percent, so the 242 bar spans the
		// slot. Example: width 198 gives a = 1638375 and grad_size 2500.
		a = ((dram_roll_width[drag_id]+2)*0xffff/8);
		grad_size = (a*100 +0xe666) / 0xffff;
		
		// The bar's color parameter comes from icade_col_par_get_sub and depends on app.sysTim.
		draw_ptn_sub2(app,242,bak_x-1,y+3, grad_size,100,0,100 ,icade_col_par_get_sub(2,app.sysTim),0,0,0,0,0,0);
		draw_ptn(app,138,bak_x-12,y+3);
		draw_ptn(app,139,bak_x+dram_roll_width[drag_id]-13,y+3);
		
		// Restores the 24 size that other drawing expects after the 26 set at the top.
		setFont(0,24);
	}
	
	
	/*************************************************************************/
	// メニュータイトル描画
	private void menu_title_draw( GameLib app, int x,int y )
	{
		// デフォフォントの設定
		setFont( 0, 32 );

		// The title text is placed at x = 640/2, whatever the x argument is.
		window_draw( app, x, y, 464, 58, 1, 0, 100 );
	    __setColor(app, 0xFFFFFF);
		drawString_sub( app, app.menu_title, 640/2, y+12, 9 );

		// デフォフォントの設定を戻す
		setFont( 0, 24 );
	}
	
	/**
	 * ドラムロールコントロール（わんしょっと押しタイプ）
	 * @param	app
	 * @param	drag_id
	 * @param	key
	 * @return
	 */
	private int dram_item_list_ctrl( GameLib app, int drag_id , long key ){
		int i;
		int now_sel;
		
		int rt;
		int sta_idx = 0;
		int sel_idx = 0;
		// sta_idx and sel_idx start at 0 and are filled by dram_button_ctrl. rt is the tapped row,
		// or -1 when there is none.
		rt = dram_button_ctrl( drag_id , ref sta_idx , ref sel_idx , true , key );
		
		if( rt != -1 ){
			i = sta_idx + rt;
			// A single wrap is enough when sta_idx + rt stays below twice the total. Example: 10
			// entries, sta_idx 8, rt 3 gives 11, which becomes 1.
			if( i >= drag_btn_list_all_num[drag_id] ){
				i -= drag_btn_list_all_num[drag_id];
			}
			now_sel = i;
			app.joyTrg |= _KEY_DIR_SELECT;	//selectをおしたのと同じ状態を作る
			return now_sel;
		}
		
		now_sel = sel_idx;
		return now_sel;
	}
}
