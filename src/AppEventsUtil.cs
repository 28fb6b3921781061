/*
 * Forwards analytics event names to the Android host activity through static Java calls; on any
 * other platform both methods do nothing. The constants are the event names callers pass to
 * logEvent.
 */
using System;
using UnityEngine;

public class AppEventsUtil
{
	public const String EVENT_FIRST_WIN = "first_win";
	public const String EVENT_SEE_VIDEO = "see_video";
	public const String EVENT_DAILY_3 = "daily_3";
	public const String EVENT_FIRST_PLAY_3 = "first_3_deals";
	public const String EVENT_10_DEALS = "10_deals";
	public const String EVENT_MAGICS_5 = "use_magic";
	public const String EVENT_NEW_GAME_5 = "new_game";
	public const String EVENT_THEMES_3 = "set_theme";

	public static void logEvent(String name)
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass jc = new AndroidJavaClass ("com.elsafen.solitaire.UnityPlayerActivity");  
			if (jc != null) {
				jc.CallStatic ("logEvent", name);
			}
		}
	}

	/// <summary>
	/// dealCount is passed to the host's logDealEvent as a string, not a number.
	/// </summary>
	public static void logDealEvent(String dealCount) {
		if (Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass jc = new AndroidJavaClass ("com.elsafen.solitaire.UnityPlayerActivity");  
			if (jc != null) {
				jc.CallStatic ("logDealEvent", dealCount);
			}
		}
	}
}
