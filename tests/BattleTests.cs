using System;
using Xunit;

public class BattleRuleTests
{
	static Host AtCommand()
	{
		Host host = Game.Field();
		gameSystem.GameLib app = host.game.gameLibWork;
		app.scr_hensu[317] = 0;
		app.gamPha = 32;
		Assert.True(Game.RunUntil(host, () => host.Phase == 34 && app.btl_pha == 2, 600));
		return host;
	}

	// Normal attack damage: strength against defence, within its spread; less from the back row.
	[Fact]
	public void Damage_follows_strength_defence_and_row()
	{
		Host host = AtCommand();
		gameSystem.GameLib app = host.game.gameLibWork;
		app.btl_com_dat = 1;
		app.skillIdxSta = 0;
		app.btl_chr_str[0] = 20;
		app.btl_chr_def[1] = 10;
		app.btl_chr_pos[0] = 0;
		app.btl_chr_pos[1] = 0;
		for (int i = 0; i < 20; i++) {
			int d = (int)Game.Call(host.game, "btl_damage_get", app, 0, 1, 0);
			Assert.InRange(d, 36, 44);
		}
		app.btl_chr_pos[0] = 1;
		int d2 = (int)Game.Call(host.game, "btl_damage_get", app, 0, 1, 0);
		Assert.InRange(d2, 27, 33);
		// treasure and rock placement on the ship, the hero's cell without a group: the sea
		// group's pair (2, 1)
		app.scr_flg[37] = 1;
		Assert.InRange((int)Game.Call(host.game, "haichi_kibako_idx", app), 0, 2);
		Assert.InRange((int)Game.Call(host.game, "haichi_iwa_idx", app), 0, 2);
		Assert.Equal(1, app.emy_takara_num);
		Assert.Equal(1, app.emy_iwa_num);
	}

	// Re-sorting the fighter at the front with the largest time count keeps it at the front and
	// every other fighter once.
	[Fact]
	public void Queue_resort_keeps_the_front_fighter()
	{
		Host host = AtCommand();
		gameSystem.GameLib app = host.game.gameLibWork;
		int live = app.btl_chr_max - app.btl_chr_death;
		Assert.True(live >= 2);
		short[] before = (short[])app.btl_act_que_tbl.Clone();
		int idx = before[0];
		for (int i = 0; i < live; i++) {
			app.btl_act_que_time_cnt[before[i]] = 10;
		}
		app.btl_act_que_time_cnt[idx] = 100;
		Game.Call(host.game, "btl_que_chr_sort", app, idx);
		for (int i = 0; i < live; i++) {
			Assert.Equal(before[i], app.btl_act_que_tbl[i]);
		}
	}

	// Experience past the next level gives a level, the rest to go, and the new level's values,
	// up to the level cap.
	[Fact]
	public void Experience_levels_up()
	{
		Host host = Game.Field();
		gameSystem.GameLib app = host.game.gameLibWork;
		app.btl_ply_max = 1;
		Assert.Equal(0, app.scr_hensu[738]);
		int n = (int)Game.Call(host.game, "exp_dat_set", app, 0, 25);
		Assert.Equal(1, n);
		Assert.Equal(1, app.lvup_cnt[0][0]);
		Assert.Equal(45, (app.scr_hensu[746] & 0xffff) | (app.scr_hensu[747] << 16));
		Assert.Equal(25, (app.scr_hensu[808] & 0xffff) | (app.scr_hensu[809] << 16));
		app.scr_hensu[738] = 1;
		Game.Call(host.game, "lvup_dat_set", app, 0, 1);
		Assert.Equal(48, (int)Game.Call(host.game, "chr_para_get", app, 0, 8));
		// Far past level 5: 45 + the next 28 levels' experience gives 29 levels; level 30 and the
		// cap (98) have their values.
		app.lvup_cnt[0][0] = 0;
		Assert.Equal(29, (int)Game.Call(host.game, "exp_dat_set", app, 0, 75745));
		app.scr_hensu[738] = 30;
		Game.Call(host.game, "lvup_dat_set", app, 0, 1);
		Assert.Equal(280, (int)Game.Call(host.game, "chr_para_get", app, 0, 8));
		app.scr_hensu[738] = 98;
		Game.Call(host.game, "lvup_dat_set", app, 0, 1);
		Assert.Equal(824, (int)Game.Call(host.game, "chr_para_get", app, 0, 8));
		// set to the cap, the next target is set too
		Game.Call(host.game, "lvup_dat_set", app, 0, 2);
		Assert.Equal(19000, (app.scr_hensu[746] & 0xffff) | (app.scr_hensu[747] << 16));
	}

