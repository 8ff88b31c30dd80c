// Stand-in for Unity's GameObject (UnityEngine): a node of the scene graph holding a Transform and
// components; active state, tag, layer, Find, AddComponent/GetComponent and SendMessage.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        readonly List<Component> m_components = new List<Component>();
        Transform m_transform;
        internal bool m_activeSelf = true;
        internal bool m_isAsset;
        internal bool m_dontDestroyOnLoad;
        string m_tag = "Untagged";
        int m_layer;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, false, false)
        {
        }

        /// <summary>An object of the scene or, with asset true, a template outside it (Engine.NewAsset).</summary>
        internal GameObject(string name, bool asset, bool rect)
        {
            this.name = name;
            m_isAsset = asset;
            m_transform = rect ? new RectTransform() : new Transform();
            m_transform.m_gameObject = this;
            m_components.Add(m_transform);
            if (!asset) Engine.RegisterSceneObject(this);
            else Engine.RegisterAsset(this);
        }

        internal List<Component> ComponentList => m_components;

        public Transform transform => m_transform;

        public GameObject gameObject => this;

        public bool activeSelf => m_activeSelf;

        public bool activeInHierarchy
        {
            get
            {
                if (!m_activeSelf || m_destroyed) return false;
                Transform p = m_transform.m_parent;
                return p == null || p.m_gameObject.activeInHierarchy;
            }
        }

        public string tag
        {
            get => m_tag;
            set
            {
                string t = string.IsNullOrEmpty(value) ? "Untagged" : value;
                if (!ProjectSettings.IsTagDefined(t)) throw new UnityException("Tag: " + t + " is not defined.");
                m_tag = t;
            }
        }

        public bool CompareTag(string tag)
        {
            if (!ProjectSettings.IsTagDefined(tag)) Debug.LogError("Tag: " + tag + " is not defined.");
            return m_tag == tag;
        }

        public int layer
        {
            get => m_layer;
            set
            {
                if (value < 0 || value > 31)
                {
                    Debug.LogError("A game object can only be in one layer. The layer needs to be in the range [0...31]");
                    return;
                }
                m_layer = value;
            }
        }

        /// <summary>Activates or deactivates; OnEnable / OnDisable (and a first Awake) follow in the subtree.</summary>
        public void SetActive(bool value)
        {
            if (m_destroyed || m_activeSelf == value) return;
            bool was = activeInHierarchy;
            m_activeSelf = value;
            bool now = activeInHierarchy;
            if (m_isAsset) return;
            if (!was && now) Engine.ActivateTree(this);
            else if (was && !now) Engine.DeactivateTree(this);
        }

        internal void SetDontDestroyOnLoad(bool value)
        {
            m_dontDestroyOnLoad = value;
            foreach (Transform child in m_transform.m_children) child.m_gameObject.SetDontDestroyOnLoad(value);
        }

        /// <summary>Moves a subtree out of the scene into the asset space (parented under an asset).</summary>
        internal void MakeAsset()
        {
            if (m_isAsset) return;
            m_isAsset = true;
            Engine.UnregisterSceneObject(this);
            Engine.RegisterAsset(this);
            foreach (Transform child in m_transform.m_children) child.m_gameObject.MakeAsset();
        }

        /// <summary>Replaces the Transform by a RectTransform keeping place, parent and children.</summary>
        internal RectTransform ReplaceWithRectTransform()
        {
            if (m_transform is RectTransform existing) return existing;
            Transform old = m_transform;
            var rt = new RectTransform();
            rt.m_gameObject = this;
            rt.m_localPosition = old.m_localPosition;
            rt.m_localRotation = old.m_localRotation;
            rt.m_localScale = old.m_localScale;
            rt.m_parent = old.m_parent;
            if (old.m_parent != null)
            {
                int i = old.m_parent.m_children.IndexOf(old);
                old.m_parent.m_children[i] = rt;
            }
            rt.m_children.AddRange(old.m_children);
            foreach (Transform c in rt.m_children) c.m_parent = rt;
            old.m_children.Clear();
            old.m_parent = null;
            old.m_destroyed = true;
            m_components[0] = rt;
            m_transform = rt;
            return rt;
        }

        // ---- Find ----

        /// <summary>The first active object of that name, or by path "A/B/C" (a trailing '/' is ignored).</summary>
        public static GameObject Find(string name)
        {
            if (name == null) return null;
            bool rootOnly = name.StartsWith("/");
            string path = name.Trim('/');
            if (path.Length == 0) return null;
            int slash = path.IndexOf('/');
            string first = slash < 0 ? path : path.Substring(0, slash);
            string rest = slash < 0 ? null : path.Substring(slash + 1);
            foreach (GameObject go in Engine.SceneObjects)
            {
                if (go.m_destroyed || go.name != first || !go.activeInHierarchy) continue;
                if (rootOnly && go.m_transform.m_parent != null) continue;
                if (rest == null) return go;
                Transform found = go.m_transform.Find(rest);
                if (found != null && found.m_gameObject.activeInHierarchy) return found.m_gameObject;
            }
            return null;
        }

        // ---- Components ----

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            if (componentType == null || !typeof(Component).IsAssignableFrom(componentType))
                throw new ArgumentException("AddComponent: " + componentType + " is not a Component type.");
            if (componentType.IsAbstract)
            {
                Debug.LogError("Cannot add component of abstract type " + componentType.Name + ".");
                return null;
            }
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (componentType == typeof(RectTransform)) return ReplaceWithRectTransform();
                return m_transform;
            }
            foreach (RequireComponent req in componentType.GetCustomAttributes<RequireComponent>(true))
            {
                foreach (Type needed in req.Types)
                {
                    if (needed != null && GetComponent(needed) == null) AddComponent(needed);
                }
            }
            var component = (Component)Activator.CreateInstance(componentType, true);
            AttachComponent(component);
            return component;
        }

        /// <summary>Adds a made component; Awake/OnEnable run now when the object is live and active.</summary>
        internal void AttachComponent(Component component)
        {
            component.m_gameObject = this;
            m_components.Add(component);
            Engine.RegisterComponent(component);
            if (!m_isAsset && activeInHierarchy) Engine.AwakeAndEnable(component);
        }

        internal void RemoveComponent(Component component) => m_components.Remove(component);

        /// <summary>
        /// A T that is neither a Component nor an interface gives default here, where Unity throws
        /// an ArgumentException.
        /// </summary>
        public T GetComponent<T>()
        {
            foreach (Component c in m_components)
            {
                if (c is T t && !c.m_destroyed) return t;
            }
            return default;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_components)
            {
                if (type.IsInstanceOfType(c) && !c.m_destroyed) return c;
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (Component c in m_components)
            {
                if (c is T t && !c.m_destroyed) list.Add(t);
            }
            return list.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false) =>
            (T)(object)GetComponentInChildren(typeof(T), includeInactive);

        public Component GetComponentInChildren(Type type, bool includeInactive = false)
        {
            if (!includeInactive && !activeInHierarchy) return null;
            Component own = GetComponent(type);
            if (own != null) return own;
            foreach (Transform child in m_transform.m_children)
            {
                Component found = child.m_gameObject.GetComponentInChildren(type, includeInactive);
                if (found != null) return found;
            }
            return null;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            CollectInChildren(list, includeInactive);
            return list.ToArray();
        }

        void CollectInChildren<T>(List<T> list, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return;
            foreach (Component c in m_components)
            {
                if (c is T t && !c.m_destroyed) list.Add(t);
            }
            foreach (Transform child in m_transform.m_children) child.m_gameObject.CollectInChildren(list, includeInactive);
        }

        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            for (Transform t = m_transform; t != null; t = t.m_parent)
            {
                GameObject go = t.m_gameObject;
                if (!includeInactive && !go.activeInHierarchy) continue;
                T found = go.GetComponent<T>();
                if (found != null) return found;
            }
            return default;
        }

        // ---- SendMessage ----

        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);

        /// <summary>
        /// Calls the method of that name (any visibility, with or without the one parameter) on every
        /// MonoBehaviour of this object. Inactive objects get no messages.
        /// </summary>
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (m_destroyed || !activeInHierarchy) return;
            bool received = false;
            foreach (Component c in m_components.ToArray())
            {
                if (!(c is MonoBehaviour) || c.m_destroyed) continue;
                MethodInfo m = MessageTable.FindMessage(c.GetType(), methodName, value);
                if (m == null) continue;
                received = true;
                object[] args = m.GetParameters().Length == 0 ? null : new[] { value };
                Engine.Invoke(m, c, args);
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
    }
}
