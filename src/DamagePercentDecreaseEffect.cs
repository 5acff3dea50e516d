///减少物理/魔法伤害倍增

public class DamagePercentDecreaseEffect : XObjectEffect
{
    /// <summary>
    /// This is a fraction of each hit: 0.3 removes 30% of it.
    /// </summary>
    protected float m_decreasePercent;//吸收伤害量百分比
    /// <summary>
    /// The total that may still be absorbed when a limit applies.
    /// </summary>
    protected float m_decreaseValueLimit;//可吸收总伤害
    protected bool m_isDecreaseHasLimit; //伤害吸收是否有上限限制
    public DamagePercentDecreaseEffect(JsonTree prop) : base(prop) {

        m_decreasePercent = ObjectNumericEffect.GetAddValue(m_prop, effect_level);
        m_decreaseValueLimit = m_prop.GetInt("value_added_limit");
        // The config flag names the opposite case, so the field stores its negation.
        m_isDecreaseHasLimit = !m_prop.GetBool("is_decrease_has_not_limit");
    }

    public override bool Start()
    {
        base.Start();
        GameObjectComponentEx.GetEventController(target).SetEventListener("damage_modify", null, DoDamageDecrease);
        return true;
    }

    public void DoDamageDecrease(XEvent xev)
    {
        // 没有吸收量了，就不处理了
        if (m_isDecreaseHasLimit && m_decreaseValueLimit <= 0  )
        {
            return;
        }

        DamageCalContext res = xev.ps.GetObject("damage_result") as DamageCalContext;
        
        // 判断伤害类型
        string str_num_type = m_prop.GetString("numeric_type");
        if (str_num_type == "physical_decrease_damage" && res.damageType == DAMAGE_TYPE.PHYSICAL_ATTACK)
        { }
        else if (str_num_type == "magical_decrease_damage" && res.damageType == DAMAGE_TYPE.MAGICAL_ATTACK)
        { }
        else if (str_num_type == "all_decrease_damage")
        { }
        else
            return;

        //计算吸收量
        float tmpV = res.value*m_decreasePercent;
        res.value = res.value - tmpV;

        //如果有限制 每次吸收后都会扣除！
        if (m_isDecreaseHasLimit)
        {
            // The pool does not cap tmpV, so the hit that empties it can push it below zero; with
            // 40 left, the 60 above leaves -20.
            m_decreaseValueLimit -= tmpV;
        }

        //  吸收伤害飘字文字
        if (m_decreasePercent < 1)
        {
            if (str_num_type == "physical_decrease_damage")
            {
                GameObjectComponentEx.GetAvatarController(target).FlowTextByID("flow_absorb_physical_dmg");
            }
            else
            {
                GameObjectComponentEx.GetAvatarController(target).FlowTextByID("flow_absorb_magic_dmg");
            }
        }
        else
        {
            if (str_num_type == "physical_decrease_damage")
            {
                GameObjectComponentEx.GetAvatarController(target).FlowTextByID("flow_block_physical_dmg");
            }
            else
            {
                GameObjectComponentEx.GetAvatarController(target).FlowTextByID("flow_block_magic_dmg");
            }
        }
    }

    public override void Stop()
    {
        base.Stop();
        GameObjectComponentEx.GetEventController(target).RemoveEventListener("damage_modify", null, DoDamageDecrease);
    }

    /// <summary>
    /// 吸收伤害量达到上限
    /// </summary>
    public virtual void DecreaseValueEnd()
    {
        // Runs from Update once a limited pool is empty. Subclasses can override it to react
        // instead of stopping.
        Stop();
    }

    public override void Update()
    {
        if (state != STATE.STARTED) return;

        if (m_isDecreaseHasLimit && m_decreaseValueLimit <= 0)
        {
            DecreaseValueEnd();
            return;
        }

        base.Update();
    }
}
