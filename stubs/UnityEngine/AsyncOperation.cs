// Stand-in for the Unity engine: AsyncOperation (finishes on a later frame of the player loop).
using System;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        private Action<AsyncOperation> m_Completed;
        private readonly Func<bool> m_Step;

        public bool isDone { get; private set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;

        public event Action<AsyncOperation> completed
        {
            add
            {
                if (isDone)
                {
                    value?.Invoke(this);
                }
                else
                {
                    m_Completed += value;
                }
            }
            remove => m_Completed -= value;
        }

        internal AsyncOperation(Func<AsyncOperation, bool> step)
        {
            m_Step = () => step(this);
            FrameLoop.EveryFrame(Tick);
        }

        private bool Tick()
        {
            if (!m_Step())
            {
                return true;
            }
            progress = 1f;
            isDone = true;
            m_Completed?.Invoke(this);
            m_Completed = null;
            return false;
        }
    }

    internal static class FrameLoop
    {
        internal static void EveryFrame(Func<bool> step)
        {
            EngineHost.Post(() =>
            {
                if (step())
                {
                    EveryFrame(step);
                }
            });
        }
    }
}
