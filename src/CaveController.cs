/*
 * Runs cave mode: it joins the cave and cave-level config entries with the player's own cave
 * records, decides whether a level may be entered, and handles the server calls around a battle.
 * EnterCaveLevel checks entry, posts /cave/enter and, on the reply, starts a battle whose on_over
 * handler posts /cave/leave. OnLeaveLevelReturn then shows a result screen or returns to the city.
 * OnStart must run first, because it caches the player's cave subtree and the cooldown controller
 * that the lookups read.
 */
using System;
using System.Collections.Generic;
using System.Text;
using DateTime = System.DateTime;
using TimeSpan = System.TimeSpan;
using UnityEngine;
using UnityEngine.UI;

public class CaveController : XActorBehaviour
{
	private JsonTree m_caveList;
	private JsonTree m_levelInfo;
	private PropController m_propCtrl;
	PropertyCDController m_propertyCdCtrl;

	public JsonTree curlevelInfo { get { return m_levelInfo; } }

	protected override void OnStart()
	{
		base.OnStart();
		m_propCtrl = GlobalManager.main_actor.GetPropController();
		m_caveList = m_propCtrl.GetSubJsonTree("cave");

		m_propertyCdCtrl = GlobalManager.main_actor.GetPropertyCDController();
	}


	public void EnterCaveLevel(JsonTree levelInfo, JsonTree team)
	{
		string cave_id = levelInfo.GetString("cave_id");
		string cave_level_id = levelInfo.GetString("cave_level_id");
		var cave = GetCave(cave_id);
		var caveLevelProp = GetCaveLevel(cave, cave_level_id);
		string error;
		// error is returned as a localization key and is shown through Localization.Get.
		if (!IsCanEnterCaveLevel(cave, caveLevelProp, team, out error))
		{
			UIMgr.instance.ShowMessage(Localization.Get(error));
			return;
		}
		
		JsonTree msg = new JsonTree();
		msg.SetString("cave_id", cave_id);
		msg.SetString("cave_level_id", cave_level_id);
		msg.SetSubJsonTree("team", team);
		GlobalManager.requestMgr.Request("/cave/enter", msg, delegate(string url, JsonTree req, string err, JsonTree data)
		{
			// m_levelInfo is set only after the server accepts the entry; GetTeamHeros and the
			// leave reply read it through curlevelInfo.
			m_levelInfo = levelInfo;
			GlobalManager.instance.StartBattle("cave", JsonTree.Create(
				"scene_name", caveLevelProp.GetString("map"),
				"spawn_group_name", caveLevelProp.GetString("spawn_id"),
				"camera", caveLevelProp.GetStringList("camera"),
				"level_info", levelInfo,
				"max_battle_time", caveLevelProp.GetInt("max_battle_time"),
				"drop_info", data.GetSubJsonTree("drop_info"),
				"a_player", gameObject,
				"on_over", new XEventHandler(RequestLeaveLevel)
			));
		}, true, false);
	}

	public bool IsCanEnterCaveLevel(JsonTree cave, JsonTree caveLevel, JsonTree newTeam, out string error)
	{
		// The checks run in order and the first failure decides the result: activation, then a
		// non-empty team, then a configured spawn group. On success error is "ok".
		error = string.Empty;

		//验证洞窟关卡是否激活
		if (!IsCaveLevelActivated(caveLevel))
		{
			error = "s_cave_level_not_activated";
			return false;
		}

		//检查：阵容上限
		if (newTeam.Count < 1)
		{
			error = "s_no_enough_team_hero";
			return false;
		}

		//检查：刷新配置表
		string spawnID = caveLevel.GetString("spawn_id");
		if (SpawnMgr.IsSpawnNotConfigOrNull(spawnID))
		{
			error = "s_error_no_spawn_monster";
			GlobalManager.LogException(new Exception("cave level id:" + caveLevel.GetString("id") + " not config spawn monster"));
			return false;
		}

		error = "ok";
		return true;
	}

