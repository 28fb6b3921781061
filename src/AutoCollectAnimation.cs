/*
 * Each time this object is enabled, it pops the parent auto-collect button from 0.01 to 1.1 and
 * back to 1 and asks the level controller for a pop sound and particles. It also keeps the
 * attached image blinking.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
public class AutoCollectAnimation : MonoBehaviour {
    private Transform autoCollectButton;

    /// <summary>
    /// Caches the parent here because OnEnable runs before Start and already scales it.
    /// </summary>
    void Awake () {
        // 获取自动吃爱心的按钮
        autoCollectButton = transform.parent;
    }
	
	// Use this for initialization
	void Start () {
        // Built only in Start, so a single 1.6 s blink cycle (alpha to 0.1, then back to 1) runs
        // for the object's lifetime rather than one per enable.
        Sequence seq = DOTween.Sequence();
        //  自动吃爱心按钮 ，调整透明度 从 0.1 - 1 ， time 0.8 

        seq.Append(GetComponent<Image>().DOFade(0.1f, 0.80f))
            .Append(GetComponent<Image>().DOFade(1, 0.80f)).SetLoops(-1);
      
    }

    void OnEnable()
    {
        autoCollectButtonEnableAnimation();
    }

    // 自动吃爱心的按钮动画
	private void autoCollectButtonEnableAnimation() {

        // 先把自动按钮设置成极小的
        autoCollectButton.localScale = new Vector3(0.01f, 0.01f, 0.01f);

        // 0.25秒放大到1.1倍
        autoCollectButton.DOScale(new Vector3(1.10f, 1.10f, 1.10f), 0.25f)
            .OnComplete(delegate () {
                // 回来
            autoCollectButton.DOScale(new Vector3(1f, 1f, 1f), 0.5f);
        });
        //播放音效
        LevelController.level.SendMessage("PlayPopAudio");
        LevelController.level.SendMessage("PlayAutoParticleSystem");
  
    }
}
