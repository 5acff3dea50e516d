using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// A battle (GlobalManager.StartBattle): the heroes ("heros") of player a (camp "1") and player b
/// (camp "2", or else the monsters of "spawn_group_name") stand on the grid by formation, and
/// once all are ready each goes from Alert through its behaviour states, thinking every frame.
/// When one side has no unit standing (or "max_battle_time" has passed, which b wins), the
/// winners play Happy and end in CombatOver; then the battle is cleared (Clear) and calls its
/// "on_over" with the winner, a's "result", the "level_info" and a's "dead_count". The battle's
/// "seed" drives every random number of the fight.
/// </summary>
public class BattleState : MonoBehaviour
{
	const float maxOverTime = 5;

	public string battleType;
	public uint combatSeed;
	public FormationController aPlayerFormation;
	public FormationController bPlayerFormation;

	JsonTree m_ps;
	GameObject m_aPlayer;
	GameObject m_bPlayer;
	GameObject m_winner;
	List<GameObject> m_corpses = new List<GameObject>();
	bool m_started;
	bool m_over;
	bool m_finished;
	float m_startTime;
	float m_overTime;

	public void Init(string battleType, JsonTree ps)
	{
		this.battleType = battleType;
		m_ps = ps;
		object seed = ps.GetObject("seed");
		combatSeed = seed != null ? Convert.ToUInt32(seed) : (uint)DateTime.UtcNow.Ticks;
		GlobalManager.combatRandom = new CombatRandom(combatSeed);
		UnityEngine.Random.seed = (int)combatSeed;
		GridManager.instance = new GridManager();
		CombatVerifyMgr.instance.Clear();

		m_aPlayer = ps.GetObject("a_player") as GameObject;
		m_bPlayer = ps.GetObject("b_player") as GameObject ?? SpawnMgr.CreateSpawnActor(ps.GetString("spawn_group_name"));
		aPlayerFormation = Deploy(m_aPlayer, "1");
		m_aHeroCount = aPlayerFormation.Count();
		bPlayerFormation = Deploy(m_bPlayer, "2");
		GlobalManager.instance.eventService.SetEventListener("request_relive", this, OnRequestRelive);
		Debug.Log("battle " + battleType + " (seed " + combatSeed + "): " + Names(aPlayerFormation) + " against " + Names(bPlayerFormation));
	}

	FormationController Deploy(GameObject player, string camp)
	{
		FormationController formation = player.GetFormationController();
		formation.Clear();
		List<JsonTree> heros = new List<JsonTree>();
		foreach (var kv in FightingHeros(player))
		{
			JsonTree hero = ((JsonTree)kv.Value).Clone();
			// A hero's "hp" is its stat, as "atk" and "def" are, not the unit's hp: it enters with full hp.
			hero.Remove("hp");
			if (hero.GetString("uid") == null) hero.SetString("uid", kv.Key);
			hero.SetString("camp", camp);
			hero.prototype = ConfigManager.GetConfig("object", hero.GetString("id"));
			heros.Add(hero);
		}
		FormationController.SortHeros(heros);
		Dictionary<int, int> inRow = new Dictionary<int, int>();
		Quaternion facing = Quaternion.LookRotation(camp == "1" ? Vector3.forward : Vector3.back);
		foreach (JsonTree hero in heros)
		{
			int row = hero.GetInt("formation_row");
			int index;
			inRow.TryGetValue(row, out index);
			inRow[row] = index + 1;
			GameObject unit = ObjectBuilder.instance.CreateXObject(hero, GridManager.instance.GetFormationPosition(camp, row, index), facing);
			if (unit == null) continue;
			formation.AddHero(unit);
			unit.GetEventController().SetEventListener("die", null, OnDie);
			GridManager.instance.SetStandPos(unit);
		}
		return formation;
	}

	static string Names(FormationController formation)
	{
		return string.Join(", ", formation.Select(u => u.name).ToArray());
	}

	/// <summary>
	/// The units of both sides that are still there (a side's summons included).
	/// </summary>
	List<GameObject> units
	{
		get { return aPlayerFormation.Concat(bPlayerFormation).Where(u => u != null).ToList(); }
	}

