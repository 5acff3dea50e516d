using System.Collections;
using UnityEngine;

/// <summary>
/// Logs the signed-in account in to the game server. The reply's "player" tree becomes the main
/// actor: a GameObject with PropController holding the properties (its prototype the player's
/// "actor_grow" row) and the account controllers. Once they have started, "main_player_create"
/// fires and the game goes to "City". A failed login is reported and creates no actor. A player
/// without a nation first chooses one (SelectMainlandUI), and the login goes again with it.
/// </summary>
public class LoginState : GameState
{
	public LoginState() : base("Login")
	{
	}

	public override void Enter(JsonTree ps, bool isBackground)
	{
		JsonTree userInfo = GlobalManager.instance.userInfo;
		JsonTree req = JsonTree.Create("userID", userInfo.GetString("userID"), "token", userInfo.GetString("token"),
			"login_platform_id", userInfo.GetString("login_platform_id"));
		req.SetString("mainland_id", PlayerPrefs.GetString("mainland_id"));
		req.SetString("nation_id", PlayerPrefs.GetString("nation_id"));
		GlobalManager.requestMgr.Request("/user/login", req, OnLogin, true, true);
	}

	void OnLogin(string url, JsonTree req, string error, JsonTree res)
	{
		JsonTree player = res.GetSubJsonTree("player");
		if (error == "ok" && player == null) error = "s_login_no_player";
		if (error != "ok")
		{
			Debug.LogError("login failed: " + error);
			UIMgr.instance.ShowMessage(error);
			return;
		}
		TimeMgr.instance.SyncServerTime(res.GetTime("server_time", System.DateTime.UtcNow));
		GlobalDataMgr.instance.SetData(res.GetSubJsonTree("global_data"));
		if (string.IsNullOrEmpty(player.GetString("nation_id")))
		{
			UISelectMainland.Show(OnNationSelected);
			return;
		}
		GlobalManager.instance.StartCoroutine(LoadingMgr.instance.Load(CreateMainActor(player), 1));
	}

	/// <summary>
	/// A player without a nation has chosen one: the login goes again with it.
	/// </summary>
	void OnNationSelected()
	{
		UIMgr.instance.CloseUI("SelectMainlandUI");
		GlobalManager.instance.GotoState("Login", false, null);
	}

	IEnumerator CreateMainActor(JsonTree player)
	{
		if (GlobalManager.main_actor != null) Object.Destroy(GlobalManager.main_actor);
		GameObject actor = new GameObject("MainActor");
		GlobalManager.main_actor = actor;
		PropController propCtrl = actor.GetPropController();
		propCtrl.props = player;
		propCtrl.SetPrototype(ConfigManager.GetConfig("actor_grow", player.GetInt("level")));
		actor.AddComponent<SyncController>();
		actor.AddComponent<FeatureController>();
		actor.AddComponent<GuideController>();
		actor.AddComponent<HeroController>();
		actor.AddComponent<ItemController>();
		actor.AddComponent<NationController>();
		actor.AddComponent<MainActorController>();
		actor.AddComponent<PlayerLocalStorageController>();
		actor.AddComponent<PropertyCDController>();
		actor.AddComponent<ChatController>();
		actor.AddComponent<FriendController>();
		actor.AddComponent<SignInController>();
		actor.AddComponent<EquipController>();
		actor.AddComponent<MemoryController>();
		actor.AddComponent<ReviewController>();
		// arena, cave and mainline (before the achievements, which read the nobility)
		actor.AddComponent<ArenaController>();
		actor.AddComponent<CaveController>();
		actor.AddComponent<MainlineController>();
		// notifications and achievements
		actor.AddComponent<TaskController>();
		actor.AddComponent<NotificationController>();
		actor.AddComponent<GameCenterController>();
		actor.AddComponent<PayController>();
		actor.AddComponent<WmlController>();
		yield return null;
		GlobalManager.instance.eventService.FireEvent("main_player_create");
		GlobalManager.instance.GotoState("City", false, null);
	}
}
