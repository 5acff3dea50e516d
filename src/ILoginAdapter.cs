using System.Collections;

/// <summary>
/// A platform's sign-in.
/// </summary>
public interface ILoginAdapter
{
	IEnumerator StartExitGame();

	/// <summary>
	/// Signs in; fills userInfo with "error" ("ok" on success), "userID", "token" and
	/// "login_platform_id".
	/// </summary>
	IEnumerator StartLogin(JsonTree userInfo);
}
