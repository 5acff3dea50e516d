using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One use of a skill: who uses it, with which stats, on which targets and points.
/// </summary>
public class AttackContext
{
	public GameObject attacker;
	public string attackerUID;
	public string attackerID;
	public int attackerLevel;
	public JsonTree attackerNakedNcp;
	public JsonTree effectEcp;
	public JsonTree effectEcpPercent;
	public string camp;
	public DAMAGE_TYPE damageType;
	public JsonTree skillProp;
	public List<GameObject> targets;
	public List<Vector3> spots;
	public Vector3 areaFront;
	public Vector3 areaCenter;
	public Vector3 areaFar;
}
