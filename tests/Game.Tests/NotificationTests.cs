/*
 * Checks, against a local GameServer, that pausing schedules one Android notification per config
 * row and resuming cancels them, and that the Google Play achievement service connects, loads its
 * steps, sends rises in player properties and shows its UI. Every test calls Login first, which
 * clears the static recording lists and action hooks, restarts the server with a seeded player and
 * boots the game; Dispose stops the last server.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using Area730.Notifications;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// Local notifications while the game is paused, and Google Play achievements.
/// </summary>
public class NotificationTests : IDisposable
{
	GameServer m_server;

	public void Dispose()
	{
		if (m_server != null) m_server.Stop();
	}

	// The player took the "lunch" task's reward takenDaysAgo days ago and has heroes of quality 3
	// and 4; gc is the server config's support_gc.
	void Login(double takenDaysAgo = 1, bool gc = false, RuntimePlatform platform = RuntimePlatform.Android)
	{
		// These lists and hooks are static, so entries and handlers left by an earlier test would
		// otherwise leak into this one.
		AndroidNotifications.scheduled.Clear();
		AndroidNotifications.cancelled.Clear();
		GooglePlayConnection.ActionConnectionResultReceived = null;
		GooglePlayManager.ActionAchievementsLoaded = null;
		GooglePlayManager.ActionAchievementUpdated = null;
		// Unix seconds of the lunch reward's take time; takenDaysAgo 0 puts it at now, that is,
		// taken today.
		long taken = DateTimeOffset.UtcNow.AddDays(-takenDaysAgo).ToUnixTimeSeconds();
		if (m_server != null) m_server.Stop();
		m_server = TestGame.StartServer(d =>
		{
			d["player"]["task"] = JsonNode.Parse("{\"lunch\":{\"take_time\":" + taken + "}}");
			d["player"]["hero"]["h1"]["quality"] = 3;
			d["player"]["hero"]["h2"]["quality"] = 4;
		});
		TestGame.Boot();
		ResourceManager.serverConfig.SetBool("support_gc", gc);
		EngineHost.platform = platform;
		EngineHost.MapHost(GlobalManager.instance.settings.GetString("server"), m_server.address);
		PlatformSignIn.hold = false;
		EngineHost.Frames(10);
	}

	/// <summary>
	/// idSteps alternates achievement id and loaded step, so ("level", 2) sets
	/// serviceSteps["gp_ach_level"] to 2; an odd count throws on idSteps[i + 1], and a step that is
	/// not an int throws on the cast.
	/// </summary>
	static GooglePlayManager Service(params object[] idSteps)
	{
		GooglePlayManager gp = GooglePlayManager.instance;
		for (int i = 0; i < idSteps.Length; i += 2)
		{
			gp.serviceSteps["gp_ach_" + idSteps[i]] = (int)idSteps[i + 1];
		}
		return gp;
	}

	static void SetProps(string json)
	{
		GlobalManager.main_actor.GetPropController().UpdatePropertySet(JsonTree.Parse(json));
		EngineHost.Frames(5);
	}

	[Fact]
	public void PauseSchedulesEachRowAndResumeCancelsThem()
	{
		Login();
		// Login alone cancels the notifications of rows 1 and 2, before any pause.
		Assert.Equal(new[] { 1, 2 }, AndroidNotifications.cancelled);
		Assert.Equal("paused", GameHost.Run("pause"));
		Notification lunch = AndroidNotifications.scheduled[1];
		Assert.Equal("Heroes await", lunch.title);
		Assert.Equal("Lunch energy", lunch.ticker);
		Assert.Equal("Your lunch energy is ready.", lunch.body);
		// 86400000 ms is one day, so the post repeats daily and its first delay falls within the
		// next day.
		Assert.Equal(86400000, lunch.interval);
		Assert.True(lunch.repeating);
		Assert.InRange(lunch.delay, 0, 86400000);
		Assert.Equal("The arena rewards are in.", AndroidNotifications.scheduled[2].body);

		GameHost.Run("resume");
		Assert.Empty(AndroidNotifications.scheduled);
	}

	[Fact]
	public void PostIsTodayUnlessItsTimeHasPassedOrItsTaskRewardWasTakenToday()
	{
		Login(takenDaysAgo: 0);
		DateTime now = DateTime.Now;
		DateTime later = now.AddHours(1), earlier = now.AddHours(-1);
		JsonTree rows = ConfigManager.GetConfig("notification");
		// Rows 1 and 2 move to an hour from now and row 3 is set an hour ago: a task row, a plain
		// row and a row whose time has passed.
		foreach (string id in new[] { "1", "2" })
		{
			rows.SetInt(id + ".hour", later.Hour);
			rows.SetInt(id + ".minute", later.Minute);
		}
		rows.SetSubJsonTree("3", JsonTree.Create("id", 3, "hour", earlier.Hour, "minute", earlier.Minute));
		EngineHost.ApplicationPause(true);

		// Seconds from now to t's hour and minute on t's date plus days: at 10:30:20 with later at
		// 11:30, seconds(later, 0) is 3580; the 2 second slack covers the time between reading now
		// and the pause computing its delay.
		Func<DateTime, int, double> seconds = (t, days) =>
			(t.Date.AddHours(t.Hour).AddMinutes(t.Minute).AddDays(days) - now).TotalSeconds;
		Assert.InRange(AndroidNotifications.scheduled[2].delay / 1000.0, seconds(later, 0) - 2, seconds(later, 0));
		// From 23:00 on, an hour later is tomorrow already: the task row's post is then in an hour too.
		int day = later.Date == now.Date ? 1 : 0;
		Assert.InRange(AndroidNotifications.scheduled[1].delay / 1000.0, seconds(later, day) - 2, seconds(later, day));
		// Row 3's time has already passed today, so its post moves to the same minute tomorrow.
		Assert.InRange(AndroidNotifications.scheduled[3].delay / 1000.0, seconds(earlier, 1) - 2, seconds(earlier, 1));
	}

	[Fact]
	public void AchievementsConnectLoadFollowTheGameAndShow()
	{
		Login(gc: true);
		GooglePlayManager gp = Service("level", 2, "nobility", 0, "god_3", 0, "god_4", 0, "god_5", 0);
		GameHost.Run("click MainUI/ggs");
		EngineHost.Frames(5);
		Assert.True(GooglePlayConnection.instance.isConnected);
		Assert.Equal(1, gp.achievementsUIShows);
		// Connecting sends only the rise over the loaded step: 3 on top of the loaded 2 gives the
		// player's level of 5.
		Assert.Contains(new KeyValuePair<string, int>("gp_ach_level", 3), gp.increments);
		Assert.Equal(new[] { 5, 1, 1, 1, 0 }, gp.serviceSteps.Values);

		// Level 6, nobility 2 and a new quality 5 hero raise level, nobility and god_5 by one step
		// each.
		SetProps("{\"level\":6,\"arena\":{\"nobility\":2},\"hero\":{\"h3\":{\"id\":\"hero_3\",\"quality\":5}}}");
		Assert.Equal(new[] { 6, 2, 1, 1, 1 }, gp.serviceSteps.Values);

		// Resetting zeroes every step at once, and the following frames send the current values
		// again.
		GlobalManager.main_actor.GetGameCenterController().ResetAllAchievements();
		Assert.Equal(new[] { 0, 0, 0, 0, 0 }, gp.serviceSteps.Values);
		EngineHost.Frames(5);
		Assert.Equal(new[] { 6, 2, 1, 1, 1 }, gp.serviceSteps.Values);
	}

	[Fact]
	public void OffAndroidOrWithoutSupportGcNothingIsCalled()
	{
		Login(gc: true, platform: RuntimePlatform.IPhonePlayer);
		GlobalManager.main_actor.GetGameCenterController().ShowArchievementUI();
		EngineHost.Frames(5);
		Assert.Null(Object.FindObjectOfType<GooglePlayConnection>());
		Assert.Null(Object.FindObjectOfType<GooglePlayManager>());

		// On Android with support_gc off, the button is hidden and a direct call still creates no
		// connection.
		Login(gc: false);
		Assert.False(GameHost.FindUIObject("MainUI/ggs").activeSelf);
		GlobalManager.main_actor.GetGameCenterController().ShowArchievementUI();
		EngineHost.Frames(5);
		Assert.Null(Object.FindObjectOfType<GooglePlayConnection>());
	}

	[Fact]
	public void OnlyTheRiseAboveTheLoadedStepsIsSent()
	{
		Login(gc: true);
		// The loaded level 6 already exceeds the player's 5, so only god_3's 1 is sent, and
		// nobility, never loaded, gets no entry.
		GooglePlayManager gp = Service("level", 6, "god_3", 0);
		GlobalManager.main_actor.GetGameCenterController().ShowArchievementUI();
		EngineHost.Frames(5);
		Assert.Equal(new[] { new KeyValuePair<string, int>("gp_ach_god_3", 1) }, gp.increments);
		Assert.False(gp.serviceSteps.ContainsKey("gp_ach_nobility"));

		SetProps("{\"level\":10}");
		// Level 10 sends 4, the rise over the 6 now held.
		Assert.Equal(new KeyValuePair<string, int>("gp_ach_level", 4), gp.increments[1]);
		Assert.Equal(10, gp.serviceSteps["gp_ach_level"]);

		// Two rises before the reload answers: each sends only its own step.
		GlobalManager.main_actor.GetPropController().UpdatePropertySet(JsonTree.Parse("{\"level\":11}"));
		SetProps("{\"level\":12}");
		Assert.Equal(12, gp.serviceSteps["gp_ach_level"]);
	}
}
