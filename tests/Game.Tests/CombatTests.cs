using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class CombatTests
{
	static JsonTree Player(string name, params string[] heroIDs)
	{
		JsonTree heros = new JsonTree();
		for (int i = 0; i < heroIDs.Length; i++) heros.SetSubJsonTree(name + (i + 1), JsonTree.Create("id", heroIDs[i], "level", 5));
		return JsonTree.Create("name", name, "heros", heros);
	}

	static JsonTree Report(int seed)
	{
		return JsonTree.Create("seed", seed, "a_player", Player("a", "warrior", "priest", "archer"), "b_player", Player("b", "warrior", "warrior", "archer"));
	}

	static List<string> RunBattle(int seed, int maxFrames = 6000)
	{
		TestGame.Boot();
		PlaybackMgr.instance.StartPlayback("playback", Report(seed));
		for (int i = 0; i < maxFrames && !TestGame.log.Contains("enter the city"); i++) EngineHost.Frame();
		return new List<string>(TestGame.log);
	}

	[Fact]
	public void APlaybackRunsABattleToItsEndAndGoesBackToTheCity()
	{
		List<string> log = RunBattle(7);
		System.IO.File.WriteAllLines("/tmp/battle.log", log);
		Assert.Contains("enter the city", log);
	}
}
