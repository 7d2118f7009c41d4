using System;
using UnityEngine;
using Xunit;

// The field events (messages, choices, pick-up, name entry, shop, map change) and their rules.
public class EventTests
{
	static int Gold(Host host)
	{
		gameSystem.GameLib app = host.game.gameLibWork;
		return (int)Game.Call(host.game, "sint_get", app, app.scr_hensu, 308);
	}

	static int Count(Host host, int item)
	{
		return (int)Game.Call(host.game, "item_get", host.game.gameLibWork, item);
	}

	static bool InList(Host host, int item)
	{
		return (int)Game.Call(host.game, "have_item_list_chk", host.game.gameLibWork, item) == 1;
	}

	// A tap on tile (x, y) of the map, through the view's scroll.
	static void TapTile(Host host, int x, int y)
	{
		gameSystem.GameLib app = host.game.gameLibWork;
		host.Tap(x * 64 + 32 - app.scr_x, y * 64 + 32 - app.scr_y);
	}

	// A tap in the message area; when the game still holds the last touch (its release fell on
	// a frame in which no input was read), a first tap ends it.
	static void Tap(Host host, int x, int y)
	{
		if (host.game.old_mv_x[0] != -1) {
			host.Tap(600, 900);
			host.Wait(10);
		}
		host.Tap(x, y);
	}

	// Taps until the message is gone (at most 4).
	static void Close(Host host)
	{
		gameSystem.GameLib app = host.game.gameLibWork;
		for (int i = 0; i < 4 && (app.scr_msg_idx != -1 || app.scr_msg_wait != 0); i++) {
			Tap(host, 320, 600);
			host.Wait(20);
		}
		Assert.Equal(-1, app.scr_msg_idx);
		Assert.Equal(0, app.scr_msg_wait);
	}

	// The talk's first page, then the choice page: tap the choice (two taps unless under the cursor).
	static void Choose(Host host, int choice, int y)
	{
		gameSystem.GameLib app = host.game.gameLibWork;
		Tap(host, 320, 600);
		host.Wait(20);
		Tap(host, 320, 600);
		host.Wait(20);
		Assert.Equal(2, app.scr_msg_wait);
		for (int i = 0; i < 3 && app.scr_msg_wait == 2; i++) {
			Tap(host, 320, y);
			host.Wait(20);
		}
		Assert.Equal(choice, app.scr_hensu[4]);
	}

	static string Screen(Host host)
	{
		return host.ScreenText();
	}

