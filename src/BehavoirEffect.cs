using System.Linq;
using System.Text;

using UnityEngine;

public class BehavoirEffect : XObjectEffect
{
	private string m_fx_uid;
	bool m_haveState;

	public BehavoirEffect(JsonTree prop)
		: base(prop)
	{	
	}

	public float keep_time
	{
		get { return m_prop.GetFloat("keep_time"); }
	}

	public string behavior_name
	{
		get { return m_prop.GetString("effect_type"); }
	}

	/// <summary>
	/// Enters the behavior state named by effect_type only if the controller has it. Otherwise it
	/// stops at once, so that the controller drops it.
	/// </summary>
	public override bool Start()
	{
		var controller = m_obj.GetBehaviorController();

		if (controller.Any(o => o.Key == behavior_name))
		{
			m_haveState = true;
			controller.GotoState(behavior_name, m_prop);
		}
		else
		{
            Stop();
            return false;
		}

		base.Start();
		return true;
	}

	public override void Stop()
	{
		if( state == STATE.STOPPED)
			return;

		base.Stop();
	}

	/// <summary>
	/// Left empty, so this effect spawns no fx.
	/// </summary>
	protected override void AddFx()
	{

	}
}