	void Update()
	{
		if (m_finished) return;
		List<GameObject> all = units;
		if (!m_started)
		{
			if (all.Any(u => u.GetBehaviorController().currentState == null)) return;
			m_started = true;
			m_startTime = Time.time;
			Debug.Log("fight!");
			foreach (GameObject unit in all) Wake(unit);
			return;
		}
		if (m_over && (Time.time >= m_overTime || all.All(u => u.IsDead() || u.GetBehaviorController().currentStateName == "CombatOver")))
		{
			Finish();
			return;
		}
		foreach (GameObject unit in all)
		{
			if (unit != null) unit.GetBehaviorController().Think();
		}
		if (m_over) return;
		bool aStands = Stands(aPlayerFormation);
		bool bStands = Stands(bPlayerFormation);
		float maxTime = m_ps.GetFloat("max_battle_time");
		if (aStands && bStands && !(maxTime > 0 && Time.time - m_startTime > maxTime)) return;
		Over(aStands && !bStands ? m_aPlayer : m_bPlayer);
	}

	/// <summary>
	/// A unit with a "sleep_alert_radius" sleeps until an enemy comes that near; the others go to
	/// Alert.
	/// </summary>
	void Wake(GameObject unit)
	{
		float radius = unit.GetPropController().GetFloat("sleep_alert_radius");
		if (radius <= 0)
		{
			unit.GetBehaviorController().Alert();
			return;
		}
		unit.GetBehaviorController().GotoState("Sleep");
		GameObject alerter = new GameObject("alerter of " + unit.name);
		alerter.transform.parent = transform;
		alerter.transform.position = unit.GetPosition();
		SphereCollider trigger = alerter.AddComponent<SphereCollider>();
		trigger.isTrigger = true;
		trigger.radius = radius;
		alerter.AddComponent<SleepAlerter>().alerter_object = unit;
	}

	static bool Stands(FormationController formation)
	{
		return formation.Any(u => u != null && (!u.IsDead() || u.GetPropController().GetBool("can_relive")));
	}

	void Over(GameObject winner)
	{
		m_over = true;
		m_winner = winner;
		m_overTime = Time.time + maxOverTime;
		Debug.Log("battle over after " + (Time.time - m_startTime).ToString("0.0") + " s: " + winner.name + " wins");
		foreach (GameObject unit in units)
		{
			if (!unit.IsDead()) unit.GetBehaviorController().GotoState(GetMasterPlayer(unit) == winner ? "Happy" : "CombatOver");
		}
	}

	void Finish()
	{
		m_finished = true;
		int deadCount = aPlayerFormation.Take(m_aHeroCount).Count(u => u == null || u.IsDead());
		Clear();
		XEventHandler onOver = m_ps.GetObject("on_over") as XEventHandler;
		if (onOver != null) onOver(XEvent.Create("battle_over", "winner", m_winner, "battle_type", battleType,
			"result", m_winner == m_aPlayer ? "success" : "fail", "level_info", m_ps.GetSubJsonTree("level_info"), "dead_count", deadCount));
	}

	/// <summary>
	/// Ends the battle at once, without "on_over": its units, corpses, alerters, attack objects and
	/// b's spawn actor go with it.
	/// </summary>
	public void Clear()
	{
		if (m_ps.GetObject("b_player") == null) Destroy(m_bPlayer);
		GlobalManager.instance.eventService.RemoveEventListener(this);
		foreach (GameObject unit in units.Concat(m_corpses))
		{
			unit.SetActive(false);
			Destroy(unit);
		}
		aPlayerFormation.Clear();
		bPlayerFormation.Clear();
		m_corpses.Clear();
		gameObject.SetActive(false);
		Destroy(gameObject);
	}

	public GameObject GetAPlayer()
	{
		return m_aPlayer;
	}

	/// <summary>
	/// The player a unit fights for, by its camp.
	/// </summary>
	public GameObject GetMasterPlayer(GameObject go)
	{
		return go.GetCombatController().camp == "1" ? m_aPlayer : m_bPlayer;
	}

	public void OnDie(XEvent e)
	{
		GameObject unit = e.ps.GetObject("gameObject") as GameObject;
		GameObject killer = e.ps.GetObject("killer") as GameObject;
		Debug.Log(unit.name + " dies" + (killer != null ? ", killed by " + killer.name : ""));
	}

	void OnRequestRelive(XEvent e)
	{
		GameObject unit = e.ps.GetObject("gameObject") as GameObject;
		if (!m_over && unit.GetBehaviorController().GotoState("Relive")) Debug.Log(unit.name + " will relive");
	}

	public void CreateCorpse(Vector3 pos)
	{
		GameObject corpse = new GameObject("corpse");
		corpse.transform.position = pos;
		m_corpses.Add(corpse);
	}

	public void DestroyCorpse(GameObject corpse)
	{
		m_corpses.Remove(corpse);
		Destroy(corpse);
	}

