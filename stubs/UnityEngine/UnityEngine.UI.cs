// Stand-in for the namespace UnityEngine.UI (Unity engine): imported by src, nothing in it is used.
namespace UnityEngine.UI {
	internal static class NamespaceMarker {
	}
}
