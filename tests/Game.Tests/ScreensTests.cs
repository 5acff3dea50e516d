/*
 * Opens game screens the way the player does, through GameHost commands and clicks against a local
 * GameServer seeded per test, and checks labels, sprites, list counts and the requests recorded in
 * m_server.log. Login restarts the server with an edit callback that seeds player props through
 * Set and canned replies for request paths through Reply; both take JSON written with single
 * quotes, swapped for double quotes before parsing, so the literals need no escaping. Click
 * asserts the tap was taken and runs two frames so the screen can react; Text comes from the
 * static import of TestGame.
 */
using System;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;
using static TestGame;

/// <summary>
/// The mail, lottery, handbook, item sale, redeem and get-hero screens, opened and tapped as the
/// player does, with the server stand-in on a loopback port.
/// </summary>
public class ScreensTests : IDisposable
{
	/// <summary>
	/// Server of the latest Login; a test may log in twice, and each Login stops the previous
	/// server.
	/// </summary>
	GameServer m_server;

	public void Dispose()
	{
		if (m_server != null) m_server.Stop();
	}

	void Login(Action<JsonObject> edit)
	{
		if (m_server != null) m_server.Stop();
		m_server = TestGame.StartServer(edit);
		TestGame.Login(m_server);
	}

	static void Reply(JsonObject data, string path, string reply)
	{
		// The swap turns every single quote into a double quote, so reply text cannot hold an
		// apostrophe.
		data["replies"][path] = JsonNode.Parse(reply.Replace('\'', '"'));
	}

	static void Set(JsonObject data, string prop, string json)
	{
		data["player"][prop] = JsonNode.Parse(json.Replace('\'', '"'));
	}

	static GameObject Find(string path)
	{
		return GameHost.FindUIObject(path);
	}

	static string Sprite(string path)
	{
		return Find(path).GetComponent<UISprite>().spriteName;
	}

	static bool Shown(string ui)
	{
		return UIMgr.instance.IsUIActive(ui);
	}

	static void Click(string path)
	{
		// A refused tap fails the test here, so taps expected to be refused go through
		// GameHost.Run directly.
		Assert.StartsWith("clicked", GameHost.Run("click " + path));
		EngineHost.Frames(2);
	}

