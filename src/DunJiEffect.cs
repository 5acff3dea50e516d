/*
 * Works as a percentage shield that, once its absorb pool is used up, strikes back. While IDLE it
 * runs the percentage-decrease logic, whose exhausted pool calls DecreaseValueEnd. That call swaps
 * effects and moves a small state machine through PRE_ATTACK, ATTACK and END. After a one-second
 * wait it damages enemies near the target's behavior target, using the attacker's combined
 * defenses, attaches extra effects to them, and stops.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class DunJiEffect : DamagePercentDecreaseEffect
{
	/// <summary>
	/// This nested enum hides the base STATE name inside this class; m_state is kept apart from the
	/// base state field.
	/// </summary>
	private enum STATE
	{
		IDLE,
		PRE_ATTACK,//待攻击
		ATTACK,
		END,
	}

	private STATE m_state;
	private float m_time;

	public DunJiEffect(JsonTree cfg) : base(cfg){}

	public override bool Start()
	{
		base.Start();
		m_state = STATE.IDLE;
		// Start reassigns the fields the base constructor filled, taking the percent from percent
		// and the pool from the numeric settings.
		m_decreasePercent = m_prop.GetFloat("percent");
		m_decreaseValueLimit = ObjectNumericEffect.GetAddValue(m_prop, effect_level);
		m_isDecreaseHasLimit = !m_prop.GetBool("is_decrease_has_not_limit");
		return true;
	}

	public override void Update()
	{
		if (m_state == STATE.IDLE)
		{
			// Only this state runs base.Update, so DecreaseValueEnd can fire only while IDLE and
			// only when the pool is limited.
			base.Update();
		}
		else if (m_state == STATE.PRE_ATTACK)
		{
			List<string> fxIds = m_prop.GetStringList("fx_id_2");
			// fx_id_2 needs at least two entries: the first is added on exhaustion and the second
			// here.
			target.GetAvatarController().AddFX(target, fxIds[1]);
			// The strike lands one second after the second effect appears.
			m_time = GetTime() + 1.0f;
			m_state = STATE.ATTACK;
		}
		else if(m_state == STATE.ATTACK)
		{
			if (GetTime() >= m_time)
			{
				DoDamage();
				m_state = STATE.END;
			}
		}
		else if (m_state == STATE.END)
		{
			Stop();
		}
	}

	public override void DecreaseValueEnd()
	{
		List<string> fxIds = m_prop.GetStringList("fx_id_2");
		// The override does not call Stop, so the listener stays registered, but an empty limited
		// pool already makes the handler return early.
		if (!target.IsNullOrDead())
		{
			// 移除吸收伤害特效
			RemoveFx();
			// 添加反弹效果特效
			target.GetAvatarController().AddFX(target, fxIds[0]);
		}
		m_state = STATE.PRE_ATTACK;
	}

	public override void Stop()
	{
		base.Stop();
	}

	private void DoDamage()
	{
		if (target.IsNullOrDead()) return;
		// Enemies are searched around the target's behavior target; with none set, the strike is
		// skipped but END still follows.
		GameObject pursuitTarget = target.GetBehaviorController().refTarget;

		if (pursuitTarget == null) return;

		List<int> range = m_prop.GetIntList("radius");

		// 查找范围内的敌人列表
		FindParam param = FindParam.Allocate();
		// near and far come from the first two radius entries, and num limits how many objects the
		// search returns.
		param.Reset();
		param.refPos = pursuitTarget.GetPosition();
		param.attackerPos = target.GetPosition();
		param.num = m_prop.GetInt("num");

		param.self = m_attacker;
		param.includeSelf = false;
		param.attackerCamp = m_camp;
		param.targetCamp = TARGET_CAMP.ENEMY;
		param.near = range[0];
		param.far = range[1];
		param.filter = TARGET_FILTER_TYPE.CLOSET;
		param.distanceType = FindParam.DISTANCES_TYPE.DIRECTION;

		List<GameObject> results = GlobalManager.instance.FindXObjects(param);

		if (results.Count == 0)
		{
			return;
		}

		// 给所有范围内的敌人添加效果附加buff
		List<string> attachEffectIds = m_prop.GetStringList("attach_effect_id");
		
		foreach (var go in results)
		{
			DamageContext context;
		    context.attackerUID = m_attackerUID;
                            context.attackerID = m_attackerID;
                            context.attacker = m_attacker;
			        context.attackerLevel = m_attackerLevel;
			        context.attackerNcp = m_attackerNakedNcp;
			       	context.camp = m_camp;
                            context.damageType = m_prop.GetEnum<DAMAGE_TYPE>("damage_type");
                            context.attackerEcp = m_attackerEcp;
                            context.attackerEcpPercent = m_attackerEcpPercent;
                            context.skillProp = m_skillProp;
                            context.directDmgValue = -1;

			//计算伤害---伤害取防御折算一定的百分比
			JsonTree combatProps = m_attacker.GetCombatController().GetCombatProps();
			float physical_defense = combatProps.GetFloat("physical_defense");
			float magical_defense = combatProps.GetFloat("magical_defense");

			float rate = m_prop.GetFloat("damage_percent");
			int limit = m_prop.GetInt("damage_limit");
			float depth = m_prop.GetFloat("depth");
			// Example: defenses of 300 and 200 at a damage_percent of 0.4 give 200, and a
			// damage_limit of 150 cuts this to 150.
			int hurtDepth = Convert.ToInt32((physical_defense + magical_defense) * rate);

			// A damage_limit of 0 or less leaves the value uncapped.
			if (limit > 0)
			{
				hurtDepth = Mathf.Min(hurtDepth, limit);
				context.addDmgValue = hurtDepth;
				CombatController.DoDamage(go, context, depth);
			}
			else
			{
				context.addDmgValue = hurtDepth;
				CombatController.DoDamage(go, context, depth);
			}	
				

			// 添加buff
			if (attachEffectIds != null)
			{
				foreach (var effectId in attachEffectIds)
				{
					// Every listed effect is added to each struck enemy with the same attacker
					// snapshot used for the damage.
					EffectBuilder.AddXObjectEffect(m_attacker, go, effectId, m_skillProp,
												   m_camp, m_attackerID, m_attackerUID, m_attackerNakedNcp, m_attackerEcp, m_attackerEcpPercent, m_attackerLevel,true);
				}
			}
		}
	}
}
