/*
 * Part of the gameSystem class that fits the camera viewport to the game's aspect ratio and places
 * objects. It also turns raw touch or mouse input into press, move and release events for at most
 * three pointer slots, and runs the per-frame game_exec step. onTouchEvent works out which slot
 * each pointer uses and calls onTouchEventSub, which stores the event in sys_touch_on_buff in
 * game-canvas coordinates. The per-slot arrays old_mv_x and old_mv_y hold the last raw position,
 * with -1 meaning the slot is not pressed. game_exec skips input polling while not_render_flg is
 * set by not_flip_cnt_ctrl, then steps the purchase state in kakin_req_flg, the start-up gameMode
 * sequence and the soft-key requests.
 */
using UnityEngine;
using Slb;

public partial class gameSystem : MonoBehaviour //: ゲームシステムクラス
{
	/// <summary>
	/// Fits the target aspect (screen_height/screen_width) inside the real screen by shrinking and
	/// centering the camera rect. If the target is taller than the device, width shrinks (bars at
	/// the sides); otherwise height shrinks (bars at top and bottom). Example: target 640/960 =
	/// 0.667 on a 2340x1080 display gives a = 0.4615, so w = 0.4615/0.667 = 0.692 and x = 0.154.
	/// </summary>
	private void cam_aspect_chk()
	{
		float aspectRetio = ((float)screen_height) / screen_width;

		// The rect is reset to full screen first so that pixelHeight and pixelWidth measure the
		// whole display rather than the rect left by the previous call.
		gcam.GetComponent <Camera>().rect = new Rect(0, 0, 1, 1);

		float a = (float)gcam.GetComponent <Camera>().pixelHeight / (float)gcam.GetComponent <Camera>().pixelWidth;
		float x = 0;
		float y = 0;
		float w = 1;
		float h = 1;

		if (aspectRetio > a) {
			w = a/aspectRetio;
			x = (1-w)*0.5f;
			gcam.GetComponent <Camera>().rect = new Rect(x, y, w, h);
		} else {
			h = aspectRetio/a;
			y = (1-h)*0.5f;
			gcam.GetComponent <Camera>().rect = new Rect(x, y, w, h);
		}
	}

	//****************************************
	//カメラ制御
	//***************************************
	private void draw3d_camera2(Vector3 cam, Quaternion rot, Vector3 up, float fov)
	{
		// カメラオフセット
		gcam.GetComponent <Camera>().transform.position = shake_cam_chk(cam);
		gcam.GetComponent <Camera>().transform.up = up;
		// Setting up changes the rotation, and this assignment then replaces the whole rotation,
		// so the final orientation is rot.
		gcam.GetComponent <Camera>().transform.rotation = rot;
		gcam.GetComponent <Camera>().fieldOfView = fov;

		// The viewport is recalculated on every call, so the bars follow any change in screen
		// size.
		cam_aspect_chk();
	}

	private void draw3d_camera(Vector3 cam, Vector3 look, Vector3 up)
	{
		// カメラオフセット
		gcam.GetComponent <Camera>().transform.position = cam;
		gcam.GetComponent <Camera>().transform.up = up;
		// LookAt is called without a worldUp argument, so it uses Vector3.up and replaces the
		// orientation that the up assignment just set.
		gcam.GetComponent <Camera>().transform.LookAt(look);
	}
	private void draw3d_camera(Matrix4x4 mat)
	{
		// Assigning worldToCameraMatrix makes Unity use this view matrix in place of the one
		// derived from the transform until it is reset.
		gcam.GetComponent <Camera>().worldToCameraMatrix = mat;
	}

	private void M_postTranslate2(int cobj_num, float x, float y, float z)
	{
		// Null entries are skipped without error, but an index outside the array throws.
		if( GSYS.cobj_data_obj[cobj_num] != null ) {
			GSYS.cobj_data_obj[cobj_num].transform.position = new Vector3( x, y, z );
		}
	}

	private void M_postRotate2(int cobj_num, float x, float y, float z) 
	{
		Vector3 angle = new Vector3( x, y, z);
		if( GSYS.cobj_data_obj[cobj_num] != null ) {
			// Rotate adds this Euler rotation to the current one, so repeated calls accumulate.
			// M_postRotate below sets the absolute rotation instead.
			GSYS.cobj_data_obj[cobj_num].transform.Rotate(angle);
		}
	}

	private void M_postRotate(int cobj_num, float x, float y, float z) 
	{
		Vector3 angle = new Vector3( x, y, z);
		if( GSYS.cobj_data_obj[cobj_num] != null ) {
			GSYS.cobj_data_obj[cobj_num].transform.rotation = Quaternion.Euler(angle);
		}
	}
	private void M_postScale(int cobj_num, float x, float y, float z)
	{
		Vector3 scale = new Vector3( x, y, z);
		if( GSYS.cobj_data_obj[cobj_num] != null ) {
			GSYS.cobj_data_obj[cobj_num].transform.localScale = scale;
		}
	}

	private void keep_read_tex_name_reset() 
	{
		// Fills 300 entries, so keep_read_tex_name must hold at least 300 elements.
		for( int i = 0; i < 300; i++ ) {
			keep_read_tex_name[i] = "";
		}
	}

	private int hard_shadow_chk(int mode)
	{
		if(mode == 0){
			string str;
			str = SystemInfo.operatingSystem;
			if (str.Contains("OS 2")) {
				return 0;
			}
			str = SystemInfo.graphicsDeviceName;
			if (str.Contains("Tegra")) {
				return 0;
			}
			if (str.Contains("Adreno (TM) 205") ||
			    str.Contains("Adreno (TM) 220")) {
				return 0;
			}
			if (str.Contains("PowerVR")) {
				return 0;
			}
		}
		return 0;
	}

