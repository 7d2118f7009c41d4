using System;

using UnityEngine;

#if UNITY_IOS
using UnityEngine.iOS;
#endif

#if UNITY_ANDROID
using UnityEngine.Android;
#endif

//-------------------------------------------------------
// システム
//-------------------------------------------------------
public partial class gameSystem {
	//================================
	// OpenGL風に線を描画する
	//================================
	private void drawLine(float x0,float y0, float x1,float y1, Color col,
		float h, int flg)
	{
		x1 += 0;
		x0 += 0;
		y1 -= h/2.0f - 0.5f;
		y0 -= h/2.0f - 0.5f;
		int i;
		float num;
		num = (float)Math.Sqrt((x1-x0)*(x1-x0)+(y1-y0)*(y1-y0)) + 1.4f;
		float x2,y2;
		x2 = x0+num;
		y2 = y0+h;
		float tan = (float)(Math.Atan2((double)(y0-y1),(double)(x1-x0))/0.017453292519943295);
		set_vert(req_vert[req_cnt],
			x0			, y0 ,
			x2			, y0 ,
			x2			, y2 ,
			x0			, y2
		);
		if (tan != 0){
			roll_vert(req_vert[req_cnt],tan, x0+0.5f, y0+h/2.0f);
		}
		for (i=0;i<4;i++){
			req_col[req_cnt][i] = col;
		}
		req_vcnt[req_cnt] = 4;
		req_flg[req_cnt] = flg;
		req_cnt++;
	}
	private void drawLine(float x0,float y0, float x1,float y1, Color col){
		drawLine(x0,y0,x1,y1,col,1.0f,0);
	}
	//================================
	// クリッピング領域の設定(描画用)
	//================================
	private void setClip(int x, int y, int sx, int sy)
	{
		if (x < - screen_ofx){
			sx += x - - screen_ofx;
			x = - screen_ofx;
		}
		if (y < - screen_ofy){
			sy += y - - screen_ofy;
			y = - screen_ofy;
		}
		if (x+sx > screen_width){
			sx = screen_width-x;
		}
		if (y+sy > screen_height){
			sy = screen_height-y;
		}
		clip_x = x;
		clip_y = y;
		clip_w = sx;
		clip_h = sy;
	}
	//================================
	// クリッピング領域の設定(描画用 ※あふれチェックはなし)
	//================================
	private void setClip2(int x, int y, int sx, int sy)
	{
		clip_x = x;
		clip_y = y;
		clip_w = sx;
		clip_h = sy;
	}
	//================================
	// クリッピング領域を保存する
	//================================
	private void setClipPush()
	{
		save_clip[save_clip_idx][0] = clip_x;
		save_clip[save_clip_idx][1] = clip_y;
		save_clip[save_clip_idx][2] = clip_w;
		save_clip[save_clip_idx][3] = clip_h;
		save_clip_idx++;
	}
	//================================
	// クリッピング領域を戻す
	//================================
	private void setClipPop()
	{
		save_clip_idx--;
		setClip(save_clip[save_clip_idx][0],save_clip[save_clip_idx][1],save_clip[save_clip_idx][2],save_clip[save_clip_idx][3]);
	}
	//================================
	// 図形表示の終端をリクエスト
	//================================
	public void req_end()
	{
		int num = cam_layer;
		if (num > 1){
			num--;
		}
		end_cam_layer = num;
	}

