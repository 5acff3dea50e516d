// Stand-in for GooglePlayResult (Stan's Assets Android Native plugin): the end of a Google Play games request.
public class GooglePlayResult
{
	public bool isSuccess;
	public string message;

	public GooglePlayResult(bool success, string message)
	{
		isSuccess = success;
		this.message = message;
	}
}
