/// <summary>
/// Arena nobility levels the code names: the lowest has no daily mail.
/// </summary>
public enum ARENA_TITLE
{
	NOBILITY_LONE_WOLF = 1,
}
