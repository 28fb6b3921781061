/*
 * Animates the new-game pop-up: ShowMenu opens it, ShowMenuAD forwards an ad by message, and
 * HideMenu closes it. Deactivating the object runs OnDisable, which stops the pulse loop;
 * re-enabling runs OnEnable, which rebuilds the loop and rechecks the remove-ads purchase.
 */
using UnityEngine;
using IxriTra;
using DG.Tweening;
using UnityEngine.UI;

public class NewGameMenu : MonoBehaviour {

	public GameObject menuDialog;
	public GameObject menuAD;
	public GameObject loadingIcon;
	public GameObject shareButton;
	public GameObject cornerADImage;
	public Image redDotImage;
	private Sequence sequence;
	private Image image;
	// Use this for initialization
	void Awake () {
		image=GetComponent<Image>();
	}

	private float loadRotateTime=0;
	/// <summary>
	/// Inside FixedUpdate, Time.deltaTime gives the fixed step, so the icon jumps 45 degrees
	/// clockwise every 0.1 s, a full turn in 0.8 s.
	/// </summary>
	void FixedUpdate() {
		loadRotateTime+=Time.deltaTime;
		if (loadRotateTime>=0.1f) {
			loadRotateTime=0;
			loadingIcon.transform.Rotate(new Vector3(0, 0, -45));
		}
	}

	const float DLG_Y=-294;
	const float AD_Y=-643;
	const float DISTANCE=1500f;

	/// <summary>
	/// Once set, later enables skip the purchase check.
	/// </summary>
	bool isRemoveAdsUnlocked;
	void OnEnable() {
		Sequence tweenSequence=DOTween.Sequence();
		tweenSequence.AppendInterval(0.5f);
		tweenSequence.Append(redDotImage.transform.DOScale(Vector3.one*1.2f,0.15f));
		tweenSequence.Append(redDotImage.transform.DOScale(Vector3.one,0.15f));
		tweenSequence.AppendInterval(9.5f);
		// One cycle lasts 10.3 s (0.5 + 0.15 + 0.15 + 9.5) and repeats until killed.
		tweenSequence.SetLoops(-1);
		tweenSequence.Play();
		sequence=tweenSequence;

		if (isRemoveAdsUnlocked==false) {
			if (IAPHelper.IsRemoveAdsUnlocked()) {
				isRemoveAdsUnlocked=true;
				shareButton.SetActive(true);
				cornerADImage.SetActive(false);
			}
		}
	}
	void OnDisable() {
		if (sequence!=null) {
			// Passing true completes the sequence first, so the dot ends at normal scale.
			sequence.Kill(true);
			sequence=null;
		}
	}

	public void ShowMenu() {
		// A zero-length fade clears the backdrop at once, so each opening fades in from
		// transparent.
		image.DOFade(0,0);
		menuDialog.transform.localScale=Vector3.zero;
		menuDialog.SetActive(true);
		image.DOFade(0.6f,0.3f);
		// The dialog overshoots to 1.1 in 0.1 s, then settles to 1 in 0.2 s.
		menuDialog.transform.DOScale(Vector3.one*1.1f,0.1f).OnComplete(()=>{
			menuDialog.transform.DOScale(Vector3.one,0.2f);
		});
	}

	public void ShowMenuAD(NativeAD nativeAD) {
		if (nativeAD!=null) {
			menuAD.SendMessage("ShowMenuAD",nativeAD);
		}
	}

	public void HideMenu() {
		menuAD.SendMessage("HideMenuAD");
		this.gameObject.SetActive(false);
	}

}
