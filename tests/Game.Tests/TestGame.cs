using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Boots the game as the example does, with its own PlayerPrefs file, and keeps the log.
/// </summary>
public static class TestGame
{
	public static List<string> log = new List<string>();

	static TestGame()
	{
		EngineHost.logMessageReceived += (type, message) => log.Add(message);
	}

	public static GameObject Boot(bool freshPrefs = true)
	{
		string prefs = Path.Combine(Path.GetTempPath(), "game-tests-prefs.json");
		if (freshPrefs) File.Delete(prefs);
		EngineHost.playerPrefsPath = prefs;
		if (freshPrefs) PlayerPrefs.DeleteAll();
		log.Clear();
		PlatformSignIn.hold = true;
		return GameHost.Boot();
	}
}
