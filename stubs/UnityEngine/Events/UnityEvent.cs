// Stand-in for the Unity engine: UnityEvent and UnityAction (runtime listeners only; a copy of the object does not keep them).
using System;

namespace UnityEngine.Events
{
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        private Delegate m_Calls;

        protected void AddDelegate(Delegate call)
        {
            m_Calls = Delegate.Combine(m_Calls, call);
        }

        protected void RemoveDelegate(Delegate call)
        {
            m_Calls = Delegate.RemoveAll(m_Calls, call);
        }

        protected Delegate[] Listeners => m_Calls?.GetInvocationList() ?? Array.Empty<Delegate>();
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => AddDelegate(call);
        public void RemoveListener(UnityAction<T0> call) => RemoveDelegate(call);
        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> a in Listeners) a(arg0);
        }
    }
}
