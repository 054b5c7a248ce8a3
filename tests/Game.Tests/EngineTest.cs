/*
 * Gives each derived test class a clean start: xUnit builds a new instance per test and disposes
 * it afterwards, and both points reset the engine host and the game's static state. Parallel runs
 * are off because that state is shared. Add puts a component on a fresh, optionally parented
 * GameObject; Frames advances the host.
 */
using System;
using System.Reflection;
using GameManagement;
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
            Reset();
        }

        public void Dispose()
        {
            Reset();
        }

        // The engine reloads the game's static state on each start; here it is cleared by hand.
        static void Reset()
        {
            EngineHost.Reset();
            typeof(GameStateMachine).GetProperty(nameof(GameStateMachine.IsInitialized)).SetValue(null, false);
            // OnInitialized is a non-public static field, so it is cleared through reflection.
            typeof(GameStateMachine).GetField(nameof(GameStateMachine.OnInitialized), BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            SettingsManager.UGCRestriction = false;
            SettingsManager.MPRestriction = false;
            GameplayEvents.GameModeInstance.Current = null;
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
