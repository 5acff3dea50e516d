/*
 * On update, if the attacker is alive and the target's HP fraction is below the configured
 * percent, deals direct damage equal to the target's current HP and shows a tip, then stops
 * whether or not it fired. Start returns true without running the base start.
 */
using UnityEngine;

public class KillPercentEffect : XObjectEffect {
    public KillPercentEffect(JsonTree prop) : base(prop) {}

    public override bool Start() {
        return true;
    }

    public override void Update() {
        base.Update();

        if (!m_attacker.IsNullOrDead()) {
            CombatController combat = m_gameObject.GetCombatController();
            // Percent 0.2 with 150 of 1000 HP gives 0.15, which is below the threshold, so 150
            // direct damage is dealt; the float casts avoid integer division.
            if (((float)combat.GetHP() / (float)combat.GetMaxHP()) < kill_percent) {
                int curHp = combat.GetHP();

                DamageContext ctx = new DamageContext();
                ctx.attackerUID = m_attackerUID;
                ctx.attackerID = m_attackerID;
                ctx.attacker = m_attacker;
                ctx.attackerLevel = m_attackerLevel;
                ctx.attackerNcp = m_attackerNakedNcp;
                ctx.camp = m_camp;
                ctx.damageType = m_skillProp.GetEnum<DAMAGE_TYPE>("damage_type");
                ctx.attackerEcp = m_attackerEcp;
                ctx.attackerEcpPercent = m_attackerEcpPercent;
                ctx.skillProp = m_skillProp;
                ctx.directDmgValue = curHp;
                ctx.addDmgValue = 0;

                CombatController.DoDamage(m_gameObject, ctx, 1.0f);
                FlowTip();
            }
        }
        
        // Reached on every path, so the effect lasts a single update whether or not the kill
        // happened.
        base.Stop();
    }

    /// <summary>
    /// Read from the effect config on each access rather than cached.
    /// </summary>
    public float kill_percent {
        get { return m_prop.GetFloat("percent"); }
    }
}
