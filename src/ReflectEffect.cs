/*
 * On each damage_modify event on the owner, scales the incoming damage by depth and deals it as
 * direct damage to the event's attacker, using the effect's own attacker snapshot as the source.
 * It then zeroes the incoming damage and floats a reflect tip on the owner.
 */
using System;
using UnityEngine;

public class ReflectEffect : XObjectEffect {
    /// <summary>
    /// Multiplier on incoming damage; 0.5 reflects half.
    /// </summary>
    private float m_depth = 0;
    private DAMAGE_TYPE m_damageType = DAMAGE_TYPE.INVALID;

    public ReflectEffect(JsonTree prop) : base(prop) {
        m_depth = prop.GetFloat("depth");
        // The reflected damage type is read from the skill_attr key.
        m_damageType = prop.GetEnum<DAMAGE_TYPE>("skill_attr");
    }

    public override bool Start() {
        base.Start();
        m_gameObject.GetEventController().SetEventListener("damage_modify", null, DoDamage);
        return true;
    }

    public override void Stop() {
        base.Stop();
        m_gameObject.GetEventController().RemoveEventListener("damage_modify", null, DoDamage);
    }

    protected virtual void DoDamage(XEvent e) {
        DamageCalContext ctx = e.ps.GetObject("damage_result") as DamageCalContext;
        // Convert.ToInt32 rounds to the nearest integer with ties going to even: 15 × 0.5 = 7.5
        // gives 8, and 5 × 0.5 = 2.5 gives 2.
        int value = Convert.ToInt32(ctx.value * m_depth);

        GameObject attacker = e.ps.GetObject("attacker") as GameObject;
        if (attacker != null && !attacker.IsDead()) {
            DamageCalContext damageCtx = DamageCalContext.Allocate();

            damageCtx.value = value;
            damageCtx.damageType = m_damageType;

            DamageContext dmgCtx = new DamageContext();
            dmgCtx.attackerUID = m_attackerUID;
            dmgCtx.attackerID = m_attackerID;
            dmgCtx.attacker = m_attacker;
            dmgCtx.attackerLevel = m_attackerLevel;
            dmgCtx.attackerNcp = m_attackerNakedNcp;
            dmgCtx.camp = m_camp;
            dmgCtx.damageType = m_damageType;
            dmgCtx.attackerEcp = m_attackerEcp;
            dmgCtx.attackerEcpPercent = m_attackerEcpPercent;
            dmgCtx.skillProp = m_skillProp;
            dmgCtx.directDmgValue = value;
            dmgCtx.addDmgValue = 0;

            // The damage lands on whoever triggered the event, and m_attacker is recorded as its
            // source.
            CombatController.DoDamage(attacker, dmgCtx, 1.0f);

            DamageCalContext.Free(damageCtx);
        }

        // Incoming damage is zeroed even when the attacker is gone or dead, so the owner takes
        // none either way.
        ctx.value = 0;
        // The tip shows the scaled amount, which is computed before the attacker check.
        m_gameObject.GetAvatarController().FlowTextByID("flow_reflect_dmg", value.ToString());
    }
}
