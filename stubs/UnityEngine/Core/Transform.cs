// Engine stand-in: Transform with a real hierarchy (local and world position, rotation, scale), and RectTransform.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum Space { World, Self }

	public class Transform : Component, IEnumerable
	{
		Transform parentValue;
		internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition { get; set; }
		public Quaternion localRotation { get; set; } = Quaternion.identity;
		public Vector3 localScale { get; set; } = Vector3.one;

		internal void TakeOver(Transform old)
		{
			localPosition = old.localPosition; localRotation = old.localRotation; localScale = old.localScale;
			parentValue = old.parentValue;
			if (parentValue != null) parentValue.children[parentValue.children.IndexOf(old)] = this;
			children.AddRange(old.children);
			foreach (Transform c in children) c.parentValue = this;
			old.children.Clear();
		}

		public Transform parent { get { return parentValue; } set { SetParent(value, true); } }
		public void SetParent(Transform p) { SetParent(p, true); }
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == parentValue) return;
			Vector3 pos = position; Quaternion rot = rotation; Vector3 scale = lossyScale;
			bool wasActive = gameObject.activeInHierarchy;
			if (parentValue != null) parentValue.children.Remove(this); else Engine.RemoveRoot(gameObject);
			parentValue = p;
			if (p != null) p.children.Add(this); else Engine.AddRoot(gameObject);
			if (worldPositionStays)
			{
				position = pos; rotation = rot;
				Vector3 ps = p != null ? p.lossyScale : Vector3.one;
				localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
			bool nowActive = gameObject.activeInHierarchy;
			if (wasActive && !nowActive) Engine.Deactivating(gameObject, true);
			if (!wasActive && nowActive) Engine.Activated(gameObject);
		}
		static float Div(float a, float b) { return b == 0f ? a : a / b; }

		internal void AttachQuiet(Transform p) { Engine.RemoveRoot(gameObject); parentValue = p; p.children.Add(this); }
		public Transform root { get { Transform t = this; while (t.parentValue != null) t = t.parentValue; return t; } }
		public int childCount { get { return children.Count; } }
		/// <summary>
		/// An out-of-range index throws the list's ArgumentOutOfRangeException here; Unity throws a
		/// UnityException saying the child is out of bounds.
		/// </summary>
		public Transform GetChild(int index) { return children[index]; }
		public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }
		/// <summary>
		/// A transform with no parent keeps its place here; Unity moves root objects among the
		/// scene's roots.
		/// </summary>
		public void SetSiblingIndex(int index)
		{
			if (parentValue == null) return;
			parentValue.children.Remove(this);
			parentValue.children.Insert(Math.Max(0, Math.Min(index, parentValue.children.Count)), this);
		}
		public void SetAsFirstSibling() { SetSiblingIndex(0); }
		public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

		public Transform Find(string path)
		{
			Transform t = this;
			foreach (string part in path.Split('/'))
			{
				t = t.children.FirstOrDefault(c => c.name == part && !c.destroyed);
				if (t == null) return null;
			}
			return t;
		}
		public Transform FindChild(string path) { return Find(path); }

		public Vector3 position
		{
			get { return parentValue != null ? parentValue.TransformPoint(localPosition) : localPosition; }
			set { localPosition = parentValue != null ? parentValue.InverseTransformPoint(value) : value; }
		}
		public Quaternion rotation
		{
			get { return parentValue != null ? parentValue.rotation * localRotation : localRotation; }
			set { localRotation = parentValue != null ? Quaternion.Inverse(parentValue.rotation) * value : value; }
		}
		public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }
		/// <summary>
		/// Multiplies scales axis by axis and ignores the parent's rotation; Unity's lossyScale
		/// accounts for it under a rotated, unevenly scaled parent.
		/// </summary>
		public Vector3 lossyScale { get { return parentValue != null ? Vector3.Scale(parentValue.lossyScale, localScale) : localScale; } }
		public Vector3 up { get { return rotation * Vector3.up; } }

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 local = localPosition + localRotation * Vector3.Scale(localScale, p);
			return parentValue != null ? parentValue.TransformPoint(local) : local;
		}
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			if (parentValue != null) p = parentValue.InverseTransformPoint(p);
			Vector3 v = Quaternion.Inverse(localRotation) * (p - localPosition);
			return new Vector3(Div(v.x, localScale.x), Div(v.y, localScale.y), Div(v.z, localScale.z));
		}

		public void Translate(Vector3 v) { Translate(v, Space.Self); }
		public void Translate(Vector3 v, Space space) { position += space == Space.Self ? rotation * v : v; }
		public void Rotate(Vector3 euler) { Rotate(euler, Space.Self); }
		public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z), Space.Self); }
		public void Rotate(Vector3 euler, Space space)
		{
			if (space == Space.Self) localRotation = localRotation * Quaternion.Euler(euler);
			else rotation = Quaternion.Euler(euler) * rotation;
		}
	}

	public sealed class RectTransform : Transform
	{
		public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);
		/// <summary>
		/// Simply localPosition here; in Unity it is the pivot's offset from the anchor reference
		/// point, so anchors and parent size count.
		/// </summary>
		public Vector2 anchoredPosition { get { return localPosition; } set { localPosition = new Vector3(value.x, value.y, localPosition.z); } }
		public Vector3 anchoredPosition3D { get { return localPosition; } set { localPosition = value; } }
		public Vector2 offsetMin
		{
			get { return anchoredPosition - Vector2.Scale(sizeDelta, pivot); }
			set { Vector2 d = value - offsetMin; sizeDelta -= d; anchoredPosition += Vector2.Scale(d, Vector2.one - pivot); }
		}
		public Vector2 offsetMax
		{
			get { return anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot); }
			set { Vector2 d = value - offsetMax; sizeDelta += d; anchoredPosition += Vector2.Scale(d, pivot); }
		}
		/// <summary>
		/// Size is sizeDelta alone; Unity adds the parent's size times anchorMax minus anchorMin,
		/// so stretched anchors differ.
		/// </summary>
		public Rect rect { get { return new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y); } }
		public void GetWorldCorners(Vector3[] corners)
		{
			Rect r = rect;
			corners[0] = TransformPoint(new Vector3(r.xMin, r.yMin, 0));
			corners[1] = TransformPoint(new Vector3(r.xMin, r.yMax, 0));
			corners[2] = TransformPoint(new Vector3(r.xMax, r.yMax, 0));
			corners[3] = TransformPoint(new Vector3(r.xMax, r.yMin, 0));
		}
	}
}
