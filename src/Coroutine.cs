using System.Collections;
using UnityEngine;

/// <summary>
/// A coroutine with a result (MonoBehaviourEx.StartCoroutine&lt;T&gt;): Value is the last value of type
/// T that the routine yields; its other yields wait as usual. Yield coroutine, then read Value.
/// </summary>
public class Coroutine<T>
{
	public Coroutine coroutine;
	public T Value;

	public Coroutine(MonoBehaviour owner, IEnumerator routine)
	{
		coroutine = owner.StartCoroutine(Run(routine));
	}

	IEnumerator Run(IEnumerator routine)
	{
		while (routine.MoveNext())
		{
			if (routine.Current is T)
				Value = (T)routine.Current;
			else
				yield return routine.Current;
		}
	}
}
