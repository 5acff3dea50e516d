using UnityEngine;

/// <summary>
/// A state that befalls a unit for a while (knocked back, frozen, dizzy...): it plays its clip,
/// shows its fx, and after keep_time (else "time", else the clip's length) the unit goes back to
/// what it did. The FSM holds it as "_" + name, behind an XCompositeState under the plain name.
/// </summary>
public class XCompatibleState : XBehaviorState
{
	float m_overTime;
	string m_fxUID;

	public XCompatibleState(string name, BehaviorController ctrl) : base(name, ctrl)
	{
	}

	protected virtual string clip
	{
		get { return "Damage"; }
	}

	protected float keepTime
	{
		get { return state_ps.GetFloat("keep_time", state_ps.GetFloat("time", m_animCtrl.GetAnimationLength(clip))); }
	}

	public override void Start(JsonTree cfg)
	{
		base.Start(cfg);
		m_animCtrl.Play(clip);
		string fxID = state_ps.GetString("fx_id");
		m_fxUID = string.IsNullOrEmpty(fxID) ? null : m_avatarCtrl.AddFX(gameObject, fxID);
		m_overTime = GetTime() + keepTime;
		Debug.Log(gameObject.name + " is " + name.TrimStart('_') + " for " + keepTime + " s");
	}

	public override void Update()
	{
		if (GetTime() > m_overTime) m_behaviorCtrl.ResumeLastState();
	}

	public override void End()
	{
		if (m_fxUID != null) m_avatarCtrl.RemoveFX(m_fxUID);
		base.End();
	}

	public override bool IsCanUseActivateSkill()
	{
		return false;
	}
}
