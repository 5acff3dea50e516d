/*
 * Damages or heals objects that come inside a sphere around the target, or around one of its
 * bones, as it moves. Update scans again only after the position has moved far enough from the
 * last scan point. m_memory makes sure each object is handled at most once during the effect.
 * Whether an object is damaged, healed or skipped depends on damage_type and on whether its combat
 * camp matches the effect's camp.
 */
using System;
using System.Collections.Generic;
using System.Text;

using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

public class ColliderDamageEffect : XObjectEffect
{
	protected string m_fxID;
	protected int m_count;
	protected float m_intervalTime;
	protected float m_depth;

	protected float m_radius;
	Vector3 m_lastCheckPos;

	protected DAMAGE_TYPE m_damageType;

	float m_nextTime;

	Dictionary<GameObject, bool> m_memory = new Dictionary<GameObject, bool>();
	GameObject m_bone;

	public ColliderDamageEffect(JsonTree prop)
		: base(prop)
	{
		m_depth = m_prop.GetFloat("depth", 1f);
		m_count = m_prop.GetInt("count");
		m_fxID = m_prop.GetString("fx_id");
		m_damageType = m_prop.GetEnum<DAMAGE_TYPE>("damage_type");
		m_radius = m_prop.GetFloat("radius");

		// The bone is found once here; pos then follows that bone if it was found, and the target
		// object otherwise.
		string bone_name = m_prop.GetString("bone");
		if (m_obj != null && !string.IsNullOrEmpty(bone_name))
		{
			m_bone = m_obj.GetAnimationController().CheckFindAttach(bone_name);
		}

		m_memory.Clear();

		m_lastCheckPos = Vector3.zero;
	}

	protected Vector3 pos
	{
		get
		{
			if (m_bone != null)
			{
				return m_bone.GetPosition();
			}
			return m_obj.GetPosition();
		}
	}

	public override void Update()
	{
		// The squared distance moved is compared with m_radius itself. With a radius of 4, a move
		// of 2.5 (6.25) triggers a scan and a move of 1.5 (2.25) does not. m_lastCheckPos starts
		// at the origin, so the first Update scans unless the object is that close to the origin.
		float sqrMoved = (Vector3.SqrMagnitude(pos - m_lastCheckPos));

		if (sqrMoved > m_radius)
		{
			m_lastCheckPos = pos;

			foreach (var col in Physics.OverlapSphere(pos, m_radius, GlobalManager.GetLayerMask("XObject")))
			{
				var o = col.gameObject;

				if (o.IsNullOrDead())
				{
					continue;
				}

				if (!m_memory.ContainsKey(o))
				{
					if (m_damageType == DAMAGE_TYPE.MAGICAL_ATTACK ||
						m_damageType == DAMAGE_TYPE.PHYSICAL_ATTACK)
					{
						//只会伤害阵营对立的敌人
						if (o.GetCombatController().camp != m_camp)
						{
							DoDamage(o);
						}
					}
					else if (m_damageType == DAMAGE_TYPE.HEAL)
					{
						if (o.GetCombatController().camp == m_camp)
						{
							DoHeal(o);
						}
					}
					else if (m_damageType == DAMAGE_TYPE.PHYSICAL_AND_HEAL ||
						m_damageType == DAMAGE_TYPE.MAGICAL_AND_HEAL)
					{
						if (o.GetCombatController().camp != m_camp)
						{
							DoDamage(o);
						}
						else
						{
							DoHeal(o);
						}
					}
					// Every live object found is remembered, even when its camp or the damage type
					// led to no action, so an ally passed over by an attack effect is never hit
					// later by this effect.
					m_memory[o] = true;
				}
			}
		}
	}

	void DoHeal(GameObject go)
	{
		HealContext healContext;
		healContext.attackerUID = m_attackerUID;
		healContext.attackerID = m_attackerID;
		healContext.attacker = m_attacker;
		healContext.attackerLevel = m_attackerLevel;
		healContext.attackerNcp = m_attackerNakedNcp;
		healContext.camp = m_camp;
		healContext.attackerEcp = m_attackerEcp;
		healContext.attackerEcpPercent = m_attackerEcpPercent;
		healContext.skillProp = m_skillProp;
		CombatController.DoHeal(go, healContext, m_depth);
	}
	
	void DoDamage(GameObject go)
	{
		DamageContext damageContext;
		damageContext.attackerUID = m_attackerUID;
		damageContext.attackerID = m_attackerID;
		damageContext.attacker = m_attacker;
		damageContext.attackerLevel = m_attackerLevel;
		damageContext.attackerNcp = m_attackerNakedNcp;
		damageContext.camp = m_camp;
		damageContext.damageType = m_damageType;
		damageContext.attackerEcp = m_attackerEcp;
		damageContext.attackerEcpPercent = m_attackerEcpPercent;
		damageContext.skillProp = m_skillProp;
		damageContext.directDmgValue = -1;
		damageContext.addDmgValue = 0;
		
		CombatController.DoDamage(go, damageContext, m_depth);
		// After each hit a corpse is created at the effect's own position, not at the victim's.
		GlobalManager.instance.currentBattleState.CreateCorpse(pos);
	}
}
