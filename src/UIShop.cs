using System.Collections;

/// <summary>
/// A shop screen.
/// </summary>
public class UIShop : XUI
{
	public static IEnumerator ShowShopAsync(string shopID)
	{
		yield return UIMgr.instance.ShowUIAsync("ShopUI", JsonTree.Create("shop_id", shopID), true);
	}
}
