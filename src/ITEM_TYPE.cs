/// <summary>
/// An item config row's "type".
/// </summary>
public enum ITEM_TYPE
{
	CONSUMABLE = 1,
	EQUIP = 2,
}
