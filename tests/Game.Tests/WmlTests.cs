/*
 * Tests the world-map league screens and the WmlController rules after a login against a local
 * GameServer. Login puts the given wml section and two fixed heroes into the player data: h1 is a
 * warrior and h2 an archer. It also adds replies given as path/reply pairs, and u1001 is the
 * logged-in player throughout. Screens are opened with ShowUI, their static Show methods or
 * GameHost commands. They are then checked by UI path through Text, Sprite and Active, and against
 * the server's request log, which Sent counts per path.
 */
using System;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;
using static TestGame;

/// <summary>
/// The world-map league screens (rank, records, target detail, rules) and the rules of
/// WmlController, from the login with the server stand-in.
/// </summary>
public class WmlTests : IDisposable
{
	/// <summary>
	/// Serves one rank list for every rank tab. It holds a ranked player with nobility, 2000
	/// prestige and 4 fragments, the logged-in player u1001, a row with only a name, and a robot.
	/// </summary>
	const string Ranks = "{\"res\":{\"rank\":[{\"uid\":\"u7\",\"name\":\"Bo\",\"nation_id\":\"n1\",\"arena\":{\"nobility\":1},\"wm_tw\":2000,\"fragments_count\":4,\"icon\":\"nation_n1\"},"
		+ "{\"uid\":\"u1001\",\"name\":\"Aria\",\"nation_id\":\"n1\",\"wm_tw\":1500},{\"name\":\"Cy\"},{\"name\":\"Robo\",\"is_robot\":true,\"wm_tw\":800}]}}";
	/// <summary>
	/// Bo is at level 12 with a shown range of 10 to 14 and a combat-power range of 0.8 to 1.2
	/// times the exact value, with two defence heroes, 1000 prestige and two f1 fragments. The
	/// league holds one member, Cy, already defeated, with 500 prestige and fragments f1 1 and f2
	/// 3.
	/// </summary>
	const string Target = "{\"target_id\":\"t1\",\"uid\":\"u7\",\"name\":\"Bo\",\"nation_id\":\"n1\",\"level\":12,\"level_l\":10,\"level_r\":14,\"arena\":{\"nobility\":1},"
		+ "\"hero\":{\"b1\":{\"id\":\"warrior\",\"atk\":100,\"def\":50,\"hp\":1000},\"b2\":{\"id\":\"archer\",\"atk\":80,\"def\":60,\"hp\":800}},"
		+ "\"wml\":{\"wm_tw\":1000,\"fragments\":{\"f1\":2},\"defense_team\":{\"b1\":{},\"b2\":{}},\"defense_team_cp_l\":0.8,\"defense_team_cp_r\":1.2,"
		+ "\"leagues\":{\"u8\":{\"uid\":\"u8\",\"name\":\"Cy\",\"defeat\":true,\"arena\":{\"nobility\":1},\"wml\":{\"wm_tw\":500,\"fragments\":{\"f1\":1,\"f2\":3}}}}}}";

	GameServer m_server;

	public void Dispose()
	{
		if (m_server != null) m_server.Stop();
	}

	void Login(string wml, params string[] replies)
	{
		m_server = TestGame.StartServer(d =>
		{
			d["player"]["wml"] = JsonNode.Parse(wml);
			d["player"]["hero"] = JsonNode.Parse("{\"h1\":{\"id\":\"warrior\",\"level\":5,\"atk\":100,\"def\":50,\"hp\":1000},\"h2\":{\"id\":\"archer\",\"level\":5,\"atk\":80,\"def\":60,\"hp\":800}}");
			// Replies come in path, reply pairs; an odd count would index past the end.
			for (int i = 0; i < replies.Length; i += 2) d["replies"][replies[i]] = JsonNode.Parse(replies[i + 1]);
		});
		TestGame.Login(m_server);
	}

	static string Sprite(string path)
	{
		return GameHost.FindUIObject(path).GetComponent<UISprite>().spriteName;
	}

	static bool Active(string path)
	{
		GameObject go = GameHost.FindUIObject(path);
		// A missing object counts as inactive instead of throwing.
		return go != null && go.activeInHierarchy;
	}

	int Sent(string path)
	{
		// Matching the path plus a space keeps longer paths that share the prefix out of the
		// count.
		return m_server.log.Count(l => l.StartsWith(path + " "));
	}

	static void Click(string path)
	{
		// Fails at the click itself when the command does not report "clicked", as for the refused
		// button at 765.
		Assert.StartsWith("clicked", GameHost.Run("click " + path));
	}