	//================================
	// 色の設定
	//================================
	private void setColor(int rgb)
	{
		req_col2 = new Color(((rgb >> 16) & 255)/255.0f , ((rgb >> 8) & 255)/255.0f , ((rgb) & 255)/255.0f , 1.0f);
	}
	private void setColor(int rgb , int a)
	{
		req_col2 = new Color(((rgb >> 16) & 255)/255.0f , ((rgb >> 8) & 255)/255.0f , ((rgb) & 255)/255.0f , a/255.0f);
	}
	// Components 0..255. The fourth value is not read (the one caller, drawLinePoly, passes 0):
	// the colour stays opaque like setColor(rgb).
	private void setColor(int r , int g , int b , int a)
	{
		setColor(((r & 255) << 16) | ((g & 255) << 8) | (b & 255));
	}
	//================================
	// テクスチャの横幅獲得
	//================================
	private int ptn_getWidth(int num)
	{
		if (num >= 200){
			num -= 200;
			return gameLibWork.all_ptn[num*4+2];
		}
		return tex_getWidth(num);
	}
	//================================
	// テクスチャの縦幅獲得
	//================================
	private int ptn_getHeight(int num)
	{
		if (num >= 200){
			num -= 200;
			return gameLibWork.all_ptn[num*4+3];
		}
		return tex_getHeight(num);
	}
	//================================
	// 画像描画(拡大率・透明度指定)
	//================================
	private void _drawImage_f(int num , int x, int y, float perx , float pery, float alpha,float rgb_alpha)
	{
		int tno;//テクスチャ番号
		float sx,sy,tx,ty;
		if (num >= 200){
			num-=200;
			tno = shared_data.all_img[(int)gameLibWork.all_idx[num]];
			sx = gameLibWork.all_ptn[num*4+2];
			sy = gameLibWork.all_ptn[num*4+3];
			tx = gameLibWork.all_ptn[num*4+0];
			ty = gameLibWork.all_ptn[num*4+1];
		}else{
			tno = num;
			sx = ptn_getWidth(num);
			sy = ptn_getHeight(num);
			tx = 0;
			ty = 0;
		}
		Color col = new Color(rgb_alpha,rgb_alpha,rgb_alpha,alpha);
		drawImage(tno, x, y, tx,ty, sx,sy,
				perx, pery,0,0,0,
				col ,col ,col ,col , 0 , 0);
	}
	private void _drawImage(int num , int x, int y, int perx , int pery, int alpha,int rgb_alpha)
	{
		_drawImage_f(num,x,y,perx/100.0f,pery/100.0f,alpha/100.0f,rgb_alpha/100.0f);
	}
	private void _drawImage(int num , int x, int y, int perx , int pery)
	{
		_drawImage(num ,x,y,perx,pery,100,100);
	}
	private void _drawImage(int num , int x, int y)
	{
		_drawImage(num ,x,y,100,100);
	}
	private void _drawImageCenter(int num , int x, int y)
	{
		x -= ptn_getWidth(num)/2;
		_drawImage(num ,x,y);
	}

	//================================
	// 矩形描画
	//================================
	private void fillRect(int x, int y, int w, int h , int flg)
	{
		fillRect(x,y,w,h,flg,req_col2,req_col2,req_col2,req_col2);
	}
	private void __fillRect(int x, int y, int w, int h )
	{
		fillRect(x,y,w,h,0);
	}
	private void fillRect_half(int x, int y, int w, int h ,int alpha)
	{
		Color col = new Color(req_col2.r , req_col2.g , req_col2.b , alpha/100.0f);
		fillRect(x,y,w,h,0,col,col,col,col);
	}
	private void fillRect_halfRGB(int x, int y, int w, int h ,int rgb,int alpha,int blend)
	{
		float r,g,b;
		r = ((rgb >> 16) & 255)/255.0f;
		g = ((rgb >>  8) & 255)/255.0f;
		b = ((rgb >>  0) & 255)/255.0f;

		Color col = new Color(r,g,b,alpha/255.0f);

		int flg = 0;
		if (blend == Glb.Def.SPR_BLEND_ADD){
			flg = 16;
		}

		fillRect(x,y,w,h,flg,col,col,col,col);
	}
	private void fill_gradation(int x, int y, int w, int h , int rgb0,int rgb1,int alpha0,int alpha1,int blend,int vec)
	{
		Color col0 = new Color(((rgb0 >> 16) & 255)/255.0f,((rgb0 >>  8) & 255)/255.0f ,((rgb0 >>  0)& 255)/255.0f,alpha0/100.0f);
		Color col1 = new Color(((rgb1 >> 16) & 255)/255.0f,((rgb1 >>  8) & 255)/255.0f ,((rgb1 >>  0)& 255)/255.0f,alpha1/100.0f);

		int flg = 0;
		if (blend == Glb.Def.SPR_BLEND_ADD){
			flg = 16;
		}

		if (vec == 0){
			fillRect(x,y,w,h,flg,col0,col0,col1,col1);
		}else{
			fillRect(x,y,w,h,flg,col0,col1,col1,col0);
		}
	}
	//================================
	// 空の矩形
	//================================
	private void drawRect(int x,int y,int w,int h){
		drawRect(x,y,w,h,req_col2);
	}
	//================================
	// OpenGL風の線
	//================================
	private void drawLine(int x0,int y0,int x1,int y1){
		drawLine(x0,y0,x1,y1,req_col2);
	}
	private void drawLineWidth(int x,int y,int w){
		drawLine(x,y,x+w-1,y);
	}
	private void drawLineHeight(int x,int y,int h){
		drawLine(x,y,x,y+h-1);
	}

