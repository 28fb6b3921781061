// Runs the game for Program and the tests: starts it as the host would, steps frames on the simulated
// clock, feeds Input from the player's commands and describes what the screen shows.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using com.elsafen.solitaire;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Player
{
	public class Runner
	{
		public const float FrameTime = 1f / 30;

		/// <summary>True once the game has asked to quit.</summary>
		public bool Quit { get { return Application.isQuitting; } }

		/// <summary>Starts the game over the data folder in GAME_DATA_DIR, as a launch of the app does.</summary>
		public void Start()
		{
			Engine.Reset();
			WWW.HostMap[HTTPClient.POKER] = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
			UnityPlayerActivity.OnCreate();
			Scenes.Register();
			Scenes.Boot();
			UnityPlayerActivity.OnGameStarted();
			Wait(1);
		}

		public void Frame() { Engine.Step(FrameTime); }

		public void Wait(float seconds)
		{
			for (float t = 0; t < seconds - FrameTime / 2 && !Quit; t += FrameTime) Frame();
		}

		/// <summary>A touch: the game reads Input, and the UI object under it, if any, is pressed as the event system does.</summary>
		public void Tap(float x, float y)
		{
			GameObject ui = UIAt(new Vector2(x, y));
			Input.SetMouse(new Vector3(x, y), true);
			Frame();
			Input.SetMouse(new Vector3(x, y), false);
			if (ui != null && ui.activeInHierarchy) ExecuteEvents.Press(ui);
			Frame();
		}

		/// <summary>
		/// The object that takes a press at screen pixel p: the last drawn raycast target whose rect holds p
		/// (later in the hierarchy draws on top), or its nearest parent with a pointer handler.
		/// </summary>
		static GameObject UIAt(Vector2 p)
		{
			Graphic top = null;
			foreach (GameObject root in Engine.AllObjects().Where(o => o.transform.parent == null && o.activeInHierarchy))
				foreach (Graphic g in root.GetComponentsInChildren<Graphic>())
					if (g.raycastTarget && g.enabled && g.rectTransform != null && g.rectTransform.ScreenRect().Contains(p)) top = g;
			for (Transform t = top == null ? null : top.transform; t != null; t = t.parent)
				if (t.GetComponent<IPointerClickHandler>() != null || t.GetComponent<IPointerDownHandler>() != null) return t.gameObject;
			return null;
		}

		public void Drag(float x1, float y1, float x2, float y2)
		{
			const int steps = 6;
			Input.SetMouse(new Vector3(x1, y1), true);
			Frame();
			for (int i = 1; i <= steps; i++)
			{
				Input.SetMouse(new Vector3(x1 + (x2 - x1) * i / steps, y1 + (y2 - y1) * i / steps), true);
				Frame();
			}
			Input.SetMouse(new Vector3(x2, y2), false);
			Frame();
		}

		/// <summary>Presses the active UI object at a hierarchy path (names joined by '/').</summary>
		public void Click(string path)
		{
			GameObject go = Find(path);
			if (go == null) throw new ArgumentException("no active object at " + path);
			ExecuteEvents.Press(go);
			Frame();
		}

		/// <summary>The first active object whose hierarchy path is PATH or ends with "/PATH".</summary>
		public static GameObject Find(string path)
		{
			path = path.Trim('/');
			return Engine.AllObjects().FirstOrDefault(o => o.activeInHierarchy
				&& (PathOf(o.transform) == path || PathOf(o.transform).EndsWith("/" + path)));
		}

		public void Key(string key)
		{
			if (key != "escape") throw new ArgumentException("unknown key " + key);
			Input.PressKey(KeyCode.Escape);
			Frame();
		}

		public void Pause(bool paused)
		{
			Engine.Pause(paused);
			Frame();
		}

		/// <summary>Runs one command line and returns what it prints.</summary>
		public string Execute(string line)
		{
			string[] w = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			if (w.Length == 0 || w[0].StartsWith("#")) return null;
			Func<int, float> num = i => float.Parse(w[i], CultureInfo.InvariantCulture);
			try
			{
				switch (w[0])
				{
					case "tap": Tap(num(1), num(2)); break;
					case "drag": Drag(num(1), num(2), num(3), num(4)); break;
					case "click": Click(line.Trim().Substring(5).Trim()); break;
					case "key": Key(w[1]); break;
					case "wait": Wait(num(1)); break;
					case "pause": Pause(true); break;
					case "resume": Pause(false); break;
					case "screen": return Screen();
					default: return "unknown command: " + line + "\n";
				}
			}
			catch (Exception e) when (e is ArgumentException || e is FormatException || e is IndexOutOfRangeException)
			{
				return "error: " + e.Message + "\n";
			}
			return null;
		}

		static string PathOf(Transform t) { return Transform.PathOf(t); }

		/// <summary>
		/// Each open panel, each active Text, each option switch (on or off), each hint highlight, each card of the
		/// table and the theme ids in use, then a line "--".
		/// </summary>
		public string Screen()
		{
			var sb = new StringBuilder();
			var active = Engine.AllObjects().Where(o => o.activeInHierarchy).ToList();
			foreach (GameObject go in active.Where(IsPanel))
				sb.Append("panel ").Append(PathOf(go.transform)).Append('\n');
			foreach (Text text in active.SelectMany(o => o.GetComponents<Text>()).Where(t => t.enabled && !string.IsNullOrEmpty(t.text)))
				sb.Append("text ").Append(PathOf(text.transform)).Append(": ").Append(text.text.Replace("\n", "\\n")).Append('\n');
			foreach (Button b in active.SelectMany(o => o.GetComponents<Button>()).Where(b => b.image != null && b.image.sprite != null && (b.image.sprite.name ?? "").StartsWith("switch_")))
				sb.Append("switch ").Append(PathOf(b.transform)).Append(": ").Append(b.image.sprite.name.Substring("switch_".Length)).Append('\n');
			foreach (Highlight h in active.SelectMany(o => o.GetComponents<Highlight>()))
				sb.Append(string.Format(CultureInfo.InvariantCulture, "highlight at ({0:F2}, {1:F2})\n", h.transform.position.x, h.transform.position.y));
			foreach (Card card in Cards())
			{
				Vector3 p = card.obj.transform.position;
				var renderer = card.obj.GetComponent<SpriteRenderer>();
				sb.Append("card ").Append(card.revealed ? Name(card) : "back")
					.Append(string.Format(CultureInfo.InvariantCulture, " at ({0:F2}, {1:F2}) order {2}", p.x, p.y, renderer == null ? 0 : renderer.sortingOrder));
				if (renderer != null && renderer.sprite != null) sb.Append(" sprite ").Append(renderer.sprite.name);
				sb.Append('\n');
			}
			if (ThemeManager.manager != null)
				sb.Append("theme face ").Append(Field(ThemeManager.manager, "cardFaceId")).Append(" back ").Append(Field(ThemeManager.manager, "cardBackId"))
					.Append(" background ").Append(Field(ThemeManager.manager, "backgroundId")).Append('\n');
			return sb.Append("--\n").ToString();
		}

		static object Field(object o, string name)
		{
			return o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);
		}

		static bool IsPanel(GameObject go)
		{
			string n = go.name.Replace("(Clone)", "");
			return n.EndsWith("Panel") || n.EndsWith("Dialog") || n.EndsWith("Dlg") || n.EndsWith("Menu") || n.EndsWith("Box");
		}

		public static string Name(Card card)
		{
			string[] values = { "?", "A", "2", "3", "4", "5", "6", "7", "8", "9", "10", "J", "Q", "K" };
			return values[card.value] + " of " + card.suit.ToString().ToLowerInvariant() + "s";
		}

		/// <summary>The cards on the table, from LevelController's own list.</summary>
		public static List<Card> Cards()
		{
			GameObject level = LevelController.level;
			if (level == null) return new List<Card>();
			var cards = Field(level.GetComponent<LevelController>(), "cards") as List<Card>;
			return cards == null ? new List<Card>() : cards.Where(c => c.obj != null).ToList();
		}
	}
}
