/*
 * Places a clickable proxy button over a target widget to guide the player. OnShow reads the
 * config and callback, chooses a darkened modal when is_force is set, and UpdateUI finds the
 * target and moves the proxy onto it. The target is looked up by path inside a named UI, or by
 * GameObject.Find in the scene when that UI is absent. Clicking the proxy closes the guide and
 * forwards an OnClick message to the real widget. On close, the callback (if any) receives a
 * "cancel" flag.
 */
using UnityEngine;
using System;

public class UIGuideClick : XUI
{
    JsonTree m_cfg;
    UIEventCallback m_cb;
    GameObject m_sayArea;
    GameObject m_btn;
    GameObject m_widget;
    /// <summary>
    /// Reported to the callback on close. It is reset to true on each show and set to false only by
    /// ClickBtnCb or by the testing-mode auto close.
    /// </summary>
    bool m_cancel = true;

    private UIGuideClick()
    {
        modal = MODAL_TYPE.NONE;
    }

    /// <summary>
    /// The lookup runs only while the cached object is null.
    /// </summary>
    private GameObject sayArea
    {
        get
        {
            if (m_sayArea == null)
            {
                m_sayArea = gameObject.FindSubObjectRecursive("SayArea");
            }
            return m_sayArea;
        }
    }

    private GameObject clickBtn
    {
        get
        {
            if (m_btn == null)
            {
                m_btn = gameObject.FindSubObjectRecursive("Btn");
            }
            return m_btn;
        }
    }

    protected override void OnShow(XEvent e)
    {
        m_cfg = e.ps.GetSubJsonTree("cfg");
        m_cb = e.ps.GetObject("cb") as UIEventCallback;
        // The modal type is decided before base.OnShow is called.
        bool is_force = m_cfg.GetBool("is_force");
        if (is_force)
        {
            modal = MODAL_TYPE.MODAL_WITH_DARK;
        }
        else
        {
            modal = MODAL_TYPE.NONE;
        }
        m_cancel = true;
        base.OnShow(e);
        UpdateUI();
        //指引被错建时自动关闭
        if (TestManager.instance.isTesting)
        {
            // In testing mode the guide closes on the next frame with cancel set to false, as if
            // it had been completed.
            GlobalManager.instance.NextFrame((XEvent xe) =>
            {
                m_cancel = false;
                CloseUI();
            });
        }
    }

    private void UpdateUI()
    {
        var ui_name = m_cfg.GetString("ui");
        var widget_path = m_cfg.GetString("widget_path");
        var words = m_cfg.GetString("words");

        GameObject ui = UIMgr.instance.FindUI(ui_name);
        AdjustBtn(ui, widget_path);

        if (!string.IsNullOrEmpty(words))
        {
            Say(words);
        }
        else
        {
            sayArea.SetActive(false);
        }
    }
    private void AdjustBtn(GameObject ui, string widgetPath)
    {
        if (ui != null)
        {
            m_widget = ui.FindSubObjectRecursiveByPath(widgetPath);
            // If the path matches nothing inside the UI, the guide closes at once.
            if (m_widget == null)
            {
                CloseUI();
                return;
            }
            // The proxy targets the first UIButton in the target's subtree, and m_widget is
            // re-pointed to that button so the forwarded click reaches it.
            UIButton btn = m_widget.GetComponentInChildren<UIButton>();
            if (btn == null)
            {//暂时只支持widget是按钮
                CloseUI();
                return;
            }
            m_widget = btn.gameObject;
            var corners = m_widget.GetComponent<UIWidget>().worldCorners;
            // Takes the widget's centre from the bottom-left (index 0) and top-right (index 2)
            // corners. For example, (0,0) and (2,1) give (1,0.5).
            Vector3 pos = (corners[2] + corners[0]) / 2;
            clickBtn.SetPosition(pos);
        }
        else 
        {
            // With no UI found, widgetPath is treated as a scene object path, and its world
            // position is converted into UI world space.
            m_widget = GameObject.Find(widgetPath);
            if (m_widget == null)
            {
                CloseUI();
                return;
            }
            clickBtn.SetPosition(UIMgr.WorldPosToUIWorldPos(m_widget.GetPosition()));
        }
        NGUIEx.SetListener(clickBtn, ClickBtnCb);
        XScreenModalShade shade = gameObject.GetComponentInChildren<XScreenModalShade>();
        // The shade is shaped only for forced guides.
        if (modal == MODAL_TYPE.MODAL_WITH_DARK)
        {
            var corners = clickBtn.GetComponent<UIWidget>().worldCorners;
            Vector3 leftDown = GlobalManager.uiCamera.WorldToScreenPoint(corners[0]);
            Vector3 rightUp = GlobalManager.uiCamera.WorldToScreenPoint(corners[2]);
            // The highlight radius is half of the proxy's on-screen width. For example, corners at
            // x 100 and x 180 give a radius of 40.
            float area_radius = (rightUp.x - leftDown.x) / 2;
            shade.SetAreaHighlight(clickBtn.GetPosition(), Convert.ToInt32(area_radius));
        }
    }
    private void ClickBtnCb()
    {
        // cancel is cleared before CloseUI so that OnClose reports cancel false. The click is
        // forwarded to the real widget only after the guide has closed.
        m_cancel = false;
        CloseUI();
        if (m_widget != null)
        {
            // DontRequireReceiver means no error is raised when nothing on the widget handles
            // OnClick.
            m_widget.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
        }
    }

    protected override void OnClose(XEvent e)
    {
        base.OnClose(e);
        if(m_cb != null) {
            m_cb(JsonTree.Create("cancel", m_cancel));
        }
    }

    private void Say(string words)
    {
        sayArea.SetActive(true);
        UIMgr.SetWidgetPosNearRef(sayArea.GetComponent<UIWidget>(), clickBtn.GetComponent<UIWidget>());
        NGUIEx.GetWidget<UILabel>(sayArea, "Words").SetTextKey(words);
    }

    public override void OnEscape()
    {
        // is_force: 用户被强制引导时，不能按对话框外返回键关掉此UI
        bool is_force = m_cfg.GetBool("is_force");
        // In a forced guide, Escape acts like clicking the proxy instead of closing the guide as
        // cancelled.
        if (!is_force) base.OnEscape();
        else ClickBtnCb();
    }

    static public void ShowGuideUI(JsonTree cfg, UIEventCallback cb)
    {
        UIMgr.instance.ShowUI("GuideClickUI", JsonTree.Create("cfg", cfg,
            "cb", cb));
    }

    [ContextMenu("Test")]
    private void Test()
    {
        ShowGuideUI(JsonTree.Create(
            "widget_path", "zhucheng_logic/fuben",
            "words", "xxxx",
            "hero_res_path", "bahamute"
            ),
            (JsonTree e) =>
            {
                Debug.Log("finish");
            }
        );
    }
}
