/*
 * Attaches to a UI object and hands its pointer-down event to a delegate that receives the
 * pressed GameObject. Get returns the object's listener, adding one the first time.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class EventTriggerListener : EventTrigger
{
	public delegate void VoidDelegate(GameObject go);
	public VoidDelegate onDown;

	public static EventTriggerListener Get(GameObject go)
	{
		EventTriggerListener listener = go.GetComponent<EventTriggerListener>();
		if (listener == null) {
			listener = go.AddComponent<EventTriggerListener>();
		}
		return listener;
	}

	public override void OnPointerDown(PointerEventData eventData)
	{
		if (onDown != null) {
			onDown(gameObject);
		}
	}
}