	[Fact]
	public void RankTabsListTheirRanksWithThePlayersLine()
	{
		Login("{\"wm_tw\":1500,\"wm_tw_rank\":2,\"fragments\":{\"f1\":2,\"f2\":1}}", "/wml/getRankList", Ranks,
			"/actor/getActorInfo", "{\"res\":{\"actor\":{\"hero\":{\"b1\":{\"id\":\"warrior\"}},\"wml\":{\"defense_team\":{\"b1\":{}}}}}}");
		UIMgr.instance.ShowUI("WmlRankUI");
		EngineHost.Frames(3);
		// Rank 1 gets a medal sprite, while rank 4 is shown as a number.
		Assert.Equal("rank_no_1", Sprite("WmlRankUI/RankList/0/rankNo/medal"));
		Assert.Equal("4", Text("WmlRankUI/RankList/3/rankNo/no"));
		Assert.Equal("nobility_1", Sprite("WmlRankUI/RankList/0/icon"));
		// 2000 prestige shows as "2K", and nation n1 is named Northreach.
		Assert.Equal(new[] { "Bo", "Northreach", "2K" }, new[] { "name", "info", "wm_tw/value" }.Select(w => Text("WmlRankUI/RankList/0/" + w)));
		// The logged-in player's own row is yellow.
		Assert.Equal(Color.yellow, GameHost.FindUIObject("WmlRankUI/RankList/1/name").GetComponent<UILabel>().color);
		// The robot row shows Yijie in place of a nation.
		Assert.Equal("Yijie", Text("WmlRankUI/RankList/3/info"));
		// The player's line comes from its own wml section: rank 2, with 1500 prestige shown as
		// 1.50K.
		Assert.Equal("My rank: 2 (prestige 1.50K)", Text("WmlRankUI/my_info"));
		Click("WmlRankUI/RankList/0");
		EngineHost.Frames(2);
		// Tapping a row asks for that player's wml info and lists the defence heroes.
		Assert.Contains("/actor/getActorInfo {\"uid\":\"u7\",\"info\":{\"wml\":true}}", m_server.log);
		Assert.Equal("Warrior", Text("SimpleHeroListUI/list/0/name"));

		Click("WmlRankUI/category/nation_total_wm_tw");
		EngineHost.Frames(2);
		Assert.Equal("nation_n1", Sprite("WmlRankUI/RankList/0/icon"));
		Assert.Equal(new[] { "Northreach", "Nation power:1234567" }, new[] { "name", "info" }.Select(w => Text("WmlRankUI/RankList/0/" + w)));
		Assert.Equal("Rank of Northreach: not ranked", Text("WmlRankUI/my_info"));
		// Each tab asks with its own rank_name.
		Assert.Contains("/wml/getRankList {\"rank_name\":\"nation_total_wm_tw\"}", m_server.log);

		Click("WmlRankUI/category/yijie_fragments");
		EngineHost.Frames(2);
		// yijie_fragments rows show fragments_count, and the player's line sums its own fragments:
		// 2 + 1 = 3.
		Assert.Equal(" X 4", Text("WmlRankUI/RankList/0/fragments_count/value"));
		Assert.Equal("My rank: not ranked (3 fragments)", Text("WmlRankUI/my_info"));
		// Three tabs, three requests.
		Assert.Equal(3, Sent("/wml/getRankList"));
	}

	[Fact]
	public void RankListsAreKeptSixtySecondsUnderTheTabTheyWereAskedFor()
	{
		Login("{}", "/wml/getRankList", Ranks);
		UIMgr.instance.ShowUI("WmlRankUI");
		EngineHost.Frame();
		Click("WmlRankUI/category/yijie_fragments");
		Click("WmlRankUI/category/wm_tw");
		EngineHost.Frames(2);
		// Opening the screen and the yijie_fragments tab ask once each; returning to wm_tw reuses
		// the list kept for that tab.
		Assert.Equal(2, Sent("/wml/getRankList"));
		Assert.Equal("Bo", Text("WmlRankUI/RankList/0/name"));

		// 1813 frames on, yijie_fragments is still served from its kept list; after 128 more,
		// wm_tw's list, fetched on opening, has expired and is asked for again.
		EngineHost.Frames(1813);
		Click("WmlRankUI/category/yijie_fragments");
		Assert.Equal(2, Sent("/wml/getRankList"));
		EngineHost.Frames(128);
		Click("WmlRankUI/category/wm_tw");
		Assert.Equal(3, Sent("/wml/getRankList"));
	}

