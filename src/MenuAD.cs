/*
 * Fills a menu slot from a native ad. The slot stays at zero scale until a valid ad is passed to
 * ShowMenuAD, then shows the ad's title, social text and red dot at full size. HideMenuAD clears
 * every field and shrinks the slot again.
 */
using UnityEngine;
using UnityEngine.UI;
using IxriTra;

public class MenuAD : MonoBehaviour {
       private NativeAD menuAD;


       [Header("Text:")]
       public Text title;
       public Text socialContext;

       [Header("Images:")]
       public Image iconImage;

       [Header("Buttons:")]
       public Button actionButton;


       public GameObject cornerADImage;


       public GameObject redDotImage;

       private void Awake () {
              transform.localScale = Vector3.zero;
       }


       /// <summary>
       /// The icon is read again on every GUI pass, so it updates whenever the ad returns an image.
       /// </summary>
       private void OnGUI () {
              if (menuAD != null && menuAD.IconImage() != null) {
                     iconImage.sprite = menuAD.IconImage();
              }
       }


       public void ShowMenuAD (NativeAD nativeAD) {

              Debug.Log("show menu AD");

              menuAD = nativeAD;
              LoadAd();
       }

       public void HideMenuAD () {
              menuAD = null;
              iconImage.sprite = null;
              title.text = string.Empty;
              socialContext.text = string.Empty;
              transform.localScale = Vector3.zero;
       }

       public void LoadAd () {
              // A missing or invalid ad leaves the slot hidden at zero scale.
              if (menuAD != null && menuAD.IsValid()) {

                     transform.localScale = new Vector3(1, 1, 1);
                     title.text = menuAD.Title();
                     socialContext.text = menuAD.SocialContext();
                     redDotImage.SetActive(true);
              }
       }
}
