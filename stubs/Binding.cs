// Stand-in for the native plug-in bridge `Binding` (billing, ads, analytics, push, web pages,
// device info, tamper check). Billing is unpaid, the tamper check never passes, the device is
// offline; the push setting is kept in a file, web pages go to Application.OpenURL, a contact
// request is logged; everything else is accepted and ignored. The host sets mem_path/sdcard_path to a
// writable folder (ending in a separator: the game appends file names directly).
public static class Binding
{
	public static string package_name = "com.example.game";
	public static string sdcard_path = "";
	public static string mem_path = "";

	public static void exe_plugin_init()
	{
	}

	public static void exe_plugin_end()
	{
	}

	// Tamper/licence check: never verified (non-zero), so the game's own checks stay in force.
	public static int crack_chk()
	{
		return 1;
	}

	public static bool netWorkCheck()
	{
		return false;
	}

	public static string ver_str_get()
	{
		return "1.0.0";
	}

	public static string model_name_get()
	{
		return "stand-in";
	}

	public static int xplay_chk()
	{
		return 0;
	}

	public static int xplay_key_chk()
	{
		return 0;
	}

	// Billing.
	public static void priritec_plugin_init()
	{
	}

	public static void priritec_plugin_end()
	{
	}

	public static void priritec_plugin_reset()
	{
	}

	public static void priritec_point_max_set(int max)
	{
	}

	public static void priritec_point_buy()
	{
	}

	public static void priritec_point_chk()
	{
	}

	// -1 once the purchase dialog is closed; it is never open here.
	public static int priritec_point_dialog()
	{
		return -1;
	}

	// No points are ever added.
	public static int user_priritec_point_add_get()
	{
		return 0;
	}

	public static void user_priritec_point_update(int point)
	{
	}

	// The ad-removal item is never owned.
	public static bool priritec_buy_item_chk(string item_id)
	{
		return false;
	}

	// Analytics.
	public static void analytics_create()
	{
	}

	public static void analytics_destroy()
	{
	}

	public static void analytics_send(string category, string action, string label, long value)
	{
	}

	// Push notifications.
	public static void gcm_start()
	{
	}

	// The device keeps the push registration: a file in mem_path, so a fresh start sees it too.
	public static void gcm_add()
	{
		System.IO.File.WriteAllText(mem_path + "gcm_on", "1");
	}

	public static void gcm_delete()
	{
		System.IO.File.Delete(mem_path + "gcm_on");
	}

	public static void gcm_alarm()
	{
	}

	public static bool gcm_stat_get()
	{
		return System.IO.File.Exists(mem_path + "gcm_on");
	}

	// Web pages, enquiries, news panel, offline banner.
	// No app answers url here: the page goes to the browser (Application.OpenURL) at err_url.
	public static int jump_web_page2(string url, string err_url)
	{
		UnityEngine.Application.OpenURL(err_url);
		return 0;
	}

	// The contact form has no address of its own here: the request is logged.
	public static void otoiawase_req(string app_id)
	{
		UnityEngine.Debug.Log("contact form requested: " + app_id);
	}

	public static void news_req(int x, int y)
	{
	}

	public static void news_release()
	{
	}

	public static void news_release2()
	{
	}

	public static void offline_bunner_view_on()
	{
	}

	public static void offline_bunner_view_off()
	{
	}
}
