/// <summary>
/// The result of an HTTP GET: the error ("ok" on success) and the body.
/// </summary>
public class GetResult
{
	public string error;
	public string text;

	public GetResult(string error, string text)
	{
		this.error = error;
		this.text = text;
	}
}
