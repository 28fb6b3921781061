/*
 * Widens only the object's x scale on screens relatively wider than the reference shape, whose
 * width is rate times height.
 */
using UnityEngine;

public class FillWidth : MonoBehaviour
{
    void Start()
    {
        float rate = 0.5625f;

        float normalHeight = Camera.main.orthographicSize * 2 * 100;
        float normalWidth = Camera.main.orthographicSize * rate * 2 * 100;

        float rateX = normalWidth / Screen.width;
        float rateY = normalHeight / Screen.height;

        float scaleRate = 1f;
        if (rateX < rateY)
        {
            // With orthographic size 9.6 the reference is 1080 by 1920; a 1440 by 1920 screen
            // gives rateX 0.75 and rateY 1, so scaleRate 1.333.
            scaleRate = rateY / rateX;
        }

        transform.localScale = new Vector3(transform.localScale.x * scaleRate, transform.localScale.y, transform.localScale.z);
    }
}
