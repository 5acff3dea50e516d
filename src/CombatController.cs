using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A unit's fighting: its camp, stats and hp, its skills (from its "skill" prop) and how it
/// takes damage and heals. A stat is (n_cp + e_cp) * (1 + e_cp_p): the unit's own value, what
/// effects add, and what they add in percent.
/// </summary>
public class CombatController : XObjectBehaviour
{
	List<SkillObject> m_skills;
	List<SKILL_ATTRIBUTE> m_forbidden = new List<SKILL_ATTRIBUTE>();

	PropController props
	{
		get { return gameObject.GetPropController(); }
	}

	public string camp
	{
		get { return props.GetString("camp"); }
	}

	JsonTree OwnTree(string key)
	{
		JsonTree tree = props.GetSubJsonTree(key);
		if (tree == null)
		{
			tree = new JsonTree();
			props.props.SetSubJsonTree(key, tree);
		}
		return tree;
	}

	public JsonTree GetNakedCp()
	{
		return OwnTree("n_cp");
	}

	public JsonTree GetEcp()
	{
		return OwnTree("e_cp");
	}

	public JsonTree GetEcpPercent()
	{
		return OwnTree("e_cp_p");
	}

	/// <summary>
	/// A stat from the attacker's trees and the skill's own e_cp / e_cp_p.
	/// </summary>
	public static float Stat(JsonTree ncp, JsonTree ecp, JsonTree ecpPercent, JsonTree skillProp, string key)
	{
		float value = (ncp != null ? ncp.GetFloat(key) : 0) + (ecp != null ? ecp.GetFloat(key) : 0);
		float percent = ecpPercent != null ? ecpPercent.GetFloat(key) : 0;
		if (skillProp != null)
		{
			value += skillProp.GetFloat("e_cp." + key);
			percent += skillProp.GetFloat("e_cp_p." + key);
		}
		return value * (1 + percent);
	}

	public JsonTree GetCombatProps()
	{
		JsonTree ncp = GetNakedCp(), ecp = GetEcp(), ecpPercent = GetEcpPercent();
		JsonTree cp = new JsonTree();
		foreach (JsonTree tree in new[] { ncp, ecp })
		{
			foreach (var kv in tree)
			{
				if (!cp.ContainsKey(kv.Key)) cp.SetFloat(kv.Key, Stat(ncp, ecp, ecpPercent, null, kv.Key));
			}
		}
		return cp;
	}

	public int GetHP()
	{
		return props.GetInt("hp");
	}

	public int GetMaxHP()
	{
		return (int)GetCombatProps().GetFloat("max_hp");
	}

	public void HealHP(int value)
	{
		if (gameObject.IsDead() || value <= 0) return;
		props.SetInt("hp", Mathf.Min(GetMaxHP(), GetHP() + value));
		gameObject.GetAvatarController().FlowText("+" + value, "flow_heal", "green");
	}

	public void RestoreHP(bool full)
	{
		props.SetInt("hp", full ? GetMaxHP() : Mathf.Max(1, GetMaxHP() / 2));
	}

	public bool IsEnemy(GameObject other)
	{
		return other != null && other.GetCombatController().camp != camp;
	}

	// ---- skills ----

	List<SkillObject> skills
	{
		get
		{
			if (m_skills != null) return m_skills;
			m_skills = new List<SkillObject>();
			JsonTree owned = props.GetSubJsonTree("skill") ?? new JsonTree();
			foreach (var kv in owned)
			{
				JsonTree state = kv.Value as JsonTree ?? new JsonTree();
				if (state.GetBool("usable", true)) m_skills.Add(new SkillObject(kv.Key, state.GetInt("level", props.GetInt("level"))));
			}
			return m_skills;
		}
	}

	public SkillObject GetSkillObject(string skillID)
	{
		return skills.Find(s => s.prop.GetString("skill_id") == skillID);
	}

	public JsonTree GetSkillProp(string skillID)
	{
		SkillObject skill = GetSkillObject(skillID);
		return skill != null ? skill.prop : null;
	}

