// Stand-in for the Unity engine's Transform and RectTransform (UnityEngine), written for this project: the
// parent/child tree and local/world position, rotation and scale, with Find, GetChild, enumeration of the
// children, Translate, Rotate, LookAt and the point/direction conversions.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		Vector3 m_localPosition = Vector3.zero;
		Quaternion m_localRotation = Quaternion.identity;
		Vector3 m_localScale = Vector3.one;
		Transform m_parent;
		readonly List<Transform> m_children = new List<Transform>();

		protected internal Transform() { }

		internal List<Transform> children { get { return m_children; } }

		// Moves the tree links and local values of old into this (RectTransform replacing a Transform).
		internal void TakeOver(Transform old)
		{
			m_localPosition = old.m_localPosition;
			m_localRotation = old.m_localRotation;
			m_localScale = old.m_localScale;
			m_parent = old.m_parent;
			if (m_parent != null)
			{
				int i = m_parent.m_children.IndexOf(old);
				if (i >= 0) m_parent.m_children[i] = this;
			}
			foreach (Transform c in old.m_children)
			{
				c.m_parent = this;
				m_children.Add(c);
			}
			old.m_children.Clear();
			old.m_parent = null;
		}

		// ---- local values ----

		public Vector3 localPosition
		{
			get { return m_localPosition; }
			set { m_localPosition = value; }
		}

		public Quaternion localRotation
		{
			get { return m_localRotation; }
			set { m_localRotation = Quaternion.Normalize(value); }
		}

		public Vector3 localScale
		{
			get { return m_localScale; }
			set { m_localScale = value; }
		}

		public Vector3 localEulerAngles
		{
			get { return m_localRotation.eulerAngles; }
			set { m_localRotation = Quaternion.Euler(value); }
		}

		// ---- world values ----

		public Vector3 position
		{
			get { return m_parent == null ? m_localPosition : m_parent.TransformPoint(m_localPosition); }
			set { m_localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return m_parent == null ? m_localRotation : m_parent.rotation * m_localRotation; }
			set { localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		// Product of the scales up the tree (exact without rotated non-uniform scales).
		public Vector3 lossyScale
		{
			get { return m_parent == null ? m_localScale : Vector3.Scale(m_parent.lossyScale, m_localScale); }
		}

		public Vector3 forward
		{
			get { return rotation * Vector3.forward; }
			set { rotation = Quaternion.LookRotation(value); }
		}

		public Vector3 up
		{
			get { return rotation * Vector3.up; }
			set { rotation = Quaternion.FromToRotation(Vector3.up, value); }
		}

		public Vector3 right
		{
			get { return rotation * Vector3.right; }
			set { rotation = Quaternion.FromToRotation(Vector3.right, value); }
		}

		// ---- tree ----

		public Transform parent
		{
			get { return m_parent; }
			set { SetParent(value, true); }
		}

		public Transform root
		{
			get
			{
				Transform t = this;
				while (t.m_parent != null) t = t.m_parent;
				return t;
			}
		}

		public int childCount { get { return m_children.Count; } }

		public void SetParent(Transform parent) { SetParent(parent, true); }

		public void SetParent(Transform parent, bool worldPositionStays)
		{
			if (parent == m_parent) return;
			for (Transform p = parent; p != null; p = p.m_parent)
			{
				if (p == this)
				{
					Debug.LogError("Cannot set the parent of " + name + " to one of its own children.");
					return;
				}
			}
			Vector3 worldPos = position;
			Quaternion worldRot = rotation;
			Vector3 worldScale = lossyScale;
			if (m_parent != null) m_parent.m_children.Remove(this);
			m_parent = parent;
			if (parent != null) parent.m_children.Add(this);
			if (worldPositionStays)
			{
				position = worldPos;
				rotation = worldRot;
				if (parent != null)
				{
					Vector3 ps = parent.lossyScale;
					m_localScale = new Vector3(Div(worldScale.x, ps.x), Div(worldScale.y, ps.y), Div(worldScale.z, ps.z));
				}
				else m_localScale = worldScale;
			}
			if (gameObject != null) EngineLoop.ParentChanged(gameObject);
		}

		static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

		/// <summary>
		/// An index out of range throws ArgumentOutOfRangeException in this stub; Unity throws
		/// UnityException with the same "Transform child out of bounds" message, so a catch written
		/// for one type does not catch the other.
		/// </summary>
		public Transform GetChild(int index)
		{
			if (index < 0 || index >= m_children.Count) throw new ArgumentOutOfRangeException("index", "Transform child out of bounds");
			return m_children[index];
		}

		// Child by name, or by path "a/b/c" relative to this transform (inactive children included).
		public Transform Find(string name)
		{
			if (name == null) return null;
			Transform current = this;
			foreach (string part in name.Split('/'))
			{
				if (part.Length == 0) continue;
				Transform next = null;
				foreach (Transform c in current.m_children)
				{
					if (c.name == part && !c.destroyed) { next = c; break; }
				}
				if (next == null) return null;
				current = next;
			}
			return current;
		}

		public Transform FindChild(string name) { return Find(name); }

		/// <summary>
		/// The children are enumerated from a copy taken when the loop starts, so reparenting or
		/// destroying children inside a foreach visits every original child once. Unity's
		/// enumerator instead reads the live child list by index, which can skip children that are
		/// moved during the loop.
		/// </summary>
		public IEnumerator GetEnumerator() { return new List<Transform>(m_children).GetEnumerator(); }

		// ---- movement ----

		public void Translate(Vector3 translation) { Translate(translation, Space.Self); }

		public void Translate(Vector3 translation, Space relativeTo)
		{
			if (relativeTo == Space.World) position += translation;
			else position += TransformDirection(translation);
		}

		public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z), Space.Self); }
		public void Translate(float x, float y, float z, Space relativeTo) { Translate(new Vector3(x, y, z), relativeTo); }

		public void Rotate(Vector3 eulerAngles) { Rotate(eulerAngles, Space.Self); }

		public void Rotate(Vector3 eulerAngles, Space relativeTo)
		{
			Quaternion q = Quaternion.Euler(eulerAngles);
			if (relativeTo == Space.Self) localRotation = m_localRotation * q;
			else rotation = q * rotation;
		}

		public void Rotate(float xAngle, float yAngle, float zAngle) { Rotate(new Vector3(xAngle, yAngle, zAngle), Space.Self); }
		public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo) { Rotate(new Vector3(xAngle, yAngle, zAngle), relativeTo); }

		public void LookAt(Transform target) { LookAt(target.position, Vector3.up); }
		public void LookAt(Transform target, Vector3 worldUp) { LookAt(target.position, worldUp); }
		public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, Vector3.up); }

		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			Vector3 dir = worldPosition - position;
			if (dir.sqrMagnitude < 1E-10f) return;
			rotation = Quaternion.LookRotation(dir, worldUp);
		}

		// ---- conversions ----

		public Vector3 TransformPoint(Vector3 position)
		{
			Vector3 p = m_localRotation * Vector3.Scale(m_localScale, position) + m_localPosition;
			return m_parent == null ? p : m_parent.TransformPoint(p);
		}

		public Vector3 InverseTransformPoint(Vector3 position)
		{
			Vector3 p = m_parent == null ? position : m_parent.InverseTransformPoint(position);
			p = Quaternion.Inverse(m_localRotation) * (p - m_localPosition);
			return new Vector3(Div(p.x, m_localScale.x), Div(p.y, m_localScale.y), Div(p.z, m_localScale.z));
		}

		// Direction: rotation only (length kept).
		public Vector3 TransformDirection(Vector3 direction) { return rotation * direction; }
	}

	// A transform for UI elements: the transform plus the rectangle size the UI code sets.
	public sealed class RectTransform : Transform
	{
		/// <summary>
		/// This stub keeps only sizeDelta. Unity's RectTransform also has anchorMin, anchorMax,
		/// pivot, anchoredPosition and rect, and none of these exist here.
		/// </summary>
		public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);

		internal void CopyRectFrom(RectTransform other)
		{
			sizeDelta = other.sizeDelta;
		}
	}

	public enum Space
	{
		World = 0,
		Self = 1
	}
}
