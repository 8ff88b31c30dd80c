/*
 * Holds the state of one ETTask. The state is Pending until the first successful Set call, then
 * stays Succeeded, Faulted or Canceled for good. Awaiters add their continuations to one multicast
 * delegate, and completing the source invokes it once, synchronously. Faults and cancellations are
 * kept as ExceptionDispatchInfo, so GetResult rethrows them with their original stack trace. The
 * generic form stores its value before completing, so continuations that call GetResult see it.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;

namespace ETModel
{
    /// <summary>
    /// The pending side of an ETTask: completed once by SetResult, TrySetResult, TrySetException or TrySetCanceled
    /// (the Try forms return false instead of throwing when already completed). Continuations
    /// run at once, on the caller of the Set method; one registered after completion runs at
    /// once too.
    /// </summary>
    public class ETTaskCompletionSource : ICriticalNotifyCompletion
    {
        private AwaiterStatus state;
        private ExceptionDispatchInfo exception;
        private Action continuation;

        public ETTask Task => new ETTask(this);

        public AwaiterStatus Status => this.state;

        public bool IsCompleted => this.state != AwaiterStatus.Pending;

        public void GetResult()
        {
            switch (this.state)
            {
                case AwaiterStatus.Succeeded:
                    return;
                case AwaiterStatus.Faulted:
                case AwaiterStatus.Canceled:
                    // Both failure states carry an exception; for Canceled it is the
                    // OperationCanceledException passed to TrySetCanceled.
                    this.exception.Throw();
                    return;
                default:
                    // Reached only while Pending, for example when the result of an unfinished
                    // task is read without awaiting it.
                    throw new InvalidOperationException("ETTask has not completed; await it instead of reading its result.");
            }
        }

        public void SetResult()
        {
            if (!this.TrySetResult())
            {
                throw new InvalidOperationException("ETTaskCompletionSource already completed.");
            }
        }

        public bool TrySetResult()
        {
            if (this.state != AwaiterStatus.Pending)
            {
                return false;
            }
            this.state = AwaiterStatus.Succeeded;
            this.RunContinuation();
            return true;
        }

        public bool TrySetException(Exception e)
        {
            if (this.state != AwaiterStatus.Pending)
            {
                return false;
            }
            // The state and the exception are both set before the continuations run, so any
            // GetResult they call rethrows it.
            this.state = AwaiterStatus.Faulted;
            this.exception = ExceptionDispatchInfo.Capture(e);
            this.RunContinuation();
            return true;
        }

        public bool TrySetCanceled(OperationCanceledException e)
        {
            if (this.state != AwaiterStatus.Pending)
            {
                return false;
            }
            this.state = AwaiterStatus.Canceled;
            this.exception = ExceptionDispatchInfo.Capture(e);
            this.RunContinuation();
            return true;
        }

        public void OnCompleted(Action action)
        {
            this.UnsafeOnCompleted(action);
        }

        public void UnsafeOnCompleted(Action action)
        {
            // Once the source is completed, nothing will run continuations later, so a late one
            // runs at once on the caller registering it.
            if (this.state != AwaiterStatus.Pending)
            {
                action();
                return;
            }
            // Adding to the delegate lets several awaiters wait on one source; they run in the
            // order they registered.
            this.continuation += action;
        }

        private void RunContinuation()
        {
            Action action = this.continuation;
            // Cleared first, so the source keeps no reference to continuations that have already
            // been run.
            this.continuation = null;
            action?.Invoke();
        }
    }

    /// <summary>
    /// As ETTaskCompletionSource, with a result of type T.
    /// </summary>
    public class ETTaskCompletionSource<T> : ETTaskCompletionSource
    {
        private T value;

        public new ETTask<T> Task => new ETTask<T>(this);

        public new T GetResult()
        {
            base.GetResult();
            return this.value;
        }

        public void SetResult(T result)
        {
            if (!this.TrySetResult(result))
            {
                throw new InvalidOperationException("ETTaskCompletionSource already completed.");
            }
        }

        public bool TrySetResult(T result)
        {
            // A completed source keeps its first value; the check comes before the write, so a
            // late call cannot overwrite it.
            if (this.IsCompleted)
            {
                return false;
            }
            this.value = result;
            // The value is written first, so the continuations run by the base TrySetResult can
            // read it through GetResult.
            return this.TrySetResult();
        }
    }
}