	private void RequestLeaveLevel(XEvent e)
	{
		string result = e.ps.GetString("result");
		JsonTree levelInfo = e.ps.GetSubJsonTree("level_info");
		int deadCount = e.ps.GetInt("dead_count");
		JsonTree msg = new JsonTree();
		msg.SetString("result", result);
		msg.SetString("cave_id", levelInfo.GetString("cave_id"));
		msg.SetString("cave_level_id", levelInfo.GetString("cave_level_id"));
		msg.SetInt("dead_count", deadCount);
		// The battle's over event supplies the result, level info and dead count that are posted
		// to /cave/leave.
		GlobalManager.requestMgr.Request("/cave/leave", msg, this.OnLeaveLevelReturn, true, true);
	}

	private void OnLeaveLevelReturn(string url, JsonTree req, string error, JsonTree msg)
	{
		// On any error the player is told, and is sent back to the city after confirming.
		if (error != "ok")
		{
			UIMgr.instance.ShowOKMessageBox(error, delegate() {
				CityMgr.instance.EnterCity();
			});
			return;
		}

		// A reply flagged repeat_request goes straight back to the city without a result screen.
		if (msg.GetBool("repeat_request"))
		{
			CityMgr.instance.EnterCity();
			return;
		}

		if (req.GetString("result") == "success")
		{
			// The success screen gets the rewards from the reply and the team stored for the cave
			// of the level just played.
			UILevelCombatSuccess.ShowCombatLevelSuccessUI("cave", msg.GetSubJsonTree("rewards"), GetTeam(curlevelInfo.GetString("cave_id")));
		}
		else
		{
			UILevelCombatFail.ShowCombatLevelFail("cave");
		}
	}

	public void UpdateTeam(JsonTree team, string caveID, EventDelegate.Callback cb)
	{
		// A null or empty team is rejected locally and no request is sent; cb runs once the server
		// replies.
		if (team == null || team.Count < 1)
		{
			UIMgr.instance.ShowMessage("s_at_last_select_a_hero");
			return;
		}
		GlobalManager.requestMgr.Request("/cave/updateTeam", JsonTree.Create("team", team, "cave_id", caveID), delegate(string url, JsonTree req, string erro, JsonTree msg)
		{
			if (cb != null)
				cb();
		}, true, false);
	}

	#region Cave

	public JsonTree GetCave(string caveID)
	{
		// The config entry is the base. If the player's cave subtree holds a record for this id,
		// that record is linked to the config through prototype and returned instead; otherwise
		// the bare config entry is returned.
		JsonTree cave = ConfigManager.GetConfig("caves", caveID);
		if (cave == null)
		{
			Debug.LogError("unknown cave, id:" + caveID);
			return null;
		}
		JsonTree caveList = m_caveList.GetSubJsonTree("caves");
		if (caveList != null)
		{
			JsonTree caveProp = caveList.GetSubJsonTree(caveID);
			if (caveProp != null)
			{
				caveProp.prototype = cave;
				return caveProp;
			}
		}
		return cave;
	}

	public JsonTree GetCaveLevel(JsonTree cave, string caveLevelID)
	{
		JsonTree caveLevel = ConfigManager.GetConfig("cave_levels", caveLevelID);
		if (caveLevel == null)
		{
			Debug.LogError("unknown cave level , id:" + caveLevelID);
			return null;
		}

		//返回角色洞窟关卡
		var caveLevels = cave.GetSubJsonTree("levels");
		// Level records are looked up inside whatever GetCave returned, so a bare config cave
		// yields the bare config level.
		if (caveLevels != null)
		{
			JsonTree caveLevelProp = caveLevels.GetSubJsonTree(caveLevelID);
			if (caveLevelProp != null)
			{
				caveLevelProp.prototype = caveLevel;
				return caveLevelProp;
			}
		}
		return caveLevel;
	}
	//返回洞窟的可激活等级
	public int GetCaveActivateLevel(JsonTree cave)
	{
		JsonTree caveLevel = GetFirstCaveLevel(cave);
		return GetCaveLevelActivateLevel(caveLevel);
	}

