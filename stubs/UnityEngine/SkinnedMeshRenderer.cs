// Stand-in for UnityEngine.SkinnedMeshRenderer (Unity engine): a Renderer.
namespace UnityEngine {
	public class SkinnedMeshRenderer : Renderer {
	}
}
