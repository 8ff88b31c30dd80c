// Stand-in for Unity's Transform (UnityEngine): position, rotation and scale in a parent/child
// hierarchy; world values follow the parents (translation, rotation, scale).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Vector3 m_localPosition;
        internal Quaternion m_localRotation = Quaternion.identity;
        internal Vector3 m_localScale = Vector3.one;
        internal Transform m_parent;
        internal readonly List<Transform> m_children = new List<Transform>();

        internal Transform()
        {
        }

        public Vector3 localPosition
        {
            get => m_localPosition;
            set => m_localPosition = value;
        }

        public Quaternion localRotation
        {
            get => m_localRotation;
            set => m_localRotation = Quaternion.Normalize(value);
        }

        public Vector3 localScale
        {
            get => m_localScale;
            set => m_localScale = value;
        }

        public Vector3 position
        {
            get => m_parent == null ? m_localPosition : m_parent.TransformPoint(m_localPosition);
            set => m_localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => m_parent == null ? m_localRotation : m_parent.rotation * m_localRotation;
            set => m_localRotation = Quaternion.Normalize(m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value);
        }

        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value);
        }

        /// <summary>World scale, as the product of the scales up the chain (exact without skew).</summary>
        public Vector3 lossyScale => m_parent == null ? m_localScale : Vector3.Scale(m_parent.lossyScale, m_localScale);

        /// <summary>Local point to world space.</summary>
        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 p = m_localPosition + m_localRotation * Vector3.Scale(m_localScale, point);
            return m_parent == null ? p : m_parent.TransformPoint(p);
        }

        /// <summary>World point to local space.</summary>
        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 p = m_parent == null ? point : m_parent.InverseTransformPoint(point);
            Vector3 q = Quaternion.Inverse(m_localRotation) * (p - m_localPosition);
            return new Vector3(SafeDiv(q.x, m_localScale.x), SafeDiv(q.y, m_localScale.y), SafeDiv(q.z, m_localScale.z));
        }

        static float SafeDiv(float a, float b) => b == 0f ? 0f : a / b;

        // ---- hierarchy ----

        public Transform parent
        {
            get => m_parent;
            // When this is a RectTransform, Unity's parent setter also logs a warning suggesting
            // SetParent with worldPositionStays set to false. This stub moves the transform
            // without that warning.
            set => SetParent(value, true);
        }

        public Transform root
        {
            get
            {
                Transform t = this;
                while (t.m_parent != null) t = t.m_parent;
                return t;
            }
        }

        public int childCount => m_children.Count;

        /// <summary>
        /// An out-of-range index throws the list's ArgumentOutOfRangeException here, where Unity
        /// throws a UnityException saying the child is out of bounds.
        /// </summary>
        public Transform GetChild(int index) => m_children[index];

        public void SetParent(Transform parent) => SetParent(parent, true);

        /// <summary>
        /// Moves under a new parent. worldPositionStays keeps the world position, rotation and scale;
        /// otherwise the local values are kept. Activity changes send OnEnable/OnDisable.
        /// </summary>
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (m_destroyed || m_gameObject == null) return;
            if (ReferenceEquals(parent, m_parent)) return;
            if (parent != null && Object.IsNull(parent)) parent = null;
            for (Transform t = parent; t != null; t = t.m_parent)
            {
                if (ReferenceEquals(t, this))
                {
                    Debug.LogError("Cannot make a transform a child of itself or of its own children.");
                    return;
                }
            }
            GameObject go = m_gameObject;
            if (go.m_isAsset && parent != null && !parent.m_gameObject.m_isAsset)
            {
                Debug.LogError("Setting the parent of a transform which resides in a Prefab Asset is disabled.");
                return;
            }

            Vector3 worldPos = default;
            Quaternion worldRot = default;
            Vector3 worldScale = default;
            if (worldPositionStays)
            {
                worldPos = position;
                worldRot = rotation;
                worldScale = lossyScale;
            }
            bool wasActive = go.activeInHierarchy;

            m_parent?.m_children.Remove(this);
            m_parent = parent;
            parent?.m_children.Add(this);

            if (worldPositionStays)
            {
                position = worldPos;
                rotation = worldRot;
                Vector3 ps = parent == null ? Vector3.one : parent.lossyScale;
                m_localScale = new Vector3(SafeDiv(worldScale.x, ps.x), SafeDiv(worldScale.y, ps.y), SafeDiv(worldScale.z, ps.z));
            }

            if (parent != null)
            {
                GameObject pgo = parent.m_gameObject;
                if (pgo.m_isAsset && !go.m_isAsset)
                {
                    if (wasActive) Engine.DeactivateTree(go);
                    go.MakeAsset();
                    return;
                }
                go.SetDontDestroyOnLoad(pgo.m_dontDestroyOnLoad);
            }
            if (go.m_isAsset) return;
            bool nowActive = go.activeInHierarchy;
            if (!wasActive && nowActive) Engine.ActivateTree(go);
            else if (wasActive && !nowActive) Engine.DeactivateTree(go);
        }

        /// <summary>A descendant by path of child names ("a/b/c"), inactive ones included.</summary>
        public Transform Find(string n)
        {
            // A null path gives null here, whereas Unity's Find throws an ArgumentNullException.
            if (n == null) return null;
            Transform current = this;
            foreach (string part in n.Split('/'))
            {
                if (part.Length == 0) continue;
                Transform next = null;
                foreach (Transform child in current.m_children)
                {
                    if (child.m_gameObject.name == part)
                    {
                        next = child;
                        break;
                    }
                }
                if (next == null) return null;
                current = next;
            }
            return current;
        }

        /// <summary>
        /// This is private in this stub and is reached only through SetAsFirstSibling. In Unity,
        /// SetSiblingIndex is public, as are SetAsLastSibling and GetSiblingIndex.
        /// </summary>
        void SetSiblingIndex(int index)
        {
            List<Transform> list = m_parent?.m_children;
            if (list == null)
            {
                Engine.SetRootIndex(m_gameObject, index);
                return;
            }
            list.Remove(this);
            list.Insert(Math.Clamp(index, 0, list.Count), this);
        }

        public void SetAsFirstSibling() => SetSiblingIndex(0);

        public IEnumerator GetEnumerator()
        {
            // Iterates over a snapshot, so children may be moved or destroyed while iterating.
            foreach (Transform child in m_children.ToArray())
            {
                // Unity's own enumerator reads the live child list by index, so a loop there that
                // reparents children can skip some of them, while this snapshot does not.
                if (child.m_parent == this) yield return child;
            }
        }
    }
}
