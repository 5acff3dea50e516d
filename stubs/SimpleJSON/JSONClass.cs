// Stand-in for JSONClass (SimpleJSON, as bundled with the GG SDK): a JSON object, its fields in the order they were set.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

public class JSONClass : JSONNode
{
	Dictionary<string, JSONNode> m_fields = new Dictionary<string, JSONNode>();

	public override JSONNode this[string key]
	{
		get
		{
			JSONNode node;
			return m_fields.TryGetValue(key, out node) ? node : new JSONNode();
		}
		set { m_fields[key] = value; }
	}

	public override int Count
	{
		get { return m_fields.Count; }
	}

	public override string ToString()
	{
		return "{" + string.Join(",", m_fields.Select(f => JsonSerializer.Serialize(f.Key) + ":" + f.Value.ToString())) + "}";
	}
}
