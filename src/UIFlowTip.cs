using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Rewards floating up from a point of the screen: one line a resource ("money", "diamond", "tw",
/// "honor", "stamina") and one an item of "item_list" ("id:count"), gone after a second.
/// </summary>
public class UIFlowTip : XUI
{
	static readonly string[] s_resources = { "money", "diamond", "tw", "honor", "stamina" };

	private UIFlowTip()
	{
		m_clickThrough = true;
	}

	protected override void OnShow(XEvent e)
	{
		base.OnShow(e);
		JsonTree rewards = e.ps.GetSubJsonTree("rewards") ?? new JsonTree();
		List<string> lines = new List<string>();
		foreach (string res in s_resources)
		{
			if (rewards.GetInt(res) != 0)
				lines.Add(Localization.Get("s_res_" + res) + " +" + rewards.GetInt(res));
		}
		AddItemLines(lines, rewards);
		xWidget<XList>("lines").SetTexts(lines);

		EventDelegate.Callback onFinish = e.ps.GetObject("on_finish") as EventDelegate.Callback;
		topFrame.transform.position = (Vector3)e.ps.GetObject("pos");
		TweenPosition.Begin(topFrame, 1, topFrame.transform.localPosition + new Vector3(0, 100, 0)).SetOnFinished(delegate
		{
			CloseUI();
			if (onFinish != null)
				onFinish();
		});
	}

	/// <summary>
	/// A line an item of the rewards' "item_list": its name and count.
	/// </summary>
	public static void AddItemLines(List<string> lines, JsonTree rewards)
	{
		foreach (ID_Count ic in JsonTree.ToID_CountArray(rewards.GetStringList("item_list")))
		{
			JsonTree item = ConfigManager.GetConfig("item", ic.id);
			lines.Add(Localization.Get(item != null ? item.GetString("name") : ic.id) + " x" + ic.count);
		}
	}

	public static void FlowGetResourceTip(string resType, Vector3 worldPos, int count)
	{
		FlowGetRewards(worldPos, JsonTree.Create(resType, count), null);
	}

	public static void FlowGetRewards(Vector3 worldPos, JsonTree rewards)
	{
		FlowGetRewards(worldPos, rewards, null);
	}

	public static void FlowGetRewards(Vector3 worldPos, JsonTree rewards, EventDelegate.Callback onFinish)
	{
		UIMgr.instance.ShowUI("FlowTipUI", JsonTree.Create("pos", worldPos, "rewards", rewards, "on_finish", onFinish), false);
	}
}
