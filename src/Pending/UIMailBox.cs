/// <summary>
/// Placeholder for src/UIMailBox.cs while that file is still off the build (issue 6): only the
/// member issue 4's files call. Game.csproj drops it once the real file builds.
/// </summary>
public class UIMailBox
{
	public static void ShowMailBox(bool sync_with_server)
	{
		UIMgr.instance.ShowUI("MailBoxUI");
	}
}
