/*
 * Provides the drawing helpers and frame entry points of the game class. Line, rectangle, circle
 * and gradient primitives pick a mode flag from shared_data.alpha_mode, and button and icon
 * widgets register touch regions. appCanvas does the one-time setup and paint runs once per frame.
 * The *Half methods map alpha_mode 0, 1 and any other value to flags 1, 2 and 3, and pass them to
 * *Poly methods, which break shapes into _drawLine or fillTrianglePoly calls. appCanvas must run
 * first, because paint returns early while _init_flg is 0 and no error code is set. paint then
 * draws the scene or the error screen, masks the area outside the 640x960 canvas and steps the ad
 * display state machines.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

using System.Xml.Schema;




//MainFrame.java用

public partial class gameSystem
{
	
	/// <summary>
	/// Player name source for Japanese builds; appCanvas copies exactly its first 7 entries into
	/// ply_name_tbl, so it needs at least 7.
	/// </summary>
	private static string[] chr_name_tbl = { "Alan", "Bea", "Carl", "Dana", "Eli", "Fay", "Gus" };
	/// <summary>
	/// Player name source used when japan is false; it must also hold at least 7 entries.
	/// </summary>
	private static string[] e_chr_name_tbl = { "Alan", "Bea", "Carl", "Dana", "Eli", "Fay", "Gus" };
	
	
	/// <summary>
	/// With no rotation and no flip it uses the plain polygon path; otherwise it passes ang and
	/// hanten on to the rotated path.
	/// </summary>
	private void drawTexHalf(gameSystem.GameLib app, UnityEngine.Texture tex, int x, int y, int z, int w, int h, int tx, int ty, int tw, int th, int ang, int hanten)
	{
		if (ang == 0 && hanten == 0)
		{
			if (shared_data.alpha_mode == 0)
			{
				drawTexPoly(app, tex, x, y, z, w, h, tx, ty, tw, th, 1);
			}
			else
			{
				if (shared_data.alpha_mode == 1)
				{
					drawTexPoly(app, tex, x, y, z, w, h, tx, ty, tw, th, 2);
				}
				else
				{
					drawTexPoly(app, tex, x, y, z, w, h, tx, ty, tw, th, 3);
				}
			}
		}
		else
		{
			if (shared_data.alpha_mode == 0)
			{
				drawTexPolyAng(app, tex, x, y, z, w, h, tx, ty, tw, th, 1, ang, hanten);
			}
			else
			{
				if (shared_data.alpha_mode == 1)
				{
					drawTexPolyAng(app, tex, x, y, z, w, h, tx, ty, tw, th, 2, ang, hanten);
				}
				else
				{
					drawTexPolyAng(app, tex, x, y, z, w, h, tx, ty, tw, th, 3, ang, hanten);
				}
			}
		}
	}
	
	private void drawTexNorHalf(gameSystem.GameLib app, UnityEngine.Texture tex, int x, int y, int z, int w, int h, int tx, int ty, int tw, int th)
	{
		if (shared_data.alpha_mode == 0)
		{
			drawTexNorPoly(app, tex, x, y, z, w, h, tx, ty, tw, th, 1);
		}
		else
		{
			if (shared_data.alpha_mode == 1)
			{
				drawTexNorPoly(app, tex, x, y, z, w, h, tx, ty, tw, th, 2);
			}
			else
			{
				drawTexNorPoly(app, tex, x, y, z, w, h, tx, ty, tw, th, 3);
			}
		}
	}
	
	private void drawTexPoly(gameSystem.GameLib app, UnityEngine.Texture tex, int x, int y, int z, int w, int h, int tx, int ty, int tw, int th, int flg)
	{
		return;
	}
	
	private void drawTexPolyAng(gameSystem.GameLib app, UnityEngine.Texture tex, int x, int y, int z, int w, int h, int tx, int ty, int tw, int th, int flg, int ang, int hanten)
	{
		return;
		
	}
	
	private void drawTexNorPoly(gameSystem.GameLib app, UnityEngine.Texture tex, int x, int y, int z, int w, int h, int tx, int ty, int tw, int th, int flg)
	{
		return;
	}
	
	/// <summary>
	/// An ang of 0 takes the cheaper axis-aligned outline; any other value goes through the rotated
	/// corner path.
	/// </summary>
	private void drawRectHalf(gameSystem.GameLib app, int x, int y, int z, int w, int h, int color, int ang)
	{
		if (ang == 0)
		{
			if (shared_data.alpha_mode == 0)
			{
				drawRectPoly(app, x, y, z, w, h, color, 1);
			}
			else
			{
				if (shared_data.alpha_mode == 1)
				{
					drawRectPoly(app, x, y, z, w, h, color, 2);
				}
				else
				{
					drawRectPoly(app, x, y, z, w, h, color, 3);
				}
			}
		}
		else
		{
			if (shared_data.alpha_mode == 0)
			{
				drawRectPolyAng(app, x, y, z, w, h, color, 1, ang);
			}
			else
			{
				if (shared_data.alpha_mode == 1)
				{
					drawRectPolyAng(app, x, y, z, w, h, color, 2, ang);
				}
				else
				{
					drawRectPolyAng(app, x, y, z, w, h, color, 3, ang);
				}
			}
		}
	}
	
	/// <summary>
	/// Draws the outline as four edges clockwise from the top-left corner, each through
	/// drawLinePoly, so every edge gets the same colour.
	/// </summary>
	private void drawRectPoly(gameSystem.GameLib app, int x, int y, int z, int w, int h, int color, int flg)
	{
		drawLinePoly(x, y, x + w, y, z, color, flg);
		drawLinePoly(x + w, y, x + w, y + h, z, color, flg);
		drawLinePoly(x + w, y + h, x, y + h, z, color, flg);
		drawLinePoly(x, y + h, x, y, z, color, flg);
	}
	
	private void drawRectPolyAng(gameSystem.GameLib app, int x, int y, int z, int w, int h, int color, int flg, int ang)
	{
		int[] p;
		// Corners run x to x+w and y down to y-h, so this rectangle extends in the opposite y
		// direction from drawRectPoly.
		p = new int[]{x, y, x + w, y, x + w, y - h, x, y - h};
		
		if (ang != 0)
		{
			// The angle is negated and then wrapped into 0..359: 30 becomes -30 and then 330, and
			// -400 becomes 400 and then 40.
			ang *= -1;
			for (;;)
			{
				if (ang >= 360)
				{
					ang -= 360;
				}
				else
				{
					break;
				}
			}
			for (;;)
			{
				if (ang < 0)
				{
					ang += 360;
				}
				else
				{
					break;
				}
			}
			
			//P0
			app.e_pos[0] = p[0];
			app.e_pos[1] = p[1];
			spr_rotate2(ang, x + (w >> 1), y - (h >> 1), app.e_pos);
			p[0] = app.e_pos[0];
			p[1] = app.e_pos[1];
			
			//P1
			app.e_pos[0] = p[2];
			app.e_pos[1] = p[3];
			spr_rotate2(ang, x + (w >> 1), y - (h >> 1), app.e_pos);
			p[2] = app.e_pos[0];
			p[3] = app.e_pos[1];
			
			//P2
			app.e_pos[0] = p[4];
			app.e_pos[1] = p[5];
			spr_rotate2(ang, x + (w >> 1), y - (h >> 1), app.e_pos);
			p[4] = app.e_pos[0];
			p[5] = app.e_pos[1];
			
			//P3
			app.e_pos[0] = p[6];
			app.e_pos[1] = p[7];
			spr_rotate2(ang, x + (w >> 1), y - (h >> 1), app.e_pos);
			p[6] = app.e_pos[0];
			p[7] = app.e_pos[1];
		}
		
		// Edges join the possibly rotated corners in order P0-P1-P2-P3 and back to P0, closing the
		// quad.
		drawLinePoly(p[0], p[1], p[2], p[3], z, color, flg);
		drawLinePoly(p[2], p[3], p[4], p[5], z, color, flg);
		drawLinePoly(p[4], p[5], p[6], p[7], z, color, flg);
		drawLinePoly(p[6], p[7], p[0], p[1], z, color, flg);
		
		return;
	}
	
	private void drawLineHalf(gameSystem.GameLib app, int x, int y, int x2, int y2, int z, int color)
	{
		if (shared_data.alpha_mode == 0)
		{
			drawLinePoly(x, y, x2, y2, z, color, 1);
		}
		else
		{
			if (shared_data.alpha_mode == 1)
			{
				drawLinePoly(x, y, x2, y2, z, color, 2);
			}
			else
			{
				drawLinePoly(x, y, x2, y2, z, color, 3);
			}
		}
	}
	
	private void drawLinePoly(int x, int y, int x2, int y2, int z, int color, int flg)
	{
		// Splits a 0xRRGGBB int into its red, green and blue bytes, with 0 as the fourth argument;
		// for example 0x12AB34 gives 0x12, 0xAB and 0x34.
		setColor((int)((uint)color >> 16) & 0xFF, (int)((uint)color >> 8) & 0xFF, (int)((uint)color >> 0) & 0xFF, 0);
		_drawLine(x, y, x2, y2);
		
		return;
	}
	
	private void drawCircleHalf(gameSystem.GameLib app, int rx, int ry, int cen_x, int cen_y, int z, int color, int fast_angle, int angle_max)
	{
		if (shared_data.alpha_mode == 0)
		{
			drawCirclePoly(rx, ry, cen_x, cen_y, z, color, fast_angle, angle_max, 1);
		}
		else
		{
			if (shared_data.alpha_mode == 1)
			{
				drawCirclePoly(rx, ry, cen_x, cen_y, z, color, fast_angle, angle_max, 2);
			}
			else
			{
				drawCirclePoly(rx, ry, cen_x, cen_y, z, color, fast_angle, angle_max, 3);
			}
		}
	}
	
	private void drawCirclePoly(int rx, int ry, int cen_x, int cen_y, int z, int color, int fast_angle, int angle_max, int flg)
	{
		int angle;
		int angle2;
		int dx;
		int dy;
		int dx2;
		int dy2;
		
		// Steps by KEY_DIR_4 and includes angle_max, so the last chord ends at angle_max +
		// KEY_DIR_4; an angle_max below fast_angle draws nothing.
		for (angle = fast_angle; angle <= angle_max; angle += KEY_DIR_4)
		{
			angle2 = angle + KEY_DIR_4;
			// cos_get and sin_get return fixed-point values scaled by _KEY_DIR_2, so dividing by
			// it turns them into pixel offsets for radii rx and ry.
			dx = (int)(cos_get(angle) * rx / _KEY_DIR_2);
			dy = (int)(sin_get(angle) * ry / _KEY_DIR_2);
			dx2 = (int)(cos_get(angle2) * rx / _KEY_DIR_2);
			dy2 = (int)(sin_get(angle2) * ry / _KEY_DIR_2);
			drawLinePoly(dx + cen_x, dy + cen_y, dx2 + cen_x, dy2 + cen_y, z, color, flg);
		}
		
		return;
	}
	
	private void fillCircleHalf(gameSystem.GameLib app, int rx, int ry, int cen_x, int cen_y, int z, int color, int fast_angle, int angle_max)
	{
		if (shared_data.alpha_mode == 0)
		{
			fillCirclePoly(rx, ry, cen_x, cen_y, z, color, fast_angle, angle_max, 1);
		}
		else
		{
			if (shared_data.alpha_mode == 1)
			{
				fillCirclePoly(rx, ry, cen_x, cen_y, z, color, fast_angle, angle_max, 2);
			}
			else
			{
				fillCirclePoly(rx, ry, cen_x, cen_y, z, color, fast_angle, angle_max, 3);
			}
		}
	}
	
	/// <summary>
	/// Fills a pie of the ellipse as a fan of triangles, each from two adjacent rim points to the
	/// centre, using the same angle stepping as drawCirclePoly.
	/// </summary>
	private void fillCirclePoly(int rx, int ry, int cen_x, int cen_y, int z, int color, int fast_angle, int angle_max, int flg)
	{
		int angle;
		int angle2;
		int dx;
		int dy;
		int dx2;
		int dy2;
		
		for (angle = fast_angle; angle <= angle_max; angle += KEY_DIR_4)
		{
			angle2 = angle + KEY_DIR_4;
			dx = (int)(cos_get(angle) * rx / _KEY_DIR_2);
			dy = (int)(sin_get(angle) * ry / _KEY_DIR_2);
			dx2 = (int)(cos_get(angle2) * rx / _KEY_DIR_2);
			dy2 = (int)(sin_get(angle2) * ry / _KEY_DIR_2);
			fillTrianglePoly(dx + cen_x, dy + cen_y, dx2 + cen_x, dy2 + cen_y, cen_x, cen_y, z, color, flg);
		}
		
		return;
	}
	
	/// <summary>
	/// Fan fill whose colour fades from col to col2 across 20 slices; it works with float angles
	/// shifted by -90 before they are truncated for the sine and cosine lookups.
	/// </summary>
	private void fillCirclePoly2(int rx, int ry, int cen_x, int cen_y, int z, int col, int col2, float fast_angle, float angle_max, int flg)
	{
		float angle;
		float angle2;
		int dx;
		int dy;
		int dx2;
		int dy2;
		int r;
		int g;
		int b;
		
		int r2;
		int g2;
		int b2;
		
		int r_now;
		int g_now;
		int b_now;
		
		float div;
		int i;
		
		r = (int)((uint)col >> 16) & 0xFF;
		g = (int)((uint)col >> 8) & 0xFF;
		b = (int)((uint)col >> 0) & 0xFF;
		
		r2 = (int)((uint)col2 >> 16) & 0xFF;
		g2 = (int)((uint)col2 >> 8) & 0xFF;
		b2 = (int)((uint)col2 >> 0) & 0xFF;
		
		fast_angle -= 90;
		angle_max -= 90;
		
		// The sweep is cut into 20 equal slices: 0..360 becomes -90..270 with div = 18.
		div = (angle_max - fast_angle) / 20f;
		
		angle = fast_angle;
		// Runs at most 21 times; the i cap stops float drift from adding extra slices, and angle2
		// is clamped so no slice passes angle_max.
		for (i = 0; i <= 20 && angle <= angle_max; )
		{
			angle2 = angle + div;
			if (angle2 > angle_max)
			{
				angle2 = angle_max;
			}
			
			// Integer interpolation by i/20: with r = 0 and r2 = 200, slice 10 gets r_now = 100.
			r_now = r + (((r2 - r) * i) / 20);
			g_now = g + (((g2 - g) * i) / 20);
			b_now = b + (((b2 - b) * i) / 20);
			
			dx = (int)(cos_get((int)angle) * rx / _KEY_DIR_2);
			dy = (int)(sin_get((int)angle) * ry / _KEY_DIR_2);
			dx2 = (int)(cos_get((int)angle2) * rx / _KEY_DIR_2);
			dy2 = (int)(sin_get((int)angle2) * ry / _KEY_DIR_2);
			
			fillTrianglePoly(dx + cen_x, dy + cen_y, dx2 + cen_x, dy2 + cen_y, cen_x, cen_y, z, (r_now<<16) + (g_now<<8) + b_now, flg);
			angle += div;
			i++;
		}
		
		return;
	}
	
	/// <summary>
	/// Builds a filled rounded rectangle from three strips and four quarter-ellipse fans; corner
	/// sizes larger than the box are clamped to it first.
	/// </summary>
	private void fillRoundRectPoly(gameSystem.GameLib app, int w, int h, int rw, int rh, int x, int y, int z, int color, int flg)
	{
		if (rw > w)
		{
			rw = w;
		}
		
		if (rh > h)
		{
			rh = h;
		}
		
		int rw2 = rw / 2;
		int rh2 = rh / 2;
		
		// For w=100, h=60 and rw=rh=20: the top strip is 80x10 at x+10, the middle is 100x40 at
		// y+10, and the bottom is 80x10 at y+50.
		fillRectPoly(x + rw2, y, z, w - rw, rh2, color, flg);
		fillRectPoly(x, y + rh2, z, w, h - rh, color, flg);
		fillRectPoly(x + rw2, y + h - rh2, z, w - rw, rh2, color, flg);
		
		// Each corner fan covers a 90-degree range centred inset by the corner radii; the bottom
		// pair is centred one pixel higher (y + h - rh2 - 1).
		fillCirclePoly(rw2, rh2, x + rw2, y + rh2, z, color, 180, 269, flg);
		fillCirclePoly(rw2, rh2, x + w - rw2, y + rh2, z, color, 270, 359, flg);
		fillCirclePoly(rw2, rh2, x + w - rw2, y + h - rh2 - 1, z, color, 0, 89, flg);
		fillCirclePoly(rw2, rh2, x + rw2, y + h - rh2 - 1, z, color, 90, 179, flg);
		
		return;
	}

	private void i3d_flush(gameSystem.GameLib app)
	{
		return;
	}

	/// <summary>
	/// Keeps shared_data.now_col in step with the colour actually set, so other code can read the
	/// current drawing colour.
	/// </summary>
	public void __setColor(gameSystem.GameLib app, int col)
	{
		_setColor(col);
		shared_data.now_col = col;
	}

	private void setHutiColor(gameSystem.GameLib app, int col)
	{
		app.huti_col = col;
	}

	private void setShadowColor(gameSystem.GameLib app, int col)
	{
		app.shadow_col = col;
	}

	/// <summary>
	/// Paints a vertical gradient from col at the top to col2 at the bottom as horizontal bands,
	/// merging rows so that fewer fill calls are made; h must be at least 2 because each step
	/// divides by h - 1.
	/// </summary>
	private void gradation(gameSystem.GameLib app, int x, int y, int w, int h, int col, int col2)
	{
		int r1 = (int)((uint)col >> 16) & 0xFF;
		int g1 = (int)((uint)col >> 8) & 0xFF;
		int b1 = (int)((uint)col >> 0) & 0xFF;
		int r2 = (int)((uint)col2 >> 16) & 0xFF;
		int g2 = (int)((uint)col2 >> 8) & 0xFF;
		int b2 = (int)((uint)col2 >> 0) & 0xFF;
		int i;
		int ii;
		int r;
		int g;
		int b;
		
		int old_col;
		int n;
		int n2;
		int ofx;
		int ofy;
		int hit;
		
		old_col = -1;
		n = 0;
		n2 = 0;
		ofx = 0;
		ofy = 0;
		hit = 0;
		ii = ofy;
		b = ii;
		g = ii;
		r = ii;
		
		for (i = 0; i < h; i++)
		{
			// Linear per-row blend; for example blue 0 to 3 over h = 4 gives b = 0, 1, 2, 3.
			r = r1 + ((r2 - r1) * i) / (h - 1);
			g = g1 + ((g2 - g1) * i) / (h - 1);
			b = b1 + ((b2 - b1) * i) / (h - 1);
			
			n2++;
			// A colour change flushes only every second time (hit toggles 0 to 1 to flush), and
			// the flushed band reaches the current row. In the 4-row example, rows 0-1 are painted
			// blue 0 and rows 2-3 blue 2.
			if (old_col != ((r<<16) | (g<<8) | b<<0))
			{
				if (hit >= 1)
				{
						if (old_col != -1)
						{
							__setColor(app, old_col);
							_fillRect(x, y + n, w, n2);
						}
						else
						{
							__setColor(app, (r<<16) | (g<<8) | (b));
							_drawLine(x, y, x + w - 1, y);
						}
					// The next band starts below the current row, because the row was already
					// covered by the rectangle just filled.
					n = (i + 1);
					n2 = 0;
					hit = 0;
				}
				else
				{
					hit++;
				}
				old_col = (r<<16) | (g<<8) | b<<0;
			}
		}
		
		// Fills the remaining rows after the last flush with the final row's colour; in the 4-row
		// example n2 is 0 here and nothing more is drawn.
		if (n2 != 0)
		{
			__setColor(app, (r<<16) | (g<<8) | b<<0);
			_fillRect(x, y + n, w, n2);
		}

	}

	/// <summary>
	/// Same band-merging gradient as gradation, turned sideways: columns from left to right, with w
	/// at least 2 because each step divides by w - 1.
	/// </summary>
	private void gradationV(gameSystem.GameLib app, int x, int y, int w, int h, int col, int col2)
	{
		int r1 = (int)((uint)col >> 16) & 0xFF;
		int g1 = (int)((uint)col >> 8) & 0xFF;
		int b1 = (int)((uint)col >> 0) & 0xFF;
		int r2 = (int)((uint)col2 >> 16) & 0xFF;
		int g2 = (int)((uint)col2 >> 8) & 0xFF;
		int b2 = (int)((uint)col2 >> 0) & 0xFF;
		int i;
		int ii;
		int r;
		int g;
		int b;
		
		int old_col;
		int n;
		int n2;
		int ofx;
		int ofy;
		int hit;
		
		old_col = -1;
		n = 0;
		n2 = 0;
		ofx = 0;
		ofy = 0;
		hit = 0;
		
		ii = ofy;
		b = ii;
		g = ii;
		r = ii;
		
		for (i = 0; i < w; i++)
		{
			r = r1 + ((r2 - r1) * i) / (w - 1);
			g = g1 + ((g2 - g1) * i) / (w - 1);
			b = b1 + ((b2 - b1) * i) / (w - 1);
			
			n2++;
			if (old_col != ((r<<16) | (g<<8) | b<<0))
			{
				if (hit >= 1)
				{
					if (old_col != -1)
					{
						__setColor(app, old_col);
						// The band spans columns x+n through the current column, across the full
						// height h.
						_fillRect(x + n, y, n2, h);
					}
					else
					{
						__setColor(app, (r<<16) | (g<<8) | (b));
						_drawLine(x, y, x, y + h - 1);
					}
					
					n = (i + 1);
					n2 = 0;
					
					hit = 0;
				}
				else
				{
					hit++;
				}
				
				old_col=(r<<16)|(g<<8)|b<<0;
			}
		}
		
		if (n2 != 0)
		{
			__setColor(app, (r<<16)|(g<<8)|b<<0);
			_fillRect(x + n, y, n2, h);
		}
		
		return;
	}
	
	/// <summary>
	/// Draws a 96x78 framed icon button and registers it as a touch region for key, tagged with idx
	/// so the cursor can target it.
	/// </summary>
	private void draw_ptn_key_icon(gameSystem.GameLib app, int ptn, int x, int y, int key, int idx, int csr)
	{
		int __col;
		int a;
		int b;
		
		int w = 96;
		int h = 78;
		
		__col = 100;
		__setColor(app, 0xFFFFFF);
		setShadowColor(app, 0);
		
		// The icade colour is used only when the button is under the cursor and
		// sys_save[KEY_DIR_17] is set.
		if (icade_active && csr == idx)
		{
			if (app.sys_save[KEY_DIR_17] != 0)
			{
				__col = icade_col_par_get();
			}
		}
		
		a = KEY_DIR_2;
		b = 2;
		
		// Under the same cursor condition the frame switches to style 0x4010 with variant 3
		// instead of KEY_DIR_2 and 2.
		if (csr == idx && app.sys_save[KEY_DIR_17] != 0)
		{
			a = 0x4010;
			b = 3;
		}
		
		window_draw(app, x, y, w, h, a, b, __col);
		draw_ptn(app, ptn, x + KEY_DIR_10, y + KEY_DIR_2);
		
		// The tag call comes before sys_key_req so the region that follows is tied to index idx.
		sys_key_req_num_tag(idx, 1);
		sys_key_req(key, x, y, w, h, 1, 2);
		
		return;
	}
	
	/// <summary>
	/// Text button that is 562 wide, narrowed to 200 for idx 3 and above while
	/// shared_data.crack_flg is 0.
	/// </summary>
	private void draw_ptn_key2(gameSystem.GameLib app, string str, int x, int y, int key, int idx, int csr, int sel, bool active = true)
	{
		int w = 562;
		if (idx >= 3)
		{
			if (shared_data.crack_flg == 0)
			{
				w = 200;
			}
		}
		
		draw_ptn_key_sub(app, str, x, y, w, 72, key, idx, csr, sel, active);
	}
	
	private void draw_ptn_key(gameSystem.GameLib app, string str, int x, int y, int key, int idx, int csr, bool active = true)
	{
		int w = 562;
		draw_ptn_key_sub(app, str, x, y, w, 72, key, idx, csr, 0, active);
	}
	
	/// <summary>
	/// Shared text-button renderer: it draws the frame, then the centred label, then registers the
	/// touch region. Colours set before window_draw apply to the frame, and the label colour is
	/// then reset from active.
	/// </summary>
	private void draw_ptn_key_sub(gameSystem.GameLib app, string str, int x, int y, int w, int h, int key, int idx, int csr, int sel, bool active = true)
	{
		int __col;
		int a;
		int b;
		
		__col = 100;
		__setColor(app, 0xFFFFFF);
		setShadowColor(app, 0);
		
		if (icade_active && csr == idx)
		{
			if (app.sys_save[KEY_DIR_17] != 0)
			{
				__col = icade_col_par_get();
			}
		}
		
		a = KEY_DIR_2;
		b = 2;
		
		//選択中
		if (csr == idx && app.sys_save[KEY_DIR_17] != 0)
		{
			a = 0x4010;
			b = 3;
			
			__setColor(app, 0xFFFF00);
		}
		
		//押している
		if (sel != 0)
		{
			// A pressed button adds 0x8000 to the frame style and greys it, on top of any cursor
			// highlight.
			a |= 0x8000;
			__setColor(app, 0xB4B4B4);
		}
		
		window_draw(app, x, y, w, h, a, b, 100);
		
		if (active)
		{
			__setColor(app, 0xFFFFFF);
		}
		else
		{
			__setColor(app, 0xAFAFAF);
		}
		
		setFont(0, KEY_DIR_18);
		if (japan)
		{
			drawString_sub(app, str, x + w / 2, y + 8 + 10, 9, KEY_DIR_18);
		}
		else
		{
			// Non-Japanese labels are shifted right by 1.5 pixels per character and drawn at size
			// KEY_DIR_14 instead of KEY_DIR_18.
			drawString_sub(app, str, x + w / 2 + 3 * str.Length / 2, y + 8 + 10, 9, KEY_DIR_14);
		}
		// Restores the default font size so later text is not drawn at button size.
		setFont(0, KEY_DIR_10);
		
		sys_key_req_num_tag(idx, 1);
		
		sys_key_req(key, x, y, w, h, 1, 2);
		
		return;
	}

	/// <summary>
	/// One-time setup of the app state: memory, input, random seeds, saved-settings defaults,
	/// lighting, fonts, platform paths and ads. paint draws nothing until _init_flg is set near the
	/// end of this method.
	/// </summary>
	public void appCanvas(gameSystem.GameLib app)
	{
		check_battery(app);
		
		app.init_flg = 0;
		app_mem_init(app);
		gctrl_mem_init(app);
		
		app.offWidth = app._offwidth;
		app.offHeight = app._offheight;
		
		app.sftKeyChg = -1;
		app.sftKeyNum = 0;
		_setSoftLabel(app, 0, string.Empty);
		
		app.sftKeyChg2 = -1;
		app.sftKeyNum2 = 0;
		_setSoftLabel(app, 1, string.Empty);

			
		app.joy = app.joyTrg = app.joyOld = app.joyCnt = app.joyCntPad = app.joyCntPadCnt = app.joy_wait = app.joy_mem = app.joyPad = 0;
		app.key_stat = 0;
		app.srnd_num = 13;
		
		// These are the well-known xorshift128 default seeds, placed in slot 0 of each state
		// array.
		app.srnd_x[0] = 123456789;
		app.srnd_y[0] = 362436069;
		app.srnd_z[0] = 521288629;
		
		app.srnd_w[0] = 88675123;
		app.srnd_push_idx = 0;
		
		// Seeds slot 1 from the current millisecond plus one, giving a value in 1..1000, so it is
		// never 0.
		set_seed(app, 1, System.DateTime.Now.Millisecond + 1);
		
		app.sysTim = 0;
		app.gamPha = 0;
		app.gamMod = 0;
		app.errNum = 0;
		app.datIni = 0;
		
		app.fonty = 0;
		
		app.fontHeight = KEY_DIR_1;
		
		app.get_res_mode = 0;
		app.get_res_mode_idx = 0;
		
		setHutiColor(app, 0);
		
		setFont(0, KEY_DIR_10);
		
		app.scrn_width = app.width;
		app.scrn_height = app.height;
		
		int i;
		
		app.trans_mode = 0;
		
		app.nearest_mode = 0;
		
		app.color_kye_mode = 1;
		
		app.sync_time = 90;
		
		app.cut_cancel_flg = 0;
		for (i = 0; i < 78; i++)
		{
			app.img_type_tbl[i] = 0;
		}
		
		app.intFlg = app._intEve = false;
		
		// Clears sys_save before the defaults below, so any index not set here starts at 0.
		for (i = 0; i < SYS_KEY_BUTTON_ON; i++)
		{
			app.sys_save[i] = 0;
		}
		
		app.sys_save[2] = KEY_DIR_26;
		
		app.sys_save[KEY_DIR_12] = 60;
		app.sys_save[KEY_DIR_13] = 0;
		app.sys_save[4] = 0;
		
		app.sys_save[3] = 1;
		app.sys_save[6] = 1;
		
		app.sys_save[KEY_DIR_5] = 0;
		app.sys_save[KEY_DIR_6] = 0;
		app.sys_save[KEY_DIR_7] = 1;
		
		app.sys_save[KEY_DIR_8] = 1;
		app.sys_save[KEY_DIR_9] = 0;
		app.sys_save[KEY_DIR_10] = 0;
		
		app.sys_save[KEY_DIR_11] = 1;
		app.sys_save[KEY_DIR_15] = 1;
		app.sys_save[KEY_DIR_30] = 100;
		
		app.sys_save[157] = 0;
		app.sys_save[KEY_DIR_MENU] = 1;
		app.sys_save[KEY_DIR_23] = 1;
		
		app.sys_save[KEY_DIR_ANA_ALL4] = 0;
		app.sys_save[KEY_SENSOR_INIT] = 2;
		app.sys_save[KEY_DIR_ALL] = 1; //全体マップ表示
		app.sys_save[KEY_DIR_MAX] = 1;
		app.sys_save[61] = 1;
		app.sys_save[65] = 1;
		app.sys_save[USER_KEY_BUTTON_MAX] = 1;
		
		app.sys_save[88] = 0;
		
		// Copies each slot-1 random state into sys_save as 4-byte values at offsets 110, 114, 118
		// and 122; this runs after set_seed, so the values come from that call.
		bdat_set(app, app.sys_save, 110, (int)(app.srnd_x[1] & (uint)0xffffffff), 4);
		bdat_set(app, app.sys_save, 114, (int)(app.srnd_y[1] & (uint)0xffffffff), 4);
		bdat_set(app, app.sys_save, 118, (int)(app.srnd_z[1] & (uint)0xffffffff), 4);
		bdat_set(app, app.sys_save, 122, (int)(app.srnd_w[1] & (uint)0xffffffff), 4);
		
		app.sys_save[130] = 0;
		app.sys_save[131] = 1;
		app.sys_save[132] = 1;
		
		app.sys_save[137] = 0;
		app.sys_save[138] = 1;
		app.sys_save[139] = 2;
		app.sys_save[72] = 1; //クレジット
		
		icade_btn_data_init();
		
		app._init_flg = 1;
		
		app.item_chk_cnt = 1;
		
		app.map_reload_flg = 0;
		
		app.draw_tex_scale = 100;
		
		app.enco_chk_flg = 0;
		app.keep_data_chk_start = 0;
		
		app.gage_disp_flg = 0;
		
		app.map_op_del_flg = false;
		
		app.gamPhaMem = 0;
		
		app.draw_req_alpha = 100;
		kakin_point_henkou = false;
		
		for (i = 0; i < SYS_KEY_BUTTON_ON; i++)
		{
			shared_data.all_img[i] = -1;
			img_load_type[i] = 0;
		}
		
		font_init();
			
		app.shadow_use_flg = false;
		
		//ディレクショナルライトを探して、
		//DirectionalLightコンポーネントを取得し、
		//直接参照しやすいように変数へ格納しておく
		app.light_obj = GameObject.Find("Directional light");
		app.d_light = app.light_obj.GetComponent<Light>();
		
		app.map_loop_worp_flg = false;
		
		// When hard_shadow_chk(0) returns 0, shadows are turned off and the light's intensity is
		// set to zero.
		if (hard_shadow_chk(0) == 0)
		{
			app.d_light.shadows = LightShadows.None;
			app.d_light.intensity = 0.0f;
			app.shadow_use_flg = false;
		}
		
		app.efe_end_next_pha = 0;
		
		if (japan)
		{
			for (i = 0; i < 7; i++)
			{
				app.ply_name_tbl[i] = chr_name_tbl[i];
			}
		}
		else
		{
			for (i = 0; i < 7; i++)
			{
				app.ply_name_tbl[i] = e_chr_name_tbl[i];
			}
		}
		
		movie_loop_cnt = 0;
		back_draw_cnt = 0;
		menu_stat_img_set_flg = 0;
		
		// DayOfWeek gives 0 for Sunday up to 6 for Saturday, which fits in the sbyte.
		app.boot_day_type = (sbyte)(int)System.DateTime.Now.DayOfWeek;
		app.btl_admob_cnt = 0;
		
		// The package name and storage paths are read between plugin init and end, and g2d_init
		// runs after that.
		Binding.exe_plugin_init();
		setPackageName(Binding.package_name);
		sdcard_path = Binding.sdcard_path;
		mem_path = Binding.mem_path;
		pack_name = Binding.package_name;
		Binding.exe_plugin_end();
		
		g2d_init(screen_width, screen_height);
		
		ios_flg = 0;
		
		otoiawase_wait = 0;
		
		news_window_init();
		
		game_center_ctrl_init(app);
		
		analytics_init();
		
		ChartboostMain.GetInstance().cb_cache_interstitial();
		
		ad_banner_request_dat = 1;
		// A banner is requested and then hidden straight away, so it is loaded but not visible
		// until shown later.
		ChartboostMain.GetInstance().RequestBanner(AdInterstitialTarget.none, (int)AdBannerPosition.Bottom, ad_banner_request_dat);
		ChartboostMain.GetInstance().HideBanner();
		
		init_eve_field_map_tbl(app);
		initKakinShop(app, 0);
		initNotifySaveNow(app);
		initThanksDialog(app);
		
		initImgCtrl();
		initLockJoy();
		
		version_data_init();
		
		return;
	}
	
	/// <summary>
	/// Per-frame entry point: it adjusts timing after a suspend, handles the end, resume and
	/// uninitialised states, draws the game or error screen, masks outside the canvas, and advances
	/// the ad state machines.
	/// </summary>
	public void paint(gameSystem.GameLib app)
	{
		if (app.startGameTime != 0 && app.suspendTime != 0)
		{
			// Moves startGameTime forward by the time spent suspended, so elapsed game time leaves
			// out the pause: start 1000, suspended at 5000 and now 8000 gives a new start of 4000.
			long startGameTime = currentTimeMillis();
			startGameTime -= app.suspendTime;
			
			if (startGameTime < 0)
			{
				startGameTime = 0;
			}
			
			startGameTime += app.startGameTime;
			
			//おかしな値になったら復帰
			if (startGameTime < 0)
			{
				startGameTime = app.startGameTime;
				if (startGameTime < 0)
				{
					startGameTime = currentTimeMillis();
				}
			}
			
			app.startGameTime = startGameTime;
			
			app.suspendTime = 0;
			
			// Input is cleared so keys held while suspended do not fire on resume.
			key_buf_clear();
			
			app.joy = app.joyTrg = app.joyOld = app.joyCnt = app.joyCntPad = app.joyCntPadCnt = app.joy_wait = app.joy_mem = app.joyNowTrg = app.joyPad = 0L;
		}
		

			// Once the end sequence has passed its first frame, only a black screen and the end
			// dialog are drawn.
			if (app.game_end_flg > 1)
			{
				__setColor(app, 0);
				_fillRect(0, 0, 640, 960);

				req_flush(1);
				g2d_req_init(layer_zoom[cam_layer]);
				draw_end_dialog(app);
				return;
			}
			
			// Resuming from pause uses up this frame: it marks the map for redraw and holds input
			// for 5 frames. It then returns, leaving the screen untouched during a title return,
			// gauge or dialog and clearing it to black otherwise.
			if (shared_data.err_code == 0 && app.Pause_flg != 0)
			{
				app.map_rewrite_flg = 1;
				app.joy_wait = 5;
				
				app.Pause_flg = 0;
				
				
				if (app.gamPha == 10)
				{
					app.pause_bgm_flg = 1;
				}
				
				vib_time_set(app, 99);
				
				if (app.ret_title != 0 || app.draw_gage_flg != 0 || app.dialogFlg != 0)
				{
					if (app.ret_title != 0)
					{
						app.ret_title = 2;
					}
					return;
				}
				
				__setColor(app, 0);
				_fillRect(0, 0, 640, 960);
				
				return;
			}
			
			if (shared_data.err_code == 0 && app._init_flg == 0)
			{
				return;
			}

		
		if (shared_data.err_code == 0)
		{
				int c;
				
				if (app.dialogFlg != 0 || app.draw_gage_flg == 0)
				{
					// paint_sub_flg guards against paint_sub being entered again while it is still
					// running.
					if (app.paint_sub_flg == 0)
					{
						app.paint_sub_flg = 1;
						paint_sub(app);
						app.paint_sub_flg = 0;
					}
				}
				else
				{
					draw_gage(app, app.draw_gage_len);
				}
		}
		else
		{
			app.not_flip_cnt = 0;
			_paint_err(app);
		}
		
		// The first end frame draws a full-screen overlay and moves to state 2, so later frames
		// take the end-dialog branch above.
		if (app.game_end_flg == 1)
		{
			fillRectRGB(0, 0, 640, 960, int.MinValue, 0, 1);
			app.game_end_flg = 2;
		}
		
		// Clipping is turned off so the black strips can cover the margins beyond the 640x960
		// canvas offset by screen_ofx and screen_ofy.
		clip_enable_flg = false;
		
		__setColor(app, 0);
		_fillRect(-screen_ofx - 10, -screen_ofy - 10, screen_width + KEY_DIR_6, 10);
		_fillRect(-screen_ofx - 10, 960 + screen_ofy, screen_width + KEY_DIR_6, 10);
		_fillRect(-screen_ofx - 10, -screen_ofy, 11, screen_height);
		_fillRect(640 + screen_ofx, -screen_ofy, 10, screen_height);
		
		clip_enable_flg = true;
		
		// Interstitial flow: 1 requests and shows (then 2), 3 requests a rewarded video (then 4),
		// and no network gives 9999. interstitial_request_wait delays every step and is shared
		// with the flow below.
		if (admob_show_interstitial_flg != 0)
		{
			if (interstitial_request_wait > 0)
			{
				interstitial_request_wait--;
			}
			else
			{
				if (admob_show_interstitial_flg == 3)
				{
					if (!(network_act_chk(0)))
					{
						admob_show_interstitial_flg = 9999;
						ChartboostMain.GetInstance().reset_timeout();
					}
					else
					{
						admob_show_interstitial_flg = 4;
						if ((UnityEngine.Object) ChartboostMain.GetInstance() != (UnityEngine.Object)null)
						{
							ChartboostMain.GetInstance().RequestRewardBasedVideo();
						}
					}
				}
				else
				{
					if (admob_show_interstitial_flg == 1)
					{
						if (!(network_act_chk(0)))
						{
							admob_show_interstitial_flg = 9999;
							ChartboostMain.GetInstance().reset_timeout();
						}
						else
						{
							ChartboostMain.GetInstance().ShowReqInterstitial();
							admob_show_interstitial_flg = 2;
						}
					}
				}
				
				if (admob_show_interstitial_flg == 2)
				{
					// While in state 2, a status other than SUCCESS ends the flow; otherwise
					// ShowInterstitial is called again each frame.
					if (!(ChartboostMain.GetInstance().get_ad_interstitial_stat() == ChartboostMain.CHARTBOOST_CB_STAT.SUCCESS))
					{
						admob_show_interstitial_flg = 0;
						ChartboostMain.GetInstance().reset_timeout();
					}
					else
					{
						ChartboostMain.GetInstance().ShowInterstitial(admob_show_interstitial_scene);
					}
				}
				else if (admob_show_interstitial_flg == 9999)
				{
					// State 9999 draws an overlay sprite and a full-screen touch region on
					// KEY_DIR_31, and stays there until show_interstitial_end_flg is set.
					Vector2 uv_rd2 = new Vector2(0.75097656f, 1.1103516f);
					SprReqSubF(shared_data.all_img[KEY_DIR_24], -64, -88, -1, -1, -1, -1, 0, 0, uv_rd2.x, uv_rd2.y, 0, -1, 0, 100, 100);
					
					sys_key_req(KEY_DIR_31, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
					
					if (show_interstitial_end_flg != 0)
					{
						admob_show_interstitial_flg = 0;
						show_interstitial_end_flg = 0;
					}
				}
			}
		}
		
		if (cb_show_interstitial_flg != 0)
		{
			if (interstitial_request_wait > 0)
			{
				interstitial_request_wait--;
			}
			else
			{
				if (cb_show_interstitial_flg == 1)
				{
					if (!(network_act_chk(0)))
					{
						cb_show_interstitial_flg = 9999;
						ChartboostMain.GetInstance().reset_timeout();
					}
					else
					{
						ChartboostMain.GetInstance().cb_show_interstitial();
						cb_show_interstitial_flg = 2;
					}
				}
				
				if (cb_show_interstitial_flg == 9999)
				{
					Vector2 uv_rd2 = new Vector2(0.75097656f, 1.1103516f);
					SprReqSubF(shared_data.all_img[KEY_DIR_24], -64, -88, -1, -1, -1, -1, 0, 0, uv_rd2.x, uv_rd2.y, 0, -1, 0, 100, 100);
					
					sys_key_req(KEY_DIR_31, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
					
					if (show_interstitial_end_flg != 0)
					{
						cb_show_interstitial_flg = 0;
						show_interstitial_end_flg = 0;
					}
				}
				else
				{
					if (!(ChartboostMain.GetInstance().get_cb_interstitial_stat() == ChartboostMain.CHARTBOOST_CB_STAT.SUCCESS))
					{
						cb_show_interstitial_flg = 0;
						ChartboostMain.GetInstance().reset_timeout();
					}
					else
					{
						if (ChartboostMain.GetInstance().chk_timeout())
						{
							cb_show_interstitial_flg = 0;
							ChartboostMain.GetInstance().reset_timeout();
						}
					}
				}
			}
		}

		// Map banner flow: 1 checks the network and starts a timer; 2 waits for at most 5 seconds
		// of Time.time or for a banner event; 9999 shows the offline overlay. When the flow drops
		// back to 0, the banner is requested.
		if (map_ad_banner_show_flg != 0)
		{
			if (map_ad_banner_show_flg == 1)
			{
				if (!(network_act_chk(0)))
				{
					map_ad_banner_show_flg = 9999;
				}
				else
				{
					map_ad_banner_show_flg = 2;
					app.time_f = Time.time;
				}
			}
			else
			{
				if (map_ad_banner_show_flg == 2)
				{
					if ((Time.time - app.time_f) >= 5.0f)
					{
						map_ad_banner_show_flg = 0;
					}
					else
					{
						if (ChartboostMain.GetInstance().get_ad_banner_event() >= 1)
						{
							ChartboostMain.GetInstance().clr_ad_banner_event();
							map_ad_banner_show_flg = 0;
						}
					}
				}
				else
				{
					if (map_ad_banner_show_flg == 9999)
					{
						Vector2 uv_rd2 = new Vector2(0.75097656f, 1.1103516f);
						SprReqSubF(shared_data.all_img[KEY_DIR_24], -64, -88, -1, -1, -1, -1, 0, 0, uv_rd2.x, uv_rd2.y, 0, -1, 0, 100, 100);
						
						sys_key_req(KEY_DIR_31, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
						
						if (map_ad_banner_show_end_flg != 0)
						{
							map_ad_banner_show_flg = 0;
							map_ad_banner_show_end_flg = 0;
						}
					}
				}
			}
			
			if (map_ad_banner_show_flg == 0)
			{
				app.time_f = 0.0f;
				ad_banner_request(app, 1, 0, 0);
			}
		}
		
		// The battle banner uses only the offline overlay here and does not register the
		// full-screen touch region.
		if (btl_ad_banner_show_flg == 9999)
		{
			Vector2 uv_rd2 = new Vector2(0.75097656f, 1.1103516f);
			SprReqSubF(shared_data.all_img[KEY_DIR_24], -64, -88, -1, -1, -1, -1, 0, 0, uv_rd2.x, uv_rd2.y, 0, -1, 0, 100, 100);
		}
		
		// Runs every frame, whatever state the flows above are in.
		ad_banner_show(app);
		
		return;
	}

}
