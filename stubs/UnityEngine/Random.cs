// Stand-in for UnityEngine.Random (Unity engine): seedable, deterministic (System.Random, seed 0 until set).
namespace UnityEngine {
	public static class Random {
		static int s_seed;
		static System.Random s_rng = new System.Random(0);

		public static int seed {
			get { return s_seed; }
			set { InitState(value); }
		}

		public static void InitState(int seed) {
			s_seed = seed;
			s_rng = new System.Random(seed);
		}

		// Inclusive of 1, as Unity.
		public static float value { get { return (float)(s_rng.Next(0, 16777217) / 16777216.0); } }

		public static float Range(float min, float max) { return min + (max - min) * value; }

		// The max is exclusive, as Unity.
		public static int Range(int min, int max) { return max > min ? s_rng.Next(min, max) : min; }
	}
}
