/// <summary>
/// The screen that offers a VIP package for purchase.
/// </summary>
public class UIBuyVipPackage : XUI
{
	public static void ShowBuyUI(JsonTree package)
	{
		UIMgr.instance.ShowUI("BuyVipPackageUI", package);
	}
}