	//================================
	// font初期化
	//================================
	private void font_init()
	{
		set_font_type(0);
	}
	//================================
	// フォントタイプ設定
	//================================
	private void set_font_type(int type)
	{
		switch(type){
		case 0:
			if (japan){
				font_size = KEY_DIR_6;
			}else{
				font_size = KEY_DIR_4;
			}
			break;
		case 1:
			if (japan){
				font_size = 14;
			}else{
				font_size = KEY_DIR_SC_DN;
			}
			break;
		}
	}
	private void set_font_type_eng(int size)
	{
		if (japan == false){
			font_size = size;
		}
	}
	private void set_font_type2(int size)
	{
		if (japan){
			font_size = size - 2;
		}else{
			font_size = size - 4;
		}
	}
	//================================
	// 文字列描画・サブ処理
	//================================
	private int drawString_sub(string str,int x,int y,bool write_flg,int moji_max)
	{
		string tmp = string.Empty;
		int moji_cnt = 0;
		int row;
		Color col = req_col2;
		if (str == null){
			return 0;
		}

		for (row = 0;row < str.Length;row++){
			char c = str[row];

			if (moji_cnt < moji_max){
				tmp += c;
				moji_cnt++;
			}
			if (moji_cnt >= moji_max){
				break;
			}
		}
		//……２バイト文字による横幅あわせが含まれるかもなので、ここで一括表示
		if (tmp != string.Empty){
			if (write_flg){
				drawString_wt(tmp,x,y);
			}
			x += str_getWidth(tmp);
		}
		req_col2 = col;
		return x;
	}
	//================================
	// 文字列描画
	//================================
	private void drawString(string str,int x,int y)
	{
		drawString_sub(str, x, y, true, 255);
	}
	//================================
	// 文字列描画(内部処理)
	//================================
	private void drawString_wt(string str,int x,int y)
	{
		if (bold_flg && (bold_type == 1)){
			Color col = new Color(
				((bold_col >> 16) & 255)/255.0f,
				((bold_col >>  8) & 255)/255.0f,
				((bold_col >>  0) & 255)/255.0f,
				1.0f
			);

			tex_font_req(str,x-1,y  , col);
			tex_font_req(str,x+1,y  , col);
			tex_font_req(str,x  ,y-1, col);
			tex_font_req(str,x  ,y+1, col);
		}
		tex_font_req (str,x,y, req_col2);
	}
	//================================
	// 文字列描画(中央)
	//================================
	private void _drawStringCenter(string str,int x,int y)
	{
		x -= str_getWidth(str)/2;
		drawString(str,x,y);
	}
	//================================
	// 文字列描画(右詰め)
	//================================
	private void drawStringRight(string str,int x,int y)
	{
		x -= str_getWidth(str);
		drawString(str,x,y);
	}

