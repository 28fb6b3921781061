/*
 * Runs a popup whose enabling fades in a mask and scales the panel from almost nothing to 1.1 and
 * back to 1. Sounds play on show and on hide. Setters store the texts and up to four actions, and
 * each button handler runs its stored action if one is set, otherwise nothing. The clicks never
 * close the dialog themselves, so any closing has to happen inside the actions.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class Dialog : MonoBehaviour {

    public CanvasGroup maskPanel;

    public Text negtiveButtonText;
    public Text positiveButtonText;
    public Text titleText;
    public Text messageText;

    private DialogAction negtiveAction;
    private DialogAction positiveAction;
    private DialogAction magicAction;
    private DialogAction closeAction;

    private const float ANIMATION_DURATION = 0.2f;

    void OnEnable () {
        maskPanel.alpha = 0;
        // Both values are reset on every enable, so each time the dialog is shown the animation
        // starts again from the same state.
        this.transform.localScale = new Vector3 (0.01f, 0.01f, 0.01f);
        maskPanel.gameObject.SetActive (true);

        maskPanel.DOFade (1f, 0.3f);
        // The bounce takes 0.1 s up to 1.1 and then 0.2 s down to 1, so it ends together with the
        // 0.3 s mask fade.
        this.transform.DOScale (new Vector3 (1.1f, 1.1f, 1.1f), ANIMATION_DURATION * 0.5f).OnComplete (() => {
            this.transform.DOScale (Vector3.one, ANIMATION_DURATION);
        });

        // SendMessage calls the named method on components of that object's GameObject; with
        // default options Unity logs an error if none has it.
        LevelController.level.SendMessage ("PlayPopAudio");
    }
	
    void OnDisable () {
        // This runs on every disable, including when a parent object is deactivated.
        LevelController.level.SendMessage ("PlayCloseAudio");
    }

    void SetTitle (string title) {
        titleText.text = title;
    }

    void SetMessage (string message) {
        messageText.text = message;
    }

    void SetNegtiveAction (DialogAction action) {
        this.negtiveAction = action;
    }

    void SetPositiveAction (DialogAction action) {
        this.positiveAction = action;
    }

    void SetMagicAction (DialogAction action) {
        this.magicAction = action;
    }

    void SetNegtiveText (string text) {
        negtiveButtonText.text = text;
    }

    void SetPositiveText (string text) {
        positiveButtonText.text = text;
    }

    void SetMagicText (string text) {
        // The button text is found by hierarchy path on each call, so renaming or moving those
        // objects makes Find return null.
        transform.Find ("Dialog/MagicButton/MagicButtonText").GetComponent <Text>().text = text;
    }

    void SetCloseAction (DialogAction action) {
        this.closeAction = action;
    }

    public void OnNegtiveClick () {
        if (negtiveAction != null) {
            negtiveAction();
        }
    }

    public void OnPositiveClick () {
        if (positiveAction != null) {
            positiveAction();
        }
    }

    public void OnMagicClick () {
        if (magicAction != null) {
            magicAction();
        }
    }

    public void OnCloseClick () {
        if (closeAction != null) {
            closeAction ();
        }
    }
}
