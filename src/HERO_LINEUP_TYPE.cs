/// <summary>
/// Where a hero stands in a team: its "formation_row", front first.
/// </summary>
public enum HERO_LINEUP_TYPE
{
	FRONT = 1,
	MIDDLE = 2,
	BACK = 3,
}
