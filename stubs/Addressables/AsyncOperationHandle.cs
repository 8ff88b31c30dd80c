// Stand-in for ResourceManagement's AsyncOperationHandle, AsyncOperationHandle<T> and
// AsyncOperationStatus (UnityEngine.ResourceManagement.AsyncOperations): handles are structs over
// one shared operation that ResourceManager completes on a later frame. Completed added to a done
// handle runs at once; a handle is an IEnumerator that runs until the operation is done.
using System;
using System.Collections;
using UnityEngine.ResourceManagement.Util;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public enum AsyncOperationStatus
    {
        None,
        Succeeded,
        Failed
    }

    // The state behind a handle: the work runs when ResourceManager completes it.
    internal sealed class OperationState
    {
        public readonly string Name;
        public readonly int StartFrame;
        public Func<object> Work;
        public object Result;
        public AsyncOperationStatus Status;
        public bool Released;
        public readonly DelegateList<OperationState> Completed = new DelegateList<OperationState>();

        public OperationState(string name, Func<object> work)
        {
            Name = name;
            Work = work;
            StartFrame = Time.frameCount;
        }

        public bool IsDone => Status != AsyncOperationStatus.None;

        public void AddCompleted(Delegate key, Action<OperationState> call)
        {
            if (IsDone)
            {
                call(this);
            }
            else
            {
                Completed.Add(key, call);
            }
        }

        // Runs the work; an exception fails the operation and is logged.
        public void Complete()
        {
            try
            {
                Result = Work();
                Status = AsyncOperationStatus.Succeeded;
            }
            catch (Exception e)
            {
                Debug.LogError($"{Name} failed: {e.Message}");
                Result = null;
                Status = AsyncOperationStatus.Failed;
            }
            Work = null;
            Completed.Invoke(this);
        }
    }

    public struct AsyncOperationHandle : IEnumerator
    {
        internal readonly OperationState Operation;

        internal AsyncOperationHandle(OperationState operation)
        {
            Operation = operation;
        }

        public object Result => Operation?.Result;

        public bool IsDone => Operation != null && Operation.IsDone;

        object IEnumerator.Current => null;

        bool IEnumerator.MoveNext() => !IsDone;

        void IEnumerator.Reset()
        {
        }
    }

    public struct AsyncOperationHandle<TObject> : IEnumerator
    {
        internal readonly OperationState Operation;

        internal AsyncOperationHandle(OperationState operation)
        {
            Operation = operation;
        }

        public TObject Result => Operation != null && Operation.Result is TObject result ? result : default;

        public bool IsDone => Operation != null && Operation.IsDone;

        public event Action<AsyncOperationHandle<TObject>> Completed
        {
            add { Operation.AddCompleted(value, op => value(new AsyncOperationHandle<TObject>(op))); }
            remove { Operation.Completed.Remove(value); }
        }

        public static implicit operator AsyncOperationHandle(AsyncOperationHandle<TObject> handle)
        {
            return new AsyncOperationHandle(handle.Operation);
        }

        object IEnumerator.Current => null;

        bool IEnumerator.MoveNext() => !IsDone;

        void IEnumerator.Reset()
        {
        }
    }
}
