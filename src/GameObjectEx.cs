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

	// ---- placing a unit ----

	public static void SetPosition(this GameObject go, Vector3 pos)
	{
		go.transform.position = pos;
	}

	public static void LookAt(this GameObject go, GameObject target)
	{
		go.transform.LookAt(target.transform.position);
	}

	public static void SyncTransform(this GameObject go, GameObject from)
	{
		go.transform.position = from.transform.position;
		go.transform.rotation = from.transform.rotation;
	}
}
