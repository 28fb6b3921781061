using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The screen parts the scenes carry, each on the object it was made for, run as the game starts.</summary>
[Collection("engine")]
public class ScreenPartsTests
{
	[Fact]
	public void EachScreenPartSitsWhereItFitsAndRuns()
	{
		DataFolder.Fresh();
		var runner = new Player.Runner();
		runner.Start();
		runner.Wait(2);
		Func<Type, MonoBehaviour[]> all = t => Engine.AllObjects().SelectMany(o => o.GetComponents<MonoBehaviour>()).Where(t.IsInstanceOfType).ToArray();

		Assert.Contains(all(typeof(AspectFillScreen)), p => p.GetComponent<SpriteRenderer>() != null);
		Assert.Contains(all(typeof(FillWidthUI)), p => p.name == "BottomBar");
		Assert.NotEmpty(all(typeof(FillWidth)));
		Assert.All(all(typeof(ButtonTransition)), p => Assert.NotNull(p.GetComponent<Button>()));
		Assert.NotEmpty(all(typeof(Loading)));
		Assert.Contains(all(typeof(FloatingAnim)), p => p.name == "FloatingVideoButton");
		Assert.Contains(all(typeof(AutoCollectAnimation)), p => p.transform.parent.name == "AutoCollectButton");
		runner.Click("BottomBar/OptionsButton");
		runner.Wait(1);
		var labels = all(typeof(LocalizedText)).Cast<LocalizedText>().Where(l => l.isActiveAndEnabled).ToList();
		Assert.NotEmpty(labels);
		Assert.All(labels, l => Assert.Equal(LanguageManager.Instance.Get(l.localizedID), l.GetComponent<Text>().text));

		runner.Key("escape");
		runner.Wait(1);
		GameObject play = Player.Runner.Find("BottomBar/PlayButton");
		UnityEngine.EventSystems.ExecuteEvents.Press(play);
		runner.Wait(0.5f);
		Assert.Equal(Vector3.one, play.transform.localScale);
		Assert.Equal(0, Engine.ExceptionCount);
	}
}
