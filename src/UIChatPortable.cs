/// <summary>
/// The small chat bar over the city screen.
/// </summary>
public class UIChatPortable : XUI
{
	public static void Show()
	{
		UIMgr.instance.ShowUI("ChatPortableUI", null, false);
	}
}
