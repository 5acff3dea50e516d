using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class CombatTests
{
	static JsonTree Player(string name, params string[] heroIDs)
	{
		JsonTree heros = new JsonTree();
		for (int i = 0; i < heroIDs.Length; i++) heros.SetSubJsonTree(name + (i + 1), JsonTree.Create("id", heroIDs[i], "level", 5));
		return JsonTree.Create("name", name, "heros", heros);
	}

	static JsonTree Report(int seed)
	{
		return JsonTree.Create("seed", seed, "a_player", Player("a", "warrior", "priest", "archer"), "b_player", Player("b", "warrior", "warrior", "archer"));
	}

	static void Until(Func<bool> done, int maxFrames = 3000)
	{
		for (int i = 0; i < maxFrames && !done(); i++) EngineHost.Frame();
	}

	static BattleState Start(JsonTree report)
	{
		TestGame.Boot();
		PlaybackMgr.instance.StartPlayback("playback", report);
		EngineHost.Frame();
		return GlobalManager.instance.currentBattleState;
	}

	static GameObject Unit(FormationController side, string name)
	{
		return side.First(u => u != null && u.name.EndsWith(name));
	}

	static string State(GameObject unit)
	{
		return unit.GetBehaviorController().currentStateName;
	}

	static int Row(GameObject unit)
	{
		int x, z;
		GridManager.instance.GetGridXZ(unit, out x, out z);
		return z;
	}

	[Fact]
	public void APlaybackFightsOnTheGridUntilASideWinsThenGoesBackToTheCity()
	{
		BattleState battle = Start(Report(7));
		Assert.Contains("fight!", TestGame.log);
		GameObject warrior = Unit(battle.aPlayerFormation, "a1"), archer = Unit(battle.aPlayerFormation, "a3");
		Assert.Equal(new[] { 5, 4, 3 }, battle.aPlayerFormation.Select(Row));
		Assert.Equal(new[] { 10, 10, 12 }, battle.bPlayerFormation.Select(Row));

		List<int> rows = new List<int> { Row(warrior) };
		Until(() => { if (Row(warrior) != rows.Last()) rows.Add(Row(warrior)); return State(warrior) == "SkillExecute"; });
		Assert.Equal(new[] { 5, 6, 7 }, rows);
		Assert.Contains("warrior#a1 uses leap", TestGame.log);

		Until(() => TestGame.log.Any(l => l.StartsWith("battle over")));
		string over = TestGame.log.Last(l => l.StartsWith("battle over"));
		Assert.Contains(TestGame.log, l => l.Contains(" hits "));
		Assert.Contains(TestGame.log, l => l.EndsWith(" dies, killed by warrior#b2") || l.Contains(" dies, killed by "));
		FormationController winners = over.EndsWith("actor a wins") ? battle.aPlayerFormation : battle.bPlayerFormation;
		List<GameObject> standing = winners.Where(u => u != null && !u.IsDead()).ToList();
		Assert.NotEmpty(standing);
		Assert.All(standing, u => Assert.Equal("Happy", State(u)));
		Until(() => standing.All(u => u == null || State(u) == "CombatOver"), 100);
		Assert.All(standing, u => Assert.Equal("CombatOver", State(u)));

		Until(() => TestGame.log.Contains("enter the city"));
		Assert.Equal("City", GlobalManager.instance.currentState.name);
		Assert.Null(GameObject.Find("Battle"));
	}

	[Fact]
	public void TheSameReportGivesTheSameBattle()
	{
		Func<int, List<string>> run = seed => {
			Start(Report(seed));
			Until(() => TestGame.log.Contains("enter the city"), 6000);
			return new List<string>(TestGame.log);
		};
		List<string> first = run(7);
		Assert.Equal(first, run(7));
		Assert.NotEqual(first, run(8));
	}

	[Theory]
	[InlineData("lean_back", "LeanBack")]
	[InlineData("lean_back_dizzy", "LeanBackAndDizzy")]
	[InlineData("hit_back", "HitBack")]
	[InlineData("dizzy", "Dizzy")]
	[InlineData("bounce", "Bounce")]
	[InlineData("frozen", "Frozen")]
	[InlineData("charge", "Charge")]
	[InlineData("hidden", "Hidden")]
	[InlineData("hit_fly", "HitFly")]
	[InlineData("nightmare", "Nightmare")]
	[InlineData("tong_xin", "TongXinYiTi")]
	[InlineData("jing_shi", "JingShiYiBang")]
	[InlineData("circle_move", "CircleMove")]
	public void ABehaviourEffectHoldsTheUnitInItsStateForItsTime(string effectID, string state)
	{
		BattleState battle = Start(Report(7));
		GameObject warrior = Unit(battle.aPlayerFormation, "a1"), enemy = Unit(battle.bPlayerFormation, "b1");
		EngineHost.Frames(5);
		JsonTree leap = enemy.GetCombatController().GetSkillProp("leap");
		EffectBuilder.AddXObjectEffect(enemy, warrior, effectID, leap, "2", "warrior", "b1", enemy.GetCombatController().GetNakedCp(), null, null, 5, true);
		Until(() => State(warrior) == state, 10);
		Assert.Equal(state, State(warrior));
		float start = Time.time;
		Until(() => State(warrior) != state, 200);
		Assert.InRange(Time.time - start, 0.1f, 2.5f);
		Assert.Contains(State(warrior), new[] { "Alert", "AlertWait", "Move", "SkillExecute" });
	}
}
