/*
 * Shows a handbook of collectable items. A row of type tabs selects a type, and subtype buttons
 * are filled from "hand_book" config entries of that type. The selected subtype's items are listed
 * nine per page with lock state, and three reward boxes plus a progress bar are shown. OnShow
 * resets to type "1", rebuilds the buttons and listens for "actor.handbook" guide events to
 * refresh the guide points on tabs and buttons. Changing type clears the subtype and calls
 * InitSubtypeButtons, which always reloads page 0.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 显示玩家可以拥有的所有道具
/// </summary>
public class UIHandbook : XUI
{
    /// <summary>
    /// Items per page; the page maths in UpdateHandbook depends on it.
    /// </summary>
    const int HAND_PAGE_SIZE = 9;
    private UIToggleEx m_typeTab;
    private UIToggleEx m_subTypeTab;
    private string m_currentType = string.Empty;
    private string m_currentSubType = string.Empty;

    /// <summary>
    /// Written by UpdateHandbook and read by the prev and next listeners, which page within
    /// 0..m_maxPageNo.
    /// </summary>
    private int m_pageNo;
    private int m_maxPageNo;
    private GuideController m_guideCtrl;

    private UIHandbook()
    {
        modal = XUI.MODAL_TYPE.MODAL_WITH_DARK;
        isNeedGoBack = true;
    }

    protected override void OnStart()
    {
        base.OnStart();
        // A failure while looking up the tabs is logged instead of thrown.
        try
        {
            m_typeTab = xWidget<UIToggleEx>("type_category");
            m_subTypeTab = xWidget<UIToggleEx>("sub_type_category");
            m_typeTab.SetListener(() =>
            {
                // The tab's object name is the type string, and it is compared with each config
                // entry's "type".
                m_currentType = m_typeTab.currentTab.name;
                m_currentSubType = string.Empty;
                InitSubtypeButtons();
            });
        }
        catch (System.Exception ex)
        {
            GlobalManager.LogException(ex);
        }
    }

    protected override void OnShow(XEvent e)
    {
        base.OnShow(e);
        m_guideCtrl = GlobalManager.main_actor.GetGuideController();
        m_currentType = "1";
        m_currentSubType = string.Empty;
        // Each show starts at type "1" with no subtype, so InitSubtypeButtons selects the first
        // subtype button.
        m_typeTab.SetTab(m_currentType, false);
        UpdateUI();

        m_guideCtrl.SetEventListener("actor.handbook", this, (xe) =>
            {
                UpdateGuidePointState();
            });
        UpdateGuidePointState();
    }

    private void UpdateUI()
    {
        InitSubtypeButtons();
    }

    private void UpdateGuidePointState()
    {
        // Children of the type tab are named by type string, so the guide key becomes
        // "actor.handbook.box.<type>". Only the active current type also refreshes its subtype
        // buttons.
        IEnumerable<GameObject> subTabs = m_typeTab.gameObject.GetSubObjects();
        foreach (var subTab in subTabs)
        {
            if (!subTab.activeSelf)
                continue;
            string subTabName = subTab.name;
            
            subTab.SetGuidePoint(m_guideCtrl.IsNeedHandle("actor.handbook.box." + subTabName));
            
            if (m_currentType == subTabName)
            {
                UpdateSubTypeGuidePointState(subTabName);
            }
        }
    }

    private void UpdateSubTypeGuidePointState(string type)
    {
        var handbooks = GetHandbooksByType(type);
        foreach (var handbook in handbooks)
        {
            var hand_book_id = handbook.GetString("id");
            GameObject subBtn = m_subTypeTab.gameObject.FindSubObject(hand_book_id);
            if(subBtn != null && subBtn.activeSelf)
                subBtn.SetGuidePoint(m_guideCtrl.IsNeedHandle("actor.handbook.box." + type + "." + hand_book_id));
        }
    }

    public static List<JsonTree> GetHandbooksByType(string type)
    {
        List<JsonTree> handbooks = new List<JsonTree>();
        var hand_book_cfg = ConfigManager.GetConfig("hand_book");
        // Entries appear in the config's enumeration order, and button i in InitSubtypeButtons is
        // paired with entry i.
        foreach (var item in hand_book_cfg)
        {
            var handbook = item.Value as JsonTree;
            if (handbook.GetString("type") == type)
            {
                handbooks.Add(handbook);
            }
        }
        return handbooks;
    }

    void InitSubtypeButtons()
    {
        var handbooks = GetHandbooksByType(m_currentType);
        for (int i = 0; i < m_subTypeTab.transform.childCount; i++)
        {
            var btn = m_subTypeTab.transform.GetChild(i).gameObject;
            // Buttons beyond the number of handbooks are hidden, and handbooks beyond the number
            // of buttons get no button.
            if(i >= handbooks.Count)
            {
                btn.SetActive(false);
                continue;
            }
            var handbook = handbooks[i];
            btn.SetActive(true);
            btn.GetComponentInChildren<UILabel>().SetTextKey(handbook.GetString("sub_type_name"));
            // Renaming the button to the handbook id lets currentTab.name and FindSubObject map
            // the button back to its handbook.
            btn.name = handbook.GetString("id");
        }

        m_subTypeTab.SetListener(() =>
        {
            m_currentSubType = m_subTypeTab.currentTab.name;
            UpdateHandbook(0);
        });

        // The default subtype is the first child's name, which is the first handbook's id whenever
        // the type has at least one entry.
        if (string.IsNullOrEmpty(m_currentSubType))
        {
            m_currentSubType = m_subTypeTab.transform.GetChild(0).name;
            m_subTypeTab.SetTab(m_currentSubType, false);
        }
        UpdateHandbook(0);
        UpdateSubTypeGuidePointState(m_currentType);
        
    }

    private void UpdateHandbook(int page_no = 0)
    {
        string hand_book_id = m_currentSubType;
        var finding_list_ui = xWidget<XList>("finding_list");
        var item_list = ItemController.GetAllFindingItems(hand_book_id);
        // For example, 20 items give (20-1)/9 = 2, so pages 0 to 2 are shown as "(1/3)", and the
        // last page holds indexes 18 and 19. With 0 items, -1/9 truncates to 0, giving one empty
        // page.
        var max_page_no = (item_list.Count - 1) / HAND_PAGE_SIZE;
        // Only the upper bound is clamped; callers pass 0 or a page number already kept within
        // range.
        if (page_no > max_page_no) page_no = max_page_no;
        m_maxPageNo = max_page_no;
        m_pageNo = page_no;
        int start_idx = page_no * HAND_PAGE_SIZE;
        int end_idx = System.Math.Min(start_idx + HAND_PAGE_SIZE, item_list.Count);
        finding_list_ui.Resize(end_idx - start_idx);

        // 设置页码
        xLabel("pages").text = "(" + (page_no + 1) + "/" + (max_page_no + 1) + ")";

        // The listeners are rebound on every call. They read the fields rather than captured
        // values, so they always page from the latest state.
        NGUIEx.SetListener(xButton("prev_page"), () =>
        {
            if (m_pageNo > 0)
            {
                m_pageNo--;
                UpdateHandbook(m_pageNo);
            }
        });

        NGUIEx.SetListener(xButton("next_page"), () =>
        {
            if (m_pageNo < m_maxPageNo)
            {
                m_pageNo++;
                UpdateHandbook(m_pageNo);
            }
        });

        int player_lvl = GlobalManager.main_actor.GetPropController().GetInt("level");
        ItemController item_ctrl = GlobalManager.main_actor.GetItemController();
        for (int i = start_idx; i < end_idx; i++)
        {
            var fitem = finding_list_ui[i - start_idx];
            var cfg = item_list[i];
            var vbox = fitem.GetWidget<XViewBox>("vb");
            var name_label = fitem.GetWidget<UILabel>("name");
            vbox.Clear();
            int lv = item_ctrl.GetItemCount(cfg.GetString("id"));
            // An item is unlocked when owned (count > 0) or when the player's level reaches
            // limit_level, and the owned count is shown as its star level. For example, at level
            // 10 with limit 15 and count 0, the item is locked and the label shows 15.
            if (lv > 0 || cfg.GetInt("limit_level") <= player_lvl)
            {
                vbox.SetLock(false);
                vbox.SetItem(cfg);
                vbox.SetStarLevel(lv);
                name_label.SetTextKey(cfg.GetString("name"));
            }
            else
            {
                vbox.SetLock(true);
                name_label.text = string.Format(Localization.Get("s_finding_level_start"), cfg.GetInt("limit_level"));
            }
        }

        // progress
        List<JsonTree> findings = item_ctrl.GetFindingList(hand_book_id);
        int total_findings = findings.Count;

        // boxes
        int max_progress = 0;
        // Boxes 1 to 3. _n copies i so that each button listener captures its own box number
        // instead of the shared loop variable.
        for (int i = 1; i < 4; i++)
        {
            var _n = i;
            string key = "reward_" + i;
            var reward_ui = xWidget<UIWidget>(key);
            var need_kinds = ConfigManager.GetConfig("hand_book", hand_book_id).GetInt("box_" + i + "_need_kinds");
            reward_ui.GetComponentInChildren<XBox>().SetBoxOpen(false);
            // A box is highlighted once the number of findings reaches its box_<i>_need_kinds.
            if (total_findings >= need_kinds)
            {
                reward_ui.GetComponentInChildren<XBox>().SetHighlight(true);
            }
            else
            {
                reward_ui.GetComponentInChildren<XBox>().SetHighlight(false);
            }
            // The progress bar's maximum is the largest of the three thresholds.
            if (need_kinds > max_progress) max_progress = need_kinds;
            reward_ui.GetComponentInChildren<UILabel>().text = total_findings.ToString() + "/" + need_kinds.ToString();
            reward_ui.GetComponentInChildren<UIButton>().SetListener(() =>
                UIHandbookExchange.Exchange(hand_book_id, _n.ToString()));
        }
        var progress_ui = xWidget<UISlider>("finding_progress");
        progress_ui.GetComponentInChildren<UILabel>().text = total_findings.ToString() + "/" + max_progress.ToString();
        // For example, 5 findings with a maximum of 12 give a value of 0.4167.
        progress_ui.value = (float)total_findings / max_progress;
    }
}
