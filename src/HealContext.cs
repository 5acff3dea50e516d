using UnityEngine;

/// <summary>
/// Who heals and with what: the healer's stats as they were when the skill or effect started.
/// </summary>
public struct HealContext
{
	public GameObject attacker;
	public string attackerUID;
	public string attackerID;
	public int attackerLevel;
	public JsonTree attackerNcp;
	public JsonTree attackerEcp;
	public JsonTree attackerEcpPercent;
	public string camp;
	public JsonTree skillProp;
}
