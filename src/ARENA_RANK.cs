/// <summary>
/// The player's "arena.rank" before the first ranking.
/// </summary>
public enum ARENA_RANK
{
	NOT_RANKED = 0,
}
