using System.Collections.Generic;

/// <summary>
/// The tips the loading screen shows (config "tip").
/// </summary>
public class TipManager
{
	static TipManager s_instance = new TipManager();

	string m_lastTipID;

	public static TipManager instance
	{
		get { return s_instance; }
	}

	/// <summary>
	/// A tip at random, not the last one given while there are others; null when there is none.
	/// </summary>
	public JsonTree SelectOneTip()
	{
		List<string> ids = ConfigManager.GetConfig("tip").GetKeys();
		if (ids.Count > 1)
			ids.Remove(m_lastTipID);
		if (ids.Count == 0)
			return null;
		m_lastTipID = ids[UnityEngine.Random.Range(0, ids.Count)];
		return ConfigManager.GetConfig("tip", m_lastTipID);
	}
}
