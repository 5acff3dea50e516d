// Stand-in for UnityEngine.Animation (Unity engine): nothing is animated; the clip and play state are kept.
namespace UnityEngine {
	public class Animation : Behaviour {
		public AnimationClip clip { get; set; }
		public bool isPlaying { get; private set; }

		public bool Play() { isPlaying = true; return true; }
		public bool Play(string animation) { isPlaying = true; return true; }
		public void Stop() { isPlaying = false; }
	}
}
