/*
 * Keeps the player's count of magic items in PlayerPrefs and drives the magic store UI around it:
 * a once-a-day sign-in reward, a daily allowance of rewarded videos, and the fly-in animations
 * that show magic arriving. Start publishes the instance, runs Init to load the counts and reset
 * the daily allowance, then assigns four ad callbacks that share the loading flag and two reward
 * flags. A video started from the hint button takes its own path, with its reward going to the
 * level's hint handling instead of adding magic. Day comparisons use the integer built by GetDate.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using IxriTra;

public class Magic : MonoBehaviour {
       /// <summary>
       /// Current magic count, written to the "magic_num" key whenever AddMagic or UseMagic changes
       /// it.
       /// </summary>
       [HideInInspector] public int magicNum;
       public GameObject magicLoadMaskPanel;
       public GameObject loadingPanel;
       [Header("Panel")]
       public GameObject magicStorePanel;
       public GameObject getMagicPanel;
       public GameObject videoAdIconAndTextPanel;
       public GameObject addImage;
       public GameObject getButton;
       public GameObject unavailableButton;
       public GameObject adButton;
       public GameObject unavailableAdButton;
       public GameObject magicImage;
       public GameObject magicImagePos;
       public GameObject signInButtonPos;
       public GameObject loadAdVideoButtonPos;
       public GameObject canvas;
       public GameObject videoButton;
       public GameObject videoLoadingImage;
       public GameObject animMagic;
       public Image magicNumTextImage;
       public Sprite[] magicNumTextSpriteList;
       public RectTransform redPoint;
       public Text canLookAdTimeText;
       public Text magicNumText;
       /// <summary>
       /// Set when a load request is sent and cleared by the loaded and failed callbacks. It is
       /// checked before requesting, so a second load does not start while one is pending.
       /// </summary>
       public bool isVideoAdLoading;
       /// <summary>
       /// Set when an ad finishes loading and cleared when a video is requested.
       /// SwitchBgAndShowFlotingVideoButton acts only while it is set.
       /// </summary>
       public bool shouldShowFloatingVideoButton;
       const int MAGIC_MAX_NUM = 999;
       const float ANIMATION_DURATION = 0.2f;

       /// <summary>
       /// Rewarded videos allowed per day. The allowance resets to this value when the stored day
       /// falls behind today.
       /// </summary>
       const int CAN_LOOK_AD_TIME = 8;
       /// <summary>
       /// Day passed to MagicStoreInit, which SignIn compares the stored sign-in day against, so
       /// MagicStoreInit must run before SignIn.
       /// </summary>
       DateTime today;
       int lastdate;
       int canLookADTime;
       /// <summary>
       /// Set by the rewarded callback and consumed by the closed callback, which then shows the
       /// reward panel or the hint reward.
       /// </summary>
       bool isAdRewarded;
       /// <summary>
       /// True when the current video was started from the hint button. The rewarded callback then
       /// adds no magic, and the closed callback sends the reward to the level's hint methods.
       /// </summary>
       bool isVideoShowingFromHint;

       /// <summary>
       /// Static handle to this instance, assigned in Start.
       /// </summary>
       public static Magic magic;

       /// <summary>
       /// Time gathered since the loading spinner last turned, used by FixedUpdate.
       /// </summary>
       private float loadRotateTime;

       /// <summary>
       /// Stored day, in GetDate form, on which the ad allowance was last reset. When the key is
       /// missing the getter stores 0, so any real day compares as newer on first run.
       /// </summary>
       public int LastDate {
              get {
                     if (!PlayerPrefs.HasKey("last_date")) {
                            lastdate = 0;
                            PlayerPrefs.SetInt("last_date", lastdate);
                     }
                     else {
                            lastdate = PlayerPrefs.GetInt("last_date");
                     }

                     return lastdate;
              }
              set {
                     lastdate = value;
                     PlayerPrefs.SetInt("last_date", lastdate);
              }
       }

       /// <summary>
       /// Remaining rewarded videos for today, backed by the "Can_Look_AD_time" key. A missing key
       /// yields and stores the full daily allowance.
       /// </summary>
       public int CanLookADTime {
              get {
                     if (!PlayerPrefs.HasKey("Can_Look_AD_time")) {
                            canLookADTime = CAN_LOOK_AD_TIME;
                            PlayerPrefs.SetInt("Can_Look_AD_time", canLookADTime);
                     }
                     else {
                            canLookADTime = PlayerPrefs.GetInt("Can_Look_AD_time");
                     }

                     return canLookADTime;
              }
              // Negative values are clamped to 0. At 0 the ad button is swapped for its
              // unavailable version and the spinner is hidden. Every set refreshes the
              // remaining-count label, which reads back through the getter the value just stored.
              set {
                     canLookADTime = value;
                     if (canLookADTime <= 0) {
                            canLookADTime = 0;
                            CloseAdVideoButton();
                            SwitchVideoLoadImage(false);
                     }

                     PlayerPrefs.SetInt("Can_Look_AD_time", canLookADTime);

                     var text = LanguageManager.Instance.Get("magic_left_time");
                     canLookAdTimeText.text = string.Format(text, CanLookADTime);
              }
       }


       /// <summary>
       /// Init runs first so the stored counts are loaded before any callback can read them.
       /// </summary>
       private void Start () {
              magic = this;
              Init();

              // When an ad loads and views remain, the spinner gives way to the ad button and the
              // floating video button. In every case the loading flag is cleared and the level is
              // asked to try its hint light.
              var isLoadedCallback = new ADEventHandler(() => {
                     if (CanLookADTime > 0) {
                            SwitchVideoLoadImage(false);
                            OpenVideoButtonAndHighLight();
                            ShowAdVideoButton();
                     }

                     isVideoAdLoading = false;
                     LevelController.level.SendMessage("TryShowHintLight");
              });
              // On a failed load the ad button is still shown while views remain, so a tap reaches
              // LookAdVideo, which starts a new load.
              var failedCallback = new ADEventHandler(() => {
                     if (CanLookADTime > 0) {
                            SwitchVideoLoadImage(false);
                            ShowAdVideoButton();
                     }

                     isVideoAdLoading = false;
              });
              // After a video closes, the next ad is requested at once. The reward flag is read
              // here rather than in the rewarded callback, so the panel or the hint animation
              // appears only after the video is gone.
              var closedCallback = new ADEventHandler(() => {
                     LevelController.level.SendMessage("HideHingLight");
                     if (CanLookADTime > 0) {
                            SwitchVideoLoadImage(true);
                     }

                     isVideoAdLoading = true;
                     RewardVideoAD.LoadVideoAD(ADControl.MagicRewardADConfig(), this.gameObject);
                     if (isVideoShowingFromHint) {
                            isVideoShowingFromHint = false;
                            if (isAdRewarded) {
                                   isAdRewarded = false;
                                   StartCoroutine(DelayAddHintTimes());
                            }
                     }
                     else {
                            if (isAdRewarded) {
                                   isAdRewarded = false;
                                   OpenGetMagicPanel();
                            }
                     }
              });
              // A store video adds one magic and spends one of today's views at once; for example,
              // 8 views left become 7 and the label updates. A hint video only records the reward
              // for the closed callback.
              var rewardedCallback = new ADEventHandler(() => {
                     isAdRewarded = true;
                     if (isVideoShowingFromHint) {
                            return;
                     }

                     AddMagic(1);
                     CanLookADTime--;

                     AnalyticsHelper.ReportPDEvent("get_magic", "video", string.Empty);
              });

              RewardVideoAD.OnADLoaded = isLoadedCallback;
              RewardVideoAD.OnADFailedToLoad = failedCallback;
              RewardVideoAD.OnADClosed = closedCallback;
              RewardVideoAD.OnADRewarded = rewardedCallback;

              // First automatic ad request, made after a 15-second wait.
              StartCoroutine(LoadAdVideo());

       }


       /// <summary>
       /// With no stored count, the starting amount is two magic per daily record entry, or 2 when
       /// there are none; for example, 3 records give 6.
       /// </summary>
       void Init () {
              if (!PlayerPrefs.HasKey("magic_num")) {
                     if (DailyRecord.instance.records.Count != 0) {
                            magicNum = DailyRecord.instance.records.Count * 2;
                     }
                     else {
                            magicNum = 2;
                     }

                     PlayerPrefs.SetInt("magic_num", magicNum);
              }
              else {
                     magicNum = PlayerPrefs.GetInt("magic_num");
              }

              UpdateMagicNumText();

              var nowDate = DateTime.Now;

              // A stored day older than today resets the allowance to the full daily count.
              if (GetDate(nowDate) > LastDate) {
                     LastDate = GetDate(nowDate);
                     CanLookADTime = CAN_LOOK_AD_TIME;
              }
              else {
                     // Assigning the value to itself runs the setter, which refreshes the label
                     // and handles the zero-views buttons.
                     CanLookADTime = CanLookADTime;
              }
       }


       /// <summary>
       /// Turns the spinner by -45 degrees each time 0.1 seconds have gathered, giving a stepped
       /// rotation rather than a smooth one.
       /// </summary>
       void FixedUpdate () {
              if (videoLoadingImage.activeSelf) {
                     loadRotateTime += Time.deltaTime;
                     if (loadRotateTime >= 0.1f) {
                            loadRotateTime = 0;
                            videoLoadingImage.transform.Rotate(new Vector3(0, 0, -45));
                     }
              }
       }


       /// <summary>
       /// Packs a day into one integer that sorts in calendar order. Year Y, month 3 and day 7 give
       /// Y*10000 + 307, so a later day always compares greater.
       /// </summary>
       public int GetDate (DateTime today) {
              return today.Year * 10000 + today.Month * 100 + today.Day;
       }


       /// <summary>
       /// Skips the request when a load is pending or an ad is already loaded. The spinner is shown
       /// only while views remain.
       /// </summary>
       IEnumerator LoadAdVideo () {
              yield return new WaitForSeconds(15);
              if (!isVideoAdLoading && !RewardVideoAD.IsLoaded()) {
                     isVideoAdLoading = true;
                     RewardVideoAD.LoadVideoAD(ADControl.MagicRewardADConfig(), this.gameObject);
                     if (CanLookADTime > 0) {
                            SwitchVideoLoadImage(true);
                     }
              }
       }

       /// <summary>
       /// Waits half a second after the video closes, then has the level show the hint count and
       /// play the purchase animation.
       /// </summary>
       IEnumerator DelayAddHintTimes () {
              yield return new WaitForSeconds(0.5f);
              LevelController.level.SendMessage("ShowHintTimes", true);
              LevelController.level.SendMessage("PlayBuyHintAnim");
       }

       /// <summary>
       /// The flag is taken from IsLoaded before showing, so when no ad is ready it stays false and
       /// no hint reward follows. The floating button is hidden in either case.
       /// </summary>
       public void LookAtVideoFromHint () {
              isVideoShowingFromHint = RewardVideoAD.IsLoaded();

              if (RewardVideoAD.IsLoaded()) {
                     RewardVideoAD.ShowVideoAD();
              }
              CloseVideoButtonAndHighLight();
       }

       /// <summary>
       /// With views left there are three cases: a loaded ad plays; a pending load shows the
       /// failure notice; otherwise a new load starts with the spinner and the same notice. With no
       /// views left the method returns before hiding the floating button.
       /// </summary>
       public void LookAdVideo () {
              AnalyticsHelper.ReportPDEvent("magic_store", "video", string.Empty);

              if (CanLookADTime <= 0) {
                     return;
              }
              if (RewardVideoAD.IsLoaded()) {
                     RewardVideoAD.ShowVideoAD();
              } else if (isVideoAdLoading) {
                     LevelController.level.SendMessage("ShowTitle", LanguageManager.Instance.Get("magic_videoad_failed_to_load"));
              }
              else {
                     isVideoAdLoading = true;
                     SwitchVideoLoadImage(true);
                     RewardVideoAD.LoadVideoAD(ADControl.MagicRewardADConfig(), this.gameObject);
                     LevelController.level.SendMessage("ShowTitle", LanguageManager.Instance.Get("magic_videoad_failed_to_load"));
              }

              CloseVideoButtonAndHighLight();
       }



       /// <summary>
       /// Spends one magic, saves the count and refreshes the badge. It logs an event when the
       /// lifetime consumed count reaches exactly 5.
       /// </summary>
       public void UseMagic () {
              magicNum--;
              PlayerPrefs.SetInt("magic_num", magicNum);
              UpdateMagicNumText();
              GameRecord.record.magicConsumedCount++;
              GameRecord.SaveRecord();
              if (GameRecord.record.magicConsumedCount == 5) {
                     AppEventsUtil.logEvent(AppEventsUtil.EVENT_MAGICS_5);
              }
       }


       /// <summary>
       /// Adds and caps at MAGIC_MAX_NUM, so 998 + 5 gives 999. It saves the count but does not
       /// refresh the badge; the fly-in animation or UpdateMagicNumText does that.
       /// </summary>
       public void AddMagic (int num) {
              magicNum += num;
              if (magicNum > MAGIC_MAX_NUM) {
                     magicNum = MAGIC_MAX_NUM;
              }

              PlayerPrefs.SetInt("magic_num", magicNum);
       }

       /// <summary>
       /// Takes the current day when the store opens and resets the allowance on a new day. It
       /// enables the sign-in button unless today's reward was taken, sets the ad button from the
       /// remaining views, and requests an ad if none is loading or loaded.
       /// </summary>
       public void MagicStoreInit (DateTime td) {

              this.today = td;
              if (GetDate(this.today) > LastDate) {
                     LastDate = GetDate(this.today);
                     CanLookADTime = CAN_LOOK_AD_TIME;
              }

              if (!PlayerPrefs.HasKey("Sign_In_date") || PlayerPrefs.GetInt("Sign_In_date") < GetDate(this.today)) {
                     getButton.SetActive(true);
                     unavailableButton.SetActive(false);
              }
              else {
                     getButton.SetActive(false);
                     unavailableButton.SetActive(true);
              }
              if (CanLookADTime <= 0) {
                     CloseAdVideoButton();
                     SwitchVideoLoadImage(false);
              }else {
                     if (isVideoAdLoading) {
                            SwitchVideoLoadImage(true);
                     }
                     ShowAdVideoButton();
              }

              LoadMagicVideo();
       }

       /// <summary>
       /// At zero the number is hidden and the add icon is shown. Otherwise the red badge widens
       /// with the digit count: 46 below 10, 56 below 100, and 66 from 100 up.
       /// </summary>
       public void UpdateMagicNumText () {
              if (magicNum != 0) {
                     magicNumText.text = magicNum.ToString();
                     magicNumText.gameObject.SetActive(true);
                     addImage.SetActive(false);
                     if (magicNum < 10) {
                            redPoint.sizeDelta = new Vector2(46, 35);
                     }
                     else if (magicNum < 100) {
                            redPoint.sizeDelta = new Vector2(56, 35);
                     }
                     else {
                            redPoint.sizeDelta = new Vector2(66, 35);
                     }
              }
              else {
                     magicNumText.text = magicNum.ToString();
                     magicNumText.gameObject.SetActive(false);
                     addImage.SetActive(true);
              }
       }

       /// <summary>
       /// Raises the shown number by one, reading it from the label rather than from magicNum, so
       /// each arriving icon ticks the badge up by one. It applies the same width rules as
       /// UpdateMagicNumText. The label must hold an integer for int.Parse to succeed.
       /// </summary>
       public void MagicNumTextAnimation () {
              var magicNum = int.Parse(magicNumText.text) + 1;
              if (magicNum != 0) {
                     magicNumText.text = magicNum.ToString();
                     magicNumText.gameObject.SetActive(true);
                     addImage.SetActive(false);
                     if (magicNum < 10) {
                            redPoint.sizeDelta = new Vector2(46, 35);
                     }
                     else if (magicNum < 100) {
                            redPoint.sizeDelta = new Vector2(56, 35);
                     }
                     else {
                            redPoint.sizeDelta = new Vector2(66, 35);
                     }
              }
              else {
                     magicNumText.text = magicNum.ToString();
                     magicNumText.gameObject.SetActive(false);
                     addImage.SetActive(true);
              }
       }

       /// <summary>
       /// Pays out only when the stored sign-in day is missing or earlier than today. It stores
       /// today, adds one magic, starts one fly-in from the sign-in button and swaps to the
       /// unavailable button.
       /// </summary>
       public void SignIn () {
              AnalyticsHelper.ReportPDEvent("magic_store", "sign_in", string.Empty);
              if (!PlayerPrefs.HasKey("Sign_In_date") || PlayerPrefs.GetInt("Sign_In_date") < GetDate(today)) {
                     PlayerPrefs.SetInt("Sign_In_date", GetDate(today));
                     AddMagic(1);
                     StartCoroutine(ShowMagicAddAnimation(signInButtonPos, 1, 0));
                     var message = LanguageManager.Instance.Get("magic_reward_received_successfully");
                     LevelController.level.SendMessage("ShowTitle", message);

                     AnalyticsHelper.ReportPDEvent("get_magic", "sign_in", string.Empty);

                     getButton.SetActive(false);
                     unavailableButton.SetActive(true);
              }
       }

       /// <summary>
       /// Spawns num icons 0.2 seconds apart. Each fades in, flies to the badge over one second, is
       /// destroyed and raises the shown number by one, and after 0.8 seconds a sound plays and the
       /// badge pulses. 0.8 seconds after the last spawn, UpdateMagicNumText writes the stored
       /// count.
       /// </summary>
       IEnumerator ShowMagicAddAnimation (GameObject start, int num, float delayTime) {
              yield return new WaitForSeconds(delayTime);

              for (var i = 0; i < num; i++) {
                     var magic = Instantiate(magicImage, canvas.transform);
                     magic.GetComponent<CanvasGroup>().alpha = 0;
                     var targetPos = magicImagePos.transform.localPosition;
                     magic.transform.localPosition = start.transform.localPosition;
                     magic.GetComponent<CanvasGroup>().DOFade(1, 0.1f);
                     magic.GetComponent<CanvasGroup>().DOFade(0, 0.5f).SetDelay(0.5f);
                     magic.transform.DOLocalMoveX(targetPos.x, 1f).SetEase(Ease.InSine);
                     magic.transform.DOLocalMoveY(targetPos.y, 1f).SetEase(Ease.InCirc).OnComplete(() => {
                            Destroy(magic);

                            MagicNumTextAnimation();
                     });
                     var seq = DOTween.Sequence();
                     seq.AppendInterval(0.8f);
                     seq.AppendCallback(() => {
                            LevelController.level.SendMessage("PlaySelectAudio");
                            redPoint.DOScale(new Vector3(1.6f, 1.6f, 1.6f), 0.1f).OnComplete(() => {
                                   redPoint.DOScale(new Vector3(1f, 1f, 1f), 0.1f);
                            });
                     });
                     yield return new WaitForSeconds(ANIMATION_DURATION);
              }
              yield return new WaitForSeconds(0.8f);
              UpdateMagicNumText();
       }


       /// <summary>
       /// Shows either the spinner or the ad icon and text, never both.
       /// </summary>
       public void SwitchVideoLoadImage (bool isLoad) {
              videoLoadingImage.SetActive(isLoad);
              videoAdIconAndTextPanel.SetActive(!isLoad);
       }

       public void OnGetMagicDailyChallenge () {
              AnalyticsHelper.ReportPDEvent("magic_store", "challenge", string.Empty);

              LevelController.level.SendMessage("HideMagicStorePanel");
              LevelController.level.SendMessage("OpenDailyChallenge");
       }

       void HideLoad () {
              loadingPanel.SetActive(false);
              magicLoadMaskPanel.SetActive(false);
       }

       void ShowLoad () {
              loadingPanel.SetActive(true);
              magicLoadMaskPanel.SetActive(true);
       }



       /// <summary>
       /// Marks the floating video button as wanted and applies it right away.
       /// </summary>
       void OpenVideoButtonAndHighLight () {
              shouldShowFloatingVideoButton = true;
              SwitchBgAndShowFlotingVideoButton();
       }

       /// <summary>
       /// Clears the wanted flag and hides both the floating button and the fish gift.
       /// </summary>
       public void CloseVideoButtonAndHighLight () {
              shouldShowFloatingVideoButton = false;
              if (videoButton.activeSelf) {
                     videoButton.SetActive(false);
              }
              BackgroundEffects.bgEffects.HideFishGift();
       }

       /// <summary>
       /// While the button is wanted, the fish gift replaces it when GetCurrentGiftStrategy is
       /// true. Otherwise the button is shown, and the level is notified only when it changes from
       /// hidden to shown.
       /// </summary>
       public void SwitchBgAndShowFlotingVideoButton() {
              if (shouldShowFloatingVideoButton) {
                     if (GetCurrentGiftStrategy()) {
                            if (videoButton.activeSelf) {
                                   videoButton.SetActive(false);
                            }
                            BackgroundEffects.bgEffects.ShowFishGift();
                     }
                     else {
                            if (!videoButton.activeSelf) {
                                   videoButton.SetActive(true);

                                   LevelController.level.SendMessage("ShowFloatingVideoButton");

                            }
                     }
              }
       }

       public void ShowAdVideoButton () {
              adButton.SetActive(true);
              unavailableAdButton.SetActive(false);

              
       }

       public void CloseAdVideoButton () {
              adButton.SetActive(false);
              unavailableAdButton.SetActive(true);
       }

       /// <summary>
       /// Same guard as LoadAdVideo but without the wait. The spinner is shown only while views
       /// remain.
       /// </summary>
       public void LoadMagicVideo () {
              if (!isVideoAdLoading && !RewardVideoAD.IsLoaded()) {
                     isVideoAdLoading = true;
                     SwitchVideoLoadImage(CanLookADTime > 0);
                     RewardVideoAD.LoadVideoAD(ADControl.MagicRewardADConfig(), this.gameObject);
              }
       }

       /// <summary>
       /// Opens the reward dialog after a store video, hiding the store if it is open. The sprite
       /// index is the remaining views plus one; for example, 7 left selects sprite 8. The panel
       /// fades its backdrop to 0.6 and pops from near zero scale to 1.1 before settling at 1.
       /// </summary>
       public void OpenGetMagicPanel () {

              if (magicStorePanel.activeSelf) {
                     LevelController.level.SendMessage("HideMagicStorePanel");
              }
              UpdateMagicNumTextImage(CanLookADTime + 1);
              LevelController.level.SendMessage("SetIsShowingDialog", true);
              getMagicPanel.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
              getMagicPanel.GetComponent<Image>().DOFade(0f, 0f);
              getMagicPanel.SetActive(true);
              getMagicPanel.GetComponent<Image>().DOFade(0.6f, ANIMATION_DURATION);
              getMagicPanel.transform.DOScale(new Vector3(1.1f, 1.1f, 1.1f), 0.1f).OnComplete(() => {
                     getMagicPanel.transform.DOScale(new Vector3(1f, 1f, 1f), ANIMATION_DURATION);
              });
       }

       /// <summary>
       /// Hides the dialog and flies an effect toward the badge, whose position is converted from
       /// screen to world space. On landing the badge ticks up and is then set to the stored count.
       /// </summary>
       public void CloseGetMagicPanel () {
              LevelController.level.SendMessage("SetIsShowingDialog", false);
              var magic = Instantiate(animMagic);
              var particle = magic.transform.Find("Particle AbsorptionStar System").GetComponent<ParticleSystem>();
              var pos = Camera.main.ScreenToWorldPoint(magicImagePos.transform.position);
              magic.transform.DOScale(Vector3.one, 1f);
              magic.GetComponent<SpriteRenderer>().DOFade(0f, 0.5f).SetDelay(0.5f);
              magic.transform.DOLocalMoveX(pos.x, 1f).SetEase(Ease.InSine);
              magic.transform.DOLocalMoveY(pos.y, 1f).SetEase(Ease.InCirc).OnComplete(() => {
                     Destroy(magic);

                     MagicNumTextAnimation();
                     UpdateMagicNumText();
              });

              particle.GetComponent<ParticleSystem>().Play();
              var seq = DOTween.Sequence();
              seq.AppendInterval(0.8f);
              seq.AppendCallback(() => {
                     LevelController.level.SendMessage("PlaySelectAudio");
                     redPoint.DOScale(new Vector3(1.6f, 1.6f, 1.6f), 0.1f).OnComplete(() => {
                            redPoint.DOScale(new Vector3(1f, 1f, 1f), 0.1f);
                     });
              });

              getMagicPanel.SetActive(false);
       }

       /// <summary>
       /// Pulses the badge to 1.6 times its size and back over 0.2 seconds.
       /// </summary>
       public void redPointAnim () {
              redPoint.DOScale(new Vector3(1.6f, 1.6f, 1.6f), 0.1f).OnComplete(() => {
                     redPoint.DOScale(new Vector3(1f, 1f, 1f), 0.1f);
              });
       }

       /// <summary>
       /// An index outside the sprite array leaves the current sprite unchanged.
       /// </summary>
       private void UpdateMagicNumTextImage (int num) {
              if (num > magicNumTextSpriteList.Length - 1 || num < 0) {
                     return;
              }
              magicNumTextImage.sprite = magicNumTextSpriteList[num];
       }

      /// <summary>
      /// True only when background "4" is active and the fish reward is on.
      /// </summary>
      public bool GetCurrentGiftStrategy() {
            bool fishGiftCheck = false;
            if (ThemeManager.manager.GetBackgroundId() == "4" && UserActiveInfo.IsFishRewardOn()) {
                  fishGiftCheck = true;
            }
            return fishGiftCheck;
          
      }

}
