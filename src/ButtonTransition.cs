/*
 * Enlarges the button by magnification over 0.1 s while it is pressed, and returns it to normal
 * size on release, exit or deselect.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;

public class ButtonTransition : MonoBehaviour, IPointerDownHandler,IPointerUpHandler,IPointerEnterHandler,IPointerExitHandler,IDeselectHandler
{
    /// <summary>
    /// Remembers a press that is still held, so leaving and re-entering during the hold shrinks and
    /// then enlarges the button again.
    /// </summary>
    private bool isDown;
    public float magnification = 1.05f;

    public void OnPointerDown(PointerEventData eventData)
    {
        isDown = true;
        ChangeToBig();
    }
    public void OnPointerUp(PointerEventData eventData)
    {
        isDown = false;
        ChangeToNormal();
    }
    public void OnPointerEnter(PointerEventData eventData)
    {
        if (isDown)
        {
            ChangeToBig();
        }
    }
    public void OnPointerExit(PointerEventData eventData)
    {
        if (isDown)
        { 
            ChangeToNormal();
        }
    }
    public void OnDeselect(BaseEventData eventData)
    {
        isDown = false;
        ChangeToNormal();
    }
    private void ChangeToBig()
    {
        gameObject.transform.DOScale(Vector3.one * magnification, 0.1f);
    }

    private void ChangeToNormal()
    {
        gameObject.transform.DOScale(Vector3.one, 0.1f);
    }
}
