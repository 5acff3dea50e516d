/*
 * Tests the GG login view and the GG pay popup by driving their screens with taps, typed text and
 * web view navigation. The login tests start a game server and log in first, then read
 * GG.instance.asked, which records each call the view makes to GG, in order; Dispose stops that
 * server after each test. The pay tests boot the game, point every mapped host at the GGBilling
 * fake, and check the requests it records as field dictionaries, including each request's
 * hash_value against Md5. Static GGPay events are subscribed inside try blocks and unsubscribed in
 * finally, so no handler outlives its test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using DraviDex;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class GGTests : IDisposable
{
	const string Gateway = "https://auth.portal.example/Authenticate_V3/";
	GameServer m_server;

	public void Dispose()
	{
		// Only the login tests start a server, so the pay tests leave m_server null.
		if (m_server != null) m_server.Stop();
	}

	// Over the city, as after the game's own login.
	ViewController OpenLogin()
	{
		m_server = TestGame.StartServer();
		TestGame.Login(m_server);
		ViewController view = GGScreens.Login();
		GG.instance.Open();
		// The frames let GG's Open, the first call the tests expect in asked, run before any tap.
		EngineHost.Frames(30);
		return view;
	}

	static GGBilling OpenPay()
	{
		TestGame.Boot();
		string target = GGScreens.StartBilling(0);
		// Every host in the settings' host_map is sent to the fake's target, so the popup's
		// balance, plan and payment requests all reach GGBilling.
		foreach (var host in GlobalManager.instance.settings.GetSubJsonTree("host_map")) EngineHost.MapHost(host.Key, target);
		GGScreens.Pay().Open(1);
		EngineHost.Frames(30);
		return GGScreens.billing;
	}

	static void Tap(string path)
	{
		// The path is the assertion's failure message, and the 15 frames let the tap's response
		// show.
		Assert.True(GGScreens.Tap(GameObject.Find(path)), path);
		EngineHost.Frames(15);
	}

	static void TapItem(string amount)
	{
		// Picks the first item whose amount matches; First throws if the plan has none.
		Assert.True(GGScreens.Tap(Object.FindObjectsOfType<GGPayItem>().First(i => i.amount == amount).gameObject));
		EngineHost.Frames(15);
	}

	static string Shown(string path)
	{
		return GameObject.Find(path).GetComponent<TextMesh>().text;
	}

	[Fact]
	public void LoginViewButtonsReachGGWithTheTypedNameAndPassword()
	{
		OpenLogin();
		Tap("landscape/row1/edit_name");
		GGScreens.Type("alice smith");
		Tap("landscape/row1/edit_pwd");
		GGScreens.Type("secret");
		Assert.Equal("alice smith", Shown("landscape/row1/edit_name"));
		// The password shows as one asterisk per typed character.
		Assert.Equal("******", Shown("landscape/row1/edit_pwd"));
		foreach (string button in new[] { "landscape/row1/sign_in", "landscape/row1/sign_in", "slider/create_gg_passport", "slider/forgot_id", "guest/next_step", "slider/exit" }) Tap(button);
		Assert.Equal("alice smith", Shown("landscape/row1/edit_name"));
		// sign_in was tapped twice, so GG is asked twice; the space in the typed name reaches GG
		// as '+', and Exit comes last.
		Assert.Equal(new[] { "Open", "AuthenSSO alice+smith secret", "AuthenSSO alice+smith secret", "Register", "ForgotPwd", "CompleteGuestLogin", "Exit" }, GG.instance.asked);
		// After Exit the view no longer takes taps.
		Assert.False(GGScreens.Tap(GameObject.Find("slider/create_gg_passport")));
	}

	[Fact]
	public void WebSignInHandsTheFinishCodeToGG()
	{
		OpenLogin();
		Tap("landscape/row2/sign_in_with_facebook");
		UniWebView web = Object.FindObjectOfType<UniWebView>();
		Assert.True(web.shown);
		Assert.Equal(Gateway + "FacebookGateWay.aspx?app_id=1001", web.url);
		Assert.True(GG.instance.isLoading);

		// The finish page's percent-encoded code and FBATcode reach GG decoded, and the trailing
		// fragment is dropped.
		web.Navigate(Gateway + "TheEnd.aspx?code=a%2Bb&FBATcode=tok%3D1#_=_");
		EngineHost.Frames(2);
		Assert.Equal(new[] { "Open", "LoginFacebook", "HandleCodeAndFBAT a+b tok=1" }, GG.instance.asked);
		Assert.False(GG.instance.isLoading);
		// Unity's == null is true for a destroyed object, so this checks that the web view was
		// destroyed.
		Assert.True(web == null);
		Assert.Null(GameObject.Find("webview(Clone)"));
	}

	[Fact]
	public void AccessDeniedGoesBackTellsThePlayerAndLaterLoadsStillShow()
	{
		OpenLogin();
		Tap("landscape/row2/sign_in_with_facebook");
		UniWebView web = Object.FindObjectOfType<UniWebView>();
		web.Navigate("http://facebook.example/dialog/oauth");
		EngineHost.Frames(2);
		web.Navigate(Gateway + "FacebookGateWay.aspx?error=access_denied");
		EngineHost.Frames(2);
		// An access_denied answer sends the web view back to the gateway start page and shows a
		// popup, with loading turned off.
		Assert.Equal(Gateway + "FacebookGateWay.aspx?app_id=1001", web.history.Last());
		Assert.Equal("Popup Please allow permission to continue.", GG.instance.asked.Last());
		Assert.Equal("Please allow permission to continue.", GG.instance.pop.message);
		Assert.False(GG.instance.isLoading);

		web.PressClose();
		Assert.False(web.shown);
		Tap("landscape/row2/sign_in_with_facebook");
		// Closing only hides the web view; the next sign-in shows it again.
		Assert.True(web.shown);
	}

	[Fact]
	public void BackButtonClosesTheKeyboardThenTheView()
	{
		ViewController view = OpenLogin();
		Tap("landscape/row1/edit_name");
		Assert.True(TouchScreenKeyboard.visible);
		GGScreens.Back();
		// The first back press closes only the keyboard: typing finds none open, and GG is not
		// asked anything.
		Assert.StartsWith("no keyboard is open", GameHost.Run("gg type x"));
		Assert.Equal(new[] { "Open" }, GG.instance.asked);
		GGScreens.Back();
		Assert.Equal(new[] { "Open", "Exit" }, GG.instance.asked);
		// The second press exits and leaves back_button_action empty.
		Assert.Equal("", view.back_button_action);
	}

	[Fact]
	public void PayPopupShowsBalanceAndPlanAndAnUnpaidDeductionFails()
	{
		OpenPay();
		// The fake starts with a zero balance.
		Assert.Equal("0", Shown("bar/coin"));
		Assert.Equal("player", Shown("bar/id"));
		GGPayItem[] items = Object.FindObjectsOfType<GGPayItem>();
		Assert.Equal(new[] { "100:GGCOIN:1000:Gold", "500:GGCOIN:5500:Gold" }, items.Select(i => i.amount_t.text + ":" + i.currency_t.text + ":" + i.game_money_amount_t.text + ":" + i.game_currency_t.text));

		List<string> failed = new List<string>();
		GGPay.deductCoinFail onFail = msg => failed.Add(msg);
		GGPay.didDeductCoinFail += onFail;
		try
		{
			TapItem("100");
			Tap("popup_buttons/yes");
			// With nothing paid the deduction fails, and the popup shows the reason together with
			// its ok button.
			Assert.Equal(new[] { "Not enough GG coin." }, failed);
			Assert.Equal("Not enough GG coin.", Shown("popup_text"));
			Assert.True(GameObject.Find("GGPay/ok").activeSelf);
			// PopupWithText replaces the popup's text.
			GGPay.instance.PopupWithText("Top up your GG coins.");
			Assert.Equal("Top up your GG coins.", Shown("popup_text"));
		}
		finally
		{
			GGPay.didDeductCoinFail -= onFail;
		}
	}

	[Fact]
	public void AnItemIsBoughtOnlyOnceThePlayerConfirms()
	{
		GGBilling billing = OpenPay();
		TapItem("500");
		// Line breaks in the confirm text are removed before comparing.
		Assert.Equal("Are you sure to purchase 500  Coin?", Shown("popup_text").Replace("\n", ""));
		Tap("popup_buttons/no");
		// Saying no sends no deduction request and leaves the popup out of loading.
		Assert.DoesNotContain(billing.requests, r => r["page"] == "deductcoinapi.ashx");
		Assert.False(GGPay.instance.is_loading);

		TapItem("500");
		Tap("popup_buttons/yes");
		Assert.Equal("500", billing.requests.Single(r => r["page"] == "deductcoinapi.ashx")["charge_amount"]);
	}

	[Fact]
	public void PaidDeductionReachesTheListenersAndEveryRequestIsSigned()
	{
		GGBilling billing = OpenPay();
		// The fake now holds 600 coins, so buying the 500 item leaves the balance of 100 seen in
		// the listener's values and in the bar.
		billing.AnswerPaid(600);
		List<string> paid = new List<string>();
		GGPay.deductCoinSuccess onPaid = (id, reference, charged, balance, money, currency, other, time, hash, result, remark) => paid.Add(string.Join("|", id, charged, balance, money, currency, result, remark));
		GGPay.didDeductCoinSuccess += onPaid;
		try
		{
			TapItem("500");
			Tap("popup_buttons/yes");
		}
		finally
		{
			GGPay.didDeductCoinSuccess -= onPaid;
		}
		Assert.Equal(new[] { "C1|500|100|5500|Gold|true|Coin deducted." }, paid);
		Assert.Equal("100", Shown("bar/coin"));

		// For each page, the fields its hash covers, in order; getip.php carries no hash.
		Dictionary<string, string[]> signed = new Dictionary<string, string[]>
		{
			{ "getcoinbalanceapi", new[] { "token", "app_id" } },
			{ "getpriceplan.ashx", new[] { "app_id", "payment_code", "unixtimestamp" } },
			{ "deductcoinapi.ashx", new[] { "token", "app_id", "reference_id", "charge_amount", "game_money_amount", "game_currency", "other", "unixtimestamp", "ipaddress" } },
			{ "getdeductresultapi.ashx", new[] { "app_id", "transaction_id", "unixtimestamp" } },
		};
		// Every page the popup called must be a signed page or getip.php, and each of them must be
		// called.
		Assert.Equal(signed.Keys.Concat(new[] { "getip.php" }).OrderBy(k => k), billing.requests.Select(r => r["page"]).Distinct().OrderBy(k => k));
		foreach (Dictionary<string, string> r in billing.requests.Where(r => r["page"] != "getip.php"))
		{
			Assert.Equal(Md5(signed[r["page"]], r), r["hash_value"]);
		}
		Dictionary<string, string> deduct = billing.requests.Single(r => r["page"] == "deductcoinapi.ashx");
		Assert.Equal("127.0.0.1", deduct["ipaddress"]);
		// The deduct request fills ipaddress with the value the test expects and carries GGPay's
		// other value.
		Assert.Equal(GGPay.instance.other, deduct["other"]);
	}

	[Fact]
	public void MorePageOpensTheDlpPageAndItsResultFailsUntilPaid()
	{
		GGBilling billing = OpenPay();
		List<string> heard = new List<string>();
		GGPay.dlpFail onFail = msg => heard.Add("fail " + msg);
		GGPay.dlpSuccess onPaid = (id, reference, code, price, currency, coins, money, moneyCurrency, other, time, hash, result, remark) => heard.Add(string.Join("|", id, code, price, currency, coins, other, result));
		GGPay.didDlpFail += onFail;
		GGPay.didDlpSuccess += onPaid;
		try
		{
			Tap("buttons/more");
			UniWebView web = Object.FindObjectOfType<UniWebView>();
			Assert.True(web.shown);
			Dictionary<string, string> request = billing.requests.Single(r => r["page"] == "requestdlptransactionid.ashx");
			// The dlp transaction request is signed over its five fields.
			Assert.Equal(Md5(new[] { "app_id", "reference_id", "other", "unixtimestamp", "ipaddress" }, request), request["hash_value"]);
			Assert.StartsWith("http://203.0.113.10/platform/requestdlp.php?app_id=1001&transaction_id=D1&", web.url);

			Tap("more_page/result");
			Tap("ok");
			billing.AnswerPaid(500);
			// The first result check fails with Payment not completed, and ok closes that popup;
			// once the fake is paid, the second check succeeds with transaction D1.
			Tap("more_page/result");
		}
		finally
		{
			GGPay.didDlpFail -= onFail;
			GGPay.didDlpSuccess -= onPaid;
		}
		Assert.Equal(new[] { "fail Payment not completed.", "D1|DLP|500|GGCOIN|500|" + GGPay.instance.other + "|true" }, heard);
		Dictionary<string, string> result = billing.requests.Last();
		// The last request is the result query, signed over app_id, transaction_id and
		// unixtimestamp.
		Assert.Equal(Md5(new[] { "app_id", "transaction_id", "unixtimestamp" }, result), result["hash_value"]);
	}

	static string Md5(string[] fields, Dictionary<string, string> request)
	{
		// Joins the named fields' values with '|', using an empty value for a missing field, adds
		// a fixed trailing string, and returns the lowercase hex MD5 of its UTF-8 bytes, the form
		// each hash_value must match.
		string text = string.Join("|", fields.Select(f => request.GetValueOrDefault(f, ""))) + "|gg-secret";
		return Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(text)));
	}
}
