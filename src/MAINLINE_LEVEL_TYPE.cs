/// <summary>
/// A mainline level config row's "type".
/// </summary>
public enum MAINLINE_LEVEL_TYPE
{
	Normal = 0,
	Boss = 1,
	Treasure = 2,
}
