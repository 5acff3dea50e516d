// Stand-in for UnityEngine.BoxCollider2D (Unity engine 4.x): a box in the object's x/y plane, moved, rotated and scaled with it.
namespace UnityEngine {
	public class BoxCollider2D : Collider2D {
		public Vector2 size { get; set; } = Vector2.one;
		public Vector2 center { get; set; }

		internal override bool Contains(Vector2 point) {
			Vector3 p = transform.InverseTransformPoint(new Vector3(point.x, point.y, transform.position.z));
			return Mathf.Abs(p.x - center.x) <= size.x * 0.5f && Mathf.Abs(p.y - center.y) <= size.y * 0.5f;
		}
	}
}
