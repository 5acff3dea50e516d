/// <summary>
/// Asleep: the unit does nothing until something wakes it into Alert (a SleepAlerter).
/// </summary>
public class XSleepState : XBehaviorState
{
	public XSleepState(string name, BehaviorController ctrl) : base(name, ctrl)
	{
	}

	public override void Start(JsonTree cfg)
	{
		base.Start(cfg);
		m_animCtrl.Play(m_animCtrl.HaveState("Sleep") ? "Sleep" : "Idle");
	}
}
