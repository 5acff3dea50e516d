// Stand-in for UnityEngine.SphereCollider (Unity engine): a sphere in the object's space (radius scaled by the largest scale axis).
using System;

namespace UnityEngine {
	public class SphereCollider : Collider {
		public float radius { get; set; } = 0.5f;
		public Vector3 center { get; set; }

		internal Vector3 worldCenter { get { return transform.TransformPoint(center); } }

		internal float worldRadius {
			get {
				Vector3 s = transform.lossyScale;
				return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
			}
		}

		public override Bounds bounds { get { return new Bounds(worldCenter, Vector3.one * (2f * worldRadius)); } }

		internal override bool OverlapsSphere(Vector3 c, float r) {
			float sum = worldRadius + r;
			return (worldCenter - c).sqrMagnitude <= sum * sum;
		}

		internal override bool Cast(Ray ray, out float distance) {
			Vector3 oc = ray.origin - worldCenter;
			float r = worldRadius;
			float b = Vector3.Dot(oc, ray.direction), c = oc.sqrMagnitude - r * r;
			float disc = b * b - c;
			distance = disc < 0f ? -1f : -b - (float)Math.Sqrt(disc);
			return c > 0f && distance >= 0f;
		}
	}
}
