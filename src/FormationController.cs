using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A player's units in a battle, in formation order, with the summons they add.
/// </summary>
public class FormationController : XObjectBehaviour, IEnumerable<GameObject>
{
	List<GameObject> m_heros = new List<GameObject>();

	public void AddHero(GameObject hero)
	{
		m_heros.Add(hero);
	}

	public void Clear()
	{
		m_heros.Clear();
	}

	/// <summary>
	/// Front row first (the heroes' line-up type), keeping the order within a row.
	/// </summary>
	public static void SortHeros(List<JsonTree> heros)
	{
		List<JsonTree> sorted = new List<JsonTree>(heros);
		heros.Clear();
		heros.AddRange(System.Linq.Enumerable.OrderBy(sorted, h => HeroController.GetHeroLineUpType(h)));
	}

	public IEnumerator<GameObject> GetEnumerator()
	{
		return m_heros.GetEnumerator();
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return GetEnumerator();
	}
}
