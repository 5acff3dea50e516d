/// <summary>
/// The tutorial guide: a guide step is running while one of its screens shows.
/// </summary>
public class GuideMgr
{
	static readonly string[] s_guideUIs = { "GuideClickUI", "GuideDialogUI", "HeroDialogUI" };

	public bool IsInGuide()
	{
		foreach (string ui in s_guideUIs)
		{
			if (UIMgr.instance.IsUIActive(ui)) return true;
		}
		return false;
	}
}
