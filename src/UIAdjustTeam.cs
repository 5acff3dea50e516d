using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The team screen (AdjustTeamUI): the player's heroes with their power, those in the team
/// marked. Tapping a hero puts it in or takes it out of the team; the team holds at most misc
/// "max_team_hero_count" heroes, and a hero whose state has no "hp" left cannot join. OK calls
/// onOK with the team chosen (GetTeam), which must not be empty; Cancel closes and calls onCancel.
/// </summary>
public class UIAdjustTeam : XUI
{
	static JsonTree s_team = new JsonTree();
	static JsonTree s_heroState = new JsonTree();
	static EventDelegate.Callback s_onOK;
	static EventDelegate.Callback s_onCancel;

	UIAdjustTeam()
	{
		modal = MODAL_TYPE.MODAL_WITH_DARK;
	}

	public static void ShowAdjustTeamUI(JsonTree team, JsonTree heroState, EventDelegate.Callback onOK, EventDelegate.Callback onCancel)
	{
		s_team = team != null ? team.Clone() : new JsonTree();
		s_heroState = heroState ?? new JsonTree();
		s_onOK = onOK;
		s_onCancel = onCancel;
		UIMgr.instance.ShowUI("AdjustTeamUI");
	}

	/// <summary>
	/// The team chosen: a tree keyed by hero uid.
	/// </summary>
	public static JsonTree GetTeam()
	{
		return s_team;
	}

	protected override void OnStart()
	{
		xButton("ok").SetListener(delegate()
		{
			if (s_team.Count < 1)
			{
				UIMgr.instance.ShowMessage("s_no_enough_team_hero");
				return;
			}
			if (s_onOK != null) s_onOK();
		});
		xButton("cancel").SetListener(delegate()
		{
			CloseUI();
			if (s_onCancel != null) s_onCancel();
		});
	}

	protected override void OnShow(XEvent e)
	{
		base.OnShow(e);
		UpdateUI();
	}

	static bool IsDead(string heroUID)
	{
		return s_heroState.GetFloat(heroUID + ".hp", 1) <= 0;
	}

	void UpdateUI()
	{
		JsonTree heros = GlobalManager.main_actor.GetPropController().GetSubJsonTree("hero") ?? new JsonTree();
		XList list = xWidget<XList>("heroList");
		list.Resize(heros.Count);
		int i = 0;
		foreach (KeyValuePair<string, object> kv in heros)
		{
			string uid = kv.Key;
			JsonTree hero = (JsonTree)kv.Value;
			GameObject row = list[i++].gameObject;
			if (hero.prototype == null) hero.prototype = ConfigManager.GetConfig("object", hero.GetString("id"));
			row.GetWidget<UILabel>("name").text = Localization.Get(hero.GetString("name"));
			row.GetWidget<UILabel>("power").text = HeroController.GetCombatPower(hero).ToString();
			row.FindSubObject("selected").SetActive(s_team.ContainsKey(uid));
			row.FindSubObject("dead").SetActive(IsDead(uid));
			row.SetListener(delegate()
			{
				if (s_team.ContainsKey(uid))
					s_team.Remove(uid);
				else if (IsDead(uid))
					return;
				else if (s_team.Count >= ConfigManager.misc.GetInt("max_team_hero_count"))
					UIMgr.instance.ShowMessage("s_team_is_full");
				else
					s_team.SetSubJsonTree(uid, new JsonTree());
				UpdateUI();
			});
		}
	}
}
