// Stand-in for UnityEngine.Collider2D (Unity engine): base of the 2D shapes that Physics2D looks through.
namespace UnityEngine {
	public class Collider2D : Behaviour {
		// Whether the world point lies in the shape (its x/y plane).
		internal virtual bool Contains(Vector2 point) { return false; }
	}
}