	//================================
	// 文字を描画する
	//================================
	private void draw_dynamic_str_tex(int tno, float x, float y , float sx, float sy, Color col , int flg, CharacterInfo cinfo, int font_idx)
	{
		float xx,yy,xz,yz,wid,hei;
		float add_hei = 0.5f;

		wid = cinfo.vert.x;
		yy =  cinfo.vert.y;
		xz =  cinfo.width;
		hei = 32.0f;
		x -= (float)draw_pofs;
		y -= (float)draw_pofs;

		xz += (float)draw_pofs;
		hei += (float)draw_pofs;
		UnityEngine.Rect uv = cinfo.uv;
		UnityEngine.Rect vert = cinfo.vert;
		bool flip = cinfo.flipped;
		x += vert.x * sx;
		y -= vert.y * sx;
		xx = x+vert.width*sx;
		yy = y-vert.height*sy;

		FontStrReqPos fontStrReqPos = new FontStrReqPos();
		fontStrReqPos.x = x;
		fontStrReqPos.y = y;
		fontStrReqPos.r = xx;
		fontStrReqPos.b = yy;
		fontStrReqPos.col = col;
		fontStrReqPos.flg = flg;
		fontStrReqPos.str = ((char)cinfo.index).ToString();
		fontStrReqPos.cx = clip_x;
		fontStrReqPos.cy = clip_y;
		fontStrReqPos.cw = clip_w;
		fontStrReqPos.ch = clip_h;
		fontStrReqPos.font_idx = font_idx;
		font_str_req_dict.Add(req_cnt, fontStrReqPos);
		req_cnt++;
	}
	private void dynamic_font_pos_recalc()
	{
		if (font_render_flg == 0){
			foreach (FontStrReqPos data in font_str_req_dict.Values){
				tex_font_res[data.font_idx].RequestCharactersInTexture(data.str);
			}
		}

		foreach (int key in font_str_req_dict.Keys)
		{
			FontStrReqPos data = font_str_req_dict[key];

			CharacterInfo cinfo;
			if (tex_font_res[data.font_idx].GetCharacterInfo(data.str[0],out cinfo)){
				Rect uv = cinfo.uv;
				float add_hei = 0.5f;
				float clip_l,clip_r,clip_u,clip_d;
				clip_l = clip_r = clip_u = clip_d = 0;

				if (data.x < data.cx){
					clip_l = data.cx - data.x;
					data.x = data.cx;
				}
				if (data.y < data.cy){
					clip_u = data.cy - data.y;
					data.y = data.cy;
				}
				if (data.r > (data.cx + data.cw)){
					clip_r = data.r - (data.cx + data.cw);
					data.r = data.cx + data.cw;
				}
				if (data.b > (data.cy + data.ch)){
					clip_d = data.b - (data.cy + data.ch);
					data.b = data.cy + data.ch;
				}

				int gid = 299+data.font_idx;
				req_tno[key] = gid;
				set_vert(req_vert[key],
					data.x, data.y,
					data.r, data.y,
					data.r,  data.b+add_hei,
					data.x, data.b+add_hei
				);
				if (cinfo.flipped){
					add_hei /= tex_tbl[gid].width;
					if (clip_l != 0) clip_l /= tex_tbl[gid].height;
					if (clip_u != 0) clip_u/= tex_tbl[gid].width;
					if (clip_r != 0) clip_r /= tex_tbl[gid].height;
					if (clip_d != 0) clip_d /= tex_tbl[gid].width;
					req_uv[key][0] = new Vector2(uv.x + uv.width - clip_u, uv.y - clip_l);
					req_uv[key][1] = new Vector2(uv.x + uv.width - clip_u, uv.y + uv.height + clip_r);
					req_uv[key][2] = new Vector2(uv.x - add_hei + clip_d, uv.y + uv.height + clip_r );
					req_uv[key][3] = new Vector2(uv.x - add_hei + clip_d, uv.y - clip_l );
				}else{
					add_hei /= tex_tbl[gid].height;
					if (clip_l != 0) clip_l /= tex_tbl[gid].width;
					if (clip_u != 0) clip_u/= tex_tbl[gid].height;
					if (clip_r != 0) clip_r /= tex_tbl[gid].width;
					if (clip_d != 0) clip_d /= tex_tbl[gid].height;
					req_uv[key][0] = new Vector2(uv.x + clip_l	, uv.y + uv.height + clip_u);
					req_uv[key][1] = new Vector2(uv.x + uv.width - clip_r	, uv.y + uv.height + clip_u );
					req_uv[key][2] = new Vector2(uv.x + uv.width - clip_r	, uv.y + add_hei - clip_d );
					req_uv[key][3] = new Vector2(uv.x + clip_l	, uv.y + add_hei - clip_d);
				}
				for (int i=0;i<4;i++){
					req_col[key][i] = data.col;
				}
				req_vcnt[key] = 4;
				req_flg[key] = (1 | data.flg);
			}
		}

		font_str_req_dict.Clear();
	}

