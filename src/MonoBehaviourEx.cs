/*
 * Wraps a coroutine and the MonoBehaviour it belongs to in a typed Coroutine<T>.
 */
using System.Collections;
using UnityEngine;

public static class MonoBehaviourEx
{
	public static Coroutine<T> StartCoroutine<T>(this MonoBehaviour obj, IEnumerator coroutine)
	{
		return new Coroutine<T>(obj, coroutine);
	}
}
