/*
 * Turns a card over. Card sends FlipAndReveal or FlipAndUnreveal to its card object and then sets
 * its revealed flag; this component, beside ChangeCardValue on the card prefab, narrows the card
 * to nothing along x, asks ChangeCardValue through SetCard for the side that the card's flag now
 * names, and widens it back. Reading the flag at the turn, rather than at the message, keeps the
 * sprite right whatever order flips, undos and SetReveal calls arrive in. A new flip replaces one
 * still running; only the scale is tweened, so moves of the same card carry on.
 */
using UnityEngine;
using DG.Tweening;

[RequireComponent(typeof(ChangeCardValue))]
public class CardFlip : MonoBehaviour
{
	/// <summary>
	/// The whole turn, narrowing and widening together.
	/// </summary>
	public float flipDuration = 0.2f;

	/// <summary>
	/// The card's width at rest, taken before any flip narrows it.
	/// </summary>
	private float restScaleX;

	private Sequence flipSequence;

	private void Awake ()
	{
		restScaleX = transform.localScale.x;
	}

	private void FlipAndReveal (Card card)
	{
		Flip(card);
	}

	private void FlipAndUnreveal (Card card)
	{
		Flip(card);
	}

	private void Flip (Card card)
	{
		if (flipSequence != null)
		{
			flipSequence.Kill();
			flipSequence = null;
		}

		float half = flipDuration / 2;
		Sequence s = DOTween.Sequence();
		s.Append(transform.DOScaleX(0f, half).SetEase(Ease.InQuad));
		s.AppendCallback(() => {
			if (this != null)
			{
				SendMessage("SetCard", card);
			}
		});
		s.Append(transform.DOScaleX(restScaleX, half).SetEase(Ease.OutQuad));
		s.OnComplete(() => {
			if (flipSequence == s)
			{
				flipSequence = null;
			}
		});
		flipSequence = s;
	}
}
