using UnityEngine;

/// <summary>
/// The value under a title that the view shows: SetText puts it in the object's label.
/// </summary>
public class XTitleLable : MonoBehaviour
{
	public void SetText(string text)
	{
		GetComponent<UILabel>().text = text;
	}
}
