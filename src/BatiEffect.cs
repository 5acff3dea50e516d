/*
 * Keeps the target's bati flag on while the effect runs: Start sets it to true and Stop clears it.
 */
using UnityEngine;

public class BatiEffect : XObjectEffect
{
	public BatiEffect(JsonTree prop)
		: base(prop)
	{	
	}

	public override bool Start()
	{
		base.Start();
		m_obj.GetBehaviorController().SetBati(true);
		return true;
	}

	public override void Stop()
	{
		m_obj.GetBehaviorController().SetBati(false);
		base.Stop();
	}
}
