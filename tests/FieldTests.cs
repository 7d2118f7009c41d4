using UnityEngine;
using Xunit;

public class FieldTests
{
	static int PlayerX(Host host) { gameSystem.GameLib app = host.game.gameLibWork; return app.gchr_x[app.plyIdx]; }
	static int PlayerY(Host host) { gameSystem.GameLib app = host.game.gameLibWork; return app.gchr_y[app.plyIdx]; }

	// New game, a fade and a flash, a walk by tapping (the overlay fades) and by the direction keys,
	// a wall, a talk, the exit to map 1 and its blackout when stopped at the left bound.
	[Fact]
	public void New_game_walks_talks_and_leaves_the_first_map()
	{
		Host host = Game.Field();
		gameSystem.GameLib app = host.game.gameLibWork;
		Assert.Equal(0, app.scr_hensu[299]);
		Assert.Equal(896, PlayerX(host));
		Assert.Equal(1024, PlayerY(host));

		// effects of 150 frames half run: the fade is half dark, the flash at its peak
		int[][] half = { new[] { 14, 0, 127 }, new[] { 17, 255, 255 } };
		foreach (int[] e in half) {
			Game.Call(host.game, "efe_set", app, e[0], 150, e[1], 0, 0);
			app.efe_draw_time = 150;
			int req = Game.Get<int>(host.game, "req_cnt");
			Game.Call(host.game, "efe_draw_sub", app);
			Assert.Equal(e[2], (int)(Game.Get<Color[][]>(host.game, "req_col")[req][0].a * 255 + 0.5f));
			app.efe_draw_flg = 0;
		}

		host.Tap(512, 416);
		host.Wait(10);
		// the cockpit overlay fades to its floor while the hero walks
		Assert.Equal(40, app.cock_draw_alpha);
		host.Wait(20);
		Assert.Equal(1088, PlayerX(host));
		Assert.Equal(1024, PlayerY(host));
		host.Press(KeyCode.DownArrow, 30);
		host.Wait(10);
		Assert.Equal(1088, PlayerX(host));
		Assert.Equal(1088, PlayerY(host));
		// On a pad (Android) the buttons go by name, up to 12 as on the keyboard.
		Application.platform = RuntimePlatform.Android;
		try {
			Assert.False((bool)Game.Call(host.game, "Input_GetButton", 12));
		} finally {
			Application.platform = RuntimePlatform.WindowsPlayer;
		}
		// On a tall screen (draw offset 0, 88) a key is placed 88 lower, and all -1 releases it.
		Game.Call(host.game, "set_draw_ofs", 0f, 88f);
		Game.Call(host.game, "sys_key_req", 40, 100, 100, 80, 80, 0, 0);
		Assert.Equal(188L, gameSystem.sys_button_key[40, 1]);
		Game.Call(host.game, "sys_key_req", 40, -1, -1, -1, -1, 0, 0);
		Game.Call(host.game, "set_draw_ofs", 0f, 0f);
		Assert.Equal(-1L, gameSystem.sys_button_key[40, 1]);

		host.Tap(256, 96);
		host.Wait(90);
		Assert.Contains("Hello, traveler.", host.ScreenText());
		host.Tap(320, 600);
		host.Wait(20);
		host.Tap(320, 600);
		host.Wait(20);
		Assert.DoesNotContain("Hello, traveler.", host.ScreenText());
		Assert.Equal(0, app.scr_hensu[3]);

		host.Tap(512, 544);
		Assert.True(Game.RunUntil(host, () => app.scr_hensu[299] == 1 && host.Phase == 13, 200));
		Assert.Equal(4, app.mapNum);

		// stopped at the map's left bound with a left margin: the margin is black down the screen
		app.scr_stop_cnt = 1;
		app.map_rewrite_flg = 0;
		app.v2_old_scr_x[0] = app.v2_scr_min_x[0];
		app.v2_scr_ofs_x[0] += 64;
		int from = Game.Get<int>(host.game, "req_cnt");
		Game.Call(host.game, "v2_ctrl_draw", app);
		Vector3[] fill = Game.Get<Vector3[][]>(host.game, "req_vert")[from];
		Assert.Equal(from + 1, Game.Get<int>(host.game, "req_cnt"));
		Assert.Equal(64f, fill[2].x - fill[0].x);
		Assert.Equal(960f, fill[2].y - fill[0].y);
	}

