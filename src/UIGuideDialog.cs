/*
 * Shows a modal guide text bubble. OnShow reads the config and an optional callback, and UpdateUI
 * displays the localized words. A click on the bubble, Escape, or the next frame in testing mode
 * calls BtnCallBack, which closes the UI and then calls the callback with an empty event.
 */
using UnityEngine;

public class UIGuideDialog : XUI
{
    public GameObject btnTemplate;
    JsonTree m_cfg;
    CsCallbackFunc m_cb;
    GameObject m_sayArea;

    private UIGuideDialog()
    {
        modal = MODAL_TYPE.MODAL;
    }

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

    protected override void OnShow(XEvent e)
    {
        base.OnShow(e);
        m_cfg = e.ps.GetSubJsonTree("cfg");
        m_cb = e.ps.GetObject("cb") as CsCallbackFunc;
        UpdateUI();
        //指引被错建时自动关闭
        if (TestManager.instance.isTesting)
        {
            GlobalManager.instance.NextFrame((XEvent xe) =>
            {
                // In testing mode the dialog dismisses itself on the next frame, just like a
                // click.
                BtnCallBack();
            });
        }
    }

    private void UpdateUI()
    {
        sayArea.SetActive(false);
        var words = m_cfg.GetString("words");
        GameObject ui = UIMgr.instance.FindUI(uiName);
        Say(words);
    }
    private void Say(string words)
    {
        sayArea.SetActive(true);
        NGUIEx.GetWidget<UILabel>(sayArea, "Words").SetTextKey(words);
        // The listener is set on SayArea itself, so the whole bubble works as the button.
        NGUIEx.SetListener(sayArea, () =>
        {
            BtnCallBack();
        });
    }

    private void BtnCallBack()
    {
        // The UI is closed before the callback runs, and the callback always receives
        // XEvent.Empty.
        CloseUI();
        if (m_cb != null)
        {
            m_cb(XEvent.Empty);
        }
    }
    public override void OnEscape()
    {
        BtnCallBack();
    }
    static public void ShowGuideDialog(JsonTree cfg, CsCallbackFunc cb)
    {
        UIMgr.instance.ShowUI("GuideDialogUI", JsonTree.Create(
            "cfg", cfg,
            "cb", cb));
    }

    [ContextMenu("Test")]
    private void Test()
    {
        ShowGuideDialog(JsonTree.Create("words", "xxxx"), (e) => {
            Debug.Log("finish");
        });
    }
}
