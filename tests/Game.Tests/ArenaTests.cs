/*
 * Tests drive the arena, cave and mainline controllers of the logged-in main actor against the
 * GameServer that TestGame.StartServer runs, whose canned replies are set per request path in
 * Login. Each test logs in with its own player properties laid over the fixed hero set, calls
 * controller methods, and then checks three things: the requests in the server log (read by Sent
 * after a couple of frames), the messages in TestGame.log (consumed by Said), and UI text. Fight
 * steps frames until a battle reports its end. JSON literals are written with single quotes, which
 * Q turns into double quotes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;
using static TestGame;

/// <summary>
/// The arena, the cave and the mainline (the account features that end in a battle), from the
/// login with the server stand-in, each battle running to its end.
/// </summary>
public class ArenaTests : IDisposable
{
	/// <summary>
	/// Four heroes shared by every test: h1 and h2 carry atk, def and hp, while h3 and h4 have only
	/// an id and a level. The combat powers asserted below are the values the game code derives
	/// from these heroes.
	/// </summary>
	const string Heros = "{'h1':{'uid':'h1','id':'warrior','level':5,'atk':100,'def':50,'hp':1000},'h2':{'uid':'h2','id':'archer','level':5,'atk':80,'def':60,'hp':800},"
		+ "'h3':{'uid':'h3','id':'priest','level':5},'h4':{'uid':'h4','id':'warrior','level':5}}";
	/// <summary>
	/// One arena opponent, u7, whose only hero b1 is also its whole defense team. It is used both
	/// as a /arena/matchOpponents reply and, through J, passed straight to StartCombat.
	/// </summary>
	const string Opponent = "{'uid':'u7','name':'Bo','hero':{'b1':{'id':'archer','level':1,'atk':50,'def':20,'hp':500}},'arena':{'nobility':1,'defense_team':{'b1':{}}}}";

	/// <summary>
	/// Set by Login. It stays null in a test that never logs in, which is why Dispose checks for
	/// null before stopping it; xUnit builds a new instance and disposes it for each test.
	/// </summary>
	GameServer m_server;

	public void Dispose()
	{
		if (m_server != null) m_server.Stop();
	}

	static string Q(string json)
	{
		// Replaces every single quote, including one inside a value, so JSON can sit in C# strings
		// without escapes. Message texts with apostrophes are therefore never passed through it.
		return json.Replace('\'', '"');
	}

	// player: the player's properties to set; then pairs of a path and its reply.
	void Login(string player, params string[] replies)
	{
		// The heroes are written first, then each top-level player property replaces the key of
		// the same name, so a "hero" key in player would replace the hero set. DeepClone is needed
		// because a JsonNode that already has a parent cannot be attached elsewhere. replies must
		// have an even length: an odd one throws at replies[i + 1].
		m_server = TestGame.StartServer(d =>
		{
			d["player"]["hero"] = JsonNode.Parse(Q(Heros));
			foreach (KeyValuePair<string, JsonNode> kv in JsonNode.Parse(Q(player)).AsObject()) d["player"][kv.Key] = kv.Value.DeepClone();
			for (int i = 0; i < replies.Length; i += 2) d["replies"][replies[i]] = JsonNode.Parse(Q(replies[i + 1]));
		});
		TestGame.Login(m_server);
	}

	static GameObject Actor
	{
		get { return GlobalManager.main_actor; }
	}

	static void SetProps(string json)
	{
		// Applies the properties straight to the actor, with no request to the server. The tests
		// rely on it merging into what is there and on null removing a key, as when the mainline
		// team's h1 is dropped and then restored.
		Actor.GetPropController().UpdatePropertySet(JsonTree.Parse(Q(json)));
	}

	static JsonTree J(string json)
	{
		return JsonTree.Parse(Q(json));
	}

	List<string> Sent(string path)
	{
		// The two frames let requests queued by earlier calls reach the server. The trailing space
		// keeps one path from matching a longer one. The whole log for the path is returned each
		// time, so counts add up over a test.
		EngineHost.Frames(2);
		return m_server.log.Where(l => l.StartsWith(path + " ")).ToList();
	}

	static bool Said(string message)
	{
		// Removes one matching entry and gives false if there is none, so the same message can be
		// asserted again later only if it was shown again.
		return TestGame.log.Remove("message: " + message);
	}

	static void Click(string path)
	{
		Assert.StartsWith("clicked", GameHost.Run("click " + path));
	}

	// Runs the battle until its end is reported with path; gives that report.
	string Fight(string path)
	{
		// Each loop check goes through Sent, which runs two frames of its own, so a battle gets up
		// to about 18000 frames. Single throws if no end report, or more than one, was sent.
		Assert.Equal("Battle", GlobalManager.instance.currentState.name);
		for (int i = 0; i < 6000 && Sent(path).Count == 0; i++) EngineHost.Frame();
		return Sent(path).Single();
	}

	static void Battle(string type, string sides)
	{
		// Only the prefix and the suffix are matched, since the seed in the middle differs from
		// run to run.
		Assert.Contains(TestGame.log, l => l.StartsWith("battle " + type + " (seed ") && l.EndsWith("): " + sides));
	}

	[Fact]
	public void ArenaTeamOpponentsAndAFightToTheReward()
	{
		Login("{'arena':{'nobility':1,'challenge_times':1,'team':{'h2':{},'h1':{},'h3':{}}}}",
			"/arena/updateTeam", "{'props':{'arena':{'team':{'h3':null}}}}",
			"/arena/matchOpponents", "{'props':{'arena':{'match':{'opponents':{'o1':" + Opponent + "}}}}}",
			"/arena/endCombat", "{'res':{'rewards':{'honor':9}},'props':{'arena':{'nobility':2,'challenge_times':0}}}");
		ArenaController arena = Actor.GetArenaController();
		Func<string, JsonTree> hero = Actor.GetHeroController().GetHeroByUID;
		// The team is stored as h2, h1, h3, yet it is read back as h1, h3, h2, so this order comes
		// from the controller and not from the JSON.
		Assert.Equal(new[] { "h1", "h3", "h2" }, arena.GetTeamHeros().Select(h => h.GetString("uid")));
		Assert.Equal(705, arena.GetTeamCombatPower());
		// Trace: adding h4 to the full three-hero team sends nothing, and adding h1, already in
		// the team, sends nothing. Removing h3 sends {h2, h1}, and its reply drops h3 from the
		// props. After the two frames that reply has arrived, so adding h4 sends {h2, h1, h4}.
		// That makes two requests and two callbacks.
		int saved = 0;
		arena.AddHeroToTeam(hero("h4"), () => saved++);
		arena.AddHeroToTeam(hero("h1"), () => saved++);
		arena.RemoveHeroFromTeam(hero("h3"), () => saved++);
		EngineHost.Frames(2);
		arena.AddHeroToTeam(hero("h4"), () => saved++);
		Assert.Equal(new[] { Q("/arena/updateTeam {'team':{'h2':{},'h1':{}}}"), Q("/arena/updateTeam {'team':{'h2':{},'h1':{},'h4':{}}}") }, Sent("/arena/updateTeam"));
		Assert.Equal(2, saved);

		arena.MatchOpponents(null);
		EngineHost.Frames(2);
		JsonTree opponent = arena.GetMatchedActors().Single();
		Assert.Equal("Bo", opponent.GetString("name"));
		// Builds an empty actor holding the matched opponent's JSON, so the opponent's team can be
		// read through the same controller API. "Archer" is not in the Opponent JSON; it comes
		// from the hero's id.
		OpponentArenaController opp = ObjectBuilder.CreateEmptyActor(ACTOR_LIFE.DONT_DELETE, opponent).AddComponent<OpponentArenaController>();
		Assert.Equal("Archer", opp.GetTeamHeros().Single().GetString("name"));
		Assert.Equal(180, opp.GetTeamCombatPower());
		Assert.Equal(1, opp.nobility.GetInt("nobility"));

		arena.StartCombat(opponent);
		Assert.Single(Sent("/arena/startCombat"), Q("/arena/startCombat {'opponent_uid':'u7'}"));
		// h4, though saved in the team, is not among the fighters.
		Battle("arena", "warrior#h1, archer#h2 against archer#b1");
		// The seq value is not checked; the battle is expected to be won.
		Assert.Matches(Q("^/arena/endCombat {'result':'success','seed':[0-9]+,'opponent_uid':'u7','seq':"), Fight("/arena/endCombat"));
		Assert.Equal("Honor +9", Text("ArenaRewardUI/rewards/0"));
		// The reply raises nobility from 1 to 2, and the level-up UI is expected within these 40
		// frames.
		EngineHost.Frames(40);
		Assert.True(UIMgr.instance.IsUIActive("NobilityLevelupUI"));
		Click("ArenaRewardUI/ok");
		Assert.Equal("City", GlobalManager.instance.currentState.name);
	}

	[Fact]
	public void ArenaFightsNeedChallengeTimesAndATeamAndBuysTimesUpToTheVipCap()
	{
		Login("{'vip_level':1,'vip':{'buy_arena_times':1},'arena':{'nobility':1,'challenge_times':0,'team':{}}}");
		ArenaController arena = Actor.GetArenaController();
		// Zero challenges are reported before the empty team is, so the challenge count is checked
		// first; neither call sends a request.
		arena.StartCombat(J(Opponent));
		Assert.True(Said("No arena challenges left today."));
		SetProps("{'arena':{'challenge_times':1}}");
		arena.StartCombat(J(Opponent));
		Assert.True(Said("Put a hero in the team first."));
		Assert.Empty(Sent("/arena/startCombat"));

		arena.BuyChallengeTimes();
		EngineHost.Frame();
		Assert.Equal("Buy 5 challenges for 40 diamonds? Bought 1 times today.", Text("MessageBoxUI/text"));
		Click("MessageBoxUI/OkBtn");
		// One purchase was allowed and two are refused at VIP 1, which puts that level's cap at
		// two. The only request sent comes from the OK click.
		SetProps("{'vip':{'buy_arena_times':2}}");
		arena.BuyChallengeTimes();
		Assert.True(Said("No purchases left today."));
		Assert.Equal(new[] { "/vip/buyArenaChallengeTimes {}" }, Sent("/vip/buyArenaChallengeTimes"));
	}

	[Fact]
	public void CaveLevelsMergeTheProgressAndAFightReportsItsResult()
	{
		// The cooldown restore time is now, in round-trip format, so with cd 600 the remaining
		// time is just under 600; the range leaves room for time spent logging in.
		string restore = DateTime.UtcNow.ToString("o");
		Login("{'cave':{'caves':{'c1':{'levels':{'cl1':{'activate':true}}},'c2':{'levels':{'cl3':{'activate':true}}}},'team':{'c1':{'h1':{},'h2':{}}}},"
			+ "'property_cd':{'cave_cd_c1':{'property':'cave.caves.c1.times','restore_time':'" + restore + "','cd':600,'max_value':3}}}",
			"/cave/leave", "{'res':{'rewards':{'money':100,'item_list':['sweep_ticket:2']}}}");
		CaveController cave = Actor.GetComponent<CaveController>();
		// c2 comes before c1 although the JSON lists c1 first. Activation levels 5 and 8 come from
		// the level config, not from the props.
		Assert.Equal(new[] { "c2", "c1" }, cave.GetCaveList().Select(c => c.GetString("id")));
		JsonTree c1 = cave.GetCave("c1");
		Assert.Equal(new[] { true, false }, cave.GetCaveLevelList(c1).Select(cave.IsCaveLevelActivated));
		Assert.Equal(new[] { 5, 8 }, cave.GetCaveLevelList(c1).Select(cave.GetCaveLevelActivateLevel));
		Assert.True(cave.IsCaveActivated(c1));
		Assert.InRange(cave.GetCaveCD(c1), 590, 600);
		// c2 has no property_cd entry, so it has no cooldown.
		Assert.Equal(0, cave.GetCaveCD(cave.GetCave("c2")));

		JsonTree team = J("{'h1':{},'h2':{}}");
		// Each refusal shows its message and sends nothing: a level that is not activated, an
		// empty team, then a level with no monsters.
		cave.EnterCaveLevel(J("{'cave_id':'c1','cave_level_id':'cl2'}"), team);
		Assert.True(Said("This cave level is locked."));
		cave.EnterCaveLevel(J("{'cave_id':'c1','cave_level_id':'cl1'}"), new JsonTree());
		Assert.True(Said("Put a hero in the team first."));
		cave.EnterCaveLevel(J("{'cave_id':'c2','cave_level_id':'cl3'}"), team);
		Assert.True(Said("This level has no monsters."));
		Assert.Empty(Sent("/cave/enter"));

		cave.EnterCaveLevel(J("{'cave_id':'c1','cave_level_id':'cl1'}"), team);
		Assert.Single(Sent("/cave/enter"), Q("/cave/enter {'cave_id':'c1','cave_level_id':'cl1','team':{'h1':{},'h2':{}}}"));
		Battle("cave", "warrior#h1, archer#h2 against archer#m1");
		Assert.Equal(Q("/cave/leave {'result':'success','cave_id':'c1','cave_level_id':'cl1','dead_count':0}"), Fight("/cave/leave"));
		// The reply's money becomes "Gold +100", and the item entry 'sweep_ticket:2' becomes
		// "Sweep ticket x2". The team slots show hero names.
		Assert.Equal(new[] { "Gold +100", "Sweep ticket x2", "Warrior", "Archer" }, new[] { "rewards/0", "rewards/1", "team/0", "team/1" }.Select(w => Text("LevelCombatSuccessUI/" + w)));
		Click("LevelCombatSuccessUI/ok");
		Assert.Equal("City", GlobalManager.instance.currentState.name);

		cave.UpdateTeam(new JsonTree(), "c1", null);
		Assert.True(Said("Select at least one hero."));
		cave.UpdateTeam(J("{'h1':{}}"), "c1", null);
		Assert.Equal(new[] { Q("/cave/updateTeam {'team':{'h1':{}},'cave_id':'c1'}") }, Sent("/cave/updateTeam"));
	}

	[Fact]
	public void MainlineUnlocksStarsBoxesAndBossResets()
	{
		Login("{'vip_level':1,'diamond':300,'mainline':{'team':{},'areas':{'a1':{'open_star_box_1':true,'dungeons':{'d1':{'levels':{'l1':{'star_level':3},'l2':{'star_level':1}}}}}}}}",
			"/mainline/openAreaStarBox", "{'res':{'rewards':{'money':50}}}");
		MainlineController ml = Actor.GetMainlineController();
		// Only a1 is active of the areas in the config. d2 counts as active only when the third
		// argument is true.
		Assert.Equal(new[] { true, false }, ml.GetAreaList().Select(a => ml.IsAreaActivate(a.GetString("id"))));
		Assert.False(ml.IsDungeonActivate("a1", "d2"));
		Assert.True(ml.IsDungeonActivate("a1", "d2", true));
		string[] levels = { "l1", "l2", "t1", "l3", "l4" };
		Assert.Equal(new[] { true, true, true, false, false }, levels.Select(ml.IsMainlineLevelActivate));
		JsonTree a1 = ml.GetArea("a1"), d1 = ml.GetDungeon(a1, "d1");
		// The current 4 is the sum of the star_level values 3 and 1 in d1. The area also has 4
		// because only d1 has stars; the totals 9 and 12 come from the config.
		Assert.Equal(new[] { 4, 9, 4, 12 }, new[] { ml.GetDungeonCurStarNum(a1, d1), ml.GetDungeonStarCount(a1, d1), ml.GetAreaCurStarNum(a1), ml.GetAreaStarCount(a1) });
		// Player level 10 together with l3 passed activates l3 and l4.
		SetProps("{'level':10,'mainline':{'areas':{'a1':{'dungeons':{'d2':{'levels':{'l3':{'pass':true}}}}}}}}");
		Assert.Equal(new[] { true, true, true, true, true }, levels.Select(ml.IsMainlineLevelActivate));

		Assert.Equal(new[] { true, false }, new[] { 1, 2 }.Select(i => ml.IsAreaBoxOpened(a1, i)));
		JsonTree rewards = null;
		ml.OpenAreaStarBox(a1, 2, r => rewards = r);
		// box_index is sent as a string. The callback gets the reply's res.rewards.
		Assert.Equal(new[] { Q("/mainline/openAreaStarBox {'area_id':'a1','box_index':'2'}") }, Sent("/mainline/openAreaStarBox"));
		Assert.Equal(50, rewards.GetInt("money"));

		int reset = 0;
		ml.ResetBossLevel("a1", "d1", "l2", () => reset++);
		EngineHost.Frame();
		Assert.Equal("Reset the tries for 30 diamonds? Reset 0 times today.", Text("MessageBoxUI/text"));
		Click("MessageBoxUI/OkBtn");
		Assert.Equal(new[] { Q("/mainline/resetBossLevelTimes {'area_id':'a1','dungeon_id':'d1','level_id':'l2'}") }, Sent("/mainline/resetBossLevelTimes"));
		Assert.Equal(1, reset);
		// At one reset done, 50 diamonds are not enough. At two done, the daily limit message is
		// shown instead.
		SetProps("{'diamond':50,'mainline':{'areas':{'a1':{'dungeons':{'d1':{'levels':{'l2':{'reset_times':1}}}}}}}}");
		ml.ResetBossLevel("a1", "d1", "l2", null);
		Assert.True(Said("Not enough diamonds."));
		SetProps("{'mainline':{'areas':{'a1':{'dungeons':{'d1':{'levels':{'l2':{'reset_times':2}}}}}}}}");
		ml.ResetBossLevel("a1", "d1", "l2", null);
		Assert.True(Said("No purchases left today."));
	}

	[Fact]
	public void AMainlineLevelIsFoughtToItsResultAndTheTeamSaved()
	{
		Login("{'mainline':{'team':{'h1':{}},'areas':{}}}");
		JsonTree result = null;
		// Catches the parameters of the combat-over event, so the test can check the result
		// reported to the UI as well as the one sent to the server.
		UIMgr.instance.eventService.SetEventListener("mainline_combat_over", this, e => result = e.ps);
		MainlineController ml = Actor.GetMainlineController();
		ml.EnterMainlineLevel(J("{'area_id':'a1','dungeon_id':'d1','level_id':'l1'}"), ml.team);
		Assert.Single(Sent("/mainline/enter"), Q("/mainline/enter {'area_id':'a1','dungeon_id':'d1','level_id':'l1','team':{'h1':{}}}"));
		Battle("mainline", "warrior#h1 against archer#m1");
		// The battle is expected to be lost, and the fail UI follows.
		Assert.Equal(Q("/mainline/leave {'result':'fail','area_id':'a1','dungeon_id':'d1','level_id':'l1','dead_count':0}"), Fight("/mainline/leave"));
		Assert.Equal("fail", result.GetString("result"));
		Click("LevelCombatFailUI/ok");
		Assert.Equal("City", GlobalManager.instance.currentState.name);

		ml.UpdateTeam(null, null);
		Assert.True(Said("Select at least one hero."));
		ml.UpdateTeam(J("{'h1':{},'h2':{}}"), null);
		Assert.Equal(new[] { Q("/mainline/updateTeam {'team':{'h1':{},'h2':{}}}") }, Sent("/mainline/updateTeam"));
	}

	[Fact]
	public void MainlineEntryAndSweepsAreCheckedInOrder()
	{
		Login("{'vip_level':1,'stamina':10,'diamond':300,'mainline':{'areas':{'a1':{'dungeons':{'d1':{'levels':{'l1':{'pass':true},'l2':{'cur_times':3}}},"
			+ "'d2':{'levels':{'l3':{'pass':true}}}}}}}}");
		MainlineController ml = Actor.GetMainlineController();
		Func<string, string> entry = id =>
		{
			string error;
			ml.IsCanEnterLevel(J("{'level_id':'" + id + "'}"), out error);
			return error;
		};
		// l3 is refused as not activated although it is passed, and l2 is refused for its three
		// used tries.
		Assert.Equal("s_level_not_activate", entry("l3"));
		Assert.Equal("s_mainline_not_enough_times", entry("l2"));
		SetProps("{'mainline':{'areas':{'a1':{'dungeons':{'d1':{'levels':{'l2':{'cur_times':0}}}}}}}}");
		// Once l2's tries are reset, l2 fails on stamina (10 is held) while l1 passes that check
		// and fails on the empty team.
		Assert.Equal(new[] { "s_stamina_not_enough", "s_no_enough_team_hero" }, new[] { "l2", "l1" }.Select(entry));
		ml.EnterMainlineLevel(J("{'area_id':'a1','dungeon_id':'d1','level_id':'l1'}"), new JsonTree());
		Assert.True(Said("Put a hero in the team first."));
		SetProps("{'level':10,'mainline':{'team':{'h1':{}}}}");
		// "ok" is the error text when every check passes. No check sends a request.
		Assert.Equal(new[] { "s_error_no_spawn_monster", "ok" }, new[] { "l4", "l1" }.Select(entry));
		Assert.Empty(Sent("/mainline/enter"));

		SetProps("{'mainline':{'team':{'h1':null}}}");
		JsonTree l1 = J("{'area_id':'a1','dungeon_id':'d1','level_id':'l1'}"), l2 = J("{'area_id':'a1','dungeon_id':'d1','level_id':'l2'}");
		List<JsonTree> swept = new List<JsonTree>();
		// Sweep checks in the order shown: the team, then VIP 2 for a multiple sweep, then the
		// level's tries.
		ml.SweepsLevel(l1, false, swept.Add);
		Assert.True(Said("Put a hero in the team first."));
		SetProps("{'mainline':{'team':{'h1':{}}}}");
		ml.SweepsLevel(l1, true, swept.Add);
		Assert.True(Said("Sweeping several times needs VIP 2."));
		SetProps("{'vip_level':2,'mainline':{'areas':{'a1':{'dungeons':{'d1':{'levels':{'l2':{'cur_times':3}}}}}}}}");
		ml.SweepsLevel(l2, true, swept.Add);
		Assert.True(Said("No tries left for this level."));

		// With no sweep tickets, a confirmation offers 2 diamonds. OK sends the single sweep with
		// 300 diamonds held; with 1 diamond held, OK only shows the message. With three tickets
		// the multiple sweep goes through, so two requests and two callbacks result.
		ml.SweepsLevel(l1, false, swept.Add);
		EngineHost.Frame();
		Assert.Equal("Not enough Sweep ticket. Sweep for 2 diamonds?", Text("MessageBoxUI/text"));
		Click("MessageBoxUI/OkBtn");
		SetProps("{'diamond':1}");
		ml.SweepsLevel(l1, false, swept.Add);
		EngineHost.Frame();
		Click("MessageBoxUI/OkBtn");
		Assert.True(Said("Not enough diamonds."));
		SetProps("{'items':{'sweep_ticket':3}}");
		ml.SweepsLevel(l1, true, swept.Add);
		Assert.Equal(new[] { "false", "true" }.Select(m => Q("/mainline/sweepsLevel {'area_id':'a1','dungeon_id':'d1','level_id':'l1','multi':" + m + "}")), Sent("/mainline/sweepsLevel"));
		Assert.Equal(2, swept.Count);
	}
}
