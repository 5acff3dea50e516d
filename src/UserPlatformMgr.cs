using System.Collections;

/// <summary>
/// The platform the player signs in and pays through: its login adapter and pay channel.
/// </summary>
public class UserPlatformMgr
{
	static UserPlatformMgr s_instance = new UserPlatformMgr();

	public static UserPlatformMgr instance
	{
		get { return s_instance; }
	}

	public ILoginAdapter currentLoginAdapter = new PlatformLoginAdapter();

	public string curPayChannelID = string.Empty;

	public IEnumerator StartExitGame()
	{
		return currentLoginAdapter.StartExitGame();
	}
}
