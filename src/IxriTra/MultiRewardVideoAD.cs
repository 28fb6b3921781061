/*
 * Finds one rewarded video by walking a config's entries in order. Audience Network entries start
 * an asynchronous load, and a failure moves on to the next entry. Unity Ads entries are accepted
 * only if already ready, and other networks are skipped. OnADLoaded fires for the first available
 * entry, and OnADFailedToLoad fires once the list runs out. ShowAD prefers a held Audience Network
 * video over a Unity Ads placement, and reward and close events are forwarded from whichever
 * network played.
 */
using UnityEngine;
using AudienceNetwork;
using UnityEngine.Advertisements;

namespace IxriTra
{
	public class MultiRewardVideoAD
	{
		RewardedVideoAd fbVideoAd;
		string unityAdsPlacement;
		ADConfig currentConfig;
		int currentLoadingIndex;

		public ADEventHandler OnADLoaded { get; set; }
		public ADEventHandler OnADFailedToLoad { get; set; }
		public ADEventHandler OnADRewarded { get; set; }
		public ADEventHandler OnADClosed { get; set; }

		/// <summary>
		/// Restarts the walk at the first entry. A unityAdsPlacement or fbVideoAd left from an
		/// earlier load is not cleared here.
		/// </summary>
		public void LoadAD(ADConfig adConfig, GameObject gameObject)
		{
			currentConfig = adConfig;
			currentLoadingIndex = 0;
			LoadADSequently(gameObject);
		}

		void LoadADSequently(GameObject gameObject)
		{
			if (currentLoadingIndex < currentConfig.ads.Length)
			{
				AD ad = currentConfig.ads[currentLoadingIndex];
				if (ad.ad_network == (int)ADNetworkType.AudienceNetwork)
				{
					LoadFacebookAD(gameObject, ad.key);
				}
				else if (ad.ad_network == (int)ADNetworkType.UnityAds)
				{
					// Unity Ads readiness is checked synchronously; if the placement is not ready,
					// the walk moves on at once without waiting.
					if (Advertisement.IsReady(ad.key))
					{
						unityAdsPlacement = ad.key;
						OnADLoaded?.Invoke();
					}
					else
					{
						currentLoadingIndex++;
						LoadADSequently(gameObject);
					}
				}
				else
				{
					currentLoadingIndex++;
					LoadADSequently(gameObject);
				}
			}
			else
			{
				OnADFailedToLoad?.Invoke();
			}
		}

		void LoadFacebookAD(GameObject gameObject, string key)
		{
			RewardedVideoAd ad = new RewardedVideoAd(key);
			ad.Register(gameObject);
			ad.RewardedVideoAdDidLoad = () =>
			{
				if (OnADLoaded != null)
				{
					OnADLoaded.Invoke();
				}
				AnalyticsHelper.ReportPDEvent("audience", key, "fill");
			};
			ad.RewardedVideoAdDidFailWithError = (string error) =>
			{
				// Disposes only if this ad is still the current one, so a late failure from a
				// replaced video cannot dispose its successor.
				if (this.fbVideoAd == ad)
				{
					this.fbVideoAd.Dispose();
					this.fbVideoAd = null;
				}
				currentLoadingIndex++;
				LoadADSequently(gameObject);
			};
			ad.rewardedVideoAdWillLogImpression = () =>
			{
				AnalyticsHelper.ReportPDOnImpression(key, (int)ADType.flip_video, 1);
				AnalyticsHelper.ReportPDEvent("audience", key, "impression");
			};
			ad.RewardedVideoAdComplete = () =>
			{
				if (OnADRewarded != null)
				{
					OnADRewarded.Invoke();
				}
				AnalyticsHelper.ReportPDEvent("audience", key, "rewarded");
			};
			ad.rewardedVideoAdDidClick = () =>
			{
				ADBehavior.instance.ADDidClick();
			};
			ad.rewardedVideoAdDidClose = () =>
			{
				if (OnADClosed != null)
				{
					OnADClosed.Invoke();
				}
				Debug.Log("RewardedVideo ad did close ");
			};

			// The previous video is disposed before replacement, so only one Audience Network
			// video is held at a time.
			if (this.fbVideoAd != null)
			{
				this.fbVideoAd.Dispose();
				this.fbVideoAd = null;
			}
			this.fbVideoAd = ad;
			AnalyticsHelper.ReportPDEvent("audience", key, "request");
			Debug.Log("RewardedVideo ad is loading.");
			ad.LoadAd();
		}

		public void ShowAD()
		{
			// Shows the held FB video whenever one exists, whether or not its load has finished.
			if (fbVideoAd != null)
			{
				fbVideoAd.Show();
			}
			else if (!string.IsNullOrEmpty(unityAdsPlacement) && Advertisement.IsReady(unityAdsPlacement))
			{
				ShowUnityAds();
			}
		}

		void ShowUnityAds()
		{
			ShowOptions options = new ShowOptions();
			options.resultCallback = HandleShowResult;
			Advertisement.Show(unityAdsPlacement, options);
		}

		/// <summary>
		/// Only Finished grants the reward; all three results fire OnADClosed.
		/// </summary>
		void HandleShowResult(ShowResult result)
		{
			if (result == ShowResult.Finished)
			{
				Debug.Log("Video completed - Offer a reward to the player");
				if (OnADRewarded != null)
				{
					OnADRewarded.Invoke();
				}
				if (OnADClosed != null)
				{
					OnADClosed.Invoke();
				}
			}
			else if (result == ShowResult.Skipped)
			{
				Debug.LogWarning("Video was skipped - Do NOT reward the player");
				if (OnADClosed != null)
				{
					OnADClosed.Invoke();
				}
			}
			else if (result == ShowResult.Failed)
			{
				Debug.LogError("Video failed to show");
				if (OnADClosed != null)
				{
					OnADClosed.Invoke();
				}
			}
		}
	}
}
