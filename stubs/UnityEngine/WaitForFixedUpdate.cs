// Stand-in for UnityEngine.WaitForFixedUpdate (Unity engine): resumes a coroutine in the next frame.
namespace UnityEngine {
	public sealed class WaitForFixedUpdate : YieldInstruction {
	}
}
