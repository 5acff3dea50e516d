/*
 * Drives the main actor's chat, friend, sign-in, equipment, memory and review controllers against
 * a local GameServer on loopback, one server per test. Each test calls Login with an edit that
 * reshapes the sample player data and sets canned replies per request path. It then calls
 * controller methods, pumps frames with Run, and checks the outcome through Sent (the server's
 * request log), Message (the tip label), guide flags, chat lists and the ui_show events gathered
 * by Shows. Login must come first: it sets m_server, which Sent reads and Dispose stops, and it
 * boots the game that Get and Guide read from.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;
using static TestGame;

/// <summary>
/// Chat, friends, sign-in, equipment, hero memory and review on the logged-in main actor, with the
/// server stand-in's clock at 2030-03-10 08:00 UTC.
/// </summary>
public class SocialTests : IDisposable
{
	/// <summary>
	/// Null until Login runs; Dispose checks it so a test that fails before logging in still tears
	/// down without a second error.
	/// </summary>
	GameServer m_server;
	/// <summary>
	/// Counted by Cb; tests compare it with how many actions should have reached their callback, so
	/// an action refused on the client must not call back.
	/// </summary>
	int m_calls;

	public void Dispose()
	{
		if (m_server != null) m_server.Stop();
	}

	void Login(Action<JsonObject> edit)
	{
		// The login and /property_cd/sync replies carry the same server_time, which fixes the
		// client clock for the sign-in day, the stamina day limit and the suggestion refresh wait;
		// edit runs afterwards and can still override either reply.
		m_server = TestGame.StartServer(d =>
		{
			Reply(d, "/user/login", "{\"res\":{\"server_time\":\"2030-03-10T08:00:00Z\"}}");
			// Assigns into the sample reply's res instead of replacing the whole reply, so the
			// sample data must already hold a /property_cd/sync reply or the indexer chain throws.
			d["replies"]["/property_cd/sync"]["res"] = JsonNode.Parse("{\"server_time\":\"2030-03-10T08:00:00Z\"}");
			edit(d);
		});
		TestGame.Login(m_server);
	}

	/// <summary>
	/// Replaces the whole player section, so any field of the sample section left out of json is
	/// gone; a caller that needs more patches the section after calling Set, as the thirty-friend
	/// test does.
	/// </summary>
	static void Set(JsonObject data, string key, string json)
	{
		data["player"][key] = JsonNode.Parse(json);
	}

	static T Get<T>() where T : Component
	{
		return GlobalManager.main_actor.GetComponent<T>();
	}

	static GuideController Guide
	{
		get { return GlobalManager.main_actor.GetGuideController(); }
	}

	/// <summary>
	/// The tests assume a request, its reply and the callbacks all finish within these three
	/// frames.
	/// </summary>
	static void Run()
	{
		EngineHost.Frames(3);
	}

	void Cb()
	{
		m_calls++;
	}

	/// <summary>
	/// Each entry is the path, a space, then the body JSON, in the order the server received them,
	/// so the expected lists also check call order.
	/// </summary>
	List<string> Sent(string prefix)
	{
		return m_server.log.FindAll(l => l.StartsWith(prefix));
	}

	static string Message()
	{
		// Returns "" when the tip is closed, so an assertion can tell "no message" apart from a
		// message.
		return UIMgr.instance.IsUIActive("MessageTipUI") ? GameHost.FindUIObject("MessageTipUI/text").GetComponent<UILabel>().text : "";
	}

	static string Sns(ChatController chat, string channel)
	{
		// Lists a channel's sn values in stored order, e.g. "4 5".
		return string.Join(" ", chat.GetChatList(channel).ConvertAll(m => m.GetInt("sn")));
	}

	List<string> Shows(string ui, Func<JsonTree, string> describe)
	{
		List<string> shown = new List<string>();
		// Registers for ui_show.<ui>, owned by this test object; the returned list only fills as
		// the UI is shown, so read it after frames have run.
		UIMgr.instance.eventService.SetEventListener("ui_show." + ui, this, e => shown.Add(describe(e.ps)));
		return shown;
	}

	[Fact]
	public void SpeakingSendsTheWordsAndTheReplyAndPushesJoinTheirChannels()
	{
		Login(d =>
		{
			d["player"]["level"] = 10;
			Reply(d, "/chat/speak", "{\"res\":{\"msg\":{\"sn\":5}},\"sync\":{\"chat\":{\"world\":[{\"sn\":5},{\"sn\":4}],\"private\":[{\"sn\":9}]}}}");
		});
		ChatController chat = Get<ChatController>();
		// Line breaks are stripped before sending: "hi\r\nall\n" goes out as "hiall".
		chat.SpeakWorld("hi\r\nall\n");
		Run();
		// The push listed world as 5, 4; the channel stores them in ascending sn order.
		Assert.Equal("4 5", Sns(chat, "world"));
		Assert.Equal("9", Sns(chat, "private"));
		// A private message arriving in a push raises the chat.private guide flag.
		Assert.True(Guide.IsNeedHandle("chat.private"));

		chat.SetHasNewMessage("private", false);
		chat.SpeakPrivate("u2", "yo");
		Run();
		chat.SpeakNation("ho");
		Run();
		Assert.Equal(new List<string> { "/chat/speak {\"channel\":\"world\",\"words\":\"hiall\"}",
			"/chat/speak {\"channel\":\"private\",\"words\":\"yo\",\"target_uid\":\"u2\"}",
			"/chat/speak {\"channel\":\"nation\",\"words\":\"ho\"}" }, Sent("/chat"));
		// The reply's own msg (sn 5) joins the channel it was spoken in: after 9 for private,
		// alone for nation, while the 9 repeated in each push is not added twice.
		Assert.Equal("9 5", Sns(chat, "private"));
		Assert.Equal("5", Sns(chat, "nation"));
		// Once the flag is cleared at 96, neither the player's own messages nor the repeated sn 9
		// raise chat.private again.
		Assert.False(Guide.IsNeedHandle("chat.private"));
	}

	[Fact]
	public void PushedChatsAreTrimmedToTheShowCountWithoutDuplicates()
	{
		Login(d =>
		{
			Reply(d, "/actor/sync", "{\"sync\":{\"chat\":{\"world\":[{\"sn\":3},{\"sn\":2},{\"sn\":1}]}}}");
			Reply(d, "/chat/speak", "{\"res\":{\"msg\":{\"sn\":10}},\"sync\":{\"chat\":{\"world\":[{\"sn\":4},{\"sn\":3}]}}}");
		});
		ChatController chat = Get<ChatController>();
		int newChats = 0;
		GlobalManager.main_actor.GetEventController().SetEventListener("new_chat", this, e => newChats++);
		GlobalManager.requestMgr.Request("/actor/sync", new JsonTree(), null);
		Run();
		// The three pushed chats arrive newest first and are stored oldest first.
		Assert.Equal("1 2 3", Sns(chat, "world"));
		chat.SpeakNation("x");
		Run();
		// The push adds 4 and repeats 3; the world list ends as "3 4", so 3 is kept once and the
		// oldest entries are trimmed away.
		Assert.Equal("3 4", Sns(chat, "world"));
		Assert.Equal("10", Sns(chat, "nation"));
		// The test expects three new_chat events across both requests, and no chat guide flag from
		// them.
		Assert.Equal(3, newChats);
		Assert.False(Guide.IsNeedHandle("chat"));
	}

	[Fact]
	public void WorldChatNeedsItsFeatureAndWithoutFreeSendsAConfirmedCost()
	{
		Login(d =>
		{
			// No free world chats, and the level reply at 137 only arrives with the /actor/sync at
			// 142.
			Set(d, "chat", "{\"world_chat_free_times\":0}");
			Reply(d, "/actor/sync", "{\"props\":{\"level\":10}}");
		});
		ChatController chat = Get<ChatController>();
		chat.SpeakWorld("a");
		// Below level 10 the send is refused with a tip and no request.
		Assert.Equal("Opens at level 10.", Message());
		GlobalManager.requestMgr.Request("/actor/sync", new JsonTree(), null);
		Run();
		chat.SpeakWorld("b");
		// One frame lets the confirm box open before its text is read.
		EngineHost.Frame();
		Assert.Equal("No free world chat left. Send for 10 diamonds?", GameHost.FindUIObject("MessageBoxUI/text").GetComponent<UILabel>().text);
		// Cancel drops "b"; only "c", confirmed with Ok, reaches the server.
		GameHost.Run("click MessageBoxUI/CancelBtn");
		Run();
		chat.SpeakWorld("c");
		EngineHost.Frame();
		GameHost.Run("click MessageBoxUI/OkBtn");
		Run();
		Assert.Equal(new List<string> { "/chat/speak {\"channel\":\"world\",\"words\":\"c\"}" }, Sent("/chat"));
	}

	[Fact]
	public void FriendRequestsAreSentAnsweredClearedAndSearchedAndTheGuideFollows()
	{
		Login(d =>
		{
			d["player"]["level"] = 10;
			// One friend, u2, and one pending request from u5; that pending request is what raises
			// the friend-request guide flag.
			Set(d, "friend", "{\"friends\":{\"u2\":{\"uid\":\"u2\",\"name\":\"Bo\",\"stamina\":0}},\"requests\":{\"u5\":{\"uid\":\"u5\"}},\"my_requests\":{}}");
			Reply(d, "/friend/clearAllAddFriendRequest", "{\"props\":{\"friend\":{\"requests\":{\"u5\":null}}}}");
			Reply(d, "/friend/delFriend", "{\"res\":{\"change_set\":{\"friend\":{\"friends\":{\"u2\":null}}}}}");
			Reply(d, "/friend/searchFriend", "{\"res\":{\"info\":{\"uid\":\"u7\",\"name\":\"Dee\"}}}");
		});
		FriendController f = Get<FriendController>();
		Assert.True(Guide.IsNeedHandle("actor.friend.requset"));
		// Each action gets its own Run, so the requests reach the server one at a time and in the
		// listed order.
		foreach (Action a in new Action[] { () => f.RequestAddFriend("u9", Cb), () => f.CancelRequestAddFriend("u9", Cb),
			() => f.AgreeAddFriend("u5", Cb), () => f.RefuseAddFriend("u6", Cb), () => f.ClearAllRequest(Cb), () => f.DelFriend("u2", Cb) })
		{
			a();
			Run();
		}
		// The clearAll reply removes u5 from requests, which clears the flag; the delFriend
		// reply's change_set removes u2, leaving friendsCount 0.
		Assert.False(Guide.IsNeedHandle("actor.friend.requset"));
		Assert.Equal(0, f.friendsCount);

		// The search reply finds u7 named Dee; the name goes into a confirm box, and Ok sends the
		// friend request for u7.
		f.SearchFriendAndFriend("Dee", Cb);
		Run();
		Assert.Equal("Send Dee a friend request?", GameHost.FindUIObject("MessageBoxUI/text").GetComponent<UILabel>().text);
		GameHost.Run("click MessageBoxUI/OkBtn");
		Run();
		Assert.Equal("Friend request sent.", Message());
		// Seven callbacks: one for each action in the loop, plus one for the search.
		Assert.Equal(7, m_calls);
		Assert.Equal(new List<string> { "/friend/requestAddFriend {\"uid\":\"u9\"}", "/friend/cancelRequestAddFriend {\"uid\":\"u9\"}",
			"/friend/agreeAddFriend {\"uid\":\"u5\"}", "/friend/refuseAddFriend {\"uid\":\"u6\"}", "/friend/clearAllAddFriendRequest {}",
			"/friend/delFriend {\"uid\":\"u2\"}", "/friend/searchFriend {\"name\":\"Dee\"}", "/friend/requestAddFriend {\"uid\":\"u7\"}" }, Sent("/friend"));
	}

	[Fact]
	public void StaminaIsGivenAndTakenOneByOneAndAllAtOnceWithSuggestionsAndBrokerage()
	{
		Login(d =>
		{
			d["player"]["level"] = 10;
			// VIP 2 opens give-all and take-all; without it the next test is refused with "Opens
			// at VIP 2.".
			d["player"]["vip_level"] = 2;
			// u2 holds 2 stamina to take and there is 120 brokerage. A refresh_time two minutes
			// before server_time is old enough for a refresh, while thirty seconds, in the next
			// test, is not.
			Set(d, "friend", "{\"friends\":{\"u2\":{\"uid\":\"u2\",\"name\":\"Bo\",\"stamina\":2}},\"requests\":{},\"my_requests\":{},\"brokerage\":120,"
				+ "\"suggest_friend\":{\"refresh_time\":\"2030-03-10T07:58:00Z\"}}");
			Reply(d, "/friend/takeStamina", "{\"props\":{\"friend\":{\"friends\":{\"u2\":{\"stamina\":0}}}}}");
			Reply(d, "/friend/giveAllStamina", "{\"res\":{\"count\":2}}");
			Reply(d, "/friend/takeAllStamina", "{\"res\":{\"count\":3}}");
		});
		FriendController f = Get<FriendController>();
		// Each FlowTipUI show is described as "key amount" pairs from its rewards, e.g. "stamina
		// 2".
		List<string> tips = Shows("FlowTipUI", ps => string.Join(",", ps.GetSubJsonTree("rewards").GetKeys().ConvertAll(k => k + " " + ps.GetInt("rewards." + k))));
		List<string> messages = new List<string>();
		Assert.True(Guide.IsNeedHandle("actor.friend.friendList"));
		foreach (Action a in new Action[] { () => f.TakeStamina("u2", Cb), () => f.GiveStamina("u2", Cb), () => f.GiveAllStamina(Cb),
			() => f.TakeAllStamina(Cb), () => f.RefreshSuggestedFriend(Cb), () => f.TakeBrokerage(Cb) })
		{
			a();
			Run();
			// Every action's tip is collected, including "" when none shows, so positions line up
			// with the action list.
			messages.Add(Message());
		}
		// The takeStamina reply sets u2's stamina to 0, and the friend-list guide flag goes off.
		Assert.False(Guide.IsNeedHandle("actor.friend.friendList"));
		// Only taking from u2 and taking the brokerage show reward tips: 2 stamina and 120 money.
		Assert.Equal(new List<string> { "stamina 2", "money 120" }, tips);
		// Entries 1 to 3 are the tips for give, give-all and take-all; the give-all and take-all
		// counts come from the replies' count field.
		Assert.Equal(new[] { "Gave Bo 2 stamina.", "Gave stamina to 2 friends.", "Took stamina from 3 friends." }, messages.GetRange(1, 3));
		Assert.Equal(6, m_calls);
		Assert.Equal(new List<string> { "/friend/takeStamina {\"uid\":\"u2\"}", "/friend/giveStamina {\"uid\":\"u2\"}", "/friend/giveAllStamina {}",
			"/friend/takeAllStamina {}", "/friend/refreshSuggestFriends {}", "/friend/takeBrokerage {}" }, Sent("/friend"));
	}

	[Fact]
	public void StaminaKeepsTheDayLimitAndVipGateAndRequestsKeepTheFriendCap()
	{
		Login(d =>
		{
			d["player"]["level"] = 10;
			// Thirty friends fill the list, so sending a request or searching hits the friend cap.
			JsonObject friends = new JsonObject();
			for (int i = 0; i < 30; i++)
			{
				friends["u" + i] = new JsonObject { ["uid"] = "u" + i, ["name"] = "F" + i, ["stamina"] = 0 };
			}
			// In give_stamina_list, u1 was given stamina 20 hours before server_time and u2 25
			// hours before; the suggestion refresh was only 30 seconds before.
			Set(d, "friend", "{\"requests\":{},\"my_requests\":{},\"suggest_friend\":{\"refresh_time\":\"2030-03-10T07:59:30Z\"},\"give_stamina_list\":{\"u1\":{\"give_stamina_time\":\"2030-03-09T12:00:00Z\"},"
				+ "\"u2\":{\"give_stamina_time\":\"2030-03-09T07:00:00Z\"}}}");
			// Set at 233 replaced the whole friend section, so the friends are put back after it.
			d["player"]["friend"]["friends"] = friends;
		});
		FriendController f = Get<FriendController>();
		// Holds one expected tip per act, by index; the "" belongs to giving to u2, which is
		// allowed and shows nothing.
		string[] expected = { "There is no stamina to take.", "You gave this friend stamina less than a day ago.", "", "Opens at VIP 2.",
			"Opens at VIP 2.", "Your friend list is full.", "Your friend list and requests are full.", "Refresh again a little later." };
		Action[] acts = { () => f.TakeStamina("u1", Cb), () => f.GiveStamina("u1", Cb), () => f.GiveStamina("u2", null),
			() => f.GiveAllStamina(Cb), () => f.TakeAllStamina(Cb), () => f.RequestAddFriend("u99", Cb), () => f.SearchFriendAndFriend("Zed", Cb),
			() => f.RefreshSuggestedFriend(Cb) };
		for (int i = 0; i < acts.Length; i++)
		{
			// Closing the tip first makes Message report only what this act shows.
			UIMgr.instance.SystemCloseUI("MessageTipUI");
			acts[i]();
			Run();
			Assert.Equal(expected[i], Message());
		}
		// Of the eight acts, only giving to u2 reaches the server, and it was passed no callback,
		// so m_calls stays 0 and no refused act called back.
		Assert.Equal(new List<string> { "/friend/giveStamina {\"uid\":\"u2\"}" }, Sent("/friend"));
		Assert.Equal(0, m_calls);
	}

	[Fact]
	public void SignInShowsWhenOpenAndConsecutiveRewardsNeedThreeDays()
	{
		Login(d =>
		{
			// The last sign-in was two days before server_time with 2 consecutive days, so today's
			// sign-in is open and the guide flag is up.
			Set(d, "signin", "{\"signin_time\":\"2030-03-08T08:00:00Z\",\"signin_count\":3,\"consec_signin_count\":2}");
			Reply(d, "/signin/signin", "{\"props\":{\"signin\":{\"signin_time\":\"2030-03-10T08:00:00Z\",\"signin_count\":4,\"consec_signin_count\":3}},\"res\":{\"reward\":\"gold\"}}");
			Reply(d, "/signin/getConsecSigninRewards", "{\"props\":{\"signin\":{\"consec_signin_count\":0}},\"res\":{\"reward\":\"gem\"}}");
		});
		SignInController s = Get<SignInController>();
		List<string> got = new List<string>();
		Assert.True(Guide.IsNeedHandle("signin"));
		s.GetConsecSignInRewards(res => got.Add(res.GetString("reward")));
		Run();
		// Two consecutive days is below the three needed, so the call gives a tip, sends no
		// request and makes no callback.
		Assert.Equal("Sign in 3 days in a row first.", Message());
		s.SignIn(res => got.Add(res.GetString("reward")));
		Run();
		// After signing in, the count is 3, so the flag stays up for the unclaimed consecutive
		// reward; claiming resets the count to 0 and drops the flag.
		Assert.True(Guide.IsNeedHandle("signin"));
		s.GetConsecSignInRewards(res => got.Add(res.GetString("reward")));
		Run();
		Assert.False(Guide.IsNeedHandle("signin"));
		Assert.Equal(new List<string> { "gold", "gem" }, got);
		Assert.Equal(new List<string> { "/signin/signin {}", "/signin/getConsecSigninRewards {}" }, Sent("/signin"));
	}

	[Fact]
	public void UpgradingAnEquipmentSendsItsUid()
	{
		Login(d => { });
		EquipController equip = Get<EquipController>();
		equip.UpgradeStarLevel("e1");
		Run();
		equip.UpgradeRank("e1");
		Run();
		// upgrade_rank also sends uid u1001, the logged-in actor's uid, the same id that marks the
		// player's own row in WmlTests.
		Assert.Equal(new List<string> { "/equip/upgrade_star_level {\"equip_uid\":\"e1\"}", "/equip/upgrade_rank {\"equip_uid\":\"e1\",\"uid\":\"u1001\"}" }, Sent("/equip"));
	}

	[Fact]
	public void MemoriesToActivateAreFlaggedAndActivatingOneShowsTheQualityLevelUp()
	{
		Login(d =>
		{
			// Two scrolls and ten soul_3 items flag h1's memory as ready and hero_3 as able to
			// activate; h2 gets no flag.
			Set(d, "items", "{\"scroll\":2,\"soul_3\":10}");
			// The reply spends the scrolls and raises h1's quality from 0 to 1.
			Reply(d, "/memory/activate", "{\"props\":{\"money\":4000,\"items\":{\"scroll\":0},\"hero\":{\"h1\":{\"quality\":1}}}}");
		});
		List<string> shown = Shows("HeroQualityLevelupUI", ps => ps.GetString("hero.uid") + " " + ps.GetInt("old_quality") + "."
			+ ps.GetInt("old_sub_quality") + ">" + ps.GetInt("new_quality") + "." + ps.GetInt("new_sub_quality"));
		Assert.True(Guide.IsNeedHandle("actor.hero.h1.memory"));
		Assert.False(Guide.IsNeedHandle("actor.hero.h2.memory"));
		Assert.True(Guide.IsNeedHandle("actor.hero.hero_3.activate"));

		Get<MemoryController>().ActivateMemory(Get<HeroController>().GetHeroByUID("h1"), "m1", Cb);
		Run();
		Assert.Equal(new List<string> { "/memory/activate {\"hero_uid\":\"h1\",\"memory_id\":\"m1\"}" }, Sent("/memory"));
		Assert.Equal(1, m_calls);
		// The level-up screen is delayed past Run's three frames; 25 more frames bring it up,
		// showing old 0.0 and new 1.0.
		Assert.Empty(shown);
		EngineHost.Frames(25);
		Assert.Equal(new List<string> { "h1 0.0>1.0" }, shown);
		// With scroll at 0, h1's memory flag clears.
		Assert.False(Guide.IsNeedHandle("actor.hero.h1.memory"));
	}

	[Fact]
	public void TheRateDialogOpensAndThePlayersChoiceIsSent()
	{
		Login(d => Set(d, "review", "{\"ask_review\":true}"));
		// asked is static and outlives each test, so it is cleared before counting.
		NativeToolkit.asked.Clear();
		Get<ReviewController>().CheckAskForReview(0.5f);
		EngineHost.Frame();
		// The dialog waits: nothing shows after one frame, and it appears after 15 more; each
		// entry joins the title, the text and the three buttons with "|".
		Assert.Empty(NativeToolkit.asked);
		EngineHost.Frames(15);
		Assert.Equal(new List<string> { "Enjoying the game?|Would you rate it in the store?|Rate now|Later|No thanks" }, NativeToolkit.asked);
		Assert.True(NativeToolkit.Press("Later"));
		Run();
		// "Later" is sent as rate_later, together with the os field.
		Assert.Equal(new List<string> { "/review/reviewResult {\"select_result\":\"rate_later\",\"os\":\"android\"}" }, Sent("/review"));
	}
}
