using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A hero's growth: the level (child label "level") and the grow points into it, shown on the
/// object's progress bar and as "points/need" (child label "value"). growList[i] is what level
/// i + 1 needs to grow a level. An animated change runs over a second, through the levels
/// between.
/// </summary>
public class XGrowSlideBar : MonoBehaviour
{
	const float ANIMATION_TIME = 1f;

	List<int> m_growList = new List<int> { 1 };
	int m_maxLevel = 1;
	float m_shown;
	int m_target;
	float m_speed;

	public void SetTargetValue(int value, int level, bool animate, int maxLevel, List<int> growList)
	{
		m_growList = growList;
		m_maxLevel = maxLevel;
		MoveTo(ToPoints(level, value), animate);
	}

	public void AddValue(int value, bool animate)
	{
		MoveTo(Mathf.Min(m_target + value, ToPoints(m_maxLevel, Need(m_maxLevel))), animate);
	}

	public void ReduceValue(int value, bool animate)
	{
		MoveTo(Mathf.Max(m_target - value, 0), animate);
	}

	int Need(int level)
	{
		return m_growList[Mathf.Min(Mathf.Max(level, 1), m_growList.Count) - 1];
	}

	/// <summary>
	/// The points grown since level 1.
	/// </summary>
	int ToPoints(int level, int value)
	{
		for (int l = 1; l < level; l++)
			value += Need(l);
		return value;
	}

	void MoveTo(int points, bool animate)
	{
		m_target = points;
		if (!animate)
			m_shown = points;
		m_speed = Mathf.Abs(m_target - m_shown) / ANIMATION_TIME;
		Show();
	}

	void Update()
	{
		if (m_shown == m_target)
			return;
		float step = m_speed * Time.deltaTime;
		m_shown = Mathf.Abs(m_target - m_shown) <= step ? m_target : m_shown + (m_target > m_shown ? step : -step);
		Show();
	}

	void Show()
	{
		int level = 1;
		float value = m_shown;
		while (level < m_maxLevel && value >= Need(level))
		{
			value -= Need(level);
			level++;
		}
		GetComponent<UIProgressBar>().value = value / Need(level);
		gameObject.GetWidget<UILabel>("value").text = (int)value + "/" + Need(level);
		gameObject.GetWidget<UILabel>("level").text = level.ToString();
	}
}
