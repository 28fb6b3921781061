/*
 * Holds a snapshot of an unfinished game, including card piles, undo actions, timer, score and
 * mode, stored in gs.dat with BinaryFormatter. LoadState returns null when the file is absent or
 * cannot be deserialized. SaveGameState(null) deletes the file, so a later LoadState returns null.
 * Any other state overwrites it, and serialization needs every referenced type to be serializable.
 * Write failures are discarded.
 */
using UnityEngine;
using System.Collections;
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Collections.Generic;

[Serializable]
public class GameState
{
	const string STATE_PATH = "/gs.dat";

	public List<Card> cards;

	public Stack<CardAction> actions;

	/// <summary>
	/// One list of cards per tableau pile, and foundationStacks likewise uses one stack per pile.
	/// </summary>
	public List<Card>[] tableauStacks;

	public List<Card> stockCards;
	public List<Card> wasteCards;

	public Stack<Card>[] foundationStacks;

	public float time;
	public int score;
	public int moves;

	public bool isVegasMode;
	public int reuseStockTimes;

	public int hintTimes;
	public GameMode gameMode;
	public ChallengeInfo challengeInfo;

	public static GameState LoadState() {
		FileStream file = null;
		try
		{
			if (File.Exists(Application.persistentDataPath + STATE_PATH)) {
				BinaryFormatter bf = new BinaryFormatter ();
				file = File.Open (Application.persistentDataPath + STATE_PATH, FileMode.Open);
				GameState state = (GameState)bf.Deserialize (file);
				file.Close ();
				return state;
			}
		} catch (Exception ex) {
			if (file != null) {
				file.Close ();
			}

			Debug.Log (ex.ToString ());
		}

		return null;
	}

	public static void SaveGameState(GameState state) {
		string statePath = Application.persistentDataPath + STATE_PATH;
		// Null means there is no game to resume, so the saved file is removed and delete errors
		// are ignored.
		if (state == null) {
			try {
				File.Delete (statePath);
			} catch {

			}

			return;
		}

		BinaryFormatter bf = new BinaryFormatter ();
		FileStream file = null;
		try
		{
			file = File.Create (statePath);
			bf.Serialize (file, state);

		} catch (Exception ex) {
			
		} finally {
			if (file != null) {
				file.Close ();
			}
		}

	}

}
