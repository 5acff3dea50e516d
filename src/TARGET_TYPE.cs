/// <summary>
/// What a skill aims at: an area of rows at its target or at the caster, the caster, its team,
/// every enemy, or points on the ground.
/// </summary>
public enum TARGET_TYPE
{
	RANGE_BASE_ON_TARGET,
	RANGE_BASE_ON_MYSELF,
	MYSELF,
	MY_TREAM,
	ALL_ENEMY,
	RANDOM_SPOT_AROUND_MYSELF,
	RANGE_SPOTS,
}
