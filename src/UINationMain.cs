/// <summary>
/// The main screen of the player's nation.
/// </summary>
public class UINationMain : XUI
{
	public static void Show()
	{
		UIMgr.instance.ShowUI("NationMainUI");
	}
}
