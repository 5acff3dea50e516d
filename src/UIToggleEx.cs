using UnityEngine;

/// <summary>
/// A tab group: the object's active children are its tabs; tapping one makes it the current tab
/// and calls the listener.
/// </summary>
public class UIToggleEx : MonoBehaviour
{
	public GameObject currentTab;
	EventDelegate.Callback m_cb;

	void Start()
	{
		RefreshTab();
	}

	public void SetListener(EventDelegate.Callback cb)
	{
		m_cb = cb;
	}

	/// <summary>
	/// Takes up the tabs as they are now (after children were added or hidden).
	/// </summary>
	public void RefreshTab()
	{
		foreach (Transform tab in transform)
		{
			UIEventListener.Get(tab.gameObject).onClick = delegate(GameObject go)
			{
				SetTab(go.name, true);
			};
		}
		if (currentTab != null && (currentTab.transform.parent != transform || !currentTab.activeSelf))
			currentTab = null;
	}

	public void SetTab(string tabName, bool notify)
	{
		Transform tab = transform.Find(tabName);
		if (tab == null)
			return;
		currentTab = tab.gameObject;
		if (notify && m_cb != null)
			m_cb();
	}

	/// <summary>
	/// Takes up the tabs as they are now, makes the named one current and calls the listener.
	/// </summary>
	public void SetTab(string tabName)
	{
		RefreshTab();
		SetTab(tabName, true);
	}
}