	//#################################
	//# ３Ｄ用
	//#################################
	//================================
	// 3d用の初期化
	//================================
	private void g3d_init()
	{
	}
	//================================
	// 3d用のカメラ初期化
	//================================
	private void g3d_camera_init(float x,float y,float w,float h,float near , float far)
	{
		gcam.GetComponent<Camera>().depth = cam_layer;
		gcam.GetComponent<Camera>().cullingMask = 1 << cam_layer;

		gcam.GetComponent<Camera>().rect = new Rect(x / camera.pixelWidth,
			y / camera.pixelHeight,
			w / camera.pixelWidth,
			h / camera.pixelHeight
		);
		gcam.GetComponent<Camera>().orthographic = true;
		gcam.GetComponent<Camera>().orthographicSize = 1.8f / btl_3d_camera_scale_factor;
		gcam.GetComponent<Camera>().nearClipPlane = near;
		gcam.GetComponent<Camera>().farClipPlane = far;
		gcam.GetComponent<Camera>().transform.position = new Vector3(0,0,0);
		gcam.GetComponent<Camera>().transform.rotation = new Quaternion(0,0,0,0);
	}
	//================================
	// 3d用の初期化
	//================================
	private void g3d_req_init(float x,float y,float w,float h,float near , float far)
	{
		gcam = gcam_tbl[cam_layer];
		gobj2d = gobj2d_tbl[cam_layer];

		y = screen_height - (y+h);

		g3d_camera_init(view_x + (x * view_scale),
						view_y + (y * view_scale),
						w        * view_scale,
						h        * view_scale,
						near,
						far
			);
		gcam.SetActiveRecursively(true);
		gobj2d.SetActiveRecursively(true);
	}

