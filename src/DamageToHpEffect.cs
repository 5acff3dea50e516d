/*
 * Turns part of each matching hit on the target into healing. A pool of m_decreaseValue is taken
 * off incoming damage, and the absorbed amount times m_percent is healed back and shown as text.
 * When the effect is limited, which is the default, the pool shrinks with each hit and Update
 * stops the effect at zero. Start and Stop add and remove the damage_modify listener.
 */
using System;
using UnityEngine;

public class DamageToHpEffect : XObjectEffect
{
    private float m_decreaseValue;
    private float m_percent;
    private bool m_isDecreaseDamageLimit;//转换次数是否有限制
    private XEventHandler m_handler;

    public DamageToHpEffect(JsonTree prop)
        : base(prop)
    {
        m_decreaseValue = ObjectNumericEffect.GetAddValue(m_prop, effect_level);
        // A missing flag counts as limited, per the default passed here.
        m_isDecreaseDamageLimit = m_prop.GetBool("is_decrease_damage_limit",true);//默认受伤转换次数是有限的
        m_percent = m_prop.GetFloat("percent");
    }

    public override bool Start()
    {
        base.Start();
        GameObjectComponentEx.GetEventController(target).SetEventListener("damage_modify", null, DoDamageDecrease);
        return true;
    }

    public void DoDamageDecrease(XEvent xev)
    {
        // 没有受伤转换量了，就不处理了
        if (m_decreaseValue <= 0)
        {
            return;
        }

        // This is a direct cast, so a damage_result of another type throws here instead of
        // yielding null.
        DamageCalContext res = (DamageCalContext)xev.ps.GetObject("damage_result");

        // 判断伤害类型
        string str_num_type = m_prop.GetString("numeric_type");
        if (str_num_type == "physical_damage_to_hp" && res.damageType == DAMAGE_TYPE.PHYSICAL_ATTACK)
        { }
        else if (str_num_type == "magical_damage_to_hp" && res.damageType == DAMAGE_TYPE.MAGICAL_ATTACK)
        { }
        else if (str_num_type == "damage_to_hp")
        { }
        else
        {
            return;
        }

        float tmpV = 0;
        int healValue = 0;

        // Example: with a pool of 100 and a percent of 0.5, a 60 hit is fully absorbed and heals
        // 30, while a 150 hit leaves 50 damage and heals 50.
        if (res.value < m_decreaseValue)
        {
            tmpV = res.value;
            // Convert.ToInt32 rounds to the nearest integer, with halves going to even, so small
            // products can round to a heal of 0.
            healValue = Convert.ToInt32(res.value*m_percent);
            res.value = 0;
        }
        else
        {
            tmpV = m_decreaseValue;
            res.value = res.value - m_decreaseValue;
            healValue = Convert.ToInt32(m_decreaseValue * m_percent);
        }

        // 回血
        if (healValue > 0)
        {
            // The heal is reported with the attacker UID as source and the target's UID as target
            // before it is applied to the target.
            CombatVerifyMgr.instance.PushCombatHeal(m_attackerUID, GameObjectComponentEx.GetPropController(target).GetString("uid"), healValue);
            // The heal is applied and shown only when it is positive, though the pool is still
            // drawn down below.
            GameObjectComponentEx.GetCombatController(target).HealHP(healValue);
            GameObjectComponentEx.GetAvatarController(target).FlowTextByID("flow_damage_to_hp", "+" + healValue);
        }

        if (m_isDecreaseDamageLimit)
        {
            // In the example, the pool drops to 40 after the 60 hit, or to 0 after the 150 hit,
            // and Update then stops the effect.
            m_decreaseValue -= tmpV;

            if(m_decreaseValue < 0)
            {
                m_decreaseValue = 0;
            }
        }
    }

    public override void Stop()
    {
        base.Stop();
        GameObjectComponentEx.GetEventController(target).RemoveEventListener("damage_modify", null, DoDamageDecrease);
    }

    public override void Update()
    {
        if (state != STATE.STARTED) return;

        if (m_isDecreaseDamageLimit && m_decreaseValue <= 0)
        {
            Stop();
            return;
        }

        base.Update();
    }
}
