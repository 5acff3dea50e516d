using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;

/// <summary>
/// The game's property tree: parsed from and printed to JSON, read through dotted paths
/// ("a.b.c"). A key the tree lacks is looked up in its prototype, so a row of the player's data
/// falls back to its config row. Arrays are kept as List&lt;object&gt;.
/// </summary>
public class JsonTree : IEnumerable<KeyValuePair<string, object>>
{
	public static JsonTree Empty = new JsonTree();

	Dictionary<string, object> m_dict = new Dictionary<string, object>();

	/// <summary>
	/// Find asks it only after this tree and its dotted path miss; Clone shares it rather than
	/// copying it.
	/// </summary>
	public JsonTree prototype { get; set; }

	public JsonTree()
	{
	}

	public static JsonTree Create(params object[] keyValuePairs)
	{
		JsonTree tree = new JsonTree();
		// Arguments are read as key, value pairs, and an odd last argument is dropped; keys go
		// through SetObject, so Create("a.b", 1) gives {"a":{"b":1}}.
		for (int i = 0; i + 1 < keyValuePairs.Length; i += 2)
		{
			tree.SetObject(keyValuePairs[i].ToString(), keyValuePairs[i + 1]);
		}
		return tree;
	}

	public static JsonTree AllocateJsonTree()
	{
		return new JsonTree();
	}

	/// <summary>
	/// Empties the tree and drops its prototype; the tree is not kept for reuse, since
	/// AllocateJsonTree always makes a new one.
	/// </summary>
	public static void FreeJsonTree(JsonTree tree)
	{
		tree.Clear();
	}

	public static JsonTree Parse(string json)
	{
		JsonTree tree = new JsonTree();
		return tree.SetJsonString(json) ? tree : null;
	}

	public bool SetJsonString(string json)
	{
		try
		{
			using (JsonDocument doc = JsonDocument.Parse(json))
			{
				// A root array or scalar gives false and leaves the old contents, because Clear
				// runs only once the root is known to be an object.
				if (doc.RootElement.ValueKind != JsonValueKind.Object) return false;
				Clear();
				foreach (JsonProperty p in doc.RootElement.EnumerateObject())
				{
					m_dict[p.Name] = FromElement(p.Value);
				}
			}
			return true;
		}
		catch (JsonException)
		{
			return false;
		}
	}

	static object FromElement(JsonElement e)
	{
		switch (e.ValueKind)
		{
		case JsonValueKind.Object:
			JsonTree tree = new JsonTree();
			foreach (JsonProperty p in e.EnumerateObject())
			{
				tree.m_dict[p.Name] = FromElement(p.Value);
			}
			return tree;
		case JsonValueKind.Array:
			List<object> list = new List<object>();
			foreach (JsonElement item in e.EnumerateArray())
			{
				list.Add(FromElement(item));
			}
			return list;
		case JsonValueKind.String:
			return e.GetString();
		case JsonValueKind.Number:
			long l;
			// A whole number that fits a long stays long, so 3 gives 3L, while 3.0 and 1e30 give
			// double.
			if (e.TryGetInt64(out l)) return l;
			return e.GetDouble();
		case JsonValueKind.True:
			return true;
		case JsonValueKind.False:
			return false;
		default:
			return null;
		}
	}

	// ---- lookup ----

	object Find(string key)
	{
		if (key == null) return null;
		object val;
		// A key stored with a null value stops the search here: ContainsKey says false and getters
		// give their default, yet the prototype's value for that key stays hidden.
		if (m_dict.TryGetValue(key, out val)) return val;
		int dot = key.IndexOf('.');
		if (dot > 0)
		{
			// Only the first dot splits, and an array comes back as a tree keyed by index, so
			// "items.0" reads the first element of the "items" array.
			JsonTree sub = GetSubJsonTree(key.Substring(0, dot));
			if (sub != null)
			{
				val = sub.Find(key.Substring(dot + 1));
				// A miss inside the subtree falls through to the prototype with the whole dotted
				// key, so a player row lacking "a.b" reads its config row's "a.b".
				if (val != null) return val;
			}
		}
		return prototype != null ? prototype.Find(key) : null;
	}

	public bool ContainsKey(string key)
	{
		return Find(key) != null;
	}

	public object GetObject(string key)
	{
		return Find(key);
	}

	public string GetString(string key)
	{
		return GetString(key, null);
	}

