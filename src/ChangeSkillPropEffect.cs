/*
 * Temporarily overrides one numeric field of a skill's config on the target. Start replaces the
 * field named numeric_type with the value from ObjectNumericEffect.GetAddValue at the effect level
 * and keeps the previous value in oldValue. Stop writes oldValue back if the target is still
 * alive.
 */
using System.Text;

using UnityEngine;

public class ChangeSkillPropEffect : XObjectEffect
{
	private float oldValue;

	public ChangeSkillPropEffect(JsonTree prop)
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
		ChangeSkillProp(true);
		return true;
	}

	private void ChangeSkillProp(bool change)
	{
		if (change)
		{
			float value = ObjectNumericEffect.GetAddValue(m_prop, effect_level);
			JsonTree skillProp = m_obj.GetCombatController().GetSkillProp(m_prop.GetString("skill_id"));
			if (skillProp != null)
			{
				string name = m_prop.GetString("numeric_type");
				oldValue = skillProp.GetFloat(name);
				// The field is replaced, not added to: a field of 10 with a computed value of 3
				// becomes 3, and Stop restores 10.
				skillProp.SetFloat(name, value);
			}
			else
			{
				UnityEngine.Debug.LogError("fail to find skill " + m_prop.GetString("skill_id"));
			}
		}
		else
		{
			JsonTree skillProp = m_obj.GetCombatController().GetSkillProp(m_prop.GetString("skill_id"));
			string name = m_prop.GetString("numeric_type");
			if (skillProp != null)
			{
				skillProp.SetFloat(name, oldValue);
			}
			else
			{
				UnityEngine.Debug.LogError("fail to find skill " + m_prop.GetString("skill_id"));
			}
		}
	}

	public override void Stop()
	{
		if (m_obj != null && !m_obj.IsDead())
		{
			ChangeSkillProp(false);
		}
		base.Stop();
	}

}