	[Fact]
	public void RecordsListReportsAndLeagueRequestsToAnswer()
	{
		// r1 is the player's win, r2 a loss to u7, and r3 a failed revenge by a robot.
		string reports = "{\"res\":{\"reports\":[{\"uid\":\"r1\",\"time\":\"2024-05-01T10:00:00Z\",\"result\":\"success\",\"a_uid\":\"u1001\",\"b_player\":{},\"b_name\":\"Bo\",\"b_nation_id\":\"n1\",\"fragments\":{\"f1\":1}},"
			+ "{\"uid\":\"r2\",\"time\":\"2024-05-02T10:00:00Z\",\"result\":\"success\",\"a_uid\":\"u7\",\"a_player\":{},\"a_name\":\"Cy\",\"a_nation_id\":\"n1\",\"fragments\":{\"f1\":2}},"
			+ "{\"uid\":\"r3\",\"time\":\"2024-05-03T10:00:00Z\",\"result\":\"fail\",\"a_uid\":\"u9\",\"a_player\":{},\"a_name\":\"Robo\",\"a_is_robot\":true,\"is_revenge\":true}]}}";
		// There are two requests to answer, from u8 and u9, and one the player sent to u5.
		Login("{\"leagues_request\":{\"u8\":{\"uid\":\"u8\",\"name\":\"Di\",\"time\":\"2024-05-04T10:00:00Z\"},\"u9\":{\"uid\":\"u9\",\"name\":\"Fy\",\"time\":\"2024-05-04T10:00:00Z\"}},"
			+ "\"my_leagues_request\":{\"u5\":{\"uid\":\"u5\",\"name\":\"Ed\",\"time\":\"2024-05-04T10:00:00Z\"}}}",
			"/wml/getMyReports", reports,
			"/wml/revenge", "{\"props\":{\"wml\":{\"revenged\":{\"r2\":true}}}}",
			"/wml/takeWmlPower", "{\"props\":{\"wml_power\":30,\"wml\":{\"power_taken\":{\"r2\":true}}}}");
		UIWmlRecord.Show();
		EngineHost.Frames(3);
		DateTime time = JsonTree.Create("t", "2024-05-03T10:00:00Z").GetTime("t");
		// Reports are listed newest first, so row 0 is r3; the time uses the machine's short date
		// and time, as the expected value does.
		Assert.Equal(time.ToShortDateString() + " " + time.ToShortTimeString(), Text("WmlRecordUI/report_panel/list/0/time"));
		// The text depends on who attacked: with a_uid u1001 the player beat b_name; otherwise
		// a_name beat the player or failed against them.
		Assert.Equal(new[] { "You held off the revenge of Robo of Yijie.", "Cy of Northreach beat you and took 2 fragments.", "You beat Bo of Northreach and took 1 fragments." },
			new[] { 0, 1, 2 }.Select(i => Text("WmlRecordUI/report_panel/list/" + i + "/desc")));
		// Revenge is hidden for the player's own attack (row 2), and wmlPower is hidden for a
		// failed attack (row 0).
		Assert.False(Active("WmlRecordUI/report_panel/list/2/revenge") || Active("WmlRecordUI/report_panel/list/0/wmlPower"));
		Assert.Equal("X 10", Text("WmlRecordUI/report_panel/list/1/wmlPower/count"));

		Click("WmlRecordUI/report_panel/list/1/revenge");
		EngineHost.Frames(2);
		Assert.Contains("/wml/revenge {\"record_uid\":\"r2\"}", m_server.log);
		// The revenge reply marks r2 in revenged, which hides its button; the power reply sets
		// power_taken for r2 and wml_power to 30.
		Assert.False(Active("WmlRecordUI/report_panel/list/1/revenge"));
		Click("WmlRecordUI/report_panel/list/1/wmlPower");
		EngineHost.Frames(2);
		Assert.Contains("/wml/takeWmlPower {\"record_uid\":\"r2\"}", m_server.log);
		Assert.False(Active("WmlRecordUI/report_panel/list/1/wmlPower"));
		Assert.Equal(30, GlobalManager.main_actor.GetPropController().GetInt("wml_power"));

		Click("WmlRecordUI/category/in_league");
		Assert.Equal(new[] { "Di asks you into a league.", "Fy asks you into a league.", "You asked Ed into a league." },
			new[] { 0, 1, 2 }.Select(i => Text("WmlRecordUI/in_league_panel/list/" + i + "/desc")));
		// The player's own request has no agree button.
		Assert.False(Active("WmlRecordUI/in_league_panel/list/2/agree"));
		Click("WmlRecordUI/in_league_panel/list/0/agree");
		EngineHost.Frames(2);
		// Agreeing removed u8, so row 0 is now u9, and refuse goes to u9.
		Click("WmlRecordUI/in_league_panel/list/0/refuse");
		EngineHost.Frames(2);
		Assert.Contains("/wml/agreeInLeague {\"target_uid\":\"u8\"}", m_server.log);
		Assert.Contains("/wml/refuseInLeague {\"target_uid\":\"u9\"}", m_server.log);
		Assert.Equal("You asked Ed into a league.", Text("WmlRecordUI/in_league_panel/list/0/desc"));
		// Only Ed's request is left.
		Assert.False(Active("WmlRecordUI/in_league_panel/list/1"));
	}

