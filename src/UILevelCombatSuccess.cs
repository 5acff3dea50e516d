using System.Collections.Generic;

/// <summary>
/// The result screen of a won cave or mainline level and of an arena fight (ArenaRewardUI, shown
/// with the server's reply): the rewards, a line each (resources, then the items of "item_list"),
/// and the names of the team's heroes; "ok" goes back to the city.
/// </summary>
public class UILevelCombatSuccess : XUI
{
	public static void ShowCombatLevelSuccessUI(string levelType, JsonTree rewards, JsonTree team)
	{
		UIMgr.instance.ShowUI("LevelCombatSuccessUI", JsonTree.Create("level_type", levelType, "rewards", rewards ?? new JsonTree(), "team", team ?? new JsonTree()));
	}

	protected override void OnStart()
	{
		xButton("ok").SetListener(delegate
		{
			CloseUI();
			CityMgr.instance.EnterCity();
		});
	}

	protected override void OnShow(XEvent e)
	{
		base.OnShow(e);
		JsonTree rewards = e.ps.GetSubJsonTree("rewards") ?? new JsonTree();
		List<string> lines = new List<string>();
		foreach (KeyValuePair<string, object> kv in rewards)
		{
			if (kv.Key != "item_list") lines.Add(Localization.Get("s_res_" + kv.Key) + " +" + kv.Value);
		}
		UIFlowTip.AddItemLines(lines, rewards);
		xWidget<XList>("rewards").SetTexts(lines);

		lines.Clear();
		HeroController heroCtrl = GlobalManager.main_actor.GetHeroController();
		foreach (KeyValuePair<string, object> kv in e.ps.GetSubJsonTree("team") ?? new JsonTree())
		{
			JsonTree hero = heroCtrl.GetHeroByUID(kv.Key);
			JsonTree config = hero != null ? ConfigManager.GetConfig("object", hero.GetString("id")) : null;
			if (config != null) lines.Add(Localization.Get(config.GetString("name")));
		}
		xWidget<XList>("team").SetTexts(lines);
	}
}
