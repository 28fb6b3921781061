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
	}

	public class CanvasRenderer : Component
	{
		/// <summary>
		/// This does nothing here, whereas Unity sets the alpha the renderer draws with.
		/// </summary>
		public void SetAlpha(float a) { }
	}

	public class Canvas : Behaviour { }
}

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	/// <summary>
	/// Persistent listeners (a target object and a method name, as a scene wires them) are copied with their
	/// object; listeners added at run time are not, as in Unity.
	/// </summary>
	public abstract class UnityEventBase
	{
		internal List<KeyValuePair<Object, string>> persistent = new List<KeyValuePair<Object, string>>();
		public void AddPersistentListener(Object target, string methodName) { persistent.Add(new KeyValuePair<Object, string>(target, methodName)); }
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

	/// <summary>
	/// Listeners can't be added to or invoked on this stub, unlike Unity's UnityEvent&lt;T0&gt;,
	/// which has AddListener and Invoke.
	/// </summary>
	public class UnityEvent<T0> : UnityEventBase { }
}

namespace UnityEngine.EventSystems
{
	public class BaseEventData { }
	public class PointerEventData : BaseEventData
	{
		public Vector2 position;
	}
	public interface IEventSystemHandler { }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
	public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
	public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
	public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }

	public class UIBehaviour : MonoBehaviour { }

	/// <summary>Receives pointer presses; subclasses override the handler.</summary>
	public class EventTrigger : MonoBehaviour, IPointerDownHandler
	{
		/// <summary>
		/// This is empty here; Unity's EventTrigger implements every pointer handler and runs the
		/// entries of its triggers list.
		/// </summary>
		public virtual void OnPointerDown(PointerEventData eventData) { }
	}

	/// <summary>
	/// Presses a UI object as a touch does: enter, down, up, click and exit to its handlers, then the
	/// Button's onClick when it is interactable.
	/// </summary>
	public static class ExecuteEvents
	{
		public static void Press(GameObject go)
		{
			var data = new PointerEventData();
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
		public RectTransform rectTransform { get { return transform as RectTransform; } }
		/// <summary>
		/// This does nothing here, whereas Unity fades the graphic's alpha to the target over the
		/// duration.
		/// </summary>
		public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { }
	}
	public class MaskableGraphic : Graphic { }

	public class Image : MaskableGraphic
	{
		public enum Type { Simple, Sliced, Tiled, Filled }
		public Sprite sprite;
		public Type type;
		public float fillAmount = 1;
	}

	public class RawImage : MaskableGraphic
	{
		public Texture2D texture;
	}

	public class Text : MaskableGraphic
	{
		public string text = "";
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
		public bool vertical = true;
		public ScrollRectEvent onValueChanged = new ScrollRectEvent();
	}
}
