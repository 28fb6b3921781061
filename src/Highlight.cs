/*
 * Drives a sprite highlight's alpha with DOTween, starting fully transparent from Awake.
 * ShineAndDestroy runs for 1.4 seconds and destroys the object at the end.
 */
using UnityEngine;
using DG.Tweening;

public class Highlight : MonoBehaviour {
	SpriteRenderer spriteRenderer;

	void Awake() {
		spriteRenderer = GetComponent<SpriteRenderer> ();
		spriteRenderer.DOFade (0, 0);
	}

	void ShineAndDestroy() {
		var seq = DOTween.Sequence ();
		// The sequence fades in over 0.6 s, holds for 0.4 s and fades out over 0.4 s, then the
		// callback destroys the object.
		seq.Append(spriteRenderer.DOFade (1f, 0.6f));
		seq.AppendInterval (0.4f);
		seq.Append (spriteRenderer.DOFade (0f, 0.4f));
		seq.AppendCallback (() => {
			Destroy(this.gameObject);
		});
	}

	void FadeIn(float duration) {
		spriteRenderer.DOFade (1, duration);
	}

	void FadeAway(float duration) {
		spriteRenderer.DOFade (0, duration);
	}

	void SetSortingOrder(int order) {
		spriteRenderer.sortingOrder = order;
	}

}