	[Fact]
	public void Town_events_run_from_the_start()
	{
		Host host = Game.Field();
		gameSystem.GameLib app = host.game.gameLibWork;
		// map 0: the talk, then the exit to the town
		host.Tap(512, 416);
		host.Wait(30);
		host.Tap(320, 544);
		host.Wait(40);
		host.Tap(256, 96);
		host.Wait(90);
		Assert.Equal("Hello, traveler.", app.scr_msg[0]);
		Close(host);
		// a move of the character: up 8 on the spot, then down 8; the second step waits for the first
		Game.Call(host.game, "_code_drawString", app, "%m3(za8,zs1)+(za-8,zs-1)", 0, 0, 0, 0, 0, 65534, 0, 0, 0);
		host.Wait(5);
		Assert.True(app.gchr_z[3] > 0 && app.gchr_add_z[3] > 0, "still rising: " + app.gchr_add_z[3]);
		host.Wait(20);
		Assert.Equal(-1, (int)Game.Call(host.game, "move_chr_chk", app, 3));
		Assert.Equal(0, app.gchr_z[3]);
		host.Tap(512, 544);
		Assert.True(Game.RunUntil(host, () => app.scr_hensu[299] == 1 && host.Phase == 13, 200));
		host.Wait(10);

		// the guide: yes, then no
		TapTile(host, 2, 4);
		host.Wait(60);
		Choose(host, 0, 448);
		host.Wait(20);
		Assert.Equal("Glad to hear it!", app.scr_msg[0]);
		Close(host);
		TapTile(host, 2, 4);
		host.Wait(60);
		Choose(host, 1, 548);
		host.Wait(20);
		Assert.Equal("Sorry to hear that.", app.scr_msg[0]);
		Close(host);

		// the chest: a Potion, once
		Assert.Equal(0, Count(host, 1));
		TapTile(host, 8, 4);
		host.Wait(60);
		Assert.Contains("You found a Potion!", Screen(host) + app.a_msg[0]);
		Assert.Equal(1, Count(host, 1));
		Assert.True(InList(host, 1));
		Assert.Equal(1, app.scr_flg[410]);
		Close(host);
		TapTile(host, 8, 4);
		host.Wait(60);
		Assert.Equal("The chest is empty.", app.scr_msg[0]);
		Assert.Equal(1, Count(host, 1));
		Close(host);

		// the namer: the entry shows the default name and takes the typed one
		TapTile(host, 4, 6);
		host.Wait(40);
		TapTile(host, 2, 7);
		host.Wait(60);
		Tap(host, 320, 600);
		host.Wait(20);
		Tap(host, 320, 600);
		host.Wait(30);
		Assert.Equal(3, app.scr_hensu[276]);
		Assert.Equal(4, app.scr_hensu[277]);
		Assert.Contains("Alan", Screen(host));
		host.Type("Max");
		host.Wait(20);
		Assert.Equal("Max", app.ply_name_tbl[0]);
		Assert.Equal("Nice to meet you, Max!", app.scr_msg[0]);
		Close(host);

		// the shop: buy a Potion, the Elixir is refused, leave
		TapTile(host, 8, 7);
		host.Wait(60);
		Choose(host, 0, 402);
		host.Wait(30);
		Assert.Equal(1, app.scr_hensu[301]);
		Assert.Equal(0, app.shop_mode);
		Assert.Equal(3, app.mnuMax);
		Assert.Equal(100, Gold(host));
		host.Tap(211, 522);
		host.Wait(20);
		Assert.Equal(1, app.shop_sel_flg);
		host.Tap(320, 272);
		host.Wait(20);
		Assert.Equal(11, app.shop_sel_flg);
		host.Tap(320, 246);
		host.Wait(20);
		Assert.Equal(21, app.shop_sel_flg);
		Assert.Contains("Made the purchase!", Screen(host));
		Assert.Equal(90, Gold(host));
		Assert.Equal(2, Count(host, 1));
		host.Tap(320, 600);
		host.Wait(20);
		host.Tap(211, 622);
		host.Wait(20);
		host.Tap(211, 622);
		host.Wait(20);
		Assert.Equal(2, app.menu_csr);
		Assert.Equal(0, app.shop_sel_flg);
		Assert.Equal(90, Gold(host));
		Assert.Equal(0, Count(host, 3));
		host.Back();
		host.Wait(30);
		Assert.Equal(0, app.scr_hensu[301]);
		Assert.Equal(0, app.scr_hensu[276]);
		Assert.Equal(-1, app.scr_msg_idx);

		// the shop again: sell a Potion for half its price
		TapTile(host, 8, 7);
		host.Wait(60);
		Choose(host, 1, 472);
		host.Wait(30);
		Assert.Equal(1, app.shop_mode);
		Assert.Equal(1, app.mnuMax);
		Assert.Equal(1, app.shop_item_list[0]);
		Assert.Equal(5, app.shop_price_list[0]);
		host.Tap(211, 522);
		host.Wait(20);
		host.Tap(320, 272);
		host.Wait(20);
		host.Tap(320, 246);
		host.Wait(20);
		Assert.Contains("Made the sale!", Screen(host));
		Assert.Equal(95, Gold(host));
		Assert.Equal(1, Count(host, 1));
		host.Tap(320, 600);
		host.Wait(20);
		host.Back();
		host.Wait(30);

		// the gate: yes changes the map by script
		TapTile(host, 4, 7);
		host.Wait(40);
		TapTile(host, 4, 11);
		host.Wait(40);
		TapTile(host, 3, 12);
		host.Wait(60);
		Assert.Equal(5, app.scr_hensu[3]);
		Choose(host, 0, 448);
		host.Wait(20);
		Assert.Equal("Off you go!", app.scr_msg[0]);
		Tap(host, 320, 600);
		Assert.True(Game.RunUntil(host, () => app.scr_hensu[299] == 0 && host.Phase == 13, 200));
		host.Wait(20);
		Assert.Equal(0, app.mapNum);
		Assert.Equal(896, app.gchr_x[app.plyIdx]);
		Assert.Equal(1024, app.gchr_y[app.plyIdx]);
	}

