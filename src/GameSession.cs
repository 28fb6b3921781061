/*
 * Tracks per-session outcome counters in the static currentSession, persisted to ses.dat with
 * BinaryFormatter. LoadLastSession returns the stored session, or null when the file is absent or
 * reading throws, and only the throwing case is logged. It does not assign currentSession.
 * GameResult is a plain, non-serialized holder for one finished game's figures.
 */
using System;
using UnityEngine;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

[Serializable]
public class GameSession
{
	public int winCount;
	public int loseCount;
	public int giveupCount;
	public int triedCount;

	public int totalCount;

	public GameSession() {
	}

	public static GameSession LoadLastSession() {
		FileStream file = null;
		try
		{
			if (File.Exists (Application.persistentDataPath + SESSION_PATH)) {
				BinaryFormatter bf = new BinaryFormatter ();
				file = File.Open (Application.persistentDataPath + SESSION_PATH, FileMode.Open);
				GameSession session = (GameSession)bf.Deserialize (file);
				file.Close ();
				return session;
			}
		} catch (Exception ex) {
			// Closes the file here only when an exception occurs, because the success path closes
			// it before returning.
			if (file != null) {
				file.Close ();
			}

			Debug.Log (ex.ToString ());
		}

		return null;
	}

	public static void SaveCurrentSession() {
		string sessionPath = Application.persistentDataPath + SESSION_PATH;

		BinaryFormatter bf = new BinaryFormatter ();
		FileStream file = null;
		try
		{
			file = File.Create (sessionPath);
			// Always writes the static currentSession. A failed write is discarded.
			bf.Serialize (file, currentSession);

		}
		catch (Exception ex)
		{
		}
		finally
		{
			if (file != null) {
				file.Close ();
			}
		}
	}

	/// <summary>
	/// Classifies a restart by move count. For example, 30 moves adds only to giveupCount, 60 adds
	/// to both giveupCount and triedCount, and 10 or fewer adds to neither.
	/// </summary>
	public void RestartAtMoves(int moves) {
		if (moves > 10) {
			giveupCount ++;

			if (moves > 50) {
				triedCount ++;
			}
		}
	}

	private string ToDebugString() {
		return "win=" + winCount + ", giveup=" + giveupCount + ", tried=" + triedCount + ", lose=" + loseCount + ", total=" + totalCount;
	}

	/// <summary>
	/// Initialized with the type. SESSION_PATH is a const, so declaring it after this field causes
	/// no ordering issue.
	/// </summary>
	public static GameSession currentSession = new GameSession ();
	const string SESSION_PATH = "/ses.dat";
}

public class GameResult {
	public bool vegasMode;
	public int score;
	public float time;
	public int moves;
	public int timeBonus;

	public GameResult(int score, float time, int moves, int timeBonus, bool vegasMode) {
		this.score = score;
		this.time = time;
		this.moves = moves;
		this.timeBonus = timeBonus;
		this.vegasMode = vegasMode;
	}
}
