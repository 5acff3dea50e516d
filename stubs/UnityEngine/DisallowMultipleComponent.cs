// Stand-in for UnityEngine.DisallowMultipleComponent (Unity engine): editor metadata, no effect.
namespace UnityEngine {
	[System.AttributeUsage(System.AttributeTargets.Class)]
	public sealed class DisallowMultipleComponent : System.Attribute {
	}
}
