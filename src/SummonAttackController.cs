/*
 * Carries out a summon skill. It plays the configured visual effects, then after summon_delay
 * spawns one monster per spot, and when the target type is not spot-based those spots come from
 * the living targets' positions. Each spawned monster is set up as a totem or a normal summon and
 * reported to combat verification. It is also added to the master player's formation and given a
 * die listener. CreateSummonMonster builds the monster's JSON from the summoner's stats scaled by
 * summon_prop_percent and passes the setup callback on to ObjectBuilder. PlayFx schedules each
 * execute_fx entry on its own timer.
 */
using UnityEngine;
using System;
///////////// 召唤物类攻击控制类 ////////////////
public class SummonAttackController : AttackController
{
	public SummonAttackController() : base()
	{
		//攻击被中断后，要立即释放
		m_isCanBroken = true;
	}
	// 开始攻击
	public override void StartAttack()
	{
		// With a dead attacker nothing runs, not even the base StartAttack.
		if (IsAttackerDead())
			return;

		JsonTree skillProp = attackCxt.skillProp;
		string exType = skillProp.GetString("execute_type");
		JsonTree attackerNakedNcp = attackCxt.attackerNakedNcp;
		var targets = attackCxt.targets;
		var spots = attackCxt.spots;
		var targetType = skillProp.GetEnum<TARGET_TYPE>("target_type");
		base.StartAttack();
		// 播放攻击的图像效果
		PlayFx();

		GameObject attacker = attackCxt.attacker;
		var propController = attacker.GetPropController();

		float delay = skillProp.GetFloat("summon_delay");
		//攻击浮动
		float propPercent = skillProp.GetFloat("summon_prop_percent", 0.1f);
		string summonType = skillProp.GetString("summon_type");

		DelayCall(delay, (XEvent e) =>
		{
			// Checked again because the attacker may have died during the summon delay.
			if (IsAttackerDead())
				return;

			var masterPlayer = GlobalManager.instance.currentBattleState.GetMasterPlayer(attacker);
			string monsterID = skillProp.GetString("summon_monster_id");

			//为了支持目标类型，先算坐标
			if (targetType != TARGET_TYPE.RANDOM_SPOT_AROUND_MYSELF &&
				targetType != TARGET_TYPE.RANGE_SPOTS)
			{
				// For target-based types the spots list must start empty; target positions are
				// appended to the context's own list, skipping targets that are null or not
				// activated.
				GlobalManager.Assert(spots.Count == 0);
				foreach (var target in targets)
				{
					if (!target.IsNullOrNotActivate())
						spots.Add(target.GetPosition());
				}
			}
			// One summon per spot, so an empty list summons nothing.
			foreach (var pos in spots)
			{
				CreateSummonMonster(attacker, attackCxt.skillProp, pos, monsterID, delegate(GameObject go)
				{
					// If creation produced no object, nothing is registered.
					if (go == null)
						return;

					// Chosen by the skill's summon_type. An unknown type logs and returns early,
					// so that monster stays out of the formation, gets no die listener and is not
					// reported.
					if (summonType == "shenlingjian")
					{
						var totem = go.CheckAddComponent<TotemController>();
						totem.Init(attacker, skillProp);
					}
					else if (summonType == "normal")
					{
						var summoner = go.CheckAddComponent<SummonMonsterController>();
						summoner.Init(attacker, skillProp);
						go.GetBehaviorController().Alert();

					}
					else
					{
						GlobalManager.LogException(new Exception("unknown summon type"));
						return;
					}
					var prop = go.GetPropController();
					string uid = prop.GetString("uid");
					//上传召唤物技能
					CombatVerifyMgr.instance.PushCombatSummonSkill(attackCxt.attackerUID, skillProp.GetString("id"), uid);

					masterPlayer.GetFormationController().AddHero(go);

					// Routes the summon's death to the battle state's OnDie handler.
					go.GetEventController().SetEventListener("die", null, GlobalManager.instance.currentBattleState.OnDie);

				});
			}
		});
	}

