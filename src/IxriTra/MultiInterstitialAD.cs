/*
 * Manages several InterstitialAD instances built from config entries sorted by priority. Depending
 * on ADLoadType, it loads only the first, one at a time, or all at once. The parallel lists ads
 * and adStatuses share indices. In Sequence and Concurrency modes, each wrapper's callbacks update
 * its slot and then call ADFinishLoading, which decides when the group counts as loaded or failed.
 * OnSomeADLoaded fires for every individual success. ShowAD and LoadedInterstitialAD scan in
 * priority order and use the first loaded entry.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace IxriTra
{
	public class MultiInterstitialAD
	{
		AD[] adconfigs;
		List<InterstitialAD> ads;
		List<ADStatus> adStatuses;
		/// <summary>
		/// Never reset, so in Sequence and Concurrency modes OnADLoaded fires at most once for the
		/// lifetime of this object.
		/// </summary>
		bool loadedHandlerCalled;
		bool shouldShowOnLoaded;
		ADLoadType loadType;
		/// <summary>
		/// Advanced only by failures in Sequence mode and never reset.
		/// </summary>
		int currentADIndex;

		public MultiInterstitialAD(ADConfig adConfig) : this(adConfig.ads, (ADLoadType)adConfig.load_type)
		{
		}

		public MultiInterstitialAD(AD[] adKeys, ADLoadType loadType = ADLoadType.Concurrency)
		{
			// Ascending priority, so priorities 3, 1, 2 are loaded and shown in the order 1, 2, 3.
			// Equal priorities keep their config order.
			this.adconfigs = adKeys.OrderBy(key => key.priority).ToArray();
			ads = new List<InterstitialAD>();
			adStatuses = new List<ADStatus>();
			this.loadType = loadType;
		}

		public InterstitialADEventHandler OnSomeADLoaded { get; set; }
		public InterstitialADEventHandler OnADLoaded { get; set; }
		public InterstitialADEventHandler OnADFailedToLoad { get; set; }
		public InterstitialADEventHandler OnADClosed { get; set; }
		public InterstitialADEventHandler OnADClicked { get; set; }
		public int LogViewID { get; set; }

		public void ClearCallbacks()
		{
			OnSomeADLoaded = null;
			OnADLoaded = null;
			OnADFailedToLoad = null;
			OnADClosed = null;
			OnADClicked = null;
		}

		public bool IsValid()
		{
			InterstitialAD ad = LoadedInterstitialAD();
			return ad != null;
		}

		/// <summary>
		/// Each call appends new entries to ads and adStatuses rather than replacing them.
		/// </summary>
		public void LoadAD(GameObject gameObject, Button[] buttons = null)
		{
			if (loadType == ADLoadType.Single)
			{
				LoadSingleAD(gameObject, buttons);
			}
			else if (loadType == ADLoadType.Sequence)
			{
				LoadADSequently(gameObject, buttons);
			}
			else if (loadType == ADLoadType.Concurrency)
			{
				LoadADConcurrently(gameObject, buttons);
			}
		}

		/// <summary>
		/// An entry marked LoadSuccess whose Show returns false is skipped, and the scan moves to
		/// the next entry.
		/// </summary>
		public bool ShowAD()
		{
			for (int i = 0; i < adStatuses.Count; i++)
			{
				if (adStatuses[i] == ADStatus.LoadSuccess && ads[i].Show())
				{
					Debug.Log("AD " + i + " is shown");
					return true;
				}
			}
			return false;
		}

		public InterstitialAD LoadedInterstitialAD()
		{
			for (int i = 0; i < adStatuses.Count; i++)
			{
				if (adStatuses[i] == ADStatus.LoadSuccess && ads[i].IsValid())
				{
					return ads[i];
				}
			}
			return null;
		}

		public void ShowOnLoaded()
		{
			shouldShowOnLoaded = !ShowAD();
		}

		/// <summary>
		/// Callbacks write slot 0 and invoke OnADLoaded directly, bypassing ADFinishLoading and
		/// loadedHandlerCalled. A pending ShowOnLoaded is therefore not acted on in this mode.
		/// </summary>
		void LoadSingleAD(GameObject gameObject, Button[] buttons)
		{
			if (adconfigs.Length > 0)
			{
				var adconfig = adconfigs[0];
				InterstitialAD ad = new InterstitialAD(adconfig.ad_network, adconfig.key, adconfig.key_style);
				ad.OnADLoaded = (a) => {
					adStatuses[0] = ADStatus.LoadSuccess;
					OnSomeADLoaded?.Invoke(ad);
					OnADLoaded?.Invoke(ad);
				};
				ad.OnADFailedToLoad = (a) =>
				{
					adStatuses[0] = ADStatus.LoadFailure;
					OnADFailedToLoad?.Invoke(ad);
				};
				ad.OnADClosed = (a) => OnADClosed?.Invoke(ad);
				ad.OnADClicked = (a) => OnADClicked?.Invoke(ad);
				if (ad.ADType == InterstitialADType.FBInterstial)
				{
					ad.OnADOpening = (a) =>
					{
						AnalyticsHelper.ReportPDOnImpression(adconfig.key, LogViewID, 1);
					};
				}
				ads.Add(ad);
				adStatuses.Add(ADStatus.Loading);
				ad.LoadAD(gameObject, buttons);
			}
		}

		/// <summary>
		/// On failure, the index advances and the recursive call appends the next entry as Loading
		/// before ADFinishLoading runs. For example, with entries A and B: A fails, B is added, and
		/// the check sees [Failure, Loading] and waits. B then fails, and [Failure, Failure]
		/// reports OnADFailedToLoad with B.
		/// </summary>
		void LoadADSequently(GameObject gameObject, Button[] buttons)
		{
			if (currentADIndex < adconfigs.Length)
			{
				var index = currentADIndex;
				var adconfig = adconfigs[index];
				InterstitialAD ad = new InterstitialAD(adconfig.ad_network, adconfig.key, adconfig.key_style);
				ad.OnADLoaded = (a) => {
					Debug.Log("AD " + index + " is loaded");
					adStatuses[index] = ADStatus.LoadSuccess;
					OnSomeADLoaded?.Invoke(ad);
					ADFinishLoading(ad);
				};
				ad.OnADFailedToLoad = (a) =>
				{
					Debug.Log("AD " + index + " load failed");
					adStatuses[index] = ADStatus.LoadFailure;
					currentADIndex++;
					LoadADSequently(gameObject, buttons);
					ADFinishLoading(ad);
				};
				if (ad.ADType == InterstitialADType.FBInterstial)
				{
					ad.OnADOpening = (a) =>
					{
						// Reports the zero-based index here; the concurrent loader reports index
						// plus one.
						AnalyticsHelper.ReportPDOnImpression(adconfig.key, LogViewID, index);
					};
				}
				ad.OnADClosed = (a) => OnADClosed?.Invoke(ad);
				ad.OnADClicked = (a) => OnADClicked?.Invoke(ad);
				ads.Add(ad);
				adStatuses.Add(ADStatus.Loading);
				ad.LoadAD(gameObject, buttons);
			}
		}

		void LoadADConcurrently(GameObject gameObject, Button[] buttons)
		{
			for (int i = 0; i < adconfigs.Length; i++)
			{
				var index = i;
				var adconfig = adconfigs[i];
				InterstitialAD ad = new InterstitialAD(adconfig.ad_network, adconfig.key, adconfig.key_style);
				ad.OnADLoaded = (a) => {
					Debug.Log("AD " + index + " is loaded");
					adStatuses[index] = ADStatus.LoadSuccess;
					OnSomeADLoaded?.Invoke(ad);
					ADFinishLoading(ad);
				};
				ad.OnADFailedToLoad = (a) =>
				{
					Debug.Log("AD " + index + " load failed");
					adStatuses[index] = ADStatus.LoadFailure;
					ADFinishLoading(ad);
				};
				if (ad.ADType == InterstitialADType.FBInterstial)
				{
					ad.OnADOpening = (a) =>
					{
						AnalyticsHelper.ReportPDOnImpression(adconfig.key, LogViewID, index + 1);
					};
				}
				ad.OnADClosed = (a) => OnADClosed?.Invoke(ad);
				ad.OnADClicked = (a) => OnADClicked?.Invoke(ad);
				ads.Add(ad);
				adStatuses.Add(ADStatus.Loading);
				ad.LoadAD(gameObject, buttons);
				Debug.Log("AD " + index + " is loading");
			}
		}

		/// <summary>
		/// Scans in priority order and stops at the first Loading entry, so a pending
		/// higher-priority ad delays the decision; for example, [Failure, Loading, Success] waits.
		/// The first success fires OnADLoaded once and fulfils a pending ShowOnLoaded. If every
		/// entry failed, it reports failure with the ad that just finished.
		/// </summary>
		void ADFinishLoading(InterstitialAD ad)
		{
			for (int i = 0; i < adStatuses.Count; i++)
			{
				if (adStatuses[i] == ADStatus.Loading)
				{
					return;
				}
				else if (adStatuses[i] == ADStatus.LoadSuccess)
				{
					if (!loadedHandlerCalled)
					{
						loadedHandlerCalled = true;
						OnADLoaded?.Invoke(ads[i]);
						if (shouldShowOnLoaded)
						{
							ShowAD();
						}
					}
					return;
				}
			}
			OnADFailedToLoad?.Invoke(ad);
		}
	}
}
