/*
 * Draws sprites, filled and outlined rectangles, rounded rectangles, ellipses and lines by passing
 * them to lower-level sprite and polygon calls, choosing a blend flag from shared_data.alpha_mode.
 * It also packs and unpacks little-endian shorts and ints in byte buffers, and loads a hex
 * SJIS-to-Unicode table from the "sjis" file that it then uses to convert byte runs to strings.
 * The end-game or return-to-title confirmation runs as a per-frame state machine on game_end_flg.
 * Other members set up the camera for screen capture and gate interstitial, banner and
 * reward-video ad requests on save flags, a purchase check, network state and two timers. Several
 * members only wrap Binding calls between priritec_plugin_reset and priritec_plugin_end.
 */
using System.Collections;
using System.Text;
using UnityEngine;

public partial class gameSystem {
    /// <summary>
    /// Scratch point for spr_rotate2: drawRectPolyAng writes one corner's x,y here, rotates it in
    /// place, then reads the result back, one corner at a time.
    /// </summary>
    public int[] e_pos = new int[2];

    /// <summary>
    /// SJIS code to char map, filled by sjis_tbl_set and read by sjis_to_unicode; Hashtable.Add
    /// throws on a key that is already present, so loading the table twice or a file with a
    /// repeated code throws ArgumentException.
    /// </summary>
    Hashtable uni = new Hashtable();
    /// <summary>
    /// While this is 0, moving the end-dialog cursor plays the select sound and sets snd_flg, so
    /// the same press does not also confirm.
    /// </summary>
    byte touch_mode = 0;

    
    /// <summary>
    /// ad_dt is when a shown banner is due for refresh and ad_dt_next is the earliest time a queued
    /// banner request may be sent; both are static and start at class load, so the first request
    /// can go out at once.
    /// </summary>
    static System.DateTime ad_dt = System.DateTime.Now;
    static System.DateTime ad_dt_next = System.DateTime.Now;

	
    /* フォント生成テクスチャ確保 */
    int FontReq(int idx)
	{
		int	no;
		int	i;

		no = -1;
		// Searches slots 78..297 for the first empty tex_tbl entry; when all are taken, i reaches
		// 298 and -1 is returned without creating a texture. Slot 298 itself is the one
		// screen_capture writes.
		for( i = 78; i < 298; i++ )
		{
			if( tex_tbl[i] == null )
			{
				break;
			}
		}
		if( i < 298 )
		{
			// japan chooses the Japanese or English source table for the same idx; the result is
			// whatever makeTexture returns for slot i.
			if (japan)
			{
				no = makeTexture(i, texture_tbl[idx], 1);
			}
			else
			{
				no = makeTexture(i, e_texture_tbl[idx], 1);
			}
		}
		return no;
	}


    /* フォント生成テクスチャ解放 */
    void FontFree(int no)
	{
		// Expects the number returned by FontReq; it is passed straight to deleteTexture.
		deleteTexture(no);
	}
	
    /* 2D画像スプライト */
    void drawTex3D_old(GameLib _p_app, int img_idx, int x, int y, int z, int alpha_flg, int size, int ang, int hanten, int pri)
	{
		int idx = img_idx * 4;
		int act = _p_app.all_idx[img_idx];
		int alpha;
		int add;
		
		alpha = 100;
		add = 0;
		// alpha_flg 1 draws at half alpha (50), 2 passes additive flag 0x1000 as flg; the single
		// size is used for both zoomx and zoomy.
		if( alpha_flg == 1 )
		{
			alpha = 50;
		}
		if( alpha_flg == 2 )
		{
			add = 0x1000;
		}
		// The shared flip flag is set only around this one draw and cleared right after, so later
		// sprites are not mirrored.
		if( hanten != 0 )
		{
			shared_data.sprite_hanten_flg = 1;
		}
		draw_ptn_sub2( _p_app, img_idx, x, y, size, size, add, alpha, 100, 0, 0, 0, 0, ang, pri );
		if( hanten != 0 )
		{
			shared_data.sprite_hanten_flg = 0;
		}
	}

    /* 画像描画 */
    void draw_ptn_sub2(GameLib _p_app, int ptn, int x, int y, int zoomx, int zoomy, int flg, int alpha, int rgb_alpha, int ofx, int ofy, int ofw, int ofh, int deg, int pri)
	{
		int	pno;
		int	px, py, pw, ph, zoom;
		int	act = _p_app.all_idx[ptn];
		
		// Nothing is drawn while the image slot for this pattern's act is -1.
		if( shared_data.all_img[act] != -1 )
		{
			// all_ptn holds four ints per pattern (source x, y, w, h); for ptn 5 it reads
			// all_ptn[20..23], then adds the ofx/ofy/ofw/ofh offsets.
			pno = ptn * 4;
			zoom = 1;
			px = (_p_app.all_ptn[pno] + ofx);
			py = (_p_app.all_ptn[pno + 1] + ofy);
			pw = (_p_app.all_ptn[pno + 2] + ofw);
			ph = (_p_app.all_ptn[pno + 3] + ofh);
			SprReqSub(shared_data.all_img[act], x, y, px, py, pw, ph, 0, 0, zoomx * zoom, zoomy * zoom, deg, pri, flg, alpha, rgb_alpha);
		}
	}


