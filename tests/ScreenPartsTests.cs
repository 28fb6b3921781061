/*
 * Starts the game inside this process with Player.Runner and checks two screen parts. Each active
 * LocalizedText must show LanguageManager's text for its id. A ButtonTransition scales its button
 * by its magnification while held and back to one on release.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The screen parts the scenes carry, run as the game starts.</summary>
[Collection("engine")]
public class ScreenPartsTests
{
	[Fact]
	public void LabelsShowTheirTextsAndAButtonGrowsWhileHeld()
	{
		DataFolder.Fresh();
		var runner = new Player.Runner();
		runner.Start();
		runner.Wait(2);
		runner.Click("BottomBar/OptionsButton");
		runner.Wait(1);
		var labels = Engine.AllObjects().SelectMany(o => o.GetComponents<LocalizedText>()).Where(l => l.isActiveAndEnabled).ToList();
		Assert.NotEmpty(labels);
		Assert.All(labels, l => Assert.Equal(LanguageManager.Instance.Get(l.localizedID), l.GetComponent<Text>().text));

		runner.Key("escape");
		runner.Wait(1);
		GameObject play = Player.Runner.Find("BottomBar/PlayButton");
		var transition = play.GetComponent<ButtonTransition>();
		// The pointer calls take null event data, and only the resulting scale is checked.
		transition.OnPointerDown(null);
		runner.Wait(0.5f);
		Assert.Equal(Vector3.one * transition.magnification, play.transform.localScale);
		transition.OnPointerUp(null);
		runner.Wait(0.5f);
		Assert.Equal(Vector3.one, play.transform.localScale);
		Assert.Equal(0, Engine.ExceptionCount);
	}
}
