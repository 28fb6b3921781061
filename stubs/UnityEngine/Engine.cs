// Stand-in for the Unity player loop: it keeps every object, calls each behaviour's lifecycle messages in
// Unity's order, runs coroutines and the frames on a simulated clock, sends mouse messages to 2D colliders,
// clones hierarchies for Instantiate and destroys objects at the end of the frame. A start program
// (Player) builds the scenes and calls Step for each frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Step drives a frame: it finishes operations queued by Later, calls Start once per running
	/// behaviour, sends mouse messages, then FixedUpdate, Update, the AfterUpdate hook, coroutines,
	/// LateUpdate and OnGUI, and finally destroys what is due. Messages go through Invoke, which
	/// finds methods by reflection with a cache keyed on type, name and argument type. While
	/// Suspend is in force, Awake and OnEnable are queued in pendingAwake and run at the matching
	/// Resume, which is how Clone gives a copied hierarchy its Awake calls after its fields are
	/// remapped. A coroutine is a stack of enumerators, so a yielded IEnumerator runs nested inside
	/// its caller.
	/// </summary>
	public class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object waitingOn;
		internal float resumeAt;
		internal bool finished;
		internal string methodName;
	}

	public static class Engine
	{
		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<KeyValuePair<Object, float>> toDestroy = new List<KeyValuePair<Object, float>>();
		static readonly List<MonoBehaviour> pendingAwake = new List<MonoBehaviour>();
		static readonly List<AsyncOperation> operations = new List<AsyncOperation>();
		static int suspended;
		static GameObject mouseTarget;
		/// <summary>
		/// Run in every frame after the behaviours' Update and before coroutines resume, where a component's own
		/// Update would run (the tween engine hooks in here).
		/// </summary>
		public static event Action<float> AfterUpdate;
		/// <summary>Run by Reset, for stand-ins that keep their own state across frames.</summary>
		public static event Action Resetting;
		/// <summary>How many exceptions scripts have thrown; each is logged as Unity logs it.</summary>
		public static int ExceptionCount;

		public static IEnumerable<GameObject> AllObjects() { return objects.Where(o => !o.destroyed).ToList(); }
		internal static void Register(GameObject go) { objects.Add(go); }

		/// <summary>While suspended (a scene being built), Awake and OnEnable wait until Resume, as in a scene load.</summary>
		public static void Suspend() { suspended++; }
		public static void Resume()
		{
			if (--suspended > 0) return;
			var list = pendingAwake.ToList();
			pendingAwake.Clear();
			foreach (MonoBehaviour mb in list) if (mb.gameObject.activeInHierarchy && !mb.destroyed) Activate(mb);
		}

		/// <summary>Forgets every object: a new player start in the same process.</summary>
		public static void Reset()
		{
			objects.Clear(); coroutines.Clear(); toDestroy.Clear(); pendingAwake.Clear(); operations.Clear();
			SceneManagement.SceneManager.Reset(); PlayerPrefs.Reload();
			suspended = 0; mouseTarget = null; ExceptionCount = 0;
			Time.Reset(); Input.Reset(); Random.Reset();
			if (Resetting != null) Resetting();
		}

		internal static void ComponentAdded(Component c)
		{
			var mb = c as MonoBehaviour;
			if (mb != null && c.gameObject.activeInHierarchy) Activate(mb);
		}

		static void Activate(MonoBehaviour mb)
		{
			if (suspended > 0) { if (!pendingAwake.Contains(mb)) pendingAwake.Add(mb); return; }
			if (!mb.awoken) { mb.awoken = true; Invoke(mb, "Awake", null, false); }
			if (mb.enabled && !mb.enableCalled && !mb.destroyed && mb.gameObject.activeInHierarchy)
			{
				mb.enableCalled = true;
				Invoke(mb, "OnEnable", null, false);
			}
		}
		static void Deactivate(MonoBehaviour mb)
		{
			pendingAwake.Remove(mb);
			if (mb.enableCalled) { mb.enableCalled = false; Invoke(mb, "OnDisable", null, false); }
		}

		internal static void ActivationChanged(GameObject go, bool active)
		{
			foreach (Transform t in go.transform.SelfAndDescendants())
			{
				if (t != go.transform && !t.gameObject.activeSelf) continue;
				if (!t.gameObject.activeInHierarchy && active) continue;
				foreach (Component c in t.gameObject.components.ToList())
				{
					var mb = c as MonoBehaviour;
					if (mb == null || mb.destroyed) continue;
					if (active) Activate(mb);
					else { Deactivate(mb); StopCoroutines(mb, x => true); }
				}
			}
		}
		internal static void EnabledChanged(Behaviour b, bool enabled)
		{
			var mb = b as MonoBehaviour;
			if (mb == null) return;
			if (enabled) Activate(mb); else Deactivate(mb);
		}

		// ---- messages ----
		static readonly Dictionary<string, MethodInfo> methodCache = new Dictionary<string, MethodInfo>();
		internal static MethodInfo FindMethod(Type type, string name, object arg, bool withArg)
		{
			string key = type.FullName + "." + name + ":" + (withArg && arg != null ? arg.GetType().FullName : "-");
			MethodInfo found;
			if (methodCache.TryGetValue(key, out found)) return found;
			for (Type t = type; t != null && found == null; t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name != name) continue;
					ParameterInfo[] ps = m.GetParameters();
					if (ps.Length == 0 || (ps.Length == 1 && (arg == null ? !ps[0].ParameterType.IsValueType || ps[0].IsOptional : ps[0].ParameterType.IsInstanceOfType(arg))))
					{
						if (found == null || ps.Length > found.GetParameters().Length) found = m;
					}
				}
			methodCache[key] = found;
			return found;
		}

		/// <summary>Calls a method by name with at most one argument; exceptions are logged as Unity does.</summary>
		public static bool Invoke(object target, string name, object arg, bool withArg)
		{
			MethodInfo m = FindMethod(target.GetType(), name, arg, withArg);
			if (m == null) return false;
			object result = Call(target, m, m.GetParameters().Length == 0 ? null : new[] { arg ?? Missing(m) });
			var routine = result as IEnumerator;
			var mb = target as MonoBehaviour;
			if (routine != null && mb != null && mb.gameObject.activeInHierarchy) StartCoroutine(mb, routine);
			return true;
		}
		static object Missing(MethodInfo m)
		{
			ParameterInfo p = m.GetParameters()[0];
			return p.IsOptional ? p.DefaultValue : null;
		}
		static object Call(object target, MethodInfo m, object[] args)
		{
			try { return m.Invoke(target, args); }
			catch (TargetInvocationException e) { LogException(e.InnerException); return null; }
		}
		public static void LogException(Exception e)
		{
			ExceptionCount++;
			Debug.LogException(e);
		}

		// ---- coroutines ----
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			var c = new Coroutine { owner = owner };
			c.stack.Push(routine);
			coroutines.Add(c);
			Advance(c);
			return c;
		}
		internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
		{
			foreach (Coroutine c in coroutines.Where(c => c.owner == owner && which(c)).ToList())
			{
				c.finished = true;
				coroutines.Remove(c);
			}
		}
		static bool Waiting(Coroutine c)
		{
			object w = c.waitingOn;
			if (w == null) return false;
			if (w is WaitForSeconds) return Time.time < c.resumeAt;
			if (w is CustomYieldInstruction) return ((CustomYieldInstruction)w).keepWaiting;
			if (w is Coroutine) return !((Coroutine)w).finished;
			if (w is AsyncOperation) return !((AsyncOperation)w).isDone;
			return false;
		}
		static void Advance(Coroutine c)
		{
			while (!c.finished)
			{
				if (c.stack.Count == 0) { Finish(c); return; }
				IEnumerator top = c.stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { LogException(e); Finish(c); return; }
				if (c.finished) return;
				if (!more) { c.stack.Pop(); continue; }
				object y = top.Current;
				if (y is IEnumerator) { c.stack.Push((IEnumerator)y); continue; }
				c.waitingOn = y;
				if (y is WaitForSeconds) c.resumeAt = Time.time + ((WaitForSeconds)y).seconds;
				return;
			}
		}
		static void Finish(Coroutine c) { c.finished = true; coroutines.Remove(c); }
		static void RunCoroutines()
		{
			foreach (Coroutine c in coroutines.ToList())
			{
				if (c.finished || !c.owner.gameObject.activeInHierarchy) continue;
				if (Waiting(c)) continue;
				c.waitingOn = null;
				Advance(c);
			}
		}

		// ---- frames ----
		static IEnumerable<MonoBehaviour> Running()
		{
			return objects.Where(o => !o.destroyed && o.activeInHierarchy)
				.SelectMany(o => o.components.OfType<MonoBehaviour>())
				.Where(b => !b.destroyed && b.enabled && b.awoken).ToList();
		}

		/// <summary>An operation that completes at the start of the next frame.</summary>
		internal static AsyncOperation Later(AsyncOperation op) { operations.Add(op); return op; }

		/// <summary>Runs one frame of dt seconds of game time.</summary>
		public static void Step(float dt)
		{
			Time.Advance(dt);
			foreach (AsyncOperation op in operations.ToList())
			{
				operations.Remove(op);
				try { op.Finish(); } catch (Exception e) { LogException(e); }
			}
			foreach (MonoBehaviour b in Running())
				if (!b.started && !b.destroyed && b.isActiveAndEnabled) { b.started = true; Invoke(b, "Start", null, false); }
			MouseMessages();
			// FixedUpdate runs exactly once per Step whatever dt is, whereas Unity runs it on a
			// fixed timestep, zero or several times in a frame.
			foreach (MonoBehaviour b in Running()) if (b.isActiveAndEnabled) Invoke(b, "FixedUpdate", null, false);
			foreach (MonoBehaviour b in Running()) if (b.isActiveAndEnabled && b.started) Invoke(b, "Update", null, false);
			if (AfterUpdate != null)
			{
				try { AfterUpdate(dt); } catch (Exception e) { LogException(e); }
			}
			RunCoroutines();
			foreach (MonoBehaviour b in Running()) if (b.isActiveAndEnabled && b.started) Invoke(b, "LateUpdate", null, false);
			// OnGUI is called once per frame here, while Unity calls it once per GUI event, so
			// several times in a frame.
			foreach (MonoBehaviour b in Running()) if (b.isActiveAndEnabled) Invoke(b, "OnGUI", null, false);
			FlushDestroy();
			Input.EndFrame();
		}

		/// <summary>Sends OnApplicationPause to every active behaviour.</summary>
		public static void Pause(bool paused)
		{
			foreach (MonoBehaviour b in Running()) if (b.isActiveAndEnabled) Invoke(b, "OnApplicationPause", paused, true);
		}

		static void MouseMessages()
		{
			if (Input.GetMouseButtonDown(0))
			{
				mouseTarget = HitCollider(Camera.main == null ? (Vector3)Input.mousePosition : Camera.main.ScreenToWorldPoint(Input.mousePosition));
				if (mouseTarget != null) mouseTarget.SendMessage("OnMouseDown", SendMessageOptions.DontRequireReceiver);
			}
			else if (Input.GetMouseButton(0) && mouseTarget != null)
				mouseTarget.SendMessage("OnMouseDrag", SendMessageOptions.DontRequireReceiver);
			if (Input.GetMouseButtonUp(0) && mouseTarget != null)
			{
				mouseTarget.SendMessage("OnMouseUp", SendMessageOptions.DontRequireReceiver);
				mouseTarget = null;
			}
		}
		static GameObject HitCollider(Vector3 world)
		{
			return objects.Where(o => !o.destroyed && o.activeInHierarchy)
				.SelectMany(o => o.components.OfType<BoxCollider2D>())
				.Where(c => c.enabled && c.Contains(world))
				.OrderByDescending(c => { var r = c.GetComponent<SpriteRenderer>(); return r == null ? int.MinValue : r.sortingOrder; })
				.ThenBy(c => c.transform.position.z)
				.Select(c => c.gameObject).FirstOrDefault();
		}

		// ---- destroy ----
		internal static void ScheduleDestroy(Object obj, float at) { toDestroy.Add(new KeyValuePair<Object, float>(obj, at)); }
		static void FlushDestroy()
		{
			var due = toDestroy.Where(p => p.Value <= Time.time).ToList();
			foreach (var p in due) { toDestroy.Remove(p); DestroyNow(p.Key); }
		}
		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			var go = obj as GameObject;
			if (go != null)
			{
				foreach (Transform child in go.transform.children.ToList()) DestroyNow(child.gameObject);
				foreach (Component c in go.components.ToList()) DestroyComponent(c);
				if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
				go.destroyed = true;
				objects.Remove(go);
				return;
			}
			var comp = obj as Component;
			if (comp is Transform) { DestroyNow(comp.gameObject); return; }
			if (comp != null) { DestroyComponent(comp); comp.gameObject.components.Remove(comp); return; }
			obj.destroyed = true;
		}
		static void DestroyComponent(Component c)
		{
			var mb = c as MonoBehaviour;
			if (mb != null)
			{
				if (mb.enableCalled) { mb.enableCalled = false; Invoke(mb, "OnDisable", null, false); }
				if (mb.awoken) Invoke(mb, "OnDestroy", null, false);
				StopCoroutines(mb, x => true);
			}
			c.destroyed = true;
		}

		// ---- Instantiate ----
		internal static Object Clone(Object original, Transform parent, bool worldPositionStays)
		{
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null) { var copy = (Object)MemberwiseCloneOf(original); return copy; }
			var map = new Dictionary<Object, Object>();
			Suspend();
			GameObject clone;
			try
			{
				clone = CloneTree(source, map);
				clone.name = source.name + "(Clone)";
				clone.transform.parentTransform = null;
				if (parent != null) clone.transform.SetParent(parent, worldPositionStays);
				foreach (var pair in map) RemapFields(pair.Value, map);
				foreach (Transform t in clone.transform.SelfAndDescendants())
					foreach (MonoBehaviour mb in t.gameObject.components.OfType<MonoBehaviour>())
						if (t.gameObject.activeInHierarchy) pendingAwake.Add(mb);
			}
			finally { Resume(); }
			return original is GameObject ? clone : map[original];
		}

		static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
		{
			var go = new GameObject(source.name);
			go.tag = source.tag; go.layer = source.layer;
			go.activeSelfFlag = source.activeSelfFlag;
			go.components.Clear();
			map[source] = go;
			foreach (Component c in source.components)
			{
				if (c.destroyed) continue;
				Component copy = CloneComponent(c);
				copy.gameObject = go;
				go.components.Add(copy);
				map[c] = copy;
			}
			Transform src = source.transform, dst = go.transform;
			dst.children = new List<Transform>();
			foreach (Transform child in src.children.ToList())
			{
				if (child.destroyed) continue;
				GameObject childCopy = CloneTree(child.gameObject, map);
				childCopy.transform.parentTransform = dst;
				dst.children.Add(childCopy.transform);
			}
			return go;
		}

		static object MemberwiseCloneOf(object o)
		{
			return typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(o, null);
		}

		/// <summary>
		/// Engine components are copied whole; script components get a new instance (field initialisers run) with
		/// their serialised fields copied, as Unity copies a prefab.
		/// </summary>
		static Component CloneComponent(Component c)
		{
			Component copy;
			if (c.GetType().Assembly == typeof(Engine).Assembly)
			{
				// This is a shallow copy, so an array, list or other reference held by an engine
				// component stays shared with the original unless AfterClone replaces it, while
				// Unity gives the copy its own.
				copy = (Component)MemberwiseCloneOf(c);
				var cloneable = copy as ICloneState;
				if (cloneable != null) cloneable.AfterClone();
				return copy;
			}
			copy = (Component)Activator.CreateInstance(c.GetType(), true);
			((Behaviour)copy).enabled = ((Behaviour)c).enabled;
			foreach (FieldInfo f in AllFields(c.GetType()))
				if (Serialized(f)) f.SetValue(copy, CopyValue(f.GetValue(c)));
			return copy;
		}
		/// <summary>
		/// Arrays and lists are copied one level deep and any other object is returned as it is, so
		/// an instance of a [Serializable] class is shared between original and copy, where Unity
		/// gives the copy its own instance.
		/// </summary>
		static object CopyValue(object v)
		{
			if (v is Array) return ((Array)v).Clone();
			if (v is IList && v.GetType().IsGenericType)
			{
				var list = (IList)Activator.CreateInstance(v.GetType());
				foreach (object x in (IList)v) list.Add(x);
				return list;
			}
			if (v is UnityEngine.Events.UnityEventBase) return ((UnityEngine.Events.UnityEventBase)v).CopyPersistent();
			return v;
		}
		static bool Serialized(FieldInfo f)
		{
			if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
			if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) return false;
			Type t = f.FieldType;
			if (t.IsArray) t = t.GetElementType();
			else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) t = t.GetGenericArguments()[0];
			return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.Namespace == "UnityEngine"
				|| typeof(UnityEngine.Events.UnityEventBase).IsAssignableFrom(t) || t.IsDefined(typeof(SerializableAttribute), false);
		}
		static IEnumerable<FieldInfo> AllFields(Type type)
		{
			for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					yield return f;
		}
		static void RemapFields(Object o, Dictionary<Object, Object> map)
		{
			if (o is Transform || o is GameObject) return;
			foreach (FieldInfo f in AllFields(o.GetType()))
			{
				if (f.IsStatic || f.IsInitOnly) continue;
				object v = f.GetValue(o);
				if (v is Object)
				{
					Object to;
					if (map.TryGetValue((Object)v, out to)) f.SetValue(o, to);
				}
				else if (v is IList && !(v is string))
				{
					var list = (IList)v;
					for (int i = 0; i < list.Count; i++)
					{
						Object to;
						if (list[i] is Object && map.TryGetValue((Object)list[i], out to)) list[i] = to;
					}
				}
				else if (v is UnityEngine.Events.UnityEventBase) ((UnityEngine.Events.UnityEventBase)v).Remap(map);
			}
		}
	}

	/// <summary>An engine component whose copy needs its own state after Instantiate copies it.</summary>
	internal interface ICloneState { void AfterClone(); }
}
