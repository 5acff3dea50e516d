using System.Collections;
using UnityEngine;

/// <summary>
/// Plain HTTP GETs (GlobalManager.instance.http).
/// </summary>
public class HttpClient
{
	/// <summary>
	/// Yields a GetResult last, for StartCoroutine&lt;GetResult&gt;: error "ok" and the body.
	/// </summary>
	public IEnumerator GetAsync(string url)
	{
		WWW www = new WWW(url);
		yield return www;
		yield return new GetResult(string.IsNullOrEmpty(www.error) ? "ok" : www.error, www.text);
	}
}
