// Stand-in for UnityEngine.WaitForSeconds (Unity engine): resumes a coroutine once Time.time has moved on by the seconds.
namespace UnityEngine {
	public sealed class WaitForSeconds : YieldInstruction {
		internal readonly float m_seconds;

		public WaitForSeconds(float seconds) { m_seconds = seconds; }
	}
}
