/*
 * Drives the game program through scripted taps, drags, clicks and waits, then reads the printed
 * screens back as faces, stock counts, texts and positions. A second Run on the same PlayerRun
 * launches the program again over what the first run left, which is how restoring a game is
 * checked. The pixel spots fit only the first deal.
 */
using System.Linq;
using Xunit;
using static ScreenText;

/// <summary>The table jobs, through the start program as a player uses it.</summary>
public class TableTests
{
	/// <summary>
	/// Face-up cards of the first deal, in the order Faces reports them on a fresh deal.
	/// </summary>
	static readonly string[] FirstTops = { "4 of spades", "3 of spades", "2 of spades", "A of spades", "10 of diamonds", "Q of diamonds", "J of diamonds" };
	// Screen pixels of cards of the first deal: the ace of spades, the jack and ten of diamonds, the four of spades.
	const string AceOfSpades = "538 1334", JackOfDiamonds = "995 1232", TenOfDiamonds = "691 1300", FourOfSpades = "81 1436";

	[Fact]
	public void FirstLaunchDealsFirstDeckAndLaterLaunchRestores()
	{
		var player = new PlayerRun();
		// Screen 0 is taken before the stock tap, so the tap is the one move the next launch
		// should bring back.
		var screens = PlayerRun.Screens(player.Run("wait 3", "screen", Stock, "wait 1", "pause", "wait 1"));
		Assert.Equal(FirstTops, Faces(screens[0]));
		Assert.Equal(24, StockCount(screens[0]));
		Assert.Equal("Score: 0", Text(screens[0], "ScoreText"));
		Assert.Equal("Moves: 0", Text(screens[0], "MovesText"));
		Assert.Equal("Time: 0:00", Text(screens[0], "TimeText"));
		Assert.NotNull(Text(screens[0], "GameModeText"));

		var later = PlayerRun.Screens(player.Run("wait 3", "screen"))[0];
		// The restored table shows the same cards plus the 5 of hearts turned from the stock. Both
		// sides are sorted, so only which cards show matters, not their order.
		Assert.Equal(FirstTops.Concat(new[] { "5 of hearts" }).OrderBy(c => c), Faces(later).OrderBy(c => c));
		Assert.Equal(23, StockCount(later));
		Assert.Equal("Moves: 1", Text(later, "MovesText"));
		Assert.DoesNotContain("[unity exception]", player.Errors);
	}

	[Fact]
	public void StockTapsCardsToFoundationDragsAndWrongDropsReturn()
	{
		var player = new PlayerRun();
		var screens = PlayerRun.Screens(player.Run("wait 3", "screen", Stock, "wait 1", "screen",
			"tap " + AceOfSpades, "wait 1", "screen",
			"drag " + JackOfDiamonds + " 538 1330", "wait 1", "screen",
			"drag " + TenOfDiamonds + " " + FourOfSpades, "wait 1", "screen"));
		Assert.Equal(23, StockCount(screens[1]));
		Assert.Contains("5 of hearts", Faces(screens[1]));
		Assert.Equal("Moves: 1", Text(screens[1], "MovesText"));

		// Sending the ace home moves it off its spot and uncovers the queen of spades beneath it,
		// and that move raises the score.
		Assert.Contains("Q of spades", Faces(screens[2]));
		Assert.NotEqual(Where(screens[1], "A of spades"), Where(screens[2], "A of spades"));
		Assert.NotEqual("Score: 0", Text(screens[2], "ScoreText"));
		Assert.Equal("Moves: 2", Text(screens[2], "MovesText"));

		// The jack was dropped at 538 1330, just over where the ace lay and the queen now shows,
		// so it must share the queen's first Where field.
		string queen = Where(screens[3], "Q of spades"), jack = Where(screens[3], "J of diamonds");
		Assert.Equal(queen.Split(',')[0], jack.Split(',')[0]);
		Assert.Equal("Moves: 3", Text(screens[3], "MovesText"));

		// A ten on a four is no legal move, so the ten goes back to where it was and the count
		// stays at 3.
		Assert.Equal(Where(screens[3], "10 of diamonds"), Where(screens[4], "10 of diamonds"));
		Assert.Equal("Moves: 3", Text(screens[4], "MovesText"));
		Assert.DoesNotContain("[unity exception]", player.Errors);
	}

	[Fact]
	public void UndoTakesBackAMoveAndAStockTap()
	{
		var player = new PlayerRun();
		var screens = PlayerRun.Screens(player.Run("wait 3", "screen", Stock, "wait 1", "tap " + AceOfSpades, "wait 1",
			"click BottomBar/UndoButton", "wait 1", "screen", "click BottomBar/UndoButton", "wait 1", "screen"));
		// The first undo puts the ace back and hides the queen but keeps the stock tap. The second
		// undo brings back the first deal with 24 in the stock.
		Assert.Equal(Where(screens[0], "A of spades"), Where(screens[1], "A of spades"));
		Assert.DoesNotContain("Q of spades", Faces(screens[1]));
		Assert.Equal(23, StockCount(screens[1]));
		Assert.Equal(FirstTops, Faces(screens[2]));
		Assert.Equal(24, StockCount(screens[2]));
		Assert.DoesNotContain("[unity exception]", player.Errors);
	}
}
