// Stand-in for UnityEngine.Time (Unity engine): simulated time, advanced by EngineHost.frameStep per frame.
namespace UnityEngine {
	public static class Time {
		internal static double s_time;
		internal static double s_realtime;

		public static float time { get { return (float)s_time; } }
		public static float deltaTime { get; private set; }
		public static float realtimeSinceStartup { get { return (float)s_realtime; } }
		public static int frameCount { get; private set; }
		public static float fixedDeltaTime { get; set; } = 0.02f;

		internal static void Advance(float step) {
			frameCount++;
			deltaTime = step;
			s_time += step;
			// Unlike Unity's wall clock, real time here advances by the same simulated step.
			s_realtime += step;
		}

		internal static void Reset() {
			s_time = s_realtime = 0.0;
			deltaTime = 0f;
			frameCount = 0;
			fixedDeltaTime = 0.02f;
		}
	}
}
