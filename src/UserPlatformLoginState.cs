using System.Collections;
using UnityEngine;

/// <summary>
/// The first state: signs the player in through UserPlatformMgr's login adapter, keeps the
/// account in GlobalManager.userInfo and goes to "Login". A failed sign-in is reported.
/// </summary>
public class UserPlatformLoginState : GameState
{
	public UserPlatformLoginState() : base("UserPlatformLogin")
	{
	}

	public override void Enter(JsonTree ps, bool isBackground)
	{
		GlobalManager.instance.StartCoroutine(SignIn());
	}

	IEnumerator SignIn()
	{
		JsonTree userInfo = new JsonTree();
		yield return GlobalManager.instance.StartCoroutine(UserPlatformMgr.instance.currentLoginAdapter.StartLogin(userInfo));
		if (GlobalManager.instance.currentState != this) yield break;
		string error = userInfo.GetString("error");
		if (error != "ok")
		{
			Debug.LogError("sign-in failed: " + error);
			UIMgr.instance.ShowMessage(error);
			yield break;
		}
		GlobalManager.instance.userInfo = userInfo;
		GlobalManager.instance.GotoState("Login", false, null);
	}
}
