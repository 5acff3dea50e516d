/// <summary>
/// The screen that shows a hero's quality going up.
/// </summary>
public class UIHeroQualityLevelup : XUI
{
	public static void Show(JsonTree hero, int oldQuality, int oldSubQuality, int newQuality, int newSubQuality)
	{
		UIMgr.instance.ShowUI("HeroQualityLevelupUI", JsonTree.Create("hero", hero, "old_quality", oldQuality,
			"old_sub_quality", oldSubQuality, "new_quality", newQuality, "new_sub_quality", newSubQuality));
	}
}
