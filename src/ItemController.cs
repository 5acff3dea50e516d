using System.Collections.Generic;

/// <summary>
/// The player's items, a controller of the main actor.
/// </summary>
public class ItemController : XActorBehaviour
{

	// ---- counts, the handbook's findings, opening and selling ----

	/// <summary>
	/// How many of the item the player has: the "items" property, counts by item id.
	/// </summary>
	public int GetItemCount(string itemID)
	{
		JsonTree items = gameObject.GetPropController().GetSubJsonTree("items");
		return items != null ? items.GetInt(itemID) : 0;
	}

	/// <summary>
	/// The "item" config rows of the handbook (their "hand_book"), in the config's order.
	/// </summary>
	public static List<JsonTree> GetAllFindingItems(string type)
	{
		List<JsonTree> list = new List<JsonTree>();
		foreach (KeyValuePair<string, object> kv in ConfigManager.GetConfig("item"))
		{
			JsonTree cfg = kv.Value as JsonTree;
			if (cfg != null && cfg.GetString("hand_book") == type)
				list.Add(cfg);
		}
		return list;
	}

	/// <summary>
	/// The handbook's items the player has found (has at least one of).
	/// </summary>
	public List<JsonTree> GetFindingList(string type)
	{
		return GetAllFindingItems(type).FindAll(cfg => GetItemCount(cfg.GetString("id")) > 0);
	}

	/// <summary>
	/// Opens count random boxes ("/item/openRandomBox"); cb gets the reply's "rewards".
	/// </summary>
	public void OpenRandomBox(string itemID, int count, UIEventCallback cb)
	{
		GlobalManager.requestMgr.Request("/item/openRandomBox", JsonTree.Create("item_id", itemID, "count", count), delegate(string url, JsonTree req, string error, JsonTree res)
		{
			if (cb != null) cb(res.GetSubJsonTree("rewards") ?? new JsonTree());
		});
	}

	/// <summary>
	/// Sells (uses, decomposes) count of the item ("/item/sale"); the reply's props carry the result.
	/// </summary>
	public void SaleItem(string itemID, int count, EventDelegate.Callback cb)
	{
		GlobalManager.requestMgr.Request("/item/sale", JsonTree.Create("item_id", itemID, "count", count), delegate(string url, JsonTree req, string error, JsonTree res)
		{
			if (cb != null) cb();
		});
	}
}
