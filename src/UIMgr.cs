using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The screens, kept under the UI root (this object). A screen is built from its view
/// Resources/ui/&lt;name&gt;.json the first time it is shown; each show fires "ui_show.&lt;name&gt;" on
/// eventService with the show's parameters.
/// </summary>
public class UIMgr : MonoBehaviour
{
	const string MESSAGE_TIP_UI = "MessageTipUI";
	const string MESSAGE_BOX_UI = "MessageBoxUI";

	static UIMgr s_instance;

	public EventController eventService;

	Dictionary<string, GameObject> m_uis = new Dictionary<string, GameObject>();
	int m_messageNo;

	public static UIMgr instance
	{
		get { return s_instance; }
	}

	void Awake()
	{
		s_instance = this;
		eventService = gameObject.GetEventController();
		UIOpenRecordMgr.instance.Init();
	}

	public void ShowUI(string uiName)
	{
		ShowUI(uiName, null, true);
	}

	public void ShowUI(string uiName, JsonTree ps)
	{
		ShowUI(uiName, ps, true);
	}

	/// <summary>
	/// recordOpen: the screen joins UIOpenRecordMgr's records, so going back returns to it. A
	/// screen that has not started yet gets its show event once its Start is over.
	/// </summary>
	public void ShowUI(string uiName, JsonTree ps, bool recordOpen)
	{
		GameObject ui = FindUI(uiName);
		if (ui == null)
		{
			GameObject view = Resources.Load("ui/" + uiName) as GameObject;
			if (view == null)
			{
				GlobalManager.LogError("no view ui/" + uiName);
				return;
			}
			ui = NGUITools.AddChild(gameObject, view);
			ui.name = uiName;
			m_uis[uiName] = ui;
		}
		ui.SetActive(true);
		if (recordOpen)
			UIOpenRecordMgr.instance.AddUIRecord(ui, ps);

		XUI xui = ui.GetComponent<XUI>();
		if (xui != null && !xui.IsInitOver())
			xui.SetStartCallback(delegate() { eventService.FireEvent("ui_show." + uiName, ps); });
		else
			eventService.FireEvent("ui_show." + uiName, ps);
	}

	/// <summary>
	/// Shows the screen and waits until it has started.
	/// </summary>
	public IEnumerator ShowUIAsync(string uiName, JsonTree ps, bool recordOpen)
	{
		ShowUI(uiName, ps, recordOpen);
		GameObject ui = FindUI(uiName);
		XUI xui = ui != null ? ui.GetComponent<XUI>() : null;
		while (xui != null && ui.activeInHierarchy && !xui.IsInitOver())
			yield return null;
	}

	/// <summary>
	/// Closes the screen and takes it off the open records.
	/// </summary>
	public void CloseUI(string uiName)
	{
		GameObject ui = FindUI(uiName);
		if (ui == null)
			return;
		UIOpenRecordMgr.instance.RemoveUIRecord(ui);
		ui.SetActive(false);
	}

	/// <summary>
	/// Closes the screen and leaves the open records as they are (going back has taken it off).
	/// </summary>
	public void SystemCloseUI(string uiName)
	{
		GameObject ui = FindUI(uiName);
		if (ui != null)
			ui.SetActive(false);
	}

	public GameObject FindUI(string uiName)
	{
		GameObject ui;
		return m_uis.TryGetValue(uiName, out ui) && ui != null ? ui : null;
	}

	public bool IsUIActive(string uiName)
	{
		GameObject ui = FindUI(uiName);
		return ui != null && ui.activeSelf;
	}