	public void ForbidSkill(SKILL_ATTRIBUTE attr)
	{
		m_forbidden.Add(attr);
	}

	public void UnForbidSkill(SKILL_ATTRIBUTE attr)
	{
		m_forbidden.Remove(attr);
	}

	bool IsUsable(SkillObject skill)
	{
		return skill.IsReady() && !m_forbidden.Contains(skill.prop.GetEnum<SKILL_ATTRIBUTE>("skill_attr"))
			&& gameObject.GetBehaviorController().isAutoUseSkill;
	}

	public string SelectBvrSkill(int distance)
	{
		JsonTree skillProp;
		return SelectBvrSkill(distance, out skillProp);
	}

	/// <summary>
	/// The first usable skill whose "bvr_skill_distance" [min, max] holds the row distance.
	/// </summary>
	public string SelectBvrSkill(float distance, out JsonTree skillProp)
	{
		return FirstUsable(prop =>
		{
			List<int> range = prop.GetIntList("bvr_skill_distance");
			return range.Count >= 2 && distance >= range[0] && distance <= range[1];
		}, out skillProp);
	}

	/// <summary>
	/// The first usable skill (without a bvr distance) whose "skill_range" reaches the target's
	/// row.
	/// </summary>
	public string SelectSkill(GameObject target, out JsonTree skillProp)
	{
		int distance = GridManager.instance.GetGridZDistance(gameObject.GetPosition(), target.GetPosition());
		return FirstUsable(prop => prop.GetIntList("bvr_skill_distance").Count < 2 && prop.GetInt("skill_range") >= distance, out skillProp);
	}

	string FirstUsable(System.Predicate<JsonTree> fits, out JsonTree skillProp)
	{
		SkillObject skill = skills.Find(s => fits(s.prop) && IsUsable(s));
		skillProp = skill != null ? skill.prop : null;
		return skill != null ? skill.prop.GetString("skill_id") : null;
	}

	/// <summary>
	/// Plays the skill's clip and sends the unit to execute it (after its prepare time, if it has
	/// one). Returns null when the skill cannot be used now.
	/// </summary>
	public SkillObject UseSkill(GameObject target, string skillID)
	{
		SkillObject skill = GetSkillObject(skillID);
		if (skill == null || target == null || !IsUsable(skill)) return null;
		bool prepare = skill.prop.GetFloat("prepare_time") > 0;
		if (!prepare) gameObject.GetAnimationController().Play(skill.prop.GetString("execute_action_id"));
		skill.Use();
		Debug.Log(gameObject.name + " uses " + skillID);
		JsonTree cfg = JsonTree.Create("skillProp", skill.prop, "refPos", target.GetPosition());
		return gameObject.GetBehaviorController().GotoState(prepare ? "SkillPrepare" : "SkillExecute", cfg) ? skill : null;
	}

	// ---- damage and heal ----

