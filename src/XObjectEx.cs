using UnityEngine;

/// <summary>
/// Helpers on the game's objects.
/// </summary>
public static class XObjectEx
{
	public static Vector3 GetPosition(this GameObject go)
	{
		return go.transform.position;
	}
}
