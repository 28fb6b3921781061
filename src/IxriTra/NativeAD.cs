/*
 * Wraps an Audience Network native ad. LoadAD creates the SDK ad, forwards its load, failure,
 * impression and click events to optional handlers alongside analytics reports, registers the game
 * object and clickable buttons, and starts loading. The accessors pass through the ad's title,
 * texts and images. They return null, or false for IsValid, when no ad exists yet or after
 * Dispose.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using AudienceNetwork;

namespace IxriTra
{
	public class NativeAD
	{
		AudienceNetwork.NativeAd audienceAD;

		public NativeAD(string placementID)
		{
			ADKey = placementID;
		}

		public string ADKey { get; private set; }
		public ADEventHandler OnADLoaded { get; set; }
		public ADEventHandler OnADFailedToLoad { get; set; }
		public ADEventHandler OnADWillLogImpression { get; set; }
		public ADEventHandler OnADClicked { get; set; }

		public void LoadAD(GameObject gameObject, Button[] clickableButtons)
		{
			AudienceNetwork.NativeAd ad = new AudienceNetwork.NativeAd(ADKey);
			// Stored before loading, so IsValid and the accessors reach the SDK ad while it is
			// still loading.
			this.audienceAD = ad;
			ad.NativeAdDidLoad = () =>
			{
				if (OnADLoaded != null)
				{
					OnADLoaded();
				}
				AnalyticsHelper.ReportPDEvent("audience", ADKey, "fill");
			};
			ad.NativeAdDidFailWithError = (string error) =>
			{
				if (OnADFailedToLoad != null)
				{
					OnADFailedToLoad();
				}
			};
			ad.NativeAdWillLogImpression = () =>
			{
				if (OnADWillLogImpression != null)
				{
					OnADWillLogImpression();
				}
				AnalyticsHelper.ReportPDEvent("audience", ADKey, "impression");
			};
			ad.NativeAdDidClick = () =>
			{
				if (OnADClicked != null)
				{
					OnADClicked();
				}
			};
			// Registration happens before LoadAd; the given buttons become the ad's click targets.
			ad.RegisterGameObjectForImpression(gameObject, clickableButtons);
			ad.LoadAd();
			AnalyticsHelper.ReportPDEvent("audience", ADKey, "request");
		}

		public bool IsValid()
		{
			return audienceAD != null ? audienceAD.IsValid() : false;
		}

		/// <summary>
		/// Nulls the field after disposing, so later calls fall into the no-ad branches.
		/// </summary>
		public void Dispose()
		{
			if (audienceAD != null)
			{
				audienceAD.Dispose();
				audienceAD = null;
			}
		}

		public string IconImageURL()
		{
			return this.audienceAD != null ? audienceAD.IconImageURL : null;
		}

		public Sprite IconImage()
		{
			return this.audienceAD != null ? audienceAD.IconImage : null;
		}

		/// <summary>
		/// Returns null rather than an empty enumerator when no ad exists, so callers running it as
		/// a coroutine must check first.
		/// </summary>
		public IEnumerator LoadIconImage(string url)
		{
			return this.audienceAD != null ? this.audienceAD.LoadIconImage(url) : null;
		}

		public string CoverImageURL()
		{
			return this.audienceAD != null ? this.audienceAD.CoverImageURL : null;
		}

		public Sprite CoverImage()
		{
			return this.audienceAD != null ? this.audienceAD.CoverImage : null;
		}

		public IEnumerator LoadCoverImage(string url)
		{
			return this.audienceAD != null ? this.audienceAD.LoadCoverImage(url) : null;
		}

		public string Title()
		{
			return this.audienceAD != null ? audienceAD.Title : null;
		}

		public string SocialContext()
		{
			return this.audienceAD != null ? audienceAD.SocialContext : null;
		}

		public string CallToAction()
		{
			return this.audienceAD != null ? audienceAD.CallToAction : null;
		}
	}
}