	public void onTouchEvent() {
		int x = 0, y = 0;
		// mode starts at 0, so the touch branch below is taken. Later it is reused to hold a
		// pointer slot number.
		int mode = 0;
		int ct;
		int i;
		int xx, yy;
		int lp;
		int pmax;

		// Positions are cleared at the start of every frame, so only touches seen in this frame
		// leave a touch_pos value.
		touch_pos_clr();

		flick_end_flg = 0;
		
		// The back key takes priority over the menu key, and icade_key_event_chk runs only when
		// neither key was pressed this frame.
		if( Input.GetKeyDown((KeyCode)KEY_DIR_13) ) // バックキー取得
		{
			onKeyEventBack((int)0);
		}else if( Input.GetKeyDown(KeyCode.Menu) ) // メニューキー取得
		{
			onKeyEventMenu();
		}else{
			icade_key_event_chk();
		}

		if (mode == 0) {
			//	規定数以上の指を置くと動作しない可能性があるためmax3に制限
			pmax = Input.touchCount;
			if (pmax > 3) {
				pmax = 3;
			}
			for (i = 0; i < Input.touchCount; i++) {
				if (i >= 3) {
					break;
				}
				Touch inputTouch = Input.GetTouch(i);
				
				
				ct = i;
				x = (int) inputTouch.position.x;
				y = (int) inputTouch.position.y;
				// Unity touch positions start at the bottom-left, so y is flipped to count from
				// the top. Example: pixelHeight 1080 and touch y 1000 give 80.
				y = ((int) camera.pixelHeight) - y;

				// When the screen is rotated, both axes are mirrored, which turns coordinates
				// through 180 degrees.
				if (screen_rotate != 0) {
					x = (int) camera.pixelWidth - x;
					y = ((int) camera.pixelHeight) - y;
				}

				// Removes the view offset and scale to get game-space coordinates. Example: x
				// 1230, view_x 150 and view_scale 1.125 give (1080)/1.125 = 960.
				key_newx[i] = (int) ((x - view_x) / view_scale);
				key_newy[i] = (int) ((y - view_y) / view_scale);
				xx = 0;
				// xx and yy are the search sizes passed to getPointerId: 0 by 80 for a moving
				// touch, or KEY_DIR_12 in both directions for any other phase.
				yy = 80;
				if( inputTouch.phase != TouchPhase.Moved ){
					xx = KEY_DIR_12;
					yy = KEY_DIR_12;
				}
				// With this setting at 0, a fingerId below 3 is used directly as the slot. A
				// higher id is matched by getPointerId with the search size doubled on the second
				// try, and falls back to slot 2 if still unmatched. Otherwise the slot always
				// comes from getPointerId and can stay -1.
				if (gameLibWork.sys_save[KEY_DIR_4] == 0) {
					key_newidx[i] = inputTouch.fingerId;
					if (key_newidx[i] >= 3) {
						int j = 1;
						key_newidx[i] = -1;
						while (key_newidx[i] == -1 && j < 3) {
							key_newidx[i] = getPointerId((int) key_newx[i], (int) key_newy[i], xx * j, yy * j);
							j++;
						}
					}
					if (key_newidx[i] == -1) {
						key_newidx[i] = 2;
					}
				} else {
					key_newidx[i] = getPointerId((int) key_newx[i], (int) key_newy[i], xx, yy);
				}
			}

			// The second pass handles phases for the first pmax touches, using the slots that the
			// first pass computed.
			for (i = 0; i < pmax; i++) {
				ct = i;
				Touch inputTouch = Input.GetTouch(i);
				TouchPhase phase = inputTouch.phase;
				switch (phase) {
				case TouchPhase.Began:
				case TouchPhase.Stationary:
                    // key_flgp is indexed here by touch order, and an entry is set only for
                    // touches that received a slot.
                    for ( lp = 0 ; lp < 3 ; lp++ ) {
                        key_flgp[lp] = 0;
                    }

                    for ( lp = 0 ; lp < pmax ; lp++ ) {
						xx = key_newx[lp];
						yy = key_newy[lp];
						mode = key_newidx[lp];
						if ( mode != -1 ) {
                            key_flgp[lp] = 1;
                        }
                    }

					// The -1 reset value left by key_old_posi_work_init becomes 0 before presses
					// are counted.
					if( sys_key_old_cnt < 0 ) {
						sys_key_old_cnt = 0;
					}

                    for ( lp = 0 ; lp < 3 ; lp++ ) {
                        // A press is sent only when the slot's stored x is -1, meaning the slot is
                        // not already down. A Stationary touch therefore does not repeat its
                        // press. The key_flgp test comes first, so a -1 slot is never used as an
                        // index.
                        if( key_flgp[lp] != 0 &&  old_mv_x[key_newidx[lp]] == -1 ) {
                            onTouchEventSub(key_newidx[lp], key_newx[lp], key_newy[lp], 0);
							sys_key_old_cnt++;
                        }
                    }
					// Only the first two touches update the touch, first and last position arrays.
					if(i<2){
						set_touch_pos(key_newidx[i], key_newx[i], key_newy[i]);
						if( inputTouch.phase == TouchPhase.Began ){
							set_first_touch_pos(key_newidx[i], key_newx[i], key_newy[i]);
						}
					}
					break;
					
				case TouchPhase.Ended:
				case TouchPhase.Canceled:
					int touch_cnt_1f = pmax;
					// When at least as many pointers have been counted as are on screen, every
					// counted slot that is still down receives a release, and pmax drops by one
					// for each release. Releases report the last stored position, not this frame's
					// coordinates.
					if (sys_key_old_cnt >= pmax) {
						for ( lp = 0 ; lp < 3 ; lp++ ) {
	                        key_flgp[lp] = 1;
	                    }
	
	                    for ( lp = 0 ; lp < pmax ; lp++ ) {
							xx = key_newx[lp];
							yy = key_newy[lp];
							mode = key_newidx[lp];
							if ( mode != -1 ) {
								key_flgp[lp] = 0;
							}
						}
    	                if( key_newidx[ct] != -1 ){
							key_flgp[ key_newidx[ct] ] = 1;
						}
						
        	            for ( lp = 0 ; lp < 3 ; lp++ ) {
            	            if( key_flgp[lp] != 0 && key_newidx[lp] != -1 && old_mv_x[key_newidx[lp]] != -1 ) {
								onTouchEventSub(key_newidx[lp], old_mv_x[lp], old_mv_y[lp], 1);
								pmax--;
	                        }
    	                }
					}else{
						// Otherwise only the ending touch's own slot is released, and only if that
						// slot is down.
						mode = key_newidx[ct];
						if(mode != -1 && old_mv_x[mode] != -1 ){
							onTouchEventSub(mode, old_mv_x[ct], old_mv_y[ct], 1);
						}
					}
					set_last_touch_pos( key_newidx[i], key_newx[i], key_newy[i] );
					
					// The count of pointers still down is kept for the next frame. pmax is then
					// restored so that the move loop still covers every touch of this frame.
					sys_key_old_cnt = pmax;
					pmax = touch_cnt_1f;
					break;
				}
				// For a Moved touch no index is excluded from the move loop. For other phases,
				// touch i itself is skipped because its press or release was just handled.
				if( inputTouch.phase == TouchPhase.Moved ){
					ct = -1;
				}
				for ( lp = 0 ; lp < pmax ; lp++ ) {
					if( key_newidx[lp] != -1 ){
						xx = key_newx[lp];
						yy = key_newy[lp];
						mode = key_newidx[lp];
						if( lp != ct ){
							if ( old_mv_x[mode] != -1 ) {
								// A move is sent when the stored position differs or the touch is
								// moving. onTouchEventSub still drops moves smaller than 3 units.
								if ( old_mv_x[mode] != xx || old_mv_y[mode] != yy || inputTouch.phase == TouchPhase.Moved ) {
									onTouchEventSub(mode, xx, yy, 2);
									if(lp<2){
										set_touch_pos(key_newidx[lp], key_newx[lp], key_newy[lp]);
									}
								}
							}
						}
					}
				}
			}
			//------ ２点タッチの動作チェック ------------------
			if( Input.touchCount >= 2 ){
				Touch t0 = Input.GetTouch(0);
				Touch t1 = Input.GetTouch(1);
				pinch_dist = Vector2.Distance(t0.position, t1.position);
				// 9999 marks "no previous distance". While pinch_flg is 0 the baseline is not
				// updated, so a pinch is detected only once the distance has drifted more than 50
				// from the first reading. Example: start at 200, then 230, then 260 gives 60,
				// which sets flag 1 and clears positions. A next reading of 265 gives +5, which
				// sets flag 3.
				if( pinch_old_dist != 9999 ){
					float work = pinch_dist - pinch_old_dist;
					if( pinch_flg == 0 ){
						if( work < 0 ) work*=-1;
						if( work > 50 ){
							pinch_flg = 1;	// ２指のピンチだとわからない場合は1とする
							touch_pos_clr();
						}
					} else
					if( work > 3 ){
						pinch_flg = 3;	// 広くなっている
					} else
					if( work < -3 ){
						pinch_flg = 2;	// 狭くなっている
					}else{
						pinch_flg = 1;	// ２点タッチ
					}
				}
				if( pinch_flg != 0 || pinch_old_dist == 9999 ){
					pinch_old_dist = pinch_dist;
				}
			}else{
				// When fewer than two fingers remain, an active pinch clears the touch positions,
				// and the state goes back to its reset values.
				if( pinch_flg != 0 ){
					touch_pos_clr();
				}
				pinch_flg = 0;
				pinch_old_dist = 9999;
			}
			
		} else {
			// マウスのシミュレーション表示の場合だけこの処理が有効
			if( Input.GetMouseButtonDown(0) || Input.GetMouseButtonUp(0) || Input.GetMouseButton(0) ) {
				// The mouse acts as one pointer. Here key_flgp and old_mv_x are indexed by slot
				// rather than by touch order.
				i = ct = 0;
				pmax = 1;	// 同時押し数
				xx = 0;
				yy = 80;
				// The larger search size KEY_DIR_12 is used on the frame the button is released.
				if( !Input.GetMouseButton(0) ) {
					xx = KEY_DIR_12;
					yy = KEY_DIR_12;
				}
                x = (int)Input.mousePosition.x;
                y = (int)Input.mousePosition.y;

				y = ((int) camera.pixelHeight) - y;
				
				if (screen_rotate != 0) {
					x = (int) camera.pixelWidth - x;
					y = ((int) camera.pixelHeight) - y;
				}
				
				key_newx[i] = (int) ((x - view_x) / view_scale);
				key_newy[i] = (int) ((y - view_y) / view_scale);
				
				
				if (gameLibWork.sys_save[KEY_DIR_4] == 0) {
					key_newidx[i] = 0;
					if (key_newidx[i] >= 3) {
						key_newidx[i] = getPointerId((int) key_newx[i], (int) key_newy[i], xx, yy);
					}
				} else {
					key_newidx[i] = getPointerId((int) key_newx[i], (int) key_newy[i], xx, yy);
				}

				if ( Input.GetMouseButtonDown(0) || Input.GetMouseButton(0) ) {
					for ( i = 0 ; i < 3 ; i++ ) {
                        key_flgp[i] = 0;
                    }
                    for ( i = 0 ; i < pmax ; i++ ) {
						xx = key_newx[i];
						yy = key_newy[i];
						mode = key_newidx[i];
						if ( mode != -1 ) {
                            key_flgp[mode] = 1;
                        }
                    }

					if( sys_key_old_cnt < 0 ) {
						sys_key_old_cnt = 0;
					}

                    for ( i = 0 ; i < 3 ; i++ ) {
                        if( key_flgp[i] != 0 &&  old_mv_x[i] == -1 ) {
                            onTouchEventSub(i, key_newx[i], key_newy[i], 0);
							sys_key_old_cnt++;
                        }
                    }
					set_touch_pos(key_newidx[0], key_newx[0], key_newy[0]);
					if( Input.GetMouseButtonDown(0) ){
						set_first_touch_pos(key_newidx[0], key_newx[0], key_newy[0]);
					}
				} else if ( Input.GetMouseButtonUp(0) ) {
					int touch_cnt_1f = pmax;
					// Same release logic as the touch branch: every counted slot still down is
					// released, or else only pointer 0's slot.
					if (sys_key_old_cnt >= pmax) {
						for ( i = 0 ; i < 3 ; i++ ) {
	                        key_flgp[i] = 1;
	                    }
	
	                    for ( i = 0 ; i < pmax ; i++ ) {
							xx = key_newx[i];
							yy = key_newy[i];
							mode = key_newidx[i];
							if ( mode != -1 ) {
								key_flgp[mode] = 0;
							}
						}
    	                if( key_newidx[ct] != -1 ){
							key_flgp[ key_newidx[ct] ] = 1;
						}
        	            for ( i = 0 ; i < 3 ; i++ ) {
            	            if( key_flgp[i] != 0 &&  old_mv_x[i] != -1 ) {
								onTouchEventSub(i, old_mv_x[i], old_mv_y[i], 1);
								pmax--;
	                        }
    	                }
					}else{
						mode = key_newidx[ct];
						if(mode != -1 && old_mv_x[mode] != -1 ){
							onTouchEventSub(mode, old_mv_x[mode], old_mv_y[mode], 1);
						}
					}
					set_last_touch_pos(key_newidx[0], key_newx[0], key_newy[0]);
					
					sys_key_old_cnt = pmax;
					pmax = touch_cnt_1f;
				}

				if ( Input.GetMouseButton(0) ) {
					// While the button is held, nothing is excluded from the move loop. On the
					// press or release frame, pointer 0 is skipped.
					ct = -1;
				}
				for ( i = 0 ; i < pmax ; i++ ) {
					if( key_newidx[i] != -1 ){
						xx = key_newx[i];
						yy = key_newy[i];
						mode = key_newidx[i];
						if( i != ct ){
							if ( old_mv_x[mode] != -1 ) {
								if ( old_mv_x[mode] != xx || old_mv_y[mode] != yy ) {
									onTouchEventSub(mode, xx, yy, 2);
								}
							}
						}
						if(i == 0){
							set_touch_pos(key_newidx[i], key_newx[i], key_newy[i]);
						}
					}
				}
				
			}
		}
	}

