// Stand-in for TalkingDataGA (TalkingData Game Analytics SDK): records each call in `calls` and logs it instead of reporting it.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class TalkingDataGA
{
	/// <summary>
	/// Every call to the TalkingData stand-ins, as "Method arg arg...", oldest first.
	/// </summary>
	public static List<string> calls = new List<string>();

	public static void OnStart(string appID, string channelId)
	{
		Record("OnStart", appID, channelId);
	}

	public static void OnEnd()
	{
		Record("OnEnd");
	}

	public static void OnEvent(string actionId, Dictionary<string, object> parameters)
	{
		Record("OnEvent", actionId, string.Join(",", parameters.Select(kv => kv.Key + "=" + kv.Value)));
	}

	internal static void Record(string method, params object[] args)
	{
		calls.Add(string.Join(" ", new object[] { method }.Concat(args)));
		Debug.Log("TalkingData: " + calls[calls.Count - 1]);
	}
}
