using UnityEngine;

/// <summary>
/// The base of the game's UI scripts: its widgets looked up by their path below this object
/// (see NGUIEx.GetWidget).
/// </summary>
public class XUIBehaviour : XSmartBehaviour
{
	/// <summary>
	/// The panel depth the screen started with; UIMgr.BringBack puts it back there.
	/// </summary>
	public int m_initDepth;

	public T xWidget<T>(string path) where T : Component
	{
		return gameObject.GetWidget<T>(path);
	}

	public UIButton xButton(string path)
	{
		return xWidget<UIButton>(path);
	}

	public UILabel xLabel(string path)
	{
		return xWidget<UILabel>(path);
	}

	public GameObject xSubObject(string path)
	{
		return gameObject.FindSubObjectRecursiveByPath(path);
	}
}
