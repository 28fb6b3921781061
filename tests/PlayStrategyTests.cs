/*
 * Calls PlayStrategy.GetNextHintAction and GetMagicMoveAction directly on hand-built piles,
 * without running the game. xUnit builds a new instance for each test, so the seven tableau piles,
 * the stock, the waste and the four foundations start empty every time. Each test fills only the
 * piles it needs and checks the returned CardAction with Expect.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;
using static CardSuit;

[Collection("engine")]
public class PlayStrategyTests
{
	readonly List<Card>[] tableau = Enumerable.Range(0, 7).Select(_ => new List<Card>()).ToArray();
	readonly List<Card> stock = new List<Card>();
	readonly List<Card> waste = new List<Card>();
	readonly Stack<Card>[] foundations = Enumerable.Range(0, 4).Select(_ => new Stack<Card>()).ToArray();

	static Card Up(CardSuit s, int v) { return new Card(s, v, true); }
	static Card Down(CardSuit s, int v) { return new Card(s, v, false); }
	CardAction Hint() { return PlayStrategy.GetNextHintAction(tableau, stock, waste, foundations); }
	CardAction Magic() { return PlayStrategy.GetMagicMoveAction(tableau, stock, waste, foundations); }

	/// <summary>
	/// Places are checked as (type, row, col). In these tests a tableau card's row is its list
	/// index and its col is its pile. A target row equals the destination's current count, for
	/// example row 1 on a foundation that holds one card.
	/// </summary>
	static void Expect(CardAction a, CardPlaceType from, int fromRow, int fromCol, CardPlaceType to, int toRow, int toCol, CardActionType type)
	{
		Assert.NotNull(a);
		Assert.Equal((from, fromRow, fromCol), (a.origin, a.originIndex.row, a.originIndex.col));
		Assert.Equal((to, toRow, toCol), (a.target, a.targetIndex.row, a.targetIndex.col));
		Assert.Equal(type, a.type);
	}

	[Fact]
	public void HintSendsCardOverFaceDownCardToFoundationFirst()
	{
		tableau[2].AddRange(new[] { Down(Club, 9), Up(Heart, 1) });
		waste.Add(Up(Spade, 1));
		// The heart ace at index 1 of pile 2 covers a face-down club nine. Sending it home is
		// expected ahead of playing the waste ace of spades.
		Expect(Hint(), CardPlaceType.Tableau, 1, 2, CardPlaceType.Foundation, 0, 0, CardActionType.MoveAndReveal);
	}

	[Fact]
	public void HintMovesRunOrKingOffFaceDownCards()
	{
		tableau[0].Add(Up(Club, 7));
		tableau[1].AddRange(new[] { Down(Diamond, 2), Up(Heart, 6), Up(Spade, 5) });
		// The run of the heart six and spade five moves from index 1 onto the club seven. After
		// the piles are cleared, the king goes to empty pile 0 at row 0.
		Expect(Hint(), CardPlaceType.Tableau, 1, 1, CardPlaceType.Tableau, 1, 0, CardActionType.MoveAndReveal);

		tableau[0].Clear();
		tableau[1].Clear();
		tableau[3].AddRange(new[] { Down(Diamond, 2), Up(Heart, 13) });
		Expect(Hint(), CardPlaceType.Tableau, 1, 3, CardPlaceType.Tableau, 0, 0, CardActionType.MoveAndReveal);
	}

	[Fact]
	public void HintPlaysWasteTopToFoundationBeforeTableau()
	{
		tableau[0].Add(Up(Spade, 3));
		waste.AddRange(new[] { Up(Club, 8), Up(Diamond, 2) });
		foundations[0].Push(Up(Diamond, 1));
		Expect(Hint(), CardPlaceType.Waste, 1, 0, CardPlaceType.Foundation, 1, 0, CardActionType.MoveCard);

		foundations[0].Clear();
		Expect(Hint(), CardPlaceType.Waste, 1, 0, CardPlaceType.Tableau, 1, 0, CardActionType.MoveCard);
	}

	[Fact]
	public void HintFreesNextFoundationCardByMovingTheCardOnIt()
	{
		foundations[0].Push(Up(Heart, 1));
		foundations[0].Push(Up(Heart, 2));
		tableau[0].AddRange(new[] { Up(Heart, 3), Up(Spade, 2) });
		tableau[1].Add(Up(Diamond, 3));
		// Moving the spade two onto the diamond three frees the heart three for foundation 0,
		// which holds the ace and the two.
		Expect(Hint(), CardPlaceType.Tableau, 1, 0, CardPlaceType.Tableau, 1, 1, CardActionType.MoveCard);
	}

	[Fact]
	public void HintIsNullWhenNoLegalMoveLeavingTheStockToTheCaller()
	{
		tableau[0].AddRange(new[] { Down(Heart, 4), Up(Club, 6) });
		tableau[1].AddRange(new[] { Down(Heart, 5), Up(Spade, 5) });
		tableau[2].Add(Up(Heart, 13));
		waste.Add(Up(Heart, 2));
		stock.Add(Down(Spade, 1));
		// No table or waste move is legal here, and the hint stays null even though the stock
		// holds the ace of spades.
		Assert.Null(Hint());
	}

	[Fact]
	public void MagicTakesFaceDownCardForTheLowestFoundationSlot()
	{
		foundations[0].Push(Up(Diamond, 1));
		tableau[2].AddRange(new[] { Down(Diamond, 2), Up(Spade, 9) });
		tableau[4].AddRange(new[] { Down(Club, 1), Down(Heart, 8), Up(Spade, 10) });
		stock.Add(Down(Spade, 1));
		waste.Add(Up(Heart, 1));
		// The face-down club ace is expected for empty foundation 1 at row 0. It is chosen over
		// the face-down diamond two, the stock spade ace and the waste heart ace.
		Expect(Magic(), CardPlaceType.Tableau, 0, 4, CardPlaceType.Foundation, 0, 1, CardActionType.MagicMove);
	}

	[Fact]
	public void MagicFallsBackFromStockToWasteToTableauTopThenNothing()
	{
		stock.AddRange(new[] { Down(Heart, 5), Down(Spade, 1) });
		waste.Add(Up(Heart, 1));
		tableau[1].AddRange(new[] { Down(Club, 9), Up(Diamond, 1) });

		// The foundations are never updated between calls, so every target is foundation 0, row 0.
		// Once the diamond ace is gone no ace is left anywhere, and the result is null.
		Expect(Magic(), CardPlaceType.Stock, 1, 0, CardPlaceType.Foundation, 0, 0, CardActionType.MagicMove);
		stock.RemoveAt(1);
		Expect(Magic(), CardPlaceType.Waste, 0, 0, CardPlaceType.Foundation, 0, 0, CardActionType.MagicMove);
		waste.Clear();
		Expect(Magic(), CardPlaceType.Tableau, 1, 1, CardPlaceType.Foundation, 0, 0, CardActionType.MagicMoveAndReveal);
		tableau[1].RemoveAt(1);
		Assert.Null(Magic());
	}
}
