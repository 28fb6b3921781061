/*
 * Derives per-device switches from the launch count and the Android device id. The static
 * constructor reads the id from the host activity, substitutes the text "null" when none is
 * available, and keeps the id's last hex digit as a number from 0 to 15. Launch must be called to
 * count a launch; until then launchCount is 0 and IsFirstLaunch returns true.
 */
using System;
using UnityEngine;

public class UserActiveInfo
{
	private static int launchCount;
	private static string androidUuid;
	private static int lastUuidNumber;
	private static string flipCardTag;

	static UserActiveInfo(){
		if (Application.platform == RuntimePlatform.Android) //runs only on android devices
		{
			AndroidJavaClass javaClass = new AndroidJavaClass("com.elsafen.solitaire.UnityPlayerActivity");  
			if (javaClass != null) {
				androidUuid = javaClass.CallStatic<string> ("getAndroidUuid");
			}
		} 

		if (string.IsNullOrEmpty(androidUuid)){
			androidUuid = "null";
		}
		lastUuidNumber = parseLastUUidNumber();
	}

	public static bool IsFirstLaunch() {
		return launchCount <= 1;
	}

	public static void Launch() {
		launchCount = PlayerPrefs.GetInt("launch_count") + 1;
		PlayerPrefs.SetInt("launch_count", launchCount);
	}

	/* rv_reward_fish */

	public static bool IsFishRewardOn() {
		return true;
	}

	/* guide_ad */

	public static bool ShouldShowGuideADOnFirstLaunch() {
		// True when the last id character is 0 to 7; the "null" fallback ends in 'l', which parses
		// to 0 and so counts.
		return lastUuidNumber < 8;
	}

	/* tutorial_switch */

	public static bool ShouldShowTutorial() {
		// Needs an odd last digit, such as '3' or 'b' (11), on the first launch.
		return IsFirstLaunch() && (lastUuidNumber % 2 == 1);
	}

	/* vv_flip_card_ad */

	public static bool IsFlipCardADEnabled() {
		return true;
	}

	private static int parseLastUUidNumber() {
		int length = androidUuid.Length;
		// Any character outside 0-9 and a-f yields 0.
		char lastOneChar = androidUuid.ToLowerInvariant()[length - 1];
		if (lastOneChar >= '0' && lastOneChar <= '9') {
			return lastOneChar - '0';
		}
		if (lastOneChar >= 'a' && lastOneChar <= 'f') {
			return lastOneChar - 'a' + 10;
		}
		return 0;
	}
}
