// Stand-in for EventDispatcher (Stan's Assets Android Native plugin): named events with their listeners.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EventDispatcher : MonoBehaviour
{
	Dictionary<string, List<EventHandlerFunction>> m_listeners = new Dictionary<string, List<EventHandlerFunction>>();

	public void addEventListener(string eventName, EventHandlerFunction handler)
	{
		List<EventHandlerFunction> list;
		if (!m_listeners.TryGetValue(eventName, out list))
		{
			list = new List<EventHandlerFunction>();
			m_listeners[eventName] = list;
		}
		list.Add(handler);
	}

	protected void dispatch(string eventName)
	{
		List<EventHandlerFunction> list;
		if (!m_listeners.TryGetValue(eventName, out list)) return;
		foreach (EventHandlerFunction handler in list.ToArray())
		{
			handler();
		}
	}

	// A reply of the service: it comes on the next frame.
	protected void Later(Action reply)
	{
		StartCoroutine(Reply(reply));
	}

	IEnumerator Reply(Action reply)
	{
		yield return null;
		reply();
	}
}
