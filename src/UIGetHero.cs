/*
 * Shows a popup for a newly gained hero or hero shard. OnShow caches the parameter tree, the
 * previewer, the close button and two anchor positions, then UpdateUI hides the content and loads
 * the hero model. In instant mode the model is placed at the end anchor and the details appear at
 * once. Otherwise the model starts enlarged at the begin anchor, a TimeSequence waits, and
 * MovePreview tweens it into place before calling UpdateContent. UpdateContent fills in the
 * details and only then shows the close button, so the popup cannot be dismissed during the intro.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UIGetHero : XUI
{
    private bool m_isInstant;
    private GameObject m_xPreviewer;
    private GameObject m_closeBtn;
    private Vector3 m_endPos;
    private Vector3 m_beginPos;
    /// <summary>
    /// Parameter tree passed to OnShow. UpdateContent reads it again after the tween finishes, so
    /// it must stay set until then.
    /// </summary>
    private JsonTree m_ps;

    private UIGetHero()
    {
        modal = MODAL_TYPE.MODAL_WITH_DARK;
    }

    protected override void OnStart()
    {
        base.OnStart();
    }

    protected override void OnShow(XEvent e)
    {
        base.OnShow(e);
        m_ps = e.ps;
        m_xPreviewer = gameObject.FindSubObjectRecursive("Previewer");
        m_closeBtn = gameObject.FindSubObjectRecursive("Close");
        m_beginPos = gameObject.FindSubObjectRecursive("PreviewBeginPos").transform.localPosition;
        m_endPos = gameObject.FindSubObjectRecursive("PreviewEndPos").transform.localPosition;
        // Read once per show; it decides whether UpdateUI skips the intro animation.
        m_isInstant = m_ps.GetBool("instant");
        UIMgr.instance.PlaySound("sound/ui_get_hero");
        UpdateUI();
    }

    private void UpdateUI()
    {
        // Content and the close button are hidden first so neither shows during the intro.
        // UpdateContent turns both back on.
        gameObject.FindSubObjectRecursive("Content").SetActive(false);
        m_closeBtn.SetActive(false);
        string id = m_ps.GetString("id");
        JsonTree hero = ConfigManager.GetConfig("object", id);
        // Both branches load the same model with the "Win" animation prefix; they differ only in
        // where the model starts and when the content appears.
        if (m_isInstant)
        {
            m_xPreviewer.transform.localPosition = m_endPos;
            XModelPreviewer xMP = m_xPreviewer.GetComponent<XModelPreviewer>();
            xMP.prefixAnimName = "Win";
            xMP.rttNo = 1;
            xMP.PreviewModel(hero.GetString("res_path"), hero.GetFloat("scale"));
            UpdateContent();
        }
        else
        {
            m_xPreviewer.transform.localPosition = m_beginPos;
            // The model starts at 1.5 times its size; MovePreview tweens it back to Vector3.one.
            m_xPreviewer.SetScale(Vector3.one * 1.5f);
            XModelPreviewer xMP = m_xPreviewer.GetComponent<XModelPreviewer>();
            xMP.prefixAnimName = "Win";
            xMP.rttNo = 1;
            xMP.PreviewModel(hero.GetString("res_path"), hero.GetFloat("scale"));

            // The sequence is cleared before the action is added so the queued action list starts
            // empty on every show.
            var ts = gameObject.CheckAddComponent<TimeSequence>();
            ts.Clear();
            // After a delay of 3, in the sequence's own time units, the model slides to the end
            // anchor.
            ts.AddDelayedAction(3, null, (no, usedata) =>
            {
                MovePreview();
            });
            ts.Begin();
        }
    }
    
    private void MovePreview()
    {
        var us = m_xPreviewer.CheckAddComponent<UITweenSequence>();
        us.Clear();
        // A scale tween and a position tween, each with a duration of 0.2, bring the model from
        // its enlarged start back to normal size at m_endPos.
        us.AddTweener(JsonTree.Create("type", "scale",
            "duration", 0.2f,
            "scale", Vector3.one));
        us.AddTweener(JsonTree.Create("type", "position",
            "duration", 0.2f,
            "position", m_endPos));
        // The details appear only when the tween sequence reports that it has finished.
        us.SetOnFinished(UpdateContent);
        us.Begin();
    }


    private void UpdateContent()
    {
        GameObject content = gameObject.FindSubObjectRecursive("Content");
        content.SetActive(true);
        JsonTree ps = m_ps;
        string type = ps.GetString("type");
        string id = ps.GetString("id");
        // hero_stone and heroCfg below come from the same "object" config lookup for the same id.
        JsonTree hero_stone = ConfigManager.GetConfig("object", id);
        var hero = GlobalManager.main_actor.GetHeroController();

        var heroCfg = ConfigManager.GetConfig("object", id);
        this.xWidget<XViewBox>("HeroVb").SetHero(heroCfg);

        UILabel name = xLabel("HeroName").GetComponent<UILabel>();
        string zh_name = Localization.Get(hero_stone.GetString("name"));
        string en_name = Localization.Get(hero_stone.GetString("name2"));
        // Shows the localized "name" with the localized "name2" in parentheses, for example A(B).
        name.text = zh_name + "(" + en_name + ")";

        int quality = hero_stone.GetInt("quality");
        name.color = XColorTable.QualityToColor(quality);
        xLabel("HeroQuality").text = HeroController.QualityToName(quality);

        GameObject heroStoneTip = content.FindSubObjectRecursive("HeroStoneTip");
        GameObject position = content.FindSubObjectRecursive("Position");
        // Any type other than "hero_stone" is treated as the hero itself and shows the position
        // and talent panel.
        if (type == "hero_stone")
        {
            heroStoneTip.SetActive(true);
            position.SetActive(false);
            //英雄碎片
            List<string> reward = ps.GetStringList("decompose_item");
            // decompose_item is read as [item id, count], so the list needs at least two entries,
            // and the count must be an integer string for Convert.ToInt32. For example,
            // ["2001","30"] shows item 2001 with a count of 30, and "30" appears in the tip text.
            string item = reward[0];
            string num = reward[1];
            xLabel("Tips").text = string.Format(Localization.Get("s_hero_to_hero_stone"), Localization.Get(hero_stone.GetString("name")), num);
            XViewBox itemVbox = NGUIEx.GetWidget<XViewBox>(heroStoneTip, "vb");
            itemVbox.showCount = true;
            itemVbox.SetItem(item, Convert.ToInt32(num));
        }
        else
        {
            //英雄本体
            heroStoneTip.SetActive(false);
            position.SetActive(true);

            xLabel("position_desc").SetTextKey(hero_stone.GetString("position_desc"));

            // The three talent bars take their target values from the hero config; the second
            // argument is passed as true to each bar.
            this.xWidget<XSmoothSlideBar>("Magical").SetTargetValue(hero_stone.GetFloat("magical_talent"), true);
            this.xWidget<XSmoothSlideBar>("Physical").SetTargetValue(hero_stone.GetFloat("physical_talent"), true);
            this.xWidget<XSmoothSlideBar>("Life").SetTargetValue(hero_stone.GetFloat("life_talent"), true);
        }
        // The close button is enabled last, after every detail is filled in.
        m_closeBtn.SetActive(true);
    }

    protected override void OnClose(XEvent e)
    {
        base.OnClose(e);
        // Sends "NotifyResumeAnimation" to BoxRewardUI after this popup closes.
        UIMgr.instance.OnEvent("BoxRewardUI", "NotifyResumeAnimation", null);
    }

    static public void Show(JsonTree ps)
    {
        UIMgr.instance.ShowUI("GetHeroUI", ps);
    }

    static public void ShowGetHeroRewards(JsonTree rewards)
    {
        // hero_stone takes precedence, so when both keys are present only the shard popup opens.
        // If neither key is present, nothing is shown.
        JsonTree hero_stone = rewards.GetSubJsonTree("hero_stone");
        if (hero_stone != null)
        {
            Show(hero_stone);
            return;
        }
        JsonTree hero = rewards.GetSubJsonTree("hero");
        if (hero != null)
        {
            Show(hero);
            return;
        }
    }

    [ContextMenu("Show")]
    private void Test()
    {
        // Editor context-menu entry that opens the popup for id "100" with the animated intro.
        UIMgr.instance.ShowUI("GetHeroUI", JsonTree.Create("id", "100", "instant", false));
    }
}
