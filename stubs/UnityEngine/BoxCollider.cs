// Stand-in for UnityEngine.BoxCollider (Unity engine): a box in the object's space (rotated and scaled with it).
using System;

namespace UnityEngine {
	public class BoxCollider : Collider {
		public Vector3 size { get; set; } = Vector3.one;
		public Vector3 center { get; set; }

		/// <summary>
		/// The box is built even when the collider is disabled or its object is inactive; Unity
		/// gives empty bounds in those cases.
		/// </summary>
		public override Bounds bounds {
			get {
				Vector3 h = size * 0.5f;
				Bounds b = new Bounds(transform.TransformPoint(center - h), Vector3.zero);
				for (int i = 1; i < 8; i++) {
					b.Encapsulate(transform.TransformPoint(center + new Vector3((i & 1) != 0 ? h.x : -h.x, (i & 2) != 0 ? h.y : -h.y, (i & 4) != 0 ? h.z : -h.z)));
				}
				return b;
			}
		}

		// Box space: the collider's center at 0, half size h.
		Vector3 ToBox(Vector3 world) { return transform.InverseTransformPoint(world) - center; }

		internal override bool OverlapsSphere(Vector3 c, float r) {
			Vector3 p = ToBox(c), h = size * 0.5f;
			Vector3 q = new Vector3(Mathf.Clamp(p.x, -h.x, h.x), Mathf.Clamp(p.y, -h.y, h.y), Mathf.Clamp(p.z, -h.z, h.z));
			return (transform.TransformPoint(q + center) - c).sqrMagnitude <= r * r;
		}

		internal override bool Cast(Ray ray, out float distance) {
			Vector3 o = ToBox(ray.origin), d = ToBox(ray.origin + ray.direction) - o, h = size * 0.5f;
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			distance = -1f;
			for (int i = 0; i < 3; i++) {
				float oi = i == 0 ? o.x : i == 1 ? o.y : o.z, di = i == 0 ? d.x : i == 1 ? d.y : d.z, hi = i == 0 ? h.x : i == 1 ? h.y : h.z;
				if (Math.Abs(di) < 1E-9f) {
					if (oi < -hi || oi > hi) {
						return false;
					}
					continue;
				}
				float t1 = (-hi - oi) / di, t2 = (hi - oi) / di;
				tmin = Math.Max(tmin, Math.Min(t1, t2));
				tmax = Math.Min(tmax, Math.Max(t1, t2));
			}
			distance = tmin;
			return tmin <= tmax && tmin >= 0f;
		}
	}
}
