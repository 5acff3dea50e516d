/// <summary>
/// The result screen of a lost cave or mainline level; "ok" goes back to the city.
/// </summary>
public class UILevelCombatFail : XUI
{
	public static void ShowCombatLevelFail(string levelType)
	{
		UIMgr.instance.ShowUI("LevelCombatFailUI", JsonTree.Create("level_type", levelType));
	}

	protected override void OnStart()
	{
		xButton("ok").SetListener(delegate
		{
			CloseUI();
			CityMgr.instance.EnterCity();
		});
	}
}
