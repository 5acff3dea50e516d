/*
 * Charge dashes the unit each frame toward the grid cell two in front of the closest enemy near
 * refTarget. It ends when that cell is reached, when no target or cell is found, or when the cell
 * is beyond the behavior skill's maximum range. On ending it damages enemies in a line area, adds
 * any attached effects and returns to the previous state. Start reads movement settings from cfg,
 * while OnChargeOver reads the attacker data from state_ps.
 */
using System.Collections.Generic;
using UnityEngine;

public class XChargeState : XBehaviorState
{
    private enum STATE
    {
        /// <summary>
        /// START means charging; END is set by OnChargeOver so that OnFrameUpdate stops moving the
        /// unit.
        /// </summary>
        START,
        END,
    }

    private float m_time;
    private float m_startTime;
    private Vector3 m_startPos;
    private List<int> m_bvrDist;
    private JsonTree m_skillProp;
    private GameObject m_target;
    private DAMAGE_TYPE m_damageType;
    private float m_depth;
    private List<int> m_radius; //攻击范围
    private List<string> m_attachEffects; //第一个boss技能带的特效
    private string m_attackerCamp;
    private FindParam m_findParam;
    private STATE m_state = STATE.END;
	private float m_speed;

    public XChargeState(string name, BehaviorController ctrl)
        : base(name, ctrl)
    {
    }

    public override void Start(JsonTree cfg)
    {
        base.Start(cfg);
        m_skillProp = cfg.GetSubJsonTree("skill_prop");
        m_time = cfg.GetFloat("keep_time");
        // radius and bvr_skill_distance are read by index, so each list needs at least two
        // entries.
        m_radius = cfg.GetIntList("radius");
        // depth defaults to 1.0 and is passed to DoDamage for every hit.
        m_depth = cfg.GetFloat("depth", 1.0f);
        m_damageType = cfg.GetEnum<DAMAGE_TYPE>("damage_type");
        m_attachEffects = cfg.GetStringList("attach_effect_id");
        m_bvrDist = m_skillProp.GetIntList("bvr_skill_distance");
        m_startPos = this.gameObject.transform.position;
        m_startTime = GetTime();
        m_attackerCamp = this.gameObject.GetCombatController().camp;
        m_state = STATE.START;
		m_speed = cfg.GetFloat("speed");
		
		// A pooled FindParam is taken on every Start and returned in End.
		m_findParam = FindParam.Allocate();
    }

    #region override
    public override void OnFrameUpdate()
    {
        //要将黄色的箭头，变成一个敌人的朝向
        if (m_state != STATE.START) return;
        
        // The target is chosen again every frame, so the charge can switch to a different enemy
        // mid-dash.
        m_target = FindChargeTarget();
        
        if (m_target == null)
        {
            OnChargeOver();
            return;
        }

        Vector3? position = m_target.GetFrontGridPosition(2);
        if (null == position)
        {
            OnChargeOver();
            return;
        }

        int distance = GridManager.instance.GetGridZDistance(this.gameObject.transform.position, position.Value);
        // For example, with bvr_skill_distance [1,3] and a cell four rows away, the charge ends at
        // once but still runs the area damage.
        if (distance > m_bvrDist[1])
        {
            OnChargeOver();
            return;
        }

        // MoveTowards never overshoots its destination. For example, speed 10 at a deltaTime of
        // 0.02 moves 0.2 units, or less when the cell is closer.
        float d = m_speed * Time.deltaTime;
        Vector3 newPos = Vector3.MoveTowards(this.gameObject.transform.position, position.Value, d);
        this.gameObject.transform.position = newPos;
        this.gameObject.transform.LookAt(m_target.transform.position);

        // A squared distance under 0.001 means within about 0.032 units, which counts as arrival.
        float distSq = Vector3.SqrMagnitude(newPos - position.Value);
        if (distSq < 0.001f) OnChargeOver();
    }
    #endregion
	
	private GameObject FindChargeTarget()
	{
		GameObject refTarget = m_behaviorCtrl.refTarget;
		if(refTarget == null) return null;
		
		Vector3 pos = gameObject.GetPosition();
		// Reset clears the previous frame's settings before the search is rebuilt around
		// refTarget's position. The search asks for one closest enemy between 1 and the maximum
		// behavior skill distance.
		m_findParam.Reset();
		m_findParam.refPos = refTarget.GetPosition();
		m_findParam.attackerPos = pos;
		m_findParam.num = 1;
		m_findParam.self = gameObject;
		m_findParam.includeSelf = false;
		m_findParam.attackerCamp = m_attackerCamp;
		m_findParam.targetCamp = TARGET_CAMP.ENEMY;
		m_findParam.near = 1;
		m_findParam.far = m_bvrDist[1];
		m_findParam.filter = TARGET_FILTER_TYPE.CLOSET;
		m_findParam.distanceType = FindParam.DISTANCES_TYPE.DIRECTION;
		List<GameObject> results = GlobalManager.instance.FindXObjects(m_findParam);
		if(results.Count == 0){
			return null;
		}
		
		return results[0];
	}

