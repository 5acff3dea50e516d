// Stand-in for JSONNode (SimpleJSON, as bundled with the GG SDK): a JSON value read through indexers, where a missing
// key or index reads as an empty value. The parsing is System.Text.Json's.
using System.Globalization;
using System.Text.Json;

public class JSONNode
{
	string m_value;
	bool m_quoted;

	public virtual JSONNode this[string key]
	{
		// Indexing a node that is neither an object nor an array gives a fresh empty node here,
		// where SimpleJSON's base JSONNode gives null, so converting the result to string yields
		// an empty string rather than null.
		get { return new JSONNode(); }
		set { }
	}

	public virtual JSONNode this[int index]
	{
		get { return new JSONNode(); }
	}

	public virtual int Count
	{
		get { return 0; }
	}

	public virtual string Value
	{
		get { return m_value ?? string.Empty; }
		set { m_value = value; m_quoted = true; }
	}

	public virtual JSONArray AsArray
	{
		get { return this as JSONArray; }
	}

	public virtual double AsDouble
	{
		get
		{
			double d;
			return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : 0;
		}
	}

	public virtual float AsFloat
	{
		get { return (float)AsDouble; }
	}

	public static implicit operator JSONNode(string s)
	{
		return new JSONNode { m_value = s, m_quoted = true };
	}

	public static implicit operator string(JSONNode d)
	{
		return d == null ? null : d.Value;
	}

	public override string ToString()
	{
		if (m_value == null) return "null";
		return m_quoted ? JsonSerializer.Serialize(m_value) : m_value;
	}

	public static JSONNode Parse(string json)
	{
		using (JsonDocument doc = JsonDocument.Parse(json))
		{
			return From(doc.RootElement);
		}
	}

	static JSONNode From(JsonElement e)
	{
		switch (e.ValueKind)
		{
		case JsonValueKind.Object:
			JSONClass c = new JSONClass();
			foreach (JsonProperty p in e.EnumerateObject()) c[p.Name] = From(p.Value);
			return c;
		case JsonValueKind.Array:
			JSONArray a = new JSONArray();
			foreach (JsonElement item in e.EnumerateArray()) a.Add(From(item));
			return a;
		case JsonValueKind.String:
			return e.GetString();
		case JsonValueKind.Null:
			return new JSONNode();
		default:
			return new JSONNode { m_value = e.GetRawText() };
		}
	}
}
