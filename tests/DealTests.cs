/*
 * Deal tests read decks through Card.GetCardsFromDeck and check the shipped deck files, the
 * winnable-deal picker and the quick-mode layout. The layout is checked against the plain dealing
 * order: seven rows across the piles, each row starting one pile further right, then the stock.
 * AssertFullDeck is the shared check that a list forms exactly one deck.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static CardSuit;

[Collection("engine")]
public class DealTests
{
	public DealTests() { DataFolder.Fresh(); }

	static (CardSuit, int) Key(Card c) { return (c.suit, c.value); }
	static string Text(List<Card> cards) { return string.Join(",", cards.Select(Key)); }
	/// <summary>
	/// Each deck file holds one deck per line.
	/// </summary>
	static string[] Decks(string file) { return ((TextAsset)Resources.Load(file)).text.Split('\n'); }

	static void AssertFullDeck(IEnumerable<Card> cards)
	{
		var keys = cards.Select(Key).ToList();
		Assert.Equal(52, keys.Count);
		// Distinct keys rule out any card being dealt twice.
		Assert.Equal(52, keys.Distinct().Count());
		Assert.All(keys, k => Assert.InRange(k.Item2, 1, 13));
	}

	[Fact]
	public void FirstDeckDealsKnownTopsAndStockReadBackwards()
	{
		List<Card> cards = Card.GetCardsFromDeck(Card.FIRST_DECK);
		AssertFullDeck(cards);
		// Positions of the face-up card of piles 1..7 in the dealing order.
		int[] tops = { 0, 7, 13, 18, 22, 25, 27 };
		var expected = new[] { (Spade, 4), (Spade, 3), (Spade, 2), (Spade, 1), (Diamond, 10), (Diamond, 12), (Diamond, 11) };
		Assert.Equal(expected, tops.Select(i => Key(cards[i])));
		// The stock starts from the deck's last pair and ends with the 29th pair.
		Assert.Equal((Heart, 5), Key(cards[28]));
		Assert.Equal((Heart, 8), Key(cards[29]));
		Assert.Equal((Heart, 2), Key(cards[51]));
	}

	[Fact]
	public void EveryShippedDeckIsAFullDeck()
	{
		foreach (string file in new[] { "easyd", "hardd", "d3" })
			foreach (string deck in Decks(file))
				AssertFullDeck(Card.GetCardsFromDeck(deck));
	}

	[Fact]
	public void WinnableDealsComeFromEasyDecksNeverSameTwiceInARow()
	{
		GameOptions.options.draw3 = false;
		var easy = Decks("easyd").Select(d => Text(Card.GetCardsFromDeck(d))).ToHashSet();
		string last = null;
		for (int i = 0; i < 60; i++)
		{
			string deal = Text(Card.SovableCards(false));
			Assert.Contains(deal, easy);
			Assert.NotEqual(last, deal);
			last = deal;
		}
	}

	[Fact]
	public void QuickDealStartsFoundationsAndDealsTheRestFaceDown()
	{
		List<Card> cards = Card.GetCardsFromDeck(Card.FIRST_DECK);
		GameState state = GameModeStrategy.GenerateQuickModeGameState(cards);

		var suits = new[] { Spade, Diamond, Club, Heart };
		// Foundation f holds the ace up to highest[f], so the spade foundation has three cards.
		int[] highest = { 3, 4, 5, 6 };
		for (int f = 0; f < 4; f++)
		{
			// Enumerating a stack starts at its top.
			var expected = Enumerable.Range(1, highest[f]).Reverse().Select(v => (suits[f], v));
			Assert.Equal(expected, state.foundationStacks[f].Select(Key));
			Assert.All(state.foundationStacks[f], c => Assert.True(c.revealed));
		}

		var foundationCards = state.foundationStacks.SelectMany(s => s).ToHashSet();
		AssertFullDeck(state.tableauStacks.SelectMany(p => p).Concat(state.stockCards).Concat(foundationCards));
		Assert.Empty(state.wasteCards);

		for (int pile = 0; pile < 7; pile++)
		{
			// Card dealt to this pile in row r sits at 7+6+...(r rows) + (pile - r).
			var dealt = Enumerable.Range(0, pile + 1).Select(r => cards[r * 7 - r * (r - 1) / 2 + pile - r]);
			List<Card> cardsInPile = state.tableauStacks[pile];
			// Cards moved to the foundations drop out of their piles, and the rest keep the
			// dealing order.
			Assert.Equal(dealt.Where(c => !foundationCards.Contains(c)), cardsInPile);
			if (cardsInPile.Count > 0)
				Assert.True(cardsInPile[cardsInPile.Count - 1].revealed);
			Assert.All(cardsInPile.Take(cardsInPile.Count - 1), c => Assert.False(c.revealed));
		}
		Assert.Equal(cards.Skip(28).Where(c => !foundationCards.Contains(c)), state.stockCards);
		Assert.All(state.stockCards, c => Assert.False(c.revealed));
	}
}
