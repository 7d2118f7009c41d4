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
}
