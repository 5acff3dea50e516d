// Stand-in for SA_Singleton<T> (Stan's Assets Android Native plugin): the one T, on its own GameObject made on first use.
using UnityEngine;

public class SA_Singleton<T> : EventDispatcher where T : MonoBehaviour
{
	static T s_instance;

	public static T instance
	{
		get
		{
			if (s_instance == null)
			{
				s_instance = Object.FindObjectOfType<T>();
				if (s_instance == null) s_instance = new GameObject(typeof(T).Name).AddComponent<T>();
			}
			return s_instance;
		}
	}
}
