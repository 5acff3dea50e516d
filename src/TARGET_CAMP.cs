/// <summary>
/// Whose units a search takes, seen from the searcher's camp. (The spellings are the
/// game's.)
/// </summary>
public enum TARGET_CAMP
{
	ENEMY,
	MY_TREAM,
	ENEMY_AND_SELF_TREAM,
	CORPSE,
}
