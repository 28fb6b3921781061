// Stand-in for Unity's UI (UnityEngine.UI), its events (UnityEngine.Events) and pointer interfaces
// (UnityEngine.EventSystems): Text, Image, Button with onClick, ScrollRect, CanvasGroup and CanvasRenderer.
// Nothing is drawn; the start program presses buttons by calling the pointer handlers and onClick.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class CanvasGroup : Behaviour
	{
		public float alpha = 1;
		public bool interactable = true, blocksRaycasts = true;
	}

	public class CanvasRenderer : Component
	{
		float alpha = 1;
		public void SetAlpha(float a) { alpha = a; }
		public float GetAlpha() { return alpha; }
	}

	public class Canvas : Behaviour
	{
		public int sortingOrder;
	}
}

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	/// <summary>
	/// Persistent listeners (a target object and a method name, as a scene wires them) are copied with their
	/// object; listeners added at run time are not, as in Unity.
	/// </summary>
	public abstract class UnityEventBase
	{
		internal List<KeyValuePair<Object, string>> persistent = new List<KeyValuePair<Object, string>>();
		public void AddPersistentListener(Object target, string methodName) { persistent.Add(new KeyValuePair<Object, string>(target, methodName)); }
		public int GetPersistentEventCount() { return persistent.Count; }
		public string GetPersistentMethodName(int index) { return persistent[index].Value; }
		public Object GetPersistentTarget(int index) { return persistent[index].Key; }
		protected void InvokePersistent(object arg, bool withArg)
		{
			foreach (var p in persistent.ToList())
				if (p.Key != null && !Engine.Invoke(p.Key, p.Value, arg, withArg))
					Debug.LogError("No method " + p.Value + " on " + p.Key);
		}
		internal UnityEventBase CopyPersistent()
		{
			var copy = (UnityEventBase)Activator.CreateInstance(GetType(), true);
			copy.persistent = persistent.ToList();
			return copy;
		}
		internal void Remap(Dictionary<Object, Object> map)
		{
			for (int i = 0; i < persistent.Count; i++)
			{
				Object to;
				if (persistent[i].Key != null && map.TryGetValue(persistent[i].Key, out to))
					persistent[i] = new KeyValuePair<Object, string>(to, persistent[i].Value);
			}
		}
	}

	public class UnityEvent : UnityEventBase
	{
		readonly List<UnityAction> listeners = new List<UnityAction>();
		public void AddListener(UnityAction call) { listeners.Add(call); }
		public void RemoveListener(UnityAction call) { listeners.Remove(call); }
		public void RemoveAllListeners() { listeners.Clear(); }
		public void Invoke()
		{
			InvokePersistent(null, false);
			foreach (UnityAction a in listeners.ToList())
			{
				try { a(); } catch (Exception e) { Engine.LogException(e); }
			}
		}
	}

	public class UnityEvent<T0> : UnityEventBase
	{
		readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
		public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
		public void RemoveListener(UnityAction<T0> call) { listeners.Remove(call); }
		public void RemoveAllListeners() { listeners.Clear(); }
		public void Invoke(T0 arg)
		{
			InvokePersistent(arg, true);
			foreach (UnityAction<T0> a in listeners.ToList())
			{
				try { a(arg); } catch (Exception e) { Engine.LogException(e); }
			}
		}
	}
}

