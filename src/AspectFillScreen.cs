/*
 * Enlarges the object when the screen is wider than 9:16, so it still fills the width, and pushes
 * its position outward by the same factor.
 */
using UnityEngine;

public class AspectFillScreen : MonoBehaviour
{
    void Start()
    {
        //target aspect width : height
        float tWidth = 9.0f;
        float tHeight = 16.0f;

        //Height of camera in centimeters
        float camHCm = Camera.main.orthographicSize * 200;

        //Target width in centimeters    
        float tWidthCm = Camera.main.orthographicSize * (tWidth / tHeight) * 200;

        //width to height ratios in cm and pixels
        float widthRatioCm = tWidthCm / Screen.width;
        float heightRatioCm = camHCm / Screen.height;

        float scaleFactor = 1f;//169 = 1
        if (widthRatioCm < heightRatioCm)
        {
            // orthographicSize cancels, so the factor is (Screen.width/Screen.height)*16/9. A
            // 1536x2048 screen gives 0.75*16/9 ≈ 1.33, while a screen of 9:16 or narrower keeps 1.
            scaleFactor = heightRatioCm / widthRatioCm;
        }

        transform.localScale = new Vector3(transform.localScale.x * scaleFactor, transform.localScale.y * scaleFactor);

        //防止出现白边
        transform.localPosition = new Vector3(transform.localPosition.x * scaleFactor, transform.localPosition.y * scaleFactor);
        
    }
}