    /* 画像描画(float 指定) */
    void draw_ptn_sub2f(GameLib _p_app, int ptn, int x, int y, float zoomx, float zoomy = 1.0f, int flg = 0, int alpha = 100, int rgb_alpha = 100, int ofx = 0, int ofy = 0, int ofw = 0, int ofh = 0, int deg = 0, int pri = 0)
	{
		int	pno;
		int	px, py, pw, ph, zoom;
		int	act = _p_app.all_idx[ptn];
		
		// Same lookup as draw_ptn_sub2 but with float zoom for SprReqSubF; the defaults let a
		// caller pass only zoomx.
		if( shared_data.all_img[act] != -1 )
		{
			pno = ptn * 4;
			zoom = 1;
			px = (_p_app.all_ptn[pno] + ofx);
			py = (_p_app.all_ptn[pno + 1] + ofy);
			pw = (_p_app.all_ptn[pno + 2] + ofw);
			ph = (_p_app.all_ptn[pno + 3] + ofh);
			SprReqSubF(shared_data.all_img[act], x, y, px, py, pw, ph, 0, 0, zoomx * zoom, zoomy * zoom, deg, pri, flg, alpha, rgb_alpha);
		}
	}


    /* 矩形描画 */
    void fillRectHalfAng(int x, int y, int z, int wh, int ht, int color, int ang)
	{
		// alpha_mode 0 maps to polygon flag 1, 1 to flag 2, and any other value to flag 3.
		if( shared_data.alpha_mode == 0 )
		{
			fillRectPolyAng(x, y, z, wh, ht, color, 1, ang);
		}
		else if( shared_data.alpha_mode == 1 )
		{
			fillRectPolyAng(x, y, z, wh, ht, color, 2, ang);
		}
		else
		{
			fillRectPolyAng(x, y, z, wh, ht, color, 3, ang);
		}
	}

    /* 矩形線描画 */
    void drawRectHalf(int x, int y, int z, int w, int h, int color, int ang)
	{
		drawRectPolyAng(x, y, z, w, h, color, 1, ang);
	}

    /* 矩形線描画（回転つき） */
    void drawRectPolyAng(int x, int y, int z, int w, int h, int color, int flg, int ang)
	{
		// Corners as x,y pairs, clockwise from top-left: (x,y), (x+w,y), (x+w,y+h), (x,y+h).
		int[] dot = new int [] { x, y,       x + w, y,       x + w, y + h,       x, y + h       };
		
		/* 回転 */
		if( ang != 0 )
		{
			// Brings the angle into 0..359, e.g. -30 becomes 330 and 725 becomes 5.
			while( ang >= 360 )
			{
				ang -= 360;
			}
			while( ang < 0 )
			{
				ang += 360;
			}
			// Each corner is rotated about the rectangle's centre (x + w/2, y + h/2, halved with a
			// right shift), passing through e_pos.
			e_pos[0] = dot[0];
			e_pos[1] = dot[1];
			spr_rotate2(ang, (x + (w >> 1)), (y + (h >> 1)), e_pos);
			dot[0] = e_pos[0];
			dot[1] = e_pos[1];
			e_pos[0] = dot[2];
			e_pos[1] = dot[3];
			spr_rotate2(ang, (x + (w >> 1)), (y + (h >> 1)), e_pos);
			dot[2] = e_pos[0];
			dot[3] = e_pos[1];
			e_pos[0] = dot[4];
			e_pos[1] = dot[5];
			spr_rotate2(ang, (x + (w >> 1)), (y + (h >> 1)), e_pos);
			dot[4] = e_pos[0];
			dot[5] = e_pos[1];
			e_pos[0] = dot[6];
			e_pos[1] = dot[7];
			spr_rotate2(ang, (x + (w >> 1)), (y + (h >> 1)), e_pos);
			dot[6] = e_pos[0];
			dot[7] = e_pos[1];
		}
		
		// Edges join consecutive corners and the last joins back to the first, so the outline
		// closes even when rotated.
		drawLinePoly(dot[0], dot[1], dot[2], dot[3], z, color, flg);
		drawLinePoly(dot[2], dot[3], dot[4], dot[5], z, color, flg);
		drawLinePoly(dot[4], dot[5], dot[6], dot[7], z, color, flg);
		drawLinePoly(dot[6], dot[7], dot[0], dot[1], z, color, flg);
	}

    /* 楕円、円詳細指定（半透明用） */
    void fillCircleHalf(int rx, int ry, int cen_x, int cen_y, int z, int color, int fast_angle, int angle_max)
	{
		// alpha_mode 0 uses flag 1 and 1 uses flag 2; any other mode draws nothing.
		if( shared_data.alpha_mode == 0 )
		{
			fillCirclePoly(rx, ry, cen_x, cen_y, z, color, fast_angle, angle_max, 1);
		}
		else if( shared_data.alpha_mode == 1 )
		{
			fillCirclePoly(rx, ry, cen_x, cen_y, z, color, fast_angle, angle_max, 2);
		}
	}

    /* 楕円、円詳細指定（半透明用） */
    void _fillCircle(int x, int y, int rx, int ry)
	{
		// Turns centre and radii into a bounding box whose corner arc equals the whole box, so the
		// rounded rectangle is a full ellipse; (100,100,20,10) gives box (80,90,40,20).
		fillRoundRect(x - rx, y - ry, rx * 2, ry * 2, rx * 2, ry * 2);
	}

    /* 楕円、円詳細指定（半透明用） */
    void drawCircleHalf(int rx, int ry, int cen_x, int cen_y, int z, int color, int fast_angle, int angle_max)
	{
		if( shared_data.alpha_mode == 0 )
		{
			drawCirclePoly(rx, ry, cen_x, cen_y, z, color, fast_angle, angle_max, 1);
		}
		else if( shared_data.alpha_mode == 1 )
		{
			drawCirclePoly(rx, ry, cen_x, cen_y, z, color, fast_angle, angle_max, 2);
		}
	}

    /* 楕円円詳細指定（半透明用） */
    void _drawCircle(int x, int y, int rx, int ry)
	{
		drawRoundRect(x - rx, y - ry, rx * 2, ry * 2, rx * 2, ry * 2);
	}