    /// <summary>
    /// Every exit path comes here, so the area hit happens even when no target was found.
    /// </summary>
    private void OnChargeOver()
    {
        m_state = STATE.END;
        
        CombatController ctrl = this.gameObject.GetComponent<CombatController>();
        // Enemies are gathered from this unit's position along a line area sized by radius[0] and
        // radius[1].
        List<GameObject> results = GlobalManager.instance.FindXObjectsByLineMode(this.gameObject.GetCombatController().camp, TARGET_CAMP.ENEMY, this.gameObject.GetPosition(), m_radius[0], m_radius[1]);
		
		string hit_fx_id = this.state_ps.GetString("hit_fx_id");
		foreach(var unit in results)
		{
			// The hit effect is added only when an id is configured and the unit is alive, yet
			// damage is applied to every result.
			if(!string.IsNullOrEmpty(hit_fx_id) && unit != null && !unit.IsDead()){
				unit.GetAvatarController().AddFX(this.gameObject, hit_fx_id, m_skillProp.GetString("id"));
			}
			
			// The attacker data comes from state_ps, not from the cfg passed to Start, and is read
			// again for each unit.
			string attackerID      = this.state_ps.GetString("attacker_id");
			string attackerUID     = this.state_ps.GetString("attacker_uid");
			GameObject sender      = this.state_ps.GetObject("sender") as GameObject;
			JsonTree attackerNcp   = this.state_ps.GetSubJsonTree("attacker_naked_ncp");
			string camp            = this.state_ps.GetString("camp");
			int attackerLevel      = this.state_ps.GetInt("attacker_level");
			JsonTree skillProp     = this.state_ps.GetSubJsonTree("skill_prop");
			JsonTree attackerNcpP  = this.state_ps.GetSubJsonTree("attacker_naked_ncp");
			JsonTree effectEcp     = this.state_ps.GetSubJsonTree("effect_ecp");
			JsonTree effectEcpP    = this.state_ps.GetSubJsonTree("effect_ecp_p");
			
			DamageContext ctx;
			ctx.attackerUID = attackerUID;
			ctx.attackerID = attackerID;
			ctx.attacker = sender;
			ctx.attackerLevel = attackerLevel;
			ctx.attackerNcp = attackerNcp;
			ctx.camp = camp;
			ctx.damageType = this.state_ps.GetEnum<DAMAGE_TYPE>("damage_type");
			ctx.attackerEcp = effectEcp;
			ctx.attackerEcpPercent = effectEcpP;
			ctx.skillProp = skillProp;
			ctx.directDmgValue = -1;
			ctx.addDmgValue = 0;
			CombatController.DoDamage(unit,ctx,m_depth);
			
			if(m_attachEffects != null){
				foreach(string attachEffect in m_attachEffects)
				{
					// Each attached effect is applied to the unit just damaged, once per
					// configured id.
					EffectBuilder.AddXObjectEffect(this.gameObject, unit, attachEffect, skillProp, camp, attackerID, attackerUID, attackerNcpP, effectEcp, effectEcpP, attackerLevel, false);
				}
			}
		}
        // Control returns to the previous state once the damage pass finishes.
        m_behaviorCtrl.ResumeLastState();
    }
	
	#region interface
	public override void End ()
	{
		base.End ();
		// Returns the FindParam taken in Start to the pool.
		FindParam.Free(m_findParam);
	}

	public override bool IsTrackable ()
	{
		return true;
	}

	public override bool CanTransferTo (string next_state, JsonTree ps)
	{
		return true;
	}

	public override bool IsCanUseActivateSkill ()
	{
		return false;
	}
	#endregion

    #region label
    /// <summary>
    /// The gizmo marks the cell one in front of the target, while the charge aims at the cell two
    /// in front.
    /// </summary>
    public override void OnDrawGizmos()
    {
        if (m_target != null)
        {
            Gizmos.color = Color.yellow;
            Vector3? v = m_target.GetFrontGridPosition(1);
            if (v != null)
            {
                Gizmos.DrawCube(v.Value, new Vector3(0.25f, 1f, 0.25f));
            }
        }
    }
    #endregion
}
