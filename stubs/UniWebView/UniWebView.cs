// Stand-in for UniWebView (1.x/2.x, a native web view): it fetches nothing. A load (Load, GoBack, or the host's
// Navigate: the page going to a URL) raises OnLoadBegin and then OnLoadComplete on the next frame, unless stopped.
using System.Collections.Generic;
using UnityEngine;

public class UniWebView : MonoBehaviour
{
	public delegate void LoadBeginDelegate(UniWebView webView, string loadingUrl);
	public delegate void LoadCompleteDelegate(UniWebView webView, bool success, string errorMessage);
	public delegate bool WebViewShouldCloseDelegate(UniWebView webView);

	public event LoadBeginDelegate OnLoadBegin;
	public event LoadCompleteDelegate OnLoadComplete;
	public event WebViewShouldCloseDelegate OnWebViewShouldClose;

	public string url { get; set; }
	public bool toolBarShow;
	public bool shown;
	public List<string> history = new List<string>();
	string m_next;
	string m_loading;
	string m_error;

	public void Load()
	{
		Navigate(url);
	}

	public void Stop()
	{
		m_next = null;
		m_loading = null;
	}

	public void GoBack()
	{
		if (history.Count < 2) return;
		history.RemoveAt(history.Count - 1);
		Navigate(history[history.Count - 1]);
		history.RemoveAt(history.Count - 1);
	}

	public void Show()
	{
		shown = true;
	}

	public void Hide()
	{
		shown = false;
	}

	public void ShowToolBar(bool animate)
	{
		toolBarShow = true;
	}

	public void HideToolBar(bool animate)
	{
		toolBarShow = false;
	}

	/// <summary>
	/// The host's side: the page goes to url (a link or a redirect); with an error the load fails with it.
	/// </summary>
	public void Navigate(string url, string error = null)
	{
		m_next = url;
		m_error = error;
	}

	/// <summary>
	/// The host's side: the user taps the web view's close button.
	/// </summary>
	public void PressClose()
	{
		if (OnWebViewShouldClose == null || OnWebViewShouldClose(this)) Hide();
	}

	void Update()
	{
		if (m_next == null) return;
		m_loading = m_next;
		m_next = null;
		if (OnLoadBegin != null) OnLoadBegin(this, m_loading);
		if (m_loading == null || m_next != null) return;
		history.Add(m_loading);
		if (OnLoadComplete != null) OnLoadComplete(this, m_error == null, m_error);
	}
}
