/*
 * A landmine sits at the position it has when the attack starts. At that spot it deals timed
 * pulses of damage or healing to objects inside a line-mode area. StartAttack reads every landmine
 * setting from the skill JSON and schedules the pulses, so it must run before SmartUpdate uses
 * those fields. Each SmartUpdate queries the area again at the current position, adds the
 * configured effects to newcomers and removes them from targets that left, with m_lastTargets as
 * the shared record. AttackEnd clears the remaining effects and destroys the object.
 */
using UnityEngine;
using System.Collections.Generic;

////////// class LandMineAttackController /////////
public class LandMineAttackController : AttackController
{
	private List<string> m_landmineEffectIDs;
	private List<int> m_landmineRange;
	private float m_landmineKeepTime;
	private int m_landmineAttackCount;
	private float m_landmineDepth;
	private TARGET_CAMP m_landmineCamp;

	/// <summary>
	/// Maps each target now inside the area to the effect names added to it, so exactly those names
	/// can be removed when it leaves or the attack ends.
	/// </summary>
	private Dictionary<GameObject, List<string>> m_lastTargets = new Dictionary<GameObject, List<string>>();
	protected int m_damageVal = 0;
	protected int m_healVal = 0;

	public LandMineAttackController()
		: base()
	{
		m_waitInterval = 0.5f;
	}

	public override void StartAttack()
	{
		// Resets per-attack state, so a reused controller starts with no tracked targets and zero
		// totals.
		m_lastTargets.Clear();
		m_damageVal = 0;
		m_healVal = 0;

		JsonTree skillProp = attackCxt.skillProp;
		string exType = skillProp.GetString("execute_type");
		JsonTree attackerNakedNcp = attackCxt.attackerNakedNcp;
		var targets = attackCxt.targets;
		var attacker = attackCxt.attacker;
		m_landmineRange = skillProp.GetIntList("landmine_range");
		m_landmineKeepTime = skillProp.GetFloat("landmine_keep_time");
		m_landmineAttackCount = skillProp.GetInt("landmine_attack_count");
		m_landmineDepth = skillProp.GetFloat("landmine_depth");
		m_landmineEffectIDs = skillProp.GetStringList("landmine_effect_ids");
		m_landmineCamp = skillProp.GetEnum<TARGET_CAMP>("landmine_camp");

		// Taken once, so every pulse hits around the start position, while SmartUpdate reads the
		// position again on each call.
		Vector3 position = gameObject.GetPosition();

		// Pulses are spread evenly and the last one fires before the keep time runs out: keep time
		// 3 and count 4 give delay 0.75, with pulses at 0, 0.75, 1.5 and 2.25. A count of zero
		// schedules nothing.
		float delay = m_landmineKeepTime / m_landmineAttackCount;
		for (int i = 0; i < m_landmineAttackCount; ++i)
		{
			DelayCall(delay * i, (XEvent e) => {
				// landmine_range needs at least two entries; its first and second values are the
				// two range arguments of the query.
				var targetMonsters = GlobalManager.instance.FindXObjectsByLineMode(attackCxt.camp, m_landmineCamp, position, m_landmineRange[0], m_landmineRange[1]);

				foreach (var target in targetMonsters)
				{
					DoDamage(target, m_landmineDepth);
				}
			});
		}

		StartSmartUpdate();
	}

	protected override void SmartUpdate()
	{
		if (m_state == STATE.END)
			return;

		base.SmartUpdate();

		var skillProp = attackCxt.skillProp;

		// With no effect IDs configured, no effects are tracked and m_lastTargets stays empty.
		if (m_landmineEffectIDs.Count > 0)
		{
			var position = gameObject.GetPosition();
			var targetMonsters = GlobalManager.instance.FindXObjectsByLineMode(attackCxt.camp, m_landmineCamp, position, m_landmineRange[0], m_landmineRange[1]);
			// Targets still inside move their names into temp and are removed from the old map, so
			// after the loop m_lastTargets holds only the targets that left.
			Dictionary<GameObject, List<string>> temp = new Dictionary<GameObject, List<string>>();
			foreach (var target in targetMonsters)
			{
				if (!m_lastTargets.ContainsKey(target))
				{
					temp.Add(target, new List<string>());
					foreach (var effectID in m_landmineEffectIDs)
					{
						string name = EffectBuilder.AddXObjectEffect(attackCxt.attacker, target, attackCxt, effectID);
						// Empty names are not tracked, so nothing is later removed for them.
						if (!string.IsNullOrEmpty(name))
						{
							temp[target].Add(name);
						}
					}
				}
				else
				{
					temp.Add(target, m_lastTargets[target]);
					m_lastTargets.Remove(target);
				}
			}

			foreach (var pair in m_lastTargets)
			{
				var names = pair.Value;
				GameObject target = pair.Key;
				foreach (var name in names)
				{
					// Dead or destroyed targets are skipped, and their entries are dropped when
					// the map is replaced.
					if (target != null && !target.IsDead())
						target.GetEffectController().RemoveEffect(name);

				}
			}

			m_lastTargets = temp;
		}
	}

