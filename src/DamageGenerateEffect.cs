/*
 * Pulses damage or healing around the target m_count times, spread evenly over keep_time. On each
 * due Update it finds objects around pos, optionally spawns one hit effect, and then applies
 * damage or healing by comparing each object's camp with m_camp. The pulse counter and the timer
 * set in the constructor drive the pulses, and the effect stops when the count runs out or the
 * target is gone or dead.
 */
using UnityEngine;
using System.Collections.Generic;

public class DamageGenerateEffect : XObjectEffect
{
    protected string m_fxID;									// 特效名
    protected int m_count;										// 产生伤害或回复的次数
    protected float m_intervalTime;						        // 间隔的时间
    protected float m_depth;
    protected List<int> m_range;

    protected DAMAGE_TYPE m_damageType;
    private float m_nextTime;
    private GameObject m_bone;						            // 产生的骨骼

    public DamageGenerateEffect(JsonTree prop)
        : base(prop)
    {
        // depth defaults to 1 and is passed with every damage or heal call.
        m_depth = m_prop.GetFloat("depth", 1);
        m_count = m_prop.GetInt("count");
        m_fxID = m_prop.GetString("fx_id");

        // radius needs at least two entries, read as the two range values for the search; an
        // optional third entry is the height.
        m_range = m_prop.GetIntList("radius");
        m_damageType = m_prop.GetEnum<DAMAGE_TYPE>("damage_type");
        
        // Starting at 0 makes the first pulse fire on the first started Update.
        m_nextTime = 0;
        // Example: a keep_time of 3 with a count of 6 gives a pulse every 0.5.
        m_intervalTime = keep_time / m_count;

        string bone_name = m_prop.GetString("bone");
        // The bone is looked up once, here; if there is no bone, pos uses the target's own
        // position.
        if (target != null && !string.IsNullOrEmpty(bone_name))
        {
            m_bone = GameObjectComponentEx.GetAnimationController(target).CheckFindAttach(bone_name);
        }
    }

    protected Vector3 pos
    {
        get
        {
            if (m_bone != null)
            {
                return m_bone.GetPosition();
            }
            return target.GetPosition();
        }
    }

    public override void Update()
    {
        if (state != STATE.STARTED) return;

        if (GetTime() >= m_nextTime)
        {
            if (target == null || target.IsDead())
            {
                Stop();
                return;
            }

            // Each pulse uses one count and schedules the next one from the current time.
            m_nextTime = GetTime() + m_intervalTime;
            m_count--;
            // The height is 0 unless radius has a third entry.
            int height = (m_range.Count <= 2) ? 0 : m_range[2];
            // The search uses the target's camp, while the filtering below uses m_camp, the camp
            // carried by the effect.
            List<GameObject> results = GlobalManager.instance.FindXObjectsByLineMode(GameObjectComponentEx.GetCombatController(target).camp, TARGET_CAMP.ENEMY_AND_SELF_TREAM, pos,
                                                m_range[0], m_range[1], height, null, 0, target);
            string hit_fx_id = m_prop.GetString("hit_fx_id");
            // One hit effect is spawned per pulse at pos, not one per found object.
            if (!string.IsNullOrEmpty(hit_fx_id))
            {
				JsonTree tree = JsonTree.AllocateJsonTree();
                tree.SetString("fx_id", hit_fx_id);
                tree.SetObject("src_pos", pos);
                tree.SetObject("sender", m_attacker);
                ObjectBuilder.CreateFxEffect(tree);
            }
            
            // 如果造成伤害的是魔法或者物理
            if (m_damageType == DAMAGE_TYPE.MAGICAL_ATTACK || m_damageType == DAMAGE_TYPE.PHYSICAL_ATTACK)
            {
                foreach (var go in results)
                {
                    if (GameObjectComponentEx.GetCombatController(go).camp != m_camp)
                        DoDamage(go);
                }
            }
            // 如果造成伤害的是治疗
            else if (m_damageType == DAMAGE_TYPE.HEAL)
            {
                foreach (var go in results)
                {
                    if (GameObjectComponentEx.GetCombatController(go).camp == m_camp)
                        DoHeal(go);
                }
            }
            else if (m_damageType == DAMAGE_TYPE.PHYSICAL_AND_HEAL || m_damageType == DAMAGE_TYPE.MAGICAL_AND_HEAL)
            {
                foreach (var go in results)
                {
                    if (GameObjectComponentEx.GetCombatController(go).camp != m_camp)
                        DoDamage(go);
                    else
                        DoHeal(go);
                }
            }
        }
        // This check runs on every started Update, so the last pulse is followed by Stop in that
        // same call.
        if (m_count <= 0)
        {
            Stop();
        }
    }

    /// <summary>
    /// Copies the attacker snapshot stored on the effect into a heal context, so the heal does not
    /// depend on the attacker's current state.
    /// </summary>
    private void DoHeal(GameObject go)
    {
        HealContext context;

        context.attackerUID = m_attackerUID;
        context.attackerID = m_attackerID;
        context.attacker = m_attacker;
        context.attackerLevel = m_attackerLevel;
        context.attackerNcp = m_attackerNakedNcp;
        context.camp = m_camp;
        context.attackerEcp = m_attackerEcp;
        context.attackerEcpPercent = m_attackerEcpPercent;
        context.skillProp = m_skillProp;

        CombatController.DoHeal(go, context, m_depth);
    }

    private void DoDamage(GameObject go)
    {
        DamageContext context;
		
        context.attackerUID = m_attackerUID;
        context.attackerID = m_attackerID;
        context.attacker = m_attacker;
        context.attackerLevel = m_attackerLevel;
        context.attackerNcp = m_attackerNakedNcp;
        context.camp = m_camp;
        context.damageType = m_damageType;
        context.attackerEcp = m_attackerEcp;
        context.attackerEcpPercent = m_attackerEcpPercent;
        context.skillProp = m_skillProp;
        // directDmgValue and addDmgValue are fixed here; DunJiEffect sets addDmgValue from
        // defenses instead.
        context.directDmgValue = -1;
        context.addDmgValue = 0;
        CombatController.DoDamage(go, context, m_depth);
    }
}
