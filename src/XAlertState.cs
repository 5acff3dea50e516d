/*
 * Alert is the main decision state, and each Update tries four outcomes in order. First a behavior
 * skill chosen by row distance, then a move toward the front line. When the unit cannot move
 * forward it tries a regular skill. Otherwise it drops to AlertWait, which returns here after a
 * short delay.
 */
using UnityEngine;

public class XAlertState : XBehaviorState {

    public XAlertState(string name, BehaviorController ctrl)
        : base(name, ctrl)
    {
    }

    public override void Start(JsonTree cfg)
    {
        base.Start(cfg);
		m_animCtrl.Play("Idle");
		GridManager.instance.SetStandPos(gameObject);

		m_propCtrl.SetBool("show_name", false, true);
		
		// This refresh respects the auto-find flag, so a unit without auto find keeps whatever
		// target it had.
		m_behaviorCtrl.RefreshEnemy(false);
    }

    //如果没有检测到有要攻击的目标那么就直接进入到搜敌状态
    public override void Update()
    {
        if (m_behaviorCtrl.refTarget == null || m_behaviorCtrl.autoFindEnemy == false)
        {
            m_behaviorCtrl.GotoState("AlertWait");
            return;
        }
		
		//如果有目标，那么判断使用什么样的技能进行攻击
		//如果在技能距离，根据敌我的设置执行技能
		//先判断是否可以攻击，根据距离判断技能，如果可以攻击，则释放技能
		int row_dist = GridManager.instance.GetGridZDistance(gameObject.transform.position,m_behaviorCtrl.refTarget.transform.position);
		
		JsonTree prop;
        string bvr_skill_id = m_combatCtrl.SelectBvrSkill((float)row_dist,out prop);
		
		SkillObject skill;
		if(bvr_skill_id != null)
		{
			skill = m_combatCtrl.UseSkill(m_behaviorCtrl.refTarget, bvr_skill_id);
			if(skill != null)
			{
                return;
			}
		}
		//没有使用技能，那么判断向前走，还是释放普通技能攻击
		int rowIndex = gameObject.GetPropController().GetInt("formation_row");
		// There are three cases. If the unit can move forward and is allowed to, it moves. If it
		// can move but no_move is set, both branches are skipped and it goes to AlertWait. If it
		// cannot move forward, it tries SelectSkill.
		bool canMove = true;
		bool doMove = !m_behaviorCtrl.isNoMove;
		//是否可向前移动
		canMove = m_movCtrl.CanMoveForward(m_behaviorCtrl.refTarget, rowIndex) == FIND_GRID_RESULT.FOUND;
		if(canMove)
		{
			if(doMove){
				m_behaviorCtrl.skill_dist_ready = false;
				m_behaviorCtrl.MoveToFrontLine(m_behaviorCtrl.refTarget, rowIndex);
				return;
			}
		}
		
		if(!canMove)
		{
			//不可移动，那么执行非技能距离技能
				m_behaviorCtrl.skill_dist_ready = true;
				
				string skill_id = m_combatCtrl.SelectSkill(m_behaviorCtrl.refTarget, out prop);
				if(skill_id != null)
				{
					skill = m_combatCtrl.UseSkill(m_behaviorCtrl.refTarget, skill_id);
					if(skill != null)
					{
                        return;
					}
				}
		}
		
        m_behaviorCtrl.GotoState("AlertWait");
    }
}
