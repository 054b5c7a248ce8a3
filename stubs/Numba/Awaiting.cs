// Stand-in for the Numba awaiting package: awaiting yield instructions, resumed in the engine's loop on a later frame.
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Numba
{
    public static class FrameScheduler
    {
        public static void WhenTrue(Func<bool> condition, Action continuation)
        {
            EngineHost.Post(() =>
            {
                if (condition())
                {
                    continuation();
                }
                else
                {
                    WhenTrue(condition, continuation);
                }
            });
        }
    }
}

namespace Numba.Awaiting.Engine
{
    public struct YieldAwaiter : INotifyCompletion
    {
        private readonly Func<bool> m_Done;

        public YieldAwaiter(Func<bool> done)
        {
            m_Done = done;
        }

        public bool IsCompleted => false;

        public void OnCompleted(Action continuation)
        {
            FrameScheduler.WhenTrue(m_Done, continuation);
        }

        public void GetResult()
        {
        }
    }
}

public class WaitForUpdate : CustomYieldInstruction
{
    public override bool keepWaiting => false;

    public Numba.Awaiting.Engine.YieldAwaiter GetAwaiter() => new Numba.Awaiting.Engine.YieldAwaiter(() => true);
}

public static class AwaitExtensions
{
    public static Numba.Awaiting.Engine.YieldAwaiter GetAwaiter(this CustomYieldInstruction instruction)
    {
        return new Numba.Awaiting.Engine.YieldAwaiter(() => !instruction.keepWaiting);
    }
}
