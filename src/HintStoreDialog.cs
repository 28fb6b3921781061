/*
 * Runs a popup offering a hint in exchange for a video. On each enable it flags a dialog as
 * showing, fades in the mask, plays a sound, animates the scale, wires both buttons and logs an
 * open event. Buying and closing both end in CloseHintStore, which undoes the mask and flag and
 * destroys the popup.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class HintStoreDialog : MonoBehaviour {
	
	void OnEnable() {
		LevelController.level.SendMessage ("SetIsShowingDialog", true);
		LevelController.level.SendMessage ("MaskFadeIn");
		LevelController.level.SendMessage ("PlayPopAudio");
		// Pops in from zero to 1.1 in 0.1 s, then settles to 1 over 0.2 s.
		this.gameObject.transform.localScale = Vector3.zero;
		this.gameObject.transform.DOScale (Vector3.one * 1.1f, 0.1f).OnComplete(() => {
			this.gameObject.transform.DOScale(Vector3.one, 0.2f);
		});

		transform.Find ("Dialog/BuyButton").GetComponent<Button>().onClick.AddListener (() => {
			BuyHint();
		});

		transform.Find ("Dialog/BarImage/DlgCloseButton").GetComponent<Button>().onClick.AddListener (() => {
			CloseHintStore();
		});

		AnalyticsHelper.ReportPDEvent ("hint_store", "open", string.Empty);
	}

	void BuyHint() {
		Magic.magic.LookAtVideoFromHint ();
		AnalyticsHelper.ReportPDEvent ("hint_store", "magic_video", string.Empty);

		// Closes right after requesting the video rather than waiting for it to finish.
		CloseHintStore ();
	}

	void ShowVideoFailedToLoad() {
		string hint = LanguageManager.Instance.Get ("magic_videoad_failed_to_load");
		LevelController.level.SendMessage ("ShowTitle", hint);
	}

	void CloseHintStore() {
		LevelController.level.SendMessage ("MaskFadeOut");
		LevelController.level.SendMessage ("SetIsShowingDialog", false);
		Destroy (this.gameObject);
	}
}