    /* 角丸矩形（半透明用） */
    void fillRoundRectHalf(int w, int h, int rw, int rh, int x, int y, int z, int color)
	{
		fillRoundRectPoly(w, h, rw, rh, x, y, z, color, 1);
	}


    /* 角丸矩形 */
    void fillRoundRectPoly(int w, int h, int rw, int rh, int x, int y, int z, int color, int flg)
	{
		int rx;
		int ry;
		
		// Corner size is clamped to the box so the straight strips never get negative widths.
		if( rw > w )
		{
			rw = w;
		}
		if( rh > h )
		{
			rh = h;
		}
		// Half the corner size is the radius of each quarter ellipse.
		rx = rw / 2;
		ry = rh / 2;
		
		// Three bands (top strip between corners, full-width middle, bottom strip) plus four
		// quarter ellipses; w=100, h=60, rw=rh=20 gives strips 80 wide and 10 high at y and y+50
		// and a 40-high middle band at y+10.
		fillRectPoly(x + rx, y, z, w - rw, ry, color, flg);
		fillRectPoly(x, y + ry, z, w, h - rh, color, flg);
		fillRectPoly(x + rx, y + h - ry, z, w - rw, ry, color, flg);
		// Arc ranges pick the quadrant for each corner centre: 180-269 top-left, 270-359
		// top-right, 0-89 bottom-right, 90-179 bottom-left; the bottom centres sit one pixel
		// higher.
		fillCirclePoly(rx, ry, x + rx, y + ry, z, color, 180, 269, flg);
		fillCirclePoly(rx, ry, x + w - rx, y + ry, z, color, 270, 359, flg);
		fillCirclePoly(rx, ry, x + w - rx, y + h - ry - 1, z, color, 0, 89, flg);
		fillCirclePoly(rx, ry, x + rx, y + h - ry - 1, z, color, 90, 179, flg);
	}


    /* 角丸矩形（半透明用） */
    void drawRoundRectHalf(int w, int h, int rw, int rh, int x, int y, int z, int color)
	{
		drawRoundRectPoly(w, h, rw, rh, x, y, z, color, 1);
	}


    /* 角丸矩形 */
    void drawRoundRectPoly(int w, int h, int rw, int rh, int x, int y, int z, int color, int flg)
	{
		int rx;
		int ry;
		
		if( rw > w )
		{
			rw = w;
		}
		if( rh > h )
		{
			rh = h;
		}
		rx = rw / 2;
		ry = rh / 2;
		
		
		// Straight edges run between the corner arcs, top, right, bottom and left; the arcs use
		// the same centres and ranges as fillRoundRectPoly.
		drawLinePoly(x + rx, y, x + w - rx, y, z, color, flg);
		drawLinePoly(x + w, y + ry, x + w, y + h - ry, z, color, flg);
		drawLinePoly(x + w - rx, y + h, x + rx, y + h, z, color, flg);
		drawLinePoly(x, y + h - ry, x, y + ry, z, color, flg);
		
		drawCirclePoly(rx, ry, x + rx, y + ry, z, color, 180, 269, flg);
		drawCirclePoly(rx, ry, x + w - rx, y + ry, z, color, 270, 359, flg);
		drawCirclePoly(rx, ry, x + w - rx, y + h - ry - 1, z, color, 0, 89, flg);
		drawCirclePoly(rx, ry, x + rx, y + h - ry - 1, z, color, 90, 179, flg);
	}


    /* ラインを半透明対応で描画 */
    void drawLineHalf(int x, int y, int x2, int y2, int z, int color)
	{
		// color is 0xRRGGBB unpacked to floats, e.g. 0xFF8000 gives (1.0, 0.502, 0.0); mode 0
		// draws with normal blend at 0.5 alpha and every other mode with additive blend at full
		// alpha.
		if( shared_data.alpha_mode == 0 )
		{	/* 半透明 */
			drawLine(x, y, x2, y2, new Color((color >> 16 & 0xff) / 255.0f, (color >> 8 & 0xff) / 255.0f, (color & 0xff) / 255.0f, 0.50f), 1.0f, Glb.Def.SPR_BLEND_NORMAL);
		}
		else
		{	/* 通常描画 */
			drawLine(x, y, x2, y2, new Color((color >> 16 & 0xff) / 255.0f, (color >> 8 & 0xff) / 255.0f, (color & 0xff) / 255.0f, 1.0f), 1.0f, Glb.Def.SPR_BLEND_ADD);
		}
	}

    /* 矩形 */
    void drawRect(float x, float y, float w, float h)
	{
		// With draw_pos_bai_flg set, position and size are doubled before the 2D offset is added,
		// and the offset itself is not doubled; the colour is the current req_col2.
		if( draw_pos_bai_flg != 0 )
		{
			x = x * 2;
			y = y * 2;
			w = w * 2;
			h = h * 2;
		}
		x += shared_data.sys_2d_ofs_x;
		y += shared_data.sys_2d_ofs_y;
		drawRect(x, y, w, h, req_col2);
	}


    /* buffer to short型 */
    short get_s_data_buff(byte[] buff, int pos)
	{
		// Little-endian read: bytes 0x34,0x12 give 0x1234, and 0xFF,0xFF gives 65535, which the
		// short cast turns into -1.
		return (short) ((buff[pos + 0] & 0xff) + (buff[pos + 1] << 8));
	}

    /* short型 to buffer */
    /* bufferに書き込むので一時変数はつかわない */
    void set_s_data_buff(int data, byte[] buff, int pos)
	{
		int idx;
		
		// Low byte first, so only the low 16 bits of data are stored; 0x1234 writes 0x34 then
		// 0x12.
		for( idx = 0; idx < 2; idx++ )
		{
			buff[pos + idx] = (byte) ((data >> (idx * 8)) & 0xff);
		}
	}


