using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

/// <summary>
/// Starts the game, with the Google Play account's achievement steps from achievements.json, and reads the host
/// commands from standard input.
/// </summary>
public static class Program
{
	public static void Main(string[] args)
	{
		GameHost.Boot();
		string steps = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "achievements.json"));
		GooglePlayManager.instance.serviceSteps = JsonSerializer.Deserialize<Dictionary<string, int>>(steps);
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			string output;
			try
			{
				output = GameHost.Run(line);
			}
			catch (Exception e)
			{
				// As the engine does with a script's exception: log it and go on.
				UnityEngine.Debug.LogException(e);
				continue;
			}
			if (output == null) break;
			Console.WriteLine("> " + output);
		}
	}
}
