/*
 * Drives the game as a separate process through PlayerRun, giving each test one command script and
 * reading back the printed screens with the ScreenText helpers. Screen blocks come back in the
 * order the script's "screen" commands ran, so each index of s marks one point in the script.
 * Nothing here calls SavedGames.Save, which changes the process-wide data folder setting.
 */
using System.Linq;
using Xunit;
using static ScreenText;

/// <summary>The play menu, hint, escape and tutorial jobs, through the start program.</summary>
public class MenuTests
{
	/// <summary>
	/// Keeps each card line up to " order", that is the card and its position, so two deals match
	/// only when every card sits at the same place in the same printed order. Every card line must
	/// contain " order" or Substring throws.
	/// </summary>
	static string Deal(string[] screen) { return string.Join(",", PlayerRun.Cards(screen).Select(c => c.Substring(0, c.IndexOf(" order")))); }

	[Fact]
	public void PlayMenuDealsNewReplayRandomAndQuick()
	{
		var player = new PlayerRun();
		string menu = "click BottomBar/PlayButton", ad = "click NewGameFullADPanel/CloseButton";
		// Screens: s[0] is the start deal and s[1] the open menu; s[2] to s[5] follow New, Replay,
		// Random and Quick.
		var s = PlayerRun.Screens(player.Run("wait 3", "screen", menu, "wait 1", "screen",
			"click MenuDialog/NewButton", "wait 3", ad, "wait 1", "screen",
			menu, "wait 1", "click MenuDialog/ReplayButton", "wait 3", ad, "wait 1", "screen",
			menu, "wait 1", "click MenuDialog/RandomButton", "wait 3", ad, "wait 1", "screen",
			menu, "wait 1", "click MenuDialog/QuickButton", "wait 3", ad, "wait 1", "screen"));
		Assert.True(Panel(s[1], "PlayMenuPanel"));
		Assert.NotEqual(Deal(s[0]), Deal(s[2]));
		// The 24 stock cards are the 52 less the 28 dealt to the table (1 + 2 + ... + 7).
		Assert.Equal(24, StockCount(s[2]));
		Assert.Equal(Deal(s[2]), Deal(s[3]));
		Assert.NotEqual(Deal(s[3]), Deal(s[4]));
		Assert.Equal(24, StockCount(s[4]));
		Assert.Equal("QUICK", Text(s[5], "GameModeText"));
		Assert.Equal("(-4.56, 7.09)", Where(s[5], "A of spades"));
		Assert.DoesNotContain("[unity exception]", player.Errors);
	}

	[Fact]
	public void HintHighlightsAMove()
	{
		var player = new PlayerRun();
		var s = PlayerRun.Screens(player.Run("wait 3", "screen", "click BottomBar/HintButton", "wait 0.3", "screen"));
		Assert.DoesNotContain(s[0], l => l.StartsWith("highlight"));
		Assert.Contains(s[1], l => l.StartsWith("highlight"));
	}

	[Fact]
	public void EscapeClosesTheOpenDialogElseAsksToQuitAndQuitSaves()
	{
		var player = new PlayerRun();
		var s = PlayerRun.Screens(player.Run("wait 3", "click BottomBar/OptionsButton", "wait 1", "screen", "key escape", "wait 1", "screen",
			"key escape", "wait 1", "screen", "click AutoCompletePanel/Dialog/PositiveButton", "wait 3", "screen"));
		Assert.True(Panel(s[0], "OptionsPanel"));
		Assert.False(Panel(s[1], "OptionsPanel"));
		Assert.False(Panel(s[1], "AutoCompletePanel"));
		Assert.Equal("Quit Game", Text(s[2], "TitleText"));
		// Once the quit is confirmed the last "screen" command prints nothing, so only three
		// blocks come back.
		Assert.Equal(3, s.Count);
		Assert.True(System.IO.File.Exists(System.IO.Path.Combine(player.DataDir, "gs.dat")));
	}

	[Fact]
	public void FirstLaunchShowsTheHowToPlayTip()
	{
		var player = new PlayerRun();
		// The tutorial is for devices whose id ends in an odd digit.
		player.Settings["GAME_DEVICE_ID"] = "device-0003";
		// The tip's middle, then the stock behind the open panel, then Escape.
		var s = PlayerRun.Screens(player.Run("wait 3", "screen", "tap 250 310", "wait 1", "screen", Stock, "wait 1", "screen",
			"key escape", "wait 1", "screen"));
		Assert.NotNull(Text(s[0], "HowToPlayTip(Clone)/Text"));
		Assert.True(Panel(s[1], "HowToPlayPanel(Clone)"));
		Assert.True(Panel(s[1], "MaskPanel"));
		// Assert.Equal compares the two arrays line by line, so the stock tap behind the open
		// panel changed nothing that is printed.
		Assert.Equal(s[1], s[2]);
		Assert.False(Panel(s[3], "HowToPlayPanel(Clone)"));
		Assert.NotEqual("Quit Game", Text(s[3], "TitleText"));
		Assert.DoesNotContain("[unity exception]", player.Errors);
	}
}
