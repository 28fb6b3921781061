/*
 * Widens a UI element's sizeDelta width on screens relatively wider than the reference shape,
 * whose width is rate times height.
 */
using UnityEngine;

public class FillWidthUI : MonoBehaviour
{
    void Start()
    {
        float rate = 0.5625f;

        float normalHeight = Camera.main.orthographicSize * 2 * 100;
        float normalWidth = Camera.main.orthographicSize * rate * 2 * 100;

        float rateX = normalWidth / Screen.width;
        float rateY = normalHeight / Screen.height;

        // A screen no wider than the reference shape keeps scaleRate at 1, so the element is never
        // narrowed.
        float scaleRate = 1f;
        if (rateX < rateY)
        {
            scaleRate = rateY / rateX;
        }

        RectTransform rect = GetComponent<RectTransform>();
        rect.sizeDelta = new Vector2(rect.sizeDelta.x * scaleRate, rect.sizeDelta.y);
    }
}
