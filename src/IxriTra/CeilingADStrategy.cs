/*
 * Builds the tiered ceiling interstitial list from up to six level configs, centred on the level
 * that last filled. That level index is kept in PlayerPrefs. GetCeilingADConfig parses the levels
 * and keeps them in configLevels. UpdateLastHighestFillAD then maps a filled key back to its level
 * index, which is why it needs a prior GetCeilingADConfig call. A non-empty flat ceiling config
 * takes precedence over the levels.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace IxriTra{
	public class CeilingADStrategy{
		const string PREF_TOTAL_LEVEL = "ceiling_total_level";
		const string PREF_MAX_LEVEL = "ceiling_max_lvl_idx";
		static int totalLevels;
		static int lastMaxLevelIndex;

		static List<ADConfig> configLevels;

		/// <summary>
		/// Restores the saved level count and index. An index of -1 means no fill has been
		/// recorded.
		/// </summary>
		static CeilingADStrategy(){
			lastMaxLevelIndex = -1;
			totalLevels = PlayerPrefs.GetInt (PREF_TOTAL_LEVEL, 0);
			lastMaxLevelIndex = PlayerPrefs.GetInt (PREF_MAX_LEVEL, -1);
		}

		public static void UpdateLastHighestFillAD(string adKey){
			// A null key, or levels not yet parsed, resets the index to -1 and saves it. A key
			// that is not found leaves the index unchanged.
			if (adKey == null || configLevels == null) {
				lastMaxLevelIndex = -1;
				SaveCurrentFillLevel ();
				return;
			}
			// Searches levels from lowest to highest, so the first level containing the key wins.
			for (int i = 0; i < configLevels.Count; i++) {
				ADConfig levelAd = configLevels [i];
				foreach (AD ad in levelAd.ads) {
					if (adKey.Equals (ad.key)) {
						lastMaxLevelIndex = i;
						SaveCurrentFillLevel ();

						Debug.Log ("last max: " + i);
						return;
					}
				}
			}

		}
		public static ADConfig GetCeilingADConfig(ADConfigs configs){
			if (configs.ceiling != null && configs.ceiling.ads != null) {
				return configs.ceiling;
			}
			configLevels = ParseLevels (configs);
			if (configLevels == null || configLevels.Count == 0) {
				return null;
			}

			// update total levels
			if (totalLevels != configLevels.Count) {
				totalLevels = configLevels.Count;
				lastMaxLevelIndex = -1;
			}
			if (lastMaxLevelIndex >= totalLevels){
				lastMaxLevelIndex = -1;
			}
            
			ADConfig result = new ADConfig ();
			// With no recorded fill, the first ad of every level is used. Four levels give four
			// ads.
			if (lastMaxLevelIndex < 0) {
				result.ads = new AD[totalLevels];
				for (int i = 0; i < totalLevels; i++) {
					result.ads [i] = configLevels [i].ads [0];
				}
			} else {
				//  extract 4 ads from last 3 levels, include current level
				List<AD> last3Levels = new List<AD> ();
				if (lastMaxLevelIndex > 1) {
					ADConfig config = configLevels [lastMaxLevelIndex - 2];
					if (config.ads.Length > 0) {
						last3Levels.Add (config.ads [config.ads.Length - 1]);
					}
				}
				if (lastMaxLevelIndex > 0) {
					ADConfig config = configLevels [lastMaxLevelIndex - 1];
					int ct = config.ads.Length;
					if (ct > 0) {
						last3Levels.Add (config.ads [ct - 1]);
					}
				}
				ADConfig lastLevelConfig = configLevels [lastMaxLevelIndex];
				const int last3Count = 4;
				int thisRemainCt = last3Count - last3Levels.Count;
				if (lastLevelConfig.ads.Length <= thisRemainCt) {
					last3Levels.AddRange (lastLevelConfig.ads);
				}else{
					last3Levels.Add (lastLevelConfig.ads [0]);
					if (lastLevelConfig.ads.Length >= 2){
						// The integer Random.Range excludes the upper bound, so this picks an
						// index from 1 to Length-1.
						int thirdIndex = Random.Range (1, lastLevelConfig.ads.Length);
						last3Levels.Add (lastLevelConfig.ads [thirdIndex]);
					}
				}

				// add next one
				if (lastMaxLevelIndex + 1 < configLevels.Count){
					ADConfig nextLevelConfig = configLevels [lastMaxLevelIndex + 1];
					if (nextLevelConfig.ads.Length > 0) {
						last3Levels.Add (nextLevelConfig.ads [0]);
					}
				}

				result.ads = last3Levels.ToArray ();
			} 
			result.enable = 1;
			// Setting load_type to the count makes every returned ad count as a top slot in
			// CachableInterstitialAD.
			result.load_type = result.ads.Length;
			for (int i = 0; i < result.ads.Length; i++) {
				AD ad = result.ads[i];
				// Overwrites the parsed priority of these AD objects with their 1-based position
				// in the list.
				ad.priority = i + 1;
			}
			return result;
		}

		/// <summary>
		/// Empty levels are skipped, so indexes count non-empty levels only. If ceiling_2 is empty,
		/// ceiling_3 becomes index 1.
		/// </summary>
		private static List<ADConfig> ParseLevels(ADConfigs configs){
			if (configs == null) {
				return null;
			}
			List<ADConfig> result = new List<ADConfig>();
			if (ShouldAddLevel (configs.ceiling_1)) {
				result.Add (configs.ceiling_1);
			}
			if (ShouldAddLevel (configs.ceiling_2)) {
				result.Add (configs.ceiling_2);
			}
			if (ShouldAddLevel (configs.ceiling_3)) {
				result.Add (configs.ceiling_3);
			}
			if (ShouldAddLevel (configs.ceiling_4)) {
				result.Add (configs.ceiling_4);
			}
			if (ShouldAddLevel (configs.ceiling_5)) {
				result.Add (configs.ceiling_5);
			}
			if (ShouldAddLevel (configs.ceiling_6)) {
				result.Add (configs.ceiling_6);
			}
			return result;
		}

		private static bool ShouldAddLevel(ADConfig config){
			return config != null && config.ads != null && config.ads.Length > 0;
		}
		
		/// <summary>
		/// Saves both values so the static constructor can detect a level-count change on the next
		/// run.
		/// </summary>
		private static void SaveCurrentFillLevel(){
			PlayerPrefs.SetInt (PREF_TOTAL_LEVEL, totalLevels);
			PlayerPrefs.SetInt (PREF_MAX_LEVEL, lastMaxLevelIndex);
			PlayerPrefs.Save ();
		}
	}
}
