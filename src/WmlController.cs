using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The world-map league (WML) of the main actor: its state is the player's "wml" properties
/// (attack "team" and "hero_state", "targets" by id with "in_attack" and "cd_end", "combat_count"
/// by team uid, "fragments", "temp_fragments", the league requests received "leagues_request"
/// and sent "my_leagues_request", the reports "revenged" and "power_taken", and the ranks) and
/// the top-level "wml_power"; its actions are requests to the server, whose replies bring the
/// changed properties.
/// </summary>
public class WmlController : XActorBehaviour
{
	PropController props
	{
		get { return gameObject.GetPropController(); }
	}

	JsonTree Tree(string key)
	{
		return props.GetSubJsonTree(key) ?? new JsonTree();
	}

	public JsonTree team
	{
		get { return Tree("wml.team"); }
	}

	public JsonTree heroState
	{
		get { return Tree("wml.hero_state"); }
	}

	/// <summary>
	/// The fragments won from the teams of the target under attack, by team uid.
	/// </summary>
	public JsonTree tempFragments
	{
		get { return Tree("wml.temp_fragments"); }
	}

	public JsonTree leaguesRequest
	{
		get { return Tree("wml.leagues_request"); }
	}

	public JsonTree myLeaguesRequest
	{
		get { return Tree("wml.my_leagues_request"); }
	}

	// ---- ranks ----

	public string wmTwRankDesc
	{
		get { return RankDesc("s_wml_wm_tw_rank_desc", "wml.wm_tw_rank", LocalizationMgr.FormatNumber(props.GetFloat("wml.wm_tw"))); }
	}

	public string nationWmTwRankDesc
	{
		get { return RankDesc("s_wml_nation_wm_tw_rank_desc", "wml.nation_wm_tw_rank", NationMgr.instance.GetNationName(props.GetString("nation_id"))); }
	}

	public string yjFragmentRankDesc
	{
		get { return RankDesc("s_wml_yj_fragment_rank_desc", "wml.yj_fragment_rank", Tree("wml.fragments").GetIDCountObjCount()); }
	}

	/// <summary>
	/// The text of key with the rank at rankKey ("not ranked" for none) and value.
	/// </summary>
	string RankDesc(string key, string rankKey, object value)
	{
		int rank = props.GetInt(rankKey);
		string rankText = rank > 0 ? rank.ToString() : Localization.Get("s_wml_no_rank");
		return string.Format(Localization.Get(key), rankText, value);
	}

	// ---- targets ----

	public bool IsTargetInAttack(string targetID)
	{
		return props.GetBool("wml.targets." + targetID + ".in_attack");
	}

	public bool IsTargetInCD(string targetID)
	{
		return Tree("wml.targets." + targetID).GetTime("cd_end", DateTime.MinValue) > GlobalManager.serverUTCTime;
	}

	/// <summary>
	/// How many times the player has fought the team of this player (a target or its league).
	/// </summary>
	public int GetCombatCount(JsonTree target)
	{
		return props.GetInt("wml.combat_count." + target.GetString("uid"));
	}

	/// <summary>
	/// How many of these fragments a win takes: misc "wml_take_fragment_count" plus the nation's
	/// bonus, at most all of them.
	/// </summary>
	public int GetFragmentCount(JsonTree fragments)
	{
		int canTake = ConfigManager.misc.GetInt("wml_take_fragment_count") + gameObject.GetNationCotroller().wmlFragmentCount;
		return Math.Min(fragments.GetIDCountObjCount(), canTake);
	}

	public string GetWmNationName(JsonTree target)
	{
		return GetWmNationName(target.GetString("nation_id"), target.GetBool("is_robot"));
	}

	/// <summary>
	/// Robots belong to the yijie, whatever their nation.
	/// </summary>
	public string GetWmNationName(string nationID, bool isRobot)
	{
		return isRobot ? Localization.Get("s_nation_yijie") : NationMgr.instance.GetNationName(nationID);
	}

	public void AbandonTarget(string targetID, EventDelegate.Callback cb)
	{
		Request("wml/abandonTarget", JsonTree.Create("target_id", targetID), cb);
	}

	public void InLeagueWithTarget(string targetID, EventDelegate.Callback cb)
	{
		Request("wml/inLeague", JsonTree.Create("target_id", targetID), cb);
	}

	// ---- league requests received ----

	public void AgreeInLeagueWithTarget(string targetUID, EventDelegate.Callback cb)
	{
		AnswerLeagueRequest("wml/agreeInLeague", targetUID, cb);
	}

	public void RefuseInLeagueWithTarget(string targetUID, EventDelegate.Callback cb)
	{
		AnswerLeagueRequest("wml/refuseInLeague", targetUID, cb);
	}

	/// <summary>
	/// An answered request leaves the requests received.
	/// </summary>
	void AnswerLeagueRequest(string url, string targetUID, EventDelegate.Callback cb)
	{
		Request(url, JsonTree.Create("target_uid", targetUID), delegate()
		{
			if (leaguesRequest.Remove(targetUID)) props.FirePropertyChangeEvent("wml.leagues_request");
			if (cb != null) cb();
		});
	}

