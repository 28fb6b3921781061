/*
 * Builds a horizontally scrolling strip of background cards, one per sprite in
 * ThemeManager.manager.backgrounds, and keeps a highlight over the selected one. Card i and the
 * highlight share one slot formula, START_POS + SPACE * i, so card positions, content width and
 * highlight position stay in step. A click calls ChooseCard, which moves the highlight, stores the
 * index in ThemeManager and sends messages to LevelController.level. Start publishes the instance
 * through the static field, and the scroll callback shows or hides the two arrows.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;

public class BackgroundThemePanel : MonoBehaviour {

    public GameObject cardPrefab;

    public GameObject highlightImage;

    public GameObject leftArrow;

    public GameObject rightArrow;

    public ScrollRect scrollRect;

    /// <summary>
    /// Slot centre for index i is START_POS + SPACE * i, so index 0 sits at 87 and index 2 at 87 +
    /// 167 * 2 = 421.
    /// </summary>
    const float START_POS = 87;
    const float SPACE = 167f;

    public static BackgroundThemePanel backgroundthemepanel;
    // Use this for initialization
    void Start () {
        // The static field stays null until this Start runs, so calls made through it earlier
        // would fail.
        backgroundthemepanel = this;
        LoadThemeItems();

        leftArrow.SetActive(false);
        // This reads the content width after LoadThemeItems has resized it, so the two calls must
        // stay in this order.
        rightArrow.SetActive(scrollRect.content.rect.width > scrollRect.viewport.rect.width);
    }

    private void LoadThemeItems()
    {
        List<Sprite> items = ThemeManager.manager.backgrounds;
        for (int i = 0; i < items.Count; i++)
        {
            GameObject go = Instantiate(cardPrefab, scrollRect.content);
            go.SetActive(true);
            go.transform.localPosition = new Vector3(START_POS + SPACE * i, go.transform.localPosition.y);
            go.GetComponent<Image>().sprite = items[i];
            // The loop variable is copied so that each listener keeps its own index rather than
            // the loop's final value.
            int buttonIndex = i;
            Button buttonComponent = go.GetComponent<Button>();
            buttonComponent.onClick.AddListener(() =>
            {
                this.ChooseCard(buttonIndex);
            });

        }

        // Content width is Count * SPACE, so 5 backgrounds give 835, without adding START_POS.
        scrollRect.content.sizeDelta = new Vector2(items.Count * SPACE, scrollRect.content.sizeDelta.y);

        int currentIndex = ThemeManager.manager.GetBackgroundIndex();
        highlightImage.transform.localPosition = new Vector3(START_POS + SPACE * currentIndex, highlightImage.transform.localPosition.y);
    }

    public void AddThemeBg()
    {
        List<Sprite> items = ThemeManager.manager.backgrounds;

        // The new clone is not placed here; the loop below lays out every child, the new one
        // included.
        Instantiate(cardPrefab, scrollRect.content);

        int i = 0;
        foreach (Transform child in scrollRect.content)
        {
            // Only children whose name is the clone name are laid out, and each one takes the next
            // sprite, so backgrounds must already hold at least as many sprites as there are such
            // children.
            if (child.name == "ThemeButton(Clone)")
            {
                child.gameObject.SetActive(true);
                child.localPosition = new Vector3(START_POS + SPACE * i, child.localPosition.y);
                child.GetComponent<Image>().sprite = items[i];
                int buttonIndex = i;
                Button buttonComponent = child.GetComponent<Button>();
                // Old listeners are removed first, or a card laid out again would call ChooseCard
                // once per earlier layout.
                buttonComponent.onClick.RemoveAllListeners();
                buttonComponent.onClick.AddListener(() =>
                {
                    this.ChooseCard(buttonIndex);
                });
                i++;
            }
        }

        scrollRect.content.sizeDelta = new Vector2(items.Count * SPACE, scrollRect.content.sizeDelta.y);

        int currentIndex = ThemeManager.manager.GetBackgroundIndex();
        highlightImage.transform.localPosition = new Vector3(START_POS + SPACE * currentIndex, highlightImage.transform.localPosition.y);

    }

    public void ChooseCard(int backgroundIndex)
    {
        highlightImage.transform.DOLocalMove(new Vector3(START_POS + SPACE * backgroundIndex, highlightImage.transform.localPosition.y), 0.2f);
        ThemeManager.manager.SetBackgroundIndex(backgroundIndex);
        LevelController.level.SendMessage("ChangeBackground");
        LevelController.level.SendMessage("PlaySelectAudio");
    }

    /// <summary>
    /// Same as ChooseCard but without the select sound.
    /// </summary>
    public void ChooseCardNoMusic(int backgroundIndex)
    {
        highlightImage.transform.DOLocalMove(new Vector3(START_POS + SPACE * backgroundIndex, highlightImage.transform.localPosition.y), 0.2f);
        ThemeManager.manager.SetBackgroundIndex(backgroundIndex);
        LevelController.level.SendMessage("ChangeBackground");
    }

    public void OnScrollValueChanged(Vector2 pos)
    {
        // A normalized x above 0 means the strip has scrolled away from its left end, and 1 is the
        // right end.
        leftArrow.SetActive(pos.x > 0);

        if(scrollRect.viewport.rect.width > scrollRect.content.rect.width || pos.x >= 1)
        {
            rightArrow.SetActive(false);
        }
        else
        {
            rightArrow.SetActive(true);
        }
    }
}
