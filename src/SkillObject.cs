using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One skill of a unit: its own prop tree over the "skill" config row (id, skill_id, level and
/// the e_cp / e_cp_p its skill effects add to), its cooldown ("cd" seconds from each use), and
/// the skill effects on it.
/// </summary>
public class SkillObject
{
	public JsonTree prop;
	float m_readyTime;
	Dictionary<string, XEffect> m_effects = new Dictionary<string, XEffect>();

	public SkillObject(string skillID, int level)
	{
		prop = JsonTree.Create("id", skillID, "skill_id", skillID, "level", level, "e_cp", new JsonTree(), "e_cp_p", new JsonTree());
		prop.prototype = ConfigManager.GetConfig("skill", skillID);
	}

	public bool IsReady()
	{
		return Time.time >= m_readyTime;
	}

	public void Use()
	{
		m_readyTime = Time.time + prop.GetFloat("cd");
	}

	public string AddEffect(GameObject sender, string skillID, int level, string effectID)
	{
		XEffect effect = EffectBuilder.CreateSkillEffect(JsonTree.Create("effect_id", effectID, "sender", sender,
			"belong_skill_id", skillID, "level", level, "prop", prop));
		if (effect == null) return string.Empty;
		effect.Start();
		m_effects[effect.uid] = effect;
		return effect.uid;
	}

	public void RemoveEffect(string effectUID)
	{
		XEffect effect;
		if (effectUID == null || !m_effects.TryGetValue(effectUID, out effect)) return;
		effect.Stop();
		m_effects.Remove(effectUID);
	}
}
