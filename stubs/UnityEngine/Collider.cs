// Stand-in for UnityEngine.Collider (Unity engine): base of the shapes Physics and the trigger checks use.
namespace UnityEngine {
	public class Collider : Component {
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }

		// The world axis-aligned box around the shape.
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

		internal bool live { get { return !m_destroyed && enabled && !m_gameObject.m_template && m_gameObject.activeInHierarchy; } }

		internal override void Register() { EngineHost.s_colliders.Add(this); }
		internal override void Unregister() { EngineHost.s_colliders.Remove(this); }

		internal virtual bool OverlapsSphere(Vector3 center, float radius) { return false; }

		// The ray parameter where it enters the shape; a ray starting inside does not hit.
		internal virtual bool Cast(Ray ray, out float distance) {
			distance = 0f;
			return false;
		}

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) {
			float d;
			hitInfo = new RaycastHit();
			if (!Cast(ray, out d) || d > maxDistance) {
				return false;
			}
			hitInfo.collider = this;
			hitInfo.distance = d;
			hitInfo.point = ray.GetPoint(d);
			return true;
		}
	}
}
