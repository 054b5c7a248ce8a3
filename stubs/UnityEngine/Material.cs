// Stand-in for the Unity engine: Shader (found by name among registered shaders), Material and MaterialPropertyBlock.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
        private static readonly Dictionary<string, int> s_Ids = new Dictionary<string, int>();

        internal int renderQueue = 2000;

        public Shader(string name)
        {
            this.name = name;
        }

        public static Shader Add(Shader shader)
        {
            s_Shaders[shader.name] = shader;
            return shader;
        }

        public static Shader Find(string name)
        {
            return name != null && s_Shaders.TryGetValue(name, out Shader s) && s != null ? s : null;
        }

        public static int PropertyToID(string name)
        {
            if (!s_Ids.TryGetValue(name, out int id))
            {
                id = s_Ids.Count;
                s_Ids[name] = id;
            }
            return id;
        }

        public static void ResetStandIn()
        {
            s_Shaders.Clear();
        }
    }

    public class MaterialPropertyBlock
    {
        internal Dictionary<int, object> values = new Dictionary<int, object>();

        public void SetFloat(int nameID, float value) => values[nameID] = value;
        public void SetColor(int nameID, Color value) => values[nameID] = value;
        public float GetFloat(string name) => GetFloat(Shader.PropertyToID(name));
        public float GetFloat(int nameID) => values.TryGetValue(nameID, out object v) && v is float f ? f : 0f;
        public Color GetColor(string name) => GetColor(Shader.PropertyToID(name));
        public Color GetColor(int nameID) => values.TryGetValue(nameID, out object v) && v is Color c ? c : default(Color);

        internal void CopyFrom(MaterialPropertyBlock other)
        {
            values = other == null ? new Dictionary<int, object>() : new Dictionary<int, object>(other.values);
        }
    }

    public class Material : Object
    {
        private Dictionary<int, object> m_Values = new Dictionary<int, object>();
        private List<string> m_Keywords = new List<string>();
        private int m_RenderQueue = -1;

        public Shader shader;

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader != null ? shader.name : "";
        }

        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            CopyPropertiesFromMaterial(source);
        }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public int renderQueue
        {
            get { return m_RenderQueue >= 0 ? m_RenderQueue : (shader != null ? shader.renderQueue : 2000); }
            set { m_RenderQueue = value; }
        }

        public string[] shaderKeywords
        {
            get { return m_Keywords.ToArray(); }
            set { m_Keywords = value == null ? new List<string>() : value.Distinct().ToList(); }
        }

        public void EnableKeyword(string keyword)
        {
            if (!m_Keywords.Contains(keyword))
            {
                m_Keywords.Add(keyword);
            }
        }

        public void DisableKeyword(string keyword) => m_Keywords.Remove(keyword);
        public bool IsKeywordEnabled(string keyword) => m_Keywords.Contains(keyword);

        /// <summary>
        /// Empty body, so the pass name and flag are ignored. In Unity this turns the named shader
        /// pass on or off for the material.
        /// </summary>
        public void SetShaderPassEnabled(string passName, bool enabled) { }

        /// <summary>
        /// Empty body, so the tag is dropped. In Unity the override tag is stored on the material,
        /// and GetTag then returns it.
        /// </summary>
        public void SetOverrideTag(string tag, string val) { }

        public void CopyPropertiesFromMaterial(Material mat)
        {
            m_Values = new Dictionary<int, object>(mat.m_Values);
            m_Keywords = new List<string>(mat.m_Keywords);
            m_RenderQueue = mat.m_RenderQueue;
        }

        /// <summary>
        /// True only after a value has been set under this name on this material. In Unity,
        /// HasProperty asks whether the material's shader declares the property, whether or not it
        /// was set.
        /// </summary>
        public bool HasProperty(string name) => m_Values.ContainsKey(Shader.PropertyToID(name));

        private T Get<T>(int id)
        {
            return m_Values.TryGetValue(id, out object v) && v is T t ? t : default(T);
        }

        public void SetFloat(string name, float value) => m_Values[Shader.PropertyToID(name)] = value;
        public float GetFloat(string name) => GetFloat(Shader.PropertyToID(name));
        public float GetFloat(int nameID) => Get<float>(nameID);
        public void SetColor(string name, Color value) => m_Values[Shader.PropertyToID(name)] = value;
        public Color GetColor(string name) => GetColor(Shader.PropertyToID(name));
        public Color GetColor(int nameID) => m_Values.TryGetValue(nameID, out object v) && v is Vector4 c ? (Color)c : Get<Color>(nameID);
        public void SetVector(string name, Vector4 value) => m_Values[Shader.PropertyToID(name)] = value;
        public void SetTexture(string name, Texture value) => m_Values[Shader.PropertyToID(name)] = value;
        public Texture GetTexture(string name) => GetTexture(Shader.PropertyToID(name));
        public Texture GetTexture(int nameID) => m_Values.TryGetValue(nameID, out object v) ? v as Texture : null;

    }
}
