/*
 * Each LanguageManager is built under a chosen UI culture, and its texts are compared with the
 * keys of the English file.
 */
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using UnityEngine;
using Xunit;

/// <summary>LanguageManager's rules: the file of the system language, a missing key, line breaks, placeholders.</summary>
[Collection("engine")]
public class LanguageManagerTests
{
	static LanguageManager Texts(string culture)
	{
		CultureInfo before = CultureInfo.CurrentUICulture;
		try
		{
			// The culture is changed only while the manager is created, and the finally block
			// restores it, so later tests keep their own culture.
			CultureInfo.CurrentUICulture = new CultureInfo(culture);
			return ScriptableObject.CreateInstance<LanguageManager>();
		}
		finally { CultureInfo.CurrentUICulture = before; }
	}

	[Fact]
	public void AMissingKeyAnswersTheKeyLineBreaksAreMadeAndPlaceholdersFilled()
	{
		LanguageManager texts = Texts("en-US");
		Assert.Equal("no_such_text", texts.Get("no_such_text"));
		string howToPlay = texts.Get("how_to_play_text");
		Assert.Contains("\n", howToPlay);
		Assert.DoesNotContain("\\n", howToPlay);
		// The time format pads the seconds, so arguments 2 and 5 give "2:05".
		Assert.Contains("2:05", string.Format(texts.Get("board_time"), 2, 5));
	}

	[Fact]
	public void EachSystemLanguageGetsItsOwnTextsForEveryKeyAndAnyOtherGetsEnglish()
	{
		LanguageManager english = Texts("en-US");
		Assert.Equal(english.Get("dlg_new_deal"), Texts("zh-CN").Get("dlg_new_deal"));
		var keys = XDocument.Parse(((TextAsset)Resources.Load("Languages/en")).text).Root.Elements().Select(e => e.Name.LocalName).ToList();
		// This matches placeholders such as {0} or {1:00} and line breaks, which every translation
		// must keep in the same number.
		var placeholder = new Regex(@"\{\d[^}]*\}|\n");
		foreach (string culture in new[] { "fr-FR", "de-DE", "pt-BR", "es-ES", "vi-VN" })
		{
			LanguageManager texts = Texts(culture);
			Assert.NotEqual(english.Get("dlg_new_deal"), texts.Get("dlg_new_deal"));
			foreach (string key in keys)
			{
				Assert.NotEqual(key, texts.Get(key));
				Assert.Equal(placeholder.Matches(english.Get(key)).Select(m => m.Value).OrderBy(v => v),
					placeholder.Matches(texts.Get(key)).Select(m => m.Value).OrderBy(v => v));
			}
		}
	}
}
