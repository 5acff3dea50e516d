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
		case "open":
			return RunUI(parts);
		case "gg":
			return GGScreens.Run(line);
		case "pause":
		case "resume":
			EngineHost.ApplicationPause(parts[0] == "pause");
			return parts[0] + "d";
		case "playback":
			return Playback(parts);
		case "quit":
			EngineHost.Quit();
			return null;
		default:
			return "commands: frames N, open <screen> [parameters as JSON], click <path>, input <path> <text>, show, playback <report file>, quit";
		}
	}

	// ---- the UI: paths are "<screen>/<path below it>" ----

	static string RunUI(string[] parts)
	{
		if (UIMgr.instance == null) return "nothing is shown";
		if (parts[0] == "show") return ShowScreens();
		if (parts.Length < 2) return "usage: " + parts[0] + (parts[0] == "open" ? " <screen> [parameters as JSON]" : " <path>");
		if (parts[0] == "open")
		{
			UIMgr.instance.ShowUI(parts[1], parts.Length > 2 ? JsonTree.Parse(parts[2]) : null);
			EngineHost.Frame();
			return UIMgr.instance.IsUIActive(parts[1]) ? "opened " + parts[1] : "no screen " + parts[1];
		}
		GameObject go = FindUIObject(parts[1]);
		if (go == null) return "no " + parts[1];
		string done;
		if (parts[0] == "click")
		{
			done = UICamera.Click(go) ? "clicked " + parts[1] : "can't click " + parts[1];
		}
		else
		{
			UIInput field = go.GetComponent<UIInput>();
			if (field == null) return "no input at " + parts[1];
			field.value = parts.Length > 2 ? parts[2] : "";
			done = "typed into " + parts[1];
		}
		EngineHost.Frame();
		return done;
	}

	/// <summary>
	/// The object at "Screen/path": the path below the screen, or below the nearest object
	/// named as its first part (so "SelectLangUI/Ok" finds SelectLangUI/UI/Ok).
	/// </summary>
	public static GameObject FindUIObject(string path)
	{
		int slash = path.IndexOf('/');
		GameObject ui = UIMgr.instance.FindUI(slash < 0 ? path : path.Substring(0, slash));
		return ui == null || slash < 0 ? ui : ui.FindSubObjectRecursiveByPath(path.Substring(slash + 1));
	}

	static string ShowScreens()
	{
		StringBuilder sb = new StringBuilder();
		foreach (Transform screen in UIMgr.instance.transform)
		{
			if (screen.gameObject.activeSelf && screen.GetComponent<UIPanel>() != null)
				ShowTree(screen, "", sb);
		}
		return sb.Length > 0 ? sb.ToString().TrimEnd('\n') : "nothing is shown";
	}

	/// <summary>
	/// One line per active object: its name, then its label's text (and colour, unless white),
	/// sprite, button state and input value.
	/// </summary>
	static void ShowTree(Transform t, string indent, StringBuilder sb)
	{
		sb.Append(indent).Append(t.name);
		UILabel label = t.GetComponent<UILabel>();
		if (label != null)
		{
			sb.Append(" \"").Append(label.text).Append('"');
			if (label.color != Color.white) sb.Append(" ").Append(label.color);
		}
		UISprite sprite = t.GetComponent<UISprite>();
		if (sprite != null && !string.IsNullOrEmpty(sprite.spriteName)) sb.Append(" sprite=").Append(sprite.spriteName);
		UIButton button = t.GetComponent<UIButton>();
		if (button != null) sb.Append(button.isEnabled ? " [button]" : " [button, disabled]");
		UIInput field = t.GetComponent<UIInput>();
		if (field != null) sb.Append(" input=\"").Append(field.value).Append('"');
		sb.Append('\n');
		foreach (Transform child in t)
		{
			if (child.gameObject.activeSelf) ShowTree(child, indent + "  ", sb);
		}
	}

	// ---- battles ----

	/// <summary>
	/// Replays the battle report in the file (a path, or a file next to the program).
	/// </summary>
	static string Playback(string[] parts)
	{
		string path = parts.Length > 1 ? parts[1] : "report.json";
		if (!File.Exists(path)) path = Path.Combine(AppContext.BaseDirectory, path);
		JsonTree report = File.Exists(path) ? JsonTree.Parse(File.ReadAllText(path)) : null;
		if (report == null) return "usage: playback <report file>";
		PlaybackMgr.instance.StartPlayback("playback", report);
		return "playback started";
	}
}
