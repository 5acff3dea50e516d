using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Objects made from templates in Resources; a freed one is hidden and handed out again by the
/// next Allocate of its template.
/// </summary>
public class ResourceObjectPool
{
	static ResourceObjectPool s_instance = new ResourceObjectPool();

	Dictionary<GameObject, string> m_paths = new Dictionary<GameObject, string>();
	Dictionary<string, Stack<GameObject>> m_free = new Dictionary<string, Stack<GameObject>>();

	public static ResourceObjectPool instance
	{
		get { return s_instance; }
	}

	/// <summary>
	/// Null when Resources has no such template.
	/// </summary>
	public GameObject Allocate(GameObject parent, string resPath)
	{
		Stack<GameObject> free;
		GameObject go = null;
		while (go == null && m_free.TryGetValue(resPath, out free) && free.Count > 0)
			go = free.Pop();
		if (go == null)
		{
			GameObject template = Resources.Load(resPath) as GameObject;
			if (template == null)
				return null;
			go = (GameObject)Object.Instantiate(template);
			m_paths[go] = resPath;
		}
		go.transform.parent = parent.transform;
		go.SetActive(true);
		return go;
	}

	public void Free(GameObject go)
	{
		string path;
		if (!m_paths.TryGetValue(go, out path))
		{
			Object.Destroy(go);
			return;
		}
		go.SetActive(false);
		Stack<GameObject> free;
		if (!m_free.TryGetValue(path, out free))
			m_free[path] = free = new Stack<GameObject>();
		free.Push(go);
	}
}
