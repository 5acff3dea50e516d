/*
 * Drains a stat from the owning object to the attacker in count ticks over keep_time. Each tick
 * moves a level-scaled amount from the owner's e_cp table to the attacker's (e_cp_p for percent
 * units) until a cap is used up. The running total is kept so Stop can return it to each side that
 * is still alive. Each tick fires e_cp on both sides and, unless disabled, floats a loss tip on
 * the owner and a gain tip on the attacker.
 */
using UnityEngine;

public class StealNumericEffect : XObjectEffect {
    /// <summary>
    /// The owner's tables, fetched at Start; the attacker's tables come from the base effect.
    /// </summary>
    private JsonTree m_masterEcp = null;
    private JsonTree m_masterEcpPercent = null;
    private float m_limit = 0;
    /// <summary>
    /// Total moved so far; Stop gives it back.
    /// </summary>
    private float m_added = 0;
    private float m_nextStealTime;
    private int m_count;
    private float m_intervalTime;

    public StealNumericEffect(JsonTree prop) : base(prop) {}

    public override bool Start() {
        base.Start();

        if (!m_gameObject.IsNullOrDead()) {
            m_masterEcp = m_gameObject.GetCombatController().GetEcp();
            m_masterEcpPercent = m_gameObject.GetCombatController().GetEcpPercent();
        }

        m_added = 0;
        m_nextStealTime = 0;

        // Bails out if either side is gone; m_added is already zero, so the Stop here moves no
        // value.
        if (m_gameObject.IsNullOrDead() || m_attacker.IsNullOrDead()) {
            Stop();
            return false;
        }

        m_count = m_prop.GetInt("count");
        // keep_time 4 with count 8 gives 0.5-second ticks.
        m_intervalTime = keep_time / m_count;

        string numericType = m_prop.GetString("numeric_type");
        // The cap is a fraction of the owner's current combat stat: value_added_limit 0.2 on a
        // stat of 1000 allows 200 in total.
        m_limit = m_prop.GetFloat("value_added_limit") * m_gameObject.GetCombatController().GetCombatProps().GetFloat(numericType);
        return true;
    }

    public override void Update() {
        if (state != STATE.STARTED) {
            return;
        }

        if (GetTime() >= m_nextStealTime) {
            // The count is checked before the tick, so the effect stops on the first due tick
            // after the last transfer.
            if (m_gameObject == null || m_gameObject.IsDead() || m_count <= 0) {
                Stop();
                return;
            }

            m_nextStealTime = GetTime() + m_intervalTime;
            --m_count;

            AddValue();
        }
    }

    protected void AddValue() {
        bool percent = (m_prop.GetInt("unit") == (int)UNIT.PERCENT);
        float addValue = ObjectNumericEffect.GetAddValue(m_prop, effect_level);

        // Each tick is clipped to what is left of the cap: with a cap of 200 and 80 per tick, the
        // ticks move 80, 80, 40, then nothing.
        if (m_limit <= 0) {
            return;
        }

        if (addValue > m_limit) {
            addValue = m_limit;
        }

        m_added += addValue;
        m_limit -= addValue;

        string numericType = m_prop.GetString("numeric_type");
        if (percent) {
            m_masterEcpPercent.AddFloat(numericType, -addValue);
            m_attackerEcpPercent.AddFloat(numericType, addValue);
        } else {
            m_masterEcp.AddFloat(numericType, -addValue);
            m_attackerEcp.AddFloat(numericType, addValue);
        }

        m_gameObject.GetEventController().FireEvent("e_cp");
        m_attacker.GetEventController().FireEvent("e_cp");

        JsonTree config = ConfigManager.GetConfig("effect_flow_tip", numericType);
        if (!m_prop.GetBool("not_flow_tip")) {
            m_gameObject.GetAvatarController().FlowBuffText(numericType, false);
            m_attacker.GetAvatarController().FlowBuffText(numericType, true);
        }
    }

    public override void Stop() {
        // An exception during teardown is logged rather than propagated.
        try {
            base.Stop();

            string numericType = m_prop.GetString("numeric_type");
            bool percent = (m_prop.GetInt("unit") == (int)UNIT.PERCENT);

            // Each side is restored only if alive: the owner gets m_added back and the attacker
            // loses it.
            if (null != m_gameObject && !m_gameObject.IsDead()) {
                if (percent) {
                    m_masterEcpPercent.AddFloat(numericType, m_added);
                } else {
                    m_masterEcp.AddFloat(numericType, m_added);
                }
                m_gameObject.GetEventController().FireEvent("e_cp");
            }

            if (null != m_attacker && !m_attacker.IsDead()) {
                if (percent) {
                    m_attackerEcpPercent.AddFloat(numericType, -m_added);
                } else {
                    m_attackerEcp.AddFloat(numericType, -m_added);
                }
                m_attacker.GetEventController().FireEvent("e_cp");
            }
        } catch (System.Exception e) {
            GlobalManager.LogException(e);
        }
    }
}