	[Fact]
	public void MailBoxListsTheMailsAndTakingOneShowsTheRestOrClosesTheBox()
	{
		Login(d =>
		{
			// Mail m1 is untaken, with diamonds, money, an item, two text parameters and
			// max_skill_points; m2 is already taken and holds only an item.
			Reply(d, "/mail/list", "{'res':{'mails':[{'uid':'m1','title':'s_mail_title_compensation','sender_name':'s_mail_sender_system','text':'s_mail_text_compensation','ps_count':2,'ps_0':'3','ps_1':'Aria','max_skill_points':'5','time':'2024-03-01T10:00:00Z','diamond':50,'money':1000,'item_list':['4001:2']},"
				+ "{'uid':'m2','title':'s_mail_title_welcome','sender_name':'s_mail_sender_system','time':'2024-02-01T10:00:00Z','status':'taken','item_list':['4002:3']}]}}");
			Reply(d, "/mail/take", "{'props':{'mail_count':1,'diamond':350}}");
		});
		Click("MainUI/mail_box");
		Assert.Contains("/mail/list {}", m_server.log);
		Assert.Equal("Mails: 2", Text("MailBoxUI/mail_desc"));
		Assert.Equal(2, Find("MailBoxUI/mail_list").GetComponent<XList>().count);
		Assert.Equal("Server maintenance", Text("MailBoxUI/mail_list/0/title"));
		// m1's icon is the diamond, while m2, holding only an item, shows that item.
		Assert.Equal("diamond", Sprite("MailBoxUI/mail_list/0/vb/icon"));
		Assert.Equal("item_4002", Sprite("MailBoxUI/mail_list/1/vb/icon"));
		Assert.Equal("The Council", Text("MailBoxUI/mail_list/0/sender_name"));
		// The expected date is formatted with the same current-culture short date pattern, so the
		// check does not depend on the culture.
		Assert.Equal(new DateTime(2024, 3, 1).ToString("d"), Text("MailBoxUI/mail_list/0/send_time"));
		Assert.Equal("", Text("MailBoxUI/mail_list/0/status"));
		Assert.Equal("Taken", Text("MailBoxUI/mail_list/1/status"));

		Click("MailBoxUI/mail_list/0");
		Assert.Equal("Server maintenance", Text("MailUI/title_text"));
		Assert.Equal("The Council", Text("MailUI/sender_name"));
		// The two text parameters are filled into the mail text in order.
		Assert.Equal("Sorry for the 3 hours of maintenance, Aria!", Text("MailUI/text_text"));
		Transform rows = Find("MailUI/reward_layout").transform;
		// Four reward rows from top down: max skill points, diamonds, money, and the item with its
		// count.
		Assert.Equal(4, rows.childCount);
		Assert.Equal("Max skill points", rows.GetChild(0).GetChild(0).GetComponentInChildren<UILabel>().text);
		Assert.Equal("5", rows.GetChild(0).GetChild(1).GetComponentInChildren<UILabel>().text);
		Assert.Equal("diamond", rows.GetChild(1).GetChild(0).GetComponent<UISprite>().spriteName);
		Assert.Equal("50", rows.GetChild(1).GetChild(1).GetComponent<UILabel>().text);
		Assert.Equal("1000", rows.GetChild(2).GetChild(1).GetComponent<UILabel>().text);
		XViewBox item = rows.GetChild(3).GetComponentInChildren<XViewBox>();
		Assert.Equal("item_4001", item.gameObject.GetWidget<UISprite>("icon").spriteName);
		Assert.Equal("2", item.gameObject.GetWidget<UILabel>("count").text);
		Assert.True(rows.GetChild(1).localPosition.y < rows.GetChild(0).localPosition.y);

		// Taking sends the uid, closes the mail and leaves the box listing the one mail left.
		Click("MailUI/take");
		Assert.Contains("/mail/take {\"uid\":\"m1\"}", m_server.log);
		Assert.False(Shown("MailUI"));
		Assert.True(Shown("MailBoxUI"));
		Assert.Equal("Mails: 1", Text("MailBoxUI/mail_desc"));
		Assert.Equal("Welcome", Text("MailBoxUI/mail_list/0/title"));
		Click("MailBoxUI/mail_list/0");
		// A taken mail's take button is disabled and it shows just its item row.
		Assert.False(Find("MailUI/take").GetComponent<UIButton>().isEnabled);
		Assert.Equal(1, Find("MailUI/reward_layout").transform.childCount);

		// With a single mail, taking it closes the mail box as well.
		Login(d => Reply(d, "/mail/list", "{'res':{'mails':[{'uid':'m3','title':'s_mail_title_welcome','text':'s_mail_title_welcome'}]}}"));
		Click("MainUI/mail_box");
		Click("MailBoxUI/mail_list/0");
		Click("MailUI/take");
		Assert.False(Shown("MailUI"));
		Assert.False(Shown("MailBoxUI"));
	}

