/*
 * Keeps some card themes locked until GameRecord.record.gamesWonTrue reaches a threshold, and
 * draws a clickable mask over each locked thumbnail in the three theme scroll lists. Lock state
 * lives in PlayerPrefs under keys built as type + "_" + id, holding "true" or "false". LockInit
 * seeds those keys, Start reads them to create masks, and UnLockGameWon flips a key to "true" and
 * removes its mask once the win count matches. Clicking a mask opens a progress dialog. An unlock
 * opens a reward dialog whose Use button applies the theme, either through the theme panels or
 * directly through ThemeManager.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;
using DG.Tweening;

/// <summary>
/// Awake stores this instance in the static unlock field, so a later instance would replace it.
/// </summary>
public class UnLockThemes:MonoBehaviour
{
	public GameObject themeMaskPrefab;
	public GameObject getThemePanelPrefab;
	public GameObject unLockProgressPanelPrefab;
	public Transform howToPlayPanel;
	public ScrollRect cardFaceScrollRect;
	public ScrollRect cardBackScrollRect;
	public ScrollRect backgroundScrollRect;
	GameObject unLockProgressPanel;
	/// <summary>
	/// Masks sit at x = START_POS + SPACE * index and y = MOVE_Y in the content's local space; for
	/// index 2 that is 87 + 167 * 2 = 421.
	/// </summary>
	const float START_POS = 87f;
	const float SPACE = 167f;
	const float MOVE_Y = -130.5f;
	public static UnLockThemes unlock;
	/// <summary>
	/// Holds only entries whose mask exists in this scene; UnLockGameWon removes an entry when it
	/// unlocks.
	/// </summary>
	Dictionary<LockInfo,GameObject> lockThemeMaskDic = new Dictionary<LockInfo, GameObject> ();
	/// <summary>
	/// Set in Start; the reward dialog's Use button checks it to choose between the theme panels
	/// and ThemeManager directly.
	/// </summary>
	bool isStarted = false;
	/// <summary>
	/// Each entry gives type ("CF", "CB" or "BG", one per scroll list), id, condition and
	/// threshold; here card face "3" unlocks at 1 won game.
	/// </summary>
	List<LockInfo> lockInfoList = new List<LockInfo> {
		new LockInfo("CF","3","won",1)
	};

	void Awake()
	{
		unlock = this;
	}

	void Start()
	{
		isStarted = true;
		LockThemes ();
	}

	/// <summary>
	/// Keys must be seeded before Start calls LockThemes, since an empty key is not "false" and so
	/// creates no mask. Only empty keys are written, so a saved state is never overwritten; players
	/// judged old by IsOldUser get "true" (unlocked) and new ones get "false".
	/// </summary>
	public void LockInit()
	{	
		string initialValue = string.Empty;
		if (IsOldUser ()) {
			initialValue = "true";
		} else {
			initialValue = "false";
		}
		foreach (LockInfo li in lockInfoList) {
			if(PlayerPrefs.GetString(li.type+"_"+li.id) == string.Empty)
			{
				PlayerPrefs.SetString(li.type+"_"+li.id,initialValue);
			}
		}
	}

	/// <summary>
	/// Any one of these marks the player as old: not the first launch, totalGamesTrue above zero,
	/// or a card face or back id other than "0".
	/// </summary>
	bool IsOldUser()
	{
		return !UserActiveInfo.IsFirstLaunch ()
		|| GameRecord.record.totalGamesTrue > 0
		|| ThemeManager.manager.GetCardFaceId () != "0" 
		|| ThemeManager.manager.GetCardBackId () != "0";
	}

	/// <summary>
	/// Only keys holding exactly "false" get a mask; "true" and empty keys stay unlocked.
	/// </summary>
	void LockThemes()
	{
		foreach (LockInfo li in lockInfoList) {
			if (PlayerPrefs.GetString (li.type + "_" + li.id) == "false") {
				Lock (li);
			}
		}
	}

	/// <summary>
	/// Parents the mask to the matching list's content and places it at that theme's slot. IndexOf
	/// returns -1 for an id not in the list, which puts the mask at 87 - 167 = -80.
	/// </summary>
	void Lock(LockInfo li)
	{
		GameObject themeMask = Instantiate (themeMaskPrefab);
		if (li.type == "CF") {
			themeMask.transform.SetParent (cardFaceScrollRect.content);
			themeMask.transform.localPosition = new Vector3 (START_POS + SPACE * ThemeManager.manager.cardFaceIdList.IndexOf(li.id), MOVE_Y, 0);
		} else if (li.type == "CB") {
			themeMask.transform.SetParent (cardBackScrollRect.content);
			themeMask.transform.localPosition = new Vector3 (START_POS + SPACE * ThemeManager.manager.cardBackIdList.IndexOf(li.id), MOVE_Y, 0);
		} else if (li.type == "BG") {
			themeMask.transform.SetParent (backgroundScrollRect.content);
			themeMask.transform.localPosition = new Vector3 (START_POS + SPACE * ThemeManager.manager.backgroundIdList.IndexOf(li.id), MOVE_Y, 0);
		}
		// SetAsLastSibling draws the mask above the thumbnails already in the content.
		themeMask.transform.SetAsLastSibling ();
		themeMask.transform.localScale = Vector3.one;
		// The closure captures li, so each mask reports its own entry when clicked.
		themeMask.GetComponent<Button> ().onClick.AddListener (delegate {
			NoUnLockTips(li);
		});
		// LockInfo does not override equality, so keys compare by reference; adding the same
		// instance twice throws.
		lockThemeMaskDic.Add (li, themeMask);
	}

	//cond:won
	public bool UnLockGameWon()
	{
		// An entry unlocks only when gamesWonTrue equals its threshold exactly. At 1 win "CF_3"
		// unlocks; at 2 wins nothing does. With masks present it scans them; with none it falls
		// back to the PlayerPrefs keys, still requiring "false". Returns true if any reward dialog
		// was opened.
		GameObject unlockedMask = null;
		bool isUnlockDone = false;
		LockInfo unlockedInfo = null;
		if (lockThemeMaskDic.Count > 0) {
			foreach (var item in lockThemeMaskDic) {
				if (item.Key.conditions == "won" && (int)item.Key.num == GameRecord.record.gamesWonTrue) {
					OpenGetThemePanel (item.Key);
					unlockedMask = item.Value;
					unlockedInfo = item.Key;
					PlayerPrefs.SetString (item.Key.type + "_" + item.Key.id, "true");
					isUnlockDone = true;
				}
			}

		} else {
			foreach (LockInfo li in lockInfoList) {
				if (li.conditions == "won" 
				&& (int)li.num == GameRecord.record.gamesWonTrue 
				&& PlayerPrefs.GetString (li.type + "_" + li.id) == "false") {
					OpenGetThemePanel (li);
					PlayerPrefs.SetString (li.type + "_" + li.id, "true");
					isUnlockDone = true;
				}
			}
		}

		// The mask is removed after the loop because a Dictionary cannot change while it is being
		// enumerated.
		if (unlockedMask != null) {
			lockThemeMaskDic.Remove (unlockedInfo);
			Destroy (unlockedMask);
		}
		return isUnlockDone;
	}

	public void NoUnLockTips(LockInfo li)
	{
		// Only "won" entries open a dialog; any other condition makes the click do nothing.
		if (li.conditions == "won") {
			// Kept in a field so shouldCloseUnLockProgressPanel and the OK button can destroy it
			// later.
			unLockProgressPanel = Instantiate (unLockProgressPanelPrefab, howToPlayPanel);
			Transform unLockProgressDialog = unLockProgressPanel.transform.Find ("UnLockProgressDialog");
			Image unLockImage = unLockProgressDialog.Find ("Card").GetComponent<Image> ();
			RectTransform progressImage = unLockProgressDialog.Find ("ProgressMask/ProgressImage").GetComponent<RectTransform>();
			Text messageText = unLockProgressDialog.Find ("MessageText").GetComponent<Text> ();
			Text progressText = unLockProgressDialog.Find ("ProgressMask/ProgressText").GetComponent<Text> ();
			Button okButton = unLockProgressDialog.Find ("ConfirmButton").GetComponent<Button> ();

			// Tells LevelController a dialog is open. The tweens pop the panel in: scale 0 to 1.2
			// in 0.1 s, then back to 1 in 0.2 s, while the backdrop fades to 0.6 alpha over 0.3 s.
			LevelController.level.SendMessage ("SetIsShowingDialog", true);
			Image dialogBack = unLockProgressPanel.GetComponent<Image>();
			dialogBack.DOFade(0f,0f);
			dialogBack.DOFade (0.6f, 0.3f);
			unLockProgressPanel.transform.DOScale (Vector3.zero, 0f);
			unLockProgressPanel.transform.DOScale (new Vector3 (1.2f, 1.2f, 1.2f), 0.1f).OnComplete (()=>{
				unLockProgressPanel.transform.DOScale(Vector3.one,0.2f);
			});
			LevelController.level.SendMessage ("PlayPopAudio");
			if (li.type == "CF") {
				unLockImage.sprite = ThemeManager.manager.GetCardThumbnails () [ThemeManager.manager.cardFaceIdList.IndexOf (li.id)];
			} else if (li.type == "CB"){
				unLockImage.sprite = ThemeManager.manager.cardbacks [ThemeManager.manager.cardBackIdList.IndexOf (li.id)];
			} else if (li.type == "BG") {
				unLockImage.sprite = ThemeManager.manager.backgrounds [ThemeManager.manager.backgroundIdList.IndexOf (li.id)];
			}
			int num = GameRecord.record.gamesWonTrue;

			// The bar fills in proportion to wins: left inset 4 and size num * 496 / li.num. So 0
			// wins of 1 gives 0, and 1 of 1 gives 496; li.num is a float, so the division keeps
			// fractions.
			progressImage.SetInsetAndSizeFromParentEdge (RectTransform.Edge.Left, 4, num * 496 / li.num);
			progressText.text = num + " / " + li.num;

			AnalyticsHelper.ReportPDEvent ("unlock", "click_lock", li.type+"_"+li.id);

			// The localized text is a format string whose first placeholder receives the
			// threshold.
			messageText.text = string.Format(LanguageManager.Instance.Get("unlock_progress_msg"),li.num);
			okButton.onClick.AddListener (()=>{
				Destroy(unLockProgressPanel);
				unLockProgressPanel = null;
			});
		}
	}

	/// <summary>
	/// Returns true when a progress panel was open and has just been destroyed, and false when none
	/// was open.
	/// </summary>
	public bool shouldCloseUnLockProgressPanel()
	{
		bool res = true;
		if (unLockProgressPanel != null) {
			res = false;
			Destroy (unLockProgressPanel);
			unLockProgressPanel = null;
		}
		return !res;
	}

	/// <summary>
	/// Opens the reward dialog without changing lock state; callers set the PlayerPrefs key. Later
	/// only closes it, Use closes it and applies the theme, and both send OnUnLockDoneClick to
	/// LevelController.
	/// </summary>
	public void OpenGetThemePanel(LockInfo li)
	{
		AnalyticsHelper.ReportPDEvent ("unlock", "get_theme", li.type+"_"+li.id);
		GameObject getThemePanel = Instantiate (getThemePanelPrefab, howToPlayPanel);
		Transform unLockThemesDialog = getThemePanel.transform.Find ("UnLockThemesDialog");
		Image unLockImage = unLockThemesDialog.Find ("Card").GetComponent<Image> ();

		LevelController.level.SendMessage ("SetIsShowingDialog", true);
		Image dialogBack = getThemePanel.GetComponent<Image>();
		dialogBack.DOFade(0f,0f);
		dialogBack.DOFade (0.6f, 0.3f);
		getThemePanel.transform.DOScale (Vector3.zero, 0f);
		getThemePanel.transform.DOScale (new Vector3 (1.2f, 1.2f, 1.2f), 0.1f).OnComplete (()=>{
			getThemePanel.transform.DOScale(Vector3.one,0.2f);
		});
		LevelController.level.SendMessage ("PlayPopAudio");
		if (li.type == "CF") {
			unLockImage.sprite = ThemeManager.manager.GetCardThumbnails () [ThemeManager.manager.cardFaceIdList.IndexOf (li.id)];
		} else if (li.type == "CB"){
			unLockImage.sprite = ThemeManager.manager.cardbacks [ThemeManager.manager.cardBackIdList.IndexOf (li.id)];
		} else if (li.type == "BG") {
			unLockImage.sprite = ThemeManager.manager.backgrounds [ThemeManager.manager.backgroundIdList.IndexOf (li.id)];
		}
		Button laterButton = unLockThemesDialog.Find ("LaterButton").GetComponent<Button> ();
		laterButton.onClick.AddListener (()=>{
			AnalyticsHelper.ReportPDEvent ("unlock", "click_later", li.type+"_"+li.id);
			Destroy(getThemePanel);
			LevelController.level.SendMessage ("OnUnLockDoneClick");
		});
		Button useButton = unLockThemesDialog.Find ("UseButton").GetComponent<Button> ();
		useButton.onClick.AddListener (()=>{
			AnalyticsHelper.ReportPDEvent ("unlock", "click_use", li.type+"_"+li.id);
			Destroy(getThemePanel);
			if (li.type == "CF") {	
				int index = ThemeManager.manager.cardFaceIdList.IndexOf(li.id);
				// After Start the theme panel selects the card; before it, the index goes straight
				// to ThemeManager and LevelController redraws.
				if(isStarted)
				{
					CardThemePanel.cardThemePanel.ChooseCardNoMusic(index);
				}else{
					ThemeManager.manager.SetCardFaceIndex (index);
					LevelController.level.SendMessage ("ChangeCardFace");
				}
			} else if (li.type == "CB") {
				int index = ThemeManager.manager.cardBackIdList.IndexOf(li.id);
				if(isStarted)
				{
					CardBackPanel.cardbackpanel.ChooseCardNoMusic(index);
				}else{
					ThemeManager.manager.SetCardBackIndex (index);
					LevelController.level.SendMessage ("ChangeCardBack");
				}
			} else if (li.type == "BG") {
				int index = ThemeManager.manager.backgroundIdList.IndexOf(li.id);
				if(isStarted)
				{
					BackgroundThemePanel.backgroundthemepanel.ChooseCardNoMusic(index);
				}else{
					ThemeManager.manager.SetBackgroundIndex (index);
					LevelController.level.SendMessage ("ChangeBackground");
				}
			}
			LevelController.level.SendMessage ("OnUnLockDoneClick");
		});
	}

	/// <summary>
	/// Moves every mask to its theme's current index and brings it to the front, so masks follow
	/// their themes if an id list's order changes. Does nothing before Start.
	/// </summary>
	public void MoveLockMask()
	{
		if (isStarted && lockThemeMaskDic.Count > 0) {
			foreach (var item in lockThemeMaskDic) {
				LockInfo li = item.Key;
				GameObject lockMask = item.Value;
				if (li.type == "CF") {
					lockMask.transform.localPosition = new Vector3 (START_POS + SPACE * ThemeManager.manager.cardFaceIdList.IndexOf (li.id), MOVE_Y, 0);
				} else if (li.type == "CB") {
					lockMask.transform.localPosition = new Vector3 (START_POS + SPACE * ThemeManager.manager.cardBackIdList.IndexOf (li.id), MOVE_Y, 0);
				} else if (li.type == "BG") {
					lockMask.transform.localPosition = new Vector3 (START_POS + SPACE * ThemeManager.manager.backgroundIdList.IndexOf (li.id), MOVE_Y, 0);
				}
				lockMask.transform.SetAsLastSibling ();
			}
		}
	}
}

/// <summary>
/// One lock rule. UnLockGameWon casts num to int and compares it with gamesWonTrue.
/// </summary>
public class LockInfo
{
	public string type;
	public string id;
	public string conditions;
	public float num;
	public LockInfo(string _type,string _id,string _con,float _num)
	{
		type = _type;
		id = _id;
		conditions = _con;
		num = _num;
	}
}
