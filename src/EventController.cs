/*
 * Keeps listener lists by event name and calls them in the order they were set. Setting again
 * removes the match first, so a replaced listener moves to the end; FireEvent walks a copy, so
 * callbacks may add or remove listeners.
 */
using System.Collections.Generic;

/// <summary>
/// Listeners by event name. An owner holds one listener per event: setting another replaces it.
/// Listeners without an owner are told apart by their callback.
/// </summary>
public class EventController : XObjectBehaviour
{
	class Listener
	{
		public object owner;
		public CsCallbackFunc cb;
	}

	Dictionary<string, List<Listener>> m_listeners = new Dictionary<string, List<Listener>>();

	public void SetEventListener(string eventName, object owner, CsCallbackFunc cb)
	{
		List<Listener> list;
		if (!m_listeners.TryGetValue(eventName, out list))
		{
			list = new List<Listener>();
			m_listeners[eventName] = list;
		}
		list.RemoveAll(l => IsSame(l, owner, cb));
		list.Add(new Listener { owner = owner, cb = cb });
	}

	public void RemoveEventListener(string eventName, object owner, CsCallbackFunc cb)
	{
		List<Listener> list;
		if (m_listeners.TryGetValue(eventName, out list))
		{
			list.RemoveAll(l => IsSame(l, owner, cb));
		}
	}

	public void RemoveEventListener(object owner)
	{
		foreach (List<Listener> list in m_listeners.Values)
		{
			list.RemoveAll(l => l.owner == owner);
		}
	}

	static bool IsSame(Listener l, object owner, CsCallbackFunc cb)
	{
		// With a null owner, an entry set with an owner never matches, even if its callback is the
		// same.
		return owner != null ? l.owner == owner : l.owner == null && Equals(l.cb, cb);
	}

	public void FireEvent(string eventName)
	{
		FireEvent(new XEvent(eventName, null));
	}

	public void FireEvent(string eventName, JsonTree ps)
	{
		FireEvent(new XEvent(eventName, ps));
	}

	public void FireEvent(XEvent e)
	{
		List<Listener> list;
		if (!m_listeners.TryGetValue(e.name, out list)) return;
		foreach (Listener l in list.ToArray())
		{
			// A listener removed by an earlier callback in the same fire is skipped; one added
			// during it waits for the next fire.
			if (list.Contains(l)) l.cb(e);
		}
	}
}
