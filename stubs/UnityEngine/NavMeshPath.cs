// Stand-in for UnityEngine.NavMeshPath (Unity engine, before 5.5): an empty path (no navmesh).
namespace UnityEngine {
	public sealed class NavMeshPath {
	}
}
