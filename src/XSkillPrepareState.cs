using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The wind-up of a skill with a "prepare_time": the unit plays its prepare clip, then executes
/// the skill. A skill whose "select_target_time" is "prepare" picks its targets here.
/// </summary>
public class XSkillPrepareState : XBehaviorState
{
	float m_overTime;
	JsonTree m_skillProp;

	public string skillID;

	public XSkillPrepareState(string name, BehaviorController ctrl) : base(name, ctrl)
	{
	}

	public override void Start(JsonTree cfg)
	{
		base.Start(cfg);
		m_skillProp = cfg.GetSubJsonTree("skillProp");
		skillID = m_skillProp.GetString("skill_id");
		m_animCtrl.Play(m_skillProp.GetString("prepare_action_id", "Idle"));
		m_overTime = GetTime() + m_skillProp.GetFloat("prepare_time");
		if (m_skillProp.GetString("select_target_time") != "prepare") return;

		GameObject target = m_behaviorCtrl.refTarget;
		List<GameObject> targets = null;
		List<Vector3> spots = null;
		SkillFindTargetsResult found = new SkillFindTargetsResult();
		found.error = target == null;
		if (target != null) found = XSkillExecuteState.FindTarget(gameObject, target.GetPosition(), m_skillProp, out targets, out spots);
		if (found.error)
		{
			m_behaviorCtrl.Alert();
			return;
		}
		cfg.SetObject("targets", targets);
		cfg.SetObject("spots", spots);
		cfg.SetObject("findTargetResult", found);
	}

	public override void Update()
	{
		if (GetTime() <= m_overTime) return;
		m_animCtrl.Play(m_skillProp.GetString("execute_action_id"));
		m_behaviorCtrl.GotoState("SkillExecute", state_ps);
	}

	public override bool IsCanUseActivateSkill()
	{
		return false;
	}
}
