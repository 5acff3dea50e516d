// Stand-in for UnityEngine.MeshRenderer (Unity engine): a Renderer.
namespace UnityEngine {
	public class MeshRenderer : Renderer {
	}
}
