using System.Collections.Generic;

/// <summary>
/// The draws of the "lottery" config (1 money, 2 diamond, 3 the special draw).
/// </summary>
public class LotteryController : XActorBehaviour
{
	/// <summary>
	/// What the special draw can give: its config's "item_list" ("id:count"), as {id, count} rows.
	/// </summary>
	public List<JsonTree> shenshiList
	{
		get
		{
			List<JsonTree> list = new List<JsonTree>();
			foreach (ID_Count ic in JsonTree.ToID_CountArray(ConfigManager.GetConfig("lottery", "3").GetStringList("item_list")))
				list.Add(JsonTree.Create("id", ic.id, "count", ic.count));
			return list;
		}
	}

	/// <summary>
	/// Draws once or ten times ("/lottery/draw"); the reply's props carry the prices paid and the
	/// player's new draw state, its "rewards" float up, a hero won shows on GetHeroUI; "do_lottery"
	/// tells the analytics.
	/// </summary>
	public void StartLottery(string lotteryType, bool isTenDraw)
	{
		GlobalManager.requestMgr.Request("/lottery/draw", JsonTree.Create("lottery_id", lotteryType, "ten", isTenDraw), delegate(string url, JsonTree req, string error, JsonTree res)
		{
			JsonTree rewards = res.GetSubJsonTree("rewards") ?? new JsonTree();
			UIFlowTip.FlowGetRewards(UnityEngine.Vector3.zero, rewards);
			UIGetHero.ShowGetHeroRewards(rewards);
			GlobalManager.instance.eventService.FireEvent("do_lottery", JsonTree.Create("id", lotteryType, "type", isTenDraw ? "ten" : "once"));
		});
	}
}
