// Stand-in for the Unity engine: Mesh data and MeshFilter.
namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        private Vector3[] m_Vertices = new Vector3[0];
        private int[] m_Triangles = new int[0];

        public Bounds bounds { get; set; }
        public int subMeshCount { get; set; } = 1;

        public Vector3[] vertices
        {
            get { return (Vector3[])m_Vertices.Clone(); }
            set
            {
                m_Vertices = (Vector3[])value.Clone();
                RecalculateBounds();
            }
        }

        public int[] triangles
        {
            get { return (int[])m_Triangles.Clone(); }
            set
            {
                foreach (int i in value)
                {
                    if (i < 0 || i >= m_Vertices.Length)
                    {
                        Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices.");
                        return;
                    }
                }
                m_Triangles = (int[])value.Clone();
            }
        }

        public void Clear()
        {
            m_Vertices = new Vector3[0];
            m_Triangles = new int[0];
            bounds = default(Bounds);
        }

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0)
            {
                bounds = default(Bounds);
                return;
            }
            Bounds b = new Bounds(m_Vertices[0], Vector3.zero);
            foreach (Vector3 v in m_Vertices)
            {
                b.Encapsulate(v);
            }
            bounds = b;
        }

        /// <summary>
        /// Empty body, so no normals are computed or stored. Unity derives vertex normals here from
        /// the vertices and triangles.
        /// </summary>
        public void RecalculateNormals()
        {
        }

        internal Mesh Copy()
        {
            return new Mesh
            {
                name = name,
                m_Vertices = m_Vertices,
                m_Triangles = m_Triangles,
                bounds = bounds,
                subMeshCount = subMeshCount
            };
        }
    }

    public sealed class MeshFilter : Component
    {
        private Mesh m_Mesh;
        private bool m_Instanced;

        public Mesh sharedMesh
        {
            get { return m_Mesh; }
            set
            {
                m_Mesh = value;
                m_Instanced = false;
            }
        }

        public Mesh mesh
        {
            get
            {
                if (!m_Instanced)
                {
                    m_Mesh = m_Mesh == null ? new Mesh() : m_Mesh.Copy();
                    m_Mesh.name = m_Mesh.name + " Instance";
                    m_Instanced = true;
                }
                return m_Mesh;
            }
        }
    }
}
