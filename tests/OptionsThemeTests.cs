/*
 * Checks options, themes and statistics in one of two ways: through PlayerRun's separate process,
 * reading switch, text and panel lines from printed screens, or inside this process through
 * Player.Runner and the game's own singletons. Kept state is checked by a later run over the same
 * DataDir, and the give-up count by deserializing ses.dat with BinaryFormatter.
 */
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using Xunit;
using static ScreenText;

/// <summary>Options, themes and statistics from the table, through the start program.</summary>
[Collection("engine")]
public class OptionsThemeTests
{
	/// <summary>
	/// Returns the last space-separated word of the first switch line for that button, such as "on"
	/// or "off", or null when the screen prints no such switch.
	/// </summary>
	static string Switch(string[] screen, string button)
	{
		string line = screen.FirstOrDefault(l => l.StartsWith("switch ") && l.Contains("/" + button + ": "));
		return line == null ? null : line.Substring(line.LastIndexOf(' ') + 1);
	}

	[Fact]
	public void OptionSwitchesChangeWhatTheyNameAndAreKept()
	{
		var player = new PlayerRun();
		// Run joins its commands with newlines, so one string can carry several commands.
		string open = "click BottomBar/OptionsButton\nwait 1";
		// Eleven stock taps: switching the scoring then gives up a game of more than ten moves.
		string elevenMoves = string.Join("\n", Enumerable.Repeat(Stock + "\nwait 0.5", 11));
		// Screens: s[0] shows the defaults and s[1] follows five switches. s[2] is the new Vegas
		// game after a pause and resume. s[3] is the dialog raised by Draw3 under Vegas, and s[4]
		// follows its confirm.
		var s = PlayerRun.Screens(player.Run("wait 3", elevenMoves, open, "screen",
			"click OptionsPanel/SoundButton", "click OptionsPanel/MusicButton", "click OptionsPanel/AutoHintButton",
			"click OptionsPanel/ScoreAnimButton", "click OptionsPanel/Draw3Button", "wait 1", "screen",
			"click OptionsPanel/VegasButton", "wait 3", "click NewGameFullADPanel/CloseButton", "wait 1", "pause", "resume", "screen",
			open, "click OptionsPanel/Draw3Button", "wait 1", "screen", "click Dialog/PositiveButton", "wait 3", "screen"));
		var buttons = new[] { "Draw3Button", "VegasButton", "SoundButton", "MusicButton", "AutoHintButton", "ScoreAnimButton" };
		Assert.Equal(new[] { "off", "off", "on", "on", "off", "on" }, buttons.Select(b => Switch(s[0], b)));
		// The five clicked switches flip, and Vegas, not yet clicked, stays off.
		Assert.Equal(new[] { "on", "off", "off", "off", "on", "off" }, buttons.Select(b => Switch(s[1], b)));
		Assert.Equal("Vegas", Text(s[2], "GameModeText"));
		Assert.Equal("Moves: 0", Text(s[2], "MovesText"));
		// The Vegas switch started a new game, and the eleven-move game before it is stored in
		// ses.dat as one give-up.
		using (var saved = File.OpenRead(Path.Combine(player.DataDir, "ses.dat")))
			Assert.Equal(1, ((GameSession)new BinaryFormatter().Deserialize(saved)).giveupCount);
		Assert.Contains("Vegas", Text(s[3], "MessageText"));
		Assert.False(Panel(s[4], "OptionsPanel"));

		var later = PlayerRun.Screens(player.Run("wait 3", open, "screen"))[0];
		// Draw3 was switched twice, on and then off after the confirm, so it ends off. The other
		// switches keep their s[1] state, plus Vegas on.
		Assert.Equal(new[] { "off", "on", "off", "off", "on", "off" }, buttons.Select(b => Switch(later, b)));
		Assert.DoesNotContain("[unity exception]", player.Errors);
	}

	// Theme panel thumbnails: x = 207 + 167 * index; rows of card faces, backs and backgrounds.
	const string LockedFace3 = "tap 708 1320", Back2 = "tap 541 940", Background4 = "tap 875 560";

