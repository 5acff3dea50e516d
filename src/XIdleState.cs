/*
 * Default resting state: it plays the Idle animation and allows a transfer to any state.
 */
using UnityEngine;




public class XIdleState : XBehaviorState
{
    public XIdleState(string name, BehaviorController ctrl) : base(name, ctrl) {
    }
	
	public override bool CanTransferTo(string next_state, JsonTree ps)
	{
		return true;
	}

    public override void Start(JsonTree cfg)
    {
        base.Start(cfg);
		m_animCtrl.Play("Idle");
    }
}
