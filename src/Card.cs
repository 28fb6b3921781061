/*
 * Card holds a suit, a value from 1 to 13 and a revealed flag, and updates its scene object
 * through SendMessage. The static members build a 52-card list, either by shuffling or from deck
 * strings loaded from text resources.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class Card
{
	public CardSuit suit;
	public int value;
	public bool revealed;
	/// <summary>
	/// The scene object is not serialized with the card.
	/// </summary>
	[System.NonSerialized]
	public GameObject obj;

	public Card(CardSuit s, int v, bool r = false)
	{
		suit = s;
		value = v;
		revealed = r;
	}
	static List<Card> CreateCards ()
	{
		var result = new List<Card>(52);
		var suits = System.Enum.GetValues( typeof(CardSuit));
		foreach (CardSuit s in suits) {
			for (int i = 1; i <= 13; i++) {
				result.Add(new Card(s, i, false));
			}
		}
		return result;
	}
	
	/// <summary>
	/// Each resource file is split on newlines into one deck string per line.
	/// </summary>
	static string[] easyDecks = LoadDecks("easyd");
	static string[] hardDecks = LoadDecks("hardd");
	static string[] draw3Decks = LoadDecks("d3");
	public const string FIRST_DECK = "41K39493J48364313223K4913421Q1K14492116181T1T222J1Q251J224T372426313K28212Q3147374T443625352J3Q433718454";
	static int lastIndex = -1;
	public static List<Card> SovableCards(bool hardMode)
	{
		if (hardMode) {
			return RandomCards();		
		}
		string[] decks = null;
		if (GameOptions.options.draw3) {
			decks = draw3Decks;
		} else {
			decks = hardMode ? hardDecks: easyDecks;
		}
		int index = 0;
		// Avoids picking the previous deck again. Example: with 10 decks and lastIndex 3, the
		// range is 0–8, and results of 3 or more shift up one, so 3 is never chosen.
		int range = lastIndex < 0 ? decks.Length : decks.Length - 1;
		index = Random.Range(0, range);
		if (lastIndex >= 0 && index >= lastIndex) {
			index++;
		}
		lastIndex = index;
		string deck = decks[index];
		return GetCardsFromDeck(deck	);
	}

	public static List<Card> GetCardsFromDeck(string deck)
	{
		
		char[] r = deck.ToCharArray();
		List<Card> result = new List<Card>(52);
		// Each card takes two characters, value then suit. Pairs at offsets 0–54 give the first 28
		// cards in order, and pairs from 102 down to 56 give the other 24 in reverse.
		for (int i = 0; i + 1 < r.Length && i + 1 < 56; i += 2) {
			result.Add(CreateCard(r[i], r[i + 1]));
		}
		int start = 102;
		for (int i = start; i >= 56; i-=2) {
			result.Add(CreateCard(r[i], r[i + 1]));
		}
		return result;

	}

	public static List<Card> RandomCards()
	{
		
		var result = CreateCards();
		
		result.Shuffle();
		result.Shuffle();
		return result;
	}

	static Card CreateCard(char v, char s) {
		CardSuit suit = CardSuit.Spade;
		// An unknown suit character leaves Spade. Digit values come from v - '0'. Example: "Q3"
		// gives a Club with value 12.
		switch (s) {
			case '1':
				suit = CardSuit.Spade;
				break;
			case '2':
				suit = CardSuit.Diamond;
				break;
			case '3':
				suit = CardSuit.Club;
				break;
			case '4':
				suit = CardSuit.Heart;
				break;
		}
		int val = 0;
		if (v == 'T') {
			val = 10;
		} else if (v == 'J') {
			val = 11;
		} else if (v == 'Q') {
			val = 12;
		} else if (v == 'K') {
			val = 13;
		} else {
			val = v - '0';
		}
		return new Card(suit, val);
	}

	static string[] LoadDecks(string fileName)
	{
		var file = Resources.Load(fileName) as TextAsset;
		var lines = file.text.Split('\n');
		return lines;
	}

	public bool IsBlack()
	{
		return suit == CardSuit.Club || suit == CardSuit.Spade;
	}

	public void UpdateCardFace()
	{

		if (obj != null && revealed) {
			obj.SendMessage("SetCard", this);
		}
	}


	public void UpdateCardBack()
	{
		if (obj != null && !revealed) {
			obj.SendMessage("SetCard", this);
		}
	}

	public int GetSortingOrder ()
	{
		return obj.GetComponent<ChangeCardValue>().GetSortingOrder () ;
	}

	public void  SetSortingOrder (int order)
	{
		if (obj) {
			obj.SendMessage("SetSortingOrder", order);
		}
	}
	public void SetReveal(bool r)
	{
		if (revealed == r) {
			return;
		}
		revealed = r;
		if (obj) {
			obj.SendMessage("SetCard", this);
		}
		
	}

	public void FlipAndReveal()
	{
		// The message is sent before revealed changes, so the receiver sees the old state on the
		// card it is passed.
		obj.SendMessage("FlipAndReveal", this);
		revealed = true;
	}

	public void FlipAndUnreveal()
	{
		obj.SendMessage("FlipAndUnreveal", this);
		revealed = false;
	}
	public bool IsAce()
	{
		return value == 1;
	}

	public bool IsKing()
	{
		return value == 13;
	}
}
