using UnityEngine;
using System;

public partial class gameSystem
{
	public GameLib gameLibWork;

	private void set_screen_size()
	{
		float asp;
		int wk;
		bool bgtype = false;

		screen_width = 640; screen_height = 960;
		screen_ofx = 0; screen_ofy = 0;
		
		screen_banner_ofy = get_banner_height ();
		screen_rotate = 0;
		
		disp_size_ofs = 0;

		set_draw_ofs(0, 0);
		
		asp = (float)Glb.Wk.main_camear.pixelHeight / (float)Glb.Wk.main_camear.pixelWidth;
		
		wk = (int)(asp * 10);
		if(wk <= KEY_DIR_SC_DN) {			//アスペクト比による処理選択
			//アスペクト比9：16以上の場合
			screen_width = 640; screen_height = 960;
			screen_ofy = (screen_height - 960) / 2;
			disp_size_ofs = KEY_DIR_16;
			set_draw_ofs(0, screen_ofy);
		} else {
			float tmp;
			
			tmp = 640 * asp;
			if(tmp < 960) {
				if((int)(asp*1000) / 100 == KEY_DIR_SC_DN) {
					screen_height = 960; screen_width = 640;
					screen_ofy = (screen_height - 960) / 2;
					disp_size_ofs = KEY_DIR_16;
					set_draw_ofs(0, screen_ofy);
					
					bgtype = true;
				}
				else {
					float sx;
					
					sx = 960 / asp;
					screen_height = 960; screen_width = (int)sx;
					screen_ofx = (screen_width - 640) / 2;
					set_draw_ofs(screen_ofx, 0);
				}
			}
			else {
				screen_height = (int)tmp; screen_width = 640;
				screen_ofy = (screen_height - 960) / 2;
				disp_size_ofs = screen_ofy;
				set_draw_ofs(0, screen_ofy);
			}
		}

		if(!bgtype) {
			Glb.Wk.main_camear.clearFlags = CameraClearFlags.SolidColor;			//背景クリア形式
			RenderSettings.skybox = null;
		}

		float exp_ratio = 2.0f / 3.0f;
		float exp_screen_ratio = (float)Glb.Wk.main_camear.pixelWidth / (float)Glb.Wk.main_camear.pixelHeight;
		if( (exp_screen_ratio * 100) < 73 ){

			btl_3d_camera_scale_factor = exp_screen_ratio / exp_ratio;
		}
		else
		{
			btl_3d_camera_scale_factor = 1.0f;
		}
		
	}

	public int auto_sign_in_chk()
	{
		int wk = 0;
		if (data_idx_load(gameLibWork, gameLibWork.any_buff, 0, SYS_KEY_BUTTON_ON) > 0)	//存在する
		{
			wk = gameLibWork.any_buff[0x42];
		}
		return wk;
	}

