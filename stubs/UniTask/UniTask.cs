// Stand-in for UniTask's UniTask (UniRx.Async, the package's old namespace): an awaitable task run
// on the player loop; `async UniTask` methods are built by AsyncUniTaskMethodBuilder. The default
// value is a completed task. A failed task throws its exception to whoever awaits it.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UniRx.Async
{
    [AsyncMethodBuilder(typeof(CompilerServices.AsyncUniTaskMethodBuilder))]
    public readonly partial struct UniTask
    {
        private readonly UniTaskSource source;

        internal UniTask(UniTaskSource source)
        {
            this.source = source;
        }

        public Awaiter GetAwaiter()
        {
            return new Awaiter(source);
        }

        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            private readonly UniTaskSource source;

            internal Awaiter(UniTaskSource source)
            {
                this.source = source;
            }

            public bool IsCompleted => source == null || source.IsCompleted;

            public void GetResult()
            {
                source?.GetResult();
            }

            public void OnCompleted(Action continuation)
            {
                UnsafeOnCompleted(continuation);
            }

            public void UnsafeOnCompleted(Action continuation)
            {
                if (source == null)
                {
                    continuation();
                    return;
                }
                source.OnCompleted(continuation);
            }
        }
    }

    // The state of one pending task: finished once, then its continuations run at once, in order.
    internal sealed class UniTaskSource
    {
        private List<Action> continuations;
        private Exception exception;

        public bool IsCompleted { get; private set; }

        // Set once the task was handed out pending: if it then fails with nobody awaiting it, the
        // exception is logged rather than lost.
        public bool HandedOut { get; set; }

        public void SetResult()
        {
            Finish(null);
        }

        public void SetException(Exception e)
        {
            Finish(e);
        }

        public void GetResult()
        {
            if (!IsCompleted)
            {
                throw new InvalidOperationException("The UniTask has not completed yet.");
            }
            if (exception != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(exception).Throw();
            }
        }

        public void OnCompleted(Action continuation)
        {
            if (IsCompleted)
            {
                continuation();
                return;
            }
            (continuations ??= new List<Action>()).Add(continuation);
        }

        private void Finish(Exception e)
        {
            if (IsCompleted)
            {
                return;
            }
            IsCompleted = true;
            exception = e;
            var pending = continuations;
            continuations = null;
            if (pending == null)
            {
                if (e != null && HandedOut)
                {
                    UnityEngine.Debug.LogException(e);
                }
                return;
            }
            foreach (var continuation in pending)
            {
                continuation();
            }
        }
    }
}
