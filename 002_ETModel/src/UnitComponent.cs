/*
 * Holds at most one entity per type. It parents each added entity's GameObject under this
 * component's GameObject, and disposes entities when they are removed or when the component itself
 * is disposed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace ETModel
{
    public class UnitComponent : EtComponent
    {
        /// <summary>
        /// Keyed by the generic argument, not the runtime type: AddEntity&lt;Base&gt;(derived) is
        /// found only by GetEntity&lt;Base&gt;().
        /// </summary>
        private Dictionary<Type, EtEntity> typeEttPairs;

        public UnitComponent()
        {
            typeEttPairs = new Dictionary<Type, EtEntity>();
        }

        public override void Dispose()
        {
            // Every held entity is disposed before the map is cleared.
            foreach (var ett in typeEttPairs.Values) ett.Dispose();

            typeEttPairs.Clear();
            base.Dispose();
        }

        public void RemoveEntity<T>() where T : EtEntity
        {
            var ett = this.GetEntity<T>();
            if (ett)
            {
                // The entity is taken out of the map before disposal, so later lookups no longer
                // return it.
                typeEttPairs.Remove(typeof(T));
                ett.Dispose();
            }
        }

        public void AddEntity<T>(T ett) where T : EtEntity
        {
            // Dictionary.Add throws if an entity is already registered under this type;
            // RemoveEntity must come first to replace it.
            typeEttPairs.Add(typeof(T), ett);
            ett.GameObject.transform.SetParent(GameObject.transform);
        }

        public T GetEntity<T>() where T : EtEntity
        {
            if (typeEttPairs.TryGetValue(typeof(T), out var ett)) return ett as T;

            Log.DebugRed($"UnitComponent 无法得到 {typeof(T)}");
            // Logs and returns null when absent; the out overload below reports the same case as
            // false instead.
            return default;
        }

        public bool GetEntity<T>(out T t) where T : EtEntity
        {
            if (typeEttPairs.TryGetValue(typeof(T), out var ett))
            {
                t = ett as T;
                return true;
            }

            Log.DebugRed($"UnitComponent 无法得到 {typeof(T)}");
            t = default;
            return false;
        }
    }
}
