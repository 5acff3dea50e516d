// Stand-in for UnityEngine.LayerMask (Unity engine): a fixed layer table; a name not in it gets the next free layer.

namespace UnityEngine {
	public struct LayerMask {
		static readonly string[] s_names = new string[32];
		static LayerMask() {
			s_names[0] = "Default";
			s_names[1] = "TransparentFX";
			s_names[2] = "Ignore Raycast";
			s_names[4] = "Water";
			s_names[5] = "UI";
			s_names[8] = "XObject";
			s_names[9] = "Ground";
		}

		int m_Mask;

		public int value { get { return m_Mask; } set { m_Mask = value; } }

		public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
		public static implicit operator LayerMask(int intVal) { LayerMask m = new LayerMask(); m.m_Mask = intVal; return m; }

		public static int NameToLayer(string layerName) {
			if (string.IsNullOrEmpty(layerName)) {
				return -1;
			}
			int index = System.Array.IndexOf(s_names, layerName);
			if (index >= 0) {
				return index;
			}
			// Unity returns -1 for any name it has no layer for, and it never adds one.
			for (int i = 8; i < 32; i++) {
				if (s_names[i] == null) {
					s_names[i] = layerName;
					return i;
				}
			}
			return -1;
		}
	}
}
