// Stand-in for UnityEngine.Physics2D (Unity engine): point queries over the enabled 2D colliders of active objects.
namespace UnityEngine {
	public static class Physics2D {
		// The collider at the point; of several, the one nearest the camera (lowest z).
		public static Collider2D OverlapPoint(Vector2 point) {
			Collider2D found = null;
			foreach (Collider2D c in Object.FindObjectsOfType<Collider2D>()) {
				if (c.enabled && c.Contains(point) && (found == null || c.transform.position.z < found.transform.position.z)) {
					found = c;
				}
			}
			return found;
		}
	}
}
