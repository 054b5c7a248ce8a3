using System;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// Each test starts and ends with a fresh engine stand-in.
    public abstract class EngineTest : IDisposable
    {
        protected EngineTest()
        {
            EngineHost.Reset();
        }

        public void Dispose()
        {
            EngineHost.Reset();
        }

        protected static T Add<T>(string name = null, GameObject parent = null) where T : Component
        {
            var go = new GameObject(name ?? typeof(T).Name);
            if (parent != null)
            {
                go.transform.SetParent(parent.transform, false);
            }
            return go.AddComponent<T>();
        }

        protected static void Frames(int count = 1)
        {
            EngineHost.Frame(count);
        }
    }
}
