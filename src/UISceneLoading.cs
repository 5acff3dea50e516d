/*
 * Drives a full-screen modal loading screen with a progress bar, a rotating tip and a hero
 * portrait. OnStart caches the bar and reads the tip interval, and OnShow resets the bar and the
 * tip timer, shows a first tip and fills the portrait. Every frame, Update pulls the load progress
 * from LoadingMgr and swaps in a new tip from TipManager once the interval has passed. UpdateTip
 * lays out the tip by its t_type. Escape is ignored while this screen is up.
 */
using UnityEngine;
using System.Collections.Generic;
using System;


public class UISceneLoading : XUI
{
    UISceneLoading()
    {
        uiType = UI_TYPE.FULL_SCREEN;
        modal = MODAL_TYPE.MODAL;
    }

    /// <summary>
    /// m_lastRefreshTiptime holds the Time.time of the last tip change and is compared against
    /// m_interval, in seconds, in Update.
    /// </summary>
    float m_lastRefreshTiptime = 0f;
    float m_interval;
    XSmoothSlideBar m_slider;
    protected override void OnStart()
    {
        m_slider = gameObject.GetWidget<XSmoothSlideBar>("loading_bar");
        m_interval = ConfigManager.misc.GetInt("tip_refresh_interval", 5);
        base.OnStart();
    }

    protected override void OnShow(XEvent e)
    {
        base.OnShow(e);

        // The bar is set back to zero on every show, so a second loading pass does not start from
        // the previous pass's full bar.
        m_slider.SetTargetValue(0f);
        m_lastRefreshTiptime = Time.time;
        UpdateTip();

        List<string> hero_pic_ids = ConfigManager.misc.GetStringList("hero_pic_ids");
        if (hero_pic_ids.Count > 0)
        {
            string pic_id = string.Empty;
            // The portrait uses the player's stored hero id when a main actor exists and has one.
            // Otherwise it picks a random id from the configured list.
            if (GlobalManager.main_actor)
            {
                pic_id = GlobalManager.main_actor.GetPropController().GetString("misc.pr_hero_id");
            }
            if (string.IsNullOrEmpty(pic_id))
            {
                int random_index = GlobalManager.GetRandomRangeInt(0, hero_pic_ids.Count - 1);
                pic_id = hero_pic_ids[random_index];
            }
            // If no object config matches the id, the portrait, the position text and the talent
            // bars keep whatever they showed before.
            JsonTree hero_data = ConfigManager.GetConfig("object", pic_id);
            if (null != hero_data)
            {
                UITexture xHeroPicUI = xWidget<UITexture>("hero_pic");
                xHeroPicUI.mainTexture = ResourceManager.LoadTexture("texture/hero/" + pic_id);
                xHeroPicUI.MakePixelPerfect();
                xLabel("position_desc").SetTextKey(hero_data.GetString("position_desc"));
                xWidget<XSmoothSlideBar>("Magical").SetTargetValue(hero_data.GetFloat("magical_talent"), false);
                xWidget<XSmoothSlideBar>("Physical").SetTargetValue(hero_data.GetFloat("physical_talent"), false);
                xWidget<XSmoothSlideBar>("Life").SetTargetValue(hero_data.GetFloat("life_talent"), false);
            }
        }
    }

    /// <summary>
    /// Any exception in this per-frame work is logged and swallowed, so a failing tip or progress
    /// query does not break the loading screen.
    /// </summary>
    void Update()
    {
        try
        {
            if (null != m_slider)
            {
                float progress = LoadingMgr.instance.GetLoadProgress();
                m_slider.SetTargetValue(progress, true);
            }

            float curTime = Time.time;
            // For example, with the default interval of 5 and a last refresh at 10.0, the next tip
            // appears on the first frame after 15.0.
            if (curTime - m_lastRefreshTiptime > m_interval)
            {
                m_lastRefreshTiptime = curTime;
                UpdateTip();
            }
        }
        catch (Exception e)
        {
            GlobalManager.LogException(e);
        }
    }

    void UpdateTip()
    {
        JsonTree tipCfg = TipManager.instance.SelectOneTip();
        if (null == tipCfg)
        {
            return;
        }

        UILabel xTitleUI = xLabel("name");
        xTitleUI.SetTextKey(tipCfg.GetString("name"));

        UnityEngine.GameObject xIconAreaObj = GameObjectEx.FindSubObjectRecursive(gameObject, "icon_area");
        string t_type = tipCfg.GetString("t_type");
        // Types "1" and "2" show a skill icon, "3" shows an item, and "4" shows an item plus its
        // property bonuses. For any other type only the title text is replaced, and the icon, the
        // colour and the description stay from the previous tip.
        if (t_type == "1" || t_type == "2")
        {
            XViewBox skillSvb = xIconAreaObj.GetWidget<XViewBox>("vb");
            skillSvb.Clear();
            skillSvb.SetIcon(tipCfg.GetString("icon"));
            skillSvb.SetBorder(XViewBox.GetSkillQualityBoder(5));

            xTitleUI.color = XColorTable.orange;
            xLabel("desc").SetTextKey(tipCfg.GetString("desc"));
        }
        else if (t_type == "3")
        {
            XViewBox itemSvb = xIconAreaObj.GetWidget<XViewBox>("vb");
            itemSvb.showTip = false;
            itemSvb.SetItem(tipCfg);
            itemSvb.SetBorder(XViewBox.s_itemQualityBorders[7]);

            xTitleUI.color = XColorTable.purple;
            xLabel("desc").SetTextKey(tipCfg.GetString("desc"));
        }
        else if (t_type == "4")
        {
            XViewBox itemSvb = xIconAreaObj.GetWidget<XViewBox>("vb");
            itemSvb.showTip = false;
            itemSvb.SetItem(tipCfg);

            xTitleUI.color = XColorTable.purple;

            // The builder is taken from the JsonTreeEx pool and handed back with FreeSB once the
            // text has been copied into the label.
            System.Text.StringBuilder desc_sb = JsonTreeEx.AllocateSB();
            desc_sb.Append(Localization.Get(tipCfg.GetString("desc")));
            JsonTree n_cps = tipCfg.GetSubJsonTree("n_cp");
            if (n_cps != null)
            {
                desc_sb.Append("\n");
                foreach (var kvp in n_cps)
                {
                    // Each entry under n_cp becomes the localized key, " +" and the formatted
                    // value, followed by four spaces. A key with value 10, for instance, gives its
                    // localized name, then " +", then FormatPropValue's text for 10.
                    string str = Localization.Get(kvp.Key) + " +" + LocalizationMgr.FormatPropValue(kvp.Key, n_cps.GetFloat(kvp.Key));
                    desc_sb.Append(str);
                    desc_sb.Append("    ");
                }
            }
            xLabel("desc").text = desc_sb.ToString();
            JsonTreeEx.FreeSB(desc_sb);
        }
    }

    /// <summary>
    /// Left empty so the back key cannot close the loading screen.
    /// </summary>
    public override void OnEscape()
    {

    }

    [ContextMenu("show")]
    public void Show()
    {
        UIMgr.instance.ShowUI("SceneLoadingUI");
    }
}
