/*
 * Works as a one-shot launcher: on its first Update it adds every effect listed in
 * attach_effect_id to the target, passing on the attacker's context, then stops itself.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

public class CompositeEffect : XObjectEffect
{
	public CompositeEffect(JsonTree prop)
		: base(prop)
	{
	}

	public override bool Start()
	{
		return true; 
	}

	public override void Update()
	{
		base.Update();
		List<string> attachEffectIds = m_prop.GetStringList("attach_effect_id");
		foreach (string attachEffectId in attachEffectIds)
		{
			string effectUid = EffectBuilder.AddXObjectEffect(m_attacker, m_obj, attachEffectId, m_skillProp, m_camp, m_attackerID, m_attackerUID, m_attackerNakedNcp, m_attackerEcp, m_attackerEcpPercent, m_attackerLevel, true);
		}
		Stop();
	}
}
