/*
 * Shows a modal popup for a single mail, which ShowMail passes in the event parameters under
 * "mail". UpdateUI fills the title, sender, formatted body, a reward layout and a take button.
 * Taking the mail calls MailController.TakeMail. When that completes, it closes this popup and
 * reopens the mailbox from the local list if mail remains, or closes the mailbox otherwise.
 * Clicking the screen also closes the popup.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UIMail : XUI
{
    JsonTree m_mail;

    private UIMail()
    {    
        modal = MODAL_TYPE.MODAL_WITH_DARK;
    }
    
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
            base.OnShow(ev);

            // Reads the key set by ShowMail; UpdateUI dereferences m_mail, so a missing mail
            // throws and is logged by the catch below.
            m_mail = ev.ps.GetObject("mail") as JsonTree;

            UpdateUI();
        }
        catch (Exception e)
        {
            GlobalManager.LogException(e);
        }
    }

    void UpdateUI() 
    {		
        xWidget<UILabel>("title_text").SetTextKey(m_mail.GetString("title"));
        xWidget<UILabel>("sender_name").SetTextKey(m_mail.GetString("sender_name"));

        // The mail text is a localization key; the localized string may contain format
        // placeholders.
        string mesg = Localization.Get(m_mail.GetString("text"));
        int ps_count = m_mail.GetInt("ps_count");
        // ps_count only decides whether formatting happens. All three ps values are always passed,
        // and string.Format ignores arguments the text does not reference.
        if (ps_count != 0)
        {
            mesg = string.Format(mesg, new object[] {
                m_mail.GetString("ps_0"),
                m_mail.GetString("ps_1"),
                m_mail.GetString("ps_2")
            }).ToString();
        }

        xWidget<UILabel>("text_text").text = mesg;
        UpdateRewardInfo();

        UIButton takeBtn = xButton("take");
        // Already-taken mail gets a disabled button and no new listener.
        if (m_mail.GetString("status") == "taken")
        {
            takeBtn.isEnabled = false;
        }
        else 
        {
            takeBtn.isEnabled = true;
            takeBtn.SetListener(delegate {
                MailController ctrl = GlobalManager.main_actor.GetMailController();
                ctrl.TakeMail(m_mail, delegate {
                    CloseUI();

                    // The controller's list is checked after the take completes, so the decision
                    // reflects the mail just removed.
                    if (ctrl.mailList.Count > 0)
                    {
                        // false reopens the mailbox from the existing list without another server
                        // request.
                        UIMailBox.ShowMailBox(false);
                    }
                    else 
                    {
                        UIMgr.instance.CloseUI("MailBoxUI");
                    }
                });
            });
        }

        
    }

    void UpdateRewardInfo() {
        try {
            XLayout reward_layout = xWidget<XLayout>("reward_layout");

            reward_layout.auto_adjust_size = true;
            reward_layout.pivot = UIWidget.Pivot.TopLeft;
            // Clearing before adding rows keeps a reopened popup from stacking old rewards.
            reward_layout.Clear();
            reward_layout.SetCSSTag("mail/content");

            XLayout row = null;

            string max_skill_point = m_mail.GetString("max_skill_points");
            // Each reward type gets its own row only when present; zero or empty values add
            // nothing.
            if (!string.IsNullOrEmpty(max_skill_point)) {
                row = reward_layout.AddHorizontal().SetCSSTag("mail/line");
                row.AddHorizontal().AddTextKey("s_max_skill_points");
                row.AddHorizontal().AddText(max_skill_point);
            }

            if (m_mail.GetInt("diamond") != 0) {
                row = reward_layout.AddHorizontal().SetCSSTag("mail/line");
                row.AddDiamond(m_mail.GetInt("diamond"));
            }

            if (m_mail.GetInt("money") != 0) {
                row = reward_layout.AddHorizontal().SetCSSTag("mail/line");
                row.AddMoney(m_mail.GetInt("money"));
            }

            if (m_mail.GetInt("tw") != 0) {
                row = reward_layout.AddHorizontal().SetCSSTag("mail/line");
                row.AddTW(m_mail.GetInt("tw"));
            }

            if (m_mail.GetInt("honor") != 0) {
                row = reward_layout.AddHorizontal().SetCSSTag("mail/line");
                row.AddHonor(m_mail.GetInt("honor"));
            }

            List<string> item_list = m_mail.GetStringList("item_list");
            if (item_list.Count != 0) {
                row = reward_layout.AddHorizontal().SetCSSTag("mail/line");
                // The string list is converted to id/count pairs before being handed to the
                // layout.
                row.AddItemList(JsonTree.ToID_CountArray(item_list), 3);
            }

            // Layout runs once after all rows are added so sizing accounts for every row.
            reward_layout.Layout();

        }
        catch (Exception e) {
            GlobalManager.LogException(e);
        }
    }

    protected override void OnClickScreen()
    {
        base.OnClickScreen();
        CloseUI();
    }

    //////////// 静态方法
    public static void ShowMail(JsonTree mail)
    {
        // Wraps the mail under the "mail" key that OnShow reads back.
        UIMgr.instance.ShowUI("MailUI", JsonTree.Create(new object[] { "mail", mail }));
    }
}
