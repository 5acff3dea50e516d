using System;

/// <summary>
/// Date helpers: whole hours or seconds from one time to another, and a time of today.
/// </summary>
public static class XDateEx
{
	public static int GetHoursBetween(this DateTime from, DateTime to)
	{
		return Clamp((to - from).TotalHours);
	}

	public static int GetSecondsBetween(this DateTime from, DateTime to)
	{
		return Clamp((to - from).TotalSeconds);
	}

	/// <summary>
	/// Today (on the server's clock, in the player's zone) at hour:minute.
	/// </summary>
	public static DateTime GetSpecifiedHourTime(int hour, int minute)
	{
		return GlobalManager.serverLocalTime.Date.AddHours(hour).AddMinutes(minute);
	}

	static int Clamp(double value)
	{
		return (int)Math.Max(int.MinValue, Math.Min(int.MaxValue, value));
	}
}
