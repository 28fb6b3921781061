/*
 * Offers the remove-ads purchase from the play menu and the options dialog. The level controller
 * shows the remove-ads button together with those menus and hides it with them; the button appears
 * only while IAPHelper says the purchase is on offer. Tapping it pops up removeAdPanel over the
 * menu; the panel's buy button starts the purchase through IAPHelper (the host answers later with
 * OnBuyRemoveAdsResult to the level object) and its close button, or Escape through the level
 * controller, hides it again. Awake publishes the single instance, so this must sit on an object
 * that is active when the scene starts.
 */
using UnityEngine;
using DG.Tweening;

public class RemoveAD : MonoBehaviour
{
	public static RemoveAD removead;

	public GameObject removeAdButton;
	public GameObject removeAdPanel;

	private const float ANIMATION_DURATION = 0.2f;

	/// <summary>
	/// The level's dialog flag from before the panel opened. The panel opens over an open menu,
	/// so closing it gives the flag back instead of clearing it, and Escape still closes that
	/// menu afterwards.
	/// </summary>
	private bool wasShowingDialog;

	private void Awake ()
	{
		removead = this;
		removeAdButton.SetActive(false);
		removeAdPanel.SetActive(false);
	}

	public void ShowRemoveAdButton ()
	{
		removeAdButton.SetActive(IAPHelper.ShouldShowRemoveAds());
	}

	public void HideRemoveAdButton ()
	{
		removeAdButton.SetActive(false);
	}

	public void OnRemoveAdButtonClick ()
	{
		if (removeAdPanel.activeSelf)
		{
			return;
		}
		LevelController controller = LevelController.level.GetComponent<LevelController>();
		wasShowingDialog = controller.GetIsShowingDialog();
		LevelController.level.SendMessage("SetIsShowingDialog", true);
		LevelController.level.SendMessage("PlayPopAudio");

		removeAdPanel.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
		removeAdPanel.SetActive(true);
		removeAdPanel.transform.DOScale(new Vector3(1.1f, 1.1f, 1.1f), ANIMATION_DURATION / 2).OnComplete(() => {
			removeAdPanel.transform.DOScale(Vector3.one, ANIMATION_DURATION);
		});
		AnalyticsHelper.ReportPDEvent("iap", "remove_ads_open", string.Empty);
	}

	public void OnBuyButtonClick ()
	{
		AnalyticsHelper.ReportPDEvent("iap", "remove_ads_buy", string.Empty);
		IAPHelper.BuyRemoveAds();
		OnCloseButtonClick();
	}

	public void OnCloseButtonClick ()
	{
		if (!removeAdPanel.activeSelf)
		{
			return;
		}
		removeAdPanel.SetActive(false);
		LevelController.level.SendMessage("SetIsShowingDialog", wasShowingDialog);
		LevelController.level.SendMessage("PlayCloseAudio");
	}
}
