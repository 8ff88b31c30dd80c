using System;
using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// Makes components outside AddComponent: Create without a parent, CreateWithParent with one.
    /// Either way the type's Awake system runs with the arguments right after construction and
    /// the component joins the event system's update loops. With fromPool, a component of that
    /// type given back by an earlier Dispose is reused (with a new InstanceId) instead of a new
    /// one; it goes back to the pool when disposed.
    /// </summary>
    public static class ComponentFactory
    {
        // Pooled components waiting for reuse, by type; emptied by Game.Close.
        private static readonly Dictionary<Type, Queue<EtComponent>> pool = new Dictionary<Type, Queue<EtComponent>>();

        // Beyond this many waiting components of one type, a disposed one is simply dropped.
        private const int MaxPooledPerType = 64;

        public static T Create<T, A>(A a, bool fromPool = false) where T : EtComponent, new()
        {
            T component = Construct<T>(null, fromPool);
            Game.EventSystem.Awake(component, a);
            return component;
        }

        public static T Create<T, A, B>(A a, B b, bool fromPool = false) where T : EtComponent, new()
        {
            T component = Construct<T>(null, fromPool);
            Game.EventSystem.Awake(component, a, b);
            return component;
        }

        public static T CreateWithParent<T>(EtComponent parent, bool fromPool = false) where T : EtComponent, new()
        {
            T component = Construct<T>(parent, fromPool);
            Game.EventSystem.Awake(component);
            return component;
        }

        public static T CreateWithParent<T, A, B>(EtComponent parent, A a, B b, bool fromPool = false) where T : EtComponent, new()
        {
            T component = Construct<T>(parent, fromPool);
            Game.EventSystem.Awake(component, a, b);
            return component;
        }

        /// <summary>
        /// New (or pooled) component with its parent set and registered with the event system;
        /// Awake has not run yet.
        /// </summary>
        internal static T Construct<T>(EtComponent parent, bool fromPool) where T : EtComponent, new()
        {
            T component = null;
            if (fromPool && pool.TryGetValue(typeof(T), out Queue<EtComponent> queue) && queue.Count > 0)
            {
                component = (T)queue.Dequeue();
                component.Revive();
            }
            if (component == null)
            {
                component = new T();
            }
            component.IsFromPool = fromPool;
            component.Parent = parent;
            Game.EventSystem.Register(component);
            return component;
        }

        internal static void Recycle(EtComponent component)
        {
            Type type = component.GetType();
            if (!pool.TryGetValue(type, out Queue<EtComponent> queue))
            {
                queue = new Queue<EtComponent>();
                pool.Add(type, queue);
            }
            if (queue.Count < MaxPooledPerType && !queue.Contains(component))
            {
                queue.Enqueue(component);
            }
        }

        internal static void ClearPool()
        {
            pool.Clear();
        }
    }
}