	public void onTouchEventSub(int idx, int x, int y, int ev) {
		int mv_x, mv_y;
		// A move counts only when either axis changes by 3 or more raw units. Example: stored
		// (100,100) and new (102,98) give differences of 2 and 2, so the move is dropped. A new
		// (104,100) is accepted.
		if ( ev == 2 ) {	// 移動してるならある程度移動してないといけない
			mv_x = old_mv_x[idx] - x ;
			mv_y = old_mv_y[idx] - y ;
			if ( mv_x < 0 ) mv_x *= -1;
			if ( mv_y < 0 ) mv_y *= -1;
			if ( (mv_x < 3) && (mv_y < 3) ) return;
		}
		// The raw position is stored only after the filter, so a dropped move keeps the old
		// baseline and slow drift builds up until it passes 3 units.
		old_mv_x[idx] = x;
		old_mv_y[idx] = y;

		if(canvas_rotate == 180)
		{
			// -9999 means the rotated offset has not been computed. It is computed once and then
			// reused. Example: sys_width 1000, touch_offwidth 20 and touch_screen_width 960 give
			// 20, so x 120 becomes 100 and then 960 - 100 = 860.
			if(calac_key_x == -9999){
				calac_key_x = (sys_width-(touch_offwidth+touch_screen_width));
				calac_key_y = (sys_height-(touch_offheight+touch_screen_height));
			}
			x -= calac_key_x;
			y -= calac_key_y;
			x = (touch_screen_width)-x;
			y = (touch_screen_height)-y;
		}else{
			x -= touch_offwidth;
			y -= touch_offheight;
		}

		// Integer division truncates toward zero after scaling.
		x = (int)(x/canvas_scale);
		y = (int)(y/canvas_scale);

		old_mv_x2[idx] = x;
		old_mv_y2[idx] = y;

		call_touch_x = x;
		call_touch_y = y;

		// sys_touch_on_buff is a ring of SYS_TOUCH_MAX entries per sys_touch_swap side. Once the
		// ring wraps, the oldest entries are overwritten. The code stored in the buffer differs
		// from ev: a press stores 0, a move stores 1 and a release stores 2.
		int touch_idx = sys_touch_on_cnt[sys_touch_swap];
		sys_touch_on_cnt[sys_touch_swap] = (sys_touch_on_cnt[sys_touch_swap] + 1) % SYS_TOUCH_MAX;
		
		switch (ev) {
			case 0:
				shared_data.touch_sensor_flg = 1;	// 無操作カウンタリセット
				sys_touch_on_buff[sys_touch_swap,touch_idx,0] = 0;
				sys_touch_on_buff[sys_touch_swap,touch_idx,1] = x;	// 座標
				sys_touch_on_buff[sys_touch_swap,touch_idx,2] = y;
				last_key_pos_on_x = x;
				last_key_pos_on_y = y;

				break;
			case 1:
			
				last_key_pos_on_x = last_key_pos_on_y = -1;

				sys_touch_on_buff[sys_touch_swap,touch_idx,0] = 2;
				sys_touch_on_buff[sys_touch_swap,touch_idx,1] = x;	// 座標
				sys_touch_on_buff[sys_touch_swap,touch_idx,2] = y;

				// Setting the slot back to -1 marks it free, which the press check in onTouchEvent
				// depends on.
				old_mv_x[idx] = -1;
				old_mv_y[idx] = -1;
				old_mv_x2[idx] = -1;
				old_mv_y2[idx] = -1;
				break;

			case 2:
				// After a release sets these to -1, the first move records the new start position.
				if ( last_key_pos_on_x <= 0 ) {
					last_key_pos_on_x = x;
					last_key_pos_on_y = y;
				}
				sys_touch_on_buff[sys_touch_swap,touch_idx,0] = 1;
				sys_touch_on_buff[sys_touch_swap,touch_idx,1] = x;	// 座標
				sys_touch_on_buff[sys_touch_swap,touch_idx,2] = y;
				break;
		}
	}
	
