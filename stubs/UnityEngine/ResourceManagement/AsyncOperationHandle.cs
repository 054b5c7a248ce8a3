// Stand-in for the Addressables package: AsyncOperationHandle (completes on a later frame of the player loop).
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public enum AsyncOperationStatus
    {
        None,
        Succeeded,
        Failed
    }

    internal class Operation
    {
        internal object result;
        internal AsyncOperationStatus status;
        internal bool isDone;
        internal float percent;
        internal Action onDone;

        internal void Finish(object value, bool succeeded)
        {
            result = value;
            status = succeeded ? AsyncOperationStatus.Succeeded : AsyncOperationStatus.Failed;
            percent = 1f;
            isDone = true;
            Action done = onDone;
            onDone = null;
            done?.Invoke();
        }

        internal void WhenDone(Action action)
        {
            if (isDone)
            {
                action();
            }
            else
            {
                onDone += action;
            }
        }
    }

    public struct AsyncOperationHandle
    {
        internal readonly Operation m_Op;

        internal AsyncOperationHandle(Operation op)
        {
            m_Op = op;
        }

        public bool IsDone => m_Op.isDone;
        public float PercentComplete => m_Op.percent;
    }

    public struct AsyncOperationHandle<TObject>
    {
        internal readonly Operation m_Op;

        internal AsyncOperationHandle(Operation op)
        {
            m_Op = op;
        }

        public AsyncOperationStatus Status => m_Op.status;
        public TObject Result => m_Op.result is TObject value ? value : default;

        public Task<TObject> Task
        {
            get
            {
                var source = new TaskCompletionSource<TObject>();
                AsyncOperationHandle<TObject> self = this;
                m_Op.WhenDone(() => source.SetResult(self.Result));
                return source.Task;
            }
        }

        public OperationAwaiter<TObject> GetAwaiter() => new OperationAwaiter<TObject>(m_Op);

        public static implicit operator AsyncOperationHandle(AsyncOperationHandle<TObject> handle) => new AsyncOperationHandle(handle.m_Op);
    }

    public struct OperationAwaiter<TObject> : INotifyCompletion
    {
        private readonly Operation m_Op;

        internal OperationAwaiter(Operation op)
        {
            m_Op = op;
        }

        public bool IsCompleted => m_Op.isDone;

        public void OnCompleted(Action continuation)
        {
            m_Op.WhenDone(continuation);
        }

        public TObject GetResult() => m_Op.result is TObject value ? value : default;
    }
}
