// Stand-in for the Android activity that hosts the game. It answers the static calls the scripts make
// through AndroidJavaClass: the device id, the daily challenge push flag, remove-ads billing (always
// unpaid: never unlocked, and a purchase replies "0" to the level object), analytics and share calls
// (a log line each), the default background and the rating prompt. OnCreate hands the scripts the ad
// setup file, as the real activity delivers it into the data folder.
// Once the game runs, it hands the theme manager the install's campaign name, as the real activity does.
// Settings: GAME_DEVICE_ID (else an id kept in PlayerPrefs), GAME_DAILY_PUSH=1 (launched from the push),
// GAME_CAMPAIGN (the campaign name, e.g. "winter-(girl)").
using System;
using System.IO;
using UnityEngine;

namespace com.elsafen.solitaire
{
	public static class UnityPlayerActivity
	{
		/// <summary>The GameObject that receives the host's replies (UnitySendMessage).</summary>
		public const string LevelObject = "GameController";
		/// <summary>The GameObject holding the theme manager, which receives the campaign name.</summary>
		public const string ThemeObject = "Loading";
		const int WinsBeforeRating = 3;

		static void Log(string line) { Console.Error.WriteLine("[host] " + line); }

		public static void OnCreate()
		{
			string source = Path.Combine(AppContext.BaseDirectory, "adsconfig.json");
			if (File.Exists(source)) File.Copy(source, Path.Combine(Application.persistentDataPath, "adsconfig.json"), true);
		}

		/// <summary>Sends the campaign name, if any, to the theme manager.</summary>
		public static void OnGameStarted()
		{
			string campaign = Environment.GetEnvironmentVariable("GAME_CAMPAIGN");
			GameObject themes = GameObject.Find(ThemeObject);
			if (!string.IsNullOrEmpty(campaign) && themes != null) themes.SendMessage("OnCampaignName", campaign);
		}

		public static string getAndroidUuid()
		{
			string id = Environment.GetEnvironmentVariable("GAME_DEVICE_ID");
			if (!string.IsNullOrEmpty(id)) return id;
			if (!PlayerPrefs.HasKey("host_device_id")) PlayerPrefs.SetString("host_device_id", Guid.NewGuid().ToString());
			return PlayerPrefs.GetString("host_device_id");
		}

		public static bool isDailyChallenge() { return Environment.GetEnvironmentVariable("GAME_DAILY_PUSH") == "1"; }

		public static bool getShouldShowRemoveAds() { return !getRemoveAdsUnlocked(); }
		public static bool getRemoveAdsUnlocked() { return false; }
		public static void buyRemoveAds()
		{
			Log("buyRemoveAds: billing unavailable, not purchased");
			GameObject level = GameObject.Find(LevelObject);
			if (level != null) level.SendMessage("OnBuyRemoveAdsResult", "0");
		}

		public static int getDefaultBackgroundId() { return 1; }
		public static bool isFlipVideoEnabled() { return true; }

		public static void recordGameWin() { PlayerPrefs.SetInt("host_rating_wins", PlayerPrefs.GetInt("host_rating_wins") + 1); }
		/// <summary>Shows the rating prompt once, after the third win.</summary>
		public static bool showRatingIfNecessary()
		{
			if (PlayerPrefs.GetInt("host_rating_shown") == 1 || PlayerPrefs.GetInt("host_rating_wins") < WinsBeforeRating) return false;
			PlayerPrefs.SetInt("host_rating_shown", 1);
			Log("rating prompt shown");
			return true;
		}

		public static void shareApp() { Log("shareApp"); }
		public static void logEvent(string name) { Log("logEvent " + name); }
		public static void logDealEvent(string dealCount) { Log("logDealEvent " + dealCount); }
		public static void reportEvent(string category, string action, string label) { Log("event " + category + " " + action + " " + label); }
		public static void trackUserBehavior(string category, string action) { Log("behavior " + category + " " + action); }
		public static void reportImpression(string key, int viewId, int index) { Log("impression " + key + " view " + viewId + " index " + index); }
	}
}
