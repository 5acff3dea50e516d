/// <summary>
/// Bound heart and body to another unit: the unit holds still for its time, then goes back to
/// what it did.
/// </summary>
public class XTongXinYiTiState : XCompatibleState
{
	public XTongXinYiTiState(string name, BehaviorController ctrl) : base(name, ctrl)
	{
	}

	protected override string clip
	{
		get { return "Idle"; }
	}
}
