using UnityEngine;

/// <summary>
/// Marks a monster summoned by a unit's skill: who summoned it, with which skill.
/// </summary>
public class SummonMonsterController : XObjectBehaviour
{
	public GameObject summoner;
	public JsonTree skillProp;

	public void Init(GameObject summoner, JsonTree skillProp)
	{
		this.summoner = summoner;
		this.skillProp = skillProp;
	}
}
