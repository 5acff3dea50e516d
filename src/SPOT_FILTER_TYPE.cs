/// <summary>
/// Which points of its area a spot skill picks.
/// </summary>
public enum SPOT_FILTER_TYPE
{
	FRONT,
	CENTER,
	BACK,
	RANDOM,
}
