/*
 * Shows a two-month daily challenge calendar and starts the chosen day's deal. Start finds today
 * from a just-won challenge, a cached day or a server timestamp. LoadDaysOfMonth then builds one
 * date button per day, and each button calls SelectionChanged, which moves selectedDate and
 * refreshes the solved panel. Play fetches that date's deck, unloads the daily scene and hands a
 * ChallengeInfo to the level controller.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class Daily : MonoBehaviour
{
    public GameObject animationRoot;
    public GameObject datePrefab;
    public GameObject calendarObject;
    public Button prevButton;
    public Button nextButton;
    public Button playButton;
    public Text playButtonText;
    public Text monthText;
    public Text totalCrownText;
    public Text solveText;
    public Text magicText;
    public GameObject solvedCrown;
    public GameObject solvedMagic;

    [Header("Dialogs")]
    public GameObject maskPanel;
    public GameObject loadingPanel;
    public GameObject netErrorDlg;

    /// <summary>
    /// MinValue means nothing is selected, and OnPlayClick does nothing until one of Start's
    /// branches sets a date.
    /// </summary>
    private DateTime selectedDate = DateTime.MinValue;

    /// <summary>
    /// Holds the shown month's buttons in day order, so day d sits at index d - 1, which
    /// SelectionChanged relies on.
    /// </summary>
    private List<GameObject> dateButtons;

    /// <summary>
    /// A full date whose month is on show; OnNextMonthClick compares its day against today too.
    /// </summary>
    private DateTime currentMonth;

    /// <summary>
    /// Current day from server time or the cached value; it limits which days can be picked and
    /// which months can be shown.
    /// </summary>
    private DateTime today;

    const float ANIMATION_DURATION = 0.2f;

    private void Awake()
    {
        dateButtons = new List<GameObject>(31);
    }

    void Start()
    {
        // The panel starts off-screen below and slides up to 0 over twice ANIMATION_DURATION.
        animationRoot.transform.localPosition = new Vector3(0f, -1920.0001f);
        animationRoot.transform.DOLocalMoveY(0, ANIMATION_DURATION * 2);

        // Returning from a won challenge reopens on its date; winningChallenge is cleared only
        // after LoadDaysOfMonth, so UpdateCurrentSolveState still sees it and plays the solved
        // animation once.
        if (DailyChallengeInfo.instance.HasWinningChallenge())
        {
            SetToday(DailyChallengeInfo.instance.today);
            selectedDate = DailyChallengeInfo.instance.winningChallenge.dateTime;
            LoadDaysOfMonth(DailyChallengeInfo.instance.winningChallenge.dateTime);
            DailyChallengeInfo.instance.winningChallenge = null;
        }
        else if (DailyChallengeInfo.instance.HasToday())
        {
            SetToday(DailyChallengeInfo.instance.today);
            selectedDate = today;
            LoadDaysOfMonth(today);
        }
        else
        {
            // With no cached day, the loading panel covers the screen until the timestamp reply,
            // and Update ignores Escape meanwhile.
            ShowLoading();

            StartCoroutine(HTTPClient.Timestamp((TimeModel model) =>
            {
                HideLoading();

                // A missing reply, nonzero code, missing data or non-positive timestamp counts as
                // failure; the calendar then stays empty and selectedDate stays MinValue.
                if (model == null || model.code != 0 || model.data == null || model.data.ts <= 0)
                {
                    ShowNetErrorDialog();
                    AnalyticsHelper.TrackUserBehavior("daily", "load_ts_error");
                }
                else
                {
                    AnalyticsHelper.TrackUserBehavior("daily", "load_ts_success");
                    SetToday(CalendarHelper.GetLocalDateTime(model.data.ts));
                    selectedDate = today;
                    LoadDaysOfMonth(today);
                    DailyChallengeInfo.instance.today = today;
                }
            }));
        }

        totalCrownText.text = "Total win: " + DailyRecord.instance.records.Count;
        magicText.text = LanguageManager.Instance.Get("magic") + " x2";
    }

    void Update()
    {
        // Escape is ignored while loading, first closes an open error dialog, and only otherwise
        // leaves the screen.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (loadingPanel.activeSelf)
            {
                return;
            }
            else if (netErrorDlg.activeSelf)
            {
                OnDlgCloseClick();
                return;
            }

            OnCloseClick();
        }
    }

    void ShowNetErrorDialog()
    {
        // Pops the dialog in from near-zero scale, overshooting to 1.1 in half the duration, then
        // settling at 1 over the full duration.
        netErrorDlg.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
        netErrorDlg.SetActive(true);
        maskPanel.SetActive(true);
        netErrorDlg.transform.DOScale(new Vector3(1.1f, 1.1f, 1.1f), ANIMATION_DURATION / 2).OnComplete(() =>
        {
            netErrorDlg.transform.DOScale(new Vector3(1f, 1f, 1f), ANIMATION_DURATION);
        });        
    }

    public void OnDlgCloseClick()
    {
        netErrorDlg.SetActive(false);
        maskPanel.SetActive(false);
    }

    public void OnCloseClick()
    {
        Scene scene = SceneManager.GetSceneByName("daily");
        SceneManager.UnloadSceneAsync(scene);
        LevelController.level.SendMessage("DailyChallengeClosed");

        AnalyticsHelper.TrackUserBehavior("daily", "close");
    }

    public void OnPlayClick()
    {
        if (selectedDate == DateTime.MinValue)
            return;

        // The request names the date as yyyy-MMM-dd, with an abbreviated English month name whatever the
        // device's language, unlike the yyyy-MM-dd keys of DailyRecord.
        string dateString = selectedDate.ToString("yyyy-MMM-dd", CultureInfo.InvariantCulture);
        ChallengeInfo info = new ChallengeInfo();
        info.dateTime = selectedDate;

        ShowLoading();

        StartCoroutine(HTTPClient.Challenge(dateString, (ChallengeModel model) =>
        {
            HideLoading();

            // A reply without a deck counts as failure and leaves this screen open with the error
            // dialog.
            if (model == null || model.code != 0 || model.data == null || model.data.deck == null)
            {
                ShowNetErrorDialog();
                AnalyticsHelper.TrackUserBehavior("daily", "load_deck_error");
            }
            else
            {
                AnalyticsHelper.TrackUserBehavior("daily", "load_deck_success");
                Scene scene = SceneManager.GetSceneByName("daily");
                SceneManager.UnloadSceneAsync(scene);
                info.deck = model.data.deck;
                info.id = model.data.id;
                LevelController.level.SendMessage("PlayDailyChallenge", info);
            }

        }));

        // This and the audio run as soon as the request starts, not after its reply.
        AnalyticsHelper.TrackUserBehavior("daily", "play");

        LevelController.level.SendMessage("PlayDingAudio");
    }

    public void OnPrevMonthClick()
    {
        // Going back is allowed only from today's month; AddMonths clamps the day, so day 31
        // becomes 30 in a 30-day month.
        if (currentMonth.Month == today.Month)
        {
            currentMonth = currentMonth.AddMonths(-1);
            ReloadDaysOfMonth(currentMonth);

            AnalyticsHelper.TrackUserBehavior("daily", "prev_month");
        }
    }

    public void OnNextMonthClick()
    {
        // Forward always jumps straight to today, so only today's month and the one before it can
        // be shown.
        if (currentMonth < today)
        {
            currentMonth = today;
            ReloadDaysOfMonth(currentMonth);

            AnalyticsHelper.TrackUserBehavior("daily", "next_month");
        }
    }

    void SelectionChanged(int day)
    {
        // Clears the old highlight only when the old date lies in the shown month, using index day
        // - 1.
        if (selectedDate.Year == currentMonth.Year && selectedDate.Month == currentMonth.Month)
        {
            Int32 originDay = selectedDate.Day;
            if (originDay - 1 < dateButtons.Count)
            {
                dateButtons[originDay - 1].SendMessage("SetSelected", false);
            }
        }

        this.selectedDate = new DateTime(currentMonth.Year, currentMonth.Month, day);

        UpdateCurrentSolveState();

        AnalyticsHelper.TrackUserBehavior("daily", "change_sel_date");

        LevelController.level.SendMessage("PlayDateSelAudio");
    }

    void SetToday(DateTime dateTime)
    {
        today = dateTime;
    }

    void ShowLoading()
    {
        maskPanel.SetActive(true);
        loadingPanel.SetActive(true);
    }

    void HideLoading()
    {
        maskPanel.SetActive(false);
        loadingPanel.SetActive(false);
    }

    void ShowSolvedAnimation()
    {
        Vector3 localMagicPos = solvedMagic.transform.localPosition;
        Vector3 localMagicScale = solvedMagic.transform.localScale;

        // Starts the magic icon offset by (150, 400) and ten times larger, then tweens both back
        // to the values read above over 1.2 seconds.
        solvedMagic.transform.localPosition = localMagicPos + new Vector3(50 * 3, 50 * 8);
        solvedMagic.transform.localScale = localMagicScale * 10f;

        solvedMagic.transform.DOLocalMove(localMagicPos, 1.2f).SetEase(Ease.InCirc);
        solvedMagic.transform.DOScale(localMagicScale, 1.2f).SetEase(Ease.InBack);

        LevelController.level.SendMessage("PlayCrownEarnedAudio");
    }

    void UpdateCurrentSolveState()
    {
        bool solved = DailyRecord.instance.IsDateSolved(selectedDate);
        solvedCrown.SetActive(solved);
        solvedMagic.SetActive(solved);

        solveText.text = solved ? LanguageManager.Instance.Get("daily_challenge_solved") : LanguageManager.Instance.Get("daily_challenge_unsolved");
        playButtonText.text = solved ? LanguageManager.Instance.Get("daily_challenge_replay") : LanguageManager.Instance.Get("daily_challenge_play");

        // True only during the first load after a win, because Start clears winningChallenge right
        // after it.
        if (DailyChallengeInfo.instance.HasWinningChallenge())
        {
            ShowSolvedAnimation();
        }
    }

    void UpdateMonthUI()
    {
        // Exactly one arrow is active: previous while today's month is shown, next while the
        // earlier month is shown.
        prevButton.interactable = (today.Month == currentMonth.Month);
        nextButton.interactable = !prevButton.interactable;
        monthText.text = currentMonth.ToString("MMMM");
    }

    /// <summary>
    /// Column 3 is centred at x 0 and columns sit 133 apart, from -399 to 399; row 0 is at y 290
    /// and each row drops 98.
    /// </summary>
    Vector3 GetDatePosition(int row, int col)
    {
        return new Vector3((col - 3) * 133, 290 - row * 98);
    }

    void LoadDaysOfMonth(DateTime month)
    {
        currentMonth = month;

        // Day d fills cell d + dayOfWeek - 1 of a seven-column grid; with dayOfWeek 3, day 1 lands
        // in row 0 column 3 and day 5 wraps to row 1 column 0.
        int dayOfWeek = (int)CalendarHelper.GetFirstDayOfWeek(month.Year, month.Month);
        int days = CalendarHelper.GetDaysInMonth(month.Year, month.Month);

        for (int day = 1; day <= days; day++)
        {
            int row = (day + dayOfWeek - 1) / 7;
            int col = (day + dayOfWeek - 1) % 7;

            GameObject date = GameObject.Instantiate(this.datePrefab, this.calendarObject.transform);
            date.SendMessage("SetDateSelectionCallback", new DateSelectionCallback(this.SelectionChanged));

            date.transform.localPosition = GetDatePosition(row, col);
            date.SendMessage("SetDay", day);
            date.SendMessage("SetSolved", DailyRecord.instance.IsDateSolved(month.Year, month.Month, day));

            // In today's month only days up to today are playable; every day of the earlier month
            // is.
            if (month.Month != today.Month || day <= today.Day)
            {
                date.SendMessage("SetValid", true);
            }

            if (month.Month == selectedDate.Month && day == selectedDate.Day)
            {
                date.SendMessage("SetSelected", true);
            }

            // date is declared inside the loop, so each listener captures its own button.
            date.GetComponent<Button>().onClick.AddListener(() =>
            {
                date.GetComponent<DateButton>().OnClick();
            });

            date.SendMessage("UpdateButton");

            dateButtons.Add(date);
        }

        UpdateMonthUI();

        UpdateCurrentSolveState();
    }

    void ReloadDaysOfMonth(DateTime month)
    {
        // Old buttons are destroyed and the list cleared before rebuilding, so indices again match
        // day - 1.
        foreach (var button in dateButtons)
        {
            Destroy(button);
        }

        dateButtons.Clear();

        LoadDaysOfMonth(month);
    }
}
