using UnityEngine;

/// <summary>
/// Placeholder for src/GameCenterController.cs while that file is still off the build (issue
/// 10): only the member issue 4's files call. Game.csproj drops it once the real file builds.
/// </summary>
public class GameCenterController : XActorBehaviour
{
	public void ShowArchievementUI()
	{
		Debug.Log("achievements are not linked yet");
	}
}
