/*
 * Hides the unit for keep_time seconds and then returns to the previous state. While hidden the
 * unit is untrackable, cannot pause its animation and cannot use active skills. Subclasses can
 * override OnHiddenComplete, and m_state END stops Update from calling it again.
 */
using UnityEngine;

public class XHiddenState : XBehaviorState
{
    protected enum STATE {
        HIDDEN,
        END
    }
	
	protected float m_overTime;
	protected GameObject m_sender;
	protected STATE m_state;
	
    public XHiddenState(string name, BehaviorController ctrl) : base(name, ctrl) {
    }
	
	public override void Start(JsonTree cfg)
	{
        base.Start(cfg);
		
		m_sender = cfg.GetObject("sender") as GameObject;
		
		// For example, a keep_time of 3 started at time 20 ends on the first Update after time 23.
		m_overTime = GetTime() + cfg.GetFloat("keep_time");
		m_state = STATE.HIDDEN;
	}
	
	public override void Update()
	{
		if(m_state == STATE.END) return;
		if(GetTime() > m_overTime){
			OnHiddenComplete();
			return;
		}
	}
	
	public virtual void OnHiddenComplete()
	{
		m_state = STATE.END;
		m_behaviorCtrl.ResumeLastState();
	}
	
	#region interface
	public override bool IsTrackable ()
	{
		return false;
	}

	public override bool IsCanPauseAnimation ()
	{
		return false;
	}

	public override bool IsCanUseActivateSkill ()
	{
		return false;
	}
	#endregion
}