	// A message's wait code \T150 sets the talk timer step to 15. A field event table (15.cs)
	// keeps a variable condition's compare value of 512 or more as its own word for chk_event.
	[Fact]
	public void Wait_code_and_field_event_conditions()
	{
		Host host = Game.Field();
		gameSystem game = host.game;
		gameSystem.GameLib app = game.gameLibWork;
		byte[] msg = { 92, 84, 49, 53, 48, 72, 105, 255, 252 };
		for (int i = 0; i < msg.Length; i++) {
			app.scr_data[100100 + i] = (sbyte)msg[i];
		}
		app.scr_msg_idx = 100100;
		Game.Call(game, "scr_go_sub", app, 1);
		Assert.Equal(15, app.kaiwa_time_add);
		// event 1 if variable 5 >= 1000, else event 2
		int[] tbl = { 1, 0x0200, 5, 1000, 0xA5A5, 2, 0xA5A5, 0xFCFF };
		for (int i = 0; i < tbl.Length; i++) {
			app.scr_data[100000 + i * 2] = (sbyte)tbl[i];
			app.scr_data[100001 + i * 2] = (sbyte)(tbl[i] >> 8);
		}
		Game.Call(game, "make_eve_field_map_tbl", app, 100000);
		app.scr_hensu[5] = 1000;
		Assert.Equal(1, (short)Game.Call(game, "chk_event", app, 4, 0));
		app.scr_hensu[5] = 999;
		Assert.Equal(2, (short)Game.Call(game, "chk_event", app, 4, 0));
	}

	// item_chk (14.cs): mode 1 adds item_chk_cnt up to 99 and lists the item; mode 0 takes it
	// away and drops it from the list at 0; modes 2 and 3 only check.
	[Fact]
	public void Item_counts_add_clamp_and_remove()
	{
		Host host = Game.Field();
		gameSystem game = host.game;
		gameSystem.GameLib app = game.gameLibWork;
		app.item_chk_cnt = 3;
		Assert.Equal(1, (int)Game.Call(game, "item_chk", app, 1, 1));
		Assert.Equal(3, Count(host, 1));
		Assert.True(InList(host, 1));
		Assert.Equal(1, app.scr_flg[2]);
		Assert.Equal("Potion", app.code_put_work_str[0]);
		Assert.Equal(1, app.scr_hensu[288]);
		Assert.Equal(1, app.item_chk_cnt);
		app.item_chk_cnt = 200;
		Game.Call(game, "item_chk", app, 1, 1);
		Assert.Equal(99, Count(host, 1));
		Assert.Equal(2, app.scr_flg[2]);
		app.item_chk_cnt = 5;
		Assert.Equal(1, (int)Game.Call(game, "item_chk", app, 1, 3));
		Assert.Equal(99, Count(host, 1));
		Assert.Equal(2, app.scr_flg[2]);
		app.item_chk_cnt = 100;
		Assert.Equal(0, (int)Game.Call(game, "item_chk", app, 1, 2));
		app.item_chk_cnt = 99;
		Assert.Equal(1, (int)Game.Call(game, "item_chk", app, 1, 2));
		Assert.Equal(99, Count(host, 1));
		app.item_chk_cnt = 98;
		Game.Call(game, "item_chk", app, 1, 0);
		Assert.Equal(1, Count(host, 1));
		Assert.True(InList(host, 1));
		app.item_chk_cnt = 5;
		Assert.Equal(0, (int)Game.Call(game, "item_chk", app, 1, 0));
		Assert.Equal(0, Count(host, 1));
		Assert.False(InList(host, 1));
		Assert.Equal(0, app.scr_flg[2]);
		// Used up without a list rebuild (item_add, as a skill's cost does) and picked up again,
		// the item is listed once more each time; the list stops at its 400 entries.
		short next = app.scr_hensu[1703];
		for (int i = 0; i < 401; i++) {
			app.item_chk_cnt = 1;
			Game.Call(game, "item_chk", app, 1, 1);
			Game.Call(game, "item_add", app, 1, -1);
		}
		Assert.Equal(400, app.scr_hensu[1302]);
		Assert.Equal(next, app.scr_hensu[1703]);
	}

