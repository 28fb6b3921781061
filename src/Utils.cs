/*
 * Declares the callback delegate types shared across the game, including those HTTPClient's
 * request methods accept. Also declares ThemeConfigNode, a value type pairing an id with a
 * resource path for the card face, card back and background.
 */
using System.Collections.Generic;
using UnityEngine;

public delegate void WWWCallback(WWW www);
public delegate void DialogAction();
public delegate void ThemeConfigLoadCallback(List<ThemeConfigNode> themeConfigs);
public struct ThemeConfigNode
{
	public string cardFaceId;
	public string cardFacePath;
	public string cardBackId;
	public string cardBackPath;
	public string backgroundId;
	public string backgroundPath;
}
public delegate void ThemeResourceLoadedCallback();
public delegate void DateSelectionCallback(int selectedDay);
public delegate void TimestampCallback (TimeModel model);
public delegate void ChallengeCallback (ChallengeModel model);
public delegate void AnimCallback();
public delegate void GetThemeCallback(ThemeModel model);
public delegate void FlagCallback(FlagModel model);

public static class ListExtensions
{
	/// <summary>
	/// Shuffles the list in place (Fisher-Yates) with Unity's Random.
	/// </summary>
	public static void Shuffle<T>(this IList<T> list)
	{
		for (int i = list.Count - 1; i > 0; i--) {
			int j = Random.Range(0, i + 1);
			T tmp = list[i];
			list[i] = list[j];
			list[j] = tmp;
		}
	}
}
