/*
 * Extension getters for the game's controller components on a GameObject, each a single call to
 * CheckAddComponent, which returns the component already on the object or else adds one and
 * returns it. The first call on an object thus creates the component as a side effect, and later
 * calls return that same instance, so controllers that reach each other through these getters
 * share state by living on one object. No getter can report that a component is missing, and none
 * removes one.
 */
using UnityEngine;

/// <summary>
/// The components of the game's objects, each added on first use.
/// </summary>
public static class GameObjectComponentEx
{
	public static EventController GetEventController(this GameObject go)
	{
		// GuideController registers listeners and fires "guide." events through this, and the two
		// meet only because every call on one object yields the same EventController; an object
		// that already got one by AddComponent, as GlobalManager does in Awake, gets that one
		// back.
		return go.CheckAddComponent<EventController>();
	}

	public static PropController GetPropController(this GameObject go)
	{
		// FeatureController and GuideController read "level" through this; on an object without a
		// PropController the read goes to a newly added one rather than failing.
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
		// AddHero calls made through separate calls of this getter on one object all fill the same
		// hero list, until Clear empties it.
		return go.CheckAddComponent<FormationController>();
	}

	public static MoveController GetMoveController(this GameObject go)
	{
		return go.CheckAddComponent<MoveController>();
	}

	// ---- the main actor's controllers ----

	public static SyncController GetSyncController(this GameObject go)
	{
		return go.CheckAddComponent<SyncController>();
	}

	public static FeatureController GetFeatureController(this GameObject go)
	{
		return go.CheckAddComponent<FeatureController>();
	}

	public static GuideController GetGuideController(this GameObject go)
	{
		// GuideController takes its starting level from the same object's PropController in
		// OnStart, so it and the props belong on one actor.
		return go.CheckAddComponent<GuideController>();
	}

	public static HeroController GetHeroController(this GameObject go)
	{
		return go.CheckAddComponent<HeroController>();
	}

	public static ItemController GetItemController(this GameObject go)
	{
		return go.CheckAddComponent<ItemController>();
	}

	public static ExploreController GetExploreController(this GameObject go)
	{
		return go.CheckAddComponent<ExploreController>();
	}

	public static TwmController GetTwmController(this GameObject go)
	{
		return go.CheckAddComponent<TwmController>();
	}

	public static MainActorController GetMainActorController(this GameObject go)
	{
		return go.CheckAddComponent<MainActorController>();
	}

	public static NationController GetNationCotroller(this GameObject go)
	{
		return go.CheckAddComponent<NationController>();
	}

	public static PlayerLocalStorageController GetPlayerLocalStorageController(this GameObject go)
	{
		return go.CheckAddComponent<PlayerLocalStorageController>();
	}

	public static PropertyCDController GetPropertyCDController(this GameObject go)
	{
		return go.CheckAddComponent<PropertyCDController>();
	}

	public static ArenaController GetArenaController(this GameObject go)
	{
		return go.CheckAddComponent<ArenaController>();
	}

	public static MainlineController GetMainlineController(this GameObject go)
	{
		return go.CheckAddComponent<MainlineController>();
	}

	public static GameCenterController GetGameCenterController(this GameObject go)
	{
		return go.CheckAddComponent<GameCenterController>();
	}

	// ---- the player's tasks ----

	public static TaskController GetTaskController(this GameObject go)
	{
		return go.CheckAddComponent<TaskController>();
	}

	public static PayController GetPayController(this GameObject go)
	{
		return go.CheckAddComponent<PayController>();
	}

	// ---- mail and lottery ----

	public static MailController GetMailController(this GameObject go)
	{
		return go.CheckAddComponent<MailController>();
	}

	public static LotteryController GetLotteryController(this GameObject go)
	{
		return go.CheckAddComponent<LotteryController>();
	}

	public static WmlController GetWmlController(this GameObject go)
	{
		return go.CheckAddComponent<WmlController>();
	}
}
