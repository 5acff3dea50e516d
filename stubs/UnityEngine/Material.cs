// Stand-in for UnityEngine.Material (Unity engine): a named placeholder keeping its color and texture.
namespace UnityEngine {
	public class Material : Object {
		public Material(Shader shader) {
			if (shader != null) {
				name = shader.name;
			}
		}

		public Material(Material source) {
			name = source.name;
			color = source.color;
			mainTexture = source.mainTexture;
		}

		public Color color { get; set; } = Color.white;
		public Texture mainTexture { get; set; }
	}
}