    /* buffer to int型 */
    int get_i_data_buff(byte[] buff, int pos)
	{
		// Little-endian 4-byte read; bytes 01 00 00 80 give 0x80000001, a negative int.
		return (int) ((buff[pos + 0] & 0xff) + ((buff[pos + 1] & 0xff) << 8) + ((buff[pos + 2] & 0xff) << 16) + (buff[pos + 3] << 24));
	}

    /* int型 to buffer */
    /* bufferに書き込むので一時変数はつかわない */
    void set_i_data_buff(int data, byte[] buff, int pos)
	{
		int idx;
		
		// Writes the low byte first, the inverse of get_i_data_buff.
		for( idx = 0; idx < 4; idx++ )
		{
			buff[pos + idx] = (byte) ((data >> (idx * 8)) & 0xff);
		}
	}


    /* 角度をラジアンに変換 */
    float toRadians(float f)
	{
		// Degrees to radians, e.g. 180 gives about 3.14159.
		return (float) ((f * (System.Math.PI)) / 180.0);
	}

    /// <summary>
    /// Negates negative values only, e.g. -7 gives 7; zero and positive values are returned
    /// unchanged.
    /// </summary>
    int j_abs(int num)
	{
		if( num < 0 )
		{
			num *= -1;
		}
		return (num);
	}

    /* SJISテーブル設定 */
    public void sjis_tbl_set()
	{
		int idx;
		int keywd_step = 0;
		int max;
		byte[] buff;
		StringBuilder string_builder = new StringBuilder();
		int keywd_no = 0;
		char keywd_ch = '\0';
		
		// Tokens are separated by tab, CR or LF, and runs of separators are skipped because an
		// empty builder adds nothing; tokens alternate between a hex SJIS code and a hex Unicode
		// value.
		buff = sysFile.fread_buff("sjis", out max, true);
		
		for( idx = 0; idx < max; idx++ )
		{
			if( buff[idx] != 0x09 && buff[idx] != 0x0D && buff[idx] != 0x0A )
			{
				string_builder.Append((char) buff[idx]);
			}
			else if( string_builder.Length > 0 )
			{
				// keywd_step records whether the finished token is a key (0) or the value for the
				// key just read (1).
				if( keywd_step == 0 )
				{
					// Convert.ToInt32 with base 16 throws FormatException on a token that is not
					// hex.
					keywd_no = System.Convert.ToInt32(string_builder.ToString(), 16);
					keywd_step = 1;
				}
				else
				{
					keywd_ch = (char) System.Convert.ToInt32(string_builder.ToString(), 16);
					uni.Add(keywd_no, keywd_ch);
					keywd_step = 0;
				}
				string_builder.Length = 0;
			}
		}
		// A final value with no trailing separator is still added for the last key read.
		if( string_builder.Length > 0 )
		{
			keywd_ch = (char) System.Convert.ToInt32(string_builder.ToString(), 16);
			uni.Add(keywd_no, keywd_ch);
		}
	}


    string sjis_to_unicode(sbyte[] buff, int start, int length)
	{
		int idx;
		int s_jis;
		byte byte1;
		byte byte2;
		StringBuilder string_builder = new StringBuilder();
		
		// Stops at length characters or the end of buff, whichever comes first.
		for( idx = 0; (idx < length) && ((start + idx) < buff.Length); idx++ )
		{
			byte1 = (byte) buff[(start + idx)];
			// Lead bytes 0x80-0x9F and 0xE0-0xFF begin a two-byte code, e.g. 0x82,0xA0 becomes key
			// 0x82A0, and idx++ consumes the trail byte; any other byte, including half-width
			// 0xA0-0xDF, is looked up alone.
			if( byte1 >= 0x80 && ((byte1 < 0xA0) || (byte1 >= 0xE0)) )
			{
				byte2 = (byte) buff[(start + idx + 1)];
				idx++;
				s_jis = byte1 << 8 | byte2;
				// Codes that are not in uni are dropped, so the output can be shorter than the
				// input.
				if( uni.ContainsKey(s_jis) )
				{
					char unicode = (char) uni[s_jis];
					string_builder.Append(unicode);
				}
			}
			else
			{
				s_jis = byte1;
				if( uni.ContainsKey(s_jis) )
				{
					string_builder.Append(uni[s_jis]);
				}
			}
		}
		
		return string_builder.ToString();
	}


