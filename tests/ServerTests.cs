/*
 * Tests the screens that talk to the game server against GameServer, which ServerFixture starts
 * once per class through IClassFixture and stops on Dispose. Most tests run the game as a separate
 * process whose GAME_SERVER_URL points at server.Url, or at a closed port for the away case. Two
 * tests run the game in this process with Player.Runner. Deck calls server.Handle directly, so the
 * expected deals come from the same server the game reads.
 */
using System;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Server;
using Xunit;
using static ScreenText;

/// <summary>The game server stand-in on a free loopback port, for the screens that talk to it.</summary>
public class ServerFixture : IDisposable
{
	public readonly GameServer Server = GameServer.Start();
	public void Dispose() { Server.Stop(); }
}

/// <summary>Daily challenge, theme store, magic store sign-in and campaign backgrounds, through the start program.</summary>
[Collection("engine")]
public class ServerTests : IClassFixture<ServerFixture>
{
	readonly GameServer server;
	public ServerTests(ServerFixture fixture) { server = fixture.Server; }

	PlayerRun Player(bool serverUp = true)
	{
		var player = new PlayerRun();
		// A closed port stands for a server that is away.
		player.Settings["GAME_SERVER_URL"] = serverUp ? server.Url : "http://127.0.0.1:9";
		return player;
	}

	/// <summary>The tap on day 1 of a month in the daily calendar (seven columns 133 px apart, rows 98 px).</summary>
	static string TapFirstDay(DateTime month)
	{
		// cell is the weekday of day 1, with Sunday as 0. x moves 133 px per column from 540 at
		// cell 3, and cell / 7 is always 0 here, so y stays 1350. A month starting on a Monday
		// gives "tap 274 1350".
		int cell = (int)new DateTime(month.Year, month.Month, 1).DayOfWeek;
		return "tap " + (540 + (cell % 7 - 3) * 133) + " " + (1350 - cell / 7 * 98);
	}

	string Deck(DateTime day)
	{
		// The date is formatted as yyyy-MMM-dd in the invariant culture, so the month is an
		// English abbreviation whatever the phone's language. The status and type that come back
		// are not checked.
		string date = day.ToString("yyyy-MMM-dd", CultureInfo.InvariantCulture);
		int status; string type;
		string reply = Encoding.UTF8.GetString(server.Handle("GET", "/play/challenge?date=" + date, out status, out type));
		return UnityEngine.JsonUtility.FromJson<ChallengeModel>(reply).data.deck;
	}

	[Fact]
	public void DailyChallengePlaysTheChosenDaysDealOnAFrenchPhone()
	{
		DateTime earlier = DateTime.Now.AddMonths(-1), first = new DateTime(earlier.Year, earlier.Month, 1);
		// Three days in a row: three deals, not one with its suits swapped.
		Assert.Equal(3, Enumerable.Range(0, 3).Select(d => new string(Deck(first.AddDays(d)).Where((c, i) => i % 2 == 0).ToArray())).Distinct().Count());
		var deal = Card.GetCardsFromDeck(Deck(first));
		// The cards at these deal positions are expected to be the face-up cards, in printed
		// order.
		var tops = new[] { 0, 7, 13, 18, 22, 25, 27 }.Select(i => global::Player.Runner.Name(deal[i]));

		var player = Player();
		player.Settings["LANG"] = "fr_FR.UTF-8";
		// s[0] is the calendar for this month, and s[1] is the table after playing day 1 of the
		// previous month.
		var s = PlayerRun.Screens(player.Run("wait 3", "click BottomBar/PlayButton", "wait 1", "click MenuDialog/DailyButton", "wait 3", "screen",
			"click DailyPanel/PrevButton", "wait 1", TapFirstDay(earlier), "wait 1", "click DailyPanel/PlayButton", "wait 3", "screen"));
		Assert.True(Panel(s[0], "DailyPanel"));
		Assert.Equal(DateTime.Now.ToString("MMMM", new CultureInfo("fr-FR")), Text(s[0], "MonthText"));
		Assert.Equal("Défi du jour", Text(s[1], "GameModeText"));
		Assert.Equal(tops, Faces(s[1]));
		Assert.False(Panel(s[1], "DailyPanel"));
		Assert.DoesNotContain("[unity exception]", player.Errors);
	}

	[Fact]
	public void AWonChallengeRecordsItsCrownAndTwoMagicAndReopensTheCalendarSolved()
	{
		var player = Player();
		player.Run("wait 1");
		DateTime day = DateTime.Now.Date.AddDays(-1);
		// Yesterday's challenge is saved one move from the win, so the run needs only the winning
		// tap.
		SavedGames.Save(player.DataDir, SavedGames.OneMoveFromWin(GameMode.DailyChallenge,
			new ChallengeInfo { dateTime = day, id = 1, deck = Card.FIRST_DECK }));

		// The king of hearts, alone on the table, goes home and wins; the first win also unlocks a card face.
		var s = PlayerRun.Screens(player.Run("wait 3", "tap 81 1436", "wait 8", "screen",
			"click ResultPanel/NewDealButton", "wait 1", "click UnLockThemesDialog/LaterButton", "wait 4", "screen"));
		Assert.True(Panel(s[0], "GameOverPanel"));
		Assert.True(Panel(s[1], "DailyPanel"));
		Assert.Equal("Total win: 1", Text(s[1], "TotalCrownText"));
		Assert.Equal("Solved", Text(s[1], "SolveText"));
		Assert.Equal("4", Text(s[1], "MagicNumText"));
		Assert.DoesNotContain("[unity exception]", player.Errors);
	}

