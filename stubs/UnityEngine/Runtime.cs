// Stand-in for Unity's runtime services: Time (a simulated clock advanced by the frames), Input (fed by the
// start program), Screen and Camera (1080 by 1920 pixels, orthographic size 9.6), Debug (standard error),
// Application, yield instructions and PlayerPrefs kept in a file in the data folder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static int frameCount { get; private set; }
		internal static void Advance(float dt) { deltaTime = dt; time += dt; frameCount++; }
		internal static void Reset() { time = 0; deltaTime = 0; frameCount = 0; }
	}

	public enum KeyCode { None, Escape }

	public static class Input
	{
		static Vector3 mouse;
		static bool held, down, up;
		static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		public static Vector3 mousePosition { get { return mouse; } }
		public static bool GetMouseButton(int button) { return button == 0 && held; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && down; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && up; }
		public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }

		/// <summary>Moves the pointer to a screen pixel; pressed says whether the button is now held.</summary>
		public static void SetMouse(Vector3 position, bool pressed)
		{
			mouse = position;
			if (pressed && !held) down = true;
			if (!pressed && held) up = true;
			held = pressed;
		}
		public static void PressKey(KeyCode key) { keysDown.Add(key); }
		internal static void EndFrame() { down = up = false; keysDown.Clear(); }
		internal static void Reset() { held = false; EndFrame(); }
	}

	public static class Screen
	{
		public static int width = 1080;
		public static int height = 1920;
		public static float dpi = 420;
	}

	public class Camera : Behaviour
	{
		public float orthographicSize = 9.6f;
		public static Camera main
		{
			get
			{
				GameObject go = GameObject.FindGameObjectWithTag("MainCamera");
				return go == null ? null : go.GetComponent<Camera>();
			}
		}
		float PixelsPerUnit { get { return Screen.height / (orthographicSize * 2); } }
		/// <summary>Screen pixels (origin bottom left) to world units; z is the distance from the camera.</summary>
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3(c.x + (p.x - Screen.width / 2f) / PixelsPerUnit, c.y + (p.y - Screen.height / 2f) / PixelsPerUnit, c.z + p.z);
		}
	}

	public static class Debug
	{
		/// <summary>Where log lines go; standard error unless the start program says otherwise.</summary>
		public static TextWriter output = Console.Error;
		static void Write(string level, object message)
		{
			lock (output) output.WriteLine("[unity" + level + "] " + message);
		}
		public static void Log(object message) { Write("", message); }
		public static void LogWarning(object message) { Write(" warning", message); }
		public static void LogError(object message) { Write(" error", message); }
		public static void LogException(Exception e) { Write(" exception", e); }
	}

	public enum RuntimePlatform { Android }
	public enum SystemLanguage { English, French, German, Portuguese, Spanish, Vietnamese }

	public static class Application
	{
		/// <summary>The data folder: the GAME_DATA_DIR setting, else "data" in the working folder.</summary>
		public static string persistentDataPath
		{
			get
			{
				string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
				if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Directory.GetCurrentDirectory(), "data");
				Directory.CreateDirectory(dir);
				return dir;
			}
		}
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		/// <summary>The machine's language (the current UI culture, which LANG sets), as a phone's follows its settings; English for any other.</summary>
		public static SystemLanguage systemLanguage
		{
			get
			{
				switch (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName)
				{
					case "fr": return SystemLanguage.French;
					case "de": return SystemLanguage.German;
					case "pt": return SystemLanguage.Portuguese;
					case "es": return SystemLanguage.Spanish;
					case "vi": return SystemLanguage.Vietnamese;
					default: return SystemLanguage.English;
				}
			}
		}
		public static bool isQuitting { get; private set; }
		public static void Quit() { isQuitting = true; Debug.Log("Application.Quit"); }
	}

	public class YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public abstract class CustomYieldInstruction
	{
		public abstract bool keepWaiting { get; }
	}
	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> predicate;
		public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
		public override bool keepWaiting { get { return !predicate(); } }
	}
	public sealed class WaitWhile : CustomYieldInstruction
	{
		readonly Func<bool> predicate;
		public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
		public override bool keepWaiting { get { return predicate(); } }
	}
	public class AsyncOperation : YieldInstruction
	{
		internal int doneFrame;
		internal Action onDone;
		public bool isDone { get { Finish(); return Time.frameCount >= doneFrame; } }
		internal AsyncOperation(Action onDone) { doneFrame = Time.frameCount + 1; this.onDone = onDone; }
		internal void Finish()
		{
			if (Time.frameCount < doneFrame || onDone == null) return;
			Action a = onDone; onDone = null; a();
		}
	}

	/// <summary>Kept in playerprefs.txt in the data folder, a key a line, written through on each change.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, string> values;
		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.txt"); } }
		static Dictionary<string, string> Values
		{
			get
			{
				if (values != null) return values;
				values = new Dictionary<string, string>();
				if (File.Exists(FilePath))
					foreach (string line in File.ReadAllLines(FilePath))
					{
						int tab = line.IndexOf('\t');
						if (tab > 0) values[Unescape(line.Substring(0, tab))] = Unescape(line.Substring(tab + 1));
					}
				return values;
			}
		}
		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n"); }
		static string Unescape(string s) { return s.Replace("\\n", "\n").Replace("\\t", "\t").Replace("\\\\", "\\"); }
		/// <summary>Reads the file again on next use (a new start over the same data folder).</summary>
		public static void Reload() { values = null; }
		public static void Save()
		{
			File.WriteAllLines(FilePath, Values.Select(p => Escape(p.Key) + "\t" + Escape(p.Value)));
		}
		static void Set(string key, string value) { Values[key] = value; Save(); }
		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void SetInt(string key, int value) { Set(key, "i" + value); }
		public static void SetString(string key, string value) { Set(key, "s" + value); }
		public static int GetInt(string key, int defaultValue = 0)
		{
			string v; int i;
			return Values.TryGetValue(key, out v) && v.StartsWith("i") && int.TryParse(v.Substring(1), out i) ? i : defaultValue;
		}
		public static string GetString(string key, string defaultValue = "")
		{
			string v;
			return Values.TryGetValue(key, out v) && v.StartsWith("s") ? v.Substring(1) : defaultValue;
		}
	}
}
