using UnityEngine;

/// <summary>
/// Placeholder for UIFlowTip while issue 6 writes it: only the member PayController calls, which
/// logs the rewards instead of floating them up. Game.csproj drops it once src/UIFlowTip.cs builds.
/// </summary>
public class UIFlowTip
{
	public static void FlowGetRewards(Vector3 worldPos, JsonTree rewards)
	{
		Debug.Log("rewards " + rewards);
	}
}
