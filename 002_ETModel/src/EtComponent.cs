using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace ETModel
{
    /// <summary>
    /// Base of every component of the framework. The constructor gives the component its
    /// InstanceId (constructors of subclasses subscribe with it) and, unless the type is marked
    /// [HideInHierarchy], a GameObject of its own named after the type, hung under the
    /// DontDestroyOnLoad root "Global" so that it survives scene loads. Hidden types adopt an
    /// object later (EtEntity.SetHierachyGo, or by setting GameObject).
    /// A component holds child components by type (AddComponent / GetComponent); Dispose
    /// disposes them, newest first, then destroys the component's GameObject.
    /// </summary>
    public class EtComponent : IDisposable
    {
        private const string GlobalRootName = "Global";

        private static long lastInstanceId;

        private readonly Dictionary<Type, EtComponent> componentDict = new Dictionary<Type, EtComponent>();

        // Insertion order, so that Dispose can tear children down newest first.
        private readonly List<EtComponent> componentList = new List<EtComponent>();

        private bool isDisposed;

        public EtComponent()
        {
            this.InstanceId = NewInstanceId();
            if (!IsHiddenInHierarchy(this.GetType()))
            {
                this.GameObject = CreateOwnGameObject(this.GetType().Name);
                ComponentView view = this.GameObject.AddComponent<ComponentView>();
                view.Component = this;
            }
        }

        /// <summary>
        /// Unique for the life of the process; a component taken again from the pool gets a new one.
        /// </summary>
        public long InstanceId { get; private set; }

        public EtComponent Parent { get; set; }

        public GameObject GameObject { get; protected set; }

        public bool IsDisposed => this.isDisposed;

        /// <summary>
        /// Set by ComponentFactory when the component was fetched with the pool flag: Dispose then
        /// gives it back to the component pool.
        /// </summary>
        public bool IsFromPool { get; internal set; }

        public T GetParent<T>() where T : EtComponent
        {
            return this.Parent as T;
        }

        /// <summary>
        /// False for null and for a disposed component, like UnityEngine.Object's check.
        /// </summary>
        public static implicit operator bool(EtComponent component)
        {
            return (object)component != null && !component.isDisposed;
        }

        #region child components

        public K AddComponent<K>() where K : EtComponent, new()
        {
            K component = ComponentFactory.Construct<K>(this, false);
            this.Attach(component);
            Game.EventSystem.Awake(component);
            return component;
        }

        public K AddComponent<K, P1>(P1 p1) where K : EtComponent, new()
        {
            K component = ComponentFactory.Construct<K>(this, false);
            this.Attach(component);
            Game.EventSystem.Awake(component, p1);
            return component;
        }

        public K AddComponent<K, P1, P2>(P1 p1, P2 p2) where K : EtComponent, new()
        {
            K component = ComponentFactory.Construct<K>(this, false);
            this.Attach(component);
            Game.EventSystem.Awake(component, p1, p2);
            return component;
        }

        public K AddComponent<K, P1, P2, P3>(P1 p1, P2 p2, P3 p3) where K : EtComponent, new()
        {
            K component = ComponentFactory.Construct<K>(this, false);
            this.Attach(component);
            Game.EventSystem.Awake(component, p1, p2, p3);
            return component;
        }

        /// <summary>
        /// The component is registered before its Awake runs, so an Awake may already find it
        /// through its parent. One component per type: a second one of the same type throws.
        /// </summary>
        private void Attach(EtComponent component)
        {
            Type type = component.GetType();
            if (this.componentDict.TryGetValue(type, out EtComponent old) && old)
            {
                component.Dispose();
                throw new Exception($"AddComponent: {type.Name} already exists on {this.GetType().Name}");
            }
            this.componentDict[type] = component;
            this.componentList.Add(component);
        }

        /// <summary>
        /// By the exact type first; otherwise the first live child that is a K (a base type asked).
        /// </summary>
        public K GetComponent<K>() where K : EtComponent
        {
            if (this.componentDict.TryGetValue(typeof(K), out EtComponent component) && !component.isDisposed)
            {
                return (K)component;
            }
            foreach (EtComponent child in this.componentList)
            {
                if (child is K k && !child.isDisposed)
                {
                    return k;
                }
            }
            return null;
        }

        public bool GetComponent<K>(out K component) where K : EtComponent
        {
            component = this.GetComponent<K>();
            return component != null;
        }

        private void Detach(EtComponent component)
        {
            Type type = component.GetType();
            if (this.componentDict.TryGetValue(type, out EtComponent current) && ReferenceEquals(current, component))
            {
                this.componentDict.Remove(type);
            }
            this.componentList.Remove(component);
        }

        #endregion

        public virtual void Dispose()
        {
            if (this.isDisposed)
            {
                return;
            }
            this.isDisposed = true;

            // Children first, newest first; one failing child does not keep the others alive.
            EtComponent[] children = this.componentList.ToArray();
            this.componentList.Clear();
            this.componentDict.Clear();
            for (int i = children.Length - 1; i >= 0; i--)
            {
                try
                {
                    children[i].Dispose();
                }
                catch (Exception e)
                {
                    Log.Error(e);
                }
            }

            this.Parent?.Detach(this);
            this.Parent = null;

            if (this.GameObject != null)
            {
                GameObject go = this.GameObject;
                ComponentView view = go ? go.GetComponent<ComponentView>() : null;
                if (view != null && ReferenceEquals(view.Component, this))
                {
                    view.Component = null;
                }
                if (go)
                {
                    Object.Destroy(go);
                }
                this.GameObject = null;
            }

            if (this.IsFromPool)
            {
                ComponentFactory.Recycle(this);
            }
        }

        /// <summary>
        /// Called by ComponentFactory when a pooled component is handed out again: a fresh id, not
        /// disposed, and its own GameObject again unless the type is hidden.
        /// </summary>
        internal void Revive()
        {
            this.isDisposed = false;
            this.InstanceId = NewInstanceId();
            if (!IsHiddenInHierarchy(this.GetType()))
            {
                this.GameObject = CreateOwnGameObject(this.GetType().Name);
                ComponentView view = this.GameObject.AddComponent<ComponentView>();
                view.Component = this;
            }
        }

        internal static bool IsHiddenInHierarchy(Type type)
        {
            return type.IsDefined(typeof(HideInHierarchyAttribute), true);
        }

        private static long NewInstanceId()
        {
            return ++lastInstanceId;
        }

        /// <summary>
        /// Under "Global" when the boot scene has it (Init keeps it DontDestroyOnLoad); otherwise
        /// a root object of its own, kept across scene loads in the same way.
        /// </summary>
        private static GameObject CreateOwnGameObject(string name)
        {
            GameObject go = new GameObject(name);
            GameObject global = GameObject.Find(GlobalRootName);
            if (global != null && global.transform.parent == null)
            {
                go.transform.SetParent(global.transform, false);
            }
            else
            {
                Object.DontDestroyOnLoad(go);
            }
            return go;
        }
    }
}
