/// <summary>
/// The activities screen.
/// </summary>
public class UIActivity : XUI
{
	public static void Show()
	{
		UIMgr.instance.ShowUI("ActivityUI");
	}
}
