/*
 * Extends the damage-generating effect. On its first update it finds enemies along a line from
 * pos, bounded by the two range values, and attaches each configured effect ID to every living
 * target found. On every update it then runs the base behaviour.
 */
using System.Collections.Generic;
using UnityEngine;

public class MingHuoHuanRaoEffect : DamageGenerateEffect {
    private bool attached = false;

    public MingHuoHuanRaoEffect(JsonTree prop) : base(prop) {
    }

    public override bool Start() {
        // Reset here so that a restarted effect attaches again.
        attached = false;
        return base.Start();
    }

    public override void Update() {
        // The flag makes the attach pass run once per start; later updates only run the base
        // update.
        if (!attached) {
            attached = true;

            List<GameObject> xObjects = GlobalManager.instance.FindXObjectsByLineMode(m_gameObject.GetCombatController().camp, TARGET_CAMP.ENEMY, pos,
                m_range[0], m_range[1], null, 0, null);

            List<string> attachEffectIds = m_prop.GetStringList("attach_effect_id");
            for (int i = 0; i < attachEffectIds.Count; i++) {
                string effectId = attachEffectIds[i];
                // Every ID is attached to every target, so two IDs and three targets give six
                // attachments.
                for (int j = 0; j < xObjects.Count; j++) {
                    GameObject go = xObjects[j];
                    if (!go.IsNullOrDead()) {
                        EffectBuilder.AddXObjectEffect(m_attacker, go, effectId, m_skillProp, m_camp,
                                                       m_attackerID, m_attackerUID, m_attackerNakedNcp, m_attackerEcp, m_attackerEcpPercent,
                                                       m_attackerLevel, false);
                    }
                }
            }
        }
        base.Update();
    }
}
