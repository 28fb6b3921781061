// Builds, in code, the scenes the engine would load: what the scripts read from them.
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Player
{
	public static class Scenes
	{
		public static void Register()
		{
		}

		/// <summary>What the loading screen does before the table: counts the launch and loads the themes.</summary>
		public static void Boot()
		{
		}
	}
}
