/*
 * Drives an async method that returns ETTask<T>, along one of three paths. Start runs the state
 * machine at once on the caller. If the method finishes without suspending, SetResult stores the
 * value in the struct and Task wraps it, so no completion source is made. The first await that
 * suspends creates the completion source and a runner that holds the state machine, and every
 * later await reuses that runner's delegate. SetResult or SetException then completes the source,
 * and Task hands out that source's task.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Security;

namespace ETModel
{
    /// <summary>
    /// Lets async methods return ETTask&lt;T&gt;; as AsyncETTaskMethodBuilder, a completion source
    /// is created only when the method suspends or throws, and a method that finishes
    /// synchronously returns its value in the task itself.
    /// </summary>
    public struct AsyncETTaskMethodBuilder<T>
    {
        private ETTaskCompletionSource<T> tcs;
        private Action moveNext;
        private T result;

        [DebuggerHidden]
        public static AsyncETTaskMethodBuilder<T> Create()
        {
            return new AsyncETTaskMethodBuilder<T>();
        }

        [DebuggerHidden]
        public ETTask<T> Task
        {
            get
            {
                // Once a source exists it is the only answer, so the task read after a suspension
                // or a throw is the same one that gets completed later.
                if (this.tcs != null)
                {
                    return this.tcs.Task;
                }
                // No runner means the method never suspended, so the value from SetResult (for
                // example 5) comes back inside the task itself.
                if (this.moveNext == null)
                {
                    return new ETTask<T>(this.result);
                }
                this.tcs = new ETTaskCompletionSource<T>();
                return this.tcs.Task;
            }
        }

        [DebuggerHidden]
        public void SetException(Exception exception)
        {
            // A method that throws before its first suspension has no source yet. Making one here
            // lets Task return a task that has already faulted.
            if (this.tcs == null)
            {
                this.tcs = new ETTaskCompletionSource<T>();
            }
            // Cancellation is kept apart, so awaiting the task rethrows the
            // OperationCanceledException with the Canceled status rather than Faulted.
            if (exception is OperationCanceledException ex)
            {
                this.tcs.TrySetCanceled(ex);
                return;
            }
            this.tcs.TrySetException(exception);
        }

        [DebuggerHidden]
        public void SetResult(T ret)
        {
            // This is still the synchronous path: nobody holds a task yet, so the value is only
            // stored for the Task getter to wrap.
            if (this.moveNext == null)
            {
                this.result = ret;
                return;
            }
            if (this.tcs == null)
            {
                this.tcs = new ETTaskCompletionSource<T>();
            }
            this.tcs.TrySetResult(ret);
        }

        [DebuggerHidden]
        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion
            where TStateMachine : IAsyncStateMachine
        {
            // Only the first suspension builds the runner. The state machine is copied into it,
            // and later awaits pass the same delegate.
            if (this.moveNext == null)
            {
                if (this.tcs == null)
                {
                    this.tcs = new ETTaskCompletionSource<T>();
                }
                MoveNextRunner<TStateMachine> moveNextRunner = new MoveNextRunner<TStateMachine>();
                this.moveNext = moveNextRunner.Run;
                moveNextRunner.StateMachine = stateMachine;
            }
            awaiter.OnCompleted(this.moveNext);
        }

        [DebuggerHidden]
        [SecuritySafeCritical]
        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion
            where TStateMachine : IAsyncStateMachine
        {
            if (this.moveNext == null)
            {
                if (this.tcs == null)
                {
                    this.tcs = new ETTaskCompletionSource<T>();
                }
                MoveNextRunner<TStateMachine> moveNextRunner = new MoveNextRunner<TStateMachine>();
                this.moveNext = moveNextRunner.Run;
                moveNextRunner.StateMachine = stateMachine;
            }
            awaiter.UnsafeOnCompleted(this.moveNext);
        }

        [DebuggerHidden]
        public void Start<TStateMachine>(ref TStateMachine stateMachine)
            where TStateMachine : IAsyncStateMachine
        {
            stateMachine.MoveNext();
        }

        [DebuggerHidden]
        public void SetStateMachine(IAsyncStateMachine stateMachine)
        {
        }
    }
}
