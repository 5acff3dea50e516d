/*
 * Final state after a battle: it plays Idle, removes effects, FX and the combat blood bar, and
 * reports itself as untrackable with no active skills.
 */
using UnityEngine;


public class XCombatOverState : XBehaviorState
{
    public XCombatOverState(string name, BehaviorController ctrl) : base(name, ctrl) { }

	public override void Start(JsonTree cfg)
	{
		base.Start(cfg);
		m_animCtrl.Play("Idle");
		
		gameObject.GetEffectController().RemoveAllEffect();
		gameObject.GetAvatarController().RemoveAllFX();
		gameObject.GetAvatarController().HiddenCombatBloodBar();
	}

    public override void End()
    {
        base.End();
    }

	#region interface
	public override bool IsCanUseActivateSkill ()
	{
        return false;
	}

	public override bool IsTrackable ()
	{
		return false;
	}
	#endregion
}
