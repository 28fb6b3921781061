/*
 * The board that opens the win screen. GameOverScript activates this panel and sends it Show; the
 * board pops in from almost nothing to 1.1 and settles at 1, stays for showDuration, then shrinks
 * and fades away. At its end the panel deactivates itself and sends WinBoardDidHide to the
 * GameOverScript's object, which then brings in the result panel. Show may come again before the
 * last run has ended (a quick replay and win); the old run is dropped and the new one starts from
 * the beginning.
 */
using UnityEngine;
using DG.Tweening;

public class WinBoard : MonoBehaviour
{
	/// <summary>
	/// The object holding GameOverScript; when empty, the nearest one among this panel's parents.
	/// </summary>
	public GameObject gameOverPanel;

	/// <summary>
	/// The part that pops in and out; this panel itself when empty. A CanvasGroup on it is faded
	/// at the end.
	/// </summary>
	public Transform board;

	/// <summary>
	/// How long the board stays in full view between coming in and going away.
	/// </summary>
	public float showDuration = 1.2f;

	private const float ANIMATION_DURATION = 0.2f;

	private Sequence showSequence;

	private void Show ()
	{
		if (showSequence != null)
		{
			showSequence.Kill();
			showSequence = null;
		}

		Transform target = board != null ? board : transform;
		CanvasGroup group = target.GetComponent<CanvasGroup>();
		target.localScale = new Vector3(0.01f, 0.01f, 0.01f);
		if (group != null)
		{
			group.alpha = 1f;
		}

		Sequence s = DOTween.Sequence();
		s.Append(target.DOScale(new Vector3(1.1f, 1.1f, 1.1f), ANIMATION_DURATION).SetEase(Ease.OutQuad));
		s.Append(target.DOScale(Vector3.one, ANIMATION_DURATION / 2));
		s.AppendInterval(showDuration);
		s.Append(target.DOScale(new Vector3(0.01f, 0.01f, 0.01f), ANIMATION_DURATION).SetEase(Ease.InBack));
		if (group != null)
		{
			s.Join(group.DOFade(0f, ANIMATION_DURATION));
		}
		s.AppendCallback(() => {
			showSequence = null;
			Hide();
		});
		showSequence = s;
	}

	private void Hide ()
	{
		// The receiver is looked up while this panel is still active.
		GameObject receiver = gameOverPanel;
		if (receiver == null)
		{
			GameOverScript gameOver = GetComponentInParent<GameOverScript>();
			receiver = gameOver != null ? gameOver.gameObject : null;
		}
		gameObject.SetActive(false);
		if (receiver != null)
		{
			receiver.SendMessage("WinBoardDidHide");
		}
	}
}
