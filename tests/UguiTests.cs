using System.Linq;
using Xunit;

public class UguiTests
{
	// After a won battle: a growth-board point opens (EP spent, STR added), the monster book
	// shows the Bat's entry with its heading and the area's places, the status screen shows each
	// member's own skills, the equipment list what the Club raises, and the best for all equips it
	// (ATK rises); back leaves each screen and the menu.
	[Fact]
	public void Growth_board_book_status_and_equipment()
	{
		Host host = Game.Start();
		gameSystem game = host.game;
		int str = 0;
		Game.Play(host, "ugui.txt", n => {
			gameSystem.GameLib app = host.game.gameLibWork;
			string text = host.ScreenText();
			switch (n) {
			case 0:
				Assert.Equal(1, host.game.GetEnergy(app, 0));
				str = host.game.GetParam(app, 0)[7];
				break;
			case 1:
				Assert.True(uGUIMenu.ActiveFlag);
				Assert.Equal(0, host.game.GetEnergy(app, 0));
				Assert.Equal(str + 2, host.game.GetParam(app, 0)[7]);
				Assert.Contains("STR +2  open", text);
				break;
			case 2:
				Assert.Contains("HP 40", text);
				Assert.Contains("Area Field", text);
				Assert.Contains("Monsters", text);
				Assert.Contains("Map CityA, CityB", text);
				break;
			case 3:
				Assert.Contains("Bea", text);
				Assert.Contains("ATK " + host.game.GetParam(app, 0)[5], text);
				Assert.Contains("Lasixer Saber", text);
				Assert.Contains("Cuts one foe", text);
				break;
			case 4:
				Assert.DoesNotContain("Lasixer Saber", text);
				Assert.Contains("Passive  Lv 1", text);
				break;
			case 5:
				Assert.Contains("Club  x1  ATK 4  +VIT", text);
				break;
			case 6:
				Assert.Equal(100, app.scr_hensu[514]);
				Assert.Equal(0, (int)Game.Call(host.game, "item_get", app, 100));
				Assert.Contains("Weapon: Club", text);
				break;
			case 8:
				Assert.False(uGUIMenu.ActiveFlag);
				Assert.Equal(0, app.mnuFlg);
				Assert.Equal(13, host.Phase);
				break;
			}
		});
	}

	// Equipping moves the item from the bag to the slot and adds its attack; emptying the slot
	// gives it back. An item the slot can't hold is never listed. Carl's weapon column is found
	// in his job's row. On the equip screen, key 8 to the top icons, a tap on the shown
	// member's portrait and confirm open slot 3.
	[Fact]
	public void Equip_moves_the_item_and_its_attack()
	{
		Host host = Game.Field();
		gameSystem game = host.game;
		gameSystem.GameLib app = game.gameLibWork;
		short[] wep_str = Game.Get<short[]>(game, "wep_str_tbl");
		app.item_chk_cnt = 1;
		Game.Call(game, "item_chk", app, 100, 1);
		app.item_chk_cnt = 1;
		Game.Call(game, "item_chk", app, 1, 1);
		Assert.Equal(new short[] { 100 }, game.GetItemList(app, 0, 0).ToArray());
		int atk = game.GetParam(app, 0)[5];
		game.SetEquip(app, 0, 0, 100);
		Assert.Equal(100, app.scr_hensu[514]);
		Assert.Equal(0, (int)Game.Call(game, "item_get", app, 100));
		Assert.Equal(atk + wep_str[0], game.GetParam(app, 0)[5]);
		game.SetEquip(app, 0, 0, 9999);
		Assert.Equal(-1, app.scr_hensu[514]);
		Assert.Equal(1, (int)Game.Call(game, "item_get", app, 100));
		Assert.Equal(atk, game.GetParam(app, 0)[5]);
		Assert.Equal(0, (int)Game.Call(game, "get_wep_type_tbl_idx", app, 2, -1));

		Game.Call(game, "skill_soubi_chk", app, 0);
		app.selOptSta = 0;
		foreach (long key in new long[] { 8, 0x1000000, 1024 }) {
			app.joyTrg = key;
			Game.Call(game, "menu_skill_soubi_ctrl", app);
		}
		Assert.Equal(3, app.selEqu);
		Assert.Equal(1, app.selUse);
	}

	// The growth-board save block holds every board and reads back the same boards.
	[Fact]
	public void Growth_board_save_block_round_trip()
	{
		Host host = Game.Field();
		short[] block = GrowthBoardData.SaveBoardData();
		Assert.Equal(0xfad, block.Length);
		GrowthBoardData.LoadBoardData(block);
		Assert.Equal(block, GrowthBoardData.SaveBoardData());
		Assert.Equal(block[0], GrowthBoardData.BoardList.Count);
	}
}
