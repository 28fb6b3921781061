/*
 * The statistics screen, loaded additively as the "Statistics" scene from the options dialog. Start
 * slides the panel up and fills the texts from GameRecord: games won and played, best score, best
 * time, best Vegas time and the top scores with their dates. A time of zero or less is no record
 * yet and shows as dashes, as do the top-score rows without a score. The close button, or Escape,
 * unloads the scene and tells the level controller through StatisticsPanelClosed.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class Statistics : MonoBehaviour
{
	public GameObject animationRoot;

	[Header("Figures")]
	public Text gamesWonText;
	public Text gamesPlayedText;
	public Text bestScoreText;
	public Text bestTimeText;
	public Text vegasBestTimeText;

	/// <summary>
	/// One text per row, best first; the record keeps at most ten scores.
	/// </summary>
	[Header("Top Scores")]
	public Text[] topScoreTexts;
	/// <summary>
	/// The date of each row's score, paired by index with topScoreTexts; may be shorter or empty.
	/// </summary>
	public Text[] topScoreDateTexts;

	private const float ANIMATION_DURATION = 0.2f;
	private const string NO_RECORD = "--";

	private bool closing;

	void Start ()
	{
		animationRoot.transform.localPosition = new Vector3(0f, -1920.0001f);
		animationRoot.transform.DOLocalMoveY(0, ANIMATION_DURATION * 2);

		ShowRecord(GameRecord.record);
	}

	void Update ()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			OnCloseClick();
		}
	}

	private void ShowRecord (GameRecord record)
	{
		gamesWonText.text = record.gamesWon.ToString();
		gamesPlayedText.text = record.totalGames.ToString();
		bestScoreText.text = record.bestScore.ToString();
		bestTimeText.text = FormatTime(record.bestTime);
		vegasBestTimeText.text = FormatTime(record.vegasBestTime);

		int count = record.scoreRecordList != null ? record.scoreRecordList.Count : 0;
		for (int i = 0; i < topScoreTexts.Length; i++)
		{
			ScoreRecord score = i < count ? record.scoreRecordList[i] : null;
			topScoreTexts[i].text = score != null ? score.score.ToString() : NO_RECORD;
			if (topScoreDateTexts != null && i < topScoreDateTexts.Length)
			{
				topScoreDateTexts[i].text = score != null ? score.time.ToString("yyyy-MM-dd") : string.Empty;
			}
		}
	}

	/// <summary>
	/// Minutes and two-digit seconds, so 125 s becomes "2:05", as on the win screen.
	/// </summary>
	private static string FormatTime (int seconds)
	{
		if (seconds <= 0)
		{
			return NO_RECORD;
		}
		return String.Format("{0}:{1:D2}", seconds / 60, seconds % 60);
	}

	public void OnCloseClick ()
	{
		// The scene goes away on a later frame; a second close before then would unload it twice.
		if (closing)
		{
			return;
		}
		closing = true;
		Scene scene = SceneManager.GetSceneByName("Statistics");
		SceneManager.UnloadSceneAsync(scene);
		LevelController.level.SendMessage("StatisticsPanelClosed");
		AnalyticsHelper.ReportPDEvent("ui_statistics", "close", string.Empty);
	}
}
