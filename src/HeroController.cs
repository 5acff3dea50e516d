using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's heroes: the "hero" property, a tree of heroes by uid (a hero without "uid" gets
/// its key).
/// </summary>
public class HeroController : XActorBehaviour, IEnumerable<JsonTree>
{
	public IEnumerator<JsonTree> GetEnumerator()
	{
		JsonTree heros = gameObject.GetPropController().GetSubJsonTree("hero");
		if (heros == null) yield break;
		foreach (KeyValuePair<string, object> kv in heros)
		{
			JsonTree hero = kv.Value as JsonTree;
			if (hero == null) continue;
			if (!hero.ContainsKey("uid")) hero.SetString("uid", kv.Key);
			yield return hero;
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

	// ---- heroes by uid, and the heroes not yet activated ----

	public JsonTree GetHeroByUID(string heroUID)
	{
		return string.IsNullOrEmpty(heroUID) ? null : gameObject.GetPropController().GetSubJsonTree("hero." + heroUID);
	}

	/// <summary>
	/// The hero rows of the "object" config (type "hero") that the player has no hero of and that
	/// pass filter.
	/// </summary>
	public List<JsonTree> GetNoActivateHeros(System.Func<JsonTree, bool> filter)
	{
		HashSet<string> owned = new HashSet<string>();
		foreach (JsonTree hero in this)
		{
			owned.Add(hero.GetString("id"));
		}
		List<JsonTree> heros = new List<JsonTree>();
		foreach (KeyValuePair<string, object> kv in ConfigManager.GetConfig("object"))
		{
			JsonTree cfg = kv.Value as JsonTree;
			if (cfg != null && cfg.GetString("type") == "hero" && !owned.Contains(kv.Key) && filter(cfg)) heros.Add(cfg);
		}
		return heros;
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