	[Fact]
	public void LotteryShowsPricesFreeDrawsAndTheSpecialDrawFromItsVipLevel()
	{
		string now = DateTime.UtcNow.ToString("o");
		Login(d =>
		{
			// Gold has 3 free draws left; the diamond free draw was last used 2880 minutes (48
			// hours) ago less 5 seconds, so its countdown reads 00:00:0 and a digit.
			Set(d, "lottery", "{'money':{'free_times':3,'free_lottery_time':'2020-01-01T00:00:00Z'},'diamond':{'times':0,'free_lottery_time':'" + DateTime.UtcNow.AddMinutes(-2880).AddSeconds(5).ToString("o") + "'}}");
			Reply(d, "/lottery/draw", "{'res':{'rewards':{'money':500,'hero':{'id':'hero_10','instant':true}}}}");
		});
		Click("MainUI/Lottery");
		Assert.True(Shown("LotteryUI") && Shown("SystemBar"));
		Assert.Equal("Gold draw", Text("LotteryUI/lottery_money/lottery_name"));
		// A free gold draw left makes the single price 0; 2520 for ten diamond draws is nine times
		// the single 280.
		Assert.Equal("0", Text("LotteryUI/lottery_money/lbl_money_count_once"));
		Assert.Equal("90000", Text("LotteryUI/lottery_money/lbl_money_count_ten"));
		Assert.Equal("3/5", Text("LotteryUI/lottery_money/free_area/cd_area/no_cd/free_times"));
		Assert.Equal("280", Text("LotteryUI/lottery_diamond/lbl_money_count_once"));
		Assert.Equal("2520", Text("LotteryUI/lottery_diamond/lbl_money_count_ten"));
		Assert.Equal("Your first draw gives a hero!", Text("LotteryUI/lottery_diamond/lottery_tip"));
		Assert.StartsWith("00:00:0", Text("LotteryUI/lottery_diamond/free_area/in_cd/times_cd"));
		Assert.False(Find("LotteryUI/lottery_diamond/free_area/no_cd").activeSelf);

		Assert.Equal("3298", Text("LotteryUI/lottery_shenshi/lbl_money_count_ten"));
		Assert.Equal("Dragon King", Text("LotteryUI/lottery_shenshi/lottery_hero_desc"));
		// The special draw opens at VIP 3, so its buy tap is refused at this player's level.
		Assert.Equal("Opens at VIP 3.", Text("LotteryUI/lottery_shenshi/open_tip/text"));
		Assert.Equal("stone_10", Find("LotteryUI/item_list/0/icon").GetComponent<UISprite>().spriteName);
		Assert.StartsWith("can't click", GameHost.Run("click LotteryUI/lottery_shenshi/buy"));
		Assert.Equal(Find("LotteryUI/anchor_3").transform.position, Find("LotteryUI/UI").transform.position);

		// After 200 frames the diamond countdown has run out: the free draw shows and the single
		// price drops to 0.
		EngineHost.Frames(200);
		Assert.True(Find("LotteryUI/lottery_diamond/free_area/no_cd").activeSelf);
		Assert.Equal("0", Text("LotteryUI/lottery_diamond/lbl_money_count_once"));

		Click("LotteryUI/lottery_money/buy_ten");
		// Ten gold draws send lottery_id 1 with ten true, log an analytics event, float the gold
		// reward and, the hero being instant, open GetHeroUI.
		Assert.Contains("/lottery/draw {\"lottery_id\":\"1\",\"ten\":true}", m_server.log);
		Assert.Contains("OnEvent do_lottery id=1,type=ten", TalkingDataGA.calls);
		Assert.Equal("Gold +500", Text("FlowTipUI/lines/0"));
		Assert.True(Shown("GetHeroUI"));
	}

	[Fact]
	public void HandbookPagesTheFindingsAndExchangesAReachedReward()
	{
		// Items 3001 to 3005 are owned, 3001 twice, so 5 of the 10 findings are found.
		Login(d => Set(d, "items", "{'3001':2,'3002':1,'3003':1,'3004':1,'3005':1}"));
		Click("MainUI/hand_book");
		Assert.Equal("Relics", Text("HandbookUI/sub_type_category/101/label"));
		Assert.False(Find("HandbookUI/sub_type_category/b").activeSelf);
		// Page 1 holds nine findings and page 2 the tenth; unfound ones show their unlock level
		// and a lock.
		Assert.Equal("(1/2)", Text("HandbookUI/pages"));
		Assert.Equal(9, Find("HandbookUI/finding_list").GetComponent<XList>().count);
		Assert.Equal("Old Coin", Text("HandbookUI/finding_list/0/name"));
		Assert.False(Find("HandbookUI/finding_list/0/vb/lock").activeSelf);
		Assert.Equal("From level 10", Text("HandbookUI/finding_list/8/name"));
		Assert.True(Find("HandbookUI/finding_list/8/vb/lock").activeSelf);
		Assert.Equal("5/10", Text("HandbookUI/finding_progress/label"));
		Assert.Equal(0.5f, Find("HandbookUI/finding_progress").GetComponent<UISlider>().value);
		// Reward 1 needs 2 findings and reward 3 needs 10; with 5 found, reward 2 is highlighted
		// as reached and reward 3 is not.
		Assert.Equal("5/2", Text("HandbookUI/reward_1/count"));
		Assert.Equal("5/10", Text("HandbookUI/reward_3/count"));
		Assert.True(Find("HandbookUI/reward_2/box/highlight").activeSelf);
		Assert.False(Find("HandbookUI/reward_3/box/highlight").activeSelf);

		Click("HandbookUI/next_page");
		// A second next on the last page stays there, and the same holds for prev on page 1.
		Click("HandbookUI/next_page");
		Assert.Equal("(2/2)", Text("HandbookUI/pages"));
		Assert.Equal(1, Find("HandbookUI/finding_list").GetComponent<XList>().count);
		Assert.Equal("From level 10", Text("HandbookUI/finding_list/0/name"));
		Click("HandbookUI/prev_page");
		Click("HandbookUI/prev_page");
		Assert.Equal("(1/2)", Text("HandbookUI/pages"));

		// An unreached reward opens its exchange with the button disabled.
		Click("HandbookUI/reward_3/get");
		Assert.Equal("5/10", Text("HandbookExchangeUI/progress"));
		Assert.False(Find("HandbookExchangeUI/exchange").GetComponent<UIButton>().isEnabled);
		Click("HandbookExchangeUI/Close");
		Click("HandbookUI/reward_2/get");
		// Substring(5) drops the sprite name's item_ prefix, leaving reward 2's item 4001.
		Assert.Equal("4001", Find("HandbookExchangeUI/reward_list/0").GetComponent<XViewBox>().gameObject.GetWidget<UISprite>("icon").spriteName.Substring(5));
		Click("HandbookExchangeUI/exchange");
		Assert.Contains("/item/handbookExchange {\"hand_book_id\":\"101\",\"index\":\"2\"}", m_server.log);
		Assert.False(Shown("HandbookExchangeUI"));

		// Another type's page, closed: the handbook opens again on type 1's first sub-type.
		Click("HandbookUI/type_category/2");
		// Type 2's page is empty; reopening shows the nine findings again.
		Assert.Equal(0, Find("HandbookUI/finding_list").GetComponent<XList>().count);
		Click("HandbookUI/Close");
		Click("MainUI/hand_book");
		Assert.Equal(9, Find("HandbookUI/finding_list").GetComponent<XList>().count);
	}

