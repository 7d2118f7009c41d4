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
	}
}
