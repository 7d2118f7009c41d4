using Xunit;

public class SaveTests
{
	// A game saved to a slot and loaded back gives the same flags and variables; the bytes go
	// through the save core (data_idx_save / data_idx_load) to the file of that slot.
	[Fact]
	public void Game_save_and_load_give_back_the_same_flags_and_variables()
	{
		Host host = Game.AtTitle();
		gameSystem.GameLib app = host.game.gameLibWork;
		for (int i = 0; i < 7000; i++) {
			app.scr_flg[i] = (sbyte)(i % 3);
		}
		app.scr_hensu[308] = 1234;
		app.scr_hensu[5000] = -321;
		app.scr_hensu[16499] = 32000;
		sbyte[] flags = (sbyte[])app.scr_flg.Clone();
		int saved = (int)Game.Call(host.game, "game_save", app, 3600000L, 1);
		Assert.Equal(40000, saved);
		Assert.True(System.IO.File.Exists(Binding.mem_path + "savedata3"));

		for (int i = 0; i < 16500; i++) {
			app.scr_hensu[i] = 0;
		}
		Game.Call(host.game, "game_load", app, 1);
		Assert.Equal(1234, app.scr_hensu[308]);
		Assert.Equal(-321, app.scr_hensu[5000]);
		Assert.Equal(32000, app.scr_hensu[16499]);
		Assert.Equal(flags[1000], app.scr_flg[1000]);
		Assert.Equal(flags[6998], app.scr_flg[6998]);
		Assert.Equal(1, app.scr_hensu[284]);
		// A shorter record written over it leaves none of its old bytes behind.
		Game.Call(host.game, "data_idx_save", app, new sbyte[4], 3, 0, 4);
		Assert.Equal(4, (int)Game.Call(host.game, "data_idx_load", app, new sbyte[40000], 3, 40000));
	}
}

public class SaveJobTests
{
	static int PlayerX(gameSystem.GameLib app) { return app.gchr_x[app.plyIdx]; }
	static int PlayerY(gameSystem.GameLib app) { return app.gchr_y[app.plyIdx]; }

	// Save to File 1 from the menu, walk to the town, load File 1 from the menu: back where it
	// was saved. At the title an empty file is refused; a fresh start continues from file 5; the
	// menu's save keeps two moving floors apart.
	[Fact]
	public void Save_load_refused_empty_slot_and_continue()
	{
		string save = Game.NewSaveFolder();
		Host host = Game.Field(save);
		gameSystem.GameLib app = host.game.gameLibWork;
		host.Wait(140);
		host.Tap(512, 416);
		host.Wait(30);
		Assert.True(System.IO.File.Exists(Binding.mem_path + "savedata5"));

		host.Tap(59, 582);
		host.Wait(30);
		host.Tap(300, 730);
		host.Wait(30);
		host.Tap(157, 501);
		host.Wait(30);
		host.Tap(319, 696);
		host.Wait(20);
		host.Tap(320, 402);
		host.Wait(30);
		Assert.Contains("Saved to File 1.", host.ScreenText());
		Assert.Equal(40000, new System.IO.FileInfo(Binding.mem_path + "savedata2").Length);
		host.Tap(320, 402);
		host.Wait(30);
		host.Back();
		host.Wait(30);
		host.Tap(320, 416);
		host.Wait(10);
		host.Back();
		host.Wait(30);
		host.Back();
		host.Wait(30);

		host.Tap(512, 288);
		Assert.True(Game.RunUntil(host, () => app.scr_hensu[299] == 1 && host.Phase == 13, 200));
		host.Wait(30);
		host.Tap(320, 608);
		host.Wait(40);

		host.Tap(59, 582);
		host.Wait(30);
		host.Tap(300, 730);
		host.Wait(30);
		host.Tap(317, 501);
		host.Wait(30);
		host.Tap(319, 696);
		host.Wait(30);
		host.Tap(320, 402);
		Assert.True(Game.RunUntil(host, () => app.scr_hensu[299] == 0 && host.Phase == 13, 200));
		host.Wait(30);
		Assert.Equal(1088, PlayerX(app));
		Assert.Equal(1024, PlayerY(app));
		Assert.Equal(100, (int)Game.Call(host.game, "sint_get", app, app.scr_hensu, 308));

		host = Game.AtTitle(save);
		host.Tap(300, 660);
		host.Wait(5);
		host.Tap(300, 660);
		Assert.True(Game.RunUntil(host, () => host.Phase == 21, 100));
		host.Wait(60);
		host.Tap(600, 550);
		host.Wait(30);
		host.Tap(319, 696);
		host.Wait(30);
		Assert.Equal(21, host.Phase);
		Assert.DoesNotContain("Load File", host.ScreenText());
		Assert.False(System.IO.File.Exists(Binding.mem_path + "savedata4"));

		host = Game.AtTitle(save);
		host.Tap(300, 495);
		Assert.True(Game.RunUntil(host, () => host.Phase == 13, 300));
		host.Wait(30);
		app = host.game.gameLibWork;
		Assert.Equal(0, app.scr_hensu[299]);
		Assert.Equal(1088, PlayerX(app));
		Assert.Equal(1024, PlayerY(app));

		// the menu's save of two moving floors keeps each floor's x, y and speed apart
		app.eveChrCnt = 4;
		app.flo_start_idx = 0;
		app.flo_idx_max = 2;
		app.scr_hensu[3736] = 0;
		for (int i = 2; i < 4; i++) {
			app.gchr_move_type[i] = 5;
			app.gchr_flg[i] = 1;
			app.gchr_think_val[i] = (short)(i + 1);
			app.gchr_y[i] = (short)(128 * i);
		}
		Game.Call(host.game, "sp_chr_save", app, 0, 0);
		Assert.Equal(256, app.scr_hensu[3738]);
		Assert.Equal(0, (int)Game.Call(host.game, "sp_chr_save_chk", app));
	}
}
