/*
 * Shows login pages in a UniWebView, creating the view from a prefab on the first Load and
 * subscribing to its load events. When a load begins on the gateway's end page, two query values
 * are parsed out and the view is destroyed. The values are then passed to GG, which starts
 * HandleCodeAndFBAT. A denied-permission page sends the view back and shows a popup. The loading
 * indicator is switched on by Load and off by each outcome.
 */
using System;
using UnityEngine;

namespace DraviDex {
	public class WebViewController : MonoBehaviour {

		public UniWebView webview;
		public GG platform;
		public bool enable_ctrl = false;
		public GameObject webview_pref;

		/// <summary>
		/// The view is checked first because it may not exist yet or may have been destroyed by an
		/// earlier successful login; a destroyed Unity object compares equal to null.
		/// </summary>
		public void Load(string url, bool enable_ctrl = false) {
			CheckWebView();
			platform = GG.instance;
			platform.Loading(true);
			webview.url = url;
			webview.Load();
			webview.HideToolBar(false);
			webview.toolBarShow = true;
			this.enable_ctrl = enable_ctrl;
		}

		private void CheckWebView() {
			Debug.Log("Check ww");
			if (webview == null) {
				Debug.Log("Creating webview...");
				GameObject obj = Instantiate(webview_pref) as GameObject;
				webview = obj.GetComponent<UniWebView>();
				webview.transform.parent = transform;
				webview.transform.localPosition = Vector3.zero;
				webview.transform.localScale = Vector3.one;
				webview.gameObject.layer = gameObject.layer;
				LoadEvent();
				Debug.Log("Webview created..." + webview);
			}
		}

		/// <summary>
		/// Handlers are attached only when a view is created and are detached after a successful
		/// login.
		/// </summary>
		private void LoadEvent () {
			webview.OnLoadComplete += OnLoadComplete;
			webview.OnLoadBegin += HandleOnLoadBegin;
			webview.OnWebViewShouldClose += HandleOnWebViewShouldClose;
		}

		private void UnloadEvent() {
			webview.OnLoadComplete -= OnLoadComplete;
			webview.OnLoadBegin -= HandleOnLoadBegin;
			webview.OnWebViewShouldClose -= HandleOnWebViewShouldClose;
		}

		/// <summary>
		/// Returning false declines the close; the view is hidden instead.
		/// </summary>
		bool HandleOnWebViewShouldClose(UniWebView webView) {
			platform.Loading(false);
			webView.HideToolBar(true);
			webview.Hide();
			return false;
		}

		void HandleOnLoadBegin (UniWebView webView, string loadingUrl)
		{
			string gateway_endpoint = string.Empty;

			gateway_endpoint = "https://auth.portal.example/Authenticate_V3/TheEnd.aspx?";
			if (loadingUrl != null && loadingUrl.StartsWith(gateway_endpoint, StringComparison.Ordinal)) {
				string url = loadingUrl;
				// Example: a query of "code=A&FBATcode=B" splits into two parts, and stripping the
				// prefixes yields "A" and "B". The code must come first.
				url = url.Remove(0, gateway_endpoint.Length);
				string[] val = url.Split('&');
				gateway_endpoint = "code=";
				string code = val[0].Remove(0, gateway_endpoint.Length);
				gateway_endpoint = "FBATcode=";
				string fbat = val[1].Remove(0, gateway_endpoint.Length);
				webview.Stop();
				webview.Hide();
				// Destroy is deferred to the end of the frame, so the reference stays usable for
				// the calls below.
				Destroy(webview.gameObject);
				platform.app_code = WWW.UnEscapeURL(code);
				platform.FBAT = WWW.UnEscapeURL(fbat).Replace("#_=_", string.Empty);
				platform.StartCoroutine(platform.HandleCodeAndFBAT());
				platform.Loading(false);
				UnloadEvent();
			}
			else if (loadingUrl.Contains("https://auth.portal.example/Authenticate_V3/FacebookGateWay.aspx?error=access_denied")) {
				webview.Stop();
				webview.GoBack();
				platform.Loading(false);
				platform.Popup("Please allow permission to continue.", 2f);
			}
		}

		void OnLoadComplete (UniWebView webView, bool success, string errorMessage)
		{
			if (success) {
				webView.ShowToolBar(true);
				webView.Show();
			}
			else {
				Debug.LogError("Something wrong in webview loading: " + errorMessage);
				platform.Loading(false);
			}
		}
	}
}
