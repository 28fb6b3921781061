/*
 * Keeps lifetime play statistics in one static GameRecord, loaded when the type initializes and
 * stored in gr.dat under persistentDataPath with BinaryFormatter. LoadRecord repairs inconsistent
 * counters after reading. SaveRecord overwrites the file from the static instance. Read and write
 * exceptions are discarded. A missing or unreadable file yields a new record with zero counters
 * and a null scoreRecordList.
 */
using UnityEngine;
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Collections.Generic;


[Serializable]
public class GameRecord
{
	/// <summary>
	/// Runs LoadRecord on the first use of the GameRecord type. LEVEL_PATH is a const, so it is
	/// available then.
	/// </summary>
	public static GameRecord record = GameRecord.LoadRecord();
	const string LEVEL_PATH = "/gr.dat" ;

	public int bestScore;
	public int bestTime;
	public int vegasBestTime;

	public int gamesWon;
	public int totalGames;

	public int gamesWonTrue;
	public int totalGamesTrue;

	public int magicConsumedCount;
	public int themeChangedCount;


	public List<ScoreRecord> scoreRecordList;

	public static GameRecord LoadRecord() {
		if (File.Exists(Application.persistentDataPath + LEVEL_PATH)) {
			BinaryFormatter bf = new BinaryFormatter ();

			FileStream file = null;
			GameRecord state = null;
			try {
				file = File.Open (Application.persistentDataPath + LEVEL_PATH, FileMode.Open);
				state = (GameRecord)bf.Deserialize (file);
			} catch (Exception ex) {

			} finally {
				if (file != null) {
					file.Close ();
				}
			}

			// Example: gamesWon 5 and totalGames 0 sets totalGames to 5, so wins never exceed
			// games played.
			if (state != null && state.gamesWon > 0 && state.totalGames == 0) {
				state.totalGames = state.gamesWon;
			}

			// If both "True" counters are zero, they are seeded from the repaired pair. In the
			// example above both become 5.
			if (state != null && state.gamesWonTrue == 0 && state.totalGamesTrue == 0) {
				state.gamesWonTrue = state.gamesWon;
				state.totalGamesTrue = state.totalGames;
			}

			// A failed deserialize leaves state null, which falls back to a new record.
			return (state != null) ? state : new GameRecord ();
		} else {
			return new GameRecord();
		}
	}

	public static void SaveRecord() {
		BinaryFormatter bf = new BinaryFormatter ();

		FileStream file = null;
		try {
			// File.Create truncates the existing file. The static record is written, not a
			// passed-in one.
			file = File.Create (Application.persistentDataPath + LEVEL_PATH);
			bf.Serialize (file, GameRecord.record);

		} catch (Exception ex) {

		} finally {
			if( file != null ) {
				file.Close();
			}
		}
	}

}


[Serializable]
public class ScoreRecord {
	public int score;
	public DateTime time;

	public ScoreRecord(int s, DateTime t) {
		score = s;
		time = t;
	}

}
