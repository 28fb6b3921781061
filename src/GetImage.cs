/*
 * Keeps the themes downloaded from the store. Each theme lives in its own folder under imagePath
 * (Store.SaveZip unpacks a theme's zip to imagePath + "/" + id), holding data.json (a ThemeDetails)
 * beside the card face, card back and background images it names. ReadImageFile lists the
 * downloaded themes for ThemeManager at launch; ParseThemeFiles joins a theme just downloaded into
 * ThemeManager's lists and the three theme panels.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class GetImage : MonoBehaviour
{
	public static GetImage getimage;

	/// <summary>
	/// Folder of the downloaded themes, one sub folder per theme id.
	/// </summary>
	public string imagePath;

	const string DATA_FILE = "data.json";

	void Awake()
	{
		getimage = this;

		imagePath = Application.persistentDataPath + "/themes";
		if (!Directory.Exists(imagePath))
			Directory.CreateDirectory(imagePath);
	}

	/// <summary>
	/// Reads data.json of every downloaded theme and hands the callback one ThemeConfigNode per
	/// theme, with the full paths of its images. Themes come oldest first, so that ThemeManager,
	/// inserting each at the front, puts the newest first as a download does.
	/// </summary>
	public IEnumerator ReadImageFile(ThemeConfigLoadCallback callback)
	{
		List<ThemeConfigNode> themeConfigs = new List<ThemeConfigNode>();

		if (Directory.Exists(imagePath))
		{
			List<string> folders = new List<string>(Directory.GetDirectories(imagePath));
			folders.Sort((a, b) => {
				int order = File.GetLastWriteTimeUtc(a + "/" + DATA_FILE).CompareTo(File.GetLastWriteTimeUtc(b + "/" + DATA_FILE));
				return order != 0 ? order : string.CompareOrdinal(a, b);
			});

			foreach (string item in folders)
			{
				string folder = item.Replace('\\', '/');
				ThemeDetails details = ReadThemeDetails(folder);
				if (details == null)
					continue;

				ThemeConfigNode node = new ThemeConfigNode();
				if (details.cardface != null)
				{
					node.cardFaceId = details.cardface.id;
					node.cardFacePath = folder + "/" + details.cardface.file;
				}
				if (details.cardback != null)
				{
					node.cardBackId = details.cardback.id;
					node.cardBackPath = folder + "/" + details.cardback.file;
				}
				if (details.bg != null)
				{
					node.backgroundId = details.bg.id;
					node.backgroundPath = folder + "/" + details.bg.file;
				}
				themeConfigs.Add(node);
			}
		}
		yield return null;

		if (callback != null)
		{
			callback(themeConfigs);
		}
	}

	public static byte[] GetImageByte(string path)
	{
		if (!File.Exists(path))
			return null;
		return File.ReadAllBytes(path);
	}

	/// <summary>
	/// The image file as a texture (its size taken from the file), or null when it is missing or no image.
	/// </summary>
	static Texture2D LoadTexture(string path, int width, int height)
	{
		byte[] bytes = GetImageByte(path);
		if (bytes == null)
			return null;
		Texture2D tex = new Texture2D(width, height);
		return tex.LoadImage(bytes) ? tex : null;
	}

	/// <summary>
	/// Joins the theme unpacked in folder: its card face, card back and background go to the front
	/// of ThemeManager's lists (after the default), each theme panel adds the new item, the lock
	/// masks follow their themes, and the store item shows as downloaded.
	/// </summary>
	public IEnumerator ParseThemeFiles(string folder)
	{
		folder = folder.Replace('\\', '/');
		ThemeDetails details = ReadThemeDetails(folder);
		if (details == null)
			yield break;

		ThemeManager manager = ThemeManager.manager;

		//card face: the whole sheet, sliced by ThemeManager
		if (details.cardface != null && !string.IsNullOrEmpty(details.cardface.id)
			&& !manager.cardFaceIdList.Contains(details.cardface.id))
		{
			Texture2D tex = LoadTexture(folder + "/" + details.cardface.file, 1872, 872);
			if (tex != null)
			{
				manager.cardFaceIdList.Insert(1, details.cardface.id);
				manager.cardfaces.Insert(1, tex);
				manager.JoinNewCardface(tex);
				if (CardThemePanel.cardThemePanel != null)
				{
					CardThemePanel.cardThemePanel.AddThemeCards();
				}
			}
		}
		yield return null;

		//card back
		if (details.cardback != null && !string.IsNullOrEmpty(details.cardback.id)
			&& !manager.cardBackIdList.Contains(details.cardback.id))
		{
			Texture2D tex = LoadTexture(folder + "/" + details.cardback.file, 144, 218);
			if (tex != null)
			{
				Sprite sp = Sprite.Create(tex, new Rect(0, 0, 144, 218), new Vector2(0.5f, 0.5f));
				manager.cardBackIdList.Insert(1, details.cardback.id);
				manager.cardbacks.Insert(1, sp);
				if (CardBackPanel.cardbackpanel != null)
				{
					CardBackPanel.cardbackpanel.AddThemeCardbacks();
				}
			}
		}
		yield return null;

		//background
		if (details.bg != null && !string.IsNullOrEmpty(details.bg.id)
			&& !manager.backgroundIdList.Contains(details.bg.id))
		{
			Texture2D tex = LoadTexture(folder + "/" + details.bg.file, 1080, 1920);
			if (tex != null)
			{
				Sprite sp = Sprite.Create(tex, new Rect(0, 0, 1080, 1920), new Vector2(0.5f, 0.5f));
				manager.backgroundIdList.Insert(1, details.bg.id);
				manager.backgrounds.Insert(1, sp);
				if (BackgroundThemePanel.backgroundthemepanel != null)
				{
					BackgroundThemePanel.backgroundthemepanel.AddThemeBg();
				}
			}
		}

		//the lists moved, so the lock masks move with their themes
		if (LevelController.level != null)
		{
			LevelController.level.SendMessage("OnLockMaskMove");
		}

		if (Store.store != null)
		{
			Store.store.IsDownloaded();
		}
	}

	/// <summary>
	/// The folder's data.json, or null when it is missing or unreadable.
	/// </summary>
	static ThemeDetails ReadThemeDetails(string folder)
	{
		string jsonPath = folder + "/" + DATA_FILE;
		if (!File.Exists(jsonPath))
			return null;

		try
		{
			return JsonUtility.FromJson<ThemeDetails>(File.ReadAllText(jsonPath));
		}
		catch (System.Exception e)
		{
			Debug.Log(e.ToString());
			return null;
		}
	}
}
