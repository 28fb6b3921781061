/*
 * One theme in the store's list. Store names the item after the theme's thumbnail URL, wires its
 * Button itself and sends it "LoadImage" with the theme's id: the item downloads the thumbnail and
 * shows it on its Image, and a theme already downloaded hides its "Bottom" and "DownLoad" marks as
 * Store.IsDownloaded does after a download.
 */
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class StoreThemeItem : MonoBehaviour
{
	void LoadImage(string themeId)
	{
		if (GetImage.getimage != null
			&& File.Exists(GetImage.getimage.imagePath + "/" + themeId + "/data.json"))
		{
			ShowDownloaded();
		}
		StartCoroutine(DownloadThumbnail(gameObject.name));
	}

	IEnumerator DownloadThumbnail(string url)
	{
		if (string.IsNullOrEmpty(url))
			yield break;

		WWW www = new WWW(url);
		yield return www;

		if (!string.IsNullOrEmpty(www.error))
		{
			Debug.Log("thumbnail " + url + ": " + www.error);
			yield break;
		}

		Texture2D tex = www.texture;
		if (tex == null || tex.width <= 0 || tex.height <= 0)
			yield break;

		Image image = GetComponent<Image>();
		if (image != null)
		{
			image.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
		}
	}

	void ShowDownloaded()
	{
		Transform bottom = transform.Find("Bottom");
		if (bottom != null)
			bottom.gameObject.SetActive(false);
		Transform download = transform.Find("DownLoad");
		if (download != null)
			download.gameObject.SetActive(false);
	}
}
