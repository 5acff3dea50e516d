using System.Collections.Generic;

/// <summary>
/// The properties of an object (the player, a hero, a unit). A change fires
/// "property_change.&lt;path&gt;" on the object's EventController for the changed path and each
/// path above it. Keys the object lacks fall back to its prototype (its config row).
/// </summary>
public class PropController : XObjectBehaviour
{
	public JsonTree props = new JsonTree();

	EventController m_eventCtrl;

	EventController eventCtrl
	{
		get
		{
			if (m_eventCtrl == null) m_eventCtrl = gameObject.GetEventController();
			return m_eventCtrl;
		}
	}

	public void SetPrototype(JsonTree prototype)
	{
		props.prototype = prototype;
	}

	public int GetInt(string key)
	{
		return props.GetInt(key);
	}

	public float GetFloat(string key)
	{
		return props.GetFloat(key);
	}

	public float GetFloat(string key, float defaultValue)
	{
		return props.GetFloat(key, defaultValue);
	}

	public string GetString(string key)
	{
		return props.GetString(key);
	}

	public bool GetBool(string key)
	{
		return props.GetBool(key);
	}

	public JsonTree GetSubJsonTree(string key)
	{
		return props.GetSubJsonTree(key);
	}

	public void SetInt(string key, int value)
	{
		Set(key, value, true);
	}

	public void SetFloat(string key, float value)
	{
		Set(key, value, true);
	}

	public void SetBool(string key, bool value)
	{
		Set(key, value, true);
	}

	public void SetBool(string key, bool value, bool fireEvent)
	{
		Set(key, value, fireEvent);
	}

	void Set(string key, object value, bool fireEvent)
	{
		object old = props.GetObject(key);
		props.SetObject(key, value);
		if (fireEvent && !Equals(old, value)) FirePropertyChangeEvent(key);
	}

	/// <summary>
	/// Merges a tree of changed properties into the properties and fires their events; a null
	/// value removes its key.
	/// </summary>
	public void UpdatePropertySet(JsonTree changes)
	{
		List<string> changed = new List<string>();
		Merge(props, changes, "", changed);
		foreach (string path in changed)
		{
			FirePropertyChangeEvent(path);
		}
	}

	static void Merge(JsonTree to, JsonTree from, string prefix, List<string> changed)
	{
		foreach (var kv in from)
		{
			string path = prefix + kv.Key;
			JsonTree sub = kv.Value as JsonTree;
			JsonTree old = to.GetSubJsonTree(kv.Key);
			if (sub != null && old != null && to.GetObject(kv.Key) is JsonTree)
			{
				Merge(old, sub, path + ".", changed);
			}
			else if (kv.Value == null)
			{
				to.Remove(kv.Key);
			}
			else
			{
				to.SetObject(kv.Key, kv.Value);
			}
			for (string p = path; ; p = p.Substring(0, p.LastIndexOf('.')))
			{
				if (!changed.Contains(p)) changed.Add(p);
				if (p.IndexOf('.') < 0) break;
			}
		}
	}

	public void FirePropertyChangeEvent(string key)
	{
		eventCtrl.FireEvent("property_change." + key, JsonTree.Create("key", key));
	}

	public void SetPropertyChangeEventListener(string key, object owner, CsCallbackFunc cb)
	{
		eventCtrl.SetEventListener("property_change." + key, owner, cb);
	}
}
