/*
 * Drives the recharge shop and the pay order flow against a local GameServer: billing calls
 * recorded by PlatformBilling, orders kept in PlayerPrefs under the 1001_order_ keys, verification
 * and result polling on the /pay/ paths, and the props credited afterwards. Login seeds the
 * player, installs the Paid reply for order polling and, when paid is set, makes the server answer
 * verification as paid; freshPrefs false keeps stored orders across a login, as Restart needs.
 * Dispose resets the static billing answer so it does not reach the next test.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

/// <summary>
/// The recharge shop and the payment orders, with the server stand-in on a loopback port.
/// </summary>
public class PayTests : IDisposable
{
	/// <summary>
	/// Reply to order polling: 60 reward diamonds, diamond and recharge_diamond raised to 360 (300
	/// + 60) and one recorded purchase of r1.
	/// </summary>
	const string Paid = "{\"res\":{\"rewards\":[{\"diamond\":60}]},\"props\":{\"diamond\":360,\"recharge_diamond\":360,\"pay\":{\"history\":{\"r1\":{\"times\":1}}}}}";

	GameServer m_server;

	public void Dispose()
	{
		PlatformBilling.AnswerPaid(0);
		if (m_server != null) m_server.Stop();
	}

	void Login(string player = null, bool paid = false, bool freshPrefs = true)
	{
		if (m_server != null) m_server.Stop();
		m_server = TestGame.StartServer(d =>
		{
			// Each top-level key of player replaces the same key of the seeded player; DeepClone
			// is needed because a JsonNode that already has a parent cannot be added to another.
			foreach (KeyValuePair<string, JsonNode> kv in JsonNode.Parse(player ?? "{}").AsObject()) d["player"][kv.Key] = kv.Value.DeepClone();
			d["replies"]["/pay/queryOrderResult"] = JsonNode.Parse(Paid);
		});
		// Without this the server's verification answer is not success, which
		// AVerificationOtherThanSuccessFailsTheOrder depends on.
		if (paid) m_server.AnswerPaid();
		TestGame.Login(m_server, freshPrefs);
	}

	static GameObject Find(string path)
	{
		return GameHost.FindUIObject("RechargeShopUI/" + path);
	}

	static string Text(string path)
	{
		return Find(path).GetComponent<UILabel>().text;
	}

	static string Offer(int i, string path)
	{
		return Text("inventory/" + i + "/" + path);
	}

	static void OpenShop()
	{
		UIRechargeShop.Show();
		EngineHost.Frame();
	}

	/// <summary>
	/// The first stored order of player 1001, or empty when none is stored.
	/// </summary>
	static string StoredOrder
	{
		get { return PlayerPrefs.GetString("1001_order_0", ""); }
	}

	[Fact]
	public void TheShopShowsTheVipProgressTheOffersAndThePrivileges()
	{
		// A recharge_diamond of 300 is VIP 1 with VIP 2 at 500, so progress reads 300/500 and the
		// slider 0.6; 12 month card days left mark that offer bought.
		Login("{\"recharge_diamond\":300,\"gift_plan\":{\"month_card\":{\"days\":12}}}");
		OpenShop();
		Assert.Equal("1", Text("cur_vip"));
		Assert.Equal("2", Text("next_vip"));
		Assert.Equal("300/500", Text("vip_progress"));
		Assert.Equal(0.6f, Find("vip_progress").GetComponent<UISlider>().value, 3);
		Assert.False(Find("package_ui").activeSelf);

		Assert.Equal(4, Find("inventory").GetComponent<XList>().count);
		Assert.Equal("diamond_0", Find("inventory/0/item_icon").GetComponent<UISprite>().spriteName);
		Assert.Equal(" X 30", Offer(0, "title_switch/money_count/value"));
		Assert.Equal("$ 0.49", Offer(0, "recharge_value/value"));
		Assert.Equal("A little top-up", Offer(0, "extra_area/gift_money_area/gift_desc"));
		Assert.Equal("$ 0.99", Offer(1, "recharge_value/value"));
		Assert.Equal("60 bonus diamonds on the first purchase", Offer(1, "extra_area/gift_money_area/gift_desc"));
		Assert.Equal("Best value", Offer(1, "extra_info/label"));
		Assert.Equal("Monthly card", Offer(2, "title_switch/name/label"));
		Assert.Equal("100 diamonds every day for 30 days", Offer(2, "extra_area/gift_plan_desc/label"));
		Assert.Equal("$2.99/month", Offer(2, "recharge_value/value"));
		Assert.True(Find("inventory/2/bought").activeSelf);
		Assert.False(Find("inventory/2").GetComponent<UIButton>().isEnabled);
		Assert.Equal("can't click RechargeShopUI/inventory/2", GameHost.Run("click RechargeShopUI/inventory/2"));
		Assert.Equal("$ 4.99", Offer(3, "recharge_value/value"));

		// vip_rights toggles between the offers and the privileges, swapping its own label;
		// next_vip_btn steps the shown level up.
		GameHost.Run("click RechargeShopUI/vip_rights");
		Assert.True(Find("vip_rule_area").activeSelf);
		Assert.False(Find("inventory_area").activeSelf);
		Assert.Equal("Recharge", Text("vip_rights"));
		Assert.Equal("VIP 1 privileges", Text("cur_vip_title"));
		Assert.Equal("Recharge 100 diamonds in total to reach this level.", Text("need_diamond_prompt"));
		GameHost.Run("click RechargeShopUI/next_vip_btn");
		Assert.Equal("VIP 2 privileges", Text("cur_vip_title"));
		GameHost.Run("click RechargeShopUI/vip_rights");
		Assert.True(Find("inventory_area").activeSelf);
		Assert.Equal("VIP privileges", Text("vip_rights"));
	}

	[Fact]
	public void AnUnpaidPurchaseEndsAsFailedAndCreditsNothing()
	{
		Login();
		OpenShop();
		GameHost.Run("click RechargeShopUI/inventory/1");
		// Billing calls read "Purchase <sku> <order id>", the order id starting with u1001_.
		string purchase = PlatformBilling.calls[PlatformBilling.calls.Count - 1];
		Assert.StartsWith("Purchase r1 u1001_", purchase);
		// Without a paid answer the purchase comes back cancelled: the order is removed, nothing
		// goes to /pay/, diamonds stay at 300 and no order stays stored.
		EngineHost.Frames(100);
		Assert.Contains("purchase over purchase_cancelled", TestGame.log);
		Assert.Contains("remove order " + purchase.Substring("Purchase r1 ".Length), TestGame.log);
		Assert.DoesNotContain(m_server.log, l => l.StartsWith("/pay/"));
		Assert.Equal(300, GlobalManager.main_actor.GetPropController().GetInt("diamond"));
		Assert.Equal(0, PlayerPrefs.GetInt("1001_order_count"));

		// With no pay adapter a tap only shows the closed tip; finally puts an adapter back so
		// later tests find one.
		UserPlatformMgr.instance.currentPayAdapter = null;
		try
		{
			int calls = PlatformBilling.calls.Count;
			GameHost.Run("click RechargeShopUI/inventory/1");
			Assert.Equal("Recharge is not open yet.", TestGame.Text("MessageTipUI/text"));
			Assert.Equal(calls, PlatformBilling.calls.Count);
		}
		finally
		{
			UserPlatformMgr.instance.currentPayAdapter = new PlatformPayAdapter();
		}
	}

	[Fact, InvariantCulture]
	public void APaidOrderIsVerifiedPolledAndCredited()
	{
		Login("{\"recharge_diamond\":300}", true);
		OpenShop();
		List<string> paid = new List<string>();
		GlobalManager.instance.eventService.SetEventListener("pay_server_ok", this, e => paid.Add(e.ps.GetString("c_order_id")));
		TalkingDataGA.calls.Clear();
		PlatformBilling.AnswerPaid(1);
		GameHost.Run("click RechargeShopUI/inventory/1");
		string order = PlatformBilling.calls[PlatformBilling.calls.Count - 1].Substring("Purchase r1 ".Length);
		// Three frames in, the order is already stored, before verification has answered.
		EngineHost.Frames(3);
		Assert.Contains(order, StoredOrder);
		EngineHost.Frames(100);

		// One verify call, then polling answered by the Paid reply, credits up to 360 diamonds;
		// the analytics request carries r1's 0.99 USD and 60 diamonds.
		Assert.Equal(new List<string> { order }, paid);
		Assert.Single(m_server.log, l => l.StartsWith("/pay/verify "));
		Assert.Contains("/pay/queryOrderResult {}", m_server.log);
		Assert.Contains(TalkingDataGA.calls, c => c.StartsWith("OnChargeRequest " + order + " r1 0.99") && c.EndsWith(" USD 60 "));
		Assert.Contains("OnChargeSuccess " + order, TalkingDataGA.calls);
		Assert.Contains("remove order " + order, TestGame.log);
		Assert.Equal(360, GlobalManager.main_actor.GetPropController().GetInt("diamond"));
		Assert.Equal("360/500", Text("vip_progress"));
		// With r1 now in the pay history, its first-purchase bonus text is gone.
		Assert.Equal("", Offer(1, "extra_area/gift_money_area/gift_desc"));
		Assert.Equal(0, PlayerPrefs.GetInt("1001_order_count"));
	}

	[Fact]
	public void AVerificationOtherThanSuccessFailsTheOrder()
	{
		// Login without paid, so verification is not success: the order is never polled and
		// nothing is credited.
		Login();
		OpenShop();
		PlatformBilling.AnswerPaid(1);
		GameHost.Run("click RechargeShopUI/inventory/1");
		EngineHost.Frames(100);
		Assert.Equal(GameServer.Unpaid, TestGame.Text("MessageBoxUI/text"));
		Assert.DoesNotContain("/pay/queryOrderResult {}", m_server.log);
		Assert.Equal(300, GlobalManager.main_actor.GetPropController().GetInt("diamond"));
	}

	[Fact]
	public void APendingOrderSurvivesARestartUntilItsDaysRunOut()
	{
		Login(null, true);
		OpenShop();
		PlatformBilling.AnswerPaid(1);
		GameHost.Run("click RechargeShopUI/inventory/1");
		EngineHost.Frames(3);
		JsonTree pending = JsonTree.Parse(StoredOrder);
		// Days since DateTime's year 1 in local time; as a plain count, today - 1 stays valid
		// across month and year ends.
		int today = (int)(DateTime.Now.Ticks / TimeSpan.TicksPerDay);
		Assert.Equal(today, pending.GetInt("order_day"));

		// From yesterday (31 December when today is 1 January): still verified and credited.
		pending.SetInt("order_day", today - 1);
		Restart(pending);
		Assert.Contains("/pay/queryOrderResult {}", m_server.log);
		Assert.Equal(360, GlobalManager.main_actor.GetPropController().GetInt("diamond"));
		Assert.Equal(0, PlayerPrefs.GetInt("1001_order_count"));

		// Past order_expire_days (3): dropped unverified.
		pending.SetInt("order_day", today - 4);
		// Four days old exceeds the 3 allowed, so the order is removed without any /pay/ request.
		Restart(pending);
		Assert.DoesNotContain(m_server.log, l => l.StartsWith("/pay/"));
		Assert.Contains("remove order " + pending.GetString("c_order_id"), TestGame.log);
	}

	/// <summary>
	/// Writes pending as the only stored order, saves, logs in again without clearing PlayerPrefs
	/// and runs 100 frames so the restored order is handled.
	/// </summary>
	void Restart(JsonTree pending)
	{
		PlayerPrefs.SetString("1001_order_0", pending.ToString());
		PlayerPrefs.SetInt("1001_order_count", 1);
		PlayerPrefs.Save();
		Login(null, true, false);
		EngineHost.Frames(100);
	}

	[Fact]
	public void PurchaseLimitsFollowBuyTimesAgainstThePayHistory()
	{
		// r1 bought 5 times stays listed, r3 bought once at history version 2 is left out, and
		// changing that entry's version to 1 lists r3 again.
		Login("{\"pay\":{\"history\":{\"r1\":{\"times\":5},\"r3\":{\"times\":1,\"version\":2}}}}");
		Assert.Equal("r2 r1 card", Ids());
		GlobalManager.main_actor.GetPropController().UpdatePropertySet(JsonTree.Parse("{\"pay\":{\"history\":{\"r3\":{\"version\":1}}}}"));
		Assert.Equal("r2 r1 card r3", Ids());

		OpenShop();
		// Buying r3 disables its offer at once while r1 stays enabled.
		GameHost.Run("click RechargeShopUI/inventory/3");
		Assert.StartsWith("Purchase r3 ", PlatformBilling.calls[PlatformBilling.calls.Count - 1]);
		Assert.False(Find("inventory/3").GetComponent<UIButton>().isEnabled);
		Assert.True(Find("inventory/1").GetComponent<UIButton>().isEnabled);
	}

	static string Ids()
	{
		return string.Join(" ", PayController.GetActiveSkuList().ConvertAll(s => s.GetString("id")));
	}
}
