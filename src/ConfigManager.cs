using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The config tables, each read once from Resources/config/&lt;table&gt;.json: an object of rows by
/// id. "misc" holds single settings and "formula" the numbers of the formulas.
/// </summary>
public class ConfigManager
{
	static Dictionary<string, JsonTree> s_configs = new Dictionary<string, JsonTree>();

	public static JsonTree misc
	{
		get { return GetConfig("misc"); }
	}

	public static JsonTree formula
	{
		get { return GetConfig("formula"); }
	}

	public static JsonTree GetConfig(string configName)
	{
		JsonTree config;
		if (!s_configs.TryGetValue(configName, out config))
		{
			config = Load(configName);
			s_configs[configName] = config;
		}
		return config;
	}

	public static JsonTree GetConfig(string configName, string id)
	{
		return id == null ? null : GetConfig(configName).GetSubJsonTree(id);
	}

	public static JsonTree GetConfig(string configName, int id)
	{
		return GetConfig(configName, id.ToString());
	}

	public static void ReloadConfig(string configName)
	{
		s_configs[configName] = Load(configName);
	}

	public static void Clear()
	{
		s_configs.Clear();
	}

	static JsonTree Load(string configName)
	{
		TextAsset text = Resources.Load<TextAsset>("config/" + configName);
		JsonTree config = text != null ? JsonTree.Parse(text.text) : null;
		if (config == null)
		{
			Debug.Log("no config " + configName);
			config = new JsonTree();
		}
		return config;
	}
}
