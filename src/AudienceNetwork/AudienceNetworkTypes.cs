/*
 * Declares the delegate types the Audience Network SDK bridges use for banner, interstitial,
 * native and rewarded-video ads. It also holds the ad size options and an internal settings
 * interface. Each ad kind pairs a public callback, either parameterless or taking an error string,
 * with an internal variant that also carries an int uniqueId. Native ads add a validation callback
 * that reports success as a bool.
 */
namespace AudienceNetwork
{
	public enum AdSize
	{
		BANNER_HEIGHT_50,
		BANNER_HEIGHT_90,
		RECTANGLE_HEIGHT_250
	};

	public delegate void FBAdViewBridgeCallback();
	public delegate void FBAdViewBridgeErrorCallback(string error);
	internal delegate void FBAdViewBridgeErrorExternalCallback(int uniqueId, string error);
	internal delegate void FBAdViewBridgeExternalCallback(int uniqueId);

	public delegate void FBInterstitialAdBridgeCallback();
	public delegate void FBInterstitialAdBridgeErrorCallback(string error);
	internal delegate void FBInterstitialAdBridgeErrorExternalCallback(int uniqueId, string error);
	internal delegate void FBInterstitialAdBridgeExternalCallback(int uniqueId);

	public delegate void FBNativeAdBridgeCallback();
	public delegate void FBNativeAdBridgeErrorCallback(string error);
	internal delegate void FBNativeAdBridgeErrorExternalCallback(int uniqueId, string error);
	internal delegate void FBNativeAdBridgeExternalCallback(int uniqueId);
	public delegate void FBNativeAdHandlerValidationCallback(bool success);

	public delegate void FBRewardedVideoAdBridgeCallback();
	public delegate void FBRewardedVideoAdBridgeErrorCallback(string error);
	internal delegate void FBRewardedVideoAdBridgeErrorExternalCallback(int uniqueId, string error);
	internal delegate void FBRewardedVideoAdBridgeExternalCallback(int uniqueId);

	/// <summary>
	/// Internal settings contract; implementations register test device ids and set a URL prefix.
	/// </summary>
	internal interface IAdSettingsBridge
	{
		void addTestDevice(string deviceID);
		void setUrlPrefix(string urlPrefix);
	}
}