	//================================
	// 頂点情報の設定
	//================================
	private void set_vert(Vector3[] vert,
		float x0,float y0,float z0,
		float x1,float y1,float z1,
		float x2,float y2,float z2,
		float x3,float y3,float z3)
	{
		vert[0] = new Vector3(x0,y0,z0);
		vert[1] = new Vector3(x1,y1,z1);
		vert[2] = new Vector3(x2,y2,z2);
		vert[3] = new Vector3(x3,y3,z3);
	}
	//================================
	// テクスチャ描画の情報をリクエストする
	//================================
	private void fillRect(Vector3 ver0,Vector3 ver1,Vector3 ver2,Vector3 ver3, int flg ,
			Color col0,Color col1,Color col2,Color col3)
	{
		set_vert(req_vert[req_cnt],
			ver0.x , ver0.y , ver0.z,
			ver1.x , ver1.y , ver1.z,
			ver2.x , ver2.y , ver2.z,
			ver3.x , ver3.y , ver3.z
		);
		req_col[req_cnt][0] = col0;
		req_col[req_cnt][1] = col1;
		req_col[req_cnt][2] = col2;
		req_col[req_cnt][3] = col3;
		req_vcnt[req_cnt] = 4;
		req_flg[req_cnt] = flg;
		req_cnt++;
	}
	//================================
	// 三角描画の情報をリクエストする
	//================================
	private void fillTriangle(Vector3 ver0,Vector3 ver1,Vector3 ver2, int flg ,
			Color col0,Color col1,Color col2)
	{
		set_vert(req_vert[req_cnt],
			ver0.x , ver0.y , ver0.z,
			ver1.x , ver1.y , ver1.z,
			ver2.x , ver2.y , ver2.z,
			0,0,0
		);
		req_col[req_cnt][0] = col0;
		req_col[req_cnt][1] = col1;
		req_col[req_cnt][2] = col2;
		req_vcnt[req_cnt] = 3;
		req_flg[req_cnt] = flg;
		req_cnt++;
	}
	//================================
	// 3D空間用のOpenGL風線
	//================================
	private void drawLine(Vector3 ver0,Vector3 ver1,Color col0,Color col1,float h)
	{
		ver0 = gcam.GetComponent<Camera>().WorldToViewportPoint(ver0);
		ver1 = gcam.GetComponent<Camera>().WorldToViewportPoint(ver1);

		float x0,y0,x1,y1;
		x0 = ver0.x*screen_width;
		y0 = (1.0f-ver0.y)*screen_height;
		x1 = ver1.x*screen_width;
		y1 = (1.0f-ver1.y)*screen_height;

		x0 -= 0.5f;
		x1 -= 0.5f;
		y0 -= h/2.0f;
		y1 -= h/2.0f;
		float num;
		num = (float)Math.Sqrt((x1-x0)*(x1-x0)+(y1-y0)*(y1-y0)) + 1.0f;
		float x2,y2;
		x2 = x0+num;
		y2 = y0+h;
		float tan = (float)(Math.Atan2((double)(y0-y1),(double)(x1-x0))/0.017453292519943295);
		set_vert(req_vert[req_cnt],
			x0			, y0 ,
			x2			, y0 ,
			x2			, y2 ,
			x0			, y2
		);
		if (tan != 0){
			roll_vert(req_vert[req_cnt],tan, x0+0.5f , y0+h/2.0f);
		}
		req_vert[req_cnt][0] = gcam.GetComponent<Camera>().ViewportToWorldPoint(new Vector3((float)req_vert[req_cnt][0].x/(float)screen_width,1.0f-(float)req_vert[req_cnt][0].y/(float)screen_height,ver0.z));
		req_vert[req_cnt][1] = gcam.GetComponent<Camera>().ViewportToWorldPoint(new Vector3((float)req_vert[req_cnt][1].x/(float)screen_width,1.0f-(float)req_vert[req_cnt][1].y/(float)screen_height,ver1.z));
		req_vert[req_cnt][2] = gcam.GetComponent<Camera>().ViewportToWorldPoint(new Vector3((float)req_vert[req_cnt][2].x/(float)screen_width,1.0f-(float)req_vert[req_cnt][2].y/(float)screen_height,ver1.z));
		req_vert[req_cnt][3] = gcam.GetComponent<Camera>().ViewportToWorldPoint(new Vector3((float)req_vert[req_cnt][3].x/(float)screen_width,1.0f-(float)req_vert[req_cnt][3].y/(float)screen_height,ver0.z));

		req_col[req_cnt][0] = req_col[req_cnt][3] = col0;
		req_col[req_cnt][1] = req_col[req_cnt][2] = col1;
		req_vcnt[req_cnt] = 4;
		req_flg[req_cnt] = 0;
		req_cnt++;
	}

