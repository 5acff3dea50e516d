/*
 * Turns a JsonTree of effect parameters into an XEffect and attaches it to a target. CreateEffect
 * reads "effect_type" and looks it up in a static table of factory delegates, built once in the
 * static constructor. Behavior-style types share CreateBehaviorEffect, while each other type
 * constructs its own effect class. The AddXObjectEffect overloads pack attacker and skill data
 * into a fresh JsonTree, call CreateEffect and hand the result to the target's EffectController.
 * IsBufEffect and IsBatiImmunityEffect classify an effect id from config, recursing through
 * Composite effects.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class EffectBuilder {
	/// <summary>
	/// Maps an "effect_type" string to the delegate that builds it. It is filled once by the static
	/// constructor and only read afterwards. Keys use the default string comparison, so a config
	/// type must match a key exactly, including case.
	/// </summary>
	private static Dictionary<string, CreateEffectMethod> s_createFuncs;

	public EffectBuilder() {
	}

	/// <summary>
	/// Runs once, before the class is first used. Every behavior key below points at the same
	/// CreateBehaviorEffect method, so those types differ only in the data carried in ps, not in
	/// the class created.
	/// </summary>
	static EffectBuilder() {
		s_createFuncs = new Dictionary<string, CreateEffectMethod>();
		s_createFuncs["LeanBack"] = new CreateEffectMethod (CreateBehaviorEffect);
		s_createFuncs["LeanBackAndDizzy"] = new CreateEffectMethod (CreateBehaviorEffect);
		s_createFuncs["HitBack"] = new CreateEffectMethod (CreateBehaviorEffect);
		s_createFuncs["Dizzy"] = new CreateEffectMethod (CreateBehaviorEffect);
		s_createFuncs["Bounce"] = new CreateEffectMethod (CreateBehaviorEffect);
		s_createFuncs["Frozen"] = new CreateEffectMethod (CreateBehaviorEffect);
		s_createFuncs["Charge"] = new CreateEffectMethod (CreateBehaviorEffect);
		s_createFuncs["Hidden"] = new CreateEffectMethod (CreateBehaviorEffect);
		s_createFuncs["HitFly"] = new CreateEffectMethod (CreateBehaviorEffect);
		s_createFuncs["Nightmare"] = new CreateEffectMethod (CreateBehaviorEffect);
		s_createFuncs["TongXinYiTi"] = new CreateEffectMethod (CreateBehaviorEffect);
		s_createFuncs["JingShiYiBang"] = new CreateEffectMethod (CreateBehaviorEffect);
		s_createFuncs["CircleMove"] = new CreateEffectMethod (CreateBehaviorEffect);

		// Each remaining type gets a lambda that constructs its own effect class directly from ps.
		// No master check is made beyond the one CreateEffect has already done.
		s_createFuncs["Kill_Percent"] = (ps) => { return new KillPercentEffect(ps); };
		s_createFuncs["StealNumeric"] = (ps) => { return new StealNumericEffect(ps); };
		s_createFuncs["ObjectNumeric"] = (ps) => { return new ObjectNumericEffect(ps); };
		s_createFuncs["Curse"] = (ps) => { return new CurseEffect(ps); };
		s_createFuncs["Heal"] = (ps) => { return new HealEffect(ps); };
		s_createFuncs["Scale"] = (ps) => { return new ScaleEffect(ps); };
		s_createFuncs["DamageDecrease"] = (ps) => { return new DamageDecreaseEffect(ps); };
		s_createFuncs["DamageMulti"] = (ps) => { return new DamageMultiEffect(ps); };
		s_createFuncs["ColliderDamage"] = (ps) => { return new ColliderDamageEffect(ps); };
		s_createFuncs["DamagePercentDecrease"] = (ps) => { return new DamagePercentDecreaseEffect(ps); };
		s_createFuncs["DamageGenerator"] = (ps) => { return new DamageGenerateEffect(ps); };
		s_createFuncs["ForbidSkill"] = (ps) => { return new ForbidSkillEffect(ps); };
		s_createFuncs["Thorn"] = (ps) => { return new ThornEffect(ps); };
		s_createFuncs["MoNengYongDong"] = (ps) => { return new MoNengYongDongEffect(ps); };
		s_createFuncs["Teleport"] = (ps) => { return new TeleportEffect(ps); };
		s_createFuncs["NoMove"] = (ps) => { return new NoMoveEffect(ps); };
		s_createFuncs["DamageToHp"] = (ps) => { return new DamageToHpEffect(ps); };
		s_createFuncs["CanNotBeHeal"] = (ps) => { return new CanNotBeHealEffect(ps); };
		s_createFuncs["ChangeSkillProp"] = (ps) => { return new ChangeSkillPropEffect(ps); };
		s_createFuncs["AddSkillNumeric"] = (ps) => { return new AddSkillNumericEffect(ps); };
		s_createFuncs["Composite"] = (ps) => { return new CompositeEffect(ps); };
        s_createFuncs["Reflect"] = (ps) => { return new ReflectEffect(ps); };
		s_createFuncs["Bati"] = (ps) => { return new BatiEffect(ps); };
		s_createFuncs["Wudi"] = (ps) => { return new WudiEffect(ps); };
		s_createFuncs["NoMiss"] = (ps) => { return new NoMissEffect(ps); };
        s_createFuncs["Material"] = (ps) => { return new MaterialEffect(ps); };
		s_createFuncs["ZhuiLuoJiaSuo"] = (ps) => { return new ZhuiLuoJiaSuoEffect(ps); };
		s_createFuncs["ZengHenZhiDun"] = (ps) => { return new ZengHenZhiDunEffect(ps); };
		s_createFuncs["TakeSoul"] = (ps) => { return new TakeSoulEffect(ps); };
		s_createFuncs["MingHuoHuanRao"] = (ps) => { return new MingHuoHuanRaoEffect(ps); };
		s_createFuncs["DunJi"] = (ps) => { return new DunJiEffect(ps); };
        s_createFuncs["Flag"] = (ps) => { return new FlagEffect(ps); };
		s_createFuncs["WeiHe"] = (ps) => { return new WeiHeEffect(ps); };
		s_createFuncs["XiangZhan"] = (ps) => { return new XiangZhanEffect(ps); };
		s_createFuncs["QiShiErBian"] = (ps) => { return new QiShiErBianEffect(ps); };
	}

	/// <summary>
	/// Builds a SkillNumericEffect for property-type effects, which are not in the type table. A
	/// "prop" subtree is required; without it the method logs and returns null. When an "effect"
	/// config exists for the id, it is assigned to ps.prototype before the effect is constructed,
	/// replacing any prototype already set.
	/// </summary>
	public static XEffect CreateSkillEffect(JsonTree ps) {
		string id = ps.GetString("effect_id");

		// 类型为属性类效果
		JsonTree propTree = ps.GetSubJsonTree("prop");
		if (propTree == null) {
			Debug.LogError ("create effect failed effect_id" + id);
			return null;
		}
		else {
			JsonTree protoTree = ConfigManager.GetConfig("effect", id);
			if (protoTree != null) {
				// 获取配置并进行数据合并
				ps.prototype = protoTree;
			}

			return new SkillNumericEffect(ps);
		}
	}

	/// <summary>
	/// Shared factory for every behavior-style key. After logging, it returns null when ps has no
	/// "master" GameObject; otherwise it wraps ps in a BehavoirEffect.
	/// </summary>
	static XEffect CreateBehaviorEffect(JsonTree ps) {
		string id = ps.GetString("effect_id");
		GameObject master = ps.GetObject("master") as GameObject;

		if (master == null) {
			Debug.LogError ("create effect failed effect_id " + id);
			return null;
		}
		else {
			return new BehavoirEffect(ps);
		}
	}

	/// <summary>
	/// Main entry point. It returns null on a missing master or an unregistered effect_type, and
	/// EffectController.AddEffect treats a null effect as not added.
	/// </summary>
	public static XEffect CreateEffect(JsonTree ps) {
		XEffect effect = null;

		string id = ps.GetString("effect_id");

		// Loads the config prototype only when none is set yet, so a prototype assigned earlier,
		// as CreateSkillEffect does, is kept.
		if (ps.prototype == null) {
			ps.prototype = ConfigManager.GetConfig ("effect", id);
		}

		GameObject master = ps.GetObject ("master") as GameObject;
		if (master == null) {
			Debug.LogError ("create effect master is null");
			return null;
		}

		// id不唯一，同时提供effectType
		string effectType = ps.GetString ("effect_type");
		// Dispatch is by effect_type, not by effect_id. For example, ps with effect_type "Heal"
		// runs the lambda that returns new HealEffect(ps). An unregistered type falls to the error
		// branch, and effect stays null.
		if (s_createFuncs.ContainsKey(effectType)) {
			CreateEffectMethod func = s_createFuncs [effectType];
			effect = func (ps);
		} else {
			Debug.LogError ("unknown effect type, effect id :" + id);
		}

		return effect;
	}

	/// <summary>
	/// 判断特效是否为Buf类型
	/// </summary>
	/// <returns><c>true</c>, if the effect is a buf, <c>false</c> otherwise.</returns>
	/// <param name="effectID">Effect identifier.</param>
	public static bool IsBufEffect(string effectID) {
		// Expects effectID to have an "effect" config entry, since effectJT is read without a null
		// check.
		JsonTree effectJT = ConfigManager.GetConfig("effect", effectID);
		
		string type = effectJT.GetString ("effect_type");
		if (type == "ObjectNumeric") {
			return effectJT.GetInt("buff_type") == (int)BUFF_TYPE.BUFF;
		}
		else if (type == "Composite") {
			// A Composite counts as a buf only if every attached effect does. The first non-buf
			// child returns false at once, and an empty list returns true. Nested Composites
			// recurse through this same method.
			List<string> effectIDs = effectJT.GetStringList("attach_effect_id");
			foreach (var eid in effectIDs) {
				if (IsBufEffect(eid) == false) {
					return false;
				}
			}

			return true;
		}
		else {
			// Any other type is looked up by name in the "effect_buf_type" table. An unlisted type
			// is logged as an exception and treated as not a buf, so a Wudi host in
			// EffectController.AddEffect rejects it.
			JsonTree effectBuf = ConfigManager.GetConfig ("effect_buf_type");
			JsonTree buftType = effectBuf.GetSubJsonTree (type);

			if (buftType != null) {
				return buftType.GetString("buf_type") == "buf";
			} else {
				GlobalManager.LogException(new Exception("unknown effect type :" + type + " effect id:" + effectID));
				return false;
			}
		}
	}

	/// <summary>
	/// 判断特效是否能被霸体抵挡
	/// </summary>
	/// <returns><c>true</c>, if the effect is blocked by bati, <c>false</c> otherwise.</returns>
	/// <param name="effectID">Effect identifier.</param>
	public static bool IsBatiImmunityEffect(string effectID) {
		JsonTree effectJT = ConfigManager.GetConfig("effect", effectID);
		
		string type = effectJT.GetString ("effect_type");
		// The reverse of IsBufEffect's rule for ObjectNumeric: here only a DEBUFF is blocked.
		if (type == "ObjectNumeric") {
			return effectJT.GetInt("buff_type") == (int)BUFF_TYPE.DEBUFF;
		}
		else if (type == "Composite") {
			// A Composite is blocked if any attached effect is. The first match returns true, and
			// an empty list returns false.
			List<string> effectIDs = effectJT.GetStringList("attach_effect_id");
			foreach (var eid in effectIDs) {
				if (IsBatiImmunityEffect(eid)) {
					return true;
				}
			}

			return false;
		}
		else {
			// Other types read the "bati_immunity" flag from the "effect_buf_type" table. An
			// unlisted type is logged and is not blocked.
			JsonTree effectBuf = ConfigManager.GetConfig ("effect_buf_type");
			JsonTree buftType = effectBuf.GetSubJsonTree (type);
			
			if (buftType != null) {
				return buftType.GetBool("bati_immunity");
			} else {
				GlobalManager.LogException(new Exception("unknown effect type :" + type + " effect id:" + effectID));
				return false;
			}
		}
	}

	/// <summary>
	/// Builds the parameter tree from an AttackContext, including its targets. It returns the uid
	/// from the target's EffectController, or an empty string when the effect could not be built or
	/// was rejected there. target must return an EffectController, since the result of
	/// GetEffectController is used directly.
	/// </summary>
	public static string AddXObjectEffect(GameObject source,GameObject target,AttackContext attackCxt, string effectID) {
		JsonTree ps = new JsonTree ();
		ps.SetObject ("sender", source);
		ps.SetString ("effect_id", effectID);
		ps.SetString ("belong_skill_id", attackCxt.skillProp.GetString("id"));
		ps.SetInt ("level", attackCxt.skillProp.GetInt("level"));
		ps.SetObject ("master", target);
		ps.SetSubJsonTree ("skill_prop", attackCxt.skillProp);
		ps.SetString ("camp", attackCxt.camp);
		ps.SetString ("attacker_uid", attackCxt.attackerUID);
		ps.SetString ("attacker_id", attackCxt.attackerID);
		ps.SetSubJsonTree ("attacker_naked_ncp", attackCxt.attackerNakedNcp);
		ps.SetInt ("attacker_level", attackCxt.attackerLevel);

		ps.SetSubJsonTree ("effect_ecp", attackCxt.effectEcp);
		ps.SetSubJsonTree ("effect_ecp_p", attackCxt.effectEcpPercent);
		ps.SetObject ("targets", attackCxt.targets);

		// A null result from CreateEffect is still passed on; EffectController.AddEffect returns
		// string.Empty for it.
		XEffect effect = EffectBuilder.CreateEffect (ps);

		return target.GetEffectController ().AddEffect (effect);
	}

	/// <summary>
	/// Same as the AttackContext overload, but each value is passed separately. It sets
	/// "must_be_hit" instead of "targets", and mustBeHit defaults to false.
	/// </summary>
	public static string AddXObjectEffect(GameObject source, GameObject target, string effectID,
	                                      JsonTree skillProp, string camp, 
	                                      string attackerID, string attackerUID,
	                                      JsonTree attackerNakedNcp, JsonTree effectEcp, JsonTree effectEcpPercent,
	                                      int attackerLevel, bool mustBeHit = false) {
		JsonTree ps = new JsonTree ();
		ps.SetObject ("sender", source);
		ps.SetString ("effect_id", effectID);
		ps.SetString ("belong_skill_id", skillProp.GetString("id"));
		ps.SetInt ("level", skillProp.GetInt("level"));
		ps.SetObject ("master", target);
		ps.SetString ("attacker_uid", attackerUID);
		ps.SetString ("attacker_id", attackerID);
		ps.SetSubJsonTree ("skill_prop", skillProp);
		ps.SetString ("camp", camp);
		ps.SetSubJsonTree ("attacker_naked_ncp", attackerNakedNcp);
		ps.SetInt ("attacker_level", attackerLevel);
		ps.SetSubJsonTree ("effect_ecp", effectEcp);
		ps.SetSubJsonTree ("effect_ecp_p", effectEcpPercent);
		ps.SetBool("must_be_hit", mustBeHit);

		XEffect effect = EffectBuilder.CreateEffect (ps);

		return target.GetEffectController ().AddEffect (effect);
	}
}
