using System;

/// <summary>
/// The server's clock (UTC) and the player's.
/// </summary>
public class TimeMgr
{
	static TimeMgr s_instance = new TimeMgr();

	public static TimeMgr instance
	{
		get { return s_instance; }
	}

	/// <summary>
	/// A time on the server's clock as the player's local time.
	/// </summary>
	public DateTime ServerHoursToLocalHours(DateTime serverTime)
	{
		return DateTime.SpecifyKind(serverTime, DateTimeKind.Utc).ToLocalTime();
	}

	// ---- the server's clock, set from its replies ----

	TimeSpan m_offset;

	public DateTime serverUTCTime
	{
		get { return DateTime.UtcNow + m_offset; }
	}

	public void SyncServerTime(DateTime serverUTCTime)
	{
		m_offset = serverUTCTime.ToUniversalTime() - DateTime.UtcNow;
	}
}
