// The screens LevelController loads additively by name over the table and that unload themselves:
// the daily challenge calendar, the theme store and the statistics. Each is a canvas whose root holds
// the screen's script, a panel that slides in (its animationRoot), and the mask, loading panel and
// network error dialog the script shows.
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
	static class ScreenScenes
	{
		public static void BuildDaily()
		{
			Kit.BeginScene();
			Transform root = Kit.UI("Daily", null, 540, 960, 1080, 1920, typeof(Canvas), typeof(Daily));
			var daily = root.GetComponent<Daily>();
			daily.animationRoot = Kit.Panel("DailyPanel", root, true);
			Transform p = daily.animationRoot.transform;
			Kit.Label("TitleText", p, 0, 860, "title_daily_challenge");
			Kit.Button("CloseButton", p, 460, 860, 100, 100, daily, "OnCloseClick");
			daily.totalCrownText = Kit.Text("TotalCrownText", p, 0, 760, "", 500);
			daily.prevButton = Kit.Button("PrevButton", p, -400, 640, 100, 100, daily, "OnPrevMonthClick");
			daily.nextButton = Kit.Button("NextButton", p, 400, 640, 100, 100, daily, "OnNextMonthClick");
			daily.monthText = Kit.Text("MonthText", p, 0, 640, "", 500);
			daily.calendarObject = Kit.UI("Calendar", p, 0, 100, 931, 686).gameObject;
			daily.solvedCrown = Kit.Hidden(Kit.Image("SolvedCrown", p, -150, -360, 120, 100)).gameObject;
			daily.solvedMagic = Kit.Hidden(Kit.Image("SolvedMagic", p, 150, -360, 100, 100)).gameObject;
			daily.solveText = Kit.Text("SolveText", p, 0, -470, "", 600);
			daily.magicText = Kit.Text("MagicText", p, 0, -540, "", 600);
			daily.playButton = Kit.Button("PlayButton", p, 0, -700, 500, 130, daily, "OnPlayClick");
			daily.playButtonText = Kit.Caption(daily.playButton, "PlayButtonText");
			daily.maskPanel = Kit.Panel("MaskPanel", root);
			daily.loadingPanel = Kit.LoadingPanel(root);
			daily.netErrorDlg = Kit.NetErrorDialog(root, daily, "OnDlgCloseClick");

			// Daily wires each day's click itself.
			Button date = Kit.Button("DateButton", Kit.Prefabs, 0, 0, 120, 90);
			var day = date.gameObject.AddComponent<DateButton>();
			day.selectImage = Kit.Hidden(Kit.Image("SelectImage", date.transform, 0, 0, 124, 94)).gameObject;
			day.crownImage = Kit.Hidden(Kit.Image("CrownImage", date.transform, 0, 0, 80, 60)).gameObject;
			day.dayText = Kit.Text("DayText", date.transform, 0, 0, "", 120, 90);
			day.buttonNormal = Kit.Sprite("date_normal", 120, 90);
			daily.datePrefab = date.gameObject;
		}

		public static void BuildStore()
		{
			Kit.BeginScene();
			Transform root = Kit.UI("Store", null, 540, 960, 1080, 1920, typeof(Canvas), typeof(Store));
			var store = root.GetComponent<Store>();
			store.animationRoot = Kit.Panel("StorePanel", root, true);
			Transform p = store.animationRoot.transform;
			store.storeBGPanel = Kit.Hidden(Kit.Image("StoreBGPanel", p, 0, -60, 1000, 1600)).gameObject;
			Kit.Label("TitleText", p, 0, 860, "title_store");
			Kit.Button("CloseButton", p, 460, 860, 100, 100, store, "OnCloseClick");
			store.themegrid = Kit.UI("ThemeGrid", p, 0, 0, 1000, 1500).gameObject;
			store.storehighlight = Kit.Hidden(Kit.Image("StoreHighlight", p, 0, 0, 300, 520)).gameObject;
			store.loadprogress = Kit.Hidden(Kit.Text("LoadProgress", p, 0, -800));
			store.maskPanel = Kit.Panel("MaskPanel", root);
			store.loadingPanel = Kit.LoadingPanel(root);
			store.netErrorDlg = Kit.NetErrorDialog(root, store, "OnDlgCloseClick");

			// Store names each item after its thumbnail and wires its click itself.
			Button item = Kit.Button("ThemeItem", Kit.Prefabs, 0, 0, 280, 500);
			item.gameObject.AddComponent<StoreThemeItem>();
			Kit.Image("Bottom", item.transform, 0, -210, 280, 80);
			Kit.Image("DownLoad", item.transform, 100, -210, 60, 60);
			store.themeprefab = item.gameObject;
		}

		public static void BuildStatistics()
		{
			Kit.BeginScene();
			Transform root = Kit.UI("Statistics", null, 540, 960, 1080, 1920, typeof(Canvas), typeof(Statistics));
			var statistics = root.GetComponent<Statistics>();
			statistics.animationRoot = Kit.Panel("StatisticsPanel", root, true);
			Transform p = statistics.animationRoot.transform;
			Kit.Label("TitleText", p, 0, 860, "title_statistics");
			Kit.Button("CloseButton", p, 460, 860, 100, 100, statistics, "OnCloseClick");
			// Figure rows sit 90 apart, from 680 for games won down to 320 for the Vegas best
			// time, above the top-scores label at 200.
			statistics.gamesWonText = Figure(p, "GamesWon", 680, "stats_games_won");
			statistics.gamesPlayedText = Figure(p, "GamesPlayed", 590, "stats_games_played");
			statistics.bestScoreText = Figure(p, "BestScore", 500, "stats_best_score");
			statistics.bestTimeText = Figure(p, "BestTime", 410, "stats_best_time");
			statistics.vegasBestTimeText = Figure(p, "VegasBestTime", 320, "stats_vegas_best_time");
			Kit.Label("TopScoresLabel", p, 0, 200, "stats_top_scores");
			// Both arrays hold exactly as many entries as the loop below creates, so changing one
			// count means changing the others.
			statistics.topScoreTexts = new Text[10];
			statistics.topScoreDateTexts = new Text[10];
			for (int i = 0; i < 10; i++)
			{
				// Names count from 1 while i counts from 0, and each row is 80 lower than the
				// last: i = 0 gives "TopScore1" at y 110, and i = 9 gives "TopScore10" at y -610.
				// The score and its date share a row's y, at x -200 and x 200.
				statistics.topScoreTexts[i] = Kit.Text("TopScore" + (i + 1), p, -200, 110 - 80 * i, "", 300);
				statistics.topScoreDateTexts[i] = Kit.Text("TopScoreDate" + (i + 1), p, 200, 110 - 80 * i, "", 300);
			}
		}

		/// <summary>
		/// Lays out one statistic row: a localized label on the left at x -200 and an empty value
		/// text at x 300 on the same y. It returns only the value text, which Statistics keeps.
		/// Both objects are named from name, so "GamesWon" yields "GamesWonLabel" and
		/// "GamesWonText".
		/// </summary>
		static Text Figure(Transform parent, string name, float y, string labelId)
		{
			Kit.Label(name + "Label", parent, -200, y, labelId, 500);
			return Kit.Text(name + "Text", parent, 300, y, "", 300);
		}
	}
}
