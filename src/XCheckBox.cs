using UnityEngine;

/// <summary>
/// A box that a click checks or unchecks; its child "check" shows while it is checked.
/// </summary>
public class XCheckBox : MonoBehaviour
{
	public delegate void OnCheckChanged(bool isCheck);

	bool m_check;
	OnCheckChanged m_cb;

	public void SetListener(OnCheckChanged cb)
	{
		m_cb = cb;
	}

	/// <summary>
	/// The listener hears of a change only.
	/// </summary>
	public void SetCheck(bool check)
	{
		bool changed = check != m_check;
		m_check = check;
		gameObject.FindSubObject("check").SetActive(check);
		if (changed && m_cb != null)
			m_cb(check);
	}

	void OnClick()
	{
		SetCheck(!m_check);
	}
}
