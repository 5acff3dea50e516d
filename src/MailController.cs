using System.Collections.Generic;

/// <summary>
/// The player's mails, as the server lists them: each with its "uid", "title", "sender_name",
/// "text" (with "ps_count" and "ps_0".."ps_2"), "time", "status" and its rewards.
/// </summary>
public class MailController : XActorBehaviour
{
	public List<JsonTree> mailList = new List<JsonTree>();

	/// <summary>
	/// Asks the server for the mails ("/mail/list", reply "mails") and calls back once they are in.
	/// </summary>
	public void GetMailList(EventDelegate.Callback cb)
	{
		GlobalManager.requestMgr.Request("/mail/list", new JsonTree(), delegate(string url, JsonTree req, string error, JsonTree res)
		{
			mailList = res.GetSubJsonTreeList("mails");
			if (cb != null) cb();
		});
	}

	/// <summary>
	/// Takes the mail's rewards ("/mail/take"; the reply's props carry them): the mail leaves the
	/// list, then cb.
	/// </summary>
	public void TakeMail(JsonTree mail, EventDelegate.Callback cb)
	{
		GlobalManager.requestMgr.Request("/mail/take", JsonTree.Create("uid", mail.GetString("uid")), delegate(string url, JsonTree req, string error, JsonTree res)
		{
			mailList.Remove(mail);
			if (cb != null) cb();
		});
	}
}