	public int get_banner_height()
	{
		int wh	= 0;

#if BILLING_ON
#if UNITY_ANDROID
		using(var unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		using(var curActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
		using(var resources = curActivity.Call<AndroidJavaObject>("getResources"))
		using(var dm = resources.Call<AndroidJavaObject>("getDisplayMetrics"))
		{
			var dentalty = dm.Get<float>("density");
			wh = (int)(50 * dentalty + 0.5f);
		}
#endif
#endif
		return wh;
	}

	private void xplay_ctrl_init() {
		xplay_flg = xplay_chk();
		xplay_chk_cnt = 0;
	}

	private void xplay_ctrl() {
		if(xplay_flg != 0) {
			if(xplay_chk_cnt == 0) {
				int wk = xplay_key_chk();
				
				if(wk != 0) {
					if(gameLibWork.sys_save[KEY_DIR_17] == 0) {
						gameLibWork.sys_save[KEY_DIR_17] = 1;
					}
					icade_btn_on_cnt = 99999;
				}
				else {
					if(gameLibWork.sys_save[KEY_DIR_17] != 0) {
						gameLibWork.sys_save[KEY_DIR_17] = 0;
					}
					icade_btn_on_cnt = 0;
				}
				xplay_chk_cnt = KEY_DIR_16;
			}
			else {
				xplay_chk_cnt--;
			}
		}
		else {
			if(icade_btn_on_cnt > 0) {
				if(gameLibWork.sys_save[KEY_DIR_17] == 0) {
					gameLibWork.sys_save[KEY_DIR_17] = 1;
				}
			}
			else {
				if(gameLibWork.sys_save[KEY_DIR_17] != 0) {
					gameLibWork.sys_save[KEY_DIR_17] = 0;
				}
			}
		}
	}

	private bool xplay_key_down_chk(KeyCode keycode)
	{
		bool wk = false;

		wk = Input.GetKeyDown(keycode);

		return wk;
	}

	private void set_key_def(GameLib app)
	{
		int sx, sy;
		float asp;
		int by = 236, bx = 650;

		sx = get_sys_image_size(2, 0);
		sy = get_sys_image_size(2, 1);
		asp = (float)Glb.Wk.main_camear.pixelWidth / (float)Glb.Wk.main_camear.pixelHeight;
		
		switch(gameLibWork.sys_save[KEY_DIR_14]) {
		case 2:
			break;
		case 3:
			sys_ana_touch_set_x = 304;
                if (asp >= 0.75f)
                {
                    sys_ana_touch_set_y = 770;
                }
                else if(asp >= 0.74f && asp < 0.75f)
                {
                    sys_ana_touch_set_y = 770;
                }
                else if(asp <= 0.65f)
                {
					sys_ana_touch_set_y = 820;
				}
				else
				{
					sys_ana_touch_set_y = 770 + 112;
				}
				break;
			case 4:
			sys_ana_touch_set_x = 304;
                if (asp >= 0.75f)
                {
                    sys_ana_touch_set_y = 770;
                }
                else if(asp >= 0.74f && asp < 0.75f)
                {
                    sys_ana_touch_set_y = 770;
                }
                else if(asp <= 0.65f)
                {
					sys_ana_touch_set_y = 820;
				}
				else
				{
					sys_ana_touch_set_y = 770 + 112;
				}
				break;
		}
		
		int wkx = sys_ana_touch_set_x;
		int wky = sys_ana_touch_set_y;
		int wk_ofsx = sys_ana_touch_set_x - sx / 2 - by;
		int wk_ofsy = sys_ana_touch_set_y - sy / 2 - bx - screen_ofy;
		
		int gabx = shared_data.key_disp_ofs[0].ofsX - wk_ofsx;
		int gaby = shared_data.key_disp_ofs[0].ofsY - wk_ofsy;
		
		if(gabx < 0) {
			gabx *= -1;
		}
		if(gaby < 0) {
			gaby *= -1;
		}

		shared_data.key_disp_ofs[0].ofsX = (short)wk_ofsx;		// 表示オフセットを変更
		shared_data.key_disp_ofs[0].ofsY = (short)wk_ofsy;
	}

	public int game_language_get() {
		int wk = 0;

		if (data_idx_load(gameLibWork, gameLibWork.any_buff, 0, SYS_KEY_BUTTON_ON) > 0)	//存在する
		{
			wk = gameLibWork.any_buff[KEY_DIR_27];
		}
		else
		{
			wk = -1;
		}
		return wk;
	}

	public void game_language_set() {
		if(japan) {
			gameLibWork.any_buff[KEY_DIR_27] = 0;
		}
		else {
			gameLibWork.any_buff[KEY_DIR_27] = 1;
		}
		gameLibWork.sys_save[KEY_DIR_27] = gameLibWork.any_buff[KEY_DIR_27];
		data_idx_save(gameLibWork, gameLibWork.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
	}
	
	private int iphone_game_controller_ctrl()
	{
		int wk = -1;

		return wk;
	}

	/// <summary>
	///プラットフォームと入力の設定名を混ぜた接頭辞を作る
	/// </summary>
	/// <value>コントローラーのプレフィックス</value>
	string GetPlatformPrefix()
	{
		switch (Application.platform)
		{
			case RuntimePlatform.Android: //Android
				return "Android";

			case RuntimePlatform.OSXEditor:
			case RuntimePlatform.WindowsPlayer:
			case RuntimePlatform.WindowsWebPlayer:
			case RuntimePlatform.WindowsEditor:
				return null; //nullならキーボードとマウスの設定

			default:
				if (ama_key_str_back == null)
				{
					ama_key_str_back = string.Empty + Application.platform;
				}
				return null;
		}
	}

	private int[] flick_start_x = new int[4];
	private int[] flick_start_y = new int[4];
	private int[] flick_time = new int[4];

	private static string[] ama_key = new string[13];

	bool Input_GetButton(int no)
	{
		if(ama_key_str == null) {
			ama_key_str = GetPlatformPrefix();
		}
		if(ama_key_str == null) {
			switch(no) {
				case 0:
					if(Input.GetKey(KeyCode.UpArrow))
					{
						return true;
					}
					break;
				case 1:
					if(Input.GetKey(KeyCode.DownArrow))
					{
						return true;
					}
					break;
				case 2:
					if(Input.GetKey(KeyCode.RightArrow))
					{
						return true;
					}
					break;
				case 3:
					if(Input.GetKey(KeyCode.LeftArrow))
					{
						return true;
					}
					break;
				case 4:
					if(Input.GetKey(KeyCode.A))
					{
						return true;
					}
					break;
				case 5:
					if(Input.GetKey(KeyCode.B))
					{
						return true;
					}
					break;
				case 6:
					if(Input.GetKey(KeyCode.X))
					{
						return true;
					}
					break;
				case 7:
					if(Input.GetKey(KeyCode.Y))
					{
						return true;
					}
					break;
				case 8:
					if(Input.GetKey(KeyCode.R))
					{
						return true;
					}
					break;
				case 9:
					if(Input.GetKey(KeyCode.L))
					{
						return true;
					}
					break;
				case 10:
					if(Input.GetKey(KeyCode.P))
					{
						return true;
					}
					break;
				case 11:
					if(Input.GetKey(KeyCode.M))
					{
						return true;
					}
					break;
				case 12:
					if(Input.GetKey(KeyCode.H))
					{
						return true;
					}
					break;
			}
		}
		else {
			if(sys_key_clr_time > 0)
			{
				return false;
			}
			if(no < 4) {
				float ana_x = Input.GetAxisRaw(ama_key_str + "DpadX");
				float ana_y = Input.GetAxisRaw(ama_key_str + "DpadY");
				
				switch(no) {
					case 0:
						if(ana_y > 0) {
							return true;
						}
						break;
					case 1:
						if(ana_y < 0) {
							return true;
						}
						break;
					case 2:
						if(ana_x > 0) {
							return true;
						}
						break;
					case 3:
						if(ana_x < 0) {
							return true;
						}
						break;
				}
			}
			else {
				if(no != 11 && no != 10) {
					if(Input.GetButton(ama_key_str + ama_key[no])) {
						return true;
					}
				}
				else {
					if(no == 10) {
						float wk = Input.GetAxisRaw(ama_key_str + ama_key[no]);
						if(wk < 0) {
							wk *= -1;
						}
						wk *= 100;
						if(wk >= 20) {
							return true;
						}
					}
				}
			}
		}
		return false;
	}
	
	bool Input_GetButtonDown(int no)
	{
		if(ama_key_str == null) {
			ama_key_str = GetPlatformPrefix();
		}
		if(ama_key_str == null) {
			switch(no) {
				case 0:
					if(Input.GetKeyDown(KeyCode.UpArrow))
					{
						return true;
					}
					break;
				case 1:
					if(Input.GetKeyDown(KeyCode.DownArrow))
					{
						return true;
					}
					break;
				case 2:
					if(Input.GetKeyDown(KeyCode.RightArrow))
					{
						return true;
					}
					break;
				case 3:
					if(Input.GetKeyDown(KeyCode.LeftArrow))
					{
						return true;
					}
					break;
				case 4:
					if(Input.GetKeyDown(KeyCode.A))
					{
						return true;
					}
					break;
				case 5:
					if(Input.GetKeyDown(KeyCode.B))
					{
						return true;
					}
					break;
				case 6:
					if(Input.GetKeyDown(KeyCode.X))
					{
						return true;
					}
					break;
				case 7:
					if(Input.GetKeyDown(KeyCode.Y))
					{
						return true;
					}
					break;
				case 8:
					if(Input.GetKeyDown(KeyCode.R))
					{
						return true;
					}
					break;
				case 9:
					if(Input.GetKeyDown(KeyCode.L))
					{
						return true;
					}
					break;
				case 10:
					if(Input.GetKeyDown(KeyCode.P))
					{
						return true;
					}
					break;
				case 11:
					if(Input.GetKeyDown(KeyCode.M))
					{
						return true;
					}
					break;
				case 12:
					if(Input.GetKeyDown(KeyCode.H))
					{
						return true;
					}
					break;
			}
		}
		else {
			if(sys_key_clr_time > 0)
			{
				return false;
			}
			if(no < 4) {
				float ana_x = Input.GetAxisRaw(ama_key_str + "DpadX");
				float ana_y = Input.GetAxisRaw(ama_key_str + "DpadY");
				
				switch(no) {
					case 0:
						if(ana_y > 0) {
							return true;
						}
						break;
					case 1:
						if(ana_y < 0) {
							return true;
						}
						break;
					case 2:
						if(ana_x > 0) {
							return true;
						}
						break;
					case 3:
						if(ana_x < 0) {
							return true;
						}
						break;
				}
			}
			else {
				if(no != 11 && no != 10) {
					if(Input.GetButtonDown(ama_key_str + ama_key[no])) {
						return true;
					}
				}
				else {
					if(no == 10) {
						float wk = Input.GetAxisRaw(ama_key_str + ama_key[no]);

						if(wk < 0) {
							wk *= -1;
						}
						wk *= 100;
						if(wk >= 20) {
							if((l2r2_flg & (1 << no)) == 0) {
								return true;
							}
						}
					}
				}
			}
		}
		return false;
	}

	bool Input_GetButtonUp(int no)
	{
		if(ama_key_str == null) {
			ama_key_str = GetPlatformPrefix();
		}
		if(ama_key_str == null) {
			switch(no) {
				case 0:
					if(Input.GetKeyUp(KeyCode.UpArrow))
					{
						return true;
					}
					break;
				case 1:
					if(Input.GetKeyUp(KeyCode.DownArrow))
					{
						return true;
					}
					break;
				case 2:
					if(Input.GetKeyUp(KeyCode.RightArrow))
					{
						return true;
					}
					break;
				case 3:
					if(Input.GetKeyUp(KeyCode.LeftArrow))
					{
						return true;
					}
					break;
				case 4:
					if(Input.GetKeyUp(KeyCode.A))
					{
						return true;
					}
					break;
				case 5:
					if(Input.GetKeyUp(KeyCode.B))
					{
						return true;
					}
					break;
				case 6:
					if(Input.GetKeyUp(KeyCode.X))
					{
						return true;
					}
					break;
				case 7:
					if(Input.GetKeyUp(KeyCode.Y))
					{
						return true;
					}
					break;
				case 8:
					if(Input.GetKeyUp(KeyCode.R))
					{
						return true;
					}
					break;
				case 9:
					if(Input.GetKeyUp(KeyCode.L))
					{
						return true;
					}
					break;
				case 10:
					if(Input.GetKeyUp(KeyCode.P))
					{
						return true;
					}
					break;
				case 11:
					if(Input.GetKeyUp(KeyCode.M))
					{
						return true;
					}
					break;
				case 12:
					if(Input.GetKeyUp(KeyCode.H))
					{
						return true;
					}
					break;
			}
		}
		else {
			if(sys_key_clr_time > 0)
			{
				return true;
			}
			if(no >= 4) {
				if(no != 11 && no != 10) {
					if(Input.GetButtonUp(ama_key_str + ama_key[no])) {
						return true;
					}
				}
				else {
					if(no == 10) {
						float wk = Input.GetAxisRaw(ama_key_str + ama_key[no]);
						if(wk < 0) {
							wk *= -1;
						}
						wk *= 100;
						if(wk < 20) {
							if((l2r2_flg & (1 << no)) != 0) {
								l2r2_flg &= ~(1 << no);
								return true;
							}
						}
					}
				}
			}
		}
		
		return false;
	}

	float get_ana_key_x() {
		if(ama_key_str == null) {
			ama_key_str = GetPlatformPrefix();
		}
		if(ama_key_str == null) {
			return 0;
		}
		float ana_x = Input.GetAxisRaw(ama_key_str + "LeftStickX");

		return ana_x;
	}
	float get_ana_key_y() {
		if(ama_key_str == null) {
			ama_key_str = GetPlatformPrefix();
		}
		if(ama_key_str == null) {
			return 0;
		}
		float ana_y = Input.GetAxisRaw(ama_key_str + "LeftStickY");

		return ana_y;
	}

	public void touch_ctrl_init()
	{
		int loop;
		for(loop = 0; loop < TOUCH_CTRL_MAX; loop++) {
			touch_posi_work[loop, 0] = -1;
		}
		touch_time = 0;
		end_off_key = 0;
		gameLibWork.next_key_trg = 0;

		for(loop = 0; loop < 4; loop++) {
			flick_start_x[loop] = -1;
			flick_start_y[loop] = -1;
			flick_time[loop] = 0;
		}
		double_touch_init(false);
	}
	
	public static readonly int TOUCH_CTRL_MAX = 2;
	public static long[,] touch_posi_work = new long[TOUCH_CTRL_MAX, 5];

	public static long[] sys_req_release_req = new long[KEY_ALL_WORK_IDX];
	public static int[,] sys_key_ana = new int[KEY_ALL_WORK_IDX, 2];
	public static int[] sys_key_draw_proc = new int[KEY_ALL_WORK_IDX];

	private static int sys_ana_touch_set_y;

	public int touch_posi_key_chk(int xw, int yw)
	{
		int loop;
		for(loop = 0; loop < KEY_ALL_WORK_IDX; loop++) {
			if(sys_button_key[loop, 0] != -1 &&
			   sys_button_key[loop, 0] <= xw && xw <= sys_button_key[loop, 0]+sys_button_key[loop, 2] &&
			   sys_button_key[loop, 1] <= yw && yw <= sys_button_key[loop, 1]+sys_button_key[loop, 3]) {
				return loop;
			}
		}
		return -1;
	}
	
	public int touch_posi_idx_chk(int x, int y, int mode)
	{
		int wk = touch_posi_key_chk(x, y);
		
		if(wk == KEY_DIR_MOVE) {
			return 0;
		}
		return 1;
	}
	
	public void touch_posi_idx_free(int idx)
	{
		touch_posi_work[idx, 0] = -1;
		touch_posi_work[idx, 1] = -1;
		touch_posi_work[idx, 2] = -1;
		touch_posi_work[idx, 3] = -1;
		touch_posi_work[idx, 4] = -1;
	}
	
	private static int sys_key_clr_time;
	public int touch_posi_ctrl()		//return	1:Touch有り	0:Touch無し
	{
		int ret = 1;
		if(sys_key_old_cnt_w == 0 && sys_key_old_cnt == 0) {
			ret = 0;
		}
		sys_key_old_cnt_w = sys_key_old_cnt;

		touch_time++;

		return ret;
	}
		
	public int sys_key_buff_idx_chg()
	{
		int prev_buff_idx = (int)sys_key_buff_idx;
		sys_key_buff_idx = (sys_key_buff_idx + 1) & 1;

		return prev_buff_idx;
	}	

	private static long l2r2_flg = 0;

	public int chk_key_req_ana() {
		if(sys_button_key[KEY_DIR_MOVE, 0] != -1) {
			return 1;
		}
		return 0;
	}

	public long sys_key_ctrl(int idx, out long up_key)
	{
		int loop;
		
		if(touch_posi_ctrl() == 0) {
			shared_data.analog_key_dir_flg = 0;
			shared_data.analog_key_dir_flg_old = 0;
			shared_data.analog_key_dir_idx_old = 0;
			for(loop = 0; loop < 2; loop++) {
				sys_on_key_buff[loop] = 0;
			}
			sys_move_key_to_select_set = 0;
		}
		long key;
		long key_off;
		long key_on_up;

		key = 0;
		key_off = 0;
		key_on_up = 0;
		for(loop = 0; loop < 2; loop++) {
			key |= sys_on_key_buff[loop];
			key_off |= sys_off_key_buff[loop];
			key_on_up |= up_sys_key_buff[loop];
		}

		end_off_key = key & key_off;
		key_off &= ~end_off_key;
		key &= ~key_off;
		up_key = key & key_on_up;
		for(loop = 0; loop < 2; loop++) {
			sys_on_key_buff[loop] &= ~key_off;
			sys_off_key_buff[loop] = 0;
			up_sys_key_buff[loop] = 0;
		}

		if(shared_data.sys_key_req_wait > 0) {
			shared_data.sys_key_req_wait--;
			return -1;
		}

		return key;
	}
	public void sys_key_ctrl_end()
	{
		int loop;
		for(loop = 0; loop < 2; loop++) {
			sys_on_key_buff[loop] &= ~end_off_key;
		}
		sys_touch_ana_ctrl(0);
	}

	public void sys_key_work_init()
	{
		int loop, loop1;
		touch_ctrl_init();
		sys_touch_ana_off_time = 10;

		sys_ana_touch_on_flg = 0;
		sys_ana_touch_on_time = 0;
		sys_ana_touch_set_flg = 0;
		sys_ana_touch_set_x = 0;
		sys_ana_touch_set_y = 0;
		old_last_key_pos_on_x = 0; old_last_key_pos_on_y = 0;
		last_key_pos_on_x = 0; last_key_pos_on_y = 0;
		sys_on_key_buff[0] = 0;
		sys_off_key_buff[0] = -1;
		sys_on_key_buff[1] = 0;
		sys_off_key_buff[1] = -1;
		last_sys_key_buff[0] = 0;
		last_sys_key_buff[1] = 0;
		up_sys_key_buff[0] = 0;
		up_sys_key_buff[1] = 0;
		sys_key_buff_idx = 0;
		key_start_wait_time = new DateTime(1900, 1, 1, 0, 0, 0);
		sys_move_key_to_select_set = 0;
		for(loop = 0; loop < KEY_ALL_WORK_IDX; loop++) {
			for(loop1 = 0; loop1 < 8; loop1++) {
				sys_button_key[loop, loop1] = -1;
			}
			sys_key_ana[loop, 0] = 0;
			sys_key_ana[loop, 1] = 0;
			for(loop1 = 0; loop1 < 3; loop1++) {
				for(int loop2 = 0; loop2 < 2; loop2++) {
					sys_button_set_move[loop, loop1, loop2] = -1;
				}
			}

			sys_key_proc[loop] = 0;
			sys_key_draw_proc[loop] = 0;

			sys_button_set_idx[loop] = -1;

			sys_button_key[loop, 12] = -1;
		}
		sys_key_req_num_tag(-1, 0);
		check_dim_key_init();
		check_dim_key_csr_init();
	}

	public void sys_key_init(int sx, int sy)
	{
		dim_key_work_init();
		icade_init();

		touch_ctrl_init();
		if(sx != -1) {
			SysScreenSizeX = sx;
			SysScreenSizeY = sy;
		}
		sys_key_work_init();
		drag_area_init();
		
		sys_key_spd_x = sys_key_spd_y = 0;

		sys_katamuki_init(11, 9);
	}

	public void sys_key_all_draw_proc()
	{
		int loop;
		for(loop = 0; loop < KEY_ALL_WORK_IDX; loop++) {
			switch(sys_key_draw_proc[loop]) {
			case 0:		//表示しない
				break;
			case 1:		//通常、タッチ表示しない
				break;
			case 2:		//通常、タッチ表示する
				break;
			}
		}
	}

	public void sys_key_req(int key_dir, int x, int y, int szx, int szy, int draw_prog, int proc_prog)
	{
		if(gameLibWork.sys_key_req_hosei_flg != 0) {
			int wksz = USER_KEY_BUTTON_MAX;
			
			if(szx > 0 && szx < wksz) {
				x -= ((wksz - szx) / 2);
				szx = wksz;
			}
			if(szy > 0 && szy < wksz) {
				y -= ((wksz - szy) / 2);
				szy = wksz;
			}
		}
		sys_key_req_sub(key_dir, x, y, szx, szy, 0, 0, draw_prog, proc_prog);
	}
	
	public void sys_key_reqS(int key_dir, int x, int y, int szx, int szy, int draw_prog, int proc_prog)
	{
		sys_key_req(key_dir, x*2, y*2, szx*2, szy*2, draw_prog, proc_prog);
	}
	
	public void sys_key_req_ana(int key_dir, int x, int y, int szx, int szy, int ana_x, int ana_y, int draw_prog, int proc_prog)
	{
		sys_key_req_sub(key_dir, x, y, szx, szy, ana_x, ana_y, draw_prog, proc_prog);
	}

	public void sys_key_req_sub(int key_dir, int x, int y, int szx, int szy, int ana_x, int ana_y, int draw_prog, int proc_prog)
	{
		int loop;
		int analog_flg, analog_num;
		int loop_s, loop_e;
		int x1 = x, y1 = y, szx1 = szx, szy1 = szy, ana_x1 = ana_x, ana_y1 = ana_y;
		
		if(key_dir < 0) {
			loop_s = 0;
			loop_e = KEY_DIR_MAX;
			
			switch(key_dir) {
				case -5:
				case -1:		//全解放
					break;
				case -2:		//全解放キー要求ビットＯＮ
					for(loop = 0; loop < loop_e; loop++) {
						sys_req_release_req[loop] = 1;
					}
					return;
				case -3:		//全解放キー要求ビットＯＦＦ
					for(loop = 0; loop < loop_e; loop++) {
						if(sys_req_release_req[loop] != 0) {
							sys_key_req(loop, -1, -1, -1, -1, 0, 0);
							sys_req_release_req[loop] = 0;
						}
					}
					return;
			}
		}
		else {
			if(x != -1 || y != -1 || szx != -1 || szy != -1) {		// all -1 releases the key: not shifted
				x += (int)draw_ofx;
				y += (int)draw_ofy;
			}
			x1 = x; y1 = y;
			loop_s = key_dir;
			loop_e = key_dir+1;
		}

		for(loop = loop_s; loop < loop_e; loop++) {
			int loop2;
			int minusx, minusy;

			minusx = minusy = 0;
			x = x1; y = y1; szx = szx1; szy = szy1; ana_x = ana_x1; ana_y = ana_y1;

			sys_req_release_req[loop] = 0;

			analog_flg = 0;
			if(sys_button_key[loop, 0] == -1) {
				analog_flg = 1;
			}
			if((x != -1 || y != -1 || szx != -1 || szy != -1)) {
				if(x < -screen_ofx) {
					szx = szx + (x-(-screen_ofx));
					minusx = x-(-screen_ofx);
					x = -screen_ofx;
				}
				if(y < -screen_ofy) {
					szy = szy + (y-(-screen_ofy));
					minusy = y-(-screen_ofy);
					y = -screen_ofy;
				}
			}
			else {
				if(loop >= KEY_DIR_ANA_ALL && loop <= KEY_DIR_ANA_ALL4) {
					analog_num = loop-KEY_DIR_ANA_ALL;
					gameWork.analog_gage_x = 0;
					shared_data.analog_gage_y = 0;
					shared_data.analog_gage_x_w[analog_num] = 0;
					shared_data.analog_gage_y_w[analog_num] = 0;
					sys_button_set_move[loop, 2, 0] = -1;
					sys_button_set_move[loop, 2, 1] = -1;
				}
				else if(loop == KEY_DIR_MOVE) {
					shared_data.analog_key_dir_flg = 0;
					shared_data.analog_key_dir_flg_old = 0;
					shared_data.analog_key_dir_idx_old = 0;
				}
				if(key_dir != -5) {
					sys_off_key_buff[0] |= key_idx_flg_tbl[loop];
					sys_off_key_buff[1] |= key_idx_flg_tbl[loop];
					sys_on_key_buff[0] &= ~key_idx_flg_tbl[loop];
					sys_on_key_buff[1] &= ~key_idx_flg_tbl[loop];
				}
			}
			
			sys_button_key[loop, 4] = x;
			sys_button_key[loop, 5] = y;
			sys_button_key[loop, 6] = szx;
			sys_button_key[loop, 7] = szy;
			sys_button_key[loop, 8] = -minusx;
			sys_button_key[loop, 9] = -minusy;
			sys_button_key[loop, 0] = x;
			sys_button_key[loop, 1] = y;
			sys_key_ana[loop, 0] = ana_x;
			sys_key_ana[loop, 1] = ana_y;
			sys_button_key[loop, 2] = szx;
			sys_button_key[loop, 3] = szy;
			if(analog_flg != 0) {
				sys_button_set_idx[loop] = -1;
			}
			sys_key_proc[loop] = proc_prog;
			sys_key_draw_proc[loop] = draw_prog;
			sys_button_key[loop, 11] = key_dir;		//Keyのタイプ
			sys_button_key[loop, 12] = sys_key_req_num;
			sys_button_key[loop, 13] = sys_key_req_tag;
			sys_button_key[loop, 14] = 2;
		}
		sys_key_req_num_tag(-1, 0);
	}

	public void sys_key_req_init()
	{
		int loop;
		
		touch_ctrl_init();
		
		for(loop = 0; loop < KEY_ALL_WORK_IDX; loop++) {
			if(sys_button_key[loop, 0] == -1) {
				continue;
			}
			switch(sys_key_proc[loop]) {
			case 0:
				break;
			case 1:
				key_on_proc_menu(loop, SYS_KEY_BUTTON_OFF);
				break;
			case 2:
				key_on_proc(loop, SYS_KEY_BUTTON_OFF);
				break;
			case 3:
				key_on_proc_ana(loop, SYS_KEY_BUTTON_OFF);
				break;
			case 4:
				key_on_proc_ana_d(loop, SYS_KEY_BUTTON_OFF);
				break;
			}
		}
		sys_on_key_buff[0] = 0;
		sys_off_key_buff[0] = -1;
		sys_on_key_buff[1] = 0;
		sys_off_key_buff[1] = -1;
		last_sys_key_buff[0] = 0;
		last_sys_key_buff[1] = 0;
		up_sys_key_buff[0] = 0;
		up_sys_key_buff[1] = 0;

		shared_data.sys_key_req_wait = 0;
	}

	public void sys_key_release(int key_dir)
	{
		int key_idx = key_dir;
		
		if(key_idx >= 0 && key_idx < KEY_ALL_WORK_IDX) {
			int loop1, loop2;

			for(loop1 = 0; loop1 < 8; loop1++) {
				sys_button_key[key_idx, loop1] = -1;
			}
			for(loop1 = 0; loop1 < 3; loop1++) {
				for(loop2 = 0; loop2 < 2; loop2++) {
					sys_button_set_move[key_idx, loop1, loop2] = -1;
				}
			}

			sys_key_proc[key_idx] = 0;
		}
	}

	public static long sys_key_old_cnt = 0;
	public static long sys_key_old_cnt_w = 0;
}
