// Stand-in for UnityEngine.Texture (Unity engine): a named placeholder with a size.
namespace UnityEngine {
	public class Texture : Object {
		public int width { get; set; }
		public int height { get; set; }
	}
}
