// Stand-in for the Audience Network SDK classes (AudienceNetwork, AudienceNetwork.Utility): banner views,
// interstitials, native ads and rewarded videos that load and show as AdRuntime.cs describes, with the
// callback types of AudienceNetworkTypes.cs. Callbacks reach a registered object only while it lives. A native
// ad carries a title, social context and call to action made from its placement id and blank icon
// (128 by 128) and cover (1200 by 628) images; it logs its impression on the first frame its impression object
// and one of its buttons are on screen, and a tap on one of its buttons is its click.
using System.Collections;
using System.Linq;
using AdStandIn;
using UnityEngine;
using UnityEngine.UI;

namespace AudienceNetwork
{
	public class AdView
	{
		readonly Slot slot;
		bool visible;

		public AdView(string placementId, AdSize size)
		{
			slot = new Slot("Audience Network", "banner (" + size + ")", placementId);
		}

		public FBAdViewBridgeCallback AdViewDidLoad { get; set; }
		public FBAdViewBridgeErrorCallback AdViewDidFailWithError { get; set; }
		public FBAdViewBridgeCallback AdViewWillLogImpression { get; set; }

		public void Register(GameObject gameObject) { slot.Receiver(gameObject); }

		public void LoadAd()
		{
			slot.Load(() =>
			{
				slot.Watch(() => visible, () => AdViewWillLogImpression?.Invoke());
				AdViewDidLoad?.Invoke();
			}, error => AdViewDidFailWithError?.Invoke(error));
		}

		/// <summary>Puts a loaded banner up, y points from the top of the screen.</summary>
		public bool Show(double y)
		{
			if (!slot.Loaded) return false;
			visible = true;
			return true;
		}

		public void SetVisible(bool visible) { this.visible = visible; }
		public void Dispose() { slot.End(); }
	}

	public class InterstitialAd
	{
		readonly Slot slot;

		public InterstitialAd(string placementId)
		{
			slot = new Slot("Audience Network", "interstitial", placementId);
		}

		public FBInterstitialAdBridgeCallback InterstitialAdDidLoad { get; set; }
		public FBInterstitialAdBridgeErrorCallback InterstitialAdDidFailWithError { get; set; }
		public FBInterstitialAdBridgeCallback InterstitialAdWillLogImpression { get; set; }
		public FBInterstitialAdBridgeCallback InterstitialAdDidClose { get; set; }
		/// <summary>Called when the ad is tapped; nothing here is drawn, so nothing taps it.</summary>
		public FBInterstitialAdBridgeCallback InterstitialAdDidClick { get; set; }

		public void Register(GameObject gameObject) { slot.Receiver(gameObject); }

		public void LoadAd()
		{
			slot.Load(() => InterstitialAdDidLoad?.Invoke(), error => InterstitialAdDidFailWithError?.Invoke(error));
		}

		public bool IsValid() { return slot.Loaded; }

		public bool Show()
		{
			return slot.Show(AdRunner.ShowSeconds, () => InterstitialAdWillLogImpression?.Invoke(), null,
				() => InterstitialAdDidClose?.Invoke());
		}

		public void Dispose() { slot.End(); }
	}

	public class RewardedVideoAd
	{
		readonly Slot slot;

		public RewardedVideoAd(string placementId)
		{
			slot = new Slot("Audience Network", "rewarded video", placementId);
		}

		public FBRewardedVideoAdBridgeCallback RewardedVideoAdDidLoad { get; set; }
		public FBRewardedVideoAdBridgeErrorCallback RewardedVideoAdDidFailWithError { get; set; }
		public FBRewardedVideoAdBridgeCallback rewardedVideoAdWillLogImpression { get; set; }
		public FBRewardedVideoAdBridgeCallback RewardedVideoAdComplete { get; set; }
		/// <summary>Called when the video is tapped; nothing here is drawn, so nothing taps it.</summary>
		public FBRewardedVideoAdBridgeCallback rewardedVideoAdDidClick { get; set; }
		public FBRewardedVideoAdBridgeCallback rewardedVideoAdDidClose { get; set; }

		public void Register(GameObject gameObject) { slot.Receiver(gameObject); }

		public void LoadAd()
		{
			slot.Load(() => RewardedVideoAdDidLoad?.Invoke(), error => RewardedVideoAdDidFailWithError?.Invoke(error));
		}

