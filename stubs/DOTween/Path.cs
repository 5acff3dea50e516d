// Stand-in for DG.Tweening.Plugins.Core.PathCore.Path (DOTween by Demigiant): the points of a path and the point at a part of it.
using UnityEngine;

namespace DG.Tweening.Plugins.Core.PathCore
{
	public class Path
	{
		public PathType type;
		public Vector3[] wps;

		public Path(PathType type, Vector3[] wps)
		{
			this.type = type;
			this.wps = wps;
		}

		/// <summary>
		/// The point at part t (0 to 1) of the path, each segment taking an equal part; a closed
		/// path comes back to its first point.
		/// </summary>
		public Vector3 GetPoint(float t, bool closed)
		{
			int count = wps.Length;
			int segments = closed ? count : count - 1;
			if (segments <= 0) return wps[0];
			float f = Mathf.Clamp01(t) * segments;
			int i = Mathf.Min(Mathf.FloorToInt(f), segments - 1);
			float u = f - i;
			Vector3 p1 = At(i, closed), p2 = At(i + 1, closed);
			if (type == PathType.Linear) return Vector3.Lerp(p1, p2, u);
			Vector3 p0 = At(i - 1, closed), p3 = At(i + 2, closed);
			return 0.5f * (2 * p1 + (p2 - p0) * u + (2 * p0 - 5 * p1 + 4 * p2 - p3) * (u * u) + (3 * p1 - p0 - 3 * p2 + p3) * (u * u * u));
		}

		Vector3 At(int i, bool closed)
		{
			int count = wps.Length;
			if (closed) return wps[((i % count) + count) % count];
			return wps[Mathf.Clamp(i, 0, count - 1)];
		}
	}
}