	//================================
	// 3D用のオブジェクト描画
	//================================
	private void g3d_req(GameObject gobj)
	{
		if (gobj != null){
			gobj.layer = cam_layer;

			int num,j,length;
			num = 0;

			Transform[] cpn = gobj.GetComponentsInChildren<Transform>();
			length = cpn.Length;
			for (num = 0;num < length;num++){
				cpn[num].gameObject.layer = cam_layer;
			}

			Renderer[] rend = gobj.GetComponentsInChildren<Renderer>();
			length = rend.Length;
			for (num = 0;num < length;num++){
				for (j=0;j<rend[num].materials.Length;j++){
					rend[num].materials[j].renderQueue = g3d_req_cnt;
				}
			}
			g3d_req_cnt++;
		}
	}
	//================================
	// 3D用のオブジェクト非表示
	//================================
	private void g3d_del_req(GameObject gobj)
	{
		if (gobj != null){
			gobj.layer = KEY_DIR_6;

			int num,j,length;
			num = 0;

			Transform[] cpn = gobj.GetComponentsInChildren<Transform>();
			length = cpn.Length;
			for (num = 0;num < length;num++){
				cpn[num].gameObject.layer = KEY_DIR_6;
			}

			Renderer[] rend = gobj.GetComponentsInChildren<Renderer>();
			length = rend.Length;
			for (num = 0;num < length;num++){
				for (j=0;j<rend[num].materials.Length;j++){
					rend[num].materials[j].renderQueue = 200;
				}
			}
		}
	}
	//================================
	// 3D用のオブジェクトのアルファ値設定(キャラ用)
	//================================
	private void g3d_col_set_chr(GameLib app , int chr_idx , float r , float g , float b, float a , int max_ofs)
	{
		g3d_col_set_chr_sub(app,chr_idx , r , g , b , a , max_ofs , -1 , string.Empty);
	}
	private void g3d_col_set_chr_sub(GameLib app , int chr_idx , float r , float g , float b, float a , int max_ofs , int hako_idx , string ren_name)
	{
		int gid;
		float now_alpha = a;

		if (chr_idx < app.btl_ply_max+max_ofs){
			gid = app.scr_hensu[269+chr_idx];
			if (ren_name == string.Empty){
				g3d_col_set(gid,new Color(btl_chr_amb_light_col_tbl[app.keep_btl_field][0]*r,
					btl_chr_amb_light_col_tbl[app.keep_btl_field][1]*g,
					btl_chr_amb_light_col_tbl[app.keep_btl_field][2]*b,
					btl_chr_amb_light_col_tbl[app.keep_btl_field][3]*a));
			}else{
				g3d_col_set2(gid,new Color(btl_chr_amb_light_col_tbl[app.keep_btl_field][0]*r,
					btl_chr_amb_light_col_tbl[app.keep_btl_field][1]*g,
					btl_chr_amb_light_col_tbl[app.keep_btl_field][2]*b,
					btl_chr_amb_light_col_tbl[app.keep_btl_field][3]*a) , ren_name);
			}
		}else{
			gid = 9 + chr_idx - app.btl_ply_max;
			if (ren_name == string.Empty){
				g3d_col_set(gid,new Color(btl_chr_amb_light_col_tbl[app.keep_btl_field][0]*r,
					btl_chr_amb_light_col_tbl[app.keep_btl_field][1]*g,
					btl_chr_amb_light_col_tbl[app.keep_btl_field][2]*b,
					btl_chr_amb_light_col_tbl[app.keep_btl_field][3]*a));
			}else{
				g3d_col_set2(gid,new Color(btl_chr_amb_light_col_tbl[app.keep_btl_field][0]*r,
					btl_chr_amb_light_col_tbl[app.keep_btl_field][1]*g,
					btl_chr_amb_light_col_tbl[app.keep_btl_field][2]*b,
					btl_chr_amb_light_col_tbl[app.keep_btl_field][3]*a) , ren_name);
			}
		}
		if ((chr_idx - app.btl_ply_max) != 5){
			if (max_ofs == 0){
				if (now_alpha == 0){
					if (GSYS.cobj_data_obj[gid] != null){
						Vector3 pos = GSYS.cobj_data_obj[gid].transform.position;
						pos.y = -7;
						GSYS.cobj_data_obj[gid].transform.position = pos;
					}
				}else if (app.btl_chr_alpha_now[chr_idx] == 0 && now_alpha != 0){
					if (GSYS.cobj_data_obj[gid] != null){
						Vector3 pos = GSYS.cobj_data_obj[gid].transform.position;
						if (chr_idx < app.btl_ply_max){
							pos.y = 0;
						}else{
							pos.y = emy_pos_get(app , chr_idx , app.btl_chr_area[chr_idx] - 5 , 1);
						}
						GSYS.cobj_data_obj[gid].transform.position = pos;
					}
				}
				app.btl_chr_alpha_now[chr_idx] = now_alpha;
			}
		}else{
			if (hako_idx != -1 && max_ofs == 0){
				if (now_alpha == 0){
					if (GSYS.cobj_data_obj[gid] != null){
						Vector3 pos = GSYS.cobj_data_obj[gid].transform.position;
						pos.y = -7;
						GSYS.cobj_data_obj[gid].transform.position = pos;
					}
				}else if (app.btl_chr_alpha_now[hako_idx] == 0 && now_alpha != 0){
					if (GSYS.cobj_data_obj[gid] != null){
						Vector3 pos = GSYS.cobj_data_obj[gid].transform.position;
						pos.y = emy_pos_get(app , hako_idx , app.btl_chr_area[hako_idx] - 5 , 1);
						GSYS.cobj_data_obj[gid].transform.position = pos;
					}
				}
			}
		}
	}
	private void g3d_col_set(int gobj_idx,Color col)
	{
		g3d_col_set_sub(GSYS.cobj_data_obj[gobj_idx] , col);
	}
	private void g3d_col_set_sub(GameObject obj , Color col)
	{
		int i,j,num,length;
		if (obj != null){
			Renderer[] cpn = obj.GetComponentsInChildren<Renderer>();
			for (length = cpn.Length , i = 0;i < length;i++){
				for (num = cpn[i].materials.Length,j=0;j<num;j++){
					cpn[i].materials[j].color = col;
				}
			}
		}
	}
	private void g3d_col_set2(int gobj_idx,Color col , string ren_name)
	{
		g3d_col_set_sub2(GSYS.cobj_data_obj[gobj_idx] , col , ren_name);
	}
	private void g3d_col_set_sub2(GameObject obj , Color col , string ren_name)
	{
		int i,j,num,length;
		if (obj != null){
			Renderer[] cpn = obj.GetComponentsInChildren<Renderer>();
			for (length = cpn.Length , i = 0;i < length;i++){
				if (ren_name == cpn[i].name){
					for (num = cpn[i].materials.Length,j=0;j<num;j++){
						cpn[i].materials[j].color = col;
					}
				}
			}
		}
	}
	//================================
	// ３Ｄアニメーション
	//================================
	private void g3d_animation(GameObject gobj,float time , bool loop)
	{
		if (gobj != null){
			if (loop){
				time = time % gobj.GetComponent<Animation>()[gobj.GetComponent<Animation>().clip.name].length;
			}
			gobj.GetComponent<Animation>()[gobj.GetComponent<Animation>().clip.name].time = time;
		}
	}
	private void M_animate2(int cobj_num)
	{
		int f2;
		f2 = cobj_ani_tim[cobj_num] + cobj_ani_st[cobj_num];
		if (((cobj_ani_st[cobj_num]+cobj_ani_tim[cobj_num]) >= cobj_ani_ed[cobj_num]) && (cobj_ani_stop[cobj_num] != 0)){
			f2 = cobj_ani_ed[cobj_num];
		}
		M_animate2_sub(cobj_num , f2 , cobj_ani_loop_flg[cobj_num]);
	}
	private void M_animate2_sub(int cobj_num, int time, bool loop)
	{
		float cobj_time = time / 30.0f;
		g3d_animation(GSYS.cobj_data_obj[cobj_num] , cobj_time , loop);
	}
	private void draw3d_start_sub(int x , int y , int w, int h , float c_near , float c_far)
	{
		req_flush(1);
		g3d_req_init(x,y,w,h,c_near,c_far);
	}
	private void draw3d_start(int x , int y , int w, int h)
	{
		draw3d_start_sub(x,y,w,h,-50,1000);
	}

