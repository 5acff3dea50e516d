/*
 * Battles are played from generated reports through PlaybackMgr, and single game parts (the state
 * machine, the grid, target searches, skill text) are exercised after TestGame.Boot. Tests advance
 * the game with EngineHost frames and observe it through TestGame.log lines, units' behaviour
 * state names and grid rows. Start boots, starts the playback and runs one frame, which makes the
 * battle state current; Until then steps frames until a condition holds or a frame cap is reached.
 */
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
		// Hero keys are the player name plus a 1-based index (a1, a2, ...), and Unit finds units
		// by that suffix, such as warrior#a1.
		for (int i = 0; i < heroIDs.Length; i++) heros.SetSubJsonTree(name + (i + 1), JsonTree.Create("id", heroIDs[i], "level", 5, "hp", 900));
		return JsonTree.Create("name", name, "heros", heros);
	}

	static JsonTree Report(int seed)
	{
		// Side a has a warrior, a priest and an archer; side b has two warriors and an archer. The
		// same seed is expected to replay the same battle.
		return JsonTree.Create("seed", seed, "a_player", Player("a", "warrior", "priest", "archer"), "b_player", Player("b", "warrior", "warrior", "archer"));
	}

	static void Until(Func<bool> done, int maxFrames = 3000)
	{
		// Stops at the first frame where done holds or after maxFrames, and asserts nothing
		// itself, so callers assert afterwards.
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
		// Skips null entries, which are units already destroyed; First throws if no unit matches.
		return side.First(u => u != null && u.name.EndsWith(name));
	}

	/// <summary>
	/// The states a unit is expected to be in again once an effect ends or it wakes.
	/// </summary>
	static readonly string[] fighting = { "Alert", "AlertWait", "Move", "SkillExecute" };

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
		// 420 although the report gives hp 900, so HP is not the report's value.
		Assert.Equal(420, warrior.GetCombatController().GetHP());
		Assert.Equal(new[] { 5, 4, 3 }, battle.aPlayerFormation.Select(Row));
		Assert.Equal(new[] { 10, 10, 12 }, battle.bPlayerFormation.Select(Row));

		List<int> rows = new List<int> { Row(warrior) };
		// Records each row the warrior enters until it first executes a skill; it is expected to
		// step from row 5 to row 6 and use leap.
		Until(() => { if (Row(warrior) != rows.Last()) rows.Add(Row(warrior)); return State(warrior) == "SkillExecute"; });
		Assert.Equal(new[] { 5, 6 }, rows);
		Assert.Contains("warrior#a1 uses leap", TestGame.log);

		Until(() => TestGame.log.Any(l => l.StartsWith("battle over")));
		string over = TestGame.log.Last(l => l.StartsWith("battle over"));
		Assert.Contains(TestGame.log, l => l.Contains(" hits "));
		Assert.Contains(TestGame.log, l => l.EndsWith(" dies, killed by warrior#b2") || l.Contains(" dies, killed by "));
		// The winning side is read from the end of the battle-over line. Its survivors are first
		// Happy, then CombatOver within 100 frames.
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
		// Clears the log, replays the report with the given seed until the city is entered, and
		// keeps the lines before that point for comparison.
		Func<int, List<string>> run = seed => {
			EngineHost.Frames(2);
			TestGame.log.Clear();
			PlaybackMgr.instance.StartPlayback("playback", Report(seed));
			Until(() => TestGame.log.Contains("enter the city"), 6000);
			return TestGame.log.TakeWhile(l => l != "enter the city").ToList();
		};
		JsonTree sleeper = Report(8);
		sleeper.SetFloat("b_player.heros.b2.sleep_alert_radius", 1);
		// The seed-8 battle with a sleeping b2 is cut short by the first run; its alerter must be
		// gone afterwards.
		Start(sleeper);
		List<string> first = run(7);
		Assert.Null(GameObject.Find("alerter of warrior#b2"));
		Assert.Equal(first, run(7));
		Assert.NotEqual(first, run(8));
	}

	[Fact]
	public void ABattleCutShortTakesItsLandMineWithIt()
	{
		JsonTree mined = Report(8);
		mined.SetSubJsonTree("a_player.heros.a1.skill", JsonTree.Parse("{\"mine\": {}}"));
		Start(mined);
		Until(() => GameObject.Find("mine_landmine") != null);
		// Starting another playback must remove the mine left by the first battle within one
		// frame.
		PlaybackMgr.instance.StartPlayback("playback", Report(7));
		EngineHost.Frame();
		Assert.Null(GameObject.Find("mine_landmine"));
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
		// The enemy b1 applies the effect to the warrior, using b1's own leap skill properties.
		EffectBuilder.AddXObjectEffect(enemy, warrior, effectID, leap, "2", "warrior", "b1", enemy.GetCombatController().GetNakedCp(), null, null, 5, true);
		Until(() => State(warrior) == state, 10);
		Assert.Equal(state, State(warrior));
		float start = Time.time;
		Until(() => State(warrior) != state, 200);
		// The state must last between 0.1 and 2.5 seconds of Time.time, after which the unit must
		// be back in a fighting state.
		Assert.InRange(Time.time - start, 0.1f, 2.5f);
		Assert.Contains(State(warrior), fighting);
	}

	static void Kill(GameObject unit)
	{
		DamageContext hit = new DamageContext();
		// Direct damage equal to the current HP, enough to kill at once.
		hit.directDmgValue = unit.GetCombatController().GetHP();
		CombatController.DoDamage(unit, hit, 1);
	}

	[Fact]
	public void AFallenFighterLeavesACorpseOrRelivesWhereAllowed()
	{
		JsonTree report = Report(7);
		report.SetBool("a_player.heros.a1.can_relive", true);
		BattleState battle = Start(report);
		GameObject warrior = Unit(battle.aPlayerFormation, "a1"), archer = Unit(battle.bPlayerFormation, "b3");
		Vector3 archerAt = archer.GetPosition();
		Kill(archer);
		Kill(warrior);
		Assert.Equal("Death", State(archer));
		Assert.Contains("archer#b3 dies", TestGame.log);

		// The dead archer is destroyed within 200 frames. A corpse is then found at the place it
		// died, searched from camp "1".
		Until(() => archer == null, 200);
		Assert.True(archer == null);
		List<GameObject> corpses = GlobalManager.instance.FindXObjectsByLineMode("1", TARGET_CAMP.CORPSE, archerAt, 1, 1);
		Assert.Single(corpses);
		Assert.Equal(archerAt, corpses[0].GetPosition());

		Assert.Contains("warrior#a1 will relive", TestGame.log);
		Until(() => State(warrior) != "Relive", 200);
		// With can_relive set, the warrior comes back with full HP and goes to Alert.
		Assert.Equal(warrior.GetCombatController().GetMaxHP(), warrior.GetCombatController().GetHP());
		Assert.Equal("Alert", State(warrior));
	}

	[Fact]
	public void AFighterWithNoBehaviourRowStillFallsAndOneKilledWhileAbsorbingLosesItsFlags()
	{
		JsonTree report = Report(7);
		// The behaviour id "none" leaves b1 with no behaviour row, yet it must still reach Death.
		report.SetString("b_player.heros.b1.behavior_id", "none");
		BattleState battle = Start(report);
		GameObject warrior = Unit(battle.aPlayerFormation, "a1"), enemy = Unit(battle.bPlayerFormation, "b1");
		Kill(enemy);
		Assert.Equal("Death", State(enemy));

		EffectBuilder.AddXObjectEffect(warrior, warrior, "jing_shi", warrior.GetCombatController().GetSkillProp("leap"), "1", "warrior", "a1", warrior.GetCombatController().GetNakedCp(), null, null, 5, true);
		Until(() => State(warrior) == "JingShiYiBang", 10);
		// jing_shi sets isBati on the warrior; dying while in it must clear both isBati and
		// noMiss.
		Assert.True(warrior.GetBehaviorController().isBati);
		Kill(warrior);
		Assert.False(warrior.GetBehaviorController().isBati || warrior.GetBehaviorController().noMiss);
	}

	[Fact]
	public void ASleeperWakesWhenAnEnemyEntersItsAlerter()
	{
		JsonTree report = Report(7);
		report.SetFloat("b_player.heros.b2.sleep_alert_radius", 2.5f);
		BattleState battle = Start(report);
		GameObject sleeper = Unit(battle.bPlayerFormation, "b2");
		Assert.Equal("Sleep", State(sleeper));
		Assert.NotNull(GameObject.Find("alerter of warrior#b2"));

		Until(() => State(sleeper) != "Sleep", 600);
		// The sleeper wakes when some side-a unit is within its 2.5 radius plus half a cell; its
		// alerter is removed one frame later.
		Assert.Contains(battle.aPlayerFormation, u => Vector3.Distance(u.GetPosition(), sleeper.GetPosition()) < 2.5f + GridManager.cellSize / 2);
		Assert.Contains(State(sleeper), fighting);
		EngineHost.Frame();
		Assert.Null(GameObject.Find("alerter of warrior#b2"));
	}

	[Fact]
	public void ASkillDescriptionShowsItsEffectValues()
	{
		TestGame.Boot();
		JsonTree heal = JsonTree.Create("level", 3);
		// At level 3 both {dmg_heal_power} and %dmg_heal_power% give 16, and {note} gives empty
		// text.
		Assert.Equal("Adds 16 attack, 16 at most.", TagParser.instance.ParseSkillDesc(heal, "Adds {dmg_heal_power} attack, %dmg_heal_power% at most{note}."));
	}

	/// <summary>
	/// A state that records each call into a shared list. With onlyToRelive set it refuses every
	/// move except to Relive, which plays the Death state here.
	/// </summary>
	class Step : IState
	{
		List<string> m_calls;
		bool m_onlyToRelive;

		public Step(string name, List<string> calls, bool onlyToRelive = false)
		{
			this.name = name;
			m_calls = calls;
			m_onlyToRelive = onlyToRelive;
		}

		public override void Start(JsonTree cfg) { base.Start(cfg); m_calls.Add("start " + name); }
		public override void Restart(JsonTree cfg) { m_calls.Add("restart " + name); }
		public override void End() { m_calls.Add("end " + name); }
		public override void Pause() { base.Pause(); m_calls.Add("pause " + name); }
		public override void Resume() { base.Resume(); m_calls.Add("resume " + name); }
		public override bool CanTransferTo(string next, JsonTree ps) { return !m_onlyToRelive || next == "Relive"; }
	}

	[Fact]
	public void TheStateMachineTransfersPausesAndResumes()
	{
		List<string> calls = new List<string>();
		FSM<IState> fsm = new FSM<IState>();
		foreach (string name in new[] { "Alert", "Dizzy", "Relive" }) fsm.AddState(new Step(name, calls));
		fsm.AddState(new Step("Death", calls, true));
		fsm.SetDefaultState("Alert");

		fsm.GotoState("Alert");
		// The true third argument pauses Alert instead of ending it, so ResumeLastState ends Dizzy
		// and resumes Alert.
		fsm.GotoState("Dizzy", false, true, null);
		fsm.ResumeLastState();
		Assert.Equal(new[] { "start Alert", "pause Alert", "start Dizzy", "end Dizzy", "resume Alert" }, calls);

		calls.Clear();
		// After a plain move, Alert was ended rather than paused, so ResumeLastState starts it
		// afresh. Going to the current state restarts it, and a true second argument ends and
		// starts it again.
		fsm.GotoState("Dizzy");
		fsm.ResumeLastState();
		fsm.GotoState("Alert");
		fsm.GotoState("Alert", true, false, null);
		Assert.Equal(new[] { "end Alert", "start Dizzy", "end Dizzy", "start Alert", "restart Alert", "end Alert", "start Alert" }, calls);

		fsm.GotoState("Death");
		// Death refuses Alert and accepts Relive; an unknown state name gives false.
		Assert.False(fsm.GotoState("Alert"));
		Assert.True(fsm.GotoState("Relive"));
		Assert.Equal("Relive", fsm.current.name);
		Assert.False(fsm.GotoState("Missing"));
	}

	static GameObject At(int x, int z)
	{
		GameObject go = new GameObject(x + "," + z);
		// Cell ids run row by row: id = z * columns + x.
		go.transform.position = GridManager.instance.GetGridCenter(z * GridManager.columns + x);
		return go;
	}

	[Fact]
	public void TheGridCountsRowsAndFindsTheNextFreeCell()
	{
		TestGame.Boot();
		GridManager grid = GridManager.instance = new GridManager();
		GameObject self = At(2, 3), target = At(0, 10);
		// Rows 3 and 10 are 7 apart.
		Assert.Equal(7, grid.GetGridZDistance(self.GetPosition(), target.GetPosition()));

		// Trace from (2,3): the cell ahead, (2,4), is free. Once it is taken the result is (1,4),
		// and once (1,4) is wanted it is (3,4). With (3,4) and (0,4) taken it is (4,4), and with
		// that taken too the result is NO_SPACE. (1,7) is within 3 rows of row 10, so that unit is
		// already in position.
		FindGridResult next = grid.FindEmptyGridToGo(self, target, 1);
		Assert.Equal(FIND_GRID_RESULT.FOUND, next.result);
		Assert.Equal(4 * GridManager.columns + 2, next.grid_id);
		grid.SetStandPos(At(2, 4));
		Assert.Equal(4 * GridManager.columns + 1, grid.FindEmptyGridToGo(self, target, 1).grid_id);
		grid.SetWantGo(At(0, 0), 4 * GridManager.columns + 1);
		Assert.Equal(4 * GridManager.columns + 3, grid.FindEmptyGridToGo(self, target, 1).grid_id);
		grid.SetStandPos(At(3, 4));
		grid.SetStandPos(At(0, 4));
		Assert.Equal(4 * GridManager.columns + 4, grid.FindEmptyGridToGo(self, target, 1).grid_id);
		grid.SetStandPos(At(4, 4));
		Assert.Equal(FIND_GRID_RESULT.NO_SPACE, grid.FindEmptyGridToGo(self, target, 1).result);
		Assert.Equal(FIND_GRID_RESULT.ALREADY_IN_POSITION, grid.FindEmptyGridToGo(At(1, 7), target, 3).result);

		grid.SetStandPos(self);
		grid.SetStandPos(At(2, 2));
		// With (2,3) and (2,2) both taken, the free cell next to self is (1,2).
		Assert.Equal(2 * GridManager.columns + 1, grid.FindEmptyGridNearby(self));
	}

	[Fact]
	public void SearchesTakeUnitsByCampRowsAndOrder()
	{
		BattleState battle = Start(Report(7));
		GameObject warrior = Unit(battle.aPlayerFormation, "a1");
		GameObject b1 = Unit(battle.bPlayerFormation, "b1"), b2 = Unit(battle.bPlayerFormation, "b2"), b3 = Unit(battle.bPlayerFormation, "b3");
		FindParam p = new FindParam();
		p.Reset();
		p.attackerCamp = "1";
		p.attackerPos = warrior.GetPosition();
		p.refPos = b1.GetPosition();
		p.self = warrior;
		p.near = 1;
		p.far = 1;
		// Rows 1 to 1 from b1 give b1 and b2, which share row 10. Widening to 3 takes b3 too,
		// farthest first; the closest with num 1 is b1 alone.
		Assert.Equal(new[] { b1, b2 }, GlobalManager.instance.FindXObjects(p));
		p.far = 3;
		p.filter = TARGET_FILTER_TYPE.FARTHEST;
		Assert.Equal(new[] { b3, b2, b1 }, GlobalManager.instance.FindXObjects(p));
		p.filter = TARGET_FILTER_TYPE.CLOSET;
		p.num = 1;
		Assert.Equal(new[] { b1 }, GlobalManager.instance.FindXObjects(p));
		p.refPos = warrior.GetPosition();
		p.num = 0;
		Assert.Empty(GlobalManager.instance.FindXObjects(p));

		p.Reset();
		p.attackerCamp = "1";
		p.self = warrior;
		p.targetCamp = TARGET_CAMP.MY_TREAM;
		// The own team without self gives the other two units. Adding self and formation types 1
		// and 3 gives a1 and a3.
		Assert.Equal(2, GlobalManager.instance.FindXObjects(p).Count);
		p.includeSelf = true;
		p.formationTypes = new List<int> { 1, 3 };
		Assert.Equal(new[] { "warrior#a1", "archer#a3" }, GlobalManager.instance.FindXObjects(p).Select(u => u.name));

		Assert.Equal(new[] { b1, b2, b3 }, GlobalManager.instance.FindXObjectsByLineMode("1", TARGET_CAMP.ENEMY, b1.GetPosition(), 1, 3));
		Assert.Equal(new[] { b1, b3 }, GlobalManager.instance.FindXObjectsByLineMode("1", TARGET_CAMP.ENEMY, b1.GetPosition(), 1, 3, 1, null, 0, null));
		Assert.Equal(new[] { b2 }, GlobalManager.instance.FindXObjectsByLineMode("1", TARGET_CAMP.ENEMY, b1.GetPosition(), 1, 1, u => u != b1, 0, null));
		// From camp "2", enemies plus its own team over rows 1 to 16 take in all six units.
		Assert.Equal(6, GlobalManager.instance.FindXObjectsByLineMode("2", TARGET_CAMP.ENEMY_AND_SELF_TREAM, b1.GetPosition(), 1, 16).Count);
	}
}
