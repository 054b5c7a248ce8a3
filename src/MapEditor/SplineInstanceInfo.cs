/*
 * Captures a spline object's grind edge nodes, collider friction, layer and tag as plain
 * serializable data. The main constructor copies each GrindableEdgeNode's four vectors into an
 * EdgeNode, while the parameterless constructor leaves every field at its default.
 */
using System.Collections.Generic;
using System.Linq;
using SkaterXL.Data;
using UnityEngine;

namespace MapEditor
{
	[System.Serializable]
	public class SplineInstanceInfo
	{
		public struct EdgeNode
		{
			public SerializableVector3 widthDir;

			public SerializableVector3 center;

			public SerializableVector3 heightDir;

			public SerializableVector3 edgeDir;

			public EdgeNode(GrindableEdgeNode source)
			{
				widthDir = new SerializableVector3(source.widthDir);
				heightDir = new SerializableVector3(source.heightDir);
				center = new SerializableVector3(source.center);
				edgeDir = new SerializableVector3(source.edgeDir);
			}

			public EdgeNode(SerializableVector3 widthDir, SerializableVector3 center, SerializableVector3 heightDir, SerializableVector3 edgeDir)
			{
				this.widthDir = widthDir;
				this.center = center;
				this.heightDir = heightDir;
				this.edgeDir = edgeDir;
			}
		}

		public List<EdgeNode> edgeNodes;

		public float friction;

		public int layer;

		public string tag;

		public SplineInstanceInfo(MapEditorSplineObject splineObject)
		{
			// Node order is kept as it appears in splineObject.nodes.
			edgeNodes = splineObject.nodes.Select((GrindableEdgeNode n) => new EdgeNode(n)).ToList();
			// The first collider found on the object or its children supplies the friction, and it
			// falls back to 0.2 when there is no collider or no shared material.
			friction = splineObject.GetComponentInChildren<Collider>()?.sharedMaterial?.dynamicFriction ?? 0.2f;
			layer = splineObject.gameObject.layer;
			tag = splineObject.tag;
		}

		public SplineInstanceInfo()
		{
		}
	}
}
