using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's heroes: the "hero" property, a tree of heroes by uid.
/// </summary>
public class HeroController : XActorBehaviour, IEnumerable<JsonTree>
{
	public IEnumerator<JsonTree> GetEnumerator()
	{
		JsonTree heros = gameObject.GetPropController().GetSubJsonTree("hero");
		if (heros == null) yield break;
		foreach (KeyValuePair<string, object> kv in heros)
		{
			if (kv.Value is JsonTree) yield return (JsonTree)kv.Value;
		}
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return GetEnumerator();
	}

	/// <summary>
	/// A hero's attack, defence and hp weighed by the formula config's "combat_power_atk",
	/// "combat_power_def" and "combat_power_hp".
	/// </summary>
	public static int GetCombatPower(JsonTree hero)
	{
		JsonTree f = ConfigManager.formula;
		return Mathf.RoundToInt(hero.GetFloat("atk") * f.GetFloat("combat_power_atk")
			+ hero.GetFloat("def") * f.GetFloat("combat_power_def")
			+ hero.GetFloat("hp") * f.GetFloat("combat_power_hp"));
	}

	// ---- achievements ----

	/// <summary>
	/// How many of the player's heroes have this "quality".
	/// </summary>
	public int GetHeroCountByQuality(int quality)
	{
		int count = 0;
		foreach (JsonTree hero in this)
		{
			if (hero.GetInt("quality") == quality) count++;
		}
		return count;
	}
}
