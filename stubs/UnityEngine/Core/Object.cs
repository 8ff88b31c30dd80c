// Stand-in for Unity's Object (UnityEngine): base of every engine object; name, Instantiate, Destroy,
// DontDestroyOnLoad, and Unity's "destroyed object equals null" comparison.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        static int s_nextInstanceId;

        readonly int m_instanceId = ++s_nextInstanceId;
        string m_name = "";
        internal bool m_destroyed;

        public virtual string name
        {
            get => m_name;
            set => m_name = value ?? "";
        }

        internal static bool IsNull(Object o) => ReferenceEquals(o, null) || o.m_destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a);
            bool bNull = IsNull(b);
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => !IsNull(o);

        public override bool Equals(object other)
        {
            if (other == null) return m_destroyed;
            return other is Object o && this == o;
        }

        public override int GetHashCode() => m_instanceId;

        public override string ToString() => name + " (" + GetType().FullName + ")";

        /// <summary>
        /// Copy of a non-GameObject, non-Component object (an asset) for Instantiate; stand-ins whose
        /// data must not be shared between copies override it.
        /// </summary>
        protected internal virtual Object CloneAsset() => (Object)MemberwiseClone();

        internal void ResetCloneIdentity()
        {
            m_destroyed = false;
        }

        // ---- Instantiate ----

        public static T Instantiate<T>(T original, Transform parent) where T : Object =>
            (T)SceneCloner.Clone(original, parent, false, false, default, default);

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object =>
            (T)SceneCloner.Clone(original, parent, worldPositionStays, false, default, default);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object =>
            (T)SceneCloner.Clone(original, parent, false, true, position, rotation);

        // ---- Destroy ----

        /// <summary>Destroys the object at the end of the current frame, or t seconds (scaled) later.</summary>
        public static void Destroy(Object obj, float t = 0f)
        {
            if (IsNull(obj)) return;
            Engine.ScheduleDestroy(obj, t);
        }

        /// <summary>Keeps a root object (and its children) alive through Single scene loads.</summary>
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (IsNull(go)) return;
            if (go.transform.parent != null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            go.SetDontDestroyOnLoad(true);
        }

        /// <summary>Every component (or GameObject) of type T on the active objects of the scene.</summary>
        public static T[] FindObjectsOfType<T>(bool includeInactive = false) where T : Object
        {
            var found = new List<T>();
            foreach (GameObject go in Engine.SceneObjects)
            {
                if (go.m_destroyed || (!includeInactive && !go.activeInHierarchy)) continue;
                if (go is T g)
                {
                    found.Add(g);
                    continue;
                }
                foreach (Component c in go.ComponentList)
                {
                    if (c is T t && !c.m_destroyed) found.Add(t);
                }
            }
            return found.ToArray();
        }
    }

    /// <summary>Stand-in for Unity's UnityException: an error raised by the engine.</summary>
    public class UnityException : Exception
    {
        public UnityException(string message) : base(message)
        {
        }
    }
}