	// Fleeing: a fast party gets away; a slow one against fast enemies is cut off.
	[Fact]
	public void Flee_depends_on_agility()
	{
		Host host = AtCommand();
		gameSystem.GameLib app = host.game.gameLibWork;
		app.btl_chr_agl[0] = 100;
		app.btl_chr_agl[1] = 1;
		Game.Call(host.game, "btl_escape_set", app, 0);
		Assert.NotEqual(0, app.btl_chr_flg[0] & 8);
		Assert.True(app.ply_escape_flg);

		host = AtCommand();
		app = host.game.gameLibWork;
		app.btl_chr_agl[0] = 1;
		app.btl_chr_agl[1] = 100;
		app.srnd_x[0] = 123456789; app.srnd_y[0] = 362436069; app.srnd_z[0] = 521288629; app.srnd_w[0] = 88675123;
		Game.Call(host.game, "btl_escape_set", app, 0);
		Assert.NotEqual(0, app.btl_chr_flg[0] & 16);
	}
}

public class BattleJobTests
{
	static void WalkUntilBattle(Host host, int ax, int bx)
	{
		for (int k = 0; k < 60 && host.Phase == 13; k++) {
			host.Tap(k % 2 == 0 ? ax : bx, 416);
			Game.RunUntil(host, () => host.Phase != 13, 60);
		}
		Assert.True(Game.RunUntil(host, () => host.Phase == 34, 100), "a battle; phase " + host.Phase);
	}
	static void UntilCommand(Host host)
	{
		gameSystem.GameLib app = host.game.gameLibWork;
		Assert.True(Game.RunUntil(host, () => (host.Phase == 34 && app.btl_pha == 2) || host.Phase == 38 || host.Phase == 39, 1000), "command; bp " + app.btl_pha);
	}

	// An encounter won with an attack and a skill (experience, gold, a level), one fled, one
	// lost: game over, the retry, and the title; a battle with two monsters.
	[Fact]
	public void Win_flee_lose_retry()
	{
		Host host = Game.Field();
		gameSystem.GameLib app = host.game.gameLibWork;
		// round the wall's east end (the doors at x 11 lead away), then down into rows 20..22
		host.Tap(576, 416); host.Wait(60);
		host.Tap(448, 608); host.Wait(90);
		host.Tap(64, 416); host.Wait(60);
		host.Tap(320, 608); host.Wait(60);
		Assert.Equal(16, app.gchr_x[app.plyIdx] / 64);
		Assert.Equal(22, app.gchr_y[app.plyIdx] / 64);
		WalkUntilBattle(host, 64, 576);
		UntilCommand(host);
		int hp0 = app.btl_chr_hp[1];
		host.Tap(112, 714); host.Wait(5); host.Tap(190, 730);
		UntilCommand(host);
		Assert.True(app.btl_chr_hp[1] < hp0 && app.btl_chr_hp[1] > 0);
		host.Tap(322, 714); host.Wait(10); host.Tap(200, 500); host.Wait(10); host.Tap(190, 730);
		Assert.True(Game.RunUntil(host, () => app.btl_pha == 19, 300));
		host.Wait(100);
		Assert.Contains("Victory!", host.ScreenText());
		Assert.Equal(5, app.scr_hensu[410]);
		Assert.True(app.btl_get_exp > 0 && app.btl_get_gold > 0);
		Assert.Equal(1, app.scr_hensu[738]);
		for (int k = 0; k < 6 && host.Phase == 34; k++) { host.Tap(320, 480); Game.RunUntil(host, () => host.Phase != 34, 30); }
		Assert.True(Game.RunUntil(host, () => host.Phase == 13, 100));
		host.Wait(30);
		Assert.InRange(app.gchr_x[app.plyIdx] / 64, 10, 18);
		Assert.Equal(22, app.gchr_y[app.plyIdx] / 64);

		WalkUntilBattle(host, 576, 64);
		int tries = 0;
		while (host.Phase == 34 && tries++ < 10) {
			UntilCommand(host);
			host.Tap(532, 806); host.Wait(10); host.Tap(320, 350);
			Game.RunUntil(host, () => host.Phase != 34 || app.btl_pha == 2, 300);
		}
		Assert.True(Game.RunUntil(host, () => host.Phase == 13, 100), "after flee: phase " + host.Phase + " bp " + app.btl_pha + " tries " + tries + " hp " + app.btl_chr_hp[0] + " text " + host.ScreenText());
		Assert.True(app.ply_escape_flg);

		host.Wait(30);
		for (int k = 0; k < 6 && app.gchr_x[app.plyIdx] / 64 != 20; k++) {
			int dx = Math.Max(-4, Math.Min(4, 20 - app.gchr_x[app.plyIdx] / 64));
			host.Tap(320 + 64 * dx, 416);
			host.Wait(90);
		}
		Assert.Equal(20, app.gchr_x[app.plyIdx] / 64);
		WalkUntilBattle(host, 384, 256);
		Assert.Equal(1, app.scr_hensu[317]);
		int hp_start = app.btl_chr_hp[0];
		for (int k = 0; k < 10 && host.Phase == 34; k++) {
			UntilCommand(host);
			if (host.Phase == 34) { host.Tap(112, 714); host.Wait(10); host.Tap(190, 730); host.Wait(10); }
		}
		Assert.True(Game.RunUntil(host, () => host.Phase == 39, 300));
		host.Wait(100);
		Assert.Contains("Game Over", host.ScreenText());
		Assert.Equal(0, app.btl_chr_hp[0]);

		// Retry: the choice (two taps: cursor, then confirm), then Yes (cursor, confirm)
		GameOverChoice(host, 445);
		bool seen49 = Game.RunUntil(host, () => host.Phase == 49 || host.Phase == 75, 200);
		Assert.True(seen49);
		Assert.True(Game.RunUntil(host, () => host.Phase == 34, 200));
		Assert.Equal(hp_start, app.btl_chr_hp[0]);
		Assert.Equal(1, app.scr_hensu[317]);
		for (int k = 0; k < 10 && host.Phase == 34; k++) {
			UntilCommand(host);
			if (host.Phase == 34) { host.Tap(112, 714); host.Wait(10); host.Tap(190, 730); host.Wait(10); }
		}
		Assert.True(Game.RunUntil(host, () => host.Phase == 39, 300));
		host.Wait(100);
		GameOverChoice(host, 525);
		Assert.True(Game.RunUntil(host, () => host.Phase == 7, 300));

		// A group of two on the world map while scr_flg[37] forces field 5: both monsters are made.
		host = Game.Field();
		app = host.game.gameLibWork;
		short[] grp = Game.Get<short[][]>(host.game, "monster_group_tbl")[0];
		grp[4] = grp[5] = 2;
		app.scr_flg[37] = 1;
		app.scr_hensu[317] = 0;
		app.gamPha = 32;
		UntilCommand(host);
		Assert.Equal(5, app.keep_btl_field);
		Assert.Equal(app.btl_ply_max + 2, app.btl_chr_max);
		Assert.Equal(Game.Get<short[][]>(host.game, "monster_dat_tbl2")[app.now_monster_group_tbl[1]][0], app.monster_dat_tbl[1][0]);
	}

