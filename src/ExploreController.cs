using System.Collections;

/// <summary>
/// Exploring: the server opens an exploration and ExploreUI shows it.
/// </summary>
public class ExploreController : XActorBehaviour
{
	public IEnumerator EnterExploreAsync()
	{
		string error = null;
		JsonTree res = null;
		GlobalManager.requestMgr.Request("/explore/enter", new JsonTree(), delegate(string url, JsonTree req, string e, JsonTree r)
		{
			error = e;
			res = r;
		}, true, true);
		while (error == null) yield return null;
		if (error != "ok")
		{
			UIMgr.instance.ShowMessage(error);
			yield break;
		}
		yield return StartCoroutine(UIMgr.instance.ShowUIAsync("ExploreUI", res, false));
	}
}
