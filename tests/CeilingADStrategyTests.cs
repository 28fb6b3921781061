using System.Linq;
using IxriTra;
using UnityEngine;
using Xunit;

[Collection("engine")]
public class CeilingADStrategyTests
{
	public CeilingADStrategyTests() { DataFolder.Fresh(); }

	static ADConfig Level(params string[] keys)
	{
		return new ADConfig { ads = keys.Select(k => new AD(1, k, 0)).ToArray() };
	}

	static ADConfigs Levels(int count)
	{
		var all = new[] { Level("a1", "b1"), Level("a2", "b2", "c2"), Level("a3", "b3", "c3"), Level("a4") };
		// A level without ads, or with an empty list, is skipped.
		return new ADConfigs { ceiling_1 = all[0], ceiling_2 = all[1], ceiling_3 = all[2], ceiling_4 = count > 3 ? all[3] : null,
			ceiling_5 = new ADConfig { ads = new AD[0] }, ceiling_6 = new ADConfig() };
	}

	/// <summary>Each expected key may name alternatives, as "b3|c3", where the strategy picks at random.</summary>
	static void Expect(ADConfigs configs, params string[] keys)
	{
		ADConfig result = CeilingADStrategy.GetCeilingADConfig(configs);
		Assert.Equal(keys.Length, result.ads.Length);
		Assert.All(keys.Zip(result.ads), p => Assert.Contains(p.Second.key, p.First.Split('|')));
		Assert.Equal(Enumerable.Range(1, keys.Length), result.ads.Select(a => a.priority));
		Assert.Equal(keys.Length, result.load_type);
		Assert.Equal(1, result.enable);
	}

	[Fact]
	public void LastFilledLevelMovesTheWaterfall()
	{
		CeilingADStrategy.UpdateLastHighestFillAD(null);
		ADConfigs configs = Levels(4);
		// No fill known yet: the first ad of every level.
		Expect(configs, "a1", "a2", "a3", "a4");

		// Last ads of the two levels below, the first and one later ad of this one, the next level's first.
		CeilingADStrategy.UpdateLastHighestFillAD("c3");
		Expect(configs, "b1", "c2", "a3", "b3|c3", "a4");
		PlayerPrefs.Reload();
		Assert.Equal(2, PlayerPrefs.GetInt("ceiling_max_lvl_idx"));
		Assert.Equal(4, PlayerPrefs.GetInt("ceiling_total_level"));

		CeilingADStrategy.UpdateLastHighestFillAD("b1");
		CeilingADStrategy.UpdateLastHighestFillAD("not configured");
		Expect(configs, "a1", "b1", "a2");

		CeilingADStrategy.UpdateLastHighestFillAD("a4");
		Expect(configs, "c2", "c3", "a4");

		// A different number of levels starts again from the first ads.
		Expect(Levels(3), "a1", "a2", "a3");
	}

	[Fact]
	public void ExplicitCeilingConfigWins()
	{
		ADConfigs configs = Levels(4);
		configs.ceiling = Level("only");
		CeilingADStrategy.UpdateLastHighestFillAD("a2");
		Assert.Same(configs.ceiling, CeilingADStrategy.GetCeilingADConfig(configs));
	}
}
