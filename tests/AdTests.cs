/*
 * Ad tests drive the game in one of two ways. Some run a PlayerRun script of click, wait and
 * screen commands, whose output PlayerRun.Screens cuts into the screens that Text and Panel read.
 * Others work in this process through a Player.Runner after DataFolder.Fresh, calling objects such
 * as Magic.magic or the ad classes directly. Scripted runs gather the run's host and log lines in
 * player.Errors, which the tests search for exact lines, while direct runs check
 * Engine.ExceptionCount. The server URL comes from the class fixture.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;
using static CardSuit;
using static ScreenText;

/// <summary>Reward videos, native and interstitial ads and the host's calls, through the start program.</summary>
[Collection("engine")]
public class AdTests : IClassFixture<ServerFixture>
{
	readonly string serverUrl;
	public AdTests(ServerFixture fixture) { serverUrl = fixture.Server.Url; }

	/// <summary>
	/// Every scripted run gets the fixture's server URL in its settings, and fill: false also turns
	/// ad fill off.
	/// </summary>
	PlayerRun Player(bool fill = true)
	{
		var player = new PlayerRun();
		player.Settings["GAME_SERVER_URL"] = serverUrl;
		if (!fill) player.Settings["GAME_AD_FILL"] = "off";
		return player;
	}

	/// <summary>
	/// These are multi-line command blocks: Run takes any number of parts, and one part may hold
	/// several newline-separated commands.
	/// </summary>
	const string OpenMagicStore = "click BottomBar/OptionsButton\nwait 1\nclick OptionsPanel/GetMagicButton\nwait 3";
	const string Hint = "click BottomBar/HintButton\nwait 3";

	[Fact]
	public void MagicVideoRewardsOneMagicAndCountsDownTheVideosLeft()
	{
		var player = Player();
		var s = PlayerRun.Screens(player.Run("wait 3", OpenMagicStore, "screen", "click MagicStorePanel/AdButton", "wait 5", "screen",
			"click GetMagicPanel/OkButton", "wait 3", OpenMagicStore, "screen"));
		// The count is the text's last word, so "Videos left today: 5" gives 5, and after one
		// video the text must end in 4.
		int left = int.Parse(Text(s[0], "CanLookAdTimeText").Split(' ').Last());
		Assert.True(Panel(s[1], "GetMagicPanel"));
		Assert.Equal("3", Text(s[2], "MagicNumText"));
		Assert.Equal("Videos left today: " + (left - 1), Text(s[2], "CanLookAdTimeText"));
		Assert.Contains("[host] event audience fb-magic-video rewarded", player.Errors);
		Assert.DoesNotContain("[unity exception]", player.Errors);
	}

	[Fact]
	public void AHintVideoAskedForBeforeAnyLoadedLeavesTheMagicStoreVideoItsReward()
	{
		DataFolder.Fresh();
		// Reward video state is static: start with none loaded, as a new process does.
		IxriTra.RewardVideoAD.OnADFailedToLoad = null;
		IxriTra.RewardVideoAD.LoadVideoAD(null, null);
		var runner = new global::Player.Runner();
		runner.Start();
		// Points the POKER host at the fixture's server, since this run has no PlayerRun settings
		// to do it.
		UnityEngine.WWW.HostMap[HTTPClient.POKER] = serverUrl;
		runner.Wait(2);
		// The first video loads 15 s in: the hint store's request now finds none and plays nothing.
		Magic.magic.LookAtVideoFromHint();
		runner.Click("BottomBar/OptionsButton");
		runner.Wait(1);
		runner.Click("OptionsPanel/GetMagicButton");
		runner.Wait(3);
		runner.Click("MagicStorePanel/AdButton");
		runner.Wait(5);
		// The hint request made before any load must not use up the store's video, so the reward
		// panel still opens and magic reaches 3.
		Assert.NotNull(global::Player.Runner.Find("GetMagicPanel"));
		Assert.Equal(3, Magic.magic.magicNum);
	}

	[Fact]
	public void TheWinCacheLoadsANativeAdAndFetchesItsImages()
	{
		DataFolder.Fresh();
		var runner = new global::Player.Runner();
		runner.Start();
		// The new-game placement's first ad is a native one, whose images are fetched by a coroutine once it loads.
		IxriTra.CachableInterstitialAD.win.LoadAD(IxriTra.ADControl.NewGameADConfig(), new UnityEngine.GameObject("Impression"), null);
		runner.Wait(1);
		// After one second the cache must hold the ad, and the image coroutine must not have
		// thrown.
		Assert.True(IxriTra.CachableInterstitialAD.win.HasCachedAD());
		Assert.Equal(0, UnityEngine.Engine.ExceptionCount);
	}

	[Fact]
	public void AnInterstitialShownOnLoadShowsOnceAndALaterLoadWaitsToBeAsked()
	{
		DataFolder.Fresh();
		var runner = new global::Player.Runner();
		runner.Start();
		var ad = new IxriTra.InterstitialAD(2, "admob-game-win", 1);
		ad.LoadAD(null, null);
		// The show is asked for before loading finishes, so after three seconds the ad must have
		// been shown, closed and made invalid.
		ad.ShowOnLoaded();
		runner.Wait(3);
		// Shown and closed, it is gone; loaded again, it stays ready until shown.
		Assert.False(ad.IsValid());
		// A second, plain load without ShowOnLoaded must leave the ad valid, so the earlier show
		// request does not carry over.
		ad.LoadAD(null, null);
		runner.Wait(3);
		Assert.True(ad.IsValid());
	}

	[Fact]
	public void AfterFiveHintsTheHintStoreVideoGivesHintsBack()
	{
		var player = Player();
		// After five hints the sixth press opens the hint store in s[0]; its buy button plays a
		// video, and then a hint press gives a highlight instead of the store.
		var s = PlayerRun.Screens(player.Run("wait 3", Hint, Hint, Hint, Hint, Hint, "click BottomBar/HintButton", "wait 1", "screen",
			"click HintStorePanel(Clone)/Dialog/BuyButton", "wait 5", "click BottomBar/HintButton", "wait 0.3", "screen"));
		Assert.True(Panel(s[0], "HintStorePanel(Clone)"));
		Assert.False(Panel(s[1], "HintStorePanel(Clone)"));
		Assert.Contains(s[1], l => l.StartsWith("highlight"));
		Assert.DoesNotContain("[unity exception]", player.Errors);
	}

	[Fact]
	public void PlayMenuShowsItsNativeAdAndANewDealItsInterstitial()
	{
		var player = Player();
		var s = PlayerRun.Screens(player.Run("wait 3", "click BottomBar/PlayButton", "wait 1", "screen",
			"click MenuDialog/NewButton", "wait 3", "screen", "click NewGameFullADPanel/CloseButton", "wait 1", "screen"));
		// s[0] is the play menu, s[1] the new deal's full-screen ad and s[2] the board after
		// closing it; each ad's title names its placement.
		Assert.Equal("Ad fb-play-menu", Text(s[0], "MenuAD/Title"));
		Assert.True(Panel(s[1], "NewGameFullADPanel"));
		Assert.Equal("Ad fb-new-game-full", Text(s[1], "NewGameFullADPanel/Title"));
		Assert.False(Panel(s[2], "NewGameFullADPanel"));
		Assert.Contains("[host] impression fb-play-menu", player.Errors);
		Assert.Contains("bannerAD is loaded:Ad fb-banner", player.Errors);
		Assert.DoesNotContain("[unity exception]", player.Errors);
	}

	[Fact]
	public void RemoveAdsPurchaseStaysUnpaidAndShareReachesTheHost()
	{
		var player = Player();
		var s = PlayerRun.Screens(player.Run("wait 3", "click BottomBar/OptionsButton", "wait 1", "click OptionsPanel/ShareButton", "wait 1",
			"click RemoveAD/RemoveAdButton", "wait 1", "screen", "click RemoveAdPanel/Dialog/BuyButton", "wait 1", "screen"));
		Assert.True(Panel(s[0], "RemoveAdPanel"));
		Assert.False(Panel(s[1], "RemoveAdPanel"));
		Assert.Equal("Remove Ads", Text(s[1], "RemoveAdButton/Text"));
		// PlayerPrefs keep each value after its type letter: the hint limit is still on.
		Assert.Contains("hint_limit\ti1", File.ReadAllLines(Path.Combine(player.DataDir, "playerprefs.txt")));
		Assert.Contains("[host] shareApp", player.Errors);
	}

	[Fact]
	public void LaunchFromTheDailyPushOpensTheCalendar()
	{
		var player = Player();
		// The run launches as if opened from the daily push, so the calendar must be the first
		// screen shown.
		player.Settings["GAME_DAILY_PUSH"] = "1";
		var s = PlayerRun.Screens(player.Run("wait 3", "screen"));
		Assert.True(Panel(s[0], "DailyPanel"));
		Assert.Contains("[host] event push daily_challenge launch", player.Errors);
	}

	[Fact]
	public void WithNoFillEachPlacementFailsQuietlyAndTheGameGoesOn()
	{
		var player = Player(fill: false);
		// Screens: s[0] is the play menu, s[1] follows a new deal, s[2] a magic video request,
		// s[3] the sixth hint press and s[4] one stock tap.
		var s = PlayerRun.Screens(player.Run("wait 3", "click BottomBar/PlayButton", "wait 1", "screen", "click MenuDialog/NewButton", "wait 3", "screen",
			OpenMagicStore, "click MagicStorePanel/AdButton", "wait 1", "screen", "click MagicStorePanel/CloseButton", "wait 1",
			Hint, Hint, Hint, Hint, Hint, "click BottomBar/HintButton", "wait 0.5", "screen", Stock, "wait 1", "screen"));
		Assert.Null(Text(s[0], "MenuAD/Title"));
		Assert.False(Panel(s[1], "NewGameFullADPanel"));
		Assert.Equal("The video could not be loaded. Please try again later.", Text(s[2], "Title(Clone)/TitleText"));
		Assert.Equal("No more hints", Text(s[3], "Title(Clone)/TitleText"));
		Assert.Equal("Moves: 1", Text(s[4], "MovesText"));
		Assert.DoesNotContain("[unity exception]", player.Errors);
	}

	[Fact]
	public void APaidReplyClearsTheAdsAndTheHintLimit()
	{
		DataFolder.Fresh();
		var runner = new global::Player.Runner();
		runner.Start();
		runner.Wait(2);
		// Billing here is always unpaid; the test alone plays the host's reply for a purchase that went through.
		LevelController.level.SendMessage("OnBuyRemoveAdsResult", "1");
		// Six presses go one past the five after which the hint store would open, and none of them
		// may open it.
		for (int i = 0; i < 6; i++)
		{
			runner.Click("BottomBar/HintButton");
			runner.Wait(3);
		}
		Assert.Equal(0, UnityEngine.PlayerPrefs.GetInt("hint_limit"));
		Assert.Null(global::Player.Runner.Find("HintStorePanel(Clone)"));
		Assert.Equal(0, UnityEngine.Engine.ExceptionCount);
	}

	[Fact]
	public void StuckWithCardsLeftTheFlipBoxVideoShufflesTheHiddenCards()
	{
		var player = new PlayerRun();
		player.Run("wait 1");
		// Black tops over red hidden cards and a black nine in the stock: nothing can move.
		var tops = new[] { (Spade, 13), (Club, 13), (Spade, 12), (Club, 12), (Spade, 11), (Club, 11), (Spade, 10) };
		var hidden = new[] { (Heart, 1), (Diamond, 1), (Heart, 2), (Diamond, 2), (Heart, 3), (Diamond, 3), (Heart, 4) };
		// Each pile holds a hidden red low card under a black high card, and the true argument
		// reveals that top card.
		var piles = Enumerable.Range(0, 7).Select(i => new List<Card> { new Card(hidden[i].Item1, hidden[i].Item2), new Card(tops[i].Item1, tops[i].Item2, true) }).ToArray();
		GameState state = SavedGames.Board(piles, Enumerable.Range(0, 4).Select(i => new Stack<Card>()).ToArray(), GameMode.Winning);
		state.stockCards.Add(new Card(Spade, 9));
		// The stock card is also added to the full list of cards the state keeps.
		state.cards.AddRange(state.stockCards);
		SavedGames.Save(player.DataDir, state);

		// Undo after the shuffle finds nothing to take back: the reuse before it is gone with the old order.
		string output = player.Run("wait 3", Stock, "wait 1", Stock, "wait 1", "screen", "click AdBoxShuffle(Clone)", "wait 6", "screen",
			"click BottomBar/UndoButton", "wait 1", Stock, "wait 1", "screen");
		var s = PlayerRun.Screens(output);
		// s[0], taken after two stock taps, offers the flip-box shuffle, and s[1], taken after its
		// video, no longer shows the box.
		Assert.True(Panel(s[0], "AdBoxShuffle(Clone)/AdAnimBox"));
		Assert.False(Panel(s[1], "AdAnimBox"));
		Assert.Contains("[host] event audience fb-first-flip-reward rewarded", player.Errors);
		// The seeded shuffle brings a hidden card to the top of the stock in place of the nine.
		Assert.DoesNotContain("9 of spades", Faces(s[2]));
		Assert.Equal(8, Faces(s[2]).Count);
		Assert.DoesNotContain("[unity exception]", player.Errors);
	}
}
