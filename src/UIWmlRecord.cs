/*
 * Shows the main actor's battle reports and pending league requests under two tabs. The static
 * Show fetches the reports and opens the panel with the reply, and OnShow keeps that reply's
 * reports list. OnShow then binds the tab listener and defaults to the report tab. UpdateUI
 * refreshes the guide marker and draws either UpdateReport or UpdateInLeague; each of these
 * activates its own panel and hides the other. Row actions such as revenge, taking power, agreeing
 * or refusing call the controller, and their callbacks redraw through UpdateUI.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UIWmlRecord : XUI
{
	GameObject m_master;
	WmlController m_wmlCtrl;
	ExploreController m_exploreCtrl;
	ArenaController m_arenaCtrl;
	PropController m_propCtrl;
	GuideController m_guideCtrl;
	/// <summary>
	/// Reports from the reply passed to OnShow. UpdateReport draws them in reverse stored order.
	/// </summary>
	List<JsonTree> m_myReports;
	string m_tabName;

	UIWmlRecord()
    {
		isNeedGoBack = false;
		modal = MODAL_TYPE.MODAL_WITH_DARK;
    }

	protected override void OnShow(XEvent e)
	{
		base.OnShow(e);

		m_master = GlobalManager.main_actor;
		m_exploreCtrl = m_master.GetExploreController();
		m_arenaCtrl = m_master.GetArenaController();
		m_propCtrl = m_master.GetPropController();
		m_wmlCtrl = m_master.GetWmlController();
		m_guideCtrl = m_master.GetGuideController();
		m_myReports = e.ps.GetSubJsonTreeList("reports");

		var category = NGUIEx.GetWidget<UIToggleEx>(gameObject, "category");
		category.SetListener(new EventDelegate.Callback(()=>{
			m_tabName = category.currentTab.name;
			UpdateUI();
		}));

		// m_tabName survives between shows, so reopening the panel returns to the last tab.
		if(string.IsNullOrEmpty(m_tabName))
		{
			m_tabName = "report";
		}
		category.SetTab(m_tabName, false);

		UpdateUI();
	}

	void UpdateUI()
	{
		// The in_league guide marker is recomputed on every redraw, so it follows guide state
		// after league actions.
		NGUIEx.SetGuidePoint(GameObjectEx.FindSubObjectRecursive(gameObject, "in_league"), m_guideCtrl.IsNeedHandle("wml.requset"));
		if(m_tabName == "report")
		{
			UpdateReport();
		}else{
			UpdateInLeague();
		}
	}

	void UpdateReport()
	{
		var reportPanel = GameObjectEx.FindSubObjectRecursive(gameObject, "report_panel");
		var leaguePanel = GameObjectEx.FindSubObjectRecursive(gameObject, "in_league_panel");
		reportPanel.SetActive(true);
		leaguePanel.SetActive(false);

		var myUID = m_master.GetPropController().GetString("uid");
		var revengeFragmentCount = ConfigManager.misc.GetInt("wml_revenge_fragment_count");

		var xr = reportPanel.GetComponentInChildren<XList>();
		xr.Resize(m_myReports.Count);
		int index = 0;
		// The index walks rows forward while i walks reports backward. With 3 reports, row 0 shows
		// report 2 and row 2 shows report 0.
		for (int i = m_myReports.Count - 1; i >= 0; --i)
		{
			UIWidget panel = xr[index ++];

			JsonTree rec = m_myReports[i];
			var time = rec.GetTime("time");
			panel.GetWidget<UILabel>("time").text = time.ToShortDateString() + " " + time.ToShortTimeString();
			var wmlPowerGO = GameObjectEx.FindSubObjectRecursive(panel.gameObject, "wmlPower");
			var revengeGO = GameObjectEx.FindSubObjectRecursive(panel.gameObject, "revenge");
			// Both buttons are hidden first on every pass, because rows are reused and an earlier
			// pass may have shown them.
			wmlPowerGO.SetActive(false);
			revengeGO.SetActive(false);

			JsonTree targetPs = null;
			var targetTeam = (List<JsonTree>)null;
			var isRevenge = rec.GetBool("is_revenge");

			// There are four cases: success or failure, crossed with whether the main actor
			// attacked (a_uid matches) or defended. The attacker view shows the opponent's defense
			// team; the defender view shows the attacker's wml.team. The is_revenge flag swaps in
			// the revenge text key.
			if(rec.GetString("result") == "success")
			{
				// The fragment count is used only by the success texts, as the third format
				// argument.
				var fragmentsCount = rec.GetSubJsonTree("fragments").GetIDCountObjCount();
				if(rec.GetString("a_uid") == myUID)
				{
					targetPs = rec.GetSubJsonTree("b_player");
					targetTeam = HeroController.GetTeamHeros(targetPs, targetPs.GetSubJsonTree("wml.defense_team"));

					var descKey = "s_wml_report_1_success_desc";
					if(isRevenge)
					{
						descKey = "s_wml_report_1_revenge_success_desc";
					}
					panel.GetWidget<UILabel>("desc").text = string.Format(
						Localization.Get(descKey),
						rec.GetString("b_name"),
						m_wmlCtrl.GetWmNationName(rec.GetString("b_nation_id"), rec.GetBool("b_is_robot")),
						fragmentsCount
					);

					panel.gameObject.SetListener(()=>{
						UISimpleHeroList.ShowHeroListUI(panel.gameObject, targetTeam, true, true, 0);
					});
				}else{
					targetPs = rec.GetSubJsonTree("a_player");
					targetTeam = HeroController.GetTeamHeros(targetPs, targetPs.GetSubJsonTree("wml.team"));

					var descKey = "s_wml_report_2_success_desc";
					if(isRevenge)
					{
						descKey = "s_wml_report_2_revenge_success_desc";
					}
					panel.GetWidget<UILabel>("desc").text = string.Format(
						Localization.Get(descKey),
						rec.GetString("a_name"),
						m_wmlCtrl.GetWmNationName(rec.GetString("a_nation_id"), rec.GetBool("a_is_robot")),
						fragmentsCount
					);


					// Only when someone else attacked successfully can the row offer revenge and a
					// power claim, each gated by its own controller check for this report.
					if(m_wmlCtrl.IsCanRevenge(rec))
					{
						revengeGO.SetActive(true);
						revengeGO.SetListener(()=>{
							m_wmlCtrl.Revenge(rec, new EventDelegate.Callback(()=>{
								// After a revenge the main WML panel is told to refresh as well,
								// then this panel redraws.
								UIMgr.instance.OnEvent("WmlMainUI", "UpdateUI", null);
								UpdateUI();
							}));
						});
					}

					if(m_wmlCtrl.IsCanTakeWmlPower(rec))
					{
						wmlPowerGO.SetActive(true);
						wmlPowerGO.GetComponentInChildren<UILabel>().text = "X " + ConfigManager.formula.GetString("wml_add_wml_power");
						wmlPowerGO.SetListener(()=>{
							m_wmlCtrl.TakeWmlPower(rec, new EventDelegate.Callback(()=>{
								UpdateUI();
							}));
						});
					}

					panel.gameObject.SetListener(()=>{
						// Here the attacker's team is shown with wml_hidden_hero_count heroes
						// hidden, passing 2 as the default. Every failure row shows the full team
						// instead.
						UISimpleHeroList.ShowHeroListUI(panel.gameObject, targetTeam, false, false, ConfigManager.misc.GetInt("wml_hidden_hero_count", 2));
					});
				}
			}else{
				if(rec.GetString("a_uid") == myUID)
				{
					targetPs = rec.GetSubJsonTree("b_player");
					targetTeam = HeroController.GetTeamHeros(targetPs, targetPs.GetSubJsonTree("wml.defense_team"));

					var descKey = "s_wml_report_1_fail_desc";
					if(isRevenge)
					{
						descKey = "s_wml_report_1_revenge_fail_desc";
					}
					panel.GetWidget<UILabel>("desc").text = string.Format(
						Localization.Get(descKey),
						rec.GetString("b_name"),
						m_wmlCtrl.GetWmNationName(rec.GetString("b_nation_id"), rec.GetBool("b_is_robot"))
					);
				}else{
					targetPs = rec.GetSubJsonTree("a_player");
					targetTeam = HeroController.GetTeamHeros(targetPs, targetPs.GetSubJsonTree("wml.team"));


					var descKey = "s_wml_report_2_fail_desc";
					if(isRevenge)
					{
						descKey = "s_wml_report_2_revenge_fail_desc";
					}
					panel.GetWidget<UILabel>("desc").text = string.Format(
						Localization.Get(descKey),
						rec.GetString("a_name"),
						m_wmlCtrl.GetWmNationName(rec.GetString("a_nation_id"), rec.GetBool("a_is_robot"))
					);
				}
				panel.gameObject.SetListener(()=>{
					UISimpleHeroList.ShowHeroListUI(panel.gameObject, targetTeam, true, true, 0);
				});
			}
		}
	}

	void UpdateInLeague()
	{
		var reportPanel = GameObjectEx.FindSubObjectRecursive(gameObject, "report_panel");
		var leaguePanel = GameObjectEx.FindSubObjectRecursive(gameObject, "in_league_panel");
		reportPanel.SetActive(false);
		leaguePanel.SetActive(true);

		var xl = leaguePanel.GetComponentInChildren<XList>();
		// The list is sized for both maps together: leaguesRequest entries fill the first rows and
		// myLeaguesRequest entries follow, continuing the same index.
		xl.Resize(m_wmlCtrl.leaguesRequest.Count + m_wmlCtrl.myLeaguesRequest.Count);

		var index = 0;
		foreach(var kv in m_wmlCtrl.leaguesRequest)
		{
			JsonTree league = kv.Value as JsonTree;

			var xin = xl[index].gameObject;
			xin.GetWidget<UILabel>("time").text = league.GetTime("time").ToShortDateString();
			xin.GetWidget<UILabel>("desc").text = string.Format(Localization.Get("s_request_in_league_with_you"), league.GetString("name"));
			xin.gameObject.SetListener(()=>{
				// The team is built when the row is tapped, from the request entry's defense team.
				var team = HeroController.GetTeamHeros(league, league.GetSubJsonTree("wml.defense_team"));
				UISimpleHeroList.ShowHeroListUI(xin, team, true, true, 0);
			});
			var agree = GameObjectEx.FindSubObjectRecursive(xin, "agree");
			var refuse = GameObjectEx.FindSubObjectRecursive(xin, "refuse");
			// Only leaguesRequest rows get agree and refuse buttons; each answers by uid and
			// redraws. The second loop hides these buttons on its rows.
			agree.SetActive(true);
			refuse.SetActive(true);
			agree.SetListener(()=>{
				m_wmlCtrl.AgreeInLeagueWithTarget(league.GetString("uid"), new EventDelegate.Callback(()=>{
					UpdateUI();
				}));
			});
			refuse.SetListener(()=>{
				m_wmlCtrl.RefuseInLeagueWithTarget(league.GetString("uid"), new EventDelegate.Callback(()=>{
					UpdateUI();
				}));
			});

			index += 1;
		}

		foreach(var kv in m_wmlCtrl.myLeaguesRequest)
		{
			JsonTree league = kv.Value as JsonTree;

			var xin = xl[index].gameObject;
			xin.GetWidget<UILabel>("time").text = league.GetTime("time").ToShortDateString();
			xin.GetWidget<UILabel>("desc").text = string.Format(Localization.Get("s_request_in_league_with_someone"), league.GetString("name"));
			xin.gameObject.SetListener(()=>{
				var team = HeroController.GetTeamHeros(league, league.GetSubJsonTree("wml.defense_team"));
				UISimpleHeroList.ShowHeroListUI(xin, team, true, true, 0);
			});
			var agree = GameObjectEx.FindSubObjectRecursive(xin, "agree");
			var refuse = GameObjectEx.FindSubObjectRecursive(xin, "refuse");
			agree.SetActive(false);
			refuse.SetActive(false);

			index += 1;
		}
	}

	static public void Show()
	{
		try{
			// The panel opens only in the reply callback, with the whole reply as event params
			// that OnShow reads through e.ps. The try covers sending the request, not the
			// callback.
			GlobalManager.requestMgr.Request("/wml/getMyReports", new JsonTree(), (string url, JsonTree req, string error, JsonTree ret)=>{
				UIMgr.instance.ShowUI("WmlRecordUI", ret);
			}, true);
		}catch(Exception e)
		{
			GlobalManager.LogException(e);
		}
	}
}
