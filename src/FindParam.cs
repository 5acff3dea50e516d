using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// What GlobalManager.FindXObjects looks for. near and far are rows counted from refPos in the
/// attack direction, its own row being row 1; far 0 takes every row. num 0 takes every unit
/// found.
/// </summary>
public class FindParam
{
	/// <summary>
	/// Rows are counted from refPos in the attacker's attack direction.
	/// </summary>
	public enum DISTANCES_TYPE
	{
		DIRECTION,
	}

	public string attackerCamp;
	public Vector3 attackerPos;
	public Vector3 refPos;
	public GameObject self;
	public bool includeSelf;
	public TARGET_CAMP targetCamp;
	public TARGET_FILTER_TYPE filter;
	public DISTANCES_TYPE distanceType;
	public List<int> formationTypes;
	public int near;
	public int far;
	public int num;

	public static FindParam Allocate()
	{
		return new FindParam();
	}

	public static void Free(FindParam p)
	{
		p.Reset();
	}

	public void Reset()
	{
		attackerCamp = null;
		attackerPos = Vector3.zero;
		refPos = Vector3.zero;
		self = null;
		includeSelf = false;
		targetCamp = TARGET_CAMP.ENEMY;
		filter = TARGET_FILTER_TYPE.NONE;
		distanceType = DISTANCES_TYPE.DIRECTION;
		formationTypes = null;
		near = 0;
		far = 0;
		num = 0;
	}
}