	public string GetString(string key, string defaultValue)
	{
		object val = Find(key);
		if (val == null) return defaultValue;
		if (val is string) return (string)val;
		if (val is bool) return (bool)val ? "true" : "false";
		// Subtrees and arrays come back as their JSON text, e.g. a list of 1 and 2 gives "[1,2]".
		if (val is JsonTree || val is IList) return ToJson(val);
		return Convert.ToString(val, CultureInfo.InvariantCulture);
	}

	public int GetInt(string key)
	{
		return GetInt(key, 0);
	}

	public int GetInt(string key, int defaultValue)
	{
		double d;
		// Truncates toward zero, so 2.9 and "2.9" both give 2; true gives 1, and text that isn't a
		// number gives the default.
		return ToDouble(Find(key), out d) ? (int)d : defaultValue;
	}

	public float GetFloat(string key)
	{
		return GetFloat(key, 0);
	}

	public float GetFloat(string key, float defaultValue)
	{
		double d;
		return ToDouble(Find(key), out d) ? (float)d : defaultValue;
	}

	public bool GetBool(string key)
	{
		return GetBool(key, false);
	}

	public bool GetBool(string key, bool defaultValue)
	{
		object val = Find(key);
		if (val is bool) return (bool)val;
		if (val is string)
		{
			// Text is matched ignoring case, so "TRUE" is true; other text goes on to the number
			// test, so "0" is false and "yes" gives the default.
			string s = ((string)val).ToLowerInvariant();
			if (s == "true") return true;
			if (s == "false") return false;
		}
		double d;
		return ToDouble(val, out d) ? d != 0 : defaultValue;
	}

	public T GetEnum<T>(string key) where T : struct
	{
		object val = Find(key);
		T result;
		// A name matches ignoring case; a number is cast even when no member has it, so 7 gives
		// (T)7.
		if (val is string && Enum.TryParse<T>((string)val, true, out result)) return result;
		double d;
		if (ToDouble(val, out d)) return (T)Enum.ToObject(typeof(T), (int)d);
		return default(T);
	}

	public DateTime GetTime(string key)
	{
		return GetTime(key, default(DateTime));
	}

	/// <summary>
	/// A time is kept as UTC seconds since 1970 or as a date string.
	/// </summary>
	public DateTime GetTime(string key, DateTime defaultValue)
	{
		object val = Find(key);
		DateTime time;
		if (val is string && DateTime.TryParse((string)val, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out time)) return time;
		double d;
		// A number counts seconds since the Unix epoch, so 86400 gives one day after it; date text
		// without a zone is taken as UTC.
		if (ToDouble(val, out d)) return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(d);
		return defaultValue;
	}

	public JsonTree GetSubJsonTree(string key)
	{
		object val = Find(key);
		// An array comes back as a new tree keyed "0", "1"…, so setting keys on it leaves the
		// array unchanged; a stored subtree comes back as itself; any other value gives null.
		IList list = val as IList;
		if (list != null)
		{
			JsonTree tree = new JsonTree();
			for (int i = 0; i < list.Count; i++)
			{
				tree.m_dict[i.ToString()] = list[i];
			}
			return tree;
		}
		return val as JsonTree;
	}

	public List<JsonTree> GetSubJsonTreeList(string key)
	{
		List<JsonTree> result = new List<JsonTree>();
		foreach (object item in Items(key))
		{
			if (item is JsonTree) result.Add((JsonTree)item);
		}
		return result;
	}

	public List<string> GetStringList(string key)
	{
		List<string> result = new List<string>();
		foreach (object item in Items(key))
		{
			result.Add(item is string ? (string)item : Convert.ToString(item, CultureInfo.InvariantCulture));
		}
		return result;
	}

	public List<int> GetIntList(string key)
	{
		List<int> result = new List<int>();
		double d;
		foreach (object item in Items(key))
		{
			// An item that isn't a number becomes 0 rather than being skipped, so positions match
			// the source.
			result.Add(ToDouble(item, out d) ? (int)d : 0);
		}
		return result;
	}

	public List<float> GetFloatList(string key)
	{
		List<float> result = new List<float>();
		double d;
		foreach (object item in Items(key))
		{
			result.Add(ToDouble(item, out d) ? (float)d : 0);
		}
		return result;
	}

	/// <summary>
	/// A list is a JSON array, or a string of values parted by commas.
	/// </summary>
	IEnumerable Items(string key)
	{
		object val = Find(key);
		// Arrays are used as stored and a subtree gives its values; text is split at each comma
		// without trimming, so "a, b" gives "a" and " b".
		if (val is IEnumerable && !(val is string) && !(val is JsonTree)) return (IEnumerable)val;
		if (val is JsonTree) return ((JsonTree)val).m_dict.Values;
		string s = val as string;
		if (!string.IsNullOrEmpty(s)) return s.Split(',');
		return new object[0];
	}