	/// <summary>
	/// Calls the method named eventName (with ps, or with no argument) on the screen's scripts,
	/// when the screen is shown.
	/// </summary>
	public void OnEvent(string uiName, string eventName, JsonTree ps)
	{
		GameObject ui = FindUI(uiName);
		if (ui != null && ui.activeInHierarchy)
			ui.SendMessage(eventName, ps, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// Puts the screen's panels above those of every other shown screen.
	/// </summary>
	public void BringFront(XUI ui)
	{
		int top = int.MinValue;
		foreach (GameObject other in m_uis.Values)
		{
			if (other == null || other == ui.gameObject || !other.activeSelf)
				continue;
			foreach (UIPanel panel in other.GetComponentsInChildren<UIPanel>(true))
				top = Math.Max(top, panel.depth);
		}
		if (top >= ui.depth)
			SetDepth(ui, top + 1);
	}

	/// <summary>
	/// Puts the screen back at the depth it started with.
	/// </summary>
	public void BringBack(XUI ui)
	{
		SetDepth(ui, ui.m_initDepth);
	}

	static void SetDepth(XUI ui, int depth)
	{
		int delta = depth - ui.depth;
		foreach (UIPanel panel in ui.GetComponentsInChildren<UIPanel>(true))
			panel.depth += delta;
	}

	/// <summary>
	/// The front-most shown full-screen screen, or null.
	/// </summary>
	public XUI GetCurrentFullScreenUI()
	{
		XUI current = null;
		foreach (GameObject go in m_uis.Values)
		{
			XUI ui = go != null && go.activeSelf ? go.GetComponent<XUI>() : null;
			if (ui != null && ui.isFullScreenType && (current == null || ui.depth > current.depth))
				current = ui;
		}
		return current;
	}

	/// <summary>
	/// Shows a text (or the text of a localization key) for two seconds.
	/// </summary>
	public void ShowMessage(string textOrKey)
	{
		string text = Localization.Get(textOrKey);
		Debug.Log("message: " + text);
		ShowUI(MESSAGE_TIP_UI, null, false);
		GameObject tip = FindUI(MESSAGE_TIP_UI);
		if (tip == null)
			return;
		tip.GetWidget<UILabel>("text").text = text;
		StartCoroutine(CloseMessage(++m_messageNo));
	}

	IEnumerator CloseMessage(int messageNo)
	{
		yield return new WaitForSeconds(2f);
		if (messageNo == m_messageNo)
			SystemCloseUI(MESSAGE_TIP_UI);
	}

	/// <summary>
	/// The message box (UIMessageBox): text and title may be texts or localization keys; cb gets
	/// "btnIndex" 1 for OK, 0 for Cancel.
	/// </summary>
	public void ShowMessageBox(string text, MessageBoxMode mode = MessageBoxMode.OK, UIEventCallback cb = null, string title = null)
	{
		ShowUI(MESSAGE_BOX_UI, JsonTree.Create("text", text, "mode", mode.ToString(), "cb", cb, "title", title), false);
	}

	public void ShowOKCancelMessageBox(string text, EventDelegate.Callback onOK, EventDelegate.Callback onCancel = null, string title = null)
	{
		ShowMessageBox(text, MessageBoxMode.OK_CANCEL, delegate(JsonTree sel)
		{
			EventDelegate.Callback cb = sel.GetInt("btnIndex") == 1 ? onOK : onCancel;
			if (cb != null)
				cb();
		}, title);
	}

	public void ShowOKMessageBox(string text, EventDelegate.Callback onOK)
	{
		ShowMessageBox(text, MessageBoxMode.OK, delegate(JsonTree sel)
		{
			if (onOK != null)
				onOK();
		});
	}

	public void SelectUIFont()
	{
		UIFontMgr fontMgr = GetComponentInChildren<UIFontMgr>();
		if (fontMgr != null)
			fontMgr.SelectUIFont();
	}

	/// <summary>
	/// After a language change: every label set by key shows its text in the new language.
	/// </summary>
	public void ResetAllUI()
	{
		NGUIEx.RefreshTextKeys(gameObject);
	}

	// ---- helpers of the mail, lottery and get-hero screens (issue 6) ----

	public static GameObject MutualActivate(GameObject parent, string childName)
	{
		return NGUIEx.MutualActivate(parent, childName);
	}

	/// <summary>
	/// There is no audio here: the sound is only logged.
	/// </summary>
	public void PlaySound(string soundID)
	{
		Debug.Log("sound " + soundID);
	}
}
