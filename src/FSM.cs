using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A state machine of named states. A state may refuse to be left (CanTransferTo). Going to a
/// state with pauseCurrent keeps the current one paused, and ResumeLastState goes back to it;
/// without a paused state, ResumeLastState goes to the default state.
/// </summary>
public class FSM<T> : IEnumerable<KeyValuePair<string, T>> where T : IState
{
	Dictionary<string, T> m_states = new Dictionary<string, T>();
	string m_default;
	T m_current;
	T m_next;
	T m_paused;

	public T current
	{
		get { return m_current; }
	}

	/// <summary>
	/// The state being entered, while the current one ends.
	/// </summary>
	public T nextState
	{
		get { return m_next; }
	}

	public void AddState(T state)
	{
		m_states[state.name] = state;
	}

	public T GetState(string name)
	{
		T state;
		m_states.TryGetValue(name, out state);
		return state;
	}

	public void SetDefaultState(string name)
	{
		m_default = name;
	}

	public bool GotoState(string name)
	{
		return GotoState(name, false, false, null);
	}

	public bool GotoState(string name, bool restartSame, bool pauseCurrent, JsonTree cfg)
	{
		T next = GetState(name);
		if (next == null)
		{
			Debug.LogError("no state " + name);
			return false;
		}
		if (m_current != null && !m_current.CanTransferTo(name, cfg)) return false;
		if (next == m_current && !restartSame)
		{
			next.Restart(cfg);
			return true;
		}
		Transfer(next, cfg, pauseCurrent);
		return true;
	}

	public void ResumeLastState()
	{
		if (m_paused == null)
		{
			T def = m_default != null ? GetState(m_default) : null;
			if (def != null) Transfer(def, null, false);
			return;
		}
		T last = m_paused;
		m_paused = null;
		m_next = last;
		if (m_current != null) m_current.End();
		m_current = last;
		m_next = null;
		last.Resume();
	}

	void Transfer(T next, JsonTree cfg, bool pauseCurrent)
	{
		m_next = next;
		if (m_paused != null)
		{
			m_paused.End();
			m_paused = null;
		}
		if (m_current != null)
		{
			if (pauseCurrent)
			{
				m_current.Pause();
				m_paused = m_current;
			}
			else
			{
				m_current.End();
			}
		}
		m_current = next;
		m_next = null;
		next.Start(cfg);
	}

	public void Update()
	{
		if (m_current != null) m_current.Update();
	}

	public void OnFrameUpdate()
	{
		if (m_current != null) m_current.OnFrameUpdate();
	}

	public void PauseCurrentState()
	{
		if (m_current != null) m_current.Pause();
	}

	public void ResumeCurrentState()
	{
		if (m_current != null) m_current.Resume();
	}

	public IEnumerator<KeyValuePair<string, T>> GetEnumerator()
	{
		return m_states.GetEnumerator();
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return GetEnumerator();
	}
}
