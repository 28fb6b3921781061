/*
 * Exercises GameRecord, DailyRecord and GameOverScript inside this process. The constructor points
 * the data folder at a fresh one and reloads both static records from it, so every test starts
 * from empty files. WinScreen builds a GameOverScript with a new Text or GameObject for each of
 * its public fields of those types. Win sends SetResult to it and checks that the engine counted
 * no new exception.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[Collection("engine")]
public class RecordTests
{
	readonly string folder;

	public RecordTests()
	{
		folder = DataFolder.Fresh();
		GameRecord.record = GameRecord.LoadRecord();
		DailyRecord.instance = DailyRecord.Load();
	}

	/// <summary>The win screen with its boards and labels, as the scene holds it.</summary>
	static GameOverScript WinScreen()
	{
		var screen = new GameObject("GameOver").AddComponent<GameOverScript>();
		foreach (var field in typeof(GameOverScript).GetFields())
		{
			if (field.FieldType == typeof(Text))
				field.SetValue(screen, new GameObject(field.Name, typeof(Text)).GetComponent<Text>());
			else if (field.FieldType == typeof(GameObject))
				field.SetValue(screen, new GameObject(field.Name));
		}
		return screen;
	}

	static void Win(GameOverScript screen, int score, float time, int bonus, bool vegas)
	{
		int errors = Engine.ExceptionCount;
		screen.gameObject.SendMessage("SetResult", new GameResult(score, time, 100, bonus, vegas));
		Assert.Equal(errors, Engine.ExceptionCount);
	}

	[Fact]
	public void DailyResultsSurviveSaveAndReload()
	{
		DailyRecord daily = DailyRecord.instance;
		// The first date is solved twice, and the second record replaces the first, as the
		// asserted 1500, 240 and 70 show.
		daily.SetDateSolved("2024-03-05", new LocalDailyRecord { id = 5, deck = Card.FIRST_DECK, score = 900, time = 300, moves = 80 });
		daily.SetDateSolved("2024-03-06", new LocalDailyRecord { score = 0 });
		daily.SetDateSolved("2024-03-07", new LocalDailyRecord { score = 10 });
		daily.SetDateSolved("2024-03-05", new LocalDailyRecord { id = 5, deck = Card.FIRST_DECK, score = 1500, time = 240, moves = 70 });
		DailyRecord.Save();

		DailyRecord loaded = DailyRecord.Load();
		Assert.NotSame(daily, loaded);
		// Three dates give three crowns, yet the zero-score second date still reads as not solved.
		Assert.Equal(3, loaded.GetCrownCount());
		Assert.True(loaded.IsDateSolved(2024, 3, 5));
		Assert.False(loaded.IsDateSolved(new System.DateTime(2024, 3, 6)));
		Assert.False(loaded.IsDateSolved("2024-03-08"));
		LocalDailyRecord day = loaded.records["2024-03-05"];
		Assert.Equal((5L, Card.FIRST_DECK, 1500, 240, 70), (day.id, day.deck, day.score, day.time, day.moves));
	}

	[Fact]
	public void WinsKeepBestScoreLowestTimesAndVegasTimeApart()
	{
		GameOverScript screen = WinScreen();
		Win(screen, 500, 95.7f, 100, false);
		Win(screen, 300, 80f, 0, true);
		Assert.True(screen.vegasScoreBoard.activeSelf);
		Assert.False(screen.normalScoreBoard.activeSelf);
		// The 80 seconds print as 1:20.
		Assert.Equal("1:20", screen.vegasTimeValue.text);
		Win(screen, 650, 120f, 50, false);
		// The high score is the score plus the bonus: 650 + 50 = 700, which beats 500 + 100 = 600.
		Assert.Equal("700", screen.highScoreValue.text);
		Win(screen, 100, 130f, 0, true);

		GameRecord saved = GameRecord.LoadRecord();
		// The 80-second Vegas win also sets bestTime to 80, below the standard 95.7 and 120.
		Assert.Equal((700, 80, 80), (saved.bestScore, saved.bestTime, saved.vegasBestTime));
		Assert.Equal((4, 4, 4, 4), (saved.gamesWon, saved.totalGames, saved.gamesWonTrue, saved.totalGamesTrue));
		Assert.Equal(new[] { 700, 600, 300, 100 }, saved.scoreRecordList.Select(r => r.score));

		// A first vegas win sets the vegas time even when the standard best is lower.
		GameRecord.record = new GameRecord { bestTime = 50 };
		Win(screen, 10, 90f, 0, true);
		Assert.Equal((50, 90), (GameRecord.record.bestTime, GameRecord.record.vegasBestTime));
	}

	[Fact]
	public void ScoreListKeepsTheTenHighestBestFirst()
	{
		GameOverScript screen = WinScreen();
		int[] scores = { 40, 120, 10, 90, 300, 70, 5, 250, 60, 110, 20, 200 };
		foreach (int score in scores)
			Win(screen, score, 60f, 0, false);
		// Of the twelve scores, the ten kept run from 300 down to 20, so 10 and 5 drop off.
		var expected = scores.OrderByDescending(s => s).Take(10);
		Assert.Equal(expected, GameRecord.LoadRecord().scoreRecordList.Select(r => r.score));
	}

	[Fact]
	public void OldOrBrokenFilesLoad()
	{
		// A file from before the total and true counts were kept.
		GameRecord.record = new GameRecord { gamesWon = 4, bestScore = 900 };
		GameRecord.SaveRecord();
		GameRecord old = GameRecord.LoadRecord();
		// Only gamesWon was set, and loading fills totalGames, gamesWonTrue and totalGamesTrue
		// from it, giving 4 each.
		Assert.Equal((900, 4, 4, 4), (old.bestScore, old.totalGames, old.gamesWonTrue, old.totalGamesTrue));

		File.WriteAllText(Path.Combine(folder, "gr.dat"), "not a record");
		File.WriteAllText(Path.Combine(folder, "daily.dat"), "not a record");
		// Unreadable gr.dat and daily.dat files load as empty records rather than throwing.
		Assert.Equal(0, GameRecord.LoadRecord().bestScore);
		Assert.Equal(0, DailyRecord.Load().GetCrownCount());
	}
}