	// A retry of a battle that began with the party (three members) caught off guard begins
	// with the ambush again (btl_moji_flg 8: the enemies act first).
	[Fact]
	public void Retry_repeats_an_ambush()
	{
		Host host = Game.Field();
		gameSystem.GameLib app = host.game.gameLibWork;
		app.scr_hensu[270] = 1;
		app.scr_hensu[271] = 2;
		app.scr_hensu[317] = 0;
		app.gamPha = 32;
		UntilCommand(host);
		app.sensei_flg = false;
		app.fuiuchi_flg = true;
		Game.Call(host.game, "btl_retry", app);
		Assert.True(Game.RunUntil(host, () => (app.btl_moji_flg & 8) != 0, 300));
	}

	// Items and the guard in battle: in the sparring partner's battle Bea's Potion heals Alan (hurt
	// on the swamp) and is counted; Alan's guard holds until his next turn.
	[Fact]
	public void Potion_and_guard()
	{
		Host host = Game.Field();
		gameSystem.GameLib app = host.game.gameLibWork;
		// to the town, Bea (3 Potions), the swamp, the partner: "Shall we spar?" and the battle
		int[,] walk = { { 512, 416, 30 }, { 512, 288, 90 }, { 630, 352, 90 }, { 320, 600, 20 }, { 320, 600, 20 },
			{ 480, 288, 30 }, { 480, 608, 40 }, { 544, 544, 150 }, { 320, 600, 20 }, { 320, 600, 0 } };
		for (int k = 0; k < walk.GetLength(0); k++) { host.Tap(walk[k, 0], walk[k, 1]); host.Wait(walk[k, 2]); }
		Assert.True(Game.RunUntil(host, () => host.Phase == 34 && app.btl_pha == 2 && app.btl_act_que_tbl[0] == 1, 400));
		Assert.Equal(34, app.btl_chr_hp[0]);
		host.Tap(322, 806); host.Wait(10);
		host.Tap(211, 515); host.Wait(10);
		host.Tap(190, 730);
		Assert.Equal(2, (int)Game.Call(host.game, "item_get", app, 1));
		Assert.True(Game.RunUntil(host, () => app.btl_pha == 2 && app.btl_act_que_tbl[0] == 0, 300));
		Assert.Equal(40, app.btl_chr_hp[0]);
		host.Tap(532, 714);
		Assert.True(Game.RunUntil(host, () => app.btl_pha == 2 && app.btl_act_que_tbl[0] == 1, 300));
		Assert.Equal(1, app.btl_chr_flg[0] & 1);
		host.Tap(112, 714); host.Wait(5); host.Tap(190, 730);
		Assert.True(Game.RunUntil(host, () => app.btl_pha == 2 && app.btl_act_que_tbl[0] == 0, 300));
		Assert.Equal(0, app.btl_chr_flg[0] & 1);
	}

	static void GameOverChoice(Host host, int y)
	{
		gameSystem.GameLib app = host.game.gameLibWork;
		for (int k = 0; k < 5 && app.q_active2 == 0; k++) { host.Tap(320, y); host.Wait(10); }
		Assert.NotEqual(0, app.q_active2);
		for (int k = 0; k < 5 && app.efe_draw_flg == 0 && host.Phase == 39; k++) { host.Tap(320, 418); host.Wait(5); }
	}
}
