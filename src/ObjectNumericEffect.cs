/*
 * Applies a configured numeric bonus to the owning object. For hp and rage it changes the props
 * directly, and only on apply. Other stats are added to the combat controller's e_cp or e_cp_p
 * tables, and Stop reverses that unless the effect is forever. Each change is reported to
 * CombatVerifyMgr, and table changes fire an event named after the table and stat.
 */
using UnityEngine;

public class ObjectNumericEffect : XObjectEffect {
    protected JsonTree m_effect_add = null;
    protected JsonTree m_effect_add_percent = null;

    public ObjectNumericEffect(JsonTree prop) : base(prop) {
    }

    public override bool Start() {
        // With no live target, returns false without running the base start.
        if (null == m_gameObject || m_gameObject.IsDead()) {
            return false;
        }
        base.Start();

        // rage and hp will not apply add value.
        m_effect_add = m_gameObject.GetCombatController().GetEcp();
        m_effect_add_percent = m_gameObject.GetCombatController().GetEcpPercent();

        AddValue(true);
        return true;
    }

    protected override void FlowTip() {
        if (m_prop.GetBool("not_flow_tip")) {
            return;
        }

        string numericType = m_prop.GetString("numeric_type");

        if (numericType == "blood_absorb") {
            GlobalManager.Assert(numericType == "blood_absorb");
        }

        // Debuffs float the tip with false and everything else with true; buff_type defaults to
        // BUFF when absent.
        if (m_prop.GetInt("buff_type", (int)BUFF_TYPE.BUFF) == (int)BUFF_TYPE.DEBUFF) {
            m_gameObject.GetAvatarController().FlowBuffText(numericType, false);
        } else {
            m_gameObject.GetAvatarController().FlowBuffText(numericType, true);
        }
    }

    /// <summary>
    /// add true applies the bonus and false undoes it; both call sites are Start and Stop.
    /// </summary>
    protected void AddValue(bool add) {
        string numericType = m_prop.GetString("numeric_type");
        bool debuffType = (m_prop.GetInt("buff_type", (int)BUFF_TYPE.BUFF) == (int)BUFF_TYPE.DEBUFF);
        bool percent = (m_prop.GetEnum<UNIT>("unit") == UNIT.PERCENT);
        // For flat units, base_percent_added adds a share of the attacker's naked stat: a level
        // value of 10, an attacker stat of 200 and a share of 0.1 give 30.
        float addValue = GetAddValue(m_prop, effect_level);
        float basePercentAdd = m_prop.GetFloat("base_percent_added");
        if (!percent && basePercentAdd > 0) {
            addValue += m_attackerNakedNcp.GetFloat(numericType) * basePercentAdd;
        }

        // There are two sign flips, one for removal and one for debuff: a debuff of 30 applies
        // -30, and removing it applies +30.
        if (!add) {
            addValue = -addValue;
        }

        if (debuffType) {
            addValue = -addValue;
        }

        // hp and rage return early on removal, so their change is kept.
        if (numericType == "hp" || numericType == "rage") {
            if (!add) {
                return;
            }

            float value = m_gameObject.GetPropController().GetFloat(numericType);
            if (percent) {
                // Percent multiplies the current value: 500 hp with 0.1 becomes 550; the result is
                // clamped at zero before it is stored.
                value += value*addValue;
            } else {
                value += addValue;
            }

            m_gameObject.GetPropController().SetFloat(numericType, Mathf.Max(0.0f, value));

            // For hp and rage the reported value is the clamped new total, not the change.
            CombatVerifyMgr.instance.PushCombatNumericEffect(effectID, m_attackerUID, m_gameObject.GetPropController().GetString("uid"), numericType, Mathf.Max(0,value));
        } else {
            if (percent) {
                // The reported value is clamped at zero, while the stored delta can be negative.
                CombatVerifyMgr.instance.PushCombatNumericEffect(effectID, m_attackerUID, m_gameObject.GetPropController().GetString("uid"), "e_cp_p." + numericType, Mathf.Max(0,addValue));
                m_effect_add_percent.AddFloat(numericType, addValue);
            } else {
                CombatVerifyMgr.instance.PushCombatNumericEffect(effectID, m_attackerUID, m_gameObject.GetPropController().GetString("uid"), "e_cp." + numericType, Mathf.Max(0,addValue));
                m_effect_add.AddFloat(numericType, addValue);
            }
            
            if (percent) {
                m_gameObject.GetEventController().FireEvent("e_cp_p." + numericType);
            } else {
                m_gameObject.GetEventController().FireEvent("e_cp." + numericType);
            }
        }
    }

    public override void Stop() {
        base.Stop();

        // Effects marked forever keep their bonus, and a missing or dead target also skips the
        // reversal.
        if (m_prop.GetBool("forever")) {
            return;
        }
        if (m_gameObject.IsNullOrDead()) {
            return;
        }
        AddValue(false);
    }
    
    /// <summary>
    /// Uses the same level formula as skill numeric effects.
    /// </summary>
    public static float GetAddValue(JsonTree prop, int skillLevel) {
        return SkillNumericEffect.GetAddValue(prop, skillLevel);
    }
}
