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
		return !string.IsNullOrEmpty(uiName) && m_uis.TryGetValue(uiName, out ui) && ui != null ? ui : null;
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
	/// After a language change: every screen closes, to be shown again by the new login, and every
	/// label set by key shows its text in the new language.
	/// </summary>
	public void ResetAllUI()
	{
		UIOpenRecordMgr.instance.ClearUIRecord();
		foreach (GameObject ui in new List<GameObject>(m_uis.Values))
			if (ui != null) ui.SetActive(false);
		NGUIEx.RefreshTextKeys(gameObject);
	}

	// ---- placing and moving widgets, UI effects ----

	public enum UISlideType
	{
		LEFT_TO_RIGHT,
		RIGHT_TO_LEFT
	}

	/// <summary>
	/// The size of the whole screen in UI units (one a pixel).
	/// </summary>
	public static Vector2 desktopFullSize
	{
		get { return new Vector2(Screen.width, Screen.height); }
	}

	/// <summary>
	/// Where a point of the scene is seen on the UI.
	/// </summary>
	public static Vector3 WorldPosToUIWorldPos(Vector3 worldPos)
	{
		Vector3 viewport = GlobalManager.mainCamera.WorldToViewportPoint(worldPos);
		viewport.z = 0;
		return GlobalManager.uiCamera.ViewportToWorldPoint(viewport);
	}

	/// <summary>
	/// Puts the widget just above refWidget, or just below it when refWidget is in the upper half
	/// of the screen, centred on it.
	/// </summary>
	public static void SetWidgetPosNearRef(UIWidget widget, UIWidget refWidget)
	{
		Vector3[] r = refWidget.worldCorners;
		Vector3[] w = widget.worldCorners;
		Vector3 refCentre = (r[0] + r[2]) / 2;
		Vector3 centre = (w[0] + w[2]) / 2;
		float halfHeight = (w[1].y - w[0].y) / 2;
		bool below = GlobalManager.uiCamera.WorldToViewportPoint(refCentre).y > 0.5f;
		Vector3 target = new Vector3(refCentre.x, below ? r[0].y - halfHeight : r[1].y + halfHeight, centre.z);
		widget.transform.position += target - centre;
	}

	/// <summary>
	/// Slides the object in to where it is, from half a screen to its left (LEFT_TO_RIGHT) or
	/// right, in 0.3 s.
	/// </summary>
	public static void SlideOutEffect(GameObject go, UISlideType type, EventDelegate.Callback onFinish)
	{
		Vector3 to = go.transform.localPosition;
		float offset = desktopFullSize.x / 2;
		go.transform.localPosition = to + new Vector3(type == UISlideType.LEFT_TO_RIGHT ? -offset : offset, 0, 0);
		TweenPosition.Begin(go, 0.3f, to).SetOnFinished(onFinish);
	}

	/// <summary>
	/// Plays the effect fxID (its view; an empty object named after it when there is none) on the
	/// widget for duration seconds.
	/// </summary>
	public void PlayFX(UIWidget widget, string fxID, float duration)
	{
		GameObject res = Resources.Load(fxID) as GameObject;
		GameObject fx = res != null ? NGUITools.AddChild(widget.gameObject, res) : new GameObject();
		fx.transform.SetParent(widget.transform, false);
		fx.name = System.IO.Path.GetFileName(fxID);
		Destroy(fx, duration);
	}

	// ---- helpers of the mail, lottery and get-hero screens ----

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

	// ---- mainline ----

	public IEnumerator ShowUIAsync(string uiName, JsonTree ps)
	{
		return ShowUIAsync(uiName, ps, true);
	}
}
