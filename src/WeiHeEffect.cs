/*
 * On its first Update, attaches every attach_effect_id effect from the sender to the master if the
 * master's HP is below the sender's HP. It then stops in every case. If either object is null or
 * dead it stops without attaching.
 */
using UnityEngine;
using System.Collections.Generic;

/*!--
	\~chinese
	唯吾独尊
	@see XEffect
	\~english
	WeiHeEffect.
	
	--!*/
public class WeiHeEffect : XObjectEffect
{
	public WeiHeEffect(JsonTree prop) : base(prop)
	{
	}

	public override void Update()
	{
		if(this.gameObject.IsNullOrDead() || m_attacker.IsNullOrDead())
		{
			Stop();
			return;
		}

		if(this.gameObject.GetCombatController().GetHP() < m_attacker.GetCombatController().GetHP())
		{
            List<string> idLst = m_prop.GetStringList("attach_effect_id");
			if(idLst != null)
			{
				foreach(string id in idLst)
				{
                    EffectBuilder.AddXObjectEffect(m_attacker, this.gameObject, id, m_skillProp, m_camp, m_attackerID, m_attackerUID,
                         m_attackerNakedNcp, m_attackerEcp, m_attackerEcpPercent, m_attackerLevel);
				}
			}
				
		}

		Stop ();
	}
}
