// Stand-in for UnityEngine.TextMesh (Unity engine): 3D text, keeping its text and color.
namespace UnityEngine {
	public class TextMesh : Component {
		public string text { get; set; } = "";
		public Color color { get; set; } = Color.white;
	}
}
