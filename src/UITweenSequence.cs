/*
 * Plays queued JSON tween configs one after another on this game object, using one UITweenMonitor
 * whose callback advances the index. After the last config it runs onFinished and disables itself.
 * OnDisable then clears the queue, the index and the delegates.
 */
using UnityEngine;
using System.Collections.Generic;
using fastJSON;
public class UITweenSequence : MonoBehaviour {

    int m_current = 0;
	List<JsonTree> m_tweeners = new List<JsonTree>();

	UITweenMonitor m_currentTweenMonitor = new UITweenMonitor();
	
	List<EventDelegate> onFinished = new List<EventDelegate>();

    /// <summary>
    /// Configs must be added before Begin; with an empty queue Begin only enables the component.
    /// </summary>
    public void Begin() {
        this.enabled = true;
        m_current = 0;
        if (m_tweeners.Count>0)
        {
            BeginTween(m_tweeners[0]);
        }
    }

    void BeginTween(JsonTree cfg)
    {
        m_currentTweenMonitor.Clear();
        m_currentTweenMonitor.Start(this.gameObject, cfg, OnTweenFinished);
    }

	
	
	public void Clear()
	{
		m_currentTweenMonitor.Clear();
		m_tweeners.Clear();
		m_current = 0;
		onFinished.Clear();
	}
	
	void OnEnable()
    {
	

    }
    void OnDisable()
    {
        Clear();


    }

	public void AddTweener(JsonTree tweener)
	{
        m_tweeners.Add(tweener);
	}



	

	
	/// <summary>
	/// For example, with three configs, finishing indexes 0 and 1 starts the next config. Finishing
	/// the third raises m_current to 3 and ends the sequence.
	/// </summary>
	void OnTweenFinished()
	{


        m_current++;
        if (m_current > m_tweeners.Count - 1)
        {
            EventDelegate.Execute(onFinished);
            base.enabled = false;
        }
        else
        {
            if (m_tweeners[m_current]!=null)
            {
                BeginTween(m_tweeners[m_current]);
            }
        }

    }
	
	/// <summary>
	/// Replaces any earlier callback, so only one is kept.
	/// </summary>
	public void SetOnFinished(EventDelegate.Callback cb)
	{
		onFinished.Clear();
		
		
		onFinished.Add(new EventDelegate(cb));
	}
}