	// The route search goes round a wall, an exit and a character; a wall tile gives the nearest
	// reachable tile, negated. Then that character's talk check and its carry to the hero.
	[Fact]
	public void Route_search_goes_round_walls()
	{
		Host host = Game.Field();
		// from (14,16) a tap on (14,20), behind the wall below: round the exit at (11,16), on map 0
		host.Tap(320, 672);
		host.Wait(60);
		Assert.Equal(0, host.game.gameLibWork.scr_hensu[299]);
		Assert.Equal(896, PlayerX(host));
		Assert.Equal(1280, PlayerY(host));
		host.Tap(320, 160);
		host.Wait(60);
		host.Tap(512, 416);
		host.Wait(30);
		gameSystem game = host.game;
		Game.Call(game, "route_ctrl_init", 1);
		Pnt.Point2D goal = (Pnt.Point2D)Game.Call(game, "next_map_posi_get", (short)1088, (short)1024, 17 * 64, 19 * 64, -1);
		Assert.Equal(1088, goal.x);
		Assert.Equal(1216, goal.y);
		Pnt.Point2D run = (Pnt.Point2D)Game.Call(game, "next_map_posi_ctrl", 1088, 1024);
		Assert.Equal(1280, run.x);
		Assert.Equal(1024, run.y);

		Game.Call(game, "route_ctrl_init", 1);
		Pnt.Point2D wall = (Pnt.Point2D)Game.Call(game, "next_map_posi_get", (short)1088, (short)1024, 17 * 64, 18 * 64, -1);
		Assert.Equal(-1088, wall.x);
		Assert.Equal(-1088, wall.y);
		Assert.Equal(1, (int)Game.Call(game, "easy_map_chk", 1088, 1024, 0, 1));
		Assert.Equal(0, (int)Game.Call(game, "easy_map_chk", 1088, 1088, 0, 1));

		// from (18,17) a tap on (15,12), behind the character at (16,12): round it
		host.Tap(384, 480);
		host.Wait(30);
		host.Tap(128, 96);
		host.Wait(100);
		Assert.Equal(960, PlayerX(host));
		Assert.Equal(768, PlayerY(host));

		// that character's talk check to its left, the hero's tile carrying the character flag
		// 8192: the character search finds the hero
		gameSystem.GameLib app = game.gameLibWork;
		app.map_data[15][12] |= 8192;
		Assert.Equal(0, (int)Game.Call(game, "talk_chk", app, 3, app.gchr_x[3], app.gchr_y[3], (sbyte)2, 1));
		// carried to the hero from 12 tiles to the right, its step down rounding to 0: it arrives
		app.gchr_x[3] = app.gchr_object_x[3] = 1728;
		Game.Call(game, "ply_act_init", app, 3, 3);
		for (int i = 0; i < 100 && app.ply_act_flg == 3; i++) {
			Game.Call(game, "ply_act_go", app, 3);
		}
		Assert.Equal(-1, app.ply_act_flg);

		// on a map without band 7, the hero's tile a stair (band 5): flag 1 reports the stairs
		app.atrWlk[21] = 1;
		app.atrWlk[3] = 2;
		app.atrWlk[5] = 3;
		app.atrWlk[7] = 0;
		app.map_data[15][12] = 3;
		Assert.Equal(1, (int)Game.Call(game, "map_floor_chk", app, (int)app.plyIdx, 960, 768, 0, 1));
	}

	// The new game sets the party, its values from the growth tables, the gold and the difficulty.
	[Fact]
	public void New_game_state_follows_the_tables_and_the_difficulty()
	{
		Host host = Game.Field(hard: true);
		gameSystem.GameLib app = host.game.gameLibWork;
		short[][] stat_tbl = Game.Get<short[][]>(host.game, "stat_tbl");
		Assert.Equal(0, app.scr_hensu[269]);
		Assert.Equal(-1, app.scr_hensu[270]);
		Assert.Equal(stat_tbl[0][0], (int)Game.Call(host.game, "sint_get2", app, app.scr_hensu, 394, 1115));
		Assert.Equal(stat_tbl[0][2], app.scr_hensu[474]);
		Assert.Equal(100, (int)Game.Call(host.game, "sint_get", app, app.scr_hensu, 308));
		Assert.Equal(2, app.scr_flg[140]);
		Assert.Equal(2, app.sys_save[25]);
	}
}
