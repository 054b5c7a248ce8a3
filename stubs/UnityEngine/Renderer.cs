// Stand-in for the Unity engine: Renderer family (mesh, skinned, line, particle), TextMesh and Gradient.
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Renderer : Component
    {
        private Material[] m_Materials = new Material[0];
        private readonly List<Material> m_Instances = new List<Material>();
        private readonly MaterialPropertyBlock m_Block = new MaterialPropertyBlock();

        public bool enabled { get; set; } = true;
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
        public int lightmapIndex { get; set; } = -1;
        public Vector4 lightmapScaleOffset { get; set; } = new Vector4(1f, 1f, 0f, 0f);

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set
            {
                if (m_Materials.Length == 0)
                {
                    m_Materials = new Material[1];
                }
                m_Materials[0] = value;
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])m_Materials.Clone(); }
            set { m_Materials = value == null ? new Material[0] : (Material[])value.Clone(); }
        }

        public Material material
        {
            get
            {
                if (m_Materials.Length == 0)
                {
                    return null;
                }
                Instance();
                return m_Materials[0];
            }
            set { sharedMaterial = value; }
        }

        private void Instance()
        {
            Material m = m_Materials[0];
            if (m != null && !m_Instances.Contains(m))
            {
                m = new Material(m) { name = m.name + " (Instance)" };
                m_Instances.Add(m);
                m_Materials[0] = m;
            }
        }

        /// <summary>
        /// Visibility here is a live frustum test of the current bounds against each active camera,
        /// with no occlusion or shadow casting. Unity instead reports whether any camera, scene
        /// view cameras included, actually rendered the renderer.
        /// </summary>
        public bool isVisible
        {
            get
            {
                if (!enabled || !gameObject.activeInHierarchy)
                {
                    return false;
                }
                Bounds b = bounds;
                foreach (Camera cam in Object.FindObjectsOfType<Camera>())
                {
                    if (cam.isActiveAndEnabled && GeometryUtility.TestPlanesAABB(GeometryUtility.CalculateFrustumPlanes(cam), b))
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        internal virtual Mesh boundsMesh
        {
            get
            {
                MeshFilter mf = GetComponent<MeshFilter>();
                return mf != null ? mf.sharedMesh : null;
            }
        }

        public Bounds bounds
        {
            get
            {
                Mesh mesh = boundsMesh;
                return mesh != null ? GeometryUtility.ToWorld(transform, mesh.bounds) : new Bounds(transform.position, Vector3.zero);
            }
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties) => m_Block.CopyFrom(properties);
        public void GetPropertyBlock(MaterialPropertyBlock dest) => dest.CopyFrom(m_Block);
    }

    public class MeshRenderer : Renderer
    {
        public int subMeshStartIndex { get; }
    }

    public class SkinnedMeshRenderer : Renderer
    {
        private Dictionary<int, float> m_Weights = new Dictionary<int, float>();

        public Mesh sharedMesh;
        public Transform[] bones = new Transform[0];
        public Transform rootBone;

        internal override Mesh boundsMesh => sharedMesh;

        public float GetBlendShapeWeight(int index) => m_Weights.TryGetValue(index, out float w) ? w : 0f;
        public void SetBlendShapeWeight(int index, float value) => m_Weights[index] = value;
    }

    public class ParticleSystemRenderer : Renderer
    {
    }

    public class LineRenderer : Renderer
    {
        private Gradient m_Gradient = new Gradient();

        public Gradient colorGradient
        {
            get { return m_Gradient.Copy(); }
            set { m_Gradient = value.Copy(); }
        }

        public Color startColor
        {
            get { return m_Gradient.Evaluate(0f); }
            set { m_Gradient.SetEnd(0, value); }
        }

        public Color endColor
        {
            get { return m_Gradient.Evaluate(1f); }
            set { m_Gradient.SetEnd(1, value); }
        }
    }

    public class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;
    }

    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color col, float time)
        {
            color = col;
            this.time = time;
        }
    }

    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time)
        {
            this.alpha = alpha;
            this.time = time;
        }
    }

    public class Gradient
    {
        private GradientColorKey[] m_ColorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        private GradientAlphaKey[] m_AlphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        public GradientColorKey[] colorKeys
        {
            get { return (GradientColorKey[])m_ColorKeys.Clone(); }
            set { m_ColorKeys = (GradientColorKey[])value.Clone(); }
        }

        public Color Evaluate(float time)
        {
            Color c = Sample(m_ColorKeys.Length, i => m_ColorKeys[i].time, i => m_ColorKeys[i].color, time);
            c.a = Sample(m_AlphaKeys.Length, i => m_AlphaKeys[i].time, i => new Color(0f, 0f, 0f, m_AlphaKeys[i].alpha), time).a;
            return c;
        }

        private static Color Sample(int count, System.Func<int, float> timeOf, System.Func<int, Color> valueOf, float t)
        {
            if (count == 0)
            {
                return Color.white;
            }
            if (t <= timeOf(0))
            {
                return valueOf(0);
            }
            for (int i = 1; i < count; i++)
            {
                if (t <= timeOf(i))
                {
                    float span = timeOf(i) - timeOf(i - 1);
                    return Color.Lerp(valueOf(i - 1), valueOf(i), span > 0f ? (t - timeOf(i - 1)) / span : 1f);
                }
            }
            return valueOf(count - 1);
        }

        internal void SetEnd(int end, Color color)
        {
            if (m_ColorKeys.Length > 0)
            {
                int i = end == 0 ? 0 : m_ColorKeys.Length - 1;
                m_ColorKeys[i].color = new Color(color.r, color.g, color.b, 1f);
            }
            if (m_AlphaKeys.Length > 0)
            {
                m_AlphaKeys[end == 0 ? 0 : m_AlphaKeys.Length - 1].alpha = color.a;
            }
        }

        internal Gradient Copy()
        {
            return new Gradient { m_ColorKeys = (GradientColorKey[])m_ColorKeys.Clone(), m_AlphaKeys = (GradientAlphaKey[])m_AlphaKeys.Clone() };
        }
    }
}
