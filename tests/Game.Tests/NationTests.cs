/*
 * Builds server data from hand-made nation rows, logs in or boots, and checks the continent and
 * nation pickers, the nation screen, nation bonuses and the loading screen. Nation builds one JSON
 * row whose open time is counted from now. Server starts a GameServer with the player's nation and
 * those rows, keeping each server so Dispose can stop them all. With an empty nation ID the login
 * stops in the Login state and shows the continent picker; confirming a nation then logs in again
 * with the chosen continent and nation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;
using static TestGame;

/// <summary>
/// Choosing a continent and a nation, the nation's screen and the loading screen.
/// </summary>
public class NationTests : IDisposable
{
	List<GameServer> m_servers = new List<GameServer>();

	public void Dispose()
	{
		foreach (GameServer s in m_servers) s.Stop();
	}

	/// <summary>
	/// A nation row of the global data: open since days ago (negative: opens in days), with more fields.
	/// </summary>
	static string Nation(string id, string mainland, double days, string more = "")
	{
		// is_open true is added unless the extra fields set it. open_time lies the given number of
		// days before now: 10 gives ten days ago, -3 three days ahead. more must start with a
		// comma, since it is appended after open_time.
		return "\"" + id + "\":{\"nation_id\":\"" + id + "\",\"mainland_id\":\"" + mainland
			+ "\"" + (more.Contains("is_open") ? "" : ",\"is_open\":true") + ",\"open_time\":\"" + Day(-days) + "\"" + more + "}";
	}

	static string Day(double days)
	{
		// The round-trip "o" format keeps full precision and the UTC marker.
		return DateTime.UtcNow.AddDays(days).ToString("o");
	}

	GameServer Server(string nationID, params string[] nations)
	{
		GameServer server = TestGame.StartServer(d =>
		{
			d["player"]["nation_id"] = nationID;
			d["global_data"]["nation"] = JsonNode.Parse("{" + string.Join(",", nations) + "}");
		});
		m_servers.Add(server);
		return server;
	}

	static GameObject Find(string path)
	{
		return GameHost.FindUIObject(path);
	}

	static bool Active(string path)
	{
		return Find(path).activeInHierarchy;
	}

	[Fact]
	public void APlayerWithoutANationSeesTheContinentsAndTheirNewestNation()
	{
		// m1 has two open nations, the newest being n2, and m2 has one older nation. m3 has only a
		// closed nation and one that opens in three days, so it shows as not open.
		TestGame.Login(Server("", Nation("n1", "m1", 10), Nation("n2", "m1", 1), Nation("n3", "m2", 5),
			Nation("n4", "m3", 20, ",\"is_open\":false"), Nation("n5", "m3", -3)));
		Assert.Equal("Login", GlobalManager.instance.currentState.name);
		Assert.Null(GlobalManager.main_actor);
		Assert.Equal("Northland", Text("SelectMainlandUI/Mainland_1/MainlandName"));
		Assert.Equal("2", Text("SelectMainlandUI/Mainland_1/NationInfo/NationCount"));
		Assert.Equal("Eastgate", Text("SelectMainlandUI/Mainland_1/NationInfo/NewNationArea/NewNationName"));
		Assert.Equal("1", Text("SelectMainlandUI/Mainland_2/NationInfo/NationCount"));
		// m2's only nation, five days old, gets no newest-nation area, while m1's one-day-old n2
		// does.
		Assert.False(Active("SelectMainlandUI/Mainland_2/NationInfo/NewNationArea"));
		Assert.False(Active("SelectMainlandUI/Mainland_3/NationInfo"));
		Assert.True(Active("SelectMainlandUI/Mainland_3/NotActivate"));

		// Pressing a continent lights its highlight, and releasing it turns the highlight off.
		UICamera.Press(Find("SelectMainlandUI/Mainland_1"), true);
		Assert.True(Active("SelectMainlandUI/Mainland_1/Highlight"));
		UICamera.Press(Find("SelectMainlandUI/Mainland_1"), false);
		Assert.False(Active("SelectMainlandUI/Mainland_1/Highlight"));
		// The unopened continent only shows a tip and opens no nation list.
		GameHost.Run("click SelectMainlandUI/Mainland_3");
		Assert.Equal("This continent is not open yet.", Text("MessageTipUI/text"));
		Assert.False(UIMgr.instance.IsUIActive("SelectNationUI"));

		GameHost.Run("click SelectMainlandUI/Mainland_1");
		Assert.True(UIMgr.instance.IsUIActive("SelectNationUI"));
		Assert.Equal("Northland", Text("SelectNationUI/MainlandName"));
	}

	[Fact]
	public void TheNationPagesAskTheServerAndConfirmingLogsInToTheChosenNation()
	{
		List<string> nations = new List<string>
		{
			Nation("n1", "m1", 30, ",\"order\":1,\"status\":\"full\",\"level\":2,\"nation_power\":1234567,\"king_name\":\"Bors\""),
			Nation("n2", "m1", 2, ",\"order\":1,\"status\":\"hot\""),
			Nation("n3", "m1", -1, ",\"order\":2,\"pre_show_time\":\"" + Day(-1) + "\""),
		};
		// Nations n4 to n12 use their number as both order and age, which makes twelve rows in m1
		// and so two pages of ten.
		for (int i = 4; i <= 12; i++) nations.Add(Nation("n" + i, "m1", i, ",\"order\":" + i));
		GameServer first = Server("", nations.ToArray());
		TestGame.Login(first);
		GameHost.Run("click SelectMainlandUI/Mainland_1");

		Assert.Equal("1-10", Text("SelectNationUI/NationAreaList/0/label"));
		Assert.Equal("11-20", Text("SelectNationUI/NationAreaList/1/label"));
		string item = "SelectNationUI/NationList/";
		// Within order 1 the newer n2 comes before n1. The unopened n3, whose pre_show_time is
		// past, is listed and marked as opening soon, and n4 shows no status.
		Assert.Equal(new[] { "n2", "n1", "n3", "n4" }, Enumerable.Range(0, 4).Select(i => Text(item + i + "/ID")));
		Assert.Equal("Hot", Text(item + "0/info/status"));
		Assert.Equal(XColorTable.orange, Find(item + "0/info/status").GetComponent<UILabel>().color);
		Assert.Equal("Full", Text(item + "1/info/status"));
		Assert.Equal("Opening soon", Text(item + "2/info/status"));
		Assert.False(Active(item + "3/info"));
		Assert.Equal("Bors", Text(item + "1/King"));
		Assert.Equal("No king yet", Text(item + "0/King"));
		// 1234567 is shown shortened as 1234.56K.
		Assert.Equal("1234.56K", Text(item + "1/NationPower"));
		Assert.Equal("Town", Text(item + "1/GrowName"));
		Assert.Equal("Village", Text(item + "0/GrowName"));
		Assert.Equal("Northreach", Text(item + "1/Name"));

		GameHost.Run("click SelectNationUI/NationAreaList/1");
		// The second page holds only n11 and n12, so the third slot is hidden.
		Assert.Equal(new[] { "n11", "n12" }, Enumerable.Range(0, 2).Select(i => Text(item + i + "/ID")));
		Assert.False(Active(item + "2"));

		// Back returns to the continent picker as the full-screen UI, and choosing the continent
		// again reopens the nation list.
		GameHost.Run("click SelectNationUI/Back");
		Assert.Equal("SelectMainlandUI", UIMgr.instance.GetCurrentFullScreenUI().uiName);
		GameHost.Run("click SelectMainlandUI/Mainland_1");
		Assert.Equal("SelectNationUI", UIMgr.instance.GetCurrentFullScreenUI().uiName);

		// Choosing a nation first asks the server whether it can be entered, then asks for
		// confirmation; Cancel stores nothing.
		GameHost.Run("click " + item + "0");
		EngineHost.Frames(3);
		Assert.Contains(first.log, l => l.StartsWith("/nationMgr/isCanEnterNation {\"nation_id\":\"n2\",\"userID\":\"guest_"));
		Assert.Equal("Join Eastgate? You can't change your nation later.", Text("MessageBoxUI/text"));
		GameHost.Run("click MessageBoxUI/CancelBtn");
		Assert.Equal("", PlayerPrefs.GetString("nation_id"));

		GameHost.Run("click " + item + "0");
		EngineHost.Frames(3);
		// The server now has the player in the chosen nation.
		GameServer second = Server("n2", nations.ToArray());
		// The host named in the settings is pointed at the second server, so the login that
		// follows OK reaches it.
		EngineHost.MapHost(GlobalManager.instance.settings.GetString("server"), second.address);
		// OK stores the continent and nation, closes both pickers and logs in with them.
		GameHost.Run("click MessageBoxUI/OkBtn");
		Assert.Equal("m1", PlayerPrefs.GetString("mainland_id"));
		Assert.Equal("n2", PlayerPrefs.GetString("nation_id"));
		Assert.False(UIMgr.instance.IsUIActive("SelectNationUI") || UIMgr.instance.IsUIActive("SelectMainlandUI"));
		EngineHost.Frames(5);
		Assert.Contains(second.log, l => l.StartsWith("/user/login") && l.EndsWith("\"mainland_id\":\"m1\",\"nation_id\":\"n2\"}"));
		Assert.Equal("City", GlobalManager.instance.currentState.name);
		Assert.Equal("Eastgate", GlobalManager.main_actor.GetMainActorController().nation_name);
	}

	[Fact]
	public void ThePlayerWithoutACorpsJoinsOneBeforeTheNationScreenOpens()
	{
		GameServer server = TestGame.StartServer(d => d["player"]["corps_level"] = 0);
		m_servers.Add(server);
		TestGame.Login(server);
		NationController nation = GlobalManager.main_actor.GetNationCotroller();
		Assert.Equal("Northreach", nation.nationName);
		Assert.Equal(0.5f, nation.energyAddPercent);
		Assert.Equal(0.1f, nation.moneyAddPercent);

		// Opening the nation screen first joins a corps through /corps/join and shows a message.
		// The screen opens only after OK.
		nation.OpenNationMainUI();
		EngineHost.Frames(3);
		Assert.Contains("/corps/join {}", server.log);
		Assert.False(UIMgr.instance.IsUIActive("NationMainUI"));
		Assert.Equal("You have joined the Recruit Corps.", Text("MessageBoxUI/text"));
		GameHost.Run("click MessageBoxUI/OkBtn");
		Assert.True(UIMgr.instance.IsUIActive("NationMainUI"));
		string[] shown = { "name", "id", "power", "grow", "energy", "stamina", "money", "corps" };
		// energyAddPercent 0.5 shows as +50% and moneyAddPercent 0.1 as +10%.
		Assert.Equal(new[] { "Northreach", "n1", "1234.56K", "Town", "+50%", "+25%", "+10%", "Recruit Corps" }, shown.Select(l => Text("NationMainUI/" + l)));
	}

	[Fact]
	public void ANationWithoutDataGivesNoBonus()
	{
		// n9 has no row in the global data, so the nation adds nothing and the energy offer is the
		// base 60 alone.
		TestGame.Login(Server("n9"));
		GlobalManager.main_actor.GetMainActorController().BuyEnergy();
		EngineHost.Frame();
		Assert.Equal("Buy 60 energy (0 from your nation) for 50 diamonds? Bought 0 times today.", Text("MessageBoxUI/text"));
	}

	static IEnumerator Scene(int steps)
	{
		// Each step waits two seconds, giving Load a scene with that many slow steps.
		for (int i = 0; i < steps; i++) yield return new WaitForSeconds(2);
	}

	[Fact]
	public void TheLoadingScreenShowsTheProgressTipsAndTheHeroPicture()
	{
		// misc.pr_hero_id picks the hero that the loading screen shows.
		GameServer server = TestGame.StartServer(d => d["player"]["misc"] = JsonNode.Parse("{\"pr_hero_id\":\"hero_1\"}"));
		m_servers.Add(server);
		TestGame.Login(server);
		// The loading screen is filled in at login but stays hidden.
		Assert.False(UIMgr.instance.IsUIActive("SceneLoadingUI"));
		Assert.Equal("hero_1", Find("SceneLoadingUI/hero_pic").GetComponent<UITexture>().mainTexture.name);
		Assert.Equal("Guard: holds the front line.", Text("SceneLoadingUI/position_desc"));
		Assert.Equal(0.8f, Find("SceneLoadingUI/Physical").GetComponent<UIProgressBar>().value);

		// Load runs as a coroutine over four steps, and the bar rises a quarter for each finished
		// step.
		GlobalManager.instance.StartCoroutine(LoadingMgr.instance.Load(Scene(4), 4));
		EngineHost.Frames(2);
		Assert.True(UIMgr.instance.IsUIActive("SceneLoadingUI"));
		UIProgressBar bar = Find("SceneLoadingUI/loading_bar").GetComponent<UIProgressBar>();
		Assert.Equal(0f, bar.value);
		string tip = Text("SceneLoadingUI/name");
		EngineHost.Frames(80);
		Assert.Equal(0.25f, bar.value);
		// The tip stays the same through the first step and has changed by the second.
		Assert.Equal(tip, Text("SceneLoadingUI/name"));
		EngineHost.Frames(85);
		Assert.NotEqual(tip, Text("SceneLoadingUI/name"));
		Assert.Equal(0.5f, bar.value);
		EngineHost.Frames(107);
		// Once every step has ended the screen closes and the progress reads 1.
		Assert.False(UIMgr.instance.IsUIActive("SceneLoadingUI"));
		Assert.Equal(1f, LoadingMgr.instance.GetLoadProgress());
	}

	[Fact]
	public void NationListsHideClosedAndUnshownNationsAndSortByOrderThenOpenThenNewest()
	{
		TestGame.Boot();
		// The rows cover order ties broken by age, a full nation and a soon-opening one, and one
		// without order. They also include one with a future pre_show_time, a closed one, one
		// without open_time and one on another continent.
		GlobalDataMgr.instance.SetData(JsonTree.Parse("{\"nation\":{" + string.Join(",",
			Nation("old", "m1", 9, ",\"order\":2"), Nation("new", "m1", 1, ",\"order\":2"), Nation("full", "m1", 0.5, ",\"order\":2,\"status\":\"full\""),
			Nation("first", "m1", 1, ",\"order\":1"), Nation("last", "m1", 50), Nation("soon", "m1", -1, ",\"order\":2,\"pre_show_time\":\"" + Day(-1) + "\""),
			Nation("hidden", "m1", -1, ",\"pre_show_time\":\"" + Day(0.5) + "\""), Nation("closed", "m1", 9, ",\"is_open\":false"),
			"\"undated\":{\"nation_id\":\"undated\",\"mainland_id\":\"m1\",\"is_open\":true}", Nation("other", "m2", 9)) + "}}"));
		// ids lists the m1 nation IDs in the returned order; its flag chooses between the listable
		// nations and all of them.
		Func<bool, IEnumerable<string>> ids = all => NationMgr.instance.GetNationList("m1", all, true).Select(n => n.GetString("nation_id"));
		// Order 1 comes first, then order 2 from newest: new before old.
		Assert.Equal(new[] { "first", "new", "old" }, ids(false).Take(3));
		// full and soon follow these three in an order the test leaves open, which is why they are
		// sorted before comparing.
		Assert.Equal(new[] { "full", "soon" }, ids(false).Skip(3).Take(2).OrderBy(x => x));
		// The nation without an order comes last.
		Assert.Equal("last", ids(false).Last());
		// Six are listable: hidden, closed and undated drop out, and other belongs to m2.
		Assert.Equal(6, ids(false).Count());
		// Asking for all nations brings the three dropped m1 rows back, nine in total.
		Assert.Equal(9, ids(true).Count());
	}
}
