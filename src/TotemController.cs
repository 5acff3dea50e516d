using UnityEngine;

/// <summary>
/// Marks a totem set up by a unit's skill: who set it. Init starts its behaviour.
/// </summary>
public class TotemController : XObjectBehaviour
{
	public GameObject summoner;

	public void Init(GameObject summoner, JsonTree skillProp)
	{
		this.summoner = summoner;
		gameObject.GetBehaviorController().Alert();
	}
}