	private void draw3d_end()
	{
		req_flush(1);
		g2d_req_init(1);
	}
	//=====================================================
	// カメラの座標を獲得
	//=====================================================
	private Vector3 draw3d_camera_pos_get()
	{
		return	gcam.GetComponent<Camera>().transform.position;
	}
	//=====================================================
	// カメラの回転を獲得
	//=====================================================
	private Quaternion draw3d_camera_rot_get()
	{
		return	gcam.GetComponent<Camera>().transform.rotation;
	}
	//=====================================================
	// カメラに振動を与える
	//=====================================================
	private Vector3 shake_cam_chk(Vector3 cam_vec)
	{
		int sita;

		if (cam_shake_flg){
			sita = (cam_shake_time / 2) & 3;
			if (sita == 0){
				cam_vec.y += 0.1f;
			}else if (sita == 2){
				cam_vec.x += 0.2f;
				cam_vec.y -= 0.1f;
			}
			cam_shake_time++;
		}else if (cam_shake_time2 != 0){
			sita = cam_shake_time2 & 2;
			if (sita == 0){
				cam_vec.y += 0.01f;
				cam_vec.x += 0.01f;
			}else if (sita == 1){
				cam_vec.x -= 0.01f;
				cam_vec.y -= 0.01f;
			}
			cam_shake_time2--;
		}
		return cam_vec;
	}
}
