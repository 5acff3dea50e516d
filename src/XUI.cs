/*
 * Base for UI windows. On Start it wires show and restore events named after the object, the
 * standard Close and BackToLastUI buttons and the pop window collider, then runs the subclass
 * OnStart. Showing a window applies the modal shade and brings it to the front; closing through
 * OnDisable brings it back and stops blur. It also switches named child views within groups and
 * routes the escape key up to the current full-screen UI.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class XUI : XUIBehaviour
{
	public enum MODAL_TYPE
	{
		NONE,
		MODAL, 
		MODAL_WITH_DARK,
		MODAL_WITH_BLUR
	}

	public enum UI_TYPE
	{
		POP,
		FULL_SCREEN,
		FULL_SCREEN_TAB,
	}

	public enum ANIMATION_MODE
	{
		NONE,
		SCALE,
		ALPHA
	}

	/// <summary>
	/// Set only after Start completes; OnDisable checks it so OnClose does not run for a window
	/// whose setup never finished.
	/// </summary>
	private bool m_initOver = false;
	protected string m_mutexGroup = null;

	private GameObject m_topFrame = null;
	/// <summary>
	/// Maps a group name to the child object names that SwitchUI toggles, so that one of them is
	/// active at a time.
	/// </summary>
	Dictionary<string, List<string>> m_switchUIs = new Dictionary<string, List<string>>();
	/// <summary>
	/// Run once at the end of Start, then cleared, so it is only called if it was set before Start
	/// finishes.
	/// </summary>
	private EventDelegate.Callback m_startCallback = null;
	protected bool m_clickThrough = false;
	protected bool m_autoBringFront = true;
	private MODAL_TYPE m_modal = MODAL_TYPE.NONE;
	private bool m_isNeedGoBack = true;
	protected bool isSupportRestore = false;
	private UI_TYPE m_uiType = UI_TYPE.POP;
	private ANIMATION_MODE m_animationMode = ANIMATION_MODE.SCALE;
	
	public string uiName
	{
		get { return name; }
	}

	public MODAL_TYPE modal
	{
		get { return m_modal; }
		protected set{ m_modal = value; }
	}

	public bool isNeedGoBack
	{
		get { return m_isNeedGoBack; }
		protected set{ m_isNeedGoBack = value; }
	}

	public UI_TYPE uiType
	{
		get { return m_uiType; }
		protected set{ m_uiType = value; }
	}

	public bool isFullScreenType
	{
		get {return uiType == UI_TYPE.FULL_SCREEN || uiType == UI_TYPE.FULL_SCREEN_TAB; }
	}

	public ANIMATION_MODE animationMode
	{
		get { return m_animationMode; }
		protected set{ m_animationMode = value; }
	}

	public string mutexGroup
	{
		get { return m_mutexGroup; }
		set{m_mutexGroup = value;}
	}

	public void Start()
	{
		try
		{
			UIMgr.instance.eventService.SetEventListener("ui_show." + uiName, this, delegate(XEvent e)
			{
				OnShow(e);
			});
			
			// Windows that do not support restore treat a restore like a fresh show.
			UIMgr.instance.eventService.SetEventListener("ui_restore." + uiName, this, delegate(XEvent e)
			{
				if(!isSupportRestore)
				{
					OnShow(e);
				}
				else
				{
					OnRestore(e);
				}
			});

			// m_initDepth records the panel depth at start, taken through the depth getter.
			m_initDepth = depth;

			UIButton closeBtn = xButton("Close");
			if(closeBtn)
			{
				closeBtn.SetListener(delegate()
				{
					CloseUI();
				});
			}

			UIButton btnBackToLastUI = xButton("BackToLastUI");
			if(btnBackToLastUI != null)
			{
				btnBackToLastUI.SetListener(delegate()
				{
					GlobalManager.instance.currentState.ReturnToLastUI();
				});
			}

			CheckAndInitPopWindow();
			OnStart();
			m_initOver = true;

			// Called only after OnStart, so the callback sees a fully set up window; an exception
			// anywhere here is logged and leaves m_initOver false.
			if(m_startCallback != null)
			{
				m_startCallback();
				m_startCallback = null;
			}
		}
		catch(Exception e)
		{
			GlobalManager.LogException(e);
		}
	}
	
	public void SetStartCallback(EventDelegate.Callback cb)
	{
		m_startCallback = cb;
	}

	protected override void OnStart()
	{
	}

	void InitModalType(MODAL_TYPE modalType)
	{
		if (modalType == MODAL_TYPE.MODAL_WITH_DARK)
			SetModeBoxCollider(true, true);
		else if (modalType == MODAL_TYPE.MODAL || modalType == MODAL_TYPE.MODAL_WITH_BLUR)
		{
			SetModeBoxCollider(true, false);
			if (modal == MODAL_TYPE.MODAL_WITH_BLUR)
			{
				GlobalManager.mainCamera.GetComponent<CameraController>().StartBlur();
			}
		}
		else
			SetModeBoxCollider(false, false);
	}

	void CheckAndInitPopWindow()
	{
		// Unless the window is click-through, the top frame gets a box collider sized to its
		// widget and kept resized, so the frame itself takes clicks.
		if (topFrame != null && !m_clickThrough)
		{
			BoxCollider boxCollider = topFrame.CheckAddComponent<BoxCollider>();
			UIWidget widget = topFrame.GetComponent<UIWidget>();
			boxCollider.size = topFrame.GetComponent<UIWidget>().localSize;
			widget.autoResizeBoxCollider = true;
			widget.ResizeCollider();
		}
	}
	
	protected void OnDisable()
	{
		if(m_initOver)
		{
			OnClose(XEvent.Empty);
			base.OnDisable();
		}
	}

	protected virtual void OnShow(XEvent e)
	{
		InitModalType(modal);
		if (m_autoBringFront)
			UIMgr.instance.BringFront(this);
		// Full-screen windows also reopen their recorded sub UIs unless the show event carries
		// no_show_sub_ui; with no event parameters nothing is reopened.
		if(uiType == UI_TYPE.FULL_SCREEN || uiType == UI_TYPE.FULL_SCREEN_TAB)
		{
			if(e.ps != null && !e.ps.GetBool("no_show_sub_ui"))
			{
				UIOpenRecordMgr.instance.ShowSubUI(gameObject);
			}
		}
	}
	
	protected virtual void OnRestore(XEvent e)
	{
		if (m_autoBringFront)
			UIMgr.instance.BringFront(this);
		if(uiType == UI_TYPE.FULL_SCREEN || uiType == UI_TYPE.FULL_SCREEN_TAB)
		{
			UIOpenRecordMgr.instance.ShowSubUI(gameObject);
		}
	}

	protected virtual void OnClose(XEvent e)
	{	
		// Skipped while the application is quitting.
		if(GlobalManager.isQuitting)
			return;
		
		if (m_autoBringFront)
			UIMgr.instance.BringBack(this);
		if (modal == MODAL_TYPE.MODAL_WITH_BLUR)
		{
			GlobalManager.mainCamera.GetComponent<CameraController>().StopBlur();
		}
	}

	public bool IsInitOver()
	{
		return m_initOver;
	}

	protected void CloseUI()
	{
		UIMgr.instance.CloseUI(uiName);
	}
	
	protected void SetModeBoxCollider(bool isModal, bool isDark)
	{
		if (isModal)
		{
			XScreenModalShade.Show(this.gameObject, isDark, delegate()
			{
				OnClickScreen();
			});
		}
		else
		{
			XScreenModalShade.Hide(this.gameObject);
		}
	}

	/// <summary>
	/// Uses this object's UIPanel, or the nearest parent panel when it has none.
	/// </summary>
	public int depth
	{
		get
		{
			UIPanel p = GetComponent<UIPanel>();
			if(p)
				return p.depth;
			else
				return NGUITools.FindInParents<UIPanel>(gameObject).depth;
		}
	}
	
	public void SwitchUI(string group, string uiName)
	{
		SwitchUI(group, uiName, true);
	}
	
	/// <summary>
	/// Activates the named child and deactivates every other name in the group; a missing group or
	/// name logs an error.
	/// </summary>
	public void SwitchUI(string group, string uiName, bool instant)
	{
		try
		{
			List<string> ui_list;
			bool is_find = false;
			if (m_switchUIs.TryGetValue(group, out ui_list))
			{
				foreach(string n in ui_list)
				{
					if(n == uiName)
					{
						is_find = true;
						SetActiveUI(gameObject.FindSubObjectRecursive(n), true, instant);
					}
					else
					{
						SetActiveUI(gameObject.FindSubObjectRecursive(n), false, instant);
					}
				}
			}
			
			if(!is_find)
			{
				Debug.LogError("can find ui, name:" + uiName);
			}
		}
		catch(Exception e)
		{
			GlobalManager.LogException(e);
		}
	}
	
	private void SetActiveUI(GameObject go, bool active, bool instant)
	{
		try
		{
			// When not instant, showing fades in from alpha 0 over 0.3 s through the first child
			// UIRect. Hiding fades out over 0.2 s and deactivates when the tween ends, and an
			// already inactive object is left as it is.
			if(instant)
			{
				NGUITools.SetActive(go, active);
			}
			else
			{
				if(active)
				{
					NGUITools.SetActive(go, active);	
					UIRect p = go.GetComponentInChildren<UIRect>();
					float alpha = 1;
					p.alpha = 0;
					TweenAlpha tween_alpha = TweenAlpha.Begin(go, 0.3f, alpha);
					tween_alpha.SetOnFinished(delegate()
					{
					});
				}
				else
				{
					if(go.activeInHierarchy)
					{
						TweenAlpha tween_alpha = TweenAlpha.Begin(go, 0.2f, 0);
						tween_alpha.SetOnFinished(delegate()
						{
							NGUITools.SetActive(go, active);
						});
					}
				}
			}
		}
		catch(Exception e)
		{
			GlobalManager.LogException(e);
		}
	}
	
	public void AddSwitchUI(string group, string uiName)
	{
		List<string> ui_names;
		// Adding the same name twice keeps both entries.
		if (m_switchUIs.TryGetValue(group, out ui_names))
		{
			ui_names.Add(uiName);
		}
		else
		{
			List<string> res = new List<string>();
			res.Add(uiName);
			m_switchUIs.Add(group, res);
		}
	}

	public bool IsActive()
	{
		return gameObject.activeInHierarchy;
	}

	protected virtual void OnClickScreen()
	{
	}
	
	public void MoveTo(Vector3 pos)
	{
		if (topFrame != null)
			topFrame.transform.position = pos;
	}
	
	/// <summary>
	/// Looks for a child named UI, then ui, and caches the first one found.
	/// </summary>
	public GameObject topFrame
	{
		get
		{
			if (m_topFrame != null)
				return m_topFrame;
			m_topFrame = gameObject.FindSubObject("UI");
			if (m_topFrame == null)
				m_topFrame = gameObject.FindSubObject("ui");
			return m_topFrame;
		}
	}

	public virtual void ScreenSizeChanged()
	{
		InitModalType(modal);
	}

	/// <summary>
	/// Full-screen windows go back to the last UI. A pop-up passes escape to the current
	/// full-screen UI, and with none open the exit-game flow starts.
	/// </summary>
	public virtual void OnEscape()
	{
		if(isFullScreenType)
		{
			GlobalManager.instance.currentState.ReturnToLastUI();
		}
		else
		{
			XUI ui = UIMgr.instance.GetCurrentFullScreenUI();
			if(ui != null)
			{
				ui.OnEscape();
			}
			else
			{
				GlobalManager.instance.StartCoroutine(UserPlatformMgr.instance.StartExitGame());
			}
		}
	}
}
