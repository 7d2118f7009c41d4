using System;

using UnityEngine;

//-------------------------------------------------------
// Drawing, text and maths called by the game code
//-------------------------------------------------------
public partial class gameSystem {
	//================================
	// Set the draw colour (0xRRGGBB)
	//================================
	private void _setColor(int rgb)
	{
		setColor(rgb);
	}
	//================================
	// Fill a rectangle in the draw colour
	//================================
	private void _fillRect(int x, int y, int w, int h)
	{
		if (draw_pos_bai_flg != 0){
			x *= 2;
			y *= 2;
			w *= 2;
			h *= 2;
		}
		x += shared_data.sys_2d_ofs_x;
		y += shared_data.sys_2d_ofs_y;
		__fillRect(x,y,w,h);
	}
	//================================
	// Fill a rectangle with an ARGB colour (top byte is the alpha)
	// alpha_mode 1 adds, any other mode blends; z and flg are not used
	//================================
	public void fillRectRGB(int x, int y, int w, int h, int argb, int z, int flg)
	{
		if (draw_pos_bai_flg != 0){
			x *= 2;
			y *= 2;
			w *= 2;
			h *= 2;
		}
		x += shared_data.sys_2d_ofs_x;
		y += shared_data.sys_2d_ofs_y;

		int blend = Glb.Def.SPR_BLEND_NORMAL;
		if (shared_data.alpha_mode == 1){
			blend = Glb.Def.SPR_BLEND_ADD;
		}
		fillRect_halfRGB(x,y,w,h,argb & 0x00ffffff,(argb >> 24) & 255,blend);
	}
	//================================
	// Gradation box from col_top to col_btm, alphas in percent
	// vec 0 is top to bottom, otherwise left to right
	//================================
	private void fillRectGradationRGB(int x, int y, int w, int h, int col_top, int col_btm, int alpha_top, int alpha_btm, int vec)
	{
		if (draw_pos_bai_flg != 0){
			x *= 2;
			y *= 2;
			w *= 2;
			h *= 2;
		}
		x += shared_data.sys_2d_ofs_x;
		y += shared_data.sys_2d_ofs_y;

		int blend = Glb.Def.SPR_BLEND_NORMAL;
		if (shared_data.alpha_mode == 1){
			blend = Glb.Def.SPR_BLEND_ADD;
		}
		fill_gradation(x,y,w,h,col_top,col_btm,alpha_top,alpha_btm,blend,vec);
	}
	//================================
	// 1-pixel line in the draw colour
	//================================
	private void _drawLine(int x0, int y0, int x1, int y1)
	{
		if (draw_pos_bai_flg != 0){
			x0 *= 2;
			y0 *= 2;
			x1 *= 2;
			y1 *= 2;
		}
		x0 += shared_data.sys_2d_ofs_x;
		y0 += shared_data.sys_2d_ofs_y;
		x1 += shared_data.sys_2d_ofs_x;
		y1 += shared_data.sys_2d_ofs_y;
		drawLine(x0,y0,x1,y1);
	}
	//================================
	// Draw colour as 0xAARRGGBB (for the polygon path)
	//================================
	private int draw_col_argb()
	{
		int a = (int)(req_col2.a * 255.0f + 0.5f);
		int r = (int)(req_col2.r * 255.0f + 0.5f);
		int g = (int)(req_col2.g * 255.0f + 0.5f);
		int b = (int)(req_col2.b * 255.0f + 0.5f);
		return ((a & 255) << 24) | ((r & 255) << 16) | ((g & 255) << 8) | (b & 255);
	}
	//================================
	// Rounded rectangle in the draw colour; arc = box size gives an ellipse
	//================================
	private void fillRoundRect(int x, int y, int w, int h, int rw, int rh)
	{
		fillRoundRectPoly(w,h,rw,rh,x,y,0,draw_col_argb(),1);
	}
	private void drawRoundRect(int x, int y, int w, int h, int rw, int rh)
	{
		drawRoundRectPoly(w,h,rw,rh,x,y,0,draw_col_argb(),1);
	}
	//================================
	// Colour of a polygon vertex: 0xRRGGBB, or 0xAARRGGBB with a non-zero alpha byte
	//================================
	private Color poly_col_get(int color)
	{
		int a = (color >> 24) & 255;
		if (a == 0){
			a = 255;
		}
		return new Color(((color >> 16) & 255)/255.0f , ((color >> 8) & 255)/255.0f , (color & 255)/255.0f , a/255.0f);
	}
	//================================
	// Filled rectangle with a colour table (1 colour, or one per corner TL,TR,BR,BL)
	// turned by ang degrees about its centre; flg 2 adds, 1 and 3 blend
	//================================
	private void drawPoly_col(int x, int y, int w, int h, int ang, int[] color_tbl, int col_cnt, int flg)
	{
		int i;
		if ((w <= 0) || (h <= 0) || (col_cnt <= 0)){
			return;
		}
		if (draw_pos_bai_flg != 0){
			x *= 2;
			y *= 2;
			w *= 2;
			h *= 2;
		}
		x += shared_data.sys_2d_ofs_x;
		y += shared_data.sys_2d_ofs_y;

		int blend = Glb.Def.SPR_BLEND_NORMAL;
		if (flg == 2){
			blend = Glb.Def.SPR_BLEND_ADD;
		}
		Color[] col = new Color[4];
		for (i=0;i<4;i++){
			col[i] = poly_col_get(color_tbl[i % col_cnt]);
		}
		ang %= 360;
		if (ang == 0){
			fillRect((float)x,(float)y,(float)w,(float)h,blend,col[0],col[1],col[2],col[3]);
			return;
		}
		// Corners turned about the centre, then drawn as two triangles
		int[] dot = new int[] { x, y,  x + w, y,  x + w, y + h,  x, y + h };
		int[] pos = new int[2];
		for (i=0;i<8;i+=2){
			pos[0] = dot[i];
			pos[1] = dot[i+1];
			spr_rotate2(ang, x + (w >> 1), y + (h >> 1), pos);
			dot[i] = pos[0];
			dot[i+1] = pos[1];
		}
		fillTriangle(dot[0],dot[1], dot[2],dot[3], dot[4],dot[5], blend, col[0],col[1],col[2]);
		fillTriangle(dot[4],dot[5], dot[6],dot[7], dot[0],dot[1], blend, col[2],col[3],col[0]);
	}
	//================================
	// Rotated filled rectangle (flg from alpha_mode, see fillRectHalfAng)
	//================================
	private void fillRectPolyAng(int x, int y, int z, int wh, int ht, int color, int flg, int ang)
	{
		int[] color_tbl = new int[] { color };
		drawPoly_col(x, y, wh, ht, ang, color_tbl, color_tbl.Length, flg);
	}
	//================================
	// Filled triangles from a position table (x0,y0,x1,y1,x2,y2 each) starting at ofs;
	// vertex n takes color_tbl[n % col_cnt]
	//================================
	private void drawTriangle_col(int[] pos_tbl, int pos_cnt, int ofs, int[] color_tbl, int col_cnt, int flg)
	{
		int i, n;
		float[] p = new float[6];
		if (col_cnt <= 0){
			return;
		}
		int blend = Glb.Def.SPR_BLEND_NORMAL;
		if (flg == 2){
			blend = Glb.Def.SPR_BLEND_ADD;
		}
		for (i=ofs, n=0; i+6 <= pos_cnt; i+=6, n+=3){
			for (int j=0;j<6;j++){
				int v = pos_tbl[i+j];
				if (draw_pos_bai_flg != 0){
					v *= 2;
				}
				if ((j & 1) == 0){
					v += shared_data.sys_2d_ofs_x;
				}else{
					v += shared_data.sys_2d_ofs_y;
				}
				p[j] = v;
			}
			fillTriangle(p[0],p[1], p[2],p[3], p[4],p[5], blend,
				poly_col_get(color_tbl[n % col_cnt]),
				poly_col_get(color_tbl[(n+1) % col_cnt]),
				poly_col_get(color_tbl[(n+2) % col_cnt]));
		}
	}
	//================================
	// Turn the point (pos[0],pos[1]) by ang degrees about (cx,cy), in place
	//================================
	private void spr_rotate2(int ang, int cx, int cy, int[] pos)
	{
		long dx = pos[0] - cx;
		long dy = pos[1] - cy;
		long c = cos_get(ang);
		long s = sin_get(ang);
		// 16.16 fixed point, rounded to the nearest pixel
		pos[0] = cx + (int)((dx * c - dy * s + 32768) >> 16);
		pos[1] = cy + (int)((dx * s + dy * c + 32768) >> 16);
	}
	//================================
	// Map-sheet cell (wx,wy,szx,szy) of texture tex_idx at x,y
	//================================
	private void drawAtPointMapBuff_Write(int tex_idx, int x, int y, int wx, int wy, int szx, int szy, int mode)
	{
		drawAtPointMapBuff_Write_id(tex_idx, x, y, wx, wy, szx, szy, mode);
	}
	//================================
	// Same cell drawn at dw x dh (mini map)
	//================================
	private void drawAtPointMapBuff_WriteScale(int tex_idx, int x, int y, int wx, int wy, int szx, int szy, int dw, int dh, int mode)
	{
		if ((szx <= 0) || (szy <= 0)){
			return;
		}
		float sx = (float)dw / szx;
		float sy = (float)dh / szy;
		if (draw_pos_bai_flg != 0){
			x *= 2;
			y *= 2;
		}
		if (draw_cut_bai_flg != 0){
			wx *= 2;
			wy *= 2;
			szx *= 2;
			szy *= 2;
		}
		if (mode != 0){
			x += (shared_data.sys_2d_ofs_x + shared_data.offwidth);
			y += (shared_data.sys_2d_ofs_y + shared_data.offheight);
		}
		if (tex_idx == -1){
			return;
		}
		UnityEngine.Color col = new UnityEngine.Color(1, 1, 1, 1);
		drawImage(tex_idx, x, y, wx, wy, szx, szy,
				sx, sy, 0, 0, 0,
				col, col, col, col, 0, 0);
	}
	//================================
	// Whole image of all_img slot num at x,y
	//================================
	private void java__drawImageNum(int num, int x, int y)
	{
		int tno = shared_data.all_img[num];
		if (tno == -1){
			return;
		}
		IdrawImageNumCut(num, x, y, 0, 0, Iget_image_width(tno), Iget_image_height(tno));
	}
	//================================
	// Put texture read_idx on every material of 3-D object obj_idx
	// flg 0 takes the texture off; the additive parts (KasanMaterialChk) keep their own
	//================================
	public void set_material(int obj_idx, int read_idx, int dblend, int flg, int reset_mode)
	{
		int i, j;
		GameObject obj = cobj_data_obj[obj_idx];
		if ((obj == null) || (read_idx < 0) || (tex_tbl[read_idx] == null)){
			return;
		}
		Renderer[] rend = obj.GetComponentsInChildren<Renderer>();
		for (i=0;i<rend.Length;i++){
			Material[] mat = rend[i].materials;
			for (j=0;j<mat.Length;j++){
				if (KasanMaterialChk(mat[j].name) != 0){
					continue;
				}
				if (flg != 0){
					mat[j].mainTexture = tex_tbl[read_idx];
				}else{
					mat[j].mainTexture = null;
				}
			}
		}
		cobj_tex_del_flg[read_idx] = false;
	}