	/// <summary>
	/// Clamps the position into 0..disp_width and 0..disp_height. Example: x -5 becomes 0.
	/// </summary>
	public void set_touch_pos(int idx, int x, int y){
		touch_pos_x[idx] = x;
		touch_pos_y[idx] = y;
		if( touch_pos_x[idx] < 0 ) touch_pos_x[idx] = 0;
		else if( touch_pos_x[idx] > disp_width ) touch_pos_x[ idx ] = disp_width;
		if( touch_pos_y[idx] < 0 ) touch_pos_y[idx] = 0;
		else if( touch_pos_y[idx] > disp_height ) touch_pos_y[ idx ] = disp_height;
	}
	
	public void set_last_touch_pos(int idx, int x, int y){
		last_touch_pos_x[idx] = x;
		last_touch_pos_y[idx] = y;
		if( last_touch_pos_x[idx] < 0 ) last_touch_pos_x[idx] = 0;
		else if( last_touch_pos_x[idx] > disp_width ) last_touch_pos_x[ idx ] = disp_width;
		if( last_touch_pos_y[idx] < 0 ) last_touch_pos_y[idx] = 0;
		else if( last_touch_pos_y[idx] > disp_height ) last_touch_pos_y[ idx ] = disp_height;
	}
	
	public void set_first_touch_pos(int idx, int x, int y){
		first_touch_pos_x[idx] = x;
		first_touch_pos_y[idx] = y;
		if( first_touch_pos_x[idx] < 0 ) first_touch_pos_x[idx] = 0;
		else if( first_touch_pos_x[idx] > disp_width ) first_touch_pos_x[ idx ] = disp_width;
		if( first_touch_pos_y[idx] < 0 ) first_touch_pos_y[idx] = 0;
		else if( first_touch_pos_y[idx] > disp_height ) first_touch_pos_y[ idx ] = disp_height;
		
		// If any _KEY_DIR_SELECT bit is set in joy, the bit with value 1024 is cleared.
		if( ( gameLibWork.joy & _KEY_DIR_SELECT ) != 0 ) {
			gameLibWork.joy &= ~1024L;
		}
	}

