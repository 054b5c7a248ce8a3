using MapEditor;
using SkaterXL.Core;
using UnityEngine;

namespace SkaterXL.Map
{
	public static class GrindableEdgeDetection
	{
		// The edge of the hit box face nearest to the hit point. Null when the collider is not a box or the
		// hit lies further from the edge than the grind piece covers on that face.
		public static GrindableEdgeNode DetectEdge(Ray ray, RaycastHit hit, float width, float height)
		{
			BoxCollider box = hit.collider as BoxCollider;
			if (box == null)
			{
				return null;
			}
			Transform t = box.transform;
			Vector3 local = t.InverseTransformPoint(hit.point) - box.center;
			Vector3 half = box.size * 0.5f;

			int face = 0;
			float faceScore = float.MinValue;
			for (int i = 0; i < 3; i++)
			{
				float score = half[i] > 0f ? Mathf.Abs(local[i]) / half[i] : 1f;
				if (score > faceScore)
				{
					faceScore = score;
					face = i;
				}
			}
			int side = -1;
			float sideDist = float.MaxValue;
			for (int i = 0; i < 3; i++)
			{
				if (i != face && half[i] - Mathf.Abs(local[i]) < sideDist)
				{
					sideDist = half[i] - Mathf.Abs(local[i]);
					side = i;
				}
			}

			Vector3 corner = local;
			corner[face] = Sign(local[face]) * half[face];
			corner[side] = Sign(local[side]) * half[side];
			Vector3 faceAxis = Vector3.zero;
			faceAxis[face] = Sign(local[face]);
			Vector3 sideAxis = Vector3.zero;
			sideAxis[side] = Sign(local[side]);

			Vector3 center = t.TransformPoint(corner + box.center);
			Vector3 faceNormal = t.TransformDirection(faceAxis).normalized;
			Vector3 sideNormal = t.TransformDirection(sideAxis).normalized;
			GrindableEdgeNode node = Make(center, faceNormal, sideNormal);

			bool hitUpperFace = Vector3.Dot(faceNormal, Vector3.up) >= Vector3.Dot(sideNormal, Vector3.up);
			if ((hit.point - center).magnitude > (hitUpperFace ? width : height))
			{
				return null;
			}
			return node;
		}

		// Probes the upper face a half width into it from a point on an edge; null when no box lies there.
		public static GrindableEdgeNode DetectEdge(Vector3 point, Vector3 edgeDir, float width, float height, Vector3 widthDir)
		{
			Vector3 heightDir = Vector3.Cross(widthDir, edgeDir).normalized;
			Vector3 probe = point + widthDir.normalized * (width * 0.5f);
			Ray ray = new Ray(probe - heightDir * 0.1f, heightDir);
			if (!Physics.Raycast(ray, out RaycastHit hit, 0.2f, LayerUtility.GroundMask))
			{
				return null;
			}
			return DetectEdge(ray, hit, width, height);
		}

		private static GrindableEdgeNode Make(Vector3 center, Vector3 normalA, Vector3 normalB)
		{
			bool aIsUpper = Vector3.Dot(normalA, Vector3.up) >= Vector3.Dot(normalB, Vector3.up);
			Vector3 upper = aIsUpper ? normalA : normalB;
			Vector3 other = aIsUpper ? normalB : normalA;
			Vector3 widthDir = -other;
			Vector3 heightDir = -upper;
			return new GrindableEdgeNode(center, widthDir, heightDir, Vector3.Cross(heightDir, widthDir).normalized);
		}

		private static float Sign(float v)
		{
			return v < 0f ? -1f : 1f;
		}
	}
}
