/// <summary>
/// The automatic test run: while isTesting, the guide screens and the mainline go on by
/// themselves.
/// </summary>
public class TestManager
{
	static TestManager s_instance = new TestManager();

	public bool isTesting;

	public static TestManager instance
	{
		get { return s_instance; }
	}
}
