/*
 * A damage-decrease effect that, when it ends by running out its time, adds each attach_effect_id
 * effect to the master. Those effects receive the sender, attack_cxt and attacker stats.
 */
using UnityEngine;
using System.Collections.Generic;

/*!--
	\~chinese
	增恨之盾
	@see XEffect
	\~english
	ZengHenZhiDunEffect.
	
	--!*/
public class ZengHenZhiDunEffect : DamageDecreaseEffect
{
	public ZengHenZhiDunEffect(JsonTree cfg) : base(cfg)
	{
	}

	public override void Stop()
	{
		base.Stop();

		// This separates timing out from an early stop; e.g. with m_overTime 15, a Stop at 12 adds
		// nothing. XEffect.Update stops only once time exceeds m_overTime, so a timeout passes
		// this check.
		if(GetTime() >= m_overTime)
		{
			List<string> idLst = m_prop.GetStringList("attach_effect_id");
            JsonTree attackerNakedNcp=m_prop.GetSubJsonTree("attacker_naked_ncp");
            string camp = m_prop.GetString("camp");
            int attackerLevel = m_prop.GetInt("attacker_level");
            JsonTree skillProp = m_prop.GetSubJsonTree("skill_prop");
			foreach(string id in idLst)
			{
                JsonTree effectProp = new JsonTree();

				effectProp.SetObject("master", this.gameObject);
				effectProp.SetObject("sender", m_attacker);
				effectProp.SetObject("attack_cxt", m_prop.GetObject("attack_cxt"));
                effectProp.SetSubJsonTree("attacker_naked_ncp", attackerNakedNcp);
                effectProp.SetSubJsonTree("effect_ecp", m_attackerEcp);
                effectProp.SetSubJsonTree("effect_ecp_p", m_attackerEcpPercent);
                effectProp.SetString("camp", camp);
                effectProp.SetInt("attacker_level", attackerLevel);
                effectProp.SetString("effect_id", id);
                effectProp.SetSubJsonTree("skill_prop", skillProp);
				// The effect is built from the copied prop and added to the master's effect
				// controller directly.
				XEffect effect = EffectBuilder.CreateEffect(effectProp);
				this.gameObject.GetEffectController().AddEffect(effect);
			}
		}
	}
}
