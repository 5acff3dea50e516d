using UnityEngine;

/// <summary>
/// A number on its label that counts from one value to another over a time.
/// </summary>
public class XCounter : MonoBehaviour
{
	int m_from;
	int m_to;
	float m_duration;
	float m_elapsed;
	bool m_counting;

	/// <summary>
	/// Counts over duration seconds, evenly, ending on to.
	/// </summary>
	public void StartCount(int from, int to, float duration)
	{
		m_from = from;
		m_to = to;
		m_duration = duration;
		m_elapsed = 0;
		m_counting = true;
		Show(from);
	}

	void Update()
	{
		if (!m_counting)
			return;
		m_elapsed += Time.deltaTime;
		if (m_elapsed >= m_duration)
		{
			m_counting = false;
			Show(m_to);
		}
		else
		{
			Show(m_from + (int)((m_to - m_from) * m_elapsed / m_duration));
		}
	}

	void Show(int value)
	{
		GetComponent<UILabel>().text = value.ToString();
	}
}
