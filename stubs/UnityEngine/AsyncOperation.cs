// Stand-in for the Unity engine: AsyncOperation (finishes on a later frame of the player loop).
using System;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        private readonly Func<bool> m_Step;

        /// <summary>
        /// Only isDone is kept; progress, priority and the completed event are absent.
        /// </summary>
        public bool isDone { get; private set; }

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
            isDone = true;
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
