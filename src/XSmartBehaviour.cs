using System.Collections;
using UnityEngine;

/// <summary>
/// The base of the game's behaviours: OnStart when the component starts, SmartUpdate every
/// m_waitInterval seconds once StartSmartUpdate is called, and delayed calls. They run as
/// coroutines, so a subclass may declare its own Update.
/// </summary>
public class XSmartBehaviour : MonoBehaviour
{
	public float m_waitInterval = 1;

	void Start()
	{
		OnStart();
	}

	protected virtual void OnStart()
	{
	}

	protected virtual void SmartUpdate()
	{
	}

	protected virtual void OnDisable()
	{
	}

	public void StartSmartUpdate()
	{
		StartCoroutine(SmartUpdateLoop());
	}

	IEnumerator SmartUpdateLoop()
	{
		while (true)
		{
			yield return new WaitForSeconds(m_waitInterval);
			SmartUpdate();
		}
	}

	public void DelayCall(float delay, CsCallbackFunc cb)
	{
		StartCoroutine(DelayCallRoutine(new WaitForSeconds(delay), cb));
	}

	public void NextFrame(CsCallbackFunc cb)
	{
		StartCoroutine(DelayCallRoutine(null, cb));
	}

	IEnumerator DelayCallRoutine(object wait, CsCallbackFunc cb)
	{
		yield return wait;
		cb(XEvent.Empty);
	}

	public void Assert(bool condition)
	{
		GlobalManager.Assert(condition);
	}
}
