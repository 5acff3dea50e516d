/// <summary>
/// Where a unit can go next: grid_id is set when result is FOUND.
/// </summary>
public class FindGridResult
{
	public FIND_GRID_RESULT result;
	public int grid_id = -1;
}
