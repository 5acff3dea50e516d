/*
 * Tracks a two-level back stack of opened UIs: a list of full-screen panels, each with its own
 * stack of overlay records. Adding and removing follow the XUI full-screen flag. Back navigation
 * closes the newest entry, then reopens whatever is on top through UIMgr. It falls back to MainUI
 * and the login adapter's exit flow when nothing is left. The coroutines run on GlobalManager's
 * instance.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using fastJSON;

public class UIOpenRecordMgr
{
    /// <summary>
    /// Set at type initialisation, so instance is usable without any scene object.
    /// </summary>
    static UIOpenRecordMgr m_instance = new UIOpenRecordMgr();

    List<UIOpenRecord> m_fullScreenUIRecordList = new List<UIOpenRecord>();

    public static UIOpenRecordMgr instance
    {
        get
        {
            return m_instance;
        }
    }

    void Awake()
    {
        m_instance = this;
    }

    public void Init()
    {
        ClearUIRecord();
    }

    public void ClearUIRecord()
    {
        m_fullScreenUIRecordList.Clear();
    }


    /// <summary>
    /// Full-screen panels are pushed on the top-level list. Other panels become overlays of the
    /// newest full-screen record and are dropped when no full-screen record exists. Objects without
    /// an XUI are ignored.
    /// </summary>
    public void AddUIRecord(GameObject ui, JsonTree cfg)
    {
        XUI xui = ui.GetComponent<XUI>();
        if (xui == null)
        {
            return;
        }
        if (m_fullScreenUIRecordList == null)
        {
            m_fullScreenUIRecordList = new List<UIOpenRecord>();
        }
        if (xui.isFullScreenType)
        {
            UIOpenRecord.AddUIOpenRecord(m_fullScreenUIRecordList, xui.uiName, cfg);
        }
        else
        {

            if (m_fullScreenUIRecordList.Count == 0)
            {
                return;
            }
            UIOpenRecord fullScreenUI = m_fullScreenUIRecordList[m_fullScreenUIRecordList.Count-1];
            fullScreenUI.AddSubUIOpenRecord(xui.uiName, cfg);
        }
    }


    /// <summary>
    /// Only the top of the matching stack is affected. A full-screen panel must be the newest
    /// record, and an overlay must be the newest overlay of the newest full-screen record.
    /// </summary>
    public void RemoveUIRecord(GameObject ui)
    {
        XUI xui = ui.GetComponent<XUI>();
        if (xui == null)
        {
            return;
        }
        if (m_fullScreenUIRecordList == null|| m_fullScreenUIRecordList.Count == 0)
        {
            return;
        }

        if (xui.isFullScreenType)
        {
            UIOpenRecord.RemoveUIOpenRecord(m_fullScreenUIRecordList, xui.uiName);
        }
        else
        {
            UIOpenRecord fullScreenUI = m_fullScreenUIRecordList[m_fullScreenUIRecordList.Count - 1];
            fullScreenUI.RemoveUIOpenRecord(xui.uiName);
        }
    }

    /// <summary>
    /// Pops the newest overlay if the top panel has one, and otherwise the full-screen record
    /// itself. For example, [A{x, y}] yields y, then x, then A.
    /// </summary>
    UIOpenRecord PopLastUI()
    {
        if (m_fullScreenUIRecordList == null || m_fullScreenUIRecordList.Count == 0)
        {
            return null;
        }
        int count = m_fullScreenUIRecordList.Count;
        UIOpenRecord record = m_fullScreenUIRecordList[count - 1];
        UIOpenRecord subRecord = record.PopUIOpenRecord();
        if (subRecord==null)
        {
            m_fullScreenUIRecordList.RemoveAt(count - 1);
            return record;
        }
        else
        {
            return subRecord;
        }
    }


    /// <summary>
    /// Acts only when the given panel is the newest full-screen record. Its newest overlay leaves
    /// the stack and is shown with its stored cfg.
    /// </summary>
    public void ShowSubUI(GameObject fullScreenUI)
    {
        if (m_fullScreenUIRecordList == null || m_fullScreenUIRecordList.Count == 0)
        {
            return;
        }
        XUI xui = fullScreenUI.GetComponent<XUI>();
        if (xui == null)
        {
            return;
        }
        int count = m_fullScreenUIRecordList.Count;

        UIOpenRecord lastFullScreenUI = m_fullScreenUIRecordList[count - 1];
        if (lastFullScreenUI.uiName== xui.uiName)
        {
            UIOpenRecord subUI =  lastFullScreenUI.PopUIOpenRecord();
            if (subUI!=null)
            {
                UIMgr.instance.ShowUI(subUI.uiName, subUI.cfg, true);
            }
        }


    }

    /// <summary>
    /// With an empty stack, going back runs the login adapter's exit coroutine instead of
    /// navigating.
    /// </summary>
    IEnumerator _BackToLastUIAsync()
    {
        if (m_fullScreenUIRecordList.Count == 0)
        {
            ILoginAdapter loginAdapter = UserPlatformMgr.instance.currentLoginAdapter;
            if (loginAdapter != null)
            {
                yield return GlobalManager.instance.StartCoroutine(loginAdapter.StartExitGame());
            }

            yield break;
        }

        // The popped entry is closed by name, and then the new top is reopened.
        UIOpenRecord lastRecord = PopLastUI();
        if (lastRecord != null)
        {
            UIMgr.instance.SystemCloseUI(lastRecord.uiName);
        }

        // If that pop emptied the stack, MainUI is shown first and then the exit flow starts.
        if (m_fullScreenUIRecordList.Count == 0)
        {
            yield return GlobalManager.instance.StartCoroutine(ShowLastUIAsync());
            ILoginAdapter loginAdapter = UserPlatformMgr.instance.currentLoginAdapter;
            if (loginAdapter != null)
            {
                yield return GlobalManager.instance.StartCoroutine(loginAdapter.StartExitGame());
            }
        }
        else
        {
            // _ShowLastUIAsync also pops the entry it reopens. For example, with [A, B], B is
            // popped and closed, then A is popped and shown with its cfg.
            yield return GlobalManager.instance.StartCoroutine(ShowLastUIAsync());
        }
    }

    /// <summary>
    /// Fire-and-forget; BackToLastUIAsync lets a caller wait for the same work.
    /// </summary>
    public void BackToLastUI()
    {
        GlobalManager.instance.StartCoroutine(_BackToLastUIAsync());
    }



    public IEnumerator BackToLastUIAsync()
    {
        yield return GlobalManager.instance.StartCoroutine(_BackToLastUIAsync());
    }

    /// <summary>
    /// Consumes the entry it shows. A full-screen record with no overlays is removed and reopened.
    /// Otherwise the newest overlay is removed and shown, and its parent is reopened first only if
    /// inactive. An empty stack shows MainUI with a null cfg.
    /// </summary>
    IEnumerator _ShowLastUIAsync()
    {
        if (m_fullScreenUIRecordList == null || m_fullScreenUIRecordList.Count == 0)
        {
            
            yield return GlobalManager.instance.StartCoroutine(UIMgr.instance.ShowUIAsync("MainUI", null, false));
        }
        else
        {
            int count = m_fullScreenUIRecordList.Count;
            UIOpenRecord lastFullScreenRecord = m_fullScreenUIRecordList[count - 1];
            UIOpenRecord lastSubUIRecord =  lastFullScreenRecord.PopUIOpenRecord();
            if (lastSubUIRecord == null)
            {
                m_fullScreenUIRecordList.RemoveAt(count - 1);
                yield return GlobalManager.instance.StartCoroutine(UIMgr.instance.ShowUIAsync(lastFullScreenRecord.uiName, lastFullScreenRecord.cfg, true));
            }
            else
            {
                if (!UIMgr.instance.IsUIActive(lastFullScreenRecord.uiName))
                {
                    yield return GlobalManager.instance.StartCoroutine(UIMgr.instance.ShowUIAsync(lastFullScreenRecord.uiName, lastFullScreenRecord.cfg, true));
                }
                yield return GlobalManager.instance.StartCoroutine(UIMgr.instance.ShowUIAsync(lastSubUIRecord.uiName, lastSubUIRecord.cfg, true));
            }
        }

    }

	/// <summary>
	/// Finds the newest full-screen record's object by name through UIMgr. Returns null when the
	/// stack is empty or no object is found.
	/// </summary>
	public XUI GetLastFullScreenUI()
	{
		if(m_fullScreenUIRecordList.Count>0)
		{
			UIOpenRecord fullScreenUI = m_fullScreenUIRecordList[m_fullScreenUIRecordList.Count-1];
            GameObject ui = UIMgr.instance.FindUI(fullScreenUI.uiName);
            if (ui!=null)
            {
                return ui.GetComponentInChildren<XUI>();
            }
		}
		return null;
	}

    public void ShowLastUI()
    {
        GlobalManager.instance.StartCoroutine(_ShowLastUIAsync());
    }

    public IEnumerator ShowLastUIAsync()
    {
        yield return GlobalManager.instance.StartCoroutine(_ShowLastUIAsync());
    }
}
