// Stand-in for the Unity engine: the player loop (messages, coroutines, Invoke, Destroy, posted continuations).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    internal sealed class InvokeEntry
    {
        public MonoBehaviour owner;
        public string method;
        public float time;
    }

    internal sealed class EngineSynchronizationContext : SynchronizationContext
    {
        public override void Post(SendOrPostCallback d, object state) { PlayerLoop.Post(() => d(state)); }
        /// <summary>
        /// Send runs the callback at once on the calling thread, even off the main thread. Unity's
        /// context does that only on the main thread; from another thread it queues the callback
        /// for the main thread and blocks until it has run.
        /// </summary>
        public override void Send(SendOrPostCallback d, object state) { d(state); }
        public override SynchronizationContext CreateCopy() => this;
    }

    internal static class PlayerLoop
    {
        internal static readonly List<GameObject> s_objects = new List<GameObject>();
        internal static readonly List<Object> s_assets = new List<Object>();
        internal static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        internal static readonly List<InvokeEntry> s_invokes = new List<InvokeEntry>();
        static readonly List<KeyValuePair<Object, float>> s_destroys = new List<KeyValuePair<Object, float>>();
        static readonly List<Action> s_posted = new List<Action>();
        static readonly Dictionary<(Type, string, int), MethodInfo> s_methods = new Dictionary<(Type, string, int), MethodInfo>();
        static readonly EngineSynchronizationContext s_context = new EngineSynchronizationContext();
        internal static int s_suspend;

        internal static void InstallContext() { SynchronizationContext.SetSynchronizationContext(s_context); }

        internal static List<GameObject> LiveObjects() => s_objects.Where(g => !g.m_destroyed && g.IsLive).ToList();

        internal static int RootIndex(Transform t) => LiveObjects().Where(g => g.transform.m_parent == null).ToList().IndexOf(t.gameObject);

        internal static MethodInfo FindMethod(Type type, string name, int argc)
        {
            var key = (type, name, argc);
            if (s_methods.TryGetValue(key, out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length == argc && !m.IsGenericMethodDefinition) { found = m; break; }
                if (found != null) break;
            }
            s_methods[key] = found;
            return found;
        }

        internal static void Send(Object target, string message)
        {
            MethodInfo m = FindMethod(target.GetType(), message, 0);
            if (m == null) return;
            try
            {
                object r = m.Invoke(target, null);
                if (r is IEnumerator e && target is MonoBehaviour mb) mb.StartCoroutine(e);
            }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException); }
        }

        internal static void SendToAll(string message)
        {
            foreach (MonoBehaviour mb in s_behaviours.ToArray())
                if (!mb.m_destroyed && mb.m_awoken) Send(mb, message);
        }

        internal static void Refresh(MonoBehaviour b)
        {
            if (b.m_destroyed || s_suspend > 0 || b.m_gameObject == null) return;
            GameObject go = b.m_gameObject;
            bool active = go.activeInHierarchy && go.IsLive;
            if (active && !b.m_awoken)
            {
                b.m_awoken = true;
                s_behaviours.Add(b);
                Send(b, "Awake");
                if (b.m_destroyed) return;
                active = go.activeInHierarchy && go.IsLive;
            }
            bool want = active && b.m_enabled && b.m_awoken;
            if (want && !b.m_onEnabled) { b.m_onEnabled = true; Send(b, "OnEnable"); }
            else if (!want && b.m_onEnabled) { b.m_onEnabled = false; Send(b, "OnDisable"); }
            if (!active) StopCoroutines(b, c => true);
        }

        internal static void RefreshTree(GameObject go)
        {
            if (s_suspend > 0) return;
            var list = new List<MonoBehaviour>();
            Collect(go, g => list.AddRange(g.m_components.OfType<MonoBehaviour>()));
            foreach (MonoBehaviour mb in list) Refresh(mb);
        }

        static void Collect(GameObject go, Action<GameObject> f)
        {
            f(go);
            foreach (Transform c in go.transform.m_children.ToArray()) Collect(c.gameObject, f);
        }

        internal static void InitScriptableObject(ScriptableObject so)
        {
            s_assets.Add(so);
            Send(so, "Awake");
            Send(so, "OnEnable");
        }

        internal static void ScheduleDestroy(Object o, float t) { s_destroys.Add(new KeyValuePair<Object, float>(o, Time.time + t)); }

        static void ProcessDestroys()
        {
            for (int i = 0; i < s_destroys.Count; i++)
            {
                if (s_destroys[i].Value > Time.time) continue;
                Object o = s_destroys[i].Key;
                s_destroys.RemoveAt(i--);
                DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object o)
        {
            if (o.m_destroyed) return;
            if (o is GameObject go)
            {
                if (go.m_dying) return;
                var list = new List<GameObject>();
                Collect(go, list.Add);
                foreach (GameObject g in list) g.m_dying = true;
                foreach (MonoBehaviour mb in list.SelectMany(g => g.m_components.OfType<MonoBehaviour>()).ToList())
                    if (mb.m_onEnabled) { mb.m_onEnabled = false; Send(mb, "OnDisable"); }
                foreach (MonoBehaviour mb in list.SelectMany(g => g.m_components.OfType<MonoBehaviour>()).ToList())
                    if (mb.m_awoken && !mb.m_destroyCalled) { mb.m_destroyCalled = true; Send(mb, "OnDestroy"); }
                if (go.transform.m_parent != null) go.transform.SetParentRaw(null);
                foreach (GameObject g in list)
                {
                    foreach (Component c in g.m_components) MarkDead(c);
                    g.m_destroyed = true;
                    s_objects.Remove(g);
                }
            }
            else if (o is Component c)
            {
                if (c is Transform) { Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead."); return; }
                if (c is MonoBehaviour mb)
                {
                    if (mb.m_onEnabled) { mb.m_onEnabled = false; Send(mb, "OnDisable"); }
                    if (mb.m_awoken && !mb.m_destroyCalled) { mb.m_destroyCalled = true; Send(mb, "OnDestroy"); }
                }
                c.m_gameObject.m_components.Remove(c);
                MarkDead(c);
            }
            else
            {
                if (o is ScriptableObject) { Send(o, "OnDisable"); Send(o, "OnDestroy"); }
                o.m_destroyed = true;
                s_assets.Remove(o);
            }
        }

        static void MarkDead(Component c)
        {
            c.m_destroyed = true;
            if (c is MonoBehaviour mb)
            {
                s_behaviours.Remove(mb);
                StopCoroutines(mb, x => true);
                s_invokes.RemoveAll(i => i.owner == mb);
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine { m_owner = owner, m_frame = Time.frameCount };
            c.m_stack.Push(routine);
            s_coroutines.Add(c);
            Advance(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> pred)
        {
            foreach (Coroutine c in s_coroutines.Where(c => c.m_owner == owner && pred(c)).ToList()) Finish(c);
        }

        static void Finish(Coroutine c)
        {
            c.m_done = true;
            s_coroutines.Remove(c);
        }

        static void Advance(Coroutine c)
        {
            while (!c.m_done && c.m_stack.Count > 0)
            {
                IEnumerator top = c.m_stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Finish(c); return; }
                if (c.m_done) return;
                if (!more) { c.m_stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator ie) { c.m_stack.Push(ie); continue; }
                c.m_wait = y;
                c.m_frame = Time.frameCount;
                if (y is WaitForSeconds w) c.m_resumeAt = Time.time + w.m_Seconds;
                return;
            }
            Finish(c);
        }

        enum Phase { Fixed, Update, End }

        static bool Ready(Coroutine c, Phase p)
        {
            object w = c.m_wait;
            if (w is WaitForEndOfFrame) return p == Phase.End;
            if (w is WaitForFixedUpdate) return p == Phase.Fixed;
            if (p != Phase.Update || c.m_frame >= Time.frameCount) return false;
            if (w is WaitForSeconds) return Time.time >= c.m_resumeAt;
            if (w is Coroutine other) return other.m_done;
            if (w is AsyncOperation op) return op.isDone;
            return true;
        }

        static void StepCoroutines(Phase p)
        {
            foreach (Coroutine c in s_coroutines.ToArray())
                if (!c.m_done && !c.m_owner.m_destroyed && Ready(c, p)) Advance(c);
        }

        static void RunInvokes()
        {
            foreach (InvokeEntry e in s_invokes.ToArray())
            {
                if (!s_invokes.Contains(e) || Time.time < e.time) continue;
                s_invokes.Remove(e);
                MethodInfo m = FindMethod(e.owner.GetType(), e.method, 0);
                if (m == null) { Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.method + " couldn't be called."); continue; }
                try { m.Invoke(e.owner, null); }
                catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException); }
            }
        }

        internal static void Post(Action a) { lock (s_posted) s_posted.Add(a); }

        static void PumpPosted()
        {
            Action[] run;
            lock (s_posted) { run = s_posted.ToArray(); s_posted.Clear(); }
            foreach (Action a in run)
            {
                try { a(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        static void RunStarts()
        {
            foreach (MonoBehaviour mb in s_behaviours.ToArray())
                if (mb.m_onEnabled && !mb.m_started && !mb.m_destroyed) { mb.m_started = true; Send(mb, "Start"); }
        }

        // Like Unity, a behaviour enabled during the pass is first called in the next pass.
        static void SendUpdate(string message)
        {
            foreach (MonoBehaviour mb in s_behaviours.Where(b => b.m_onEnabled && b.m_started).ToArray())
                if (mb.m_onEnabled && !mb.m_destroyed) Send(mb, message);
        }

        internal static void RunFrame(float dt)
        {
            InstallContext();
            Time.BeginFrame(dt);
            RunStarts();
            while (Time.FixedStepDue)
            {
                Time.BeginFixed();
                SendUpdate("FixedUpdate");
                Physics.Simulate(Time.fixedDeltaTime);
                StepCoroutines(Phase.Fixed);
                Time.s_inFixed = false;
            }
            PumpPosted();
            RunStarts();
            SendUpdate("Update");
            RunInvokes();
            StepCoroutines(Phase.Update);
            RunStarts();
            Animator.IKPass();
            SendUpdate("LateUpdate");
            AudioSource.MixFrame();
            StepCoroutines(Phase.End);
            ProcessDestroys();
            Input.EndFrame();
        }

        internal static void ResetAll()
        {
            foreach (GameObject g in s_objects.ToArray())
                if (!g.m_destroyed && g.transform.m_parent == null) DestroyNow(g);
            foreach (Object o in s_assets.ToArray()) DestroyNow(o);
            s_objects.Clear();
            s_assets.Clear();
            s_behaviours.Clear();
            s_coroutines.Clear();
            s_invokes.Clear();
            s_destroys.Clear();
            lock (s_posted) s_posted.Clear();
            s_suspend = 0;
        }
    }
}