	//================================
	// Font size: returns the size in use; size 999 only asks
	//================================
	public int setFont(int type, int size)
	{
		int old = font_size;
		if (size != 999){
			font_size = size;
		}
		return old;
	}
	//================================
	// String at x,y / centred on x
	//================================
	private void _drawStringWidth(string str, int x, int y)
	{
		_drawString(str, x, y);
	}
	private void _drawStringWidthCenter(string str, int x, int y)
	{
		drawStringCenter(str, x, y);
	}
	//================================
	// Soft-key label of slot 0/1 ("" clears it)
	//================================
	private void _setSoftLabel(GameLib app, int idx, string str)
	{
		app.soft_label[idx] = str;
		// A new label drops the slot's button (cock_waku_draw); paint_sub sets the new one
		app.c_menu_return[idx] = 0;
	}

	//================================
	// Sine / cosine of a degree angle (360 to a circle), 65536 = 1.0
	//================================
	private int sin_get(int deg)
	{
		deg %= 360;
		if (deg < 0){
			deg += 360;
		}
		return (int)Math.Round(Math.Sin(deg * Math.PI / 180.0) * 65536.0);
	}
	private int cos_get(int deg)
	{
		return sin_get(deg + 90);
	}
	//================================
	// Angle 0..4095 from (x1,y1) to (x2,y2); 0 is +x, 1024 is +y
	//================================
	private int search_deg4096(int x1, int y1, int x2, int y2)
	{
		int dx = x2 - x1;
		int dy = y2 - y1;
		if ((dx == 0) && (dy == 0)){
			return 0;
		}
		int deg = (int)Math.Round(Math.Atan2(dy, dx) * 4096.0 / (Math.PI * 2.0));
		while (deg < 0){
			deg += 4096;
		}
		while (deg >= 4096){
			deg -= 4096;
		}
		return deg;
	}
	//================================
	// Distance between two points, whole pixels
	//================================
	private int get_distance(int x1, int y1, int x2, int y2)
	{
		long dx = x2 - x1;
		long dy = y2 - y1;
		return (int)Math.Sqrt((double)(dx * dx + dy * dy));
	}
}
