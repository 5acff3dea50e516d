using System;
using UnityEngine;

/// <summary>
/// The game's start: the one object of the first scene. It loads the settings and the config
/// and starts the managers.
/// </summary>
public class GlobalManager : XSmartBehaviour
{
	static GlobalManager s_instance;

	public static GlobalManager instance
	{
		get { return s_instance; }
	}

	public EventController eventService;

	public JsonTree settings;

	public static DateTime serverUTCTime
	{
		get { return DateTime.UtcNow; }
	}

	void Awake()
	{
		s_instance = this;
		eventService = gameObject.AddComponent<EventController>();
	}

	protected override void OnStart()
	{
		TextAsset text = Resources.Load<TextAsset>("settings");
		settings = (text != null ? JsonTree.Parse(text.text) : null) ?? new JsonTree();
		ConfigManager.Clear();
		ResourceManager.serverConfig = settings.GetSubJsonTree("server_config") ?? new JsonTree();

		SettingMgr.instance.Start();
		gameObject.AddComponent<BatteryMgr>().LateInit();
	}

	public new static void Assert(bool condition)
	{
		if (!condition) Debug.LogError("assert failed\n" + Environment.StackTrace);
	}

	public static void LogError(string msg)
	{
		Debug.LogError(msg);
	}

	public static void LogException(Exception e)
	{
		Debug.LogException(e);
	}
}
