using UnityEngine;

public partial class gameSystem {

	//---------------------------------------------------
	//  èAùpîªíË
	//  Ç«Ç§Ç∂ÇÂéùÇø
	//  bit0 åªç›îªíË ÇPÇ»ÇÁÉAÉCÉeÉÄÇ™ÇQÇ¬ï˙égÇ¡ÇƒÇÈ
	//  bit1 äoìæîªíË ÇPÇ»ÇÁê∂ê¨ÇµÇƒÇ¢Ç¢ÅEÅEnumÇ‡éwíË
	// ÉpÉâÇPÅEÅEÅEÉAÉCÉeÉÄî‘çÜÅ@ÉpÉâÇQÅEÅEÅEÉAÉCÉeÉÄêî
	int item_chk( GameLib app, int num, int flg ) {
		int a;
		int ret = 1;
		int ii;
		int m = num;
		int max_st = 99;

		if( flg == 1 || flg == 4 ) {
			if( num == 0 ) {
				num = app.scr_hensu[302];
				app.scr_hensu[302] = 0;
				m = num;
			}
		}

		if( num >= 100 && num < 400 ) {
			max_st = 99 - get_have_item_num( app, m, 2, 0);
		}

		if( flg == 1 || flg == 4 ) {
			if( app.item_chk_cnt > 0 ) {
				if( item_get(app,m) == 0 || have_item_list_chk( app, m) == 0) {
					if( m < 100 || m >= 400) {
						have_item_list_add( app, m);
					}
				}
				ii = item_get( app ,m ) + app.item_chk_cnt;
				if( ii > max_st ) {
					ii = max_st;
				}
				item_set( app ,m ,ii );
			}
		} else if( flg == 0 ) {		//  èâä˙âªèàóùÇj
			if( app.item_chk_cnt > 0 ) {
				ii = item_get( app, m ) - app.item_chk_cnt;
				if( ii <= 0 ) {
					item_set( app ,m ,0 );
					if( m < 100 || m >= 400) {
						have_item_list_reset( app );
					}
				} else {
					if( ii > max_st ) {
						ii = max_st;
					}
					item_set( app ,m ,ii );
				}
			}
		}
		if( flg != 2 && flg != 3 ) {
			app.chrMakChk = true;
			if( japan ) {
				app.code_put_work_str[0] = item_nam_tbl[m];
			} else {
				app.code_put_work_str[0] = e_item_nam_tbl[m];
			}
			a = 0;
			while( a < 6 ) {
				if( m < item_base_tbl[a] ) {
					break;
				}
				a++;
			}
			app.scr_hensu[288] = (short)(((a-1) << 8) | (m - item_base_tbl[a-1]));
		}
		int flgix = 0;
		int numix;
		if( item_get( app, m ) >= max_st ) {
			flgix = 2;
		} else if( item_get( app, m ) > 0 ) {
			flgix = 1;
		} else {
			ret = 0;
		}
		numix = item_get( app, m );
		if( flg == 2 && numix < app.item_chk_cnt ) {
			ret = 0;
		} else if( flg == 3 && item_get( app, m ) + app.item_chk_cnt > max_st ) {
			flgix = 2;
		}
		app.scr_flg[2] = (sbyte)flgix;
		app.item_chk_cnt = 1;
		return ret;
	}

	void item_dat_set2( GameLib app, int num, int dat ) {
		int a;
		if(num >= 400) {
			a = 600 + (num - 400);
		} else {
			a = 720 + num;
		}
		app.scr_flg[a] = (sbyte)(dat & 0xff);
	}

	void item_set( GameLib app, int item_no, int num ) {
		int fidx;
		int fidx2;
		int ofs;
		if( item_no < 400 ) {
			ofs = item_no;
			fidx = 720 + ofs;
			fidx2 = 2120 + ofs;
		} else {
			ofs = item_no - 400;
			fidx = 600 + ofs;
			fidx2 = 2000 + ofs;
		}
		UnityEngine.Debug.Log("fidx="+fidx+" fidx2="+fidx2+" ofs="+ofs);
		if( num < 0 ) {
			num = 0;
		}
		bdat_set2( app ,app.scr_flg ,fidx ,fidx2 ,num );
		UnityEngine.Debug.Log("fidx_dat="+app.scr_flg[fidx]+" fidx2_dat="+app.scr_flg[fidx2]);
	}

