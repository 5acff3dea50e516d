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

	// ---- hero info for the guide and the playground ----

	/// <summary>
	/// The grow points each hero level needs, from level 1 (config "hero_grow", by level).
	/// </summary>
	public static List<int> s_heroGrowList
	{
		get
		{
			List<int> list = new List<int>();
			JsonTree grow = ConfigManager.GetConfig("hero_grow");
			for (int level = 1; grow.ContainsKey(level.ToString()); level++)
				list.Add(grow.GetSubJsonTree(level.ToString()).GetInt("grow"));
			return list;
		}
	}

	/// <summary>
	/// The player's hero of that config id, or else the hero's config row.
	/// </summary>
	public JsonTree GetHeroByID(string heroID)
	{
		JsonTree cfg = ConfigManager.GetConfig("object", heroID);
		foreach (JsonTree hero in this)
		{
			if (hero.GetString("id") == heroID)
			{
				if (hero.prototype == null)
					hero.prototype = cfg;
				return hero;
			}
		}
		return cfg;
	}

	/// <summary>
	/// The row of config "quality_level" for a quality level: its "quality".
	/// </summary>
	public static JsonTree QualityLevelToQuality(int qualityLevel)
	{
		return ConfigManager.GetConfig("quality_level", qualityLevel);
	}

	public static string QualityToName(int quality)
	{
		return Localization.Get("s_quality_" + quality);
	}

	public static string GetTalentSpriteName(JsonTree hero)
	{
		return "talent_" + hero.GetString("talent");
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

	// ---- line-up ----

	/// <summary>
	/// Where the hero stands in a team: its "formation_row", or that of its "object" config row.
	/// </summary>
	public static HERO_LINEUP_TYPE GetHeroLineUpType(JsonTree hero)
	{
		JsonTree config = ConfigManager.GetConfig("object", hero.GetString("id"));
		return (HERO_LINEUP_TYPE)hero.GetInt("formation_row", config != null ? config.GetInt("formation_row") : 0);
	}
}
