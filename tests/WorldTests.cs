// World map warp, escape, heal-all, the premium shop refused, the share request, the ending; and their rules.
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class WorldTests
{
	static int Px(gameSystem.GameLib a) { return a.gchr_x[a.plyIdx]; }
	static int Py(gameSystem.GameLib a) { return a.gchr_y[a.plyIdx]; }
	static int Hp(Host h, int c) { var a = h.game.gameLibWork; return (int)Game.Call(h.game, "sint_get2", a, a.scr_hensu, 394 + c, 1115 + c); }

	// Warp between two towns, escape the dungeon, heal the party (and the refusal), the premium
	// shop refused while the tamper check doesn't pass, the share request, the ending's clear save.
	[Fact]
	public void World_job()
	{
		string save = Game.NewSaveFolder();
		Host host = Game.Field(save);
		var app = host.game.gameLibWork;
		host.Wait(30);
		host.Tap(128, 160);
		Assert.True(Game.RunUntil(host, () => app.scr_hensu[299] == 2 && host.Phase == 13, 200));
		host.Wait(30);
		Assert.Equal(1, app.scr_hensu[260]);
		Assert.Equal(3, app.scr_hensu[312] & 3);
		host.Tap(224, 288); host.Wait(90);
		Assert.Contains("I am the sage of this town.", host.ScreenText());
		host.Tap(320, 600); host.Wait(20); host.Tap(320, 600); host.Wait(20);
		Assert.Equal(1, app.scr_hensu[3230]);
		Assert.Equal(1, app.scr_flg[1850]);
		host.Tap(352, 544);
		Assert.True(Game.RunUntil(host, () => app.scr_hensu[299] == 0 && host.Phase == 13, 200));
		host.Wait(30);
		Assert.Equal(704, Px(app)); Assert.Equal(832, Py(app));
		host.Tap(59, 493); host.Wait(10); host.Tap(59, 336);
		Assert.True(Game.RunUntil(host, () => host.Phase == 41, 100));
		host.Wait(30);
		Assert.Contains("Choose destination", host.ScreenText());
		host.Tap(320, 832); host.Wait(10);
		Assert.Contains("CityA", host.ScreenText());
		Assert.Contains("CityB", host.ScreenText());
		Assert.Equal(2, app.mnuMax);
		host.Tap(320, 240); host.Wait(10);
		host.Tap(480, 832);
		Assert.True(Game.RunUntil(host, () => host.Phase == 13, 200));
		host.Wait(30);
		Assert.Equal(1280, Px(app)); Assert.Equal(960, Py(app));
		host.Tap(59, 493); host.Wait(10); host.Tap(59, 336);
		Assert.True(Game.RunUntil(host, () => host.Phase == 41, 100)); host.Wait(30);
		host.Tap(320, 832); host.Wait(10); host.Tap(320, 312); host.Wait(5); host.Tap(320, 312); host.Wait(10);
		host.Tap(480, 832);
		Assert.True(Game.RunUntil(host, () => host.Phase == 13, 200)); host.Wait(30);
		Assert.Equal(704, Px(app)); Assert.Equal(832, Py(app));
		host.Tap(320, 608);
		Assert.True(Game.RunUntil(host, () => app.scr_hensu[299] == 3 && host.Phase == 13, 200)); host.Wait(30);
		Assert.Equal(2, app.scr_hensu[260]);
		int max = Hp(host, 0);
		host.Tap(320, 480); host.Wait(40);
		Assert.Equal(max - max * 15 / 100, Hp(host, 0));
		int sp = app.scr_hensu[410];
		host.Tap(59, 493); host.Wait(10); host.Tap(59, 418); host.Wait(10);
		Assert.Contains("Restore HP with healing magic?", host.ScreenText());
		host.Tap(320, 400); host.Wait(10);
		Assert.Contains("HP restored!", host.ScreenText());
		Assert.Equal(max, Hp(host, 0));
		Assert.Equal(sp - 2 * 17, app.scr_hensu[410]);
		host.Tap(320, 600); host.Wait(10);
		host.Tap(59, 493); host.Wait(10); host.Tap(59, 418); host.Wait(10); host.Tap(320, 400); host.Wait(10);
		Assert.Contains("The party's HP is already full!", host.ScreenText());
		Assert.Equal(sp - 2 * 17, app.scr_hensu[410]);
		host.Tap(320, 600); host.Wait(10);
		host.Tap(59, 493); host.Wait(10); host.Tap(59, 336);
		Assert.True(Game.RunUntil(host, () => host.Phase == 41, 100)); host.Wait(30);
		Assert.Equal(1, app.selOdr);
		Assert.Contains("Escape", host.ScreenText());
		host.Tap(320, 832); host.Wait(10); host.Tap(480, 832);
		Assert.True(Game.RunUntil(host, () => app.scr_hensu[299] == 0 && host.Phase == 13, 200)); host.Wait(30);
		Assert.Equal(704, Px(app)); Assert.Equal(1088, Py(app));
		Assert.Equal(0, app.scr_hensu[260]);
		host.Wait(30);
		host.Tap(59, 580); host.Wait(30);
		Assert.Contains("Shop", host.ScreenText());
		host.Tap(488, 707); host.Wait(10); host.Tap(488, 707); host.Wait(30);
		Assert.Equal(11, app.selMnu);
		Assert.Equal(32, app.mnuFlg);
		Assert.Equal(0, Game.Get<int>(host.game, "kakin_req_flg"));
		host.Tap(320, 802); host.Wait(20);
		Assert.Contains("Share your adventures with those on Twitter?", host.ScreenText());
		host.Tap(465, 574); host.Wait(20);
		Assert.Single(Application.OpenedURLs);
		Assert.Contains("CityA", Application.OpenedURLs[0]);
		host.Back(); host.Wait(20);
		host.Tap(320, 352);
		Assert.True(Game.RunUntil(host, () => app.scr_hensu[299] == 3 && host.Phase == 13, 200)); host.Wait(30);
		host.Tap(320, 608); host.Wait(120);
		Assert.Contains("I am the king of the deep.", host.ScreenText());
		host.Tap(320, 600); host.Wait(20); host.Tap(320, 600);
		Assert.True(Game.RunUntil(host, () => host.Phase == 43, 30));
		bool scrolled = false;
		Assert.True(Game.RunUntil(host, () => { scrolled |= host.ScreenText().Contains("Thank you for playing."); return host.Phase == 44; }, 600));
		Assert.True(scrolled);
		host.Wait(50);
		Assert.Contains("Saved Clear Data will have a ◆ next to it.", host.ScreenText());
		host.Tap(320, 480);
		Assert.True(Game.RunUntil(host, () => host.Phase == 25, 30));
		Assert.Equal(1, app.clr_save_flg);
		Assert.Equal(1, app.scr_hensu[90]);
		Assert.Equal(1, app.sys_save[19]);
		host.Wait(30);
		host.Tap(320, 700); host.Wait(30); host.Tap(320, 400); host.Wait(10); host.Tap(320, 400); host.Wait(60);
		Assert.True(File.Exists(Path.Combine(save, "savedata2")));
		Assert.Contains("◆", host.ScreenText());
	}

	// The premium shop from behind the check (a test's own call clears crack_flg): Yes on the
	// point pages makes the request, billing answers unpaid and the list comes back with the
	// balance unchanged; No returns to the list; Buy item: refused with too few LPP, a Potion
	// with LPP the test sets, quit without and with the save; the lottery: its kinds, Rules, List,
	// refused with too few LPP, one play and the run of eleven (from a seed the test sets), the
	// full bag; back goes back a level, then closes the shop.
	[Fact]
	public void Shop_behind_the_check()
	{
		string save = Game.NewSaveFolder();
		Host host = Game.Field(save);
		var app = host.game.gameLibWork;
		object sd = Game.Get<object>(host.game, "shared_data");
		sd.GetType().GetField("crack_flg").SetValue(sd, 0);
		int pts = (int)Game.Call(host.game, "sint_get", app, app.kakin_hensu, 0);
		Action<int> set_pts = v => Game.Call(host.game, "sint_set", app, app.kakin_hensu, 0, v);
		Func<int, int> items = n => (int)Game.Call(host.game, "item_get", app, n);
		host.Tap(59, 580); host.Wait(30); host.Tap(488, 707); host.Wait(10); host.Tap(488, 707); host.Wait(30);
		Assert.Equal(1, app.kakin_shop_flg);
		foreach (int[] page in new[] { new[] { 630, 630, 710 }, new[] { 700, 570, 650 } }) {
			host.Tap(320, page[0]); host.Wait(30);
			Assert.Contains("Yes", host.ScreenText());
			host.Tap(320, page[1]);
			Assert.True(Game.RunUntil(host, () => Game.Get<int>(host.game, "kakin_req_flg") != 0, 60));
			Assert.True(Game.RunUntil(host, () => Game.Get<int>(host.game, "kakin_req_flg") == 0 && app.selSys == 0, 60));
			host.Wait(30);
			Assert.Contains("Buy item", host.ScreenText());
			Assert.Equal(pts, (int)Game.Call(host.game, "sint_get", app, app.kakin_hensu, 0));
			host.Tap(320, page[0]); host.Wait(30); host.Tap(320, page[2]); host.Wait(30);
			Assert.Equal(0, app.selSys);
			Assert.Equal(0, Game.Get<int>(host.game, "kakin_req_flg"));
		}
		int potions = items(1);
		host.Tap(320, 480); host.Wait(20); host.Tap(480, 360); host.Wait(20); host.Tap(480, 300); host.Wait(20);
		host.Tap(200, 520); host.Wait(20);
		Assert.Equal(0, app.shop_sel_flg);
		set_pts(1000);
		host.Tap(200, 520); host.Wait(20); host.Tap(320, 272); host.Wait(20); host.Tap(320, 246); host.Wait(20);
		Assert.Contains("Made the purchase!", host.ScreenText());
		Assert.Equal(potions + 1, items(1));
		Assert.Equal(900, (int)Game.Call(host.game, "sint_get", app, app.kakin_hensu, 0));
		host.Tap(320, 600); host.Wait(20); host.Back(); host.Wait(30);
		host.Tap(320, 480); host.Wait(20); host.Tap(480, 360); host.Wait(20); host.Tap(480, 390); host.Wait(20);
		Assert.Contains("Save the current game data?", host.ScreenText());
		host.Tap(480, 490); host.Wait(20);
		Assert.Contains("Item purchase canceled.", host.ScreenText());
		host.Tap(480, 460); host.Wait(20); host.Tap(480, 390); host.Wait(20); host.Tap(480, 400); host.Wait(20);
		host.Tap(319, 696); host.Wait(20); host.Tap(320, 402); host.Wait(30);
		Assert.Contains("Used File 1 as save space.", host.ScreenText());
		Assert.True(File.Exists(Path.Combine(save, "savedata2")));
		host.Tap(320, 402); host.Wait(30);
		Assert.Equal(0, app.selSys);
		host.Tap(320, 550); host.Wait(20); host.Tap(40, 540); host.Wait(10);
		Assert.Contains("Use 1 Ticket to play once!", host.ScreenText());
		host.Tap(590, 540); host.Wait(10); host.Tap(200, 720); host.Wait(10);
		Assert.Contains("Spend LPP to draw an item.", host.ScreenText());
		host.Back(); host.Wait(20); host.Tap(320, 550); host.Wait(20); host.Tap(430, 720); host.Wait(10);
		Assert.Contains("NormalRate: 【96％】", host.ScreenText());
		host.Tap(590, 540); host.Wait(10);
		Assert.Contains("RareRate: 【3％】", host.ScreenText());
		host.Back(); host.Wait(20); host.Tap(320, 550); host.Wait(20);
		set_pts(299);
		host.Tap(320, 555); host.Wait(10);
		Assert.Contains("Insufficient LPP!", host.ScreenText());
		host.Tap(320, 480); host.Wait(10);
		set_pts(1000);
		Game.Call(host.game, "set_seed", app, 1, 3);
		host.Tap(320, 555); host.Wait(10); host.Tap(320, 400); host.Wait(40);
		Assert.Contains(" received!", host.ScreenText());
		Assert.Equal(potions + 2, items(1));
		Assert.Equal(700, (int)Game.Call(host.game, "sint_get", app, app.kakin_hensu, 0));
		host.Tap(320, 480); host.Wait(10); host.Tap(320, 470); host.Wait(10);
		int elixirs = items(3);
		host.Tap(320, 625); host.Wait(10); host.Tap(320, 400); host.Wait(5); host.Tap(320, 697); host.Wait(5);
		Assert.Equal(elixirs + 2, items(3));
		Assert.Equal(697, (int)Game.Call(host.game, "sint_get", app, app.kakin_hensu, 0));
		for (int i = 0; i < 11; i++) {
			Assert.Contains(" received!", host.ScreenText());
			host.Tap(320, 480); host.Wait(5);
		}
		Assert.Contains("Continue playing?", host.ScreenText());
		// prizes past the filled tables: 606 (seed 23's one play), 212, an armour, and 606 (seed 1's run)
		host.Tap(320, 470); host.Wait(10);
		set_pts(1000);
		Game.Call(host.game, "set_seed", app, 1, 23);
		host.Tap(320, 555); host.Wait(10); host.Tap(320, 400); host.Wait(40);
		Assert.Contains(" received!", host.ScreenText());
		host.Tap(320, 480); host.Wait(10); host.Tap(320, 470); host.Wait(10);
		Game.Call(host.game, "set_seed", app, 1, 1);
		int armours = items(212);
		host.Tap(320, 625); host.Wait(10); host.Tap(320, 400); host.Wait(5); host.Tap(320, 697); host.Wait(5);
		for (int i = 0; i < 11; i++) {
			Assert.Contains(" received!", host.ScreenText());
			host.Tap(320, 480); host.Wait(5);
		}
		Assert.Equal(armours + 2, items(212));
		Assert.Contains("Continue playing?", host.ScreenText());
		host.Tap(320, 470); host.Wait(10); host.Tap(590, 540); host.Wait(10); host.Tap(320, 555); host.Wait(10); host.Tap(320, 400); host.Wait(10);
		Assert.Contains("Carrying too many items to continue.", host.ScreenText());
		host.Tap(320, 480); host.Wait(10); host.Back(); host.Wait(30);
		host.Tap(320, 630); host.Wait(30); host.Back(); host.Wait(30);
		Assert.Equal(0, app.selSys);
		Assert.Equal(1, app.kakin_shop_flg);
		host.Back(); host.Wait(30);
		Assert.Equal(0, app.kakin_shop_flg);
		Assert.Contains("Tweet", host.ScreenText());
		Assert.DoesNotContain("Return to title?", host.ScreenText());
		// the armour in the Armor tab, Equip's Armor slot, Best and Best for all, the town shop's Sell
		host.Tap(59, 582); host.Wait(10); host.Tap(148, 365); host.Wait(10); host.Tap(477, 501); host.Wait(10);
		Assert.Equal(212, app.have_item_list[0]);
		host.Back(); host.Wait(10); host.Back(); host.Wait(10);
		host.Tap(488, 365); host.Wait(10); host.Tap(100, 232); host.Wait(10);
		Assert.Contains("Armor: -", host.ScreenText());
		host.Back(); host.Wait(10); host.Tap(150, 404); host.Wait(10); host.Tap(330, 404); host.Wait(10);
		Assert.Contains("Best for all", host.ScreenText());
		host.Back(); host.Wait(10); host.Back(); host.Wait(30);
		host.Tap(512, 416); host.Wait(30); host.Tap(512, 288); host.Wait(90); host.Tap(512, 480); host.Wait(150);
		host.Tap(320, 600); host.Wait(20); host.Tap(320, 600); host.Wait(20); host.Tap(320, 472); host.Wait(20); host.Tap(320, 472); host.Wait(50);
		Assert.Equal(1, app.shop_mode);
		Assert.Equal(-1, app.shop_price_list[Array.IndexOf(app.shop_item_list, (short)212)]);
	}

	// The warp list holds the visited towns, in order, or only the current one.
	[Fact]
	public void Warp_list_rules()
	{
		Host host = Game.Field();
		var app = host.game.gameLibWork;
		short[] list = new short[8];
		Assert.Equal(1, (int)Game.Call(host.game, "warp_list_make", app, list, 0));
		Assert.Equal(0, list[0]);
		Assert.Equal("CityA", app.menu_one_page_data[0]);
		Game.Call(host.game, "sint_bit_set", app, app.scr_hensu, 312, 3, 2, 1);
		Assert.Equal(2, (int)Game.Call(host.game, "warp_list_make", app, list, 0));
		Assert.Equal(1, list[1]);
		Assert.Equal("CityB", app.menu_one_page_data[1]);
		Game.Call(host.game, "sint_bit_set", app, app.scr_hensu, 312, 3, 1, 0);
		app.menu_one_page_data[0] = "x";
		Assert.Equal(1, (int)Game.Call(host.game, "warp_list_make", app, list, 1));
		Assert.Equal(1, list[0]);
		Assert.Equal("x", app.menu_one_page_data[0]);
	}

	// Heal-all: refused at full HP or without a caster, two casts to full, one when SP runs out,
	// a knocked-out member passed over; the damage floor takes 15 % of max HP and leaves at least 1;
	// the full restore keeps only the float bit.
	[Fact]
	public void Heal_rules()
	{
		Host host = Game.Field();
		var app = host.game.gameLibWork;
		gameSystem g = host.game;
		int max = Hp(host, 0);
		int sp = app.scr_hensu[410];
		// full HP: 1, nothing spent
		app.scr_hensu[3230] = 1;
		Assert.Equal(1, (int)Game.Call(g, "hp_auto_heal", app));
		Assert.Equal(sp, app.scr_hensu[410]);
		// HP missing, no heal skill: 2
		app.scr_hensu[3230] = 0;
		Game.Call(g, "sint_set2", app, app.scr_hensu, 394, 1115, max - 6);
		Assert.Equal(2, (int)Game.Call(g, "hp_auto_heal", app));
		Assert.Equal(max - 6, Hp(host, 0));
		// HP missing 6, skill 16: two casts of 4 (capped at max), 17 SP each: 0
		app.scr_hensu[3230] = 1;
		Assert.Equal(0, (int)Game.Call(g, "hp_auto_heal", app));
		Assert.Equal(max, Hp(host, 0));
		Assert.Equal(sp - 34, app.scr_hensu[410]);
		// SP for one cast only: 3, HP + 4
		Game.Call(g, "sint_set2", app, app.scr_hensu, 394, 1115, 10);
		app.scr_hensu[410] = 20;
		Assert.Equal(3, (int)Game.Call(g, "hp_auto_heal", app));
		Assert.Equal(14, Hp(host, 0));
		Assert.Equal(3, app.scr_hensu[410]);
		// SP below the cost: nobody qualifies: 2
		Assert.Equal(2, (int)Game.Call(g, "hp_auto_heal", app));
		Assert.Equal(14, Hp(host, 0));
		// the per-cast amount: min(limit, power * mind / 100)
		int mnd = app.scr_hensu[0x1F2] + app.scr_hensu[0x24A] + app.scr_hensu[0x3C0];
		Assert.Equal(Math.Min(4, 100 * mnd / 100), (int)Game.Call(g, "heel_hp_damage_get", app, mnd, 16, 0));
		// damage floor: 15% of max HP, never below 1
		Game.Call(g, "party_dmg", app, -1, 15);
		Assert.Equal(14 - max * 15 / 100, Hp(host, 0));
		Game.Call(g, "sint_set2", app, app.scr_hensu, 394, 1115, 2);
		Game.Call(g, "party_dmg", app, -1, 15);
		Assert.Equal(1, Hp(host, 0));
		// a knocked-out member at the head of the party is passed over: the caster heals itself
		app.scr_hensu[269] = 1;
		app.scr_hensu[270] = 0;
		Game.Call(g, "sint_set2", app, app.scr_hensu, 395, 1116, 0);
		Game.Call(g, "sint_set2", app, app.scr_hensu, 394, 1115, max - 6);
		app.scr_hensu[410] = (short)sp;
		Assert.Equal(0, (int)Game.Call(g, "hp_auto_heal", app));
		Assert.Equal(max, Hp(host, 0));
		Assert.Equal(0, Hp(host, 1));
		// the full restore cures poison and keeps float
		app.scr_hensu[1040] = 16384 | 512;
		Game.Call(g, "all_ply_kaifuku", app);
		Assert.Equal(16384, app.scr_hensu[1040]);
	}
}
