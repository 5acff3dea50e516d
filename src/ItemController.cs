/// <summary>
/// The player's items, a controller of the main actor.
/// </summary>
public class ItemController : XActorBehaviour
{
	/// <summary>
	/// How many of an item the player holds: the "items" property, counts by item id.
	/// </summary>
	public int GetItemCount(string itemID)
	{
		return string.IsNullOrEmpty(itemID) ? 0 : gameObject.GetPropController().GetInt("items." + itemID + ".count");
	}
}