	/// <summary>
	/// -1 in all three arrays means "no touch" for each of the three slots.
	/// </summary>
	public void touch_pos_clr() {
		for( int i = 0 ; i < 3 ; i++ ) {
			touch_pos_x[i] = -1;
			touch_pos_y[i] = -1;
			last_touch_pos_x[i] = -1;
			last_touch_pos_y[i] = -1;
			first_touch_pos_x[i] = -1;
			first_touch_pos_y[i] = -1;
		}
	}

	/*
	 * 
	 * 　↓↓↓　広告・課金処理一式　↓↓↓
	 * 
	 */
	public void priritec_kakin_init()
	{
		// カケコミ最大
		Binding.priritec_point_max_set(15000);
	}

	/*
	 * 
	 * 　↑↑↑　広告・課金処理一式　↑↑↑
	 * 
	 */

	
	public void game_exec() {
		// Order within a frame: input, sound and key controllers; then the purchase state; then
		// the gameMode step; then the menu and soft-key requests; then notifications, ending with
		// sys_key_ctrl_end and drag_area_clr.
		int mode, sel, mv_flg;
		bool menu_exec = false;

		// On frames counted down by not_flip_cnt_ctrl, touch input is not read.
		if( not_render_flg == 0 ) {
			onTouchEvent();
			double_touch_ctrl();
		}

		Slb.SndDrv.snd_drv_ctrl();	

		sys_touch_ctrl();
		key_ctrl();
		icade_key_ctrl();
		sys_key_req(-2, -1, -1, -1, -1, 0, 0);

		drag_area_reset();
	
		// 広告ブロック完了処理 ***
		if(kakin_req_flg == 8){
			// While a pause is pending, the frame fills the screen and returns early, so painting,
			// the gameMode step, notifications and sys_key_ctrl_end do not run.
			if(GSYS.next_pause_wait != 0 || GSYS.next_pause_on != 0){
				fillRectRGB(0, 0, screen_width, screen_height, unchecked((int)0xFF000000), -1, 1);
				return;
			}
			// Any result other than -1 returns early and leaves kakin_req_flg at 8, so the check
			// repeats on the next frame.
			if(Binding.priritec_point_dialog() != -1){
				return;
			}
			int addpoint;
			addpoint = Binding.user_priritec_point_add_get();
			kakin_point_set(gameLibWork, addpoint);
			// 広告解除購入中 ***
			if(admob_cancel_item_buy_chk == 1){
				if(ad_disable_chk() == true){	// アイテム購入済
					// scr_flg[435] selects which of the two analytics indexes, 61 or 62, is sent.
					if(gameLibWork.scr_flg[435] < 1){
						analytics_send_idx(gameLibWork, 61, 1);	// 広告解除アイテム購入成功
					} else {
						analytics_send_idx(gameLibWork, 62, 1);	// 広告解除アイテム購入中断
					}
				}
				admob_cancel_item_buy_chk = 0;
			}
			
			// 広告有りのゲームで 広告アイテム購入済 ***
			if(ad_disable_chk() == true){
				ad_banner_hide(gameLibWork);
			}
			
			first_exec_flg = 2;	// もし再描画があった場合は再描画するため
			Binding.priritec_plugin_end();
			kakin_req_flg = 0;
		} 
		// Purchase state: 6 or 7 starts the plugin and moves to 8 without painting. On later
		// frames, 8 waits for the dialog, adds points, ends the plugin and returns to 0. That same
		// frame then paints, because the flag is now 0. Any other nonzero value ends the plugin
		// and resets to 0.
		if(kakin_req_flg == 0 || kakin_ans_flg != 0 || kakin_cancel_flg != 0){
			// キャンセル、購入成功、購入失敗、再描画の時は描画する
			paint(gameLibWork);
		} else if(kakin_req_flg == 6){
			// 広告解除アイテム購入 ***
			kakin_req_flg = 8;		// 次のフレームでポイント描画リクエスト(8)送る。
			
			// 広告解除アイテム処理 ***
			admob_cancel_item_buy_chk = 1;
			// The check flag stays set only if ads were not already disabled, so the analytics
			// above are sent only for a new purchase.
			if(ad_disable_chk() == true){	// アイテム購入済
				admob_cancel_item_buy_chk = 0;
				
			}
			// Android リソース取得用 ***
			Binding.priritec_plugin_init();
			Binding.priritec_point_buy();
		} else if(kakin_req_flg == 7){	// ポイント描画
			// ポイント描画 主にイベントシーンから来る ***
			kakin_req_flg = 8;		// 次のフレームでポイント描画リクエスト(8)送る。
			// 広告解除アイテム処理 ***
			admob_cancel_item_buy_chk = 0;
			// Android リソース取得用 ***
			Binding.priritec_plugin_init();
			Binding.priritec_point_chk();
		} else if(kakin_req_flg != 0){
			Binding.priritec_plugin_end();
			kakin_req_flg = 0;
		}
		
		
		vib_ctrl();
		
		jingle_play_chk();

		// Each step takes one frame: 0 to 1 to 3 to 4, and 2 goes to 3. Only modes outside 0..3
		// run the menu block. Example: the frame in mode 3 sets not_flip_cnt, and the next frame,
		// in mode 4, runs the menu.
		switch (gameWork.gameMode) {
			case 0: // ゲーム初期化
				if(lang_flg == false){
					// A return of 0 selects Japanese, a positive return selects the other
					// language, and a negative return saves the current choice.
					lang_flg = true;	// 国コード参照は文字移行のタイミングで一回だけ参照
					int ret = game_language_get();
					if(ret >= 0){
						if(ret == 0 ){
							japan = true;
						} else {
							japan = false;
						}
					} else {
						game_language_set();	// no system save yet: keep the language of this first start
					}
				}

				shared_data.sys_window_flg = KEY_DIR_18;
				shared_data.syswindow_key_on_wait = 0;
				shared_data.crack_flg = crack_chk();
				model_name = Binding.model_name_get(); // CPUとプラットフォーム判別

    			xplay_ctrl_init();
    			notify_ctrl_init();
		
				// 課金処理一式初期化 *****
				priritec_kakin_init();

				gameWork.gameMode = 1; // ゲームメインへ
	
				break;
			case 1: // ゲームメイン
				gameWork.gameMode = 3; // ゲームメインへ
				break;

			case 2: // // パスワードチェック
				gameWork.gameMode = 3; // ゲームメインへ
				break;
		
			case 3: // ゲームメイン
				// not_flip_cnt_ctrl turns this 2 into three frames with not_render_flg set.
				gameLibWork.not_flip_cnt = 2;
				gameWork.gameMode = 4; // ゲームメインへ
				break;

			default:
				menu_exec = true;
				break;
		}//switch(gameWork.gameMode)
		
		
		mv_flg = 0;

		if( menu_exec ) {
		xplay_ctrl();

		// 選択肢表示処理
		sel = -1;
		mode = -1;
		
		// ボタンキー以外の表示物が一つでも表示されている間はsyswindow_key_on_wait値を但しくしない
		if( shared_data.key_spr_not_draw == 0 ) {
			// Any of the bits in 545 resets the wait counter.
			if( ( shared_data.sys_window_flg & 545 ) != 0 ) {
				shared_data.syswindow_key_on_wait = 0;
			}
			// The soft keys are built only when no in-game sub-menu is open, and either the wait
			// counter is still running or the window flags allow it.
			if( gameLibWork.heal_auto_pha == 0 
				&& gameLibWork.libra_mode_flg == 0
				&& gameLibWork.world_map_ret_flg == 0 
				&& gameLibWork.map_ask_flg == 0
				&& gameLibWork.zenmetu_bonus_item_cnt == 0
				&& gameLibWork.map_trap_menu_flg == 0 
				&& ( ( shared_data.syswindow_key_on_wait > 0 ) 
					|| ( ( shared_data.sys_window_flg & 257 ) == 0 
					&& ( ( ( shared_data.sys_window_flg & KEY_DIR_18 ) == 0
					&& shared_data.precious_menu_flg == 0 
					&& shared_data.result_menu_flg == 0
					&& ( shared_data.sys_window_flg & KEY_DIR_2 ) != 0 )
					|| ( shared_data.sys_window_flg & KEY_DIR_ASTER ) == 0 ) )
				) )
			{
				int lpa, key_size;
				// 選択肢表示
				int ofsX;
				int ofsY;
				
				
				int menu_typ = select_btn_typ_get(gameLibWork);
				int xx,yy;
				// key_size 100 leaves the size unchanged. The area is the system image size plus
				// KEY_DIR_26 on each axis.
				if( menu_typ != 0 && gameLibWork.sys_save[KEY_DIR_14] <= 1 ) {
					key_size = 100;
					xx=236;
					yy=680;
					sys_key_req(10, xx, yy, ( get_sys_image_size(0,0) + KEY_DIR_26 ) * key_size / 100, ( get_sys_image_size(0,1) + KEY_DIR_26 ) * key_size / 100, 1, 2);
				}
				// With sys_save[KEY_DIR_14] above 1, a directional-pad area is requested. Above 2,
				// an analog-style area is used as well, and a value of exactly 3 places its extra
				// key on a different side.
				if( gameLibWork.sys_save[KEY_DIR_14] > 1 && gameLibWork.sys_save[KEY_DIR_17] == 0 )
				{

					// Keeps the wait counter at least at KEY_DIR_SC_DN while this window bit is
					// set.
					if( ( shared_data.sys_window_flg & KEY_DIR_2 ) != 0 && shared_data.syswindow_key_on_wait < KEY_DIR_SC_DN ) {
						shared_data.syswindow_key_on_wait = KEY_DIR_SC_DN;
					}

					key_size = 100;

					xx=172;
					yy=127;
					
					if( ( gameLibWork.joy & DEF_KEY_MOVE ) == 0 ) {
						shared_data.key_deg = -1;
					}
					
					ofsX = 236 + shared_data.key_disp_ofs[0].ofsX + screen_ofx;
					ofsY = 650 + shared_data.key_disp_ofs[0].ofsY;

					int jx = 600;
					int sx = get_sys_image_size(2,0);
					int sy = get_sys_image_size(2,1);

					if( gameLibWork.sys_save[KEY_DIR_14] > 2 ) {
						sys_touch_ana_on(1);
					} else {
						sys_touch_ana_on(0);
					}
					set_key_def(gameLibWork);
					
					if( gameLibWork.sys_save[KEY_DIR_14] > 2 ) {
						int w = 240;
						jx = (int)( (w+KEY_DIR_2) * KEY_ALL_WORK_IDX / 100 );
						w = 140;
						sys_ana_touch_set_flg = 1;
						if( gameLibWork.sys_save[KEY_DIR_14] == 3 ) {
							sys_key_req(10,KEY_DIR_26+sys_ana_touch_set_x+(sx+KEY_DIR_2)/2+KEY_DIR_SHARP+KEY_DIR_2-KEY_DIR_2, sys_ana_touch_set_y-160+102-screen_ofy, w, w, 1, 2);
						} else {
							sys_key_req(10,-40+sys_ana_touch_set_x-sx-6-(sx+KEY_DIR_2)/2+KEY_DIR_20-KEY_DIR_SHARP-KEY_DIR_2+KEY_DIR_2+10, sys_ana_touch_set_y-160+102-screen_ofy, w, w, 1, 2);
						}
					}
					if( sys_ana_touch_set_flg != 0 ) {
						ofsX = 236 + shared_data.key_disp_ofs[0].ofsX + screen_ofx;
						ofsY = 650 + shared_data.key_disp_ofs[0].ofsY;
					} else {
						// Without the analog setting flag, the move area is placed far off screen
						// with no extra margin.
						ofsX = -9999;
						ofsY = -9999;
						jx = 0;
					}

					mv_flg = 1;
					sys_key_req_num_tag( 0, 6 );
					// The area grows by jx and is moved by jx/2, which keeps it centred. Example:
					// ofsX 236 and jx 600 give x -64 and width sx+600.
					sys_key_req(KEY_DIR_MOVE, ofsX - (jx/2), ofsY - (jx/2), sx+jx, sy+jx, 1,3);
					
					if(shared_data.key_deg != -1){
						int dir;
						dir = KEY_DIR_26;
						
						long[] flgtbl = {
							64, 65, 1, 129, 128, 136, 8, 72
						};
						
						for(lpa=0;lpa<8;lpa++){
							if(shared_data.analog_key_dir_flg == flgtbl[lpa]){
								break;
							}
						}
					}
					// A menu_return of 0 selects KEY_DIR_SC_DN and 1 selects KEY_DIR_SC_UP. Both
					// confirm through the soft key in mode 8.
					if( gameLibWork.menu_return[0] == 0 ) {
						sel = KEY_DIR_SC_DN;
						mode = 8;
						shared_data.menuKeyChk = _KEY_DIR_SOFT1;/*ソフトキー確定処理追加*/
					}
				}
			} else {
				if( ( shared_data.sys_window_flg & 1) != 0 ) {
					// Requests the whole screen as one touch area.
					sys_key_req(10, -screen_ofx, -screen_ofy, screen_width, screen_height, 2, 2);
				}
			}
			
			if( gameLibWork.menu_return[0] == 1 ) {
				sel = KEY_DIR_SC_UP; mode = 8;// 終了を選んだ風にする
				shared_data.menuKeyChk = _KEY_DIR_SOFT1;/*ソフトキー確定処理追加*/
			}
		}else{
			// While key_spr_not_draw is set, mode 8 is confirmed directly without building keys.
			mode = 8;
			shared_data.menuKeyChk = _KEY_DIR_SOFT1;/*ソフトキー確定処理追加*/
		}
		// These bits are cleared every frame, so the code that sets them must set them again each
		// frame for them to persist.
		shared_data.sys_window_flg &= ~(0x200|0x100|0x80|0x10|1); //書き換え
		if(shared_data.syswindow_key_on_wait > 0){
			shared_data.syswindow_key_on_wait--;
		}
		}
		
		// *********
		// 通知処理
		// *********
		notify_ctrl();

		// When no move pad was requested this frame, the key direction is reset.
		if(mv_flg == 0){
			shared_data.key_deg = -1;
		}

		// While key_off_stop_cnt counts down, one frame per call, the sys_key_req(-3) call is
		// skipped.
		if( shared_data.key_off_stop_cnt > 0 ) {
			shared_data.key_off_stop_cnt --;
		}else{
			sys_key_req(-3, -1, -1, -1, -1, 0, 0); /* マウス位置取得 */
		}

		sys_key_ctrl_end();
		drag_area_clr();
	}

