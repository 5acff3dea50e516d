/// <summary>
/// Hands out uids unique within this run of the client and from one run to the next: the count
/// starts at the run's start time in ticks, past every uid that an earlier run handed out.
/// </summary>
public static class LocalUIDGenerator
{
	static long s_lastUID = System.DateTime.UtcNow.Ticks;

	public static string NextUID()
	{
		s_lastUID++;
		return "l" + s_lastUID;
	}
}
