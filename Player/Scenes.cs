// Builds, in code, the scenes the engine would load: what the scripts read from them. "Loading" holds
// what outlives the table (themes, downloaded themes, the interstitial cache); "Main" is the table;
// "Daily", "Store" and "Statistics" are the screens LevelController loads additively by name.
using System.Collections.Generic;
using IxriTra;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Player
{
	public static class Scenes
	{
		public static void Register()
		{
			SceneManager.Register("Loading", BuildLoading);
			SceneManager.Register("Main", MainScene.Build);
			SceneManager.Register("Daily", ScreenScenes.BuildDaily);
			SceneManager.Register("Store", ScreenScenes.BuildStore);
			SceneManager.Register("Statistics", ScreenScenes.BuildStatistics);
		}

		/// <summary>What the loading screen does before the table: counts the launch and loads the themes.</summary>
		public static void Boot()
		{
			SceneManager.Load("Loading");
			UserActiveInfo.Launch();
			ThemeManager.manager.LoadThemeResource(() => SceneManager.LoadScene("Main"));
		}

		/// <summary>
		/// The theme store's built-in art: four card face sheets (13 by 4 cards of 144 by 218), eight
		/// card backs and the first background; ThemeManager adds backgrounds 1 to 5 from Resources.
		/// </summary>
		static void BuildLoading()
		{
			var root = new GameObject("Loading", typeof(GetImage), typeof(ThemeManager), typeof(CachableInterstitialAD));
			Object.DontDestroyOnLoad(root);
			var themes = root.GetComponent<ThemeManager>();
			themes.cardfaces = new List<Texture2D>();
			for (int i = 0; i < 4; i++) themes.cardfaces.Add(new Texture2D(1872, 872) { name = "cardface_" + i });
			themes.cardbacks = new List<Sprite>(Kit.Sprites("cardback", 8, 144, 218));
			themes.backgrounds = new List<Sprite> { Kit.Sprite("background_0", 540, 960, 50) };
		}
	}
}
