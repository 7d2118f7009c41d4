/*
 * Part of gameSystem that provides a layered 2D renderer on Unity, along with a few helpers: a
 * retrying text-file writer, an input character filter and thin wrappers over Binding. Draw calls
 * (drawImage, fillRect, fillTriangle, tex_font_req) do not render anything themselves; each one
 * appends a quad or triangle to the req_* arrays at slot req_cnt. req_flush then sorts those
 * requests, groups them into submeshes by flag and texture, and writes them into a single mesh on
 * the current layer's object, taking materials from a cache keyed by render settings. The calls
 * must run in order: req_init resets everything, then for each layer g2d_req_init picks that
 * layer's camera and mesh, the draw calls queue requests, and req_flush builds the mesh and moves
 * cam_layer to the next of the seven layers. Textures are stored in tex_tbl, and the font texture
 * sits in slot 299.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using Object = UnityEngine.Object;

	public partial class gameSystem
	{
		/// <summary>
		/// Writes the first len strings to the named file under the save folder as UTF-8 lines
		/// ending in CRLF. It returns len on success. If an attempt fails, the exception is logged
		/// and the whole file is recreated and rewritten, up to five attempts; when all five fail,
		/// j ends at 5 and -1 is returned.
		/// </summary>
		private static int file_save_string(string name, string[] str, int len)
		{
			FileStream fsw = null;
			int j;
			for (j = 0; j < 5; j++)
			{
				int i;
				int err = 0;
				try
				{
					string fwd1 = "../savefolder/lapis/";
					fsw = new FileStream(fwd1 + name, FileMode.Create, FileAccess.Write);
					for (i = 0; i < len; i++)
					{
						byte[] bin = Encoding.GetEncoding("utf-8").GetBytes(str[i] + "\r\n");
						int size = bin.Length;
						fsw.Write(bin, 0, size);
						bin=null;
					}
				}
				catch (Exception e)
				{
					Debug.LogError("" + e);
					err = 1;
				}
				finally
				{
					if (fsw != null)
					{
						fsw.Close();
						fsw.Dispose();
					}
				}
				// A successful pass leaves err at 0 and exits the loop with j below 5, so the j >=
				// 5 test only sees retries that were used up.
				if (err == 0)
				{
					break;
				}
			}
			if (j >= 5)
			{
				return -1;
			}
			return len;
		}
		/// <summary>
		/// Returns null if any single character of without_string occurs anywhere in instr;
		/// otherwise it returns instr unchanged.
		/// </summary>
		public static string chk_input_string(string instr)
		{
			for (var i = 0; i < without_string.Length; i++) {
				if (instr.IndexOf(without_string.Substring(i,1))>=0) {	//指定された文字列が存在？
					return null;
				}
			}
			return instr;
		}
		private void gcm_start()
		{
			Binding.gcm_start();
		}
		private void gcm_add()
		{
			Binding.gcm_add();
		}
		private void gcm_delete()
		{
			Binding.gcm_delete();
		}
		/// <summary>
		/// sys_save[81] chooses the branch: any non-zero value calls gcm_add, and zero calls
		/// gcm_delete.
		/// </summary>
		private void gcm_setting(GameLib app)
		{
			if (app.sys_save[81] != 0)
			{
				gcm_add();
			}
			else
			{
				gcm_delete();
			}
		}
		/// <summary>
		/// Calls Binding.gcm_alarm only while sys_save[81] is non-zero, the same switch that
		/// gcm_setting checks.
		/// </summary>
		private void gcm_alarm(GameLib app)
		{
			if (app.sys_save[81] != 0)
			{
				Binding.gcm_alarm();
			}
		}
		//=============================================================================
		/*
		   描画リクエスト管理
		*/
		public void g2d_camera_enable()
		{
			//カメラの有効化
			for (var i = 1; i < 8; i++)
			{
				// Only slots 1 to 7 hold layer cameras; slot 0 is left null by g2d_init, so it is
				// skipped here.
				if (gcam_tbl[i] != null)
				{
					gcam_tbl[i].GetComponent<Camera>().enabled = true;
				}
			}
		}
		public void g2d_camera_disable()
		{
			//カメラの無効化
			for (var i = 1; i < 8; i++)
			{
				if (gcam_tbl[i] != null)
				{
					gcam_tbl[i].GetComponent<Camera>().enabled = false;
				}
			}
		}
		/// <summary>
		/// Builds seven layer cameras and seven mesh objects once. Camera 1 clears to black and
		/// each later camera clears only depth, so higher layers draw on top of lower ones. The
		/// main camera's cullingMask is set to 0, so it draws none of the scene objects. The method
		/// also allocates 5000 request slots with room for four vertices each, sets up the font,
		/// and stores the game size that g2d_camera_init uses to scale.
		/// </summary>
		private void g2d_init(int w, int h)
		{
			//--ゲーム用の初期化処理--
			//--カメラ作成 --
			camera.cullingMask = 0;	//シーン用は表示しない設定
			gcam_tbl[0] = null;				//0はメインカメラなのでクリアしておく
			for (var i = 1; i < 8; i++)
			{
				gcam_tbl[i] = new GameObject();	//カメラ中継用
				gcam_tbl[i].name = "camera " + i;
				gcam_tbl[i].AddComponent<Camera>();
				if (i == 1)
				{
					gcam_tbl[i].GetComponent<Camera>().clearFlags = CameraClearFlags.SolidColor;
					gcam_tbl[i].GetComponent<Camera>().backgroundColor = new Color(0, 0, 0);
				}
				else
				{
					gcam_tbl[i].GetComponent<Camera>().clearFlags = CameraClearFlags.Depth;
				}
				//--メッシュ作成 --
				gobj2d_tbl[i] = new GameObject();	//メッシュ用
				gobj2d_tbl[i].name = "mesh " + i;
				gobj2d_tbl[i].AddComponent<MeshFilter>();
				gobj2d_tbl[i].AddComponent<MeshRenderer>();
				var mr = gobj2d_tbl[i].GetComponent<MeshRenderer>();
				mr.receiveShadows = false;
				mr.castShadows = false;
				var mf = gobj2d_tbl[i].GetComponent<MeshFilter>();
				// Each mesh object gets its own Mesh, and req_flush clears and refills it every
				// time its layer is flushed.
				mf.mesh = new Mesh();

				//2Dカメラのズーム率初期化
				layer_zoom[i] = 1.0f;
			}
			// The material cache starts empty; makeMaterial maps each settings key to a slot in
			// mtl_tbl, and mtl_idx is the next free slot.
			mtl_dict = new Dictionary<long, int>();
			mtl_idx = 0;
			for (var i = 0; i < 5000; i++)
			{
				req_vert[i] = new Vector3[4];
				req_uv[i] = new Vector2[4];
				req_col[i] = new Color[4];
			}
			pofs = 0.0f;
			draw_pofs = 0.0f;
			//フォント用テクスチャ準備
			tex_font_init();
			for (var i = 0; i < 10; i++)
			{
				save_clip[i] = new int[4];
			}
			//ゲームサイズ保存
			disp_width = w;
			disp_height = h;
			//buster2側のリセット処理
			setClip(-screen_ofx, -screen_ofy, screen_width, screen_height);
			save_clip_idx = 0;
			clip_enable_flg = true;
		}

		/*--カメラの設定関連--*/
		private void g2d_camera_init(float zoom)
		{
			float xz, yz;
			float w, h;
			var windowflg = true;
			gcam.GetComponent<Camera>().depth = cam_layer;
			// The camera's depth and culling bit both equal cam_layer, and req_flush/g2d_req_init
			// put the mesh object on that same layer. Each camera therefore sees only its own
			// mesh, and cameras with a higher depth draw later.
			gcam.GetComponent<Camera>().cullingMask = 1 << cam_layer;  //描画レイヤーの指定

			//座標変換サイズを実行時の解像度に合わせる
			if ((float)camera.pixelWidth / (float)disp_width < (float)camera.pixelHeight / (float)disp_height)
			{
				view_scale = (float)camera.pixelWidth / (float)disp_width;
			}
			else
			{
				view_scale = (float)camera.pixelHeight / (float)disp_height;
			}
			w = (float)(disp_width * view_scale);
			h = (float)(disp_height * view_scale);
			xz = (camera.pixelWidth - w) / 2.0f;	//中央にウインドウ設定
			yz = (camera.pixelHeight - h) / 2.0f;

			//描画先のウインドウ設定
			if (windowflg)
			{
				gcam.GetComponent<Camera>().rect = new Rect(xz / camera.pixelWidth, yz / camera.pixelHeight, w / camera.pixelWidth, h / camera.pixelHeight);
				// disp_height / 2 is integer division that happens before the float divide by
				// zoom; a zoom of 2 halves the visible height, which doubles the apparent size.
				gcam.GetComponent<Camera>().orthographicSize = disp_height / 2 / zoom;
			}
			view_x = xz;
			view_y = yz;

			//描画先の設定
			gcam.GetComponent<Camera>().orthographic = true;              //平行投影法の採用（ 3D視点のズレが無くなる ）
			gcam.GetComponent<Camera>().near = 0.3f;                         //カメラの描画開始位置
			gcam.GetComponent<Camera>().far = 5001.0f;                      //カメラの描画終了位置（レイヤー数） +1
			// The camera sits over the centre of the game area at z 5000. set_vert gives each
			// vertex z = req_cnt, so later requests end up nearer the camera. The far plane at
			// 5001 keeps z from 0 upward inside the view.
			gcam.GetComponent<Camera>().transform.position = new Vector3(disp_width / 2 + 0.5f, disp_height / 2 + 0.5f, 5000.0f); //俯瞰ポジション設定
			if (screen_rotate == 0)
			{
				// A 180° turn about X makes the camera look down -z with y increasing downward on
				// screen, which matches top-left-origin game coordinates. The 180° turn about Y
				// instead makes x run right to left while y increases upward.
				gcam.GetComponent<Camera>().transform.rotation = new Quaternion(1.0f, 0, 0, 0);   //Ｙ軸を上にして上から見る用（XZ平面）
			}
			else
			{
				gcam.GetComponent<Camera>().transform.rotation = new Quaternion(0, 1.0f, 0, 0);   //Ｙ軸を上にして上から見る用（XZ平面、鏡写し用）
			}
		}
		/// <summary>
		/// Works like the other overload, but the caller supplies the viewport in screen pixels (x,
		/// y, w, h) and the view centre (cx, cy). The orthographic size comes from the unscaled
		/// height h2, and this overload always uses the rotation about X.
		/// </summary>
		private void g2d_camera_init(float zoom, float x, float y, float w, float h, float w2, float h2, float cx, float cy)
		{
			var windowflg = true;
			gcam.GetComponent<Camera>().depth = cam_layer;
			gcam.GetComponent<Camera>().cullingMask = 1 << cam_layer;  //描画レイヤーの指定

			//描画先のウインドウ設定
			if (windowflg)
			{
				gcam.GetComponent<Camera>().rect = new Rect(x / camera.pixelWidth, y / camera.pixelHeight, w / camera.pixelWidth, h / camera.pixelHeight);
				gcam.GetComponent<Camera>().orthographicSize = (h2 / 2.0f) / zoom;
			}

			//描画先の設定
			gcam.GetComponent<Camera>().orthographic = true;              //平行投影法の採用（ 3D視点のズレが無くなる ）
			gcam.GetComponent<Camera>().near = 0.3f;                         //カメラの描画開始位置
			gcam.GetComponent<Camera>().far = 5001.0f;                      //カメラの描画終了位置（レイヤー数） +1
			gcam.GetComponent<Camera>().transform.position = new Vector3(cx + 0.5f, cy + 0.5f, 5000.0f); //俯瞰ポジション設定
			gcam.GetComponent<Camera>().transform.rotation = new Quaternion(1.0f, 0, 0, 0);   //Ｙ軸を上にして上から見る用（XZ平面）
		}

		// 描画処理の開始（リクエスト初期化処理）
		public void req_init()
		{
			// Turns off every layer camera and mesh; g2d_req_init turns back on only the layers
			// that are used afterwards.
			for (var i = 1; i < 8; i++)
			{
				gcam_tbl[i].SetActiveRecursively(false);
				gobj2d_tbl[i].SetActiveRecursively(false);
			}
			req_cnt = 0;
			g3d_req_cnt = 0;
			cam_layer = 1;
			// A game_end_flg of 4 is cleared here, and any other value is left as it is.
			if (gameLibWork.game_end_flg == 4)
			{
				gameLibWork.game_end_flg = 0;
			}
		}

		// 描画処理の開始（リクエスト初期化処理）
		public void g2d_req_init(float zoom)
		{
			// 通常２Ｄ用
			gcam = gcam_tbl[cam_layer];
			gobj2d = gobj2d_tbl[cam_layer];

			g2d_camera_init(zoom);
			// カメラとオブジェクトをアクティブ化
			gobj2d.layer = cam_layer;
			gcam.SetActiveRecursively(true);
			gobj2d.SetActiveRecursively(true);
		}
		public void g2d_req_init(float zoom, float x, float y, float w, float h, float cx, float cy)
		{
			// 通常２Ｄ用
			gcam = gcam_tbl[cam_layer];
			gobj2d = gobj2d_tbl[cam_layer];

			// Turns a top-down y into Unity's bottom-up viewport y, assuming a 960-pixel-high game
			// area; for example, y 100 with h 200 becomes 960 - 300 = 660. The rect is then scaled
			// and offset by the view_scale, view_x and view_y that the other g2d_camera_init
			// stored.
			y = 960 - (y + h);
			g2d_camera_init(zoom,
				view_x + (x * view_scale), view_y + (y * view_scale), w * view_scale, h * view_scale, w, h, cx, cy);
			// カメラとオブジェクトをアクティブ化
			gobj2d.layer = cam_layer;
			gcam.SetActiveRecursively(true);
			gobj2d.SetActiveRecursively(true);
		}

		//カサンマテリアルかチェック
		public int KasanMaterialChk(string mat_name)
		{
			int i, len, kasan_flg;
			string[] kasan_list = new string[2] { "mon08_2 (Instance)", "mon08_g_2 (Instance)" };

			kasan_flg = 0;
			len = kasan_list.Length;
			for (i = 0; i < len; i++)
			{
				if (kasan_list[i] == mat_name)
				{
					kasan_flg = 1;
				}
			}
			return kasan_flg;
		}

		/// <summary>
		/// Builds a shader name from the settings and loads it. "zw0" is added only when zwrite_idx
		/// is 0, "db" plus the blend index and "bi" plus bind_idx are always added, and "co" plus
		/// combine_idx is added only for bind_idx 1. For example, zwrite 1, blend 2, bind 1,
		/// combine 0 gives "db2bi1co0". A material is created only when cull_idx is 1 and light_idx
		/// is 0; in every other case, and on any exception, the result is null.
		/// </summary>
		public Material loadMaterial(int properties_idx, int zwrite_idx, int dblend_idx, int cull_idx, int bind_idx, int combine_idx, int light_idx)
		{
			String s = "";
			UnityEngine.Material ret_mat = null;

			if (zwrite_idx == 0)
			{
				s = s + "zw" + zwrite_idx;
			}
			s = s + "db" + dblend_idx;

			s = s + "bi" + bind_idx;
			if (bind_idx == 1)
			{
				s = s + "co" + combine_idx;
			}
			try
			{
				if ((cull_idx == 1) && (light_idx == 0))
				{
					ret_mat = new UnityEngine.Material(Shader.Find(s));
				}
			}
			catch (Exception e)
			{
				//何もしない
			}
			return (ret_mat);
		}

		public Material makeMaterial(int properties_idx, int zwrite_idx, int dblend_idx, int cull_idx, int bind_idx, int combine_idx, int light_idx, int tno, int reset_mode)
		{
			UnityEngine.Material ret_mat;
			int i;
			long ix;
			int reset_mat_index;

			// Packs the settings into decimal digits and then appends the texture number. For
			// example, zwrite 1, blend 2, cull 1, bind 1 and tno 5 give (10+200+1000+10000)*1000+5
			// = 11210005. Keys stay distinct only while each index is a single digit and tno is
			// below 1000.
			ix = ((long)properties_idx + zwrite_idx * 10 + dblend_idx * 100 + cull_idx * 1000 + bind_idx * 10000 + combine_idx * 100000 + light_idx * 1000000) * 1000 + tno;

			reset_mat_index = -1;
			// With reset_mode set, an existing entry is removed and its slot is remembered, so the
			// reload below takes the same mtl_tbl slot instead of consuming a new one.
			if ((reset_mode != 0) && (mtl_dict.ContainsKey(ix) == true))
			{
				reset_mat_index = mtl_dict[ix];
				mtl_tbl[reset_mat_index] = null;
				mtl_dict.Remove(ix);
			}
			if (mtl_dict.ContainsKey(ix))
			{
				i = mtl_dict[ix];
				ret_mat = mtl_tbl[i];
			}
			else
			{
				if (reset_mat_index == -1)
				{
					mtl_dict.Add(ix, mtl_idx);
					ret_mat = mtl_tbl[mtl_idx] = loadMaterial(properties_idx, zwrite_idx, dblend_idx, cull_idx, bind_idx, combine_idx, light_idx);
					mtl_idx = mtl_idx + 1;
				}
				else
				{
					mtl_dict.Add(ix, reset_mat_index);
					ret_mat = mtl_tbl[reset_mat_index] = loadMaterial(properties_idx, zwrite_idx, dblend_idx, cull_idx, bind_idx, combine_idx, light_idx);
				}
			}
			// A cached material still gets its mainTexture set again on every call, from
			// tex_tbl[tno].
			if (bind_idx == 1)
			{
				ret_mat.mainTexture = tex_tbl[tno];
			}
			return ret_mat;
		}
		public void deleteGameObjectRec(int no)
		{
			if (GSYS.cobj_data_obj[no] != null)
			{	//new された状態のものを deleteしようとしたときに落ちるのを暫定対応
				// Nothing is destroyed here; the slot is only flagged in cobj_data_del_flg.
				cobj_data_del_flg[no] = true;
			}
		}
		public void deleteTexRec(int no)
		{
			if ((no >= 0) && (tex_tbl[no] != null))
			{
				// Like deleteGameObjectRec, this only sets a flag; the texture stays in tex_tbl.
				cobj_tex_del_flg[no] = true;
			}
		}

		private void deleteMaterial()
		{
			// Clears references in the first 500 material slots.
			for (int i = 0; i < 500; i++)
			{
				if (mtl_tbl[i] != null)
				{
					mtl_tbl[i] = null;
				}
			}
		}

		/// <summary>
		/// Builds the current layer's mesh from the queued requests. Mode 0 sorts the requests
		/// before grouping them, and any other mode keeps them in submission order. Runs of
		/// requests with the same flags and texture become one submesh with one material. At the
		/// end, if anything was queued, the counters are reset and cam_layer moves on.
		/// </summary>
		public void req_flush(int mode)
		{
			int i, j, idx, next_i = 0;
			MeshRenderer mr = gobj2d.GetComponent<MeshRenderer>();
			MeshFilter mf = gobj2d.GetComponent<MeshFilter>();
			Mesh mesh = mf.mesh;
			int vcnt = 0, tcnt = 0;

			int vpos = 0, tpos = -1, v_cnt = 0;
			int sort_cnt = 0;

			// This one-element array is only a placeholder; in mode 0 it is replaced by an array
			// with one entry per request.
			int[] surface_sort = new int[1];

			//今回利用する文字位置を再計算
			dynamic_font_pos_recalc();

			//--clear--
			mesh.Clear();                                       // 必ずメッシュをクリアしてからじゃないとオブジェクト消えます

			if (mode == 0)
			{
				//ソートリストの作成
				surface_sort = new int[req_cnt];
				for (i = 0; i < req_cnt; i++)
				{
					int sort_key = 0;
					int img_flg = (req_flg[i] & KEY_DIR_1);
					int blend_mode = (req_flg[i] & 0x000000f0);	//BLENDMODEのみ抽出（１６段階）

					for (j = 0; j < req_vcnt[i]; j++)
					{
						// If any vertex has alpha other than 1, bit 0x02000000 marks the request
						// as transparent; a blend mode equal to KEY_DIR_2 sets the same bit.
						if (req_col[i][j].a != 1)
						{
							sort_key |= 0x02000000;	//頂点α
							break;
						}
					}
					if (blend_mode == KEY_DIR_2)
					{
						sort_key |= 0x02000000;
					}
					if (img_flg == 1)
					{
						sort_key |= 0x01000000;	//画像フラグ
						sort_key |= req_tno[i] << KEY_DIR_SC_UP;	//テクスチャ番号
					}
					// The request index goes in the low bits (read back with the mask 0xfff), so
					// an ascending sort orders requests as opaque untextured, opaque textured by
					// texture number, transparent untextured, then transparent textured, with ties
					// kept in submission order. For example, a textured opaque request 0, a plain
					// opaque request 1 and a plain half-alpha request 2 sort to 1, 0, 2.
					sort_key |= i;	//元の登録順の位置
					surface_sort[i] = sort_key;
				}

				Array.Sort(surface_sort);       // リストをソートする
			}

			//マテリアル切り替え位置の検出
			for (i = 0; i < req_cnt; i++)
			{
				if (mode == 0)
				{
					idx = surface_sort[i] & 0x00000fff;
					// For the last entry next_i keeps an older value, and in the unsorted branch
					// it equals req_cnt; the i == req_cnt - 1 test below short-circuits before
					// either of those is read.
					if (i < req_cnt - 1)
					{
						next_i = surface_sort[i + 1] & 0x00000fff;
					}
				}
				else
				{
					//ソートなし
					idx = i;
					next_i = i + 1;
				}

				int img_flg = (req_flg[idx] & KEY_DIR_1);

				req_mtl[idx] = sort_cnt;						//サブメッシュ番号（キャッシュ用番号）

				vcnt += req_vcnt[idx];
				// Each request adds (vertices - 2) * 3 indices: 6 for a quad and 3 for a triangle.
				tcnt += (req_vcnt[idx] - 2) * 3;
				// A submesh ends at the last request or wherever the next request differs in flags
				// or, for images, in texture number.
				if ((i == (req_cnt - 1)) || (req_flg[idx] != req_flg[next_i]) || ((img_flg == 1) && (req_tno[idx] != req_tno[next_i])))
				{         // tno変化点
					mtl_tcnt[sort_cnt] = tcnt;					//サブメッシュ内のインデックス数
					mtl_flg[sort_cnt] = req_flg[idx];
					mtl_tno[sort_cnt] = req_tno[idx];				// Tno を登録する。マテリアルを変更する位置

					//ソート値キーコードのコピー
					if (mode == 0)
					{
						// The submesh keeps the sort key's high bits; unsorted mode marks every
						// submesh transparent, so each one gets z_buffer 1 further down.
						mtl_s[sort_cnt] = surface_sort[i] & 0x7f000000;
					}
					else
					{
						mtl_s[sort_cnt] = 0x02000000;
					}

					sort_cnt++;
					tcnt = 0;
				}
			}
			// SubMeshの数を決定
			mesh.subMeshCount = sort_cnt;

			// SubMesh別のTriangles（面情報）変数を初期化
			var vertices = new Vector3[vcnt];
			var uv = new Vector2[vcnt];
			var colors = new Color[vcnt];
			var triangles = new int[sort_cnt][];

			for (i = 0; i < sort_cnt; i++)
			{
				triangles[i] = new int[mtl_tcnt[i]];	//トライアングルの配列数分だけ確保しておく
			}

			// サブメッシュ付きのマテリアル配列を初期化
			var materials = new Material[sort_cnt];

			//頂点情報とかの設定
			for (i = 0; i < req_cnt; i++)
			{
				int flg_img;

				//ソート済みリスト番号の取り出し
				if (mode == 0)
				{
					idx = surface_sort[i] & 0x00000fff;
				}
				else
				{
					idx = i;
				}
				flg_img = (req_flg[idx] & KEY_DIR_1);

				// The index write position v_cnt starts again at 0 whenever a new submesh begins.
				if (tpos != req_mtl[idx])
				{
					v_cnt = 0;
					tpos = req_mtl[idx];
				}

				//頂点設定
				for (j = 0; j < req_vcnt[idx]; j++)
				{
					vertices[vpos + j] = req_vert[idx][j];
				}
				//UV設定
				if (flg_img == 1)
				{
					// Untextured requests leave their UVs at the default of zero.
					for (j = 0; j < req_vcnt[idx]; j++)
					{
						uv[vpos + j] = req_uv[idx][j];
					}
				}
				//カラー設定
				for (j = 0; j < req_vcnt[idx]; j++)
				{
					colors[vpos + j] = req_col[idx][j];
				}
				//インデックス設定
				triangles[tpos][v_cnt + 0] = vpos + 0;
				triangles[tpos][v_cnt + 1] = vpos + 1;
				triangles[tpos][v_cnt + 2] = vpos + 2;
				if (req_vcnt[idx] == 4)
				{
					triangles[tpos][v_cnt + 3] = vpos + 2;
					triangles[tpos][v_cnt + 4] = vpos + 3;
					triangles[tpos][v_cnt + 5] = vpos + 0;
				}
				vpos += req_vcnt[idx];
				v_cnt += (req_vcnt[idx] - 2) * 3;
			}
			mesh.vertices = vertices;
			mesh.uv = uv;
			mesh.colors = colors;

			// Submesh別にTriangleを設定する
			for (i = 0; i < sort_cnt; i++)
			{
				int flg_img;
				int blend_mode;

				flg_img = (mtl_flg[i] & KEY_DIR_1);
				blend_mode = (mtl_flg[i] & 0x000000f0);	//BLENDMODEのみ抽出（１６段階）
				var y = blend_mode >> 4;					//ブレンドモード用
				UnityEngine.Material hoge = null;

				mesh.SetTriangles(triangles[i], i);

				int z_buffer, fil_idx;

				// z_buffer is 1 for transparent submeshes and 0 for opaque ones, and it is passed
				// as zwrite_idx, so only opaque submeshes get the "zw0" shader prefix.
				z_buffer = (((mtl_s[i] & 0x02000000)==0) ? 0 : 1);
				if (flg_img == 1)
				{
					// Texture 299 and above, which includes the font texture, use combine index 1;
					// lower slots use 0.
					fil_idx = ((mtl_tno[i] < 299)?0:1);	//テクスチャ番号による設定の切替
					hoge = makeMaterial(0, z_buffer, y, 1, 1, fil_idx, 0, mtl_tno[i], 0);
				}
				else
				{
					hoge = makeMaterial(0, z_buffer, y, 1, 0, 0, 0, 0, 0);
				}
				materials[i] = hoge;
			}

			// マテリアル玉を反映
			mr.materials = materials;

			// An empty flush leaves cam_layer unchanged, so the next g2d_req_init uses the same
			// camera again.
			if (req_cnt > 0 || g3d_req_cnt > 0)
			{
				req_cnt = 0;
				g3d_req_cnt = 0;
				cam_layer++;
			}
		}

		/*--テクスチャの読み込み部分--*/
		private int makeTexture(int no, string name, int type)
		{
			int ret_no = -1;

			try
			{
				deleteTexture(no);
				//　テクスチャー作成
				if (type == 0)
				{
					tex_tbl[no] = new Texture2D(4, 4, TextureFormat.ARGB32, false);
					tex_tbl[no].filterMode = FilterMode.Point;
				}
				else
				{
					tex_tbl[no] = new Texture2D(4, 4, TextureFormat.ARGB32, false);
					tex_tbl[no].filterMode = FilterMode.Bilinear;
				}
				int out_size;
				byte[] dat_ptr = sysFile.fread_buff(name, out out_size, japan);
				tex_tbl[no].LoadImage(dat_ptr);
				cobj_tex_del_flg[no] = false;
				ret_no = no;
			}
			catch (Exception e)
			{
			}
			return (ret_no);
		}

		// バッファからテクスチャリード
		private int makeTexture(int no, byte[] buff, int type)
		{
			int ret_no = -1;

			try
			{
				deleteTexture(no);
				//　テクスチャー作成
				if (type == 0)
				{
					tex_tbl[no] = new Texture2D(4, 4, TextureFormat.ARGB32, false);
					tex_tbl[no].filterMode = FilterMode.Point;
				}
				else
				{
					tex_tbl[no] = new Texture2D(4, 4, TextureFormat.ARGB32, false);
					tex_tbl[no].filterMode = FilterMode.Bilinear;
				}
				tex_tbl[no].LoadImage(buff);
				cobj_tex_del_flg[no] = false;
				ret_no = no;
			}
			catch (Exception e)
			{

			}
			return (ret_no);
		}


		/// <summary>
		/// Reuses the first of the 300 recorded texture slots whose stored name matches. If none
		/// matches, it loads into tex_idx and records the name there. In both cases it then binds
		/// the resolved slot with set_material.
		/// </summary>
		private void makeTexture_png_sub(int obj_idx, int tex_idx, string tex_name, int dblend, int flg, int reset_mode)
		{
			//全テクスチャ名と照合し、同じテクスチャ名だった場合そのファイルは読み込まない
			int i, read_idx;

			read_idx = -1;
			for (i = 0; i < 300; i++)
			{
				if (string.Compare(keep_read_tex_name[i], tex_name) == 0)
				{
					read_idx = i;
					break;
				}
			}
			if (read_idx == -1)
			{
				makeTexture_png(tex_idx, tex_name, 1);
				keep_read_tex_name[tex_idx] = tex_name;
				read_idx = tex_idx;
			}
			GSYS.set_material(obj_idx, read_idx, dblend, flg, reset_mode);
		}
		//ｐｎｇ版（アセットバンドル化対応版）
		private int makeTexture_png(int no, string name, int type)
		{
			int ret_no = -1;

			try
			{
				deleteTexture2(no);
				var tex_bundle = get_data_bundle_name(name);
				if (tex_bundle != null)
				{
					//断片的に読み込まれている場合
					var bundle = AssetBundle.LoadFromFile(tex_bundle);
					tex_tbl[no] = bundle.LoadAsset(name) as Texture2D;
					bundle.Unload(false);
					if (tex_tbl[no] == null)
					{
						return -1;
					}
				}
				else
				{
					//最初からシーン等で読み込まれているものは高速読みの方でOK
					tex_tbl[no] = Resources.Load(name) as Texture2D;
					if (tex_tbl[no] == null)
					{
						return -1;
					}
				}
				cobj_tex_del_flg[no] = false;
				ret_no = no;
			}
			catch (Exception e)
			{
			}
			return (ret_no);
		}

		//テクスチャアンロード（データ有の場合のみ）
		public void deleteTexture(int no)
		{
			// Textures made with makeTexture are destroyed; deleteTexture2 is used for assets that
			// were loaded.
			if ((no >= 0) && (tex_tbl[no] != null))
			{
				Object.Destroy(tex_tbl[no]);
				tex_tbl[no] = null;
			}
		}

		//アセットバンドルアンロード
		public void deleteTexture2(int no)
		{
			if ((no >= 0) && (tex_tbl[no] != null))
			{
				Resources.UnloadAsset(tex_tbl[no]);
				tex_tbl[no] = null;
			}
		}

		private int tex_getWidth(int no)
		{
			if ((no >= 0) && (tex_tbl[no] != null))
			{
				return (tex_tbl[no].width);
			}
			return 0;
		}
		private int tex_getHeight(int no)
		{
			if ((no >= 0) && (tex_tbl[no] != null))
			{
				return (tex_tbl[no].height);
			}
			return 0;
		}

		private void set_pofs(float ofs)
		{
			pofs = ofs;
		}

		private void set_draw_ofs(float ofx, float ofy)
		{
			draw_ofx = ofx;
			draw_ofy = ofy;
		}

		//フォント情報を再設定する（再生成処理に近い）
		public void text_font_reload(int mode = 0)
		{
			// A non-zero mode reloads only after the font has been loaded once; mode 0 always
			// loads.
			if ((mode != 0) && (text_font_start_flg == 0))
			{
				return;			//２回目以降の load を行わない場合の制御
			}
			font_reset_flg = 1;		//フォント情報リセットフラグON
			text_font_start_flg = 1;	//見出しフォント作成完了フラグ
			for (int retry = 0; retry < 1; retry++)
			{
				tex_font_res[retry] = null;
				tex_font_res[retry] = Resources.Load("font/PixelMplusRegular_0") as Font;
				// フォントのテクスチャをイメージ管理テクスチャに登録しておく
				tex_tbl[299 + retry] = (Texture2D)tex_font_res[retry].material.mainTexture;
			}
		}

		//フォント用表示の初期化
		private void tex_font_init()
		{
			dynamic_font_tex_dict = new Dictionary<int, string>();
			font_str_req_dict = new Dictionary<int, FontStrReqPos>();

			tex_font_st = 0;
			tex_font_ed = 0;

			text_font_reload(0);	//読み込み
		
			//フォントテクスチャの再チェック
			font_render_flg = 0;
			// If the glyph 'A' is already available, font_render_flg is set to 1. While it stays
			// 0, text routines first ask the font to render each character before looking it up.
			for (int retry = 0; retry < 1; retry++)
			{
				CharacterInfo ch = new CharacterInfo();
				if (tex_font_res[retry].GetCharacterInfo((char)'A', out ch) == true)
				{
					font_render_flg = 1;
					break;
				}
			}
			font_reset_flg = 1;   //デフォルトフォント登録済みフラグ
		}

		private void tex_font_req(string str, float x, float y, Color col)
		{
			int i, j;

			// wz works out to font_size / 32. For example, font_size 24 gives wz 0.75, and y moves
			// down by 29 * 0.75 = 21.75.
			float font_height = 32.0f * font_size;
			font_height /= 32.0f;
			float wz = font_height / 32.0f;      //フォント文字サイズ規定32x32
			y = y + 29.0f * wz;

			for (i = 0; i < str.Length; i++)
			{
				if (font_render_flg == 0)
				{
					tex_font_res[0].RequestCharactersInTexture(str.Substring(i, 1));  //検査したい文字列をフォントテクスチャにリクエスト
				}
				for (j = 0; j < 1; j++)
				{
					CharacterInfo ch;
					if (tex_font_res[j].GetCharacterInfo(str[i], out ch))
					{
						draw_dynamic_str_tex(299, x, y, wz, wz, col, 0, ch, j);
						// U+3000 advances a full 32 * wz instead of the glyph width.
						if (str[i] == 0x3000)
						{       //全角スペース対策、なぜか 0x3000 だとwidthが0かえって来てしまうので、フォントサイズで上書き
							x += 32.0f * wz;
						}
						else
						{
							x += (float)ch.width * wz;
						}
						break;
					}
				}
				// If no glyph is found, the loop ends with j equal to 1, and 32 * wz is advanced
				// as a blank.
				if (j >= 1)
				{   //読み取れない文字は空文字として32ドット分の表示幅を確保
					x = x + 32.0f * wz;
				}
			}
		}

		/// <summary>
		/// Adds up glyph widths scaled by wz and rounds to the nearest integer; characters without
		/// a glyph add nothing here, and a null string measures 0.
		/// </summary>
		private int str_getWidth(string str)
		{
			int i, j;

			float font_height = 32.0f * font_size;
			font_height /= 32.0f;
			float wz = font_height / 32.0f;      //フォント文字サイズ規定32x32
			float width = 0;

			if (str == null)
			{
				return (0);
			}
			for (i = 0; i < str.Length; i++)
			{
				if (font_render_flg == 0)
				{
					tex_font_res[0].RequestCharactersInTexture(str.Substring(i, 1));  //検査したい文字列をフォントテクスチャにリクエスト
				}
				for (j = 0; j < 1; j++)
				{
					CharacterInfo ch = new CharacterInfo();
					if (tex_font_res[j].GetCharacterInfo(str[i], out ch))
					{
						width += ch.width;
						break;
					}
				}
			}
			return (int)(width * wz + 0.5f);
		}

		/// <summary>
		/// Gives 32 * wz rounded; for example, font_size 24 gives 24.
		/// </summary>
		private int str_getHeight()
		{
			float font_height = 32.0f * font_size;
			font_height /= 32.0f;
			float wz = font_height / 32.0f;      //フォント文字サイズ規定32x32
			return (int)(32.0f * wz + 0.5f);
		}

		private void set_vert(Vector3[] vert, float x0, float y0, float x1, float y1, float x2, float y2, float x3, float y3)
		{
			// z = req_cnt gives every request its own depth in submission order.
			vert[0] = new Vector3(x0 + draw_ofx, y0 + draw_ofy, req_cnt);
			vert[1] = new Vector3(x1 + draw_ofx, y1 + draw_ofy, req_cnt);
			vert[2] = new Vector3(x2 + draw_ofx, y2 + draw_ofy, req_cnt);
			vert[3] = new Vector3(x3 + draw_ofx, y3 + draw_ofy, req_cnt);
		}

		/// <summary>
		/// Rotates the four vertices by roll degrees about (rcx, rcy) after adding the draw offset;
		/// with roll 90, a point 10 to the right of the centre moves to 10 below it in y.
		/// </summary>
		private void roll_vert(Vector3[] vert, float roll, float rcx, float rcy)
		{
			int i;
			float x, y;

			rcx += draw_ofx;
			rcy += draw_ofy;
			for (i = 0; i < 4; i++)
			{
				float x1 = vert[i].x - rcx;
				float y1 = vert[i].y - rcy;

				x = (float)(rcx + x1 * Math.Cos(toRadians(roll)) + y1 * Math.Sin(toRadians(roll)));
				y = (float)(rcy - x1 * Math.Sin(toRadians(roll)) + y1 * Math.Cos(toRadians(roll)));
				vert[i] = new Vector3(x, y, vert[i].z);
			}
		}

		private void set_uv(Vector2[] uv, int tno, float x, float y, float w, float h, int hanten)
		{
			// Converts a pixel rectangle into UVs, flipping v because texture v runs bottom-up,
			// and pulls each edge inward by pofs. For example, on a texture 256 wide with x 32, w
			// 64 and pofs 0.5, u goes from 32.5/256 to 95.5/256. When hanten is non-zero the left
			// and right u values are swapped, which mirrors the image.
			float tx0 = (x + pofs) / (tex_tbl[tno].width);
			float ty0 = 1.0f - (y + pofs) / (tex_tbl[tno].height);
			float tx1 = (x + w - pofs) / (tex_tbl[tno].width);
			float ty1 = 1.0f - (y + h - pofs) / (tex_tbl[tno].height);
			if (hanten == 0)
			{
				uv[0] = new Vector2(tx0, ty0);
				uv[1] = new Vector2(tx1, ty0);
				uv[2] = new Vector2(tx1, ty1);
				uv[3] = new Vector2(tx0, ty1);
			}
			else
			{
				uv[0] = new Vector2(tx1, ty0);
				uv[1] = new Vector2(tx0, ty0);
				uv[2] = new Vector2(tx0, ty1);
				uv[3] = new Vector2(tx1, ty1);
			}
		}

		private void drawImage(int tno, float x, float y, float u, float v, float w, float h, float sx, float sy,
			float roll, int rcx, int rcy, Color col0, Color col1, Color col2, Color col3, int flg, int hanten)
		{
			if (tex_tbl[tno] == null)
			{
				return;
			}
			x -= draw_pofs;
			y -= draw_pofs;
			w += draw_pofs;
			h += draw_pofs;
			// Clipping is skipped for rotated images. Screen-space overlap is divided by the scale
			// to find how much of the source to trim; for example, with clip_x 0, x -20 and sx 2,
			// w drops by 10 and u moves forward by 10.
			if (clip_enable_flg && (roll == 0))
			{
				if (x < clip_x)
				{
					w -= (clip_x - x) / sx;
					// In a mirrored image the left edge on screen shows the right side of the
					// source, so clipping on the left leaves u unchanged, and clipping on the
					// right below moves u instead.
					if (hanten == 0)
					{
						u += (clip_x - x) / sx;
					}
					x = clip_x;
				}
				if (y < clip_y)
				{
					h -= (clip_y - y) / sy;
					v += (clip_y - y) / sy;
					y = clip_y;
				}
				if (x + w * sx > clip_x + clip_w)
				{
					if (hanten != 0)
					{
						u += w - ((clip_x + clip_w - x) / sx);
					}
					w = (clip_x + clip_w - x) / sx;
				}
				if (y + h * sy > clip_y + clip_h)
				{
					h = (clip_y + clip_h - y) / sy;
				}
				if ((w <= 0) || (h <= 0))
				{
					return;
				}
			}
			float x2 = (x + w * sx);
			float y2 = (y + h * sy);

			req_tno[req_cnt] = tno;

			set_vert(req_vert[req_cnt], x, y, x2, y, x2, y2, x, y2);
			if (roll != 0.0f)
			{
				// roll is converted to 360 - roll before rotation, and the pivot is given in
				// unscaled image pixels that are multiplied by sx/sy.
				roll = 360.0f - roll;
				roll_vert(req_vert[req_cnt], roll, x + rcx * sx, y + rcy * sy);
			}
			set_uv(req_uv[req_cnt], tno, u, v, w, h, hanten);

			req_col[req_cnt][0] = col0;
			req_col[req_cnt][1] = col1;
			req_col[req_cnt][2] = col2;
			req_col[req_cnt][3] = col3;

			req_vcnt[req_cnt] = 4;              // 頂点数は必ず４になる
			// Bit 0 marks the request as textured; req_flush checks it with KEY_DIR_1 when sorting
			// and when choosing a material.
			req_flg[req_cnt] = flg | 1;       // 画像ありフラグを１にする
			req_cnt++;
		}

		private void fillRect(float x, float y, float w, float h, int flg, Color col0, Color col1, Color col2, Color col3)
		{
			// Clips the rectangle to the current clip rectangle in screen units, and drops it when
			// nothing is left.
			if (clip_enable_flg)
			{
				if (x < clip_x)
				{
					w -= clip_x - x;
					x = clip_x;
				}
				if (y < clip_y)
				{
					h -= clip_y - y;
					y = clip_y;
				}
				if (x + w > clip_x + clip_w)
				{
					w = clip_x + clip_w - x;
				}
				if (y + h > clip_y + clip_h)
				{
					h = clip_y + clip_h - y;
				}
				if ((w <= 0) || (h <= 0))
				{
					return;
				}
			}
			float x2 = x + w;
			float y2 = y + h;

			set_vert(req_vert[req_cnt], x, y, x2, y, x2, y2, x, y2);

			req_col[req_cnt][0] = col0;
			req_col[req_cnt][1] = col1;
			req_col[req_cnt][2] = col2;
			req_col[req_cnt][3] = col3;

			req_vcnt[req_cnt] = 4;              // 頂点数は必ず４になる
			req_flg[req_cnt] = flg | 0;       // 画像ありフラグを０にする
			req_cnt++;
		}

		private void drawRect(float x, float y, float w, float h, Color col)
		{
			drawLine(x, y, x + w, y, col);
			drawLine(x, y + h, x + w, y + h, col);
			drawLine(x, y, x, y + h, col);
			drawLine(x + w, y, x + w, y + h, col);
		}
		private void fillTriangle(float x0, float y0, float x1, float y1, float x2, float y2, int flg,
			Color col0, Color col1, Color col2)
		{
			// An additive blend request is changed to KEY_DIR_2, which req_flush treats as
			// transparent.
			if (flg == Glb.Def.SPR_BLEND_ADD)
			{
				flg = KEY_DIR_2;
			}	// 加算ブレンド指定の補正
			// Only three vertices count; the fourth is filled with (0,0) and ignored because
			// req_vcnt is 3.
			set_vert(req_vert[req_cnt], x0, y0, x1, y1, x2, y2, 0, 0);

			req_col[req_cnt][0] = col0;
			req_col[req_cnt][1] = col1;
			req_col[req_cnt][2] = col2;

			req_vcnt[req_cnt] = 3;              // 頂点数は必ず３になる
			req_flg[req_cnt] = flg | 0;       // 画像ありフラグを０にする
			req_cnt++;
		}

		private void drawTriangle(float x0, float y0, float x1, float y1, float x2, float y2, int flg, Color col)
		{
			if (flg == Glb.Def.SPR_BLEND_ADD)
			{
				flg = KEY_DIR_2;
			}	// 加算ブレンド指定の補正
			// The outline is drawn as three separate lines using drawLine; unlike fillTriangle, it
			// is never clipped here.
			drawLine(x0, y0, x1, y1, col, 1.0f, flg); // 0,0  ipx ipy
			drawLine(x1, y1, x2, y2, col, 1.0f, flg); // ipx,ipy  ipx2, ipy
			drawLine(x0, y0, x2, y2, col, 1.0f, flg); // 0,0  ipx ipy
		}
	}
