/// <summary>
/// Pairs an error string with the JsonTree result of a request.
/// </summary>
public class ReqResult {
	public ReqResult(string error, JsonTree res) {
		this.error = error;
		this.res = res;
	}
	
	public string error;
	public JsonTree res;
}
