/*
 * Static wrapper around one Audience Network rewarded video. Each LoadVideoAD disposes the
 * previous ad, creates a new one registered on the given GameObject, and wires SDK callbacks to
 * the static handlers and analytics. isLoaded is set when the ad loads and cleared on close, when
 * the ad is also disposed, so another load is needed before the next Show.
 */
using UnityEngine;
using AudienceNetwork;

namespace IxriTra{
	public class FBRewardVideoAD{
		static RewardedVideoAd rewardedVideoAd;
		static bool isLoaded;

		public static ADEventHandler OnADRewarded{
			get;
			set;
		}
		public static ADEventHandler OnADClosed{
			get;
			set;
		}
		public static ADEventHandler OnADLoaded{
			get;
			set;
		}
		public static ADEventHandler OnADFailedToLoad{
			get;
			set;
		}

		public static void LoadVideoAD(string key, GameObject gameObject){
			// Disposes the previous ad so that an old instance's callbacks do not run alongside
			// the new one.
			if (rewardedVideoAd != null) {
				rewardedVideoAd.Dispose ();
			}
			rewardedVideoAd = new RewardedVideoAd (key);

			rewardedVideoAd.Register (gameObject);

			rewardedVideoAd.RewardedVideoAdDidLoad = (delegate() {
				Debug.Log ("RewardedVideo ad loaded.");
				isLoaded = true;
				if (OnADLoaded != null)
				{
					OnADLoaded();
				}
				AnalyticsHelper.ReportPDEvent ("audience", key, "fill");
			});

			rewardedVideoAd.RewardedVideoAdDidFailWithError = (delegate(string error) {
				Debug.Log ("RewardedVideo ad failed to load with error: " + error);
				if (OnADFailedToLoad != null)
				{
					OnADFailedToLoad();
				}
			});
			rewardedVideoAd.rewardedVideoAdWillLogImpression = (delegate() {
				AnalyticsHelper.ReportPDOnImpression (key, (int)ADType.flip_video, 1);
				AnalyticsHelper.ReportPDEvent ("audience", key, "impression");
			});
			// Completion of the video is what triggers the reward.
			rewardedVideoAd.RewardedVideoAdComplete = (delegate() {
				if (OnADRewarded != null)
				{
					OnADRewarded();
				}
				AnalyticsHelper.ReportPDEvent ("audience", key, "rewarded");
			});
			// A click is reported to ADBehavior.
			rewardedVideoAd.rewardedVideoAdDidClick = (delegate() {
				ADBehavior.instance.ADDidClick();
			});

			rewardedVideoAd.rewardedVideoAdDidClose = (delegate() {
				if (rewardedVideoAd != null) {
					rewardedVideoAd.Dispose ();
					rewardedVideoAd = null;
					isLoaded = false;
				}
				Debug.Log("RewardedVideo ad did close ");
				// callback
				if (OnADClosed != null)
				{
					OnADClosed();
				}
			});

			// Reset before the request, so an earlier load cannot make IsLoaded true for the new
			// ad.
			isLoaded = false;
			Debug.Log ("RewardedVideo ad is loading.");
			rewardedVideoAd.LoadAd ();
			AnalyticsHelper.ReportPDEvent ("audience", key, "request");
		}

		public static void ShowVideoAD(){
			Debug.Log ("RewardedVideo ad try to show.");
			if (IsLoaded()) {
				rewardedVideoAd.Show ();
			}
		}
		public static bool IsLoaded(){
			// Both parts are needed, because closing nulls the ad and a new load resets the flag.
			return isLoaded && rewardedVideoAd != null;
		}
	}
}
