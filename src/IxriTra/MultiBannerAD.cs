/*
 * Builds banner ads from a config, loads them all at once, and shows the first banner in list
 * order that loaded successfully. Each banner's load and failure handlers update a parallel status
 * list at the index captured when the banner was created. If Show was called before any banner
 * loaded, the success that settles the set calls Show again. SwitchNext hides, destroys and
 * rebuilds everything from the same config, then reloads.
 */
using System.Collections.Generic;
using UnityEngine;

namespace IxriTra
{
	public class MultiBannerAD
	{
		ADConfig adConfig;
		List<BannerAD> banners;
		List<ADStatus> adStatuses;
		bool showing;
		bool loaded;

		public MultiBannerAD(ADConfig adConfig)
		{
			this.adConfig = adConfig;
			Init();
		}

		void Init()
		{
			banners = new List<BannerAD>();
			adStatuses = new List<ADStatus>();
			loaded = false;
			foreach (var ad in adConfig.ads)
			{
				// Only entries whose key_style matches one of the two banner types are kept.
				// Indices here therefore need not match those in adConfig.ads.
				if (ad.key_style == (int)BannerADType.FBBanner || ad.key_style == (int)BannerADType.AdMobBanner)
				{
					int index = banners.Count;
					BannerAD bannerView = new BannerAD(ad);
					bannerView.loadedHandler = () =>
					{
						OnADLoaded(index, bannerView);
					};
					bannerView.failedHandler = () =>
					{
						OnADLoadFailed(index, bannerView);
					};
					banners.Add(bannerView);
					adStatuses.Add(ADStatus.Loading);
				}
			}
		}

		void OnADLoaded(int index, BannerAD bannerView)
		{
			// The bound check covers callbacks that arrive after ClearADs has emptied the list.
			if (index < adStatuses.Count)
			{
				adStatuses[index] = ADStatus.LoadSuccess;
			}
			if (!loaded)
			{
				loaded = CheckLoaded();
				if (loaded && showing)
				{
					Show();
				}
			}
		}

		void OnADLoadFailed(int index, BannerAD bannerView)
		{
			if (index < adStatuses.Count)
			{
				adStatuses[index] = ADStatus.LoadFailure;
			}
		}

		public void Load(GameObject gameObject)
		{
			foreach (var ad in banners)
			{
				ad.Load(gameObject);
			}
		}

		public void ClearADs()
		{
			foreach (var ad in banners)
			{
				ad.Destroy();
			}
			banners.Clear();
			adStatuses.Clear();
		}

		public void SwitchNext(GameObject gameObject)
		{
			Hide();
			ClearADs();
			Init();
			Load(gameObject);
		}

		public void Show()
		{
			var banner = GetCurrentBanner();
			if (banner != null)
			{
				Debug.Log("banner show: " + banner.adKey);
				banner.Show();
			}
			showing = true;
		}

		public void Hide()
		{
			var banner = GetCurrentBanner();
			if (banner != null)
			{
				Debug.Log("banner hide: " + banner.adKey);
				banner.Hide();
			}
			showing = false;
		}

		/// <summary>
		/// Picks the earliest successful entry in list order, not the one that loaded first.
		/// </summary>
		BannerAD GetCurrentBanner()
		{
			for (int i = 0; i < adStatuses.Count; i++)
			{
				if (adStatuses[i] == ADStatus.LoadSuccess && i < banners.Count)
				{
					return banners[i];
				}
			}
			return null;
		}

		/// <summary>
		/// Decided by the first entry that has not failed. For example, [Failure, Success, Loading]
		/// gives true, and [Loading, Success] gives false. Only load successes re-run this check,
		/// not failures.
		/// </summary>
		bool CheckLoaded()
		{
			for (int i = 0; i < adStatuses.Count; i++)
			{
				if (adStatuses[i] == ADStatus.Loading)
				{
					return false;
				}
				else if (adStatuses[i] == ADStatus.LoadSuccess)
				{
					return true;
				}
			}
			return false;
		}
	}
}
