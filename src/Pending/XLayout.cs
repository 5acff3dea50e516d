using UnityEngine;

/// <summary>
/// Placeholder for XLayout while issue 6 writes it: only the members UIRechargeShop calls. Rows and
/// texts are child objects (a text a UILabel) in the order added; a tag names its object's style.
/// Game.csproj drops it once src/XLayout.cs builds.
/// </summary>
public class XLayout : MonoBehaviour
{
	public bool auto_adjust_size = true;

	string m_cssTag;

	public XLayout SetCSSTag(string tag)
	{
		m_cssTag = tag;
		return this;
	}

	public XLayout AddHorizontal()
	{
		GameObject row = new GameObject("row");
		row.transform.parent = transform;
		return row.AddComponent<XLayout>();
	}

	public void AddText(string text)
	{
		GameObject label = new GameObject("text");
		label.transform.parent = transform;
		label.AddComponent<UILabel>().text = text;
	}

	public void Clear()
	{
		foreach (Transform child in transform)
			Destroy(child.gameObject);
	}

	/// <summary>
	/// Nothing is placed without a screen.
	/// </summary>
	public void Layout()
	{
	}
}
