using UnityEngine;
using Xunit;

[Collection("engine")]
public class LanguageManagerTests
{
	[Fact]
	public void GetReadsEnglishTextsAndFallsBackToTheKey()
	{
		SystemLanguage before = Application.systemLanguage;
		try
		{
			// A language without its own file gets English.
			Application.systemLanguage = SystemLanguage.Chinese;
			LanguageManager texts = ScriptableObject.CreateInstance<LanguageManager>();
			Assert.Equal("New Deal", texts.Get("dlg_new_deal"));
			Assert.Equal("no_such_text", texts.Get("no_such_text"));
			Assert.Equal("Time: 2:05", string.Format(texts.Get("board_time"), 2, 5));
			Assert.StartsWith("Build four foundations, one for each suit, from Ace up to King.\n\nOn the tableau", texts.Get("how_to_play_text"));
		}
		finally
		{
			Application.systemLanguage = before;
		}
	}
}
