// Stand-in for UnityEngine.ExecuteInEditMode (Unity engine): editor metadata, no effect.
namespace UnityEngine {
	[System.AttributeUsage(System.AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : System.Attribute {
	}
}
