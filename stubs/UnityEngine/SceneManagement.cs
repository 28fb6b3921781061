// Stand-in for Unity's SceneManagement: scenes are built in code by builders that the start program
// registers by name; loading runs the builder on the next frame, unloading destroys the scene's objects.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public struct Scene
	{
		public string name { get; internal set; }
		public GameObject[] GetRootGameObjects()
		{
			string n = name;
			return Engine.AllObjects().Where(o => o.transform.parent == null && o.scene.name == n).ToArray();
		}
		internal static readonly Scene DontDestroy = new Scene { name = "DontDestroyOnLoad" };
	}

	public static class SceneManager
	{
		static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>(StringComparer.OrdinalIgnoreCase);
		internal static readonly List<string> loaded = new List<string>();
		internal static Scene building;

		/// <summary>Registers the code that builds a scene's objects.</summary>
		public static void Register(string name, Action build) { builders[name] = build; }

		/// <summary>Builds a scene now: its objects wake together once all exist, as in a scene load.</summary>
		public static void Load(string name)
		{
			Action build;
			if (!builders.TryGetValue(name, out build)) throw new ArgumentException("Scene '" + name + "' couldn't be loaded because it has not been registered");
			Scene previous = building;
			building = new Scene { name = name };
			loaded.Add(name);
			Engine.Suspend();
			try { build(); }
			finally { building = previous; Engine.Resume(); }
		}

		/// <summary>Matches names without regard to case.</summary>
		public static Scene GetSceneByName(string name)
		{
			string found = loaded.FirstOrDefault(n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase));
			return new Scene { name = found };
		}
		public static void LoadScene(string name, LoadSceneMode mode = LoadSceneMode.Single)
		{
			if (mode == LoadSceneMode.Single) foreach (string n in loaded.ToList()) Unload(n, true);
			Load(name);
		}
		public static AsyncOperation LoadSceneAsync(string name, LoadSceneMode mode = LoadSceneMode.Single)
		{
			return Engine.Later(new AsyncOperation(() => LoadScene(name, mode)));
		}
		public static AsyncOperation UnloadSceneAsync(Scene scene)
		{
			string n = scene.name;
			if (n == null) { Debug.LogError("Scene to unload is invalid"); return null; }
			return Engine.Later(new AsyncOperation(() => Unload(n, false)));
		}
		static void Unload(string name, bool now)
		{
			foreach (GameObject root in new Scene { name = name }.GetRootGameObjects())
				if (now) Object.DestroyImmediate(root); else Engine.DestroyNow(root);
			loaded.Remove(name);
		}
		internal static void Reset() { loaded.Clear(); building = new Scene(); }
	}
}
