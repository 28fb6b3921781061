// Stand-in for Unity's object model: Object, GameObject, Component, Behaviour and MonoBehaviour, with
// Unity's lifecycle (Awake, OnEnable, Start, OnDisable, OnDestroy), SetActive, SendMessage,
// Instantiate that clones a hierarchy and remaps references inside it, and Destroy at the end of the frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	[AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class HeaderAttribute : Attribute { public HeaderAttribute(string h) { } }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class RequireComponent : Attribute
	{
		public Type type;
		public RequireComponent(Type type) { this.type = type; }
	}

	public class Object
	{
		string objectName;
		internal bool destroyed;

		public virtual string name { get { return objectName; } set { objectName = value; } }

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = ReferenceEquals(a, null) || a.destroyed, bNull = ReferenceEquals(b, null) || b.destroyed;
			if (aNull || bNull) return aNull && bNull;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return o != null; }
		public override bool Equals(object o) { return o is Object ? this == (Object)o : (o == null && this == null); }
		public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
		/// <summary>
		/// The type part is the short type name, as in "Player (GameObject)". Unity prints the full
		/// name with its namespace, as in "Player (UnityEngine.GameObject)".
		/// </summary>
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		public static void Destroy(Object obj) { Destroy(obj, 0); }
		public static void Destroy(Object obj, float t)
		{
			if (obj == null) return;
			Engine.ScheduleDestroy(obj, Time.time + t);
		}
		public static void DestroyImmediate(Object obj) { if (obj != null) Engine.DestroyNow(obj); }
		[Obsolete] public static void DestroyObject(Object obj) { Destroy(obj); }
		public static void DontDestroyOnLoad(Object obj)
		{
			GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
			if (go != null) go.transform.root.gameObject.ownScene = SceneManagement.Scene.DontDestroy;
		}

		public static Object Instantiate(Object original) { return Engine.Clone(original, null, false); }
		public static Object Instantiate(Object original, Transform parent) { return Engine.Clone(original, parent, false); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			Object o = Engine.Clone(original, null, false);
			Transform t = o is GameObject ? ((GameObject)o).transform : ((Component)o).transform;
			t.position = position; t.rotation = rotation;
			return o;
		}
		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Instantiate((Object)original, parent); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Instantiate((Object)original, position, rotation); }
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfFlag = true;
		internal SceneManagement.Scene ownScene;
		public string tag = "Untagged";
		public int layer;

		public GameObject(string name, params Type[] types)
		{
			this.name = name;
			ownScene = SceneManagement.SceneManager.building;
			components.Add(IsUI(types) ? new RectTransform() : new Transform());
			components[0].gameObject = this;
			Engine.Register(this);
			foreach (Type t in types) AddComponent(t);
		}
		static bool IsUI(Type[] types)
		{
			return types.Any(t => t == typeof(RectTransform) || t.Namespace == "UnityEngine.UI" || t == typeof(CanvasRenderer));
		}

		public Transform transform { get { return (Transform)components[0]; } }
		public bool activeSelf { get { return activeSelfFlag; } }
		public bool activeInHierarchy { get { return !destroyed && activeSelfFlag && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
		public SceneManagement.Scene scene { get { return transform.root.gameObject.ownScene; } }

		public void SetActive(bool value)
		{
			if (activeSelfFlag == value) return;
			bool was = activeInHierarchy;
			activeSelfFlag = value;
			bool now = activeInHierarchy;
			if (was != now) Engine.ActivationChanged(this, now);
		}

		public Component AddComponent(Type type)
		{
			if (type == typeof(Transform)) return transform;
			if (type == typeof(RectTransform) && !(transform is RectTransform))
			{
				var rt = new RectTransform();
				rt.CopyPlacementFrom(transform);
				components[0] = rt; rt.gameObject = this;
				return rt;
			}
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(req.type) == null) AddComponent(req.type);
			Component c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = this;
			components.Add(c);
			Engine.ComponentAdded(c);
			return c;
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component GetComponent(Type type) { return components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed); }
		public T GetComponent<T>() { return (T)(object)components.FirstOrDefault(c => c is T && !c.destroyed); }
		public T[] GetComponents<T>() { return components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray(); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { return transform.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return transform.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return transform.GetComponentInParent<T>(); }

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!activeInHierarchy) return;
			bool received = false;
			foreach (Component c in components.ToArray())
				if (c is MonoBehaviour && !c.destroyed)
					received |= Engine.Invoke(c, methodName, value, true);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver on " + name);
		}

		public static GameObject Find(string path)
		{
			foreach (GameObject go in Engine.AllObjects())
				if (go.activeInHierarchy && (go.name == path || Transform.PathOf(go.transform).EndsWith("/" + path) || Transform.PathOf(go.transform) == path.TrimStart('/')))
					return go;
			return null;
		}
		public static GameObject FindGameObjectWithTag(string tag) { return FindWithTag(tag); }
		/// <summary>
		/// A tag that no object carries, including a tag that was never defined, gives null in this
		/// stub. Unity throws an exception for a tag that is not defined in the project.
		/// </summary>
		public static GameObject FindWithTag(string tag)
		{
			return Engine.AllObjects().FirstOrDefault(go => go.tag == tag && go.activeInHierarchy);
		}
	}

	public class Component : Object
	{
		internal GameObject owner;
		public GameObject gameObject { get { return owner; } internal set { owner = value; } }
		public Transform transform { get { return owner.transform; } }
		public override string name { get { return owner.name; } set { owner.name = value; } }
		public T GetComponent<T>() { return owner.GetComponent<T>(); }
		public T GetComponentInParent<T>() { return owner.GetComponentInParent<T>(); }
		public void SendMessage(string methodName) { owner.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { owner.SendMessage(methodName, value); }
	}

	public class Behaviour : Component
	{
		bool enabledFlag = true;
		public bool enabled
		{
			get { return enabledFlag; }
			set
			{
				if (enabledFlag == value) return;
				enabledFlag = value;
				if (gameObject != null && gameObject.activeInHierarchy) Engine.EnabledChanged(this, value);
			}
		}
		public bool isActiveAndEnabled { get { return enabledFlag && gameObject != null && gameObject.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started, enableCalled;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null) return null;
			if (!gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			return Engine.StartCoroutine(this, routine);
		}
		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = Engine.FindMethod(GetType(), methodName, value, false);
			if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			var routine = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
			Coroutine c = StartCoroutine(routine);
			if (c != null) c.methodName = methodName;
			return c;
		}
		public void StopCoroutine(string methodName) { Engine.StopCoroutines(this, c => c.methodName == methodName); }

		public static void print(object message) { Debug.Log(message); }
	}
}

namespace UnityEngine
{
	/// <summary>A data object outside the scene; CreateInstance calls its Awake and OnEnable as Unity does.</summary>
	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject
		{
			T o = (T)System.Activator.CreateInstance(typeof(T), true);
			Engine.Invoke(o, "Awake", null, false);
			Engine.Invoke(o, "OnEnable", null, false);
			return o;
		}
	}
}