	void item_add( GameLib app, int item_no, int num ) {
		int fidx;
		int fidx2;
		int ofs;
		if( item_no < 400 ) {
			ofs = item_no;
			fidx = 720 + ofs;
			fidx2 = 2120 + ofs;
		} else {
			ofs = item_no - 400;
			fidx = 600 + ofs;
			fidx2 = 2000 + ofs;
		}
		num = bdat_get2( app ,app.scr_flg ,fidx ,fidx2 ) + num;
		if( num < 0 ) {
			num = 0;
		}
		bdat_set2( app ,app.scr_flg ,fidx ,fidx2 ,num );
	}

	int item_get( GameLib app, int item_no ) {
		int fidx;
		int fidx2;
		int ofs;
		if( item_no < 400 ) {
			ofs = item_no;
			fidx = 720 + ofs;
			fidx2 = 2120 + ofs;
		} else {
			ofs = item_no - 400;
			fidx = 600 + ofs;
			fidx2 = 2000 + ofs;
		}
		return bdat_get2( app ,app.scr_flg ,fidx, fidx2 );
	}

	int get_item_group( GameLib app, int item_no ) {
		int a;
		int ret = 0;

		int[,] item_data = {
			{0,100}, {1,200}, {2,400}, {5,481}
		};


		for( a = 0;a < item_data.GetLength(0);a++ ) {
			if( item_no < item_data[a,1] ) {
				ret = item_data[a,0];
				break;
			}
		}
		return ret;
	}

	void draw_item_bar_sub( GameLib app, int x, int y, int idx, int dsp_max, int line_max, int retu, int all_ht ) {
	}

	void cur_disp( GameLib app, int x, int y, int wh,int ht, int mode ) {
	}

	void tr_gauge_add( GameLib app, int add, int idx ) {
	}

	//--------------------------------------------
	//  ëïîıîªíË
	int chr_soubi_chk( GameLib app, int idx, int item_no ) {
		int ret = 0;

		if(item_no < 200){			//  ïêäÌ
			ret = chr_wep_chk( app, idx, item_no );
		} else if( item_no < 300 ) {		//  ñhãÔ
			ret = chr_amr_chk( app, idx, item_no );
		} else {
			ret = ace_soubi_chk( app, idx, item_no );
		}
		return ret;
	}

	//--------------------------------------------
	//  ïêäÌî¢ÇÒÇ≈ÇÈÇ©
	int chr_wep_chk( GameLib app, int idx, int wep_no ) {
		int ret = 0;

		if(!app.battle_flg || idx < app.btl_ply_max) {
			if(app.scr_hensu[514+app.scr_hensu[269+idx]] == wep_no) {
				ret++;
			}
		}


		return ret;
	}

	//--------------------------------------------
	//  ñhãÔîª íË
	int chr_amr_chk( GameLib app, int idx, int amr_no ) {
		int ret = 0;
		if(!app.battle_flg || idx < app.btl_ply_max) {
			if(app.scr_hensu[522+app.scr_hensu[269+idx]] == amr_no) {
				ret++;
			}
		}
		return ret;
	}

