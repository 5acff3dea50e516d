using System;

/// <summary>
/// Starts the game and reads the host commands from standard input.
/// </summary>
public static class Program
{
	public static void Main(string[] args)
	{
		GameHost.Boot();
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			string output = GameHost.Run(line);
			if (output == null) break;
			Console.WriteLine("> " + output);
		}
	}
}
