using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// The link to the game server. A request is an HTTP POST of the request tree as JSON to
/// &lt;server&gt;&lt;url&gt; (server: "server" in settings.json, e.g. http://127.0.0.1:8642; the url
/// gets a leading '/'). The reply is {"error":"ok" or a message key, "res":{...},
/// "props":{...}, "sync":{...}}: "props" (the main actor's changed properties) goes into its
/// PropController and "sync" (a quick-sync push) to SyncController's listeners, both before the
/// callback, which gets (url, req, error, res). A request that gets no reply fails with
/// "s_network_error". A failed request shows its error and does not call back, unless the
/// caller handles errors itself; showWaiting shows WaitingUI while the request is out.
/// </summary>
public class RequestMgr
{
	public string server;

	int m_waiting;

	public RequestMgr(string server)
	{
		this.server = server;
	}

	public void Request(string url, JsonTree req, RequestCallback cb, bool showWaiting = true, bool callerHandlesError = false)
	{
		GlobalManager.instance.StartCoroutine(Send(url, req, showWaiting, delegate(string error, JsonTree res)
		{
			if (error != "ok" && !callerHandlesError)
			{
				UIMgr.instance.ShowMessage(error);
			}
			else if (cb != null)
			{
				cb(url, req, error, res);
			}
		}));
	}

	/// <summary>
	/// Yields the reply as a ReqResult last, for StartCoroutine&lt;ReqResult&gt;.
	/// </summary>
	public IEnumerator RequestAsync(string url, JsonTree req, bool showWaiting)
	{
		ReqResult result = null;
		yield return Send(url, req, showWaiting, (error, res) => result = new ReqResult(error, res));
		yield return result;
	}

	IEnumerator Send(string url, JsonTree req, bool showWaiting, Action<string, JsonTree> done)
	{
		if (showWaiting && m_waiting++ == 0) UIMgr.instance.ShowUI("WaitingUI", null, false);
		string path = url.StartsWith("/") ? url : "/" + url;
		Dictionary<string, string> headers = new Dictionary<string, string> { { "Content-Type", "application/json" } };
		WWW www = new WWW(server + path, Encoding.UTF8.GetBytes((req ?? new JsonTree()).ToString()), headers);
		yield return www;
		if (showWaiting && --m_waiting == 0) UIMgr.instance.SystemCloseUI("WaitingUI");

		JsonTree reply = string.IsNullOrEmpty(www.error) ? JsonTree.Parse(www.text) : null;
		string error = reply != null ? reply.GetString("error", "ok") : "s_network_error";
		Debug.Log("request " + path + ": " + (reply != null ? error : "no reply, " + www.error));
		GameObject actor = GlobalManager.main_actor;
		if (reply != null && actor != null)
		{
			JsonTree props = reply.GetSubJsonTree("props");
			if (props != null) actor.GetPropController().UpdatePropertySet(props);
			JsonTree sync = reply.GetSubJsonTree("sync");
			if (sync != null) actor.GetSyncController().OnQuickSync(sync);
		}
		try
		{
			done(error, (reply != null ? reply.GetSubJsonTree("res") : null) ?? new JsonTree());
		}
		catch (Exception e)
		{
			GlobalManager.LogException(e);
		}
	}
}
