using System;
using System.Collections.Generic;
using UnityEngine;

namespace SkaterXL.Core
{
	public static class Mathd
	{
		// Flips each quaternion after startIndex into the hemisphere of the one before it, so interpolating
		// between neighbours never takes the long way round.
		public static void EnsureQuaternionListContinuity<T>(List<T> list, Func<T, Quaternion> get, Action<T, Quaternion> set, int startIndex)
		{
			for (int i = Mathf.Max(startIndex, 0) + 1; i < list.Count; i++)
			{
				Quaternion prev = get(list[i - 1]);
				Quaternion q = get(list[i]);
				if (Quaternion.Dot(prev, q) < 0f)
				{
					set(list[i], new Quaternion(-q.x, -q.y, -q.z, -q.w));
				}
			}
		}

		// Line where the two planes meet: lineStart is its point closest to point1, lineEnd lies length further
		// along it. False for parallel planes.
		public static bool GetPlaneIntersectionLine(out Vector3 lineStart, out Vector3 lineEnd, Vector3 point1, Vector3 normal1, Vector3 point2, Vector3 normal2, float length)
		{
			Vector3 dir = Vector3.Cross(normal1, normal2);
			float sqr = dir.sqrMagnitude;
			if (sqr < 1e-8f)
			{
				lineStart = lineEnd = Vector3.zero;
				return false;
			}
			Vector3 onBoth = (Vector3.Dot(normal1, point1) * Vector3.Cross(normal2, dir) + Vector3.Dot(normal2, point2) * Vector3.Cross(dir, normal1)) / sqr;
			dir.Normalize();
			lineStart = onBoth + Vector3.Project(point1 - onBoth, dir);
			lineEnd = lineStart + dir * length;
			return true;
		}
	}
}
