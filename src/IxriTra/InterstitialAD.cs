/*
 * Wraps one interstitial slot that is backed by an AdMob interstitial, an Audience Network
 * interstitial, or an Audience Network native ad through NativeAD, chosen from the type and style
 * set at construction. LoadAD sends the call to a network-specific loader. That loader creates the
 * SDK object, wires its events to this object's handlers and analytics reports, and stores the
 * object. Each load callback stamps loadedTime and sets isLoaded. IsValid combines that flag, or
 * the SDK's own loaded state, with a 50-minute cache window. Closing an interstitial destroys its
 * SDK object, so LoadAD must run again before the next show.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using GoogleMobileAds.Api;

namespace IxriTra
{
	public class InterstitialAD
	{
		InterstitialAd interstitialAdMob;
		AudienceNetwork.InterstitialAd interstitialFB;
		/// <summary>
		/// Set by ShowOnLoaded when an immediate show fails. The next load callback of an AdMob or
		/// FB interstitial clears it and shows the ad. The native loader never reads it.
		/// </summary>
		bool shouldShowOnLoaded;
		/// <summary>
		/// Stamped with the local clock in each load callback. Before the first load it is
		/// DateTime.MinValue, so the span is huge and IsCacheTimeValid returns false.
		/// </summary>
		DateTime loadedTime;
		/// <summary>
		/// Cleared by LoadAD and set by the load callbacks. AdMob validity checks the SDK's
		/// IsLoaded as well.
		/// </summary>
		bool isLoaded;

		public InterstitialAD(InterstitialADType type, string key, InterstitialADStyle style = InterstitialADStyle.Interstial)
		{
			ADType = type;
			ADKey = key;
			ADStyle = style;
		}

		/// <summary>
		/// Maps raw config integers to the enums. An unrecognised network leaves the type Unknown,
		/// so LoadAD does nothing and Show returns false. Any keyStyle other than the three native
		/// page values falls back to Interstial. Example: Admob with CardNativePage gives
		/// AdMobInterstial with FBNativeCard, and because AdMob ignores the style, a plain AdMob
		/// interstitial is still loaded.
		/// </summary>
		public InterstitialAD(int adNetwork, string key, int keyStyle = 0)
		{
			InterstitialADType type = InterstitialADType.Unknown;
			if (adNetwork == (int)ADNetworkType.Admob)
			{
				type = InterstitialADType.AdMobInterstial;
			}
			else if (adNetwork == (int)ADNetworkType.AudienceNetwork)
			{
				type = InterstitialADType.FBInterstial;
			}
			ADType = type;
			ADKey = key;
			if (keyStyle == (int)ADKeyStyleType.FullNativePage)
			{
				ADStyle = InterstitialADStyle.FBNativeFull;
			}
			else if (keyStyle == (int)ADKeyStyleType.CenterNativePage)
			{
				ADStyle = InterstitialADStyle.FBNativeCenter;
			}
			else if (keyStyle == (int)ADKeyStyleType.CardNativePage)
			{
				ADStyle = InterstitialADStyle.FBNativeCard;
			}
			else
			{
				ADStyle = InterstitialADStyle.Interstial;
			}
		}

		public InterstitialADType ADType { get; private set; }
		public InterstitialADStyle ADStyle { get; private set; }
		public string ADKey { get; private set; }
		public InterstitialADEventHandler OnADLoaded { get; set; }
		public InterstitialADEventHandler OnADFailedToLoad { get; set; }
		public InterstitialADEventHandler OnADClosed { get; set; }
		public InterstitialADEventHandler OnADOpening { get; set; }
		public InterstitialADEventHandler OnADClicked { get; set; }
		public NativeAD FBNativeAD { get; private set; }

		/// <summary>
		/// Clears only the load and failure handlers; the closed, opening and clicked handlers stay
		/// attached.
		/// </summary>
		public void ClearCallbacks()
		{
			OnADLoaded = null;
			OnADFailedToLoad = null;
		}

		/// <summary>
		/// For FB, every style other than Interstial is checked through FBNativeAD. The Unknown
		/// type is never valid.
		/// </summary>
		public bool IsValid()
		{
			if (ADType == InterstitialADType.AdMobInterstial)
			{
				return interstitialAdMob != null && interstitialAdMob.IsLoaded() && IsCacheTimeValid();
			}
			else if (ADType == InterstitialADType.FBInterstial)
			{
				if (ADStyle == InterstitialADStyle.Interstial)
				{
					return interstitialFB != null && isLoaded && IsCacheTimeValid();
				}
				else
				{
					return FBNativeAD != null && isLoaded && IsCacheTimeValid();
				}
			}
			return false;
		}

		/// <summary>
		/// Measured against the local clock: an ad loaded 49.9 minutes ago passes, and one loaded
		/// 50 or more minutes ago fails.
		/// </summary>
		bool IsCacheTimeValid()
		{
			TimeSpan timeSpan = DateTime.Now.Subtract(loadedTime);
			return timeSpan.TotalMinutes < 50;
		}

		/// <summary>
		/// isLoaded is cleared first so IsValid reports false until the new load callback fires.
		/// The buttons are used only by the native loader.
		/// </summary>
		public void LoadAD(GameObject gameObject, Button[] buttons)
		{
			isLoaded = false;
			switch (ADType)
			{
				case InterstitialADType.AdMobInterstial:
					LoadAdMob();
					break;
				case InterstitialADType.FBInterstial:
					LoadFBAD(gameObject, buttons);
					break;
			}
		}

		void LoadFBAD(GameObject gameObject, Button[] buttons)
		{
			switch (ADStyle)
			{
				case InterstitialADStyle.Interstial:
					LoadFBInterstial(gameObject);
					break;
				case InterstitialADStyle.FBNativeFull:
				case InterstitialADStyle.FBNativeCenter:
				case InterstitialADStyle.FBNativeCard:
					LoadFBNative(gameObject, buttons);
					break;
			}
		}

		/// <summary>
		/// Returns whether a show was started, not whether the ad actually appeared on screen.
		/// </summary>
		public bool Show()
		{
			bool success = false;
			if (ADType == InterstitialADType.AdMobInterstial)
			{
				success = ShowAdMob();
			}
			else if (ADType == InterstitialADType.FBInterstial)
			{
				success = ShowFacebook();
			}
			Debug.Log("ad try to show " + ADType + " " + success);
			return success;
		}

		/// <summary>
		/// Releases only interstitial SDK objects; a native FBNativeAD is left untouched.
		/// </summary>
		public void Hide()
		{
			if (ADType == InterstitialADType.AdMobInterstial)
			{
				DestroyAdMob();
			}
			else if (ADType == InterstitialADType.FBInterstial && ADStyle == InterstitialADStyle.Interstial)
			{
				DestroyFB();
			}
		}

		void DestroyAdMob()
		{
			if (interstitialAdMob != null)
			{
				interstitialAdMob.Destroy();
				interstitialAdMob = null;
			}
		}

		void DestroyFB()
		{
			if (interstitialFB != null)
			{
				interstitialFB.Dispose();
				interstitialFB = null;
			}
		}

		/// <summary>
		/// Sets the flag only when an immediate Show fails, and clears it when the show succeeds.
		/// </summary>
		public void ShowOnLoaded()
		{
			shouldShowOnLoaded = !Show();
		}

		// AdMob -------------------
		void LoadAdMob()
		{
			// The previous instance is destroyed first, so only one AdMob object is held and the
			// old one's handlers no longer feed this wrapper.
			DestroyAdMob();
			InterstitialAd ad = new InterstitialAd(ADKey);
			AdRequest request = new AdRequest.Builder().Build();
			ad.LoadAd(request);
			AnalyticsHelper.ReportPDEvent("admob", ADKey, "request");
			ad.OnAdLoaded += (sender, e) =>
			{
				loadedTime = DateTime.Now;
				isLoaded = true;
				if (OnADLoaded != null)
				{
					OnADLoaded(this);
				}
				// The deferred show is consumed once, then the flag is cleared.
				if (shouldShowOnLoaded)
				{
					shouldShowOnLoaded = false;
					ad.Show();
				}
				AnalyticsHelper.ReportPDEvent("admob", ADKey, "fill");
			};
			ad.OnAdFailedToLoad += (sender, e) =>
			{
				if (OnADFailedToLoad != null)
				{
					OnADFailedToLoad(this);
				}
			};
			// Destroying after close nulls the field, so IsValid and Show fail until LoadAD runs
			// again.
			ad.OnAdClosed += (sender, e) =>
			{
				if (OnADClosed != null)
				{
					OnADClosed(this);
				}
				DestroyAdMob();
			};
			ad.OnAdOpening += (sender, e) =>
			{
				if (OnADOpening != null)
				{
					OnADOpening(this);
				}
				AnalyticsHelper.ReportPDEvent("admob", ADKey, "impression");
			};
			// Leaving the application is reported to callers as a click.
			ad.OnAdLeavingApplication += (sender, e) =>
			{
				if (OnADClicked != null)
				{
					OnADClicked.Invoke(this);
				}
			};
			interstitialAdMob = ad;
		}

		// Facebook -------------------------
		void LoadFBInterstial(GameObject gameObject)
		{
			// Same single-instance rule as the AdMob loader.
			DestroyFB();
			var interstitialAd = new AudienceNetwork.InterstitialAd(ADKey);
			interstitialAd.Register(gameObject);
			interstitialAd.InterstitialAdDidLoad = () =>
			{
				loadedTime = DateTime.Now;
				isLoaded = true;
				if (OnADLoaded != null)
				{
					OnADLoaded(this);
				}
				if (shouldShowOnLoaded)
				{
					shouldShowOnLoaded = false;
					interstitialAd.Show();
				}
				AnalyticsHelper.ReportPDEvent("audience", ADKey, "fill");
			};
			interstitialAd.InterstitialAdDidFailWithError = (string error) =>
			{
				if (OnADFailedToLoad != null)
				{
					OnADFailedToLoad(this);
				}
			};
			interstitialAd.InterstitialAdWillLogImpression = () =>
			{
				if (OnADOpening != null)
				{
					OnADOpening(this);
				}
				AnalyticsHelper.ReportPDEvent("audience", ADKey, "impression");
			};
			// The Interstitial Ad was closed.
			interstitialAd.InterstitialAdDidClose = () =>
			{
				if (OnADClosed != null)
				{
					OnADClosed(this);
				}
				// Disposed after close, like AdMob, so a reload is required before the next show.
				DestroyFB();
			};
			interstitialAd.InterstitialAdDidClick = () =>
			{
				if (OnADClicked != null)
				{
					OnADClicked(this);
				}
			};
			interstitialAd.LoadAd();
			AnalyticsHelper.ReportPDEvent("audience", ADKey, "request");
			this.interstitialFB = interstitialAd;
		}

		/// <summary>
		/// No close event is wired and shouldShowOnLoaded is not consulted. Presenting the native
		/// content is left to whoever reads FBNativeAD.
		/// </summary>
		void LoadFBNative(GameObject gameObject, Button[] buttons)
		{
			NativeAD ad = new NativeAD(ADKey);
			ad.OnADLoaded = () =>
			{
				loadedTime = DateTime.Now;
				isLoaded = true;
				if (OnADLoaded != null)
				{
					OnADLoaded(this);
				}
			};
			ad.OnADFailedToLoad = () =>
			{
				if (OnADFailedToLoad != null)
				{
					OnADFailedToLoad(this);
				}
			};
			ad.OnADWillLogImpression = () =>
			{
				if (OnADOpening != null)
				{
					OnADOpening(this);
				}
			};
			ad.OnADClicked = () =>
			{
				if (OnADClicked != null)
				{
					OnADClicked(this);
				}
			};
			ad.LoadAD(gameObject, buttons);
			this.FBNativeAD = ad;
		}

		bool ShowAdMob()
		{
			if (interstitialAdMob != null && interstitialAdMob.IsLoaded())
			{
				interstitialAdMob.Show();
				return true;
			}
			return false;
		}

		/// <summary>
		/// For the FB interstitial style, it shows whenever an instance exists, without checking
		/// isLoaded. For native styles, it returns true without any action here.
		/// </summary>
		bool ShowFacebook()
		{
			if (ADStyle == InterstitialADStyle.Interstial)
			{
				if (interstitialFB != null)
				{
					Debug.Log("ad(FB) is shown, and it's valid " + interstitialFB.IsValid());
					interstitialFB.Show();
					return true;
				}
			}
			else if (ADStyle == InterstitialADStyle.FBNativeFull
				|| ADStyle == InterstitialADStyle.FBNativeCenter
				|| ADStyle == InterstitialADStyle.FBNativeCard)
			{
				return true;
			}
			return false;
		}
	}
}
