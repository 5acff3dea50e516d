using System.Collections;

/// <summary>
/// The base of the controllers on the main actor.
/// </summary>
public class XActorBehaviour : XSmartBehaviour
{
	/// <summary>
	/// A debug hook a controller may fill.
	/// </summary>
	public virtual IEnumerator Test()
	{
		yield break;
	}
}