    void draw_end_dialog(GameLib app)
	{
		int i, w, h;
		int snd_flg = 0;

		// State 2 is the first frame: the news window closes, the cursor starts on button 1, and
		// the state advances to 3 and returns, so drawing begins on the next frame.
		if( gameLibWork.game_end_flg == 2 )
		{
			news_window_release();
			gameLibWork.end_idx = 1;
			icade_key_csr_init();
		}

		if( gameLibWork.game_end_flg > 1 )
		{
			// sysTim counts frames while the dialog is open, and curTim cycles 0, 1, 2.
			app.sysTim++;
			app.curTim = app.sysTim % 3;
			if( gameLibWork.game_end_flg <= 2 )
			{
				gameLibWork.game_end_flg = 3;
				return;
			}


			if( gameLibWork.game_end_flg > 2 )
			{
				setFont(0, 0x18);
				__setColor(app, 0x000000);
				_fillRect(0, 0, 640, 960);
				
				w = 150;
				h = 90;

				window_draw(app, 0, SYS_KEY_BUTTON_ON, 640, 284, 1, 0, 100);
				
				app.end_idx = (byte) icade_key_csr_get(app.end_idx);
				
				__setColor(app, 0xffffff);
				// Phases 5, 6 and 7 ask whether to end the game; every other phase asks about
				// returning to the title and adds a red warning text.
				if( app.gamPha == 7 || app.gamPha == 5 || app.gamPha == 6 )
				{
					if( japan != false )
					{
						drawStringCenter( "ゲームを終了しますか？", 320, 278 );
					}
					else
					{
						drawStringCenter( "End game?", 320, 278 );
					}
				}
				else
				{
					if( japan != false )
					{
						drawStringCenter( "タイトルに戻りますか？", 320, 278 );
					}
					else
					{
						drawStringCenter( "Return to title?", 320, 278 );
					}
					
					__setColor(app, 0xFF432E);
					if( japan != false )
					{
						drawStringCenter( "ご利用端末や端末内環境によって、", 320, 550 );
						drawStringCenter( "アプリの動作が一時的に止まるケースがあります。", 320, 578 );
						drawStringCenter( "その場合はお手数ですが、アプリを一旦終了し、", 320, 606 );
						drawStringCenter( "コンティニューからゲームの再開をお願い致します。", 320, 634 );
					}
					else
					{
						drawStringCenter( "Depending on mobile device and applications", 320, 550 );
						drawStringCenter( "in use, the game may freeze. If this occurs,", 320, 578 );
						drawStringCenter( "please quit the application, and then resume”", 320, 606 );
						drawStringCenter( "the adventure by tapping ”Continue.", 320, 634 );
					}
				}

				// Two buttons stacked by sel_btn_pos_tbl[0,2]; each label is taken from index 1-i,
				// and the highlight appears only on end_idx when sys_save[31] is nonzero. Touch
				// keys 14 and 15 are registered for them.
				for( i = 0; i < 2; i++ )
				{
					int c;
					int s;
					s = 2;
					c = 0x10;
					// 選択
					__setColor(app, 0xffffff);
					if( i == app.end_idx && app.sys_save[31] != 0 )
					{
						s = 3;
						c |= 0x4000;
						__setColor(app, 0xffff00);
					}
					// タッチ選択
					sys_key_req_num_tag(i, 1);

					window_draw(app, 38, SYS_KEY_BUTTON_ON + sel_btn_pos_tbl[0, 0] + (i * sel_btn_pos_tbl[0, 2]), sel_btn_pos_tbl[0, 1], 52, c, s, 100);
				
					if( japan != false )
					{
						drawString_sub(app, ask_str[1 - i], 38 + (sel_btn_pos_tbl[0, 1] / 2), SYS_KEY_BUTTON_ON + sel_btn_pos_tbl[0, 0] + (i * sel_btn_pos_tbl[0, 2]) + 8 + 4, 9);
					}
					else
					{
						drawString_sub(app, e_ask_str[1 - i], 38 + (sel_btn_pos_tbl[0, 1] / 2), SYS_KEY_BUTTON_ON + sel_btn_pos_tbl[0, 0] + (i * sel_btn_pos_tbl[0, 2]) + 8 + 4, 9);
					}


					sys_key_req(14 + i, 38, SYS_KEY_BUTTON_ON + sel_btn_pos_tbl[0, 0] + (i * sel_btn_pos_tbl[0, 2]), sel_btn_pos_tbl[0, 1], 52, 1, 2);

				}
			
				// State 5 runs the fade instead of taking input.
				if( app.game_end_flg != 5 )
				{
					if( (app.joyTrg & 0xC000L) != 0 )
					{
						// A trigger on another button only moves the cursor when touch_mode is 0;
						// a trigger on the current button confirms it.
						i = (int) get_sc_key_idx(app.joyTrg & 0xC000L);
						if( app.end_idx != i )
						{
							app.end_idx = (byte) i;
							icade_key_csr_set(app.end_idx);
							if( touch_mode == 0 )
							{
								snd_req_sub(app, 22, 1); // SE選択音１
								snd_flg = 1;
							}
						}
					
						if( app.end_idx == i && snd_flg == 0 )
						{
							snd_req_sub(app, 23, 1); // SE決定音１
							// Button 0 is the affirmative choice; in battle, any pending
							// btl_shouhi_agp_num is applied to kakin_hensu with sint_add, saved
							// and zeroed before leaving, so it is applied once.
							if( i == 0 )
							{
								if( app.battle_flg != false )
								{
									if( app.btl_shouhi_agp_num != 0 )
									{
										sint_add(app, app.kakin_hensu, 0, app.btl_shouhi_agp_num);
										data_idx_save_short(app, app.kakin_hensu, 6, 0, app.kakin_hensu.Length);
										kakin_point_update(app);
										app.btl_shouhi_agp_num = 0;
									}
								}
					
								// From phases 5, 6 and 7 the application quits; otherwise effect
								// 14 starts and state 5 fades out before the title.
								if( app.gamPha == 7 || app.gamPha == 5 || app.gamPha == 6 )
								{
									Application.Quit();
								}
								else
								{
									efe_set(app, 14, 5, 0, 0, 0);
									app.game_end_flg = 5;
								}
							}
							else
							{
								// Button 1 sets state 4; in phase 7 the key focus is reset to
								// selNum.
								app.game_end_flg = 4;

								/* フォーカス初期化 */
								if( app.gamPha == 7 )
								{
									sys_key_work_init();
									check_dem_key_csr_pos_set((int) app.selNum, -1);
								}
							}
						}
					}
				}
				else
				{
					disp_efe_ctrl(app);
					// Once the effect sets bit 0x80 the screen is filled black, an open menu is
					// reset, gamPha becomes 5, the state becomes 4 and the effect flags are
					// cleared.
					if( (app.efe_draw_flg & 0x80) != 0 )
					{
						// 全画面を黒く描く
						__setColor(app, 0);
						_fillRect(0, 0, 640, 960);
					
						if( app.mnuFlg != 0 )
						{
							menu_work_init();
						}
					
						app.gamPha = 5;
						app.game_end_flg = 4;
						app.efe_draw_flg = 0;
					}
					else
					{
						efe_draw(app);
					}
				}
			}
		}
	}

