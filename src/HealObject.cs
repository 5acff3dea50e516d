/// <summary>
/// The heal of a skill use.
/// </summary>
public static class HealObject
{
	/// <summary>
	/// Builds the heal from the attack field by field; the healer's ncp is the attacker's naked
	/// ncp, while its ecp and ecp percent come from the effect.
	/// </summary>
	public static HealContext GetHealContext(AttackContext ctx)
	{
		HealContext heal;
		heal.attacker = ctx.attacker;
		heal.attackerUID = ctx.attackerUID;
		heal.attackerID = ctx.attackerID;
		heal.attackerLevel = ctx.attackerLevel;
		heal.attackerNcp = ctx.attackerNakedNcp;
		heal.attackerEcp = ctx.effectEcp;
		heal.attackerEcpPercent = ctx.effectEcpPercent;
		heal.camp = ctx.camp;
		heal.skillProp = ctx.skillProp;
		return heal;
	}
}
