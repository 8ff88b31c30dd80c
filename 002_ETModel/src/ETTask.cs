/*
 * An awaitable that needs no allocation when already done. A null source means completed and
 * successful, so awaiting it runs the continuation inline and GetResult returns at once. Otherwise
 * every call is passed to the completion source. Coroutine awaits the task only to report its
 * exception.
 */
using System;
using System.Runtime.CompilerServices;

namespace ETModel
{
    /// <summary>
    /// An awaitable with no result. default(ETTask) (= CompletedTask) is already completed;
    /// otherwise it is the Task of an ETTaskCompletionSource. Coroutine() starts nothing new: it
    /// lets the task run on without awaiting it and logs its exception, if any, through Log.Error.
    /// </summary>
    [AsyncMethodBuilder(typeof(AsyncETTaskMethodBuilder))]
    public readonly struct ETTask
    {
        private readonly ETTaskCompletionSource source;

        public ETTask(ETTaskCompletionSource source)
        {
            this.source = source;
        }

        public static ETTask CompletedTask => default;

        public bool IsCompleted => this.source == null || this.source.IsCompleted;

        public Awaiter GetAwaiter()
        {
            return new Awaiter(this.source);
        }

        public void Coroutine()
        {
            Awaiter awaiter = this.GetAwaiter();
            // A task that is already done is checked right away, so a fault stored before
            // Coroutine was called is still logged.
            if (awaiter.IsCompleted)
            {
                LogFault(awaiter);
                return;
            }
            // This runs when the source completes. A Canceled task is logged as well, since
            // GetResult rethrows its exception too.
            awaiter.UnsafeOnCompleted(() => LogFault(awaiter));
        }

        private static void LogFault(Awaiter awaiter)
        {
            try
            {
                awaiter.GetResult();
            }
            catch (Exception e)
            {
                Log.Error(e);
            }
        }

        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            private readonly ETTaskCompletionSource source;

            public Awaiter(ETTaskCompletionSource source)
            {
                this.source = source;
            }

            public bool IsCompleted => this.source == null || this.source.IsCompleted;

            public void GetResult()
            {
                // Rethrows a stored fault or cancellation; on a pending source it throws
                // InvalidOperationException.
                this.source?.GetResult();
            }

            public void OnCompleted(Action continuation)
            {
                this.UnsafeOnCompleted(continuation);
            }

            public void UnsafeOnCompleted(Action continuation)
            {
                if (this.source == null)
                {
                    // There is nothing to wait for, so the continuation runs right here on the
                    // awaiting caller.
                    continuation();
                    return;
                }
                this.source.UnsafeOnCompleted(continuation);
            }
        }
    }
}
