using UnityEngine;

/// <summary>
/// Something with its own clock that stops while it is paused.
/// </summary>
public class XPauseable
{
	bool m_paused = false;
	float m_pauseStart;
	float m_pausedTotal;

	public virtual void Init()
	{
		m_paused = false;
		m_pausedTotal = 0;
	}

	public virtual bool IsPause()
	{
		return m_paused;
	}

	public virtual void Pause()
	{
		if (m_paused) return;
		m_paused = true;
		m_pauseStart = Time.time;
	}

	public virtual void Resume()
	{
		if (!m_paused) return;
		m_paused = false;
		m_pausedTotal += Time.time - m_pauseStart;
	}

	public float GetTime()
	{
		return (m_paused ? m_pauseStart : Time.time) - m_pausedTotal;
	}
}
