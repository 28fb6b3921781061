/*
 * Runs two endless idle loops while enabled: an image blinks twice, then rests, and an object
 * wobbles with shrinking swings, then rests. OnEnable first picks the expression sprite from
 * Magic.magic.CanLookADTime, then starts both sequences and keeps them. OnDisable kills them and
 * snaps the rotation back to zero, so re-enabling starts from rest.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class FloatingAnim : MonoBehaviour {

    public Image bright;

    public Image expressionImage;
    public Sprite[] pumpkin;//0...4
    public GameObject pumpkinObj;


    private Sequence sequenceLight;
    private Sequence sequencePumpkin;

    public void ShowPumpkin()
    {
        // Only values from 4 to 8 change the sprite, mapped in reverse: 4 gives residue 1 and
        // pumpkin[4], 8 gives residue 5 and pumpkin[0]; other values keep the current sprite.
        int residue = Magic.magic.CanLookADTime - 3;
        if (residue > 0 && residue <= 5)
        {
            expressionImage.sprite = pumpkin[5 - residue];
        }
    }

    void OnEnable() {

        ShowPumpkin();

        PlayLightSeq();
        PlayPumpkinSeq();
    }
    void OnDisable()
    {
        if (sequenceLight != null)
        {
            sequenceLight.Kill(true);
            sequenceLight = null;
        }
        if (sequencePumpkin != null)
        {
            sequencePumpkin.Kill(true);
            sequencePumpkin = null;
            // Zero duration snaps the wobble back to upright at once.
            pumpkinObj.transform.DOLocalRotate(Vector3.zero, 0);
        }
    }

    void PlayLightSeq()
    {
        // One cycle lasts 5.9 seconds: a 1 second wait, four 0.4 second fades with 0.1 second
        // gaps, and a 3 second rest.
        var sequence = DOTween.Sequence();
        sequence.AppendInterval(1);
        sequence.Append(bright.DOFade(1,0.4f));
        sequence.AppendInterval(0.1f);
        sequence.Append(bright.DOFade(0, 0.4f));
        sequence.AppendInterval(0.1f);
        sequence.Append(bright.DOFade(1, 0.4f));
        sequence.AppendInterval(0.1f);
        sequence.Append(bright.DOFade(0, 0.4f));
        sequence.AppendInterval(3);
        sequence.SetLoops(-1);
        sequence.Play();
        sequenceLight = sequence;
    }
    void PlayPumpkinSeq()
    {
        // One cycle lasts 4.72 seconds: a 1 second wait, 0.72 seconds of swings from 20 degrees
        // down to 0, and a 3 second rest.
        var sequence = DOTween.Sequence();

        sequence.AppendInterval(1);
        sequence.Append(pumpkinObj.transform.DOLocalRotate(new Vector3(0, 0, 20), 0.1f));
        sequence.Append(pumpkinObj.transform.DOLocalRotate(new Vector3(0, 0, -16), 0.18f));
        sequence.Append(pumpkinObj.transform.DOLocalRotate(new Vector3(0, 0, 12), 0.14f));
        sequence.Append(pumpkinObj.transform.DOLocalRotate(new Vector3(0, 0, -8), 0.1f));
        sequence.Append(pumpkinObj.transform.DOLocalRotate(new Vector3(0, 0, 4), 0.1f));
        sequence.Append(pumpkinObj.transform.DOLocalRotate(new Vector3(0, 0, 0), 0.1f));

        sequence.AppendInterval(3);
        sequence.SetLoops(-1);
        sequence.Play();
        sequencePumpkin = sequence;
    }
}
