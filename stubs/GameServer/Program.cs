// Stand-in for the game server: its console program, which serves a data file on a loopback port until stopped.
using System;
using System.IO;
using System.Threading;

/// <summary>
/// Starts the server stand-in: dotnet run --project stubs/GameServer -- [data file] [port]
/// </summary>
public static class Program
{
	public static void Main(string[] args)
	{
		string file = args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "player.json");
		int port = args.Length > 1 ? int.Parse(args[1]) : 8642;
		GameServer server = new GameServer(File.ReadAllText(file), port);
		server.Start();
		Console.WriteLine("game server on " + server.address + " with " + file + "; Ctrl+C stops it");
		Thread.Sleep(Timeout.Infinite);
	}
}
