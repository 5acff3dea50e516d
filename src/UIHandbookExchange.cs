/*
 * Shows one reward box of a handbook as a dark modal, with the finding progress, the box's rewards
 * as item boxes and an exchange button. Exchange opens it with the handbook id and box index,
 * which OnShow reads back. The button asks the server to exchange, then closes the box and floats
 * the rewards from the reply. Tapping the screen also closes it.
 */
using System.Collections.Generic;

/// <summary>
/// A handbook's reward box (1 to 3): its rewards ("box_&lt;n&gt;_reward", "id:count"), the findings
/// against those it needs ("box_&lt;n&gt;_need_kinds"), and the exchange once they are reached.
/// </summary>
public class UIHandbookExchange : XUI
{
	private UIHandbookExchange()
	{
		modal = MODAL_TYPE.MODAL_WITH_DARK;
	}

	protected override void OnShow(XEvent e)
	{
		base.OnShow(e);
		string handbookID = e.ps.GetString("hand_book_id");
		string index = e.ps.GetString("index");
		JsonTree cfg = ConfigManager.GetConfig("hand_book", handbookID);
		int found = GlobalManager.main_actor.GetItemController().GetFindingList(handbookID).Count;
		int need = cfg.GetInt("box_" + index + "_need_kinds");
		// With 3 findings and a need of 5 this reads "3/5", and the button below stays disabled
		// until found reaches need.
		xLabel("progress").text = found + "/" + need;

		List<ID_Count> rewards = JsonTree.ToID_CountArray(cfg.GetStringList("box_" + index + "_reward"));
		XList list = xWidget<XList>("reward_list");
		// Resizing first gives one row per reward, so list[i] exists in the loop.
		list.Resize(rewards.Count);
		for (int i = 0; i < rewards.Count; i++)
		{
			XViewBox box = list[i].GetComponent<XViewBox>();
			box.showCount = true;
			box.SetItem(rewards[i].id, rewards[i].count);
		}

		UIButton exchange = xButton("exchange");
		exchange.isEnabled = found >= need;
		exchange.SetListener(delegate
		{
			GlobalManager.requestMgr.Request("/item/handbookExchange", JsonTree.Create("hand_book_id", handbookID, "index", index), delegate(string url, JsonTree req, string error, JsonTree res)
			{
				CloseUI();
				UIFlowTip.FlowGetRewards(UnityEngine.Vector3.zero, res.GetSubJsonTree("rewards"));
			});
		});
	}

	public static void Exchange(string handbookID, string index)
	{
		UIMgr.instance.ShowUI("HandbookExchangeUI", JsonTree.Create("hand_book_id", handbookID, "index", index));
	}

	protected override void OnClickScreen()
	{
		base.OnClickScreen();
		CloseUI();
	}
}
