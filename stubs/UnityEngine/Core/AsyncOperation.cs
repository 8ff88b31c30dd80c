// Stand-in for Unity's AsyncOperation, ResourceRequest, AssetBundleCreateRequest, AssetBundleRequest
// and AssetBundle (UnityEngine): operations completed by the player loop, in the Update stage of the
// frame after they are made; `completed` is raised then (at once if already done).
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

    /// <summary>A load whose result is an asset; done on the next frame's Update stage.</summary>
    public class ResourceRequest : AsyncOperation
    {
        readonly Object m_asset;

        public ResourceRequest(Object asset)
        {
            m_asset = asset;
            Engine.CompleteLater(this);
        }

        public Object asset => isDone ? m_asset : null;
    }

    public class AssetBundleRequest : AsyncOperation
    {
        readonly Object m_asset;

        public AssetBundleRequest(Object asset)
        {
            m_asset = asset;
            Engine.CompleteLater(this);
        }

        public Object asset => isDone ? m_asset : null;
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        readonly AssetBundle m_bundle;

        public AssetBundleCreateRequest(AssetBundle bundle)
        {
            m_bundle = bundle;
            Engine.CompleteLater(this);
        }

        public AssetBundle assetBundle => isDone ? m_bundle : null;
    }

    /// <summary>A named bundle of assets (an in-memory list; no bundle files are read).</summary>
    public class AssetBundle : Object
    {
        readonly System.Collections.Generic.Dictionary<string, Object> m_assets = new System.Collections.Generic.Dictionary<string, Object>();

        public AssetBundle(string name)
        {
            this.name = name;
        }
    }
}
