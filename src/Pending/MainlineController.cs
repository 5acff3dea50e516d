using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Placeholder for src/MainlineController.cs while that file is still off the build (issue 13):
/// only the members issue 4's files call. Game.csproj drops it once the real file builds.
/// </summary>
public class MainlineController : XActorBehaviour
{
	public List<JsonTree> GetTeamHeros()
	{
		PropController propCtrl = gameObject.GetPropController();
		List<JsonTree> heros = new List<JsonTree>();
		JsonTree team = propCtrl.GetSubJsonTree("mainline.team");
		if (team == null) return heros;
		foreach (KeyValuePair<string, object> kv in team)
		{
			heros.Add(propCtrl.GetSubJsonTree("hero." + kv.Key));
		}
		return heros;
	}

	public IEnumerator ShowLevelUIAsync(string levelID, bool isCheckLevelActivate)
	{
		JsonTree levelCfg = ConfigManager.GetConfig("levels", levelID);
		if (levelCfg == null) yield break;
		yield return StartCoroutine(UIMgr.instance.ShowUIAsync("DungeonUI", JsonTree.Create("areaID", levelCfg.GetString("area_id"),
			"dungeonID", levelCfg.GetString("dungeon_id"), "sub_ui", levelID), false));
	}
}
