/// <summary>
/// Hands out uids unique within this run of the client.
/// </summary>
public static class LocalUIDGenerator
{
	static int s_lastUID = 0;

	public static string NextUID()
	{
		s_lastUID++;
		return "l" + s_lastUID;
	}
}