	static bool ToDouble(object val, out double d)
	{
		d = 0;
		if (val == null) return false;
		if (val is bool)
		{
			d = (bool)val ? 1 : 0;
			return true;
		}
		// Parsed in the invariant culture, so "1.5" reads the same on every device and "1,5"
		// fails.
		if (val is string) return double.TryParse((string)val, NumberStyles.Float, CultureInfo.InvariantCulture, out d);
		if (val is IConvertible)
		{
			try
			{
				d = Convert.ToDouble(val, CultureInfo.InvariantCulture);
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}
		return false;
	}

	public List<string> GetKeys()
	{
		return new List<string>(m_dict.Keys);
	}

	public ICollection<string> Keys
	{
		// The live key collection, unlike GetKeys' copy; changing the tree while walking it
		// throws.
		get { return m_dict.Keys; }
	}

	public int Count
	{
		get { return m_dict.Count; }
	}

	// ---- setters ----

	public void SetObject(string key, object value)
	{
		int dot = key.IndexOf('.');
		// A key stored whole with its dot is overwritten whole. Otherwise the head names a
		// subtree, which is made new when absent or when it holds a value that isn't a tree. A new
		// local "a" then hides the prototype's "a" from GetSubJsonTree, though a dotted read such
		// as "a.c" still reaches the prototype.
		if (dot > 0 && !m_dict.ContainsKey(key))
		{
			string head = key.Substring(0, dot);
			JsonTree sub = m_dict.ContainsKey(head) ? m_dict[head] as JsonTree : null;
			if (sub == null)
			{
				sub = new JsonTree();
				m_dict[head] = sub;
			}
			sub.SetObject(key.Substring(dot + 1), value);
			return;
		}
		m_dict[key] = value;
	}

	public void Add(string key, object value)
	{
		SetObject(key, value);
	}

	public void SetString(string key, string value)
	{
		SetObject(key, value);
	}

	public void SetInt(string key, int value)
	{
		SetObject(key, value);
	}

	public void SetFloat(string key, float value)
	{
		SetObject(key, value);
	}

	public void SetBool(string key, bool value)
	{
		SetObject(key, value);
	}

	public void SetSubJsonTree(string key, JsonTree value)
	{
		SetObject(key, value);
	}

	public void SetEventCallback(string key, XEventHandler cb)
	{
		SetObject(key, cb);
	}

	public void AddInt(string key, int value)
	{
		// The read goes through Find, so the prototype counts: a prototype "hp" of 100 plus 5
		// stores a local 105.
		SetInt(key, GetInt(key) + value);
	}

	public void AddFloat(string key, float value)
	{
		SetFloat(key, GetFloat(key) + value);
	}

	public bool Remove(string key)
	{
		// Removes only a key stored here whole, without following dots; any prototype value for it
		// shows again.
		return m_dict.Remove(key);
	}

	public void Clear()
	{
		m_dict.Clear();
		prototype = null;
	}

	/// <summary>
	/// Adds every number of other to the same key here; keys missing here are added only when
	/// addMissingKeys is set.
	/// </summary>
	public void AddNumberic(JsonTree other, bool addMissingKeys)
	{
		double d;
		foreach (var kv in other.m_dict)
		{
			// Text and bools in other are skipped even when they read as numbers. A key that
			// exists only in the prototype counts as missing, and results are stored as floats.
			if (!ToDouble(kv.Value, out d) || kv.Value is string || kv.Value is bool) continue;
			if (!addMissingKeys && !m_dict.ContainsKey(kv.Key)) continue;
			SetFloat(kv.Key, GetFloat(kv.Key) + (float)d);
		}
	}

	/// <summary>
	/// Multiplies each number here by the number of the same key in other.
	/// </summary>
	public void mulNumberic(JsonTree other)
	{
		double d;
		foreach (string key in GetKeys())
		{
			object val = m_dict[key];
			if (val is string || val is bool || !ToDouble(val, out d)) continue;
			// Only keys stored in other itself count; their values are read by GetFloat, so text
			// "2" doubles the number and a non-number gives 0.
			if (other.m_dict.ContainsKey(key)) SetFloat(key, (float)d * other.GetFloat(key));
		}
	}

	public void EachAddNumber(float value)
	{
		double d;
		foreach (string key in GetKeys())
		{
			object val = m_dict[key];
			if (val is string || val is bool || !ToDouble(val, out d)) continue;
			// Only this tree's own top-level numbers change; subtrees, text and the prototype stay
			// as they are.
			SetFloat(key, (float)d + value);
		}
	}

	/// <summary>
	/// Copies every key of other over this tree.
	/// </summary>
	public void Replace(JsonTree other)
	{
		foreach (var kv in other.m_dict)
		{
			// Values are shared, not cloned, and keys found only here stay.
			m_dict[kv.Key] = kv.Value;
		}
	}

	public JsonTree Clone()
	{
		JsonTree tree = new JsonTree();
		foreach (var kv in m_dict)
		{
			tree.m_dict[kv.Key] = CloneValue(kv.Value);
		}
		// Subtrees and List<object> values are copied deeply; the prototype and every other value
		// are shared.
		tree.prototype = prototype;
		return tree;
	}

	static object CloneValue(object val)
	{
		if (val is JsonTree) return ((JsonTree)val).Clone();
		if (val is List<object>) return ((List<object>)val).ConvertAll(CloneValue);
		return val;
	}

	/// <summary>
	/// Reads "id:count" strings.
	/// </summary>
	public static List<ID_Count> ToID_CountArray(List<string> idCountList)
	{
		List<ID_Count> result = new List<ID_Count>();
		foreach (string s in idCountList)
		{
			string[] parts = s.Split(':');
			ID_Count ic = new ID_Count();
			ic.id = parts[0];
			// A bare id counts 1, so "101:3" gives 3 and "101" gives 1; a count that isn't an
			// integer throws FormatException.
			ic.count = parts.Length > 1 ? int.Parse(parts[1], CultureInfo.InvariantCulture) : 1;
			result.Add(ic);
		}
		return result;
	}

	public IEnumerator<KeyValuePair<string, object>> GetEnumerator()
	{
		// Walks a snapshot, so the tree can change during the loop; the prototype's keys are not
		// included.
		return new List<KeyValuePair<string, object>>(m_dict).GetEnumerator();
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return GetEnumerator();
	}

	// ---- printing ----

	public override string ToString()
	{
		return ToJson(this);
	}

	static string ToJson(object val)
	{
		StringBuilder sb = new StringBuilder();
		Write(sb, val);
		return sb.ToString();
	}

	static void Write(StringBuilder sb, object val)
	{
		if (val == null)
		{
			sb.Append("null");
		}
		else if (val is string)
		{
			// Strings and keys are quoted and escaped by JsonSerializer.
			sb.Append(JsonSerializer.Serialize((string)val));
		}
		else if (val is bool)
		{
			sb.Append((bool)val ? "true" : "false");
		}
		else if (val is JsonTree)
		{
			sb.Append('{');
			bool first = true;
			foreach (var kv in ((JsonTree)val).m_dict)
			{
				if (!first) sb.Append(',');
				first = false;
				sb.Append(JsonSerializer.Serialize(kv.Key)).Append(':');
				Write(sb, kv.Value);
			}
			sb.Append('}');
		}
		else if (val is IEnumerable)
		{
			// This branch comes after the string and JsonTree tests because both of those are
			// IEnumerable too.
			sb.Append('[');
			bool first = true;
			foreach (object item in (IEnumerable)val)
			{
				if (!first) sb.Append(',');
				first = false;
				Write(sb, item);
			}
			sb.Append(']');
		}
		else if (val is IConvertible && !(val is char) && !(val is DateTime))
		{
			// Numbers print in the invariant culture, so 1.5 stays "1.5".
			sb.Append(Convert.ToString(val, CultureInfo.InvariantCulture));
		}
		else
		{
			// Anything else, such as a char, a DateTime or a callback, prints as its quoted
			// ToString text and reads back as a string.
			sb.Append(JsonSerializer.Serialize(val.ToString()));
		}
	}

	// ---- the world-map league ----

	/// <summary>
	/// The sum of the counts of an object of counts by id, e.g. {"f1":2,"f2":3} gives 5.
	/// </summary>
	public int GetIDCountObjCount()
	{
		int count = 0;
		foreach (var kv in m_dict)
		{
			// Each value must convert to an int: text "2" counts 2, null counts 0, 2.5 rounds to
			// 2, and a subtree throws.
			count += Convert.ToInt32(kv.Value, CultureInfo.InvariantCulture);
		}
		return count;
	}
}
