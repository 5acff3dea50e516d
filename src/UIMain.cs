/*
 * Runs the full-screen main city screen. OnStart wires the entry buttons; some open their UI
 * directly and others go through the TestShow coroutine, which waits for ShowUIAsync. OnShow
 * subscribes to vip_level, mail_count and level changes and to four guide events, forwards
 * top-frame input to the main camera, shows chat, switches the camera to its City state, and then
 * calls UpdateUI. UpdateUI fills the player summary, mailbox, Android achievement button, VIP
 * badge, nation power and guide markers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

public class UIMain : XUI
{
    PropController m_propCtrl;

    private UIMain()
    {
        isNeedGoBack = true;
        uiType = UI_TYPE.FULL_SCREEN;
    }

    protected override void OnStart()
    {
        base.OnStart();

        try {
            xButton("portrait_area").SetListener(delegate {
                UIMgr.instance.ShowUI("ActorDetailUI");
            });

            xButton( "Friend" ).SetListener( delegate
            {
                FeatureController fc = GlobalManager.main_actor.GetFeatureController();
                // Friend opens only when the feature is unlocked; otherwise the controller's
                // unlock message is shown.
                if ( !fc.IsFeatureOpen( "friend" ) )
                {
                    UIMgr.instance.ShowMessage( fc.GetFeatureOpenStr( "friend" ) );
                }
                else
                {
                    UIMgr.instance.ShowUI( "FriendMainUI" );
                }
            });

            xButton("Lottery").SetListener(delegate {
                UIMgr.instance.ShowUI("LotteryUI");
            });

            xButton("hand_book").SetListener(delegate
            {
                UIMgr.instance.ShowUI("HandbookUI");
            });

            UIButton daily_button = xButton("Daily");
            daily_button.SetListener(delegate
            {
                GlobalManager.instance.StartCoroutine( TestShow( "DailyTaskUI" ) );
            });

            UIButton achievement_button = xButton("Target");
            achievement_button.SetListener(delegate {
                UIMgr.instance.ShowUI("AchievementUI");
            });

            xButton("Hero").SetListener(delegate {
                GlobalManager.instance.StartCoroutine(TestShow("HeroListUI"));
            });
            xButton("Item").SetListener(delegate {
                GlobalManager.instance.StartCoroutine(TestShow("PacketUI"));
            });
            xButton("nation").SetListener(delegate {

                UIMgr.instance.ShowUI("NationDetailUI");
            });

            xButton("SignIn").SetListener(delegate {
                GlobalManager.instance.StartCoroutine(TestShow("SignInUI"));
            });

            xButton("Activity").SetListener(delegate {
                UIActivity.Show();
            });
        }
        catch (Exception e) {
            GlobalManager.LogException(e);
        }
    }

    /// <summary>
    /// Started on GlobalManager's instance, so the coroutine runs on that object and yields until
    /// ShowUIAsync for uiName completes.
    /// </summary>
    IEnumerator TestShow( string uiName )
    {
        float now = Time.time;
        yield return GlobalManager.instance.StartCoroutine( UIMgr.instance.ShowUIAsync( uiName, JsonTree.Empty, false ) );
        float usedTime = Time.time - now;
    }

    /// <summary>
    /// Any of these four guide events refreshes every guide marker, not just the related button.
    /// </summary>
    void SetGuidePointListener()
    {
        GuideController gc = GlobalManager.main_actor.GetComponent<GuideController>();
        gc.SetEventListener("actor", this, delegate (XEvent e) {
            CheckGuidePoint();
        });
        gc.SetEventListener("signin", this, delegate (XEvent e) {
            CheckGuidePoint();
        });
        gc.SetEventListener("mail", this, delegate (XEvent e) {
            CheckGuidePoint();
        });
        gc.SetEventListener("new_act", this, delegate (XEvent e) {
            CheckGuidePoint();
        });
    }
    
    protected override void OnShow(XEvent ev)
    {
        try
        {
            base.OnShow(ev);
            
            m_propCtrl = GlobalManager.main_actor.GetPropController();
            // vip_level refreshes only the VIP badge, mail_count only the mailbox, while a level
            // change rebuilds the whole summary.
            m_propCtrl.SetPropertyChangeEventListener("vip_level", this, delegate(XEvent e) {
                UpdateVip();
            });
            m_propCtrl.SetPropertyChangeEventListener("mail_count", this, delegate(XEvent e) {
                UpdateMailBox();
            });
            m_propCtrl.SetPropertyChangeEventListener("level", this, delegate(XEvent e) {
                UpdateUI();
            });

            SetGuidePointListener();

            // Input on the top frame is forwarded to the main camera object.
            this.topFrame.GetComponent<UIForwardEvents>().target = GlobalManager.mainCamera.gameObject;
            
            UIChatPortable.Show();
            xWidget<XResourceBar>("ResourceBar").UpdateUI();
            // The camera is switched to its City state with an empty parameter tree.
            GlobalManager.mainCamera.GetComponent<CameraController>().GotoState("City", new JsonTree());
            
            UpdateUI();
            GlobalManager.main_actor.GetGuideController().OnMainUIShow();
        }
        catch (Exception e)
        {
            GlobalManager.LogException(e);
        }
    }

    protected override void OnClose(XEvent ev)
    {
        try
        {
            base.OnClose(ev);
        }
        catch (Exception e)
        {
            GlobalManager.LogException(e);
        }
    }

    /// <summary>
    /// Slots under name_area are children named "1", "2", and so on. Slot i+1 shows team hero i
    /// with render-texture index i, and extra slots are hidden.
    /// </summary>
    void InitSceneHeros()
    {
        MainlineController mc = GlobalManager.main_actor.GetComponent<MainlineController>();
        List<JsonTree> heros = mc.GetTeamHeros();
        GameObject heroArea = base.gameObject.FindSubObjectRecursive("name_area");
        for (int i = 0; i < heroArea.transform.childCount; i++) 
        {
            GameObject item = heroArea.FindSubObject("" + (i+1));
            // A missing numbered child is skipped without affecting the other slots.
            if (item == null) {
                continue;
            }
            
            if (i < heros.Count)
            {
                JsonTree hero = heros[i];
                item.gameObject.SetActive(true);
                
                XHeroNameLabel label = item.GetWidget<XHeroNameLabel>("name");
                label.hero = hero;

                XModelPreviewer previewer = item.GetWidget<XModelPreviewer>("model");
                previewer.rttNo = i;
                // scale defaults to 1 when the hero entry has none.
                previewer.PreviewModel(hero.GetString("res_path"), hero.GetFloat("scale", 1));
            }
            else 
            {
                item.gameObject.SetActive(false);
            }
        }
    }

    void UpdateUI()
    {
        try
        {
            GameObject playerDesc = base.gameObject.FindSubObjectRecursive("portrait_area");

		    MainActorController actorCtrl = GlobalManager.main_actor.GetMainActorController();
            NationController nationCtrl = GlobalManager.main_actor.GetNationCotroller();

		    playerDesc.GetWidget<UILabel>("name").text = m_propCtrl.GetString("name");
            playerDesc.GetWidget<UILabel>("level").text = "Lv " +  m_propCtrl.GetString("level");
            playerDesc.GetWidget<UISprite>("Icon").SetSpriteName(actorCtrl.nobiltiy.GetString("icon"));

            UILabel combatPowerLbl = playerDesc.GetWidget<UILabel>("combatPower");
            combatPowerLbl.text = actorCtrl.GetTeamCombatPower().ToString();

            // Registered on each UpdateUI call, so the combat power label updates whenever the
            // hero property changes.
            m_propCtrl.SetPropertyChangeEventListener("hero", this, delegate(XEvent e) {
                combatPowerLbl.text = actorCtrl.GetTeamCombatPower().ToString();
            });

            UpdateMailBox();
            UpdateGameCenter();
            UpdateVip();

            JsonTree cacheConfig = ConfigManager.GetConfig("nation_grow");
            string level = nationCtrl.nationLevel.ToString();
            JsonTree config = cacheConfig.GetSubJsonTree(level);

            UISprite sprite = this.xWidget<UISprite>("nation");
            // Nation power is shown through LocalizationMgr's number formatting.
            sprite.GetWidget<UILabel>("nation_power").text = LocalizationMgr.FormatNumber(nationCtrl.nationPower);

            CheckGuidePoint();
        }        
        catch (Exception e)
        {
            GlobalManager.LogException(e);
        }
    }

    void UpdateMailBox()
    {
        // The mailbox shows when mail exists or when misc config always_show_mail is set; that
        // flag defaults to false.
        bool b_show_mail_box = (m_propCtrl.GetInt("mail_count") > 0) || (ConfigManager.misc.GetBool("always_show_mail", false) == true);
        if (b_show_mail_box)
        {
            xSubObject("mail_box").SetActive(true);
            xButton("mail_box").SetListener(delegate {
                // true makes the mailbox fetch the list from the server before opening.
                UIMailBox.ShowMailBox(true);
            });
        }
        else 
        {
            xSubObject("mail_box").SetActive(false);
        }
    }

    void UpdateGameCenter() {
        // Only Android touches the ggs object; on other platforms it stays in whatever state the
        // prefab gives it.
        if (Application.platform == RuntimePlatform.Android) {
            if (ResourceManager.serverConfig.GetBool("support_gc")) {
                xSubObject("ggs").SetActive(true);
                xButton("ggs").SetListener(delegate {
                    GlobalManager.main_actor.GetGameCenterController().ShowArchievementUI();
                });
            }
            else {
                xSubObject("ggs").SetActive(false);
            }
        }
    }

    void UpdateVip()
    {
        int vip_level = GlobalManager.main_actor.GetMainActorController().vip_level;
        GameObject vip = base.gameObject.FindSubObjectRecursive("VipArea");
        // A VIP level of zero or below hides the badge; otherwise the badge shows the level
        // number.
        if (vip_level <= 0)
        {
            vip.SetActive(false);
        }
        else 
        {
            vip.SetActive(true);
            vip.GetComponentInChildren<UILabel>().text = vip_level.ToString();
        }
    }

    void CheckGuidePoint() {
        GuideController gc = GlobalManager.main_actor.GetComponent<GuideController>();
        
        // Each marker reflects IsNeedHandle for its key; Basic uses the top-level "actor" key, and
        // the other actor buttons use its sub-keys.
        xButton("Basic").SetGuidePoint(gc.IsNeedHandle("actor"));
        xButton("Hero").SetGuidePoint(gc.IsNeedHandle("actor.hero"));
        xButton("Item").SetGuidePoint(gc.IsNeedHandle("actor.item"));
        xButton("Target").SetGuidePoint(gc.IsNeedHandle("actor.achievement"));
        xButton("Daily").SetGuidePoint(gc.IsNeedHandle("actor.daily"));
        xButton("Friend").SetGuidePoint(gc.IsNeedHandle("actor.friend"));
        xButton("hand_book").SetGuidePoint(gc.IsNeedHandle("actor.handbook"));
        xButton("Lottery").SetGuidePoint(gc.IsNeedHandle("actor.lottery"));
        xButton("SignIn").SetGuidePoint(gc.IsNeedHandle("signin"));
        xButton("Activity").SetGuidePoint(gc.IsNeedHandle("new_act"));
        
        xSubObject("mail_box").SetGuidePoint(gc.IsNeedHandle("mail"));
    }

    public override void OnEscape() {
        // Escape returns to the previous UI through the current game state.
        GlobalManager.instance.currentState.ReturnToLastUI();
    }
}
