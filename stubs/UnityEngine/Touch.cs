// Stand-in for UnityEngine.Touch (Unity engine): one finger on the screen, made by the host.
namespace UnityEngine {
	public struct Touch {
		public Touch(Vector2 position, TouchPhase phase) {
			this.position = position;
			this.phase = phase;
		}

		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}
}
