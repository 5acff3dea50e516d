/*
 * On its first Update, checks whether the master currently carries any effect with
 * condition_effect_id. If it does, it attaches each attach_effect_id effect from the sender to the
 * master. It then always stops, and stops without attaching when the master is null or dead.
 */
using UnityEngine;
using System.Collections.Generic;

/*!--
	\~chinese
	象眨效果
	@see XEffect
	\~english
	XiangZhanEffect.
	
	--!*/
public class XiangZhanEffect : XObjectEffect
{
	public XiangZhanEffect(JsonTree prop) : base(prop)
	{
	}

	public override void Update()
	{
		if(this.gameObject.IsNullOrDead())
		{
			Stop();
			return;
		}

		string conditionEffectID = m_prop.GetString("condition_effect_id");
		if(this.gameObject.GetEffectController().GetEffectCount(conditionEffectID) > 0)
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