	/// <summary>
	/// Builds the summon from the summoner's current stats. Level is copied as it stands, and hp is
	/// the summoner's hp times summon_prop_percent (default 0.1), converted with Convert.ToInt32:
	/// hp 1000 gives 100.
	/// </summary>
	public static void CreateSummonMonster(GameObject summoner, JsonTree skillProp, Vector3 pos, string summonMonsterID, ObjectBuilder.XOBJECT_CREATE_CB cb)
	{

		//生成1个召唤怪
		GameObject masterPlayer = GlobalManager.instance.currentBattleState.GetMasterPlayer(summoner);
		PropController propController = summoner.GetPropController();
		CombatController combatController = summoner.GetCombatController();

		//初始化召唤怪属性：等级，生命，攻击
		int monsterLevel = propController.GetInt("level");
		JsonTree attackerNakedNcp = combatController.GetNakedCp();
		string camp = combatController.camp;

		//攻击浮动
		float propPercent = skillProp.GetFloat("summon_prop_percent", 0.1f);

		JsonTree monsterConfig = ConfigManager.GetConfig("object", summonMonsterID);
		string summonType = monsterConfig.GetString("summon_type");

		int skillLevel = skillProp.GetInt("level");

		//设置召唤怪属性
		JsonTree child = new JsonTree();
		child.SetInt("level", monsterLevel);
		child.SetInt("hp", Convert.ToInt32(propController.GetInt("hp") * propPercent));
		JsonTree nakedProp = new JsonTree();
		// Starts from the summoner's naked combat properties through AddNumberic, then overwrites
		// attack, both defenses and max_hp with scaled values; other keys are not scaled here.
		nakedProp.AddNumberic(attackerNakedNcp, true);
		nakedProp.SetFloat("attack", attackerNakedNcp.GetFloat("attack") * propPercent);
		nakedProp.SetFloat("physical_defense", attackerNakedNcp.GetFloat("physical_defense") * propPercent);
		nakedProp.SetFloat("magical_defense", attackerNakedNcp.GetFloat("magical_defense") * propPercent);
		nakedProp.SetFloat("max_hp", attackerNakedNcp.GetFloat("max_hp") * propPercent);
		child.SetSubJsonTree("n_cp", nakedProp);
		child.SetString("camp", camp);
		child.SetString("id", summonMonsterID);
		child.SetBool("is_summon", true);
		//召唤小兵需要记录召唤者
		child.SetObject("summoner", summoner);

		//设置召唤怪的技能等级
		JsonTree skills = new JsonTree();
		JsonTree confSkills = monsterConfig.GetSubJsonTree("skill");
		// Every skill key in the monster config gets an entry at the summoning skill's own level
		// and marked usable, whatever levels the config lists.
		foreach (var pair in confSkills)
		{
			skills.SetSubJsonTree(pair.Key, JsonTree.Create("skill_id", pair.Key, "level", skillLevel, "usable", true));
		}
		child.SetSubJsonTree("skill", skills);

		//创建对象
		ObjectBuilder.instance.CreateXObjectAndCallback(masterPlayer, child, pos, summoner.GetOrientation(), cb);
	}

	// 播放图像效果
	private void PlayFx()
	{
		JsonTree skillProp = attackCxt.skillProp;
		JsonTree executeFxCf = skillProp.GetSubJsonTree("execute_fx");
		var targets = attackCxt.targets;
		var attacker = attackCxt.attacker;
		var spots = attackCxt.spots;
		foreach (var pair in executeFxCf)
		{
			JsonTree fxCf = pair.Value as JsonTree;
			string fxID = fxCf.GetString("id");
			float delayBegin = fxCf.GetFloat("begin_time");
			float intervalTime = fxCf.GetFloat("interval");
			FX_TARGET_TYPE fxTargetType = fxCf.GetEnum<FX_TARGET_TYPE>("target_type");
			switch (fxTargetType)
			{
				case FX_TARGET_TYPE.TARGET:
					{
						for (int j = 0; j < targets.Count; ++j)
						{
							// Copied into a local so each delayed lambda captures its own target.
							GameObject target = targets[j];
							DelayCall(delayBegin + intervalTime * j, (XEvent e) =>
							{
								// Attached fx skip dead targets, while TARGET_POINT below checks
								// only for null and still plays at a dead target's position.
								if (target != null && !target.IsDead())
									target.GetAvatarController().AddFX(attacker, fxID);
							});
						}
					}
					break;
				case FX_TARGET_TYPE.TARGET_POINT:
					{
						for (int j = 0; j < targets.Count; ++j)
						{
							GameObject target = targets[j];
							DelayCall(delayBegin + intervalTime * j, (XEvent e) =>
							{
								if (target != null)
								{
									JsonTree param = JsonTree.AllocateJsonTree();
									param.SetString("fx_id", fxID);
									param.SetObject("src_pos", target.GetPosition());
									param.SetObject("sender", attacker);
									ObjectBuilder.CreateFxEffect(param);
								}
							});
						}
					}
					break;
				case FX_TARGET_TYPE.AREA_FRONT:
				case FX_TARGET_TYPE.AREA_CENTER:
				case FX_TARGET_TYPE.AREA_FAR:
					{
						// Area types play once at a precomputed context position and ignore the
						// interval.
						Vector3 pos;
						if (fxTargetType == FX_TARGET_TYPE.AREA_FRONT)
						{
							pos = attackCxt.areaFront;
						}
						else if (fxTargetType == FX_TARGET_TYPE.AREA_CENTER)
						{
							pos = attackCxt.areaCenter;
						}
						else
						{
							pos = attackCxt.areaFar;
						}

						DelayCall(delayBegin, (XEvent e) =>
						{
							JsonTree param = JsonTree.AllocateJsonTree();
							param.SetString("fx_id", fxID);
							param.SetObject("src_pos", pos);
							param.SetObject("sender", attacker);
							ObjectBuilder.CreateFxEffect(param);
						});

					}
					break;
				case FX_TARGET_TYPE.AREA_SELECTED_POINT:

					// Reads spots when PlayFx is called from StartAttack, ahead of the summon
					// delay, so target positions appended in that callback are not part of this
					// loop.
					for (int j = 0; j < spots.Count; ++j)
					{
						var spot = spots[j];
						DelayCall(delayBegin + intervalTime * j, (XEvent e) =>
						{
							JsonTree param = JsonTree.AllocateJsonTree();
							param.SetString("fx_id", fxID);
							param.SetObject("src_pos", spot);
							param.SetObject("sender", attacker);
							ObjectBuilder.CreateFxEffect(param);
						});
					}
					break;
				case FX_TARGET_TYPE.SELF:
					{
						DelayCall(delayBegin, (XEvent e) =>
						{
							// Plays on the attacker only if it is still alive when the delay ends.
							if (attacker != null && !attacker.IsDead())
								attacker.GetAvatarController().AddFX(attacker, fxID);
						});
					}
					break;
			}

		}
	}
}
