using UnityEngine;

/// <summary>
/// A label that shows a hero's name.
/// </summary>
public class XHeroNameLabel : MonoBehaviour
{
	JsonTree m_hero;

	public JsonTree hero
	{
		get { return m_hero; }
		set
		{
			m_hero = value;
			GetComponent<UILabel>().SetTextKey(value.GetString("name"));
		}
	}
}
