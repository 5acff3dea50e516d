// Stand-in for AppsFlyer (AppsFlyer Unity plugin 4.x): records each call in `calls` and logs it.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class AppsFlyer
{
	/// <summary>
	/// Every call, as "Method arg arg...", oldest first.
	/// </summary>
	public static List<string> calls = new List<string>();

	public static void setAppsFlyerKey(string key)
	{
		Record("setAppsFlyerKey", key);
	}

	public static void setAppID(string appleAppId)
	{
		Record("setAppID", appleAppId);
	}

	public static void setCustomerUserID(string id)
	{
		Record("setCustomerUserID", id);
	}

	public static void setIsDebug(bool shouldEnable)
	{
		Record("setIsDebug", shouldEnable);
	}

	public static void trackAppLaunch()
	{
		Record("trackAppLaunch");
	}

	public static void trackEvent(string eventName, string eventValue)
	{
		Record("trackEvent", eventName, eventValue);
	}

	public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
	{
		Record("trackRichEvent", eventName, string.Join(",", eventValues.Select(kv => kv.Key + "=" + kv.Value)));
	}

	static void Record(string method, params object[] args)
	{
		calls.Add(string.Join(" ", new object[] { method }.Concat(args)));
		Debug.Log("AppsFlyer: " + calls[calls.Count - 1]);
	}
}
