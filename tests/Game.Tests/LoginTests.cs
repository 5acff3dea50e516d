/*
 * Logs in against a local GameServer whose replies each test can edit, then checks the main
 * actor's properties, MainUI, purchases, syncs, local storage and analytics. The Login helper
 * stops the server of any earlier login before starting a new one, and Dispose stops the last one,
 * so a test may log in several times. Requests go through GlobalManager.requestMgr and are read
 * back from the server's log. Frames are advanced so that replies, and the UI updates they cause,
 * are applied before the asserts.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;
using static TestGame;

/// <summary>
/// The login, the main actor and MainUI, with the server stand-in on a loopback port.
/// </summary>
public class LoginTests : IDisposable
{
	/// <summary>
	/// The server of the latest login; it stays null for tests that only boot.
	/// </summary>
	GameServer m_server;

	public void Dispose()
	{
		if (m_server != null) m_server.Stop();
	}

	/// <summary>
	/// edit changes the server's data before it starts. freshPrefs is passed on to TestGame.Login,
	/// and passing false lets preferences stored by an earlier login in the same test carry over.
	/// </summary>
	void Login(Action<JsonObject> edit = null, bool freshPrefs = true)
	{
		if (m_server != null) m_server.Stop();
		m_server = TestGame.StartServer(edit);
		TestGame.Login(m_server, freshPrefs);
	}

	static bool Shown(string ui)
	{
		return UIMgr.instance.IsUIActive(ui);
	}

	static PropController Props
	{
		// Reads the main actor's properties, so it only works after a successful login.
		get { return GlobalManager.main_actor.GetPropController(); }
	}

	[Fact]
	public void LoginCreatesTheActorAndMainUIShowsThePlayer()
	{
		Login();
		// The first request is the login, sent with a guest user ID.
		Assert.StartsWith("/user/login {\"userID\":\"guest_", m_server.log[0]);
		Assert.Equal("City", GlobalManager.instance.currentState.name);
		Assert.Equal("Aria", Props.GetString("name"));
		Assert.Equal("Aria", Text("MainUI/portrait_area/name"));
		Assert.Equal("Lv 5", Text("MainUI/portrait_area/level"));
		Assert.Equal("nobility_1", GameHost.FindUIObject("MainUI/Icon").GetComponent<UISprite>().spriteName);
		Assert.Equal("705", Text("MainUI/combatPower"));
		Assert.Equal("1", Text("MainUI/VipArea/vip_level"));
		Assert.Equal("1234.56K", Text("MainUI/nation_power"));
		Assert.Equal("30/60", Text("MainUI/ResourceBar/stamina"));

		// At level 5 the friend button is still locked: it shows a tip naming level 10 and opens
		// nothing.
		GameHost.Run("click MainUI/Friend");
		Assert.False(Shown("FriendMainUI"));
		Assert.Equal("Opens at level 10.", Text("MessageTipUI/text"));
		// A null callback is accepted. Clicking through the guide opens the hero list and leaves
		// no guide running.
		UIGuideClick.ShowGuideUI(JsonTree.Create("ui", "MainUI", "widget_path", "Hero", "words", "guide_click_play"), null);
		EngineHost.Frame();
		Assert.Equal("Tap here to play.", Text("GuideClickUI/Words"));
		GameHost.Run("click GuideClickUI/Btn");
		Assert.True(Shown("HeroListUI") && !GlobalManager.instance.guideMgr.IsInGuide());
		// Each pair is a MainUI button and the screen that button must open.
		string[][] buttons = { new[] { "portrait_area", "ActorDetailUI" }, new[] { "Activity", "ActivityUI" },
			new[] { "nation", "NationDetailUI" }, new[] { "Target", "AchievementUI" },
			new[] { "Item", "PacketUI" }, new[] { "Daily", "DailyTaskUI" }, new[] { "SignIn", "SignInUI" } };
		foreach (string[] b in buttons)
		{
			GameHost.Run("click MainUI/" + b[0]);
			Assert.True(Shown(b[1]), b[1]);
		}
		GameHost.Run("quit");
		Assert.True(GlobalManager.isQuitting);
	}

	[Fact]
	public void AnchorsAndModelsFollowTheCityCamera()
	{
		Login();
		TairAnchor anchor = new GameObject("anchored").AddComponent<TairAnchor>();
		ModelFollowUI follower = new GameObject("model").AddComponent<ModelFollowUI>();
		follower.m_target = GameHost.FindUIObject("MainUI/Hero").transform;
		follower.m_target.position = new Vector3(480, 270, 10);
		follower.myCamera = Camera.main;
		EngineHost.Frame();
		// The anchor sits at the top centre of the screen, one unit in front of the camera.
		Assert.Equal(Camera.main.ScreenToWorldPoint(new Vector3(Screen.width / 2, Screen.height, 1)), anchor.transform.position);
		// The follower maps the UI target, placed at (480, 270, 10), back into world space.
		// Unity's == on Vector3 compares within a small tolerance, so rounding in the projection
		// does not fail the check.
		Assert.True(new Vector3(0.75f, 0.75f, 10) == Camera.main.WorldToViewportPoint(follower.UIWorldPosToWorldPos(follower.m_target.position)));
	}

	[Fact]
	public void WithTheServerStoppedTheLoginReportsTheError()
	{
		// The server is stopped before the login, so the login request fails with a network error.
		// No actor is created, the game stays in the Login state and a tip shows the error.
		m_server = TestGame.StartServer();
		m_server.Stop();
		TestGame.Login(m_server);
		Assert.Null(GlobalManager.main_actor);
		Assert.Equal("Login", GlobalManager.instance.currentState.name);
		Assert.Contains("login failed: s_network_error", TestGame.log);
		Assert.Equal("The server can't be reached.", Text("MessageTipUI/text"));
	}

	[Fact]
	public void LevelAndVipChangesShowTheirScreensAndReachTheGuideAndAnalytics()
	{
		// The /actor/sync reply raises the level from 5 to 10 and VIP from 1 to 2, and sets
		// new_act_count to 0.
		Login(d => Reply(d, "/actor/sync", "{\"props\":{\"level\":10,\"vip_level\":2,\"new_act_count\":0}}"));
		GuideController guide = GlobalManager.main_actor.GetGuideController();
		// Before the sync, new_act still needs handling and the friend guide, which belongs to
		// level 10, does not.
		Assert.True(guide.IsNeedHandle("new_act"));
		Assert.False(guide.IsNeedHandle("actor.friend"));
		List<string> shown = new List<string>();
		foreach (string ui in new[] { "LevelUpUI", "VIPLevelUpUI" })
		{
			// Each show event of the two screens records its old and new level, for example
			// "LevelUpUI 5>10".
			UIMgr.instance.eventService.SetEventListener("ui_show." + ui, this, e => shown.Add(ui + " " + e.ps.GetInt("lastLevel") + ">" + e.ps.GetInt("curLevel")));
		}

		GlobalManager.requestMgr.Request("/actor/sync", new JsonTree(), null);
		// Three frames let the reply arrive, its properties apply and the screens and listeners
		// react.
		EngineHost.Frames(3);
		// max_energy now comes from the level-10 row, and the stamina cap has grown from 60 to 80.
		Assert.Equal(150, Props.GetInt("max_energy"));
		Assert.Contains("LevelUpUI 5>10", shown);
		Assert.Contains("VIPLevelUpUI 1>2", shown);
		Assert.True(Shown("LevelUpUI") && Shown("VIPLevelUpUI"));
		// The level change also reaches analytics, as the latest recorded call.
		Assert.Equal("SetLevel 10", TalkingDataGA.calls[TalkingDataGA.calls.Count - 1]);
		Assert.True(guide.IsNeedHandle("actor.friend"));
		Assert.False(guide.IsNeedHandle("new_act"));
		Assert.Equal("Lv 10", Text("MainUI/portrait_area/level"));
		Assert.Equal("30/80", Text("MainUI/ResourceBar/stamina"));
		Assert.Equal("2", Text("MainUI/VipArea/vip_level"));

		// At level 10 the friend button opens its screen.
		GameHost.Run("click MainUI/Friend");
		Assert.True(Shown("FriendMainUI"));
	}

	[Fact]
	public void BuyingAsksWithTheVipCapAndPriceThenSendsTheRequest()
	{
		Login();
		MainActorController actor = GlobalManager.main_actor.GetMainActorController();
		TalkingDataGA.calls.Clear();
		// Each Buy call first asks with a message box; only OK sends the request.
		actor.BuyEnergy();
		EngineHost.Frame();
		// The offer is 60 base energy plus 30 from the nation, which is the nation's +50% of 60.
		Assert.Equal("Buy 90 energy (30 from your nation) for 50 diamonds? Bought 0 times today.", Text("MessageBoxUI/text"));
		GameHost.Run("click MessageBoxUI/OkBtn");
		EngineHost.Frame();
		Assert.Contains("/vip/buyEnergy {}", m_server.log);
		// Energy may exceed its cap after buying: 40 before plus 90 gives 130 of 100.
		Assert.Equal("130/100", Text("MainUI/ResourceBar/energy"));
		Assert.Equal(new List<string> { "OnEvent buy_energy level=5" }, TalkingDataGA.calls);

		actor.BuyStamina();
		EngineHost.Frame();
		// Stamina works the same way: 60 plus the nation's 25%, which is 15, gives 75.
		Assert.Equal("Buy 75 stamina (15 from your nation) for 50 diamonds? Bought 0 times today.", Text("MessageBoxUI/text"));
		GameHost.Run("click MessageBoxUI/OkBtn");
		// The next two calls take a null callback. Each box is confirmed before the next purchase
		// opens its own.
		actor.BuyWmlPower(null);
		EngineHost.Frame();
		Assert.Equal("Fill up to 80 WML power for 20 diamonds? Bought 0 times today.", Text("MessageBoxUI/text"));
		GameHost.Run("click MessageBoxUI/OkBtn");
		actor.BuyResetBloodBattleTimes(null);
		EngineHost.Frame();
		Assert.Equal("Reset the blood battle for 30 diamonds? Reset 0 times today.", Text("MessageBoxUI/text"));
		GameHost.Run("click MessageBoxUI/OkBtn");
		EngineHost.Frame();
		Assert.Contains("/vip/buyStamina {}", m_server.log);
		Assert.Contains("/vip/buyWmlPower {}", m_server.log);
		Assert.Contains("/vip/buyResetBloodBattleTimes {}", m_server.log);
		Assert.Contains("OnEvent buy_stamina level=5", TalkingDataGA.calls);

		// After one reset, the run expects today's resets to be used up. A tip is shown instead of
		// a box, and no new request reaches the server.
		int sent = m_server.log.Count;
		actor.BuyResetBloodBattleTimes(null);
		Assert.Equal("No purchases left today.", Text("MessageTipUI/text"));
		Assert.False(Shown("MessageBoxUI"));
		EngineHost.Frame();
		Assert.Equal(sent, m_server.log.Count);
	}

	[Fact]
	public void ACooldownThatHasRunOutSyncsAndTakesTheServerTime()
	{
		// The cooldown sync reply carries the server time, which the client adopts as its UTC
		// clock to within a second.
		Login(d => Reply(d, "/property_cd/sync", "{\"res\":{\"server_time\":\"2020-01-01T00:04:58Z\"}}"));
		Func<int> syncs = () => m_server.log.FindAll(l => l.StartsWith("/property_cd/sync")).Count;
		int refreshes = 0;
		GlobalManager.main_actor.GetEventController().SetEventListener("property_cd.refresh", this, e => refreshes++);
		Assert.Equal(1, syncs());
		Assert.Equal(new DateTime(2020, 1, 1, 0, 4, 58), GlobalManager.serverUTCTime, TimeSpan.FromSeconds(1));
		// One sync happens at login and none more in the next 64 frames. The next sync comes
		// within 128 frames, once the cooldown has run out, and fires one refresh event.
		EngineHost.Frames(64);
		Assert.Equal(1, syncs());
		EngineHost.Frames(64);
		Assert.Equal(2, syncs());
		Assert.Equal(1, refreshes);
	}

	[Fact]
	public void LocalStorageIsKeptPerPlayerAcrossARestart()
	{
		Login();
		PlayerLocalStorageController store = GlobalManager.main_actor.GetPlayerLocalStorageController();
		store.SetString("tab", "heroes");
		store.SetInt("visits", 3);
		// Save writes the values to PlayerPrefs under keys prefixed with the player's ID and an
		// underscore, here 1001_tab.
		store.Save();
		Assert.Equal("heroes", PlayerPrefs.GetString("1001_tab"));

		// Logging in again without fresh preferences reads the saved values back for the same
		// player.
		Login(null, false);
		store = GlobalManager.main_actor.GetPlayerLocalStorageController();
		Assert.Equal("heroes", store.GetString("tab"));
		Assert.Equal(3, store.GetInt("visits"));

		// A different player ID finds nothing under its own prefix, so the string reads empty.
		Login(d => d["player"]["id"] = "2002", false);
		Assert.Equal("", GlobalManager.main_actor.GetPlayerLocalStorageController().GetString("tab"));
	}

	/// <summary>
	/// The invariant culture fixes number formatting, so the purchase event writes the price as
	/// 4.99.
	/// </summary>
	[Fact, InvariantCulture]
	public void AnalyticsRecordTheAccountAndAppsFlyerStartsOnlyWhenConfigured()
	{
		TalkingDataGA.calls.Clear();
		AppsFlyer.calls.Clear();
		Login();
		Assert.Equal(new List<string> { "OnStart local-analytics-app Android", "SetAccount u1001", "SetAccountName Aria",
			"SetAccountType TYPE1", "SetGameServer Northreach_n1", "SetLevel 5" }, TalkingDataGA.calls);
		Assert.Empty(AppsFlyer.calls);

		// Tracking starts only once the server config holds its section, and re-running
		// InitTrackingSystem picks that section up.
		ResourceManager.serverConfig.SetSubJsonTree("appsflyer", JsonTree.Create("key", "af-key", "android_package_name", "com.example.game"));
		TrackingMgr.instance.InitTrackingSystem();
		EngineHost.Frame();
		EventController events = GlobalManager.instance.eventService;
		// Each fired game event becomes one tracked event: player creation, the tutorial's end,
		// and a paid purchase with its currency and price.
		events.FireEvent("main_player_create");
		events.FireEvent("tutorial_completed");
		events.FireEvent("pay_server_ok", JsonTree.Create("currency_type", "USD", "price", 4.99));
		Assert.Equal(new List<string> { "setAppsFlyerKey af-key", "setAppID com.example.game", "trackAppLaunch", "setIsDebug False",
			"setCustomerUserID u1001", "trackEvent character_created 1.0.0", "trackEvent tutorial_completed 1.0.0",
			"trackRichEvent af_purchase af_currency=USD,af_revenue=4.99,af_quantity=1" }, AppsFlyer.calls);
	}

	[Fact]
	public void PropertiesFallBackToThePrototypeAndFireTheirChangesByPath()
	{
		TestGame.Boot();
		PropController props = new GameObject("unit").GetPropController();
		// A unit's own values win over the prototype. max_stamina 1 is kept, while max_energy,
		// absent here, comes from the level-6 prototype row as 110.
		props.props = JsonTree.Parse("{\"level\":6,\"max_stamina\":1,\"vip\":{\"buy_energy_times\":0}}");
		props.SetPrototype(ConfigManager.GetConfig("actor_grow", 6));
		Assert.Equal(110, props.GetInt("max_energy"));
		Assert.Equal(1, props.GetInt("max_stamina"));

		List<string> heard = new List<string>();
		foreach (string path in new[] { "vip", "vip.buy_energy_times", "level" })
		{
			props.SetPropertyChangeEventListener(path, this, e => heard.Add(path));
		}
		// A nested change fires the innermost path first and then its parent; level is unchanged,
		// so it fires nothing.
		props.UpdatePropertySet(JsonTree.Parse("{\"vip\":{\"buy_energy_times\":1}}"));
		Assert.Equal(new List<string> { "vip.buy_energy_times", "vip" }, heard);
		Assert.Equal(1, props.GetInt("vip.buy_energy_times"));
		Assert.Equal(6, props.GetInt("level"));
	}

	[Fact]
	public void ARepliesChangesAndPushesArriveAndAFailedRequestShowsItsErrorUnlessTheCallerHandlesIt()
	{
		Login(d =>
		{
			// The chat reply carries both properties and a sync; the delFriend reply carries only
			// an error.
			Reply(d, "/chat/speak", "{\"props\":{\"money\":7},\"sync\":{\"chat\":{\"world\":[]}}}");
			Reply(d, "/friend/delFriend", "{\"error\":\"s_buy_times_used_up\"}");
		});
		List<string> got = new List<string>();
		GlobalManager.main_actor.GetSyncController().SetQuickSyncListener(this, e => got.Add("sync " + e.ps.GetString("chat")));
		RequestCallback cb = (url, req, error, res) => got.Add(url + " " + error + " money " + Props.GetInt("money"));
		GlobalManager.requestMgr.Request("/chat/speak", new JsonTree(), cb);
		GlobalManager.requestMgr.Request("/friend/delFriend", new JsonTree(), cb);
		EngineHost.Frames(2);
		// The quick sync is heard before the callback, and the callback already sees money 7, so
		// the reply's data is applied before callers are told. The delFriend failure under the
		// default flags reaches no callback and shows its error as a tip instead.
		Assert.Equal(new List<string> { "sync {\"world\":[]}", "/chat/speak ok money 7" }, got);
		Assert.Equal("No purchases left today.", Text("MessageTipUI/text"));

		got.Clear();
		// With these trailing flags the callback receives the error itself, both the server's own
		// error and, once the server is stopped, s_network_error. The path without a leading slash
		// still gets the delFriend reply.
		GlobalManager.requestMgr.Request("friend/delFriend", new JsonTree(), cb, true, true);
		EngineHost.Frame();
		m_server.Stop();
		GlobalManager.requestMgr.Request("/friend/delFriend", new JsonTree(), cb, false, true);
		EngineHost.Frame();
		Assert.Equal(new List<string> { "friend/delFriend s_buy_times_used_up money 7", "/friend/delFriend s_network_error money 7" }, got);
	}
}
