using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Actions run at their delays (in seconds) after Begin. Each gets its userdata and its number,
/// the order in which it was added (0 for the first).
/// </summary>
public class TimeSequence : MonoBehaviour
{
	public delegate void DelayedAction(object userdata, int no);

	class Entry
	{
		public float delay;
		public object userdata;
		public DelayedAction action;
		public int no;
	}

	List<Entry> m_entries = new List<Entry>();
	int m_run;

	public void AddDelayedAction(float delay, object userdata, DelayedAction action)
	{
		m_entries.Add(new Entry { delay = delay, userdata = userdata, action = action, no = m_entries.Count });
	}

	/// <summary>
	/// Starts the actions added so far; those with no delay run at once.
	/// </summary>
	public void Begin()
	{
		List<Entry> entries = new List<Entry>(m_entries);
		entries.Sort((a, b) => a.delay != b.delay ? a.delay.CompareTo(b.delay) : a.no.CompareTo(b.no));
		StartCoroutine(Run(entries, m_run));
	}

	/// <summary>
	/// Drops the actions, those already begun included.
	/// </summary>
	public void Clear()
	{
		StopAllCoroutines();
		m_entries.Clear();
		m_run++;
	}

	/// <summary>
	/// Ends when a Clear (an action's own included) comes after the Begin.
	/// </summary>
	IEnumerator Run(List<Entry> entries, int run)
	{
		float start = Time.time;
		foreach (Entry e in entries)
		{
			while (Time.time - start < e.delay - 0.0001f)
				yield return null;
			e.action(e.userdata, e.no);
			if (run != m_run)
				yield break;
		}
	}
}