	void efe_set( GameLib app, int flg, int time, int spd, int bg, int key_wait) {
		int ii;
		time *= 2;
		if(flg == KEY_DIR_SC_UP || flg == 11) {
			if(spd == 9999) {
				spd = 320;
			} else if(spd == 9998) {
				spd = (app.gchr_x[app.v2_scr_chr] + app.gchr_atr_size_x[app.v2_scr_chr] / 2) - app.scr_now_x;
			}
			if(bg == 9999) {
				bg = 480;
			} else if(bg == 9998) {
				bg = (app.gchr_y[app.v2_scr_chr] + app.gchr_atr_size_y[app.v2_scr_chr] / 2) - app.scr_now_y;
			}
		}
		if(app.efe_draw_flg == 0 || (app.efe_draw_flg & 128) != 0 || app.efe_draw_flg == KEY_DIR_1 || app.efe_draw_flg == KEY_DIR_SC_DN || app.efe_draw_flg == KEY_DIR_2 || app.efe_draw_flg == 14) {
			app.efe_draw_flg = flg;
			app.efe_draw_st_time = app.efe_draw_time = time;
			app.efe_draw_spd = spd;
			app.efe_draw_next_bg = bg;
			if(bg == 9) {		//  ó†â·èWópà íuÇèäéù
				app.efe_draw_next_bg = app.scr_hensu[1090];
			}
			app.efe_draw_key_wait = key_wait;
			if(flg == 5 || flg == 4) {		// Ç∑ÇæÇÍÇÈÇÛÇËÅEÅEÅEÇsÇxÇm
				for(ii = 0;ii < KEY_DIR_18;ii++) {
					app.efe_draw_slide_x[ii] = (short)(-(KEY_DIR_26 + ((srnd(app) % KEY_DIR_16) * 5)));
					app.efe_draw_slide_spd[ii] = (short)(((728 - app.efe_draw_slide_x[ii]) * KEY_DIR_18) / time);
				}
			} else if(flg == KEY_DIR_6 || flg == KEY_DIR_5) {		// ÉjÉÖÅ[ÉÅÅ`ÉW
				for(ii = 0;ii < KEY_DIR_2;ii++) {
					app.efe_draw_slide_x[ii] = (short)(-(8 * ii));
					app.efe_draw_slide_spd[ii] = (short)(960 / time);
				}
				for(ii = KEY_DIR_2;ii < KEY_DIR_18;ii++) {
					app.efe_draw_slide_x[ii] = (short)(-128 + (8 * (ii - KEY_DIR_2)));
					app.efe_draw_slide_spd[ii] = (short)(960 / time);
				}
			} else if(flg == KEY_DIR_SC_UP || flg == 11) {
				app.efe_draw_spd = app.efe_draw_next_bg = 0;
                if (time <= 0)
                {
                    time = 1;
                }
				app.efe_para_fix[0] = ((bg << KEY_DIR_SC_UP) / time);
				app.efe_para_fix[1] = ((screen_height - bg) << KEY_DIR_SC_UP) / time;
				app.efe_para_fix[2] = (spd << KEY_DIR_SC_UP) / time;
				app.efe_para_fix[3] = ((screen_width - spd) << KEY_DIR_SC_UP) / time;
			} else if(flg == KEY_DIR_7) {
				app.efe_draw_next_bg = (int)((((spd / 100f) - layer_zoom[1]) * 65536f) / time);
				app.efe_para_fix[0] = (int)(layer_zoom[1] * 65536f);
			}
		} else {
			app.efe_fade_draw_flg = flg;
			app.efe_fade_draw_st_time = app.efe_fade_draw_time = time;
			app.efe_fade_draw_next_bg = bg;
		}
	}

	void efe_fade( GameLib app ) {
		int flg2;
		int st_time1, time1;
		int bg1;
		if(app.efe_fade_draw_flg != 0) {
			flg2 = app.efe_draw_flg;
			app.efe_draw_flg = app.efe_fade_draw_flg;
			st_time1 = app.efe_draw_st_time;
			time1 = app.efe_draw_time;
			bg1 = app.efe_draw_next_bg;
			app.efe_draw_st_time = app.efe_fade_draw_st_time;
			app.efe_draw_time = app.efe_fade_draw_time;
			app.efe_draw_next_bg = app.efe_fade_draw_next_bg;
			efe_draw_sub(app);
			app.efe_fade_draw_next_bg = app.efe_draw_next_bg;
			app.efe_fade_draw_st_time = app.efe_draw_st_time;
			app.efe_fade_draw_time = app.efe_draw_time;
			app.efe_fade_draw_flg = app.efe_draw_flg;
			if((app.efe_fade_draw_flg & 128) != 0) {
				app.efe_fade_draw_flg = 0;
			}
			app.efe_draw_flg = flg2;
			app.efe_draw_next_bg = bg1;
			app.efe_draw_st_time = st_time1;
			app.efe_draw_time = time1;
		}
	}

	void efe_draw( GameLib app ) {
		if(app.efe_draw_flg != 0) {
			efe_draw_sub(app);
		}
		if(app.efe_fade_draw_flg != 0) {
			efe_fade(app);
		}
	}

