/*
 * Shows a chase target and its league allies, with their teams, combined wm_tw and fragments, and
 * lets the player attack, abandon or ally. OnShow takes the target from the event params. If the
 * controller reports the target in cooldown, it closes on the next frame without drawing;
 * otherwise UpdateUI draws the header, the team list and the fragment button. Team rows show exact
 * level, combat power and full teams only while the target is in attack, and ranges with some
 * heroes hidden otherwise. The quit and league buttons act on m_target, then close and tell
 * WmlMainUI to resync.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UIWmlTargetDetail : XUI
{
	WmlController m_wmlCtrl;
	PropController m_propCtrl;
	/// <summary>
	/// Set on each show and read by the listeners bound once in OnStart, so those buttons act on
	/// the most recently shown target.
	/// </summary>
	JsonTree m_target;

	UIWmlTargetDetail()
    {
		isNeedGoBack = true;
		modal = MODAL_TYPE.MODAL_WITH_DARK;
    }

	protected override void OnStart()
	{
		base.OnStart();

		xButton("quit").SetListener(()=>{
			m_wmlCtrl.AbandonTarget(m_target.GetString("target_id"), new EventDelegate.Callback(()=>{
				CloseUI();
				UIMgr.instance.OnEvent("WmlMainUI", "SyncData", null);
			}));
		});
		xButton("league").SetListener(()=>{
			m_wmlCtrl.InLeagueWithTarget(m_target.GetString("target_id"), new EventDelegate.Callback(()=>{
				CloseUI();
				UIMgr.instance.OnEvent("WmlMainUI", "SyncData", null);
			}));
		});
	}

	protected override void OnShow(XEvent e)
	{
		base.OnShow(e);

		var master = GlobalManager.main_actor;
		m_wmlCtrl = master.GetWmlController();

		m_target = e.ps;

		var targetID = m_target.GetString("target_id");
		if(m_wmlCtrl.IsTargetInCD(targetID))
		{
			// Closing waits for the next frame instead of happening inside OnShow. The tip is
			// skipped for the revenge_id target.
			NextFrame((xe)=>{
				CloseUI();
				if(targetID != "revenge_id")
				{
					UIMgr.instance.ShowMessage("s_wml_trace_tip");
				}
			});
			return;
		}

		UpdateUI();
	}

	void UpdateUI()
	{
		UpdateHeader();
		UpdateTeamList();

		var leagues = m_target.GetSubJsonTree("wml.leagues");
		var fragmentsGO = GameObjectEx.FindSubObjectRecursive(gameObject, "fragments");
		// The fragments button shows only when the target has league allies. It merges the
		// controller's tempFragments by id, so a later map overwrites the same id rather than
		// adding to it: {a:2} then {a:3} gives a:3.
		if(leagues.Count > 0)
		{
			fragmentsGO.SetActive(true);

			fragmentsGO.SetListener(()=>{
				var totalFragments = new JsonTree();
				foreach(var kv in m_wmlCtrl.tempFragments)
				{
					var fragments = kv.Value as JsonTree;
					foreach(var fid in fragments)
					{
						totalFragments.SetObject(fid.Key, fid.Value);
					}
				}
				UIWmlFragments.Show(totalFragments);
			});
		}else{
			fragmentsGO.SetActive(false);
		}
	}

	float GetTotalWmTw()
	{
		// Sums the target's own wm_tw and each ally's; for example 100 plus 40 and 60 gives 200.
		var totalWmTw = 0f;
		totalWmTw += m_target.GetFloat("wml.wm_tw");
		var leagues = m_target.GetSubJsonTree("wml.leagues");
		foreach(var kv in leagues)
		{
			var ml = kv.Value as JsonTree;
			totalWmTw += ml.GetFloat("wml.wm_tw");
		}
		return totalWmTw;
	}

	JsonTree GetTotalFragments()
	{
		// League counts are added with AddInt into a clone, not into the target's own tree.
		// Example: own {x:1} and ally {x:2, y:1} give {x:3, y:1}.
		var totalFragments = m_target.GetSubJsonTree("wml.fragments").Clone();

		var leagues = m_target.GetSubJsonTree("wml.leagues");
		foreach(var kv in leagues)
		{
			var ml = kv.Value as JsonTree;
			var fragments = ml.GetSubJsonTree("wml.fragments");
			foreach(var sfkv in fragments)
			{
				totalFragments.AddInt(sfkv.Key, Convert.ToInt32(sfkv.Value));
			}
		}
		return totalFragments;
	}

	string GetTheRobotDropFragmentDesc(JsonTree fragments)
	{
		var weight = new List<float>();
		foreach(var kv in fragments)
		{
			var yijieFragmentID = kv.Key;
			var fgConfig = ConfigManager.GetConfig("yijie_fragments", yijieFragmentID);
			var w = fgConfig.GetFloat("wml_robot_item_drop_rate");
			weight.Add(w);
		}
		// Sorting puts the lowest rate first and the highest last. With no fragments the result is
		// empty; equal rates use the single-rate text, and "p" formats 0.1 as a percent.
		weight.Sort();
		if(weight.Count < 1)
		{
			return string.Empty;
		}
		var minWeight = weight[0];
		var maxWeight = weight[weight.Count - 1];
		var drop = ConfigManager.misc.GetInt("wml_robot_drop_item_count");
		if(minWeight == maxWeight)
		{
			return string.Format(Localization.Get("s_wml_robot_fragment_get_rate_1"), minWeight.ToString("p"), drop);
		}else{
			return string.Format(Localization.Get("s_wml_robot_fragment_get_rate_2"), minWeight.ToString("p"), maxWeight.ToString("p"), drop);
		}
	}

	void UpdateHeader()
	{
		var header = GameObjectEx.FindSubObjectRecursive(gameObject, "Header");

		var totalWmTw = GetTotalWmTw();

		var totalFragments = GetTotalFragments();

		header.GetWidget<UILabel>("wmTw").text = LocalizationMgr.FormatNumber(totalWmTw);
		header.GetWidget<UILabel>("nation").text = m_wmlCtrl.GetWmNationName(m_target);

		var isRobot = m_target.GetBool("is_robot");
		var fragmentsGO = GameObjectEx.FindSubObjectRecursive(header, "fragments");
		// Robots show the drop-rate range; players show the fragment count with two formula
		// factors.
		if(isRobot)
		{
			fragmentsGO.GetComponentInChildren<UILabel>().text = GetTheRobotDropFragmentDesc(totalFragments);
		}else{
			var factor1 = ConfigManager.formula.GetFloat("wml_fragment_drop_factor_1").ToString("p");
			var factor2 = ConfigManager.formula.GetFloat("wml_fragment_drop_factor_2").ToString("p");
			var fcount = m_wmlCtrl.GetFragmentCount(totalFragments).ToString();
			fragmentsGO.GetComponentInChildren<UILabel>().text = string.Format(Localization.Get("s_wml_player_fragment_get_rate"), fcount, factor1, factor2);
		}

		fragmentsGO.SetListener(()=>{
			UIWmlFragments.Show(totalFragments);
		});
	}

	void UpdateTeamList()
	{
		var leagues = m_target.GetSubJsonTree("wml.leagues");
		var xTeamList = GameObjectEx.FindSubObjectRecursive(gameObject, "teamList");
		var xl = xTeamList.GetComponent<XList>();
		// Row 0 is the target itself, followed by one row per ally in enumeration order.
		xl.Resize(leagues.Count + 1);
		var tipDescs = new List<string>();
		UIWidget teamMain = xl[0];
		UpdateTargetTeam(teamMain.gameObject, m_target);
		// The tip collects the names of undefeated entries whose combat count is above 0.
		if(!m_target.GetBool("defeat") && m_wmlCtrl.GetCombatCount(m_target) > 0)
		{
			tipDescs.Add(m_target.GetString("name"));
		}
		int index = 1;
		foreach(var kv in leagues)
		{
			var team = xl[index].gameObject;
			var league = kv.Value as JsonTree;
			var combatCount = m_wmlCtrl.GetCombatCount(league);
			if(!league.GetBool("defeat") && combatCount > 0)
			{
				tipDescs.Add(league.GetString("name"));
			}
			UpdateTargetTeam(team, league);
			index ++;
		}
		var tip = GameObjectEx.FindSubObjectRecursive(gameObject, "tip");
		if(tipDescs.Count > 0)
		{
			if(tipDescs.Count == 1)
			{
				tip.GetComponent<UILabel>().text = string.Format(Localization.Get("s_wml_can_not_get_target_fragments_tip_1"), tipDescs[0]);
			}else if(tipDescs.Count >= 2){
				tip.GetComponent<UILabel>().text = string.Format(Localization.Get("s_wml_can_not_get_target_fragments_tip_2"), tipDescs[0], tipDescs[1]);
			}
		}else{
			tip.GetComponent<UILabel>().text = string.Empty;
		}
	}

	void UpdateTargetTeam(GameObject xTeam, JsonTree ps)
	{
		var nobilityC = ConfigManager.GetConfig("nobility", ps.GetString("arena.nobility"));

		// The in-attack check runs at tap time, so it reflects the state when the row is tapped
		// rather than when it was drawn.
		xTeam.gameObject.SetListener(()=>{
			if(m_wmlCtrl.IsTargetInAttack(m_target.GetString("target_id")))
			{
				UISimpleHeroList.ShowHeroListUI(xTeam.gameObject, GetTeamHeros(ps), true, true, 0);
			}else{
				UISimpleHeroList.ShowHeroListUI(xTeam.gameObject, GetTeamHeros(ps), false, false, ConfigManager.misc.GetInt("wml_hidden_hero_count", 2));
			}
		});
		NGUIEx.SetSpriteName(xTeam.GetWidget<UISprite>("nobility"), nobilityC.GetString("icon"));
		xTeam.GetWidget<UILabel>("name").text = ps.GetString("name");
		if(m_wmlCtrl.IsTargetInAttack(m_target.GetString("target_id")))
		{
			xTeam.GetWidget<UILabel>("level").text = ps.GetString("level");
			xTeam.GetWidget<UILabel>("combatPower").text = HeroController.GetTeamCombatPower(GetTeamHeros(ps)).ToString();
		}else{
			xTeam.GetWidget<UILabel>("level").text = ps.GetString("level_l") + "~" + ps.GetString("level_r");
			var cp = HeroController.GetTeamCombatPower(GetTeamHeros(ps));
			// The range is the team power times the l and r factors: power 1000 with 0.8 and 1.2
			// shows 800~1200.
			xTeam.GetWidget<UILabel>("combatPower").text = Convert.ToInt32(ps.GetFloat("wml.defense_team_cp_l") * cp) + "~" + Convert.ToInt32(ps.GetFloat("wml.defense_team_cp_r") * cp);
		}
		xTeam.GetWidget<UILabel>("wmTw").text = LocalizationMgr.FormatNumber(ps.GetFloat("wml.wm_tw"));
		var combat = GameObjectEx.FindSubObjectRecursive(xTeam, "combat");
		var isDefeat = ps.GetBool("defeat");
		// A defeated entry gets a disabled combat button and the defeat marker, and no combat
		// listener is bound.
		combat.GetComponent<UIButton>().enabled = !isDefeat;
		GameObjectEx.FindSubObjectRecursive(xTeam, "defeat").SetActive(isDefeat);

		if(!isDefeat)
		{
			NGUIEx.SetListener(combat.GetComponent<UIButton>(), delegate() {
				// Confirming the team closes AdjustTeamUI and starts combat against this row's uid
				// under the target's id.
				UIAdjustTeam.ShowAdjustTeamUI(m_wmlCtrl.team, m_wmlCtrl.heroState, new EventDelegate.Callback(()=>{
					UIMgr.instance.CloseUI("AdjustTeamUI");
					m_wmlCtrl.StartCombat(UIAdjustTeam.GetTeam(), m_target.GetString("target_id"), ps.GetString("uid"));
				}), null);
			});
		}
	}

	public static List<JsonTree> GetTeamHeros(JsonTree ps)
	{
		var ret = new List<JsonTree>();
		// Returns an empty list when there is no defense team. Each hero is read from "hero." plus
		// the team key and gets its object config as prototype when it has none.
		var team = ps.GetSubJsonTree("wml.defense_team");
		if(team == null)
		{
			return ret;
		}
		foreach(var kv in team)
		{
			var hero = ps.GetSubJsonTree("hero."+kv.Key);
			if(hero.prototype == null)
			{
				hero.prototype = ConfigManager.GetConfig("object", hero.GetString("id"));
			}
			ret.Add(hero);
		}
		return ret;
	}

	public static void Show(JsonTree ps)
	{
		UIMgr.instance.ShowUI("WmlTargetDetailUI", ps);
	}
}
