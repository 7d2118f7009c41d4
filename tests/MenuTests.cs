using Xunit;

public class MenuTests
{
	static int Hp(Host host, int c)
	{
		gameSystem.GameLib app = host.game.gameLibWork;
		return (int)Game.Call(host.game, "sint_get2", app, app.scr_hensu, 394 + c, 1115 + c);
	}

	static int Items(Host host, int item)
	{
		return (int)Game.Call(host.game, "item_get", host.game.gameLibWork, item);
	}

	// The main menu from the field: a Potion heals and is counted, refused at full HP; the
	// Antidote is refused on a member without poison; the formation swaps two members; a tactic
	// is set after a purchase; the quest, help, job (a change to Mage) and system screens show;
	// back closes the menu. With Bea a Mage, the sparring partner's battle is won by hand and on Auto,
	// and the field is out of battle again.
	[Fact]
	public void Menu_items_formation_tactics_and_screens()
	{
		Host host = Game.Start();
		gameSystem.GameLib app = null;
		Game.Play(host, "menu.txt", n => {
			app = host.game.gameLibWork;
			string text = host.ScreenText();
			switch (n) {
			case 0:
				Assert.Equal(40, Hp(host, 0));
				Assert.Equal(34, Hp(host, 1));
				Assert.Equal(2, Items(host, 1));
				break;
			case 1:
				Assert.Contains("Already at max!", text);
				Assert.Equal(2, Items(host, 1));
				break;
			case 2:
				Assert.Contains("Cannot use!", text);
				Assert.Equal(1, Items(host, 2));
				break;
			case 3:
				Assert.Equal(70, (int)Game.Call(host.game, "get_chr_sp", app, 0));
				break;
			case 4:
				Assert.Equal(1, app.scr_hensu[269]);
				Assert.Equal(0, app.scr_hensu[270]);
				break;
			case 5:
				Assert.Equal(20, (int)Game.Call(host.game, "sint_get", app, app.scr_hensu, 1005));
				Assert.Equal(1, app.scr_hensu[1013]);
				break;
			case 6:
				Assert.Contains("Bea's Journey", text);
				break;
			case 7:
				Assert.Contains("Tap a place to walk there.", text);
				break;
			case 8:
				Assert.Contains("Current job is the same.", text);
				break;
			case 9:
				Assert.Contains("Changed job to Mage!", text);
				Assert.Equal(1, app.scr_hensu[3394 + 1]);
				Assert.Equal(32, (int)Game.Call(host.game, "chr_para_get", app, 1, 8));
				break;
			case 12:
				Assert.Contains("Return to the title?", text);
				break;
			case 13:
				Assert.Equal(0, app.mnuFlg);
				Assert.Equal(13, host.Phase);
				break;
			case 14:
			case 15:
				Assert.Contains("Victory!", text);
				Assert.Equal(n == 15, app.btl_auto_flg);
				break;
			}
		});
		Assert.Equal(13, host.Phase);
		Assert.False(app.battle_flg);
	}

	// Damage floor: every member loses 15 % of max HP, at least 1, and never falls below 1.
	// SP: skill 64 costs its table value; spending it takes the member's SP down.
	[Fact]
	public void Damage_floor_and_sp_cost()
	{
		Host host = Game.Field();
		gameSystem game = host.game;
		gameSystem.GameLib app = game.gameLibWork;
		int max = (int)Game.Call(game, "chr_para_get", app, 0, 8);
		Game.Call(game, "party_dmg", app, -1, 15);
		Assert.Equal(max - max * 15 / 100, Hp(host, 0));
		Game.Call(game, "sint_set2", app, app.scr_hensu, 394, 1115, 1);
		Game.Call(game, "party_dmg", app, -1, 15);
		Assert.Equal(1, Hp(host, 0));

		short[][] skill = Game.Get<short[][]>(game, "skill_data_tbl");
		int cost = (int)Game.Call(game, "ace_shouhi_sp_get", app, 0, (int)skill[64][0], 64);
		int sp = (int)Game.Call(game, "get_chr_sp", app, 0);
		Assert.Equal(0, (int)Game.Call(game, "skill_use_chk", app, 0, 64, cost, 1));
		Assert.Equal(1, (int)Game.Call(game, "skill_use_chk", app, 0, 64, cost - 1, 1));
		Game.Call(game, "add_chr_sp", app, 0, -cost);
		Assert.Equal(sp - cost, (int)Game.Call(game, "get_chr_sp", app, 0));
	}

	// An item of effect 77 used from the menu raises Alan's max HP by 10 and his EN by 5, and
	// says so.
	[Fact]
	public void Max_hp_and_en_item()
	{
		Host host = Game.Field();
		gameSystem game = host.game;
		gameSystem.GameLib app = game.gameLibWork;
		Game.Get<int[][]>(game, "item_dat_tbl")[1][2] = 77;
		app.item_chk_cnt = 1;
		Game.Call(game, "item_chk", app, 1, 1);
		int hp = (int)Game.Call(game, "get_stat", app, 0, 0, 0);
		int en = (int)Game.Call(game, "get_stat", app, 0, 1, 0);
		int[,] taps = { { 59, 582 }, { 148, 365 }, { 157, 501 }, { 211, 522 }, { 185, 601 } };
		for (int k = 0; k < taps.GetLength(0); k++) { host.Tap(taps[k, 0], taps[k, 1]); host.Wait(10); }
		Assert.Contains("Max HP & EN increased by 10 & 5!", host.ScreenText());
		Assert.Equal(hp + 10, (int)Game.Call(game, "get_stat", app, 0, 0, 0));
		Assert.Equal(en + 5, (int)Game.Call(game, "get_stat", app, 0, 1, 0));
	}
}
