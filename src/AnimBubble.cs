/*
 * Makes a gift bubble hop and flash on two timers. A scale-and-rise pop fires first after 2 s, and
 * a double flash of the Light sprite first after 3 s. Each then repeats every 4 s.
 */
using UnityEngine;
using DG.Tweening;

public class AnimBubble : MonoBehaviour {
    float waitTime = 2f;
    float lightTime = 3f;
    SpriteRenderer lightGift;
    float posY;
    /// <summary>
    /// Sign of the parent's x scale, carried into every scale target so the pop keeps that sign.
    /// </summary>
    int scaleX;
    void Start () {
        lightGift = transform.Find("Light").GetComponent<SpriteRenderer>();
        posY = gameObject.transform.localPosition.y;
        scaleX = 1;
        if(gameObject.transform.parent.localScale.x< 0)
        {
            scaleX =-1;
        }
        gameObject.transform.DOScaleX(scaleX,0);

    }

    void FixedUpdate () {
        waitTime -= Time.deltaTime;
        lightTime -= Time.deltaTime;
        if (waitTime <= 0)
        {
            waitTime = 4f;
            gameObject.transform.DOScale(new Vector3(scaleX * 1.5f,1.5f, 1), 0.3f).SetEase(Ease.OutQuad).OnComplete(()=> {
                gameObject.transform.DOScale(new Vector3(scaleX * 1f, 1f, 1), 0.2f).SetEase(Ease.InQuad);
            });

            // The rise is proportional, not fixed: posY 100 goes to 130, and posY 0 gives no rise.
            gameObject.transform.DOLocalMoveY(posY*1.3f, 0.3f).SetEase(Ease.OutQuad).OnComplete(()=> {
                gameObject.transform.DOLocalMoveY(posY, 0.2f).SetEase(Ease.InQuad);
            });
            
        }

        //闪烁
        if (lightTime <= 0)
        {
            lightTime = 4f;
            lightGift.DOFade(1, 0.3f).OnComplete(delegate() {
                lightGift.DOFade(0, 0.3f).OnComplete(delegate () {
                    lightGift.DOFade(1, 0.3f).OnComplete(delegate () {
                        // Fade in, out, in, then out after a 2 s hold: 3.2 s in all, which ends
                        // before the next 4 s trigger.
                        lightGift.DOFade(0, 0.3f).SetDelay(2);
                    });
                });
            }); ;
        }


    }

}
