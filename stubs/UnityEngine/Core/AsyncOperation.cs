// Stand-in for Unity's AsyncOperation, ResourceRequest, AssetBundleCreateRequest, AssetBundleRequest
// and AssetBundle (UnityEngine): operations completed by the player loop; `completed` is raised then
// (at once if already done). Only scene loads make them here.
using System;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        readonly Action m_onDone;
        Action<AsyncOperation> m_completed;
        bool m_isDone;

        public AsyncOperation()
        {
        }

        internal AsyncOperation(Action onDone)
        {
            m_onDone = onDone;
        }

        public bool isDone => m_isDone;

        public float progress => m_isDone ? 1f : 0f;

        public event Action<AsyncOperation> completed
        {
            add
            {
                if (m_isDone) value?.Invoke(this);
                else m_completed += value;
            }
            remove => m_completed -= value;
        }

        /// <summary>Finishes the operation and raises completed (once).</summary>
        internal void SetDone()
        {
            if (m_isDone) return;
            m_onDone?.Invoke();
            m_isDone = true;
            Action<AsyncOperation> handlers = m_completed;
            m_completed = null;
            handlers?.Invoke(this);
        }
    }

    /// <summary>A load whose result is an asset.</summary>
    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get; }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundle assetBundle { get; }
    }

    /// <summary>A named bundle of assets.</summary>
    public class AssetBundle : Object
    {
    }
}
