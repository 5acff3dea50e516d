/// <summary>
/// Knocked into the air for its time, then goes back to what it did.
/// </summary>
public class XHitFlyState : XCompatibleState
{
	public XHitFlyState(string name, BehaviorController ctrl) : base(name, ctrl)
	{
	}

	protected override string clip
	{
		get { return "HitFly"; }
	}
}