namespace UnityEngine.EventSystems
{
	public class BaseEventData
	{
		public GameObject selectedObject;
	}
	public class PointerEventData : BaseEventData
	{
		public Vector2 position;
		public GameObject pointerPress;
		public PointerEventData(EventSystem system) { }
	}
	public class EventSystem : MonoBehaviour
	{
		public static EventSystem current;
	}
	public interface IEventSystemHandler { }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
	public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
	public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
	public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }

	public class UIBehaviour : MonoBehaviour { }

	/// <summary>Receives every pointer event; subclasses override the ones they need.</summary>
	public class EventTrigger : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler, IDeselectHandler
	{
		public virtual void OnPointerDown(PointerEventData eventData) { }
		public virtual void OnPointerUp(PointerEventData eventData) { }
		public virtual void OnPointerClick(PointerEventData eventData) { }
		public virtual void OnPointerEnter(PointerEventData eventData) { }
		public virtual void OnPointerExit(PointerEventData eventData) { }
		public virtual void OnDeselect(BaseEventData eventData) { }
	}

	/// <summary>
	/// Presses a UI object as a touch does: enter, down, up, click and exit to its handlers, then the
	/// Button's onClick when it is interactable.
	/// </summary>
	public static class ExecuteEvents
	{
		public static void Press(GameObject go)
		{
			var data = new PointerEventData(EventSystem.current) { pointerPress = go, selectedObject = go };
			var rt = go.transform as RectTransform;
			if (rt != null) data.position = rt.position;
			foreach (var h in go.GetComponents<IPointerEnterHandler>()) Safe(() => h.OnPointerEnter(data));
			foreach (var h in go.GetComponents<IPointerDownHandler>()) Safe(() => h.OnPointerDown(data));
			foreach (var h in go.GetComponents<IPointerUpHandler>()) Safe(() => h.OnPointerUp(data));
			foreach (var h in go.GetComponents<IPointerClickHandler>()) Safe(() => h.OnPointerClick(data));
			foreach (var h in go.GetComponents<IPointerExitHandler>()) Safe(() => h.OnPointerExit(data));
		}
		static void Safe(Action a)
		{
			try { a(); } catch (Exception e) { Engine.LogException(e); }
		}
	}
}

namespace UnityEngine.UI
{
	using UnityEngine.EventSystems;
	using UnityEngine.Events;

	public class Graphic : UIBehaviour
	{
		public Color color = Color.white;
		public bool raycastTarget = true;
		public CanvasRenderer canvasRenderer { get { return GetComponent<CanvasRenderer>() ?? gameObject.AddComponent<CanvasRenderer>(); } }
		public RectTransform rectTransform { get { return transform as RectTransform; } }
		/// <summary>Sets the renderer's alpha at once; the fade itself is not drawn.</summary>
		public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { canvasRenderer.SetAlpha(alpha); }
		public void SetNativeSize() { }
	}
	public class MaskableGraphic : Graphic { }

	public class Image : MaskableGraphic
	{
		public enum Type { Simple, Sliced, Tiled, Filled }
		public Sprite sprite;
		public Type type;
		public bool preserveAspect;
		public float fillAmount = 1;
	}

	public class RawImage : MaskableGraphic
	{
		public Texture2D texture;
	}

	public class Text : MaskableGraphic
	{
		public string text = "";
		public int fontSize = 14;
	}

	public class Selectable : UIBehaviour
	{
		public bool interactable = true;
		public Graphic targetGraphic;
		public Image image { get { return targetGraphic as Image ?? GetComponent<Image>(); } set { targetGraphic = value; } }
	}

	public class Button : Selectable, IPointerClickHandler, ICloneState
	{
		public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick = new ButtonClickedEvent();
		void ICloneState.AfterClone() { onClick = (ButtonClickedEvent)onClick.CopyPersistent(); }
		public void OnPointerClick(PointerEventData eventData)
		{
			if (interactable && isActiveAndEnabled) onClick.Invoke();
		}
	}

	public class ScrollRect : UIBehaviour, ICloneState
	{
		public class ScrollRectEvent : UnityEvent<Vector2> { }
		void ICloneState.AfterClone() { onValueChanged = (ScrollRectEvent)onValueChanged.CopyPersistent(); }
		public RectTransform content;
		public RectTransform viewport;
		public bool horizontal = true, vertical = true;
		public ScrollRectEvent onValueChanged = new ScrollRectEvent();
		Vector2 position;
		public Vector2 normalizedPosition
		{
			get { return position; }
			set { position = value; onValueChanged.Invoke(value); }
		}
		public float horizontalNormalizedPosition { get { return position.x; } set { normalizedPosition = new Vector2(value, position.y); } }
		public float verticalNormalizedPosition { get { return position.y; } set { normalizedPosition = new Vector2(position.x, value); } }
	}
}
