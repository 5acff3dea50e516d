// Stand-in for the publisher platform's sign-in SDK: signs a device in as a guest account, answering a frame later, and records each call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

public static class PlatformSignIn
{
	public const string platformID = "guest";

	public static List<string> calls = new List<string>();

	/// <summary>
	/// The error the sign-ins answer with while it is set (a test's own switch); null: they succeed.
	/// </summary>
	public static string failWith;

	/// <summary>
	/// Signs the device in; onDone gets (error, userID, token), error "ok" on success.
	/// </summary>
	public static IEnumerator SignIn(string deviceID, Action<string, string, string> onDone)
	{
		calls.Add("SignIn " + deviceID);
		yield return null;
		if (failWith != null)
		{
			onDone(failWith, null, null);
			yield break;
		}
		byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(platformID + ":" + deviceID));
		onDone("ok", platformID + "_" + deviceID, Convert.ToHexString(hash, 0, 16).ToLowerInvariant());
	}

	public static void SignOut()
	{
		calls.Add("SignOut");
	}
}
