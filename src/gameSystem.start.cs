public partial class gameSystem
{
	// Unity calls Start once, before the first frame: the objects nothing else creates, then the
	// start-up chain.
	private void Start()
	{
		Glb.Wk.game_system = this;
		Glb.Wk.main_camear = camera;
		gameLibWork = new GameLib();
		shared_data = new SHARED_DATA();
		gameWork = new GameWork();
		set_screen_size();
		game_sys_init();
	}

	// Unity calls Update once a frame: the frame's drawing opens on the first layer and is flushed
	// at the end. The map load and the download run as coroutines when the game asks for them;
	// coroutine_pha tells the map load which part to run (1 full, 2 same map).
	private void Update()
	{
		not_flip_cnt_ctrl();
		req_init();
		g2d_req_init(layer_zoom[cam_layer]);
		game_exec();
		req_flush(1);
		req_end();
		if (coroutine_make_flg == 1 || coroutine_make_flg == 2) {
			coroutine_pha = coroutine_make_flg;
			coroutine_make_flg = 0;
			StartCoroutine(coroutine_map_res_read(gameLibWork));
		} else if (coroutine_make_flg == 5) {
			coroutine_make_flg = 0;
			StartCoroutine(coroutine_ver_download(gameLibWork));
		}
	}
}