	/// <summary>
	/// A hit on target. Unless its value is given (directDmgValue), it may miss (the target's
	/// "miss"), is the attacker's attack times rate less the target's defense share, may be
	/// critical, and gets addDmgValue. The target's "damage_modify" listeners may change it before
	/// it is taken off the hp; the attacker's blood absorb heals it by a share.
	/// </summary>
	public static DamageCalContext DoDamage(GameObject target, DamageContext ctx, float rate)
	{
		DamageCalContext res = DamageCalContext.Allocate();
		res.damageType = ctx.damageType;
		if (target.IsNullOrDead()) return res;
		CombatController combat = target.GetCombatController();
		if (target.GetBehaviorController().isWudi)
		{
			target.GetAvatarController().FlowTextByID("flow_wudi");
			return res;
		}
		int level = Mathf.Max(1, ctx.attackerLevel);
		bool critical = false;
		if (ctx.directDmgValue >= 0)
		{
			res.value = ctx.directDmgValue;
		}
		else
		{
			JsonTree cp = combat.GetCombatProps();
			bool noMiss = ctx.attacker != null && ctx.attacker.GetBehaviorController().noMiss;
			if (!noMiss && GlobalManager.combatRandom.value < DamageObject.GetMissRate(cp.GetFloat("miss"), level))
			{
				Debug.Log(NameOf(ctx.attacker) + " misses " + target.name);
				target.GetAvatarController().FlowTextByID("flow_miss");
				target.GetEventController().FireEvent("dmg_miss", JsonTree.Create("attacker", ctx.attacker));
				return res;
			}
			bool magical = ctx.damageType == DAMAGE_TYPE.MAGICAL_ATTACK || ctx.damageType == DAMAGE_TYPE.MAGICAL_AND_HEAL;
			float defense = cp.GetFloat(magical ? "magical_defense" : "physical_defense");
			res.value = Stat(ctx.attackerNcp, ctx.attackerEcp, ctx.attackerEcpPercent, ctx.skillProp, "attack") * rate
				* (1 - DamageObject.GetDefenseRate(defense, level));
			critical = GlobalManager.combatRandom.value < DamageObject.GetCriticalRate(Stat(ctx.attackerNcp, ctx.attackerEcp, ctx.attackerEcpPercent, ctx.skillProp, "critical_attack"), level);
			if (critical) res.value *= ConfigManager.formula.GetFloat("critical_damage", 1.5f);
			res.value = Mathf.Max(1, Mathf.Round(res.value + ctx.addDmgValue));
		}
		target.GetEventController().FireEvent("damage_modify", JsonTree.Create("damage_result", res, "attacker", ctx.attacker));
		int damage = Mathf.RoundToInt(res.value);
		if (damage <= 0 || target.IsDead()) return res;

		int hp = Mathf.Max(0, combat.GetHP() - damage);
		target.GetPropController().SetInt("hp", hp);
		target.GetAvatarController().FlowText("-" + damage, critical ? "flow_critical" : "flow_damage", "red");
		target.GetBehaviorController().OnDamage(null);
		Debug.Log(NameOf(ctx.attacker) + (critical ? " hits hard " : " hits ") + target.name + " for " + damage + ", hp " + hp);
		if (hp == 0) target.GetBehaviorController().OnDeath(ctx.attacker);

		if (ctx.attacker != null && !ctx.attacker.IsDead())
		{
			float absorb = DamageObject.GetBloodAbsorbRate(Stat(ctx.attackerNcp, ctx.attackerEcp, ctx.attackerEcpPercent, ctx.skillProp, "blood_absorb"), level);
			ctx.attacker.GetCombatController().HealHP(Mathf.RoundToInt(damage * absorb));
		}
		return res;
	}

	/// <summary>
	/// A heal of the healer's attack times rate, raised by its heal output; none for a dead unit or
	/// one that cannot be healed.
	/// </summary>
	public static HealCalContext DoHeal(GameObject target, HealContext ctx, float rate)
	{
		HealCalContext res = new HealCalContext();
		if (target.IsNullOrDead() || target.GetPropController().GetBool("can_not_be_heal")) return res;
		int level = Mathf.Max(1, ctx.attackerLevel);
		float heal = Stat(ctx.attackerNcp, ctx.attackerEcp, ctx.attackerEcpPercent, ctx.skillProp, "attack") * rate
			* (1 + DamageObject.GetHealUpgradeRate(Stat(ctx.attackerNcp, ctx.attackerEcp, ctx.attackerEcpPercent, ctx.skillProp, "heal_output"), level));
		CombatController combat = target.GetCombatController();
		int before = combat.GetHP();
		combat.HealHP(Mathf.RoundToInt(heal));
		res.cureValue = combat.GetHP() - before;
		if (res.cureValue > 0) Debug.Log(NameOf(ctx.attacker) + " heals " + target.name + " for " + res.cureValue + ", hp " + combat.GetHP());
		return res;
	}

	static string NameOf(GameObject go)
	{
		return go != null ? go.name : "someone";
	}
}
