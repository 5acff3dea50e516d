using System;
using System.Collections.Generic;
using System.Text;
using DraviDex;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// The GG platform screens (login view, GG-coin pay popup), built as their Unity prefabs joined them (no views of them
/// came with the game), with the billing stand-in the pay popup talks to, and the host's touch, typing and back key.
/// The views stand far to the sides of the game's UI and city (at the origin), whose colliders would take their taps.
/// </summary>
public static class GGScreens
{
	public const string pricePlan = "[{\"amount\":100,\"currency\":\"GGCOIN\",\"game_money_amount\":1000,\"game_currency\":\"Gold\"},"
		+ "{\"amount\":500,\"currency\":\"GGCOIN\",\"game_money_amount\":5500,\"game_currency\":\"Gold\"}]";

	public static GGBilling billing;
	static GameObject prefabs;

	/// <summary>
	/// The GG SDK core, set up as the game configures it, with a signed-in player.
	/// </summary>
	public static GG Platform()
	{
		if (GG.instance != null) return GG.instance;
		GameObject go = new GameObject("GG");
		GG gg = go.AddComponent<GG>();
		gg.app_id = "1001";
		gg.app_secret = "gg-secret";
		gg.token = "gg-token";
		gg.uid = "42";
		gg.ref_id = "GG0042";
		gg.user_profile = JSONNode.Parse("{\"Data\":{\"Username\":\"player\"}}");
		gg.pop = go.AddComponent<GGPopup>();
		gg.loader = Part(go, "loader", Vector3.zero).AddComponent<ParticleSystem>();
		prefabs = Part(go, "prefabs", Vector3.zero);
		prefabs.SetActive(false);
		return gg;
	}

	public static ViewController Login()
	{
		GG gg = Platform();
		GameObject go = new GameObject("GGLogin");
		go.transform.position = new Vector3(-10000, 0, 0);
		ViewController view = go.AddComponent<ViewController>();
		view.cam = Part(go, "camera", new Vector3(0, 0, -10)).AddComponent<Camera>();
		view.show_sso = view.show_fb = view.show_guest = true;
		GameObject slider = Part(go, "slider", Vector3.down * 20);
		view.slider = slider.transform;
		view.anchor_r = Part(go, "anchor_r", new Vector3(8, 0, 0));
		view.exit_btn = LoginButton(slider, Button.Command.exit, new Vector3(0, 3.5f, 5));
		view.or = new[] { Part(slider, "or", Vector3.zero), Part(slider, "or", Vector3.zero) };
		Button.Command[] name = { Button.Command.edit_name }, pwd = { Button.Command.edit_pwd }, signIn = { Button.Command.sign_in };
		Button.Command[] sso = { Button.Command.edit_name, Button.Command.edit_pwd, Button.Command.sign_in };
		Button.Command[] fb = { Button.Command.sign_in_with_facebook }, guest = { Button.Command.sign_in_as_guest };
		view.menu_item = new[] { Menu(slider, "portrait", name, pwd, signIn, fb, guest), Menu(slider, "landscape", sso, fb, guest) };
		view.scene_guest = Part(slider, "guest", new Vector3(0, -3, 5));
		LoginButton(view.scene_guest, Button.Command.next_step, Vector3.zero);
		view.exit_btn2 = LoginButton(view.scene_guest, Button.Command.exit, new Vector3(7.67f, 0, 0));
		LoginButton(slider, Button.Command.create_gg_passport, new Vector3(-3, -2, 5));
		LoginButton(slider, Button.Command.forgot_id, new Vector3(3, -2, 5));
		WebViewController web = WebView(go);
		gg.view = go;
		gg.openWebView = url => web.Load(url);
		return view;
	}