    // 画面表示オフセット設定
    void set_draw_pofs(float _pofs)
	{
		draw_pofs = _pofs;
	}

    // 各起動画面描画
    public void init_start_draw()
	{
		__setColor(gameLibWork, 0x000000);
		_fillRect(0, 0, 640, 960);
		
		clip_enable_flg = false;
		// The splash is stretched to 768x1136 at (-64,-88), overhanging the 640x960 area by 64 and
		// 88 on each side, so clipping is turned off for this draw and turned back on after it.
		SprReqSubF(shared_data.sys_tex_font[11], -64, -88, -1, -1, -1, -1, 0, 0, 768.0f / Iget_image_width(shared_data.sys_tex_font[11]), 1136.0f / Iget_image_height(shared_data.sys_tex_font[11]), 0, -1, 0, 100, 100);
		clip_enable_flg = true;
	}



    // 各起動画面描画終了
    public void init_start_end()
	{
		// The slot is set to -1 after freeing so it is not drawn or freed again, and a resource
		// unload is requested.
		deleteTexture2(shared_data.sys_tex_font[11]);
		shared_data.sys_tex_font[11] = -1;
		GSYS.res_unload_req_flg = 1;
	}
	
	
    public void play_movie(string fname){
		Glb.Wk.mv_req_flg = 1;
		// mv_nexus_flg chooses Fill over AspectFill scaling; any input cancels the movie.
		if(Glb.Wk.mv_nexus_flg == 0){
			Handheld.PlayFullScreenMovie( fname, Color.black, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.AspectFill );
			Handheld.PlayFullScreenMovie( fname, Color.black, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.AspectFill );
		} else {
			Handheld.PlayFullScreenMovie( fname, Color.black, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.Fill );
			Handheld.PlayFullScreenMovie( fname, Color.black, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.Fill );
		}
	}

    // スクリーンショット作成
    public void screen_capture()
	{
		// Copies the active render target into a new ARGB32 texture of the camera's pixel size;
		// Apply uploads the pixels.
		Texture2D tex = new Texture2D(camera.pixelWidth, camera.pixelHeight, TextureFormat.ARGB32, false);
		tex.ReadPixels(new Rect(0, 0, camera.pixelWidth, camera.pixelHeight), 0, 0);
		tex.Apply();

		// Slot 298 lies just past the range FontReq searches, so font textures never take it.
		tex_tbl[298] = tex;
	}

    // キャプチャー時の描画開始
    public void capture_draw_start()
	{
		// Sets gcam to the full viewport with one world unit per device pixel, centred on the
		// screen.
		gcam.GetComponent<Camera>().rect = new Rect(0, 0, 1, 1);
		gcam.GetComponent<Camera>().orthographicSize = camera.pixelHeight / 2f;
		gcam.GetComponent<Camera>().transform.position = new Vector3(camera.pixelWidth / 2f, camera.pixelHeight / 2f, 5000);
		setClip2(0, 0, camera.pixelWidth, camera.pixelHeight);
	}

    // キャプチャー時の描画終了
    public void capture_draw_end()
	{
		int clip_x = 0;
		float width;
		float height;
		float x;
		float y;

        // キュー
		req_flush(1);

        // 2Dゲーム画面初期化
		g2d_req_init(layer_zoom[cam_layer]);
		// Letterboxes the scaled game area inside the device; with view_scale 1.5 on 1080x1920 and
		// a 640x960 screen, this gives 960x1440 at x=60, y=240.
		width = screen_width * view_scale;
		height = screen_height * view_scale;
		x = (camera.pixelWidth - width) / 2;
		y = (camera.pixelHeight - height) / 2;
		gcam.GetComponent<Camera>().rect = new Rect(x / camera.pixelWidth, y / camera.pixelHeight, width / camera.pixelWidth, height / camera.pixelHeight);
		// Orthographic size and position return to game units, so drawing again uses screen_width
		// by screen_height coordinates.
		gcam.GetComponent<Camera>().orthographicSize = screen_height / 2;
		gcam.GetComponent<Camera>().transform.position = new Vector3(screen_width / 2, screen_height / 2, 5000);
		setClip(clip_x, 0, screen_width, screen_height);
	}

    // キャプチャー時の描画スクリーンショット削除前の初期化処理的な
    public void screen_capture_delete()
	{
		// Only clears the slot reference.
		tex_tbl[298] = null;
	}
	   

	bool interstitial_req_chk(GameLib app)
	{
		bool	ret = false;
		
		// Any blocking script flag, a finished request or a cancel returns false; otherwise true
		// needs sys_save[70] or a pending request, and also requires ads not to be disabled by
		// purchase.
		if( app.scr_flg[178] != 0 )
		{
			return false;
		}
		
		if( app.scr_flg[78] != 0 )
		{
			return false;
		}


		if( interstitial_request_end_flg != 0 )
		{
			return false;
		}
		
		if( interstitial_request_cancel_flg != 0 )
		{
			return false;
		}

		
		if( app.sys_save[70] != 0 || interstitial_request_flg != 0 ) /* 強制リクエスト */
		{
			if( ad_disable_chk() == false )
			{
				ret = true;
			}
		}

		return ret;
	}


