using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The battlefield: a grid of square cells, columns along x and rows along z, from the origin.
/// Camp "1" stands on the low rows and attacks towards +z, camp "2" stands on the high rows.
/// Each unit stands on one cell (SetStandPos) and may book the cell it walks to (SetWantGo); a
/// cell stood on or booked by another unit is taken.
/// </summary>
public class GridManager
{
	public const int columns = 5;
	public const int rows = 16;
	public const float cellSize = 1.2f;
	/// <summary>
	/// The row of each camp's front line of the formation.
	/// </summary>
	const int frontRowA = 5;
	const int frontRowB = 10;

	public static GridManager instance;

	Dictionary<GameObject, int> m_stand = new Dictionary<GameObject, int>();
	Dictionary<int, GameObject> m_want = new Dictionary<int, GameObject>();

	public float fieldWidth
	{
		get { return columns * cellSize; }
	}

	public static float SqrDistanceXZ(Vector3 a, Vector3 b)
	{
		float dx = a.x - b.x;
		float dz = a.z - b.z;
		return dx * dx + dz * dz;
	}

	public void GetGridXZ(Vector3 pos, out int x, out int z)
	{
		x = Mathf.Clamp(Mathf.FloorToInt(pos.x / cellSize), 0, columns - 1);
		z = Mathf.Clamp(Mathf.FloorToInt(pos.z / cellSize), 0, rows - 1);
	}

	public void GetGridXZ(GameObject go, out int x, out int z)
	{
		GetGridXZ(go.GetPosition(), out x, out z);
	}

	int GetGridID(Vector3 pos)
	{
		int x, z;
		GetGridXZ(pos, out x, out z);
		return z * columns + x;
	}

	public Vector3 GetGridCenter(int gridID)
	{
		return new Vector3((gridID % columns + 0.5f) * cellSize, 0, (gridID / columns + 0.5f) * cellSize);
	}

	public int GetGridZDistance(Vector3 a, Vector3 b)
	{
		int ax, az, bx, bz;
		GetGridXZ(a, out ax, out az);
		GetGridXZ(b, out bx, out bz);
		return Mathf.Abs(az - bz);
	}

	public Vector3 ClampToField(Vector3 pos)
	{
		pos.x = Mathf.Clamp(pos.x, 0, fieldWidth - 0.01f);
		pos.z = Mathf.Clamp(pos.z, 0, rows * cellSize - 0.01f);
		return pos;
	}

	/// <summary>
	/// Where a camp's unit of a formation row (1 = front) stands at the start: the rows of the
	/// formation go back from the front line, the units of one row fill the middle column first.
	/// </summary>
	public Vector3 GetFormationPosition(string camp, int formationRow, int index)
	{
		int back = Mathf.Max(1, formationRow) - 1;
		int z = camp == "1" ? frontRowA - back : frontRowB + back;
		int x = Around(columns / 2, index);
		return GetGridCenter(z * columns + Mathf.Clamp(x, 0, columns - 1));
	}

	static int Around(int x, int i)
	{
		return x + ((i + 1) / 2) * (i % 2 == 1 ? -1 : 1);
	}

	public void SetStandPos(GameObject go)
	{
		m_stand[go] = GetGridID(go.GetPosition());
	}

	public void ClearStandPos(GameObject go)
	{
		m_stand.Remove(go);
	}

	public void SetWantGo(GameObject go, int gridID)
	{
		m_want[gridID] = go;
		Debug.Log(go.name + " walks to cell " + gridID % columns + "," + gridID / columns);
	}

	public void ClearWantGo(GameObject go, int gridID)
	{
		GameObject wanter;
		if (m_want.TryGetValue(gridID, out wanter) && wanter == go) m_want.Remove(gridID);
	}

	bool IsFree(int gridID, GameObject self)
	{
		GameObject wanter;
		if (m_want.TryGetValue(gridID, out wanter) && wanter != self && wanter != null) return false;
		foreach (var kv in m_stand)
		{
			if (kv.Value == gridID && kv.Key != self && kv.Key != null) return false;
		}
		return true;
	}

