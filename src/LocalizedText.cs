/*
 * Sets the attached Text to the LanguageManager string for localizedID on Start; a missing key
 * shows the ID itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocalizedText : MonoBehaviour
{
	public string localizedID = string.Empty;

	void Start()
	{
		LocalizeText ();
	}

	public void LocalizeText()
	{
		Text t = GetComponent<Text> ();
		if (t != null) {
			t.text = LanguageManager.Instance.Get (localizedID);
		}
	}
}
