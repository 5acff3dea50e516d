// Stand-in for GP_GamesResult (Stan's Assets Android Native plugin): the end of an achievement update.
public class GP_GamesResult : GooglePlayResult
{
	public GP_GamesResult(bool success, string message) : base(success, message)
	{
	}
}
