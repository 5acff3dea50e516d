/*
 * Opens a mailbox window that lists the MailController's mails, one cell each, with title, reward
 * preview, sender, date and taken status. Clicking a cell opens UIMail for that mail. ShowMailBox
 * can first fetch the list from the server and open the window only in the fetch callback.
 */
using System;
using System.Linq;
using System.Text;
using UnityEngine;

public class UIMailBox : XUI
{
    MailController m_mailCtrl;

    private UIMailBox()
    {
        isNeedGoBack = true;
    }
    
    protected override void OnStart()
    {
        base.OnStart();
    }
    
    protected override void OnShow(XEvent ev)
    {
        try
        {
            base.OnShow(ev);

            m_mailCtrl = GlobalManager.main_actor.GetMailController();

            XList mailList = this.xWidget<XList>("mail_list");

            mailList.autoScrollMode = XList.AUTO_SCROLL_MODE.FIRST;

            UpdateUI();
        }
        catch (Exception e)
        {
            GlobalManager.LogException(e);
        }
    }

    void UpdateUI()
    {
        XList mailList = this.xWidget<XList>("mail_list");
        // The cell count comes from the controller's list, so the loop below indexes both
        // collections with the same bounds.
        mailList.Resize(m_mailCtrl.mailList.Count);

		for (int i = 0; i < mailList.count; ++i)
		{
		    // mail is declared inside the loop body, so each click delegate captures its own mail.
		    JsonTree mail = m_mailCtrl.mailList[i];

		    UIWidget cellWidget = mailList[i];

			cellWidget.GetWidget<UILabel>("title").SetTextKey(mail.GetString("title"));
            cellWidget.GetWidget<XViewBox>("vb").SetReward(mail);

			cellWidget.GetWidget<UILabel>("sender_name").SetTextKey(mail.GetString("sender_name"));
			// "d" gives the short date pattern of the current culture.
			cellWidget.GetWidget<UILabel>("send_time").text = mail.GetTime("time").ToString("d");

			cellWidget.gameObject.SetListener(delegate {
				UIMail.ShowMail(mail);
			});
            // Untaken mail shows an empty status label.
            cellWidget.GetWidget<UILabel>("status").text = (mail.GetString("status") == "taken") ? Localization.Get("s_mail_taken") : string.Empty;
		}

        // Scroll is updated after all cells are filled; OnShow sets it to auto-scroll to the first
        // item.
        mailList.UpdateScroll();

        xLabel("mail_desc").text = string.Format(Localization.Get("s_mail_desc"), GlobalManager.main_actor.GetPropController().GetInt("mail_count")).ToString();
    }

    public static void ShowMailBox(bool sync_with_server)
    {
        // 先请求服务器，得到邮件列表，才打开邮箱窗口
        if (sync_with_server)
        {
            // The window opens only after the server returns the list, so UpdateUI sees fresh
            // data.
            GlobalManager.main_actor.GetMailController().GetMailList(delegate {
                UIMgr.instance.ShowUI("MailBoxUI");
            });
        }
        else 
        {
            UIMgr.instance.ShowUI("MailBoxUI");
        }
    }
}
