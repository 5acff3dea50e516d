/*
 * Shows a guide dialog with a hero model, a line of text and an optional hero info panel. The cfg
 * "camp" value chooses a side: "1" uses the MyHero slot, aPlayerFormation and the right tip
 * anchor, and any other value uses the enemy slot, bPlayerFormation and the left anchor. The hero
 * comes from cfg "hero_id", or else from the first non-summoned formation member, and the dialog
 * closes if neither gives an id. The next button, Escape, or the next frame in testing mode closes
 * the dialog and then calls the callback.
 */
using UnityEngine;

public class UIGuideHeroDialog : XUI
{
    JsonTree m_cfg;
    CsCallbackFunc m_cb;

    private UIGuideHeroDialog()
    {
        modal = MODAL_TYPE.MODAL_WITH_DARK;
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
                ClickCallBack();
            });
        }
    }

    private void UpdateUI()
    {
        string camp = m_cfg.GetString("camp");

        GameObject myHero = gameObject.FindSubObjectRecursive("MyHero");
        GameObject myNameBoard = gameObject.FindSubObjectRecursive("MyHeroName");
        GameObject enemyHero = gameObject.FindSubObjectRecursive("EnemyHero");
        GameObject enemyNameBoard = gameObject.FindSubObjectRecursive("EnemyHeroName");

        GameObject heroDialogBtn = gameObject.FindSubObjectRecursive("NextBtn");
        NGUIEx.SetListener(heroDialogBtn, () =>
        {
            ClickCallBack();
        });
        // All four previews and name boards are hidden so that only the pair chosen below becomes
        // visible.
        myHero.SetActive(false);
        myNameBoard.SetActive(false);
        enemyNameBoard.SetActive(false);
        enemyHero.SetActive(false);
        //更改预览武将
        if (camp == "1")
        {
            UpdateHeroInfo(myHero, myNameBoard, camp);
        }
        else
        {
            UpdateHeroInfo(enemyHero, enemyNameBoard, camp);
        }

        NGUIEx.GetWidget<UILabel>(gameObject, "Words").SetTextKey(m_cfg.GetString("words"));
    }

    private void UpdateHeroInfo(GameObject preview, GameObject heroName, string camp)
    {
        preview.SetActive(true);
        heroName.SetActive(true);
        BattleState battleState = GlobalManager.instance.currentBattleState;
        string heroID = m_cfg.GetString("hero_id");
        // With no hero_id in the config, the first formation member that is non-null and not a
        // summoned monster supplies the id.
        if (string.IsNullOrEmpty(heroID))
        {
            FormationController formation;
            if (camp == "1")
            {
                formation = battleState.aPlayerFormation;
            }
            else
            {
                formation = battleState.bPlayerFormation;
            }
            foreach (GameObject hero in formation)
            {
                if (hero != null && !hero.IsSummonMonster())
                {
                    heroID = hero.GetPropController().GetString("id");
                    break;
                }
            }
        }
        // If there is still no id, the dialog closes without showing a model.
        if (string.IsNullOrEmpty(heroID))
            CloseUI();
        else
        {
            JsonTree preview_heroCfg = ConfigManager.GetConfig("object").GetSubJsonTree(heroID);
            string preview_heroModel = preview_heroCfg.GetString("res_path");
            //加载新模型到comp所选择的precord里
            preview.SetActive(true);
            XModelPreviewer xModelPreviewer = preview.GetComponent<XModelPreviewer>();
            xModelPreviewer.rttNo = 2;
            string action_id = m_cfg.GetString("action_id");
            // action_id replaces the animation prefix only when it is non-empty; otherwise the
            // previewer keeps the prefix it already has.
            if (!string.IsNullOrEmpty(action_id))
            {
                xModelPreviewer.prefixAnimName = action_id;
            }
            xModelPreviewer.PreviewModel(preview_heroModel, preview_heroCfg.GetFloat("scale"));
            heroName.SetActive(true);
            heroName.GetComponentInChildren<UILabel>().SetTextKey(preview_heroCfg.GetString("name"));
            // The info panel appears only when is_show_hero_intro is true.
            ShowTipPanel(heroID, camp, m_cfg.GetBool("is_show_hero_intro"));
        }
    }

    private void ShowTipPanel(string heroID, string camp, bool isShow)
    {
        GameObject tipPanel = gameObject.FindSubObjectRecursive("TipPanel");
        tipPanel.SetActive(isShow);
        if (!isShow)
        {
            return;
        }           
        JsonTree heroCfg = ConfigManager.GetConfig("object").GetSubJsonTree(heroID);
        // For the attacking side, when the player's HeroController exists, GetHeroByID replaces
        // the static config with the player's own data for that hero.
        if (camp == "1")    // 攻方时，优先显示玩家的武将信息
        {
            GameObject mainActor = GlobalManager.instance.currentBattleState.GetAPlayer();
            HeroController hero = mainActor.GetHeroController();
            if (hero != null)
            {
                heroCfg = hero.GetHeroByID(heroID);
            }
        }

        string corps_tianzai = Localization.Get("s_corps_tianzai");
        // The attacking side's label uses the localized default text unless a main actor exists,
        // in which case the actor's "name" is used.
        if (GlobalManager.main_actor != null)
        {
            corps_tianzai = GlobalManager.main_actor.GetPropController().GetString("name");
        }

        string corps_wangling = Localization.Get("s_corps_wangling");

        UILabel tipName = NGUIEx.GetWidget<UILabel>(tipPanel, "name");

        int quality = 1;
        // Config entries of type "hero" without newbie_flag use their "quality" directly.
        // Everything else maps "quality_level_show" through QualityLevelToQuality and takes that
        // entry's "quality".
        if (heroCfg.GetString("type") == "hero" && !heroCfg.GetBool("newbie_flag"))
        {
            quality = heroCfg.GetInt("quality");
        }
        else
        {
            var qualityLevel = heroCfg.GetInt("quality_level_show");
            var qualityCfg = HeroController.QualityLevelToQuality(qualityLevel);
            quality = qualityCfg.GetInt("quality");
        }


        Color color = XColorTable.QualityToColor(quality);
        // The colour code prefixes the name and the quality label, and "[-]" ends the colour; the
        // English name after it keeps the default colour.
        string qualitybbcodeColor = XColorTable.ColorToBBCode(color);
        string zh_name = qualitybbcodeColor + Localization.Get(heroCfg.GetString("name")) + "[-]";
        string en_name = Localization.Get(heroCfg.GetString("name2"));
        tipName.text = zh_name + "(" + en_name + ")";
        //hero_quality
        NGUIEx.GetWidget<UILabel>(tipPanel, "HeroQuality").text = qualitybbcodeColor + HeroController.QualityToName(quality) + "[-]";

        //hero_talent
        NGUIEx.GetWidget<UILabel>(tipPanel, "position_desc").SetTextKey(heroCfg.GetString("position_desc"));

        NGUIEx.GetWidget<UISprite>(tipPanel, "icon_talent").SetSpriteName(HeroController.GetTalentSpriteName(heroCfg));

        //hero_description
        NGUIEx.GetWidget<UILabel>(tipPanel, "desc").SetTextKey(heroCfg.GetString("desc"));

        XViewBox heroVb = NGUIEx.GetWidget<XViewBox>(tipPanel, "vb");
        heroVb.showTip = false;
        heroVb.SetHero(heroCfg);

        Vector3 finalPos;
        UIMgr.UISlideType slide;
        GameObject tipPos;
        // The attacking side's panel is placed at RightTipPos and slides right to left; the other
        // side uses LeftTipPos and slides left to right.
        if (camp == "1")
        {
            tipPos = gameObject.FindSubObjectRecursive("RightTipPos");
            finalPos = tipPos.GetPosition();
            slide = UIMgr.UISlideType.RIGHT_TO_LEFT;
            NGUIEx.GetWidget<UILabel>(tipPanel, "camp").text = corps_tianzai;
        }
        else
        {                   
            tipPos = gameObject.FindSubObjectRecursive("LeftTipPos");
            finalPos = tipPos.GetPosition();
            slide = UIMgr.UISlideType.LEFT_TO_RIGHT;
            NGUIEx.GetWidget<UILabel>(tipPanel, "camp").text = corps_wangling;
        }

        // The panel is moved to its final position before the slide effect is started on it.
        tipPanel.SetPosition(finalPos);
        //描述箱子等UI动画
        UIMgr.SlideOutEffect(tipPanel, slide, () => { });
    }

    private void ClickCallBack()
    {
        // The dialog closes before the callback runs, and the callback always receives
        // XEvent.Empty.
        CloseUI();
        if (m_cb != null)
        {
            m_cb(XEvent.Empty);
        }
    }

    public override void OnEscape()
    {
        ClickCallBack();
    }

     static public void Say(JsonTree cfg, CsCallbackFunc cb)
     {
         UIMgr.instance.ShowUI("HeroDialogUI", JsonTree.Create(
            "cfg", cfg,
            "cb", cb));
     }

     [ContextMenu("Test")]
     private void Test()
     {
         Say(JsonTree.Create("hero_id", "100", "words", "xxxx"), (e) =>
         {
             Debug.Log("dialog finish");
         });
     }
}
