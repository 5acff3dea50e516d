// Stand-in for GooglePlayManager (Stan's Assets Android Native plugin): the signed-in account's achievements on the
// service (serviceSteps: steps by id, filled by the host) and what the game asked of them (increments, also logged). A
// request changes the service at once and its result comes on the next frame; without a connection it fails.
using System;
using System.Collections.Generic;
using UnityEngine;

public class GooglePlayManager : SA_Singleton<GooglePlayManager>
{
	public static Action<GooglePlayResult> ActionAchievementsLoaded;
	public static Action<GP_GamesResult> ActionAchievementUpdated;

	public GooglePlayerTemplate player;

	// As last loaded.
	public Dictionary<string, GPAchievement> achievements = new Dictionary<string, GPAchievement>();

	public Dictionary<string, int> serviceSteps = new Dictionary<string, int>();
	public List<KeyValuePair<string, int>> increments = new List<KeyValuePair<string, int>>();
	public int achievementsUIShows;

	static bool connected
	{
		get { return GooglePlayConnection.instance.isConnected; }
	}

	public void LoadAchievements()
	{
		Later(delegate
		{
			if (connected)
			{
				achievements.Clear();
				foreach (KeyValuePair<string, int> kv in serviceSteps)
				{
					GPAchievement ach = new GPAchievement();
					ach.id = kv.Key;
					ach.currentSteps = kv.Value;
					achievements[kv.Key] = ach;
				}
			}
			if (ActionAchievementsLoaded != null) ActionAchievementsLoaded(new GooglePlayResult(connected, Message(connected)));
		});
	}

	public void IncrementAchievementById(string achievementId, int numsteps)
	{
		increments.Add(new KeyValuePair<string, int>(achievementId, numsteps));
		Debug.Log("GooglePlayManager: increment " + achievementId + " by " + numsteps);
		bool ok = connected && serviceSteps.ContainsKey(achievementId);
		if (ok) serviceSteps[achievementId] += numsteps;
		Later(delegate
		{
			if (ActionAchievementUpdated != null) ActionAchievementUpdated(new GP_GamesResult(ok, Message(ok)));
		});
	}

	public void ResetAllAchievements()
	{
		if (!connected) return;
		foreach (string id in new List<string>(serviceSteps.Keys))
		{
			serviceSteps[id] = 0;
		}
	}

	public void ShowAchievementsUI()
	{
		Debug.Log("GooglePlayManager: show achievements" + (connected ? "" : " (not connected)"));
		if (connected) achievementsUIShows++;
	}

	static string Message(bool ok)
	{
		return ok ? "SUCCESS" : "NOT_CONNECTED";
	}
}
