/*
 * Asks the Android host activity whether flip videos are on, records won games for the rating
 * prompt and lets the host decide when to show that prompt. On any other platform flip videos
 * are on and no prompt is shown.
 */
using UnityEngine;

public class PlatformUtility
{
	public static bool IsFlipVideoEnabled()
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass jc = new AndroidJavaClass("com.elsafen.solitaire.UnityPlayerActivity");
			return jc.CallStatic<bool>("isFlipVideoEnabled");
		}
		return true;
	}

	public static void RecordGameWinForRating()
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass jc = new AndroidJavaClass("com.elsafen.solitaire.UnityPlayerActivity");
			jc.CallStatic("recordGameWin");
		}
	}

	/// <summary>
	/// True when the host showed the rating prompt.
	/// </summary>
	public static bool ShowRatingIfNecessary()
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass jc = new AndroidJavaClass("com.elsafen.solitaire.UnityPlayerActivity");
			return jc.CallStatic<bool>("showRatingIfNecessary");
		}
		return false;
	}
}
