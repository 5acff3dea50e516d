/*
 * Sets the master's wudi flag on Start and clears it on Stop, before base Stop runs.
 */
using UnityEngine;

/*!--
	\~chinese
	无敌效果
	@see XEffect
	\~english
	WudiEffect.
	
	--!*/
public class WudiEffect : XObjectEffect
{
	public WudiEffect(JsonTree prop) : base(prop)
	{
	}

	public override bool Start()
	{
		base.Start();
		
		this.gameObject.GetBehaviorController().SetWudi(true);
		
		return true;
	}

	public override void Stop()
	{
		this.gameObject.GetBehaviorController().SetWudi(false);
		base.Stop();
	}
}
