using System;
using System.IO;

/// <summary>Points the data folder at a new empty temp folder and forgets the cached preferences.</summary>
static class DataFolder
{
	public static string Fresh()
	{
		string dir = Path.Combine(Path.GetTempPath(), "rules-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", dir);
		UnityEngine.PlayerPrefs.Reload();
		// The analytics calls reach the host class by name, so its assembly must be loaded.
		GC.KeepAlive(typeof(com.elsafen.solitaire.UnityPlayerActivity).Assembly);
		return dir;
	}
}