	[Fact]
	public void StoreDownloadsAppliesAndKeepsATheme()
	{
		var player = Player();
		// The store item is named by its thumbnail URL on the server, and it is clicked twice with
		// a wait between.
		string item = "click ThemeGrid/" + server.Url + "/files/themes/ocean/thumbnail.png";
		var s = PlayerRun.Screens(player.Run("wait 3", "click BottomBar/ThemeButton", "wait 1", "click ThemeDialog/StoreButton", "wait 3", "screen",
			item, "wait 3", item, "wait 3", "screen"));
		Assert.True(Panel(s[0], "StorePanel"));
		Assert.Contains("theme face ocean_face back ocean_back background ocean_bg", s[1]);
		Assert.False(Panel(s[1], "StorePanel"));
		Assert.True(File.Exists(Path.Combine(player.DataDir, "themes", "ocean", "data.json")));

		var later = PlayerRun.Screens(player.Run("wait 3", "screen"))[0];
		Assert.Contains("theme face ocean_face back ocean_back background ocean_bg", later);
		Assert.DoesNotContain("[unity exception]", player.Errors);
	}

	[Fact]
	public void AThemeZipWithoutFolderEntriesUnpacksIntoItsFolders()
	{
		DataFolder.Fresh();
		var runner = new global::Player.Runner();
		runner.Start();
		runner.Wait(2);
		runner.Click("BottomBar/ThemeButton");
		runner.Wait(1);
		runner.Click("ThemeDialog/StoreButton");
		runner.Wait(3);
		var zip = new MemoryStream();
		// leaveOpen keeps the MemoryStream usable after the archive's dispose writes the zip
		// directory. The archive holds one file entry and no entry for its folder.
		using (var archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
		using (Stream entry = archive.CreateEntry("images/background.png").Open())
			entry.Write(new byte[] { 1, 2, 3 });
		Assert.True(Store.store.SaveZip("nested", string.Empty, zip.ToArray(), string.Empty));
		Assert.Equal(3, new FileInfo(Path.Combine(GetImage.getimage.imagePath, "nested", "images", "background.png")).Length);
	}

	[Fact]
	public void MagicStoreSignInGivesOneMagicOnceADay()
	{
		var player = Player();
		string open = "click BottomBar/OptionsButton\nwait 1\nclick OptionsPanel/GetMagicButton\nwait 2";
		var s = PlayerRun.Screens(player.Run("wait 3", open, "screen", "click MagicStorePanel/GetButton", "wait 3", "screen"));
		Assert.Equal("Get Magic", Text(s[0], "MagicStorePanel/GetButton/Text"));
		// The one magic from the sign-in brings the count to 3, and the Get button's text is gone.
		Assert.Equal("3", Text(s[1], "MagicNumText"));
		Assert.Null(Text(s[1], "MagicStorePanel/GetButton/Text"));

		// A second start on the same day still shows no Get button text, and the count stays at 3.
		var later = PlayerRun.Screens(player.Run("wait 3", open, "screen"))[0];
		Assert.Null(Text(later, "MagicStorePanel/GetButton/Text"));
		Assert.Equal("3", Text(later, "MagicNumText"));
	}

	[Fact]
	public void CampaignFlagDownloadsItsBackgroundsAndAnUnknownFlagNone()
	{
		var player = Player();
		player.Settings["GAME_CAMPAIGN"] = "winter-(girl)";
		player.Run("wait 3");
		Assert.True(File.Exists(Path.Combine(player.DataDir, "flag", "girl")));
		Assert.True(File.Exists(Path.Combine(player.DataDir, "flag", "girl_1")));

		var unknown = Player();
		unknown.Settings["GAME_CAMPAIGN"] = "winter-(nosuchflag)";
		unknown.Run("wait 3");
		// Directory.GetFiles throws if the folder is missing, so this also requires the flag
		// folder to exist.
		Assert.Empty(Directory.GetFiles(Path.Combine(unknown.DataDir, "flag")));
		Assert.DoesNotContain("[unity exception]", player.Errors + unknown.Errors);
	}

	[Fact]
	public void WithTheServerAwayDailyAndStoreShowTheNetworkErrorAndCloseCleanly()
	{
		var player = Player(serverUp: false);
		var s = PlayerRun.Screens(player.Run("wait 3", "click BottomBar/PlayButton", "wait 1", "click MenuDialog/DailyButton", "wait 3", "screen",
			"click Canvas/NetErrorDlg/CloseButton", "wait 2",
			"click BottomBar/ThemeButton", "wait 1", "click ThemeDialog/StoreButton", "wait 3", "screen",
			"click Store/NetErrorDlg/CloseButton", "wait 1", "click StorePanel/CloseButton", "wait 2", Stock, "wait 1", "screen"));
		Assert.True(Panel(s[0], "Canvas/NetErrorDlg"));
		Assert.True(Panel(s[1], "Store/NetErrorDlg"));
		Assert.False(Panel(s[2], "NetErrorDlg"));
		Assert.False(Panel(s[2], "StorePanel"));
		// After both error dialogs close, the stock tap counts as one move, so the table takes
		// input again.
		Assert.Equal("Moves: 1", Text(s[2], "MovesText"));
		Assert.DoesNotContain("[unity exception]", player.Errors);
	}
}
