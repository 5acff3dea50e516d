// Stand-in for UnityEngine.ParticleSystem (Unity engine): no particles; the emission and play state are kept.
namespace UnityEngine {
	public class ParticleSystem : Component {
		public bool enableEmission { get; set; } = true;
		public bool isPlaying { get; private set; }

		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}
}