	// ---- reports ----

	/// <summary>
	/// A report of a win against the player by another player (not a robot), not itself a
	/// revenge, not yet revenged, that took at least misc "wml_revenge_fragment_count" fragments.
	/// </summary>
	public bool IsCanRevenge(JsonTree record)
	{
		JsonTree fragments = record.GetSubJsonTree("fragments") ?? new JsonTree();
		return IsLostTo(record) && !record.GetBool("is_revenge") && !record.GetBool("a_is_robot")
			&& !props.GetBool("wml.revenged." + record.GetString("uid"))
			&& fragments.GetIDCountObjCount() >= ConfigManager.misc.GetInt("wml_revenge_fragment_count");
	}

	/// <summary>
	/// A report of a win against the player whose WML power was not taken yet, while the
	/// player's "wml_power" is below misc "max_wml_power".
	/// </summary>
	public bool IsCanTakeWmlPower(JsonTree record)
	{
		return IsLostTo(record) && !props.GetBool("wml.power_taken." + record.GetString("uid"))
			&& props.GetInt("wml_power") < ConfigManager.misc.GetInt("max_wml_power");
	}

	bool IsLostTo(JsonTree record)
	{
		return record.GetString("result") == "success" && record.GetString("a_uid") != props.GetString("uid");
	}

	public void Revenge(JsonTree record, EventDelegate.Callback cb)
	{
		if (IsCanRevenge(record)) Request("wml/revenge", JsonTree.Create("record_uid", record.GetString("uid")), cb);
	}

	public void TakeWmlPower(JsonTree record, EventDelegate.Callback cb)
	{
		if (IsCanTakeWmlPower(record)) Request("wml/takeWmlPower", JsonTree.Create("record_uid", record.GetString("uid")), cb);
	}

	// ---- combat ----

	GameObject m_attacker;
	GameObject m_opponent;
	string m_targetID;
	string m_teamUID;

	/// <summary>
	/// Fights the team of the player teamUID (the target or one of its league) with the heroes
	/// of team, as the arena does: "wml/startCombat" answers with the opponent ("b_player",
	/// its "heros" to fight) and the battle's "seed"; at the battle's end "wml/endCombat" tells
	/// the result, and the game goes back to the city.
	/// </summary>
	public void StartCombat(JsonTree team, string targetID, string teamUID)
	{
		m_targetID = targetID;
		m_teamUID = teamUID;
		JsonTree req = JsonTree.Create("team", team, "target_id", targetID, "uid", teamUID);
		GlobalManager.requestMgr.Request("wml/startCombat", req, delegate(string url, JsonTree rq, string error, JsonTree res)
		{
			JsonTree heros = new JsonTree();
			foreach (KeyValuePair<string, object> kv in team)
			{
				JsonTree hero = props.GetSubJsonTree("hero." + kv.Key);
				if (hero != null) heros.SetSubJsonTree(kv.Key, hero.Clone());
			}
			if (m_attacker) Destroy(m_attacker);
			if (m_opponent) Destroy(m_opponent);
			m_attacker = ObjectBuilder.CreateEmptyActor(ACTOR_LIFE.DONT_DELETE, JsonTree.Create("name", props.GetString("name"), "heros", heros));
			m_opponent = ObjectBuilder.CreateEmptyActor(ACTOR_LIFE.DONT_DELETE, res.GetSubJsonTree("b_player") ?? new JsonTree());
			GlobalManager.instance.StartBattle("wml", JsonTree.Create(
				"a_player", m_attacker,
				"b_player", m_opponent,
				"seed", res.GetObject("seed"),
				"max_battle_time", ConfigManager.misc.GetInt("wml_max_battle_time"),
				"on_over", new XEventHandler(OnCombatOver)));
		});
	}

	void OnCombatOver(XEvent ev)
	{
		string result = ev.ps.GetObject("winner") as GameObject == m_attacker ? "success" : "fail";
		JsonTree req = JsonTree.Create("result", result, "seed", GlobalManager.instance.currentBattleState.combatSeed,
			"target_id", m_targetID, "uid", m_teamUID, "seq", CombatVerifyMgr.instance.GetCombatSequence());
		GlobalManager.requestMgr.Request("wml/endCombat", req, delegate(string url, JsonTree rq, string error, JsonTree res)
		{
			Destroy(m_attacker);
			Destroy(m_opponent);
			CityMgr.instance.EnterCity();
			UIMgr.instance.ShowMessage(error != "ok" ? error : "s_wml_combat_" + result);
		}, true, true);
	}

	void Request(string url, JsonTree req, EventDelegate.Callback cb)
	{
		GlobalManager.requestMgr.Request(url, req, delegate(string u, JsonTree rq, string error, JsonTree res)
		{
			if (cb != null) cb();
		});
	}
}
