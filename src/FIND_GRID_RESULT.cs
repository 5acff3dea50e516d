/// <summary>
/// The answer of GridManager.FindEmptyGridToGo.
/// </summary>
public enum FIND_GRID_RESULT
{
	FOUND,
	ALREADY_IN_POSITION,
	NO_SPACE,
}