	/// <summary>
	/// The next cell for self on its way to stand dist rows (at least 1) from target: a free cell
	/// of the next row towards the target, the nearest to its own column first. The unit walks row
	/// by row; ALREADY_IN_POSITION once it is near enough, NO_SPACE when the next row is full.
	/// </summary>
	public FindGridResult FindEmptyGridToGo(GameObject self, GameObject target, int dist)
	{
		FindGridResult res = new FindGridResult();
		int sx, sz, tx, tz;
		GetGridXZ(self, out sx, out sz);
		GetGridXZ(target, out tx, out tz);
		if (Mathf.Abs(tz - sz) <= Mathf.Max(1, dist))
		{
			res.result = FIND_GRID_RESULT.ALREADY_IN_POSITION;
			return res;
		}
		int z = sz + (tz > sz ? 1 : -1);
		for (int i = 0; i < columns * 2; i++)
		{
			int x = Around(sx, i);
			if (x < 0 || x >= columns) continue;
			if (IsFree(z * columns + x, self))
			{
				res.result = FIND_GRID_RESULT.FOUND;
				res.grid_id = z * columns + x;
				return res;
			}
		}
		res.result = FIND_GRID_RESULT.NO_SPACE;
		return res;
	}

	/// <summary>
	/// The free cell nearest to go, ring by ring around its own; -1 when the field is full.
	/// </summary>
	public int FindEmptyGridNearby(GameObject go)
	{
		int gx, gz;
		GetGridXZ(go, out gx, out gz);
		for (int ring = 1; ring < rows; ring++)
		{
			for (int z = gz - ring; z <= gz + ring; z++)
			{
				for (int x = gx - ring; x <= gx + ring; x++)
				{
					if (x < 0 || x >= columns || z < 0 || z >= rows) continue;
					if (Mathf.Max(Mathf.Abs(x - gx), Mathf.Abs(z - gz)) != ring) continue;
					if (IsFree(z * columns + x, go)) return z * columns + x;
				}
			}
		}
		return -1;
	}

	/// <summary>
	/// The centre of the cell distance rows in front of go (towards its enemies); null off the
	/// field.
	/// </summary>
	public Vector3? GetFrontGridPosition(GameObject go, int distance)
	{
		int x, z;
		GetGridXZ(go, out x, out z);
		z += GlobalManager.IsPositiveAttackDirection(go) ? distance : -distance;
		if (z < 0 || z >= rows) return null;
		return GetGridCenter(z * columns + x);
	}

	/// <summary>
	/// count points across the field's width, from frontPoint up to depth rows further in the
	/// attack direction.
	/// </summary>
	public List<Vector3> GetRandomPoints(Vector3 frontPoint, bool positiveDirection, float fieldWidth, int depth, int count)
	{
		List<Vector3> points = new List<Vector3>();
		for (int i = 0; i < count; i++)
		{
			float dz = GlobalManager.combatRandom.Range(0, depth * cellSize);
			points.Add(ClampToField(new Vector3(GlobalManager.combatRandom.Range(0, fieldWidth), frontPoint.y, frontPoint.z + (positiveDirection ? dz : -dz))));
		}
		return points;
	}

	/// <summary>
	/// The point row rows (the first being refPos's own) from refPos in the attack direction.
	/// </summary>
	public Vector3 GetAreaPoint(Vector3 attackDir, Vector3 refPos, float row)
	{
		return refPos + attackDir * ((row - 1) * cellSize);
	}

	/// <summary>
	/// The rows from refPos to pos in the attack direction, refPos's own row being row 1 and the
	/// rows behind it 0 or less.
	/// </summary>
	public int GetRowNumber(Vector3 refPos, Vector3 pos, Vector3 attackDir)
	{
		int rx, rz, px, pz;
		GetGridXZ(refPos, out rx, out rz);
		GetGridXZ(pos, out px, out pz);
		return (attackDir.z >= 0 ? pz - rz : rz - pz) + 1;
	}
}