		public bool Show()
		{
			return slot.Show(AdRunner.VideoSeconds, () => rewardedVideoAdWillLogImpression?.Invoke(),
				() => RewardedVideoAdComplete?.Invoke(), () => rewardedVideoAdDidClose?.Invoke());
		}

		public void Dispose() { slot.End(); }
	}

	public class NativeAd
	{
		const int IconSize = 128, CoverWidth = 1200, CoverHeight = 628;
		readonly string placementId;
		readonly Slot slot;
		GameObject impressionObject;
		Button[] buttons;

		public NativeAd(string placementId)
		{
			this.placementId = placementId;
			slot = new Slot("Audience Network", "native ad", placementId);
		}

		public FBNativeAdBridgeCallback NativeAdDidLoad { get; set; }
		public FBNativeAdBridgeErrorCallback NativeAdDidFailWithError { get; set; }
		public FBNativeAdBridgeCallback NativeAdWillLogImpression { get; set; }
		public FBNativeAdBridgeCallback NativeAdDidClick { get; set; }

		public string Title { get; private set; }
		public string SocialContext { get; private set; }
		public string CallToAction { get; private set; }
		public string IconImageURL { get; private set; }
		public string CoverImageURL { get; private set; }
		public Sprite IconImage { get; private set; }
		public Sprite CoverImage { get; private set; }

		/// <summary>The impression counts once gameObject and one of the buttons are on screen; the buttons' taps are clicks.</summary>
		public void RegisterGameObjectForImpression(GameObject gameObject, Button[] clickableButtons)
		{
			Unregister();
			impressionObject = gameObject;
			buttons = clickableButtons == null ? new Button[0] : clickableButtons.Where(b => b != null).ToArray();
			foreach (Button b in buttons) b.onClick.AddListener(Clicked);
		}

		public void LoadAd()
		{
			slot.Load(() =>
			{
				Title = "Ad " + placementId;
				SocialContext = "Sponsored by " + placementId;
				CallToAction = "Learn More";
				IconImageURL = "native-ad:" + placementId + "/icon";
				CoverImageURL = "native-ad:" + placementId + "/cover";
				slot.Watch(OnScreen, () => NativeAdWillLogImpression?.Invoke());
				NativeAdDidLoad?.Invoke();
			}, error => NativeAdDidFailWithError?.Invoke(error));
		}

		public bool IsValid() { return slot.Loaded; }

		/// <summary>Gives IconImage a blank image a frame later; nothing is fetched.</summary>
		public IEnumerator LoadIconImage(string url)
		{
			if (string.IsNullOrEmpty(url)) yield break;
			yield return null;
			IconImage = Blank(url, IconSize, IconSize);
		}

		/// <summary>Gives CoverImage a blank image a frame later; nothing is fetched.</summary>
		public IEnumerator LoadCoverImage(string url)
		{
			if (string.IsNullOrEmpty(url)) yield break;
			yield return null;
			CoverImage = Blank(url, CoverWidth, CoverHeight);
		}

		public void Dispose()
		{
			slot.End();
			Unregister();
		}

		static Sprite Blank(string name, int width, int height)
		{
			var texture = new Texture2D(width, height) { name = name };
			return Sprite.Create(texture, new Rect(0, 0, width, height), new Vector2(0.5f, 0.5f));
		}

		bool OnScreen()
		{
			if (impressionObject == null || !impressionObject.activeInHierarchy) return false;
			return buttons.Length == 0 || buttons.Any(b => b != null && b.gameObject.activeInHierarchy
				&& b.transform.lossyScale.x != 0 && b.transform.lossyScale.y != 0);
		}

		void Clicked()
		{
			if (slot.Loaded) slot.Report("clicked", () => NativeAdDidClick?.Invoke());
		}

		void Unregister()
		{
			if (buttons != null)
				foreach (Button b in buttons) if (b != null) b.onClick.RemoveListener(Clicked);
			buttons = null;
			impressionObject = null;
		}
	}
}

namespace AudienceNetwork.Utility
{
	public static class AdUtility
	{
		/// <summary>Screen pixels to the density-independent points (160 an inch) that AdView.Show takes.</summary>
		public static double convert(double pixels) { return pixels * 160 / Screen.dpi; }
	}
}