	void interstitial_req(GameLib app, int interstitial_type, int scene = 0)
	{
		// After interstitial_request_end_flg is set, later calls return at once.
		if( interstitial_request_end_flg != 0 )
		{
			return;
		}

		admob_show_interstitial_flg = 0;
		cb_show_interstitial_flg = 0;
		show_interstitial_end_flg = 0;
		
		interstitial_request_wait = 0;
		
		admob_show_interstitial_scene = scene;
		// A cancel clears the pending and cancel flags and returns without setting the end flag.
		if( interstitial_request_cancel_flg != 0 )
		{
			interstitial_request_flg = 0;
			interstitial_request_cancel_flg = 0;
			return;
		}

		if( app.sys_save[70] != 0 || interstitial_request_flg != 0 )
		{
			if( ad_disable_chk() == false )
			{
				// sys_save[71] chooses which show flag is raised (0 sets
				// admob_show_interstitial_flg), and a 5-second timeout is set.
				if( app.sys_save[71] == 0 )
				{
					admob_show_interstitial_flg = 1;
				}
				else
				{
					cb_show_interstitial_flg = 1;
				}
				ChartboostMain.GetInstance().set_timeout(5.0d);
			}
		}
		// Reached whether or not a show flag was raised; marks the request done.
		interstitial_request_flg = 0;
		interstitial_request_end_flg = 1;
	}

	void interstitial_load_request(GameLib app, int ignore_flg = 0, int scene = 0)
	{
		if( app.sys_save[70] != 0 || ignore_flg != 0 )
		{
			if( ad_disable_chk() == false )
			{
				// sys_save[71] is zeroed just before the test, so this path calls
				// RequestInterstitial.
				app.sys_save[71] = 0;
				
				app.sys_save[71] = 0;
				if( app.sys_save[71] == 0 )
				{
					ChartboostMain.GetInstance().RequestInterstitial(scene);
				}
				else
				{
					ChartboostMain.GetInstance().cb_cache_interstitial();
				}
			}
		}
	}

	bool ad_disable_chk()
	{
		bool	ret;

		// True when Binding reports the given item as bought; the ad members here then skip their
		// requests and shows.
		ret = (Binding.priritec_buy_item_chk("kemcoit01240000") != false );
		
		return ret;
	}
	
	
	void ad_banner_show(GameLib app)
	{
		if( ad_disable_chk() == false )
		{
			// Only phases 13, 34, 12, 41 and 40, with no cancel, auto event or blocking script
			// flag, reach the banner logic; any other combination falls through to hide the
			// banner.
			if( app.sys_save[70] != 0 || app.gamPha == 13 || app.gamPha == 34 || app.gamPha == 7 )
			{
				if( app.gamPha == 13 || app.gamPha == 34 || app.gamPha == 12 || app.gamPha == 41 || app.gamPha == 40 )
				{
					if(
						ad_banner_request_cancel == 0 
						&& app.auto_eve_chk_set_flg == 0 
						&& app.scr_flg[66] == 0 
						&& app.scr_flg[178] == 0 
					  )
					{
						// A queued request while offline, with no battle or map banner override,
						// hides the banner, shows the offline view and drops the request.
						if( ad_banner_request_flg != 0 )
						{
							if( btl_ad_banner_show_flg == 0 || btl_ad_banner_show_flg == 9997 )
							{
								if( map_ad_banner_show_flg == 0 )
								{
									if( network_act_chk(0) == false )
									{
										ChartboostMain.GetInstance().HideBanner();
										Binding.offline_bunner_view_on();
										ad_banner_request_flg = 0;
									}
								}
							}

							if( ad_banner_request_flg != 0 )
							{
								// Sent only after ad_dt_next, with position flg-1; afterwards the
								// banner shows until now+5.5s and the next send waits until
								// now+6.7s.
								if( System.DateTime.Compare(System.DateTime.Now, ad_dt_next) > 0 )
								{
									ad_banner_request_dat = ad_banner_request_flg - 1;
									ChartboostMain.GetInstance().RequestBanner(ad_banner_request_dat, ad_banner_request_size, ad_banner_request_scene);
									ad_banner_request_flg = 0;

									ad_dt = System.DateTime.Now;
									ad_dt = ad_dt.AddSeconds(5.5d);
									ad_dt_next = ad_dt.AddSeconds(1.2d);
								}
							}
						}
						else
						{
							// && binds first: the show path runs outside phases 34 and 12, or when
							// a battle or map banner flag asks for it.
							if( app.gamPha != 34 && app.gamPha != 12 || btl_ad_banner_show_flg == 1 || btl_ad_banner_show_flg == 9997 || map_ad_banner_show_flg == 1 || map_ad_banner_show_flg == 2 )
							{
								if( ChartboostMain.GetInstance().get_ad_banner_stat() != 2 )
								{
									int	show = 1;
									
									if( btl_ad_banner_show_flg == 0 || btl_ad_banner_show_flg == 9997 )
									{
										if( map_ad_banner_show_flg == 0 )
										{
											if( network_act_chk(0) == false )
											{
												ChartboostMain.GetInstance().HideBanner();
												Binding.offline_bunner_view_on();
												show = 0;
											}
											else
											{
												Binding.offline_bunner_view_off();
											}
										}
									}
									
									
									// Once ad_dt passes, the banner is not shown this frame and,
									// if online, a refresh at position 1 is queued.
									if( System.DateTime.Compare(System.DateTime.Now, ad_dt) > 0 )
									{
										show = 0;
										if( network_act_chk(0) != false )
										{
											ad_banner_request_flg = 2;
										}
									}
									if( show != 0 )
									{
										if( ChartboostMain.GetInstance().IsAliveBanner() == true )
										{
											ChartboostMain.GetInstance().ShowBanner();
										}
									}
								}
								else
								{
									// Status 2 re-queues a request when online, or shows the
									// offline view when there is no battle or map override.
									if( network_act_chk(0) != false )
									{
										ad_banner_request_flg = 2;
									}
									else
									{
										if( btl_ad_banner_show_flg == 0 || btl_ad_banner_show_flg == 9997 )
										{
											if( map_ad_banner_show_flg == 0 )
											{
												Binding.offline_bunner_view_on();
											}
										}
									}
								}
							}
							else
							{
								ChartboostMain.GetInstance().HideBanner();
								if( btl_ad_banner_show_flg == 0 && map_ad_banner_show_flg == 0 || btl_ad_banner_show_flg == 9999 )
								{
									Binding.offline_bunner_view_off();
								}
							}
						}
						// Returning here keeps the hide below from running for these phases.
						return;
					}
				}
				
				ChartboostMain.GetInstance().HideBanner();
				if( btl_ad_banner_show_flg == 0 && map_ad_banner_show_flg == 0 )
				{
					Binding.offline_bunner_view_off();
				}
			}
		}
	}

