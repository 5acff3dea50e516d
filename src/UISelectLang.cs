/*
 * Presents the supported languages as a tab list and switches the game language after
 * confirmation. The tab listener records the tapped language and repaints the list, highlighting
 * that entry in green. Ok closes the dialog when the choice equals the active language; otherwise
 * it asks for confirmation and then calls SwitchLanguage. The optional callback given to Show is
 * stored in OnShow and run when the dialog closes.
 */
using UnityEngine;

public class UISelectLang : XUI
{
    EventDelegate.Callback m_cb;

    UIToggleEx m_toggle;
    string m_currentLang;
    string m_currentLangName;

    UISelectLang()
    {
        isNeedGoBack = true;
        modal = MODAL_TYPE.MODAL_WITH_DARK;
    }

    protected override void OnStart()
    {
        base.OnStart();
        m_toggle = this.xWidget<UIToggleEx>("lang_list");
        m_toggle.SetListener(delegate()
        {
            var list = LocalizationMgr.instance.GetSupportedLanguageList();
            // Tab objects are named by their position, so the name parsed as an integer indexes
            // the supported language list directly.
            int index = System.Convert.ToInt32(m_toggle.currentTab.name);
            var item = list[index];
            m_currentLang = item.GetString("lang");
            m_currentLangName = item.GetString("name");
            UpdateUI();
        });
        xButton("Ok").SetListener(delegate()
        {
            // Picking the language that is already active just closes the dialog, without a
            // prompt.
            if (m_currentLang == LocalizationMgr.language)
            {
                CloseUI();
                return;
            }
            string prompt = string.Format(Localization.Get("s_prompt_switch_language"), Localization.Get(m_currentLangName));
            UIMgr.instance.ShowOKCancelMessageBox(prompt, delegate()
            {
                LocalizationMgr.instance.SwitchLanguage(m_currentLang);
            });
        });
    }

    protected override void OnShow(XEvent e)
    {
        base.OnShow(e);
        // The selection resets to the active language on every show, so an unconfirmed choice from
        // an earlier visit is dropped.
        m_currentLang = LocalizationMgr.language;
        m_cb = e.ps.GetObject("cb") as EventDelegate.Callback;
        UpdateUI();
        m_toggle.RefreshTab();
    }

    void UpdateUI()
    {
        XList xLangList = this.xWidget<XList>("lang_list");
        var list = LocalizationMgr.instance.GetSupportedLanguageList();
        xLangList.Resize(list.Count);
        for (int i = 0; i < xLangList.count; i++)
        {
            UIWidget cur_item = xLangList[i];
            var item = list[i];
            UILabel tabLabel = cur_item.GetComponentInChildren<UILabel>();
            tabLabel.SetTextKey(item.GetString("name"));
            if (m_currentLang == item.GetString("lang"))
            {
                tabLabel.color = Color.green;
            }
            else
            {
                tabLabel.color = Color.white;
            }
        }
    }

    protected override void OnClose(XEvent e)
    {
        base.OnClose(e);

        // The callback runs after any close, whether or not the language was switched.
        if (m_cb != null)
            m_cb();
    }

    public static void Show(EventDelegate.Callback cb = null)
    {
        UIMgr.instance.ShowUI("SelectLangUI", JsonTree.Create("cb", cb));
    }
}
