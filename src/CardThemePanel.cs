/*
 * Shows one thumbnail button per card-face theme from ThemeManager.manager.GetCardThumbnails, with
 * a highlight over the current face and scroll arrows that track the scroll position. Start fills
 * the strip and publishes the instance. AddThemeCards rebuilds the layout after a new face has
 * been added. Choosing a face moves the highlight, sets the face index in ThemeManager (which may
 * slice that face's frames on demand) and messages LevelController.level to redraw the card faces.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using DG.Tweening;

public class CardThemePanel : MonoBehaviour
{
    public GameObject cardPrefab;
    public GameObject highlightImage;
    public GameObject leftArrow;
    public GameObject rightArrow;
    public ScrollRect scrollRect;

    /// <summary>
    /// Button i and the highlight share the x formula START_POS + SPACE * i, for example 87 + 167 =
    /// 254 for index 1.
    /// </summary>
    const float START_POS = 87.0f;
    const float SPACE = 167.0f;
    
    /// <summary>
    /// Assigned in Start, so it stays null until then.
    /// </summary>
    public static CardThemePanel cardThemePanel;
    void Start()
    {
        CardThemePanel.cardThemePanel = this;
        LoadThemeCards ();

        leftArrow.SetActive (false);
        // The right arrow appears at start only if the content is wider than the viewport.
        rightArrow.SetActive (scrollRect.content.rect.width > scrollRect.viewport.rect.width);
    }

    void LoadThemeCards()
    {
        // The thumbnails list is built by ThemeManager.LoadCardFaceItems, one per face texture, in
        // the same order as the face ids.
        List<Sprite> sprites = ThemeManager.manager.GetCardThumbnails();
        for (int i = 0; i < sprites.Count; i++) 
        {
            GameObject obj = Instantiate (cardPrefab, scrollRect.content);
            obj.SetActive (true);
            obj.transform.localPosition = new Vector3 (START_POS + SPACE * i, obj.transform.localPosition.y);

            obj.GetComponent<Image> ().sprite = sprites [i];
            // A per-iteration copy keeps each click bound to its own index.
            int buttonIndex = i;
            Button btn = obj.GetComponent<Button> ();
            btn.onClick.AddListener (() => { ChooseCard (buttonIndex); });
        }

        // Content width equals count * SPACE, which sets how far the strip can scroll.
        scrollRect.content.sizeDelta = new Vector2 (sprites.Count * SPACE, 
                                                    scrollRect.content.sizeDelta.y);

        // Places the highlight on the face that is currently saved.
        int curIndex = ThemeManager.manager.GetCardFaceIndex ();
        highlightImage.transform.localPosition = new Vector3(START_POS + SPACE * curIndex, 
                                                      highlightImage.transform.localPosition.y);
    }
    
    /// <summary>
    /// Adds one clone, then renumbers every "ThemeButton(Clone)" child in child order, so button
    /// order follows the thumbnail list even after a face was inserted at index 1.
    /// </summary>
    public void AddThemeCards(){
        List<Sprite> sprites = ThemeManager.manager.GetCardThumbnails();
        Instantiate (cardPrefab, scrollRect.content);
        int i = 0;
        foreach (Transform trans in scrollRect.content)
        {
            if(trans.name == "ThemeButton(Clone)")
            {
                trans.gameObject.SetActive (true);
                trans.localPosition = new Vector3 (START_POS + SPACE * i, trans.localPosition.y);

                trans.GetComponent<Image> ().sprite = sprites [i];
                int buttonIndex = i;
                Button btn = trans.GetComponent<Button> ();
                // Clears the old handler, whose index may now be stale after the reorder, before
                // binding the new one.
                btn.onClick.RemoveAllListeners();
                btn.onClick.AddListener (() => { ChooseCard (buttonIndex); });

                i++;
            }
        }

        scrollRect.content.sizeDelta = new Vector2 (sprites.Count * SPACE, 
                                                    scrollRect.content.sizeDelta.y);


        int curIndex = ThemeManager.manager.GetCardFaceIndex ();
        highlightImage.transform.localPosition = new Vector3(START_POS + SPACE * curIndex, 
                                                      highlightImage.transform.localPosition.y);
    }

    /// <summary>
    /// The 0.2 s marker tween plays while the face index is saved, and the level is told to change
    /// the face and play the select audio.
    /// </summary>
    public void ChooseCard(int cardIndex)
    {
        highlightImage.transform.DOLocalMove (new Vector3 (START_POS + SPACE * cardIndex, 
                                                           highlightImage.transform.localPosition.y),
											  0.2f);
        // If that face's frames are not built yet, SetCardFaceIndex builds them before the level
        // redraws.
        ThemeManager.manager.SetCardFaceIndex (cardIndex);
        LevelController.level.SendMessage ("ChangeCardFace");
        LevelController.level.SendMessage ("PlaySelectAudio");
    }

    /// <summary>
    /// Variant of ChooseCard without the select audio.
    /// </summary>
    public void ChooseCardNoMusic(int cardIndex){
        highlightImage.transform.DOLocalMove(new Vector3(START_POS + SPACE * cardIndex,
                                                           highlightImage.transform.localPosition.y),
                                            0.2f);
        ThemeManager.manager.SetCardFaceIndex(cardIndex);
        LevelController.level.SendMessage("ChangeCardFace");
    }

    /// <summary>
    /// pos is the normalized scroll position, and the left arrow shows for any x above 0.
    /// </summary>
    public void OnScrollValueChanged(Vector2 pos)
    {
        leftArrow.SetActive (pos.x > 0);

        // The right arrow hides when the content is narrower than the viewport or the scroll has
        // reached 1.
        if (scrollRect.viewport.rect.width > scrollRect.content.rect.width 
            || pos.x >= 1.0f) 
        {
            rightArrow.SetActive (false);
        } 
        else 
        {
            rightArrow.SetActive (true);
        }
    }
}
