using UnityEngine;

/// <summary>
/// What the combat code asks of a unit (a GameObject built by ObjectBuilder).
/// </summary>
public static class XObjectEx
{
	/// <summary>
	/// A unit is dead once its hp has run out, until it relives.
	/// </summary>
	public static bool IsDead(this GameObject go)
	{
		return go.GetPropController().GetInt("hp") <= 0;
	}

	public static bool IsNullOrDead(this GameObject go)
	{
		return go == null || go.IsDead();
	}

	public static bool IsNullOrNotActivate(this GameObject go)
	{
		return go == null || !go.activeSelf;
	}

	/// <summary>
	/// Whether others may aim at the unit: alive, and in a state that lets them.
	/// </summary>
	public static bool IsTrackable(this GameObject go)
	{
		return !go.IsNullOrDead() && go.GetBehaviorController().IsTrackable();
	}

	public static bool IsTower(this GameObject go)
	{
		return go.GetPropController().GetString("monster_type") == "tower";
	}

	public static bool IsSummonMonster(this GameObject go)
	{
		return go.GetPropController().GetBool("is_summon");
	}

	/// <summary>
	/// A unit of the battle's attacking player, the one this client plays.
	/// </summary>
	public static bool IsMainPlayerHero(this GameObject go)
	{
		BattleState battle = GlobalManager.instance.currentBattleState;
		return battle != null && battle.GetMasterPlayer(go) == battle.GetAPlayer();
	}

	public static Vector3 GetPosition(this GameObject go)
	{
		return go.transform.position;
	}

	/// <summary>
	/// Where refTarget stands, as go aims at it.
	/// </summary>
	public static Vector3 GetPosition(this GameObject go, GameObject refTarget)
	{
		return refTarget.transform.position;
	}

	public static Quaternion GetOrientation(this GameObject go)
	{
		return go.transform.rotation;
	}

	public static Vector3? GetFrontGridPosition(this GameObject go, int distance)
	{
		return GridManager.instance.GetFrontGridPosition(go, distance);
	}
}
