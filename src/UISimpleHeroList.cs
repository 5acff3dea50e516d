using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A team's heroes at a glance (SimpleHeroListUI): a row per hero with its name, and its level
/// and power where asked. The last hiddenCount heroes show only as hidden. Nothing is drawn, so
/// refWidget, the widget it would be placed by, is not used.
/// </summary>
public class UISimpleHeroList : XUI
{
	UISimpleHeroList()
	{
		modal = MODAL_TYPE.MODAL_WITH_DARK;
	}

	public static void ShowHeroListUI(GameObject refWidget, List<JsonTree> heros, bool showLevel, bool showPower, int hiddenCount)
	{
		UIMgr.instance.ShowUI("SimpleHeroListUI", JsonTree.Create("heros", heros, "show_level", showLevel, "show_power", showPower, "hidden_count", hiddenCount));
	}

	/// <summary>
	/// Asks the server for the actor's properties (actorInfo says which) and shows the team at
	/// the property path teamType.
	/// </summary>
	public static void QueryAndShowActorTeam(GameObject refWidget, string actorUID, JsonTree actorInfo, string teamType, bool showLevel, bool showPower, int hiddenCount)
	{
		GlobalManager.requestMgr.Request("actor/getActorInfo", JsonTree.Create("uid", actorUID, "info", actorInfo), delegate(string url, JsonTree req, string error, JsonTree res)
		{
			JsonTree actor = res.GetSubJsonTree("actor") ?? new JsonTree();
			ShowHeroListUI(refWidget, HeroController.GetTeamHeros(actor, actor.GetSubJsonTree(teamType)), showLevel, showPower, hiddenCount);
		});
	}

	protected override void OnShow(XEvent e)
	{
		base.OnShow(e);
		List<JsonTree> heros = (List<JsonTree>)e.ps.GetObject("heros");
		int shown = heros.Count - e.ps.GetInt("hidden_count");
		XList list = xWidget<XList>("list");
		list.Resize(heros.Count);
		for (int i = 0; i < heros.Count; i++)
		{
			GameObject row = list[i].gameObject;
			bool hidden = i >= shown;
			row.FindSubObject("hidden").SetActive(hidden);
			row.GetWidget<UILabel>("name").text = hidden ? "" : Localization.Get(heros[i].GetString("name"));
			row.GetWidget<UILabel>("level").text = hidden || !e.ps.GetBool("show_level") ? "" : heros[i].GetString("level");
			row.GetWidget<UILabel>("power").text = hidden || !e.ps.GetBool("show_power") ? "" : HeroController.GetCombatPower(heros[i]).ToString();
		}
	}
}
