// Stand-in for the Unity engine: Transform, the hierarchy with local and world position,
// rotation and scale.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum Space
	{
		World = 0,
		Self = 1
	}

	public class Transform : Component, IEnumerable
	{
		internal Vector3 m_localPosition = Vector3.zero;
		internal Quaternion m_localRotation = Quaternion.identity;
		internal Vector3 m_localScale = Vector3.one;
		internal Transform m_parent;
		internal readonly List<Transform> m_children = new List<Transform>();

		internal Transform() { }

		public bool hasChanged { get; set; }

		public Vector3 localPosition
		{
			get { return m_localPosition; }
			set { m_localPosition = value; hasChanged = true; }
		}

		public Quaternion localRotation
		{
			get { return m_localRotation; }
			set { m_localRotation = Quaternion.Normalize(value); hasChanged = true; }
		}

		public Vector3 localScale
		{
			get { return m_localScale; }
			set { m_localScale = value; hasChanged = true; }
		}

		public Vector3 localEulerAngles
		{
			get { return m_localRotation.eulerAngles; }
			set { localRotation = Quaternion.Euler(value); }
		}

		public Vector3 position
		{
			get { return m_parent == null ? m_localPosition : m_parent.TransformPoint(m_localPosition); }
			set { localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value); }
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

		/// <summary>
		/// In this stub scales are multiplied axis by axis, ignoring any rotation between parent
		/// and child. Unity derives lossyScale from the full world matrix, so under a rotated,
		/// non-uniformly scaled parent the two can differ.
		/// </summary>
		public Vector3 lossyScale
		{
			get { return m_parent == null ? m_localScale : Vector3.Scale(m_parent.lossyScale, m_localScale); }
		}

		public Vector3 forward
		{
			get { return rotation * Vector3.forward; }
			set { rotation = Quaternion.LookRotation(value); }
		}

		public Vector3 right
		{
			get { return rotation * Vector3.right; }
			set { rotation = Quaternion.FromToRotation(Vector3.right, value); }
		}

		public Vector3 up
		{
			get { return rotation * Vector3.up; }
			set { rotation = Quaternion.FromToRotation(Vector3.up, value); }
		}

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

		public Transform GetChild(int index) { return m_children[index]; }

		public void SetParent(Transform parent) { SetParent(parent, true); }

		public void SetParent(Transform parent, bool worldPositionStays)
		{
			if (parent == m_parent) return;
			for (Transform t = parent; t != null; t = t.m_parent)
				if (t == this) { Debug.LogError("Cannot make a transform a child of itself."); return; }
			var wasActive = Engine.ActiveInSubtree(gameObject);
			Vector3 pos = position;
			Quaternion rot = rotation;
			Vector3 scale = lossyScale;
			if (m_parent != null) m_parent.m_children.Remove(this);
			else Engine.RootDetached(gameObject);
			m_parent = parent;
			if (parent != null) parent.m_children.Add(this);
			else Engine.RootAttached(gameObject);
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
				if (parent != null)
				{
					Vector3 ps = parent.lossyScale;
					localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
				}
				else localScale = scale;
			}
			hasChanged = true;
			Engine.ApplyActivationChanges(gameObject, wasActive);
		}

		static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

		public void DetachChildren()
		{
			foreach (Transform child in m_children.ToArray()) child.SetParent(null, true);
		}

		public bool IsChildOf(Transform parent)
		{
			for (Transform t = this; t != null; t = t.m_parent)
				if (t == parent) return true;
			return false;
		}

		// Finds a child by name, or by a path of names ("Arm/Hand"), inactive children included.
		public Transform Find(string name)
		{
			Transform current = this;
			foreach (string part in name.Split('/'))
			{
				Transform next = null;
				foreach (Transform child in current.m_children)
					if (child.gameObject.name == part) { next = child; break; }
				if (next == null) return null;
				current = next;
			}
			return current;
		}

		/// <summary>
		/// In this stub a point is scaled by lossyScale, rotated, then offset, while Unity applies
		/// the full local-to-world matrix. With skew from a rotated, non-uniformly scaled parent
		/// the results can differ, and InverseTransformPoint and worldToLocalMatrix undo this same
		/// simplified chain.
		/// </summary>
		public Vector3 TransformPoint(Vector3 position) { return this.position + rotation * Vector3.Scale(lossyScale, position); }
		public Vector3 TransformPoint(float x, float y, float z) { return TransformPoint(new Vector3(x, y, z)); }

		public Vector3 InverseTransformPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(rotation) * (position - this.position);
			Vector3 s = lossyScale;
			return new Vector3(Div(local.x, s.x), Div(local.y, s.y), Div(local.z, s.z));
		}

		public Vector3 InverseTransformPoint(float x, float y, float z) { return InverseTransformPoint(new Vector3(x, y, z)); }
		public Vector3 TransformDirection(Vector3 direction) { return rotation * direction; }
		public Vector3 TransformDirection(float x, float y, float z) { return TransformDirection(new Vector3(x, y, z)); }
		public Vector3 InverseTransformDirection(Vector3 direction) { return Quaternion.Inverse(rotation) * direction; }
		public Vector3 InverseTransformDirection(float x, float y, float z) { return InverseTransformDirection(new Vector3(x, y, z)); }
		public Vector3 TransformVector(Vector3 vector) { return rotation * Vector3.Scale(lossyScale, vector); }

		public void LookAt(Transform target) { LookAt(target.position, Vector3.up); }
		public void LookAt(Transform target, Vector3 worldUp) { LookAt(target.position, worldUp); }
		public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, Vector3.up); }

		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			Vector3 dir = worldPosition - position;
			if (dir.sqrMagnitude > 1E-12f) rotation = Quaternion.LookRotation(dir, worldUp);
		}

		public void Rotate(Vector3 eulers) { Rotate(eulers, Space.Self); }

		public void Rotate(Vector3 eulers, Space relativeTo)
		{
			Quaternion q = Quaternion.Euler(eulers);
			if (relativeTo == Space.Self) localRotation = m_localRotation * q;
			else rotation = q * rotation;
		}

		public void Rotate(float xAngle, float yAngle, float zAngle) { Rotate(new Vector3(xAngle, yAngle, zAngle), Space.Self); }
		public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo) { Rotate(new Vector3(xAngle, yAngle, zAngle), relativeTo); }
		public void Rotate(Vector3 axis, float angle) { Rotate(axis, angle, Space.Self); }

		public void Rotate(Vector3 axis, float angle, Space relativeTo)
		{
			if (relativeTo == Space.Self) localRotation = m_localRotation * Quaternion.AngleAxis(angle, axis);
			else rotation = Quaternion.AngleAxis(angle, axis) * rotation;
		}

		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}

		public void Translate(Vector3 translation) { Translate(translation, Space.Self); }

		public void Translate(Vector3 translation, Space relativeTo)
		{
			if (relativeTo == Space.World) position += translation;
			else position += TransformDirection(translation);
		}

		public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z), Space.Self); }
		public void Translate(float x, float y, float z, Space relativeTo) { Translate(new Vector3(x, y, z), relativeTo); }

		public void Translate(Vector3 translation, Transform relativeTo)
		{
			if (relativeTo != null) position += relativeTo.TransformDirection(translation);
			else position += translation;
		}

		public Matrix4x4 worldToLocalMatrix
		{
			get
			{
				Vector3 s = lossyScale;
				Matrix4x4 unscale = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(Div(1f, s.x), Div(1f, s.y), Div(1f, s.z)));
				return unscale * Matrix4x4.TRS(Vector3.zero, Quaternion.Inverse(rotation), Vector3.one) * Matrix4x4.TRS(-position, Quaternion.identity, Vector3.one);
			}
		}

		public IEnumerator GetEnumerator() { return m_children.ToArray().GetEnumerator(); }
	}
}
