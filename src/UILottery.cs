/*
 * Builds a full-screen lottery screen with three draw panels, each filled from the "lottery"
 * config entry "1", "2" or "3" and from the actor's lottery properties. OnShow caches the lottery
 * and actor controllers and the two anchor objects, then UpdateUI refreshes every panel and moves
 * the view to one anchor depending on whether the third panel ended up visible. The first two
 * panels work out the free-draw cooldown from server UTC time. When a countdown ends, the panel
 * calls its own update again if the UI is still active. Each buy button passes its config key and
 * a ten-draw flag to StartLottery.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UILottery : XUI {
    /// <summary>
    /// Set in OnShow. The buy-button delegates read it at click time, and UpdateShenshiLottery
    /// reads its shenshiList, so it must be assigned before UpdateUI runs.
    /// </summary>
    LotteryController m_lotteryCtrl;
    MainActorController m_actorCtrl;
    /// <summary>
    /// Anchors are looked up once in OnShow; UpdateUI reads their positions, so it must run after
    /// they are assigned.
    /// </summary>
    GameObject m_anchor2;
    GameObject m_anchor3;

    private UILottery()
    {    
        modal = MODAL_TYPE.MODAL_WITH_DARK;
        uiType = UI_TYPE.FULL_SCREEN;
        isNeedGoBack = true;        
    }
    
    /// <summary>
    /// The base call is wrapped so a failure during start is logged instead of propagating out of
    /// the UI framework.
    /// </summary>
    protected override void OnStart()
    {
        try {
            base.OnStart();
        }
        catch (Exception e)
        {
            GlobalManager.LogException(e);
        }
    }
     
    protected override void OnShow(XEvent ev)
    {
        try
        {
            // Both controllers are cached here because the panel updates and button delegates use
            // them.
            m_lotteryCtrl = GlobalManager.main_actor.GetLotteryController();
            m_actorCtrl = GlobalManager.main_actor.GetMainActorController();

            base.OnShow(ev);

            // Shows the SystemBar UI alongside this screen each time it opens.
            UIMgr.instance.ShowUI("SystemBar");

            m_anchor2 = xSubObject("anchor_2");
            m_anchor3 = xSubObject("anchor_3");

            UpdateUI();
        }
        catch (Exception e)
        {
            GlobalManager.LogException(e);
        }
    }

    void UpdateUI()
    {
        UpdateMoneyLottery();
        UpdateDiamondLottery();
        UpdateShenshiLottery();

        // UpdateShenshiLottery just above decides whether this panel is active, so this check must
        // come after it.
        GameObject shenshi = xSubObject("lottery_shenshi");
        // If the VIP check hid the third panel, the view moves to the second anchor; otherwise it
        // moves to the third.
        if (shenshi.activeSelf)
        {
            MoveTo(m_anchor3.GetPosition());
        }
        else
        {
            MoveTo(m_anchor2.GetPosition());
        }
    }

    /// <summary>
    /// Both properties re-read the actor's props on every access, so each panel refresh sees the
    /// current free times and draw times.
    /// </summary>
    public JsonTree money_lottery { get { return GlobalManager.main_actor.GetPropController().GetSubJsonTree("lottery.money"); } }
    public JsonTree diamond_lottery { get { return GlobalManager.main_actor.GetPropController().GetSubJsonTree("lottery.diamond"); } }

    void UpdateMoneyLottery()
    {
        try 
        {
            UIWidget widget = this.xWidget<UIWidget>("lottery_money");
            JsonTree config = ConfigManager.GetConfig("lottery", "1");

            widget.GetWidget<UILabel>("lottery_name").SetTextKey(config.GetString("name"));
            widget.GetWidget<UILabel>("lottery_desc").SetTextKey(config.GetString("desc"));
            widget.GetWidget<UILabel>("lbl_money_count_once").text = config.GetString("need_currency");
            // The ten-draw price is round(10 × consec_discount × need_currency); for example,
            // need_currency 100 and consec_discount 0.9 give 900.
            widget.GetWidget<UILabel>("lbl_money_count_ten").text = System.Math.Round(10 * config.GetFloat("consec_discount") * config.GetInt("need_currency")).ToString();
            
            GameObject free_area = widget.gameObject.FindSubObject("free_area");
            int free_times = money_lottery.GetInt("free_times");
            // With no free draws left, free_area is switched to its times_used_up child and no
            // cooldown is computed.
            if (free_times <= 0)
            {
                UIMgr.MutualActivate(free_area, "times_used_up");
            }
            else 
            {
                GameObject cd_area = UIMgr.MutualActivate(free_area, "cd_area");
                DateTime last_free_lottery_time = money_lottery.GetTime("free_lottery_time");
                // Time elapsed since the last free draw, measured against server time rather than
                // the device clock.
                TimeSpan t = GlobalManager.serverUTCTime - last_free_lottery_time;
                // free_cd is configured in minutes and converted to seconds; for example, 10 gives
                // 600.
                int free_cd = config.GetInt("free_cd") * 60;

                // Example: free_cd 600 s and last free draw 450 s ago leave 150 s, so the in_cd
                // branch counts down 150 s.
                double remain_time = free_cd - t.TotalSeconds;
                // The threshold is below 1 rather than 0 because the countdown takes whole
                // seconds; 0.4 s would truncate to a zero-length countdown.
                if (remain_time < 1)
                {
                    GameObject no_cd = UIMgr.MutualActivate(cd_area, "no_cd");
                    // Shows the remaining free draws against the misc maximum, for example "2/5".
                    no_cd.GetWidget<UILabel>("free_times").text = free_times + "/" + ConfigManager.misc.GetInt("max_lottery_money_free_times");
                    // A free draw is available, so the single-draw price shows 0 instead of the
                    // configured cost.
                    widget.GetWidget<UILabel>("lbl_money_count_once").text = "0";
                }
                else 
                {
                    GameObject in_cd = UIMgr.MutualActivate(cd_area, "in_cd");
                    // When the countdown finishes, the panel is rebuilt only while this UI is
                    // active, which flips it to the no_cd state.
                    in_cd.GetWidget<XCountdown>("times_cd").StartCountdown((int)remain_time, XCountdown.MODE.H_M_S, delegate {
                        if (IsActive()) {
                            UpdateMoneyLottery();
                        }                        
                    });
                }
            }

            widget.GetWidget<UIButton>("buy").SetListener(delegate {
                // "1" is the same key used for the config lookup above; false requests a single
                // draw.
                m_lotteryCtrl.StartLottery("1", false);
            });

            widget.GetWidget<UIButton>("buy_ten").SetListener(delegate {
                // true requests the ten-draw variant priced on the ten-draw label.
                m_lotteryCtrl.StartLottery("1", true);
            });
        }
        catch (Exception e)
        {
            GlobalManager.LogException(e);
        }
    }


    void UpdateDiamondLottery()
    {
        try
        {
            UIWidget widget = this.xWidget<UIWidget>("lottery_diamond");
            JsonTree config = ConfigManager.GetConfig("lottery", "2");

            widget.GetWidget<UILabel>("lottery_name").SetTextKey(config.GetString("name"));
            widget.GetWidget<UILabel>("lottery_desc").SetTextKey(config.GetString("desc"));
            widget.GetWidget<UILabel>("lbl_money_count_once").text = config.GetString("need_currency");
            widget.GetWidget<UILabel>("lbl_money_count_ten").text = System.Math.Round(10 * config.GetFloat("consec_discount") * config.GetInt("need_currency")).ToString();
            
            // 钻石抽奖提示
            string tip = string.Empty;
            // A times value of 0 means the player has never drawn here, so the first-draw tip key
            // is used instead of the server-provided slogan.
            if (diamond_lottery.GetInt("times") == 0)
            {
                tip = "s_first_lottery_tip";
            }
            else
            {
                tip = GlobalManager.main_actor.GetPropController().GetString("slogan.diamond_lottery_tip");
            }

            // An empty slogan hides the tip object entirely rather than showing an empty label.
            if (!string.IsNullOrEmpty(tip)) 
            {
                widget.gameObject.FindSubObject("lottery_tip").SetActive(true);
                widget.GetWidget<UILabel>("lottery_tip").SetTextKey(tip);
            }
            else
            {
                widget.gameObject.FindSubObject("lottery_tip").SetActive(false);
            }
            
            GameObject free_area = widget.gameObject.FindSubObject("free_area");

            // Unlike the money panel, there is no free-times limit here; only the cooldown decides
            // whether the draw is free.
            DateTime last_free_lottery_time = diamond_lottery.GetTime("free_lottery_time");
            TimeSpan t = GlobalManager.serverUTCTime - last_free_lottery_time;
            int free_cd = config.GetInt("free_cd") * 60;
            
            double remain_time = free_cd - t.TotalSeconds;
            if (remain_time < 1)
            {
                GameObject no_cd = UIMgr.MutualActivate(free_area, "no_cd");
                // Free draw ready, so the single-draw price label is overwritten with 0.
                widget.GetWidget<UILabel>("lbl_money_count_once").text = "0";
            }
            else
            {
                GameObject in_cd = UIMgr.MutualActivate(free_area, "in_cd");
                // The countdown callback re-runs this method only if the UI is still active.
                in_cd.GetWidget<XCountdown>("times_cd").StartCountdown((int)remain_time, XCountdown.MODE.H_M_S, delegate {
                    if (IsActive()) {
                        UpdateDiamondLottery();
                    }
                });
            }

            widget.GetWidget<UIButton>("buy").SetListener(delegate {
                m_lotteryCtrl.StartLottery("2", false);
            });

            widget.GetWidget<UIButton>("buy_ten").SetListener(delegate {
                m_lotteryCtrl.StartLottery("2", true);
            });
        }
        catch (Exception e)
        {
            GlobalManager.LogException(e);
        }
    }

    void UpdateShenshiLottery()
    {
        try
        {
            GameObject widget = xSubObject("lottery_shenshi");
            JsonTree config = ConfigManager.GetConfig("lottery", "3");

            // Below show_vip_level the panel is hidden and nothing else is updated; UpdateUI then
            // uses the second anchor.
            if (m_actorCtrl.vip_level < config.GetInt("show_vip_level")) 
            {
                widget.SetActive(false);
                return;
            }
            else 
            {
                widget.SetActive(true);
            }

            // box_4 names an entry in the "object" config whose res_path gives the preview model
            // and whose name2 gives the hero description key.
            string box_type = config.GetString("box_4");

            string resPath = ConfigManager.GetConfig("object", box_type).GetString("res_path");
            GameObject model = widget.FindSubObjectRecursive("model");
            // An empty res_path hides the model instead of calling the previewer.
            if (!string.IsNullOrEmpty(resPath)) {
                model.SetActive(true);
                XModelPreviewer previewer = model.GetComponent<XModelPreviewer>();
                previewer.PreviewModel(resPath, 1);
            }
            else {
                model.SetActive(false);
            }

            widget.GetWidget<UILabel>("lottery_name").SetTextKey(config.GetString("name"));
            widget.GetWidget<UILabel>("lottery_desc").SetTextKey(config.GetString("desc"));
            widget.GetWidget<UILabel>("lbl_money_count_once").text = config.GetString("need_currency");
            widget.GetWidget<UILabel>("lbl_money_count_ten").text = System.Math.Round(10 * config.GetFloat("consec_discount") * config.GetInt("need_currency")).ToString();

            widget.GetWidget<UILabel>("lottery_hero_desc").SetTextKey(ConfigManager.GetConfig("object", box_type).GetString("name2"));

            // 充值提示
            GameObject open_tip = widget.gameObject.FindSubObject("open_tip");
            // A second, separate VIP threshold: the panel can be visible at show_vip_level yet
            // have both buy buttons disabled until vip_level is reached.
            bool b_shenshi_open = (m_actorCtrl.vip_level >= config.GetInt("vip_level"));
            open_tip.SetActive(!b_shenshi_open);
            if (open_tip.activeSelf) {
                // The tip is shown only while locked and formats the required VIP level into the
                // localized text.
                open_tip.GetComponentInChildren<UILabel>().text = string.Format(Localization.Get("s_shenshi_lottery_open_tip"), config.GetInt("vip_level")).ToString();
            }

            // The item list is looked up on the whole UI, not inside the panel object.
            XList item_list = this.xWidget<XList>("item_list");

            List<JsonTree> shenshiList = m_lotteryCtrl.shenshiList;
            // The list is resized to the controller's entries, and each cell's XViewBox shows the
            // entry at the same index.
            item_list.Resize(shenshiList.Count);
            for (int i = 0; i < shenshiList.Count; ++i) {
                UIWidget item_cell = item_list[i];
                JsonTree package_item = shenshiList[i];
                item_cell.GetComponent<XViewBox>().SetItem(package_item);
            }

            UIButton buy_btn = widget.GetWidget<UIButton>("buy");
            // Buttons stay visible but disabled while the VIP requirement is not met.
            buy_btn.isEnabled = b_shenshi_open;
            buy_btn.SetListener(delegate {
                m_lotteryCtrl.StartLottery("3", false);
            });

            UIButton buy_ten_btn = widget.GetWidget<UIButton>("buy_ten");
            buy_ten_btn.isEnabled = b_shenshi_open;
            buy_ten_btn.SetListener(delegate {
                m_lotteryCtrl.StartLottery("3", true);
            });
        }
        catch (Exception e)
        {
            GlobalManager.LogException(e);
        }
    }
}
