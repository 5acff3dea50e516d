// Stand-in for UnityEngine.Physics (Unity engine): overlap and ray queries over the enabled colliders of active objects, and trigger messages.
using System.Collections.Generic;

namespace UnityEngine {
	public static class Physics {
		public const int DefaultRaycastLayers = -5;
		public const int AllLayers = -1;

		internal static readonly HashSet<KeyValuePair<Collider, Collider>> s_pairs = new HashSet<KeyValuePair<Collider, Collider>>();

		static bool InMask(Collider c, int layerMask) { return (layerMask & (1 << c.m_gameObject.layer)) != 0; }

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers) {
			List<Collider> list = new List<Collider>();
			foreach (Collider c in EngineHost.s_colliders) {
				if (c.live && InMask(c, layerMask) && c.OverlapsSphere(position, radius)) {
					list.Add(c);
				}
			}
			return list.ToArray();
		}

		// The nearest hit.
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) {
			hitInfo = new RaycastHit();
			bool hit = false;
			foreach (Collider c in EngineHost.s_colliders) {
				RaycastHit h;
				if (c.live && InMask(c, layerMask) && c.Raycast(ray, out h, maxDistance) && (!hit || h.distance < hitInfo.distance)) {
					hitInfo = h;
					hit = true;
				}
			}
			return hit;
		}

		static bool Overlap(Collider a, Collider b) {
			SphereCollider s = a as SphereCollider;
			if (s != null) {
				return b.OverlapsSphere(s.worldCenter, s.worldRadius);
			}
			s = b as SphereCollider;
			if (s != null) {
				return a.OverlapsSphere(s.worldCenter, s.worldRadius);
			}
			return a.bounds.Intersects(b.bounds);
		}

		// Once a frame: OnTriggerEnter / OnTriggerExit(other collider) to both objects' scripts when a pair
		// with a trigger starts / stops overlapping. A pair whose collider went away ends silently.
		internal static void UpdateTriggers() {
			List<Collider> live = EngineHost.s_colliders.FindAll(c => c.live);
			HashSet<KeyValuePair<Collider, Collider>> now = new HashSet<KeyValuePair<Collider, Collider>>();
			List<KeyValuePair<Collider, Collider>> entered = new List<KeyValuePair<Collider, Collider>>();
			for (int i = 0; i < live.Count; i++) {
				for (int j = i + 1; j < live.Count; j++) {
					Collider a = live[i], b = live[j];
					// No Rigidbody is needed here; Unity sends trigger messages only when at least
					// one of the two objects has a Rigidbody.
					if ((a.isTrigger || b.isTrigger) && !ReferenceEquals(a.m_gameObject, b.m_gameObject) && Overlap(a, b)) {
						KeyValuePair<Collider, Collider> key = a.m_id < b.m_id ? new KeyValuePair<Collider, Collider>(a, b) : new KeyValuePair<Collider, Collider>(b, a);
						now.Add(key);
						if (!s_pairs.Contains(key)) {
							entered.Add(key);
						}
					}
				}
			}
			List<KeyValuePair<Collider, Collider>> exited = new List<KeyValuePair<Collider, Collider>>();
			foreach (KeyValuePair<Collider, Collider> p in s_pairs) {
				if (!now.Contains(p) && p.Key.live && p.Value.live) {
					exited.Add(p);
				}
			}
			s_pairs.Clear();
			s_pairs.UnionWith(now);
			foreach (KeyValuePair<Collider, Collider> p in entered) {
				p.Key.m_gameObject.Deliver("OnTriggerEnter", p.Value);
				p.Value.m_gameObject.Deliver("OnTriggerEnter", p.Key);
			}
			foreach (KeyValuePair<Collider, Collider> p in exited) {
				p.Key.m_gameObject.Deliver("OnTriggerExit", p.Value);
				p.Value.m_gameObject.Deliver("OnTriggerExit", p.Key);
			}
		}
	}
}
