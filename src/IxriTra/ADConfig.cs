/*
 * Reads ad placement settings from a JSON file in the app's persistent data path into ADConfigs,
 * and ADControl exposes one accessor per placement. Most accessors re-read the file on each call,
 * so a changed file takes effect on the next request. They return null when the remove-ads
 * purchase is unlocked, the file is missing or unparsable, or the placement is disabled or empty.
 * The launch, magic video, flip reward and play menu accessors return built-in default keys in
 * some of those cases instead. The ceiling placement is handed to CeilingADStrategy, which builds
 * its list from ceiling_1 to ceiling_6.
 */
using System.IO;
using UnityEngine;

namespace IxriTra{
	/// <summary>
	/// JsonUtility matches these field names to JSON keys, so renaming a field stops that placement
	/// from being read.
	/// </summary>
	[System.Serializable]
	public class ADConfigs{
		public ADConfig launch;
		public ADConfig new_game; 
		public ADConfig game_win; 
		public ADConfig play_banner;
		public ADConfig play_menu;
		public ADConfig app_resume;

		public ADConfig magic_video;

		public ADConfig ceiling;

		public ADConfig ceiling_1;
		public ADConfig ceiling_2;
		public ADConfig ceiling_3;
		public ADConfig ceiling_4;
		public ADConfig ceiling_5;
		public ADConfig ceiling_6;

		public ADConfig flip_card;
		public ADConfig quit_game;
		public ADConfig flip_reward;

		public ADConfig first_flip_reward;
		
	}

	[System.Serializable]
	public class ADConfig{
		/// <summary>
		/// The accessors treat 0 as disabled and any other value as enabled.
		/// </summary>
		public int enable;
		public int style;
		/// <summary>
		/// CachableInterstitialAD reads this as how many of the highest-priority entries count as a
		/// usable cache, and CeilingADStrategy sets it to the number of ads.
		/// </summary>
		public int load_type;
		public int display_interval;
		public AD[] ads;
	}

	[System.Serializable]
	public class AD{
		/// <summary>
		/// Holds an ADNetworkType value cast to int, which IsFaceBook and IsAdmob compare against.
		/// </summary>
		public int ad_network;
		public string key;
		/// <summary>
		/// CachableInterstitialAD sorts ascending on this, so 1 loads and shows before 2.
		/// </summary>
		public int priority;
		public int weight;
		/// <summary>
		/// Callers cast this to ADKeyStyleType, BannerADType or an interstitial style, depending on
		/// the ad kind.
		/// </summary>
		public int key_style;

		/// <summary>
		/// Leaves weight and key_style at 0.
		/// </summary>
		public AD(int network, string key, int priority){
			this.ad_network = network;
			this.key = key;
			this.priority = priority;
		}

		public bool IsFaceBook(){
			return ad_network == (int)ADNetworkType.AudienceNetwork;
		}
		public bool IsAdmob(){
			return ad_network == (int)ADNetworkType.Admob;
		}
		
	}
	public class ADControl{
		private const string AD_PATH = "/adsconfig.json";
		private static ADConfigs configs;

		/// <summary>
		/// Runs once, on the first use of ADControl, but most accessors reload configs anyway
		/// through IsConfigLoaded.
		/// </summary>
		static ADControl(){
			configs = LoadADConfigs ();
		}
		/// <summary>
		/// Returns the key_style of the first Audience Network entry whose style is not
		/// Interstitial, or None if there is no such entry. For example, ads [AdMob style 2, FB
		/// Interstitial, FB style 3] give 3.
		/// </summary>
		public static ADKeyStyleType HighestNativeKeyStyle(ADConfig adConfig){
			if (adConfig.enable == 0 || adConfig.ads == null || adConfig.ads.Length == 0) {
				return ADKeyStyleType.None;
			}
			ADKeyStyleType result = ADKeyStyleType.None;
			foreach (AD ad in adConfig.ads) {
				if (ad.IsFaceBook () && ad.key_style != (int)ADKeyStyleType.Interstitial) {
					result = (ADKeyStyleType)ad.key_style;	
					break;
				}
			}
			return result;
		}

		public static ADConfig LaunchADConfig(){
			if (IAPHelper.IsRemoveAdsUnlocked()) {
				return null;
			}
			// Suppresses the launch ad on the very first launch, before any config is consulted.
			if (UserActiveInfo.IsFirstLaunch()) {
				return null;
			}

			bool loaded = IsConfigLoaded ();
			// If no usable launch config exists, a single default AdMob entry is returned instead
			// of null.
			if (!loaded || configs == null || configs.launch == null || configs.launch.ads == null || configs.launch.enable == 0) {
				AD[] ads = new AD[] { new AD ((int)ADNetworkType.Admob, "YOUR_ADMOB_LAUNCH_AD_UNIT_ID", 1) };
				return new ADConfig () { enable = 1
					, ads = ads };
			}

			return configs.launch;
		}

		public static ADConfig MagicRewardADConfig(){
			// Reloads directly, without the remove-ads check, so this reward placement stays
			// available after that purchase. The fallback tries Audience Network first (priority
			// 1), then AdMob (priority 2).
			configs = LoadADConfigs ();
			if (configs == null || configs.magic_video == null || configs.magic_video.ads == null) {
				AD[] ads = new AD[] { new AD ((int)ADNetworkType.AudienceNetwork, "YOUR_FB_MAGIC_VIDEO_PLACEMENT_ID", 1),
					new AD ((int)ADNetworkType.Admob, "YOUR_ADMOB_MAGIC_VIDEO_AD_UNIT_ID", 2)
				};
				return new ADConfig () { enable = 1
					, ads = ads };
			}

			return configs.magic_video;
		}

