using System;
using System.Collections.Generic;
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

	public GameState currentState = new GameState("Boot");

	Dictionary<string, GameState> m_states = new Dictionary<string, GameState>();

	public static DateTime serverUTCTime
	{
		get { return TimeMgr.instance.serverUTCTime; }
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
		StartUI();
		StartLogin();
	}

	public void AddState(GameState state)
	{
		m_states[state.name] = state;
	}

	/// <summary>
	/// Leaves the current state and enters the named one, firing "leave_&lt;name&gt;_state" and
	/// "enter_&lt;name&gt;_state".
	/// </summary>
	public void GotoState(string stateName, bool isBackground, JsonTree ps)
	{
		GameState next;
		if (!m_states.TryGetValue(stateName, out next))
		{
			next = new GameState(stateName);
			AddState(next);
		}
		Debug.Log("goto state " + stateName);
		GameState last = currentState;
		last.Leave();
		eventService.FireEvent("leave_" + last.name + "_state");
		currentState = next;
		next.Enter(ps ?? new JsonTree(), isBackground);
		eventService.FireEvent("enter_" + next.name + "_state", ps);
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

	// ---- UI ----

	public static Camera mainCamera;

	public static bool isQuitting;

	void OnApplicationQuit()
	{
		isQuitting = true;
	}

	/// <summary>
	/// The UI root (UIMgr, the styles, the UI font) from its view, then the language and its font.
	/// </summary>
	void StartUI()
	{
		isQuitting = false;
		NGUITools.AddChild(null, Resources.Load("ui/UIRoot") as GameObject).name = "UIRoot";
		LocalizationMgr.instance.Start();
		LocalizationMgr.instance.LateStart();
	}

	// ---- the server link, the sign-in and the main actor ----

	public static RequestMgr requestMgr;

	public static GameObject main_actor;

	public static GameObject sdk_node;

	public HttpClient http = new HttpClient();

	/// <summary>
	/// The signed-in account: userID, token, login_platform_id.
	/// </summary>
	public JsonTree userInfo = new JsonTree();

	void StartLogin()
	{
		requestMgr = new RequestMgr(settings.GetString("server"));
		TimeMgr.instance.SyncServerTime(DateTime.UtcNow);
		main_actor = null;
		sdk_node = new GameObject("SdkNode");
		TrackingMgr.instance.InitTrackingSystem();
		AddState(new UserPlatformLoginState());
		AddState(new LoginState());
		AddState(new CityState());
		GotoState("UserPlatformLogin", false, null);
	}

	// ---- the tutorial guide and the server's clock in the player's zone ----

	public GuideMgr guideMgr = new GuideMgr();

	public static DateTime serverLocalTime
	{
		get { return TimeMgr.instance.ServerHoursToLocalHours(serverUTCTime); }
	}

	// ---- the 2D world under the screens, random numbers ----

	static GameObject s_pressed2D;

	/// <summary>
	/// A tap at the point reaches the 2D object there (OnClick).
	/// </summary>
	public static void RayCast2DClick(Vector3 worldPos)
	{
		Collider2D hit = Physics2D.OverlapPoint(worldPos);
		if (hit != null)
			hit.gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// A press at the point reaches the 2D object there (OnPress), and its release the same object.
	/// </summary>
	public static void RayCast2DPress(Vector3 worldPos, bool isPress)
	{
		if (isPress)
		{
			Collider2D hit = Physics2D.OverlapPoint(worldPos);
			s_pressed2D = hit != null ? hit.gameObject : null;
		}
		if (s_pressed2D != null)
			s_pressed2D.SendMessage("OnPress", isPress, SendMessageOptions.DontRequireReceiver);
		if (!isPress)
			s_pressed2D = null;
	}

	/// <summary>
	/// A random int from min to max, both included.
	/// </summary>
	public static int GetRandomRangeInt(int min, int max)
	{
		return UnityEngine.Random.Range(min, max + 1);
	}
}
