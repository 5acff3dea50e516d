/// <summary>
/// An item id with its count, read from an "id:count" string.
/// </summary>
public class ID_Count
{
	public string id;
	public int count;
}
