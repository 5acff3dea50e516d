///物理/魔法伤害倍增
using UnityEngine;
/// <summary>
/// Multiplies matching physical or magical hits on the target while started. Start registers the
/// damage_modify listener and Stop removes it.
/// </summary>
public class DamageMultiEffect : XObjectEffect
{
    protected float m_mutilRate;//伤害倍率
    protected int m_mutilDmgLimit;	// 倍增效果达到上限值
	
    public DamageMultiEffect(JsonTree prop): base (prop)
    {
        m_mutilRate = ObjectNumericEffect.GetAddValue(m_prop, effect_level);
        
        // A value of 0 or less means the result is not capped.
        m_mutilDmgLimit = m_prop.GetInt("multi_dmg_limit");
    }

    public override bool Start()
    {
        base.Start();
        GameObjectComponentEx.GetEventController(target).SetEventListener("damage_modify", null, DoMutilDamage);
        return true;
    }

    public void DoMutilDamage(XEvent xev)
    {
        DamageCalContext res = xev.ps.GetObject("damage_result") as DamageCalContext;

        // 判断伤害类型
        string str_num_type = m_prop.GetString("numeric_type");
        // Only physical_damage paired with physical hits, or magical_damage paired with magical
        // hits, are scaled.
        if (str_num_type == "physical_damage" && res.damageType == DAMAGE_TYPE.PHYSICAL_ATTACK)
        { }
        else if (str_num_type == "magical_damage" && res.damageType == DAMAGE_TYPE.MAGICAL_ATTACK)
        { }
        else
            return;

        // 进行倍增上限计算
        if (m_mutilDmgLimit > 0)
        {
            // Example: 100 damage at rate 1.5 with a limit of 120 gives min(120, 150) = 120;
            // without a limit it gives 150.
            res.value = Mathf.Min(m_mutilDmgLimit, res.value * m_mutilRate);
        }
        else
        {
            res.value = res.value*m_mutilRate;
        }

        // 伤害倍增飘字文字
        if (str_num_type == "physical_damage")
        {
            // The text shows the rate, so a rate of 1.5 appears as X1.5.
            GameObjectComponentEx.GetAvatarController(target).FlowTextByID("flow_mutil_physical_dmg", "X"+m_mutilRate);
        }
        else
        {
            GameObjectComponentEx.GetAvatarController(target).FlowTextByID("flow_mutil_magic_dmg", "X" + m_mutilRate);
        }
    }

    public override void Stop()
    {
        base.Stop();
        GameObjectComponentEx.GetEventController(target).RemoveEventListener("damage_modify", null, DoMutilDamage);
    }
}
