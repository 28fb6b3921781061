/*
 * Loads a placement's reward videos in priority order through FBRewardVideoAD and
 * AdMobRewardVideoAD: when one fails to load the next is tried, and the first that loads is the
 * one shown. The four callbacks are raised for whichever network is in use.
 */
using System.Linq;
using UnityEngine;

namespace IxriTra
{
	public class RewardVideoAD
	{
		static AD[] ads;
		static int current;
		static GameObject owner;

		public static ADEventHandler OnADLoaded { get; set; }
		public static ADEventHandler OnADFailedToLoad { get; set; }
		public static ADEventHandler OnADClosed { get; set; }
		public static ADEventHandler OnADRewarded { get; set; }

		public static void LoadVideoAD(ADConfig config, GameObject gameObject)
		{
			ads = config == null || config.enable == 0 || config.ads == null
				? new AD[0] : config.ads.OrderBy(ad => ad.priority).ToArray();
			current = -1;
			owner = gameObject;
			FBRewardVideoAD.OnADLoaded = AdMobRewardVideoAD.OnADLoaded = () => OnADLoaded?.Invoke();
			FBRewardVideoAD.OnADFailedToLoad = AdMobRewardVideoAD.OnADFailedToLoad = LoadNext;
			FBRewardVideoAD.OnADClosed = AdMobRewardVideoAD.OnADClosed = () => OnADClosed?.Invoke();
			FBRewardVideoAD.OnADRewarded = AdMobRewardVideoAD.OnADRewarded = () => OnADRewarded?.Invoke();
			LoadNext();
		}

		static void LoadNext()
		{
			while (++current < ads.Length)
			{
				if (ads[current].IsFaceBook())
				{
					FBRewardVideoAD.LoadVideoAD(ads[current].key, owner);
					return;
				}
				if (ads[current].IsAdmob())
				{
					AdMobRewardVideoAD.LoadVideoAD(ads[current].key);
					return;
				}
			}
			OnADFailedToLoad?.Invoke();
		}

		public static bool IsLoaded()
		{
			if (ads == null || current < 0 || current >= ads.Length)
			{
				return false;
			}
			return ads[current].IsFaceBook() ? FBRewardVideoAD.IsLoaded() : AdMobRewardVideoAD.IsLoaded();
		}

		public static void ShowVideoAD()
		{
			if (!IsLoaded())
			{
				return;
			}
			if (ads[current].IsFaceBook())
			{
				FBRewardVideoAD.ShowVideoAD();
			}
			else
			{
				AdMobRewardVideoAD.ShowVideoAD();
			}
		}
	}
}
