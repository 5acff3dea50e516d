/*
 * While running, adjusts a skill's e_cp or e_cp_p table, found under the effect config's prop
 * sub-tree, by a level-scaled value, and reports each change to CombatVerifyMgr with the
 * attacker's uid. Start adds the value, and Stop subtracts it only if the effect is still started.
 * The static GetAddValue holds the level formula that object numeric effects also use.
 */
using System;
using UnityEngine;

public class SkillNumericEffect : XEffect {
    protected JsonTree m_skillEffectAdd = null;
    protected JsonTree m_skillEffecAddPercent = null;

    public SkillNumericEffect(JsonTree prop) : base(prop) {
        JsonTree skill_prop = prop.GetSubJsonTree("prop");
        m_skillEffectAdd = skill_prop.GetSubJsonTree("e_cp");
        m_skillEffecAddPercent = skill_prop.GetSubJsonTree("e_cp_p");

        // Missing tables are logged rather than thrown, and construction continues.
        if (m_skillEffecAddPercent == null || m_skillEffectAdd == null) {
            GlobalManager.LogException(new Exception("skill effect e_cp or e_cp_p error."));
        }
    }

    /// <summary>
    /// Removal and debuff each negate the value, so removing a debuff adds it back.
    /// </summary>
    protected virtual void AddValue(bool add) {
        string numericType = m_prop.GetString("numeric_type");
        bool debuffType = (m_prop.GetInt("buff_type", (int)BUFF_TYPE.BUFF) == (int)BUFF_TYPE.DEBUFF);
        bool percent = (m_prop.GetEnum<UNIT>("unit") == UNIT.PERCENT);
        float addValue = SkillNumericEffect.GetAddValue(m_prop, effect_level);

        if (!add) {
            addValue = -addValue;
        }

        if (debuffType) {
            addValue = -addValue;
        }

        string attackerUID = m_attacker.GetPropController().GetString("uid");

        if (percent) {
            m_skillEffecAddPercent.AddFloat(numericType, addValue);
            CombatVerifyMgr.instance.PushCombatSkillNumericEffect(effectID, attackerUID, "e_cp_p." + numericType, addValue);
        } else {
            m_skillEffectAdd.AddFloat(numericType, addValue);
            CombatVerifyMgr.instance.PushCombatSkillNumericEffect(effectID, attackerUID, "e_cp." + numericType, addValue);
        }
    }

    public override bool Start() {
        base.Start();
        
        AddValue(true);
        return true;
    }

    public override void Stop() {
        // Prevents reverting twice, or reverting a value that was never applied.
        if(state != STATE.STARTED) {
            return;
        }
        
        AddValue(false);

        base.Stop();
    }

    /// <summary>
    /// Only the lower bound is checked: with range [3,5], level 7 counts as in range. Lists with
    /// fewer than two entries never match.
    /// </summary>
    protected static bool IsLevelInRange(JsonTree prop, string name, int level) {
        var range = prop.GetIntList(name);
        if (range.Count < 2) {
            return false;
        }

        return level >= range[0];
    }

    public static float GetSkillEffectValue(JsonTree effectProp, int level) {
        return GetAddValue(effectProp, level);
    }

    /// <summary>
    /// Starts from base_value_added and adds, for value_added_range_1 through _9, the grow value
    /// times the levels that range covers. It stops at the first range that is missing or starts
    /// above the level.
    /// </summary>
    public static float GetAddValue(JsonTree effectProp, int skillLevel) {
        float baseValueAdded = effectProp.GetFloat("base_value_added");
        float result = baseValueAdded;

        for (int i = 1; i < 10; ++i) {
            string rangeAttr = "value_added_range_" + i;
            string growAttr = "value_added_range_" + i + "_grow";

            var range = effectProp.GetIntList(rangeAttr);
            if (range.Count != 2) {
                break;
            }

            if (IsLevelInRange(effectProp, rangeAttr, skillLevel)) {
                // Levels are capped at the range end. At level 7, range [1,5] with grow 2 adds 2×5
                // = 10, and range [6,10] with grow 3 adds 3×2 = 6, so a base of 100 yields 116.
                int inRangeLevel = Mathf.Min(skillLevel, range[1]) - range[0] + 1;
                result += effectProp.GetFloat(growAttr) * inRangeLevel;
            } else {
                break;
            }
        }
        return result;
    }
}
