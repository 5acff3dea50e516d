using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lays out what is added to it: the root stacks its parts top down, a layout made by
/// AddHorizontal puts them side by side. A part's size is its widget's (a layout's, what it
/// holds), parted by the "spacing" of its css tag; the whole is placed at the pivot.
/// </summary>
public class XLayout : MonoBehaviour
{
	public bool auto_adjust_size;
	public UIWidget.Pivot pivot = UIWidget.Pivot.TopLeft;
	bool m_horizontal;
	int m_spacing;
	Vector2 m_size;

	public XLayout SetCSSTag(string tag)
	{
		JsonTree css = XStyleMgr.instance.GetCSS(tag);
		m_spacing = css != null ? css.GetInt("spacing") : 0;
		return this;
	}

	public XLayout AddHorizontal()
	{
		XLayout row = Add<XLayout>("horizontal");
		row.m_horizontal = true;
		return row;
	}

	public void AddText(string text)
	{
		Add<UILabel>("text").text = text;
	}

	public void AddTextKey(string key)
	{
		Add<UILabel>("text").SetTextKey(key);
	}

	public void AddDiamond(int value)
	{
		AddResource("diamond", value);
	}

	public void AddMoney(int value)
	{
		AddResource("money", value);
	}

	public void AddTW(int value)
	{
		AddResource("tw", value);
	}

	public void AddHonor(int value)
	{
		AddResource("honor", value);
	}

	/// <summary>
	/// The items in boxes, columns to a row.
	/// </summary>
	public void AddItemList(List<ID_Count> items, int columns)
	{
		XLayout grid = Add<XLayout>("items");
		XLayout row = null;
		for (int i = 0; i < items.Count; i++)
		{
			if (i % columns == 0)
				row = grid.AddHorizontal();
			XViewBox box = row.Add<UIWidget>("item").gameObject.AddComponent<XViewBox>();
			box.showCount = true;
			box.SetItem(items[i].id, items[i].count);
		}
	}

	public void Clear()
	{
		foreach (Transform child in transform)
		{
			child.SetParent(null);
			Destroy(child.gameObject);
		}
	}

	public void Layout()
	{
		float along = 0;
		float across = 0;
		List<Transform> parts = new List<Transform>();
		foreach (Transform child in transform)
			parts.Add(child);
		foreach (Transform part in parts)
		{
			Vector2 size = SizeOf(part);
			part.localPosition = m_horizontal ? new Vector3(along, 0, 0) : new Vector3(0, -along, 0);
			along += (m_horizontal ? size.x : size.y) + m_spacing;
			across = Mathf.Max(across, m_horizontal ? size.y : size.x);
		}
		along = Mathf.Max(0, along - m_spacing);
		m_size = m_horizontal ? new Vector2(along, across) : new Vector2(across, along);
		Vector3 shift = new Vector3(-m_size.x * ((int)pivot % 3) / 2, m_size.y * ((int)pivot / 3) / 2, 0);
		foreach (Transform part in parts)
			part.localPosition += shift;
		UIWidget widget = GetComponent<UIWidget>();
		if (auto_adjust_size && widget != null)
		{
			widget.width = (int)m_size.x;
			widget.height = (int)m_size.y;
		}
	}

	Vector2 SizeOf(Transform part)
	{
		XLayout layout = part.GetComponent<XLayout>();
		if (layout != null)
		{
			layout.Layout();
			return layout.m_size;
		}
		UIWidget widget = part.GetComponent<UIWidget>();
		return widget != null ? widget.localSize : Vector2.zero;
	}

	void AddResource(string icon, int value)
	{
		Add<UISprite>("icon").SetSpriteName(icon);
		Add<UILabel>("text").text = value.ToString();
	}

	T Add<T>(string name) where T : Component
	{
		GameObject go = new GameObject(name);
		go.layer = gameObject.layer;
		go.transform.SetParent(transform, false);
		return go.AddComponent<T>();
	}
}
