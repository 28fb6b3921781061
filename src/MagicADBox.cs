/*
 * Animates a rewarded-ad box. It flies from the upper right to the bottom centre while growing
 * from 0.3 to full size, then starts endless highlight and bounce loops, plus lock, cover, light
 * and cross loops for the ordinary box. Update turns the MagicTimer image into a ten-second fill
 * that runs from empty to full, timed from Start. Two private endings either fly the box off the
 * bottom and destroy it, or detach the AdAnimBox child, fly it to the corner and credit one magic
 * card. All child lookups use fixed names, so renaming a prefab child breaks them.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class MagicADBox : MonoBehaviour {

    /// <summary>
    /// Picks the variant: true gives a slow one-shot highlight spin and skips the lock, cover,
    /// light and cross loops.
    /// </summary>
    public bool isMagicBox = false; //魔法卡盒？

    private Image countDownImage;   //倒计时Image
    /// <summary>
    /// Time.time taken in Start; Update measures the countdown from it.
    /// </summary>
    private float startTime;          //开始时间
    private const float COUNT_DOWN_TIME = 10;   //倒计时十秒

    void Start () {
        countDownImage = gameObject.transform.Find("MagicTimer").GetComponent<Image>();

        startTime = Time.time;

        gameObject.transform.localScale = Vector3.one*0.3f;
        Vector3 startPos = new Vector3(302,685);
        gameObject.transform.localPosition = startPos;
        Vector3 endPos = new Vector3(0, -480);
        Image bright = gameObject.transform.Find("AdBoxHighlight").GetComponent<Image>();
        float time = 0.85f;
        gameObject.transform.DOScale(Vector3.one, time);
        // Every loop below starts only after this 0.85 s arrival, so the bounce always rests on
        // endPos.
        gameObject.transform.DOLocalMove(endPos, time)
            .OnComplete(delegate () {
                Sequence brightAnim = DOTween.Sequence();
                // The ordinary cycle lasts 1+0.4+0.1+0.4+0.1+0.4+0.1+0.5 = 3 s, the same as the
                // bounce cycle below, so the two flashes line up with the two hops on every loop.
                if (!isMagicBox)
                {
                    //等待一秒后闪烁两次，循环播放
                    brightAnim.AppendInterval(1);
                    brightAnim.Append(bright.DOFade(1, 0.4f));
                    brightAnim.AppendInterval(0.1f);
                    brightAnim.Append(bright.DOFade(0, 0.4f));
                    brightAnim.AppendInterval(0.1f);
                    brightAnim.Append(bright.DOFade(1, 0.4f));
                    brightAnim.AppendInterval(0.1f);
                    brightAnim.Append(bright.DOFade(0, 0.5f));
                    brightAnim.SetLoops(-1);
                }
                else
                {
                    // No SetLoops here, so the magic box's highlight spins through 1200 degrees over
                    // 12 s and then stops.
                    brightAnim.Append(bright.transform.DOLocalRotate(new Vector3(0, 0, -1200), 12, RotateMode.FastBeyond360)) ;
                }
                brightAnim.Play();

                //接着在底部跳动
                Vector3 jumpEnd = new Vector3(0, 60) + endPos;
                Sequence jump = DOTween.Sequence();
                jump.AppendInterval(1).Append(gameObject.transform.DOLocalMove(jumpEnd, 0.4f)).AppendInterval(0.1f)
                    .Append(gameObject.transform.DOLocalMove(endPos, 0.4f)).AppendInterval(0.1f)
                    .Append(gameObject.transform.DOLocalMove(jumpEnd, 0.4f)).AppendInterval(0.1f)
                    .Append(gameObject.transform.DOLocalMove(endPos, 0.5f))
                    .SetLoops(-1);
                jump.Play();

                //只有普通盒子有锁，有特效
                if (isMagicBox)
                {
                    // The magic box ends here, so it never looks up CoverImage, LockImage,
                    // CrossImage or LightGroup.
                    return;
                }

                Transform coverImage = gameObject.transform.Find("CoverImage");
                Transform lockImage = gameObject.transform.Find("LockImage");
                Transform crossImage = gameObject.transform.Find("CoverImage/CrossImage");
                CanvasGroup lightGroup = gameObject.transform.Find("LightGroup").GetComponent<CanvasGroup>();

                float duration = 0.8f;
                float waitTime = 0.3f;

                // Both targets come from the cover's resting y before it moves: it first rises 10
                // units, then swings between +20 and +10 and never returns to rest.
                float coverStartPosY = coverImage.localPosition.y + 10;
                float coverEndPosY = coverImage.localPosition.y + 20;

                // The lock, cover, light and cross loops each last 0.8+0.8+0.3 = 1.9 s and start
                // in the same callback, so they stay in phase.
                coverImage.DOLocalMoveY(coverStartPosY, 0.25f).SetEase(Ease.OutQuad).OnComplete(delegate () //封面开始摆动
                   {
                       //锁摆动
                        float lockStartPosY = lockImage.localPosition.y;
                        Sequence lockSequence = DOTween.Sequence();
                        lockSequence.Append(lockImage.DOLocalMoveY(lockStartPosY + 10, duration).SetEase(Ease.InOutQuad));
                        lockSequence.Append(lockImage.DOLocalMoveY(lockStartPosY, duration).SetEase(Ease.InOutQuad));
                        lockSequence.AppendInterval(waitTime);
                        lockSequence.SetLoops(-1);
                        lockSequence.Play();


                       //封面摆动
                       Sequence coverSequence = DOTween.Sequence();
                       coverSequence.Append(coverImage.DOLocalMoveY(coverEndPosY, duration).SetEase(Ease.InOutQuad));
                       coverSequence.Append(coverImage.DOLocalMoveY(coverStartPosY, duration).SetEase(Ease.InOutQuad));
                       coverSequence.AppendInterval(waitTime);
                       coverSequence.SetLoops(-1);
                       coverSequence.Play();

                       //光摆动
                       lightGroup.DOFade(0.2f, 0);
                       // The zero-length fade just above sets alpha to 0.2 at once, so the loop
                       // starts from its own low point.
                       Sequence lightSequence = DOTween.Sequence();
                       lightSequence.Append(lightGroup.DOFade(1, duration).SetEase(Ease.InOutQuad));
                       lightSequence.Append(lightGroup.DOFade(0.2f, duration).SetEase(Ease.InOutQuad));
                       lightSequence.AppendInterval(waitTime);
                       lightSequence.SetLoops(-1);
                       lightSequence.Play();

                       //交叉摆动
                       float crossStartPosY = crossImage.localPosition.y;
                       Sequence crossSequence = DOTween.Sequence();
                       crossSequence.Append(crossImage.DOLocalMoveY(crossStartPosY + 2.5f, duration).SetEase(Ease.InOutQuad));
                       crossSequence.Append(crossImage.DOLocalMoveY(crossStartPosY, duration).SetEase(Ease.InOutQuad));
                       crossSequence.AppendInterval(waitTime);
                       crossSequence.SetLoops(-1);
                       crossSequence.Play();
                   });
            });
    }

    void Update () {
        // Remaining seconds, clamped at zero, so the fill grows from 0 to 1. Example: 4 s after
        // Start, 10 - 4 = 6 remain and fillAmount is 1 - 6/10 = 0.4; from 10 s on it stays 1.
        float countDownTime = COUNT_DOWN_TIME - Time.time + startTime;

        if(countDownTime < 0)
        {
            countDownTime = 0;
        }

        countDownImage.fillAmount = 1 - countDownTime / COUNT_DOWN_TIME;        
    }

    //飞走并销毁
    private void HideAndDestroy()
    {
        // Flies 580 units below the rest point in 0.4 s, then destroys the box.
        gameObject.transform.DOLocalMove(new Vector3(0, -1060), 0.4f).OnComplete(delegate () {
            Destroy(gameObject);
        });
    }

    //播放魔法卡飞走的动画并销毁
    private void PlayGetMagicAnimAndDestroy()
    {
        Transform magicBox = gameObject.transform.Find("AdAnimBox").transform;
        // Reparented before the box is deactivated, otherwise the card would be hidden along with
        // it.
        magicBox.SetParent(gameObject.transform.parent);

        gameObject.SetActive(false);

        //归位广告盒子
        float duration = 0.8f;
        magicBox.GetComponent<Image>().DOFade(0, duration);   //渐隐
        // Fade and flight share the 0.8 s duration, so the card vanishes as it reaches the corner;
        // only then is the card credited and both objects destroyed.
        magicBox.DOLocalMove(new Vector3(440.8f, -760.2f, 0), duration).OnComplete(delegate () {       //飞回角落
            LevelController.level.SendMessage("PlaySelectAudio");
            Magic.magic.AddMagic(1);
            Magic.magic.MagicNumTextAnimation();
            Magic.magic.redPointAnim();
            Destroy(this.gameObject);
            Destroy(magicBox.gameObject);
        });
     }
}
