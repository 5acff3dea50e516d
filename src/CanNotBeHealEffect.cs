/*
 * Marks the target as unhealable while the effect runs, by setting its can_not_be_heal property on
 * Start and clearing it on Stop.
 */
using UnityEngine;

public class CanNotBeHealEffect : XObjectEffect
{
	public CanNotBeHealEffect(JsonTree prop)
		: base(prop)
	{
	}

	public override bool Start()
	{
		base.Start();
		m_obj.GetPropController().SetBool("can_not_be_heal", true, true);
		return true;
	}

	public override void Stop()
	{
		base.Stop();
		m_obj.GetPropController().SetBool("can_not_be_heal", false, true);
	}
}
