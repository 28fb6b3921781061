/*
 * Checks and starts the remove-ads purchase through static methods of the Android host activity.
 * On other platforms both queries return false and BuyRemoveAds does nothing.
 */
using UnityEngine;

public class IAPHelper
{
	public static bool ShouldShowRemoveAds() {
		if (Application.platform == RuntimePlatform.Android) 
		{
			AndroidJavaClass javaClass = new AndroidJavaClass("com.elsafen.solitaire.UnityPlayerActivity");  
			if (javaClass != null) {
				return javaClass.CallStatic<bool>("getShouldShowRemoveAds");
			}
		}
		return false;
	}

	/// <summary>
	/// Only starts the purchase and returns nothing. The unlock state has to be read later through
	/// IsRemoveAdsUnlocked.
	/// </summary>
	public static void BuyRemoveAds() {
		if (Application.platform == RuntimePlatform.Android) 
		{
			AndroidJavaClass javaClass = new AndroidJavaClass("com.elsafen.solitaire.UnityPlayerActivity");  
			if (javaClass != null) {
				javaClass.CallStatic("buyRemoveAds");
			}
		}
	}

	public static bool IsRemoveAdsUnlocked() {
		if (Application.platform == RuntimePlatform.Android) 
		{
			AndroidJavaClass javaClass = new AndroidJavaClass("com.elsafen.solitaire.UnityPlayerActivity");  
			if (javaClass != null) {
				return javaClass.CallStatic<bool>("getRemoveAdsUnlocked");
			}
		}
		return false;
	}
}
