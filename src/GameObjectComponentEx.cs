using UnityEngine;

/// <summary>
/// The components of the game's objects, each added on first use.
/// </summary>
public static class GameObjectComponentEx
{
	public static EventController GetEventController(this GameObject go)
	{
		return go.CheckAddComponent<EventController>();
	}

	public static PropController GetPropController(this GameObject go)
	{
		return go.CheckAddComponent<PropController>();
	}

	// ---- the components of a unit in battle ----

	public static AnimationController GetAnimationController(this GameObject go)
	{
		return go.CheckAddComponent<AnimationController>();
	}

	public static AvatarController GetAvatarController(this GameObject go)
	{
		return go.CheckAddComponent<AvatarController>();
	}

	public static BehaviorController GetBehaviorController(this GameObject go)
	{
		return go.CheckAddComponent<BehaviorController>();
	}

	public static CombatController GetCombatController(this GameObject go)
	{
		return go.CheckAddComponent<CombatController>();
	}

	public static EffectController GetEffectController(this GameObject go)
	{
		return go.CheckAddComponent<EffectController>();
	}

	public static FormationController GetFormationController(this GameObject go)
	{
		return go.CheckAddComponent<FormationController>();
	}

	public static MoveController GetMoveController(this GameObject go)
	{
		return go.CheckAddComponent<MoveController>();
	}
}
