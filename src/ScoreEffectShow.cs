/*
 * Shows a score change as floating text ("+10", "-5") where it happened. Each call makes its own
 * copy of effectPrefab under effectParent, after the given delay, at the given world position; the
 * copy rises, fades out over the second half of its flight and is destroyed. Nothing is shown for
 * a zero change or while the player has turned score animations off in the options. Awake
 * publishes the single instance that the level controller calls.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ScoreEffectShow : MonoBehaviour
{
	public static ScoreEffectShow score;

	/// <summary>
	/// A Text (on the object or a child) placed in world units, like the cards: a small world-space
	/// canvas, or a UI object for a camera-space canvas. A CanvasGroup on it is used for the fade,
	/// and one is added when it has none.
	/// </summary>
	public GameObject effectPrefab;

	/// <summary>
	/// The canvas transform the copies go under; when empty they are made at the scene's root.
	/// </summary>
	public Transform effectParent;

	private const float RISE_HEIGHT = 1f;
	private const float RISE_DURATION = 0.8f;
	private const float FADE_DURATION = 0.4f;

	private void Awake ()
	{
		score = this;
	}

	public void ShowScoreEffect (int delta, Vector3 position, float delay)
	{
		if (GameOptions.options.scoreAnimationOff || delta == 0)
		{
			return;
		}
		if (delay <= 0)
		{
			SpawnEffect(delta, position);
			return;
		}
		// A sequence keeps the wait in game time like the card moves it follows, and runs even
		// while this object is inactive.
		DOTween.Sequence()
			.AppendInterval(delay)
			.AppendCallback(() => SpawnEffect(delta, position));
	}

	private void SpawnEffect (int delta, Vector3 position)
	{
		if (GameOptions.options.scoreAnimationOff)
		{
			return;
		}
		GameObject effect = Instantiate(effectPrefab, effectParent);
		effect.SetActive(true);
		// The depth stays the prefab's, so the text keeps drawing over the cards.
		float z = effect.transform.position.z;
		effect.transform.position = new Vector3(position.x, position.y, z);

		Text text = effect.GetComponentInChildren<Text>(true);
		if (text != null)
		{
			text.text = delta > 0 ? "+" + delta : delta.ToString();
		}

		CanvasGroup group = effect.GetComponent<CanvasGroup>();
		if (group == null)
		{
			group = effect.AddComponent<CanvasGroup>();
		}
		group.alpha = 1f;

		Sequence s = DOTween.Sequence();
		s.Append(effect.transform.DOMoveY(position.y + RISE_HEIGHT, RISE_DURATION).SetEase(Ease.OutQuad));
		s.Join(group.DOFade(0f, FADE_DURATION).SetDelay(RISE_DURATION - FADE_DURATION));
		s.OnComplete(() => Destroy(effect));
	}
}
