/*
 * Loads one XML language file from Resources/Languages and looks up UI strings in it by XPath.
 * Instance creates the ScriptableObject on first use, and its Awake then loads the file that
 * matches the system language.
 */
using UnityEngine;
using System;
using System.Xml;

public class LanguageManager : ScriptableObject
{
	private static LanguageManager instance = null;
	private XmlDocument mainDoc = null;
	private XmlElement root = null;
	public static LanguageManager Instance { 
		get { 
			if (instance == null) {
				instance = ScriptableObject.CreateInstance <LanguageManager> ();
			}
			return instance; 
		} 
	}

	void Awake ()
	{
		LoadLanguage (GetLanguage ());	
	}

	void OnDestroy ()
	{
		mainDoc = null;
		root = null;
	}

	public void LoadLanguage (string language)
	{
		try {
			mainDoc = new XmlDocument ();
			// With no resolver, external entities and DTDs referenced by the file are not fetched.
			mainDoc.XmlResolver = null;
			var lanFile = Resources.Load ("Languages/" + language) as TextAsset;
			// If the file is missing, lanFile is null and the exception is only logged. root then
			// keeps its previous value, or stays null on first load, and Get returns every key
			// unchanged.
			mainDoc.LoadXml (lanFile.text);
			root = mainDoc.DocumentElement;
		} catch (Exception e) {
			Debug.Log (e.Message);
		}
	}

	/// <summary>
	/// path is an XPath relative to the root element. A missing node returns path itself, and
	/// literal backslash-n sequences become line breaks.
	/// </summary>
	public string Get (string path)
	{
		try {
			var node = root.SelectSingleNode (path);
			if (node == null) {
				return path;
			}
			var text = node.InnerText;
			text = text.Replace ("\\n", "\n");
			return text;
		} catch (Exception e) {
			Debug.Log (e.Message);
			return path;
		}
	}

	/// <summary>
	/// Any language not listed falls back to "en".
	/// </summary>
	public static string GetLanguage ()
	{
		switch (Application.systemLanguage) {
		case SystemLanguage.French:
			{
				return "fr";
			}
		case SystemLanguage.German:
			{
				return "de";
			}
		case SystemLanguage.Portuguese:
			{
				return "pt";
			}
		case SystemLanguage.Spanish:
			{
				return "es";
			}
		case SystemLanguage.Vietnamese:
			{
				return "vn";
			}
		default:
			{
				return "en";
			}
		}

	}

}
