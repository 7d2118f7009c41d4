// Sound requests: the game keeps what plays (shared_data.bgm_no, the start wait, the jingle)
// and hands each start and stop on to the sound driver.
public partial class gameSystem
{
	// Driver channel of sound effects (the BGM uses Slb.AudioTable.CH_BGM).
	private const int SND_CH_SE = 1;
	// Frames a jingle holds the BGM channel before the BGM is started again.
	private const int SND_JINGLE_TIME = 90;

	// Frames the jingle on the BGM channel has left.
	private int snd_jingle_time;

	//-----------------------------------------------------------
	// Sound request: mode 3 = jingle, else a sound effect
	//-----------------------------------------------------------
	private void snd_req_sub(GameLib app, int no, int mode)
	{
		if (no < 0) return;

		if (mode == 3) {
			// The jingle replaces the BGM; jingle_play_chk starts shared_data.bgm_no again after it.
			snd_jingle_time = SND_JINGLE_TIME;
			Slb.SndDrv.se_stop(Slb.AudioTable.CH_BGM);
			Slb.SndDrv.se_play(Slb.AudioTable.CH_BGM, no);
			return;
		}
		Slb.SndDrv.se_play(SND_CH_SE, no);
	}

	//-----------------------------------------------------------
	// 0 stops the music (BGM, jingle, waiting start), 1 the sound effects
	//-----------------------------------------------------------
	private void snd_stop(GameLib app, int ch)
	{
		if (ch == 0) {
			snd_jingle_time = 0;
			shared_data.bgm_wait = 0;
			bgm_stop(app);
		} else {
			Slb.SndDrv.se_stop(SND_CH_SE);
		}
	}

	//-----------------------------------------------------------
	// BGM request: 9999 stop, 9998 map music, 9997 store last, 9996 play stored
	//-----------------------------------------------------------
	private void bgm_req(GameLib app, int no, int mode, int opt)
	{
		// mode and opt are play options of the world-map music; the driver takes only the number.
		switch (no) {
		case 9999:
			snd_stop(app, 0);
			return;
		case 9998:
			map_bgm_req_set(app);
			return;
		case 9997:
			scr_snd_memo = Slb.SndDrv.last_snd_no;
			return;
		case 9996:
			bgm_req(app, scr_snd_memo, 0, 0);
			return;
		}
		if (no < 0) {
			bgm_stop(app);
			return;
		}
		// The same music already playing or waiting to start goes on without a restart.
		if (no == shared_data.bgm_no) return;

		shared_data.bgm_no = no;
		Slb.SndDrv.last_snd_no = no;
		// During a start wait or a jingle the music starts from jingle_play_chk.
		if (shared_data.bgm_wait > 0 || snd_jingle_time > 0) return;
		Slb.SndDrv.se_stop(Slb.AudioTable.CH_BGM);
		Slb.SndDrv.se_play(Slb.AudioTable.CH_BGM, no);
	}

	//-----------------------------------------------------------
	// The next BGM start waits wait frames
	//-----------------------------------------------------------
	private void bgm_set_wait(GameLib app, int wait)
	{
		shared_data.bgm_wait = wait;
	}

	//-----------------------------------------------------------
	// Each frame: start wait, jingle end and return from pause start the BGM again
	//-----------------------------------------------------------
	private void jingle_play_chk()
	{
		bool start = false;

		if (gameLibWork != null && gameLibWork.pause_bgm_flg != 0) {
			gameLibWork.pause_bgm_flg = 0;
			start = true;
		}
		if (shared_data.bgm_wait > 0) {
			shared_data.bgm_wait--;
			if (shared_data.bgm_wait == 0) start = true;
		}
		if (snd_jingle_time > 0) {
			snd_jingle_time--;
			if (snd_jingle_time == 0) start = true;
		}
		if (start && shared_data.bgm_wait == 0 && snd_jingle_time == 0 && shared_data.bgm_no >= 0) {
			Slb.SndDrv.se_stop(Slb.AudioTable.CH_BGM);
			Slb.SndDrv.se_play(Slb.AudioTable.CH_BGM, shared_data.bgm_no);
		}
	}
}
