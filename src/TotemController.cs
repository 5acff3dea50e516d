using UnityEngine;

/// <summary>
/// Marks a totem set up by a unit's skill: who set it, with which skill.
/// </summary>
public class TotemController : XObjectBehaviour
{
	public GameObject summoner;
	public JsonTree skillProp;

	public void Init(GameObject summoner, JsonTree skillProp)
	{
		this.summoner = summoner;
		this.skillProp = skillProp;
	}
}
