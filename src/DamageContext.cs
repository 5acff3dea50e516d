using UnityEngine;

/// <summary>
/// Who hits and with what: the attacker's stats as they were when the skill or effect started.
/// directDmgValue of 0 or more is dealt as it is; -1 computes the damage from the stats.
/// addDmgValue is added to a computed hit.
/// </summary>
public struct DamageContext
{
	public GameObject attacker;
	public string attackerUID;
	public string attackerID;
	public int attackerLevel;
	public JsonTree attackerNcp;
	public JsonTree attackerEcp;
	public JsonTree attackerEcpPercent;
	public string camp;
	public DAMAGE_TYPE damageType;
	public JsonTree skillProp;
	public int directDmgValue;
	public int addDmgValue;
}
