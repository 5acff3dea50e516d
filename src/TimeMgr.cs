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

	// ---- the server's clock: the time it last told, plus the time run since ----

	DateTime m_syncedTime = DateTime.UtcNow;
	float m_syncedAt;

	public DateTime serverUTCTime
	{
		get { return m_syncedTime.AddSeconds(UnityEngine.Time.realtimeSinceStartup - m_syncedAt); }
	}

	public void SyncServerTime(DateTime serverUTCTime)
	{
		m_syncedTime = serverUTCTime;
		m_syncedAt = UnityEngine.Time.realtimeSinceStartup;
	}
}
