using UnityEngine;

/// <summary>
/// The message box (MessageBoxUI): a title, a text, OK and, in OK_CANCEL mode, Cancel. A button
/// closes the box, then calls back with "btnIndex" 1 for OK or 0 for Cancel.
/// </summary>
public class UIMessageBox : XUI
{
	UIEventCallback m_cb;

	UIMessageBox()
	{
		modal = MODAL_TYPE.MODAL_WITH_DARK;
	}

	protected override void OnStart()
	{
		xButton("OkBtn").SetListener(delegate() { Answer(1); });
		xButton("CancelBtn").SetListener(delegate() { Answer(0); });
		xLabel("OkBtn/label").SetTextKey("s_ok");
		xLabel("CancelBtn/label").SetTextKey("s_cancel");
	}

	protected override void OnShow(XEvent e)
	{
		base.OnShow(e);
		m_cb = e.ps.GetObject("cb") as UIEventCallback;
		string title = e.ps.GetString("title");
		xLabel("title").SetTextKey(string.IsNullOrEmpty(title) ? "s_tip" : title);
		xLabel("text").SetTextKey(e.ps.GetString("text"));
		xSubObject("CancelBtn").SetActive(e.ps.GetEnum<MessageBoxMode>("mode") == MessageBoxMode.OK_CANCEL);
	}

	void Answer(int btnIndex)
	{
		UIEventCallback cb = m_cb;
		m_cb = null;
		CloseUI();
		if (cb != null)
			cb(JsonTree.Create("btnIndex", btnIndex));
	}
}
