// Stand-in for the publisher platform's sign-in SDK: signs a device in as a guest account, answering a frame later (or once a test lets it), and records and logs each call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public static class PlatformSignIn
{
	public const string platformID = "guest";

	public static List<string> calls = new List<string>();

	/// <summary>
	/// While set (a test's own switch), the sign-ins wait: the player has not finished them.
	/// </summary>
	public static bool hold;

	/// <summary>
	/// Signs the device in; onDone gets (error, userID, token), error "ok" on success.
	/// </summary>
	public static IEnumerator SignIn(string deviceID, Action<string, string, string> onDone)
	{
		Record("SignIn " + deviceID);
		do yield return null; while (hold);
		byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(platformID + ":" + deviceID));
		onDone("ok", platformID + "_" + deviceID, Convert.ToHexString(hash, 0, 16).ToLowerInvariant());
	}

	public static void SignOut()
	{
		Record("SignOut");
	}

	static void Record(string call)
	{
		calls.Add(call);
		Debug.Log("PlatformSignIn: " + call);
	}
}