	void efe_draw_sub( GameLib app ) {
		int ii, jj, kk;
		int dx, dy;
		int width;
		int height;
		int col;
		width = 640;
		height = 960;

		dx = dy = 0;
		col = 0;
		if(screen_ofx != 0) {
			dx = -screen_ofx;
			width = screen_width;
		}
		if(screen_ofy != 0) {
			dy = -screen_ofy;
			height = screen_height;
		}
		if(app.gamPha == KEY_DIR_20) {
			str_canvas_flush();
		}
		switch(app.efe_draw_flg) {
		case 10:		//  BLACK åàíË
			break;
		case 1:		// ì_ñ≈
			height = screen_height;
			if( ((app.efe_draw_time / 2) % (app.efe_draw_spd * 2)) < 2 ) {
				__setColor( app, col_tbl[app.efe_draw_next_bg] );
				_fillRect( dx,dy, width, height );
			}
			app.map_rewrite_flg = 1;
			break;
		case 2:
			__setColor( app, 0 );
			jj = width / 12 - ((app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_spd) - 2;
			if( jj < 0 ) {
				jj = 0;
			}
			if( app.efe_draw_next_bg != 0 ) {
				height = app.efe_draw_next_bg;
			}
			for( ii = 0 ;ii < 12 ;ii++ ) {
				_fillRect(dx + (ii*20 + 20 - jj),dy, jj, height );
			}
			app.map_rewrite_flg = 1;
			break;
		case 3:		// ãCòcãCòc
			__setColor( app, 0 );
			jj = ((app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_spd) + 2;
			if(jj > (width / 12)) {
				jj = width / 12;
			}
			if( app.efe_draw_next_bg != 0 ) {
				height = app.efe_draw_next_bg;
			}
			for( ii = 0 ;ii < 12 ;ii++ ) {
				_fillRect(dx + ii*20,dy, jj, height );
			}
			app.map_rewrite_flg = 1;
			break;
		case 5:		// ÉuÉâÉìÉhç›â^ÇËêÿÇÍñ@
			for( ii = 0 ;ii < 32 ;ii++ ) {
				__setColor( app, 0 );
				dy = app.efe_draw_slide_x[ii] + 8 +(((app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[ii]) / 32);
				_fillRect(dx+dy, ii*20 +  0, 	8, 2 );
				_fillRect(dx+dy, ii*20 +  2, 	16,3 );
				_fillRect(dx+dy, ii*20 +  5, 	24,3 );
				_fillRect(dx+dy, ii*20 +  8, 	32,4 );
				_fillRect(dx+dy, ii*20 + 12, 	24,3 );
				_fillRect(dx+dy, ii*20 + 15, 	16,3 );
				_fillRect(dx+dy, ii*20 + 18, 	8, 2 );
				_fillRect(app.efe_draw_slide_x[ii],dx+ii*20,8 + (((app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[ii]) / 32), 20);
			}
			break;
		case 4:		// ãtÉuÉâÉìÉhç›â^ÇËêÿÇÍñ@
			for( ii = 0 ;ii < 32 ;ii++ ) {
				__setColor( app, 0 );
				dy = app.efe_draw_slide_x[ii] + (((app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[ii]) / 32);
				_fillRect(dx+(dy -  8), ii*8+0,  8,1  );
				_fillRect(dx+(dy - 16), ii*8+1, 16,1  );
				_fillRect(dx+(dy - 24), ii*8+2, 24,1  );
				_fillRect(dx+(dy - 32), ii*8+3, 32,1  );
				_fillRect(dx+(dy - 24), ii*8+4, 24,1  );
				_fillRect(dx+(dy - 16), ii*8+5, 16,1  );
				_fillRect(dx+(dy -  8), ii*8+6,  8,1  );
				_fillRect(dx+dy,ii*8,width - dy < 0?0:width - dy,8 );
			}
			break;
		case 6:		// åŸÉXÉgÉmÉCÉhÉçÉbÉNñ@
			__setColor( app, 0 );
			dy = (screen_height + 39) / 40;
			for( ii = 0 ;ii < dy ;ii++ ) {
				if(1 + app.efe_draw_st_time - app.efe_draw_time <= ii) {
					break;
				}
				jj = (1 + (1 + app.efe_draw_st_time - app.efe_draw_time - (ii + 1)) * 2);
				if(jj > 20) {
					jj = 20;
				}
				col = 1+ app.efe_draw_st_time - app.efe_draw_time - 1;
				if(col > 14) {
					col = 14;
				}
				_fillRect(dx,-screen_ofy + 14 + ii*20 - col,width,jj  );
				_fillRect(dx,960 + screen_ofy - 6 - ii*20 - col,width,jj  );
			}
			break;
		case 8:
			__setColor(app,0);
			jj = app.efe_draw_time * ((120 << 16) / app.efe_draw_st_time) / 65536;
			for( ii = 0 ;ii < 2 ;ii++ ) {
				_fillRect(0+dx,0,width,jj );
				_fillRect(0+dx,960 - jj,width,jj );
			}
			for( ii = 0 ;ii < 2 ;ii++ ) {
				_fillRect(0+dx,jj,jj,960 - jj*2);
				_fillRect(dx+width - jj, jj,jj,960 - jj*2);
			}
			app.map_rewrite_flg = 1;
			break;
		case 9:
			__setColor(app,0);
			jj = (app.efe_draw_st_time - app.efe_draw_time) * ((120 << 16) / app.efe_draw_st_time) / 65536;
			for( ii = 0 ;ii < 2 ;ii++ ) {
				_fillRect(0+dx,0,width,jj );
				_fillRect(0+dx,960 - jj,width,jj );
			}
			for( ii = 0 ;ii < 2 ;ii++ ) {
				_fillRect(0+dx,jj,jj,960 - jj*2);
				_fillRect(dx+width - jj, jj,jj,960 - jj*2);
			}
			app.map_rewrite_flg = 1;
			break;
		case 11:
		case 12:
			__setColor(app,0);
			if(app.efe_draw_flg != KEY_DIR_SC_UP) {
				ii = app.efe_draw_time;
			} else {
				ii = app.efe_draw_st_time - app.efe_draw_time;
			}
			ii++;
			kk = (int)((app.efe_para_fix[1] * ii) / 4096f);
			jj = (int)((app.efe_para_fix[3] * ii) / 4096f);
			_fillRect(0 + dx,dy,width,(int)((app.efe_para_fix[0] * ii) / 4096f) );
			_fillRect(0+dx,height - kk,width,kk );
			_fillRect(dx + 0,dy,(int)((app.efe_para_fix[2] * ii) / 4096f),height  );
			_fillRect(dx + (width - jj),dy,jj,height  );
			break;
		case 13:
		case 14:
			if(app.efe_draw_flg == KEY_DIR_SC_DN) {
				ii = 255 * app.efe_draw_time / app.efe_draw_st_time;
			} else {
				jj = app.efe_draw_st_time - app.efe_draw_time;
				ii = (255 * jj) / app.efe_draw_st_time;
				if(ii > 255) {
					ii = 255;
				}
			}
			shared_data.alpha_mode = 2;
			if(app.efe_draw_next_bg != 0) {
				height = app.efe_draw_next_bg;
			}
			fillRectRGB(0+dx,dy,width,height,0x000000 | ((ii & 255) << KEY_DIR_10),0,1);
			shared_data.alpha_mode = 0;
			i3d_flush(app);
			break;
		case 15:
		case 16:
			if(app.efe_draw_flg == KEY_DIR_1) {
				ii = 255 * app.efe_draw_time / app.efe_draw_st_time;
			} else {
				jj = app.efe_draw_st_time - app.efe_draw_time;
				ii = (255 * jj) / app.efe_draw_st_time;
				if(ii > 255) {
					ii = 255;
				}
			}
			shared_data.alpha_mode = 1;
			if(app.efe_draw_next_bg != 0) {
				height = app.efe_draw_next_bg;
			}
			fillRectRGB(0+dx,dy,width,height,0xffffff | ((ii & 255) << KEY_DIR_10),0,1);
			shared_data.alpha_mode = 0;
			i3d_flush(app);
			break;
		case 17:
		case 18:
			ii = (180 * (app.efe_draw_st_time - app.efe_draw_time)) / app.efe_draw_st_time;
			ii = (app.efe_draw_spd * sin_get(ii)) / 65536;
			if(app.efe_draw_flg == KEY_DIR_3) {
				shared_data.alpha_mode = 2;
				jj = (app.efe_draw_next_bg & 255 & 255) | ((((app.efe_draw_next_bg >>  8) & 255) & 255) << 8) | ((((app.efe_draw_next_bg >> 16) & 255) & 255) << 16) | ((ii & 255) << 24);
			} else {
				shared_data.alpha_mode = 1;
				jj = 0xffffff | ((ii & 255) << 24);
			}
			fillRectRGB(0+dx,dy,width,height,jj,0,1);
			shared_data.alpha_mode = 0;
			i3d_flush(app);
			break;
		case 20:		// ÉXÉâÉCÉhÉCÉWÉìÉOÉhÉAÉIÅ[ÉvÉì
			__setColor(app,0);
			for(ii = 0;ii < 32;ii+=2) {
				if(ii < 16) {
					_fillRect(app.efe_draw_slide_x[ii],dx+ii*20, ((app.efe_draw_st_time - app.efe_draw_time + 1) * app.efe_draw_slide_spd[ii]) + 8, 7);
					_fillRect(app.efe_draw_slide_x[ii],dx+ii*20+7, ((app.efe_draw_st_time - app.efe_draw_time + 1) * app.efe_draw_slide_spd[ii]) + 8-4, 7);
					_fillRect(app.efe_draw_slide_x[ii],dx+ii*20+14, ((app.efe_draw_st_time - app.efe_draw_time + 1) * app.efe_draw_slide_spd[ii]), 6);
				} else {
					_fillRect(app.efe_draw_slide_x[ii],dx+ii*20, ((app.efe_draw_st_time - app.efe_draw_time + 1) * app.efe_draw_slide_spd[ii]), 6);
					_fillRect(app.efe_draw_slide_x[ii],dx+ii*20+6, ((app.efe_draw_st_time - app.efe_draw_time + 1) * app.efe_draw_slide_spd[ii]) + 8-4, 7);
					_fillRect(app.efe_draw_slide_x[ii],dx+ii*20+13, ((app.efe_draw_st_time - app.efe_draw_time + 1) * app.efe_draw_slide_spd[ii]) + 8, 7);
				}
			}
			for(ii = 1;ii < 32;ii+=2) {
				if(ii < 16) {
					_fillRect(dx + width + app.efe_draw_slide_x[ii] * -1 - ((app.efe_draw_st_time - app.efe_draw_time + 1) * app.efe_draw_slide_spd[ii]) - 8,ii*20, ((app.efe_draw_st_time - app.efe_draw_time + 1) * app.efe_draw_slide_spd[ii]) + 8, 7);
					_fillRect(dx + width + app.efe_draw_slide_x[ii] * -1 - ((app.efe_draw_st_time - app.efe_draw_time + 1) * app.efe_draw_slide_spd[ii]) - 8+4,ii*20+7, ((app.efe_draw_st_time - app.efe_draw_time + 1) * app.efe_draw_slide_spd[ii]) + 4, 7);
					_fillRect(dx + width + app.efe_draw_slide_x[ii] * -1 - ((app.efe_draw_st_time - app.efe_draw_time + 1) * app.efe_draw_slide_spd[ii]),ii*20+14, ((app.efe_draw_st_time - app.efe_draw_time + 1) * app.efe_draw_slide_spd[ii]), 6);
				} else {
					_fillRect(dx + width + app.efe_draw_slide_x[ii] * -1 - ((app.efe_draw_st_time - app.efe_draw_time + 1) * app.efe_draw_slide_spd[ii]),ii*20, ((app.efe_draw_st_time - app.efe_draw_time + 1) * app.efe_draw_slide_spd[ii]), 6);
					_fillRect(dx + width + app.efe_draw_slide_x[ii] * -1 - ((app.efe_draw_st_time - app.efe_draw_time + 1) * app.efe_draw_slide_spd[ii]) - 8+4,ii*20+6, ((app.efe_draw_st_time - app.efe_draw_time + 1) * app.efe_draw_slide_spd[ii]) + 8-4, 7);
					_fillRect(dx + width + app.efe_draw_slide_x[ii] * -1 - ((app.efe_draw_st_time - app.efe_draw_time + 1) * app.efe_draw_slide_spd[ii]) - 8,ii*20+13, ((app.efe_draw_st_time - app.efe_draw_time + 1) * app.efe_draw_slide_spd[ii]) + 8, 7);
				}
			}
			
			
			break;
		case 19:		// ÉâÉXÉgÉEÉBÉìÉhÉEÉNÉçÅ[ÉYÉAÉEÉg
			__setColor(app,0);
			for(ii = 0;ii < 32;ii+=2) {
				if(ii < 16) {
					_fillRect(dx+app.efe_draw_slide_x[ii],ii*20, width + KEY_ALL_WORK_IDX - ((app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[ii]) + 8, 7);
					_fillRect(dx+app.efe_draw_slide_x[ii],ii*20+7, width + KEY_ALL_WORK_IDX - ((app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[ii]) + 8-4, 7);
					_fillRect(dx+app.efe_draw_slide_x[ii],ii*20+14, width + KEY_ALL_WORK_IDX - ((app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[ii]), 6);
				} else {
					_fillRect(dx+app.efe_draw_slide_x[ii],ii*20, width + KEY_ALL_WORK_IDX - ((app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[ii]), 6);
					_fillRect(dx+app.efe_draw_slide_x[ii],ii*20+6, width + KEY_ALL_WORK_IDX - ((app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[ii]) + 8-4, 7);
					_fillRect(dx+app.efe_draw_slide_x[ii],ii*20+13, width + KEY_ALL_WORK_IDX - ((app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[ii]) + 8, 7);
				}
			}
			for(ii = 1;ii < 32;ii+=2) {
				if(ii < 16) {
					_fillRect(dx - KEY_ALL_WORK_IDX + app.efe_draw_slide_x[ii] * -1 + ((app.efe_draw_st_time - app.efe_draw_time	) * app.efe_draw_slide_spd[ii]),ii*20, 760 - ((app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[ii]), 7);
					_fillRect(dx - KEY_ALL_WORK_IDX + app.efe_draw_slide_x[ii] * -1 + ((app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[ii])+4,ii*20+7, 760 - ((app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[ii]) - 4, 7);
					_fillRect(dx - KEY_ALL_WORK_IDX + app.efe_draw_slide_x[ii] * -1 + ((app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[ii])+8,ii*20+14, 760 - ((app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[ii]) - 8, 6);
				} else {
					_fillRect(dx - KEY_ALL_WORK_IDX + app.efe_draw_slide_x[ii] * -1 + ((app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[ii])+8,ii*20, 760 - ((app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[ii]) - 8, 6);
					_fillRect(dx - KEY_ALL_WORK_IDX + app.efe_draw_slide_x[ii] * -1 + ((app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[ii])+4,ii*20+6, 760 - ((app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[ii]) - 4, 7);
					_fillRect(dx - KEY_ALL_WORK_IDX + app.efe_draw_slide_x[ii] * -1 + ((app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[ii]),ii*20+13, 760 - ((app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[ii]), 7);
				}
			}
			
			break;
		case 21:		// ÉYÅ[ÉÄîíÇ®Ç»Ç∑
			layer_zoom[1] = (app.efe_para_fix[0] / 65536f) + ((app.efe_draw_next_bg / 65536f) * (app.efe_draw_st_time - app.efe_draw_time));
			break;
		case 22:
			ii = (app.efe_draw_st_time - app.efe_draw_time) / 2;
			if(ii >= 3 && ii < 11) {
				ii -= 3;
				SprReqSubF(shared_data.all_img[KEY_DIR_25],dx,dy,(ii % 2) * SYS_KEY_BUTTON_ON, (ii / 2) * 128,SYS_KEY_BUTTON_ON ,128 ,0,0 ,(width + 2) / 256f,(height + 2) / 128f , 0,-1, 0 ,100,100);
			} else if(ii >= 11) {
				__setColor(app,0);
				_fillRect(0,0,640,960);
			}
			break;
		}
	}

	bool disp_efe_ctrl( GameLib app ) {
		bool result1,result2;
		result1 = result2 = false;
		result1 = disp_efe_ctrl_sub(app);
		if(app.efe_fade_draw_flg != 0) {
			if((app.efe_fade_draw_flg & 128) != 0) {
				app.efe_fade_draw_flg = 0;
			} else {
				int a1,a2,a3;
				a1 = app.efe_draw_flg;
				a2 = app.efe_draw_st_time;
				a3 = app.efe_draw_time;
				app.efe_draw_flg = app.efe_fade_draw_flg;
				app.efe_draw_st_time = app.efe_fade_draw_st_time;
				app.efe_draw_time = app.efe_fade_draw_time;
				result2 = disp_efe_ctrl_sub(app);
				app.efe_fade_draw_st_time = app.efe_draw_st_time;
				app.efe_fade_draw_time = app.efe_draw_time;
				app.efe_fade_draw_flg = app.efe_draw_flg;
				app.efe_draw_flg = a1;
				app.efe_draw_st_time = a2;
				app.efe_draw_time = a3;
			}
		}
		if(result1 || result2) {
			return true;
		}
		return false;
	}


}
