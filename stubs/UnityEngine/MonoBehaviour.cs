// Stand-in for UnityEngine.MonoBehaviour (Unity engine): script messages found by reflection, coroutines, InvokeRepeating.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	public class MonoBehaviour : Behaviour {
		static readonly Dictionary<(Type, string, int), MethodInfo> s_methods = new Dictionary<(Type, string, int), MethodInfo>();

		internal bool m_awoken;
		internal bool m_started;
		internal bool m_enableSent;

		// A method of that name with at most maxParams parameters, of any access, declared in the class or a base.
		internal static MethodInfo FindMethod(Type type, string name, int maxParams = 1) {
			(Type, string, int) key = (type, name, maxParams);
			MethodInfo found;
			if (!s_methods.TryGetValue(key, out found)) {
				for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType) {
					foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
						if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= maxParams) {
							found = m;
							break;
						}
					}
				}
				s_methods[key] = found;
			}
			return found;
		}

		// An engine message: a method without parameters.
		internal bool Send(string name) { return Send(name, null, 0); }

		// Calls the method if the script has it; an IEnumerator result runs as a coroutine.
		internal bool Send(string name, object arg, int maxParams = 1) {
			MethodInfo m = FindMethod(GetType(), name, maxParams);
			if (m == null) {
				return false;
			}
			try {
				object r = m.Invoke(this, m.GetParameters().Length == 0 ? null : new object[] { arg });
				if (r is IEnumerator) {
					StartCoroutine((IEnumerator)r);
				}
			} catch (TargetInvocationException e) {
				Debug.LogException(e.InnerException ?? e);
			} catch (ArgumentException e) {
				Debug.LogException(e);
			}
			return true;
		}

		internal override void Register() { EngineHost.s_behaviours.Add(this); }

		internal override void Unregister() {
			EngineHost.s_behaviours.Remove(this);
			StopAllCoroutines();
			CancelInvoke();
		}

		internal override void InitClone(GameObject go) {
			base.InitClone(go);
			m_awoken = m_started = m_enableSent = false;
		}

		internal override void EnabledChanged() {
			if ((object)m_gameObject == null || m_gameObject.m_template || m_destroyed || !m_awoken) {
				return;
			}
			if (m_enabled) {
				Activate();
			} else if (m_enableSent) {
				m_enableSent = false;
				Send("OnDisable");
			}
		}

		// The object became active in the hierarchy: Awake once, then OnEnable.
		internal void Activate() {
			if (m_destroyed || !m_gameObject.activeInHierarchy) {
				return;
			}
			if (!m_awoken) {
				m_awoken = true;
				Send("Awake");
			}
			if (m_enabled && !m_enableSent && !m_destroyed && m_gameObject.activeInHierarchy) {
				m_enableSent = true;
				Send("OnEnable");
			}
		}

		internal void Deactivate() {
			if (m_enableSent) {
				m_enableSent = false;
				Send("OnDisable");
			}
			StopAllCoroutines();
		}

		internal override void BeforeDestroy() {
			if (m_gameObject.m_template) {
				return;
			}
			Deactivate();
			if (m_awoken) {
				Send("OnDestroy");
			}
		}

		// Runs the routine at once up to its first yield, as Unity.
		public Coroutine StartCoroutine(IEnumerator routine) {
			if (routine == null) {
				Debug.LogError("StartCoroutine: the routine is null");
				return null;
			}
			if (m_destroyed || m_gameObject.m_template || !m_gameObject.activeInHierarchy) {
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			return new Coroutine(this, routine);
		}

		public Coroutine StartCoroutine(string methodName, object value = null) {
			MethodInfo m = FindMethod(GetType(), methodName, 1);
			if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType)) {
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			IEnumerator routine;
			try {
				routine = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new object[] { value });
			} catch (TargetInvocationException e) {
				Debug.LogException(e.InnerException ?? e);
				return null;
			}
			Coroutine c = StartCoroutine(routine);
			if (c != null) {
				c.m_methodName = methodName;
			}
			return c;
		}

		public void StopCoroutine(Coroutine routine) {
			if (routine != null && routine.m_owner == this) {
				routine.Stop();
			}
		}

		public void StopCoroutine(IEnumerator routine) { StopWhere(c => c.m_root == routine); }

		public void StopCoroutine(string methodName) { StopWhere(c => c.m_methodName == methodName); }

		public void StopAllCoroutines() { StopWhere(c => true); }

		void StopWhere(Predicate<Coroutine> match) {
			foreach (Coroutine c in EngineHost.s_coroutines.ToArray()) {
				if (c.m_owner == this && match(c)) {
					c.Stop();
				}
			}
		}

		public void InvokeRepeating(string methodName, float time, float repeatRate) { EngineHost.s_invocations.Add(new Invocation(this, methodName, time, repeatRate)); }

		public void CancelInvoke() { EngineHost.s_invocations.RemoveAll(i => i.m_owner == this); }
	}
}
