/*
 * Wraps one banner from either AdMob or Audience Network, chosen by BannerADType, and dispatches
 * Load, Show and Hide to that network. Any other type creates no view, and those calls then do
 * nothing. The expected order is construct, Load, then Show once loadedHandler fires, and Destroy
 * when done. The AdMob view is created in the constructor and hidden right after the request,
 * while the Audience view is rebuilt on each Load.
 */
using UnityEngine;
using GoogleMobileAds.Api;
using AudienceNetwork;

namespace IxriTra{
	public class BannerAD {
		public ADEventHandler loadedHandler; 
		public ADEventHandler failedHandler;

		BannerView bannerView;
		AdView adView;

		public string adKey;
		BannerADType adType;

		/// <summary>
		/// key_style from the config is cast straight to BannerADType.
		/// </summary>
		public BannerAD(AD ad) : this(ad.key, (BannerADType)ad.key_style)
		{			
		}

		public BannerAD(string bannerADKey, BannerADType adType)
		{
			this.adType = adType;
			adKey = bannerADKey;
			if (adType == BannerADType.AdMobBanner) {
				InitAdMob ();
			}else if (adType == BannerADType.FBBanner) {
				InitFBBanner ();
			}
		}

		/// <summary>
		/// Null-checks and clears each view, so calls after the first do nothing.
		/// </summary>
		public void Destroy(){
			if (bannerView != null) {
				bannerView.Destroy ();
				bannerView = null;
			}
			if (adView != null) {
				adView.Dispose ();
				adView = null;
			}
		}

		public void Load(GameObject gameObject){
			if (adType == BannerADType.AdMobBanner) {
				LoadAdMobBanner ();
			}else if (adType == BannerADType.FBBanner) {
				LoadFBBanner (gameObject);
			}
		}
		public void Hide(){
			if (adType == BannerADType.AdMobBanner) {
				HideAdMobBanner();
			}else if (adType == BannerADType.FBBanner) {
				HideFBBanner ();
			}
		}
		public void Show(){
			if (adType == BannerADType.AdMobBanner) {
				ShowAdMobBanner();
			}else if (adType == BannerADType.FBBanner) {
				ShowFBBanner ();
			}			
		}
		/** admob banner **/
		private void InitAdMob(){
			// Smart banner anchored to the bottom of the screen.
			bannerView = new BannerView (adKey, GoogleMobileAds.Api.AdSize.SmartBanner, AdPosition.Bottom);
			bannerView.OnAdLoaded += (object sender, System.EventArgs e) => {
				if (loadedHandler != null) 
				{
					loadedHandler ();
				}
				AnalyticsHelper.ReportPDEvent ("admob", adKey, "fill");
			};
			bannerView.OnAdFailedToLoad += (object sender, AdFailedToLoadEventArgs e) => {
				if (failedHandler != null) 
				{
					failedHandler ();
				}
				Debug.Log("admob banner " + adKey + " load failed");
			};
			// An opening is reported to ADBehavior as a click.
			bannerView.OnAdOpening += (object sender, System.EventArgs e) => {
				ADBehavior.instance.ADDidClick();
				AnalyticsHelper.ReportPDEvent ("admob", adKey, "impression");
			};
		}
		private void LoadAdMobBanner(){
			var request = new AdRequest.Builder ().Build ();
			bannerView.LoadAd (request);
			// Hidden right after the request, so the banner only appears once Show is called.
			bannerView.Hide ();
			AnalyticsHelper.ReportPDEvent ("admob", adKey, "request");
		}
		private void HideAdMobBanner(){
			bannerView.Hide ();
		}
		private void ShowAdMobBanner(){
			bannerView.Show ();
		}

		/** audience banner **/
		private void InitFBBanner(){
			
		}
		private void LoadFBBanner(GameObject gameObject){
			// Disposes any earlier view so that a repeated Load leaves a single banner.
			if (adView != null) {
				adView.Dispose ();
				adView = null;
			}
			AdView fbAdView = new AdView (adKey, AudienceNetwork.AdSize.BANNER_HEIGHT_50);

			// Register the ad view for these callbacks to be invoked on the specified game object (supports prefabs)

			fbAdView.Register (gameObject);

			// Set delegates to get notified on changes
			fbAdView.AdViewDidLoad = (delegate() {
				// Uses this.adView, which is assigned before LoadAd, to place the 50-high banner
				// at the bottom: the screen height is converted to the SDK's units and 50 is
				// subtracted. It is then hidden until Show.
				adView.Show (AudienceNetwork.Utility.AdUtility.convert(Screen.height) - 50);
				HideFBBanner();
				if (loadedHandler != null) 
				{
					loadedHandler ();
				}
				AnalyticsHelper.ReportPDEvent ("audience", adKey, "fill");
			});

			fbAdView.AdViewDidFailWithError = (delegate(string error ) {
				if (failedHandler != null) 
				{
					failedHandler ();
				}
				Debug.Log("audience banner " + adKey + " load failed");
			});

			// An impression is reported to ADBehavior as a click.
			fbAdView.AdViewWillLogImpression = (delegate() {
				ADBehavior.instance.ADDidClick();
				AnalyticsHelper.ReportPDEvent ("audience", adKey, "impression");
			});

			this.adView = fbAdView;

			// initialize request
			this.adView.LoadAd ();
			AnalyticsHelper.ReportPDEvent ("audience", adKey, "request");
		}
		private void HideFBBanner(){
			if (adView != null) {
				adView.SetVisible (false);
			}
		}
		private void ShowFBBanner(){
			if (adView != null) {
				adView.SetVisible (true);
			}
		}
	}
}
