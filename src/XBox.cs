using UnityEngine;

/// <summary>
/// A reward box: its sprite shows it closed or open, its child "highlight" that it can be opened.
/// </summary>
public class XBox : MonoBehaviour
{
	public void SetBoxOpen(bool open)
	{
		GetComponent<UISprite>().spriteName = open ? "box_open" : "box_closed";
	}

	public void SetHighlight(bool highlight)
	{
		gameObject.FindSubObject("highlight").SetActive(highlight);
	}
}
