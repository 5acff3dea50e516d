// Stand-in for the namespace fastJSON (fastJSON library): imported by src, nothing in it is used.
namespace fastJSON {
	internal static class NamespaceMarker {
	}
}
