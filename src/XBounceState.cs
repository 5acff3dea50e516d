/// <summary>
/// Bounced for its time, then goes back to what it did.
/// </summary>
public class XBounceState : XCompatibleState
{
	public XBounceState(string name, BehaviorController ctrl) : base(name, ctrl)
	{
	}

	protected override string clip
	{
		get { return "Bounce"; }
	}
}
