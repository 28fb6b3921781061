/*
 * Shared ad types of the IxriTra classes: the callback delegates, the load states, how a
 * placement's ads are loaded, the analytics view ids and the interstitial and banner kinds.
 */
namespace IxriTra
{
	public delegate void ADEventHandler();
	public delegate void InterstitialADEventHandler(InterstitialAD ad);

	public enum ADStatus
	{
		Loading,
		LoadSuccess,
		LoadFailure,
		Shown
	};

	/// <summary>
	/// Single loads only the first ad; Sequence tries the next after a failure; Concurrency loads all.
	/// </summary>
	public enum ADLoadType
	{
		Single,
		Sequence,
		Concurrency
	};

	/// <summary>
	/// View ids passed to AnalyticsHelper.ReportPDOnImpression.
	/// </summary>
	public enum ADType
	{
		flip_video = 17,
		interstitial_ad
	};

	public enum InterstitialADType
	{
		Unknown,
		AdMobInterstial,
		FBInterstial
	};

	public enum InterstitialADStyle
	{
		Interstial,
		FBNativeFull,
		FBNativeCenter,
		FBNativeCard
	};

	/// <summary>
	/// A banner's key style is the number of its network in ADNetworkType.
	/// </summary>
	public enum BannerADType
	{
		FBBanner = ADNetworkType.AudienceNetwork,
		AdMobBanner = ADNetworkType.Admob
	};
}
