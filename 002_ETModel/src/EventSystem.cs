/*
 * Systems are gathered on each Add into four maps from a component type to the systems that serve
 * it. Each per-component method then looks up the lists for the component's runtime type. A
 * component takes part in the loops only after Register, and each entry remembers the InstanceId
 * the component had then, so a disposed or recycled component is told apart from its living self.
 * Awake works without Register, but the loops walk only registered entries.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace ETModel
{
    /// <summary>
    /// Knows the system classes ([ObjectSystem]) of the registered assemblies and the live
    /// components. Awake runs a component's Awake system once after construction; Update,
    /// LateUpdate and FixedUpdate run the matching systems of every live component, in the order
    /// the components were made. Components made during a loop join from the next call on;
    /// components disposed during a loop are skipped; an exception in one system is logged and
    /// the loop goes on.
    /// </summary>
    public sealed class EventSystem
    {
        /// <summary>
        /// A snapshot of the component together with its id at Register time; IsAlive compares the
        /// two.
        /// </summary>
        private struct Entry
        {
            public EtComponent Component;
            public long InstanceId;
        }

        /// <summary>
        /// Holds one assembly per DLLType; adding another of the same kind replaces the first.
        /// </summary>
        private readonly Dictionary<DLLType, Assembly> assemblies = new Dictionary<DLLType, Assembly>();

        /// <summary>
        /// Keyed by the type each system reports through Type(). Lookups use GetType(), so a system
        /// serves only components of exactly that type, not subclasses.
        /// </summary>
        private readonly Dictionary<Type, List<IAwakeSystem>> awakeSystems = new Dictionary<Type, List<IAwakeSystem>>();
        private readonly Dictionary<Type, List<IUpdateSystem>> updateSystems = new Dictionary<Type, List<IUpdateSystem>>();
        private readonly Dictionary<Type, List<ILateUpdateSystem>> lateUpdateSystems = new Dictionary<Type, List<ILateUpdateSystem>>();
        private readonly Dictionary<Type, List<IFixedUpdateSystem>> fixedUpdateSystems = new Dictionary<Type, List<IFixedUpdateSystem>>();

        /// <summary>
        /// Kept in Register order. Entries of dead components stay here until a loop notices them.
        /// </summary>
        private readonly List<Entry> live = new List<Entry>();

        /// <summary>
        /// Registers (or replaces) the assembly of that kind and gathers the system classes of all
        /// registered assemblies again.
        /// </summary>
        public void Add(DLLType dllType, Assembly assembly)
        {
            this.assemblies[dllType] = assembly;

            // All maps are rebuilt from every registered assembly, so clearing them first keeps
            // systems of earlier assemblies from being added twice.
            this.awakeSystems.Clear();
            this.updateSystems.Clear();
            this.lateUpdateSystems.Clear();
            this.fixedUpdateSystems.Clear();

            foreach (Type type in this.GetTypes())
            {
                // Abstract types and open generics cannot be created. The attribute must sit on
                // the class itself, because inherit is false.
                if (type.IsAbstract || type.IsGenericTypeDefinition || !type.IsDefined(typeof(ObjectSystemAttribute), false))
                {
                    continue;
                }

                // The true argument allows a non-public parameterless constructor. A type with no
                // parameterless constructor throws here and stops the rest of Add.
                object system = Activator.CreateInstance(type, true);
                // One instance may implement several system interfaces and is then filed under
                // each of them.
                if (system is IAwakeSystem awakeSystem)
                {
                    AddTo(this.awakeSystems, awakeSystem.Type(), awakeSystem);
                }
                if (system is IUpdateSystem updateSystem)
                {
                    AddTo(this.updateSystems, updateSystem.Type(), updateSystem);
                }
                if (system is ILateUpdateSystem lateUpdateSystem)
                {
                    AddTo(this.lateUpdateSystems, lateUpdateSystem.Type(), lateUpdateSystem);
                }
                if (system is IFixedUpdateSystem fixedUpdateSystem)
                {
                    AddTo(this.fixedUpdateSystems, fixedUpdateSystem.Type(), fixedUpdateSystem);
                }
            }
        }

        /// <summary>
        /// Every type of the registered assemblies, Model first.
        /// </summary>
        public List<Type> GetTypes()
        {
            List<Type> types = new List<Type>();
            // This fixed order sets the order of systems in each list: for one component, Model
            // systems run before Hotfix ones, and those before Editor ones.
            foreach (DLLType dllType in new[] { DLLType.Model, DLLType.Hotfix, DLLType.Editor })
            {
                if (this.assemblies.TryGetValue(dllType, out Assembly assembly))
                {
                    types.AddRange(assembly.GetTypes());
                }
            }
            return types;
        }

        private static void AddTo<TSystem>(Dictionary<Type, List<TSystem>> map, Type type, TSystem system)
        {
            if (!map.TryGetValue(type, out List<TSystem> list))
            {
                list = new List<TSystem>();
                map.Add(type, list);
            }
            list.Add(system);
        }

        /// <summary>
        /// The component takes part in the update loops from now until it is disposed.
        /// </summary>
        public void Register(EtComponent component)
        {
            // Registering the same component twice gives it two entries, so its loop systems then
            // run twice per call.
            this.live.Add(new Entry { Component = component, InstanceId = component.InstanceId });
        }

        #region Awake

        public void Awake(EtComponent component)
        {
            if (!this.awakeSystems.TryGetValue(component.GetType(), out List<IAwakeSystem> systems))
            {
                return;
            }
            // A copy is walked, so a Run that changes the list does not break the loop.
            foreach (IAwakeSystem system in systems.ToArray())
            {
                // Only systems whose Run takes no extra arguments fire here. For example,
                // AddComponent<K, int>(5) calls Awake<int>, which skips a plain IAwake system of K
                // and runs only IAwake<int> ones.
                if (system is IAwake awake)
                {
                    try
                    {
                        awake.Run(component);
                    }
                    catch (Exception e)
                    {
                        // The failing system is logged and skipped. Later Awake systems still run,
                        // and the caller gets the component back as if it had woken normally.
                        Log.Error(e);
                    }
                }
            }
        }

        public void Awake<A>(EtComponent component, A a)
        {
            if (!this.awakeSystems.TryGetValue(component.GetType(), out List<IAwakeSystem> systems))
            {
                return;
            }
            foreach (IAwakeSystem system in systems.ToArray())
            {
                if (system is IAwake<A> awake)
                {
                    try
                    {
                        awake.Run(component, a);
                    }
                    catch (Exception e)
                    {
                        Log.Error(e);
                    }
                }
            }
        }

        public void Awake<A, B>(EtComponent component, A a, B b)
        {
            if (!this.awakeSystems.TryGetValue(component.GetType(), out List<IAwakeSystem> systems))
            {
                return;
            }
            foreach (IAwakeSystem system in systems.ToArray())
            {
                if (system is IAwake<A, B> awake)
                {
                    try
                    {
                        awake.Run(component, a, b);
                    }
                    catch (Exception e)
                    {
                        Log.Error(e);
                    }
                }
            }
        }

        public void Awake<A, B, C>(EtComponent component, A a, B b, C c)
        {
            if (!this.awakeSystems.TryGetValue(component.GetType(), out List<IAwakeSystem> systems))
            {
                return;
            }
            foreach (IAwakeSystem system in systems.ToArray())
            {
                if (system is IAwake<A, B, C> awake)
                {
                    try
                    {
                        awake.Run(component, a, b, c);
                    }
                    catch (Exception e)
                    {
                        Log.Error(e);
                    }
                }
            }
        }

        #endregion

        #region loops

        public void Update()
        {
            // Each loop passes its own system map and a way to call one system; the walk itself is
            // shared.
            this.RunLoop(this.updateSystems, (system, component) => system.Run(component));
        }

        public void LateUpdate()
        {
            this.RunLoop(this.lateUpdateSystems, (system, component) => system.Run(component));
        }

        public void FixedUpdate()
        {
            this.RunLoop(this.fixedUpdateSystems, (system, component) => system.Run(component));
        }

        private void RunLoop<TSystem>(Dictionary<Type, List<TSystem>> systems, Action<TSystem, EtComponent> run)
        {
            // Only the components present when the loop starts; later ones sit past count.
            int count = this.live.Count;
            // Dead entries are removed only after the walk, so indices stay put while i moves.
            bool anyDead = false;
            // The second bound guards against the list having shrunk meanwhile. Example: with
            // count 3, an entry registered by a system lands at index 3 and first runs on the next
            // call.
            for (int i = 0; i < count && i < this.live.Count; i++)
            {
                Entry entry = this.live[i];
                if (!IsAlive(entry))
                {
                    anyDead = true;
                    continue;
                }
                // A live component with no systems for this loop is passed over but stays
                // registered.
                if (!systems.TryGetValue(entry.Component.GetType(), out List<TSystem> list))
                {
                    continue;
                }
                for (int j = 0; j < list.Count; j++)
                {
                    // A system earlier in this loop (or an earlier system of this component) may
                    // have disposed it.
                    if (!IsAlive(entry))
                    {
                        // Once the component is dead, its remaining systems are skipped.
                        break;
                    }
                    try
                    {
                        run(list[j], entry.Component);
                    }
                    catch (Exception e)
                    {
                        Log.Error(e);
                    }
                }
            }
            if (anyDead)
            {
                // This also drops entries that died during this walk, including any registered
                // past count.
                this.live.RemoveAll(x => !IsAlive(x));
            }
        }

        private static bool IsAlive(Entry entry)
        {
            // Both tests are needed. A pooled component that was disposed and revived reads
            // IsDisposed false again but has a new InstanceId. So an entry stored with id 7 fails
            // once the component holds 12, and the revived component counts only after a new
            // Register.
            return !entry.Component.IsDisposed && entry.Component.InstanceId == entry.InstanceId;
        }

        #endregion
    }
}
