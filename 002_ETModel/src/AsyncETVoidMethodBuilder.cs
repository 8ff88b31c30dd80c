/*
 * Drives an async method that returns ETVoid, which callers cannot await. Start runs the state
 * machine at once on the caller. The first await that suspends wraps the state machine in a
 * runner, and every later await reuses that runner's delegate. Completion stores nothing, and an
 * exception that ends the method goes to Log.Error instead of to any caller.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Security;

namespace ETModel
{
    /// <summary>
    /// Lets async methods return ETVoid: nothing is handed back to await, and an exception that
    /// ends the method is logged through Log.Error.
    /// </summary>
    public struct AsyncETVoidMethodBuilder
    {
        private Action moveNext;

        [DebuggerHidden]
        public static AsyncETVoidMethodBuilder Create()
        {
            return new AsyncETVoidMethodBuilder();
        }

        [DebuggerHidden]
        public ETVoid Task => default;

        [DebuggerHidden]
        public void SetException(Exception exception)
        {
            // With no task to carry the exception, this log is the only place it shows up.
            Log.Error(exception);
        }

        [DebuggerHidden]
        public void SetResult()
        {
        }

        [DebuggerHidden]
        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion
            where TStateMachine : IAsyncStateMachine
        {
            // The runner is built only on the first suspension, so a method that never suspends
            // allocates none.
            if (this.moveNext == null)
            {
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
