// Stand-in for UnityEngine.Coroutine (Unity engine): a running coroutine and the engine's stepping of it.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	public sealed class Coroutine : YieldInstruction {
		internal readonly MonoBehaviour m_owner;
		internal readonly IEnumerator m_root;
		internal string m_methodName;
		readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
		object m_wait;
		int m_readyFrame;
		double m_readyTime;
		bool m_running;
		bool m_done;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine) {
			m_owner = owner;
			m_root = routine;
			m_stack.Push(routine);
			EngineHost.s_coroutines.Add(this);
			Step();
		}

		// Ends it; coroutines waiting on it go on at once.
		internal void Stop() {
			if (m_done) {
				return;
			}
			m_done = true;
			EngineHost.s_coroutines.Remove(this);
			foreach (Coroutine c in EngineHost.s_coroutines.ToArray()) {
				if (c.m_wait == this) {
					c.Step();
				}
			}
		}

		// Runs until the next yield that waits; a yielded IEnumerator runs nested at once.
		void Step() {
			if (m_running || m_done) {
				return;
			}
			m_running = true;
			m_wait = null;
			try {
				while (true) {
					if (m_owner.m_destroyed) {
						Stop();
						return;
					}
					IEnumerator top = m_stack.Peek();
					bool more;
					try {
						more = top.MoveNext();
					} catch (Exception e) {
						Debug.LogException(e);
						Stop();
						return;
					}
					if (m_done) {
						return;
					}
					if (!more) {
						m_stack.Pop();
						if (m_stack.Count == 0) {
							Stop();
							return;
						}
						continue;
					}
					object y = top.Current;
					if (y is IEnumerator) {
						m_stack.Push((IEnumerator)y);
						continue;
					}
					Wait(y is Coroutine && ((Coroutine)y).m_done ? null : y);
					return;
				}
			} finally {
				m_running = false;
			}
		}

		// null and anything else: next frame; WaitForSeconds: next frame and once Time.time >= now + seconds.
		void Wait(object y) {
			m_wait = y;
			m_readyFrame = Time.frameCount + 1;
			m_readyTime = y is WaitForSeconds ? Time.s_time + ((WaitForSeconds)y).m_seconds : 0.0;
		}

		bool IsReady() {
			return !m_done && !m_running && !(m_wait is Coroutine) && Time.frameCount >= m_readyFrame && Time.s_time >= m_readyTime;
		}

		// A yielded WWW blocks here until its request is done.
		internal static void RunPass() {
			foreach (Coroutine c in EngineHost.s_coroutines.ToArray()) {
				if (c.IsReady()) {
					if (c.m_wait is WWW) {
						((WWW)c.m_wait).WaitDone();
					}
					c.Step();
				}
			}
		}
	}
}
