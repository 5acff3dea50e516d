using System.Collections;

/// <summary>
/// The platform's adapters: the sign-in in use.
/// </summary>
public class UserPlatformMgr
{
	static UserPlatformMgr s_instance = new UserPlatformMgr();

	public ILoginAdapter currentLoginAdapter = new PlatformLoginAdapter();

	public static UserPlatformMgr instance
	{
		get { return s_instance; }
	}

	/// <summary>
	/// Leaves the game the way the sign-in does; without one, nothing happens.
	/// </summary>
	public IEnumerator StartExitGame()
	{
		if (currentLoginAdapter != null)
			yield return GlobalManager.instance.StartCoroutine(currentLoginAdapter.StartExitGame());
	}

	/// <summary>
	/// The pay channel of the pay adapter in use, for the analytics.
	/// </summary>
	public string curPayChannelID = string.Empty;
}
