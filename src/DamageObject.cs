/// <summary>
/// A hit's damage. Its statics turn a fighter's ratings into rates, with the factors of the
/// formula config: a rating counts against the level as value / (value + level * factor).
/// </summary>
public class DamageObject
{
	public static float GetAttackSpeed(float value)
	{
		return value / ConfigManager.formula.GetFloat("attack_speed_factor", 100f);
	}

	public static float GetHpRecoverRate(float value, int level)
	{
		return Rate(value, level, "hp_recover");
	}

	public static float GetRageRecoverRate(float value, int level)
	{
		return Rate(value, level, "rage_recover");
	}

	public static float GetCriticalRate(float value, int level)
	{
		return Rate(value, level, "critical");
	}

	public static float GetMissRate(float value, int level)
	{
		return Rate(value, level, "miss");
	}

	public static float GetBloodAbsorbRate(float value, int level)
	{
		return Rate(value, level, "blood_absorb");
	}

	public static float GetHealUpgradeRate(float value, int level)
	{
		return Rate(value, level, "heal_upgrade");
	}

	static float Rate(float value, int level, string name)
	{
		float k = level * ConfigManager.formula.GetFloat(name + "_factor", 100f);
		return value + k > 0 ? value / (value + k) : 0f;
	}

	// ---- a hit in battle ----

	/// <summary>
	/// The share of a hit that defense takes off.
	/// </summary>
	public static float GetDefenseRate(float value, int level)
	{
		return Rate(value, level, "defense");
	}

	public static DamageContext GetDamageContext(AttackContext ctx)
	{
		DamageContext dmg;
		dmg.attacker = ctx.attacker;
		dmg.attackerUID = ctx.attackerUID;
		dmg.attackerID = ctx.attackerID;
		dmg.attackerLevel = ctx.attackerLevel;
		dmg.attackerNcp = ctx.attackerNakedNcp;
		dmg.attackerEcp = ctx.effectEcp;
		dmg.attackerEcpPercent = ctx.effectEcpPercent;
		dmg.camp = ctx.camp;
		dmg.damageType = ctx.skillProp.GetEnum<DAMAGE_TYPE>("damage_type");
		dmg.skillProp = ctx.skillProp;
		dmg.directDmgValue = -1;
		dmg.addDmgValue = 0;
		return dmg;
	}
}
