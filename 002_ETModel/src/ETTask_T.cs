/*
 * Both ETTask<T> and its Awaiter carry the same pair, a source and a result, and read the result
 * from whichever is set: a null source means the value is already there. An await goes through
 * GetAwaiter, IsCompleted, UnsafeOnCompleted and GetResult. Coroutine runs that same sequence by
 * hand, with LogFault as the continuation.
 */
using System;
using System.Runtime.CompilerServices;

namespace ETModel
{
    /// <summary>
    /// An awaitable with a result of type T: either a value already there (default(ETTask&lt;T&gt;)
    /// holds default(T)) or the Task of an ETTaskCompletionSource&lt;T&gt;. Coroutine() lets it
    /// run on without awaiting and logs its exception, if any, through Log.Error.
    /// </summary>
    [AsyncMethodBuilder(typeof(AsyncETTaskMethodBuilder<>))]
    public readonly struct ETTask<T>
    {
        private readonly ETTaskCompletionSource<T> source;
        private readonly T result;

        public ETTask(T result)
        {
            this.source = null;
            this.result = result;
        }

        public ETTask(ETTaskCompletionSource<T> source)
        {
            this.source = source;
            this.result = default;
        }

        /// <summary>
        /// True for default(ETTask&lt;T&gt;) as well, since its source is null.
        /// </summary>
        public bool IsCompleted => this.source == null || this.source.IsCompleted;

        public Awaiter GetAwaiter()
        {
            return new Awaiter(this.source, this.result);
        }

        public void Coroutine()
        {
            Awaiter awaiter = this.GetAwaiter();
            if (awaiter.IsCompleted)
            {
                LogFault(awaiter);
                return;
            }
            // The lambda holds its own copy of the awaiter. As a struct of two readonly fields,
            // the copy points at the same source, so GetResult later reads that source's outcome.
            awaiter.UnsafeOnCompleted(() => LogFault(awaiter));
        }

        private static void LogFault(Awaiter awaiter)
        {
            try
            {
                // The exception is only logged and not rethrown, and a result, if there is one, is
                // dropped.
                awaiter.GetResult();
            }
            catch (Exception e)
            {
                Log.Error(e);
            }
        }

        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            private readonly ETTaskCompletionSource<T> source;
            private readonly T result;

            public Awaiter(ETTaskCompletionSource<T> source, T result)
            {
                this.source = source;
                this.result = result;
            }

            public bool IsCompleted => this.source == null || this.source.IsCompleted;

            public T GetResult()
            {
                return this.source == null ? this.result : this.source.GetResult();
            }

            public void OnCompleted(Action continuation)
            {
                this.UnsafeOnCompleted(continuation);
            }

            public void UnsafeOnCompleted(Action continuation)
            {
                if (this.source == null)
                {
                    // With nothing pending, the continuation runs at once on the caller's stack
                    // rather than being queued.
                    continuation();
                    return;
                }
                this.source.UnsafeOnCompleted(continuation);
            }
        }
    }
}