	[Fact]
	public void SaleItemPricesTheCountThenOpensTheBoxOrSells()
	{
		Login(d =>
		{
			// Item 4001 opens as a box, 4002 sells and 4003 breaks down, as the button labels
			// below show.
			Set(d, "items", "{'4001':3,'4002':7,'4003':1}");
			Reply(d, "/item/openRandomBox", "{'res':{'rewards':{'diamond':20,'item_list':['4002:1']}}}");
		});
		UISaleItem.ShowSaleItemUI(ConfigManager.GetConfig("item", "4001"));
		EngineHost.Frame();
		Assert.Equal("Treasure Chest", Text("SaleItemUI/EquipName"));
		Assert.Equal("You have 3", Text("SaleItemUI/ItemCount"));
		Assert.Equal("Each opens into", Text("SaleItemUI/SinglePriceTitle"));
		Assert.Equal("Use", Text("SaleItemUI/SaleBtn"));
		Assert.False(Find("SaleItemUI/Price").activeSelf);
		// One plus raises the count from 1 to 2, the amount the openRandomBox request carries.
		Click("SaleItemUI/SelectNum/plus");
		Click("SaleItemUI/SaleBtn");
		Assert.Contains("/item/openRandomBox {\"item_id\":\"4001\",\"count\":2}", m_server.log);
		Assert.False(Shown("SaleItemUI"));
		Assert.Equal("Diamonds +20", Text("FlowTipUI/lines/0"));
		Assert.Equal("Wolf Pelt x1", Text("FlowTipUI/lines/1"));

		UISaleItem.ShowSaleItemUI(ConfigManager.GetConfig("item", "4002"));
		EngineHost.Frame();
		Assert.Equal("Sell", Text("SaleItemUI/SaleBtn"));
		Assert.True(Find("SaleItemUI/Price").activeSelf);
		// Selling is priced at 50 each: minus stops at 1, two plus give 3 and 150, max gives all
		// 7, and a further plus stays at 7, for 350.
		Assert.Equal("50", Text("SaleItemUI/Price/price"));
		Assert.Equal("money", Sprite("SaleItemUI/Price/icon"));
		Assert.Equal("50", Text("SaleItemUI/CurPrice/price"));
		Click("SaleItemUI/SelectNum/minus");
		Assert.Equal("1", Text("SaleItemUI/SelectNum/num"));
		Click("SaleItemUI/SelectNum/plus");
		Click("SaleItemUI/SelectNum/plus");
		Assert.Equal("150", Text("SaleItemUI/CurPrice/price"));
		Click("SaleItemUI/SelectNum/max");
		Click("SaleItemUI/SelectNum/plus");
		Assert.Equal("7", Text("SaleItemUI/SelectNum/num"));
		Assert.Equal("350", Text("SaleItemUI/CurPrice/price"));
		Click("SaleItemUI/SaleBtn");
		Assert.Contains("/item/sale {\"item_id\":\"4002\",\"count\":7}", m_server.log);
		Assert.False(Shown("SaleItemUI"));

		UISaleItem.ShowSaleItemUI(ConfigManager.GetConfig("item", "4003"));
		EngineHost.Frame();
		Assert.Equal("Break down", Text("SaleItemUI/SaleBtn"));
		Assert.Equal("Each breaks into", Text("SaleItemUI/SinglePriceTitle"));
	}

