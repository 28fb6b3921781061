/*
 * Draws one calendar day from its day number and its valid, selected and solved flags, and reports
 * a click to a registered callback. The setters only record state and raise needsUpdate, and
 * Update rebuilds the visuals on the next frame. Several changes in one frame therefore cost a
 * single redraw. Clicking an unselected day marks it selected before the callback receives the day
 * number.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class DateButton : MonoBehaviour {
    public Text dayText;
    public Sprite buttonNormal;
    public GameObject selectImage;
    public GameObject crownImage;

    /// <summary>
    /// Fully transparent, so invalid or solved days show no button background.
    /// </summary>
    private Color emptyColor = new Color (0, 0, 0, 0);
    private Color invalidDateColor = new Color (0, 0.10980392f, 0.043137256f);
    private Color normalDateColor = new Color (0.92941177f, 0.92941177f, 0.92941177f);

    private Button button;

    private DateSelectionCallback selectionCallback;
    private int day;
    private bool valid;
    private bool selected;
    private bool solved;

    void Awake () {
        button = GetComponent<Button>();
    }

    /// <summary>
    /// Set by the setters and cleared at the end of UpdateButton, so the redraw happens at most
    /// once per frame.
    /// </summary>
    bool needsUpdate;

    void Update () {
        if (needsUpdate) {
            UpdateButton ();
        }
    }

    public void OnClick () {
        // A repeat click on the already selected day does nothing, so the callback fires once per
        // selection; this class never clears selected itself.
        if (!selected) {
            SetSelected (true);

            if (selectionCallback != null) {
                selectionCallback (day);
            }
        }
    }

    void SetDateSelectionCallback (DateSelectionCallback callback) {
        this.selectionCallback = callback;
    }

    void SetDay (int day) {
        this.day = day;
        // Solved days show a crown in place of the number, so the text stays blank as UpdateButton
        // left it.
        if (!solved) {
            dayText.text = day + "";
        }
    }

    void SetValid (bool valid) {
        this.valid = valid;
        needsUpdate = true;
    }

    void SetSelected (bool selected) {
        this.selected = selected;
        needsUpdate = true;
    }

    void SetSolved (bool solved) {
        this.solved = solved;
        needsUpdate = true;
    }

    void UpdateButton () {
        crownImage.SetActive (solved);
        selectImage.SetActive (selected);

        if (solved) {
            dayText.text = string.Empty;
        }

        dayText.color = valid ? normalDateColor : invalidDateColor;

        // The white tint is the default for the sprite case; the else branch overrides it with
        // transparency.
        button.image.color = Color.white;

        if (valid && !solved) {
            button.image.sprite = buttonNormal;
        }
        else {
            button.image.sprite = null;
            button.image.color = emptyColor;
        }
        
        // Valid but solved days stay clickable even though they have no background.
        button.interactable = (valid);

        needsUpdate = false;
    }
}
