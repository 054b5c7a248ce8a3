using System.Collections.Generic;
using UnityEngine;

namespace MapEditor
{
    // A point on a grindable edge: widthDir runs from the edge into the upper face, heightDir down the other
    // face, and edgeDir = Cross(heightDir, widthDir) along the edge.
    public class GrindableEdgeNode
    {
        public Vector3 center;
        public Vector3 widthDir;
        public Vector3 heightDir;
        public Vector3 edgeDir;

        public GrindableEdgeNode(Vector3 center, Vector3 widthDir, Vector3 heightDir, Vector3 edgeDir)
        {
            this.center = center;
            this.widthDir = widthDir;
            this.heightDir = heightDir;
            this.edgeDir = edgeDir;
        }

        // The pointer for one node: the edge piece of the given length centred on the node.
        public static Mesh GenerateMesh(GrindableEdgeNode node, float width, float height, float length, Mesh mesh, Transform space)
        {
            Vector3 half = node.edgeDir * (length * 0.5f);
            List<GrindableEdgeNode> ends = new List<GrindableEdgeNode>()
            {
                new GrindableEdgeNode(node.center - half, node.widthDir, node.heightDir, node.edgeDir),
                new GrindableEdgeNode(node.center + half, node.widthDir, node.heightDir, node.edgeDir)
            };
            return GenerateMesh(ends, width, height, mesh, space);
        }

        // Vertices are triples (width end, corner, height end) per node in the space's local coordinates; two
        // faces join each pair of neighbouring nodes.
        public static Mesh GenerateMesh(IList<GrindableEdgeNode> nodes, float width, float height, Mesh mesh, Transform space)
        {
            if (mesh == null)
            {
                mesh = new Mesh();
            }
            Vector3[] vertices = new Vector3[nodes.Count * 3];
            List<int> triangles = new List<int>();
            for (int i = 0; i < nodes.Count; i++)
            {
                GrindableEdgeNode n = nodes[i];
                vertices[i * 3] = ToLocal(space, n.center + n.widthDir * width);
                vertices[i * 3 + 1] = ToLocal(space, n.center);
                vertices[i * 3 + 2] = ToLocal(space, n.center + n.heightDir * height);
                if (i > 0)
                {
                    int a = (i - 1) * 3;
                    int b = i * 3;
                    triangles.AddRange(new[] { a, a + 1, b, b, a + 1, b + 1, a + 1, a + 2, b + 1, b + 1, a + 2, b + 2 });
                }
            }
            mesh.Clear();
            mesh.vertices = vertices;
            mesh.triangles = triangles.ToArray();
            mesh.RecalculateNormals();
            mesh.RecalculateBounds();
            return mesh;
        }

        private static Vector3 ToLocal(Transform space, Vector3 point)
        {
            return space == null ? point : space.InverseTransformPoint(point);
        }
    }
}
