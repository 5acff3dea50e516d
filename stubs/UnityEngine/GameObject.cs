// Stand-in for UnityEngine.GameObject (Unity engine): components, active state, hierarchy activation, messages.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public sealed class GameObject : Object {
		internal readonly List<Component> m_components = new List<Component>();
		internal bool m_activeSelf = true;
		// A template (a prefab from Resources) is not live: no messages, not found by Find.
		internal bool m_template;
		readonly Transform m_transform;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name) : this(name, false) { }

		internal GameObject(string name, bool template) {
			m_name = name;
			m_template = template;
			m_transform = new Transform();
			m_transform.m_gameObject = this;
			m_components.Add(m_transform);
			if (!template) {
				EngineHost.s_roots.Add(this);
			}
		}

		public Transform transform { get { return m_transform; } }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// Any int is stored; Unity rejects a layer outside 0 to 31 with a logged error.
		/// </summary>
		public int layer { get; set; }
		public string tag { get; set; } = "Untagged";
		public bool activeSelf { get { return m_activeSelf; } }

		public bool activeInHierarchy {
			get {
				for (Transform t = m_transform; (object)t != null; t = t.m_parent) {
					if (!t.m_gameObject.m_activeSelf) {
						return false;
					}
				}
				return true;
			}
		}

		public void SetActive(bool value) {
			if (m_activeSelf == value) {
				return;
			}
			bool was = activeInHierarchy;
			m_activeSelf = value;
			if (!m_template && !m_destroyed && was != activeInHierarchy) {
				Propagate(!was);
			}
		}

		// Awake/OnEnable (or OnDisable and coroutine stops) down the subtree whose activity changed.
		internal void Propagate(bool active) {
			foreach (Component c in m_components.ToArray()) {
				MonoBehaviour mb = c as MonoBehaviour;
				if ((object)mb != null && !mb.m_destroyed) {
					if (active) {
						mb.Activate();
					} else {
						mb.Deactivate();
					}
				}
			}
			foreach (Transform t in m_transform.m_children.ToArray()) {
				if (t.m_gameObject.m_activeSelf) {
					t.m_gameObject.Propagate(active);
				}
			}
		}

		internal void GoLive() {
			SetLive();
			if ((object)m_transform.m_parent == null) {
				EngineHost.s_roots.Add(this);
			}
			if (activeInHierarchy) {
				Propagate(true);
			}
		}

		void SetLive() {
			m_template = false;
			foreach (Component c in m_components) {
				c.Register();
			}
			foreach (Transform t in m_transform.m_children) {
				t.m_gameObject.SetLive();
			}
		}

		internal void SendDestroy() {
			foreach (Component c in m_components.ToArray()) {
				c.BeforeDestroy();
			}
			foreach (Transform t in m_transform.m_children.ToArray()) {
				t.m_gameObject.SendDestroy();
			}
		}

		internal void MarkDestroyed() {
			foreach (Component c in m_components) {
				if (!m_template) {
					c.Unregister();
				}
				c.m_destroyed = true;
			}
			foreach (Transform t in m_transform.m_children) {
				t.m_gameObject.MarkDestroyed();
			}
			m_destroyed = true;
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		// Awake (and OnEnable) run at once when the object is active in the hierarchy.
		public Component AddComponent(Type componentType) {
			if (m_destroyed) {
				// Unity throws MissingReferenceException with this message; this stub throws
				// InvalidOperationException.
				throw new InvalidOperationException("The object of type 'GameObject' has been destroyed but you are still trying to access it.");
			}
			if (componentType == typeof(Transform)) {
				return m_transform;
			}
			foreach (RequireComponent rc in componentType.GetCustomAttributes(typeof(RequireComponent), true)) {
				foreach (Type req in new Type[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 }) {
					if (req != null && GetComponent(req) == null) {
						AddComponent(req);
					}
				}
			}
			Component c = (Component)Activator.CreateInstance(componentType, true);
			c.m_gameObject = this;
			m_components.Add(c);
			if (!m_template) {
				c.Register();
				if (c is MonoBehaviour && activeInHierarchy) {
					((MonoBehaviour)c).Activate();
				}
			}
			return c;
		}

		public T GetComponent<T>() {
			foreach (Component c in m_components) {
				if (c is T) {
					return (T)(object)c;
				}
			}
			return default(T);
		}

		public Component GetComponent(Type type) {
			foreach (Component c in m_components) {
				if (type.IsInstanceOfType(c)) {
					return c;
				}
			}
			return null;
		}

		public T[] GetComponents<T>() {
			List<T> list = new List<T>();
			Collect(list, true, false, false);
			return list.ToArray();
		}

		// Depth first, this object included; inactive objects are skipped unless asked for.
		public T GetComponentInChildren<T>(bool includeInactive = false) {
			List<T> list = new List<T>(1);
			if (includeInactive || activeInHierarchy) {
				Collect(list, includeInactive, true, true);
			}
			return list.Count > 0 ? list[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false) {
			List<T> list = new List<T>();
			if (includeInactive || activeInHierarchy) {
				Collect(list, includeInactive, true, false);
			}
			return list.ToArray();
		}

		public T GetComponentInParent<T>() {
			for (Transform t = m_transform; (object)t != null; t = t.m_parent) {
				if (t.m_gameObject.activeInHierarchy) {
					T c = t.m_gameObject.GetComponent<T>();
					if (c != null) {
						return c;
					}
				}
			}
			return default(T);
		}

		void Collect<T>(List<T> list, bool includeInactive, bool children, bool first) {
			foreach (Component c in m_components) {
				if (c is T) {
					list.Add((T)(object)c);
					if (first) {
						return;
					}
				}
			}
			if (!children) {
				return;
			}
			foreach (Transform t in m_transform.m_children) {
				if (includeInactive || t.m_gameObject.m_activeSelf) {
					t.m_gameObject.Collect(list, includeInactive, true, first);
					if (first && list.Count > 0) {
						return;
					}
				}
			}
		}

		// An active object by name, or by path ("A/B", or "/A/B" from a root).
		public static GameObject Find(string name) {
			if (name.IndexOf('/') >= 0) {
				string path = name.TrimStart('/');
				int i = path.IndexOf('/');
				string first = i < 0 ? path : path.Substring(0, i);
				IEnumerable<GameObject> starts = name.StartsWith("/") ? (IEnumerable<GameObject>)EngineHost.s_roots.ToArray() : EngineHost.LiveObjects(false);
				foreach (GameObject go in starts) {
					if (go.m_name == first && go.activeInHierarchy) {
						Transform t = i < 0 ? go.m_transform : go.m_transform.Find(path.Substring(i + 1));
						if ((object)t != null && t.m_gameObject.activeInHierarchy) {
							return t.m_gameObject;
						}
					}
				}
				return null;
			}
			foreach (GameObject go in EngineHost.LiveObjects(false)) {
				if (go.m_name == name) {
					return go;
				}
			}
			return null;
		}

		// Calls the method on every script of this object (not when it is inactive).
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { Message(methodName, value, options); }
		public void SendMessage(string methodName, SendMessageOptions options) { Message(methodName, null, options); }

		void Message(string methodName, object value, SendMessageOptions options) {
			if (!Deliver(methodName, value) && options == SendMessageOptions.RequireReceiver) {
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}

		internal bool Deliver(string methodName, object value) {
			bool found = false;
			if (m_template || m_destroyed || !activeInHierarchy) {
				return false;
			}
			foreach (Component c in m_components.ToArray()) {
				MonoBehaviour mb = c as MonoBehaviour;
				if ((object)mb != null && !mb.m_destroyed) {
					found |= mb.Send(methodName, value);
				}
			}
			return found;
		}
	}
}
