/*
 * Heals the owning object in count equal ticks spread over keep_time. Each tick builds a
 * HealContext from the attacker snapshot held by the base effect and passes it, with the depth
 * multiplier, to CombatController.DoHeal. The effect stops itself once the ticks run out or the
 * target is missing or dead.
 */
using UnityEngine;

public class HealEffect : XObjectEffect {
    private int m_count = 0;
    private float m_intervalTime = 0;
    private float m_depth = 1;
    private float m_nextTime = 0;

    public HealEffect(JsonTree prop) : base(prop) {
        m_count = prop.GetInt("count");
        m_depth = prop.GetFloat("depth", 1);

        m_nextTime = 0.0f;
        // With keep_time 3 and count 6, ticks are 0.5 seconds apart.
        m_intervalTime = keep_time / m_count;
    }

    public override void Update() {
        if (state != STATE.STARTED) {
            return;
        }

        // m_nextTime starts at 0, so the first heal lands on the first update after start.
        if (GetTime() >= m_nextTime) {
            if (m_gameObject == null || m_gameObject.IsDead()) {
                Stop();
                return;
            }

            m_nextTime = GetTime() + m_intervalTime;
            --m_count;

            HealContext ctx = new HealContext();
            ctx.attackerUID = m_attackerUID;
            ctx.attackerID = m_attackerID;
            ctx.attacker = m_attacker;
            ctx.attackerLevel = m_attackerLevel;
            ctx.attackerNcp = m_attackerNakedNcp;
            ctx.camp = m_camp;
            ctx.attackerEcp = m_attackerEcp;
            ctx.attackerEcpPercent = m_attackerEcpPercent;
            ctx.skillProp = m_skillProp;

            CombatController.DoHeal(m_gameObject, ctx, m_depth);
        }

        if (m_count <= 0) {
            Stop();
        }
    }
}
