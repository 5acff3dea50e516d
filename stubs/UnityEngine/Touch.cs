// Stand-in for UnityEngine.Touch (Unity engine): one finger on the screen, made by the host.
namespace UnityEngine {
	public struct Touch {
		public Touch(int fingerId, Vector2 position, TouchPhase phase, Vector2 deltaPosition = default(Vector2)) {
			this.fingerId = fingerId;
			this.position = position;
			this.phase = phase;
			this.deltaPosition = deltaPosition;
		}

		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
	}
}
