using UnityEngine;

/// <summary>
/// The tip that floats up from where the player got something.
/// </summary>
public class UIFlowTip : XUI
{
	public static void FlowGetResourceTip(string resType, Vector3 worldPos, int count)
	{
		UIMgr.instance.ShowUI("FlowTipUI", JsonTree.Create("res_type", resType, "pos", worldPos, "count", count), false);
	}

	public static void FlowGetRewards(Vector3 worldPos, JsonTree rewards)
	{
		UIMgr.instance.ShowUI("FlowTipUI", JsonTree.Create("rewards", rewards, "pos", worldPos), false);
	}
}