	/// <summary>
	/// Chooses damage or heal from damage_type and from the target's camp compared with the
	/// attack's camp: damage types skip allies, HEAL skips enemies, and the mixed types damage
	/// enemies and heal allies. Any other type does nothing. Damage is added to m_damageVal only
	/// when nonzero and heal to m_healVal, with depth passed to both calls.
	/// </summary>
	protected virtual void DoDamage(GameObject go, float depth)
	{
		JsonTree skillProp = attackCxt.skillProp;
		GameObject attacker = attackCxt.attacker;
		JsonTree attackerNakedNcp = attackCxt.attackerNakedNcp;
		int attackerLevel = attackCxt.attackerLevel;

		var type = skillProp.GetEnum<DAMAGE_TYPE>("damage_type");
		if (type == DAMAGE_TYPE.MAGICAL_ATTACK || type == DAMAGE_TYPE.PHYSICAL_ATTACK)
		{
			//如果是友军，无伤害
			if (go.GetCombatController().camp == attackCxt.camp)
				return;

			var result = CombatController.DoDamage(go, DamageObject.GetDamageContext(attackCxt), depth);

			// The cast truncates, so a result of 12.7 adds 12.
			if (result.value != 0.0f)
				m_damageVal += (int)result.value;
		}
		else if (type == DAMAGE_TYPE.HEAL)
		{
			// 如果是敌人，无治疗
			if (go.GetCombatController().camp != attackCxt.camp)
				return;
			var result = CombatController.DoHeal(go, HealObject.GetHealContext(attackCxt), depth);
			m_healVal += result.cureValue;
		}
		else if (type == DAMAGE_TYPE.PHYSICAL_AND_HEAL ||
				 type == DAMAGE_TYPE.MAGICAL_AND_HEAL)
		{
			if (go.GetCombatController().camp != attackCxt.camp)
			{
				var result = CombatController.DoDamage(go, DamageObject.GetDamageContext(attackCxt), depth);

				if (result.value != 0.0f)
					m_damageVal += (int)result.value;
			}
			else
			{
				var result = CombatController.DoHeal(go, HealObject.GetHealContext(attackCxt), depth);
				m_healVal += result.cureValue;
			}
		}

	}

	protected override void AttackEnd()
	{
		// The state is set first so that any later SmartUpdate returns at once instead of querying
		// the area again.
		m_state = AttackController.STATE.END;
		RemoveAllEffect();
		OnDisable();
		Destroy(gameObject);
	}

	protected void RemoveAllEffect()
	{
		foreach (var pair in m_lastTargets)
		{
			var names = pair.Value;
			GameObject target = pair.Key;
			foreach (var name in names)
			{
				if (target != null && !target.IsDead())
					target.GetEffectController().RemoveEffect(name);

			}
		}
	}

	/// <summary>
	/// Draws an editor marker: a 0.5 sphere plus unit rays for forward in blue, up in green and
	/// right in red.
	/// </summary>
	void OnDrawGizmos()
	{
		Gizmos.color = "yellow".NameToColor();

		Gizmos.DrawSphere(transform.position, 0.5f);

		Gizmos.color = Color.blue;

		Gizmos.DrawRay(transform.position, transform.forward * 1.0f);

		Gizmos.color = Color.green;

		Gizmos.DrawRay(transform.position, transform.up * 1.0f);

		Gizmos.color = Color.red;
		Gizmos.DrawRay(transform.position, transform.right * 1.0f);

	}

}
