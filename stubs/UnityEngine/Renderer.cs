// Stand-in for UnityEngine.Renderer (Unity engine): nothing is drawn; the material and enabled state are kept.
namespace UnityEngine {
	public class Renderer : Component {
		public bool enabled { get; set; } = true;
		public Material material { get; set; }
	}
}
