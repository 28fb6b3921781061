/*
 * Wraps the Google Mobile Ads reward-based video singleton behind static load and show calls, and
 * forwards its events to static handler properties. LoadVideoAD stores the key, attaches the SDK
 * handlers once, and requests an ad. The handlers read the handler properties and adKey at event
 * time, so callers can reassign them between loads.
 */
using UnityEngine;
using GoogleMobileAds.Api;

namespace IxriTra{
	public class AdMobRewardVideoAD
	{
		/// <summary>
		/// RewardBasedVideoAd.Instance is a shared singleton, so subscribing on every load would
		/// run each callback once per load.
		/// </summary>
		static bool rewardBasedEventHandlersSet = false;
		/// <summary>
		/// Read inside the handlers when events fire, so analytics are tagged with the key of the
		/// latest load.
		/// </summary>
		static string adKey;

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

		public static void LoadVideoAD(string key){
			adKey = key;
			RewardBasedVideoAd rewardBasedVideo = RewardBasedVideoAd.Instance;
			SetHandlers ();

			AdRequest request = new AdRequest.Builder().Build ();
			rewardBasedVideo.LoadAd (request, adKey);
			Debug.Log ("reward video is loading");
			AnalyticsHelper.ReportPDEvent ("admob", adKey, "request");
		}
		private static void SetHandlers(){
			if (!rewardBasedEventHandlersSet) {
				RewardBasedVideoAd rewardBasedVideo = RewardBasedVideoAd.Instance;

				rewardBasedVideo.OnAdLoaded += (object sender, System.EventArgs e) => {
					Debug.Log("reward video loaded");
					if (OnADLoaded != null)
					{
						OnADLoaded();
					}
					AnalyticsHelper.ReportPDEvent ("admob", adKey, "fill");
				};
				rewardBasedVideo.OnAdFailedToLoad += (object sender, AdFailedToLoadEventArgs args) => {
					Debug.Log("reward video load failed: " + args.Message);
					if (OnADFailedToLoad != null)
					{
						OnADFailedToLoad();
					}
				};
				rewardBasedVideo.OnAdRewarded += (object sender, Reward args) => {
					string type = args.Type;
					double amount = args.Amount;
					Debug.Log("User rewarded with: " + amount.ToString() + " " + type);
					if (OnADRewarded != null)
					{
						OnADRewarded();
					}
					AnalyticsHelper.ReportPDEvent ("admob", adKey, "rewarded");
				};
				// An opening is reported to ADBehavior as a click.
				rewardBasedVideo.OnAdOpening += (object sender, System.EventArgs e) => {
					ADBehavior.instance.ADDidClick();
					AnalyticsHelper.ReportPDEvent ("admob", adKey, "impression");
				};
				rewardBasedVideo.OnAdClosed += (object sender, System.EventArgs e) => {
					if (OnADClosed != null)
					{
						OnADClosed();
					}
				};
				rewardBasedEventHandlersSet = true;
			}
		}

		/// <summary>
		/// Does nothing if no ad is loaded, and no callback is raised.
		/// </summary>
		public static void ShowVideoAD(){
			RewardBasedVideoAd rewardBasedVideo = RewardBasedVideoAd.Instance;
			if (rewardBasedVideo.IsLoaded ()) {
				rewardBasedVideo.Show ();
			}
		}
		public static bool IsLoaded(){
			return RewardBasedVideoAd.Instance.IsLoaded ();
		}
	}
}
