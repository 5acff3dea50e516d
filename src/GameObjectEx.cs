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

	/// <summary>
	/// The child at the path below go ("a/b"), as Transform.Find; null when there is none.
	/// </summary>
	public static GameObject FindSubObject(this GameObject go, string name)
	{
		Transform t = go.transform.Find(name);
		return t != null ? t.gameObject : null;
	}

	/// <summary>
	/// The nearest object named name below go, breadth first, inactive ones included.
	/// </summary>
	public static GameObject FindSubObjectRecursive(this GameObject go, string name)
	{
		var open = new System.Collections.Generic.Queue<Transform>();
		open.Enqueue(go.transform);
		while (open.Count > 0)
		{
			foreach (Transform child in open.Dequeue())
			{
				if (child.name == name) return child.gameObject;
				open.Enqueue(child);
			}
		}
		return null;
	}

	/// <summary>
	/// The path below go, or else below the nearest object named as its first part.
	/// </summary>
	public static GameObject FindSubObjectRecursiveByPath(this GameObject go, string path)
	{
		GameObject found = go.FindSubObject(path);
		if (found != null || path.Length == 0) return found;
		int slash = path.IndexOf('/');
		GameObject head = go.FindSubObjectRecursive(slash < 0 ? path : path.Substring(0, slash));
		if (head == null || slash < 0) return head;
		return head.FindSubObject(path.Substring(slash + 1));
	}

	// ---- children and scale ----

	public static System.Collections.Generic.IEnumerable<GameObject> GetSubObjects(this GameObject go)
	{
		foreach (Transform child in go.transform)
			yield return child.gameObject;
	}

	public static void SetScale(this GameObject go, Vector3 scale)
	{
		go.transform.localScale = scale;
	}
}
