// Stand-in for UniTask's AsyncUniTaskMethodBuilder (UniRx.Async.CompilerServices): builds the task
// of an `async UniTask` method; after each await the method resumes on whatever completed the
// awaited thing (a player-loop hook for the waits here), on the one game thread.
using System;
using System.Runtime.CompilerServices;

namespace UniRx.Async.CompilerServices
{
    public struct AsyncUniTaskMethodBuilder
    {
        // Resumes the boxed state machine; made before boxing so every copy of the builder shares it.
        private sealed class Runner
        {
            public IAsyncStateMachine stateMachine;

            public void Run()
            {
                stateMachine.MoveNext();
            }
        }

        private UniTaskSource source;
        private Runner runner;

        public static AsyncUniTaskMethodBuilder Create()
        {
            return default;
        }

        public UniTask Task => new UniTask(source);

        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine
        {
            stateMachine.MoveNext();
        }

        public void SetStateMachine(IAsyncStateMachine stateMachine)
        {
        }

        public void SetResult()
        {
            source?.SetResult();
        }

        public void SetException(Exception exception)
        {
            source ??= new UniTaskSource();
            source.SetException(exception);
        }

        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion
            where TStateMachine : IAsyncStateMachine
        {
            awaiter.OnCompleted(GetRunner(ref stateMachine).Run);
        }

        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion
            where TStateMachine : IAsyncStateMachine
        {
            awaiter.UnsafeOnCompleted(GetRunner(ref stateMachine).Run);
        }

        private Runner GetRunner<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine
        {
            if (runner == null)
            {
                source ??= new UniTaskSource { HandedOut = true };
                runner = new Runner();
                runner.stateMachine = stateMachine;
            }
            return runner;
        }
    }
}