	public static GGPay Pay()
	{
		Platform();
		GameObject go = new GameObject("GGPay");
		go.transform.position = new Vector3(10000, 0, 0);
		go.AddComponent<Camera>().depth = 1;
		GGPay pay = go.AddComponent<GGPay>();
		pay.loader = Part(go, "loader", new Vector3(0, 0, 9)).AddComponent<Loader>();
		pay.webview_ctrl = WebView(go);
		GameObject slider = Part(go, "slider", Vector3.down * 20);
		pay.slider = slider.transform;
		pay.visual = new[] { Part(slider, "portrait", Vector3.zero), Part(slider, "landscape", Vector3.zero) };
		GGPayBar bar = Part(slider, "bar", new Vector3(0, 4, 10)).AddComponent<GGPayBar>();
		bar.coin = Text(bar.gameObject, "coin", new Vector3(-3, 0, 0));
		bar.id = Text(bar.gameObject, "id", Vector3.zero);
		bar.cus_no = Text(bar.gameObject, "cus_no", new Vector3(3, 0, 0));
		GameObject mainPage = Part(slider, "main_page", Vector3.zero);
		GameObject coinPage = Part(slider, "coin_page", new Vector3(0, 2, 10));
		GameObject morePage = Part(slider, "more_page", new Vector3(0, 0, 10));
		pay.page = new[] { mainPage, coinPage, morePage, mainPage, coinPage, morePage };
		coinPage.AddComponent<GGPayCoinItemList>().pref = Item();
		PayButton(morePage, "result", Vector3.zero);
		GGPayButtonAligner aligner = Part(slider, "buttons", new Vector3(0, -4, 10)).AddComponent<GGPayButtonAligner>();
		aligner.size_x = 3;
		aligner.buttons = new[] { PayButton(aligner.gameObject, "coin", Vector3.left * 3), PayButton(aligner.gameObject, "more", Vector3.zero), PayButton(aligner.gameObject, "google", Vector3.right * 3) };
		pay.button_aligner = new[] { aligner };
		pay.popup = Part(go, "popup", new Vector3(0, 0, 8)).AddComponent<GGPayPopup>();
		pay.popup.scaler = Part(pay.popup.gameObject, "scaler", Vector3.zero).transform;
		pay.popup.description_text = Text(go, "popup_text", new Vector3(0, 1, 8));
		pay.popup.single_button = PayButton(go, "ok", new Vector3(0, -1, 8));
		pay.popup.two_button = Part(go, "popup_buttons", new Vector3(0, -1, 8));
		PayButton(pay.popup.two_button, "yes", Vector3.left * 1.5f);
		PayButton(pay.popup.two_button, "no", Vector3.right * 1.5f);
		pay.popup.single_button.SetActive(false);
		pay.popup.two_button.SetActive(false);
		return pay;
	}

	/// <summary>
	/// Starts the billing stand-in on the loopback port (a free one for 0) and returns its address.
	/// </summary>
	public static string StartBilling(int port)
	{
		if (billing != null) billing.Stop();
		billing = new GGBilling(pricePlan);
		return "http://127.0.0.1:" + billing.Start(port) + "/";
	}

	/// <summary>
	/// The port of the address that "host_map" in settings.json points the payment hosts at.
	/// </summary>
	static int BillingPort()
	{
		int port = 0;
		foreach (KeyValuePair<string, object> host in GlobalManager.instance.settings.GetSubJsonTree("host_map")) port = new Uri((string)host.Value).Port;
		return port;
	}

	/// <summary>
	/// A finger taps the object where the camera of its view puts it on the screen: down one frame, up the next.
	/// False when that camera does not show it.
	/// </summary>
	public static bool Tap(GameObject target)
	{
		Camera c = target.transform.root.GetComponentInChildren<Camera>();
		if (c == null) return false;
		Vector3 p = c.WorldToScreenPoint(target.transform.position);
		if ((c.cullingMask & (1 << target.layer)) == 0 || p.z <= 0 || p.x < 0 || p.y < 0 || p.x > Screen.width || p.y > Screen.height) return false;
		EngineHost.SetTouches(new Touch(p, TouchPhase.Began));
		EngineHost.Frame();
		EngineHost.SetTouches(new Touch(p, TouchPhase.Ended));
		EngineHost.Frame();
		return true;
	}

	/// <summary>
	/// The player types text on the open on-screen keyboard and closes it; false when no keyboard is open.
	/// </summary>
	public static bool Type(string text)
	{
		if (!TouchScreenKeyboard.visible) return false;
		EngineHost.keyboard.text = text;
		EngineHost.keyboard.done = true;
		EngineHost.keyboard.active = false;
		EngineHost.Frame();
		return true;
	}

	public static void Back()
	{
		EngineHost.PressKey(KeyCode.Escape);
		EngineHost.Frame();
	}

	/// <summary>
	/// The host's "gg" commands: login, pay, tap <object path or shown text>, type <text>, back, web <url>|close, show.
	/// </summary>
	public static string Run(string line)
	{
		string[] parts = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
		string arg = parts.Length > 2 ? parts[2] : "";
		switch (parts.Length > 1 ? parts[1] : "")
		{
		case "login":
			Login();
			GG.instance.Open();
			EngineHost.Frames(30);
			return Show();
		case "pay":
			StartBilling(BillingPort());
			Pay().Open(1);
			EngineHost.Frames(30);
			return Show();
		case "tap":
			GameObject go = GameObject.Find(arg);
			foreach (TextMesh t in Object.FindObjectsOfType<TextMesh>()) if (go == null && t.text == arg) go = t.gameObject;
			if (go == null || !Tap(go)) return "no " + arg + " on the screen";
			EngineHost.Frames(5);
			return "tapped " + arg;
		case "type":
			return Type(arg) ? "typed " + arg : "no keyboard is open: tap a name or password field first";
		case "back":
			Back();
			return "back";
		case "web":
			UniWebView web = Object.FindObjectOfType<UniWebView>();
			if (web == null) return "no web view";
			if (arg == "close") web.PressClose();
			else web.Navigate(arg);
			EngineHost.Frames(2);
			return "web view at " + web.history[web.history.Count - 1];
		case "show":
			return Show();
		default:
			return "gg commands: login, pay, tap <object or text>, type <text>, back, web <url>|close, show";
		}
	}

