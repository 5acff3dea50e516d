// Stand-in for the namespace IXNOREN (an outside library): imported by src, nothing in it is used.
namespace IXNOREN {
	internal static class NamespaceMarker {
	}
}
