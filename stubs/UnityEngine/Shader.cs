// Stand-in for UnityEngine.Shader (Unity engine): a named placeholder.
namespace UnityEngine {
	public class Shader : Object {
		public static Shader Find(string name) { return new Shader { name = name }; }
	}
}