	/// <summary>
	/// Turns a pending not_flip_cnt of n into n+1 calls with not_render_flg set. Example: 2 gives
	/// not_flip_cnt_w 3, so this call and the next two set the flag, and the fourth clears it.
	/// </summary>
	public void not_flip_cnt_ctrl() {
		not_render_flg = 0;
		if( gameLibWork.not_flip_cnt > 0 ) {
			gameLibWork.not_flip_cnt_w = (short)(gameLibWork.not_flip_cnt+1);
			gameLibWork.not_flip_cnt = 0;
		}
		
		if( gameLibWork.not_flip_cnt_w > 0 ) {
			gameLibWork.not_flip_cnt_w--;
			not_render_flg = 1;
		}
	}

	/// <summary>
	/// After this, the next contact in every slot is treated as a press, and sys_key_old_cnt -1 is
	/// turned into 0 when the first press is counted.
	/// </summary>
	private void key_old_posi_work_init() {

		// タッチや十字キーの１回前の位置をリセット状態にする
		for(int i = 0 ; i < 3 ; i++) {
			old_mv_x[i] = old_mv_y[i] = -1;
		}
		old_ev_time = 0;

		// キーの移動量計測も初期化する
		sys_key_old_cnt = -1;
		last_mv_y = last_mv_x = -1;
		last_mv_timer = 0;
	}
	
