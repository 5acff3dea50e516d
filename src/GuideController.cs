using System.Collections.Generic;

/// <summary>
/// The guide's marks: a flag per dotted key ("actor.friend.requset"). A key needs handling while
/// its flag or one below it is set. A change fires the event named after the key's first part
/// ("actor") to the listeners set with SetEventListener. A level-up marks the features opened by
/// the levels gained (the "guide" key of their "feature" row).
/// </summary>
public class GuideController : XActorBehaviour
{
	Dictionary<string, bool> m_flags = new Dictionary<string, bool>();
	int m_level;

	protected override void OnStart()
	{
		base.OnStart();
		m_level = gameObject.GetPropController().GetInt("level");
	}

	public void SetEventListener(string eventName, object owner, CsCallbackFunc cb)
	{
		gameObject.GetEventController().SetEventListener("guide." + eventName, owner, cb);
	}

	public bool IsNeedHandle(string guideKey)
	{
		foreach (KeyValuePair<string, bool> kv in m_flags)
		{
			if (kv.Value && (kv.Key == guideKey || kv.Key.StartsWith(guideKey + "."))) return true;
		}
		return false;
	}

	public void SetHandleState(string guideKey, bool needHandle)
	{
		bool old;
		m_flags.TryGetValue(guideKey, out old);
		if (old == needHandle) return;
		m_flags[guideKey] = needHandle;
		gameObject.GetEventController().FireEvent("guide." + guideKey.Split('.')[0], JsonTree.Create("key", guideKey));
	}

	public void OnLevelUp()
	{
		int level = gameObject.GetPropController().GetInt("level");
		foreach (KeyValuePair<string, object> kv in ConfigManager.GetConfig("feature"))
		{
			JsonTree cfg = (JsonTree)kv.Value;
			int openLevel = cfg.GetInt("open_level");
			if (openLevel > m_level && openLevel <= level && cfg.ContainsKey("guide")) SetHandleState(cfg.GetString("guide"), true);
		}
		m_level = level;
	}

	/// <summary>
	/// Tells the guide's listeners that MainUI shows, where a guide step may start.
	/// </summary>
	public void OnMainUIShow()
	{
		gameObject.GetEventController().FireEvent("guide.main_ui_show");
	}

	/// <summary>
	/// Tells the guide's listeners that a mainline level was won, where a guide step may go on.
	/// </summary>
	public void OnMainlineLevelWin()
	{
		gameObject.GetEventController().FireEvent("guide.mainline_level_win");
	}
}
