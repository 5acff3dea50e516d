/// <summary>
/// Gives the target a flat shield. While started, it listens for damage_modify events and lowers
/// the damage_result of matching physical or magical hits by up to m_decreaseValue. When limited,
/// each absorbed amount is taken from that pool, and Update stops the effect once the pool reaches
/// zero. When unlimited, every hit loses up to the full amount again.
/// </summary>
public class DamageDecreaseEffect : XObjectEffect
{
    // 伤害吸收量
    protected float m_decreaseValue;
    protected bool m_isDecreaseHasLimit; //伤害吸收是否有上限限制

    public DamageDecreaseEffect(JsonTree prop)
        : base(prop)
    {

        // The per-hit absorb amount comes from the numeric settings for effect_level; when
        // limited, it is also the remaining pool.
        m_decreaseValue = ObjectNumericEffect.GetAddValue(m_prop, effect_level);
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
        if (m_decreaseValue <= 0)
        {
            return;
        }

        DamageCalContext res = xev.ps.GetObject("damage_result") as DamageCalContext;
        // 判断伤害类型
        string str_num_type = m_prop.GetString("numeric_type");
        // numeric_type must pair with the hit's own damage type; any other combination leaves the
        // damage untouched.
        if (str_num_type == "physical_decrease_damage" && res.damageType == DAMAGE_TYPE.PHYSICAL_ATTACK)
        { }
        else if (str_num_type == "magical_decrease_damage" && res.damageType == DAMAGE_TYPE.MAGICAL_ATTACK)
        { }
        else
            return;

        //计算吸收量
        float tmpV = 0;
        // Example: 120 damage against a pool of 50 absorbs 50 and leaves 70, while 30 damage
        // absorbs all 30 and leaves 0; tmpV holds the absorbed part.
        if (res.value < m_decreaseValue)
        {
            tmpV = res.value;
            res.value = 0;
        }
        else
        {
            tmpV = m_decreaseValue;
            res.value = res.value - m_decreaseValue;
        }
        
        //如果有限制 每次吸收后都会扣除！
        if (m_isDecreaseHasLimit)
        {
            // In the same example, the pool falls to 0 after the 120 hit or to 20 after the 30
            // hit.
            m_decreaseValue -= tmpV;

            if(m_decreaseValue < 0)
            {
                m_decreaseValue = 0;
            }
        }
        
        //  吸收伤害飘字文字
        if (m_isDecreaseHasLimit)
        {
            // Limited shields show absorb text and unlimited ones show block text; the type check
            // above means the other branch is always magical.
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

    public override void Update()
    {
        if (state != STATE.STARTED) return;

        // An unlimited shield never stops here and runs until the base logic ends it.
        if (m_isDecreaseHasLimit && m_decreaseValue <= 0)
        {
            Stop();
            return;
        }

        base.Update();
    }
}
