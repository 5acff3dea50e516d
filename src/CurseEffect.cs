/*
 * Deals damage over time. The configured number of hits is spread evenly across keep_time, and
 * each hit goes through CombatController.DoDamage with the attacker's context. The effect stops
 * when the hits run out or the target dies.
 */
using UnityEngine;

public class CurseEffect : XObjectEffect
{
	protected int m_count;
	protected float m_intervalTime;
	protected float m_depth;
	protected float m_nextTime;
	protected string m_fxID;

	public CurseEffect(JsonTree prop)
		: base(prop)
	{
		m_count = prop.GetInt("count");
		// With keep_time 6 and count 3 the interval is 2. Since m_nextTime starts at 0, hits land
		// at the first Update and then 2 and 4 later; the third hit brings m_count to 0 and stops
		// the effect in that same Update.
		m_intervalTime = keep_time/m_count;
		m_depth = prop.GetFloat("depth", 1f);
		m_nextTime = 0;
	}
	
	
	public override bool Start()
	{
		base.Start();

		return true;
	}
	
	public override void Update()
	{
		if (state != STATE.STARTED )
			return; 

		float time = GetTime();
		if (time >= m_nextTime)
		{
			if (m_obj == null || m_obj.IsDead())
			{
				Stop();
				return;
			}

			m_nextTime = time + m_intervalTime;
			m_count--;
			
			DamageContext damageContext;
			damageContext.attackerUID = m_attackerUID;
			damageContext.attackerID = m_attackerID;
			damageContext.attacker = m_attacker;
			damageContext.attackerLevel = m_attackerLevel;
			damageContext.attackerNcp = m_attackerNakedNcp;
			damageContext.camp = m_camp;
			damageContext.damageType = m_prop.GetEnum<DAMAGE_TYPE>("damage_type");
			damageContext.attackerEcp = m_attackerEcp;
			damageContext.attackerEcpPercent = m_attackerEcpPercent;
			damageContext.skillProp = m_skillProp;
			damageContext.directDmgValue = -1;
			damageContext.addDmgValue = 0;
			CombatController.DoDamage(m_obj, damageContext, m_depth);
		}
		if (m_count <= 0)
		{
			Stop();
		}
	}

	public override void Stop()
	{
		base.Stop();
	}
}
