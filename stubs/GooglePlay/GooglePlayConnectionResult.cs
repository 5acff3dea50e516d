// Stand-in for GooglePlayConnectionResult (Stan's Assets Android Native plugin): the end of a connect().
public class GooglePlayConnectionResult
{
	public GP_ConnectionResultCode code;

	public bool IsSuccess
	{
		get { return code == GP_ConnectionResultCode.SUCCESS; }
	}
}
