using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

/// <summary>Runs the start program as a player does: a new process over a data folder, commands on standard input.</summary>
class PlayerRun
{
	public readonly string DataDir = Path.Combine(Path.GetTempPath(), "player-" + Guid.NewGuid().ToString("N"));
	public readonly Dictionary<string, string> Settings = new Dictionary<string, string> { { "GAME_RANDOM_SEED", "7" } };
	public string Errors { get; private set; }

	public PlayerRun() { Directory.CreateDirectory(DataDir); }

	/// <summary>Runs the commands in a new start of the game and returns what it printed.</summary>
	public string Run(params string[] commands)
	{
		var info = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Player.dll"))
		{
			RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false
		};
		info.Environment["GAME_DATA_DIR"] = DataDir;
		foreach (var s in Settings) info.Environment[s.Key] = s.Value;
		using (Process p = Process.Start(info))
		{
			var error = p.StandardError.ReadToEndAsync();
			p.StandardInput.Write(string.Join("\n", commands) + "\n");
			p.StandardInput.Close();
			string output = p.StandardOutput.ReadToEnd();
			if (!p.WaitForExit(120000)) p.Kill();
			Errors = error.Result;
			return output;
		}
	}

	/// <summary>The screens printed by a run, one block each.</summary>
	public static List<string[]> Screens(string output)
	{
		return ("\n" + output).Split("\n--\n", StringSplitOptions.RemoveEmptyEntries)
			.Select(s => s.Split('\n', StringSplitOptions.RemoveEmptyEntries)).Where(s => s.Length > 0).ToList();
	}

	/// <summary>The cards of a screen: face name (or "back") and position.</summary>
	public static List<string> Cards(string[] screen) { return screen.Where(l => l.StartsWith("card ")).ToList(); }
}

/// <summary>What a printed screen shows.</summary>
static class ScreenText
{
	public const string Stock = "tap 996 1669";

	/// <summary>The face-up cards, in the order printed.</summary>
	public static List<string> Faces(string[] screen)
	{
		return screen.Where(l => l.StartsWith("card ") && !l.StartsWith("card back")).Select(l => l.Substring(5, l.IndexOf(" at ") - 5)).ToList();
	}

	public static int StockCount(string[] screen) { return screen.Count(l => l.StartsWith("card back at (4.56, 7.09)")); }

	/// <summary>The text of the first active Text whose path ends with the name.</summary>
	public static string Text(string[] screen, string name)
	{
		string line = screen.FirstOrDefault(l => l.StartsWith("text ") && l.Substring(5, l.IndexOf(": ") - 5).EndsWith(name));
		return line == null ? null : line.Substring(line.IndexOf(": ") + 2);
	}

	public static bool Panel(string[] screen, string name) { return screen.Any(l => l.StartsWith("panel ") && l.EndsWith(name)); }

	/// <summary>Where a card is, as "(x, y)".</summary>
	public static string Where(string[] screen, string card)
	{
		string line = screen.First(l => l.StartsWith("card " + card + " at "));
		return line.Substring(line.IndexOf(" at ") + 4, line.IndexOf(" order") - line.IndexOf(" at ") - 4);
	}
}

/// <summary>Saved games (gs.dat) written by the game's own GameState, for a start to restore.</summary>
static class SavedGames
{
	public static GameState Board(List<Card>[] tableau, Stack<Card>[] foundations, GameMode mode)
	{
		var cards = tableau.SelectMany(p => p).Concat(foundations.SelectMany(f => f)).ToList();
		return new GameState
		{
			cards = cards, actions = new Stack<CardAction>(), tableauStacks = tableau, stockCards = new List<Card>(),
			wasteCards = new List<Card>(), foundationStacks = foundations, gameMode = mode
		};
	}

	/// <summary>Every card home but the king of hearts, alone in the first column.</summary>
	public static GameState OneMoveFromWin(GameMode mode, ChallengeInfo challenge)
	{
		var foundations = new[] { CardSuit.Spade, CardSuit.Diamond, CardSuit.Club, CardSuit.Heart }.Select(suit =>
		{
			var stack = new Stack<Card>();
			for (int v = 1; v <= (suit == CardSuit.Heart ? 12 : 13); v++) stack.Push(new Card(suit, v, true));
			return stack;
		}).ToArray();
		var tableau = Enumerable.Range(0, 7).Select(i => new List<Card>()).ToArray();
		tableau[0].Add(new Card(CardSuit.Heart, 13, true));
		GameState state = Board(tableau, foundations, mode);
		state.challengeInfo = challenge;
		return state;
	}

	/// <summary>
	/// The four kings to twos face up in alternating runs, three aces home and the ace of spades on the
	/// waste: one tap from everything face up.
	/// </summary>
	public static GameState AllFaceUp(GameMode mode)
	{
		CardSuit[][] pairs = { new[] { CardSuit.Spade, CardSuit.Heart }, new[] { CardSuit.Heart, CardSuit.Spade },
			new[] { CardSuit.Club, CardSuit.Diamond }, new[] { CardSuit.Diamond, CardSuit.Club } };
		var tableau = Enumerable.Range(0, 7).Select(i => new List<Card>()).ToArray();
		for (int i = 0; i < 4; i++)
			for (int v = 13; v >= 2; v--) tableau[i].Add(new Card(pairs[i][(13 - v) % 2], v, true));
		var foundations = new[] { null, CardSuit.Diamond, CardSuit.Club, (CardSuit?)CardSuit.Heart }
			.Select(suit => suit == null ? new Stack<Card>() : new Stack<Card>(new[] { new Card(suit.Value, 1, true) })).ToArray();
		GameState state = Board(tableau, foundations, mode);
		state.wasteCards.Add(new Card(CardSuit.Spade, 1, true));
		state.cards.AddRange(state.wasteCards);
		return state;
	}

	/// <summary>
	/// Saves the state into a data folder through GameState.SaveGameState; callers sit in the "engine"
	/// collection, as it points the data folder setting away for a moment.
	/// </summary>
	public static void Save(string dataDir, GameState state)
	{
		string previous = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", dataDir);
		try { GameState.SaveGameState(state); }
		finally { Environment.SetEnvironmentVariable("GAME_DATA_DIR", previous); }
	}
}
