// Stand-in for the ad plug-in wrapper `ChartboostMain` (interstitials, banners, reward video)
// and its enums. No ad is ever loaded: stats are never SUCCESS, no banner is alive, requests and
// show/hide calls are accepted and ignored.
using UnityEngine;

public enum AdInterstitialTarget
{
	none = 0,
}

public enum AdBannerPosition
{
	Bottom = 1,
}

public class ChartboostMain : MonoBehaviour
{
	public enum CHARTBOOST_CB_STAT
	{
		NONE = 0,
		SUCCESS = 1,
	}

	private static ChartboostMain instance;

	// The one instance, made on first use.
	public static ChartboostMain GetInstance()
	{
		if (instance == null) {
			instance = new GameObject("ChartboostMain").AddComponent<ChartboostMain>();
		}
		return instance;
	}

	public void cb_cache_interstitial()
	{
	}

	public void cb_show_interstitial()
	{
	}

	public void RequestBanner(AdInterstitialTarget target, int position, int dat)
	{
	}

	public void RequestBanner(int dat, int size, int scene)
	{
	}

	public void ShowBanner()
	{
	}

	public void HideBanner()
	{
	}

	public void DestroyBanner()
	{
	}

	public bool IsAliveBanner()
	{
		return false;
	}

	public int get_ad_banner_stat()
	{
		return 0;
	}

	public int get_ad_banner_event()
	{
		return 0;
	}

	public void clr_ad_banner_event()
	{
	}

	public void RequestInterstitial(int scene)
	{
	}

	public void ShowInterstitial(int scene)
	{
	}

	public void ShowReqInterstitial()
	{
	}

	public CHARTBOOST_CB_STAT get_ad_interstitial_stat()
	{
		return CHARTBOOST_CB_STAT.NONE;
	}

	public CHARTBOOST_CB_STAT get_cb_interstitial_stat()
	{
		return CHARTBOOST_CB_STAT.NONE;
	}

	public void RequestRewardBasedVideo()
	{
	}

	public void RequestRewardBasedVideoDraw()
	{
	}

	public void set_timeout(double sec)
	{
	}

	public void reset_timeout()
	{
	}

	// Nothing is awaited, so any wait has timed out.
	public bool chk_timeout()
	{
		return true;
	}
}