	int ad_banner_request(GameLib app, int pos, int size = 0, int scene = 0)
	{
		// Any queued request is cleared first; position is stored plus one so that 0 means none,
		// e.g. pos 0 is stored as 1. Returns 1 only when queued.
		ad_banner_request_flg = 0;
		if( app.sys_save[70] != 0 && ad_disable_chk() == false )
		{
			ad_banner_request_flg = pos + 1;
			ad_banner_request_size = size;
			ad_banner_request_scene = scene;
			return 1;
		}
		return 0;
	}

	void ad_banner_hide(GameLib app)
	{
		// Destroys the banner rather than hiding it.
		ChartboostMain.GetInstance().DestroyBanner();
	}

	static public void closeRewardBasedVideo()
	{
		GameLib wk = Glb.Wk.game_system.gameLibWork;

		// Static, so it reaches the work through Glb.Wk; a value of 1 in scr_hensu[47] marks a
		// video as requested, and closing it records result 3.
		if( wk.scr_hensu[47] == 1 )
		{
			setResultRewardBasedVideo( 3 );
		}
	}

	static public void setResultRewardBasedVideo(int data)
	{
		GameLib wk = Glb.Wk.game_system.gameLibWork;

		// Storing a result also clears the loaded flag in scr_hensu[46].
		wk.scr_hensu[47] = (short)data;
		setLoadedRewardBasedVideo(0);
	}

	static public void setLoadedRewardBasedVideo(int data)
	{
		GameLib wk = Glb.Wk.game_system.gameLibWork;

		wk.scr_hensu[46] = (short)data;
	}

	private bool isRequestRewardBasedVideo(int idx, int data)
	{
		bool	ret = false;

		// True only for index 47 with value 1.
		if( idx == 47 )
		{
			if( data == 1 )
			{
				ret = true;
			}
		}

		return ret;
	}

	private void requestDownloadRewardBasedVideo(GameLib app, int map_num)
	{
		// Both flags are reset on every call; only map 999 with sys_save[140] 0 and an existing
		// ChartboostMain instance requests a video.
		setLoadedRewardBasedVideo(0);
		setResultRewardBasedVideo(0);

		if( map_num == 999 )
		{
			if( app.sys_save[140] == 0 )
			{
				if( ChartboostMain.GetInstance() != null )
				{
					ChartboostMain.GetInstance().RequestRewardBasedVideo();
				}
			}
		}
	}

	private void countupDokodemoBtlMap()
	{
		GameLib app = Glb.Wk.game_system.gameLibWork;

		// Counter stops at 9999.
		if( app.scr_hensu[45] < 9999 )
		{
			app.scr_hensu[45]++;
		}
	}

	int crack_chk()
	{
		int		ret;

		// The plugin is reset before the call and ended after it; jump_web_page2 and otoiawase_req
		// use the same pairing.
		Binding.priritec_plugin_reset();
		ret = Binding.crack_chk();
		Binding.priritec_plugin_end();

		return ret;
	}

	int xplay_chk()
	{
		int		ret;

		ret = Binding.xplay_chk();

		return ret;
	}

	int xplay_key_chk()
	{
		int		ret;

		ret = Binding.xplay_key_chk();

		return ret;
	}

	bool network_act_chk(int mode)
	{
		// Mode 0 refreshes the cached network_act; any other mode returns the last cached value.
		if( mode == 0 )
		{
			network_act = Binding.netWorkCheck();
		}
		return network_act;
	}

	private int jump_web_page2( string url, string err_url )
	{
		int		ret;

		Binding.priritec_plugin_reset();
		ret = Binding.jump_web_page2( url, err_url );
		Binding.priritec_plugin_end();

		return ret;
	}

	private void otoiawase_req()
	{
		Binding.priritec_plugin_reset();
		Binding.otoiawase_req( "AD01240000" );
		Binding.priritec_plugin_end();
	}

	private void news_window_init()
	{
		news_flg = 0;
	}

	private void news_window_ctrl()
	{
		int	x;
		int y;

		// Opens once, 4 px right of view_x and 100 px above the bottom; news_flg blocks reopening,
		// and the plugin reset here is ended by the release methods.
		if( news_flg == 0 )
		{
			x = (int)( view_x + 4 );
			y = camera.pixelHeight - 100;

			news_flg = 1;
			Binding.priritec_plugin_reset();
			Binding.news_req( x, y );
		}
	}

	public void news_window_release()
	{
		// Runs only while the window is open, then clears news_flg so a second release does
		// nothing.
		if( news_flg != 0 )
		{
			Binding.news_release();
			Binding.priritec_plugin_end();
			news_flg = 0;
		}
	}

	public void news_window_release2()
	{
		// Same as news_window_release but closes through news_release2.
		if( news_flg != 0 )
		{
			Binding.news_release2();
			Binding.priritec_plugin_end();
			news_flg = 0;
		}
	}
}
