/*
 * Loads a saved game with every card face up, plays the one waste tap, then lets the collect
 * button finish the game. It checks the win boards of standard and Vegas play and where their
 * buttons lead. The collection attribute keeps these tests from running in parallel with other
 * tests of the "engine" collection.
 */
using System.IO;
using Xunit;
using static ScreenText;

/// <summary>Auto-complete, the win screen and its buttons, through the start program.</summary>
[Collection("engine")]
public class WinTests
{
	// The waste, where the ace of spades lies.
	const string Waste = "tap 712 1669";

	static PlayerRun OneTapFromAllFaceUp(GameMode mode)
	{
		var player = new PlayerRun();
		// The save is written between runs, so the next Run on this player starts from it.
		player.Run("wait 1");
		SavedGames.Save(player.DataDir, SavedGames.AllFaceUp(mode));
		return player;
	}

	[Fact]
	public void CollectButtonWinsAndDoneLeadsOnWithTheFirstWinUnlockingFaceThree()
	{
		var player = OneTapFromAllFaceUp(GameMode.Winning);
		// Waiting 30 seconds before collecting keeps the clock past the 30 seconds the time bonus
		// needs.
		string output = player.Run("wait 3", Waste, "wait 30", "click AutoCollectButton", "wait 10", "screen",
			"click ResultPanel/NewDealButton", "wait 1", "screen", "click UnLockThemesDialog/UseButton", "wait 2", "screen");
		var s = PlayerRun.Screens(output);
		Assert.DoesNotContain("error:", output);
		Assert.True(Panel(s[0], "GameOverPanel"));
		// Past 30 seconds a standard game earns 700000 / seconds on top of its points.
		string[] clock = Text(s[0], "TimeText").Substring("Time: ".Length).Split(':');
		int seconds = int.Parse(clock[0]) * 60 + int.Parse(clock[1]), points = int.Parse(Text(s[0], "PointsValue"));
		// The division is on integers: at 1:10, that is 70 seconds, the bonus is 700000 / 70 =
		// 10000.
		Assert.Equal((700000 / seconds).ToString(), Text(s[0], "TimeBonusValue"));
		Assert.Equal((points + 700000 / seconds).ToString(), Text(s[0], "TotalScoreValue"));
		// On the first win the high score is this game's total, and one game is counted as won.
		Assert.Equal(Text(s[0], "TotalScoreValue"), Text(s[0], "HighScoreValue"));
		Assert.Equal("1", Text(s[0], "GamesWonValue"));
		Assert.True(File.Exists(Path.Combine(player.DataDir, "gr.dat")));
		Assert.True(Panel(s[1], "UnLockThemesDialog"));
		Assert.Contains(s[2], l => l.StartsWith("theme face 3 "));
		Assert.True(Panel(s[2], "PlayMenuPanel"));
		Assert.DoesNotContain("[unity exception]", player.Errors);
	}

	[Fact]
	public void VegasWinShowsItsBoardAndRetryDealsAgain()
	{
		var player = OneTapFromAllFaceUp(GameMode.Vegas);
		var s = PlayerRun.Screens(player.Run("wait 3", Waste, "wait 2", "click AutoCollectButton", "wait 10", "screen",
			"click ResultPanel/RetryButton", "wait 3", "screen"));
		Assert.Equal(Text(s[0], "MovesText").Substring("Moves: ".Length), Text(s[0], "VegasMovesValue"));
		// Vegas pays 5 a card home against the 52 it cost.
		Assert.Equal("208", Text(s[0], "VegasScoreValue"));
		Assert.Equal(Text(s[0], "VegasTimeValue"), Text(s[0], "VegasBestTimeValue"));
		Assert.Null(Text(s[0], "PointsValue"));
		// Retry deals afresh: the board closes, moves go back to 0 and the stock holds 24 again.
		Assert.False(Panel(s[1], "GameOverPanel"));
		Assert.Equal("Moves: 0", Text(s[1], "MovesText"));
		Assert.Equal(24, StockCount(s[1]));
		Assert.DoesNotContain("[unity exception]", player.Errors);
	}
}
