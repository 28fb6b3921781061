using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;
using static CardSuit;
using static ScreenText;

/// <summary>With no move left, a hint opens the lose dialog.</summary>
[Collection("engine")]
public class LoseTests
{
	[Fact]
	public void HintWithNoMoveLeftOpensTheLoseDialog()
	{
		var player = new PlayerRun();
		player.Run("wait 1");
		// Kings and twos alone on the table, nothing in stock, waste or foundations: no card can move.
		var piles = new[] { (Spade, 13), (Heart, 13), (Club, 13), (Diamond, 13), (Spade, 2), (Heart, 2), (Club, 2) }
			.Select(c => new List<Card> { new Card(c.Item1, c.Item2, true) }).ToArray();
		GameState state = SavedGames.Board(piles, Enumerable.Range(0, 4).Select(i => new Stack<Card>()).ToArray(), GameMode.Vegas);
		state.isVegasMode = true;
		SavedGames.Save(player.DataDir, state);

		// Under Vegas scoring in draw one the waste is never dealt again.
		var s = PlayerRun.Screens(player.Run("wait 3", "click BottomBar/HintButton", "wait 2", "screen"))[0];
		Assert.True(Panel(s, "LoseDialogPanel"));
		Assert.NotNull(Text(s, "LoseDialogPanel/Dialog/MagicButton/MagicButtonText"));
		Assert.DoesNotContain("[unity exception]", player.Errors);
	}
}
