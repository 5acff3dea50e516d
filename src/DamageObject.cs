using UnityEngine;

/// <summary>
/// The damage formulas. A rate stat (critical, miss, blood absorb, heal output...) is worth
/// value / (value + factor * level), with the factor from the "formula" config: the same stat is
/// worth less against a higher level.
/// </summary>
public class DamageObject
{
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

	public static float GetRate(float value, int level, string factor)
	{
		if (value <= 0) return 0;
		return value / (value + ConfigManager.formula.GetFloat(factor) * Mathf.Max(1, level));
	}

	/// <summary>
	/// The speed of attacks: attack_speed is a percent added to the normal speed.
	/// </summary>
	public static float GetAttackSpeed(float value)
	{
		return 1 + value / 100f;
	}

	public static float GetCriticalRate(float value, int level)
	{
		return GetRate(value, level, "critical_factor");
	}

	public static float GetMissRate(float value, int level)
	{
		return GetRate(value, level, "miss_factor");
	}

	public static float GetBloodAbsorbRate(float value, int level)
	{
		return GetRate(value, level, "blood_absorb_factor");
	}

	public static float GetHealUpgradeRate(float value, int level)
	{
		return GetRate(value, level, "heal_output_factor");
	}

	public static float GetHpRecoverRate(float value, int level)
	{
		return GetRate(value, level, "hp_recover_factor");
	}

	public static float GetRageRecoverRate(float value, int level)
	{
		return GetRate(value, level, "rage_recover_factor");
	}
}