	[Fact]
	public void RedeemSendsTheCodeThenClosesAndFloatsTheRewards()
	{
		Login(d => Reply(d, "/activity/redeem", "{'res':{'rewards':{'diamond':100}}}"));
		GameHost.Run("open RedeemUI");
		// With no code entered, the tap sends nothing.
		Click("RedeemUI/redeem");
		Assert.DoesNotContain(m_server.log, l => l.StartsWith("/activity/redeem"));
		GameHost.Run("input RedeemUI/code GIFT2024");
		Click("RedeemUI/redeem");
		Assert.Contains("/activity/redeem {\"code\":\"GIFT2024\"}", m_server.log);
		Assert.False(Shown("RedeemUI"));
		Assert.Equal("Diamonds +100", Text("FlowTipUI/lines/0"));
		// The floating tip rises over the next frames and closes within 70.
		float y = Find("FlowTipUI/UI").transform.localPosition.y;
		EngineHost.Frames(10);
		Assert.True(Find("FlowTipUI/UI").transform.localPosition.y > y);
		EngineHost.Frames(60);
		Assert.False(Shown("FlowTipUI"));
	}

	[Fact]
	public void GetHeroShowsTheHeroAfterItsPreviewMovesOrTheStonesAtOnce()
	{
		Login(null);
		// With instant false the preview plays first, and the content and close button stay hidden
		// until it finishes.
		UIGetHero.Show(JsonTree.Create("type", "hero", "id", "hero_10", "instant", false));
		EngineHost.Frame();
		GameObject previewer = Find("GetHeroUI/Previewer");
		// The preview starts at (0, -100) at scale 1.5 and after 120 frames rests at (-200, 0) at
		// scale 1.
		Assert.Equal(new Vector3(0, -100, 0), previewer.transform.localPosition);
		Assert.Equal(Vector3.one * 1.5f, previewer.transform.localScale);
		Assert.False(Find("GetHeroUI/Content").activeSelf);
		Assert.False(Find("GetHeroUI/Close").activeSelf);
		EngineHost.Frames(60);
		Assert.False(Find("GetHeroUI/Content").activeSelf);
		EngineHost.Frames(60);
		Assert.Equal(new Vector3(-200, 0, 0), previewer.transform.localPosition);
		Assert.Equal(Vector3.one, previewer.transform.localScale);
		Assert.True(Find("GetHeroUI/Close").activeSelf);
		Assert.Equal("Bahamut(Dragon King)", Text("GetHeroUI/HeroName"));
		// The name takes the color of quality 4, and the Physical slider fills to 0.9 over 40 more
		// frames.
		Assert.Equal(XColorTable.QualityToColor(4), Find("GetHeroUI/HeroName").GetComponent<UILabel>().color);
		Assert.Equal("Epic", Text("GetHeroUI/HeroQuality"));
		Assert.Equal("Front-line tank", Text("GetHeroUI/position_desc"));
		Assert.False(Find("GetHeroUI/HeroStoneTip").activeSelf);
		EngineHost.Frames(40);
		Assert.Equal(0.9f, Find("GetHeroUI/Physical").GetComponent<UISlider>().value, 3);
		Click("GetHeroUI/Close");

		// An instant hero_stone reward skips the preview: the previewer is already in place, the
		// position row is hidden and the 30 stones from decompose_item are shown.
		UIGetHero.ShowGetHeroRewards(JsonTree.Parse("{\"hero_stone\":{\"type\":\"hero_stone\",\"id\":\"hero_10\",\"instant\":true,\"decompose_item\":[\"stone_10\",\"30\"]}}"));
		EngineHost.Frame();
		Assert.Equal(new Vector3(-200, 0, 0), previewer.transform.localPosition);
		Assert.False(Find("GetHeroUI/Position").activeSelf);
		Assert.Equal("You already have Bahamut: it turns into 30 stones.", Text("GetHeroUI/Tips"));
		Assert.Equal("30", Text("GetHeroUI/HeroStoneTip/vb/count"));
	}
}