		public static ADConfig FirstFlipRewardADConfig() {
			if (IAPHelper.IsRemoveAdsUnlocked()) {
				return null;
			}

			if (!PlatformUtility.IsFlipVideoEnabled()){
				return null;
			}

			bool loaded = IsConfigLoaded ();
			// The fallback puts Audience Network at priority 1 and Unity Ads at priority 2.
			if (!loaded || configs.first_flip_reward == null || configs.first_flip_reward.ads == null) {
				AD[] ads = new AD[] { new AD ((int)ADNetworkType.AudienceNetwork, "YOUR_FB_FIRST_FLIP_REWARD_PLACEMENT_ID", 1),
					new AD ((int)ADNetworkType.UnityAds, "flip_reward_video", 2) 
				};
				return new ADConfig () { enable = 1
					, ads = ads };
			}
			return configs.first_flip_reward;
		}

		public static ADConfig FlipRewardADConfig() {
			if (IAPHelper.IsRemoveAdsUnlocked()) {
				return null;
			}

			if (!PlatformUtility.IsFlipVideoEnabled()){
				return null;
			}

			bool loaded = IsConfigLoaded ();
			if (!loaded || configs.flip_reward == null || configs.flip_reward.ads == null) {
				AD[] ads = new AD[] { new AD ((int)ADNetworkType.AudienceNetwork, "YOUR_FB_FLIP_REWARD_PLACEMENT_ID", 1),
					new AD ((int)ADNetworkType.UnityAds, "flip_reward_video", 2) 
				};
				return new ADConfig () { enable = 1
					, ads = ads };
			}
			return configs.flip_reward;
		}

		public static ADConfig CeilingADConfig(){
			// IsConfigLoaded refreshes configs, so the strategy always gets the current file.
			if (!IsConfigLoaded ()) {
				return null;
			}
			return CeilingADStrategy.GetCeilingADConfig (configs);
		}

		public static ADConfig NewGameADConfig(){
			if (!IsConfigLoaded () || configs.new_game == null || configs.new_game.enable == 0 
				|| configs.new_game.ads == null || configs.new_game.ads.Length == 0) {
				return null;
			}
			return configs.new_game;
		}

		public static ADConfig PlayBannerADConfig(){
			if (!IsConfigLoaded () || configs.play_banner == null || configs.play_banner.ads == null || configs.play_banner.enable == 0) {
				return null;
			}
			return configs.play_banner;
		}

		public static string DefaultBannerNativeKey(){
			return "YOUR_FB_DEFAULT_BANNER_NATIVE_PLACEMENT_ID";
		}

		public static string PlayBannerAdMobKey(){
			if (!IsConfigLoaded () || configs.play_banner == null || configs.play_banner.ads == null || configs.play_banner.enable == 0) {
				return null;
			}

			// Returns the key of the first AdMob entry, or null if the banner lists none.
			foreach (AD ad in configs.play_banner.ads) {
				if (ad.IsAdmob()) {
					return ad.key;
				}
			}

			return null;
		}

		public static ADConfig GameWinADConfig(){
			if (!IsConfigLoaded () || configs.game_win == null || configs.game_win.ads == null || configs.game_win.enable == 0 || configs.game_win.ads.Length == 0) {
				return null;
			}
			return configs.game_win;
		}

		public static ADConfig QuitGameADConfig(){
			// Unlike the other accessors, this one does not check enable.
			if (!IsConfigLoaded () || configs.quit_game == null || configs.quit_game.ads == null || configs.quit_game.ads.Length == 0) {
				return null;
			}
			return configs.quit_game;
		}

		public static ADConfig AppResumeADConfig(){
			bool loaded = IsConfigLoaded ();
			if (!loaded) {
				return null;
			}
			if (configs.app_resume == null || configs.app_resume.ads == null || configs.app_resume.enable == 0) {
				return null;
			}

			return configs.app_resume;
		}

		public static string PlayMenuKey(){
			if (IAPHelper.IsRemoveAdsUnlocked()) {
				return null;
			}
			bool loaded = IsConfigLoaded ();
			// When no usable config exists a default key is returned, but a present config with no
			// Audience Network entry yields null.
			if (!loaded || configs.play_menu == null || configs.play_menu.ads == null || configs.play_menu.enable == 0) {
				return "YOUR_FB_PLAY_MENU_PLACEMENT_ID";
			}
			foreach (AD ad in configs.play_menu.ads) {
				if (ad.IsFaceBook()) {
					return ad.key;
				}
			}
			return null;
		}

		public static ADConfig FlipCardADConfig(){
			if (!IsConfigLoaded () || configs.flip_card == null || configs.flip_card.ads == null 
				|| configs.flip_card.enable == 0 || configs.flip_card.ads.Length == 0) {
				return null;
			}

			return configs.flip_card;
		}


		/// <summary>
		/// Any read or parse exception is swallowed and reported as null, which callers handle like
		/// a missing file.
		/// </summary>
		private static ADConfigs LoadADConfigs(){
			if (File.Exists (Application.persistentDataPath + AD_PATH)) {
				try{
					string adJson = File.ReadAllText (Application.persistentDataPath + AD_PATH);
					return JsonUtility.FromJson<ADConfigs> (adJson);
				}catch{
				}
			} 
			return null;
		}
		/// <summary>
		/// The remove-ads check comes first, so after the purchase the file is not read and configs
		/// keeps its previous value. Otherwise configs is replaced on every call.
		/// </summary>
		private static bool IsConfigLoaded(){
			if (IAPHelper.IsRemoveAdsUnlocked()) {
				return false;
			}
			configs = LoadADConfigs ();
			return configs != null;
		}
	}
}
