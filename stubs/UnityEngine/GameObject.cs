// Stand-in for the Unity engine: GameObject and Component.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum PrimitiveType { Sphere = 0, Capsule = 1, Cube = 3 }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal bool m_activeSelf = true;
        internal bool m_dontDestroyOnLoad;
        internal bool m_dying;
        internal string m_tag = "Untagged";
        /// <summary>
        /// A plain field with no range check, unlike Unity, which rejects a layer outside 0 to 31.
        /// </summary>
        public int layer;
        internal int m_sceneHandle = SceneManagement.SceneManager.handleForNewObjects;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            m_name_raw = name;
            m_components.Add(new Transform { m_gameObject = this });
            PlayerLoop.s_objects.Add(this);
        }
        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type t in components) AddComponent(t);
        }

        public Transform transform => (Transform)m_components[0];
        public bool activeSelf => m_activeSelf;
        public bool activeInHierarchy { get { Transform p = transform.m_parent; return m_activeSelf && (p == null || p.gameObject.activeInHierarchy); } }
        internal bool IsLive => !transform.root.gameObject.m_asset && !m_destroyed;
        public SceneManagement.Scene scene => new SceneManagement.Scene(transform.root.gameObject.m_dontDestroyOnLoad ? SceneManagement.SceneManager.dontDestroyOnLoadHandle : transform.root.gameObject.m_sceneHandle);
        /// <summary>
        /// Any string is accepted as a tag here, unlike Unity, which throws a UnityException when
        /// the tag is not defined.
        /// </summary>
        public string tag { get { return m_tag; } set { m_tag = value; } }
        public bool CompareTag(string tag) => m_tag == tag;

        public void SetActive(bool value)
        {
            if (m_activeSelf == value) return;
            m_activeSelf = value;
            PlayerLoop.RefreshTree(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            // Only the first type of each RequireComponent is added here, unlike Unity, which adds
            // every type the attribute names.
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (!rc.m_Type0.IsAbstract && GetComponent(rc.m_Type0) == null) AddComponent(rc.m_Type0);
            Component c = AddRaw(type);
            if (c is MonoBehaviour mb) PlayerLoop.Refresh(mb);
            return c;
        }

        internal Component AddRaw(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                Transform old = transform;
                if (old.GetType() == type) return old;
                Transform t = (Transform)Activator.CreateInstance(type, true);
                t.m_gameObject = this;
                t.m_localPosition = old.m_localPosition; t.m_localRotation = old.m_localRotation; t.m_localScale = old.m_localScale;
                t.m_parent = old.m_parent;
                if (t.m_parent != null) t.m_parent.m_children[t.m_parent.m_children.IndexOf(old)] = t;
                t.m_children.AddRange(old.m_children);
                foreach (Transform ch in t.m_children) ch.m_parent = t;
                old.m_destroyed = true;
                m_components[0] = t;
                return t;
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            c.m_gameObject = this;
            m_components.Add(c);
            FillSerializedCollections(c);
            return c;
        }

        // The serializer leaves no serialized list or array of a script null.
        static void FillSerializedCollections(Component c)
        {
            for (Type t = c.GetType(); t.Assembly != typeof(Object).Assembly; t = t.BaseType)
                foreach (System.Reflection.FieldInfo f in t.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
                {
                    Type ft = f.FieldType;
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsNotSerialized && !f.IsInitOnly && f.GetValue(c) == null
                        && (ft.IsArray && ft.GetArrayRank() == 1 || ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)))
                        f.SetValue(c, ft.IsArray ? Array.CreateInstance(ft.GetElementType(), 0) : Activator.CreateInstance(ft));
                }
        }

        public T GetComponent<T>() { foreach (Component c in m_components) if (c is T t) return t; return default(T); }
        public Component GetComponent(Type type) { foreach (Component c in m_components) if (type.IsInstanceOfType(c)) return c; return null; }
        public T[] GetComponents<T>() => m_components.OfType<T>().ToArray();

        IEnumerable<GameObject> Descendants(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            yield return this;
            foreach (Transform ch in transform.m_children.ToArray())
                foreach (GameObject g in ch.gameObject.Descendants(includeInactive)) yield return g;
        }

        IEnumerable<GameObject> Ancestors(bool includeInactive)
        {
            for (Transform t = transform; t != null; t = t.m_parent)
                if (includeInactive || t.gameObject.activeInHierarchy) yield return t.gameObject;
        }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => Descendants(includeInactive).SelectMany(g => g.m_components).OfType<T>().FirstOrDefault();
        public Component GetComponentInChildren(Type type, bool includeInactive) => Descendants(includeInactive).SelectMany(g => g.m_components).FirstOrDefault(type.IsInstanceOfType);
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => Descendants(includeInactive).SelectMany(g => g.m_components).OfType<T>().ToArray();
        public T GetComponentInParent<T>() => GetComponentInParent<T>(false);
        public T GetComponentInParent<T>(bool includeInactive) => Ancestors(includeInactive).SelectMany(g => g.m_components).OfType<T>().FirstOrDefault();

        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                string path = name.TrimStart('/');
                int i = path.IndexOf('/');
                string rootName = i < 0 ? path : path.Substring(0, i);
                foreach (GameObject g in PlayerLoop.LiveObjects())
                {
                    if (g.transform.m_parent != null || g.m_name_raw != rootName) continue;
                    Transform t = i < 0 ? g.transform : g.transform.Find(path.Substring(i + 1));
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                return null;
            }
            return PlayerLoop.LiveObjects().FirstOrDefault(g => g.m_name_raw == name && g.activeInHierarchy);
        }

        public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);
        /// <summary>
        /// A tag that is not defined gives null in this stub, unlike Unity, which throws a
        /// UnityException.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) => PlayerLoop.LiveObjects().FirstOrDefault(g => g.m_tag == tag && g.activeInHierarchy);
        public static GameObject[] FindGameObjectsWithTag(string tag) => PlayerLoop.LiveObjects().Where(g => g.m_tag == tag && g.activeInHierarchy).ToArray();

        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            GameObject g = new GameObject(type.ToString());
            // The mesh is a new Mesh with only its name set, not Unity's built-in primitive mesh.
            g.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = type.ToString() };
            g.AddComponent<MeshRenderer>();
            if (type == PrimitiveType.Cube) g.AddComponent<BoxCollider>();
            else if (type == PrimitiveType.Sphere) g.AddComponent<SphereCollider>();
            else g.AddComponent<CapsuleCollider>();
            return g;
        }
    }

    public class Component : Object
    {
        internal GameObject m_gameObject;
        public GameObject gameObject => m_gameObject;
        public Transform transform => m_gameObject.transform;
        public string tag { get { return m_gameObject.tag; } set { m_gameObject.tag = value; } }
        public bool CompareTag(string tag) => m_gameObject.CompareTag(tag);
        public T GetComponent<T>() => m_gameObject.GetComponent<T>();
        public T[] GetComponents<T>() => m_gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>() => m_gameObject.GetComponentInChildren<T>();
        public T GetComponentInChildren<T>(bool includeInactive) => m_gameObject.GetComponentInChildren<T>(includeInactive);
        public Component GetComponentInChildren(Type type, bool includeInactive) => m_gameObject.GetComponentInChildren(type, includeInactive);
        public T[] GetComponentsInChildren<T>() => m_gameObject.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => m_gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => m_gameObject.GetComponentInParent<T>();
        public T GetComponentInParent<T>(bool includeInactive) => m_gameObject.GetComponentInParent<T>(includeInactive);
    }
}
