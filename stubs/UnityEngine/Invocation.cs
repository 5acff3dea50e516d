// Stand-in engine internals (Unity engine): one pending MonoBehaviour.InvokeRepeating timer.
namespace UnityEngine {
	internal sealed class Invocation {
		internal readonly MonoBehaviour m_owner;
		internal readonly string m_method;
		internal readonly float m_repeat;
		internal double m_time;

		internal Invocation(MonoBehaviour owner, string method, float delay, float repeat) {
			m_owner = owner;
			m_method = method;
			m_repeat = repeat;
			m_time = Time.s_time + delay;
		}

		// Fires each timer whose time has come and moves it on by its rate, even on a disabled script.
		internal static void RunPass() {
			foreach (Invocation inv in EngineHost.s_invocations.ToArray()) {
				if (Time.s_time < inv.m_time || !EngineHost.s_invocations.Contains(inv)) {
					continue;
				}
				inv.m_time += inv.m_repeat;
				if (!inv.m_owner.Send(inv.m_method, null, 0)) {
					Debug.LogError("Trying to Invoke method: " + inv.m_owner.GetType().Name + "." + inv.m_method + " couldn't be called.");
				}
			}
		}
	}
}
