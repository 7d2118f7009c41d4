using System.IO;
using UnityEngine;
using Xunit;

public class TitleTests
{
	// Options, the language and the message setting from the title are kept in the system save
	// and after a fresh start; the terms of use stand before New Game until accepted and their
	// button opens the terms page; the social page is confirmed first; the back key brings the
	// end dialog.
	[Fact]
	public void Title_options_terms_and_end_dialog()
	{
		string save = Game.NewSaveFolder();
		Host host = Game.AtTitle(save);
		host.Tap(478, 760);
		host.Tap(478, 760);
		Assert.Equal(19, host.Phase);
		host.Tap(411, 405);
		Assert.Equal(49, host.game.gameLibWork.sys_save[2]);
		host.Back();
		Assert.True(Game.RunUntil(host, () => host.Phase == 7, 300));
		Assert.Equal(49, File.ReadAllBytes(Binding.mem_path + "savedata0")[2]);
		host.Wait(30);
		host.Tap(304, 24);
		Assert.True(Game.RunUntil(host, () => host.ScreenText().Contains("Now: Off"), 100));
		host.Tap(320, 540);
		Assert.True(Game.RunUntil(host, () => host.Phase == 7, 300));

		// A second start keeps the first start's language and the message setting.
		host = Game.AtTitle(save);
		Assert.Equal(49, host.game.gameLibWork.sys_save[2]);
		Assert.Contains("New Game", host.ScreenText());
		host.Tap(304, 24);
		Assert.True(Game.RunUntil(host, () => host.ScreenText().Contains("Now: On"), 100));
		host.Tap(320, 540);
		Assert.True(Game.RunUntil(host, () => host.Phase == 7, 300));

		host.Tap(320, 581);
		Assert.True(Game.RunUntil(host, () => host.Phase == 113, 100));
		Assert.Contains("Accept", host.ScreenText());
		host.Wait(10);
		host.Tap(320, 555);
		Assert.StartsWith("http://eula.example/", Application.OpenedURLs[0]);
		host.Tap(320, 670);
		Assert.True(Game.RunUntil(host, () => host.Phase == 7, 300));
		Assert.Equal(0, host.game.gameLibWork.sys_save[199]);
		host.Tap(320, 581);
		Assert.True(Game.RunUntil(host, () => host.Phase == 113, 100));
		host.Wait(10);
		host.Tap(320, 750);
		Assert.True(Game.RunUntil(host, () => host.Phase == 57, 300));
		Assert.Equal(1, host.game.gameLibWork.sys_save[199]);
		host.Wait(30);
		host.Back();
		Assert.True(Game.RunUntil(host, () => host.Phase == 7, 300));

		// The social icon shows its confirm page first; the Go button opens the page.
		host.Wait(30);
		host.Tap(94, 27);
		Assert.True(Game.RunUntil(host, () => host.Phase == 101, 100));
		Assert.Single(Application.OpenedURLs);
		host.Tap(320, 810);
		Assert.Equal(2, Application.OpenedURLs.Count);
		Assert.True(Game.RunUntil(host, () => host.Phase == 7, 300));

		host.Wait(30);
		host.Back();
		host.Wait(10);
		Assert.Contains("Yes", host.ScreenText());
		host.Tap(320, 452);
		host.Wait(10);
		Assert.DoesNotContain("Yes", host.ScreenText());
		Assert.False(Application.QuitRequested);
		host.Back();
		host.Wait(10);
		host.Tap(320, 382);
		host.Tap(320, 382);
		Assert.True(Application.QuitRequested);
	}

	// Phase 5 brings each saved option value past its count back to the option's last value.
	[Fact]
	public void Saved_option_values_past_their_count_are_clamped()
	{
		string save = Game.NewSaveFolder();
		Host host = Game.AtTitle(save);
		byte[] sys = File.ReadAllBytes(Binding.mem_path + "savedata0");
		sys[2] = 120;
		sys[6] = 9;
		sys[28] = 7;
		File.WriteAllBytes(Binding.mem_path + "savedata0", sys);

		host = Game.AtTitle(save);
		sbyte[] sys_save = host.game.gameLibWork.sys_save;
		Assert.Equal(100, sys_save[2]);
		Assert.Equal(2, sys_save[6]);
		Assert.Equal(4, sys_save[28]);
	}

	// The pad cursor on the title's grid: moving right from the last column of a full row of ten
	// wraps to column 0, and a confirm press and release on an empty cell (a grid that shrank under
	// the cursor) press nothing.
	[Fact]
	public void Pad_cursor_wraps_a_full_row_and_presses_no_empty_cell()
	{
		Host host = Game.AtTitle();
		System.Action<string, int> set = (name, v) => typeof(gameSystem).GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(host.game, v);
		int[][] tbl = Game.Get<int[][]>(host.game, "check_key_dim_tbl");
		for (int x = 0; x < 10; x++) {
			tbl[x][0] = 10;
		}
		set("check_dim_key_csr_x", 9);
		Game.Call(host.game, "dim_key_csr_move", 1, 0);
		Assert.Equal(0, Game.Get<int>(host.game, "check_dim_key_csr_x"));

		// The next frame builds the title's row again: four buttons, then empty cells.
		set("check_dim_key_csr_x", 5);
		set("sys_menu_csr_select", 1);
		host.Frame();
		set("sys_menu_csr_select", -1);
		host.Frame();
		Assert.Equal(7, host.Phase);
	}
}
