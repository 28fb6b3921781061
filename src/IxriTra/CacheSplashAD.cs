/*
 * Loads every interstitial listed in an ADConfig at once, keeps them in priority order, and hands
 * out the best one that has loaded. Two components on one GameObject act as the newgame and win
 * caches. LoadAD is ignored while a batch is loading or when one of the top load_type slots
 * already holds a valid ad. GetADToShow takes the first valid slot in priority order and marks it
 * shown, so each loaded ad is returned once.
 */
using UnityEngine;
using System.Collections.Generic;
using GoogleMobileAds.Api;
using AudienceNetwork;
using System.Linq;


namespace IxriTra{
	internal class PriorityInterstitialAD{
		public InterstitialAD ad;
		public int priority;
		public string key;
		public ADStatus status;

		public bool IsCacheValid(){
			return ad != null && ad.IsValid () && status == ADStatus.LoadSuccess;
		}
		/// <summary>
		/// Dropping the reference makes IsCacheValid false from then on.
		/// </summary>
		public void MarkShownAndClear(){
			status = ADStatus.Shown;
			ad = null;
		}
	}

	public class CachableInterstitialAD : MonoBehaviour{
		public static CachableInterstitialAD newgame, win;
	
		List<PriorityInterstitialAD> loadingADs;
		int highKeyCount;
		bool isLoading;


		public CachableInterstitialAD()
		{
			loadingADs = new List<PriorityInterstitialAD> ();
		}

		/// <summary>
		/// Only the first component on the object passes this check. The component added below sees
		/// the first one and returns, so no further components are added.
		/// </summary>
		void Awake(){
			if (GetComponent<CachableInterstitialAD> () != this) {
				return;
			}
			newgame = this;
			win = gameObject.AddComponent<CachableInterstitialAD> ();
		}

		public void LoadAD(ADConfig adConfig, GameObject impressionObject, UnityEngine.UI.Button[] buttons){
			if (isLoading || adConfig == null || adConfig.ads == null || adConfig.ads.Length == 0) {
				return;
			}
			if (HasCachedAD ()) {
				return;
			}
			LoadADConcurrently (adConfig, impressionObject, buttons);
		}

		public bool HasCachedAD(){
			// Only the first highKeyCount slots count. With load_type 2 and only slot 3 loaded,
			// this returns false and LoadAD reloads. A load_type of 0 always gives false.
			if (highKeyCount == 0 || loadingADs.Count () == 0) {
				return false;
			}
			for (int i = 0; i < loadingADs.Count () && i < highKeyCount; i++) {
				PriorityInterstitialAD ad = loadingADs [i];
				if (ad.IsCacheValid ()) {
					return true;
				}
			}
			return false;
		}

		public void ClearADs(){
			highKeyCount = 0;
			loadingADs.Clear ();
		}

		/// <summary>
		/// Unlike HasCachedAD, this searches every slot, so a lower-priority ad can still be shown.
		/// </summary>
		public InterstitialAD GetADToShow(){
			for (int i = 0; i < loadingADs.Count; i++) {
				PriorityInterstitialAD ad = loadingADs [i];
				if (ad.IsCacheValid ()) {
					var result = ad.ad;
					ad.MarkShownAndClear ();
					return result;
				}
			}
			return null;
		}
	
		void LoadADConcurrently(ADConfig adConfig, GameObject impressionObject, UnityEngine.UI.Button[] buttons){
			isLoading = true;
			highKeyCount = adConfig.load_type;
			// OrderBy is stable, so entries with equal priority keep their config order.
			AD[] ads = adConfig.ads.OrderBy (key => key.priority).ToArray ();
			// Clearing drops the previous slots and their ads before new slots are built.
			loadingADs.Clear();
			foreach (AD ad in ads) {
				PriorityInterstitialAD padInAd = new PriorityInterstitialAD ();
				padInAd.priority = ad.priority;
				padInAd.key = ad.key;

				loadingADs.Add (padInAd);
			}

			// These counters are shared by all the callbacks. isLoading clears when successes plus
			// failures reach totalCount. With 3 ads where 2 load and 1 fails, the third callback
			// reaches 3 == 3.
			int totalCount = 0, completeCount = 0;
			for (int i = 0; i < ads.Length; i++) {
				PriorityInterstitialAD pad = loadingADs[i];

				if (pad.IsCacheValid ()) {
					continue;
				}

				totalCount++;
				AD ad = ads [i];
				// A per-iteration copy, so each callback logs and reports its own slot.
				var index = i;
				InterstitialAD newAD = new InterstitialAD (ad.ad_network, ad.key, ad.key_style);
				newAD.OnADLoaded = (InterstitialAD arg) => {
					completeCount++;
					if (completeCount == totalCount) {
						isLoading = false;
					}
					pad.status = ADStatus.LoadSuccess;

					// For Audience Network native ads, the icon and cover images are downloaded as
					// coroutines on this component.
					if (newAD.FBNativeAD != null) {						
						StartCoroutine (newAD.FBNativeAD.LoadIconImage (newAD.FBNativeAD.IconImageURL ()));
						StartCoroutine (newAD.FBNativeAD.LoadCoverImage (newAD.FBNativeAD.CoverImageURL ()));
					}

					Debug.Log("comp=" + completeCount + ", tot=" + totalCount);
	                Debug.Log("Cachable AD " + index + " is loaded");
				};

				newAD.OnADFailedToLoad = (InterstitialAD arg) => {
					completeCount++;

					if (completeCount == totalCount) {
						isLoading = false;
					}

					pad.status = ADStatus.LoadFailure;

					Debug.Log("comp=" + completeCount + ", tot=" + totalCount);
					Debug.Log("Cachable AD " + index + " load failed");
				};

				if (newAD.ADType == InterstitialADType.FBInterstial) {
					newAD.OnADOpening = (InterstitialAD arg) => {
						// Reports the impression with the slot's 1-based position in priority
						// order.
						AnalyticsHelper.ReportPDOnImpression (ad.key, (int)ADType.interstitial_ad, index + 1);
					};
				} 

				pad.ad = newAD;
				pad.status = ADStatus.Loading;

				newAD.LoadAD(impressionObject, buttons);
				Debug.Log("Cachable AD " + i + " is loading");
			}
		}
	}
}
