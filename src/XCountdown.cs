using UnityEngine;

/// <summary>
/// Counts down on its label, then calls back once.
/// </summary>
public class XCountdown : MonoBehaviour
{
	public enum MODE
	{
		H_M_S,
	}

	float m_end;
	EventDelegate.Callback m_onFinish;
	bool m_running;

	/// <summary>
	/// Shows the seconds left as hours:minutes:seconds (H_M_S).
	/// </summary>
	public void StartCountdown(int seconds, MODE mode, EventDelegate.Callback onFinish)
	{
		m_end = Time.time + seconds;
		m_onFinish = onFinish;
		m_running = true;
		Show(seconds);
	}

	void Update()
	{
		if (!m_running)
			return;
		int left = Mathf.CeilToInt(m_end - Time.time);
		Show(Mathf.Max(left, 0));
		if (left <= 0)
		{
			m_running = false;
			if (m_onFinish != null)
				m_onFinish();
		}
	}

	void Show(int seconds)
	{
		GetComponent<UILabel>().text = string.Format("{0:D2}:{1:D2}:{2:D2}", seconds / 3600, seconds / 60 % 60, seconds % 60);
	}
}
