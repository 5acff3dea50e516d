// Stand-in for JSONArray (SimpleJSON, as bundled with the GG SDK): a JSON list.
using System.Collections.Generic;

public class JSONArray : JSONNode
{
	List<JSONNode> m_items = new List<JSONNode>();

	public override JSONNode this[int index]
	{
		get { return index >= 0 && index < m_items.Count ? m_items[index] : new JSONNode(); }
	}

	public override int Count
	{
		get { return m_items.Count; }
	}

	public void Add(JSONNode item)
	{
		m_items.Add(item);
	}

	public override string ToString()
	{
		return "[" + string.Join(",", m_items) + "]";
	}
}
