/// <summary>
/// The FSM entry of a compatible state under its plain name: it runs the state held as "_" +
/// name.
/// </summary>
public class XCompositeState : XBehaviorState
{
	XBehaviorState m_inner;

	public XCompositeState(string name, BehaviorController ctrl) : base(name, ctrl)
	{
	}

	XBehaviorState inner
	{
		get
		{
			// The inner state is looked up on first use and then cached, under this state's name
			// with "_" in front, so a composite named "Dizzy" runs the FSM state "_Dizzy".
			if (m_inner == null) m_inner = m_behaviorCtrl.fsm.GetState("_" + name);
			return m_inner;
		}
	}

	public override void Start(JsonTree cfg)
	{
		base.Start(cfg);
		// The base starts before the inner state here and ends after it in End, so the inner
		// state's whole run sits inside the composite's.
		inner.Start(cfg);
	}

	public override void Restart(JsonTree cfg)
	{
		// Only the inner state restarts; the base Restart is not called.
		inner.Restart(cfg);
	}

	public override void Update()
	{
		inner.Update();
	}

	public override void OnFrameUpdate()
	{
		inner.OnFrameUpdate();
	}

	public override void End()
	{
		inner.End();
		base.End();
	}

	public override void Pause()
	{
		base.Pause();
		inner.Pause();
	}

	public override void Resume()
	{
		base.Resume();
		inner.Resume();
	}

	public override bool CanTransferTo(string next_state, JsonTree ps)
	{
		return inner.CanTransferTo(next_state, ps);
	}

	public override bool IsTrackable()
	{
		return inner.IsTrackable();
	}

	public override bool IsCanUseActivateSkill()
	{
		return inner.IsCanUseActivateSkill();
	}

	public override bool IsCanPauseAnimation()
	{
		return inner.IsCanPauseAnimation();
	}
}
