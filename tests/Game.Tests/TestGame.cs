using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text.Json.Nodes;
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
		string prefs = Path.Combine(AppContext.BaseDirectory, "test-prefs.json");
		if (freshPrefs) File.Delete(prefs);
		EngineHost.playerPrefsPath = prefs;
		if (freshPrefs) PlayerPrefs.DeleteAll();
		log.Clear();
		PlatformSignIn.hold = true;
		return GameHost.Boot();
	}

	// ---- the game server stand-in ----

	/// <summary>
	/// Starts the server stand-in on a free loopback port with the sample player data
	/// (stubs/GameServer/player.json), first changed by edit.
	/// </summary>
	public static GameServer StartServer(Action<JsonObject> edit = null)
	{
		JsonObject data = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "player.json"))).AsObject();
		if (edit != null) edit(data);
		TcpListener free = new TcpListener(IPAddress.Loopback, 0);
		free.Start();
		int port = ((IPEndPoint)free.LocalEndpoint).Port;
		free.Stop();
		GameServer server = new GameServer(data.ToJsonString(), port);
		server.Start();
		return server;
	}

	/// <summary>
	/// Boots with the game's requests going to server, and runs the sign-in and the login.
	/// </summary>
	public static void Login(GameServer server, bool freshPrefs = true)
	{
		Boot(freshPrefs);
		EngineHost.MapHost(GlobalManager.instance.settings.GetString("server"), server.address);
		PlatformSignIn.hold = false;
		EngineHost.Frames(10);
	}

	// ---- reading the screens, and the server's replies ----

	public static string Text(string path)
	{
		return GameHost.FindUIObject(path).GetComponent<UILabel>().text;
	}

	public static void Reply(JsonObject data, string path, string reply)
	{
		data["replies"][path] = JsonNode.Parse(reply);
	}
}
