/*
 * Shared enums for cards, moves, game modes and ad setup, plus two callback delegates. GameMode is
 * marked Serializable.
 */
using System;
	
public enum CardSuit
{
	Heart,
	Diamond,
	Club,
	Spade
};

public enum CardColor
{
	Black,
	Red
};

public enum CardPlaceType
{
	Tableau,
	Waste,
	Foundation,
	Stock
};

public enum CardActionType
{
	MoveCard,
	MoveAndReveal,
	UseStock,
	MagicMove,
	MagicMoveAndReveal
};

[Serializable]
public enum GameMode
{
	Winning,
	DailyChallenge,
	Random,
	Vegas,
	Quick
};

public enum ADNetworkType
{
	None,
	AudienceNetwork,
	Admob,
	/// <summary>
	/// These two members have fixed values 7 and 8, so 3 to 6 are unassigned and any int cast must
	/// use those numbers.
	/// </summary>
	Vungle = 7,
	UnityAds = 8

};

public enum ADKeyStyleType
{
	None,
	Interstitial,	
	FullNativePage,	
	CenterNativePage,	
	CardNativePage	
};

public delegate void ADBehaviorADDidClick();
public delegate void CardActionCallback();
