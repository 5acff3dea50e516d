/*
 * Attaches a sub-effect to one of the target's skill objects for as long as the effect runs. Start
 * adds it with the attacker, the owning skill and the skill level, and keeps the returned UID.
 * Stop removes it by that UID unless the config marks it forever.
 */
using System.Text;

using UnityEngine;

public class AddSkillNumericEffect : XObjectEffect
{
	private float oldValue;
	private string m_skillID;
	private string m_effectUID = string.Empty;

	public AddSkillNumericEffect(JsonTree prop)
		: base(prop)
	{
	}

	public override bool Start()
	{
		base.Start();
		if (m_obj == null || m_obj.IsDead())
		{
			Stop();
			return false;
		}
		AddEffect(true);
		return true;
	}

	private void AddEffect(bool change)
	{
		if (change)
		{
			m_skillID = m_prop.GetString("skill_id");
			SkillObject skillObject = m_obj.GetCombatController().GetSkillObject(m_skillID);
			m_effectUID = skillObject.AddEffect(m_attacker, m_belongSkillID, m_skillProp.GetInt("level"), m_prop.GetString("effect_id"));
		}
		else
		{
			SkillObject skillObject = m_obj.GetCombatController().GetSkillObject(m_skillID);
			skillObject.RemoveEffect(m_effectUID);
		}
	}

	public override void Stop()
	{
		// m_skillID stays null until AddEffect(true) runs, so the Stop called from the dead-target
		// branch of Start removes nothing.
		if (m_obj != null && !m_obj.IsDead() && m_skillID != null && !m_prop.GetBool("forever"))
		{
			AddEffect(false);
		}
		base.Stop();
	}
	
}
