using UnityEngine;

/// <summary>
/// Marks a monster summoned by a unit's skill: who summoned it.
/// </summary>
public class SummonMonsterController : XObjectBehaviour
{
	public GameObject summoner;

	public void Init(GameObject summoner, JsonTree skillProp)
	{
		this.summoner = summoner;
	}
}
