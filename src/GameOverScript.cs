/*
 * Shows the win screen and records the result. SetResult folds a GameResult into the shared
 * GameRecord, saves it and fills either the betting-mode or the normal scoreboard. ShowPanel
 * resets the result panel to its hidden start pose and asks winBoardPanel to show. WinBoardDidHide
 * then starts the result panel's bounce, then the crown and lights, then the letters one by one,
 * and finally sends GameOverDidShow to level. Other objects are reached through SendMessage, which
 * calls methods by name. Awake must fill charOffsets before any animation runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class GameOverScript : MonoBehaviour
{
	public GameObject level;
	public GameObject winBoardPanel;
	public GameObject resultPanel;
	[Header("Vegas Score")]
	public GameObject vegasScoreBoard;
	public Text vegasScoreValue;
	public Text vegasTimeValue;
	public Text vegasMovesValue;
	public Text vegasBestTimeValue;
	public Text vegasGamesWonValue;
	[Header("Normal Score")]
	public GameObject normalScoreBoard;
	public Text pointsValue;
	public Text timeBonusValue;
	public Text totalScoreValue;
	public Text highScoreValue;
	public Text gamesWonValue;
	public Image crown;
	public Image[] chars;
	public Image light1;
	public Image light2;
	public Button newDealButton;
	public Text newDealText;

	/// <summary>
	/// Holds one offset per letter, paired by index with chars. chars may hold at most nine images,
	/// or the lookup throws.
	/// </summary>
	private Vector3[] charOffsets;

	private void Awake ()
	{
		charOffsets = new [] {
			new Vector3(-2f, -1f),
			new Vector3(-1.8f, -0.8f),
			new Vector3(-1f, -0.5f),
			new Vector3(0.5f, -0.5f),
			new Vector3(1f, -0.5f),
			new Vector3(1.5f, -0.5f),
			new Vector3(2f, -1f),
			new Vector3(2f, -1f),
			new Vector3(2f, -1f)
		};
	}

	public void SetNewDealButtonText (string text)
	{
		newDealText.text = text;
	}

	private void ShowPanel ()
	{
		InitResultPanel();
		ShowWinBoard();
	}

	private void HidePanel ()
	{
		light1.transform.DOKill();
		light2.transform.DOKill();
		gameObject.SetActive(false);
	}

	private void ShowWinBoard ()
	{
		winBoardPanel.SetActive(true);
		winBoardPanel.SendMessage("Show");
	}

	private void WinBoardDidHide ()
	{
		ShowResultPanel();
	}

	private void InitResultPanel ()
	{
		resultPanel.transform.localScale = Vector3.zero;

		light1.GetComponent<CanvasRenderer>().SetAlpha(0f);
		light2.GetComponent<CanvasRenderer>().SetAlpha(0f);

		for (int i = 0; i < chars.Length; i++)
		{
			Image image = chars[i];
			
			// A zero-duration fade hides the letter at once.
			image.DOFade(0f, 0f);
			image.transform.localScale = new Vector3(2f, 2f);
			// The offset is added here and subtracted again by the entry animation in
			// ShowResultPanel, so the two must run in pairs to return each letter to its layout
			// position.
			image.transform.localPosition += charOffsets[i];
		}
		crown.GetComponent<CanvasRenderer>().SetAlpha(0f);
		crown.transform.DOScale(new Vector3(1.5f, 1.5f), 0f);
		// The crown is lowered 0.5 units so that the later +0.5 move lands it back where it
		// started.
		crown.transform.DOMoveY(crown.transform.position.y - 0.5f, 0f);

		newDealButton.transform.localPosition = new Vector3(0f, newDealButton.transform.localPosition.y);
	}

	private void ShowResultPanel ()
	{
		resultPanel.SetActive(true);
		// Scaling past full size to 1.1 and then back to 1 gives a bounce. The crown, lights and
		// letters start only after the panel has settled.
		resultPanel.transform.DOScale(new Vector3(1.1f, 1.1f), 0.15f).OnComplete(() => {
			resultPanel.transform.DOScale(new Vector3(1f, 1f), 0.2f).OnComplete(() => {

				// Crown appear
				crown.CrossFadeAlpha(1f, 0.01f, true);
				crown.transform.DOMoveY(crown.transform.position.y + 0.5f, 0.3f);
				crown.transform.DOScale(new Vector3(0.95f, 0.95f), 0.25f).OnComplete(() => {
					// Final crown scale
					crown.transform.DOScale(new Vector3(1f, 1f), 0.15f);

					// char appearance animation
					float animationDuration = 0.08f;
					Sequence s = DOTween.Sequence();
					for (int i = 0; i < chars.Length; i++)
					{
						Image image = chars[i];
					    // Append starts each letter after the previous one ends, and Join runs its
					    // scale and move alongside. With nine letters at 0.08 s each, the reveal
					    // takes about 0.72 s, and level is notified 1.5 s after that.
					    s.Append(image.DOFade(1f, 0.01f));
					    s.Join(image.transform.DOScale(new Vector3(1f, 1f), animationDuration));
					    // The target is taken when the sequence is built, from the shifted
					    // position set by InitResultPanel.
					    s.Join(image.transform.DOLocalMove(image.transform.localPosition - charOffsets[i], animationDuration));
					}
					s.AppendInterval(1.5f);
					s.AppendCallback(() => {
						level.SendMessage("GameOverDidShow");	
					});
					s.Play();
				});

				light1.CrossFadeAlpha(0.8f, 0.5f, true);
				light2.CrossFadeAlpha(0.8f, 0.5f, true);
				RevolveLights();
			});
		});
	}

	private void HideResultPanel ()
	{
		resultPanel.SendMessage("HideAD");
	}

	private void ResultADDidShow ()
	{
		newDealButton.transform.localPosition = new Vector3(-154f, newDealButton.transform.localPosition.y);
	}

	private void RevolveLights ()
	{
		// 360000 degrees over 30000 s is 12 degrees per second. FastBeyond360 keeps the full turn
		// count instead of taking the shortest path, and light2 spins the opposite way.
		light1.transform.DOLocalRotate(new Vector3(0f, 0f, 360000f), 30000f, RotateMode.FastBeyond360);
		light2.transform.DOLocalRotate(new Vector3(0f, 0f, -360000f), 30000f, RotateMode.FastBeyond360);
	}

	private IEnumerator WaveCharsAsync ()
	{
		yield return new WaitForSeconds(3f);
		WaveChars();
	}

	private void WaveChars ()
	{
		float animationDuration = 0.08f;
		Sequence s = DOTween.Sequence();
		for (int i = 0; i < chars.Length; i++)
		{
			Image image = chars[i];
		    s.Append(image.DOFade(1f, 0.01f));
		    s.Join(image.transform.DOScale(new Vector3(1f, 1f), animationDuration));
		    s.Join(image.transform.DOMove(image.transform.position - charOffsets[i], animationDuration));
		}
		s.Play();
	}
	
	private void SetResult (GameResult result)
	{
		// The time is truncated to whole seconds.
		int time = (int)result.time;
		GameRecord record = GameRecord.record;

		int finalScore = result.score + result.timeBonus;
		record.bestScore = Mathf.Max(record.bestScore, finalScore);

		// A best time of zero or less counts as no record yet. For example, bestTime 0 with time
		// 95 stores 95, and a later time of 80 lowers it to 80.
		if (record.bestTime > 0)
		{
			record.bestTime = Mathf.Min(record.bestTime, time);
		}
		else
		{
			record.bestTime = time;
		}

		if (result.vegasMode)
		{
			if (record.vegasBestTime > 0)
			{
				record.vegasBestTime = Mathf.Min(record.vegasBestTime, time);
			}
			else
			{
				record.vegasBestTime = time;
			}
		}
		
		record.gamesWon += 1;
		record.totalGames += 1;
		record.gamesWonTrue += 1;
		record.totalGamesTrue += 1;
		// This fires on every tenth game, such as games 10 and 20.
		if (record.totalGamesTrue % 10 == 0)
		{
			AppEventsUtil.logDealEvent(record.totalGamesTrue.ToString());
		}
		if (record.totalGamesTrue == 5)
		{
			AppEventsUtil.logEvent(AppEventsUtil.EVENT_NEW_GAME_5);
		}

		if (record.scoreRecordList == null)
		{
			record.scoreRecordList = new List<ScoreRecord>();
		}
		record.scoreRecordList.Add(new ScoreRecord(finalScore, DateTime.Now));
		// OrderByDescending is stable, so a new score equal to an older one sorts after it. Since
		// the list grows by one per call, removing index 10 drops only the single lowest entry and
		// keeps at most ten.
		record.scoreRecordList = record.scoreRecordList.OrderByDescending(o => o.score).ToList();
		if (record.scoreRecordList.Count > 10)
		{
			record.scoreRecordList.RemoveAt(10);
		}
		// The record is saved before the first_win event and before the boards are filled.
		GameRecord.SaveRecord();
		
		if (record.gamesWonTrue == 1)
		{
			AppEventsUtil.logEvent(AppEventsUtil.EVENT_FIRST_WIN);
		}

		if (result.vegasMode)
		{
			vegasScoreBoard.SetActive(true);
			normalScoreBoard.SetActive(false);
			// The betting board shows the score without the time bonus. The normal board shows
			// points, bonus and their sum.
			vegasScoreValue.text = result.score.ToString();
			// Time is shown as minutes and two-digit seconds, so 125 s becomes "2:05".
			vegasTimeValue.text = String.Format("{0}:{1:D2}", (time/60), time%60);
			vegasMovesValue.text = result.moves.ToString();
			vegasBestTimeValue.text = String.Format("{0}:{1:D2}", (record.vegasBestTime/60), record.vegasBestTime%60);
			vegasGamesWonValue.text = record.gamesWon.ToString();
		}
		else
		{
			vegasScoreBoard.SetActive(false);
			normalScoreBoard.SetActive(true);
			pointsValue.text = result.score.ToString();
			timeBonusValue.text = result.timeBonus.ToString();
			totalScoreValue.text = finalScore.ToString();
			highScoreValue.text = record.bestScore.ToString();
			gamesWonValue.text = record.gamesWon.ToString();
		}
	}
}