	// The point button of the shop (drawLayoutItem): a string item keeps its own colour when the
	// default is passed, and the given colour is scaled once for each string item.
	[Fact]
	public void Shop_button_text_colours()
	{
		Host host = Game.AtTitle();
		gameSystem.GameLib app = host.game.gameLibWork;
		object sd = Game.Get<object>(host.game, "shared_data");
		Func<int> now_col = () => (int)sd.GetType().GetField("now_col").GetValue(sd) & 0xffffff;
		Array button = Game.Get<Array[]>(host.game, "layoutItemButtonKakinPointShop")[0];
		object str = button.GetValue(2);
		str.GetType().GetField("col").SetValue(str, 0x00ff00);
		Game.Call(host.game, "drawLayoutItem", app, button, true, 100, 100, 100, 0xffffff, 0, 0);
		Assert.Equal(0x00ff00, now_col());
		Array two = Array.CreateInstance(str.GetType(), 3);
		two.SetValue(button.GetValue(0), 0);
		two.SetValue(str, 1);
		two.SetValue(str, 2);
		Game.Call(host.game, "drawLayoutItem", app, two, true, 100, 100, 50, 0x808080, 0, 0);
		Assert.Equal(0x404040, now_col());
	}

	// shop_menu_make (22.cs): buy list from item_shop_tbl bit 0 with item_price_tbl; sell list
	// from the bag at half price. hen_gold_add (20.cs) moves gold within 0..99999999.
	[Fact]
	public void Shop_lists_prices_and_gold()
	{
		Host host = Game.Field();
		gameSystem game = host.game;
		gameSystem.GameLib app = game.gameLibWork;
		int[] price = Game.Get<int[]>(game, "item_price_tbl");
		Game.Call(game, "shop_menu_make", app, 1, 0);
		Assert.Equal(0, app.shop_mode);
		Assert.Equal(1, app.scr_hensu[301]);
		Assert.Equal(3, app.mnuMax);
		for (int i = 0; i < 3; i++) {
			Assert.Equal(i + 1, app.shop_item_list[i]);
			Assert.Equal(price[i + 1], app.shop_price_list[i]);
		}
		Assert.Equal("Potion", app.menu_one_page_data[0]);
		app.item_chk_cnt = 2;
		Game.Call(game, "item_chk", app, 1, 1);
		Game.Call(game, "shop_menu_make", app, 2, 0);
		Assert.Equal(1, app.shop_mode);
		Assert.Equal(1, app.mnuMax);
		Assert.Equal(price[1] / 2, app.shop_price_list[0]);
		Assert.Equal(100, Gold(host));
		Game.Call(game, "hen_gold_add", app, -price[1]);
		Assert.Equal(100 - price[1], Gold(host));
		Assert.Equal(price[1], (int)Game.Call(game, "sint_get", app, app.scr_hensu, 1005));
		Game.Call(game, "hen_gold_add", app, -1000);
		Assert.Equal(0, Gold(host));
		Assert.Equal(100, (int)Game.Call(game, "sint_get", app, app.scr_hensu, 1005));
		Assert.True((int)Game.Call(game, "sint_cmp", app, app.scr_hensu, 308, price[3]) < 0);
	}
}
