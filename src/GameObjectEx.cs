using UnityEngine;

/// <summary>
/// GameObject helpers.
/// </summary>
public static class GameObjectEx
{
	public static T CheckAddComponent<T>(this GameObject go) where T : Component
	{
		T c = go.GetComponent<T>();
		return c != null ? c : go.AddComponent<T>();
	}
}
