/*
 * Starts one tween or a group of NGUI tweens on a game object from a JSON config, then calls a
 * callback once none is still enabled. Start clears the previous run, builds the tweens and hooks
 * OnTweenFinished on each running one. Every finish re-checks the whole list.
 */
using UnityEngine;
using System.Collections.Generic;
using fastJSON;

public class UITweenMonitor  {
	
	List<UITweener> m_tweenList = new List<UITweener>();

	GameObject m_gameObject;
	
	EventDelegate.Callback m_cb;

	public GameObject gameObject
	{
		get
		{
			return m_gameObject;
		}
	}

	/// <summary>
	/// With type "group", every child config under "value" is begun as its own tween; any other
	/// type is begun directly.
	/// </summary>
	public void Start(GameObject gameObject, JsonTree cfg, EventDelegate.Callback cb)
	{
		Clear();
		
		m_gameObject = gameObject;
		
		m_cb = cb;
		
		switch(cfg.GetString("type"))
		{
		case "group":
			JsonTree apply = cfg.GetObject("value") as JsonTree;
			foreach(KeyValuePair<string, object> kv in apply)
			{
				JsonTree ani = kv.Value as JsonTree;
				UITweener tween_ani =__BeginTweener(ani);
				if(tween_ani != null)
				{
					m_tweenList.Add(tween_ani);
				}
			}
			break;
		default:
			UITweener tween_single = __BeginTweener(cfg);
			if(tween_single != null)
			{
				m_tweenList.Add(tween_single);
			}
			break;
		}

		// Tweens already disabled right after Begin get no hook. If none is enabled, the callback
		// fires synchronously inside Start.
		bool __AllFinished = true;
		
		{
			foreach (UITweener t in m_tweenList)
			{
				if(t.enabled == true)
				{
					t.SetOnFinished(OnTweenFinished);
					__AllFinished = false;
				}
			}
		}
		
		if(__AllFinished == true)
		{
			if(m_cb != null)
			{
				m_cb();
			}	
		}
		
		
		
	}
	
	/// <summary>
	/// Unknown types return null and are skipped by the caller. Every tween made here is placed in
	/// tweenGroup 1.
	/// </summary>
	UITweener __BeginTweener(JsonTree cfg)
	{
		UITweener tweener = null;
		switch(cfg.GetString("type"))
		{
		case "position":
			tweener = TweenPosition.Begin(m_gameObject,  cfg.GetFloat("duration"),(Vector3)cfg.GetObject("position"), cfg.GetBool("world_space", false));
			break;
		case "alpha":
			tweener = TweenAlpha.Begin(m_gameObject, cfg.GetFloat("duration"),cfg.GetFloat("alpha"));
			break;
		case "scale":
			tweener = TweenScale.Begin(m_gameObject, cfg.GetFloat("duration"), (Vector3)cfg.GetObject("scale"));
			break;
		case "rot":
			tweener = TweenRotation.Begin(m_gameObject,cfg.GetFloat("duration"),(Quaternion)cfg.GetObject("rot"));
			break;
		}
		
		if(tweener != null)
		{
			tweener.tweenGroup = 1;
		}
		return tweener;
	}
	
	/// <summary>
	/// Destroys the tween components this monitor created and drops the target and callback. A late
	/// finish hook then sees an empty list and a null callback, and does nothing.
	/// </summary>
	public void Clear()
	{
		foreach (UITweener tweener in m_tweenList)
		{
			GameObject.Destroy(tweener);
		}
		m_tweenList.Clear();
		m_gameObject  = null;
		m_cb = null;
	}
	
	bool IsAllFinished()
	{
		foreach (UITweener tweener in m_tweenList)
		{
			if(tweener.enabled == true)
			{
				return false;
			}
		}	
		return true;
	}
	
	void OnTweenFinished()
	{
		if(IsAllFinished() == true)
		{
			if(m_cb != null)
			{
				m_cb();
			}	
		}
	}

}
