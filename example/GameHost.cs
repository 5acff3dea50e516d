using System;
using System.IO;
using System.Text;
using UnityEngine;

/// <summary>
/// Does for the game what Unity does: boots the first scene (one object with GlobalManager),
/// runs frames, and passes on what a person does.
/// </summary>
public static class GameHost
{
	public static GameObject Boot()
	{
		EngineHost.Reset();
		EngineHost.platform = RuntimePlatform.Android;
		GameObject boot = new GameObject("GlobalManager");
		boot.AddComponent<GlobalManager>();
		EngineHost.Frame();
		return boot;
	}

	/// <summary>
	/// Runs one host command and returns what it prints; null for quit.
	/// </summary>
	public static string Run(string line)
	{
		string[] parts = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
		if (parts.Length == 0) return "";
		switch (parts[0])
		{
		case "frames":
			int n = parts.Length > 1 ? int.Parse(parts[1]) : 1;
			EngineHost.Frames(n);
			return "ran " + n + " frames";
		case "click":
		case "input":
		case "show":
			return "nothing is shown";
		case "gg":
			return GGScreens.Run(line);
		case "quit":
			EngineHost.Quit();
			return null;
		default:
			return "commands: frames N, click <path>, input <path> <text>, show, quit";
		}
	}
}
