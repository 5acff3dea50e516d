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

	// ---- teams ----

	/// <summary>
	/// The heroes of a player's team (a tree keyed by hero uid), from the player's "hero" tree,
	/// each with its "object" config row as prototype. A missing team gives no heroes.
	/// </summary>
	public static List<JsonTree> GetTeamHeros(JsonTree player, JsonTree team)
	{
		List<JsonTree> heros = new List<JsonTree>();
		if (team == null) return heros;
		foreach (KeyValuePair<string, object> kv in team)
		{
			JsonTree hero = player.GetSubJsonTree("hero." + kv.Key);
			if (hero == null) continue;
			if (hero.prototype == null) hero.prototype = ConfigManager.GetConfig("object", hero.GetString("id"));
			heros.Add(hero);
		}
		return heros;
	}

	public static int GetTeamCombatPower(List<JsonTree> heros)
	{
		int power = 0;
		foreach (JsonTree hero in heros)
		{
			power += GetCombatPower(hero);
		}
		return power;
	}
}
