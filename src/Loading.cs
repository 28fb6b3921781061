/*
 * Runs an endless loading animation. One object swings through 180 degrees and back, one second
 * each way, while four images each move out to double their local offset and back in a repeating
 * one-second cycle.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class Loading : MonoBehaviour {
       public GameObject rotateObject;
       public Image item1;
       public Image item2;
       public Image item3;
       public Image item4;

       private void Start () {
              rotateObject.transform
                     .DORotate(new Vector3(0, 0, 180), 1).SetLoops(-1, LoopType.Yoyo);

              var imageList = new List<Image> {
                     item1, item2, item3, item4
              };

              foreach (Image image in imageList) {
                     var loadSequence = DOTween.Sequence();
                     // Both targets come from localPosition at Start, so every loop returns to the
                     // starting spot. For example, an offset of (10, 0) goes to (20, 0) and back
                     // to (10, 0).
                     loadSequence.Append(image.transform.DOLocalMove(image.transform.localPosition * 2, 0.5f));
                     loadSequence.Append(image.transform.DOLocalMove(image.transform.localPosition,
                            0.5f));
                     loadSequence.SetLoops(-1);
              }    
       }
}
