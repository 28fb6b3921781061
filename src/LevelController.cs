/*
 * Runs one solitaire table in Unity. It deals new games or restores saved ones into tableau piles,
 * a stock, a waste and foundations, and turns touches, hints, magic and auto-complete into
 * CardAction objects. RunCardAction applies each action to the pile lists, tweens the card objects
 * with DOTween, updates score and moves, and then checks for a win or a stuck board; the actions
 * stack holds what undo reverses. Flags such as isAnimating, isShowingDialog, isAutoCompleting and
 * isDragging gate Update, so input, auto hints and bar hiding run only while the board is idle.
 * Around the game it opens panels and additive scenes, limits hints, spends magic, and loads and
 * shows banner, menu, interstitial and reward ads. Some of those ads are tied to how many stock
 * cards are left.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using IxriTra;

/// <summary>
/// Scene controller for the play table. It owns every pile list and card object, and Awake
/// publishes its GameObject through the static level field.
/// </summary>
public class LevelController : MonoBehaviour
{
    [Header("Prefabs & GameObjects")]
    public GameObject backgroundObject;
    public GameObject bottomBanner;
    public GameObject cardPrefab;
    public GameObject highlightPrefab;
    public GameObject magicWandPrefab;
    public Text scoreText;
    public Text timeText;
    public Text movesText;
    public Text gameModeText;
    public GameObject reuseSlot;
    public GameObject arrowUp;
    public GameObject bottomBar;
    public GameObject magicbutton;
    public GameObject netErrorDlg;
    public GameObject titlePrefab;
    public GameObject autoCollectButton;
    public GameObject floatingVideoButton;
    public GameObject teachingPanelPrefab;
    public GameObject floatingHowToPlayPrefab;
    public GameObject adBoxPrefab;
    public GameObject adBoxShufflePrefab;
    public GameObject magicBoxPrefab;
    public GameObject shuffleWandPrefab;
    public GameObject hintStorePanelPrefab;
    public Transform howToPlayTransform;
    public Transform rewardBoxTransform;
    public Transform floatingHowToPlayTransfrom;
    public Image hintTimesImage;
    public Image hintLightImage;
    /// <summary>
    /// Counter sprites indexed by remaining hints (CAN_HINT_TIME - hintTimes), so it needs an entry
    /// for every value from 0 to CAN_HINT_TIME, which is six sprites when CAN_HINT_TIME is 5.
    /// </summary>
    public Sprite[] hintTimesImageList;
    [Header("Panels")]
    public GameObject autoCompletePanel;
    public GameObject gameOverPanel;
    public GameObject optionsPanel;
    public GameObject playMenuPanel;
    public GameObject themePanel;
    public GameObject newGameADPanel;
    public GameObject newGameADPanel_Full;
    public GameObject newGameADPanel_Card;
    public GameObject maskPanel;
    public GameObject magicstorePanel;
    public GameObject loadingPanel;
    public GameObject titlePanel;
    public GameObject gameModePanel;
    public GameObject loseDialogPanel;
    [Header("Audios")]
    public AudioClip[] scoreAudioClips;
    public AudioSource scoreAudio;
    public AudioSource collectAudio;
    public AudioSource crownEarnedAudio;
    public AudioSource popAudio;
    public AudioSource closeAudio;
    public AudioSource switchAudio;
    public AudioSource dingAudio;
    public AudioSource dateSelAudio;
    public AudioSource hintAudio;
    public AudioSource stockclickAudio;
    public AudioSource magicShuffleAudio;
    public AudioSource magicStarShuffleAudio;
    [Header("Particle System")]
    public ParticleSystem boomParticleSystem;
    public ParticleSystem autoParticleSystem;
    public ParticleSystem starsParticleSystem;
    [Header("ADs")]
    public Image iconImage;
    public Text title;
    public Text socialContext;
    public Text callToAction;
    public Button callToActionButton;
    public Button adCoverButton;
    public Button newGameCallToAction;
    public Button newGameActionButton;
    public Button newGameCallToAction_Full;
    public Button newGameActionButton_Full;
    public Button newGameIconButton_Full;
    public Button newGameCallToAction_Card;
    public Button newGameActionButton_Card;
    public Button menuADActionButton;
    public GameObject newGameImpression;
    public GameObject menuADImpressiomPrefab;
    public Button bottomBannerActionButton;


    /// <summary>
    /// Card size in world units. CardContainsPoint uses half of each for point hits, and
    /// CardIntersect uses the full values, so two cards overlap when their centres are closer than
    /// one card size.
    /// </summary>
    private const float CARD_WIDTH = 1.44f;
    private const float CARD_HEIGHT = 2.18f;
    private const float CARD_HIGHLIGHT_HEIGHT = 2.48f;
    /// <summary>
    /// Vertical step between cards in a tableau column: 0.34 below a face-down card and
    /// REVEALED_PILE_SPACE_V (0.68) below a face-up one, as summed in GetCardPosition.
    /// </summary>
    private const float PILE_SPACE_V = 0.34f;
    /// <summary>
    /// Gap between columns. CARD_WIDTH + PILE_SPACE_H = 1.525, the same column pitch
    /// GetCardPosition uses, so GetColumn and card placement agree.
    /// </summary>
    private const float PILE_SPACE_H = 0.085f;
    private const float REVEALED_PILE_SPACE_V = 0.68f;
    private const float FOUNDATION_SPACE = 1.54f;
    /// <summary>
    /// The waste fans at most three cards, at x offsets 0, 0.64 and 1.28 from wastePosition; older
    /// cards sit under the first slot.
    /// </summary>
    private const float WASTE_SPACE = 0.64f;
    /// <summary>
    /// World y of the first tableau row. Touches below it that hit no card can toggle the bottom
    /// bar, and HitTableauCard ignores anything above this row's top edge.
    /// </summary>
    private const float PILE_START_Y = 4.76f;
    /// <summary>
    /// While a banner is loaded, touches at or below this y belong to the banner and never toggle
    /// the bar.
    /// </summary>
    private const float BANNER_TOP = -8.17f;

    /// <summary>
    /// Sorting-order base for cards being dragged or animated (DRAG_ORDER + i), so they draw over
    /// the piles. Stock cards use STOCK_ORDER + index.
    /// </summary>
    private const int DRAG_ORDER = 100;
    private const int STOCK_ORDER = 30;

    /// <summary>
    /// Hints allowed per deal when hintLimit is on; hintTimes counts the ones used.
    /// </summary>
    private const int CAN_HINT_TIME = 5;

    /// <summary>
    /// Standard tween time. It is also the longest press, in seconds, that still counts as a tap in
    /// HandleTouchUpdate.
    /// </summary>
    private const float ACTION_DURATION = 0.2f;
    private const float AUTO_ACTION_DURATION = 0.1f;

    private const float BOTTOM_BAR_Y = -888.5f;
    private const float MAGIC_BUTTON_X = 445.0f;

    /// <summary>
    /// Auto hints come in pairs: after ResetAutoHintTime the first fires, the second follows 2 s
    /// later, and then AUTO_HINT_COUNT is reached and the 15 s wait starts again.
    /// </summary>
    private const float AUTO_HINT_INTERVAL = 15f;
    private const float AUTO_HIDE_BOTTOM_INTERVAL = 10f;
    private const float AUTO_HINT_COUNT = 2f;
    private const float ANIMATION_DURATION = 0.2f;
    private const float FLOATINGVIDEO_BUTTON_X = -415.0f;
    /// <summary>
    /// After a waste recycle, a flip-box position is only chosen when the new stock holds at least
    /// this many cards.
    /// </summary>
    private const float FLIP_AD_MIN_STOCK_COUNT = 5;
    /// <summary>
    /// World positions of the leftmost foundation, the first waste slot and the stock; foundations
    /// repeat every FOUNDATION_SPACE to the right.
    /// </summary>
    private Vector3 foundationPos = new Vector3(-4.56f, 7.09f);
    private Vector3 wastePosition = new Vector3(1.72f, 7.09f);
    private Vector3 stockPosition = new Vector3(4.56f, 7.09f);
    /// <summary>
    /// The first auto hint after launch comes 3 s after the board is ready instead of the usual
    /// interval.
    /// </summary>
    private bool isFirstHint = true;
    /// <summary>
    /// When true, the next app resume shows no resume ad. It is set whenever another ad is shown or
    /// clicked, and starts true so the first resume after launch is also skipped.
    /// </summary>
    private bool ignoreNextResumeAD = true;
    private long bannerRefreshInterval = 120;
    /// <summary>
    /// Time of the last shown resume ad, or launch; ShowResumeAD needs 10 minutes to have passed
    /// since it.
    /// </summary>
    private DateTime resumeTime = DateTime.Now;
    private bool isFirstFlipReward = true;
    /// <summary>
    /// Pile model: tableau index 0 is the deepest card, stock index 0 is the next card drawn, the
    /// last waste card is the top one, and foundations are stacks with the top card on Peek.
    /// </summary>
    private List<Card> cards;
    private Stack<CardAction> actions;
    private List<Card>[] tableauStacks;
    private List<Card> stockCards;
    private List<Card> wasteCards;
    private Stack<Card>[] foundationStacks;
    private int totalScore;
    private float time;
    private int moves;
    /// <summary>
    /// How many times the waste has been turned back into the stock this deal. ReuseWasteEnabled
    /// uses it to allow only two recycles in Vegas draw-three.
    /// </summary>
    private int reuseStockTimes;
    private GameMode gameMode;
    private bool isDragging = false;
    /// <summary>
    /// True when lifting the dragged cards leaves a face-down card on top of the origin pile. The
    /// resulting action then becomes MoveAndReveal, which flips that card and scores 5.
    /// </summary>
    private bool revealAfterMoving;
    private List<Card> draggingCards;
    private Vector3 draggingOffset;
    private Vector3 originPosition;
    /// <summary>
    /// Where the dragged cards came from: (row, column) for the tableau, (index, 0) for the waste,
    /// and (count left after the pop, foundation index) for a foundation.
    /// </summary>
    private CardIndex draggingCardIndex;
    private CardPlaceType draggingOriginType;
    private float mouseDownTime;
    private float autoHideBottomTime = 0;
    private float nextAutoHintTime = 0;
    private float lastCollectTime = 0;
    private int lastCollectAudioIndex = 0;
    private int autoHintCount = 0;
    private bool isTimeTicking = false;
    private bool isAnimating = false;
    private bool isPlayingGame = false;
    private bool isAutoCompleting = false;
    private bool isShowingDialog = false;
    private bool isPresentingScene = false;
    private bool autoDialongShown = false;
    private bool isShowingHint = false;
    private bool isMagicAnimating = false;
    /// <summary>
    /// Consecutive actions after which no hint exists. When it exceeds the cards in stock plus
    /// waste, the whole stock has been cycled without a useful move, and the board is treated as
    /// stuck.
    /// </summary>
    private int stockHintCount = 0;
    /// <summary>
    /// True while the quit dialog is open, so a second Escape closes it instead of reopening it.
    /// </summary>
    private bool dialogCancellable = false;
    private bool bottomBarHidden = false;
    private bool isSwitchingBar = false;
    /// <summary>
    /// Set true at the start of RunCardAction and cleared by sub-actions that must not count as a
    /// move: foundation to foundation, a tap on an empty stock and waste, or a recycle that is not
    /// allowed.
    /// </summary>
    private bool shouldAddMoves;
    private bool lastGameWin = false;
    private bool draw3DialogOpen = false;
    private bool isTapTitleShowed = false;
    /// <summary>
    /// Hints used this deal while hintLimit is on; restored from saved state and reset by
    /// ShowHintTimes(true).
    /// </summary>
    private int hintTimes = 0;
    private GameObject floatingHowToplay;

    private GameObject howToPlayPanel;
    private GameObject adBoxObj;
    private GameObject hintStorePanel;
    private UnLockThemes unLockController;
    private bool isfloatingHowToPlayShowing;
    private bool hintLimit = false;
    /// <summary>
    /// True when the current reward box has no timer. ShowAdBoxAnim then leaves it in place, and a
    /// waste recycle does not hide it.
    /// </summary>
    private bool thisBoxIsForever;
    /// <summary>
    /// Local time from the server timestamp. networkTime is its date as an integer from
    /// Magic.GetDate, and 0 means not fetched yet, which blocks the free magic box and sends the
    /// magic store through a fresh fetch.
    /// </summary>
    private DateTime networkDateTime;
    private int networkTime;

    //audios
    private AudioSource errorAudio;
    private AudioSource shuffleAudio;
    private AudioSource moveAudio;
    private AudioSource undoAudio;
    private AudioSource victoryAudio;
    private AudioSource bgAudio;


    /// <summary>
    /// ignoreNextNewGameAD skips the new-game ad at the next deal animation. shouldShowResumeAD is
    /// the 5 s window in which a freshly loaded resume ad may still be shown.
    /// </summary>
    private bool ignoreNextNewGameAD;
    private bool shouldShowResumeAD;
    private bool isLoadingResumeAD;


    private MultiBannerAD multiBannerAD;
    private NativeAD bannerNativeAD;
    private bool isRefreshingBannerAD;
    private bool isBannerADLoaded;
    private bool isLoadingBannerNativeAD;


    private NativeAD menuAD;
    private GameObject menuADImpression;
    private GameObject bannerADImpression;
    private bool isLoadingMenuAD;
    /// <summary>
    /// Times the current menu ad has been shown; once it is above 2, HidePlayMenu loads a fresh
    /// one.
    /// </summary>
    private int menuADShownCount;


    //flip reward video
    private int showFlipCardIndex;


    private MultiInterstitialAD quitGameAD;
    private bool isLoadingQuitAD;

    private MultiRewardVideoAD flipRewardAD;
    private bool isLoadingFlipReward;
    private bool isFlipRewardLoaded;
    /// <summary>
    /// Chooses the reward for the flip video: true shuffles the face-down cards, false plays one
    /// magic move.
    /// </summary>
    private bool isFlipActionShuffle;

    /// <summary>
    /// 游戏统计数据
    /// </summary>
    private int tapStockCount;
    /// <summary>
    /// Per-deal counters. InitializeCards resets them, and the first tap, drag and stock action and
    /// the win and lose summaries report them.
    /// </summary>
    private int tapCardCount;
    private int dragCardCount;
    private int hintCount;
    private int undoCount;
    private ChallengeInfo challengeInfo;
    public static GameObject level;

    void Awake()
    {
        // Shared audio is found by tag, so each tag must exist in the scene when this runs, or
        // GetComponent is called on a null result.
        level = gameObject;
        errorAudio = GameObject.FindGameObjectWithTag("AudioError").GetComponent<AudioSource>();
        shuffleAudio = GameObject.FindGameObjectWithTag("AudioShuffle").GetComponent<AudioSource>();
        moveAudio = GameObject.FindGameObjectWithTag("AudioMove").GetComponent<AudioSource>();
        undoAudio = GameObject.FindGameObjectWithTag("AudioUndo").GetComponent<AudioSource>();
        victoryAudio = GameObject.FindGameObjectWithTag("AudioVictory").GetComponent<AudioSource>();
        bgAudio = GameObject.FindGameObjectWithTag("AudioBg").GetComponent<AudioSource>();
    }

    void Start()
    {
        // Adding 0.5 before the int cast rounds to the nearest second, e.g. 2.6 s becomes 3.
        int launchTime = (int)(Time.time + 0.5f);
        AnalyticsHelper.ReportPDEvent("performance", "launch_time", launchTime.ToString());

        ThemeManager.manager.RefreshDefaultBackgroundIndex();
        ChangeBackground();
        MusicOptionChange();
        GameState restoredState = null;
        // A launch from the daily-challenge push opens the daily scene and leaves restoredState
        // null, so a fresh deal is made behind it instead of restoring the saved game.
        if (IsDailyChallengePush())
        {
            AnalyticsHelper.ReportPDEvent("push", "daily_challenge", "launch");
            AnalyticsHelper.TrackUserBehavior("game", "push_launch");
            OpenDailyChallenge();
        }
        else
        {
            AnalyticsHelper.TrackUserBehavior("game", "normal_launch");
            restoredState = GameState.LoadState();
        }

        string deck = null;
        // First launch deals the fixed Card.FIRST_DECK and switches the hint limit on.
        if (UserActiveInfo.IsFirstLaunch())
        {
            deck = Card.FIRST_DECK;
            PlayerPrefs.SetInt("hint_limit", 1);
        }

        // The hint_limit preference persists across launches. Owning ad removal clears it for good
        // instead of applying it.
        if (PlayerPrefs.GetInt("hint_limit") != 0)
        {
            if (!IAPHelper.IsRemoveAdsUnlocked())
            {
                hintLimit = true;
            }
            else
            {
                PlayerPrefs.SetInt("hint_limit", 0);
            }
        }
        if (hintLimit)
        {
            InitHintLightAnim();
        }
        // A restored game keeps its mode and, under the limit, its used hints. A new deal takes
        // its mode from the Vegas scoring option and starts with zero hints used.
        if (restoredState != null)
        {
            gameMode = restoredState.gameMode;
            if (hintLimit)
            {
                hintTimes = restoredState.hintTimes;
            }
        }
        else
        {
            if (GameOptions.options.IsVegasScore())
            {
                gameMode = GameMode.Vegas;
            }
            else
            {
                gameMode = GameMode.Winning;
            }

            hintTimes = 0;
        }

        // InitializeCards must run before GenerateCards, which spawns objects from the lists it
        // fills. The deck argument only matters when nothing was restored.
        InitializeCards(false, restoredState, deck);
        // Prevents the new-game ad from firing during the very first deal animation; GenerateCards
        // clears the flag once that moment passes.
        ignoreNextNewGameAD = true;
        // A restored game is spawned straight into place; only a new deal gets the dealing
        // animation.
        GenerateCards(restoredState == null);
        GameSession.currentSession.totalCount = 1;
        gameModeText.text = GetGameModeText(gameMode);
        // Any ad click means the app will likely be backgrounded, so the following resume is told
        // not to show its own ad.
        ADBehavior.instance.SetADClickCallback(() =>
        {
            ignoreNextResumeAD = true;
        });

        if (UserActiveInfo.ShouldShowTutorial())
        {
            CreateHowToPlayFloatingWindow();
        }
        // The unlock controller is looked up by a fixed child path under the theme panel, so that
        // hierarchy must stay as named.
        unLockController = themePanel.transform.Find("ThemeDialog/UnLockThemes").GetComponent<UnLockThemes>();
        unLockController.LockInit();
        ShowHintTimes();
        // Network time, the bottom native banner and the menu ad start loading in the background
        // at launch.
        GetNetWorkTime();
        LoadBannerNativeAD();
        LoadMenuAD();
    }

    private void OnDestroy()
    {
        // Drops the ad-click callback so ADBehavior does not keep calling into this destroyed
        // controller.
        ADBehavior.instance.SetADClickCallback(null);
    }

    // Update is called once per frame
    void Update()
    {
        // While an additive scene (daily, store, statistics) is on top, or the loading panel
        // shows, the table ignores all input and timers. The scene's closed callback clears
        // isPresentingScene again.
        if (isPresentingScene)
        {
            return;
        }

        if (loadingPanel.activeSelf)
        {
            return;
        }

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            OnEscape();
        }
        // Touches only go to the board when no deal or move animation, auto-complete or dialog is
        // running.
        if (!isAnimating && !isAutoCompleting && !isShowingDialog)
        {
            HandleTouchUpdate();
        }
        // The game clock only runs once RunCardAction has started it with the first move, and
        // stops when a win is shown.
        if (isTimeTicking)
        {
            SetTime(time + Time.deltaTime);
        }
        // The auto hint needs the board fully idle, including no drag and no hint already
        // animating, and its scheduled time reached.
        if (IsPlayingGame && !isShowingDialog && !isAutoCompleting && !isAnimating && !isDragging && !isShowingHint &&
             nextAutoHintTime < Time.time)
        {
            AutoShowHint();
        }
        // The bottom bar hides by itself once autoHideBottomTime passes; every interaction pushes
        // that time 10 s ahead.
        if (IsPlayingGame && !isShowingDialog && !isAutoCompleting && !isAnimating && autoHideBottomTime < Time.time)
        {
            AutoHideBottomBar();
        }
    }

    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            // On pause the game is saved first, then the theme click counters are reported once
            // and zeroed so the next pause reports only new clicks.
            SaveGame();
            int ass = BackgroundEffects.bgEffects.assClickCount;
            if(ass != 0)
            {
                AnalyticsHelper.ReportPDEvent("theme_click", "ass", ass.ToString());
                BackgroundEffects.bgEffects.assClickCount = 0;
            }
            int fish = BackgroundEffects.bgEffects.fishClickCount;
            if(fish != 0)
            {
                AnalyticsHelper.ReportPDEvent("theme_click", "fish", fish.ToString());
                BackgroundEffects.bgEffects.fishClickCount = 0;
            }
        }
        else
        {
            // Skips the resume ad once when flagged or when the play menu is open, and clears the
            // flag so only that single resume is skipped.
            if (ignoreNextResumeAD || playMenuPanel.activeSelf)
            {
                ignoreNextResumeAD = false;
                shouldShowResumeAD = false;
            }
            else
            {
                ShowResumeAD();
            }

            // Refreshes server time if it was never fetched or is a day or more old.
            if (networkTime == 0 || networkDateTime.AddDays(1) <= DateTime.Now)
            {
                GetNetWorkTime();
            }
            
        }

        ResetAutoHideBottomTime();
    }

    private void GetNetWorkTime()
    {
        StartCoroutine(HTTPClient.Timestamp(delegate (TimeModel model)
        {
            
            // Any failed or empty response is ignored, so the previous networkTime, which may be
            // 0, stays in use.
            if (model == null || model.code != 0 || model.data == null || model.data.ts <= 0)
            {
                return;
            }
            networkDateTime = CalendarHelper.GetLocalDateTime(model.data.ts);
            networkTime = Magic.magic.GetDate(networkDateTime);
            DailyChallengeInfo.instance.today = networkDateTime;
        }));
    }

    void OnDailyChallenge(string message)
    {
        // A daily-challenge request arriving while a dialog or auto-complete is running is dropped
        // rather than queued.
        if (isShowingDialog || isAutoCompleting)
        {
            return;
        }

        OpenDailyChallenge();
    }

    private bool IsDailyChallengePush()
    {
        // Only Android asks the native player activity whether the app was opened from the daily
        // push; every other platform returns false.
        if (Application.platform == RuntimePlatform.Android)
        {
            AndroidJavaClass activityCls = new AndroidJavaClass("com.elsafen.solitaire.UnityPlayerActivity");
            if (activityCls != null)
            {
                return activityCls.CallStatic<bool>("isDailyChallenge");
            }
        }

        return false;
    }

    private void SaveGame()
    {
        // The session record is saved in every case. The board is not saved mid-animation,
        // mid-drag or during auto-complete, because dragged cards have already been removed from
        // their pile lists and would be missing.
        GameSession.SaveCurrentSession();

        if (isAnimating || isDragging || isAutoCompleting)
        {
            return;
        }

        // An empty tableau counts as a finished game, and the saved state is cleared so the next
        // launch deals fresh.
        bool gameOver = true;
        foreach (List<Card> pile in tableauStacks)
        {
            if (pile.Count > 0)
            {
                gameOver = false;
                break;
            }
        }
        if (gameOver)
        {
            GameState.SaveGameState(null);
        }
        else
        {
            GameState.SaveGameState(new GameState()
            {
                cards = cards,
                actions = actions,
                tableauStacks = tableauStacks,
                stockCards = stockCards,
                wasteCards = wasteCards,
                foundationStacks = foundationStacks,
                time = time,
                score = totalScore,
                moves = moves,
                reuseStockTimes = reuseStockTimes,
                gameMode = gameMode,
                challengeInfo = challengeInfo,
                hintTimes = hintTimes
            });
        }
    }

    private void CreateHowToPlayFloatingWindow()
    {
        // The floating tip pops in, opens the teaching panel when tapped, and fades away by itself
        // after AUTO_HIDE_BOTTOM_INTERVAL. isfloatingHowToPlayShowing makes sure only one of the
        // tap, the timeout or SwitchBottomBar destroys it.
        isfloatingHowToPlayShowing = true;
        floatingHowToplay = Instantiate(floatingHowToPlayPrefab, floatingHowToPlayTransfrom);

        // Drawn first among its siblings, so it sits behind the other elements under the same
        // parent.
        floatingHowToplay.transform.SetAsFirstSibling();
        floatingHowToplay.transform.Find("Text").GetComponent<Text>().text = LanguageManager.Instance.Get("teaching_tip");

        // A zero-length fade sets alpha to 0 at once, so the 0.5 s fade that follows starts from
        // transparent.
        floatingHowToplay.GetComponent<CanvasGroup>().DOFade(0, 0);
        floatingHowToplay.GetComponent<CanvasGroup>().DOFade(1, 0.5f);

        floatingHowToplay.transform.localScale = Vector3.zero;
        // Starts from zero scale, overshoots to 1.2 in 0.2 s, then settles to 1 in another 0.2 s.
        floatingHowToplay.transform.DOScale(new Vector3(1.2f, 1.2f, 1.2f), 0.2f).OnComplete(() =>
        {
            floatingHowToplay.transform.DOScale(Vector3.one, 0.2f);
        });

        // Tapping opens the teaching panel under the mask as a dialog; HideHowToPlayPanel later
        // clears both.
        floatingHowToplay.GetComponent<Button>().onClick.AddListener(() =>
        {
            if (isfloatingHowToPlayShowing)
            {
                isfloatingHowToPlayShowing = false;
                AnalyticsHelper.ReportPDEvent("ui_bar", "how_to_play", string.Empty);
                SetIsShowingDialog(true);
                MaskFadeIn();
                ShowHowToPlayPanel();
                floatingHowToplay.GetComponent<CanvasGroup>().DOFade(0, 0.5f).OnComplete(() =>
                {
                    Destroy(floatingHowToplay);
                });

            }
        });


        // This delayed fade always runs, but it only destroys the tip if nothing else has
        // dismissed it during the 10 s.
        floatingHowToplay.GetComponent<CanvasGroup>().DOFade(0, 0.5f).SetDelay(AUTO_HIDE_BOTTOM_INTERVAL).OnComplete(() =>
        {
            if (isfloatingHowToPlayShowing)
            {
                isfloatingHowToPlayShowing = false;
                Destroy(floatingHowToplay);
            }

        });
    }

    public bool IsPlayingGame
    {
        get
        {
            return this.isPlayingGame;
        }
        set
        {
            this.isPlayingGame = value;
        }
    }

    /// <summary>
    /// Closing a dialog restarts the bar-hide countdown, so the bar does not vanish right away on a
    /// time that ran out while the dialog was open.
    /// </summary>
    public void SetIsShowingDialog(bool value)
    {
        this.isShowingDialog = value;
        if (!value)
        {
            ResetAutoHideBottomTime();
        }
    }

    public bool GetIsShowingDialog()
    {
        return this.isShowingDialog;
    }

    private void PlayBuyHintAnim()
    {
        // The bottom bar is shown first, because the stars fly down towards it at (2.2, -8.8).
        if (bottomBarHidden)
        {
            SwitchBottomBar();
        }
        if (!GameOptions.options.soundOff && magicStarShuffleAudio != null)
        {
            magicStarShuffleAudio.Play();
        }
        GameObject starsParticleSystemObject = Instantiate(starsParticleSystem.gameObject);

        PlayStarsFlashedAcross(starsParticleSystemObject, new Vector3(0, -3.2f, 0), new Vector3(2.2f, -8.8f, 0));
    }

    public void PlayStarsFlashedAcross(GameObject taget, Vector3 startPos, Vector3 endPos)
    {

        // Builds a quadratic Bezier path from startPos to endPos. Its control point is the
        // midpoint moved at random by up to half the straight distance on each axis, so every
        // flight curves differently.
        Vector2 startPoint = new Vector2(startPos.x, startPos.y);
        Vector2 endPoint = new Vector2(endPos.x, endPos.y); //新位置
        //计算当前两点之间的距离
        float distance = Vector2.Distance(startPoint, endPoint) / 2;
        //得到两点之间的中点
        float middle_x = (startPos.x + endPos.x) / 2;
        float middle_y = (startPos.y + endPos.y) / 2;
        //创建控制点的坐标值
        float control_x = middle_x + UnityEngine.Random.Range(-distance, distance);
        float control_y = middle_y + UnityEngine.Random.Range(-distance, distance);
        Vector2 control = new Vector2(control_x, control_y);
        List<Vector2> point = new List<Vector2>();
        // Each sample nests Lerp three times with t = i / 25. Vector2.Lerp clamps t to [0, 1], so
        // from i = 25 on every one of the 100 points equals endPoint, and the star waits at the
        // end until the list runs out.
        float times = 25.0f; //贝塞尔曲线平滑度

        //进行平滑插值
        for (int i = 0; i < 100; i++)
        {
            //PO曲线
            Vector2 l_1 = Vector2.Lerp(startPoint, control, i / times);
            //P1曲线
            Vector2 l_2 = Vector2.Lerp(control, endPoint, i / times);
            //最终曲线
            Vector2 q_0 = Vector2.Lerp(l_1, l_2, i / times);
            point.Add(q_0);
        }

        StartCoroutine(PlayStarsMoveAnim(point, taget));
    }

    //Animate
    IEnumerator PlayStarsMoveAnim(List<Vector2> point, GameObject taget)
    {
        // Moves the target one path point per frame (Lerp with t = 1 is just point[i]) and
        // destroys it after the last point.
        for (int i = 1; i < point.Count; i++)
        {
            taget.transform.localPosition = Vector3.Lerp(point[i - 1], point[i], 1.0f);
            yield return null;
        }
        Destroy(taget);
    }

    public void ShowAdBoxAnim(bool isShuffle, bool isForever = false)
    {
        // A box without a timer stays until it is clicked or hidden explicitly; any other box is
        // replaced by the new one.
        if (adBoxObj != null && thisBoxIsForever)
        {
            return;
        }
        HideAdBoxAnim();
        thisBoxIsForever = isForever;

        // The analytics type joins the reward and lifetime, e.g. "shuffle_forever" or "magic".
        string type = (isShuffle ? "shuffle" : "magic") + (isForever ? "_forever" : string.Empty);
        GameObject adBox = Instantiate(isShuffle ? adBoxShufflePrefab : adBoxPrefab, rewardBoxTransform);
        // The click records which reward the video grants before hiding the box and showing the
        // video; OnADRewarded reads isFlipActionShuffle later.
        adBox.GetComponent<Button>().onClick.AddListener(delegate ()
        {
            isFlipActionShuffle = isShuffle;
            thisBoxIsForever = false;
            OnAdBoxClick();
            AnalyticsHelper.ReportPDEvent("flip_box", type, "play");
        });
        adBoxObj = adBox;
        if (!isForever)
        {
            // Timed boxes disappear after 9.75 s. Boxes without a timer also hide their timer
            // graphics.
            StartCoroutine(AutoHideBox(adBox));
        }
        else
        {
            adBox.transform.Find("MagicTimerBg").gameObject.SetActive(false);
            adBox.transform.Find("MagicTimer").gameObject.SetActive(false);
        }
        AnalyticsHelper.ReportPDEvent("flip_box", type, "appear");
    }

    public IEnumerator AutoHideBox(GameObject box)
    {
        yield return new WaitForSeconds(9.75f); 
        // Only hides the box if it is still the current one, so an old timer cannot remove a newer
        // box.
        if (box == adBoxObj)
        {
            HideAdBoxAnim();
        }
    }
    public void HideAdBoxAnim()
    {
        if (adBoxObj != null)
        {
            thisBoxIsForever = false;
            // The box object animates and destroys itself when it gets HideAndDestroy; this
            // controller only forgets the reference.
            adBoxObj.SendMessage("HideAndDestroy");
            adBoxObj = null;
        }
    }

    public void OnAdBoxClick()
    {
        HideAdBoxAnim();
        ShowFlipRewardAD();
    }

    public void ShowMagicBoxAnim()
    {
        // The free-magic box replaces any ad box and uses the same 9.75 s timer.
        HideAdBoxAnim();
        GameObject adBox = Instantiate(magicBoxPrefab, rewardBoxTransform);
        adBox.GetComponent<Button>().onClick.AddListener(delegate ()
        {
            OnMagicBoxClick();
            AnalyticsHelper.ReportPDEvent("flip_box", "free_magic", "get");
        });
        adBoxObj = adBox;
        StartCoroutine(AutoHideBox(adBox));
        AnalyticsHelper.ReportPDEvent("flip_box", "free_magic", "appear");
    }

    public void OnMagicBoxClick()
    {
        // Without a known server date the click does nothing. Otherwise the date is stored as
        // today's claim, which CanGiveFreeMagic checks, and clearing adBoxObj makes any pending
        // AutoHideBox for this box find a mismatch and do nothing.
        if (adBoxObj != null && networkTime != 0)
        {
            StopCoroutine("AutoHideBox");
            adBoxObj.SendMessage("PlayGetMagicAnimAndDestroy");
            PlayerPrefs.SetInt("free_magic", networkTime);
            adBoxObj = null;
        }
    }

    public void PlaySelectAudio()
    {
        // Every Play*Audio helper works the same way: it plays only when the source is assigned
        // and sound is not switched off in options.
        if (dateSelAudio != null && !GameOptions.options.soundOff)
        {
            dateSelAudio.Play();
        }
    }

    public void PlayPopAudio()
    {
        if (popAudio != null && !GameOptions.options.soundOff)
        {
            popAudio.Play();
        }
    }

    public void PlayCloseAudio()
    {
        if (closeAudio != null && !GameOptions.options.soundOff)
        {
            closeAudio.Play();
        }
    }

    public void PlayAutoParticleSystem()
    {
        autoParticleSystem.Play();
    }

    public void ShowHowToPlayPanel()
    {
        // The caller sets the dialog flag and fades in the mask; HideHowToPlayPanel reverses both.
        howToPlayPanel = Instantiate(teachingPanelPrefab, howToPlayTransform);
    }

    public void HideHowToPlayPanel()
    {
        if (howToPlayPanel != null)
        {
            MaskFadeOut();
            SetIsShowingDialog(false);
            Destroy(howToPlayPanel);
            howToPlayPanel = null;
        }
    }

    public void ShowFloatingVideoButton(){
        if (floatingVideoButton.activeSelf)
        {
            // Jumps off-screen to x = -735, fully transparent, then slides to
            // FLOATINGVIDEO_BUTTON_X and fades in over ANIMATION_DURATION.
            floatingVideoButton.transform.DOLocalMoveX(-735f, 0f);
            floatingVideoButton.GetComponent<Image>().DOFade(0, 0);
            
            floatingVideoButton.transform.DOLocalMoveX(FLOATINGVIDEO_BUTTON_X, ANIMATION_DURATION);
            floatingVideoButton.GetComponent<Image>().DOFade(1, ANIMATION_DURATION);
        }
    }

    public void OnFloatingVideoButtonClick()
    {
        // With no video views left, or one already loading, the button is just closed. During
        // auto-complete the click is ignored and the button stays.
        if (Magic.magic.CanLookADTime <= 0 || Magic.magic.isVideoAdLoading)
        {
            Magic.magic.CloseVideoButtonAndHighLight();
            return;
        }

        if (isAutoCompleting)
            return;

        // The video is shown only if one is loaded; in either case the button and its highlight
        // close afterwards.
        if (RewardVideoAD.IsLoaded())
        {
            RewardVideoAD.ShowVideoAD();
            AnalyticsHelper.ReportPDEvent("magic_store", "floating_video", string.Empty);
        }
        Magic.magic.CloseVideoButtonAndHighLight();
    }


    public void OnBG4FloatingVideoButtonClick()
    {
        if (Magic.magic.CanLookADTime <= 0 || Magic.magic.isVideoAdLoading)
        {
            Magic.magic.CloseVideoButtonAndHighLight();
            return;
        }

        if (isAutoCompleting)
            return;

        if (RewardVideoAD.IsLoaded())
        {
            // A 0.3 s scale tween on this object serves as a timer, and its completion callback
            // shows the video.
            this.gameObject.transform.DOScaleX(1f, 0.3f).OnComplete(() =>
            {
                RewardVideoAD.ShowVideoAD();
                AnalyticsHelper.ReportPDEvent("magic_store", "fish_video", string.Empty);
            });
        }

        Magic.magic.CloseVideoButtonAndHighLight();
    }

    public void OnPlayMenuClick()
    {
        if (isAutoCompleting)
        {
            return;
        }

        SetIsShowingDialog(true);
        // Re-enables the menu ad's impression object that HidePlayMenu's reload path may have
        // swapped out.
        if (menuADImpression != null)
        {
            menuADImpression.SetActive(true);
        }
        playMenuPanel.SetActive(true);
        playMenuPanel.SendMessage("ShowMenu");
        RemoveAD.removead.ShowRemoveAdButton();
        // Shows the cached menu ad and counts the showing. An invalid ad is disposed and reloaded,
        // and the count restarts at 0.
        if (menuAD != null && menuAD.IsValid())
        {
            playMenuPanel.SendMessage("ShowMenuAD", menuAD);
            menuADShownCount++;
        }
        else
        {
            if (menuAD != null && !isLoadingMenuAD)
            {
                menuAD.Dispose();
                menuAD = null;
                ReloadMenuAD();
            }
            menuADShownCount = 0;
        }
        AnalyticsHelper.ReportPDEvent("ui_bar", "button_new", string.Empty);
        if (popAudio != null && !GameOptions.options.soundOff)
        {
            popAudio.Play();
        }
        ResetAutoHideBottomTime();
    }

    public void HidePlayMenu()
    {
        playMenuPanel.SendMessage("HideMenu");
        RemoveAD.removead.HideRemoveAdButton();
        SetIsShowingDialog(false);
        // An ad that went invalid while the menu was open is disposed, unless a load is still in
        // flight.
        if (menuAD != null && !isLoadingMenuAD && !menuAD.IsValid())
        {
            menuAD.Dispose();
            menuAD = null;
        }
        // Reloads when there is no valid ad, or after it has been shown more than twice (the third
        // showing triggers a reload on hide); ReloadMenuAD itself skips when a load is running.
        if (menuAD == null || !menuAD.IsValid())
        {
            ReloadMenuAD();
        }
        else if (menuADShownCount > 2)
        {
            ReloadMenuAD();
        }
        if (closeAudio != null && !GameOptions.options.soundOff)
        {
            closeAudio.Play();
        }
    }

    public void OnMenuDailyClick()
    {
        HidePlayMenu();
        if (!bottomBarHidden)
        {
            // The daily scene is presented with the bar hidden; DailyChallengeClosed slides it
            // back.
            SwitchBottomBar();
        }
        OpenDailyChallenge();
        AnalyticsHelper.ReportPDEvent("ui_play_menu", "daily_challenge", string.Empty);
        AnalyticsHelper.TrackUserBehavior("game", "menu_daily");
    }


    public void OnMenuNewClick()
    {
        HidePlayMenu();
        // Giving up records the current move count in the session before the deal is replaced.
        GameSession.currentSession.RestartAtMoves(moves);
        AnalyticsHelper.ReportPDEvent("play_give_up", GetAnalyticsPlayDealName(), string.Empty);
        // The Vegas scoring option wins over the deal type; otherwise a new deal uses winning
        // (solvable) mode.
        if (GameOptions.options.IsVegasScore())
        {
            RestartGame(GameMode.Vegas, false, "MenuNew");
        }
        else
        {
            RestartGame(GameMode.Winning, false, "MenuNew");
        }
        AnalyticsHelper.ReportPDEvent("ui_play_menu", "new_deal", string.Empty);
        AnalyticsHelper.TrackUserBehavior("game", "menu_new");
    }

    public void OnMenuRandomClick()
    {
        HidePlayMenu();
        GameSession.currentSession.RestartAtMoves(moves);
        AnalyticsHelper.ReportPDEvent("play_give_up", GetAnalyticsPlayDealName(), string.Empty);
        if (GameOptions.options.IsVegasScore())
        {
            RestartGame(GameMode.Vegas, false, "MenuRandom");
        }
        else
        {
            RestartGame(GameMode.Random, false, "MenuRandom");
        }
        AnalyticsHelper.ReportPDEvent("ui_play_menu", "random_deal", string.Empty);
        AnalyticsHelper.TrackUserBehavior("game", "menu_random");
    }

    public void OnMenuReplayClick()
    {
        HidePlayMenu();
        GameSession.currentSession.RestartAtMoves(moves);
        AnalyticsHelper.ReportPDEvent("play_give_up", GetAnalyticsPlayDealName(), moves.ToString());
        // retry = true keeps the same card order, so the same deal is replayed in the current
        // mode.
        RestartGame(gameMode, true, "MenuReplay");
        AnalyticsHelper.ReportPDEvent("ui_play_menu", "replay_deal", string.Empty);
        AnalyticsHelper.TrackUserBehavior("game", "menu_replay");
    }

    public void OnMenuQuickClick()
    {
        HidePlayMenu();
        GameSession.currentSession.RestartAtMoves(moves);
        AnalyticsHelper.ReportPDEvent("play_give_up", GetAnalyticsPlayDealName(), moves.ToString());
        // retry = true here makes RestartGame build the quick-mode layout from the current cards
        // instead of a new solvable set.
        RestartGame(GameMode.Quick, true, "MenuQuick");
        AnalyticsHelper.ReportPDEvent("ui_play_menu", "quick_deal", string.Empty);
        AnalyticsHelper.TrackUserBehavior("game", "menu_quick");
    }

    public void OnMenuShareClick()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            AndroidJavaClass activityCls = new AndroidJavaClass("com.elsafen.solitaire.UnityPlayerActivity");
            if (activityCls != null)
            {
                activityCls.CallStatic("shareApp");
                AnalyticsHelper.ReportPDEvent("ui_play_menu", "share_app", string.Empty);
            }
        }
    }

    public void OpenDailyChallenge()
    {
        // Without a known date for today, the server timestamp is fetched first behind the loading
        // panel. A failure shows the network error and drops any pending winning challenge.
        if (!DailyChallengeInfo.instance.HasToday())
        {
            MaskFadeIn();
            loadingPanel.SetActive(true);
            StartCoroutine(HTTPClient.Timestamp(delegate (TimeModel model)
            {
                loadingPanel.SetActive(false);
                if (model == null || model.code != 0 || model.data == null || model.data.ts <= 0)
                {
                    ShowNetErrorDialog();
                    DailyChallengeInfo.instance.winningChallenge = null;
                    return;
                }
                MaskFadeOut();
                AnalyticsHelper.TrackUserBehavior("daily", "load_ts_success");
                DailyChallengeInfo.instance.today = CalendarHelper.GetLocalDateTime(model.data.ts);
                // The daily scene loads additively on top, and isPresentingScene freezes this
                // table until DailyChallengeClosed or PlayDailyChallenge.
                SceneManager.LoadSceneAsync("Daily", LoadSceneMode.Additive);
                isPresentingScene = true;
            }));
        }
        else
        {
            SceneManager.LoadSceneAsync("Daily", LoadSceneMode.Additive);
            isPresentingScene = true;
        }
    }

    public void OpenStore()
    {
        // Each additive scene sets isPresentingScene, and its matching *Closed callback clears it.
        SceneManager.LoadSceneAsync("Store", LoadSceneMode.Additive);
        isPresentingScene = true;
    }

    public void OpenStatisticsPanel()
    {
        SceneManager.LoadSceneAsync("Statistics", LoadSceneMode.Additive);
        isPresentingScene = true;
        AnalyticsHelper.ReportPDEvent("ui_options", "statistics", string.Empty);
    }

    public void OnOptionsClick()
    {
        if (isAutoCompleting)
            return;

        ShowOptions();
        AnalyticsHelper.ReportPDEvent("ui_bar", "button_options", string.Empty);
        AnalyticsHelper.TrackUserBehavior("game", "click_options");
        if (popAudio != null && !GameOptions.options.soundOff)
        {
            popAudio.Play();
        }
        ResetAutoHideBottomTime();
    }

    public void OnOptionsGetMagicClick()
    {
        optionsPanel.SetActive(false);
        RemoveAD.removead.HideRemoveAdButton();
        OpenMagicStore();
        AnalyticsHelper.ReportPDEvent("ui_options", "magic_store", string.Empty);
    }

    public void OnThemeClick()
    {
        if (isAutoCompleting)
            return;

        SetIsShowingDialog(true);
        // Pop-in: the panel starts at 1% scale, grows to 1.1 in AUTO_ACTION_DURATION, then settles
        // to 1 in 0.2 s.
        themePanel.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
        MaskFadeIn();
        themePanel.SetActive(true);
        themePanel.transform.DOScale(new Vector3(1.1f, 1.1f, 1.1f), AUTO_ACTION_DURATION).OnComplete(() =>
        {
            themePanel.transform.DOScale(new Vector3(1f, 1f, 1f), 0.2f);
        });
        AnalyticsHelper.ReportPDEvent("ui_bar", "button_theme", string.Empty);
        if (popAudio != null && !GameOptions.options.soundOff)
        {
            popAudio.Play();
        }
        ResetAutoHideBottomTime();
    }

    public void OnMagicUseClick()
    {
        // Ignored while the wand animation runs or the bar is hidden, since the magic button is
        // then off-screen.
        if (isMagicAnimating || bottomBarHidden)
        {
            return;
        }
        if (Magic.magic.magicNum != 0)
        {
            // Magic is used up only when a magic move was actually found and run. With no possible
            // move, or none left, the store opens instead.
            bool res = UseMagic();
            if (res)
            {
                Magic.magic.UseMagic();
                AnalyticsHelper.ReportPDEvent("ui_bar", "button_magic", "use_magic");
            }
            else
            {
                OpenMagicStore();
                AnalyticsHelper.ReportPDEvent("ui_bar", "button_magic", "open_store");
            }
        }
        else
        {
            OpenMagicStore();
            AnalyticsHelper.ReportPDEvent("ui_bar", "button_magic", "open_store");
        }
        ResetAutoHideBottomTime();
    }

    public void OpenMagicStore()
    {
        if (isAutoCompleting)
            return;

        MaskFadeIn();
        // A cached server date opens the store at once. Otherwise the date is fetched behind the
        // loading panel, and on failure the error dialog shows over the mask that was already
        // faded in.
        if (networkTime != 0)
        {
            Magic.magic.MagicStoreInit(networkDateTime);
            OpenMagicPanel();
            if (popAudio != null && !GameOptions.options.soundOff)
            {
                popAudio.Play();
            }
            return;
        }

        loadingPanel.SetActive(true);
        StartCoroutine(HTTPClient.Timestamp(delegate (TimeModel model)
        {
            loadingPanel.SetActive(false);
            if (model == null || model.code != 0 || model.data == null || model.data.ts <= 0)
            {
                ShowNetErrorDialog();
                return;
            }
            networkDateTime = CalendarHelper.GetLocalDateTime(model.data.ts);
            networkTime = Magic.magic.GetDate(networkDateTime);
            DailyChallengeInfo.instance.today = networkDateTime;
            Magic.magic.MagicStoreInit(networkDateTime);
            OpenMagicPanel();
            if (popAudio != null && !GameOptions.options.soundOff)
            {
                popAudio.Play();
            }
        }));
    }

    public void ShowTitle(string text)
    {
        GameObject titleObject = Instantiate(titlePrefab, titlePanel.transform);
        titleObject.transform.Find("TitleText").GetComponent<Text>().text = text;
        // The toast stays for 2 s, fades over 0.5 s and destroys itself.
        titleObject.transform.GetComponent<CanvasGroup>().DOFade(0, 0.5f).SetDelay(2f).OnComplete(() =>
        {
            Destroy(titleObject);
        });
    }

    public void ShowTapTitle()
    {
        // Shown at most once per session: only on first launch, before any tap move, and for a
        // player with no true wins. RunCardAction calls it when moves reaches 5.
        if (UserActiveInfo.IsFirstLaunch() && tapCardCount == 0 && !isTapTitleShowed && GameRecord.record.gamesWonTrue == 0)
        {
            isTapTitleShowed = true;
            GameObject titleObject = Instantiate(titlePrefab, titlePanel.transform);
            titleObject.transform.GetComponent<CanvasGroup>().DOFade(0, 0);
            titleObject.transform.Find("TitleText").GetComponent<Text>().text = LanguageManager.Instance.Get("teaching_tap");
            titleObject.transform.GetComponent<CanvasGroup>().DOFade(1, 0.25f).OnComplete(() =>
            { 
                titleObject.transform.GetComponent<CanvasGroup>().DOFade(0, 0.5f).SetDelay(AUTO_HIDE_BOTTOM_INTERVAL).OnComplete(() =>
                {
                    Destroy(titleObject);
                });
            });
            AnalyticsHelper.ReportPDEvent("user_behavior", "tap_tip", string.Empty);
        }
    }

    private void OpenMagicPanel()
    {
        SetIsShowingDialog(true);
        magicstorePanel.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
        magicstorePanel.SetActive(true);
        magicstorePanel.transform.DOScale(new Vector3(1.1f, 1.1f, 1.1f), AUTO_ACTION_DURATION).OnComplete(() =>
        {
            magicstorePanel.transform.DOScale(new Vector3(1f, 1f, 1f), 0.2f);
        });
    }
    
    private void ShowNetErrorDialog()
    {
        SetIsShowingDialog(true);
        netErrorDlg.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
        netErrorDlg.SetActive(true);
        netErrorDlg.transform.DOScale(new Vector3(1.1f, 1.1f, 1.1f), AUTO_ACTION_DURATION).OnComplete(() =>
        {
            netErrorDlg.transform.DOScale(new Vector3(1f, 1f, 1f), 0.2f);
        });
    }
    
    public void HideNetErrorDialog()
    {
        netErrorDlg.SetActive(false);
        MaskFadeOut();
        SetIsShowingDialog(false);
    }

    public void OnMenuStoreClick()
    {
        HideThemePanel();
        if (!bottomBarHidden)
        {
            SwitchBottomBar();
        }
        OpenStore();
    }

    public void OnHintClick()
    {
        if (isAnimating || isShowingDialog || isAutoCompleting || IsComplete() || isMagicAnimating)
        {
            return;
        }
        // With every hint used (hintTimes equals CAN_HINT_TIME), the hint store opens only when a
        // reward video is ready; otherwise a toast says no hints are left.
        if (hintLimit && hintTimes == CAN_HINT_TIME && hintStorePanel == null)
        {
            if (RewardVideoAD.IsLoaded())
            {

                ShowHintStore();
                AnalyticsHelper.ReportPDEvent("hint_store", "magic_open", string.Empty);
            }
            else
            {
                ShowTitle(LanguageManager.Instance.Get("dlg_no_more_hint"));
                AnalyticsHelper.ReportPDEvent("hint_store", "toast", string.Empty);
            }
        }
        else
        {
            // ShowHint(false) consumes a hint only if it actually finds a move to show.
            ShowHint(false);
            hintCount++;
            AnalyticsHelper.ReportPDEvent("ui_bar", "button_hint", string.Empty);
            AnalyticsHelper.TrackUserBehavior("game", "click_hint");
            if (hintAudio != null && !GameOptions.options.soundOff)
            {
                hintAudio.Play();
            }
            ResetAutoHideBottomTime();
        }
    }

    private void ShowHintStore()
    {
        if (hintStorePanel == null)
        {
            hintStorePanel = Instantiate(hintStorePanelPrefab, howToPlayTransform);
        }
    }


    public void ChangeAndShowHintTimes(int changeNum)
    {
        if (hintLimit)
        {
            hintTimes += changeNum;
            // Remaining hints select the sprite, e.g. 5 allowed and 2 used gives sprite 3.
            // hintTimes must stay between 0 and CAN_HINT_TIME for the index to be valid.
            int showNum = CAN_HINT_TIME - hintTimes;
            if (!hintTimesImage.gameObject.activeSelf)
            {
                hintTimesImage.gameObject.SetActive(true);
            }
            TryShowHintLight();
            hintTimesImage.sprite = hintTimesImageList[showNum];
        }
    }

    private void InitHintLightAnim()
    {
        Sequence mySequence = DOTween.Sequence();
        // An endless pulse (fade out over 1 s, back in over 0.8 s). Whether it is visible depends
        // only on the light's active state.
        mySequence.Append(hintLightImage.DOFade(0, 1f));
        mySequence.Append(hintLightImage.DOFade(1, 0.8f));
        mySequence.SetLoops(-1);
    }

    private void TryShowHintLight()
    {
        // The light appears only when no hints remain and a reward video is ready to buy more.
        if(hintLimit && CAN_HINT_TIME - hintTimes == 0 && RewardVideoAD.IsLoaded())
        {
            hintLightImage.gameObject.SetActive(true);
        }
    }

    private void HideHingLight()
    {
        hintLightImage.gameObject.SetActive(false);
    }

    public void ShowHintTimes(bool replace = false)
    {
        if (hintLimit)
        {
            if (replace)
            {
                // replace = true gives a full set of hints back before the counter is redrawn.
                hintTimes = 0;
            }
            int showNum = CAN_HINT_TIME - hintTimes;
            if (!hintTimesImage.gameObject.activeSelf)
            {
                hintTimesImage.gameObject.SetActive(true);
            }
            TryShowHintLight();
            hintTimesImage.sprite = hintTimesImageList[showNum];
        }
        else
        {
            if (hintTimesImage.gameObject.activeSelf)
            {
                hintTimesImage.gameObject.SetActive(false);
            }
        }
    }

    public void OnUndoClick()
    {
        if (isAutoCompleting || IsComplete() || isMagicAnimating || isDragging)
        {
            return;
        }
        // Undo is a no-op with an empty stack; a shuffle reward clears the stack, so nothing
        // before it can be undone.
        if (actions.Count == 0)
        {
            return;
        }
        CardAction action = actions.Pop();

        UndoCardAction(action);
        undoCount++;
        AnalyticsHelper.ReportPDEvent("ui_bar", "button_undo", string.Empty);
        AnalyticsHelper.TrackUserBehavior("game", "click_undo");
        if (undoAudio != null && !GameOptions.options.soundOff)
        {
            undoAudio.Play();
        }
        ResetAutoHideBottomTime();
    }

    public void OnGameOverDoneClick()
    {
        gameOverPanel.SendMessage("HidePanel");
        // When UnLockGameWon returns true it takes over the flow, and OnUnLockDoneClick continues
        // later with the same daily or menu step.
        if (!unLockController.UnLockGameWon())
        {
            SetIsShowingDialog(false);
            if (gameMode == GameMode.DailyChallenge)
            {
                DailyChallengeInfo.instance.winningChallenge = challengeInfo;
                OpenDailyChallenge();
            }
            else
            {
                OnPlayMenuClick();
            }
        }
        AnalyticsHelper.TrackUserBehavior("game", "click_done");
    }

    public void OnUnLockDoneClick()
    {
        SetIsShowingDialog(false);
        if (gameMode == GameMode.DailyChallenge)
        {
            DailyChallengeInfo.instance.winningChallenge = challengeInfo;
            OpenDailyChallenge();
        }
        else
        {
            OnPlayMenuClick();
        }
    }

    public void OnLockMaskMove()
    {
        unLockController.MoveLockMask();
    }

    public void OnGameOverRetry()
    {
        SetIsShowingDialog(false);
        gameOverPanel.SendMessage("HidePanel");
        RestartGame(gameMode, true, "GameWin");
    }

    public void HideThemePanel()
    {
        MaskFadeOut();
        themePanel.SetActive(false);
        SetIsShowingDialog(false);
        // Closing the theme panel is the point where the chosen theme is saved.
        ThemeManager.manager.SaveTheme();
        if (closeAudio != null && !GameOptions.options.soundOff)
        {
            closeAudio.Play();
        }
    }

    public void HideMagicStorePanel()
    {
        MaskFadeOut();
        magicstorePanel.SetActive(false);
        SetIsShowingDialog(false);
        if (closeAudio != null && !GameOptions.options.soundOff)
        {
            closeAudio.Play();
        }
    }

    public void HideOptions()
    {
        MaskFadeOut();
        optionsPanel.SetActive(false);
        RemoveAD.removead.HideRemoveAdButton();
        SetIsShowingDialog(false);
        if (closeAudio != null && !GameOptions.options.soundOff)
        {
            closeAudio.Play();
        }
    }

    public void OnShareClick()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            AndroidJavaClass activityCls = new AndroidJavaClass("com.elsafen.solitaire.UnityPlayerActivity");
            if (activityCls != null)
            {
                activityCls.CallStatic("shareApp");
                AnalyticsHelper.ReportPDEvent("ui_options", "share_app", string.Empty);
            }
        }
    }

    public void NewGameNativeADDidHide()
    {
        newGameImpression.SetActive(false);
        MaskFadeOut();
        SetIsShowingDialog(false);
        // Preloads the next new-game ad as soon as the native one has been dismissed.
        LoadNewGameAD();
    }

    public void DailyChallengeClosed()
    {
        isPresentingScene = false;
        // Each returning scene puts the bottom bar back if it was hidden for the scene.
        if (bottomBarHidden)
        {
            SwitchBottomBar();
        }
    }

    public void PlayDailyChallenge(ChallengeInfo info)
    {
        // challengeInfo must be set before RestartGame, which deals from challengeInfo.deck.
        DailyChallengeClosed();
        challengeInfo = info;
        RestartGame(GameMode.DailyChallenge, false, "PlayDailyChallenge");
    }

    public void StoreClosed()
    {
        isPresentingScene = false;
        if (bottomBarHidden)
        {
            SwitchBottomBar();
        }
    }

    public void StatisticsPanelClosed()
    {
        isPresentingScene = false;
        if (bottomBarHidden)
        {
            SwitchBottomBar();
        }
    }

    public void PlayCrownEarnedAudio()
    {
        if (crownEarnedAudio != null && !GameOptions.options.soundOff)
        {
            crownEarnedAudio.Play();
        }
    }

    public void PlayDingAudio()
    {
        if (dingAudio != null && !GameOptions.options.soundOff)
        {
            dingAudio.Play();
        }
    }

    public void PlayDateSelAudio()
    {
        if (dateSelAudio != null && !GameOptions.options.soundOff)
        {
            dateSelAudio.Play();
        }
    }
    private void PlayScoreAudio()
    {
        if (scoreAudio == null || scoreAudioClips == null || scoreAudioClips.Length < 10 || GameOptions.options.soundOff)
        {
            return;
        }
        int index = 0;
        // Collects within 8 s of each other climb the clip ladder, capped at index 9. For example,
        // three collects 2 s apart play clips 0, 1 and 2, and a pause of 8 s or more starts again
        // at 0.
        if (lastCollectTime > 0 && Time.time - lastCollectTime < 8)
        {
            index = Mathf.Min(lastCollectAudioIndex + 1, 9);
        }
        else
        {
            index = 0;
        }
        scoreAudio.PlayOneShot(scoreAudioClips[index]);
        lastCollectTime = Time.time;
        lastCollectAudioIndex = index;
    }

    private void MusicOptionChange()
    {
        if (GameOptions.options.musicOff)
        {
            if (bgAudio.isPlaying)
            {
                bgAudio.Stop();
            }
        }
        else
        {
            if (!bgAudio.isPlaying)
            {
                bgAudio.Play();
            }
        }
    }

    public void OnBuyRemoveAdsResult(string resultFlag)
    {
        Debug.Log("buy remove ads result flag: " + resultFlag);
        // "1" means the purchase succeeded: banner and interstitial caches are cleared, and the
        // hint limit is lifted and saved as off.
        if (resultFlag == "1")
        {
            if (multiBannerAD != null)
            {
                multiBannerAD.ClearADs();
            }
            ClearBannerNativeAD();
            CachableInterstitialAD.newgame.ClearADs();
            CachableInterstitialAD.win.ClearADs();
            PlayerPrefs.SetInt("hint_limit", 0);
            hintLimit = false;
            ShowHintTimes();
        }
        AnalyticsHelper.ReportPDEvent("iap", "remove_ads_result", resultFlag);
    }

    public void ChangeCardFace()
    {
        foreach (Card card in cards)
        {
            card.UpdateCardFace();
        }
    }

    public void ChangeCardBack()
    {
        foreach (Card card in cards)
        {
            card.UpdateCardBack();
        }
    }

    public void ChangeBackground()
    {
        backgroundObject.GetComponent<SpriteRenderer>().sprite = ThemeManager.manager.CurrentBackground();
    }

    public void MaskFadeIn()
    {
        // Does nothing if already shown. DOKill stops a running fade-out before its OnComplete
        // deactivates the mask, so a quick close-then-open does not end with the mask hidden.
        if (maskPanel.activeSelf)
        {
            return;
        }
        maskPanel.GetComponent<CanvasGroup>().DOKill();
        maskPanel.GetComponent<CanvasGroup>().alpha = 0;
        maskPanel.SetActive(true);
        maskPanel.GetComponent<CanvasGroup>().DOFade(1, 0.3f);
    }

    public void MaskFadeOut()
    {
        if (!maskPanel.activeSelf)
        {
            return;
        }
        // Starts from full opacity and deactivates the mask only when the fade completes.
        maskPanel.GetComponent<CanvasGroup>().DOKill();
        maskPanel.GetComponent<CanvasGroup>().alpha = 1;
        maskPanel.GetComponent<CanvasGroup>().DOFade(0, AUTO_ACTION_DURATION).OnComplete(() =>
        {
            maskPanel.SetActive(false);
        });
    }

    private void OptionsChanged(bool scoreTypeChanged)
    {
        // Changing the scoring type abandons the current deal (recorded as a give-up) and deals
        // again in the matching mode.
        if (scoreTypeChanged)
        {
            HideOptions();
            GameSession.currentSession.RestartAtMoves(moves);
            AnalyticsHelper.ReportPDEvent("play_give_up", GetAnalyticsPlayDealName(), string.Empty);
            if (GameOptions.options.IsVegasScore())
            {
                RestartGame(GameMode.Vegas, false, "OptionChanged");
            }
            else
            {
                RestartGame(GameMode.Winning, false, "OptionChanged");
            }
        }
    }

    private void OnEscape()
    {
        // Escape closes only the topmost open thing, checked in this priority order. Each branch
        // returns, so one press never closes two layers.
        if (isPresentingScene)
        {
            return;
        }
        if (RemoveAD.removead.removeAdPanel.activeSelf && isShowingDialog)
        {
            RemoveAD.removead.OnCloseButtonClick();
            return;
        }

        //unlockingProgress
        if (unLockController.shouldCloseUnLockProgressPanel() && isShowingDialog)
        {
            return;
        }

        if (howToPlayPanel != null && isShowingDialog)
        {
            HideHowToPlayPanel();
            return;
        }

        // The draw-three dialog does not set isShowingDialog, so it is checked by its own flag.
        if (autoCompletePanel.activeSelf && draw3DialogOpen)
        {
            autoCompletePanel.SetActive(false);
            draw3DialogOpen = false;
            return;
        }

        if (optionsPanel.activeSelf && isShowingDialog)
        {
            HideOptions();
            return;
        }

        if (playMenuPanel.activeSelf && isShowingDialog)
        {
            HidePlayMenu();
            return;
        }

        if (themePanel.activeSelf && isShowingDialog)
        {
            HideThemePanel();
            return;
        }

        if (magicstorePanel.activeSelf && isShowingDialog)
        {
            HideMagicStorePanel();
            return;
        }

        if (isAutoCompleting)
        {
            return;
        }

        // Shared close action for the quit dialog, used both by its "no" button and by a second
        // Escape.
        DialogAction closeAction = new DialogAction(delegate ()
        {
            MaskFadeOut();
            autoCompletePanel.SetActive(false);
            SetIsShowingDialog(false);
            dialogCancellable = false;
        });

        // A second Escape while the quit dialog is open cancels it.
        if (dialogCancellable && autoCompletePanel.activeSelf)
        {
            closeAction.Invoke();
            return;
        }

        // Any other dialog blocks the quit prompt.
        if (isShowingDialog)
        {
            return;
        }

        String title = LanguageManager.Instance.Get("dlg_quit_game");
        String message = LanguageManager.Instance.Get("dlg_quit_game_or_not");
        ShowDialog(title, message, closeAction, new DialogAction(OnQuitGameConfirm));
        dialogCancellable = true;
        // The quit ad is requested as soon as the prompt shows, so it may be ready by the time the
        // player confirms.
        LoadQuitAD();
    }

    private void OnQuitGameConfirm()
    {
        MaskFadeOut();
        autoCompletePanel.SetActive(false);
        SetIsShowingDialog(false);
        dialogCancellable = false;
        // The game is saved before the ad or the quit. When the ad is shown, its OnADClosed
        // handler quits the app.
        SaveGame();
        if (ShowQuitAD())
        {
            AnalyticsHelper.ReportPDEvent("ui_quit", "show_ad", "quit");
        }
        else
        {
            Application.Quit();
        }
    }

    /// <summary>
    /// 将当前牌堆中所有未翻开的牌进行洗牌
    /// </summary>
    private void ShuffleUnrevealedCards()
    {
        // Waste cards go back to the stock first, so they join the shuffle. Each pile's face-down
        // prefix is then pooled with the stock, shuffled, and dealt back into the same counts. For
        // example, piles with 0, 1 and 2 hidden cards and 20 stock cards pool 23 cards: pile 1
        // takes the first, pile 2 the next two, and 20 stay in the stock.
        if (wasteCards.Count > 0)
            PopWasteStack(wasteCards.Count);

        List<Card> shuffleCards = new List<Card>();
        List<int> reservedCounts = new List<int>();
        for (int i = 0; i < tableauStacks.Length; i++)
        {
            List<Card> pile = tableauStacks[i];
            int reservedCount = 0;
            // Face-down cards are always a prefix of a pile, so the scan stops at the first
            // revealed card.
            for (int j = 0; j < pile.Count; j++)
            {
                if (pile[j].revealed)
                {
                    break;
                }
                reservedCount++;
                shuffleCards.Add(pile[j]);
            }
            if (reservedCount > 0)
                pile.RemoveRange(0, reservedCount);
            reservedCounts.Add(reservedCount);
        }

        foreach (Card card in shuffleCards)
            card.obj.transform.DOMove(stockPosition, 0.15f);
        // Pooled tableau cards fly to the stock first; they are moved again to their new slots in
        // the loop below.
        shuffleCards.AddRange(stockCards);
        shuffleCards.Shuffle();
        for (int i = 0; i < tableauStacks.Length; i++)
        {
            List<Card> pile = tableauStacks[i];
            int resCount = reservedCounts[i];
            for (int j = 0; j < resCount; j++)
            {
                Card shuffleCard = shuffleCards[0];
                shuffleCard.SetSortingOrder(j);
                // Later columns take longer (0.2 + i * 0.1 s), so the refill ripples from left to
                // right.
                shuffleCard.obj.transform.DOMove(GetCardPosition(j, i), 0.2f + i * AUTO_ACTION_DURATION);
                pile.Insert(j, shuffleCard);
                shuffleCards.RemoveAt(0);
            }
        }
        // Whatever the piles did not take becomes the new stock, in shuffled order, with fresh
        // stock sorting orders.
        stockCards = shuffleCards;
        for (int i = 0; i < stockCards.Count; i++)
        {
            Card card = stockCards[i];
            card.SetSortingOrder(STOCK_ORDER + i);
        }
        if (!GameOptions.options.soundOff && magicShuffleAudio != null)
        {
            magicShuffleAudio.Play();
        }
        // Earlier undo entries refer to card positions the shuffle has just changed, so the
        // history is dropped.
        actions.Clear();
    }

    private bool UseMagic()
    {
        // Asks PlayStrategy for a move to a foundation. If one exists it is pushed to undo and run
        // as a MagicMove; false means no move and leaves the board unchanged.
        CardAction magicAction = PlayStrategy.GetMagicMoveAction(tableauStacks, stockCards, wasteCards, foundationStacks);
        if (magicAction != null)
        {
            actions.Push(magicAction);
            RunCardAction(magicAction);
            return true;
        }
        return false;
    }

    private void ShowOptions()
    {
        SetIsShowingDialog(true);
        optionsPanel.transform.localScale = Vector3.zero;
        MaskFadeIn();
        optionsPanel.SetActive(true);
        RemoveAD.removead.ShowRemoveAdButton();
        optionsPanel.transform.DOScale(new Vector3(1.1f, 1.1f, 1.1f), AUTO_ACTION_DURATION).OnComplete(() =>
        {
            optionsPanel.transform.DOScale(new Vector3(1f, 1f, 1f), ACTION_DURATION);
        });
    }

    /// <summary>
    /// 根据当前局面（不考虑stock里的牌）自动给出推荐的下一步
    /// </summary>
    private void ShowHintDebug()
    {
        // Plays the game by itself: each step runs the hinted move, or a stock draw when cards
        // remain, then calls itself again after AUTO_ACTION_DURATION until a win or a stuck board.
        // Unlike ShowHint, the moves are really made and pushed to undo.
        if (isShowingHint)
            return;

        isShowingHint = true;
        // Dragged cards are returned to their origin first, so the hint sees complete piles.
        if (draggingCards != null)
        {
            PutBackDraggingCards(false);
            draggingCards = null;
        }

        CardAction moveAction = GetHintAction();
        if (moveAction == null)
        {
            //no new actions, reuse cards or win or lose
            if (stockHintCount > stockCards.Count + wasteCards.Count ||
                (stockCards.Count == 0 && !ReuseWasteEnabled()))
            {
                // Same stuck test as ShowHint: the stock has been cycled with no hint found, or
                // the stock is empty and recycling is not allowed.
                ShowLose();
                return;
            }
            else
            {
                moveAction = new CardAction(CardActionType.UseStock, 1);
            }
        }
        actions.Push(moveAction);
        RunCardAction(moveAction);
        if (ShowGameOverIfWin())
            return;

        StartCoroutine(DelayShowHintDebug());
    }

    private IEnumerator DelayShowHintDebug()
    {
        yield return new WaitForSeconds(AUTO_ACTION_DURATION);
        isShowingHint = false;
        ShowHintDebug();
    }

    private void AutoShowHint()
    {
        if (GameOptions.options.autoHintOff)
        {
            return;
        }
        ShowHint(true);
    }

    private void AutoHideBottomBar()
    {
        if (!bottomBarHidden)
        {
            SwitchBottomBar(false);
        }
    }

    private void ResetAutoHintTime()
    {
        // The very first auto hint comes 3 s after the board is ready; later rounds wait
        // AUTO_HINT_INTERVAL. Each reset restarts the pair count.
        if (isFirstHint)
        {
            nextAutoHintTime = Time.time + 3f;
            isFirstHint = false;
        }
        else
        {
            nextAutoHintTime = Time.time + AUTO_HINT_INTERVAL;
        }

        autoHintCount = 0;
    }

    private void ResetAutoHideBottomTime()
    {
        autoHideBottomTime = Time.time + AUTO_HIDE_BOTTOM_INTERVAL;
    }

    private void ShowHint(bool autoHint)
    {
        // isShowingHint stays true until the hint animation's final callback clears it, so hints
        // never overlap.
        if (isShowingHint)
            return;

        isShowingHint = true;
        CardAction moveAction = GetHintAction();
        if (moveAction != null)
        {
            ShowCardActionHint(moveAction);
            // Only player-requested hints use up the limited hint count; auto hints are free.
            if (!autoHint)
            {
                ChangeAndShowHintTimes(1);
            }
        }
        else
        {
            //no new actions, reuse cards or win or lose
            if (stockHintCount > stockCards.Count + wasteCards.Count ||
                (stockCards.Count == 0 && !ReuseWasteEnabled()))
            {
                // Stuck board: an auto hint just gives up quietly, while a manual hint opens the
                // lose dialog.
                isShowingHint = false;
                if (!autoHint)
                {
                    ShowLose();
                }
                return;
            }
            else
            {
                // No tableau move but cards remain to draw, so the hint points at the stock.
                ShowCardActionHint(new CardAction(CardActionType.UseStock, 1));
            }
        }
        autoHintCount++;
        // After the second auto hint in a row the long interval starts; otherwise the next auto
        // hint comes in 2 s.
        if (autoHintCount >= AUTO_HINT_COUNT)
        {
            ResetAutoHintTime();
        }
        else
        {
            nextAutoHintTime = Time.time + 2f;
        }
    }

    private void ShowGameOver()
    {
        SetIsShowingDialog(true);
        autoCollectButton.SetActive(false);
        gameOverPanel.SetActive(true);
        string doneText = LanguageManager.Instance.Get("dlg_done");
        gameOverPanel.SendMessage("SetNewDealButtonText", doneText);
        gameOverPanel.SendMessage("ShowPanel");
        int finalScore = totalScore;
        int timeBonus = 0;
        // Vegas shows a fixed result of 52 * 5 - 52 = 208, the full-foundation Vegas score. Other
        // modes add a time bonus of 700000 / seconds once 30 s have passed, e.g. 100 s gives 7000;
        // faster wins get none.
        if (gameMode == GameMode.Vegas)
        {
            finalScore = 52 * 5 - 52;
        }
        else
        {
            if (time >= 30)
            {
                timeBonus = 7 * 10 * 10000 / (int)time;
            }
        }
        gameOverPanel.SendMessage("SetResult", new GameResult(finalScore, time, moves, timeBonus, gameMode == GameMode.Vegas));
        SetScore(finalScore + timeBonus);

        if (gameMode == GameMode.DailyChallenge && challengeInfo != null)
        {
            LocalDailyRecord record = new LocalDailyRecord();
            record.deck = challengeInfo.deck;
            record.id = challengeInfo.id;
            record.score = finalScore;
            record.time = (int)time;
            record.moves = moves;
            string dateString = challengeInfo.dateTime.ToString(("yyyy-MM-dd"));
            // Only the first solve of a challenge date gives 2 magic and stores the record;
            // replays of a solved date give nothing.
            if (!DailyRecord.instance.IsDateSolved(dateString))
            {
                Magic.magic.AddMagic(2);
                Magic.magic.UpdateMagicNumText();
                AnalyticsHelper.ReportPDEvent("get_magic", "challenge", string.Empty);
                DailyRecord.instance.SetDateSolved(dateString, record);
                DailyRecord.Save();
            }

            // last_challenge_date is written only when the solved challenge is today's.
            if (challengeInfo.dateTime == DailyChallengeInfo.instance.today)
            {
                PlayerPrefs.SetString("last_challenge_date", dateString);
            }
        }

        PlatformUtility.RecordGameWinForRating();

        AnalyticsHelper.ReportPDEvent("play_win", GetAnalyticsPlayDealName(), string.Empty);
        string userEvent = "win_time(" + time + "),moves(" + moves + "),tap(" + tapCardCount + "),drag(" + dragCardCount + ")";
        AnalyticsHelper.TrackUserBehavior("game", userEvent);

        if (victoryAudio != null && !GameOptions.options.soundOff)
        {
            victoryAudio.Play();
        }
    }

    private void GameOverDidShow()
    {
        // A rating prompt takes priority; the win ad shows only when no prompt appeared.
        bool shownRating = PlatformUtility.ShowRatingIfNecessary();
        if (!shownRating)
        {
            ShowGameWinAD();
        }
    }

    private void ShowAutoComplete()
    {
        autoCollectButton.SetActive(true);
        PlayPopAudio();
        PlayAutoParticleSystem();
        // The win ad is requested once per deal, the first time the auto-collect button appears;
        // GenerateCards resets autoDialongShown.
        if (!autoDialongShown)
        {
            autoDialongShown = true;
            LoadGameWinAD();
            AnalyticsHelper.ReportPDEvent("ui_auto_button", "show", string.Empty);
        }
        HideAdBoxAnim();
    }

    public void OnAutoCollectButtonClick()
    {
        if (collectAudio != null && !GameOptions.options.soundOff)
        {
            collectAudio.Play();
        }
        AutoComplete();
        autoCollectButton.SetActive(false);
        AnalyticsHelper.ReportPDEvent("ui_auto_button", "click", string.Empty);
    }

    private void ShowLose()
    {
        ShowLoseDialog();
        GameSession.currentSession.loseCount++;
        AnalyticsHelper.ReportPDEvent("play_lose", GetAnalyticsPlayDealName(), string.Empty);
        string userEvent = "lose_time(" + time + "),moves(" + moves + "),tap(" + tapCardCount + "),drag(" + dragCardCount + ")";
        AnalyticsHelper.TrackUserBehavior("game", userEvent);
    }

    private void ShowDialog(string title, string message, DialogAction noAction, DialogAction yesAction, string noText = null, string yesText = null)
    {
        // A generic two-button dialog on autoCompletePanel. Button texts default to the localized
        // no and yes, and the close action always clears the dialog flags.
        if (noText == null)
        {
            noText = LanguageManager.Instance.Get("dlg_no");
        }
        if (yesText == null)
        {
            yesText = LanguageManager.Instance.Get("dlg_yes");
        }
        DialogAction closeAction = new DialogAction(delegate ()
        {
            SetIsShowingDialog(false);
            dialogCancellable = false;
            autoCompletePanel.SetActive(false);
        });

        SetIsShowingDialog(true);
        autoCompletePanel.SetActive(true);
        autoCompletePanel.SendMessage("SetTitle", title);
        autoCompletePanel.SendMessage("SetMessage", message);
        autoCompletePanel.SendMessage("SetNegtiveAction", noAction);
        autoCompletePanel.SendMessage("SetPositiveAction", yesAction);
        autoCompletePanel.SendMessage("SetNegtiveText", noText);
        autoCompletePanel.SendMessage("SetPositiveText", yesText);
        autoCompletePanel.SendMessage("SetCloseAction", closeAction);
    }

    private void ShowLoseDialog()
    {
        String magicText = LanguageManager.Instance.Get("continue");
        String yesText = LanguageManager.Instance.Get("dlg_new_deal");
        String noText = LanguageManager.Instance.Get("dlg_replay");
        String message = LanguageManager.Instance.Get("dlg_no_moves") + ". " + LanguageManager.Instance.Get("dlg_no_moves_message");
        string title = LanguageManager.Instance.Get("app_name");
        DialogAction magicAction = new DialogAction(delegate ()
        {
            // With magic left the mask fades now. With none left OnMagicUseClick opens the store,
            // whose MaskFadeIn finds the mask still active and keeps it.
            if (Magic.magic.magicNum != 0)
            {
                MaskFadeOut();
            }
            loseDialogPanel.SetActive(false);
            SetIsShowingDialog(false);
            OnMagicUseClick();
            AnalyticsHelper.ReportPDEvent("ui_lose", "magic", string.Empty);
        });
        DialogAction yesAction = new DialogAction(delegate ()
        {
            MaskFadeOut();
            loseDialogPanel.SetActive(false);
            SetIsShowingDialog(false);
            // "New deal" from a lost daily challenge returns to the daily scene instead of dealing
            // a random game.
            if (gameMode == GameMode.DailyChallenge)
            {
                OpenDailyChallenge();
            }
            else
            {
                RestartGame(gameMode, false, "loseDialog");
            }
            AnalyticsHelper.ReportPDEvent("ui_lose", "newgame", string.Empty);
        });
        DialogAction noAction = new DialogAction(delegate ()
        {
            MaskFadeOut();
            loseDialogPanel.SetActive(false);
            SetIsShowingDialog(false);
            // "Replay" restarts the same deal in the same mode.
            RestartGame(gameMode, true, "loseDialog");
            AnalyticsHelper.ReportPDEvent("ui_lose", "replay", string.Empty);
        });
        DialogAction closeAction = new DialogAction(delegate ()
        {
            MaskFadeOut();
            SetIsShowingDialog(false);
            loseDialogPanel.SetActive(false);
        });
        SetIsShowingDialog(true);
        loseDialogPanel.SetActive(true);
        loseDialogPanel.SendMessage("SetTitle", title);
        loseDialogPanel.SendMessage("SetMessage", message);
        loseDialogPanel.SendMessage("SetNegtiveAction", noAction);
        loseDialogPanel.SendMessage("SetPositiveAction", yesAction);
        loseDialogPanel.SendMessage("SetMagicAction", magicAction);
        loseDialogPanel.SendMessage("SetCloseAction", closeAction);
        loseDialogPanel.SendMessage("SetNegtiveText", noText);
        loseDialogPanel.SendMessage("SetPositiveText", yesText);
        loseDialogPanel.SendMessage("SetMagicText", magicText);
    }

    public void ShowDraw3Dialog()
    {
        String noText = LanguageManager.Instance.Get("dlg_no");
        String yesText = LanguageManager.Instance.Get("dlg_yes");
        string title = LanguageManager.Instance.Get("app_name");
        String message = LanguageManager.Instance.Get("dlg_draw3_message");
        // Confirming starts a Vegas game, notifies the options dialog, refreshes the recycle slot
        // for the new mode and closes the options panel.
        DialogAction yesAction = new DialogAction(delegate ()
        {
            draw3DialogOpen = false;
            RestartGame(GameMode.Vegas, false, "Draw3");
            GameOptionsDialog.gameoptionsdialog.SendMessage("Draw3Change");
            reuseSlot.SendMessage("SetEnabled", ReuseWasteEnabled());
            autoCompletePanel.SetActive(false);
            HideOptions();
        });
        DialogAction closeAction = new DialogAction(delegate ()
        {
            draw3DialogOpen = false;
            autoCompletePanel.SetActive(false);
        });
        // This dialog is tracked by draw3DialogOpen only and leaves isShowingDialog unchanged.
        draw3DialogOpen = true;
        autoCompletePanel.SetActive(true);
        autoCompletePanel.SendMessage("SetTitle", title);
        autoCompletePanel.SendMessage("SetMessage", message);
        autoCompletePanel.SendMessage("SetNegtiveAction", closeAction);
        autoCompletePanel.SendMessage("SetPositiveAction", yesAction);
        autoCompletePanel.SendMessage("SetNegtiveText", noText);
        autoCompletePanel.SendMessage("SetPositiveText", yesText);
        autoCompletePanel.SendMessage("SetCloseAction", closeAction);
    }

    private void SwitchBottomBar(bool playSound = true)
    {
        // Ignored while the previous 0.2 s slide is still running; the tween's OnComplete clears
        // isSwitchingBar.
        if (isSwitchingBar)
            return;

        // Any toggle also dismisses the floating how-to-play tip.
        if (isfloatingHowToPlayShowing)
        {
            isfloatingHowToPlayShowing = false;
            floatingHowToplay.GetComponent<CanvasGroup>().DOFade(0, 0.5f).OnComplete(() =>
            {
                Destroy(floatingHowToplay);
            });
        }

        isSwitchingBar = true;
        bottomBarHidden = !bottomBarHidden;
        // Hidden positions move the bar down to y = -1038.5 and slide the magic button and mode
        // panel sideways while fading them to 0; the visible values put them back.
        float bottomBarY = bottomBarHidden ? -1038.5f : BOTTOM_BAR_Y;
        bottomBar.transform.DOLocalMoveY(bottomBarY, 0.2f).OnComplete(() =>
        {
            isSwitchingBar = false;
        });
        float arrowY = bottomBarHidden ? -9.26f : -10.26f;
        arrowUp.transform.DOLocalMoveY(arrowY, 0.2f);
        float magicX = bottomBarHidden ? 645 : MAGIC_BUTTON_X;
        int magicAlpha = bottomBarHidden ? 0 : 1;
        magicbutton.transform.DOLocalMoveX(magicX, 0.2f);
        magicbutton.GetComponent<CanvasGroup>().DOFade(magicAlpha, 0.2f);

        float gameModePanelX = bottomBarHidden ? -750 : FLOATINGVIDEO_BUTTON_X;
        int gameModePanelAlpha = bottomBarHidden ? 0 : 1;
        gameModePanel.transform.DOLocalMoveX(gameModePanelX, 0.2f);
        gameModePanel.GetComponent<CanvasGroup>().DOFade(gameModePanelAlpha, 0.2f);
        if (bottomBarHidden)
        {
            // A hidden bar makes room for the banner, which is loaded first if it is neither
            // loaded nor loading.
            if (!isBannerADLoaded && !isLoadingBannerNativeAD)
            {
                LoadBannerNativeAD();
            }
            ShowBannerAdmob();
            AnalyticsHelper.TrackUserBehavior("game", "show_bar");
        }
        else
        {
            HideBannerAdmob();
            AnalyticsHelper.TrackUserBehavior("game", "hide_bar");
        }
        if (playSound && switchAudio != null && !GameOptions.options.soundOff)
        {
            switchAudio.Play();
        }
        ResetAutoHideBottomTime();
    }

    /// <summary>
    /// 重启游戏
    /// newGameMode: 新一轮的游戏模式
    /// retry: 保留当前牌型，重新开始
    /// </summary>
    private void RestartGame(GameMode newGameMode, bool retry, string eventTrigger)
    {
        // Destroys every card object, counts the abandoned game, deals the next layout and
        // animates it. The game counts as abandoned only when it was not won and had at least one
        // move.
        gameMode = newGameMode;
        gameModeText.text = GetGameModeText(newGameMode);

        if (cards != null)
        {
            foreach (Card card in cards)
            {
                card.revealed = false;
                Destroy(card.obj);
                card.obj = null;
            }
        }
        autoCollectButton.SetActive(false);

        // Whether the previous deal was won is also passed to Card.SovableCards when choosing the
        // next solvable set.
        lastGameWin = CheckIfWin();
        if (!lastGameWin && moves > 0)
        {
            GameRecord record = GameRecord.record;
            record.totalGames++;
            record.totalGamesTrue++;
            // Every tenth counted game, and the fifth, fire app events.
            if (record.totalGamesTrue % 10 == 0)
                AppEventsUtil.logDealEvent(record.totalGamesTrue.ToString());
            if (record.totalGamesTrue == 5)
                AppEventsUtil.logEvent(AppEventsUtil.EVENT_NEW_GAME_5);
            GameRecord.SaveRecord();
        }
        // Daily decks come from the challenge; quick mode builds a state from the current cards
        // (replay) or a new solvable set; every other mode goes through InitializeCards.
        if (gameMode == GameMode.DailyChallenge)
        {
            InitializeCards(false, null, challengeInfo.deck);
        }
        else if (newGameMode == GameMode.Quick)
        {
            List<Card> quickModeCards = retry ? cards : Card.SovableCards(lastGameWin);
            GameState state = GameModeStrategy.GenerateQuickModeGameState(quickModeCards);
            InitializeCards(false, state);
        }
        else
        {
            InitializeCards(retry, null);
        }
        GenerateCards(true);
        GameSession.currentSession.totalCount++;
        if (GameSession.currentSession.totalCount == 3 && UserActiveInfo.IsFirstLaunch())
            AppEventsUtil.logEvent(AppEventsUtil.EVENT_FIRST_PLAY_3);
        HideAdBoxAnim();
    }

    private void InitializeCards(bool retry, GameState restoredState, string deck = null)
    {
        // A restored game takes every list and counter from the saved state. Otherwise a fresh
        // layout is dealt from cards.
        if (restoredState != null)
        {
            cards = restoredState.cards;
            actions = restoredState.actions;
            tableauStacks = restoredState.tableauStacks;
            stockCards = restoredState.stockCards;
            wasteCards = restoredState.wasteCards;
            foundationStacks = restoredState.foundationStacks;
            totalScore = restoredState.score;
            time = restoredState.time;
            moves = restoredState.moves;
            reuseStockTimes = restoredState.reuseStockTimes;
            challengeInfo = restoredState.challengeInfo;
        }
        else
        //new deal
        {
            int cardIndex = 0;
            // With retry and an existing list the same card order is reused, so the deal repeats
            // exactly.
            if (!retry || cards == null)
            {
                if (deck != null)
                {
                    cards = Card.GetCardsFromDeck(deck);
                }
                else if (gameMode == GameMode.Random || gameMode == GameMode.Vegas)
                {
                    cards = Card.RandomCards();
                }
                else
                {
                    cards = Card.SovableCards(lastGameWin);
                }
            }
            // Undo history never carries over into a new deal.
            actions = new Stack<CardAction>();

            tableauStacks = new List<Card>[GameModeStrategy.PILE_COUNT];
            for (int i = 0; i < GameModeStrategy.PILE_COUNT; i++)
            {
                tableauStacks[i] = new List<Card>();
            }
            // Deals row by row: in row j, columns j onward each take one card, and only the card
            // with i == j, the last one of its column, faces up. Column i ends with i + 1 cards,
            // so n columns use n(n+1)/2 cards, e.g. 28 for seven columns.
            for (int j = 0; j < GameModeStrategy.PILE_COUNT; j++)
            {
                for (int i = j; i < GameModeStrategy.PILE_COUNT; i++)
                {
                    Card card = cards[cardIndex];
                    card.revealed = i == j;
                    tableauStacks[i].Add(card);
                    cardIndex++;
                }
            }
            // Every card left after the tableau becomes the stock, in list order.
            stockCards = cards.GetRange(cardIndex, cards.Count - cardIndex);
            wasteCards = new List<Card>();
            foundationStacks = new Stack<Card>[GameModeStrategy.FOUNDATION_COUNT];
            for (int i = 0; i < GameModeStrategy.FOUNDATION_COUNT; i++)
            {
                foundationStacks[i] = new Stack<Card>();
            }

            totalScore = 0;
            time = 0;
            moves = 0;
            reuseStockTimes = 0;
        }

        // Both paths reset the per-deal counters and timers; IsPlayingGame stays false until
        // GenerateCards finishes.
        tapStockCount = 0;
        tapCardCount = 0;
        dragCardCount = 0;
        hintCount = 0;
        undoCount = 0;
        IsPlayingGame = false;
        autoHideBottomTime = 0;
        nextAutoHintTime = 0;
        lastCollectTime = 0;
        lastCollectAudioIndex = 0;

        // If a flip video is already loaded, the flip-box stock position is picked now; otherwise
        // it stays -1 until the video loads.
        if (isFlipRewardLoaded)
        {
            SetFirstRoundShowCardIndex();
        }
        else
        {
            showFlipCardIndex = -1;
        }

        AnalyticsHelper.ReportPDEvent("play_start", GetAnalyticsPlayDealName(), string.Empty);
    }

    private string GetAnalyticsPlayDealName()
    {
        return gameMode.ToString();
    }

    /// <summary>
    /// 发牌
    /// </summary>
    private void GenerateCards(bool startNewDeal)
    {

        // Spawns a GameObject for every card. A new deal flies the tableau cards out of the stock,
        // 0.067 s each in deal order, inside one DOTween sequence, and isAnimating blocks input
        // until its final callback sets IsPlayingGame.
        if (startNewDeal)
        {
            Sequence mySequence = DOTween.Sequence();
            for (int j = 0; j < GameModeStrategy.PILE_COUNT; j++)
            {
                for (int i = j; i < GameModeStrategy.PILE_COUNT; i++)
                {
                    List<Card> pile = tableauStacks[i];
                    if (j >= pile.Count)
                    {
                        continue;
                    }
                    Card card = pile[j];
                    card.obj = SpawnCard(card, stockPosition);
                    card.SetSortingOrder(j);
                    mySequence.Append(card.obj.transform.DOMove(GetCardPosition(j, i), 0.067f));
                    // When the deal reaches the top card of column 4, the new-game ad is shown or,
                    // failing that, preloaded, and the skip flag is cleared for later deals.
                    if (j == i && j == 4)
                    {
                        mySequence.AppendCallback(delegate ()
                        {
                            bool adShown = false;
                            if (!ignoreNextNewGameAD)
                            {
                                adShown = ShowNewGameAD();
                            }

                            if (!adShown)
                            {
                                LoadNewGameAD();
                            }
                            ignoreNextNewGameAD = false;
                        });
                    }
                }
            }
            mySequence.AppendCallback(delegate ()
            {
                isAnimating = false;
                IsPlayingGame = true;
                ResetAutoHintTime();
                ResetAutoHideBottomTime();
            });
            isAnimating = true;
        }
        else
        {
            for (int i = 0; i < tableauStacks.Length; i++)
            {
                List<Card> pile = tableauStacks[i];
                for (int j = 0; j < pile.Count; j++)
                {
                    Card card = pile[j];
                    card.obj = SpawnCard(card, GetCardPosition(j, i));
                    card.SetSortingOrder(j);
                }
            }
            // A restored board appears without animation and is playable at once; the new-game ad
            // is only preloaded.
            ignoreNextNewGameAD = false;
            IsPlayingGame = true;
            ResetAutoHintTime();
            ResetAutoHideBottomTime();

            LoadNewGameAD();
        }
        isAutoCompleting = false;
        autoDialongShown = false;
        isTimeTicking = false;
        isShowingHint = false;
        for (int i = 0; i < stockCards.Count; i++)
        {
            Card card = stockCards[i];
            card.obj = SpawnCard(card, stockPosition);
            card.SetSortingOrder(STOCK_ORDER + i);
        }
        for (int i = 0; i < wasteCards.Count; i++)
        {
            Vector3 pos = wastePosition;
            // Waste fan: the last card takes the third slot and the one before it the second,
            // while older cards stack on the first. With 5 cards, indexes 0 to 2 sit at the base,
            // 3 at +0.64 and 4 at +1.28; with 2 cards, index 1 sits at +0.64.
            if (wasteCards.Count > 2 && i == wasteCards.Count - 1)
            {
                pos += new Vector3(2 * WASTE_SPACE, 0);
            }
            else if ((wasteCards.Count == 2 && i == 1) ||
                     (wasteCards.Count > 2 && i == wasteCards.Count - 2))
            {
                pos += new Vector3(WASTE_SPACE, 0);
            }

            Card card = wasteCards[i];
            card.obj = SpawnCard(card, pos);
            card.SetSortingOrder(i);
        }
        for (int i = 0; i < foundationStacks.Length; i++)
        {
            Stack<Card> foundation = foundationStacks[i];
            // A foundation's enumeration starts at its top card, so the top gets order count and
            // the bottom gets 1.
            Vector3 pos = new Vector3(foundationPos.x + FOUNDATION_SPACE * i, foundationPos.y);
            int count = foundation.Count;
            foreach (Card card in foundation)
            {
                card.obj = SpawnCard(card, pos);
                card.SetSortingOrder(count);
                count -= 1;
            }
        }

        isDragging = false;
        draggingCards = null;
        SetScore(totalScore);
        SetTime(time);
        SetMoves(moves);
        // The recycle slot shows whether the waste may be turned over again in this mode.
        reuseSlot.SendMessage("SetEnabled", ReuseWasteEnabled());

        if (startNewDeal && shuffleAudio != null && !GameOptions.options.soundOff)
        {
            shuffleAudio.Play();
        }
    }

    private bool IsComplete()
    {
        // Complete means every foundation holds 13 cards. A missing or wrongly sized foundation
        // array reads as not complete instead of throwing.
        if (foundationStacks == null || foundationStacks.Length != GameModeStrategy.FOUNDATION_COUNT)
            return false;
        for (int i = 0; i < GameModeStrategy.FOUNDATION_COUNT; i++)
        {
            if (foundationStacks[i].Count != 13)
                return false;
        }
        return true;
    }

    private GameObject SpawnCard(Card card, Vector3 pos)
    {
        // The card prefab receives its Card through SendMessage("SetCard"), so the prefab must
        // handle that message.
        GameObject cardObj = Instantiate(cardPrefab, pos, Quaternion.identity);
        cardObj.SendMessage("SetCard", card);
        return cardObj;
    }

    private GameObject SpawnHighlight(Vector3 pos)
    {
        GameObject highlightObj = Instantiate(highlightPrefab, pos, Quaternion.identity);
        return highlightObj;
    }

    private void SetMoves(int moves)
    {
        this.moves = moves;
        String moveText = LanguageManager.Instance.Get("board_moves");
        // The localized board_moves format gets the count as its single argument.
        movesText.text = string.Format(moveText, moves);
    }

    private void SetTime(float time)
    {
        this.time = time;
        // Whole seconds split into minutes and seconds, e.g. 125.7 s shows as 2 and 5.
        int secs = (int)time;
        String timeText = LanguageManager.Instance.Get("board_time");
        this.timeText.text = string.Format(timeText, secs / 60, secs % 60);
    }

    private void SetScore(int score)
    {
        this.totalScore = score;
        int actualScore = score;
        // Vegas ignores totalScore for display and shows -52 plus 5 per foundation card, e.g. 10
        // collected cards show -2. totalScore is still stored.
        if (gameMode == GameMode.Vegas)
        {
            actualScore = -52;
            foreach (Stack<Card> fStack in foundationStacks)
            {
                actualScore += fStack.Count * 5;
            }

        }
        String scoreText = LanguageManager.Instance.Get("board_score");
        this.scoreText.text = string.Format(scoreText, actualScore);
    }

    private Vector3 GetStockCardPosition()
    {
        float x = 4.58f;
        float y = 8.41f;
        return new Vector3(x, y);
    }

    private Vector3 GetCardPosition(int row, int col)
    {
        if (col >= tableauStacks.Length)
        {
            return Vector3.zero;
        }
        List<Card> cards = tableauStacks[col];

        // y walks down from PILE_START_Y through the cards above row: 0.34 per face-down card and
        // 0.68 per face-up one. For example, row 3 under two hidden cards and one face-up card
        // lands at 4.76 - 0.34 - 0.34 - 0.68 = 3.40.
        float beginX = -4.595f;
        float y = PILE_START_Y;
        for (int i = 0; i < row && i < cards.Count; i++)
        {
            Card card = cards[i];
            y -= card.revealed ? REVEALED_PILE_SPACE_V : PILE_SPACE_V;
        }
        // A row past the pile's end still works, since the loop stops at the pile count; passing
        // row = pile.Count gives the slot for a card about to be appended.
        float x = beginX + col * 1.525f;
        return new Vector3(x, y);
    }

    private Vector3 GetWasteTopPosition()
    {
        Vector3 pos = wastePosition;
        if (wasteCards.Count == 2)
        {
            pos += new Vector3(WASTE_SPACE, 0);
        }
        else if (wasteCards.Count >= 3)
        {
            pos += new Vector3(2 * WASTE_SPACE, 0);
        }
        return pos;
    }

    private Vector3 GetFoundationCardsPosition(int index)
    {
        Vector3 result = new Vector3(foundationPos.x + FOUNDATION_SPACE * index, foundationPos.y);
        return result;
    }

    private void HandleTouchUpdate()
    {
        Vector3 originMousePos = Input.mousePosition;
        Vector3 worldPos = Camera.main.ScreenToWorldPoint(new Vector3(originMousePos.x, originMousePos.y, 0));

        // The mouse API stands in for touch. The gift bubble and the floating tip claim a press
        // before any board logic sees it.
        if (Input.GetMouseButtonDown(0) && Magic.magic.GetCurrentGiftStrategy() &&
            HitGiftBubble(worldPos))
        {
            OnBG4FloatingVideoButtonClick();
            return;
        }

        if (Input.GetMouseButtonDown(0) && isfloatingHowToPlayShowing &&
            HitFloatingHowToPlayButton(worldPos))
        {
            return;
        }

        // While not playing (dealing, won or auto-completing), a press below the tableau can only
        // toggle the bar or hit the background effects.
        if (!IsPlayingGame)
        {
            if (Input.GetMouseButtonDown(0) && worldPos.y < PILE_START_Y)
            {
                // With a banner loaded, touches on the banner area are left to it.
                if (!isBannerADLoaded || worldPos.y > BANNER_TOP)
                {
                    if (!HitBottomBar(worldPos))
                    {
                        // A hit on the background fish consumes the touch, so the bar does not
                        // toggle.
                        if (worldPos.x < 5.4f && worldPos.x > -5.4f && BackgroundEffects.bgEffects.FishClick(worldPos))
                        {
                            return;
                        }
                        SwitchBottomBar();
                        BackgroundEffects.bgEffects.WhetherCanShake(worldPos);
                    }
                }
            }
            return;
        }

        if (Input.GetMouseButtonDown(0))
        {
            bool hitStock = HitStockCard(worldPos);
            if (hitStock)
            {
                // A stock tap acts when cards remain or the waste may be recycled. The pushed
                // action has popCount 1, which RunStockAction rewrites to the number of cards
                // really drawn so undo knows how many to return.
                if (stockCards.Count > 0 || (wasteCards.Count > 0 && ReuseWasteEnabled()))
                {
                    CardAction moveAction = new CardAction(CardActionType.UseStock, 1);
                    actions.Push(moveAction);
                    RunCardAction(moveAction);
                    tapStockCount++;
                    if (tapStockCount == 1)
                    {
                        AnalyticsHelper.TrackUserBehavior("game", "action_first_stock");
                        AnalyticsHelper.ReportPDEvent("play", "first_action", "stock");
                    }
                }
            }
            else if (!isDragging)
            {

                // The touched face-up card and everything above it are removed from the pile at
                // once and raised over the board. PutBackDraggingCards restores them if no move
                // results.
                CardIndex tableauCardIndex = HitTableauCard(worldPos);
                if (tableauCardIndex != null)
                {
                    Vector3 cardPos = GetCardPosition(tableauCardIndex.row, tableauCardIndex.col);
                    List<Card> pile = tableauStacks[tableauCardIndex.col];
                    draggingCards = pile.GetRange(tableauCardIndex.row, pile.Count - tableauCardIndex.row);
                    pile.RemoveRange(tableauCardIndex.row, draggingCards.Count);
                    for (int i = 0; i < draggingCards.Count; i++)
                    {
                        Card aCard = draggingCards[i];
                        aCard.obj.SendMessage("AddSortingOrder", DRAG_ORDER + i);
                    }
                    isDragging = true;
                    originPosition = cardPos;
                    draggingOffset = originPosition - worldPos;
                    draggingCardIndex = tableauCardIndex;
                    draggingOriginType = CardPlaceType.Tableau;
                    // The move reveals a card only if the pile keeps a face-down top card after
                    // the lift.
                    revealAfterMoving = pile.Count > 0 && (!pile[pile.Count - 1].revealed);
                }
                else if (HitWasteCard(worldPos))
                {
                    // Only the top waste card can be lifted; draggingCardIndex records the index
                    // it had.
                    Vector3 wastePos = GetWasteTopPosition();
                    Card aCard = wasteCards[wasteCards.Count - 1];
                    wasteCards.RemoveAt(wasteCards.Count - 1);
                    aCard.obj.SendMessage("AddSortingOrder", DRAG_ORDER);
                    draggingCards = new List<Card>(1);
                    draggingCards.Add(aCard);
                    isDragging = true;
                    originPosition = wastePos;
                    draggingOffset = originPosition - worldPos;
                    draggingCardIndex = new CardIndex(wasteCards.Count, 0);
                    draggingOriginType = CardPlaceType.Waste;
                    revealAfterMoving = false;
                }
                else
                {
                    // The top foundation card can be dragged back out; its index row is the
                    // foundation's count after the pop.
                    int? foundationIndex = HitFoundationCard(worldPos);
                    if (foundationIndex != null)
                    {
                        int index = (int)foundationIndex;
                        Stack<Card> pile = foundationStacks[index];
                        if (pile.Count > 0)
                        {
                            Card aCard = pile.Pop();
                            aCard.SetSortingOrder(DRAG_ORDER);
                            draggingCards = new List<Card>(1);
                            draggingCards.Add(aCard);
                            isDragging = true;
                            originPosition = GetFoundationCardsPosition(index);
                            draggingOffset = originPosition - worldPos;
                            draggingCardIndex = new CardIndex(pile.Count, index);
                            draggingOriginType = CardPlaceType.Foundation;
                            revealAfterMoving = false;
                        }
                    }
                    else if (worldPos.y < PILE_START_Y)
                    {
                        if (!isBannerADLoaded || worldPos.y > BANNER_TOP)
                        {
                            if (!HitBottomBar(worldPos))
                            {
                                if (worldPos.x < 5.4f && worldPos.x > -5.4f && BackgroundEffects.bgEffects.FishClick(worldPos))
                                {
                                    return;
                                }
                                SwitchBottomBar();
                                BackgroundEffects.bgEffects.WhetherCanShake(worldPos);
                            }
                        }

                    }
                }

                // The press time lets the release tell a tap from a drag.
                if (isDragging)
                {
                    mouseDownTime = Time.time;
                }
            }
        }

        if (Input.GetMouseButtonUp(0) && isDragging)
        {
            CardAction moveAction = null;
            // A release within ACTION_DURATION and less than 0.1 units from the start counts as a
            // tap and is placed automatically; anything else is placed where it was dropped.
            Vector3 moveDelta = draggingCards[0].obj.transform.position - originPosition;

            bool wasTap = false;
            if (Time.time - mouseDownTime < ACTION_DURATION &&
                Mathf.Abs(moveDelta.x) < 0.1f &&
                Mathf.Abs(moveDelta.y) < 0.1f)
            {
                moveAction = ArrangeDraggingCardAction();
                wasTap = true;
            }
            else
            {
                moveAction = DropCardAction();
            }


            // No legal target plays the error sound and returns the cards; a failed tap shakes
            // them in place instead of sliding.
            if (moveAction == null)
            {
                if (errorAudio != null && !GameOptions.options.soundOff)
                {
                    errorAudio.Play();
                }
                PutBackDraggingCards(wasTap);
            }

            if (moveAction != null)
            {
                if (wasTap)
                {
                    tapCardCount++;
                    if (tapCardCount == 1)
                    {
                        AnalyticsHelper.TrackUserBehavior("game", "action_first_tap");
                        AnalyticsHelper.ReportPDEvent("play", "first_action", "tap");
                    }
                }
                else
                {
                    dragCardCount++;
                    if (dragCardCount == 1)
                    {
                        AnalyticsHelper.TrackUserBehavior("game", "action_first_dragdrop");
                        AnalyticsHelper.ReportPDEvent("play", "first_action", "drag");
                    }
                }

                actions.Push(moveAction);
                // The dragged list is passed on, because those cards are no longer in their origin
                // pile for RunMoveAction to take.
                RunCardAction(moveAction, draggingCards);
                CardDidMove();
            }
            isDragging = false;
            draggingCards = null;
            originPosition = Vector3.zero;
            mouseDownTime = 0;
        }

        if (Input.GetMouseButton(0) && isDragging)
        {
            Vector3 position = worldPos + draggingOffset;
            // If the first card's order has dropped below DRAG_ORDER, the whole stack is raised
            // again before it follows the pointer.
            if (draggingCards[0].GetSortingOrder() < DRAG_ORDER)
            {
                for (int i = 0; i < draggingCards.Count; i++)
                {
                    Card aCard = draggingCards[i];
                    aCard.obj.SendMessage("AddSortingOrder", DRAG_ORDER + i);
                }
            }
            for (int i = 0; i < draggingCards.Count; i++)
            {
                Card aCard = draggingCards[i];
                // Dragged cards fan downward by REVEALED_PILE_SPACE_V, matching their spacing in a
                // column.
                aCard.obj.transform.position = new Vector3(position.x, position.y - i * REVEALED_PILE_SPACE_V);
            }
        }
    }

    private bool HitBottomBar(Vector3 pos)
    {
        // The bar band spans y from -9.6 to -8.1. UI rectangles are converted from their
        // RectTransform position with ScreenToWorldPoint, and half their sizeDelta is scaled by
        // 1/100.
        float y = -9.6f;
        float upperBound = y + 1.5f;
        bool hitBar = pos.y < upperBound && pos.y > y;
        RectTransform rectTransform = (RectTransform)magicbutton.transform;
        Vector3 worldCoord = Camera.main.ScreenToWorldPoint(rectTransform.position);
        float magicButtonLeftBound = worldCoord.x - rectTransform.sizeDelta.x / 200;
        float magicButtonUpBound = worldCoord.y + rectTransform.sizeDelta.y / 200;
        // The magic button area is everything to the right of its left edge and below its top
        // edge.
        bool hitMagic = pos.x > magicButtonLeftBound && pos.y < magicButtonUpBound;
        bool hitFloatingButton = false;
        if (floatingVideoButton.activeSelf)
        {
            RectTransform floatingVideoRectTransform = (RectTransform)floatingVideoButton.transform;
            Vector3 floatingVideoWorldCoord = Camera.main.ScreenToWorldPoint(floatingVideoRectTransform.position);
            float floatingVideoButtonLeftBound = floatingVideoWorldCoord.x - floatingVideoRectTransform.sizeDelta.x / 200;
            float floatingVideoButtonRightBound = floatingVideoWorldCoord.x + floatingVideoRectTransform.sizeDelta.x / 200;
            float floatingVideoButtonUpBound = floatingVideoWorldCoord.y + floatingVideoRectTransform.sizeDelta.y / 200;
            float floatingVideoButtonDownBound = floatingVideoWorldCoord.y - floatingVideoRectTransform.sizeDelta.y / 200;

            hitFloatingButton = pos.x > floatingVideoButtonLeftBound && pos.x < floatingVideoButtonRightBound && pos.y < floatingVideoButtonUpBound && pos.y > floatingVideoButtonDownBound;
        }

        bool hitAutoButton = false;
        if (autoCollectButton.activeSelf)
        {
            RectTransform autoButtonRect = autoCollectButton.transform as RectTransform;
            Vector3 autoButtonWorldCoord = Camera.main.ScreenToWorldPoint(autoButtonRect.position);
            float autoButtonLeftBound = autoButtonWorldCoord.x - autoButtonRect.sizeDelta.x / 200;
            float autoButtonRightBound = autoButtonWorldCoord.x + autoButtonRect.sizeDelta.x / 200;
            float autoButtonUpBound = autoButtonWorldCoord.y + autoButtonRect.sizeDelta.y / 200;
            float autoButtonDownBound = autoButtonWorldCoord.y - autoButtonRect.sizeDelta.y / 200;
            hitAutoButton = pos.x > autoButtonLeftBound && pos.x < autoButtonRightBound && pos.y < autoButtonUpBound && pos.y > autoButtonDownBound;
        }

        // Bar, magic and video areas count only while the bar is showing; the auto-collect button
        // counts either way.
        return (!bottomBarHidden && (hitBar || hitMagic || hitFloatingButton)) || hitAutoButton;
    }

    private int? HitFoundationCard(Vector3 pos)
    {
        for (int i = 0; i < GameModeStrategy.FOUNDATION_COUNT; i++)
        {
            float x = foundationPos.x + i * FOUNDATION_SPACE;
            // Checks each foundation slot by position alone, whether it is empty or not.
            if (CardContainsPoint(new Vector3(x, foundationPos.y), pos))
            {
                return i;
            }
        }
        return null;
    }

    private bool HitWasteCard(Vector3 pos)
    {
        if (wasteCards.Count == 0)
            return false;

        Card aCard = wasteCards[wasteCards.Count - 1];
        // Uses the top card's actual transform, so the fanned offset of the waste is respected.
        return CardContainsPoint(aCard.obj.transform.position, pos);
    }

    private bool HitStockCard(Vector3 pos)
    {
        return CardContainsPoint(stockPosition, pos);
    }

    private bool HitGiftBubble(Vector3 pos)
    {
        if (BackgroundEffects.bgEffects.giftBubble == null || BackgroundEffects.bgEffects.giftFish == null)
        {
            return false;
        }
        // These rectangles use the bubble's and fish's positions and half their sizeDelta
        // directly, with no screen-to-world conversion.
        RectTransform bubbleRect = (RectTransform)BackgroundEffects.bgEffects.giftBubble.transform;
        Vector3 bubbleWorldCoord = bubbleRect.position;
        float bubbleLeftBound = bubbleWorldCoord.x - bubbleRect.sizeDelta.x / 2;
        float bubbleRightBound = bubbleWorldCoord.x + bubbleRect.sizeDelta.x / 2;
        float bubbleUpBound = bubbleWorldCoord.y + bubbleRect.sizeDelta.y / 2;
        float bubbleDownBound = bubbleWorldCoord.y - bubbleRect.sizeDelta.y / 2;
        RectTransform fishRect = (RectTransform)BackgroundEffects.bgEffects.giftFish.transform;
        Vector3 fishWorldCoord = fishRect.position;
        float fishLeftBound = fishWorldCoord.x - fishRect.sizeDelta.x / 2;
        float fishRightBound = fishWorldCoord.x + fishRect.sizeDelta.x / 2;
        float fishUpBound = fishWorldCoord.y + fishRect.sizeDelta.y / 2;
        float fishDownBound = fishWorldCoord.y - fishRect.sizeDelta.y / 2;

        return (pos.x > bubbleLeftBound && pos.x < bubbleRightBound && pos.y < bubbleUpBound && pos.y > bubbleDownBound) || (pos.x > fishLeftBound && pos.x < fishRightBound && pos.y < fishUpBound && pos.y > fishDownBound);
    }

    private bool HitFloatingHowToPlayButton(Vector3 pos)
    {
        RectTransform floatingHowToPlayRT = (RectTransform)floatingHowToplay.transform;
        Vector3 floatingHowToPlayWorldCoord = Camera.main.ScreenToWorldPoint(floatingHowToPlayRT.position);
        // An uneven box: it starts a little left of the anchor, reaches four times that far to the
        // right, and goes from the anchor's y up by sizeDelta.y / 100.
        float floatingHowToPlayLeftBound = floatingHowToPlayWorldCoord.x - floatingHowToPlayRT.sizeDelta.x / 500;
        float floatingHowToPlayRightBound = floatingHowToPlayWorldCoord.x + floatingHowToPlayRT.sizeDelta.x * 4 / 500;
        float floatingHowToPlayUpBound = floatingHowToPlayWorldCoord.y + floatingHowToPlayRT.sizeDelta.y / 100;
        float floatingHowToPlayDownBound = floatingHowToPlayWorldCoord.y;

        return pos.x > floatingHowToPlayLeftBound && pos.x < floatingHowToPlayRightBound && pos.y < floatingHowToPlayUpBound && pos.y > floatingHowToPlayDownBound;
    }

    private CardIndex HitTableauCard(Vector3 pos)
    {
        // Points above the first row's top edge cannot be on a tableau card.
        if (pos.y > PILE_START_Y + CARD_HEIGHT / 2)
        {
            return null;
        }

        int col = GetColumn(pos.x);
        if (col < 0 || col >= tableauStacks.Length)
        {
            return null;
        }

        List<Card> pile = tableauStacks[col];
        // Scans from the top card down and returns the first face-up card under the point, so the
        // card drawn on top wins where cards overlap. The scan stops at the first face-down card.
        for (int i = pile.Count - 1; i >= 0; i--)
        {
            Card card = pile[i];

            Vector3 top = card.obj.transform.position;
            if (!card.revealed)
            {
                break;
            }
            else if (Mathf.Abs(top.x - pos.x) < CARD_WIDTH / 2 && Mathf.Abs(top.y - pos.y) < CARD_HEIGHT / 2)
            {
                return new CardIndex(i, col);
            }
        }

        return null;
    }

    private void PopWasteStack(int count = 1)
    {
        // Does nothing when the waste holds fewer than count cards.
        if (wasteCards.Count < count)
        {
            return;
        }
        float duration = isAutoCompleting ? AUTO_ACTION_DURATION : ACTION_DURATION;
        // Each returned card slides to the stock and flips face down.
        for (int i = 0; i < count; i++)
        {
            Card card = wasteCards[wasteCards.Count - 1 - i];
            card.obj.transform.DOMove(stockPosition, duration);
            card.FlipAndUnreveal();
        }
        // The cards keep their waste order at the front of the stock, so drawing them again
        // repeats the original order. For example, waste [a, b, c, d] with count 2 gives stock [c,
        // d, ...].
        List<Card> reversedCards = wasteCards.GetRange(wasteCards.Count - count, count);
        wasteCards.RemoveRange(wasteCards.Count - count, count);
        stockCards.InsertRange(0, reversedCards);

        // The cards left in the waste are re-fanned so the new top sits in the third slot.
        WasteDidPop();
    }

    private void PopStockStack(int count = 1)
    {
        if (stockCards.Count < count)
        {
            return;
        }
        for (int i = 0; i < count; i++)
        {
            Card card = stockCards[i];
            card.SetReveal(true);
            MoveToWaste(card);
        }
        stockCards.RemoveRange(0, count);
    }

    private void UndoReuseWasteCards(int leftCount = 0)
    {
        // Rebuilds the waste from the stock when a recycle is undone: all but the last three stock
        // cards go straight to the first waste slot, and the last three go through MoveToWaste so
        // they fan into the visible slots.
        if (stockCards.Count > 2)
        {
            wasteCards = stockCards.GetRange(0, stockCards.Count - 3);
            for (int i = 0; i < wasteCards.Count; i++)
            {
                Card card = wasteCards[i];
                card.obj.transform.DOMove(wastePosition, ACTION_DURATION);
                card.SetReveal(true);
                card.SetSortingOrder(i);
            }
            stockCards[stockCards.Count - 3].SetReveal(true);
            MoveToWaste(stockCards[stockCards.Count - 3]);
        }
        if (stockCards.Count > 1)
        {
            stockCards[stockCards.Count - 2].SetReveal(true);
            MoveToWaste(stockCards[stockCards.Count - 2]);
        }
        if (stockCards.Count > 0)
        {
            stockCards[stockCards.Count - 1].SetReveal(true);
            MoveToWaste(stockCards[stockCards.Count - 1]);
        }
        // The stock is emptied and the recycle count drops, which may make recycling allowed
        // again.
        stockCards.Clear();
        reuseStockTimes--;
        if (ReuseWasteEnabled())
        {
            reuseSlot.SendMessage("SetEnabled", true);
        }
    }

    private void ReuseWasteCards()
    {
        if (!ReuseWasteEnabled())
        {
            // A recycle that is not allowed changes nothing and does not count as a move.
            shouldAddMoves = false;
            return;
        }
        float duration = isAutoCompleting ? AUTO_ACTION_DURATION : ACTION_DURATION;
        for (int i = 0; i < wasteCards.Count; i++)
        {
            Card card = wasteCards[i];
            card.obj.transform.DOMove(stockPosition, duration);
            card.SetReveal(false);
        }
        // The waste list itself becomes the stock, face down and in the same order, so the cards
        // are drawn again in the order they first came out.
        stockCards = wasteCards;
        wasteCards = new List<Card>();
        reuseStockTimes++;
        if (!ReuseWasteEnabled())
        {
            reuseSlot.SendMessage("SetEnabled", false);
        }
    }

    private bool ReuseWasteEnabled()
    {
        // Vegas draw-three allows two recycles and Vegas draw-one none; every other mode allows
        // unlimited recycles.
        if (gameMode == GameMode.Vegas)
        {
            if (GameOptions.options.draw3)
            {
                return reuseStockTimes < 2;
            }
            else
            {
                return false;
            }
        }

        return true;
    }

    private string GetGameModeText(GameMode gamemode)
    {
        switch (gamemode)
        {
            case GameMode.Winning:
                return LanguageManager.Instance.Get("mode_winning");
            case GameMode.DailyChallenge:
                return LanguageManager.Instance.Get("mode_daily_challenge");
            case GameMode.Random:
                return LanguageManager.Instance.Get("mode_random");
            case GameMode.Vegas:
                return LanguageManager.Instance.Get("mode_vegas");
            case GameMode.Quick:
                return "QUICK";
        }
        return LanguageManager.Instance.Get("mode_winning");
    }

    private void WasteDidPop()
    {
        // After the top waste card leaves, the new last two cards slide into the second and third
        // slots; the card before them stays at the base.
        if (wasteCards.Count >= 3)
        {
            Card card1 = wasteCards[wasteCards.Count - 3];
            Card card2 = wasteCards[wasteCards.Count - 2];
            Card card3 = wasteCards[wasteCards.Count - 1];
            Vector3 pos2 = new Vector3(wastePosition.x + WASTE_SPACE, wastePosition.y);
            Vector3 pos3 = new Vector3(wastePosition.x + 2 * WASTE_SPACE, wastePosition.y);
            float duration = isAutoCompleting ? AUTO_ACTION_DURATION : ACTION_DURATION;
            card2.obj.transform.DOMove(pos2, duration);
            card3.obj.transform.DOMove(pos3, duration);
        }
    }

    private void MoveToWaste(Card card)
    {
        Vector3 pos1 = wastePosition;
        Vector3 pos2 = new Vector3(wastePosition.x + WASTE_SPACE, wastePosition.y);
        Vector3 pos3 = new Vector3(wastePosition.x + 2 * WASTE_SPACE, wastePosition.y);
        Vector3 cardPos = pos1;
        float duration = isAutoCompleting ? AUTO_ACTION_DURATION : ACTION_DURATION;
        // With three or more shown, the two visible cards shift one slot left and the new card
        // takes the third. With fewer, it takes the next free slot.
        if (wasteCards.Count >= 3)
        {
            Card card1 = wasteCards[wasteCards.Count - 3];
            Card card2 = wasteCards[wasteCards.Count - 2];
            Card card3 = wasteCards[wasteCards.Count - 1];
            card2.obj.transform.DOMove(pos1, duration);
            card3.obj.transform.DOMove(pos2, duration);
            cardPos = pos3;
        }
        else if (wasteCards.Count == 2)
        {
            cardPos = pos3;
        }
        else if (wasteCards.Count == 1)
        {
            cardPos = pos2;
        }
        card.obj.transform.DOMove(cardPos, duration);
        // The sorting order is the index the card gets in the waste.
        card.SetSortingOrder(wasteCards.Count);
        wasteCards.Add(card);
    }

    /// <summary>
    /// 计算下一步应该采用何种操作
    /// </summary>
    private CardAction ArrangeDraggingCardAction()
    {
        // Tap placement. A single card first tries the foundations: an ace goes to the first empty
        // one other than its own source, and any other card goes on the foundation of its suit if
        // it is exactly one higher. A card from a foundation only moves onward this way when it is
        // an ace. Failing that, the columns are tried left to right, skipping the origin column.
        CardPlaceType placeType = CardPlaceType.Tableau;
        CardIndex targetIndex = null;
        Card card = draggingCards[0];
        bool hasNextMove = false;
        if (draggingCards.Count == 1)
        {
            for (int i = 0; i < foundationStacks.Length; i++)
            {
                Stack<Card> pile = foundationStacks[i];
                Card pileCard = pile.Count > 0 ? pile.Peek() : null;
                if (pileCard == null && card.IsAce())
                {
                    if (draggingOriginType == CardPlaceType.Foundation && draggingCardIndex.col == i)
                        continue;
                    placeType = CardPlaceType.Foundation;
                    targetIndex = new CardIndex(0, i);
                    hasNextMove = true;
                    break;
                }
                else if (pileCard != null && pileCard.suit == card.suit)
                {
                    if (pileCard.value + 1 == card.value && draggingOriginType != CardPlaceType.Foundation)
                    {
                        placeType = CardPlaceType.Foundation;
                        targetIndex = new CardIndex(pile.Count, i);
                        hasNextMove = true;
                    }
                    // The scan stops at the first foundation of the card's suit even if the card
                    // does not fit, since each suit builds on one foundation.
                    break;
                }
            }
        }

        if (!hasNextMove)
        {
            for (int i = 0; i < GameModeStrategy.PILE_COUNT; i++)
            {
                if (draggingOriginType == CardPlaceType.Tableau && i == draggingCardIndex.col)
                {
                    continue;
                }

                List<Card> pile = tableauStacks[i];
                // An empty column takes only a king; any other column needs the opposite color and
                // one value lower than its top card.
                if (pile.Count == 0)
                {
                    if (card.IsKing())
                    {
                        placeType = CardPlaceType.Tableau;
                        targetIndex = new CardIndex(0, i);
                        hasNextMove = true;
                        break;
                    }
                }
                else
                {
                    Card pileCard = pile[pile.Count - 1];
                    if (pileCard.IsBlack() != card.IsBlack() && pileCard.value == card.value + 1)
                    {
                        placeType = CardPlaceType.Tableau;
                        targetIndex = new CardIndex(pile.Count, i);
                        hasNextMove = true;
                        break;
                    }
                }
            }
        }

        if (hasNextMove)
        {
            // The action records the origin and the target slot, with the target row equal to the
            // target pile's current count.
            CardActionType actionType = revealAfterMoving ? CardActionType.MoveAndReveal : CardActionType.MoveCard;
            CardAction moveAction = new CardAction(draggingOriginType, draggingCardIndex, placeType, targetIndex, actionType);
            return moveAction;
        }

        return null;
    }

    /// <summary>
    /// 计算拖拽结束后应该采用何种操作
    /// </summary>
    private CardAction DropCardAction()
    {
        // Foundations take priority: the tableau is searched only when no foundation overlaps and
        // accepts the card. The target row is the pile's current count, the slot the card will be
        // appended to.
        CardAction moveAction = null;
        //如果早碰到要回手牌堆要执行的话，仅考虑回手牌堆
        int? draggingMatchIndex = DraggingMatchFoundation();

        int? targetColumn = null;
        if (draggingMatchIndex == null)
        {
            targetColumn = DraggingMatchTableau();
        }

        CardPlaceType placeType = CardPlaceType.Tableau;
        CardIndex targetIndex = null;
        if (draggingMatchIndex != null)
        {
            int index = (int)draggingMatchIndex;
            Stack<Card> pile = foundationStacks[index];
            placeType = CardPlaceType.Foundation;
            targetIndex = new CardIndex(pile.Count, index);
            CardActionType actionType = revealAfterMoving ? CardActionType.MoveAndReveal : CardActionType.MoveCard;
            moveAction = new CardAction(draggingOriginType, draggingCardIndex, placeType, targetIndex, actionType);
        }
        else if (targetColumn != null)
        {
            int col = (int)targetColumn;
            List<Card> pile = tableauStacks[col];
            placeType = CardPlaceType.Tableau;
            targetIndex = new CardIndex(pile.Count, col);
            CardActionType actionType = revealAfterMoving ? CardActionType.MoveAndReveal : CardActionType.MoveCard;
            moveAction = new CardAction(draggingOriginType, draggingCardIndex, placeType, targetIndex, actionType);
        }

        return moveAction;
    }

    private void PutBackDraggingCards(bool shake)
    {
        Vector3 dropPos = Vector3.zero;
        int startIndex = 1;
        if (draggingOriginType == CardPlaceType.Tableau)
        {
            List<Card> pile = tableauStacks[draggingCardIndex.col];
            dropPos = originPosition;
            // Each origin puts the cards back into its own list. For a foundation, the sorting
            // order is the card's value, which matches its height in an ordered pile (ace = 1).
            startIndex = draggingCardIndex.row;
            pile.AddRange(draggingCards);
        }
        else if (draggingOriginType == CardPlaceType.Waste)
        {
            dropPos = originPosition;
            startIndex = wasteCards.Count;
            wasteCards.Add(draggingCards[0]);
        }
        else if (draggingOriginType == CardPlaceType.Foundation)
        {
            dropPos = originPosition;
            startIndex = draggingCards[0].value;
            Stack<Card> pile = foundationStacks[draggingCardIndex.col];
            pile.Push(draggingCards[0]);
        }
        for (int i = 0; i < draggingCards.Count; i++)
        {
            GameObject cardObj = draggingCards[i].obj;
            int order = startIndex + i;
            float targetY = dropPos.y - REVEALED_PILE_SPACE_V * i;
            // The shake jumps ±0.1 on x in four 0.05 s hops before settling; a plain put-back
            // slides for ACTION_DURATION. The sorting order is restored only when the tween ends.
            if (shake)
            {
                cardObj.transform.DOMove(new Vector3(dropPos.x + 0.1f, targetY), 0.05f).OnComplete(delegate ()
                {
                    cardObj.transform.DOMove(new Vector3(dropPos.x - 0.1f, targetY), 0.05f).OnComplete(delegate ()
                    {
                        cardObj.transform.DOMove(new Vector3(dropPos.x + 0.1f, targetY), 0.05f).OnComplete(delegate ()
                        {
                            cardObj.transform.DOMove(new Vector3(dropPos.x, targetY), 0.05f).OnComplete(delegate ()
                            {
                                cardObj.SendMessage("SetSortingOrder", order);
                            });
                        });
                    });
                });
            }
            else
            {
                cardObj.transform.DOMove(new Vector3(dropPos.x, targetY), ACTION_DURATION).OnComplete(delegate ()
                {
                    cardObj.SendMessage("SetSortingOrder", order);
                });
            }
        }
    }

    private void UndoCardAction(CardAction action)
    {
        // Picks the undo that matches the action type; other types are not reversed here.
        if (action.type == CardActionType.MoveCard || action.type == CardActionType.MoveAndReveal)
        {
            UndoMoveAction(action);
        }
        else if (action.type == CardActionType.UseStock)
        {
            UndoStockAction(action);
        }
        else if (action.type == CardActionType.MagicMove || action.type == CardActionType.MagicMoveAndReveal)
        {
            UndoMagicAction(action);
        }
        // Any undo makes the board change again, so stuck detection starts over.
        stockHintCount = 0;
        // If the undo hid a tableau card again, auto-collect no longer applies and its button is
        // hidden.
        if (autoCollectButton.activeSelf)
        {
            bool allRevealed = true;
            foreach (List<Card> pile in tableauStacks)
            {
                if (pile.Count > 0 && (!pile[0].revealed))
                {
                    allRevealed = false;
                    break;
                }
            }
            if (!allRevealed)
            {
                autoCollectButton.SetActive(false);
            }
        }
        ResetAutoHintTime();
    }

    private void RunCardAction(CardAction action, List<Card> cardsToMove = null)
    {
        // The one entry point for every move: it starts the clock, applies the action, counts the
        // move and then checks for a win or a stuck board.
        shouldAddMoves = true;
        if (!isTimeTicking)
        {
            isTimeTicking = true;
        }

        if (action.type == CardActionType.MoveCard || action.type == CardActionType.MoveAndReveal)
        {
            RunMoveAction(action, cardsToMove);
            stockHintCount = 0;
        }
        else if (action.type == CardActionType.UseStock)
        {
            RunStockAction(action);
        }
        else if (action.type == CardActionType.MagicMove || action.type == CardActionType.MagicMoveAndReveal)
        {
            RunMagicAction(action);
            stockHintCount = 0;
        }
        // Sub-actions clear shouldAddMoves for steps that must not count; the fifth counted move
        // may show the tap tip.
        if (shouldAddMoves)
        {
            SetMoves(moves + 1);
            if (moves == 5)
            {
                ShowTapTitle();
            }
        }
        // Auto-complete handles its own ending, so the win check and stuck detection are skipped
        // while it runs.
        if (!isAutoCompleting)
        {
            if (ShowGameOverIfWin())
            {
                return;
            }
            //new logic to show flip card
            CardAction hintAction = GetHintAction();
            // A stuck board (no hint and the stock already cycled, or Vegas with an empty stock)
            // gets a box without a timer. It offers a shuffle while stock or waste cards remain,
            // otherwise a magic move. This needs a loaded flip video and no auto-collect button.
            if (hintAction == null)
            {
                stockHintCount++;
                if (stockHintCount > stockCards.Count + wasteCards.Count || (gameMode == GameMode.Vegas && stockCards.Count == 0))
                {
                    int left = stockCards.Count + wasteCards.Count;
                    if (isFlipRewardLoaded && !autoCollectButton.activeSelf)
                    {
                        if (left > 0)
                        {
                            ShowAdBoxAnim(true, true);
                        }
                        else
                        {
                            ShowAdBoxAnim(false, true);
                        }
                    }
                }
            }
            else
            {
                stockHintCount = 0;
            }
        }
        ResetAutoHintTime();
    }

    private void UndoMoveAction(CardAction action)
    {
        Vector3 targetPos = Vector3.zero;
        int beginOrder = 0;
        int scoreDelta = 0;
        List<Card> cardsToMove = null;
        // Reverses RunMoveAction's scoring: -10 for taking a card back off a foundation (unless it
        // came from one), -5 for waste to tableau, +15 for foundation to tableau, and -5 more if
        // the move had revealed a card.
        if (action.target == CardPlaceType.Foundation)
        {
            Stack<Card> pile = foundationStacks[action.targetIndex.col];
            cardsToMove = new List<Card>(1);
            cardsToMove.Add(pile.Pop());
            if (action.origin != CardPlaceType.Foundation)
            {
                scoreDelta = -10;
                if (gameMode != GameMode.Vegas)
                {
                    ScoreEffectShow.score.ShowScoreEffect(-10, GetFoundationCardsPosition(action.targetIndex.col), 0);
                }
            }
        }
        else if (action.target == CardPlaceType.Tableau)
        {
            List<Card> pile = tableauStacks[action.targetIndex.col];
            cardsToMove = pile.GetRange(action.targetIndex.row, pile.Count - action.targetIndex.row);
            pile.RemoveRange(action.targetIndex.row, pile.Count - action.targetIndex.row);
            // The run of cards from the target row to the end of the pile is lifted back out of
            // the target column.
            if (action.origin == CardPlaceType.Waste)
            {
                scoreDelta = -5;
                if (gameMode != GameMode.Vegas)
                {
                    ScoreEffectShow.score.ShowScoreEffect(-5, GetCardPosition(action.targetIndex.row, action.targetIndex.col), 0);
                }
            }
            else if (action.origin == CardPlaceType.Foundation)
            {
                scoreDelta = 15;
                if (gameMode != GameMode.Vegas)
                {
                    ScoreEffectShow.score.ShowScoreEffect(15, GetCardPosition(action.targetIndex.row, action.targetIndex.col), 0);
                }
            }
        }

        if (action.type == CardActionType.MoveAndReveal)
        {
            scoreDelta += -5;
            if (gameMode != GameMode.Vegas)
            {
                ScoreEffectShow.score.ShowScoreEffect(-5, GetCardPosition(action.originIndex.row, action.originIndex.col), ACTION_DURATION);
            }
        }

        if (scoreDelta != 0)
        {
            SetScore(totalScore + scoreDelta);
        }

        if (action.type == CardActionType.MoveAndReveal)
        {
            List<Card> originPile = tableauStacks[action.originIndex.col];
            // The card that the move revealed sits one row above the origin row and is turned face
            // down again, if that index exists.
            if (originPile.Count > action.originIndex.row - 1)
            {
                Card card = originPile[action.originIndex.row - 1];
                card.FlipAndUnreveal();
            }
        }

        // Waste cards go back through MoveToWaste, which tweens and orders them itself, so the
        // loop below is skipped.
        if (action.origin == CardPlaceType.Waste)
        {
            MoveToWaste(cardsToMove[0]);
            return;
        }
        else if (action.origin == CardPlaceType.Foundation)
        {
            int index = action.originIndex.col;
            Stack<Card> originPile = foundationStacks[index];
            // Same order rule as RunMoveAction: a card pushed onto a foundation gets the new count
            // as its sorting order.
            targetPos = foundationPos + new Vector3(FOUNDATION_SPACE * index, 0);
            beginOrder = originPile.Count + 1;
            originPile.Push(cardsToMove[0]);
        }
        else if (action.origin == CardPlaceType.Tableau)
        {
            List<Card> originPile = tableauStacks[action.originIndex.col];
            targetPos = GetCardPosition(action.originIndex.row, action.originIndex.col);
            beginOrder = originPile.Count;
            originPile.AddRange(cardsToMove);
        }
        for (int i = 0; i < cardsToMove.Count; i++)
        {
            GameObject cardObj = cardsToMove[i].obj;
            int order = beginOrder + i;
            cardObj.transform.DOMove(new Vector3(targetPos.x, targetPos.y - REVEALED_PILE_SPACE_V * i), ACTION_DURATION).OnComplete(delegate ()
            {
                cardObj.SendMessage("SetSortingOrder", order);
            });
        }
    }

    private Card GetCardFromAction(CardPlaceType placeType, CardIndex cardIndex, bool remove)
    {
        Card card = null;
        // A foundation always gives its top card and ignores the row; the other piles use the row.
        // Any other place type returns null.
        if (placeType == CardPlaceType.Foundation)
        {
            Stack<Card> pile = foundationStacks[cardIndex.col];
            card = pile.Peek();
            if (remove)
            {
                pile.Pop();
            }
        }
        else if (placeType == CardPlaceType.Waste)
        {
            card = wasteCards[cardIndex.row];
            if (remove)
            {
                wasteCards.RemoveAt(cardIndex.row);
            }
        }
        else if (placeType == CardPlaceType.Tableau)
        {
            List<Card> pile = tableauStacks[cardIndex.col];
            card = pile[cardIndex.row];
            if (remove)
            {
                pile.RemoveAt(cardIndex.row);
            }
        }
        else if (placeType == CardPlaceType.Stock)
        {
            card = stockCards[cardIndex.row];
            if (remove)
            {
                stockCards.RemoveAt(cardIndex.row);
            }
        }
        return card;
    }

    private List<Card> GetMovableCardsFromAction(CardAction action, bool remove)
    {
        List<Card> cardsToMove = null;
        // A tableau origin gives the whole run from the origin row to the end; a foundation or
        // waste origin gives one card. remove = false just reads, which the hint animation relies
        // on.
        if (action.origin == CardPlaceType.Foundation)
        {
            Stack<Card> pile = foundationStacks[action.originIndex.col];
            cardsToMove = new List<Card>();
            cardsToMove.Add(pile.Peek());
            if (remove)
            {
                pile.Pop();
            }
        }
        else if (action.origin == CardPlaceType.Waste)
        {
            cardsToMove = new List<Card>();
            cardsToMove.Add(wasteCards[action.originIndex.row]);
            if (remove)
            {
                wasteCards.RemoveAt(action.originIndex.row);
            }
        }
        else if (action.origin == CardPlaceType.Tableau)
        {
            List<Card> pile = tableauStacks[action.originIndex.col];
            cardsToMove = pile.GetRange(action.originIndex.row, pile.Count - action.originIndex.row);
            if (remove)
            {
                pile.RemoveRange(action.originIndex.row, pile.Count - action.originIndex.row);
            }
        }
        return cardsToMove;
    }

    private void RunMagicAction(CardAction action)
    {
        // The card leaves its origin and joins the target foundation at once, so the model is
        // already final while the wand animation plays.
        Card card = GetCardFromAction(action.origin, action.originIndex, true);
        if (card == null)
        {
            return;
        }
        Stack<Card> pile = foundationStacks[action.targetIndex.col];
        pile.Push(card);
        int order = pile.Count;
        // The wand appears one unit below and left of the card.
        Vector3 wandPos = card.obj.transform.position - new Vector3(1f, 1f);
        GameObject wand = Instantiate(magicWandPrefab, wandPos, Quaternion.identity);
        // isMagicAnimating blocks undo, hints and further magic until the wand has faded and been
        // destroyed.
        isMagicAnimating = true;
        wand.transform.DOLocalRotate(new Vector3(0, 0, -20), 0).OnComplete(delegate ()
        {
            wand.transform.DOLocalRotate(new Vector3(0, 0, 0), 0.15f).OnComplete(delegate ()
            {
                wand.transform.DOLocalRotate(new Vector3(0, 0, -45), 0.25f).OnComplete(delegate ()
                {
                    wand.transform.GetChild(0).GetComponent<SpriteRenderer>().DOFade(0, 0.2f).OnComplete(delegate ()
                    {
                        isMagicAnimating = false;
                        Destroy(wand);
                    });
                    // On the wand's final swing: a burst plays at the card, the card faces up and
                    // is raised, and it flies to the foundation in 0.4 s. The 15 points are added
                    // when it lands.
                    boomParticleSystem.transform.position = card.obj.transform.position;
                    boomParticleSystem.GetComponent<Renderer>().sortingLayerName = "Particle";
                    boomParticleSystem.Play();
                    card.SetReveal(true);
                    Vector3 targetPos = foundationPos + new Vector3(FOUNDATION_SPACE * action.targetIndex.col, 0);
                    card.SetSortingOrder(DRAG_ORDER);
                    card.obj.transform.DOMove(targetPos, 0.4f).OnComplete(delegate ()
                        {
                            card.SetSortingOrder(order);
                            if (gameMode != GameMode.Vegas)
                            {
                                ScoreEffectShow.score.ShowScoreEffect(15, GetFoundationCardsPosition(action.targetIndex.col), 0f);
                            }
                            SetScore(totalScore + 15);
                        });
                    // The origin pile is laid out again right away, and a newly exposed tableau
                    // card is turned face up.
                    AdjustActionOriginPile(action);
                    PlayScoreAudio();
                });
            });
        });
    }

    private void UndoMagicAction(CardAction action)
    {
        Card card = GetCardFromAction(action.target, action.targetIndex, true);
        if (card == null)
        {
            return;
        }

        Vector3 targetPos = Vector3.zero;
        int order = 0;
        bool shouldUnrevealSelf = true;
        int row = action.originIndex.row;
        int col = action.originIndex.col;
        if (action.origin == CardPlaceType.Tableau)
        {
            List<Card> targetPile = tableauStacks[col];
            // The card goes back to its original index if that index is still in range. In the
            // tableau it faces down again unless it ends up as the top card.
            if (row <= targetPile.Count)
            {
                targetPile.Insert(row, card);
            }
            targetPos = GetCardPosition(row, col);
            order = row;
            shouldUnrevealSelf = row != (targetPile.Count - 1);
            // For a magic move that had revealed a card, the card now just below the top is turned
            // face down again.
            if (action.type == CardActionType.MagicMoveAndReveal)
            {
                targetPile[targetPile.Count - 2].FlipAndUnreveal();
            }
        }
        else if (action.origin == CardPlaceType.Stock)
        {
            if (row <= stockCards.Count)
            {
                stockCards.Insert(row, card);
            }
            targetPos = stockPosition;
            order = STOCK_ORDER + row;
        }
        else if (action.origin == CardPlaceType.Waste)
        {
            if (row <= wasteCards.Count)
            {
                wasteCards.Insert(row, card);
            }
            // The waste slot matches GenerateCards: the last card takes slot 2 and the second-last
            // slot 1 when there are more than two, and index 1 takes slot 1 when there are exactly
            // two.
            int counts = 0;
            if (wasteCards.Count > 2)
            {
                if (row == wasteCards.Count - 1)
                {
                    counts = 2;
                }
                else if (row == wasteCards.Count - 2)
                {
                    counts = 1;
                }
            }
            else if (wasteCards.Count == 2 && row == 1)
            {
                counts = 1;
            }
            targetPos = new Vector3(wastePosition.x + WASTE_SPACE * counts, wastePosition.y);
            order = row;
            shouldUnrevealSelf = false;
        }

        // The 15 points are taken back, and an unrevealed card flips, only when the return tween
        // ends.
        card.obj.transform.DOMove(targetPos, ACTION_DURATION).OnComplete(delegate ()
        {
            card.SetSortingOrder(order);
            if (gameMode != GameMode.Vegas)
            {
                ScoreEffectShow.score.ShowScoreEffect(-15, GetFoundationCardsPosition(action.targetIndex.col), 0);
            }
            SetScore(totalScore - 15);

            if (shouldUnrevealSelf)
            {
                card.SetReveal(false);
            }

            AdjustActionOriginPile(action);
        });
    }

    private void AdjustActionOriginPile(CardAction action)
    {
        // A tableau origin is relaid from the top of the column and its new top card revealed. A
        // waste origin re-fans the last three cards, and the sorting orders from the removed index
        // upward are renumbered.
        if (action.origin == CardPlaceType.Tableau)
        {
            List<Card> originPile = tableauStacks[action.originIndex.col];
            for (int i = 0; i < originPile.Count; i++)
            {
                Card card = originPile[i];
                card.obj.transform.DOMove(GetCardPosition(i, action.originIndex.col), AUTO_ACTION_DURATION);
                card.SetSortingOrder(i);
            }
            if (originPile.Count > 0)
            {
                Card card = originPile[originPile.Count - 1];
                if (!card.revealed)
                {
                    card.FlipAndReveal();
                }
            }
        }
        else if (action.origin == CardPlaceType.Waste)
        {
            float duration = AUTO_ACTION_DURATION;
            Vector3 pos2 = new Vector3(wastePosition.x + WASTE_SPACE, wastePosition.y);
            Vector3 pos3 = new Vector3(wastePosition.x + 2 * WASTE_SPACE, wastePosition.y);
            if (wasteCards.Count > 0)
            {
                // Math.Max keeps the indexes valid with one or two waste cards: card1 is index 0
                // and card2 index 1.
                Card card1 = wasteCards[Math.Max(0, wasteCards.Count - 3)];
                card1.obj.transform.DOMove(wastePosition, duration);
                if (wasteCards.Count > 1)
                {
                    Card card2 = wasteCards[Math.Max(1, wasteCards.Count - 2)];
                    card2.obj.transform.DOMove(pos2, duration);

                    if (wasteCards.Count > 2)
                    {
                        Card card3 = wasteCards[wasteCards.Count - 1];
                        card3.obj.transform.DOMove(pos3, duration);
                    }
                }

            }
            for (int i = action.originIndex.row; i < wasteCards.Count; i++)
            {
                Card card = wasteCards[i];
                card.SetSortingOrder(i);
            }
        }
    }

    private void RunMoveAction(CardAction action, List<Card> cardsToMove = null)
    {
        // Without dragged cards (hint, tap or auto-complete), the cards are taken from the origin
        // now and raised over the board for the flight.
        if (cardsToMove == null)
        {
            cardsToMove = GetMovableCardsFromAction(action, true);
            if (cardsToMove != null)
            {
                for (int i = 0; i < cardsToMove.Count; i++)
                {
                    Card card = cardsToMove[i];
                    card.SetSortingOrder(DRAG_ORDER + i);
                }
            }
        }

        float duration = isAutoCompleting ? AUTO_ACTION_DURATION : ACTION_DURATION;
        Vector3 targetPos = Vector3.zero;
        int beginOrder = 0;
        int scoreDelta = 0;
        bool scoreIsAdded = false;
        if (action.target == CardPlaceType.Foundation)
        {
            int index = action.targetIndex.col;
            Stack<Card> pile = foundationStacks[index];
            targetPos = foundationPos + new Vector3(FOUNDATION_SPACE * index, 0);
            // The new count after the push becomes the sorting order, e.g. the fourth card on a
            // foundation gets order 4.
            beginOrder = pile.Count + 1;
            pile.Push(cardsToMove[0]);
            // Scoring: +10 into a foundation from anywhere else. Foundation to foundation scores
            // nothing and is not counted as a move.
            if (action.origin != CardPlaceType.Foundation)
            {
                scoreDelta = 10;
                if (gameMode != GameMode.Vegas)
                {
                    ScoreEffectShow.score.ShowScoreEffect(10, GetFoundationCardsPosition(action.targetIndex.col), duration);
                }
                scoreIsAdded = true;
            }
            else
            {
                shouldAddMoves = false;
            }
        }
        else if (action.target == CardPlaceType.Tableau)
        {
            List<Card> pile = tableauStacks[action.targetIndex.col];
            targetPos = GetCardPosition(action.targetIndex.row, action.targetIndex.col);
            beginOrder = pile.Count;
            pile.AddRange(cardsToMove);
            if (action.origin == CardPlaceType.Foundation)
            {
                // Taking a card off a foundation costs 15 but never drops the score below 0, e.g.
                // 8 points costs 8.
                scoreDelta = totalScore < 15 ? -totalScore : -15;
                if (gameMode != GameMode.Vegas)
                {
                    ScoreEffectShow.score.ShowScoreEffect(scoreDelta, GetCardPosition(action.targetIndex.row, action.targetIndex.col), duration);
                }
            }
            else if (action.origin == CardPlaceType.Waste)
            {
                scoreDelta = 5;
                if (gameMode != GameMode.Vegas)
                {
                    ScoreEffectShow.score.ShowScoreEffect(5, GetCardPosition(action.targetIndex.row, action.targetIndex.col), duration);
                }
            }
        }

        // Revealing a face-down card adds 5 on top of any other score change.
        if (action.type == CardActionType.MoveAndReveal)
        {
            scoreDelta += 5;
            if (gameMode != GameMode.Vegas)
            {
                ScoreEffectShow.score.ShowScoreEffect(5, GetCardPosition(action.originIndex.row, action.originIndex.col), 0);
            }
        }

        if (scoreDelta != 0)
        {
            SetScore(totalScore + scoreDelta);
        }

        for (int i = 0; i < cardsToMove.Count; i++)
        {
            GameObject cardObj = cardsToMove[i].obj;
            int order = beginOrder + i;
            cardObj.transform.DOMove(new Vector3(targetPos.x, targetPos.y - REVEALED_PILE_SPACE_V * i), duration).OnComplete(delegate ()
            {
                cardObj.SendMessage("SetSortingOrder", order);
            });
        }

        // The origin's new top card flips face up after the move.
        if (action.type == CardActionType.MoveAndReveal)
        {
            List<Card> originPile = tableauStacks[action.originIndex.col];
            if (originPile.Count > 0)
            {
                Card card = originPile[originPile.Count - 1];
                if (!card.revealed)
                {
                    card.FlipAndReveal();
                }
            }
        }

        // A scoring foundation move plays the rising collect sound (skipped during auto-complete);
        // other moves play the plain move sound.
        if (!GameOptions.options.soundOff)
        {
            if (scoreIsAdded)
            {
                if (!isAutoCompleting)
                {
                   PlayScoreAudio();
                }
            }
            else if (moveAudio != null)
            {
               moveAudio.Play();
            }
        }
    }

    private void UndoStockAction(CardAction action)
    {
        // An empty waste means the last stock action was a recycle, so that is undone. Otherwise
        // the drawn cards go back using the count stored on the action.
        if (wasteCards.Count == 0)
        {
            UndoReuseWasteCards();
        }
        else if (wasteCards.Count > 0)
        {
            PopWasteStack(action.popCount);
        }
    }

    private void RunStockAction(CardAction action)
    {
        // popCount 0 changes no pile but still counts as a move.
        if (action.popCount == 0)
        {
        }
        else if (action.popCount == 1)
        {
            // popCount 1 is a stock tap: it draws one card, or up to three in draw-three, and
            // writes the real count back on the action for undo.
            if (stockCards.Count > 0)
            {
                int popCount = 1;
                if (GameOptions.options.draw3)
                {
                    popCount = Mathf.Min(3, stockCards.Count);
                }
                action.popCount = popCount;
                PopStockStack(popCount);
            }
            else if (wasteCards.Count > 0)
            {
                // An empty stock recycles the waste, then picks the stock count at which the next
                // flip box appears: random between 1 and the count minus 1 when at least 5 cards
                // remain, otherwise none.
                ReuseWasteCards();

                if (stockCards.Count >= FLIP_AD_MIN_STOCK_COUNT)
                {
                    showFlipCardIndex = UnityEngine.Random.Range(1, stockCards.Count);
                }
                else
                {
                    showFlipCardIndex = -1;
                }

                if (!thisBoxIsForever)
                {
                    HideAdBoxAnim();
                }
            }
            else
            {
                shouldAddMoves = false;
            }
        }
        else
        {
            // Other counts come from auto-complete. A positive count draws that many cards. A
            // negative count puts the top -popCount waste cards back at the end of the stock, so
            // the wanted card becomes the waste top. For example, 6 waste cards with the target at
            // index 3 give popCount -2, and indexes 4 and 5 go back.
            int popWasteCount = wasteCards.Count - 1 + action.popCount;
            if (action.popCount < 0)
            {
                float duration = isAutoCompleting ? AUTO_ACTION_DURATION : ACTION_DURATION;
                for (int i = popWasteCount + 1; i < wasteCards.Count; i++)
                {
                    Card card = wasteCards[i];
                    card.obj.transform.DOMove(stockPosition, duration);
                    card.SetReveal(false);
                }
                stockCards.AddRange(wasteCards.GetRange(popWasteCount + 1, -action.popCount));
                wasteCards.RemoveRange(popWasteCount + 1, -action.popCount);
            }
            else
            {
                PopStockStack(action.popCount);
            }
        }

        if (!isAutoCompleting)
        {
            // The flip video is requested when exactly one card lies in the waste, and only if
            // that ad type is enabled for the user.
            if (UserActiveInfo.IsFlipCardADEnabled() && wasteCards.Count == 1)
            {
                LoadFlipRewardAD();
            }

            if (isFlipRewardLoaded && !autoCollectButton.activeSelf && showFlipCardIndex >= 0)
            {
                // The box appears when the stock count reaches the chosen index; in draw-three,
                // within one either way, since draws skip counts. For example, index 10 triggers
                // at 9, 10 or 11.
                if (stockCards.Count == showFlipCardIndex || (GameOptions.options.draw3 && showFlipCardIndex >= stockCards.Count - 1 && showFlipCardIndex <= stockCards.Count + 1))
                {
                    bool canShowFreeMag = false;
                    // On the first pass, with a known date and today's free magic not yet claimed,
                    // a coin flip may offer the free magic box instead of the video box. The
                    // shuffle reward can only appear after the second recycle, and then on a coin
                    // flip.
                    if (reuseStockTimes == 0 && UnityEngine.Random.Range(0, 2) == 0 && networkTime!=0 && CanGiveFreeMagic(networkTime))
                    {
                        canShowFreeMag= true;
                    }
                    if (canShowFreeMag)
                    {
                        ShowMagicBoxAnim();
                    }
                    else
                    {
                        bool isShuffle = false;
                        if (reuseStockTimes > 1)
                        {
                            isShuffle = UnityEngine.Random.Range(0, 2) == 0;
                        }
                        ShowAdBoxAnim(isShuffle);
                    }
                }
            }

        }

        if (stockclickAudio != null && !GameOptions.options.soundOff && !isAutoCompleting)
            stockclickAudio.Play();
    }

    private bool CanGiveFreeMagic(int date)
    {
        // Dates are compared as integers. PlayerPrefs.GetInt returns 0 for a missing key, so any
        // real date passes before the first claim.
        if(date > PlayerPrefs.GetInt("free_magic"))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 根据操作结果在牌的画面上高亮显示要动的牌，并做动画
    /// </summary>
    private void ShowCardActionHint(CardAction action)
    {
        // Only move and stock hints have an animation.
        if (action.type == CardActionType.MoveCard || action.type == CardActionType.MoveAndReveal)
        {
            ShowMoveActionHint(action);
        }
        else if (action.type == CardActionType.UseStock)
        {
            ShowStockActionHint(action);
        }
    }

    private void ShowMoveActionHint(CardAction action)
    {
        // The real cards stay in place. Ghost copies are spawned at their positions, the rest
        // parented to the first so they move as one stack, and the ghosts fly to the target and
        // fade out.
        List<Card> cardsToMove = GetMovableCardsFromAction(action, false);
        GameObject topCardObj = null;
        List<GameObject> cardObjs = new List<GameObject>();
        for (int i = 0; i < cardsToMove.Count; i++)
        {
            Card card = cardsToMove[i];
            GameObject cardObj = SpawnCard(card, card.obj.transform.position);
            cardObj.SendMessage("SetSortingOrder", DRAG_ORDER + i);
            if (i == 0)
            {
                topCardObj = cardObj;
            }
            else
            {
                cardObj.transform.SetParent(topCardObj.transform);
            }
            cardObjs.Add(cardObj);
        }
        Vector3 targetPos = Vector3.zero;
        if (action.target == CardPlaceType.Foundation)
        {
            int index = action.targetIndex.col;
            targetPos = foundationPos + new Vector3(FOUNDATION_SPACE * index, 0);
        }
        else if (action.target == CardPlaceType.Tableau)
        {
            targetPos = GetCardPosition(action.targetIndex.row, action.targetIndex.col);
        }
        if (topCardObj != null)
        {
            GameObject highlight = SpawnHighlight(topCardObj.transform.position);
            highlight.transform.SetParent(topCardObj.transform);
            highlight.SendMessage("FadeIn", ACTION_DURATION);
            highlight.SendMessage("SetSortingOrder", DRAG_ORDER + cardsToMove.Count);
            // The highlight grows to cover the run: 2.48 + 0.68 × (n - 1). It is shifted down by
            // half the extra so it stays aligned with the top, e.g. 3 cards gives height 3.84 and
            // a shift of 0.68.
            float newHeight = CARD_HIGHLIGHT_HEIGHT + REVEALED_PILE_SPACE_V * (cardsToMove.Count - 1);
            float delta = (newHeight - CARD_HIGHLIGHT_HEIGHT) / 2;
            highlight.transform.position = new Vector3(highlight.transform.position.x, highlight.transform.position.y - delta);
            SpriteRenderer spriteRenderer = highlight.GetComponent<SpriteRenderer>();
            spriteRenderer.size = new Vector2(spriteRenderer.size.x, newHeight);

            float distance = Mathf.Abs(targetPos.x - topCardObj.transform.position.x);
            // Flights of more than two units horizontally take 0.6 s, shorter ones 0.4 s.
            float movingDuration = distance > 2 ? 0.6f : 0.4f;
            Sequence mySequence = DOTween.Sequence();
            mySequence.AppendInterval(AUTO_ACTION_DURATION);
            mySequence.Append(topCardObj.transform.DOMove(targetPos, movingDuration));
            mySequence.AppendInterval(AUTO_ACTION_DURATION);
            mySequence.AppendCallback(delegate ()
            {
                highlight.SendMessage("FadeAway", AUTO_ACTION_DURATION * 3);
                foreach (GameObject obj in cardObjs)
                {
                    if (obj == topCardObj)
                    {
                        obj.SendMessage("FadeAndDestroy", AUTO_ACTION_DURATION * 4);
                    }
                    else
                    {
                        obj.SendMessage("FadeAway", AUTO_ACTION_DURATION * 3.5f);
                    }
                }
                isShowingHint = false;
            });
        }
    }

    private void ShowStockActionHint(CardAction action)
    {
        GameObject highlight = SpawnHighlight(stockPosition);
        highlight.SendMessage("SetSortingOrder", DRAG_ORDER + 2);

        // An empty stock means "recycle", so the stock spot just flashes.
        if (stockCards.Count == 0)
        {
            highlight.SendMessage("ShineAndDestroy");
            isShowingHint = false;
            return;
        }

        // A face-down placeholder card flies from the stock to the next free waste slot (offset 0,
        // 1 or 2 slots), then fades and is destroyed.
        GameObject cardObj = SpawnCard(new Card(CardSuit.Spade, 1, false), stockPosition);
        cardObj.SendMessage("SetSortingOrder", DRAG_ORDER + 1);
        highlight.transform.SetParent(cardObj.transform);

        int visibleCardCount = wasteCards.Count > 2 ? 2 : wasteCards.Count;
        Vector3 targetPos = new Vector3(wastePosition.x + WASTE_SPACE * visibleCardCount, wastePosition.y);
        highlight.SendMessage("FadeIn", AUTO_ACTION_DURATION * 1.5f);
        cardObj.transform.DOMove(targetPos, 0.4f).OnComplete(delegate ()
        {
            highlight.SendMessage("FadeAway", AUTO_ACTION_DURATION * 3.0f);
            cardObj.SendMessage("FadeAndDestroy", AUTO_ACTION_DURATION * 4);
            isShowingHint = false;
        });
    }

    private CardAction GetHintAction()
    {
        return PlayStrategy.GetNextHintAction(tableauStacks, stockCards, wasteCards, foundationStacks);
    }

    private int? DraggingMatchFoundation()
    {
        // Only a single card can be dropped on a foundation. It must overlap the slot by less than
        // a full card size in each axis.
        if (draggingCards.Count != 1)
            return null;
        Card dragCard = draggingCards[0];
        Vector3 dragCardPos = dragCard.obj.transform.position;

        bool dragCardIsAce = dragCard.IsAce();
        int? result = null;

        for (int i = 0; i < GameModeStrategy.FOUNDATION_COUNT; i++)
        {
            float x = foundationPos.x + i * FOUNDATION_SPACE;
            // A fitting card on a non-empty foundation of its suit is accepted at once. A card
            // coming from a foundation cannot be stacked onto another foundation this way.
            if (CardIntersect(new Vector3(x, foundationPos.y), dragCardPos))
            {
                if (foundationStacks[i].Count > 0)
                {
                    Card card = foundationStacks[i].Peek();
                    if (card.suit == dragCard.suit && card.value + 1 == dragCard.value && draggingOriginType != CardPlaceType.Foundation)
                    {
                        return i;
                    }
                }
                else if (dragCardIsAce)
                {
                    if (result == null)
                    {
                        result = i;
                    }
                    else
                    {
                        // An ace over two empty slots takes the one whose x is closer to the
                        // card's centre.
                        float lastPileX = foundationPos.x + (int)result * FOUNDATION_SPACE;
                        if (x - dragCardPos.x > dragCardPos.x - lastPileX)
                        {
                            return result;
                        }
                        else
                        {
                            return i;
                        }
                    }
                }
            }
        }

        return result;
    }

    private int? DraggingMatchTableau()
    {
        Card card = draggingCards[0];
        Vector3 center = card.obj.transform.position;
        // The card's left and right edges map to at most two columns. Each is tested, except the
        // column the card came from.
        int leftCol = GetColumn(center.x - CARD_WIDTH / 2);
        int rightCol = GetColumn(center.x + CARD_WIDTH / 2);

        float? leftDis = null;
        float? rightDis = null;
        if (draggingOriginType != CardPlaceType.Tableau || draggingCardIndex.col != leftCol)
        {
            leftDis = DistanceMatchTableauColumn(card, leftCol);
        }
        if (leftCol != rightCol)
        {
            if (draggingOriginType != CardPlaceType.Tableau || draggingCardIndex.col != rightCol)
            {
                rightDis = DistanceMatchTableauColumn(card, rightCol);
            }
        }
        // When both columns fit, the one with the smaller horizontal distance wins; a tie goes to
        // the left.
        if (leftDis != null && rightDis != null)
        {
            if (leftDis > rightDis)
            {
                leftDis = null;
            }
            else
            {
                rightDis = null;
            }
        }
        if (leftDis != null)
        {
            return leftCol;
        }
        else if (rightDis != null)
        {
            return rightCol;
        }
        return null;
    }

    private float? DistanceMatchTableauColumn(Card card, int col)
    {
        if (col >= 0 && col < tableauStacks.Length)
        {
            Vector3 center = card.obj.transform.position;
            List<Card> pile = tableauStacks[col];
            Card pileCard;
            Vector3 pilePos;
            if (pile.Count > 0)
            {
                pileCard = pile[pile.Count - 1];
                pilePos = pileCard.obj.transform.position;
            }
            else
            {
                pileCard = null;
                // An empty column is tested against its row-0 slot, with no top card, for
                // PlayStrategy.CanAppendCard.
                pilePos = GetCardPosition(0, col);
            }
            if (CardIntersect(pilePos, center) &&
                PlayStrategy.CanAppendCard(pileCard, card))
            {
                return Mathf.Abs(center.x - pilePos.x);
            }
        }
        return null;
    }

    private void CardDidMove()
    {
        // A card taken from the waste leaves a gap, so the fan is redrawn.
        if (draggingOriginType == CardPlaceType.Waste)
        {
            WasteDidPop();
        }
        bool won = true;
        foreach (Stack<Card> pile in foundationStacks)
        {
            if (pile.Count != 13)
            {
                won = false;
                break;
            }
        }
        // A full set of foundations only logs here; the win itself is handled by
        // ShowGameOverIfWin.
        if (won)
        {
            print("Win!!!");
        }
        else
        {

            if (isAutoCompleting)
            {
                return;
            }

            // Face-down cards are a prefix of each pile, so checking index 0 of every pile tells
            // whether any card is still hidden.
            bool allRevealed = true;
            foreach (List<Card> pile in tableauStacks)
            {
                if (pile.Count > 0 && (!pile[0].revealed))
                {
                    allRevealed = false;
                    break;
                }
            }
            if (allRevealed && (!autoCollectButton.activeSelf))
            {
                ShowAutoComplete();
            }

        }
    }

    private void AutoComplete()
    {
        // Each round plans a short list of steps (at most a draw and one foundation move) and runs
        // them AUTO_ACTION_DURATION apart, then calls itself to plan again. These steps are not
        // pushed to the undo stack.
        isAutoCompleting = true;
        IsPlayingGame = false;
        if (draggingCards != null)
        {
            PutBackDraggingCards(false);
            draggingCards = null;
        }

        List<CardAction> actions = NextMoveActions();
        if (actions != null && actions.Count > 0)
        {
            CardActionCallback callback = null;
            callback = delegate ()
            {
                // The finished step is removed; an empty list starts the next planning round.
                actions.RemoveAt(0);
                if (actions.Count == 0)
                {
                    AutoComplete();
                }
                else
                {
                    StartCoroutine(RunCardActionWithCallback(actions[0], AUTO_ACTION_DURATION, callback));
                }
            };
            StartCoroutine(RunCardActionWithCallback(actions[0], AUTO_ACTION_DURATION, callback));
        }
        else
        {
            // Nothing left to move: auto-complete ends, the collect sound stops and the win check
            // runs.
            isAutoCompleting = false;
            if (collectAudio != null)
            {
                collectAudio.Stop();
            }
            ShowGameOverIfWin();
        }
    }

    private bool ShowGameOverIfWin()
    {
        // Each true result also counts a session win and stops the clock and play; the result
        // panel opens only if no other dialog is on screen.
        bool won = CheckIfWin();
        if (won)
        {
            GameSession.currentSession.winCount++;
            isTimeTicking = false;
            IsPlayingGame = false;
            if (!isShowingDialog)
            {
                ShowGameOver();
            }
        }
        return won;
    }

    private bool CheckIfWin()
    {
        bool won = true;
        foreach (Stack<Card> pile in foundationStacks)
        {
            if (pile.Count != 13)
            {
                won = false;
                break;
            }
        }
        return won;
    }

    private List<CardAction> NextMoveActions()
    {
        // Finds the lowest foundation, where the first empty one wins at once and accepts any
        // suit. It then looks for the next value of that suit on the tableau tops, then in the
        // waste, then in the stock. For example, foundation counts 5, 3, 3, 4 pick index 1 and
        // look for its suit's 4.
        List<CardAction> actions = new List<CardAction>();
        CardSuit? minSuit = null;
        CardIndex minFoundation = null;
        for (int i = 0; i < foundationStacks.Length; i++)
        {
            Stack<Card> pile = foundationStacks[i];
            if (pile.Count == 0)
            {
                minFoundation = new CardIndex(0, i);
                minSuit = null;
                break;
            }
            if (minFoundation == null)
            {
                minFoundation = new CardIndex(pile.Count, i);
                minSuit = pile.Peek().suit;
            }
            else if (pile.Count < minFoundation.row)
            {
                minFoundation.row = pile.Count;
                minFoundation.col = i;
                minSuit = pile.Peek().suit;
            }
        }

        // The foundation's count plus one is the value it needs next.
        int targetValue = minFoundation.row + 1;
        CardIndex nextCardIndex = null;
        for (int i = 0; i < tableauStacks.Length; i++)
        {
            List<Card> pile = tableauStacks[i];
            if (pile.Count > 0)
            {
                Card card = pile[pile.Count - 1];
                if (card.value == targetValue)
                {
                    if (minSuit == null || card.suit == minSuit)
                    {
                        nextCardIndex = new CardIndex(pile.Count - 1, i);
                        break;
                    }
                }
            }
        }
        if (nextCardIndex != null)
        {
            actions.Add(new CardAction(CardPlaceType.Tableau, nextCardIndex, CardPlaceType.Foundation, minFoundation, CardActionType.MoveCard));
        }
        else
        {
            //find out in waste
            for (int i = 0; i < wasteCards.Count; i++)
            {
                Card card = wasteCards[i];
                if (card.value == targetValue)
                {
                    if (minSuit == null || card.suit == minSuit)
                    {
                        nextCardIndex = new CardIndex(i, 0);
                        break;
                    }
                }
            }
            //find in stock
            for (int i = 0; nextCardIndex == null && i < stockCards.Count; i++)
            {
                Card card = stockCards[i];
                if (card.value == targetValue)
                {
                    if (minSuit == null || card.suit == minSuit)
                    {
                        nextCardIndex = new CardIndex(wasteCards.Count + i, 0);
                        break;
                    }
                }
            }
            //find
            if (nextCardIndex != null)
            {
                // A waste or stock find first needs a stock step that brings the card to the waste
                // top, unless it is already there. A stock card at index i is recorded as waste
                // index wasteCount + i, so popCount is i + 1.
                if (nextCardIndex.row != wasteCards.Count - 1)
                {
                    actions.Add(new CardAction(CardActionType.UseStock, nextCardIndex.row - wasteCards.Count + 1));
                }
                actions.Add(new CardAction(CardPlaceType.Waste, nextCardIndex, CardPlaceType.Foundation, minFoundation, CardActionType.MoveCard));
            }
        }

        return actions;
    }

    IEnumerator RunCardActionWithCallback(CardAction action, float duration, CardActionCallback callback)
    {
        // The action runs at once; the callback fires after the delay, which spaces the
        // auto-complete steps.
        RunCardAction(action);
        yield return new WaitForSeconds(duration);
        if (callback != null)
        {
            callback();
        }
    }

    private bool CardIntersect(Vector3 p1, Vector3 p2)
    {
        // True when two cards overlap: centres closer than one card width and one card height.
        return (Mathf.Abs(p1.x - p2.x) < CARD_WIDTH) && (Mathf.Abs(p1.y - p2.y) < CARD_HEIGHT);
    }

    private bool CardContainsPoint(Vector3 cardPos, Vector3 point)
    {
        return (Mathf.Abs(point.x - cardPos.x) < CARD_WIDTH / 2) && (Mathf.Abs(point.y - cardPos.y) < CARD_HEIGHT / 2);
    }

    private int GetColumn(float x)
    {
        // The left edge is the first column's centre minus half a card: -4.595 - 0.72 = -5.315.
        // Casting to int truncates toward zero, so x up to one column pitch left of the edge still
        // maps to column 0.
        float beginX = -5.31500053f;
        int col = (int)((x - beginX) / (CARD_WIDTH + PILE_SPACE_H));
        return col;
    }

    private void LoadNewGameAD()
    {
        ADConfig config = ADControl.NewGameADConfig();
        if (config == null || config.ads == null)
        {
            return;
        }

        ADKeyStyleType highestStyle = ADControl.HighestNativeKeyStyle(config);

        // The highest native style in the config decides which panel's buttons are registered as
        // clickable.
        if (highestStyle == ADKeyStyleType.FullNativePage)
        {
            CachableInterstitialAD.newgame.LoadAD(config, newGameImpression, new Button[] { newGameCallToAction_Full, newGameActionButton_Full, newGameIconButton_Full});
        }
        else if (highestStyle == ADKeyStyleType.CardNativePage)
        {
            CachableInterstitialAD.newgame.LoadAD(config, newGameImpression, new Button[] { newGameCallToAction_Card, newGameActionButton_Card });
        }
        else
        {
            CachableInterstitialAD.newgame.LoadAD(config, newGameImpression, new Button[] { newGameCallToAction, newGameActionButton});
        }
    }

    private bool ShowNewGameAD()
    {
        // Returns true only if an ad was actually shown. Native styles open their panel with the
        // mask and the dialog flag, and NewGameNativeADDidHide clears those later.
        InterstitialAD interAD = CachableInterstitialAD.newgame.GetADToShow();
        if (interAD != null)
        {
            ignoreNextResumeAD = true;
            if (interAD.ADStyle == InterstitialADStyle.Interstial)
            {
                interAD.Show();
            }
            else if (interAD.ADStyle == InterstitialADStyle.FBNativeFull)
            {
                newGameImpression.SetActive(true);
                MaskFadeIn();
                newGameADPanel_Full.SetActive(true);
                newGameADPanel_Full.SendMessage("ShowAD", interAD.FBNativeAD);
                SetIsShowingDialog(true);
            }
            else if (interAD.ADStyle == InterstitialADStyle.FBNativeCenter)
            {
                newGameImpression.SetActive(true);
                MaskFadeIn();
                newGameADPanel.SetActive(true);
                newGameADPanel.SendMessage("ShowAD", interAD.FBNativeAD);
                SetIsShowingDialog(true);
            }
            else if (interAD.ADStyle == InterstitialADStyle.FBNativeCard)
            {
                newGameImpression.SetActive(true);
                MaskFadeIn();
                newGameADPanel_Card.SetActive(true);
                newGameADPanel_Card.SendMessage("ShowAD", interAD.FBNativeAD);
                SetIsShowingDialog(true);
            }
            else {
                return false;
            }
            interAD.OnADClosed = delegate (InterstitialAD interstitialAD)
            {
                LoadNewGameAD();
            };
            return true;
        }
        return false;
    }

    private void LoadBanner()
    {
        ADConfig config = ADControl.PlayBannerADConfig();
        if (config == null)
        {
            return;
        }

        if (isBannerADLoaded)
        {
            return;
        }

        // The multi-banner refresh interval never drops below 10 s.
        bannerRefreshInterval = Mathf.Max(10, config.display_interval);
        MultiBannerAD bannerAD = new MultiBannerAD(config);
        bannerAD.Load(this.gameObject);
        multiBannerAD = bannerAD;
        isBannerADLoaded = true;
    }

    private void LoadBannerAdmob()
    {
        ADConfig config = ADControl.PlayBannerADConfig();
        if (config == null)
        {
            return;
        }

        if (isBannerADLoaded)
        {
            return;
        }

        // Loads only the first configured ad. isBannerADLoaded is set only by the loaded callback.
        BannerAD bannerAD = new BannerAD(config.ads[0]);
        bannerAD.loadedHandler = delegate ()
        {
            isBannerADLoaded = true;
            isRefreshingBannerAD = false;
            if (bottomBarHidden)
            {
                ShowBannerAdmob();
            }
        };
        bannerAD.failedHandler = delegate ()
        {
        };
        bannerAD.Load(this.gameObject);
    }

    private void ClearBannerNativeAD()
    {
        bottomBanner.SetActive(false);
        // Disposes the native banner and its impression object and hides the banner area.
        if (bannerNativeAD != null)
        {
            bannerNativeAD.Dispose();
            bannerNativeAD = null;
        }
        if (bannerADImpression != null)
        {
            Destroy(bannerADImpression);
            bannerADImpression = null;
        }
    }

    private void LoadBannerNativeAD()
    {
        ADConfig config = ADControl.PlayBannerADConfig();
        if (config == null || config.ads == null)
        {
            return;
        }

        String bannerNativeKey = null;
        // Uses the last config entry that passes the ad's network check and uses the center native
        // key style, refreshing every display_interval but at least every 30 s. Without one, the
        // default key refreshes every 120 s.
        foreach (AD ad in config.ads)
        {
            if (ad.IsFaceBook() && ad.key_style == (int)ADKeyStyleType.CenterNativePage)
            {
                bannerNativeKey = ad.key;
            }
        }
        if (bannerNativeKey != null)
        {
            bannerRefreshInterval = Mathf.Max(30, config.display_interval);
        }
        else
        {
            bannerRefreshInterval = 120;
            bannerNativeKey = ADControl.DefaultBannerNativeKey();
        }

        // Only one banner load runs at a time. The refresh interval above is still updated even
        // when this call goes no further.
        if (isLoadingBannerNativeAD)
        {
            return;
        }
        isLoadingBannerNativeAD = true;
        Debug.Log("bannerAD is loading...");
        NativeAD nativeAD = new NativeAD(bannerNativeKey);
        // The new ad replaces and disposes the previous one and starts loading its icon, and it is
        // shown right away if the bar is already hidden.
        nativeAD.OnADLoaded = delegate ()
        {
            isBannerADLoaded = true;
            isLoadingBannerNativeAD = false;
            if (bannerNativeAD != null && bannerNativeAD != nativeAD)
            {
                bannerNativeAD.Dispose();
            }
            bannerNativeAD = nativeAD;
            bottomBanner.SetActive(true);
            Debug.Log("bannerAD is loaded:" + nativeAD.Title());
            StartCoroutine(nativeAD.LoadIconImage(nativeAD.IconImageURL()));
            if (bottomBarHidden)
            {
                ShowBannerAdmob();
            }
        };
        nativeAD.OnADFailedToLoad = delegate ()
        {
            Debug.Log("bannerAD load failed");
            isLoadingBannerNativeAD = false;
        };
        nativeAD.OnADWillLogImpression = delegate ()
        {
            AnalyticsHelper.ReportPDOnImpression(bannerNativeKey, 4, 1);
        };
        // A click loads a replacement banner and skips the resume ad caused by leaving the app.
        nativeAD.OnADClicked = delegate ()
        {
            LoadBannerNativeAD();
            ignoreNextResumeAD = true;
        };

        if (bannerADImpression != null)
        {
            Destroy(bannerADImpression);
            bannerADImpression = null;
        }
        // Each load gets a fresh impression object; the previous one is destroyed.
        bannerADImpression = Instantiate(menuADImpressiomPrefab);
        nativeAD.LoadAD(bannerADImpression, new Button[] { bottomBannerActionButton });
    }

    private void RefreshBannerAdmobIfNeeded()
    {
        // isRefreshingBannerAD is shared by both refresh paths, so only one refresh timer runs at
        // a time.
        if (isRefreshingBannerAD)
        {
            return;
        }

        isRefreshingBannerAD = true;
        StartCoroutine(RefreshBannerAdmob());
    }

    IEnumerator RefreshBannerAdmob()
    {
        // After the interval the multi-banner moves to its next ad, and shows it if the bar is
        // hidden.
        yield return new WaitForSeconds(bannerRefreshInterval);
        isRefreshingBannerAD = false;

        if (multiBannerAD != null)
        {
            Debug.Log("Refreshing banner...");
            multiBannerAD.SwitchNext(this.gameObject);
            if (bottomBarHidden)
            {
                ShowBannerAdmob();
            }
        }
    }

    private void RefreshBannerNativeIfNeeded()
    {
        if (isRefreshingBannerAD)
        {
            return;
        }

        isRefreshingBannerAD = true;
        StartCoroutine(RefreshBannerNativeDelay());
    }

    IEnumerator RefreshBannerNativeDelay()
    {
        yield return new WaitForSeconds(bannerRefreshInterval);
        isRefreshingBannerAD = false;
        LoadBannerNativeAD();
    }

    private void HideBannerAdmob()
    {
        if (multiBannerAD != null)
        {
            multiBannerAD.Hide();
        }
        if (isBannerADLoaded && bannerNativeAD != null)
        {
            bottomBanner.SendMessage("HideAD");
        }
    }

    private void ShowBannerAdmob()
    {
        // Shows whichever banners are loaded and starts their refresh timers if none is running.
        if (isBannerADLoaded && multiBannerAD != null)
        {
            multiBannerAD.Show();
            RefreshBannerAdmobIfNeeded();
            AnalyticsHelper.TrackUserBehavior("game", "ad_show_banner");
        }
        if (isBannerADLoaded && bannerNativeAD != null)
        {
            bottomBanner.SendMessage("ShowAD", bannerNativeAD);
            if (bannerADImpression != null)
            {
                bannerADImpression.SetActive(true);
            }
            RefreshBannerNativeIfNeeded();
        }
    }

    private void ShowResumeAD()
    {
        // Resume ads need at least 10 minutes since the last one, or since launch.
        TimeSpan timeSpan = DateTime.Now.Subtract(resumeTime);
        if (timeSpan.TotalMinutes < 10)
        {
            return;
        }

        ADConfig config = ADControl.AppResumeADConfig();
        if (config == null)
        {
            return;
        }

        if (isLoadingResumeAD)
        {
            return;
        }
        isLoadingResumeAD = true;
        shouldShowResumeAD = true;
        // A resume ad is shown only if it loads within 5 s; after that IgnoreResumeADTimeOut
        // clears shouldShowResumeAD and a late ad is not shown.
        StartCoroutine(IgnoreResumeADTimeOut());

        MultiInterstitialAD interstitialAd = new MultiInterstitialAD(config.ads, ADLoadType.Concurrency);
        interstitialAd.OnADLoaded = delegate (InterstitialAD ad)
        {
            if (shouldShowResumeAD)
            {
                shouldShowResumeAD = false;
                ignoreNextResumeAD = true;
                interstitialAd.ShowAD();
                resumeTime = DateTime.Now;
            }
            isLoadingResumeAD = false;
        };
        interstitialAd.OnADFailedToLoad = delegate (InterstitialAD ad)
        {
            isLoadingResumeAD = false;
        };
        // Clicking the resume ad hides it.
        interstitialAd.OnADClicked = delegate (InterstitialAD interstitialAD)
        {
            interstitialAD.Hide();
        };
        interstitialAd.LoadAD(this.gameObject, null);
    }

    private void LoadGameWinAD()
    {
        ADConfig config = ADControl.GameWinADConfig();
        if (config == null || config.ads == null)
        {
            return;
        }

        CachableInterstitialAD.win.LoadAD(config, newGameImpression, new Button[] { newGameCallToAction, newGameActionButton});
    }

    private void ShowGameWinAD()
    {
        InterstitialAD interAD = CachableInterstitialAD.win.GetADToShow();
        if (interAD != null)
        {
            // Both skip flags are set whenever a win ad is available, so the following deal and
            // resume show no ad of their own.
            ignoreNextResumeAD = true;
            ignoreNextNewGameAD = true;
            if (interAD.ADStyle == InterstitialADStyle.Interstial)
            {
                interAD.Show();
            }
        }
    }

    IEnumerator IgnoreResumeADTimeOut()
    {
        yield return new WaitForSeconds(5);
        shouldShowResumeAD = false;
    }

    private void ReloadMenuAD()
    {
        // Skipped while a load is running, so the impression object in use is not destroyed.
        if (isLoadingMenuAD)
        {
            return;
        }
        if (menuADImpression != null)
        {
            DestroyObject(menuADImpression);
            menuADImpression = null;
        }
        LoadMenuAD();
    }

    private void LoadMenuAD()
    {
        String nativeKey = ADControl.PlayMenuKey();
        if (nativeKey == null)
        {
            return;
        }

        if (isLoadingMenuAD)
        {
            return;
        }
        Debug.Log("menuAD is loading...");
        isLoadingMenuAD = true;
        // Each load creates its own impression object and registers the menu's action button for
        // clicks.
        menuADImpression = Instantiate(menuADImpressiomPrefab);
        NativeAD nativeAD = new NativeAD(nativeKey);
        nativeAD.OnADLoaded = delegate ()
        {
            isLoadingMenuAD = false;
            if (menuAD != null && menuAD != nativeAD)
            {
                menuAD.Dispose();
            }
            menuAD = nativeAD;
            Debug.Log("menuAD is loaded:" + nativeAD.Title());
            StartCoroutine(nativeAD.LoadIconImage(nativeAD.IconImageURL()));
            // If the menu is open when the ad arrives, it is shown at once and the show count
            // restarts.
            if (isShowingDialog && playMenuPanel.activeSelf)
            {
                playMenuPanel.SendMessage("ShowMenuAD", nativeAD);
                menuADShownCount = 0;
            }
        };
        nativeAD.OnADFailedToLoad = delegate ()
        {
            Debug.Log("menuAD load failed");
            isLoadingMenuAD = false;
        };
        nativeAD.OnADWillLogImpression = delegate ()
        {
            AnalyticsHelper.ReportPDOnImpression(nativeKey, 5, 1);
        };
        nativeAD.LoadAD(menuADImpression, new Button[] { menuADActionButton });
    }

    private void LoadQuitAD()
    {
        ADConfig config = ADControl.QuitGameADConfig();
        if (config == null)
        {
            return;
        }
        // A loaded, valid quit ad is kept; a new one is only requested when none is valid and none
        // is loading.
        if (quitGameAD != null && quitGameAD.IsValid())
        {
            return;
        }
        if (isLoadingQuitAD)
        {
            return;
        }
        isLoadingQuitAD = true;
        MultiInterstitialAD interstitialAd = new MultiInterstitialAD(config.ads, ADLoadType.Concurrency);
        quitGameAD = interstitialAd;
        // Closing the quit ad is what ends the app after a confirmed quit.
        interstitialAd.OnADClosed = delegate (InterstitialAD ad)
        {
            Application.Quit();
        };
        interstitialAd.OnADLoaded = delegate (InterstitialAD ad)
        {
            isLoadingQuitAD = false;
        };
        interstitialAd.OnADFailedToLoad = delegate (InterstitialAD ad) {
            isLoadingQuitAD = false;
        };
        interstitialAd.LogViewID = 16;
        interstitialAd.LoadAD(this.gameObject, null);
    }

    private bool ShowQuitAD()
    {
        if (quitGameAD != null && quitGameAD.IsValid())
        {
            // The quit ad is used once and then dropped.
            quitGameAD.ShowAD();
            quitGameAD = null;
            return true;
        }
        return false;
    }

    private void SetFirstRoundShowCardIndex()
    {
        // Random.Range with ints excludes the maximum, so the flip box appears with 1 to min(19,
        // stock) - 1 cards left, e.g. 1 to 18 for a 24-card stock.
        int max = Mathf.Min(19, stockCards.Count);
        showFlipCardIndex = UnityEngine.Random.Range(1, max);
    }

    private void LoadFlipRewardAD()
    {
        if (isFlipRewardLoaded)
        {
            return;
        }

        // The first flip video uses its own config; isFirstFlipReward is cleared only when a load
        // actually starts.
        ADConfig config = isFirstFlipReward ? ADControl.FirstFlipRewardADConfig() : ADControl.FlipRewardADConfig();
        if (config == null)
        {
            return;
        }

        if (isLoadingFlipReward)
        {
            return;
        }
        isFirstFlipReward = false;
        isLoadingFlipReward = true;
        MultiRewardVideoAD videoAD = new MultiRewardVideoAD();
        videoAD.OnADLoaded = delegate ()
        {
            isLoadingFlipReward = false;
            isFlipRewardLoaded = true;
            // A video that loads during the first pass through the stock picks its flip position
            // at once.
            if (reuseStockTimes == 0)
            {
                SetFirstRoundShowCardIndex();
            }
        };
        videoAD.OnADFailedToLoad = delegate ()
        {
            isLoadingFlipReward = false;
        };
        // The reward runs after ACTION_DURATION: a shuffle or one magic move, as chosen when the
        // box was clicked.
        videoAD.OnADRewarded = delegate ()
        {
            if (isFlipActionShuffle)
            {
                StartCoroutine(DelayShuffle(ACTION_DURATION));
            }
            else
            {
                StartCoroutine(DelayUseMagic(ACTION_DURATION));
            }
        };
        // Closing clears the loaded state, so the next draw that leaves one card in the waste
        // requests a new video.
        videoAD.OnADClosed = delegate ()
        {
            flipRewardAD = null;
            isFlipRewardLoaded = false;
        };
        flipRewardAD = videoAD;
        videoAD.LoadAD(config, this.gameObject);
    }

    IEnumerator DelayUseMagic(float delay)
    {
        yield return new WaitForSeconds(delay);
        // A rewarded magic move leaves the player's magic count unchanged.
        UseMagic();
    }

    IEnumerator DelayShuffle(float delay)
    {
        yield return new WaitForSeconds(delay);
        // The wand flies from below the foundations to beside the stock in 1.5 s. The sound starts
        // at 0.2 s and the shuffle at 0.8 s.
        GameObject shuffleWand = Instantiate(shuffleWandPrefab, foundationPos + new Vector3(0, -2.5f), Quaternion.identity);
        shuffleWand.transform.Find("ParticleSystem").GetComponent<Renderer>().sortingLayerName = "Particle";
        shuffleWand.transform.DOMove(stockPosition + new Vector3(1.5f, -2.5f), 1.5f).OnComplete(delegate ()
        {
            Destroy(shuffleWand);
        });
        yield return new WaitForSeconds(0.2f);
        if (!GameOptions.options.soundOff && magicStarShuffleAudio != null)
        {
            magicStarShuffleAudio.Play();
        }
        yield return new WaitForSeconds(0.6f);
        ShuffleUnrevealedCards();
        // The shuffled board needs a fresh stuck check, so the counter restarts.
        stockHintCount = 0;
    }

    private void ShowFlipRewardAD()
    {
        // Shows nothing unless a flip video is loaded.
        if (isFlipRewardLoaded && flipRewardAD != null)
        {
            flipRewardAD.ShowAD();
        }
    }
}
