// The repeated set-up of scene objects: world sprites, UI rects (pixels from the parent's centre),
// texts, localized labels, buttons wired to the handler a script names, audio sources, particle
// systems, and prefabs kept under an inactive root of the scene so that their clones come out active.
// Art and sound are blank placeholders.
using System;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Player
{
	static class Kit
	{
		static Transform prefabs;

		/// <summary>The inactive root of the scene being built, where prefabs are kept.</summary>
		public static Transform Prefabs { get { return prefabs; } }

		/// <summary>Starts a scene: makes its inactive "Prefabs" root.</summary>
		public static void BeginScene()
		{
			var root = new GameObject("Prefabs");
			root.SetActive(false);
			prefabs = root.transform;
		}

		/// <summary>A blank image of w by h pixels.</summary>
		public static Sprite Sprite(string name, int w, int h, float pixelsPerUnit = 100)
		{
			var texture = new Texture2D(w, h) { name = name };
			return UnityEngine.Sprite.Create(texture, new Rect(0, 0, w, h), new Vector2(0.5f, 0.5f), pixelsPerUnit);
		}

		public static Sprite[] Sprites(string name, int count, int w, int h)
		{
			var sprites = new Sprite[count];
			for (int i = 0; i < count; i++) sprites[i] = Sprite(name + "_" + i, w, h);
			return sprites;
		}

		/// <summary>A world object at (x, y) in world units.</summary>
		public static GameObject Obj(string name, Transform parent, float x, float y, params Type[] types)
		{
			var go = new GameObject(name, types);
			if (parent != null) go.transform.SetParent(parent, false);
			go.transform.localPosition = new Vector3(x, y);
			return go;
		}

		/// <summary>A world sprite with a blank image of w by h pixels (100 a unit).</summary>
		public static SpriteRenderer SpriteObj(string name, Transform parent, float x, float y, int w, int h, int order = 0)
		{
			var renderer = Obj(name, parent, x, y, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
			renderer.sprite = Sprite(name, w, h);
			renderer.sortingOrder = order;
			return renderer;
		}

		/// <summary>A prefab: an active object under the scene's inactive root.</summary>
		public static GameObject Prefab(string name, params Type[] types)
		{
			return Obj(name, prefabs, 0, 0, types);
		}

		public static RectTransform PrefabUI(string name, float w, float h, params Type[] types)
		{
			return UI(name, prefabs, 0, 0, w, h, types);
		}

		/// <summary>A UI object at (x, y) pixels from its parent's centre, w by h pixels.</summary>
		public static RectTransform UI(string name, Transform parent, float x, float y, float w, float h, params Type[] types)
		{
			var all = new Type[types.Length + 1];
			all[0] = typeof(RectTransform);
			types.CopyTo(all, 1);
			var rect = (RectTransform)Obj(name, parent, x, y, all).transform;
			rect.sizeDelta = new Vector2(w, h);
			return rect;
		}

		/// <summary>A full-screen UI object with an image.</summary>
		public static GameObject Panel(string name, Transform parent, bool active = false)
		{
			GameObject go = Image(name, parent, 0, 0, 1080, 1920).gameObject;
			go.SetActive(active);
			return go;
		}

		public static Image Image(string name, Transform parent, float x, float y, float w, float h, params Type[] types)
		{
			return UI(name, parent, x, y, w, h, With(types, typeof(CanvasRenderer), typeof(Image))).GetComponent<Image>();
		}

		public static Text Text(string name, Transform parent, float x, float y, string text = "", float w = 600, float h = 80)
		{
			var t = UI(name, parent, x, y, w, h, typeof(CanvasRenderer), typeof(Text)).GetComponent<Text>();
			t.text = text;
			return t;
		}

		/// <summary>A static text that LanguageManager fills from its id.</summary>
		public static Text Label(string name, Transform parent, float x, float y, string id, float w = 600, float h = 80)
		{
			Text t = Text(name, parent, x, y, "", w, h);
			t.gameObject.AddComponent<LocalizedText>().localizedID = id;
			return t;
		}

		/// <summary>A button that grows while pressed, its click wired to target's method (none when target is null).</summary>
		public static Button Button(string name, Transform parent, float x, float y, float w, float h, Object target = null, string method = null, string labelId = null)
		{
			var b = Image(name, parent, x, y, w, h, typeof(Button), typeof(ButtonTransition)).GetComponent<Button>();
			if (target != null) b.onClick.AddPersistentListener(target, method);
			if (labelId != null) Label("Text", b.transform, 0, 0, labelId, w, h);
			return b;
		}

		/// <summary>A text child named "Text" that a script fills.</summary>
		public static Text Caption(Component button, string name = "Text")
		{
			var rect = (RectTransform)button.transform;
			return Text(name, button.transform, 0, 0, "", rect.sizeDelta.x, rect.sizeDelta.y);
		}

		public static AudioSource Audio(string name, Transform parent, string tag = null, bool loop = false)
		{
			GameObject go = Obj(name, parent, 0, 0, typeof(AudioSource));
			if (tag != null) go.tag = tag;
			var source = go.GetComponent<AudioSource>();
			source.clip = new AudioClip { name = name };
			source.loop = loop;
			return source;
		}

		/// <summary>A particle system; withRenderer adds the renderer whose sorting layer a script sets.</summary>
		public static ParticleSystem Particles(string name, Transform parent, float x, float y, bool withRenderer = false)
		{
			GameObject go = Obj(name, parent, x, y, typeof(ParticleSystem));
			if (withRenderer) go.AddComponent<Renderer>();
			return go.GetComponent<ParticleSystem>();
		}

		/// <summary>The hidden network error dialog of a screen; its button calls target's close method.</summary>
		public static GameObject NetErrorDialog(Transform parent, Object target, string method)
		{
			GameObject dialog = Image("NetErrorDlg", parent, 0, 0, 800, 500).gameObject;
			Label("MessageText", dialog.transform, 0, 60, "net_error", 700, 200);
			Button("CloseButton", dialog.transform, 0, -160, 300, 100, target, method, "close");
			dialog.SetActive(false);
			return dialog;
		}

		/// <summary>The hidden loading panel of a screen: a spinner and four dots that Loading animates.</summary>
		public static GameObject LoadingPanel(Transform parent)
		{
			GameObject panel = Panel("LoadingPanel", parent);
			var loading = panel.AddComponent<Loading>();
			loading.rotateObject = Image("Spinner", panel.transform, 0, 0, 160, 160).gameObject;
			loading.item1 = Image("Dot1", panel.transform, -40, 40, 30, 30);
			loading.item2 = Image("Dot2", panel.transform, 40, 40, 30, 30);
			loading.item3 = Image("Dot3", panel.transform, 40, -40, 30, 30);
			loading.item4 = Image("Dot4", panel.transform, -40, -40, 30, 30);
			return panel;
		}

		public static T Hidden<T>(T component) where T : Component
		{
			component.gameObject.SetActive(false);
			return component;
		}

		static Type[] With(Type[] extra, params Type[] first)
		{
			var all = new Type[first.Length + extra.Length];
			first.CopyTo(all, 0);
			extra.CopyTo(all, first.Length);
			return all;
		}
	}
}
