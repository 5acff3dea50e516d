// Stand-in for UnityEngine.Component (Unity engine): a part of a GameObject.
using System;

namespace UnityEngine {
	public class Component : Object {
		internal GameObject m_gameObject;

		/// <summary>
		/// m_gameObject stays set after DestroySelf, so a destroyed component still returns its
		/// object and transform here, where Unity throws MissingReferenceException.
		/// </summary>
		public GameObject gameObject { get { return m_gameObject; } }
		public Transform transform { get { return (object)m_gameObject != null ? m_gameObject.transform : null; } }
		public string tag { get { return m_gameObject.tag; } set { m_gameObject.tag = value; } }

		// Unity 4 shortcut.
		public Camera camera { get { return GetComponent<Camera>(); } }

		public T GetComponent<T>() { return m_gameObject.GetComponent<T>(); }
		public Component GetComponent(Type type) { return m_gameObject.GetComponent(type); }
		public T[] GetComponents<T>() { return m_gameObject.GetComponents<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { return m_gameObject.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return m_gameObject.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return m_gameObject.GetComponentInParent<T>(); }
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { m_gameObject.SendMessage(methodName, value, options); }
		public void SendMessage(string methodName, SendMessageOptions options) { m_gameObject.SendMessage(methodName, null, options); }

		internal virtual void Register() { }
		internal virtual void Unregister() { }
		internal virtual void BeforeDestroy() { }

		internal virtual void InitClone(GameObject go) { m_gameObject = go; }

		internal void DestroySelf() {
			BeforeDestroy();
			m_gameObject.m_components.Remove(this);
			if (!m_gameObject.m_template) {
				Unregister();
			}
			m_destroyed = true;
		}
	}
}
