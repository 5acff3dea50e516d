// Stand-in for UnityEngine.Font (Unity engine): a named placeholder.
namespace UnityEngine {
	public class Font : Object {
		public Font() { }
		public Font(string name) { this.name = name; }
	}
}
