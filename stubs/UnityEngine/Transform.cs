// Stand-in for Unity's Transform and RectTransform: the hierarchy, local and world placement (position and
// scale compose through the parents; rotation is kept as Euler angles), paths for Find, and sibling order.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform parentTransform;
		internal List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;
		public Vector3 localEulerAngles;

		internal void CopyPlacementFrom(Transform t)
		{
			parentTransform = t.parentTransform; children = t.children;
			localPosition = t.localPosition; localScale = t.localScale; localEulerAngles = t.localEulerAngles;
			if (parentTransform != null) parentTransform.children[parentTransform.children.IndexOf(t)] = this;
			foreach (Transform c in children) c.parentTransform = this;
		}

		public Transform parent { get { return parentTransform; } set { SetParent(value, true); } }
		public Transform root { get { return parentTransform == null ? this : parentTransform.root; } }
		public Transform GetChild(int index) { return children[index]; }
		public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }

		public Vector3 lossyScale
		{
			get { return parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale); }
		}
		public Vector3 position
		{
			get { return parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition); }
			set { localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
		}
		/// <summary>
		/// Only scale and position are applied here; Unity's TransformPoint also rotates the point
		/// by the transform's rotation.
		/// </summary>
		public Vector3 TransformPoint(Vector3 p) { return position + Vector3.Scale(lossyScale, p); }
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 s = lossyScale, d = p - position;
			return new Vector3(s.x == 0 ? 0 : d.x / s.x, s.y == 0 ? 0 : d.y / s.y, s.z == 0 ? 0 : d.z / s.z);
		}
		public Vector3 eulerAngles
		{
			// World angles here are the parent's Euler angles plus the local ones, which matches
			// Unity only for rotations about a single axis.
			get { return parentTransform == null ? localEulerAngles : parentTransform.eulerAngles + localEulerAngles; }
			set { localEulerAngles = parentTransform == null ? value : value - parentTransform.eulerAngles; }
		}
		public Quaternion rotation { get { return Quaternion.Euler(eulerAngles); } set { eulerAngles = value.eulerAngles; } }
		/// <summary>
		/// The angles are simply added here, whereas Unity composes the rotation as a quaternion in
		/// local space.
		/// </summary>
		public void Rotate(Vector3 euler) { localEulerAngles += euler; }
		public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z)); }

		public void SetParent(Transform p) { SetParent(p, true); }
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == parentTransform) return;
			Vector3 world = position, worldScale = lossyScale, worldEuler = eulerAngles;
			bool wasActive = gameObject.activeInHierarchy;
			if (parentTransform != null) parentTransform.children.Remove(this);
			parentTransform = p;
			if (p != null) p.children.Add(this);
			if (worldPositionStays)
			{
				position = world; eulerAngles = worldEuler;
				Vector3 ps = p == null ? Vector3.one : p.lossyScale;
				localScale = new Vector3(ps.x == 0 ? 0 : worldScale.x / ps.x, ps.y == 0 ? 0 : worldScale.y / ps.y, ps.z == 0 ? 0 : worldScale.z / ps.z);
			}
			bool nowActive = gameObject.activeInHierarchy;
			if (wasActive != nowActive) Engine.ActivationChanged(gameObject, nowActive);
		}

		public void SetSiblingIndex(int index)
		{
			// A root object has no sibling order in this stub, while Unity also orders root
			// objects within their scene.
			if (parentTransform == null) return;
			parentTransform.children.Remove(this);
			parentTransform.children.Insert(Math.Max(0, Math.Min(index, parentTransform.children.Count)), this);
		}
		public void SetAsFirstSibling() { SetSiblingIndex(0); }
		public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

		/// <summary>Finds a descendant by a slash separated path of names, inactive ones included.</summary>
		public Transform Find(string path)
		{
			Transform t = this;
			foreach (string part in path.Split('/'))
			{
				t = t.children.FirstOrDefault(c => c.gameObject.name == part && !c.destroyed);
				if (t == null) return null;
			}
			return t;
		}

		public static string PathOf(Transform t) { return t.parentTransform == null ? t.name : PathOf(t.parentTransform) + "/" + t.name; }

		internal IEnumerable<Transform> SelfAndDescendants()
		{
			yield return this;
			foreach (Transform c in children.ToList())
				foreach (Transform d in c.SelfAndDescendants()) yield return d;
		}
		public T GetComponentInChildren<T>(bool includeInactive = false) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			return SelfAndDescendants().Where(t => includeInactive || t.gameObject.activeInHierarchy)
				.SelectMany(t => t.gameObject.GetComponents<T>()).ToArray();
		}
		public new T GetComponentInParent<T>()
		{
			// Inactive objects are searched too, unlike Unity's GetComponentInParent without
			// includeInactive, which skips them.
			for (Transform t = this; t != null; t = t.parentTransform) { T c = t.gameObject.GetComponent<T>(); if (c != null) return c; }
			return default(T);
		}
	}

	/// <summary>
	/// A UI transform. Under a screen-space canvas its position is in screen pixels; its size is sizeDelta,
	/// and rect is that size around the pivot.
	/// </summary>
	public class RectTransform : Transform
	{
		public enum Edge { Left, Right, Top, Bottom }
		public Vector2 sizeDelta = new Vector2(100, 100);
		public Vector2 pivot = new Vector2(0.5f, 0.5f);

		public Rect rect { get { return new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y); } }
		/// <summary>Places the rect at inset from the parent's edge with the given size along that axis.</summary>
		public void SetInsetAndSizeFromParentEdge(Edge edge, float inset, float size)
		{
			var p = parentTransform as RectTransform;
			Rect pr = p != null ? p.rect : new Rect(0, 0, 0, 0);
			if (edge == Edge.Left || edge == Edge.Right)
			{
				sizeDelta.x = size;
				float left = edge == Edge.Left ? pr.xMin + inset : pr.xMax - inset - size;
				localPosition.x = left + pivot.x * size;
			}
			else
			{
				sizeDelta.y = size;
				float bottom = edge == Edge.Bottom ? pr.yMin + inset : pr.yMax - inset - size;
				localPosition.y = bottom + pivot.y * size;
			}
		}
		/// <summary>The rect in screen pixels.</summary>
		public Rect ScreenRect()
		{
			Vector3 p = position, s = lossyScale;
			Rect r = rect;
			return new Rect(p.x + r.x * s.x, p.y + r.y * s.y, r.width * s.x, r.height * s.y);
		}
	}
}
