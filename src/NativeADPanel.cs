/*
 * Shows a loaded native ad in a panel: the level controller's three new-game ad panels (center,
 * full page and card) and the bottom banner. ShowAD fills the title, social context and call to
 * action texts and the icon and cover images (loading those the ad has not fetched yet) and shows
 * the ad; HideAD hides it. The ad was registered for its impression and clicks when it was loaded,
 * on the impression object the level controller activates with the panel, so showing it here is
 * what the network counts.
 *
 * A new-game panel is a dialog that the level controller activates before ShowAD: it pops in, and
 * its close button (HideAD) deactivates it and calls NewGameNativeADDidHide on the level, which
 * lifts the mask and loads the next ad. Any other panel, such as the banner, stays active so that
 * it keeps receiving messages, and shows and hides adView instead; with no adView, HideAD there
 * changes nothing that shows, so the script can also sit on an object that only ever receives
 * HideAD (the win screen's result panel).
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using IxriTra;

public class NativeADPanel : MonoBehaviour
{
	[Header("Text:")]
	public Text title;
	public Text socialContext;
	public Text callToAction;

	[Header("Images:")]
	public Image iconImage;
	public Image coverImage;

	/// <summary>
	/// The part that shows the ad, a child of this panel; a new-game panel can leave it empty,
	/// since the whole panel is shown and hidden.
	/// </summary>
	public GameObject adView;

	private NativeAD nativeAD;

	private const float ANIMATION_DURATION = 0.2f;

	private void Awake ()
	{
		if (adView != null && adView != gameObject)
		{
			adView.SetActive(false);
		}
	}

	private void ShowAD (NativeAD ad)
	{
		if (ad == null)
		{
			return;
		}
		nativeAD = ad;

		SetText(title, ad.Title());
		SetText(socialContext, ad.SocialContext());
		SetText(callToAction, ad.CallToAction());
		if (iconImage != null)
		{
			iconImage.sprite = ad.IconImage();
		}
		if (coverImage != null)
		{
			coverImage.sprite = ad.CoverImage();
		}
		StopCoroutine("LoadImages");
		StartCoroutine("LoadImages", ad);

		if (adView != null && adView != gameObject)
		{
			adView.SetActive(true);
		}
		if (IsNewGamePanel())
		{
			transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
			transform.DOScale(new Vector3(1.1f, 1.1f, 1.1f), ANIMATION_DURATION / 2).OnComplete(() => {
				transform.DOScale(Vector3.one, ANIMATION_DURATION);
			});
		}
	}

	public void HideAD ()
	{
		nativeAD = null;
		StopCoroutine("LoadImages");

		if (adView != null && adView != gameObject)
		{
			adView.SetActive(false);
		}
		if (IsNewGamePanel())
		{
			gameObject.SetActive(false);
			LevelController.level.SendMessage("PlayCloseAudio");
			LevelController.level.SendMessage("NewGameNativeADDidHide");
		}
	}

	/// <summary>
	/// Fetches the icon and cover that the ad has not loaded yet and shows them, unless another ad
	/// has taken the panel meanwhile.
	/// </summary>
	private IEnumerator LoadImages (NativeAD ad)
	{
		if (iconImage != null && ad.IconImage() == null && !string.IsNullOrEmpty(ad.IconImageURL()))
		{
			IEnumerator load = ad.LoadIconImage(ad.IconImageURL());
			if (load != null)
			{
				yield return load;
			}
			if (ad == nativeAD)
			{
				iconImage.sprite = ad.IconImage();
			}
		}
		if (coverImage != null && ad.CoverImage() == null && !string.IsNullOrEmpty(ad.CoverImageURL()))
		{
			IEnumerator load = ad.LoadCoverImage(ad.CoverImageURL());
			if (load != null)
			{
				yield return load;
			}
			if (ad == nativeAD)
			{
				coverImage.sprite = ad.CoverImage();
			}
		}
	}

	private bool IsNewGamePanel ()
	{
		LevelController controller = LevelController.level != null ? LevelController.level.GetComponent<LevelController>() : null;
		if (controller == null)
		{
			return false;
		}
		return gameObject == controller.newGameADPanel
			|| gameObject == controller.newGameADPanel_Full
			|| gameObject == controller.newGameADPanel_Card;
	}

	private static void SetText (Text text, string value)
	{
		if (text != null)
		{
			text.text = value ?? string.Empty;
		}
	}
}
