/// <summary>
/// In a nightmare: the unit is stunned for its time, then goes back to what it did.
/// </summary>
public class XNightmareState : XCompatibleState
{
	public XNightmareState(string name, BehaviorController ctrl) : base(name, ctrl)
	{
	}

	protected override string clip
	{
		get { return "Stun"; }
	}
}
