/// <summary>
/// The screen that shows the player's arena nobility going up.
/// </summary>
public class UINobilityLevelup : XUI
{
	public static void Show()
	{
		UIMgr.instance.ShowUI("NobilityLevelupUI", GlobalManager.main_actor.GetArenaController().nobility);
	}
}
