/*
 * Drives the battle effect system through playback battles. Start boots a fresh game and battle
 * from a JSON report, and Unit finds a hero by its name suffix. Add, Hit and Blink then apply
 * effects, direct damage and movement the way skills would. Each test advances the engine with
 * EngineHost.Frames or Until, then checks stats, HP, effect counts, behaviour flags and the shared
 * TestGame.log, which records hits, misses and heals as lines such as "warrior#a1 hits
 * warrior#b1". The expected numbers rest on a level-5 warrior's base attack of 42 and physical
 * defense of 24, the values the tests read once every effect has ended.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class EffectTests
{
	/// <summary>
	/// A playback battle of a warrior, priest and archer against two warriors and an archer, all
	/// level 5 and asleep: they stand still until something wakes them, so at first only the
	/// test's effects and hits act on them.
	/// </summary>
	static BattleState Start(Action<JsonTree> edit = null)
	{
		// Each hero in the report carries only an id; the loop below adds level and sleep radius,
		// and the edit callback can add a skill tree or override either value.
		JsonTree report = JsonTree.Parse("{\"seed\": 7, \"a_player\": {\"name\": \"a\", \"heros\": {\"a1\": {\"id\": \"warrior\"}, \"a2\": {\"id\": \"priest\"}, \"a3\": {\"id\": \"archer\"}}},"
			+ " \"b_player\": {\"name\": \"b\", \"heros\": {\"b1\": {\"id\": \"warrior\"}, \"b2\": {\"id\": \"warrior\"}, \"b3\": {\"id\": \"archer\"}}}}");
		foreach (string side in new[] { "a_player", "b_player" })
		{
			foreach (var hero in report.GetSubJsonTree(side + ".heros"))
			{
				((JsonTree)hero.Value).SetInt("level", 5);
				((JsonTree)hero.Value).SetFloat("sleep_alert_radius", 0.1f);
			}
		}
		// The edit runs after the defaults so it can override them, as the land-chance test does
		// when it raises b1 to level 50.
		if (edit != null) edit(report);
		TestGame.Boot();
		PlaybackMgr.instance.StartPlayback("playback", report);
		EngineHost.Frame();
		return GlobalManager.instance.currentBattleState;
	}

	static GameObject Unit(string name)
	{
		BattleState battle = GlobalManager.instance.currentBattleState;
		// Heroes are named "<id>#<key>", so "#a1" matches warrior#a1; null slots in the formations
		// are skipped, and First throws if no unit matches.
		return battle.aPlayerFormation.Concat(battle.bPlayerFormation).First(u => u != null && u.name.EndsWith("#" + name));
	}

	/// <summary>
	/// Adds the effect as a skill of from's would: with from's stats and its first skill.
	/// </summary>
	static string Add(GameObject from, GameObject to, string effectID, bool mustBeHit = true, string skillID = null)
	{
		CombatController cc = from.GetCombatController();
		PropController pc = from.GetPropController();
		// Without a skillID the effect is built from the unit's first listed skill, so a test that
		// needs another skill, like b1's seventy_two, has to pass it.
		JsonTree skill = cc.GetSkillProp(skillID ?? FirstSkill(from));
		// Returns the new effect's uid, or an empty string when the effect does not land; Landed
		// and the bati/wudi test count on that.
		return EffectBuilder.AddXObjectEffect(from, to, effectID, skill, cc.camp, pc.GetString("id"), pc.GetString("uid"),
			cc.GetNakedCp(), cc.GetEcp(), cc.GetEcpPercent(), pc.GetInt("level"), mustBeHit);
	}

	static string FirstSkill(GameObject unit)
	{
		// Takes the first key of the unit's skill tree, so the order in which the report writes
		// the skills decides the result.
		return unit.GetPropController().GetSubJsonTree("skill").First().Key;
	}

	static DamageCalContext Hit(GameObject from, GameObject to, int value, DAMAGE_TYPE type = DAMAGE_TYPE.PHYSICAL_ATTACK)
	{
		DamageContext hit = new DamageContext();
		hit.attacker = from;
		hit.damageType = type;
		hit.directDmgValue = value;
		// The attacker level is fixed at 5 to match the heroes that Start creates.
		hit.attackerLevel = 5;
		return CombatController.DoDamage(to, hit, 1);
	}

	/// <summary>
	/// Runs frames until done, after those an added effect takes to start.
	/// </summary>
	static void Until(Func<bool> done, int maxFrames = 300)
	{
		// The first four frames always run, even when the condition already holds; after maxFrames
		// the method simply returns, and the caller's own assertion reports the failure.
		EngineHost.Frames(4);
		for (int i = 0; i < maxFrames && !done(); i++) EngineHost.Frame();
	}

	/// <summary>
	/// The hits (or misses) from's name deals to's name in the log.
	/// </summary>
	static int Hits(GameObject from, GameObject to)
	{
		// A line counts when it starts with from's full name and a space, says hits or misses, and
		// names to after a space, so effect ticks logged under from's name count too.
		return TestGame.log.Count(l => l.StartsWith(from.name + " ") && (l.Contains(" hits ") || l.Contains(" misses ")) && l.Contains(" " + to.name));
	}

	/// <summary>
	/// Moves unit in front of target, as a skill attaching "blink" to it does.
	/// </summary>
	static void Blink(GameObject unit, GameObject target)
	{
		AttackContext ctx = new AttackContext();
		ctx.skillProp = unit.GetCombatController().GetSkillProp(FirstSkill(unit));
		ctx.camp = unit.GetCombatController().camp;
		ctx.targets = new List<GameObject> { target };
		// The unit gets blink on itself with the target in the context; the control test expects
		// it to end one grid cell lower in z than the target.
		EffectBuilder.AddXObjectEffect(unit, unit, ctx, "blink");
		EngineHost.Frames(4);
	}

	static int HP(GameObject unit)
	{
		return unit.GetCombatController().GetHP();
	}

	static float Stat(GameObject unit, string key)
	{
		return unit.GetCombatController().GetCombatProps().GetFloat(key);
	}

	static int Count(GameObject unit, string effectID)
	{
		return unit.GetEffectController().GetEffectCount(effectID);
	}

	[Fact]
	public void NumericEffectsChangeStatsAndSkillsForTheirTime()
	{
		Start();
		GameObject a1 = Unit("a1"), b1 = Unit("b1"), b2 = Unit("b2");
		// b1 is hurt before hp_up, which is why its HP reads 370 and stays 370 after hp_up ends.
		Hit(a1, b1, 100);
		foreach (string id in new[] { "atk_up", "armor_down", "hp_up", "atk_forever" }) Add(a1, b1, id);
		Add(a1, b2, "steal_atk");
		Add(a1, a1, "add_slash_power");
		Add(a1, a1, "slow_slash");
		EngineHost.Frames(4);
		// 42 is the base attack; atk_up adds 20 and atk_forever adds the 5 that is still there
		// once atk_up is gone.
		Assert.Equal(42 + 20 + 5, Stat(b1, "attack"));
		// armor_down halves physical defense from 24 to 12 while it lasts.
		Assert.Equal(12, Stat(b1, "physical_defense"));
		Assert.Equal(370, HP(b1));
		// steal_atk moves 5 attack from b2 (42 to 37) to a1 (42 to 47).
		Assert.Equal(37, Stat(b2, "attack"));
		Assert.Equal(47, Stat(a1, "attack"));
		JsonTree slash = a1.GetCombatController().GetSkillProp("slash");
		// add_slash_power and slow_slash change a1's slash prop itself: e_cp.attack becomes 30 and
		// cd goes from 1.2 to 5.
		Assert.Equal(30, slash.GetFloat("e_cp.attack"));
		Assert.Equal(5, slash.GetFloat("cd"));
		EngineHost.Frames(20);
		// Twenty frames later b2 is at 33.6, which is 42 less 20%, rather than the 37 it had just
		// after the steal.
		Assert.Equal(42 - 8.4f, Stat(b2, "attack"), 3);
		Until(() => Count(b1, "atk_up") == 0);
		// The extra frames give the effects added alongside atk_up time to end as well, before
		// everything is checked back at its base.
		EngineHost.Frames(20);
		Assert.Equal(42 + 5, Stat(b1, "attack"));
		Assert.Equal(24, Stat(b1, "physical_defense"));
		Assert.Equal(370, HP(b1));
		Assert.Equal(42, Stat(b2, "attack"));
		Assert.Equal(42, Stat(a1, "attack"));
		Assert.Equal(0, slash.GetFloat("e_cp.attack"));
		Assert.Equal(1.2f, slash.GetFloat("cd"));

		SkillObject skill = a1.GetCombatController().GetSkillObject("slash");
		// An effect added through the SkillObject raises the skill's e_cp_p.attack to 0.5, and
		// removing it by the returned uid sets it back to 0.
		string uid = skill.AddEffect(a1, "slash", 5, "slash_power");
		Assert.Equal(0.5f, slash.GetFloat("e_cp_p.attack"));
		skill.RemoveEffect(uid);
		Assert.Equal(0, slash.GetFloat("e_cp_p.attack"));

		// Clearing the log leaves only the poison and regen ticks for the counts below.
		TestGame.log.Clear();
		Add(a1, b1, "no_heal");
		Add(a1, b1, "poison");
		EngineHost.Frames(4);
		HealContext heal = new HealContext();
		heal.attackerNcp = a1.GetCombatController().GetNakedCp();
		// While no_heal holds, a heal on b1 cures nothing.
		Assert.Equal(0, CombatController.DoHeal(b1, heal, 1).cureValue);
		Until(() => Count(b1, "poison") == 0);
		// Poison ticks are logged as hits by the unit that added the poison, and two of them land
		// before it ends.
		Assert.Equal(2, TestGame.log.Count(l => l.StartsWith("warrior#a1 hits warrior#b1")));
		Until(() => Count(b1, "no_heal") == 0);
		Add(a1, b1, "regen");
		Until(() => Count(b1, "regen") == 0);
		Assert.Equal(2, TestGame.log.Count(l => l.StartsWith("warrior#a1 heals warrior#b1")));

		// Only b2 takes this 300 hit; after execute, b2 is dead and b1 is not.
		Hit(a1, b2, 300);
		Add(a1, b1, "execute");
		Add(a1, b2, "execute");
		EngineHost.Frames(6);
		Assert.False(b1.IsDead());
		Assert.True(b2.IsDead());
	}

	[Fact]
	public void DamageModifiersChangeTheHitsTheUnitTakes()
	{
		Start();
		GameObject a1 = Unit("a1"), a2 = Unit("a2"), a3 = Unit("a3"), b1 = Unit("b1"), b2 = Unit("b2"), b3 = Unit("b3");
		Add(b1, a1, "double_hurt");
		Add(b1, a1, "mana_surge");
		Add(b3, a2, "mirror");
		Add(b2, a3, "thorns");
		Add(b1, b1, "dunji");
		EngineHost.Frames(4);

		// double_hurt doubles the physical hit a1 takes, from 10 to 20, and shows its flow text.
		Assert.Equal(20, Hit(b1, a1, 10).value);
		Assert.Contains("Physical damage X2", a1.GetAvatarController().flowTexts);
		Hit(b3, a2, 40);
		// With mirror, a2 takes nothing from b3's 40 hit, while b3 itself ends at 240.
		Assert.Equal(300, HP(a2));
		Assert.Equal(240, HP(b3));
		Add(b3, b3, "drain_shield");
		EngineHost.Frames(4);
		Hit(a1, b3, 30);
		// drain_shield absorbs the whole 30 hit and heals b3 by half of it, from 240 to 255.
		Assert.Equal(240 + 15, HP(b3));
		Hit(b2, a3, 10);
		// thorns makes a3 strike back, so a log line from archer#a3 names warrior#b2.
		Assert.Contains(TestGame.log, l => l.StartsWith("archer#a3 ") && l.Contains(" warrior#b2"));

		// While dunji holds, b1 takes only half of a 30 hit.
		Assert.Equal(15, Hit(a1, b1, 30).value);
		Until(() => Count(b1, "dunji") == 0);
		Assert.Equal(new[] { "fx_rebound", "fx_strike" }, b1.GetAvatarController().fxIDs);
		// When dunji ends, b1 plays both fx, hits a1 for 64 and leaves it Dizzy for 1 s.
		Assert.Contains(TestGame.log, l => l.StartsWith("warrior#b1 hits warrior#a1 for 64"));
		Assert.Contains("warrior#a1 is Dizzy for 1 s", TestGame.log);
		Assert.Equal(2, TestGame.log.Count(l => l.StartsWith("warrior#a1 hits") && l.Contains(" warrior#b1 ")));

		Add(b2, b2, "zenghen");
		Until(() => Count(b2, "zenghen") == 0);
		// zenghen leaves one atk_up on b2 when it ends.
		Assert.Equal(1, Count(b2, "atk_up"));
	}

	[Fact]
	public void AreaEffectsStrikeTheUnitsAroundTheirUnit()
	{
		Start();
		GameObject a1 = Unit("a1"), b1 = Unit("b1"), b2 = Unit("b2"), b3 = Unit("b3");
		// a1 is moved next to b1 and hurt, so fire_ring's heal on a1 shows in the log.
		Blink(a1, b1);
		Hit(b1, a1, 100);
		TestGame.log.Clear();
		Add(a1, a1, "fire_ring");
		EngineHost.Frames(30);
		// b1 and b2 stand within fire_ring's reach of a1 and take one hit each in 30 frames; b3 is
		// out of reach.
		Assert.Equal(new[] { 1, 1, 0 }, new[] { b1, b2, b3 }.Select(u => Hits(a1, u)));
		Assert.Single(TestGame.log, l => l.StartsWith("warrior#a1 heals warrior#a1"));
		Assert.Equal(2, GlobalManager.instance.FindXObjectsByLineMode("1", TARGET_CAMP.CORPSE, a1.GetPosition(), 1, 1).Count);
		// Removing all effects ends fire_ring before pulse is counted.
		a1.GetEffectController().RemoveAllEffect();

		TestGame.log.Clear();
		Add(a1, a1, "pulse");
		Until(() => Count(a1, "pulse") == 0);
		// pulse hits each nearby enemy three times before it ends.
		Assert.Equal(new[] { 3, 3, 0 }, new[] { b1, b2, b3 }.Select(u => Hits(a1, u)));

		TestGame.log.Clear();
		Add(a1, a1, "ghost_fire");
		EngineHost.Frames(4);
		// ghost_fire puts armor_down on the nearby units at once, then hits them twice over its
		// time.
		Assert.Equal(new[] { 1, 1, 0 }, new[] { b1, b2, b3 }.Select(u => Count(u, "armor_down")));
		Until(() => Count(a1, "ghost_fire") == 0);
		Assert.Equal(new[] { 2, 2, 0 }, new[] { b1, b2, b3 }.Select(u => Hits(a1, u)));
	}

	[Fact]
	public void ControlEffectsSetTheUnitsFlagsSkillsAndPlace()
	{
		// b1 gets seventy_two as its second skill, after slash.
		Start(r => r.SetSubJsonTree("b_player.heros.b1.skill", JsonTree.Parse("{\"slash\": {}, \"seventy_two\": {}}")));
		GameObject a1 = Unit("a1"), a2 = Unit("a2"), b1 = Unit("b1");
		BehaviorController bc = a1.GetBehaviorController();
		foreach (string id in new[] { "bati", "wudi", "no_miss", "no_move" }) Add(a1, a1, id);
		EngineHost.Frames(4);
		Assert.True(bc.isBati && bc.isWudi && bc.noMiss && bc.isNoMove);
		// The flags stay set while the effects hold and are all cleared once no effect is left on
		// a1.
		Until(() => a1.GetEffectController().GetEffectCount() == 0);
		Assert.False(bc.isBati || bc.isWudi || bc.noMiss || bc.isNoMove);

		Blink(a1, b1);
		int x, z, bx, bz;
		GridManager.instance.GetGridXZ(a1, out x, out z);
		GridManager.instance.GetGridXZ(b1, out bx, out bz);
		// blink leaves a1 in the cell just below b1 in z.
		Assert.Equal(new[] { bx, bz - 1 }, new[] { x, z });

		Assert.NotNull(a1.GetCombatController().UseSkill(b1, "slash"));
		Assert.Equal("SkillExecute", bc.currentStateName);
		Add(b1, a1, "silence");
		EngineHost.Frames(4);
		// silence interrupts the running slash into LeanBack, and 15 frames later it still blocks
		// any new skill use.
		Assert.Equal("LeanBack", bc.currentStateName);
		EngineHost.Frames(15);
		Assert.Null(a1.GetCombatController().UseSkill(b1, "slash"));
		Until(() => Count(a1, "silence") == 0);
		EngineHost.Frames(10);
		// Ten frames after silence ends, slash can be used again.
		Assert.NotNull(a1.GetCombatController().UseSkill(b1, "slash"));

		// With b1's miss stat set to 100000, hits on b1 miss unless the attacker has no_miss, as
		// a2 does next.
		b1.GetCombatController().GetEcp().SetFloat("miss", 100000);
		// seventy_two is b1's second skill, so Add is given it as skillID.
		Add(b1, b1, "seventy_two", true, "seventy_two");
		Add(a2, a2, "no_miss");
		EngineHost.Frames(4);
		Hit(a2, b1, -1);
		Assert.Equal(0, TestGame.log.Count(l => l.Contains(" misses ")));
		for (int i = 0; i < 4; i++) Hit(a1, b1, -1);
		EngineHost.Frame();
		// a1's no_miss from the start of the test ended with the other flags, so all four of its
		// hits miss.
		Assert.Equal(4, TestGame.log.Count(l => l.StartsWith("warrior#a1 misses warrior#b1")));
		List<GameObject> imps = GlobalManager.instance.currentBattleState.bPlayerFormation.Where(u => u.name.StartsWith("imp#")).ToList();
		Assert.Equal(2, imps.Count);
		// After those misses the test expects two imps in b's formation, both in the Alert state.
		Assert.All(imps, imp => Assert.Equal("Alert", imp.GetBehaviorController().currentStateName));
	}

	[Fact]
	public void LandMineAndSummonSkillsWorkOverTime()
	{
		Start(r => {
			r.SetSubJsonTree("a_player.heros.a1.skill", JsonTree.Parse("{\"mine\": {}}"));
			r.SetSubJsonTree("a_player.heros.a2.skill", JsonTree.Parse("{\"summon_totem\": {}}"));
			r.SetSubJsonTree("a_player.heros.a3.skill", JsonTree.Parse("{\"summon_imp\": {\"level\": 3}}"));
		});
		GameObject a1 = Unit("a1"), a2 = Unit("a2"), a3 = Unit("a3"), b1 = Unit("b1"), b2 = Unit("b2"), b3 = Unit("b3");
		Assert.NotNull(a3.GetCombatController().UseSkill(b1, "summon_imp"));
		Assert.NotNull(a2.GetCombatController().UseSkill(b1, "summon_totem"));
		EngineHost.Frames(12);
		// Summons join the formation after the three heroes: summon_imp was used first and brings
		// two imps, then comes the totem.
		List<GameObject> summons = GlobalManager.instance.currentBattleState.aPlayerFormation.Skip(3).ToList();
		Assert.Equal(new[] { "imp", "imp", "totem" }, summons.Select(u => u.GetPropController().GetString("id")));
		GameObject imp = summons[0], totem = summons[2];
		Assert.Equal(18, Stat(imp, "attack"));
		Assert.Equal(130, HP(imp));
		// The level of 3 that the report gives summon_imp passes on to the imp's shot skill.
		Assert.Equal(3, imp.GetCombatController().GetSkillProp("shot").GetInt("level"));
		Assert.Equal(a3, imp.GetComponent<SummonMonsterController>().summoner);
		Assert.NotEqual("Idle", imp.GetBehaviorController().currentStateName);
		Assert.Equal(a2, totem.GetComponent<TotemController>().summoner);
		Add(b1, totem, "hit_back");
		EngineHost.Frames(8);
		// Eight frames after hit_back is added, the totem carries none.
		Assert.Equal(0, Count(totem, "hit_back"));

		// a2 is placed next to b1 and hurt, so the mine's heals on it show in the log.
		Blink(a2, b1);
		Hit(b1, a2, 100);
		TestGame.log.Clear();
		Assert.NotNull(a1.GetCombatController().UseSkill(b1, "mine"));
		EngineHost.Frames(20);
		// The mine hits b1 and b2 twice each, leaves the far-off b3 alone, heals a2 twice and puts
		// mine_weak on all three nearby units.
		Assert.Equal(new[] { 2, 2, 0 }, new[] { b1, b2, b3 }.Select(u => Hits(a1, u)));
		Assert.Equal(2, TestGame.log.Count(l => l.StartsWith("warrior#a1 heals priest#a2")));
		Assert.Equal(new[] { 1, 1, 1 }, new[] { b1, b2, a2 }.Select(u => Count(u, "mine_weak")));
		Blink(b2, a3);
		EngineHost.Frames(15);
		// Moving b2 over to a3 removes its mine_weak, while b1 and a2 keep theirs.
		Assert.Equal(new[] { 1, 0, 1 }, new[] { b1, b2, a2 }.Select(u => Count(u, "mine_weak")));
		Until(() => GameObject.Find("mine_landmine") == null);
		EngineHost.Frames(4);
		// Once the mine_landmine object is gone, no unit keeps mine_weak.
		Assert.Equal(new[] { 0, 0, 0 }, new[] { b1, b2, a2 }.Select(u => Count(u, "mine_weak")));
	}

	[Fact]
	public void ASummonedTotemUsesItsSkills()
	{
		Start(r => r.SetSubJsonTree("a_player.heros.a2.skill", JsonTree.Parse("{\"summon_totem\": {}}")));
		Assert.NotNull(Unit("a2").GetCombatController().UseSkill(Unit("b1"), "summon_totem"));
		// The totem is the fourth unit in a's formation.
		Until(() => GlobalManager.instance.currentBattleState.aPlayerFormation.Count() == 4);
		// a1 is hurt so the totem has someone to heal; Until gives it up to 300 frames to do so.
		Hit(Unit("b1"), Unit("a1"), 50);
		Until(() => TestGame.log.Any(l => l.StartsWith("totem#") && l.Contains(" heals ")));
		Assert.Contains(TestGame.log, l => l.StartsWith("totem#") && l.Contains(" heals "));
	}

	[Fact]
	public void CompositeAndVisualEffectsAttachEffectsAndChangeTheLook()
	{
		Start();
		GameObject a1 = Unit("a1"), a3 = Unit("a3"), b1 = Unit("b1"), b2 = Unit("b2"), b3 = Unit("b3");
		Add(a1, b1, "composite");
		Add(a1, b1, "weihe");
		Add(a1, b2, "xiangzhan");
		Add(a1, b3, "mark");
		EngineHost.Frames(8);
		Add(a1, b3, "xiangzhan");
		Hit(a1, b2, 10);
		Add(a1, b2, "weihe");
		EngineHost.Frames(8);
		// composite leaves atk_up and no_miss on b1 and is not kept itself; b1, which got weihe
		// without an earlier hit, has no armor_down.
		Assert.Equal(new[] { 1, 1, 0, 0 }, new[] { "atk_up", "no_miss", "composite", "armor_down" }.Select(id => Count(b1, id)));
		// b2, hit before its weihe, and b3, marked before its xiangzhan, each end with one
		// armor_down.
		Assert.Equal(new[] { 1, 1 }, new[] { b2, b3 }.Select(u => Count(u, "armor_down")));

		Blink(a1, b1);
		Hit(a3, b1, 420);
		Hit(a3, b2, 420);
		// Two 420 hits leave b1 and b2 as corpses near a1 before take_soul is added.
		Until(() => GlobalManager.instance.FindXObjectsByLineMode("1", TARGET_CAMP.CORPSE, a1.GetPosition(), 1, 3).Count == 2);
		Add(a1, a1, "take_soul");
		Until(() => Count(a1, "soul") == 2);
		// take_soul turns the two corpses into two soul effects, raising a1's attack from 42 to
		// 62, and no corpse is left.
		Assert.Equal(42 + 20, Stat(a1, "attack"));
		Assert.Empty(GlobalManager.instance.FindXObjectsByLineMode("1", TARGET_CAMP.CORPSE, a1.GetPosition(), 1, 3));
		a1.GetCombatController().UseSkill(b3, "slash");
		Until(() => Count(a1, "soul") == 0);
		// Using slash spends the souls, and take_soul goes with them.
		Assert.Equal(0, Count(a1, "take_soul"));

		Add(b3, a1, "chain");
		Until(() => a1.GetBehaviorController().isNoMove);
		Assert.Equal(1, Count(a1, "chain"));
		Blink(a1, a3);
		// Blinking a1 away to a3 breaks the chain within Until's four frames plus ten, and the
		// no-move flag clears.
		Until(() => Count(a1, "chain") == 0, 10);
		Assert.False(a1.GetBehaviorController().isNoMove);

		Renderer model = a1.GetComponentInChildren<SkinnedMeshRenderer>();
		Add(a1, a1, "stone_skin");
		Add(a1, a1, "giant");
		EngineHost.Frames(10);
		Assert.Equal("stone", model.material.name);
		Assert.Equal(1.5f, a1.transform.localScale.x);
		Until(() => Count(a1, "giant") == 0);
		EngineHost.Frames(10);
		Assert.Equal("hero_warrior", model.material.name);
		// When giant ends, both the scale and the material are back to their first values.
		Assert.Equal(1, a1.transform.localScale.x);
	}

	static int Landed(int tries, Func<string> add)
	{
		// Counts the tries whose add call returns a non-empty uid, that is, the effects that
		// landed.
		return Enumerable.Range(0, tries).Count(i => add() != string.Empty);
	}

	[Fact]
	public void AnEffectLandsByItsLevelAgainstTheTargetsLevel()
	{
		Start(r => {
			// b1 is at ten times the others' level, and a1's only skill, slash, drops to level 0.
			r.SetInt("b_player.heros.b1.level", 50);
			r.SetSubJsonTree("a_player.heros.a1.skill", JsonTree.Parse("{\"slash\": {\"level\": 0}}"));
		});
		GameObject a1 = Unit("a1"), a2 = Unit("a2"), b1 = Unit("b1"), b2 = Unit("b2");
		// From level-5 a2 on level-50 b1, 1 to 10 of 40 tries land unless mustBeHit forces all of
		// them.
		Assert.InRange(Landed(40, () => Add(a2, b1, "mark", false)), 1, 10);
		Assert.Equal(40, Landed(40, () => Add(a2, b1, "mark", true)));
		Assert.Equal(40, Landed(40, () => Add(a2, b2, "mark", false)));
		// Effects built from a1's level-0 slash never land on an enemy but always land on a1
		// itself.
		Assert.Equal(0, Landed(40, () => Add(a1, b2, "mark", false)));
		Assert.Equal(40, Landed(40, () => Add(a1, a1, "mark", false)));
	}

	[Fact]
	public void SuperArmourRejectsWhatItBlocksAndInvulnerabilityAllButBuffs()
	{
		Start();
		GameObject a1 = Unit("a1"), a2 = Unit("a2"), b1 = Unit("b1");
		Add(a1, a1, "bati");
		Add(a2, a2, "wudi");
		EngineHost.Frames(4);
		// On a1 with bati, dizzy and armor_down are refused with an empty uid, while poison,
		// atk_up and composite land.
		Assert.Equal(new[] { false, false, true, true, true }, new[] { "dizzy", "armor_down", "poison", "atk_up", "composite" }.Select(id => Add(b1, a1, id) != string.Empty));
		Assert.Contains("Unstoppable", a1.GetAvatarController().flowTexts);
		// On a2, wudi refuses poison as well, so only atk_up and composite land.
		Assert.Equal(new[] { false, false, false, true, true }, new[] { "dizzy", "armor_down", "poison", "atk_up", "composite" }.Select(id => Add(b1, a2, id) != string.Empty));
		Assert.Contains("Invincible", a2.GetAvatarController().flowTexts);
		// wudi also brings a 50 hit down to 0, so a2 stays at 300.
		Assert.Equal(0, Hit(b1, a2, 50).value);
		Assert.Equal(300, HP(a2));
	}

	[Fact]
	public void AnEffectEndsAfterItsKeepTimeAndRestoresWhatItChangedWhenStopped()
	{
		Start();
		GameObject a1 = Unit("a1"), b1 = Unit("b1"), b2 = Unit("b2");
		Add(a1, b1, "atk_up");
		Add(a1, b1, "soul");
		EngineHost.Frames(4);
		float start = Time.time;
		Until(() => Count(b1, "atk_up") == 0);
		// atk_up lasts between 1.0 and 1.3 s of game time, counted after the frames the effect
		// needs to start.
		Assert.InRange(Time.time - start, 1.0f, 1.3f);
		EngineHost.Frames(60);
		// soul is still there 60 frames after atk_up has ended.
		Assert.Equal(1, Count(b1, "soul"));

		Renderer model = a1.GetComponentInChildren<SkinnedMeshRenderer>();
		JsonTree slash = a1.GetCombatController().GetSkillProp("slash");
		List<string> uids = new List<string> { Add(a1, b2, "steal_atk"), Add(a1, a1, "slow_slash"), Add(a1, a1, "stone_skin"), Add(a1, b1, "armor_down") };
		EngineHost.Frames(4);
		// These are the same four changes as in the numeric test: a1 at 47, b2 at 37, slash cd at
		// 5 and b1's defense at 12.
		Assert.Equal(new[] { 47f, 37f, 5f, 12f }, new[] { Stat(a1, "attack"), Stat(b2, "attack"), slash.GetFloat("cd"), Stat(b1, "physical_defense") });
		Assert.Equal("stone", model.material.name);
		// The steal_atk object is fetched before it is removed, so it can be started again at the
		// end.
		XEffect steal = b2.GetEffectController().GetEffect(uids[0]);
		a1.GetEffectController().RemoveEffect(uids[1]);
		a1.GetEffectController().RemoveEffect(uids[2]);
		b1.GetEffectController().RemoveEffect(uids[3]);
		b2.GetEffectController().RemoveEffect(uids[0]);
		// RemoveEffect restores every changed value at once, with no frame run in between.
		Assert.Equal(new[] { 42f, 42f, 1.2f, 24f }, new[] { Stat(a1, "attack"), Stat(b2, "attack"), slash.GetFloat("cd"), Stat(b1, "physical_defense") });
		Assert.Equal("hero_warrior", model.material.name);
		EngineHost.Frames(4);
		Assert.Equal(0, a1.GetEffectController().GetEffectCount() + b2.GetEffectController().GetEffectCount());
		Hit(b1, b2, 1000);
		steal.Start();
		// Starting the removed steal_atk again, after b2 has taken a 1000 hit, leaves a1's attack
		// unchanged.
		Assert.Equal(42, Stat(a1, "attack"));
	}

	[Fact]
	public void ShieldsTakeFromHitsUntilTheirPoolIsSpent()
	{
		Start();
		GameObject a1 = Unit("a1"), b1 = Unit("b1"), b2 = Unit("b2"), b3 = Unit("b3");
		// After this 100 hit b3 is at 160, the base of the HP sum below.
		Hit(a1, b3, 100);
		Add(b1, b1, "guard");
		Add(b2, b2, "ward");
		Add(b3, b3, "drain_shield");
		EngineHost.Frames(4);
		// guard lets the magical 20 through whole.
		Assert.Equal(20, Hit(a1, b1, 20, DAMAGE_TYPE.MAGICAL_ATTACK).value);
		// Against physical hits, guard's pool of 30 takes all of the first 20 and 10 of the
		// second, so 0, 10 and then 20 get through.
		Assert.Equal(new[] { 0f, 10f, 20f }, new[] { 20, 20, 20 }.Select(v => Hit(a1, b1, v).value));
		// ward halves hits while its pool lasts: the first two 30 hits each let 15 through and
		// spend 15, and the third passes whole.
		Assert.Equal(new[] { 15f, 15f, 30f }, new[] { 30, 30, 30 }.Select(v => Hit(a1, b2, v).value));
		// drain_shield absorbs 30 and then 10 and heals half of each, 15 and 5, so 20 and then 30
		// get through and b3 ends at 160+15+5-20-30 = 130.
		Assert.Equal(new[] { 0f, 20f, 30f }, new[] { 30, 30, 30 }.Select(v => Hit(a1, b3, v).value));
		Assert.Equal(160 + 15 + 5 - 20 - 30, HP(b3));
		EngineHost.Frames(8);
		// Each shield is gone within 8 frames of its pool being spent.
		Assert.Equal(0, Count(b1, "guard") + Count(b2, "ward") + Count(b3, "drain_shield"));
	}
}
