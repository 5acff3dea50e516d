using UnityEngine;

/// <summary>
/// A count picker: the buttons "minus", "plus" and "max" change the count shown on "num", within
/// the bounds set.
/// </summary>
public class XSelectNumWidget : MonoBehaviour
{
	int m_min;
	int m_max;
	int m_num;
	UIEventCallback m_onChange;

	/// <summary>
	/// Starts at min; onChange gets {"num"} at once and on each change.
	/// </summary>
	public void SetSelectNumWidget(int min, int max, UIEventCallback onChange)
	{
		m_min = min;
		m_max = Mathf.Max(min, max);
		m_onChange = onChange;
		gameObject.GetWidget<UIButton>("minus").SetListener(delegate { Select(m_num - 1); });
		gameObject.GetWidget<UIButton>("plus").SetListener(delegate { Select(m_num + 1); });
		gameObject.GetWidget<UIButton>("max").SetListener(delegate { Select(m_max); });
		Select(min);
	}

	public int GetNum()
	{
		return m_num;
	}

	void Select(int num)
	{
		m_num = Mathf.Clamp(num, m_min, m_max);
		gameObject.GetWidget<UILabel>("num").text = m_num.ToString();
		if (m_onChange != null)
			m_onChange(JsonTree.Create("num", m_num));
	}
}
