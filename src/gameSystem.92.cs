/*
 * Provides the low-level helpers of the game system: screen drawing, random numbers, save files,
 * texture slots and padded number text. Every drawing wrapper first doubles positions when
 * draw_pos_bai_flg is set. It doubles cut sizes when draw_cut_bai_flg is set, then adds
 * shared_data's 2D offset before calling drawImage, drawString or drawRect. The xor128-style
 * generator keeps its state in app.srnd_x/y/z/w, indexed by slot, with a push/pop stack for slot
 * 0; seed it through set_seed before drawing numbers. Texture handles live in shared_data.all_img,
 * and Iimage_free must release a slot before it is loaded again, which every loader here does.
 */
using System;
using System.IO;
using UnityEngine;
using float32 = System.Single;
using u_int8_t = System.Byte;
using uchar = System.Byte;

public partial class gameSystem {
/// <summary>
/// Supplies the 2D offsets, texture handles and sprite flip flag that nearly every helper here
/// reads, so it must be assigned before any draw call.
/// </summary>
private SHARED_DATA shared_data;

/// <summary>
/// NumKeta's padded mode prefixes this text to the number and cuts it at index 9 - keta, so it must
/// be long enough for that cut.
/// </summary>
public String nums;

/// <summary>
/// Per image slot: 1 marks a texture made by makeTexture_png, which makes Iimage_free use
/// deleteTexture2; 0 selects deleteTexture.
/// </summary>
private sbyte[] img_load_type = new sbyte[SYS_KEY_BUTTON_ON];
// Resources names of the system sheets sys_tex_font[0..11] (image_set_tbl); 1x1 placeholders
private String [] texture_tbl = { "sys_tex_00", "sys_tex_01", "sys_tex_02", "sys_tex_03", "sys_tex_04", "sys_tex_05", "sys_tex_06", "sys_tex_07", "sys_tex_08", "sys_tex_09", "sys_tex_10", "sys_tex_11" };
/// <summary>
/// Used instead of texture_tbl when japan is false; its entries are currently the same names.
/// </summary>
private String [] e_texture_tbl = { "sys_tex_00", "sys_tex_01", "sys_tex_02", "sys_tex_03", "sys_tex_04", "sys_tex_05", "sys_tex_06", "sys_tex_07", "sys_tex_08", "sys_tex_09", "sys_tex_10", "sys_tex_11" };

/// <summary>
/// Indexed by digit count in NumKeta's unpadded mode, so it must be filled, with at least keta + 1
/// entries, before NumKeta is called.
/// </summary>
public static int[] num_keta_tbl;

//----------------------------------------------------

private void voi_stop(GameLib app) {
}

//----------------------------------------------------

private void voice_req_trans(String name,int no) {
}

//----------------------------------------------------

private int boss_voi_tbl_idx_get(int boss_idx) {
	return (-1);
}

//----------------------------------------------------

private void voice_req(int no) {
}

//----------------------------------------------------

private void btl_voi_all_release() {
}

//----------------------------------------------------

private void btl_voi_data_set(GameLib app, int btl_no) {
}

//----------------------------------------------------

private void _drawString(String str, int x, int y) {
	// Doubling happens before the offset is added, so the offset itself is never doubled: x = 10
	// with the flag set gives 20 + sys_2d_ofs_x.
	if (draw_pos_bai_flg != 0) {
		x *= 2;
		y *= 2;
	}
	x += shared_data.sys_2d_ofs_x;
	y += shared_data.sys_2d_ofs_y;
	drawString(str, x, y);
}

private void drawStringCenter(String str, int x, int y) {
	if (draw_pos_bai_flg != 0) {
		x *= 2;
		y *= 2;
	}
	x += shared_data.sys_2d_ofs_x;
	y += shared_data.sys_2d_ofs_y;

	_drawStringCenter(str, x, y);
}

private void _drawStringRight(String str, int x, int y) {
	if (draw_pos_bai_flg != 0) {
		x *= 2;
		y *= 2;
	}
	x += shared_data.sys_2d_ofs_x;
	y += shared_data.sys_2d_ofs_y;

	drawStringRight(str, x, y);
}

/// <summary>
/// With bit 8 of type set, the shadow is drawn first, one pixel right and down, in shadow_col, then
/// the text in now_col on top; both are moved down by app.fonty. Without bit 8 the text is drawn
/// once at y, with no fonty shift.
/// </summary>
private void drawStringRight_sub(GameLib app,String str,int x,int y,int type) {
	if ((type & 8) != 0) {
		_setColor(app.shadow_col);
		_drawStringRight(str, x+1, y+1+app.fonty);
		__setColor(app, shared_data.now_col);
		_drawStringRight(str, x, y+app.fonty);
	} else {
		_drawStringRight(str, x, y);
	}
}

private void str_canvas_flush() {
}

//======================================================

private int srnd(GameLib app)
{
	// One xorshift step on slot 0: t = x ^ (x << 11), cut to 32 bits; the words shift down (x gets
	// y, y gets z, z gets w); then a new w is mixed from w and t. Since & binds tighter than ^,
	// the 0x1fff mask applies only to the shifted w. The 0x00ffffff mask keeps the bits a 32-bit
	// unsigned shift by 8 would keep.
	long t=app.srnd_x[0]^((app.srnd_x[0]<<11)&0xffffffff);
	app.srnd_x[0]=app.srnd_y[0];
	app.srnd_y[0]=app.srnd_z[0];
	app.srnd_z[0]=app.srnd_w[0];
	app.srnd_w[0]=((app.srnd_w[0]^(app.srnd_w[0]>>KEY_DIR_5) & 0x00001fff)^(t^((t>>8)&0x00ffffff)));
	// Masking to 31 bits keeps the returned int non-negative.
	return 	(int)(app.srnd_w[0]&0x7fffffff);
}

/// <summary>
/// Same step as srnd, reduced by w % max; with 32-bit non-negative state the result lies in
/// 0..max-1, and max = 0 throws DivideByZeroException.
/// </summary>
private int srnd_i(GameLib app,long max)
{
	long t=app.srnd_x[0]^((app.srnd_x[0]<<11)&0xffffffff);
	app.srnd_x[0]=app.srnd_y[0];
	app.srnd_y[0]=app.srnd_z[0];
	app.srnd_z[0]=app.srnd_w[0];
	app.srnd_w[0]=((app.srnd_w[0]^(app.srnd_w[0]>>KEY_DIR_5) & 0x00001fff)^(t^((t>>8)&0x00ffffff)));
	return 	(int)(app.srnd_w[0]%max);
}

// 現在のキーを保存
private void srnd_push(GameLib app) {
	// The stack depth is the length of push_srnd_x; a push on a full stack is dropped, so the
	// matching pop restores an older state.
	if (app.srnd_push_idx < app.push_srnd_x.Length) {
		app.push_srnd_x[app.srnd_push_idx] = app.srnd_x[0];
		app.push_srnd_y[app.srnd_push_idx] = app.srnd_y[0];
		app.push_srnd_z[app.srnd_push_idx] = app.srnd_z[0];
		app.push_srnd_w[app.srnd_push_idx] = app.srnd_w[0];
		app.srnd_push_idx++;
	}
}

// 保存したキーを復帰
private void srnd_pop(GameLib app) {
	// Popping an empty stack leaves the state unchanged.
	if (app.srnd_push_idx > 0) {
		app.srnd_push_idx--;
		app.srnd_x[0] = app.push_srnd_x[app.srnd_push_idx];
		app.srnd_y[0] = app.push_srnd_y[app.srnd_push_idx];
		app.srnd_z[0] = app.push_srnd_z[app.srnd_push_idx];
		app.srnd_w[0] = app.push_srnd_w[app.srnd_push_idx];
	}
}
//======================================================
//	xor128 32bit版取得
private void get_seed(GameLib app,long[] ret) {
	// Copies slot 0 only; ret needs at least four elements.
	ret[0] = app.srnd_x[0];
	ret[1] = app.srnd_y[0];
	ret[2] = app.srnd_z[0];
	ret[3] = app.srnd_w[0];
}

//	xor128 32bit版 ランダムseed生成 : se_diceseedに乱数を取る時はidx==2
private void set_seed(GameLib app,int idx,int seed) {
	if (idx >= app.srnd_x.Length) {
		return;
	}
	// Each word is derived from the previous one by a multiply and a 32-bit mask, plus 1, 2 and 3
	// for the later words. Seed 0 gives x = 0, y = 1 and z = 1812433255. A negative seed still
	// gives a word in 0..2^32-1 because of the mask; an idx past the arrays is ignored, but a
	// negative one throws.
	app.srnd_x[idx] = (1812433253L*(seed ^ (seed >> KEY_DIR_16))) & 0xffffffff;
	app.srnd_y[idx] = ((1812433253L*(app.srnd_x[idx] ^ (app.srnd_x[idx] >> KEY_DIR_16))) & 0xffffffff)+1;
	app.srnd_z[idx] = ((1812433253L*(app.srnd_y[idx] ^ (app.srnd_y[idx] >> KEY_DIR_16))) & 0xffffffff)+2;
	app.srnd_w[idx] = ((1812433253L*(app.srnd_z[idx] ^ (app.srnd_z[idx] >> KEY_DIR_16))) & 0xffffffff)+3;
}

//	xor128 32bit版 ランダムseed生成
private void set_seed(GameLib app,int idx,long seed_x,long seed_y,long seed_z,long seed_w ) {
	if (idx >= app.srnd_x.Length) {
		return;
	}
	// Words are stored as given, without the 32-bit mask the single-seed overload applies.
	app.srnd_x[idx] = seed_x;
	app.srnd_y[idx] = seed_y;
	app.srnd_z[idx] = seed_z;
	app.srnd_w[idx] = seed_w;
}

// 乱数を取り出す : idx=0は、適当に乱数取る系、idx=1は保存できる乱数取る系
private int srnd_i(GameLib app,int idx,long max) {
	// An out-of-range slot returns 0 without advancing any state.
	if (idx >= app.srnd_x.Length) {
		return 0;
	}

	long t=app.srnd_x[idx]^((app.srnd_x[idx]<<11)&0xffffffff);
	app.srnd_x[idx]=app.srnd_y[idx];
	app.srnd_y[idx]=app.srnd_z[idx];
	app.srnd_z[idx]=app.srnd_w[idx];
	app.srnd_w[idx]=((app.srnd_w[idx]^(app.srnd_w[idx]>>KEY_DIR_5) & 0x00001fff)^(t^((t>>8)&0x00ffffff)));
	// Slot 1 writes its four new words into sys_save at byte offsets 110, 114, 118 and 122, four
	// bytes each, so saved data always holds the state after the latest draw.
	if (idx == 1) {
		bdat_set(app,app.sys_save,110,(int)(app.srnd_x[1] & 0xffffffff),4);
		bdat_set(app,app.sys_save,114,(int)(app.srnd_y[1] & 0xffffffff),4);
		bdat_set(app,app.sys_save,118,(int)(app.srnd_z[1] & 0xffffffff),4);
		bdat_set(app,app.sys_save,122,(int)(app.srnd_w[1] & 0xffffffff),4);
	}
	return 	(int)(app.srnd_w[idx]%max);
}

//-----------------------------------------------------------

private void bgm_stop(gameSystem.GameLib app) {
	Slb.SndDrv.se_stop(Slb.AudioTable.CH_BGM);
	// -1 records that no track is playing.
	shared_data.bgm_no = -1;
}

//-----------------------------------------------------------

private int get_str_width(String str) {
	return str_getWidth(str);
}

//------------------------------------------------------

private int get_sqrt(gameSystem.GameLib app, long r) {
	return get_sqrt(r);
}

// Integer square root, rounded down.
private int get_sqrt(long r) {
	return (int)Math.Sqrt(r);
}

//------------------------------------------------------
private void data_move_byte2byte (sbyte[] dbuf,sbyte[] sbuf,int dofs,int sofs,int size) {
// Copies forward one byte at a time, so with dbuf and sbuf the same array, an overlap where dofs >
// sofs repeats bytes rather than moving them.
int i;
int d = dofs;

	for (i=sofs;i<sofs+size;i++) {
		dbuf[d++] = sbuf[i];
	}
}

/// <summary>
/// Each short becomes two bytes, low byte first, so bbuf needs 2 * size bytes from bofs; 0x1234 is
/// written as 0x34 then 0x12.
/// </summary>
private void data_move_short2byte (sbyte[] bbuf,short[] sbuf,int bofs,int sofs,int size) {
int i;
int b = bofs;
	for (i=sofs;i<sofs+size;i++) {
		bbuf[b++] = (sbyte)(sbuf[i]&0xff);
		bbuf[b++] = (sbyte)((sbuf[i]>>8)&0xff);
	}
}

/// <summary>
/// Reverses data_move_short2byte, though the offset parameters come in the other order; C#
/// evaluates the two s++ left to right, so bytes 0x34, 0x12 give 0x1234. Bytes 0xff, 0xff give
/// 65535, which wraps to -1 in an unchecked context.
/// </summary>
private void data_move_byte2short (short[] sbuf,sbyte[] bbuf,int sofs,int bofs,int size) {
int i;
int s = bofs;
	for (i=sofs;i<sofs+size;i++) {
		sbuf[i]= (short)((bbuf[s++]&0xff) + ((bbuf[s++]&0xff)*0x100));
	}
}

//------------------------------------------------------

//ファイル出力(byte)
public int setRecordName(GameLib app, String name, sbyte[] data, int len) {
// Copies the raw sbyte bits, then tries up to five times to create or overwrite mem_path + name. A
// failure while opening, writing or closing counts and retries; the result is len on success or -1
// after five failures.
byte[] buf = new byte[len];

	String filename = name;
	System.Buffer.BlockCopy(data,0,buf,0,len);

	int i;
	for (i=0;i<5;i++) {
		// Declared inside the loop so every attempt starts from null and the finally block closes
		// only that attempt's stream.
		System.IO.FileStream ofs = null;
		int e=0;
		try {
			ofs = new System.IO.FileStream(mem_path + filename,
				System.IO.FileMode.Create,
				System.IO.FileAccess.Write);

			ofs.Write(buf,0,len);
			//ファイルが閉じられていないと読み込むとき例外が発生するの
		} catch (Exception ex) {
			e=1;
		} finally {
			try {
				if (ofs != null) {
					ofs.Close();
					ofs.Dispose();
				}
			} catch (Exception ex) {
				e = 1;
			}
		}
		if (e == 0) break;
	}
	// i reaches 5 only when no attempt ended with e == 0.
	if (i>=5) return -1;

	return len;
}


//ファイル入力(byte)
public int getRecordName(GameLib app, String name, sbyte[] data, int len) {
	// Reads the whole file, retrying up to five times, then copies at most len bytes into data; it
	// returns the count copied or -1.
	byte[] buf = null;

	String filename = name;

	int i;
	for (i=0;i<5;i++) {
		FileStream ifs	= null;
		int e = 0;
		try{
			ifs = new System.IO.FileStream(mem_path + filename,
				System.IO.FileMode.Open,
				System.IO.FileAccess.Read);

			int	fileSize	= (int)(ifs.Length);
			if (buf != null) {
				buf = null;
			}
			buf		= new byte[fileSize] ;

			int	offset		= 0;
			// Read may return fewer bytes than asked for, so reading goes on until the whole file
			// size has been consumed.
			while ( fileSize > 0 ) {
				int	readSize = ifs.Read(buf,offset,fileSize);
				offset   += readSize;
				fileSize -= readSize;
			}
		} catch (Exception ex) {
			e = 1;
		} finally {
			if (ifs != null) {
				ifs.Close();
				ifs.Dispose();
			}
		}
		if (e == 0) break;
	}
	if (i>=5) return -1;


	// A file shorter than len copies only its own size and leaves the rest of data as it was.
	if (len > buf.Length) len = buf.Length;
	System.Buffer.BlockCopy(buf,0,data,0,len);
	return len;
}


//ファイル出力(byte) numをつけて出力する
private int setRecord(GameLib app, int num, sbyte[] data, int len) {
	System.IO.FileStream ofs	= null;
	byte[] buf = new byte[len];
	// The slot number is appended to the name: num 3 writes the file "savedata3" under mem_path.
	String filename = "savedata"+num;

	System.Buffer.BlockCopy(data,0,buf,0,len);

	int i;
	for (i=0;i<5;i++) {
		int e = 0;
		try {
			ofs = new System.IO.FileStream(mem_path + filename,
				System.IO.FileMode.Create,
				System.IO.FileAccess.Write);


			ofs.Write(buf,0,len);
			//ファイルが閉じられていないと読み込むとき例外が発生するの
		} catch (Exception ex) {
			e = 1;
		} finally {
			try {
				if (ofs != null) {
					ofs.Close();
					ofs.Dispose();
				}
			} catch (Exception ex) {
				e = 1;
			}
		}
		if (e == 0) break;
	}
	if (i>=5) return -1;

	return len;
}


//ファイル入力(byte)
private int getRecord(GameLib app, int num, sbyte[] data, int len) {

	FileStream ifs	= null;
	byte[] buf = null;

	// Reads the same "savedata" + num file that setRecord writes, with the same retries and copy
	// limit as getRecordName.
	String filename = "savedata"+num;

	int i;
	for (i=0;i<5;i++) {
		int e = 0;

		try{
			ifs = new System.IO.FileStream(mem_path + filename,
				System.IO.FileMode.Open,
				System.IO.FileAccess.Read);


			int	fileSize	= (int)(ifs.Length);
			if (buf != null) {
				buf = null;
			}
			buf		= new byte[fileSize] ;

			int	offset		= 0;
			while ( fileSize > 0 ) {
				int	readSize = ifs.Read(buf,offset,fileSize);
				offset   += readSize;
				fileSize -= readSize;
			}
		} catch (Exception ex) {
			e = 1;
		} finally {
			if (ifs != null) {
				ifs.Close();
				ifs.Dispose();
			}
		}
		if (e == 0) break;
	}
	if (i>=5) return -1;

	if (len > buf.Length) len = buf.Length;
	System.Buffer.BlockCopy(buf,0,data,0,len);
	return len;
}

//----------------------------------------------------
//	Javaのif.barを使用する処理
//	Unityでは、if.barの機能がありません
private int java_get_bar_data(GameLib app, int name, sbyte[] buff, int pack, int ofs) {
	return 0;
}

//------------------------------------------------------

private void drawAtPointMapBuff_Write_id(int tex_idx, int x, int y,int wx, int wy, int szx, int szy, int mode) {
	// Position and cut sizes are doubled under separate flags. The 2D offset, plus
	// offwidth/offheight, is added only when mode is not 0.
	if (draw_pos_bai_flg != 0) {
		x *= 2;
		y *= 2;
	}
	if (draw_cut_bai_flg != 0) {
		wx *= 2;
		wy *= 2;
		szx *= 2;
		szy *= 2;
	}
	if (mode != 0) {
		x += (shared_data.sys_2d_ofs_x + shared_data.offwidth);
		y += (shared_data.sys_2d_ofs_y + shared_data.offheight);
	}

	// A -1 texture index draws nothing.
	if (tex_idx == -1) {
		return;
	}
	// Opaque white at scale 1 draws the cut region unscaled and untinted.
	UnityEngine.Color col = new UnityEngine.Color(1, 1, 1, 1);
	drawImage(tex_idx, //テクスチャインデックス
		x, //表示x座標
		y, //表示y座標
		wx, //テクスチャ切り取りx座標
		wy, //テクスチャ切り取りy座標
		szx, //テクスチャ切り取り幅
		szy, //テクスチャ切り取り高さ
		1, //表示拡大・縮小x（１００分率）
		1, //表示拡大・縮小y（１００分率）
		0, //回転
		0, //回転（拡大）中心位置x
		0, //回転（拡大）中心位置y
		col, //RGBA指定左上
		col, //RGBA指定右上
		col, //RGBA指定左下
		col, //RGBA指定右下
		0, //弊社特殊機能フラグ // フラグが2の時に半透明
		0); //n2.4スプライト反転フラグ
}

/// <summary>
/// Unlike the sprite helpers, the rectangle's size is doubled together with its position under
/// draw_pos_bai_flg.
/// </summary>
private void _drawRect(int x, int y, int sx, int sy) {
	if (draw_pos_bai_flg != 0) {
		x *= 2;
		y *= 2;
		sx *= 2;
		sy *= 2;
	}
	x += shared_data.sys_2d_ofs_x;
	y += shared_data.sys_2d_ofs_y;
	drawRect(x, y, sx, sy);
}

private void Iimage_free(int num) {
	// -1 marks an empty slot, so freeing one twice is harmless. After freeing, the load type
	// resets to 0 and res_unload_req_flg asks for resources to be unloaded.
	if (shared_data.all_img[num] != -1) {
		if (img_load_type[num] == 1) {
			deleteTexture2(shared_data.all_img[num]);
		} else {
			deleteTexture(shared_data.all_img[num]);
		}

		shared_data.all_img[num] = -1;
		img_load_type[num] = 0;
		GSYS.res_unload_req_flg = 1;
	}
}

private void spr_req_font_set(int no) {
}

//------------------------------------------------------
private void set_tex_pofs(float32 _pofs){
	pofs=_pofs;
}

private void tex_req_start(int num) {
}
private void tex_req_end() {
}

//----------------------------------------------------

private void java_image_ptn_set_sub(GameLib app,int name, int imgIdx, short[] ptnTbl
                                    , int ptnIdx, int num, int pal, int pat_cnt, int cen_flg) {
}

//------------------------------------------------------

private int java_image_set(sbyte[] buf,int imgIdx,int size) {

	// The old texture in the slot is released first, so its handle is not lost when overwritten.
	// img_load_type stays 0, so a later free uses deleteTexture.
	Iimage_free(imgIdx);

	byte[] buff = new byte[size];

	System.Buffer.BlockCopy(buf, 0, buff, 0, size);

	shared_data.all_img[imgIdx] = makeTexture(imgIdx,buff,1);

	return shared_data.all_img[imgIdx];
}

//------------------------------------------------------

private int Iget_image_width(int no) {
	// A -1 handle reports width 0 instead of querying the texture.
	if (no != -1) {
		return tex_getWidth(no);
	} else {
		return 0;
	}
}

private int Iget_image_height(int no) {
	if (no != -1) {
		return tex_getHeight(no);
	} else {
		return 0;
	}
}

//------------------------------------------------------
private void SprReq(int no, int x, int y, int cutx, int cuty, int sizex, int sizey, int cenx, int ceny, int zoomx, int zoomy, int turn, int pri, int flg) {
	if (draw_pos_bai_flg != 0) {
		x *= 2;
		y *= 2;
	}
	x += shared_data.sys_2d_ofs_x;
	y += shared_data.sys_2d_ofs_y;

	// A cutx of -1 selects the whole texture. When draw_cut_bai_flg is also set, the queried size
	// is doubled as well.
	if (no != -1) {
		if (cutx == -1) {
			cutx = 0;
			cuty = 0;
			sizex = tex_getWidth(no);
			sizey = tex_getHeight(no);
		}
		if (draw_cut_bai_flg != 0) {
			cutx *= 2;
			cuty *= 2;
			sizex *= 2;
			sizey *= 2; //移殖時の画像出るようにした　1808まで
			cenx *= 2;
			ceny *= 2;
		}

		UnityEngine.Color col = new UnityEngine.Color(1, 1, 1, 1);
		// Zoom is in percent: 150 draws at 1.5 times.
		drawImage(
			no, //テクスチャインデックス
			x, //表示x座標
			y, //表示y座標
			cutx, //テクスチャ切り取りx座標
			cuty, //テクスチャ切り取りy座標
			sizex, //テクスチャ切り取り幅
			sizey, //テクスチャ切り取り高さ
			zoomx/100f, //表示拡大・縮小x（１００分率）
			zoomy/100f, //表示拡大・縮小y（１００分率）NO
			0, //回転
			0, //回転（拡大）中心位置x
			0, //回転（拡大）中心位置y
			col, //RGBA指定左上
			col, //RGBA指定右上
			col, //RGBA指定左下
			col, //RGBA指定右下
			0, //弊社特殊機能フラグ // フラグが2の時に半透明
			shared_data.sprite_hanten_flg); //n2.4スプライト反転フラグ
	}
}

//------------------------------------------------------

private void SprReqSub1000(int no, int x, int y, int cutx, int cuty, int sizex, int sizey
                           , int cenx, int ceny, int zoomx, int zoomy, int turn, int pri, int flg, int alpha, int rgb_alpha) {
	// Same flow as SprReqSub, but zoom is per mille: 1000 draws at natural size and 500 at half.
	if (draw_pos_bai_flg != 0) {
		x *= 2;
		y *= 2;
	}
	x += shared_data.sys_2d_ofs_x;
	y += shared_data.sys_2d_ofs_y;

	if (no != -1) {
		if (cutx == -1) {
			cutx = 0;
			cuty = 0;
			sizex = tex_getWidth(no);
			sizey = tex_getHeight(no);
		}
		if (draw_cut_bai_flg != 0) {
			cutx *= 2;
			cuty *= 2;
			sizex *= 2;
			sizey *= 2; //移殖時の画像出るようにした　1808まで
			cenx *= 2;
			ceny *= 2;
		}

		float high, r, g, b;
		high = 1;
		r=g=b=1;
		// rgb_alpha and alpha are percents; 100 leaves the channel at 1.0, while 50 gives 0.5.
		if (rgb_alpha != 100) {
			float rgb_a = rgb_alpha / 100f;
			r=g=b=rgb_a;
		}
		if (alpha != 100) {
			high = alpha / 100f;
		}
		// Flag 0x1000 is passed to drawImage as 0x10. Flag 0x2000 darkens the color to 0.3 and
		// passes through unchanged; every other flag becomes 0.
		if (flg == 0x1000) {
			flg = 0x10;
		}else if(flg == 0x2000){
			r=g=b= 0.3f;
		}else{
			flg = 0;
		}
		UnityEngine.Color col = new UnityEngine.Color(r, g, b, high);

		drawImage(
			no, //テクスチャインデックス
			x, //表示x座標
			y, //表示y座標
			cutx, //テクスチャ切り取りx座標
			cuty, //テクスチャ切り取りy座標
			sizex, //テクスチャ切り取り幅
			sizey, //テクスチャ切り取り高さ
			zoomx/1000f, //表示拡大・縮小x（１００分率）
			zoomy/1000f, //表示拡大・縮小y（１００分率）NO
			turn, //回転
			sizex/2, //回転（拡大）中心位置x
			sizey/2, //回転（拡大）中心位置y
			col, //RGBA指定左上
			col, //RGBA指定右上
			col, //RGBA指定左下
			col, //RGBA指定右下
			flg, //弊社特殊機能フラグ // フラグが2の時に半透明
			shared_data.sprite_hanten_flg); //n2.4スプライト反転フラグ

	}
}

/// <summary>
/// Draws a tinted, rotated sprite. Its rotation center is half the cut size after any doubling, so
/// rotation turns about the middle of the cut region.
/// </summary>
private void SprReqSub(int no, int x, int y, int cutx, int cuty, int sizex, int sizey
                       , int cenx, int ceny, int zoomx, int zoomy, int turn, int pri, int flg, int alpha, int rgb_alpha) {
	if (draw_pos_bai_flg != 0) {
		x *= 2;
		y *= 2;
	}
	x += shared_data.sys_2d_ofs_x;
	y += shared_data.sys_2d_ofs_y;

	if (no != -1) {
		if (cutx == -1) {
			cutx = 0;
			cuty = 0;
			sizex = tex_getWidth(no);
			sizey = tex_getHeight(no);
		}
		if (draw_cut_bai_flg != 0) {
			cutx *= 2;
			cuty *= 2;
			sizex *= 2;
			sizey *= 2; //移殖時の画像出るようにした　1808まで
			cenx *= 2;
			ceny *= 2;
		}

		float high, r, g, b;
		high = 1;
		r=g=b=1;
		if (rgb_alpha != 100) {
			float rgb_a = rgb_alpha / 100f;
			r=g=b=rgb_a;
		}
		if (alpha != 100) {
			high = alpha / 100f;
		}
		if (flg == 0x1000) {
			flg = 0x10;
		}else if(flg == 0x2000){
			r=g=b= 0.3f;
		}else{
			flg = 0;
		}
		UnityEngine.Color col = new UnityEngine.Color(r, g, b, high);

		drawImage(
			no, //テクスチャインデックス
			x, //表示x座標
			y, //表示y座標
			cutx, //テクスチャ切り取りx座標
			cuty, //テクスチャ切り取りy座標
			sizex, //テクスチャ切り取り幅
			sizey, //テクスチャ切り取り高さ
			zoomx/100f, //表示拡大・縮小x（１００分率）
			zoomy/100f, //表示拡大・縮小y（１００分率）NO
			turn, //回転
			sizex/2, //回転（拡大）中心位置x
			sizey/2, //回転（拡大）中心位置y
			col, //RGBA指定左上
			col, //RGBA指定右上
			col, //RGBA指定左下
			col, //RGBA指定右下
			flg, //弊社特殊機能フラグ // フラグが2の時に半透明
			shared_data.sprite_hanten_flg); //n2.4スプライト反転フラグ
	}
}

/// <summary>
/// The zoom is passed straight through as a factor, so 1.0 is natural size. Here the flag mapping
/// runs only when alpha is 100; with any other alpha, flg reaches drawImage unchanged.
/// </summary>
private void SprReqSubF(int no, int x, int y, int cutx, int cuty, int sizex, int sizey
                        , int cenx, int ceny, float zoomx, float zoomy, int turn, int pri, int flg, int alpha, int rgb_alpha) {
	if (draw_pos_bai_flg != 0) {
		x *= 2;
		y *= 2;
	}
	x += shared_data.sys_2d_ofs_x;
	y += shared_data.sys_2d_ofs_y;


	if (no != -1) {
		if (cutx == -1) {
			cutx = 0;
			cuty = 0;
			sizex = tex_getWidth(no);
			sizey = tex_getHeight(no);
		}
		if (draw_cut_bai_flg != 0) {
			cutx *= 2;
			cuty *= 2;
			sizex *= 2;
			sizey *= 2; //移殖時の画像出るようにした　1808まで
			cenx *= 2;
			ceny *= 2;
		}

		float high, r, g, b;
		high = 1;
		r=g=b=1;
		if (rgb_alpha != 100) {
			float rgb_a = rgb_alpha / 100f;
			r=g=b=rgb_a;
		}
		if (alpha != 100) {
			high = alpha / 100f;
		}else{
			if (flg == 0x1000) {
				flg = 0x10;
			}else if(flg == 0x2000){
				r=g=b= 0.3f;
			}else{
				flg = 0;
			}
		}
		UnityEngine.Color col = new UnityEngine.Color(r, g, b, high);

		drawImage(
			no, //テクスチャインデックス
			x, //表示x座標
			y, //表示y座標
			cutx, //テクスチャ切り取りx座標
			cuty, //テクスチャ切り取りy座標
			sizex, //テクスチャ切り取り幅
			sizey, //テクスチャ切り取り高さ
			zoomx, //表示拡大・縮小x（１００分率）
			zoomy, //表示拡大・縮小y（１００分率）NO
			turn, //回転
			sizex/2, //回転（拡大）中心位置x
			sizey/2, //回転（拡大）中心位置y
			col, //RGBA指定左上
			col, //RGBA指定右上
			col, //RGBA指定左下
			col, //RGBA指定右下
			flg, //弊社特殊機能フラグ // フラグが2の時に半透明
			shared_data.sprite_hanten_flg); //n2.4スプライト反転フラグ
	}
}

/// <summary>
/// r, g and b come from the packed rgb: g from bits 8-15, b from bits 0-7, r from the shift by
/// KEY_DIR_2; blue 0x80 gives 128/255, about 0.5.
/// </summary>
private void SprReqSubRGB(int no, int x, int y, int cutx, int cuty, int sizex, int sizey
                          , int cenx, int ceny, float zoomx, float zoomy, int turn, int pri, int flg, int alpha, int rgb) {
	if (draw_pos_bai_flg != 0) {
		x *= 2;
		y *= 2;
	}
	x += shared_data.sys_2d_ofs_x;
	y += shared_data.sys_2d_ofs_y;


	if (no != -1) {
		if (cutx == -1) {
			cutx = 0;
			cuty = 0;
			sizex = tex_getWidth(no);
			sizey = tex_getHeight(no);
		}
		if (draw_cut_bai_flg != 0) {
			cutx *= 2;
			cuty *= 2;
			sizex *= 2;
			sizey *= 2; //移殖時の画像出るようにした　1808まで
			cenx *= 2;
			ceny *= 2;
		}

		float high, r, g, b;
		high = 1;
		r= ((rgb>>KEY_DIR_2)&0xff) / 255f;
		g= ((rgb>>8)&0xff) / 255f;
		b= (rgb&0xff) / 255f;
		if (alpha != 100) {
			high = alpha / 100f;
		}else{
			// Here 0x2000 gets no darkening and, like other flags except 0x1000, becomes 0.
			if (flg == 0x1000) {
				flg = 0x10;
			}else{
				flg = 0;
			}
		}
		UnityEngine.Color col = new UnityEngine.Color(r, g, b, high);

		drawImage(
			no, //テクスチャインデックス
			x, //表示x座標
			y, //表示y座標
			cutx, //テクスチャ切り取りx座標
			cuty, //テクスチャ切り取りy座標
			sizex, //テクスチャ切り取り幅
			sizey, //テクスチャ切り取り高さ
			zoomx, //表示拡大・縮小x（１００分率）
			zoomy, //表示拡大・縮小y（１００分率）NO
			turn, //回転
			sizex/2, //回転（拡大）中心位置x
			sizey/2, //回転（拡大）中心位置y
			col, //RGBA指定左上
			col, //RGBA指定右上
			col, //RGBA指定左下
			col, //RGBA指定右下
			flg, //弊社特殊機能フラグ // フラグが2の時に半透明
			shared_data.sprite_hanten_flg); //n2.4スプライト反転フラグ
	}
}

//------------------------------------------------------

private void SprReqSubGrad(int no, int x, int y, int cutx, int cuty, int sizex, int sizey
                           , int cenx, int ceny, int zoomx, int zoomy, int turn, int pri, int flg, int alpha, int alpha2, int rgb_alpha, int rgb_alpha2) {
	if (draw_pos_bai_flg != 0) {
		x *= 2;
		y *= 2;
	}
	x += shared_data.sys_2d_ofs_x;
	y += shared_data.sys_2d_ofs_y;

	if (no != -1) {
		if (cutx == -1) {
			cutx = 0;
			cuty = 0;
			sizex = tex_getWidth(no);
			sizey = tex_getHeight(no);
		}
		if (draw_cut_bai_flg != 0) {
			cutx *= 2;
			cuty *= 2;
			sizex *= 2;
			sizey *= 2; //移殖時の画像出るようにした　1808まで
			cenx *= 2;
			ceny *= 2;
		}
		float high, high2, r, g, b, r2, g2, b2;
		high = 1;
		high2 = 1;
		r=g=b=1;
		r2=g2=b2=1;
		if (rgb_alpha != 100) {
			float rgb_a = rgb_alpha / 100f;
			r=g=b=rgb_a;
		}
		if (rgb_alpha2 != 100) {
			float rgb_a = rgb_alpha2 / 100f;
			r2=g2=b2=rgb_a;
		}
		// alpha2 is used only when alpha is not 100; with alpha at 100, both rows are fully opaque
		// whatever alpha2 says.
		if (alpha != 100) {
			high = alpha / 100f;
			high2 = alpha2 / 100f;
		}else{
			if (flg == 0x1000) {
				flg = 0x10;
			}else if(flg == 0x2000){
				r = g = b = 0.3f;
				r2 = g2 = b2 = 0.3f;
			}else{
				flg = 0;
			}
		}
		UnityEngine.Color col = new UnityEngine.Color(r, g, b, high);
		UnityEngine.Color col2 = new UnityEngine.Color(r2, g2, b2, high2);

		drawImage(
			no, //テクスチャインデックス
			x, //表示x座標
			y, //表示y座標
			cutx, //テクスチャ切り取りx座標
			cuty, //テクスチャ切り取りy座標
			sizex, //テクスチャ切り取り幅
			sizey, //テクスチャ切り取り高さ
			zoomx/100f, //表示拡大・縮小x（１００分率）
			zoomy/100f, //表示拡大・縮小y（１００分率）NO
			turn, //回転
			sizex/2, //回転（拡大）中心位置x
			sizey/2, //回転（拡大）中心位置y
			col, //RGBA指定左上
			col, //RGBA指定右上
			col2, //RGBA指定左下
			col2, //RGBA指定右下
			flg, //弊社特殊機能フラグ // フラグが2の時に半透明
			shared_data.sprite_hanten_flg); //n2.4スプライト反転フラグ
	}
}

/// <summary>
/// num is a slot in shared_data.all_img, not a texture handle; an empty slot (-1) draws nothing.
/// </summary>
private void IdrawImageNumCut(int num, int x, int y, int px, int py, int sx, int sy) {
int rot, cenx, ceny;
	const float32 n = 1.0f;
	if (draw_pos_bai_flg != 0) {
		x *= 2;
		y *= 2;
	}
	if (draw_cut_bai_flg != 0) {
		px *= 2;
		py *= 2;
		sx *= 2;
		sy *= 2;
	}
	x += shared_data.sys_2d_ofs_x;
	y += shared_data.sys_2d_ofs_y;

	cenx = ceny = 0;
	// The low two bits of trans_mode choose quarter turns: 3 gives 270 degrees. The center moves
	// to the middle of the cut only when rotating.
	rot = (gameLibWork.trans_mode) & 3;
	if (rot != 0) {
		rot *= 90;
		cenx = sx/2;
		ceny = sy/2;
	}

	if (shared_data.all_img[num] != -1) {
		UnityEngine.Color col = new UnityEngine.Color(1, 1, 1, 1);
		drawImage(shared_data.all_img[num],
			x,y,px,py,sx,sy,
			n, n, rot,
			cenx, ceny, //cenx, ceny
			col,
			col,
			col,
			col,
			0,
			shared_data.sprite_hanten_flg
			);
	}
}

//----------------------------------------------------

private void java_image_ptn_set_file (GameLib app, String file, int imgIdx, short[] ptnTbl, int ptnIdx, int pal,int cen_flg) {
int i,j,ptn,idx;
int t = shared_data.cut_cen_idx;

	try{
		Iimage_free(imgIdx);
		int len; int dat_len;
		// Exceptions anywhere in this method are swallowed, so a failure can leave the slot freed
		// or the tables partly written.
		byte[] buf = sysFile.fread_buff(file,out dat_len,japan);

		if (dat_len > 0) {
		if (pal != KEY_ALL_WORK_IDX){
			// The palette name is "set_" plus 9999 + pal with at least three digits; pal 1 reads
			// "set_10000". Its bytes overwrite the image data starting at offset KEY_DIR_27.
			String set_name = "set_"+String.Format("{0:D3}",(9999+pal));
			byte[] set = sysFile.fread_buff(set_name,out len,japan);

			if (len > 0) {
				for(i=0; i <len; i++) {
					buf[KEY_DIR_27+i] = set[i];
				}
			}

		}

		shared_data.all_img[ imgIdx ] = makeTexture(imgIdx,buf,1);

		// ptnTbl is read in groups, one group per pattern: each group writes imgIdx once into
		// all_idx at ptnIdx onward, and its coordinates into all_ptn at ptnIdx * 4.
		if(shared_data.all_img[ imgIdx ] != -1 && ptnTbl != null && ptnIdx != -1 && (ptnIdx < 1626)){
			idx=ptnIdx; ptn=ptnIdx*4;   //番号分のインデックス
		  i=ptnTbl.Length;
			for(j=0;j< i;j++){
				// With cen_flg, groups are six shorts: four go to all_ptn and two are halved into
				// efe_tex_center. A 12-entry table fills two all_idx entries, eight all_ptn
				// entries and four centers. The center index starts at cut_cen_idx, which this
				// method does not advance.
				if (cen_flg != 0) {
					if ((j % 6) == 0) {
						app.all_idx[idx++] = (sbyte)imgIdx;          // 画像が格納されているインデックス
					}
					if ((j % 6) < 4) {
						app.all_ptn[ptn++] = ptnTbl[j];
					}else{
						shared_data.efe_tex_center[t++] = (short)(ptnTbl[j] / 2);
					}
				} else {
					if ((j % 4) == 0) {
						app.all_idx[idx++] = (sbyte)imgIdx;          // 画像が格納されているインデックス
					}
					app.all_ptn[ptn++] = ptnTbl[j];            // 像の位置データ
				}
			}
		}
		}

	}catch(System.Exception e){
	}
}
/// <summary>
/// Loads a PNG texture instead of raw bytes, then fills the same pattern tables as
/// java_image_ptn_set_file.
/// </summary>
private void java_image_ptn_set_file_png (GameLib app, String file, int imgIdx,short[] ptnTbl,int ptnIdx , int pal,int cen_flg) {
int i,j,ptn,idx;
int t = shared_data.cut_cen_idx;

	try{
		Iimage_free(imgIdx);
		if (!japan) {
			// Outside the Japanese build, names starting with "set" first try an "e"-prefixed file
			// and fall back to the plain name if that load returns -1.
			if (file.IndexOf("set") == 0) {
				shared_data.all_img[imgIdx] = makeTexture_png(imgIdx, "e" + file, 1);
				if (shared_data.all_img[imgIdx] == -1) {
					shared_data.all_img[imgIdx] = makeTexture_png(imgIdx, file, 1);
				}
			} else {
				shared_data.all_img[imgIdx] = makeTexture_png(imgIdx,file,1);
			}
		} else {
			shared_data.all_img[imgIdx] = makeTexture_png(imgIdx,file,1);
		}
		// Marked as a PNG load even when makeTexture_png returned -1; Iimage_free only looks at
		// this mark for a loaded slot.
		img_load_type[imgIdx] = 1;
		
		if(shared_data.all_img[imgIdx] != -1 && ptnTbl != null && ptnIdx != -1 && (ptnIdx < 1626)){
			idx=ptnIdx; ptn=ptnIdx*4;   //番号分のインデックス
			j = ptnTbl.Length;
			for(i=0;i< j;i++){
				if (cen_flg != 0) {
					if ((i % 6) == 0) {
						app.all_idx[idx++] = (sbyte)imgIdx;          // 画像が格納されているインデックス
					}

					if ((i % 6) < 4) {
						app.all_ptn[ptn++] = ptnTbl[i];
					} else {
						shared_data.efe_tex_center[t++] = (short)(ptnTbl[i] / 2);
					}
				} else {
					if ((i % 4) == 0) {
						app.all_idx[idx++] = (sbyte)imgIdx;          // 画像が格納されているインデックス
					}
					app.all_ptn[ptn++] = ptnTbl[i];            // 像の位置データ
				}
			}
		}

	}catch(System.Exception e){
	}
}


//-----------------------------------------------------------------

// アセットバンドルの名前取得 引数はdata/power_up
public String get_data_bundle_name(String fname){
	return null;
}


// アセットバンドルの名前取得
public String get_bgm_bundle_name() {
String pack;
// Gives "data00.bin", under sdcard_path when storage_mode is 1 and under mem_path otherwise.
String str = String.Format("{0}{1:D2}.bin", "data", 0);
	if (storage_mode == 1) {
		pack = this.sdcard_path;
	} else {
		pack = this.mem_path;
	}
	return pack + str;
}

// アセットバンドルの名前取得
public String get_bvoice_bundle_name() {
String pack;
// Same path rule as get_bgm_bundle_name, for "data08.bin".
String str = String.Format("{0}{1:D2}.bin", "data", 8);
	if (storage_mode == 1) {
		pack = this.sdcard_path;
	} else {
		pack = this.mem_path;
	}
	return pack + str;
}

//----------------------------------------------------

private void vib_set() {
	gameLibWork.vib_cnt = 1;
}

//----------------------------------------------------

private bool drawAtPointMapBuff_Write_id_init() {
	return true;
}

private void drawAtPointMapBuff_Write_id_end() {
}

private void SprReqSort(int st, int ed) {
}

private void SprReqTrans(int st, int ed, int mode) {
}

//----------------------------------------------------

private String StrKeta(GameLib app, String str, int keta) {
	int i;
	int plus = 0;

	// A keta of 10 or more means left-aligned with width keta % 10. ("ab", 5) gives "   ab" and
	// ("ab", 15) gives "ab   ". Strings already that long are returned unchanged.
	if (keta >= 10) {
		plus = 1;
		keta = keta % 10;
	}

	for(i=str.Length ; i< keta;i++)
	{
		if(plus != 0)
			str = str + " ";
		else
			str = " " + str;
	}
	return str;
}

private String NumKeta(GameLib app, int num, int keta) {
	int plus = 0;

	String str;

	if (keta >= 10) {
		plus = 1;
		keta = keta % 10;
	}

	// 負円処理さん
	if (plus == 0) {
		if(num < 0) {
			num *= -1;
			keta--;
			str = "" + (num + num_keta_tbl[keta]);
			str = "-"+str.Substring(1);
		} else {
			str = ""+(num + num_keta_tbl[keta]);
			if (keta != 0) {
				str = str.Substring(1);
			}
		}
	} else {
		// In padded mode the text is nums followed by num, cut from index 9 - keta; num 5 with
		// keta 13 keeps "nums" + "5" from index 6. A negative sign costs one more character of
		// width.
		if(num < 0) {
			keta--;
		}
		str = this.nums + num;
		str = str.Substring(9 - keta);
	}

return str;
}

//--------------------------------------------------

private void key_make(GameLib app) {
}

//----------------------------------------------

private void drawString(String str, int x, int y, int pri, int buff_mode) {
	// Applies the same doubling and offset as _drawString.
	if (draw_pos_bai_flg != 0) {
		x *= 2;
		y *= 2;
	}
	x += shared_data.sys_2d_ofs_x;
	y += shared_data.sys_2d_ofs_y;
	drawString(str, x, y);
}

//----------------------------------------------

public void image_set_tbl(int idx) {
	String pack;
	if (japan) {
		pack = texture_tbl[idx];
	} else {
		pack = e_texture_tbl[idx];
	}
	// Slot 11 appends "1" to its name, giving "sys_tex_111"; the texture is made in slot 78 + idx.
	if (idx == 11) pack += "1";
	shared_data.sys_tex_font[idx] = makeTexture_png(78+idx,pack,1);
}

private void app_image_load() {
int i;

	// The loop covers slots 0 to 10; slot 11 is left as it is.
	for(i=0;i<11;i++){
		image_set_tbl(i);
	}
}

private void app_image_delate(GameLib app) {
int i;
	// Frees the same slots 0 to 10 with deleteTexture2, and marks each -1 so it will be reloaded.
	for(i=0;i<11;i++) {
		deleteTexture2(shared_data.sys_tex_font[i]);
		shared_data.sys_tex_font[i] = -1;
		GSYS.res_unload_req_flg = 1; // iimage_free()したので、再度テクスチャを読む必要があるフラグを立てる
	}
}

} // gameSystem