	public int GetCaveLevelActivateLevel(JsonTree caveLevel)
	{
		return caveLevel.GetInt("activate_level");
	}

	public JsonTree GetFirstCaveLevel(JsonTree cave)
	{
		List<string> caveLevelIDs = cave.GetStringList("level_ids");
		// A cave is judged by its first level, the first id in level_ids; an empty list makes the
		// index throw ArgumentOutOfRangeException.
		return GetCaveLevel(cave, caveLevelIDs[0]);
	}


	public List<JsonTree> GetCaveList()
	{
		List<JsonTree> showCaveList = new List<JsonTree>();
		JsonTree caveCfg = ConfigManager.GetConfig("caves");
		List<string> allCaveList = caveCfg.GetKeys();
		allCaveList.Sort(delegate(string a, string b) {
			// Sorts ascending by sort: for sort values 3 and 1 the comparison gives 2, which puts
			// the first cave after the second.
			return caveCfg.GetSubJsonTree(a).GetInt("sort") - caveCfg.GetSubJsonTree(b).GetInt("sort");
		});
		foreach (var caveID in allCaveList)
		{
			showCaveList.Add(GetCave(caveID));
		}

		return showCaveList;
	}

	public List<JsonTree> GetCaveLevelList(JsonTree cave)
	{
		List<JsonTree> caveLevelList = new List<JsonTree>();
		List<string> caveLevels = cave.GetStringList("level_ids");
		for (int idx = 0; idx < caveLevels.Count; ++idx)
		{
			caveLevelList.Add(GetCaveLevel(cave, caveLevels[idx]));
		}

		return caveLevelList;
	}

	public bool IsCaveActivated(JsonTree cave)
	{
	
		return IsCaveLevelActivated(GetFirstCaveLevel(cave));
	}

	public bool IsCaveLevelActivated(JsonTree caveLevel)
	{	
		// A record with no activate key counts as not activated.
		return caveLevel.GetBool("activate", false);
	}

	public int GetCaveCD(JsonTree cave)
	{
		string cave_id = cave.GetString("id");
		// Cooldowns are kept in PropertyCDController under "cave_cd_" plus the cave id, which
		// returns 0 when no such entry exists or it has run out.
		return m_propertyCdCtrl.GetRemainingSeconds("cave_cd_" + cave_id);
	}

	public JsonTree GetTeam(string cave_id)
	{
		// Teams are read from the player's props at the dotted path cave.team.<cave id>.
		return m_propCtrl.GetSubJsonTree("cave.team." + cave_id);
	}

	//返回洞窟队伍英雄JsonTree列表 按阵型排序
	public List<JsonTree> GetTeamHeros()
	{
		// The team is looked up for the cave in curlevelInfo, so a cave entry must have been
		// accepted first. Team keys are hero UIDs, resolved through the hero controller.
		List<JsonTree> team = new List<JsonTree>();
		var teamInfo = GetTeam(curlevelInfo.GetString("cave_id"));
		if (teamInfo == null)
		{
			return team;
		}

		var heroCtrl = gameObject.GetHeroController();
		foreach (var kvp in teamInfo)
		{
			team.Add(heroCtrl.GetHeroByUID(kvp.Key));
		}
		// Compares HERO_LINEUP_TYPE values, lowest first.
		team.Sort(delegate(JsonTree e1, JsonTree e2) {
			HERO_LINEUP_TYPE t1 = HeroController.GetHeroLineUpType(e1);
			HERO_LINEUP_TYPE t2 = HeroController.GetHeroLineUpType(e2);
			return t1.CompareTo(t2);
		});

		return team;
	}

	public int GetTeamCombatPower()
	{
		List<JsonTree> teamHeros = GetTeamHeros();
		int combatPower = 0;
		foreach(var hero in teamHeros)
		{
			// A missing or empty team sums to 0.
			combatPower += HeroController.GetCombatPower(hero);
		}
		return combatPower;
	}

	#endregion
}
