using UnityEngine;

/// <summary>
/// The freeze of a skill cut-in: while one runs, every unit but the caster stops, and the units'
/// controllers, told through their listeners, ask IsShouldBeFreeze. No cut-in runs in this
/// client's battles: nothing is frozen and there is nothing to tell the listeners.
/// </summary>
public class CombatFreezeController
{
	static CombatFreezeController s_instance = new CombatFreezeController();

	public static CombatFreezeController instance
	{
		get { return s_instance; }
	}

	public static bool IsShouldBeFreeze(GameObject go)
	{
		return false;
	}

	public static bool IsShouldBeFreeze(GameObject go, string skillID)
	{
		return false;
	}

	public void SetListener(object owner, CsCallbackFunc cb)
	{
	}
}
