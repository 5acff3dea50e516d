/// <summary>
/// The order in which a search hands back what it found: as the units stand in the battle, the
/// closest to the attacker first (CLOSET, sic), or the farthest first.
/// </summary>
public enum TARGET_FILTER_TYPE
{
	NONE,
	CLOSET,
	FARTHEST,
}
