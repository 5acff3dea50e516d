/// <summary>
/// The result of one heal: the hp the unit got back.
/// </summary>
public class HealCalContext
{
	public int cureValue;
}