	public GameObject FindEnemy(GameObject self, float radius)
	{
		string camp = self.GetCombatController().camp;
		GameObject best = null;
		float bestSqr = radius * radius;
		foreach (GameObject unit in units)
		{
			if (unit.GetCombatController().camp == camp || !unit.IsTrackable()) continue;
			float sqr = GridManager.SqrDistanceXZ(self.GetPosition(), unit.GetPosition());
			if (best == null ? sqr <= bestSqr : sqr < bestSqr)
			{
				best = unit;
				bestSqr = sqr;
			}
		}
		return best;
	}

	/// <summary>
	/// The units (or corpses) targetCamp names, seen from camp: for enemies and allies, the
	/// living that may be aimed at.
	/// </summary>
	IEnumerable<GameObject> Candidates(TARGET_CAMP targetCamp, string camp)
	{
		if (targetCamp == TARGET_CAMP.CORPSE) return m_corpses.Where(c => c != null).ToList();
		return units.Where(u => u.IsTrackable() && (targetCamp == TARGET_CAMP.ENEMY_AND_SELF_TREAM
			|| (u.GetCombatController().camp == camp) == (targetCamp == TARGET_CAMP.MY_TREAM)));
	}

	public List<GameObject> FindXObjects(FindParam p)
	{
		Vector3 dir = GlobalManager.GetAttackDirection(p.attackerPos, p.refPos, p.attackerCamp);
		List<GameObject> found = new List<GameObject>();
		foreach (GameObject unit in Candidates(p.targetCamp, p.attackerCamp))
		{
			if (unit == p.self && !p.includeSelf) continue;
			if (p.formationTypes != null && p.formationTypes.Count > 0 && !p.formationTypes.Contains(unit.GetPropController().GetInt("formation_row"))) continue;
			int row = GridManager.instance.GetRowNumber(p.refPos, unit.GetPosition(), dir);
			if (p.far > 0 && (row < p.near || row > p.far)) continue;
			found.Add(unit);
		}
		if (p.filter == TARGET_FILTER_TYPE.CLOSET) found = found.OrderBy(u => GridManager.SqrDistanceXZ(p.attackerPos, u.GetPosition())).ToList();
		if (p.filter == TARGET_FILTER_TYPE.FARTHEST) found = found.OrderByDescending(u => GridManager.SqrDistanceXZ(p.attackerPos, u.GetPosition())).ToList();
		if (p.num > 0 && found.Count > p.num) found.RemoveRange(p.num, found.Count - p.num);
		return found;
	}

	/// <summary>
	/// The units (or corpses) of targetCamp from radiusMin to radiusMax rows either way from pos
	/// (pos's own row being row 1), within columns columns of it when that is above 0, but self.
	/// </summary>
	public List<GameObject> FindXObjectsByLineMode(string camp, TARGET_CAMP targetCamp, Vector3 pos, int radiusMin, int radiusMax, int columns, Predicate<GameObject> filter, int maxCount, GameObject self)
	{
		List<GameObject> found = new List<GameObject>();
		int px, pz, ux, uz;
		GridManager.instance.GetGridXZ(pos, out px, out pz);
		foreach (GameObject unit in Candidates(targetCamp, camp))
		{
			GridManager.instance.GetGridXZ(unit.GetPosition(), out ux, out uz);
			int row = Mathf.Abs(uz - pz) + 1;
			if (unit == self || row < radiusMin || row > radiusMax) continue;
			if (columns > 0 && Mathf.Abs(ux - px) + 1 > columns) continue;
			if (filter != null && !filter(unit)) continue;
			found.Add(unit);
			if (maxCount > 0 && found.Count >= maxCount) break;
		}
		return found;
	}

	// ---- account battles: arena, cave and mainline ----

	int m_aHeroCount;

	/// <summary>
	/// The heroes a player fights with: its "heros", or else those of its "hero" in the team it
	/// keeps for this battle: an arena opponent's defence team, the main actor's arena or mainline
	/// team, or its team for the cave of the level.
	/// </summary>
	JsonTree FightingHeros(GameObject player)
	{
		PropController props = player.GetPropController();
		JsonTree heros = props.GetSubJsonTree("heros");
		if (heros != null) return heros;
		string team = player != GlobalManager.main_actor ? "arena.defense_team"
			: battleType == "cave" ? "cave.team." + m_ps.GetString("level_info.cave_id") : battleType + ".team";
		heros = new JsonTree();
		foreach (var kv in props.GetSubJsonTree(team) ?? new JsonTree())
		{
			JsonTree hero = props.GetSubJsonTree("hero." + kv.Key);
			if (hero != null) heros.SetSubJsonTree(kv.Key, hero);
		}
		return heros;
	}
}
