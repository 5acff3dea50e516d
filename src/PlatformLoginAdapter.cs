using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Signs in through the platform's sign-in SDK as the guest account of this device (an id kept in
/// PlayerPrefs "device_id").
/// </summary>
public class PlatformLoginAdapter : ILoginAdapter
{
	public IEnumerator StartLogin(JsonTree userInfo)
	{
		string deviceID = PlayerPrefs.GetString("device_id", "");
		if (deviceID == "")
		{
			deviceID = Guid.NewGuid().ToString("N");
			PlayerPrefs.SetString("device_id", deviceID);
			PlayerPrefs.Save();
		}
		yield return PlatformSignIn.SignIn(deviceID, delegate(string error, string userID, string token)
		{
			userInfo.SetString("error", error);
			userInfo.SetString("userID", userID);
			userInfo.SetString("token", token);
			userInfo.SetString("login_platform_id", PlatformSignIn.platformID);
		});
	}

	public IEnumerator StartExitGame()
	{
		PlatformSignIn.SignOut();
		Application.Quit();
		yield break;
	}
}
