using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Carries out a skill use. A "landmine" or "summon" skill ("execute_type") gets an attack
/// object of its own in the battle that works over time; any other skill damages the enemies
/// and heals the allies among its targets (by its "damage_type" and "depth") and attaches its
/// "attach_effect_id" effects to them at once.
/// </summary>
public class AttackMgr
{
	static AttackMgr s_instance = new AttackMgr();

	public static AttackMgr instance
	{
		get { return s_instance; }
	}

	public void DoAttack(AttackContext ctx)
	{
		string type = ctx.skillProp.GetString("execute_type");
		if (type == "landmine" || type == "summon")
		{
			GameObject go = new GameObject(ctx.skillProp.GetString("skill_id") + "_" + type);
			go.transform.parent = GlobalManager.instance.currentBattleState.transform;
			go.transform.position = ctx.spots != null && ctx.spots.Count > 0 ? ctx.spots[0] : ctx.attacker.GetPosition();
			AttackController attack = type == "landmine" ? (AttackController)go.AddComponent<LandMineAttackController>() : go.AddComponent<SummonAttackController>();
			attack.attackCxt = ctx;
			attack.StartAttack();
			return;
		}

		float depth = ctx.skillProp.GetFloat("depth", 1);
		bool damages = ctx.damageType != DAMAGE_TYPE.HEAL && ctx.damageType != DAMAGE_TYPE.INVALID;
		bool heals = ctx.damageType == DAMAGE_TYPE.HEAL || ctx.damageType == DAMAGE_TYPE.PHYSICAL_AND_HEAL || ctx.damageType == DAMAGE_TYPE.MAGICAL_AND_HEAL;
		List<string> effectIDs = ctx.skillProp.GetStringList("attach_effect_id");
		foreach (GameObject target in ctx.targets)
		{
			if (target.IsNullOrDead()) continue;
			bool enemy = target.GetCombatController().camp != ctx.camp;
			if (enemy && damages) CombatController.DoDamage(target, DamageObject.GetDamageContext(ctx), depth);
			if (!enemy && heals) CombatController.DoHeal(target, HealObject.GetHealContext(ctx), depth);
			if (target.IsNullOrDead()) continue;
			foreach (string effectID in effectIDs)
			{
				EffectBuilder.AddXObjectEffect(ctx.attacker, target, ctx, effectID);
			}
		}
		ctx.attacker.GetEventController().FireEvent("attack_end", JsonTree.Create("skill_id", ctx.skillProp.GetString("skill_id")));
	}
}
