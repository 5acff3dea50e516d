/// <summary>
/// Frozen: the unit stands still for its time, then goes back to what it did.
/// </summary>
public class XFrozenState : XCompatibleState
{
	public XFrozenState(string name, BehaviorController ctrl) : base(name, ctrl)
	{
	}

	protected override string clip
	{
		get { return "Idle"; }
	}
}
