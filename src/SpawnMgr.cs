using UnityEngine;

/// <summary>
/// The monsters of a level: the "spawns" config row of its spawn id, whose "monsters" (by uid,
/// each with the "id" of its "object" row and its "level") fight as player b.
/// </summary>
public class SpawnMgr
{
	public static bool IsSpawnNotConfigOrNull(string spawnID)
	{
		JsonTree spawn = ConfigManager.GetConfig("spawns", spawnID);
		JsonTree monsters = spawn != null ? spawn.GetSubJsonTree("monsters") : null;
		return monsters == null || monsters.Count == 0;
	}

	/// <summary>
	/// An actor holding the spawn's monsters as its "heros" (none for a spawn not configured).
	/// </summary>
	public static GameObject CreateSpawnActor(string spawnID)
	{
		JsonTree monsters = IsSpawnNotConfigOrNull(spawnID) ? new JsonTree() : ConfigManager.GetConfig("spawns", spawnID).GetSubJsonTree("monsters");
		return ObjectBuilder.CreateEmptyActor(ACTOR_LIFE.DONT_DELETE, JsonTree.Create("name", spawnID, "heros", monsters));
	}
}