	private void obj_del_flg_ini() {
		// Clears KEY_DIR_21 object deletion flags and 300 texture deletion flags, then the battle
		// texture flags.
		for( int i = 0 ; i < KEY_DIR_21 ; i++ ) {
			cobj_data_del_flg[i] = false;
		}
		for( int i = 0 ; i < 300 ; i++ ) {
			cobj_tex_del_flg[i] = false;
		}
		
		GSYS.btl_release_tex_flg = false;
		GSYS.btl_release_tex_flg2 = false;
		GSYS.game_btl_flg = false;
		
	}
	
	/// <summary>
	/// The previous-position reset runs before the soft-key setup, and pinch_flg is cleared last.
	/// </summary>
	public void game_sys_init() {
		backKeyTrg = backKeyChk = 0;
		backKeyPadFlg = backKeyOnFlg = 0;

		touch_time = 0;

		req_efe_idx = 0;
		req_efe_idx2 = 0;

		cam_shake_time = cam_shake_time2 = 0;
		cam_shake_set_id = -1;
		cam_shake_flg = false;
		cam_flush_flg[ 0 ] = false;
		cam_flush_flg[ 1 ] = false;
		cam_flush_flg[ 2 ] = false;

		menuKeyTrg = 0;
		shared_data.menuKeyChk = 0;

		// タッチや十字キーの１回前の位置をリセット状態にする
		key_old_posi_work_init();
		// ソフトキーの初期化をする
		sys_key_init(960,640);
		// ソフトキーのメニューの状況リセットをする
		sys_key_req_init();
	
		obj_del_flg_ini();
		
		gameLibWork.vib_cnt = 0;

        sjis_tbl_set(); // 文字コード対応作業
		appCanvas(gameLibWork);
		menu_init();
		pinch_flg = 0;
    }
	
	public void vib_ctrl() {
		// Vibrate is called once per call while vib_cnt is above 0, so vib_cnt sets how many
		// frames request vibration.
		if(gameLibWork.vib_cnt > 0){
			Handheld.Vibrate();
			gameLibWork.vib_cnt--;
		}
	}

}
