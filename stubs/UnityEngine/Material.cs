// Stand-in for UnityEngine.Material (Unity engine): a named placeholder keeping its shader, color and texture.
namespace UnityEngine {
	public class Material : Object {
		public Material(string contents) { }

		public Material(Shader shader) {
			this.shader = shader;
			if (shader != null) {
				name = shader.name;
			}
		}

		public Material(Material source) {
			name = source.name;
			shader = source.shader;
			color = source.color;
			mainTexture = source.mainTexture;
		}

		public Shader shader { get; set; }
		public Color color { get; set; } = Color.white;
		public Texture mainTexture { get; set; }
	}
}
