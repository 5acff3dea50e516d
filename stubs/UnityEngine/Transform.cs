// Stand-in for UnityEngine.Transform (Unity engine): the hierarchy and local/world position, rotation and scale.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	public class Transform : Component, IEnumerable {
		internal Transform m_parent;
		internal readonly List<Transform> m_children = new List<Transform>();
		internal Vector3 m_localPosition;
		internal Quaternion m_localRotation = Quaternion.identity;
		internal Vector3 m_localScale = Vector3.one;

		internal Transform() { }

		public Vector3 localPosition { get { return m_localPosition; } set { m_localPosition = value; } }
		public Quaternion localRotation { get { return m_localRotation; } set { m_localRotation = value; } }
		public Vector3 localScale { get { return m_localScale; } set { m_localScale = value; } }
		public Vector3 localEulerAngles { get { return m_localRotation.eulerAngles; } set { m_localRotation = Quaternion.Euler(value); } }

		public Vector3 position {
			get { return (object)m_parent != null ? m_parent.TransformPoint(m_localPosition) : m_localPosition; }
			set { m_localPosition = (object)m_parent != null ? m_parent.InverseTransformPoint(value) : value; }
		}

		public Quaternion rotation {
			get { return (object)m_parent != null ? m_parent.rotation * m_localRotation : m_localRotation; }
			set { m_localRotation = (object)m_parent != null ? Quaternion.Inverse(m_parent.rotation) * value : value; }
		}

		public Vector3 lossyScale { get { return (object)m_parent != null ? Vector3.Scale(m_parent.lossyScale, m_localScale) : m_localScale; } }

		public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 up { get { return rotation * Vector3.up; } }

		public Vector3 TransformPoint(Vector3 position) {
			Vector3 p = m_localPosition + m_localRotation * Vector3.Scale(m_localScale, position);
			return (object)m_parent != null ? m_parent.TransformPoint(p) : p;
		}

		public Vector3 InverseTransformPoint(Vector3 position) {
			Vector3 p = (object)m_parent != null ? m_parent.InverseTransformPoint(position) : position;
			return Divide(Quaternion.Inverse(m_localRotation) * (p - m_localPosition), m_localScale);
		}

		static Vector3 Divide(Vector3 a, Vector3 b) {
			return new Vector3(b.x == 0f ? 0f : a.x / b.x, b.y == 0f ? 0f : a.y / b.y, b.z == 0f ? 0f : a.z / b.z);
		}

		public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, Vector3.up); }

		public void LookAt(Vector3 worldPosition, Vector3 worldUp) {
			Vector3 d = worldPosition - position;
			if (d.sqrMagnitude > 0f) {
				rotation = Quaternion.LookRotation(d, worldUp);
			}
		}

		public Transform parent { get { return m_parent; } set { SetParent(value, true); } }

		public Transform root {
			get {
				Transform t = this;
				while ((object)t.m_parent != null) {
					t = t.m_parent;
				}
				return t;
			}
		}

		public void SetParent(Transform parent) { SetParent(parent, true); }

		// Keeps the world position, rotation and scale unless worldPositionStays is false.
		public void SetParent(Transform parent, bool worldPositionStays) {
			if (ReferenceEquals(parent, m_parent)) {
				return;
			}
			for (Transform p = parent; (object)p != null; p = p.m_parent) {
				if (p == this) {
					Debug.LogError("SetParent: a transform cannot be parented under itself");
					return;
				}
			}
			GameObject go = m_gameObject;
			bool was = go.activeInHierarchy;
			Vector3 pos = position, scale = lossyScale;
			Quaternion rot = rotation;
			Detach();
			m_parent = parent;
			if ((object)parent != null) {
				parent.m_children.Add(this);
			} else if (!go.m_template) {
				EngineHost.s_roots.Add(go);
			}
			if (worldPositionStays) {
				position = pos;
				rotation = rot;
				m_localScale = (object)parent != null ? Divide(scale, parent.lossyScale) : scale;
			}
			if (!go.m_template && !go.m_destroyed && was != go.activeInHierarchy) {
				go.Propagate(!was);
			}
		}

		internal void Detach() {
			if ((object)m_parent != null) {
				m_parent.m_children.Remove(this);
			} else {
				EngineHost.s_roots.Remove(m_gameObject);
			}
			m_parent = null;
		}

		public int childCount { get { return m_children.Count; } }
		/// <summary>
		/// An index out of range throws the list's ArgumentOutOfRangeException here, where Unity
		/// throws a UnityException.
		/// </summary>
		public Transform GetChild(int index) { return m_children[index]; }

		// A child by name, or a descendant by a path "a/b/c"; inactive ones are found too.
		public Transform Find(string name) {
			Transform t = this;
			foreach (string part in name.Split('/')) {
				if (part.Length == 0) {
					continue;
				}
				Transform next = null;
				foreach (Transform c in t.m_children) {
					if (c.m_gameObject.m_name == part) {
						next = c;
						break;
					}
				}
				if ((object)next == null) {
					return null;
				}
				t = next;
			}
			return t;
		}

		public IEnumerator GetEnumerator() { return m_children.ToArray().GetEnumerator(); }
	}
}
