// Stand-in for UnityEngine.Object (Unity engine): names, ids, Unity's null rule for destroyed objects, Destroy, Instantiate, FindObject(s)OfType.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	public class Object {
		static int s_nextId;
		internal int m_id = ++s_nextId;
		internal string m_name = "";
		internal bool m_destroyed;

		public string name {
			get { Component c = this as Component; return c != null && (object)c.m_gameObject != null ? c.m_gameObject.m_name : m_name; }
			set { Component c = this as Component; if (c != null && (object)c.m_gameObject != null) { c.m_gameObject.m_name = value; } else { m_name = value; } }
		}

		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		public override bool Equals(object o) { return (o == null || o is Object) && this == (Object)o; }

		public override int GetHashCode() { return m_id; }

		public static bool operator ==(Object a, Object b) {
			if ((object)a == null || (object)b == null) {
				return ((object)a == null || a.m_destroyed) && ((object)b == null || b.m_destroyed);
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static implicit operator bool(Object o) { return (object)o != null && !o.m_destroyed; }

		// Destroyed at the end of the current frame, or of the next EngineHost.Frame when called outside one.
		public static void Destroy(Object obj) { Destroy(obj, 0f); }

		public static void Destroy(Object obj, float t) {
			if ((object)obj == null || obj.m_destroyed) {
				return;
			}
			if (t > 0f) {
				EngineHost.s_timedDestroys.Add(new KeyValuePair<Object, double>(obj, Time.s_time + t));
			} else if (!EngineHost.s_destroyQueue.Contains(obj)) {
				EngineHost.s_destroyQueue.Add(obj);
			}
		}

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

		public static T[] FindObjectsOfType<T>() where T : Object { return Array.ConvertAll(FindObjectsOfType(typeof(T)), o => (T)o); }

		public static Object FindObjectOfType(Type type) {
			Object[] all = FindObjectsOfType(type);
			return all.Length > 0 ? all[0] : null;
		}

		// Components and GameObjects of active live objects.
		public static Object[] FindObjectsOfType(Type type) {
			List<Object> list = new List<Object>();
			foreach (GameObject go in EngineHost.LiveObjects(false)) {
				if (type.IsInstanceOfType(go)) {
					list.Add(go);
				}
				foreach (Component c in go.m_components) {
					if (type.IsInstanceOfType(c)) {
						list.Add(c);
					}
				}
			}
			return list.ToArray();
		}

		public static Object Instantiate(Object original) { return Clone(original, null, Quaternion.identity); }

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, position, rotation); }

		public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, Quaternion.identity); }

		internal Object CloneRaw() {
			Object o = (Object)MemberwiseClone();
			o.m_id = ++s_nextId;
			o.m_destroyed = false;
			return o;
		}

		// A deep copy of the GameObject tree; references into the tree are pointed at the copies.
		static Object Clone(Object original, Vector3? position, Quaternion rotation) {
			if ((object)original == null) {
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			GameObject src = original as GameObject ?? (original is Component ? ((Component)original).m_gameObject : null);
			if ((object)src == null) {
				Object o = original.CloneRaw();
				o.m_name = original.name + "(Clone)";
				return o;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject root = Copy(src, null, map);
			root.m_name = src.m_name + "(Clone)";
			if (position.HasValue) {
				root.transform.localPosition = position.Value;
				root.transform.localRotation = rotation;
			}
			foreach (Object o in map.Values) {
				if (o is Component && !(o is Transform)) {
					Remap(o, map, 0);
				}
			}
			root.GoLive();
			return map[original];
		}

		static GameObject Copy(GameObject src, Transform parent, Dictionary<Object, Object> map) {
			GameObject go = new GameObject(src.m_name, true);
			go.tag = src.tag;
			go.layer = src.layer;
			go.m_activeSelf = src.m_activeSelf;
			map[src] = go;
			map[src.transform] = go.transform;
			Transform t = go.transform, st = src.transform;
			t.m_localPosition = st.m_localPosition;
			t.m_localRotation = st.m_localRotation;
			t.m_localScale = st.m_localScale;
			if ((object)parent != null) {
				t.m_parent = parent;
				parent.m_children.Add(t);
			}
			foreach (Component c in src.m_components) {
				if (!(c is Transform)) {
					// MemberwiseClone copies every field, private and NonSerialized ones included,
					// while Unity's Instantiate copies only serialized fields and leaves the
					// others at their initial values.
					Component copy = (Component)c.CloneRaw();
					copy.InitClone(go);
					go.m_components.Add(copy);
					map[c] = copy;
				}
			}
			foreach (Transform child in st.m_children) {
				Copy(child.m_gameObject, t, map);
			}
			return go;
		}

		// Delegates held directly by a component are not copied (Unity does not serialize them);
		// lists, arrays and [Serializable] objects are copied with their references remapped.
		static void Remap(object obj, Dictionary<Object, Object> map, int depth) {
			for (Type t = obj.GetType(); t != null && t != typeof(object) && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType) {
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					object v = f.GetValue(obj);
					if (v == null) {
						continue;
					}
					object nv = depth == 0 && v is Delegate ? null : CloneValue(v, map, depth);
					if (!ReferenceEquals(v, nv)) {
						f.SetValue(obj, nv);
					}
				}
			}
		}

		static object CloneValue(object v, Dictionary<Object, Object> map, int depth) {
			Object o = v as Object;
			if ((object)o != null) {
				Object m;
				return map.TryGetValue(o, out m) ? m : o;
			}
			Type t = v.GetType();
			if (v is Array) {
				Array a = (Array)((Array)v).Clone();
				if (!t.GetElementType().IsValueType && a.Rank == 1) {
					for (int i = 0; i < a.Length; i++) {
						object e = a.GetValue(i);
						a.SetValue(e == null ? null : CloneValue(e, map, depth + 1), i);
					}
				}
				return a;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) {
				IList src = (IList)v;
				IList list = (IList)Activator.CreateInstance(t, src.Count);
				foreach (object e in src) {
					list.Add(e == null ? null : CloneValue(e, map, depth + 1));
				}
				return list;
			}
			Delegate d = v as Delegate;
			if (d != null) {
				Object target = d.Target as Object, m;
				if ((object)target != null && d.GetInvocationList().Length == 1 && map.TryGetValue(target, out m)) {
					return Delegate.CreateDelegate(t, m, d.Method);
				}
				return v;
			}
			if (depth < 7 && !t.IsValueType && t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly) {
				object copy = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(v, null);
				Remap(copy, map, depth + 1);
				return copy;
			}
			return v;
		}

		// OnDisable, OnDestroy, detach, then marked destroyed (== null).
		internal static void DestroyNow(Object obj) {
			if ((object)obj == null || obj.m_destroyed) {
				return;
			}
			GameObject go = obj as GameObject;
			if ((object)go != null) {
				if (!go.m_template && go.activeInHierarchy) {
					go.Propagate(false);
				}
				go.SendDestroy();
				go.transform.Detach();
				go.MarkDestroyed();
			} else if (obj is Transform) {
				Debug.LogError("Destroying the transform component is not allowed.");
			} else if (obj is Component) {
				((Component)obj).DestroySelf();
			} else {
				obj.m_destroyed = true;
			}
		}

		internal static void ProcessDestroys() {
			List<KeyValuePair<Object, double>> timed = EngineHost.s_timedDestroys;
			for (int i = 0; i < timed.Count; i++) {
				if (timed[i].Value <= Time.s_time) {
					EngineHost.s_destroyQueue.Add(timed[i].Key);
					timed.RemoveAt(i--);
				}
			}
			for (int guard = 0; EngineHost.s_destroyQueue.Count > 0 && guard < 100; guard++) {
				Object[] batch = EngineHost.s_destroyQueue.ToArray();
				EngineHost.s_destroyQueue.Clear();
				foreach (Object o in batch) {
					DestroyNow(o);
				}
			}
		}
	}
}
