/*
 * Reflects damage taken by the master. Start hooks damage_modify on the master, and Stop unhooks
 * it. When the incoming damage type is in thorn_damage_type, the master deals damage back to the
 * attacker using the stored stats, the skill_attr type and depth.
 */
using UnityEngine;
using System.Collections.Generic;

/*!--
	\~chinese
	荆棘效果
	@see XEffect
	\~english
	ThornEffect.
	
	--!*/
public class ThornEffect : XObjectEffect
{
	public ThornEffect(JsonTree prop) : base(prop)
	{
		m_depth = prop.GetFloat("depth");

		m_damageType = prop.GetEnum<DAMAGE_TYPE>("skill_attr");
	}

	public override bool Start()
	{
		base.Start ();

		this.gameObject.GetEventController().SetEventListener("damage_modify", null, this.CheckDoDamange);

		return true;
	}

	public override void Stop()
	{
		base.Stop ();

		this.gameObject.GetEventController().RemoveEventListener("damage_modify", null, this.CheckDoDamange);
	}

	protected virtual void CheckDoDamange(XEvent e)
	{
		DamageCalContext result = e.ps.GetObject ("damage_result") as DamageCalContext;
		// Each int is cast to DAMAGE_TYPE and matched against the incoming type; an empty list
		// never reflects anything.
		List<int> thornDamageTypes = m_prop.GetIntList ("thorn_damage_type");
		bool isOK = false;

		foreach(var thornDamageType in thornDamageTypes)
		{
			DAMAGE_TYPE type = (DAMAGE_TYPE)thornDamageType;

			if(type == result.damageType)
			{
				isOK = true;
				break;
			}
		}

		if(isOK) DoDamage (e);
	}

	protected virtual void DoDamage(XEvent e)
	{
		GameObject _attacker = e.ps.GetObject ("attacker") as GameObject;

		// Nothing is reflected when the event has no attacker or that attacker is dead.
		if(_attacker != null && !_attacker.IsDead())
		{
            DamageContext ctx = new DamageContext();
            ctx.attackerUID = m_attackerUID;
            ctx.attackerID = m_attackerID;
            // The master is the damage source, while the uid, id, level and stats come from this
            // effect's sender fields.
            ctx.attacker = this.gameObject;
            ctx.attackerLevel = m_attackerLevel;
            ctx.attackerNcp = m_attackerNakedNcp;
            ctx.camp = m_camp;
            ctx.damageType = m_damageType;
            ctx.attackerEcp = m_attackerEcp;
            ctx.attackerEcpPercent = m_attackerEcpPercent;
            ctx.skillProp = m_skillProp;
            ctx.directDmgValue = -1;
            ctx.addDmgValue = 0;
			CombatController.DoDamage(_attacker, ctx, m_depth);
		}
	}

	float m_depth;

	DAMAGE_TYPE m_damageType;
}