	[Fact]
	public void TargetDetailShowsTheTeamsAndFightsThroughTheTeamScreen()
	{
		// The saved team holds h1 only.
		Login("{\"team\":{\"h1\":{}},\"combat_count\":{\"u7\":1}}", "/wml/startCombat",
			"{\"res\":{\"seed\":7,\"b_player\":{\"name\":\"Bo\",\"heros\":{\"b1\":{\"id\":\"warrior\",\"level\":5}}}}}");
		UIWmlTargetDetail.Show(JsonTree.Parse(Target));
		EngineHost.Frames(2);
		// The header adds the league member's prestige to the target's: 1000 + 500 shows as 1.50K.
		Assert.Equal(new[] { "1.50K", "Northreach" }, new[] { "wmTw", "nation" }.Select(w => Text("WmlTargetDetailUI/Header/" + w)));
		Assert.StartsWith("A win takes 3 fragments", Text("WmlTargetDetailUI/Header/fragments/desc"));
		// Level shows level_l~level_r, and the combat power of 705 is scaled by 0.8 and 1.2 to
		// give 564~846.
		Assert.Equal(new[] { "Bo", "10~14", "564~846", "1000" }, new[] { "name", "level", "combatPower", "wmTw" }.Select(w => Text("WmlTargetDetailUI/teamList/0/" + w)));
		Assert.Equal("nobility_1", Sprite("WmlTargetDetailUI/teamList/0/nobility"));
		Assert.True(Active("WmlTargetDetailUI/teamList/1/defeat") && !Active("WmlTargetDetailUI/teamList/0/defeat"));
		// The defeated member's fight button refuses, and the tip asks to beat the target first.
		Assert.StartsWith("can't", GameHost.Run("click WmlTargetDetailUI/teamList/1/combat"));
		Assert.Equal("Beat Bo first to get the fragments.", Text("WmlTargetDetailUI/tip"));

		Click("WmlTargetDetailUI/teamList/0/combat");
		// The team screen opens with the saved team, so h1 is selected; tapping h2 adds it.
		Assert.True(Active("AdjustTeamUI/heroList/0/selected"));
		Click("AdjustTeamUI/heroList/1");
		Click("AdjustTeamUI/ok");
		Assert.False(UIMgr.instance.IsUIActive("AdjustTeamUI"));
		EngineHost.Frames(2);
		Assert.Contains("/wml/startCombat {\"team\":{\"h1\":{},\"h2\":{}},\"target_id\":\"t1\",\"uid\":\"u7\"}", m_server.log);
		Assert.Equal("Battle", GlobalManager.instance.currentState.name);
		// The battle is logged with its seed, the player's heroes and the defender's.
		Assert.Contains("battle wml (seed 7): warrior#h1, archer#h2 against warrior#b1", TestGame.log);
		// Capped at 6000 frames, so a battle that never ends fails below instead of hanging.
		for (int i = 0; i < 6000 && Sent("/wml/endCombat") == 0; i++) EngineHost.Frame();
		EngineHost.Frames(2);
		Assert.Contains(m_server.log, l => l.StartsWith("/wml/endCombat {\"result\":\"success\",\"seed\":7,\"target_id\":\"t1\",\"uid\":\"u7\""));
		Assert.Equal("City", GlobalManager.instance.currentState.name);
		Assert.Equal("You won the fight.", Text("MessageTipUI/text"));
		Click("WmlTargetDetailUI/Header/fragments");
		// The fragments screen totals each kind over the target and its league: f1 is 2 + 1 = 3,
		// and f2 is 3.
		Assert.Equal(new[] { "Ember shard", "X 3", "X 3" }, new[] { "0/name", "0/count", "1/count" }.Select(w => Text("WmlFragmentsUI/list/" + w)));

		// Quitting and asking for a league each send the target_id and close the screen, which is
		// reopened for the next action.
		foreach (string[] act in new[] { new[] { "quit", "/wml/abandonTarget" }, new[] { "league", "/wml/inLeague" } })
		{
			Click("WmlTargetDetailUI/" + act[0]);
			EngineHost.Frames(2);
			Assert.Contains(act[1] + " {\"target_id\":\"t1\"}", m_server.log);
			Assert.False(UIMgr.instance.IsUIActive("WmlTargetDetailUI"));
			UIWmlTargetDetail.Show(JsonTree.Parse(Target));
			EngineHost.Frame();
		}
	}