	[Fact]
	public void ChosenBackAndBackgroundApplyAtOnceAndAreKeptWhileTheLockedFaceShowsItsProgress()
	{
		var player = new PlayerRun();
		// By the theme panel formula, LockedFace3 taps x = 207 + 167 * 3 = 708, Back2 taps 541 and
		// Background4 taps 875. Face 3 is locked, so the face stays 0 while the back and
		// background change.
		var s = PlayerRun.Screens(player.Run("wait 3", "click BottomBar/ThemeButton", "wait 1", LockedFace3, "wait 1", "screen",
			"click UnLockProgressDialog/ConfirmButton", "wait 1", Back2, "wait 1", Background4, "wait 1", "screen",
			"click ThemeDialog/CloseButton", "wait 2"));
		Assert.True(Panel(s[0], "UnLockProgressDialog"));
		Assert.Equal("Win 1 games to unlock this theme.", Text(s[0], "UnLockProgressDialog/MessageText"));
		Assert.Contains("theme face 0 back 2 background 4", s[1]);
		Assert.All(PlayerRun.Cards(s[1]).Where(c => c.StartsWith("card back")), c => Assert.EndsWith("sprite cardback_2", c));

		var later = PlayerRun.Screens(player.Run("wait 3", "screen"))[0];
		Assert.Contains("theme face 0 back 2 background 4", later);
		Assert.DoesNotContain("[unity exception]", player.Errors);
	}

	[Fact]
	public void BackgroundFourSetsItsFishSwimming()
	{
		DataFolder.Fresh();
		var runner = new global::Player.Runner();
		runner.Start();
		runner.Wait(2);
		runner.Click("BottomBar/ThemeButton");
		runner.Wait(1);
		runner.Execute(Background4);
		runner.Wait(1);
		var fish = BackgroundEffects.bgEffects.fishList;
		Assert.NotEmpty(fish);
		Assert.All(fish, f => Assert.True(f.activeInHierarchy));
		// Positions are matched back by list index, so the fish list must keep its order through
		// the wait.
		Vector3[] before = fish.Select(f => f.transform.position).ToArray();
		// A tap on a fish still waiting to set off blows its bubbles and leaves it free to swim.
		Assert.True(BackgroundEffects.bgEffects.FishClick(fish.First(f => f != BackgroundEffects.bgEffects.giftFish).transform.position));
		// Each fish sets off after a random wait of up to 12 seconds.
		runner.Wait(13);
		Assert.Contains(fish, f => f.transform.position != before[fish.IndexOf(f)]);
		Assert.Equal(0, Engine.ExceptionCount);
	}

	[Fact]
	public void StatisticsShowTheRecordAndCloseToTheTable()
	{
		var player = new PlayerRun();
		player.Run("wait 1");
		SavedGames.Save(player.DataDir, SavedGames.AllFaceUp(GameMode.Winning));
		// s[0] is the result after the auto collect, s[1] the statistics opened from options, and
		// s[2] follows closing them.
		var s = PlayerRun.Screens(player.Run("wait 3", "tap 712 1669", "wait 2", "click AutoCollectButton", "wait 10", "screen",
			"click ResultPanel/NewDealButton", "wait 1", "click UnLockThemesDialog/LaterButton", "wait 1", "click MenuDialog/CloseButton", "wait 1",
			"click BottomBar/OptionsButton", "wait 1", "click OptionsPanel/StatisticsButton", "wait 2", "screen",
			"click StatisticsPanel/CloseButton", "wait 2", "screen"));
		string score = Text(s[0], "TotalScoreValue");
		Assert.Equal("1", Text(s[1], "GamesWonText"));
		Assert.Equal(score, Text(s[1], "BestScoreText"));
		Assert.Equal(score, Text(s[1], "TopScore1"));
		// A single win fills only the first top-score slot, so the second prints "--".
		Assert.Equal("--", Text(s[1], "TopScore2"));
		Assert.NotEqual("--", Text(s[1], "BestTimeText"));
		Assert.False(Panel(s[2], "StatisticsPanel"));
		Assert.True(Panel(s[2], "OptionsPanel"));
		Assert.DoesNotContain("[unity exception]", player.Errors);
	}
}
