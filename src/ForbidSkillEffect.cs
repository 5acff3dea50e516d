/*
 * Blocks the listed skill attributes on the owning object while the effect runs. If a skill with
 * one of those attributes is being prepared or executed when the effect starts, the skill is
 * interrupted through LeanBack. Start forbids every configured attribute on the combat controller,
 * and Stop lifts the same list before the base teardown runs.
 */
using System.Collections.Generic;
using UnityEngine;

public class ForbidSkillEffect : XObjectEffect {
    private List<int> m_skillAttrs = null;

    public ForbidSkillEffect(JsonTree prop) : base(prop) {
        m_skillAttrs = prop.GetIntList("skill_attr");
    }

    public override bool Start() {
        base.Start();

        string skillID = string.Empty;
        XBehaviorState curState = m_gameObject.GetBehaviorController().currentState;
        // Only the SkillExecute and SkillPrepare states carry a skill ID; in any other state
        // skillID stays empty, so nothing is interrupted.
        if (curState.name == "SkillExecute") {
            skillID = (curState as XSkillExecuteState).skillID;
        } else if (curState.name == "SkillPrepare") {
            skillID = (curState as XSkillPrepareState).skillID;
        }

        if (!string.IsNullOrEmpty(skillID)) {
            JsonTree prop = ConfigManager.GetConfig("skill", skillID);
            SKILL_ATTRIBUTE skillAttr = prop.GetEnum<SKILL_ATTRIBUTE>("skill_attr");
            // LeanBack is called once per matching list entry, so an attribute listed twice
            // triggers it twice.
            foreach (int i in m_skillAttrs) {
                SKILL_ATTRIBUTE act = (SKILL_ATTRIBUTE)i;
                if (skillAttr == act) {
                    m_gameObject.GetBehaviorController().LeanBack();
                }
            }
        }

        foreach (int i in m_skillAttrs) {
            m_gameObject.GetCombatController().ForbidSkill((SKILL_ATTRIBUTE)i);
        }
        return true;
    }

    public override void Stop() {
        foreach (int i in m_skillAttrs) {
            m_gameObject.GetCombatController().UnForbidSkill((SKILL_ATTRIBUTE)i);
        }

        base.Stop();
    }
}
