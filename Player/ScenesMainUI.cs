// The Main scene, screen part: the canvas in screen pixels with its origin at the centre of the screen,
// as LevelController's constants take it (the bottom bar at y -888.5, the magic button at x 445). The
// board texts, the bottom bar, the floating buttons, the mask, every panel and dialog that the scripts
// open, the ad panels, and the UI prefabs they instantiate.
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
	static partial class MainScene
	{
		/// <summary>
		/// One CanvasGroup shared by the MaskPanel and by every DialogPanel as its maskPanel. It
		/// must be set before DialogPanel is first called.
		/// </summary>
		static CanvasGroup mask;

		/// <summary>
		/// Creation order sets sibling order, and later siblings draw on top and take the press in
		/// Runner.UIAt. So the mask covers the board, the dialogs cover the mask, and the loading
		/// panel, built last, covers everything.
		/// </summary>
		static void BuildCanvas()
		{
			BuildBoard();
			// Kit.Panel leaves the mask inactive.
			mask = Kit.Panel("MaskPanel", canvas).AddComponent<CanvasGroup>();
			level.maskPanel = mask.gameObject;
			level.netErrorDlg = Kit.NetErrorDialog(canvas, level, "HideNetErrorDialog");
			BuildMagicStore();
			BuildPlayMenu();
			BuildOptions();
			// The UnLockThemes component is kept because it needs the HowToPlay container, which
			// is only made further down.
			UnLockThemes unlock = BuildThemes();
			level.autoCompletePanel = DialogPanel("AutoCompletePanel", false);
			// Only the lose dialog gets the extra magic button.
			level.loseDialogPanel = DialogPanel("LoseDialogPanel", true);
			BuildGameOver();
			BuildAdPanels();
			BuildUIPrefabs();
			// A plain full-screen container with no image. The level and UnLockThemes both get
			// this same transform.
			Transform howToPlay = Kit.UI("HowToPlay", canvas, 0, 0, 1080, 1920);
			level.howToPlayTransform = howToPlay;
			unlock.howToPlayPanel = howToPlay;
			BuildRemoveAd();
			// Built last, so it draws over every other panel of the canvas.
			level.loadingPanel = Kit.LoadingPanel(canvas);
		}

		/// <summary>Score, time and moves; the game mode; the bottom bar with the magic button; the floating buttons.</summary>
		static void BuildBoard()
		{
			// At y 905 with a height of 110, the bar's top edge is at 905 + 55 = 960, flush with
			// the top of the screen.
			RectTransform top = Kit.UI("TopBar", canvas, 0, 905, 1080, 110);
			// Three 340-pixel texts centred at -340, 0 and 340 span -510 to 510 of the 1080-pixel
			// width.
			level.scoreText = Kit.Text("ScoreText", top, -340, 0, "", 340);
			level.timeText = Kit.Text("TimeText", top, 0, 0, "", 340);
			level.movesText = Kit.Text("MovesText", top, 340, 0, "", 340);
			RectTransform mode = Kit.UI("GameMode", canvas, -415, -760, 250, 70, typeof(CanvasGroup));
			level.gameModePanel = mode.gameObject;
			level.gameModeText = Kit.Text("GameModeText", mode, 0, 0, "", 250, 70);
			level.titlePanel = Kit.UI("Titles", canvas, 0, 300, 1080, 200).gameObject;
			level.rewardBoxTransform = Kit.UI("RewardBoxes", canvas, 0, 0, 1080, 1920);
			// The field name is used as it stands.
			level.floatingHowToPlayTransfrom = Kit.UI("FloatingHowToPlay", canvas, -440, -700, 500, 100);

			// The button starts hidden, and the same object is handed to both the level and Magic.
			Button video = Kit.Button("FloatingVideoButton", canvas, -415, -620, 150, 150, level, "OnFloatingVideoButtonClick");
			var floating = video.gameObject.AddComponent<FloatingAnim>();
			floating.bright = Kit.Image("Bright", video.transform, 0, 0, 170, 170);
			Image pumpkin = Kit.Image("Pumpkin", video.transform, 0, 0, 120, 120);
			floating.pumpkinObj = pumpkin.gameObject;
			floating.expressionImage = Kit.Image("Expression", pumpkin.transform, 0, 0, 80, 50);
			// Five blank expression sprites, 80 by 50 like the Expression image.
			floating.pumpkin = Kit.Sprites("pumpkin", 5, 80, 50);
			video.gameObject.SetActive(false);
			level.floatingVideoButton = video.gameObject;
			magic.videoButton = video.gameObject;

			Button collect = Kit.Button("AutoCollectButton", canvas, 0, -600, 420, 130, level, "OnAutoCollectButtonClick");
			Kit.Image("Glow", collect.transform, 0, 0, 420, 130, typeof(AutoCollectAnimation));
			collect.gameObject.SetActive(false);
			level.autoCollectButton = collect.gameObject;

			// At y -888.5 with a height of 143, the bar's bottom edge is at -960, flush with the
			// bottom of the screen.
			Image bar = Kit.Image("BottomBar", canvas, 0, -888.5f, 1080, 143, typeof(FillWidthUI));
			level.bottomBar = bar.gameObject;
			// The five bar buttons are 170 wide and centred 180 apart, from x -440 to 280.
			Kit.Button("PlayButton", bar.transform, -440, 0, 170, 143, level, "OnPlayMenuClick");
			Kit.Button("UndoButton", bar.transform, -260, 0, 170, 143, level, "OnUndoClick");
			Button hint = Kit.Button("HintButton", bar.transform, -80, 0, 170, 143, level, "OnHintClick");
			// Both hint images start hidden. The six hint_times sprites match the 50 by 50
			// HintTimesImage.
			level.hintTimesImage = Kit.Hidden(Kit.Image("HintTimesImage", hint.transform, 55, 45, 50, 50));
			level.hintLightImage = Kit.Hidden(Kit.Image("HintLightImage", hint.transform, 0, 0, 170, 143));
			level.hintTimesImageList = Kit.Sprites("hint_times", 6, 50, 50);
			Kit.Button("OptionsButton", bar.transform, 100, 0, 170, 143, level, "OnOptionsClick");
			Kit.Button("ThemeButton", bar.transform, 280, 0, 170, 143, level, "OnThemeClick");
			// At x 445 of the canvas and 760 pixels below its centre; LevelController slides it out sideways.
			Button magicButton = Kit.Button("MagicButton", bar.transform, 445, 128.5f, 150, 150, level, "OnMagicUseClick");
			// A CanvasGroup on the magic button. Being a child of the bar, the button moves with
			// it.
			magicButton.gameObject.AddComponent<CanvasGroup>();
			level.magicbutton = magicButton.gameObject;
			magic.magicImagePos = magicButton.gameObject;
			// The red point sits at the magic button's upper right, and MagicNumText is its child.
			magic.redPoint = Kit.Image("RedPoint", magicButton.transform, 50, 50, 46, 35).rectTransform;
			magic.magicNumText = Kit.Text("MagicNumText", magic.redPoint, 0, 0, "", 66, 35);
			magic.addImage = Kit.Image("AddImage", magicButton.transform, 50, 50, 40, 40).gameObject;

			// The banner takes exactly the bottom bar's rect. Made later, it draws over the bar,
			// and it starts hidden.
			GameObject banner = Kit.UI("BottomBanner", canvas, 0, -888.5f, 1080, 143, typeof(FillWidthUI), typeof(NativeADPanel)).gameObject;
			var bannerAD = banner.GetComponent<NativeADPanel>();
			Transform view = Kit.Image("BannerView", banner.transform, 0, 0, 1080, 143).transform;
			bannerAD.adView = view.gameObject;
			bannerAD.iconImage = Kit.Image("Icon", view, -460, 0, 120, 120);
			bannerAD.title = Kit.Text("Title", view, -100, 30, "", 560, 50);
			bannerAD.socialContext = Kit.Text("SocialContext", view, -100, -30, "", 560, 50);
			// With no target, no click listener is attached here.
			level.bottomBannerActionButton = Kit.Button("ActionButton", view, 400, 0, 220, 100);
			// Caption adds a child Text named "Text" the size of the button, 220 by 100.
			bannerAD.callToAction = Kit.Caption(level.bottomBannerActionButton);
			banner.SetActive(false);
			level.bottomBanner = banner;
		}

		/// <summary>Magic's store (sign-in reward, video reward, link to the daily challenge) and the reward panel.</summary>
		static void BuildMagicStore()
		{
			magic.canvas = canvas.gameObject;
			// One store panel, held by both the level and Magic. Kit.Panel makes it inactive.
			GameObject store = Kit.Panel("MagicStorePanel", canvas);
			level.magicstorePanel = store;
			magic.magicStorePanel = store;
			Transform s = store.transform;
			Kit.Label("TitleText", s, 0, 560, "title_magic_store");
			Kit.Button("CloseButton", s, 440, 560, 100, 100, level, "HideMagicStorePanel");
			// The same button serves Magic as getButton and as signInButtonPos.
			Button get = Kit.Button("GetButton", s, 0, 250, 500, 130, magic, "SignIn", "get_magic");
			magic.getButton = get.gameObject;
			magic.signInButtonPos = get.gameObject;
			magic.unavailableButton = Kit.Hidden(Kit.Image("UnavailableButton", s, 0, 250, 500, 130)).gameObject;
			Button video = Kit.Button("AdButton", s, 0, 50, 500, 130, magic, "LookAdVideo");
			magic.adButton = video.gameObject;
			magic.videoAdIconAndTextPanel = Kit.Image("VideoAdIconAndText", video.transform, 0, 0, 400, 100).gameObject;
			magic.videoLoadingImage = Kit.Hidden(Kit.Image("VideoLoadingImage", video.transform, 0, 0, 80, 80)).gameObject;
			magic.unavailableAdButton = Kit.Hidden(Kit.Image("UnavailableAdButton", s, 0, 50, 500, 130)).gameObject;
			magic.canLookAdTimeText = Kit.Text("CanLookAdTimeText", s, 0, -60);
			Kit.Button("DailyChallengeButton", s, 0, -220, 500, 130, magic, "OnGetMagicDailyChallenge", "menu_daily");
			// An inactive-root prefab, so clones of it come out active.
			magic.magicImage = Kit.PrefabUI("MagicImage", 100, 100, typeof(CanvasRenderer), typeof(Image), typeof(CanvasGroup)).gameObject;
			GameObject animMagic = Kit.Prefab("AnimMagic", typeof(SpriteRenderer));
			animMagic.GetComponent<SpriteRenderer>().sprite = Kit.Sprite("AnimMagic", 100, 100);
			Kit.Particles("Particle AbsorptionStar System", animMagic.transform, 0, 0);
			magic.animMagic = animMagic;

			GameObject got = Kit.Panel("GetMagicPanel", canvas);
			magic.getMagicPanel = got;
			magic.magicNumTextImage = Kit.Image("MagicNumTextImage", got.transform, 0, 100, 300, 100);
			// Ten blank sprites, the same 300 by 100 size as MagicNumTextImage.
			magic.magicNumTextSpriteList = Kit.Sprites("magic_num_text", 10, 300, 100);
			Kit.Button("OkButton", got.transform, 0, -200, 400, 130, magic, "CloseGetMagicPanel", "done");
		}

		/// <summary>The play menu: new, random, replay, quick and daily deals, share, and its native ad.</summary>
		static void BuildPlayMenu()
		{
			GameObject menu = Kit.Panel("PlayMenuPanel", canvas);
			var newGame = menu.AddComponent<NewGameMenu>();
			level.playMenuPanel = menu;
			// At y -294 with a height of 760, the dialog spans y -674 to 86 of the panel.
			Transform dialog = Kit.Image("MenuDialog", menu.transform, 0, -294, 900, 760).transform;
			newGame.menuDialog = dialog.gameObject;
			// The five menu buttons are centred 130 apart, from y 260 down to -260.
			Kit.Button("NewButton", dialog, 0, 260, 700, 110, level, "OnMenuNewClick", "menu_new");
			Kit.Button("RandomButton", dialog, 0, 130, 700, 110, level, "OnMenuRandomClick", "menu_random");
			Kit.Button("ReplayButton", dialog, 0, 0, 700, 110, level, "OnMenuReplayClick", "menu_replay");
			Kit.Button("QuickButton", dialog, 0, -130, 700, 110, level, "OnMenuQuickClick", "menu_quick");
			Kit.Button("DailyButton", dialog, 0, -260, 700, 110, level, "OnMenuDailyClick", "menu_daily");
			newGame.shareButton = Kit.Hidden(Kit.Button("ShareButton", dialog, -380, 330, 100, 100, level, "OnMenuShareClick")).gameObject;
			Kit.Button("CloseButton", dialog, 380, 330, 100, 100, level, "HidePlayMenu");

			// At y 260 with a height of 200, the ad spans 160 to 360. That is clear of the dialog,
			// whose top is at 86.
			Transform ad = Kit.UI("MenuAD", menu.transform, 0, 260, 900, 200, typeof(MenuAD));
			var menuAD = ad.GetComponent<MenuAD>();
			menuAD.iconImage = Kit.Image("Icon", ad, -360, 0, 150, 150);
			menuAD.title = Kit.Text("Title", ad, 40, 40, "", 560, 60);
			menuAD.socialContext = Kit.Text("SocialContext", ad, 40, -30, "", 560, 60);
			// The action button covers the whole 900 by 200 ad and gets no listener here. The
			// level holds the same button.
			menuAD.actionButton = Kit.Button("ActionButton", ad, 0, 0, 900, 200);
			level.menuADActionButton = menuAD.actionButton;
			menuAD.cornerADImage = Kit.Image("CornerAD", ad, 420, 80, 60, 40).gameObject;
			// One hidden red dot, handed to MenuAD as its object and to NewGameMenu as the Image.
			Image redDot = Kit.Hidden(Kit.Image("RedDot", ad, -430, 80, 30, 30));
			menuAD.redDotImage = redDot.gameObject;
			newGame.menuAD = ad.gameObject;
			newGame.cornerADImage = menuAD.cornerADImage;
			newGame.redDotImage = redDot;
			// The loading icon takes the ad's centre, y 260 of the menu.
			newGame.loadingIcon = Kit.Image("LoadingIcon", menu.transform, 0, 260, 80, 80).gameObject;
		}

		/// <summary>The options dialog: six switches the dialog listens to itself, and the links.</summary>
		static void BuildOptions()
		{
			// A 900 by 1500 dialog rather than a full-screen panel. It is hidden at the end of
			// this method.
			GameObject options = Kit.Image("OptionsPanel", canvas, 0, 0, 900, 1500).gameObject;
			var dialog = options.AddComponent<GameOptionsDialog>();
			level.optionsPanel = options;
			Transform o = options.transform;
			Kit.Label("TitleText", o, 0, 680, "title_options");
			Kit.Button("CloseButton", o, 390, 680, 100, 100, level, "HideOptions");
			// Runner.Screen lists a button as a switch only when its image's sprite name starts
			// with "switch_". It prints the rest of the name, "on" or "off".
			dialog.switchOn = Kit.Sprite("switch_on", 160, 80);
			dialog.switchOff = Kit.Sprite("switch_off", 160, 80);
			// The six switch rows run from y 520 down to -80, 120 apart.
			dialog.draw3Button = Switch("Draw3", o, 520, "option_draw3");
			dialog.vegasButton = Switch("Vegas", o, 400, "option_vegas");
			dialog.soundButton = Switch("Sound", o, 280, "option_sound");
			dialog.musicButton = Switch("Music", o, 160, "option_music");
			dialog.hintButton = Switch("AutoHint", o, 40, "option_auto_hint");
			dialog.scoreAnimButton = Switch("ScoreAnim", o, -80, "option_score_animation");
			Kit.Button("HowToPlayButton", o, 0, -220, 600, 100, dialog, "OnHowToPlayClick", "title_how_to_play");
			Kit.Button("StatisticsButton", o, 0, -340, 600, 100, level, "OpenStatisticsPanel", "title_statistics");
			Kit.Button("GetMagicButton", o, 0, -460, 600, 100, level, "OnOptionsGetMagicClick", "get_magic");
			Kit.Button("ShareButton", o, 0, -580, 600, 100, level, "OnShareClick", "share");
			options.SetActive(false);
		}

		/// <summary>
		/// The label sits left, at x -160 and 500 wide; the 160 by 80 button sits right, at x 300.
		/// No listener is attached; the dialog gets the button itself.
		/// </summary>
		static Button Switch(string name, Transform parent, float y, string labelId)
		{
			Kit.Label(name + "Label", parent, -160, y, labelId, 500);
			return Kit.Button(name + "Button", parent, 300, y, 160, 80);
		}

		/// <summary>The theme panel: card faces, card backs and backgrounds, the lock masks, the store link.</summary>
		static UnLockThemes BuildThemes()
		{
			// A container with no Image, hidden at the end of the method.
			GameObject panel = Kit.UI("ThemePanel", canvas, 0, 0, 1080, 1920).gameObject;
			level.themePanel = panel;
			Transform dialog = Kit.Image("ThemeDialog", panel.transform, 0, 0, 1000, 1500).transform;
			Kit.Label("TitleText", dialog, 0, 680, "title_themes");
			Kit.Button("CloseButton", dialog, 440, 680, 100, 100, level, "HideThemePanel");
			Kit.Button("StoreButton", dialog, 0, -640, 500, 110, level, "OnMenuStoreClick", "title_store");
			// Thumbnails and lock masks sit on the middle line of a content anchored at its top left.
			GameObject item = Kit.PrefabUI("ThemeButton", 144, 218, typeof(CanvasRenderer), typeof(Image), typeof(Button), typeof(ButtonTransition)).gameObject;
			// -130.5 is half the content height of 261. Under a content pivot at the top left,
			// this puts a thumbnail's centre on the content's middle line.
			item.transform.localPosition = new Vector3(0, -130.5f);

			ScrollRect scroll;
			GameObject highlight, left, right;
			// The out variables are reused. Each ThemeRow call overwrites them, so each panel's
			// fields are copied before the next call.
			var faces = ThemeRow<CardThemePanel>("CardFaces", dialog, 380, "themes_card_faces", out scroll, out highlight, out left, out right);
			// One thumbnail prefab is shared by all three rows.
			faces.cardPrefab = item;
			faces.scrollRect = scroll;
			faces.highlightImage = highlight;
			faces.leftArrow = left;
			faces.rightArrow = right;
			var backs = ThemeRow<CardBackPanel>("CardBacks", dialog, 0, "themes_card_backs", out scroll, out highlight, out left, out right);
			backs.cardPrefab = item;
			backs.scrollRect = scroll;
			backs.highlightImage = highlight;
			backs.leftArrow = left;
			backs.rightArrow = right;
			var backgrounds = ThemeRow<BackgroundThemePanel>("Backgrounds", dialog, -380, "themes_backgrounds", out scroll, out highlight, out left, out right);
			backgrounds.cardPrefab = item;
			backgrounds.scrollRect = scroll;
			backgrounds.highlightImage = highlight;
			backgrounds.leftArrow = left;
			backgrounds.rightArrow = right;

			// A zero-size holder. It only carries UnLockThemes and its references.
			var unlock = Kit.UI("UnLockThemes", dialog, 0, 0, 0, 0, typeof(UnLockThemes)).GetComponent<UnLockThemes>();
			unlock.cardFaceScrollRect = faces.scrollRect;
			unlock.cardBackScrollRect = backs.scrollRect;
			unlock.backgroundScrollRect = backgrounds.scrollRect;
			// The lock mask is exactly the size of a thumbnail, 144 by 218.
			unlock.themeMaskPrefab = Kit.PrefabUI("ThemeMask", 144, 218, typeof(CanvasRenderer), typeof(Image), typeof(Button)).gameObject;

			// Made under the Prefabs root, so this is a prefab. Its Later and Use buttons get no
			// listener here.
			GameObject getTheme = Kit.Image("GetThemePanel", Kit.Prefabs, 0, 0, 1080, 1920).gameObject;
			Transform getDialog = Kit.Image("UnLockThemesDialog", getTheme.transform, 0, 0, 800, 900).transform;
			Kit.Image("Card", getDialog, 0, 120, 144, 218);
			Kit.Button("LaterButton", getDialog, -180, -320, 300, 110, null, null, "later");
			Kit.Button("UseButton", getDialog, 180, -320, 300, 110, null, null, "use");
			unlock.getThemePanelPrefab = getTheme;

			GameObject progress = Kit.Image("UnLockProgressPanel", Kit.Prefabs, 0, 0, 1080, 1920).gameObject;
			Transform progressDialog = Kit.Image("UnLockProgressDialog", progress.transform, 0, 0, 800, 900).transform;
			Kit.Image("Card", progressDialog, 0, 180, 144, 218);
			// The 496 by 42 image inside the 504 by 50 mask leaves a 4-pixel border on each side.
			Transform bar = Kit.Image("ProgressMask", progressDialog, 0, -40, 504, 50).transform;
			Kit.Image("ProgressImage", bar, 0, 0, 496, 42);
			Kit.Text("ProgressText", bar, 0, 0, "", 504, 50);
			Kit.Text("MessageText", progressDialog, 0, -160, "", 700, 120);
			Kit.Button("ConfirmButton", progressDialog, 0, -330, 300, 110, null, null, "dlg_yes");
			unlock.unLockProgressPanelPrefab = progress;
			panel.SetActive(false);
			return unlock;
		}

		/// <summary>One theme list: a horizontal scroll view whose content holds the items and the highlight.</summary>
		static T ThemeRow<T>(string name, Transform parent, float y, string labelId, out ScrollRect scroll, out GameObject highlight, out GameObject left, out GameObject right) where T : MonoBehaviour
		{
			// Each row is 960 by 340. The label sits at y 140 and the scroll view below it.
			RectTransform row = Kit.UI(name, parent, 0, y, 960, 340);
			T panel = row.gameObject.AddComponent<T>();
			Kit.Label("Label", row, 0, 140, labelId);
			// The scroll view is horizontal only.
			scroll = row.gameObject.AddComponent<ScrollRect>();
			scroll.vertical = false;
			// The viewport is 840 by 261, 20 pixels below the row's centre.
			scroll.viewport = Kit.UI("Viewport", row, 0, -20, 840, 261);
			// -420 and 130.5 are half the viewport's width and height, so the content starts at
			// the viewport's top-left corner. It starts 0 wide and, with pivot (0, 1), grows to
			// the right as items are added.
			scroll.content = Kit.UI("Content", scroll.viewport, -420, 130.5f, 0, 261);
			scroll.content.pivot = new Vector2(0, 1);
			// Every scroll move calls the row panel's OnScrollValueChanged.
			scroll.onValueChanged.AddPersistentListener(panel, "OnScrollValueChanged");
			// The 160 by 240 highlight is 8 pixels wider and 11 taller on each side than a 144 by
			// 218 thumbnail. Its y of -130.5 puts it on the same middle line as the thumbnails.
			highlight = Kit.Image("Highlight", scroll.content, 87, -130.5f, 160, 240).gameObject;
			// The arrows at x ±455 lie outside the viewport, whose half-width is 420, and inside
			// the row, whose half-width is 480.
			left = Kit.Image("LeftArrow", row, -455, -20, 40, 100).gameObject;
			right = Kit.Image("RightArrow", row, 455, -20, 40, 100).gameObject;
			return panel;
		}

		/// <summary>A Dialog panel: title, message, no, yes and close buttons, and on the lose dialog the magic button.</summary>
		static GameObject DialogPanel(string name, bool withMagic)
		{
			// A full-screen holder with no Image. The visible box is its child "Dialog".
			GameObject panel = Kit.UI(name, canvas, 0, 0, 1080, 1920, typeof(Dialog)).gameObject;
			var dialog = panel.GetComponent<Dialog>();
			// Every dialog shares the one mask made in BuildCanvas.
			dialog.maskPanel = mask;
			Transform box = Kit.Image("Dialog", panel.transform, 0, 0, 860, 640).transform;
			dialog.titleText = Kit.Text("TitleText", box, 0, 250, "", 700);
			dialog.messageText = Kit.Text("MessageText", box, 0, 90, "", 760, 200);
			// Caption gives each button a Text that the Dialog fills. The odd spelling of the
			// names is used as it stands.
			dialog.negtiveButtonText = Kit.Caption(Kit.Button("NegtiveButton", box, -200, -230, 320, 110, dialog, "OnNegtiveClick"));
			dialog.positiveButtonText = Kit.Caption(Kit.Button("PositiveButton", box, 200, -230, 320, 110, dialog, "OnPositiveClick"));
			Kit.Button("CloseButton", box, 380, 270, 90, 90, dialog, "OnCloseClick");
			if (withMagic)
			{
				// This caption is named MagicButtonText rather than "Text".
				Kit.Caption(Kit.Button("MagicButton", box, 0, -90, 500, 110, dialog, "OnMagicClick"), "MagicButtonText");
			}
			panel.SetActive(false);
			return panel;
		}

		/// <summary>The win screen: the board that pops in first, then the result panel with the scores.</summary>
		static void BuildGameOver()
		{
			GameObject panel = Kit.UI("GameOverPanel", canvas, 0, 0, 1080, 1920, typeof(GameOverScript)).gameObject;
			level.gameOverPanel = panel;
			var over = panel.GetComponent<GameOverScript>();
			// GameOverScript gets the level's object, not the component.
			over.level = level.gameObject;
			// The board starts hidden, and WinBoard keeps a reference back to the whole game-over
			// panel.
			Image board = Kit.Hidden(Kit.Image("WinBoardPanel", panel.transform, 0, 200, 900, 500, typeof(CanvasGroup), typeof(WinBoard)));
			board.GetComponent<WinBoard>().gameOverPanel = panel;
			over.winBoardPanel = board.gameObject;

			// Hidden at first. It also carries a NativeADPanel whose fields are not set here.
			Transform result = Kit.Hidden(Kit.Image("ResultPanel", panel.transform, 0, 0, 960, 1500, typeof(NativeADPanel))).transform;
			over.resultPanel = result.gameObject;
			over.light1 = Kit.Image("Light1", result, 0, 560, 500, 500);
			over.light2 = Kit.Image("Light2", result, 0, 560, 500, 500);
			over.crown = Kit.Image("Crown", result, 0, 560, 200, 150);
			over.chars = new Image[9];
			// Nine 90-wide images, centred 100 apart from x -400 to 400.
			for (int i = 0; i < 9; i++) over.chars[i] = Kit.Image("Char" + (i + 1), result, -400 + 100 * i, 400, 90, 110);

			// The Vegas and normal boards take the same 800 by 500 rect at y 60. Both are left
			// active here.
			Transform vegas = Kit.UI("VegasScoreBoard", result, 0, 60, 800, 500);
			over.vegasScoreBoard = vegas.gameObject;
			over.vegasScoreValue = Kit.Text("VegasScoreValue", vegas, 200, 180, "", 300);
			over.vegasTimeValue = Kit.Text("VegasTimeValue", vegas, 200, 90, "", 300);
			over.vegasMovesValue = Kit.Text("VegasMovesValue", vegas, 200, 0, "", 300);
			over.vegasBestTimeValue = Kit.Text("VegasBestTimeValue", vegas, 200, -90, "", 300);
			over.vegasGamesWonValue = Kit.Text("VegasGamesWonValue", vegas, 200, -180, "", 300);
			Transform normal = Kit.UI("NormalScoreBoard", result, 0, 60, 800, 500);
			over.normalScoreBoard = normal.gameObject;
			over.pointsValue = Kit.Text("PointsValue", normal, 200, 180, "", 300);
			over.timeBonusValue = Kit.Text("TimeBonusValue", normal, 200, 90, "", 300);
			over.totalScoreValue = Kit.Text("TotalScoreValue", normal, 200, 0, "", 300);
			over.highScoreValue = Kit.Text("HighScoreValue", normal, 200, -90, "", 300);
			over.gamesWonValue = Kit.Text("GamesWonValue", normal, 200, -180, "", 300);

			// New deal goes to the level's OnGameOverDoneClick. Its caption is named NewDealText.
			over.newDealButton = Kit.Button("NewDealButton", result, 0, -420, 400, 120, level, "OnGameOverDoneClick");
			over.newDealText = Kit.Caption(over.newDealButton, "NewDealText");
			Kit.Button("RetryButton", result, 0, -570, 400, 120, level, "OnGameOverRetry", "retry");
			panel.SetActive(false);
		}

		/// <summary>The three new-game native ad panels and the object registered for their impressions.</summary>
		static void BuildAdPanels()
		{
			// A 900 by 1000 panel. AdPanel puts its icon at (-350, 400) and its close button at
			// (400, 450).
			NativeADPanel center = AdPanel("NewGameADPanel", 900, 1000);
			level.newGameADPanel = center.gameObject;
			// 840 by 440 is about the size of the cover AdPanel makes, 840 by 436.8 (0.52 of 840).
			// The full and card panels below match their covers the same way: 1020 by 530 and 740
			// by 385.
			level.newGameActionButton = Kit.Button("ActionButton", center.transform, 0, 0, 840, 440);
			// At -400 of a 1000-high panel, the button centre is 100 pixels above the bottom edge.
			// For the full panel the gap is 160 and for the card panel it is 80.
			level.newGameCallToAction = CallToAction(center, -400);

			NativeADPanel full = AdPanel("NewGameFullADPanel", 1080, 1920);
			level.newGameADPanel_Full = full.gameObject;
			level.newGameActionButton_Full = Kit.Button("ActionButton", full.transform, 0, 0, 1020, 530);
			level.newGameIconButton_Full = Kit.Button("IconButton", full.transform, -460, 880, 120, 120);
			level.newGameCallToAction_Full = CallToAction(full, -800);

			NativeADPanel card = AdPanel("NewGameCardADPanel", 800, 800);
			level.newGameADPanel_Card = card.gameObject;
			level.newGameActionButton_Card = Kit.Button("ActionButton", card.transform, 0, 0, 740, 385);
			level.newGameCallToAction_Card = CallToAction(card, -320);

			// A hidden full-screen rect that the level holds.
			level.newGameImpression = Kit.Hidden(Kit.UI("NewGameImpression", canvas, 0, 0, 1080, 1920)).gameObject;
			// An empty prefab with no components.
			level.menuADImpressiomPrefab = Kit.Prefab("ADImpression");
		}

		/// <summary>
		/// The layout follows from the panel's size w by h. The icon sits 100 pixels in from the
		/// top-left corner, the close button 50 in from the top-right, and the cover fills the
		/// width less 60, at 0.52 of that width in height.
		/// </summary>
		static NativeADPanel AdPanel(string name, float w, float h)
		{
			var panel = Kit.Image(name, canvas, 0, 0, w, h, typeof(NativeADPanel)).GetComponent<NativeADPanel>();
			Transform p = panel.transform;
			panel.iconImage = Kit.Image("Icon", p, -w / 2 + 100, h / 2 - 100, 120, 120);
			panel.title = Kit.Text("Title", p, 60, h / 2 - 70, "", w - 320, 60);
			panel.socialContext = Kit.Text("SocialContext", p, 60, h / 2 - 130, "", w - 320, 60);
			panel.coverImage = Kit.Image("Cover", p, 0, 0, w - 60, (w - 60) * 0.52f);
			Kit.Button("CloseButton", p, w / 2 - 50, h / 2 - 50, 80, 80, panel, "HideAD");
			// Every ad panel starts hidden.
			panel.gameObject.SetActive(false);
			return panel;
		}

		static Button CallToAction(NativeADPanel panel, float y)
		{
			// No listener is attached here. The caption child is named CallToAction.
			Button button = Kit.Button("CallToActionButton", panel.transform, 0, y, 500, 120);
			panel.callToAction = Kit.Caption(button, "CallToAction");
			return button;
		}

		/// <summary>The UI prefabs LevelController instantiates: toasts, how to play, its tip, the reward boxes, the hint store.</summary>
		static void BuildUIPrefabs()
		{
			// The toast prefab is a 900 by 120 rect with a CanvasGroup and one text.
			RectTransform title = Kit.PrefabUI("Title", 900, 120, typeof(CanvasGroup));
			Kit.Text("TitleText", title, 0, 0, "", 900, 120);
			level.titlePrefab = title.gameObject;

			// Made under the Prefabs root, so this panel is a prefab.
			Transform teaching = Kit.Image("HowToPlayPanel", Kit.Prefabs, 0, 0, 1000, 1500).transform;
			Kit.Label("TitleText", teaching, 0, 680, "title_how_to_play");
			Kit.Label("Text", teaching, 0, 40, "how_to_play_text", 900, 1100);
			Kit.Button("CloseButton", teaching, 0, -640, 400, 110, level, "HideHowToPlayPanel", "close");
			level.teachingPanelPrefab = teaching.gameObject;

			// The pivot that LevelController.HitFloatingHowToPlayButton takes: a fifth in from the left, at the bottom.
			Button tip = Kit.Button("HowToPlayTip", Kit.Prefabs, 0, 0, 500, 100);
			((RectTransform)tip.transform).pivot = new Vector2(0.2f, 0);
			// The tip gets a CanvasGroup.
			tip.gameObject.AddComponent<CanvasGroup>();
			// With pivot (0.2, 0) on a 500 by 100 rect, the rect's centre lies 250 - 100 = 150
			// right of and 50 above the pivot. So the text at (150, 50) is centred on the tip.
			Kit.Text("Text", tip.transform, 150, 50, "", 500, 100);
			level.floatingHowToPlayPrefab = tip.gameObject;

			// Three reward boxes are built. Only the magic box is marked isMagicBox.
			level.adBoxPrefab = RewardBox("AdBox", false);
			level.adBoxShufflePrefab = RewardBox("AdBoxShuffle", false);
			level.magicBoxPrefab = RewardBox("MagicBox", true);

			GameObject hintStore = Kit.Image("HintStorePanel", Kit.Prefabs, 0, 0, 1080, 1920, typeof(HintStoreDialog)).gameObject;
			Transform box = Kit.Image("Dialog", hintStore.transform, 0, 0, 800, 600).transform;
			Kit.Label("MessageText", box, 0, 100, "dlg_no_more_hint", 700, 200);
			// The buy button gets no listener here.
			Kit.Button("BuyButton", box, 0, -170, 400, 120, null, null, "magic");
			// On a dialog 600 high, the 60-high bar at y 270 spans 240 to 300, flush with the
			// dialog's top. The close button sits at its right, x 360 of 800.
			Kit.Button("DlgCloseButton", Kit.Image("BarImage", box, 0, 270, 800, 60).transform, 360, 0, 60, 60);
			level.hintStorePanelPrefab = hintStore;
		}

		/// <summary>A reward box (MagicADBox): the timer, the highlight and the card that flies to the magic button.</summary>
		static GameObject RewardBox(string name, bool isMagicBox)
		{
			Transform box = Kit.Image(name, Kit.Prefabs, 0, 0, 200, 200, typeof(Button), typeof(MagicADBox)).transform;
			box.GetComponent<MagicADBox>().isMagicBox = isMagicBox;
			Kit.Image("AdBoxHighlight", box, 0, 0, 260, 260);
			Kit.Image("MagicTimerBg", box, 70, 70, 60, 60);
			// A Filled image draws only part of itself, following its fill amount; this one is the
			// timer's face over MagicTimerBg.
			Kit.Image("MagicTimer", box, 70, 70, 60, 60).type = Image.Type.Filled;
			Kit.Image("AdAnimBox", box, 0, 0, 120, 160);
			// Only the ad boxes get the cover with a cross, the lock and the light group.
			if (!isMagicBox)
			{
				Kit.Image("CrossImage", Kit.Image("CoverImage", box, 0, 40, 180, 80).transform, 0, 0, 60, 60);
				Kit.Image("LockImage", box, 0, -20, 60, 70);
				Kit.UI("LightGroup", box, 0, 0, 200, 200, typeof(CanvasGroup));
			}
			return box.gameObject;
		}

		/// <summary>RemoveAD holds the remove-ads button shown with the menus and its purchase panel.</summary>
		static void BuildRemoveAd()
		{
			// A full-screen holder without an Image, carrying RemoveAD.
			var remove = Kit.UI("RemoveAD", canvas, 0, 0, 1080, 1920, typeof(RemoveAD)).GetComponent<RemoveAD>();
			// The button sits near the top right of the canvas, at (400, 840).
			remove.removeAdButton = Kit.Button("RemoveAdButton", remove.transform, 400, 840, 220, 90, remove, "OnRemoveAdButtonClick", "remove_ads").gameObject;
			// Unlike the other Kit.Panel calls in this scene, this panel is made active.
			GameObject panel = Kit.Panel("RemoveAdPanel", remove.transform, true);
			Transform box = Kit.Image("Dialog", panel.transform, 0, 0, 800, 600).transform;
			Kit.Label("TitleText", box, 0, 200, "remove_ads");
			Kit.Button("BuyButton", box, 0, -150, 400, 120, remove, "OnBuyButtonClick", "remove_ads");
			Kit.Button("CloseButton", box, 350, 250, 80, 80, remove, "OnCloseButtonClick");
			remove.removeAdPanel = panel;
		}
	}
}
