/*
 * Shows a full-screen map of mainlands, each with its count of nations or a not-open marker, and
 * opens nation selection for the one tapped. Taps and presses on the page area are forwarded as 2D
 * raycasts into the world behind the UI. UpdateUI walks the mainland config twice: first to count
 * nations and find the newest one, then to bind the Mainland_N widgets in config order. The
 * callback passed to Show is handed on to SelectNationUI, and escape starts exiting the game.
 */
using UnityEngine;



public class UISelectMainland : XUI
{
    EventDelegate.Callback m_cb;

    UISelectMainland()
    {
        uiType = UI_TYPE.FULL_SCREEN;
    }

    protected override void OnStart()
    {
        base.OnStart();

        //update page area finger touch
        UnityEngine.GameObject xPageArea = GameObjectEx.FindSubObjectRecursive(gameObject, "UI");
        xPageArea.SetListener(delegate
        {
            // Clicks are replayed at UICamera's last world position so that 2D colliders in the
            // scene receive them.
            GlobalManager.RayCast2DClick(UICamera.lastWorldPosition);
        });

        xPageArea.SetPressListener(delegate(UnityEngine.GameObject xObj, bool isPress)
        {
            GlobalManager.RayCast2DPress(UICamera.lastWorldPosition, isPress);
        });
    }

    public override void OnEscape()
    {
        // The exit routine runs on the GlobalManager instance rather than on this UI.
        GlobalManager.instance.StartCoroutine(UserPlatformMgr.instance.StartExitGame());
    }

    protected override void OnShow(XEvent e)
    {
        base.OnShow(e);
        m_cb = e.ps.GetObject("cb") as EventDelegate.Callback;
        UpdateUI();
    }

    void UpdateUI()
    {
        JsonTree mainlandCfg = ConfigManager.GetConfig("mainland");
        JsonTree lastOpenNation = null;
        JsonTree eachMainlandNationCount = new JsonTree();
        // The first pass records, for each mainland key, how many nations GetNationList returns.
        // Mainlands with no nations are left out of the newest-nation search.
        foreach (var item in mainlandCfg)
        {
            JsonTree itemCfg = item.Value as JsonTree;
            string mainlandID = item.Key;

            var nationList = NationMgr.instance.GetNationList(mainlandID, false, true);
            eachMainlandNationCount.SetInt(mainlandID, nationList.Count);
            if (nationList.Count == 0) continue;

            if (lastOpenNation == null)
            {
                lastOpenNation = nationList[0];
            }
            // Only the first entry of each mainland's list is compared, and the one with the
            // latest open_time is flagged as the new nation.
            if (nationList[0].GetTime("open_time") > lastOpenNation.GetTime("open_time"))
            {
                lastOpenNation = nationList[0];
            }
        }

        int mainlandIdx = 1;
        // Widgets are matched by position: the first config entry binds Mainland_1, the second
        // Mainland_2, and so on.
        foreach (var item in mainlandCfg)
        {
            JsonTree itemCfg = item.Value as JsonTree;
            bool isOpen = eachMainlandNationCount.GetInt(item.Key) > 0;
            string mainlandID = itemCfg.GetString("id");
            string mainlandWidgetName = "Mainland_" + mainlandIdx;

            UnityEngine.GameObject xMainland = GameObjectEx.FindSubObjectRecursive(gameObject, mainlandWidgetName);
            UnityEngine.GameObject xMainlandHighlight = xMainland.FindSubObject("Highlight");
            xMainlandHighlight.SetActive(false);
            xMainland.GetWidget<UILabel>("MainlandName").SetTextKey(itemCfg.GetString("name"));

            // isOpen and mainlandID are declared inside the loop, so each button's delegate keeps
            // its own mainland's values.
            xMainland.GetComponent<UIButton>().SetListener(delegate()
            {
                if (isOpen)
                {
                    UIMgr.instance.ShowUI("SelectNationUI", JsonTree.Create("mainland_id", mainlandID, "cb", m_cb));
                }
                else
                {
                    UIMgr.instance.ShowMessage("s_mainland_not_open");
                }
            });

            xMainland.SetPressListener(delegate(UnityEngine.GameObject xObj, bool isPress)
            {
                xMainlandHighlight.SetActive(isPress);
            });

            UnityEngine.GameObject xNationInfo = xMainland.FindSubObject("NationInfo");
            UnityEngine.GameObject xNotActivate = xMainland.FindSubObject("NotActivate");


            if (isOpen)
            {
                xNationInfo.SetActive(true);
                xNotActivate.SetActive(false);

                xNationInfo.GetWidget<UILabel>("NationCount").text = eachMainlandNationCount.GetString(mainlandID);
                

                UnityEngine.GameObject xNewNationArea = xNationInfo.FindSubObject("NewNationArea");
                // The new-nation banner appears only on the mainland that owns the newest nation.
                if (lastOpenNation != null && lastOpenNation.GetString("mainland_id") == mainlandID)
                {
                    xNewNationArea.SetActive(true);
                    xNewNationArea.GetWidget<UILabel>("NewNationName").SetTextKey(lastOpenNation.GetString("name"));
                }
                else
                {
                    xNewNationArea.SetActive(false);
                }
            }
            else
            {
                xNationInfo.SetActive(false);
                xNotActivate.SetActive(true);
            }

            mainlandIdx++;
        }

    }

    static public void Show(EventDelegate.Callback cb)
    {
        UIMgr.instance.ShowUI("SelectMainlandUI", JsonTree.Create("cb", cb));
    }

    //======Test Function========
    [ContextMenu("Test")]
    void Test()
    {
        UIMgr.instance.ShowUI("SelectMainlandUI");
    }
}
