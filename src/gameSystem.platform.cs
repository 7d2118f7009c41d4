using UnityEngine;

/*
 * Platform services called through GSYS: reward video, terms of use, web view, frame rate,
 * battery and the clock.
 */
public partial class gameSystem
{
	// Reward video started from the menu: 0 none, 1 showing.
	private int ad_reward_pha;
	// Finished reward videos not yet paid out by get_ad_pay.
	private int ad_reward_pay;
	// Result the ad wrapper writes to scr_hensu[47] for a video watched to the end; 3 is a close
	// before the end and 1 is still showing.
	private const int AD_REWARD_RESULT_DONE = 2;

	// Version of the terms shown on the terms question and the page eulaView opens.
	private const string EULA_VER = "1.0";
	private const string EULA_URL = "http://eula.example/AD01240000/";
	// Package name handed over by the platform at start (setPackageName).
	private string gsys_package_name = string.Empty;

	// The web view: open flag, page, margins (left, top, right, bottom) and the page scroll.
	private int wv_open_flg;
	private string wv_url = string.Empty;
	private int[] wv_margin = new int[4];
	private int wv_page;

	// Frame rate: base rate and offset (set_fps); the rate asked of the player is in
	// Application.targetFrameRate.
	private int fps_base = 60;
	private int fps_ofs;
	// Battery below 20% and not known to be charging: the rate is held at 30.
	private int battery_low_flg;
	private const int BATTERY_LOW_FPS = 30;

	//----------------------------------------------
	//	Reward video
	//----------------------------------------------
	/// <summary>
	/// 1 when a reward video can be offered: the ad wrapper is there, the network is up, no video
	/// is running and the wrapper has reported one loaded (setLoadedRewardBasedVideo keeps it in
	/// scr_hensu[46]); else 0.
	/// </summary>
	public int ad_check()
	{
		GameLib app = gameLibWork;
		if (ChartboostMain.GetInstance() == null || ad_reward_pha != 0)
		{
			return 0;
		}
		if (!network_act_chk(0))
		{
			return 0;
		}
		return (app.scr_hensu[46] != 0) ? 1 : 0;
	}

	/// <summary>
	/// Shows the loaded reward video. The wrapper reports the outcome in scr_hensu[47], which
	/// ad_ctrl watches.
	/// </summary>
	public void ad_req_reward()
	{
		if (ad_check() == 0)
		{
			return;
		}
		setResultRewardBasedVideo(1);
		ad_reward_pha = 1;
		ChartboostMain.GetInstance().RequestRewardBasedVideoDraw();
	}

	/// <summary>
	/// Per frame: 0 with no video, 1 while it shows, -2 on the frame it closes (the tap that
	/// closed it is dropped). A video watched to the end is counted for get_ad_pay.
	/// </summary>
	public int ad_ctrl()
	{
		GameLib app = gameLibWork;
		if (ad_reward_pha == 0)
		{
			return 0;
		}
		int result = app.scr_hensu[47];
		if (result == 1)
		{
			return 1;
		}
		if (result == AD_REWARD_RESULT_DONE)
		{
			ad_reward_pay++;
		}
		ad_reward_pha = 0;
		return -2;
	}

	/// <summary>
	/// Reward videos finished since the last call; each one is paid once.
	/// </summary>
	public int get_ad_pay()
	{
		int pay = ad_reward_pay;
		ad_reward_pay = 0;
		return pay;
	}

	//----------------------------------------------
	//	Terms of use
	//----------------------------------------------
	/// <summary>
	/// True until the terms were accepted (sys_save[199], kept in the system save).
	/// </summary>
	public bool eulaCheck()
	{
		return gameLibWork.sys_save[199] == 0;
	}

	/// <summary>
	/// Marks the terms accepted; the caller saves the system data.
	/// </summary>
	public void eulaCheckOK()
	{
		gameLibWork.sys_save[199] = 1;
	}

	public string eulaVer()
	{
		return EULA_VER;
	}

	/// <summary>
	/// Opens the terms page of this package in the full-screen web view.
	/// </summary>
	public void eulaView()
	{
		webViewReq(EULA_URL + gsys_package_name, 0, 0, 0, 0);
	}

	//----------------------------------------------
	//	Web view
	//----------------------------------------------
	/// <summary>
	/// Opens url in the web view with margins in device pixels (web_view_req works them out);
	/// a new request replaces the page shown and starts at its top.
	/// </summary>
	public void webViewReq(string url, int ml, int mt, int mr, int md)
	{
		wv_url = (url == null) ? string.Empty : url;
		wv_margin[0] = ml;
		wv_margin[1] = mt;
		wv_margin[2] = mr;
		wv_margin[3] = md;
		wv_page = 0;
		wv_open_flg = 1;
		Application.OpenURL(wv_url);
	}

	public void webViewExit()
	{
		wv_open_flg = 0;
		wv_page = 0;
	}

	/// <summary>
	/// Scrolls the open page up one page, not past its top.
	/// </summary>
	public void webViewPageUp()
	{
		if (wv_open_flg != 0 && wv_page > 0)
		{
			wv_page--;
		}
	}

	public void webViewPageDown()
	{
		if (wv_open_flg != 0)
		{
			wv_page++;
		}
	}

	//----------------------------------------------
	//	Device
	//----------------------------------------------
	public void setPackageName(string name)
	{
		gsys_package_name = (name == null) ? string.Empty : name;
	}

	/// <summary>
	/// Reads the battery at start: a level under 20% caps the frame rate (set_fps).
	/// </summary>
	private void check_battery(GameLib app)
	{
		// The level is 0 to 1, or below 0 where the device cannot tell.
		float level = SystemInfo.batteryLevel;
		battery_low_flg = (level >= 0f && level < 0.2f) ? 1 : 0;
		set_fps(-1, fps_ofs);
	}

	/// <summary>
	/// Frame rate: fps replaces the base rate unless it is -1, ofs is added to it (the idle field
	/// passes -8), and a low battery holds it at BATTERY_LOW_FPS.
	/// </summary>
	public void set_fps(int fps, int ofs)
	{
		int rate;
		if (fps > 0)
		{
			fps_base = fps;
		}
		fps_ofs = ofs;
		rate = fps_base + fps_ofs;
		if (battery_low_flg != 0 && rate > BATTERY_LOW_FPS)
		{
			rate = BATTERY_LOW_FPS;
		}
		if (rate < 1)
		{
			rate = 1;
		}
		Application.targetFrameRate = rate;
	}

	/// <summary>
	/// Milliseconds since 1970-01-01 UTC, as Java's System.currentTimeMillis.
	/// </summary>
	public static long currentTimeMillis()
	{
		return System.DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
	}
}
