/*
 * Turns EditorAxis flags into vectors, either as one combined mask vector or as separate unit
 * basis vectors for each set flag.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MapEditor
{
	public static class AxisExtension
	{
		public static Vector3 Vector(this EditorAxis axis)
		{
			// Each set flag contributes a 1, so X|Z yields (1,0,1) and no flags yields zero.
			return new Vector3(((axis & EditorAxis.X) > 0) ? 1 : 0, ((axis & EditorAxis.Y) > 0) ? 1 : 0, ((axis & EditorAxis.Z) > 0) ? 1 : 0);
		}

		public static Vector3[] VectorsArray(this EditorAxis axis)
		{
			List<Vector3> list = new List<Vector3>();
			if ((axis & EditorAxis.X) > 0)
			{
				list.Add(new Vector3(1f, 0f, 0f));
			}
			if ((axis & EditorAxis.Y) > 0)
			{
				list.Add(new Vector3(0f, 1f, 0f));
			}
			if ((axis & EditorAxis.Z) > 0)
			{
				list.Add(new Vector3(0f, 0f, 1f));
			}
			return list.ToArray();
		}
	}
}
