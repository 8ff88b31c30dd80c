// Stand-in for ResourceManagement's ResourceManager (UnityEngine.ResourceManagement): runs the
// operations behind Addressables and Localization handles on the player loop. Each operation does
// its work and completes in the Engine.OnUpdate hook of a frame after the one that started it, in
// start order; Engine.Reset drops the ones still pending.
using System;
using System.Collections.Generic;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.ResourceManagement
{
    public class ResourceManager
    {
        private readonly List<OperationState> _pending = new List<OperationState>();

        internal ResourceManager()
        {
            Engine.OnUpdate += Update;
            Engine.OnReset += _pending.Clear;
        }

        internal AsyncOperationHandle<T> StartOperation<T>(string name, Func<object> work)
        {
            OperationState operation = new OperationState(name, work);
            _pending.Add(operation);
            return new AsyncOperationHandle<T>(operation);
        }

        // An operation that is already done when its handle is returned.
        internal AsyncOperationHandle<T> CompletedOperation<T>(string name, Func<object> work)
        {
            OperationState operation = new OperationState(name, work);
            operation.Complete();
            return new AsyncOperationHandle<T>(operation);
        }

        private void Update()
        {
            int frame = Time.frameCount;
            List<OperationState> due = _pending.FindAll(x => x.StartFrame < frame);
            _pending.RemoveAll(x => x.StartFrame < frame);
            foreach (OperationState operation in due)
            {
                operation.Complete();
            }
        }
    }
}
