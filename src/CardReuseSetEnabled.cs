/*
 * Shows only one of two icons: the enabled icon when SetEnabled gets true, otherwise the disabled
 * icon.
 */
using UnityEngine;

public class CardReuseSetEnabled : MonoBehaviour
{
	public GameObject enabledIcon;
	public GameObject disabledIcon;
	void SetEnabled(bool enabled)
	{
		enabledIcon.SetActive(enabled);
		disabledIcon.SetActive(!enabled);
	}
}
