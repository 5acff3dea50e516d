/*
 * Shows a ranking list chosen by a category tab, and caches each ranking's rows by rank name.
 * OnShow binds the tab listener, falls back to the wm_tw ranking when no tab was chosen before,
 * then calls SyncData and UpdateUI; each tab change runs that same pair. SyncData asks the server
 * for the current ranking when nothing is cached for it or the last request is over 60 seconds
 * old. Its reply stores the rows and redraws if the panel is still active.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UIWmlRank : XUI
{
	const string NATION_TOTAL_WM_TW_RANK_NAME = "nation_total_wm_tw";
	const string WM_TW_RANK_NAME = "wm_tw";
	const string YIJIE_FRAGMENTS_RANK_NAME = "yijie_fragments";
	/// <summary>
	/// Time.time of the last request sent. It is shared by all rank names, so fetching one tab
	/// restarts the 60-second window for every tab.
	/// </summary>
	float m_lastSyncTime;
	GameObject m_master;
	WmlController m_wmlCtrl;
	PropController m_propCtrl;
	string m_mainActorName;
	string m_rankName;
	/// <summary>
	/// Rows from the server keyed by rank name. Each reply replaces the whole list for its key.
	/// </summary>
	Dictionary<string, List<JsonTree>> m_rankList = new Dictionary<string, List<JsonTree>>();

	UIWmlRank()
    {
		modal = MODAL_TYPE.MODAL_WITH_DARK;
    }

	protected override void OnStart()
	{
		base.OnStart();
	}

	protected override void OnShow(XEvent e)
	{
		try{
			base.OnShow(e);

			m_master = GlobalManager.main_actor;
			m_wmlCtrl = m_master.GetWmlController();
			m_propCtrl = m_master.GetPropController();
			m_mainActorName = m_propCtrl.GetString("name");

			var category = NGUIEx.GetWidget<UIToggleEx>(gameObject, "category");
			category.SetListener(new EventDelegate.Callback(()=>{
				m_rankName = category.currentTab.name;
				SyncData();
				UpdateUI();
			}));
			// m_rankName survives between shows, so reopening the panel returns to the last tab.
			if(string.IsNullOrEmpty(m_rankName))
			{
				m_rankName = WM_TW_RANK_NAME;
			}
			category.SetTab(m_rankName, false);

			// UpdateUI runs at once so any cached rows are drawn without waiting; if a request
			// went out, its reply redraws again.
			SyncData();
			UpdateUI();
		}catch(Exception err)
		{
			GlobalManager.LogException(err);
		}
	}

	List<JsonTree> GetRankData()
	{
		List<JsonTree> ret;
		// Null means this ranking was never fetched: UpdateUI then draws nothing and SyncData
		// forces a request.
		if(m_rankList.TryGetValue(m_rankName, out ret))
		{
			return ret;
		}else{
			return null;
		}
	}

	void UpdateUI()
	{
		try{
			var rankList = GetRankData();
			if(rankList == null)
			{
				return;
			}
			var list = this.xWidget<XList>("RankList");
			// One list row per server row; a null entry is skipped and its row keeps whatever it
			// showed before.
			list.Resize(rankList.Count);

			for(var i=0; i<list.count; i++)
			{
				var panel = list[i];
				var info = rankList[i];
				if(info == null)
				{
					continue;
				}
				// Rank numbers come from list position, so the server's row order is the ranking.
				panel.GetWidget<XRankNo>("rankNo").SetNo(i + 1);
				var nationName = NationMgr.instance.GetNationName(info.GetString("nation_id"));
				string icon;
				// The nation ranking takes its icon from the row; player rankings look it up in
				// the nobility config, passing 1 as the default nobility.
				if(m_rankName == NATION_TOTAL_WM_TW_RANK_NAME)
				{
					icon = info.GetString("icon");
				}else{
					var nobility = info.GetInt("arena.nobility", 1);
					var nobilityConfig = ConfigManager.GetConfig("nobility", nobility);
					icon = nobilityConfig.GetString("icon");
				}
				NGUIEx.SetSpriteName(panel.GetWidget<UISprite>("icon"), icon);

				var displayName = info.GetString("name");
				if(m_rankName == NATION_TOTAL_WM_TW_RANK_NAME)
				{
					displayName = nationName;
				}
				var name = panel.GetWidget<UILabel>("name");
				var infoLabel = panel.GetWidget<UILabel>("info");
				NGUIEx.SetTextKey(name, displayName);
				// In player rankings the main actor's row is yellow by name match, and robots show
				// the yijie nation label instead of a nation name.
				if(m_rankName != NATION_TOTAL_WM_TW_RANK_NAME)
				{
					if(displayName == m_mainActorName)
					{
						name.color = XColorTable.NameToColor("yellow");
					}else{
						name.color = XColorTable.NameToColor("white");
					}

					if(info.GetBool("is_robot"))
					{
						nationName = Localization.Get("s_nation_yijie");
					}
					infoLabel.text = nationName;
				}else{
					infoLabel.text = Localization.Get("s_nation_power") + ":" + NationMgr.instance.GetNationPower(info.GetString("nation_id"));
				}

				var wmTwXObject = GameObjectEx.FindSubObject(panel.gameObject, WM_TW_RANK_NAME);
				var yjFragmentCountXObject = GameObjectEx.FindSubObject(panel.gameObject, "fragments_count");

				// The fragments ranking shows a count and hides the wm_tw score; the other
				// rankings do the reverse.
				if(m_rankName == YIJIE_FRAGMENTS_RANK_NAME)
				{
					wmTwXObject.SetActive(false);
					yjFragmentCountXObject.SetActive(true);
					yjFragmentCountXObject.GetComponentInChildren<UILabel>().text = " X " + info.GetString("fragments_count");
				}else{
					wmTwXObject.SetActive(true);
					wmTwXObject.GetComponentInChildren<UILabel>().text = LocalizationMgr.FormatNumber(info.GetFloat(WM_TW_RANK_NAME));
					yjFragmentCountXObject.SetActive(false);
				}

				panel.gameObject.SetListener(()=>{
					UISimpleHeroList.QueryAndShowActorTeam(panel.gameObject, info.GetString("uid"), JsonTree.Create("wml", true), "wml.defense_team", true, true, 0);
				});
			}

			// The my_info text is chosen per rank name; an unknown name leaves the label as it
			// was.
			if(m_rankName == NATION_TOTAL_WM_TW_RANK_NAME)
			{
				xLabel("my_info").text = m_wmlCtrl.nationWmTwRankDesc;
			}else if (m_rankName == WM_TW_RANK_NAME) {
				xLabel("my_info").text = m_wmlCtrl.wmTwRankDesc;
			}else if (m_rankName == YIJIE_FRAGMENTS_RANK_NAME) {
				xLabel("my_info").text = m_wmlCtrl.yjFragmentRankDesc;
			}

			gameObject.GetWidget<UIScrollView>("panel").ResetPosition();
		}catch(Exception e){
			GlobalManager.LogException(e);
		}
	}

	void SyncData()
	{
		var mustSync = false;
		// Example: last request at 100s and the tab already cached, so a switch at 130s sends
		// nothing, while a switch at 161s fetches again.
		if(GetRankData() == null || Time.time - m_lastSyncTime > 60)
		{
			mustSync = true;
		}
		if(mustSync)
		{
			m_lastSyncTime = Time.time;
			GlobalManager.requestMgr.Request("wml/getRankList", JsonTree.Create(
				"rank_name", m_rankName
			), (url, req, error, ret)=>{
				// The key comes from the echoed request, not m_rankName, so a reply that arrives
				// after a tab change still fills its own slot.
				if(m_rankList.ContainsKey(req.GetString("rank_name")))
				{
					m_rankList[req.GetString("rank_name")] = ret.GetSubJsonTreeList("rank");
				}else{
					m_rankList.Add(req.GetString("rank_name"), ret.GetSubJsonTreeList("rank"));
				}
				if(IsActive())
				{
					UpdateUI();
				}
			}, true);
		}
	}
}
