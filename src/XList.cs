using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A list widget: its first child is the item template, and Resize makes that many items of it,
/// named by their index ("0", "1", ...).
/// </summary>
public class XList : MonoBehaviour
{
	List<GameObject> m_items = new List<GameObject>();
	int m_count;

	public int count
	{
		get { return m_count; }
	}

	public UIWidget this[int index]
	{
		get { return m_items[index].GetComponent<UIWidget>(); }
	}

	/// <summary>
	/// Items past count are hidden and kept for a later Resize.
	/// </summary>
	public void Resize(int count)
	{
		if (m_items.Count == 0)
		{
			if (transform.childCount == 0)
				return;
			m_items.Add(transform.GetChild(0).gameObject);
		}
		while (m_items.Count < count)
		{
			GameObject item = (GameObject)Instantiate(m_items[0]);
			item.transform.parent = transform;
			m_items.Add(item);
		}
		for (int i = 0; i < m_items.Count; i++)
		{
			m_items[i].name = i.ToString();
			m_items[i].SetActive(i < count);
		}
		m_count = count;
	}

	/// <summary>
	/// An item a text, shown on the item's label.
	/// </summary>
	public void SetTexts(List<string> texts)
	{
		Resize(texts.Count);
		for (int i = 0; i < texts.Count; i++)
			this[i].GetComponent<UILabel>().text = texts[i];
	}

	// ---- scrolling ----

	public enum AUTO_SCROLL_MODE
	{
		NONE,
		FIRST,
	}

	public AUTO_SCROLL_MODE autoScrollMode = AUTO_SCROLL_MODE.FIRST;

	/// <summary>
	/// Back to the list's start, in the scroll view that holds it (with FIRST).
	/// </summary>
	public void UpdateScroll()
	{
		UIScrollView view = NGUITools.FindInParents<UIScrollView>(gameObject);
		if (autoScrollMode == AUTO_SCROLL_MODE.FIRST && view != null)
			view.ResetPosition();
	}
}
