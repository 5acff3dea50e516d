/*
 * Drives the recharge shop screen: a VIP progress header plus a body that toggles between the buy
 * list and a per-level VIP rules page. OnShow calls UpdateUI and registers for the
 * "order_server_pay_ok" event, which runs UpdateUI again while the screen is active. UpdateUI
 * fills the header, then SetShowRule(false) fills the SKU list and the VIP package strip. The
 * vip_rights button flips m_showRule. In rule mode UpdateRule rebuilds the rules text for
 * m_curVipLevel, which the prev and next buttons step through. Only SetShowRule and the prev and
 * next buttons change m_curVipLevel, and only SetShowRule changes m_showRule.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class UIRechargeShop : XUI
{
    /// <summary>
    /// True while the rules page is shown instead of the buy list; the vip_rights button flips it.
    /// </summary>
    private bool m_showRule;
    /// <summary>
    /// VIP level whose rules are being browsed; it starts at the player's level and the prev and
    /// next buttons move it without changing the player.
    /// </summary>
    private int m_curVipLevel;

    private UIRechargeShop()
    {
        modal = XUI.MODAL_TYPE.MODAL_WITH_DARK;
        isNeedGoBack = true;
    }

    protected override void OnStart()
    {
        try
        {
            base.OnStart();
        }
        catch (Exception ex)
        {
            GlobalManager.LogException(ex);
        }
    }

    protected override void OnShow(XEvent e)
    {
        try
        {
            base.OnShow(e);
            GlobalManager.instance.eventService.SetEventListener("order_server_pay_ok", this,
                delegate(XEvent ev)
                {
                    // The event can arrive while the screen is hidden; refreshing only when active
                    // leaves hidden widgets alone.
                    if (this.IsActive())
                    {
                        this.UpdateUI();
                    }
                });

            this.UpdateUI();
        }
        catch (Exception ex)
        {
            GlobalManager.LogException(ex);
        }
    }

    private void UpdateUI()
    {
        PropController propController = GlobalManager.main_actor.GetPropController();
        JsonTree vipConfig = ConfigManager.GetConfig("vip");
        int curVipLevel = propController.GetInt("vip_level");
        // The next level's row is looked up by its number as a string key; a missing row means the
        // player is already at the top level.
        int nextVipLevel = propController.GetInt("vip_level") + 1;
        JsonTree nextVip = vipConfig.GetSubJsonTree("" + nextVipLevel);
        this.xLabel("cur_vip").text = curVipLevel.ToString();

        if (nextVip == null)
        {
            this.xLabel("next_vip").text = string.Empty;
            // At max level the label shows only the recharged diamond total and the bar is pinned
            // full.
            this.xLabel("vip_progress").text = propController.GetString("recharge_diamond");
            this.gameObject.FindSubObjectRecursive("IconNext").SetActive(false);
            this.gameObject.FindSubObjectRecursive("maxVip").SetActive(true);
            this.xWidget<UISlider>("vip_progress").value = 1.0f;
        }
        else
        {
            this.gameObject.FindSubObjectRecursive("IconNext").SetActive(true);
            this.gameObject.FindSubObjectRecursive("maxVip").SetActive(false);
            this.xLabel("next_vip").text = nextVipLevel.ToString();
            this.xLabel("vip_progress").text = propController.GetInt("recharge_diamond") + "/" + nextVip.GetInt("diamond");
            // Both operands are cast to float so the ratio is not cut to 0 by integer division;
            // 150 recharged against a 600 diamond threshold gives "150/600" and a bar value of
            // 0.25.
            this.xWidget<UISlider>("vip_progress").value = (float)propController.GetInt("recharge_diamond") / (float)nextVip.GetInt("diamond");
        }

        NGUIEx.SetListener(xButton("vip_rights"), delegate
        {
            this.SetShowRule(!m_showRule);
        });

        // Every refresh, including one after a payment event, returns the body to the buy list
        // even if the rules page was open.
        this.SetShowRule(false);
    }

    private void SetShowRule(bool b)
    {
        m_showRule = b;

        if (m_showRule)
        {
            // While the rules page is open the toggle button shows the s_recharge text, and
            // pressing it returns to the buy list.
            NGUIEx.SetTextKey(this.xLabel("vip_rights"), "s_recharge");
            // Browsing starts from vip_level on the main actor controller, not from the vip_level
            // property read in UpdateUI.
            this.m_curVipLevel = GlobalManager.main_actor.GetMainActorController().vip_level;
            this.UpdateRule();
        }
        else
        {
            NGUIEx.SetTextKey(this.xLabel("vip_rights"), "s_vip_rights");
            this.UpdateInventory();
            this.UpdatePackageUI();
        }
    }

    private void UpdateRule()
    {
        JsonTree curVip = ConfigManager.GetConfig("vip", m_curVipLevel);
        MainActorController mac = GlobalManager.main_actor.GetMainActorController();

        GameObject vipRuleArea = this.xSubObject("switch").MutualActivate("vip_rule_area");
        vipRuleArea.GetWidget<UILabel>("cur_vip_title").text = string.Format(Localization.Get("s_vip_right_title"), m_curVipLevel).ToString();
        vipRuleArea.GetWidget<UILabel>("need_diamond_prompt").text = string.Format(Localization.Get("s_vip_need_diamond_prompt"), curVip.GetInt("diamond"));

        // Level 0 has no previous level, so the prev button is hidden; otherwise each press lowers
        // the level by one and rebuilds this page.
        if (m_curVipLevel == 0)
        {
            vipRuleArea.FindSubObject("prev_vip_btn").SetActive(false);
        }
        else
        {
            GameObject prevVipButton = vipRuleArea.FindSubObject("prev_vip_btn");
            prevVipButton.SetActive(true);
            NGUIEx.SetListener(vipRuleArea.GetWidget<UIButton>("prev_vip_btn"),
                delegate
                {
                    m_curVipLevel--;
                    this.UpdateRule();
                });
        }

        // The next button is hidden once the browsed level reaches max_vip_level; below that each
        // press raises it by one and rebuilds.
        if (m_curVipLevel >= mac.max_vip_level)
        {
            vipRuleArea.FindSubObject("next_vip_btn").SetActive(false);
        }
        else
        {
            vipRuleArea.FindSubObject("next_vip_btn").SetActive(true);
            NGUIEx.SetListener(vipRuleArea.GetWidget<UIButton>("next_vip_btn"),
                delegate
                {
                    m_curVipLevel++;
                    this.UpdateRule();
                });
        }

        XLayout layout = vipRuleArea.GetWidget<XLayout>("vip_rule_desc");
        // Clearing before rebuilding keeps rows from piling up when the prev and next buttons call
        // this again.
        layout.Clear();
        layout.SetCSSTag("vip_rule_desc");
        layout.auto_adjust_size = false;

        StringBuilder sb = new StringBuilder();

        // Up to three free-text lines come from open_desc_1 to open_desc_3, and empty keys are
        // skipped, so a level may show zero to three.
        for (int i = 1; i <= 3; i++)
        {
            string textKey = curVip.GetString("open_desc_" + i);

            if (!string.IsNullOrEmpty(textKey))
            {
                XLayout line = layout.AddHorizontal().SetCSSTag("vip_rule_desc_line");
                line.AddHorizontal().AddText(Localization.Get(textKey));
            }
        }

        // Ten fixed title and value rows follow, each pairing a localized caption with the raw
        // config value for the browsed level.
        XLayout row = layout.AddHorizontal().SetCSSTag("vip_rule_desc_line");
        row.AddHorizontal().SetCSSTag("vip_rule_desc_title").AddText(Localization.Get("s_vip_buy_stamina_times"));
        row.AddHorizontal().SetCSSTag("vip_rule_desc_value").AddText(curVip.GetString("buy_stamina_times"));
        row = layout.AddHorizontal().SetCSSTag("vip_rule_desc_line");
        row.AddHorizontal().SetCSSTag("vip_rule_desc_title").AddText(Localization.Get("s_vip_buy_energy_times"));
        row.AddHorizontal().SetCSSTag("vip_rule_desc_value").AddText(curVip.GetString("buy_energy_times"));
        row = layout.AddHorizontal().SetCSSTag("vip_rule_desc_line");
        row.AddHorizontal().SetCSSTag("vip_rule_desc_title").AddText(Localization.Get("s_vip_buy_money_times"));
        row.AddHorizontal().SetCSSTag("vip_rule_desc_value").AddText(curVip.GetString("buy_money_times"));
        row = layout.AddHorizontal().SetCSSTag("vip_rule_desc_line");
        row.AddHorizontal().SetCSSTag("vip_rule_desc_title").AddText(Localization.Get("s_vip_sweep_item_count"));
        row.AddHorizontal().SetCSSTag("vip_rule_desc_value").AddText(curVip.GetString("sweep_item_count"));
        row = layout.AddHorizontal().SetCSSTag("vip_rule_desc_line");
        row.AddHorizontal().SetCSSTag("vip_rule_desc_title").AddText(Localization.Get("s_vip_buy_skill_point_times"));
        row.AddHorizontal().SetCSSTag("vip_rule_desc_value").AddText(curVip.GetString("buy_sp_times"));
        row = layout.AddHorizontal().SetCSSTag("vip_rule_desc_line");
        row.AddHorizontal().SetCSSTag("vip_rule_desc_title").AddText(Localization.Get("s_vip_buy_arena_times"));
        row.AddHorizontal().SetCSSTag("vip_rule_desc_value").AddText(curVip.GetString("buy_arena_times"));
        row = layout.AddHorizontal().SetCSSTag("vip_rule_desc_line");
        row.AddHorizontal().SetCSSTag("vip_rule_desc_title").AddText(Localization.Get("s_vip_buy_twm_times"));
        row.AddHorizontal().SetCSSTag("vip_rule_desc_value").AddText(curVip.GetString("buy_twm_times"));
        row = layout.AddHorizontal().SetCSSTag("vip_rule_desc_line");
        row.AddHorizontal().SetCSSTag("vip_rule_desc_title").AddText(Localization.Get("s_reset_mainline_boss_level_times"));
        row.AddHorizontal().SetCSSTag("vip_rule_desc_value").AddText(curVip.GetString("reset_mainline_boss_level_times"));
        row = layout.AddHorizontal().SetCSSTag("vip_rule_desc_line");
        row.AddHorizontal().SetCSSTag("vip_rule_desc_title").AddText(Localization.Get("s_buy_reset_blood_battle_times"));
        row.AddHorizontal().SetCSSTag("vip_rule_desc_value").AddText(curVip.GetString("buy_reset_blood_battle_times"));
        row = layout.AddHorizontal().SetCSSTag("vip_rule_desc_line");
        row.AddHorizontal().SetCSSTag("vip_rule_desc_title").AddText(Localization.Get("s_buy_wml_power_times"));
        row.AddHorizontal().SetCSSTag("vip_rule_desc_value").AddText(curVip.GetString("buy_wml_power_times"));
        layout.Layout();

        // The scroll view is reset after layout so a level with fewer rows is not left scrolled
        // past its content.
        this.gameObject.GetWidget<UIScrollView>("rule_detail").ResetPosition();
    }

    private void UpdateInventory()
    {
        PropController propController = GlobalManager.main_actor.GetPropController();

        GameObject inventoryArea = this.xSubObject("switch").MutualActivate("inventory_area");

        List<JsonTree> skuList = PayController.GetActiveSkuList();
        XList inventoryList = this.xWidget<XList>("inventory");
        // One list cell per active SKU; the loop below fills cells by the same index order as
        // skuList.
        inventoryList.Resize(skuList.Count);

        JsonTree serverPayConfig = ResourceManager.serverConfig.GetSubJsonTree("more_pay_options");

        // When more_pay_options is absent, the alt_payment button keeps whatever active state it
        // already had.
        if (serverPayConfig != null)
        {
            // The alternate payment button shows only if the server flag for the current platform
            // is true; other platforms never show it.
            bool hasAlt = ((Application.platform == RuntimePlatform.Android && serverPayConfig.GetBool("support_android"))
                || (Application.platform == RuntimePlatform.IPhonePlayer && serverPayConfig.GetBool("support_ios")));

            if (hasAlt)
            {
                GameObject altButton = this.xSubObject("alt_payment");
                altButton.SetActive(true);
                NGUIEx.SetListener(altButton.GetComponent<UIButton>(),
                    delegate
                    {
                        // The alternate path sends an empty JsonTree to RequestPay rather than a
                        // specific SKU.
                        GlobalManager.main_actor.GetPayController().RequestPay(JsonTree.Create());
                    });
            }
            else
            {
                GameObject altButton = this.xSubObject("alt_payment");
                altButton.SetActive(false);
            }
        }

        int i = 0;

        foreach (JsonTree sku in skuList)
        {
            UIWidget wobj = inventoryList[i++];
            wobj.GetWidget<UISprite>("item_icon").SetSpriteName(sku.GetString("icon"));

            GameObject titleSwitch = wobj.gameObject.FindSubObjectRecursive("title_switch");

            // A SKU with a name key shows that localized name; otherwise the title shows the
            // diamond count, for example " X 300".
            if (!string.IsNullOrEmpty(sku.GetString("name")))
            {
                GameObject name = titleSwitch.MutualActivate("name");
                name.GetComponentInChildren<UILabel>().SetTextKey(sku.GetString("name"));
            }
            else
            {
                GameObject money = titleSwitch.MutualActivate("money_count");
                money.GetWidget<UILabel>("value").text = " X " + sku.GetString("diamond");
            }

            string giftPlanName = sku.GetString("gift_plan");
            JsonTree giftPlan = ConfigManager.GetConfig("gift_plan", giftPlanName);
            GameObject extraArea = wobj.gameObject.FindSubObject("extra_area");

            // The gift_plan marker is visible exactly when the SKU's gift_plan names an existing
            // gift_plan config entry.
            wobj.gameObject.FindSubObjectRecursive("gift_plan").SetActive(giftPlan != null);

            bool isRecommend = sku.GetBool("recommend");
            GameObject extraInfo = wobj.gameObject.FindSubObjectRecursive("extra_info");

            if (isRecommend)
            {
                extraInfo.SetActive(true);
                extraInfo.GetComponentInChildren<UILabel>().SetTextKey("s_btn_recommend");
            }
            else
            {
                extraInfo.SetActive(false);
            }

            if (giftPlan != null)
            {
                GameObject giftPlanDesc = extraArea.MutualActivate("gift_plan_desc");
                giftPlanDesc.GetComponentInChildren<UILabel>().SetTextKey(giftPlan.GetString("name"));
            }
            else
            {
                GameObject giftArea = extraArea.MutualActivate("gift_money_area");
                bool givengift = false;

                // The bonus text is offered only for a positive gift_diamond when pay history for
                // this SKU id is missing or records zero purchases.
                if (sku.GetInt("gift_diamond") > 0)
                {
                    JsonTree historyInfo = propController.GetSubJsonTree("pay.history." + sku.GetString("id"));

                    if (historyInfo == null || historyInfo.GetInt("times") == 0)
                    {
                        givengift = true;
                    }
                }

                if (givengift)
                {
                    giftArea.GetWidget<UILabel>("gift_desc").text = string.Format(Localization.Get("s_give_as_gift"), sku.GetInt("gift_diamond")).ToString();
                }
                else
                {
                    string text = sku.GetString("text");

                    if (!string.IsNullOrEmpty(text))
                    {
                        giftArea.GetWidget<UILabel>("gift_desc").text = Localization.Get(text);
                    }
                    else
                    {
                        giftArea.GetWidget<UILabel>("gift_desc").text = string.Empty;
                    }

                    // Without the first-purchase bonus the recommend label is hidden as well, even
                    // for a SKU flagged recommend.
                    extraInfo.SetActive(false);
                }
            }

            GameObject recharge = wobj.gameObject.FindSubObjectRecursive("recharge_value");

            if (!string.IsNullOrEmpty(sku.GetString("show_price")))
            {
                recharge.GetWidget<UILabel>("value").text = sku.GetString("show_price");
            }
            else
            {
                // With no show_price the price is built as unit, a space, then price; unit "$" and
                // price "4.99" give "$ 4.99".
                recharge.GetWidget<UILabel>("value").text = sku.GetString("unit") + " " + sku.GetString("price");
            }

            UIButton btn = wobj.GetComponent<UIButton>();

            if (giftPlan != null)
            {
                int remainingDays = GlobalManager.main_actor.GetPayController().GetGiftPlanRemainingDays(giftPlanName);

                // A gift plan with remaining days counts as owned: the button is disabled and the
                // bought marker shown.
                if (remainingDays > 0)
                {
                    btn.isEnabled = false;
                    wobj.gameObject.FindSubObject("bought").SetActive(true);
                    extraInfo.SetActive(false);
                }
                else
                {
                    wobj.gameObject.FindSubObject("bought").SetActive(false);
                    btn.isEnabled = true;
                }
            }
            else
            {
                wobj.gameObject.FindSubObject("bought").SetActive(false);
            }

            // Non-plan SKUs are always enabled, so only a running gift plan leaves the button
            // disabled here.
            if (giftPlan == null) btn.isEnabled = true;

            if (btn.isEnabled)
            {
                // The local copy gives each button's delegate its own SKU instead of the shared
                // loop variable.
                JsonTree btnsku = sku;
                NGUIEx.SetListener(btn,
                    delegate
                    {
                        GlobalManager.main_actor.GetPayController().RequestPay(btnsku);

                        // A SKU with a positive buy_times disables its button right after the pay
                        // request is sent.
                        if (btnsku.GetInt("buy_times") > 0)
                        {
                            btn.isEnabled = false;
                        }
                    });
            }
        }
    }

    public static void Show()
    {
        UIMgr.instance.ShowUI("RechargeShopUI");
    }

    private void UpdatePackageUI()
    {
        GameObject packageUI = this.xSubObject("package_ui");
        List<JsonTree> packageList = this.GetPackageList();

        // With nothing to offer the whole package strip is hidden.
        if (packageList.Count == 0)
        {
            packageUI.SetActive(false);
            return;
        }

        packageUI.SetActive(true);
        XList inventoryList = packageUI.GetWidget<XList>("package_list");
        inventoryList.Resize(packageList.Count);

        for (int i = 0; i < inventoryList.count; i++)
        {
            JsonTree package = packageList[i];
            UIWidget wobj = inventoryList[i];
            string title = string.Format(Localization.Get("s_vip_package_name"), package.GetInt("level"));
            wobj.GetWidget<UILabel>("title").text = title;
            wobj.GetWidget<UISprite>("package_icon").spriteName = package.GetString("package_icon");
            // The discount is computed in integers with the multiply first: a current price of 60
            // against an original of 200 gives 60*100/200 = 30, so 100 - 30 = "70%".
            wobj.GetWidget<UILabel>("name_area/discount/val").text = (100 - package.GetInt("package_cur_price") * 100 / package.GetInt("package_orig_price")).ToString() + "%";
            wobj.GetWidget<UILabel>("orig_price/value").text = package.GetString("package_orig_price");
            wobj.GetWidget<UILabel>("cur_price/value").text = package.GetString("package_cur_price");
            NGUIEx.SetListener(wobj.gameObject, delegate
            {
                // Tapping a cell opens the buy dialog for that VIP config entry.
                UIBuyVipPackage.ShowBuyUI(package);
            });
        }

        inventoryList.UpdateScroll();
    }

    private List<JsonTree> GetPackageList()
    {
        List<JsonTree> packageList = new List<JsonTree>();
        MainActorController mac = GlobalManager.main_actor.GetMainActorController();
        JsonTree vip = GlobalManager.main_actor.GetPropController().GetSubJsonTree("vip");
        // If the player has no vip.package subtree the result stays empty and the package strip is
        // hidden.
        JsonTree purchased = vip.GetSubJsonTree("package");
        int added = 0;

        if (purchased != null)
        {
            JsonTree vipConfig = ConfigManager.GetConfig("vip");

            // Entries are taken in config enumeration order, skipping levels with no
            // package_item_list or one already bought, stopping after four.
            foreach (KeyValuePair<string, object> kv in vipConfig)
            {
                JsonTree node = kv.Value as JsonTree;

                if (string.IsNullOrEmpty(node.GetString("package_item_list")))
                {
                    continue;
                }

                if (purchased.GetSubJsonTree(kv.Key) != null)
                {
                    continue;
                }

                packageList.Add(node);
                added++;

                if (added >= 4)
                {
                    break;
                }
            }
        }

        return packageList;
    }
}
