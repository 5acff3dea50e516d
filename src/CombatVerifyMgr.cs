using System.Collections.Generic;

/// <summary>
/// The record of a battle's numbers that the server checks (sent at the end of an arena
/// fight): each effect value, heal and summon, in order.
/// </summary>
public class CombatVerifyMgr
{
	static CombatVerifyMgr s_instance = new CombatVerifyMgr();

	List<JsonTree> m_sequence = new List<JsonTree>();

	public static CombatVerifyMgr instance
	{
		get { return s_instance; }
	}

	public void Clear()
	{
		m_sequence.Clear();
	}

	public List<JsonTree> GetCombatSequence()
	{
		return m_sequence;
	}

	public void PushCombatHeal(string attackerUID, string targetUID, int value)
	{
		m_sequence.Add(JsonTree.Create("type", "heal", "attacker", attackerUID, "target", targetUID, "value", value));
	}

	public void PushCombatNumericEffect(string effectID, string attackerUID, string targetUID, string numericType, float value)
	{
		m_sequence.Add(JsonTree.Create("type", "numeric", "effect", effectID, "attacker", attackerUID, "target", targetUID, "numeric", numericType, "value", value));
	}

	public void PushCombatSkillNumericEffect(string effectID, string attackerUID, string numericType, float value)
	{
		m_sequence.Add(JsonTree.Create("type", "skill_numeric", "effect", effectID, "attacker", attackerUID, "numeric", numericType, "value", value));
	}

	public void PushCombatSummonSkill(string summonerUID, string skillID, string summonUID)
	{
		m_sequence.Add(JsonTree.Create("type", "summon", "summoner", summonerUID, "skill", skillID, "summon", summonUID));
	}
}
