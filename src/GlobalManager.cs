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
		StartCameras();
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
		eventService.FireEvent("leave_" + currentState.name + "_state");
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

	// ---- battles ----

	public BattleState currentBattleState;

	public static CombatRandom combatRandom = new CombatRandom(0);

	/// <summary>
	/// Starts a battle of ps's "a_player" against its "b_player" (see BattleState) and enters the
	/// Battle state.
	/// </summary>
	public void StartBattle(string battleType, JsonTree ps)
	{
		if (currentBattleState != null) currentBattleState.Clear();
		currentBattleState = new GameObject("Battle").AddComponent<BattleState>();
		currentBattleState.Init(battleType, ps);
		GotoState("Battle", false, ps);
	}

	public List<GameObject> FindXObjects(FindParam param)
	{
		return currentBattleState.FindXObjects(param);
	}

	public List<GameObject> FindXObjectsByLineMode(string camp, TARGET_CAMP targetCamp, Vector3 pos, int radiusMin, int radiusMax, Predicate<GameObject> filter = null, int maxCount = 0, GameObject self = null)
	{
		return currentBattleState.FindXObjectsByLineMode(camp, targetCamp, pos, radiusMin, radiusMax, 0, filter, maxCount, self);
	}

	public List<GameObject> FindXObjectsByLineMode(string camp, TARGET_CAMP targetCamp, Vector3 pos, int radiusMin, int radiusMax, int near, Predicate<GameObject> filter, int maxCount, GameObject self)
	{
		return currentBattleState.FindXObjectsByLineMode(camp, targetCamp, pos, radiusMin, radiusMax, near, filter, maxCount, self);
	}

	/// <summary>
	/// The first, middle and last rows (near to far) of an area from refPos.
	/// </summary>
	public Vector3 GetAreaFrontPoint(Vector3 attackDir, Vector3 refPos, float near, float far)
	{
		return GridManager.instance.GetAreaPoint(attackDir, refPos, near);
	}

	public Vector3 GetAreaCenterPoint(Vector3 attackDir, Vector3 refPos, float near, float far)
	{
		return GridManager.instance.GetAreaPoint(attackDir, refPos, (near + far) / 2);
	}

	public Vector3 GetAreaFarPoint(Vector3 attackDir, Vector3 refPos, float near, float far)
	{
		return GridManager.instance.GetAreaPoint(attackDir, refPos, far);
	}

	/// <summary>
	/// The middle of the field's first row edge; positions are measured from it along the rows.
	/// </summary>
	public Vector3 GetMidLineOrigin()
	{
		return new Vector3(GridManager.instance.fieldWidth / 2, 0, 0);
	}

	/// <summary>
	/// Camp "1" attacks towards +z, camp "2" towards -z.
	/// </summary>
	public static Vector3 GetAttackDirection()
	{
		return Vector3.forward;
	}

	public static Vector3 GetAttackDirection(GameObject go)
	{
		return GetCampAttackDirection(go);
	}

	public static Vector3 GetAttackDirection(Vector3 attackerPos, Vector3 refPos, string attackerCamp)
	{
		return attackerCamp == "1" ? Vector3.forward : Vector3.back;
	}

	public static Vector3 GetCampAttackDirection(GameObject go)
	{
		return GetAttackDirection(go.GetPosition(), go.GetPosition(), go.GetCombatController().camp);
	}

	public static bool IsPositiveAttackDirection(GameObject go)
	{
		return go.GetCombatController().camp == "1";
	}

	/// <summary>
	/// The battlefield is flat.
	/// </summary>
	public static float GetHeight(float x, float z)
	{
		return 0;
	}

	public static int GetLayerMask(string layerName)
	{
		return 1 << LayerMask.NameToLayer(layerName);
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

	// ---- cameras ----

	public static Camera uiCamera;

	/// <summary>
	/// The UI's camera: orthographic, one unit a pixel, seeing only the UI layer. (The scene's,
	/// mainCamera, comes with the city.)
	/// </summary>
	void StartCameras()
	{
		GameObject ui = new GameObject("UICamera");
		ui.layer = LayerMask.NameToLayer("UI");
		uiCamera = ui.AddComponent<Camera>();
		uiCamera.orthographic = true;
		uiCamera.orthographicSize = Screen.height / 2f;
		uiCamera.cullingMask = 1 << ui.layer;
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
