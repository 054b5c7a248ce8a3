/*
 * Keeps the ordered nodes and rebuilds the mesh in the MeshFilter whenever nodes or sizes change.
 * UpdateMeshWithExtraNode shows a preview with a node that is not yet added and sets
 * showingPreview. Any later UpdateMesh returns to the real nodes. GetNodeIndex gives an insert
 * position that both AddNode and the preview accept. MakeGrindable rebuilds the mesh and points a
 * MeshCollider at it.
 */
using System.Collections.Generic;
using SkaterXL.Core;
using UnityEngine;

namespace MapEditor
{
    // A grind spline built in the map editor: its nodes are kept in order along the edge (edgeDir points to
    // the next node).
    public class MapEditorSplineObject : MonoBehaviour, IMapEditorSelectable
    {
        public List<GrindableEdgeNode> nodes = new List<GrindableEdgeNode>();
        public float width = 0.4f;
        public float height = 0.2f;

        private bool showingPreview;

        /// <summary>
        /// The midpoint of the first and last centres: ends at (0,0,0) and (4,0,0) give (2,0,0).
        /// With no nodes it falls back to the object's position.
        /// </summary>
        public Vector3 position => nodes.Count > 0 ? (nodes[0].center + nodes[nodes.Count - 1].center) * 0.5f : transform.position;

        private MeshFilter meshFilter
        {
            get
            {
                MeshFilter mf = GetComponent<MeshFilter>();
                // A missing MeshFilter is added on first use, so callers always get one.
                return mf != null ? mf : gameObject.AddComponent<MeshFilter>();
            }
        }

        public void AddNode(GrindableEdgeNode node, int index)
        {
            // Out-of-range indices are clamped: -1 inserts at the front and Count + 5 appends.
            nodes.Insert(Mathf.Clamp(index, 0, nodes.Count), node);
            UpdateMesh();
        }

        public void RemoveNode(GrindableEdgeNode node)
        {
            // Removes by reference; an absent node changes nothing, but the mesh is still rebuilt.
            nodes.Remove(node);
            UpdateMesh();
        }

        // Where the node belongs along the spline: 0 before the first node, nodes.Count after the last,
        // otherwise after the start of the segment nearest to it.
        public int GetNodeIndex(GrindableEdgeNode node)
        {
            // With nothing to compare against, the start is used.
            if (node == null || nodes.Count == 0)
            {
                return 0;
            }
            if (nodes.Count == 1)
            {
                // A single node decides by side along its edgeDir: a point one unit behind it
                // gives 0, and a point ahead gives 1.
                return Vector3.Dot(node.center - nodes[0].center, nodes[0].edgeDir) < 0f ? 0 : 1;
            }
            int best = 0;
            float bestDist = float.MaxValue;
            float bestT = 0f;
            for (int i = 0; i < nodes.Count - 1; i++)
            {
                Vector3 a = nodes[i].center;
                Vector3 ab = nodes[i + 1].center - a;
                // t is the point's projection onto segment a to b: 0 at a and 1 at b. A
                // zero-length segment uses t = 0.
                float t = ab.sqrMagnitude > 0f ? Vector3.Dot(node.center - a, ab) / ab.sqrMagnitude : 0f;
                // The distance to the nearest point on the segment; because the test below is
                // strict, ties keep the earlier segment.
                float dist = (a + ab * Mathf.Clamp01(t) - node.center).magnitude;
                if (dist < bestDist)
                {
                    bestDist = dist;
                    best = i;
                    bestT = t;
                }
            }
            // The point lies before the first node, so it goes in front.
            if (best == 0 && bestT < 0f)
            {
                return 0;
            }
            // The point lies past the last node, so it is appended.
            if (best == nodes.Count - 2 && bestT > 1f)
            {
                return nodes.Count;
            }
            // Inserts between nodes best and best + 1. With nodes at x = 0, 2 and 4 and a point at
            // x = 3, segment 1 is nearest at t = 0.5, so the index is 2.
            return best + 1;
        }

        public void UpdateSizes(float width, float height)
        {
            this.width = width;
            this.height = height;
            UpdateMesh();
        }

        public void UpdateMesh()
        {
            // Cleared first so UpdateMeshIfShowingPreview knows the mesh matches nodes again.
            showingPreview = false;
            SetMesh(nodes);
        }

        public void UpdateMeshWithExtraNode(GrindableEdgeNode node, int index)
        {
            // A copy, so the preview never changes nodes.
            List<GrindableEdgeNode> preview = new List<GrindableEdgeNode>(nodes);
            preview.Insert(Mathf.Clamp(index, 0, preview.Count), node);
            SetMesh(preview);
            // Marks that the mesh no longer matches nodes.
            showingPreview = true;
        }

        public void UpdateMeshIfShowingPreview()
        {
            if (showingPreview)
            {
                UpdateMesh();
            }
        }

        // A grindable spline sits on the grindable layer with a collider of its mesh.
        public void MakeGrindable(bool grindable)
        {
            // The mesh is rebuilt first so the collider gets the current mesh.
            UpdateMesh();
            gameObject.layer = grindable ? LayerUtility.Grindable : LayerUtility.Default;
            MeshCollider meshCollider = GetComponent<MeshCollider>();
            if (grindable && meshCollider == null)
            {
                meshCollider = gameObject.AddComponent<MeshCollider>();
            }
            if (meshCollider != null)
            {
                // An existing collider is kept but disabled when the spline stops being grindable.
                meshCollider.sharedMesh = meshFilter.sharedMesh;
                meshCollider.enabled = grindable;
            }
        }

        private void SetMesh(IList<GrindableEdgeNode> list)
        {
            MeshFilter mf = meshFilter;
            // The existing mesh is passed in to be reused, and transform makes the vertices local
            // to this object.
            mf.sharedMesh = GrindableEdgeNode.GenerateMesh(list, width, height, mf.sharedMesh, transform);
        }
    }
}
