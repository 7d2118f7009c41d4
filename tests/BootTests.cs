using Xunit;

public class BootTests
{
	// The start: logo, then the title menu with its choices.
	[Fact]
	public void Start_reaches_the_title_menu()
	{
		Host host = Game.AtTitle();
		string text = host.ScreenText();
		Assert.Contains("New Game", text);
	}

	// A Game Center file cut short (the app killed while saving) is read as far as it goes, a
	// float rectangle is drawn as its four lines, a gradient in all its bands, and an empty fan
	// gauge (start = end angle) ends.
	[Fact]
	public void Short_game_center_file_and_float_rectangle()
	{
		string save = Game.NewSaveFolder();
		System.IO.Directory.CreateDirectory(save);
		System.IO.File.WriteAllBytes(System.IO.Path.Combine(save, "gc_save"), new byte[] { 1, 2, 3, 4, 5 });
		Host host = Game.AtTitle(save);
		Assert.Equal(new sbyte[] { 1, 2, 3, 4, 5, 0, 0, 0 }, Game.Get<sbyte[]>(host.game, "game_center_save"));

		int reqs = Game.Get<int>(host.game, "req_cnt");
		typeof(gameSystem).GetMethod("drawRect", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic, null, new[] { typeof(float), typeof(float), typeof(float), typeof(float) }, null).Invoke(host.game, new object[] { 10f, 20f, 30f, 40f });
		Assert.Equal(reqs + 4, Game.Get<int>(host.game, "req_cnt"));
		// a gradient 100 high in 10 steps is ten bands, down to the bottom edge
		Game.Call(host.game, "fillRectGradationY", host.game.gameLibWork, 0, 100, 50, 100, 16711680, 255, 10);
		Assert.Equal(reqs + 14, Game.Get<int>(host.game, "req_cnt"));
		Game.Call(host.game, "fillCirclePoly2", 40, 40, 320, 480, 0, 0xFF0000, 0x0000FF, 90f, 90f, 1);
		Assert.Equal(reqs + 14 + 21, Game.Get<int>(host.game, "req_cnt"));
	}
}
