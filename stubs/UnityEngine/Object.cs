// Stand-in for the Unity engine: the base Object (lifetime, destroyed-equals-null, Instantiate, Find).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{

    public class Object
    {
        static int s_nextId;
        internal int m_id = --s_nextId;
        internal void NewId() { m_id = --s_nextId; }
        internal bool m_destroyed;
        internal bool m_asset;
        string m_name = "";

        public string name
        {
            get { return this is Component c ? (c.m_gameObject == null ? "" : c.m_gameObject.m_name) : m_name; }
            set { if (this is Component c) c.m_gameObject.m_name = value; else m_name = value; }
        }

        internal string m_name_raw { get { return m_name; } set { m_name = value; } }

        public int GetInstanceID() => m_id;

        static bool IsNull(Object o) => (object)o == null || o.m_destroyed;
        public static implicit operator bool(Object o) => !IsNull(o);
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o == null ? m_destroyed : o is Object ob && this == ob;
        public override int GetHashCode() => m_id;
        public override string ToString() => name + " (" + GetType().FullName + ")";

        /// <summary>
        /// A null original fails with a NullReferenceException when Cloner.Clone calls
        /// original.GetType(). Unity throws an ArgumentException saying the object to instantiate
        /// is null.
        /// </summary>
        public static Object Instantiate(Object original) => Cloner.Clone(original, null, false, null, null);
        public static Object Instantiate(Object original, Transform parent) => Cloner.Clone(original, parent, false, null, null);
        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) => Cloner.Clone(original, parent, instantiateInWorldSpace, null, null);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Cloner.Clone(original, null, true, position, rotation);
        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Instantiate((Object)original, parent);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Instantiate((Object)original, parent, worldPositionStays);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Instantiate((Object)original, position, rotation);

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            GameObject go = obj as GameObject ?? (obj as Component)?.m_gameObject;
            if ((go != null ? go.transform.root.gameObject : obj).m_asset) Debug.LogError("Destroying assets is not permitted to avoid data loss.\nIf you really want to remove an asset use DestroyImmediate (theObject, true);");
            else PlayerLoop.ScheduleDestroy(obj, t);
        }
        public static void DestroyImmediate(Object obj) { if (!IsNull(obj)) PlayerLoop.DestroyNow(obj); }

        /// <summary>
        /// A child object silently marks its hierarchy root. Unity accepts only root GameObjects,
        /// or components on them, and logs a warning for anything else.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.m_dontDestroyOnLoad = true;
        }

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static Object FindObjectOfType(Type type) => FindObjectOfType(type, false);
        public static Object FindObjectOfType(Type type, bool includeInactive) => Find(type, includeInactive).FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => Find(typeof(T), false).Cast<T>().ToArray();
        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object => Find(typeof(T), includeInactive).Cast<T>().ToArray();

        static IEnumerable<Object> Find(Type type, bool includeInactive)
        {
            foreach (GameObject go in PlayerLoop.LiveObjects())
            {
                if (!includeInactive && !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (Component c in go.m_components)
                    if (type.IsInstanceOfType(c)) yield return c;
            }
            foreach (Object o in PlayerLoop.s_assets)
                if (!o.m_destroyed && type.IsInstanceOfType(o)) yield return o;
        }
    }

    static class Cloner
    {
        static readonly object Skip = new object();

        internal static Object Clone(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
        {
            if (original is Component comp)
            {
                GameObject g = (GameObject)Clone(comp.gameObject, parent, worldStays, pos, rot);
                return g.m_components[comp.gameObject.m_components.IndexOf(comp)];
            }
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            if (original is GameObject go)
            {
                PlayerLoop.s_suspend++;
                GameObject copy;
                try
                {
                    copy = CloneTree(go, map);
                    copy.m_name_raw = go.m_name_raw + "(Clone)";
                    foreach (var pair in map.ToList()) CopyFields(pair.Key, pair.Value, map, 0);
                    Transform t = copy.transform, src = go.transform;
                    if (parent != null)
                    {
                        t.SetParentRaw(parent);
                        // Only world position and rotation are restored, so the clone keeps the
                        // source's localScale under the new parent. Unity, with
                        // worldPositionStays, also adjusts the scale to keep the world scale.
                        if (worldStays && !pos.HasValue) { t.position = src.position; t.rotation = src.rotation; }
                    }
                    if (pos.HasValue) { t.position = pos.Value; t.rotation = rot.Value; }
                }
                finally { PlayerLoop.s_suspend--; }
                PlayerLoop.RefreshTree(copy);
                return copy;
            }
            Object o = (Object)Create(original.GetType());
            o.NewId();
            map[original] = o;
            CopyFields(original, o, map, 0);
            o.m_name_raw = original.m_name_raw + "(Clone)";
            if (o is ScriptableObject so) PlayerLoop.InitScriptableObject(so);
            return o;
        }

        static object Create(Type t)
        {
            try { return Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(t); }
        }

        static GameObject CloneTree(GameObject go, Dictionary<Object, Object> map)
        {
            GameObject c = new GameObject(go.m_name_raw);
            c.m_activeSelf = go.m_activeSelf;
            c.m_tag = go.m_tag;
            c.layer = go.layer;
            map[go] = c;
            foreach (Component comp in go.m_components)
            {
                Component d = c.AddRaw(comp.GetType());
                if (comp is Transform st)
                {
                    Transform dt = (Transform)d;
                    dt.m_localPosition = st.m_localPosition; dt.m_localRotation = st.m_localRotation; dt.m_localScale = st.m_localScale;
                }
                if (comp is Behaviour sb) ((Behaviour)d).m_enabled = sb.m_enabled;
                map[comp] = d;
            }
            foreach (Transform child in go.transform.m_children)
                CloneTree(child.gameObject, map).transform.SetParentRaw(c.transform);
            return c;
        }

        static readonly HashSet<Type> core = new HashSet<Type> { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(GameObject), typeof(ScriptableObject) };

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            for (Type t = src.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                if (core.Contains(t)) continue;
                bool engine = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (!engine && (f.IsNotSerialized || f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)))) continue;
                    object v = CopyValue(f.GetValue(src), map, engine, depth);
                    if (v != Skip) f.SetValue(dst, v);
                }
            }
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, bool engine, int depth)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out Object m) ? m : o;
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || depth > 10) return v;
            // A struct from outside both assemblies is returned whole, non-serialized fields
            // included, and only its serialized Object references are remapped. Unity copies only
            // structs marked [Serializable], and only their serialized fields.
            if (t.IsValueType)
            {
                if (t.Assembly == typeof(Object).Assembly || t.Assembly == typeof(object).Assembly) return v;
                CopyFields(v, v, map, depth + 1);
                return v;
            }
            // An element that comes back as Skip is shared by reference. So an array or List<T> of
            // a class without [Serializable] holds the source's own element objects in the clone,
            // whereas Unity does not serialize such a field at all.
            if (v is Array a && a.Rank == 1)
            {
                Array r = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) { object e = CopyValue(a.GetValue(i), map, engine, depth + 1); r.SetValue(e == Skip ? a.GetValue(i) : e, i); }
                return r;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList l = (IList)Activator.CreateInstance(t);
                foreach (object x in (IList)v) { object e = CopyValue(x, map, engine, depth + 1); l.Add(e == Skip ? x : e); }
                return l;
            }
            if (engine && v is IDictionary d && t.GetConstructor(Type.EmptyTypes) != null)
            {
                IDictionary r = (IDictionary)Activator.CreateInstance(t);
                foreach (DictionaryEntry e in d) r[e.Key] = e.Value is Object eo && map.TryGetValue(eo, out Object em) ? em : e.Value;
                return r;
            }
            if (!(v is Delegate) && (t.IsDefined(typeof(SerializableAttribute), false) || engine && t.Assembly == typeof(Object).Assembly))
            {
                object c = Create(t);
                CopyFields(v, c, map, depth + 1);
                return c;
            }
            return engine ? v : Skip;
        }
    }
}
