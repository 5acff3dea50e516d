using System.Collections;

/// <summary>
/// A platform's sign-in.
/// </summary>
public interface ILoginAdapter
{
	IEnumerator StartExitGame();
}
