/*
 * Lists the open nations of one mainland in pages and lets the player pick one. OnShow reads the
 * page size, the mainland id and its config, and the callback. UpdateUI then fills the mainland
 * header and builds one tab per page. Choosing a tab shows that page's slice of the nation list.
 * Tapping a nation checks with NationMgr that it can be entered and asks for confirmation.
 * Confirming stores the choice in PlayerPrefs, closes the screen and runs the callback. Back and
 * escape return to the mainland screen with the same callback.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;

public class UISelectNation : XUI
{
    JsonTree m_mainlandCfg;
    string m_mainlandID;
    /// <summary>
    /// m_nationEachPageCount is the number of nations per page, read from misc config with a
    /// default of 10.
    /// </summary>
    int m_nationEachPageCount;
    EventDelegate.Callback m_cb;

    UISelectNation()
    {
        uiType = UI_TYPE.FULL_SCREEN;
    }

    protected override void OnStart()
    {
        base.OnStart();

        xButton("Back").SetListener(delegate()
        {
            UISelectMainland.Show(m_cb);
        });
    }


    protected override void OnShow(XEvent e)
    {
        base.OnShow(e);

        m_nationEachPageCount = ConfigManager.misc.GetInt("nation_each_page_count", 10);
        m_mainlandID = e.ps.GetString("mainland_id");
        m_mainlandCfg = ConfigManager.GetConfig("mainland", m_mainlandID);
        m_cb = e.ps.GetObject("cb") as EventDelegate.Callback;

        UpdateUI();
    }

    void UpdateUI()
    {
        var nationList = NationMgr.instance.GetNationList(m_mainlandID, false, true);
        UpdateMainlandInfo();
        UpdateNationAreaList(nationList);
    }

    void UpdateMainlandInfo()
    {
        UILabel xMainlandNameUI = this.xWidget<UILabel>("MainlandName");
        UILabel xMainlandDescUI = this.xWidget<UILabel>("MainlandDesc");
        UISprite xMainlandIconUI = this.xWidget<UISprite>("MainlandIcon");

        xMainlandNameUI.SetTextKey(m_mainlandCfg.GetString("name"));
        xMainlandDescUI.SetTextKey(m_mainlandCfg.GetString("desc"));
        xMainlandIconUI.SetSpriteName(m_mainlandCfg.GetString("icon"));
    }

    /// <summary>
    /// beginOrderIdx and endOrderIdx are inclusive, zero-based positions in nationList. The UI list
    /// is resized to that span and scrolled back to its start. The whole list is walked so that
    /// orderIdx keeps counting positions, and entries outside the span are skipped.
    /// </summary>
    void UpdateNationList(List<JsonTree> nationList, int beginOrderIdx, int endOrderIdx)
    {
        XList xNationListUI = this.xWidget<XList>("NationList");
        xNationListUI.Resize(endOrderIdx - beginOrderIdx + 1);
        UIScrollView scrollView = this.xWidget<UIScrollView>("NationListPanel");
        scrollView.ResetPosition();
        int orderIdx = 0;
        foreach (JsonTree nation in nationList)
        {
            // 不显示在指定区间外的国家
            if (!(orderIdx >= beginOrderIdx && orderIdx <= endOrderIdx)) 
            {
                ++orderIdx;
                continue;
            }
            JsonTree cfg = nation;
            int nationPower = cfg.GetInt("nation_power");
            int level = cfg.GetInt("level", 1);
            bool isOpen = cfg.GetBool("is_open");
            DateTime openTime = cfg.GetTime("open_time");
            DateTime pre_show_time = cfg.GetTime("pre_show_time");

            string nationName = Localization.Get(cfg.GetString("name"));
            string nationID = cfg.GetString("nation_id");

            // A position maps to a row by subtracting the page start. With begin 10, the nation at
            // position 12 fills row 2.
            UIWidget nationWidget = xNationListUI[orderIdx-beginOrderIdx];
            UnityEngine.GameObject xNationIcon = GameObjectEx.FindSubObjectRecursive(nationWidget.gameObject, "Icon");
            UnityEngine.GameObject xIconBorder = GameObjectEx.FindSubObjectRecursive(nationWidget.gameObject, "IconBorder");
            UnityEngine.GameObject xLockIcon = GameObjectEx.FindSubObjectRecursive(nationWidget.gameObject, "LockIcon");
            UnityEngine.GameObject xNationInfo = GameObjectEx.FindSubObjectRecursive(nationWidget.gameObject, "info");
            // A nation that is not open still takes a row, but that row is hidden.
            if (isOpen)
            {
                nationWidget.gameObject.SetActive(true);
                xNationIcon.GetComponent<UISprite>().SetSpriteName(cfg.GetString("icon"));
                xIconBorder.GetComponent<UISprite>().SetSpriteName(cfg.GetString("border"));
                xLockIcon.SetActive(false);
                xNationInfo.SetActive(true);
                UILabel xStatusLabelUI = xNationInfo.GetComponentInChildren<UILabel>();
                string statusColor = cfg.GetString("font_color");
                string status = cfg.GetString("status");
                // 状态相关
                if (!string.IsNullOrEmpty(status))
                {
                    // "hot", "new" and "full" get their own caption and colour. An empty or
                    // unrecognised status hides the info block.
                    if (status == "hot")
                    {
                        xStatusLabelUI.SetTextKey("s_btn_hot_nation");
                        xStatusLabelUI.color = XColorTable.NameToColor("orange");
                    }
                    else if (status == "new")
                    {
                        xStatusLabelUI.SetTextKey("s_btn_new_nation");
                        xStatusLabelUI.color = XColorTable.NameToColor("green");
                    }
                    else if (status == "full")
                    {
                        xStatusLabelUI.SetTextKey("s_btn_full_nation");
                        xStatusLabelUI.color = XColorTable.NameToColor("red");
                    }
                    else
                    {
                        xNationInfo.SetActive(false);
                    }
                }
                else
                {
                    xNationInfo.SetActive(false);
                }

                // A nation whose open time is still ahead of server time always shows the pre-open
                // caption in white, even if its status hid the block or gave it another caption.
                if (openTime > GlobalManager.serverUTCTime)
                {
                    // 隐藏功能国家
                    xNationInfo.SetActive(true);
                    xStatusLabelUI.SetTextKey("s_btn_pre_nation");
                    xStatusLabelUI.color = XColorTable.NameToColor("white");
                }

                // A configured font_color overrides whichever colour the status or the pre-open
                // check chose, but only while the block is visible.
                if (xNationInfo.activeSelf && !string.IsNullOrEmpty(statusColor))
                {
                    xStatusLabelUI.color = XColorTable.NameToColor(statusColor);
                }

                string king_name = cfg.GetString("king_name");
                if (!string.IsNullOrEmpty(king_name))
                {
                    nationWidget.GetWidget<XTitleLable>("King").SetText(king_name);
                }
                else
                {
                    nationWidget.GetWidget<XTitleLable>("King").SetText(Localization.Get("s_nation_has_not_king"));
                }
                // The growth stage name is looked up by the nation's level, which defaults to 1
                // when missing.
                JsonTree nation_grow_cfg = ConfigManager.GetConfig("nation_grow", level);
                nationWidget.GetWidget<UILabel>("GrowName").SetTextKey(nation_grow_cfg.GetString("name"));
                nationWidget.GetWidget<XTitleLable>("NationPower").SetText(LocalizationMgr.FormatNumber(nationPower));
                nationWidget.GetWidget<UILabel>("Name").SetTextKey(cfg.GetString("name"));
                nationWidget.GetWidget<UILabel>("ID").text = nationID;

                nationWidget.GetComponent<UIButton>().SetListener(delegate() 
                {
                    // The confirmation box only appears if IsCanEnterNation calls back. The chosen
                    // nation's name is localized once, before the delegates are created.
                    NationMgr.instance.IsCanEnterNation(nationID, delegate() 
                    {
                        string prompt = string.Format(Localization.Get("s_make_sure_select_nation"), nationName);
                        UIMgr.instance.ShowMessageBox(prompt, MessageBoxMode.OK_CANCEL, delegate(JsonTree ps)
                        {
                            if (ps.GetInt("btnIndex") == 1)
                            {
                                // Button index 1 is the confirming button here. The mainland and
                                // nation ids are saved to PlayerPrefs before the screen closes and
                                // the callback runs.
                                PlayerPrefs.SetString("mainland_id", m_mainlandID);
                                PlayerPrefs.SetString("nation_id", nationID);
                                CloseUI();
                                if (m_cb != null)
                                    m_cb();
                            }
                        });
                    });
                });
            }
            else
            {
                nationWidget.gameObject.SetActive(false);
            }
            orderIdx++;
        }
    }

    void UpdateNationAreaList(List<JsonTree> nationList)
    {
        // The page count rounds up. For example, 23 nations at 10 per page give 3 tabs labelled
        // "1-10", "11-20" and "21-30", and the label's end is not capped at the real count.
        int NationAreaCount = Mathf.CeilToInt(nationList.Count * 1.0f / m_nationEachPageCount);
        XList xNationAreaListUI = this.xWidget<XList>("NationAreaList");

        xNationAreaListUI.Resize(NationAreaCount);
        for (int i = 0; i < NationAreaCount; ++i)
        {
            int beginIndex = i * m_nationEachPageCount + 1;
            int endIndex = (i + 1) * m_nationEachPageCount;
            UnityEngine.GameObject gm = xNationAreaListUI[i].GetComponentInChildren<UILabel>().gameObject;
            gm.GetComponent<UILabel>().text = beginIndex.ToString() + "-" + endIndex.ToString();
        }

        UIToggleEx xNationAreaTab = this.xWidget<UIToggleEx>("NationAreaList");
        xNationAreaTab.SetListener(delegate() 
        {
            int index = System.Convert.ToInt32(xNationAreaTab.currentTab.name);
            int beginIndex = index * m_nationEachPageCount;
            // The last page is capped at the final nation. For tab 2 with 23 nations, begin is 20
            // and end is min(29, 22) = 22.
            int endIndex = Mathf.Min((index + 1) * m_nationEachPageCount - 1, nationList.Count - 1);
            UpdateNationList(nationList, beginIndex, endIndex);
        });

        // With no nations no tab is selected, so the nation list is never filled for this
        // mainland.
        if (NationAreaCount > 0)
        {
            xNationAreaTab.SetTab("0");
        }
    }

    protected override void OnClose(XEvent e)
    {
        base.OnClose(e);
        //向引导下达结束指示
        UIMgr.instance.CloseUI("GuideClickUI");
    }

    /// <summary>
    /// Escape acts like the Back button and reopens mainland selection with the stored callback.
    /// </summary>
    public override void OnEscape()
    {
        UISelectMainland.Show(m_cb);
    }

    [ContextMenu("Test")]
    void Test()
    {
        Show();
    }

    static public void Show()
    {
        UIMgr.instance.ShowUI("SelectNationUI");
    }
}
