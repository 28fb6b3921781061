// Stand-in for Google Mobile Ads (GoogleMobileAds.Api): banner, interstitial and rewarded video ads that load
// and show as AdRuntime.cs describes. A banner is up unless hidden and raises OnAdOpening (its impression) on the
// first frame it is up after a load; an interstitial raises OnAdOpening, stays a second and raises OnAdClosed;
// the rewarded video raises OnAdOpening, plays, raises OnAdRewarded and then OnAdClosed. A failed load raises
// OnAdFailedToLoad with the error in Message.
using System;
using AdStandIn;

namespace GoogleMobileAds.Api
{
	public class AdRequest
	{
		AdRequest() { }

		public class Builder
		{
			public AdRequest Build() { return new AdRequest(); }
		}
	}

	public class AdSize
	{
		public static readonly AdSize SmartBanner = new AdSize("smart banner");
		readonly string label;
		AdSize(string label) { this.label = label; }
		public override string ToString() { return label; }
	}

	public enum AdPosition { Bottom }

	public class AdFailedToLoadEventArgs : EventArgs
	{
		public string Message { get; set; }
	}

	public class Reward : EventArgs
	{
		public string Type { get; set; }
		public double Amount { get; set; }
	}

	public class BannerView
	{
		readonly Slot slot;
		bool visible = true;

		public BannerView(string adUnitId, AdSize adSize, AdPosition position)
		{
			slot = new Slot("Google Mobile Ads", "banner (" + adSize + ", " + position + ")", adUnitId);
		}

		public event EventHandler<EventArgs> OnAdLoaded;
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
		public event EventHandler<EventArgs> OnAdOpening;

		public void LoadAd(AdRequest request)
		{
			slot.Load(() =>
			{
				slot.Watch(() => visible, () => OnAdOpening?.Invoke(this, EventArgs.Empty));
				OnAdLoaded?.Invoke(this, EventArgs.Empty);
			}, error => OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs { Message = error }));
		}

		public void Show() { visible = true; }
		public void Hide() { visible = false; }
		public void Destroy() { slot.End(); }
	}

	public class InterstitialAd
	{
		readonly Slot slot;

		public InterstitialAd(string adUnitId)
		{
			slot = new Slot("Google Mobile Ads", "interstitial", adUnitId);
		}

		public event EventHandler<EventArgs> OnAdLoaded;
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
		public event EventHandler<EventArgs> OnAdOpening;
		public event EventHandler<EventArgs> OnAdClosed;
		/// <summary>Raised when a tap on the ad leaves the game; nothing here is drawn, so nothing taps it.</summary>
		public event EventHandler<EventArgs> OnAdLeavingApplication { add { } remove { } }

		public void LoadAd(AdRequest request)
		{
			slot.Load(() => OnAdLoaded?.Invoke(this, EventArgs.Empty),
				error => OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs { Message = error }));
		}

		public bool IsLoaded() { return slot.Loaded; }

		public void Show()
		{
			slot.Show(AdRunner.ShowSeconds, () => OnAdOpening?.Invoke(this, EventArgs.Empty), null,
				() => OnAdClosed?.Invoke(this, EventArgs.Empty));
		}

		public void Destroy() { slot.End(); }
	}

	public class RewardBasedVideoAd
	{
		static RewardBasedVideoAd instance;
		readonly Slot slot = new Slot("Google Mobile Ads", "rewarded video", null);

		RewardBasedVideoAd() { }

		public static RewardBasedVideoAd Instance { get { return instance ?? (instance = new RewardBasedVideoAd()); } }

		public event EventHandler<EventArgs> OnAdLoaded;
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
		public event EventHandler<EventArgs> OnAdOpening;
		public event EventHandler<Reward> OnAdRewarded;
		public event EventHandler<EventArgs> OnAdClosed;

		public void LoadAd(AdRequest request, string adUnitId)
		{
			if (!slot.Showing) slot.id = adUnitId;
			slot.Load(() => OnAdLoaded?.Invoke(this, EventArgs.Empty),
				error => OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs { Message = error }));
		}

		public bool IsLoaded() { return slot.Loaded; }

		public void Show()
		{
			slot.Show(AdRunner.VideoSeconds, () => OnAdOpening?.Invoke(this, EventArgs.Empty),
				() => OnAdRewarded?.Invoke(this, new Reward { Type = "reward", Amount = 1 }),
				() => OnAdClosed?.Invoke(this, EventArgs.Empty));
		}
	}
}
