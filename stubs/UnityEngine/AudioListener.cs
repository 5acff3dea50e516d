// Stand-in for UnityEngine.AudioListener (Unity engine): only the master volume, kept (no audio).
namespace UnityEngine {
	public class AudioListener : Behaviour {
		public static float volume { get; set; } = 1f;
	}
}