	/// <summary>
	/// The texts on the screens, the web views and what GG was asked.
	/// </summary>
	static string Show()
	{
		StringBuilder sb = new StringBuilder();
		foreach (TextMesh t in Object.FindObjectsOfType<TextMesh>())
		{
			string path = t.name;
			for (Transform p = t.transform.parent; p != null; p = p.parent) path = p.name + "/" + path;
			sb.AppendLine(path + ": " + t.text.Replace("\n", " "));
		}
		foreach (UniWebView w in Object.FindObjectsOfType<UniWebView>())
		{
			sb.AppendLine("web view " + (w.shown ? "shown: " : "hidden: ") + (w.history.Count > 0 ? w.history[w.history.Count - 1] : w.url));
		}
		if (GG.instance != null) sb.Append("GG asked: " + string.Join(", ", GG.instance.asked));
		return sb.ToString();
	}

	static GameObject Part(GameObject parent, string name, Vector3 localPosition)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		go.transform.localPosition = localPosition;
		return go;
	}

	static TextMesh Text(GameObject parent, string name, Vector3 localPosition)
	{
		return Part(parent, name, localPosition).AddComponent<TextMesh>();
	}

	static GameObject LoginButton(GameObject parent, Button.Command cmd, Vector3 localPosition)
	{
		GameObject go = Part(parent, cmd.ToString(), localPosition);
		go.AddComponent<Button>().cmd = cmd;
		go.AddComponent<BoxCollider>().size = new Vector3(2, 0.8f, 0.2f);
		go.AddComponent<TextMesh>().text = cmd.ToString();
		return go;
	}

	static GameObject PayButton(GameObject parent, string action, Vector3 localPosition)
	{
		GameObject go = Part(parent, action, localPosition);
		go.AddComponent<GGPayButton>().action = action;
		go.AddComponent<BoxCollider>().size = new Vector3(2, 0.8f, 0.2f);
		return go;
	}

	/// <summary>
	/// One layout of the login view: a logo row, then rows of buttons; the name and password fields show what is typed.
	/// </summary>
	static ViewController.MenuItem Menu(GameObject slider, string name, params Button.Command[][] rows)
	{
		ViewController.MenuItem m = new ViewController.MenuItem { parent = Part(slider, name, Vector3.zero), view_item = new List<ViewItem>() };
		for (int i = 0; i <= rows.Length; i++)
		{
			ViewItem item = Part(m.parent, "row" + i, Vector3.zero).AddComponent<ViewItem>();
			item.height = 1;
			m.view_item.Add(item);
			for (int j = 0; i > 0 && j < rows[i - 1].Length; j++)
			{
				GameObject b = LoginButton(item.gameObject, rows[i - 1][j], new Vector3(2.2f * j - 1.1f * (rows[i - 1].Length - 1), 0, 0));
				if (rows[i - 1][j] == Button.Command.edit_name) m.text_name = b.GetComponent<TextMesh>();
				if (rows[i - 1][j] == Button.Command.edit_pwd) m.text_pwd = b.GetComponent<TextMesh>();
			}
		}
		return m;
	}

	static WebViewController WebView(GameObject parent)
	{
		WebViewController web = Part(parent, "web", Vector3.zero).AddComponent<WebViewController>();
		web.webview_pref = Part(prefabs, "webview", Vector3.zero);
		web.webview_pref.AddComponent<UniWebView>();
		return web;
	}

	static GameObject Item()
	{
		GameObject item = Part(prefabs, "item", Vector3.zero);
		GGPayItem gi = item.AddComponent<GGPayItem>();
		item.AddComponent<BoxCollider>().size = new Vector3(3.6f, 0.6f, 0.2f);
		gi.bg = Part(item, "bg", Vector3.zero);
		gi.amount_t = Text(item, "amount", new Vector3(-1.2f, 0, 0));
		gi.currency_t = Text(item, "currency", new Vector3(-0.4f, 0, 0));
		gi.game_money_amount_t = Text(item, "game_money_amount", new Vector3(0.4f, 0, 0));
		gi.game_currency_t = Text(item, "game_currency", new Vector3(1.2f, 0, 0));
		return item;
	}
}
