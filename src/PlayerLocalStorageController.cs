/*
 * Keeps per-player values in PlayerPrefs by prefixing each key with the actor id read at start.
 */
using UnityEngine;

public class PlayerLocalStorageController : XActorBehaviour
{
	string m_actor_id = string.Empty;

    protected override void OnStart()
	{
		base.OnStart();
		m_actor_id = gameObject.GetPropController().GetString("id");
		Assert(!string.IsNullOrEmpty(m_actor_id));
	}

	/// <summary>
	/// For actor id 1001 and key music the stored key is 1001_music, so players on one device do
	/// not share values.
	/// </summary>
	string __GetStorageKey(string key)
	{
		return m_actor_id + "_" + key;
	}

	public string GetString(string key, string def = "")
	{
		return PlayerPrefs.GetString(__GetStorageKey(key), def);
	}

	public void SetString(string key, string val)
	{
		PlayerPrefs.SetString(__GetStorageKey(key), val);
	}

	public int GetInt(string key, int def = 0)
	{
		return PlayerPrefs.GetInt(__GetStorageKey(key), def);
	}

	public void SetInt(string key, int val)
	{
		PlayerPrefs.SetInt(__GetStorageKey(key), val);
	}
    
	public void Save()
	{
		PlayerPrefs.Save();
	}
}