	[Fact]
	public void TheRulePageShowsOverADarkShadeAndCloses()
	{
		Login("{}");
		GameHost.Run("open WmlRuleUI");
		Assert.Equal(0.5f, GameHost.FindUIObject("WmlRuleUI/ModalShade").GetComponent<UISprite>().color.a);
		GameHost.Run("click WmlRuleUI/Close");
		Assert.False(UIMgr.instance.IsUIActive("WmlRuleUI"));
	}

	[Fact]
	public void ATargetInAttackShowsExactNumbersAndOneInCooldownCloses()
	{
		Login("{\"targets\":{\"t1\":{\"in_attack\":true},\"t2\":{\"cd_end\":\"2100-01-01T00:00:00Z\"}}}");
		UIWmlTargetDetail.Show(JsonTree.Parse(Target));
		EngineHost.Frames(2);
		// While in attack, the exact level 12 and combat power 705 replace the ranges.
		Assert.Equal(new[] { "12", "705" }, new[] { "level", "combatPower" }.Select(w => Text("WmlTargetDetailUI/teamList/0/" + w)));
		UIWmlTargetDetail.Show(JsonTree.Parse(Target.Replace("t1", "t2")));
		EngineHost.Frames(2);
		// A target whose cd_end is still ahead closes the screen with a tip.
		Assert.False(UIMgr.instance.IsUIActive("WmlTargetDetailUI"));
		Assert.Equal("This target cannot be traced yet.", Text("MessageTipUI/text"));
	}

	[Fact]
	public void RevengeAndTakingWmlPowerNeedALossToAnotherPlayer()
	{
		Login("{\"revenged\":{\"old\":true},\"power_taken\":{\"old\":true}}");
		WmlController wml = GlobalManager.main_actor.GetWmlController();
		// The base record is a won attack on the player by another player, u7, taking two kinds of
		// fragments, under uid r, which is not in revenged or power_taken.
		Func<string, JsonTree> rec = changes => JsonTree.Parse("{\"uid\":\"r\",\"result\":\"success\",\"a_uid\":\"u7\",\"a_player\":{},\"fragments\":{\"f1\":1,\"f2\":1}," + changes + "}");
		Assert.True(wml.IsCanRevenge(rec("\"x\":0")) && wml.IsCanTakeWmlPower(rec("\"x\":0")));
		// Each of these blocks both actions: a failed attack, the player's own attack, or a record
		// already revenged and taken ("old").
		foreach (string lost in new[] { "\"result\":\"fail\"", "\"a_uid\":\"u1001\"", "\"uid\":\"old\"" })
		{
			Assert.False(wml.IsCanRevenge(rec(lost)) || wml.IsCanTakeWmlPower(rec(lost)), lost);
		}
		// These block revenge only: a record that is itself a revenge, a robot attacker, or a
		// single fragment kind.
		foreach (string noRevenge in new[] { "\"is_revenge\":true", "\"a_is_robot\":true", "\"fragments\":{\"f1\":1}" })
		{
			Assert.False(wml.IsCanRevenge(rec(noRevenge)), noRevenge);
			Assert.True(wml.IsCanTakeWmlPower(rec(noRevenge)), noRevenge);
		}
		GlobalManager.main_actor.GetPropController().SetInt("wml_power", 100);
		// At 100 wml_power, taking more is refused.
		Assert.False(wml.IsCanTakeWmlPower(rec("\"x\":0")));
	}
}
