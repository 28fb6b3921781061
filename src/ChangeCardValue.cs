/*
 * Shows a card's sprite from the current theme and adjusts its drawing order, all through the
 * SpriteRenderer cached in Awake, so no member works before Awake runs. Both fades tween alpha to
 * zero; one also destroys the GameObject afterwards.
 */
using UnityEngine;
using DG.Tweening;

public class ChangeCardValue : MonoBehaviour
{
    private SpriteRenderer spriteRenderer;

    void Awake()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
    }


    private void SetCard(Card card)
    {
        spriteRenderer.sprite = ThemeManager.manager.GetSprite(card);
    }

    private void SetSortingOrder(int order)
    {
        spriteRenderer.sortingOrder = order;
    }

    private void AddSortingOrder(int delta)
    {
        // A negative delta moves the card behind others.
        spriteRenderer.sortingOrder += delta;
    }

    public int GetSortingOrder()
    {
        return spriteRenderer.sortingOrder;
    }

    private void FadeAway(float duration)
    {
        spriteRenderer.DOFade(0, duration);
    }

    private void FadeAndDestroy(float duration)
    {
        // Destroy runs in OnComplete, so the card stays in the scene until the whole fade has
        // played.
        spriteRenderer.DOFade(0, duration).OnComplete(() => Destroy(this.gameObject));
    }
}
